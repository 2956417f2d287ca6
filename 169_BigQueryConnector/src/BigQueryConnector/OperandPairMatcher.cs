/*
 * Two pair checks: TableRefComparer compares table references, and OperandPairMatcher uses it as a
 * gate before comparing the operands' p() and f() in both directions.
 */
namespace BigQueryConnector {
    internal sealed class OperandPairMatcher : ExpressionPairMatcherBase {
        private TableRefComparer tableRefComparer = new TableRefComparer();
        public bool IsCommutativeMatch(ColumnExpr thisT, ColumnExpr otherT) {
            bool result;
            // The operands match when either one's p() equals the other's f(), but only after the
            // table references pass.
            if (!(tableRefComparer.CompareTableRefs(thisT.ig(), otherT.ig()))) {
                result = false;
            } else {
                bool case1 = StringUtils.BY(thisT.p(), otherT.f());
                bool case2 = StringUtils.BY(otherT.p(), thisT.f());
                result = case1 || case2;
            }
            return result;
        }
    }
    
    internal sealed class TableRefComparer : TableRefMatcherBase {
        public bool CompareTableRefs(DatasetReference thisOf, DatasetReference otherOf) {
            bool result;
            // A missing reference on either side counts as a match; otherwise each side's v() is
            // compared with the other's y().
            if (thisOf == null || otherOf == null) {
                result = true;
            } else {
                bool case1 = StringUtils.BY(thisOf.v(), otherOf.y());
                bool case2 = StringUtils.BY(otherOf.v(), thisOf.y());
                result = case1 || case2;
            }
            return result;
        }
    }
}
