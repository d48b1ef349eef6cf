/*
 * Holds fourteen static text entries, each fetched from StringLookup.Get by a numeric key when the
 * class is first used.
 */
namespace App.Feeds
{
    /// <summary>
    /// The fields are static but not readonly, so any code in the assembly can replace an entry
    /// after it is initialised.
    /// </summary>
    internal class StringConstants
    {
        internal static string TextEntry01 = StringLookup.Get(2323);
        internal static string TextEntry02 = StringLookup.Get(2455);
        internal static string TextEntry03 = StringLookup.Get(2524);
        internal static string TextEntry04 = StringLookup.Get(2806);
        internal static string TextEntry05 = StringLookup.Get(2837);
        internal static string TextEntry06 = StringLookup.Get(2896);
        internal static string TextEntry07 = StringLookup.Get(2967);
        internal static string TextEntry08 = StringLookup.Get(1588);
        internal static string TextEntry09 = StringLookup.Get(2980);
        internal static string TextEntry10 = StringLookup.Get(2991);
        internal static string TextEntry11 = StringLookup.Get(3054);
        internal static string TextEntry12 = StringLookup.Get(3127);
        internal static string TextEntry13 = StringLookup.Get(3136);
        internal static string TextEntry14 = StringLookup.Get(3197);
    }
}
