/*
 * A leaf row node built from a single function call. It renders its SQL through ColumnNamer and
 * widens the base column range with ColumnDefinition.S.
 */
namespace DataProviders {
    internal class ProjectionNode: ProjectionBase, IRowNode, IBranchNode, ITreeNode, IAttributeHolder, IObjectNode {
        public ProjectionNode(FuncCall function, ITreeNode parent, Mid source) : base((ExprNode)function, parent, source) {
        }
        /// <summary>
        /// Copy constructor used by Clone.
        /// </summary>
        protected ProjectionNode(ProjectionNode other) : base((IRowNode)other) {
        }
        protected override GroupNode Clone() {
            GroupNode copy = new ProjectionNode(this);
            return copy;
        }
        public override SqlStringBuilder Rewrite(SqlStringBuilder builder) {
            ColumnNamer namer = ColumnNamer.Y();
            ExprList<ExprNode> columns = new ExprList<ExprNode>();
            // RJ() must be a FuncCall; it is wrapped in a one-element list because namer.W takes a
            // column list, and the text is appended through SL.
            columns.Add((FuncCall)RJ());
            SqlStringBuilder result = builder.SL(namer.W(columns));
            return result;
        }
        public override bool IsLeaf() {
            bool leaf = true;
            return leaf;
        }
        public override ColumnInfo CreateRange(int index, int count) {
            ColumnInfo baseInfo = base.CreateRange(index, count);
            // Keeps the caller's index and the base range's Vt and Vk values, passes xEj.x.J as
            // both the second and third arguments, and also passes the base range itself.
            ColumnInfo range = ColumnDefinition.S(index, xEj.x.J, xEj.x.J, baseInfo.Vt(), baseInfo.Vk(), baseInfo);
            return range;
        }
    }
}
