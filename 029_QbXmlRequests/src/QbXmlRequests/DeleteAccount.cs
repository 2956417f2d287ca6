/*
 * Handles the delete-account action. Handle prepares an AccountDeleter with base-class step aT,
 * hands it the id, runs base-class step o, then calls Yq and passes the id and a "true" success
 * value to output.EJ before output.MK. Any exception on that path is rethrown wrapped in
 * HandlerException.
 */
using System;
using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteAccount : DeleteAccountBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            AccountDeleter request = new AccountDeleter();
            try
            {
                aT(output, request);
                // SS receives the id only when FlagHelper.rW returns false for it; otherwise
                // ErrorFactory.b's "500" result, naming "Account" in its {0} slot, is thrown and
                // then wrapped by the catch below.
                if (!FlagHelper.rW(output.TF("id")))
                {
                    request.SS(output.TF("id"));
                }
                else
                {
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Account" });
                }
                o(output, request);
                request.Yq();
                // Reached only after Yq returns normally, so "success" is set to "true" only on
                // that path.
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
            info.MP("<rsb:info                     desc='Deletes a single Account from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Account ID. Account must exist in the QuickBooks Account list.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Account.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Account has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
