/*
 * Pairs an int level with a list of ExprNodes, both fixed at construction. Primary and Secondary
 * are preset level values, 1 and 2.
 */
namespace DataProviders
{
	public class ScopeDepth
    {
        public static readonly int Primary = 1;
        public static readonly int Secondary = 2;
        private readonly int level;
        private readonly ExprList<ExprNode> items;
        /// <summary>
        /// Supplies a new empty list, so GetItems never returns null for this form.
        /// </summary>
        public ScopeDepth(int level) : this(level, new ExprList<ExprNode>())
        {
        }
        public ScopeDepth(int level, ExprList<ExprNode> items)
        {
            this.level = level;
            this.items = items;
        }
        public int GetLevel()
        {
            int result = this.level;
            return result;
        }
        public ExprList<ExprNode> GetItems()
        {
            ExprList<ExprNode> result = this.items;
            return result;
        }
    }
}
