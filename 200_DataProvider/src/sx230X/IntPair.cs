/*
 * Holds two integers as a mutable pair, exposed as public fields without checks.
 */
using System.Security.Cryptography;

namespace sx230X
{
	internal sealed class IntPair
	{
		public int First;
		public int Second;
	}
}
