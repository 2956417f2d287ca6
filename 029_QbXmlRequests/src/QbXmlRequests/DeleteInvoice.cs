/*
 * Handles the delete-invoice action. Handle prepares a RequestBuilder with base-class step xa,
 * hands it the id through Ut, runs base-class step c, then calls WY and passes the id and a "true"
 * success value to output.EJ before output.MK. Any exception on that path is rethrown wrapped in
 * HandlerException. GetDescription documents the required id input and the id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteInvoice : RequestHandlerBase, IRequestProcessor
    {




        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            RequestBuilder request = new RequestBuilder();
            try
            {
                xa(output, request);
                // Ut receives the id only when FlagHelper.rW returns false for it; otherwise the
                // "500" error naming "Invoice" is thrown and then wrapped by the catch below.
                if (!FlagHelper.rW(output.TF("id")))
                {
                    request.Ut(output.TF("id"));
                }
                else
                {
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Invoice" });
                }
                c(output, request);
                request.WY();
                // Reached only after WY returns normally.
                output.EJ("id", output.TF("id"));
                output.EJ("success", "true");
                output.MK();
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }

        }

        

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            // Handle makes no edition check; the Online Edition restriction appears only in this
            // text.
            info.MP("<rsb:info                   desc='Deletes a single Invoice from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Invoice ID. Invoice must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Invoice.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Invoice has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members

    }
}
