/*
 * Handles the delete-credit-card-credit action. Handle prepares an XmlRequestWriter with
 * base-class step aR, hands it the id, runs base-class step k, calls wb, then passes the id and a
 * "true" success value to output.EJ before output.MK. GetDescription documents the id input and
 * outputs under the CCCredit wording.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteCreditCardCredit : RequestCommandBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {


            XmlRequestWriter request = new XmlRequestWriter();
            aR(output, request);
            INT_SYSString id = output.TF("id");
            // A null or empty id stops the call before Sl; aR has already run, and with no catch
            // here the "500" error for "CreditCardCredit" propagates unwrapped.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500","Please enter the ID of the {0} you want to delete.",new object []{"CreditCardCredit"});
            }
            request.Sl(id);
            k(output, request);
            request.wb();
            // The outputs are reached only after wb returns normally.
            output.EJ("id", output.TF("id"));
            output.EJ("success", "true");
            output.MK();


        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Deletes a single Credit card credit from QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='CCCredit ID. CCCredit must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted CCCredit.' />");
            info.MP("<output name=success        desc='Boolean indicating that the CCCredit has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
