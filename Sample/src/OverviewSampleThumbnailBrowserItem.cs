/*
 * Thumbnail item that keeps its image in Tag, a fixed order used for sorting, and its rating and
 * date as sub-item keys. It also carries a bottom tooltip showing the filename, rating and time.
 */
using System;
using System.Drawing;
using System.Globalization;
using Microsoft.VisualBasic.CompilerServices;

namespace ComponentOwl.BetterThumbnailBrowser.Samples.VB
{
    internal sealed class OverviewSampleThumbnailBrowserItem : BetterThumbnailBrowserItem
    {
		private readonly int m_customOrder;

		public int CustomOrder
		{
			get
			{
				return this.m_customOrder;
			}
		}

		/// <summary>
		/// Date and Rating convert the stored key objects back with Visual Basic conversions, and
		/// their setters store the value itself as the key.
		/// </summary>
		public DateTime Date
		{
			get
			{
				return Conversions.ToDate(base.SubItems[2].Key);
			}
			set
			{
				base.SubItems[2].Key = value;
			}
		}

		public int Rating
		{
			get
			{
				return Conversions.ToInteger(base.SubItems[1].Key);
			}
			set
			{
				base.SubItems[1].Key = value;
			}
		}

		public OverviewSampleThumbnailBrowserItem(System.Drawing.Image image, string text, string filename, int customOrder, int rating, DateTime date)
		{
			this.m_customOrder = customOrder;
			this.Tag = image;
			this.Text = text;
			// The rating sub-item is added before the date sub-item, matching indices 1 and 2 read
			// by Rating and Date.
			BetterListViewSubItem[] subItems = new BetterListViewSubItem[] { new BetterListViewSubItem(), new BetterListViewSubItem() };
			subItems[0].Key = rating;
			subItems[1].Key = date;
			base.SubItems.AddRange(subItems);
			base.ToolTips.Add(new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Bottom, string.Format("Title:  {0}{1}Rating:  {2} %{1}Time:  {3}", filename, Environment.NewLine, rating, date.ToString("T", CultureInfo.InvariantCulture))));
		}
	}
}
