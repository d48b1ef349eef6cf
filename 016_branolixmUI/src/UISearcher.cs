using System;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Windows;
using Assemblies;

namespace branolix.m.UI
{
    /// <summary>
    /// UISearcher for searching C# user interfaces (UIs).
    /// <para>Use this class only if you know what you do, because it could be 
    /// very effective on slow computers and needs a lot of RAM.</para>
    /// </summary>
    [Serializable]
    public static class UISearcher
    {
        /// <summary>
        /// Searches the given C# assembly threat for user interfaces (UIs)
        /// </summary>
        /// <param name="assemblyPath">The assembly to analyze</param>
        /// <returns>Returns a UIInfo instance, 
        /// when the assemblyPath is pointing to an compiled user interface and
        /// returns null, when the assembly is no compiled user interface</returns>
        public static UIInfo IsUI(string assemblyPath)
        {
            AppDomain searcherDomain = AppDomain.CreateDomain(StringResolver.Get(396));
            searcherDomain.SetData(StringResolver.Get(431), assemblyPath);
            // DoCallBack runs SearchUserInterface inside the new domain, so the plug-in assembly
            // is loaded there and not into the calling domain, which could not unload it.
            searcherDomain.DoCallBack(SearchUserInterface);
            // The result must be read before Unload; data stored in the domain is gone afterwards.
            object receiver = searcherDomain.GetData(StringResolver.Get(456));
            // Unloading the domain also unloads the loaded plug-in assembly and frees its memory.
            AppDomain.Unload(searcherDomain);

            // Path, Directory and PreviewImagePath are set here in the calling domain, because the
            // callback fills in only Name and ID.
            if (receiver != null)
            {
                (receiver as UIInfo).Path = assemblyPath;
                (receiver as UIInfo).Directory = Path.GetDirectoryName(assemblyPath);
                (receiver as UIInfo).PreviewImagePath = System.IO.Path.Combine((receiver as UIInfo).Directory, StringResolver.Get(479));
                return receiver as UIInfo;
            }
            else
                return null;
        }


        private static void SearchUserInterface()
        {
            // Clearing the slot first means that a failed load or an assembly without the
            // attribute reads back as null.
            AppDomain.CurrentDomain.SetData(StringResolver.Get(456), null);
            try
            {
                var document = Assembly.LoadFrom((AppDomain.CurrentDomain.GetData(StringResolver.Get(431)) as string));
                // Only the first UserInterfaceAttribute is used; any further ones are ignored.
                var attribute = document.GetCustomAttributes(typeof(UserInterfaceAttribute), true).FirstOrDefault() as UserInterfaceAttribute;

                if (attribute != null)
                {
                    AppDomain.CurrentDomain.SetData(StringResolver.Get(456), new UIInfo
                        {
                            Name = attribute.Name,
                            ID = attribute.ID,
                        });
                }
            }
            
            catch
            {
                // Exception catching is important, if UI has missing dependencies
            }
        }
    }
}
