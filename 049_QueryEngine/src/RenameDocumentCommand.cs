/*
 * Renames a document by sending an updated entry with a new title under an etag condition, then
 * reports the entry as the server returns it. Execute requires id, newname and etag, and
 * ExtractResourceId reduces the id to a resource id. The entry built by BuildEtagEntry is sent
 * with an If-Match header holding the etag at protocol version 3.0. Fields of the response's
 * /entry are then copied to outputs and emitted as one row.
 */
using System;

namespace QueryEngine
{
    internal class RenameDocumentCommand : DocsCommandBase, ICommand
    {
        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string Description()
        {
            string description;
            description = "";
            return description;
        }

        public void Execute(RequestContext2 callbackObject)
        {
            string accessToken;
            string feedUrl;
            string id;
            string newname;
            string etag;
            string result;
            HeaderCollection extraHeaders;
            FeedReader aStreamReader;
            string elementPath;
            if (StringUtil.IsAppEngine())
            {
                StringUtil.CheckPlatformSupport(callbackObject, null);
            }
            this.settings = callbackObject;
            accessToken = this.AuthorizeService(callbackObject, DocsCommandBase.ServiceName);
            feedUrl = DocsCommandBase.DocsFeedUrl;
            id = callbackObject.GetInput("id");
            newname = callbackObject.GetInput("newname");
            etag = callbackObject.GetInput("etag");
            // All three inputs are required; the error message calls the newname input Title.
            if (StringUtil.IsNullOrEmpty(id) || StringUtil.IsNullOrEmpty(newname) || StringUtil.IsNullOrEmpty(etag))
            {
                throw new TimeParseException("Id, Title and etag parameters must be specified");
            }
            // id may be a full feed URL or a bare resource id, and ExtractResourceId accepts both
            // forms.
            id = ExtractResourceId(callbackObject.GetInput("id"));
            feedUrl = feedUrl + "/" + StringUtil.UrlEncode(id);
            result = null;
            try
            {
                extraHeaders = new HeaderCollection();
                // If-Match carries the caller's etag, so the update applies only to the version
                // the caller last read. Unlike delete, there is no "*" fallback.
                extraHeaders.Add("If-Match", etag);
                result = this.SendRequestWithContentType(GoogleServiceClient.UpdateVerb, this.BuildEtagEntry(etag, newname), accessToken, feedUrl, extraHeaders, "3.0");
            }
            catch (SinkException ex)
            {
                if (!StringUtil.IsNullOrEmpty(result))
                {
                    throw new TimeParseException(result);
                }
                throw new TimeParseException(ex);
            }
            // The response entry is read the same way as a listed entry; rss:link is set twice,
            // first to the content src and then to the alternate link.
            aStreamReader = new FeedReader(callbackObject, result);
            elementPath = "/entry";
            callbackObject.SetOutput("title", aStreamReader.GetValue(elementPath + "/title", null));
            // The etag output is the entry's new gd:etag, which any further rename of this
            // document must pass in.
            callbackObject.SetOutput("etag", aStreamReader.GetAttribute(elementPath, "gd:etag", "http://schemas.google.com/g/2005"));
            callbackObject.SetOutput("id", aStreamReader.GetValue(elementPath + "/id", null));
            callbackObject.SetOutput("rss:guid", aStreamReader.GetValue(elementPath + "/id", null));
            callbackObject.SetOutput("rss:link", aStreamReader.GetValue(elementPath + "/content", "@src"));
            callbackObject.SetOutput("pdflink", aStreamReader.GetValue(elementPath + "/content", "@src"));
            callbackObject.SetOutput("published", this.ConvertDate(aStreamReader.GetValue(elementPath + "/published", null)));
            callbackObject.SetOutput("updated", aStreamReader.GetValue(elementPath + "/updated", null));
            callbackObject.SetOutput("author_name", aStreamReader.GetValue(elementPath + "/author/name", null));
            callbackObject.SetOutput("author_email", aStreamReader.GetValue(elementPath + "/author/email", null));
            callbackObject.SetOutput("lastmodifiedby_name",
                aStreamReader.GetValue(elementPath + "/gd:lastModifiedBy/name", null));
            callbackObject.SetOutput("lastmodifiedby_email",
                aStreamReader.GetValue(elementPath + "/gd:lastModifiedBy/email", null));
            callbackObject.SetOutput("lastviewed", aStreamReader.GetValue(elementPath + "/gd:lastViewed", null));
            aStreamReader.OutputValues("label", elementPath + "/category[@scheme='http://schemas.google.com/g/2005/labels']",
                "@label");
            callbackObject.SetOutput("kind",
                aStreamReader.GetValue(elementPath + "/category[@scheme='http://schemas.google.com/g/2005#kind']",
                    "@label"));
            callbackObject.SetOutput("acllink",
                aStreamReader.GetValue(
                    elementPath + "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "@href"));
            callbackObject.SetOutput("rss:link", aStreamReader.GetValue(elementPath + "/link[@rel='alternate']", "@href"));
            callbackObject.SetOutput("weblink", aStreamReader.GetValue(elementPath + "/link[@rel='alternate']", "@href"));
            callbackObject.SetOutput("parentname",
                aStreamReader.GetValue(elementPath + "/link[@rel='http://schemas.google.com/docs/2007#parent']", "@title"));
            callbackObject.SetOutput("parentid",
                aStreamReader.GetValue(elementPath + "/link[@rel='http://schemas.google.com/docs/2007#parent']", "@href"));
            callbackObject.SetOutput("resourceid", aStreamReader.GetValue(elementPath + "/gd:resourceId", null));
            // The flag is set as "Success" with a capital S, and the row is emitted with EmitRow
            // rather than EmitResult.
            callbackObject.SetOutput("Success", "true");
            callbackObject.EmitRow();
        }

        private static string ExtractResourceId(string id)
        {
            string idStr;
            string[] splitPath;
            string extractedId;
            if (id == null)
            {
                extractedId = null;
            }
            else if (id.StartsWith("https://"))
            {
                idStr = StringUtil.UrlDecode(id);
                splitPath = idStr.Split('/');
                if (splitPath[splitPath.Length - 1].Contains(":")
                    || splitPath[splitPath.Length - 1].Contains("."))
                {
                    extractedId = idStr.Substring(idStr.LastIndexOf('/') + 1);
                }
                else
                {
                    extractedId = ExtractResourceId(id.Substring(0, id.LastIndexOf('/')));
                }
            }
            else
            {
                extractedId = id;
            }
            return extractedId;
        }
    }
}
