// Stand-in for the hidden-string accessor StringDecoder that 018 branolix.Market calls (namespace
// Support, which its callers import). It does not decode: for id n it returns the token "s" + n
// (DECISIONS.md section 3), so the same id always gives the same token.
namespace Support
{
    public static class StringDecoder
    {
        public static string Decode(int n)
        {
            return "s" + n;
        }
    }
}
