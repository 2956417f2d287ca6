/*
 * Checks the connection by running PayPalRequestExecutor with a GET to RestUrl plus
 * 'payments/payment' and reading results from /json/payments.
 */
namespace App.Web
{
    internal class TestConnectionOperation : PayPalServiceBase, IOperation
    {
        public void RunTestConnection(IOperationContext operationContext)
        {
            Initialize(operationContext);
            connectionParams.PU("requesttype", "GET");
            // RestUrl is joined by plain concatenation, so it must end with '/' for the path to
            // form correctly.
            connectionParams.PU("url", connectionParams.qH("RestUrl") + "payments/payment");
            connectionParams.PU("jsonPath", "/json/payments");
            operationContext.UB(new PayPalRequestExecutor(), connectionParams);
        }

        public string GetDescription()
        {
            string description = "" ;
            return description;
        }
    }
}
