namespace App.Records {
    using System;


    internal class UpdateDocumentMetadata : DocsCommandBase, ICommandHandler {

        public string Description () {
            string description = "";
            return description;
        }
        
        public void Execute(ICommandContext context) {
            #region initialize
            if (StringUtil.B ())
            {
                StringUtil.EQ (context, null);
            }

            this.f = context;

            // Authorization token
            string authToken = GetAuthToken(context, DocsCommandBase.Q);

            // module name specific url to be appended
            string url = DocsCommandBase.gib; 

            // Id
            string Id = context.mg("id");

            // NewName
            string newName = context.mg("newname");

            // Etag
            string etag = context.mg("etag");

            // All three inputs are required here, whereas delete treats etag as optional and falls
            // back to a wildcard.
            if (StringUtil.SM (Id) || StringUtil.SM (newName) || StringUtil.SM (etag))
            {
                throw new DocsCommandException("Id, Title and etag parameters must be specified");
            }

            // Id
            Id = ExtractResourceId (context.mg("id"));
            url += "/" + StringUtil.SX(Id);

            #endregion

            #region module specific code

            // Return type is .atom(default) xml document
            string updateResult = null;
            try
            {
                RowData ext_rs = new RowData();
                // The etag is used twice, as If-Match and as input to Y for the payload. Under
                // HTTP If-Match, the update only applies while the stored version still carries
                // that etag.
                ext_rs.M("If-Match", etag);
            updateResult = SendWithHeadersVersion (GoogleServiceBase.UpdateMethod, Y(etag, newName), authToken, url, ext_rs, "3.0");

            }catch(CommandException ex) {
                if(StringUtil.SM(updateResult)) {
                    throw new DocsCommandException (ex);
                }
                throw new DocsCommandException (updateResult);
            }
            
            // Parse it

            FeedReader ext_xmldoc = new FeedReader(context, updateResult);

            // The output columns mirror the per-entry columns of ListDocuments, read from the
            // single /entry root instead of /feed/entry[N].
            string entryPath = "/entry";

            // Output columns            
            // title= /entry/title
            // etag= /entry/@gd:etag
            // id= /entry/id
            // rss:guid = /entry/id
            // rss:link = /entry/content@src
            // pdflink = /entry/content@src
            // published = /entry/published
            // updated = /entry/updated
            // author_name= /entry/author/name
            // author_email= /entry/author/email
            // lastmodifiedby_name = /entry/gd:lastModifiedBy/name
            // lastmodifiedby_email = /entry/gd:lastModifiedBy/email
            // lastviewed = /entry/gd:lastViewed
            // label = /entry/category[@scheme='
            //         http://schemas.google.com/g/2005/labels']
            // kind = /entry/category[@scheme='http://schemas.
            //      google.com/g/2005#kind']
            // acllink = /entry/gd:feedLink[@rel='http://schemas
            //      .google.com/acl/2007#accessControlList']
            // rss:link = /entry/link[@rel='alternate']@href
            // weblink = /entry/link[@rel='alternate']@href
            // parentname = /entry/link[@rel='http://schemas
            //          .google.com/docs/2007#parent']@title
            // parentid = /entry/link[@rel='http://schemas.google
            //          .com/docs/2007#parent']@href
            // resourceid = /entry/gd:resourceId
            context.SS("title", ext_xmldoc.X(entryPath + "/title", null));
            // etag is read through T from the entry root in the gd namespace, so the etag returned
            // by the update reaches the output for use in a later call.
            context.SS("etag", ext_xmldoc.T(entryPath,
                    "gd:etag", "http://schemas.google.com/g/2005"));
            context.SS("id", ext_xmldoc.X(entryPath + "/id", null));
            context.SS("rss:guid", ext_xmldoc.X(entryPath + "/" +
                 "id", null));
            // rss:link is written twice, here from content@src and again below from the alternate
            // link; the later write comes from the alternate link.
            context.SS("rss:link", ext_xmldoc.X(entryPath + "/" +
                 "content", "@src"));
            context.SS("pdflink", ext_xmldoc.X(entryPath + "/" +
                 "content", "@src"));
            context.SS("published", this.FormatTimestamp(ext_xmldoc.X(entryPath + "/" +
                     "published", null)));
            context.SS("updated", ext_xmldoc.X(entryPath + "/" +
                 "updated", null));
            context.SS("author_name", ext_xmldoc.X(entryPath +
                 "/author/name", null));
            context.SS("author_email", ext_xmldoc.X(entryPath +
                 "/author/email", null));
            context.SS("lastmodifiedby_name", ext_xmldoc.X(entryPath +
                 "/gd:lastModifiedBy/name", null));
            context.SS("lastmodifiedby_email", ext_xmldoc.X(entryPath +
                 "/gd:lastModifiedBy/email", null));
            context.SS("lastviewed",
                 ext_xmldoc.X(entryPath + "/gd:lastViewed", null));
            // label goes through ext_xmldoc.s with the column name, not through context.SS.
            ext_xmldoc.s("label",
                entryPath + "/category[@scheme='" +
                "http://schemas.google.com/g/2005/labels']", "@label");
            context.SS("kind",
                 ext_xmldoc.X(entryPath + "/category" +
                 "[@scheme='http://schemas.google.com/g" +
                 "/2005#kind']", "@label"));
            context.SS("acllink", ext_xmldoc.X(entryPath +
                 "/gd:feedLink[@rel='http://schemas.googl" +
                 "e.com/acl/2007#accessControlList']", "@href"));
            context.SS("rss:link",
                 ext_xmldoc.X(entryPath + "/link[@rel='alternate']", "@href"));
            context.SS("weblink",
                 ext_xmldoc.X(entryPath + "/link[@rel='alternate']", "@href"));
            context.SS("parentname",ext_xmldoc.X(entryPath + "/link[@rel=" +
                     "'http://schemas.google.com/docs/2007#parent']", "@title"));
            context.SS("parentid", ext_xmldoc.X(entryPath + "" +
                 "/link[@rel='http://schemas.google.com/docs/2007#parent']", "@href"));
            context.SS("resourceid", ext_xmldoc.X(entryPath +
                 "/gd:resourceId", null));

            // The column is named "Success" here, while the other commands write "success".
            context.SS("Success", "true");
            context.vH();
            #endregion
        }
        private static string ExtractResourceId(string url) {
            string decoded;

            string[] segments;

            if (url == null)
            {
                return null;
            }
            else if (url.StartsWith("https://"))
            {
                decoded = StringUtil.SQ(url);

                segments = decoded.Split('/');

                // segments always has at least one element, since Split returns one even when no
                // '/' occurs. The test looks at the decoded text.
                if (!(segments[segments.Length - 1].Contains(":") || segments[segments.Length - 1].Contains(".")))
                {
                    // The recursive call receives the undecoded url, so each level decodes again
                    // before testing.
                    return ExtractResourceId(TextHelper.K(url, 0, url.LastIndexOf('/')));
                }
                else
                {
                    return TextHelper.K(decoded, decoded.LastIndexOf('/') + 1);
                }
            }
            else
            {
                return url;
            }
        }
    }
}
