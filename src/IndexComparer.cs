using System;
using System.Collections;
using System.Collections.Generic;
using ComponentOwl.BetterThumbnailBrowser;

/// <summary>
/// Provides a method for comparing two elements by their index.
/// </summary>
internal sealed class IndexComparer<T> : IComparer<T> where T : BetterListViewElementBase
{
	#region Fields 

	/// <summary>
	/// The comparer holds no state, so one shared instance per element type is enough.
	/// </summary>
	private static readonly IndexComparer<T> instance = new IndexComparer<T>();

	#endregion Fields 

	#region Properties 

	/// <summary>
	/// Gets the shared comparer instance.
	/// </summary>
	/// <value>The instance.</value>
	public static IndexComparer<T> Instance => instance;

	#endregion Properties 

	/// <exclude />
	private IndexComparer()
	{
	}

	/// <summary>
	/// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
	/// </summary>
	/// <param name="x">The first object to compare.</param>
	/// <param name="y">The second object to compare.</param>
	/// <returns>
	/// A negative value if the index of <i>x</i> is less than the index of <i>y</i>; 0 if they are equal; a positive value otherwise.
	/// </returns>
	public int Compare(T x, T y)
	{
		// Orders by current Index only; two distinct elements with the same index compare as
		// equal.
		return x.Index.CompareTo(y.Index);
	} // Compare 
}// IndexComparer 
