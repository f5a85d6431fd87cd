using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Specifies the arguments used by the event <see cref="BetterListView.ScrollPropertiesChanged"/>.
	/// </summary>
	public class BetterListViewScrollPropertiesChangedEventArgs : EventArgs
	{
		#region Fields (1) 

		private BetterListViewScrollProperties scrollProperties;

		#endregion Fields 

		#region Properties (1) 

		/// <summary>
		/// Gets or sets the current <see cref="BetterListViewScrollProperties"/> object, that describes the 
		/// scrolling behavior of the items list inside the <see cref="BetterListView"/> control.
		/// </summary>
		/// <value>The scroll properties.</value>
		/// <exception cref="ArgumentNullException"><b>value</b> is <b>null</b> (<b>Nothing</b> in Visual Basic).</exception>
		public BetterListViewScrollProperties ScrollProperties
		{
			get { return this.scrollProperties; }
			set
			{
				// Null is refused here, so ScrollProperties is never null after construction.
				if (value == null) throw new ArgumentNullException("value");

				this.scrollProperties = value;
			}
		}
		#endregion Properties 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="BetterListViewScrollPropertiesChangedEventArgs"/> class.
		/// </summary>
		/// <param name="scrollProperties">The scroll properties.</param>
		public BetterListViewScrollPropertiesChangedEventArgs(BetterListViewScrollProperties scrollProperties)
		{
			// Assigning through the property makes the constructor use the same null check.
			this.ScrollProperties = scrollProperties;
		}

		#endregion Constructors 
	}// BetterListViewScrollPropertiesChangedEventArgs 
}// ComponentOwl.BetterThumbnailBrowser
