/*
 * Adds a local file as an attachment to a SharePoint list item and reports the attachment's URL.
 * Execute sets up an AttachmentClient whose callback target is this object, sends the list, item
 * id and file, and logs the exchange. It then reads the SOAP response to build the url and result
 * values. currentContext is set at the start of Execute because OnResponseData, which the client
 * calls, passes response chunks to ChunkHandler through it. The descriptor methods describe the
 * inputs and outputs as an rsb:info block.
 */
namespace SharePointProvider
{
    using System;

    internal class AddAttachmentAction : ActivityBase, IAttachmentCallbacks
    {
        /// <summary>
        /// Set on each Execute call and read by OnResponseData and by the result-writing steps, so
        /// it is null until the first Execute.
        /// </summary>
        private ActivityContext currentContext;

        public void Execute(ActivityContext context)
        {
            // Assigned before the client exists because the client is given this object as its
            // callback target and OnResponseData reads the field.
            currentContext = context;
            AttachmentClient client = new AttachmentClient(this);
            SharePointConnector.ApplyRestConnectionSettings(context, client);
            if (PlatformHelper.x())
            {
                PlatformHelper.Mn(context, null);
                client.gT("UsePlatformHTTPClient=true");
            }

            // The cookie value read back from the client is written again in name=value form only
            // when PlatformHelper.xN(cookies) is false.
            string cookies = client.gT("HttpCookies");
            if (!PlatformHelper.xN(cookies))
            {
                client.gT("HttpCookies=" + cookies);
            }

            // Missing inputs become empty strings rather than null, and the file path has its
            // backslashes turned into forward slashes, so 'C:\docs\a.txt' is sent as
            // 'C:/docs/a.txt'.
            string list = context.sL("list") == null ? "" : context.sL("list");
            string itemId = context.sL("itemid") == null ? "" : context.sL("itemid");
            string file = context.sL("file") == null ? "" : context.sL("file").Replace("\\", "/");
            try
            {
                client.gg(list);
                client.r(itemId, file);
            }
            catch (ClientException ex)
            {
                // Client failures are logged together with the exchange and rethrown as
                // AddressException, so the steps below run only after both client calls succeed.
                SharePointConnector.LogRestExchangeAndError(context, client, ex);
                throw new AddressException(ex);
            }

            SharePointConnector.LogRestExchange(context, client);
            try
            {
                ResultAccumulator result = new ResultAccumulator();
                // The attachment location is taken from the AddAttachmentResult element of the
                // SOAP envelope that the client holds.
                result.z(client.gT("SOAPResponse"));
                result.h("/soap:Envelope/soap:Body/AddAttachmentResponse/AddAttachmentResult/");
                string siteUrl = context.sL("siteurl");
                // This throw is inside the try, so the catch below wraps it a second time under
                // the 'could not be retrieved' message.
                if (PlatformHelper.xN(siteUrl))
                {
                    throw ExceptionFactory.x("SharePoint Exception", "URL is null or empty.", new object[0]);
                }

                // A trailing slash is added only when it is missing: 'sites/team' becomes
                // 'sites/team/' and 'sites/team/' is left as it is, before result.a() is appended.
                siteUrl = siteUrl.EndsWith("/") ? siteUrl : siteUrl + "/";
                currentContext.LM("url", siteUrl + result.a());
                currentContext.LM("result", "True");
                currentContext.qi();
            }
            catch (Exception ex)
            {
                // Any failure while parsing or writing the outputs, including the empty siteurl
                // case, is logged and reported as a SharePoint exception carrying the inner
                // message.
                SharePointConnector.LogRestExchangeAndError(context, client, ex);
                throw ExceptionFactory.x("SharePoint Exception", "The new attachment URL could not be retrieved: {0}", new object[] { ex.Message });
            }
        }

        public string GetAttachmentDescriptor()
        {
            string descriptor = BuildDescriptorXml();
            return descriptor;
        }

        /// <summary>
        /// Virtual, so a subclass can change the descriptor that GetAttachmentDescriptor returns.
        /// It joins the opening tag, the provider prefix, the shared input definitions, the list
        /// input and this action's own inputs and outputs.
        /// </summary>
        protected internal virtual string BuildDescriptorXml()
        {
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Add an attachment to a SharePoint list item.'>";
            parts[1] = TextHelper.m(SharePointConnector.ProviderPrefix);
            parts[2] = SharePointConnector.AllInputDefinitions;
            parts[3] = SharePointConnector.ListInputDefinition;
            parts[4] = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=file          desc='The path of the local file to be added.'/><input name=itemid        desc='The id of the item in the list to list attachments for.' required='true' /><output name=url          desc='The url of the attachment.'/><output name=result       desc='Whether or not the request succeeded.'/></rsb:info>";
            string descriptor = string.Concat(parts);
            return descriptor;
        }

        /// <summary>
        /// Returns an empty string here and is virtual, so a subclass can supply another value.
        /// </summary>
        protected internal virtual string GetOptionalSuffix()
        {
            string suffix = "";
            return suffix;
        }

        public void OnInfo(string message)
        {
        }

        public void OnStatusCode(int code, string description)
        {
        }

        public void OnHeader(int index, string name, string value, string extra)
        {
        }

        /// <summary>
        /// Passes each response chunk to ChunkHandler.K together with the flag in state[0] and
        /// stores the returned flag back in state[0]. Exceptions from the handler are discarded and
        /// never reach the client.
        /// </summary>
        public void OnResponseData(byte[] data, string contentType, string charset, string encoding, bool[] state)
        {
            try
            {
                state[0] = ChunkHandler.K(currentContext, data, state[0]);
            }
            catch (Exception)
            {
            }
        }

        public void OnError(string message)
        {
        }
    }
}
