/*
 * Deletes one path or a batch of paths through the Dropbox files API. Accept builds the body, in
 * batch form when ObjectPathsAggregate is non-empty, and DeleteFoldersBatch posts it and sets
 * success to true on HTTP 200. Batch entries come either from the rows of a query named by a value
 * ending in #TEMP, or from the aggregate text inserted as it is.
 */
using System;
using System.Text;

namespace DataProvider
{
    internal class DeleteFileOperation : IIdentified, IPageLoader
    {
        private string m_pathVal;
        /// <summary>
        /// Holds the ObjectPathsAggregate value from the row.
        /// </summary>
        private string m_pathsOrdinal;
        private ConnectionContext m_pConnection;
        private JsonBody m_body;

        public string GetIdentifier()
        {
            string stringValue = null;

            return stringValue;
        }

        public void Accept(RequestContext pRow)
        {
            m_pathVal = pRow.Get("path");
            m_pathsOrdinal = pRow.Get("ObjectPathsAggregate");
            m_pConnection = (ConnectionContext) pRow.GetProperty("connection");

            if (!StringUtil.IsNullOrEmpty((m_pathsOrdinal)))
            {
                m_body = new JsonBody();

                // This suffix test is case-sensitive; only a value ending exactly in #TEMP is run
                // as a query.
                if (m_pathsOrdinal.EndsWith("#TEMP"))
                {
                    DataReaderBase pRowSet;
                    try
                    {
                        pRowSet = m_pConnection.GetSessionInfo().Execute(QualifiedName.Begin(m_pathsOrdinal).GetAlias());
                    }
                    catch (Exception e)
                    {
                        // Query failures surface as ParseException wrapping the original
                        // exception.
                        throw new ParseException(e);
                    }

                    // When the result has no columns, no entries are written and the batch body is
                    // posted without entries.
                    if (pRowSet.GetFieldCount() > 0)
                    {
                        int nOrd = pRowSet.GetOrdinal("path");
                        int i = 0;

                        while (pRowSet.Read())
                        {
                            string rowPath = pRowSet.GetString(nOrd);
                            // Each row becomes entries[i]/path with i starting at 0, so two rows
                            // give entries[0] and entries[1].
                            m_body.Set("/json/entries[" + i + "]/path", StringUtil.MakeJsonStringLiteral(rowPath));
                            i++;
                        }

                    }
                }
                else
                {
                    m_body.Set("/json/entries", m_pathsOrdinal);
                }
                DeleteFoldersBatch(m_body.ToString(), pRow,
                    "https://api.dropboxapi.com/2/files/delete_batch");
            }
            else
            {
                // The single-path body is assembled as text, with the path quoted as a JSON string
                // literal.
                DeleteFoldersBatch("{\"path\": " + StringUtil.MakeJsonStringLiteral(m_pathVal) + "}", pRow,
                    "https://api.dropboxapi.com/2/files/delete_v2");
            }
        }


        private void DeleteFoldersBatch(string body, RequestContext pRow, string url)
        {
            // create a new request
            var request = new DropboxRequest(pRow);
            request.InitializeRequest(body, url);
            request.Writer.AttachTarget(this);
            request.ExecuteRequest("post");

            // Only status 200 writes success; any other code leaves the row as it was.
            if (request.Sender.GetStatusCode() == 200)
            {
                pRow.Set("success", "true");
                pRow.ApplyChanges();
            }
        }

        public void Initialize(RequestContext pRow)
        {
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> records)
        {
        }
    }
}
