using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace branolix.WebBrowser
{
    /// <summary>
    /// A page kept under a name; the bookmarks live in the browser's persistence file.
    /// </summary>
    public class Bookmark
    {
        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// The bookmarks kept in the file; none before the first is kept.
        /// </summary>
        public static List<Bookmark> Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new List<Bookmark>();
            }

            using (var stream = File.OpenRead(fileName))
            {
                return (List<Bookmark>)new XmlSerializer(typeof(List<Bookmark>)).Deserialize(stream);
            }
        }

        public static void Save(string fileName, List<Bookmark> bookmarks)
        {
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(List<Bookmark>)).Serialize(stream, bookmarks);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
