/*
 * Executes queries after running Salesforce-specific expression rewriters, and retries once when
 * Salesforce rejects a query with child queries for exceeding its Id limit. ExecuteQuery first
 * rejects write operations in pass-through mode, then runs the rewriters over the statement, then
 * delegates to the base executor. The retry sets an exceededIdLimitError entry in the statement's
 * request parameters for the second attempt and removes it afterwards.
 */
using System;

namespace SalesforceConnector {
    internal class IdLimitAwareExecutor : ExecutorBase {
        /// <summary>
        /// Rewriters run in list order; CountDistinctNormalizer is the only one added.
        /// </summary>
        private readonly ObjectList<ExpressionRewriter> rewriters = new ObjectList<ExpressionRewriter>();

        public IdLimitAwareExecutor(ConnectionSettings settings, IPipelineStage next) : base(settings, next) {
            rewriters.Add(new CountDistinctNormalizer(settings));
        }

        public override QueryCursor ExecuteQuery(StatementInfo statement, QueryParameters parameters, int rowLimit) {
            OperationKind kind = statement.PP().t().G();
            // When Pw() is true, updates, deletes, upserts, inserts and merges fail with error 500
            // before any normalization or request.
            if (statement.Pw() && (kind == OperationKind.Update || kind == OperationKind.Delete || kind == OperationKind.Upsert || kind == OperationKind.Insert || kind == OperationKind.Merge)) {
                throw ErrorMessages.CreateException("500", "Only SELECT queries support QueryPassThrough mode.", new object[0]);
            }
            ApplyCustomNormalization(statement);
            RequestParameters requestParameters = null;
            try {
                return base.ExecuteQuery(statement, parameters, rowLimit);
            } catch (SoapFaultException ex) {
                // The retry happens only for statements with child queries whose fault text
                // matches EXCEEDED_ID_LIMIT as tested by DataUtils.FO.
                if (HasChildQueries(statement) && DataUtils.FO(DataUtils.vg(ex), "EXCEEDED_ID_LIMIT", true)) {
                    requestParameters = statement.PN();
                    // A flag already present means no further retry. The fault is rethrown, which
                    // limits each call to at most one extra attempt.
                    if (!requestParameters.ContainsKey((object)"exceededIdLimitError")) {
                        requestParameters.B("exceededIdLimitError", (object)true);
                        return base.ExecuteQuery(statement, parameters, rowLimit);
                    }
                }
                throw;
            } finally {
                // requestParameters is non-null only once the Id-limit branch was entered. The key
                // is then removed whether the retry succeeded, threw, or was skipped because the
                // key was already there, so the flag does not remain after this call.
                if (requestParameters != null) {
                    requestParameters.f("exceededIdLimitError");
                }
            }
        }

        private void ApplyCustomNormalization(StatementInfo statement) {
            OrderSource query = statement.PP().t();
            // Normalization is skipped when J() on the query is non-null or
            // ShouldSkipNormalization returns true.
            if (query.J() == null && !ShouldSkipNormalization(query)) {
                if (DebugOptions.r) {
                    Console.Out.WriteLine();
                    Console.Out.WriteLine("***** Entering Salesforce custom normalization *****");
                    Console.Out.WriteLine(statement.PP().t().d().ToString());
                }
                long threadId = DataUtils.L();
                IFieldEnumerator<ExpressionRewriter> enumerator = rewriters.A();
                try {
                    while (enumerator.MoveNext()) {
                        ExpressionRewriter rewriter = enumerator.Current;
                        // The query is read again from the statement for each rewriter. The
                        // returned flag only feeds the debug output, and a false result does not
                        // stop the remaining rewriters.
                        bool modified = rewriter.TryNormalize(statement.PP().t());
                        if (DebugOptions.r) {
                            Console.Out.WriteLine("***** After <" + rewriter.GetType().Name + ">  (Was modified: " + modified + "; Thread Id: " + threadId + ") *****");
                            Console.Out.WriteLine(statement.PP().t().d().ToString());
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                if (DebugOptions.r) {
                    Console.Out.WriteLine("***** Exiting custom normalization *****");
                    Console.Out.WriteLine();
                }
            }
        }

        private bool ShouldSkipNormalization(OrderSource query) {
            // && binds tighter than ||. The big-object check therefore applies only when d() is
            // non-null, while the environment setting read through AU can force a skip on its own.
            bool skip = query.d() != null && BigObjectSupport.O(query.d().hh()) || DataUtils.AU(EnvironmentInfo.wP(""), false);
            return skip;
        }

        private bool HasChildQueries(StatementInfo statement) {
            bool result;
            try {
                // Child queries exist when d() is a QueryEntry whose MP() count is above zero. Any
                // exception while probing counts as none, so no retry is attempted.
                result = statement.PP().t().d() is QueryEntry && ((QueryEntry)statement.PP().t().d()).MP().L() > 0;
            } catch (Exception) {
                result = false;
            }
            return result;
        }
    }
}
