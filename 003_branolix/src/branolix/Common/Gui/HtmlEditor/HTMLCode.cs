using System;
using System.Text.RegularExpressions;

namespace branolix.Common.Gui.HtmlEditor
{
    /// <summary>
    /// Cleans the HTML that the editor's document gives out.
    /// </summary>
    public static class HTMLCode
    {
        private static readonly string[] EmptyElements = { "area", "base", "br", "col", "hr", "img", "input", "link", "meta", "param" };
        private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z][a-zA-Z0-9]*)((?:[^>""']|""[^""]*""|'[^']*')*?)\s*/?>");
        private static readonly Regex UnquotedValue = new Regex(@"(\s[\w-]+)=([^\s""'>]+)");

        /// <summary>
        /// Packs the HTML: each run of white space becomes one space and the ends are trimmed. As
        /// XHTML, tag names are lower-cased, attribute values quoted and empty elements closed.
        /// </summary>
        public static string Pack(string html, bool xhtml)
        {
            html = Regex.Replace(html ?? string.Empty, @"\s+", " ").Trim();
            if (!xhtml)
                return html;
            return Tag.Replace(html, delegate(Match m)
            {
                string name = m.Groups[2].Value.ToLowerInvariant();
                bool empty = m.Groups[1].Value == string.Empty && Array.IndexOf(EmptyElements, name) >= 0;
                return "<" + m.Groups[1].Value + name + UnquotedValue.Replace(m.Groups[3].Value, "$1=\"$2\"") + (empty ? " />" : ">");
            });
        }
    }
}
