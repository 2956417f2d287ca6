/*
 * Merges OR-ed equality and IN tests on the same column into a single IN list. pn lets the base
 * scan handle the node first, then tries TryMerge on an OR node with its children in both orders,
 * so each helper only handles one operand arrangement. When one side is itself an OR tree, a
 * same-column test is searched for inside it and merged with the outer test. That test is then
 * removed from the tree by running ConditionRemover over a throwaway query that hosts the tree.
 */
using System;

namespace rho230R
{
    /// <summary>
    ///   <para>
    ///     将条件部分里 `x = a OR x = b` 的情况转换为 `x IN (a, b)`。
    ///   </para>
    /// </summary>
    internal sealed class OrToInOptimizer : FM
    {
        #region 公共成员

        /// <exclude/>
        protected override LBr pn(LBr node)
        {
            // The node examined below is the one returned by the base scan, not the argument.
            LBr scanned = base.pn(node);
            if (scanned is LBK)
            {
                LBK binary = (LBK)scanned;
                LBL left = binary.g();
                LBL right = binary.J();
                if (binary.y() == LHA.Or)
                {
                    LBr merged = TryMerge(binary, left, right);
                    if (merged != null)
                    {
                        return merged;
                    }
                    // The swapped call covers IN-then-equal pairs and a nested OR on the left. For
                    // example, x IN (1, 2) OR x = 3 gets null from the first call, and this call
                    // yields x IN (1, 2, 3).
                    merged = TryMerge(binary, right, left);
                    if (merged != null)
                    {
                        return merged;
                    }
                }
            }
            return scanned;
        }

        #endregion

        #region 私有成员

        // x = a OR x = b => x IN (a, b)
        private LBr TryMerge(LBK binary, LBL first, LBL second)
        {
            // Both operands pass IsColumnComparison before being cast, so the LBF casts only apply
            // to comparisons with an LHL left side. A null result tells pn to try the other order
            // or keep the node.
            if (IsColumnComparison(first, Lii.Equal) && IsColumnComparison(second, Lii.Equal) && IsSameColumn((LBF)first, (LBF)second))
            {
                return MergeEquals((LBF)first, (LBF)second);
            }
            else if (IsColumnComparison(first, Lii.Equal) && IsColumnComparison(second, Lii.In) && IsSameColumn((LBF)first, (LBF)second))
            {
                return AppendToIn((LBF)first, (LBF)second);
            }
            else if (IsColumnComparison(first, Lii.In) && IsColumnComparison(second, Lii.In) && IsSameColumn((LBF)first, (LBF)second))
            {
                return MergeIns((LBF)first, (LBF)second);
            }
            else if ((IsColumnComparison(first, Lii.Equal) || IsColumnComparison(first, Lii.In)) && second is LBK && ((LBK)second).y() == LHA.Or)
            {
                return MergeWithNested(binary, (LBK)second, (LBF)first);
            }
            return null;
        }

        /// <summary>
        /// Example: for x = 1 OR (y = 2 OR x = 3), FindSameColumn returns x = 3 and MergeEquals
        /// gives x IN (1, 3). Removing x = 3 leaves y = 2, so the result is y = 2 OR x IN (1, 3).
        /// The merged test always goes on the right.
        /// </summary>
        private LBr MergeWithNested(LBK binary, LBK nested, LBF comparison)
        {
            LBF match = FindSameColumn(comparison, nested);
            if (match != null)
            {
                LBr merged = null;
                // In each operator pairing, AppendToIn receives the equality first, so that value
                // is appended after the IN list's values.
                if (match.K() == Lii.Equal)
                {
                    if (comparison.K() == Lii.Equal)
                    {
                        merged = MergeEquals(comparison, match);
                    }
                    else if (comparison.K() == Lii.In)
                    {
                        merged = AppendToIn(match, comparison);
                    }
                }
                else if (match.K() == Lii.In)
                {
                    if (comparison.K() == Lii.Equal)
                    {
                        merged = AppendToIn(comparison, match);
                    }
                    else if (comparison.K() == Lii.In)
                    {
                        merged = MergeIns(comparison, match);
                    }
                }
                if (merged != null)
                {
                    // match is the object found inside nested, which is what the reference
                    // comparison in ConditionRemover looks for.
                    LBL remaining = RemoveCondition(nested, match);
                    LBr result = new LBK(remaining, binary.y(), merged);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The condition is placed in the main condition part of a freshly parsed query, so the FM
        /// scan, entered through pz on a query, can walk it. The pruned tree is then read back from
        /// the same place, and any exception from the scan is rethrown wrapped in rE.
        /// </summary>
        private LBL RemoveCondition(LBK condition, LBF target)
        {
            // 创建一个空查询
            LGD query = LGD.c("SELECT * FROM T");
            // 在空查询的主条件部分放上被选项
            query.K().Ui(condition);
            // 扫描出它
            try
            {
                new ConditionRemover(target).pz(query);
            }
            catch (Exception ex)
            {
                throw new rE(ex);
            }
            // 总条件
            LBL remaining = query.K().WR();
            return remaining;
        }

        // 返回 condition 中与 comparison 同列的比较式
        private LBF FindSameColumn(LBF comparison, LBK condition)
        {
            // Direct children are checked first, left before right, and only then OR subtrees,
            // again left first, so the shallowest match wins. AND subtrees are never entered, and
            // null means no match.
            if ((IsColumnComparison(condition.g(), Lii.Equal) || IsColumnComparison(condition.g(), Lii.In)) && IsSameColumn(comparison, (LBF)condition.g()))
            {
                return (LBF)condition.g();
            }
            else if ((IsColumnComparison(condition.J(), Lii.Equal) || IsColumnComparison(condition.J(), Lii.In)) && IsSameColumn(comparison, (LBF)condition.J()))
            {
                return (LBF)condition.J();
            }
            else
            {
                LBF found = null;
                if (condition.g() is LBK && ((LBK)condition.g()).y() == LHA.Or)
                {
                    found = FindSameColumn(comparison, (LBK)condition.g());
                }
                if (found == null)
                {
                    if (condition.J() is LBK && ((LBK)condition.J()).y() == LHA.Or)
                    {
                        found = FindSameColumn(comparison, (LBK)condition.J());
                    }
                }
                return found;
            }
        }

        private static bool IsSameColumn(LBF first, LBF second)
        {
            // Both casts rely on IsColumnComparison having confirmed LHL left operands; their
            // names are compared with KO.RE.
            return KO.RE(((LHL)first.H()).N(), ((LHL)second.H()).N());
        }

        private static bool IsColumnComparison(LBL expression, Lii op)
        {
            // Either operator accepts a right side of LUS or LBE.
            return expression is LBF && ((LBF)expression).K() == op && ((LBF)expression).H() is LHL && (((LBF)expression).I() is LUS || ((LBF)expression).I() is LBE);
        }

        private static LBr MergeEquals(LBF first, LBF second)
        {
            LUS firstValue = (LUS)first.I();
            LUS secondValue = (LUS)second.I();
            LBL[] values = new LBL[] { firstValue, secondValue };
            // x = 1 OR x = 2 becomes x IN (1, 2), keeping the first test's column expression and
            // the value order.
            LBr merged = new LBF(first.H(), Lii.In, new LBE(values));
            return merged;
        }

        private static LBr AppendToIn(LBF equal, LBF inList)
        {
            // Existing values are copied and the equality's value is put last, so x IN (1, 2) with
            // x = 3 gives x IN (1, 2, 3).
            LBL[] existing = ((LBE)inList.I()).I();
            LBL[] values = new LBL[existing.Length + 1];
            for (int index = 0; index < existing.Length; index++)
            {
                values[index] = existing[index];
            }
            values[values.Length - 1] = equal.I();
            LBr merged = new LBF(inList.H(), Lii.In, new LBE(values));
            return merged;
        }

        private static LBr MergeIns(LBF first, LBF second)
        {
            LBL[] firstValues = ((LBE)first.I()).I();
            LBL[] secondValues = ((LBE)second.I()).I();
            // Values are concatenated without removing duplicates: x IN (1, 2) with x IN (2, 3)
            // gives x IN (1, 2, 2, 3).
            LBL[] values = new LBL[firstValues.Length + secondValues.Length];
            for (int index = 0; index < firstValues.Length + secondValues.Length; index++)
            {
                if (index < firstValues.Length)
                {
                    values[index] = firstValues[index];
                }
                else
                {
                    values[index] = secondValues[index - firstValues.Length];
                }
            }
            LBr merged = new LBF(first.H(), Lii.In, new LBE(values));
            return merged;
        }

        #endregion
        /// <summary>
        /// Deletes one comparison from a condition tree by replacing the binary node that holds it
        /// with that node's other child.
        /// </summary>
        internal sealed class ConditionRemover : FM
        {
            #region 构造器

            public ConditionRemover(LBF target)
            {
                this.target = target;
            }

            #endregion

            #region 公共成员

            /// <exclude/>
            protected override LBr pn(LBr node)
            {
                if (node is LBK)
                {
                    LBK binary = (LBK)node;
                    LBL left = binary.g();
                    LBL right = binary.J();
                    // Matching is by reference, so a different comparison with the same text
                    // stays. If neither child is the target, base.pn carries on the scan.
                    if (left is LBF && (object)left == (object)target)
                    {
                        LBr remaining = (LBr)right;
                        return remaining;
                    }
                    else if (right is LBF && (object)right == (object)target)
                    {
                        LBr remaining = (LBr)left;
                        return remaining;
                    }
                }
                // 剩下的就交给父类的扫描来处理
                return base.pn(node);
            }

            #endregion

            #region 私有域

            private readonly LBF target;

            #endregion
        }
    }
}
