/*
 * Holds two public, mutable integers that start at zero and are never validated.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using EvdeFen;
using fx230n;

namespace fx230n
{
	internal sealed class IntPair
	{
		public int First;

		public int Second;
	}
}
