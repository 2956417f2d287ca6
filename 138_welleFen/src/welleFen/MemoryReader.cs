/*
 * Reads from a byte array, or from e bytes of it starting at c.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class MemoryReader : CRy
	{
		internal MemoryReader(byte[] b) : base(new System.IO.MemoryStream(b))
		{
		}

		internal MemoryReader(byte[] b, int c, int e) : base(new System.IO.MemoryStream(b, c, e))
		{
		}
	}
}
