/*
 * Forwards written bytes to the sink's t with a false flag, while ffC sends one zero-length call
 * flagged true and then calls gb when constructed with release set.
 */
using System;
using belmelia;
namespace belmelia
{
	internal sealed class dSW:AFz
	{
		private IvK target;
		private bool releaseTarget=false;
		public dSW(IvK sink, bool release)
		{
			this.target=sink;
			this.releaseTarget=release;
		}
		public override void HQ(int value)
		{
			dSW self=this;
			byte[] buffer=new byte[1];
			// The cast keeps only the low eight bits, so 0x1FF is written as 0xFF.
			buffer[0]=(byte)value;
			self.UU(buffer, 0, 1);
		}
		public override void UU(byte[] buffer, int offset, int count)
		{
			this.target.t(buffer, offset, count, false);
		}
		public override void ffC()
		{
			try
			{
				try
				{
					this.target.t(Adv.efw, 0, 0, true);
				}
				catch (Exception ex)
				{
					// A failure of the final call surfaces wrapped in dWA.
					throw new dWA(ex);
				}
			}
			finally
			{
				// gb still runs when the final call throws.
				bool keepOpen=!this.releaseTarget;
				if (!keepOpen)
				{
					this.target.gb();
				}
			}
		}
	}
}
