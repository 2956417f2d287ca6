/*
 * Turns a stream of characters into EDI segments and passes structural events to a next handler.
 * ProcessChar tracks line and column and keeps the raw text. In state 0, ScanToken builds header
 * segments using the rules of the current syntax kind; once a segment is recognized, the parse
 * state object takes each character. Every segment, whether read or synthesized, goes through
 * HandleSegment, which sorts it by header or trailer kind, keeps three counters and control
 * numbers for trailer checks, and moves a schema cursor to place body segments. SetSyntax must
 * come before any input because nearly every path dereferences the syntax.
 */
namespace BigQueryConnector {
	using System;
	internal sealed class EdiSegmentParser : IEdiHandler {
		/// <summary>
		/// 0 means header characters are collected by ScanToken; 1 means the parse state receives
		/// each character. An interchange trailer sets it back to 0.
		/// </summary>
		private int state;
		/// <summary>
		/// Running number of handled segments. HandleSegment pre-increments it, so the first
		/// segment gets 1, and schema reports use segmentIndex + 1 for the segment being placed.
		/// </summary>
		private int segmentIndex;
		private bool unaRead;
		private bool inInterchange;
		private bool inTransaction;
		private string interchangeControl;
		private string groupControl;
		private string transactionControl;
		private string trailer;
		private bool reportSuppressed;
		private bool strictMode;
		private bool controlPending;
		private bool reportEnabled;
		private IEdiContext syntax;
		private EdiSchema schema;
		private SchemaCursor cursor;
		private IErrorSink errorSink;
		private int validationLevel;
		/// <summary>
		/// Key is the line and Count the column of the last character read.
		/// </summary>
		private KeyCountPair position;
		/// <summary>
		/// Header text being assembled while state is 0; cleared whenever a segment is emitted from
		/// it.
		/// </summary>
		private System.Text.StringBuilder token = new System.Text.StringBuilder();
		/// <summary>
		/// Raw characters since the last handled segment, including line breaks; HandleSegment
		/// clears it at its end.
		/// </summary>
		private System.Text.StringBuilder segmentText = new System.Text.StringBuilder();
		/// <summary>
		/// Index 0 counts segments in the current transaction, 1 counts transactions in the current
		/// group, and 2 counts groups in the current interchange; trailers are checked against
		/// these.
		/// </summary>
		private int[] counters = new int[3];
		private ParseStateBase parseState = new ParseStateBase();
		private IEdiHandler handler = null;
		/// <summary>
		/// Scratch segment reused to place the cursor by tag alone, in BeginSyntaxInput and
		/// ParseStartTag.
		/// </summary>
		private EdiSegment startSegment = new EdiSegment();
		/// <summary>
		/// validationLevel is not set here, so it stays 0 and every check guarded by
		/// ValidationLevel() != 0 is off until SetValidationLevel or Reset, which sets 1.
		/// </summary>
		public EdiSegmentParser(IEdiHandler next)
		{
			handler = next;
			parseState.SetHandler(this);
			syntax = null;
			errorSink = null;
			schema = null;
			state = 0;
			segmentIndex = 0;
			position = new KeyCountPair();
			unaRead = false;
			inInterchange = false;
			inTransaction = false;
			reportSuppressed = false;
			strictMode = false;
			controlPending = false;
			trailer = "";
			reportEnabled = true;
			cursor = null;
			ResetCounter(0);
			ResetCounter(1);
			ResetCounter(2);
			interchangeControl = "";
			groupControl = "";
			transactionControl = "";
		}
		public string InterchangeControl()
		{
			string value = interchangeControl;
			return value;
		}
		public string GroupControl()
		{
			// This returns the group control number.
			string value = groupControl;
			return value;
		}
		public bool IsUnaRead()
		{
			bool value = unaRead;
			return value;
		}
		public void SetUnaRead(bool value)
		{
			unaRead = value;
		}
		/// <summary>
		/// A syntax with ValidationMode above zero gets a SyntaxParseState; any other gets a plain
		/// ParseStateBase. Either way the old parse state and whatever it held is dropped.
		/// </summary>
		public void SetSyntax(IEdiContext context)
		{
			syntax = context;
			if (IsValidating()) {
				parseState = new SyntaxParseState(syntax);
			} else {
				parseState = new ParseStateBase();
			}

			parseState.SetHandler(this);
		}
		public void SetSchema(EdiSchema value)
		{
			schema = value;
		}
		public void SetErrorSink(IErrorSink value)
		{
			errorSink = value;
		}
		public bool IsReportSuppressed()
		{
			bool value = reportSuppressed;
			return value;
		}
		public void SetReportSuppressed(bool value)
		{
			reportSuppressed = value;
		}
		public bool IsStrictMode()
		{
			bool value = strictMode;
			return value;
		}
		public void SetStrictMode(bool value)
		{
			strictMode = value;
		}
		public bool IsControlPending()
		{
			bool value = controlPending;
			return value;
		}
		public void SetControlPending(bool value)
		{
			controlPending = value;
		}
		public string Trailer()
		{
			string value = trailer;
			return value;
		}
		public void SetTrailer(string value)
		{
			trailer = value;
		}
		public bool IsReportEnabled()
		{
			bool value = reportEnabled;
			return value;
		}
		public void SetReportEnabled(bool value)
		{
			reportEnabled = value;
		}
		public string SegmentText()
		{
			string value;
			if (segmentText.Length > 0) {
				value = segmentText.ToString();
			} else {
				value = "";
			}

			return value;
		}
		public int ValidationLevel()
		{
			int value = validationLevel;
			return value;
		}
		public void SetValidationLevel(int value)
		{
			validationLevel = value;
		}
		/// <summary>
		/// Clears per-input state but keeps the syntax, handler, error sink, reportSuppressed and
		/// reportEnabled; validationLevel becomes 1.
		/// </summary>
		public void Reset()
		{
			schema = null;
			state = 0;
			segmentIndex = 0;
			position = new KeyCountPair();
			unaRead = false;
			inInterchange = false;
			inTransaction = false;
			strictMode = false;
			controlPending = false;
			trailer = "";
			cursor = null;
			validationLevel = 1;
			parseState.Reset();
			StringUtil.SetLength(token, 0);
			StringUtil.SetLength(segmentText, 0);
			ResetCounter(0);
			ResetCounter(1);
			ResetCounter(2);
			interchangeControl = "";
			groupControl = "";
			transactionControl = "";
		}
		/// <summary>
		/// Acts only before any header is recognized: it synthesizes an interchange header through
		/// HandleSegment and sets state 1, so later characters skip ScanToken.
		/// </summary>
		public void BeginInterchange()
		{
			if (state == 0 && !syntax.OmitsInterchangeHeader()) {
				WriteInterchangeHeader();
				state = 1;
			}
		}
		public void EndOfInput()
		{
			// Flushed first so a partial segment held by the parse state is delivered before any
			// trailer is synthesized.
			parseState.Flush();
			// Closing the interchange also closes an open transaction, because the trailer's own
			// handling does that; a lone transaction is closed only when no interchange is open.
			if (inInterchange && !syntax.OmitsInterchangeTrailer()) {
				WriteInterchangeTrailer();
			} else if (inTransaction && !syntax.OmitsTransactionTrailer()) {
				WriteTransactionTrailer();
			}
		}
		public void ProcessChar(char ch)
		{
			// A line feed moves to the next line at column 0, and a carriage return is kept in the
			// text but moves neither. Example: "AB\nC" leaves Count at 1 and Key one higher.
			if (ch == '\n') {
				position.Key++;
				position.Count = 0;
			} else if (ch != '\r') {
				position.Count++;
			}

			// Appended before dispatch, so the text includes the character that ends the segment.
			segmentText.Append(ch);
			switch (state) {
				case 0 :
					if (ScanToken(position, ch)) {
						state = 1;
					}

					break;
				case 1 :
					if (syntax.SyntaxKind() == 2) {
						parseState.ProcessChar(position, ch, (IAngleBracketSyntax)syntax);
					} else if (syntax.SyntaxKind() == 6) {
						parseState.ProcessChar(position, ch, (IBraceSyntax)syntax);
					} else {
						parseState.ProcessChar(position, ch);
					}

					break;
			}
		}
		public bool ScanToken(KeyCountPair at, char ch)
		{
			SyntaxSeparators separators;
			EdiSegment segment;
			char previous;
			// Whitespace and the 65279 character are skipped while the token is still empty.
			if (token.Length == 0 && (char.IsWhiteSpace(ch) || ch == 65279)) {
				return false;
			}

			token.Append(ch);
			if (syntax.SyntaxKind() == 0) {
				// A header of this kind is taken as complete at 106 characters.
				if (token.Length >= 106) {
					EmitSegment(at);
					StringUtil.SetLength(token, 0);
					return true;
				}

				// With a control pending, a line break or the first trailer character ends a
				// shorter header, and the syntax is marked short. The last character is dropped
				// unless it is the trailer character. Example: token "ABC\r" is emitted as "ABC".
				if (IsControlPending() && (ch == '\r' || ch == '\n' || (trailer.Length > 0 && ch == trailer[0]))) {
					if (syntax.SyntaxKind() == 0) {
						((IHeaderSyntax)syntax).SetShortHeader(true);
					}

					StringUtil.SetLength(token, token.Length - (trailer.Length > 0 && ch == trailer[0] ? 0 : 1));
					EmitSegment(at);
					StringUtil.SetLength(token, 0);
					return true;
				}
			} else if (syntax.SyntaxKind() == 7) {
				if (ch == syntax.Separators().SegmentTerminator() || ch == '\r' || ch == '\n') {
					EmitSegment(at);
					StringUtil.SetLength(token, 0);
					return true;
				}
			} else if (syntax.SyntaxKind() == 1) {
				// Once the first nine characters are handled, the current segment terminator ends
				// the token; separators are pushed to the parse state after handling because the
				// segment may change them.
				if (unaRead) {
					separators = syntax.Separators();
					if (separators.IsSegmentTerminator(ch)) {
						segment = syntax.ParseSegment(at, token.ToString());
						HandleSegment(segment);
						parseState.SetSeparators(syntax.Separators());
						StringUtil.SetLength(token, 0);
						return true;
					}
				} else {
					// Nine characters are buffered first. If they begin with "UNA", they are
					// parsed and discarded; otherwise they stay as the start of the first segment.
					// No segment is emitted on this path.
					if (token.Length == 9) {
						if (token.ToString().IndexOf("UNA", System.StringComparison.Ordinal) == 0) {
							syntax.ParseSegment(at, token.ToString());
							StringUtil.SetLength(token, 0);
						}

						unaRead = true;
					}

					return false;
				}
			} else if (syntax.SyntaxKind() == 3) {
				// A terminator ends the token only if a character precedes it and that character
				// is not the release character; after a release character, the terminator is data.
				previous = token.Length < 2 ? '\0' : token[token.Length - 2];
				separators = syntax.Separators();
				if (separators.IsSegmentTerminator(ch) && previous != 0 && !separators.IsReleaseChar(previous)) {
					segment = syntax.ParseSegment(at, token.ToString());
					HandleSegment(segment);
					parseState.SetSeparators(syntax.Separators());
					StringUtil.SetLength(token, 0);
					return true;
				}

				return false;
			} else if (syntax.SyntaxKind() == 5) {
				// A carriage return ends the segment. When no interchange is open and this is not
				// an interchange header, a synthesized header is handled first so counters and
				// events start in order.
				if (ch == '\r') {
					segment = syntax.ParseSegment(at, token.ToString());
					if (!inInterchange && !syntax.IsInterchangeHeader(segment.Tag())) {
						WriteInterchangeHeader();
					}

					HandleSegment(segment);
					parseState.SetSeparators(syntax.Separators());
					parseState.EndLine();
					StringUtil.SetLength(token, 0);
					return true;
				}
			} else if (syntax.SyntaxKind() == 2) {
				// A candidate whose parse returns null is discarded and scanning stays in state 0;
				// on success the UNA flag is copied from the syntax.
				if (ch == '>') {
					segment = syntax.ParseSegment(at, token.ToString());
					StringUtil.SetLength(token, 0);
					if (segment != null) {
						IAngleBracketSyntax angleSyntax = (IAngleBracketSyntax)syntax;
						SetUnaRead(angleSyntax.IsUnaRead());
						HandleSegment(segment);
						return true;
					}
				}
			} else if (syntax.SyntaxKind() == 6) {
				// Same rule as the angle-bracket kind, with a closing brace as the end marker.
				if (ch == '}') {
					segment = syntax.ParseSegment(at, token.ToString());
					StringUtil.SetLength(token, 0);
					if (segment != null) {
						IBraceSyntax braceSyntax = (IBraceSyntax)syntax;
						SetUnaRead(braceSyntax.IsUnaRead());
						HandleSegment(segment);
						return true;
					}
				}
			}

			return false;
		}
		private void EmitSegment(KeyCountPair at)
		{
			EdiSegment segment = syntax.ParseSegment(at, token.ToString());
			HandleSegment(segment);
			parseState.SetSeparators(syntax.Separators());
		}
		/// <summary>
		/// schema is cleared first, so BeginSyntaxInput builds a cursor only if schema is non-null
		/// again once the handler's BeginSyntaxInput returns.
		/// </summary>
		private void SwitchSchema(EdiSegment segment)
		{
			schema = null;
			string tag = syntax.GetStartTag(segment);
			BeginSyntaxInput(syntax, tag);
		}
		/// <summary>
		/// Moves the schema cursor to the entry matching the segment, reporting skipped required
		/// entries, emitting loop exits and entered group names, then validates the segment against
		/// the chosen loop. A null cursor makes it a no-op.
		/// </summary>
		private void PositionInSchema(EdiSegment segment)
		{
			SchemaCursor match;
			SchemaLoop loop;
			int index;
			if (cursor == null) {
				return;
			}

			match = null;
			while (!cursor.Matches(segment)) {
				// A loop with room for another repeat (MaxCount 0 or below means unbounded) is
				// searched from its first child. Example: MaxCount 2 and Count 2 skip the search
				// and move on to the next sibling.
				if (cursor.IsLoop() && (cursor.MaxCount() <= 0 || cursor.Count() < cursor.MaxCount())) {
					match = cursor.FirstChild();
					while (!match.Matches(segment)) {
						if (!match.MoveNext()) {
							match = null;
							break;
						}
					}

					if (match != null) {
						break;
					}
				}

				if (!cursor.IsSatisfied() && ValidationLevel() != 0) {
					cursor.ReportMissing(errorSink, segmentIndex + 1, segment);
				}

				// With no next sibling, an entered or satisfied loop is exited and the cursor
				// climbs. Leaving the root reports the segment as unexpected and leaves the cursor
				// null, so later calls do nothing until a new cursor is built.
				if (!cursor.MoveNext()) {
					if (cursor.IsEntered() || cursor.IsSatisfied()) {
						OnLoopExit();
					}

					cursor = cursor.Parent();
					if (cursor == null) {
						ReportUnexpectedSegment(segment);
						return;
					}
				}
			}

			// Each group or loop on the way down emits its name and is visited. A loop found by
			// the child search is entered again as a new repeat, and the cursor jumps straight to
			// the matched child instead of the first child.
			while (cursor.IsGroup() || cursor.IsLoop()) {
				OnText(cursor.IsGroup() ? cursor.GroupName() : cursor.Name());
				cursor.Visit();
				if (ValidationLevel() != 0) {
					cursor.ReportMissing(errorSink, segmentIndex + 1, cursor.Description(), segment.LineAt(0), segment.ColumnAt(0));
				}

				if (match == null) {
					cursor = cursor.FirstChild();
				} else {
					cursor = match;
					match = null;
				}
			}

			loop = cursor.Loop();
			// The index is set to the next number only for validation reports, then restored.
			index = segment.Index();
			segment.SetIndex(segmentIndex + 1);
			// When the syntax validates, HandleSegment validates body segments instead.
			if (!IsValidating() && ValidationLevel() != 0) {
				segment.Validate(loop, errorSink);
			}

			segment.SetLoop(loop);
			segment.SetIndex(index);
			cursor.Visit();
		}
		private void HandleSegment(EdiSegment segment)
		{
			string tag;
			IEdiContext context;
			EdiSegment header;
			SchemaEntry last;
			if (segment == null) {
				return;
			}

			// Every segment, including synthesized ones, gets its number before anything else.
			segment.SetIndex(++segmentIndex);
			try {
				if (segment.Loop() == null) {
					segment.SetLoop(syntax.FindLoop(segment.Tag()));
				}

				syntax.ApplySegment(segment);
			} catch (ArchiveException e) {
				// Codes 1101, 1103 and 1104 are reported and swallowed, so the segment is still
				// processed; 1102 is reported and starts an interchange, ignoring any error from
				// that, then rethrown with all other codes.
				if (e.Code() == 1101 && errorSink != null) {
					errorSink.Report(10, ArchiveException.GetMessage(e), segment.Index(), segment.Tag(), "024", "8", "1", segment.ElementCount() + 1, segment.LineAt(segment.ElementCount() + 1), segment.ColumnAt(segment.ElementCount() + 1));
				} else if (e.Code() == 1103 && errorSink != null) {
					errorSink.Report(12, ArchiveException.GetMessage(e), segment.Index(), segment.Tag(), "014", "8", "8", segment.ElementCount() + 1, segment.LineAt(segment.ElementCount() + 1), segment.ColumnAt(segment.ElementCount() + 1));
				} else if (e.Code() == 1104 && errorSink != null) {
					errorSink.Report(12, ArchiveException.GetMessage(e), segment.Index(), segment.Tag(), "015", "8", "9", segment.ElementCount() + 1, segment.LineAt(segment.ElementCount() + 1), segment.ColumnAt(segment.ElementCount() + 1));
				} else {
					if (e.Code() == 1102) {
						try {
							if (errorSink != null) {
								errorSink.Report(10, ArchiveException.GetMessage(e), segment.Index(), segment.Tag(), "022", "8", "1", segment.ElementCount() + 1, segment.LineAt(segment.ElementCount() + 1), segment.ColumnAt(segment.ElementCount() + 1));
							}

							OnInterchangeStart(segment);
						} catch (System.Exception) {
						}
					}

					throw;
				}
			}

			tag = segment.Tag();
			// A new interchange header first closes an open interchange with a synthesized
			// trailer, which re-enters this method, then restarts the group and transaction
			// counters.
			if (syntax.IsInterchangeHeader(tag)) {
				if (inInterchange && !syntax.OmitsInterchangeTrailer()) {
					WriteInterchangeTrailer();
				}

				inInterchange = true;
				OnInterchangeStart(segment);
				ResetCounter(2);
				ResetCounter(1);
				interchangeControl = syntax.GetInterchangeControlNumber(segment);
			} else if (syntax.IsInterchangeTrailer(tag)) {
				if (inTransaction && !syntax.OmitsTransactionTrailer()) {
					WriteTransactionTrailer();
				}

				inInterchange = false;
				OnInterchangeEnd(segment);
				if (ValidationLevel() != 0) {
					CheckSegmentCount(3, segment, 2);
					CheckControlNumber(4, segment, interchangeControl);
				}

				interchangeControl = "";
				groupControl = "";
				transactionControl = "";
				state = 0;
			} else if (syntax.IsGroupHeader(tag)) {
				OnMessageStart(segment);
				ResetCounter(1);
				IncrementCounter(2);
				groupControl = "";
				try {
					// If reading the control number fails with code 1011, it is reported and
					// groupControl stays empty; other failures propagate.
					groupControl = syntax.GetGroupControlNumber(segment);
				} catch (ArchiveException e) {
					if (e.Code() == 1011 && errorSink != null) {
						errorSink.Report(10, ArchiveException.GetMessage(e), segment.Index(), segment.Tag(), "024", "8", "1", segment.ElementCount() + 1, segment.LineAt(segment.ElementCount() + 1), segment.ColumnAt(segment.ElementCount() + 1));
					} else {
						throw;
					}
				}
			} else if (syntax.IsGroupTrailer(tag)) {
				if (inTransaction && !syntax.OmitsTransactionTrailer()) {
					WriteTransactionTrailer();
				}

				OnMessageEnd(segment);
				if (ValidationLevel() != 0) {
					CheckSegmentCount(2, segment, 1);
					CheckControlNumber(5, segment, groupControl);
				}
			} else if (syntax.IsTransactionHeader(tag)) {
				if (inTransaction && !syntax.OmitsTransactionTrailer()) {
					WriteTransactionTrailer();
				}

				inTransaction = true;
				// A "TXS" header keeps a schema already set; other headers rebuild the schema and
				// cursor.
				if (!tag.Equals("TXS") || schema == null) {
					SwitchSchema(segment);
				}

				if (cursor != null && segment.Loop() == null) {
					segment.SetLoop(cursor.Loop());
					cursor.MarkVisited();
				}

				OnSegmentStart(segment);
				ResetCounter(0);
				IncrementCounter(1);
				// Counter 0 restarts, and the header itself counts only when the parent context,
				// or the syntax if there is none, omits transaction headers.
				context = syntax.ParentContext() != null ? syntax.ParentContext() : syntax;
				if (context.OmitsTransactionHeader()) {
					IncrementCounter(0);
				}

				transactionControl = syntax.GetTransactionControlNumber(segment);
			} else if (syntax.IsTransactionTrailer(tag)) {
				// All entered or satisfied loops are exited before the transaction ends.
				while (cursor != null && (cursor.IsEntered() || cursor.IsSatisfied())) {
					OnLoopExit();
					cursor = cursor.Parent();
				}

				inTransaction = false;
				if (tag.Equals("TXE")) {
					schema = null;
				}

				OnGroupEnd(segment);
				// When trailers are omitted, the trailer itself is counted before the count check.
				if (syntax.OmitsTransactionTrailer()) {
					IncrementCounter(0);
				}

				if (ValidationLevel() != 0) {
					CheckSegmentCount(1, segment, 0);
					CheckControlNumber(6, segment, transactionControl);
				}
			} else {
				// A body segment outside a transaction makes a header from the raw text, handled
				// recursively; the header's handling may build the cursor, so the segment is then
				// placed and applied again.
				if (!inTransaction && !syntax.OmitsTransactionHeader()) {
					header = new EdiSegment(position.Key, position.Count);
					header.SetElement(0, segmentText.ToString());
					syntax.FillTransactionHeader(null, segment.Tag(), header);
					header.SetTag(syntax.TransactionHeaderTag());
					HandleSegment(header);
					if (cursor != null && segment.Loop() == null) {
						PositionInSchema(segment);
						syntax.ApplySegment(segment);
					}
				}

				IncrementCounter(0);
				OnSegment(segment);
				if (cursor != null && ValidationLevel() != 0) {
					if (IsValidating() && segment.Loop() != null) {
						segment.Validate(segment.Loop(), errorSink);
					}

					cursor.ReportMissing(errorSink, segment.Index(), segment.Tag(), segment.LineAt(0), segment.ColumnAt(0));
				}

				// With a schema of more than two entries, a body segment whose tag matches a final
				// entry of kind 1 with no children closes the transaction automatically.
				if (inTransaction && !syntax.OmitsTransactionTrailer() && schema != null && schema.EntryCount() > 2) {
					last = schema.GetEntry(schema.EntryCount() - 1);
					if (last.Kind() == 1 && last.ChildCount() <= 0 && StringUtil.SameText(last.Tag(), tag)) {
						WriteTransactionTrailer();
					}
				}
			}

			if (ValidationLevel() != 0) {
				// A "TXE" segment with no elements skips error reporting.
				if (!segment.Tag().Equals("TXE") || segment.ElementCount() != 0) {
					segment.SetStrictMode(strictMode);
					segment.ReportErrors(errorSink, reportEnabled);
					if (reportSuppressed) {
						segment.ReportWarnings(errorSink);
					}
				}
			}

			StringUtil.SetLength(segmentText, 0);
		}
		private void IncrementCounter(int index)
		{
			counters[index] = counters[index] + 1;
		}
		private void ResetCounter(int index)
		{
			counters[index] = 0;
		}
		private int GetCounter(int index)
		{
			int value = counters[index];
			return value;
		}
		/// <summary>
		/// Compares the first field's value with a counter. For the interchange (counter 2) with no
		/// groups counted, the transaction count is used instead. Example: three transactions with
		/// no group headers give 3 as the expected value.
		/// </summary>
		private void CheckSegmentCount(int code, EdiSegment segment, int counter)
		{
			RepeatedField field;
			int actual, expected;
			string message;
			// Segments with no elements are not checked.
			if (segment.ElementCount() <= 0) {
				return;
			}

			field = segment.GetField(0);
			actual = field.GetRepeatAsInt();
			expected = GetCounter(counter);
			if (counter == 2 && GetCounter(2) == 0) {
				expected = GetCounter(1);
			}

			if (actual == expected) {
				return;
			}

			message = field.GetDisplayValue() + " has an invalid total count number. Actual count was " + GetCounter(counter);
			ReportError(code, segment, message, "000", "8", "7");
		}
		private void CheckControlNumber(int code, EdiSegment segment, string expected)
		{
			IEdiContext context = syntax.ParentContext() != null ? syntax.ParentContext() : syntax;
			string actual;
			RepeatedField field;
			string message;
			if (!context.ValidatesControlNumbers()) {
				return;
			}

			actual = "";
			field = null;
			// Failures while reading are ignored: actual stays empty and the message falls back to
			// the segment description.
			try {
				actual = syntax.GetControlNumber(segment);
				field = segment.GetField(1);
			} catch (System.Exception) {
			}

			if (expected.Equals(actual)) {
				return;
			}

			message = (field == null ? segment.Description() : field.GetDisplayValue()) + " has an invalid control number. Expected value was: " + expected;
			// Interchange checks (code 4) use error code "001"; the others use "000".
			ReportError(code, segment, message, code == 4 ? "001" : "000", "8", "7");
		}
		private void ReportError(int code, EdiSegment segment, string message, string errorCode, string category, string detail)
		{
			if (errorSink != null) {
				errorSink.Report(code, message, segment.Index(), segment.Tag(), errorCode, category, detail, 0, segment.LineAt(0), segment.ColumnAt(0));
			}
		}
		private bool IsValidating()
		{
			bool value = syntax != null && syntax.ValidationMode() > 0;
			return value;
		}
		private void WriteTransactionTrailer()
		{
			EdiSegment segment = new EdiSegment(position.Key, position.Count);
			// The trailer is filled with the current segment count from counter 0.
			syntax.FillTransactionTrailer(null, segment, segment, GetCounter(0));
			segment.SetTag(syntax.TransactionTrailerTag());
			HandleSegment(segment);
		}
		private void WriteInterchangeHeader()
		{
			EdiSegment segment = new EdiSegment(position.Key, position.Count);
			syntax.FillInterchangeHeader(segment);
			segment.SetTag(syntax.InterchangeHeaderTag());
			HandleSegment(segment);
		}
		private void WriteInterchangeTrailer()
		{
			EdiSegment segment = new EdiSegment(position.Key, position.Count);
			// The group count is used, or the transaction count when no groups were counted.
			syntax.FillInterchangeTrailer(segment, segment, GetCounter(2) == 0 ? GetCounter(1) : GetCounter(2));
			segment.SetTag(syntax.InterchangeTrailerTag());
			HandleSegment(segment);
		}
		/// <summary>
		/// Builds the unexpected-segment message and attaches it to the segment as code 1004
		/// instead of sending it to the sink.
		/// </summary>
		private void ReportUnexpectedSegment(EdiSegment segment)
		{
			string message;
			bool found;
			SchemaCursor probe;
			message = "The " + (segmentIndex + 1) + "th segment with tag " + segment.Tag();
			if (schema != null) {
				found = false;
				probe = new SchemaCursor(null, schema, 0);
				// Depth-first walk of the whole schema from its root: it descends into groups and
				// loops and climbs when siblings run out, stopping at the first entry that matches
				// the tag.
				while (probe != null && !(found = probe.Matches(segment))) {
					if (probe.IsGroup() || probe.IsLoop()) {
						probe = probe.FirstChild();
					} else {
						while (probe != null && !probe.MoveNext()) {
							probe = probe.Parent();
						}
					}
				}

				if (found) {
					message = message + " is not in a valid position in the specified schema (" + schema.Name() + " " + schema.Version() + "). This may indicate that the input file contains segments that are out of order.";
				} else {
					message = message + " is not defined in the specified schema (" + schema.Name() + " " + schema.Version() + ").";
				}
			} else {
				message = message + " is not defined in the specified schema.";
			}

			segment.SetError(new ArchiveException(1004, message));
		}
		public void OnInterchangeStart(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.OnInterchangeStart(segment);
		}
		public void OnInterchangeEnd(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.OnInterchangeEnd(segment);
		}
		public void OnMessageStart(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.OnMessageStart(segment);
		}
		public void OnMessageEnd(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.OnMessageEnd(segment);
		}
		public void OnSegmentStart(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.OnSegmentStart(segment);
		}
		public void OnGroupEnd(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.OnGroupEnd(segment);
		}
		public void OnText(string text)
		{
			if (handler == null) {
				return;
			}

			handler.OnText(text);
		}
		public void OnLoopExit()
		{
			if (handler == null) {
				return;
			}

			handler.OnLoopExit();
		}
		/// <summary>
		/// Forwards to the handler's ReprocessSegment.
		/// </summary>
		public void OnSegment(EdiSegment segment)
		{
			if (handler == null) {
				return;
			}

			handler.ReprocessSegment(segment);
		}
		public void ReprocessSegment(EdiSegment segment)
		{
			HandleSegment(segment);
		}
		/// <summary>
		/// The handler hears about the new syntax first; then a fresh cursor starts at the schema
		/// root, and outside a transaction it is placed at the start tag.
		/// </summary>
		public void BeginSyntaxInput(IEdiContext context, string tag)
		{
			if (handler != null) {
				handler.BeginSyntaxInput(context, tag);
			}

			cursor = null;
			if (schema != null) {
				cursor = new SchemaCursor(null, schema, 0);
				if (!inTransaction && !syntax.OmitsTransactionHeader()) {
					startSegment.SetParent(null);
					startSegment.SetTag(tag);
					PositionInSchema(startSegment);
					parseState.SetLoop(startSegment.Loop());
				}
			}
		}
		public void ParseStartTag(string tag)
		{
			SyntaxSeparators separators;
			SchemaLoop loop;
			// For kind 5 and these three tags, header scanning restarts: texts are cleared, the
			// token is seeded with the tag and element separator, and state returns to 0.
			if (syntax.SyntaxKind() == 5 && (StringUtil.SameText(tag, "FHS") || StringUtil.SameText(tag, "BHS") || StringUtil.SameText(tag, "MSH"))) {
				separators = syntax.Separators();
				StringUtil.SetLength(segmentText, 0);
				StringUtil.SetLength(token, 0);
				token.Append(tag);
				token.Append(separators.ElementSeparator());
				state = 0;
			} else {
				// Otherwise the parse state gets the syntax's loop for the tag, or one found by
				// placing the schema cursor while validating, or null.
				loop = syntax.FindLoop(tag);
				if (loop != null) {
					parseState.SetLoop(loop);
				} else if (cursor != null && syntax.ValidationMode() > 0) {
					startSegment.SetParent(null);
					startSegment.SetTag(tag);
					PositionInSchema(startSegment);
					parseState.SetLoop(startSegment.Loop());
				} else {
					parseState.SetLoop(null);
				}
			}
		}
		/// <summary>
		/// Places only segments that do not yet have a loop.
		/// </summary>
		public void CompleteSegment(EdiSegment segment)
		{
			if (segment.Loop() == null) {
				PositionInSchema(segment);
			}
		}
	}
}
