/*
 * Decodes a byte value whose content arrives in length-prefixed segments. It either gathers the
 * bytes into outputBuffer or, when a Sink is given, forwards them to the Sink as they arrive.
 * DecodeTail carries on across calls through the inherited flags and Written, and returns the
 * offset to continue from. The static members pass straight through to Windows Forms, Enum and
 * WinSSL calls.
 */
using System;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;
namespace Codec {
	internal sealed class ChunkedSinkStream : RawBytesValue {
		internal IBlockWriter Sink = null;
		/// <summary>
		/// Bytes of the current chunk already passed to Sink on earlier calls, so the partial path
		/// can resume in the middle of a chunk.
		/// </summary>
		internal int Written = 0;

		public ChunkedSinkStream() {
			outputOffset = 4;
		}

		public ChunkedSinkStream(IBlockWriter b) {
			outputOffset = 4;
			Sink = b;
			Written = 0;
		}

		public override void WriteTo(BerCodec b) {
			object c = default(object);
			if (outputBuffer.Length != 0) {
				base.WriteTo(b);
				return;
			}
			// With no buffered bytes, only a header is emitted, tagged outputOffset | 0x20, which
			// is 36 with the default offset of 4.
			c = new BerCodec();
			((BerCodec)c).SetWritable(false);
			((BerCodec)c).ReadTag(outputOffset | 0x20);
			b.ReadOidArray((c as BerCodec).ReadHeader());
		}

		protected internal override int DecodeTail(byte[] b, int c) {
			int e;
			Array h;
			int i;
			int p;
			if (isBitAligned) {
				while (!isComplete) {
					isInitialized = false;
					e = DecodeQuad(b, c);
					isBitAligned = true;
					if (isComplete)
						break;
					// DecodeQuad left isInitialized unset, so the flag is set and the starting
					// offset is returned, and the same segment is decoded again on the next call.
					if (!isInitialized) {
						isInitialized = true;
						return c;
					}
					if (currentValue <= 0 || e + chunkLength >= b.Length)
						return c;
					if (Sink == null) {
						h = DataConverter.CopyBytes(outputBuffer);
						// The buffer grows to hold the new segment after the old bytes: a 10-byte
						// buffer and a 5-byte chunk give 15 bytes, with the chunk at 10 through
						// 14.
						outputBuffer = new byte[h.Length + chunkLength];
						SystemUtils.CopyArray(h, 0, outputBuffer, 0, h.Length);
						SystemUtils.CopyArray(b, e, outputBuffer, h.Length, chunkLength);
					} else {
						Sink.WriteChunk(b, e, chunkLength);
					}
					c = e + chunkLength;
				}
				return DecodeGroup(b, c);
			}

			// The chunk is not wholly in b. With a Sink, the part MinOf allows is forwarded now
			// and Written records it for later calls. Without a Sink, nothing is consumed.
			if (!isInitialized || c + chunkLength > b.Length) {
				if (!isInitialized || Sink == null)
					return c;
				p = RegexPattern.MinOf(chunkLength - Written, b.Length - c, 267, 304);
				Sink.WriteChunk(b, c, p);
				c += p;
				Written += p;
				if (Written >= chunkLength)
					return DecodeGroup(b, c);
				return c;
			}

			// Bit 32 clear marks primitive content; the part not yet streamed is taken in one piece.
			if ((currentValue & 32) != 32) {
				if (Sink == null)
					outputBuffer = DataConverter.ReadRange(b, c, chunkLength);
				else
					Sink.WriteChunk(b, c, chunkLength - Written);
				c += chunkLength - Written;
				return DecodeGroup(b, c);
			}

			// i marks the end of the constructed content; nested segments are read up to it, and i
			// is returned even when the loop stops early.
			i = c + chunkLength;
			while (!isComplete && c < i) {
				isInitialized = false;
				e = DecodeQuad(b, c);
				if (isComplete || e > i)
					break;
				if (!isInitialized) {
					isInitialized = true;
					return c;
				}
				if (currentValue <= 0 || e + chunkLength > b.Length)
					break;
				if (Sink == null) {
					h = DataConverter.CopyBytes(outputBuffer);
					outputBuffer = new byte[h.Length + chunkLength];
					SystemUtils.CopyArray(h, 0, outputBuffer, 0, h.Length);
					SystemUtils.CopyArray(b, e, outputBuffer, h.Length, chunkLength);
				} else {
					Sink.WriteChunk(b, e, chunkLength);
				}
				c = e + chunkLength;
			}
			isComplete = true;
			return i;
		}

		internal static string GetControlText<T0>(T0 b, short c, short e) where T0 : Control {
			return b.Text;
		}

		internal static DialogResult ShowFormDialog<T0, T1>(T1 b, T0 c, short e, char h) where T0 : IWin32Window where T1 : Form {
			return b.ShowDialog(c);
		}

		internal static string[] GetEnumNames<T0>(T0 b, short c, short e) where T0 : Type {
			return Enum.GetNames(b);
		}

		internal static bool ExportPfxCertStore<T0>(IntPtr b, CRYPT_BLOB c, T0 e, uint h, int i, int p) where T0 : class {
			return WinSSL.PFXExportCertStore(b, c, e as string, h);
		}
	}
}
