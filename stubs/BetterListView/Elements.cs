// Stand-in for the list-view base class the thumbnail browser is built on (outside code that
// can't be had here): the element, collection, layout and painter types, with only the members
// this program calls. See BetterListView.cs for the control itself.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>Which property of an element changed.</summary>
internal enum ElementPropertyType
{
    Text,
    Image
}

namespace ComponentOwl.BetterThumbnailBrowser
{
    public enum BetterListViewView
    {
        Details,
        LargeIcon,
        List,
        SmallIcon,
        Thumbnails,
        Tile
    }

    public enum BetterListViewColumnHeaderDisplayMode
    {
        Hide,
        ShowDetails,
        ShowAlways
    }

    public enum ImageBorderType
    {
        None,
        Single
    }

    public enum BetterListViewToolTipLocation
    {
        Mouse,
        Bottom
    }

    /// <summary>An element of the list: it knows its position in its collection.</summary>
    public abstract class BetterListViewElementBase
    {
        public int Index { get; internal set; } = -1;
    }

    public abstract class BetterListViewElementCollectionBase
    {
        public abstract int Count { get; }
    }

    /// <summary>Describes a change of an element collection.</summary>
    public sealed class BetterListViewElementCollectionChangeInfo
    {
    }

    public class BetterListViewSubItem : BetterListViewElementBase
    {
        public BetterListViewSubItem()
        {
        }

        public BetterListViewSubItem(string text)
        {
            Text = text;
        }

        /// <summary>The value the sub-item stands for; shown when it has no text.</summary>
        public IComparable Key { get; set; }

        public string Text { get; set; }

        internal string DisplayText
        {
            get { return Text ?? (Key != null ? Key.ToString() : string.Empty); }
        }
    }

    public class BetterListViewSubItemCollection : BetterListViewElementCollectionBase, IEnumerable<BetterListViewSubItem>
    {
        private readonly List<BetterListViewSubItem> subItems = new List<BetterListViewSubItem>();

        public override int Count
        {
            get { return subItems.Count; }
        }

        public BetterListViewSubItem this[int index]
        {
            get { return subItems[index]; }
        }

        public void Add(BetterListViewSubItem subItem)
        {
            subItem.Index = subItems.Count;
            subItems.Add(subItem);
        }

        public void AddRange(IEnumerable<BetterListViewSubItem> range)
        {
            foreach (BetterListViewSubItem subItem in range)
                Add(subItem);
        }

        public IEnumerator<BetterListViewSubItem> GetEnumerator()
        {
            return subItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class BetterListViewItem : BetterListViewElementBase
    {
        private readonly BetterListViewSubItemCollection subItems = new BetterListViewSubItemCollection();
        private readonly BetterListViewToolTipInfoCollection toolTips = new BetterListViewToolTipInfoCollection();
        private Image image;

        public BetterListViewItem()
            : this(string.Empty)
        {
        }

        public BetterListViewItem(string text)
        {
            subItems.Add(new BetterListViewSubItem(text));
        }

        /// <summary>The item's text: that of its first sub-item.</summary>
        public string Text
        {
            get { return subItems[0].Text; }
            set { subItems[0].Text = value; }
        }

        public object Tag { get; set; }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Invalidate();
            }
        }

        public BetterListViewSubItemCollection SubItems
        {
            get { return subItems; }
        }

        public BetterListViewToolTipInfoCollection ToolTips
        {
            get { return toolTips; }
        }

        /// <summary>The list the item is in, or null.</summary>
        internal BetterListView ListView { get; set; }

        /// <summary>Repaints the item.</summary>
        public void Invalidate()
        {
            BetterListView listView = ListView;
            if (listView != null)
                listView.InvalidateItem(this);
        }
    }

    public class BetterListViewItemCollection : BetterListViewElementCollectionBase, IEnumerable<BetterListViewItem>
    {
        private readonly BetterListView owner;
        private readonly List<BetterListViewItem> items = new List<BetterListViewItem>();

        internal BetterListViewItemCollection(BetterListView owner)
        {
            this.owner = owner;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public BetterListViewItem this[int index]
        {
            get { return items[index]; }
        }

        public void AddRange(IEnumerable<BetterListViewItem> range)
        {
            foreach (BetterListViewItem item in range)
            {
                item.Index = items.Count;
                item.ListView = owner;
                items.Add(item);
            }
            owner.RefreshLayout();
        }

        public void Clear()
        {
            foreach (BetterListViewItem item in items)
            {
                item.ListView = null;
                item.Index = -1;
            }
            items.Clear();
            owner.RefreshLayout();
        }

        public IEnumerator<BetterListViewItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class BetterListViewToolTipInfo
    {
        public BetterListViewToolTipInfo(BetterListViewToolTipLocation location, string text)
        {
            Location = location;
            Text = text;
        }

        public BetterListViewToolTipLocation Location { get; }

        public string Text { get; }
    }

    public class BetterListViewToolTipInfoCollection : Collection<BetterListViewToolTipInfo>
    {
    }

    /// <summary>Scrolling of the items list.</summary>
    public class BetterListViewScrollProperties
    {
    }

    /// <summary>A fixed image size of a layout.</summary>
    public struct BetterListViewImageSize
    {
        public BetterListViewImageSize(Size minimumSize, Size maximumSize)
        {
            MinimumSize = minimumSize;
            MaximumSize = maximumSize;
        }

        public Size MinimumSize { get; }

        public Size MaximumSize { get; }
    }

    /// <summary>
    /// How the items of one view are laid out. Every change lays the list out again.
    /// </summary>
    public class BetterListViewLayoutItems
    {
        private readonly BetterListView owner;
        private BetterListViewImageSize imageSize;
        private bool autoSizeImages = true;
        private Size elementOuterPadding;
        private bool center;
        private Color imageBorderColor = Painter.DefaultBorderColor;
        private int imageBorderThickness;
        private ImageBorderType imageBorderType;
        private Padding imagePadding;
        private Padding elementInnerPadding;
        private int maximumTextLines;
        private Padding textPadding;

        internal BetterListViewLayoutItems(BetterListView owner, bool grid, bool textBelow)
        {
            this.owner = owner;
            Grid = grid;
            TextBelow = textBelow;
            elementOuterPadding = DefaultElementOuterPadding;
            center = DefaultCenter;
            imageBorderThickness = DefaultImageBorderThickness;
            imageBorderType = DefaultImageBorderType;
            imagePadding = DefaultImagePadding;
            elementInnerPadding = DefaultElementInnerPadding;
            maximumTextLines = DefaultMaximumTextLines;
            textPadding = DefaultTextPadding;
        }

        /// <summary>Items stand in a grid rather than one a row.</summary>
        internal bool Grid { get; }

        /// <summary>The text stands below the image rather than beside it.</summary>
        internal bool TextBelow { get; }

        public bool DefaultCenter { get { return false; } }
        public int DefaultImageBorderThickness { get { return 1; } }
        public ImageBorderType DefaultImageBorderType { get { return ImageBorderType.Single; } }
        public Padding DefaultImagePadding { get { return new Padding(2); } }
        public Padding DefaultElementInnerPadding { get { return new Padding(2); } }
        public Size DefaultElementOuterPadding { get { return new Size(4, 4); } }
        public int DefaultMaximumTextLines { get { return 2; } }
        public Padding DefaultTextPadding { get { return new Padding(2); } }

        public BetterListViewImageSize ImageSize
        {
            get { return imageSize; }
            set { imageSize = value; Changed(); }
        }

        public bool AutoSizeImages
        {
            get { return autoSizeImages; }
            set { autoSizeImages = value; Changed(); }
        }

        public Size ElementOuterPadding
        {
            get { return elementOuterPadding; }
            set { elementOuterPadding = value; Changed(); }
        }

        public bool Center
        {
            get { return center; }
            set { center = value; Changed(); }
        }

        public Color ImageBorderColor
        {
            get { return imageBorderColor; }
            set { imageBorderColor = value; Changed(); }
        }

        public int ImageBorderThickness
        {
            get { return imageBorderThickness; }
            set { imageBorderThickness = value; Changed(); }
        }

        public ImageBorderType ImageBorderType
        {
            get { return imageBorderType; }
            set { imageBorderType = value; Changed(); }
        }

        public Padding ImagePadding
        {
            get { return imagePadding; }
            set { imagePadding = value; Changed(); }
        }

        public Padding ElementInnerPadding
        {
            get { return elementInnerPadding; }
            set { elementInnerPadding = value; Changed(); }
        }

        public int MaximumTextLines
        {
            get { return maximumTextLines; }
            set { maximumTextLines = value; Changed(); }
        }

        public Padding TextPadding
        {
            get { return textPadding; }
            set { textPadding = value; Changed(); }
        }

        /// <summary>
        /// The image frame: the fixed size, or a default one while images size themselves.
        /// </summary>
        internal Size FrameSize
        {
            get
            {
                Size size = imageSize.MinimumSize;
                return autoSizeImages || size.Width <= 0 || size.Height <= 0 ? new Size(32, 32) : size;
            }
        }

        private void Changed()
        {
            owner.RefreshLayout();
        }
    }

    public class BetterListViewSubItemBounds
    {
        internal BetterListViewSubItemBounds(Rectangle boundsImage, Rectangle boundsText)
        {
            BoundsImage = boundsImage;
            BoundsText = boundsText;
        }

        public Rectangle BoundsImage { get; }

        public Rectangle BoundsText { get; }
    }

    public class BetterListViewItemBounds
    {
        internal BetterListViewItemBounds(Rectangle boundsItem, BetterListViewSubItemBounds itemText)
        {
            BoundsItem = boundsItem;
            SubItemBounds = new ReadOnlyCollection<BetterListViewSubItemBounds>(new[] { itemText });
        }

        public Rectangle BoundsItem { get; }

        /// <summary>The bounds of sub-item 0: the item's image and text.</summary>
        public ReadOnlyCollection<BetterListViewSubItemBounds> SubItemBounds { get; }
    }

    public class BetterListViewDrawItemEventArgs : EventArgs
    {
        public BetterListViewDrawItemEventArgs(Graphics graphics, BetterListViewItem item, BetterListViewItemBounds itemBounds, bool drawImageBorder)
        {
            Graphics = graphics;
            Item = item;
            ItemBounds = itemBounds;
            DrawImageBorder = drawImageBorder;
        }

        public Graphics Graphics { get; }

        public BetterListViewItem Item { get; }

        public BetterListViewItemBounds ItemBounds { get; }

        /// <summary>Whether the default drawing frames the image.</summary>
        public bool DrawImageBorder { get; set; }
    }

    public class BetterListViewViewChangedEventArgs : EventArgs
    {
        public BetterListViewViewChangedEventArgs(BetterListViewView viewOld, BetterListViewView viewNew)
        {
            ViewOld = viewOld;
            ViewNew = viewNew;
        }

        public BetterListViewView ViewOld { get; }

        public BetterListViewView ViewNew { get; }
    }

    public class BetterListViewHitTestInfo
    {
        internal BetterListViewHitTestInfo(BetterListViewItem itemDisplay)
        {
            ItemDisplay = itemDisplay;
        }

        /// <summary>The item shown at the point, or null.</summary>
        public BetterListViewItem ItemDisplay { get; }
    }

    public static class Painter
    {
        public static readonly Color DefaultBorderColor = Color.FromArgb(160, 160, 160);

        /// <summary>
        /// Fits a size into a frame keeping its ratio: inside the frame, or covering it when
        /// fill is set. A size already inside the frame is kept unless enlarge is set.
        /// </summary>
        public static Size ToIsotropicSize(Size sizeSource, Size sizeFrame, bool enlarge, bool fill)
        {
            if (sizeSource.Width <= 0 || sizeSource.Height <= 0)
                return Size.Empty;
            if (!enlarge && sizeSource.Width <= sizeFrame.Width && sizeSource.Height <= sizeFrame.Height)
                return sizeSource;
            double ratioWidth = (double)sizeFrame.Width / sizeSource.Width;
            double ratioHeight = (double)sizeFrame.Height / sizeSource.Height;
            double ratio = fill ? Math.Max(ratioWidth, ratioHeight) : Math.Min(ratioWidth, ratioHeight);
            return new Size(Math.Max(1, (int)Math.Round(sizeSource.Width * ratio)), Math.Max(1, (int)Math.Round(sizeSource.Height * ratio)));
        }
    }
}
