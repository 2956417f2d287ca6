/*
 * Runs a select as paged GET requests. The URL is the host, the resource path and the query
 * string, followed by an offset and onlyData=true. The offset and results-so-far count come from
 * the context value "rows@next" when it is present, and otherwise from the statement.
 * HandleResponse adds the statement's path-parameter columns and values to each row before
 * Context.KG.
 */
namespace App.Keyed
{
    internal class SelectOperation : OperationBase, IOperation, IResultHandler
    {
        public void ExecuteOperation(RequestContext connection)
        {
            // Initialize context and properties
            Initialize(connection);
            PrepareQuery(connection);

            // concact base URL and Schema
            string url = RequestParams.KQ("hosturl") + Query.GetResourcePath() + "?" + Query.GetQueryString();
            
            // setup paging
          
            string offset = "0";
            string resultsSoFar = "0";

            if (!StringSplitter.lt(Context.SG("rows@next")))
            {
                // The value is handed to StringSplitter.Wk with "|". Elements 0 and 1 become the
                // offset and the results-so-far count, so fewer than two elements would throw.
                string[] nextPage = StringSplitter.Wk(Context.SG("rows@next"), "|");
                offset = nextPage[0];
                resultsSoFar = nextPage[1];
            }
            else
            {
                int limit = Statement.R().s();
                // A value of -1 gives offset 0; any other value from Statement.R().s() is used as
                // the starting offset.
                offset = limit == -1 ? "0" : "" + limit;
            } 

            // add paging stuff
            url = url + "&offset=" + offset + "&onlyData=true";
            // When BuildResourcePath appended a trailing value to the path, rows are read from
            // /json rather than from /json/items.
            RequestParams.Pf("repeatElementXpath", Query.IsPathConsumed() ? "/json" : "/json/items");
            
            RequestParams.Pf("url", url);
            RequestParams.Pf("limit", "" + this.Statement.R().T());
            RequestParams.Pf("resultssofar", resultsSoFar);
            RequestParams.Pf("requesttype", "GET");
    
            Context.Ne(new PagedRestReader(), RequestParams, this);
        }

        #region Helpers


        public void HandleResponse(FilterItem channelProperties)
        {
            // The values come from the statement, not the response, so each row also carries the
            // parent keys used to build the URL.
            for (int i = 0; i < Query.GetFilters().O(); i++)
            {
                QueryBuilder.FilterClause param = Query.GetFilters().Ma(i);
                Context.cd(param.Column.j(), param.Value);
            }

            Context.KG();
        }

        #endregion

        /// <summary>
        /// Build execute reply.
        /// </summary> 
        public string BuildInfoXml()
        {
            // build reply first.
            var output = new TextBuilder();

            // info node
            output.eL("<rsb:info>");


            output.eL("</rsb:info>");

            // return response
            string returnXML = output.ToString();

            return returnXML;
        }
    }
}
