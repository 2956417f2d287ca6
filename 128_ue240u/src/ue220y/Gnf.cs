using System.IO;

namespace ue220y {
	internal sealed class Gnf: MfI {
		private MfI source;
        private long remaining; // bytes remaining to read
        internal static int[] n;
        private bool closeSource = true; // whether to close the source stream when this one is disposed

		// IOExceptions may occur upon initialisation, but will be handed off and 
		// thrown upon subsequent method calls. This is necessary because constructor cannot
		// declare throws IOException
		private IOException deferredError = null;

		/// <summary>
		/// Initialises a stream over a range of another stream.
		/// </summary>
		///<remarks>
		///As a consequence of how this class is implemented, throws IOException some calls later than
		///other streams traditionally do.</remarks>
		/// <param name="stream">the stream from which to read</param>
		/// <param name="low">the offset in the stream from which to start reading</param>
		/// <param name="high">the number of bytes to read, or -1 to read until the end of the stream</param>
		/// <param name="closeUp">whether to close the source stream when this one is disposed</param>
		internal Gnf(MfI stream, long low, long high, bool closeUp) {
			source = stream;
			try {
				// A positioning call that lands anywhere but low counts as a failure and is kept
				// to be thrown on the first read.
				if (stream.hV(low) != low)
					deferredError = new IOException();
			}
			catch (IOException e) {
				deferredError = e;
			}
			this.remaining = high;
			closeSource = closeUp;
		}

		public override int Yt(byte[] b, int off, int len) {
			// Clamps len so copying never runs past the end of b.
			if (off + len > b.Length)
				len = b.Length - off;
			int j = 0;
			while (j < len) {
				int tmp = jf();
				if (tmp == -1)
					break;
				b[off++] = (byte)tmp;
				j++;
			}
			return j;
		}
		
		public override int jf() {
			if (deferredError != null)
				throw deferredError;
			// -1 means no limit, so reads pass straight through until the source ends.
			if (this.remaining==-1L) {
				return source.jf();
			}
			else {
                // The count drops before the source is read, so a byte the source fails to return
                // still uses up one unit of the range; for example with remaining 3 and a source
                // that ends after 1 byte, three calls return the byte and -1 twice, after which -1
                // is returned without touching the source.
                if (this.remaining > 0L) {
                    this.remaining--;
                    return source.jf();
				}
				else {
					return -1;
				}
			}
		}

		public override void jY() {
			// the underlying stream is only closed on request, because this is just a way to access a range of
			// a given stream, not necessarily to work on its (entire) own
			if(closeSource) source.jY();
		}
	}
}
