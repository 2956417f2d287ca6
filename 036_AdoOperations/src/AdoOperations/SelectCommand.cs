/*
 * Runs a select as a GET. The URL is either the SQUARE_SELECT path or, on a follow-up page, the
 * URL that HttpRequestExecutor stored in rows@next. The table's columns are read through
 * GetTableColumnsCommandVariant so that each column with an other:aggregate path is passed on as
 * an aggregate. The url, limit, resultsSoFar and repeat path then go to HttpRequestExecutor.
 */
using System;

namespace AdoOperations
{
    internal class SelectCommand : ConnectorCommandBase, ICommand
    {
        public void Execute(CommandRequest request)
        {
            K(request);
            string table = I.af("Table");

            // -1 means no limit and is passed on as the string "-1", which HttpRequestExecutor
            // treats as unlimited.
            int limit = -1;

            if (!StringUtil.Qp(I.af("Limit")))
                limit = int.Parse(I.af("Limit"));

            String resultsSoFar = "0";
            String url = "";

            if (!StringUtil.Qp(O.td("rows@next")))
            {
                // rows@next holds "url|count", e.g. "nextUrl|100" gives url nextUrl and
                // resultsSoFar "100".
                String[] parts = StringUtil.km(O.td("rows@next"), "|");
                resultsSoFar = parts[1];
                url = parts[0];
            }
            else
            {
                url = I.af("SQUARE_SELECT");
            }

            q.YZ("query:table", table);
            q.YZ("sysresults", "TRUE");
            q.YZ("connectionobject", p.af("connectionobject"));

            IDataRow[] columns = O.Yw(new GetTableColumnsCommandVariant(), q);

            for (int index = 0; index < columns.Length; index++)
            {
                String aggregate = columns[index].af("other:aggregate");
                if (!StringUtil.Qp(aggregate))
                {
                    // Paths and names are added together so that HttpRequestExecutor can pair them
                    // by index.
                    q.YZ("aggregatexpaths#", aggregate);
                    q.YZ("aggregatenames#", columns[index].af("columnname"));
                }
            }

            q.YZ("repeatElementXpath", ConnectorCommandBase.A(table));
            q.YZ("url", url);
            q.YZ("resultsSoFar", resultsSoFar);
            q.YZ("limit", limit.ToString());
            q.YZ("requesttype", "GET");
            O.Ya(new HttpRequestExecutor(), q);
        }

        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.ab("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.ab("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.ab("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.ab("</rsb:info>");
            return builder.ToString();
        }
    }
}
