/*
 * Shared marker V for a named field whose bytes were null.
 */
using System.Runtime.CompilerServices;

namespace fensato
{
	sealed internal class NullFieldValue : DecodedValue
	{
		public static readonly NullFieldValue V = new NullFieldValue();

		private NullFieldValue()
		{

		}
	}
}
