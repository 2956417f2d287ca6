/*
 * Updates an existing Google Data entry at its edit link. The caller either supplies the whole
 * Atom entry, or the current entry is fetched and its content, title and subtitle text are swapped
 * by string replacement on the raw XML. The resulting body is then posted back to the same edit
 * link, and the response is passed to genericRespond with success set to "true". xmlEscape keeps
 * old and new text in the same escaped form for those replacements.
 */
namespace dlo150T {
    using System;
    using System.Web;
    using System.Text;
    using System.Security.Cryptography.X509Certificates;
    using EvdeFen.ODBCm;
    
    internal class HTTPGmailUpdate : HTTPGmailPost, Operation2 {
        /// <summary>
        /// Updates an existing entry.
        /// </summary>
        public void handleOperation(ProcData doc) {
            if(Utils.passIntegrityCheck2()){
                Utils.getIntegrityCheck2(doc, null);
            }
            this.m = doc;
            
            // The service name chosen here is used for both the fetch and the update below.
            string name = parseName(doc, doc.prop("service"));
            string atomEntry = null;
            string ret = null;
            // A supplied entry is posted as it is, and the title, content and subtitle properties
            // are then ignored.
            if(!Utils.isNullOrWhitespace(doc.prop("entry"))) {
                atomEntry = doc.prop("entry");
            }
            else {
                
                try {
                    // The current entry is fetched first so that elements the caller does not
                    // change are sent back untouched.
                    ret = post(GET, null, name, doc.prop("editlink"));
                }
                catch(EvdeFenAtomLinkException ce) {
                    if(!Utils.isNullOrWhitespace(ret))
                        throw new EvdeFenAtomLinkAPIException(ret);
                    else
                        throw new EvdeFenAtomLinkAPIException(ce);
                }
                
                XmlDomParser xmlParser = new XmlDomParser();
                xmlParser.SetBuildDom(true);
                xmlParser.Config("CacheContent=true");
                xmlParser.Parse(ret);
                // Children of the node at "/" are checked by name without regard to case; anything
                // other than content, title and subtitle is left as fetched.
                xmlParser.SetXPath("/");
                int childCount = xmlParser.GetChildCount();
                for(int tmpIndex = 0; tmpIndex < childCount; tmpIndex++) {
                    if(xmlParser.GetType(tmpIndex).ToLower().Equals("content")) {
                        // The replacement matches the old text immediately followed by its closing
                        // tag, so attributes on the opening tag do not matter. For example, a new
                        // title "Q&A" is written as "Q&amp;A</title>". String.Replace changes
                        // every place that pattern occurs in ret.
                        if(!Utils.isNullOrWhitespace(doc.prop("content")))   
                            ret = ret.Replace(xmlEscape(xmlParser.GetTextData(tmpIndex))+"</content>", xmlEscape(doc.prop ("content"))+"</content>");
                    }
                    else if(xmlParser.GetType(tmpIndex).ToLower().Equals("title")) {
                        if(!Utils.isNullOrWhitespace(doc.prop("title")))
                            ret = ret.Replace(xmlEscape(xmlParser.GetTextData(tmpIndex))+"</title>", xmlEscape(doc.prop("title"))+"</title>");
                    }
                    else if(xmlParser.GetType(tmpIndex).ToLower().Equals("subtitle")) {
                        if(!Utils.isNullOrWhitespace(doc.prop("subtitle")))
                            ret = ret.Replace(xmlEscape(xmlParser.GetTextData(tmpIndex))+"</subtitle>", xmlEscape(doc.prop("subtitle"))+"</subtitle>");
                    }
                }
                atomEntry = ret;
            }
            // Cleared so that the catch below cannot report the earlier GET response as the error
            // body.
            ret = null;
            try{
                ret = post(POST, atomEntry, name, doc.prop("editlink"));
            }
            catch(EvdeFenAtomLinkException ce) {
                if(!Utils.isNullOrWhitespace(ret))
                    throw new EvdeFenAtomLinkAPIException(ret);
                else
                    throw new EvdeFenAtomLinkAPIException(ce);
            }
            
            // Set only after the POST returns without an exception.
            doc.addProp("success", "true");
            
            genericRespond(doc, "Entry updated", null, ret);
        }
        
        /// <summary>
        /// Returns null for null input. '&amp;' is replaced first so that the entities added next
        /// are not escaped twice; "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c". Quotes are left as
        /// they are, which is enough for element text.
        /// </summary>
        private static string xmlEscape(string s) {
            if(s == null)
                return s;
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
        
        public string getInfo() {
            StringBuilder sb = new StringBuilder();
            sb.Append("<rsb:info desc='Update an existing entry.'>");
            sb.Append (HTTPGmailPost.service);
            sb.Append (HTTPGmailPost.integrityCheckStr);
            sb.Append (HTTPGmailPost.ouathKeyVars);
            sb.Append (HTTPGmailPost.USERNAME);
            sb.Append (HTTPGmailPost.PASSWORD);
            sb.Append (HTTPGmailPost.OAUTHKEY);
            sb.Append (HTTPGmailPost.clientid);
            sb.Append (HTTPGmailPost.clientSecret);
            sb.Append (HTTPGmailPost.REFRESHTOKEN);
            sb.Append (HTTPGmailPost.ACCESSTOKEN);
            sb.Append (HTTPGmailPost.tablenameinput);

            sb.Append ("<input  name=authorname     desc='The name of the author of the entry. Note that not all Google services support this.' />");
            sb.Append ("<input  name=authoremail    desc='The author&apos;s email address. Note that not all Google services support this.' />");
            sb.Append ("<input  name=editlink       desc='The edit link of the entry to update. This can be obtained from the googleDataSearch operation.' required='true' />");
            sb.Append ("<input  name=title          desc='The title of the entry.' />");
            sb.Append ("<input  name=content        desc='The content of the entry.' />");
            sb.Append ("<input  name=contenttype    desc='The type of the content (TEXT, HTML, or XHTML).' values='TEXT,HTML,XHTML' default='TEXT' />");
            sb.Append ("<input  name=subtitle       desc='The subtitle of the entry.'  />");
            sb.Append ("<input  name=entry          desc='The atom entry to insert. If this is provided the other entry elements are ignored.' />");
            
            sb.Append ("<output name=author_name    desc='The entry author&apos;s name.' />");
            sb.Append ("<output name=author_email   desc='The entry author&apos;s email.' />");
            sb.Append ("<output name=content        desc='The content for this entry.' />");
            sb.Append ("<output name=title          desc='The title for this entry.' />");
            sb.Append ("<output name=success        desc='Boolean indication of successful insert.' />");
            sb.Append ("<output name=updated        desc='The date and time this entry was last updated.' />");
            sb.Append ("<output name=*              desc='Other output is determined by the service being accessed.' />");
            
            sb.Append("</rsb:info>");
            
            return sb.ToString();
        }
    }
}
