/*
 * Deletes one attachment from a SharePoint list item through the REST attachment client, given the
 * attachment's full URL. Execute configures an AttachmentClient from the context and writes the
 * client's cookies back to it. It then takes the list name and item id from fixed positions near
 * the end of the URL and calls SetList followed by DeleteAttachment. The client reports back
 * through the IAttachmentCallbacks members, and only OnResponse acts: it records response traffic
 * through the context stored in mContext. A ClientException is logged with the exchange and
 * rethrown as an AddressException; otherwise the exchange is logged, result is set and the context
 * is terminated.
 */
using System;


namespace SharePointProvider
{
    /// <summary>
    /// Remoting procedure for SPDeleteAttachment.
    /// </summary>
    class DeleteAttachmentAction : ActivityBase, IAttachmentCallbacks
    {
        /// <summary>
        /// Set at the start of Execute so that OnResponse, which receives no context argument, can
        /// record traffic against the invocation in progress.
        /// </summary>
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;

            // Set Http variables.
            AttachmentClient client = new AttachmentClient(this);
            SharePointConnector.ApplyRestConnectionSettings(context, client);


            String cookies = null, url = null;
            String[] parts = null;

            // On GAE the context is registered with the platform, and the client is switched to
            // the platform HTTP client before any request is made.
            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                client.ExecuteCommand("UsePlatformHTTPClient=true");
            }

            // Cookies
            cookies = client.ExecuteCommand("HttpCookies");
            // The cookie string read from the client is written back only when it is non-empty. A
            // null or empty value leaves the client's cookies as they were.
            if (!PlatformHelper.IsNullOrEmpty(cookies))
            {
                client.ExecuteCommand("HttpCookies=" + cookies);
            }

            url = context.GetParam("url");
            //Split the Url so that we can get the list and the item id.
            String listName = "";
            String itemId = "";
            if (!PlatformHelper.IsNullOrEmpty(url))
            {
                // Segments are counted from the end of the split result. For example, if the split
                // yields [site, Lists, Tasks, Attachments, 7, a.txt], Length is 6, so index 2
                // gives the list "Tasks" and index 4 gives the item id "7".
                parts = PlatformHelper.Split(url, true, "/");
                // With fewer than four segments, index Length-4 would be negative, so the URL is
                // rejected before either index is read.
                if (parts.Length < 4)
                {
                    throw ExceptionFactory.Create("SharePointException", "Invalid URL: {0}", new Object[]{url});
                }
                listName = parts[parts.Length - 4];
                itemId = parts[parts.Length - 2];
            }
            else
            {
                // A null or empty url throws before any request is sent.
                throw ExceptionFactory.Create("SharePointException", "URL is null or empty.", new Object[]{});
            }

            try
            {
                client.SetList(listName);
                // DeleteAttachment receives the full URL as well as the item id taken from it, and
                // SetList must run first.
                client.DeleteAttachment(itemId, url);
            }
            catch (ClientException e1)
            {
                // The exchange is logged before the exception is wrapped, so the failed request
                // and response are still recorded.
                SharePointConnector.LogRestExchangeAndError(context, client, e1);
                throw new AddressException(e1);
            }

            // Update variables.
            SharePointConnector.LogRestExchange(context, client);
            
            // The result is set only after the delete returned; a client error has already been
            // rethrown above.
            mContext.SetParam("result", "True");
            mContext.Term();
        }

        /// <summary>
        /// The html create function.
        /// </summary>
        /// <returns>The html query parameter string.</returns>
        public String GetDescription()
        {
            // Returns whatever BuildDescription produces. Because that method is virtual, a
            // subclass override changes this result too.
            String stuffs = BuildDescription();

            return stuffs;
        }

        /// <summary>
        /// Function for making the HTML qeury string.
        /// </summary>
        /// <returns>The HTML query param</returns>
        protected internal virtual String BuildDescription()
        {
            // The help markup is made of the shared provider help and input definitions, followed
            // by this operation's timeout, sslcert and url inputs and its result output.
            String stuffs =
            "<rsb:info desc='Delete an attachment from a SharePoint list item.'>" +
             TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
             SharePointConnector.AllInputDefinitions +
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=url           desc='Full URL to attachment to be deleted.' /><output name=result       desc='Whether or not the request succeeded.'/></rsb:info>";

            return stuffs;
        }

        /// <summary>
        /// auxillary HTML query string.
        /// </summary>
        /// <returns>The html query param.</returns>
        protected internal virtual String GetFooter()
        {
            // Always returns an empty string.
            String footer = "";
            return footer;
        }

        /// <summary>
        /// All callbacks except OnResponse ignore their arguments.
        /// </summary>
        public void OnMessage(String message) { }
        public void OnStatus(Int32 code, String description) { }
        public void OnFailure(Int32 code, String dummy, String dummy2, String dummy3) { }
        /// <summary>
        /// flags[0] is passed to RememberTraffic and then replaced by its return value, so the flag
        /// carries from one response to the next. Any exception raised while recording is
        /// swallowed, so recording cannot fail the delete.
        /// </summary>
        public void OnResponse(Byte[] data, String dummy, String dummy2, String dummy3, Boolean[] flags)
        {
            try
            {
                // save traffic in variable.
                flags[0] = ChunkHandler.RememberTraffic(mContext, data, flags[0]);
            }
            catch (System.Exception x) { }
        }
        public void OnWarning(String message) { }
    }
}
