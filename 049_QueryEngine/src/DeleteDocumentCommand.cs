/*
 * Deletes a document or folder from the Docs feed. Execute requires a name or an id and resolves
 * the name to a resource id through FindResourceId; the isfolder input, false by default, selects
 * a folder lookup. It then sends a version 3.0 delete to that entry's URL with ?delete=true and
 * echoes the name and id inputs as outputs.
 */
namespace QueryEngine
{
    internal class DeleteDocumentCommand : DocsCommandBase, ICommand
    {
        public void Execute(RequestContext2 callbackObject)
        {
            string id;
            string name;
            string accessToken;
            string feedUrl;
            string resourceid;
            bool isfolder;
            string result;
            HeaderCollection postHeaders;
            if (StringUtil.IsAppEngine())
            {
                StringUtil.CheckPlatformSupport(callbackObject, null);
            }
            this.settings = callbackObject;
            id = callbackObject.GetInput("id");
            name = callbackObject.GetInput("name");
            if (StringUtil.IsNullOrEmpty(name) && StringUtil.IsNullOrEmpty(id))
            {
                throw GoogleErrorMessages.CreateError("DocsDeleteException", "You must specify either name or Id.", new object[0]);
            }
            accessToken = this.AuthorizeService(callbackObject, DocsCommandBase.ServiceName);
            feedUrl = DocsCommandBase.DocsFeedUrl;
            isfolder = StringUtil.ToBoolean(callbackObject.GetInput("isfolder"), false);
            resourceid = this.FindResourceId(callbackObject, name, isfolder);
            feedUrl = feedUrl + "/" + StringUtil.UrlEncode(resourceid) + "?delete=true";
            result = null;
            try
            {
                postHeaders = new HeaderCollection();
                // Without an etag, If-Match is "*", which matches any current version of the
                // entry. A supplied etag makes the delete conditional on that exact version.
                if (StringUtil.IsNullOrEmpty(callbackObject.GetInput("etag")))
                {
                    postHeaders.Add("If-Match", "*");
                }
                else
                {
                    postHeaders.Add("If-Match", callbackObject.GetInput("etag"));
                }
                result = this.SendRequestWithContentType(GoogleServiceClient.DeleteVerb, "", accessToken, feedUrl, postHeaders, "3.0");
            }
            catch (SinkException ex)
            {
                if (!StringUtil.IsNullOrEmpty(result))
                {
                    throw new TimeParseException(result);
                }
                throw new TimeParseException(ex);
            }
            // The outputs echo the inputs rather than anything read from the response; a missing
            // name or id is reported as an empty string.
            callbackObject.SetOutput("name", name ?? "");
            callbackObject.SetOutput("id", id ?? "");
            callbackObject.SetOutput("success", "true");
            callbackObject.EmitResult("Document deleted", null);
        }

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string Description()
        {
            string description;
            description = "";
            return description;
        }
    }
}
