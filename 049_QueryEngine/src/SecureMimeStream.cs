/*
 * Passes incoming MIME bytes through four chained stages, each a public Write method that hands
 * data to the next. Within a stage, ExtractHeaders first buffers bytes until a header block ends,
 * stores the headers in w and sets that stage's flag. The headers then decide whether a
 * DecompressionStream in G or an SmimeVerifier in deg receives the data instead of the next stage.
 * The last stage can digest the data and undo Base64 or quoted-printable encoding, then writes it
 * to an EncapsulatedWriter in dec.
 */
namespace QueryEngine {
using System;
using System.IO;
using System.Globalization;
internal sealed partial class SecureMimeStream : ParserBase, IMimeHandler
{
	public void WriteEncrypted(byte[] data, int offset, int count, bool flush)
	{
		if (def != null)
			LogData(".decrypt", data, offset, count);
		// Headers are read only while V is set and P is not. Until the header block ends, the
		// method returns without passing anything on.
		if (V && !P)
		{
			data = ExtractHeaders(data, offset, count, flush);
			offset = 0;
			count = data.Length;
			if (!P)
				return;
			if (AsciiBytes.uT(w) == false)
				LogInfo(dej, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + w +
					"\r\n-----");
		}
		if (G == null && deg == null)
		{
			// Decompression starts when no headers were found and W is set, or when the lowercased
			// headers contain both application/pkcs7-mime and compressed-data. Setting a = false
			// routes later data to G here instead of in WriteSigned.
			if ((w.Length == 0 && W) ||
				(w.ToLower(CultureInfo.InvariantCulture).IndexOf(
				"application/pkcs7-mime", StringComparison.Ordinal) != -1 &&
				w.ToLower(CultureInfo.InvariantCulture).IndexOf(
				"compressed-data", StringComparison.Ordinal) != -1))
			{
				D = w;
				y = true;
				a = false;
				G = new DecompressionStream(this, w, a);
				w = "";
				InitDigest();
				LogInfo(dej, 1, "Beginning decompression");
			}
		}
		if (a == false && G != null)
			G.M(data, offset, count);
		else
			WriteCompressed(data, offset, count, flush);
	}

	public void WriteCompressed(byte[] data, int offset, int count, bool flush)
	{
		string message;
		if (a == false && G != null)
			LogData(".decompress", data, offset, count);
		if (y && a == false && !M)
		{
			data = ExtractHeaders(data, offset, count, flush);
			offset = 0;
			count = data.Length;
			if (!M)
				return;
			if (AsciiBytes.uT(w) == false)
				LogInfo(dej, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + w +
					"\r\n-----");
		}
		if (deg == null)
		{
			// Verification starts when b is already set, or when k is set and the headers mention
			// multipart/signed or signed-data. If neither holds while ddx is true, code 773 is
			// thrown.
			if (b || (k && (w.ToLower(CultureInfo.InvariantCulture).IndexOf(
				"multipart/signed", StringComparison.Ordinal) != -1 ||
				w.ToLower(CultureInfo.InvariantCulture).IndexOf(
				"signed-data", StringComparison.Ordinal) != -1)))
			{
				LogInfo(dej, 1, "Beginning verification");
				p = w;
				b = true;
				deg = new SmimeVerifier(J, this, ded, w, N);
				deg.SetNormalizeLineEndings(T);
				deg.SetRequireRsaPss(d);
				deg.SetChainPolicy(del);
				deg.SetDiagnostics(dej);
				deg.SetCheckSignerChain(R);
				deg.SetValidateChain(g);
				w = "";
			}
			else if (ddx == true)
			{
				message = "A signature was expected and not provided.";
				throw new CodecException(773, message);
			}
		}
		if (deg != null)
			deg.ProcessChunk(data, offset, count);
		else
			WriteSigned(data, offset, count, flush);
	}

	public void WriteSigned(byte[] data, int offset, int count, bool flush)
	{
		if (deg != null)
			LogData(".verify", data, offset, count);
		if (b && !i)
		{
			data = ExtractHeaders(data, offset, count, flush);
			offset = 0;
			count = data.Length;
			if (!i)
				return;
			if (AsciiBytes.uT(w) == false)
				LogInfo(dej, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + w +
					"\r\n-----");
		}
		if (G == null && deg != null)
		{
			if (w.ToLower(CultureInfo.InvariantCulture).IndexOf(
				"application/pkcs7-mime", StringComparison.Ordinal) != -1 &&
				w.ToLower(CultureInfo.InvariantCulture).IndexOf(
				"compressed-data", StringComparison.Ordinal) != -1)
			{
				D = w;
				y = true;
				// Here a = true, so WriteSigned and WriteEncapsulated route and log chunks by this
				// flag.
				a = true;
				G = new DecompressionStream(this, w, a);
				w = "";
				InitDigest();
				LogInfo(dej, 1, "Beginning decompression");
			}
		}
		if (a && G != null)
			G.M(data, offset, count);
		else
			WriteEncapsulated(data, offset, count, flush);
	}

	public void WriteEncapsulated(byte[] data, int offset, int count, bool flush)
	{
		if (a && G != null)
			LogData(".decompress", data, offset, count);
		if (a && !M)
		{
			data = ExtractHeaders(data, offset, count, flush);
			offset = 0;
			count = data.Length;
			if (!M)
				return;
		}
		// When no verification is running and H is nonzero, the headers plus a blank line are
		// digested once, guarded by Q. Every chunk is digested after that.
		if (!b && H != 0)
		{
			if (!Q)
			{
				UpdateDigest(AsciiBytes.up(w + "\r\n\r\n"));
				Q = true;
			}
			data = AsciiBytes.p(data, offset, count);
			offset = 0;
			count = data.Length;
			UpdateDigestRange(data, offset, count);
		}
		if (l && w.ToLower(CultureInfo.InvariantCulture).Contains(
			"content-transfer-encoding: base64") && !e && deb)
		{
			deh = new Base64Decoder();
			LogInfo(dej, 2, "The encapsulated message is Base64 encoded");
		}
		// Cleared right after the check, so the Base64 decision is made only on the first chunk.
		l = false;
		if (deh != null)
		{
			data = deh.Decode(data, offset, count);
			offset = 0;
			count = data.Length;
		}
		if (j && w.ToLower(CultureInfo.InvariantCulture).Contains(
			"content-transfer-encoding: quoted-printable") && !e && deb)
		{
			dei = new QuotedPrintableDecoder();
			LogInfo(dej, 2, "The encapsulated message is quoted-printable encoded");
		}
		j = false;
		if (dei != null)
		{
			data = dei.DecodeQuotedPrintable(data, offset, count);
			offset = 0;
			count = data.Length;
		}
		// The writer is built only once, since e is cleared first. It receives the current headers
		// and the previous dec, and gets a log tee only when dej is set.
		if (e)
		{
			e = false;
			ContentType tee = (dej != null) ? new TeeStream(null, dej, ".dat") : null;
			dec = new EncapsulatedWriter(ddz, w, h, tee, dec, J, ddy, dek);
		}
		try
		{
			dec.K(data, offset, count);
		}
		catch (IOException ex)
		{
			throw new CodecException(304, "Error writing data (" + CodecException.E(ex, true) + ").");
		}
	}

	public void SetHeaders(string headers)
	{
		w = headers;
	}

	private void InitDigest()
	{
		try
		{
			// H picks the digest: 1 sha1, 2 md5 (skipped when ByteConstants.aso is set), 3
			// sha-224, 4 sha-256, 5 sha-384 and 6 sha-512. Other values create nothing here.
			if (H == 2 && !ByteConstants.aso)
				dee = new DigestCalculator("md5");
			if (H == 1)
				dee = new DigestCalculator("sha1");
			if (H == 4)
				dee = new DigestCalculator("sha-256");
			if (H == 5)
				dee = new DigestCalculator("sha-384");
			if (H == 6)
				dee = new DigestCalculator("sha-512");
			if (H == 3)
				dee = new DigestCalculator("sha-224");
			if (dee != null)
				dee.E();
		}
		catch (Exception ex)
		{
			throw new CodecException(ErrorCodes.L, "Unknown crypto error: " + CodecException.R(ex));
		}
	}

	private void UpdateDigest(byte[] data)
	{
		if (dee != null)
			dee.t(data);
	}

	private void UpdateDigestRange(byte[] data, int offset, int count)
	{
		if (dee != null)
			dee.h(data, offset, count);
	}

	private string DecodeHeaderText(byte[] data)
	{
		bool isAscii = true;
		for (int index = 0; index < data.Length; index++)
		{
			if ((data[index] & 0x80) != 0)
			{
				isAscii = false;
				break;
			}
		}
		string result;
		// Bytes with the high bit set use uV's result only if passing it through un gives back the
		// original bytes; otherwise uR's result is used.
		if (!isAscii)
		{
			string decoded = AsciiBytes.uV(data);
			byte[] encoded = AsciiBytes.un(decoded);
			if (AsciiBytes.ee(data, encoded))
				result = decoded;
			else
				result = AsciiBytes.uR(data);
		}
		else
			result = AsciiBytes.uR(data);
		return result;
	}

	private byte[] ExtractHeaders(byte[] data, int offset, int count, bool flush)
	{
		if (dea == null)
			dea = new ByteBuilder();
		dea.a(data, offset, count);
		int headerEnd = dea.Z(ByteConstants.u);
		byte[] remainder = new byte[0];
		// Once the end of the header block is found, the remainder starts four bytes past it. If
		// the block fails IsPrintableText, all buffered bytes pass on and w is left as it was.
		if (headerEnd > 0)
		{
			if (IsPrintableText(dea.rb(0, headerEnd), true))
			{
				w = DecodeHeaderText(dea.rb(0, headerEnd));
				remainder = dea.nO(headerEnd + 4);
			}
			else
				remainder = dea.C();
			dea = null;
			AdvanceHeaderStage();
		}
		else if (flush || (dea.S() > 4096 && !IsPrintableText(dea.C(), false)))
		{
			remainder = dea.C();
			dea = null;
			AdvanceHeaderStage();
		}
		byte[] result = remainder;
		return result;
	}

	private void AdvanceHeaderStage()
	{
		// Each call sets one flag, for the first stage still reading headers; the last branch sets
		// M when none of the others match.
		if (V && !P)
			P = true;
		else if (y && a == false && !M)
			M = true;
		else if (b && !i)
			i = true;
		else
			M = true;
	}

	public static bool IsPrintableText(byte[] data, bool complete)
	{
		if (complete == false)
		{
			// For a partial buffer only the bytes before the first ByteConstants.f match are
			// parsed, and if there is no match the result is false.
			int end = ByteBuilder.O(data, ByteConstants.f);
			if (end < 0)
				return false;
			data = AsciiBytes.p(data, 0, end);
		}
		bool isAscii = true;
		string text = "";
		for (int index = 0; index < data.Length; index++)
		{
			if ((data[index] & 0x80) != 0)
			{
				isAscii = false;
				break;
			}
		}
		if (!isAscii)
		{
			string decoded = AsciiBytes.uV(data);
			byte[] encoded = AsciiBytes.un(decoded);
			if (AsciiBytes.ee(data, encoded))
				text = decoded;
			else
				return false;
		}
		else
			text = AsciiBytes.uR(data);
		LinkCollection headers = new LinkCollection();
		string[] error = new string[1];
		HeaderParser.Q(headers, text, error);
		if (error[0] != null || headers.u() == 0)
			return false;
		for (int index = 0; index < headers.u(); index++)
		{
			char[] chars = ((HeaderEntry)headers.R(index)).d().ToCharArray();
			for (int position = 0; position < chars.Length; position++)
			{
				char current = chars[position];
				// A character below 32 other than CR, LF or tab, or any value from 127 to 255,
				// rejects the block.
				if (current < 32 && current != '\r' && current != '\n' &&
					current != '\t' || current > 126 && current <= 255)
					return false;
			}
		}
		return true;
	}

	private static void LogInfo(DataSink log, int level, string message)
	{
		if (log != null && log.H() >= level &&
			log.S())
			log.x(level, message, "INFO");
	}

	private void LogData(string suffix, byte[] data, int offset, int count)
	{
		if (dej != null && dej.S())
			dej.M(suffix, data, offset, count);
	}

	public static bool IsMostlyText(byte[] data, int offset, int count)
	{
		// The scan runs from offset up to the smaller of count and 5000. A byte below 43 other
		// than space, CR, LF or tab, or above 122, makes the result false.
		int limit = 5000;
		if (count < 5000)
			limit = count;
		for (int index = offset; index < limit; index++)
		{
			if ((data[index] < 43 && data[index] != 32 && data[index] != 13 &&
				data[index] != 10 && data[index] != 9) || data[index] > 122)
				return false;
		}
		return true;
	}
	static SecureMimeStream()
	{
		HeaderSeparator = new byte[1] {
			58
		};
	}
}
}
