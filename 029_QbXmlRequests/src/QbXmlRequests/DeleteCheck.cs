/*
 * Handles the delete-check action. Handle prepares a ResponseWriter with base-class step aL, hands
 * it the id, runs base-class step c, calls LN, then passes the id and a "true" success value to
 * output.EJ before output.MK. GetDescription returns markup for the required id input and the id
 * and success outputs.
 */
using System;



namespace QbXmlRequests
{
    internal class DeleteCheck : CheckProviderBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            ResponseWriter request = new ResponseWriter();
            aL(output, request);
            string id = output.TF("id");
            // A null or empty id stops the call before bG; with no catch here, the "500" error
            // naming "Check" propagates unwrapped.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Check" });
            }
            request.bG(id);
            c(output, request);
            request.LN();
            // Reached only after LN returns normally, so "true" is reported only on that path.
            output.EJ("id", output.TF("id"));
            output.EJ("success", "true");
            output.MK();
        }
      
        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Deletes a single Check from QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Check ID. Check must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Check.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Check has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
