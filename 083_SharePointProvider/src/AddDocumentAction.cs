/*
 * Uploads a local file into a SharePoint document library. Execute sets up a SharePointSession
 * with this object as its host, selects the library from the library input and checks the file
 * path. It takes the document name from the file when no name is given, then performs the upload
 * and records a true result with a success message. Each failure is logged with the connection
 * exchange and rethrown as AddressException. currentContext lets OnBodyData hand response data to
 * ChunkHandler.
 */
namespace SharePointProvider
{
    using System;

    internal class AddDocumentAction : ActivityBase, IActivityHost
    {
        private ActivityContext currentContext;

        public void Execute(ActivityContext context)
        {
            // Set before the session is created, because the session gets this object as its host
            // and OnBodyData reads the field.
            currentContext = context;
            SharePointSession session = new SharePointSession(this);
            SharePointConnector.ApplyConnectionSettings(context, session);
            if (PlatformHelper.x())
            {
                PlatformHelper.Mn(context, null);
                session.Ct("UsePlatformHTTPClient=true");
            }

            try
            {
                // The library is selected before the file and name inputs are checked, so a bad
                // library input fails first even when file is also missing.
                session.G(context.sL("library"));
            }
            catch (Exception ex)
            {
                SharePointConnector.LogConnectionExchangeAndError(context, session, ex);
                throw new AddressException(ex);
            }

            string file = context.sL("file");
            string name = context.sL("name");
            string comment = context.sL("comment");
            // An absent file path, as PlatformHelper.xN judges it, stops the action before any
            // upload call is made.
            if (PlatformHelper.xN(file))
            {
                throw ExceptionFactory.x("SharePoint Exception", "The local filename is invalid.", new object[0]);
            }

            if (PlatformHelper.xN(name))
            {
                // With no name input, the name comes from the file service's qC applied to the
                // local path. An IOException there is wrapped in AddressException without logging
                // the exchange.
                IFileService fileService = (IFileService)context.sq("file.service");
                try
                {
                    name = fileService.qC(file);
                }
                catch (System.IO.IOException ex)
                {
                    throw new AddressException(ex);
                }
            }

            try
            {
                // Both session calls, the logging and the result sit in one try, so a failure in
                // any of them is logged with the exchange and rethrown, and result is set only
                // after both calls return.
                session.K(file);
                session.n(name, comment);
                SharePointConnector.LogConnectionExchange(context, session);
                context.LM("result", "true");
                context.LX("Successfully added the document to document library " + context.sL("library"), null);
            }
            catch (Exception ex)
            {
                SharePointConnector.LogConnectionExchangeAndError(context, session, ex);
                throw new AddressException(ex);
            }
        }

        public string GetDocumentDescriptor()
        {
            // The descriptor joins the opening tag, the provider prefix, the shared input
            // definitions, the library input and this action's own inputs and result output.
            string[] parts = new string[5];
            parts[0] = "<rsb:info description='Adds a document to the specified document library.' >";
            parts[1] = TextHelper.m(SharePointConnector.ProviderPrefix);
            parts[2] = SharePointConnector.AllInputDefinitions;
            parts[3] = SharePointConnector.LibraryInputDefinition;
            parts[4] = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=file           desc='The path of the file to be added.' req='true'/><input name=name           desc='The name assigned to the new file.' /><input name=comment           desc='The comment of the new file.' default=''/><output name=result        desc='Boolean value indicating whether the operation was successful.' /></rsb:info>";
            string descriptor = string.Concat(parts);
            return descriptor;
        }

        public void OnUploadStart(int code, string description)
        {
        }

        public void OnUploadProgress(int code, string description)
        {
        }

        public void OnFileInfo(string name, string path, string title, string author, string created, string modified, string version, bool checkedOut)
        {
        }

        public void OnChunkInfo(string name, string path, string contentType, long length, string created, string modified)
        {
        }

        public void OnChunkIndex(int index)
        {
        }

        public void OnPartHeader(int index, string header)
        {
        }

        /// <summary>
        /// Passes each body chunk to ChunkHandler.K with state[0] and keeps the returned flag in
        /// state[0]. Any exception from the handler is dropped here.
        /// </summary>
        public void OnBodyData(byte[] data, string contentType, string charset, string encoding, bool[] state)
        {
            try
            {
                state[0] = ChunkHandler.K(currentContext, data, state[0]);
            }
            catch (Exception)
            {
            }
        }

        public void OnMessage(string message)
        {
        }

        public void OnStatusCode(int code)
        {
        }

        public void OnChunkData(int index, long offset, int length, byte[] data)
        {
        }
    }
}
