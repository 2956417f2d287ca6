/*
 * Creates a workbook with one sheet, named by the "sheet" parameter or "sheet1" when that
 * parameter is empty, and saves it with B(false). settings.b is forced on; Wqq passes this flag to
 * its engine as LoadAllSheet=true. There is no overwrite check here: W() is called when LF.h holds
 * for the path. The workbook is closed afterwards unless Wgg.X recognizes its handle.
 */
using System;
using EvdeFen.ODBCDriver.Common;

namespace rxo200P
{
    internal class WqM : Wqy, qL 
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
            WqR settings = Wqy.r(item);

            settings.b = true;

            Wgq workbook = null;
            try
            {
                workbook = Wgg.s(settings, false);
                if (LF.h(file))
                {
                    workbook.W();
                }
                WqU.h("sheet", item.Ky());
                workbook.k(Wqy.U(item, "sheet", "sheet1"));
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
