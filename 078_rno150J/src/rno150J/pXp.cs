/*
 * Plain holder of a short, a long and a byte array, all zero or null.
 */
using System.Data.Common;

namespace rno150J
{
	internal class pXp
	{
		public short l = 0;
		public long c = 0;
		public byte[] h = null;

		public pXp()
		{
		}
	}
}
