/*
 * Downloads a document from a SharePoint library to a local file through a SharePointSession.
 * Execute rejects the GAE platform outright. It accepts the remote file either as a path within
 * the library or as a full http or https URL; a full URL is split into a site root, passed to
 * AddRootParam, and a path after the library name. Then it sets the local file, downloads, logs
 * the exchange and publishes result and a notification. Any exception in the download block is
 * logged with the exchange and rethrown as an AddressException. OnResponse records raw traffic
 * through the context held in _plugin.
 */
using System;

namespace SharePointProvider
{
    class DownloadDocumentAction : ActivityBase, IActivityHost
    {
        /// <summary>
        /// Holds the current context for OnResponse; it is assigned at the start of Execute.
        /// </summary>
        ActivityContext _plugin;

        public void Execute(ActivityContext context)
        {
            _plugin = context;
            SharePointSession session = new SharePointSession(this);

            // Set variables
            SharePointConnector.ApplyConnectionSettings(context, session);

            // Unlike the other actions, this one does not switch to the platform HTTP client on
            // GAE; it throws instead.
            if (PlatformHelper.IsPlatformGAE())
            {
                throw ExceptionFactory.Create("SharePoint Exception", "This operation is not supported in the GAE platform.", new Object[]{});
            }

            //Arguments
            String localPath = context.GetParam("localfile");
            String sharePointPath = context.GetParam("remotefile");
            // The library is set before the URL check, and the same library value is used below to
            // split a full URL.
            session.SetLibrary(context.GetParam("library"));

            if (!PlatformHelper.IsNullOrEmpty(sharePointPath) && (sharePointPath.ToLower().StartsWith("http://") || sharePointPath.ToLower().StartsWith("https://")))
            {
                // The URL is decoded before the library name is searched for. For example,
                // "Shared%20Documents" becomes "Shared Documents" and can then match a library
                // parameter that contains a space.
                String fullpath = PlatformHelper.DecodeUri(sharePointPath);
                String lib = context.GetParam("library");
                String siteUrl = StringHelper.Substring(fullpath, 0, fullpath.IndexOf(lib));
                session.AddRootParam(siteUrl);
                // Skips the library name and the slash after it. In the example above, 12 + 4 + 1
                // = 17 gives "f/a.txt".
                sharePointPath = StringHelper.Substring(fullpath, fullpath.IndexOf(lib) + lib.Length + 1);
            }
            else if (PlatformHelper.IsNullOrEmpty(sharePointPath))
            {
                throw ExceptionFactory.Create("SharePoint Exception", "The remote file must be specified.", new Object[]{});
            }

            try
            {
                // The local target must be set before DownloadFile is called.
                session.SetLocalFile(localPath);
                session.DownloadFile(sharePointPath);
                SharePointConnector.LogConnectionExchange(context, session);
                context.SetParam("result", "true");
                context.Notify("Successfully download the document from document library " + context.GetParam("library"), null);
            }
            catch (System.Exception e1)
            {
                // Every exception type is logged with the exchange before it is wrapped.
                SharePointConnector.LogConnectionExchangeAndError(context, session, e1);
                throw new AddressException(e1);
            }
        }

        public String GetDescription()
        {
            String stuffs =
            "<rsb:info description='Downloads a document from the specified document library.' >" +
                TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
                SharePointConnector.AllInputDefinitions + SharePointConnector.LibraryInputDefinition +
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                "<input name=localfile      desc='The path of the file to be saved.' req='true'/>" +
                "<input name=remotefile     desc='The path of the file in the server.' req='true' />" +
                "<output name=result        desc='Boolean value indicating whether the operation was successful.' />" +
            "</rsb:info>";

            return stuffs;
        }

        public void OnHeader(Int32 index, String value) { }
        public void OnBody(Int32 index, String value) { }
        public void OnRequest(String dummy, String dummy2, String dummy3, String dummy4, String dummy5, String dummy6, String dummy7, Boolean dummy8) { }
        public void OnSend(String dummy, String dummy2, String dummy3, Int64 size, String dummy4, String dummy5) { }
        public void OnCode(Int32 code) { }
        public void OnDetail(Int32 index, String value) { }
        public void OnResponse(Byte[] data, String dummy, String dummy2, String dummy3, Boolean[] flags)
        {
            try
            {
                // Records the response with RememberTraffic and carries the returned flag in
                // flags[0]. Errors are suppressed.
                flags[0] = ChunkHandler.RememberTraffic(_plugin, data, flags[0]);
            }
            catch (System.Exception x) { }
        }

        public void OnText(String text) { }
        public void OnCount(Int32 count) { }
        public void OnChunk(Int32 index, Int64 offset, Int32 length, Byte[] data) { }
    }
}
