/*
 * Handles the delete-employee action. Handle prepares an EmployeeDeleter with base-class step xC,
 * hands it the id, runs base-class step U, then calls Sj and passes the id and a "true" success
 * value to output.EJ before output.MK. Any exception on that path is rethrown wrapped in
 * HandlerException. GetDescription documents the required id input and the id and success outputs.
 */
using System;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteEmployee : DeleteEmployeeBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {

            EmployeeDeleter request = new EmployeeDeleter();
            try
            {
                xC(output, request);
                // qf receives the id only when FlagHelper.rW returns false for it; otherwise the
                // "500" error naming "Employee" is thrown and then wrapped by the catch below.
                if (!FlagHelper.rW(output.TF("id")))
                {
                    request.qf(output.TF("id"));
                }
                else
                {
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to delete.", new object[] { "Employee" });
                }

                U(output, request);
                request.Sj();
                // Reached only after Sj returns normally.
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
            info.MP("<rsb:info                   desc='Deletes a single Employee from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            info.MP(InfoSections.I);
            info.MP("<input name=id              desc='Employee ID. Employee must exist in QuickBooks Employee list.' required=true/>");
            info.MP("<output name=id             desc='ID of the deleted Employee.' />");
            info.MP("<output name=success        desc='Boolean indicating that the Employee has been successfully deleted from QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}
