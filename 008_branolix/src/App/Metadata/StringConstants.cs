/*
 * Holds fourteen strings, each fetched once from ResourceLocator.GetString with an integer key
 * when the class's static fields are first initialized.
 */
namespace App.Metadata
{
    internal class StringConstants
    {
        /// <summary>
        /// The empty instance constructor is not needed to reach the values, since every field is
        /// static.
        /// </summary>
        public StringConstants()
        {
        }

        /// <summary>
        /// Initializers run in declaration order before first use, so a lookup that throws surfaces
        /// as a TypeInitializationException.
        /// </summary>
        internal static string Text01 = ResourceLocator.GetString(1589);
        internal static string Text02 = ResourceLocator.GetString(1721);
        internal static string Text03 = ResourceLocator.GetString(1790);
        internal static string Text04 = ResourceLocator.GetString(2072);
        internal static string Text05 = ResourceLocator.GetString(2103);
        internal static string Text06 = ResourceLocator.GetString(2162);
        internal static string Text07 = ResourceLocator.GetString(2233);
        internal static string Text08 = ResourceLocator.GetString(854);
        internal static string Text09 = ResourceLocator.GetString(2246);
        internal static string Text10 = ResourceLocator.GetString(2257);
        internal static string Text11 = ResourceLocator.GetString(2320);
        internal static string Text12 = ResourceLocator.GetString(2393);
        internal static string Text13 = ResourceLocator.GetString(2402);
        internal static string Text14 = ResourceLocator.GetString(2463);
    }
}
