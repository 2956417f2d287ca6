/*
 * Routes setting strings and certificate data to whichever of many component types an object turns
 * out to be, so callers can configure a component without knowing its concrete type. Three
 * dispatchers hand a setting string, a certificate value or a certificate store description to
 * that type's own method. Each tests types in a fixed order, so the first match wins, and throws
 * when nothing matches. The certificate routine chains them: it tries the certificate-value
 * dispatcher, falls back to the store dispatcher, then passes the same input as a setting, logging
 * each failure instead of letting it propagate.
 */
using System;
namespace belmelia
{
    /// <summary>
    /// Has only static methods and declares no fields, so it keeps no state between calls.
    /// </summary>
    internal class Ar
    {
        /// <summary>
        /// Passes the setting string unchanged to the matching type's method and returns that
        /// method's string result. It accepts more types than the two certificate dispatchers
        /// below: INA, INx and IKv, for example, are tested here but not there, so such objects
        /// take settings but make certificate calls throw.
        /// </summary>
        public static string s(object component, string setting)
        {
            // Each test is an `is` check, so a subclass or implementing type matches too. If an
            // object fits several listed types, only the earliest line in this chain handles it,
            // and moving a line can change which method runs.
            if (component is vU) return ((vU)component).Hx(setting);
            if (component is vO) return ((vO)component).x(setting);
            if (component is ISA) return ((ISA)component).L(setting);
            if (component is Ilv) return ((Ilv)component).e(setting);
            if (component is INY) return ((INY)component).Y(setting);
            if (component is ING) return ((ING)component).b(setting);
            if (component is Ilr) return ((Ilr)component).u(setting);
            if (component is ISY) return ((ISY)component).F(setting);
            if (component is INA) return ((INA)component).Z(setting);
            if (component is INI) return ((INI)component).h(setting);
            if (component is INT) return ((INT)component).Y(setting);
            if (component is INr) return ((INr)component).p(setting);
            if (component is INW) return ((INW)component).o(setting);
            if (component is INK) return ((INK)component).r(setting);
            if (component is INS) return ((INS)component).L(setting);
            if (component is INx) return ((INx)component).p(setting);
            if (component is INe) return ((INe)component).p(setting);
            if (component is IKU) return ((IKU)component).i(setting);
            if (component is IKv) return ((IKv)component).w(setting);
            if (component is IKQ) return ((IKQ)component).F(setting);
            if (component is IKA) return ((IKA)component).u(setting);
            if (component is IKI) return ((IKI)component).h(setting);
            if (component is IKT) return ((IKT)component).h(setting);
            if (component is IKr) return ((IKr)component).q(setting);
            if (component is IKW) return ((IKW)component).r(setting);
            if (component is IKK) return ((IKK)component).r(setting);
            if (component is IKS) return ((IKS)component).e(setting);
            if (component is IKx) return ((IKx)component).A(setting);
            if (component is IKe) return ((IKe)component).q(setting);
            if (component is IKY) return ((IKY)component).c(setting);
            if (component is IKG) return ((IKG)component).A(setting);
            if (component is IlU) return ((IlU)component).e(setting);
            if (component is IlA) return ((IlA)component).fSf(setting);
            if (component is IlI) return ((IlI)component).i(setting);
            if (component is IlT) return ((IlT)component).o(setting);
            if (component is IlW) return ((IlW)component).p(setting);
            if (component is IlK) return ((IlK)component).i(setting);
            if (component is IlS) return ((IlS)component).o(setting);
            if (component is Ilx) return ((Ilx)component).A(setting);
            if (component is Ile) return ((Ile)component).M(setting);
            if (component is IlY) return ((IlY)component).X(setting);
            if (component is vA) return ((vA)component).r(setting);
            if (component is Ilp) return ((Ilp)component).p(setting);
            if (component is vB) return ((vB)component).u(setting);
            if (component is Ilz) return ((Ilz)component).D(setting);
            if (component is ISU) return ((ISU)component).w(setting);
            if (component is ISv) return ((ISv)component).F(setting);
            if (component is ISI) return ((ISI)component).D(setting);
            if (component is IST) return ((IST)component).e(setting);
            if (component is ISr) return ((ISr)component).u(setting);
            if (component is ISW) return ((ISW)component).p(setting);
            if (component is ISK) return ((ISK)component).i(setting);
            if (component is ISS) return ((ISS)component).h(setting);
            if (component is ISx) return ((ISx)component).r(setting);
            if (component is ISe) return ((ISe)component).D(setting);
            if (component is ISG) return ((ISG)component).s(setting);
            if (component is IJU) return ((IJU)component).e(setting);
            if (component is IJv) return ((IJv)component).t(setting);
            if (component is IJA) return ((IJA)component).k(setting);
            if (component is IJI) return ((IJI)component).j(setting);
            if (component is IJT) return ((IJT)component).D(setting);
            if (component is IJr) return ((IJr)component).G(setting);
            if (component is Qxv) return ((Qxv)component).fe(setting);
            if (component is IJW) return ((IJW)component).L(setting);
            if (component is IJK) return ((IJK)component).L(setting);
            if (component is IJS) return ((IJS)component).k(setting);
            if (component is IJx) return ((IJx)component).L(setting);
            if (component is IJe) return ((IJe)component).A(setting);
            if (component is IJY) return ((IJY)component).X(setting);
            if (component is HG) return ((HG)component).P(setting);
            if (component is IJG) return ((IJG)component).s(setting);
            if (component is IxU) return ((IxU)component).A(setting);
            if (component is Ixv) return ((Ixv)component).q(setting);
            if (component is IxA) return ((IxA)component).r(setting);
            if (component is IxI) return ((IxI)component).u(setting);
            if (component is IxT) return ((IxT)component).q(setting);
            if (component is vN) return ((vN)component).r(setting);
            if (component is Ixr) return ((Ixr)component).t(setting);
            if (component is IxW) return ((IxW)component).b(setting);
            if (component is IxK) return ((IxK)component).A(setting);
            if (component is IxS) return ((IxS)component).X(setting);
            if (component is vS) return ((vS)component).M(setting);
            if (component is Ixx) return ((Ixx)component).i(setting);
            if (component is Ixe) return ((Ixe)component).w(setting);
            if (component is IxY) return ((IxY)component).F(setting);
            if (component is IxG) return ((IxG)component).A(setting);
            if (component is IcU) return ((IcU)component).c(setting);
            if (component is Icv) return ((Icv)component).X(setting);
            if (component is IcA) return ((IcA)component).A(setting);
            if (component is IcI) return ((IcI)component).F(setting);
            if (component is IcT) return ((IcT)component).i(setting);
            if (component is Icr) return ((Icr)component).q(setting);
            if (component is IcW) return ((IcW)component).A(setting);
            if (component is IcK) return ((IcK)component).i(setting);
            if (component is IcS) return ((IcS)component).X(setting);
            if (component is Icx) return ((Icx)component).r(setting);
            if (component is Icc) return ((Icc)component).lZ(setting);
            if (component is IcF) return ((IcF)component).A(setting);
            if (component is Icp) return ((Icp)component).X(setting);
            if (component is vx) return ((vx)component).D(setting);
            if (component is Icz) return ((Icz)component).h(setting);
            if (component is IeH) return ((IeH)component).j(setting);
            if (component is IeQ) return ((IeQ)component).c(setting);
            // A null component fails every `is` test and reaches this throw. String concatenation
            // turns the null into empty text, so the message then reads "Object  is not a
            // configurable component".
            throw new System.Exception("Object " + component + " is not a configurable component");
        }
        /// <summary>
        /// Gives one certificate string to the matching type's method and returns nothing. The
        /// routine below calls it first, inside a try block, so a component missing from this list
        /// shows up there as a logged failure rather than a thrown error.
        /// </summary>
        public static void h(object component, string certificate)
        {
            // Same first-match-wins order as the setting dispatcher. The set of types is identical
            // to the store dispatcher's, in the same order, and any type outside it, null
            // included, ends in the exception at the bottom of the chain.
            if (component is vU) ((vU)component).HM(certificate);
            else if (component is vO) ((vO)component).F(certificate);
            else if (component is ISA) ((ISA)component).t(certificate);
            else if (component is Ilv) ((Ilv)component).r(certificate);
            else if (component is INY) ((INY)component).k(certificate);
            else if (component is ING) ((ING)component).i(certificate);
            else if (component is Ilr) ((Ilr)component).c(certificate);
            else if (component is ISY) ((ISY)component).X(certificate);
            else if (component is INI) ((INI)component).s(certificate);
            else if (component is INT) ((INT)component).i(certificate);
            else if (component is INr) ((INr)component).w(certificate);
            else if (component is INW) ((INW)component).q(certificate);
            else if (component is INK) ((INK)component).A(certificate);
            else if (component is INS) ((INS)component).t(certificate);
            else if (component is INe) ((INe)component).k(certificate);
            else if (component is IKU) ((IKU)component).q(certificate);
            else if (component is IKA) ((IKA)component).c(certificate);
            else if (component is IKW) ((IKW)component).A(certificate);
            else if (component is IlT) ((IlT)component).r(certificate);
            else if (component is IlW) ((IlW)component).h(certificate);
            else if (component is IST) ((IST)component).F(certificate);
            else if (component is ISW) ((ISW)component).u(certificate);
            else if (component is ISx) ((ISx)component).A(certificate);
            else if (component is IJI) ((IJI)component).s(certificate);
            else if (component is IJr) ((IJr)component).n(certificate);
            else if (component is Qxv) ((Qxv)component).fw(certificate);
            else if (component is IJW) ((IJW)component).X(certificate);
            else if (component is HG) ((HG)component).w(certificate);
            else if (component is IJG) ((IJG)component).t(certificate);
            else if (component is Ixv) ((Ixv)component).D(certificate);
            else if (component is IxI) ((IxI)component).Y(certificate);
            else if (component is vN) ((vN)component).L(certificate);
            else if (component is vS) ((vS)component).x(certificate);
            else if (component is Ixx) ((Ixx)component).q(certificate);
            else if (component is Icr) ((Icr)component).s(certificate);
            else if (component is vx) ((vx)component).b(certificate);
            else throw new System.Exception("Object " + component + " is not an SSL-enabled component");
        }
        /// <summary>
        /// Passes the four store arguments through unchanged in the same order. No argument is
        /// checked or converted here; the chosen type's method decides what storeType, store,
        /// password and subject mean.
        /// </summary>
        public static void q(object component, int storeType, string store, string password, string subject)
        {
            // Tests exactly the types the single-certificate dispatcher tests, in the same order,
            // so an object works with both or with neither.
            if (component is vU) ((vU)component).w(storeType, store, password, subject);
            else if (component is vO) ((vO)component).U(storeType, store, password, subject);
            else if (component is ISA) ((ISA)component).h(storeType, store, password, subject);
            else if (component is Ilv) ((Ilv)component).F(storeType, store, password, subject);
            else if (component is INY) ((INY)component).i(storeType, store, password, subject);
            else if (component is ING) ((ING)component).w(storeType, store, password, subject);
            else if (component is Ilr) ((Ilr)component).k(storeType, store, password, subject);
            else if (component is ISY) ((ISY)component).b(storeType, store, password, subject);
            else if (component is INI) ((INI)component).h(storeType, store, password, subject);
            else if (component is INT) ((INT)component).A(storeType, store, password, subject);
            else if (component is INr) ((INr)component).i(storeType, store, password, subject);
            else if (component is INW) ((INW)component).h(storeType, store, password, subject);
            else if (component is INK) ((INK)component).c(storeType, store, password, subject);
            else if (component is INS) ((INS)component).w(storeType, store, password, subject);
            else if (component is INe) ((INe)component).k(storeType, store, password, subject);
            else if (component is IKU) ((IKU)component).i(storeType, store, password, subject);
            else if (component is IKA) ((IKA)component).i(storeType, store, password, subject);
            else if (component is IKW) ((IKW)component).F(storeType, store, password, subject);
            else if (component is IlT) ((IlT)component).F(storeType, store, password, subject);
            else if (component is IlW) ((IlW)component).t(storeType, store, password, subject);
            else if (component is IST) ((IST)component).s(storeType, store, password, subject);
            else if (component is ISW) ((ISW)component).t(storeType, store, password, subject);
            else if (component is ISx) ((ISx)component).X(storeType, store, password, subject);
            else if (component is IJI) ((IJI)component).w(storeType, store, password, subject);
            else if (component is IJr) ((IJr)component).A(storeType, store, password, subject);
            else if (component is Qxv) ((Qxv)component).c(storeType, store, password, subject);
            else if (component is IJW) ((IJW)component).r(storeType, store, password, subject);
            else if (component is HG) ((HG)component).M(storeType, store, password, subject);
            else if (component is IJG) ((IJG)component).A(storeType, store, password, subject);
            else if (component is Ixv) ((Ixv)component).i(storeType, store, password, subject);
            else if (component is IxI) ((IxI)component).k(storeType, store, password, subject);
            else if (component is vN) ((vN)component).m(storeType, store, password, subject);
            else if (component is vS) ((vS)component).U(storeType, store, password, subject);
            else if (component is Ixx) ((Ixx)component).r(storeType, store, password, subject);
            else if (component is Icr) ((Icr)component).F(storeType, store, password, subject);
            else if (component is vx) ((vx)component).M(storeType, store, password, subject);
            else throw new System.Exception("Object " + component + " is not an SSL-enabled component");
        }
        /// <summary>
        /// Applies a server certificate to a component in up to three steps and never rethrows what
        /// those steps raise. The calls to rH that sit before the try blocks are not guarded, so
        /// their exceptions still reach the caller. The log may be null, and then failures pass
        /// silently. Example: for an INA component, the first two steps throw "not an SSL-enabled
        /// component" and are logged, and the setting step can still succeed.
        /// </summary>
        public static void e(object component, string certificate, OB log)
        {
            // When rH.Le returns true the component is left untouched, and none of the three steps
            // runs.
            if (rH.Le(certificate))
            {
                return;
            }
            // When rH.Dm matches the input against "*", both loading steps are skipped and only
            // the setting step at the end runs.
            bool acceptAny = rH.Dm("*", certificate);
            bool loaded = false;
            if (!acceptAny)
            {
                // The certificate-value dispatcher is tried only when rH.t accepts the input;
                // otherwise control goes straight to the store fallback.
                if (rH.t(certificate))
                {
                    try
                    {
                        // If the dispatcher throws, the next line is skipped and loaded stays
                        // false, so the store fallback runs next.
                        h(component, certificate);
                        loaded = true;
                    }
                    catch (System.Exception ex)
                    {
                        // Every catch block here checks the log first, so a null log just drops
                        // the failure.
                        if (log != null)
                        {
                            // Logged at level 4 under TW.atm, with rH.sF(ex) filling the single
                            // placeholder; each of the three steps uses its own message prefix so
                            // the failing step can be told apart.
                            log.S(4, TW.atm, "SSLServerCert File: {0}", new object[] { rH.sF(ex) });
                        }
                    }
                }
                // Reached when rH.t rejected the input or the value dispatcher threw; a value that
                // loaded skips the store step entirely.
                if (!loaded)
                {
                    try
                    {
                        // The store argument is rH.e applied to the input with false, and
                        // storeType 9, an empty password and subject "*" are fixed. So the
                        // caller's input only ever fills the store slot.
                        q(component, 9, rH.e(certificate, false), "", "*");
                    }
                    catch (System.Exception ex)
                    {
                        if (log != null)
                        {
                            log.S(4, TW.atm, "SSLServerCert Encoded: {0}", new object[] { rH.sF(ex) });
                        }
                    }
                }
            }
            // Runs whenever the early return was not taken, whether or not a loading step
            // succeeded and whatever rH.Dm returned.
            try
            {
                // The setting is built as "SSLServerCACerts=" followed by the same rH.e output
                // that the store step uses, and goes through the setting dispatcher. The returned
                // string is discarded. A component outside that dispatcher's list throws there,
                // and the catch below logs it.
                s(component, "SSLServerCACerts=" + rH.e(certificate, false));
            }
            catch (System.Exception ex)
            {
                if (log != null)
                {
                    log.S(4, TW.atm, "SSLServerCACert: {0}", new object[] { rH.sF(ex) });
                }
            }
        }
        /// <summary>
        /// Returns whatever the static Ad.k holds when the call is made, reading it afresh on each
        /// call.
        /// </summary>
        public static AA r(QdM source)
        {
            AA result = Ad.k;
            return result;
        }
        /// <summary>
        /// Works the same way as the QdM overload above: the result is the value of Ad.k at the
        /// time of the call.
        /// </summary>
        public static AA e(SA source)
        {
            AA result = Ad.k;
            return result;
        }
    }
}
