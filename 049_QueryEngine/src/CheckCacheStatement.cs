/*
 * Runs a cache check. Validation throws when D is set and j.xb does not report
 * CheckCacheOperation. ExecuteQuery passes v() and F.cV() to a new CacheChecker and returns its
 * result.
 */
namespace QueryEngine {
    internal sealed class CheckCacheStatement : StatementBase {
        protected internal override void ValidateStatement() {
            base.ValidateStatement();
            if (this.D && !j.xb(CacheOperationFlags.CheckCacheOperation)) {
                throw ErrorFactory.q("CheckCacheStatement",
                    "The provider does not allow the \"{0}\" operation.",
                    new object[] { "CACHECACHE" });
            }
        }

        protected internal override DbConnection2 ExecuteQuery() {
            CacheChecker checker = new CacheChecker(j);
            DbConnection2 result = checker.CheckCache(v(), F.cV());
            return result;
        }
    }
}
