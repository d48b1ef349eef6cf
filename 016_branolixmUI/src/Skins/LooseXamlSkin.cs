using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace branolix.m.UI.Skins
{
	/// <summary>
	/// A skin kept as a loose XAML file whose root is a ResourceDictionary.
	/// </summary>
	public class LooseXamlSkin : Skin
	{
		private readonly string xamlFile;

		public LooseXamlSkin(string xamlFile)
		{
			this.xamlFile = xamlFile;
		}

		protected override List<ResourceDictionary> LoadResources()
		{
			using (FileStream fs = new FileStream(xamlFile, FileMode.Open, FileAccess.Read))
			{
				return new List<ResourceDictionary> { (ResourceDictionary)XamlReader.Load(fs) };
			}
		}
	}
}
