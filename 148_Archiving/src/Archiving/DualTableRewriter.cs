/*
 * Walks a query tree, visiting each plain query block with a ColumnTracker. When NN() still
 * returns null afterwards, it uses uv to set the name built from a null catalog, schema SYSIBM and
 * table SYSDUMMY1. LimitNode blocks are not changed themselves; both of their child blocks are
 * visited instead.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Archiving {
    internal sealed class DualTableRewriter : RewriteRule {
        public override void VisitExpression(SqlStatement2 node, IVisitContext context) {
            if (!(node is QueryBlock)) {
                return;
            }
            if (node is LimitNode) {
                this.VisitExpression(((LimitNode)node).Ql(), context);
                this.VisitExpression(((LimitNode)node).QS(), context);
                return;
            }
            // Any QueryBlock that is not a LimitNode is cast to ColumnNode; a block of another
            // kind would throw InvalidCastException here.
            ColumnNode columnNode = (ColumnNode)node;
            ColumnTracker value = new ColumnTracker(this, this.A, context);
            columnNode.uY(value);
            if (columnNode.NN() != null) {
                return;
            }
            columnNode.uv(ObjectName.O(DualTableRewriter.DummyCatalogName, DualTableRewriter.DummySchemaName, DualTableRewriter.DummyTableName).QT());
        }

        private static string DummyTableName = "SYSDUMMY1";

        private static string DummySchemaName = "SYSIBM";

        private static string DummyCatalogName = null;
    }
}
