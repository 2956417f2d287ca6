/*
 * Plain holder that pairs a pWZ with a string.
 */
using System.Data.Common;

namespace rno150J
{
	internal class pXX
	{
		public pWZ q;
		public string v;
		public pXX()
		{
		}
	}
}
