/*
 * Shared helpers for Google Docs operations: feed and namespace constants, lookup of a document or
 * folder name to its resource ID, and builders for the Atom entry bodies used to create, retitle
 * and share items. getUserResourceId either parses a caller-supplied id or queries the documents
 * feed by exact title. The three builders only assemble XML strings and send nothing themselves.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.IO;

namespace rgo150m
{
    /// <summary>
    /// Google Docs Extension
    /// </summary>
    class Rsb150ServerGoogleDocs : Rsb150ServerGoogleApps
    {
        #region Constants

        /// <summary>
        /// Output fragments that operations can append to their rsb:info metadata.
        /// </summary>
        public static string US_RESOURCEID = "<output name=id desc='The identifier of the entry.'/>";
        public static string US_TITLE = "<output name=title desc='The title of the entry.'/>";
        
        public static string DOCS_URL = "writely";
        public static string DOCS_FEED = "https://docs.google.com/feeds/default/private/full";
        public static string ATOM_NS = "http://www.w3.org/2005/Atom";
        public static string DOCS_NS = "http://schemas.google.com/docs/2007";
        public static string GD_NS = "http://schemas.google.com/g/2005";

        public static string ATOM_SCHEME = "http://schemas.google.com/g/2005#kind";
        public static string ACL_NS = "http://schemas.google.com/acl/2007";
        public static string ACL_CATEGORY = "http://schemas.google.com/acl/2007#accessRule";

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the users resource ID.
        /// </summary>
        protected internal String getUserResourceId(EvdeFenODBCProcedureParams iApiParams, String name, Boolean folder)
        {
            // An id parameter skips the lookup: the text after the last "/" is URL-decoded, so
            // ".../full/document%3Aabc" gives "document:abc". With no "/", LastIndexOf returns -1,
            // so the whole string is decoded.
            if (!Utilities.isNullOrEmpty(iApiParams.getStringParam("id"))) {
                String lURI = iApiParams.getStringParam("id");
                return Utilities.urlDecode(StringUtilities.substring(lURI, lURI.LastIndexOf("/") + 1));
            } else {
                
                String lBase = getServiceURL(iApiParams, Rsb150ServerGoogleDocs.DOCS_URL);
                // Example: the name "Budget" gives "?title=Budget&title-exact=true" on the feed
                // URL. For a folder, the path gains /-/folder and the query starts with
                // showfolders=true before the title.
                String lURL = Rsb150ServerGoogleDocs.DOCS_FEED + "?title=" + Utilities.urlEncode(name);

                if (folder)
                {
                    lURL = Rsb150ServerGoogleDocs.DOCS_FEED + "/-/folder?showfolders=true&title=" + Utilities.urlEncode(name);
                }

                lURL += "&title-exact=true";
                
                // Starts empty, so a failed request is wrapped from the IOException.
                string responseEntry = "";

                // Get the response from the request.

                try {
                    // The request passes "3.0" as the final argument of perform_request.
                    responseEntry = perform_request(Rsb150ServerGoogleApps.RSB_GET, "", lBase, lURL, "3.0");
                } catch (IOException e) {
                    Boolean lBoolean = Utilities.isNullOrEmpty(responseEntry);

                    if (!lBoolean) {
                        throw new RSBException(responseEntry);
                    } else {
                        throw new RSBException(e);
                    }
                }

                XPathHelper lXPath  = new XPathHelper(iApiParams, responseEntry);

                string entryPath = "/feed/entry";

                // extract any entry nodes..
                int total = lXPath.count(entryPath);
                // Titles are compared again, case-insensitively, and the gd:resourceId of the
                // first match is returned. An empty feed or no matching title falls through to
                // DocsCoreException naming the item.
                for (int i = 1; i <= total; i++) {
                    if (lXPath.getValue(entryPath + "[" + i + "]/title", null).ToLower().Equals(name.ToLower())) {
                        String resourceId = lXPath.getValue(entryPath + "[" + i + "]/gd:resourceId", null);
                        return resourceId;
                    }
                }

                throw ConnectorException.create("DocsCoreException", "{0} is invalid or does not exist.",name);
            }
        }

        /// <summary>
        /// Creates an entry for a user entry.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="title"></param>
        protected internal String createEntry(String category, String title)
        {
            // Builds a minimal Atom entry with a kind category and a title. The title is passed
            // through Utilities.enc, while the category term is inserted as given.
            StringBuilder lBuilder = new StringBuilder();

            lBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            lBuilder.Append("<entry xmlns='" + Rsb150ServerGoogleDocs.ATOM_NS +
                            "' xmlns:docs='" + Rsb150ServerGoogleDocs.DOCS_NS + "' " + ">");

            lBuilder.Append("<category scheme='" + Rsb150ServerGoogleDocs.ATOM_SCHEME + "' term='" + category + "'></category>");

            lBuilder.Append("<title>" + Utilities.enc(title) + "</title>");

            lBuilder.Append("</entry>");

            string entry = lBuilder.ToString();

            return entry;
        }

        /// <summary>
        /// Builds a retitle body that carries the etag in a gd:etag attribute plus the new title
        /// only. The etag is inserted as given, and the title goes through Utilities.enc.
        /// </summary>
        protected internal String updateEntry(String etag, String title)
        {
            StringBuilder lBuilder = new StringBuilder();

            lBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            lBuilder.Append("<entry xmlns='" + Rsb150ServerGoogleDocs.ATOM_NS +
                            "' xmlns:docs='" + Rsb150ServerGoogleDocs.DOCS_NS +
                            "' xmlns:gd='" + Rsb150ServerGoogleDocs.GD_NS + "' gd:etag='" + etag + "'>");

            lBuilder.Append("<title>" + Utilities.enc(title) + "</title>");

            lBuilder.Append("</entry>");

            string entry = lBuilder.ToString();

            return entry;
        }

        /// <summary>
        /// Creates an entry for the ACL feed.
        /// </summary>
        protected internal String createEntryForAcl(String role, String value, String scope)
        {
            // The role is inserted as given. A scope of "default" writes no value attribute; any
            // other scope writes its type and the value passed through Utilities.enc. scope must
            // be non-null because Equals is called on it.
            StringBuilder lBuilder = new StringBuilder();

            lBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            lBuilder.Append("<entry xmlns='" + Rsb150ServerGoogleDocs.ATOM_NS + "' " + 
                                         "xmlns:gAcl='" + Rsb150ServerGoogleDocs.ACL_NS + "' >");

            lBuilder.Append("<category scheme='" + Rsb150ServerGoogleDocs.ATOM_SCHEME +
                "' term='" + Rsb150ServerGoogleDocs.ACL_CATEGORY + "'></category>");

            lBuilder.Append("<gAcl:role value='" + role + "'/>");
            if (scope.Equals("default")) {
                lBuilder.Append("<gAcl:scope type='default'/>");
            } else {
                lBuilder.Append("<gAcl:scope type='" + scope + "' value='" + Utilities.enc(value) + "'/>");
            }

            lBuilder.Append("</entry>");

            string entry = lBuilder.ToString();

            return entry;
        }

        #endregion
    }
}
