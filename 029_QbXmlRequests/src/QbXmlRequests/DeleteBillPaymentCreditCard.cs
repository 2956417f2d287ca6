/*
 * Handles the second BillPayment delete action. Handle prepares a BillPaymentDeleter with
 * base-class step af, calls pM with 1, hands it the id, runs base-class step w, then calls PA and
 * passes the id and a "true" success value to output.EJ before output.MK; any exception is
 * rethrown wrapped in HandlerException. GetDescription returns the same markup as the check
 * variant.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteBillPaymentCreditCard : DeleteBillPaymentBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members



        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                  desc='Deletes a single BillPayment from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='BillPayment ID. BillPayment must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted BillPayment.' />");
            info.MP("<output name=success        desc='Boolean indicating that the BillPayment has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }

        public void Handle(RequestContext output)
        {
            BillPaymentDeleter request = new BillPaymentDeleter();
            try
            {
                af(output, request);
                // The 1 given to pM is the only difference from DeleteBillPaymentCheck, which
                // passes 0; like there, pM runs before the id check and so is called even when the
                // id is then rejected.
                request.pM(1);
                if (!FlagHelper.rW(output.TF("id")))
                {
                    request.pa(output.TF("id"));
                }
                else
                {
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "BillPayment" });
                }
                w(output, request);
                request.PA();
                output.EJ("id", output.TF("id"));
                output.EJ("success", "true");
                output.MK();
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }

        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
