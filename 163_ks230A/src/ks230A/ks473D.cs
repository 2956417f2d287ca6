/*
 * Rewrites parsed query trees, sometimes by building new nodes and sometimes by changing lists in
 * place. Two ky subclasses rewrite conditions, three Pwb subclasses rewrite statements, and Peo
 * holds static helpers for join chains and expression trees. Pea folds condition nodes whose
 * operands report AB() into constantCondition, a PwF, or null; a null side is treated as absent
 * and the other side stands alone. Ped pushes PQy negations down through aK and AL nodes and swaps
 * comparison operators, while Peb replaces nested table entries with flat join chains built
 * through Peo.H and throws when PgS rejects an entry. PeQ turns some SUM and COUNT select columns
 * into PQS nodes or empties a statement, and PeN clears a one-entry TA() list. Each Pwb subclass
 * first runs a Pet visitor over a statement and recurses into both halves of a PdS before
 * rewriting.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security;

using ks259F;

namespace ks230A
{
    using SH = ks422F.PhE;

    /// <summary>
    /// Condition simplifier: conditions reached through the SZ overrides go through Simplify, and
    /// PQw calls get each argument passed back through SZ, so conditions nested in call arguments
    /// are folded too.
    /// </summary>
    internal sealed class Pea : ky
    {
        protected override Pot SZ(Pot expression)
        {
            Pot result;
            // Only PQl nodes are folded here; every other expression is handed to base.SZ.
            if (expression is PQl) {
                result = Simplify(expression);
            } else {
                result = base.SZ(expression);
            }
            return result;
        }

        protected override Por SZ(Por expression)
        {
            Por result;
            if (expression is PQw) {
                PQw function = (PQw)expression;
                PoN<Pot> arguments = function.X();
                PoN<Pot> newArguments = new PoN<Pot>();
                bool changed = false;
                using (Pow<Pot> enumerator = arguments.F()) {
                    while (enumerator.MoveNext()) {
                        Pot argument = enumerator.Current;
                        // Each argument goes to SZ(Pot), so a PQl argument reaches Simplify and
                        // any other argument goes to base.SZ.
                        Pot newArgument = SZ(argument);
                        // The call counts as changed only when some argument came back as a
                        // different non-null object; a null result is still added to the new list.
                        if (newArgument != argument && newArgument != null) {
                            changed = true;
                        }
                        newArguments.Add(newArgument);
                    }
                }
                if (changed) {
                    // Only the argument list is new; every other constructor value is copied from
                    // the original call, and an unchanged call keeps its original instance.
                    result = new PQw(((Por)function).X(), ((Por)function).k(), newArguments, function.Tr(), function.k());
                } else {
                    result = expression;
                }
            } else {
                result = base.SZ(expression);
            }
            return result;
        }

        /// <summary>
        /// Maps Simplify's result back to a condition: a PQl is used as is, a non-PQl result whose
        /// AZ() does not answer P(true) becomes constantCondition, and a null result or a non-PQl
        /// one answering P(true) yields null.
        /// </summary>
        protected override PQl SZ(PQl condition)
        {
            Pot simplified = Simplify(condition);
            PQl result;
            if (simplified is PQl) {
                result = ((PQl)simplified);
            } else if (simplified != null && !simplified.AZ().P(true)) {
                result = constantCondition;
            } else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Works bottom-up on aK and AL nodes, PQy negations and PQi comparisons, and returns any
        /// other node as it came in. A null return means the part vanished; the combining branches
        /// below keep the surviving side alone and return null only when both sides vanish.
        /// </summary>
        private Pot Simplify(Pot expression)
        {
            Pot result = expression;
            if (expression is PQC) {
                PQC binary = (PQC)expression;
                Pot left = binary.v();
                Pot right = binary.q();
                // aK node with a side reporting AB(): that side's AZ() decides. P(true) drops it
                // and keeps the simplified other side; otherwise the whole node becomes
                // constantCondition without looking at the other side. The left side is checked
                // first. A PQC with an operator other than aK or AL keeps result as the original
                // node.
                if (PNy.aK == binary.C()) {
                    if (left.AB()) {
                        Pdz value = left.AZ();
                        bool matches = value.P(true);
                        if (matches) {
                            // Example: left reports AB() and answers P(true), right is a PQi; the
                            // node becomes Simplify(right), the simplified comparison alone.
                            result = Simplify(right);
                        } else {
                            result = constantCondition;
                        }
                    } else if (right.AB()) {
                        Pdz value = right.AZ();
                        bool matches = value.P(true);
                        if (matches) {
                            result = Simplify(left);
                        } else {
                            result = constantCondition;
                        }
                    } else {
                        // Neither side reports AB(): both are simplified, and a new aK node is
                        // built even when neither side changed.
                        Pot newLeft = Simplify(left);
                        Pot newRight = Simplify(right);
                        if (newLeft != null && newRight != null) {
                            result = new PQC(newLeft, PNy.aK, newRight);
                        } else if (newLeft != null) {
                            result = newLeft;
                        } else {
                            result = newRight;
                        }
                    }
                } else if (PNy.AL == binary.C()) {
                    // AL node with a side reporting AB(): if its AZ() answers P(false) the whole
                    // node becomes null; if not, that side is dropped and the other side is
                    // simplified alone.
                    if (left.AB()) {
                        Pdz value = left.AZ();
                        bool matches = value.P(false);
                        if (matches) {
                            result = null;
                        } else {
                            result = Simplify(right);
                        }
                    } else if (right.AB()) {
                        Pdz value = right.AZ();
                        bool matches = value.P(false);
                        if (matches) {
                            result = null;
                        } else {
                            result = Simplify(left);
                        }
                    } else {
                        // No side reports AB(): a new AL node is built from both simplified sides,
                        // or the single surviving side is kept, or null when both vanished.
                        Pot newLeft = Simplify(left);
                        Pot newRight = Simplify(right);
                        if (newLeft != null && newRight != null) {
                            result = new PQC(newLeft, PNy.AL, newRight);
                        } else if (newLeft != null) {
                            result = newLeft;
                        } else if (newRight != null) {
                            result = newRight;
                        } else {
                            result = null;
                        }
                    }
                }
            } else if (expression is PQy) {
                PQy negation = (PQy)expression;
                Pot operand = negation.W();
                // A negated operand reporting AB() folds at once: P(true) gives constantCondition,
                // anything else gives null.
                if (operand.AB()) {
                    Pdz value = operand.AZ();
                    bool matches = value.P(true);
                    if (matches) {
                        result = constantCondition;
                    } else {
                        result = null;
                    }
                } else {
                    // Otherwise the operand is simplified and the negation rebuilt only if it
                    // changed; if the operand simplified to null, result stays the original
                    // negation rather than null.
                    Pot newOperand = Simplify(operand);
                    if (newOperand != operand) {
                        if (newOperand != null) {
                            result = new PQy(newOperand);
                        }
                    }
                }
            } else if (expression is PQi) {
                PQi comparison = (PQi)expression;
                Pot left = comparison.X();
                Pot right = comparison.k();
                // Comparison operands go through SZ, not Simplify, so non-PQl operands are handed
                // to base.SZ.
                Pot newLeft = SZ(left);
                Pot newRight = SZ(right);
                // A new PQi is built only when an operand object changed, and the AB() test below
                // then runs on the new node, so a comparison that became foldable through its
                // operands is caught.
                if (left != newLeft || right != newRight) {
                    comparison = new PQi(newLeft, comparison.b(), newRight);
                    result = comparison;
                }
                // A comparison reporting AB() is replaced by a PwF holding its AZ() value, whether
                // or not its operands changed.
                if (comparison.AB()) {
                    Pdz value = comparison.AZ();
                    result = new PwF(value);
                }
            }
            Pot simplified = result;
            return simplified;
        }

        /// <summary>
        /// Shared marker condition: a PQi with operator Pbk.c and both operands null. It is static,
        /// so every node folded to it, in every Pea instance, returns this one object.
        /// </summary>
        private static PQl constantCondition = new PQi((Pot)null, Pbk.c, (Pot)null);
    }

    /// <summary>
    /// Statement rewriter that flattens table entries: each entry where Ay() holds, or that PgS.o
    /// selects, is replaced by the result of Expand.
    /// </summary>
    internal sealed class Peb : Pwb
    {
        public Peb(Pwb b, IList<Exception> c)
            : base(b, c)
        {
        }

        /// <summary>
        /// Only PdC nodes are handled; anything else is ignored. A PdS is handled by recursing into
        /// U() and then a(), and a plain statement is walked by a Pet visitor, built from this
        /// rewriter, the inherited a and c, before its table list is rewritten.
        /// </summary>
        public override void rM(PoS b, gy c)
        {
            if (b is PdC) {
                if (b is PdS) {
                    this.rM(((PdS)b).U(), c);
                    this.rM(((PdS)b).a(), c);
                } else {
                    Pdu statement = (Pdu)b;
                    Pet visitor = new Pet(this, a, c);
                    statement.JB(visitor);
                    PoN<PdM> tables = statement.R();
                    bool changed = false;
                    for (int index = 0; index < tables.y(); index++) {
                        PdM table = tables.v(index);
                        // Entries where Ay() holds are expanded first, and the expanded entry
                        // replaces table, so the PgS.o test below sees the expanded form.
                        if (table.Ay()) {
                            PdM expanded = Expand(table);
                            tables.H(index, expanded);
                            changed = true;
                            table = expanded;
                        }
                        // An entry PgS.o selects is expanded again when PgS.W accepts it;
                        // otherwise the whole statement is rejected with an exception whose
                        // message carries the statement's text.
                        if (PgS.o(table)) {
                            bool supported = PgS.W(table);
                            if (supported) {
                                PdM expanded = Expand(table);
                                tables.H(index, expanded);
                                changed = true;
                            } else {
                                throw PgP.b("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { statement.ToString() });
                            }
                        }
                    }
                    // The list has already been changed through H; it is handed back through
                    // statement.k only when at least one entry was replaced.
                    if (changed) {
                        statement.k(tables);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a flat copy of a table entry: nested entries reached through E() while Ay() holds
        /// are unwrapped recursively, the copy loses its own U() and E(), and the original's joins
        /// are then appended to the end of the copy's join chain through Peo.H.
        /// </summary>
        private static PdM Expand(PdM table)
        {
            PdM result = table;
            if (table.Ay()) {
                PdM inner = table.E();
                result = Expand(inner);
                // When AW() holds on the outer entry, the expanded inner copy takes the outer
                // entry's g() in the fourth constructor slot; every other field, including joins
                // already attached to the inner copy, is kept.
                if (table.AW()) {
                    result = new PdM(result.X(), result.k(), result.y(), table.g(), result.U(), result.E(), result.b(), result.d(), result.z(), result.AX());
                }
            } else {
                // A non-nested entry is copied with U() and E() set to null; its joins are added
                // back below.
                result = new PdM(table.X(), table.k(), table.y(), table.g(), (PNl)null, (PdM)null, table.b(), table.d(), table.z(), table.AX());
            }
            // PgS.W is asked about the original entry, not the copy. When it accepts, the first
            // join and whatever PtX.d adds from that join's table are appended in list order; when
            // Ab() is false the list stays empty and the copy gets no joins.
            bool supported = PgS.W(table);
            if (supported) {
                PoN<PNl> joins = new PoN<PNl>();
                if (table.Ab()) {
                    joins.Add(table.U());
                    PtX.d(joins, table.U().a());
                }
                for (int index = 0; index < joins.y(); index++) {
                    PNl join = joins.v(index);
                    PdM joined = join.a();
                    // Each joined table is unwrapped through E() while Ay() holds and then copied
                    // without its own U() and E(), so only the appended join links it into the
                    // chain.
                    while (joined.Ay()) {
                        joined = joined.E();
                    }
                    PdM plain = new PdM(joined.X(), joined.k(), joined.y(), joined.g(), (PNl)null, (PdM)null, joined.b(), joined.d(), joined.z(), joined.AX());
                    // Peo.H receives join.X() as first and join.l() as second, which puts them
                    // back into the same PNl slots they came from.
                    result = Peo.H(result, plain, join.W(), join.X(), join.l(), join.i());
                }
            } else {
                // Otherwise only the entry's first join is re-attached. Its table is expanded
                // first when it reports Ay(); a table without Ay() is attached as is, with its own
                // U() still set.
                PNl join = table.U();
                PdM joined = join.a();
                if (joined != null && joined.Ay()) {
                    joined = Expand(joined);
                }
                result = Peo.H(result, joined, join.W(), join.X(), join.l(), join.i());
            }
            PdM expanded = result;
            return expanded;
        }
    }

    /// <summary>
    /// Static helpers shared by the rewriters: combining conditions, appending and replacing joins
    /// in chains of PdM entries linked through U().a(), a copy-on-change tree transform, and tests
    /// that decide whether a condition links neighbouring tables.
    /// </summary>
    internal sealed class Peo
    {
        /// <summary>
        /// Joins two conditions with aK, treating a null side as absent: E(a, null) is a, E(null,
        /// b) is b, and E(null, null) is null.
        /// </summary>
        public static Pot E(Pot left, Pot right)
        {
            Pot result;
            if (left != null && right != null) {
                result = new PQC(left, PNy.aK, right);
            } else if (left != null) {
                result = left;
            } else {
                result = right;
            }
            return result;
        }

        /// <summary>
        /// Appends a join at the end of a chain: it follows U().a() down to the first entry without
        /// U() and gives that entry a new PNl built from joinType, joined and condition. Every
        /// entry on the way is copied with a rebuilt PNl, so the input chain is not modified and
        /// the returned head is always a new PdM.
        /// </summary>
        public static PdM H(PdM table, PdM joined, Pbw joinType, bool first, bool second, PQl condition)
        {
            PdM result = table;
            if (table.U() != null) {
                PNl join = table.U();
                PdM inner = H(join.a(), joined, joinType, first, second, condition);
                PNl newJoin = new PNl(join.W(), inner, join.i(), join.l(), join.X());
                result = new PdM(result.X(), result.k(), result.y(), result.g(), newJoin, result.E(), result.b(), result.d(), result.z(), result.AX());
            } else {
                // The PNl constructor takes type, table, condition, then the l() and X() values,
                // so second lands in l() and first in X(), the reverse of the parameter order.
                PNl join = new PNl(joinType, joined, condition, second, first);
                result = new PdM(result.X(), result.k(), result.y(), result.g(), join, result.E(), result.b(), result.d(), result.z(), result.AX());
            }
            PdM combined = result;
            return combined;
        }

        /// <summary>
        /// Swaps oldJoin for newJoin in a join chain, matching by Equals against each entry's U().
        /// Only entries from the head down to the match are copied. When table or oldJoin is null
        /// or no entry matches, the same table object is returned, and the recursion uses that
        /// identity to tell whether anything changed.
        /// </summary>
        public static PdM s(PdM table, PNl oldJoin, PNl newJoin)
        {
            PdM result;
            if (null == table) {
                result = table;
            } else if (null == oldJoin) {
                result = table;
            } else if (oldJoin.Equals(table.U())) {
                result = new PdM(table.X(), table.k(), table.y(), table.g(), newJoin, table.E(), table.b(), table.d(), table.z(), table.AX());
            } else {
                result = table;
                if (table.U() != null) {
                    PNl join = table.U();
                    PdM inner = join.a();
                    PdM replaced = s(inner, oldJoin, newJoin);
                    if (replaced != inner) {
                        result = new PdM(table.X(), table.k(), table.y(), table.g(), new PNl(join.W(), replaced, join.i(), join.l(), join.X()), table.E(), table.b(), table.d(), table.z(), table.AX());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copy-on-change rewrite of an expression tree. At each node rG(expression, parent) is
        /// asked first; if it accepts, rV's result replaces the whole subtree without descending.
        /// Otherwise children are rewritten with the current node as parent, and a node is rebuilt
        /// only when some child comes back as a different object, so an untouched tree returns as
        /// the same instance.
        /// </summary>
        public static Pot t(Pot expression, Pot parent, Pwg transformer)
        {
            Pot result;
            if (transformer.rG(expression, parent)) {
                result = transformer.rV(expression, parent);
            } else if (expression is PQC) {
                PQC binary = (PQC)expression;
                Pot left = binary.v();
                Pot right = binary.q();
                left = t(left, expression, transformer);
                right = t(right, expression, transformer);
                if (left != binary.v() || right != binary.q()) {
                    result = new PQC(left, binary.C(), right);
                } else {
                    result = expression;
                }
            } else if (expression is PQu) {
                Pot operand = ((PQu)expression).X();
                Pot newOperand = t(operand, expression, transformer);
                if (newOperand != operand) {
                    result = new PQu(newOperand, ((PQu)expression).t(), ((PQu)expression).H(), ((PQu)expression).b());
                } else {
                    result = expression;
                }
            } else if (expression is PQv) {
                // A PQv reaching here was already refused by rG above; rG is asked once more
                // before the node is kept.
                if (transformer.rG(expression, parent)) {
                    result = transformer.rV(expression, parent);
                } else {
                    result = expression;
                }
            } else if (expression is PQy) {
                PQy negation = (PQy)expression;
                Pot operand = negation.W();
                Pot newOperand = t(operand, expression, transformer);
                if (newOperand != operand) {
                    result = new PQy(newOperand);
                } else {
                    result = expression;
                }
            } else if (expression is PQi) {
                PQi comparison = (PQi)expression;
                Pot left = t(comparison.X(), expression, transformer);
                Pot right = t(comparison.k(), expression, transformer);
                if (left != comparison.X() || right != comparison.k()) {
                    // The rebuilt comparison passes b(), d() and W() from the original, the
                    // five-argument constructor form, so all its settings besides the operands are
                    // carried over.
                    result = new PQi(left, comparison.b(), comparison.d(), right, comparison.W());
                } else {
                    result = expression;
                }
            } else if (expression is PQw) {
                PQw function = (PQw)expression;
                PoN<Pot> newArguments = new PoN<Pot>();
                bool changed = false;
                using (Pow<Pot> enumerator = function.X().F()) {
                    while (enumerator.MoveNext()) {
                        Pot argument = enumerator.Current;
                        // Arguments get the call itself as parent, and all of them are visited
                        // even after one changes, so the new list stays complete and in order.
                        Pot newArgument = t(argument, function, transformer);
                        newArguments.Add(newArgument);
                        if (newArgument != argument) {
                            changed = true;
                        }
                    }
                }
                if (changed) {
                    result = new PQw(((Por)function).X(), ((Por)function).k(), newArguments, function.Tr(), function.k());
                } else {
                    result = expression;
                }
            } else if (expression is PNd) {
                PNd wrapper = (PNd)expression;
                // The wrapped value is cast to PNw and rewritten through TransformPair; the
                // wrapper is rebuilt with its k() only when the pair came back as a new object.
                Pot inner = TransformPair((PNw)wrapper.Tx(), expression, transformer);
                if (inner != wrapper.Tx()) {
                    result = new PNd(wrapper.k(), (PNw)inner);
                } else {
                    result = expression;
                }
            } else if (expression is PNw) {
                result = TransformPair((PNw)expression, parent, transformer);
            } else if (expression is PwX || expression is PQS || expression is PdH) {
                result = expression;
            } else {
                result = expression;
            }
            return result;
        }

        /// <summary>
        /// Rewrites both halves of a PNw with the pair as their parent, and rebuilds the pair,
        /// keeping X(), only when a half changed.
        /// </summary>
        private static Pot TransformPair(PNw pair, Pot parent, Pwg transformer)
        {
            Pot first = pair.y();
            Pot second = pair.g();
            Pot newFirst = t(first, (Pot)pair, transformer);
            Pot newSecond = t(second, (Pot)pair, transformer);
            Pot result;
            if (newFirst != first || newSecond != second) {
                result = new PNw(pair.X(), newFirst, newSecond);
            } else {
                result = pair;
            }
            return result;
        }

        /// <summary>
        /// Checks that condition links every neighbouring pair of tables in list order and stops at
        /// the first pair k rejects. With three tables the pairs tried are 0-1 and then 1-2; with
        /// zero or one table no pair exists and the result is true.
        /// </summary>
        public static bool H(PQl condition, PoN<PdM> tables)
        {
            int index = 0;
            bool joined = true;
            while (index + 1 < tables.y()) {
                PdM left = tables.v(index);
                PdM right = tables.v(++index);
                joined = k(condition, left, right);
                if (!joined) {
                    break;
                }
            }
            bool result;
            result = joined;
            return result;
        }

        /// <summary>
        /// Decides whether condition links left and right. For an aK node a side counts only if it
        /// is a PQl that passes t; the first side is tried first and the second only if the first
        /// fails, so one linking side is enough. A PQC with any other operator never links.
        /// </summary>
        public static bool k(PQl condition, PdM left, PdM right)
        {
            bool joined = false;
            if (condition is PQC) {
                PQC binary = (PQC)condition;
                if (PNy.aK == binary.C()) {
                    Pot first = binary.v();
                    Pot second = binary.q();
                    if (first is PQl && t((PQl)first)) {
                        joined = k((PQl)first, left, right);
                    }
                    if (!joined && second is PQl && t((PQl)second)) {
                        joined = k((PQl)second, left, right);
                    }
                }
            } else if (condition is PQi && t(condition)) {
                // A PQi passing t links the two tables when Pde.C holds for both and a matches
                // their g() names. When Pde.C holds for only one side, the other side must report
                // Ak(); when it holds for neither, both sides must report Ak().
                if (Pde.C(left) && Pde.C(right)) {
                    joined = a((PQi)condition, left.g(), right.g());
                } else if (Pde.C(left)) {
                    if (right.Ak()) {
                        joined = true;
                    }
                } else if (Pde.C(right)) {
                    if (left.Ak()) {
                        joined = true;
                    }
                } else if (left.Ak() && right.Ak()) {
                    joined = true;
                }
            }
            bool result = joined;
            return result;
        }

        /// <summary>
        /// Both operands are cast to Por; in this class it is reached only after t has confirmed
        /// both are PQt. The match succeeds when the operands' TL().g() names equal leftTable and
        /// rightTable in either order under SH.EQ, and an operand without TL() never matches.
        /// </summary>
        public static bool a(PQi comparison, string leftTable, string rightTable)
        {
            bool matches = false;
            Por left = (Por)comparison.X();
            Por right = (Por)comparison.k();
            if (left.TL() != null && SH.EQ(leftTable, left.TL().g()) && right.TL() != null && SH.EQ(rightTable, right.TL().g())) {
                matches = true;
            } else if (left.TL() != null && right.TL() != null && SH.EQ(leftTable, right.TL().g()) && SH.EQ(rightTable, left.TL().g())) {
                matches = true;
            }
            bool result = matches;
            return result;
        }

        /// <summary>
        /// Reports whether a condition is built only from PQt-to-PQt comparisons. A PQi passes only
        /// when both operands are PQt, an AL node passes without looking inside, any other binary
        /// passes only when both sides pass (left first, each cast to PQl), and any other condition
        /// kind passes.
        /// </summary>
        public static bool t(PQl condition)
        {
            bool result = true;
            if (condition is PQi) {
                PQi comparison = (PQi)condition;
                Pot left = comparison.X();
                Pot right = comparison.k();
                if (!(left is PQt) || !(right is PQt)) {
                    result = false;
                }
            } else if (condition is PQC) {
                PQC binary = (PQC)condition;
                if (PNy.AL == binary.C()) {
                    result = true;
                } else {
                    // Example: an aK node whose left side compares two PQt operands and whose
                    // right side compares a PQt with a PwF passes on the left, then fails on the
                    // right.
                    result = t((PQl)binary.v());
                    if (result) {
                        result = t((PQl)binary.q());
                    }
                }
            }
            bool columnsOnly = result;
            return columnsOnly;
        }

        /// <summary>
        /// Splits an AND chain into column-equals-column comparisons that both name a table, and
        /// everything else. An OR goes whole to the other conditions.
        /// </summary>
        public static void i(Pot condition, PoN<PQi> joinConditions, PoN<PQl> otherConditions)
        {
            // Sides of aK nodes are split recursively, left before right, so conditions keep their
            // order in both lists; a binary with any other operator goes whole to otherConditions.
            if (condition is PQC) {
                PQC binary = (PQC)condition;
                if (PNy.aK == binary.C()) {
                    i(binary.v(), joinConditions, otherConditions);
                    i(binary.q(), joinConditions, otherConditions);
                } else {
                    otherConditions.Add(binary);
                }
            } else if (condition is PQi) {
                PQi comparison = (PQi)condition;
                // The operator must also be Pbk.B; a comparison with any other operator, or with
                // an operand that is not a PQt with a TL(), goes to otherConditions.
                if (comparison.b() == Pbk.B && comparison.X() is PQt && ((PQt)comparison.X()).TL() != null && comparison.k() is PQt && ((PQt)comparison.k()).TL() != null) {
                    joinConditions.Add((PQi)condition);
                } else {
                    otherConditions.Add((PQi)condition);
                }
            } else if (condition is PQl) {
                // Any other PQl goes to otherConditions; a Pot that is not a PQl is added to
                // neither list.
                otherConditions.Add((PQl)condition);
            }
        }
    }

    /// <summary>
    /// Statement rewriter for select columns: after the Pet visit it either rewrites some aggregate
    /// calls in AN() into PQS nodes or strips the statement's tables and clauses.
    /// </summary>
    internal sealed class PeQ : Pwb
    {
        public PeQ(Pwb b, IList<Exception> c)
            : base(b, c)
        {
        }

        public override void rM(PoS b, gy c)
        {
            if (b is PdC) {
                if (b is PdS) {
                    this.rM(((PdS)b).U(), c);
                    this.rM(((PdS)b).a(), c);
                } else {
                    Pdu statement = (Pdu)b;
                    Pet visitor = new Pet(this, a, c);
                    statement.JB(visitor);
                    // Columns are rewritten only when PgS.t is false and statement.a() does not
                    // match NO_TABLE_QUERY_TABLE under SH.EH; otherwise the else branch empties
                    // the statement.
                    if (!PgS.t(statement) && !SH.EH("NO_TABLE_QUERY_TABLE", statement.a())) {
                        PoN<Por> columns = statement.AN();
                        for (int index = 0; index < columns.y(); index++) {
                            Por column = columns.v(index);
                            if (column is PQw) {
                                PQw function = (PQw)column;
                                string name = ((Por)function).X();
                                bool aggregate = false;
                                // Aggregate detection compares SH.Bn of the call name with SUM,
                                // COUNT and COUNT_BIG through SH.EH; any other call is skipped.
                                if (SH.EH("SUM", SH.Bn(name))) {
                                    aggregate = true;
                                }
                                if (SH.EH("COUNT", SH.Bn(name)) || SH.EH("COUNT_BIG", SH.Bn(name))) {
                                    // A COUNT or COUNT_BIG whose first argument is a DISTINCT call
                                    // wrapping a PwF is replaced by a PQS carrying the column's
                                    // k() and a PwF of integer 1, and the loop moves on. Any other
                                    // count is treated like SUM below.
                                    Pot argument = function.X().v(0);
                                    if (argument is PQw) {
                                        PQw inner = (PQw)argument;
                                        if (SH.EH("DISTINCT", ((Por)inner).X()) && inner.X().v(0) is PwF) {
                                            Pdz one = new Pdz(PwP.Integer, "1");
                                            columns.H(index, new PQS(((Por)function).k(), new PwF(one)));
                                            continue;
                                        }
                                    }
                                    aggregate = true;
                                }
                                if (!aggregate) {
                                    continue;
                                }
                                // Aggregate calls whose name Pde.i rejects are left alone.
                                if (!Pde.i(name)) {
                                    continue;
                                }
                                // Only when the first argument is a PwF is the column replaced, by
                                // a PQS with the column's k() and that same PwF; aggregates over
                                // anything else stay unchanged. Replacing through H keeps the list
                                // length, so index stays valid.
                                if (function.X().v(0) is PwF) {
                                    columns.H(index, new PQS(((Por)function).k(), (PwF)function.X().v(0)));
                                }
                            }
                        }
                    } else {
                        // Empties the statement: Ix, y, F and b are set to null, and the table
                        // list, the g list and the IG list become new empty lists; AN() is not
                        // touched.
                        statement.Ix(null);
                        statement.k(new PoN<PdM>());
                        statement.y(null);
                        statement.F((Pot)null);
                        statement.b(null);
                        statement.g(new PoN<Pot>(), false);
                        statement.IG(new PoN<PNt>());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Statement rewriter that, after the Pet visit, empties TA() when it holds exactly one PQd
    /// whose X() has length zero. Lists with more entries, or with one entry of another kind, stay
    /// as they are.
    /// </summary>
    internal sealed class PeN : Pwb
    {
        public PeN(Pwb b, IList<Exception> c)
            : base(b, c)
        {
        }

        public override void rM(PoS b, gy c)
        {
            if (b is PdC) {
                if (b is PdS) {
                    this.rM(((PdS)b).U(), c);
                    this.rM(((PdS)b).a(), c);
                } else {
                    Pdu statement = (Pdu)b;
                    Pet visitor = new Pet(this, a, c);
                    statement.JB(visitor);
                    if (statement.TA() != null && statement.TA().y() == 1 && statement.TA().v(0) is PQd && ((PQd)statement.TA().v(0)).X().Length == 0) {
                        PoN<Pot> groupBy = statement.TA();
                        // The list returned by TA() is cleared directly, without a call back into
                        // the statement.
                        groupBy.Clear();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Condition normalizer: SZ hands each condition to Normalize, which rebuilds binary nodes with
    /// normalized sides and replaces each PQy over a condition with Negate of that condition,
    /// pushing negations toward the leaves.
    /// </summary>
    internal sealed class Ped : ky
    {
        protected override PQl SZ(PQl b)
        {
            PQl result = Normalize(b);
            return result;
        }

        private static PQl Normalize(PQl condition)
        {
            PQl result = condition;
            if (condition is PQC) {
                PQC binary = (PQC)condition;
                Pot left = binary.v();
                Pot right = binary.q();
                // Sides that are not PQl are kept as they are. The binary node is always rebuilt,
                // so a PQC never comes back as the input instance.
                if (left is PQl) {
                    left = Normalize((PQl)left);
                }
                if (right is PQl) {
                    right = Normalize((PQl)right);
                }
                result = new PQC(left, binary.C(), right);
            } else if (condition is PQy) {
                // A PQy whose operand is not a PQl is returned unchanged.
                Pot operand = ((PQy)condition).W();
                if (operand is PQl) {
                    result = Negate((PQl)operand);
                }
            }
            PQl normalized = result;
            return normalized;
        }

        /// <summary>
        /// Negates by rewriting: PQu and PQv leaves get a PQy wrapper, binary nodes swap aK and AL
        /// (any other operator becomes aK) and negate both sides, and a PQy loses its negation. Any
        /// condition kind not handled here comes back unchanged, without a PQy.
        /// </summary>
        private static PQl Negate(PQl condition)
        {
            PQl result = condition;
            if (condition is PQu) {
                result = new PQy(condition);
            } else if (condition is PQv) {
                result = new PQy(condition);
            } else if (condition is PQC) {
                PQC binary = (PQC)condition;
                Pot left = binary.v();
                Pot right = binary.q();
                PNy op;
                if (PNy.aK == binary.C()) {
                    op = PNy.AL;
                } else {
                    op = PNy.aK;
                }
                // Worked case: negating x aK y builds PQy(x) AL PQy(y), and Normalize sends each
                // side, now a PQy over a PQl, back through Negate; a PQi x with operator Pbk.B
                // ends with the same operands and Pbk.d.
                result = Normalize(new PQC(new PQy(left), op, new PQy(right)));
            } else if (condition is PQy) {
                // Double negation: the inner operand is cast to PQl and normalized, dropping both
                // PQy layers.
                result = Normalize((PQl)((PQy)condition).W());
            } else if (condition is PQi) {
                PQi comparison = (PQi)condition;
                // Each comparison operator is swapped for its opposite, in pairs. Operators c and
                // h have no opposite here and stay wrapped in a NOT. Operator l rebuilds the node
                // with the operator from d(). Any other operator stays wrapped in a NOT.
                switch (comparison.b()) {
                    // Each rebuilt comparison passes only the two operands and the new operator to
                    // the three-argument constructor; d() and W() of the original are not passed,
                    // unlike the five-argument form in Peo.t.
                    case Pbk.B:
                        result = new PQi(comparison.X(), Pbk.d, comparison.k());
                        break;
                    case Pbk.C:
                        result = new PQi(comparison.X(), Pbk.F, comparison.k());
                        break;
                    case Pbk.D:
                        result = new PQi(comparison.X(), Pbk.a, comparison.k());
                        break;
                    case Pbk.a:
                        result = new PQi(comparison.X(), Pbk.D, comparison.k());
                        break;
                    case Pbk.F:
                        result = new PQi(comparison.X(), Pbk.C, comparison.k());
                        break;
                    case Pbk.d:
                        result = new PQi(comparison.X(), Pbk.B, comparison.k());
                        break;
                    case Pbk.g:
                        result = new PQi(comparison.X(), Pbk.b, comparison.k());
                        break;
                    case Pbk.i:
                        result = new PQi(comparison.X(), Pbk.k, comparison.k());
                        break;
                    case Pbk.k:
                        result = new PQi(comparison.X(), Pbk.i, comparison.k());
                        break;
                    case Pbk.b:
                        result = new PQi(comparison.X(), Pbk.g, comparison.k());
                        break;
                    case Pbk.c:
                    case Pbk.h:
                        result = new PQy(comparison);
                        break;
                    case Pbk.l:
                        result = new PQi(comparison.X(), comparison.d(), comparison.k());
                        break;
                    default:
                        result = new PQy(comparison);
                        break;
                }
            }
            PQl negated = result;
            return negated;
        }
    }
}
