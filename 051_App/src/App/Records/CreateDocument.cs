/*
 * Creates a document entry. It reads the target folder, name and type from the context, then posts
 * a payload from l(category, name) with version "3.0". It then copies fields of the returned entry
 * into the context as output columns. The folder comes from folderid when that is given, and
 * otherwise from foldername passed through o with true. With neither, the request goes to the base
 * URL gib.
 */
namespace App.Records {
    using System;

    internal class CreateDocument : DocsCommandBase, ICommandHandler {
        public void Execute(ICommandContext context) {
            #region initialize
            if (StringUtil.B ())
            {
                StringUtil.EQ (context, null);
            }

            this.f = context;

            // Authorization token
            string authToken = GetAuthToken(context, DocsCommandBase.Q);
            
            // url to be added to 
            string url = DocsCommandBase.gib;
            
            string folderId = context.mg("folderid"); // FolderId
            
            // FolderName
            string fldName = context.mg("foldername");
            
            if (!StringUtil.SM(folderId))
            {
                
                if (folderId.Contains("/"))
                {
                    // A full folder URL is cut down to the part after its last "/" before it is appended
                    // to the URL.
                    folderId = TextHelper.K(folderId, folderId.LastIndexOf("/") + 1);
                }
                // For folderid "abc" the URL becomes gib + "/abc/contents". When both folderid and
                // foldername are given, folderid wins and foldername is never looked up.
                url += "/" + folderId + "/contents";
            }
            else if (!StringUtil.SM(fldName)) {
                // This branch is reached only when the folderid check fails. The third argument
                // true differs from the delete and export commands, which pass the isfolder input
                // or false to o.
                string fldId = o(context, fldName, true);
                
                url += "/" + StringUtil.SX(fldId) + "/contents";
            }

            string name = context.mg("name"); // Name

            string type = context.mg("type"); // Type

            // This check runs after the folder step, so a missing name or type fails only after
            // any lookup through o has already been made.
            if (StringUtil.SM(name) || StringUtil.SM(type))
            {
                throw DocsErrorFactory.l ("DocsCreateException", "The name and the type of document must be specified.");
            }

            // type is lower-cased and appended to the kind namespace, so type "Spreadsheet" gives
            // "...2007#spreadsheet". No list of allowed types is checked here.
            string category = "http://schemas.google.com/docs/2007#" + type.ToLower();

            #endregion

            #region construct payload

            string payload = l(category, name);

            #endregion

            #region module specific code

            // The document entry to create

            string entry = "";
            
            try
            {
                entry = SendWithVersion (GoogleServiceBase.InsertMethod, payload, authToken, url, "3.0");
            }
            catch (CommandException ex)
            {

                // Which DocsCommandBase exception constructor runs depends on the value entry
                // holds when SendWithVersion throws.
                if (StringUtil.SM(entry))
                {
                    throw new DocsCommandException(ex);
                }
                throw new DocsCommandException(entry);
            }
            
            // module name specific node path
            
            string entryPath = "/entry";
            
            // The column paths in the comment below are read from the single /entry root of the
            // response. "rss:guid" repeats "id", and "rss:link" repeats "weblink", each read again
            // from the same path.
            FeedReader ext_xml = new FeedReader(context, entry); // XML response parser

            // Output columns        
            // title= /entry/title
            // id= /entry/id
            // rss:guid = /entry/id
            // pdflink = /entry/content@src
            // label = /entry/category[@scheme='http://schemas.google.com/g/2005/labels']
            // kind = /entry/category[@scheme='http://schemas.google.com/g/2005#kind']@label
            // acllink = /entry/gd:feedLink[@rel='http://schemas.google.com/acl/2007#
            //           accessControlList']@href
            // weblink = /entry/link[@rel='alternate']@href
            // rss:link = /entry/link[@rel='alternate']@href            
            context.SS("title", ext_xml.X(entryPath + "/title", null));
            context.SS("id", ext_xml.X(entryPath + "/id", null));
            context.SS("rss:guid", ext_xml.X(entryPath + "/id", null));
            context.SS("pdflink", ext_xml.X(entryPath + "/content", "src"));
            // label is written through ext_xml.s with the column name, not through context.SS like
            // the other columns.
            ext_xml.s("label", entryPath + "/category[@scheme='http://schemas.google.com/g/2005/labels']", "@label");
            context.SS("kind", ext_xml.X(entryPath + "/category[@scheme='http://schemas.google.com/g/2005#kind']", "label"));
            context.SS("acllink", ext_xml.X(entryPath + 
                "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "href"));
            context.SS("weblink", ext_xml.X(entryPath + "/link[@rel='alternate']", "href"));
            context.SS("rss:link", ext_xml.X(entryPath + "/link[@rel='alternate']", "href"));

            // The success column and the "Document created" call come only after every column
            // above has been written.
            context.SS("success", "true");
            context.Su ("Document created", null);
            #endregion
        }
        
        public string Description () {
            string description = "";
            return description;
        }
        
    }
}
