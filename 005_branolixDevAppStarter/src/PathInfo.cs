/*
 * Pairs a path with its localized form, and both properties start null.
 */
namespace branolix.Dev.AppStarter
{
    public class PathInfo
    {
        public PathInfo()
        {
        }

        public string Path
        {
            get;
            set;
        }

        public string LocalizedPath
        {
            get;
            set;
        }
    }
}
