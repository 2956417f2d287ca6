/*
 * Checks the connection by sending a GET for E + "categories" through HttpRequestExecutor, using
 * the inputs prepared in q by K. It dispatches with request.Yw, where the other commands use O.Ya.
 */
namespace AdoOperations
{
    internal class TestConnectionCommand : ConnectorCommandBase, ICommand
    {
        public void Execute(CommandRequest request)
        {
            K(request);
            q.YZ("requesttype", "GET");
            q.YZ("url", ConnectorCommandBase.E + "categories");
            request.Yw(new HttpRequestExecutor(), q);
        }
        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.ab("<rsb:info                     desc='Executes a request against Square.'>");
            builder.ab("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.ab("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.ab("</rsb:info>");
            return builder.ToString();
        }
    }
}
