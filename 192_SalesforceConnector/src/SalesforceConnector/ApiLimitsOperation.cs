/*
 * Reports the current API usage, its limit and its type as one result row, read from a "LimitInfo"
 * map in the context store. If no map is stored yet, a one-row Account query runs first, and the
 * map is then expected to be in the store.
 */
using System;

namespace SalesforceConnector {
    internal class ApiLimitsOperation : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            if (ContextStore.m(context, "LimitInfo") == null) {
                Initialize(context);
                this.requestSettings.FZ("query", "SELECT Id FROM Account LIMIT 1");
                context.FP(new SelectQueryOperation(), this.requestSettings);
            }
            LookupMap<string, string> limitInfo = (LookupMap<string, string>)ContextStore.m(context, "LimitInfo");
            IResultRow row = context.xo();
            row.RF(null);
            row.FZ("Current", limitInfo.t("current"));
            row.FZ("Limit", limitInfo.t("limit"));
            row.FZ("Type", limitInfo.t("type"));
            context.xI();
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }
    }
}
