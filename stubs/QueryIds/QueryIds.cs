// Stand-in for the hidden-string accessor QueryIds that 020 branolix.Settings' SettingsGui calls
// (in the global namespace, which its callers resolve). It does not decode: for id n it returns
// the token "s" + n (DECISIONS.md section 3), so the same id always gives the same token.
public static class QueryIds
{
    public static string GetString(int n)
    {
        return "s" + n;
    }
}
