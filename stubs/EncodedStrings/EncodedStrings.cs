// Stand-in for the hidden-string table that branolix.Common.Gui reads as Singletons.EncodedStrings
// (DECISIONS section 3). It decodes nothing: for id n it returns the token "s" + n, the same
// token on every call.
namespace Singletons
{
    public static class EncodedStrings
    {
        public static string Get(int id)
        {
            return "s" + id;
        }
    }
}
