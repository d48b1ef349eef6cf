// Stand-in for the hidden-string accessor StringLookup that 024 branolix.Widget.Weather calls
// (namespace Events, which its callers import). It does not decode: for id n it returns the token
// "s" + n (DECISIONS.md section 3), so the same id always gives the same token.
namespace Events
{
    public static class StringLookup
    {
        public static string Get(int n)
        {
            return "s" + n;
        }
    }
}
