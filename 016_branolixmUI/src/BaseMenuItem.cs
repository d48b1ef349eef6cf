/*
 * Holds one menu entry's display data: index, label, icon, background color, paths and tag. Its
 * auto-properties raise no change notification themselves, so a caller must call OnPropertyChanged
 * with the property name after a change for bound views to refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace branolix.m.UI
{
    public class BaseMenuItem : INotifyPropertyChanged
    {
        #region Properties
        public int Index { get; set; }

        public string IndexString { get; set; }

        public string Name { get; set; }

        public BitmapImage Icon { get; set; }

        public System.Windows.Media.Color BackgroundColor { get; set; }

        public string FolderPath { get; set; }

        public string IconPath { get; set; }

        public string WallpaperPath { get; set; }

        public bool HasCustomColor { get; set; }

        public string Tag { get; set; }
        #endregion

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string property)
        {
            // Copying the event to a local first keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
