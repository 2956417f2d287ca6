/*
 * Converts data from InputStream to OutputStream in several encodings: percent-escaping against a
 * table of safe characters, URL decoding, re-encoding the whole input between character sets, and
 * UU encoding in lines of up to 45 bytes. The stream methods read input in chunks, call
 * UpdateProgress per chunk and write to OutputStream. GetContent and SetContent hold the extra
 * safe characters in contentHolder.Text, which QuotedPrintableEncode reads. UuEncodeStream works
 * through the shared InputBuffer, OutputBuffer, InputIndex and OutputIndex fields.
 */
using System;
using System.Globalization;

namespace Ciphers {
#pragma warning disable 109, 1591

///
///<summary>A utility class for Base64 Encoding and Decoding</summary>
///
internal sealed partial class Base64Encoder : QueryConfigurator {
	///
	///<summary>Returns the target as a string</summary>
	///
	public string GetContent() {
		return contentHolder.Text;
	}
	///
	///<summary>Set the characters that are written without escaping</summary>
	///
	public void SetContent(string value) {
		contentHolder.Text = value;
	}

	///
	///<summary>Percent-encodes the input until there is no more input data</summary>
	///
	internal void QuotedPrintableEncode() {
		// Works on a copy of flags, so characters added from the content text never change the
		// shared table; safe is indexed by character code minus 32.
		bool[] safe = new bool[flags.Length];
		GeneralHelpers.CopyArray(flags, 0, safe, 0, safe.Length);
		for (int c = 0; c < LengthHelper.GetLength<string>(contentHolder.Text, 247, 222); c++) {
			char e = PrivateKeyDecoder.ReadCharAt<string>(contentHolder.Text, c, 878, '\u0322');
			// Only characters from 32 to 127 are marked; any others in the content text are
			// ignored.
			if (e >= ' ' && e < 128) {
				safe[e - 32] = true;
			}
		}
		char[] hexDigits = ignoreCase ? HexDigitsUpper : HexDigitsLower;
		byte[] buffer = new byte[4096];
		byte[] escape = new byte[3];
		// 37 is '%'. Byte 233 gives high nibble 14 and low nibble 9, so it becomes "%E9" with
		// upper-case digits.
		escape[0] = 37;
		int count;
		while ((count = InputStream.Read(buffer, 0, buffer.Length)) > 0) {
			for (int c = 0; c < count; c++) {
				byte x = buffer[c];
				if (x >= 32 && x < 128 && safe[x - 32]) {
					OutputStream.Write((int)x);
				} else {
					escape[1] = (byte)hexDigits[x >> 4 & 15];
					escape[2] = (byte)hexDigits[x & 15];
					OutputStream.Write(escape, 0, 3);
				}
			}
			UpdateProgress();
		}
	}

	///
	///<summary>URL-decodes the input until there is no more input data</summary>
	///
	internal void UrlDecodeStream() {
		ByteBuffer2 buffer = new ByteBuffer2();
		byte[] chunk = new byte[1000];
		int count;
		// The whole input is buffered first, so the loop below sees the full text at once.
		while ((count = InputStream.Read(chunk)) != -1) {
			UpdateProgress();
			buffer.AppendRange(chunk, 0, count);
		}
		string text = ByteConverter.DecodeAscii(buffer.ToArray());
		for (int p = 0; p < text.Length; p++) {
			char s = PrivateKeyDecoder.ReadCharAt<string>(text, p, 86, '\u001A');
			int value = s;
			// On "%41" the two digits parse to 65 and p skips them. If parsing fails, for example
			// on "%zz", the '%' is written as-is and the next characters are handled normally.
			if (s == '%') {
				try {
					value = BindingSet.ParseNumber<string>(KeyContainerBase.ExtractSubstring<string>(text, p + 1, 2, 931, 923), NumberStyles.HexNumber, 488, 487);
					p += 2;
				} catch (Exception) {
				}
			} else if (s == '+') {
				// '+' becomes a space.
				value = 32;
			}
			OutputStream.Write(value);
		}
	}

	///
	///<summary>Reads the whole input and writes it again in the target character set</summary>
	///
	internal void Base64EncodeStream() {
		ByteBuffer2 buffer = new ByteBuffer2();
		byte[] chunk = new byte[1000];
		int count;
		while ((count = InputStream.Read(chunk)) != -1) {
			UpdateProgress();
			buffer.AppendRange(chunk, 0, count);
		}
		// Decodes the collected bytes as UTF-8, then encodes them with the named character set.
		OutputStream.Write(ByteConverter.EncodeWithName(ByteConverter.DecodeUtf8(buffer.ToArray()), ConfigWriter.DecodeString(1221375226, 12L, 5)));
	}

	///
	///<summary>Reads the whole input in the source character set and writes it again</summary>
	///
	internal void Base64EncodeAll() {
		ByteBuffer2 buffer = new ByteBuffer2();
		byte[] chunk = new byte[1000];
		int count;
		while ((count = InputStream.Read(chunk)) != -1) {
			UpdateProgress();
			buffer.AppendRange(chunk, 0, count);
		}
		// Decodes with the named character set, then encodes with the default encoding.
		OutputStream.Write(ByteConverter.EncodeDefault(ByteConverter.DecodeWithName(buffer.ToArray(), ConfigWriter.DecodeString(1221375226, 3L, 5))));
	}

	///
	///<summary>UU-encodes the input until there is no more input data (with CRLFs)</summary>
	///
	internal void UuEncodeStream() {
		// Five header parts, including fileMode and HeaderValue, are joined and written before any
		// data line.
		string[] header = new string[5];
		header[0] = StringTable2.DecodeString(1617504466, typeof(BlowfishEncryptor), 6);
		header[1] = fileMode;
		header[2] = Program.DecryptString(620696467, typeof(CryptoAdapter), 6, null);
		header[3] = HeaderValue;
		header[4] = StringResolver.DecodeString(null, 2, null, 985241333);
		OutputStream.Write(ByteConverter.EncodeDefault(CertificateUtilities.JoinStrings(header, 'ƚ', 422)));
		int count;
		// 45 input bytes make 60 encoded characters per line.
		while ((count = InputStream.Read(InputBuffer, 0, 45)) != -1) {
			UpdateProgress();
			// Two zero bytes after the data let the last group of three read past count.
			InputBuffer[count] = 0;
			InputBuffer[count + 1] = 0;
			// The line-length character is count plus 32, so 45 gives 77 ('M').
			OutputBuffer[0] = (byte)(count + 32);
			InputIndex = 0;
			OutputIndex = 1;
			while (InputIndex < count) {
				// Each three bytes are split into four 6-bit values, each written as value plus
				// 32; zero becomes 96 instead of a space.
				int c = InputBuffer[InputIndex] >> 2;
				OutputBuffer[OutputIndex++] = (byte)(c == 0 ? 96 : c + 32);
				c = (InputBuffer[InputIndex] & 3) << 4 | (InputBuffer[InputIndex + 1] & 255) >> 4;
				OutputBuffer[OutputIndex++] = (byte)(c == 0 ? 96 : c + 32);
				c = (InputBuffer[InputIndex + 1] & 15) << 2 | (InputBuffer[InputIndex + 2] & 255) >> 6;
				OutputBuffer[OutputIndex++] = (byte)(c == 0 ? 96 : c + 32);
				c = InputBuffer[InputIndex + 2] & 63;
				OutputBuffer[OutputIndex++] = (byte)(c == 0 ? 96 : c + 32);
				InputIndex += 3;
			}
			OutputBuffer[OutputIndex++] = 13;
			OutputBuffer[OutputIndex++] = 10;
			OutputStream.Write(OutputBuffer, 0, OutputIndex);
		}
		// A closing trailer follows the last data line.
		OutputStream.Write(ByteConverter.EncodeDefault(StringDecoder.DecodeString(657493524, typeof(TextHelpers.LayoutBlock5), 8)));
	}
}

#pragma warning restore 109
}
