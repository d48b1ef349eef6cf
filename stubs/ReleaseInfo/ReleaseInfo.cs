// Stand-in for ReleaseInfo, the release data that the licensing tool writes into 007's default user
// interface (namespace App, like its StringTable). The release date is the date the assembly was
// built. The product key is licence data that is not in the code: none is made, so GetProductKey
// gives null and the licence check decides without it. Compiled into 007 for the reason
// StringTable.cs gives.
using System;
using System.IO;

namespace App
{
    internal static class ReleaseInfo
    {
        public static DateTime GetReleaseDate()
        {
            return File.GetLastWriteTime(typeof(ReleaseInfo).Assembly.Location);
        }

        public static string GetProductKey()
        {
            return null;
        }
    }
}
