/*
 * Turns CSV text, pushed in character by character, into AddValue and EndRecord calls on a
 * CsvRecordHandler. Process is a state machine. State 0 starts a line, 1 starts a field, 2 reads
 * an unquoted value, 5, 6 and 8 read quoted content, and 3 follows a closing quote. State 4
 * matches a possibly multi-character field delimiter, 7 skips a comment line, and 9 matches the
 * row delimiter. A failed partial delimiter match is replayed as ordinary text with suppress flags
 * set. The write methods validate the delimiter pair before the first character, and Finish closes
 * a trailing record and resets the parser for reuse.
 */
namespace Archiving
{
    using Archiving;
    using System;

    internal class CsvParser : ICharSink, CharSink
    {
        /// <summary>
        /// -1 means unlimited; otherwise characters beyond this length are dropped from the field,
        /// e.g. with 3 the input abcde yields abc.
        /// </summary>
        public int MaxFieldLength = -1;

        /// <summary>
        /// Current state of Process; 0 is the idle state between records.
        /// </summary>
        int state = 0;

        /// <summary>
        /// Set while a line starting with # is being skipped, so EndLine clears the buffer instead
        /// of emitting a field.
        /// </summary>
        bool inComment = false;

        /// <summary>
        /// Comments are recognized only while pastFirstRecord is false, that is, on lines before
        /// the first record has ended.
        /// </summary>
        bool allowComments = true;

        public readonly string FieldDelimiter;

        /// <summary>
        /// Null means lines end at \r or \n; otherwise a line ends only on this exact string.
        /// </summary>
        private readonly string rowDelimiter;

        bool delimitersChecked = false;

        /// <summary>
        /// Number of FieldDelimiter characters matched so far while in state 4.
        /// </summary>
        int delimiterIndex;

        /// <summary>
        /// Number of rowDelimiter characters matched so far while in state 9.
        /// </summary>
        int rowDelimiterIndex;

        /// <summary>
        /// Character that last ended a record; state 0 uses it to swallow the \n of a \r\n pair and
        /// to turn a repeated \r or \n into an empty record.
        /// </summary>
        char lastChar;

        /// <summary>
        /// When true, states 1 and 2 treat the next character as text even if it begins the field
        /// delimiter; it is set while a failed partial match is replayed.
        /// </summary>
        bool suppressFieldDelimiter = false;

        bool suppressRowDelimiter = false;

        /// <summary>
        /// Whether the current field was quoted; quoted fields keep trailing whitespace unless
        /// trimFields is set.
        /// </summary>
        bool wasQuoted;

        CsvRecordHandler handler = null;

        HtmlWriter buffer = new HtmlWriter();

        bool pastFirstRecord;

        char quoteChar;

        /// <summary>
        /// When non-zero, state 5 treats this character as closing an optionally quoted part and
        /// moves to state 8; the constructor sets it to zero.
        /// </summary>
        char pendingChar;

        /// <summary>
        /// Buffer length up to the last non-whitespace character, used to cut trailing whitespace,
        /// e.g. 'ab  ' leaves 2 and 'ab' is emitted.
        /// </summary>
        int trimmedLength = 0;

        /// <summary>
        /// When true, whitespace is trimmed inside quoted fields as well.
        /// </summary>
        readonly bool trimFields;

        readonly CsvOptions.ParseMode parseMode;

        /// <summary>
        /// Uses untrimmed quoted fields and the default \r/\n line endings.
        /// </summary>
        public CsvParser(CsvRecordHandler dest, string delim, CsvOptions.ParseMode style) : this(dest, delim, false, style, null)
        {
        }

        public CsvParser(CsvRecordHandler dest, string delim, bool trimFields, CsvOptions.ParseMode style, string lineSep)
        {
            // A blank field delimiter falls back to a comma, and a blank line separator becomes
            // null, which selects \r/\n line endings.
            if (StringUtil.IsBlank(delim))
            {
                delim = ",";
            }

            this.FieldDelimiter = delim;
            this.rowDelimiter = StringUtil.IsBlank(lineSep) ? null : lineSep;

            this.handler = dest;
            this.trimFields = trimFields;
            this.parseMode = style;
            this.quoteChar = '"';
            this.pendingChar = (char)0;
            this.delimitersChecked = false;
            this.Reset();
        }

        public bool HasPendingChar()
        {
            return pendingChar != (char)0;
        }

        public void AppendChar(char c)
        {
            if (MaxFieldLength == -1 || buffer.al() < MaxFieldLength)
            {
                buffer.pF(c);
            }
        }

        /// <summary>
        /// Delimiter validation runs lazily on the first write, so an invalid pair is reported
        /// there rather than in the constructor.
        /// </summary>
        public void WriteString(string s)
        {
            if (!delimitersChecked)
            {
                CheckDelimiters();
            }

            for (int i = 0; i < s.Length; i++)
            {
                Process(s[i]);
            }
        }

        public void Write(char[] cbuf)
        {
            if (!delimitersChecked)
            {
                CheckDelimiters();
            }
            WriteRange(cbuf, 0, cbuf.Length);
        }

        public void WriteRange(char[] cbuf, int off, int len)
        {
            if (!delimitersChecked)
            {
                CheckDelimiters();
            }

            for (int i = 0; i < len; i++)
            {
                Process(cbuf[off + i]);
            }
        }

        public void Reset()
        {
            // Returns to idle and re-enables leading comments; lastChar and the suppress flags
            // keep their current values.
            state = 0;
            pastFirstRecord = false;

            ClearField();
        }

        public void Finish()
        {
            // If a record is in progress, the row delimiter (when set) and then \n are fed, so a
            // last line without a terminator is still emitted.
            if (state != 0)
            {
                if (!StringUtil.IsBlank(rowDelimiter))
                {
                    WriteString(rowDelimiter);
                }

                Process('\n');
            }

            // A quote still open at end of input leaves state 5, which is reported as a format
            // error with code 327685; the parser is not reset in that case.
            if (state == 5)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("The format for the csv file is not correct.").SetCode(327685).Build());
            }

            this.Reset();
        }

        void CheckDelimiters()
        {
            // Rejects a pair where either delimiter is a prefix of the other, e.g. field ';' with
            // row ';;', because the first character alone could not tell them apart.
            if (this.FieldDelimiter != null && rowDelimiter != null)
            {
                if (this.FieldDelimiter.StartsWith(rowDelimiter))
                {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetFormattedMessage("Row delimiter '{0}' cannot be a prefix of field delimiter '{1}'", new object[] { rowDelimiter, this.FieldDelimiter }).SetCode(327685).Build());
                }

                if (rowDelimiter.StartsWith(this.FieldDelimiter))
                {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetFormattedMessage("Field delimiter '{0}' cannot be a prefix of row delimiter '{1}'", new object[] { this.FieldDelimiter, rowDelimiter }).SetCode(327685).Build());
                }
            }

            delimitersChecked = true;
        }

        void SetState(int n)
        {
            state = n;
        }

        void ClearField()
        {
            // Empties the buffer and resets the match counters and the quoted flag for the next
            // field.
            buffer.pv(0);
            this.trimmedLength = 0;
            delimiterIndex = 0;
            rowDelimiterIndex = 0;

            wasQuoted = false;
        }

        void EmitField(bool wasQuoted)
        {
            if (this.handler != null)
            {
                string val = "";

                // Quoted fields keep their full text unless trimFields is set; otherwise a
                // trailing-trim mode sends only the first trimmedLength characters, e.g. 'ab  '
                // with 2 gives 'ab', and an all-whitespace buffer gives "".
                if (!(wasQuoted && !this.trimFields) && TrimsTrailing())
                {
                    int len = System.Math.Min(this.trimmedLength, buffer.al());
                    if (len > 0)
                    {
                        val = StringHelper.V(buffer, 0, len);
                    }
                }
                else
                {
                    val = buffer.ToString();
                }

                handler.AddValue(val);
            }

            ClearField();
        }

        void FinishRecord(char c)
        {
            // Marks that a record has ended, which turns off comment detection; c is remembered
            // for the \r\n and blank-line checks in state 0.
            pastFirstRecord = true;
            if (this.handler != null)
            {
                handler.EndRecord();
            }
            lastChar = c;
            SetState(0);
        }

        void Process(char c)
        {
            switch (state)
            {
                // Normal state.
                case 0:
                    // A \n directly after the \r that ended a record is swallowed, so \r\n counts
                    // as one line end.
                    if (!(lastChar == '\r' && c == '\n'))
                    {
                        // Two consecutive \r, or two consecutive \n, end a record with no AddValue
                        // calls, so a blank line reaches the handler as an empty EndRecord.
                        if (lastChar == '\r' && c == '\r')
                        {
                            FinishRecord(c);
                        }
                        else if (lastChar == '\n' && c == '\n')
                        {
                            FinishRecord(c);
                        }
                        else if (allowComments && !pastFirstRecord && c == '#')
                        {
                            SetState(7);
                        }
                        else
                        {
                            // Any other character starts a field and is processed again in state
                            // 1.
                            SetState(1);
                            Process(c);
                        }
                    }

                    break;

                // Reading a value.
                case 1:
                    // Only the first delimiter character is matched here; state 4 checks the rest.
                    if (!suppressFieldDelimiter && c == this.FieldDelimiter[0])
                    {
                        SetState(4);
                        delimiterIndex = 1;
                    }
                    else if (!suppressRowDelimiter && IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                    }
                    else if (IsWhitespace(c))
                    {
                        if (!TrimsLeading())
                        {
                            wasQuoted = false;
                            SetState(2);
                            Process(c);
                        }
                    }
                    else if (HasQuoteChar() && c == this.quoteChar)
                    {
                        wasQuoted = true;
                        SetState(5);
                    }
                    else
                    {
                        SetState(2);
                        Process(c);
                    }

                    break;

                // Reading a value, not quoted.
                case 2:
                    if (!suppressFieldDelimiter && c == this.FieldDelimiter[0])
                    {
                        SetState(4);
                        delimiterIndex = 1;
                    }
                    else if (!suppressRowDelimiter && IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                    }
                    else
                    {
                        // trimmedLength moves only on non-whitespace, e.g. 'a b ' leaves it at 3.
                        AppendChar(c);
                        if (!IsWhitespace(c))
                        {
                            this.trimmedLength = buffer.al();
                        }
                    }

                    break;

                // Reading a value, quotes.
                case 5:
                    // With trimFields and a leading-trim mode, whitespace before the first quoted
                    // character is skipped.
                    if (this.trimFields && TrimsLeading() && buffer.al() == 0 && IsWhitespace(c))
                    {
                        // Ignore.
                    }
                    else if (HasPendingChar())
                    {
                        if (c == pendingChar)
                        {
                            SetState(8); // End of the optionally quoted part.
                        }
                        else if (c == quoteChar)
                        {
                            wasQuoted = true;
                            SetState(3);
                        }
                        else
                        {
                            AppendChar(c);
                            if (!IsWhitespace(c))
                            {
                                this.trimmedLength = buffer.al();
                            }
                        }
                    }
                    else
                    {
                        // A quote inside quoted content goes to state 6 to see whether it is
                        // doubled.
                        if (c == quoteChar)
                        {
                            SetState(6);
                        }
                        else
                        {
                            AppendChar(c);
                            if (!IsWhitespace(c))
                            {
                                this.trimmedLength = buffer.al();
                            }
                        }
                    }

                    break;

                // Reading quotes.
                case 6:
                    // A doubled quote becomes one literal quote and counts as content for
                    // trimming; any other character closes the quoted part and is processed again
                    // in state 3.
                    if (c == quoteChar)
                    {
                        AppendChar(c);
                        this.trimmedLength = buffer.al();
                        SetState(5);
                    }
                    else
                    {
                        wasQuoted = true;
                        SetState(3);
                        Process(c);
                    }

                    break;

                // Reading quotes, optionally quoted.
                case 8:
                    // If the character after pendingChar is not a quote, the held pendingChar is
                    // put back before c.
                    if (c != quoteChar)
                    {
                        AppendChar(pendingChar);
                    }
                    AppendChar(c);
                    if (!IsWhitespace(c))
                    {
                        this.trimmedLength = buffer.al();
                    }
                    SetState(5);

                    break;

                // Ending quotes.
                case 3:
                    // After a closing quote, anything other than a delimiter start is discarded,
                    // e.g. "ab"x,c yields ab then c; the suppress flags are not consulted here.
                    if (c == this.FieldDelimiter[0])
                    {
                        SetState(4);
                        delimiterIndex = 1;
                    }
                    else if (IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                    }
                    break;

                // Processing the delimiter.
                case 4:
                    // Completion is detected on the character after the delimiter, which then
                    // starts the next field, e.g. 'a,' followed by \n emits 'a' and then an empty
                    // field.
                    if (delimiterIndex >= this.FieldDelimiter.Length)
                    {
                        EmitField(wasQuoted);
                        SetState(1);
                        Process(c);
                        suppressFieldDelimiter = false;
                    }
                    else if (c != this.FieldDelimiter[delimiterIndex])
                    {
                        // On a mismatch the matched prefix is replayed as text, with suppression
                        // only for its first character, e.g. delimiter '::' and input ':x' put
                        // ':x' into the value.
                        int j = delimiterIndex;
                        delimiterIndex = 0;
                        suppressFieldDelimiter = true;
                        SetState(2);
                        for (int i = 0; i < j; i++)
                        {
                            Process(this.FieldDelimiter[i]);
                            suppressFieldDelimiter = false;
                        }
                        Process(c);
                    }
                    else
                    {
                        delimiterIndex++;
                    }

                    break;

                // Reading a comment.
                // Comments are stripped.
                // Check for newlines.
                case 7:
                    // Comment characters are discarded; only the start of a row delimiter ends the
                    // comment.
                    inComment = true;
                    if (IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                    }

                    // Wait for end.
                    break;

                // Check for the end.
                case 9:
                    // lastChar takes the delimiter character so that state 0 can pair a \r with a
                    // following \n.
                    lastChar = c;
                    // A default or single-character delimiter ends the line at once.
                    if (StringUtil.IsBlank(rowDelimiter) || rowDelimiter.Length == 1)
                    {
                        EndLine(c);
                    }
                    else
                    {
                        if (this.rowDelimiterIndex > rowDelimiter.Length)
                        {
                            EndLine(c);
                            this.lastChar = (char)0;
                            this.Process(c);
                        }

                        // A multi-character delimiter advances one character per call; a full
                        // match ends the line and clears lastChar so that no \r\n pairing applies
                        // afterwards.
                        if (rowDelimiter[this.rowDelimiterIndex] == c)
                        {
                            this.rowDelimiterIndex++;
                            if (this.rowDelimiterIndex == rowDelimiter.Length)
                            {
                                EndLine(c);
                                lastChar = (char)0;
                            }
                        }
                        else if (inComment)
                        {
                            // Inside a comment a mismatch simply resumes skipping.
                            this.rowDelimiterIndex = 0;
                            SetState(7);
                            Process(c);
                        }
                        else
                        {
                            // Outside a comment the partial match is replayed as text in state 2,
                            // e.g. row delimiter '||' and input '|x' add '|x' to the value.
                            int j = this.rowDelimiterIndex;
                            this.rowDelimiterIndex = 0;
                            suppressRowDelimiter = true;
                            suppressFieldDelimiter = true;
                            inComment = false;
                            SetState(2);
                            for (int i = 0; i < j; i++)
                            {
                                Process(rowDelimiter[i]);
                                suppressRowDelimiter = false;
                                suppressFieldDelimiter = false;
                            }
                            Process(c);
                        }
                    }

                    break;
            }
        }

        void EndLine(char c)
        {
            // Outside a comment the pending field is always emitted, even when empty, before the
            // record ends; inside a comment the buffer is just cleared.
            if (!inComment)
            {
                EmitField(wasQuoted);
                FinishRecord(c);
            }
            else
            {
                ClearField();
            }
            SetState(0);
            inComment = false;
            suppressFieldDelimiter = false;
        }

        bool HasQuoteChar()
        {
            return quoteChar != 0;
        }

        bool IsRowDelimiterStart(char c)
        {
            // With a custom row delimiter only its first character counts here; without one,
            // either \r or \n starts a line end.
            if (rowDelimiter != null)
            {
                return c == rowDelimiter[0];
            }
            return c == '\r' || c == '\n';
        }

        bool TrimsLeading()
        {
            return parseMode == CsvOptions.ParseMode.TrimBoth || parseMode == CsvOptions.ParseMode.TrimLeading;
        }

        bool TrimsTrailing()
        {
            return parseMode == CsvOptions.ParseMode.TrimBoth || parseMode == CsvOptions.ParseMode.TrimTrailing;
        }

        bool IsWhitespace(char c)
        {
            // char.IsWhiteSpace also counts tabs and other Unicode spaces.
            return char.IsWhiteSpace(c);
        }

        public void Write(char[] cbuf, int off, int len)
        {
            // Forwards to WriteRange, which runs the delimiter check.
            WriteRange(cbuf, off, len);
        }
    }
}
