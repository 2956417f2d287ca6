/*
 * Cuts each line of input into fields of the lengths in widths and sends them to an ICsvSink,
 * ending a sink row at each line break. Characters beyond the last width are dropped, and a width
 * of 0 yields a null field that consumes no character. Repeated line breaks, including a carriage
 * return followed by a line feed, end only one row. EndDocument flushes a final line that has no
 * break.
 */
using System;

namespace QueryEngine
{
	internal class FixedWidthParser : IJsonEventSink
	{
		private readonly ICsvSink sink;
		private readonly int[] widths;
		private int fieldIndex;
		private readonly TextBuilder buffer;
		private bool rowEnded = false;
		private bool trim = false;

		public void WriteChars(char[] b)
		{
			WriteChars(b, 0, b.Length);
		}

		public void WriteChars(char[] b, int d, int e)
		{
			int f = d;
			while (f < d + e)
			{
				Process(b[f]);
				f++;
			}
		}

		public void StartDocument()
		{
			buffer.SetLength(0);
			fieldIndex = 0;
			rowEnded = false;
		}

		public void EndDocument() //throws Exception
		{
			bool b = buffer.GetLength() <= 0;
			if (!b)
			{
				EmitField();
			}
			b = rowEnded;
			if (!b)
			{
				EndRow();
			}
		}

		private void EmitField()
		{
			string b = buffer.ToString();
			bool d = !trim;
			if (!d)
			{
				b = b.Trim();
			}
			sink.AddField(b);
			buffer.SetLength(0);
			fieldIndex++;
		}

		private void EmitNull()
		{
			sink.AddField(null);
			fieldIndex++;
		}

		private void EndRow()
		{
			sink.EndRow();
			fieldIndex = 0;
			rowEnded = true;
		}

		/// <summary>
		/// With widths {2,3}, abcdefg gives ab and cde and drops fg, while the short line abc gives
		/// ab and c and no more fields for that row. A field is emitted when the character after
		/// its last one arrives, or at the line break.
		/// </summary>
		private void Process(char b)
		{
			bool d = b != '\n' && !(b == '\r');
			if (!d)
			{
				d = rowEnded;
				if (!d)
				{
					d = fieldIndex >= widths.Length;
					if (!d)
					{
						EmitField();
					}
					EndRow();
				}
			}
			else
			{
				d = fieldIndex >= widths.Length;
				if (!d)
				{
					rowEnded = false;
					d = !(widths[fieldIndex] == 0);
					if (!d)
					{
						EmitNull();
						d = fieldIndex >= widths.Length;
						if (!d)
						{
							buffer.Append(b);
						}
					}
					else
					{
						d = buffer.GetLength() >= widths[fieldIndex];
						if (!d)
						{
							buffer.Append(b);
						}
						else
						{
							EmitField();
							d = fieldIndex >= widths.Length;
							if (!d)
							{
								buffer.Append(b);
							}
						}
					}
				}
			}
		}
	}
}
