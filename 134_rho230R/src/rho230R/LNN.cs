namespace rho230R {
    using System;

    /// <summary>
    /// Helper methods for rebuilding conditions and chained sources.
    /// </summary>
    internal sealed class LNN {
        /// <summary>
        /// Combines <paramref name="left" /> and <paramref name="right" /> with <see cref="T:LHA">LHA.OR</see>;
        /// when one of them is <c>null</c> the other one is returned.
        /// </summary>
        /// <param name="left">The left expression.</param>
        /// <param name="right">The right expression.</param>
        /// <returns><see cref="T:LBL">LBL</see>.</returns>
        public static LBL g(LBL left, LBL right) {
            // If both sides are present, they are joined with OR. If one is null, the other is
            // returned. If both are null, the result is null.
            LBL result;
            if (!(object.Equals(null, left) || object.Equals(null, right))) {
                result = new LBK(left, LHA.OR, right);
            } else if (!(object.Equals(null, left))) {
                result = left;
            } else {
                result = right;
            }

            return result;
        }

        /// <summary>
        /// Generates a new <see cref="T:LGB">LGB</see> whose innermost join
        /// is followed by a new join to <paramref name="target" />.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target to append.</param>
        /// <param name="kind">The join kind.</param>
        /// <param name="firstFlag">The first flag of the new join.</param>
        /// <param name="secondFlag">The second flag of the new join.</param>
        /// <param name="condition">The join condition.</param>
        /// <returns><see cref="T:LGB">LGB</see>.</returns>
        public static LGB V(LGB source, LGB target, LiE kind, bool firstFlag, bool secondFlag, LBr condition) {
            LGB result = source;

            // This walks down the join chain through each join's target until it reaches a source
            // with no join. The new join goes there, and every level above it is rebuilt.
            if (!object.ReferenceEquals(source.V(), null)) {
                LHr join = source.V();
                // The recursion returns a new inner source, so each enclosing join is copied
                // around it. The existing nodes are never mutated.
                LGB joined = LNN.V(join.B(), target, kind, firstFlag, secondFlag, condition);
                // The LHr constructor takes (kind, target, condition, A flag, e flag). This is why
                // the arguments here appear as P(), A(), e() in that order.
                LHr newJoin = new LHr(join.f(), joined, join.P(), join.A(), join.e());
                result =
                    new LGB(
                        result.N(),
                        result.K(),
                        result.r(),
                        result.u(),
                        newJoin,
                        result.A(),
                        result.w(),
                        result.D(),
                        result.H(),
                        result.Z());
            } else {
                // The flags are passed in reverse order to match that constructor: secondFlag goes
                // into the A slot, and firstFlag goes into the e slot. For example, join.e() and
                // join.A() from Unnest land back in e and A.
                LHr join = new LHr(kind, target, condition, secondFlag, firstFlag);
                result =
                    new LGB(
                        result.N(),
                        result.K(),
                        result.r(),
                        result.u(),
                        join,
                        result.A(),
                        result.w(),
                        result.D(),
                        result.H(),
                        result.Z());
            }

            return result;
        }

        /// <summary>
        /// Generates a new <see cref="T:LGB">LGB</see>
        /// with the join <paramref name="oldJoin" /> in its chain replaced with <paramref name="newJoin" />.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="oldJoin">The join to replace.</param>
        /// <param name="newJoin">The replacement join.</param>
        /// <returns><see cref="T:LGB">LGB</see>.</returns>
        public static LGB e(LGB source, LHr oldJoin, LHr newJoin) {
            LGB result;
            // A null source or a null oldJoin returns the source unchanged.
            if (null == source) {
                result = source;
            } else if (null == oldJoin) {
                result = source;
            } else if (oldJoin.Equals(source.V())) {
                result =
                    new LGB(
                        source.N(),
                        source.K(),
                        source.r(),
                        source.u(),
                        newJoin,
                        source.A(),
                        source.w(),
                        source.D(),
                        source.H(),
                        source.Z());
            } else if (!object.Equals(null, source.V())) {
                LHr join = source.V();
                LGB inner = join.B();
                LGB replaced = LNN.e(inner, oldJoin, newJoin);
                // The enclosing levels are rebuilt only when the inner chain actually changed.
                // Otherwise the original source instance is returned, and callers can compare by
                // reference.
                if (!object.ReferenceEquals(replaced, inner)) {
                    result =
                        new LGB(
                            source.N(),
                            source.K(),
                            source.r(),
                            source.u(),
                            new LHr(join.f(), replaced, join.P(), join.A(), join.e()),
                            source.A(),
                            source.w(),
                            source.D(),
                            source.H(),
                            source.Z());
                } else {
                    result = source;
                }
            } else {
                result = source;
            }

            return result;
        }

        /// <summary>
        /// Rewrites the <paramref name="expression" /> tree with <paramref name="folder" />,
        /// rebuilding only the nodes whose children changed.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="parent">The parent expression.</param>
        /// <param name="folder">The folder.</param>
        /// <returns><see cref="T:LBL">LBL</see>.</returns>
        public static LBL P(LBL expression, LBL parent, LNW folder) {
            LBL result;
            // When the folder claims a node, its replacement is used and the children are not
            // visited. Only unclaimed nodes are descended into.
            if (folder.GO(expression, parent)) {
                result = folder.GY(expression, parent);
            } else if (expression is LBK) {
                LBK binary = (LBK)(expression);
                LBL left = binary.g();
                LBL right = binary.J();
                left = LNN.P(left, expression, folder);
                right = LNN.P(right, expression, folder);
                // A new node is built only if a child changed, so the folded tree shares every
                // subtree that did not change.
                if (!object.ReferenceEquals(left, binary.g())
                    || !object.ReferenceEquals(right, binary.J())) {
                    result = new LBK(left, binary.y(), right);
                } else {
                    result = expression;
                }
            } else if (expression is LBy) {
                // LBy is checked before LBx and LBF. If these types are related by inheritance,
                // changing the order would send nodes to a different branch.
                LBL operand = ((LBy)(expression)).H();
                LBL folded = LNN.P(operand, expression, folder);
                if (!object.ReferenceEquals(folded, operand)) {
                    result =
                        new LBy(
                            folded,
                            ((LBy)(expression)).K(),
                            ((LBy)(expression)).o(),
                            ((LBF)((LBy)(expression))).K());
                } else {
                    result = expression;
                }
            } else if (expression is LBx) {
                // This is reached only when the first GO call returned false for this node. The
                // node is then returned as is.
                if (folder.GO(expression, parent)) {
                    result = folder.GY(expression, parent);
                } else {
                    result = expression;
                }
            } else if (expression is LBA) {
                LBA negation = (LBA)(expression);
                LBL operand = negation.J();
                operand = LNN.P(operand, expression, folder);
                if (!object.ReferenceEquals(operand, negation.J())) {
                    result = new LBA(operand);
                } else {
                    result = expression;
                }
            } else if (expression is LBF) {
                LBF comparison = (LBF)(expression);
                LBL left = LNN.P(comparison.H(), expression, folder);
                LBL right = LNN.P(comparison.I(), expression, folder);
                if (!object.ReferenceEquals(left, comparison.H())
                    || !object.ReferenceEquals(right, comparison.I())) {
                    // The rebuild keeps the Q() and L() parts of the comparison as well as its
                    // operator.
                    result = new LBF(left, comparison.K(), comparison.Q(), right, comparison.L());
                } else {
                    result = expression;
                }
            } else if (expression is LBz) {
                LBz function = (LBz)(expression);
                LOj<LBL> arguments = new LOj<LBL>();
                bool change = false;
                using (LOz<LBL> enumerator = function.Q().P()) {
                    while (enumerator.MoveNext()) {
                        LBL argument = enumerator.Current;
                        LBL folded = LNN.P(argument, function, folder);
                        arguments.Add(folded);
                        if (!object.ReferenceEquals(folded, argument)) {
                            change = true;
                        }
                    }
                }

                if (change) {
                    result =
                        new LBz(function.N(), ((LBt)(function)).K(), arguments, function.aG(), function.K());
                } else {
                    result = expression;
                }
            } else if (expression is LHE) {
                LHE wrapper = (LHE)(expression);
                // The wrapped operation is folded with the wrapper as its parent, and the wrapper
                // is rebuilt only when the operation changed.
                LBL folded = LNN.FoldOperation((LHz)((object)wrapper.ab()), expression, folder);
                if (!object.ReferenceEquals(folded, wrapper.ab())) {
                    result = new LHE(wrapper.K(), (LHz)((object)folded));
                } else {
                    result = expression;
                }
            } else if (expression is LHz) {
                // A bare LHz is folded with the caller's parent, not with itself.
                result = LNN.FoldOperation((LHz)(expression), parent, folder);
            } else {
                result = expression;
            }

            return result;
        }

        /// <summary>
        /// Folds both operands of the specified <see cref="T:LHz">LHz</see>.
        /// </summary>
        /// <param name="operation">The <see cref="T:LHz">LHz</see> to fold.</param>
        /// <param name="parent">The parent expression.</param>
        /// <param name="folder">The folder.</param>
        /// <returns><see cref="T:LBL">LBL</see>.</returns>
        private static LBL FoldOperation(LHz operation, LBL parent, LNW folder) {
            LBL left = operation.y();
            LBL right = operation.r();
            LBL newLeft = LNN.P(left, operation, folder);
            LBL newRight = LNN.P(right, operation, folder);
            LBL result;
            // Same rule as above: the original operation is returned unless an operand changed.
            if (!object.ReferenceEquals(newLeft, left) || !object.ReferenceEquals(newRight, right)) {
                result = new LHz(operation.g(), newLeft, newRight);
            } else {
                result = operation;
            }

            return result;
        }

        /// <summary>
        /// Checks the condition against each pair of neighbouring sources with
        /// <see cref="M:LNN.J">J</see>, stopping at the first pair that fails.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="sources">The sources.</param>
        /// <returns><c>true</c> if every checked pair passes; otherwise, <c>false</c>.</returns>
        public static bool L(LBr condition, LOj<LGB> sources) {
            // Each neighbour pair is checked: (0,1), (1,2), and so on. Three sources give two
            // checks. With fewer than two sources, the loop never runs and the result is true.
            int index = 0;
            bool result = true;
            while (index + 1 < sources.x()) {
                LGB source = sources.L(index);
                // The pre-increment moves to the next pair, so the target of one check becomes the
                // source of the next.
                LGB target = sources.L(++index);
                result = LNN.J(condition, source, target);
                if (!result) {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified condition links the two sources.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <returns><c>true</c> if the condition links the sources;
        /// otherwise, <c>false</c>.</returns>
        public static bool J(LBr condition, LGB source, LGB target) {
            bool result = false;
            if (condition is LBK) {
                LBK binary = (LBK)(condition);
                // Only OR nodes are examined. Any other LBK, including AND, leaves the result
                // false.
                if (binary.y() == LHA.OR) {
                    LBL left = binary.g();
                    LBL right = binary.J();
                    // The right side is tried only if the left side did not link the pair. Each
                    // side must first pass A.
                    if (left is LBr && LNN.A((LBr)left)) {
                        result = LNN.J((LBr)left, source, target);
                    }

                    if (!result && right is LBr && LNN.A((LBr)right)) {
                        result = LNN.J((LBr)right, source, target);
                    }
                }
            } else if (condition is LBF && LNN.A(condition)) {
                // If both sources pass LUC.V, the comparison's column owners must match their u()
                // names. If only one side passes, the other side must report KN().
                if (LUC.V(source) && LUC.V(target)) {
                    result =
                        LNN.B(
                            (LBF)(condition),
                            source.u(),
                            target.u());
                } else if (LUC.V(source)) {
                    if (target.KN()) {
                        result = true;
                    }
                } else if (LUC.V(target)) {
                    if (source.KN()) {
                        result = true;
                    }
                } else if (source.KN() && target.KN()) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the two sides of the comparison belong to the two named sources,
        /// in either order.
        /// </summary>
        /// <param name="comparison">The comparison.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="targetName">The target name.</param>
        /// <returns><c>true</c> if the sides match the names;
        /// otherwise, <c>false</c>.</returns>
        public static bool B(
            LBF comparison,
            string sourceName,
            string targetName) {
            bool result = false;
            // Both sides are cast to LBt without a type check, so callers pass only comparisons
            // whose operands are terms. J ensures this through A.
            LBt left = (LBt)(comparison.H());
            LBt right = (LBt)(comparison.I());
            // The first branch matches left to the source and right to the target. The second
            // accepts the swapped order, so a.x = b.y and b.y = a.x both link a and b.
            if (left.aF() != null
                  && KO.Rx(sourceName, left.aF().u())
                  && right.aF() != null
                  && KO.Rx(targetName, right.aF().u())) {
                result = true;
            } else if (left.aF() != null
                  && right.aF() != null
                  && KO.Rx(sourceName, right.aF().u())
                  && KO.Rx(targetName, left.aF().u())) {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:LBr">LBr</see>
        /// compares only <see cref="T:LHL">LHL</see> operands.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns><c>true</c> if the condition qualifies;
        /// otherwise, <c>false</c>.</returns>
        public static bool A(LBr condition) {
            // Node types other than LBF and LBK give true.
            bool result = true;
            if (condition is LBF) {
                LBF comparison = (LBF)(condition);
                LBL left = comparison.H();
                LBL right = comparison.I();
                if (!(left is LHL) || !(right is LHL)) {
                    result = false;
                }
            } else if (condition is LBK) {
                LBK binary = (LBK)(condition);
                // An AND node gives true without inspecting its sides. An OR node needs both sides
                // to qualify, and the right side is checked only if the left side passed.
                if (LHA.AND == binary.y()) {
                    result = true;
                } else {
                    // The sides are cast to LBr, so an OR whose side is not a condition would
                    // throw here.
                    result = LNN.A((LBr)(binary.g()));
                    if (result) {
                        result = LNN.A((LBr)(binary.J()));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers equality comparisons between <see cref="T:LHL">LHL</see> operands into
        /// <paramref name="equalities" /> and all other conditions into <paramref name="others" />.
        /// </summary>
        /// <param name="expression">The <see cref="T:LBL">LBL</see> to gather.</param>
        /// <param name="equalities">The gathered equality comparisons.</param>
        /// <param name="others">The other gathered conditions.</param>
        public static void o(LBL expression, LOj<LBF> equalities, LOj<LBr> others) {
            if (expression is LBK) {
                LBK binary = (LBK)(expression);
                // OR branches are gathered recursively into the same lists.
                if (binary.y() == LHA.OR) {
                    LNN.o(binary.g(), equalities, others);
                    LNN.o(binary.J(), equalities, others);
                } else {
                    // Any non-OR LBK clears the equalities gathered so far, including those from
                    // sibling branches. The others list is not cleared.
                    equalities.Clear();
                }
            } else if (expression is LBF) {
                LBF comparison = (LBF)(expression);
                // An equality joins the equalities list only if both sides are LHL with a non-null
                // aF(). Any other comparison goes to others.
                if (comparison.K() == Lii.EQ && comparison.H() is LHL
                    && ((LHL)(comparison.H())).aF() != null
                    && comparison.I() is LHL
                    && ((LHL)(comparison.I())).aF() != null) {
                    equalities.Add((LBF)(expression));
                } else {
                    others.Add((LBF)(expression));
                }
            } else if (expression is LBr) {
                // Other condition types go to others. Non-condition expressions are ignored.
                others.Add((LBr)(expression));
            }
        }
    }
}
