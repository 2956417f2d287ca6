/*
 * Sends an HTTP DELETE for the row picked out by the statement's WHERE conditions. Initialize and
 * PrepareQuery run first, and the resource path QueryBuilder built has its placeholders already
 * filled from path-parameter conditions. The host URL is joined to that path and the request goes
 * out through Context.cx with a PagedRestReader.
 */
namespace App.Keyed
{
    internal class DeleteOperation : OperationBase, IOperation, IResultHandler
    {
        public void ExecuteOperation(RequestContext connection)
        {
            // Initialize context and properties
            this.Initialize(connection);
            PrepareQuery(connection);


            // Set Properties
            RequestParams.Pf("url", RequestParams.KQ("hosturl") + Query.GetResourcePath());

            RequestParams.Pf("requesttype", "DELETE");
            // The repeat element is the top-level /json node, because the reply is not a paged
            // item collection.
            RequestParams.Pf("repeatElementXpath", "/json");

            Context.cx(new PagedRestReader(), RequestParams);           
        }

        /// <summary>
        /// Has no body, so nothing is written from a response here.
        /// </summary>
        public void HandleResponse(FilterItem channelProperties)
        {
                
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
