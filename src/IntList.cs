/*
 * Growable list of ints that starts with room for 16 and doubles its array when full; Add returns
 * the new item's index, and ToArray copies only the used part.
 */
using System;

internal class IntList
{
	private int[] items = new int[16];
	private int _count = 0;
	public int Count
	{
		get
		{
			return this._count;
		}
	}
	public int this[int index]
	{
		get
		{
			return this.items[index];
		}
	}
	public int Add(int item)
	{
		if (this._count == this.items.Length)
		{
			int[] array = new int[this._count * 2];
			Array.Copy(this.items, 0, array, 0, this._count);
			this.items = array;
		}
		this.items[this._count] = item;
		return this._count++;
	}
	public int[] ToArray()
	{
		int[] array = new int[this._count];
		Array.Copy(this.items, 0, array, 0, this._count);
		return array;
	}
}
