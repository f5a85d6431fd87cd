/*
 * Thumbnail browser that paints a star rating strip at the top-left of each undecorated item's
 * image. The item under the mouse gets a bright strip and the others get a dimmed one. Both strips
 * are loaded from embedded resources at construction and released on dispose. Mouse moves store
 * the hovered item in a shared field and repaint the old and new items, and drawing reads that
 * field to choose the strip.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser.Samples.VB
{
    internal sealed class OverviewSampleThumbnailBrowser : BetterThumbnailBrowser
    {
		private const string PathImageStars = "ComponentOwl.BetterThumbnailBrowser.Samples.VB.stars.png";

		private const string PathImageStarsInactive = "ComponentOwl.BetterThumbnailBrowser.Samples.VB.stars-inactive.png";

		private const int SizeIconStar = 16;

		private const int SpacingRating = 4;

		private readonly System.Drawing.Image imageStars;

		private readonly System.Drawing.Image imageStarsInactive;

		private BetterListViewItem itemDraw;

		public OverviewSampleThumbnailBrowser()
		{
			this.itemDraw = null;
			this.imageStars = System.Drawing.Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(PathImageStars));
			this.imageStarsInactive = System.Drawing.Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(PathImageStarsInactive));
		}

		protected override void Dispose(bool disposing)
		{
			// The base stops loading first, since that may still paint items with the stars.
			base.Dispose(disposing);
			if (disposing)
			{
				this.imageStars.Dispose();
				this.imageStarsInactive.Dispose();
			}
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove(e);
			BetterListViewItem hitItem = this.HitTest(e.Location).ItemDisplay;
			// The repaint happens only when the hovered item changes. Both the newly and
			// previously hovered items are invalidated so each redraws with the correct strip.
			if (!object.ReferenceEquals(hitItem, this.itemDraw))
			{
                BeginUpdate();
				if (hitItem != null)
				{
					hitItem.Invalidate();
				}
				if (this.itemDraw != null)
				{
					this.itemDraw.Invalidate();
				}
				this.itemDraw = hitItem;
				EndUpdate();
			}
		}

		protected override void OnDrawItem(BetterListViewDrawItemEventArgs eventArgs)
		{
			// Only items whose Tag is null get an image border and stars.
			bool decorate = eventArgs.Item.Tag == null;
			eventArgs.DrawImageBorder = decorate;
			base.OnDrawItem(eventArgs);
			if (decorate)
			{
				// The rating is scaled to a 16-pixel row of the strip. Math.Round rounds halves to
				// even, so 50 gives row 2 and 70 gives row 4.
				int ratingRow = checked((int)Math.Round((double)((OverviewSampleThumbnailBrowserItem)eventArgs.Item).Rating / 20));
				System.Drawing.Rectangle bounds = eventArgs.ItemBounds.SubItemBounds[0].BoundsImage;
				// Stars are skipped when the image area is narrower than the strip.
				if (bounds.Width >= this.imageStars.Width)
				{
					eventArgs.Graphics.DrawImage((object.ReferenceEquals(eventArgs.Item, this.itemDraw) ? this.imageStars : this.imageStarsInactive), checked(new System.Drawing.Rectangle(bounds.Left + SpacingRating, bounds.Top + SpacingRating, this.imageStars.Width, SizeIconStar)), 0, checked(ratingRow * SizeIconStar), this.imageStars.Width, SizeIconStar, GraphicsUnit.Pixel);
				}
			}
		}
	}
}
