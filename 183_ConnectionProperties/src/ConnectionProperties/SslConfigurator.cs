/*
 * Routes generic configuration calls to many component types and applies a server certificate
 * setting to any of them. GetSetting, ResetSetting and SetCertificate each take a plain object,
 * test it against a fixed list of concrete types in order, cast it, and forward their arguments to
 * that type's own method, throwing a plain System.Exception when no type matches. ApplySslSettings
 * builds on those three: it tries to load the server certificate as a file through ResetSetting,
 * falls back to SetCertificate with a normalized value, and then passes a CA certificate string
 * through GetSetting, logging each failure instead of rethrowing it. Two small factory methods
 * return an empty property value.
 */
using System;

namespace ConnectionProperties
{
    /// <summary>
    /// Every member is static, so callers use the class directly and no instance state exists
    /// between calls.
    /// </summary>
    class SslConfigurator
    {
        /// <summary>
        /// Static and internal, so a single array is shared by every caller in the assembly and
        /// across threads; any write replaces it for all of them.
        /// </summary>
        internal static byte[] CertificateBytes;

        /// <summary>
        /// Returns the configuration value a component reports for the given setting string. The
        /// object is matched by runtime type and the string is forwarded as-is, so the meaning and
        /// format of the setting depend entirely on the matched component. Anything not in the list
        /// throws, which makes this the broadest of the three dispatchers: it also accepts the
        /// Component-named types, the signers and SignatureBuilder, which ResetSetting and
        /// SetCertificate reject.
        /// </summary>
        public static string GetSetting(object component, string setting)
        {
            // Every non-throwing branch assigns value, which satisfies definite assignment before
            // the return.
            string value; 
            // Tests run top to bottom and the first match wins, so if a listed type derives from
            // one tested earlier, the earlier branch handles it. A null component fails every is
            // test and reaches the throw; null concatenates as an empty string, giving the message
            // "Object  is not a configurable component". StorageClientFacade is the one branch
            // that calls GetProperty instead of Config.
            if (component is SecureComponent1) 
                value = ((SecureComponent1)component).Config(setting); 
            else if (component is SecureComponent2) 
                value = ((SecureComponent2)component).Config(setting); 
            else if (component is SecureComponent3) 
                value = ((SecureComponent3)component).Config(setting); 
            else if (component is SecureComponent4) 
                value = ((SecureComponent4)component).Config(setting); 
            else if (component is SecureComponent5) 
                value = ((SecureComponent5)component).Config(setting); 
            else if (component is SecureComponent6) 
                value = ((SecureComponent6)component).Config(setting); 
            else if (component is SecureComponent7) 
                value = ((SecureComponent7)component).Config(setting); 
            else if (component is SecureComponent8) 
                value = ((SecureComponent8)component).Config(setting); 
            else if (component is Component1) 
                value = ((Component1)component).Config(setting); 
            else if (component is SecureComponent9) 
                value = ((SecureComponent9)component).Config(setting); 
            else if (component is SecureComponent10) 
                value = ((SecureComponent10)component).Config(setting); 
            else if (component is SecureComponent11) 
                value = ((SecureComponent11)component).Config(setting); 
            else if (component is SecureComponent12) 
                value = ((SecureComponent12)component).Config(setting); 
            else if (component is SecureComponent13) 
                value = ((SecureComponent13)component).Config(setting); 
            else if (component is SecureComponent14) 
                value = ((SecureComponent14)component).Config(setting); 
            else if (component is Component2) 
                value = ((Component2)component).Config(setting); 
            else if (component is SecureComponent15) 
                value = ((SecureComponent15)component).Config(setting); 
            else if (component is SecureComponent16) 
                value = ((SecureComponent16)component).Config(setting); 
            else if (component is Component3) 
                value = ((Component3)component).Config(setting); 
            else if (component is RsaJwtSigner) 
                value = ((RsaJwtSigner)component).Config(setting); 
            else if (component is SecureComponent17) 
                value = ((SecureComponent17)component).Config(setting); 
            else if (component is Component4) 
                value = ((Component4)component).Config(setting); 
            else if (component is Component5) 
                value = ((Component5)component).Config(setting); 
            else if (component is Component6) 
                value = ((Component6)component).Config(setting); 
            else if (component is SecureComponent18) 
                value = ((SecureComponent18)component).Config(setting); 
            else if (component is Component7) 
                value = ((Component7)component).Config(setting); 
            else if (component is SignatureBuilder) 
                value = ((SignatureBuilder)component).Config(setting); 
            else if (component is Component8) 
                value = ((Component8)component).Config(setting); 
            else if (component is Component9) 
                value = ((Component9)component).Config(setting); 
            else if (component is Component10) 
                value = ((Component10)component).Config(setting); 
            else if (component is Component11) 
                value = ((Component11)component).Config(setting); 
            else if (component is Component12) 
                value = ((Component12)component).Config(setting); 
            else if (component is Component13) 
                value = ((Component13)component).Config(setting); 
            else if (component is Component14) 
                value = ((Component14)component).Config(setting); 
            else if (component is SecureComponent19) 
                value = ((SecureComponent19)component).Config(setting); 
            else if (component is SecureComponent20) 
                value = ((SecureComponent20)component).Config(setting); 
            else if (component is Component15) 
                value = ((Component15)component).Config(setting); 
            else if (component is HmacSigner) 
                value = ((HmacSigner)component).Config(setting); 
            else if (component is Component16) 
                value = ((Component16)component).Config(setting); 
            else if (component is Component17) 
                value = ((Component17)component).Config(setting); 
            else if (component is Component18) 
                value = ((Component18)component).Config(setting); 
            else if (component is Component19) 
                value = ((Component19)component).Config(setting); 
            else if (component is Component20) 
                value = ((Component20)component).Config(setting); 
            else if (component is Component21) 
                value = ((Component21)component).Config(setting); 
            else if (component is Component22) 
                value = ((Component22)component).Config(setting); 
            else if (component is Component23) 
                value = ((Component23)component).Config(setting); 
            else if (component is Component24) 
                value = ((Component24)component).Config(setting); 
            else if (component is Component25) 
                value = ((Component25)component).Config(setting); 
            else if (component is SecureComponent21) 
                value = ((SecureComponent21)component).Config(setting); 
            else if (component is Component26) 
                value = ((Component26)component).Config(setting); 
            else if (component is SecureComponent22) 
                value = ((SecureComponent22)component).Config(setting); 
            else if (component is Component27) 
                value = ((Component27)component).Config(setting); 
            else if (component is Component28) 
                value = ((Component28)component).Config(setting); 
            else if (component is SecureComponent23) 
                value = ((SecureComponent23)component).Config(setting); 
            else if (component is Component29) 
                value = ((Component29)component).Config(setting); 
            else if (component is Component30) 
                value = ((Component30)component).Config(setting); 
            else if (component is Component31) 
                value = ((Component31)component).Config(setting); 
            else if (component is Component32) 
                value = ((Component32)component).Config(setting); 
            else if (component is Component33) 
                value = ((Component33)component).Config(setting); 
            else if (component is SecureComponent24) 
                value = ((SecureComponent24)component).Config(setting); 
            else if (component is CertificateJwtSigner) 
                value = ((CertificateJwtSigner)component).Config(setting); 
            else if (component is SecureComponent25) 
                value = ((SecureComponent25)component).Config(setting); 
            else if (component is StorageClientFacade) 
                value = ((StorageClientFacade)component).GetProperty(setting); 
            else if (component is SecureComponent26) 
                value = ((SecureComponent26)component).Config(setting); 
            else if (component is Component34) 
                value = ((Component34)component).Config(setting); 
            else if (component is Component35) 
                value = ((Component35)component).Config(setting); 
            else if (component is Component36) 
                value = ((Component36)component).Config(setting); 
            else if (component is Component37) 
                value = ((Component37)component).Config(setting); 
            else if (component is Component38) 
                value = ((Component38)component).Config(setting); 
            else if (component is SecureComponent27) 
                value = ((SecureComponent27)component).Config(setting); 
            else if (component is SecureComponent28) 
                value = ((SecureComponent28)component).Config(setting); 
            else if (component is Component39) 
                value = ((Component39)component).Config(setting); 
            else if (component is SecureComponent29) 
                value = ((SecureComponent29)component).Config(setting); 
            else if (component is Component40) 
                value = ((Component40)component).Config(setting); 
            else if (component is SecureComponent30) 
                value = ((SecureComponent30)component).Config(setting); 
            else if (component is Component41) 
                value = ((Component41)component).Config(setting); 
            else if (component is SecureComponent31) 
                value = ((SecureComponent31)component).Config(setting); 
            else if (component is Component42) 
                value = ((Component42)component).Config(setting); 
            else if (component is Component43) 
                value = ((Component43)component).Config(setting); 
            else if (component is Component44) 
                value = ((Component44)component).Config(setting); 
            else if (component is Component45) 
                value = ((Component45)component).Config(setting); 
            else if (component is SecureComponent32) 
                value = ((SecureComponent32)component).Config(setting); 
            else if (component is SecureComponent33) 
                value = ((SecureComponent33)component).Config(setting); 
            else if (component is Component46) 
                value = ((Component46)component).Config(setting); 
            else if (component is Component47) 
                value = ((Component47)component).Config(setting); 
            else if (component is Component48) 
                value = ((Component48)component).Config(setting); 
            else if (component is Component49) 
                value = ((Component49)component).Config(setting); 
            else if (component is Component50) 
                value = ((Component50)component).Config(setting); 
            else if (component is Component51) 
                value = ((Component51)component).Config(setting); 
            else if (component is Component52) 
                value = ((Component52)component).Config(setting); 
            else if (component is Component53) 
                value = ((Component53)component).Config(setting); 
            else if (component is SecureComponent34) 
                value = ((SecureComponent34)component).Config(setting); 
            else if (component is Component54) 
                value = ((Component54)component).Config(setting); 
            else if (component is Component55) 
                value = ((Component55)component).Config(setting); 
            else if (component is Component56) 
                value = ((Component56)component).Config(setting); 
            else if (component is Component57) 
                value = ((Component57)component).Config(setting); 
            else if (component is Component58) 
                value = ((Component58)component).Config(setting); 
            else if (component is Component59) 
                value = ((Component59)component).Config(setting); 
            else if (component is Component60) 
                value = ((Component60)component).Config(setting); 
            else if (component is SecureComponent35) 
                value = ((SecureComponent35)component).Config(setting); 
            else if (component is Component61) 
                value = ((Component61)component).Config(setting); 
            else if (component is Component62) 
                value = ((Component62)component).Config(setting); 
            else if (component is Component63) 
                value = ((Component63)component).Config(setting); 
            else
                throw new System.Exception("Object " + component + " is not a configurable component");

            // Whatever the matched method returned, null included, is handed back unchanged.
            return value;
        }

        /// <summary>
        /// Forwards a single string to the component. Only the SecureComponent types and
        /// StorageClientFacade are accepted; for StorageClientFacade the string goes to
        /// AddQueryFilter instead of ResetSetting. Every other object, including types GetSetting
        /// accepts such as Component1 or HmacSigner, throws with the "not an SSL-enabled component"
        /// message, which ApplySslSettings catches and logs.
        /// </summary>
        public static void ResetSetting(object component, string value)
        {
			// As in GetSetting, the first matching type wins and a null component falls through
			// every test to the throw.
			if (component is SecureComponent1)
				((SecureComponent1)component).ResetSetting(value);
			else if (component is SecureComponent2)
				((SecureComponent2)component).ResetSetting(value);
			else if (component is SecureComponent3)
				((SecureComponent3)component).ResetSetting(value);
			else if (component is SecureComponent4)
				((SecureComponent4)component).ResetSetting(value);
			else if (component is SecureComponent5)
				((SecureComponent5)component).ResetSetting(value);
			else if (component is SecureComponent6)
				((SecureComponent6)component).ResetSetting(value);
			else if (component is SecureComponent7)
				((SecureComponent7)component).ResetSetting(value);
			else if (component is SecureComponent8)
				((SecureComponent8)component).ResetSetting(value);
			else if (component is SecureComponent9)
				((SecureComponent9)component).ResetSetting(value);
			else if (component is SecureComponent10)
				((SecureComponent10)component).ResetSetting(value);
			else if (component is SecureComponent11)
				((SecureComponent11)component).ResetSetting(value);
			else if (component is SecureComponent12)
				((SecureComponent12)component).ResetSetting(value);
			else if (component is SecureComponent13)
				((SecureComponent13)component).ResetSetting(value);
			else if (component is SecureComponent14)
				((SecureComponent14)component).ResetSetting(value);
			else if (component is SecureComponent15)
				((SecureComponent15)component).ResetSetting(value);
			else if (component is SecureComponent16)
				((SecureComponent16)component).ResetSetting(value);
			else if (component is SecureComponent17)
				((SecureComponent17)component).ResetSetting(value);
			else if (component is SecureComponent18)
				((SecureComponent18)component).ResetSetting(value);
			else if (component is SecureComponent19)
				((SecureComponent19)component).ResetSetting(value);
			else if (component is SecureComponent20)
				((SecureComponent20)component).ResetSetting(value);
			else if (component is SecureComponent21)
				((SecureComponent21)component).ResetSetting(value);
			else if (component is SecureComponent22)
				((SecureComponent22)component).ResetSetting(value);
			else if (component is SecureComponent23)
				((SecureComponent23)component).ResetSetting(value);
			else if (component is SecureComponent24)
				((SecureComponent24)component).ResetSetting(value);
			else if (component is SecureComponent25)
				((SecureComponent25)component).ResetSetting(value);
			else if (component is StorageClientFacade)
				((StorageClientFacade)component).AddQueryFilter(value);
			else if (component is SecureComponent26)
				((SecureComponent26)component).ResetSetting(value);
			else if (component is SecureComponent27)
				((SecureComponent27)component).ResetSetting(value);
			else if (component is SecureComponent28)
				((SecureComponent28)component).ResetSetting(value);
			else if (component is SecureComponent29)
				((SecureComponent29)component).ResetSetting(value);
			else if (component is SecureComponent30)
				((SecureComponent30)component).ResetSetting(value);
			else if (component is SecureComponent31)
				((SecureComponent31)component).ResetSetting(value);
			else if (component is SecureComponent32)
				((SecureComponent32)component).ResetSetting(value);
			else if (component is SecureComponent33)
				((SecureComponent33)component).ResetSetting(value);
			else if (component is SecureComponent34)
				((SecureComponent34)component).ResetSetting(value);
			else if (component is SecureComponent35)
				((SecureComponent35)component).ResetSetting(value);
			else
				throw new System.Exception("Object " + component + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Forwards the four certificate arguments unchanged and in the same order to the matched
        /// component. It accepts the same set of types as ResetSetting; StorageClientFacade
        /// receives them through AddQueryFilterDetailed rather than SetCertificate. Anything else
        /// throws the same "not an SSL-enabled component" exception.
        /// </summary>
        public static void SetCertificate(object component, int storeType, string store, string password, string subject)
        {
			// The first matching type wins, and a null component reaches the throw.
			if (component is SecureComponent1)
				((SecureComponent1)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent2)
				((SecureComponent2)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent3)
				((SecureComponent3)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent4)
				((SecureComponent4)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent5)
				((SecureComponent5)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent6)
				((SecureComponent6)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent7)
				((SecureComponent7)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent8)
				((SecureComponent8)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent9)
				((SecureComponent9)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent10)
				((SecureComponent10)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent11)
				((SecureComponent11)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent12)
				((SecureComponent12)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent13)
				((SecureComponent13)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent14)
				((SecureComponent14)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent15)
				((SecureComponent15)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent16)
				((SecureComponent16)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent17)
				((SecureComponent17)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent18)
				((SecureComponent18)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent19)
				((SecureComponent19)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent20)
				((SecureComponent20)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent21)
				((SecureComponent21)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent22)
				((SecureComponent22)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent23)
				((SecureComponent23)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent24)
				((SecureComponent24)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent25)
				((SecureComponent25)component).SetCertificate(storeType,store,password,subject);
			else if (component is StorageClientFacade)
				((StorageClientFacade)component).AddQueryFilterDetailed(storeType,store,password,subject);
			else if (component is SecureComponent26)
				((SecureComponent26)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent27)
				((SecureComponent27)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent28)
				((SecureComponent28)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent29)
				((SecureComponent29)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent30)
				((SecureComponent30)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent31)
				((SecureComponent31)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent32)
				((SecureComponent32)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent33)
				((SecureComponent33)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent34)
				((SecureComponent34)component).SetCertificate(storeType,store,password,subject);
			else if (component is SecureComponent35)
				((SecureComponent35)component).SetCertificate(storeType,store,password,subject);
			else
				throw new System.Exception("Object " + component + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Applies serverCert to the component in up to three steps: file load, encoded fallback
        /// and CA setting. Each step is wrapped in its own try, so a failure in one never stops the
        /// next and nothing from the three dispatchers reaches the caller; only the
        /// PropertyNameValidator calls outside those blocks can still throw out of this method.
        /// Trace for an existing file path with a Component1: ResetSetting throws and is logged as
        /// "SSLServerCert File", SetCertificate also throws and is logged as "SSLServerCert
        /// Encoded", then GetSetting accepts Component1 and forwards the CA string to its Config.
        /// </summary>
        public static void ApplySslSettings(object component, string serverCert, ILogger logger) {
            // When the validator reports no value, the method returns before any step, so nothing
            // is logged and the CA step is skipped too.
            if (PropertyNameValidator.IsNullOrEmpty(serverCert))
                return;

            // A serverCert matching "*" skips both certificate steps below and goes straight to
            // the CA step.
            bool acceptAny = PropertyNameValidator.Matches("*", serverCert);
            // Stays false when the file is absent or ResetSetting throws, and either case sends
            // control to the encoded fallback.
            bool loaded = false;
            // Only a specific certificate value is worth loading; the wildcard case needs no
            // certificate on the component.
            if (!acceptAny) {
                // The file attempt is made only for a path the validator reports as existing; any
                // other value goes directly to the encoded attempt.
                if (PropertyNameValidator.FileExists(serverCert)) {
                    try {
                        // The raw serverCert is passed here, not the normalized form used by the
                        // two later calls.
                        ResetSetting(component, serverCert);
                        // Reached only when ResetSetting returned without throwing, which is what
                        // suppresses the fallback.
                        loaded = true;
                    } catch (System.Exception ex) {
                        // With a null logger the failure is swallowed silently. The "File" tag
                        // tells this failure apart from the encoded and CA ones in the log.
                        if (logger != null)
                            logger.Log(4, LogLevel.Other, "SSLServerCert File: {0}", new Object[] { PropertyNameValidator.GetMessage(ex) });
                    }
                }

                // Runs when no file was found or loading it failed, so a value that is not a
                // usable file path still gets applied by another route.
                if (!loaded) {
                    try {
                        // The store type 9, empty password and "*" subject are fixed; only the
                        // store argument varies, and it is serverCert normalized with the false
                        // flag, the same form the CA step uses.
                        SetCertificate(component, 9, PropertyNameValidator.NormalizeValue(serverCert, false), "", "*");
                    } catch (System.Exception ex) {
                        // Logged under its own "Encoded" tag; a null logger again hides the
                        // failure.
                        if (logger != null)
                            logger.Log(4, LogLevel.Other, "SSLServerCert Encoded: {0}", new Object[] { PropertyNameValidator.GetMessage(ex) });
                    }
                }
            }

            // Runs for every non-empty serverCert, whether it matched "*", was loaded from a file,
            // went through the fallback or failed both.
            try {
                // The setting string carries its own value, for example "SSLServerCACerts="
                // followed by NormalizeValue("*", false) in the wildcard case. The returned string
                // is discarded, so this call matters only for what the component does when handed
                // that string.
                GetSetting(component, "SSLServerCACerts=" + PropertyNameValidator.NormalizeValue(serverCert, false));
            } catch(System.Exception ex) {
                // GetSetting throws for an unsupported type; that exception and any thrown by the
                // component itself are logged under the "SSLServerCACert" tag and not rethrown.
                if (logger != null)
                    logger.Log(4, LogLevel.Other, "SSLServerCACert: {0}", new Object[] { PropertyNameValidator.GetMessage(ex) });
            }
        }

		/// <summary>
		/// Returns PropertyValues.Empty whatever item is passed; item is never dereferenced, so a
		/// null argument does not throw here.
		/// </summary>
		public static PropertyValue DefaultForOlu(IItem item)
		{
			// Each call hands back whatever PropertyValues.Empty yields, so callers get the same
			// default no matter which item they ask about.
			PropertyValue value = PropertyValues.Empty;
			// Nothing between the assignment and the return changes value, so the result is
			// exactly PropertyValues.Empty.
			return value;
		}

		/// <summary>
		/// Returns PropertyValues.Empty whatever info is passed; info is never dereferenced, so a
		/// null argument does not throw here.
		/// </summary>
		public static PropertyValue DefaultForKv(ConnectionInfo info)
		{
			// As in DefaultForOlu, the default does not depend on the connection information
			// supplied.
			PropertyValue value = PropertyValues.Empty;
			// The local holds PropertyValues.Empty unchanged, so this is the value returned.
			return value;
		}
    }
}
