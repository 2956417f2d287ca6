/*
 * Adds one access rule to a Docs item's ACL feed. Execute first checks the type and role inputs,
 * then id and scope. It builds the Atom entry with the inherited BuildAclEntry and derives the
 * target URL from DocsFeedUrl and id. It sends the entry with GoogleServiceClient.InsertVerb
 * through SendRequestWithVersion at version "3.0". When the reply is an entry, it passes that
 * entry's fields to context.HA and then calls context.HT. GetHelpText returns an empty string.
 */
using System;
using System.Text.RegularExpressions;
using QueryEngine;
namespace QueryEngine
{
    ///<summary>
    /// The component to add a ACL item.
    /// </summary>
    internal class AclAddCommand : DocsCommandBase, ICommand {
        /// <summary>
        /// To build the input XML request for adding a ACL item.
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
        string scope = context.Qz("scope");
        string type = StringUtil.Qs(context.Qz("type"),"user");
        // type must pass a StringUtil.Qn check against user, domain, group or default, or a
        // TimeParseException ends the command before anything is sent.
        flag = StringUtil.Qn(type,"user")||StringUtil.Qn(type,"domain")||StringUtil.Qn(type,"group")||StringUtil.Qn(type,"default");
        if(!flag) throw new TimeParseException("Type should be set to one of these values: User, Group, Domain or default");

        string role = StringUtil.Qs(context.Qz("role"),"reader");
        flag = StringUtil.Qn(role,"owner")||StringUtil.Qn(role,"reader")||StringUtil.Qn(role,"writer");
        if(!flag) throw new TimeParseException("Role should be set to one of these values: Owner, Reader or Writer");

        bool sendEmails = StringUtil.QX(context.Qz("sendemails"), true);

        // This check runs after the type and role checks, so a bad type or role is reported ahead
        // of a missing id or scope. Scope is required here even for type default, whose XML from
        // BuildAclEntry leaves the scope value out.
        flag = !StringUtil.yv(id) && !StringUtil.yv(scope);
        if (!flag) throw GoogleErrorMessages.CreateError("DocsACLAddException", "The Id and scope must be specified.");

        //create the request xml
        string request = BuildAclEntry(role.ToLower(), scope, type.ToLower());
        // When id has no slash, id.LastIndexOf("/") is -1, and StringUtil2.S receives that -1
        // unchanged.
        string resourcePath = StringUtil2.S(id, id.LastIndexOf("/"));
        url=url+resourcePath+"/acl";
        flag = sendEmails;
        if (!flag) url = url + "?send-notification-emails=false";
        string response = "";

        try{
            response = this.SendRequestWithVersion(GoogleServiceClient.InsertVerb, request, authHeader, url, "3.0");
        }catch(SinkException ex){
            flag = StringUtil.yv(response);
            if (!flag) throw new TimeParseException(response);
            throw new TimeParseException(ex);
        }

        FeedReader reader = new FeedReader(context, response);
        // When reader.W() returns anything other than "entry", the method ends without outputs,
        // without a success flag and without an exception.
        flag = reader.W().Equals("entry");
        if (flag) {
            context.HA("aclid", reader.v("/entry/link[@rel='edit']", "href"));
            context.HA("updated", reader.v("/entry/updated", null));
            context.HA("title", reader.v("/entry/title", null));
            context.HA("role", reader.v("/entry/gAcl:role", "value"));
            context.HA("scope", reader.v("/entry/gAcl:scope", "value"));
            context.HA("type", reader.v("/entry/gAcl:scope", "type"));

            context.HA("success", "True");
            context.HT(scope + " added success", null);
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
