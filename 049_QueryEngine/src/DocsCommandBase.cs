using System;
using QueryEngine;
namespace QueryEngine
{
    ///<summary>
    /// The shared constants and methods for Documents components.
    /// </summary>
    internal class DocsCommandBase : GoogleServiceClient {
        /// <summary>
        /// To get the id value according to the title from Google Documents.
        /// </summary>
        /// <param name="context"> runtime parameters for the component</param>
        /// <param name="title"> title of the item</param>
        /// <param name="isFolder"> whether it is folder</param>
        /// <returns> the id of the item</returns>
        protected internal string FindResourceId(RequestContext2 context, string title, bool isFolder) {
        bool flag;

        // A given id takes priority over the title, and no lookup is made in that case.
        flag = StringUtil.yv(context.Qz("id"));
        string id, url;
        string resourceId = null;

        if (!flag) {
            id = context.Qz("id");
            // The resource id is the decoded text after the last "/" of the id.
            string encodedId = StringUtil2.S(id, id.LastIndexOf("/") + 1);
            resourceId = StringUtil.yO(encodedId);
        } else {
            string authHeader = AuthorizeService(context, DocsCommandBase.ServiceName);

            url = DocsFeedUrl + "?title=" + StringUtil.yf(title);

            flag = !isFolder;
            //whether to get the folder itself, else get the documents
            if (!flag) url = DocsFeedUrl + "/-/folder?showfolders=true&title=" + StringUtil.yf(title);

            // This is added after the folder branch so that both url forms ask for exact title
            // matches.
            url += "&title-exact=true";


            string response = "";

            try{
                response = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, "", authHeader, url, "3.0");
            }catch(SinkException ex){
                flag = StringUtil.yv(response);
                if (!flag) throw new TimeParseException(response);
                throw new TimeParseException(ex);
            }

            FeedReader reader = new FeedReader(context, response);
            string entryPath = "/feed/entry";
            int count = reader.n(entryPath);
            int index = 1;
            while (index <= count) {
                // The service's exact match is checked again here without regard to case, and the
                // first matching entry is kept.
                flag = reader.v(entryPath + "[" + index + "]/title", null).ToLower().Equals(title.ToLower());
                if(flag){
                    resourceId = reader.v(entryPath + "[" + index + "]/gd:resourceId", null);
                    break;
                }
                index++;
            }

            // The loop breaks early only on a match, so an index past count means no title
            // matched.
            flag = index<=count;
            if(!flag) throw GoogleErrorMessages.CreateError("DocsCoreException", "{0} is invalid or does not exist.", title);
        }
        return resourceId;
    }
        /// <summary>
        /// To build the input XML request.
        /// </summary>
        /// <param name="kind"> the type of the request </param>
        /// <param name="title"> the title of the request </param>
        /// <returns> the request xml in String</returns>
        protected internal string BuildDocumentEntry(string kind, string title) {
        TextBuilder builder = new TextBuilder();
        builder.NV("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        builder.NV("<entry xmlns='" + AtomNamespace + "' xmlns:docs='" + DocsNamespace + "' >");
        builder.NV("<category scheme='" + KindScheme + "' term='" + kind + "'></category>");
        // The title is escaped because it is placed inside XML text.
        builder.NV("<title>" + StringUtil.yJ(title) + "</title>"); //escape the xml string for the request in case the title is invalid from the browser
        builder.NV("</entry>");
        string xml = builder.ToString();
        return xml;
    }
        /// <summary>
        /// To build the input XML request.
        /// </summary>
        /// <param name="etag"> the etag of the request </param>
        /// <param name="title"> the title of the request </param>
        /// <returns> the request xml in String</returns>
        protected internal string BuildEtagEntry(string etag, string title) {
        TextBuilder builder = new TextBuilder();
        builder.NV("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        // The etag is written as an attribute without escaping.
        builder.NV("<entry xmlns='" + AtomNamespace + "' xmlns:docs='" + DocsNamespace + "' xmlns:gd='" + GdNamespace + "' gd:etag='" + etag + "'>");
        builder.NV("<title>" + StringUtil.yJ(title) + "</title>"); //escape the xml string for the request in case the title is invalid from the browser
        builder.NV("</entry>");
        string xml = builder.ToString();
        return xml;
    }
        /// <summary>
        /// To build the input XML request for ACL.
        /// </summary>
        /// <param name="role"> the role of the request </param>
        /// <param name="scope"> the scope of the request </param>
        /// <param name="type"> the type of the request </param>
        /// <returns> the request xml in String</returns>
        protected internal string BuildAclEntry(string role, string scope, string type) {
        TextBuilder builder;
        builder = new TextBuilder();
        builder.NV("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        builder.NV("<entry xmlns='" + AtomNamespace + "' xmlns:gAcl='" + AclNamespace + "' >");
        builder.NV("<category scheme='" + KindScheme + "' term='" + AccessRuleScheme + "'></category>");
        builder.NV("<gAcl:role value='" + role + "'/>");

        bool flag;
        // A default scope has no value attribute; any other type carries the escaped scope as its
        // value.
        flag = !type.Equals("default");
        if (!flag) builder.NV("<gAcl:scope type='default'/>");
        else builder.NV("<gAcl:scope type='" + type + "' value='" + StringUtil.yJ(scope) + "'/>");

        builder.NV("</entry>");
        string xml = builder.ToString();
        return xml;
    }
        //constants
        public static string OutputIdDescription = "<output name=id desc='The identifier of the entry.'/>";
        public static string OutputTitleDescription = "<output name=title desc='The title of the entry.'/>";
        public static string ServiceName = "writely";
        public static string DocsFeedUrl = "https://docs.google.com/feeds/default/private/full";
        public static string AtomNamespace = "http://www.w3.org/2005/Atom";
        public static string DocsNamespace = "http://schemas.google.com/docs/2007";
        public static string GdNamespace = "http://schemas.google.com/g/2005";
        public static string KindScheme = "http://schemas.google.com/g/2005#kind";
        public static string AclNamespace = "http://schemas.google.com/acl/2007";
        public static string AccessRuleScheme = "http://schemas.google.com/acl/2007#accessRule";
    }
}
