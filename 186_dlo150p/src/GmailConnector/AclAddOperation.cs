/*
 * Adds one entry to the access-control list of a Docs resource. Execute requires the id and scope
 * inputs and turns them, with role and type, into an Atom ACL entry through the inherited
 * BuildAclEntry. It sends that entry with W and DocsConstants.ctb to the resource's /acl feed
 * under DocsFeedUrl. It reads the reply with XPathRowReader and copies the new entry's fields to
 * the outputs. GetDescriptor returns the rsb:info XML that declares these inputs and outputs.
 */
using System;
namespace GmailConnector
{
    class AclAddOperation : DocsOperationBase, IOperation {
        public void Execute(IRequestContext context) {
            string auth, url, id, scope, type, role, body;
            bool sendEmails;

            if (OperationHelper.S()) {
                OperationHelper.KT(context, null);
            }
            w = context;
            auth = c(context, DocsOperationBase.DocsServiceName);
            url = DocsOperationBase.DocsFeedUrl;
            id = context.tE("id");
            scope = context.tE("scope");
            type = OperationHelper.a(context.tE("type"), "");
            role = OperationHelper.a(context.tE("role"), "");
            sendEmails = OperationHelper.j(context.tE("sendemails"), true);
            if (OperationHelper.Bh(id) || OperationHelper.Bh(scope)) {
                throw ErrorFactory.r("DocsACLAddException", "The Id and scope must be specified.", new object[0]);
            }
            // Role and type are lowercased because BuildAclEntry compares the scope type to
            // "default" with a case-sensitive Equals, so an input of "Default" still produces a
            // scope element with no value attribute.
            body = BuildAclEntry(role.ToLower(), scope, type.ToLower());
            // The slice keeps its leading slash: for an id ending in "/document%3Aabc" it is
            // "/document%3Aabc", and the next line makes DocsFeedUrl + "/document%3Aabc/acl". The
            // id must contain a "/", since LastIndexOf returns -1 otherwise and Substring rejects
            // a negative start with ArgumentOutOfRangeException.
            string path = id.Substring(id.LastIndexOf("/"));
            url = url + path + "/acl";
            // The query flag is added only when sendemails resolves to false, so by default the
            // URL carries no query string.
            if (!sendEmails) {
                url += "?send-notification-emails=false";
            }
            string response = "";
            try {
                response = W(DocsConstants.ctb, body, auth, url, "3.0");
            }  catch (GoogleApiException Exception) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(Exception);
            }
            XPathRowReader reader = new XPathRowReader(context, response);
            // Outputs, including success, are set only when the reply's current node is named
            // entry; any other reply ends Execute without error and without outputs.
            if (reader.GetCurrentName().Equals("entry")) {
                context.ps("aclid", reader.ReadValue("/entry/link[@rel='edit']", "href"));
                context.ps("updated", reader.ReadValue("/entry/updated", null));
                context.ps("title", reader.ReadValue("/entry/title", null));
                // role, scope and type are read from the value and type attributes of the gAcl
                // elements, matching what BuildAclEntry wrote.
                context.ps("role", reader.ReadValue("/entry/gAcl:role", "value"));
                context.ps("scope", reader.ReadValue("/entry/gAcl:scope", "value"));
                context.ps("type", reader.ReadValue("/entry/gAcl:scope", "type"));
                context.ps("success", "True");
                context.pv(scope + " added success",null);
            }    
        }



        /// <summary>
        /// The input names declared here are the same names Execute looks up through tE.
        /// </summary>
        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Add an entry to the ACL of Google Docs.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='id'          desc='The id of the documents, folder.' required='true' />");
            builder.Dt("<input name='scope'       desc='The scope name to be added. It should be a user, group or an entire domain.' required='true' />");
            builder.Dt("<input name='type'        desc='The scope type of the ACL entry.' values='user,group,domain,default' def='user' />");
            builder.Dt("<input name='role'        desc='The role of the ACL entry.' values='owner,writer,reader' def='reader' />");
            builder.Dt("<input name='sendemails'  desc='True to send notification emails to these users who added to this ACL.' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=aclid        desc='The id of the ACL entry.' />");
            builder.Dt("<output name=updated      desc='The updated time of the ACL entry.' />");
            builder.Dt("<output name=title        desc='The title of the ACL entry.' />");
            builder.Dt("<output name=role         desc='The role of the ACL entry.' />");
            builder.Dt("<output name=scope        desc='The scope of the ACL entry.' />");
            builder.Dt("<output name=success      desc='Indication that the operation was successfully completed.' />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
