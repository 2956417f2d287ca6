/*
 * Routes settings calls to one of many component types by testing an object's runtime type and
 * casting it to call that type's own method. GetSetting, SetSetting and SetEncodedSetting each
 * hold their own if/else chain, and each throws a plain Exception when nothing matches. GetSetting
 * recognises more types than the two setters, which share one list in the same order.
 * ConfigureCertificates combines them: it tries SetSetting, falls back to SetEncodedSetting, then
 * passes a prefixed string to GetSetting, catching each failure and logging it if a logger is
 * given. The two DefaultFor overloads return EmptySettings.K without looking at their argument,
 * and every member is static with no state kept between calls.
 */
using System;

namespace DataProvider.Metadata 
{
    /// <summary>
    /// Internal, so only code in the same assembly can call these helpers; it has no fields and
    /// every member is static.
    /// </summary>
    internal class SslConfigurator 
    {
        /// <summary>
        /// Returns whatever string the matched type's own method returns for propName, with no
        /// checking, defaulting or change of either the name or the result. Only component's
        /// runtime type picks the branch, so the same propName goes to differently named methods,
        /// such as P on FipsOptions and t on VYV.
        /// </summary>
        public static string GetSetting(
          object component,
          string propName
          ) 
        {
            // Checks run top to bottom and the first match returns, so if one listed type derives
            // from another listed type, whichever appears earlier handles it; moving a branch can
            // change which method runs. A null component fails every is test and ends at the throw
            // below.
            if(component is Ub)
            {
                return ((Ub)component).bx(propName);
            }
            else if(component is FipsOptions)
            {
                return ((FipsOptions)component).P(propName);
            }
			else if(component is VTT)
			{
				return ((VTT)component).P(propName);
			}
			else if(component is VAY)
			{
				return ((VAY)component).J(propName);
			}
			else if(component is VYV)
			{
				return ((VYV)component).t(propName);
			}
			else if(component is VYf)
			{
				return ((VYf)component).b(propName);
			}
			else if(component is VAG)
			{
				return ((VAG)component).r(propName);
			}
			else if(component is VCV)
			{
				return ((VCV)component).P(propName);
			}
			else if(component is VpT)
			{
				return ((VpT)component).K(propName);
			}
			else if(component is VpK)
			{
				return ((VpK)component).t(propName);
			}
			else if(component is Vpx)
			{
				return ((Vpx)component).V(propName);
			}
			else if(component is VpG)
			{
				return ((VpG)component).t(propName);
			}
			else if(component is VpI)
			{
				return ((VpI)component).b(propName);
			}
			else if(component is Vpj)
			{
				return ((Vpj)component).K(propName);
			}
			else if(component is VYd)
			{
				return ((VYd)component).m(propName);
			}
			else if(component is VYU)
			{
				return ((VYU)component).i(propName);
			}
			else if(component is VYN)
			{
				return ((VYN)component).P(propName);
			}
			else if(component is VYW)
			{
				return ((VYW)component).o(propName);
			}
			else if(component is VYY)
			{
				return ((VYY)component).K(propName);
			}
			else if(component is VYA)
			{
				return ((VYA)component).u(propName);
			}
			else if(component is VYT)
			{
				return ((VYT)component).i(propName);
			}
			else if(component is VYK)
			{
				return ((VYK)component).J(propName);
			}
			else if(component is VYx)
			{
				return ((VYx)component).A(propName);
			}
			else if(component is VYG)
			{
				return ((VYG)component).K(propName);
			}
			else if(component is VYI)
			{
				return ((VYI)component).J(propName);
			}
			else if(component is VYj)
			{
				return ((VYj)component).r(propName);
			}
			else if(component is VAd)
			{
				return ((VAd)component).P(propName);
			}
			else if(component is VAU)
			{
				return ((VAU)component).y(propName);
			}
			else if(component is VAN)
			{
				return ((VAN)component).r(propName);
			}
			else if(component is VAV)
			{
				return ((VAV)component).c(propName);
			}
			else if(component is VAf)
			{
				return ((VAf)component).P(propName);
			}
			else if(component is VAW)
			{
				return ((VAW)component).x(propName);
			}
			else if(component is VAT)
			{
				return ((VAT)component).S(propName);
			}
			else if(component is VAK)
			{
				return ((VAK)component).o(propName);
			}
			else if(component is VAx)
			{
				return ((VAx)component).b(propName);
			}
			else if(component is VAI)
			{
				return ((VAI)component).u(propName);
			}
			else if(component is VAj)
			{
				return ((VAj)component).K(propName);
			}
			else if(component is VTd)
			{
				return ((VTd)component).b(propName);
			}
			else if(component is VTU)
			{
				return ((VTU)component).b(propName);
			}
			else if(component is VTN)
			{
				return ((VTN)component).D(propName);
			}
			else if(component is VTV)
			{
				return ((VTV)component).W(propName);
			}
			else if(component is US)
			{
				return ((US)component).a(propName);
			}
			else if(component is VTm)
			{
				return ((VTm)component).x(propName);
			}
			else if(component is JsonStreamReader)
			{
				// JsonStreamReader, like VpT and VYU in this chain, has no branch in SetSetting or
				// SetEncodedSetting, so it can be read here but passing it to either setter
				// throws.
				return ((JsonStreamReader)component).m(propName);
			}
			else if(component is VTR)
			{
				return ((VTR)component).K(propName);
			}
			else if(component is VTW)
			{
				return ((VTW)component).y(propName);
			}
			else if(component is VTY)
			{
				return ((VTY)component).Q(propName);
			}
			else if(component is VTK)
			{
				return ((VTK)component).l(propName);
			}
			else if(component is VTx)
			{
				return ((VTx)component).o(propName);
			}
			else if(component is VTG)
			{
				return ((VTG)component).K(propName);
			}
			else if(component is VTI)
			{
				return ((VTI)component).l(propName);
			}
			else if(component is VTj)
			{
				return ((VTj)component).K(propName);
			}
			else if(component is VCd)
			{
				return ((VCd)component).K(propName);
			}
			else if(component is VCU)
			{
				return ((VCU)component).u(propName);
			}
			else if(component is VCN)
			{
				return ((VCN)component).D(propName);
			}
			else if(component is VCf)
			{
				return ((VCf)component).i(propName);
			}
			else if(component is VCW)
			{
				return ((VCW)component).F(propName);
			}
			else if(component is VCY)
			{
				return ((VCY)component).o(propName);
			}
			else if(component is VCT)
			{
				return ((VCT)component).P(propName);
			}
			else if(component is VCK)
			{
				return ((VCK)component).F(propName);
			}
			else if(component is VCx)
			{
				return ((VCx)component).o(propName);
			}
			else if(component is VCG)
			{
				return ((VCG)component).g(propName);
			}
			else if(component is lxU)
			{
				return ((lxU)component).Cg(propName);
			}
			else if(component is VCI)
			{
				return ((VCI)component).J(propName);
			}
			else if(component is VCj)
			{
				return ((VCj)component).J(propName);
			}
			else if(component is VKd)
			{
				return ((VKd)component).K(propName);
			}
			else if(component is VKU)
			{
				return ((VKU)component).g(propName);
			}
			else if(component is VKN)
			{
				return ((VKN)component).b(propName);
			}
			else if(component is VKV)
			{
				return ((VKV)component).F(propName);
			}
			else if(component is bZ)
			{
				return ((bZ)component).U(propName);
			}
			else if(component is VKf)
			{
				return ((VKf)component).P(propName);
			}
			else if(component is VKW)
			{
				return ((VKW)component).b(propName);
			}
			else if(component is VKY)
			{
				return ((VKY)component).m(propName);
			}
			else if(component is VKT)
			{
				return ((VKT)component).A(propName);
			}
			else if(component is VKK)
			{
				return ((VKK)component).K(propName);
			}
			else if(component is VKx)
			{
				return ((VKx)component).l(propName);
			}
			else if(component is UT)
			{
				return ((UT)component).U(propName);
			}
			else if(component is VKG)
			{
				return ((VKG)component).A(propName);
			}
			else if(component is VKI)
			{
				return ((VKI)component).i(propName);
			}
			else if(component is VKj)
			{
				return ((VKj)component).P(propName);
			}
			else if(component is Vod)
			{
				return ((Vod)component).K(propName);
			}
			else if(component is Uo)
			{
				return ((Uo)component).G(propName);
			}
			else if(component is VoU)
			{
				return ((VoU)component).J(propName);
			}
			else if(component is VoN)
			{
				return ((VoN)component).K(propName);
			}
			else if(component is VoV)
			{
				return ((VoV)component).A(propName);
			}
			else if(component is Vof)
			{
				return ((Vof)component).r(propName);
			}
			else if(component is VoW)
			{
				return ((VoW)component).J(propName);
			}
			else if(component is VoY)
			{
				return ((VoY)component).K(propName);
			}
			else if(component is VoT)
			{
				return ((VoT)component).y(propName);
			}
			else if(component is VoK)
			{
				return ((VoK)component).u(propName);
			}
			else if(component is Vox)
			{
				return ((Vox)component).i(propName);
			}
			else if(component is VoG)
			{
				return ((VoG)component).J(propName);
			}
			else if(component is VoI)
			{
				return ((VoI)component).b(propName);
			}
			else if(component is Voj)
			{
				return ((Voj)component).Q(propName);
			}
			else if(component is Vxd)
			{
				return ((Vxd)component).P(propName);
			}
			else if(component is VxU)
			{
				return ((VxU)component).Q(propName);
			}
			else if(component is Vxl)
			{
				return ((Vxl)component).b(propName);
			}
			else if(component is VxS)
			{
				return ((VxS)component).K(propName);
			}
			else if(component is Vxm)
			{
				return ((Vxm)component).y(propName);
			}
			else if(component is Uq)
			{
				return ((Uq)component).b(propName);
			}
			else if(component is VxR)
			{
				return ((VxR)component).E(propName);
			}
			else if(component is Vxp)
			{
				return ((Vxp)component).K(propName);
			}
			else if(component is VxA)
			{
				return ((VxA)component).u(propName);
			}
			else
            {
                // This message differs from the setters' "not an SSL-enabled component" text; for
                // a null component, string concatenation treats null as empty and yields "Object
                // is not a configurable component".
                throw new Exception("Object " + component + " is not a configurable component");
            }
		}

        /// <summary>
        /// Hands the single string to the matched type's method and returns nothing; any exception
        /// from that method passes straight to the caller. ConfigureCertificates depends on that,
        /// since a throw here is what makes it fall back to SetEncodedSetting.
        /// </summary>
        public static void SetSetting(
          object component,
          string things
          ) 
        {
			// Uses the same type list and order as SetEncodedSetting, so a component accepted by
			// one is accepted by the other; a new type needs a branch in both chains to keep them
			// in step.
			if(component is Ub)
			{
				((Ub)component).bp(things);
			}
			else if(component is FipsOptions)
			{
				((FipsOptions)component).K(things);
			}
			else if(component is VTT)
			{
				((VTT)component).J(things);
			}
			else if(component is VAY)
			{
				((VAY)component).F(things);
			}
			else if(component is VYV)
			{
				((VYV)component).Q(things);
			}
			else if(component is VYf)
			{
				((VYf)component).A(things);
			}
			else if(component is VAG)
			{
				((VAG)component).D(things);
			}
			else if(component is VCV)
			{
				((VCV)component).K(things);
			}
			else if(component is VpK)
			{
				((VpK)component).P(things);
			}
			else if(component is Vpx)
			{
				((Vpx)component).t(things);
			}
			else if(component is VpG)
			{
				((VpG)component).P(things);
			}
			else if(component is VpI)
			{
				((VpI)component).A(things);
			}
			else if(component is Vpj)
			{
				((Vpj)component).i(things);
			}
			else if(component is VYd)
			{
				((VYd)component).y(things);
			}
			else if(component is VYN)
			{
				((VYN)component).J(things);
			}
			else if(component is VYW)
			{
				((VYW)component).J(things);
			}
			else if(component is VYT)
			{
				((VYT)component).V(things);
			}
			else if(component is VYI)
			{
				((VYI)component).K(things);
			}
			else if(component is VAx)
			{
				((VAx)component).A(things);
			}
			else if(component is VAI)
			{
				((VAI)component).r(things);
			}
			else if(component is VTx)
			{
				((VTx)component).A(things);
			}
			else if(component is VTI)
			{
				((VTI)component).h(things);
			}
			else if(component is VCU)
			{
				((VCU)component).o(things);
			}
			else if(component is VCK)
			{
				((VCK)component).y(things);
			}
			else if(component is VCG)
			{
				((VCG)component).x(things);
			}
			else if(component is lxU)
			{
				((lxU)component).CD(things);
			}
			else if(component is VCI)
			{
				((VCI)component).K(things);
			}
			else if(component is bZ)
			{
				((bZ)component).b(things);
			}
			else if(component is VKf)
			{
				((VKf)component).J(things);
			}
			else if(component is VKY)
			{
				((VKY)component).y(things);
			}
			else if(component is VKK)
			{
				((VKK)component).W(things);
			}
			else if(component is UT)
			{
				((UT)component).r(things);
			}
			else if(component is Uo)
			{
				((Uo)component).F(things);
			}
			else if(component is VoU)
			{
				((VoU)component).K(things);
			}
			else if(component is VoG)
			{
				((VoG)component).K(things);
			}
			else if(component is Uq)
			{
				((Uq)component).A(things);
			}
			else
			{
				// Reached for a null component and for any type that only GetSetting's chain
				// lists.
				throw new Exception("Object " + component + " is not an SSL-enabled component");
			}
		}

        /// <summary>
        /// Passes all four arguments unchanged and in the same order to the matched type's method;
        /// nothing is validated here, so an empty certSubject or any alertLevel value goes straight
        /// through.
        /// </summary>
        public  static void SetEncodedSetting(
          object component,
          int alertLevel,
          string certStore,
          string certSubject,
          string certExpiry
          ) 
        {
			// First match wins as in the other chains; branches differ only in the target type and
			// method name.
			if(component is Ub)
			{
				((Ub)component).C(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is FipsOptions)
			{
				((FipsOptions)component).k(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VTT)
			{
				((VTT)component).g(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VAY)
			{
				((VAY)component).c(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYV)
			{
				((VYV)component).D(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYf)
			{
				((VYf)component).K(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VAG)
			{
				((VAG)component).i(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VCV)
			{
				((VCV)component).S(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VpK)
			{
				((VpK)component).D(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is Vpx)
			{
				((Vpx)component).y(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VpG)
			{
				((VpG)component).i(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VpI)
			{
				((VpI)component).y(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is Vpj)
			{
				((Vpj)component).r(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYd)
			{
				((VYd)component).Q(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYN)
			{
				((VYN)component).J(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYW)
			{
				((VYW)component).h(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYT)
			{
				((VYT)component).K(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VYI)
			{
				((VYI)component).A(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VAx)
			{
				((VAx)component).K(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VAI)
			{
				((VAI)component).x(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VTx)
			{
				((VTx)component).K(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VTI)
			{
				((VTI)component).qe(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VCU)
			{
				((VCU)component).t(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VCK)
			{
				((VCK)component).S(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VCG)
			{
				((VCG)component).D(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is lxU)
			{
				((lxU)component).t(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VCI)
			{
				((VCI)component).Q(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is bZ)
			{
				((bZ)component).R(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VKf)
			{
				((VKf)component).x(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VKY)
			{
				((VKY)component).y(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VKK)
			{
				((VKK)component).W(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is UT)
			{
				((UT)component).N(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is Uo)
			{
				((Uo)component).q(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VoU)
			{
				((VoU)component).P(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is VoG)
			{
				((VoG)component).D(alertLevel, certStore, certSubject, certExpiry);
			}
			else if(component is Uq)
			{
				((Uq)component).Q(alertLevel, certStore, certSubject, certExpiry);
			}
			else
			{
			// Same text as SetSetting's failure; ConfigureCertificates puts its own label ("File"
			// or "Encoded") on each warning, which is how the two failures are told apart in its
			// log.
			throw new Exception("Object " + component + " is not an SSL-enabled component");
			}
		}
        
        /// <summary>
        /// Feeds one configuration string through up to three steps, each in its own try block, so
        /// a failure in one step is logged when log is not null and the next step still runs;
        /// exceptions from the three dispatch calls never reach the caller. KeywordValidator.Xp and
        /// HX run outside any try, so exceptions from them do propagate.
        /// </summary>
        public  static void ConfigureCertificates(
          object component,
          string things,
          ILogger log
          ) 
        {
            // When Xp reports true for the string, nothing is configured and nothing is logged.
            if (KeywordValidator.Xp(things))
                return;

            // == on two strings compares contents in C#, so any string equal to "*" matches.
            // Example: things = "*" gives isAny true, result stays false, both setter attempts are
            // skipped and only the final GetSetting step runs.
            bool isAny = ("*" == things);
            // Set only after SetSetting returns without throwing; it is what suppresses the
            // encoded fallback.
            bool result = false;
            if (!isAny) {
                // When HX reports false the file attempt is skipped and result stays false, so the
                // encoded attempt runs next.
                if (KeywordValidator.HX(things)) {
                    // First assume it is the path to a certificate file
                    try {
                        SetSetting(component, things);
                        result = true;
                    } catch (Exception err) {
                        if (null != log)
                            log.C(4, LogLevel.Warning, "SSLServerCert File: {0}", KeywordValidator.lH(err));
                    }
                }
                // Runs when HX was false or SetSetting threw; for example, a string that HX
                // accepts but whose SetSetting call throws produces one "SSLServerCert File"
                // warning and then this attempt.
                if (!result) {
                    // Otherwise it is an encoded store
                    try {
                        // The string goes through KeywordValidator.r(things, false) before
                        // becoming certStore, and the constants 9, "" and "*" fill alertLevel,
                        // certSubject and certExpiry. Because r runs inside the try, a throw from
                        // it is also logged as an "Encoded" warning.
                        SetEncodedSetting(component, 9, KeywordValidator.r(things, false), "", "*");
                    } catch (Exception err) {
                        if (null != log)
                            log.C(4, LogLevel.Warning, "SSLServerCert Encoded: {0}", KeywordValidator.lH(err));
                    }
                }
            }

            // Finally, it must be intended as one or more CA certificates
            try {
                // Always runs once past the Xp check, whether or not an earlier step succeeded,
                // including the "*" case; its argument is the text SSLServerCACerts= followed by
                // r(things, false), and the string GetSetting returns is discarded. A component
                // type missing from GetSetting's chain shows up here as an "SSLServerCACert"
                // warning.
                GetSetting(component, "SSLServerCACerts=" + KeywordValidator.r(things, false));
            } catch (Exception err) {
                // With a null log, every failure in this method is swallowed without any record.
                if (null != log)
                    log.C(4, LogLevel.Warning, "SSLServerCACert: {0}", KeywordValidator.lH(err));
            }
        }
		
		/// <summary>
		/// Returns the value read from EmptySettings.K without reading component, so a null
		/// argument is accepted and every record gets the same result.
		/// </summary>
		public static SettingsNode DefaultFor(
		  EntityRecord component
		  )
		{
			SettingsNode ns = EmptySettings.K;
			return ns;
		}

		/// <summary>
		/// Same behaviour as the EntityRecord overload; which overload runs is fixed at compile
		/// time by the argument's static type, and the result is the same either way.
		/// </summary>
		public static SettingsNode DefaultFor(
		  ConnectionInfo component
		  ) 
		{
			SettingsNode ns = EmptySettings.K;
			return ns;
		}
    }
}
