/*
 * Collects the column references in a SQL statement by running the inherited expression rewriter
 * in column-collecting mode. Each name that reaches ResolveColumn is reported to the ResultBuilder
 * given at construction, and then the base class resolves it.
 */
using System.Data.Common;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using Archiving;

namespace Archiving
{
    internal sealed class ColumnCollector : ExpressionRewriter2
    {
        private ResultBuilder builder;

        public ColumnCollector(ResultBuilder a)
        {
            this.builder = a;
        }

        public void Visit(SqlStatement2 a)
        {
            azo = ExecutionMode.CollectColumns;
            ColumnNode d;
            if (a is ColumnNode)
            {
                d = (ColumnNode) a;
                this.ld(d.D());
            }
            else if (a.NN() != null)
            {
                this.ResolveColumn(a.NN());
            }
        }

        protected override ObjectName ResolveColumn(ObjectName a)
        {
            // The name is reported before base resolution, so the builder receives the name that
            // was passed in, not the value the base class returns.
            builder.gv(null, a);
            ObjectName d = base.ResolveColumn(a);
            return d;
        }
    }
}
