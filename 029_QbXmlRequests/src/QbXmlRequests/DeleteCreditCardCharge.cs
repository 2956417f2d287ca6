/*
 * Handles the delete-credit-card-charge action. Handle prepares a CreditCardChargeDeleter with
 * base-class step aV, hands it the id, runs base-class step U, calls CQ, then passes the id and a
 * "true" success value to output.EJ before output.MK. GetDescription documents the id input and
 * outputs under the CCCharge wording.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteCreditCardCharge : DeleteCreditCardChargeBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            CreditCardChargeDeleter request = new CreditCardChargeDeleter();
            aV(output, request);
            INT_SYSString id = output.TF("id");
            // A null or empty id stops the call before xf; aV has already run by then, and with no
            // catch in this method the "500" error for "CreditCardCharge" propagates unwrapped.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "CreditCardCharge" });
            }
            request.xf(id);
            U(output, request);
            request.CQ();
            // The outputs are reached only after CQ returns normally.
            output.EJ("id", output.TF("id"));
            output.EJ("success", "true");
            output.MK();
        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Deletes a single Credit card charge from QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='CCCharge ID. CCCharge must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted CCCharge.' />");
            info.MP("<output name=success        desc='Boolean indicating that the CCCharge has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
