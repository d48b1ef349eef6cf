using System;
using System.Reflection;

namespace branolix.m.UI.Skins
{
	/// <summary>
	/// Use <see cref="AppDomainAssemblySkin"/> in cases where you require 
	/// additional isolation of your skin. Because each skin is loaded in 
	/// a separate <see cref="AppDomain"/>, a failure in one such application 
	/// domain will not affect the enclosing domain. 
	/// </summary>
	public sealed class AppDomainAssemblySkin : DirectAssemblySkin
	{
		/// <summary>
		/// Holds the domain created by PreLoadResources; it is null before that call and again
		/// after PostLoadResources.
		/// </summary>
		private AppDomain appDomain;


		/// <summary>
		/// Creates an instance of the <see cref="AppDomainAssemblySkin"/> 
		/// class.
		/// </summary>
		/// <param name="assemblyPath">File system path to the assembly.</param>
		/// <seealso cref="DirectAssemblySkin.DirectAssemblySkin(String)"/>
		public AppDomainAssemblySkin(String assemblyPath)
			: base(assemblyPath)
		{ }

		/// <summary>
		/// Creates an instance of the <see cref="AppDomainAssemblySkin"/> 
		/// class.
		/// </summary>
		/// <param name="fullName">
		/// The display name of the assembly, as returned by the 
		/// <see cref="AssemblyName.FullName"/> property. 
		/// </param>
		/// <seealso cref="DirectAssemblySkin.DirectAssemblySkin(AssemblyName)"/>
		public AppDomainAssemblySkin(AssemblyName fullName)
			: base(fullName)
		{ }

		/// <summary>
		/// Creates an instance of the <see cref="AppDomainAssemblySkin"/> 
		/// class.
		/// </summary>
		/// <param name="assemblyPath">File system path to the assembly.</param>
		/// <param name="resourceName">Name of the embedded resource.</param>
		/// <seealso cref="DirectAssemblySkin.DirectAssemblySkin(String, String)"/>
		public AppDomainAssemblySkin(String assemblyPath, String resourceName)
			: base(assemblyPath, resourceName)
		{ }

		/// <summary>
		/// Creates an instance of the <see cref="AppDomainAssemblySkin"/> 
		/// class.
		/// </summary>
		/// <param name="fullName">
		/// The display name of the assembly, as returned by the 
		/// <see cref="AssemblyName.FullName"/> property. 
		/// </param>
		/// <param name="resourceName">Name of the embedded resource.</param>
		/// <seealso cref="DirectAssemblySkin.DirectAssemblySkin(AssemblyName, String)"/>
		public AppDomainAssemblySkin(AssemblyName fullName, String resourceName)
			: base(fullName, resourceName)
		{ }

		/// <summary>
		/// Each call creates a fresh domain and overwrites the field, so a second call before
		/// PostLoadResources would leave the earlier domain without a reference here.
		/// </summary>
		protected override ISkinBamlResolver PreLoadResources()
		{
			//Create a new app domain:
			appDomain = AppDomain.CreateDomain(
				"appDomain_" + DateTime.UtcNow.ToBinary()
			);

			//Create a proxy object (this will not load the controls assembly into this app domain)
			return (ISkinBamlResolver)appDomain.CreateInstanceAndUnwrap(
				Assembly.GetExecutingAssembly().FullName,
				typeof(SkinBamlResolver).FullName
			);
		}

		/// <summary>
		/// Runs after the resources have been loaded through the proxy from PreLoadResources;
		/// unloading the domain here releases whatever the skin assembly loaded into it.
		/// </summary>
		protected override void PostLoadResources()
		{
			// Guards against running PostLoadResources without a preceding PreLoadResources, or
			// twice in a row.
			if (appDomain != null)
			{
				AppDomain.Unload(appDomain);
				// Cleared so a repeated PostLoadResources call does not try to unload a domain
				// that is already gone.
				appDomain = null;
			}
		}
	}
}
