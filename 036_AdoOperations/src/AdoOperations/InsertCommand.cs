/*
 * Creates a record with a POST. The URL is ConnectorCommandBase.E plus either the table name or
 * the table's path template, with placeholders filled from inputs named after the table's columns.
 * The url, the body from v and requesttype POST are handed to HttpRequestExecutor through O.Ya.
 * Columns consumed by the path are passed to v.
 */
using System;

namespace AdoOperations
{
    internal class InsertCommand : ConnectorCommandBase, ICommand
    {
        public void Execute(CommandRequest request)
        {
            K(request);
            String table = I.af("Table");
            String url = "";

            ItemList<string> pathColumns = new ItemList<string>();

            // Without a template from L, the URL is E + the table name as given.
            if (StringUtil.Qp(ConnectorCommandBase.L(table, false)))
            {
                url = ConnectorCommandBase.E + table;
            }
            else
            {
                IDataRow[] columns = B(table);
                String path = ConnectorCommandBase.L(table, false);

                url = ConnectorCommandBase.E + path;
                foreach (IDataRow column in columns)
                {
                    // Placeholders are compared in lowercase, so a column "LocationId" fills
                    // "{locationid}", while the value is read with the original column name.
                    String placeholder = "{" + column.af("columnname").ToLower() + "}";
                    if (path.Contains(placeholder))
                    {
                        pathColumns.Add(column.af("columnname"));
                        url = url.Replace(placeholder, O.td(column.af("columnname")));
                    }
                }
            }

            q.YZ("url", url);
            q.YZ("postdata", v(table, pathColumns));
            q.YZ("requesttype", "POST");
            O.Ya(new HttpRequestExecutor(), q);
        }

        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.ab("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.ab("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.ab("<output name='id'             desc='Id of the returned entity.' />");
            builder.ab("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.ab("</rsb:info>");
            return builder.ToString();
        }
    }
}
