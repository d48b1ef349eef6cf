using System;
using System.Reflection;

[assembly: AssemblyVersion("2.6.1.0")]

namespace App {
	public class AssemblyInfoAttribute : Attribute {	
		public AssemblyInfoAttribute(string str) {}
	}
}
