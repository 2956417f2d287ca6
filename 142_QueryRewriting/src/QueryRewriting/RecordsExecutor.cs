/*
 * Runs innerTask through request.dY and collects every row it produces through CollectRow. The
 * parameters are a RecordFactory.S() record, passed with request.BM() to ImportHelpers.pr and
 * marked FromRecordsAffected "true". It then writes a record holding "@affectedrows", followed by
 * each collected row as its own record. EmitRows and EmitAffectedCount are static and take the
 * request explicitly.
 */
using System;

namespace QueryRewriting
{
    internal class RecordsExecutor : IRestTask, IRecordProcessor
    {
        private readonly bool countEmptyAsOne;
        private IRestTask innerTask;
        private ItemList<ImportRecord> collectedRows;

        public void Execute(ImportRequest request)
        {
            ImportRecord parameters = RecordFactory.S();
            ImportHelpers.pr(request.BM(), parameters, false);
            parameters.tY("FromRecordsAffected", "true");
            request.dY(innerTask, parameters, (IRecordProcessor) this);
            // When countEmptyAsOne is set and no rows came back, the count reported is 1;
            // otherwise it is the number of rows. So with the flag set, 0 rows report 1 and 3 rows
            // report 3.
            bool hasCount = !countEmptyAsOne || collectedRows.sC() != 0;
            if (!hasCount)
            {
                EmitAffectedCount(request, 1);
            }
            else
            {
                EmitAffectedCount(request, collectedRows.sC());
            }
            // The count record is always written before the rows.
            EmitRows(request, collectedRows);
        }

        public static void EmitRows(ImportRequest request, ItemList<ImportRecord> rows)
        {
            ItemEnumerator<ImportRecord> enumerator = rows.m();
            try
            {
                while (enumerator.MoveNext())
                {
                    ImportRecord row = enumerator.Current;
                    // Each row is passed with request.Bo() to ObjectProperties.K, then
                    // request.Bt() is called once per row.
                    ObjectProperties.K(row, request.Bo());
                    request.Bt();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }

        public static void EmitAffectedCount(ImportRequest request, int count)
        {
            ImportRecord record = request.Bo();
            // The count is written as its decimal text.
            record.tY("@affectedrows", string.Concat(count));
            request.Bt();
        }

        public string GetContinuationToken()
        {
            string token = null;
            return token;
        }

        public void CollectRow(ImportRecord row)
        {
            collectedRows.Add(row);
        }
    }
}
