/*
 * Holds two mutable integers as public fields, with no behavior of its own.
 */
using System.Data.Common;

namespace DriverCore
{
	internal sealed class IntPair
	{
		public int First;

		public int Second;
	}
}
