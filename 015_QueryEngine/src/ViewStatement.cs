/*
 * Exposes provider attributes as a cached result. PrepareStatement builds column projections from
 * f, with no table name and no alias map, and binds them to f.i(). BuildResult wraps the rows of
 * the provider's BatchRequest and falls back to a ybJ result when there is no batch.
 */
namespace QueryEngine
{
    internal sealed class ViewStatement : CommandBase
    {
        private ProjectionBuilder projections;

        protected internal override void PrepareStatement()
        {
            base.PrepareStatement();
            projections = new ProjectionBuilder(R);
            projections.BuildFromSource(this.f, (AliasMap<string, ColumnSet>)null);
            ColumnDef source = this.f.i();
            QueryColumnBinder binder = new QueryColumnBinder(R, projections, null, null, null, null);
            source.vX(binder);
        }

        protected internal override IResultSet BuildResult()
        {
            BatchRequest batch = R.GetAttributes();
            if (batch == null)
            {
                return new ybJ();
            }
            Off<IEntry> rows = batch.C();
            return new CachedResultSet(rows, this.f.U(), (IProviderContext)R, (CommandBase)this);
        }
    }
}
