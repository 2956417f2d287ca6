/*
 * Forwards every write to a wrapped target through U with a false flag, and finishing sends one
 * zero-count U call with true, then UH when closeTarget is set.
 */
using System;

namespace ljo230d
{
	internal sealed class Svt: mDI {
		private SHx target;
		private bool closeTarget = false;

		public Svt(SHx target, bool closeTarget) {
			this.target = target;
			this.closeTarget = closeTarget;
		}

		public override void jj(int value) {
			// An unchecked cast keeps only the low eight bits, so 258 is sent as 2.
			this.tu(new byte[] { (byte)value }, 0, 1);
		}

		public override void tu(byte[] buffer, int offset, int count) {
			this.target.U(buffer, offset, count, false);
		}

		public override void Zp() {
			try {
				this.target.U(IWl.E, 0, 0, true);
			} catch (Exception ex) {
				// Any failure in the final call is rethrown wrapped in SSP.
				throw new SSP(ex);
			} finally {
				// This runs even when the final call throws.
				if (this.closeTarget) {
					this.target.UH();
				}
			}
		}
	}
}
