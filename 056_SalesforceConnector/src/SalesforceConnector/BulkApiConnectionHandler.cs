/*
 * Decides per request whether Bulk API v1 handling applies, then hands every request to the base
 * handler. Three connection settings are read, and a configuration error leaves the later ones at
 * their defaults. Only when bulk mode is on and the first flag is off does it inspect the
 * context's result and call t or n.
 */
using SalesforceConnector;

namespace SalesforceConnector
{
    internal sealed class BulkApiConnectionHandler : RequestHandlerBase
    {
        public BulkApiConnectionHandler() : base(RequestHandlerBase.h)
        { }

        public override int HandleRequest(IConnection connection, IExecutionContext2 context)
        {
            bool useSoql = false;
            bool useBulkApi = false;
            string bulkApiVersion = "v1";
            try
            {
                useSoql = SafeStringUtil.yH(connection.sG(""), false);
                useBulkApi = SafeStringUtil.yH(connection.sG("usebulkapi"), useBulkApi);
                bulkApiVersion = SafeStringUtil.yi(connection.sG("BulkAPIVersion"), "v1");
                // Kept in a field, so a configuration error on a later request leaves the previous
                // request's value in place.
                this.isBulkApiV1 = (useBulkApi && SafeStringUtil.yA(bulkApiVersion, "V1"));
            }
            catch (ConfigurationError)
            {
            }
            if (useBulkApi && !useSoql)
            {
                ExecutionResult result = context.S();
                if (result.L() == null)
                {
                    this.t();
                }
                else if (this.isBulkApiV1)
                {
                    base.n();
                }
            }
            return base.HandleRequest(connection, context);
        }

        private bool isBulkApiV1 = false;
    }
}
