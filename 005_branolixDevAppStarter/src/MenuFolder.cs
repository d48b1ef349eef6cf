/*
 * Models a folder entry in the menu. It keeps the folder path, fetches the folder's shell icon at
 * 48 pixels through Interop.GetFileIcon on first use, and can give the path relative to the public
 * or user root from UserControl1.
 */
using System;
using System.Windows.Forms;
using System.Windows.Media;
using branolix.m.Native;

namespace branolix.Dev.AppStarter
{
    public class MenuFolder : MenuItem
    {
        protected string folderPath;

        public MenuFolder(string name, string folderPath)
        {
            this.name = name;
            this.folderPath = folderPath;
        }

        public override ImageSource Icon
        {
            get
            {
                // If GetFileIcon throws, icon is left null. A null is returned and the next get
                // tries again.
                if (icon == null)
                {
                    try
                    {
                        icon = Interop.GetFileIcon(folderPath, 48);
                        // Freezing is done only when allowed; it makes the icon usable from other
                        // threads.
                        if (icon.CanFreeze)
                        {
                            icon.Freeze();
                        }
                    }
                    catch
                    {
                        icon = null;
                    }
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
        /// Works the same way as in MenuBack: public root first, case ignored, and an empty string
        /// when the path is a root itself or lies outside both roots.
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
