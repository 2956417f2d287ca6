/*
 * Runs an UPSERT through UpdateCommandBuilder. It adds a read-only check for pass-through queries
 * with an Sa() part, and reports no batch wrapping.
 */
namespace QueryRewriting
{
    using System.Runtime.CompilerServices;
    
    internal sealed class UpsertCommand : UpdateCommandBuilder
    {
        public override void ValidateQuery()
        {
            base.ValidateQuery();
            
            if (isPassThrough && query.Sa() != null)
            {
                CheckReadOnly(TraceFlags.Upsert, "UPSERT");
            }
        }
        
        public override void PrepareExecution()
        {
            if (!dataSource.ReadLeadingFlag())
            {
                BindParameters();
                // Unless ReadLeadingFlag is set, parameters are bound before rewriting. objectName
                // is refreshed only when TryRewriteQuery reports a change.
                if (TryRewriteQuery())
                {
                    objectName = GetObjectNameValue();
                }
            }
        }
        
        protected internal override bool IsBatchWrapped()
        {
            bool result = false;
            
            return result;
        }
    }
}
