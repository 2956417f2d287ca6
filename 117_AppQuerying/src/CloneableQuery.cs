/*
 * A query state that copies itself through a protected copy constructor, always reports itself
 * enabled, and translates a plan by adding a one-field sort spec.
 */
namespace App.Querying
{
    internal class CloneableQuery : QueryBase, ICopyable, IFilterable, IValueSource, IValueHolder, IResultProvider
    {
        public CloneableQuery(Context context, IValueSource source, Query query) : base(context, source, query) { }

        protected CloneableQuery(CloneableQuery other) : base(other) { }

        protected override QueryState Clone()
        {
            // The copy goes through the protected constructor, which passes this instance on to
            // the base copy constructor.
            QueryState state = new CloneableQuery(this);
            return state;
        }

        public override QueryPlan Translate(QueryPlan plan)
        {
            QueryFactory factory = QueryFactory.Q();
            SortSpec<SortField> fields = new SortSpec<SortField>();
            // The spec holds exactly one field, the one ya() returns.
            fields.Add(ya());
            QueryPlan result = plan.Tx(factory.YL(fields));
            return result;
        }

        public override bool IsEnabled()
        {
            bool enabled = true;
            return enabled;
        }
    }
}
