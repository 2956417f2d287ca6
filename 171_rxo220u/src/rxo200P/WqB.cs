/*
 * Deletes rows from one worksheet: either a run of count rows at each listed RowId, or every row
 * when no RowId is given. DD checks the request before opening anything. It needs a supported
 * version, a path rather than a stream, a sheet name and a positive count. It then opens the
 * workbook through Wgg.s, edits the cells, optionally recalculates and saves. Finally it writes
 * the file and the resolved sheet name back into the item and reports a message. The finally block
 * closes the workbook unless Wgg.X recognizes the handle, so recognized handles stay open.
 */
using System;
using System.Collections.Generic;
using EvdeFen.ODBCDriver.Common;

namespace rxo200P
{
    // The extended stored procedure data processor class: Delete Rows
    internal class WqB : Wqy, qL 
    {
        public String Dx()
        {
            string result = "";

            return result;
        }

        public void DD(iVj item)
        {
            if (!Wqy.c(item))
            {
                throw WqA.X("DeleteRowException", "This Excel file version is not supported.");
            }
            string sheet = item.Lu("sheet");
            // Stream-backed workbooks are rejected here, matching the write guard in Wqq.
            if (Wqy.e(item))
            {
                throw WqA.X("DeleteRowException", "The stream data could not be modified");
            }
            if (LF.Sk(sheet))
            {
                throw WqA.X("DeleteRowException", "You must specify a sheet");
            }
            iTg rowIds = new iTg();

            // The count is required. A value LF.Ch cannot read falls back to -1 and is rejected by
            // the check below.
            WqU.p("count", item);
            int count = LF.Ch(item.Lu("count"), -1);
            if (count <= 0)
            {
                throw WqA.X("DeleteRowException", "The row count to delete from the document was not a positive integer.");
            }

            WqU.A("rowid", item.Ky());
            int rowIdCount = item.Lv("rowid");
            if (0 != rowIdCount)
            {
                int rowId = -1;
                // All RowIds are validated before the workbook is opened, so one invalid id aborts
                // the request without touching the file.
                for (int index = 0; index < rowIdCount; index++)
                {
                    rowId = LF.Ch(item.RO("RowId", index), -1);
                    if (rowId < 0)
                    {
                        throw WqA.X("DeleteRowException", "The RowId [{0}] is invalid.", rowId);
                    }
                    rowIds.Add(rowId);
                }
            }

            bool recalculate = LF.Cf(item.Lu("recalculate"), true);
            WqR settings = Wqy.r(item);

            Wgq workbook = null;
            try
            {
                workbook = Wgg.s(settings, false);
                workbook.W();
                WgP worksheet = Wqy.V(workbook, sheet);
                Wgi cells = worksheet.k();
                // Without RowIds the count is ignored, and the span from cells.q.M through
                // cells.q.h inclusive is removed. For example, M=2 and h=11 delete 10 rows.
                if (0 == rowIdCount)
                {
                    worksheet.Y();
                    cells.ER(cells.q.M, cells.q.h - cells.q.M + 1);
                }
                else
                {
                    // Rows are removed from the highest RowId down, so earlier deletions do not
                    // shift the rows that later RowIds refer to.
                    List<int> ordered = new List<int>();
                    foreach (Object id in rowIds)
                    {
                        ordered.Add((int)id);
                        // Each accepted RowId is echoed back into the item under "RowId#".
                        item.Rv("RowId#", "" + id);
                    }
                    ordered.Sort();
                    ordered.Reverse();
                    foreach (int id in ordered)
                    {
                        // RowIds are one-based and Wqy.l subtracts one, so RowId 5 deletes from
                        // row index 4. With RowIds 3 and 7 and count 2, rows are removed at index
                        // 6 first, then at index 2.
                        int row = Wqy.l(id);
                        cells.ER(row, count);
                    }
                }
                if (recalculate)
                {
                    workbook.I();
                }

                string file = item.Lu("file");
                // CloseFile defaults to false here, while Wqy.r reads the same key into settings.P
                // with a default of true.
                bool closeFile = LF.Cf(item.Lu("CloseFile"), false);
                if (closeFile)
                {
                    workbook.B(true);
                }
                else
                {
                    workbook.h(true);
                }
                item.Rv("file", file);
                item.Rv("sheet", worksheet.g());

                item.Ru("Updated workbook: "+ file, count + " rows deleted from "+worksheet.g() );
            }
            finally
            {
                // Workbooks whose handle Wgg.X recognizes are left open; all other workbooks are
                // closed here.
                if (workbook != null && !Wgg.X(settings.r))
                {
                    workbook.X();
                }
            }
        }
    }
}
