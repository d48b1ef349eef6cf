using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace App {
	/// <summary>
	/// DataContext for a filesystem file.
	/// </summary>
	public class FileItem : ThumbnailItem {
		private string filename;

		/// <summary>
		/// Constructor, sets Filename, and Caption to the name of the file.
		/// </summary>
		/// <param name="filename"></param>
		public FileItem(string filename) {
			Filename = filename;
			Caption = Path.GetFileName(filename);
		}

		/// <summary>
		/// Gets and sets the absolute path + filename of the file.
		/// </summary>
		public string Filename {
			get {
				return filename;
			}
			set {
				filename = value;
			}
		}

		/// <summary>
		///  Overridden, returns a new image, with the file as the Source.
		/// </summary>
		/// <returns></returns>
		public override UIElement CreatePreview() {
			Image image;

			image = new Image();

			try {
				// A missing or unreadable file leaves the Image without a source instead of
				// throwing.
				image.Source = new BitmapImage(new Uri(Filename));
			} catch {
			}
			return image;
		}
		/// <summary>
		/// Overridden, loads a smaller image that will serve as the Thumbnail.
		/// </summary>
		public override void LoadThumbnail() {
			FileStream stream;
			BitmapFrame frame;

			try {
				if (File.Exists(Filename)) {
					stream = new FileStream(Filename, FileMode.Open, FileAccess.Read);

					try {
						// DelayCreation avoids decoding the full image; the frame's Thumbnail is
						// null when the file has no embedded one.
						frame = BitmapFrame.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
						Thumbnail = frame.Thumbnail;
					} finally {
						stream?.Dispose();
					}
				}
			} catch {
				LoadImageThumbnail();
			}

			// Null only when the frame had no embedded thumbnail; a missing file keeps the
			// constructor's default.
			if (Thumbnail == null) {
				LoadImageThumbnail();
			}
		}
		public void LoadImageThumbnail() {
			BitmapImage icon, image;

			// Only the two extensions compared here are scaled; every other file gets the default
			// icon.
			if (Path.GetExtension(Filename).ToLower() == StringResources.GetString(505) || Path.GetExtension(Filename).ToLower() == StringResources.GetString(514)) {
				try {
					image = new BitmapImage();
					image.BeginInit();
					// Height follows the aspect ratio, e.g. 4000×3000 decodes to about 250×188.
					image.DecodePixelWidth = 250;
					// OnLoad reads the file during EndInit, so the file is not held open
					// afterwards.
					image.CacheOption = BitmapCacheOption.OnLoad;
					image.UriSource = new Uri(Filename);
					image.EndInit();
					// Frozen so the bitmap can be used from other threads.
					image.Freeze();
					Thumbnail = image;
				} catch {
					icon = new BitmapImage(new Uri(StringResources.GetString(523), UriKind.Relative));
					Thumbnail = icon;
				}
			} else {
				icon = new BitmapImage(new Uri(StringResources.GetString(523), UriKind.Relative));
				Thumbnail = icon;
			}
		}
	}
}
