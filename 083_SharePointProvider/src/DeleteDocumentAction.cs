/*
 * Permanently deletes a document or folder from a SharePoint document library through a
 * SharePointSession. Execute applies the connection settings and switches to the platform HTTP
 * client on GAE. It then sets the library and deletes the given path, and after that logs the
 * exchange and publishes rss:guid, result and a notification. A ClientException is logged with the
 * exchange and rethrown as an AddressException, so no outputs are set when the delete fails. The
 * session calls back through IActivityHost, and only OnResponse acts: it records response traffic
 * through the context kept in mContext.
 */
using System;
using System.Text;

namespace SharePointProvider
{
    class DeleteDocumentAction : ActivityBase, IActivityHost
    {
        /// <summary>
        /// Kept so that the OnResponse callback can reach the current context; it is assigned
        /// before the session is created.
        /// </summary>
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;
            SharePointSession session = new SharePointSession(this);

            // Set variables
            SharePointConnector.ApplyConnectionSettings(context, session);
            
            // The platform switch comes after the connection settings are applied and before the
            // first request.
            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                session.ExecuteCommand("UsePlatformHTTPClient=true");
            }

            try
            {
                // SetLibrary runs before the delete because DeleteLibraryDocument receives only
                // the path.
                session.SetLibrary(context.GetParam("library"));
                session.DeleteLibraryDocument(context.GetParam("path"));
            }
            catch (ClientException e1)
            {
                // The exchange is logged before the exception is wrapped, so the failing request
                // is still recorded.
                SharePointConnector.LogConnectionExchangeAndError(context, session, e1);
                throw new AddressException(e1);
            }
            // Update variables
            SharePointConnector.LogConnectionExchange(context, session);

            
            // rss:guid joins library and path with a slash. For example, library "Docs" and path
            // "a/b.docx" give "Docs/a/b.docx".
            context.SetParam("rss:guid", context.GetParam("library") + "/" + context.GetParam("path"));
            context.SetParam("result", "true");
            // Notify runs last, after result is set, and names the library that was used.
            context.Notify("Successfully deleted document (or folder) from the document library " + context.GetParam("library"), null);
        }

        public String GetDescription()
        {
            StringBuilder b = new StringBuilder();
            // The help markup adds the library definition and a required path input to the shared
            // inputs.
            b.Append("<rsb:info desc='Permanently deletes a document (or folder) from a document library on a SharePoint site.'>");

            // add login info
            b.Append(TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix));
            b.Append(SharePointConnector.AllInputDefinitions);
            b.Append(SharePointConnector.LibraryInputDefinition);

            b.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            b.Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            b.Append("<input name=path            desc='The path of the file (or folder) to remove from the document library.' required=true />");
            b.Append("<output name=result         desc='Boolean value indicating whether the operation was successful.' />");
            b.Append("</rsb:info>");

            return b.ToString();
        }

        public void OnHeader(Int32 index, String value) { }
        public void OnBody(Int32 index, String value) { }
        public void OnRequest(String dummy, String dummy2, String dummy3, String dummy4, String dummy5, String dummy6, String dummy7, Boolean dummy8) { }
        public void OnSend(String dummy, String dummy2, String dummy3, Int64 size, String dummy4, String dummy5) { }
        public void OnCode(Int32 code) { }
        public void OnDetail(Int32 index, String value) { }
        /// <summary>
        /// Stores the raw response through RememberTraffic and feeds the returned flag back into
        /// flags[0] for the next call. Errors are swallowed so that recording cannot fail the
        /// operation.
        /// </summary>
        public void OnResponse(Byte[] data, String dummy, String dummy2, String dummy3, Boolean[] flags) {
            try
            {
                flags[0] = ChunkHandler.RememberTraffic(mContext, data, flags[0]);
            }
            catch (System.Exception x) { }
        }

        public void OnText(String text) { }
        public void OnCount(Int32 count) { }
        public void OnChunk(Int32 index, Int64 offset, Int32 length, Byte[] data) { }
    }
}
