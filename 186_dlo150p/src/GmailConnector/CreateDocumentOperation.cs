/*
 * Creates a new, empty Docs item of a given type, optionally inside a folder. Execute first
 * chooses the target feed. A folderid input wins; a foldername is resolved to an id with
 * ResolveDocumentId; with neither, the item goes to DocsFeedUrl itself. It then builds an Atom
 * entry with BuildCategoryEntry whose kind is the docs schema URL plus the lowercased type, and
 * sends it with W and DocsConstants.ctb. Fields of the returned entry are copied to the outputs.
 */
using System;

namespace GmailConnector
{
    class CreateDocumentOperation : DocsOperationBase, IOperation {
        public void Execute(IRequestContext context) {
            string auth, url, folderId, folderName, resolvedFolderId, name, type, response;
            XPathRowReader reader;
            if (OperationHelper.S()) {
                OperationHelper.KT(context, null);
            }
            w = context;
            auth = c(context, DocsOperationBase.DocsServiceName);
            url = DocsOperationBase.DocsFeedUrl;
            folderId = context.tE("folderid");
            folderName = context.tE("foldername");
            if (!OperationHelper.Bh(folderId)) {
                // A full URL is cut to its last segment: ".../folder%3Aabc" becomes
                // "folder%3Aabc", giving DocsFeedUrl + "/folder%3Aabc/contents". A value with no
                // "/" is used as given.
                if (folderId.Contains("/")) {
                    folderId = folderId.Substring(folderId.LastIndexOf("/") + 1);
                }
                url = url + "/" + folderId + "/contents";
            } else {
                if (!OperationHelper.Bh(folderName)) {
                    // isFolder is true, so the lookup searches the folder category. An unknown
                    // name throws from ResolveDocumentId before anything is created. If the
                    // context also has an id input, ResolveDocumentId returns that id's last
                    // segment instead of searching by name.
                    resolvedFolderId = ResolveDocumentId(context, folderName, true);
                    url = url + "/" + OperationHelper.BX(resolvedFolderId) + "/contents";
                }
            }
            name = context.tE("name");
            type = context.tE("type");
            // The descriptor's default for type is applied here when no type is given.
            if (OperationHelper.Bh(type)) {
                type = "Document";
            }
            // Because type was defaulted just above, only a blank name can trigger this error.
            if (OperationHelper.Bh(name) || OperationHelper.Bh(type)) {
                throw ErrorFactory.r("DocsCreateException", "The name and the type of document must be specified.", new object[0]);
            }
            string kind = "http://schemas.google.com/docs/2007#" + type.ToLower();
            string body = BuildCategoryEntry(kind, name);
            response = "";
            try {
                response = W(DocsConstants.ctb, body, auth, url, "3.0");
            } catch (GoogleApiException Exception) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(Exception);
            }
            string entryPath = "/entry";
            reader = new XPathRowReader(context, response);
            context.ps("title", reader.ReadValue(entryPath + "/title", null));
            context.ps("id", reader.ReadValue(entryPath + "/id", null));
            // id and rss:guid receive the same value, as do weblink and rss:link below.
            context.ps("rss:guid", reader.ReadValue(entryPath + "/id", null));
            context.ps("pdflink", reader.ReadValue(entryPath + "/content", "src"));
            // Labels go through ExtractResponseValue rather than ps, matching the label# output
            // declared in the descriptor.
            reader.ExtractResponseValue("label", entryPath + "/category[@scheme='http://schemas.google.com/g/2005/labels']", "@label");
            context.ps("kind", reader.ReadValue(entryPath + "/category[@scheme='http://schemas.google.com/g/2005#kind']", "label"));
            context.ps("acllink", reader.ReadValue(entryPath + "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "href"));
            context.ps("weblink", reader.ReadValue(entryPath + "/link[@rel='alternate']", "href"));
            context.ps("rss:link", reader.ReadValue(entryPath + "/link[@rel='alternate']", "href"));
            // Unlike the ACL operations, these outputs are not gated on the reply's root being
            // named entry.
            context.ps("success", "true");
            context.pv("Document created",null);
        }



        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Create a document to Google Docs.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='name'          desc='Name assigned to the new document on Google.' required='true' />");
            builder.Dt("<input name='type'          desc='The type of document (document, spreadsheet, presentation...). Possible values are: Document,Presentation,Spreadsheet,Drawing,Folder' default='Document' />");
            builder.Dt("<input name='folderid'      desc='The ID of the folder where the document is to be located. This can be obtained by a call to googleDocsListDocs with showfolders true. This should appear as folder:XXXXXXX and not the entire http:// url. You may also have to replace %3A with a : ' />");
            builder.Dt("<input name='foldername'    desc='Name of the folder where the document is to be located.' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=acllink        desc='Link to the document&apos;s ACL feed.' />");
            builder.Dt("<output name=id             desc='The ID assigned to the document.' />");
            builder.Dt("<output name=kind           desc='The type of document (document, spreadsheet, presentation, pdf).' />");
            builder.Dt("<output name=label#         desc='Label associated with the document (i.e. starred, etc.).' />");
            builder.Dt("<output name=pdflink        desc='Link to the PDF version of the file.' />");
            builder.Dt("<output name=success        desc='Indication that the operation was successfully completed.'  />");
            builder.Dt("<output name=title          desc='The title for the document.' />");
            builder.Dt("<output name=weblink        desc='The URL that represents a web link to this document.' />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
