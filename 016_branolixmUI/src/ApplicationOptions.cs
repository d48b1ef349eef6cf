/*
 * Combinable options for kiosk and shell behaviour. Each value is a distinct power of two, so
 * options can be combined with bitwise OR.
 */
namespace branolix.m.UI {
	using System;

	[Flags]
	public enum ApplicationOptions {
		None = 0,
		HideTaskbar = 1,
		HideDesktop = 2,
		ShutdownWindowsShell = 4,
		FullKiosk = 8,
		TopMost = 16,
		Transparent = 32,
		HandleNativeApps = 64,
		RestoreShellToDefault = 128,
		AllowTaskSwitch = 256,
		HideMouseCursor = 512,
		DisableSystemKeys = 1024
	}
}
