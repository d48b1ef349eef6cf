/*
 * Returns a list of skin BAML streams for an assembly name, optionally narrowed to one named
 * resource.
 */
namespace branolix.m.UI.Skins {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;

	public interface ISkinBamlResolver {
		List<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName);
		List<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName, String resourceName);
	}
}
