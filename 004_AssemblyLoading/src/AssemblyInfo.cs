using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
[assembly: AssemblyTitle("branolix common online feedback library")]
[assembly: AssemblyDescription("Allows to submit crash report emails and feedback to a submission web service.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct("branolix common assembly collection")]
[assembly: AssemblyVersion("1.2.2.0")]
[assembly: AssemblyFileVersion("1.2.2.0")]

namespace AssemblyLoading
{
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    internal class LocalizedResources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal LocalizedResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Branolix.Common.OnlineFeedback.Resources.Resources", typeof(LocalizedResources).Assembly);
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

        internal static global::System.Drawing.Bitmap about
        {
            get
            {
                object obj = ResourceManager.GetObject("about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap error
        {
            get
            {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap feedback
        {
            get
            {
                object obj = ResourceManager.GetObject("feedback", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string strAllFieldsMarkedWithStar
        {
            get
            {
                return ResourceManager.GetString("strAllFieldsMarkedWithStar", resourceCulture);
            }
        }

        internal static string strAnErrorOccurred
        {
            get
            {
                return ResourceManager.GetString("strAnErrorOccurred", resourceCulture);
            }
        }

        internal static string strCannotReadHardwareInfo
        {
            get
            {
                return ResourceManager.GetString("strCannotReadHardwareInfo", resourceCulture);
            }
        }

        internal static string strError
        {
            get
            {
                return ResourceManager.GetString("strError", resourceCulture);
            }
        }

        internal static string strErrorReport
        {
            get
            {
                return ResourceManager.GetString("strErrorReport", resourceCulture);
            }
        }

        internal static string strErrorReportDescription
        {
            get
            {
                return ResourceManager.GetString("strErrorReportDescription", resourceCulture);
            }
        }

        internal static string strErrorReportSent
        {
            get
            {
                return ResourceManager.GetString("strErrorReportSent", resourceCulture);
            }
        }

        internal static string strFeedback
        {
            get
            {
                return ResourceManager.GetString("strFeedback", resourceCulture);
            }
        }

        internal static string strFeedbackDescription
        {
            get
            {
                return ResourceManager.GetString("strFeedbackDescription", resourceCulture);
            }
        }

        internal static string strFeedbackErrorLabelExtended
        {
            get
            {
                return ResourceManager.GetString("strFeedbackErrorLabelExtended", resourceCulture);
            }
        }

        internal static string strFeedbackSent
        {
            get
            {
                return ResourceManager.GetString("strFeedbackSent", resourceCulture);
            }
        }

        internal static string strInputValidation
        {
            get
            {
                return ResourceManager.GetString("strInputValidation", resourceCulture);
            }
        }

        internal static string strOneMomentPlease
        {
            get
            {
                return ResourceManager.GetString("strOneMomentPlease", resourceCulture);
            }
        }

        internal static string strReportError
        {
            get
            {
                return ResourceManager.GetString("strReportError", resourceCulture);
            }
        }

        internal static string strSendFeedback
        {
            get
            {
                return ResourceManager.GetString("strSendFeedback", resourceCulture);
            }
        }

        internal static string strSendingErrorReport
        {
            get
            {
                return ResourceManager.GetString("strSendingErrorReport", resourceCulture);
            }
        }

        internal static string strSendingFeedback
        {
            get
            {
                return ResourceManager.GetString("strSendingFeedback", resourceCulture);
            }
        }

        internal static string strUnableToReportError
        {
            get
            {
                return ResourceManager.GetString("strUnableToReportError", resourceCulture);
            }
        }

        internal static string strUnableToSendFeedback
        {
            get
            {
                return ResourceManager.GetString("strUnableToSendFeedback", resourceCulture);
            }
        }

        internal static string strValidEmailAddressRequired
        {
            get
            {
                return ResourceManager.GetString("strValidEmailAddressRequired", resourceCulture);
            }
        }
    }


    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
