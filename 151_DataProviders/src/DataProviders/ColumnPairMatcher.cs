/*
 * Counts two expression nodes as the same column when TableNameMatcher accepts their tables and
 * either node's name equals the other's alias, ignoring case. TableNameMatcher accepts a null
 * table on either side, so nodes without tables are judged by their names alone.
 */
namespace DataProviders
{
    internal sealed class ColumnPairMatcher : IComparer2
    {
        public bool Compare(ExprNode a, ExprNode b)
        {
            bool flag = this.tableMatcher.AreEqual(a.GetTable(), b.GetTable());
            bool result;
            if (!flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = KeywordValidator.EqualsIgnoreCase(a.GetName(), b.GetAlias());
                bool flag3 = KeywordValidator.EqualsIgnoreCase(b.GetName(), a.GetAlias());
                result = (flag2 || flag3);
            }
            return result;
        }
        private TableNameMatcher tableMatcher = new TableNameMatcher();
    }
}
