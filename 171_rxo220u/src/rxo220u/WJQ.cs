/*
 * Incremental tokenizer for XML-like markup. Callers append chunks through V(string), j or K. Each
 * chunk goes into the buffer a, and Scan reads only the new characters with a numbered state
 * machine. Because the state and every offset live in fields, a tag, value or comment split across
 * chunks resumes where it stopped. Recognized text, tags, attributes, entity references, comments,
 * processing instructions, declarations and bracketed sections are raised through virtual
 * callbacks, which forward to the SZf handler when one was supplied; during eG the handler reads
 * the attribute value through i() or z(). Compact drops the consumed prefix before each append,
 * and XX or Xs flush trailing text and reset everything.
 */
using System;
using System.Globalization;
using System.Text;

namespace rxo220u
{
	internal class WJQ
	{
		/// <summary>
		/// Matches name=value pairs in processing-instruction data. Group 1 is the name, group 2 an
		/// optional opening quote, and group 3 the value, which runs to the matching quote when
		/// quoted or over word characters otherwise; the trailing \2? consumes the closing quote.
		/// </summary>
		private static WJh attributePattern = new WJh("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
		/// <summary>
		/// Shared class table indexed by UTF-16 code unit: bit 1 marks whitespace, bit 2 a
		/// character that may start a name, bit 4 a character allowed inside a name. It is public
		/// and static, so every instance sees any change made to it.
		/// </summary>
		public static byte[] drd = new byte[65536];
		private byte[] charClasses = drd;
		/// <summary>
		/// Scanner state number; Scan resumes from it on the next chunk.
		/// </summary>
		private int state = 0;
		private WJM nameTable = null;
		private string elementName = null;
		private string attributeName = null;
		/// <summary>
		/// Input appended but not yet removed by Compact; every offset field below indexes into it.
		/// </summary>
		protected StringBuilder a = null;
		protected cuO<string> v = null;
		protected cup H = null;
		private bool enabled = true;
		protected WJd dri = null;
		private int level = 3;
		private bool preserveWhitespace = false;
		private bool closed = false;
		/// <summary>
		/// Index of the next character Scan reads; once a chunk is fully scanned it equals
		/// a.Length.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// Everything before this index is consumed and may be removed by the next Compact; it is
		/// advanced to markPosition after each reported item.
		/// </summary>
		private int discardPosition = 0;
		private int markPosition = 0;
		/// <summary>
		/// textStart..textEnd is the pending character-data range reported by FlushText.
		/// </summary>
		private int textStart = 0;
		private int textEnd = 0;
		/// <summary>
		/// tokenStart..tokenEnd holds the current name, attribute value, comment, declaration or
		/// instruction body.
		/// </summary>
		private int tokenStart = 0;
		private int tokenEnd = 0;
		/// <summary>
		/// entityStart..entityEnd holds a reference name without its leading '&amp;' or '_' and
		/// without the terminator.
		/// </summary>
		private int entityStart = 0;
		private int entityEnd = 0;
		private int tagStart = 0;
		private WJX scope = null;
		/// <summary>
		/// Collects an attribute value in pieces when it contains references; valueBuffered makes
		/// i() return this builder rather than the raw token span.
		/// </summary>
		private ckS valueBuilder = new ckS();
		private bool valueBuffered = false;
		private SZf handler = null;
		private bool checkNames = true;
		private bool standalone = false;
		private bool rawText = false;
		private bool skipEntityHandler = false;
		/// <summary>
		/// Bit 1 enables decoding in ResolveEntity, bit 2 in ResolveHexEscape; set through Y.
		/// </summary>
		private int decodeOptions = 0;
		private bool lineMode = false;
		private string encoding = "";
		private cuO<WJV> pendingEntries = new cuO<WJV>();

		static WJQ()
		{
			// Bit 1: space, tab, LF, CR and form feed form the whitespace set used by the skip
			// loops and by FlushText trimming.
			WJQ.drd[32] |= 1;
			WJQ.drd[9] |= 1;
			WJQ.drd[10] |= 1;
			WJQ.drd[13] |= 1;
			WJQ.drd[12] |= 1;
			// Value 6 sets bits 2 and 4, so the colon, underscore, ASCII letters and the ranges
			// below can both start and continue a name.
			WJQ.drd[58] |= 6;
			WJQ.drd[95] |= 6;
			for (int code = 65; code <= 90; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 97; code <= 122; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 192; code <= 214; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 216; code <= 246; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 248; code <= 767; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 880; code <= 893; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 895; code <= 8191; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 8204; code <= 8205; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 8304; code <= 8591; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 11264; code <= 12271; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 12289; code <= 55295; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 63744; code <= 64975; code++)
			{
				WJQ.drd[code] |= 6;
			}
			for (int code = 65008; code <= 65533; code++)
			{
				WJQ.drd[code] |= 6;
			}
			// Bit 4 alone: these continue a name but cannot start one, so state 2 rejects them
			// after '<' and "<1a>" stays text, while the name loops accept them.
			WJQ.drd[45] |= 4;
			WJQ.drd[46] |= 4;
			WJQ.drd[183] |= 4;
			for (int code = 48; code <= 57; code++)
			{
				WJQ.drd[code] |= 4;
			}
			for (int code = 768; code <= 879; code++)
			{
				WJQ.drd[code] |= 4;
			}
			for (int code = 8255; code <= 8256; code++)
			{
				WJQ.drd[code] |= 4;
			}
		}

		public WJQ(object listener, object context)
		{
			// The listener becomes the callback target only if it is an SZf; otherwise handler
			// stays null and every callback does nothing.
			bool flag = !(listener is SZf);
			if (!flag)
			{
				this.handler = (SZf)listener;
			}
			this.Initialize();
		}

		/// <summary>
		/// Clears the references to the buffer and helper objects so they can be collected.
		/// </summary>
		public void R()
		{
			this.v = null;
			this.scope = null;
			this.H = null;
			this.nameTable = null;
			this.dri = null;
			this.a = null;
			GC.SuppressFinalize(this);
		}

		public void Y(int options)
		{
			this.decodeOptions = options;
		}

		public bool U()
		{
			return this.lineMode;
		}

		public void d(bool value)
		{
			this.lineMode = value;
		}

		/// <summary>
		/// Returns textStart..textEnd; a range whose end lies below its start makes
		/// StringBuilder.ToString throw.
		/// </summary>
		public string p()
		{
			checked
			{
				return this.a.ToString(this.textStart, this.textEnd - this.textStart);
			}
		}

		public string O()
		{
			checked
			{
				return this.a.ToString(this.tokenStart, this.tokenEnd - this.tokenStart);
			}
		}

		/// <summary>
		/// When references split the value, the builder already holds the earlier literal pieces
		/// and resolved text, so the literal tail tokenStart..tokenEnd is appended first. For
		/// b="a&amp;amp;b" with option bit 1 the builder holds "a&amp;" and the tail "b" gives
		/// "a&amp;b".
		/// </summary>
		public string i()
		{
			string result;
			checked
			{
				bool flag = this.valueBuffered;
				if (flag)
				{
					bool flag2 = this.tokenStart >= this.tokenEnd;
					if (!flag2)
					{
						this.valueBuilder.Mg(this.a.ToString(this.tokenStart, this.tokenEnd - this.tokenStart));
					}
					result = this.valueBuilder.ToString();
				}
				else
				{
					result = ((this.tokenEnd <= this.tokenStart) ? "" : this.a.ToString(this.tokenStart, this.tokenEnd - this.tokenStart));
				}
			}
			return result;
		}

		public string q(int start, int end)
		{
			checked
			{
				return this.a.ToString(start, end - start);
			}
		}

		private void Initialize()
		{
			this.v = new cuO<string>();
			this.scope = new WJX();
			this.H = new cup();
			this.Reset();
		}

		private void Reset()
		{
			this.state = 0;
			this.elementName = "";
			this.attributeName = "";
			this.position = 0;
			this.tagStart = 0;
			this.discardPosition = 0;
			this.markPosition = 0;
			this.textStart = 0;
			this.textEnd = 0;
			this.tokenStart = 0;
			this.tokenEnd = 0;
			this.entityStart = 0;
			this.entityEnd = 0;
			this.v.K();
			this.scope.x();
			this.dri = null;
			this.H.Clear();
			this.nameTable = new WJM();
			this.a = new StringBuilder();
		}

		public string z()
		{
			return this.i();
		}

		/// <summary>
		/// Copies at most count characters of the current token, starting at tokenStart, and
		/// returns how many were copied, or 0 for an empty token.
		/// </summary>
		public int O(char[] buffer, int offset, int count)
		{
			checked
			{
				int available = this.tokenEnd - this.tokenStart;
				int result;
				bool flag = available <= 0;
				if (flag)
				{
					result = 0;
				}
				else
				{
					int length = Math.Min(count, available);
					this.a.CopyTo(this.tokenStart, buffer, 0, length);
					result = length;
				}
				return result;
			}
		}

		/// <summary>
		/// Passes the token span to table.h; an empty span returns "" without calling it.
		/// </summary>
		public string h(WJM table)
		{
			checked
			{
				string result;
				bool flag = this.tokenEnd - this.tokenStart <= 0;
				if (flag)
				{
					result = "";
				}
				else
				{
					result = table.h(this.a, this.tokenStart, this.tokenEnd);
				}
				return result;
			}
		}

		public void j(string text)
		{
			this.V(text);
		}

		public virtual void Xs()
		{
			this.XX();
		}

		/// <summary>
		/// The end index is computed after AppendText, because its Compact call may shift position;
		/// an index taken earlier would not match the buffer end.
		/// </summary>
		public virtual void V(string text)
		{
			this.AppendText(text);
			checked
			{
				int length = text.Length;
				this.Process(this.position + length);
			}
		}

		/// <summary>
		/// A null buffer or negative offset is ignored; a count running past the array is cut to
		/// the characters left after offset.
		/// </summary>
		public virtual void K(char[] buffer, int offset, int count)
		{
			checked
			{
				bool flag = buffer == null || offset < 0;
				if (!flag)
				{
					flag = (offset + count <= buffer.Length);
					if (!flag)
					{
						count = buffer.Length - offset;
					}
					this.AppendChars(buffer, offset, count);
					this.Process(this.position + count);
				}
			}
		}

		/// <summary>
		/// With no text pending, and the scanner in text, just after a tag, or in an unfinished
		/// '&amp;' or '_' reference, the range is widened from textStart to the scan position so
		/// leftover characters are reported. In any other state only an already pending range is
		/// flushed. Reset then clears all offsets and allocates a new buffer and name table.
		/// </summary>
		public virtual void XX()
		{
			bool flag = this.textStart >= this.textEnd && (this.state == 8 || this.state == 0 || this.state == 14 || this.state == 32);
			checked
			{
				if (flag)
				{
					this.textEnd = this.position;
				}
				this.FlushText(0);
				this.Reset();
			}
		}

		/// <summary>
		/// Reports resolved reference text; an empty string changes nothing.
		/// </summary>
		private void EmitText(string text)
		{
			bool flag = text.Length <= 0;
			if (!flag)
			{
				this.ej(text);
				this.discardPosition = this.markPosition;
				this.textStart = this.textEnd;
			}
		}

		/// <summary>
		/// With an empty range, textStart is moved up to position, except just after a tag when
		/// whitespace isn't preserved. Otherwise mode 0 sends the range through ej and mode 1
		/// through el. Mode 2 splits off the trailing whitespace, so "ab \n" gives ej("ab") then
		/// el(" \n").
		/// </summary>
		private void FlushText(int mode)
		{
			string text;
			checked
			{
				bool flag = this.textStart >= this.textEnd;
				if (flag)
				{
					flag = (!this.preserveWhitespace && this.state == 8);
					if (!flag)
					{
						this.textStart = this.position;
					}
				}
				else
				{
					switch (mode)
					{
					case 0:
						text = this.p();
						this.ej(text);
						break;
					case 1:
						this.el(this.p());
						break;
					case 2:
					{
						int i = this.textEnd;
						if (!this.preserveWhitespace)
						{
							flag = (i > this.textStart && (this.charClasses[this.a[i - 1]] & 1) != 0);
							while (flag)
							{
								i--;
								flag = (i > this.textStart && (this.charClasses[this.a[i - 1]] & 1) != 0);
							}
						}
						flag = (i > this.textStart);
						if (flag)
						{
							text = this.a.ToString(this.textStart, i - this.textStart);
							this.ej(text);
						}
						flag = (i < this.textEnd);
						if (flag)
						{
							this.el(this.a.ToString(i, this.textEnd - i));
						}
						break;
					}
					// Trims like mode 2 but keeps the trailing whitespace pending: textStart stops
					// at it, and discardPosition advances only when text was sent.
					case 3:
					{
						int i = this.textEnd;
						while (true)
						{
							flag = (i > this.textStart && (this.charClasses[this.a[i - 1]] & 1) != 0);

							if (!flag) break;

							i--;
						}
						flag = (i > this.textStart);
						if (flag)
						{
							text = this.a.ToString(this.textStart, i - this.textStart);
							this.ej(text);
							this.discardPosition = this.markPosition;
						}
						this.textStart = i;
						return;
					}
					}
					this.discardPosition = this.markPosition;
					this.textStart = this.textEnd;
				}
			}
		}

		/// <summary>
		/// Handles the five predefined names and numeric references, so "#65" and "#x41" both
		/// append 'A'. Parse failures, and values above 0xFFFF that overflow the checked char cast,
		/// are caught and append nothing, so the caller falls back to the literal reference.
		/// </summary>
		private void DecodeEntity(StringBuilder source, int start, int end, ckS target)
		{
			checked
			{
				int length = end - start;
				bool flag = length == 2 && source[start] == 'l' && source[start + 1] == 't';
				if (flag)
				{
					target.Mg('<');
				}
				else
				{
					flag = (length == 2 && source[start] == 'g' && source[start + 1] == 't');
					if (flag)
					{
						target.Mg('>');
					}
					else
					{
						flag = (length == 3 && source[start] == 'a' && source[start + 1] == 'm' && source[start + 2] == 'p');
						if (flag)
						{
							target.Mg('&');
						}
						else
						{
							flag = (length == 4 && source[start] == 'a' && source[start + 1] == 'p' && source[start + 2] == 'o' && source[start + 3] == 's');
							if (flag)
							{
								target.Mg('\'');
							}
							else
							{
								flag = (length == 4 && source[start] == 'q' && source[start + 1] == 'u' && source[start + 2] == 'o' && source[start + 3] == 't');
								if (flag)
								{
									target.Mg('"');
								}
								else
								{
									flag = (length > 0 && source[start] == '#');
									if (flag)
									{
										try
										{
											flag = (source[start + 1] == 'x');
											if (flag)
											{
												string text = source.ToString(start + 2, end - (start + 2));
												int value = int.Parse(text, NumberStyles.HexNumber);
												target.Mg((char)value);
											}
											else
											{
												target.Mg((char)int.Parse(source.ToString(start + 1, end - (start + 1))));
											}
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// When nothing was decoded (option bit 1 clear or unknown name) the reference is rebuilt
		/// literally: "&amp;foo;" stays "&amp;foo;", while "&amp;foo " gives "&amp;foo" and the
		/// caller rescans the space. Unless skipEntityHandler is set, the handler may then replace
		/// the result through V(name, builder).
		/// </summary>
		private string ResolveEntity(char terminator)
		{
			checked
			{
				ckS builder = new ckS(16);
				bool flag = (this.decodeOptions & 1) != 0;
				if (flag)
				{
					this.DecodeEntity(this.a, this.entityStart, this.entityEnd, builder);
				}
				flag = (builder.Y() == 0);
				if (flag)
				{
					string value = this.q(this.entityStart, this.entityEnd);
					builder.Mg('&');
					builder.Mg(value);
					flag = (terminator == ';');
					if (flag)
					{
						builder.Mg(terminator);
					}
				}
				flag = !this.skipEntityHandler;
				if (flag)
				{
					string name = this.q(this.entityStart, this.entityEnd);
					this.V(name, builder);
				}
				string result = builder.ToString();
				return result;
			}
		}

		/// <summary>
		/// Accepts only an 'x' followed by exactly four hex characters: the span "x0041" from
		/// "_x0041_" appends 'A', anything else appends nothing.
		/// </summary>
		private void DecodeHexEscape(StringBuilder source, int start, int end, ckS target)
		{
			checked
			{
				bool flag = source[start] != 'x' || end - (start + 1) != 4;
				if (!flag)
				{
					try
					{
						string text = source.ToString(start + 1, end - (start + 1));
						int value = int.Parse(text, NumberStyles.HexNumber);
						target.Mg((char)value);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Decodes only with option bit 2 and a closing '_'. Otherwise the text is rebuilt with its
		/// leading '_' and, when present, the closing one, so "_ab " yields "_ab" and the space is
		/// rescanned.
		/// </summary>
		private string ResolveHexEscape(char terminator)
		{
			checked
			{
				ckS builder = new ckS(16);
				bool flag = (this.decodeOptions & 2) == 0 || terminator != '_';
				if (!flag)
				{
					this.DecodeHexEscape(this.a, this.entityStart, this.entityEnd, builder);
				}
				flag = (builder.Y() == 0);
				if (flag)
				{
					string value = this.q(this.entityStart, this.entityEnd);
					builder.Mg('_');
					builder.Mg(value);
					flag = (terminator == '_');
					if (flag)
					{
						builder.Mg(terminator);
					}
				}
				flag = !this.skipEntityHandler;
				if (flag)
				{
					string name = this.q(this.entityStart, this.entityEnd);
					this.V(name, builder);
				}
				string result = builder.ToString();
				return result;
			}
		}

		/// <summary>
		/// Clearing attributeName keeps the previous tag's last attribute name out of this tag's
		/// callbacks.
		/// </summary>
		private void EndElementName()
		{
			this.elementName = this.nameTable.h(this.a, this.tokenStart, this.tokenEnd);
			this.tokenStart = this.position;
			this.attributeName = "";
		}

		private void EndAttributeName()
		{
			this.attributeName = this.nameTable.h(this.a, this.tokenStart, this.tokenEnd);
			this.tokenStart = this.position;
		}

		/// <summary>
		/// eG runs before the token range and valueBuffered are reset, so the handler can read the
		/// value through i() or z() only during this callback.
		/// </summary>
		private void EndAttribute()
		{
			this.eG(this.attributeName);
			this.attributeName = "";
			this.tokenStart = this.position;
			this.valueBuffered = false;
		}

		private void EmptyElement()
		{
			this.StartElement(true);
			this.EndElement(true);
		}

		private void StartElement(bool isEmpty)
		{
			this.v.O(this.elementName);
			this.w("", this.elementName, this.elementName, isEmpty);
		}

		/// <summary>
		/// A self-closing tag uses elementName. For an end tag only lengths are compared: when the
		/// name from v.n() differs in length from the closing tag's span, the name is read from the
		/// span instead. Advancing discardPosition lets Compact drop the tag.
		/// </summary>
		private void EndElement(bool isEmpty)
		{
			this.FlushText(0);
			string text = this.v.n();
			bool flag = !isEmpty;
			if (!flag)
			{
				text = this.elementName;
			}
			else
			{
				flag = (text.Length != this.tokenEnd - this.tokenStart);
				if (flag)
				{
					text = this.nameTable.h(this.a, this.tokenStart, this.tokenEnd);
				}
			}
			this.d("", text, text, isEmpty);
			this.tokenStart = this.position;
			this.discardPosition = this.markPosition;
		}

		private void EndComment()
		{
			this.FlushText(0);
			this.ex(this.O());
			this.discardPosition = this.markPosition;
		}

		/// <summary>
		/// The body is everything between "&lt;?" and "?&gt;". When it contains a space, cuZ.l is
		/// called with the index just past the first space and each attributePattern match is
		/// checked. A pair whose name matches "encoding" through cuZ.U stores its value, so xml
		/// version="1.0" encoding="utf-8" sets encoding to utf-8.
		/// </summary>
		private void EndProcessingInstruction()
		{
			this.FlushText(0);
			checked
			{
				bool flag = this.tokenStart < this.tokenEnd;
				string text;
				if (flag)
				{
					text = this.q(this.tokenStart, this.tokenEnd);
				}
				else
				{
					text = "";
				}
				int spaceIndex = text.IndexOf(" ");
				flag = (spaceIndex > -1);
				if (flag)
				{
					string data = cuZ.l(text, spaceIndex + 1);
					WJn match = WJQ.attributePattern.C(data);
					flag = match.G();
					if (flag)
					{
						do
						{
							string name = match.G(1);
							string value = match.G(3);
							flag = cuZ.U(name, "encoding");
							if (flag)
							{
								this.encoding = value;
							}
						}
						while (match.T());
					}
				}
				this.eS(text);
				this.discardPosition = this.markPosition;
				this.tokenStart = this.position;
			}
		}

		private void EndDeclaration()
		{
			this.FlushText(0);
			this.en(this.O());
			this.discardPosition = this.markPosition;
		}

		/// <summary>
		/// Reports a bracketed section: the trimmed token is the name between the two '[' and the
		/// text range is the content, so "&lt;![CDATA[x]]&gt;" gives E("CDATA", "x").
		/// </summary>
		private void EndEvdeFen()
		{
			string name = this.O();
			string content = "";
			checked
			{
				bool flag = this.textEnd > this.textStart;
				if (flag)
				{
					content = this.p();
				}
				this.E(name.Trim(), content);
				this.discardPosition = this.markPosition;
				this.textStart = this.position;
				this.tokenStart = this.position;
			}
		}

		/// <summary>
		/// Removes the consumed prefix before new input is appended and shifts every offset down by
		/// the removed count, clamping at 0. In text state with pending text starting before
		/// discardPosition, only the part before textStart goes, so unflushed text survives.
		/// Example: discardPosition 8, position 12, tokenStart 9 become position 4 and tokenStart
		/// 1.
		/// </summary>
		private void Compact()
		{
			checked
			{
				bool flag = this.state != 0 || this.textStart >= this.discardPosition;
				if (!flag)
				{
					this.a.Remove(0, this.textStart);
					this.discardPosition = this.textStart;
				}
				else
				{
					flag = (this.discardPosition > 0);
					if (flag)
					{
						this.a.Remove(0, (this.discardPosition >= this.a.Length) ? this.a.Length : this.discardPosition);
					}
				}
				flag = (this.discardPosition > 0);
				if (flag)
				{
					this.tokenStart = ((this.tokenStart < this.discardPosition) ? 0 : (this.tokenStart - this.discardPosition));
					this.tokenEnd = ((this.tokenEnd < this.discardPosition) ? 0 : (this.tokenEnd - this.discardPosition));
					this.textStart = ((this.textStart < this.discardPosition) ? 0 : (this.textStart - this.discardPosition));
					this.textEnd = ((this.textEnd < this.discardPosition) ? 0 : (this.textEnd - this.discardPosition));
					this.markPosition = ((this.markPosition < this.discardPosition) ? 0 : (this.markPosition - this.discardPosition));
					this.position = ((this.position < this.discardPosition) ? 0 : (this.position - this.discardPosition));
					this.entityStart = ((this.entityStart < this.discardPosition) ? 0 : (this.entityStart - this.discardPosition));
					this.entityEnd = ((this.entityEnd < this.discardPosition) ? 0 : (this.entityEnd - this.discardPosition));
					this.discardPosition = 0;
				}
			}
		}

		private void AppendText(string text)
		{
			this.Compact();
			this.a.Append(text);
		}

		private void AppendChars(char[] buffer, int offset, int count)
		{
			this.Compact();
			this.a.Append(buffer, offset, count);
		}

		private void Process(int end)
		{
			this.Scan(end);
		}

		/// <summary>
		/// Each state either consumes one character, or loops internally and returns when the chunk
		/// ends, keeping its partial offsets. States 2, 8 and 13 run a preliminary step and may
		/// fall into another case in the same pass; position-- puts a character back to be read
		/// under the new state.
		/// </summary>
		private void Scan(int end)
		{
			while (this.position != end)
			{
				char ch = this.a[this.position];
				this.position++;
				int current = this.state;
				if (current == 2)
				{
					// The character after '<' must start a name or be '/', '?' or '!'; otherwise
					// '<' becomes text and this character is rescanned in state 0, so "a < b"
					// stays text.
					this.tagStart = this.position - 2;
					bool isTag = (this.charClasses[ch] & 2) != 0 || ch == '/' || ch == '?' || ch == '!';
					if (!isTag)
					{
						this.textStart = this.position - 2;
						this.state = 0;
						this.position--;
						continue;
					}
					this.state = 1;
					current = 1;
				}
				else if (current == 8)
				{
					// Just after a tag: unless whitespace is kept and ch isn't '<', pending text
					// is flushed through mode 1 before text scanning starts here.
					bool keepText = ch != '<' && this.preserveWhitespace;
					if (!keepText)
					{
						this.markPosition = this.position - 1;
						this.textEnd = this.position - 1;
						this.tokenStart = this.position - 1;
						this.FlushText(1);
					}
					this.state = 0;
					current = 0;
				}
				else if (current == 13)
				{
					// After "</", a first character that can't start a name turns "</" back into
					// text. When resumed on a later chunk, the character before ch is a name
					// character rather than '/', so this test fires only on the first character.
					bool notEndTag = this.a[this.position - 2] == '/' && (this.charClasses[ch] & 2) == 0;
					if (notEndTag)
					{
						this.textStart--;
						this.state = 0;
						this.position--;
						continue;
					}
					while ((this.charClasses[ch] & 4) != 0)
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.state = 29;
					this.tokenEnd = this.position - 1;
					current = 29;
				}

				switch (current)
				{
				case 0:
				{
					bool switched = false;
					while (!switched)
					{
						switch (ch)
						{
						case '<':
							// The pending text's trailing whitespace is split off by mode 2, and
							// tokenStart points at the tag name.
							this.markPosition = this.position - 1;
							this.textEnd = this.position - 1;
							this.tokenStart = this.position;
							this.FlushText(2);
							this.state = 2;
							switched = true;
							break;
						case '&':
							// '&' and '_' end the text range at the marker; the text before it is
							// flushed when the reference completes in state 14 or 32.
							if (!this.rawText)
							{
								this.textEnd = this.position - 1;
								this.entityStart = this.position;
								this.state = 14;
								switched = true;
							}
							break;
						case '_':
							if (!this.rawText)
							{
								this.textEnd = this.position - 1;
								this.entityStart = this.position;
								this.state = 32;
								switched = true;
							}
							break;
						case '\r':
						{
							// In line mode a CR looks at the following character in this chunk; when
							// it is LF, the text up to and including the line break is flushed. Any
							// other following character is scanned as usual.
							bool lineBreak = this.lineMode && this.position < end && this.a[this.position] == '\n';
							if (lineBreak)
							{
								// Consuming the LF places textEnd after it, so mode 2 sends the
								// trailing CR LF, with any whitespace before it, through el and
								// the line's other text through ej. A CR at the chunk's last
								// position does not trigger this.
								this.position++;
								this.markPosition = this.position - 1;
								this.textEnd = this.position;
								this.FlushText(2);
							}
							break;
						}
						}
						if (!switched)
						{
							if (this.position == end)
							{
								return;
							}
							ch = this.a[this.position++];
						}
					}
					break;
				}
				// Whitespace ends the tag name and moves to attributes. A '/' right after '<'
				// begins an end tag, '!' a declaration or comment, and '?' a processing
				// instruction; any other character ends the name and starts the element.
				case 1:
					while ((this.charClasses[ch] & 4) != 0)
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					if ((this.charClasses[ch] & 1) != 0)
					{
						this.tokenEnd = this.position - 1;
						this.EndElementName();
						this.textStart = this.position;
						if (this.a[this.position - 2] == '/')
						{
							this.EmptyElement();
						}
						else
						{
							this.StartElement(false);
						}
						this.state = 3;
						break;
					}
					this.markPosition = this.position;
					if (ch == '/' && this.a[this.position - 2] == '<')
					{
						this.state = 13;
						this.tokenStart = this.position;
						break;
					}
					if (ch == '!')
					{
						this.tokenStart = this.position;
						this.FlushText(0);
						this.state = 22;
						break;
					}
					if (ch == '?')
					{
						this.tokenStart = this.position;
						this.FlushText(0);
						this.state = 21;
						break;
					}
					// "<a/>" starts an empty element here, and state 3 closes it when it sees '>'
					// after '/'; "<a>" goes straight to state 8.
					this.tokenEnd = this.position - 1;
					this.EndElementName();
					this.textStart = this.position;
					if (ch == '/')
					{
						this.StartElement(true);
						this.state = 3;
					}
					else
					{
						this.StartElement(false);
						this.state = 8;
					}
					break;
				// Between attributes, whitespace and '/' are skipped. '>' finishes the tag and
				// marks it consumed, with a preceding '/' closing an empty element; any other
				// character starts an attribute name.
				case 3:
					while ((this.charClasses[ch] & 1) != 0 || ch == '/')
					{
						this.textStart = this.position;
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					if (ch == '>')
					{
						this.markPosition = this.position;
						this.textStart = this.position;
						if (this.a[this.position - 2] == '/')
						{
							this.EndElement(true);
						}
						this.state = 8;
						this.discardPosition = this.markPosition;
					}
					else
					{
						this.tokenStart = this.position - 1;
						this.state = 4;
					}
					break;
				// Reads an attribute name one character per pass. On '>' or '/' the attribute has
				// no value: EndAttributeName moved tokenStart past tokenEnd, so i() returns "".
				case 4:
					if (ch == '=')
					{
						this.tokenEnd = this.position - 1;
						this.EndAttributeName();
						this.state = 6;
					}
					else if ((this.charClasses[ch] & 1) != 0)
					{
						this.tokenEnd = this.position - 1;
						this.EndAttributeName();
						this.state = 5;
						this.tokenStart = this.position;
					}
					else if (ch == '>')
					{
						this.tokenEnd = this.position - 1;
						this.EndAttributeName();
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						this.textStart = this.position;
						if (this.a[this.position - 2] == '/')
						{
							this.EndElement(true);
						}
						this.state = 8;
					}
					else if (ch == '/')
					{
						this.tokenEnd = this.position - 1;
						this.EndAttributeName();
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						this.state = 5;
					}
					break;
				// After a name and whitespace, '=' expects a value. Otherwise the previous
				// attribute is reported with an empty value, as b in "<a b c>", and a character
				// other than '>' starts the next name.
				case 5:
					while ((this.charClasses[ch] & 1) != 0)
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.tokenStart = this.position - 1;
					switch (ch)
					{
					case '=':
						this.state = 6;
						break;
					case '>':
						this.markPosition = this.position;
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						if (this.a[this.position - 2] == '/')
						{
							this.EndElement(true);
						}
						this.state = 8;
						break;
					default:
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						this.tokenStart = this.position - 1;
						this.state = 4;
						break;
					}
					break;
				// After '=': a quote selects state 11 or 12, '&' starts an unquoted value with a
				// reference, '>' gives an empty value, and anything else starts an unquoted value.
				case 6:
					while ((this.charClasses[ch] & 1) != 0)
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					switch (ch)
					{
					case '"':
						this.state = 12;
						this.tokenStart = this.position;
						break;
					case '\'':
						this.state = 11;
						this.tokenStart = this.position;
						break;
					case '>':
						this.markPosition = this.position;
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						if (this.a[this.position - 2] == '/')
						{
							this.EndElement(true);
						}
						this.state = 8;
						break;
					case '&':
						this.state = 15;
						this.entityStart = this.position;
						this.valueBuffered = true;
						this.valueBuilder.U(0);
						break;
					default:
						this.tokenStart = this.position - 1;
						this.state = 7;
						break;
					}
					break;
				// The unquoted value ends at whitespace or '>'. In "<a b=1/>" the '/' is cut from
				// the value (tokenEnd = position-2) and the element is closed as empty.
				case 7:
					while (true)
					{
						bool closing = ch == '>';
						if (ch == '&')
						{
							if (!this.valueBuffered)
							{
								this.valueBuffered = true;
								this.valueBuilder.U(0);
							}
							this.tokenEnd = this.position - 1;
							this.state = 15;
							this.entityStart = this.position;
							break;
						}
						if ((this.charClasses[ch] & 1) != 0 || closing)
						{
							this.tokenEnd = this.position - 1;
							bool selfClosing = this.a[this.position - 2] == '/';
							if (closing && selfClosing)
							{
								this.tokenEnd = this.position - 2;
							}
							this.markPosition = this.position;
							this.EndAttribute();
							if (closing)
							{
								this.textStart = this.position;
								if (selfClosing)
								{
									this.EndElement(true);
								}
								this.state = 8;
							}
							else
							{
								this.state = 3;
							}
							break;
						}
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					break;
				// A quoted value runs to the matching quote; the other quote character and '>'
				// stay in the value.
				case 11:
					while (true)
					{
						if (ch == '&' && !this.rawText)
						{
							if (!this.valueBuffered)
							{
								this.valueBuffered = true;
								this.valueBuilder.U(0);
							}
							this.tokenEnd = this.position - 1;
							this.entityStart = this.position;
							this.state = 16;
							break;
						}
						if (ch == '\'')
						{
							this.tokenEnd = this.position - 1;
							this.EndAttribute();
							this.state = 3;
							break;
						}
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					break;
				// Example: "a&amp;b" ends the literal at '&', state 17 adds "a" and the resolved
				// text to the builder, restarts the literal after ';', and the closing quote
				// leaves "b" for i().
				case 12:
					while (true)
					{
						if (ch == '"')
						{
							this.tokenEnd = this.position - 1;
							this.EndAttribute();
							this.state = 3;
							break;
						}
						if (ch == '&' && !this.rawText)
						{
							if (!this.valueBuffered)
							{
								this.valueBuffered = true;
								this.valueBuilder.U(0);
							}
							this.tokenEnd = this.position - 1;
							this.entityStart = this.position;
							this.state = 17;
							break;
						}
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					break;
				// Gathers name characters and '#', which covers 'x' and hex digits. The text
				// before '&' is flushed, and the resolved reference goes out as its own ej call:
				// "a&lt;b" with option bit 1 gives ej("a"), ej("<"), and "b" later. A terminator
				// other than ';' is rescanned as text.
				case 14:
				{
					while ((this.charClasses[ch] & 4) != 0 || ch == '#')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.entityEnd = this.position - 1;
					this.FlushText(0);
					string resolved = this.ResolveEntity(ch);
					this.textEnd = this.position;
					this.EmitText(resolved);
					this.state = 0;
					if (ch != ';')
					{
						this.position--;
						this.textStart = (this.textEnd = this.position);
					}
					break;
				}
				// Inside a value, the literal text before '&' and the resolved reference go into
				// the builder, then scanning returns to state 7, 11 or 12; after ';' the literal
				// restarts past it.
				case 15:
				{
					while ((this.charClasses[ch] & 4) != 0 || ch == '#')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.entityEnd = this.position - 1;
					string resolved = this.ResolveEntity(ch);
					if (this.tokenEnd > this.tokenStart)
					{
						this.valueBuilder.Mg(this.q(this.tokenStart, this.tokenEnd));
					}
					this.valueBuilder.Mg(resolved);
					this.state = 7;
					if (ch != ';')
					{
						this.position--;
					}
					else
					{
						this.tokenStart = this.position;
					}
					break;
				}
				case 16:
				{
					while ((this.charClasses[ch] & 4) != 0 || ch == '#')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.entityEnd = this.position - 1;
					string resolved = this.ResolveEntity(ch);
					this.valueBuilder.Mg(this.q(this.tokenStart, this.tokenEnd));
					this.valueBuilder.Mg(resolved);
					this.state = 11;
					if (ch != ';')
					{
						this.position--;
					}
					else
					{
						this.tokenStart = this.position;
					}
					break;
				}
				case 17:
				{
					while ((this.charClasses[ch] & 4) != 0 || ch == '#')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.entityEnd = this.position - 1;
					string resolved = this.ResolveEntity(ch);
					this.valueBuilder.Mg(this.q(this.tokenStart, this.tokenEnd));
					this.valueBuilder.Mg(resolved);
					this.state = 12;
					if (ch != ';')
					{
						this.position--;
					}
					else
					{
						this.tokenStart = this.position;
					}
					break;
				}
				// Junk after an end-tag name is skipped up to '>', resuming in text state.
				case 18:
					if (ch == '>')
					{
						this.state = 0;
					}
					break;
				// A second '-' opens a comment whose body starts after "<!--"; anything else is
				// treated as a declaration.
				case 19:
					if (ch == '-')
					{
						this.tokenStart = this.position;
						this.state = 20;
					}
					else
					{
						this.state = 23;
					}
					break;
				// States 20 and 30 look for "--"; a single '-' returns here. The body ends before
				// the "--".
				case 20:
					while (ch != '-')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.state = 30;
					break;
				// The body runs to "?>", and tokenEnd excludes the '?'.
				case 21:
					while (!(ch == '>' && this.a[this.position - 2] == '?'))
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.tokenEnd = this.position - 2;
					this.EndProcessingInstruction();
					this.state = 8;
					break;
				// After "<!", '[' starts a section, '-' a possible comment, and "<!>" is ignored.
				case 22:
					switch (ch)
					{
					case '[':
						this.tokenStart = this.position;
						this.state = 25;
						break;
					case '-':
						this.state = 19;
						break;
					case '>':
						this.textStart = this.position;
						this.state = 8;
						break;
					default:
						this.state = 23;
						break;
					}
					break;
				// Quoted strings and bracketed parts are skipped through states 26, 27 and 28, so
				// a '>' inside them doesn't end the declaration. The inner loop exits as soon as
				// the state changes.
				case 23:
					while (this.state == 23)
					{
						switch (ch)
						{
						case '>':
							this.markPosition = this.position;
							this.tokenEnd = this.position - 1;
							this.EndDeclaration();
							this.state = 8;
							break;
						case '[':
							this.state = 28;
							break;
						case '"':
							this.state = 27;
							break;
						case '\'':
							this.state = 26;
							break;
						default:
							if (this.position == end)
							{
								return;
							}
							ch = this.a[this.position++];
							break;
						}
					}
					break;
				// The section body runs to "]]>", and textEnd excludes the "]]".
				case 24:
					while (!(ch == '>' && this.a[this.position - 2] == ']' && this.a[this.position - 3] == ']'))
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.textEnd = this.position - 3;
					this.EndEvdeFen();
					this.state = 0;
					break;
				// The section name runs to a second '['; "]>" ends the section without a body.
				case 25:
					while (true)
					{
						if (ch == '[')
						{
							this.state = 24;
							this.textStart = this.position;
							this.tokenEnd = this.position - 1;
							break;
						}
						if (ch == '>' && this.a[this.position - 2] == ']')
						{
							this.markPosition = this.position;
							this.tokenEnd = this.position - 2;
							this.EndEvdeFen();
							this.state = 0;
							break;
						}
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					break;
				case 26:
					while (ch != '\'')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.state = 23;
					break;
				case 27:
					while (ch != '"')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.state = 23;
					break;
				// Brackets are not counted, so the first ']' returns to the declaration.
				case 28:
					while (ch != ']')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.state = 23;
					break;
				// Whitespace after an end-tag name is skipped; '>' then leads to state 8, and any
				// other character to state 18.
				case 29:
					if ((this.charClasses[ch] & 1) == 0)
					{
						this.markPosition = this.position;
						this.EndElement(false);
						this.state = (ch != '>') ? 18 : 8;
					}
					break;
				case 30:
					if (ch == '-')
					{
						// markPosition counts the '>' that state 31 requires next; any other
						// character there throws WJW.
						this.markPosition = this.position + 1;
						this.tokenEnd = this.position - 2;
						this.EndComment();
						this.state = 31;
					}
					else
					{
						this.state = 20;
					}
					break;
				case 31:
					if (ch != '>')
					{
						throw new WJW(204, "Invalid XML: extra characters in comment declaration.");
					}
					this.textStart = this.position;
					this.state = 8;
					break;
				// '_' itself carries bit 4, so it is excluded explicitly to stop at the closing
				// underscore. A different terminator is rescanned, and the consumed text up to it
				// is discarded.
				case 32:
				{
					while ((this.charClasses[ch] & 4) != 0 && ch != '_')
					{
						if (this.position == end)
						{
							return;
						}
						ch = this.a[this.position++];
					}
					this.markPosition = this.position;
					this.entityEnd = this.position - 1;
					this.FlushText(0);
					string resolved = this.ResolveHexEscape(ch);
					this.textEnd = this.position;
					this.EmitText(resolved);
					this.state = 0;
					if (ch != '_')
					{
						this.textStart--;
						this.position--;
						this.discardPosition = (this.markPosition = this.position);
					}
					break;
				}
				}
			}
		}

		/// <summary>
		/// Each callback forwards to handler when one was supplied; ej receives character data and
		/// resolved references.
		/// </summary>
		public virtual void ej(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.sa(text);
			}
		}

		public virtual void T(string name, string value)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.sI(name, value);
			}
		}

		public virtual void eV(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.se(text);
			}
		}

		/// <summary>
		/// Receives the whitespace that FlushText modes 1 and 2 split from text.
		/// </summary>
		public virtual void el(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.so(text);
			}
		}

		/// <summary>
		/// The handler gets the current result in a one-element array and may replace array[0]; the
		/// builder is then reset to that element, so a replacement becomes the reference's result.
		/// </summary>
		public virtual void V(string name, ckS builder)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				string[] array = new string[]
				{
					builder.ToString()
				};
				this.handler.sW(name, array);
				builder.U(0);
				builder.Mg(array[0]);
			}
		}

		public virtual void w(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.I(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}

		public virtual void d(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.D(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}

		/// <summary>
		/// Only the name is passed; the value is read through i() or z().
		/// </summary>
		public virtual void eG(string name)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.BZ(name);
			}
		}

		/// <summary>
		/// Receives the whole instruction body, target included.
		/// </summary>
		public virtual void eS(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.sv(text);
			}
		}

		public virtual void ex(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.sN(text);
			}
		}

		public virtual void E(string name, string content)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.sD(name, content);
			}
		}

		/// <summary>
		/// Receives the declaration text between "&lt;!" and '&gt;'.
		/// </summary>
		public virtual void en(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.sr(text);
			}
		}
	}
}
