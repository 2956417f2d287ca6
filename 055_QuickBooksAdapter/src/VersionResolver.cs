/*
 * Asks the host which qbXML versions it supports. GetSupportedVersion puts a fixed HostQueryRq
 * query into the request and runs it through a TxnDetailQueryHandler, with this object collecting
 * rows. It then writes back the values it replaced and reads the answer from the first row,
 * falling back to "8.0".
 */
#region

using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace QuickBooksAdapter
{
    internal class VersionResolver : IReportSchemaHost
    {
        // Fields
        private LineItemList rows = new LineItemList();

        // Methods
        public string GetSupportedVersion(RequestContext context, IStringStore request)
        {
            // maxresults, rawxml, objecttype and objectname are read before the host query and
            // written back after it, so these four keys end with the caller's values.
            var text = request.br("maxresults");
            request.QT("maxresults", "");
            var text2 =
                "<?xml version=\"1.0\" ?><?qbxml version=\"6.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><HostQueryRq/></QBXMLMsgsRq></QBXML>";
            var text3 = request.br("rawxml");
            var text4 = request.br("objecttype");
            var text5 = request.br("objectname");
            request.QT("rawxml", text2);
            request.QT("objecttype", "List");
            request.QT("objectname", "Host");
            context.XQ(new TxnDetailQueryHandler(), request, this);
            request.QT("rawxml", text3);
            request.QT("objecttype", text4);
            request.QT("objectname", text5);
            request.QT("maxresults", text);
            if (rows.VX() > 0)
            {
                var hostRow = (IStringStore) rows.f(0);
                // A result n above -1 reads supportedqbxmlversion at n - 1; for example, 3 reads
                // index 2. A result of -1, or no rows at all, returns "8.0".
                var num = hostRow.bN("");
                if (num > -1)
                {
                    return hostRow.Qe("supportedqbxmlversion", num - 1);
                }
            }
            return "8.0";
        }

        public void AddRow(IStringStore row)
        {
            rows.Add(row);
        }
    }
}
