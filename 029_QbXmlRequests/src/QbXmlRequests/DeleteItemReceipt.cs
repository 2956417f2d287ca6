/*
 * Handles the delete-item-receipt action. Handle prepares an ItemReceiptDeleter with base-class
 * step xo, hands it the id, runs base-class step D, calls cS, then passes the id and a "true"
 * success value to output.EJ before output.MK. GetDescription returns markup for the required id
 * input and the id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteItemReceipt : DeleteItemReceiptBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            ItemReceiptDeleter request = new ItemReceiptDeleter();
            xo(output, request);
            INT_SYSString id = output.TF("id");
            // A null or empty id stops the call before rQ; xo has already run, and with no catch
            // here the "500" error for "ItemReceipt" propagates unwrapped.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "ItemReceipt" });
            }
            request.rQ(id);
            D(output, request);
            request.cS();
            // The outputs are reached only after cS returns normally.
            output.EJ("id", output.TF("id"));
            output.EJ("success", "true");
            output.MK();
        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                   desc='Deletes a single ItemReceipt from QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='ItemReceipt ID. ItemReceipt must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted ItemReceipt.' />");
            info.MP("<output name=success        desc='Boolean indicating that the ItemReceipt has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
