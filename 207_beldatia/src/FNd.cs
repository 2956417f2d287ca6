/*
 * Sends a request to a server, parses the typed entries in its response and emits one output row
 * for each distinct entity name that passes the filters. Bw stores the context in the inherited
 * field t and builds an FNz request from context settings. It passes the raw response to the
 * inherited I, then maps each data/type element into rows through FNw. Names listed in FNu.cfh are
 * dropped, and FNu.G splits the remaining names into views and tables according to the operation.
 * lw and T return the markup that describes the inputs and the output.
 */
using System;

namespace beldatia
{
    class FNd : FNu , Ch
    {
        /// <summary>
        /// Each element matched at this path becomes a row. Its typename attribute fills the
        /// tablename column and its text fills the desc column.
        /// </summary>
        private static String TypePath = "/response/operation/result/data/type";

        private static String TablesOperation = "sys_tables";

        private static String ViewsOperation = "sys_views";

        public FNd()
        {
        }

        public void Bw(Fhj context)
        {
            t = context;
            FNz request;
            FNw parser = new FNw(t);
            FgF paths = new FgF();
            FgI<string> seen = new FgI<string>();
            request = new FNz(t.mZ(), s(t));
            request.K(t.jY("contenttype"));
            string recordFile;
            string operation;
            string response;
            FuB row;
            String tableName;
            Boolean skip = Fmy.PQ(t.jY("logfile"));
            if (!skip)
            {
                request.P("TransferredRequest=On");
            }
            recordFile = t.jY("recordtofile");
            skip = Fmy.PQ(recordFile);
            if (!skip)
            {
                request.P("RecordToFile=\"" + recordFile + "\"");
            }
            // Whether the platform client is used depends on Fmy.P(). When it is, Fmy.mR runs with
            // the context before the option is added.
            skip = !Fmy.P();
            if (!skip)
            {
                Fmy.mR(t, null);
                request.P("UsePlatformHTTPClient=true");
            }
            operation = t.jY("operation");
            request.X(t.jY("data"));
            request.M(t.jY("url"));
            response = request.I();
            this.I(response, t);

            paths.s(TypePath + "@typename", "tablename");
            paths.s(TypePath, "desc");
            parser.Q(paths, TypePath, false);
            parser.N(response);
            using (Fgg<FuB> rows = parser.N().F())
            {
                while (rows.MoveNext())
                {
                    row = rows.Current;
                    tableName = row.Ot("tablename");
                    // A name is dropped if it appears in FNu.cfh or has already been emitted, so
                    // repeated entries in the response give only one row.
                    skip = this.v(FNu.cfh, tableName, false) >= 0 || seen.Contains(tableName);
                    if (!skip)
                    {
                        // For sys_views, only names found in FNu.G are kept; for sys_tables, only
                        // names outside FNu.G are kept. Any other operation makes both halves
                        // true, so nothing is emitted. For example, with sys_tables, a name for
                        // which v returns -1 is kept.
                        skip = (!operation.Equals(ViewsOperation) || this.v(FNu.G, tableName, false) <= -1) && (!operation.Equals(TablesOperation) || this.v(FNu.G, tableName, false) >= 0);
                        if (!skip)
                        {
                            seen.Add(tableName);
                            t.ll("tablename", this.F(tableName));
                            t.jl();
                        }
                    }
                }
            }
        }
        public string lw()
        {
            string info = T();
            return info;
        }
        protected internal virtual string T()
        {
            // Declares the timeout, sslcert, URL and Data inputs and a wildcard output. FNu.cfb is
            // placed right after the opening tag.
            string info = "<rsb:info desc='Lists the available entities on the Intacct server.'>" + FNu.cfb + "<input name='timeout'" +
           "           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.'" +
           " default='60' />" +
            "<input name=sslcert" +
            "             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.'" +
            " def='TRUSTED'/>" +
            "<input name=URL" +
            "                   desc='The URL of the Intacct server.'/>" +
            "<input name=Data" +
            "                  desc='The POST data required to list the entities.'/>" +
            "<output name=*" +
            "                    desc='Entities may be returned with many values.'/>" +
            "</rsb:info>";
            return info;
        }
    }
}
