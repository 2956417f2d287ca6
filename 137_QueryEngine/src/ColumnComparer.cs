/*
 * Compares ColumnComparer instances so that those flagged primary sort before those that are not.
 * Ties are broken by the lower-cased column name through StringUtil.wt.
 */
namespace QueryEngine {
    internal class ColumnComparer : System.Collections.IComparer {
        private readonly bool isPrimary;
        private readonly string columnName;
        public int Compare(object x, object y) {
            // Anything that is not a ColumnComparer, null included, compares equal to every other
            // value.
            if (!(x is ColumnComparer) || !(y is ColumnComparer)) {
                return 0;
            }
            ColumnComparer left = (ColumnComparer)x;
            ColumnComparer right = (ColumnComparer)y;
            if (left.isPrimary && !right.isPrimary) {
                return -1;
            }
            if (!left.isPrimary && right.isPrimary) {
                return 1;
            }
            // A null column name is replaced by an empty string before lower-casing.
            string leftName = (left.GetColumnName() ?? string.Empty).ToLower();
            string rightName = (right.GetColumnName() ?? string.Empty).ToLower();
            return StringUtil.wt(leftName, rightName);
        }
        public string GetColumnName() {
            return columnName;
        }
    }
}
