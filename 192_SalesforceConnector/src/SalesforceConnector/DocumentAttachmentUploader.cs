/*
 * Uploads a file as a Document or an Attachment record, depending on whether the operation name
 * matches UploadDocument. Run reads optional temp-table rows and routes the request. Attachment
 * uploads in LightningMode are handed to ContentVersionUploader. Folder, object or path inputs and
 * multi-row input go to a DocumentUpload or AttachmentUpload. Any other request builds one
 * CreateOperation from the Content stream, Base64Data or FullPath. The instance listens to these
 * operations: before SetupQueryOrDocumentIDs sets prepared, CollectRow stores rows for the single
 * create; afterwards the first row starts one CreateOperation from its XMLBatchContent, and later
 * ids are gathered in linkedIDs and output one per row.
 */
using System;

namespace SalesforceConnector
{
    internal class DocumentAttachmentUploader : SalesforceDataLoader, IOperation, IBulkResultListener
    {
        /// <summary>
        /// Switches CollectRow from storing single-create results to batch handling; set in
        /// SetupQueryOrDocumentIDs before the upload runs.
        /// </summary>
        private bool prepared = false;
        /// <summary>
        /// Ensures only one CreateOperation is started from XMLBatchContent.
        /// </summary>
        private bool batchStarted = false;
        /// <summary>
        /// Comma-terminated list of created ids, such as a,b, which SetDataStoringColumn splits
        /// again.
        /// </summary>
        private string linkedIDs = "";
        /// <summary>
        /// Document or Attachment; CollectRow uses it as the object name of the batch create.
        /// </summary>
        private string objectName = "";

        public void Run(IStatementContext context)
        {
            Initialize(context);
            string fileBase64;
            string fileName;
            string operationName = context.Dx("operationname");
            global::OperationKind operationType = GetOperationType(operationName);
            objectName = operationType == global::OperationKind.Document ? "Document" : "Attachment";

            if (connectionInfo is ConnectionHandle)
            {
                ((ConnectionHandle)connectionInfo).q(context.Dx("ConstraintType"), operationName);
            }

            bool isBatch = false;
            IResultRow[] tempTables = new IResultRow[0];
            // A failed temp-table read is swallowed, leaving no rows and isBatch false, so
            // requestSettings stays as it is.
            try
            {
                tempTables = ((ConnectionHandle)connectionInfo).wb().H(context.Dx(operationType == global::OperationKind.Document ? "DocumentTempTable" : "AttachmentTempTable"));
                isBatch = tempTables.Length > 1;
            }
            catch (Exception) { }

            // A single temp-table row replaces requestSettings as the input row.
            if (tempTables.Length == 1)
            {
                requestSettings = tempTables[0];
            }

            bool lightningMode = DataUtils.Ar(requestSettings.RP("LightningMode"), false);

            // Attachments in LightningMode are created as ContentVersion files instead: the
            // attachment temp-table name is passed on under ContentDocumentTempTable, the input
            // ContentVersionUploader reads its temp table name from.
            if (lightningMode && operationType == global::OperationKind.Attachment)
            {
                requestSettings.FZ("ContentDocumentTempTable", requestSettings.RP("AttachmentTempTable"));
                context.FK(new ContentVersionUploader(), requestSettings);
                return;
            }

            // Folder, object or path inputs, as tested by Ra, or several temp-table rows send the
            // upload through DocumentUpload or AttachmentUpload.
            if (requestSettings.Ra("folderid") > 1 || requestSettings.Ra("folderpath") > 0
                || requestSettings.Ra("objectid") > 1
                || requestSettings.Ra("fullpath") > 1
                || isBatch)
            {
                IResultRow requestParameters = requestSettings;
                // Each row's columns are merged into one row under its row index, e.g. row 1's
                // Name becomes value 1 of Name. The do-while body runs at least once, which holds
                // because isBatch means two or more rows.
                if (isBatch)
                {
                    requestParameters = context.xN();
                    int tablesIndex = 0;
                    do
                    {
                        string[] permittedColumns = tempTables[tablesIndex].xl();
                        foreach (var permittedColumn in permittedColumns)
                        {
                            requestParameters.ww(permittedColumn, tempTables[tablesIndex].RP(permittedColumn), tablesIndex);
                        }
                        tablesIndex++;
                    }
                    while (tablesIndex < tempTables.Length);
                }

                SetupQueryOrDocumentIDs(context, operationType, requestParameters);
                return;
            }

            ContentStream fileStream = (ContentStream)context.DZ("stream:Content");

            // Without a stream, a Document needs FolderId and an Attachment needs ObjectId before
            // any other input is checked.
            if (fileStream == null)
            {
                if (DataUtils.sg(requestSettings.RP("FolderId")) && operationType == global::OperationKind.Document)
                {
                    throw new ServiceException(DataUtils.TT("The input '{0}' is required.", "FolderId"));
                }
                if (DataUtils.sg(requestSettings.RP("ObjectId")) && operationType == global::OperationKind.Attachment)
                {
                    throw new ServiceException(DataUtils.TT("The input '{0}' is required.", "ObjectId"));
                }
            }
            // Documents take their file name from Name, attachments from FileName.
            string nameRefcol = operationType == global::OperationKind.Document ? "Name" : "FileName";

            if (fileStream != null && !DataUtils.sg(requestSettings.RP(nameRefcol)))
            {
                // Only Document uploads can reach this check with LightningMode true, since
                // LightningMode attachments returned above.
                if (lightningMode)
                {
                    throw new ServiceException("When 'LightningMode' is set to true, you must specify the 'FullPath' instead of 'Content' and the '" + nameRefcol + "'.'");
                }
                fileBase64 = DataUtils.Lt(DataUtils.k(fileStream));
                fileName = requestSettings.RP(nameRefcol);
            } else if (!DataUtils.sg(requestSettings.RP("base64data")) && !DataUtils.sg(requestSettings.RP(nameRefcol)))
            {
                if (lightningMode)
                {
                    throw new ServiceException("When 'LightningMode' is set to true, you must specify the 'FullPath' instead of 'Base64Data' and the '" + nameRefcol + "'.'");
                }
                fileBase64 = requestSettings.RP("base64data");
                fileName = requestSettings.RP(nameRefcol);
            }
            else
            {
                string filePath = requestSettings.RP("FullPath");
                if (DataUtils.sg(filePath))
                {
                    throw new ServiceException("You must specify either the Base64Data and the " + nameRefcol + " or the FullPath to the file.");
                }
                ((ConnectionHandle)connectionInfo).q(ConnectionFlags.T, operationName);
                LocalFile fileClient = new LocalFile(filePath);
                if (!fileClient.e())
                {
                    throw new ServiceException("Could not locate the file specified in the FullPath.");
                }
                if (DataUtils.sg(requestSettings.RP(nameRefcol)))
                {
                    fileName = StringHelper.H(filePath, filePath.LastIndexOf('\\') + 1);
                }
                else
                {
                    fileName = requestSettings.RP(nameRefcol);
                }
                fileBase64 = DataUtils.Lt(ContentEncoder.m(context, filePath, 2));
            }
            // The value derived from the file name is what is sent as contenttype.
            string mimeType = AttachmentUpload.NormalizeFileName(fileName);
            // With isBatchUpload true, the file is only written as an output row with the parent
            // or folder id, name, body and contenttype; nothing is created.
            if (!DataUtils.sg(requestSettings.RP("isBatchUpload")) && DataUtils.Ar(requestSettings.RP("isBatchUpload"), true))
            {
                context.Fj(operationType == global::OperationKind.Attachment ? "objectid" : "folderid", requestSettings.RP(operationType == global::OperationKind.Attachment ? "objectid" : "folderid"));
                context.Fj(operationType == global::OperationKind.Attachment ? "filename" : "name", fileName);
                context.Fj("body", fileBase64);
                context.Fj("contenttype", mimeType);

                context.xI();

                return;
            }
            // Documents get a zero timeout and their folder id; attachments get their parent id
            // from ObjectId.
            if (operationType == global::OperationKind.Document)
            {
                requestSettings.FZ("timeout", "0");
                requestSettings.FZ("new:folderid", requestSettings.RP("folderid"));
                requestSettings.FZ("datatype:folderid", "String");
            }
            else
            {
                requestSettings.FZ("new:parentid", requestSettings.RP("objectid"));
                requestSettings.FZ("datatype:parentid", "String");
            }
            requestSettings.FZ("objectname", objectName);
            requestSettings.FZ("new:name", fileName);
            requestSettings.FZ("datatype:name", "String");
            requestSettings.FZ("new:body", fileBase64);
            requestSettings.FZ("datatype:body", "String");
            requestSettings.FZ("new:contenttype", mimeType);
            requestSettings.FZ("datatype:contenttype", "String");

            ((ExecutionHost)context).wS(new CreateOperation(), requestSettings, this);

            // prepared is still false, so CollectRow stored the create's results in ResultRows;
            // the first row's id is output and the list is cleared.
            ResultRow resultSet = (ResultRow)ResultRows.A(0);
            context.Fj("id", resultSet.r("id"));
            context.xI();
            ResultRows.Clear();
        }

        private void SetupQueryOrDocumentIDs(IStatementContext context, global::OperationKind operationType, IResultRow requestParameters)
        {
            // Set before the upload so every row the upload returns takes the batch branch of
            // CollectRow.
            prepared = true;
            if (operationType == global::OperationKind.Document)
            {
                ((ExecutionHost)context).wS(new DocumentUpload(), requestParameters, this);
            }
            else
            {
                ((ExecutionHost)context).wS(new AttachmentUpload(), requestParameters, this);
            }

            // Runs after the upload, when linkedIDs holds the ids collected through CollectRow.
            SetDataStoringColumn(context, linkedIDs, "id");
        }

        private void SetDataStoringColumn(IStatementContext context, string ids, string columnName)
        {
            if (DataUtils.sg(ids))
            {
                return;
            }
            // Empty pieces are skipped, which drops the one after linkedIDs' trailing comma: a,b,
            // gives rows a and b.
            foreach (string id in DataUtils.Sc(ids, ","))
            {
                if (!DataUtils.sg(id))
                {
                    context.Fj(columnName, id);
                    context.xI();
                }
            }
        }

        public void CollectRow(IResultRow rowData)
        {
            // Single-create mode: the row is kept in ResultRows for Run to read after the create.
            if (!prepared)
            {
                ResultRow row = ((IHeaderOptions)rowData).L();
                ResultRows.Add(row);
                return;
            }
            if (!batchStarted)
            {
                // batchStarted is set before the nested CreateOperation, so rows it returns to
                // this listener are only collected and never start another create.
                batchStarted = true;
                requestSettings.FZ("timeout", "0");
                requestSettings.FZ("objectname", objectName);
                requestSettings.FZ("XMLBatchContent", rowData.RP("XMLBatchContent"));
                ((ExecutionHost)serviceContext).wS(new CreateOperation(), requestSettings, this);
            }
            if (DataUtils.sg(rowData.RP("id")))
            {
                return;
            }
            // Each id is followed by a comma; SetDataStoringColumn drops the empty tail.
            linkedIDs = linkedIDs + rowData.RP("id") + ",";
        }

        private global::OperationKind GetOperationType(string operationName)
        {
            global::OperationKind result;
            // Any name that DataUtils.AM does not match to UploadDocument is treated as an
            // Attachment.
            if (!DataUtils.AM(operationName, "UploadDocument"))
            {
                result = global::OperationKind.Attachment;
            }
            else
            {
                result = global::OperationKind.Document;
            }
            return result;
        }

        public string GetLabel()
        {
            // Always returns null.
            string tableName = null;
            return tableName;
        }
    }
}
