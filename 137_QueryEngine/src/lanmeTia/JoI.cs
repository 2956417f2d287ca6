using System.IO;

namespace lanmeTia {
	/// <summary>
	/// This class implements a stream filter for reading compressed data in the zlib format.
	/// It checks the zlib header and verifies the Adler-32 checksum of the decompressed data.
	/// </summary>
	internal sealed class JoI : JkH {


		/// <summary>
		/// Creates a new input stream that reads the zlib header automatically.
		/// </summary>
		/// <param name="input">
		/// The stream to read the input from.
		/// </param>
		public JoI(Ul input) : this(input, true) {
		}


		// flag indicating whether we've read the ZLIB header
		private bool headerRead = false;


		/// <summary>
		/// Creates a new input stream
		/// </summary>
		/// <param name="input">
		/// The stream to read the input from.
		/// </param>
		/// <param name="autoInitialize">
		/// <code> true </code> if the input stream should read the zlib header right away.
		/// </param>
		public JoI(Ul input, bool autoInitialize) : base(input, new JMw(), 4096) {
			this.adler = new JJY();
			bool manual = !autoInitialize;
			if (!manual) {
				// automatic, read ZLIB header preamble
				v();
			}
		}


		// read ZLIB preamble
		public void v() { 
			// read the first byte of the header
			int cmf = this.N.uJ();
			bool ok = !(cmf == -1);
			if (!ok) {
				// premature EOS or decoding error
				throw new IOException("The ZLIB header is invalid.");
			}
			// read the second byte of the header
			int flags = this.N.uJ();
			ok = !(flags == -1);
			if (!ok) {
				// premature EOS or decoding error
				throw new IOException("The ZLIB header is invalid.");
			}
			// the low 4 bits of the first byte give the compression method, 8 is deflate
			ok = (cmf & 15) == 8;
			if (!ok) {
				throw new IOException("Unsupported compression algorithm, or stream is not in zlib format.");
			}
			// the high 4 bits give the window size, which may be at most 7
			ok = cmf <= 127;
			if (!ok) {
				throw new IOException("Unsupported LZ77 window size.");
			}
			// bit 5 of the second byte indicates that a dictionary is in use
			ok = !((flags & 32) == 32);
			if (!ok) {
				// we do not support dictionaries
				throw new IOException("Dictionaries are not supported.");
			}
			// The two bytes, read as a big-endian number, must be a multiple of 31. For example,
			// 0x78 0x9C gives 30876, which is 31 × 996.
			ok = (((cmf << 8) + flags) % 31) == 0;
			if (!ok) {
				// the FCHECK value tell us whether we are reading a valid ZLIB header
				throw new IOException("FCHECK value is incorrect.");
			}
			// we've read two bytes
			J += 2;
			// This is set only after every check passes, so after a failed header the next read
			// tries to parse the following bytes as a header.
			this.headerRead = true;
		}

		/// <summary>
		/// Reads decompressed data into the provided buffer.
		/// </summary>
		/// <param name="buffer">
		/// A byte buffer.
		/// </param>
		/// <param name="offset">
		/// Offset of where we should start reading.
		/// </param>
		/// <param name="count">
		/// Number of bytes we want to read.
		/// </param>
		/// <returns>
		/// Number of bytes actually read.
		/// </returns>
		public override int g(byte[] buffer, int offset, int count) {
			// With autoInitialize false the header is read lazily on the first read. Once it
			// validates, it is never read again.
			bool ready = this.headerRead;
			if (!ready) {
				// read ZLIB header preamble
				v();
			}
			// get the decompressed data
			int read = base.g(buffer, offset, count);
			// Only bytes actually returned feed the checksum. A zero or negative count leaves it
			// unchanged.
			bool gotData = read > 0;
			if (gotData) {
				// update the adler check sum
				this.adler.i(buffer, offset, read);
			}
			return read;
		}

		/// <summary>
		/// Ensures that the Adler-32 checksum is correct.
		/// </summary>
		protected internal override void eh() {
			// read the Adler-32 check sum
			byte[] expected = this.S(checksumLength);
			byte[] actual = this.adler.sX();
			// Bytes read from the stream are compared in order against sX. The first mismatch
			// throws Ze with code 127.
			for (int i = 0; i < expected.Length; i++) {
				bool same = expected[i] == actual[i];
				if (!same) {
					throw new Ze(127, "The Adler-32 checksum is incorrect.");
				}
			}
		}

		private JJY adler;
		private static int checksumLength = 4;

	}
}
