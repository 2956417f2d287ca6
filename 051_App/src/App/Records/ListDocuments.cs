/*
 * Lists feed entries page by page. It builds a query URL from an optional folder, a doctype
 * filter, a page size and optional filters. It then fetches pages with version "3.0" and writes a
 * set of columns plus one Su call for each entry. The outer loop follows the feed's next link
 * until that link is empty or the item count passes maxresults. rec_info counts items across all
 * pages, while index restarts at 1 on each page.
 */
namespace App.Records {
    using System;

    internal class ListDocuments : DocsCommandBase, ICommandHandler {
        public void Execute(ICommandContext context) {

            #region structure
            if (StringUtil.B ())
            {
                StringUtil.EQ (context, null);
            }

            this.f = context;

            // Authorization token
            string authToken = GetAuthToken(context, DocsCommandBase.Q);

            // module name specific url that is appended
            string url = DocsCommandBase.gib; 

            string folderId = context.mg("folderid"); // FolderId
            string folderName = context.mg("foldername"); // FolderName

            if (!StringUtil.SM(folderId))
            {
                if (folderId.Contains("/"))
                {
                    // A full folder URL is cut down to the part after its last "/" before it is appended
                    // to the URL.
                    folderId = TextHelper.K(folderId, folderId.LastIndexOf("/") + 1);
                }
                
                // For folderid "abc" the URL becomes gib + "/abc/contents". foldername is used
                // only when the folderid check fails.
                url += "/" + folderId + "/contents";
            }
            else if (!StringUtil.SM(folderName)) {
                string fldId = o(context, folderName, true);
               
                url += "/" + StringUtil.SX(fldId) + "/contents";
            }

            // StringUtil.mC is given "ALL" as its second argument, and the value is computed again
            // and lower-cased below. A result of "all", or any value not matched below, adds no
            // /-/ segment.
            string docType = StringUtil.mC(context.mg("doctype"), "ALL");

            if (!StringUtil.SM(docType))
            {
                // "Folder", "Docs", "PDFs", "Presentations", "Spreadsheets"
                docType = StringUtil.mC(context.mg("doctype"), "ALL").ToLower();

                // After lower-casing, the values matched are docs, pdfs, presentations,
                // spreadsheets, drawing and folder. For "Docs" the URL gains "/-/document", placed
                // after any "/contents" part and before the query string.
                if (docType.Equals("docs"))
                {
                    url += "/-/document";
                }
                else if (docType.Equals("pdfs"))
                {
                    url += "/-/pdf";
                }
                else if (docType.Equals("presentations"))
                {
                    url += "/-/presentation";
                }
                else if (docType.Equals("spreadsheets"))
                {
                    url += "/-/spreadsheet";
                }
                else if (docType.Equals("drawing"))
                {
                    url += "/-/drawing";
                }
                else if (docType.Equals("folder"))
                {
                    url += "/-/folder";
                }
            }
            
            // Show folders StartModifiedDate EndModifiedDate Recursive
            url += "?showroot=true";
            
            // MaxResults
            int maxResults = StringUtil.SU(context.mg("maxresults"));
            // The page size sent is capped at 100, but maxResults keeps the full value and limits
            // the total further down. For 250, each page asks for 100 entries and listing stops
            // after the 250th item.
            if (maxResults > 100)
            {
                url += "&max-results=100";
            }
            else
            {
                // For maxresults 20 this appends "&max-results=20".
                url += "&max-results=" + maxResults;
            }

            string query = context.mg("query");
            
            // Title
            string Title = context.mg("title");
            // Owner
            string Owner = context.mg("owner");
            // Writer
            string Writer = context.mg("writer");
            // Reader
            string Reader = context.mg("reader");
            // StartModifiedDate
            string StartModifiedDate = context.mg("startmodifieddate");
            // EndModifiedDate
            string EndModifiedDate = context.mg("endmodifieddate");
            
            // Each text filter is added only when its check passes and goes through StringUtil.SX.
            // The two dates go through FormatTimestamp and are sent as edited-min and edited-max.
            if (!StringUtil.SM(Title))
            {
                url = url + "&title=" + StringUtil.SX(Title);
            }

            // Each flag is read through StringUtil.mQ with false as the second argument and adds
            // its parameter only in the true branch.
            if (StringUtil.mQ(context.mg("titleexact"), false))
            {
                url += "&title-exact=true";
            }

            if (!StringUtil.SM(StartModifiedDate))
            {
                url = url + "&edited-min=" + this.FormatTimestamp(StartModifiedDate);
            }

            if (!StringUtil.SM(EndModifiedDate))
            {
                url = url + "&edited-max=" + this.FormatTimestamp(EndModifiedDate);
            }

            if (StringUtil.mQ(context.mg("showdeleted"), false))
            {
                url += "&showdeleted=true";
            }

            if (StringUtil.mQ(context.mg("showfolders"), false))
            {
                url += "&showfolders=true";
            }

            if (!StringUtil.SM(Owner))
            {
                url = url + "&owner=" + StringUtil.SX(Owner);
            }

            if (!StringUtil.SM(Writer))
            {
                url = url + "&writer=" + StringUtil.SX(Writer);
            }

            if (!StringUtil.SM(Reader))
            {
                url = url + "&reader=" + StringUtil.SX(Reader);
            }

            if (!StringUtil.SM(query))
            {
                url = url + "&q=" + StringUtil.SX(query);
            }

            // Loop until next = ""
            
            // Url to be fired and the next url link
            string next = url;
            
            // Record Info
            int rec_info = 1;
            #endregion

            #region module specific code

            // The first pass fetches the built query URL. Each pass then replaces next with the
            // feed's next link, so later passes fetch the following pages.
            do
            {
                
                // Query response
                string result = "";

                string exception_Info = "";

                try
                {
                    result = SendWithVersion (GoogleServiceBase.GetMethod, "", authToken, next, "3.0");
                }
                catch (CommandException ex)
                {
                    if (StringUtil.SM(exception_Info))
                    {
                        throw new DocsCommandException(ex);
                    }
                    throw new DocsCommandException(exception_Info);
                }

                
                // The next link is read right after parsing and before the entries. This lets the
                // limit check below overwrite it with an empty value and end the outer loop.
                FeedReader ext_xmldoc = new FeedReader(context, result);

                // Next URL
                next = ext_xmldoc.X("/feed/link[@rel='next']", "@href");
                
                // Node path
                string entryPath = "/feed/entry";
                
                // No of nodes
                int entryCount = ext_xmldoc.M(entryPath);
                
                // For values
                int index = 1;
                
                // No of nodes
                while (index <= entryCount)
                {
                    // Title
                    context.SS("title", ext_xmldoc.X(entryPath + "[" + index
                     + "]/title", null));
                    // Etag
                    context.SS("etag", ext_xmldoc.T(entryPath + "[" + index
                     + "]", "gd:etag", "http://schemas.google.com/g/2005"));
                    // Id
                    context.SS("id", ext_xmldoc.X(entryPath + "[" + index
                     + "]/id", null));
                    // rss:guid
                    context.SS("rss:guid", ext_xmldoc.X(entryPath 
                        + "[" + index + "]/id", null));
                    // rss:link
                    context.SS("rss:link", ext_xmldoc.X(entryPath
                        + "[" + index + "]/content", "@src"));
                    // pdflink
                    context.SS("pdflink" , ext_xmldoc.X(entryPath
                        + "[" + index + "]/content", "@src"));
                    // published
                    context.SS("published", this.FormatTimestamp(ext_xmldoc.X(entryPath 
                        + "[" + index + "]/published", null)));
                    // updated
                    context.SS("updated", ext_xmldoc.X(entryPath 
                        + "[" + index + "]/updated", null));
                    // author_name
                    context.SS("author_name", ext_xmldoc.X(entryPath 
                        + "[" + index + "]/author/name", null));
                    // author_email
                    context.SS("author_email", ext_xmldoc.X(entryPath
                        + "[" + index + "]/author/email", null));
                    // lastmodifiedby_name
                    context.SS("lastmodifiedby_name",ext_xmldoc.X(entryPath
                        + "[" + index + "]/gd:lastModifiedBy/name", null));
                    // lastmodifiedby_email
                    context.SS("lastmodifiedby_email"   ,
                       ext_xmldoc.X(entryPath 
                        + "[" + index + "]/gd:lastModifiedBy/email", null));
                    // lastviewed
                    context.SS("lastviewed",
                        ext_xmldoc.X(entryPath 
                            + "[" + index + "]/gd:lastViewed", null));
                    // label
                    ext_xmldoc.s("label",
                        entryPath + "[" + index
                            + "]/category[@scheme='http://schemas.google.com/g/2005/labels']", "@label");
                    // kind
                    context.SS("kind",ext_xmldoc.X(entryPath 
                     + "[" + index + "]" + 
                        "/category[@scheme='http://schemas.google.com/g/2005#kind']", 
                        "@label"));
                    // acllink
                    context.SS("acllink",ext_xmldoc.X(entryPath + "[" + index
                     + "]" + "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "@href"));
                    // rss:link
                    context.SS("rss:link",ext_xmldoc.X(entryPath + "[" + index
                     + "]/link[@rel='alternate']", "@href"));
                    // weblink
                    context.SS("weblink",ext_xmldoc.X(entryPath + "[" + index
                     + "]/link[@rel='alternate']", "@href"));
                    // parentname
                    context.SS("parentname",ext_xmldoc.X(entryPath + "[" + index
            + "]/link[@rel='http://schemas.google.com/docs/2007#parent']", "@title"));
                    // parentid
                    context.SS("parentid",ext_xmldoc.X(entryPath + "[" + index
            + "]/link[@rel='http://schemas.google.com/docs/2007#parent']", "@href"));
                    // resourceid
                    context.SS("resourceid",ext_xmldoc.X(entryPath + "[" + index
                     + "]/gd:resourceId", null));

                    // Entries are addressed as /feed/entry[N] with 1-based positions. published
                    // goes through FormatTimestamp, while updated is written as read. The Su label
                    // uses rec_info: with 100 entries per page, the first entry of page two is
                    // "Item #101".
                    context.Su (
                     "Item #" + rec_info, null);
                    rec_info++;

                    // With maxresults 3, items 1 to 3 are emitted and rec_info reaches 4. next is
                    // then cleared and both loops end, even if the page or feed holds more
                    // entries.
                    if (rec_info > maxResults)
                    {
                        next = "";
                        // break leaves only the inner loop; clearing next first is what stops the
                        // do-while.
                        break;
                    }
                    else
                    {
                        // index advances only while the limit has not been reached.
                        index++;
                    }

                }

            } while (!StringUtil.SM(next));

            #endregion
        }
        
        public string Description () {
            string description = "";
            return description;
        }
        
    }
}
