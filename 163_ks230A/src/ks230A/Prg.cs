/*
 * Rewrites the condition trees and FROM items of SQL-like queries. Prg turns a not-equal test
 * against a CASE whose condition is an IN-OR-IS pair into a NOT IN AND IS NOT pair. Prz folds
 * OR-ed equality and IN tests on the same column into one IN list, searches nested ORs for a
 * partner term, and removes the absorbed term with a TermRemover pass. PgF visits select
 * statements and rewrites any FROM item holding a right join: it flattens the join chain and turns
 * each right join into a left join with the sides exchanged. Each class overrides one hook of its
 * base visitor (SZ or rM).
 */
using System;
using System.Collections.Generic;

namespace ks230A
{
    sealed class Prg : ky
    {
        protected override PQl SZ(PQl expression)
        {
            PQl result = Rewrite(expression);
            return result;
        }

        /// <summary>
        /// Descends only through binary nodes, so a matching comparison is found under any AND/OR
        /// chain. Any other node, or a comparison that doesn't fit the exact CASE shape, is
        /// returned as the same object. A binary node is always rebuilt as a new PQC, even when
        /// neither side changed.
        /// </summary>
        static PQl Rewrite(PQl expression)
        {
            if (expression is PQC)
            {
                PQC binary = (PQC)expression;
                Pot left = binary.v();
                Pot right = binary.q();

                if (left is PQl)
                    left = Rewrite((PQl)left);
                if (right is PQl)
                    right = Rewrite((PQl)right);

                return new PQC(left, binary.C(), right);
            }
            else if (expression is PQi)
            {
                PQi comparison = (PQi)expression;

                if (comparison.X() is PQw && comparison.k() is PwF)
                {
                    PQw function = (PQw)comparison.X();
                    // Both literals are compared through the text from AZ().a(""), so the match is
                    // on that text and not on the objects.
                    string compared = comparison.k().AZ().a("");

                    if (((Por)function).X().Equals("CASE"))
                    {
                        PoN<Pot> arguments = function.X();

                        // Only argument positions 1 and 2 are inspected: 1 must be a binary
                        // condition and 2 a literal.
                        if (arguments.v(1) is PQC && arguments.v(2) is PwF)
                        {
                            PQC condition = (PQC)arguments.v(1);
                            if (condition.v() is PQi && condition.q() is PQi)
                            {
                                PQi inTest = (PQi)condition.v();
                                PQi isTest = (PQi)condition.q();

                                // Order matters: the IN test must be the left operand of the OR
                                // and the IS test the right one. A reversed pair, an AND, or an IS
                                // whose k().AZ().i() is false is left alone.
                                if (condition.C() == PNy.Or && inTest.b() == Pbk.In && isTest.b() == Pbk.Is && isTest.k().AZ().i())
                                {
                                    string result = arguments.v(2).AZ().a("");

                                    // Example: argument 1 is c IN (1,2) OR d IS k, argument 2 is
                                    // 'y', and the whole is compared <> 'y'; the result is c NOT
                                    // IN (1,2) AND d IS NOT k.
                                    if (comparison.b() == Pbk.NotEqual && result.Equals(compared))
                                    {
                                        PQi notIn = new PQi(inTest.X(), Pbk.NotIn, inTest.k());
                                        PQi isNot = new PQi(isTest.X(), Pbk.IsNot, isTest.k());
                                        return new PQC(notIn, PNy.And, isNot);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return expression;
        }
    }

    sealed class Prz : ky
    {
        /// <summary>
        /// Merging is tried only at the top of the base pass's result. An OR where no rule fits is
        /// returned as the base pass produced it.
        /// </summary>
        protected override PQl SZ(PQl expression)
        {
            PQl result = base.SZ(expression);

            if (result is PQC)
            {
                PQC binary = (PQC)result;
                Pot left = binary.v();
                Pot right = binary.q();

                if (binary.C() == PNy.Or)
                {
                    // Both operand orders are tried, so an equality on either side can fold; the
                    // first non-null merge wins.
                    PQl merged = Merge(binary, left, right);
                    if (merged != null)
                        return merged;
                    merged = Merge(binary, right, left);
                    if (merged != null)
                        return merged;
                }
            }

            return result;
        }

        /// <summary>
        /// The rules are checked in order and null means none applied. The three flat rules need
        /// both terms on the same column. The nested rule only needs the first term to be simple
        /// and leaves the column search to FindMatch.
        /// </summary>
        PQl Merge(PQC orExpression, Pot first, Pot second)
        {
            // (yj=1234) OR (yj=4321)
            if (IsSimple(first, Pbk.Equal) && IsSimple(second, Pbk.Equal) && SameColumn((PQi)first, (PQi)second))
                return EqualsToIn((PQi)first, (PQi)second);

            // (yj=1234) OR (yj IN (4321, 5678))
            if (IsSimple(first, Pbk.Equal) && IsSimple(second, Pbk.In) && SameColumn((PQi)first, (PQi)second))
                return AddToIn((PQi)first, (PQi)second);

            // (yj IN (1234, 4321)) OR (yj IN (5678, 9012))
            if (IsSimple(first, Pbk.In) && IsSimple(second, Pbk.In) && SameColumn((PQi)first, (PQi)second))
                return ConcatIn((PQi)first, (PQi)second);

            // (yj=1234) OR ((yj=5678) OR (...))
            if ((IsSimple(first, Pbk.Equal) || IsSimple(first, Pbk.In)) && (second is PQC && ((PQC)second).C() == PNy.Or))
                return MergeNested(orExpression, (PQC)second, (PQi)first);

            return null;
        }

        /// <summary>
        /// Example: a=1 OR (b=2 OR a=3). FindMatch returns a=3, EqualsToIn gives a IN (1,3), and
        /// RemoveTerm leaves b=2, so the result is b=2 OR a IN (1,3).
        /// </summary>
        PQl MergeNested(PQC orExpression, PQC nested, PQi first)
        {
            PQi match = FindMatch(first, nested);

            if (match != null)
            {
                PQl merged = null;

                // Picks the combiner from the pair of operators. AddToIn always receives the
                // equality first and the IN list second, whichever side each came from.
                if (match.b() == Pbk.Equal)
                {
                    if (first.b() == Pbk.Equal)
                    {
                        merged = EqualsToIn(first, match);
                    }
                    else if (first.b() == Pbk.In)
                    {
                        merged = AddToIn(match, first);
                    }
                }
                else if (match.b() == Pbk.In)
                {
                    if (first.b() == Pbk.Equal)
                    {
                        merged = AddToIn(first, match);
                    }
                    else if (first.b() == Pbk.In)
                    {
                        merged = ConcatIn(first, match);
                    }
                }

                if (merged != null)
                {
                    Pot rest = RemoveTerm(nested, match);
                    // orExpression.C() is always Or here, since Merge is reached only for OR
                    // nodes.
                    return new PQC(rest, orExpression.C(), merged);
                }
            }

            return null;
        }

        /// <summary>
        /// Wraps the condition in a throwaway query so the TermRemover visitor can be run over it
        /// with xL, then reads the altered condition back. Any exception is rethrown wrapped in yN.
        /// </summary>
        Pot RemoveTerm(PQC expression, PQi term)
        {
            PNz query = PNz.s("SELECT * FROM T");
            query.l().Iu(expression);

            try
            {
                new Prz.TermRemover(term).xL(query);
            }
            catch (Exception e)
            {
                throw new yN(e);
            }

            Pot rest = query.l().AY();
            return rest;
        }

        /// <summary>
        /// Searches depth-first, left branch before right, and returns the first hit. It only
        /// descends through OR nodes, so a term under an AND is never chosen.
        /// </summary>
        PQi FindMatch(PQi first, PQC nested)
        {
            if ((IsSimple(nested.v(), Pbk.Equal) || IsSimple(nested.v(), Pbk.In)) && SameColumn(first, (PQi)nested.v()))
                return (PQi)nested.v();

            if ((IsSimple(nested.q(), Pbk.Equal) || IsSimple(nested.q(), Pbk.In)) && SameColumn(first, (PQi)nested.q()))
                return (PQi)nested.q();

            PQi found = null;

            if (nested.v() is PQC && ((PQC)nested.v()).C() == PNy.Or)
                found = FindMatch(first, (PQC)nested.v());
            if (found == null && nested.q() is PQC && ((PQC)nested.q()).C() == PNy.Or)
                found = FindMatch(first, (PQC)nested.q());

            return found;
        }

        static bool SameColumn(PQi c1, PQi c2)
        {
            // The casts rely on both terms having passed IsSimple, which checks that X() is a PQt.
            return SH.EH(((PQt)c1.X()).X(), ((PQt)c2.X()).X());
        }

        static bool IsSimple(Pot m, Pbk op)
        {
            // A term is simple when it is a PQi with the given operator, a PQt on its left and a
            // PwF or a PQd on its right.
            return m is PQi && ((PQi)m).b() == op && ((PQi)m).X() is PQt && (((PQi)m).k() is PwF || ((PQi)m).k() is PQd);
        }

        /// <summary>
        /// Builds a two-value list in the order c1, c2, on c1's column.
        /// </summary>
        static PQl EqualsToIn(PQi c1, PQi c2)
        {
            PwF k1 = (PwF)c1.k();
            PwF k2 = (PwF)c2.k();
            Pot[] values = new Pot[2];
            values[0] = k1; values[1] = k2;
            PQl nw = new PQi(c1.X(), Pbk.In, (Pot)new PQd(values));
            return nw;
        }

        /// <summary>
        /// Appends c1's value after c2's list: [4321, 5678] with 1234 gives [4321, 5678, 1234].
        /// </summary>
        static PQl AddToIn(PQi c1, PQi c2)
        {
            Pot[] a2 = ((PQd)c2.k()).X();
            Pot[] values = new Pot[a2.Length + 1];

            for (int i = 0; i < a2.Length; ++i)
                values[i] = a2[i];

            values[values.Length - 1] = c1.k();
            PQl nw = new PQi(c2.X(), Pbk.In, (Pot)new PQd(values));
            return nw;
        }

        /// <summary>
        /// Copies c1's values, then c2's. With two values each, the length is 4, and index 2 reads
        /// a2[0].
        /// </summary>
        static PQl ConcatIn(PQi c1, PQi c2)
        {
            Pot[] a1 = ((PQd)c1.k()).X();
            Pot[] a2 = ((PQd)c2.k()).X();
            Pot[] values = new Pot[a1.Length + a2.Length];
            int i = 0;

            for (; i < a1.Length + a2.Length; ++i)
            {
                if (i < a1.Length)
                {
                    values[i] = a1[i];
                }
                else
                {
                    values[i] = a2[i - a1.Length];
                }
            }

            PQl nw = new PQi(c1.X(), Pbk.In, (Pot)new PQd(values));
            return nw;
        }

        /// <summary>
        /// Replaces a binary node by its other operand when one operand is the very term to remove.
        /// </summary>
        internal sealed class TermRemover : ky
        {
            readonly PQi term;

            public TermRemover(PQi term)
            {
                this.term = term;
            }

            protected override PQl SZ(PQl expression)
            {
                if (expression is PQC)
                {
                    PQC f = (PQC)expression;
                    Pot n1 = f.v();
                    Pot n2 = f.q();

                    // The object casts force a reference comparison, so an equal-looking term
                    // elsewhere in the tree is kept.
                    if (n1 is PQi && (object)n1 == (object)term)
                        return (PQl)n2;
                    if (n2 is PQi && (object)n2 == (object)term)
                        return (PQl)n1;
                }

                // Nodes that don't directly hold the term are passed to the base traversal.
                return base.SZ(expression);
            }
        }
    }

    sealed class PgF : Pwb
    {
        public PgF(Pwb b, System.Collections.Generic.IList<Exception> c) : base(b, c)
        {
        }

        /// <summary>
        /// Only PdC statements are handled. A PdS recurses into both branches; a plain select is
        /// first visited with Pet, then its FROM items are checked for right joins.
        /// </summary>
        public override void rM(PoS t, gy o)
        {
            if (t is PdC)
            {
                if (t is PdS)
                {
                    this.rM(((PdS)t).U(), o);
                    this.rM(((PdS)t).a(), o);
                }
                else
                {
                    Pdu select = (Pdu)t;
                    Pet visitor = new Pet(this, a, o);
                    select.JB(visitor);
                    PoN<PdM> tables = select.R();
                    bool changed = false;

                    for (int i = 0; i < tables.y(); ++i)
                    {
                        PdM table = tables.v(i);

                        if (HasRightJoin(table))
                        {
                            changed = true;
                            PdM flattened = Flatten(table);
                            PdM swapped = SwapRightJoins(flattened);
                            // H replaces the item in place. k writes the list back only when at
                            // least one item was rewritten.
                            tables.H(i, swapped);
                        }
                    }

                    if (changed)
                        select.k(tables);
                }
            }
        }

        /// <summary>
        /// Returns the input when it is null or has no U() join. Otherwise it builds a chain
        /// starting from a copy of the leading item without its join. Each joined item is copied
        /// with a null join and combined through Peo.H with the join's W, X, l and i, following
        /// joined.U() until it is null.
        /// </summary>
        static PdM Flatten(PdM so)
        {
            if (so == null || so.U() == null)
                return so;

            PdM first;

            if (so.Ay())
            {
                first = so.E();
            }
            else if (so.Ak())
            {
                first = new PdM(so.b(), so.g());
            }
            else
            {
                first = new PdM(so.X(), so.k(), so.y(), so.g());
            }

            PNl join = so.U();

            do
            {
                PdM joined = join.a();
                PdM plain = new PdM(joined.X(), joined.k(), joined.y(), joined.g(), (PNl)null, joined.E(), joined.b(), joined.d(), joined.z(), joined.AX());

                // When the result so far reports Ab(), it is wrapped with the (string null, PdM)
                // constructor before the next item is combined.
                if (first.Ab())
                {
                    first = new PdM((string)null, first);
                }

                first = Peo.H(first, plain, join.W(), join.X(), join.l(), join.i());
                join = joined.U();
            }
            while (join != null);

            return first;
        }

        static bool HasRightJoin(PdM table)
        {
            bool found = false;

            // Ab() guards the read of U(); items that report neither Ab() nor Ay(), and null, give
            // false.
            if (!(table == null || !table.Ab() && !table.Ay()))
            {
                if (table.Ay())
                    found = HasRightJoin(table.E());

                if (!found && table.Ab())
                {
                    PNl join = table.U();

                    if (Pbw.Right == join.W())
                    {
                        found = true;
                    }
                    else
                    {
                        found = HasRightJoin(join.a());
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Example: A RIGHT JOIN B becomes B LEFT JOIN A, reusing the join's i, l and X arguments.
        /// Items that report neither Ab() nor Ay() are returned as they are.
        /// </summary>
        static PdM SwapRightJoins(PdM se)
        {
            if (se == null || (!se.Ab() && !se.Ay()))
                return se;

            if (se.Ay())
            {
                PdM inner = se.E();
                PdM swappedInner = SwapRightJoins(inner);

                // The reference check avoids rebuilding se when the inner item came back
                // unchanged.
                if ((object)inner != (object)swappedInner)
                {
                    se = new PdM(se.X(), se.k(), se.y(), se.g(), se.U(), swappedInner, se.b(), se.d(), se.z(), se.AX());
                }
            }

            if (se.U() != null)
            {
                PNl join = se.U();

                // Only se's own join is considered; any other join type is left as it is.
                if (Pbw.Right == join.W())
                {
                    PdM right = join.a();

                    if (right.Ay())
                    {
                        right = SwapRightJoins(right);
                    }

                    PdM newRoot = right;
                    PdM left;

                    // The old root becomes the left operand, rebuilt without its join, using the
                    // constructor that matches its kind.
                    if (se.Ay())
                    {
                        PdM inner = se.E();
                        left = new PdM((string)null, inner);
                    }
                    else if (se.Ak())
                    {
                        left = new PdM(se.b(), se.y(), se.g());
                    }
                    else if (se.Ag())
                    {
                        left = new PdM(se.d());
                    }
                    else
                    {
                        left = new PdM(se.X(), se.k(), se.y(), se.g(), (PNl)null, se.E(), se.b(), se.d(), se.z(), se.AX());
                    }

                    join = new PNl(Pbw.Left, left, join.i(), join.l(), join.X());
                    // The new root copies the right item's properties but carries the new left
                    // join in place of that item's own U().
                    se = new PdM(newRoot.X(), newRoot.k(), newRoot.y(), newRoot.g(), join, newRoot.E(), newRoot.b(), newRoot.d(), newRoot.z(), newRoot.AX());
                }
            }

            return se;
        }
    }
}
