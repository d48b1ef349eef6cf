namespace branolix.m.Sdk
{
    public partial class AppInfo
    {
        /// <summary>
        /// Loads the icon from IconPath again: overwrite first drops the cached icon.ffcache;
        /// otherwise an icon already loaded stays.
        /// </summary>
        public void OverwriteIcon(bool overwrite)
        {
            if (overwrite)
            {
                System.IO.File.Delete(this.WorkingDir + @"\icon.ffcache");
            }

            if (overwrite || this.Icon == null)
            {
                this.SetIcon(this.iconPath);
            }
        }
    }
}
