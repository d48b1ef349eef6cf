using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Singletons
{
	/// <summary>
	/// This class uses P/Invoke to implement support for Windows XP Visual Styles.
	/// </summary>
	/// <remarks>
	/// Regardless whether an application has enabled visual styles on controls by calling
	/// Application.EnableVisualStyles, the graphical styles of some controls are still determined
	/// by whether the application has an activation context containing a dependency bind on
	/// Comctl32.dll version 6. This class makes it possible to create an unmanaged activation
	/// context and push it on the activation context stack (unless it was already pushed before).
	/// As long as the activation context remains in the stack, the current thread will use styled
	/// controls.
	/// <para>
	/// Typically, an object of this class is instantiated in Main before calling Application.Run
	/// and is disposed of before Main returns. All threads that are started in the application will
	/// use the Visual Styles as long as this class stays alive. When using multiple application
	/// domains, each application domain should use a different activation context. Dispose might
	/// have to be called multiple times to deactivate the activation context resources on all
	/// threads.
	/// </para>
	/// </remarks>
	/// <example>
	/// <code>
	/// static void Main()
	/// {
	///     Singletons.ActivationContextScope visualStyles = new Singletons.ActivationContextScope(true);
	///     Application.Run(new Form1());
	///     ((IDisposable)visualStyles).Dispose();
	/// }
	/// </code>
	/// </example>
	[SuppressUnmanagedCodeSecurityAttribute()]
	internal class ActivationContextScope: IDisposable
	{
		/// <summary>
		/// Zero means nothing is active on this thread, so Dispose does nothing.
		/// </summary>
		private uint cookie;

		private struct ActivationContextData
		{
			public int Size;
			public uint Flags;
			public string Source;
			public ushort ProcessorArchitecture;
			public ushort LangId;
			public string AssemblyDirectory;
			public string ResourceName;
			public string ApplicationName;
		}

		/// <summary>
		/// Kept static so that the path strings it points to stay alive for as long as the context
		/// handle.
		/// </summary>
		private static ActivationContextData enableThemingActivationContext;
		/// <summary>
		/// Shared by every instance in the app domain; the context is created once and then only
		/// activated per instance.
		/// </summary>
		private static IntPtr hActCtx;
		private static bool contextCreationSucceeded = false;
		/// <summary>
		/// Tells CreateActCtx to use AssemblyDirectory when resolving the dependencies named in the
		/// manifest.
		/// </summary>
		private const int ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID = 0x004;

		[DllImport("Kernel32.dll")]
		private static extern IntPtr CreateActCtx(ref ActivationContextData actctx);

		[DllImport("Kernel32.dll")]
		private static extern bool ActivateActCtx(IntPtr hActCtx, out uint lpCookie);

		[DllImport("Kernel32.dll")]
		private static extern bool DeactivateActCtx(uint dwFlags, uint lpCookie);

		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="enable">Whether Visual Styles should be used in this app domain.
		/// You can call this constructor multiple times, but should pass true only once.
		/// Any subsequent calls must pass false.</param>
		public ActivationContextScope(bool enable)
		{
			// Stays zero whenever enable is false, themes are not available, or creating the
			// context failed.
			cookie = 0;

			// Activation applies only to the calling thread, so Dispose must run on that same
			// thread.
			if(enable)
				if(OSFeature.Feature.IsPresent(OSFeature.Themes))
					if(EnsureActivationContextCreated())
						if(!ActivateActCtx(hActCtx, out cookie))
							// Be sure cookie always zero if activation fails
							cookie = 0;
		}

		/// <summary>
		/// Deactivates the context on this thread. You must dispose of this object in the
		/// very same thread where it was instantiated.
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose(true);
		}
		private void Dispose(bool disposing)
		{
			// A failed deactivation keeps the cookie, so Dispose can be called again to retry.
			if(cookie != 0)
				if(DeactivateActCtx(0, cookie))
					// deactivation succeeded...
					cookie = 0;
		}

		private bool EnsureActivationContextCreated()
		{
			// The lock keeps two threads from each creating a context; if creation fails, later
			// calls try again.
			lock(typeof(ActivationContextScope))
			{
				if(!contextCreationSucceeded)
				{
					string file = null;
					// Only path discovery is asserted, because reading the Location of the core
					// library needs it under partial trust.
					new FileIOPermission(PermissionState.None) { AllFiles = FileIOPermissionAccess.PathDiscovery }.Assert();
					try
					{
						// The manifest is looked for next to the core library of the framework.
						file = typeof(object).Assembly.Location;
					}
					finally
					{
						CodeAccessPermission.RevertAssert();
					}
					string directory = null;
					string filename = null;
					if(file != null)
					{
						directory = System.IO.Path.GetDirectoryName(file);
						filename = System.IO.Path.Combine(directory, "placeholder.manifest");
					}
					if(directory != null && filename != null)
					{
						enableThemingActivationContext = new ActivationContextData();
						enableThemingActivationContext.Size = Marshal.SizeOf(typeof(ActivationContextData));
						enableThemingActivationContext.Source = filename;
						enableThemingActivationContext.AssemblyDirectory = directory;
						enableThemingActivationContext.Flags = ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID;
						hActCtx = CreateActCtx(ref enableThemingActivationContext);
						// CreateActCtx returns INVALID_HANDLE_VALUE, which is -1, when it fails;
						// any other value counts as success.
						contextCreationSucceeded = (hActCtx != new IntPtr(-1));
					}
				}
				return contextCreationSucceeded;
			}
		}
	}
}
