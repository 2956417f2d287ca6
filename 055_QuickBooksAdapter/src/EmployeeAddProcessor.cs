/*
 * Adds one employee from a request context: ProcessRequest creates an EmployeeRecord, initializes
 * it, and hands it to MainTask, wrapping any exception in ProcessingException. MainTask checks the
 * name attribute with StringHelper2.No, copies the request fields into the record, then branches
 * on the writetofile attribute. One branch builds and sends the request and reads the result back
 * into the context. The other branch writes the request XML to a file without sending it.
 */
using System;

namespace QuickBooksAdapter
{
    /// <summary>
    /// Adds an employee record.
    /// </summary>
    internal class EmployeeAddProcessor : EmployeeMapper, IRequestHandler
    {

        #region "Subroutines and Functions"

        #region "Public Subroutines and Functions"


        public void ProcessRequest(RequestContext context)
        {

            EmployeeRecord employee = new EmployeeRecord();

            try
            {

                //=================================================
                // Initialize all the variables for this object


                PreInitializeRESTVariables(context, employee);

                MainTask(context, employee);

            }
            catch (Exception ex)
            {

                // A ProcessingException already thrown inside MainTask is wrapped a second time
                // here.
                throw new ProcessingException(ex);

            }


        }


        public string GetEmptyValue()
        {

            string Result = "";
            return Result;

        }
        #endregion "Public Subroutines and Functions"

        #region "Private Subroutines and Functions"

        private void MainTask(RequestContext context, EmployeeRecord employee)
        {

            if (StringHelper2.No(context.GetAttributeValue("name")))
            {
                // Thrown before any fields are applied or traced, so a rejected request leaves no
                // trace entry.
                throw QueryErrorFactory.CreateBadRequest("500", "Employee name is missing.", new object[0]);
            }

            #region "Task"

            ApplyEmployeeFields(context, employee);
            TraceRequest(context, "EmployeeAdd", (string)null);

            if (StringHelper2.No(context.GetAttributeValue("writetofile")))
            {
                try
                {
                    try
                    {
                        employee.BuildRequest();
                        DoRequests(employee);
                    }
                    catch (Exception ex)
                    {
                        throw new ProcessingException(ex);
                    }
                }
                finally
                {
                    // Runs in finally, so the request XML is traced even when building or sending
                    // the request fails.
                    TraceRequest(context, (string)null, employee.GetRequestXml());
                }

                #endregion "Task"

                #region "Output"

                // The response is traced before the custom fields and the employee are read back
                // into the context.
                TraceResponse(context, "EmployeeAdd", (string)null);
                ApplyCustomFields(context, employee);
                ReadEmployee(context, employee);

                #endregion "Output"
            }
            else
            {
                // The option is added before GetRequestXml is called, and this branch never sends
                // a request or reads output.
                employee.AddOption("FullRequest=True");
                WriteRequestToFile(context, employee.GetRequestXml());
            }

        }

        #endregion "Private Subroutines and Functions"

        #endregion "Subroutines and Functions"

        #region "Overrides"
        protected internal override int GetStatusCode()
        {
            int Result = 0;
            return Result;
        }

        #endregion "Overrides"

        public EmployeeAddProcessor()
        {
        }
    }
}
