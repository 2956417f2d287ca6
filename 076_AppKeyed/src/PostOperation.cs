/*
 * Sends an HTTP POST to create a row. QueryBuilder has already moved values on path-parameter
 * columns into the resource path. The remaining values become the JSON body through BuildJsonBody,
 * and the request goes out through Context.cx.
 */
namespace App.Keyed
{
    internal class PostOperation : OperationBase, IOperation
    {
        public void ExecuteOperation(RequestContext connection)
        {
            // Initialize context and properties
            this.Initialize(connection);
            PrepareQuery(connection);

            // Set Properties
            string url = RequestParams.KQ("hosturl") + Query.GetResourcePath();
            // The deferred filters are the inserted values that are not path parameters, so parent
            // keys are not repeated in the body.
            string requestBody = BuildJsonBody(Query.GetDeferredFilters());

            RequestParams.Pf("postdata", requestBody);
            RequestParams.Pf("url", url);
            RequestParams.Pf("requesttype", "POST");
            RequestParams.Pf("repeatElementXpath", "/json");
 
            Context.cx(new PagedRestReader(), RequestParams);
        }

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
