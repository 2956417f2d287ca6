/*
 * Keeps a byte window over a stream for match finding. Bytes before the cursor are kept for
 * back-references, and bytes after it are read ahead. Call Initialize, then SetStream, then Reset,
 * which fills the buffer. Advance moves the cursor one byte and, once past limit, slides kept data
 * to the front and refills. Position is the buffer index of cursor 0, so Position + Cursor is the
 * current byte and Position + Available is the end of the data read.
 */
#pragma warning disable
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;
using dppx24F9;
namespace Aggregates {
	internal class SlidingWindow {
		private System.IO.Stream reader; 
		private uint limit;
		private bool endOfStream;
		private uint safeLimit; // (bufferSize - numReservedBytes)
		public uint Position;
		public uint WindowSize;
		public uint Cursor;
		private uint reserveBefore;
		private uint reserveAfter;
		public uint Available;
		public byte[] Buffer = null;

		public void Slide() {
			// Position may wrap below zero as a uint; the sums stay correct modulo 2^32. With
			// Position 0, Cursor 100, Available 120 and reserveBefore 40, offset is 59. Bytes
			// 59..119 then move to 0..60, and Position + Cursor becomes 41.
			uint offset = Position + this.Cursor - this.reserveBefore;
			if (offset != 0) {
				offset--;
			}

			uint count = Position + Available - offset;

			for (uint index = 0; index < count; index++) {
				this.Buffer[index] = this.Buffer[offset + index];
			}
			Position -= offset;
		}

		public virtual void FillBuffer() {
			if (endOfStream) {
				return ;
			}

			while(true) {

				// Reads only up to the window end, and a short read loops again. On a zero read,
				// limit is capped so the cursor stops at safeLimit.
				int size = 0 - (int)Position + (int)WindowSize - (int)Available;

				if (size == 0) {
					break ;
				}

				int read = reader.Read(this.Buffer, (int)(Position + Available), size);

				if (read == 0) {
					limit = Available;
					uint end = Position + limit;

					if (end > this.safeLimit) {
						limit = this.safeLimit - Position;
					}
					endOfStream = true;
					break ;
				}
				Available += (uint)read;

				// limit leaves reserveAfter bytes of look-ahead beyond the cursor.
				if (Available >= this.Cursor + reserveAfter) {
					limit = Available - reserveAfter;
				}
			}
		}

		private void ReleaseBuffer() {
			this.Buffer = null;
		}

		public void Initialize(uint before, uint after, uint extra) {
			this.reserveBefore = before;
			reserveAfter = after;
			uint size = before + after + extra;

			if (this.Buffer == null || WindowSize != size) {
				ReleaseBuffer();
				WindowSize = size;
				this.Buffer = new byte[WindowSize];
			}
			this.safeLimit = WindowSize - after;
		}

		public void SetStream(System.IO.Stream stream) {
			reader = stream;
		}

		public void CloseStream() {
			reader = null;
		}

		public void Reset() {
			Position = 0;
			this.Cursor = 0;
			Available = 0;
			endOfStream = false;
			FillBuffer();
		}

		public void Advance() {
			this.Cursor++;

			if (this.Cursor > limit) {
				uint end = Position + this.Cursor;

				if (end > this.safeLimit) {
					Slide();
				}
				FillBuffer();
			}
		}

		public byte PeekByte(int offset) {
			byte value = this.Buffer[(uint)((long)(Position + this.Cursor) + offset)];
			return value;
		}

		public uint FindMatchLength(int offset, uint distance, uint maxLength) {
			if (endOfStream) {
				if ((long)this.Cursor + offset + maxLength > Available) {
					maxLength = (uint)(Available - ((long)this.Cursor + offset));
				}
			}
			// The comparison looks distance + 1 bytes back, so distance 0 means the previous byte.
			// At end of stream, maxLength is first clipped to the bytes actually read.
			distance++;
			uint start = Position + this.Cursor + (uint)offset;
			uint length = 0;

			while(length < maxLength && this.Buffer[start + length] == this.Buffer[start + length - distance]) {
				length++;
			}
			uint result = length;
			return result;
		}

		public uint GetRemaining() {
			uint remaining = Available - this.Cursor;
			return remaining;
		}

		public void Skip(int count) {
			// Position moves forward while the other counters move back by count, so the indices
			// Position + Cursor and Position + Available stay the same. With Position 0, Cursor 10
			// and count 4, they become 4 and 6.
			Position += (uint)count;
			limit -= (uint)count;
			this.Cursor -= (uint)count;
			Available -= (uint)count;
		}
	}
}
