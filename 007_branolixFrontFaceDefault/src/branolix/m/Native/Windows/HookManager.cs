using System;
using System.Windows.Forms;
using static branolix.m.Native.Interop;

namespace branolix.m.Native.Windows
{
    /// <summary>
    /// The keys pressed anywhere in the session: a low-level keyboard hook, set while KeyDown has
    /// handlers (on the thread that adds the first, which must pump messages). A key that a
    /// handler marks Handled or SuppressKeyPress goes no further.
    /// </summary>
    public static class HookManager
    {
        // Kept in a field so that the delegate Windows calls is not collected.
        private static readonly LowLevelKeyboardProc hookProc = HookProc;
        private static IntPtr hook;
        private static KeyEventHandler keyDown;

        public static event KeyEventHandler KeyDown
        {
            add
            {
                if (keyDown == null)
                    hook = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, NativeMethods.GetModuleHandle(null), 0);
                keyDown += value;
            }
            remove
            {
                keyDown -= value;
                if (keyDown == null && hook != IntPtr.Zero)
                {
                    NativeMethods.UnhookWindowsHookEx(hook);
                    hook = IntPtr.Zero;
                }
            }
        }

        private static IntPtr HookProc(int nCode, IntPtr wParam, ref KBDLLHOOKSTRUCT lParam)
        {
            if (nCode >= 0 && keyDown != null && (wParam.ToInt32() == WM_KEYDOWN || wParam.ToInt32() == WM_SYSKEYDOWN))
            {
                KeyEventArgs e = new KeyEventArgs((Keys)lParam.vkCode | Control.ModifierKeys);
                keyDown(null, e);
                if (e.Handled || e.SuppressKeyPress)
                    return (IntPtr)1;
            }
            return NativeMethods.CallNextHookEx(hook, nCode, wParam, ref lParam);
        }
    }
}
