/*
 * An UpdateCommand2 variant for UPSERT. Under passthrough, when a @do() part exists, it adds a
 * FlagEight read-only check. During preparation, and only when HB() is false, it binds parameters
 * and re-reads Target if RewriteQuery reports a change. IsBatchManaged returns false.
 */
using QueryRewriting;

namespace QueryRewriting
{
    internal sealed class UpsertCommand : UpdateCommand2
    {
        public override void CheckCapabilities()
        {
            base.CheckCapabilities();
            if (this.PassthroughEnabled && this.CurrentQuery.@do() != null)
            {
                this.CheckReadOnlyRestriction(TraceOptions.FlagEight, "UPSERT");
            }
        }

        public override void PrepareForExecution()
        {
            if (!this.ActiveConnection.HB())
            {
                this.BindParameters();
                if (this.RewriteQuery())
                {
                    this.Target = this.GetObjectName();
                }
            }
        }

        protected internal override bool IsBatchManaged()
        {
            return false;
        }
    }
}
