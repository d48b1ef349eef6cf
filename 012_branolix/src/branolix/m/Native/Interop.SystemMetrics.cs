using System.Runtime.InteropServices;

namespace branolix.m.Native
{
    /// <summary>
    /// Win32 calls of the settings app (020): the window metrics of non-client areas.
    /// </summary>
    public static partial class Interop
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }

        /// <summary>
        /// The sizes and fonts of captions, menus and scroll bars (NONCLIENTMETRICSW).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NONCLIENTMETRICS
        {
            public uint cbSize;
            public uint iBorderWidth;
            public uint iScrollWidth;
            public uint iScrollHeight;
            public uint iCaptionWidth;
            public uint iCaptionHeight;
            public LOGFONT lfCaptionFont;
            public uint iSMCaptionWidth;
            public uint iSMCaptionHeight;
            public LOGFONT lfSMCaptionFont;
            public uint iMenuWidth;
            public uint iMenuHeight;
            public LOGFONT lfMenuFont;
            public LOGFONT lfStatusFont;
            public LOGFONT lfMessageFont;
            public uint iPaddedBorderWidth;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SystemParametersInfo(SPI uiAction, uint uiParam, ref NONCLIENTMETRICS pvParam, uint fWinIni);
    }
}
