/*
 * Plain holder of a pWZ, numeric fields and two byte arrays.
 */
namespace rno150J
{
	internal class pXJ
	{
		public pWZ c;
		public short v;
		public byte h;
		public byte[] cnn;
		public byte R;
		public byte[] f;
	}
}
