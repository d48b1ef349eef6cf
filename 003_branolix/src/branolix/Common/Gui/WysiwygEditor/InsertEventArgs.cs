using System;

namespace branolix.Common.Gui.WysiwygEditor
{
    public delegate void InsertHyperlinkEventHandler(object sender, InsertHyperlinkEventArgs e);

    /// <summary>
    /// The image to insert, which the host fills in; Cancel skips the insert. Empty texts leave
    /// their attribute out.
    /// </summary>
    public class InsertImageEventArgs : EventArgs
    {
        public InsertImageEventArgs(string url)
        {
            Url = url;
            AlterText = BorderNumber = string.Empty;
        }

        public string Url { get; set; }
        public string AlterText { get; set; }
        public string BorderNumber { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The link to insert, which the host fills in (an existing link under the caret comes filled
    /// in); Cancel skips the insert. Empty texts leave their attribute out.
    /// </summary>
    public class InsertHyperlinkEventArgs : EventArgs
    {
        public InsertHyperlinkEventArgs(string hyperlink)
        {
            Hyperlink = hyperlink;
            Target = Title = string.Empty;
        }

        public string Hyperlink { get; set; }
        public string Target { get; set; }
        public string Title { get; set; }
        public bool Cancel { get; set; }
    }
}
