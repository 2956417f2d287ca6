/*
 * Checks a parsed query and records each part that makes it Invalid. The constructor runs Analyze
 * once. Analyze walks the group-by items, limit items, WHERE criteria, ordering items, qualify
 * part, select-list items and quantifiers. Each failing part goes through SetStatus(Invalid) and
 * AddUnsupported. Callers then read the outcome through KW and the per-clause map through Ky.
 */
using System;
using EvdeFen.ODBCm.AmazonDynamoDB;

namespace dds240O {
    internal sealed class LWm : Lgd {
        /// <summary>
        /// Starts as Valid, so a null query or one with no findings reports Valid.
        /// </summary>
        private gOj status = gOj.Valid;

        /// <summary>
        /// Keyed by clause kind. Each list holds the offending items, and it stays empty when only
        /// the clause as a whole was flagged.
        /// </summary>
        internal gUk<gOO, LCd<object>> p = new gUk<gOO, LCd<object>>();

        public LWm(gOR a) {
            Analyze(a);
        }

        public gOj KW() {
            gOj a = this.status;
            return a;
        }

        public gOR Ke() {
            gOR a = null;
            return a;
        }

        public LCd<object> KG() {
            LCd<object> a = null;
            return a;
        }

        public gUk<object, object> KV() {
            gUk<object, object> a = null;
            return a;
        }

        public gUk<gOO, LCd<object>> Ky() {
            gUk<gOO, LCd<object>> a = p;
            return a;
        }

        private void Analyze(gOR a) {
            // A null query or a missing P() skips every check below.
            LzX b = a == null ? null : a.B();
            bool m = b == null || b.P() == null;
            if (!m) {
                LzU c = b.P();
                // For Lzs, each item from F() is tested; any other query shape has only its single
                // Sr() item tested. Both kinds of failure are filed under GroupByClause.
                m = !(c is Lzs);
                if (!m) {
                    Lzs e = (Lzs)c;
                    LyC<gtt> r = e.F().Y();
                    try {
                        while (r.MoveNext()) {
                            gtt f = r.Current;
                            m = IsSupported(f);
                            if (!m) {
                                SetStatus(gOj.Invalid);
                                AddUnsupported(f, gOO.GroupByClause);
                            }
                        }
                    }
                    finally {
                        m = r != null;
                        if (m) {
                            ((IDisposable)r).Dispose();
                        }
                    }
                }
                else {
                    m = IsSupported(c.Sr());
                    if (!m) {
                        SetStatus(gOj.Invalid);
                        AddUnsupported(c.Sr(), gOO.GroupByClause);
                    }
                }
                // Every item yielded here counts as unsupported, so a single item is enough to
                // mark the query Invalid.
                Lyk<LPR> g = c.ct();
                LyC<LPR> s = g.Y();
                try {
                    while (s.MoveNext()) {
                        LPR h = s.Current;
                        SetStatus(gOj.Invalid);
                        AddUnsupported(h, gOO.LimitClause);
                    }
                }
                finally {
                    m = s != null;
                    if (m) {
                        ((IDisposable)s).Dispose();
                    }
                }
                m = c.Su() == null;
                if (!m) {
                    // A failing criteria tree is recorded here with no item, so the WhereClause
                    // key exists even when the failing predicate was already recorded inside
                    // IsSupportedCriteria.
                    m = IsSupportedCriteria(c.Su());
                    if (!m) {
                        SetStatus(gOj.Invalid);
                        AddUnsupported(null, gOO.WhereClause);
                    }
                }
                m = c.cX() == null;
                if (!m) {
                    LyC<LAy> t = c.cX().Y();
                    try {
                        while (t.MoveNext()) {
                            LAy j = t.Current;
                            SetStatus(gOj.Invalid);
                            AddUnsupported(j, gOO.OrderByClause);
                        }
                    }
                    finally {
                        m = t != null;
                        if (m) {
                            ((IDisposable)t).Dispose();
                        }
                    }
                }
                m = !(c is Lzs) || ((Lzs)c).a() == null;
                if (!m) {
                    SetStatus(gOj.Invalid);
                    AddUnsupported(null, gOO.QualifyClause);
                }
                m = c.cH() == null;
                if (!m) {
                    LyC<LzC> u = c.cH().Y();
                    try {
                        while (u.MoveNext()) {
                            LzC l = u.Current;
                            SetStatus(gOj.Invalid);
                            AddUnsupported(l, gOO.SelectList);
                        }
                    }
                    finally {
                        m = u != null;
                        if (m) {
                            ((IDisposable)u).Dispose();
                        }
                    }
                }
                // Any non-null value here, or from C() below, is unsupported and is recorded as
                // the item itself.
                m = c.U() == null;
                if (!m) {
                    SetStatus(gOj.Invalid);
                    AddUnsupported(c.U(), gOO.SelectStmtQuantifier);
                }
                m = c.C() == null;
                if (!m) {
                    SetStatus(gOj.Invalid);
                    AddUnsupported(c.C(), gOO.SetQuantifier);
                }
            }
        }

        /// <summary>
        /// An item fails when Z() or YY() is true, and passes only when both are false.
        /// </summary>
        private bool IsSupported(gtt a) {
            bool n;
            bool m = !a.Z();
            if (!m) {
                n = false;
            }
            else {
                m = !a.YY();
                if (!m) {
                    n = false;
                }
                else {
                    n = true;
                }
            }
            return n;
        }

        /// <summary>
        /// Recurses through LyU nodes and decides Lye leaves; any other Lym type is accepted.
        /// </summary>
        private bool IsSupportedCriteria(Lym a) {
            bool m = !(a is LyU);
            if (!m) {
                LyU b = (LyU)a;
                // LyU operands that are not Lym are not checked, and a failing operand on either
                // side fails the whole node.
                LAy c = b.n();
                m = !(c is Lym);
                if (!m) {
                    m = IsSupportedCriteria((Lym)c);
                    if (!m) {
                        return false;
                    }
                }

                LAy e = b.i();
                m = !(e is Lym);
                if (!m) {
                    m = IsSupportedCriteria((Lym)e);
                    if (!m) {
                        return false;
                    }
                }
            }
            else {
                m = !(a is Lye);
                if (!m) {
                    Lye f = (Lye)a;
                    // For an In predicate, the right side C() must be gtV or LPI. Otherwise the
                    // predicate itself is recorded under WhereClause before false is returned.
                    m = !(Lsy.In == f.R());
                    if (!m) {
                        LAy g = f.C();
                        m = !(g is gtV) && !(g is LPI);
                        if (!m) {
                            return true;
                        }
                        AddUnsupported(f, gOO.WhereClause);
                        return false;
                    }
                    // Other Lye kinds pass only as Exists or Match, or when U() equals "PREDICT
                    // TRUE". Every other kind fails without being recorded here.
                    m = Lsy.Exists == f.R() || Lsy.Match == f.R() || "PREDICT TRUE".Equals(f.U());
                    if (!m) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Invalid is sticky: once set, neither Valid nor Unknown replaces it, and Unknown also
        /// does not replace Valid. For example, with status Valid, SetStatus(Unknown) leaves Valid,
        /// and a later SetStatus(Invalid) sets Invalid for good.
        /// </summary>
        private void SetStatus(gOj a) {
            bool m = a == gOj.Valid;
            if (m) {
                if (status == gOj.Invalid) {
                    return;
                }
            }
            else {
                m = a == gOj.Unknown;
                if (m) {
                    if (status == gOj.Invalid || status == gOj.Valid) {
                        return;
                    }
                }
            }
            status = a;
        }

        private void AddUnsupported(object a, gOO b) {
            LCd<object> c;
            // The list for a clause kind is created on first use and reused afterward. For
            // example, AddUnsupported(null, WhereClause) followed by AddUnsupported(x,
            // WhereClause) leaves one key holding the one-item list [x].
            bool m = p.ContainsKey(b);
            if (!m) {
                c = new LCd<object>();
                p.F(b, c);
            }
            else {
                c = p.T(b);
            }
            m = a == null;
            if (!m) {
                c.Add(a);
            }
        }
    }
}
