/*
 * Forwards written bytes to the channel, then on finish sends a zero-length write flagged true and
 * optionally calls ly.
 */
using System;

namespace ruo240C {
	sealed class lis : RdU {
		
		NGz			channel;
		bool		closeOnFinish = false;

		public			lis(NGz channel, bool closeOnFinish)
		{
			this.channel = channel;
			this.closeOnFinish = closeOnFinish;
		}

		public override	void		Zg(int value)		{				
			// Casting to byte keeps only the low eight bits of value.
			lB(new byte[] { (byte) value }, 0, 1);
		}
		
		public override void lB(byte[] buffer, int offset, int count) {				
			channel.A(buffer, offset, count, false);			
		}
		
		public override	void ssa() {
			try {
				channel.A(RlF.s, 0, 0, true);
			}
			catch (Exception e) {
				throw new lJP(e);
			}
			finally {
				// Runs even if the final write throws.
				if (closeOnFinish)
					channel.ly();
			}
		}
	}
}
