/*
 * Routes each call on an untyped component object to a per-type method by testing its runtime type
 * in a fixed if/else chain, with one chain per operation, and throws when no type matches.
 * ReadComponentValue takes a string and returns a string. ClearComponentValue and
 * WriteComponentValue accept the same 36 types, all of which ReadComponentValue also accepts
 * alongside further ones. ConfigureSslServerCert tries ClearComponentValue, falls back to
 * WriteComponentValue, then sends an SSLServerCACerts= string through ReadComponentValue, catching
 * each failure and handing it to the optional ConnectionLogger. The two factory methods keep no
 * state of their own and return oq.l.
 */
using System;
namespace App.Events {
    /// <summary>
    /// Passes configuration and certificate settings on to the matching component type.
    /// </summary>
    internal class SslComponentDispatcher {
        /// <summary>
        /// Returns the value of the component's given property.
        /// </summary>
        public static string ReadComponentValue(Object a, string c) {
            // d is assigned in every branch that does not throw, so the compiler sees it as
            // definitely assigned at the return. Whatever string the matched component method
            // returns is passed back as it is.
            string d;
            // The first matching type wins. If one listed type derives from another, only the
            // earlier branch runs, so reordering the branches can change which method is called. A
            // null a fails every is test and reaches the final throw, whose message then has
            // nothing between "Object" and "is", because concatenating null yields an empty
            // string.
            if (a is JZ)
                d = ((JZ)a).hK(c);
            else if (a is Dy)
                d = ((Dy)a).O(c);
            else if (a is PnK)
                d = ((PnK)a).YRB(c);
            else if (a is PlA)
                d = ((PlA)a).E(c);
            else if (a is Prm)
                d = ((Prm)a).m(c);
            else if (a is Prr)
                d = ((Prr)a).m(c);
            else if (a is PnJ)
                d = ((PnJ)a).y(c);
            else if (a is PWm)
                d = ((PWm)a).D(c);
            else if (a is PSK)
                d = ((PSK)a).l(c);
            else if (a is PSU)
                d = ((PSU)a).F(c);
            else if (a is PSZ)
                d = ((PSZ)a).w(c);
            else if (a is PrJ)
                d = ((PrJ)a).E(c);
            else if (a is Prq)
                d = ((Prq)a).o(c);
            else if (a is Pry)
                d = ((Pry)a).Q(c);
            else if (a is Pre)
                d = ((Pre)a).o(c);
            else if (a is PrV)
                d = ((PrV)a).YNZ(c);
            else if (a is Prb)
                d = ((Prb)a).P(c);
            else if (a is Prn)
                d = ((Prn)a).x(c);
            else if (a is PrA)
                d = ((PrA)a).C(c);
            else if (a is Prt)
                d = ((Prt)a).r(c);
            else if (a is PrK)
                d = ((PrK)a).x(c);
            else if (a is PrU)
                d = ((PrU)a).C(c);
            else if (a is PrZ)
                d = ((PrZ)a).J(c);
            else if (a is PlJ)
                d = ((PlJ)a).H(c);
            else if (a is Plq)
                d = ((Plq)a).r(c);
            else if (a is Ply)
                d = ((Ply)a).b(c);
            else if (a is Ple)
                d = ((Ple)a).w(c);
            else if (a is PlV)
                d = ((PlV)a).C(c);
            else if (a is Plb)
                d = ((Plb)a).w(c);
            else if (a is Plm)
                d = ((Plm)a).V(c);
            else if (a is Plr)
                d = ((Plr)a).C(c);
            else if (a is Pln)
                d = ((Pln)a).V(c);
            else if (a is PlK)
                d = ((PlK)a).E(c);
            else if (a is PlU)
                d = ((PlU)a).n(c);
            else if (a is PlZ)
                d = ((PlZ)a).l(c);
            else if (a is Pnq)
                d = ((Pnq)a).G(c);
            else if (a is Pny)
                d = ((Pny)a).m(c);
            else if (a is Pne)
                d = ((Pne)a).V(c);
            else if (a is PnV)
                d = ((PnV)a).y(c);
            else if (a is Pnb)
                d = ((Pnb)a).P(c);
            else if (a is Pnm)
                d = ((Pnm)a).V(c);
            else if (a is Dq)
                d = ((Dq)a).D(c);
            else if (a is PnS)
                d = ((PnS)a).m(c);
            else if (a is De)
                d = ((De)a).D(c);
            else if (a is Pnl)
                d = ((Pnl)a).Q(c);
            else if (a is Pnn)
                d = ((Pnn)a).D(c);
            else if (a is PnA)
                d = ((PnA)a).F(c);
            else if (a is PnU)
                d = ((PnU)a).YNZ(c);
            else if (a is PnZ)
                d = ((PnZ)a).T(c);
            else if (a is PWJ)
                d = ((PWJ)a).A(c);
            else if (a is PWq)
                d = ((PWq)a).o(c);
            else if (a is PWy)
                d = ((PWy)a).D(c);
            else if (a is PWe)
                d = ((PWe)a).YNZ(c);
            else if (a is PWV)
                d = ((PWV)a).C(c);
            else if (a is PWb)
                d = ((PWb)a).y(c);
            else if (a is PWr)
                d = ((PWr)a).i(c);
            else if (a is PWn)
                d = ((PWn)a).y(c);
            else if (a is PWA)
                d = ((PWA)a).w(c);
            else if (a is PWK)
                d = ((PWK)a).m(c);
            else if (a is PWU)
                d = ((PWU)a).YRB(c);
            else if (a is PWZ)
                d = ((PWZ)a).w(c);
            else if (a is PAJ)
                d = ((PAJ)a).E(c);
            else if (a is qWl)
                d = ((qWl)a).Cq(c);
            else if (a is PAq)
                d = ((PAq)a).V(c);
            else if (a is PAy)
                d = ((PAy)a).J(c);
            else if (a is PAe)
                d = ((PAe)a).m(c);
            else if (a is PAV)
                d = ((PAV)a).o(c);
            else if (a is PAb)
                d = ((PAb)a).Q(c);
            else if (a is PAm)
                d = ((PAm)a).V(c);
            else if (a is JU)
                d = ((JU)a).M(c);
            else if (a is PAr)
                d = ((PAr)a).m(c);
            else if (a is PAn)
                d = ((PAn)a).C(c);
            else if (a is PAA)
                d = ((PAA)a).b(c);
            else if (a is PAK)
                d = ((PAK)a).o(c);
            else if (a is PAU)
                d = ((PAU)a).H(c);
            else if (a is PAZ)
                d = ((PAZ)a).D(c);
            else if (a is Dx)
                d = ((Dx)a).m(c);
            else if (a is Pth)
                d = ((Pth)a).J(c);
            else if (a is PtD)
                d = ((PtD)a).y(c);
            else if (a is Pto)
                d = ((Pto)a).A(c);
            else if (a is Pty)
                d = ((Pty)a).H(c);
            else if (a is Dr)
                d = ((Dr)a).v(c);
            else if (a is Pte)
                d = ((Pte)a).Q(c);
            else if (a is PtV)
                d = ((PtV)a).A(c);
            else if (a is Ptb)
                d = ((Ptb)a).YNZ(c);
            else if (a is Ptm)
                d = ((Ptm)a).y(c);
            else if (a is Ptr)
                d = ((Ptr)a).J(c);
            else if (a is Ptn)
                d = ((Ptn)a).H(c);
            else if (a is PtA)
                d = ((PtA)a).C(c);
            else if (a is PtK)
                d = ((PtK)a).s(c);
            else if (a is PtU)
                d = ((PtU)a).Q(c);
            else if (a is PtZ)
                d = ((PtZ)a).i(c);
            else if (a is PKJ)
                d = ((PKJ)a).Q(c);
            else if (a is PKq)
                d = ((PKq)a).D(c);
            else if (a is PKy)
                d = ((PKy)a).V(c);
            else if (a is PKe)
                d = ((PKe)a).Bg(c);
            else if (a is PKf)
                d = ((PKf)a).o(c);
            else if (a is PKi)
                d = ((PKi)a).m(c);
            else if (a is PKx)
                d = ((PKx)a).Q(c);
            else if (a is Dn)
                d = ((Dn)a).Z(c);
            else if (a is PKS)
                d = ((PKS)a).o(c);
            else if (a is PKl)
                d = ((PKl)a).J(c);
            else if (a is PKW)
                d = ((PKW)a).V(c);
            else
                throw new System.Exception("Object " + a + " is not a configurable component");
            // This is reached only when a branch matched. An unmatched type leaves through the
            // throw above as a plain System.Exception, so callers must catch Exception rather than
            // a narrower type.
            return d;
        }

        /// <summary>
        /// Passes the given value to the component's certificate file setting.
        /// </summary>
        public static void ClearComponentValue(Object a, string c) {
            // Uses the same first-match rule as ReadComponentValue, but with a shorter list. Types
            // such as PSK that ReadComponentValue accepts are missing here and end in the throw. c
            // goes to one single-argument method per type and nothing is returned, so a caller
            // learns of failure only through an exception.
            if (a is JZ)
                ((JZ)a).hj(c);
            else if (a is Dy)
                ((Dy)a).b(c);
            else if (a is PnK)
                ((PnK)a).YNZ(c);
            else if (a is PlA)
                ((PlA)a).A(c);
            else if (a is Prm)
                ((Prm)a).V(c);
            else if (a is Prr)
                ((Prr)a).V(c);
            else if (a is PnJ)
                ((PnJ)a).D(c);
            else if (a is PWm)
                ((PWm)a).o(c);
            else if (a is PSU)
                ((PSU)a).r(c);
            else if (a is PSZ)
                ((PSZ)a).P(c);
            else if (a is PrJ)
                ((PrJ)a).C(c);
            else if (a is Prq)
                ((Prq)a).i(c);
            else if (a is Pry)
                ((Pry)a).C(c);
            else if (a is Pre)
                ((Pre)a).C(c);
            else if (a is Prb)
                ((Prb)a).Q(c);
            else if (a is Prn)
                ((Prn)a).y(c);
            else if (a is PrK)
                ((PrK)a).w(c);
            else if (a is Plq)
                ((Plq)a).s(c);
            else if (a is PlZ)
                ((PlZ)a).D(c);
            else if (a is Pnq)
                ((Pnq)a).s(c);
            else if (a is PnZ)
                ((PnZ)a).J(c);
            else if (a is PWq)
                ((PWq)a).C(c);
            else if (a is PWV)
                ((PWV)a).m(c);
            else if (a is PWU)
                ((PWU)a).YNZ(c);
            else if (a is PAJ)
                ((PAJ)a).C(c);
            else if (a is qWl)
                ((qWl)a).CK(c);
            else if (a is PAq)
                ((PAq)a).n(c);
            else if (a is JU)
                ((JU)a).P(c);
            else if (a is PAr)
                ((PAr)a).Q(c);
            else if (a is PAA)
                ((PAA)a).D(c);
            else if (a is PAU)
                ((PAU)a).y(c);
            else if (a is Dx)
                ((Dx)a).F(c);
            else if (a is Dr)
                ((Dr)a).e(c);
            else if (a is Pte)
                ((Pte)a).C(c);
            else if (a is PtZ)
                ((PtZ)a).T(c);
            else if (a is Dn)
                ((Dn)a).v(c);
            else
                throw new System.Exception("Object " + a + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Passes a certificate to the component: store type, store, password and subject.
        /// </summary>
        public static void WriteComponentValue(Object a, int c, string d, string e, string f) {
            // Accepts exactly the same types as ClearComponentValue, so an object accepted by one
            // is accepted by the other. c, d, e and f are forwarded in that order to a
            // four-argument method of the matched type; the method summary names them store type,
            // store, password and subject.
            if (a is JZ)
                ((JZ)a).a(c, d, e, f);
            else if (a is Dy)
                ((Dy)a).f(c, d, e, f);
            else if (a is PnK)
                ((PnK)a).WW(c, d, e, f);
            else if (a is PlA)
                ((PlA)a).w(c, d, e, f);
            else if (a is Prm)
                ((Prm)a).J(c, d, e, f);
            else if (a is Prr)
                ((Prr)a).A(c, d, e, f);
            else if (a is PnJ)
                ((PnJ)a).C(c, d, e, f);
            else if (a is PWm)
                ((PWm)a).J(c, d, e, f);
            else if (a is PSU)
                ((PSU)a).x(c, d, e, f);
            else if (a is PSZ)
                ((PSZ)a).C(c, d, e, f);
            else if (a is PrJ)
                ((PrJ)a).o(c, d, e, f);
            else if (a is Prq)
                ((Prq)a).F(c, d, e, f);
            else if (a is Pry)
                ((Pry)a).H(c, d, e, f);
            else if (a is Pre)
                ((Pre)a).H(c, d, e, f);
            else if (a is Prb)
                ((Prb)a).w(c, d, e, f);
            else if (a is Prn)
                ((Prn)a).x(c, d, e, f);
            else if (a is PrK)
                ((PrK)a).y(c, d, e, f);
            else if (a is Plq)
                ((Plq)a).J(c, d, e, f);
            else if (a is PlZ)
                ((PlZ)a).P(c, d, e, f);
            else if (a is Pnq)
                ((Pnq)a).C(c, d, e, f);
            else if (a is PnZ)
                ((PnZ)a).w(c, d, e, f);
            else if (a is PWq)
                ((PWq)a).E(c, d, e, f);
            else if (a is PWV)
                ((PWV)a).H(c, d, e, f);
            else if (a is PWU)
                ((PWU)a).J(c, d, e, f);
            else if (a is PAJ)
                ((PAJ)a).H(c, d, e, f);
            else if (a is qWl)
                ((qWl)a).C(c, d, e, f);
            else if (a is PAq)
                ((PAq)a).D(c, d, e, f);
            else if (a is JU)
                ((JU)a).m(c, d, e, f);
            else if (a is PAr)
                ((PAr)a).n(c, d, e, f);
            else if (a is PAA)
                ((PAA)a).F(c, d, e, f);
            else if (a is PAU)
                ((PAU)a).m(c, d, e, f);
            else if (a is Dx)
                ((Dx)a).Q(c, d, e, f);
            else if (a is Dr)
                ((Dr)a).l(c, d, e, f);
            else if (a is Pte)
                ((Pte)a).J(c, d, e, f);
            else if (a is PtZ)
                ((PtZ)a).J(c, d, e, f);
            else if (a is Dn)
                ((Dn)a).J(c, d, e, f);
            else
                throw new System.Exception("Object " + a + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Loads the passed string as a certificate into the component.
        /// </summary>
        public static void ConfigureSslServerCert(Object a, string c, ConnectionLogger d) {
            // When gx returns true for c, the method returns at once and skips all three steps,
            // including the CA step below.
            if (KeywordValidator.gx(c))
                return;
            // e decides whether the two certificate steps run at all. When it is true, only the CA
            // step below is attempted.
            bool e = KeywordValidator.EN("*", c);
            // f records whether ClearComponentValue returned without throwing. It starts false so
            // that the Write fallback still runs when the s check is false.
            bool f = false;
            if (!e) {
                // If we're using file store, it should be the full file path
                if (KeywordValidator.s(c)) {
                    // A failure here is not fatal. The exception is caught, and the method moves
                    // on to the WriteComponentValue attempt with f still false.
                    try {
                        ClearComponentValue(a, c);
                        // Set only after ClearComponentValue returns; if that call throws, this
                        // line is skipped.
                        f = true;
                    } catch (System.Exception g) {
                        // d is optional. When it is null, the failure is dropped and processing
                        // continues.
                        if (d != null)
                            d.c(4, fm.M, "SSLServerCert File: {0}", KeywordValidator.pj(g));
                    }
                }

                // Then, we can try to add a certificate using the Encoded
                // property.
                if (!f) {
                    try {
                        // Runs when the s check was false or ClearComponentValue threw. It passes
                        // G(c, false) rather than c itself, together with 9, an empty string and
                        // "*". For example, with a PSK object, which only ReadComponentValue
                        // accepts, ClearComponentValue throws, this call throws too, and both
                        // exceptions go to d.
                        WriteComponentValue(a, 9, KeywordValidator.G(c, false), "", "*");
                    } catch (System.Exception g) {
                        // Handled the same way as the file attempt, but with its own label so the
                        // two failures can be told apart in what d receives.
                        if (d != null)
                            d.c(4, fm.M, "SSLServerCert Encoded: {0}", KeywordValidator.pj(g));
                    }
                }
            }

            // Also pass the certificate on as a trusted CA certificate.
            try {
                // Runs whether or not the steps above succeeded, and its returned string is not
                // used. ReadComponentValue accepts more types than the other two, so this step can
                // succeed on objects for which both earlier steps threw.
                ReadComponentValue(a, "SSLServerCACerts=" + KeywordValidator.G(c, false));
            } catch (System.Exception g) {
                // Exceptions from the three component calls never leave this method; they reach
                // only d, and only when d is non-null.
                if (d != null)
                    d.c(4, fm.M, "SSLServerCACert: {0}", KeywordValidator.pj(g));
            }
        }

        /// <summary>
        /// Returns whatever oq.l holds at the time of the call, whatever a is, including null; a is
        /// never read.
        /// </summary>
        public static oD CreateDefaultSettings(qyA a) {
            return oq.l;
        }

        /// <summary>
        /// Gives the same result as CreateDefaultSettings and differs only in its parameter type; a
        /// is not read here either.
        /// </summary>
        public static oD CreateDefaultSslSettings(IConnectionNotifier a) {
            return oq.l;
        }
    }
}
