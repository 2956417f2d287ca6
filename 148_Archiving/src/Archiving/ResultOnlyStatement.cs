/*
 * StatementBase variant that marks its request result-only and does nothing in Prepare. Build
 * returns BuildResult's reader directly, and CompleteExecution passes the reader through,
 * bypassing StatementBase's cache registration.
 */
namespace Archiving {
    internal class ResultOnlyStatement: StatementBase
    {
        public ResultOnlyStatement() : base() {
        }
        
        public override void Prepare() {
        }
        
        protected internal override QueryRequest CreateMetadata(ConnectionCore core, PlanOwner owner) {
            QueryRequest request = base.CreateMetadata(core, owner);
            // A null request from the base is returned as is, without the result-only flag.
            bool condition = request != null;
            if (condition) {
                request.SetResultOnly(true);
            }
            QueryRequest e = request;
            return e;
        }
        
        public override CacheReader Build() {
            CacheReader result = this.BuildResult();
            CacheReader c = result;
            return c;
        }
        
        protected internal override CacheReader CompleteExecution(CacheReader result) {
            CacheReader c = result;
            return c;
        }
    }
}
