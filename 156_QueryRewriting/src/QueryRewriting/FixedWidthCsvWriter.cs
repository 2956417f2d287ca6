/*
 * Cuts each line of characters into fields by the widths array, submitting each field to the
 * ICommandSink and calling its Reset at each line end. All input goes through Process; a field is
 * submitted once the char after its width arrives or the line ends, trimmed as QuoteMode selects.
 * rowEnded keeps a CR LF pair or a blank line from ending a second row.
 */
using System;

namespace QueryRewriting
{
	internal class FixedWidthCsvWriter : ICharSink
	{
		private readonly ICommandSink sink;
		private readonly int[] widths;
		private int columnIndex;
		private readonly TextBuilder buffer;
		private bool rowEnded;
		private readonly CsvFormat.QuoteMode trimming;

		public void WriteChars(char[] value)
		{
			this.WriteCharRange(value, 0, value.Length);
		}

		public void WriteCharRange(char[] buffer, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				this.Process(buffer[i]);
			}
		}

		public void FlushChars()
		{
			buffer.k(0);
			columnIndex = 0;
			rowEnded = false;
		}

		public void CloseChars()
		{
			if (buffer.D() > 0)
			{
				this.EmitField();
			}
			if (!rowEnded)
			{
				EndRow();
			}
		}

		private void EmitField()
		{
			var text = buffer.ToString();
			if (trimming == CsvFormat.QuoteMode.Both)
			{
				text = text.Trim();
			}
			else if (trimming == CsvFormat.QuoteMode.Left)
			{
				text = StringUtil2.gg(text, ' ');
			}
			else if (trimming == CsvFormat.QuoteMode.Right)
			{
				text = StringUtil2.gk(text, ' ');
			}
			sink.Submit(text);
			buffer.k(0);
			columnIndex++;
		}

		private void EmitNull()
		{
			sink.Submit(null);
			columnIndex++;
		}

		private void EndRow()
		{
			sink.Reset();
			columnIndex = 0;
			rowEnded = true;
		}

		private void Process(char ch)
		{
			if (ch != '\n' && ch != '\r')
			{
				if (columnIndex < widths.Length)
				{
					rowEnded = false;
					// A zero-width column submits null as soon as a char arrives, and that char
					// goes to the next column.
					if (widths[columnIndex] == 0)
					{
						EmitNull();
						if (columnIndex < widths.Length)
						{
							buffer.Md(ch);
						}
					}
					else if (buffer.D() < widths[columnIndex])
					{
						buffer.Md(ch);
					}
					else
					{
						// With widths {3,2}, "abcde" submits abc when d arrives and keeps de until
						// the line end; chars past the last column are ignored.
						this.EmitField();
						if (columnIndex < widths.Length)
						{
							buffer.Md(ch);
						}
					}
				}
			}
			else
			{
				// Columns not reached on a short line are not submitted before Reset.
				if (!rowEnded)
				{
					if (columnIndex < widths.Length)
					{
						this.EmitField();
					}
					EndRow();
				}
			}
		}
	}
}
