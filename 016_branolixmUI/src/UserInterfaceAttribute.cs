using System;

namespace branolix.m.UI
{
    /// <summary>
    /// Marks an assembly as a user interface for UISearcher and UILoader. ID is the full name of
    /// the assembly's UserInterface class ("PackageName.Class"), Name the interface's display name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class UserInterfaceAttribute : Attribute
    {
        public UserInterfaceAttribute(string name, string id)
        {
            Name = name;
            ID = id;
        }

        public string Name { get; private set; }
        public string ID { get; private set; }
    }
}
