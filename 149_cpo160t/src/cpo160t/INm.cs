/*
 * Fetches query metadata as JSON from the "URL" input and streams it out as rows. The connection
 * is built from the initialization connection and ING.GetUserConnection, pointed at the metadata
 * endpoint and connected. After the attempt it is disconnected unless it reports itself secure.
 * RSBSQLDataSource then reads the web data source and maps JSON paths to the outputs domain, name,
 * fields and filters.
 */
using System;
using System.Text;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace cpo160t
{
    class INm :
        IExecuteWithLogging
    {
        protected internal bool processed = false;
        protected internal ParserNode connectionNode = null;
        protected internal int offset = 0;
        protected internal int count = 0;
        protected internal string url = "";
        
        public string GetSchemaXML()
        {
            StringBuilder schema = new StringBuilder();
            schema.Append("<rsb:info                                desc='Performs an SELECT (get) to retrieve the Query Metadata for a PreEmptive Analytics Workbench.' >");
            schema.Append(ING.NamespaceDeclaration);
            schema.Append("<input name='URL'                        desc='The URL, including query parameters, to the PreEmptive Analytics Workbench.' required=true />");
            schema.Append("<input name='User'                       desc='The user who is authenticating to the PreEmptive Analytics Workbench.' />");
            schema.Append("<input name='Password'                   desc='The password used to authenticate to the PreEmptive Analytics Workbench.' />");
            schema.Append("<input name='AuthScheme'                 desc='The authorization method to use.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='NONE' />");
            schema.Append("<output name='Domain'                    desc='The domain of the query object.' />");
            schema.Append("<output name='Name'                      desc='The name of the query object.' />");
            schema.Append("<output name='Fields#'                   desc='The fields contained within the query object.' />");
            schema.Append("<output name='Filters#'                  desc='The filters available for each field.' />");
            schema.Append("</rsb:info>");


            return schema.ToString();
        }

        public void ExecuteWithLogging(IRSBResult result)
        {
            // The URL defaults to an empty string when the input is absent.
            url = CoreUtils.EmptyOrValue(result.GetInputParam("URL"), "");
            
            PEAnalyticsDBConnectionBuilder connection = new PEAnalyticsDBConnectionBuilder(result.GetInitializationConnection(), ING.GetUserConnection(result));
            connection.setDirect(true);
            
            // A "/" is added only when the URL does not already end in one; for example, "a/b"
            // becomes "a/b/Interaction/query_metadata?format=json". An empty URL gives LastIndexOf
            // -1, which equals Length - 1, so no slash is added.
            connection.SetURL(url + (url.LastIndexOf('/') != url.Length - 1 ? "/" : "") + "Interaction/query_metadata?format=json");

            
            try
            {
                try
                {
                    connection.DoConnect();
                }
                catch (System.Exception e)
                {
                    // Any failure while connecting is rethrown as an RSBException carrying the
                    // original message.
                    throw new
                    RSBException("EvbeNiaMetadataQuery",
                      "Unable to retrieve metadata: " + CoreUtils.GetErrMsg(e)
                    );
                }
            }
            finally
            {
                // The finally block runs whether DoConnect succeeded or threw.
                if (connection.isSecure() == false)
                    connection.DoDisconnect();
            }



            // rootKeys name the top-level values, while the field and filter paths go into their
            // own key sets for the data source.
            ParseKey rootKeys = new ParseKey();
            rootKeys.Add("/json/query_metadata/domain", "domain");
            rootKeys.Add("/json/query_metadata/name", "name");

            ParseKey fieldKeys = new ParseKey();
            fieldKeys.Add("/json/query_metadata/fields/field", "fields");

            ParseKey filterKeys = new ParseKey();
            filterKeys.Add("/json/query_metadata/fields/filters", "filters");
            
            RSBSQLDataSource dataSource = new RSBSQLDataSource(result);
            dataSource.setSelectOperation(null);
            dataSource.setFieldKeys(fieldKeys);
            dataSource.setFilterKeys(filterKeys);
            dataSource.setFlatten(RSBSQLDataSource.flatten);
            dataSource.setIncludeGrouping(false);
            dataSource.setTransferColumns(false);
            // "/json/query_metadata" is passed as the root path for the result set.
            dataSource.OutputResultSet(connection.GetWebDataSource(), rootKeys, "/json/query_metadata", false);
            
        }
    }
}
