using System;

namespace branolix.m.UI
{
    /// <summary>
    /// Product and licence data of a user interface (UserInterface.ApplicationInfo). The interface
    /// fills it in ApplyLicenseInfo; the shell passes it to the licence manager and writes back the
    /// licence level it grants.
    /// </summary>
    public class ApplicationInfo
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string Description { get; set; }
        public int ProductLevel { get; set; }
        public bool IsUserInterface { get; set; }
        public Version Version { get; set; }
        public DateTime ReleaseDate { get; set; }
        public DateTime CopyrightDate { get; set; }
        public string ProductKey { get; set; }
        public string SerialNumberFileName { get; set; }
        public string LicenseConfigurationPath { get; set; }
        public string PurchaseUrl { get; set; }
        public bool TrialAvailable { get; set; }
        public int TrialDays { get; set; }
        public string TrialExpiringMessage { get; set; }
        public string TrialExpiredMessage { get; set; }
        public bool AllowExternalLicenseActivation { get; set; }
        public int LicenseLevel { get; set; }
    }
}
