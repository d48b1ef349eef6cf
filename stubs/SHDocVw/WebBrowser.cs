// Stand-in for the SHDocVw COM interop assembly (the type library of the Internet Explorer
// browser control, made by tlbimp on Windows and served by no package registry). It holds only
// what 021's BrowserControl calls: the browser's Application and RegisterAsBrowser, and its
// NewWindow2 and WindowClosing events, which reach the caller through the control's connection
// point like the interop's own event provider.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(ref object ppDisp, ref bool Cancel);

    public delegate void DWebBrowserEvents2_WindowClosingEventHandler(bool IsChildWindow, ref bool Cancel);

    /// <summary>
    /// The browser's event interface (DWebBrowserEvents2), called by the browser through IDispatch.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(251)]
        void NewWindow2([MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, ref bool Cancel);

        [DispId(263)]
        void WindowClosing(bool IsChildWindow, ref bool Cancel);
    }

    [ComEventInterface(typeof(DWebBrowserEvents2), typeof(DWebBrowserEvents2_EventProvider))]
    public interface DWebBrowserEvents2_Event
    {
        event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;

        event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;
    }

    /// <summary>
    /// The browser control (IWebBrowser2), as the WinForms WebBrowser's ActiveXInstance.
    /// </summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WebBrowser : DWebBrowserEvents2_Event
    {
        [DispId(200)]
        object Application { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(552)]
        bool RegisterAsBrowser { get; set; }
    }

    /// <summary>
    /// Receives the browser's events and hands them to the handlers added.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DWebBrowserEvents2_SinkHelper : DWebBrowserEvents2
    {
        public DWebBrowserEvents2_NewWindow2EventHandler NewWindow2Delegate;

        public DWebBrowserEvents2_WindowClosingEventHandler WindowClosingDelegate;

        public void NewWindow2(ref object ppDisp, ref bool Cancel)
        {
            NewWindow2Delegate?.Invoke(ref ppDisp, ref Cancel);
        }

        public void WindowClosing(bool IsChildWindow, ref bool Cancel)
        {
            WindowClosingDelegate?.Invoke(IsChildWindow, ref Cancel);
        }
    }

    /// <summary>
    /// Made by the runtime for a browser object the first time one of its events is added to:
    /// connects one sink to the browser's DWebBrowserEvents2 connection point.
    /// </summary>
    internal sealed class DWebBrowserEvents2_EventProvider : DWebBrowserEvents2_Event, IDisposable
    {
        private readonly IConnectionPoint connectionPoint;
        private readonly DWebBrowserEvents2_SinkHelper sink = new DWebBrowserEvents2_SinkHelper();
        private int cookie;

        public DWebBrowserEvents2_EventProvider(object source)
        {
            Guid events = typeof(DWebBrowserEvents2).GUID;
            ((IConnectionPointContainer)source).FindConnectionPoint(ref events, out connectionPoint);
        }

        public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2
        {
            add { Advise(); sink.NewWindow2Delegate += value; }
            remove { sink.NewWindow2Delegate -= value; }
        }

        public event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing
        {
            add { Advise(); sink.WindowClosingDelegate += value; }
            remove { sink.WindowClosingDelegate -= value; }
        }

        private void Advise()
        {
            if (cookie == 0)
            {
                connectionPoint.Advise(sink, out cookie);
            }
        }

        public void Dispose()
        {
            if (cookie != 0)
            {
                connectionPoint.Unadvise(cookie);
                cookie = 0;
            }
        }
    }
}
