using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Loads images from the file system.
	/// </summary>
	public class DefaultImageLoadingProvider : ImageLoadingProvider
	{
		#region Instance Fields 

		/// <summary>
		/// Property id of the embedded thumbnail bytes that the loader looks for among the image's
		/// property items.
		/// </summary>
		private const int ExifThumbnailDataTag = 20507;
		/// <summary>
		/// Created once in the constructor and reused for every scaled draw.
		/// </summary>
		private readonly ImageAttributes imageAttributes;
		/// <summary>
		/// The default interpolation mode. The default value is <see cref="InterpolationMode.Bilinear"/>.
		/// </summary>
		public const InterpolationMode DefaultInterpolationMode = InterpolationMode.Bilinear;
		/// <summary>
		/// Specifies the default value to determine wether to use the load exif thumbnails option or not. 
		/// </summary>
		public const bool DefaultLoadExifThumbnails = true;

		#endregion Instance Fields 
		#region Methods 

		// Protected Methods (1) 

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
		protected override void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out Image image, out Size maximumImageSize, out ILoadingProviderData data)
		{
			string path;
			lock (item.SyncRoot)
			{
				// Only the path is read under the item lock; the slow file work below runs without
				// holding it.
				path = item.Path;
			}
			// A missing path or missing file yields the "nothing loaded" result the base contract
			// describes: null image, Size.Empty, null data.
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				image = null;
				maximumImageSize = Size.Empty;
				data = null;
				return;
			}

			Stream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				// Validation is skipped so only the header is parsed here; the full decode is left
				// until the image is drawn or copied.
				Image imageFile;
				try
				{
					imageFile = Image.FromStream(fileStream, false, false);
				}
				catch (ArgumentException)
				{
					// A file that is not an image yields the same "nothing loaded" result as a
					// missing one, so the loading goes on with the other items.
					image = null;
					maximumImageSize = Size.Empty;
					data = null;
					return;
				}

				// The maximum size is always the full file's size, even when a smaller embedded
				// thumbnail replaces the pixels below.
				maximumImageSize = imageFile.Size;
				if (LoadExifThumbnails)
				{
					foreach (var pi in imageFile.PropertyItems)
					{
						if (pi.Id == ExifThumbnailDataTag && pi.Len > 0)
						{
							// The bytes are copied into a private buffer so the thumbnail stream
							// outlives the file image that owns the property.
							var bytes = new byte[pi.Len];
							pi.Value.CopyTo(bytes, 0);
							var exifStream = new MemoryStream(bytes, 0, pi.Len, false);
							Image exifImage;
							try
							{
								// An embedded thumbnail that cannot be decoded throws
								// ArgumentException, so it is skipped and the full image is used.
								exifImage = Image.FromStream(exifStream, false, true);
							}
							catch (ArgumentException)
							{
								exifImage = null;
							}
							// The thumbnail replaces the full image only when it already reaches the
							// target in at least one dimension; a smaller one would have to be scaled
							// up.
							if (exifImage != null && CompareSizes(exifImage.Size, targetImageSize) >= 0)
							{
								// The swap also replaces the stream, because GDI+ needs a stream kept
								// open for as long as an image read from it is alive.
								imageFile.Dispose();
								fileStream.Close();
								fileStream.Dispose();
								imageFile = exifImage;
								fileStream = exifStream;
							}
							else
							{
								if (exifImage != null) exifImage.Dispose();
								exifStream.Close();
								exifStream.Dispose();
							}
						}
					}
				}

				// Images are only scaled down; a result of 0 or -1 keeps the original pixels, so small
				// images stay small.
				if (CompareSizes(imageFile.Size, targetImageSize) > 0)
				{
					var scaledSize = Painter.ToIsotropicSize(imageFile.Size, targetImageSize, false, false);
					// The scaled size keeps the aspect ratio, e.g. 4000x3000 into 200x200 becomes
					// 200x150.
					var scaledImage = new Bitmap(scaledSize.Width, scaledSize.Height, PixelFormat.Format32bppArgb);
					var graphics = Graphics.FromImage(scaledImage);
					graphics.InterpolationMode = this.InterpolationMode;
					// TileFlipXY mirrors the source at its edges, so interpolation does not blend
					// transparent pixels into the border.
					graphics.DrawImage(imageFile, new Rectangle(0, 0, scaledSize.Width, scaledSize.Height), 0, 0, imageFile.Width, imageFile.Height, GraphicsUnit.Pixel, imageAttributes);
					graphics.Dispose();
					image = scaledImage;
				}
				else
				{
					// A copy is drawn because imageFile and its stream are disposed just below; a clone
					// could still read its pixels from the closed stream.
					image = new Bitmap(imageFile);
				}
				imageFile.Dispose();
			}
			finally
			{
				// The stream is closed also when the file is not a valid image and decoding throws.
				fileStream.Close();
				fileStream.Dispose();
			}
			data = null;
		}

		#endregion Methods 

		#region Properties (2) 

		/// <summary>
		/// Gets or sets the interpolation mode used when a image is scaled down. This property has no effect if the image is
		/// scaled up.
		/// </summary>
		/// <value>The interpolation mode.</value>
		public InterpolationMode InterpolationMode
		{
			get { return interpolationMode; }
			set
			{
				// Invalid is rejected because it cannot be used as a Graphics interpolation mode
				// when drawing.
				if (value == InterpolationMode.Invalid) throw new ArgumentException("An interpolation mode must be specified!", "value");
				interpolationMode = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether to load exif thumbnails.
		/// </summary>
		/// <value><b>true</b>, if the image loader should try to load a thumbnail image from an image file; otherwise <b>false</b>.</value>
		public bool LoadExifThumbnails
		{
			get { return loadExifThumbnails; }
			set { loadExifThumbnails = value; }
		}

		#endregion Properties 

		private InterpolationMode interpolationMode = DefaultInterpolationMode;
		private bool loadExifThumbnails = DefaultLoadExifThumbnails;
		#region Constructors 

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultImageLoadingProvider"/> class.
		/// </summary>
		/// <param name="thumbnailBrowser">The thumbnail browser.</param>
		public DefaultImageLoadingProvider(BetterThumbnailBrowser thumbnailBrowser) : base(thumbnailBrowser)
		{
			imageAttributes = new ImageAttributes();
			imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
			// This provider reloads all images when a folder expands, unlike the base default.
			RestartOnExpand = true;
		}

		#endregion Constructors 

	}// DefaultImageLoadingProvider
}// ComponentOwl.BetterThumbnailBrowser
