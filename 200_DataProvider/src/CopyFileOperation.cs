/*
 * Copies one file or a batch of files through the Dropbox files API. Accept reads the row's
 * parameters, builds a JSON body in m_pBody and passes it to CreateCopyBatchV2, which posts it and
 * marks the row successful on HTTP 200. A non-empty ObjectPathsAggregate selects the batch
 * endpoint. Its entries are either read from a query result, when the value ends in #TEMP, or
 * taken from the value as written. Otherwise from_path and to_path go to the single-copy endpoint.
 * The response writer is attached to this object, whose Initialize and ConfigureSink do nothing.
 */
using System;
using System.Text;

namespace DataProvider
{
    internal class CopyFileOperation : IIdentified, IPageLoader
    {
        private bool m_allowOwnershipTransfer;
        private bool m_autoRename;
        private string m_fromPath;
        private string m_toPath;
        private string m_objectPaths;
        internal ConnectionContext connection;
        private JsonBody m_pBody = new JsonBody();

        /// <summary>
        /// Always returns null; no identifier is produced for this operation.
        /// </summary>
        public string GetIdentifier()
        {
            string stringValue = null;

            return stringValue;
        }

        public void Accept(RequestContext pRow)
        {
            m_fromPath = pRow.Get("from_path");
            m_toPath = pRow.Get("to_path");
            // Both flags fall back to false through the default argument when the row gives no
            // usable value.
            m_autoRename = StringUtil.ParseBoolean(pRow.Get("autorename"), false);
            m_allowOwnershipTransfer = StringUtil.ParseBoolean(pRow.Get("allow_ownership_transfer"), false);
            m_objectPaths = pRow.Get("ObjectPathsAggregate");
            connection = (ConnectionContext)pRow.GetProperty("connection");

            // autorename is sent to both endpoints, and FormatBoolean's text is lower-cased so the
            // JSON carries true or false.
            m_pBody.Set("/json/autorename", StringUtil.FormatBoolean(m_autoRename).ToLower());
            if (!StringUtil.IsNullOrEmpty((m_objectPaths)))
            {
                // This suffix test is case-sensitive. The value is resolved through QualifiedName
                // and run in the session, and each returned row becomes one entries element with
                // from_path and to_path.
                if (m_objectPaths.EndsWith("#TEMP"))
                {
                    DataReaderBase pRowSet;
                    try
                    {
                        pRowSet = connection.GetSessionInfo().Execute(QualifiedName.Begin(m_objectPaths).GetAlias());
                    }
                    catch (Exception e)
                    {
                        // Any failure while running the query is rethrown wrapped in
                        // ParseException, so callers see one exception type.
                        throw new ParseException(e);
                    }

                    // A result with no columns leaves entries unset, and the batch body is then
                    // posted with only autorename.
                    if (pRowSet.GetFieldCount() > 0)
                    {
                        int nFromPathOrdinal = pRowSet.GetOrdinal("from_path");
                        int nToPathOrdinal = pRowSet.GetOrdinal("to_path");
                        int i = 0;

                        while (pRowSet.Read())
                        {
                            string fromPath = pRowSet.GetString(nFromPathOrdinal);
                            string toPath = pRowSet.GetString(nToPathOrdinal);

                            // Indices start at 0 and follow read order, so three rows produce
                            // entries[0] through entries[2], each path quoted as a JSON string
                            // literal.
                            m_pBody.Set(
                                "/json/entries[" + i + "]/from_path", StringUtil.MakeJsonStringLiteral(fromPath));
                            m_pBody.Set(
                                "/json/entries[" + i + "]/to_path", StringUtil.MakeJsonStringLiteral(toPath));
                            i++;
                        }
                    }
                }
                else
                {
                    // Unlike the per-row values, this is written without MakeJsonStringLiteral, so
                    // the aggregate is taken as JSON text already.
                    m_pBody.Set("/json/entries", m_objectPaths);
                }

                CreateCopyBatchV2(m_pBody.ToString(), pRow,
                    "https://api.dropboxapi.com/2/files/copy_batch_v2");
            }
            else
            {
                // allow_ownership_transfer is sent only on the single-copy path; the batch body
                // never carries it.
                m_pBody.Set("/json/allow_ownership_transfer", StringUtil.FormatBoolean(m_allowOwnershipTransfer).ToLower());
                m_pBody.Set("/json/from_path", StringUtil.MakeJsonStringLiteral(m_fromPath));
                m_pBody.Set("/json/to_path", StringUtil.MakeJsonStringLiteral(m_toPath));
                CreateCopyBatchV2(m_pBody.ToString(), pRow,
                    "https://api.dropboxapi.com/2/files/copy_v2");
            }
        }

        private void CreateCopyBatchV2(string body, RequestContext pRow, string url)
        {
            var request = new DropboxRequest(pRow);
            request.InitializeRequest(body, url);
            request.Writer.AttachTarget(this);
            request.ExecuteRequest("post");

            // Only status 200 sets success to true and applies the change; for any other code this
            // method writes nothing to the row.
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
