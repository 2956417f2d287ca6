/*
 * Builds an RTF document from separate buffers. Y appends entries to the font table and O to the
 * color table, and X appends formatted text to the body using the font and color indices those two
 * return. w wraps the header control words, both tables and the body into one group and returns
 * it, so every Y, O and X call has to come before w. The instance G escapes text character by
 * character. The static G and h map between code page numbers and charset numbers.
 */
using rxo220u;
using System;
using System.Text;

namespace rxo220u
{
	internal sealed class WXc
	{

		/// <summary>
		/// Written as \ansicpg in the header, and used by X to encode text whose charset is -1.
		/// </summary>
		private int codePage;
		/// <summary>
		/// The charset that the static G gives for codePage (for example 1252 gives 0, and an
		/// unlisted code page gives -1); Y falls back to it when given charset -1 or 0.
		/// </summary>
		private int defaultCharset;
		/// <summary>
		/// Stays at -1 until the first entry, so the first Y call also writes the table keyword and
		/// returns 0; lastColor works the same way for O.
		/// </summary>
		private int lastFont = -1;
		private int lastColor = -1;

        private ckS document = new ckS();
        private ckS fontTable = new ckS();
        private ckS colorTable = new ckS();
        private ckS content = new ckS();

        public WXc(int codePage)
		{
			this.codePage = codePage;
			defaultCharset = G(codePage);
		}

		/// <summary>
		/// Builds into document, which is never reset, so a second call appends another complete
		/// group after the first; each table gets a group of its own.
		/// </summary>
		public string w()
		{
			OpenGroup(document);
			WriteControl(document, "rtf1");
			WriteControl(document, "ansi");
			WriteControl(document, "ansicpg" + codePage);
			WriteControl(document, "deff0");
			WriteControl(document, "deflang1033");
			WriteControl(document, "deflangfe2052");
			OpenGroup(document);
			WriteText(document, fontTable.ToString());
			CloseGroup(document);
			OpenGroup(document);
			WriteText(document, colorTable.ToString());
			CloseGroup(document);
			WriteControl(document, "viewkind0");
			WriteControl(document, "uc1");
			WriteText(document, content.ToString());
			CloseGroup(document);

			return document.ToString();
		}

		/// <summary>
		/// Fonts are numbered from 0 in call order, so the second call writes \f1 and returns 1.
		/// </summary>
		public int Y(string name, int charset)
		{
			int result;

			if (lastFont == -1)
				WriteControl(fontTable, "fonttbl");

			lastFont++;
			OpenGroup(fontTable);
			WriteControl(fontTable, "f" + lastFont);
			WriteControl(fontTable, "fnil");
			WriteControl(fontTable, "fcharset" + (charset == -1 || charset == 0 ? defaultCharset : charset));
			// Charset 0 writes the name unescaped; any other value, including -1, escapes the name
			// with the code page that h gives for that charset.
			if (charset == 0)
			{
				WriteText(fontTable, " " + name);
			}
			else
			{
				WriteText(fontTable, " " + this.G(name, h(charset)));
			}
			WriteText(fontTable, ";");
			CloseGroup(fontTable);
			result = lastFont;

			return result;
		}

		/// <summary>
		/// Components passed as -1 are left out, but the ";" still closes the entry, so O(-1, -1,
		/// -1) adds an empty entry and still uses up an index.
		/// </summary>
		public int O(int red, int green, int blue)
		{
			int result;

			if (lastColor == -1)
				WriteControl(colorTable, "colortbl");

			lastColor++;
			if (red != -1)
			{
				WriteControl(colorTable, "red" + red);
			}
			if (green != -1)
			{
				WriteControl(colorTable, "green" + green);
			}
			if (blue != -1)
			{
				WriteControl(colorTable, "blue" + blue);
			}
			WriteText(colorTable, ";");
			result = lastColor;

			return result;
		}

		/// <summary>
		/// Splits the text on "\r\n" and gives each line the full set of formatting control words
		/// again, switching its toggles off after the line's text; every line after the first
		/// starts with \par\pard.
		/// </summary>
		public void X(string text, int font, int color, int charset, int size, bool bold, bool italic, bool strike, bool outline, bool shadow,
		string underline, string vertAlign)
		{
			if (text != null)
			{
				string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

				if (lines != null)
				{
					int lineIndex;
					cup closers;
					char lastChar;
					string closer;

					for (lineIndex = 0; lineIndex < lines.Length; lineIndex++)
					{
						if (lineIndex > 0)
						{
							WriteControl(content, "par");
							WriteControl(content, "pard");
						}

						closers = new cup();

						if (font != -1)
						{
							WriteControl(content, "f" + font);
						}
						if (color != -1)
						{
							WriteControl(content, "cf" + color);
						}
						if (size != 0)
						{
							// Size is doubled, so 11 becomes \fs22, because RTF font size counts
							// half points.
							WriteControl(content, "fs" + (size * 2));
						}
						if (bold)
						{
							this.WriteToggle(content, closers, "b", "b0");
						}
						if (italic)
						{
							this.WriteToggle(content, closers, "i", "i0");
						}
						if (strike)
						{
							this.WriteToggle(content, closers, "strike", "strike0");
						}
						if (outline)
						{
							this.WriteToggle(content, closers, "outl", "outl0");
						}
						if (shadow)
						{
							this.WriteToggle(content, closers, "shad", "shad0");
						}
						// Underline values other than the five named here add nothing.
						if (underline != null)
						{
							if (underline.Equals("single") || underline.Equals("singleAccounting"))
							{
								this.WriteToggle(content, closers, "ul", "ul0");
							}
							else if (underline.Equals("double") || underline.Equals("doubleAccounting"))
							{
								this.WriteToggle(content, closers, "uldb", "uldb0");
							}
							else if (underline.Equals("none"))
							{
								WriteControl(content, "ul0");
							}
						}
						if (vertAlign != null)
						{
							if (vertAlign.Equals("baseline"))
							{
								WriteControl(content, "nosupersub");
							}
							else if (vertAlign.Equals("superscript"))
							{
								// Superscript and subscript are both closed with \nosupersub.
								this.WriteToggle(content, closers, "super", "nosupersub");
							}
							else if (vertAlign.Equals("subscript"))
							{
								this.WriteToggle(content, closers, "sub", "nosupersub");
							}
						}

						// A control word that ends in a letter or digit would run into the
						// following text, so a space is added after it; an empty body also starts
						// with one space.
						if (content.Y() > 0)
						{
							lastChar = content.O(content.Y() - 1);
							if (Char.IsLetter(lastChar) || Char.IsDigit(lastChar))
							{
								content.Mg(" ");
							}
						}
						else
						{
							content.Mg(" ");
						}

						// The text is encoded with the code page h gives for charset, or with the
						// document's codePage when charset is -1.
						WriteText(content, this.G(lines[lineIndex], charset == -1 ? codePage : h(charset)));
						// Closers are popped from the end, so toggles close in reverse order: bold
						// then italic is switched off as \i0 then \b0.
						while (true)
						{
							if (closers.O() == 0)
							{
								break;
							}
							int last = closers.O() - 1;
							closer = (string)closers.C(last);
							closers.RemoveAt(last);
							WriteControl(content, closer);
						}
					}
				}
			}
		}

		private void WriteToggle(ckS target, cup closers, string control, string closer)
		{
			WriteControl(target, control);
			closers.Add(closer);
		}

		/// <summary>
		/// No trailing space is added here; the only separator is the one inserted just before each
		/// line's text.
		/// </summary>
		private void WriteControl(ckS target, string control)
		{
			target.Mg("\\").Mg(control);
		}

		private void WriteText(ckS target, string text)
		{
			target.Mg(text);
		}

		private void OpenGroup(ckS target)
		{
			target.Mg("{");
		}

		private void CloseGroup(ckS target)
		{
			target.Mg("}");
		}

		/// <summary>
		/// Returns null for null text; otherwise it walks the text once, escaping each character.
		/// </summary>
		protected internal string G(string text, int textCodePage)
		{
			string result;
			if (text != null)
			{
				ckS builder = new ckS();
				int pos = 0;
				int length = text.Length;
				if (textCodePage == 0)
				{
					builder.Mg("\\uc0");
				}
				while (pos <= length - 1)
				{
					char ch = text[pos];
					pos++;

					// Characters below 32 and from 128 to 255 are written as \' plus their own
					// value in hex, whatever the code page, so é (233) becomes \'e9.
					if (ch < 32 && ch >= 0 || ch >= 128 && ch <= 255)
					{
						builder.Mg("\\'" + this.x((byte)ch));
						continue;
					}
					if (ch < 128 && ch >= 32)
					{
						// Backslash and braces would be read as RTF syntax, so they are written as
						// \'5c, \'7b and \'7d.
						if (ch == '\\')
						{
							builder.Mg("\\'5c");
						}
						else if (ch == '{')
						{
							builder.Mg("\\'7b");
						}
						else if (ch == '}')
						{
							builder.Mg("\\'7d");
						}
						else
						{
							builder.Mg(ch);
						}
					}
					else if (textCodePage == 0)
					{
						builder.Mg("\\u" + (int)ch);
					}
					else
					{
						// Otherwise the character is encoded with the given code page, and each
						// resulting byte is written as a hex escape, so a two-byte result gives
						// two \'xx escapes.
						byte[] bytes = Encoding.GetEncoding(textCodePage).GetBytes("" + ch);
						for (int index = 0; index < bytes.Length; index++)
							builder.Mg("\\'" + this.x(bytes[index]));
					}
				}

				if (textCodePage == 0)
				{
					builder.Mg("\\ud");
				}

				result = builder.ToString();
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Two lowercase hex digits, so 10 gives "0a".
		/// </summary>
		public string x(byte value)
		{
			string result = value.ToString("x2");

			return result;
		}

		/// <summary>
		/// Returns -1 for any code page not listed. h reverses most of these pairs, so G(1252) is 0
		/// and h(0) is 1252.
		/// </summary>
		public static int G(int codePage)
		{
			int charset = -1;
			int result;
			switch (codePage)
			{
				case 0: charset = 1; break;
				case 437: charset = 254; break;
				case 850: charset = 255; break;
				case 874: charset = 222; break;
				case 932: charset = 128; break;
				case 936: charset = 134; break;
				case 949: charset = 129; break;
				case 950: charset = 136; break;
				case 1250: charset = 238; break;
				case 1251: charset = 204; break;
				case 1252: charset = 0; break;
				case 1253: charset = 161; break;
				case 1254: charset = 162; break;
				case 1255: charset = 177; break;
				case 1256: charset = 178; break;
				case 1257: charset = 186; break;
				case 1258: charset = 163; break;
				case 1361: charset = 130; break;
				case 10000: charset = 77; break;
				case 10001: charset = 78; break;
				case 10002: charset = 81; break;
				case 10003: charset = 79; break;
				case 10004: charset = 84; break;
				case 10005: charset = 83; break;
				case 10006: charset = 85; break;
				case 10007: charset = 89; break;
				case 10008: charset = 80; break;
				case 10021: charset = 87; break;
				case 10029: charset = 88; break;
				case 10081: charset = 86; break;
				case 42: charset = 2; break;
			};
			result = charset;
			return result;
		}

		/// <summary>
		/// Returns -1 for any charset not listed.
		/// </summary>
		public static int h(int charset)
		{
			int codePage = -1;
			int result;
			switch (charset)
			{
				case 0: codePage = 1252; break;
				case 1: codePage = 0; break;
				case 2: codePage = 42; break;
				case 254: codePage = 437; break;
				case 255: codePage = 850; break;
				case 222: codePage = 874; break;
				case 128: codePage = 932; break;
				case 134: codePage = 936; break;
				case 129: codePage = 949; break;
				case 136: codePage = 950; break;
				case 238: codePage = 1250; break;
				case 204: codePage = 1251; break;
				case 161: codePage = 1253; break;
				case 162: codePage = 1254; break;
				case 177: codePage = 1255; break;
				case 178: codePage = 1256; break;
				case 186: codePage = 1257; break;
				case 163: codePage = 1258; break;
				case 130: codePage = 1361; break;
				case 77: codePage = 10000; break;
				case 78: codePage = 10001; break;
				case 81: codePage = 10002; break;
				case 79: codePage = 10003; break;
				case 84: codePage = 10004; break;
				case 83: codePage = 10005; break;
				case 85: codePage = 10006; break;
				case 89: codePage = 10007; break;
				case 80: codePage = 10008; break;
				case 87: codePage = 10021; break;
				case 88: codePage = 10029; break;
				case 86: codePage = 10081; break;
			}
			result = codePage;
			return result;
		}
	}
}
