/*
 * Header record of six numeric fields; pWM keeps one and tests its w.
 */
namespace rno150J
{
	internal class pWY
	{
		public short G;
		public short w;
		public int r;
		public int V;
		public short f;
		public byte e;

		public pWY()
		{
		}
	}
}
