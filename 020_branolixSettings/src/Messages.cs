/*
 * Serves the selectApp text from the assembly's embedded Messages resources, through one
 * ResourceManager created once and looked up for the current UI culture.
 */
using System.Resources;

namespace branolix.Settings
{
    /// <summary>
    /// The texts of Messages.resx.
    /// </summary>
    internal static class Messages
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("branolix.Settings.Messages", typeof(Messages).Assembly);

        internal static string selectApp
        {
            get { return resourceManager.GetString("selectApp"); }
        }
    }
}
