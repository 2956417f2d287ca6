/*
 * Removes one ACL entry, using the full aclid input itself as the target URL and sending it with W
 * and DocsConstants.o and a null body; only the last path segment is kept, as a label for the
 * result.
 */
using System;

namespace GmailConnector
{
    class AclDeleteOperation : DocsOperationBase, IOperation {
        public void Execute(IRequestContext context) {
            string auth, aclId, url;

            if (OperationHelper.S()) {
                OperationHelper.KT(context, null);
            }
            w = context;
            auth = c(context, DocsOperationBase.DocsServiceName);
            aclId = context.tE("aclid");
            if (OperationHelper.Bh(aclId)) {
                throw ErrorFactory.r("DocsACLDeleteException", "The ACL Id must be specified.", new object[0]);
            }
            // Example: an aclid ending in ".../acl/user%3Ax" gives "user%3Ax", which is then
            // passed through BT; an aclid without "/" is used whole, because -1 + 1 is 0.
            string entryName = OperationHelper.BT(aclId.Substring(aclId.LastIndexOf("/") + 1));
            url = aclId;
            string response = "";
            try {
                response = W(DocsConstants.o, null, auth, url, "3.0");
                // success is set inside the try right after W returns, so a thrown
                // GoogleApiException skips both outputs.
                context.ps("success", "true");
                context.pv("Delete " + entryName,null);
            } catch (GoogleApiException Exception) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(Exception);
            }
        }



        /// <summary>
        /// aclid is the only input, and it is expected to be an edit link as emitted by
        /// AclListOperation.
        /// </summary>
        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Delete an entry from the ACL of Google Docs.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='aclid'       desc='The id of the ACL entry.' required='true' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=success      desc='Indication that the operation was successfully completed.'  />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
