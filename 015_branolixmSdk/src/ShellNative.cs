/*
 * Wraps Windows shell helpers. It declares SHGetFileInfo, DestroyIcon and CloseHandle imports with
 * the SHFILEINFO layout, passes icon lookup on to the native interop, checks absolute path syntax
 * with a regex, and redraws images into bitmaps of a requested size.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Ink;

namespace branolix.m.Sdk {
	public class ShellNative
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct ShellFileInfo
		{
			public IntPtr IconHandle;

			public int IconIndex;
			public uint Attributes;
			/// <summary>
			/// 260 is MAX_PATH, the fixed buffer SHGetFileInfo fills with the display name.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string DisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string TypeName;
		}

		/// <summary>
		/// SHGFI_ICON makes SHGetFileInfo fill IconHandle, which must later be released with
		/// DestroyIcon.
		/// </summary>
		public const uint FlagIcon = 0x100;
		public const uint FlagNone = 0x0;
		public const uint FlagSmallIcon = 0x1;

		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
		public static extern IntPtr GetFileInfo(string pszPath,
			uint dwFileAttributes,
			ref ShellFileInfo psfi,
			uint cbSizeFileInfo,
			uint uFlags);

		[DllImport("user32")]
		public static extern int DestroyIcon(IntPtr hIcon);


		[DllImport("Kernel32.dll")]
		public static extern Boolean CloseHandle(IntPtr hPixmap);


		/// <summary>
		/// The shell's icon of a file, at size by size pixels.
		/// </summary>
		public static ImageSource GetFileIcon(string path, int size) {
			return branolix.m.Native.Interop.GetFileIcon(path, size);
		}

		public static Boolean IsValidPath(String path) {
			// "C:\", "C:\dir\a.txt" and "\\server\share" match, while "C:" and "dir\a.txt" do not.
			Regex driveCheck = new Regex(@"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$");

			return driveCheck.IsMatch(path);
		}


		public static ImageSource RenderThumbnail(ImageSource source, int desiredSize, int desiredHeight, Boolean scaleByWidth = true) {
			var ratio = source.Width / source.Height;

			Rect rect;
			if (scaleByWidth) {
				// A 200x100 source with desiredSize 50 gives ratio 2 and a 50x25 rect, and
				// desiredHeight is ignored.
				rect = new Rect(0, 0, desiredSize, desiredSize / ratio);
			} else {
				rect = new Rect(0, 0, desiredSize, desiredHeight);
			}

			DrawingVisual drawingVisual = new DrawingVisual();
			DrawingContext drawingContext = drawingVisual.RenderOpen();
			try {
				drawingContext.DrawImage(source, rect);
			} finally {
				if (drawingContext != null) {
					drawingContext.Close();
				}
			}


			// Fractional sizes are truncated, so 37.5 becomes 37 pixels.
			RenderTargetBitmap resizedRtb = new RenderTargetBitmap((int)rect.Width, (int)rect.Height, 96d, 96d, PixelFormats.Default);
			resizedRtb.Render(drawingVisual);

			return resizedRtb;
		}
	}
}
