/*
 * Updates a record with a PUT. The URL is the path resolved for the SQUARE_DELETE keyword, which
 * needs a WHERE condition plus either an id match or a table template. The body comes from v with
 * an empty list of path columns, and HttpRequestExecutor sends the request.
 */
using System;

namespace AdoOperations
{
    internal class UpdateCommand : ConnectorCommandBase, ICommand
    {
        public void Execute(CommandRequest request)
        {
            K(request);
			String table = I.af("Table");

			String url = I.af("SQUARE_DELETE");
			q.YZ("url", url);

			q.YZ("postdata", v(table, new ItemList<string>() ));
			q.YZ("requesttype", "PUT");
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
