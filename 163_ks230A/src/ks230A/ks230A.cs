/*
 * Rewrites trees built from Por, Pot and PQl nodes. PgX applies registered rules to PQt nodes: it
 * picks the matching rules by a kind code and by names looked up for the node's table, then runs
 * the matches in registration order. PgC wraps a Ptl pass and folds the exceptions it collects
 * into one uu error. Its static P and NormalizeCondition methods resolve PQt references against a
 * candidate list. Pgi is a rewriting base that returns the same reference when nothing changes.
 * Pgv uses its subclass Pgy to turn PNd/PNw nodes into "EXPR" calls, and Pgu wraps bare condition
 * operands in "PREDICT TRUE" comparisons.
 */
using System;
using System.Collections.Generic;

namespace ks230A
{
    internal sealed class PgX : ky
    {
        public PgX()
        {
            this.rules = new PjN<Pgl>();
        }

        /// <summary>
        /// Registers an ry rule, which renames a matching column to k. Rules run in the order they
        /// were added, so a later rule sees the output of earlier ones.
        /// </summary>
        public void E(string b, string c, string f, string h, string k)
        {
            PgX.ry item = new PgX.ry(b, c, f, h, k);
            this.rules.Add(item);
        }

        /// <summary>
        /// Registers an re rule, which matches only when GetKind returns 1.
        /// </summary>
        public void t(string b, string c, string f, string h)
        {
            PgX.re item = new PgX.re(b, c, f, h);
            this.rules.Add(item);
        }

        /// <summary>
        /// Each matching rule gets the node as rewritten by the previous rule. The rule list is
        /// chosen once from the original node, so a rename does not change which later rules apply.
        /// The final result goes on to base.SZ.
        /// </summary>
        protected override Por SZ(Por b)
        {
            int num = this.GetKind(b);
            Pgl[] array = this.MatchRules(num, b);
            for (int i = 0; i < array.Length; i++)
            {
                Pgl pgl = array[i];
                b = pgl.Ie(b);
            }
            return base.SZ(b);
        }

        /// <summary>
        /// A rule's K gets the catalog, schema and table names from the PdM that ayq.IS returns for
        /// the node's TL().y(), plus the node's own X() as the column. When there is no TL or no
        /// PdM, K gets null for all three table names.
        /// </summary>
        private Pgl[] MatchRules(int b, Por c)
        {
            PjN<Pgl> matches = new PjN<Pgl>();
            int count = this.rules.AT();
            PdM table = ayq.IS(c.TL() == null ? null : c.TL().y());
            for (int i = 0; i < count; i++)
            {
                Pgl pgl = this.rules.Jw(i);
                if ((table == null && pgl.K(b, null, null, null, c.X())) || (table != null && pgl.K(b, table.X(), table.k(), table.y(), c.X())))
                {
                    matches.Add(pgl);
                }
            }
            Pgl[] result = matches.C(typeof(Pgl));
            return result;
        }

        /// <summary>
        /// Returns 0 by default. A node found in ayq.AN() wins over any ayp value and gives 1.
        /// Otherwise the ayp checks give, in order, 3, 6, 5 and 4.
        /// </summary>
        private int GetKind(Por b)
        {
            int result = 0;
            if (ayq.AN().IndexOf(b) > -1)
            {
                result = 1;
            }
            else if (ayp == PbH.PROCEDURE_CALLED)
            {
                result = 3;
            }
            else if (ayp == PbH.TABLE_CALLED)
            {
                result = 6;
            }
            else if (ayp == PbH.PROCEDURE_CALLING)
            {
                result = 5;
            }
            else if (ayp == PbH.PROCEDURE_PARAMETERED)
            {
                result = 4;
            }
            return result;
        }

        private PjN<Pgl> rules;

        internal sealed class re : Pgl
        {
            public re(string catalogName, string schemaName, string tableName, string columnName)
            {
                this.catalogFilter = catalogName;
                this.schemaFilter = schemaName;
                this.tableFilter = tableName;
                this.columnFilter = columnName;
            }

            /// <summary>
            /// Only a PQt that is not a PwX and whose Tr() is false gets rebuilt. It is rebuilt
            /// with b.X() passed in both the second and third positions. Every other node is
            /// returned unchanged.
            /// </summary>
            protected internal override Por Ie(Por b)
            {
                Por result;
                if (!(b is PQt) || b is PwX || b.Tr())
                {
                    result = b;
                }
                else
                {
                    result = new PQt(b.TL(), b.X(), b.X(), b.Tc());
                }
                return result;
            }

            /// <summary>
            /// Matches only for kind 1. Each null filter accepts any value, and each set filter
            /// must pass SH.EH against the matching name. For example, with only tableFilter set,
            /// every column of that table matches.
            /// </summary>
            protected internal override bool K(int kind, string catalogName, string schemaName, string tableName, string columnName)
            {
                bool flag = false;
                if (kind == 1)
                {
                    if ((this.catalogFilter == null || SH.EH(catalogName, this.catalogFilter)) && (this.schemaFilter == null || SH.EH(schemaName, this.schemaFilter)) && (this.tableFilter == null || SH.EH(tableName, this.tableFilter)))
                    {
                        flag = this.columnFilter == null || SH.EH(columnName, this.columnFilter);
                    }
                }
                return flag;
            }

            private string catalogFilter;

            private string schemaFilter;

            private string tableFilter;

            private string columnFilter;
        }

        internal sealed class ry : Pgl
        {
            public ry(string catalogName, string schemaName, string tableName, string columnName, string newColumnName)
            {
                this.catalogFilter = catalogName;
                this.schemaFilter = schemaName;
                this.tableFilter = tableName;
                this.columnFilter = columnName;
                this.newColumnName = newColumnName;
            }

            /// <summary>
            /// Ignores kind, so an ry rule can match for any kind code. Catalog, schema and table
            /// filters are skipped when null, but the column comparison through SH.EH runs even
            /// when columnFilter is null.
            /// </summary>
            protected internal override bool K(int kind, string catalogName, string schemaName, string tableName, string columnName)
            {
                bool flag = true;
                if ((this.catalogFilter != null && !SH.EH(catalogName, this.catalogFilter)) || (this.schemaFilter != null && !SH.EH(schemaName, this.schemaFilter)) || (this.tableFilter != null && !SH.EH(tableName, this.tableFilter)) || !SH.EH(columnName, this.columnFilter))
                {
                    flag = false;
                }
                return flag;
            }

            /// <summary>
            /// Replaces a PQt's name with newColumnName. When Tr() is true, k() is carried over as
            /// the third argument. Non-PQt nodes and PwX nodes pass through unchanged.
            /// </summary>
            protected internal override Por Ie(Por b)
            {
                Por result;
                if (!(b is PQt) || b is PwX)
                {
                    result = b;
                }
                else
                {
                    if (b.Tr())
                    {
                        b = new PQt(b.TL(), this.newColumnName, b.k(), b.Tc());
                    }
                    else
                    {
                        b = new PQt(b.TL(), this.newColumnName, b.Tc());
                    }
                    result = b;
                }
                return result;
            }

            private string catalogFilter;

            private string schemaFilter;

            private string tableFilter;

            private string columnFilter;

            private string newColumnName;
        }
    }

    /// <summary>
    /// Rule contract used by PgX: K decides from the kind code and the names whether the rule
    /// applies, and Ie returns the rewritten node or the same one.
    /// </summary>
    internal abstract class Pgl
    {
        protected internal abstract Por Ie(Por b);

        protected internal abstract bool K(int kind, string catalogName, string schemaName, string tableName, string columnName);

        protected Pgl()
        {
        }
    }

    internal sealed class PgC
    {
        /// <summary>
        /// Runs Ptl over b. A Pgw evaluator takes part only when c is non-null, and its R() is
        /// called after the pass. Exceptions are gathered into pjN instead of being thrown. The
        /// same b reference is returned, so any changes come from the pass acting on b itself. The
        /// error from this call is then read through v().
        /// </summary>
        public PoS H(Pbt a, PoS b, bX c)
        {
            PjN<Exception> pjN = new PjN<Exception>();
            Pgw evaluator = null;
            if (c != null)
            {
                evaluator = new Pgw(c);
            }
            Ptl ptl = new Ptl(a, evaluator, pjN);
            ptl.E(b);
            if (evaluator != null)
            {
                evaluator.R();
            }
            PoS result = b;
            // The error field is cleared first and assigned only when at least one exception was
            // collected.
            this.error = null;
            if (pjN.AT() > 0)
            {
                this.error = PgC.CreateError(pjN);
            }
            return result;
        }

        /// <summary>
        /// Returns the error from the latest H call. It is null before the first call and after a
        /// call that collected no exceptions.
        /// </summary>
        public Exception v()
        {
            Exception result = this.error;
            return result;
        }

        /// <summary>
        /// Works in two passes. The first collects every PQw in a. The second rebuilds each PQw
        /// whose Tr() is false and whose Por name is shared by no other collected PQw (the count
        /// includes itself, hence 1). The casts to Por pick Por's X()/k() rather than PQw's members
        /// of the same name. For example, with SUM, SUM and COUNT entries, only COUNT is rebuilt.
        /// Its second argument is k() when y() is "UDF", and its own name otherwise.
        /// </summary>
        public static void X(PoN<Por> a)
        {
            PjN<PQw> pjN = new PjN<PQw>();
            for (int i = 0; i < a.y(); i++)
            {
                Por pot = a.v(i);
                if (pot is PQw)
                {
                    pjN.Add((PQw)pot);
                }
            }
            for (int j = 0; j < a.y(); j++)
            {
                Por pot = a.v(j);
                if (pot is PQw)
                {
                    PQw pqw = (PQw)pot;
                    if (!pqw.Tr())
                    {
                        int num = 0;
                        for (int k = 0; k < pjN.AT(); k++)
                        {
                            PQw pqw2 = pjN.Jw(k);
                            if (SH.EH(((Por)pqw2).X(), ((Por)pqw).X()))
                            {
                                num++;
                            }
                        }
                        if (1 == num)
                        {
                            bool flag = pqw.y() != null && SH.EH("UDF", pqw.y());
                            string name = flag ? ((Por)pqw).k() : ((Por)pqw).X();
                            PQw pot2 = new PQw(((Por)pqw).X(), name, pqw.X(), pqw.k());
                            a.H(j, pot2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a against b by recursion. A PQw is rebuilt only if an argument changed, with
        /// Por arguments passing through P and PQl arguments through NormalizeCondition. A PNd is
        /// always rebuilt, with its operands resolved. A PwX, and any other type not handled, is
        /// returned as is.
        /// </summary>
        public static Por P(Por a, PoN<Por> b)
        {
            Por result = a;
            if (a is PQw)
            {
                PQw pqw = (PQw)a;
                PoN<Pot> pon = new PoN<Pot>();
                bool flag = false;
                using (Pow<Pot> pow = pqw.X().F())
                {
                    while (pow.MoveNext())
                    {
                        Pot pot = pow.Current;
                        if (pot is Por)
                        {
                            Por por = PgC.P((Por)pot, b);
                            pon.Add(por);
                            if (por != pot)
                            {
                                flag = true;
                            }
                        }
                        else if (pot is PQl)
                        {
                            PQl pql = PgC.NormalizeCondition((PQl)pot, b);
                            pon.Add(pql);
                            if (pql != pot)
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            pon.Add(pot);
                        }
                    }
                }
                if (flag)
                {
                    result = new PQw(((Por)pqw).X(), ((Por)pqw).k(), pon, pqw.k());
                }
            }
            else if (a is PNd)
            {
                PNd pnd = (PNd)a;
                PNw pnw = (PNw)pnd.Tx();
                Pot pot2 = pnw.y();
                Pot pot3 = pnw.g();
                if (pot2 is Por)
                {
                    pot2 = PgC.P((Por)pot2, b);
                }
                if (pot3 is Por)
                {
                    pot3 = PgC.P((Por)pot3, b);
                }
                result = new PNd(pnd.k(), new PNw(pnw.X(), pot2, pot3));
            }
            else if (!(a is PwX))
            {
                if (a is PQt)
                {
                    // A PQt whose Tr() is true is rebuilt from TL() and X() alone. Otherwise the
                    // first entry in b that PgM.rJ accepts decides the result, and with no such
                    // entry a comes back unchanged.
                    PQt pqt = (PQt)a;
                    if (pqt.Tr())
                    {
                        result = new PQt(pqt.TL(), pqt.X());
                    }
                    else
                    {
                        PgM pgM = new PgM();
                        Por por2 = null;
                        using (Pow<Por> pow2 = b.F())
                        {
                            while (pow2.MoveNext())
                            {
                                Por por3 = pow2.Current;
                                if (pgM.rJ(pqt, por3))
                                {
                                    por2 = por3;
                                    break;
                                }
                            }
                        }
                        // A PQt match keeps the reference's own TL when it has one and falls back
                        // to the match's TL. Either way it takes the match's name.
                        if (por2 is PQt)
                        {
                            if (pqt.TL() != null)
                            {
                                result = new PQt(pqt.TL(), por2.X());
                            }
                            else
                            {
                                result = new PQt(por2.TL(), por2.X());
                            }
                        }
                        else if (por2 is PQw && por2.Tr())
                        {
                            result = new PQw(por2.X(), por2.k(), ((PQw)por2).X(), false, ((PQw)por2).k());
                        }
                        else if (por2 != null)
                        {
                            result = por2;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors P for conditions. A PQC is always rebuilt, and its PQl sides are normalized
        /// first. A PQv is returned unchanged. A PQy is rebuilt when its inner part is a PQl. A PQi
        /// has both operands resolved through P and is rebuilt with four arguments. Anything else,
        /// including a PQu, is kept.
        /// </summary>
        private static PQl NormalizeCondition(PQl a, PoN<Por> b)
        {
            PQl result = a;
            if (a is PQC)
            {
                PQC pqc = (PQC)a;
                Pot pot = pqc.v();
                Pot pot2 = pqc.q();
                if (pot is PQl)
                {
                    pot = PgC.NormalizeCondition((PQl)pot, b);
                }
                if (pot2 is PQl)
                {
                    pot2 = PgC.NormalizeCondition((PQl)pot2, b);
                }
                result = new PQC(pot, pqc.C(), pot2);
            }
            else if (!(a is PQv))
            {
                if (a is PQy)
                {
                    PQy pqy = (PQy)a;
                    Pot pot3 = pqy.W();
                    if (pot3 is PQl)
                    {
                        PQl pql = PgC.NormalizeCondition((PQl)pot3, b);
                        result = new PQy(pql);
                    }
                }
                else if (!(a is PQu) && a is PQi)
                {
                    PQi pqi = (PQi)a;
                    Pot pot = pqi.X();
                    Pot pot2 = pqi.k();
                    if (pot is Por)
                    {
                        pot = PgC.P((Por)pot, b);
                    }
                    if (pot2 is Por)
                    {
                        pot2 = PgC.P((Por)pot2, b);
                    }
                    result = new PQi(pot, pqi.b(), pqi.d(), pot2);
                }
            }
            return result;
        }

        /// <summary>
        /// Joins each exception's SH.Un text, putting SH.ate between entries. The length check
        /// skips the separator before the first entry. The error is marked fatal if any exception,
        /// or its InnerException, passes s.
        /// </summary>
        private static uu CreateError(IList<Exception> a)
        {
            lly lly = new lly();
            bool flag = false;
            foreach (Exception ex in a)
            {
                if (0 < lly.v())
                {
                    lly.ff(SH.ate);
                }
                lly.ff(SH.Un(ex));
                if (PgC.s(ex))
                {
                    flag = true;
                }
                else if (PgC.s(ex.InnerException))
                {
                    flag = true;
                }
            }
            uu result;
            if (flag)
            {
                result = PgP.b("Fatal error on normalization", lly.ToString(), new object[0]);
            }
            else
            {
                result = PgP.b("Common error on normalization", lly.ToString(), new object[0]);
            }
            return result;
        }

        /// <summary>
        /// Returns true for every uu except one whose y() equals "Normalization No Support
        /// Exception". Because the `is` checks fail on null and on non-uu values, both give false,
        /// so a missing InnerException is handled.
        /// </summary>
        public static bool s(Exception a)
        {
            bool result;
            if (a is uu && SH.EH("Column Ambiguous Exception", ((uu)a).y()))
            {
                result = true;
            }
            else if (a is uu && SH.EH("Table Ambiguous Exception", ((uu)a).y()))
            {
                result = true;
            }
            else if (a is uu && !SH.EH("Normalization No Support Exception", ((uu)a).y()))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public PgC()
        {
        }

        private uu error;

        public static bool B = false;
    }

    internal sealed class Pgv : ky
    {
        /// <summary>
        /// Reports whether a PNd or PNw appears anywhere in b. Inside a PQw, the search goes
        /// through non-null arguments and stops at the first hit. Conditions go to
        /// ConditionContainsExpression, and null or any other type gives false.
        /// </summary>
        private static bool ContainsExpression(Pot b)
        {
            bool result = false;
            if (b is PNd)
            {
                result = true;
            }
            else if (b is PNw)
            {
                result = true;
            }
            else if (b is PQw)
            {
                PQw pqw = (PQw)b;
                using (Pow<Pot> pow = pqw.X().F())
                {
                    while (pow.MoveNext())
                    {
                        Pot pot = pow.Current;
                        if (pot != null)
                        {
                            result = Pgv.ContainsExpression(pot);
                            if (result)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else if (b is PQl)
            {
                result = Pgv.ConditionContainsExpression((PQl)b);
            }
            return result;
        }

        /// <summary>
        /// Checks both PQi operands in full. For PQC, a side is examined only when it is a PQl or a
        /// PQw, so a PNd placed directly on a PQC side is not found.
        /// </summary>
        private static bool ConditionContainsExpression(PQl b)
        {
            bool result = false;
            if (b is PQi)
            {
                PQi pqi = (PQi)b;
                Pot b2 = pqi.X();
                Pot b3 = pqi.k();
                if (Pgv.ContainsExpression(b2) || Pgv.ContainsExpression(b3))
                {
                    result = true;
                }
            }
            else if (b is PQC)
            {
                PQC pqc = (PQC)b;
                if (pqc.v() is PQl)
                {
                    result = Pgv.ConditionContainsExpression((PQl)pqc.v());
                }
                if (!result && pqc.v() is PQw)
                {
                    result = Pgv.ContainsExpression(pqc.v());
                }
                if (!result && pqc.q() is PQl)
                {
                    result = Pgv.ConditionContainsExpression((PQl)pqc.q());
                }
                if (!result && pqc.q() is PQw)
                {
                    result = Pgv.ContainsExpression(pqc.q());
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds b only when something below changed. The pdC part is checked by a fresh Pgv
        /// through xL, and its return value alone sets the flag, since the same pdC reference is
        /// passed to the new PdM. The E() part and the U() part's a()/i() are rewritten recursively
        /// and compared by reference.
        /// </summary>
        protected override PdM SZ(PdM b)
        {
            PdC pdC = b.b();
            PdM pdM = b.E();
            PNl pnl = b.U();
            bool flag = false;
            if (pdC != null)
            {
                ky ky = new Pgv();
                flag = ky.xL(new PNz((PoS)pdC));
            }
            if (pdM != null)
            {
                PdM pdM2 = this.SZ(pdM);
                if (pdM2 != pdM)
                {
                    pdM = pdM2;
                    flag = true;
                }
            }
            if (pnl != null)
            {
                PdM pdM3 = this.SZ(pnl.a());
                PQl pql = this.SZ(pnl.i());
                if (pdM3 != pnl.a() || pql != pnl.i())
                {
                    pnl = new PNl(pnl.W(), pdM3, pql, pnl.l(), pnl.X());
                    flag = true;
                }
            }
            if (flag)
            {
                b = new PdM(b.X(), b.k(), b.y(), b.g(), pnl, pdM, pdC, b.d(), b.z(), b.AX());
            }
            return b;
        }

        /// <summary>
        /// Handles three cases in order. If the node contains an expression, the whole node goes
        /// through Pgy. Otherwise, if only Tc() contains one, the converted Tc is wrapped in a new
        /// PQt named b.X(). Otherwise the NEGATE handling below is tried.
        /// </summary>
        protected override Por SZ(Por b)
        {
            Por result;
            if (Pgv.ContainsExpression(b))
            {
                Pgy pgy = new Pgy();
                pgy.C(b);
                result = (Por)pgy.j();
            }
            else if (b.Tc() != null && Pgv.ContainsExpression(b.Tc()))
            {
                Pgy pgy = new Pgy();
                pgy.C(b.Tc());
                result = new PQt(b.X(), pgy.j());
            }
            else
            {
                // When PgS.s accepts b and its only argument is a NEGATE call, the negation is
                // moved outward. MIN(NEGATE(x)) becomes NEGATE(MAX(x)), MAX becomes MIN, and any
                // other function F becomes NEGATE(F(x)). That result is returned directly without
                // passing through base.SZ.
                if (PgS.s(b))
                {
                    PQw pqw = (PQw)b;
                    if (1 == pqw.X().y() && pqw.X().v(0) is PQw)
                    {
                        PQw pqw2 = (PQw)pqw.X().v(0);
                        if (SH.EH("NEGATE", ((Por)pqw2).X()))
                        {
                            Pot b2 = pqw2.X().v(0);
                            if (SH.EH("MIN", ((Por)pqw).X()))
                            {
                                // The new PQw is built over pqw.X(), and its slot 0 is then
                                // overwritten with x. The same happens to NEGATE's list at slot 0
                                // below, so these H calls write into whatever lists those X()
                                // calls return.
                                pqw = new PQw("MAX", ((Por)pqw).k(), pqw.X());
                                pqw.X().H(0, b2);
                            }
                            else if (SH.EH("MAX", ((Por)pqw).X()))
                            {
                                pqw = new PQw("MIN", ((Por)pqw).k(), pqw.X());
                                pqw.X().H(0, b2);
                            }
                            else
                            {
                                pqw.X().H(0, b2);
                            }
                            pqw2.X().H(0, pqw);
                            pqw2 = new PQw("NEGATE", ((Por)pqw).k(), pqw2.X());
                            return pqw2;
                        }
                        return base.SZ(b);
                    }
                }
                result = base.SZ(b);
            }
            return result;
        }

        /// <summary>
        /// A bare PNw is turned into an "EXPR" call by Pgy; every other node goes through the base
        /// rewrite.
        /// </summary>
        protected override Pot SZ(Pot b)
        {
            Pot result;
            if (b is PNw)
            {
                Pgy pgy = new Pgy();
                pgy.C(b);
                result = pgy.j();
            }
            else
            {
                result = base.SZ(b);
            }
            return result;
        }
    }

    /// <summary>
    /// Base rewriter. C stores the input in b, runs IQ and keeps the output for j(). Each IQ
    /// overload returns its input reference when nothing below it changed, so callers can spot a
    /// change with != alone. Subclasses override single overloads to change how one node type is
    /// rewritten.
    /// </summary>
    internal abstract class Pgi
    {
        /// <summary>
        /// Mode a starts at h. The first IQ(Pot) call moves it to e for a Por root or g for a PQl
        /// root.
        /// </summary>
        protected internal Pgi()
        {
            this.a = Pgi.rP.h;
        }

        protected internal bool C(Pot c)
        {
            this.b = c;
            this.converted = this.IQ(this.b);
            // Reports a change by reference.
            return this.converted != this.b;
        }

        protected internal Pot j()
        {
            Pot result = this.converted;
            return result;
        }

        /// <summary>
        /// Dispatches on Por versus PQl. The mode is set only while it is still h, so it records
        /// the kind of the outermost node. Other Pot values come back unchanged.
        /// </summary>
        protected internal virtual Pot IQ(Pot c)
        {
            Pot result = c;
            if (c is Por)
            {
                if (this.a == Pgi.rP.h)
                {
                    this.a = Pgi.rP.e;
                }
                result = this.IQ((Por)c);
            }
            else if (c is PQl)
            {
                if (this.a == Pgi.rP.h)
                {
                    this.a = Pgi.rP.g;
                }
                result = this.IQ((PQl)c);
            }
            return result;
        }

        /// <summary>
        /// Sends each known Por subtype to its own overload, so subclasses can override one case.
        /// Unknown subtypes come back unchanged.
        /// </summary>
        protected internal virtual Por IQ(Por c)
        {
            object obj = c;
            if (c is PQt)
            {
                obj = this.IQ((PQt)c);
            }
            else if (c is PQw)
            {
                obj = this.IQ((PQw)c);
            }
            else if (c is PNd)
            {
                obj = this.IQ((PNd)c);
            }
            else if (c is PQS)
            {
                obj = this.IQ((PQS)c);
            }
            else if (c is PdH)
            {
                obj = this.IQ((PdH)c);
            }
            return (Por)obj;
        }

        /// <summary>
        /// Identity hook: PQt nodes are left as they are unless a subclass overrides this.
        /// </summary>
        protected internal virtual Por IQ(PQt c)
        {
            Por result = c;
            return result;
        }

        /// <summary>
        /// Sets mode U while the arguments are visited and restores the previous mode afterwards.
        /// This keeps nested calls working, since each call puts back what it found.
        /// </summary>
        protected internal virtual Por IQ(PQw c)
        {
            PoN<Pot> pon = new PoN<Pot>();
            Pgi.rP value = this.a;
            this.a = Pgi.rP.U;
            bool changed = false;
            using (Pow<Pot> pow = c.X().F())
            {
                while (pow.MoveNext())
                {
                    Pot c2 = pow.Current;
                    Pot item = this.IQ(c2);
                    if (item != c2)
                    {
                        changed = true;
                    }
                    pon.Add(item);
                }
            }
            this.a = value;
            // A new function is built only when an argument changed, and the last constructor
            // argument carries over the original function's own extra part.
            if (!changed)
            {
                return c;
            }
            Por result = new PQw(((Por)c).X(), ((Por)c).k(), pon, c.Tr(), c.k());
            return result;
        }

        /// <summary>
        /// Rewrites both operands of the PNw inside the PNd. A new PNw and PNd are created only if
        /// either operand changed by reference.
        /// </summary>
        protected internal virtual Por IQ(PNd c)
        {
            PNw pn = (PNw)c.Tx();
            PNw pnw = pn;
            Pot pot = pn.y();
            Pot pot2 = pn.g();
            Pot pot3 = this.IQ(pot);
            Pot pot4 = this.IQ(pot2);
            if (pot3 != pot || pot4 != pot2)
            {
                pnw = new PNw(pn.X(), pot3, pot4);
            }
            Por result;
            if (pnw != pn)
            {
                result = new PNd(c.k(), pnw);
            }
            else
            {
                result = c;
            }
            return result;
        }

        /// <summary>
        /// Identity hooks for PdH and PQS nodes, kept as separate overloads so a subclass can
        /// replace one without touching the dispatch.
        /// </summary>
        protected internal virtual Por IQ(PdH c)
        {
            Por result = c;
            return result;
        }

        protected internal virtual Por IQ(PQS c)
        {
            Por result = c;
            return result;
        }

        /// <summary>
        /// Rebuilds a PQC or PQi only when a side changed, and the PQi keeps its W() part. A PQy is
        /// rebuilt when its inner part changed. Any other condition is returned unchanged.
        /// </summary>
        protected internal virtual PQl IQ(PQl c)
        {
            object obj = c;
            if (c is PQC)
            {
                PQC pqc = (PQC)c;
                Pot pot = pqc.v();
                Pot pot2 = this.IQ(pot);
                Pot pot3 = pqc.q();
                Pot pot4 = this.IQ(pot3);
                if (pot2 != pot || pot4 != pot3)
                {
                    c = new PQC(pot2, pqc.C(), pot4);
                    obj = c;
                }
            }
            else if (c is PQi)
            {
                PQi pqi = (PQi)c;
                Pot pot = pqi.X();
                Pot pot2 = this.IQ(pot);
                Pot pot3 = pqi.k();
                Pot pot4 = this.IQ(pot3);
                if (pot2 != pot || pot4 != pot3)
                {
                    c = new PQi(pot2, pqi.b(), pqi.d(), pot4, pqi.W());
                    obj = c;
                }
            }
            else if (c is PQy)
            {
                PQy pqy = (PQy)c;
                Pot pot = this.IQ(pqy.W());
                if (pot != pqy.W())
                {
                    obj = new PQy(pot);
                }
            }
            return (PQl)obj;
        }

        /// <summary>
        /// Current visiting mode: h before any visit, e or g for the root kind, and U while inside
        /// function arguments.
        /// </summary>
        protected internal Pgi.rP a;

        /// <summary>
        /// The input last given to C. j() returns the matching result held in converted.
        /// </summary>
        protected internal Pot b;

        private Pot converted;

        protected internal enum rP
        {
            h,
            e,
            U,
            g
        }
    }

    internal sealed class Pgu : Pgi
    {
        /// <summary>
        /// Makes every PQC side a condition. A side that is already a PQl is rewritten recursively.
        /// A bare value becomes a PQi comparing it with EQUAL to a PwF of Pdz.o(), under the text
        /// "PREDICT TRUE". Wrapping always makes a new object, so any PQC with a bare side is
        /// rebuilt.
        /// </summary>
        protected internal override PQl IQ(PQl c)
        {
            object obj = c;
            if (c is PQC)
            {
                PQC pqc = (PQC)c;
                Pot pot = pqc.v();
                if (pot is PQl)
                {
                    pot = this.IQ((PQl)pot);
                }
                else
                {
                    pot = new PQi(pot, Pbk.EQUAL, "PREDICT TRUE", new PwF(Pdz.o()));
                }
                Pot pot2 = pqc.q();
                if (pot2 is PQl)
                {
                    pot2 = this.IQ((PQl)pot2);
                }
                else
                {
                    pot2 = new PQi(pot2, Pbk.EQUAL, "PREDICT TRUE", new PwF(Pdz.o()));
                }
                if (pot != pqc.v() || pot2 != pqc.q())
                {
                    c = new PQC(pot, pqc.C(), pot2);
                    obj = c;
                }
            }
            else if (c is PQy)
            {
                PQy pqy = (PQy)c;
                Pot pot = pqy.W();
                // A negation over a condition has that condition rewritten. A bare value is
                // wrapped, and here an explicit BOOLEAN "TRUE" is used.
                if (!(pot is PQl))
                {
                    Pdz trueValue = new Pdz(PwP.BOOLEAN, "TRUE");
                    obj = new PQy(new PQi(pot, Pbk.EQUAL, "PREDICT TRUE", new PwF(trueValue)));
                }
                else
                {
                    PQl inner = this.IQ((PQl)pot);
                    if (inner != pot)
                    {
                        obj = new PQy(inner);
                    }
                }
            }
            else
            {
                obj = base.IQ(c);
            }
            return (PQl)obj;
        }
    }

    /// <summary>
    /// Converts PNw/PNd nodes into "EXPR" function calls, used by Pgv whenever ContainsExpression
    /// finds one.
    /// </summary>
    internal sealed class Pgy : Pgi
    {
        /// <summary>
        /// A PNw with k() value s and operands y, g becomes EXPR(s, y', g'). Here s is passed as a
        /// STRING PwF, and the operands are converted recursively, so nested PNw become nested EXPR
        /// calls.
        /// </summary>
        protected internal override Pot IQ(Pot c)
        {
            Pot result;
            if (c is PNw)
            {
                PNw pnw = (PNw)c;
                Pot b = pnw.y();
                Pot b2 = pnw.g();
                PoN<Pot> pon = new PoN<Pot>();
                pon.Add(new PwF(PwP.STRING, pnw.k()));
                pon.Add(this.IQ(b));
                pon.Add(this.IQ(b2));
                result = new PQw("EXPR", pon);
            }
            else
            {
                result = base.IQ(c);
            }
            return result;
        }

        /// <summary>
        /// Always replaces the PNd with a PQw, so unlike the base overload it never returns its
        /// input. The PNd's k() is kept as the second argument only when c.Tr() is true.
        /// </summary>
        protected internal override Por IQ(PNd c)
        {
            PNw pnw = (PNw)c.Tx();
            PQw pqw = (PQw)this.IQ((Pot)pnw);
            Por result;
            if (c.Tr())
            {
                result = new PQw(((Por)pqw).X(), c.k(), pqw.X(), pqw.k());
            }
            else
            {
                result = new PQw(((Por)pqw).X(), pqw.X(), pqw.k());
            }
            return result;
        }

        /// <summary>
        /// Flattens EXPR(PNw) into the EXPR call that the PNw converts to, keeping the outer call's
        /// name, k() values and extra part. This avoids nesting EXPR(EXPR(...)). Any other call
        /// goes through the base argument rewrite.
        /// </summary>
        protected internal override Por IQ(PQw c)
        {
            Por result;
            if (SH.EH("EXPR", ((Por)c).X()))
            {
                if (c.X().y() == 1 && c.X().v(0) is PNw)
                {
                    PQw pqw = (PQw)this.IQ(c.X().v(0));
                    result = new PQw(((Por)c).X(), ((Por)c).k(), pqw.X(), c.k());
                    return result;
                }
            }
            result = base.IQ(c);
            return result;
        }
    }
}
