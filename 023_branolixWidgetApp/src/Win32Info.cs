/*
 * Holds a Win32 program to launch: its file path, arguments and display name, each stored exactly
 * as set. The icon is never cached, and every read of Icon asks Interop for the file's icon at
 * size 48.
 */
using System.IO;
using branolix.m.Native;
using System.Windows.Media;

namespace branolix.Widget.App
{
    public class Win32Info
    {
        string _sFile;
        string _sArguments;
        string _sName;



        public Win32Info()
        {



        }

        public string File
        {
            get
            {
                return _sFile;

            }
            set
            {
                _sFile = value;
            }



        }

        public string Arguments
        {
            get
            {
                return _sArguments;
            }
            set
            {
                _sArguments = value;
            }
        }

        public string Name
        {
            get
            {
                return _sName;
            }
            set
            {
                _sName = value;
            }
        }

        public ImageSource Icon
        {
            get
            {
                // The icon is computed from File on each access, so a changed File yields a
                // different icon.
                return Interop.GetFileIcon(File, 48);
            }
        }

    }
}
