using System;
using System.Reflection;
using System.Windows;

// Allgemeine Informationen über eine Assembly werden über die folgenden 
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
//die mit einer Assembly verknüpft sind.
[assembly: AssemblyVersion("1.0.0.0")]
namespace Bootstrap
{
    public class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute(string str) { } }
}
