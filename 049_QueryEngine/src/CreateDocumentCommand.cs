/*
 * Creates an empty document of a requested kind in the Docs feed, optionally inside a folder, and
 * reports the new entry's metadata. Execute authorizes, builds the target feed URL from folderid
 * or foldername, has BuildDocumentEntry wrap the type and name into an entry, and inserts it with
 * protocol version 3.0. FeedReader then reads the returned Atom entry into output fields, and one
 * result is emitted. this.settings is set to the request before any base-class helper is called.
 */
using System;

namespace QueryEngine
{
    internal class CreateDocumentCommand : DocsCommandBase, ICommand
    {
        public void Execute(RequestContext2 callbackObject)
        {
            string accessToken;
            string feedUrl;
            string parentFolderId;
            string foldername;
            string folderresourceid;
            string name;
            string type;
            string typeStr;
            string postData;
            string result;
            string elementPath;
            FeedReader aStreamReader;
            // On App Engine the request first goes through CheckPlatformSupport before anything
            // else runs.
            if (StringUtil.IsAppEngine())
            {
                StringUtil.CheckPlatformSupport(callbackObject, null);
            }
            this.settings = callbackObject;
            accessToken = this.AuthorizeService(callbackObject, DocsCommandBase.ServiceName);
            feedUrl = DocsCommandBase.DocsFeedUrl;
            parentFolderId = callbackObject.GetInput("folderid");
            foldername = callbackObject.GetInput("foldername");
            if (!StringUtil.IsNullOrEmpty(parentFolderId))
            {
                if (parentFolderId.Contains("/"))
                {
                    parentFolderId = parentFolderId.Substring(parentFolderId.LastIndexOf("/") + 1);
                }
                feedUrl = feedUrl + "/" + parentFolderId + "/contents";
            }
            else if (!StringUtil.IsNullOrEmpty(foldername))
            {
                // A folder name must first be resolved to a resource id; the true flag makes
                // FindResourceId look up a folder, and the id is URL-encoded into the path.
                folderresourceid = this.FindResourceId(callbackObject, foldername, true);
                feedUrl = feedUrl + "/" + StringUtil.UrlEncode(folderresourceid) + "/contents";
            }
            name = callbackObject.GetInput("name");
            type = callbackObject.GetInput("type");
            if (StringUtil.IsNullOrEmpty(name) || StringUtil.IsNullOrEmpty(type))
            {
                throw GoogleErrorMessages.CreateError("DocsCreateException", "The name and the type of document must be specified.",
                    new object[0]);
            }
            // The type becomes the lowercase term of the kind category, so "Spreadsheet" yields
            // ".../docs/2007#spreadsheet".
            typeStr = "http://schemas.google.com/docs/2007#" + type.ToLower();
            postData = this.BuildDocumentEntry(typeStr, name);
            result = "";
            try
            {
                result = this.SendRequestWithVersion(GoogleServiceClient.InsertVerb, postData, accessToken, feedUrl, "3.0");
            }
            catch (SinkException ex)
            {
                // When the send throws, result keeps its initial empty value, so the
                // TimeParseException carries the original exception; a response text is used
                // instead when one is present.
                if (!StringUtil.IsNullOrEmpty(result))
                {
                    throw new TimeParseException(result);
                }
                throw new TimeParseException(ex);
            }
            elementPath = "/entry";
            // All outputs come from the single /entry element of the insert response. The id is
            // emitted as both id and rss:guid, and the alternate link as both weblink and
            // rss:link.
            aStreamReader = new FeedReader(callbackObject, result);
            callbackObject.SetOutput("title", aStreamReader.GetValue(elementPath + "/title", null));
            callbackObject.SetOutput("id", aStreamReader.GetValue(elementPath + "/id", null));
            callbackObject.SetOutput("rss:guid", aStreamReader.GetValue(elementPath + "/id", null));
            callbackObject.SetOutput("pdflink", aStreamReader.GetValue(elementPath + "/content", "src"));
            aStreamReader.OutputValues("label", elementPath + "/category[@scheme='http://schemas.google.com/g/2005/labels']",
                "@label");
            callbackObject.SetOutput("kind",
                aStreamReader.GetValue(elementPath + "/category[@scheme='http://schemas.google.com/g/2005#kind']", "label"));
            callbackObject.SetOutput("acllink",
                aStreamReader.GetValue(
                    elementPath + "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "href"));
            callbackObject.SetOutput("weblink",
                aStreamReader.GetValue(elementPath + "/link[@rel='alternate']", "href"));
            callbackObject.SetOutput("rss:link",
                aStreamReader.GetValue(elementPath + "/link[@rel='alternate']", "href"));
            callbackObject.SetOutput("success", "true");
            callbackObject.EmitResult("Document created", null);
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
