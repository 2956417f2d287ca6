/*
 * Lists the access rules of one Docs item. Execute requires id and derives the ACL feed URL from
 * DocsFeedUrl and id. It fetches that URL with GoogleServiceClient.GetVerb through
 * SendRequestWithVersion at version "3.0". It then walks the returned feed entries with
 * FeedReader, passes each entry's fields to context.HA and closes each entry with context.HT.
 * GetHelpText returns an empty string.
 */
using System;
using QueryEngine;
namespace QueryEngine
{
    ///<summary>
    /// The component to list ACL items.
    /// </summary>
    internal class AclListCommand : DocsCommandBase, ICommand {
        /// <summary>
        /// To build the input XML request for listing ACL items.
        /// </summary>
        /// <param name="context"> runtime parameters for the component</param>
        public void Execute(RequestContext2 context) {
        bool flag;
        flag = ! StringUtil.a();
        if (!flag) StringUtil.mZ(context, null);
        this.settings = context;
        string authHeader = AuthorizeService(context, DocsCommandBase.ServiceName);

        string url = DocsCommandBase.DocsFeedUrl;

        string id = context.Qz("id");
        flag = !StringUtil.yv(id);
        if (!flag) throw GoogleErrorMessages.CreateError("DocsACLListException", "The Id must be specified.");
        // When id has no slash, LastIndexOf gives -1, and StringUtil2.S receives that value
        // unchanged.
        string resourcePath = StringUtil2.S(id, id.LastIndexOf("/"));
        url = url + resourcePath + "/acl";
        string response = "";

        try{
            response = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, null, authHeader, url, "3.0");
        }catch (SinkException ex){
            flag = StringUtil.yv(response);
            if (!flag) throw new TimeParseException(response);
            throw new TimeParseException(ex);
        }
        FeedReader reader = new FeedReader(context, response);
        string entryPath = "/feed/entry";
        // XPath positions start at 1, so index runs from 1 to count inclusive. When count is 0,
        // nothing is written and no error is raised. For three entries, HT receives "Item #1"
        // through "Item #3".
        int count = reader.n(entryPath);
        int index = 1;
        while (index <= count) {
            context.HA("aclid", reader.v(entryPath + "[" + index + "]/link[@rel='edit']", "href"));
            context.HA("updated", reader.v(entryPath + "[" + index + "]/updated", null));
            context.HA("title", reader.v(entryPath + "[" + index + "]/title", null));
            context.HA("role", reader.v(entryPath + "[" + index + "]/gAcl:role", "value"));
            context.HA("scope", reader.v(entryPath + "[" + index + "]/gAcl:scope", "value"));
            context.HA("type", reader.v(entryPath + "[" + index + "]/gAcl:scope", "type"));
            context.HT("Item #" + index, null);
            index++;
        }
    }
        /// <summary>
        /// get a component help.
        /// </summary>
        /// <returns> the component xml file name for help</returns>
        public string GetHelpText() {
            string help = "";
            return help;
        }
    }
}
