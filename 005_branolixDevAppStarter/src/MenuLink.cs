/*
 * Models a menu entry for a file or shortcut. It keeps the file path, a ShellShortcut read from
 * that path when this succeeds, and a 48-pixel icon fetched once on first use. Identity rests on
 * the path alone.
 */
using System;
using System.Windows.Forms;
using System.Windows.Media;
using branolix.m.Native;

namespace branolix.Dev.AppStarter
{
    public class MenuLink : MenuItem
    {
        protected string filePath;

        public ShellShortcut ShellShortcut;
        public MenuLink(string name, string filePath)
        {
            this.name = name;
            this.filePath = filePath;
            ShowAddButton = true;
            try
            {
                // If the path can't be read as a shortcut, the exception is swallowed and
                // ShellShortcut stays null. Callers must check for null.
                ShellShortcut = new ShellShortcut(filePath);
            }
            catch
            {
                
            }
        }
       
        public override ImageSource Icon
        {
            get
            {
                if (icon == null)
                {
                    try
                    {
                        // On failure icon stays null and the fetch is retried on the next get.
                        icon = Interop.GetFileIcon(filePath, 48);
                        if (icon.CanFreeze)
                        {
                            icon.Freeze();
                        }
                    }
                    catch (Exception ex)
                    {
                        icon = null;
                    }
                }

                return icon;
            }
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
        }

        /// <summary>
        /// Links to the same file are the same favourite, though each menu listing makes new ones.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The comparison is ordinal and case-sensitive, unlike the lower-cased path checks
            // elsewhere. Two links with null paths are equal.
            return obj is MenuLink && ((MenuLink)obj).filePath == filePath;
        }

        public override int GetHashCode()
        {
            // Keeps to Equals: equal paths hash alike, and a null path hashes to 0.
            return filePath == null ? 0 : filePath.GetHashCode();
        }
    }
}
