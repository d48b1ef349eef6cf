/*
 * Keeps user settings in a string-to-string dictionary and moves that dictionary to and from an
 * XML file. The typed Read helpers parse the stored text and fall back to a default when the key
 * is absent or the text fails to convert. The Write helpers store the value's ToString form,
 * adding or replacing the key. Save and Load copy each pair through a list of Entry objects,
 * because XmlSerializer handles List<Entry> but not a dictionary. Colors are stored as one
 * unsigned integer packing alpha, red, green and blue, and HttpResource separately holds a
 * downloaded resource's details.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.IO;
using System.Text;
using System.Windows.Threading;
using System.Windows.Input;

namespace branolix.m.Common
{
    #region UserSettings

    /// <summary>
    /// Holds no state of its own: every method acts on the dictionary the caller passes in and
    /// owns, and a null key makes ContainsKey throw before any fallback applies.
    /// </summary>
    public static class UserSettings
    {
        /// <summary>
        /// Returns the stored text unparsed, so an empty stored string comes back as is; only a
        /// missing key yields defaultValue.
        /// </summary>
        public static string ReadString(Dictionary<string, string> settings, string key, string defaultValue)
        {
            if (settings.ContainsKey(key))
            {
                return settings[key];
            }
            else
            {
                return defaultValue;
            }
        }

        public static string ReadString(Dictionary<string, string> settings, string key)
        {
            return ReadString(settings, key, string.Empty);
        }

        /// <summary>
        /// Text that is not a number, such as "abc", or that overflows Int32, such as
        /// "99999999999", throws inside Convert.ToInt32 and is caught, so the caller gets
        /// defaultValue instead of an exception.
        /// </summary>
        public static int ReadInteger(Dictionary<string, string> settings, string key, int defaultValue)
        {
            if (settings.ContainsKey(key))
            {
                int val;
                try
                {
                    val = Convert.ToInt32(settings[key]);
                }
                catch
                {
                    val = defaultValue;
                }
                return val;
            }
            else
            {
                return defaultValue;
            }
        }

        public static int ReadInteger(Dictionary<string, string> settings, string key)
        {
            return ReadInteger(settings, key, 0);
        }

        public static double ReadDouble(Dictionary<string, string> settings, string key, double defaultValue)
        {
            if (settings.ContainsKey(key))
            {
                double val;
                try
                {
                    val = Convert.ToDouble(settings[key]);
                }
                catch
                {
                    val = defaultValue;
                }
                return val;
            }
            else
            {
                return defaultValue;
            }
        }

        public static double ReadDouble(Dictionary<string, string> settings, string key)
        {
            return ReadDouble(settings, key, 0.0);
        }

        /// <summary>
        /// Convert.ToBoolean accepts "True" or "False" in any case, matching what WriteBoolean
        /// stores; text such as "1" or "yes" throws and returns defaultValue.
        /// </summary>
        public static bool ReadBoolean(Dictionary<string, string> settings, string key, bool defaultValue)
        {
            if (settings.ContainsKey(key))
            {
                bool val;
                try
                {
                    val = Convert.ToBoolean(settings[key]);
                }
                catch
                {
                    val = defaultValue;
                }
                return val;
            }
            else
            {
                return defaultValue;
            }
        }

        public static bool ReadBoolean(Dictionary<string, string> settings, string key)
        {
            return ReadBoolean(settings, key, false);
        }

        /// <summary>
        /// Expects the decimal text WriteColor produces; negative or non-numeric text throws in
        /// ToUInt32 and returns defaultValue.
        /// </summary>
        public static Color ReadColor(Dictionary<string, string> settings, string key, Color defaultValue)
        {
            if (settings.ContainsKey(key))
            {
                Color val;
                try
                {
                    val = Color(Convert.ToUInt32(settings[key]));
                }
                catch
                {
                    val = defaultValue;
                }
                return val;
            }
            else
            {
                return defaultValue;
            }
        }

        public static void WriteString(Dictionary<string, string> settings, string key, string value)
        {
            if (settings.ContainsKey(key))
            {
                settings[key] = value;
            }
            else
            {
                settings.Add(key, value);
            }
        }

        /// <summary>
        /// Stores the current-culture ToString text, which ReadInteger parses back.
        /// </summary>
        public static void WriteInteger(Dictionary<string, string> settings, string key, int value)
        {
            if (settings.ContainsKey(key))
            {
                settings[key] = value.ToString();
            }
            else
            {
                settings.Add(key, value.ToString());
            }
        }

        public static void WriteDouble(Dictionary<string, string> settings, string key, double value)
        {
            if (settings.ContainsKey(key))
            {
                settings[key] = value.ToString();
            }
            else
            {
                settings.Add(key, value.ToString());
            }
        }

        public static void WriteBoolean(Dictionary<string, string> settings, string key, bool value)
        {
            if (settings.ContainsKey(key))
            {
                settings[key] = value.ToString();
            }
            else
            {
                settings.Add(key, value.ToString());
            }
        }

        /// <summary>
        /// Stores the packed ARGB as decimal text; for example, opaque red (A=255, R=255, G=0, B=0)
        /// packs to 0xFFFF0000 and is written as 4294901760.
        /// </summary>
        public static void WriteColor(Dictionary<string, string> settings, string key, Color value)
        {
            if (settings.ContainsKey(key))
            {
                settings[key] = ColorToUInt(value).ToString();
            }
            else
            {
                settings.Add(key, ColorToUInt(value).ToString());
            }
        }

        /// <summary>
        /// A key that is not present is simply ignored.
        /// </summary>
        public static void RemoveKey(Dictionary<string, string> settings, string key)
        {
            if (settings.ContainsKey(key))
            {
                bool result = settings.Remove(key);
            }
        }

        /// <summary>
        /// Creates the missing directory first so WriteAllText does not fail on it; a bare file
        /// name has an empty directory name and is written relative to the current directory.
        /// </summary>
        public static void Save(Dictionary<string, string> settings, string filename)
        {
            string dirname = System.IO.Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(dirname))
            {
                DirectoryInfo dir = new DirectoryInfo(dirname);
                if (!dir.Exists)
                {
                    dir.Create();
                }
            }
            // The whole XML is built in memory and then written at once, replacing any existing
            // file.
            StringBuilder builder = new StringBuilder();
            TextWriter textWriter = new StringWriter(builder);
            Serialize(textWriter, settings);
            textWriter.Close();
            System.IO.File.WriteAllText(filename, builder.ToString());
        }

        /// <summary>
        /// A file that does not exist gives an empty dictionary rather than an error; XML that does
        /// not match List&lt;Entry&gt; throws out of Deserialize to the caller.
        /// </summary>
        public static Dictionary<string, string> Load(string filename)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (System.IO.File.Exists(filename))
            {
                TextReader textReader = new StreamReader(System.IO.File.OpenRead(filename));
                Deserialize(textReader, result);
                textReader.Close();
            }
            return result;
        }

        /// <summary>
        /// Each shift brings one byte to the bottom and the byte cast keeps only those 8 bits; for
        /// example, 0x80112233 gives A=128, R=17, G=34 and B=51.
        /// </summary>
        private static Color Color(uint c)
        {
            byte a = (byte)(c >> 24);
            byte r = (byte)(c >> 16);
            byte g = (byte)(c >> 8);
            byte b = (byte)c;
            return System.Windows.Media.Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// The inverse of Color; A is shifted into the top byte as an int, so A of 128 or more sets
        /// the sign bit, and the cast to uint keeps the same bit pattern.
        /// </summary>
        private static uint ColorToUInt(Color c)
        {
            return (uint)(c.A << 24 | c.R << 16 | c.G << 8 | c.B);
        }

        /// <summary>
        /// Keys and values are stored as object, so XmlSerializer writes their runtime type, which
        /// here is always string.
        /// </summary>
        private static void Serialize(TextWriter textWriter, IDictionary settings)
        {
            List<Entry> list = new List<Entry>(settings.Count);
            foreach (object key in settings.Keys)
            {
                list.Add(new Entry(key, settings[key]));
            }
            XmlSerializer xs = new XmlSerializer(typeof(List<Entry>));
            xs.Serialize(textWriter, list);
        }

        /// <summary>
        /// Clears first so the result holds only the file's entries; a key repeated in the file
        /// makes Add throw.
        /// </summary>
        private static void Deserialize(TextReader textReader, IDictionary settings)
        {
            settings.Clear();
            XmlSerializer xs = new XmlSerializer(typeof(List<Entry>));
            List<Entry> list = (List<Entry>)xs.Deserialize(textReader);
            foreach (Entry entry in list)
            {
                settings.Add(entry.Key, entry.Value);
            }
        }
    }

    /// <summary>
    /// A public parameterless constructor and public fields let XmlSerializer create and fill
    /// instances while reading.
    /// </summary>
    public class Entry
    {
        public object Key;
        public object Value;

        public Entry()
        {
        }

        public Entry(object key, object value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
    #endregion

    /// <summary>
    /// Represents content downloaded from a resource
    /// </summary>
    public class HttpResource
    {
        /// <summary>
        /// The fields are readonly and set only by the constructor, so an instance never changes
        /// after creation; Content and BinaryContent are both kept without any check of which one
        /// is filled or whether Size matches.
        /// </summary>
        public readonly Uri Uri;
        public readonly DateTime LastMofified;
        public readonly long Size;
        public readonly string Content;
        public readonly byte[] BinaryContent;

        public HttpResource(Uri uri, DateTime lastModified, long size, string content, byte[] binaryContent)
        {
            Uri = uri;
            LastMofified = lastModified;
            Size = size;
            Content = content;
            BinaryContent = binaryContent;
        }
    }
}
