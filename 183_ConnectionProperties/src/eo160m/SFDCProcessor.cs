/*
 * Chooses how a statement is answered in oo: an empty row set paired with the D() part of the
 * query from Y() when Zp.g(p) holds (unless option 54 is set) or when o is set; a cached result
 * through F() when f and W() allow it; a single placeholder row when option 53 is off and k.P()
 * has an empty Y(); and otherwise the subclass's ph(). Y() and I() call op() and may attach a CEA
 * adapter to the query's D() part. P(CQr, Fr) copies a result into a table named from k.P().Y()
 * and wraps it in a CES. CEZ supplies ph() by handing k and iz() to the engine from d.K(),
 * prepares k in oT(), may rewrite it in oi(), and in ok(Fr) may route the result through P before
 * recording it on a CCl held by d.
 */
using System;
using System.Management;
using System.Security;
using Microsoft.VisualBasic;

namespace eo160m
{
    internal abstract class CEF : Zy
    {
        /// <summary>
        /// ph is the fallback of oo, reached only when none of the earlier branches has returned.
        /// </summary>
        protected internal abstract Fr ph();

        /// <summary>
        /// f gates both the cache lookup in oo and, in CEZ.ok, the autocache copy through P.
        /// </summary>
        public void m(bool a)
        {
            this.f = a;
        }

        /// <summary>
        /// The null test on d must come first, because the second test calls d.F(); the errors are
        /// 240 for a null d and 201 when F() is false.
        /// </summary>
        protected internal override void oQ()
        {
            if (this.d == null)
            {
                throw XB.c(240);
            }

            if (this.d.F() == false)
            {
                throw XB.c(201);
            }
        }

        protected internal override Fr oo()
        {
            CJH query;
            // Both early branches build an empty CGr and return it with the D() part of the query
            // from Y(), without ever calling the engine.
            if (Zp.g(this.p) && !EBQ.j.v((CAm)54, false)) {
                query = Y();
                return new CEX(new CGr<CFH>(), query.D(), this.d, this);
            }
            else if (this.o) {
                query = Y();
                return new CEX(new CGr<CFH>(), query.D(), this.d, this);
            }

            // A cache failure is logged at level 1 and swallowed, so execution falls through to
            // the later branches instead of failing the statement.
            if (this.f && this.W()) {
                try {
                    return this.F();
                } catch (System.Exception ex) {
                    this.d.Lr(CyC.j("Cache failed: {0}", new object[] { WI.Ax(ex) }), 1);
                }
            }

            if (!EBQ.j.v((CAm)53, false) && k.P() != null && ((CoC)k.P()).Y().Equals("")) {
                CGr<CFH> rows = new CGr<CFH>();
                CFH row = CUH.I();
                row.kM("X", "X");
                rows.Add(row);
                query = I("Disable");
                return new CEX(rows, query.D(), this.d, this);
            }

            return ph();
        }

        protected internal Fr P(CQr a, Fr i)
        {
            // Nothing is copied when a is null or k.P() has no Y() text; i is then returned
            // unchanged.
            if (a != null && k.P() != null && !WI.pm(((CoC)k.P()).Y())) {
                string tableName = CEp.pf(((CoC)k.P()).Y());
                CJH query = CJH.j("SELECT * FROM [" + tableName + "]");
                // Each column of the SELECT receives a CoT built from the column of i at the same
                // position, so the two column lists must agree in order and count.
                query = Fd.R(query, i);
                CAI[] columns = i.@if();
                for (int index = 0; index < columns.Length; ++index) {
                    Con column = query.P().pf().j(index);
                    CoT type = new CoT(columns[index]);
                    column.N(type);
                }
                bool reset = a.R().F();
                bool optionP = a.R().P();
                bool optionY = a.R().Y();
                // When a.R().F() is set, a.I runs with the table name before the copy made by a.o.
                if (reset) {
                    a.I(tableName);
                }

                a.o(tableName, query.D(), i.@if(), optionY, optionP, null);

                // If building the CES throws, a.x(false) is called and the original i is returned
                // instead.
                try {
                    return new CES(i, a.q, a.x);
                }
                catch (System.Exception) {
                    a.x(false);
                }
            }

            return i;
        }

        /// <summary>
        /// oo calls F only after W() has returned true, which guarantees that bgc is not null here.
        /// </summary>
        protected internal Fr F()
        {
            FK provider = this.d.FF();
            FG cache = provider.bgc;
            Fr result = cache.D(this);
            return result;
        }

        protected internal CJH Y()
        {
            CJH x = I(null);
            return x;
        }

        protected internal CJH I(string a)
        {
            this.op();

            CJH x = k;
            Cod<Con> columns = k.D().pf();
            if (k.P() != null && k.P().e()) {
                x = Fd.c(k, this);
            }

            // The adapter is attached only when the first column of k.D() has no U() value and the
            // table j, or an empty CmI when j is null, has an x() value; it goes onto x.D(), which
            // may be the Fd.c copy rather than k.
            if (columns.e() > 0 && columns.j(0).U() == null) {
                CmI table = j;
                if (table == null) {
                    table = new CmI("");
                }

                if (table.x() != null) {
                    CyZ meta = new CyZ(this.d);
                    meta.m(a);
                    meta.F(k, r);
                    CEA adapter = new CEA(this.d, meta, table.e(), table.l(), table.x(), r);
                    x.D().pX(adapter);
                }
            }

            return x;
        }

        /// <summary>
        /// The cache is used only online, with a cache present, when p is not flagged, and when the
        /// statement has a P() part with no Eo() entries.
        /// </summary>
        protected internal bool W()
        {
            bool offline = this.d.H("offline", false);
            FK provider = this.d.FF();
            // The offline setting defaults to false when d holds no value for it.
            bool usable = provider.bgc != null && !offline && !Zp.g(this.p) && k.P() != null && !(k.P().Eo().e() > 0);
            return usable;
        }

        /// <summary>
        /// f starts true, so caching and autocache stay enabled until m(false) is called.
        /// </summary>
        protected internal bool f = true;
    }

	internal class CEZ : CEF
	{

        protected internal override void oT()
        {
            base.oT();

            // The column lookup runs only when at least one of these six parts of k is present.
            if (k.P() != null || k.x() != null || k.R() != null || k.q() != null || k.F() != null || k.oD() != null) {
                new FI(this.d).m(k);

                CyJ engine = this.d.K();

                CAI[] columns = null;
                // The engine chain is walked through oV() up to the first CUG only; any exception
                // leaves columns null, and Fo still receives that null.
                while (engine != null) {
                    if (engine is CUG) {
                        try {
                            CUG lookup = new CUG(null);
                            lookup.oM(this.d);
                            CmI table = k.D().ps();
                            if (table != null) {
                                columns = lookup.B(table.e(), table.l(), table.x());
                            }
                        }
                        catch (System.Exception) {
                            /* Nop */
                        }

                        break;
                    }

                    engine = engine.oV();
                }

                new Fo(columns).m(k);
            }
        }

        protected internal override void ok()
        {
            base.ok();
            // Eo() entries on k.P() are refused with error 402 unless option 24 is on; the same
            // entries also make W() turn the cache down.
            if (k.P() != null && k.P().Eo().e() > 0 && !EBQ.j.N((CAm)24)) {
                throw XB.c(402);
            }
        }

        protected internal override void oC()
        {
            base.oC();
        }

        protected internal override Fr ok(Fr a)
        {
            a = base.ok(a);
            FK i = this.d.FF();
            // With autocache on and f set, the result is copied through P into i.bga, except when
            // k.D() is a CJZ for which CmG.S on k.P() holds.
            if (this.d.H("autocache", false) && f) {
                if (!(k.D() is CJZ) || !CmG.S((CJZ)(object)k.P())) {
                    a = P(i.bga, a);
                    }
            }

            CCl rs = this.d.R();
            // A CCl is created and registered on d only when none exists yet; either way it
            // receives a through g.
            if (rs == null) {
                string rq = j == null ? null : j.x();
                rs = new CCl(this.d, rq, k);
                this.d.U(rs);
            }

            rs.g(a);

            return a;
        }

        protected internal override Fr ph()
        {
            CyJ engine = this.d.K();
            CAK l = new CAK(k, iz());

            // on() supplies the row limit passed to the engine along with G.
            int max_rows = this.on();
            Fr rs = engine.J(l, this.G, max_rows);
            return rs;
        }

        /// <summary>
        /// The result reports whether any of the three steps below replaced or changed k.
        /// </summary>
        public override bool oi()
        {
            base.oi();

            bool a = false;
            if (k.P() != null) {
                Cml.l(k.P());
            }

            if (k.P() != null) {
                Cml.R(k.P().pf());
            }

            if (EBQ.j.v((CAm)6, true) && k.P() != null &&
                k.P().pX() != null && k.P().pX().pr()) {
                CmA condition = k.P().pX().pB();
                // A condition whose O() is 3 and for which e(true) is false only sets p to 2; a
                // condition equal to true instead has k rebuilt by CoU with b(null) and swapped in
                // through O.
                if (condition.O() == (Cmd)3 && !condition.e(true)) {
                    this.p = 2;
                }
                else if (condition.Equals(true)) {
                    CoU builder = CoU.F();
                    builder.g(k.P());
                    builder.b(null);
                    O(CJH.j(builder.W()));
                    a = true;
                }
            }

            // A change is detected by comparing references of k.D() before and after k.O(driver),
            // so even when k.O throws and is logged at level 2, any replacement it made still
            // counts.
            CIW driver = Zy.g();
            if (driver != null) {
                CoC original = k.D();
                    try {
                    k.O(driver);
                } catch (System.Exception ex) {
                    this.d.Lr(CyC.j("Warning: {0}", new object[] { WI.Ax(ex) }), 2);
                }
                if ((object)original != (object)k.D()) {
                    a = true;
                }
            }

            // With option 17 on and a non-empty j.x(), k is replaced by Fd.c(k, this) whenever
            // that result does not equal k.
            if (EBQ.j.v((CAm)17, false) && j != null &&
                !WI.pm(j.x())) {
                CJH xz = Fd.c(k, this);
                if (!xz.Equals(k)) {
                    a = true;
                    O(xz);
                    }
            }

            return a;
        }
	}
}
