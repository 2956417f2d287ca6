/*
 * Collects each row's fields as an ICsvSink and writes each row to the request context's current
 * row, committing one row at a time; the first row supplies the column headers.
 */
using System;

namespace QueryEngine
{
	internal class TableRowSink : ICsvSink
	{

		private string columnPrefix;
		protected internal RequestContext2 context;
		protected internal HeaderCollection headers;
		protected internal CellBatch cells;
		private bool includeRowNumber, genericNames;
		private int rowNumber;
		private ColumnNameMapper nameMapper;
		protected internal bool lowerCase;
		public SinkException error; // The exception is kept here until the finish.

		public void AddField(string b)
		{
			this.cells.Add(b);
		}

		/// <summary>
		/// A SinkException from the write is kept in error, replacing any earlier one; the cells
		/// are reset after the write or such an exception.
		/// </summary>
		public virtual void EndRow()
		{
			bool e = EnsureHeaders();
			if (!e)
			{
				e = !includeRowNumber;
				if (!e)
				{
					this.cells.Add((++rowNumber).ToString());
				}
				try
				{
					ColumnSpec2 b = context.CurrentRow();
					b.SetActive(true);
					b.SetColumns(headers);
					b.SetValues(this.cells);
					context.Commit();
				}
				catch (SinkException c)
				{
					error = c;
				}
			}
			this.cells = new CellBatch();
		}

		/// <summary>
		/// Names are built in this order: lowercase, mapper, generic Col plus position, then
		/// prefix, so prefix t_ with generic names gives t_Col0; a rows@next column follows. It
		/// returns true only for a header row built from real names, so that row is not written as
		/// data.
		/// </summary>
		protected internal bool EnsureHeaders()
		{
			bool i = !(headers == null);
			if (!i)
			{
				headers = new HeaderCollection();
				int b = 0;
				foreach (object c in this.cells)
				{
				    string e = c.ToString();
					i = !lowerCase;
					if (!i)
					{
					    e = e.ToLower();
					}
					i = nameMapper == null;
					if (!i)
					{
						e = nameMapper.Map(e);
					}
					i = !genericNames;
					if (!i)
					{
						e = "Col" + b;
					}
					i = columnPrefix == null;
					if (!i)
					{
						e = columnPrefix + e;
					}
					headers.Put(e, b++);
				}
				i = !includeRowNumber;
				if (!i)
				{
					headers.Put("rows@next", b);
				}
				return !genericNames;
			}
			return false;
		}
	}
}
