/*
 * Turns fields received through Submit into rows on a RequestContext: the first record supplies
 * column names or, when names are generated, is itself written as data, and later records are
 * written under those columns at each Reset. Lowercasing, a name lookup, a prefix and a running
 * row number can shape the columns.
 */
namespace QueryRewriting
{
	internal class HeaderAwareCsvWriter : ICommandSink
	{
		private string columnPrefix;
		protected internal RequestContext writer;
		protected internal FPS columnValues;
		protected internal RowValues rowBuffer;
		private bool includeRowNumber;
		private bool generateColumnNames;
		private int rowCount;
		private ITextLookup nameLookup;
		protected internal bool LowerCaseNames;
		public LogException LastError;

		public virtual void Submit(string value)
		{
			rowBuffer.Add(value);
		}

		public virtual void Reset()
		{
			ResultRow row;
			// The first call builds columns and returns true, so the header record is not written,
			// unless names are generated; later calls return false and write the row.
			if (!PrepareColumns())
			{
				if (includeRowNumber)
				{
					// Numbering starts at 1 and fills the "rows@next" column set up by
					// PrepareColumns.
					rowBuffer.Add((++rowCount).ToString());
				}
				try
				{
					row = writer.ef();
					row.BC(true);
					row.Bi(columnValues);
					row.Bv(rowBuffer);
					CommitTo(writer);
				}
				catch (LogException e)
				{
					// The record is dropped and the error kept; other exception types propagate
					// and skip the rowBuffer reset.
					this.LastError = e;
				}
			}
			rowBuffer = new RowValues();
		}

		public virtual void CommitTo(RequestContext context)
		{
			writer.ew();
		}

		protected internal bool PrepareColumns()
		{
			if (columnValues == null)
			{
				columnValues = new FPS();
				var index = 0;
				foreach (var item in rowBuffer)
				{
					var name = item.ToString();
					if (this.LowerCaseNames)
					{
						name = name.ToLower();
					}
					if (nameLookup != null)
					{
						name = nameLookup.Lookup(name);
					}
					// Generated names replace the lowercased and looked-up name, so only the
					// prefix still applies: prefix "t_" gives t_Col0.
					if (generateColumnNames)
					{
						name = "Col" + index;
					}
					if (columnPrefix != null)
					{
						name = columnPrefix + name;
					}

					columnValues.b(name, index++);
				}

				if (includeRowNumber)
				{
					columnValues.b("rows@next", index);
				}
				return !generateColumnNames;
			}
			return false;
		}
	}
}
