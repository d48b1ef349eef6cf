using System.Resources;

namespace branolix.FrontFace.Default.Properties
{
    /// <summary>
    /// The assembly's texts (Resources.restext).
    /// </summary>
    internal static class Resources
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("branolix.FrontFace.Default.Properties.Resources", typeof(Resources).Assembly);

        internal static string NotSupportedFeatureText
        {
            get { return ResourceManager.GetString("NotSupportedFeatureText"); }
        }
    }
}

namespace branolix.FrontFace.Default
{
    /// <summary>
    /// Texts of the app control parts (ACM).
    /// </summary>
    internal static class Localization
    {
        internal static string ACMLoadError
        {
            get { return Properties.Resources.ResourceManager.GetString("ACMLoadError"); }
        }
    }
}
