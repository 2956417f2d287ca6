/*
 * Holds two mutable integers in public fields of one shared reference-type object.
 */
using System.Runtime.CompilerServices;

namespace RuntimeSupport
{
	internal sealed class IntPair
	{
		public int First;

		public int Second;
	}
}
