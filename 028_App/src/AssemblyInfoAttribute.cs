/*
 * Defines an attribute whose constructor takes a string and discards it.
 */
namespace App {
	public class AssemblyInfoAttribute : System.Attribute {
		public AssemblyInfoAttribute(string str) {}
	}
}
