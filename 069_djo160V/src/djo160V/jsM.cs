/*
 * Holds a list of byte arrays, created empty by the constructor.
 */
using System.Collections.Generic;

namespace djo160V
{
	internal class jsM
	{
		private List<byte[]> buffers;

		public jsM()
		{
			this.buffers = new List<byte[]>();
		}
	}
}
