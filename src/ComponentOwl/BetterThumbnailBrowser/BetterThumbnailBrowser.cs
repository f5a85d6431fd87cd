/*
 * Turns a list view control into a thumbnail browser. Setting Path fills the list with one item
 * per matching image file in a directory, then hands a snapshot of those items to a background
 * loader. The loader's progress and completion reports are marshalled to the UI thread and raised
 * again as events. Thumbnail size is stored per view in the base layouts, and growing it by
 * setter, view change or Ctrl+wheel zoom can restart loading when an image provider asks for it.
 * The LoadingSnapshot instance is shared with the loader and is the lock around its providers,
 * items and target size, and loading is cancelled on disposal or when the containing form closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;

namespace ComponentOwl.BetterThumbnailBrowser{
    /// <summary>
    /// Provides methods for loading thumbnail images from specified files and a File Browser.
    /// </summary>
    [LicenseProvider(typeof(ThumbnailLicenseProvider))]
    [Docking(DockingBehavior.Ask)]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(BetterThumbnailBrowser),@"Resources.BetterThumbnailBrowser.bmp")]
    [Description(@"Thumbnail loading and browsing control")]
    public class BetterThumbnailBrowser: BetterListView{
        /// <summary>
        /// Smallest thumbnail edge, used for the Details, List and SmallIcon views and as the step
        /// of the mouse-wheel size ladder.
        /// </summary>
        const int MinThumbnailSize = 32;
        /// <summary>
        /// Default edge for the LargeIcon view.
        /// </summary>
        const int DefaultThumbnailSize = 64;
        /// <summary>
        /// Default edge for the Thumbnails and Tile views.
        /// </summary>
        const int DefaultThumbnailViewSize = 128;
        /// <summary>
        /// Number of entries in the default Ctrl+wheel ladder; with a 32-pixel step it yields
        /// square sizes from 32 up to 16 × 32 = 512.
        /// </summary>
        const int ThumbnailSizesMouseWheelCount = 16;
        /// <summary>
        /// Category for loading-related properties used in Property Grid controls.
        /// </summary>
        internal const string LoadingCategory = @"Loading";
        /// <summary>
        /// The Reset and ShouldSerialize methods below restore and compare against these defaults,
        /// so changing one changes which values the designer writes out.
        /// </summary>
        const BetterListViewColumnHeaderDisplayMode DefaultColumnsDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowAlways;
        const FilenameFormatOptions DefaultFilenameFormatOptions = FilenameFormatOptions.ShowExtension;
        const BetterListViewView DefaultView = BetterListViewView.Thumbnails;
        /// <summary>
        /// Represents the character separating the extensions in <see cref="BetterThumbnailBrowser.SupportedExtensions"/>.
        /// </summary>
        public const char ExtensionsSeparator = ';';

        /// <summary>
        /// Backing fields for the three events. Their accessors add and remove under a lock on this
        /// instance, and the On methods invoke whatever delegate is stored.
        /// </summary>
        ItemLoadedEventHandler itemLoadedDelegate;
        LoadingFinishedEventHandler loadingFinishedDelegate;
        ThumbnailSizeChangedEventHandler thumbnailSizeChangedDelegate;

        /// <summary>
        /// Does the loading work and reports through ProgressChanged and Completed, which
        /// InitializeLoading subscribes to.
        /// </summary>
        ThumbnailLoader loader;
        /// <summary>
        /// Shared with the loader. Every read or write of its Providers, Items and TargetSize in
        /// this class happens while holding a lock on this object, so it must exist before any of
        /// them runs.
        /// </summary>
        LoadingSnapshot snapshot;
        /// <summary>
        /// The form last found through FindForm, kept so the FormClosed handler can be removed from
        /// it when the control moves to another form.
        /// </summary>
        Form containingForm;

        /// <summary>
        /// Default filter list; ShouldSerializeSupportedExtensions compares against it by string
        /// value.
        /// </summary>
        static readonly string DefaultSupportedExtensions = @".png;.bmp;.dib;.rle;.jpg;.jpeg;.jpe;.jfif;.gif;.tif;.tiff;.ico";

        string path;
        /// <summary>
        /// Starts equal to DefaultFilenameFormatOptions, so labels show the extension until
        /// changed.
        /// </summary>
        FilenameFormatOptions filenameFormatOptions = FilenameFormatOptions.ShowExtension;
        /// <summary>
        /// Never null: the setter maps null to an empty string, and the Path setter splits it
        /// without a null check.
        /// </summary>
        string supportedExtensions = DefaultSupportedExtensions;
        /// <summary>
        /// Empty until the constructor fills it. While empty, Ctrl+wheel falls through to normal
        /// scrolling and Zoom returns false.
        /// </summary>
        ReadOnlyCollection<Size> thumbnailSizesMouseWheel = new ReadOnlyCollection<Size>(new Size[0]);

        /// <summary>
        /// Initializes a new instance of the <see cref="BetterThumbnailBrowser"/> class.
        /// </summary>
        public BetterThumbnailBrowser() {
            // Batches the layout changes made by the setters below; EndUpdate at the end applies
            // them at once.
            this.BeginUpdate();

            this.ColumnsDisplayMode = DefaultColumnsDisplayMode;
            this.View = DefaultView;

            // Must run before the SetThumbnailSize calls, since each call may go on to lock the
            // snapshot in RestartLoadingOnExpand, and locking a null reference throws.
            this.InitializeLoading();

            // Details sets both its with-columns and without-columns layouts, so this size holds
            // whether or not columns are shown.
            this.SetThumbnailSize(BetterListViewView.Details, new Size(MinThumbnailSize, MinThumbnailSize));
            this.SetThumbnailSize(BetterListViewView.LargeIcon, new Size(DefaultThumbnailSize, DefaultThumbnailSize));
            this.SetThumbnailSize(BetterListViewView.List, new Size(MinThumbnailSize, MinThumbnailSize));
            this.SetThumbnailSize(BetterListViewView.SmallIcon, new Size(MinThumbnailSize, MinThumbnailSize));
            this.SetThumbnailSize(BetterListViewView.Thumbnails, new Size(DefaultThumbnailViewSize, DefaultThumbnailViewSize));
            this.SetThumbnailSize(BetterListViewView.Tile, new Size(DefaultThumbnailViewSize, DefaultThumbnailViewSize));

            // Builds the zoom ladder where entry i is 32 × (i + 1) square. For example, i = 0
            // gives 32×32 and i = 3 gives 128×128, the Thumbnails default, so that default sits on
            // a ladder step.
            Size[] list = new Size[ThumbnailSizesMouseWheelCount];

            for(int i = 0; i < ThumbnailSizesMouseWheelCount; ++i){
                int size = MinThumbnailSize * (i + 1);
                list[i] = new Size(size, size);
            }

            thumbnailSizesMouseWheel = new ReadOnlyCollection<Size>(list);

            this.EndUpdate();
        }

        /// <summary>
        /// Clears resources associated with this instance.
        /// </summary>
        /// <param name="disposing"><c>false</c> to indicate that this method is called from finalizer.</param>
        protected override void Dispose(bool disposing){
            // The loader is cancelled only on explicit disposal, following the dispose pattern
            // that leaves managed members alone during finalization.
            if(disposing){
                DisposeLoading();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates a <see cref="BetterThumbnailBrowserItem"/> that represents data from a bound data source.
        /// </summary>
        /// <param name="currentDataManager">The <see cref="CurrencyManager"/> that provided the data to bind with.</param>
        /// <param name="currentDisplayMembers">The <see cref="BindingMemberInfo"/>s specifying the bindings for the item.</param>
        /// <param name="index">An integer specifying the index of the item in the data source.</param>
        /// <returns>Data-bound <see cref="BetterThumbnailBrowserItem"/> instance.</returns>
        protected override BetterListViewItem DataCreateItem(CurrencyManager currentDataManager, BindingMemberInfo[] currentDisplayMembers, int index){
            // Lets the base bind the row, then rebuilds it as the browser's own item type, so
            // LoadDataInternal, which casts every item, can handle data-bound rows.
            BetterListViewItem item = base.DataCreateItem(currentDataManager, currentDisplayMembers, index);

            BetterThumbnailBrowserItem thumbnailBrowserItem = new BetterThumbnailBrowserItem(item.Text);
            
            // Starts at 1 because the text went to the constructor instead; the remaining
            // sub-items are added to the new item as they are.
            for(int i = 1; i < item.SubItems.Count; ++i){
                thumbnailBrowserItem.SubItems.Add(item.SubItems[i]);
            }

            return thumbnailBrowserItem;
        }

        /// <summary>
        /// Occurs when single item have been loaded.
        /// </summary>
        [Description(@"Occurs when single item have been loaded")]
        [Category(LoadingCategory)]
        public event ItemLoadedEventHandler ItemLoaded{
            // Synchronized on an instance accessor locks on this instance, so concurrent
            // subscriptions from several threads cannot lose an update to the delegate field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{
                itemLoadedDelegate += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{
                itemLoadedDelegate -= value;
            }
        }

        /// <summary>
        /// Occurs when item loading has finished (raised even if loading have been cancelled or have failed.
        /// </summary>
        [Category(LoadingCategory)]
        [Description(@"Occurs when item loading has finished (raised even if loading have been cancelled or have failed.")]
        public event LoadingFinishedEventHandler LoadingFinished{
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{
                loadingFinishedDelegate += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{
                loadingFinishedDelegate -= value;
            }
        }

        /// <summary>
        /// Occurs when thumbnail image size has changed.
        /// </summary>
        [Category(LoadingCategory)]
        [Description(@"Occurs when thumbnail image size has changed")]
        public event ThumbnailSizeChangedEventHandler ThumbnailSizeChanged{
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{
                thumbnailSizeChangedDelegate += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{
                thumbnailSizeChangedDelegate -= value;
            }
        }
        
        /// <summary>
        /// Raises the <see cref="ItemLoaded"/> event.
        /// </summary>
        /// <param name="eventArgs">A <see cref="ItemLoadedEventArgs"/> that containes the event data.</param>
        protected virtual void OnItemLoaded(ItemLoadedEventArgs eventArgs){
            // The null check skips raising when nobody subscribed. This runs on the UI thread
            // because LoaderLoadReportHandler marshals before calling it.
            if(itemLoadedDelegate != null){
                itemLoadedDelegate(this, eventArgs);
            }
        }

        /// <summary>
        /// Raises the <see cref="LoadingFinished"/> event.
        /// </summary>
        /// <param name="eventArgs">A <see cref="LoadingFinishedEventArgs"/> that containes the event data.</param>
        protected virtual void OnLoadingFinished(LoadingFinishedEventArgs eventArgs){
            // Called from LoaderLoadCompletedHandler after marshalling, once per finished run
            // whether it succeeded, failed or was cancelled.
            if(loadingFinishedDelegate != null){
                loadingFinishedDelegate(this, eventArgs);
            }
        }

        /// <summary>
        /// Raises the <see cref="ThumbnailSizeChanged"/> event.
        /// </summary>
        /// <param name="eventArgs">A <see cref="ThumbnailSizeChangedEventArgs"/> that containes the event data.</param>
        protected virtual void OnThumbnailSizeChanged(ThumbnailSizeChangedEventArgs eventArgs){
            // Called by SetThumbnailSize after the layout is updated, with the view and its old
            // and new size.
            if(thumbnailSizeChangedDelegate != null){
                thumbnailSizeChangedDelegate(this, eventArgs);
            }
        }

        /// <summary>
        /// Increases thumbnail image size to the next better fitting size.
        /// </summary>
        /// <returns><c>true</c> if increasing was succesfull, <c>false</c> otherwise.</returns>
        public bool ZoomIn(){
            // Delegates to Zoom, which moves one step up the wheel ladder from the entry nearest
            // the current size.
            return this.Zoom(true);
        }
        
        /// <summary>
        /// Decreases thumbnail image size to the next better fitting size.
        /// </summary>
        /// <returns><c>true</c> if decreasing was succesfull, <c>false</c> otherwise.</returns>
        public bool ZoomOut(){
            return this.Zoom(false);
        }

        /// <summary>
        /// Retrieves thumbnail bounds for specified view.
        /// </summary>
        /// <param name="view">Desired view type.</param>
        /// <returns>Thumbnail image size for specified view type.</returns>
        public Size GetThumbnailSize(BetterListViewView view){
            // Returns the minimum image size, which equals the maximum because SetThumbnailSize
            // sets both to the same value. Details reads the layout matching the current column
            // visibility.
            switch(view){
            case BetterListViewView.Details:
                return (this.ColumnsVisible) ? LayoutItemsDetailsColumns.ImageSize.MinimumSize : LayoutItemsDetails.ImageSize.MinimumSize;
            case BetterListViewView.LargeIcon:
                return LayoutItemsLargeIcon.ImageSize.MinimumSize;
            case BetterListViewView.List:
                return LayoutItemsList.ImageSize.MinimumSize;
            case BetterListViewView.SmallIcon:
                return LayoutItemsSmallIcon.ImageSize.MinimumSize;
            case BetterListViewView.Thumbnails:
                return LayoutItemsThumbnails.ImageSize.MinimumSize;
            case BetterListViewView.Tile:
                return LayoutItemsTile.ImageSize.MinimumSize;
            default:
                // Any view value not listed, such as an undefined enum value, throws.
                throw new ApplicationException(string.Format(global::ComponentOwl.BetterThumbnailBrowser.Resources.BetterThumbnailBrowserException_UnsupportedViewTypeFormat, view));
            }
        }
        
        /// <summary>
        /// Sets thumbnail image size for specified view. Minimum and maximum are set to the same value.
        /// </summary>
        /// <param name="view">Desired view type.</param>
        /// <param name="thumbnailSize">New thumbnail size for specified view type.</param>
        public void SetThumbnailSize(BetterListViewView view, Size thumbnailSize){
            // Validates before anything changes, so an invalid size leaves every layout as it was.
            Checks.CheckSize(thumbnailSize, null);

            // Holds the size from before the change, taken from the layout being replaced, so the
            // event and the expand check can compare old and new. For Details it is read from the
            // without-columns layout.
            Size size;

            switch(view){
            case BetterListViewView.Details:
                size = LayoutItemsDetails.ImageSize.MinimumSize;
                // Turning off automatic image sizing keeps the layout from replacing the fixed
                // size set here.
                LayoutItemsDetails.AutoSizeImages = false;
                LayoutItemsDetails.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                LayoutItemsDetailsColumns.AutoSizeImages = false;
                LayoutItemsDetailsColumns.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                break;
            case BetterListViewView.LargeIcon:
                size = LayoutItemsLargeIcon.ImageSize.MinimumSize;
                LayoutItemsLargeIcon.AutoSizeImages = false;
                LayoutItemsLargeIcon.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                break;
            case BetterListViewView.List:
                size = LayoutItemsList.ImageSize.MinimumSize;
                LayoutItemsList.AutoSizeImages = false;
                LayoutItemsList.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                break;
            case BetterListViewView.SmallIcon:
                size = LayoutItemsSmallIcon.ImageSize.MinimumSize;
                LayoutItemsSmallIcon.AutoSizeImages = false;
                LayoutItemsSmallIcon.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                break;
            case BetterListViewView.Thumbnails:
                size = LayoutItemsThumbnails.ImageSize.MinimumSize;
                LayoutItemsThumbnails.AutoSizeImages = false;
                LayoutItemsThumbnails.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                break;
            case BetterListViewView.Tile:
                size = LayoutItemsTile.ImageSize.MinimumSize;
                LayoutItemsTile.AutoSizeImages = false;
                LayoutItemsTile.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
                break;
            default:
                throw new ApplicationException(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, global::ComponentOwl.BetterThumbnailBrowser.Resources.BetterThumbnailBrowserException_UnsupportedViewTypeFormat, view));
            }

            // Restarts loading only if the new size is larger in some dimension and a provider
            // asks for it.
            this.RestartLoadingOnExpand(size, thumbnailSize);

            // Raised even when nothing changed: setting 128×128 over 128×128 still fires, with
            // equal old and new sizes.
            OnThumbnailSizeChanged(new ThumbnailSizeChangedEventArgs(view, size, thumbnailSize));
        }
        
        /// <summary>
        /// Retrieves spacing between thumbnail images for specified view.
        /// </summary>
        /// <param name="view">Desired view type.</param>
        /// <returns>Spacing between thumbnail images for specified view type.</returns>
        public Size GetThumbnailSpacing(BetterListViewView view){
            // Spacing is the outer padding between items; Details again picks the layout matching
            // column visibility.
            switch(view){
            case BetterListViewView.Details:
                return (this.ColumnsVisible) ? LayoutItemsDetailsColumns.ElementOuterPadding : LayoutItemsDetails.ElementOuterPadding;
            case BetterListViewView.LargeIcon:
                return LayoutItemsLargeIcon.ElementOuterPadding;
            case BetterListViewView.List:
                return LayoutItemsList.ElementOuterPadding;
            case BetterListViewView.SmallIcon:
                return LayoutItemsSmallIcon.ElementOuterPadding;
            case BetterListViewView.Thumbnails:
                return LayoutItemsThumbnails.ElementOuterPadding;
            case BetterListViewView.Tile:
                return LayoutItemsTile.ElementOuterPadding;
            default:
                throw new ApplicationException(string.Format(global::ComponentOwl.BetterThumbnailBrowser.Resources.BetterThumbnailBrowserException_UnsupportedViewTypeFormat, view));
            }
        }
        
        /// <summary>
        /// Sets spacing between thumbnail images for specified view.
        /// </summary>
        /// <param name="view">Desired view type.</param>
        /// <param name="thumbnailSpacing">Spacing between thumbnail images for specified view type.</param>
        public void SetThumbnailSpacing(BetterListViewView view, Size thumbnailSpacing){
            // Unlike SetThumbnailSize, this neither restarts loading nor raises an event.
            Checks.CheckSize(thumbnailSpacing, null);

            switch(view){
            case BetterListViewView.Details:
                // Setting spacing alone also disables automatic image sizing for the chosen view.
                LayoutItemsDetails.AutoSizeImages = false;
                LayoutItemsDetails.ElementOuterPadding = thumbnailSpacing;
                LayoutItemsDetailsColumns.AutoSizeImages = false;
                LayoutItemsDetailsColumns.ElementOuterPadding = thumbnailSpacing;
                break;
            case BetterListViewView.LargeIcon:
                LayoutItemsLargeIcon.AutoSizeImages = false;
                LayoutItemsLargeIcon.ElementOuterPadding = thumbnailSpacing;
                break;
            case BetterListViewView.List:
                LayoutItemsList.AutoSizeImages = false;
                LayoutItemsList.ElementOuterPadding = thumbnailSpacing;
                break;
            case BetterListViewView.SmallIcon:
                LayoutItemsSmallIcon.AutoSizeImages = false;
                LayoutItemsSmallIcon.ElementOuterPadding = thumbnailSpacing;
                break;
            case BetterListViewView.Thumbnails:
                LayoutItemsThumbnails.AutoSizeImages = false;
                LayoutItemsThumbnails.ElementOuterPadding = thumbnailSpacing;
                break;
            case BetterListViewView.Tile:
                LayoutItemsTile.AutoSizeImages = false;
                LayoutItemsTile.ElementOuterPadding = thumbnailSpacing;
                break;
            default:
                throw new ApplicationException(string.Format(global::ComponentOwl.BetterThumbnailBrowser.Resources.BetterThumbnailBrowserException_UnsupportedViewTypeFormat, view));
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Resize"/> event.
        /// </summary>
        /// <param name="eventArgs">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnResize(EventArgs eventArgs){
            // A resize can change which items are visible, so one restart is issued if any
            // provider asks to restart on scroll. The break keeps it to one restart however many
            // providers ask.
            base.OnResize(eventArgs);

            // RestartLoading is called while this lock is held. The monitor is re-entrant, so
            // LoadDataInternal can lock the snapshot again on the same thread.
            lock(this.snapshot){
                foreach(LoadingProvider provider in this.snapshot.Providers){
                    if(provider.RestartOnScroll){
                        this.RestartLoading();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="ViewChanged"/> event.
        /// </summary>
        /// <param name="eventArgs">A <see cref="BetterListViewViewChangedEventArgs"/> that contains the event data.</param>
        protected override void OnViewChanged(BetterListViewViewChangedEventArgs eventArgs){
            // A view switch swaps the current thumbnail size. Going from Details at 32×32 to
            // Thumbnails at 128×128 grows it and may restart loading; the reverse does not.
            base.OnViewChanged(eventArgs);

            this.RestartLoadingOnExpand(GetThumbnailSize(eventArgs.ViewOld), GetThumbnailSize(eventArgs.ViewNew));
        }

        /// <summary>
        /// Finds the ladder entry closest to the current size, then steps one entry up or down,
        /// clamped to the ladder ends.
        /// </summary>
        bool Zoom(bool zoomIn){
            if(this.thumbnailSizesMouseWheel.Count == 0){
                return false;
            }

            // Uses the current view's size, so each view zooms on its own.
            Size currentSize = this.ThumbnailSize;
            int closestIndex = 0;
            // Ties keep the earlier, smaller-index entry, since only a strictly lower cost
            // replaces it.
            int closestCost = ThumbnailSizesDistance(currentSize, this.thumbnailSizesMouseWheel[0]);

            for(int i = 1; i < this.thumbnailSizesMouseWheel.Count; ++i){
                int cost = ThumbnailSizesDistance(currentSize, this.thumbnailSizesMouseWheel[i]);

                if(cost < closestCost){
                    closestIndex = i;
                    closestCost = cost;
                }
            }

            // With the default ladder, a current 100×100 is nearest 96×96 (cost 16 + 16 = 32),
            // which is index 2. Zooming in picks index 3, 128×128; zooming out picks index 1,
            // 64×64.
            int closer = (zoomIn) ? Math.Min(closestIndex + 1, this.thumbnailSizesMouseWheel.Count - 1) : Math.Max(closestIndex - 1, 0);
            Size closestSize = this.thumbnailSizesMouseWheel[closer];

            // At a ladder end the clamp returns the same entry, and if it equals the current size
            // nothing is set and false is returned, as when zooming in at 512×512.
            if(closestSize == currentSize){
                return false;
            }
            
            // Goes through SetThumbnailSize, so the change event fires and a larger size may
            // restart loading.
            this.ThumbnailSize = closestSize;
            
            return true;
        }

        /// <summary>
        /// Raises the <see cref="ScrollBarValueChanged"/> event.
        /// </summary>
        /// <param name="sender">Scroll bar raising the event.</param>
        /// <param name="eventArgs">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnScrollBarValueChanged(object sender, EventArgs eventArgs){
            // Same rule as OnResize: one restart is issued when any provider sets RestartOnScroll,
            // however many do.
            base.OnScrollBarValueChanged(sender, eventArgs);

            lock(this.snapshot){
                foreach(LoadingProvider provider in this.snapshot.Providers){
                    if(provider.RestartOnScroll){
                        this.RestartLoading();
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Displays offline activation dialog.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new void ShowOfflineActivationDialog(){
            // EditorBrowsable Never keeps this hidden from code completion, while the call
            // forwards to the base static member it hides.
            BetterListView.ShowOfflineActivationDialog();
        }
        
        /// <summary>
        /// Starts items loading procedure.
        /// </summary>
        public void StartLoading(){
            // A run already in progress is left alone; RestartLoading is the way to start over.
            if(this.loader.IsBusy){
                return;
            }

            this.LoadDataInternal();
        }

        /// <summary>
        /// Cancels items loading procedure and waits for all loader thread to complete their work. 
        /// </summary>
        public void StopLoading(){
            // Cancels through the loader; Dispose and a closing form stop work the same way.
            this.loader.Cancel();
        }
        
        /// <summary>
        /// Cancels items loading procedure and restarts it, so that all items get loaded again.
        /// </summary>
        public void RestartLoading(){
            // With None, a busy loader is asked to stop and an idle one is not started again.
            this.RestartLoading(LoadingRestartOptions.None);
        }
        
        /// <summary>
        /// Cancels items loading procedure and restarts it, so that all items get loaded again.
        /// </summary>
        /// <param name="restartOptions">Loading restart options.</param>
        public void RestartLoading(LoadingRestartOptions restartOptions){
            // This option cancels and immediately reloads every current item, whatever the
            // loader's state.
            if(restartOptions == LoadingRestartOptions.CentainItemsOnly){
                this.loader.Cancel();
                this.LoadDataInternal();
                return;
            }

            // When busy, only a stop request is sent, and the method returns without loading
            // again.
            if(this.loader.IsBusy){
                this.loader.RequestStop();
                return;
            }

            // Only CanStartLoading starts a fresh run from idle; None does nothing when idle.
            if(restartOptions == LoadingRestartOptions.CanStartLoading){
                this.LoadDataInternal();
            }
        }

        /// <summary>
        /// Raises the <see cref="ParentChanged"/> event.
        /// </summary>
        /// <param name="eventArgs">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnParentChanged(EventArgs eventArgs){
            base.OnParentChanged(eventArgs);

            // The result can differ each time the parent changes, including becoming null when the
            // control is removed.
            Form currentContainingForm = this.FindForm();

            // The form is the same, or there is still no form: the handler stays as it is, which
            // avoids a duplicate subscription.
            if(ReferenceEquals(this.containingForm, currentContainingForm)){
                return;
            }

            // The old form's handler is removed first, so closing a form the control has left does
            // not stop its loading.
            if(this.containingForm != null){
                this.containingForm.FormClosed -= this.ContainingFormClosedHandler;
            }

            if(currentContainingForm != null){
                currentContainingForm.FormClosed += this.ContainingFormClosedHandler;
            }

            this.containingForm = currentContainingForm;
        }

        void InitializeLoading(){
            // The snapshot starts with one provider, which receives this control.
            this.loader = new ThumbnailLoader();
            this.snapshot = new LoadingSnapshot();
            this.snapshot.Providers = new ReadOnlyCollection<LoadingProvider>(new LoadingProvider[] { new DefaultImageLoadingProvider(this) });

            // Both handlers check InvokeRequired and marshal to the UI thread before touching the
            // control.
            this.loader.ProgressChanged += this.LoaderLoadReportHandler;
            this.loader.Completed += this.LoaderLoadCompletedHandler;
        }
        
        void DisposeLoading(){
            // Only cancels the loader; Dispose calls this when disposing.
            this.StopLoading();
        }

        void LoadDataInternal(){
            // Collects the items into a fresh list, so the loader works on a fixed list rather
            // than the live Items collection.
            List<BetterThumbnailBrowserItem> items = new List<BetterThumbnailBrowserItem>();

            // foreach casts each item to BetterThumbnailBrowserItem, so an item of another type
            // throws InvalidCastException. DataCreateItem exists so data-bound rows have the right
            // type.
            foreach(BetterThumbnailBrowserItem item in this.Items){
                if(item == null){
                    continue;
                }

                // PassIndex is reset to 0 under the item's own lock, so each run starts every item
                // from its first pass without racing other code that locks the same SyncRoot.
                lock(item.SyncRoot){
                    item.PassIndex = 0;
                }
                
                items.Add(item);
            }
            
            // With no items the loader is not started, and the snapshot keeps its previous items
            // and target size.
            if(items.Count != 0){
                lock(this.snapshot){
                    this.snapshot.Items = items.AsReadOnly();
                    // The target comes from the current view here, so it overrides any size
                    // RestartLoadingOnExpand stored before.
                    this.snapshot.TargetSize = this.ThumbnailSize;
                }

                this.loader.Start(this.snapshot);
            }
        }

        /// <summary>
        /// Restarts loading only when the thumbnail grows in width or height and at least one image
        /// provider has RestartOnExpand set.
        /// </summary>
        void RestartLoadingOnExpand(Size sizeOld, Size sizeNew){
            // 64×64 to 128×128 continues; 128×128 to 64×64 returns; 128×64 to 64×128 continues
            // because the height grows.
            if(sizeNew.Width <= sizeOld.Width && sizeNew.Height <= sizeOld.Height){
                return;
            }

            bool anyEnabled = false;

            // Only ImageLoadingProvider instances are checked; other provider types cannot trigger
            // this restart.
            lock(this.snapshot){
                foreach(LoadingProvider provider in this.snapshot.Providers){
                    ImageLoadingProvider imageProvider = provider as ImageLoadingProvider;

                    if(imageProvider != null && imageProvider.RestartOnExpand){
                        anyEnabled = true;
                        break;
                    }
                }
            }

            if(!anyEnabled){
                return;
            }

            // The lock is taken again just for the write, so the snapshot is not held while
            // restarting.
            lock(this.snapshot){
                this.snapshot.TargetSize = sizeNew;
            }

            // CanStartLoading lets an idle loader start; a busy one is asked to stop instead.
            this.RestartLoading(LoadingRestartOptions.CanStartLoading);
        }

        void LoaderLoadCompletedHandler(object sender, ProgressEventArgs eventArgs){
            // BeginInvoke queues the call on the UI thread and returns at once, so the calling
            // thread does not wait for the event handlers.
            if(this.InvokeRequired){
                this.BeginInvoke(new LoaderCallback(this.LoaderLoadCompletedHandler), sender, eventArgs);
                return;
            }

            // None means there is no result to report, so no LoadingFinished event is raised.
            if(eventArgs.Result.Status == JobStatus.None){
                return;
            }

            LoadingFinishReason reason;
            Exception exception;
            
            // Maps the job status onto the public finish reason. Only a faulted job passes its
            // exception on; any other status throws.
            switch(eventArgs.Result.Status){
            case JobStatus.Completed:
                reason = LoadingFinishReason.Succeeded;
                exception = null;
                break;
            case JobStatus.Faulted:
                reason = LoadingFinishReason.Failed;
                exception = eventArgs.Result.Exception;
                break;
            case JobStatus.Cancelled:
                reason = LoadingFinishReason.Cancelled;
                exception = null;
                break;
            default:
                throw new ApplicationException(string.Format(global::ComponentOwl.BetterThumbnailBrowser.Resources.BetterThumbnailBrowserException_UnsupportedTaskStatusFormat, eventArgs.Result.Status));
            }

            // The sender is cast to ThumbnailLoader to report the item it was on when it finished.
            this.OnLoadingFinished(new LoadingFinishedEventArgs(((ThumbnailLoader)sender).CurrentItem, reason, exception));
        }

        void LoaderLoadReportHandler(object sender, ProgressEventArgs eventArgs){
            if(this.InvokeRequired){
                // Invoke blocks the raising thread until the handler has run on the UI thread, so
                // the snapshot's current info is read before that thread carries on.
                this.Invoke(new LoaderCallback(this.LoaderLoadReportHandler), sender, eventArgs);
                return;
            }

            // The report is read from the snapshot passed as the event context, not from the event
            // args themselves.
            ItemPassInfo report = (ItemPassInfo)((LoadingSnapshot)eventArgs.Context).CurrentInfo;
            this.OnItemLoaded(new ItemLoadedEventArgs(report.Item, report.PassIndex, report.PassCount, report.ItemOrder, report.ItemCount)); 
        }

        void ContainingFormClosedHandler(object sender, FormClosedEventArgs eventArgs){
            // Stops the loader when the form holding the control closes.
            this.StopLoading();
        }

        /// <summary>
        /// Raises the <see cref="MouseWheel"/> event.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseWheel(MouseEventArgs e){
            // Only the Ctrl key alone turns the wheel into zoom; Ctrl+Shift, a zero delta or an
            // empty ladder scroll as normal.
            if(e.Delta == 0 || Control.ModifierKeys != Keys.Control || this.thumbnailSizesMouseWheel.Count == 0){
                base.OnMouseWheel(e);
                return;
            }

            // A positive delta zooms in and a negative one zooms out. The base handler is skipped,
            // so the list does not also scroll.
            this.Zoom(e.Delta > 0);
        }

        /// <summary>
        /// Squared distance between two sizes; for example, 100×100 and 96×96 give 4² + 4² = 32. It
        /// is used only for ranking, so no root is taken.
        /// </summary>
        static int ThumbnailSizesDistance(Size a, Size b){
            return (a.Width - b.Width) * (a.Width - b.Width) + (a.Height - b.Height) * (a.Height - b.Height);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether to align thumbnail items to the center horizontally.
        /// </summary>
        [Description(@"Gets or sets a value indicating whether to align thumbnail items to the center horizontally")]
        [Category(@"Appearance")]
        public bool CenterThumbnails{
            get{
                // Applies only to the Thumbnails view layout, as do the other thumbnail appearance
                // properties below.
                return LayoutItemsThumbnails.Center;
            }

            set{
                LayoutItemsThumbnails.Center = value;
            }
        }

        /// <summary>
        /// Display mode of the column headers.
        /// </summary>
        [Description(@"Display mode of the column headers")]
        [Category(@"Appearance")]
        public new BetterListViewColumnHeaderDisplayMode ColumnsDisplayMode{
            get{
                return base.ColumnsDisplayMode;
            }

            set{
                // Get and set go straight to the base; the redeclaration only carries this class's
                // attributes.
                base.ColumnsDisplayMode = value;
            }
        }

        /// <summary>
        /// Border color of the thumbnail image border.
        /// </summary>
        [Description(@"Border color of the thumbnail image border")]
        [Category(@"Appearance")]
        public Color ThumbnailImageBorderColor{
            get{
                return LayoutItemsThumbnails.ImageBorderColor;
            }

            set{
                LayoutItemsThumbnails.ImageBorderColor = value;
            }
        }

        /// <summary>
        /// Gets or sets thumbnail image border thickness.
        /// </summary>
        [Description(@"Thumbnail image border thickness")]
        [Category(@"Appearance")]
        public int ThumbnailImageBorderThickness{
            get{
                return LayoutItemsThumbnails.ImageBorderThickness;
            }

            set{
                LayoutItemsThumbnails.ImageBorderThickness = value;
            }
        }

        /// <summary>
        /// Styles of the thumbnail image border.
        /// </summary>
        [Description(@"Style of the thumbnail image border")]
        [Category(@"Appearance")]
        public ImageBorderType ThumbnailImageBorderType{
            get{
                return LayoutItemsThumbnails.ImageBorderType;
            }

            set{
                LayoutItemsThumbnails.ImageBorderType = value;
            }
        }

        /// <summary>
        /// Gets or sets the padding between thumbnail image border and thumbnail image.
        /// </summary>
        [Description(@"Thumbnail image padding")]
        [Category(@"Appearance")]
        public Padding ThumbnailImagePadding{
            get{
                return LayoutItemsThumbnails.ImagePadding;
            }

            set{
                LayoutItemsThumbnails.ImagePadding = value;
            }
        }

        /// <summary>
        /// Thumbnail item internal padding.
        /// </summary>
        [Description(@"Thumbnail item internal padding.")]
        [Category(@"Appearance")]
        public Padding ThumbnailInnerPadding{
            get{
                return LayoutItemsThumbnails.ElementInnerPadding;
            }

            set{
                LayoutItemsThumbnails.ElementInnerPadding = value;
            }
        }

        /// <summary>
        /// Thumbnail item external padding.
        /// </summary>
        [Description(@"Thumbnail item external padding.")]
        [Category(@"Appearance")]
        public Size ThumbnailOuterPadding{
            get{
                return LayoutItemsThumbnails.ElementOuterPadding;
            }

            set{
                LayoutItemsThumbnails.ElementOuterPadding = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum allowed number of thumbnail item text lines.
        /// </summary>
        [Description(@"The maximum allowed number of thumbnail item text lines")]
        [Category(@"Appearance")]
        public int ThumbnailTextLines{
            get{
                return LayoutItemsThumbnails.MaximumTextLines;
            }

            set{
                LayoutItemsThumbnails.MaximumTextLines = value;
            }
        }

        /// <summary>
        /// Gets or sets thumbnail item text padding.
        /// </summary>
        [Description(@"Thumbnail item text padding")]
        [Category(@"Appearance")]
        public Padding ThumbnailTextPadding{
            get{
                return LayoutItemsThumbnails.TextPadding;
            }

            set{
                LayoutItemsThumbnails.TextPadding = value;
            }
        }

        /// <summary>
        /// Gets or sets options for generating thumbnail item labels from image file paths.
        /// </summary>
        [Description(@"Options for generating thumbnail item labels from image file paths")]
        [Category(@"Appearance")]
        public FilenameFormatOptions FilenameFormatOptions{
            get{
                return this.filenameFormatOptions;
            }

            set{
                // Read only when Path loads a directory, so changing it does not relabel existing
                // items until Path is set to a different directory.
                this.filenameFormatOptions = value;
            }
        }

        /// <summary>
        /// Gets or sets way of displaying <see cref="BetterListView"/> items.
        /// </summary>
        [Description(@"Way of displaying BetterListView items")]
        [Category(@"Appearance")]
        public new BetterListViewView View{
            get{
                return base.View;
            }

            set{
                base.View = value;
            }
        }
        
        /// <summary>
        /// The designer and property grid find these Reset methods by name and use each one to
        /// restore its property to the value its ShouldSerialize twin compares against.
        /// </summary>
        void ResetCenterThumbnails(){
            this.CenterThumbnails = LayoutItemsThumbnails.DefaultCenter;
        }
        
        void ResetColumnsDisplayMode(){
            this.ColumnsDisplayMode = DefaultColumnsDisplayMode;
        }

        void ResetThumbnailImageBorderColor(){
            this.ThumbnailImageBorderColor = Painter.DefaultBorderColor;
        }

        void ResetThumbnailImageBorderThickness(){
            this.ThumbnailImageBorderThickness = LayoutItemsThumbnails.DefaultImageBorderThickness;
        }

        void ResetThumbnailImageBorderType(){
            this.ThumbnailImageBorderType = LayoutItemsThumbnails.DefaultImageBorderType;
        }

        void ResetThumbnailImagePadding(){
            this.ThumbnailImagePadding = LayoutItemsThumbnails.DefaultImagePadding;
        }

        void ResetThumbnailInnerPadding(){
            this.ThumbnailInnerPadding = LayoutItemsThumbnails.DefaultElementInnerPadding;
        }

        void ResetThumbnailOuterPadding(){
            this.ThumbnailOuterPadding = LayoutItemsThumbnails.DefaultElementOuterPadding;
        }

        void ResetThumbnailTextLines(){
            this.ThumbnailTextLines = LayoutItemsThumbnails.DefaultMaximumTextLines;
        }

        void ResetThumbnailTextPadding(){
            this.ThumbnailTextPadding = LayoutItemsThumbnails.DefaultTextPadding;
        }

        void ResetFilenameFormatOptions(){
            this.FilenameFormatOptions = DefaultFilenameFormatOptions;
        }

        void ResetView(){
            this.View = DefaultView;
        }

        /// <summary>
        /// These tell the designer to write a property only when it differs from the value its
        /// Reset twin restores.
        /// </summary>
        bool ShouldSerializeCenterThumbnails(){
            return this.CenterThumbnails != LayoutItemsThumbnails.DefaultCenter;
        }

        bool ShouldSerializeColumnsDisplayMode(){
            return this.ColumnsDisplayMode != DefaultColumnsDisplayMode;
        }

        bool ShouldSerializeThumbnailImageBorderColor(){
            return this.ThumbnailImageBorderColor != Painter.DefaultBorderColor;
        }

        bool ShouldSerializeThumbnailImageBorderThickness(){
            return this.ThumbnailImageBorderThickness != LayoutItemsThumbnails.DefaultImageBorderThickness;
        }

        bool ShouldSerializeThumbnailImageBorderType(){
            return this.ThumbnailImageBorderType != LayoutItemsThumbnails.DefaultImageBorderType;
        }

        bool ShouldSerializeThumbnailImagePadding(){
            return this.ThumbnailImagePadding != LayoutItemsThumbnails.DefaultImagePadding;
        }

        bool ShouldSerializeThumbnailInnerPadding(){
            return this.ThumbnailInnerPadding != LayoutItemsThumbnails.DefaultElementInnerPadding;
        }

        bool ShouldSerializeThumbnailOuterPadding(){
            return this.ThumbnailOuterPadding != LayoutItemsThumbnails.DefaultElementOuterPadding;
        }

        bool ShouldSerializeThumbnailTextLines(){
            return this.ThumbnailTextLines != LayoutItemsThumbnails.DefaultMaximumTextLines;
        }

        bool ShouldSerializeThumbnailTextPadding(){
            return this.ThumbnailTextPadding != LayoutItemsThumbnails.DefaultTextPadding;
        }

        bool ShouldSerializeFilenameFormatOptions(){
            return this.FilenameFormatOptions != DefaultFilenameFormatOptions;
        }

        bool ShouldSerializeView(){
            return this.View != DefaultView;
        }

        /// <summary>
        /// List of supported extensions separated by a semicolon.
        /// </summary>
        [Description(@"List of supported extensions separated by a semicolon")]
        [Category(@"Behavior")]
        public string SupportedExtensions{
            get{
                return this.supportedExtensions;
            }

            set{
                // Null is stored as an empty string, so Path can always split it. An empty list
                // matches no file and leaves the browser empty after a directory load.
                this.supportedExtensions = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Writes the field directly, with the same effect as the setter for a non-null value.
        /// </summary>
        void ResetSupportedExtensions(){
            this.supportedExtensions = DefaultSupportedExtensions;
        }

        bool ShouldSerializeSupportedExtensions(){
            // String inequality compares by value, so an equal list entered again is not
            // serialized.
            return this.supportedExtensions != DefaultSupportedExtensions;
        }

        /// <summary>
        /// Gets the read-only collection of <see cref="LoadingProvider"/> instances.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<LoadingProvider> LoadingProviders{
            get{
                // Returns the stored read-only collection itself; the lock only orders the read
                // against writes from other threads.
                lock(this.snapshot){
                    return this.snapshot.Providers;
                }
            }

            set{
                ReadOnlyCollection<LoadingProvider> loadingProviders;
                
                // Null clears the providers and leaves a valid empty collection that the provider
                // loops can walk.
                if(value == null){
                    loadingProviders = new ReadOnlyCollection<LoadingProvider>(new LoadingProvider[0]);
                }else{
                    // The given list is wrapped, not copied.
                    loadingProviders = new ReadOnlyCollection<LoadingProvider>(value);
                }

                lock(this.snapshot){
                    this.snapshot.Providers = loadingProviders;
                }

                // A busy loader is asked to stop; an idle one is not started.
                this.RestartLoading(LoadingRestartOptions.None);
            }
        }

        /// <summary>
        /// Gets or sets path to a directory containing images to browse.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Path{
            get{
                return this.path;
            }

            set{
                // Reassigning the current non-empty path is ignored, so it does not reload. An
                // empty or null current path always proceeds.
                if(!string.IsNullOrEmpty(this.path) && PathComparer.AreEqual(this.path, value)){
                    return;
                }

                // The path is stored before any file access, so it keeps the new value even if
                // reading the directory throws.
                this.path = value;

                // The old run is cancelled before Items is replaced.
                this.StopLoading();
            
                try{
                    this.BeginUpdate();

                    string extensionList = this.supportedExtensions;
                    // For example, ".jpg;PNG;.Gif" becomes JPG, PNG and GIF. The list is then
                    // sorted so BinarySearch, which uses the same default comparer as Array.Sort,
                    // can find them.
                    string[] extensions = extensionList.Split(ExtensionsSeparator);
                    
                    if(extensions.Length != 0){
                        for(int i = 0; i < extensions.Length; ++i){
                            extensions[i] = extensions[i].TrimStart('.').ToUpperInvariant();
                        }
                        
                        Array.Sort(extensions);
                        
                        // Lists only the top level of the directory. A null, invalid or missing
                        // path throws here, after which the finally block ends the update and
                        // StartLoading is not reached.
                        string[] filenames = Directory.GetFiles(value);
                        
                        List<string> filteredFilenames = new List<string>(filenames.Length);
                        
                        foreach(string filename in filenames){
                            string extension = global::System.IO.Path.GetExtension(filename);

                            // Entries lose their leading dot above, so a list written with or
                            // without dots matches; GetExtension returns ".jpg" and the dot is
                            // removed before the search.
                            if(!string.IsNullOrEmpty(extension) && Array.BinarySearch(extensions, extension.Remove(0, 1).ToUpperInvariant()) >= 0){
                                filteredFilenames.Add(filename);
                            }
                        }
                        
                        // Cleared only after filtering succeeds, so a failed directory read leaves
                        // the previous items in place.
                        this.Items.Clear();
                        
                        if(filteredFilenames.Count != 0){
                            // LowerCase wins when both case flags are set, since UpperCase is
                            // checked only in the else branch.
                            bool lowerCase = (this.FilenameFormatOptions & FilenameFormatOptions.LowerCase) == FilenameFormatOptions.LowerCase;
                            bool upperCase = (this.FilenameFormatOptions & FilenameFormatOptions.UpperCase) == FilenameFormatOptions.UpperCase;
                            bool showExtension = (this.FilenameFormatOptions & FilenameFormatOptions.ShowExtension) == FilenameFormatOptions.ShowExtension;

                            BetterThumbnailBrowserItem[] items = new BetterThumbnailBrowserItem[filteredFilenames.Count];
                            
                            for(int i = 0; i < filteredFilenames.Count; ++i){
                                string filename = filteredFilenames[i];

                                string text;
                                
                                // "Photo.JPG" with ShowExtension and LowerCase gives "photo.jpg";
                                // without ShowExtension and with UpperCase it gives "PHOTO".
                                if(showExtension){
                                    text = global::System.IO.Path.GetFileName(filename);
                                }else{
                                    text = global::System.IO.Path.GetFileNameWithoutExtension(filename);
                                }

                                if(lowerCase){
                                    // ToLower and ToUpper use the current culture, unlike the
                                    // invariant upper-casing used for extension matching.
                                    text = text.ToLower();
                                }else if(upperCase){
                                    text = text.ToUpper();
                                }

                                // The full file path is kept on the item; the label is only for
                                // display.
                                items[i] = new BetterThumbnailBrowserItem(text) { Path = filename };
                            }
                            
                            // Added in one call inside the update block, so the list is laid out
                            // once.
                            this.Items.AddRange(items);
                        }
                    }
                }finally{
                    this.EndUpdate();
                }

                // Runs after EndUpdate; StartLoading returns without loading if the loader still
                // reports busy.
                this.StartLoading();
            }
        }

        /// <summary>
        /// Gets or sets size of the thumbnail image size for current view.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size ThumbnailSize{
            get{
                // Follows the current view, so the same property reads and writes different sizes
                // as View changes.
                return this.GetThumbnailSize(this.View);
            }

            set{
                // Goes through SetThumbnailSize, with its validation, possible restart and event.
                this.SetThumbnailSize(this.View, value);
            }
        }
        
        /// <summary>
        /// Gets or sets list of thumbnail image sizes available when user zooms in/out pressing CTRL button and rotating a mouse wheel.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<Size> ThumbnailSizesMouseWheel{
            get{
                return this.thumbnailSizesMouseWheel;
            }

            set{
                // Null gives an empty ladder, which turns Ctrl+wheel back into normal scrolling
                // and makes ZoomIn and ZoomOut return false.
                if(value == null){
                    value = new ReadOnlyCollection<Size>(new Size[0]);
                }

                // Every entry is checked before anything is stored, so a bad entry throws with its
                // index and leaves the old ladder in place.
                for(int i = 0; i < value.Count; ++i){
                    Size size = value[i];

                    if(size.Width <= 0 || size.Height <= 0){
                        throw new ArgumentException(string.Format(global::ComponentOwl.BetterThumbnailBrowser.Resources.BetterThumbnailBrowserException_InvalidSizeFormat, i, size));
                    }
                }
                
                // Wraps the given list without copying it. The ladder need not be sorted, but Zoom
                // steps by index, so unsorted entries make zooming jump between unrelated sizes.
                this.thumbnailSizesMouseWheel = new ReadOnlyCollection<Size>(value);
            }
        }
        
        /// <summary>
        /// Gets or sets the padding between thumbnails.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size ThumbnailSpacing{
            get{
                return this.GetThumbnailSpacing(this.View);
            }

            set{
                // Goes through SetThumbnailSpacing for the current view, which also turns off
                // automatic image sizing.
                this.SetThumbnailSpacing(this.View, value);
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the thumbnail item loading thread should run on background.
        /// </summary>
        [Description(@"Thumbnail item loading thread should run on background")]
        [Category(LoadingCategory)]
        [DefaultValue(ThumbnailLoader.DefaultIsBackground)]
        public bool LoadingThreadIsBackground{
            // This and the next two properties read and write the loader directly and do not
            // restart loading.
            get{
                return this.loader.IsBackground;
            }

            set{
                this.loader.IsBackground = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the thumbnail item loading thread priority.
        /// </summary>
        [Description(@"Thumbnail item loading thread priority")]
        [Category(LoadingCategory)]
        public ThreadPriority LoadingThreadPriority{
            get{
                return this.loader.WorkerPriority;
            }

            set{
                this.loader.WorkerPriority = value;
            }
        }

        /// <summary>
        /// Delay (in milliseconds) between loaded thumbnail items get refreshed.
        /// </summary>
        [Description(@"Delay (in milliseconds) between loaded thumbnail items get refreshed.")]
        [DefaultValue(ThumbnailLoader.DefaultIntervalMs)]
        [Category(LoadingCategory)]
        public int RefreshDelay{
            get{
                return this.loader.Interval;
            }

            set{
                this.loader.Interval = value;
            }
        }

        /// <summary>
        /// Same Reset and ShouldSerialize pairing as above, against the loader's default priority;
        /// the other two loader properties use DefaultValue instead.
        /// </summary>
        void ResetLoadingThreadPriority(){
            this.LoadingThreadPriority = ThumbnailLoader.DefaultPriority;
        }

        bool ShouldSerializeLoadingThreadPriority(){
            return this.LoadingThreadPriority != ThumbnailLoader.DefaultPriority;
        }
    }
}
