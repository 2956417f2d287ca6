/*
 * Encodes a string into bytes with the system default encoding.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class ByteUtil
	{
		public static byte[] ToBytes(string b)
		{
			byte[] c = TextUtil.GetBytes(b, null);
			return c;
		}
	}
}
