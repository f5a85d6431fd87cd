// Stand-in for the list-view control the thumbnail browser derives from (outside code that can't
// be had here). It lays items out in the six views, draws each item's image fitted into its
// frame with its text, scrolls, shows item tooltips, binds to a data source and opens the
// activation dialog: only the members this program calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    public class BetterListView : Control
    {
        /// <summary>
        /// Sub-items in Details view are drawn at fixed 120-pixel steps in this stub, unlike the
        /// library, where each column header carries its own width.
        /// </summary>
        private const int DetailsColumnWidth = 120;
        private const int TileTextWidth = 160;

        private readonly BetterListViewItemCollection items;
        private readonly VScrollBar scrollBar = new VScrollBar();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Dictionary<BetterListViewItem, BetterListViewItemBounds> itemBounds = new Dictionary<BetterListViewItem, BetterListViewItemBounds>();
        private ReadOnlyCollection<BetterListViewItem> visibleItems = new ReadOnlyCollection<BetterListViewItem>(new BetterListViewItem[0]);
        private BetterListViewView view = BetterListViewView.LargeIcon;
        private BetterListViewColumnHeaderDisplayMode columnsDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowDetails;
        private BetterListViewItem toolTipItem;
        private object dataSource;
        private int updateCount;

        public BetterListView()
        {
            items = new BetterListViewItemCollection(this);
            LayoutItemsDetails = new BetterListViewLayoutItems(this, false, false);
            LayoutItemsDetailsColumns = new BetterListViewLayoutItems(this, false, false);
            LayoutItemsLargeIcon = new BetterListViewLayoutItems(this, true, true);
            LayoutItemsList = new BetterListViewLayoutItems(this, false, false);
            LayoutItemsSmallIcon = new BetterListViewLayoutItems(this, false, false);
            LayoutItemsThumbnails = new BetterListViewLayoutItems(this, true, true);
            LayoutItemsTile = new BetterListViewLayoutItems(this, true, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            scrollBar.Dock = DockStyle.Right;
            scrollBar.Visible = false;
            scrollBar.ValueChanged += (sender, e) => OnScrollBarValueChanged(sender, e);
            Controls.Add(scrollBar);
        }

        public BetterListViewLayoutItems LayoutItemsDetails { get; }
        public BetterListViewLayoutItems LayoutItemsDetailsColumns { get; }
        public BetterListViewLayoutItems LayoutItemsLargeIcon { get; }
        public BetterListViewLayoutItems LayoutItemsList { get; }
        public BetterListViewLayoutItems LayoutItemsSmallIcon { get; }
        public BetterListViewLayoutItems LayoutItemsThumbnails { get; }
        public BetterListViewLayoutItems LayoutItemsTile { get; }

        public BetterListViewItemCollection Items
        {
            get { return items; }
        }

        /// <summary>Items at least partly in the client area, as of the last layout.</summary>
        public ReadOnlyCollection<BetterListViewItem> VisibleItems
        {
            get { return visibleItems; }
        }

        public BetterListViewView View
        {
            get { return view; }
            set
            {
                if (value == view)
                    return;
                BetterListViewView viewOld = view;
                view = value;
                OnViewChanged(new BetterListViewViewChangedEventArgs(viewOld, value));
            }
        }

        public BetterListViewColumnHeaderDisplayMode ColumnsDisplayMode
        {
            get { return columnsDisplayMode; }
            set { columnsDisplayMode = value; RefreshLayout(); }
        }

        /// <summary>Whether column headers are shown in the current view.</summary>
        public bool ColumnsVisible
        {
            get
            {
                return columnsDisplayMode == BetterListViewColumnHeaderDisplayMode.ShowAlways ||
                       (columnsDisplayMode == BetterListViewColumnHeaderDisplayMode.ShowDetails && view == BetterListViewView.Details);
            }
        }

        /// <summary>A list whose rows become the items, one item a row.</summary>
        [DefaultValue(null)]
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                DataBind();
            }
        }

        private BetterListViewLayoutItems CurrentLayout
        {
            get
            {
                switch (view)
                {
                    case BetterListViewView.Details: return ColumnsVisible ? LayoutItemsDetailsColumns : LayoutItemsDetails;
                    case BetterListViewView.LargeIcon: return LayoutItemsLargeIcon;
                    case BetterListViewView.List: return LayoutItemsList;
                    case BetterListViewView.SmallIcon: return LayoutItemsSmallIcon;
                    case BetterListViewView.Tile: return LayoutItemsTile;
                    default: return LayoutItemsThumbnails;
                }
            }
        }

        /// <summary>Shows the activation dialog modally.</summary>
        public static void ShowOfflineActivationDialog()
        {
            using (var dialog = new ComponentOwl.Activator.MainForm())
                dialog.ShowDialog();
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
            RefreshLayout();
        }

        public BetterListViewHitTestInfo HitTest(Point location)
        {
            foreach (BetterListViewItem item in visibleItems)
            {
                BetterListViewItemBounds bounds;
                if (itemBounds.TryGetValue(item, out bounds) && bounds.BoundsItem.Contains(location))
                    return new BetterListViewHitTestInfo(item);
            }
            return new BetterListViewHitTestInfo(null);
        }

        protected virtual void OnViewChanged(BetterListViewViewChangedEventArgs eventArgs)
        {
            RefreshLayout();
        }

        protected virtual void OnScrollBarValueChanged(object sender, EventArgs eventArgs)
        {
            RefreshLayout();
        }

        /// <summary>Makes an item of one data-source row: its first member is the text, the others sub-items.</summary>
        protected virtual BetterListViewItem DataCreateItem(CurrencyManager currentDataManager, BindingMemberInfo[] currentDisplayMembers, int index)
        {
            object row = currentDataManager.List[index];
            PropertyDescriptorCollection properties = currentDataManager.GetItemProperties();
            var item = new BetterListViewItem();
            for (int i = 0; i < currentDisplayMembers.Length; i++)
            {
                object value = properties.Find(currentDisplayMembers[i].BindingMember, true).GetValue(row);
                string text = Convert.ToString(value);
                if (i == 0)
                    item.Text = text;
                else
                    item.SubItems.Add(new BetterListViewSubItem(text) { Key = value as IComparable });
            }
            return item;
        }

        protected virtual void OnDrawItem(BetterListViewDrawItemEventArgs eventArgs)
        {
            BetterListViewLayoutItems layout = CurrentLayout;
            BetterListViewItem item = eventArgs.Item;
            Graphics graphics = eventArgs.Graphics;
            BetterListViewSubItemBounds bounds = eventArgs.ItemBounds.SubItemBounds[0];
            Rectangle frame = bounds.BoundsImage;
            Image image = item.Image;
            if (image != null)
            {
                Size size = Painter.ToIsotropicSize(image.Size, frame.Size, false, false);
                graphics.DrawImage(image, new Rectangle(frame.Left + (frame.Width - size.Width) / 2, frame.Top + (frame.Height - size.Height) / 2, size.Width, size.Height));
            }
            if (eventArgs.DrawImageBorder && layout.ImageBorderType != ImageBorderType.None && layout.ImageBorderThickness > 0)
            {
                int thickness = layout.ImageBorderThickness;
                Rectangle border = Rectangle.Inflate(frame, layout.ImagePadding.Left, layout.ImagePadding.Top);
                using (var pen = new Pen(layout.ImageBorderColor, thickness))
                {
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    graphics.DrawRectangle(pen, border);
                }
            }
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                                    (layout.TextBelow ? TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak : TextFormatFlags.VerticalCenter);
            Rectangle textBounds = bounds.BoundsText;
            if (view == BetterListViewView.Tile && item.SubItems.Count > 1)
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(graphics, item.Text, Font, textBounds, ForeColor, flags);
            for (int i = 1; i < item.SubItems.Count; i++)
            {
                Rectangle subBounds = view == BetterListViewView.Details
                    ? new Rectangle(textBounds.Left + i * DetailsColumnWidth, textBounds.Top, DetailsColumnWidth, textBounds.Height)
                    : view == BetterListViewView.Tile
                        ? new Rectangle(textBounds.Left, textBounds.Top + i * Font.Height, textBounds.Width, Font.Height)
                        : Rectangle.Empty;
                if (!subBounds.IsEmpty)
                    TextRenderer.DrawText(graphics, item.SubItems[i].DisplayText, Font, subBounds, SystemColors.GrayText, flags & ~TextFormatFlags.WordBreak);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            BetterListViewLayoutItems layout = CurrentLayout;
            foreach (BetterListViewItem item in visibleItems)
            {
                BetterListViewItemBounds bounds;
                if (itemBounds.TryGetValue(item, out bounds) && bounds.BoundsItem.IntersectsWith(e.ClipRectangle))
                    OnDrawItem(new BetterListViewDrawItemEventArgs(e.Graphics, item, bounds, layout.ImageBorderType != ImageBorderType.None));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshLayout();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!scrollBar.Visible)
                return;
            int value = scrollBar.Value - e.Delta / 120 * scrollBar.SmallChange;
            scrollBar.Value = Math.Max(scrollBar.Minimum, Math.Min(value, scrollBar.Maximum - scrollBar.LargeChange + 1));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            BetterListViewItem item = HitTest(e.Location).ItemDisplay;
            if (ReferenceEquals(item, toolTipItem))
                return;
            toolTipItem = item;
            if (item == null || item.ToolTips.Count == 0)
            {
                toolTip.Hide(this);
                return;
            }
            BetterListViewToolTipInfo info = item.ToolTips[0];
            if (info.Location == BetterListViewToolTipLocation.Bottom)
            {
                Rectangle bounds = itemBounds[item].BoundsItem;
                toolTip.Show(info.Text, this, bounds.Left, bounds.Bottom);
            }
            else
                toolTip.Show(info.Text, this, e.X, e.Y + Cursor.Size.Height);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            toolTipItem = null;
            toolTip.Hide(this);
        }

        internal void InvalidateItem(BetterListViewItem item)
        {
            BetterListViewItemBounds bounds;
            if (updateCount == 0 && IsHandleCreated && itemBounds.TryGetValue(item, out bounds))
                Invalidate(bounds.BoundsItem);
        }

        /// <summary>Lays the items out again (unless an update is open) and repaints.</summary>
        internal void RefreshLayout()
        {
            if (updateCount > 0 || items == null || LayoutItemsTile == null)
                return;
            BetterListViewLayoutItems layout = CurrentLayout;
            Size frame = layout.FrameSize;
            Padding inner = layout.ElementInnerPadding;
            Padding imagePadding = layout.ImagePadding;
            Padding textPadding = layout.TextPadding;
            Size spacing = layout.ElementOuterPadding;
            int lines = Math.Max(1, layout.MaximumTextLines);
            int lineHeight = Font.Height;
            int width = Math.Max(1, ClientSize.Width - scrollBar.Width);
            Size cell;
            if (!layout.Grid)
                cell = new Size(Math.Max(1, width - 2 * spacing.Width), inner.Vertical + Math.Max(imagePadding.Vertical + frame.Height, textPadding.Vertical + lineHeight));
            else if (layout.TextBelow)
                cell = new Size(inner.Horizontal + imagePadding.Horizontal + frame.Width, inner.Vertical + imagePadding.Vertical + frame.Height + textPadding.Vertical + lines * lineHeight);
            else
                cell = new Size(inner.Horizontal + imagePadding.Horizontal + frame.Width + textPadding.Horizontal + TileTextWidth, inner.Vertical + Math.Max(imagePadding.Vertical + frame.Height, textPadding.Vertical + 3 * lineHeight));
            int columns = layout.Grid ? Math.Max(1, (width - spacing.Width) / (cell.Width + spacing.Width)) : 1;
            int left = spacing.Width;
            if (layout.Grid && layout.Center)
                left = Math.Max(spacing.Width, (width - columns * cell.Width - (columns - 1) * spacing.Width) / 2);
            int rows = (items.Count + columns - 1) / columns;
            int contentHeight = spacing.Height + rows * (cell.Height + spacing.Height);
            bool scrolling = contentHeight > ClientSize.Height && ClientSize.Height > 0;
            scrollBar.Visible = scrolling;
            if (scrolling)
            {
                scrollBar.Maximum = contentHeight - 1;
                scrollBar.LargeChange = ClientSize.Height;
                scrollBar.SmallChange = cell.Height + spacing.Height;
                if (scrollBar.Value > contentHeight - ClientSize.Height)
                    scrollBar.Value = contentHeight - ClientSize.Height;
            }
            else if (scrollBar.Value != 0)
                scrollBar.Value = 0;
            int top = spacing.Height - (scrolling ? scrollBar.Value : 0);
            var client = new Rectangle(Point.Empty, ClientSize);
            var visible = new List<BetterListViewItem>();
            itemBounds.Clear();
            foreach (BetterListViewItem item in items)
            {
                int x = left + item.Index % columns * (cell.Width + spacing.Width);
                int y = top + item.Index / columns * (cell.Height + spacing.Height);
                var image = new Rectangle(x + inner.Left + imagePadding.Left, y + inner.Top + imagePadding.Top, frame.Width, frame.Height);
                Rectangle text = layout.TextBelow
                    ? new Rectangle(x + inner.Left + textPadding.Left, image.Bottom + imagePadding.Bottom + textPadding.Top, cell.Width - inner.Horizontal - textPadding.Horizontal, lines * lineHeight)
                    : new Rectangle(image.Right + imagePadding.Right + textPadding.Left, y + inner.Top + textPadding.Top, x + cell.Width - inner.Right - textPadding.Right - image.Right - imagePadding.Right - textPadding.Left, cell.Height - inner.Vertical - textPadding.Vertical);
                var bounds = new BetterListViewItemBounds(new Rectangle(x, y, cell.Width, cell.Height), new BetterListViewSubItemBounds(image, text));
                itemBounds[item] = bounds;
                if (bounds.BoundsItem.IntersectsWith(client))
                    visible.Add(item);
            }
            visibleItems = visible.AsReadOnly();
            Invalidate();
        }

        private void DataBind()
        {
            BeginUpdate();
            try
            {
                items.Clear();
                if (dataSource == null)
                    return;
                var manager = (CurrencyManager)(BindingContext ?? new BindingContext())[dataSource];
                var members = new List<BindingMemberInfo>();
                foreach (PropertyDescriptor property in manager.GetItemProperties())
                    members.Add(new BindingMemberInfo(property.Name));
                var rows = new List<BetterListViewItem>(manager.Count);
                for (int index = 0; index < manager.Count; index++)
                    rows.Add(DataCreateItem(manager, members.ToArray(), index));
                items.AddRange(rows);
            }
            finally
            {
                EndUpdate();
            }
        }
    }
}
