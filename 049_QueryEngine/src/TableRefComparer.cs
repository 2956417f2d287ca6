/*
 * Matches two fields when one's column name equals the other's alias.
 */
namespace QueryEngine {
    internal sealed class TableRefComparer : TableComparerBase {
        public bool IsCrossMatch(QueryField first, QueryField second) {
            // A missing field on either side counts as a match.
            if (first == null || second == null) {
                return true;
            }
            bool firstNamesSecond = StringUtil.AreEqual(first.GetColumnName(), second.GetAlias());
            bool secondNamesFirst = StringUtil.AreEqual(second.GetColumnName(), first.GetAlias());
            return firstNamesSecond ? true : secondNamesFirst;
        }
    }
}
