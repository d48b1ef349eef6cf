namespace Singletons
{
	internal struct Codes
	{
		public const int CodeFirst = 256;

		public const int CodeSecond = 264;

		/// <summary>
		/// Equals CodeFirst because key-down opens the keyboard message range.
		/// </summary>
		public const int CodeThird = 256;

		public const int CodeFourth = 257;
	}
}
