/*
 * Adds MERGE handling to the update pipeline. With pass-through on, the upsert flag is required.
 * When the data source does not merge natively, the statement binds parameters, applies rewrites
 * and rebuilds its schema before execution. HasSourceTable returns false in every case.
 */
namespace DataProvider
{
    internal sealed class MergeStatement2 : UpdateStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // The check passes when pass-through is off, when upsert is allowed, or when the query
            // has no AsMerge part.
            bool allowed = !this.AllowPassThrough || ((DataStatement)this).Database.IsAllowed(ScriptingOptions.UpsertFlag) || Query.AsMerge() == null;
            if (!allowed)
            {
                throw CreateReadOnlyError("MergeStatement", "UPSERT");
            }
        }

        protected internal override void InitializeParameters()
        {
            // A native merge skips all of this preparation.
            bool skip = ((DataStatement)this).Database.IsMergeNative();
            if (!skip)
            {
                this.BindQueryParameters();
                skip = !this.ApplyRewrites();
                if (!skip)
                {
                    SchemaInfo = ((DataStatement)this).CreateSchema();
                }
            }
        }

        protected internal override bool HasSourceTable()
        {
            bool hasSource = false;
            return hasSource;
        }
    }
}
