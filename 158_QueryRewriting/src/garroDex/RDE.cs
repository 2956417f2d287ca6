/*
 * Forwards niw byte writes to an RYn target through X with a false flag, while tA makes a final
 * zero-length X call flagged true and wraps any failure in nfH.
 */
using System;

namespace garroDex {
	sealed class RDE : niw {
		RYn	target;
		bool	ownsTarget = false;

		public RDE(RYn writer, bool owns) {
			target = writer;
			ownsTarget = owns;
		}
		public override void HP(int value) {
			RDE self = this;
			byte[] single = new byte[1];
			// The cast keeps only the low 8 bits, so 0x1FF is written as 0xFF.
			single[0] = (byte)value;
			self.lR(single, 0, 1);
		}
		public override void lR(byte[] buffer, int offset, int count) {
			target.X(buffer, offset, count, false);
		}
		public override void tA() {
			try {
				target.X(EqO.dlh, 0, 0, true);
			}
			catch (Exception ex) {
				throw new nfH(ex);
			}
			finally {
				// Runs even when X throws, so an owned target still gets wn.
				if(ownsTarget)
					target.wn();
			}
		}
	}
}
