using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;

namespace branolix.m.UI.Skins
{
	/// <summary>
	/// Reads the compiled XAML (BAML) entries of a skin assembly's "*.g.resources" into memory
	/// streams. A MarshalByRefObject, so AppDomainAssemblySkin can run it in another domain.
	/// </summary>
	public class SkinBamlResolver : MarshalByRefObject, ISkinBamlResolver
	{
		public List<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName)
		{
			return GetSkinBamlStreams(skinAssemblyName, null);
		}

		/// <summary>
		/// A null resourceName gives every BAML entry; otherwise only the entry of that name
		/// (e.g. "themes/skin.baml"), compared without regard to case.
		/// </summary>
		public List<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName, String resourceName)
		{
			Assembly assembly = Assembly.Load(skinAssemblyName);
			List<Stream> streams = new List<Stream>();
			foreach (string name in assembly.GetManifestResourceNames())
			{
				if (!name.EndsWith(".g.resources", StringComparison.OrdinalIgnoreCase))
					continue;
				using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(name)))
				{
					foreach (DictionaryEntry entry in reader)
					{
						string key = (string)entry.Key;
						Stream baml = entry.Value as Stream;
						if (baml == null || !key.EndsWith(".baml", StringComparison.OrdinalIgnoreCase))
							continue;
						if (resourceName != null && !string.Equals(key, resourceName, StringComparison.OrdinalIgnoreCase))
							continue;
						MemoryStream copy = new MemoryStream();
						baml.CopyTo(copy);
						copy.Position = 0;
						streams.Add(copy);
					}
				}
			}
			return streams;
		}
	}
}
