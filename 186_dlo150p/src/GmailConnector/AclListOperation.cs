/*
 * Lists every entry in the ACL feed of one Docs resource. Execute checks the id input, turns its
 * last path segment into DocsFeedUrl + segment + "/acl", and reads that feed with W and
 * DocsConstants.P. It emits one result row per Atom entry in the reply. Each row carries the
 * entry's edit link as aclid, which is the value AclUpdateOperation matches against and
 * AclDeleteOperation uses as its URL.
 */
using System;

namespace GmailConnector
{
    class AclListOperation : DocsOperationBase, IOperation {
        public void Execute(IRequestContext context) {
            string auth, url, path, response, id;
            XPathRowReader reader;
            if (OperationHelper.S()) {
                OperationHelper.KT(context, null);
            }
            w = context;
            auth = c(context, DocsOperationBase.DocsServiceName);
            url = DocsOperationBase.DocsFeedUrl;
            id = context.tE("id");
            if (OperationHelper.Bh(id)) {
                throw ErrorFactory.r("DocsACLListException", "The Id must be specified.", new object[0]);
            }
            // The slice keeps the slash: an id ending in "/folder%3Aabc" yields "/folder%3Aabc"
            // and the URL DocsFeedUrl + "/folder%3Aabc/acl"; an id without "/" makes Substring
            // throw ArgumentOutOfRangeException.
            path = id.Substring(id.LastIndexOf("/"));
            url = url + path + "/acl";
            response = "";
            try {
                response = W(DocsConstants.P, null, auth, url, "3.0");
            }  catch (GoogleApiException Exception) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(Exception);
            }
            reader = new XPathRowReader(context, response);
            string entryPath = "/feed/entry";
            // XPath positions start at 1, so the loop runs from 1 to count inclusive; a feed with
            // no entries gives count 0 and no rows, without any error.
            int count = reader.CountNodes(entryPath);
            for (int index = 1; index <= count; index++) {
                context.ps("aclid", reader.ReadValue(entryPath + "[" + index + "]/link[@rel='edit']", "href"));
                context.ps("updated", reader.ReadValue(entryPath + "[" + index + "]/updated", null));
                context.ps("title", reader.ReadValue(entryPath + "[" + index + "]/title", null));
                context.ps("role", reader.ReadValue(entryPath + "[" + index + "]/gAcl:role", "value"));
                context.ps("scope", reader.ReadValue(entryPath + "[" + index + "]/gAcl:scope", "value"));
                context.ps("type", reader.ReadValue(entryPath + "[" + index + "]/gAcl:scope", "type"));
                // Each entry's six ps values are followed by one pv call labelled "Item #" plus
                // the 1-based position, e.g. "Item #3" for the third entry.
                context.pv("Item #" + index, null);
            }
        }



        /// <summary>
        /// The declared outputs match the six fields set for each row; no success output is
        /// declared or set.
        /// </summary>
        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Get all ACL entries of the ACL for a document, file, or collection.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='id'          desc='The id of the documents, folder.' required='true' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=aclid        desc='The id of the ACL entry.' />");
            builder.Dt("<output name=updated      desc='The updated time of the ACL entry.' />");
            builder.Dt("<output name=title        desc='The title of the ACL entry.' />");
            builder.Dt("<output name=role         desc='The role of the ACL entry.' />");
            builder.Dt("<output name=scope        desc='The scope of the ACL entry.' />");
            builder.Dt("<output name=type         desc='The scope type of the ACL entry.' />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
