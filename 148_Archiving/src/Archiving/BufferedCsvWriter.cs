/*
 * Collects parsed CSV values into rows and sends them to a session. The first completed record
 * becomes a column map handed to the session's config source. Later records are queued and written
 * out in groups of batchSize. AddValue fills currentRow, and EndRecord closes the row and routes
 * it. FlushRows writes each queued row through session.YB().pS, followed by session.YE.
 */
namespace Archiving
{
    using Archiving;
    using System;

    internal class BufferedCsvWriter : CsvRecordHandler
    {
        /// <summary>
        /// Values of mode that AddValue acts on; after the header, a mode other than these three
        /// stores nothing.
        /// </summary>
        public static int ModePlain = 0;

        public static int ModeSplit = 1;

        public static int ModeReplace = 2;

        IConnectionContext session;

        System.Exception lastError;

        ValueList<object> currentRow;

        ValueList<ValueList<object>> pendingRows;

        ConnectionSettings columns;

        string separator;

        int mode;

        int batchSize;

        bool keepEmptyRows;

        bool headerWritten;

        void FlushRows()
        {
            // Each queued row is written and followed by YE before the next one; the list is then
            // replaced, so rows already flushed are not sent again.
            for (int i = 0; i < this.pendingRows.n(); i++)
            {
                session.YB().pS(this.pendingRows.w(i));
                session.YE();
            }

            this.pendingRows = new ValueList<ValueList<object>>();
        }

        public void AddValue(string val)
        {
            if (this.headerWritten)
            {
                if (mode == ModePlain)
                {
                    currentRow.Add(val);
                }
                else if (mode == ModeSplit)
                {
                    // Split mode passes the value through StringUtil.WI and then StringUtil.SF
                    // with the separator; replace mode swaps each separator occurrence for a
                    // comma.
                    currentRow.Add(StringUtil.SF(StringUtil.WI(val, separator)));
                }
                else if (mode == ModeReplace)
                {
                    currentRow.Add(val.Replace(separator, ","));
                }
            }
            else
            {
                // Header values are always stored unchanged, whatever the mode.
                currentRow.Add(val);
            }
        }

        public void EndRecord()
        {
            try
            {
                if (!this.headerWritten)
                {
                    // The first record's values become column names keyed by position, e.g. values
                    // a,b give a→0 and b→1.
                    this.columns = new ConnectionSettings();
                    for (int i = 0; i < currentRow.n(); i++)
                    {
                        this.columns.V(currentRow.w(i), i);
                    }

                    session.YB().pT(true);
                    session.YB().pl(this.columns);

                    this.headerWritten = true;
                }
                else
                {
                    // Empty rows are skipped unless keepEmptyRows is set; a flush happens when the
                    // queue size equals batchSize exactly.
                    if (currentRow.n() > 0 || keepEmptyRows)
                    {
                        this.pendingRows.Add(currentRow);
                        if (this.pendingRows.n() == batchSize)
                        {
                            FlushRows();
                        }
                    }
                }

                currentRow = new ValueList<object>();
            }
            catch (System.Exception exception)
            {
                // On failure the exception is kept and the row is reset before rethrowing, so the
                // next record starts empty.
                lastError = exception;
                currentRow = new ValueList<object>();
                throw;
            }
        }
    }
}
