/*
 * Lists the datasets of the data project and passes the JSON reply to a parser that exposes each
 * dataset as a row. ListDatasets stores the connection, requires a DataProjectId, and reads the
 * optional all, pageToken and maxResults values. It then builds a '{project}/datasets' request
 * path and sends it through JobRequestSender over an HttpClientSession that is closed in a finally
 * block. The response goes to JsonResponseParser with mappings for the list-level fields.
 */
namespace BigQueryConnector
{
    class DatasetListOperation : QueryResponseHandler, IBigQueryActivity
    {
        #region Public Methods
        public string GetEmptyCursor()
        {
            string result = "";

            return result;
        }

        public void ListDatasets(ConnectionContext connection)
        {
            // Stored first, because the project check and CreateApiRequest below work from
            // Connection.
            Connection = connection;

            RequireDataProjectId();

            string projectId = StringUtils.BP((string)Connection.qd("DataProjectId"), "");
            // Defaults: all is true and maxResults is 1000 when the caller gives none.
            bool all = StringUtils.Bv((string)connection.qd("all"), true);
            string pageToken = StringUtils.BP((string)Connection.qd("pageToken"), "");
            string maxResults = StringUtils.BP((string)Connection.qd("maxResults"), "1000");

            IndentBuilder url = new IndentBuilder()
                .YH(StringUtils.bM(projectId))
                .YH("/datasets?all=").YH(all ? "True" : "False")
                .YH("&maxResults=").YH(StringUtils.bM(maxResults));

            // The token is added only when one was given, so the call continues from an earlier
            // page.
            if (!StringUtils.bJ(pageToken))
            {
                url.YH("&pageToken=").YH(StringUtils.bM(pageToken));
            }

            WebRequestInfo request = CreateApiRequest(url.ToString(), null);
            HttpClientSession session = new HttpClientSession(request);

            JobRequestSender sender = new JobRequestSender();
            string response = "";

            try
            {
                response = sender.Q(session);
            }
            finally
            {
                // Runs even when the send throws.
                session.Z();
            }

            // Transform datasets and map as virtual tables. 
            JsonResponseParser parser = new JsonResponseParser(Connection);
            // kind, etag and nextPageToken sit at list level and are mapped to their own columns;
            // each element under /json/datasets becomes one row.
            ConnectionProperties mappings = new ConnectionProperties();
            mappings.h("/json/kind", "List_Kind");
            mappings.h("/json/etag", "List_Etag");
            mappings.h("/json/nextPageToken", "List_NextPageToken");
            parser.f(response, mappings, "/json/datasets", true);
        }
        #endregion

        #region Constructors
        public DatasetListOperation() :
            base()
        {
        }
        #endregion
    }
}
