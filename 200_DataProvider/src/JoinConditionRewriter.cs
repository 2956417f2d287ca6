/*
 * Walks a select tree and rewrites the where predicate and the predicate from x() of each derived
 * table through a PredicateWrapper. Compound sources are split into left and right and visited
 * separately; other node kinds are ignored.
 */
using System;

namespace DataProvider
{
    internal sealed class JoinConditionRewriter : RewriteStage
    {
        public JoinConditionRewriter(RewriteStage next, RecordList2<Exception> errors) : base(next, errors)
        {
        }

        public override void Visit(ColumnSchemaRow node, ILookupProvider lookupProvider)
        {
            if (!(node is SelectStatement))
            {
                return;
            }

            if (node is CompoundSource)
            {
                Visit(((CompoundSource)node).GetLeft(), lookupProvider);
                Visit(((CompoundSource)node).GetRight(), lookupProvider);
            }
            else
            {
                DerivedTable table = (DerivedTable)node;
                SubtreeWalker walker = new SubtreeWalker(this, this.U, lookupProvider);
                // The subtree is walked before the wrapping below, so nested statements are
                // rewritten first.
                node.Accept(walker);

                // One wrapper serves both predicates; each result is read right after its own
                // Apply call.
                PredicateWrapper wrapper = new PredicateWrapper();

                Predicate where = table.GetWhere();
                if (where != null)
                {
                    wrapper.Apply(where);
                    table.SetWhere((Predicate)wrapper.GetResult());
                }

                Predicate having = table.x();
                if (having != null)
                {
                    wrapper.Apply(having);
                    table.T((Predicate)wrapper.GetResult());
                }
            }
        }
    }
}
