using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Singletons;

namespace branolix.Common.Gui.HtmlEditor
{
    public enum EncodingType
    {
        Auto,
        UTF8
    }

    public delegate void UpdateUIHandler(object sender, HtmlUpdateUIEventArgs e);

    /// <summary>Tells that the caret, the selection or the formatting at the caret may have changed.</summary>
    public class HtmlUpdateUIEventArgs : EventArgs
    {
    }

    public delegate void BeforeNavigateEventHandler(object sender, BeforeNavigateEventArgs e);

    /// <summary>Asks before the editor leaves its document; setting Cancel keeps it.</summary>
    public class BeforeNavigateEventArgs : CancelEventArgs
    {
    }

    /// <summary>The look of the edited document's body.</summary>
    public class HtmlBodyStyle
    {
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public bool FontFromParent { get; set; }
        public Color ForeColor { get; set; }
    }

    /// <summary>
    /// The HTML editing control: a WebBrowser whose document is in edit mode. It tells of changes
    /// to the markup through TextChanged (its ChangeMonitor), of caret and selection moves through
    /// UpdateUI (the keyboard and mouse messages of the document's window, which its
    /// EditorMessageHook hands on) and asks BeforeNavigate before it leaves the document.
    /// </summary>
    public class HtmlEditor : WebBrowser
    {
        private const int WM_KEYUP = 0x0101;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONUP = 0x0205;

        private readonly EditorMessageHook hook = new EditorMessageHook();
        private readonly ChangeMonitor monitor;
        private string code = string.Empty;
        private bool editMode = true;
        private bool loaded;

        public HtmlEditor()
        {
            BodyStyle = new HtmlBodyStyle();
            monitor = new ChangeMonitor(this);
            hook.Editor = this;
            AllowWebBrowserDrop = false;
            DocumentCompleted += OnDocumentCompleted;
            Navigating += OnNavigating;
            DocumentText = "<html><body></body></html>";
        }

        /// <summary>Raised on each change of the markup (the WebBrowser has no TextChanged of its own).</summary>
        public new event EventHandler TextChanged;

        public event UpdateUIHandler UpdateUI;

        public event BeforeNavigateEventHandler BeforeNavigate;

        /// <summary>The edited document, or null before it has loaded.</summary>
        public new IHTMLDocument2 Document
        {
            get { return base.Document == null ? null : (IHTMLDocument2)base.Document.DomDocument; }
        }

        public HtmlBodyStyle BodyStyle { get; private set; }
        public EncodingType DefaultEncoding { get; set; }
        public EncodingType DocumentEncoding { get; set; }
        public bool FlatScrollBars { get; set; }
        public bool ShowBorder { get; set; }
        public bool WordWrap { get; set; }
        public HorizontalAlignment ParagraphAlignment { get; set; }
        public Color SelectionBackColor { get; set; }
        public Color TextColor { get; set; }
        public string StyleSheet { get; set; }

        public bool EnableContextMenu
        {
            get { return IsWebBrowserContextMenuEnabled; }
            set { IsWebBrowserContextMenuEnabled = value; }
        }

        /// <summary>False shows the document read-only.</summary>
        public bool EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                if (!loaded)
                    return;
                // Switching the mode may reload the document: what was edited is kept for that.
                code = base.Document.Body.InnerHtml;
                Document.designMode = editMode ? "On" : "Off";
            }
        }

        /// <summary>Replaces the edited HTML, the document's body.</summary>
        public void SetCode(string html)
        {
            code = html;
            if (loaded)
                base.Document.Body.InnerHtml = html;
        }

        public bool Cut()
        {
            return Exec("Cut");
        }

        public bool Copy()
        {
            return Exec("Copy");
        }

        public bool Paste()
        {
            return Exec("Paste");
        }

        public bool Undo()
        {
            return Exec("Undo");
        }

        public bool Redo()
        {
            return Exec("Redo");
        }

        private bool Exec(string command)
        {
            return loaded && Document.execCommand(command, false, null);
        }

        /// <summary>Called by the ChangeMonitor on each change of the markup.</summary>
        internal void DoAutoCheck()
        {
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
            OnUpdateUI();
        }

        /// <summary>A click into the document makes this control the active one of its form.</summary>
        internal void OnPreviewMouseDown(MouseEventArgs e)
        {
            if (!Focused)
                Focus();
        }

        internal void EnsureCursorPosition()
        {
            OnUpdateUI();
        }

        /// <summary>Takes the keyboard and mouse messages that the EditorMessageHook hands on.</summary>
        internal new void WndProc(ref Message m)
        {
            if (m.Msg == WM_KEYUP || m.Msg == WM_LBUTTONUP || m.Msg == WM_RBUTTONUP)
                OnUpdateUI();
        }

        private void OnUpdateUI()
        {
            if (UpdateUI != null)
                UpdateUI(this, new HtmlUpdateUIEventArgs());
        }

        private void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // The editor's own blank document is not asked for.
            if (BeforeNavigate == null || e.Url.ToString() == "about:blank")
                return;
            BeforeNavigateEventArgs args = new BeforeNavigateEventArgs();
            BeforeNavigate(this, args);
            e.Cancel = args.Cancel;
        }

        private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            loaded = true;
            string mode = editMode ? "On" : "Off";
            if (Document.designMode != mode)
                Document.designMode = mode;
            Font font = BodyStyle.FontFromParent && Parent != null ? Parent.Font : BodyStyle.Font ?? Control.DefaultFont;
            base.Document.Body.Style = string.Format(CultureInfo.InvariantCulture, "background-color:{0};color:{1};font-family:'{2}';font-size:{3}pt;text-align:{4};{5}",
                ColorTranslator.ToHtml(BodyStyle.BackColor), ColorTranslator.ToHtml(BodyStyle.ForeColor), font.Name, font.SizeInPoints,
                ParagraphAlignment.ToString().ToLowerInvariant(), WordWrap ? string.Empty : "white-space:nowrap");
            base.Document.Body.InnerHtml = code;
            uint cookie;
            ((IMarkupContainer2)Document).RegisterForDirtyRange(monitor, out cookie);
            IntPtr window;
            ((IOleWindow)Document).GetWindow(out window);
            if (hook.Handle != window)
            {
                hook.ReleaseHandle();
                hook.AssignHandle(window);
            }
        }
    }
}
