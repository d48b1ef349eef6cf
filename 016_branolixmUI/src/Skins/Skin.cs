using System.Collections.Generic;
using System.Windows;

namespace branolix.m.UI.Skins
{
	/// <summary>
	/// A set of resource dictionaries that Load merges into the application's resources and
	/// Unload takes out again.
	/// </summary>
	public abstract class Skin
	{
		private readonly List<ResourceDictionary> resources = new List<ResourceDictionary>();

		public void Load()
		{
			foreach (ResourceDictionary dictionary in LoadResources())
			{
				resources.Add(dictionary);
				Application.Current.Resources.MergedDictionaries.Add(dictionary);
			}
		}

		public void Unload()
		{
			foreach (ResourceDictionary dictionary in resources)
				Application.Current.Resources.MergedDictionaries.Remove(dictionary);
			resources.Clear();
		}

		/// <summary>
		/// Reads the skin's dictionaries; each must be read completely before this returns.
		/// </summary>
		protected abstract List<ResourceDictionary> LoadResources();
	}
}
