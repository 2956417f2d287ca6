/*
 * Rewrites a comparison of the form CASE WHEN a IN (...) OR b LIKE p THEN v ... END <> v into a
 * NOT IN (...) AND b NOT LIKE p. pn passes the node straight to Rewrite, which rebuilds binary
 * condition nodes around their rewritten children. Rewrite returns any other node unchanged unless
 * it has exactly that shape.
 */
using System;

namespace rho230R
{
    /// <summary>
    ///   <para>
    ///     递归扫描整棵树，把与其 THEN 值作不等比较的 CASE 式改写为对其条件取反后的 AND 式。
    ///   </para>
    /// </summary>
    internal sealed class CaseConditionOptimizer : FM
    {
        /// <exclude/>
        protected override LBr pn(LBr node)
        {
            LBr result = Rewrite(node);
            return result;
        }

        private static LBr Rewrite(LBr node)
        {
            // Every binary node is rebuilt as a new LBK even when neither child changed, and only
            // children that are LBr are descended into.
            if (node is LBK)
            {
                LBK binary = (LBK)node;
                LBL left = binary.g();
                LBL right = binary.J();
                if (left is LBr)
                {
                    left = Rewrite((LBr)left);
                }
                if (right is LBr)
                {
                    right = Rewrite((LBr)right);
                }
                LBr rebuilt = new LBK(left, binary.y(), right);
                return rebuilt;
            }
            else if (node is LBF)
            {
                LBF comparison = (LBF)node;
                if (comparison.H() is LBz && comparison.I() is LUS)
                {
                    LBz caseExpression = (LBz)comparison.H();
                    // This text is later compared with the THEN value's text by exact string
                    // equality.
                    string comparedValue = comparison.I().Wz().s("");
                    // String.Equals is ordinal here, so the name must be exactly "CASE" in this
                    // case.
                    if (caseExpression.N().Equals("CASE"))
                    {
                        LOj<LBL> caseArguments = caseExpression.Q();
                        // Argument 1 is taken as the WHEN condition and argument 2 as the THEN
                        // value; no other argument is inspected.
                        if (caseArguments.L(1) is LBK && caseArguments.L(2) is LUS)
                        {
                            LBK condition = (LBK)caseArguments.L(1);
                            if (condition.g() is LBF && condition.J() is LBF)
                            {
                                LBF first = (LBF)condition.g();
                                LBF second = (LBF)condition.J();
                                // Only an OR whose left test is IN and whose right test is LIKE
                                // qualifies, and the LIKE pattern must satisfy M(); the reversed
                                // order or an AND does not match.
                                if (condition.y() == LHA.Or && first.K() == Lii.In && second.K() == Lii.Like && second.I().Wz().M())
                                {
                                    string thenValue = caseArguments.L(2).Wz().s("");
                                    if (comparison.K() == Lii.NotEqual && thenValue.Equals(comparedValue))
                                    {
                                        // De Morgan's law turns the OR into an AND: IN becomes NOT
                                        // IN and LIKE becomes NOT LIKE, and both reuse their
                                        // original operands.
                                        LBF negatedFirst = new LBF(first.H(), Lii.NotIn, first.I());
                                        LBF negatedSecond = new LBF(second.H(), Lii.NotLike, second.I());
                                        LBr combined = new LBK(negatedFirst, LHA.And, negatedSecond);
                                        return combined;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return node;
        }
    }
}
