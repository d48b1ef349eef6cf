// Stand-in for the hidden-string accessor StringDecoder that 002's FrontFaceApp calls (in the
// namespace its callers resolve). It does not decode: for id n it returns the token "s" + n
// (DECISIONS.md section 3), so the same id always gives the same token. It is compiled into 002
// itself (stubs.csproj leaves it out): a namespace App.* in stubs, which every project sees through
// 012, would make the name App mean that namespace instead of branolix.m.Sdk.App.
namespace App.Resources
{
    internal static class StringDecoder
    {
        public static string Decode(int n)
        {
            return "s" + n;
        }
    }
}
