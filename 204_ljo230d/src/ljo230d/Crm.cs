/*
 * Turns the batched rows from source into a sequence of result sets. In each Car<ICF> batch, rows
 * that carry an @isschema value describe columns and the rows after them hold data. ReadSchemaRows
 * and ReadDataRows consume the rows by advancing the shared rowIndex. e must run first: it loads
 * the first batch, resolves table from procedure and builds bqk. tX moves to the next result set,
 * and El keeps pulling batches from source while the current batch continues the same result.
 */
using System;

namespace ljo230d
{
    internal sealed class Crm : CNK, Dx
    {
        private CSv source;
        private Car<ICF> rows;
        private uCY procedure;
        private WW schema;
        private Col table;
        /// <summary>
        /// Stays -1 until the first batch is loaded; after that it indexes the next unread row in
        /// rows.
        /// </summary>
        private int rowIndex = - 1;
        public Crm(DJ b, CSv f, uCY h): base(b, null)
        {
            source = f;
            procedure = h;
        }
        public void e()
        {
            // With rows still null, AdvanceBatch reads a batch without asking source.lA first.
            AdvanceBatch();
            table = ResolveTable(procedure);
            bqk = CreateResultSet();
            if (bqk != null)
            {
                // l is refreshed from bqk.EW each time bqk is replaced, so the columns always
                // match the current result set.
                this.l = bqk.EW();
            }
        }
        public bool tX()
        {
            if (bqk != null)
            {
                // The current result set is closed before moving on, so only one is open at a
                // time.
                bqk.Ek();
                bqk = null;
                this.l = null;
            }
            AdvanceBatch();
            // rows is null once AdvanceBatch found the batch used up and source.lA reported
            // nothing more, and then no further result exists.
            if (rows == null)
            {
                return false;
            }
            bqk = CreateResultSet();
            this.l = bqk.EW();
            return true;
        }
        public bool tM()
        {
            // True only while a current result set exists and it also implements DH.
            return bqk != null && bqk is DH;
        }
        public override bool Eq()
        {
            bool b = base.Eq();
            return b;
        }
        public override bool El()
        {
            if (bqk == null)
            {
                return false;
            }
            if (bqk.El())
            {
                return true;
            }
            // Unread rows left in the current batch start the next result.
            if (rows != null && rowIndex < rows.WM())
            {
                return false;
            }
            // Reads further batches while source.lA allows. Empty batches are skipped. A batch
            // that starts with a schema row ends this result, so tX can build the next one.
            // Otherwise a continuation result is built and its first row read.
            while (source.lA())
            {
                Car<ICF> batch = source.ln();
                if (batch.WM() <= 0)
                {
                    continue;
                }
                ResetBatch(batch);
                if (batch.lO(0).OC("@isschema") != null)
                {
                    return false;
                }
                // Reuses the schema and table from the previous CreateResultSet, because a
                // continuation batch carries only data rows.
                bqk = new CGK(base.k, null).i(schema, ReadDataRows(), table);
                if (bqk.El())
                {
                    return true;
                }
            }
            // With source drained, bqk is closed and cleared, so every later El returns false at
            // once.
            if (bqk != null)
            {
                bqk.Ek();
                bqk = null;
            }
            return false;
        }
        public override bool Ep(int b)
        {
            bool f = base.Ep(b);
            return f;
        }
        public override void Ek()
        {
            base.Ek();
        }
        private void AdvanceBatch()
        {
            if (rows == null)
            {
                rows = source.ln();
                rowIndex = 0;
            }
            else if (rowIndex >= rows.WM())
            {
                // The batch changes only after every row of it was read; a partly read batch stays
                // current.
                if (source.lA())
                {
                    rows = source.ln();
                    rowIndex = 0;
                }
                else
                {
                    rows = null;
                }
            }
        }
        private GI CreateResultSet()
        {
            Car<ICF> schemaRows = ReadSchemaRows();
            Car<ICF> dataRows = ReadDataRows();
            CGK builder = new CGK(base.k, null);
            // With no schema rows, the schema comes from source.lb. When schema.r() is true, a CGz
            // over the data rows is returned with r(-1) applied instead of going through the
            // builder.
            if (schemaRows == null)
            {
                schema = source.lb();
                if (schema.r())
                {
                    CGz emptyResult = new CGz(base.k, null, dataRows);
                    emptyResult.r(- 1);
                    return emptyResult;
                }
                return builder.i(schema, dataRows, table);
            }
            // Schema rows are present: CFJ.N turns them into columns for table, and the result is
            // built by w with the statement from procedure.
            uNu[] columns = CFJ.N(base.k, table.U(), schemaRows);
            schema = new WW(columns);
            return builder.w(procedure.U(), schema, dataRows, table);
        }
        private void ResetBatch(Car<ICF> batch)
        {
            rows = batch;
            rowIndex = 0;
            if (bqk != null)
            {
                try
                {
                    // Errors while closing the old result set are ignored, and bqk is cleared in
                    // every case, so the new batch never reuses it.
                    bqk.Ek();
                }
                catch (Exception)
                {
                }
                finally
                {
                    bqk = null;
                }
            }
        }
        private Car<ICF> ReadSchemaRows()
        {
            Car<ICF> schemaRows = null;
            // Example: rows [S with @start, S, D, S with @start, D] read from index 0 collect the
            // first two schema rows and stop at D, leaving rowIndex 2. The method returns null
            // when the first unread row is not a schema row.
            while (rowIndex < rows.WM())
            {
                ICF row = rows.lO(rowIndex);
                if (row.OC("@isschema") == null)
                {
                    break;
                }
                if (schemaRows == null)
                {
                    schemaRows = new Car<ICF>();
                }
                // A @start row is accepted as the first row, but a later one begins the next
                // result's schema, so it is left unread.
                if (row.OC("@start") != null && schemaRows.WM() > 0)
                {
                    break;
                }
                schemaRows.Add(row);
                rowIndex++;
            }
            return schemaRows;
        }
        private Car<ICF> ReadDataRows()
        {
            Car<ICF> dataRows = new Car<ICF>();
            // Stops at the next schema row so the following result's schema stays unread; returns
            // an empty Car, never null.
            while (rowIndex < rows.WM())
            {
                ICF row = rows.lO(rowIndex);
                if (row.OC("@isschema") != null)
                {
                    break;
                }
                dataRows.Add(row);
                rowIndex++;
            }
            return dataRows;
        }
        private static Col ResolveTable(uCY b)
        {
            // The table comes from KN, then Kr, then the SpName property; if that lookup or the
            // cast throws, a Col named DUMMY is used.
            CxH statement = b.U();
            if (statement.KN() != null)
            {
                return statement.KN().Wn();
            }
            if (statement.Kr() != null)
            {
                return statement.Kr().Wn();
            }
            try
            {
                return (Col)b.H().o("SpName");
            }
            catch (Exception)
            {
                return new Col("DUMMY");
            }
        }
    }
}
