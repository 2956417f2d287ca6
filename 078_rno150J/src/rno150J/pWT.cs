/*
 * D resets this state: t and m to 0, c, J and A to 4, new XAZ objects for pending and P, and e to
 * null.
 */
namespace rno150J
{
	internal class pWT
	{
		public int a;

		public long t;

		public long c;

		public long m;

		public long J;

		public long A;

		private XAZ pending;

		public XAZ P;

		public byte[] e;

		public void D()
		{
			this.t = 0L;
			this.c = 4L;
			this.m = 0L;
			this.J = 4L;
			this.A = 4L;
			this.pending = new XAZ();
			this.P = new XAZ();
			this.e = null;
		}
	}
}
