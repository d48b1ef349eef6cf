using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace branolix.m.Sdk
{
    /// <summary>
    /// Helpers the SDK's own classes use on strings, XML and images.
    /// </summary>
    internal static class SdkExtensions
    {
        internal static bool IsNullOrEmpty(this string text, bool trim = false)
        {
            return trim ? string.IsNullOrWhiteSpace(text) : string.IsNullOrEmpty(text);
        }

        internal static string ToOneString(this string[] parts)
        {
            return string.Concat(parts);
        }

        /// <summary>
        /// Reads XML content (text and elements, as a settings file holds a value) as T: text is
        /// unescaped and elements are kept as markup; other types are converted from that string.
        /// </summary>
        internal static T Deserialize<T>(this string xml)
        {
            string text = string.Concat(XElement.Parse("<v>" + xml + "</v>").Nodes().Select(n => n is XText ? ((XText)n).Value : n.ToString()));
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The localized text for key in a Localization element, or the key itself.
        /// </summary>
        internal static string Value(this XElement localization, string key)
        {
            return Settings.GetLocalizedString(localization, key);
        }

        internal static ImageSource ToImageSource(this Bitmap bitmap, int size)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.DecodePixelWidth = size;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The file (created empty when missing) of that name in the folder.
        /// </summary>
        internal static string GetAndCreateIf(this string directory, string fileName)
        {
            string path = Path.Combine(directory, fileName);
            if (!File.Exists(path))
                File.WriteAllText(path, string.Empty);
            return string.Intern(path);
        }
    }

    /// <summary>
    /// Resolves the paths of a process to start.
    /// </summary>
    internal static class Application
    {
        internal static string GetPathFromFilename(string file)
        {
            return Environment.ExpandEnvironmentVariables(file);
        }

        internal static string GetSpecialFolder(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        internal static string GetDirectoryFromFilename(string file)
        {
            return Path.GetDirectoryName(file);
        }
    }

    /// <summary>
    /// What the SDK knows about the app it runs: its name is the name of its assembly, which the
    /// app loader requires to equal the app's namespace.
    /// </summary>
    internal static class ApiInformation
    {
        internal static string GetApplicationName(App app)
        {
            return app.GetType().Assembly.GetName().Name;
        }
    }

    /// <summary>
    /// The per-user data folders of the products.
    /// </summary>
    internal class PathManager
    {
        internal static readonly PathManager Instance = new PathManager();

        internal string GetProductDataPath(string product)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product);
        }

        /// <summary>
        /// The folder, created when missing.
        /// </summary>
        internal static string GetAndCreateIf(string directory)
        {
            Directory.CreateDirectory(directory);
            return string.Intern(directory);
        }
    }

    internal static class Converter
    {
        /// <summary>
        /// The text content of the file.
        /// </summary>
        internal static string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }
    }

    /// <summary>
    /// The settings store as one object, with the language its texts are shown in.
    /// </summary>
    public class SettingManager
    {
        private static readonly SettingManager current = new SettingManager();

        public static SettingManager Current
        {
            get { return current; }
        }

        public ApplicationsList Applications
        {
            get { return Settings.Applications; }
        }
    }
}
