using System;
namespace QueryRewriting {
    using System.Data.Common;
    internal class MockQueryExecutor {
        private IJsonSession session;
        private IStateNode node;
        private bool reuse;
        public MockQueryExecutor(IJsonSession session, IStateNode node, bool reuse) {
            this.node = node;
            this.session = session;
            this.reuse = reuse;
        }

        public IItemCollection Execute(int w) {
            IItemCollection R = null;
            Exception ex = null;
            IQueryTracer ts = QueryExecutionModel.GetTracer(node);
            try {
                ts.TraceStart(node, "Executing mocking query.");

                // Reuse is passed in negated to CreateContext.
                R = session.CreateContext(node, w, !reuse);

            } catch (Exception error) {
                // The error is kept only for TraceEnd and is rethrown unchanged, so every trace
                // start gets a matching end.
                ex = error;
                throw;
            } finally {
                // On failure R is still null, so TraceEnd receives either the error or the result.
                ts.TraceEnd(ex, R);
            }
            return R;
        }
    }
}
