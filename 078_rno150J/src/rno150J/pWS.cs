/*
 * Holder of public fields with defaults: zeros, an empty string, and byte arrays of lengths 16, 20
 * and 32.
 */
namespace rno150J
{
	internal class pWS
	{
		public long c = 0;
		public short b = 0;
		public byte k = 0;
		public string t = "";
		public int R = 0;
		public byte d = 0;
		public byte[] w = new byte[16];
		public byte[] N = new byte[20];
		public byte n = 0;
		public byte[] Q = new byte[32];
		public pWS()
		{
		}
	}
}
