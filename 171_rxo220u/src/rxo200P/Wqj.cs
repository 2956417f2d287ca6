/*
 * Creates a workbook with one named sheet whose first row holds column headers. When LF.h holds
 * for the path, the file is replaced only if overwrite is true; otherwise CreateException is
 * raised before anything is written. The comma-separated columnnames go into row 0, one per column
 * starting at column 0, and columnformats are applied by the same position. The workbook is saved
 * with B(false) and closed in finally unless Wgg.X recognizes its handle.
 */
using System;
using EvdeFen.ODBCDriver.Common;

namespace rxo200P
{
    // The extended stored procedure data processor class: Create
    internal class Wqj : Wqy, qL 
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
                throw WqA.X("CreateException", "This Excel file version is not supported.");
            }
            string file = item.Lu("file");
            bool overwrite = LF.Cf(item.Lu("overwrite"), false);
            WqR settings = Wqy.r(item);
            settings.b = true;

            Wgq workbook = null;
            try
            {
                workbook = Wgg.s(settings, false);
                if (LF.h(file))
                {
                    // Overwrite defaults to false, so an existing file is kept unless the caller
                    // asks explicitly.
                    if (!overwrite)
                    {
                        throw WqA.X("CreateException", "File exists and overwrite was set to false.");
                    }
                    workbook.W();
                }
                WqU.p("sheet", item);
                WgP worksheet = workbook.J(item.Lu("sheet"));
                Wgi cells = worksheet.k();

                String columnNames = item.Lu("columnnames");
                String[] names = new String[] {};
                if (!LF.Sk(columnNames))
                {
                    names = LF.Dn(columnNames, ",");
                }
                String columnFormats = item.Lu("columnformats");
                String[] formats = new String[] {};
                if (!LF.Sk(columnFormats))
                {
                    formats = LF.Dn(columnFormats, ",");
                }
                // Formats pair with names by index. Names "Id,Name,Date" with formats "0,@" leave
                // the third column without a format call, and formats beyond the last name are
                // ignored.
                for (int index = 0; index < names.Length; index++)
                {
                    cells.vD(index);
                    cells.vR(0);
                    cells.vP(names[index]);
                    if (formats.Length > index && formats[index] != null)
                    {
                        cells.vq(formats[index]);
                    }
                }
                workbook.B(false);
            }
            finally
            {
                if (workbook != null && !Wgg.X(settings.r))
                {
                    workbook.X();
                }
            }
        }
    }
}
