using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Implement this abstract class to add support for custom image loaders to the <see cref="BetterThumbnailBrowser"/> control.
	/// </summary>
	public abstract class ImageLoadingProvider : LoadingProvider
	{
		#region Instance Variables (2) 

		private bool restartOnExpand;
		/// <summary>
		/// Filled by LoadItem when synchronize is false and emptied once LoadItems applies it; every access
		/// is guarded by locking the list itself, since LoadItem runs on loader threads while
		/// LoadItems may run on the UI thread.
		/// </summary>
		private readonly List<StoredItem> storedItems = new List<StoredItem>();

		#endregion Instance Variables 

		#region Methods (12) 

		// Protected Methods (10) 

		/// <summary>
		/// Creates an image that is representative for the item, based on the specified target image size.
		/// </summary>
		/// <param name="item">The thumbnail browser item for which an image should be created.</param>
		/// <param name="targetImageSize">The desired image size for the preview of the specified thumbnail browser item. Note that
		/// the returned image may be bigger than the target image size, especially in case where the images optimized for
		/// you monitor are too small in your thumbnail browser. In that case the size of the image shoud honor the aspect ratio.
		/// If no size (<see cref="Size.Empty"/>) is specified, the maximum sizes are used by the <see cref="BetterThumbnailBrowser"/>.
		/// Also note that the returned image size is often not interpolated. All this means that you should
		/// implement a good interpolator in the <see cref="BetterThumbnailBrowserItem.PropertyChanged"/> event, because the 
		/// <see cref="BetterThumbnailBrowser"/> control will not interpolate the specified image for inspection.</param>
		/// 
		/// <param name="image">After the load procedure, this variable should hold the requested image specified by the
		/// <paramref name="targetImageSize"/>. If the requested image can't be loaded, this value should be null (preferred) or an
		/// empty image is assigned.</param>
		/// <param name="maximumImageSize">After the load procedure, this variable should hold the maximum image size. This is very important
		/// information to the <see cref="BetterThumbnailBrowser"/> control for strecher sizes in detailed view and for 
		/// centering the image. If the maximum size is not knwon, <see cref="Size.Empty"/> should be assigned.</param>
		/// <param name="data">If additional image information must be stored in the <see cref="BetterThumbnailBrowserItem"/>
		/// object, this variable should contain this information after the procedure. By this variable it is possible to save a 
		/// read just in case to come back to an item quickly. This value may be null. Note that this object should be cloned 
		/// if further accesses to this object is needed by the image loader after the method completes.</param>
		protected abstract void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out Image image, out Size maximumImageSize, out ILoadingProviderData data);

		/// <summary>
		/// Asynchronously loads one item of the specified <see cref="BetterThumbnailBrowser"/> control. This method invokes
		/// <see cref="ImageLoadingProvider.LoadItemAsync"/> to perform the real loading procedure.
		/// </summary>
		/// <param name="item">The item, where a preview image should be loaded.</param>
		/// <param name="targetImageSize">The target size of the image. Both the width and the height must be positive.</param>
		/// <param name="synchronize">If <b>true</b>, the item will be synchronized in the GUI, otherwise the item will be
		/// synchronized when <see cref="LoadItems"/> is called.</param>
		public override void LoadItem(BetterThumbnailBrowserItem item, Size targetImageSize, bool synchronize)
		{
			// Validation happens before the loader runs, so a bad call never reaches LoadItemAsync
			// and never leaves a half-built entry behind.
			if (item == null) throw new ArgumentNullException(nameof(item));

			// Zero in either dimension is rejected here, so Size.Empty never reaches LoadItemAsync
			// through this path even though the abstract contract mentions it.
			if (targetImageSize.Width <= 0 || targetImageSize.Height <= 0)
				throw new ArgumentOutOfRangeException("targetImageSize");

			Image image;
			Size maximumImageSize;
			ILoadingProviderData data;
			// The loader runs on the calling thread; only the hand-off of its result is marshalled
			// to the UI thread below.
			LoadItemAsync(item, targetImageSize, out image, out maximumImageSize, out data);

			if (synchronize)
			{
				// BeginInvoke queues the update without waiting, so this loader thread never
				// blocks on the UI thread; the image and data are handed over as they are, not
				// copied.
				if (ThumbnailBrowser.InvokeRequired)
				{
					ThumbnailBrowser.BeginInvoke(new LoadItemSyncDelegate(LoadItemSync), item, image, maximumImageSize, data);
				}
				else
				{
					LoadItemSync(item, image, maximumImageSize, data);
				}
			}
			else
			{
				// Results wait here until LoadItems pushes them to the control in one batch.
				lock (storedItems) storedItems.Add(new StoredItem(item, image, maximumImageSize, data));
			}
		}

		/// <summary>
		/// Synchronizes all previously loaded items.
		/// </summary>
		/// <exception cref="ThreadStateException">The thread from which this method is
		/// called doesn't satisfy the requirements of the provider.</exception>
		public override void LoadItems()
		{
			// The lock is held while the list is read and while LoadItemsSync walks it, so no
			// loader thread can add an entry mid-enumeration.
			lock (storedItems)
			{
				// Returning early on an empty list avoids a pointless BeginUpdate/EndUpdate pair
				// and an empty cross-thread post.
				if (storedItems.Count == 0) return;
				if (ThumbnailBrowser.InvokeRequired)
				{
					// Off the UI thread this re-posts the same method instead of touching the
					// control; the re-entered call takes the lock again on the UI thread and does
					// the work there.
					ThumbnailBrowser.BeginInvoke(new LoadItemsDelegate(LoadItems));
				}
				else
				{
					LoadItemsSync(storedItems);
					storedItems.Clear();
				}
			}
		}

		#endregion Methods 

		#region Nested Classes (2) 

		/// <summary>
		/// Specifies a stored item.
		/// </summary>
		protected class StoredItem
		{
			#region Fields (4) 

			/// <summary>
			/// A StoredItem holds one finished load result until it is applied; only the item is
			/// required, while image and data may be null for a failed load.
			/// </summary>
			private readonly BetterThumbnailBrowserItem item;
			private readonly Image image;
			private readonly Size maximumImageSize;
			private readonly ILoadingProviderData data;
			#endregion Fields 


			#region Properties (4) 

			/// <summary>
			/// Gets the data.
			/// </summary>
			/// <value>The data.</value>
			public ILoadingProviderData Data => data;
			/// <summary>
			/// Gets the image.
			/// </summary>
			/// <value>The image.</value>
			public Image Image => image;
			/// <summary>
			/// Gets the item.
			/// </summary>
			/// <value>The item.</value>
			public BetterThumbnailBrowserItem Item => item;
			/// <summary>
			/// Gets the maximum image size.
			/// </summary>
			/// <value>The maximum image size.</value>
			public Size MaximumImageSize => maximumImageSize;

			#endregion Properties 

			#region Constructors (1) 

			/// <summary>
			/// Initializes a new instance of the <see cref="StoredItem"/> class.
			/// </summary>
			public StoredItem(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data)
			{
				if (item == null) throw new ArgumentNullException("item");

				this.item = item;
				this.image = image;
				this.maximumImageSize = maximumImageSize;
				this.data = data;
			}

			#endregion Constructors 
		}

		/// <summary>
		/// Matches LoadItemSync's parameter list so BeginInvoke can pass the four values as
		/// positional arguments.
		/// </summary>
		private delegate void LoadItemSyncDelegate(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data);

		#endregion Nested Classes 

		#region Properties (1) 

		/// <summary>
		/// Gets or sets a value indicating whether all images should be reloaded if a folder expands.
		/// This option saves memory, but it depends on the loading performance of the used image loader.
		/// </summary>
		/// <value><b>True</b>, if all images should be reloaded if a folder expands; otherwise <b>false</b>.</value>
		public bool RestartOnExpand
		{
			get { return restartOnExpand; }
			set { restartOnExpand = value; }
		}

		#endregion Properties 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageLoadingProvider"/> class.
		/// </summary>
		/// <param name="thumbnailBrowser">The thumbnail browser control that is using the new loading provider.</param>
		/// <exception cref="ArgumentNullException"><b>thumbnailBrowser</b> is <b>null</b> (<b>Nothing</b> in Visual Basic).</exception>
		protected ImageLoadingProvider(BetterThumbnailBrowser thumbnailBrowser) : base(thumbnailBrowser)
		{
		}

		#endregion Constructors 
		/// <summary>
		/// Synchronizes the specified item with the thumbnail browser control.
		/// </summary>
		/// <param name="item">The item to synchronize.</param>
		/// <param name="image">The image.</param>
		/// <param name="maximumImageSize">The maximum size of the image.</param>
		/// <param name="data">The data used for load and sync an item.</param>
		protected virtual void LoadItemSync(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data)
		{
			// The item is shared with loader threads that read its Path under the same lock, so
			// image and size are written as one unit.
			lock (item.SyncRoot)
			{
				item.Image = image;
				item.MaximumImageSize = maximumImageSize;
			}
		}

		/// <summary>
		/// Synchronizes the items synchrnonously with the thumbnail browser control.
		/// </summary>
		/// <param name="storedItems">The items to synchronize.</param>
		protected virtual void LoadItemsSync(IEnumerable<StoredItem> storedItems)
		{
			// Batching all items between BeginUpdate and EndUpdate lets the control redraw once
			// instead of once per item.
			ThumbnailBrowser.BeginUpdate();
			foreach (var si in storedItems)
			{
				LoadItemSync(si.Item, si.Image, si.MaximumImageSize, si.Data);
			}
			// Not in a finally block: if LoadItemSync throws, EndUpdate is skipped.
			ThumbnailBrowser.EndUpdate();
		}

		/// <summary>
		/// Compares the specified sizes. The sizes are considered equal if either their widths or their heights match,
		/// because images that keep their aspect ratio fit into the frame in that case.
		/// </summary>
		/// <param name="sizeSource">The image size to compare.</param>
		/// <param name="sizeFrame">The size frame.</param>
		/// <returns><b>0</b> if the widths or the heights are equal; <b>1</b> if the source size is wider or higher than the frame size; otherwise
		/// <b>-1</b>.</returns>
		public static int CompareSizes(Size sizeSource, Size sizeFrame)
		{
			// A single matching dimension counts as a fit, e.g. 800x600 against a 800x400 frame
			// returns 0 even though the height is larger.
			if (sizeSource.Width == sizeFrame.Width || sizeSource.Height == sizeFrame.Height)
			{
				return 0;
			}
			// Either dimension larger means the source must shrink, e.g. 1000x300 against 800x400
			// returns +1.
			if (sizeSource.Width > sizeFrame.Width || sizeSource.Height > sizeFrame.Height)
			{
				return +1;
			}
			return -1;
		}


	}// ImageLoadingProvider
}// ComponentOwl.BetterThumbnailBrowser
