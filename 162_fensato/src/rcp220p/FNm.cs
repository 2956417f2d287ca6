namespace rcp220p 
{
	/// <summary>
	/// Base for result sets that expand each fetched row into zero or more output rows. Pages are
	/// fetched lazily, and only the current page is kept in memory.
	/// </summary>
	internal abstract class FNm
	{
		// Tuple strategy to use in normalizing tuple values.
		private readonly bT tupleStrategy = bT.w;

		// Column mapping for the result set.
		protected internal readonly ColumnMapping g;

		// The values of the result set for this query.
		private Wjh<object[]> rows = new Wjh<object[]>();

		// Current row index.
		private int rowIndex = -1;

		// Column metadata for the result set.
		private WaS[] columns;

		// The source of the column metadata.
		private readonly FRX columnSource;

		// The query that fetches the rows.
		private readonly string query;

		// The connection through which this result set is to be fetched.
		private readonly FhL connection;

		// The current set of results.
		private Fgy page;

		protected internal FNm(FhL owner, ColumnMapping mapping, string statement, FRX metadata) 
		{
			connection   = owner;
			g            = mapping;

			columnSource = metadata;
			query        = statement;
		}

		public bool Ma()
		{
			bool result = false;

			return result;
		}

		/// <summary>
		/// The position moves within the buffered page first. Otherwise pages are fetched until one
		/// yields rows, so pages that expand to nothing are skipped.
		/// </summary>
		public bool MR()
		{
			if (rows.qB() > 0 && this.rowIndex + 1 < rows.qB())
			{
				this.rowIndex++;
				return true;
			}

            {
				while (FetchNextPage())
				{
					// After a new page is loaded the index is -1, so the increment moves to its
					// first row.
					if (rows.qB() > 0)
					{
						this.rowIndex++;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The first call runs the query. Later calls send the paging state, and only when the page
		/// says more exists. Before a new page is added, the buffer is cleared and the index reset.
		/// </summary>
		private bool FetchNextPage()
		{
			if (page == null)
			{
				page = connection.y(query, null);
				AddRows(page, rows);
				// The return value follows the server's count for the page and its paging state,
				// not the number of expanded rows; the caller checks the buffer again.
				return page.x() > 0 || page.si();
			}

			if (page.si())
			{
				page = connection.y(query, page.ss(), null);
				rows.Clear();
                this.rowIndex = -1;
                AddRows(page, rows);
            }
            else return false;
			return page.x() > 0 || page.si();
		}

		private void AddRows(Fgy source, Wjh<object[]> target)
		{
			while (source.u())
			{
				gB(target, source.z());
			}
		}

		/// <summary>
		/// Adds the output rows for one source row to the buffer.
		/// </summary>
		protected internal abstract void gB(Wjh<object[]> p0, object[] p1);

		public bool MM(int row)
		{
			bool result = false;
			return result;
		}

		public void MC()
		{
			this.rowIndex = -1;
			rows.Clear();
		}

		public WaS[] MF()
		{
			if (columns == null)
			{
				columns = columnSource.hn(null);
			}

			WaS[] result = columns;
			return result;
		}

		public object MX(int column)
		{
 			int type = columns[column].u();
			object result = lO(column, type);

			return result;
		}

		public object lO(int column, int type)
		{
 			// Reads from the buffered page at the current index, so this is only valid after a
 			// move returned true.
 			object value = rows.gt(this.rowIndex)[column];
 			if (FRU.A(value))
 			{
 				object text = FRU.c(value, false, connection.L().M);
 				return text;
			}

			object converted = FRN.Q(tupleStrategy, value, this.g.G(column), type);
			return converted;
		}

		public int MO()
		{
			int result = columns != null ? columns.Length : 0;
			return result;
		}

		public int MU()
		{
			int result = -1;
			return result;
		}

		public void ME(by value)
		{
		}
	}
}
