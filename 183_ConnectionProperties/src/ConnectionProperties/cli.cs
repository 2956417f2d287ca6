using System;
using ConnectionProperties;
using System.Runtime.CompilerServices;

namespace ConnectionProperties
{
	/// <summary>
	/// MIME header text codec: encodes and decodes encoded-words and tracks the preset charsets.
	/// </summary>
	/// <remarks>
	/// Instances of this class are <b>stateful</b> and <b>NOT</b> thread safe. 
	/// </remarks>
	internal sealed class MimeTextCodec : StringUtil
	{
		/// <summary>
		/// Mode values accepted by SetMode; any value outside 0..1 falls back to NONE.
		/// </summary>
		private const int NONE = 0;
		private const int JIS = 1;

		private static ObjectList defaultCodepage;
		private int compatibility;
		private String mMimeCharset;
		private String mMimeCharset_JIS;

		/// <summary>
		/// The static default list always holds exactly the empty charset and US-ASCII, matching
		/// what NONE mode builds.
		/// </summary>
		static MimeTextCodec()
		{
			defaultCodepage = new ObjectList();
			defaultCodepage.Add("");
			defaultCodepage.Add("US-ASCII");
		}

		private ObjectList codepage = new ObjectList();

		/// <summary>
		/// Creates the codec.
		/// </summary>
		/// <param name="enabled">If <tt>false</tt> the multibyte support is disabled.</param>
		public MimeTextCodec(bool enabled) : base()
		{
			// When multibyte support is disabled no mode is applied, so compatibility stays 0 and
			// both charset fields stay null until set explicitly.
			if (enabled)
			{
				// Code page 932 selects JIS mode; any other code page selects NONE.
				if (StringUtil.v().CodePage == 932)
				{
					SetMode(1);
				}
				else
				{
					SetMode(0);
				}
			}
		}

		/// <summary>
		/// Creates the codec with multibyte support enabled.
		/// </summary>
		public MimeTextCodec() : this(true)
		{
		}

		/// <summary>
		/// Sets the MIME charset compatibility mode.
		/// </summary>
		/// <param name="pCodepage">The mode; values out of range select none.</param>
		internal void SetMode(int pCodepage)
		{
			// Out-of-range input, including negatives and 2 or more, becomes NONE rather than an
			// error.
			compatibility = pCodepage < 0 || pCodepage >= 2 ? NONE : pCodepage;
			// The list is rebuilt on every call, so a mode change never keeps charsets from the
			// previous mode.
			codepage = new ObjectList();
			switch (compatibility)
			{
				case NONE :
					// NONE clears both charsets to null, which the getters report as empty
					// strings.
					mMimeCharset = mMimeCharset_JIS = null;
					codepage.Add("");
					codepage.Add("US-ASCII");
					break;
				case JIS :
					mMimeCharset_JIS = "ISO-2022-JP";
					// JIS mode leaves the decode charset empty so decoding falls back to the
					// default conversion, while encoding uses ISO-2022-JP.
					mMimeCharset = "";
					codepage.Add("");
					codepage.Add("US-ASCII");
					codepage.Add("ISO-2022-JP");
					break;
			}
		}

		/// <summary>
		/// Gets the current compatibility mode.
		/// </summary>
		/// <returns>The compatibility mode.</returns>
		internal int GetMode()
		{
			return compatibility;
		}

		/// <summary>
		/// Applies the current compatibility mode again.
		/// </summary>
		internal void Reset()
		{
			// Rebuilding from the stored mode discards any charsets set since the last SetMode
			// call.
			SetMode(compatibility);
		}

		/// <summary>
		/// Get the preset MIME charsets.
		/// </summary>
		/// <returns>Concatenated MIME charset list.</returns>
		internal String GetFullCharset()
		{
			String ret = mMimeCharset == null ? "" : mMimeCharset;
			// The encoding charset is appended only when it is non-empty and differs from the
			// decode charset; for example "" and "ISO-2022-JP" give "ISO-2022-JP", while "X" and
			// "Y" give "X/Y".
			if (mMimeCharset_JIS != null && mMimeCharset_JIS.Length > 0 && !ret.Equals(mMimeCharset_JIS))
			{
				if (ret.Length > 0) {ret += "/";}
				ret += mMimeCharset_JIS;
			}
			return ret;
		}

		/// <summary>
		/// Set the preset MIME charset / charsets.
		/// </summary>
		/// <param name="charsets">One charset, or two separated by a slash.</param>
		internal void ParseCharsetSpec(String charsets)
		{
			if (charsets == null) {charsets = "";}
			// Without a slash the same text becomes both charsets; with one, the part before it is
			// the decode charset and the part after it is the encoding charset.
			int idx = charsets.IndexOf("/", StringComparison.Ordinal);
			mMimeCharset = idx == - 1 ? charsets : charsets.Substring(0, idx);
			mMimeCharset_JIS = idx == - 1 ? charsets : charsets.Substring(idx + 1);
		}

		/// <summary>
		/// Get current MIME charset.
		/// </summary>
		/// <returns>Current charset.</returns>
		internal String GetCharset()
		{
			String ret = mMimeCharset == null ? "" : mMimeCharset;
			return ret;
		}

		/// <summary>
		/// Set MIME charset.
		/// </summary>
		/// <param name="mimeCharset">Charset to set.</param>
		internal void SetCharsetName(String mimeCharset)
		{
			mMimeCharset = mimeCharset;
		}

		/// <summary>
		/// Set the MIME charset used for encoding.
		/// </summary>
		/// <param name="charset">Charset to set.</param>
		internal void SetEncodingName(String charset)
		{
			mMimeCharset_JIS = charset == null ? "" : charset;
		}

		/// <summary>
		/// Returns the MIME charset used for encoding.
		/// </summary>
		/// <returns>Charset.</returns>
		internal String GetEncodingName()
		{
			String ret = mMimeCharset_JIS == null ? "" : mMimeCharset_JIS;
			return ret;
		}

		/// <summary>
		/// Get the charset class of given character. 
		/// </summary>
		/// <param name="b">character</param>
		/// <returns>UTF-8 for non-ASCII characters, otherwise an empty string.</returns>
		private static String getEncoding(char b)
		{
			// The mask keeps every bit above the low seven, so only characters from U+0000 to
			// U+007F count as ASCII.
			String set = (b & 65408) != 0 ? "UTF-8" : "";
			return set;
		}

		/// <summary>
		/// Creates a MIME header value from the given text. 
		/// </summary>
		/// <param name="name">Text to encode.</param>
		/// <param name="maxLen">Maximum line length.</param>
		/// <returns>Encoded string.</returns>
		internal String EncodeLine(String name, int maxLen)
		{
			String ret = EncodeHeader("", name, maxLen, "");
			return ret;
		}

		/// <summary>
		/// Creates a MIME header value from the given text using the preset encoding charset.
		/// </summary>
		/// <param name="encoding">Text put in front of the value.</param>
		/// <param name="name">Text to encode.</param>
		/// <param name="maxLen">Maximum line length.</param>
		/// <returns>Encoded string.</returns>
		internal String EncodeWithCharset(String encoding, String name, int maxLen)
		{
			String ret = EncodeHeader(encoding, name, maxLen, mMimeCharset_JIS == null ? "" : mMimeCharset_JIS);
			return ret;
		}

		/// <summary>
		/// Appends bytes and folds the current line when it exceeds the limit.
		/// </summary>
		private static int appendFolded(ByteBuffer buff, byte[] bytes, int start, int fold)
		{
			buff.Append(bytes);
			start += bytes.Length;
			// Folding happens only once the running line length passes the limit; the line is then
			// broken at the last line break in the buffer.
			if (start > fold)
			{
				int newlen = Math.Max(buff.LastIndexOf(ArrayDefaults.fzo), buff.LastIndexOf(ArrayDefaults.I));
				// If an earlier CR or LF is found before any blank, the line is already broken and
				// no fold is inserted.
				for (int idx = newlen - 1; idx > 0; idx--)
				{
					byte b = buff.GetByte(idx);
					if (b == 10 || b == 13)
					{
						return start;
					}
					//blank
					if (b == 9 || b == 32)
					{
						break;
					}
				}
				byte[] bytes2 = buff.SliceFrom(newlen);
				// The tail after the last break is cut off, the fold sequence is appended and the
				// tail is added back; the new line length is the tail's length.
				buff.Truncate(newlen).Append(ArrayDefaults.e).Append(bytes2);
				start = bytes2.Length;
			}
			return start;
		}

		/// <summary>
		/// Appends text to the header, as plain words or as B-encoded words in the given charset.
		/// </summary>
		private static void addEncodedHeader(ByteBuffer buff, String name, String jis, String encoding, int fold)
		{
			// If no fold sequence exists yet, LastIndexOf returns -1, which gives 1, and the line
			// start becomes 0.
			int headerLen = buff.LastIndexOf(ArrayDefaults.e) + 2;
			if (headerLen == 1)
			{
				headerLen = 0;
			}
			int start = buff.GetLength() - headerLen;
			//ASCII
			if (jis.Equals("") || jis.Equals("US-ASCII"))
			{
				TextBuilder tmp = new TextBuilder();
				int i = 0;
				while (i < name.Length)
				{
					char c = name[i];
					if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
					{
						start = appendFolded(buff, StringUtil.nF(tmp.g()), start, fold);
						tmp = new TextBuilder(("" + c));
					}
					else
					{
						tmp.YIA(c);
					}
					i++;
				}
				appendFolded(buff, StringUtil.nF(tmp.g()), start, fold);
			}
			//Non-ASCII
			else
			{
				ByteBuffer enc = new ByteBuffer();
				AsnReader base64encoder = new AsnReader(null, new System.Object());
				base64encoder.j(1);
				base64encoder.Rq(false);
				int lastEnd = 0;
				if (encoding.Equals(""))
				{
					// This reads name[0] without checking, so it assumes the text is non-empty
					// whenever the previous charset is empty.
					char c = name[lastEnd];
					//leading white space stays outside the encoded word
					if (c == ' ' || c == '\t')
					{
						lastEnd++;
						start = appendFolded(buff, new byte[]{(byte) c}, start, fold);
					}
				}
				else
				{
					enc.AssignAll(ArrayDefaults.fzo);
				}
				byte[] head = StringUtil.nF("=?" + jis + "?B?");
				byte[] tail = StringUtil.nF("?=");
				int W = head.Length + tail.Length;
				// The budget is turned from encoded characters into raw bytes: each 4 Base64
				// characters carry 3 bytes. For example, with fold 76 and "=?ISO-2022-JP?B?" plus
				// "?=" (W = 18), the budget is (76-4-18)*3/4 = 40.
				fold = (fold - 4 - W) * 3 / 4;
				while (lastEnd < name.Length)
				{
					try
					{
						int add = fold - start;
						// When fewer than 16 bytes are left on the current line, the budget is
						// measured again from the last line break. If it is still short, a full
						// line is assumed.
						if (add < 16)
						{
							int begin = Math.Max(buff.LastIndexOf(ArrayDefaults.fzo), buff.LastIndexOf(ArrayDefaults.I));
							add = fold - (buff.GetLength() - begin);
						}
						if (add < 16)
						{
							add = fold - 1;
						}
						// The budget is scaled by 3/4 and halved to allow up to two bytes per
						// character. Two characters are held back unless the end of the text is
						// reached, which leaves room for charset shift sequences.
						int contentEnd = lastEnd + ((add *= 3) / 4) / 2;
						if (contentEnd > name.Length)
						{
							contentEnd = name.Length;
						}
						else
						{
							contentEnd -= 2;
						}
						base64encoder.F(StringUtil.DQ(StringUtil.wt(name, lastEnd, contentEnd), jis));
						base64encoder.Rs(2);
						byte[] encoded = base64encoder.H();
						enc.AppendRange(head, 0, head.Length);
						enc.AppendRange(encoded, 0, encoded.Length);
						enc.AppendRange(tail, 0, tail.Length);
						// A fold is added between encoded words only when more text follows.
						if (contentEnd < name.Length)
						{
							enc.AppendRange(ArrayDefaults.e, 0, ArrayDefaults.e.Length);
						}
						start = appendFolded(buff, enc.ToArray(), start, fold);
						lastEnd = contentEnd;
						enc.AssignAll(ArrayDefaults.fzo);
					}
					catch (Exception)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Creates a MIME header value, encoding the non-ASCII runs of the text as encoded-words.
		/// </summary>
		/// <param name="encoding">Text put in front of the value.</param>
		/// <param name="name">Unencoded text.</param>
		/// <param name="maxLen">Maximum line length.</param>
		/// <param name="jis">Charset for non-ASCII text; if empty, UTF-8 is used.</param>
		/// <returns>Encoded header value.</returns>
		public static String EncodeHeader(String encoding, String name, int maxLen, String jis)
		{
			ByteBuffer buffer = new ByteBuffer();
			buffer.AppendText(encoding);
			String head = "";
			String tail = "";
			//charset of the current run
			String curr = "";
			//charset of the pending text
			String last = "";
			//charset used before the pending text
			String previous = "";
			for (int i = 0; i < name.Length; i++)
			{
				char charo = name[i];
				// CR and LF are turned into spaces, so the output never carries the caller's line
				// breaks.
				if (charo == '\r' || charo == '\n')
				{
					charo = ' ';
				}
				if (charo == ' ' || charo == '\t')
				{
					head += tail;
					tail = "" + charo;
					curr = "";
				}
				else if (charo == '"')
				{
					// A quote preceded by a backslash stays literal. An unescaped quote flushes
					// the pending text and is written on its own in plain ASCII.
					if (!tail.ToString().EndsWith("\\", StringComparison.Ordinal))
					{
						head += tail;
						if (head.Length > 0)
						{
							addEncodedHeader(buffer, head.ToString(), last, previous, maxLen);
						}
						head = "";
						addEncodedHeader(buffer, "\"", "", last, maxLen);
						previous = last = curr = "";
						tail = "";
					}
					else
					{
						tail += charo;
					}
				}
				else
				{
					String charset = getEncoding(charo);
					if (!charset.Equals(curr))
					{
						if (charset.Equals(last))
						{
							curr = charset;
						}
						else if (!last.Equals(jis) && jis.Length > 0)
						{
							if (head.Length > 0)
							{
								addEncodedHeader(buffer, head.ToString(), last, previous, maxLen);
							}
							head = "";
							previous = last;
							curr = last = jis;
						}
						else if (!charset.Equals("") && jis.Length == 0)
						{
							if (head.Length > 0)
							{
								addEncodedHeader(buffer, head.ToString(), last, previous, maxLen);
							}
							head = "";
							previous = last;
							curr = last = charset;
						}
					}
					tail += charo;
				}
			}
			// The trailing text is always flushed, even when it is empty.
			head += tail;
			addEncodedHeader(buffer, head.ToString(), last, previous, maxLen);
			String ret = StringUtil.nM(buffer.ToArray());
			return ret;
		}

		/// <summary>
		/// Decodes MIME encoded-words to plain text.
		/// </summary>
		/// <param name="fields">MIME field, can include multiple encoded-words.</param>
		/// <returns>Decoded text.</returns>
		internal String DecodeText(String fields)
		{
			String ret = DecodeHeader(fields);
			return ret;
		}

		/// <summary>
		/// Decodes B and Q encoded-words and raw ISO-2022-JP sequences to plain text.
		/// </summary>
		/// <param name="fields">MIME field.</param>
		/// <returns>Decoded text.</returns>
		public static String DecodeHeader(String fields)
		{
			String res = "";
			int wseq;
			int scp;
			int ecp;
			int ext;
			int next = 0;
			AsnReader base64decoder = new AsnReader(null, new System.Object());
			while (true)
			{
				if ((wseq = fields.IndexOf("=?", next, StringComparison.Ordinal)) == - 1)
				{
					break;
				}
				wseq += 2;
				if ((ecp = fields.IndexOf("?=", wseq, StringComparison.Ordinal)) == - 1)
				{
					break;
				}
				String text = StringUtil.wt(fields, next, wseq - 2);
				// The text between encoded words is trimmed except before the first one, so
				// whitespace between adjacent words is dropped.
				res += res.Length > 0 ? text.Trim() : text;
				//CHARSET
				if ((scp = fields.IndexOf("?", wseq, StringComparison.Ordinal)) == - 1)
				{
					break;
				}
				String set = StringUtil.wt(fields, wseq, scp);
				scp++;
				//ENCODING
				if ((ext = fields.IndexOf("?", scp, StringComparison.Ordinal)) == - 1)
				{
					// A malformed encoded word is left where it is, and the rest of the field,
					// starting at its "=?", is appended unchanged.
					next = wseq - 2;
					break;
				}
				String code = StringUtil.wt(fields, scp, ext);
				ext++;
				if ((next = fields.IndexOf("?=", ext, StringComparison.Ordinal)) == - 1)
				{
					next = wseq - 2;
					break;
				}
				String body = StringUtil.wt(fields, ext, next);
				try
				{
					// Any encoding letter other than b (checked through DP) is treated as Q.
					int type = (StringUtil.DP(code, "b") ? 1 : 2);
					//Q encoding uses _ as space
					if (type == 2)
					{
						body = body.Replace('_', ' ');
					}
					base64decoder.s(StringUtil.nF(body));
					base64decoder.j(type);
					base64decoder.Rs(1);
					res += StringUtil.Dn(base64decoder.F(), set);
				}
				catch (Exception)
				{
				}
				// A decode failure is swallowed; the failed word is dropped and parsing moves past
				// its "?=".
				next += 2;
				//skip one space between adjacent encoded words
				if (fields.IndexOf(" ", next, StringComparison.Ordinal) == next)
				{
					next++;
				}
			}
			res += StringUtil.DB(fields, next);
			String fin = "";
			next = 0;
			//decode the ISO-2022-JP sequences
			while (true)
			{
				// The search is for ESC $ @ first and then ESC $ B. The run ends at the next ESC (
				// B or ESC ( J, and the three-byte terminator is included in the decoded slice.
				if ((wseq = res.IndexOf("\u001B$@", next, StringComparison.Ordinal)) == - 1)
				{
					wseq = res.IndexOf("\u001B$B", next, StringComparison.Ordinal);
				}
				if (wseq == - 1)
				{
					break;
				}
				if ((ext = res.IndexOf("\u001B(B", wseq, StringComparison.Ordinal)) == - 1)
				{
					ext = res.IndexOf("\u001B(J", wseq, StringComparison.Ordinal);
				}
				if (ext == - 1)
				{
					break;
				}
				fin += StringUtil.wt(res, next, wseq);
				next = ext + 3;
				try
				{
					fin += StringUtil.Dn(StringUtil.nF(StringUtil.wt(res, wseq, next)), "ISO-2022-JP");
				}
				catch (Exception)
				{
				}
			}
			// If no escape run was found, next is still 0 and all of res is appended.
			if (next >= 0 && next < res.Length)
			{
				fin += StringUtil.DB(res, next);
			}
			// Leading and trailing whitespace is always trimmed from the result.
			String ret = fin.Trim();
			return ret;
		}

		/// <summary>
		/// Converts bytes to text using the preset charset.
		/// </summary>
		/// <param name="bytes">the bytes to convert.</param>
		/// <param name="start">start index of given bytes to read.</param>
		/// <param name="length">read limit.</param>
		/// <returns>The text.</returns>
		internal String DecodeRange(byte[] bytes, int start, int length)
		{
			String ret = mMimeCharset != null && mMimeCharset.Length > 0 ? StringUtil.M(bytes, start, length, mMimeCharset) : StringUtil.ww(bytes, start, length);
			return ret;
		}

		/// <summary>
		/// Converts bytes to text using the preset charset.
		/// </summary>
		/// <param name="bytes">the bytes to convert.</param>
		/// <returns>The text.</returns>
		internal String DecodeBytes(byte[] bytes)
		{
			String ret = mMimeCharset != null && mMimeCharset.Length > 0 ? StringUtil.Dn(bytes, mMimeCharset) : StringUtil.nR(bytes);
			return ret;
		}

		/// <summary>
		/// Converts text to bytes using the preset encoding charset.
		/// </summary>
		/// <param name="text">the text to convert.</param>
		/// <returns>The bytes.</returns>
		internal byte[] GetBytes(String text)
		{
			byte[] ret = mMimeCharset_JIS != null && mMimeCharset_JIS.Length > 0 ? StringUtil.DQ(text, mMimeCharset_JIS) : StringUtil.nx(text);
			return ret;
		}

		/// <summary>
		/// Reads the charset parameter of a Content-Type field.
		/// </summary>
		/// <param name="field">The field value.</param>
		internal void ParseCharsetParam(String field)
		{
			// A null decode charset means NONE mode is active. In that mode Content-Type
			// parameters are ignored.
			if (mMimeCharset == null)
			{
				return;
			}
			int idx;
			// The keyword is searched case-insensitively, but indexes are then taken from the
			// original field. This relies on lowercasing not changing the string's length.
			if ((idx = field.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("charset", StringComparison.Ordinal)) == - 1)
			{
				return;
			}
			if ((idx = field.IndexOf("=", idx, StringComparison.Ordinal)) == - 1)
			{
				return;
			}
			int end = idx + 1;
			idx = field.IndexOf(";", end, StringComparison.Ordinal);
			mMimeCharset = idx == - 1 ? StringUtil.DB(field, end) : StringUtil.wt(field, end, idx);
			mMimeCharset = mMimeCharset.Trim();
			// One quote character is stripped from each end, and either kind is accepted on either
			// side.
			if (mMimeCharset.StartsWith("\"", StringComparison.Ordinal) || mMimeCharset.StartsWith("'", StringComparison.Ordinal))
			{
				mMimeCharset = StringUtil.DB(mMimeCharset, 1);
			}
			if (mMimeCharset.EndsWith("\"", StringComparison.Ordinal) || mMimeCharset.EndsWith("'", StringComparison.Ordinal))
			{
				mMimeCharset = StringUtil.wt(mMimeCharset, 0, mMimeCharset.Length - 1);
			}
			mMimeCharset = StringUtil.nT(mMimeCharset);
		}

		/// <summary>
		/// Doubles the dots that start a line.
		/// </summary>
		internal static ByteBuffer DotStuff(ByteBuffer buff)
		{
			int n = 0;
			byte[] dot = StringUtil.nF(".");
			byte[] crLFdot = StringUtil.nF("\n.");
			ByteBuffer dotstuffed = new ByteBuffer();
			int end;
			// Only a dot at offset 0 is handled here; dots after a line break are handled by the
			// loop.
			if (buff.IndexOf(dot) == 0)
			{
				/* escape a leading dot */
				dotstuffed.Append(dot).Append(dot);
				n = 1;
			}
			// A match at offset 0 is also stuffed, because the test is ">= 0".
			while ((end = buff.IndexOfFrom(crLFdot, n)) >= 0)
			{
				dotstuffed.Append(buff.Slice(n, end)).Append(crLFdot).Append(dot);
				// n moves past "\n." so the copy resumes after the dot that has already been
				// written twice.
				n = end + 2;
			}
			ByteBuffer ret = dotstuffed.Append(buff.Slice(n, buff.GetLength()));
			return ret;
		}
	}
}
