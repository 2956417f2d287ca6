/*
 * Shared base for the Docs operations. It holds the feed and namespace URLs they use and helpers
 * built on the inherited DocsConstants members. ResolveDocumentId turns either an id input or an
 * exact title into a resource id, querying the feed with W only when it must search. The three
 * Build methods return small Atom XML entries that the operations send as request bodies: one
 * naming a kind and title, one carrying an etag and title, and one describing an ACL rule.
 */
using System;

namespace GmailConnector
{
    class DocsOperationBase : DocsConstants {
        public static string IdOutputDeclaration = "<output name=id desc='The identifier of the entry.'/>";
        public static string TitleOutputDeclaration = "<output name=title desc='The title of the entry.'/>";
        /// <summary>
        /// Passed as the service name to c by every operation here, except spreadsheet export,
        /// which switches to its own.
        /// </summary>
        public static string DocsServiceName = "writely";
        /// <summary>
        /// Base for item and ACL URLs; operations append "/" + id, "/contents", "/acl" or a query
        /// string.
        /// </summary>
        public static string DocsFeedUrl = "https://docs.google.com/feeds/default/private/full";
        public static string AtomNamespace = "http://www.w3.org/2005/Atom";
        public static string DocsNamespace = "http://schemas.google.com/docs/2007";
        public static string GdNamespace = "http://schemas.google.com/g/2005";
        public static string KindSchemeUrl = "http://schemas.google.com/g/2005#kind";
        public static string AclNamespace = "http://schemas.google.com/acl/2007";
        public static string AccessRuleSchemeUrl = "http://schemas.google.com/acl/2007#accessRule";
        /// <summary>
        /// An id input in the context takes precedence over title and is returned as its last path
        /// segment through BT, e.g. ".../full/document%3Aabc" gives BT of "document%3Aabc". An id
        /// with no "/" is used whole. Otherwise title is searched and must be non-null, since
        /// ToLower is called on it below.
        /// </summary>
        protected internal string ResolveDocumentId(IRequestContext context, string title, bool isFolder) {
            string id, auth, url;

            if (!OperationHelper.Bh(context.tE("id"))) {
                id = context.tE("id");
                return OperationHelper.BT(id.Substring(id.LastIndexOf("/") + 1));
            }
            auth = c(context, DocsServiceName);
            url = DocsFeedUrl + "?title=" + OperationHelper.BX(title);
            bool folder = isFolder;
            // Folder searches use the folder category path with showfolders=true. Both forms
            // already contain a "?", so title-exact is appended with "&".
            if (folder) {
                url = DocsFeedUrl + "/-/folder?showfolders=true&title=" + OperationHelper.BX(title);
            }
            url += "&title-exact=true";
            string response = "";
            try
            {
                response = W(P, "", auth, url, "3.0");
            }
            catch (GoogleApiException Exception){
                if (response != null && !response.Equals("")) {
                  throw new OperationException(response);
                }
                throw new OperationException(Exception);
            }
            XPathRowReader reader = new XPathRowReader(context, response);
            string entryPath = "/feed/entry";
            int count = reader.CountNodes(entryPath);
            for (int index = 1; index <= count; index++) {
                // The server's matches are rechecked case-insensitively, and the first entry that
                // matches wins; its gd:resourceId is returned. No match falls through to a
                // DocsCoreException with the title filled into {0}.
                if (reader.ReadValue(entryPath + "[" + index + "]/title", null).ToLower().Equals(title.ToLower())) {
                    return reader.ReadValue(entryPath + "[" + index + "]/gd:resourceId", null);
                }
            }
            throw ErrorFactory.r("DocsCoreException", "{0} is invalid or does not exist.", new object[] { title });
        }
        protected internal string BuildCategoryEntry(string kind, string title) {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            builder.Dt("<entry xmlns='" + AtomNamespace + "' xmlns:docs='" + DocsNamespace + "' >");
            // kind and title are passed through Bq before being placed in the XML.
            builder.Dt("<category scheme='" + KindSchemeUrl + "' term='" + OperationHelper.Bq(kind) + "'></category>");
            builder.Dt("<title>" + OperationHelper.Bq(title) + "</title>");
            builder.Dt("</entry>");
            return builder.ToString();
        }
        /// <summary>
        /// The etag is written as a gd:etag attribute on the root entry, next to a title element.
        /// </summary>
        protected internal string BuildEtagEntry(string etag, string title) {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            builder.Dt("<entry xmlns='" + AtomNamespace + "' xmlns:docs='" + DocsNamespace + "' xmlns:gd='" + GdNamespace + "' gd:etag='" + OperationHelper.Bq(etag) + "'>");
            builder.Dt("<title>" + OperationHelper.Bq(title) + "</title>");
            builder.Dt("</entry>");
            return builder.ToString();
        }
        /// <summary>
        /// Callers pass scopeType lowercased. Exactly "default" emits a scope with no value
        /// attribute, so scope is ignored in that case. scopeType must not be null, since Equals is
        /// called on it.
        /// </summary>
        protected internal string BuildAclEntry(string role, string scope, string scopeType) {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            builder.Dt("<entry xmlns='" + AtomNamespace + "' xmlns:gAcl='" + AclNamespace + "' >");
            builder.Dt("<category scheme='" + KindSchemeUrl + "' term='" + AccessRuleSchemeUrl + "'></category>");
            builder.Dt("<gAcl:role value='" + OperationHelper.Bq(role) + "'/>");
            bool hasScopeValue = !scopeType.Equals("default");
            if (!hasScopeValue) {
                builder.Dt("<gAcl:scope type='default'/>");
            } else {
                builder.Dt("<gAcl:scope type='" + OperationHelper.Bq(scopeType) + "' value='" + OperationHelper.Bq(scope) + "'/>");
            }
            builder.Dt("</entry>");
            return builder.ToString();
        }
    }
}
