/*
 * Handles the delete-credit-memo action. Handle prepares a CreditMemoDeleter with base-class step
 * ad, hands it the id, runs base-class step y, then calls yM and passes the id and a "true"
 * success value to output.EJ before output.MK. Any exception on that path is rethrown wrapped in
 * HandlerException. GetDescription documents the required id input and the id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteCreditMemo : DeleteCreditMemoBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {

            CreditMemoDeleter request = new CreditMemoDeleter();
            try
            {
                ad(output, request);
                // qd receives the id only when FlagHelper.rW returns false for it; otherwise the
                // "500" error naming "CreditMemo" is thrown and then wrapped by the catch below.
                if (!FlagHelper.rW(output.TF("id")))
                {
                    request.qd(output.TF("id"));
                }
                else
                {
                    
                    throw ErrorFactory.b("500","Please enter the ID of the {0} you want to delete.",new object []{"CreditMemo"});
                }
                y(output, request);
                request.yM();
                // Reached only after yM returns normally, so "success" is reported as "true" only
                // on that path.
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
            info.MP("<rsb:info                       desc='Deletes a single Credit Memo from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Credit Memo ID. Credit Memo must exist in QuickBooks.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Credit Memo.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Credit Memo has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
