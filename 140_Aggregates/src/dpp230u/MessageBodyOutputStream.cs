/*
 * Forwards written bytes to the wrapped writer with a false flag; xa makes one zero-length call
 * with true, then optionally calls bM.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Web;

namespace dpp230u {
	sealed class MessageBodyOutputStream : Url {
		WqV writer;
		bool closeWriter = false;
		public MessageBodyOutputStream(WqV target, bool closeTarget) {
			writer = target;
			closeWriter = closeTarget;
		}

		public override void he(int value) {
			byte[] buffer = new byte[1];
			// The cast keeps only the low eight bits, so 300 is written as 44.
			buffer[0] = (byte) value;
			Co(buffer, 0, 1);
		}

		public override void Co(byte[] buffer, int offset, int count) {
			writer.U(buffer, offset, count, false);
		}

		public override void xa() {
			try {
				writer.U(BOO.R, 0, 0, true);
			}	catch (Exception e) {
				throw new UmF(e);
			} finally {
			// bM runs even when the final call throws, but only if closeTarget was true.
			bool keepOpen = !closeWriter;
			if (!keepOpen) {
				writer.bM();
			}}
		}
	}
}
