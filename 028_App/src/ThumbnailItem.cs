using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace App {
	/// <summary>
	/// DataContext for filesystem items (e.g. a file or a folder).
	/// </summary>
	public abstract class ThumbnailItem : INotifyPropertyChanged {
		private BitmapSource thumbnail;
		private bool isThumbLoaded;
		private string caption;

		/// <summary>
		/// Constructor, sets IsThumbLoaded to false, and assigns Thumbnail a default value.
		/// </summary>
		public ThumbnailItem() {
			var defaultThumbnail = new BitmapImage(new System.Uri(StringResources.GetString(458), System.UriKind.Relative));
			Thumbnail = defaultThumbnail;
			// Must follow the Thumbnail assignment, because the Thumbnail setter sets this flag to
			// true.
			isThumbLoaded = false;
		}

		/// <summary>
		/// Gets and sets the caption, e.g. the filename.
		/// </summary>
		public string Caption {
			get {
				return caption;
			}
			set {
				// No change notification is raised here, unlike Thumbnail.
				caption = value;
			}
		}

		/// <summary>
		/// When overridden, returns an element that shows the item.
		/// </summary>
		/// <returns></returns>
		public abstract UIElement CreatePreview();

		/// <summary>
		/// Gets a value indicating if a valid Thumbnail was loaded.
		/// </summary>
		public bool IsThumbLoaded {
			get {
				return isThumbLoaded;
			}
		}

		/// <summary>
		/// When overridden, loads the Thumbnail of the item.
		/// </summary>
		public abstract void LoadThumbnail();

		public BitmapSource Thumbnail {
			get {
				return thumbnail;
			}
			set {
				thumbnail = value;
				// Any assignment, including null, marks the thumbnail as loaded.
				isThumbLoaded = true;
				OnPropertyChanged(StringResources.GetString(439));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName) {
			PropertyChangedEventHandler handler;
			// Copied to a local so a handler removed between the check and the call cannot cause a
			// null invocation.
			handler = PropertyChanged;

			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
