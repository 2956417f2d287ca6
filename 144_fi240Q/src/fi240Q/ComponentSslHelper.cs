/*
 * Forwards configuration strings and server certificate settings to many component types by
 * testing the runtime type of an object argument and calling that type's own method. SetConfig,
 * SetSslServerCertFile and SetSslServerCert each walk an if/else chain of type checks and throw a
 * plain Exception when no type matches. ApplySslServerCert builds on these three: it may try the
 * file setter, falls back to the store setter, then passes the same value as an SSLServerCACerts
 * setting through SetConfig, logging and swallowing each failure. The class holds no fields, so
 * calls share no state beyond what the components themselves keep.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace fi240Q
{
    class ComponentSslHelper
    { 
        /// <summary>
        /// Returns whatever the matched component type's method returns for the setting string,
        /// which is passed through unchanged. Its chain accepts types that the two SSL setters
        /// below reject (KQF, KRB and KRO among them), so a component can take settings here and
        /// still fail certificate setup.
        /// </summary>
        public static string SetConfig(object component, string setting)
        {
			// Checks run top to bottom and the first `is` match wins, so if a listed type derives
			// from one checked earlier, it is handled by the earlier branch. Keep that in mind
			// when reordering or adding branches.
			if(component is FB)
			{
				return ((FB)component).ex(setting);
			}
			else if(component is FK)
			{
				return ((FK)component).A(setting);
			}
			else if(component is KAF)
			{
				return ((KAF)component).r(setting);
			}
			else if(component is KMB)
			{
				return ((KMB)component).B(setting);
			}
			else if(component is KQs)
			{
				return ((KQs)component).Mtc(setting);
			}
			else if(component is KQY)
			{
				return ((KQY)component).o(setting);
			}
			else if(component is KMd)
			{
				return ((KMd)component).I(setting);
			}
			else if(component is KAs)
			{
				return ((KAs)component).I(setting);
			}
			else if(component is KQF)
			{
				return ((KQF)component).C(setting);
			}
			else if(component is KQC)
			{
				return ((KQC)component).m(setting);
			}
			else if(component is KQK)
			{
				return ((KQK)component).n(setting);
			}
			else if(component is KQd)
			{
				return ((KQd)component).F(setting);
			}
			else if(component is KQj)
			{
				return ((KQj)component).n(setting);
			}
			else if(component is KQP)
			{
				return ((KQP)component).y(setting);
			}
			else if(component is KQU)
			{
				return ((KQU)component).w(setting);
			}
			else if(component is KQR)
			{
				return ((KQR)component).F(setting);
			}
			else if(component is KQA)
			{
				return ((KQA)component).p(setting);
			}
			else if(component is KQx)
			{
				return ((KQx)component).F(setting);
			}
			else if(component is KRB)
			{
				return ((KRB)component).Q(setting);
			}
			else if(component is KRO)
			{
				return ((KRO)component).h(setting);
			}
			else if(component is KRF)
			{
				return ((KRF)component).F(setting);
			}
			else if(component is KRC)
			{
				return ((KRC)component).B(setting);
			}
			else if(component is KRK)
			{
				return ((KRK)component).A(setting);
			}
			else if(component is KRd)
			{
				return ((KRd)component).I(setting);
			}
			else if(component is KRj)
			{
				return ((KRj)component).j(setting);
			}
			else if(component is KRP)
			{
				return ((KRP)component).v(setting);
			}
			else if(component is KRU)
			{
				return ((KRU)component).v(setting);
			}
			else if(component is KRR)
			{
				return ((KRR)component).m(setting);
			}
			else if(component is KRA)
			{
				return ((KRA)component).I(setting);
			}
			else if(component is KRs)
			{
				return ((KRs)component).n(setting);
			}
			else if(component is KRY)
			{
				return ((KRY)component).x(setting);
			}
			else if(component is KRx)
			{
				return ((KRx)component).n(setting);
			}
			else if(component is KMF)
			{
				return ((KMF)component).D(setting);
			}
			else if(component is KMC)
			{
				return ((KMC)component).B(setting);
			}
			else if(component is KMK)
			{
				return ((KMK)component).B(setting);
			}
			else if(component is KMj)
			{
				return ((KMj)component).L(setting);
			}
			else if(component is KMP)
			{
				return ((KMP)component).C(setting);
			}
			else if(component is KMU)
			{
				return ((KMU)component).j(setting);
			}
			else if(component is KMR)
			{
				return ((KMR)component).x(setting);
			}
			else if(component is KMA)
			{
				return ((KMA)component).MbZ(setting);
			}
			else if(component is KMs)
			{
				return ((KMs)component).F(setting);
			}
			else if(component is FC)
			{
				return ((FC)component).t(setting);
			}
			else if(component is KMN)
			{
				return ((KMN)component).e(setting);
			}
			else if(component is Fd)
			{
				return ((Fd)component).a(setting);
			}
			else if(component is KML)
			{
				return ((KML)component).A(setting);
			}
			else if(component is KMx)
			{
				return ((KMx)component).s(setting);
			}
			else if(component is KAB)
			{
				return ((KAB)component).MbZ(setting);
			}
			else if(component is KAC)
			{
				return ((KAC)component).MbZ(setting);
			}
			else if(component is KAK)
			{
				return ((KAK)component).j(setting);
			}
			else if(component is KAd)
			{
				return ((KAd)component).r(setting);
			}
			else if(component is KAj)
			{
				return ((KAj)component).n(setting);
			}
			else if(component is KAP)
			{
				return ((KAP)component).s(setting);
			}
			else if(component is KAU)
			{
				return ((KAU)component).n(setting);
			}
			else if(component is KAR)
			{
				return ((KAR)component).j(setting);
			}
			else if(component is KAA)
			{
				return ((KAA)component).k(setting);
			}
			else if(component is KAY)
			{
				return ((KAY)component).v(setting);
			}
			else if(component is KAx)
			{
				return ((KAx)component).k(setting);
			}
			else if(component is KeB)
			{
				return ((KeB)component).s(setting);
			}
			else if(component is KeF)
			{
				return ((KeF)component).B(setting);
			}
			else if(component is KeC)
			{
				return ((KeC)component).I(setting);
			}
			else if(component is KeK)
			{
				return ((KeK)component).D(setting);
			}
			else if(component is Ked)
			{
				return ((Ked)component).w(setting);
			}
			else if(component is hAQ)
			{
				return ((hAQ)component).Ox(setting);
			}
			else if(component is Kej)
			{
				return ((Kej)component).B(setting);
			}
			else if(component is KeP)
			{
				return ((KeP)component).D(setting);
			}
			else if(component is KeU)
			{
				return ((KeU)component).A(setting);
			}
			else if(component is KeR)
			{
				return ((KeR)component).r(setting);
			}
			else if(component is KeA)
			{
				return ((KeA)component).I(setting);
			}
			else if(component is Kes)
			{
				return ((Kes)component).T(setting);
			}
			else if(component is Ox)
			{
				return ((Ox)component).t(setting);
			}
			else if(component is KeY)
			{
				return ((KeY)component).w(setting);
			}
			else if(component is Kex)
			{
				return ((Kex)component).w(setting);
			}
			else if(component is KsB)
			{
				return ((KsB)component).g(setting);
			}
			else if(component is KsF)
			{
				return ((KsF)component).T(setting);
			}
			else if(component is KsC)
			{
				return ((KsC)component).F(setting);
			}
			else if(component is KsK)
			{
				return ((KsK)component).B(setting);
			}
			else if(component is FP)
			{
				return ((FP)component).N(setting);
			}
			else if(component is Kst)
			{
				return ((Kst)component).oR(setting);
			}
			else if(component is KsG)
			{
				return ((KsG)component).T(setting);
			}
			else if(component is KsV)
			{
				return ((KsV)component).L(setting);
			}
			else if(component is KsP)
			{
				return ((KsP)component).e(setting);
			}
			else if(component is FQ)
			{
				return ((FQ)component).B(setting);
			}
			else if(component is KsU)
			{
				return ((KsU)component).Mtc(setting);
			}
			else if(component is KsR)
			{
				return ((KsR)component).y(setting);
			}
			else if(component is KsA)
			{
				return ((KsA)component).o(setting);
			}
			else if(component is Kss)
			{
				return ((Kss)component).F(setting);
			}
			else if(component is KsY)
			{
				return ((KsY)component).MbZ(setting);
			}
			else if(component is Ksx)
			{
				return ((Ksx)component).x(setting);
			}
			else if(component is KNB)
			{
				return ((KNB)component).n(setting);
			}
			else if(component is KNF)
			{
				return ((KNF)component).B(setting);
			}
			else if(component is KNC)
			{
				return ((KNC)component).T(setting);
			}
			else if(component is KNK)
			{
				return ((KNK)component).o(setting);
			}
			else if(component is KNd)
			{
				return ((KNd)component).T(setting);
			}
			else if(component is KNj)
			{
				return ((KNj)component).D(setting);
			}
			else if(component is KNP)
			{
				return ((KNP)component).s(setting);
			}
			else if(component is KNU)
			{
				return ((KNU)component).k(setting);
			}
			else if(component is KNQ)
			{
				return ((KNQ)component).Oh(setting);
			}
			else if(component is KNM)
			{
				return ((KNM)component).k(setting);
			}
			else if(component is KNe)
			{
				return ((KNe)component).n(setting);
			}
			else if(component is FM)
			{
				return ((FM)component).h(setting);
			}
			else if(component is KNN)
			{
				return ((KNN)component).v(setting);
			}
			else if(component is KNL)
			{
				return ((KNL)component).g(setting);
			}
			else if(component is KNZ)
			{
				return ((KNZ)component).j(setting);
			}
			else
			{
				// A null component fails every `is` test and also ends here; string concatenation
				// turns the null into empty text in the message.
				throw new Exception("Object " + component + " is not a configurable component");
			}
        }
        /// <summary>
        /// Hands certFile unchanged to the matched type's method and returns nothing. It accepts
        /// the same types, in the same order, as SetSslServerCert, and fewer than SetConfig.
        /// </summary>
        public static void SetSslServerCertFile(object component, string certFile)
        {
			if(component is FB)
			{
				((FB)component).ei(certFile);
			}
			else if(component is FK)
			{
				((FK)component).g(certFile);
			}
			else if(component is KAF)
			{
				((KAF)component).I(certFile);
			}
			else if(component is KMB)
			{
				((KMB)component).n(certFile);
			}
			else if(component is KQs)
			{
				((KQs)component).MbZ(certFile);
			}
			else if(component is KQY)
			{
				((KQY)component).v(certFile);
			}
			else if(component is KMd)
			{
				((KMd)component).D(certFile);
			}
			else if(component is KAs)
			{
				((KAs)component).D(certFile);
			}
			else if(component is KQC)
			{
				((KQC)component).u(certFile);
			}
			else if(component is KQK)
			{
				((KQK)component).B(certFile);
			}
			else if(component is KQd)
			{
				((KQd)component).B(certFile);
			}
			else if(component is KQj)
			{
				((KQj)component).w(certFile);
			}
			else if(component is KQP)
			{
				((KQP)component).T(certFile);
			}
			else if(component is KQU)
			{
				((KQU)component).I(certFile);
			}
			else if(component is KQA)
			{
				((KQA)component).A(certFile);
			}
			else if(component is KQx)
			{
				((KQx)component).B(certFile);
			}
			else if(component is KRF)
			{
				((KRF)component).B(certFile);
			}
			else if(component is KRj)
			{
				((KRj)component).e(certFile);
			}
			else if(component is KMK)
			{
				((KMK)component).n(certFile);
			}
			else if(component is KMj)
			{
				((KMj)component).C(certFile);
			}
			else if(component is KAK)
			{
				((KAK)component).n(certFile);
			}
			else if(component is KAj)
			{
				((KAj)component).x(certFile);
			}
			else if(component is KAR)
			{
				((KAR)component).k(certFile);
			}
			else if(component is KeC)
			{
				((KeC)component).D(certFile);
			}
			else if(component is Ked)
			{
				((Ked)component).u(certFile);
			}
			else if(component is hAQ)
			{
				((hAQ)component).Os(certFile);
			}
			else if(component is Kej)
			{
				((Kej)component).n(certFile);
			}
			else if(component is Ox)
			{
				((Ox)component).K(certFile);
			}
			else if(component is KeY)
			{
				((KeY)component).C(certFile);
			}
			else if(component is KsB)
			{
				((KsB)component).T(certFile);
			}
			else if(component is KsC)
			{
				((KsC)component).B(certFile);
			}
			else if(component is FP)
			{
				((FP)component).C(certFile);
			}
			else if(component is FQ)
			{
				((FQ)component).n(certFile);
			}
			else if(component is KsU)
			{
				((KsU)component).MbZ(certFile);
			}
			else if(component is KNK)
			{
				((KNK)component).v(certFile);
			}
			else if(component is FM)
			{
				((FM)component).T(certFile);
			}
			else
			{
				// ApplySslServerCert catches this exception and moves on to the store-based
				// setter, which rejects the same types.
				throw new Exception("Object " + component + " is not an SSL-enabled component");
			}
        }		
        /// <summary>
        /// Passes storeType, store, password and subject, in that order and unchanged, to the
        /// matched type's method. No argument is checked here, so any validation happens in the
        /// component method.
        /// </summary>
        public static void SetSslServerCert(object component, int storeType, string store, string password, string subject)
		{
			if(component is FB)
			{
				((FB)component).F(storeType, store, password, subject);
			}
			else if(component is FK)
			{
				((FK)component).P(storeType, store, password, subject);
			}
			else if(component is KAF)
			{
				((KAF)component).I(storeType, store, password, subject);
			}
			else if(component is KMB)
			{
				((KMB)component).n(storeType, store, password, subject);
			}
			else if(component is KQs)
			{
				((KQs)component).C(storeType, store, password, subject);
			}
			else if(component is KQY)
			{
				((KQY)component).L(storeType, store, password, subject);
			}
			else if(component is KMd)
			{
				((KMd)component).u(storeType, store, password, subject);
			}
			else if(component is KAs)
			{
				((KAs)component).r(storeType, store, password, subject);
			}
			else if(component is KQC)
			{
				((KQC)component).B(storeType, store, password, subject);
			}
			else if(component is KQK)
			{
				((KQK)component).r(storeType, store, password, subject);
			}
			else if(component is KQd)
			{
				((KQd)component).C(storeType, store, password, subject);
			}
			else if(component is KQj)
			{
				((KQj)component).B(storeType, store, password, subject);
			}
			else if(component is KQP)
			{
				((KQP)component).B(storeType, store, password, subject);
			}
			else if(component is KQU)
			{
				((KQU)component).I(storeType, store, password, subject);
			}
			else if(component is KQA)
			{
				((KQA)component).T(storeType, store, password, subject);
			}
			else if(component is KQx)
			{
				((KQx)component).Q(storeType, store, password, subject);
			}
			else if(component is KRF)
			{
				((KRF)component).C(storeType, store, password, subject);
			}
			else if(component is KRj)
			{
				((KRj)component).ll(storeType, store, password, subject);
			}
			else if(component is KMK)
			{
				((KMK)component).e(storeType, store, password, subject);
			}
			else if(component is KMj)
			{
				((KMj)component).w(storeType, store, password, subject);
			}
			else if(component is KAK)
			{
				((KAK)component).D(storeType, store, password, subject);
			}
			else if(component is KAj)
			{
				((KAj)component).C(storeType, store, password, subject);
			}
			else if(component is KAR)
			{
				((KAR)component).u(storeType, store, password, subject);
			}
			else if(component is KeC)
			{
				((KeC)component).y(storeType, store, password, subject);
			}
			else if(component is Ked)
			{
				((Ked)component).o(storeType, store, password, subject);
			}
			else if(component is hAQ)
			{
				((hAQ)component).o(storeType, store, password, subject);
			}
			else if(component is Kej)
			{
				((Kej)component).B(storeType, store, password, subject);
			}
			else if(component is Ox)
			{
				((Ox)component).f(storeType, store, password, subject);
			}
			else if(component is KeY)
			{
				((KeY)component).n(storeType, store, password, subject);
			}
			else if(component is KsB)
			{
				((KsB)component).B(storeType, store, password, subject);
			}
			else if(component is KsC)
			{
				((KsC)component).B(storeType, store, password, subject);
			}
			else if(component is FP)
			{
				((FP)component).F(storeType, store, password, subject);
			}
			else if(component is FQ)
			{
				((FQ)component).n(storeType, store, password, subject);
			}
			else if(component is KsU)
			{
				((KsU)component).B(storeType, store, password, subject);
			}
			else if(component is KNK)
			{
				((KNK)component).ll(storeType, store, password, subject);
			}
			else if(component is FM)
			{
				((FM)component).T(storeType, store, password, subject);
			}
			else
			{
				// For an unsupported component this exception is caught and logged by
				// ApplySslServerCert, which then still attempts the CA setting.
				throw new Exception("Object " + component + " is not an SSL-enabled component");
			}
		}
		/// <summary>
		/// Applies one serverCert value in up to three steps: an optional file load, a store-based
		/// fallback, and a final SSLServerCACerts setting. None of the steps lets an exception
		/// escape, so callers get no failure signal; failures surface only through logger, and a
		/// null logger silences them. Example with a KQF component: both certificate setters throw,
		/// and each failure is logged if jF.s returned true, otherwise only the encoded one.
		/// SetConfig then accepts KQF, so only the CA setting takes effect.
		/// </summary>
		public static void ApplySslServerCert(object component, string serverCert, tj logger)
		{
			// When jF.oI returns true for serverCert, the method returns before any step,
			// including the CA setting.
			if(jF.oI(serverCert))
			{
				return;
			}
			
			// One variable is reused for whichever exception was caught most recently; it is read
			// only inside the catch block that set it.
			bool acceptAny;
			Exception error;
			// A true result skips both certificate setters but not the CA step that follows.
			acceptAny = jF.on("*", serverCert);
			// Starts false and becomes true only after a file load returns normally, so it gates
			// the store-based fallback.
			bool certLoaded;
			certLoaded = false;
			
			if(!(acceptAny))
			{
				// The file route is tried only when jF.s returns true for serverCert; otherwise
				// control goes straight to the fallback.
				if(jF.s(serverCert))
				{
					try
					{
						// certLoaded is set on the following line, after this call, so a throwing
						// call leaves it false and the fallback still runs.
						ComponentSslHelper.SetSslServerCertFile(component, serverCert);
						certLoaded = true;
					}
					catch(Exception fileError)
					{
						// The exception is swallowed here; when logger is null it leaves no trace.
						error = fileError;
						if(logger != null)
						{
							// The message is prefixed "SSLServerCert File" so the log shows which
							// of the three steps failed; the exception text comes from jF.na.
							logger.f(4, dW.x, "SSLServerCert File: {0}", new object[]{jF.na(error)});
						}
					}
				}
					
				// Reached when jF.s returned false or when the file setter threw.
				if(!(certLoaded))
				{
					try
					{
						// The arguments are fixed except the store, which is jF.oV applied to
						// serverCert with false: storeType 9, an empty password and subject "*".
						// The call's success is not recorded, since no later step depends on it.
						ComponentSslHelper.SetSslServerCert(component, 9, jF.oV(serverCert, false), "", "*");
					}
					catch(Exception encodedError)
					{
						error = encodedError;
						if(logger != null)
						{
							// Logged under a separate prefix from the file attempt, so a single
							// call can produce both entries.
							logger.f(4, dW.x, "SSLServerCert Encoded: {0}", new object[]{jF.na(error)});
						}
					}
				}
			}
				
			// Runs whether or not a certificate was loaded and whether or not acceptAny was true.
			// The only way to skip it is the early return above.
			try
			{
				// The setting string is "SSLServerCACerts=" followed by jF.oV(serverCert, false),
				// the same store value given to the fallback. The string SetConfig returns is
				// discarded.
				ComponentSslHelper.SetConfig(component, "SSLServerCACerts=" + jF.oV(serverCert, false));
			}
			catch(Exception caError)
			{
				// This also catches the exception SetConfig throws for a component type it does
				// not handle.
				error = caError;
				if(logger != null)
				{
					logger.f(4, dW.x, "SSLServerCACert: {0}", new object[]{jF.na(error)});
				}
			}
		}
		/// <summary>
		/// The result is read from the static Ch.Y alone, so any source, null included, yields
		/// whatever Ch.Y holds at the time of the call.
		/// </summary>
		public static CF GetDefault(hIA source)
		{
			return Ch.Y;
		}
		/// <summary>
		/// Overload for RI sources with the same result as the hIA overload: the current Ch.Y,
		/// whatever source is given.
		/// </summary>
		public static CF GetDefault(RI source)
		{
			CF result = Ch.Y;
			return result;
		}
    }
}
