/*
 * Decides at start-up whether the application runs licensed, in trial, or not at all. It reads a
 * signed XML licence file and an encrypted per-user usage record kept in isolated storage.
 * StartSession is the entry point, and it refuses to run until ApplicationId, ProductName and
 * SetProductVersion are set. It loads the usage record, validates the licence or co-licence
 * against an id derived from the current user's SID, checks the clock and the update entitlement,
 * and then either counts a trial day and shows the activation wizard or accepts the licence.
 * Storage file names are MD5 hashes of the application id and version, and all state sits in the
 * one static instance, optionally re-checked by a WinForms timer. Wizard outcomes and fatal errors
 * reach the host through the ApplicationRestartRequested event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using branolix.Common.Gui;
using Activation;
using branolix.LicenseManager.ActivateProductOverTheWeb;

namespace branolix.LicenseManager
{
    /// <summary>
    /// Singleton
    /// </summary>
    [IsolatedStorageFilePermissionAttribute(SecurityAction.Demand)]
    public sealed class LicenseManager
    {
        /// <summary>
        /// Defines general failure.
        /// </summary>
        public const int MWSRV_FAILURE = 1;

        /// <summary>
        /// Server result codes grouped with MWSRV_FAILURE. Because they are const, their values are
        /// copied into any assembly that reads them at compile time, so changing one means
        /// rebuilding those assemblies too.
        /// </summary>
        public const int MWSRV_NEGATIVE = 2;

        public const int MWSRV_PROCESSING_ERROR = 1000;

        public const int MWSRV_MAINTENANCE = 3;

        public const int MWSRV_PARAMS_INVALID = 7;

        public const int MWSRV_LICENSE_KEY_DEACITAVTED=21;

        public const int MWSRV_ACTIVATION_LIMIT_EXCEEDED = 22;

        public const int MWSRV_INVALID_VERSION = 23;

        public const int MWSRV_LICENSE_KEY_NOT_REGISTERED = 24;

        public const int MWSRV_LICENSE_KEY_INVALID = 25;

        public const int MWSRV_ACTIVATION_NUMBER_DOES_NOT_MATCH = 26;

        public const int MWSRV_MINIMUM_NUMBER_OF_ACTIVATIONS_REACHED = 27;

        public const int MWSRV_DEACTIVATION_SUCCESSFUL = 28;


        #region private members
        /// <summary>
        /// The single instance, built on first use of the class. The private constructor prevents
        /// any other instance, so every caller shares the fields that StartSession fills.
        /// </summary>
        private static readonly LicenseManager license = new LicenseManager();

        private int billboardWaitTime = 0;
        private Image billboardImage = null;
        private Image productImage = null;
        private IWin32Window ownerWindow = null;
        private bool keepLicenseUpdated = false;
        /// <summary>
        /// Configuration that a valid co-licence is mapped to. ParseColicenseFile copies it into
        /// configuration when the co-licence's own configuration is in
        /// coLicenseAcceptedConfigurations.
        /// </summary>
        private byte coLicenseTargetConfiguration = 0;
        /// <summary>
        /// Starts Unlicensed. Only the two parse methods set Activated, and StartSession downgrades
        /// it again when the update entitlement has run out.
        /// </summary>
        private LicenseState state = LicenseState.Unlicensed;
        private bool isSubscription = false;
        private byte configuration = 0;
        /// <summary>
        /// Loaded from and saved to the encrypted usage file. While it is true, StartSession skips
        /// licence validation and the wizard opens with activation visible.
        /// </summary>
        private bool isDeactivated = false;
        private bool allowUpdatesExpired;
        private bool isRestarting = false;
        /// <summary>
        /// Set by OnApplicationRestartRequested before the event is raised, which makes IsExpired
        /// true for the rest of the process.
        /// </summary>
        private bool isCanceled = false;
        private System.Windows.Forms.Timer updateTimer = null;
        /// <summary>
        /// Re-entrancy guard shared by ProcessLicenseState and UpdateTimerProc. The wizard is
        /// modal, and timer ticks that arrive while it pumps messages must not start a second
        /// check.
        /// </summary>
        private bool newCheckPending = false;

        /// <summary>
        /// Static so the delegate is created once. The constructor installs it on
        /// ServicePointManager, which applies it to HTTPS requests made anywhere in the process.
        /// </summary>
        private static RemoteCertificateValidationCallback certificateValidationCallback;

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool LookupAccountName([In, MarshalAs(UnmanagedType.LPTStr)] string lpSystemName, [In, MarshalAs(UnmanagedType.LPTStr)] string lpAccountName, IntPtr psid, ref int cbsid, StringBuilder domainName, ref int cbDomainName, out int use);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ConvertSidToStringSid(IntPtr sid, [In, Out, MarshalAs(UnmanagedType.LPTStr)]ref string pStringSid);

        /// <summary>
        /// The public key XML for licence signatures, and the key and IV for the usage file, are
        /// read from the embedded string table when the singleton is constructed.
        /// </summary>
        private string signatureKeyXml = EmbeddedStringTable.ReadPrefixedString(2660);
        private string usageDataKey = EmbeddedStringTable.ReadPrefixedString(3148);
        private string usageDataIv = EmbeddedStringTable.ReadPrefixedString(3165);
        private string appId = "0";
        private string productName = Messages.DefaultProdName;
        private Version productVersion = new Version(0, 0, 0);
        /// <summary>
        /// Trial length in days. Zero or less means no trial, and both TrialAvailable and
        /// RemainingTrialPeriodLength read that from this value.
        /// </summary>
        private int trialPeriodLength = 30;
        /// <summary>
        /// Chooses how the trial is counted. True counts distinct days on which a check ran
        /// (updateCheckLog); false counts calendar days since startDate.
        /// </summary>
        private bool countEffectiveUseDaysOnly = true;
        private string registrationUrl = String.Empty;
        private string purchasingUrl = String.Empty;
        private string supportUrl = String.Empty;
        private string freeUpdatesUntilPeriodRenewalUrl = String.Empty;
        private string serverRootPath = null;

        /// <summary>
        /// Configurations whose update entitlement is not enforced. IsUpdateAllowed passes them
        /// even when the build date or version is past the allowed limit.
        /// </summary>
        private byte[] ignoreAllowUpdatesUntilForConfig = new byte[] { };
        /// <summary>
        /// Compared with allowUpdatesUntil in IsUpdateAllowed. StartSession overwrites it before
        /// that comparison runs.
        /// </summary>
        private DateTime appBuildDate = DateTime.Now;
        private bool promptUserForRestartAfterActivate = true;
        /// <summary>
        /// -1 accepts any configuration. Any other value makes ParseLicenseFile reject a licence
        /// whose configuration differs.
        /// </summary>
        private int expectedConfiguration = -1;

        private string coLicenseAppId = String.Empty;
        private Version coLicenseProductVersion = new Version(0, 0, 0);
        private List<byte> coLicenseAcceptedConfigurations = new List<byte>();

        /// <summary>
        /// Stays MaxValue until a licence supplies a date, so IsExpired's date test is false for
        /// licences without one and for co-licences lacking it.
        /// </summary>
        private DateTime expirationDate = DateTime.MaxValue;
        private DateTime allowUpdatesUntil = DateTime.MaxValue;
        private Version allowUpdatesUntilVersion = new Version(0, 0, 0);
        private string licensee = String.Empty;
        private string licenseKey = String.Empty;
        private string renewalUrl = String.Empty;
        private bool machineBound = true;
        private string features = String.Empty;

        /// <summary>
        /// Trial start for calendar counting. It is replaced from the usage file when one exists;
        /// otherwise it is the time the singleton was built.
        /// </summary>
        private DateTime startDate = DateTime.Now;
        /// <summary>
        /// At most one entry per local day on which an unlicensed start or timer check ran, in
        /// order. Remaining trial days and the clock check are both derived from it.
        /// </summary>
        private List<DateTime> updateCheckLog = new List<DateTime>();
        /// <summary>
        /// Set by the parse methods when they reject a licence and never cleared on success, so it
        /// can still hold the message from an earlier failed attempt.
        /// </summary>
        internal string validationError = String.Empty;
        /// <summary>
        /// Initialised at construction, so the timer's 180-second gate measures from then until the
        /// first check runs.
        /// </summary>
        private DateTime lastUpdateCheck = DateTime.Now;

        private LicenseManager()
        {
            if (certificateValidationCallback == null)
            {
                certificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }

            // Every construction assigns this global callback, replacing whatever validation
            // callback the host application had set on ServicePointManager.
            ServicePointManager.ServerCertificateValidationCallback = certificateValidationCallback;
        }
        #endregion

        #region public properties
        public static LicenseManager Instance
        {
            get
            {
                return license;
            }
        }

        public string ProductName
		{
            get
			{
                return this.productName;
            }
            set
			{
                // Null restores the default name. StartSession refuses to run while the name
                // equals that default.
                if (value != null)
				{
                    this.productName = value;
                }
				else
				{
                    this.productName = Messages.DefaultProdName;
                }
            }
        }

        public string ApplicationId
		{
            get
			{
                return this.appId;
            }
            // Write-once: a non-null value is taken only while the id is still "0", so later
            // assignments are ignored. Assigning null resets it to "0" and allows one new
            // assignment.
            set
			{
                if (value != null)
				{
                    if (appId == "0")
					{
                        this.appId = value;
                    }
                }
				else
				{
                    this.appId = "0";
                }
            }
        }

        public bool KeepLicenseUpdated
		{
            get
			{
                return this.keepLicenseUpdated;
            }
            set
			{
                // Turning this on starts the timer only while the state is Unlicensed and no timer
                // exists, and the early return keeps that timer running. In every other case, on
                // or off, an existing timer is stopped and dropped.
                this.keepLicenseUpdated = value;

                if (this.keepLicenseUpdated)
				{
                    if (this.State == LicenseState.Unlicensed)
					{
                        if (updateTimer == null)
						{
                            updateTimer = new System.Windows.Forms.Timer();
                            updateTimer.Interval = 1000 * 60 * 30; // update every 30 minutes
                            updateTimer.Tick += new EventHandler(UpdateTimerProc);
                            updateTimer.Start();
                        }

                        return;
                    }
                }

                if(updateTimer != null)
				{
                    updateTimer.Stop();
                    updateTimer = null;
                }
            }
        }

        /// <summary>
        /// Each 30-minute tick runs a check only if at least 180 seconds have passed since the last
        /// one and none is in progress. Once the state is no longer Unlicensed, it turns
        /// KeepLicenseUpdated off, which stops this timer.
        /// </summary>
        private void UpdateTimerProc(object sender, EventArgs e)
		{
            DateTime now = DateTime.Now;
            TimeSpan diff = now.Subtract(lastUpdateCheck);
            if (diff.TotalSeconds >= 180)
            {
                if (!newCheckPending)
				{
                    newCheckPending = true;
                    lastUpdateCheck = DateTime.Now;
                    if (State == LicenseState.Unlicensed)
					{
                        // Passes no form and no reactivation, so an unlicensed state leads to
                        // logging the day and showing the full wizard.
                        ProcessLicenseState(null, false);
                    }
					else
					{
                        KeepLicenseUpdated = false;
                    }
                    newCheckPending = false;
                }
            }
        }

        public bool PromptUserForRestartAfterActivate
		{
            get
			{
                return this.promptUserForRestartAfterActivate;
            }
            set
			{
                this.promptUserForRestartAfterActivate = value;
            }
        }

        public IWin32Window OwnerWindow
		{
            get
			{
                return this.ownerWindow;
            }
            set
			{
                this.ownerWindow = value;
            }
        }

        public Image ProductImage
		{
            get
			{
                return this.productImage;
            }
            set
			{
                if (null != value)
				{
                    Size imageSize = value.Size;

                    // The maximum is 220 by 280 pixels. A larger image throws
                    // WrongImageSizeException, and the previously set image is kept.
                    if (imageSize.Width > 220 || imageSize.Height > 280)
					{
                        throw new WrongImageSizeException(Messages.WrongProductImageSizeException);
                    }

                    productImage = value;
                }
				else
				{
                    productImage = null;
                }
            }
        }

        public int TrialPeriodLength
		{
            get
			{
                return this.trialPeriodLength;
            }
            set
			{
                this.trialPeriodLength = value;
            }
        }

        public int BillboardWaitTime
		{
            get
			{
                return this.billboardWaitTime;
            }
            set
			{
                this.billboardWaitTime = value;
            }
        }

        public Image BillboardImage
		{
            get
			{
                return this.billboardImage;
            }
            set
			{
                if(null != value)
				{
                    Size imageSize = value.Size;

                    // The maximum is 540 by 340 pixels. On a larger image, the exception leaves
                    // the previous billboard in place.
                    if (imageSize.Width > 540 || imageSize.Height > 340)
					{
                        throw new WrongImageSizeException(Messages.WrongBillboardImageSizeException);
                    }

                    billboardImage = value;
                }
				else
				{
                    billboardImage = null;
                }
            }
        }

        public string FreeUpdatesUntilPeriodRenewalUrl
		{
            get
			{
                // The URL getters build their result on every read through
                // Common.FormUrlWithLanguageParam with language "DE" and serverRootPath. The
                // setters keep the raw value, turning null into an empty string.
                return Common.FormUrlWithLanguageParam(this.freeUpdatesUntilPeriodRenewalUrl, "DE", serverRootPath);
            }
            set
			{
                if (value == null)
				{
                    freeUpdatesUntilPeriodRenewalUrl = String.Empty;
                }
				else
				{
                    this.freeUpdatesUntilPeriodRenewalUrl = value;
                }
            }
        }

        public string RegistrationUrl
		{
            get
			{
                return Common.FormUrlWithLanguageParam(this.registrationUrl, "DE", serverRootPath);
            }
            set
			{
                if (value == null)
				{
                    registrationUrl = String.Empty;
                }
				else
				{
                    this.registrationUrl = value;
                }
            }
        }

        public string SupportUrl
		{
            get
			{
                return Common.FormUrlWithLanguageParam(this.supportUrl, "DE", serverRootPath);
            }
            set
			{
                if (value == null)
				{
                    supportUrl = String.Empty;
                }
				else
				{
                    this.supportUrl = value;
                }
            }
        }

        public string PurchasingUrl
		{
            get
			{
                return Common.FormUrlWithLanguageParam(this.purchasingUrl, "DE", serverRootPath);
            }
            set
			{
                if (value == null)
				{
                    purchasingUrl = String.Empty;
                }
				else
				{
                    this.purchasingUrl = value;
                }
            }
        }

        public bool CountEffectiveUseDaysOnly
		{
            get
			{
                return this.countEffectiveUseDaysOnly;
            }
            set
			{
                this.countEffectiveUseDaysOnly = value;
            }
        }

        public byte[] IgnoreAllowUpdatesUntilForConfig
		{
            get
			{
                return this.ignoreAllowUpdatesUntilForConfig;
            }
            set
			{
                // The array reference is stored as given, so later changes the caller makes to it
                // affect IsUpdateAllowed, which reads its Length and therefore needs a non-null
                // array.
                this.ignoreAllowUpdatesUntilForConfig = value;
            }
        }

        public int ExpectedConfiguration
		{
            get
			{
                return this.expectedConfiguration;
            }
            set
			{
                this.expectedConfiguration = value;
            }
        }

        public string ValidationError
		{
            get
			{
                return this.validationError;
            }
        }
        public LicenseState State
		{
            get
			{
                return this.state;
            }
        }

        public byte Configuration
		{
            get
			{
                return this.configuration;
            }
        }

        public string Features
		{
            get
			{
                return this.features;
            }
        }

        public bool IsDeactivated
		{
            get
			{
                return this.isDeactivated;
            }
        }

        public bool IsRestarting
		{
            get
			{
                return this.isRestarting;
            }
        }

        public bool IsCanceled
		{
            get
			{
                return this.isCanceled;
            }
        }

        public bool MachineBound
		{
            get
			{
                return machineBound;
            }
        }

        public string Licensee
		{
            get
			{
                return this.licensee;
            }
        }

        public string LicenseKey
		{
            get
			{
                return this.licenseKey;
            }
            // Settable by the host, but overwritten whenever a parsed licence carries a key
            // element.
            set
			{
                this.licenseKey = value;
            }
        }

        public string RenewalUrl
		{
            get
			{
                // Comes only from a parsed licence, not a setter. StartSession appends the licence
                // key to it when opening the renewal page.
                return Common.FormUrlWithLanguageParam(this.renewalUrl, "DE", serverRootPath);
            }
        }

        public bool IsSubscription
		{
            get
			{
                return this.isSubscription;
            }
        }

        public int RemainingTrialPeriodLength
		{
            get
			{
                if(trialPeriodLength > 0)
				{
                    int remains = 0;

                    if (countEffectiveUseDaysOnly)
					{
                        // The +1 makes the first logged day free. With a 30-day trial, 1 entry
                        // gives 30 and 31 entries give 0.
                        remains = trialPeriodLength + 1 - updateCheckLog.Count;
                    }
					else
					{
                        int trialPLen = this.trialPeriodLength;
                        DateTime now = DateTime.Now;
                        TimeSpan diff = new TimeSpan(now.Ticks-startDate.Ticks);
                        // Only whole days count. A start 10 days and 5 hours ago gives diff.Days
                        // 10, so a 30-day trial leaves 20.
                        remains = trialPLen - diff.Days;
                    }
                    
                    if (remains < 0)
					{
                        return 0;
                    }

                    return remains;
                }

                // With no trial configured this returns int.MaxValue, yet IsExpired still reports
                // expired because TrialAvailable is then false.
                return int.MaxValue;
            }
        }

        public DateTime ExpirationDate
		{
            get
			{
                return this.expirationDate;
            }
        }

        public DateTime AllowUpdatesUntil
		{
            get
			{
                return this.allowUpdatesUntil;
            }
        }

        public Version AllowUpdatesUntilVersion
		{
            get
			{
                return this.allowUpdatesUntilVersion;
            }
        }

        public bool AllowUpdatesExpired
		{
            get
			{
                return this.allowUpdatesExpired;
            }
        }

        public Version ProductVersion 
        {
            get
            {
                return productVersion;
            }
        }

        public void SetProductVersion(int major,int minor,int build)
        {
            // Write-once like ApplicationId: it takes effect only while the version is still
            // 0.0.0, so the first non-zero version set stays for the process.
            if (productVersion.Major == 0 && productVersion.Minor == 0 && productVersion.Build == 0)
            {
                Version ver = new Version(major, minor, build);
                productVersion = ver;
            }      
        }

        public string CoLicenseAppId
		{
            get
			{
                return this.coLicenseAppId;
            }
            set
			{
                this.coLicenseAppId = value;
            }
        }

        public List<byte> CoLicenseAcceptedConfigurations
		{
            get
			{
                // ParseColicenseFile checks the co-licence configuration with Contains on this
                // list. The list is stored by reference.
                return this.coLicenseAcceptedConfigurations;
            }
            set
			{
                this.coLicenseAcceptedConfigurations = value;
            }
        }

        public Version CoLicenseProductVersion 
        {
            get
            {
                return coLicenseProductVersion;
            }
        }

        public void SetCoLicenseProductVersion(int major,int minor,int build)
        {
            // Same write-once rule as SetProductVersion, applied to the co-licensed product's
            // version.
            if (coLicenseProductVersion.Major == 0 && coLicenseProductVersion.Minor == 0 && coLicenseProductVersion.Build == 0)
            {
                Version ver = new Version(major, minor, build);
                coLicenseProductVersion = ver;
            }
        }

        public byte CoLicenseTargetConfiguration
		{
            set
			{
                coLicenseTargetConfiguration = value;
            }
        }

        /// <summary>
        /// False takes the trial away (TrialPeriodLength 0); true leaves its length as set.
        /// </summary>
        public bool TrialAvailable
		{
            get
			{
                return this.trialPeriodLength > 0;
            }
            set
			{
                if (!value)
				{
                    this.trialPeriodLength = 0;
                }
            }
        }

        /// <summary>
        /// The application may not run on: the user cancelled the wizard or a restart is under
        /// way, the licence has expired, or there is neither an activated licence nor a trial
        /// with days left.
        /// </summary>
        public bool IsExpired
		{
            get
			{
                // Example: Activated with an expiration date of yesterday is expired through the
                // date test. Unlicensed with a 30-day trial and 5 days left is not expired.
                // Unlicensed with trialPeriodLength 0 is expired.
                return this.isCanceled || this.state == LicenseState.Expired || this.expirationDate.Date < DateTime.Today
                    || (this.state != LicenseState.Activated && (!this.TrialAvailable || RemainingTrialPeriodLength <= 0));
            }
        }

        // Kept for the application that sets them; the licence checks do not read them.
        public string OwnerWindowTitle { get; set; }
        public string SerialNumberFileName { get; set; }
        public string ConfigurationPath { get; set; }
        public string TrialExpiringMessage { get; set; }
        public string TrialExpiredMessage { get; set; }
        public DateTime CopyrightDate { get; set; }
        public bool TrialMode { get; set; }
        public bool ForceTrialMode { get; set; }

        /// <summary>
        /// A proxy stands between this computer and the activation service.
        /// </summary>
        internal bool UseProxy
		{
            get
			{
                // A ProductActivation is created only to read its Url. IsBypassed being true means
                // requests to it go direct, so the result is false.
                return !WebRequest.DefaultWebProxy.IsBypassed(new Uri(new ProductActivation().Url));
            }
        }

        private string AddonFileSuffix
		{
            get
			{
                // Suffix appended to the major-version activation hash to name the licence file in
                // isolated storage. ValidateLicense and Clr both build the name this way.
                return EmbeddedStringTable.ReadPrefixedString(396);
            }
        }
        #endregion

        #region event handling
        public event ApplicationRestartRequestedHandler ApplicationRestartRequested;

        internal void OnApplicationRestartRequested(ApplicationRestartRequestedEventArgs e)
		{
            // Set before raising, so IsExpired reports true even when no handler is attached or a
            // handler returns without quitting.
            this.isCanceled = true;
            if (ApplicationRestartRequested != null)
            {
                ApplicationRestartRequested(this, e);
            }
        }

        public event ExternalLicenseActivationHandler ExternalLicenseActivation;

        public bool HasExternalActivationHandler()
        {
            return !(ExternalLicenseActivation == null);
        }

        internal void OnExternalLicenseActivation(ExternalLicenseActivationEventArgs e)
        {
            // Raised only when a handler is attached. HasExternalActivationHandler lets callers
            // check that beforehand.
            if (ExternalLicenseActivation != null)
            {
                ExternalLicenseActivation(this, e);
            }
        }
        #endregion

        #region public methods
        internal string GetMachineId()
        {
            // The checksum digit is prefixed to the user id number. Example: id "12" gives
            // checksum 3 and machine id "312". An empty id gives checksum "0", so the machine id
            // is "0".
            string idString = ComputeUserIdNumber();
            string HardwareIdString = HardwareIdGetChecksum(idString) + idString;
            return HardwareIdString;
        }

        static private string GetSID(string user)
        {
            // Two-call pattern: the first call, with empty buffers, only reports the sizes in
            // cbSid and cbDomainName, and the second call fills buffers of those sizes. The
            // unmanaged SID buffer is freed on every path after allocation, including both failure
            // throws.
            IntPtr psidUser = IntPtr.Zero;
            int cbSid = 0;
            StringBuilder sbReferencedDomainName = new StringBuilder();
            int cbDomainName = 0;
            int snu;
            string sidString = string.Empty;

            // first call of the function only returns the needed buffer sizes
            bool completed = LookupAccountName(null,
                     user, psidUser, ref cbSid, sbReferencedDomainName, ref cbDomainName, out snu);


            int error = Marshal.GetLastWin32Error();
            if (error != 122)   // error buffer is too little (expected, gives error code 122)
            {
                throw new MachineIdentificationException(new Win32Exception(error).Message);
            }
            sbReferencedDomainName = new StringBuilder(cbDomainName);
            psidUser = Marshal.AllocHGlobal(cbSid);

            // second call of the function finally receives the requested values
            completed = LookupAccountName(null,
                     user, psidUser, ref cbSid, sbReferencedDomainName, ref cbDomainName, out snu);
            if (!completed)
            {
                error = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(psidUser);
                throw new MachineIdentificationException(new Win32Exception(error).Message);
            }
            // Turns the binary SID into its text form (S-, then dash-separated numbers), whose
            // digits ComputeUserIdNumber folds into a number.
            completed = ConvertSidToStringSid(psidUser, ref sidString);

            if (!completed)
            {
                error = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(psidUser);
                throw new MachineIdentificationException(new Win32Exception(error).Message);
            }
            Marshal.FreeHGlobal(psidUser);
            return sidString;

        }

        static private string GetCurrentUserName()
        {
            string userName = Environment.UserName;
            // An empty user name cannot be looked up. This exception is caught by
            // ComputeUserIdNumber, which then returns an empty id.
            if (userName == string.Empty)
            {
                throw new Exception(EmbeddedStringTable.ReadPrefixedString(183));
            }

            return userName;
        }

        // Forms a numeric id out of the SID of the current user
        static private string ComputeUserIdNumber()
        {
            string sid = string.Empty;
            try
            {
                // Any failure here, including MachineIdentificationException from GetSID, yields
                // an empty id.
                sid = GetSID(GetCurrentUserName());
            }
            catch
            {
                return string.Empty;
            }

            long idNumber;
            int digit;
            int i;
            if (sid != string.Empty)
            {
                idNumber = 3059872658L;
                digit = 0;
                i = 1;
                // The loop starts at index 1, skipping the leading character. '-' is skipped
                // explicitly, and any other non-digit makes int.Parse throw, which the empty catch
                // ignores.
                while (i < sid.Length)
                {
                    try
                    {
                        if (sid[i] != '-')
                        {
                            char ch = sid[i];
                            digit = int.Parse(ch.ToString());
                            // Multiply and modulo bind left to right, so each step adds (digit *
                            // (i + 1 + idNumber / 2)) mod 100000000. Example for "S-1": at i = 2
                            // the digit 1 gives 3 + 1529936329 = 1529936332, which mod 100000000
                            // is 29936332, so idNumber becomes 3089808990. A digit 0 adds nothing.
                            idNumber += digit * (i + 1 + idNumber / 2L) % 100000000L;
                        }
                    }
                    catch
                    {
                    }
                    i++;
                }

                // The value starts positive and each step adds a non-negative amount, so the text
                // holds only digits for the checksum below.
                return idNumber.ToString();
            }

            return string.Empty;
        }

        static private string HardwareIdGetChecksum(string machineID)
        // The method calculates the checksum of the ID
        {
            int sum = 0;
            int tmp = 0;

            // Weights digits by their 1-based position from the left: even positions count three
            // times, odd positions once. Example "12": 2*3 + 1 = 7. An empty string gives sum 0,
            // and any non-digit makes int.Parse throw.
            for (int i = machineID.Length; i >= 1; i--)
            {
                tmp = int.Parse(machineID.Substring(i - 1, 1));

                if (i % 2 == 0)
                {
                    sum += tmp * 3;
                }
                else
                {
                    sum += tmp;
                }
            }

            // The outer modulo maps 10 back to 0, so the result is the single digit that brings
            // the sum up to a multiple of ten. Sum 7 gives 3, and sum 20 gives 0 rather than 10.
            int nextTen = (10 - sum % 10) % 10;
            return nextTen.ToString();
        }

        internal bool TrySaveToStorage(string filename, string content)
        {
            try
            {
                // content doubles as a path: if a file of that name exists, its text is stored;
                // otherwise the string itself is stored. FileMode.Create overwrites an existing
                // entry, and any exception is reported as false.
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForAssembly();
                IsolatedStorageFileStream f = new IsolatedStorageFileStream(filename, FileMode.Create, isf);

                string text = string.Empty;
                StreamReader sr;
                if (File.Exists(content))
                {
                    sr = new StreamReader(content);
                    text = sr.ReadToEnd();
                    sr.Dispose();
                }
                else
                {
                    text = content;
                }

                StreamWriter sw = new StreamWriter(f);
                sw.Write(text);
                sw.Dispose();
                f.Dispose();
                isf.Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }

        private string ReadLicenseFile(string filename)
        {
            try
            {
                IsolatedStorageFile isf;
                // User and assembly scope is the same store that GetUserStoreForAssembly opens
                // elsewhere, so files written by TrySaveToStorage and
                // SaveUsageDataToIsolatedStorageFile are found here.
                isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.User |
                             IsolatedStorageScope.Assembly, null, null);

                string readOfileString = string.Empty;

                if (isf.GetFileNames(filename).Length > 0)
                {
                    IsolatedStorageFileStream fin = new IsolatedStorageFileStream(filename, FileMode.Open, isf);

                    StreamReader sr = new StreamReader(fin);

                    string lineStr;
                    while ((lineStr = sr.ReadLine()) != null)
                    {
                        // Lines are joined without their line breaks, so the returned text differs
                        // from the stored file wherever it had them.
                        readOfileString += lineStr;
                    }

                    sr.Dispose();
                    fin.Dispose();
                    isf.Dispose();

                    return readOfileString;

                }
                isf.Dispose();
                // A missing file and any exception both return an empty string, which
                // ValidateLicense treats as no licence.
                return "";
            }
            catch
            {
                return "";
            }
        }

        private string ReadLicenseFileFromApplicationFolder(string fileName)
        {
            try
            {
                // The path joins the executable's folder, a fixed piece from the string table, and
                // the file name. A missing file or any error gives an empty string.
                string path = Path.GetDirectoryName(Application.ExecutablePath) + EmbeddedStringTable.ReadPrefixedString(280) + fileName;

                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private bool VerifyXmlSignature(XmlDocument license)
        {
            RSACryptoServiceProvider publicKey = new RSACryptoServiceProvider();
            // Only a document signed with the private key that matches signatureKeyXml passes.
            publicKey.FromXmlString(signatureKeyXml);

            SignedXml sig = new SignedXml(license);

            try
            {
                // The first element named by MachineIdentification.XMLSIG is used. When there is
                // none, the indexer yields null, LoadXml throws, and the catch returns false.
                XmlNode node = license.GetElementsByTagName(MachineIdentification.XMLSIG, MachineIdentification.XMLSIG_NS)[0];
                sig.LoadXml((XmlElement)node);
            }
            catch
            {
                return false;
            }

            try
            {
                // CheckSignature checks the referenced content against its digests and the
                // signature value against the key. A mismatch returns false, and a malformed
                // signature throws, which is also mapped to false.
                return sig.CheckSignature(publicKey);
            }
            catch
            {
                return false;
            }
        }

        internal bool ValidateLicense()
        {
            // Reset first, so a failed validation never leaves Activated behind from an earlier
            // call.
            this.state = LicenseState.Unlicensed;

            // Lookup order: a licence beside the executable wins over the isolated-storage file
            // named by the major-version hash. The co-licence is read only when neither source has
            // content.
            string licenseContent = ReadLicenseFileFromApplicationFolder(MachineIdentification.APP_LIC);

            if (licenseContent == string.Empty)
            {
                licenseContent = ReadLicenseFile(GetActivationHash(false) + AddonFileSuffix);
            }

            if (licenseContent != "")
            {
                // Once main licence text exists, its parse result is final. A rejected licence
                // returns false without trying the co-licence.
                return ParseLicenseFile(licenseContent);
            }

            if (coLicenseAppId != string.Empty)
            {
                if (licenseContent == string.Empty)
                {
                    // The co-licence file name comes from GetCoLicenseActivationHash with the same
                    // suffix, so it depends on the co-licensed product's id and major version.
                    licenseContent = ReadLicenseFile(GetCoLicenseActivationHash(false) + AddonFileSuffix);
                }

                if (licenseContent != "")
                {
                    return ParseColicenseFile(licenseContent);
                }

                this.state = LicenseState.Unlicensed;
                return false;
            }

            this.state = LicenseState.Unlicensed;
            return false;
        }

        /// <summary>
        /// returns true if license could be parsed 
        /// </summary>
        /// <param name="lStr"> string with license xml file</param>
        /// <returns> true if  license could be parsed</returns>
        private bool ParseLicenseFile(string lStr)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(lStr);
            }
            catch
            {
                return false;
            }

            // No field is changed before the signature passes, so unsigned or altered content
            // leaves this instance untouched.
            if (!VerifyXmlSignature(xmlDoc))
            {
                return false;
            }

            XmlNode node;
            XmlNode versionNode;
            XmlNamespaceManager nsmanager = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmanager.AddNamespace("Signature", "http://www.w3.org/2000/09/xmldsig#");

            // The signed document must contain the machine element, because it is dereferenced
            // without a null check. Its inner text is the machine id the licence was issued for.
            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(509), nsmanager);
            XmlNode signData = node.Attributes.GetNamedItem(EmbeddedStringTable.ReadPrefixedString(570));

            this.machineBound = true;

            if (signData != null)
            {
                // Either spelling of the lic-wo-hw value switches the machine check off. Any other
                // value, or no attribute, keeps the licence bound to this machine.
                this.machineBound = ((signData.Value != "lic-wo-hw") && (signData.Value != "lic-wo-hw/"));
            }

            if (machineBound)
            {
                // An exact string comparison with GetMachineId, which depends on the current
                // Windows user's SID.
                if (GetMachineId() != node.InnerText)
                {
                    validationError = Messages.MachineIDInvalidMachineData;
                    return false;
                }
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(654), nsmanager);
            versionNode = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(699), nsmanager);
            // Both the application id and the major version must match; minor and build are not
            // compared. So a licence naming major 3 also passes for 3.7.
            if ((this.appId != node.InnerText) || (int.Parse(versionNode.Attributes.GetNamedItem("major").Value) != this.productVersion.Major))
            {
                validationError = Messages.MachineIDInvalidApplicationId;
                return false;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(824), nsmanager);
            if (node != null)
            {
                // All three attributes must exist and parse as integers, otherwise the exception
                // leaves this method.
                int major = int.Parse(node.Attributes.GetNamedItem("major").Value);
                int minor = int.Parse(node.Attributes.GetNamedItem("minor").Value);
                int build = int.Parse(node.Attributes.GetNamedItem("build").Value);
                this.allowUpdatesUntilVersion = new Version(major, minor, build);
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(919), nsmanager);
            try
            {
                DateTime sdate = Common.ParseDateString(node.InnerText);
                DateTime now = DateTime.Now;
                // A licence stamped later than the current UTC time is rejected. A missing or
                // unreadable stamp lands in the catch and is reported as having none.
                if (sdate > now.ToUniversalTime())
                {
                    validationError = Messages.MachineIDinvalidTimeStamp;
                    return false;
                }
            }
            catch
            {
                validationError = Messages.MachineIDNoTimeStamp;
                return false;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1020), nsmanager);
            if (node != null)
            {
                // The elements from here on are optional. A missing one leaves the current value,
                // except allowUpdatesUntil, which falls back to Common.NeverXpiredDateString.
                this.expirationDate = Common.ParseDateString(node.InnerText);
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1069), nsmanager);
            if (node != null)
            {
                this.allowUpdatesUntil = Common.ParseDateString(node.InnerText);
            }
            else
            {
                this.allowUpdatesUntil = Common.ParseDateString(Common.NeverXpiredDateString);
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1151), nsmanager);
            if (node != null)
            {
                this.renewalUrl = node.InnerText;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1206), nsmanager);
            if (node != null)
            {
                string subMark = node.InnerText;
                // Only "1" and "yes" mark a subscription. Other text sets false, and a missing
                // element keeps the previous value.
                this.isSubscription = (subMark == "1") || (subMark == "yes");
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1277), nsmanager);
            if (node != null)
            {
                this.licensee = node.InnerText;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1328), nsmanager);
            if (node != null)
            {
                this.licenseKey = node.InnerText;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1383), nsmanager);
            if (node != null)
            {
                this.features = node.InnerText;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1434), nsmanager);
            if (node != null)
            {
                // byte.Parse accepts 0 to 255. Any other text throws out of this method.
                this.configuration = byte.Parse(node.InnerText);
            }

            // Example: ExpectedConfiguration 2 with a licence configuration of 3 is rejected. With
            // ExpectedConfiguration -1, any configuration passes.
            if ((this.expectedConfiguration != -1) && (this.expectedConfiguration != configuration))
            {
                this.validationError = Messages.LicenseWrongConfigError;
                return false;
            }

            // Fields assigned above stay set even when a later check returned false. Only this
            // line marks the licence Activated.
            state = LicenseState.Activated;
            
            return true;
        }

        /// <summary>
        /// returns true if license could be parsed 
        /// </summary>
        /// <param name="lStr"> string with license xml file</param>
        /// <returns> true if  license could be parsed</returns>
        private bool ParseColicenseFile(string lStr)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(lStr);
            }
            catch
            {
                return false;
            }

            if (!VerifyXmlSignature(xmlDoc))
            {
                return false;
            }

            XmlNode node;
            XmlNode versionNode;
            XmlNamespaceManager nsmanager = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmanager.AddNamespace("Signature", "http://www.w3.org/2000/09/xmldsig#");

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(509), nsmanager);
            XmlNode signData = node.Attributes.GetNamedItem(EmbeddedStringTable.ReadPrefixedString(570));

            this.machineBound = true;

            if (signData != null)
            {
                this.machineBound = ((signData.Value != "lic-wo-hw") && (signData.Value != "lic-wo-hw/"));
            }

            if (machineBound)
            {
                if (GetMachineId() != node.InnerText)
                {
                    validationError = Messages.MachineIDInvalidMachineData;
                    return false;
                }
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(654), nsmanager);
            versionNode = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(699), nsmanager);
            // Checked against the co-licence id and major version, not this application's own.
            if ((this.coLicenseAppId != node.InnerText) || (int.Parse(versionNode.Attributes.GetNamedItem("major").Value) != this.coLicenseProductVersion.Major))
            {
                validationError = Messages.MachineIDInvalidApplicationId;
                return false;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1434), nsmanager);
            byte config = 0;
            // A co-licence without a configuration element counts as configuration 0, which must
            // then be in the accepted list.
            if (node != null)
			{
				config = byte.Parse(node.InnerText);
			}

			if (coLicenseAcceptedConfigurations.Contains(config))
			{
				// The co-licence's configuration is not copied; this application takes the target
				// set through CoLicenseTargetConfiguration. Example: accepted {1, 2}, co-licence
				// configuration 2, and target 5 give configuration 5.
				this.configuration = this.coLicenseTargetConfiguration;
			}
			else
			{
                validationError = Messages.MachineIDInvalidCoLicenseTargetApplicationConfiguration;
				return false;
			}

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(919), nsmanager);
			try
            {
                DateTime sdate = Common.ParseDateString(node.InnerText);
                DateTime now = DateTime.Now;
                if (sdate > now.ToUniversalTime())
                {
                    validationError = Messages.MachineIDinvalidTimeStamp;
                    return false;
                }
            }
            catch
            {
                validationError = Messages.MachineIDNoTimeStamp;
                return false;
            }

            // Unlike the main licence, the update limits, renewal URL, subscription mark and
            // features are not read here, so those fields keep their prior values.
            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1020), nsmanager);
            if (node != null)
            {
                this.expirationDate = Common.ParseDateString(node.InnerText);
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1277), nsmanager);
            if (node != null)
            {
                this.licensee = node.InnerText;
            }

            node = xmlDoc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1328), nsmanager);
            if (node != null)
            {
                this.licenseKey = node.InnerText;
            }

            state = LicenseState.Activated;
            
            return true;
        }

        private void SaveUsageDataToIsolatedStorageFile()
        {
            // Named from the full-version hash, so each major.minor.build combination keeps its
            // own usage file, and a new build starts with an empty log.
            string usageFile = GetActivationHash(true) + EmbeddedStringTable.ReadPrefixedString(1637);

            // Refuses with InvalidInitializationException when the name equals the one derived
            // from a fixed table string. Load and Clr use the same guard.
            if (usageFile != HashPassword(EmbeddedStringTable.ReadPrefixedString(1648)) + EmbeddedStringTable.ReadPrefixedString(1637))
            {
                try
                {
                    IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForAssembly();
                    IsolatedStorageFileStream fs = new IsolatedStorageFileStream(usageFile, FileMode.Create, isf);

                    XmlDocument doc = new XmlDocument();
                    // Layout: the root holds a usage element (the start date, then a log with one
                    // entry per logged day, all in UTC with the table's format) and the
                    // deactivated flag as True or False text.
                    doc.AppendChild(doc.CreateElement(EmbeddedStringTable.ReadPrefixedString(1665)));
                    XmlElement root = doc.DocumentElement;
                    XmlElement ele;
                    XmlText text;
                    XmlElement usage = doc.CreateElement(EmbeddedStringTable.ReadPrefixedString(1706));

                    ele = doc.CreateElement(EmbeddedStringTable.ReadPrefixedString(1731));
                    text = doc.CreateTextNode(this.startDate.ToUniversalTime().ToString(EmbeddedStringTable.ReadPrefixedString(1764)));
                    ele.AppendChild(text);
                    usage.AppendChild(ele);

                    XmlElement log = doc.CreateElement(EmbeddedStringTable.ReadPrefixedString(1767));
                    foreach (DateTime ti in this.updateCheckLog)
                    {
                        ele = doc.CreateElement(EmbeddedStringTable.ReadPrefixedString(1788));
                        text = doc.CreateTextNode(ti.ToUniversalTime().ToString(EmbeddedStringTable.ReadPrefixedString(1764)));
                        ele.AppendChild(text);
                        log.AppendChild(ele);
                    }

                    usage.AppendChild(log);
                    root.AppendChild(usage);

                    ele = doc.CreateElement(EmbeddedStringTable.ReadPrefixedString(1807));
                    text = doc.CreateTextNode(this.isDeactivated.ToString());
                    ele.AppendChild(text);
                    root.AppendChild(ele);

                    string xml = doc.OuterXml;

                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    // DES needs an 8-byte key and IV, so the UTF-8 bytes of both strings must be
                    // exactly that long. Otherwise the setter throws, and the catch reports it as
                    // a storage failure.
                    des.Key = Encoding.UTF8.GetBytes(usageDataKey);
                    des.IV = Encoding.UTF8.GetBytes(usageDataIv);

                    CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(), CryptoStreamMode.Write);
                    byte[] data = Encoding.UTF8.GetBytes(xml);
                    cs.Write(data, 0, data.Length);

                    // Disposing the CryptoStream writes the final padded block, so the file is
                    // complete only after this call.
                    cs.Dispose();
                    fs.Dispose();
                    isf.Dispose();
                }
                catch
                {
                    // Every failure above surfaces as IsolatedStorageAccessException, whatever its
                    // type, and the original exception is not attached.
                    throw new IsolatedStorageAccessException(EmbeddedStringTable.ReadPrefixedString(1844));
                }
            }
            else
            {
                throw new InvalidInitializationException(EmbeddedStringTable.ReadPrefixedString(1925));
            }
        }

        private void LoadUsageDataFromIsolatedStorageFile()
        {
            string usageFile = GetActivationHash(true) + EmbeddedStringTable.ReadPrefixedString(1637);

            if (usageFile != HashPassword(EmbeddedStringTable.ReadPrefixedString(1648)) + EmbeddedStringTable.ReadPrefixedString(1637))
            {
                try
                {
                    IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForAssembly();

                    // No file means this version has no usage record yet. Nothing is changed, and
                    // the defaults stay.
                    if (isf.GetFileNames(usageFile).Length > 0)
                    {
                        IsolatedStorageFileStream fs = new IsolatedStorageFileStream(usageFile, FileMode.Open, isf);
                        XmlDocument doc = new XmlDocument();

                        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                        des.Key = Encoding.UTF8.GetBytes(usageDataKey);
                        des.IV = Encoding.UTF8.GetBytes(usageDataIv);

                        CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(), CryptoStreamMode.Read);
                        // Decryption must use the same key and IV as the save. A wrong key or a
                        // damaged file throws and is rethrown as IsolatedStorageAccessException.
                        doc.Load(cs);

                        cs.Dispose();
                        fs.Dispose();
                        isf.Dispose();

                        XmlNode usage = doc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(2014));

                        try
                        {
                            // A missing or unreadable start date keeps the construction-time
                            // startDate instead of failing.
                            DateTime start = Common.ParseDateString(usage.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(1731)).InnerText);
                            this.startDate = start.ToLocalTime();
                        }
                        catch
                        {
                        }

                        XmlNodeList entries = usage.SelectNodes(EmbeddedStringTable.ReadPrefixedString(2083));
                        foreach (XmlNode entry in entries)
                        {
                            DateTime checkDate = Common.ParseDateString(entry.InnerText);
                            // Entries are appended to the existing list, so loading twice in one
                            // process doubles the log. An unparsable entry throws out to the outer
                            // catch.
                            this.updateCheckLog.Add(checkDate);
                        }

                        XmlNode node = doc.SelectSingleNode(EmbeddedStringTable.ReadPrefixedString(2124));
                        try
                        {
                            // A missing or malformed flag means not deactivated.
                            this.isDeactivated = bool.Parse(node.InnerText);
                        }
                        catch
                        {
                            this.isDeactivated = false;
                        }
                    }
                    else
                    {
                        isf.Dispose();
                    }
                }
                catch
                {
                    throw new IsolatedStorageAccessException(EmbeddedStringTable.ReadPrefixedString(2205));
                }
            }
            else
            {
                throw new InvalidInitializationException(EmbeddedStringTable.ReadPrefixedString(1925));
            }
        }

        public void StartSession()
        {
            // The shorter overloads pass no form to close and/or the current time as build date. A
            // build date of now counts as expired only against a limit already in the past.
            StartSession(null, DateTime.Now);
        }

        public void StartSession(Form closeForm)
        {
            StartSession(closeForm, DateTime.Now);
        }

        public void StartSession(DateTime appBuildDate)
        {
            StartSession(null, appBuildDate);
        }

        public void StartSession(Form closeForm, DateTime appBuildDate)
        {
            bool showReactivation = false;

            // Precondition: ApplicationId, a non-default ProductName and a non-zero version must
            // all be set first, because the id and version name the usage and licence files.
            if (this.appId == "0" || this.productName == Messages.DefaultProdName || (productVersion.Major == 0 && productVersion.Minor == 0 && productVersion.Build == 0))
            {
                throw new InvalidInitializationException(EmbeddedStringTable.ReadPrefixedString(1925));
            }

            // Usage data is loaded first, because its deactivated flag decides whether the licence
            // is validated at all and its log feeds the clock check.
            LoadUsageDataFromIsolatedStorageFile();

            if (!this.isDeactivated)
            {
                ValidateLicense();
            }
            else
            {
                this.state = LicenseState.Unlicensed;
            }

            if (this.state == LicenseState.Unlicensed)
            {
                // The clock check runs only for unlicensed starts. Activated and Expired starts
                // skip it.
                if (!DetectClockTamper())
                {
                    throw new ClockInconsistencyException(EmbeddedStringTable.ReadPrefixedString(2286));
                }
            }

            // Stored before IsUpdateAllowed, which compares it with the licence's update limit.
            this.appBuildDate = appBuildDate;

            if (this.state == LicenseState.Activated)
            {
                // An activated licence whose update entitlement has run out is downgraded to
                // Unlicensed with configuration 0 before the dialog appears.
                if (!IsUpdateAllowed())
                {
                    this.state = LicenseState.Unlicensed;
                    this.configuration = 0;

                    // Emulation mode is forced for this command box only and switched back once it
                    // closes.
                    TaskDialog.ForceEmulationMode = true;
                    string title = Messages.UpdatesExpiredTitle;
                    string instruction = Messages.UpdatesExpiredInstruction;
                    string content = Messages.UpdatesExpiredContent;
                    int result;
                    DateTime until = AllowUpdatesUntil;
                    result = TaskDialog.ShowCommandBox(null, title, instruction, string.Format(content, until.ToShortDateString()), Messages.UpdatesExpiredCommands, true);
                    TaskDialog.ForceEmulationMode = false;

                    // Command 0 opens the renewal page with the licence key appended, asks the
                    // host to quit, and stops here. Command 1 shows reactivation instead of the
                    // wizard. Any other result falls through to the usual wizard.
                    if (result == 0)
                    {
                        if (RenewalUrl != string.Empty)
                        {
                            Common.OpenUrl(RenewalUrl + EmbeddedStringTable.ReadPrefixedString(2355) + this.licenseKey, false);
                        }

                        OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                        return;
                    }

                    if (result == 1)
                    {
                        showReactivation = true;
                    }
                }
            }

            // Reached for every state except after the quit above.
            ProcessLicenseState(closeForm, showReactivation);
        }

        private void ProcessLicenseState(Form closeForm, bool showReactivation)
        {
            // Held for the whole method, including the modal wizard, so timer ticks in between do
            // nothing.
            newCheckPending = true;

            switch (this.state)
            {
                case LicenseState.Unlicensed:
                    // Days are logged only when a trial exists.
                    if (trialPeriodLength > 0)
                    {
                        if (updateCheckLog.Count > 0)
                        {
                            DateTime lastCheck = updateCheckLog[updateCheckLog.Count - 1];
                            string lastCheckDay = lastCheck.ToShortDateString();
                            DateTime now = DateTime.Now;
                            // Days are compared by their short date text, so at most one entry is
                            // logged per local calendar day. Example: a last entry yesterday at
                            // 23:50 and a start today at 00:05 adds an entry; a second start today
                            // adds none.
                            if (lastCheckDay != now.ToShortDateString())
                            {
                                updateCheckLog.Add(DateTime.Now);
                            }
                        }
                        else
                        {
                            updateCheckLog.Add(DateTime.Now);
                        }

                        // Saved on every unlicensed check, even when no day was added. A save
                        // failure propagates to the caller as IsolatedStorageAccessException.
                        SaveUsageDataToIsolatedStorageFile();
                    }

                    if (closeForm != null)
                    {
                        // The given form, such as a start-up window, is closed before the modal
                        // dialog opens.
                        closeForm.Close();
                    }

                    if (showReactivation)
                    {
                        ReactivateLicense(true);
                    }
                    else
                    {
                        ShowLicenseWizard(true, true);
                    }
                    break;
                case LicenseState.Activated:
                    // Cleared in memory only. The usage file keeps its log until the next save.
                    updateCheckLog.Clear();
                    break;
                case LicenseState.Expired:
                    break;
            }

            newCheckPending = false;
        }

        internal bool IsUpdateAllowed()
        {
            // Every path records its outcome in allowUpdatesExpired, which AllowUpdatesExpired
            // exposes.
            bool ignoreUpdatePeriod = false;
            // A configuration listed in ignoreAllowUpdatesUntilForConfig turns both limits below
            // into passes.
            for (int i = 0; i < ignoreAllowUpdatesUntilForConfig.Length; i++)
            {
                if (ignoreAllowUpdatesUntilForConfig[i] == this.configuration)
                {
                    ignoreUpdatePeriod = true;
                    break;
                }
            }

            // The date limit is checked first: a build date even one day after AllowUpdatesUntil
            // fails.
            if (this.appBuildDate > AllowUpdatesUntil)
            {
                if (ignoreUpdatePeriod)
                {
                    this.allowUpdatesExpired = false;
                    return true;
                }

                this.allowUpdatesExpired = true;
                return false;
            }

            // The version limit applies only when the limit's three-part form differs from a fixed
            // table string. Example: limit 2.3.0 with product 2.4.0 fails, while product 2.3.0
            // passes because it is not greater.
            if (AllowUpdatesUntilVersion.ToString(3) != EmbeddedStringTable.ReadPrefixedString(2382))
            {
                if (ProductVersion > AllowUpdatesUntilVersion)
                {
                    if (ignoreUpdatePeriod)
                    {
                        this.allowUpdatesExpired = false;
                        return true;
                    }

                    this.allowUpdatesExpired = true;
                    return false;
                }

                this.allowUpdatesExpired = false;
                return true;
            }

            this.allowUpdatesExpired = false;
            return true;
        }

        public void ShowLicenseWizard(bool canTerminateApplication, bool showBillboard)
        {
            ActivationWizardForm wizard = new ActivationWizardForm(showBillboard);
            // The wizard opens in activation mode when this machine is marked deactivated.
            wizard.ActivationVisible = this.isDeactivated;

            try
            {
                DialogResult result = wizard.ShowDialog(this.ownerWindow);

                // Retry means the wizard changed the licence. The deactivated flag is taken back
                // from the wizard and saved before any restart is requested.
                if (result == DialogResult.Retry)
                {
                    this.isDeactivated = wizard.ActivationVisible;
                    SaveUsageDataToIsolatedStorageFile();

                    // Without permission to terminate, the flag is saved but the state is not
                    // re-read here. The licence is validated again at the next StartSession.
                    if (canTerminateApplication)
                    {
                        MessageBox.Show(Messages.RestartRequiredText, Messages.RestartRequiredCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.isRestarting = true;
                        OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Restart));
                    }
                }

                // Cancel quits only when termination is allowed. Other results return with the
                // state unchanged.
                if (canTerminateApplication && result == DialogResult.Cancel)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed save, is shown to the user and not rethrown,
                // so the caller sees the same return as a normal close.
                string message = EmbeddedStringTable.ReadPrefixedString(2393) + ex.Message;
                if (ex.InnerException != null)
                {
                    message = message + EmbeddedStringTable.ReadPrefixedString(2398) + ex.InnerException.Message;
                }

                MessageBox.Show(Messages.WizardErrorText + message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void ReactivateLicense(bool canTerminateApplication)
        {
            ActivationWizardForm wizard = new ActivationWizardForm(false);
            // Server activation starts before the dialog is shown, and no billboard is used.
            wizard.BeginServerActivation();

            try
            {
                DialogResult result = wizard.ShowDialog(this.ownerWindow);

                // Here Retry always requests a restart, whatever canTerminateApplication says.
                // That parameter only governs Cancel.
                if (result == DialogResult.Retry)
                {
                    this.isDeactivated = wizard.ActivationVisible;
                    SaveUsageDataToIsolatedStorageFile();

                    MessageBox.Show(Messages.RestartRequiredText, Messages.RestartRequiredCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.isRestarting = true;
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Restart));
                }

                if (canTerminateApplication && result == DialogResult.Cancel)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                }
            }
            catch (Exception ex)
            {
                string message = EmbeddedStringTable.ReadPrefixedString(2393) + ex.Message;
                if (ex.InnerException != null)
                {
                    message = message + EmbeddedStringTable.ReadPrefixedString(2398) + ex.InnerException.Message;
                }

                MessageBox.Show(Messages.WizardErrorText + message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void HandleLicenseManagerException(Exception ex, bool canCloseApp)
        {
            // Maps the exception types raised by StartSession and its helpers to messages. Every
            // type except WrongImageSizeException asks the host to quit when canCloseApp is true.
            if (ex is MachineIdentificationException)
            {
                MessageBox.Show(Messages.MachineIdentificationError + EmbeddedStringTable.ReadPrefixedString(2393) + ex.Message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (canCloseApp)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                    return;
                }
            }
            else if (ex is InvalidInitializationException)
            {
                MessageBox.Show(Messages.InvalidInitializationError + EmbeddedStringTable.ReadPrefixedString(2393) + ex.Message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (canCloseApp)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                    return;
                }
            }
            else if (ex is IsolatedStorageAccessException)
            {
                MessageBox.Show(Messages.IsolatedStorageAccessError + EmbeddedStringTable.ReadPrefixedString(2393) + ex.Message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (canCloseApp)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                    return;
                }
            }
            else if (ex is ClockInconsistencyException)
            {
                MessageBox.Show(Messages.ClockInconsistencyError, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Clock problems also open the support page, when one is configured.
                if (!string.IsNullOrEmpty(SupportUrl))
                {
                    Common.OpenUrl(SupportUrl);
                }

                if (canCloseApp)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                    return;
                }
            }
            else
            {
                // A wrong image size shows a fixed message and never closes the application.
                if (ex is WrongImageSizeException)
                {
                    MessageBox.Show(EmbeddedStringTable.ReadPrefixedString(2401), Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                MessageBox.Show(Messages.UnexpectedError + EmbeddedStringTable.ReadPrefixedString(2393) + ex.Message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (canCloseApp)
                {
                    OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));
                }
            }
        }

        public void Clr()
        {
            // Deletes this version's usage file and the major-version licence file from isolated
            // storage. A licence beside the executable, the co-licence file and the in-memory
            // state are left alone.
            string usageFile = GetActivationHash(true) + EmbeddedStringTable.ReadPrefixedString(1637);
            string licenseFile = GetActivationHash(false) + AddonFileSuffix;

            if (usageFile != HashPassword(EmbeddedStringTable.ReadPrefixedString(1648)) + EmbeddedStringTable.ReadPrefixedString(1637))
            {
                try
                {
                    IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForAssembly();
                    // Only names returned for the table's search pattern are compared, so a file
                    // outside that pattern is not deleted.
                    string[] files = isf.GetFileNames(EmbeddedStringTable.ReadPrefixedString(2516));

                    for (int i = 0; i < files.Length; i++)
                    {
                        if (files[i] == usageFile)
                        {
                            isf.DeleteFile(usageFile);
                        }

                        if (files[i] == licenseFile)
                        {
                            isf.DeleteFile(licenseFile);
                        }
                    }

                    isf.Dispose();
                }
                catch
                {
                    // Uses the same guard and the same error mapping as the save and load methods.
                    throw new IsolatedStorageAccessException(EmbeddedStringTable.ReadPrefixedString(2519));
                }
            }
            else
            {
                throw new InvalidInitializationException(EmbeddedStringTable.ReadPrefixedString(1925));
            }
        }

        internal static bool IsInternetConnected()
        {
            int desc;
            try
            {
                // The connection flags in desc are discarded; only the overall result counts.
                return InternetGetConnectedState(out desc, 0);
            }
            catch (DllNotFoundException)
            {
                // wininet exists on Windows only
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }

        /// <summary>
        /// After a licence is installed and valid: no longer deactivated on this computer.
        /// </summary>
        internal void AddActivationNumberToRegistry()
        {
            // Saved to the encrypted usage file, so the next StartSession validates the licence
            // again. The save can throw IsolatedStorageAccessException.
            this.isDeactivated = false;
            SaveUsageDataToIsolatedStorageFile();
        }

        /// <summary>
        /// After the licence server deactivated the licence: marked deactivated on this computer.
        /// </summary>
        internal void AddLicenseNumberToRegistry()
        {
            // Once saved, every later StartSession skips validation and runs as Unlicensed until
            // the flag is cleared.
            this.isDeactivated = true;
            SaveUsageDataToIsolatedStorageFile();
        }

        private bool DetectClockTamper()
        {
            // Returns false when any log entry is more than a minute earlier than the one before
            // it. The MinValue start lets the first entry pass, and an empty log returns true.
            // Example: an entry at 10:00 followed by one at 09:58 differs by -2 minutes and fails.
            DateTime before = DateTime.MinValue;

            foreach (DateTime logDate in updateCheckLog)
            {
                if (logDate.Subtract(before).TotalMinutes < -1)
                {
                    return false;
                }

                before = logDate;
            }

            return true;
        }
   
        private static string HashPassword(string password)
        {

            // Encoding.Default depends on the system code page on .NET Framework, so non-ASCII
            // input can hash differently across machines. The 16 digest bytes become text through
            // Messages.MachineIDHexFormat.
            MD5 md5Hasher = MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(password));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            string sBuilder = String.Empty;

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            foreach (byte t in data)
            {
                sBuilder = sBuilder + String.Format(Messages.MachineIDHexFormat, t);
            }

            // Return the hexadecimal string.
            return sBuilder;
        }

        internal string GetActivationHash(bool fullVersion)
        {
            // Without the full version, only the id and major are hashed, so all builds of one
            // major share a licence file. The full form names the usage file. Example: id "42" and
            // version 3.1.0 hash "423" or "42310".
            if (!fullVersion)
            {
                string ap = this.appId;
                int pv = this.productVersion.Major;

                return HashPassword(ap + pv.ToString());
            }

            string payload = this.appId;
            int major = this.productVersion.Major;
            string majorString = major.ToString();
            int minor = this.productVersion.Minor;
            string minorString = minor.ToString();
            int build = this.productVersion.Build;

            // The parts are joined without separators, so 1.12.3 and 11.2.3 produce the same input
            // and the same hash.
            return HashPassword(payload + majorString + minorString + build.ToString());
        }

        /// <summary>
        /// Same scheme for the co-licensed product, using its own id and version.
        /// </summary>
        internal string GetCoLicenseActivationHash(bool fullVersion)
        {
            if (!fullVersion)
            {
                string ap = this.coLicenseAppId;
                int pv = this.coLicenseProductVersion.Major;

                return HashPassword(ap + pv.ToString());
            }

            string payload = this.coLicenseAppId;
            int major = this.coLicenseProductVersion.Major;
            string majorString = major.ToString();
            int minor = this.coLicenseProductVersion.Minor;
            string minorString = minor.ToString();
            int build = this.coLicenseProductVersion.Build;

            return HashPassword(payload + majorString + minorString + build.ToString());
        }
        #region security stuff

        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when no policy error was reported at all. Because the
            // callback is process-wide, this rule covers every HTTPS request in the process.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            return false;
        }
#endregion//security stuff
        #endregion
	}
}
