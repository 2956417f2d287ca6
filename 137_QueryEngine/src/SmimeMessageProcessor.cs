/*
 * Streams an S/MIME message through up to four stages. DecryptData may start a decompression
 * stream, VerifySignedData may start a verification stream, VerifyData may start decompression of
 * verified content, and ProcessEncapsulatedData digests, decodes and writes the final content.
 * Each stage first buffers input through ExtractHeaders until its header block is found; the
 * parsed headers go into m, and MarkHeadersFound sets that stage's cki, ckh or ckj flag. Once a
 * stage has created cks or ckt, later data goes to that stream; otherwise it falls through to the
 * next method. Case-insensitive substring tests on m drive every choice.
 */
using System;
using System.IO;
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using dpk0i;
using dks0W;
using dtc0X;
using dts0Q;
using dkd0Y;
using dkt0F;
using dkj0x;
using dkE0y;
using dkN0n;
using dee0N;
using duu0I;
using dtw0A;
using dvs0V;
using dgB0n;
using d55;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed partial class SmimeMessageProcessor : ThreadedSession, OutputSink {
		internal static byte[] HeaderColon;

		// Methods
		public void DecryptData(byte[] data, int offset, int count, bool final) {
			// The raw input is logged with the .decrypt suffix only when ckr is set, and LogData
			// also requires ckw to be active.
			bool skip = this.ckr == null;
			if (!skip) {
				this.LogData(".decrypt", data, offset, count);
			}
			// While r is set and cki is false, input is buffered. A return with cki still false
			// means the header block is incomplete, so the method waits for the next chunk.
			skip = !this.r || this.cki;
			if (!skip) {
				data = this.ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				skip = this.cki;
				if (!skip) {
					return;
				}

				skip = ByteStringHelper.AN(this.m);
				if (!skip) {
					Log(this.ckw, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + this.m + "\r\n-----");
				}
			}

			skip = this.cks != null || this.ckt != null;
			if (!skip) {
				// Starts decompression only when neither cks nor ckt exists and m names both
				// application/pkcs7-mime and compressed-data, or when m is empty and q is set. v
				// false marks decompression that runs before verification; VerifySignedData and
				// ProcessEncapsulatedData test v to tell which output they are receiving.
				skip = (this.m.Length != 0 || !this.q) && (this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", StringComparison.Ordinal) == -1 || this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data", StringComparison.Ordinal) == -1);
				if (!skip) {
					this.ckm = this.m;
					this.ckg = true;
					this.v = false;
					// The headers move to ckm, and m is cleared so that the next header block is
					// read into it fresh.
					this.cks = new DecompressionStream(this, this.m, this.v);
					this.m = "";
					this.InitializeDigest();
					Log(this.ckw, 1, "Beginning decompression");
				}
			}

			// Once cks exists and v is false, every later chunk goes to cks. Otherwise the data
			// passes straight to the verification stage.
			skip = this.v || this.cks == null;
			if (!skip) {
				this.cks.Q(data, offset, count);
			} else {
				this.VerifySignedData(data, offset, count, final);
			}
		}
		public void VerifySignedData(byte[] data, int offset, int count, bool final) {
			string message;
			bool skip = this.v || this.cks == null;
			if (!skip) {
				this.LogData(".decompress", data, offset, count);
			}
			// A second header search applies to decompressed output, with ckg set and v false,
			// until ckh is set.
			skip = !this.ckg || this.v || this.ckh;
			if (!skip) {
				data = this.ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				skip = this.ckh;
				if (!skip) {
					return;
				}

				skip = ByteStringHelper.AN(this.m);
				if (!skip) {
					Log(this.ckw, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + this.m + "\r\n-----");
				}
			}

			skip = !(this.ckt == null);
			if (!skip) {
				// Verification starts when g is already set, or when u is set and m mentions
				// multipart/signed or signed-data. If it does not start and a is set, a missing
				// signature throws CertificateException.
				skip = !this.g && (!this.u || this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) == -1 && this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-data", StringComparison.Ordinal) == -1);
				if (!skip) {
					Log(this.ckw, 1, "Beginning verification");
					this.c = this.m;
					this.g = true;
					// All the setter calls run before any data reaches ckt through A.
					this.ckt = new VerificationStream(this.cky, this, this.ckq, this.m, this.cla);
					this.ckt.hq(this.E);
					this.ckt.hu(this.x);
					this.ckt.hJ(this.ckz);
					this.ckt.hw(this.ckw);
					this.ckt.hK(this.ckl);
					this.ckt.hc(this.d);
					this.m = "";
				} else {
					skip = !this.a;
					if (!skip) {
						message = "A signature was expected and not provided.";
						throw new CertificateException(773, message);
					}
				}
			}

			skip = this.ckt == null;
			if (!skip) {
				this.ckt.A(data, offset, count);
			} else {
				this.VerifyData(data, offset, count, final);
			}
		}
		public void VerifyData(byte[] data, int offset, int count, bool final) {
			bool skip = this.ckt == null;
			if (!skip) {
				this.LogData(".verify", data, offset, count);
			}
			// A third header search runs on verified content while g is set and ckj is false.
			skip = !this.g || this.ckj;
			if (!skip) {
				data = this.ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				skip = this.ckj;
				if (!skip) {
					return;
				}

				skip = ByteStringHelper.AN(this.m);
				if (!skip) {
					Log(this.ckw, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + this.m + "\r\n-----");
				}
			}

			// Decompression after verification starts when ckt exists, cks does not, and m names
			// both pkcs7-mime and compressed-data. Unlike DecryptData, empty headers do not start
			// it. v true marks this later case.
			skip = this.cks != null || this.ckt == null;
			if (!skip) {
				skip = this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", StringComparison.Ordinal) == -1 || this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data", StringComparison.Ordinal) == -1;
				if (!skip) {
					this.ckm = this.m;
					this.ckg = true;
					this.v = true;
					this.cks = new DecompressionStream(this, this.m, this.v);
					this.m = "";
					this.InitializeDigest();
					Log(this.ckw, 1, "Beginning decompression");
				}
			}

			skip = !this.v || this.cks == null;
			if (!skip) {
				this.cks.Q(data, offset, count);
			} else {
				this.ProcessEncapsulatedData(data, offset, count, final);
			}
		}
		public void ProcessEncapsulatedData(byte[] data, int offset, int count, bool final) {
			DataStream logStream;
			bool skip = !this.v || this.cks == null;
			if (!skip) {
				this.LogData(".decompress", data, offset, count);
			}
			// Decompressed output that arrives after verification (v true) first has its headers
			// read, with ckh as the guard.
			skip = !this.v || this.ckh;
			if (!skip) {
				data = this.ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				skip = this.ckh;
				if (!skip) {
					return;
				}
			}

			// Content that was not verified (g false) is hashed when O is non-zero. The header
			// text plus a blank line is hashed once, guarded by L, and then each chunk from
			// ByteStringHelper.p is hashed starting at offset 0.
			skip = this.g || this.O == 0;
			if (!skip) {
				skip = this.L;
				if (!skip) {
					this.UpdateDigest(ByteStringHelper.Ae(this.m + "\r\n\r\n"));
					this.L = true;
				}
				data = ByteStringHelper.p(data, offset, count);
				offset = 0;
				count = data.Length;
				this.UpdateDigestRange(data, offset, count);
			}

			// The transfer encoding is checked only on the first chunk: w and cku are cleared
			// after their check whether or not a decoder was made. A decoder is created only when
			// ckk is false and M is true.
			skip = !this.w;
			if (!skip) {
				skip = !this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64") || this.ckk || !this.M;
				if (!skip) {
					this.U = new Base64Decoder();
					Log(this.ckw, 2, "The encapsulated message is Base64 encoded");
				}
				this.w = false;
			}

			skip = this.U == null;
			if (!skip) {
				// The decoded bytes replace data, so offset resets to 0 and count to their length.
				// Base64 decoding runs before quoted-printable.
				data = this.U.DecodeBase64(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			skip = !this.cku;
			if (!skip) {
				skip = !this.m.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable") || this.ckk || !this.M;
				if (!skip) {
					this.ckv = new QuotedPrintableDecodeStream();
					Log(this.ckw, 2, "The encapsulated message is quoted-printable encoded");
				}
				this.cku = false;
			}

			skip = this.ckv == null;
			if (!skip) {
				data = this.ckv.I(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			// The writer is created once, while ckk is still set. It receives the current headers
			// and the previous ckp, and gets a .dat logging stream only when ckw is set.
			skip = !this.ckk;
			if (!skip) {
				this.ckk = false;
				logStream = this.ckw == null ? null : new LoggingOutputStream(null, this.ckw, ".dat");
				this.ckp = new EncapsulatedWriter(this.ckn, this.m, this.b, logStream, this.ckp, this.cky, this.s, this.ckx);
			}

			try {
				this.ckp.D(data, offset, count);
			} catch (System.IO.IOException ex) {
				// IOException is rewrapped as CertificateException 304, with text taken from
				// CertificateException.S(ex, true).
				throw new CertificateException(304, "Error writing data (" + CertificateException.S(ex, true) + ").");
			}
		}
		public void SetContentType(string contentType) {
			this.m = contentType;
		}
		private void InitializeDigest() {
			try {
				// O selects the hash: 1 is sha1, 2 is md5 unless FIPS-compliant APIs are required,
				// 3 is sha-224, 4 is sha-256, 5 is sha-384 and 6 is sha-512. Any other value, or 2
				// under FIPS, leaves i as it was, and i.Q() runs only when i is not null.
				bool skip = this.O != 2 || SessionBase.UseFipsCompliantApi;
				if (!skip) {
					this.i = new HashAlgorithmWrapper("md5");
				}
				skip = this.O != 1;
				if (!skip) {
					this.i = new HashAlgorithmWrapper("sha1");
				}
				skip = this.O != 4;
				if (!skip) {
					this.i = new HashAlgorithmWrapper("sha-256");
				}
				skip = this.O != 5;
				if (!skip) {
					this.i = new HashAlgorithmWrapper("sha-384");
				}
				skip = this.O != 6;
				if (!skip) {
					this.i = new HashAlgorithmWrapper("sha-512");
				}
				skip = this.O != 3;
				if (!skip) {
					this.i = new HashAlgorithmWrapper("sha-224");
				}
				skip = this.i == null;
				if (!skip) {
					this.i.Q();
				}
			} catch (System.Exception ex) {
				// Any failure while creating or starting the hash is rethrown as
				// CertificateException 10220.
				throw new CertificateException(10220, "Unknown crypto error: " + CertificateException.T(ex));
			}
		}
		private void UpdateDigest(byte[] data) {
			bool skip = this.i == null;
			if (!skip) {
				this.i.g(data);
			}
		}
		private void UpdateDigestRange(byte[] data, int offset, int count) {
			bool skip = this.i == null;
			if (!skip) {
				this.i.F(data, offset, count);
			}
		}
		/// <summary>
		/// Pure 7-bit input is converted with Aw. Otherwise the bytes go through Ak and back
		/// through AU, and the Ak text is kept only if that round trip reproduces the bytes
		/// exactly; if not, Aw is used.
		/// </summary>
		private string DecodeHeaders(byte[] data) {
			bool isAscii = true;
			int index = 0;
			while (index < data.Length) {
				bool plain = (data[index] & 128) == 0;
				if (!plain) {
					isAscii = false;
					break;
				}
				index++;
			}

			if (!isAscii) {
				string decoded = ByteStringHelper.Ak(data);
				byte[] encoded = ByteStringHelper.AU(decoded);
				bool differs = !ByteStringHelper.e(data, encoded);
				if (!differs) {
					return decoded;
				}
			}

			return ByteStringHelper.Aw(data);
		}
		/// <summary>
		/// Appends each chunk to cko and looks for the double CRLF. A match at position 0 counts as
		/// not found. On a match, a valid header block goes to m and the bytes after the four-byte
		/// marker are returned; otherwise all buffered bytes are returned. Without a match,
		/// buffering continues unless the call is final, or the buffer exceeds 4096 bytes and does
		/// not look like headers. Success or giving up clears cko and calls MarkHeadersFound, and
		/// an empty array means the data is still being held.
		/// </summary>
		private byte[] ExtractHeaders(byte[] data, int offset, int count, bool final) {
			int headerEnd;
			byte[] result;
			bool exists = !(this.cko == null);
			if (!exists) {
				this.cko = new ByteBuffer();
			}

			this.cko.AppendRange(data, offset, count);
			headerEnd = this.cko.IndexOfInContent(SessionBase.DoubleCrLfBytes);
			result = new byte[0];
			bool notFound = headerEnd <= 0;
			if (!notFound) {
				bool notHeaders = !IsTextHeaderBlock(this.cko.Slice(0, headerEnd), true);
				if (!notHeaders) {
					this.m = this.DecodeHeaders(this.cko.Slice(0, headerEnd));
					result = this.cko.SliceFrom(headerEnd + 4);
				} else {
					result = this.cko.ToArray();
				}
				this.cko = null;
				this.MarkHeadersFound();
			} else {
				bool keepBuffering = !final && (this.cko.Length() <= 4096 || IsTextHeaderBlock(this.cko.ToArray(), false));
				if (!keepBuffering) {
					result = this.cko.ToArray();
					this.cko = null;
					this.MarkHeadersFound();
				}
			}

			return result;
		}
		/// <summary>
		/// Sets the flag of the first stage whose header-search condition holds, testing cki, then
		/// ckh, then ckj. When no stage matches, ckh is set.
		/// </summary>
		private void MarkHeadersFound() {
			bool skip = !this.r || this.cki;
			if (!skip) {
				this.cki = true;
			} else {
				skip = !this.ckg || this.v || this.ckh;
				if (!skip) {
					this.ckh = true;
				} else {
					skip = !this.g || this.ckj;
					if (!skip) {
						this.ckj = true;
					} else {
						this.ckh = true;
					}
				}
			}
		}
		/// <summary>
		/// With complete false, only the text up to the last CRLF is checked, so a partly received
		/// last line is ignored; with no CRLF at all the result is false. Non-ASCII bytes must
		/// survive the Ak and AU round trip. hY.P must parse at least one header without reporting
		/// an error. Every header name may contain only characters 32 to 126, characters above 255,
		/// CR, LF or tab.
		/// </summary>
		public static bool IsTextHeaderBlock(byte[] data, bool complete) {
			int end;
			bool isAscii;
			string text;
			int index;
			string decoded;
			byte[] encoded;
			ExtensionList headers;
			string[] error;
			string name;
			int position;
			char character;
			bool flag = complete;
			if (!flag) {
				end = ByteBuffer.LastIndexOfBytes(data, SessionBase.CrLfBytes);
				flag = end >= 0;
				if (!flag) {
					return false;
				}

				data = ByteStringHelper.p(data, 0, end);
			}

			isAscii = true;
			text = "";
			for (index = 0; index < data.Length; index++) {
				flag = (data[index] & 128) == 0;
				if (!flag) {
					isAscii = false;
					break;
				}
			}

			flag = isAscii;
			if (!flag) {
				decoded = ByteStringHelper.Ak(data);
				encoded = ByteStringHelper.AU(decoded);
				flag = !ByteStringHelper.e(data, encoded);
				if (!flag) {
					text = decoded;
				} else {
					return false;
				}
			} else {
				text = ByteStringHelper.Aw(data);
			}

			headers = new ExtensionList();
			string[] errorHolder = new string[1];
			error = errorHolder;
			hY.P(headers, text, error);
			flag = error[0] == null && headers.Count != 0;
			if (!flag) {
				return false;
			}

			for (index = 0; index < headers.Count; index++) {
				name = ((HeaderValue) headers[index]).GetName();
				for (position = 0; position < name.Length; position++) {
					character = name[position];
					flag = character >= ' ' && (character <= '~' || character > 255) || (character == '\r' || character == '\n' || character == '\t');
					if (!flag) {
						return false;
					}
				}
			}

			return true;
		}
		/// <summary>
		/// A message is written only when the logger exists, its G() level is at least the message
		/// level, and s() is true; every message is tagged INFO.
		/// </summary>
		private static void Log(CmsLogger logger, int level, string message) {
			bool skip = logger == null || logger.G() < level || !logger.s();
			if (!skip) {
				logger.g(level, message, "INFO");
			}
		}
		private void LogData(string suffix, byte[] data, int offset, int count) {
			bool skip = this.ckw == null || !this.ckw.s();
			if (!skip) {
				this.ckw.G(suffix, data, offset, count);
			}
		}
		/// <summary>
		/// Each byte checked must be between 43 and 122, or be a space, CR, LF or tab; for example,
		/// 34 or 127 returns false. The loop's end index is count capped at 5000, and a zero count
		/// returns true.
		/// </summary>
		public static bool LooksLikeText(byte[] data, int offset, int count) {
			int limit = 5000;
			bool flag = count >= 5000;
			if (!flag) {
				limit = count;
			}

			for (int index = offset; index < limit; index++) {
				flag = (data[index] >= 43 || data[index] == 32 || data[index] == 13 || data[index] == 10 || data[index] == 9) && !(data[index] > 122);
				if (!flag) {
					return false;
				}
			}

			return true;
		}
		static SmimeMessageProcessor() {
			HeaderColon = new byte[]{
				58
			};
		}
	}
}
