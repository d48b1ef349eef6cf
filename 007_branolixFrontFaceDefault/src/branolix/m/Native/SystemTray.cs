using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using static branolix.m.Native.Interop;

namespace branolix.m.Native
{
    /// <summary>
    /// The icons of the Windows notification area: the buttons of the taskbar's tray toolbar, read
    /// from Explorer's process once. The owner window's own icons are left out. Empty where there
    /// is no such toolbar.
    /// </summary>
    public class SystemTray
    {
        private const int TB_GETBUTTON = 0x0417;
        private const int TB_BUTTONCOUNT = 0x0418;
        private const int TB_GETBUTTONTEXTW = 0x044B;
        private const int BufferSize = 4096;

        public SystemTray(IntPtr owner)
        {
            Items = new ObservableCollection<TrayItem>();
            IntPtr toolbar = NativeMethods.FindWindow("Shell_TrayWnd", null);
            foreach (string className in new[] { "TrayNotifyWnd", "SysPager", "ToolbarWindow32" })
                toolbar = NativeMethods.FindWindowEx(toolbar, IntPtr.Zero, className, null);
            if (toolbar == IntPtr.Zero)
                return;
            IntPtr processId;
            GetWindowThreadProcessId(toolbar, out processId);
            IntPtr process = NativeMethods.OpenProcess(PROCESS_VM_OPERATION | PROCESS_VM_READ, false, processId.ToInt32());
            if (process == IntPtr.Zero)
                return;
            IntPtr buffer = NativeMethods.VirtualAllocEx(process, IntPtr.Zero, (IntPtr)BufferSize, MEM_COMMIT, PAGE_READWRITE);
            try
            {
                int pointer = IntPtr.Size;
                int count = NativeMethods.SendMessage(toolbar, TB_BUTTONCOUNT, IntPtr.Zero, IntPtr.Zero).ToInt32();
                for (int i = 0; i < count; i++)
                {
                    // TBBUTTON: iBitmap, idCommand, fsState, fsStyle, padding to a pointer
                    // boundary, dwData (the icon's TRAYDATA), iString.
                    NativeMethods.SendMessage(toolbar, TB_GETBUTTON, (IntPtr)i, buffer);
                    byte[] button = Read(process, buffer, 8 + 3 * pointer);
                    // TRAYDATA: hwnd, uID, uCallbackMessage, two reserved DWORDs, hIcon.
                    byte[] tray = Read(process, ToPointer(button, 8 + pointer), 16 + 2 * pointer);
                    IntPtr window = ToPointer(tray, 0);
                    if (window == owner)
                        continue;
                    int length = NativeMethods.SendMessage(toolbar, TB_GETBUTTONTEXTW, (IntPtr)BitConverter.ToInt32(button, 4), buffer).ToInt32();
                    string toolTip = length > 0 ? Encoding.Unicode.GetString(Read(process, buffer, Math.Min(length * 2, BufferSize))) : string.Empty;
                    Items.Add(new TrayItem(window, BitConverter.ToUInt32(tray, pointer), BitConverter.ToInt32(tray, pointer + 4), toolTip));
                }
            }
            finally
            {
                NativeMethods.VirtualFreeEx(process, buffer, IntPtr.Zero, MEM_RELEASE);
                NativeMethods.CloseHandle(process);
            }
        }

        public ObservableCollection<TrayItem> Items { get; private set; }

        private static byte[] Read(IntPtr process, IntPtr address, int size)
        {
            byte[] bytes = new byte[size];
            IntPtr read;
            NativeMethods.ReadProcessMemory(process, address, bytes, (IntPtr)size, out read);
            return bytes;
        }

        private static IntPtr ToPointer(byte[] bytes, int offset)
        {
            return IntPtr.Size == 8 ? new IntPtr(BitConverter.ToInt64(bytes, offset)) : new IntPtr(BitConverter.ToInt32(bytes, offset));
        }
    }

    /// <summary>
    /// One icon of the notification area: the window that owns it, its id and the message by which
    /// that window learns of mouse input on it, which the Send methods post.
    /// </summary>
    public class TrayItem
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;

        private readonly IntPtr window;
        private readonly uint id;
        private readonly int callbackMessage;

        public TrayItem(IntPtr window, uint id, int callbackMessage, string toolTip)
        {
            this.window = window;
            this.id = id;
            this.callbackMessage = callbackMessage;
            ToolTip = toolTip;
        }

        public string ToolTip { get; private set; }

        public void SendMouseDown(MouseButtonEventArgs e)
        {
            Post(e.ChangedButton == MouseButton.Right ? WM_RBUTTONDOWN : e.ChangedButton == MouseButton.Middle ? WM_MBUTTONDOWN : WM_LBUTTONDOWN);
        }

        public void SendMouseUp(MouseButtonEventArgs e)
        {
            Post(e.ChangedButton == MouseButton.Right ? WM_RBUTTONUP : e.ChangedButton == MouseButton.Middle ? WM_MBUTTONUP : WM_LBUTTONUP);
        }

        public void SendDoubleClick()
        {
            Post(WM_LBUTTONDBLCLK);
        }

        public override string ToString()
        {
            return ToolTip;
        }

        private void Post(int mouseMessage)
        {
            NativeMethods.PostMessage(window, callbackMessage, (IntPtr)id, (IntPtr)mouseMessage);
        }
    }
}
