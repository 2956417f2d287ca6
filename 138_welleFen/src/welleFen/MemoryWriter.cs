/*
 * Hands out the bytes produced by the inherited pX through GetBytes.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class MemoryWriter : CRy
	{
		public byte[] GetBytes()
		{
			byte[] c = this.pX();
			return c;
		}
	}
}
