/*
 * An attribute taking one string, which its constructor ignores and never stores.
 */
using System;
using System.Reflection;


namespace AssemblyMetadata
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute (String str)
        {
           
        }
    }
}
