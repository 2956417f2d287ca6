/*
 * MoveResource moves Dropbox files or folders. A single from_path and to_path pair goes to
 * move_v2, and ObjectPathsAggregate, when given, goes to move_batch_v2. Batch entries come from a
 * #TEMP session table with from_path and to_path columns, or are inserted as given. Accept builds
 * the shared JSON body, and moveFiles posts it and reports success only on status 200.
 * RenameResource runs this class with its own input.
 */
using System;

namespace DataProvider
{
    class MoveResource : IIdentified, IPageLoader

    {
		/// <summary>
		/// Built up by Accept and serialized once for the request.
		/// </summary>
		private JsonBody json = new JsonBody();

        private bool allowOwnershipTransfer;
        private bool autoRename;
        private string fromPath;
        private string toPath;
        private string objectPathsAggregate;
        private ConnectionContext connection;
		
        public string GetIdentifier()
        {
            string target = null;
            return target;
        }

        public void Accept(RequestContext ctx)
        {
            fromPath = ctx.La("from_path");
            this.toPath = ctx.La("to_path");
            autoRename = StringUtil.tX(ctx.La("autorename"), false);
            allowOwnershipTransfer = StringUtil.tX(ctx.La("allow_ownership_transfer"), false);
            this.objectPathsAggregate = ctx.La("ObjectPathsAggregate");
            connection = (ConnectionContext)ctx.Lk("connection");

            // Both flags are always sent, lowercased, for example true or false.
            json.U("/json/allow_ownership_transfer", StringUtil.vI(allowOwnershipTransfer).ToLower());
            json.U("/json/autorename", StringUtil.vI(autoRename).ToLower());

            if (!StringUtil.vO(this.objectPathsAggregate))
            {
                // A name ending in #TEMP is read as a session temp table through
                // GetSessionInfo().F on its alias, and a lookup failure is rethrown as
                // ParseException.
                if (this.objectPathsAggregate.EndsWith("#TEMP"))
                {
                    DataReaderBase temp;
                    try
                    {
                        temp = connection.GetSessionInfo().F(QualifiedName.Begin(this.objectPathsAggregate).GetAlias());
                    }
                    catch (Exception exc)
                    {
                        throw new ParseException(exc);
                    }

                    if (temp.GetFieldCount() > 0)
                    {
                        int fromPathIndex = temp.GetOrdinal("from_path");
                        int toPathIndex = temp.GetOrdinal("to_path");

                        // Each row j adds entries[j], so rows (/a.txt, /b/a.txt) and (/c, /d/c)
                        // give entries[0] and entries[1]. A table with no fields adds no entries.
                        for (int j = 0; temp.Read(); ++j)
                        {
                            string prop1val = temp.GetString(fromPathIndex);
                            string prop2val = temp.GetString(toPathIndex);
                            json.U("/json/entries[" + j + "]/from_path", "\"" + EscapeJson(prop1val) + "\"");
                            json.U("/json/entries[" + j + "]/to_path", "\"" + EscapeJson(prop2val) + "\"");
                        }
                    }
				}
                else
                {
                    // Any other value goes into /json/entries as is, so it must already be a JSON
                    // array of entry objects.
                    json.U("/json/entries", this.objectPathsAggregate);
                }
                moveFiles(json.ToString(), ctx, "https://api.dropboxapi.com/2/files/move_batch_v2");
            }
            else
            {
                // Single moves escape and quote both paths, so a"b is sent as "a\"b".
                json.U("/json/from_path", "\"" + EscapeJson(fromPath) + "\"");
                json.U("/json/to_path", "\"" + EscapeJson(this.toPath) + "\"");
                moveFiles(json.ToString(), ctx, "https://api.dropboxapi.com/2/files/move_v2");
            }
        }

        private void moveFiles(string json, RequestContext ctx, string endpoint)
        {
            DropboxRequest restEx = new DropboxRequest(ctx);
            restEx.InitializeRequest(json, endpoint);
            restEx.Writer.AttachTarget(this);
            restEx.ExecuteRequest("post");

            // No success output is written for other status codes. Exceptions from ExecuteRequest
            // propagate, since nothing here catches them.
            if (restEx.Sender.GetStatusCode() == 200)
            {
                ctx.hS("success", "true");
                ctx.Oh();
            }
		}

        /// <summary>
        /// Backslashes are escaped before quotes, so the added backslashes are not doubled again.
        /// C:\x"y becomes C:\\x\"y, and null returns null.
        /// </summary>
        private static string EscapeJson(string s)
        {
            if (s == null) return s;
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

		public void Initialize(RequestContext ctx)
        {}
		
        public void ConfigureSink(RecordList2<AttributeCollection2> ctx)
        {}
    }
}
