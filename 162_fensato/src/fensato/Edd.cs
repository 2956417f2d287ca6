using System.Runtime.CompilerServices;

namespace fensato
{
	/// <summary>
	/// A single shared marker for a user-type field whose bytes were null.
	/// </summary>
	sealed internal class Edd : DecodedValue
	{
		public static readonly Edd V = new Edd();

		private Edd()
		{

		}
	}
}
