/*
 * Creates a worksheet. After T builds the options, a query with no z() target is passed whole to
 * SkA through CreateFromStatement. Otherwise CreateSheet builds the sheet from the target's
 * columns, with one cell format per column. When dzy.Ws("AutoReopenFile", true) holds, the file is
 * then reopened via SkW, and WXM receives the reply.
 */
using evdefen.excel.db;

namespace rxo220u
{
    internal class WXe : WXl, fV
    {
        public string yg()
        {
            var result = "";
            return result;
        }

        public void HQ(cef context)
        {
            J = context;
            var options = JlO.l();
            T(options);
            // dzz is assigned inside T, so this test has to come after it.
            if (dzz.z() == null)
            {
                CreateFromStatement(context);
            }
            else
            {
                CreateSheet(options, dzz.z());
            }
            if (dzy.Ws("AutoReopenFile", true))
            {
                context.Is(new SkW(), options, new WXM());
            }
        }

        private void CreateFromStatement(cef context)
        {
            context.ae(new SkA(), context.JQ());
        }

        private void CreateSheet(cOA options, JhZ table)
        {
            var request = JlO.l();
            var sheet = table.C();
            if (pO.YF(sheet))
            {
                throw Skh.Y("CreateWorksheetException", "Sheet is invalid: {0}", sheet);
            }
            // An existing sheet is skipped without error when table.q() holds; otherwise an
            // existing sheet is an error.
            if (WXl.G(dzy, sheet))
            {
                if (table.q())
                {
                    return;
                }
                throw Skh.Y("CreateWorksheetException", "The \"{0}\" sheet already exists.", sheet);
            }
            request.NI("file", options.MH("file"));
            request.NI("sheet", sheet);
            var names = new ckS();
            var formats = new ckS();
            // names.Y() gates the separator, so "," is placed between entries and not before the
            // first one. names and formats gain one entry per column, which keeps them aligned.
            var enumerator = table.d().m();
            try
            {
                while (enumerator.MoveNext())
                {
                    var column = enumerator.Current;
                    if (names.Y() != 0)
                    {
                        names.Mg(",");
                        formats.Mg(",");
                    }
                    names.Mg(column.v);
                    formats.Mg(GetColumnFormat(column.p));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            request.NI("columnnames", names.ToString());
            request.NI("columnformats", formats.ToString());
            request.NI("overwrite", "true");
            J.ae(new SkA(), request);
        }

        /// <summary>
        /// Numeric types, BIT included, get "#.######"; TIMESTAMP, DATE and TIME get "m/d/yyyy
        /// h:mm"; anything else, such as VARCHAR, gets "@". For example, columns Id INTEGER and
        /// Born DATE give the formats "#.######,m/d/yyyy h:mm".
        /// </summary>
        private string GetColumnFormat(string type)
        {
            if (pO.QN(type, "INTEGER") || pO.QN(type, "SMALLINT") || pO.QN(type, "BIGINT") || pO.QN(type, "BIT") || pO.QN(type, "DECIMAL") || pO.QN(type, "DOUBLE") || pO.QN(type, "FLOAT"))
            {
                return "#.######";
            }
            if (pO.QN(type, "TIMESTAMP") || pO.QN(type, "DATE") || pO.QN(type, "TIME"))
            {
                return "m/d/yyyy h:mm";
            }
            return "@";
        }
    }
}
