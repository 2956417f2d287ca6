/*
 * Runs the operation named by the operationname setting. It initialises the shared input, applies
 * qvd.ul with the context's SG value to it, attaches the connection object, and hands the
 * operation from CreateOperation to the engine's Qn.
 */
using rsbagent;

namespace rfo150J
{
    class SalesforceStoredProcedureActivity : SalesforceActivityBase, hB
    {
        string operationName = "";

        public void vc(qrv context)
        {
            this.Initialize(context);
            qvd.ul(context.SG(), input, false);
            operationName = context.SA("operationname");

            input.SetAttr("connectionobject", SalesforceConnectionSettings.GetConnectionObject(context));
            results.Clear();
            ((qrY)context).Qn(SalesforceActivityBase.CreateOperation(this.operationName), input);
        }

        /// <summary>
        /// Returns the activity's description markup: operationname is a required input, and any
        /// other inputs or outputs are allowed.
        /// </summary>
        public string Pc()
        {
            qNP info = new qNP();
            info.dE("<rsb:info                     desc='Executes a stored procedure.'>");
            info.dE("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            info.dE("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.dE("<output name='id'             desc='Id of the returned entity.' />");
            info.dE("<output name='*'              desc='Entities may be returned with many values.' />");
            info.dE("</rsb:info>");

            return info.ToString();
        }

    }
}
