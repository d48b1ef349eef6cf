/*
 * Supplies two orderings for MenuItem: by Name using string CompareTo, or by kind, with MenuFolder
 * items placed before other items.
 */
using System;
using System.Collections.Generic;

namespace branolix.Dev.AppStarter
{
    public class MenuItemComparer : IComparer<MenuItem>
    {
        public int Compare(MenuItem A, MenuItem B)
        {
            return A.Name.CompareTo(B.Name);
        }
    }

    public class MenuItemComparer2 : IComparer<MenuItem>
    {
        public int Compare(MenuItem A, MenuItem B)
        {
            if (A is MenuLink)
            {
                if (B is MenuLink)
                {
                    return 0;
                }
            }
            if(A is MenuFolder && B is MenuFolder)
            {
                return 0;
            }

            // Only mixed pairs reach here: folder versus link gives -1 and link versus folder
            // gives 1, so folders sort first.
            if (A is MenuFolder)
            {
                return -1;
            }
            return 1;
        }
    }
}
