/*
 * Exposes the CoreStream base stream's length, its contents as a byte array and a way to empty it.
 * It also adds static helpers that make their real call only when two extra arguments XOR to a
 * fixed value, and otherwise return a fixed result.
 */
using System;
using System.IO;
using MelmeTro.core.j2cs;

namespace Codec {

	internal sealed class ResettableStream : CoreStream {

		public long GetStreamLength() {
			long b = ExtendedBinding.GetStreamLength(base.BaseStream, 108, '(');
			return b;
		}

		public byte[] ToByteArray() {
			return this.GetBytes() as byte[];
		}

		/// <summary>
		/// The call given position 0L runs first, then SetLength(0) discards all content.
		/// </summary>
		public void Truncate() {
			RecordStore.SetPosition(base.BaseStream, 0L, 139, 177);
			base.BaseStream.SetLength(0);
		}

		static ResettableStream() {
			PacketCodec.RegisterResourceResolver();
		}

		/// <summary>
		/// Unless e XOR c is 94, this returns 15 instead of the stream's real position.
		/// </summary>
		internal static long GetPosition<T0>(T0 stream, int c, char e) where T0 : Stream {
			if ((e ^ c) - 94 != 0) {
				return 15L;
			}
			return stream.Position;
		}

		internal static bool IsSameReference<T0, T1>(T1 first, T0 second, short e, char h) {
			if ((h ^ e) - 122 != 0) {
				return true;
			}
			return object.ReferenceEquals(first, second);
		}

		/// <summary>
		/// The certificate-context property query runs only when i XOR p is 45; any other pair
		/// returns false.
		/// </summary>
		internal static bool GetCertificateProperty(IntPtr context, int propertyId, IntPtr data, ref int size, short i, char p) {
			if ((i ^ p) - 45 != 0) {
				return false;
			}
			return nsoftware.Sys.Internal.Public.WinSSL.CertGetCertificateContextProperty(context, propertyId, data, ref size);
		}

	}
}
