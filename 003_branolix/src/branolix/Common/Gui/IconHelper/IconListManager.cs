using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace branolix.Common.Gui.IconHelper
{
    /// <summary>
    /// Fills an image list with the shell's file icons, each once: one icon per extension, but per
    /// path for programs, icons and links, which carry their own, and for drives and names without
    /// an extension.
    /// </summary>
    public class IconListManager
    {
        private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();
        private readonly ImageList imageList;
        private readonly IconReader.IconSize iconSize;

        public IconListManager(ImageList imageList, IconReader.IconSize iconSize)
        {
            this.imageList = imageList;
            this.iconSize = iconSize;
        }

        /// <summary>Returns the index of the path's icon in the image list, adding it on first use.</summary>
        public int GetFileIcon(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            string key = extension == string.Empty || extension == ".exe" || extension == ".ico" || extension == ".lnk"
                ? filePath.ToLowerInvariant() : extension;
            int index;
            if (!indexes.TryGetValue(key, out index))
            {
                imageList.Images.Add(IconReader.GetFileIcon(filePath, iconSize, false));
                index = imageList.Images.Count - 1;
                indexes.Add(key, index);
            }
            return index;
        }
    }
}
