/*
 * RP forwards generic operations to many component types, picking the target method by testing the
 * object's runtime type against a fixed chain of classes. It has three dispatchers: one passes a
 * setting string and returns the component's reply, one loads a certificate file, and one loads a
 * certificate from a store. The three-argument Y combines them to configure a server certificate.
 * It tries the file dispatcher, falls back to the store dispatcher, and then always tries to set
 * CA certificates through the setting forwarder, logging each failure instead of rethrowing. All
 * members are static and share no state, so calls may come in any order.
 */
using System;

namespace fn240G
{
  /// <summary>
  /// The class has no fields, so each method's outcome depends only on its arguments and on the
  /// components they reach.
  /// </summary>
  class RP
  {
    /// <summary>
    /// Forwards a setting string to the type-specific method of a component and returns that
    /// method's string result unchanged. The combined loader below uses it with a
    /// "SSLServerCACerts=" string, and its type list is wider than either certificate dispatcher's.
    /// </summary>
    public static string e(object component, string setting)
    {
      // Every branch assigns this or throws, so it is always set by the time of the return.
      string result;
      // The first matching `is` test wins, so a class deriving from a type listed earlier would be
      // routed to the earlier branch. A new component type needs a branch here, and branches in Y
      // and E as well if it should accept certificates through the combined loader.
      if (component is MN)
      {
        result = ((MN)component).dl(setting);
      }
      else if (component is Mb)
      {
        result = ((Mb)component).J(setting);
      }
      else if (component is AED)
      {
        result = ((AED)component).g(setting);
      }
      else if (component is AbL)
      {
        result = ((AbL)component).R(setting);
      }
      else if (component is AAu)
      {
        result = ((AAu)component).A(setting);
      }
      else if (component is AAK)
      {
        result = ((AAK)component).U(setting);
      }
      else if (component is AEM)
      {
        result = ((AEM)component).A(setting);
      }
      else if (component is ATJ)
      {
        result = ((ATJ)component).l(setting);
      }
      else if (component is PELBEDOR)
      {
        result = ((PELBEDOR)component).w(setting);
      }
      else if (component is AOX)
      {
        result = ((AOX)component).g(setting);
      }
      else if (component is AAN)
      {
        result = ((AAN)component).U(setting);
      }
      else if (component is AAM)
      {
        result = ((AAM)component).t(setting);
      }
      else if (component is AAR)
      {
        result = ((AAR)component).p(setting);
      }
      else if (component is AAA)
      {
        result = ((AAA)component).g(setting);
      }
      else if (component is AAE)
      {
        result = ((AAE)component).R(setting);
      }
      else if (component is AAP)
      {
        result = ((AAP)component).R(setting);
      }
      else if (component is AAv)
      {
        result = ((AAv)component).A(setting);
      }
      else if (component is AAw)
      {
        result = ((AAw)component).b(setting);
      }
      else if (component is AAL)
      {
        result = ((AAL)component).g(setting);
      }
      else if (component is AAc)
      {
        result = ((AAc)component).c(setting);
      }
      else if (component is AAS)
      {
        result = ((AAS)component).l(setting);
      }
      else if (component is AAX)
      {
        result = ((AAX)component).U(setting);
      }
      else if (component is AbN)
      {
        result = ((AbN)component).U(setting);
      }
      else if (component is AbM)
      {
        result = ((AbM)component).A(setting);
      }
      else if (component is AbR)
      {
        result = ((AbR)component).o(setting);
      }
      else if (component is AbA)
      {
        result = ((AbA)component).F(setting);
      }
      else if (component is AbE)
      {
        result = ((AbE)component).Y(setting);
      }
      else if (component is AbP)
      {
        result = ((AbP)component).p(setting);
      }
      else if (component is Abv)
      {
        result = ((Abv)component).LTW(setting);
      }
      else if (component is Abu)
      {
        result = ((Abu)component).q(setting);
      }
      else if (component is AbK)
      {
        result = ((AbK)component).N(setting);
      }
      else if (component is Abw)
      {
        result = ((Abw)component).s(setting);
      }
      else if (component is AbS)
      {
        result = ((AbS)component).R(setting);
      }
      else if (component is AbX)
      {
        result = ((AbX)component).U(setting);
      }
      else if (component is AEN)
      {
        result = ((AEN)component).o(setting);
      }
      else if (component is AER)
      {
        result = ((AER)component).Y(setting);
      }
      else if (component is AEA)
      {
        result = ((AEA)component).m(setting);
      }
      else if (component is AEE)
      {
        result = ((AEE)component).R(setting);
      }
      else if (component is AEP)
      {
        result = ((AEP)component).K(setting);
      }
      else if (component is AEv)
      {
        result = ((AEv)component).LTW(setting);
      }
      else if (component is AEu)
      {
        result = ((AEu)component).R(setting);
      }
      else if (component is MR)
      {
        result = ((MR)component).l(setting);
      }
      else if (component is AEJ)
      {
        result = ((AEJ)component).H(setting);
      }
      else if (component is MT)
      {
        result = ((MT)component).t(setting);
      }
      else if (component is AEF)
      {
        result = ((AEF)component).J(setting);
      }
      else if (component is AEw)
      {
        result = ((AEw)component).w(setting);
      }
      else if (component is AEL)
      {
        result = ((AEL)component).U(setting);
      }
      else if (component is AEz)
      {
        result = ((AEz)component).N(setting);
      }
      else if (component is ATi)
      {
        result = ((ATi)component).t(setting);
      }
      else if (component is ATg)
      {
        result = ((ATg)component).F(setting);
      }
      else if (component is ATO)
      {
        result = ((ATO)component).q(setting);
      }
      else if (component is ATb)
      {
        result = ((ATb)component).l(setting);
      }
      else if (component is ATT)
      {
        result = ((ATT)component).A(setting);
      }
      else if (component is ATq)
      {
        result = ((ATq)component).R(setting);
      }
      else if (component is ATH)
      {
        result = ((ATH)component).A(setting);
      }
      else if (component is ATF)
      {
        result = ((ATF)component).V(setting);
      }
      else if (component is ATy)
      {
        result = ((ATy)component).g(setting);
      }
      else if (component is ATc)
      {
        result = ((ATc)component).N(setting);
      }
      else if (component is ATD)
      {
        result = ((ATD)component).m(setting);
      }
      else if (component is ATz)
      {
        result = ((ATz)component).s(setting);
      }
      else if (component is APi)
      {
        result = ((APi)component).g(setting);
      }
      else if (component is APg)
      {
        result = ((APg)component).b(setting);
      }
      else if (component is gwJ)
      {
        result = ((gwJ)component).yZ(setting);
      }
      else if (component is APO)
      {
        result = ((APO)component).l(setting);
      }
      else if (component is APb)
      {
        result = ((APb)component).b(setting);
      }
      else if (component is APT)
      {
        result = ((APT)component).e(setting);
      }
      else if (component is APq)
      {
        result = ((APq)component).D(setting);
      }
      else if (component is APH)
      {
        result = ((APH)component).p(setting);
      }
      else if (component is APJ)
      {
        result = ((APJ)component).Y(setting);
      }
      else if (component is iX)
      {
        result = ((iX)component).E(setting);
      }
      else if (component is APF)
      {
        result = ((APF)component).p(setting);
      }
      else if (component is APy)
      {
        result = ((APy)component).p(setting);
      }
      else if (component is APc)
      {
        result = ((APc)component).w(setting);
      }
      else if (component is APD)
      {
        result = ((APD)component).R(setting);
      }
      else if (component is APz)
      {
        result = ((APz)component).b(setting);
      }
      else if (component is Aqi)
      {
        result = ((Aqi)component).U(setting);
      }
      else if (component is MH)
      {
        result = ((MH)component).D(setting);
      }
      else if (component is Aqg)
      {
        result = ((Aqg)component).m(setting);
      }
      else if (component is AqO)
      {
        result = ((AqO)component).s(setting);
      }
      else if (component is Aqb)
      {
        result = ((Aqb)component).J(setting);
      }
      else if (component is AqT)
      {
        result = ((AqT)component).U(setting);
      }
      else if (component is MK)
      {
        result = ((MK)component).l(setting);
      }
      else if (component is Aqq)
      {
        result = ((Aqq)component).s(setting);
      }
      else if (component is AqH)
      {
        result = ((AqH)component).i(setting);
      }
      else if (component is AqJ)
      {
        result = ((AqJ)component).c(setting);
      }
      else if (component is AqF)
      {
        result = ((AqF)component).V(setting);
      }
      else if (component is Aqy)
      {
        result = ((Aqy)component).U(setting);
      }
      else if (component is Aqc)
      {
        result = ((Aqc)component).x(setting);
      }
      else if (component is AqD)
      {
        result = ((AqD)component).K(setting);
      }
      else if (component is Aqz)
      {
        result = ((Aqz)component).R(setting);
      }
      else if (component is Avi)
      {
        result = ((Avi)component).e(setting);
      }
      else if (component is Avg)
      {
        result = ((Avg)component).A(setting);
      }
      else if (component is AvO)
      {
        result = ((AvO)component).J(setting);
      }
      else if (component is Avb)
      {
        result = ((Avb)component).R(setting);
      }
      else if (component is AvT)
      {
        result = ((AvT)component).i(setting);
      }
      else if (component is Avq)
      {
        result = ((Avq)component).s(setting);
      }
      else if (component is Avv)
      {
        result = ((Avv)component).ld(setting);
      }
      else if (component is Avu)
      {
        result = ((Avu)component).m(setting);
      }
      else if (component is AvK)
      {
        result = ((AvK)component).D(setting);
      }
      else if (component is Mw)
      {
        result = ((Mw)component).Y(setting);
      }
      else if (component is Avw)
      {
        result = ((Avw)component).w(setting);
      }
      else if (component is AvL)
      {
        result = ((AvL)component).N(setting);
      }
      else if (component is AvS)
      {
        result = ((AvS)component).R(setting);
      }
      else
      {
        // A null component fails every `is` test and lands here; string concatenation turns null
        // into an empty string, so the message reads "Object  is not a configurable component".
        throw new Exception("Object " + component + " is not a configurable component");
      }
      // The component's reply is passed back without any check, so a null or empty reply reaches
      // the caller as is.
      return result;
    }
    /// <summary>
    /// Loads a server certificate from a file into an SSL-capable component. This list is shorter
    /// than the one in the setting forwarder. A type handled there but not here (PELBEDOR, for example)
    /// throws, and the caller at 748 turns that throw into a logged failure.
    /// </summary>
    public static void Y(object component, string certificateFile)
    {
      // This chain and the one in E test the same types in the same order. A component that can
      // load a certificate file can therefore also be given a certificate from a store.
      if (component is MN)
      {
        ((MN)component).dk(certificateFile);
      }
      else if (component is Mb)
      {
        ((Mb)component).a(certificateFile);
      }
      else if (component is AED)
      {
        ((AED)component).i(certificateFile);
      }
      else if (component is AbL)
      {
        ((AbL)component).N(certificateFile);
      }
      else if (component is AAu)
      {
        ((AAu)component).c(certificateFile);
      }
      else if (component is AAK)
      {
        ((AAK)component).V(certificateFile);
      }
      else if (component is AEM)
      {
        ((AEM)component).c(certificateFile);
      }
      else if (component is ATJ)
      {
        ((ATJ)component).U(certificateFile);
      }
      else if (component is AOX)
      {
        ((AOX)component).D(certificateFile);
      }
      else if (component is AAN)
      {
        ((AAN)component).R(certificateFile);
      }
      else if (component is AAM)
      {
        ((AAM)component).Y(certificateFile);
      }
      else if (component is AAR)
      {
        ((AAR)component).c(certificateFile);
      }
      else if (component is AAA)
      {
        ((AAA)component).i(certificateFile);
      }
      else if (component is AAE)
      {
        ((AAE)component).F(certificateFile);
      }
      else if (component is AAv)
      {
        ((AAv)component).i(certificateFile);
      }
      else if (component is AAw)
      {
        ((AAw)component).w(certificateFile);
      }
      else if (component is AAS)
      {
        ((AAS)component).U(certificateFile);
      }
      else if (component is AbR)
      {
        ((AbR)component).J(certificateFile);
      }
      else if (component is AEN)
      {
        ((AEN)component).s(certificateFile);
      }
      else if (component is AER)
      {
        ((AER)component).A(certificateFile);
      }
      else if (component is ATi)
      {
        ((ATi)component).p(certificateFile);
      }
      else if (component is ATO)
      {
        ((ATO)component).i(certificateFile);
      }
      else if (component is ATq)
      {
        ((ATq)component).N(certificateFile);
      }
      else if (component is ATz)
      {
        ((ATz)component).x(certificateFile);
      }
      else if (component is APg)
      {
        ((APg)component).V(certificateFile);
      }
      else if (component is gwJ)
      {
        ((gwJ)component).yK(certificateFile);
      }
      else if (component is APO)
      {
        ((APO)component).U(certificateFile);
      }
      else if (component is iX)
      {
        ((iX)component).m(certificateFile);
      }
      else if (component is APF)
      {
        ((APF)component).c(certificateFile);
      }
      else if (component is APc)
      {
        ((APc)component).q(certificateFile);
      }
      else if (component is APz)
      {
        ((APz)component).m(certificateFile);
      }
      else if (component is MH)
      {
        ((MH)component).F(certificateFile);
      }
      else if (component is MK)
      {
        ((MK)component).U(certificateFile);
      }
      else if (component is Aqq)
      {
        ((Aqq)component).g(certificateFile);
      }
      else if (component is Avg)
      {
        ((Avg)component).c(certificateFile);
      }
      else if (component is Mw)
      {
        ((Mw)component).e(certificateFile);
      }
      else
      {
        // E uses the same message text. In the combined loader, the log labels "SSLServerCert
        // File" and "SSLServerCert Encoded" tell the two failures apart.
        throw new Exception("Object " + component + " is not an SSL-enabled component");
      }
    }
    /// <summary>
    /// Passes the store type, store, password and subject unchanged to the component's
    /// four-argument certificate method and checks none of them here. The combined loader calls it
    /// with store type 9, an empty password and subject "*".
    /// </summary>
    public static void E(object component, int storeType, string store, string password, string subject)
    {
      // As in the other dispatchers, a null component matches no branch and reaches the throw at
      // the end.
      if (component is MN)
      {
        ((MN)component).s(storeType, store, password, subject);
      }
      else if (component is Mb)
      {
        ((Mb)component).e(storeType, store, password, subject);
      }
      else if (component is AED)
      {
        ((AED)component).i(storeType, store, password, subject);
      }
      else if (component is AbL)
      {
        ((AbL)component).m(storeType, store, password, subject);
      }
      else if (component is AAu)
      {
        ((AAu)component).l(storeType, store, password, subject);
      }
      else if (component is AAK)
      {
        ((AAK)component).e(storeType, store, password, subject);
      }
      else if (component is AEM)
      {
        ((AEM)component).s(storeType, store, password, subject);
      }
      else if (component is ATJ)
      {
        ((ATJ)component).A(storeType, store, password, subject);
      }
      else if (component is AOX)
      {
        ((AOX)component).U(storeType, store, password, subject);
      }
      else if (component is AAN)
      {
        ((AAN)component).o(storeType, store, password, subject);
      }
      else if (component is AAM)
      {
        ((AAM)component).e(storeType, store, password, subject);
      }
      else if (component is AAR)
      {
        ((AAR)component).U(storeType, store, password, subject);
      }
      else if (component is AAA)
      {
        ((AAA)component).U(storeType, store, password, subject);
      }
      else if (component is AAE)
      {
        ((AAE)component).A(storeType, store, password, subject);
      }
      else if (component is AAv)
      {
        ((AAv)component).l(storeType, store, password, subject);
      }
      else if (component is AAw)
      {
        ((AAw)component).m(storeType, store, password, subject);
      }
      else if (component is AAS)
      {
        ((AAS)component).N(storeType, store, password, subject);
      }
      else if (component is AbR)
      {
        ((AbR)component).U(storeType, store, password, subject);
      }
      else if (component is AEN)
      {
        ((AEN)component).V(storeType, store, password, subject);
      }
      else if (component is AER)
      {
        ((AER)component).J(storeType, store, password, subject);
      }
      else if (component is ATi)
      {
        ((ATi)component).J(storeType, store, password, subject);
      }
      else if (component is ATO)
      {
        ((ATO)component).V(storeType, store, password, subject);
      }
      else if (component is ATq)
      {
        ((ATq)component).x(storeType, store, password, subject);
      }
      else if (component is ATz)
      {
        ((ATz)component).w(storeType, store, password, subject);
      }
      else if (component is APg)
      {
        ((APg)component).R(storeType, store, password, subject);
      }
      else if (component is gwJ)
      {
        ((gwJ)component).e(storeType, store, password, subject);
      }
      else if (component is APO)
      {
        ((APO)component).w(storeType, store, password, subject);
      }
      else if (component is iX)
      {
        ((iX)component).L(storeType, store, password, subject);
      }
      else if (component is APF)
      {
        ((APF)component).c(storeType, store, password, subject);
      }
      else if (component is APc)
      {
        ((APc)component).U(storeType, store, password, subject);
      }
      else if (component is APz)
      {
        ((APz)component).m(storeType, store, password, subject);
      }
      else if (component is MH)
      {
        ((MH)component).F(storeType, store, password, subject);
      }
      else if (component is MK)
      {
        ((MK)component).s(storeType, store, password, subject);
      }
      else if (component is Aqq)
      {
        ((Aqq)component).U(storeType, store, password, subject);
      }
      else if (component is Avg)
      {
        ((Avg)component).jL(storeType, store, password, subject);
      }
      else if (component is Mw)
      {
        ((Mw)component).r(storeType, store, password, subject);
      }
      else
      {
        // Any type missing from this chain throws here. In the combined loader that throw is
        // caught and logged, not propagated.
        throw new Exception("Object " + component + " is not an SSL-enabled component");
      }
    }
    /// <summary>
    /// Applies a server certificate value to a component in up to three independent steps: load
    /// from a file, load as an encoded store entry, and set CA certificates. Each step is wrapped
    /// in its own try block. A failure is logged through logger when one is given and never stops
    /// the later steps.
    /// </summary>
    public static void Y(object component, string serverCert, bT logger)
    {
      // When Pi.hF rejects serverCert, the method leaves the component untouched and logs nothing.
      if (!Pi.hF(serverCert))
      {
        // Returning here also skips the CA-certificate step, which otherwise runs in every case.
        return;
      }
      // acceptAny only decides whether the two server-certificate steps run; the CA-certificate
      // step after them runs whatever its value.
      bool acceptAny = Pi.ln("*", serverCert);
      // Stays false unless the file load below completes without throwing, and it alone decides
      // whether the encoded fallback runs.
      bool loadedFromFile = false;
      // When acceptAny is true, neither certificate dispatcher is called and control goes straight
      // to the CA-certificate step.
      if (!acceptAny)
      {
        // The file attempt is made only when Pi.N accepts serverCert; otherwise control falls
        // through to the encoded fallback with loadedFromFile still false.
        if (Pi.N(serverCert))
        {
          try
          {
            // Overload resolution picks the two-argument Y(object, string) certificate-file
            // dispatcher, so this is not a recursive call.
            RP.Y(component, serverCert);
            // Set only after Y returns normally; if Y throws, this line is skipped and the
            // fallback below runs.
            loadedFromFile = true;
          }
          catch (Exception ex)
          {
            // With a null logger the exception is swallowed silently, and the method goes on to
            // the next step.
            if (logger != null)
            {
              // Pi.JR turns the caught exception into the single format argument. Level 4 and Ev.S
              // are passed as given.
              logger.S(4, Ev.S, "SSLServerCert File: {0}", new object[]
              {
                Pi.JR(ex)
              });
            }
          }
        }
        // Reached both when Pi.N rejected serverCert and when the file load threw. For a PELBEDOR
        // component, say, the file load throws and is logged. Then this fallback also throws,
        // because E lacks PELBEDOR too, and is logged. The CA step still succeeds, since the
        // setting forwarder handles PELBEDOR.
        if (!loadedFromFile)
        {
          try
          {
            // Hands the value from Pi.ll(serverCert, false) to the store dispatcher with store
            // type 9, an empty password and subject "*".
            RP.E(component, 9, Pi.ll(serverCert, false), "", "*");
          }
          catch (Exception ex)
          {
            // A failure here is only logged, so a component may end up with no server certificate
            // while the method still returns normally.
            if (logger != null)
            {
              // The label differs from the file step's so the two failures can be told apart in
              // the log.
              logger.S(4, Ev.S, "SSLServerCert Encoded: {0}", new object[]
              {
                Pi.JR(ex)
              });
            }
          }
        }
      }
      // Runs whether or not acceptAny was set and whatever happened in the steps above.
      try
      {
        // Builds a "SSLServerCACerts=" setting string from the same Pi.ll(serverCert, false) call
        // used in the fallback. It goes through the setting forwarder, which accepts more
        // component types than the certificate dispatchers.
        RP.e(component, "SSLServerCACerts=" + Pi.ll(serverCert, false));
      }
      catch (Exception ex)
      {
        // As in the other catch blocks, nothing is rethrown, so a caller cannot learn from this
        // method whether any step took effect.
        if (logger != null)
        {
          logger.S(4, Ev.S, "SSLServerCACert: {0}", new object[]
          {
            Pi.JR(ex)
          });
        }
      }
    }
    /// <summary>
    /// Returns whatever RO.T holds when called. The source argument is never read, so any value,
    /// including null, gives the same result.
    /// </summary>
    public static RR c(gOX source)
    {
      RR result = RO.T;
      return result;
    }
    /// <summary>
    /// Like the gOX overload, this hands back RO.T and never reads its KR argument.
    /// </summary>
    public static RR p(KR source)
    {
      RR result = RO.T;
      return result;
    }
  }
}
