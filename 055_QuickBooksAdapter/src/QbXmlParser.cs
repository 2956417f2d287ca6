/*
 * Converts text to and from XML character escapes and reads names, attribute values and text from
 * XmlNode objects. EscapeXml and UnescapeXml are static and use no parser state. GetDisplayName
 * and GetAlternateName return empty unless both the node and the inherited w are set, and
 * GetEncodedText changes its output only when ConvertEncoding is true.
 */
using System;
using System.Text;

namespace QuickBooksAdapter
{
	internal sealed class QbXmlParser : XmlReaderHelper
	{
		public bool ConvertEncoding = false;

		public QbXmlParser() : base(null, new object())
		{
		}

		public static string UnescapeXml(string text)
		{
			string result = "";
			// On a named entity the single character is appended and index moves ahead by the
			// entity length less one, so the loop increment lands just after it; "a&amp;b" gives
			// "a&b".
			for (int index = 0; index < text.Length; index++)
			{
				if (text[index] != '&')
				{
					result += text[index];
				}
				else if (StringUtil.g(text, index, index + 4).Equals("&lt;"))
				{
					result += '<';
					index += 3;
				}
				else if (StringUtil.g(text, index, index + 4).Equals("&gt;"))
				{
					result += '>';
					index += 3;
				}
				else if (StringUtil.g(text, index, index + 5).Equals("&amp;"))
				{
					result += '&';
					index += 4;
				}
				else if (StringUtil.g(text, index, index + 6).Equals("&apos;"))
				{
					result += '\'';
					index += 5;
				}
				else if (StringUtil.g(text, index, index + 6).Equals("&quot;"))
				{
					result += '"';
					index += 5;
				}
				else if (StringUtil.g(text, index, index + 3).ToLower().Equals("&#x"))
				{
					result += '&';
				}
				else if (index + 1 < text.Length && text[index + 1] == '#')
				{
					// When nothing follows "&#", or no later ';' exists, the '&' is dropped and
					// scanning resumes at the '#', so "&#12" gives "#12".
					if (index + 2 >= text.Length)
					{
						continue;
					}
					int end = text.IndexOf(';', index + 2);
					if (end == -1)
					{
						continue;
					}
					try
					{
						string code = StringUtil.g(text, index + 2, end);
						// An empty code, as in "&#;", continues without moving index, so the '#'
						// and ';' are copied and the output is "#;".
						if (code.Length == 0)
						{
							continue;
						}
						// Decimal only: "&#233;" gives 'é'. A non-numeric code is swallowed by the
						// catch, but the index still jumps past the ';'.
						result += (char)int.Parse(code);
					}
					catch (Exception)
					{
					}
					index = end;
				}
				else
				{
					result += '&';
				}
			}
			return result;
		}

		public static string EscapeXml(string text)
		{
			string result = "";
			// Characters above 0x7F become decimal references, so 'é' gives "&#233;", which
			// UnescapeXml reverses. Control characters below a space are dropped, except tab, LF
			// and CR.
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (ch > '\u007f')
				{
					result = string.Concat(new object[]
					{
						result,
						"&#",
						(int)ch,
						";"
					});
				}
				else if (ch < ' ')
				{
					if (ch == '\t' || ch == '\n' || ch == '\r')
					{
						result += ch;
					}
				}
				else
				{
					switch (ch)
					{
					case '<':
						result += "&lt;";
						break;
					case '>':
						result += "&gt;";
						break;
					case '\'':
						result += "&apos;";
						break;
					case '"':
						result += "&quot;";
						break;
					case '&':
						// An '&' followed by "#x" or "#X" is copied as is, so an existing hex
						// reference stays intact. Every other '&' becomes "&amp;", so "a&b" gives
						// "a&amp;b".
						if (index + 2 < text.Length && text[index + 1] == '#' && (text[index + 2] == 'x' || text[index + 2] == 'X'))
						{
							result += '&';
						}
						else
						{
							result += "&amp;";
						}
						break;
					default:
						result += ch;
						break;
					}
				}
			}
			return result;
		}

		public static void CheckEscaping(string text)
		{
			string escaped = QbXmlParser.EscapeXml(text);
		}

		public string GetDisplayName(XmlNode node)
		{
			if (node == null || this.w == null)
			{
				return "";
			}
			return this.W(node.cie, node.w);
		}

		public string GetAlternateName(XmlNode node)
		{
			if (node == null || this.w == null)
			{
				return "";
			}
			return this.W(node.cif, node.b);
		}

		/// <summary>
		/// Returns q() of the first entry in node.h whose v() equals name. It returns "" when node
		/// or node.h is null or when nothing matches.
		/// </summary>
		public string FindFieldValue(XmlNode node, string name)
		{
			if (node == null || node.h == null)
			{
				return "";
			}
			for (int index = 0; index < node.h.v(); index++)
			{
				GE attribute = (GE)node.h.q(index);
				if (attribute.v().Equals(name))
				{
					return attribute.q();
				}
			}
			return "";
		}

		/// <summary>
		/// When ConvertEncoding is set, text that holds characters in 0x7F–0x9F and none above 0xFF
		/// is re-read as Windows-1252 from its Latin-1 bytes. Other text is returned as is.
		/// </summary>
		public string GetEncodedText(XmlNode node)
		{
			if (this.ConvertEncoding)
			{
				bool hasControlChars = false;
				bool hasWideChars = false;
				int length = node.J().Length;
				for (int index = 0; index < length; index++)
				{
					char ch = node.J()[index];
					// A character above 0xFF cannot survive the ISO-8859-1 byte round trip, so
					// finding one stops the scan and leaves the text unchanged.
					if (ch > '\u00ff')
					{
						hasWideChars = true;
						break;
					}
					if (ch >= '\u007f' && ch <= '\u009f')
					{
						hasControlChars = true;
					}
				}
				if (hasControlChars && !hasWideChars)
				{
					// ISO-8859-1 turns each character up to 0xFF into the byte of the same value,
					// and Windows-1252 then decodes those bytes, so U+0080 becomes '€'.
					return Encoding.GetEncoding("Windows-1252").GetString(Encoding.GetEncoding("iso-8859-1").GetBytes(node.J()));
				}
			}
			return node.J();
		}
	}
}
