/*
 * Deletes SharePoint list items through a batch on the REST attachment client. It works either on
 * a single item given by itemid and an optional fileref, or on itemcount items described by
 * fieldname record parameters. Execute builds one or more batch commands, fills each delete
 * operation's fields through SetCurrentField, SetFieldName and SetFieldValue, and closes the batch
 * with EndBatchCommand. Errors are rethrown as AddressException, except that error code 909 is
 * tolerated in multi-item mode. Multi-item mode outputs the SOAP response and terminates the
 * context, while single-item mode outputs id and result and sends a notification.
 */
using System;


namespace SharePointProvider
{
    /// <summary>
    /// Remoting procedure for "DeleteListItem"
    /// </summary>
    class DeleteListItemAction : ActivityBase, IAttachmentCallbacks
    {
        /// <summary>
        /// Kept for OnResponse, which records traffic against the current context during the batch.
        /// </summary>
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;

            AttachmentClient client = new AttachmentClient(this);

            // Set Http variables.
            SharePointConnector.ApplyRestConnectionSettings(context, client);
            
            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                client.ExecuteCommand("UsePlatformHTTPClient=true");
            }

            try
            {
                client.SetList(context.GetParam("list"));

                // ContinueOnError is passed to the client unchanged, and only when the parameter
                // is non-empty.
                if (!PlatformHelper.IsNullOrEmpty(context.GetParam("continueonerror")))
                {
                    client.ExecuteCommand("ContinueOnError=" + context.GetParam("continueonerror"));
                }

                // A non-empty itemcount selects multi-item mode, and that choice decides both how
                // errors are handled and which outputs are set.
                if (!PlatformHelper.IsNullOrEmpty(context.GetParam("itemcount")))
                {
                    // Multiple item deletion.
                    Int32 itemCount = PlatformHelper.AsInt32(context.GetParam("itemcount"));
                    // If itemcount converts to 0, no operations are built and only EndBatchCommand
                    // runs.
                    for (Int32 i = 0; i < itemCount; i++)
                    {
                        // Each item gets its own batch command and a delete operation at index i.
                        // The operation's field count is the number of fieldname record
                        // parameters, so every item carries the same set of field names.
                        client.CreateBatchCommand();
                        // Append a delete operation for the item.
                        client.AppendListItemDeleteOperation(i, context.GetRecParamCount("fieldname"));

                        // The loop bound comes from the client's GetFieldCount(i), not from the
                        // record count passed above.
                        for (Int32 j = 0; j < client.GetFieldCount(i); j++)
                        {
                            client.SetCurrentField(i, j);
                            String fieldName = context.GetRecParam("fieldname", j);
                            client.SetFieldName(i, fieldName);
                            // The value is read from the record parameter named by
                            // GetFieldGroup(i), at position i.
                            String fieldValue = context.GetRecParam(client.GetFieldGroup(i), i);
                            client.SetFieldValue(i, fieldValue);
                        }
                    }
                }
                else
                {
                    client.CreateBatchCommand();
                    // The operation just created is the last one, so its index is the count minus
                    // one; for example, one operation gives index 0.
                    Int32 operationIndex = client.GetOperationCount() - 1;

                    // The operation starts with one field, field 0, which holds the item ID.
                    client.AppendListItemDeleteOperation(operationIndex, 1);
                    client.SetCurrentField(operationIndex, 0);
                    client.SetFieldName(operationIndex, "ID");
                    client.SetFieldValue(operationIndex, context.GetParam("itemid"));

                    if (!PlatformHelper.IsNullOrEmpty(context.GetParam("fileref")))
                    {
                        // The same operation is appended again with a field count of 2, so that
                        // field 1 can hold FileRef next to the ID.
                        client.AppendListItemDeleteOperation(operationIndex, 2);
                        client.SetCurrentField(operationIndex, 1);
                        client.SetFieldName(operationIndex, "FileRef");
                        client.SetFieldValue(operationIndex, context.GetParam("fileref"));
                    }
                }

                // EndBatchCommand runs after either mode and sits inside the try, so errors it
                // raises reach the catch below.
                client.EndBatchCommand();
            }
            catch (ClientException e1)
            {
                // The error is logged first. It is rethrown in single-item mode, and in multi-item
                // mode for every error code other than 909; a 909 in multi-item mode falls through
                // to the normal outputs.
                SharePointConnector.LogRestExchangeAndError(context, client, e1);

                // In batch mode an invalid id (error 909) does not stop the operation.
                if (PlatformHelper.IsNullOrEmpty(context.GetParam("itemcount")) || e1.ErrorCode() != 909)
                {
                    throw new AddressException(e1);
                }
            }

            // Update variables
            SharePointConnector.LogRestExchange(context, client);
            // Multi-item mode returns the raw SOAP response, from which callers can read the
            // per-item results.
            if (!PlatformHelper.IsNullOrEmpty(context.GetParam("itemcount")))
            {
                context.SetParam("soapresponse", client.ExecuteCommand("SOAPResponse"));
                context.Term();
            }
            else
            {
                // The id output echoes the itemid input.
                context.SetParam("id", context.GetParam("itemid"));
                context.SetParam("result", "true");
                context.Notify("Successfully removed items from " + context.GetParam("list"), null);
            }
        }

        public String GetDescription()
        {
            String stuffs =
            "<rsb:info desc='Permanently deletes an item from a list on a SharePoint site.'>" +
             TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
             SharePointConnector.AllInputDefinitions + SharePointConnector.ListInputDefinition +
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
            "<input name=itemid\t\t\tdesc='The ID of the item to remove from the SharePoint list. This can be obtained by a previous call to the &apos;ListItems&apos; operation.' required=true /><input name=fileref\t\t\tdesc='The reference to the file. Required for deleting files from a document library.'/><output name=id         desc='ID of the item removed.'/><output name=result     desc='Boolean value indicating whether the operation was successful.' /></rsb:info>";

            return stuffs;
        }

        public void OnMessage(String message) { }
        public void OnStatus(Int32 code, String description) { }
        public void OnFailure(Int32 code, String dummy, String dummy2, String dummy3) { }
        /// <summary>
        /// Stores the raw response with RememberTraffic and writes the returned flag back into
        /// dummy4[0]. Exceptions are swallowed.
        /// </summary>
        public void OnResponse(Byte[] data, String dummy, String dummy2, String dummy3, Boolean[] dummy4)
        {
            try
            {
                dummy4[0] = ChunkHandler.RememberTraffic(mContext, data, dummy4[0]);
            }
            catch (System.Exception e) { }
        }
        public void OnWarning(String message) { }
    }
}
