/*
 * A single notification that XmlSerializer can write and read back. Icon is excluded from the XML
 * and travels instead as PNG bytes through IconByteArray, under the element name Icon. Of all the
 * properties, only Read raises PropertyChanged, so bindings see no other change.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace branolix.m.Messages
{
    public class UserNotification : INotifyPropertyChanged
    {
        bool read;

        #region ctor

        public UserNotification()
        {
            // XmlSerializer calls this constructor and then sets the stored Timestamp, so the
            // current time only remains for new or timestamp-less notifications.
            Timestamp = DateTime.Now;
        }

        #endregion

        #region Public Properties
        private DateTime timestamp;

        public DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        private string _Body;

        public string Body
        {
            get { return _Body; }
            set { _Body = value; }
        }

        private string _Data;

        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        private BitmapImage _Icon;

        [XmlIgnore]
        public BitmapImage Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }

        private string _Sender;

        public string Sender
        {
            get { return _Sender; }
            set { _Sender = value; }
        }

        public bool Read
        {
            get
            {
                return read;
            }
            set
            {
                // Skipping equal values keeps PropertyChanged from firing when Read is set to what
                // it already is.
                if (value == read)
                    return;
                read = value;
                OnPropertyChanged("Read");
            }
        }

        /// <summary>
        /// XmlSerializer writes this byte array as base64 text.
        /// </summary>
        [XmlElement(ElementName = "Icon")]
        public byte[] IconByteArray
        {
            get
            {
                // Every read re-encodes the whole image, so serializing costs one PNG encode per
                // notification.
                if (Icon != null)
                    return GetByteArray(Icon);
                else
                    return null;
            }
            set
            {
                if (value != null)
                    Icon = GetImage(value);
                else
                    Icon = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The MemoryStream stays as the image's StreamSource and is not disposed here.
        /// </summary>
        BitmapImage GetImage(byte[] IconByteArray)
        {
            MemoryStream ms = new MemoryStream(IconByteArray);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = ms;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Always encodes as PNG, whatever format the icon was first loaded from, so bytes written
        /// and read back can differ from the source bytes.
        /// </summary>
        byte[] GetByteArray(ImageSource image)
        {
            MemoryStream ms = new MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image as BitmapSource));
            encoder.Save(ms);
            return ms.ToArray();
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Public, so outside code can raise PropertyChanged for any property name.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
