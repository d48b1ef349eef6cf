namespace Singletons
{
	internal struct KeyboardMessages
	{
		public const int WM_KEYFIRST = 256;

		public const int WM_KEYLAST = 264;

		/// <summary>
		/// Equals WM_KEYFIRST because key-down opens the keyboard message range.
		/// </summary>
		public const int WM_KEYDOWN = 256;

		public const int WM_KEYUP = 257;
	}
}
