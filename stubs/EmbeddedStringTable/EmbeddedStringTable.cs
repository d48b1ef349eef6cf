// Stand-in for the hidden-string table that the licence manager and the activation wizard (009)
// read as Activation.EmbeddedStringTable (DECISIONS section 3). It decodes nothing: for id n it
// returns the token "s" + n, the same token on every call.
namespace Activation
{
    public static class EmbeddedStringTable
    {
        public static string ReadPrefixedString(int id)
        {
            return "s" + id;
        }
    }
}
