/*
 * Defines a mutable holder for two integers, set in constructor order, and a memberless class.
 */
using System.Collections.Concurrent;
using System.Resources;
using System.Runtime.CompilerServices;

namespace IsvToolInternal
{
	internal class IntPair
	{
		internal int First;

		internal int Second;

		internal IntPair(int first, int second)
		{
			this.First = first;
			this.Second = second;
		}
	}

	internal class Marker
	{
	}
}
