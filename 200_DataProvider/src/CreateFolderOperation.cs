/*
 * Creates one folder or a batch of folders through the Dropbox files API and reports the new
 * folders' ids as result rows. Accept builds the JSON body, in batch form when
 * ObjectPathsAggregate is non-empty, and Call posts it to the batch or single endpoint chosen by
 * m_isBatch. The response writer is attached to this object, so Initialize receives the response
 * record and gathers each field ending in metadata_id into m_metadataIds. After a 200 response,
 * Call writes each non-empty id as an Id value, with one ApplyChanges per id.
 */
using System;
using System.Text;

namespace DataProvider
{
    internal class CreateFolderOperation : IIdentified, IPageLoader
    {
        /// <summary>
        /// Kept from Accept because Call and the id output both write to this same row.
        /// </summary>
        private RequestContext m_pRow;
        /// <summary>
        /// Set by Accept and read again by Call to pick the endpoint, so Call depends on Accept
        /// having run first on this instance.
        /// </summary>
        private bool m_isBatch = false;
        private RecordList2<string> m_metadataIds = new RecordList2<string>();

        public void Accept(RequestContext pRow)
        {
            m_pRow = pRow;
            var requestBody = new JsonBody();

            bool autorename = StringUtil.ParseBoolean(pRow.Get("autorename"), false);
            bool forceasync = StringUtil.ParseBoolean(pRow.Get("forceasync"), false);
            string path = pRow.Get("path");
            string objectPaths = pRow.Get("ObjectPathsAggregate");
            m_isBatch = !StringUtil.IsNullOrEmpty(objectPaths);

            string body;
            if (m_isBatch)
            {
                // Only the batch body carries force_async; the single-folder body sends just
                // autorename and path.
                requestBody.Set("/json/autorename", StringUtil.LowerCaseOrNull(StringUtil.FormatBoolean(autorename)));
                requestBody.Set("/json/force_async", StringUtil.LowerCaseOrNull(StringUtil.FormatBoolean(forceasync)));

                // A value ending in #TEMP, tested with the flag set to true, is run as a query in
                // the session. Its path column then supplies paths[0], paths[1] and so on, in read
                // order.
                if (StringUtil.EndsWith(objectPaths, "#TEMP", true))
                {
                    ConnectionContext pConnection = (ConnectionContext) pRow.GetProperty("connection");
                    DataReaderBase pRowSet;
                    try
                    {
                        pRowSet = pConnection.GetSessionInfo().Execute(QualifiedName.Begin(objectPaths).GetAlias());
                    }
                    catch (Exception e)
                    {
                        throw new ParseException(e);
                    }

                    // When the result has no columns, no paths are written and the batch body
                    // holds only the two flags.
                    if (pRowSet.GetFieldCount() > 0)
                    {
                        int nOrd = pRowSet.GetOrdinal("path");
                        int i = 0;

                        while (pRowSet.Read())
                        {
                            string rowPath = pRowSet.GetString(nOrd);
                            requestBody.Set("/json/paths[" + i + "]", StringUtil.MakeJsonStringLiteral(rowPath));
                            i++;
                        }
                    }
                }
                else
                {
                    // Inserted without string quoting, so the aggregate is taken as JSON text
                    // already.
                    requestBody.Set("/json/paths", objectPaths);
                }

                body = requestBody.ToString();
            }
            else
            {
                // Built as text instead of through JsonBody. For autorename false and path /a, it
                // gives an object with autorename false and path "/a".
                body = "{\n" + " \"autorename\": " + StringUtil.LowerCaseOrNull(StringUtil.FormatBoolean(autorename)) + ",\n" +
                                  "    \"path\": " + StringUtil.MakeJsonStringLiteral(path) + "\n" + "}";
            }

            Call(body);
        }

        private void Call(string body)
        {
            // create a new request
            var request = new DropboxRequest(m_pRow);
            request.InitializeRequest(body, m_isBatch
                ? "https://api.dropboxapi.com/2/files/create_folder_batch"
                : "https://api.dropboxapi.com/2/files/create_folder_v2");
            request.Writer.AttachTarget(this);
            request.ExecuteRequest("post");

            if (request.Sender.GetStatusCode() == 200)
            {
                // clear all the JSON fields
                m_pRow.GetRecord().GetJsonFieldsForWriting().Clear();

                // add the Id's
                using (ItemEnumerator<string> ids = m_metadataIds.CreateEnumerator())
                {
                    // m_metadataIds is read only after ExecuteRequest returns and is filled by
                    // Initialize, so an empty list writes no Id rows.
                    while (ids.MoveNext())
                    {
                        string path = ids.Current;
                        if (!StringUtil.IsNullOrEmpty(path))
                        {
                            // write the metadata column to the results, show the ID of the returned metadata.
                            m_pRow.Set("Id", path);
                            m_pRow.ApplyChanges();
                        }
                    }
                }
            }
        }

        public string GetIdentifier()
        {
            string stringValue = null;

            return stringValue;
        }

        public void Initialize(RequestContext pRow)
        {
            AttributeCollection2 pResult = pRow.GetRecord();

            string[] jsonFields = pResult.GetJsonFields();
            foreach (string jsonField in jsonFields)
            {
                // Every field whose name ends with metadata_id adds one entry, duplicates
                // included, in the order GetJsonFields returns them.
                if (StringUtil.EndsWith(jsonField, "metadata_id", true))
                    m_metadataIds.Add(pResult.Get(jsonField));
            }
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> records)
        {
        }
    }
}
