/*
 * Buffers a stream for the match finder. f sizes the array, l fills it, and Q advances one byte,
 * sliding data down and reading more when needed. Positions T and E are relative to base O, so y[O
 * + T] is the current byte.
 */
namespace eo230H
{
	 internal class LzInWindow
	{
		public byte[] y = null;
		private System.IO.Stream stream;
		private uint readLimit = 0;
		private bool streamEnded = false;
		private uint lastSafePosition = 0;
		public uint O = 0;
		public uint k = 0;
		public uint T = 0;
		private uint keepBefore = 0;
		private uint keepAfter = 0;
		public uint E = 0;
		/// <summary>
		/// Slides live data to the array start, keeping keepBefore bytes behind the current byte
		/// plus one more; O drops by the shift so O + T still indexes the same byte.
		/// </summary>
		public void p() {
			uint shift = O + T - keepBefore;
			if (shift != 0) {
				shift--;
			}
			uint count = O + E - shift;
			for (uint index = 0; index < count; index++)
			{
				this.y[index] = this.y[shift + index];
			}
			O -= shift;
		}
		public virtual void d() {
			while (true) {
				if (streamEnded) {
					return;
				}
				int free = 0 - (int)O + (int)k - (int)E;
				if (free == 0)
				{
					break;
				}
				int read = this.stream.Read(this.y, (int)(O + E), free);
				if (read == 0) {
					// At end of stream readLimit becomes the data end, clamped so that O plus it
					// stays within lastSafePosition.
					readLimit = E;
					uint end = O + readLimit;
					if (end > lastSafePosition)
					{
						readLimit = lastSafePosition - O;
					}
					streamEnded = true;
					break;
				}
				E += (uint)read;
				if (E >= (T + keepAfter))
				{
					readLimit = E - keepAfter;
				}
			}
		}
		private void ReleaseBuffer() {
			this.y = null;
		}
		public void f(uint before, uint after, uint extra) {
			keepBefore = before;
			keepAfter = after;
			uint size = (before + after) + extra;
			if (this.y == null || k != size) {
				this.ReleaseBuffer();
				k = size;
				this.y = new byte[k];
			}
			lastSafePosition = k - after;
		}
		public void V(System.IO.Stream input) {
			this.stream = input;
		}
		public void u() {
			this.stream = null;
		}
		public void l() {
			O = T = E = 0;
			streamEnded = false;
			this.d();
		}
		public void Q() {
			T++;
			if (T > readLimit) {
				uint end = O + T;
				if (end > lastSafePosition)
				{
					p();
				}
				this.d();
			}
		}
		public byte J(int offset) {
			return this.y[(O + T) + offset];
		}
		public uint H(int offset, uint distance, uint limit) {
			if (streamEnded) {
				if ((T + offset) + limit > E)
				{
					limit = E - (uint)(T + offset);
				}
			}
			distance++;
			uint start = ((O + T) + (uint)offset);
			uint length = 0;
			while (length < limit && this.y[start + length] == this.y[(start + length) - distance]) {
				length++;
			}
			return length;
		}
		public uint H() {
			return E - T;
		}
		/// <summary>
		/// Renumbers positions by delta without moving data, so O + T is unchanged; Msy passes -1
		/// and relies on unsigned wraparound.
		/// </summary>
		public void b(int delta) {
			O += (uint)delta;
			readLimit -= (uint)delta;
			T -= (uint)delta;
			E -= (uint)delta;
		}



	}
}
