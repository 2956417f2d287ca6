/*
 * Forwards CyF byte writes to a vao's C method, and Be ends with a zero-length call flagged true.
 */
namespace ks230A {
	
	using System;
	
	internal sealed class vXb : CyF {
		private vao target;
		private bool closeTarget = false;
		public vXb(vao writer, bool closeWriter) {
			this.target = writer;
			this.closeTarget = closeWriter;
		}
		public override void pI(int value) {
			byte[] buffer = new byte[1];
			// Keeps only the low eight bits, so 300 becomes 44.
			buffer[0] = (byte) value;
			this.rQ(buffer, 0, 1);
		}
		public override void rQ(byte[] buffer, int offset, int count) {
			this.target.C(buffer, offset, count, false);
		}
		public override void Be() {
			try {
				this.target.C(lQv.dmd, 0, 0, true);
			}
			catch (Exception ex) {
				throw new Cgu(ex);
			}
			finally {
				// Inside finally, so the target is closed when requested even if the final call
				// throws.
				if (this.closeTarget) {
					this.target.AU();
				}
			}
		}
	}
}
