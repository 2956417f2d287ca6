/*
 * Handles the delete-deposit action. Handle prepares a DepositDeleter with base-class step az,
 * hands it the id, runs base-class step j, calls Yp, then passes the id and a "true" success value
 * to output.EJ before output.MK. GetDescription returns markup for the required id input and the
 * id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteDeposit : DeleteDepositBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            DepositDeleter request = new DepositDeleter();
            az(output, request);
            INT_SYSString id = output.TF("id");
            // A null or empty id stops the call before wF; az has already run, and with no catch
            // here the "500" error for "Deposit" propagates unwrapped.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Deposit" });
            }
            request.wF(id);
            j(output, request);
            request.Yp();
            // The outputs are reached only after Yp returns normally.
            output.EJ("id", output.TF("id"));
            output.EJ("success", "true");
            output.MK();
        }


        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Deletes a single Deposit from QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Deposit ID. Deposit must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Deposit.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Deposit has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }
        #endregion IRequestProcessor Members
        #endregion
    }
}
