/*
 * Applies lists of PeS rules to expressions and columns through ky's SZ overrides, and folds the
 * table list of a select into one nested PdM. Pey tries its rules in list order. The first PeH
 * whose q accepts produces the result through U, while other rules may transform a column through
 * IA and II and pass it on. Pek fills two static lists with the same five rule types, each list
 * getting its own instances. PeM carries the inherited ayp value into every q and U call.
 */
using System;
using System.Collections.Generic;
using Cst;
using ppD;

namespace ks230A
{
    internal sealed class Pey : ky
    {
        /// <summary>
        /// The list order is the order in which q and IA are tried, and the first accepting PeH
        /// ends the search, so reordering the list can change results.
        /// </summary>
        private readonly IList<PeS> rules;

        public Pey(IList<PeS> rules)
        {
            this.rules = rules;
        }

        /// <summary>
        /// Only PQw expressions are offered to the rules, cast to Por. Each PeH gets a fresh PeM
        /// before its q test. When no PeH accepts, or the expression is not a PQw, the call falls
        /// through to base.SZ.
        /// </summary>
        protected override Pot SZ(Pot expression)
        {
            if (expression is PQw)
            {
                foreach (PeS rule in rules)
                {
                    if (rule is PeH)
                    {
                        PeH handler = (PeH)rule;
                        PeM options = new PeM();
                        options.C = ayp;
                        // q and U receive the same PeM instance, so whatever q sees in options U
                        // sees too.
                        if (handler.q((Por)expression, options) == true)
                        {
                            return handler.U((Por)expression, options);
                        }
                    }
                }
            }

            return base.SZ(expression);
        }

        /// <summary>
        /// A non-PeH rule whose IA accepts replaces column with its II result, and the loop
        /// continues, so later rules test the rewritten column. An accepting PeH returns its U
        /// result at once, skipping the remaining rules and base.SZ.
        /// </summary>
        protected override Por SZ(Por column)
        {
            foreach (PeS rule in rules)
            {
                if (rule is PeH)
                {
                    PeH handler = (PeH)rule;
                    PeM options = new PeM();
                    options.C = ayp;
                    if (handler.q(column, options) == true)
                    {
                        return (Por)handler.U(column, options);
                    }
                }
                else if (rule.IA(column) == true)
                {
                    column = (Por)rule.II(column);
                }
            }

            return base.SZ(column);
        }
    }

    /// <summary>
    /// Every default returns null or false, so a subclass is chosen only if it overrides q, and
    /// yields a result only if it overrides U.
    /// </summary>
    internal abstract class PeH : PeS
    {
        public virtual Pot II(Por column)
        {
            return null;
        }

        public virtual bool IA(Por column)
        {
            return false;
        }

        public virtual Pot U(Por column, PeM options)
        {
            return null;
        }

        public virtual bool q(Por column, PeM options)
        {
            return false;
        }
    }

    internal sealed class Pek
    {
        public static PjN<PeS> H;
        public static PjN<PeS> X;

        /// <summary>
        /// Runs once when the type is first used. H and X get separate instances of each rule type,
        /// so no rule object is shared between the two lists.
        /// </summary>
        static Pek()
        {
            H = new PjN<PeS>();
            X = new PjN<PeS>();

            H.Add(new Pga());
            H.Add(new Pgo());
            H.Add(new PgQ());
            H.Add(new Pgb());
            H.Add(new PgN());

            X.Add(new Pga());
            X.Add(new Pgo());
            X.Add(new PgQ());
            X.Add(new Pgb());
            X.Add(new PgN());
        }

        private Pek()
        {
        }
    }

    internal sealed class PeM
    {
        public PbH C;

        public PeM()
        {
        }
    }

    internal sealed class Pej : Pwb
    {
        /// <summary>
        /// Selects the join kind passed to Peo.H and whether the right-hand side is wrapped before
        /// each join.
        /// </summary>
        private Pbw joinType;

        public Pej(Pwb parent, IList<Exception> errors, Pbw joinType)
            : base(parent, errors)
        {
            this.joinType = joinType;
        }

        /// <summary>
        /// Statements that are not PdC are left alone, and both sides of a PdS are handled
        /// recursively. A Pdu is first visited with Pet, and its tables are folded only when PgS.H
        /// accepts it.
        /// </summary>
        public override void rM(PoS statement, gy context)
        {
            if (!(statement is PdC))
            {
                return;
            }

            if (statement is PdS)
            {
                this.rM(((PdS)statement).U(), context);
                this.rM(((PdS)statement).a(), context);

                return;
            }

            Pdu select = (Pdu)statement;
            Pet visitor = new Pet(this, a, context);

            select.JB(visitor);

            if (PgS.H(select) == false)
            {
                return;
            }

            PoN<PdM> tables = select.R();
            PQl filter = statement.AY();

            PdM result = tables.v(tables.y() - 1);
            // The fold runs from the right. For tables [A, B, C], result starts as C, then becomes
            // H(B, C), then H(A, H(B, C)). With a single table the loop does not run and the table
            // is kept as it is.
            for (int index = tables.y() - 1; index >= 1; index--)
            {
                PdM left = tables.v(index - 1);

                bool isOuter = this.joinType == Pbw.baz || this.joinType == Pbw.baA || this.joinType == Pbw.baB;

                // Only for baz, baA or baB joins: a right side whose Ab() is true is wrapped in a
                // new PdM with a null first argument before it is joined to its left neighbour.
                if (result.Ab() == true && isOuter == true)
                {
                    result = new PdM(null, result);
                }

                result = Peo.H(left, result, this.joinType, false, false, null);
            }

            PoN<PdM> nested = new PoN<PdM>();
            nested.Add(result);

            // The filter read before k replaces the table list is set again afterwards, so the
            // select keeps the same filter with its new single-entry table list.
            select.k(nested);
            select.Ic(filter);
        }
    }
}
