// Stand-in for the hidden-string accessor StringLookup that 006 branolix.FeedReader calls (in the
// global namespace, which its callers resolve; a stand-in namespace "App" would hide the SDK's App
// class from every project that references stubs). It does not decode: for id n it returns the
// token "s" + n (DECISIONS.md section 3), so the same id always gives the same token.
public static class StringLookup
{
    public static string Get(int n)
    {
        return "s" + n;
    }
}
