/*
 * Specializes the query steps inherited from Osj. XY collects column metadata for the tables P
 * references, using the first OdW provider in the B() chain, and applies it to P through OWB. XO
 * runs rewrites, marks W when the source binding resolves, and reports whether P changed. XK runs
 * the statement through the provider and reuses the prepared bxs while its text still matches. fR
 * passes each result to S.dV() after the base handling.
 */
using System;

using GARRALIO;
using GARRALIO.Expressions;
using GARRALIO.Expressions.Optimization;
using GARRALIO.Metadata;
using GARRALIO.Statements;

using GARRALIO.Core;

namespace fi240Q {
    internal class OsV : Osj {
        protected internal override void XR() {
            bool ok = E.RX();
            if (!ok) {
                z();
            }
        }
        protected internal override void XY() {
            base.XY();
            bool ok;
            // Metadata gathering is skipped when bye.F() is true, and also when P.I(), tW, tM, tt,
            // tU and tF are all null.
            ok = bye.F();
            if (!ok) {
                ok = P.I() == null && P.tW() == null && P.tM() == null && P.tt() == null
                    && P.tU() == null && P.tF() == null;
                if (!ok) {
                    new OWF(S).Wl(P);

                    jL provider;
                    FMP<string, LK> tableColumns;
                    OdW metadata;
                    OLd<FBO> tables;
                    FBO table;
                    FFt[] columns;
                    provider = B();

                    tableColumns = new FMP<string, LK>();
                    // Walks the provider chain through JU() until an OdW is met; only that first
                    // match is used, and the loop stops after it whether or not the lookup
                    // succeeded.
                    while (provider != null) {
                        ok = provider is OdW;
                        if (ok) {
                            try {
                                // A new OdW is built over S, and the found provider instance is
                                // not used for the lookup; the type check only decides whether the
                                // lookup runs.
                                metadata = new OdW(S, null);
                                tables = FBG.iN(P.B());
                                ok = tables != null;
                                if (ok) {
                                    OLj<FBO> enumerator = tables.n();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            table = enumerator.Current;
                                            columns = metadata.b(table.e(), table.j(), table.u(), null);
                                            ok = columns != null;
                                            if (ok) {
                                                // Keyed by table.u(); a table whose column lookup
                                                // returns null is left out of the map.
                                                tableColumns.T(table.u(), new LK(columns));
                                            }
                                        }
                                    } finally {
                                        ok = enumerator == null;
                                        if (!ok) {
                                            ((System.IDisposable)enumerator).Dispose();
                                        }
                                    }
                                }
                            } catch (System.Exception) { }
                            // Any exception in the lookup is swallowed, so OWB below still runs
                            // with whatever columns were collected, possibly none.
                            break;
                        }
                        provider = provider.JU();
                    }

                    new OWB(S, tableColumns).Wl(P);
                }
            }
        }
        protected internal override PY fR(PY result) {
            result = base.fR(result);
            OhY tracker = S.dV();
            // The tracker sees the result after base.fR has processed it, and that same object is
            // returned.
            tracker.L(K, P, result);
            PY output = result;
            return output;
        }

        protected internal override PY XK() {
            int mode = r();
            jL provider = B();
            // A prepared bxs is reused only when bxt is set and its statement text matches P.F()
            // exactly, case included. Otherwise a new request carrying "DataMetadata" is built.
            bool ok = bxs == null || bxt == null || !String.Equals(bxs.El().B().F(), P.F(), StringComparison.Ordinal);
            PY result;
            if (!ok) {
                result = provider.MU(bxs, bxr, mode);
            } else {
                Fhs request;
                request = new Fhs(P, I(), null, null);
                FMP<string, object> properties;
                properties = new FMP<string, object>();
                properties.T("DataMetadata", s());
                request.n(properties);
                // bxs now holds the newly prepared request, so later calls can reuse it while bxt
                // is set and P.F() is unchanged.
                bxs = dR(provider, request);
                result = provider.MU(bxs, bxr, mode);
            }
            return result;
        }


        /// <summary>
        /// Returns true when a step changed the statement: an Nh.s rewrite, a cleared source
        /// binding, or a replaced P.B(). base.XO() always runs because |= does not short-circuit.
        /// </summary>
        public override bool XO() {
            bool changed = false;
            OYN original;
            bool ok;
            OZW rewritten;
            FBW binding;
            bool result;
            ok = P.I() != null;
            if (ok) {
                FBG.ii(P.I());
            }
            // Kept so that a replacement of P.B() by the steps below can be detected by reference.
            original = P.B();
            fO(P);
            // The Nh.s rewrite runs only when K is set, jF.oI reports false for K.u(), K.z() is
            // false, setting FFe.d is on and bye.F() is false.
            if (K != null && !jF.oI(K.u()) && !K.z() && S.qW(FFe.d, false) && !bye.F()) {
                rewritten = Nh.s(P, this);
                ok = !rewritten.Equals(P);
                if (ok) {
                    changed = true;
                    D(rewritten);
                }
            }
            if (CanResolveSource()) {
                binding = P.I().bb().bS();
                // For a binding of kind FBQ.K, XV(true) returning false sets W to 2; returning
                // true clears the binding with XM(null) and re-applies P through D.
                ok = binding.j() == FBQ.K;
                if (ok) {
                    ok = !(binding.XV(true));
                    if (ok) {
                        W = 2;
                    } else {
                        P.I().XM(null);
                        D(P);
                        changed = true;
                    }
                }
            }
            // A source whose j() is 0 also sets W to 2.
            ok = P.I() != null && P.I().j() == 0;
            if (ok) {
                W = 2;
            }

            ok = (object)original != (object)P.B();
            if (ok) {
                changed = true;
                z();
            }

            changed |= base.XO();

            result = changed;
            return result;
        }

        /// <summary>
        /// Returns true when bye.F() is true, setting FFe.aJ is on, P has no source, or the
        /// source's bf() exists and FBG.e rejects its name u(); otherwise false.
        /// </summary>
        public override bool Xb() {
            bool disabled = S.qW(FFe.aJ, false);
            bool ok;
            ok = bye.F() || disabled || P.I() == null || (P.I().bf() != null &&
                !FBG.e(P.I().bf().u()));
            bool result;
            if (!ok) {
                result = false;
            } else
                result = true;
            return result;
        }

        /// <summary>
        /// True only when setting FFe.Q (default on) holds, the source and its bb() exist, the
        /// source's bf().C() is absent or its z() is false, and bb().bV() is true, which the double
        /// negation below expresses.
        /// </summary>
        private bool CanResolveSource() {
            bool ok;
            OZA source;
            ok = S.qW(FFe.Q, true);
            bool result;
            if (!ok) {
                result = false;
            } else {
                source = P.I();
                ok = source != null && source.bb() != null;
                if (!ok) {
                    result = false;
                } else {
                    ok = source.bf() == null || source.bf().C() == null || !source.bf().C().z();
                    if (!ok) {
                        result = false;
                    } else {
                        ok = !source.bb().bV();
                        if (!ok) {
                            result = true;
                        } else
                            result = false;
                    }
                }
            }

            return result;
        }

        public OsV() { }
    }
}
