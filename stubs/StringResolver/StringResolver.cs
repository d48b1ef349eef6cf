// Stand-in for the hidden-string resolver Assemblies.StringResolver that 016 branolix.m.UI calls
// (UISearcher, MenuItem). It does not decode: for id n it returns the token "s" + n
// (DECISIONS.md section 3), so the same id always gives the same token.
namespace Assemblies
{
    public static class StringResolver
    {
        public static string Get(int n)
        {
            return "s" + n;
        }
    }
}
