/*
 * Column node that wraps an IGroupTerm and renders it through the SqlDialect2 instance returned by
 * SqlDialect2.B().
 */
namespace QueryEngine
{
    internal class WindowedColumn : TableReference, IAttributeNode, ChainLink, IElementNode, IValueNode, INodeItem
    {
        public WindowedColumn(IGroupTerm tbl, IElementNode dref, IQueryClause cref) : base((INode)tbl, dref, cref)
        {
        }

        /// <summary>
        /// インスタンスを複製します。
        /// </summary>
        /// <param name="obj">コピー元のインスタンス</param>
        protected WindowedColumn(WindowedColumn obj) : base((IAttributeNode)obj)
        {
        }


        /// <summary>
        /// インスタンスを複製します。
        /// </summary>
        /// <returns>このオブジェクトの複製</returns>
        protected override ColumnBase CloneInstance()
        {
            // Cloning goes through the protected copy constructor so the copy keeps the
            // WindowedColumn type.
            ColumnBase result = new WindowedColumn(this);
            return result;
        }

        public override TextBuilder AppendSql(TextBuilder doref)
        {
            SqlDialect2 refctx = SqlDialect2.B();
            IReferenceList<INode> vals = new IReferenceList<INode>();
            // GetExpression() must yield an IGroupTerm here; any other node fails the cast.
            vals.Add((IGroupTerm)GetExpression());
            // The dialect receives a one-element list holding that term, and its text is appended
            // to doref.
            TextBuilder result = doref.Ys(refctx.k(vals));
            return result;
        }

        public override bool IsPseudoCore()
        {
            // Every instance reports true, whatever its contents.
            bool b = true;
            return b;
        }
    }
}
