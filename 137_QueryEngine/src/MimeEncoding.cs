/*
 * Holds a decode charset and an encode charset. DecodeRange and DecodeAll use charset, and
 * EncodeString uses encodeCharset; each falls back to another ByteStringHelper conversion when its
 * field is null or empty. SetMode(1) selects ISO-2022-JP for encoding, and detection picks mode 1
 * when the default encoding's code page is 932. The static DecodeHeader first decodes each
 * =?charset?encoding?text?= word through an HttpRequestSender, then converts any remaining
 * ISO-2022-JP escape runs.
 */
namespace QueryEngine
{
	using System;

	internal sealed class MimeEncoding : ByteStringHelper
	{
		private static ExtensionList defaultCharsets;

		private int mode;

		private string charset;

		private string encodeCharset;

		private ExtensionList charsets = new ExtensionList();

		static MimeEncoding()
		{
			defaultCharsets = new ExtensionList();
			defaultCharsets.Add("");
			defaultCharsets.Add("US-ASCII");
		}

		public MimeEncoding(bool detectMode)
		{
			// With detectMode false, SetMode is never called, so both charset fields stay null and
			// charsets stays the empty list from its initializer.
			if (detectMode)
			{
				if (ByteStringHelper.A().CodePage == 932)
				{
					SetMode(1);
				}
				else
				{
					SetMode(0);
				}
			}
		}

		public MimeEncoding() : this(true)
		{
		}

		internal void SetMode(int value)
		{
			// Any value outside 0..1 falls back to mode 0.
			mode = value < 0 || value >= 2 ? 0 : value;
			charsets = new ExtensionList();
			switch (mode)
			{
				case 0:
					encodeCharset = charset = null;
					charsets.Add("");
					charsets.Add("US-ASCII");
					break;
				case 1:
					encodeCharset = "ISO-2022-JP";
					charset = "";
					charsets.Add("");
					charsets.Add("US-ASCII");
					charsets.Add("ISO-2022-JP");
					break;
			}
		}

		internal int GetMode()
		{
			int result = mode;
			return result;
		}

		internal string GetFullCharset()
		{
			// Example: charset "UTF-8" with encodeCharset "ISO-2022-JP" gives "UTF-8/ISO-2022-JP".
			// An empty charset gives just "ISO-2022-JP", and equal values give the value once.
			string result = charset == null ? "" : charset;
			if (encodeCharset != null && encodeCharset.Length > 0 && !result.Equals(encodeCharset))
			{
				if (result.Length > 0)
				{
					result += "/";
				}
				result += encodeCharset;
			}
			return result;
		}

		internal void SetFullCharset(string value)
		{
			int separator;
			if (value == null)
			{
				value = "";
			}
			// Splits at the first "/", so "a/b" sets charset "a" and encodeCharset "b". Without a
			// "/", both fields get the whole value.
			separator = value.IndexOf("/", StringComparison.Ordinal);
			charset = separator == -1 ? value : ByteStringHelper.k(value, 0, separator);
			encodeCharset = separator == -1 ? value : ByteStringHelper.CU(value, separator + 1);
		}

		internal string GetCharset()
		{
			string result = charset == null ? "" : charset;
			return result;
		}

		internal void SetCharset(string value)
		{
			charset = value;
		}

		internal void SetLanguage(string value)
		{
			encodeCharset = value == null ? "" : value;
		}

		public static string DecodeHeader(string header)
		{
			string result = "";
			int start, end, encodingStart, textStart;
			int position = 0;
			HttpRequestSender decoder = new HttpRequestSender(null, new object());

			while (true)
			{
				start = header.IndexOf("=?", position, StringComparison.Ordinal);
				if (start == -1)
				{
					break;
				}
				start += 2;
				end = header.IndexOf("?=", start, StringComparison.Ordinal);
				if (end == -1)
				{
					break;
				}
				// Copies the text between the previous word and this "=?". Once output exists,
				// this gap is trimmed, so whitespace between adjacent encoded words disappears.
				string prefix = ByteStringHelper.k(header, position, start - 2);
				result += result.Length > 0 ? prefix.Trim() : prefix;
				encodingStart = header.IndexOf("?", start, StringComparison.Ordinal);
				if (encodingStart == -1)
				{
					break;
				}
				string wordCharset = ByteStringHelper.k(header, start, encodingStart);
				encodingStart++;
				textStart = header.IndexOf("?", encodingStart, StringComparison.Ordinal);
				if (textStart == -1)
				{
					break;
				}
				string encoding = ByteStringHelper.k(header, encodingStart, textStart);
				textStart++;
				// If the closing "?=" is missing, position goes back to the word's "=?", so the
				// final tail copy keeps the raw word.
				position = header.IndexOf("?=", textStart, StringComparison.Ordinal);
				if (position == -1)
				{
					position = start - 2;
					break;
				}
				string text = ByteStringHelper.k(header, textStart, position);
				try
				{
					// If ByteStringHelper.CD matches encoding against "b", mode 1 is used. Any
					// other encoding uses mode 2, and underscores become spaces first, as
					// Q-encoded words require.
					int transferEncoding = ByteStringHelper.CD(encoding, "b") ? 1 : 2;
					if (transferEncoding == 2)
					{
						text = text.Replace('_', ' ');
					}
					decoder.g(ByteStringHelper.Ae(text));
					decoder.O(transferEncoding);
					decoder.HL(1);
					result += ByteStringHelper.CS(decoder.k(), wordCharset);
				}
				catch (Exception)
				{
				}
				// Skips the "?=" and at most one following space.
				position += 2;
				if (header.IndexOf(" ", position, StringComparison.Ordinal) == position)
				{
					position++;
				}
			}
			result += ByteStringHelper.CU(header, position);

			string decoded = "";
			end = 0;
			while (true)
			{
				// An ESC $ @ anywhere after end is chosen before an ESC $ B, even if the ESC $ B
				// comes earlier.
				start = result.IndexOf("\u001B$@", end, StringComparison.Ordinal);
				if (start == -1)
				{
					start = result.IndexOf("\u001B$B", end, StringComparison.Ordinal);
				}
				if (start == -1)
				{
					break;
				}
				decoded += ByteStringHelper.k(result, end, start);
				end = result.IndexOf("\u001B(B", start, StringComparison.Ordinal);
				if (end == -1)
				{
					end = result.IndexOf("\u001B(J", start, StringComparison.Ordinal);
				}
				if (end == -1)
				{
					// For an unterminated run, everything from its escape onward is copied raw by
					// the tail copy below.
					end = start;
					break;
				}
				// The run includes its 3-byte closing escape before being decoded as ISO-2022-JP.
				end += 3;
				try
				{
					decoded += ByteStringHelper.CS(ByteStringHelper.Ae(ByteStringHelper.k(result, start, end)), "ISO-2022-JP");
				}
				catch (Exception)
				{
				}
			}
			// Text after the last escape run is copied; when no run is found end stays 0 and
			// the whole result is kept.
			if (end >= 0 && end < result.Length)
			{
				decoded += ByteStringHelper.CU(result, end);
			}
			return decoded.Trim();
		}

		internal string DecodeRange(byte[] data, int offset, int count)
		{
			string result = charset != null && charset.Length > 0 ? ByteStringHelper.V(data, offset, count, charset) : ByteStringHelper.C(data, offset, count);
			return result;
		}

		internal string DecodeAll(byte[] data)
		{
			string result = charset != null && charset.Length > 0 ? ByteStringHelper.CS(data, charset) : ByteStringHelper.Ag(data);
			return result;
		}

		internal byte[] EncodeString(string text)
		{
			byte[] result = encodeCharset != null && encodeCharset.Length > 0 ? ByteStringHelper.CB(text, encodeCharset) : ByteStringHelper.AJ(text);
			return result;
		}
	}
}
