/*
 * Checks the connection by sending one GET for the opportunities collection with limit=1, after
 * Initialize has enforced the required connection parameters. Unlike the other operations it sends
 * through connection.cw, and it needs no statement or PrepareQuery.
 */
namespace App.Keyed
{
    internal class TestConnectionOperation : OperationBase, IOperation
    {
        public void ExecuteOperation(RequestContext connection)
        {
            this.Initialize(connection);

            string href = RequestParams.KQ("hosturl") + "/salesApi/resources/latest/opportunities?limit=1";

            RequestParams.Pf("requesttype", "GET"); 
            RequestParams.Pf("repeatelementxpath", "/json/items");

            RequestParams.Pf("url", href);

            connection.cw(new PagedRestReader(), RequestParams);
        }

        public string BuildInfoXml()
        {
            string returnXML = "";
            
            return returnXML;
        }

    }


}
