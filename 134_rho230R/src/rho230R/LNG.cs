/*
 * Folds constant parts out of conditions. Conditions reaching pn go through Dereference, which
 * recurses over OR, AND and negation nodes. It removes sides that report Wn() and decides each
 * such node by that side's Wz().B(...) result. It also replaces a comparison with an LUS literal
 * when the rebuilt comparison reports Wn(). Function terms send each argument through the
 * expression pn, which routes LBr arguments back into Dereference. A null result means that no
 * condition remains, and in several cases a single shared LBF with null operands and the IN
 * operator is returned instead.
 */
namespace rho230R {
    using System;

    /// <summary>
    /// Simplifies conditions whose operands resolve to constant values.
    /// </summary>
    /// <seealso cref="rho230R.FM" />
    internal sealed class LNG : FM {
        /// <summary>
        /// Normalizes the specified <see cref="T:LBL">LBL</see>.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns><see cref="T:LBL">LBL</see>.</returns>
        protected override LBL pn(LBL expression) {
            LBL result;
            // Only conditions are dereferenced; every other kind of expression goes to the base
            // normalization.
            if (expression is LBr) {
                result = this.Dereference(expression);
            } else {
                result = base.pn(expression);
            }
            return result;
        }

        /// <summary>
        /// Normalizes the specified <see cref="T:LBt">LBt</see>.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <returns><see cref="T:LBt">LBt</see>.</returns>
        protected override LBt pn(LBt term) {
            LBt result;
            if (term is LBz) {
                LBz function = (LBz)term;
                LOj<LBL> arguments = function.Q();
                LOj<LBL> normalizedArguments = new LOj<LBL>();
                // The arguments are rebuilt only when some argument came back as a different
                // non-null object; a null result on its own does not mark a change.
                bool change = false;
                using (LOz<LBL> enumerator = arguments.P()) {
                    while (enumerator.MoveNext()) {
                        LBL argument = enumerator.Current;
                        LBL normalized = this.pn(argument);
                        if (!(object.ReferenceEquals(normalized, argument) || object.Equals(null, normalized))) {
                            change = true;
                        }

                        normalizedArguments.Add(normalized);
                    }
                }

                if (change) {
                    result = new LBz(function.N(), ((LBt)(function)).K(), normalizedArguments, function.aG(), function.K());
                } else {
                    result = term;
                }
            } else {
                result = base.pn(term);
            }

            return result;
        }

        /// <summary>
        /// Normalizes the specified <see cref="T:LBr">LBr</see>.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns><see cref="T:LBr">LBr</see>, or <c>null</c> when no condition remains.</returns>
        protected override LBr pn(LBr condition) {
            LBL dereferenced = this.Dereference(condition);
            LBr result;
            // Dereference can return something other than a condition, such as the LUS built from
            // a comparison. Such a value is judged by Wz().B(true): when that check fails, the
            // shared LBF is returned. When it passes, or when Dereference returned null, the
            // result is null.
            if (dereferenced is LBr) {
                result = (LBr)dereferenced;
            } else if (!(object.Equals(null, dereferenced)) && !dereferenced.Wz().B(true)) {
                result = LNG.PlaceholderCondition;
            } else {
                result = null;
            }

            return result;
        }

        private static LBr PlaceholderCondition =
            new LBF(null, Lii.IN, null);

        /// <summary>
        /// Resolves the constant parts of the specified <see cref="T:LBL">LBL</see>.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns><see cref="T:LBL">LBL</see>, or <c>null</c> when no condition remains.</returns>
        private LBL Dereference(LBL expression) {
            LBL result = expression;
            if (expression is LBK) {
                LBK binary = (LBK)expression;
                LBL left = binary.g();
                LBL right = binary.J();
                // In an OR, a side that reports Wn() decides the whole node. When its Wz().B(true)
                // holds, the node reduces to the other side, dereferenced; otherwise the node
                // becomes the shared LBF. The right side is tested only when the left side does
                // not report Wn().
                if (LHA.OR == binary.y()) {
                    if (left.Wn()) {
                        if (left.Wz().B(true)) {
                            result = this.Dereference(right);
                        } else {
                            result = LNG.PlaceholderCondition;
                        }
                    } else if (right.Wn()) {
                        if (right.Wz().B(true)) {
                            result = this.Dereference(left);
                        } else {
                            result = LNG.PlaceholderCondition;
                        }
                    } else {
                        LBL newLeft = this.Dereference(left);
                        LBL newRight = this.Dereference(right);
                        // A side that dereferences to null is dropped and the other side is
                        // returned; when both sides are null, newRight carries that null.
                        if (!(object.Equals(null, newLeft) || object.Equals(null, newRight))) {
                            result = new LBK(newLeft, LHA.OR, newRight);
                        } else if (!(object.Equals(null, newLeft))) {
                            result = newLeft;
                        } else {
                            result = newRight;
                        }
                    }
                } else if (LHA.AND == binary.y()) {
                    if (left.Wn()) {
                        if (left.Wz().B(false)) {
                            result = null;
                        } else {
                            result = this.Dereference(right);
                        }
                    } else if (right.Wn()) {
                        if (right.Wz().B(false)) {
                            result = null;
                        } else {
                            result = this.Dereference(left);
                        }
                    } else {
                        LBL newLeft = this.Dereference(left);
                        LBL newRight = this.Dereference(right);
                        if (!(object.Equals(null, newLeft) || object.Equals(null, newRight))) {
                            result = new LBK(newLeft, LHA.AND, newRight);
                        } else if (!(object.Equals(null, newLeft))) {
                            result = newLeft;
                        } else if (!(object.Equals(null, newRight))) {
                            result = newRight;
                        } else {
                            result = null;
                        }
                    }
                }
            } else if (expression is LBA) {
                LBA negation = (LBA)expression;
                LBL operand = negation.J();
                // A negated operand that reports Wn() is decided outright: B(true) gives the
                // shared LBF and anything else gives null. For other operands, the negation is
                // rebuilt only when dereferencing returns a new non-null object; a null result
                // keeps the original negation.
                if (operand.Wn()) {
                    if (operand.Wz().B(true)) {
                        result = LNG.PlaceholderCondition;
                    } else {
                        result = null;
                    }
                } else {
                    LBL dereferenced = this.Dereference(operand);
                    if (!object.ReferenceEquals(dereferenced, operand) &&
                          !(object.Equals(null, dereferenced))) {
                        result = new LBA(dereferenced);
                    }
                }
            } else if (expression is LBF) {
                LBF comparison = (LBF)expression;
                LBL left = comparison.H();
                LBL right = comparison.I();
                // Both operands go through pn, which dereferences LBr operands and applies the
                // base normalization to the rest. The comparison is rebuilt only when one of its
                // sides changed by reference.
                LBL newLeft = this.pn(left);
                LBL newRight = this.pn(right);
                if (!object.ReferenceEquals(left, newLeft) || !object.ReferenceEquals(right, newRight)) {
                    comparison = new LBF(newLeft, comparison.K(), newRight);
                    result = comparison;
                }

                // This check runs on the possibly rebuilt comparison, so operands folded above can
                // make the whole comparison report Wn(). It is then replaced by an LUS that holds
                // its Wz() value.
                if (comparison.Wn()) {
                    LUD value = comparison.Wz();
                    result = new LUS(value);
                }
            }

            return result;
        }
    }
}
