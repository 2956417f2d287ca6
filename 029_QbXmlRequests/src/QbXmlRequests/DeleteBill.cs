/*
 * Handles the delete-bill action. Handle prepares a BillDeleter with base-class step aB, checks
 * the id and hands it over, runs base-class step t, calls ks, then passes the id and a "true"
 * success value to output.EJ before output.MK. GetDescription returns the markup for the id input
 * and the id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteBill : DeleteBillBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            BillDeleter request = new BillDeleter();
            aB(output, request);
            INT_SYSString id = output.TF("id");
            // A null or empty id stops the call before KX is reached; this method has no catch, so
            // the "500" error for "Bill" leaves exactly as thrown.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Bill" });
            }
            request.KX(id);
            t(output, request);
            request.ks();
            // The id is read from the context again rather than taken from the local, and only
            // after ks returns normally.
            output.EJ("id", output.TF("id"));
            output.EJ("success", "true");
            output.MK();
        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Deletes a single Bill from QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Bill ID. Bill must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Bill.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Bill has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
