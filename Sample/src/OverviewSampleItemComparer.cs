/*
 * Orders browser items so that items visible in the given browser come before hidden ones, then by
 * custom order. Each comparison rebuilds and sorts the visible indices, so the current visible set
 * is read on every call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ComponentOwl.BetterThumbnailBrowser.Samples.VB
{
    internal sealed class OverviewSampleItemComparer : IComparer<BetterThumbnailBrowserItem>
    {
        private readonly BetterThumbnailBrowser thumbnailBrowser;

        public OverviewSampleItemComparer(BetterThumbnailBrowser thumbnailBrowser)
        {
            this.thumbnailBrowser = thumbnailBrowser;
        }

        int IComparer<BetterThumbnailBrowserItem>.Compare(BetterThumbnailBrowserItem itemA, BetterThumbnailBrowserItem itemB)
        {
            ReadOnlyCollection<BetterListViewItem> visibleItems = this.thumbnailBrowser.VisibleItems;
            int[] visibleIndices = new int[visibleItems.Count];
            for (int index = 0; index < visibleItems.Count; index++)
            {
                visibleIndices[index] = visibleItems[index].Index;
            }
            Array.Sort<int>(visibleIndices);
            // A negative BinarySearch result means the index is absent, so the item is marked
            // hidden with 1. For A visible and B hidden, 0.CompareTo(1) gives -1 and A sorts
            // first.
            int hiddenA = Array.BinarySearch<int>(visibleIndices, itemA.Index) < 0 ? 1 : 0;
            int hiddenB = Array.BinarySearch<int>(visibleIndices, itemB.Index) < 0 ? 1 : 0;
            int result = hiddenA.CompareTo(hiddenB);
            if (result != 0)
            {
                return result;
            }
            // Both items must be OverviewSampleThumbnailBrowserItem, or the cast throws.
            int orderA = ((OverviewSampleThumbnailBrowserItem)itemA).CustomOrder;
            int orderB = ((OverviewSampleThumbnailBrowserItem)itemB).CustomOrder;
            return orderA.CompareTo(orderB);
        }
    }
}
