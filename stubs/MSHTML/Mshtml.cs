// Stand-in for the MSHTML COM interop (the IE document object model behind the WinForms
// WebBrowser), which no package registry serves: only the interfaces and members that
// branolix.Common.Gui's HtmlEditor and WysiwygEditor call, in the namespace they resolve. The
// IHTML* interfaces are dispatch interfaces bound by member name; the IUnknown ones keep their
// vtable order, with uncalled slots as placeholders.
using System;
using System.Runtime.InteropServices;

namespace branolix.Common.Gui.HtmlEditor
{
    public enum HRESULT
    {
        S_OK = 0,
        S_FALSE = 1
    }

    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
        IHTMLSelectionObject selection { get; }
        string designMode { get; set; }
        bool execCommand(string cmdID, bool showUI, object value);
        bool queryCommandState(string cmdID);
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        string innerHTML { get; set; }
        string outerHTML { get; set; }
        object getAttribute(string strAttributeName, int lFlags);
    }

    [ComImport, Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLSelectionObject
    {
        string type { get; }
        object createRange();
    }

    [ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLTxtRange
    {
        string text { get; }
        string htmlText { get; }
        IHTMLElement parentElement();
        HRESULT collapse(bool Start);
        void moveToElementText(IHTMLElement element);
        void select();
        void pasteHTML(string html);
    }

    [ComImport, Guid("3050F29C-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLControlRange
    {
        int length { get; }
        IHTMLElement item(int index);
    }

    /// <summary>Told by the document of each change to its markup.</summary>
    [ComImport, Guid("3050F64A-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLChangeSink
    {
        void Notify();
    }

    [ComImport, Guid("3050F648-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMarkupContainer2
    {
        void OwningDoc();
        void CreateChangeLog();
        void RegisterForDirtyRange(IHTMLChangeSink pChangeSink, out uint pdwCookie);
    }

    [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        void GetWindow(out IntPtr phwnd);
    }
}
