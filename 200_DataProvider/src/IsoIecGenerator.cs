/*
 * Reads delimited EDI-style input one character at a time, cuts it into segments according to the
 * syntax's version number, and turns each segment into start, end and value events that are
 * forwarded to a listener. ProcessCharacter tracks line and column and keeps the raw text. It then
 * either scans for a segment boundary itself or hands the character to a parser that has this
 * reader registered as its listener. HandleSegment sorts each segment by the syntax's segment
 * codes, keeps three nested counters and control numbers for trailer checks, and writes in missing
 * enclosing segments when the syntax calls for them. When a message schema is set, a
 * SchemaPosition is walked through it to attach element definitions. SetSyntax must come before
 * any input, since nearly every path uses the syntax. SchemaLoop and EdiSchema are plain holders
 * for schema nodes and for a segment list with a definition lookup table.
 */
using System;
using System.Text;
using System.Collections;

namespace DataProvider
{
	/// <summary>
	/// Implements the same event interface it forwards to, so the parser can report to it and each
	/// event can be passed on to the listener given in the constructor.
	/// </summary>
	internal sealed class EdiReader2 : IEdiEventSink
	{
		/// <summary>
		/// 0 means characters are collected in tokenBuffer by ScanCharacter until a segment ends; 1
		/// means they go straight to the parser. A sixth-code segment and the FHS/BHS/MSH case in
		/// HandleTagText set it back to 0.
		/// </summary>
		private int scanState;
		/// <summary>
		/// Pre-incremented in HandleSegment, so the first handled segment gets index 1; schema
		/// errors are reported with segmentIndex + 1.
		/// </summary>
		private int segmentIndex;
		/// <summary>
		/// Version 1 uses this to do the 9-character header check only once; versions 2 and 6 set
		/// it from the syntax after each segment.
		/// </summary>
		private bool unaFound;
		private bool inTransaction;
		private bool inGroup;
		/// <summary>
		/// Control number read from the first-code segment and compared with the one in the
		/// matching sixth-code segment.
		/// </summary>
		private string currentTag;
		/// <summary>
		/// Value read from the second-code segment and compared when the fifth-code segment
		/// arrives.
		/// </summary>
		private string groupControlNumber;
		/// <summary>
		/// Value read from the third-code segment and compared when the fourth-code segment
		/// arrives.
		/// </summary>
		private string segmentName;
		/// <summary>
		/// Only version 0 with trimming uses this; an empty terminator means only CR or LF end a
		/// segment.
		/// </summary>
		private string terminator;
		private bool validationSkipped;
		private bool interchangeEnded;
		private bool trimWhitespace;
		private ErrorSink errorSink;
		/// <summary>
		/// Every count, control-number and schema check runs only while this is non-zero; Reset
		/// sets it to 1.
		/// </summary>
		private int errorCount;
		private bool emitEmptyElements;
		private SyntaxBase syntax;
		private EdiReader messageSchema;
		/// <summary>
		/// Current place in messageSchema; stays null while no schema is set, which turns all
		/// schema matching off.
		/// </summary>
		private SchemaPosition position;
		/// <summary>
		/// Text of the segment being scanned while scanState is 0; cleared each time a segment is
		/// cut off.
		/// </summary>
		private StringBuilder tokenBuffer = new StringBuilder();
		/// <summary>
		/// Every character since the last handled segment, line breaks included; a synthesized
		/// third-code segment uses it as its first value.
		/// </summary>
		private StringBuilder rawSegment = new StringBuilder();
		/// <summary>
		/// Index 0 counts segments in the current third-code loop, 1 counts those loops in the
		/// current second-code group, and 2 counts groups in the current first-code envelope. Each
		/// trailer is checked against one of them.
		/// </summary>
		private int[] segmentCounters = new int[3];
		private ParserBase parser = new ParserBase();
		private IEdiEventSink listener = null;
		/// <summary>
		/// Count holds the number of line feeds seen so far, and Limit holds the column within the
		/// current line.
		/// </summary>
		private Counter counter;
		/// <summary>
		/// Reused scratch segment that looks up a tag's definition through the schema before the
		/// segment itself has been parsed.
		/// </summary>
		private EdiLoop lookupLoop = new EdiLoop();

		public EdiReader2(IEdiEventSink i) : base()
		{
			listener = i;

			parser.SetListener(this);
			syntax = null;
			errorSink = null;
			messageSchema = null;
			scanState = 0;
			segmentIndex = 0;
			counter = new Counter();
			unaFound = false;
			inTransaction = false;
			inGroup = false;
			validationSkipped = false;
			interchangeEnded = false;
			trimWhitespace = false;
			terminator = "";
			emitEmptyElements = true;
			position = null;

			ResetCounter(0);
			ResetCounter(1);
			ResetCounter(2);
		}

		public string GetCurrentTag()
		{
			string tid = currentTag;
			return tid;
		}

		public string GetSegmentName()
		{
			string pay = segmentName;
			return pay;
		}

		public bool IsUnaFound()
		{
			bool started = unaFound;
			return started;
		}

		public void SetUnaFound(bool value)
		{
			unaFound = value;
		}

		/// <summary>
		/// Replaces the parser and drops its state, so call this before feeding characters. A
		/// syntax with a nesting depth above zero gets a LengthLimitedParser; any other syntax gets
		/// a plain ParserBase.
		/// </summary>
		public void SetSyntax(SyntaxBase value)
		{
			syntax = value;
			bool plain = !HasNestedSyntax();
			
			if (!plain)
				parser = new LengthLimitedParser(syntax);
			else
				parser = new ParserBase();

			parser.SetListener(this);
		}

		public void SetMessageSchema(EdiReader value)
		{
			messageSchema = value;
		}

		public void SetErrorSink(ErrorSink value)
		{
			errorSink = value;
		}

		public bool IsValidationSkipped()
		{
			bool qs = validationSkipped;
			return qs;
		}

		public void SetValidationSkipped(bool value)
		{
			validationSkipped = value;
		}

		public bool IsInterchangeEnded()
		{
			bool x2 = interchangeEnded;
			return x2;
		}

		public void SetInterchangeEnded(bool value)
		{
			interchangeEnded = value;
		}

		public bool IsTrimWhitespace()
		{
			bool qb = trimWhitespace;
			return qb;
		}

		public void SetTrimWhitespace(bool value)
		{
			trimWhitespace = value;
		}

		public string GetTerminator()
		{
			string std = terminator;
			return std;
		}

		public void SetTerminator(string value)
		{
			terminator = value;
		}

		public bool IsEmitEmptyElements()
		{
			bool i = emitEmptyElements;
			return i;
		}

		public void SetEmitEmptyElements(bool value)
		{
			emitEmptyElements = value;
		}

		public string GetRawSegment()
		{
			string p = rawSegment.Length > 0 ? rawSegment.ToString() : "";
			return p;
		}

		public int GetErrorCount()
		{
			int atl = errorCount;
			return atl;
		}

		public void SetErrorCount(int value)
		{
			errorCount = value;
		}

		/// <summary>
		/// Clears per-interchange state for a new input. Syntax, error sink, validationSkipped and
		/// emitEmptyElements are kept, but messageSchema and trimWhitespace are dropped. Setting
		/// errorCount to 1 turns the checks in HandleSegment on.
		/// </summary>
		public void Reset()
		{
			messageSchema = null;
			scanState = 0;
			segmentIndex = 0;
			counter = new Counter();
			unaFound = false;
			inTransaction = false;
			inGroup = false;
			interchangeEnded = false;
			trimWhitespace = false;
			terminator = "";
			position = null;
			errorCount = 1;
			parser.ResetParser();

			EdiHelpers.TruncateBuilder(tokenBuffer, 0);
			EdiHelpers.TruncateBuilder(rawSegment, 0);
			ResetCounter(0);
			ResetCounter(1);
			ResetCounter(2);
			currentTag = "";
			groupControlNumber = "";
			segmentName = "";
		}

		/// <summary>
		/// Only while still scanning and only for a syntax without a control number, this writes in
		/// a first-code segment and goes straight to parser mode. A syntax must be set first.
		/// </summary>
		public void StartInterchange()
		{
			if (scanState == 0 && !syntax.HasControlNumber())
			{
				OpenInterchange();
				scanState = 1;
			}
		}

		/// <summary>
		/// Call at end of input. It closes at most one level directly, but closing the envelope
		/// also closes an open group first, because the sixth-code branch of HandleSegment does
		/// that.
		/// </summary>
		public void FlushOpenLoops()
		{
			parser.Finish();
			if (inTransaction && !syntax.AllowsEmptyValues())
				CloseTransaction();
			else if (inGroup && !syntax.AllowsNesting())
				CloseGroup();
		}

		/// <summary>
		/// Example for the input "AB\r\nC": Limit goes 1, 2, stays 2 on CR, the LF raises Count and
		/// sets Limit to 0, then C sets Limit to 1. Position is updated before the character is
		/// handled, so the segments built here carry it.
		/// </summary>
		public void ProcessCharacter(char i)
		{
			if (i == '\n')
			{
				counter.Count++;
				counter.Limit = 0;
			}
			else if (i != '\n' && i != '\r')
				counter.Limit++;

			rawSegment.Append(i);

			switch (scanState)
			{
				case 0:
					bool v2307 = ScanCharacter(counter, i);
					if (v2307)
						scanState = 1;
					break;
				case 1:
					// Versions 2 and 6 need typed parser calls, so the syntax is cast; any other
					// class for those versions would throw InvalidCastException.
					if (syntax.GetSyntaxVersion() == 2)
						parser.ParseSegmentTag(counter, i, (X12XmlConverter) syntax);
					else if (syntax.GetSyntaxVersion() == 6)
						parser.ParseElementTag(counter, i, (X12Document) syntax);
					else
						parser.ParseChar(counter, i);
					break;
			}
		}

		// Returns true when a new segment is found, false otherwise.
		public bool ScanCharacter(Counter seq, char c)
		{
			// Whitespace and the U+FEFF byte-order mark before a segment are dropped, so blank
			// lines and a leading BOM never start a segment. In a CRLF pair the LF arrives with an
			// empty buffer and is skipped.
			if (tokenBuffer.Length == 0 && (char.IsWhiteSpace(c) || c == 0xFEFF))
				return false;

			tokenBuffer.Append(c);

			// Version 0 ends a segment after 106 characters. With trimming on, it also ends one at
			// CR, LF or the first terminator character.
			if (syntax.GetSyntaxVersion() == 0)
			{
				if (tokenBuffer.Length >= 106)
				{
					EmitPendingSegment(seq);
					EdiHelpers.TruncateBuilder(tokenBuffer, 0);

					return true;
				}
				else if (IsTrimWhitespace() && (c == '\r' || c == '\n' || terminator.Length > 0 && c == terminator[0]))
				{
					if (syntax.GetSyntaxVersion() == 0)
						((EdiInterchangeNode) syntax).o(true);

					// A terminator match keeps the whole buffer, terminator included. A line break
					// is cut off by shortening the buffer by one: "ABC\n" becomes "ABC".
					EdiHelpers.TruncateBuilder(tokenBuffer, terminator.Length > 0 && c == terminator[0] ? tokenBuffer.Length : tokenBuffer.Length - 1);
					EmitPendingSegment(seq);
					EdiHelpers.TruncateBuilder(tokenBuffer, 0);

					return true;
				}
			}
			else if (syntax.GetSyntaxVersion() == 7)
			{
				// Version 7 ends a segment at the syntax's segment terminator or at any CR or LF.
				if (c == syntax.GetDelimiters().GetSegmentTerminator() || c == '\r' || c == '\n')
				{
					EmitPendingSegment(seq);
					EdiHelpers.TruncateBuilder(tokenBuffer, 0);
					return true;
				}
			}
			else if (syntax.GetSyntaxVersion() == 1)
			{
				// Until unaFound is set, version 1 only waits for 9 characters. If they begin with
				// "UNA" they are parsed as their own segment and discarded; otherwise they stay as
				// the start of the first segment. Either way the check is not repeated.
				if (unaFound)
				{
					DelimiterSet v = syntax.GetDelimiters();

					if (v.IsSegmentTerminator(c))
					{
						EdiLoop v2 = syntax.ParseSegment(seq, tokenBuffer.ToString());
						HandleSegment(v2);
						// The parser is given the syntax's delimiters after every parsed segment,
						// so its separators follow whatever the syntax holds at that point.
						parser.SetSeparators(syntax.GetDelimiters());

						EdiHelpers.TruncateBuilder(tokenBuffer, 0);
						return true;
					}
				}
				else
				{
					if (tokenBuffer.Length == 9)
					{
						if (tokenBuffer.ToString().IndexOf("UNA", StringComparison.Ordinal) == 0)
						{
							syntax.ParseSegment(seq, tokenBuffer.ToString());
							EdiHelpers.TruncateBuilder(tokenBuffer, 0);
						}

						unaFound = true;
					}

					return false;
				}
			}
			else if (syntax.GetSyntaxVersion() == 3)
			{
				// For version 3, a terminator ends the segment only when the character before it
				// is not the release character. A one-character buffer gives y = '\0', so a lone
				// terminator never ends one.
				char y = tokenBuffer.Length < 2 ? '\0' : tokenBuffer[tokenBuffer.Length - 2];
				DelimiterSet v4 = syntax.GetDelimiters();

				if (v4.IsSegmentTerminator(c) && y != '\0' && !v4.IsReleaseCharacter(y))
				{
					EdiLoop v2 = syntax.ParseSegment(seq, tokenBuffer.ToString());
					HandleSegment(v2);
					parser.SetSeparators(syntax.GetDelimiters());

					EdiHelpers.TruncateBuilder(tokenBuffer, 0);
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (syntax.GetSyntaxVersion() == 5)
			{
				// Version 5 ends a segment at CR. If no first-code segment is open and this one is
				// not one, a first-code segment is written in ahead of it. The parser is reset for
				// the next segment.
				if (c == '\r')
				{
					EdiLoop v2 = syntax.ParseSegment(seq, tokenBuffer.ToString());

					if (!this.inTransaction && !syntax.IsFirstSegmentCode(v2.GetName()))
						OpenInterchange();

					HandleSegment(v2);
					parser.SetSeparators(syntax.GetDelimiters());
					parser.Reset();

					EdiHelpers.TruncateBuilder(tokenBuffer, 0);
					return true;
				}
			}
			else if (syntax.GetSyntaxVersion() == 2)
			{
				// Version 2 ends at '>'. The buffer is cleared even when ParseSegment returns
				// null, so that text is dropped and scanning continues.
				if (c == '>')
				{
					EdiLoop aw = syntax.ParseSegment(seq, tokenBuffer.ToString());
					EdiHelpers.TruncateBuilder(tokenBuffer, 0);

					if (aw != null)
					{
						X12XmlConverter aw16 = (X12XmlConverter) syntax;
						SetUnaFound(aw16.IsDelimitersSet());

						HandleSegment(aw);
						return true;
					}
				}
			}
			else if (syntax.GetSyntaxVersion() == 6)
			{
				// Version 6 ends at '}' and, like version 2, drops the text when no segment is
				// returned.
				if (c == '}')
				{
					EdiLoop aw = syntax.ParseSegment(seq, tokenBuffer.ToString());
					EdiHelpers.TruncateBuilder(tokenBuffer, 0);

					if (aw != null)
					{
						X12Document aw16 = (X12Document) syntax;
						SetUnaFound(aw16.ThirdSegmentCode());
						HandleSegment(aw);
						return true;
					}
				}
			}

			return false;
		}

		private void EmitPendingSegment(Counter seq)
		{
			EdiLoop v = syntax.ParseSegment(seq, tokenBuffer.ToString());

			HandleSegment(v);
			parser.SetSeparators(syntax.GetDelimiters());
		}

		/// <summary>
		/// messageSchema is cleared first, so BeginMessage builds a position only if the listener
		/// sets a schema during its BeginMessage callback.
		/// </summary>
		private void BeginSchemaFromSegment(EdiLoop n)
		{
			messageSchema = null;
			string v = syntax.ReadSegmentCode(n);
			BeginMessage(syntax, v);
		}

		/// <summary>
		/// Without a schema position, nothing is matched. Otherwise position is advanced until
		/// position.s(n) holds. On each pass a candidate from position.z() may be searched and kept
		/// in i; if not, position moves to position.mp(), and OnSegmentEnd fires first when m() or
		/// W() hold. Reaching null reports the segment as unexpected and stops.
		/// </summary>
		private void MatchSchemaPosition(EdiLoop n)
		{
			if (position == null)
				return;

			SchemaPosition i = null;

			while (!position.s(n))
			{
				if (position.j() && !(position.GetText() > 0 && position.E() >= position.GetText()))
				{
					i = position.z();

					while (!i.s(n))
					{
						if (!i.mm())
						{
							i = null;
							break;
						}
					}

					if (i != null)
						break;
				}

				if (!position.W() && GetErrorCount() != 0)
					position.I(errorSink, segmentIndex + 1, n);

				if (!position.mm())
				{
					if (position.m() || position.W())
						OnSegmentEnd();

					position = position.mp();

					if (position == null)
					{
						ReportUnexpectedSegment(n);
						return;
					}
				}
			}

			// Emits a value for each position for which K() or j() holds, then moves on. A
			// candidate saved in i is used once in place of z().
			while (position.K() || position.j())
			{
				OnValue(position.K() ? position.IsEnabled() : position.I());
				position.A();

				if (GetErrorCount() != 0)
					position.p(errorSink, segmentIndex + 1, position.B(), n.GetStartLine(0), n.GetStartOffset(0));

				if (i == null)
					position = position.z();
				else
				{
					position = i;
					i = null;
				}
			}

			// The segment's index is set to segmentIndex + 1 only while it is validated and named
			// against the schema entry, so errors carry that number; afterwards it is restored.
			EdiNodeValue schSeg = position.s();
			int pos = n.GetCurrentIndex();
			n.SetCurrentIndex(segmentIndex + 1);

			if (!HasNestedSyntax() && GetErrorCount() != 0)
				n.ValidateAgainstSchema(schSeg, errorSink);

			n.ApplyElementNames(schSeg);
			n.SetCurrentIndex(pos);
			position.A();
		}

		/// <summary>
		/// Central dispatch; a null segment is ignored. The index is assigned before validation so
		/// that errors carry it.
		/// </summary>
		private void HandleSegment(EdiLoop n)
		{
			if (n == null)
				return;

			n.SetCurrentIndex(++segmentIndex);

			try
			{
				if (n.GetDefinition() == null)
					n.ApplyElementNames(syntax.GetSegmentDescriptor(n.GetName()));

				syntax.ValidateSegment(n);
			}
			catch (ArchiveException cov)
			{
				// Codes 1101, 1103 and 1104 are reported and processing goes on, but only when a
				// sink is set; with no sink they fall through and are rethrown. Code 1102 is
				// reported, fires OnTransactionStart with any failure swallowed, and is always
				// rethrown.
				if (cov.U() == 1101 && this.errorSink != null)
					this.errorSink.X(10, ArchiveException.A(cov), n.GetCurrentIndex(), n.GetName(), "024", "8", "1", n.GetSegmentCount() + 1, n.GetStartLine(n.GetSegmentCount() + 1), n.GetStartOffset(n.GetSegmentCount() + 1));
				else if (cov.U() == 1103 && this.errorSink != null)
					this.errorSink.X(12, ArchiveException.A(cov), n.GetCurrentIndex(), n.GetName(), "014", "8", "8", n.GetSegmentCount() + 1, n.GetStartLine(n.GetSegmentCount() + 1), n.GetStartOffset(n.GetSegmentCount() + 1));
				else if (cov.U() == 1104 && this.errorSink != null)
					this.errorSink.X(12, ArchiveException.A(cov), n.GetCurrentIndex(), n.GetName(), "015", "8", "9", n.GetSegmentCount() + 1, n.GetStartLine(n.GetSegmentCount() + 1), n.GetStartOffset(n.GetSegmentCount() + 1));
				else if (cov.U() == 1102)
				{
					try
					{
						if (this.errorSink != null)
							this.errorSink.X(10, ArchiveException.A(cov), n.GetCurrentIndex(), n.GetName(), "022", "8", "1", n.GetSegmentCount() + 1, n.GetStartLine(n.GetSegmentCount() + 1), n.GetStartOffset(n.GetSegmentCount() + 1));

						OnTransactionStart(n);
					}
					catch (Exception)
					{
					}

					throw cov;
				}
				else
					throw cov;
			}

			string code = n.GetName();

			// A first-code segment closes an envelope that is still open unless the syntax allows
			// empty values. It then resets the group and loop counters and stores the control
			// number for the later check.
			if (syntax.IsFirstSegmentCode(code))
			{
				if (inTransaction && !syntax.AllowsEmptyValues())
					CloseTransaction();

				inTransaction = true;
				OnTransactionStart(n);
				ResetCounter(2);
				ResetCounter(1);
				currentTag = syntax.ReadControlNumber(n);
			}
			else if (syntax.IsSixthSegmentCode(code))
			{
				if (inGroup && !syntax.AllowsNesting())
					CloseGroup();

				inTransaction = false;
				OnTransactionEnd(n);

				if (GetErrorCount() != 0)
				{
					CheckTrailerCount(3, n, 2);

					CheckControlNumber(4, n, currentTag);
				}

				currentTag = "";
				groupControlNumber = "";
				segmentName = "";
				scanState = 0;
			}
			else if (syntax.IsSecondSegmentCode(code))
			{
				OnGroupStart(n);
				ResetCounter(1);
				IncrementCounter(2);
				groupControlNumber = "";

				// A 1011 error while reading the group's number is reported and leaves
				// groupControlNumber empty; any other error is rethrown.
				try
				{
					groupControlNumber = syntax.ReadTrailerCount(n);
				}
				catch (ArchiveException cov)
				{
					if (cov.U() == 1011)
					{
						if (errorSink != null)
							errorSink.X(10, ArchiveException.A(cov), n.GetCurrentIndex(), n.GetName(), "024", "8", "1", n.GetSegmentCount() + 1, n.GetStartLine(n.GetSegmentCount() + 1), n.GetStartOffset(n.GetSegmentCount() + 1));
					}
					else
						throw cov;
				}
			}
			else if (syntax.IsFifthSegmentCode(code))
			{
				if (inGroup && !syntax.AllowsNesting())
					CloseGroup();

				OnGroupEnd(n);

				if (GetErrorCount() != 0)
				{
					CheckTrailerCount(2, n, 1);

					CheckControlNumber(5, n, groupControlNumber);
				}
			}
			else if (syntax.IsThirdSegmentCode(code))
			{
				if (inGroup && !syntax.AllowsNesting())
					CloseGroup();

				inGroup = true;

				if (!(code.Equals("TXS") && messageSchema != null))
					BeginSchemaFromSegment(n);

				if (position != null && n.GetDefinition() == null)
				{
					n.ApplyElementNames(position.s());
					position.p();
				}

				OnLoopStart(n);
				ResetCounter(0);
				IncrementCounter(1);

				// The nested syntax is used when CreateNestedSchema returns one; otherwise the
				// outer syntax is used.
				var ud2340 = syntax.CreateNestedSchema() == null ? syntax : syntax.CreateNestedSchema();

				if (ud2340.AllowsRepeats())
					IncrementCounter(0);

				segmentName = syntax.ReadReleaseCode(n);
			}
			else if (syntax.IsFourthSegmentCode(code))
			{
				// Unwinds schema levels whose m() or W() hold, ending each with OnSegmentEnd
				// before the loop-end event.
				while (position != null && (position.m() || position.W()))
				{
					OnSegmentEnd();
					position = position.mp();
				}

				inGroup = false;

				if (code.Equals("TXE"))
					messageSchema = null;

				OnLoopEnd(n);

				// When nesting is allowed, the fourth-code segment counts itself in counter 0
				// before its count is checked.
				if (syntax.AllowsNesting())
					IncrementCounter(0);

				if (GetErrorCount() != 0)
				{
					CheckTrailerCount(1, n, 0);

					CheckControlNumber(6, n, segmentName);
				}
			}
			else
			{
				// A data segment outside any loop, when the syntax allows no repeats, first gets a
				// synthesized third-code segment holding the raw text. That segment is handled
				// recursively, which starts the schema, before this one is matched to it.
				if (!inGroup && !syntax.AllowsRepeats())
				{
					EdiLoop v = new EdiLoop(counter.Count, counter.Limit);
					v.SetValueAt(0, rawSegment.ToString());
					syntax.WriteSegmentHeader(null, n.GetName(), v);
					v.SetName(syntax.ThirdSegmentCode());

					this.HandleSegment(v);

					if (position != null && n.GetDefinition() == null)
					{
						MatchSchemaPosition(n);
						syntax.ValidateSegment(n);
					}
				}

				IncrementCounter(0);
				FlushSegmentToNext(n);

				if (position != null && GetErrorCount() != 0)
				{
					if (HasNestedSyntax() && n.GetDefinition() != null)
						n.ValidateAgainstSchema(n.GetDefinition(), errorSink);

					position.p(errorSink, n.GetCurrentIndex(), n.GetName(), n.GetStartLine(0), n.GetStartOffset(0));
				}

				// When the schema's last top-level child has node kind 1, has no children and has
				// this segment's tag, the loop is closed at once with a synthesized fourth-code
				// segment.
				if (inGroup && !syntax.AllowsNesting() && messageSchema != null && messageSchema.GetChildCount() > 2)
				{
					SchemaNode2 lastCk = messageSchema.GetChild(messageSchema.GetChildCount() - 1);

					if (lastCk.GetNodeKind() == 1 && lastCk.GetChildCount() == 0 && EdiHelpers.AreEqual(lastCk.DisplayTag(), code))
						CloseGroup();
				}
			}

			// A "TXE" segment with no elements skips the final validation.
			if (GetErrorCount() != 0 && !(n.GetName().Equals("TXE") && n.GetSegmentCount() == 0))
			{
				n.SetLoaded(interchangeEnded);
				n.ValidateSegments(errorSink, emitEmptyElements);

				if (validationSkipped)
					n.ProcessSegments(errorSink);
			}

			// Cleared after every handled segment, synthesized ones included.
			EdiHelpers.TruncateBuilder(rawSegment, 0);
		}

		private void IncrementCounter(int i)
		{
			segmentCounters[i]++;
		}

		private void ResetCounter(int i)
		{
			segmentCounters[i] = 0;
		}

		private int GetCounter(int i)
		{
			int tc = segmentCounters[i];
			return tc;
		}

		/// <summary>
		/// A trailer without elements is not checked. Example: an envelope with no groups but 4
		/// loops has counter 2 at 0, so its first element is compared with counter 1, which is 4.
		/// </summary>
		private void CheckTrailerCount(int t, EdiLoop n, int si)
		{
			if (n.GetSegmentCount() <= 0)
				return;

			RepeatingFieldState se = n.GetSegment(0);
			int t0 = se.GetCurrentInt();
			int tc = GetCounter(si);

			if (si == 2 && GetCounter(2) == 0)
				tc = GetCounter(1);

			if (t0 != tc)
			{
				string v = se.ResolveValue() + " has an invalid total count number. Actual count was " + GetCounter(si);
				ReportError(t, n, v, "000", "8", "7");
			}
		}

		/// <summary>
		/// Runs only when the syntax, or its nested schema, writes the detail field. A failed read
		/// leaves the found value empty and names the segment by display name. Example: stored
		/// "0001" against a trailer's "0002" reports that 0001 was expected.
		/// </summary>
		private void CheckControlNumber(int et, EdiLoop n, string msg)
		{
			SyntaxBase de = syntax.CreateNestedSchema() == null ? syntax : syntax.CreateNestedSchema();

			if (!de.WritesDetailField())
				return;

			String id0 = "";
			RepeatingFieldState se = null;

			try
			{
				id0 = syntax.ReadInterchangeField(n);
				se = n.GetSegment(1);
			}
			catch (Exception)
			{
			}

			if (!msg.Equals(id0))
			{
				string v = (se == null ? n.GetDisplayName() : se.ResolveValue()) + " has an invalid control number. Expected value was: " + msg;
				ReportError(et, n, v, et == 4 ? "001" : "000", "8", "7");
			}
		}

		/// <summary>
		/// Errors are dropped when no sink is set; the element position is always 0.
		/// </summary>
		private void ReportError(int et, EdiLoop n, string msg, string pc, string id, string fp)
		{
			if (errorSink != null)
				errorSink.X(et, msg, n.GetCurrentIndex(), n.GetName(), pc, id, fp, 0, n.GetStartLine(0), n.GetStartOffset(0));
		}

		private bool HasNestedSyntax()
		{
			bool s = syntax != null && syntax.GetMaxNesting() > 0;
			return s;
		}

		/// <summary>
		/// Builds a fourth-code segment at the current line and column with counter 0 as its count,
		/// then handles it like read input.
		/// </summary>
		private void CloseGroup()
		{
			EdiLoop n = new EdiLoop(counter.Count, counter.Limit);

			syntax.WriteSegmentBody(null, n, n, GetCounter(0));
			n.SetName(syntax.FourthSegmentCode());
			HandleSegment(n);
		}

		private void OpenInterchange()
		{
			EdiLoop n = new EdiLoop(counter.Count, counter.Limit);

			syntax.WriteStartSegment(n);
			n.SetName(syntax.FirstSegmentCode());
			HandleSegment(n);
		}

		/// <summary>
		/// Gives counter 2 as the count, or counter 1 when no group was seen, the same fallback
		/// CheckTrailerCount uses.
		/// </summary>
		private void CloseTransaction()
		{
			EdiLoop n = new EdiLoop(counter.Count, counter.Limit);
			syntax.WriteEndingSegment(n, n, GetCounter(2) == 0 ? GetCounter(1) : GetCounter(2));

			n.SetName(syntax.SixthSegmentCode());
			HandleSegment(n);
		}

		/// <summary>
		/// Example: segmentIndex 4 gives "The 5th segment with tag ...". With a schema, the search
		/// starts again from its root to tell a tag out of position from one the schema lacks. The
		/// error is attached to the segment, not thrown.
		/// </summary>
		private void ReportUnexpectedSegment(EdiLoop n)
		{
			bool cv = true;
			string v = "The " + (segmentIndex + 1) + "th segment with tag " + n.GetName();

			if (messageSchema != null)
			{
				cv = false;
				SchemaPosition i = new SchemaPosition((SchemaPosition) null, (SchemaNode2) messageSchema, 0);

				while (i != null && !(cv = i.s(n)))
				{
					if (i.K() || i.j())
						i = i.z();
					else
					{
						while (i != null && !i.mm())
							i = i.mp();
					}
				}

				if (cv)
				{
					v += " is not in a valid position in the specified schema ("
						+ messageSchema.g() + " " + messageSchema.r() + "). "
						+ "This may indicate that the input file contains segments that are out of order.";
				}
				else
				{
					v += " is not defined in the specified schema ("
						+ messageSchema.g() + " " + messageSchema.r() + ").";
				}
			}
			else
			{
				v += " is not defined in the specified schema.";
			}

			n.SetParentLoop(new ArchiveException(1004, v));
		}

		/// <summary>
		/// This and the event methods below do nothing when no listener is set.
		/// </summary>
		public void OnTransactionStart(EdiLoop event0)
		{
			if (listener != null)
				listener.OnTransactionStart(event0);
		}

		public void OnTransactionEnd(EdiLoop event0)
		{
			if (listener != null)
				listener.OnTransactionEnd(event0);
		}

		public void OnGroupStart(EdiLoop event0)
		{
			if (listener != null)
				listener.OnGroupStart(event0);
		}

		public void OnGroupEnd(EdiLoop event0)
		{
			if (listener != null)
				listener.OnGroupEnd(event0);
		}

		public void OnLoopStart(EdiLoop event0)
		{
			if (listener != null)
				listener.OnLoopStart(event0);
		}

		public void OnLoopEnd(EdiLoop event0)
		{
			if (listener != null)
				listener.OnLoopEnd(event0);
		}

		public void OnValue(string si)
		{
			if (listener != null)
				listener.OnValue(si);
		}

		public void OnSegmentEnd()
		{
			if (listener != null)
				listener.OnSegmentEnd();
		}

		/// <summary>
		/// Passes the segment to the listener's ProcessForwardedSegment; in this class that entry
		/// point runs HandleSegment.
		/// </summary>
		public void FlushSegmentToNext(EdiLoop event_arg)
		{
			if (listener != null)
				listener.ProcessForwardedSegment(event_arg);
		}

		public void ProcessForwardedSegment(EdiLoop event0)
		{
			HandleSegment(event0);
		}

		/// <summary>
		/// Rebuilds the position from the schema root. With no loop open and no repeats allowed,
		/// the message tag is matched at once so the parser gets its definition.
		/// </summary>
		public void BeginMessage(SyntaxBase de, string ap)
		{
			if (listener != null)
				listener.BeginMessage(de, ap);

			position = null;

			if (messageSchema != null)
			{
				position = new SchemaPosition(position, messageSchema, 0);

				if (!inGroup && !syntax.AllowsRepeats())
				{
					lookupLoop.ResetWithDefinition(null);
					lookupLoop.SetName(ap);

					MatchSchemaPosition(lookupLoop);

					parser.SetContext(lookupLoop.GetDefinition());
				}
			}
		}

		/// <summary>
		/// For version 5, FHS, BHS and MSH drop the parser's work and go back to scanning, with the
		/// tag and element separator already in the buffer, so ScanCharacter finishes the segment
		/// at CR. Other tags give the parser a definition from the syntax, from the schema when the
		/// syntax nests, or none.
		/// </summary>
		public void HandleTagText(string s)
		{
			if (syntax.GetSyntaxVersion() == 5
				&& (EdiHelpers.AreEqual(s, "FHS") || EdiHelpers.AreEqual(s, "BHS") || EdiHelpers.AreEqual(s, "MSH")))
			{
				DelimiterSet v = syntax.GetDelimiters();

				EdiHelpers.TruncateBuilder(rawSegment, 0);
				EdiHelpers.TruncateBuilder(tokenBuffer, 0);

				tokenBuffer.Append(s);
				tokenBuffer.Append(v.GetElementSeparator());
				scanState = 0;
			}
			else
			{
				EdiNodeValue v1 = syntax.GetSegmentDescriptor(s);

				if (v1 != null)
				{
					parser.SetContext(v1);
				}
				else if (this.position != null && syntax.GetMaxNesting() > 0)
				{
					lookupLoop.ResetWithDefinition(null);
					lookupLoop.SetName(s);

					MatchSchemaPosition(lookupLoop);

					parser.SetContext(lookupLoop.GetDefinition());
				}
				else
					parser.SetContext(null);
			}
		}

		public void EnsureSchemaMatch(EdiLoop ce)
		{
			if (ce.GetDefinition() == null)
				MatchSchemaPosition(ce);
		}
	}

	/// <summary>
	/// Schema node with defaults of 0 minimum, -1 maximum, 1 occurrence and level 1. GetText
	/// returns the name and IsEnabled returns the description.
	/// </summary>
	internal sealed class SchemaLoop : BaseComponent
	{
		public SchemaLoop() : base()
		{
			minCount = 0;
			maxCount = -1;
			required = false;
			occurrences = 1;
			level = 1;
		}

		public string GetText()
		{
			string id = name;
			return id;
		}

		public void SetName(string s)
		{
			name = s;
		}

		public string GetTag()
		{
			string s = tag;
			return s;
		}

		public void SetTag(string s)
		{
			tag = s;
		}

		public string GetTitle()
		{
			string s = title;
			return s;
		}

		public void SetTitle(string s)
		{
			title = s;
		}

		public string IsEnabled()
		{
			string s = description;
			return s;
		}

		public void SetDescription(string s)
		{
			description = s;
		}

		public bool IsRequired()
		{
			bool b = required;
			return b;
		}

		/// <summary>
		/// Accepts 1, yes or true and 0, no or false in any case after trimming; any other text
		/// throws ArchiveException 202.
		/// </summary>
		public void SetRequiredFromText(string s)
		{
			string v = EdiHelpers.ToLowerInvariant(s.Trim());

			if (v.Equals("1") || v.Equals("yes") || v.Equals("true"))
				required = true;
			else if (v.Equals("0") || v.Equals("no") || v.Equals("false"))
				required = false;
			else
				throw new ArchiveException(202, "Error parsing boolean value.");
		}

		public int GetOccurrences()
		{
			int maxr = occurrences;
			return maxr;
		}

		public void SetOccurrences(int value)
		{
			occurrences = value;
		}

		public int GetMinCount()
		{
			int minr = minCount;
			return minr;
		}

		public void SetMinCount(int value)
		{
			minCount = value;
		}

		public int GetMaxCount()
		{
			int maxl = maxCount;
			return maxl;
		}

		public void SetMaxCount(int value)
		{
			maxCount = value;
		}

		public int GetLevel()
		{
			int i = level;
			return i;
		}

		public void SetLevel(int value)
		{
			level = value;
		}

		public bool HasChildren()
		{
			bool h = children.Count > 0;
			return h;
		}

		public int GetChildCount()
		{
			int size = children.Count;
			return size;
		}

		public SchemaLoop GetChild(int i)
		{
			// An index out of range returns null rather than throwing.
			SchemaLoop csr = i < 0 || i >= children.Count ? (SchemaLoop) null : (SchemaLoop) children[i];
			return csr;
		}

		/// <summary>
		/// Adding a child clears the node's name.
		/// </summary>
		public void AddChild(SchemaLoop rel)
		{
			children.Add(rel);
			name = "";
		}

		public void AddElement(Qualifier re)
		{
			elements.Add(re);
		}

		public int GetElementCount()
		{
			int size = elements.Count;
			return size;
		}

		public Qualifier GetElement(int i)
		{
			Qualifier csc = i < 0 || i >= elements.Count ? (Qualifier) null : (Qualifier) elements[i];
			return csc;
		}

		public void SetValueList(ItemList values)
		{
			valueList = values;
		}

		public ItemList GetValueList()
		{
			ItemList csv = valueList;
			return csv;
		}

		private string tag = "";
		private string title = "";
		private bool required;
		private int occurrences;
		private int minCount;
		private int maxCount;
		private int level;
		private string description = "";
		private string name = "";
		private ItemList elements = new ItemList();
		private ItemList children = new ItemList();
		private ItemList valueList = new ItemList();
	}

	internal sealed class EdiSchema : BaseComponent
	{
		public string GetName()
		{
			string ici = name;
			return ici;
		}

		public void SetName(string s)
		{
			name = s;
		}

		public string GetVersion()
		{
			string rdp = version;
			return rdp;
		}

		public void SetVersion(string s)
		{
			version = s;
		}

		public Element GetSegment(int i)
		{
			Element et = (Element) segments[i];
			return et;
		}

		/// <summary>
		/// Returns the number of segments.
		/// </summary>
		public int GetIsDirectory()
		{
			int c = segments.Count;
			return c;
		}

		public void SetSegments(ItemList v)
		{
			segments = v;
		}

		public void SetDefinitionTable(System.Collections.Hashtable ht)
		{
			definitions = ht;
		}

		/// <summary>
		/// The lookup table stays null until SetDefinitionTable is called.
		/// </summary>
		public Segment FindDefinition(string s)
		{
			Segment br = (Segment) SystemUtils.SyncGet(definitions, s);
			return br;
		}

		private string name = "";
		private string version = "";
		private ItemList segments = new ItemList();
		private System.Collections.Hashtable definitions;
	}
}
