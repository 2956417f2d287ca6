/*
 * Drops a worksheet named by the query's GJ() target. If G finds that sheet on the connection, Skp
 * is sent the file, the sheet and overwrite "true", and the file may then be reopened via SkW. A
 * sheet name for which pO.YF holds, or one that is not found, throws DropWorksheetException.
 */
using evdefen.excel.db;

namespace rxo220u
{
    internal class WXR : WXl, fV
    {
        public string yg()
        {
            var result = "";
            return result;
        }

        public void HQ(cef context)
        {
            var query = (JMV)context.kX("query");
            var connection = (tB)context.kX("connection");
            var target = query.GJ();
            // J must be set before T, which reads the connection and query from it.
            J = context;
            var options = JlO.l();
            T(options);
            var sheet = target.C();
            if (pO.YF(sheet))
            {
                throw Skh.Y("DropWorksheetException", "Sheet is invalid: {0}", sheet);
            }
            if (WXl.G(connection, sheet))
            {
                var request = JlO.l();
                request.NI("file", options.MH("file"));
                request.NI("sheet", sheet);
                request.NI("overwrite", "true");
                context.ae(new Skp(), request);
                if (dzy.Ws("AutoReopenFile", true))
                {
                    context.Is(new SkW(), options, new WXM());
                }
            }
            else
            {
                throw Skh.Y("DropWorksheetException", "The \"{0}\" sheet does not exist", sheet);
            }
        }
    }
}
