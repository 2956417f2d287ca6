/*
 * Rewrites queries by first recursing through ColumnPair halves and running ChildRewriter on every
 * other query, then emptying the fo() list in place when it holds nothing but a single
 * ExpressionList whose A() has Length zero.
 */
namespace QueryRewriting
{
    internal sealed class EmptyListRemover : RewriterBase
    {
        public EmptyListRemover(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors)
        {
        }

        public override void Visit(TableStatement statement, VisitContext context)
        {
            if (statement is JobHandle)
            {
                if (statement is ColumnPair)
                {
                    Visit(((ColumnPair)statement).n(), context);
                    Visit(((ColumnPair)statement).k(), context);
                }
                else
                {
                    Builder select = (Builder)statement;
                    ChildRewriter childRewriter = new ChildRewriter(this, ciq, context);
                    select.Accept(childRewriter);
                    // A null fo() is left alone. A list with two or more items, or with one
                    // non-empty ExpressionList, is also kept.
                    if (null != select.fo() && 1 == select.fo().V() && select.fo().d(0) is ExpressionList && 0 == ((ExpressionList)select.fo().d(0)).A().Length)
                    {
                        ItemList<Expression> sources = select.fo();
                        sources.Clear();
                    }
                }
            }
        }
    }
}
