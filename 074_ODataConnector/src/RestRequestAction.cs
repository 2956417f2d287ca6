/*
 * Executes a generic REST request (GET, POST, PUT, PATCH or DELETE) with the connection's bearer
 * token and passes the response to a ResultWriter. Execute stores the client, writer, failure flag
 * and the limit and resultsSoFar counters in fields. FetchNextPage later reads those fields, so
 * Execute must run first on the same instance. A failed call sets failed instead of throwing;
 * FetchNextPage then throws a ScriptException carrying the stored error_message.
 */
using System;
using System.Web;

namespace ODataConnector
{
    class RestRequestAction : IAction, INextPageHandler, IConfigurable
    {
        private RestClient client = null;
        private ResultWriter writer = null;
        /// <summary>
        /// Set when the HTTP call throws a ScriptException. It decides between the error output and
        /// the normal result.
        /// </summary>
        private bool failed = false;
        /// <summary>
        /// Incremented at the start of each FetchNextPage, so the first call works with 1.
        /// </summary>
        private int pageIndex = 0;
        /// <summary>
        /// -1 means no limit. It is set only from the limit input on GET requests.
        /// </summary>
        private int limit = -1;
        /// <summary>
        /// Count taken from the resultsSoFar input. It is added to pageIndex in the limit checks
        /// and in the emitted continuation.
        /// </summary>
        private int resultsSoFar = 0;

        public void FetchNextPage(ActionContext context)
        {
            if (failed)
            {
                throw new ScriptException("400", context.TD().WZ("error_message"));
            }

            pageIndex++;
            // Once a limit is set and pageIndex + resultsSoFar exceeds it, nothing more happens.
            // For example, limit 5, resultsSoFar 3 and pageIndex 3 give 6 > 5, so the method
            // returns.
            if (pageIndex + resultsSoFar > limit && limit != -1) { return; }
            if (writer.X().d() == pageIndex) {
                // && binds tighter than ||, so this reads (limit > 0 and the sum is below limit)
                // or no limit. With limit 5, resultsSoFar 3 and pageIndex 1, the sum 4 is below 5,
                // so a next link is emitted.
                if (limit > 0 && pageIndex + resultsSoFar < limit || limit == -1)
                {
                    // Reads the next link captured under "__next__#" plus the page index. The link
                    // is only present for GET requests that do not set queryById.
                    string nextPath = context.TD().WZ("__next__#" + pageIndex);
                    if (!PayloadUtil.IB(nextPath))
                    {
                        // The link and the running count are joined with '|', e.g. link|4, so the
                        // count travels with the continuation.
                        context.ML("rows@next", nextPath + "|" + (pageIndex + resultsSoFar));
                    }
                }

                context.Tg();
            }
        }

        #region IAction
        public void Execute(ActionContext context)
        {
            // The bearer value comes from the "_connection" entry of the language.service object,
            // not from the action's own inputs.
            ConnectionService service = (ConnectionService)context.Wn("language.service");
            ConnectionInfo props = service.TL("_connection");
            client = new RestClient(context.Tk());
            client.r("application/json");
            client.V("Bearer " + props.WZ("oauthaccesstoken"));

            string url = context.TJ("url");
            string requestType = context.TJ("requesttype");
            string resultFromCall = "";
            NameList schema = new NameList();
            string nextPath = "/json";

            writer = new ResultWriter(context);

            // The request type is compared exactly and case-sensitively. A value outside the five
            // handled types makes no call and leaves resultFromCall empty.
            if (requestType.Equals("GET"))
            {
                if (!PayloadUtil.IB(context.TJ("limit")))
                {
                    // int.Parse throws on a non-numeric limit or resultsSoFar value.
                    limit = int.Parse(context.TJ("limit"));
                }
                if (!PayloadUtil.IB(context.TJ("resultsSoFar")))
                {
                    resultsSoFar = int.Parse(context.TJ("resultsSoFar"));
                }
                writer.B(this);

                try
                {
                    resultFromCall = client.m(url);
                }
                catch (ScriptException)
                {
                    failed = true;
                }

                if (!failed)
                {
                    // A single JSON object is wrapped so the writer receives an array, e.g.
                    // {"id":1} becomes [{"id":1}]. An empty or whitespace-only response makes [0]
                    // throw IndexOutOfRangeException.
                    if (resultFromCall.Trim()[0] == '{')
                    {
                        resultFromCall = "[" + resultFromCall + "]";
                    }

                    writer.F(false);
                    writer.N = true;
                    writer.o("json");
                    NameList tableSchema = new NameList();

                    // The i-th aggregatexpaths entry is paired with the i-th aggregatenames entry,
                    // so both lists must line up by index.
                    for (int y = 0; y < context.Ty("aggregatexpaths"); y++)
                    {
                        tableSchema.Y(context.Mh("aggregatexpaths", y), context.Mh("aggregatenames", y));
                    }
                    writer.E(tableSchema);

                    // Without queryById, the rows are taken from /json/value and @odata.nextLink
                    // is captured for paging. With queryById, the root /json is used and no next
                    // link is recorded.
                    if (PayloadUtil.IB(context.TJ("queryById")))
                    {
                        schema.Y("/json/[@odata.nextLink]", "__next__");
                        nextPath = "/json/value";
                    }
                }
            }
            else if (requestType.Equals("POST"))
            {
                client.E("application/json");
                client.Y(context.TJ("postdata"));
                try
                {
                    resultFromCall = client.G(url);
                }
                catch (ScriptException)
                {
                    failed = true;
                }
            }
            else if (requestType.Equals("PUT") || requestType.Equals("PATCH"))
            {
                client.E("application/json");
                client.Y(context.TJ("postdata")); 
                // For PUT and PATCH the URL is set before the call, and the single response is
                // wrapped in brackets as an array.
                client.q(url);

                try
                {
                    if (requestType.Equals("PUT"))
                    {
                        resultFromCall = "[" + client.i() + "]";
                    }else
                    {
                        resultFromCall = "[" + client.V() + "]";
                    }
                    writer.B(this);
                }
                catch (ScriptException)
                {
                    failed = true;
                }
            }
            else if (requestType.Equals("DELETE"))
            {
                try
                {
                    resultFromCall = client.C(url);
                }
                catch (ScriptException)
                {
                    failed = true;
                }
            }

            if (failed)
            {
                writer.B(this);
                writer.q(client.u());
            }
            else
            {
                // schema stays empty and nextPath stays "/json" for every request except a GET
                // without queryById.
                writer.y(resultFromCall, schema, nextPath, true);
            }
        }

        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.gL("<rsb:info                     desc='Executes a request against Hubspot.'>");
            sb.gL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            sb.gL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            sb.gL("</rsb:info>");
            return sb.ToString();
        }

        public void Configure(ConnectionInfo connection)
        {
        }


        #endregion
    }
}
