/*
 * Decides whether two columns refer to each other: their tables must cross-match, and one column's
 * name must equal the other's alias.
 */
namespace QueryEngine {
    internal sealed class ColumnEquivalenceComparer : ComparerBase {
        public bool IsEquivalentPair(ColumnBase first, ColumnBase second) {
            // TableRefComparer treats a missing table on either side as a match.
            if (!tableComparer.IsCrossMatch(first.GetTable(), second.GetTable())) {
                return false;
            }
            bool firstNamesSecond = StringUtil.AreEqual(first.GetName(), second.GetAlias());
            bool secondNamesFirst = StringUtil.AreEqual(second.GetName(), first.GetAlias());
            return firstNamesSecond ? true : secondNamesFirst;
        }
        private TableRefComparer tableComparer = new TableRefComparer();
    }
}
