/*
 * Fills a sidebar panel with one drive's details and reacts to its buttons. ShowDriveInfos reads
 * the drive, plus an optional settings file at the drive's root, to set the label, free-space
 * text, icon, an optional autorun entry and an optional picture-browser entry. Each button's
 * target path is stored in its ToolTip, and the click handlers read it back from there. Every
 * handler except eject ends by asking the main interface to close the devices area, and eject does
 * so only on one path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using App;
using branolix.m;
using branolix.m.Applications;
using branolix.m.Base;
using branolix.m.Data;
using branolix.m.Messages;
using branolix.m.Native;
using branolix.m.Common;
using branolix.m.UI;

namespace branolix.FrontFace.Default.SidebarControls
{
    /// <summary>
    /// Interaction logic for RemovableDevices.xaml
    /// </summary>
    public partial class RemovableDevices : UserControl
    {
        /// <summary>
        /// Holds the drive from the last ShowDriveInfos call. It stays null until then, so eject
        /// does nothing before any drive has been shown.
        /// </summary>
        DriveInfo _driveInfo = null;
        MainUserInterface mainUserInterface = null;

        public RemovableDevices(MainUserInterface mainUserInterface)
        {
            InitializeComponent();

            this.mainUserInterface = mainUserInterface;
        }

        /// <summary>
        /// Only the autorun button is hidden at the start. If the drive is not ready, nothing else
        /// is changed, so other controls keep what an earlier call set.
        /// </summary>
        public void ShowDriveInfos(string drive)
        {
            autorunButton.Visibility = Visibility.Collapsed;

            _driveInfo = new DriveInfo(drive);

            if (_driveInfo.IsReady)
            {
                // Despite its name, this holds the drive icon's source path. It starts from a
                // per-type string-table entry and stays empty for drive types other than fixed,
                // removable and CD-ROM.
                string toolTip = string.Empty;
                if (_driveInfo.DriveType == DriveType.Fixed)
                    toolTip = StringTable.ReadString(6251);
                else if (_driveInfo.DriveType == DriveType.Removable)
                    toolTip = StringTable.ReadString(6411);
                else if (_driveInfo.DriveType == DriveType.CDRom)
                    toolTip = StringTable.ReadString(6571);

                string label = string.Empty;

                // A blank volume label falls back to the drive name, and the settings file below
                // can override either one.
                if (string.IsNullOrWhiteSpace(_driveInfo.VolumeLabel))
                    label = _driveInfo.Name;
                else
                    label = _driveInfo.VolumeLabel;

                // Device support file
                string deviceSupportFile = Path.Combine(_driveInfo.RootDirectory.FullName, StringTable.ReadString(6719));
                // The settings file is optional. Any error while reading or applying it is logged,
                // and the values chosen so far are kept.
                if (File.Exists(deviceSupportFile))
                {
                    try
                    {
                        var deviceConfig = new IniFile(deviceSupportFile);
                        var deviceInfo = deviceConfig.Get(StringTable.ReadString(6742), StringTable.ReadString(470));
                        // The entry is combined with the drive root. Path.Combine returns a rooted
                        // entry unchanged, so an absolute path is also accepted.
                        if (!string.IsNullOrWhiteSpace(deviceInfo))
                            toolTip = Path.Combine(_driveInfo.RootDirectory.FullName, deviceInfo);

                        var deviceLabel = deviceConfig.Get(StringTable.ReadString(6742), StringTable.ReadString(6757));
                        if (!string.IsNullOrWhiteSpace(deviceLabel))
                            label = deviceLabel;

                        string autorunFile = deviceConfig.Get(StringTable.ReadString(6742), StringTable.ReadString(6768));
                        // The autorun button appears only when the file names an autorun entry.
                        // Its display name falls back to the file entry itself.
                        if (!string.IsNullOrWhiteSpace(autorunFile))
                        {
                            autorunButton.Visibility = Visibility.Visible;

                            var autorunName = deviceConfig.Get(StringTable.ReadString(6742), StringTable.ReadString(6777));
                            if (!string.IsNullOrWhiteSpace(autorunName))
                                descriptionText.Text = autorunName;
                            else
                                descriptionText.Text = autorunFile;

                            var file = Path.Combine(_driveInfo.RootDirectory.FullName, autorunFile);
                            // The file's 48-pixel icon is used when it can be read; otherwise a
                            // fixed image from the string table is shown.
                            var autorunIcon = Interop.GetFileIcon(file, 48);
                            if (autorunIcon != null)
                                thumbnailImage.Source = autorunIcon;
                            else
                                thumbnailImage.Source = new BitmapImage(new Uri(StringTable.ReadString(6790)));

                            // The click handler launches whatever path is stored here.
                            autorunButton.ToolTip = Path.Combine(_driveInfo.RootDirectory.FullName, autorunFile);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(String.Concat(StringTable.ReadString(6948), exc.ToString()));
                    }
                }

                openFolderButton.ToolTip = _driveInfo.RootDirectory.FullName;
                labelText.Text = label;
                // The string-table format gets three values: free space, total size and the drive
                // name.
                spaceText.Text = String.Format(StringTable.ReadString(6985), StringFormat.FormatFileSize(_driveInfo.AvailableFreeSpace), StringFormat.FormatFileSize(_driveInfo.TotalSize), _driveInfo.Name);

                // A path with this string-table suffix is decoded as a multi-frame image so that
                // one frame can be chosen. Any other path is loaded as a single bitmap. An empty
                // path makes the Uri constructor throw in either branch, and the exception is
                // logged.
                if (toolTip.EndsWith(StringTable.ReadString(7018)))
                {
                    try
                    {
                        var bImage = BitmapDecoder.Create(new Uri(toolTip), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        // Prefers the frame whose width matches the icon control, or else the
                        // narrowest frame. For example, with frames 16, 32 and 48 wide, a 32-wide
                        // control gets the 32 frame and a 40-wide control gets the 16 frame.
                        var frame = bImage.Frames.FirstOrDefault(bitmapFrame => bitmapFrame.Width == driveIcon.Width);
                        if (frame == null)
                            frame = bImage.Frames.OrderBy(bitmapFrame => bitmapFrame.Width).First();

                        driveIcon.Source = frame;

                    }
                    catch (Exception exc)
                    {
                        Logger.Log(String.Concat(StringTable.ReadString(6948), exc.ToString()));
                    }
                }
                else
                {
                    try
                    {
                        BitmapImage bi = new BitmapImage();
                        bi.BeginInit();

                        bi.UriSource = new Uri(toolTip);
                        // OnLoad reads the image fully at EndInit, so the source is not held open
                        // afterwards.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.EndInit();
                        driveIcon.Source = bi;
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(String.Concat(StringTable.ReadString(6948), exc.ToString()));
                    }
                }

                try
                {
                    // The set is case-insensitive, so extensions match whatever their case.
                    // Path.GetExtension returns the extension with its leading dot, so the entries
                    // must be in that form.
                    HashSet<string> hash = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    hash.Add(StringTable.ReadString(7027));
                    hash.Add(StringTable.ReadString(7036));
                    hash.Add(StringTable.ReadString(7047));
                    hash.Add(StringTable.ReadString(7056));
                    hash.Add(StringTable.ReadString(7065));

                    // The named folder under the drive is searched when it exists; otherwise the
                    // whole drive is searched recursively. An unreadable subfolder makes GetFiles
                    // throw, and the browser button is then left as it was.
                    string pictureFolder = Path.Combine(_driveInfo.Name, StringTable.ReadString(7074));
                    if (Directory.Exists(pictureFolder))
                    {
                        var files = Directory.GetFiles(pictureFolder, StringTable.ReadString(7083), SearchOption.AllDirectories).Where(s => hash.Contains(Path.GetExtension(s)));
                        // Count() enumerates every match even though one would be enough.
                        if (files.Count() > 0)
                        {
                            pictureBrowserButton.Visibility = Visibility.Visible;
                            pictureBrowserButton.ToolTip = pictureFolder;
                        }
                    }
                    else
                    {
                        var files = Directory.GetFiles(_driveInfo.Name, StringTable.ReadString(7083), SearchOption.AllDirectories).Where(s => hash.Contains(Path.GetExtension(s)));
                        if (files.Count() > 0)
                        {
                            pictureBrowserButton.Visibility = Visibility.Visible;
                            pictureBrowserButton.ToolTip = _driveInfo.Name;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logger.Log(String.Concat(StringTable.ReadString(6948), exc.ToString()));
                }
            }
        }

        void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // Reads back the folder path that ShowDriveInfos stored in the tooltip. A blank path
            // starts nothing, but the area still closes.
            string start = (sender as Button).ToolTip as string;

            if (!string.IsNullOrWhiteSpace(start))
            {
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    // The program named in the string table is launched through the shell,
                    // maximized, with the folder as its argument and the Windows folder as its
                    // working directory.
                    info.UseShellExecute = true;
                    info.WindowStyle = ProcessWindowStyle.Maximized;
                    info.FileName = StringTable.ReadString(7086);
                    info.Arguments = start;
                    info.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                    Process.Start(info);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            mainUserInterface.CloseDevicesArea();
        }
        void btnAutorun_Click(object sender, RoutedEventArgs e)
        {
            // Reads back the full autorun path stored by ShowDriveInfos. The process runs from
            // that file's own directory.
            string start = (sender as Button).ToolTip as string;

            if (!string.IsNullOrWhiteSpace(start))
            {
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = start;
                    info.WorkingDirectory = Path.GetDirectoryName(start);
                    Process.Start(info);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            mainUserInterface.CloseDevicesArea();
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            mainUserInterface.CloseDevicesArea();
        }

        void btnEject_Click(object sender, RoutedEventArgs e)
        {
            if (_driveInfo != null)
            {
                // Message texts come from a resource set in this assembly whose name is taken from
                // the string table.
                var rm = new ResourceManager(StringTable.ReadString(5733), GetType().Assembly);

                TextBlock tb = new TextBlock() { Foreground = Brushes.Black };

                try
                {
                    DriveEject eject = new DriveEject(_driveInfo.Name);
                    // The result of IsiPod picks the message. Only the true path closes the
                    // devices area; the false path and the error path leave it open.
                    bool ipod = eject.IsiPod();
                    if (ipod)
                    {
                        tb.Text = rm.GetString(StringTable.ReadString(7111));
                        mainUserInterface.ShowMessage(rm.GetString(StringTable.ReadString(7190)), tb, branolix.m.Gui.Controls.DialogButtons.Ok, string.Empty);
                        mainUserInterface.CloseDevicesArea();
                    }
                    else
                    {
                        tb.Text = rm.GetString(StringTable.ReadString(7253));
                        mainUserInterface.ShowMessage(rm.GetString(StringTable.ReadString(7314)), tb, branolix.m.Gui.Controls.DialogButtons.Ok, string.Empty);
                    }
                }
                catch (Exception exc)
                {
                    // On failure, the exception text is added below the regular message so the
                    // user sees why.
                    tb.Text = rm.GetString(StringTable.ReadString(7253)) + Environment.NewLine + exc.ToString();
                    branolix.m.Gui.Controls.DialogResult result = mainUserInterface.ShowMessage(rm.GetString(StringTable.ReadString(7314)), tb, branolix.m.Gui.Controls.DialogButtons.Ok, string.Empty);
                }

            }
        }

        void btnOpenPictureBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Reads the folder chosen during the picture scan, either the picture folder or the
            // drive root, and shows it inside a formatted message.
            string path = (sender as Button).ToolTip as string;

            mainUserInterface.ShowMessage(StringTable.ReadString(7365), string.Format(StringTable.ReadString(7412), path), branolix.m.Gui.Controls.DialogButtons.Ok, string.Empty);

            mainUserInterface.CloseDevicesArea();
        }
    }
}
