/*
 * Handles the delete-customer action. Handle prepares an AddressBuilder with base-class step ap,
 * hands it the id through JP, runs base-class step k, then calls dE and passes the id and a "true"
 * success value to output.EJ before output.MK. Any exception on that path is rethrown wrapped in
 * HandlerException. GetDescription documents the required id input and the id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteCustomer : DeleteCustomerBase, IRequestProcessor
    {
        private static string actionName = "deletecustomer";

        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {

            AddressBuilder request = new AddressBuilder();
            try
            {
                ap(output, request);
                // JP receives the id only when FlagHelper.rW returns false for it; otherwise the
                // "500" error naming "Customer" is thrown and then wrapped by the catch below.
                if (!FlagHelper.rW(output.TF("id")))
                {
                    request.JP(output.TF("id"));
                }
                else
                {
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Customer" });
                }
                k(output, request);
                request.dE();
                // Reached only after dE returns normally.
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
            info.MP("<rsb:info                   desc='Deletes a single Customer from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Customer ID. Customer must exist in the QuickBooks Customer list.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Customer.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Customer has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
