/*
 * Holds process-wide conversion and logging settings in static fields, and as an instance carries
 * one statement's parameters, flags and rso. l sets up the two conversion services once per
 * process, and J returns them, null until l has run. g decides whether logging is on by setting
 * logFile, and d, F and r write only while it is set. ns finds a parameter by name in the
 * instance's parameter block.
 */
using System;
using draleRex;

namespace draleRex {
   internal class RED : RJt {

      private static Ei defaultConversion;   // cached conversion service
      private static Ei alternateConversion; // cached conversion service
      private static string logFile;

      private RFQ parameters;
      private REw rso;
      private int flags;

      public static Ei J(bool useDefault) {
         var service = useDefault ? defaultConversion : alternateConversion;
         return service;
      }

      public static void l(UC session) {
         // Only the first call has any effect, so later sessions never change the services.
         if (defaultConversion != null)
            return;
         if (session is PV) {
            defaultConversion = ((PV)session).bb();
            alternateConversion = ((PV)session).bi();
         }
         else {
            System.Globalization.CultureInfo culture;
            // Both variables hold the same CultureInfo, so both services are bound to the current
            // culture.
            System.Globalization.CultureInfo userCulture = (culture = System.Globalization.CultureInfo.CurrentCulture);
            defaultConversion = Ei.i.F();
            defaultConversion.b(false);
            alternateConversion = Ei.i.F();
            alternateConversion.b(false);
            defaultConversion.V(culture);
            // Both services get the same two boolean options, each read from the session and
            // treated as false when missing or unreadable.
            defaultConversion.q(o(session, "replaceinvaliddateswithnull"));
            defaultConversion.o(o(session, "convertdatetimetogmt"));
            alternateConversion.V(userCulture);
            alternateConversion.q(o(session, "replaceinvaliddateswithnull"));
            alternateConversion.o(o(session, "convertdatetimetogmt"));
         }
      }

      public static void g(UC session) {
         // PV sessions supply the verbosity directly; other sessions parse the Verbosity option,
         // which falls back to 0.
         int verbosity = (session is PV) ? ((PV)session).bl() : V(session, "Verbosity");
         string file = session.Lv("logfile");
         file = !string.IsNullOrEmpty(file) ? file : null;
         // Logging needs both a non-empty logfile option and verbosity of at least 5; for example,
         // verbosity 4 with a file set leaves logging off.
         logFile = verbosity >= RED.logVerbosity ? file : null;
      }

      public static bool d() {
         bool enabled = ((RED.logFile != null));
         return enabled;
      }

      public static void F(string message, int level) {
         if (!d())
            return;
         KL.N(logFile).A(level, message);
      }

      public static void r(string message) {
         // Messages sent through r are logged at level 6.
         F(message, 6);
      }

      private static bool o(UC session, string option) {
         try {
            // A missing or unparseable value yields the default false, and any exception raised
            // while reading also gives false.
            return LE.J(session.Lv(option), false);
         }
         catch (Exception) {
            return false; // option may be missing
         }
      }

      private static int V(UC session, string option) {
         try {
            return LE.C(session.Lv(option), 0); // default
         }
         catch (Exception) {
            return 0;
         }
      }

      public RED(RFQ parameterBlock, int parameterFlags, REw rsoInfo) {
         rso = rsoInfo;
         parameters = parameterBlock;
         flags = parameterFlags;
      }

      //
      // --- getter / setter ---
      //
      public REw cQ() {
         REw result = rso;
         return result;
      }

      public RFQ cP() {
         RFQ result = parameters;
         return result;
      }

      public int cZ() {
         int result = flags;
         return result;
      }

      //
      // --- queries ---
      //
      public RFP ns(string name) {
         RFQ block = cP();
         // With no parameters, only flags accepted by hB.k let the lookup succeed; anything else
         // throws.
         if (block == null || block.get_Count() == 0) {
            if (hB.k(flags))
               return new RFP(name, 16, "0"); // no parameters, presence as flag is enough
            throw new System.Exception("Parameters not assigned");
         }
         // Because && binds tighter than ||, a leading '@' is stripped at any length, but a
         // leading '?' only when the name has more than one character; the same rule applies to
         // stored names below.
         if ((name[0] == '@') || (name[0] == '?') && name.Length > 1) {
            name = RxL.o(name, 1); // without the leading @ / ?
         }
         oD<RFP> entries = block.r();
         try {
            while (entries.MoveNext()) {
               RFP parameter = entries.get_Current();
               String parameterName = parameter.F();
               if ((parameterName[0] == '@') || (parameterName[0] == '?') && parameterName.Length > 1) {
                  parameterName = RxL.o(parameterName, 1); // without the leading @ / ?
               }
               // Both names are compared after stripping, and the first parameter that matches is
               // returned.
               if (RwD.o(name, parameterName))
                  return parameter;
            }
         }
         finally {
            if (entries != null) {
               ((System.IDisposable)entries).Dispose();
            }
         }
         throw new System.Exception("Parameter '" + name + "' not found");
      }

      // verbosity >= 5 means logging
      private static int logVerbosity = 5;
   }
}
