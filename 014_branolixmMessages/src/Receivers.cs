/*
 * Groups receiver identifiers as string constants, which compile into callers, so changes need
 * caller rebuilds.
 */
namespace branolix.m.Messages
{
    public static class Receivers
    {
        public const string FrontFace = "branolix.FrontFace.Core";

        public const string InternetBrowser = "branolix.WebBrowser";

        public const string AppStarter = "branolix.Dev.App.AppStarter";
    }
}
