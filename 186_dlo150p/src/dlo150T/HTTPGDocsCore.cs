/*
 * Looks up Google Docs entries by title and builds the Atom XML request bodies that Docs feed
 * calls send. search either trusts an identifier given in the "id" property or queries the feed at
 * containerURL and picks a matching title. The three builders join strings around the shared
 * namespace and scheme constants below, so editing one constant changes every body that uses it.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Text;
using EvdeFen.ODBCm;
using System.Security.Cryptography.X509Certificates;

namespace dlo150T {
	internal class HTTPGDocsCore : HTTPGmail {
		/// <summary>
		/// Ready-made output descriptions in the same attribute format that the getInfo methods
		/// append.
		/// </summary>
		public static string idOutput = "<output name=id desc='The identifier of the entry.'/>";
		public static string titleOutput = "<output name=title desc='The title of the entry.'/>";
		public static string writely = "writely";
		/// <summary>
		/// Base feed URL for search; the folder query appends a path to it, so it must not end with
		/// '/'.
		/// </summary>
		public static string containerURL = "https://docs.google.com/feeds/default/private/full";
		public static string atomNS = "http://www.w3.org/2005/Atom";
		public static string docs = "http://schemas.google.com/docs/2007";
		public static string gd = "http://schemas.google.com/g/2005";
		/// <summary>
		/// Category scheme shared by buildDocEntry and aclEntry; only the term differs between
		/// them.
		/// </summary>
		public static string KINDSCHEME = "http://schemas.google.com/g/2005#kind";
		public static string cs = "http://schemas.google.com/acl/2007";
		public static string accessRule = "http://schemas.google.com/acl/2007#accessRule";

    	/// <summary>
    	/// Returns a resource identifier. When "id" is set, no request is made: the tail of id just
    	/// past its last '/' is decoded and returned. For "a/b/c", LastIndexOf gives 3 and 4 is
    	/// passed on; with no '/' the index becomes 0 and the whole id is used. Otherwise the feed
    	/// is searched and the gd:resourceId of the first entry whose title matches is returned.
    	/// </summary>
    	internal protected string search(ProcData p, string docName, bool isFolder) {
			string id = null;
			if(!Utils.isNullOrWhitespace(p.prop("id"))) {
				id = p.prop("id");
				return Utils.decode(StringUtils.lastSubString(id, id.LastIndexOf("/")+1));
			}
			else {
				String service = this.parseName(p, writely);
				// Each query is a plain title search by default; the folder form adds
				// showfolders=true so that folder entries are listed.
				String searchLink = containerURL + "?title=" + Utils.encode(docName);
				if(isFolder)
					searchLink = containerURL + "/-/folder?showfolders=true&title=" + Utils.encode(docName);
				// Added in both branches with '&', which works because each base URL above already
				// contains a '?'.
				searchLink += "&title-exact=true";
				String searchResult = "";

				try {
					searchResult = this.get(GET, "", service, searchLink, "3.0");
				}
				catch(EvdeFenAtomLinkException ce) {
					if(!Utils.isNullOrWhitespace(searchResult))
						throw new EvdeFenAtomLinkAPIException(searchResult);
					else
						throw new EvdeFenAtomLinkAPIException(ce);
				}
				
				EvdeFenAnyXmlParser xmlParser = new EvdeFenAnyXmlParser(p, searchResult);
				String entryNode = "/feed/entry";
				// The returned value is used as the entry count for 1-based XPath indexes. With
				// zero entries the loop is skipped and the throw below runs.
				Int32 entryCount = xmlParser.FindFirstIndex(entryNode);
				for(int i = 1; i <= entryCount; i++) {
					// Titles are compared after lowercasing both sides, so "Report" matches
					// "report". When several entries match, the first one in feed order wins.
					if(xmlParser.getSave(entryNode+"["+i+"]/title").ToLower().Equals(docName.ToLower())) {
	    				return xmlParser.getSave(entryNode+"["+i+"]/gd:resourceId");
					}
				}
				throw EvdeFenException.make("DocsCoreException", "{0} is invalid or does not exist.", docName);
			}
		}
    
		
		/// <summary>
		/// docType goes into the term attribute unescaped, while title passes through Utils.escape.
		/// Callers must pass a docType that is already safe inside single quotes.
		/// </summary>
		internal protected string buildDocEntry(String docType, string title) {
			StringBuilder sb = new StringBuilder();
			sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			sb.Append("<entry xmlns='" + atomNS + "' xmlns:docs='" + docs + "' >");
			sb.Append("<category scheme='" + KINDSCHEME + "' term='" + docType + "'></category>");
			sb.Append("<title>" + Utils.escape(title) + "</title>");
			sb.Append("</entry>");
			return sb.ToString();
		}
		
		/// <summary>
		/// Unlike buildDocEntry, this writes no category element, so the entry's kind is not part
		/// of the body.
		/// </summary>
		internal protected string buildDocUpdateEntry(String etag, string title) {
			StringBuilder sb = new StringBuilder();
			sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			// The gd prefix is bound to the gd namespace URI, so gd:etag
			// sits in that namespace. etag is inserted without escaping.
			sb.Append("<entry xmlns='" + atomNS + "' xmlns:docs='" + docs + "' xmlns:gd='" + gd + "' gd:etag='" + etag + "'>");
			sb.Append("<title>" + Utils.escape(title) + "</title>");
			sb.Append("</entry>");
			return sb.ToString();
		}
		
		/// <summary>
		/// Builds an ACL access-rule entry. A type of "default" writes a scope with no value and
		/// ignores email. Any other type writes both attributes; for example, role "reader" and
		/// type "user" give &lt;gAcl:role value='reader'/&gt; followed by a scope with type='user'
		/// and the escaped email. role and type are inserted unescaped.
		/// </summary>
		internal protected string aclEntry(String role, string email, string type) {
			StringBuilder sb = new StringBuilder();
			sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			sb.Append("<entry xmlns='" + atomNS + "' xmlns:gAcl='" + cs + "' >");
			sb.Append("<category scheme='" + KINDSCHEME + "' term='" + accessRule + "'></category>");
			sb.Append("<gAcl:role value='" + role + "'/>");
			if(type.Equals("default")) {
				sb.Append("<gAcl:scope type='default'/>");
			}
			else {
				sb.Append("<gAcl:scope type='" + type + "' value='" + Utils.escape(email) + "'/>");
			}
			sb.Append("</entry>");
			return sb.ToString();
		}
    }
}
