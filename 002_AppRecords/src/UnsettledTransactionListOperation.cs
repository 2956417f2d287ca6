/*
 * Runs AuthorizeDotNetOperation for the unsettled transaction list. It sets "test" to
 * "unsettledtransactionlist", which that class uses as the query table, and "Operation" to
 * "getUnsettledTransactionList", then calls context.cj with a new instance.
 */
namespace App.Records
{
    internal class UnsettledTransactionListOperation : OperationBase
    {
        public void Execute(IOperationContext context)
        {
            IParameterBag parameters = context.Pc();
            parameters.cg("test", "unsettledtransactionlist");
            parameters.cg("Operation", "getUnsettledTransactionList");
            context.cj(new AuthorizeDotNetOperation(), parameters);
        }

        /// <summary>
        /// Returns a generic descriptor with wildcard inputs and outputs.
        /// </summary>
        public string Describe()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.jF("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.jF("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.jF("</rsb:info>");
            return builder.ToString();
        }
    }
}
