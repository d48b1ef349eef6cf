/*
 * Exposes one shared Singleton object through a static read-only field.
 */
namespace Sentinels {
	internal sealed class Singleton {
		/// <summary>
		/// Built during type initialization; the reference cannot be reassigned.
		/// </summary>
		protected internal static readonly Singleton Instance = new Singleton();
	}
}
