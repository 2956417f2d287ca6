/*
 * Carries decrypted S/MIME content through a chain of stages: decryption output, optional
 * decompression, optional signature verification, optional decompression of signed content, then
 * transfer decoding and writing. Each stage first collects its MIME headers into x with
 * ReadHeaders, and the header text decides whether a DecompressionFilter (Y) or a
 * SignatureVerifier (fgt) is started. While one of these is active, chunks go to it rather than to
 * the next Process method. Flags C, fgm and fgn mark which stage's headers are done, and
 * CompleteHeaderStage sets them in order, so each stage flag must be set before ReadHeaders runs.
 * Optional digests of the encoded content are kept in fgr.
 */
using System;

namespace App.Connector.Metadata
{
	sealed class SmimeProcessingStream : StreamFilterBase, IMimeSink
	{
		public void ProcessDecryptChunk(byte[] buffer, int offset, int count, bool isFinal)
		{
			if (this.fgs != null)
			{
				this.LogData(".decrypt", buffer, offset, count);
			}
			if (this.R && !this.C)
			{
				buffer = this.ReadHeaders(buffer, offset, count, isFinal);
				offset = 0;
				count = buffer.Length;
				if (!this.C)
				{
					return;
				}
				if (!MimeUtilities.sd(this.x))
				{
					LogMessage(this.c, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + this.x + "\r\n-----");
				}
			}
			if (this.Y == null && this.fgt == null)
			{
				// Decompression starts here, before verification, when the headers are empty and W
				// is set, or when they name application/pkcs7-mime compressed-data. Setting p =
				// false records that it came before any verifier.
				if ((this.x.Length == 0 && this.W) || (this.x.ToLower().IndexOf("application/pkcs7-mime") != -1 && this.x.ToLower().IndexOf("compressed-data") != -1))
				{
					this.e = this.x;
					this.k = true;
					this.p = false;
					this.Y = new DecompressionFilter(this, this.x, this.p);
					this.x = "";
					this.InitializeDigest();
					LogMessage(this.c, 1, "Beginning decompression");
				}
			}
			// With no decompressor, or with one placed after verification, data goes straight on
			// to the decompress stage.
			if (this.p || this.Y == null)
			{
				this.ProcessDecompressChunk(buffer, offset, count, isFinal);
				return;
			}
			this.Y.i(buffer, offset, count);
		}

		public void ProcessDecompressChunk(byte[] buffer, int offset, int count, bool isFinal)
		{
			if (!this.p && this.Y != null)
			{
				this.LogData(".decompress", buffer, offset, count);
			}
			if (this.k && !this.p && !this.fgm)
			{
				buffer = this.ReadHeaders(buffer, offset, count, isFinal);
				offset = 0;
				count = buffer.Length;
				if (!this.fgm)
				{
					return;
				}
				if (!MimeUtilities.sd(this.x))
				{
					LogMessage(this.c, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + this.x + "\r\n-----");
				}
			}
			if (this.fgt == null)
			{
				// Verification starts if q is already set, or if o is set and the headers name
				// multipart/signed or signed-data. Otherwise S turns a missing signature into
				// error 773.
				if (this.q || (this.o && (this.x.ToLower().IndexOf("multipart/signed") != -1 || this.x.ToLower().IndexOf("signed-data") != -1)))
				{
					LogMessage(this.c, 1, "Beginning verification");
					this.Q = this.x;
					this.q = true;
					this.fgt = new SignatureVerifier(this.fgy, this, this.H, this.x, this.L);
					this.fgt.i(this.D);
					this.fgt.J(this.fgx);
					this.fgt.d(this.P);
					this.fgt.t(this.c);
					this.fgt.k(this.t);
					this.fgt.y(this.fgo);
					this.x = "";
				}
				else
				{
					if (this.S)
					{
						string message = "A signature was expected and not provided.";
						throw new SmimeException(773, message);
					}
				}
			}
			if (this.fgt != null)
			{
				this.fgt.L(buffer, offset, count);
				return;
			}
			this.ProcessVerifyChunk(buffer, offset, count, isFinal);
		}

		public void ProcessVerifyChunk(byte[] buffer, int offset, int count, bool isFinal)
		{
			if (this.fgt != null)
			{
				this.LogData(".verify", buffer, offset, count);
			}
			if (this.q && !this.fgn)
			{
				buffer = this.ReadHeaders(buffer, offset, count, isFinal);
				offset = 0;
				count = buffer.Length;
				if (!this.fgn)
				{
					return;
				}
				if (!MimeUtilities.sd(this.x))
				{
					LogMessage(this.c, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + this.x + "\r\n-----");
				}
			}
			if (this.Y == null && this.fgt != null)
			{
				// Compressed content found inside signed data starts a decompressor with p = true.
				// Later chunks at this stage then feed it, and ProcessEncodedChunk reads its
				// headers.
				if (this.x.ToLower().IndexOf("application/pkcs7-mime") != -1 && this.x.ToLower().IndexOf("compressed-data") != -1)
				{
					this.e = this.x;
					this.k = true;
					this.p = true;
					this.Y = new DecompressionFilter(this, this.x, this.p);
					this.x = "";
					this.InitializeDigest();
					LogMessage(this.c, 1, "Beginning decompression");
				}
			}
			if (this.p && this.Y != null)
			{
				this.Y.i(buffer, offset, count);
				return;
			}
			this.ProcessEncodedChunk(buffer, offset, count, isFinal);
		}

		public void ProcessEncodedChunk(byte[] buffer, int offset, int count, bool isFinal)
		{
			if (this.p && this.Y != null)
			{
				this.LogData(".decompress", buffer, offset, count);
			}
			if (this.p && !this.fgm)
			{
				buffer = this.ReadHeaders(buffer, offset, count, isFinal);
				offset = 0;
				count = buffer.Length;
				if (!this.fgm)
				{
					return;
				}
			}
			// Outside verification, a nonzero fgk digests the header text plus a blank line once,
			// guarded by f, and then every body chunk.
			if (!this.q && this.fgk != 0)
			{
				if (!this.f)
				{
					this.UpdateDigest(MimeUtilities.sY(this.x + "\r\n\r\n"));
					this.f = true;
				}
				buffer = MimeUtilities.X(buffer, offset, count);
				offset = 0;
				count = buffer.Length;
				this.UpdateDigestRange(buffer, offset, count);
			}
			// fgu and fgv make the Base64 and quoted-printable checks happen once, on the first
			// chunk here. A decoder is created only while j is false, and Base64 decoding runs
			// before quoted-printable.
			if (this.fgu)
			{
				if (this.x.ToLower().Contains("content-transfer-encoding: base64") && !this.j)
				{
					this.v = new Base64Decoder();
					LogMessage(this.c, 2, "The encapsulated message is Base64 encoded");
				}
				this.fgu = false;
			}
			if (this.v != null)
			{
				buffer = this.v.p(buffer, offset, count);
				offset = 0;
				count = buffer.Length;
			}
			if (this.fgv)
			{
				if (this.x.ToLower().Contains("content-transfer-encoding: quoted-printable") && !this.j)
				{
					this.fgw = new QuotedPrintableDecoder();
					LogMessage(this.c, 2, "The encapsulated message is quoted-printable encoded");
				}
				this.fgv = false;
			}
			if (this.fgw != null)
			{
				buffer = this.fgw.s(buffer, offset, count);
				offset = 0;
				count = buffer.Length;
			}
			// j makes the MimeContentWriter get created once. It receives the previous fgq, and a
			// TempFileStream only when the log sink c is set.
			if (this.j)
			{
				this.j = false;
				this.fgq = new MimeContentWriter(this.l, this.x, this.fgl, (this.c == null) ? null : new TempFileStream(null, this.c, ".dat"), this.fgq, this.fgy, this.g, this.M);
			}
			try
			{
				this.fgq.HT(buffer, offset, count);
			}
			catch (System.IO.IOException ex)
			{
				string message = "Error writing data (" + SmimeException.A(ex, true) + ").";
				throw new SmimeException(304, message);
			}
		}

		public void SetHeaderText(string headerText)
		{
			this.x = headerText;
		}

		private void InitializeDigest()
		{
			// fgk selects the algorithm: 1 sha1, 2 md5 unless ProtocolConstants.dou is set, 3
			// sha-224, 4 sha-256, 5 sha-384, 6 sha-512. Other values leave fgr as it was, and any
			// failure becomes error 220.
			try
			{
				if (this.fgk == 2 && !ProtocolConstants.dou)
				{
					this.fgr = new DigestCalculator("md5");
				}
				if (this.fgk == 1)
				{
					this.fgr = new DigestCalculator("sha1");
				}
				if (this.fgk == 4)
				{
					this.fgr = new DigestCalculator("sha-256");
				}
				if (this.fgk == 5)
				{
					this.fgr = new DigestCalculator("sha-384");
				}
				if (this.fgk == 6)
				{
					this.fgr = new DigestCalculator("sha-512");
				}
				if (this.fgk == 3)
				{
					this.fgr = new DigestCalculator("sha-224");
				}
				if (this.fgr != null)
				{
					this.fgr.k();
				}
			}
			catch (Exception inner)
			{
				string message = "Unknown crypto error: " + SmimeException.E(inner);
				throw new SmimeException(220, message);
			}
		}

		private void UpdateDigest(byte[] data)
		{
			if (this.fgr != null)
			{
				this.fgr.X(data);
			}
		}

		private void UpdateDigestRange(byte[] data, int offset, int count)
		{
			if (this.fgr != null)
			{
				this.fgr.b(data, offset, count);
			}
		}

		/// <summary>
		/// Pure 7-bit bytes go to jL. Otherwise the jF text is kept only if re-encoding it with sj
		/// gives back the same bytes; if not, jL is used as well.
		/// </summary>
		private string DecodeHeaderText(byte[] data)
		{
			bool isAscii = true;
			int index = 0;
			while (index < data.Length)
			{
				if ((data[index] & 128) != 0)
				{
					isAscii = false;
					break;
				}
				index++;
			}
			string result;
			if (!isAscii)
			{
				string text = MimeUtilities.jF(data);
				byte[] encoded = MimeUtilities.sj(text);
				if (MimeUtilities.m(data, encoded))
				{
					result = text;
					return result;
				}
			}
			result = MimeUtilities.jL(data);
			return result;
		}

		/// <summary>
		/// Accumulates chunks in fgp until ProtocolConstants.T is found at a position above zero.
		/// Meanwhile it returns an empty array, so callers stop until their stage flag flips.
		/// </summary>
		private byte[] ReadHeaders(byte[] buffer, int offset, int count, bool isFinal)
		{
			if (this.fgp == null)
			{
				this.fgp = new ByteBuffer();
			}
			this.fgp.F(buffer, offset, count);
			int headerEnd = this.fgp.FN(ProtocolConstants.T);
			byte[] result = new byte[0];
			// A printable header becomes x and the bytes after headerEnd + 4 are returned.
			// Otherwise everything buffered is passed on as body and x is left unchanged.
			if (headerEnd > 0)
			{
				if (IsPrintableHeader(this.fgp.d(0, headerEnd), true))
				{
					this.x = this.DecodeHeaderText(this.fgp.d(0, headerEnd));
					result = this.fgp.FI(headerEnd + 4);
				}
				else
				{
					result = this.fgp.r();
				}
				this.fgp = null;
				this.CompleteHeaderStage();
			}
			else
			{
				// Without a terminator, the search ends and the buffer is flushed on the final
				// chunk, or once more than 4096 bytes are buffered whose prefix up to
				// ProtocolConstants.dor is not a valid header.
				if (isFinal || (this.fgp.W() > 4096 && !IsPrintableHeader(this.fgp.r(), false)))
				{
					result = this.fgp.r();
					this.fgp = null;
					this.CompleteHeaderStage();
				}
			}
			return result;
		}

		/// <summary>
		/// Marks the earliest unfinished header stage, in this order: decryption, decompression
		/// before verification, verification, and otherwise decompression after verification.
		/// </summary>
		private void CompleteHeaderStage()
		{
			if (this.R && !this.C)
			{
				this.C = true;
			}
			else
			{
				if (this.k && !this.p && !this.fgm)
				{
					this.fgm = true;
				}
				else
				{
					if (this.q && !this.fgn)
					{
						this.fgn = true;
					}
					else
					{
						this.fgm = true;
					}
				}
			}
		}

		public static bool IsPrintableHeader(byte[] data, bool isComplete)
		{
			// When isComplete is false, only the bytes before the first ProtocolConstants.dor are
			// tested, and the check fails if that marker is absent.
			if (!isComplete)
			{
				int headerEnd = ByteBuffer.F(data, ProtocolConstants.dor);
				if (headerEnd < 0)
				{
					return false;
				}
				data = MimeUtilities.X(data, 0, headerEnd);
			}
			bool isAscii = true;
			string text = "";
			int index = 0;
			while (index < data.Length)
			{
				if ((data[index] & 128) != 0)
				{
					isAscii = false;
					break;
				}
				index++;
			}
			if (!isAscii)
			{
				string decoded = MimeUtilities.jF(data);
				byte[] encoded = MimeUtilities.sj(decoded);
				if (MimeUtilities.m(data, encoded))
				{
					text = decoded;
				}
				else
				{
					return false;
				}
			}
			else
			{
				text = MimeUtilities.jL(data);
			}
			ObjectList parameters = new ObjectList();
			string[] errors = new string[1];
			HeaderTokenizer.c(parameters, text, errors);
			// The text must tokenize without error into at least one parameter.
			if (errors[0] != null || parameters.m() == 0)
			{
				return false;
			}
			index = 0;
			while (index < parameters.m())
			{
				string value = ((ParameterEntry)parameters.m(index)).g();
				for (int i = 0; i < value.Length; i++)
				{
					char c = value[i];
					// Each value char must be printable ASCII, CR, LF or tab, or above U+00FF. For
					// example 'é' (0xE9) is rejected, while 'Ā' (U+0100) passes.
					if ((c < ' ' || (c > '~' && c <= '\u00ff')) && c != '\r' && c != '\n' && c != '\t')
					{
						return false;
					}
				}
				index++;
			}
			return true;
		}

		private static void LogMessage(ILogSink log, int level, string message)
		{
			if (log != null && log.B() >= level && log.Y())
			{
				log.i(level, message, "INFO");
			}
		}

		private void LogData(string suffix, byte[] data, int offset, int count)
		{
			if (this.c != null && this.c.Y())
			{
				this.c.L(suffix, data, offset, count);
			}
		}

		/// <summary>
		/// Scans from offset while the index is below the smaller of count and 5000. Any byte under
		/// 43 other than space, CR, LF or tab, or any byte above 122, makes the result false.
		/// </summary>
		public static bool LooksLikeText(byte[] data, int offset, int count)
		{
			int limit = 5000;
			if (count < 5000)
			{
				limit = count;
			}
			int index = offset;
			while (index < limit)
			{
				if ((data[index] < 43 && data[index] != 32 && data[index] != 13 && data[index] != 10 && data[index] != 9) || data[index] > 122)
				{
					return false;
				}
				index++;
			}
			return true;
		}

		static SmimeProcessingStream()
		{
			SmimeProcessingStream.n = new byte[]
			{
				58
			};
		}
	}
}
