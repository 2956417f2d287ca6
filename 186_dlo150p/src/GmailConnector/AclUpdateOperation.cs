/*
 * Changes the role of an existing ACL entry while keeping its scope. Execute first reads the whole
 * ACL feed the entry belongs to and finds the entry whose edit link equals the aclid input, taking
 * its current role, scope and scope type. It then rebuilds the entry with BuildAclEntry, replacing
 * the role only when a role input is given, and sends it to the aclid URL with DocsConstants.ctc.
 * The second call to W depends on the first having found the entry, and the returned entry's
 * fields become the outputs.
 */
using System;

namespace GmailConnector
{
    class AclUpdateOperation : DocsOperationBase, IOperation {
        public void Execute(IRequestContext context) {
            string auth, aclId, url, response, role, body;
            if (OperationHelper.S())
            {
                OperationHelper.KT(context, null);
            }
            w = context;
            auth = c(context, DocsOperationBase.DocsServiceName);
            aclId = context.tE("aclid");
            if (OperationHelper.Bh(aclId)) {
                throw ErrorFactory.r("DocsACLUpdateException", "The ACL Id must be specified.", new object[0]);
            }
            // Dropping the last segment yields the feed URL: an aclid of ".../acl/user%3Ax"
            // becomes ".../acl". Both W calls reuse the auth value from c.
            url = aclId.Substring(0, aclId.LastIndexOf("/"));
            response = "";
            try {
                response = W(DocsConstants.P, null, auth, url, "3.0");
            } catch (GoogleApiException listError) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(listError);
            }
            role = "";
            string scope = "";
            string scopeType = "";
            XPathRowReader reader = new XPathRowReader(context, response);
            string entryPath = "/feed/entry";
            int count = reader.CountNodes(entryPath);
            for (int index = 1; index <= count; index++) {
                // The comparison is exact and case-sensitive on the full edit href, and the first
                // match ends the scan.
                if (aclId.Equals(reader.ReadValue(entryPath + "[" + index + "]/link[@rel='edit']", "href"))) {
                    role = reader.ReadValue(entryPath + "[" + index + "]/gAcl:role", "value");
                    scope = reader.ReadValue(entryPath + "[" + index + "]/gAcl:scope", "value");
                    scopeType = reader.ReadValue(entryPath + "[" + index + "]/gAcl:scope", "type");
                    break;
                }
            }
            // scopeType stays empty when no entry matched, which is how a missing entry is
            // detected before any update is sent.
            if (scopeType == null || scopeType == "") {
                throw ErrorFactory.r("DocsACLUpdateException", "The specified Id of the ACL entry cannot be found.", new object[0]);
            }
            // A blank role input keeps the role read from the feed, so the call then resends the
            // entry with its current values.
            if (!OperationHelper.Bh(context.tE("role"))) {
                role = context.tE("role");
            }
            // scope is passed exactly as read; when the scope type is "default", BuildAclEntry
            // leaves it out.
            body = BuildAclEntry(role.ToLower(), scope, scopeType.ToLower());
            url = aclId;
            // response is reset so the second catch sees the same starting state as the first.
            response = "";
            try {
                response = W(DocsConstants.ctc, body, auth, url, "3.0");
            } catch (GoogleApiException updateError) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(updateError);
            }
            reader = new XPathRowReader(context, response);
            // As in AclAddOperation, outputs and success are set only when the reply's current
            // node is named entry.
            if (reader.GetCurrentName().Equals("entry")) {
                context.ps("aclid", reader.ReadValue("/entry/link[@rel='edit']", "href"));
                context.ps("updated", reader.ReadValue("/entry/updated", null));
                context.ps("title", reader.ReadValue("/entry/title", null));
                context.ps("role", reader.ReadValue("/entry/gAcl:role", "value"));
                context.ps("scope", reader.ReadValue("/entry/gAcl:scope", "value"));
                context.ps("type", reader.ReadValue("/entry/gAcl:scope", "type"));
                context.ps("success", "True");
                context.pv(scope + " updated success",null);
            }
        }



        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Update the ACL of Google Docs.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='aclid'       desc='The id of the ACL entry.' required='true' />");
            builder.Dt("<input name='role'        desc='The role of the ACL entry.' values='owner,writer,reader' def='reader' />");
            builder.Dt(DocsConstants.csz);
            // This output is named acl, while Execute sets the value under aclid.
            builder.Dt("<output name=acl          desc='The id of the ACL entry.' />");
            builder.Dt("<output name=updated      desc='The updated time of the ACL entry.' />");
            builder.Dt("<output name=title        desc='The title of the ACL entry.' />");
            builder.Dt("<output name=role         desc='The role of the ACL entry.' />");
            builder.Dt("<output name=scope        desc='The scope of the ACL entry.' />");
            builder.Dt("<output name=success      desc='Indication that the operation was successfully completed.'  />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
