/*
 * Character-driven state machine that turns delimited EDI text into EdiLoop segments and reports
 * them to an optional IEdiEventSink. State 0 gathers the segment tag, 1 element text, 2 components
 * and 3 sub-components; SetState changes state and always clears the buffer and the escape flag.
 * The release character makes the next character literal. When IsSegmentEnd matches, any pending
 * element is completed, the segment is emitted and the parser returns to state 0. Subclasses
 * change segment start and end detection through the virtual hooks.
 */
using System;
using System.Text;

namespace DataProvider
{
	internal class ParserBase : BaseComponent
	{
		private int state;
		private EdiLoop segment;
		private EdiLoop completed;
		private bool escaped;
		private EdiNodeValue context;
		private IEdiEventSink listener;
		private StringBuilder buffer = new StringBuilder();
		private DelimiterSet delimiters = new DelimiterSet();

		public ParserBase()
		{
			ResetParser();
			state = 0;
			escaped = false;
			segment = null;
			completed = null;
			context = null;
			this.listener = null;
		}

		public void SetListener(IEdiEventSink a)
		{
			ResetParser();
			this.listener = a;
			segment = null;
			completed = null;
			context = null;
		}

		public void SetSeparators(DelimiterSet a)
		{
			delimiters.Sa(a);
		}

		public virtual void SetContext(EdiNodeValue a)
		{
			context = a;
		}

		public EdiLoop GetCompletedSegment()
		{
			EdiLoop a;
			a = completed;
			return a;
		}

		/// <summary>
		/// Leaves completed and listener untouched, so GetCompletedSegment still returns the last
		/// emitted segment after a reset.
		/// </summary>
		public void Reset()
		{
			SetState(0);
			segment = null;
			context = null;
		}

		public void ResetParser()
		{
			Reset();
		}

		public virtual void Finish()
		{
			bool a;
			a = segment == null;
			if (!a)
			{
				EmitSegment(segment);
				Reset();
			}
		}

		public void ParseText(Counter a, string c)
		{
			int f;
			f = 0;
			while (f < c.Length)
			{
				this.ParseChar(a, c[f]);
				f += 1;
			}
		}

		public void ParseChar(Counter a, char c)
		{
			bool n;
			int f;
			// Remembers the state before dispatch, to detect below whether this character just
			// opened the segment.
			f = state;
			n = !escaped;
			// An escaped character goes straight into the buffer in any state and skips all
			// delimiter handling.
			if (!n)
			{
				buffer.Append(c);
				escaped = false;
			}
			else
			{
				n = !(c == delimiters.GetReleaseCharacter());
				if (!n)
				{
					escaped = true;
				}
				else
				{
					switch (state)
					{
					case 0:
						ParseLeadingChar(a, c);
						break;
					case 1:
						ParseElementChar(c);
						break;
					case 2:
						ParseComponentChar(c);
						break;
					case 3:
						ParseSubComponentChar(c);
						break;
					}
					n = segment == null;
					if (!n)
					{
						// A new field slot opens when this character moved the parser from state 0
						// to 1, or when it is the element or sub-element separator; otherwise a
						// repetition separator closes the last slot.
						n = (f != 0 || state != 1) && (c != delimiters.GetElementSeparator() && !(c == delimiters.GetSubElementSeparator()));
						if (!n)
						{
							segment.AddSegment(new RepeatingFieldState(a.Count, a.Limit));
						}
						else
						{
							n = !(c == delimiters.GetRepetitionSeparator());
							if (!n)
							{
								segment.FinishLastSegment();
							}
						}
					}
					n = !IsSegmentEnd(c);
					if (!n)
					{
						n = segment == null;
						if (!n)
						{
							// Text still pending in state 1 is completed first, so the element
							// before the terminator is not lost.
							n = state != 1 || !(buffer.Length > 0);
							if (!n)
							{
								CompleteElement(c);
							}
							EmitSegment(segment);
						}
						Reset();
					}
				}
			}
		}

		/// <summary>
		/// Collects characters until '&gt;' and then parses the whole buffer. A returned loop is
		/// emitted at once and the parser reset. A null result with a message in n[0] throws
		/// ArchiveException 1099, and a null result with no message just discards the buffer.
		/// </summary>
		public void ParseSegmentTag(Counter a, char c, X12XmlConverter f)
		{
			bool t;
			string[] n;
			EdiLoop p;
			buffer.Append(c);
			t = !(c == '>');
			if (!t)
			{
				n = new string[1];
				p = f.ParseText(buffer.ToString(), n);
				EdiHelpers.TruncateBuilder(buffer, 0);
				t = p == null;
				if (!t)
				{
					segment = p;
					EmitSegment(segment);
					Reset();
				}
				else
				{
					t = n[0] == null || !(n[0].Length > 0);
					if (!t)
					{
						throw new ArchiveException(1099, n[0]);
					}
				}
			}
		}

		/// <summary>
		/// Same flow as ParseSegmentTag, but it closes on '}' and reads through
		/// X12Document.ReadNode.
		/// </summary>
		public void ParseElementTag(Counter a, char c, X12Document f)
		{
			bool t;
			string[] n;
			EdiLoop p;
			buffer.Append(c);
			t = !(c == '}');
			if (!t)
			{
				n = new string[1];
				p = f.ReadNode(buffer.ToString(), n);
				EdiHelpers.TruncateBuilder(buffer, 0);
				t = p == null;
				if (!t)
				{
					segment = p;
					EmitSegment(segment);
					Reset();
				}
				else
				{
					t = n[0] == null || !(n[0].Length > 0);
					if (!t)
					{
						throw new ArchiveException(1099, n[0]);
					}
				}
			}
		}

		protected internal virtual bool IsSegmentEnd(char a)
		{
			bool c;
			c = delimiters.IsSegmentTerminator(a);
			return c;
		}

		protected internal virtual bool IsSegmentStart(char a)
		{
			bool c;
			c = delimiters.IsSpecialChar(a);
			return c;
		}

		protected internal virtual void ParseLeadingChar(Counter a, char c)
		{
			bool f;
			// In state 0, whitespace is skipped unless it is the sub-element separator.
			f = !EdiHelpers.IsWhitespace(c) || c == delimiters.GetSubElementSeparator();
			if (f)
			{
				f = !IsSegmentStart(c);
				if (!f)
				{
					StartSegment(a, true);
				}
				else
				{
					// CR or LF is dropped while the tag buffer is still empty, so line breaks
					// between segments do not start a tag.
					f = buffer.Length != 0 || c != '\r' && !(c == '\n');
					if (f)
					{
						buffer.Append(c);
					}
				}
			}
		}

		protected internal virtual void StartSegment(Counter a, bool c)
		{
			int f;
			bool n;
			int r;
			r = buffer.Length;
			// The EdiLoop length is the counter limit minus the tag length minus one for the start
			// character, with the one added back when c is false. With Limit 20 and tag "ISA" this
			// gives 16, or 17 without a start character.
			f = a.Limit - r - 1;
			n = c;
			if (!n)
			{
				f += 1;
			}
			segment = new EdiLoop(a.Count, f);
			segment.SetName(buffer.ToString());
			EmitName(segment.GetName());
			n = context == null;
			if (!n)
			{
				segment.ApplyElementNames(context);
			}
			SetState(1);
		}

		protected internal virtual void ParseElementChar(char a)
		{
			bool c;
			c = !delimiters.IsComponentSeparator(a) && !delimiters.IsSpecialChar(a);
			if (!c)
			{
				CompleteElement(a);
			}
			else
			{
				buffer.Append(a);
			}
		}

		protected internal void CompleteElement(char a)
		{
			bool c;
			SchemaNode3 f;
			RepeatingFieldState n;
			c = false;
			// Looks up the definition for the newest slot. A component separator forces composite
			// handling; otherwise the definition decides, and a missing definition means a simple
			// element.
			f = segment.GetElementDefinition(segment.GetSegmentCount() - 1);
			bool p;
			p = !delimiters.IsComponentSeparator(a);
			if (!p)
			{
				c = true;
			}
			else
			{
				p = f == null;
				if (!p)
				{
					c = f.IsComposite();
				}
			}
			n = segment.GetLastSegment();
			n.Attach(f);
			p = !c;
			if (!p)
			{
				// Assigned directly rather than through SetState, so the buffer keeps its text for
				// ParseComponentChar to consume with the same delimiter.
				state = 2;
				ParseComponentChar(a);
			}
			else
			{
				n.SetCurrentValue(buffer.ToString());
				SetState(1);
			}
		}

		protected internal int GetBufferLength()
		{
			int a;
			a = buffer.Length;
			return a;
		}

		protected internal string GetBufferText()
		{
			string a;
			a = buffer.ToString();
			return a;
		}

		protected internal int GetState()
		{
			int a;
			a = state;
			return a;
		}

		protected internal EdiNodeValue GetContext()
		{
			EdiNodeValue a;
			a = context;
			return a;
		}

		protected internal void NotifyParsed(SyntaxBase a)
		{
			bool c;
			c = this.listener == null;
			if (!c)
			{
				this.listener.Me(a, segment.GetName());
				c = context == null;
				if (!c)
				{
					segment.ApplyElementNames(context);
				}
			}
		}

		private void ParseComponentChar(char a)
		{
			bool f;
			EdiElement2 c;
			f = !delimiters.IsDecimalOrSpecial(a);
			if (!f)
			{
				c = new EdiElement2();
				c.SetName(buffer.ToString());
				segment.AddElement(c, delimiters.IsSpecialChar(a));
				// On a decimal mark, the component's name is blanked and the still-uncleared
				// buffer is passed on as the first sub-component.
				f = !delimiters.IsDecimalMark(a);
				if (!f)
				{
					c.SetName("");
					ParseSubComponentChar(a);
				}
				else
				{
					f = !delimiters.IsSpecialChar(a);
					if (!f)
					{
						segment.WriteLastSegment(delimiters);
						SetState(1);
					}
					else
					{
						SetState(2);
					}
				}
			}
			else
			{
				buffer.Append(a);
			}
		}

		private void ParseSubComponentChar(char a)
		{
			bool f;
			EdiElement2 c;
			f = !delimiters.IsDecimalOrSpecial(a);
			if (!f)
			{
				c = new EdiElement2();
				c.SetName(buffer.ToString());
				segment.AppendElement(c);
				// A component separator or special character closes the sub-component level:
				// special returns to state 1 and component separator to state 2. Any other closing
				// character stays in state 3.
				f = !delimiters.IsComponentOrSpecial(a);
				if (!f)
				{
					f = !delimiters.IsSpecialChar(a);
					if (!f)
					{
						segment.WriteLastSegment(delimiters);
						SetState(1);
					}
					else
					{
						segment.WriteLastComponent(delimiters);
						SetState(2);
					}
				}
				else
				{
					SetState(3);
				}
			}
			else
			{
				buffer.Append(a);
			}
		}

		private void SetState(int a)
		{
			state = a;
			escaped = false;
			EdiHelpers.TruncateBuilder(buffer, 0);
		}

		protected internal void EmitSegment(EdiLoop a)
		{
			// Stored even without a listener, so callers can fetch the segment through
			// GetCompletedSegment.
			completed = a;
			bool c;
			c = this.listener == null;
			if (!c)
			{
				this.listener.bVZ(a);
				this.listener.bVf(a);
			}
		}

		protected internal void EmitName(string a)
		{
			bool c;
			c = this.listener == null;
			if (!c)
			{
				this.listener.bVS(a);
			}
		}
	}
}
