/*
 * Splits a character stream into CSV fields and records with a per-character state machine,
 * handing each field to an ICommandSink through Submit and each record end through Reset. Every
 * write method feeds characters to Process, whose state selects among record start, field start,
 * unquoted text, quoted text, after-quote, delimiter matching, comment, escape and row-delimiter
 * handling; several states pass the current character back to Process after switching. Field and
 * row delimiters may be several characters long, and a partial match that fails is replayed as
 * field text. CloseChars ends a pending record and FlushChars resets the machine.
 */
using EvdeFen.Sql;
using System;
using System.Linq;

namespace QueryRewriting
{
    class CsvFieldWriter : ICharSink, ICharWriter
    {
		public readonly string FieldDelimiter;
		private readonly string rowDelimiter;
		private readonly bool fillMissing;
		private readonly CsvFormat.QuoteMode trimming;
		/// <summary>
		/// -1 turns the cap off; otherwise AppendChar appends only while buffer.D() is below the
		/// cap and silently drops any later char of the field.
		/// </summary>
		public int MaxFieldLength = -1;

		//状态变量
		private int state = 0;
		private bool inComment = false;
		private bool allowComments = true;

		//TOKEN变量
		private bool delimitersChecked = false;
		private bool skipFieldDelimiter = false;
		private bool skipRowDelimiter = false;
		private ICommandSink sink = null;
		private TextBuilder buffer = new TextBuilder();
		private int trimmedLength = 0;

		//状态相关变量
		private int delimiterIndex = 0;
		private int rowDelimiterIndex = 0;
		private char lastChar;
		private bool quoted;
		private bool recordEnded = false;
		private char quoteChar;
		private char escapeChar;

		public CsvFieldWriter(ICommandSink handler, string delimiter, CsvFormat.QuoteMode trimmingType)
            : this(handler, delimiter, false, trimmingType, null)
        {
        }

		public CsvFieldWriter(ICommandSink handler, string delimiter, bool fillDataMissing, CsvFormat.QuoteMode trimmingType, string recordDelimiter)
            : base()
        {
			// When StringUtil2.CZ accepts the given delimiter, a comma is used instead.
			if (StringUtil2.CZ(delimiter))
			{
				delimiter = ",";
			}
			FieldDelimiter = delimiter;
			rowDelimiter = (StringUtil2.CZ(recordDelimiter) ? null : recordDelimiter);
			sink = handler;
			fillMissing = fillDataMissing;
			trimming = trimmingType;
			// The quote is the double quote and no escape char is set, so HasEscapeChar returns
			// false and quoted text takes the doubled-quote path through state 6.
			quoteChar = '\"';
			escapeChar = '\0';
			delimitersChecked = false;
			FlushChars();
		}

		public bool HasEscapeChar()
		{
			var hasEscape = escapeChar != (char)0;
			return hasEscape;
		}

		public void AppendChar(char C)
		{
			if (MaxFieldLength == -1 || buffer.D() < MaxFieldLength)
			{
				buffer.Md(C);
			}
		}

        public void WriteString(string S)
        {
			if (!delimitersChecked)
			{
				CheckDelimiters();
			}
			for (var index = 0; index < S.Length; index++)
			{
				Process(S[index]);
			}
        }

		public void WriteChars(char[] value)
		{
			var isChecked = delimitersChecked;
			if (!isChecked)
			{
				CheckDelimiters();
			}

			this.WriteCharRange(value, 0, value.Length);
		}

		public void WriteCharRange(char[] buffer, int offset, int count)
		{
			if (!delimitersChecked)
			{
				CheckDelimiters();
			}
			for (var index = 0; index < count; index++)
			{
				Process(buffer[offset + index]);
			}
		}

		public void FlushChars()
		{
			state = 0;
			recordEnded = false;
			this.ResetField();
		}

        public void CloseChars()
		{
			// Mid-record at close, rowDelimiter is written if CZ rejects it, then '\n' is
			// processed; with a null rowDelimiter that '\n' alone ends the record through
			// IsRowDelimiterStart.
			if (state != 0)
			{
				if (!StringUtil2.CZ(rowDelimiter))
				{
					this.WriteString(rowDelimiter);
				}
				Process('\n');
            }
			// State 5 appends the fed terminator as text, so still being in state 5 here means a
			// quoted field never closed, as with the input "ab and no closing quote.
			if (state == 5)
			{
				throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithMessage("The format for the csv file is not correct.").WithCode(327685).BuildRecord());
			}

			FlushChars();
		}

		private void CheckDelimiters()
		{
			// Process tests FieldDelimiter[0] before IsRowDelimiterStart, so a shared prefix would
			// make the two indistinguishable; for example field delimiter "\r" with row delimiter
			// "\r\n" is rejected.
			if (FieldDelimiter != null && rowDelimiter != null)
			{
				if (FieldDelimiter.StartsWith(rowDelimiter))
				{
					throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithMessageFormat("Row delimiter '{0}' cannot be a prefix of field delimiter '{1}'", new object[] { rowDelimiter, FieldDelimiter }).WithCode(327685).BuildRecord());
				}

				if (rowDelimiter.StartsWith(FieldDelimiter))
				{
					throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithMessageFormat("Field delimiter '{0}' cannot be a prefix of row delimiter '{1}'", new object[]
					{
						FieldDelimiter,
						rowDelimiter
					}).WithCode(327685).BuildRecord()); 
				}
			}
			delimitersChecked = true;
		}

		private void SetState(int value)
		{
			state = value;
		}

        private void ResetField()
        {
			buffer.k(0);
			trimmedLength = 0;
			delimiterIndex = 0;
			rowDelimiterIndex = 0;
			quoted = false;
        }

        private void EmitField(bool quoted)
        {
			if (sink != null)
			{
				string text = "";
				// Quoted fields keep their full text unless fillMissing is set; otherwise trailing
				// trim cuts at trimmedLength, the buffer.D() value after the last non-whitespace
				// char, so "ab  " under Right trim becomes "ab".
				if (!(quoted && !fillMissing) && TrimTrailing())
				{
					var min = Math.Min(trimmedLength, buffer.D());
					if (min > 0)
					{
						text = StringHelper.t(buffer, 0, min);
					}
                }
                else
                {
					text = buffer.ToString();
                }
				sink.Submit(text);
			}

			this.ResetField();
        }

        private void EndRecord(char ch)
        {
			recordEnded = true;

			if (sink != null)
			{
				sink.Reset();
			}

			// lastChar lets state 0 drop the '\n' of a CR LF pair and treat a repeated '\r' or
			// '\n' as a blank record.
			lastChar = ch;
			SetState(0);
        }

        private void Process(char ch)
        {
            switch (state)
            {
				case 0:
					// The '\n' after a '\r' that ended a record is dropped and lastChar keeps
					// '\r', so CR LF ends one record and a following CR LF forms a blank record.
					if (lastChar == '\r' && ch == '\n')
					{

					}
					else if (lastChar == '\r' && ch == '\r')
					{
						// A blank line calls Reset without any Submit, giving the sink an empty
						// record.
						EndRecord(ch);
					}
					else if (lastChar == '\n' && ch == '\n')
					{
						EndRecord(ch);
					}
					else if (allowComments && !recordEnded && ch == '#')
					{
						SetState(7);
					}
					else
					{
						SetState(1);
						Process(ch);
					}
					break;
				case 1:
					if (!skipFieldDelimiter && ch == FieldDelimiter[0])
					{
						SetState(4);
						delimiterIndex = 1;
					}
					else if (!skipRowDelimiter && IsRowDelimiterStart(ch))
					{
						SetState(9);
						Process(ch);
					}
					else if (IsWhiteSpace(ch))
					{
						// With leading trim on, whitespace before the field is dropped and the
						// state stays 1.
						if (!TrimLeading())
						{
							quoted = false;
							SetState(2);
							Process(ch);
						}
					}
					else if (HasQuoteChar() && ch == quoteChar)
					{
						quoted = true;
						SetState(5);
					}
					else
					{
						SetState(2);
						Process(ch);
					}
					break;
				case 2:
					if (!skipFieldDelimiter && ch == FieldDelimiter[0])
					{
						SetState(4);
						delimiterIndex = 1;
					}
					else if (!skipRowDelimiter && IsRowDelimiterStart(ch))
					{
						SetState(9);
						Process(ch);
					}
					else
					{
						AppendChar(ch);
						if (!IsWhiteSpace(ch))
						{
							trimmedLength = buffer.D();
						}
					}
					break;
				// Leading whitespace inside quotes is dropped only when fillMissing and
				// TrimLeading are both on and nothing has been appended yet.
				case 5:
					if (fillMissing && TrimLeading() && buffer.D() == 0 && IsWhiteSpace(ch))
					{
						
					}
					else if (HasEscapeChar())
					{
						if (ch == escapeChar)
						{
							SetState(8);
						}
						else if (ch == quoteChar)
						{
							quoted = true;
							SetState(3);
						}
						else
						{
							AppendChar(ch);
							if (!IsWhiteSpace(ch))
							{
								trimmedLength = buffer.D();
							}
						}
					}
					else if (ch == quoteChar)
					{
						// Without an escape char a quote is either the closing quote or the first
						// half of a doubled quote; state 6 decides on the next char.
						SetState(6);
					}
					else
					{
						AppendChar(ch);
						if (!IsWhiteSpace(ch))
						{
							trimmedLength = buffer.D();
						}
					}
					break;
				case 6:
					// For example "a""b" yields a"b: the second quote is kept as text and the
					// field stays open.
					if (ch == quoteChar)
					{
						AppendChar(ch);
						trimmedLength = buffer.D();
						SetState(5);
					}
					else
					{
						quoted = true;
						SetState(3);
						Process(ch);
					}
					break;
				case 8:
					// After the escape char a quote is kept alone, but any other char keeps the
					// escape char too; with '\' as escape, \" gives " and \q gives \q.
					if (ch != quoteChar)
					{
						AppendChar(escapeChar);
					}
					AppendChar(ch);
					if (!IsWhiteSpace(ch))
					{
						trimmedLength = buffer.D();
					}
					SetState(5);
					break;
				case 3:
					// After a closing quote only a delimiter start is acted on and other chars are
					// dropped, so "ab"x, yields ab.
					if (ch == FieldDelimiter[0])
					{
						SetState(4);
						delimiterIndex = 1;
					}
					else if (IsRowDelimiterStart(ch))
					{
						SetState(9);
						Process(ch);
					}
					break;
				case 4:
					// The field is submitted only when the char after the full delimiter arrives:
					// with ",", "a,b" submits a on reading b, and a line ending "a," submits a and
					// then an empty field.
					if (delimiterIndex >= FieldDelimiter.Length)
					{
						EmitField(quoted);
						SetState(1);
						Process(ch);
						skipFieldDelimiter = false;
					}
					else if (ch != FieldDelimiter[delimiterIndex])
					{
						// The skip flag covers only the first replayed char so it cannot restart
						// the match; with delimiter "||", "a|b" becomes the single field a|b.
						int length = delimiterIndex;
						delimiterIndex = 0;
						skipFieldDelimiter = true;
						SetState(2);
						for (int i = 0; i < length; i++)
						{
							Process(FieldDelimiter[i]);
							skipFieldDelimiter = false;
						}
						Process(ch);
					}
					else
					{
						delimiterIndex++;
					}
					break;
				case 7:
					inComment = true;
					// Comment chars are never appended; the line ends at the next row delimiter,
					// where EndLine discards the field without Submit or Reset.
					if (IsRowDelimiterStart(ch))
					{
						SetState(9);
						Process(ch);
					}
					break;
				case 9:
					lastChar = ch;
					if (StringUtil2.CZ(rowDelimiter) || rowDelimiter.Length == 1)
					{
						EndLine(ch);
					}
					else
					{
						if (rowDelimiterIndex > rowDelimiter.Length)
						{
							EndLine(ch);
							lastChar = '\0';
							Process(ch);
						}

						// After a full multi-char match lastChar becomes '\0', so state 0 does not
						// pair the delimiter's last char with the next one.
						if (rowDelimiter[rowDelimiterIndex] == ch)
						{
							rowDelimiterIndex++;
							if (rowDelimiterIndex == rowDelimiter.Length)
							{
								EndLine(ch);
								lastChar = '\0';
							}
						}
						else if (inComment)
						{
							// Inside a comment a failed match just resumes state 7 with this char.
							rowDelimiterIndex = 0;
							SetState(7);
							Process(ch);
						}
						else
						{
							// Partial row delimiter match failed: replay its prefix as field text.
							int length2 = rowDelimiterIndex;
							rowDelimiterIndex = 0;
							skipRowDelimiter = true;
							skipFieldDelimiter = true;
							inComment = false;
							SetState(2);
							for (int i = 0; i < length2; i++)
							{
								Process(rowDelimiter[i]);
								skipRowDelimiter = false;
								skipFieldDelimiter = false;
							}
							Process(ch);
						}
					}
					break;
            }
        }

        private void EndLine(char value)
        {
			if (!inComment)
			{
				this.EmitField(quoted);
				EndRecord(value);
            }
			else
			{
				this.ResetField();
            }

			SetState(0);
			inComment = false;
			skipFieldDelimiter = false;
        }
      
        private bool HasQuoteChar()
        {
			var hasQuote = quoteChar != (char)0;
			return hasQuote;
        }

        /// <summary>
        /// Without a rowDelimiter both '\r' and '\n' start a row end; otherwise only its first char
        /// does.
        /// </summary>
        private bool IsRowDelimiterStart(char value)
        {
            if (rowDelimiter != null)
            {
				return value == rowDelimiter[0];
            }
			return value == '\r' || value == '\n';
        }

        private bool TrimLeading()
        {
			var trimsLeading = (trimming == CsvFormat.QuoteMode.Both) || (trimming == CsvFormat.QuoteMode.Left);
			return trimsLeading;
        }

        private bool TrimTrailing()
        {
			var trimsTrailing = (trimming == CsvFormat.QuoteMode.Both) || (trimming == CsvFormat.QuoteMode.Right);
			return trimsTrailing;
        }

        private bool IsWhiteSpace(char value)
        {
			var isWhiteSpace = char.IsWhiteSpace(value);
			return isWhiteSpace;
        }

        public void WriteChars(char[] value, int index, int count)
        {
			this.WriteCharRange(value, index, count);
        }
	}
}
