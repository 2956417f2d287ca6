/*
 * Walks a query tree as an IVisitor and records three facts: whether a ParentRef was seen, whether
 * a ChildRef was seen, and whether a ColumnSource with n() true was met. The flags only ever
 * change from false to true, so a collector serves one walk and is then queried. DeferRule,
 * PruneRule and ReplaceRule each build a fresh one in Matches.
 */
using System;

namespace QueryEngine
{
    internal sealed class OccurrenceCollector
        : IVisitor
    {
        private bool hasLiteral = false;
        private bool hasMarker = false;
        private bool hasFlag = false;
        public void VisitRequest(QueryField field)
        {
            Binding binding;
            if ((field == null))
            {
                return;
            }

            // An exception from visiting a nested query is rethrown wrapped in SinkException, with
            // two null string arguments and the original exception.
            if (field.HasNestedQuery())
            {
                try
                {
                    field.GetNestedQuery().Accept(this);
                }
                catch (Exception ex)
                {
                    throw (new SinkException(((string) (null)), ((string) (null)), ex));
                }
            }

            if (field.HasParent())
            {
                this.VisitRequest(field.GetParentField());
            }

            // Follows the chain of table references. Each binding's q() is visited and then
            // becomes the field whose own table reference is checked next; the loop ends when a
            // field has none.
            while (field.HasTableRef())
            {
                binding = field.GetTableRef();
                this.VisitRequest(binding.q());
                field = binding.q();
            }
        }

        public void VisitHint(IQueryNode node)
        {
            if (((node is ColumnSource)
                        && ((ColumnSource) (node)).n()))
            {
                this.hasFlag = true;
            }
        }

        /// <summary>
        /// Columns contribute nothing to any flag.
        /// </summary>
        public void VisitRoute(ColumnBase column)
        {
        }

        public void VisitFault(Expression expression)
        {
            if ((expression is ParentRef))
            {
                this.hasLiteral = true;
            }

            if ((expression is ChildRef))
            {
                this.hasMarker = true;
            }
        }

        public bool HasLiteral()
        {
            bool result = this.hasLiteral;
            return result;
        }

        public bool HasMarker()
        {
            bool result = this.hasMarker;
            return result;
        }

        public bool HasFlag()
        {
            bool result = this.hasFlag;
            return result;
        }
    }
}
