/*
 * Lists entries of the Docs feed as one emitted result per entry, following the feed's next links
 * page by page. Execute builds the query URL in stages: folder path, doctype category, then
 * showroot, a page size and optional filters. FeedReader parses each page fetched with protocol
 * version 3.0, and each entry's fields are set as outputs and emitted as "Item #n". The item
 * counter runs across pages and ends the whole listing once maxresults items have been emitted.
 */
using System;

namespace QueryEngine
{
    internal class ListDocumentsCommand : DocsCommandBase, ICommand
    {
        public void Execute(RequestContext2 callbackObject)
        {
            string accessToken;
            string feedUrl;
            string parentFolderId;
            string foldername;
            string folderresourceid;
            string docType;
            string nextLink;
            int maxResults;
            string query;
            string title;
            string owner;
            string writer;
            string reader;
            string startModifiedDate;
            string endModifiedDate;
            string url;
            int itemNumber;
            string result;
            FeedReader aStreamReader;
            string element;
            int maxDataRead;
            int index;
            if (StringUtil.IsAppEngine())
            {
                StringUtil.CheckPlatformSupport(callbackObject, null);
            }
            this.settings = callbackObject;
            accessToken = this.AuthorizeService(callbackObject, DocsCommandBase.ServiceName);
            feedUrl = DocsCommandBase.DocsFeedUrl;
            parentFolderId = callbackObject.GetInput("folderid");
            foldername = callbackObject.GetInput("foldername");
            // folderid takes precedence over foldername. A URL-shaped folderid is cut to its last
            // segment, and a folder name is resolved with FindResourceId and then URL-encoded.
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
                folderresourceid = this.FindResourceId(callbackObject, foldername, true);
                feedUrl = feedUrl + "/" + StringUtil.UrlEncode(folderresourceid) + "/contents";
            }
            // doctype defaults to ALL and is matched ignoring case, e.g. "Docs" appends
            // /-/document. ALL and any unrecognized value add no category, so every kind is
            // listed.
            if (!StringUtil.IsNullOrEmpty(StringUtil.DefaultIfEmpty(callbackObject.GetInput("doctype"), "ALL")))
            {
                docType = StringUtil.DefaultIfEmpty(callbackObject.GetInput("doctype"), "ALL").ToLower();
                if (docType.Equals("docs"))
                {
                    feedUrl = feedUrl + "/-/document";
                }
                else if (docType.Equals("pdfs"))
                {
                    feedUrl = feedUrl + "/-/pdf";
                }
                else if (docType.Equals("presentations"))
                {
                    feedUrl = feedUrl + "/-/presentation";
                }
                else if (docType.Equals("spreadsheets"))
                {
                    feedUrl = feedUrl + "/-/spreadsheet";
                }
                else if (docType.Equals("drawing"))
                {
                    feedUrl = feedUrl + "/-/drawing";
                }
                else if (docType.Equals("folder"))
                {
                    feedUrl = feedUrl + "/-/folder";
                }
            }
            // showroot=true always comes first, so every later parameter can begin with '&'.
            feedUrl = feedUrl + "?showroot=true";
            // Each page asks for at most 100 entries, while maxResults still caps the total. For
            // example, 150 requests pages of 100 and emits 100 entries from the first page and 50
            // from the second.
            maxResults = StringUtil.ToInt32(callbackObject.GetInput("maxresults"));
            if (maxResults > 100)
            {
                feedUrl = feedUrl + "&max-results=100";
            }
            else
            {
                feedUrl = feedUrl + "&max-results=" + maxResults;
            }
            query = callbackObject.GetInput("query");
            title = callbackObject.GetInput("title");
            owner = callbackObject.GetInput("owner");
            writer = callbackObject.GetInput("writer");
            reader = callbackObject.GetInput("reader");
            startModifiedDate = callbackObject.GetInput("startmodifieddate");
            endModifiedDate = callbackObject.GetInput("endmodifieddate");
            // Text filters are URL-encoded. Dates go through ConvertDate and are appended as
            // edited-min and edited-max without encoding.
            if (!StringUtil.IsNullOrEmpty(title))
            {
                feedUrl = feedUrl + "&title=" + StringUtil.UrlEncode(title);
            }
            // Boolean flags default to false and add their parameter only when true.
            if (StringUtil.ToBoolean(callbackObject.GetInput("titleexact"), false))
            {
                feedUrl = feedUrl + "&title-exact=true";
            }
            if (!StringUtil.IsNullOrEmpty(startModifiedDate))
            {
                feedUrl = feedUrl + "&edited-min=" + this.ConvertDate(startModifiedDate);
            }
            if (!StringUtil.IsNullOrEmpty(endModifiedDate))
            {
                feedUrl = feedUrl + "&edited-max=" + this.ConvertDate(endModifiedDate);
            }
            if (StringUtil.ToBoolean(callbackObject.GetInput("showdeleted"), false))
            {
                feedUrl = feedUrl + "&showdeleted=true";
            }
            if (StringUtil.ToBoolean(callbackObject.GetInput("showfolders"), false))
            {
                feedUrl = feedUrl + "&showfolders=true";
            }
            if (!StringUtil.IsNullOrEmpty(owner))
            {
                feedUrl = feedUrl + "&owner=" + StringUtil.UrlEncode(owner);
            }
            if (!StringUtil.IsNullOrEmpty(writer))
            {
                feedUrl = feedUrl + "&writer=" + StringUtil.UrlEncode(writer);
            }
            if (!StringUtil.IsNullOrEmpty(reader))
            {
                feedUrl = feedUrl + "&reader=" + StringUtil.UrlEncode(reader);
            }
            if (!StringUtil.IsNullOrEmpty(query))
            {
                feedUrl = feedUrl + "&q=" + StringUtil.UrlEncode(query);
            }
            // url starts as the built query and is afterwards replaced by each page's next link as
            // the server returns it.
            url = feedUrl;
            itemNumber = 1;
            while (true)
            {
                result = "";
                try
                {
                    result = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, "", accessToken, url, "3.0");
                }
                catch (SinkException ex)
                {
                    if (!StringUtil.IsNullOrEmpty(result))
                    {
                        throw new TimeParseException(result);
                    }
                    throw new TimeParseException(ex);
                }
                aStreamReader = new FeedReader(callbackObject, result);
                // The next link is read before the entries so that reaching the count limit can
                // clear it.
                nextLink = aStreamReader.GetValue("/feed/link[@rel='next']", "@href");
                element = "/feed/entry";
                maxDataRead = aStreamReader.Count(element);
                // Entries are addressed with 1-based positions, /feed/entry[1] up to
                // /feed/entry[count].
                for (index = 1; index <= maxDataRead; index++)
                {
                    callbackObject.SetOutput("title", aStreamReader.GetValue(element + "[" + index + "]/title", null));
                    // etag is read as the gd:etag attribute in the gd namespace and is the value
                    // the rename and delete commands take as their etag input.
                    callbackObject.SetOutput("etag",
                        aStreamReader.GetAttribute(element + "[" + index + "]", "gd:etag", "http://schemas.google.com/g/2005"));
                    callbackObject.SetOutput("id", aStreamReader.GetValue(element + "[" + index + "]/id", null));
                    callbackObject.SetOutput("rss:guid", aStreamReader.GetValue(element + "[" + index + "]/id", null));
                    // rss:link is set here to the content src and set again further down to the
                    // alternate link; pdflink keeps the content src.
                    callbackObject.SetOutput("rss:link", aStreamReader.GetValue(element + "[" + index + "]/content", "@src"));
                    callbackObject.SetOutput("pdflink", aStreamReader.GetValue(element + "[" + index + "]/content", "@src"));
                    // published is passed through ConvertDate, while updated is output exactly as
                    // the feed gives it.
                    callbackObject.SetOutput("published", this.ConvertDate(aStreamReader.GetValue(element + "[" + index + "]/published", null)));
                    callbackObject.SetOutput("updated", aStreamReader.GetValue(element + "[" + index + "]/updated", null));
                    callbackObject.SetOutput("author_name", aStreamReader.GetValue(element + "[" + index + "]/author/name", null));
                    callbackObject.SetOutput("author_email",
                        aStreamReader.GetValue(element + "[" + index + "]/author/email", null));
                    callbackObject.SetOutput("lastmodifiedby_name",
                        aStreamReader.GetValue(element + "[" + index + "]/gd:lastModifiedBy/name", null));
                    callbackObject.SetOutput("lastmodifiedby_email",
                        aStreamReader.GetValue(element + "[" + index + "]/gd:lastModifiedBy/email", null));
                    callbackObject.SetOutput("lastviewed",
                        aStreamReader.GetValue(element + "[" + index + "]/gd:lastViewed", null));
                    // Labels go through OutputValues using the label attribute of the categories
                    // in the labels scheme, rather than through a single GetValue.
                    aStreamReader.OutputValues("label",
                        element + "[" + index + "]/category[@scheme='http://schemas.google.com/g/2005/labels']",
                        "@label");
                    callbackObject.SetOutput("kind",
                        aStreamReader.GetValue(
                            element + "[" + index + "]/category[@scheme='http://schemas.google.com/g/2005#kind']",
                            "@label"));
                    callbackObject.SetOutput("acllink",
                        aStreamReader.GetValue(
                            element + "[" + index + "]/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']",
                            "@href"));
                    callbackObject.SetOutput("rss:link",
                        aStreamReader.GetValue(element + "[" + index + "]/link[@rel='alternate']", "@href"));
                    callbackObject.SetOutput("weblink",
                        aStreamReader.GetValue(element + "[" + index + "]/link[@rel='alternate']", "@href"));
                    callbackObject.SetOutput("parentname",
                        aStreamReader.GetValue(
                            element + "[" + index + "]/link[@rel='http://schemas.google.com/docs/2007#parent']",
                            "@title"));
                    callbackObject.SetOutput("parentid",
                        aStreamReader.GetValue(
                            element + "[" + index + "]/link[@rel='http://schemas.google.com/docs/2007#parent']",
                            "@href"));
                    callbackObject.SetOutput("resourceid", aStreamReader.GetValue(element + "[" + index + "]/gd:resourceId", null));
                    // Each entry is emitted as its own result, numbered across pages; after a full
                    // first page of 100, the first entry of page two is Item #101.
                    callbackObject.EmitResult("Item #" + itemNumber, null);
                    itemNumber++;
                    // Reaching the limit clears nextLink, so the check below ends the outer loop
                    // as well as this one.
                    if (itemNumber > maxResults)
                    {
                        nextLink = "";
                        break;
                    }
                }
                // A missing next link means the last page has been read.
                if (StringUtil.IsNullOrEmpty(nextLink))
                {
                    break;
                }
                url = nextLink;
            }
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
