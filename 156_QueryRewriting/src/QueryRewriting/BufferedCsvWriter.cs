/*
 * Gathers one record's values into currentRow and, at each record end, either turns the first
 * record into a column map registered on the request context or queues the record, sending queued
 * rows to the context once batchSize are waiting. A field reader calls Submit once per field and
 * Reset at each record end.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal class BufferedCsvWriter : ICommandSink
    {
		public static int ModeDirect = 0b0;
		public static int ModeQuote = 0b1;
		public static int ModeReplace = 0b10;
		private RequestContext context;
		private Exception error;
		private ItemList<object> currentRow;
		private ItemList<ItemList<object>> pendingRows;
		private FPS columns;
		private string delimiter;
		private int mode;
		private int batchSize;
		private bool keepEmptyRows;
		private bool headerRead;
		private void FlushRows()
		{
			for (var index = 0; index < pendingRows.U(); index++)
			{
				context.ef().Bv(pendingRows.k(index));
				context.ew();
			}

			pendingRows = new ItemList<ItemList<object>>();
		}

		public void Submit(string value)
		{
			if (headerRead)
			{
				// Mode is matched by equality, not as bit flags, so only 0, 1 and 2 add the value;
				// 0b11 adds nothing.
				if (mode == ModeDirect)
				{
					currentRow.Add(value);

				}
				else if (mode == ModeQuote)
				{
					currentRow.Add(StringUtil2.xN((StringUtil2.ky(value, delimiter))));

				}
				else if (mode == ModeReplace)
				{
					currentRow.Add(value.Replace(delimiter, ","));
				}
			}
			else
			{
				currentRow.Add(value);
			}
		}

        public void Reset()
        {
            try
            {
				if (!headerRead)
				{
					columns = new FPS();
					for (var index = 0; index < currentRow.U(); index++)
					{
						columns.b(currentRow.k(index), index);
					}
					context.ef().BC(true);
					context.ef().Bi(columns);
					headerRead = true;
				}
				else
				{
					// Empty records are skipped unless keepEmptyRows is set; the header record is
					// used even when empty.
					if ((currentRow.U() > 0) || keepEmptyRows)
					{
						pendingRows.Add(currentRow);
						// A partial batch stays queued until a later Reset fills it, and a
						// batchSize of 0 never matches because at least one row is queued at this
						// point.
						if (pendingRows.U() == batchSize)
						{
							this.FlushRows();
						}
					}
				}
				currentRow = new ItemList<object>();
            }
			catch (Exception ex)
			{
				// The half-built row is dropped before rethrowing, so the next record starts
				// empty; the exception stays in error.
				error = ex;
				currentRow = new ItemList<object>();
				throw;
            }
        }
    }
}
