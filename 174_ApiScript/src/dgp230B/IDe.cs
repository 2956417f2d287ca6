/*
 * Forwards kMF writes to an IQO channel with a false flag; Keu sends an empty write flagged true
 * and wraps any failure in Ibk.
 */
using System;
namespace dgp230B
{
	internal sealed class IDe : kMF
	{
		public IDe(IQO channel, bool closeChannel)
		{
			this.channel = channel;
			this.closeChannel = closeChannel;
		}

		public override void Bx(int num)
		{
			this.HZ(new byte[]
			{
				(byte)num
			}, 0, 1);
		}

		public override void HZ(byte[] bytes, int ofst, int count)
		{
			this.channel.b(bytes, ofst, count, false);
		}

		public override void Keu()
		{
			try
			{
				this.channel.b(vZv.eam, 0, 0, true);
			}
			catch (Exception inner)
			{
				throw new Ibk(inner);
			}
			finally
			{
				// This runs even when the final write throws, so Po is still called whenever
				// closeChannel was set.
				if (this.closeChannel)
				{
					this.channel.Po();
				}
			}
		}

		private IQO channel;

		private bool closeChannel = false;
	}
}
