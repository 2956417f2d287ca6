/*
 * Writes LVj rows as delimited text. Each header or value line is built in a StringBuilder and
 * flushed at once into an FtV encoder, which is given this object and returns encoded bytes
 * through hM to the output. Encoding, header, leading line break, quoting and delimiter come from
 * the property set at construction, and lines end in CRLF; eeh flushes what is left and then calls
 * the encoder's C.
 */
using rvp220Y;
using System.Text;
namespace rvp220Y
{
	internal class LVV : LVS, FCz
	{
		private VRI output;

		private char[] delimiter;

		private char[] newLine;

		private bool writeHeader;

		private bool startWithNewLine;

		private FtV encoder;

		private int columnIndex;

		private int columnCount;

		private char quoteChar;

		private char quoteEscapeChar;

		private StringBuilder buffer;

		public LVV(VRI c, VFP d) : base()
		{
			this.buffer = new StringBuilder();
			this.encoder = new FtV(4096, FCt.X(FtU.PA(d.QD("Encoding"), "UTF-8")), this);
			this.writeHeader = FtU.Pl(d.QD("HDR"), false);
			this.startWithNewLine = FtU.Pl(d.QD("StartWithNewLine"), false);
			// Quoting is off only when QuoteCharacter FtU.Pg-matches "NONE", which sets both
			// characters to '\0'; otherwise each is the first character of its setting, '"' by
			// default.
			bool flag = FtU.Ew(d.QD("QuoteCharacter")) || !FtU.Pg(d.QD("QuoteCharacter"), "NONE");
			if (flag)
			{
				this.quoteChar = FtU.PA(d.QD("QuoteCharacter"), "\"")[0];
				this.quoteEscapeChar = FtU.PA(d.QD("QuoteEscapeCharacter"), "\"")[0];
			}
			else
			{
				this.quoteChar = '\0';
				this.quoteEscapeChar = '\0';
			}
			this.output = c;
			this.delimiter = FtU.PA(d.QD("Delimiter"), ",").ToCharArray();
			this.newLine = "\r\n".ToCharArray();
		}

		public void eiM(LVj c)
		{
			// Kind j always writes values from E(); kind L writes E() when m() holds and F()
			// otherwise; kind O writes F() only when m() is false, so its other rows are dropped.
			bool flag = c.o() == LVj.GK.j || (c.m() && c.o() == LVj.GK.L);
			if (flag)
			{
				this.WriteRow(c, false);
			}
			bool flag2 = !c.m() && (c.o() == LVj.GK.L || c.o() == LVj.GK.O);
			if (flag2)
			{
				this.WriteRow(c, true);
			}
		}

		public void eeh()
		{
			try
			{
				this.Flush();
				this.encoder.C();
			}
			catch (System.Exception ex)
			{
				throw new FCL("TextEncoder", "Error encoding data: " + FtU.xE(ex), ex);
			}
		}

		private void ClearBuffer()
		{
			this.buffer.Length = 0;
		}

		private void Flush()
		{
			this.WriteBuffer(this.output, this.buffer);
			this.ClearBuffer();
		}

		private void WriteRow(LVj row, bool useOriginalValues)
		{
			this.columnCount = row.k().fK();
			// The leading line break is written once, before the first row of kind j; a header is
			// written once when HDR was set, and for every header-only row.
			bool flag = this.startWithNewLine && row.o() == LVj.GK.j;
			if (flag)
			{
				this.buffer.Append(this.newLine);
				this.startWithNewLine = false;
			}
			bool flag2 = this.writeHeader || row.q();
			if (flag2)
			{
				this.WriteHeader(row);
				this.writeHeader = false;
			}
			bool flag3 = !row.q();
			if (flag3)
			{
				this.WriteValues(row, useOriginalValues);
			}
		}

		/// <summary>
		/// Skips the first row.y() names and lowers columnCount for each, so AppendSeparator ends
		/// the line after the last written name; names [RowNumber, a, b] with y() of 1 give a,b and
		/// CRLF. Names are never quoted.
		/// </summary>
		private void WriteHeader(LVj row)
		{
			int index = 0;
			VSh<string> iterator = row.k().W();
			try
			{
				while (iterator.MoveNext())
				{
					string current = iterator.Current;
					bool flag = index++ >= row.y();
					if (flag)
					{
						this.AppendHeaderValue(current);
					}
					else
					{
						this.columnCount--;
					}
				}
			}
			finally
			{
				bool flag2 = iterator != null;
				if (flag2)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}
			this.Flush();
		}

		/// <summary>
		/// Skips the first row.y() values as the header does; only the first written value has no
		/// delimiter before it.
		/// </summary>
		private void WriteValues(LVj row, bool useOriginalValues)
		{
			int index = 0;
			bool first = true;
			if (useOriginalValues)
			{
				VSh<string> iterator = row.F().W();
				try
				{
					while (iterator.MoveNext())
					{
						string value = iterator.Current;
						bool flag3 = index < row.y();
						if (!flag3)
						{
							this.AppendValue(value, first);
							first = false;
						}
						index = checked(index + 1);
					}
				}
				finally
				{
					bool flag4 = iterator != null;
					if (flag4)
					{
						((System.IDisposable)iterator).Dispose();
					}
				}
			}
			else
			{
				VSh<string> iterator2 = row.E().W();
				try
				{
					while (iterator2.MoveNext())
					{
						string value2 = iterator2.Current;
						bool flag5 = index < row.y();
						if (!flag5)
						{
							this.AppendValue(value2, first);
							first = false;
						}
						index = checked(index + 1);
					}
				}
				finally
				{
					bool flag6 = iterator2 != null;
					if (flag6)
					{
						((System.IDisposable)iterator2).Dispose();
					}
				}
			}
			this.buffer.Append(this.newLine);
			this.Flush();
		}

		private void AppendValue(string value, bool first)
		{
			bool flag = !first;
			if (flag)
			{
				this.buffer.Append(this.delimiter);
			}
			// A null value becomes an empty, unquoted field. With quoting on, other values are
			// wrapped in the quote character, with each quote character inside preceded by the
			// escape character, so with defaults He said "hi" becomes "He said ""hi""".
			bool flag2 = value != null;
			if (flag2)
			{
				bool flag3 = this.quoteChar != '\0';
				if (flag3)
				{
					this.buffer.Append(this.quoteChar);
				}
				for (int i = 0; i < value.Length; i = checked(i + 1))
				{
					char ch = value[i];
					bool flag4 = ch == this.quoteChar;
					if (flag4)
					{
						this.buffer.Append(this.quoteEscapeChar).Append(ch);
					}
					else
					{
						this.buffer.Append(ch);
					}
				}
				bool flag5 = this.quoteChar != '\0';
				if (flag5)
				{
					this.buffer.Append(this.quoteChar);
				}
			}
		}

		private void AppendHeaderValue(string value)
		{
			this.buffer.Append(value);
			this.AppendSeparator();
		}

		private void AppendSeparator()
		{
			this.columnIndex = checked(this.columnIndex + 1);
			bool flag = this.columnIndex < this.columnCount;
			if (flag)
			{
				this.buffer.Append(this.delimiter);
			}
			else
			{
				this.columnIndex = 0;
				this.buffer.Append(this.newLine);
			}
		}

		private void WriteBuffer(VRI target, StringBuilder data)
		{
			try
			{
				// Empty buffers are not passed to the encoder; FCL passes through and other errors
				// become TextEncoder FCLs.
				bool flag = data.Length > 0;
				if (flag)
				{
					this.encoder.I(data);
				}
			}
			catch (FCL)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new FCL("TextEncoder", "Error encoding data: " + FtU.xE(ex), ex);
			}
		}

		public void hM(byte[] c, int d, int e)
		{
			this.output.YY(c, d, e);
		}
	}
}
