/*
 * Provides support types for error reporting and assembly loading: an attribute that ignores its
 * argument, strings looked up through Localizer, a stack-frame holder, several event argument
 * classes and a loader that serves an assembly stored as an embedded manifest resource. The
 * loader's static constructor hooks AssemblyResolve and ResourceResolve on the current AppDomain
 * and then loads the embedded assembly by name. The resolve handler answers that load by reading
 * the resource bytes, and the resource handler later searches the assembly it produced. Each
 * method here that catches an exception passes it, together with its locals, to
 * ErrorReporter.Error and then rethrows it with its stack trace intact.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;

namespace Exporter
{
    /// <summary>
    /// Applying this attribute records only its presence.
    /// </summary>
    public class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The constructor accepts a string but stores nothing, so the argument cannot be read
        /// back.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    /// <summary>
    /// Each field is filled by calling Localizer.GetString with a numeric key when the class's
    /// static fields are first initialized. The keys are passed as they stand.
    /// </summary>
    class ResourceStrings
    {
        internal static string ResourceText1 = Localizer.GetString(920);
        internal static string ResourceText2 = Localizer.GetString(1052);
        internal static string ResourceText3 = Localizer.GetString(1121);
        internal static string ResourceText4 = Localizer.GetString(1403);
        internal static string ResourceText5 = Localizer.GetString(1434);
        internal static string ResourceText6 = Localizer.GetString(1493);
        internal static string ResourceText7 = Localizer.GetString(1564);
        internal static string ResourceText8 = Localizer.GetString(185);
        internal static string ResourceText9 = Localizer.GetString(1577);
        internal static string ResourceText10 = Localizer.GetString(1588);
        internal static string ResourceText11 = Localizer.GetString(1651);
        internal static string ResourceText12 = Localizer.GetString(1724);
        internal static string ResourceText13 = Localizer.GetString(1733);
        internal static string ResourceText14 = Localizer.GetString(1794);
    }

    /// <summary>
    /// Pairs a stack frame with a flag saying whether its file information should be included. Both
    /// fields stay writable after construction.
    /// </summary>
    class FrameInfo
    {
        internal StackFrame Frame;
        internal bool IncludeFileInfo;

        internal FrameInfo(StackFrame frame, bool includeFileInfo)
        {
            Frame = frame;
            IncludeFileInfo = includeFileInfo;
        }
    }

    class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Set once by the static constructor to the assembly loaded from the embedded resource.
        /// The resource handler searches this assembly's manifest resource names and returns null
        /// while it is unset.
        /// </summary>
        private static readonly Assembly _Assembly;

        /// <summary>
        /// Both handlers are registered before Assembly.Load, so that if the runtime cannot find
        /// the name from GetNamespace by itself, CurrentDomain_AssemblyResolve can supply it from
        /// the embedded resource.
        /// </summary>
        static EmbeddedAssemblyLoader()
        {
            AppDomain.CurrentDomain.ResourceResolve +=
                new ResolveEventHandler(new Func<object, ResolveEventArgs, Assembly>(CurrentDomain_ResourceResolve));
            AppDomain.CurrentDomain.AssemblyResolve +=
                new ResolveEventHandler(new Func<object, ResolveEventArgs, Assembly>(CurrentDomain_AssemblyResolve));

            var executingAssembly = Assembly.GetExecutingAssembly();
            var resourceName = GetNamespace(executingAssembly);
            _Assembly = Assembly.Load(resourceName);
        }

        /// <summary>
        /// Calling this method is enough to make the runtime run the static constructor once, which
        /// registers both handlers and loads the embedded assembly.
        /// </summary>
        internal static void EnsureLoaded()
        {
            try
            {
            }
            catch (Exception e)
            {
                ErrorReporter.Error(e);
                throw;
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = null;
            String resourceName = null;
            Stream stream = null;
            byte[] assemblyRawBytes = null;
            try
            {
                executingAssembly = Assembly.GetExecutingAssembly();
                resourceName = GetNamespace(executingAssembly);

                // Only requests whose name begins with the prefix from GetNamespace are served.
                // The manifest resource with exactly that name is read into bytes and loaded, and
                // any other request gets null so the runtime treats it as unresolved here.
                if (args.Name.StartsWith(resourceName))
                {
                    stream = executingAssembly.GetManifestResourceStream(resourceName);
                    assemblyRawBytes = StreamHelper.GetBytesFromStream(0, stream);
                    return Assembly.Load(assemblyRawBytes);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorReporter.Error(e, sender, args, executingAssembly, resourceName, stream, assemblyRawBytes);
                throw;
            }
        }

        private static string GetNamespace(Assembly assembly)
        {
            String resourceName = null;
            int index = 0;
            try
            {
                resourceName = assembly.FullName;
                index = resourceName.IndexOf(',');
                if (index >= 0)
                {
                    resourceName = resourceName.Substring(0, index);
                }

                return resourceName + "&";
            }
            catch (Exception e)
            {
                ErrorReporter.Error(e, assembly, resourceName, index);
                throw;
            }
        }

        private static Assembly CurrentDomain_ResourceResolve(object sender, ResolveEventArgs args)
        {
            string resource = null;
            Assembly found = null;
            string[] resources = null;
            int i = 0;
            try
            {
                // Returns the embedded assembly only when one of its manifest resource names
                // equals the requested name under ordinal string comparison, and null otherwise.
                // While _Assembly is unset, the null field itself is returned.
                if (_Assembly != null)
                {
                    resources = _Assembly.GetManifestResourceNames();
                    for (i = 0; i < resources.Length; i++)
                    {
                        resource = resources[i];
                        if (resource == args.Name)
                        {
                            found = _Assembly;
                            return found;
                        }
                    }

                    return null;
                }
                else
                {
                    return _Assembly;
                }
            }
            catch (Exception e)
            {
                ErrorReporter.Error(e, sender, args, resource, found, resources, i);
                throw;
            }
        }
    }

    /// <summary>
    /// Carries the state of a crash report. IsFatal reads the Cancelled field, and Error exposes
    /// Failure without a setter.
    /// </summary>
    class CrashReportArgs : EventArgs
    {
        internal bool Cancelled;
        internal bool DialogShown;
        internal bool RestartFlag;
        internal Exception Failure;
        public string ReportSummary;
        public string ReportDetails;
        public string ReportContact;

        /// <summary>
        /// These defaults back ReportingEnabled and UploadEnabled, which read and write them
        /// directly. A change made through any instance therefore applies to every instance,
        /// including later ones. Both start true.
        /// </summary>
        internal static bool DefaultReporting = true;
        internal static bool DefaultUpload = true;

        public bool IsFatal
        {
            get { return Cancelled; }
        }

        public bool ShowDialog
        {
            get { return DialogShown; }
            set { DialogShown = value; }
        }

        public bool RestartRequested
        {
            get { return RestartFlag; }
            set { RestartFlag = value; }
        }

        public Exception Error
        {
            get { return Failure; }
        }

        public bool ReportingEnabled
        {
            get { return DefaultReporting; }
            set { DefaultReporting = value; }
        }

        public bool UploadEnabled
        {
            get { return DefaultUpload; }
            set { DefaultUpload = value; }
        }
    }

    /// <summary>
    /// Wraps a failed HTTP request and its exception. The constructor fixes both values, and the
    /// public properties only read them.
    /// </summary>
    class WebRequestFailedArgs : EventArgs
    {
        internal HttpWebRequest Request;
        internal Exception Failure;

        internal WebRequestFailedArgs(HttpWebRequest request, Exception failure)
        {
            Request = request;
            Failure = failure;
        }

        public HttpWebRequest WebRequest
        {
            get { return Request; }
        }

        public Exception Error
        {
            get { return Failure; }
        }
    }

    class ResultArgs : EventArgs
    {
        internal bool Succeeded;
        internal Exception Failure;

        /// <summary>
        /// Success and Error simply return the values given here. Nothing checks that a failure
        /// comes with an exception.
        /// </summary>
        public ResultArgs(bool succeeded, Exception failure)
        {
            Succeeded = succeeded;
            Failure = failure;
        }

        public bool Success
        {
            get { return Succeeded; }
        }

        public Exception Error
        {
            get { return Failure; }
        }
    }

    class HeadersArgs : EventArgs
    {
        /// <summary>
        /// The dictionary is held by reference, so changes a handler makes through HeaderValues are
        /// visible to whoever created these arguments.
        /// </summary>
        internal Dictionary<string, string> Headers;
        internal Exception Failure;

        internal HeadersArgs(Dictionary<string, string> headers, Exception failure)
        {
            Headers = headers;
            Failure = failure;
        }

        public Dictionary<string, string> HeaderValues
        {
            get { return Headers; }
        }

        public Exception Error
        {
            get { return Failure; }
        }
    }
}
