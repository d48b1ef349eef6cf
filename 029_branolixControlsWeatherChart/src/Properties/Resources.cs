/*
 * Serves the strError text from the embedded resources named by the ResourceManager's base name;
 * each read looks it up for the current UI culture.
 */
using System.Resources;

namespace branolix.Controls.WeatherChart.Properties
{
    /// <summary>
    /// The texts of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("branolix.Controls.WeatherChart.Properties.Resources", typeof(Resources).Assembly);

        internal static string strError
        {
            get { return resourceManager.GetString("strError"); }
        }
    }
}
