/*
 * Turns a character stream into CSV fields and rows for an ICsvSink, calling AddField for each
 * field and EndRow after each record. Every character goes through Process, a state machine. Its
 * state, partial field text and delimiter-match positions persist across write calls, so input may
 * arrive in any chunking. Delimiters are validated once, before the first character is processed.
 * EndDocument must be called after the last write: it flushes a final record that has no line
 * break and rejects an unclosed quoted field, then resets the parser for another document.
 */
using System;

namespace QueryEngine
{
	internal class CsvParser : IJsonEventSink, ICharSink
	{
		public readonly string FieldDelimiter;
		private int state = 0; // states
		private bool inComment = false, keepWhitespace = false, ignoreComments = true; // ignoreComments skips lines that start with '#'
		private bool delimitersChecked = false, replayingField = false, replayingRow = false;
		private ICsvSink sink = null;
		private TextBuilder fieldBuffer = new TextBuilder(); // the field data out
		/// <summary>
		/// Buffer length just after the last non-whitespace character of an unquoted field; it is
		/// used to cut trailing whitespace when trimming.
		/// </summary>
		private int trimmedLength = 0;
		private readonly string rowDelimiter;
		private int fieldDelimIndex, rowDelimIndex;
		/// <summary>
		/// Character that ended the last row, kept so that a line feed right after a carriage
		/// return does not start a new record.
		/// </summary>
		private char previousChar;
		private bool qualified, recordWritten;
		private char quoteChar, escapeChar;
		public int MaxFieldLength = -1; //Max number of characters in a field. -1 if no maximum


		public CsvParser(ICsvSink b, string f, bool j) : this(b, f, j, null)
		{
		}

		/// <summary>
		/// An empty f falls back to a comma, an empty m makes rows end at either a carriage return
		/// or a line feed, and j true trims unquoted fields. With the quote set to a double quote
		/// and no escape character, a quote inside a quoted field is written as two quotes.
		/// </summary>
		public CsvParser(ICsvSink b, string f, bool j, string m)
		{
			bool o = !StringUtil.IsNullOrEmpty(f);
			if (!o)
			{
				f = ",";
			}
			FieldDelimiter = f;
			this.rowDelimiter = StringUtil.IsNullOrEmpty(m) ? null : m;
			sink = b;
			keepWhitespace = !j;
			this.quoteChar = '"';
			this.escapeChar = '\0';
			delimitersChecked = false;
			StartDocument();
		}

		public bool HasEscapeChar()
		{
			bool b = !(this.escapeChar == '\0');
			return b;
		}

		/// <summary>
		/// Characters past MaxFieldLength are dropped silently: with a limit of 3, the field abcd
		/// keeps abc.
		/// </summary>
		public void AppendChar(char b)
		{
			bool f = MaxFieldLength != -1 && !(fieldBuffer.GetLength() < MaxFieldLength);
			if (!f)
			{
				fieldBuffer.Append(b);
			}
		}

		public void WriteText(string b)
		{
			bool f = delimitersChecked;
			if (!f)
			{
				CheckDelimiters();
			}

			int j = 0;
			while (j < b.Length)
			{
				Process(b[j]);
				j++;
			}
		}

		public void WriteChars(char[] b)
		{
			bool f = delimitersChecked;
			if (!f)
			{
				CheckDelimiters();
			}
			WriteChars(b, 0, b.Length);
		}

		public void WriteChars(char[] b, int f, int j)
		{
			bool o = delimitersChecked;
			if (!o)
			{
				CheckDelimiters();
			}
			int m = 0;
			while (m < j)
			{
				Process(b[f + m]);
				m++;
			}
		}

		public void StartDocument() // immediately after opening
		{
			state = 0;
			recordWritten = false;
			ClearField();
		}

		/// <summary>
		/// A document that stops mid-record is closed by feeding the row delimiter or a line feed.
		/// Input that ends inside quotes, such as a,"bc, stays in the quoted state and raises the
		/// error, and the reset happens only when no error is thrown.
		/// </summary>
		public void EndDocument() // throws Exception // called after closing
		{
			bool b = state == 0;
			if (!b)
			{
				b = StringUtil.IsNullOrEmpty(this.rowDelimiter);
				if (!b)
				{
					WriteText(this.rowDelimiter);
				}
				Process('\n');
			}
			b = !(state == 5); // STATE_MID_QUALIFIER
			if (!b)
			{
				throw new Exception("The format for the csv file is not correct.");
			}
			StartDocument();
		}

		/// <summary>
		/// Both delimiters are matched from their first character, so neither may begin with the
		/// other; for example, field delimiter || with row delimiter | is rejected. No check is
		/// made when rows end on the default line breaks.
		/// </summary>
		private void CheckDelimiters()
		{
			bool b = FieldDelimiter == null || this.rowDelimiter == null;
			if (!b)
			{
				b = !FieldDelimiter.StartsWith(this.rowDelimiter);
				if (!b)
				{
					throw new SinkException("CSVParser", "Row delimiter '" + this.rowDelimiter + "' cannot be a prefix of field delimiter '" + FieldDelimiter + "'");
				}
				else
				{
					b = !this.rowDelimiter.StartsWith(FieldDelimiter);
					if (!b)
					{
						throw new SinkException("CSVParser", "Field delimiter '" + FieldDelimiter + "' cannot be a prefix of row delimiter '" + this.rowDelimiter + "'");
					}
				}
			}
			delimitersChecked = true;
		}

		private void SetState(int b)
		{
			state = b;
		}

		private void ClearField()
		{
			fieldBuffer.SetLength(0);
			trimmedLength = 0;
			fieldDelimIndex = 0;
			rowDelimIndex = 0;
			qualified = false;
		}

		/// <summary>
		/// Quoted fields are emitted untrimmed; unquoted ones are trimmed only when keepWhitespace,
		/// passed as f, is false.
		/// </summary>
		private void EmitField(bool b, bool f)
		{
			bool j = !b;
			if (!j)
			{
				EmitField(false);
			}
			else
			{
				EmitField(!f);
			}
		}

		/// <summary>
		/// When b is true the text is cut to trimmedLength, so ab followed by two spaces becomes ab
		/// and an all-space field becomes empty. The field state is cleared even without a sink.
		/// </summary>
		private void EmitField(bool b)
		{
			bool m = sink == null;
			if (!m)
			{
				String f = "";
				m = !b;
				if (!m)
				{
					int j = Math.Min(trimmedLength, fieldBuffer.GetLength());
					m = j <= 0;
					if (!m)
					{
						f = StringUtil2.Substring(fieldBuffer, 0, j);
					}
				}
				else
				{
					f = fieldBuffer.ToString();
				}
				sink.AddField(f);
			}
			ClearField();
		}
		private void EndRow(char b)
		{
			recordWritten = true;
			bool f = sink == null;
			if (!f)
			{
				sink.EndRow();
			}
			previousChar = b;
			SetState(0);
		}

		/// <summary>
		/// States: 0 start of record, 1 start of field, 2 unquoted text, 3 after a closing quote, 4
		/// matching the field delimiter, 5 inside quotes, 6 quote seen inside quotes, 7 comment
		/// line, 8 after the escape character, 9 matching the row delimiter. Several branches
		/// switch state and call Process again, so the same character is handled by the new state.
		/// </summary>
		private void Process(char b)
		{
			int m = state;
			bool o;
			switch (m)
			{
				case 0:
					// A line feed right after a carriage return is swallowed, but a second
					// carriage return or a second line feed ends a record with no fields. A #
					// starts a comment only before the first record has ended.
					o = previousChar != '\r' || !(b == '\n');
					if (!o)
					{
					}
					else
					{
						o = previousChar != '\r' || !(b == '\r');
						if (!o)
						{
							EndRow(b);
						}
						else
						{
							o = previousChar != '\n' || !(b == '\n');
							if (!o)
							{
								EndRow(b);
							}
							else
							{
								o = !ignoreComments || recordWritten || !(b == '#');
								if (!o)
								{
									SetState(7);
								}
								else
								{
									SetState(1);
									Process(b);
								}
							}
						}
					}
					break;
				case 1:
					o = replayingField || !(b == FieldDelimiter[0]);
					if (!o)
					{
						SetState(4);
						fieldDelimIndex = 1;
					}
					else
					{
						o = this.replayingRow || !IsRowDelimiterStart(b);
						if (!o)
						{
							SetState(9);
							Process(b);
						}
						else
						{
							o = !keepWhitespace || !IsWhitespace(b);
							if (!o)
							{
								qualified = false;
								SetState(2);
								Process(b);
							}
							else
							{
								// With trimming on, leading whitespace is skipped, so a quote
								// opens a quoted field only as the first non-space character.
								o = !IsWhitespace(b);
								if (!o)
								{
									break;
								}
								o = !HasQuoteChar() || !(b == this.quoteChar);
								if (!o)
								{
									qualified = true;
									SetState(5);
								}
								else
								{
									SetState(2);
									Process(b);
								}
							}
						}
					}
					break;
				case 2:
					o = replayingField || !(b == FieldDelimiter[0]);
					if (!o)
					{
						SetState(4);
						fieldDelimIndex = 1;
					}
					else
					{
						o = this.replayingRow || !IsRowDelimiterStart(b);
						if (!o)
						{
							SetState(9);
							Process(b);
						}
						else
						{
							AppendChar(b);
							o = IsWhitespace(b);
							if (!o)
							{
								trimmedLength = fieldBuffer.GetLength();
							}
						}
					}
					break;
				case 5:
					o = !HasEscapeChar();
					if (!o)
					{
						o = !(b == this.escapeChar);
						if (!o)
						{
							SetState(8);
						}
						else
						{
							o = !(b == this.quoteChar);
							if (!o)
							{
								qualified = true;
								SetState(3);
							}
							else
							{
								AppendChar(b);
							}
						}
					}
					else
					{
						o = !(b == this.quoteChar);
						if (!o)
						{
							SetState(6);
						}
						else
						{
							AppendChar(b);
						}
					}
					break;
				// Two quotes in a row add one literal quote; any other character closes the field
				// and is reprocessed in state 3.
				case 6:
					o = !(b == this.quoteChar);
					if (!o)
					{
						AppendChar(b);
						SetState(5);
					}
					else
					{
						qualified = true;
						SetState(3);
						Process(b);
					}
					break;
				case 8:
					o = b == this.quoteChar;
					if (!o)
					{
						AppendChar(this.escapeChar);
					}
					AppendChar(b);
					SetState(5);
					break;
				// After the closing quote, characters other than a delimiter are dropped, so
				// "ab"x,y gives the fields ab and y.
				case 3:
					o = !(b == FieldDelimiter[0]);
					if (!o)
					{
						SetState(4);
						fieldDelimIndex = 1;
					}
					else
					{
						o = !IsRowDelimiterStart(b);
						if (!o)
						{
							SetState(9);
							Process(b);
						}
					}
					break;
				case 4:
					// A field is emitted only when the character after a complete delimiter
					// arrives, and that character then starts the next field. On a mismatch the
					// matched prefix is replayed as text: with delimiter ::, the input a:b yields
					// the single field a:b.
					o = fieldDelimIndex < FieldDelimiter.Length;
					if (!o)
					{
						EmitField(qualified, keepWhitespace);
						SetState(1);
						Process(b);
						replayingField = false;
					}
					else
					{
						o = b == FieldDelimiter[fieldDelimIndex];
						if (!o)
						{
							int f = fieldDelimIndex;
							fieldDelimIndex = 0;
							replayingField = true;
							SetState(2);
							int j = 0;
							while (j < f)
							{
								Process(FieldDelimiter[j]);
								replayingField = false;
								j++;
							}
							Process(b);
						}
						else
						{
							fieldDelimIndex++;
						}
					}
					break;
				case 7:
					inComment = true;
					o = !IsRowDelimiterStart(b);
					if (!o)
					{
						SetState(9);
						Process(b);
					}
					break;
				case 9:
					previousChar = b;
					// A single-character or default row delimiter ends the record at once.
					o = !StringUtil.IsNullOrEmpty(this.rowDelimiter) && !(this.rowDelimiter.Length == 1);
					if (!o)
					{
						WriteRecord(b);
					}
					else
					{
						o = rowDelimIndex <= this.rowDelimiter.Length;
						if (!o)
						{
							WriteRecord(b);
							previousChar = '\0';
							Process(b);
						}
						o = !(this.rowDelimiter[rowDelimIndex] == b);
						if (!o)
						{
							rowDelimIndex++;
							o = !(rowDelimIndex == this.rowDelimiter.Length);
							if (!o)
							{
								WriteRecord(b);
								previousChar = '\0';
							}
						}
						else if (inComment)
						{
							rowDelimIndex = 0;
							SetState(7);
							Process(b);
						}
						else
						{
							// On a mismatch the matched part of the row delimiter becomes field
							// text.
							int f = rowDelimIndex;
							rowDelimIndex = 0;
							this.replayingRow = true;
							replayingField = true;
							inComment = false;
							SetState(2);
							int j = 0;
							while (j < f)
							{
								Process(this.rowDelimiter[j]);
								this.replayingRow = false;
								replayingField = false;
								j++;
							}
							Process(b);
						}
					}
					break;
			}
		}

		private void WriteRecord(char b)
		{
			bool f = inComment;
			if (!f)
			{
				EmitField(qualified, keepWhitespace);
				EndRow(b);
			}
			else
			{
				ClearField();
			}
			SetState(0);
			inComment = false;
			replayingField = false;
		}

		private bool HasQuoteChar()
		{
			bool b = !(this.quoteChar == '\0');
			return b;
		}
		private bool IsRowDelimiterStart(char b)
		{
			bool f;
			bool j = this.rowDelimiter == null;
			if (!j)
			{
				f = b == this.rowDelimiter[0];
			}
			else
			{
				f = b == '\r' || b == '\n';
			}
			return f;
		}

		private bool IsWhitespace(char b)
		{
			bool f = Char.IsWhiteSpace(b);
			return f;
		}

        public void WriteCharsLegacy(char[] b, int f, int j)
        {
            WriteChars(b, f, j);
        }

	}

}
