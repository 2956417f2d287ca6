/*
 * Holds one cached table for CachingProvider: its name, its column descriptions and its rows as
 * parameter records. Column descriptions may start out null and grow as inserts bring new names.
 * When none exist, they are derived from the first row.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableCacheEntry
	{
		private string tableName;
		private DescriptorCollection columns;
		private ResultList<IRequestParameters> values;

		/// <summary>
		/// A null column list leaves the descriptions null until AddColumns or the row fallback in
		/// GetColumns supplies them.
		/// </summary>
		public TableCacheEntry(string tableName, ResultList<ColumnInfo> columns, ResultList<IRequestParameters> values)
		{
			this.tableName = tableName;
			if (columns != null)
			{
				this.columns = new DescriptorCollection(columns.f());
			}
			else
			{
				this.columns = null;
			}
			this.values = values;
		}

		/// <summary>
		/// Creates the collection on first use. Only names failing the columns.C check are added,
		/// and columns.h runs only when at least one was added.
		/// </summary>
		public void AddColumns(ResultList<string> newColumns)
		{
			if (newColumns != null)
			{
				if (columns == null)
				{
					columns = new DescriptorCollection();
				}
				bool added = false;
				Cursor<string> c = newColumns.B();
				try
				{
					while (c.MoveNext())
					{
						string col = c.Current;
						if (! columns.C(col))
						{
							columns.E(new ColumnInfo(col, col));
							added = true;
						}
					}
				}
				finally
				{
					if (c != null)
					{
						((IDisposable)c).Dispose();
					}
				}
				if (added)
				{
					columns.h();
				}
			}
		}

		public string GetName()
		{
			return tableName;
		}

		/// <summary>
		/// Explicit descriptions win. Otherwise each name in the first row becomes a column with
		/// the same name and label; for example, a first row holding Id and Name gives two columns.
		/// With no rows, the result is an empty array.
		/// </summary>
		public ColumnInfo[] GetColumns()
		{
			ResultList<ColumnInfo> bmTableColumns = new ResultList<ColumnInfo>();
			if (columns != null)
			{
				return columns.GetAllDescriptors();
			}
			else if (values.h() > 0)
			{
				string[] @params = values.Ru(0).GetNames();
				foreach (string param in @params)
				{
					ColumnInfo info = new ColumnInfo(param, param);
					bmTableColumns.Add(info);
				}
			}

			return bmTableColumns.M(typeof(ColumnInfo));
		}

		/// <summary>
		/// Returns a new list holding the same row records, so callers can filter it without
		/// changing the stored rows.
		/// </summary>
		public ResultList<IRequestParameters> GetRows()
		{
			ResultList<IRequestParameters> bmsgValues = new ResultList<IRequestParameters>();
			Cursor<IRequestParameters> c = values.B();
			try
			{
				while (c.MoveNext())
				{
					IRequestParameters v = c.Current;
					bmsgValues.Add(v);
				}
			}
			finally
			{
				if (c != null)
				{
					((IDisposable)c).Dispose();
				}
			}
			return bmsgValues;
		}

		/// <summary>
		/// No lock is taken here; CachingProvider calls this while holding its syncRoot lock.
		/// </summary>
		public void AddRow(IRequestParameters value)
		{
			values.Add(value);
		}
	}
}
