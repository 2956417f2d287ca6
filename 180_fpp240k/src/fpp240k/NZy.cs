/*
 * Splits an incoming byte stream into whole protocol messages. Each message starts with a 5-byte
 * header, a type byte followed by a 4-byte length, and then its body is read into a pooled NTL
 * buffer. Partial headers and bodies carry over between calls, and completed messages wait in a
 * FIFO queue read through K and m. R or @as drop all queued and partial state.
 */
using System;

namespace fpp240k {
	internal class NZy {
		byte[] header;
		int headerLength;

		NsG pool = new NsG(1024, 8192, 65536);
		System.Collections.Generic.Queue<NTL> messages = new System.Collections.Generic.Queue<NTL>();
		NTL current;
		int expectedLength;

		public NZy() {
			header = new byte[5];
			headerLength = 0;
			this.expectedLength = -1;
		}

		private int MessageLength() {

			if (headerLength < 5) {
				return -1;
			}

			int declared = NAD.J(header, 1);

			if (declared < 4 || declared == Int32.MaxValue) {
				throw new System.IO.InvalidDataException("Invalid protocol message length: " + declared);
			}

			// The declared length counts its own 4 bytes but not the type byte, so a declared 8
			// gives a 9-byte message. Rejecting Int32.MaxValue keeps the +1 from overflowing.
			int length = declared + 1;
			return length;
		}

		private int FillHeader(byte[] buffer, int offset, int count) {
			int copied = Math.Min(header.Length - headerLength, count);
			NfJ.p(buffer, offset, header, headerLength, copied);
			headerLength += copied;
			return copied;
		}

		private void Complete(bool singleByte) {
			FF(singleByte);
		}

		protected internal virtual int FF(bool singleByte) {
			int length;

			if (singleByte) {
				this.messages.Enqueue(this.current.q(1));
				length = 1;
			} else {
				this.messages.Enqueue(this.current);
				length = this.current.I();
			}

			// Clearing the header and expected length lets the next byte start a fresh message.
			this.expectedLength = -1;
			header[0] = 0;
			header[1] = 0;
			header[2] = 0;
			header[3] = 0;
			header[4] = 0;
			headerLength = 0;
			this.current = null;
			return length;
		}

		protected internal virtual void si(byte[] buffer, int offset, int count, bool singleByte) {
			int remaining = count;

			if (this.expectedLength == -1) {
				// A header can arrive split across calls: with 3 header bytes already held and
				// count 10, FillHeader copies only the 2 bytes still missing.
				int toHeader = singleByte ? 1 : count < 5 ? count : 5;
				toHeader = this.FillHeader(buffer, offset, toHeader);
				offset += toHeader;
				remaining -= toHeader;
				this.expectedLength = singleByte ? 1 : this.MessageLength();

				// The header is still incomplete, and the next call resumes filling it.
				if (this.expectedLength == -1) {
					return;
				}

				this.current = this.pool.R(this.expectedLength);
				this.current.O(header, 0, headerLength);
			}

			int missing = this.expectedLength - this.current.I();

			if (remaining <= missing) {
				this.current.O(buffer, offset, remaining);

				if (this.current.I() < this.expectedLength) {
					return;
				}

				Complete(singleByte);
			} else {

				if (missing > 0) {
					this.current.O(buffer, offset, missing);
				}

				Complete(singleByte);
				remaining -= missing;

				if (remaining > 0) {
					// Leftover bytes start the next message and are always framed with a header.
					// For example, 12 bytes holding a 9-byte message leave 3 bytes that begin a
					// new header, which then waits for 2 more.
					this.si(buffer, offset + missing, remaining, false);
				}
			}
		}

		protected internal virtual void @as() {
			this.messages.Clear();
			this.current = null;
			this.expectedLength = -1;
			Array.Clear(header, 0, header.Length);
			headerLength = 0;
			this.J();
		}

		protected internal int K() {
			int count = this.messages.Count;
			return count;
		}

		protected internal NTL m() {
			// Returns null rather than throwing when no complete message is queued.
			NTL message = this.messages.Count == 0 ? null : this.messages.Dequeue();
			return message;
		}

		protected internal long n() {
			long size = this.pool.d();
			return size;
		}

		public void O(byte[] buffer, int offset, int count) {
			this.si(buffer, offset, count, false);
		}

		public void R() {
			this.@as();
		}

		public void J() {
			this.pool.p();
		}
	}
}
