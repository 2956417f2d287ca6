/*
 * Uploads files as ContentVersion records, then either reports each version's ContentDocumentId or
 * links the documents to the given object ids. Run picks the input: several temp-table rows merged
 * into one indexed parameter row, a single row handed to a ContentVersionUpload, or one file taken
 * from Base64Data, the Content stream or FullPath and sent through a CreateOperation. This
 * instance is the listener for those operations. In CollectVersion, a single created version has
 * its document id looked up at once; in batch mode, the first row's XMLBatchContent starts one
 * CreateOperation and the returned ids are gathered for TransformIds. ProcessFinished writes the
 * output rows.
 */
using System;

namespace SalesforceConnector
{
    internal class ContentVersionUploader : SalesforceDataLoader, IOperation, IBulkResultListener
    {
        /// <summary>
        /// Chooses the branch CollectVersion takes and whether TransformIds runs; Run sets it
        /// before any upload starts.
        /// </summary>
        private bool isBatch = false;
        /// <summary>
        /// Set on the first batch row, so only one CreateOperation is started from XMLBatchContent.
        /// </summary>
        private bool prepared = false;
        /// <summary>
        /// Comma-separated quoted version ids such as '068A','068B', built by CollectVersion for
        /// the IN clause in TransformIds.
        /// </summary>
        internal SqlBuilder contentVersionIds = new SqlBuilder();
        /// <summary>
        /// Maps each ContentVersion id to its ContentDocumentId; ProcessFinished and
        /// doCreateDocumentLink enumerate it.
        /// </summary>
        internal LookupMap<string, string> documentIdsByVersion = new LookupMap<string, string>();

        public void Run(IStatementContext context)
        {
            string name = context.Dx("operationName");
            ConnectionHandle connection = (ConnectionHandle)context.DZ("connection");
            connection.q(context.Dx("ConstraintType"), name);
            IResultRow[] array = new IResultRow[0];
            // A failed temp-table read is swallowed and leaves the empty array, so Run falls back
            // to the row from context.xa().
            try
            {
                array = connection.wb().H(context.Dx("ContentDocumentTempTable"));
            }
            catch (Exception)
            {
            }

            IResultRow requestParameters = context.xa();
            if (array.Length == 1)
            {
                requestParameters = array[0];
            }
            // Each temp-table row's columns are copied into one row under index num, so row 2's
            // Title becomes value 2 of the Title column.
            if (array.Length > 1)
            {
                isBatch = true;
                IResultRow requestParameters2 = context.xN();
                for (int num = 0; num < array.Length; num++)
                {
                    IResultRow fileSystemEntry = array[num];
                    // Any row naming a folder or file path triggers the connection.q call with
                    // ConnectionFlags.T, as the single FullPath case does below.
                    if (fileSystemEntry.Ra("folderpath") > 0 || fileSystemEntry.Ra("fullpath") > 0)
                    {
                        connection.q(ConnectionFlags.T, name);
                    }
                    string[] columns = fileSystemEntry.xl();
                    foreach (string text in columns)
                    {
                        requestParameters2.ww(text, fileSystemEntry.RP(text), num);
                    }
                }
                // Initialize runs before the upload; CollectVersion and the steps below use
                // requestSettings and serviceContext.
                Initialize(context);
                ((ExecutionHost)context).wS(new ContentVersionUpload(), requestParameters2, this);
                // TransformIds turns the version ids that CollectVersion gathered during the
                // upload into ContentDocumentIds with one query.
                TransformIds(context, requestSettings);
                // ProcessFinished checks requestSettings, not requestParameters2, for objectId, so
                // when objectId is present the batch parameters are first passed to DataUtils.hv
                // with requestSettings.
                if (requestParameters2.Ra("objectId") > 0)
                {
                    DataUtils.hv(requestParameters2, requestSettings, false);
                }
                ProcessFinished(context);
            }
            else
            {
                // Folder, path or base64data inputs, as tested by Ra, send the single parameter
                // row through the same ContentVersionUpload path, with isBatch set so
                // CollectVersion collects ids.
                if (requestParameters.Ra("folderpath") > 0 || requestParameters.Ra("fullpath") > 1 || requestParameters.Ra("base64data") > 1)
                {
                    if (requestParameters.Ra("folderpath") > 0 || requestParameters.Ra("fullpath") > 0)
                    {
                        connection.q(ConnectionFlags.T, name);
                    }
                    isBatch = true;
                    Initialize(context);
                    ((ExecutionHost)context).wS(new ContentVersionUpload(), requestParameters, this);
                    TransformIds(context, requestSettings);
                    ProcessFinished(context);
                }
                else
                {
                    ContentStream queryStream = (ContentStream)context.DZ("stream:Content");
                    string b;
                    string arg;
                    string extension;
                    // Sources are tried in order: Base64Data with Title and FileExtension, then
                    // the Content stream with Title and FileExtension, then the file at FullPath.
                    if (!DataUtils.sg(requestParameters.RP("base64data")) && !DataUtils.sg(requestParameters.RP("title")) && !DataUtils.sg(requestParameters.RP("fileextension")))
                    {
                        b = requestParameters.RP("base64data");
                        arg = requestParameters.RP("title");
                        extension = requestParameters.RP("fileextension");
                    }
                    else
                    {
                        if (queryStream != null && !DataUtils.sg(requestParameters.RP("title")) && !DataUtils.sg(requestParameters.RP("fileextension")))
                        {
                            b = DataUtils.Lt(DataUtils.k(queryStream));
                            arg = requestParameters.RP("title");
                            extension = requestParameters.RP("fileextension");
                        }
                        else
                        {
                            if (DataUtils.sg(requestParameters.RP("fullpath")))
                            {
                                // Reached when neither complete set of inputs is given and
                                // FullPath is empty too.
                                throw new ServiceException("You must specify either the Base64Data, Title and the FileExtension or the FullPath to the file.");
                            }
                            connection.q(ConnectionFlags.T, name);
                            string textValueSafe = requestParameters.RP("fullpath");
                            LocalFile fileClient = new LocalFile(textValueSafe);
                            if (!fileClient.e())
                            {
                                throw new ServiceException("Could not locate the file specified in the FullPath.");
                            }
                            // The extension is the text after the last dot, lower-cased: a name of
                            // report.PDF gives pdf.
                            arg = fileClient.U();
                            extension = StringHelper.J(arg, arg.LastIndexOf('.') + 1, arg.Length).ToLower();
                            // Without a Title, the file name minus its last extension is used, so
                            // report.PDF becomes report; a name with no dot is kept whole.
                            if (DataUtils.sg(requestParameters.RP("title")))
                            {
                                arg = arg.LastIndexOf(".") < 0 ? arg : StringHelper.J(arg, 0, arg.LastIndexOf("."));
                            }
                            else
                            {
                                arg = requestParameters.RP("title");
                            }
                            b = DataUtils.Lt(ContentEncoder.m(context, textValueSafe, 2));
                        }
                    }
                    Initialize(context);
                    // With isBatchUpload true, the encoded file is only written as an output row
                    // with title, versiondata and pathonclient, and nothing is created here.
                    if (!DataUtils.sg(requestParameters.RP("isBatchUpload")) && DataUtils.Ar(requestParameters.RP("isBatchUpload"), true))
                    {
                        context.Fj("title", arg);
                        context.Fj("versiondata", b);
                        context.Fj("pathonclient", arg + "." + extension);
                        context.xI();
                    }
                    else
                    {
                        // Otherwise a ContentVersion CreateOperation is built on a new row filled
                        // by DataUtils.hv from the request settings; each field gets a new: value
                        // and a datatype: of String.
                        IResultRow iFileSystemEntry = context.xN();
                        DataUtils.hv(requestSettings, iFileSystemEntry, false);
                        iFileSystemEntry.FZ("timeout", "0");
                        iFileSystemEntry.FZ("objectname", "ContentVersion");
                        iFileSystemEntry.FZ("new:title", arg);
                        iFileSystemEntry.FZ("datatype:title", "String");
                        iFileSystemEntry.FZ("new:versiondata", b);
                        iFileSystemEntry.FZ("datatype:versiondata", "String");
                        iFileSystemEntry.FZ("new:pathonclient", arg + "." + extension);
                        iFileSystemEntry.FZ("datatype:pathonclient", "String");
                        iFileSystemEntry.FZ("new:description", requestParameters.RP("description"));
                        iFileSystemEntry.FZ("datatype:description", "String");
                        ((ExecutionHost)context).wS(new CreateOperation(), iFileSystemEntry, this);
                        // isBatch is false here, so CollectVersion resolves the created version's
                        // document id during the create, and ProcessFinished can output or link
                        // it.
                        ProcessFinished(context);
                    }
                }
            }
        }

        private void ResolveContentDocumentId(IStatementContext context, IResultRow requestParameters, string contentVersionID)
        {
            // Single quotes in the id are doubled so the value stays inside its SOQL string
            // literal, e.g. a'b becomes a''b.
            string sqlText = DataUtils.TT("SELECT ContentDocumentId FROM ContentVersion WHERE Id = '{0}'", contentVersionID.Replace("'", "''"));
            requestParameters.FZ("query", sqlText);
            IResultRow[] spImmediate = context.FP(new SelectQueryOperation(), requestParameters);
            // Only the first result row is read, and an empty document id adds nothing to the map.
            if (!DataUtils.sg(spImmediate[0].RP("contentDocumentId")))
            {
                documentIdsByVersion.Store(contentVersionID, spImmediate[0].RP("contentDocumentId"));
            }
        }

        private void TransformIds(IStatementContext context, IResultRow requestParameters)
        {
            // Skipped outside batch mode, where ids were resolved one by one, and when no ids were
            // collected, which would leave the IN list empty.
            if (!this.isBatch || this.contentVersionIds.X() <= 0)
            {
                return;
            }
            string sqlText = DataUtils.TT("SELECT Id, ContentDocumentId FROM ContentVersion WHERE Id IN ({0})", this.contentVersionIds.ToString());
            requestParameters.FZ("query", sqlText);
            IResultRow[] array = context.FP(new SelectQueryOperation(), requestParameters);
            // Each returned row adds one version-to-document entry.
            for (int num = 0; num < array.Length; num++)
            {
                documentIdsByVersion.Store(array[num].RP("Id"), array[num].RP("contentDocumentId"));
            }
        }

        private void ProcessFinished(IStatementContext context)
        {
            context.DT("*");
            // With an objectId the documents are linked to records and the link ids are output;
            // otherwise each version gets one row with Id and ContentDocumentId.
            if (requestSettings.Ra("objectId") > 0)
            {
                doCreateDocumentLink(context, requestSettings);
            }
            else
            {
                foreach (string current in DataUtils.ui<string, string>(documentIdsByVersion))
                {
                    context.Fj("Id", current);
                    context.Fj("ContentDocumentId", documentIdsByVersion.t(current));
                    context.xI();
                }
            }
        }

        public void CollectVersion(IResultRow rowData)
        {
            // Outside batch mode each returned row is one created version, looked up at once; rows
            // without an id are ignored.
            if (!this.isBatch)
            {
                if (DataUtils.sg(rowData.RP("id")))
                {
                    return;
                }
                ResolveContentDocumentId(serviceContext, requestSettings, rowData.RP("id"));
            }
            else
            {
                // The first batch row carries the XMLBatchContent from ContentVersionUpload.
                // prepared is set before the nested CreateOperation, so rows it sends back to this
                // same listener skip this block and are only collected as ids.
                if (!prepared)
                {
                    this.prepared = true;
                    requestSettings.FZ("timeout", "0");
                    requestSettings.FZ("objectname", "ContentVersion");
                    requestSettings.FZ("XMLBatchContent", rowData.RP("XMLBatchContent"));
                    ((ExecutionHost)serviceContext).wS(new CreateOperation(), requestSettings, this);
                }
                if (DataUtils.sg(rowData.RP("id")))
                {
                    return;
                }
                // A comma goes before every id but the first, giving '068A','068B'.
                if (this.contentVersionIds.X() > 0)
                {
                    this.contentVersionIds.Rb(",");
                }
                // Quotes are doubled so an id cannot end its literal early.
                this.contentVersionIds.Rb("'" + rowData.RP("id").Replace("'", "''") + "'");
            }
        }

        private void doCreateDocumentLink(IStatementContext context, IResultRow requestParameters)
        {
            // fileSystemEntry is filled from the request parameters by DataUtils.hv, so the
            // indexed objectId values can be read from it below.
            IResultRow fileSystemEntry = context.xN();
            DataUtils.hv(requestParameters, fileSystemEntry, false);
            int num = 0;
            ObjectList<SalesforceDataLoader.UploadEntry> list = new ObjectList<SalesforceDataLoader.UploadEntry>();
            // The n-th document in enumeration order is linked to objectId value n with share type
            // I, so the objectId values must line up with the uploaded files.
            foreach (string current in DataUtils.ui<string, string>(documentIdsByVersion))
            {
                AddUploadEntry(list, "Contentdocumentid", documentIdsByVersion.t(current), num);
                AddUploadEntry(list, "Linkedentityid", fileSystemEntry.Fb("objectId", num), num);
                AddUploadEntry(list, "Sharetype", "I", num);
                num++;
            }
            // All entries go to a single CreateOperation as XML batch content for
            // ContentDocumentLink.
            fileSystemEntry.FZ("XMLBatchContent", BuildSObjectsXml(list, "ContentDocumentLink"));
            fileSystemEntry.FZ("objectname", "ContentDocumentLink");
            fileSystemEntry.FZ("timeout", "0");
            IResultRow[] array = context.FP(new CreateOperation(), fileSystemEntry);
            // A create that returns no rows is treated as a failure.
            if (array.Length == 0)
            {
                throw new ServiceException("Unexpected error. Could not create the documentLink. Please make sure you specified correct inputs, otherwise contact our support team.");
            }
            // Each created link's id becomes its own output row.
            for (num = 0; num < array.Length; num++)
            {
                context.Fj("Id", array[num].RP("id"));
                context.xI();
            }
        }

        public string GetLabel()
        {
            // Always returns null.
            string tableName = null;
            return tableName;
        }
    }
}
