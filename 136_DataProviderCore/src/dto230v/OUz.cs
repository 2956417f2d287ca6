/*
 * Adapts an OjE to Wbk: every write passes through to OjE.Write with the last argument false, and
 * Close issues one empty write flagged true.
 */
using System;

namespace dto230v {
	internal sealed class OUz : Wbk {
		private OjE stream;
		private bool leaveOpen = false;

		public OUz(OjE stream, bool leaveOpen) {
			this.stream = stream;
			this.leaveOpen = leaveOpen;
		}
		public override void Write(int value) {
			{
				this.Write(new byte[] { (byte)value }, 0, 1);
			}
		}
		public override void Write(byte[] buffer, int offset, int count) {
			{
				stream.Write(buffer, offset, count, false);
			}
		}

		public override void Close() {
			try {
				// Any failure from this zero-length write is rethrown wrapped in OLS.
				stream.Write(new byte[0], 0, 0, true);
			} catch (Exception ex1) {
				throw new OLS(ex1);
			} finally {
				// This runs even when the write threw, and only when leaveOpen was true.
				if (leaveOpen) {
					stream.CloseAfterBufferReset();
				}
			}
		}
	}
}
