/*
 * Serves as the base class for every rule that NormalizationPass applies. Apply is what the pass
 * calls: it asks the subclass's Matches and calls ApplyTo only on true, so ApplyTo may rely on
 * what Matches checked, such as the node being a ColumnSource. HasTerms and IsPlainNode are shared
 * tests for Matches.
 */
namespace QueryEngine
{
    internal abstract class RewriteRule
    {
        /// <summary>
        /// Set once by the constructor; PushRule, RotateRule and ScopedRule each serve several
        /// kinds and branch on it.
        /// </summary>
        protected internal readonly VisitKind Kind;
        protected internal readonly Context Config;
        protected internal abstract void ApplyTo(IQueryNode node);
        protected internal abstract bool Matches(IQueryNode node);
        protected internal RewriteRule(VisitKind kind, Context config)
        {
            Kind = kind;
            Config = config;
        }

        public void Apply(IQueryNode node)
        {
            if (this.Matches(node))
            {
                this.ApplyTo(node);
            }
        }

        /// <summary>
        /// True only for a ColumnSource with a non-zero C() on its table sources and a non-null
        /// primary field. Any other node, including null, gives false.
        /// </summary>
        protected internal static bool HasTerms(IQueryNode node)
        {
            bool hasTerms;
            bool result;
            if ((node is ColumnSource))
            {
                hasTerms = true;
                if ((node.GetTableSources().C() == 0))
                {
                    hasTerms = false;
                }

                if ((node.GetPrimaryField() == null))
                {
                    hasTerms = false;
                }

                result = hasTerms;
            }
            else
            {
                result = false;
            }

            return result;
        }

        protected internal static bool IsPlainNode(IQueryNode node)
        {
            bool result;
            if (((((node is IVariable) || (node is CollateExpression))
                || (node is DeleteStatement2))))
            {
                // A DeleteStatement2 needs only a primary field, while IVariable and
                // CollateExpression nodes also need a non-zero C() on their table sources. For
                // example, a CollateExpression whose table sources give a C() of 0 returns false.
                result = ((((node.GetTableSources().C() != 0)
                            || (node is DeleteStatement2)))
                        && (node.GetPrimaryField() != null));
            }
            else
            {
                result = false;
            }

            return result;
        }

        public VisitKind GetKind()
        {
            VisitKind kind = Kind;
            return kind;
        }
    }
}
