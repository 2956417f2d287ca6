/*
 * Strips a PEM CMS wrapper from a stream of packets fed one at a time to ProcessPemInput. The
 * first bytes are compared with BeginMarker, buffering across packets if needed. Input that does
 * not start with the marker passes through unchanged. Otherwise everything after the marker is
 * body until a '-' near the end of a packet starts the footer. After each call the body slice is
 * read through GetOutputBuffer, GetOutputOffset and GetOutputLength, and it may point into the
 * caller's packet, into a copy, or at an empty array.
 */
using System;
namespace QueryEngine {
	internal sealed class PemCmsReader {

		/// <summary>
		/// Returns the underlying data structure used to store data
		/// </summary>
		public byte[] GetOutputBuffer() {
			// The reference is returned without copying and may be the caller's own packet.
			var b = outputBuffer;
			return b;
		}

		/// <summary>
		/// Returns the start of the data in the byte array
		/// </summary>
		public int GetOutputOffset() {
			int m = outputOffset;
			return m;
		}

		/// <summary>
		/// Returns the length of the data in the byte array
		/// </summary>
		public int GetOutputLength() {
			int m = outputLength;
			return m;
		}

		/// <summary>
		/// Returns whether or not the CMS header has been found
		/// </summary>
		public bool HasFinished() {
			// Reports headerFound, which turns true when the begin marker is seen, not when the
			// footer arrives.
			bool b = headerFound;
			return b;
		}

		/// <summary>
		/// Searches for the PEM CMS header and footer. Leaves only CMS data in the
		/// output buffer. Returns true when output is available. Returns false when
		/// the input does not start with a CMS header and the packet is to be used as is.
		/// </summary>
		/// <param name="buffer">The input packet</param>
		/// <param name="offset">The offset of the data in the packet</param>
		/// <param name="count">The length of the data in the packet</param>
		public bool ProcessPemInput(byte[] buffer, int offset, int count) {
			var b = false;
			if (awaitingHeader) {
				// BeginMarker is 19 bytes long. With 7 bytes already pending, 12 more are needed,
				// capped by count.
				int needed = PemCmsReader.BeginMarker.Length - pending.Length();
				needed = (count >= needed ? needed : count);
				pending.AppendRange(buffer, offset, offset + needed);
				if (ByteBuffer.StartsWithBytes(PemCmsReader.BeginMarker, pending.ToArray())) {
					// A prefix of the marker has been seen but is incomplete. The early return
					// skips the Clear below, so the bytes wait for the next packet while the
					// output is empty.
					if (pending.Length() == PemCmsReader.BeginMarker.Length) {
						headerFound = true;
						awaitingHeader = false;
						pending.Clear();
						outputBuffer = buffer;
						// offset and count move past the marker, so the footer search below sees
						// only body bytes.
						outputOffset = (offset += needed);
						outputLength = (count -= needed);
						b = true;
					} else {
						outputBuffer = SessionBase.EmptyBytes;
						outputLength = (outputOffset = 0);
						return true;
					}
				} else {
					awaitingHeader = false;
					// If all the pending bytes came from this packet, false tells the caller to
					// use the packet as it is. Otherwise, bytes buffered from earlier packets must
					// be returned together with the rest of this one.
					if (needed == pending.Length()) {
						b = false;
					} else {
						pending.AppendRange(buffer, offset + needed, offset + count);
						outputBuffer = pending.ToArray();
						outputOffset = 0;
						outputLength = outputBuffer.Length;
						b = true;
					}
				}
				pending.Clear();
			}
			// A footer candidate began in an earlier packet, so all further input joins it and no
			// body is produced.
			if (headerFound && pending.Length() > 0) {
				pending.AppendRange(buffer, offset, offset + count);
				if (pending.Length() > PemCmsReader.EndMarker.Length) {
					byte[] trailing = pending.SliceFrom(PemCmsReader.EndMarker.Length);
					for (int index = 0; index < trailing.Length; index++) {
						// Anything after the marker length must be a space, tab, CR or LF.
						if (!(trailing[index] == 32) && !(trailing[index] == 9) && !(trailing[index] == 13) && !(trailing[index] == 10)) {
							throw new CertificateException(10000, "Invalid PEM data.");
						}
					}
					// pending is cut back to the marker length, so later packets keep being
					// checked.
					pending.RemoveFrom(PemCmsReader.EndMarker.Length);
				} else {
					// Not enough data is available to determine whether or not this packet
					// contains a CMS footer. We can't suggest anything and must
					// allow the code to try again with another packet.
					outputBuffer = SessionBase.EmptyBytes;
					outputOffset = (outputLength = 0);
					return true;
				}
				outputBuffer = SessionBase.EmptyBytes;
				outputOffset = (outputLength = 0);
				return true;
			} else if (headerFound) {
				// Only the last EndMarker.Length + 8 bytes, which is 25, are searched. With offset
				// 0 and count 100 the search starts at 75, and the earlier bytes are treated as
				// body.
				int start = System.Math.Max(offset, offset + count - PemCmsReader.EndMarker.Length - 8);
				for (int position = start; position < offset + count; position++) {
					// The first '-' starts the footer: it and everything after it go to pending,
					// and the bytes before it are returned as body.
					if (buffer[position] == 45) {
						pending.AppendRange(buffer, position, offset + count);
						if (pending.Length() > PemCmsReader.EndMarker.Length) {
							byte[] trailing = pending.SliceFrom(PemCmsReader.EndMarker.Length);
							for (int index = 0; index < trailing.Length; index++) {
								if (!(trailing[index] == 32) && !(trailing[index] == 9) && !(trailing[index] == 13) && !(trailing[index] == 10)) {
									throw new CertificateException(10000, "Invalid PEM data.");
								}
							}
							pending.RemoveFrom(PemCmsReader.EndMarker.Length);
						}
						outputBuffer = buffer;
						outputOffset = offset;
						outputLength = position - offset;
						return true;
					}
				}
			}
			// True when the header was just found and no footer appeared. False when the packet
			// passes through unchanged.
			return b;
		}

		bool awaitingHeader = true;
		bool headerFound = false;
		byte[] outputBuffer = null;
		int outputOffset = 0;
		int outputLength = 0;
		ByteBuffer pending = new ByteBuffer();
		public static byte[] BeginMarker = ByteStringHelper.AsciiBytes("-----BEGIN CMS-----");
		public static byte[] EndMarker = ByteStringHelper.AsciiBytes("-----END CMS-----");

	}
}
