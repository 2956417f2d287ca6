/*
 * Permanently deletes one path, or each path from a query result, through the Dropbox
 * permanently_delete endpoint. Accept reads the paths value from the row. When that value is
 * empty, the row's path is used; otherwise the value is run as a query in the session and each
 * row's path is handled in turn. Unless ForceDelete is true, each path must first be found in
 * DeletedResources, or an error is raised. Each request posts a one-path body with response
 * writing turned off and sets Success to True on HTTP 200.
 */
using System;
using System.Text;

namespace DataProvider
{
    internal class PermanentDeleteOperation : IIdentified
    {
        private ConnectionContext m_pConnection;
        private bool m_forceDelete;

        public void Accept(RequestContext pRow)
        {
            string objectPaths = "ObjectPathAggregate";
            string paths = pRow.Get(objectPaths);
            m_pConnection = (ConnectionContext)pRow.GetProperty("connection");

            // ForceDelete defaults to false, so the existence check runs unless the row asks to
            // skip it.
            m_forceDelete = StringUtil.ParseBoolean(pRow.Get("ForceDelete"), false);

            // A null or empty value selects the row's single path, and no query is run.
            if (StringUtil.IsNullOrEmpty(paths))
            {
                DeleteFoldersPermanently(pRow.Get("path"), m_forceDelete, pRow);
                return;
            }
            DataReaderBase fullyQualifiedCollection;
            try
            {
                fullyQualifiedCollection = m_pConnection.GetSessionInfo().Execute(QualifiedName.Begin(paths).GetAlias());
            }
            catch (Exception e)
            {
                throw new ParseException(e);
            }
            // When the result has no columns, nothing is deleted and no error is raised.
            if (fullyQualifiedCollection.GetFieldCount() > 0)
            {
                int pathOrdinal = fullyQualifiedCollection.GetOrdinal("path");
                while (fullyQualifiedCollection.Read())
                {
                    var _path = fullyQualifiedCollection.GetString(pathOrdinal);
                    DeleteFoldersPermanently(_path, m_forceDelete, pRow);
                }
            }
        }

        private void DeleteFoldersPermanently(string path,  bool forceDelete, RequestContext pRow)
        {
            if (!forceDelete)
            {
                bool exists = false;
                // Single quotes in the path are doubled inside the SQL literal, so a'b becomes
                // 'a''b', and a null path becomes an empty literal.
                var paths = ConnectionHelpers.ReadAllRecords(
                    "SELECT Path FROM DeletedResources WHERE Path='" + (path ?? "").Replace("'", "''") + "'",
                    m_pConnection);

                foreach (var row in paths)
                {
                    // Each row is compared with the path, with the third argument set to true, and
                    // the delete request runs once for every row that matches.
                    if (StringUtil.AreEqual(row.Get("path"), path, true))
                    {
                        exists = true;
                        DeleteFoldersPermanently(path, pRow);
                    }
                }
                // When no row matches, an error stops the whole operation, so paths still waiting
                // in Accept's loop are not processed.
                if (!exists)
                {
                    throw ErrorFactory4.CreateError("500", "Path that was requested for permanent deletion was not found.", new object[0]);
                }
            }
            else
            {
                DeleteFoldersPermanently(path, pRow);
            }
        }

        private void DeleteFoldersPermanently(string path, RequestContext pRow)
        {
            var request = new DropboxRequest(pRow);
            request.InitializeRequest("{\"path\":" + StringUtil.MakeJsonStringLiteral(path) + "}",
                "https://api.dropboxapi.com/2/files/permanently_delete");
            request.Writer.AttachTarget(this);
            ((RawResponseWriter)request.Writer).SetWriteResponse(false);

            // Any HttpStatusException from the request is replaced by the same not-found error
            // used by the existence check.
            try
            {
                request.ExecuteRequest("post");
                if (request.Sender.GetStatusCode() == 200)
                {
                    pRow.Set("Success", "True");
                    pRow.ApplyChanges();
                }
            }
            catch (HttpStatusException)
            {
               throw ErrorFactory4.CreateError("500", "Path that was requested for permanent deletion was not found.", new object[0]);
            }
            
        }

        public string GetIdentifier()
        {
            string stringValue = null;

            return stringValue;
        }
    }
}
