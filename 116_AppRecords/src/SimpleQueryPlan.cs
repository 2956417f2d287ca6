/*
 * Builds a data reader for a plain query. The lookup parsed from the root path feeds both the scan
 * step factory and the request's collection. Limit and offset are copied from the query
 * definition, filter and sort come from the prepared materializer, and column keys are resolved by
 * the selector.
 */
namespace App.Records {
    internal sealed class SimpleQueryPlan : StatementHandlerBase {
        protected internal SimpleQueryPlan(IConnectionContext context, Session session, PlanNode node, CommandParameters parameters) : base(context, session, node, parameters) {
        }

        protected internal override DataReader CreatePlan() {
            QueryDefinitionSource definition = (QueryDefinitionSource)this.Source;
            CollectionLookup lookup = CollectionLookup.Parse(this.RootPath);
            this.Materializer = new ScanStepFactory(this.Config, this.Settings, lookup);
            this.Selector = new CollectionCall(this.Session, this.Config.GetCatalog());
            this.Request = new OperationRequest(this.CollectionName, lookup.Collection, this.Settings.Options);
            // -1 marks an unset limit or offset. In that case the request keeps its own default.
            if(definition.GetLimit() != -1) {
                this.Request.Limit = definition.GetLimit();
            }
            if(definition.GetOffset() != -1) {
                this.Request.Offset = definition.GetOffset();
            }

            ClauseAnalyzer analysis = ClauseAnalyzer.Analyze(this.Source);

            this.Projection = new FieldSource(this.Settings, lookup.Path, analysis.Fields, analysis.Expressions);

            this.Materializer.Prepare(this.Source);
            this.Request.Filter = this.Materializer.GetFilter();
            this.Request.Sort = this.Materializer.GetSort();

            // Keys are resolved straight from Source, with no header rebuilding as in the
            // aggregate plan.
            KeyInfo[] keys = this.Selector.ResolveKeys(this.CollectionName, this.Source);
            return new PlanCursor(keys, new PlanRuntime(this.Session, this.Request, this.Projection), this.Config);
        }
    }
}
