/*
 * Runs the step from CreateStep and relays its rows to the request, holding back the first page to
 * infer column metadata. Execute resets state, takes the table name from the query or from
 * "TableName", reads PageSize (100 by default), and runs the step through request.qG with this as
 * the IRecordProcessor. On a first page, rows are buffered until pageSize have arrived; the next
 * row flushes metadata and the buffer, and later rows go out directly. A continuation page starts
 * rowCount past pageSize, so each row is emitted as it arrives, after an empty flush that writes
 * no column metadata.
 */
using System;

namespace QueryRewriting
{
    internal abstract class PagedRecordsStep : IRestTask, IRecordProcessor
    {
        /// <summary>
        /// Rows held on a first page until pageSize + 1 have arrived or the step finishes.
        /// </summary>
        private ItemList<ImportRecord> pendingRows;
        private int pageSize;
        private int rowCount;
        private ImportRequest currentRequest;
        /// <summary>
        /// Ensures EmitColumnMetadata writes at most once per Execute.
        /// </summary>
        private bool metadataWritten;
        private string tableName;

        public abstract IRestTask CreateStep();

        public void Execute(ImportRequest request)
        {
            SqlParser query = (SqlParser) request.Wl("query");
            ConnectionCore connection = (ConnectionCore) request.Wl("connection");
            tableName = query == null ? request.WG("TableName") : query.w().m();
            metadataWritten = false;
            currentRequest = request;
            pendingRows = new ItemList<ImportRecord>();
            pageSize = connection.fE("PageSize", 100);
            // An empty "rows@next" marks the first page.
            bool firstPage = ImportHelpers.dG(request.WG("rows@next"));
            if (!firstPage)
            {
                // Starting beyond pageSize makes CollectRow skip buffering for every row of a
                // continuation page.
                rowCount = pageSize + 1;
                request.qG(CreateStep(), request.BM(), (IRecordProcessor) this, (ImportRecord) null);
            }
            else
            {
                rowCount = 0;
                request.qG(CreateStep(), request.BM(), (IRecordProcessor) this, (ImportRecord) null);
                // Flushes a first page of pageSize rows or fewer. If more arrived, the earlier
                // flush already emptied the buffer and wrote the metadata, so this call writes
                // nothing. An empty page leaves no columns and no rows.
                FlushPending();
            }
        }

        public string GetContinuationToken()
        {
            string token = null;
            return token;
        }

        public void CollectRow(ImportRecord row)
        {
            // Example with pageSize 100: rows 0 to 99 are buffered; row 100 flushes metadata and
            // those 100 rows, then is emitted itself, as is every later row.
            bool buffering = rowCount < pageSize;
            if (!buffering)
            {
                FlushPending();
                this.EmitRow(row);
            }
            else
            {
                pendingRows.Add(row);
            }
            rowCount++;
        }

        private void EmitColumnMetadata()
        {
            if (!metadataWritten)
            {
                // Column types are inferred only from the rows currently buffered.
                ColumnMap columns = new ColumnMap();
                ItemEnumerator<ImportRecord> rows = pendingRows.m();
                try
                {
                    while (rows.MoveNext())
                    {
                        ImportRecord row = rows.Current;
                        foreach (string column in row.Bx())
                        {
                            columns.v(column, row.pq(column));
                        }
                    }
                }
                finally
                {
                    if (rows != null)
                    {
                        ((IDisposable) rows).Dispose();
                    }
                }
                int ordinal = 0;
                ItemEnumerator<string> names = columns.g().m();
                try
                {
                    while (names.MoveNext())
                    {
                        string name = names.Current;
                        if (!ImportHelpers.Cr(name, "rows@next"))
                        {
                            // Ordinals count up from 0 and skip "rows@next", so the first real
                            // column gets 0. Each column's type comes from
                            // DateTimeConstants.h(columns.P(name)) together with columns.S(name).
                            ObjectProperties.i(currentRequest,
                                new ProcedureInfo(ordinal++, tableName, tableName, name, name, DateTimeConstants.h(columns.P(name)), columns.S(name)));
                        }
                    }
                }
                finally
                {
                    if (names != null)
                    {
                        ((IDisposable) names).Dispose();
                    }
                }
            }
            // Set even when nothing was buffered, so an empty first flush blocks any later
            // metadata.
            metadataWritten = true;
        }

        private void FlushPending()
        {
            EmitColumnMetadata();
            this.EmitPendingRows();
        }

        private void EmitPendingRows()
        {
            ItemEnumerator<ImportRecord> rows = pendingRows.m();
            try
            {
                while (rows.MoveNext())
                {
                    this.EmitRow(rows.Current);
                }
            }
            finally
            {
                if (rows != null)
                {
                    ((IDisposable) rows).Dispose();
                }
            }
            // Cleared so a second FlushPending cannot emit the same rows again.
            pendingRows.Clear();
        }

        private void EmitRow(ImportRecord row)
        {
            // Each row is loaded into request.Bo() (pM(null), pC(true), its Bk() map and its BW()
            // values), then request.Bt() is called once for it.
            currentRequest.Bo().pM(null);
            currentRequest.Bo().pC(true);
            currentRequest.Bo().pr(row.Bk());
            currentRequest.Bo().pt(row.BW());
            currentRequest.Bt();
        }
    }
}
