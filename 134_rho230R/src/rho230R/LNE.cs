/*
 * Rewrites a condition tree so that negations sit only on leaves; the override pn hands each
 * condition to Normalize. Normalize walks binary nodes and sends the operand of each negation to
 * Negate. Negate applies De Morgan's rule to binary nodes, cancels double negations and swaps
 * comparison operators for their opposites. Negate calls back into Normalize on the subtrees it
 * rewrites, so the two methods recurse together until each negation has been pushed down or left
 * on a node it cannot invert.
 */
namespace rho230R {
    using System;

    /// <summary>
    /// Pushes negations down into conditional expressions.
    /// </summary>
    /// <seealso cref="rho230R.FM" />
    internal sealed class LNE : FM {
        /// <summary>
        /// Normalizes the specified <see cref="T:rho230R.LBr">conditional expression</see>.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns><see cref="T:LBr">LBr</see>.</returns>
        protected override LBr pn(LBr condition) {
            LBr normalized = LNE.Normalize(condition);
            return normalized;
        }

        /// <summary>
        /// Normalizes the specified <see cref="T:rho230R.LBr">LBr</see>.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns><see cref="T:LBr">LBr</see>.</returns>
        private static LBr Normalize(LBr condition) {
            LBr result = condition;
            // Binary nodes are always rebuilt, even when neither side changed, so callers get a
            // new LBK instance. Sides that are not LBr are kept as they are.
            if (condition is LBK) {
                LBK binary = (LBK)(condition);
                LBL left = binary.g();
                LBL right = binary.J();
                if (left is LBr) {
                    left = LNE.Normalize((LBr)(left));
                }

                if (right is LBr) {
                    right = LNE.Normalize((LBr)(right));
                }

                result = new LBK(left, binary.y(), right);
            } else if (condition is LBA) {
                LBL operand = ((LBA)(condition)).J();
                if (operand is LBr) {
                    result = LNE.Negate((LBr)(operand));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the negation of the specified <see cref="T:rho230R.LBr">LBr</see>.
        /// </summary>
        /// <param name="condition">The condition to negate.</param>
        /// <returns><see cref="T:LBr">LBr</see>.</returns>
        private static LBr Negate(LBr condition) {
            LBr result = condition;
            // LBy and LBx nodes get no inverted form here, so the negation is kept around them.
            if (condition is LBy) {
                result = new LBA(condition);
            } else if (condition is LBx) {
                result = new LBA(condition);
            } else if (condition is LBK) {
                LBK binary = (LBK)(condition);
                LBL left = binary.g();
                LBL right = binary.J();
                LHA negatedOperator;
                // Only OR maps to AND; every other operator, AND included, becomes OR. Both new
                // sides are wrapped in LBA and handed back to Normalize, which negates each of
                // them in turn.
                if (LHA.OR == binary.y()) {
                    negatedOperator = LHA.AND;
                } else {
                    negatedOperator = LHA.OR;
                }

                result = LNE.Normalize(new LBK(new LBA(left), negatedOperator, new LBA(right)));
            } else if (condition is LBA) {
                // Negating a negation cancels both; the inner operand is cast to LBr and
                // normalized.
                result = LNE.Normalize((LBr)(((LBA)(condition)).J()));
            } else if (condition is LBF) {
                LBF comparison = (LBF)(condition);
                // Each ordered operator maps to its complement, not its mirror: LT becomes GT_EQ
                // and GT becomes LT_EQ, because the complement of a strict bound includes the
                // bound itself.
                switch (comparison.K()) {
                    case Lii.EQ:
                        result = new LBF(comparison.H(), Lii.NOT_EQ, comparison.I());
                        break;
                    case Lii.NOT_EQ:
                        result = new LBF(comparison.H(), Lii.EQ, comparison.I());
                        break;
                    case Lii.LT:
                        result = new LBF(comparison.H(), Lii.GT_EQ, comparison.I());
                        break;
                    case Lii.LT_EQ:
                        result = new LBF(comparison.H(), Lii.GT, comparison.I());
                        break;
                    case Lii.GT:
                        result = new LBF(comparison.H(), Lii.LT_EQ, comparison.I());
                        break;
                    case Lii.GT_EQ:
                        result = new LBF(comparison.H(), Lii.LT, comparison.I());
                        break;
                    case Lii.CT_EQ:
                        result = new LBF(comparison.H(), Lii.NCT_EQ, comparison.I());
                        break;
                    case Lii.NCT_EQ:
                        result = new LBF(comparison.H(), Lii.CT_EQ, comparison.I());
                        break;
                    case Lii.NOT_LIKE:
                        result = new LBF(comparison.H(), Lii.LIKE, comparison.I());
                        break;
                    case Lii.LIKE:
                        result = new LBF(comparison.H(), Lii.NOT_LIKE, comparison.I());
                        break;
                    // IN and CO comparisons have no inverted operator here, so they stay inside a
                    // new negation.
                    case Lii.IN:
                    case Lii.CO:
                        result = new LBA(comparison);
                        break;
                    case Lii.NN:
                        result = new LBF(comparison.H(), comparison.Q(), comparison.I());
                        break;
                    // Any other operator stays wrapped in a negation.
                    default:
                        result = new LBA(comparison);
                        break;
                }
            }

            return result;
        }
    }
}
