/*
 * Declares a list contract that joins the generic and non-generic list interfaces with the
 * extended collection contract. It adds bulk reads, inserts and removals by position range or
 * index set, a TryGetItem lookup, and sorting of the whole list or a subset.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentOwl.Core.Collections
{
    public interface IExtendedList<TItem> : IExtendedCollection<TItem>, IList, IList<TItem>
    {
        List<TItem> GetRange(Int32 index, Int32 count);
        List<TItem> GetRange(IEnumerable<Int32> indices);
        void InsertRange(Int32 index, IEnumerable items);
        Boolean TryGetItem(Int32 index, out TItem item);
        void RemoveRange(Int32 index, Int32 count);
        void RemoveRange(IEnumerable<Int32> indices);
        void Sort();
        void Sort(IComparer<TItem> comparer);
        void SortRange(Int32 index, Int32 count);
        void SortRange(Int32 index, Int32 count, IComparer<TItem> comparer);
        void SortRange(IEnumerable<Int32> indices);
        void SortRange(IEnumerable<Int32> indices, IComparer<TItem> comparer);
        /// <summary>
        /// These overloads pick the subset to sort by its items rather than by positions.
        /// </summary>
        void SortRange(IEnumerable items);
        void SortRange(IEnumerable items, IComparer<TItem> comparer);
    }
}
