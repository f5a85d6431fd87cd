using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// An item of the <see cref="BetterThumbnailBrowser"/>: an image file and how far the loader has got with it.
	/// </summary>
	public class BetterThumbnailBrowserItem : BetterListViewItem
	{
		private readonly object syncRoot = new object();

		public BetterThumbnailBrowserItem()
		{
		}

		public BetterThumbnailBrowserItem(string text) : base(text)
		{
		}

		/// <summary>
		/// Gets or sets the path of the image file.
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// Gets the object the loader locks while it reads or writes the item.
		/// </summary>
		public object SyncRoot => syncRoot;

		/// <summary>
		/// Gets or sets the index of the loading pass the item waits for; a pass per provider.
		/// </summary>
		public int PassIndex { get; set; }

		/// <summary>
		/// Gets or sets whether the loader leaves the item out.
		/// </summary>
		public bool Skip { get; set; }

		/// <summary>
		/// Gets or sets the full size of the item's image, or <see cref="Size.Empty"/> when unknown.
		/// </summary>
		public Size MaximumImageSize { get; set; }

		/// <summary>
		/// Sends the item back to the first pass.
		/// </summary>
		public void ResetPass()
		{
			PassIndex = 0;
		}

		/// <summary>
		/// Moves the item on to the next pass.
		/// </summary>
		public void IncrementPass()
		{
			PassIndex++;
		}
	}

	public delegate void ItemLoadedEventHandler(object sender, ItemLoadedEventArgs eventArgs);

	public delegate void LoadingFinishedEventHandler(object sender, LoadingFinishedEventArgs eventArgs);

	public delegate void ThumbnailSizeChangedEventHandler(object sender, ThumbnailSizeChangedEventArgs eventArgs);

	/// <summary>
	/// Why loading has finished.
	/// </summary>
	public enum LoadingFinishReason
	{
		Undefined,
		Succeeded,
		Failed,
		Cancelled
	}

	/// <summary>
	/// How item labels are made from file names.
	/// </summary>
	[Flags]
	public enum FilenameFormatOptions
	{
		None = 0,
		ShowExtension = 1,
		LowerCase = 2,
		UpperCase = 4
	}

	/// <summary>
	/// What <see cref="BetterThumbnailBrowser.RestartLoading(LoadingRestartOptions)"/> may do.
	/// </summary>
	public enum LoadingRestartOptions
	{
		None,
		CanStartLoading,
		CentainItemsOnly
	}

	/// <summary>
	/// Data a loading provider keeps between loading an item and applying it.
	/// </summary>
	public interface ILoadingProviderData
	{
	}

	internal static class Checks
	{
		/// <summary>
		/// Throws when either dimension of the size is not positive.
		/// </summary>
		public static void CheckSize(Size size, string message)
		{
			if (size.Width <= 0 || size.Height <= 0)
				throw new ArgumentOutOfRangeException("size", size, message);
		}
	}

	internal static class PathComparer
	{
		/// <summary>
		/// Whether two paths name the same folder or file, ignoring case and a trailing separator.
		/// </summary>
		public static bool AreEqual(string pathA, string pathB)
		{
			if (string.IsNullOrEmpty(pathA) || string.IsNullOrEmpty(pathB))
				return string.IsNullOrEmpty(pathA) && string.IsNullOrEmpty(pathB);
			char[] separators = { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
			return string.Equals(System.IO.Path.GetFullPath(pathA).TrimEnd(separators), System.IO.Path.GetFullPath(pathB).TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
		}
	}

	internal static class Resources
	{
		public const string BetterThumbnailBrowserException_UnsupportedViewTypeFormat = "The view type \"{0}\" is not supported.";
		public const string BetterThumbnailBrowserException_UnsupportedTaskStatusFormat = "The loading status \"{0}\" is not supported.";
		public const string BetterThumbnailBrowserException_InvalidSizeFormat = "The size at index {0} ({1}) must be positive in both dimensions.";
	}

	/// <summary>
	/// Grants the control a licence only when the activation licence validates on this machine.
	/// </summary>
	public sealed class ThumbnailLicenseProvider : System.ComponentModel.LicenseProvider
	{
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			ProductActivation activation = Launcher.Activation;
			bool valid;
			try
			{
				valid = System.IO.File.Exists(activation.LicensePath) &&
				        global::LicenseManager.ValidateLicense(global::License.Load(activation.LicensePath), activation.ProductCode, global::License.EditionFull, activation.MajorVersion);
			}
			catch (ComponentOwl.Core.Services.Activation.ActivationException)
			{
				valid = false;
			}
			if (valid)
				return new GrantedLicense(global::LicenseManager.Current.SerialNumber);
			if (allowExceptions)
				throw new System.ComponentModel.LicenseException(type, instance);
			return null;
		}

		private sealed class GrantedLicense : System.ComponentModel.License
		{
			private readonly string key;

			public GrantedLicense(string key)
			{
				this.key = key;
			}

			public override string LicenseKey => key;

			public override void Dispose()
			{
			}
		}
	}
}
