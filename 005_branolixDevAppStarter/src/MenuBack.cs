/*
 * Models the menu entry that leads back out of a folder. It holds the folder path it was built for
 * and shows an icon loaded from an embedded PNG resource on first use. The path can be made
 * relative to the public or user root that UserControl1 exposes.
 */
using System;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Windows.Media;
using branolix.m.Native;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace branolix.Dev.AppStarter
{
    public class MenuBack : MenuItem
    {
        private System.Windows.Threading.Dispatcher guiThread;
        protected string folderPath;

        public MenuBack(string name, string folderPath, string fullPath, Dispatcher guiThread)
        {
            this.name = name;
            this.folderPath = folderPath;

            this.guiThread = guiThread;
        }

        public override ImageSource Icon
        {
            get
            {
                // The bitmap is built on the first get and cached in icon, so later gets return
                // the same instance.
                if (icon == null)
                {

                    BitmapImage bp = null;
                    Stream s = null;
                    bp = null;
                    s = Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.Dev.AppStarter.src.Resources.folder_16.png");
                    bp = new BitmapImage();
                    bp.BeginInit();
                    bp.StreamSource = s;
                    // Decodes at 48 pixels wide, whatever the stored size, and scales the height
                    // to keep the aspect ratio.
                    bp.DecodePixelWidth = 48;
                    // OnLoad reads the whole stream during EndInit, which is why the stream can be
                    // closed right after. Freeze lets the bitmap be used from threads other than
                    // the one that built it.
                    bp.CacheOption = BitmapCacheOption.OnLoad;
                    bp.EndInit();
                    bp.Freeze();
                    s.Close();
                    icon = bp;
                }

                return icon;
            }
        }

        public string FolderPath
        {
            get
            {
                return folderPath;
            }
        }

        /// <summary>
        /// The public root is tried before the user root, and both comparisons ignore case. With
        /// root X:\Root and folderPath X:\Root\Tools the result is Tools. The appended backslash
        /// keeps X:\Root2 from matching. The root itself, or any path under neither root, gives an
        /// empty string.
        /// </summary>
        public string GetRelativeFolderPath()
        {
            string publicPath = null;
            string userPath = null;
            try
            {
                publicPath = UserControl1.FullPublicPath + "\\";
                userPath = UserControl1.FullUserPath + "\\";
                if (folderPath.ToLower().StartsWith(publicPath.ToLower()))
                {
                    return folderPath.Substring(publicPath.Length);
                }
                else if (folderPath.ToLower().StartsWith(userPath.ToLower()))
                {
                    return folderPath.Substring(userPath.Length);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {

                throw;
            }


        }
    }
}
