/*
 * Sets the assembly version and the interface registration, and declares an attribute that ignores
 * its string.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("2.6.1.0")]
[assembly: branolix.m.UI.UserInterface("branolix.FrontFace.Default", "branolix.FrontFace.Default.Main")]

namespace App {
	public class AssemblyInfoAttribute : Attribute {	
		public AssemblyInfoAttribute(string str) {}
	}
}
