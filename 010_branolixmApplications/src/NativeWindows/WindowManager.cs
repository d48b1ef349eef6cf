using System;
using System.Collections.Generic;
using System.Linq;
using branolix.m.AppLoader;
using static branolix.m.Native.Interop;

namespace branolix.m.Applications.NativeWindows
{
    public delegate void AppWindowEventHandler(object sender, AppWindowEventArgs e);

    public delegate void AppWindowStateEventHandler(object sender, ref RECT position, AppWindowEventArgs e);

    /// <summary>
    /// The windows of an AppService's Win32 apps. One of them is attached: shown in front, and
    /// put into the shell's window while the service is Hosted. While monitoring, WinEvent hooks
    /// report when an app's window is activated, destroyed, or (the attached one) moved; a
    /// handler may change the position, which is then applied.
    /// </summary>
    public class WindowManager
    {
        private readonly AppService appService;

        // Kept in a field: the hooks call it until they are removed.
        private readonly WinEventDelegate winEventCallback;

        private readonly List<IntPtr> hooks = new List<IntPtr>();

        private IntPtr attachedWindow;

        public WindowManager(AppService appService)
        {
            this.appService = appService;
            this.winEventCallback = this.OnWinEvent;
        }

        public event AppWindowEventHandler AppWindowActivated;

        public event AppWindowStateEventHandler AppWindowInplacePositionChanging;

        public event AppWindowEventHandler AppWindowDestroyed;

        /// <summary>
        /// Hooks the window events; the hooks report to the calling thread, which must run a
        /// message loop (the GUI thread).
        /// </summary>
        public void StartMonitoring()
        {
            if (this.hooks.Count > 0)
                return;
            this.hooks.Add(NativeMethods.SetWinEventHook(EVENT_SYSTEM_FOREGROUND, EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, this.winEventCallback, 0, 0, WINEVENT_OUTOFCONTEXT));
            this.hooks.Add(NativeMethods.SetWinEventHook(EVENT_OBJECT_DESTROY, EVENT_OBJECT_DESTROY, IntPtr.Zero, this.winEventCallback, 0, 0, WINEVENT_OUTOFCONTEXT));
            this.hooks.Add(NativeMethods.SetWinEventHook(EVENT_OBJECT_LOCATIONCHANGE, EVENT_OBJECT_LOCATIONCHANGE, IntPtr.Zero, this.winEventCallback, 0, 0, WINEVENT_OUTOFCONTEXT));
        }

        /// <returns>false when it was not monitoring</returns>
        public bool StopMonitoring()
        {
            bool monitoring = this.hooks.Count > 0;
            foreach (IntPtr hook in this.hooks)
                NativeMethods.UnhookWinEvent(hook);
            this.hooks.Clear();
            return monitoring;
        }

        public void Attach(IntPtr window)
        {
            this.Detach();
            this.attachedWindow = window;
            if (this.appService.Hosted && this.appService.HostWindowHandle != IntPtr.Zero)
                NativeMethods.SetParent(window, this.appService.HostWindowHandle);
            NativeMethods.ShowWindow(window, ShowWindowStyles.SW_SHOW);
            NativeMethods.SetForegroundWindow(window);
        }

        /// <summary>
        /// The attached window leaves the shell's window, if it was put there, and is no longer
        /// attached.
        /// </summary>
        public void Detach()
        {
            if (this.attachedWindow != IntPtr.Zero && NativeMethods.GetParent(this.attachedWindow) != IntPtr.Zero)
                NativeMethods.SetParent(this.attachedWindow, IntPtr.Zero);
            this.attachedWindow = IntPtr.Zero;
        }

        private void OnWinEvent(IntPtr hook, uint eventType, IntPtr window, int idObject, int idChild, uint thread, uint time)
        {
            if (idObject != OBJID_WINDOW || window == IntPtr.Zero)
                return;
            NativeAppProxy app = this.appService.OpenedApps.OfType<NativeAppProxy>().FirstOrDefault(a => a.WindowHandle == window);
            if (app == null)
                return;
            AppWindowEventArgs e = new AppWindowEventArgs();
            e.App = app;
            if (eventType == EVENT_SYSTEM_FOREGROUND && this.AppWindowActivated != null)
                this.AppWindowActivated(this, e);
            else if (eventType == EVENT_OBJECT_DESTROY && this.AppWindowDestroyed != null)
                this.AppWindowDestroyed(this, e);
            else if (eventType == EVENT_OBJECT_LOCATIONCHANGE && window == this.attachedWindow && this.AppWindowInplacePositionChanging != null)
            {
                RECT current, position;
                NativeMethods.GetWindowRect(window, out current);
                position = current;
                this.AppWindowInplacePositionChanging(this, ref position, e);
                if (!position.Equals(current))
                    NativeMethods.MoveWindow(window, position.Left, position.Top, position.Right - position.Left, position.Bottom - position.Top, true);
            }
        }
    }
}
