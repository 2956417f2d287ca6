/*
 * Walks an expression and records three yes/no findings: a having clause that is an IHeaderNode,
 * one that is an ITerminalNode, and a QueryNode expression whose S() is true. Rules create a fresh
 * scanner, pass it to pN and read one flag afterwards.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ExpressionScanner : ExpressionVisitor
    {
        /// <summary>
        /// The flags start false and are only ever set to true. Visiting a node twice therefore
        /// changes nothing, but a scanner cannot be reused, so each scan needs a new instance.
        /// </summary>
        private bool hasHeader = false;
        private bool hasTerminal = false;
        private bool hasNamed = false;

        public void Visit(SelectItem item)
        {
            if ((item == null))
            {
                return;
            }
            if (item.Va())
            {
                try
                {
                    item.o().pN(this);
                }
                catch (System.Exception ex)
                {
                    // A failure while visiting o() is rethrown as a ConnectorException built
                    // around the original exception.
                    throw new ConnectorException(null, null, ex);
                }
            }
            if (item.VG())
            {
                this.Visit(item.E());
            }
            // Each pass visits join.n() and then moves item to it, so the loop stops at the first
            // item whose VY() is false.
            while (item.VY())
            {
                IJoinClause join = item.R();
                this.Visit(join.n());
                item = join.n();
            }
        }

        public void Visit(IExpression expression)
        {
            if (expression is QueryNode && ((QueryNode) expression).S())
            {
                hasNamed = true;
            }
        }

        public void Visit(ColumnEntry column)
        {
        }

        public void Visit(IHavingClause clause)
        {
            if (clause is IHeaderNode)
            {
                hasHeader = true;
            }
            if (clause is ITerminalNode)
            {
                hasTerminal = true;
            }
        }

        public bool HasHeader()
        {
            bool result = hasHeader;
            return result;
        }

        public bool HasTerminal()
        {
            bool result = hasTerminal;
            return result;
        }

        public bool HasNamed()
        {
            bool result = hasNamed;
            return result;
        }
    }
}
