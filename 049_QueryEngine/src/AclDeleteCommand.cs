using System;
using QueryEngine;
namespace QueryEngine
{
    ///<summary>
    /// The component to delete a ACL item.
    /// </summary>
    internal class AclDeleteCommand : DocsCommandBase, ICommand {
        /// <summary>
        /// To build the input XML request for deleting a ACL item.
        /// </summary>
        /// <param name="context"> runtime parameters for the component</param>
        public void Execute(RequestContext2 context) {
        bool flag;
        flag = ! StringUtil.a();
        if (!flag) StringUtil.mZ(context, null);
        this.settings = context;
        string authHeader = AuthorizeService(context, DocsCommandBase.ServiceName);

        // The ACL id is the full edit link returned by the list or add commands, and it is used
        // directly as the delete url.
        string aclId = context.Qz("aclid");

        flag = !StringUtil.yv(aclId);
        if (!flag) throw GoogleErrorMessages.CreateError("DocsACLDeleteException", "The ACL Id must be specified.");

        // The part after the last "/" is decoded and used only to label the output record.
        string name = StringUtil.yO(StringUtil2.S(aclId, aclId.LastIndexOf("/") + 1));
        string url = aclId;
        string response = "";

        try{
            response = this.SendRequestWithVersion(GoogleServiceClient.DeleteVerb, null, authHeader, url, "3.0");
            // Success is recorded only if SendRequestWithVersion returns without throwing a
            // SinkException.
            context.HA("success", "true");
            context.HT("Delete " + name, null);
        }catch(SinkException ex){
            flag = StringUtil.yv(response);
            if (!flag) throw new TimeParseException(response);
            throw new TimeParseException(ex);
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
