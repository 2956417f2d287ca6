/*
 * Forwards written bytes to an NsG sink, then on Wh sends one empty call flagged true, wrapping
 * failures in xGd, and calls EP on the sink if requested.
 */
using System;

namespace dxo230F
{
	internal sealed class NCu : xeA
	{
		public NCu(NsG ns, bool a)
		{
			this.sink = ns;
			this.closeSink = a;
		}
		public override void LX(int b)
		{
			NCu nc = this;
			byte[] b2 = new byte[1];
			// The cast keeps only the low eight bits, so 300 is written as 44.
			b2[0] = (byte)b;
			nc.sT(b2, 0, 1);
		}
		public override void sT(byte[] array, int offset, int count)
		{
			this.sink.E(array, offset, count, false);
		}
		public override void Wh()
		{
			try
			{
				try
				{
					this.sink.E(kFs.dmo, 0, 0, true);
				}
				catch (Exception ex)
				{
					throw new xGd(ex);
				}
			}
			finally
			{
				// Being in finally, EP still runs when the final call throws.
				bool flag = this.closeSink;
				if (flag)
				{
					sink.EP();
				}
			}
		}
		private NsG sink;
		private bool closeSink = false;
	}
}
