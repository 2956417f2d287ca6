/*
 * Statement step that closes or resets the connection's metadata executor. For a CREDENTIALS
 * setting, it also calls a() on every RetryingProxy in the provider chain. It then returns the
 * ResultSetBuilder output with ApplyLimit given 0.
 */
using System;

namespace QueryEngine
{
    internal sealed class OAuthResetStep : StatementBase
    {
        protected internal override DbConnection2 Execute()
        {
            ConnectionClause clause = this.F.cl();
            IExecutor executor = ((DataConnection)this.V).sC();
            // IsCacheOnly closes the executor, IsSchemaAndCache resets it, and otherwise it is
            // left alone. A null executor skips this and the per-proxy reset below.
            if (executor != null)
            {
                if (clause.IsCacheOnly())
                {
                    executor.Close();
                }
                else
                {
                    if (clause.IsSchemaAndCache())
                    {
                        executor.Reset();
                    }
                }
            }
            if (StringUtil.Qn(clause.GetMaxSetting(), "CREDENTIALS"))
            {
                // Starts at v() and follows ry() until it yields null. A failing proxy is logged
                // at level 2 and the walk continues.
                for (BaseProvider provider = this.v(); provider != null; provider = provider.ry())
                {
                    if (provider is RetryingProxy)
                    {
                        try
                        {
                            ((RetryingProxy)provider).a();
                            if (executor != null && executor is MemoryMetadataStorage)
                            {
                                executor.Reset();
                            }
                        }
                        catch (Exception ex)
                        {
                            this.j.Tl(LogFormat.k("Parameter: {0}", new object[]
                            {
                                "ResetOAuth failed. Error:" + StringUtil.vb(ex)
                            }), 2, "EXEC", "Orignl");
                        }
                    }
                }
            }
            return new ResultSetBuilder(this.j, null).ApplyLimit(0).GetResultSet();
        }
    }
}
