/*
 * Downloads files stored as content documents and writes each one to a local folder, to a
 * caller-supplied stream, or to a text output column. Execute builds a query with BuildQuery and
 * runs it. For each returned row it builds a REST content URL from the server host and API
 * version, then fetches it either through DownloadToStream, which runs a ContentStreamReceiver
 * under a RequestRunner, or directly as bytes through a ResponseReader. Each row emits one result
 * with Success and, on failure, FailureMessage, unless an Id input was given, in which case a
 * failure aborts the statement. The nested receiver tracks written and acknowledged offsets so
 * that a repeated transfer skips bytes it has already committed.
 */
using System;
using System.IO;

namespace SalesforceConnector {
    internal partial class ContentDocumentDownloadOperation : IOperation
    {
        public void Execute(IStatementContext context)
        {
            string encoding = context.GetInput("encoding");
            string localPath = context.GetInput("localpath");
            string operationName = context.GetInput("operationname");
            ContentStream fileStream = (ContentStream)context.GetObject("stream:FileStream");
            ConnectionHandle connection = (ConnectionHandle)context.GetObject("connection");
            // Local file permission is checked only when a target folder is given, so stream and
            // in-memory downloads skip the check.
            if (!DataUtils.IsNullOrEmpty(localPath))
            {
                connection.CheckPermission(ConnectionFlags.LocalFileAccess, operationName);
            }
            // The server URL is reduced to its host, and the API version comes from the SOAP URL
            // suffix; both feed BuildContentUrl for every row.
            string serverUrl = GetServerBaseUrl(context);
            string apiVersion = ConnectionConfigurator.GetSoapUrlSuffix(context);

            // Output target priority: a non-empty localpath wins over a supplied stream, which
            // wins over returning the data as an output value.
            DownloadSource source = GetDownloadSource(fileStream, localPath);
            OrderSource query = BuildQuery(context, GetContentMode(operationName));
            QueryCursor cursor = null;
            try
            {
                // The query runs as a batch call, and the finally block below closes the cursor
                // even when a row fails.
                cursor = connection.GetQueryProvider().Execute(new BatchQueryCall(connection, new CommandInfo(query, 1)), new QueryParameters(), 0);
                LookupMap<string, int> columns = null;
                bool found = false;
                // With an explicit Id, any per-file error is rethrown so the statement fails;
                // without one, the error is reported in that file's row and the loop continues.
                bool failOnError = HasIdInput(context);
                while (cursor.Next())
                {
                    if (!found)
                    {
                        found = true;
                    }
                    // The column name-to-index map is built once from the first row's field list
                    // and lowercased, so lookups such as "contentdocumentid" match whatever casing
                    // the server returns.
                    if (columns == null)
                    {
                        columns = new LookupMap<string, int>();
                        FieldDescriptor2[] fields = cursor.GetFields();
                        for (int index = 0; index < fields.Length; index++)
                        {
                            columns.Put(fields[index].GetName().ToLower(), index);
                        }
                    }
                    string documentId = (string)cursor.GetValue(columns.Get("contentdocumentid"), 16);
                    // Columns are reset to "*" and FileId is set before the download, so the
                    // emitted row carries the id even when the download fails.
                    context.GetResultWriter().SetColumns("*");
                    context.SetOutput("FileId", documentId);
                    System.Exception error = null;
                    string contentUrl = BuildContentUrl(apiVersion, serverUrl, documentId);
                    try
                    {
                        switch (source)
                        {
                            // DownloadToStream closes fileStream once it has written, whether the
                            // transfer succeeded or not.
                            case DownloadSource.Stream:
                                this.DownloadToStream(context, fileStream, contentUrl);
                                break;
                            case DownloadSource.Disk:
                            {
                                // The file name is built inside localPath from the document's
                                // Title and FileExtension, then checked so that a title containing
                                // ".." or a rooted path cannot place the file outside that folder.
                                string extension = (string)cursor.GetValue(columns.Get("fileextension"), 16);
                                string title = (string)cursor.GetValue(columns.Get("title"), 16);
                                string fullPath = SalesforceDataLoader.ResolveQualifiedName(localPath, title, extension);
                                EnsureInsideFolder(localPath, fullPath);
                                // The opened file stream is handed to DownloadToStream, whose
                                // finally block closes it, so no separate close is needed here.
                                ContentStream output = (ContentStream)ContentEncoder.OpenFile(context, fullPath, 2);
                                this.DownloadToStream(context, output, contentUrl);
                                context.SetOutput("FullPath", fullPath);
                                context.SetOutput("FileName", SalesforceDataLoader.NormalizeValue(fullPath));
                                break;
                            }
                            case DownloadSource.Bytes:
                            {
                                // In-memory mode issues a plain GET with the same authorized
                                // request, and the call is closed in the finally block even when
                                // reading fails.
                                ResponseReader reader = new ResponseReader();
                                HttpCall call = new HttpCall(CreateRequest(context, contentUrl));
                                call.SetListener(reader);
                                byte[] data = null;
                                try
                                {
                                    data = reader.ReadBytes(call, "GET");
                                }
                                finally
                                {
                                    call.Close();
                                }
                                // With encoding "base64" in any case the bytes are returned as
                                // Base64 text; any other value, including empty, converts them
                                // with DataUtils.BytesToString.
                                context.SetOutput("FileData", DataUtils.EqualsIgnoreCase(encoding, "base64") ? DataUtils.ToBase64(data) : DataUtils.BytesToString(data));
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A bare throw keeps the original exception, which the outer catch then
                        // wraps into a SoapFaultException with code 500.
                        if (failOnError) {
                            throw;
                        }
                        error = ex;
                    }
                    if (error != null)
                    {
                        context.SetOutput("Success", "false");
                        context.SetOutput("FailureMessage", DataUtils.GetMessage(error));
                    }
                    else
                    {
                        context.SetOutput("Success", "true");
                    }
                    // One row is emitted per document, whether it succeeded or failed.
                    context.EmitRow();
                }
                // An empty result set is treated as an error rather than as empty output, and the
                // catch below wraps it too.
                if (!found)
                {
                    throw ErrorMessages.CreateException("500", "No available files were found for the specified inputs.", new object[0]);
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the query loop, including the not-found error above,
                // surfaces as a SoapFaultException with code 500, with the inner exception kept as
                // its cause.
                throw new SoapFaultException("500", DataUtils.GetMessage(ex), ex);
            }
            finally
            {
                if (cursor != null)
                {
                    try
                    {
                        // Close errors are swallowed so they cannot replace an exception already
                        // propagating from the try block.
                        cursor.Close();
                    }
                    catch (Exception) {}
                }
            }
        }

        /// <summary>
        /// Builds a row that holds the statement inputs plus the connection properties;
        /// GetServerBaseUrl and CreateRequest each build a fresh one on every call.
        /// </summary>
        private static IResultRow CreateConnectionRow(IStatementContext context)
        {
            IResultRow row = context.CreateRow();
            DataUtils.CopyProperties(context.GetInputs(), row, false);
            ConnectionConfigurator.BuildConnectionProperties(context, row);
            IResultRow result = row;
            return result;
        }

        private static String GetServerBaseUrl(IStatementContext context)
        {
            IResultRow settings = CreateConnectionRow(context);
            String url = settings.Get("serverurl");
            Uri parsed;
            try
            {
                parsed = new Uri(url);
                url = "https://" + parsed.GetHost();
            }
            catch (Exception) {
                throw ErrorMessages.CreateException("FileDownloadREST", "Invalid URL. URL: {0}", new object[]
                {
                    url
                });
            }
            string result = url;
            return result;
        }

        private static String BuildContentUrl(String apiVersion, String serverUrl, String fileId)
        {
            DataUtils.RequireNotEmpty(fileId, DataUtils.FormatArg("The input '{0}' is required.", "FileId"));

            String url = DataUtils.Format("{0}/services/data/v{1}/connect/files/{2}/content", new string[]
            {
                serverUrl,
                apiVersion,
                fileId
            });
            return url;
        }

        /// <summary>
        /// Every request carries the session id as a Bearer token and follows redirects; a missing
        /// SessionId input fails before any network call is made.
        /// </summary>
        private static HttpRequestBuilder CreateRequest(IStatementContext context, String url)
        {
            IResultRow settings = CreateConnectionRow(context);
            String sessionId = settings.Get("sessionid");
            DataUtils.RequireNotEmpty(sessionId, DataUtils.FormatArg("The input '{0}' is required.", "SessionId"));
            HttpRequestBuilder request = new HttpRequestBuilder(settings, QueryMetadata.GetHttpSettings(context));
            request.SetUrl(url);
            request.SetAuthorization("Bearer " + sessionId);
            request.SetAccept("application/json");
            request.SetFollowRedirects(true);
            HttpRequestBuilder result = request;
            return result;
        }

        /// <summary>
        /// Streams one file's content into output through a ContentStreamReceiver run by
        /// RequestRunner with the connection settings. Only the first collected runner error is
        /// reported. A SoapFaultException passes through unchanged, while any other failure is
        /// re-created with code 500 and keeps only its message. The finally block closes output
        /// whatever the outcome, and errors from closing it are ignored.
        /// </summary>
        private void DownloadToStream(IStatementContext context, ContentStream output, String url)
        {
            try
            {
                ContentStreamReceiver receiver = new ContentStreamReceiver(output, context, url);
                RequestRunner runner = new RequestRunner((ConnectionSettings)context.GetObject("connection"), receiver);
                runner.Run();
                ObjectList<ConnectionException> errors = runner.GetErrors();
                if (errors.GetCount() > 0)
                {
                    throw ErrorMessages.CreateException("Salesforce", DataUtils.GetMessage(errors.Get(0)), new object[0]);
                }
            }
            catch (Exception ex)
            {
                if (ex is SoapFaultException)
                {
                    throw;
                }
                throw ErrorMessages.CreateException("500", DataUtils.GetMessage(ex), new object[0]);
            }
            finally
            {
                try
                {
                    output.Close();
                }
                catch (Exception) {}
            }
        }

        private DownloadSource GetDownloadSource(ContentStream fileStream, String localPath)
        {
            DownloadSource source;
            if (!DataUtils.IsNullOrEmpty(localPath))
            {
                source = DownloadSource.Disk;
            }
            else if (fileStream != null)
            {
                source = DownloadSource.Stream;
            }
            else
            {
                source = DownloadSource.Bytes;
            }
            return source;
        }

        /// <summary>
        /// Only the operation name "downloadcontentdocument", in any case, selects LatestVersion;
        /// every other name selects AllVersions.
        /// </summary>
        private ContentMode GetContentMode(string operationName)
        {
            ContentMode mode;
            if (DataUtils.EqualsIgnoreCase(operationName, "downloadcontentdocument"))
            {
                mode = ContentMode.LatestVersion;
            }
            else
            {
                mode = ContentMode.AllVersions;
            }
            return mode;
        }

        private bool HasIdInput(IStatementContext context)
        {
            bool hasId = !DataUtils.IsNullOrEmpty(context.GetInput("id"));
            return hasId;
        }

        /// <summary>
        /// Rejects a resolved path that is neither the folder itself nor below it, comparing
        /// case-insensitively. The separator appended to the base stops sibling folders that share
        /// a prefix from passing. With folder "C:\out\" the base is "C:\out": "C:\out\a.txt"
        /// passes, while "C:\output\a.txt" fails and so does "C:\out\..\a.txt", which resolves to
        /// "C:\a.txt".
        /// </summary>
        private static void EnsureInsideFolder(String folder, String path)
        {
            String baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            String target = Path.GetFullPath(path);
            if (!String.Equals(target, baseFull, StringComparison.OrdinalIgnoreCase)
                && !target.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw ErrorMessages.CreateException("500", "The file name resolves to a path outside the local folder: " + path, new object[0]);
            }
        }

        public string GetEmptyContent()
        {
            String content = null;
            return content;
        }

        /// <summary>
        /// Always queries ContentVersion for ContentDocumentId, Title and FileExtension, and always
        /// ends with IsLatest = true, so each matching document yields its latest version.
        /// LatestVersion mode filters on Id and Title when they are given and otherwise returns
        /// every latest version. The other mode needs either an Id or an ObjectId, and for an
        /// ObjectId the linked documents are looked up first.
        /// </summary>
        private OrderSource BuildQuery(IStatementContext context, ContentMode mode)
        {
            string id = context.GetInput("id");
            OrderSource query = OrderSource.Parse("SELECT ContentDocumentId,Title,FileExtension FROM ContentVersion");
            if (mode == ContentMode.LatestVersion)
            {
                string title = context.GetInput("Title");
                if (!DataUtils.IsNullOrEmpty(id))
                {
                    query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("ContentDocumentId")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, id)))));
                }
                if (!DataUtils.IsNullOrEmpty(title))
                {
                    query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("Title")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, title)))));
                }
            }
            else if (DataUtils.IsNullOrEmpty(id))
            {
                // Without an Id, ObjectId is mandatory; it is checked before the link query, so a
                // missing value throws directly rather than as a ServiceException.
                String objectId = context.GetInput("objectId");
                DataUtils.RequireNotEmpty(objectId, "The input 'ObjectId' is required when LightningMode = true.");

                // Finds the document ids linked to the object through ContentDocumentLink, then
                // restricts the main query to them with an IN list.
                OrderSource linkQuery = OrderSource.Parse("SELECT ContentDocumentId FROM ContentDocumentLink");
                linkQuery.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("Linkedentityid")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, objectId)))));
                ConnectionHandle connection = (ConnectionHandle)context.GetObject("connection");
                QueryCursor cursor = null;
                try
                {
                    cursor = connection.GetQueryProvider().Execute(new BatchQueryCall(connection, new CommandInfo(linkQuery, 1)), new QueryParameters(), 0);
                    BatchList<Expression> documentIds = new BatchList<Expression>();
                    while (cursor.Next())
                    {
                        documentIds.Add(new ConstantExpression(NullHandling.Text, (string)cursor.GetObject(0)));
                    }
                    // No linked documents means nothing to download, so this fails early; the
                    // catch below wraps it, like any query error, in a ServiceException.
                    if (documentIds.GetCount() == 0)
                    {
                        throw ErrorMessages.CreateException("500", "No available files were found for the specified inputs.", new object[]
                        {
                            objectId
                        });
                    }
                    query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("ContentDocumentId")), ComparisonOperator.In, (Expression)(new ListLiteral(documentIds.ToArray(typeof(Expression))))));
                }
                catch (Exception ex)
                {
                    throw new ServiceException(ex);
                }
                finally
                {
                    if (cursor != null)
                    {
                        try
                        {
                            // Close failures are ignored so they do not mask an earlier exception.
                            cursor.Close();
                        }
                        catch (Exception) {}
                    }
                }
            }
            else
            {
                query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("ContentDocumentId")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, id)))));
            }
            // This filter is added in both modes, after the mode-specific filters.
            query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("IsLatest")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Boolean, "true")))));
            OrderSource result = query;
            return result;
        }

      /// <summary>
      /// Receives the HTTP response callbacks for one download and writes the data chunks to
      /// output. It ignores every structural callback and records the first nonzero error code. It
      /// uses lastOffset, committedOffset and resumeState so that when Run is repeated after a
      /// partial transfer, bytes up to the last acknowledged offset are not written twice.
      /// </summary>
      internal sealed class ContentStreamReceiver
      : IResultSource, ResponseReaderBase, IHttpResponseListener
      {

         public ContentStreamReceiver(ContentStream output, IStatementContext context, String url)
         {
            this.url = url;
            this.context = context;
            this.output = output;
         }

         /// <summary>
         /// Resets the replay state, sends the authorized request with this object as its listener,
         /// and closes the call; only after that does it throw any error captured by the callbacks.
         /// </summary>
         public void Run()
         {
            ResetPosition();
            HttpRequestBuilder request = CreateRequest(this.context, url);
            HttpCall call = new HttpCall(request);
            call.SetListener(this);
            try
            {
               call.Execute();
            }
            finally
            {
               call.Close();
            }
            if (this.error != null)
            {
               throw this.error;
            }
         }

         public ObjectList<IResultRow> GetResult()
         {
            ObjectList<IResultRow> result = null;
            return result;
         }

         /// <summary>
         /// Keeps a SoapFaultException as it is and wraps any other exception with code 500; it
         /// overwrites any error stored earlier.
         /// </summary>
         private void SetError(System.Exception ex)
         {
            this.error = (ex is SoapFaultException ? (SoapFaultException)ex : new SoapFaultException("500", DataUtils.GetMessage(ex)));
         }

         /// <summary>
         /// lastOffset restarts at -1 on every run; resumeState becomes 1 (replaying) if some chunk
         /// was acknowledged in an earlier run, and 0 (write everything) otherwise.
         /// </summary>
         private void ResetPosition()
         {
            this.lastOffset = -1L;
            int state;
            if (this.committedOffset == -1L)
            {
               state = 0;
            }
            else
            {
               state = 1;
            }
            this.resumeState = state;
         }

         /// <summary>
         /// Write failures are stored instead of thrown, so OnData skips the following chunks and
         /// Run reports the error once the call ends.
         /// </summary>
         private void WriteBytes(byte[] buffer, int offset, int count)
         {
            try
            {
               output.Write(buffer, offset, count);
            }
            catch (Exception ex)
            {
               SetError(ex);
            }
         }

         /// <summary>
         /// The structural parser callbacks below carry nothing a raw file download needs, so they
         /// are left empty.
         /// </summary>
         public void OnStart(int index, string name)
         {
         }

         public void OnHeader(string name, int index, string value)
         {
         }

         public void OnElementEnd(int index, string name)
         {
         }

         public void OnAttribute(int index, string name, string value)
         {
         }

         public void OnFlags(string name, bool[] flags)
         {
         }

         public void OnRecordStart(string name, string ns, string prefix, string path, string value, bool isEmpty)
         {
         }

         public void OnBinaryRecord(byte[] data, string name, string ns, string path, bool[] flags)
         {
         }

         public void OnText(string text)
         {
         }

         public void OnRecordIndex(int index)
         {
         }

         public void OnNamedValue(string name, int index, string value)
         {
         }

         public void OnKeyValue(string key, string value)
         {
         }

         /// <summary>
         /// Code 0 is ignored, and only the first nonzero code is kept.
         /// </summary>
         public void OnErrorCode(int code, string message)
         {
            if (code != 0 && this.error == null)
            {
               this.error = new SoapFaultException(DataUtils.IntToString(code), message);
            }
         }

         /// <summary>
         /// Only chunks of kind 1 are written, and nothing is written after an error. In replay
         /// state, chunks whose offset does not pass committedOffset are skipped. The first chunk
         /// that does pass has only its last (offset - committedOffset) bytes written, and then
         /// normal writing resumes. For example, with committedOffset 100, offset 120 and a 50-byte
         /// chunk, start is 30 and the final 20 bytes are written.
         /// </summary>
         public void OnData(int kind, long offset, int length, byte[] data)
         {
            if (kind != 1 || this.error != null)
            {
               return;
            }
            try
            {
               if (this.resumeState == 0)
               {
                  WriteBytes(data, 0, data.Length);
               }
               else
               {
                  if (offset > this.committedOffset)
                  {
                     int start = data.Length - (int)(offset - this.committedOffset);
                     WriteBytes(data, start, data.Length - start);
                     this.resumeState = 0;
                  }
               }
               // The offset is recorded even for skipped chunks, so an acknowledgement always
               // refers to the newest chunk seen.
               this.lastOffset = offset;
            }
            catch (Exception ex)
            {
               SetError(ex);
            }
         }

         /// <summary>
         /// Moves committedOffset forward to the last seen offset and never backward, so a late or
         /// repeated acknowledgement cannot lower it.
         /// </summary>
         public void OnChunkAcknowledged(int index)
         {
            if (this.committedOffset < this.lastOffset)
            {
               this.committedOffset = this.lastOffset;
            }
         }

         private SoapFaultException error = null;
         /// <summary>
         /// Offset of the most recent data chunk seen in the current run, or -1 before any chunk
         /// arrives.
         /// </summary>
         private long lastOffset = -1L;
         /// <summary>
         /// Highest acknowledged offset across runs; -1 means nothing has been acknowledged yet,
         /// which makes ResetPosition choose the write-everything state.
         /// </summary>
         private long committedOffset = -1L;
         private readonly String url;
         private readonly IStatementContext context;
         private readonly ContentStream output;
         /// <summary>
         /// 0 writes each chunk whole; 1 skips data up to committedOffset.
         /// </summary>
         private int resumeState;
      }
    }
}
