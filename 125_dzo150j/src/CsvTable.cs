/*
 * Parses delimited text into rows of cells at construction and serves them through GetRows.
 * GetRows keeps the header rows first, then filters, sorts, projects and pages the data rows, in
 * that order. Column names come from the first row when hasHeader is set and are generated
 * otherwise. One Gaq cache of parsed values is shared by the filtering and sorting of a single
 * GetRows call.
 */
namespace dzo150j
{
	internal class CsvTable
	{
		private string source;

		private Gau columnNames;

		private Gau rows;

		private string delimiter = ",";

		private string rowDelimiter = DefaultRowDelimiter;

		private Gau filters = new Gau();

		private Gau columns = new Gau();

		private Gau sortOrders = new Gau();

		private bool hasHeader = true;

		public static string DefaultRowDelimiter = System.Environment.NewLine;

		public CsvTable(string text, string delimiter, string rowDelimiter, bool hasHeader)
		{
			this.delimiter = delimiter;
			this.rowDelimiter = rowDelimiter;
			this.source = text;
			this.hasHeader = hasHeader;
			// The char splitter runs only when both delimiters are one character; the default row
			// delimiter, Environment.NewLine, is two characters on Windows and so takes the string
			// path.
			bool e = this.delimiter.Length != 1 || this.rowDelimiter.Length != 1;
			if (!e)
			{
				this.rows = Split(text, this.delimiter[0], this.rowDelimiter[0]);
			}
			else
			{
				this.rows = Split(text, this.delimiter, this.rowDelimiter);
			}
			columnNames = BuildColumnNames(this.rows);
		}

		public void SetColumns(Gau value)
		{
			this.columns = value;
		}

		public bool HasRows()
		{
			bool a = this.rows.B() > 0;
			return a;
		}

		public bool HasHeader()
		{
			bool a = hasHeader;
			return a;
		}

		public int GetHeaderRowCount()
		{
			int a = hasHeader ? 1 : 0;
			return a;
		}

		/// <summary>
		/// Without a projection the whole name list is returned; otherwise names follow projection
		/// order, so columns 2 and 0 yield the third and then the first name.
		/// </summary>
		public Gau GetColumnNames()
		{
			Gau a = new Gau();
			if (this.columns.B() <= 0)
			{
				return columnNames;
			}
			for (int b = 0; b < this.columns.B(); b++)
			{
				a.Add(columnNames.m(CsvUtil.ToInt(this.columns.m(b))));
			}
			return a;
		}

		public Gau GetRows(int offset, int limit)
		{
			if (!HasRows())
			{
				return null;
			}
			Gau c = new Gau();
			Gaq cache = new Gaq();
			if (filters.B() > 0)
			{
				// Header rows are copied unfiltered so they stay at the front; each data row is
				// kept only if every filter passes, stopping at the first that fails.
				if (HasHeader())
				{
					for (int e = 0; e < this.GetHeaderRowCount(); e++)
					{
						c.Add(this.rows.m(e));
					}
				}
				for (int e = this.GetHeaderRowCount(); e < this.rows.B(); e++)
				{
					Gau row = (Gau)this.rows.m(e);
					bool g = true;
					for (int i = 0; i < filters.B(); i++)
					{
						CsvFilter filter = (CsvFilter)filters.m(i);
						g = filter.Matches((string)row.m(filter.GetColumn()), cache);
						if (!g)
						{
							break;
						}
					}
					if (g)
					{
						c.Add((object)row);
					}
				}
			}
			else
			{
				c.X(this.rows);
			}
			// Bubble sort over the data rows: each pass walks upward from the last row, comparing
			// neighbours by the sort orders in turn, and the first order that finds a difference
			// decides the swap; ascending with 5 below 9 swaps them so 5 moves up.
			if (c.B() > this.GetHeaderRowCount() + 1 && sortOrders.B() > 0)
			{
				int o = c.B();
				for (int i = this.GetHeaderRowCount(); i <= o - 1 - this.GetHeaderRowCount(); i++)
				{
					for (int p = o - 1; p > i; p--)
					{
						for (int q = 0; q < sortOrders.B(); q++)
						{
							CsvSortOrder order = (CsvSortOrder)sortOrders.m(q);
							string v = (string)((Gau)c.m(p)).m(order.GetColumn());
							string x = (string)((Gau)c.m(p - 1)).m(order.GetColumn());
							int z = CsvUtil.Compare(v, x, cache);
							if (z != 0)
							{
								if ((order.IsAscending() && z < 0) || (!order.IsAscending() && z > 0))
								{
									Gau aa = (Gau)c.m(p);
									c.j(c.m(p - 1), p);
									c.j((object)aa, p - 1);
								}
								break;
							}
						}
					}
				}
			}
			// Projection replaces every row, header included, with the cells at the listed
			// indexes; it runs after sorting, which reads the original column positions.
			if (c.B() > this.GetHeaderRowCount() && this.columns.B() > 0)
			{
				for (int e = 0; e < c.B(); e++)
				{
					Gau ab = new Gau();
					for (int i = 0; i < this.columns.B(); i++)
					{
						ab.Add(((Gau)c.m(e)).m(CsvUtil.ToInt(this.columns.m(i))));
					}
					c.j((object)ab, e);
				}
			}
			// Offset counts data rows only: a negative offset, or one at or past the number of
			// data rows, returns null, otherwise the first offset data rows after the header are
			// dropped.
			if (offset != 0)
			{
				if (offset < 0 || offset >= c.B() - this.GetHeaderRowCount())
				{
					return null;
				}
				for (int i = this.GetHeaderRowCount(); i < this.GetHeaderRowCount() + offset; i++)
				{
					c.B(this.GetHeaderRowCount());
				}
			}
			// A limit of -1 means no limit, a lower value returns null, and otherwise rows are
			// dropped from the end until limit data rows remain.
			if (limit > -1 && limit < c.B() - this.GetHeaderRowCount())
			{
				while (limit < c.B() - this.GetHeaderRowCount())
				{
					c.B(c.B() - 1);
				}
			}
			else if (limit < -1)
			{
				return null;
			}
			return c;
		}

		/// <summary>
		/// Uses the lowercased header cells, or c1, c2 and so on when there is no header or a cell
		/// is empty, over the first row's columns; repeats get a counter suffix, so id, ID, id
		/// become id, id1, id2.
		/// </summary>
		private Gau BuildColumnNames(Gau table)
		{
			if (table.B() <= 0)
			{
				return new Gau();
			}
			Gau b = new Gau();
			Gaq c = new Gaq();
			for (int d = 0; d < ((Gau)table.m(0)).B(); d++)
			{
				string e;
				if (HasHeader())
				{
					string f = (string)((Gau)table.m(this.GetHeaderRowCount() - 1)).m(d);
					e = CsvUtil.IsNullOrEmpty(f) ? string.Concat((object)"c", (object)(d + 1)) : f;
					e = e.ToLower();
				}
				else
				{
					e = string.Concat((object)"c", (object)(d + 1));
				}
				if (c.ContainsKey((object)e))
				{
					b.Add((object)string.Concat((object)e, c.A(e)));
					c.E(e, (object)(CsvUtil.ToInt(c.A(e)) + 1));
				}
				else
				{
					b.Add((object)e);
					c.E(e, (object)1);
				}
			}
			return b;
		}

		/// <summary>
		/// Each character joins the buffer before the checks, which test the buffer's end, so a
		/// multi-character delimiter is recognised once its last character arrives and is then cut
		/// from the field; a row delimiter is appended if missing so the last row is flushed.
		/// </summary>
		private static Gau Split(string text, string delimiter, string rowDelimiter)
		{
			Gau d = new Gau();
			if (CsvUtil.IsNullOrEmpty(text))
			{
				return d;
			}
			Gau e = new Gau();
			GjX f = new GjX();
			bool g = false;
			int i = -1;
			int n = "\"".Length;
			int o = rowDelimiter.Length;
			int p = delimiter.Length;
			if (!text.EndsWith(rowDelimiter))
			{
				text += rowDelimiter;
			}
			for (int q = 0; q < text.Length; q++)
			{
				f.dH(text[q]);
				if (f.l() >= n && "\"".Equals(Gja.B(f, f.l() - n, f.l())))
				{
					// Inside quotes a doubled quote leaves one quote in the field and skips the
					// second; any other quote toggles the quoted state and is removed.
					if (g && text.Length >= q + 1 + n && "\"".Equals(Gja.D(text, q + 1, q + 1 + n)))
					{
						q += n;
					}
					else
					{
						f.U(f.l() - n, f.l());
						g = !g;
					}
				}
				else if (!g && f.l() >= p && delimiter.Equals(Gja.B(f, f.l() - p, f.l())))
				{
					f.U(f.l() - p, f.l());
					e.Add((object)f.ToString());
					f.A(0);
				}
				else if (!g && f.l() >= o && rowDelimiter.Equals(Gja.B(f, f.l() - o, f.l())))
				{
					f.U(f.l() - o, f.l());
					e.Add((object)f.ToString());
					d.Add((object)e);
					i = System.Math.Max(i, e.B());
					e = new Gau(i);
					f.A(0);
				}
			}
			// Rows are padded with null so all have as many cells as the widest row.
			for (int u = 0; u < d.B(); u++)
			{
				Gau v = (Gau)d.m(u);
				while (v.B() < i)
				{
					v.Add((object)null);
				}
			}
			return d;
		}

		/// <summary>
		/// Same parsing for single-character delimiters, comparing each character directly: a,"b,c"
		/// yields the cells a and b,c, and "x""y" yields x"y.
		/// </summary>
		private static Gau Split(string text, char delimiter, char rowDelimiter)
		{
			Gau d = new Gau();
			if (CsvUtil.IsNullOrEmpty(text))
			{
				return d;
			}
			Gau e = new Gau();
			GjX f = new GjX();
			bool g = false;
			int i = -1;
			if (!text.EndsWith(string.Concat((object)rowDelimiter)))
			{
				text = string.Concat((object)text, (object)rowDelimiter);
			}
			for (int n = 0; n < text.Length; n++)
			{
				char o = text[n];
				if (o == '"')
				{
					if (g && text.Length >= n + 2 && '"' == text[n + 1])
					{
						n++;
						f.dH(o);
					}
					else
					{
						g = !g;
					}
				}
				else if (!g && o == delimiter)
				{
					e.Add((object)f.ToString());
					f.A(0);
				}
				else if (!g && o == rowDelimiter)
				{
					e.Add((object)f.ToString());
					d.Add((object)e);
					i = System.Math.Max(i, e.B());
					e = new Gau(i);
					f.A(0);
				}
				else
				{
					f.dH(o);
				}
			}
			for (int p = 0; p < d.B(); p++)
			{
				Gau q = (Gau)d.m(p);
				while (q.B() < i)
				{
					q.Add((object)null);
				}
			}
			return d;
		}
	}
}
