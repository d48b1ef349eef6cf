using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Markup;

namespace branolix.m.UI.Skins
{
	/// <summary>
	/// A skin compiled into an assembly: its BAML resource dictionaries (all of them, or the one
	/// named by resourceName) are read through an <see cref="ISkinBamlResolver"/>. This class loads
	/// the assembly into the current domain; <see cref="AppDomainAssemblySkin"/> into its own.
	/// </summary>
	public class DirectAssemblySkin : Skin
	{
		private readonly AssemblyName assemblyName;
		private readonly String resourceName;

		public DirectAssemblySkin(String assemblyPath)
			: this(AssemblyName.GetAssemblyName(assemblyPath), null)
		{ }

		public DirectAssemblySkin(AssemblyName fullName)
			: this(fullName, null)
		{ }

		public DirectAssemblySkin(String assemblyPath, String resourceName)
			: this(AssemblyName.GetAssemblyName(assemblyPath), resourceName)
		{ }

		public DirectAssemblySkin(AssemblyName fullName, String resourceName)
		{
			assemblyName = fullName;
			this.resourceName = resourceName;
		}

		protected virtual ISkinBamlResolver PreLoadResources()
		{
			return new SkinBamlResolver();
		}

		protected virtual void PostLoadResources()
		{
		}

		protected override List<ResourceDictionary> LoadResources()
		{
			List<ResourceDictionary> dictionaries = new List<ResourceDictionary>();
			ISkinBamlResolver resolver = PreLoadResources();
			try
			{
				List<Stream> streams = resourceName == null
					? resolver.GetSkinBamlStreams(assemblyName)
					: resolver.GetSkinBamlStreams(assemblyName, resourceName);
				foreach (Stream stream in streams)
				{
					ResourceDictionary dictionary = XamlReader.Load(new Baml2006Reader(stream)) as ResourceDictionary;
					if (dictionary != null)
						dictionaries.Add(dictionary);
				}
			}
			finally
			{
				PostLoadResources();
			}
			return dictionaries;
		}
	}
}
