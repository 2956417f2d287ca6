/*
 * Permanently deletes a SharePoint list through the synchronous ListsClient, naming the list with
 * the "list" parameter. Execute applies the sync connection settings and switches to the platform
 * HTTP client on GAE. It then issues DeleteList and, on success, logs the exchange and publishes
 * result and a notification. A ClientException is logged together with the exchange and rethrown
 * as an AddressException. Of the IListsCallback members, only OnResponse acts: it records the raw
 * response through the context held in mContext.
 */
using System;

namespace SharePointProvider
{
    class DeleteListAction : ActivityBase, IListsCallback
    {
        /// <summary>
        /// Assigned first in Execute, because OnResponse may run during DeleteList and needs the
        /// context to record traffic.
        /// </summary>
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;
            ListsClient client = new ListsClient(this);

            // Set variables.
            SharePointConnector.ApplySyncConnectionSettings(context, client);

            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                client.ExecuteCommand("UsePlatformHTTPClient=true");
            }
            try
            {
                // The list parameter goes straight to DeleteList; the client receives no separate
                // SetList call.
                client.DeleteList(context.GetParam("list"));
            }
            catch(ClientException e1)
            {
                // The exchange and the error are logged before the rethrow, so a failed delete is
                // still traced.
                SharePointConnector.LogSyncExchangeAndError(context, client, e1);
                throw new AddressException(e1);
            }

            // Update variables.
            SharePointConnector.LogSyncExchange(context, client);

            // These outputs are reached only when DeleteList returned without a ClientException.
            context.SetParam("result", "true");
            context.Notify("Successfully deleted list " + context.GetParam("list"), null);
        }

        public String GetDescription()
        {
            // The help markup appends the list id definition and the timeout and sslcert inputs to
            // the shared inputs.
            String stuffs =
            "<rsb:info desc='Permanently deletes a list from a SharePoint site.'>" +
             TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
             SharePointConnector.AllInputDefinitions + SharePointConnector.ListIdInputDefinition +
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
            "<output name=result    desc='Boolean value indicating whether the operation was successful.' /></rsb:info>";

            return stuffs;
        }

        public void OnField(String type, String name, String displayName, Boolean required, String description) { }
        public void OnTitle(String dummy, String dummy2, String dummy3, String dummy4, String dummy5) { }
        public void OnIndex(String dummy, String dummy2, String dummy3, String dummy4, Int32 dummy5) { }
        public void OnCode(Int32 code, String description) { }
        public void OnRequest(String dummy, Int32 dummy2, Int32 dummy3, String dummy4, String dummy5, String dummy6, String dummy7, Int32 dummy8, String dummy9) { }
        public void OnText(String name, String value) { }
        public void OnDetail(String dummy, String dummy2, String dummy3, String dummy4) { }
        /// <summary>
        /// The fourth array argument carries a flag that RememberTraffic reads and replaces. Any
        /// recording error is discarded.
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
