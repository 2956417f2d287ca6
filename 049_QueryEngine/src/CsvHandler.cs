/*
 * Receives parsed CSV fields and rows as an ICsvSink and writes them into the request context. The
 * first row becomes the column headers, and later rows are collected and committed in batches.
 */
using System;

namespace QueryEngine
{
	internal class CsvHandler : ICsvSink
	{
		/// <summary>
		/// Transforms applied to data fields; header fields are never transformed, and a mode value
		/// outside these three drops data fields entirely.
		/// </summary>
		public static int ModePlain = 0, ModeSplit = 1, ModeReplace = 2;

		private RequestContext2 context;
		private System.Exception error;
		private ValueList<object> currentRow;
		private ValueList<ValueList<object>> pendingRows;
		private HeaderCollection headers;
		private string separator;
		private int mode, batchSize;
		private bool keepEmptyRows, headerWritten;

		/// <summary>
		/// Commits each pending row in arrival order through the context's current row, then starts
		/// an empty batch.
		/// </summary>
		private void FlushRows()
		{
			int b = 0;
			while (b < pendingRows.GetCount())
			{
				context.CurrentRow().SetValues(pendingRows.GetItem(b));
				context.Commit();
				b++;
			}
			pendingRows = new ValueList<ValueList<object>>();
		}

		public void AddField(string b)
		{
			bool d = !headerWritten;
			if (!d)
			{
				d = !(mode == ModePlain);
				if (!d)
				{
					currentRow.Add(b);
				}
				else
				{
					d = !(mode == ModeSplit);
					if (!d)
					{
						currentRow.Add(StringUtil.JoinList(StringUtil.Split(b, separator)));
					}
					else
					{
						d = !(mode == ModeReplace);
						if (!d)
						{
							currentRow.Add(b.Replace(separator, ","));
						}
					}
				}
			}
			else
			{
				currentRow.Add(b);
			}
		}

		public void EndRow()
		{
			try
			{
				bool e = headerWritten;
				if (!e)
				{
					headers = new HeaderCollection();
					int b = 0;
					while (b < currentRow.GetCount())
					{
						headers.Put(currentRow.GetItem(b), b);
						b++;
					}
					context.CurrentRow().SetActive(true);
					context.CurrentRow().SetColumns(headers);
					headerWritten = true;
				}
				else
				{
					// A row with no fields is skipped unless keepEmptyRows is set.
					e = currentRow.GetCount() <= 0 && !keepEmptyRows;
					if (!e)
					{
						pendingRows.Add(currentRow);
						// A flush happens exactly when the count equals batchSize; with batchSize
						// 3, the third kept row commits all three.
						e = !(pendingRows.GetCount() == batchSize);
						if (!e)
						{
							FlushRows();
						}
					}
				}
				currentRow = new ValueList<object>();
			}
			catch (System.Exception d)
			{
				// The exception is stored and rethrown, and currentRow is replaced so the next
				// record starts empty.
				error = new SinkException("CSVHandler", StringUtil.GetMessage(d));
				currentRow = new ValueList<object>();
				throw;
			}
		}
	}
}
