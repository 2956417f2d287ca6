/*
 * Copies the given source and projection arrays into its own lists, keeping their order, and
 * stores a ProjectionTarget. The getters hand out those internal lists, so changes made through
 * them affect this object.
 */
namespace DataProvider
{
    public sealed class QueryProjection
    {
        private ProjectionTarget target;
        private ItemList2<AliasedExpression> projections = new ItemList2<AliasedExpression>();
        private ItemList2<Expression> sources = new ItemList2<Expression>();

        /// <summary>
        /// Both arrays must be non-null, since a foreach over a null array throws.
        /// </summary>
        public QueryProjection(Expression[] sources, AliasedExpression[] projections, ProjectionTarget target)
        {
            foreach (AliasedExpression projection in projections)
            {
                this.projections.Add(projection);
            }
            foreach (Expression source in sources)
            {
                this.sources.Add(source);
            }
            this.target = target;
        }

        public ItemList2<AliasedExpression> GetProjections()
        {
            return projections;
        }

        public ItemList2<Expression> GetSources()
        {
            return sources;
        }

        public ProjectionTarget GetTarget()
        {
            return target;
        }
    }
}
