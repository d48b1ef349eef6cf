/*
 * Names the three menu sources, numbered 0 to 2.
 */
namespace branolix.Dev.AppStarter
{
    public enum MenuType
    {
        StartMenu = 0,
        Desktop = 1,
        Documents = 2
    }
}
