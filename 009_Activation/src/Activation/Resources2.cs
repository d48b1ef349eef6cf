namespace Activation
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources2
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources2()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(EmbeddedStringTable.ReadPrefixedString(5642), typeof(Resources2).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap check
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(5713), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap clipboard
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(5724), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap delete
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(5743), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap earth_network
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(5756), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap key1
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(5783), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap shoppingcart_full
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(5792), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string strActivateProductOffline
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(5827), resourceCulture);
            }
        }

        internal static string strActivation
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(5878), resourceCulture);
            }
        }

        internal static string strActivationLink
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(5905), resourceCulture);
            }
        }

        internal static string strActivationLinkInstruction
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(5940), resourceCulture);
            }
        }

        internal static string strActResultActivationNumberMismatch
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(5997), resourceCulture);
            }
        }

        internal static string strActResultConnectionError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6070), resourceCulture);
            }
        }

        internal static string strActResultDeclined
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6125), resourceCulture);
            }
        }

        internal static string strActResultInternalError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6166), resourceCulture);
            }
        }

        internal static string strActResultInvalidProductKey
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6217), resourceCulture);
            }
        }

        internal static string strActResultLicenseInvalid
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6276), resourceCulture);
            }
        }

        internal static string strActResultLimitExceeded
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6329), resourceCulture);
            }
        }

        internal static string strActResultMaintenance
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6380), resourceCulture);
            }
        }

        internal static string strActResultServerError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6427), resourceCulture);
            }
        }

        internal static string strActResultSuccess
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6474), resourceCulture);
            }
        }

        internal static string strActResultUpdateExpired
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6513), resourceCulture);
            }
        }

        internal static string strBillboardWaitLabel
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6564), resourceCulture);
            }
        }

        internal static string strCbActivateAgain
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6607), resourceCulture);
            }
        }

        internal static string strCbPurchse
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6644), resourceCulture);
            }
        }

        internal static string strCbRegister
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6669), resourceCulture);
            }
        }

        internal static string strCbRegisterOrPurchase
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6696), resourceCulture);
            }
        }

        internal static string strClearLicenseQueryError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6743), resourceCulture);
            }
        }

        internal static string strDeactivation
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6794), resourceCulture);
            }
        }

        internal static string strError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6825), resourceCulture);
            }
        }

        internal static string strErrorCode
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6842), resourceCulture);
            }
        }

        internal static string strExClockInconsistent
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6867), resourceCulture);
            }
        }

        internal static string strExIdentificationError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6912), resourceCulture);
            }
        }

        internal static string strExInitError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6961), resourceCulture);
            }
        }

        internal static string strExIsoStoreError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(6990), resourceCulture);
            }
        }

        internal static string strExUnknownError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7027), resourceCulture);
            }
        }

        internal static string strFillOutProxyConfiguration
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7062), resourceCulture);
            }
        }

        internal static string strInformation
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7119), resourceCulture);
            }
        }

        internal static string strInformationCopiedToClipboard
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7148), resourceCulture);
            }
        }

        internal static string strInternetConnectionRequired
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7211), resourceCulture);
            }
        }

        internal static string strLicenseManager
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7270), resourceCulture);
            }
        }

        internal static string strNotice
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7305), resourceCulture);
            }
        }

        internal static string strPleaseChooseOption
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7324), resourceCulture);
            }
        }

        internal static string strProvideLicenseFile
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7367), resourceCulture);
            }
        }

        internal static string strProvideProductKey
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7410), resourceCulture);
            }
        }

        internal static string strRestartApplication
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7451), resourceCulture);
            }
        }

        internal static string strRestartApplicationLicenseKickBack
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7494), resourceCulture);
            }
        }

        internal static string strShutDownApplication
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7567), resourceCulture);
            }
        }

        internal static string strSoftwareProduct
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7612), resourceCulture);
            }
        }

        internal static string strTitlePurchse
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7649), resourceCulture);
            }
        }

        internal static string strTitleReActivate
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7680), resourceCulture);
            }
        }

        internal static string strTitleRegister
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7717), resourceCulture);
            }
        }

        internal static string strTitleRegisterOrPurchase
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7750), resourceCulture);
            }
        }

        internal static string strTrialPeriodHasExpired
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7803), resourceCulture);
            }
        }

        internal static string strUnknownProduct
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7852), resourceCulture);
            }
        }

        internal static string strUnlicensed
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7887), resourceCulture);
            }
        }

        internal static string strUpdatePeriodExpired
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7914), resourceCulture);
            }
        }

        internal static string strUpdatePeriodExpiredCaption
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(7959), resourceCulture);
            }
        }

        internal static string strUpdatePeriodExpiredCommands
        {
            get
            {
                return ResourceManager.GetString(EmbeddedStringTable.ReadPrefixedString(8018), resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap wizard_background
        {
            get
            {
                object obj = ResourceManager.GetObject(EmbeddedStringTable.ReadPrefixedString(8079), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
