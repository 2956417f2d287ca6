/*
 * Sends setting calls to the right concrete component by testing the runtime type of a plain
 * object reference and casting to the first type that matches. GetSetting accepts the widest set
 * of types. ResetSetting and ApplySetting accept only SslComponent1 to SslComponent35 and
 * FipsConfigurator, and every one of those types is also in GetSetting's chain. Each of the three
 * throws a plain Exception for any other object, null included. ConfigureServerCert uses all three
 * in a fixed order: a file-based reset, then an encoded apply as the fallback, then a CA-certs
 * setting string. It logs and swallows each failure, so every later step still runs.
 * CreateDefaultHandle returns a shared default connection handle.
 */
using System;

namespace App.Buffers
{
    /// <summary>
    /// Declares no fields and only static methods, so calls keep no state here between them; any
    /// state lives in the components that are passed in.
    /// </summary>
    internal class SslConfigurator
    {
        /// <summary>
        /// Returns whatever the matched component's own GetSetting returns for the given string,
        /// which is passed through unchanged. Branches are tested top to bottom, and the first type
        /// the object is, counting inheritance, wins. If a listed type derived from a type listed
        /// earlier, its own branch could never be reached. A new component type needs a branch
        /// here, and in ResetSetting and ApplySetting if those calls must reach it too.
        /// </summary>
        public static string GetSetting(object component, string setting)
        {
            // Assigned in every branch that does not throw, which C#'s definite-assignment rule
            // requires before the single return at the end.
            string result;
            // Each object costs one type test per branch it passes. For example, an SslComponent1
            // resolves on the first test, while a ConfigComponent67 must first fail every test
            // above it.
            if (component is SslComponent1)
            {
                // The cast repeats the type check, and it cannot fail here because the is test on
                // the same object just succeeded.
                result = ((SslComponent1)component).GetSetting(setting);
            }
            else if (component is FipsConfigurator)
            {
                // FipsConfigurator is second in all three dispatch chains, so GetSetting,
                // ResetSetting and ApplySetting all accept it just as they accept the SslComponent
                // types.
                result = ((FipsConfigurator)component).GetSetting(setting);
            }
            else if (component is SslComponent2)
            {
                result = ((SslComponent2)component).GetSetting(setting);
            }
            else if (component is SslComponent3)
            {
                result = ((SslComponent3)component).GetSetting(setting);
            }
            else if (component is SslComponent4)
            {
                result = ((SslComponent4)component).GetSetting(setting);
            }
            else if (component is SslComponent5)
            {
                result = ((SslComponent5)component).GetSetting(setting);
            }
            else if (component is SslComponent6)
            {
                result = ((SslComponent6)component).GetSetting(setting);
            }
            else if (component is SslComponent7)
            {
                result = ((SslComponent7)component).GetSetting(setting);
            }
            else if (component is ConfigComponent1)
            {
                // ConfigComponent types appear only in this method, interleaved with the
                // SslComponent types. An object of one of these types can be passed to GetSetting,
                // but ResetSetting and ApplySetting throw for it.
                result = ((ConfigComponent1)component).GetSetting(setting);
            }
            else if (component is SslComponent8)
            {
                result = ((SslComponent8)component).GetSetting(setting);
            }
            else if (component is SslComponent9)
            {
                result = ((SslComponent9)component).GetSetting(setting);
            }
            else if (component is SslComponent10)
            {
                result = ((SslComponent10)component).GetSetting(setting);
            }
            else if (component is SslComponent11)
            {
                result = ((SslComponent11)component).GetSetting(setting);
            }
            else if (component is SslComponent12)
            {
                result = ((SslComponent12)component).GetSetting(setting);
            }
            else if (component is SslComponent13)
            {
                result = ((SslComponent13)component).GetSetting(setting);
            }
            else if (component is ConfigComponent2)
            {
                // Here too the branch for a type is a plain forward of the setting string, and any
                // exception the component raises reaches the caller unchanged.
                result = ((ConfigComponent2)component).GetSetting(setting);
            }
            else if (component is SslComponent14)
            {
                result = ((SslComponent14)component).GetSetting(setting);
            }
            else if (component is SslComponent15)
            {
                result = ((SslComponent15)component).GetSetting(setting);
            }
            else if (component is ConfigComponent3)
            {
                result = ((ConfigComponent3)component).GetSetting(setting);
            }
            else if (component is ConfigComponent4)
            {
                result = ((ConfigComponent4)component).GetSetting(setting);
            }
            else if (component is SslComponent16)
            {
                result = ((SslComponent16)component).GetSetting(setting);
            }
            else if (component is ConfigComponent5)
            {
                result = ((ConfigComponent5)component).GetSetting(setting);
            }
            else if (component is ConfigComponent6)
            {
                result = ((ConfigComponent6)component).GetSetting(setting);
            }
            else if (component is ConfigComponent7)
            {
                result = ((ConfigComponent7)component).GetSetting(setting);
            }
            else if (component is SslComponent17)
            {
                result = ((SslComponent17)component).GetSetting(setting);
            }
            else if (component is ConfigComponent8)
            {
                result = ((ConfigComponent8)component).GetSetting(setting);
            }
            else if (component is ConfigComponent9)
            {
                result = ((ConfigComponent9)component).GetSetting(setting);
            }
            else if (component is ConfigComponent10)
            {
                result = ((ConfigComponent10)component).GetSetting(setting);
            }
            else if (component is ConfigComponent11)
            {
                result = ((ConfigComponent11)component).GetSetting(setting);
            }
            else if (component is ConfigComponent12)
            {
                result = ((ConfigComponent12)component).GetSetting(setting);
            }
            else if (component is ConfigComponent13)
            {
                result = ((ConfigComponent13)component).GetSetting(setting);
            }
            else if (component is ConfigComponent14)
            {
                result = ((ConfigComponent14)component).GetSetting(setting);
            }
            else if (component is ConfigComponent15)
            {
                result = ((ConfigComponent15)component).GetSetting(setting);
            }
            else if (component is ConfigComponent16)
            {
                result = ((ConfigComponent16)component).GetSetting(setting);
            }
            else if (component is SslComponent18)
            {
                result = ((SslComponent18)component).GetSetting(setting);
            }
            else if (component is SslComponent19)
            {
                result = ((SslComponent19)component).GetSetting(setting);
            }
            else if (component is ConfigComponent17)
            {
                result = ((ConfigComponent17)component).GetSetting(setting);
            }
            else if (component is ConfigComponent18)
            {
                result = ((ConfigComponent18)component).GetSetting(setting);
            }
            else if (component is ConfigComponent19)
            {
                result = ((ConfigComponent19)component).GetSetting(setting);
            }
            else if (component is ConfigComponent20)
            {
                result = ((ConfigComponent20)component).GetSetting(setting);
            }
            else if (component is ConfigComponent21)
            {
                result = ((ConfigComponent21)component).GetSetting(setting);
            }
            else if (component is ConfigComponent22)
            {
                result = ((ConfigComponent22)component).GetSetting(setting);
            }
            else if (component is ConfigComponent23)
            {
                result = ((ConfigComponent23)component).GetSetting(setting);
            }
            else if (component is ConfigComponent24)
            {
                result = ((ConfigComponent24)component).GetSetting(setting);
            }
            else if (component is ConfigComponent25)
            {
                result = ((ConfigComponent25)component).GetSetting(setting);
            }
            else if (component is ConfigComponent26)
            {
                result = ((ConfigComponent26)component).GetSetting(setting);
            }
            else if (component is ConfigComponent27)
            {
                result = ((ConfigComponent27)component).GetSetting(setting);
            }
            else if (component is ConfigComponent28)
            {
                result = ((ConfigComponent28)component).GetSetting(setting);
            }
            else if (component is SslComponent20)
            {
                result = ((SslComponent20)component).GetSetting(setting);
            }
            else if (component is ConfigComponent29)
            {
                // Branch order here mixes ConfigComponent and SslComponent types rather than
                // following their numbers, so find a type by name before editing its branch.
                result = ((ConfigComponent29)component).GetSetting(setting);
            }
            else if (component is SslComponent21)
            {
                result = ((SslComponent21)component).GetSetting(setting);
            }
            else if (component is ConfigComponent30)
            {
                result = ((ConfigComponent30)component).GetSetting(setting);
            }
            else if (component is ConfigComponent31)
            {
                result = ((ConfigComponent31)component).GetSetting(setting);
            }
            else if (component is SslComponent22)
            {
                result = ((SslComponent22)component).GetSetting(setting);
            }
            else if (component is ConfigComponent32)
            {
                result = ((ConfigComponent32)component).GetSetting(setting);
            }
            else if (component is ConfigComponent33)
            {
                result = ((ConfigComponent33)component).GetSetting(setting);
            }
            else if (component is ConfigComponent34)
            {
                result = ((ConfigComponent34)component).GetSetting(setting);
            }
            else if (component is ConfigComponent35)
            {
                result = ((ConfigComponent35)component).GetSetting(setting);
            }
            else if (component is ConfigComponent36)
            {
                result = ((ConfigComponent36)component).GetSetting(setting);
            }
            else if (component is SslComponent23)
            {
                result = ((SslComponent23)component).GetSetting(setting);
            }
            else if (component is ConfigComponent37)
            {
                result = ((ConfigComponent37)component).GetSetting(setting);
            }
            else if (component is SslComponent24)
            {
                result = ((SslComponent24)component).GetSetting(setting);
            }
            else if (component is SslComponent25)
            {
                result = ((SslComponent25)component).GetSetting(setting);
            }
            else if (component is SslComponent26)
            {
                result = ((SslComponent26)component).GetSetting(setting);
            }
            else if (component is ConfigComponent38)
            {
                result = ((ConfigComponent38)component).GetSetting(setting);
            }
            else if (component is ConfigComponent39)
            {
                result = ((ConfigComponent39)component).GetSetting(setting);
            }
            else if (component is ConfigComponent40)
            {
                result = ((ConfigComponent40)component).GetSetting(setting);
            }
            else if (component is ConfigComponent41)
            {
                result = ((ConfigComponent41)component).GetSetting(setting);
            }
            else if (component is ConfigComponent42)
            {
                result = ((ConfigComponent42)component).GetSetting(setting);
            }
            else if (component is SslComponent27)
            {
                result = ((SslComponent27)component).GetSetting(setting);
            }
            else if (component is SslComponent28)
            {
                result = ((SslComponent28)component).GetSetting(setting);
            }
            else if (component is ConfigComponent43)
            {
                result = ((ConfigComponent43)component).GetSetting(setting);
            }
            else if (component is SslComponent29)
            {
                result = ((SslComponent29)component).GetSetting(setting);
            }
            else if (component is ConfigComponent44)
            {
                result = ((ConfigComponent44)component).GetSetting(setting);
            }
            else if (component is SslComponent30)
            {
                result = ((SslComponent30)component).GetSetting(setting);
            }
            else if (component is ConfigComponent45)
            {
                result = ((ConfigComponent45)component).GetSetting(setting);
            }
            else if (component is SslComponent31)
            {
                result = ((SslComponent31)component).GetSetting(setting);
            }
            else if (component is ConfigComponent46)
            {
                result = ((ConfigComponent46)component).GetSetting(setting);
            }
            else if (component is ConfigComponent47)
            {
                result = ((ConfigComponent47)component).GetSetting(setting);
            }
            else if (component is ConfigComponent48)
            {
                result = ((ConfigComponent48)component).GetSetting(setting);
            }
            else if (component is ConfigComponent49)
            {
                result = ((ConfigComponent49)component).GetSetting(setting);
            }
            else if (component is SslComponent32)
            {
                // Like every branch, this one forwards only the setting string; GetSetting takes
                // no other arguments.
                result = ((SslComponent32)component).GetSetting(setting);
            }
            else if (component is SslComponent33)
            {
                result = ((SslComponent33)component).GetSetting(setting);
            }
            else if (component is ConfigComponent50)
            {
                result = ((ConfigComponent50)component).GetSetting(setting);
            }
            else if (component is ConfigComponent51)
            {
                result = ((ConfigComponent51)component).GetSetting(setting);
            }
            else if (component is ConfigComponent52)
            {
                result = ((ConfigComponent52)component).GetSetting(setting);
            }
            else if (component is ConfigComponent53)
            {
                result = ((ConfigComponent53)component).GetSetting(setting);
            }
            else if (component is ConfigComponent54)
            {
                result = ((ConfigComponent54)component).GetSetting(setting);
            }
            else if (component is ConfigComponent55)
            {
                result = ((ConfigComponent55)component).GetSetting(setting);
            }
            else if (component is ConfigComponent56)
            {
                result = ((ConfigComponent56)component).GetSetting(setting);
            }
            else if (component is ConfigComponent57)
            {
                result = ((ConfigComponent57)component).GetSetting(setting);
            }
            else if (component is SslComponent34)
            {
                result = ((SslComponent34)component).GetSetting(setting);
            }
            else if (component is ConfigComponent58)
            {
                result = ((ConfigComponent58)component).GetSetting(setting);
            }
            else if (component is ConfigComponent59)
            {
                result = ((ConfigComponent59)component).GetSetting(setting);
            }
            else if (component is ConfigComponent60)
            {
                result = ((ConfigComponent60)component).GetSetting(setting);
            }
            else if (component is ConfigComponent61)
            {
                result = ((ConfigComponent61)component).GetSetting(setting);
            }
            else if (component is ConfigComponent62)
            {
                result = ((ConfigComponent62)component).GetSetting(setting);
            }
            else if (component is ConfigComponent63)
            {
                result = ((ConfigComponent63)component).GetSetting(setting);
            }
            else if (component is ConfigComponent64)
            {
                result = ((ConfigComponent64)component).GetSetting(setting);
            }
            else if (component is SslComponent35)
            {
                result = ((SslComponent35)component).GetSetting(setting);
            }
            else if (component is ConfigComponent65)
            {
                result = ((ConfigComponent65)component).GetSetting(setting);
            }
            else if (component is ConfigComponent66)
            {
                // This is the last else-if. Any object not matched by now reaches the final block,
                // which accepts only ConfigComponent67.
                result = ((ConfigComponent66)component).GetSetting(setting);
            }
            else
            {
                // The final type is tested on its own, so any unmatched object reaches the throw
                // rather than a failing cast. That includes null, for which every is test is
                // false.
                if (!(component is ConfigComponent67))
                {
                    // Concatenation calls the object's ToString. For null it adds nothing, so the
                    // message becomes "Object  is not a configurable component". The exception
                    // type is the base Exception, so a caller catching by type cannot tell this
                    // case apart from exceptions raised inside a component.
                    throw new Exception("Object " + component + " is not a configurable component");
                }
                // Reached only when the object is a ConfigComponent67.
                result = ((ConfigComponent67)component).GetSetting(setting);
            }
            // Single exit point. Every branch that did not throw has assigned result by now.
            return result;
        }

        /// <summary>
        /// Forwards the setting string unchanged to the matched component's ResetSetting and
        /// returns nothing. It accepts exactly SslComponent1 to SslComponent35, in numeric order,
        /// plus FipsConfigurator in second place, the same set as ApplySetting. ConfigureServerCert
        /// passes a file path as the setting. Whether that file route counts as successful
        /// therefore depends only on whether this call returns without throwing.
        /// </summary>
        public static void ResetSetting(object component, string setting)
        {
            // Exceptions thrown by the component's own ResetSetting are not caught here and
            // propagate to the caller.
            if (component is SslComponent1)
            {
                ((SslComponent1)component).ResetSetting(setting);
            }
            else if (component is FipsConfigurator)
            {
                ((FipsConfigurator)component).ResetSetting(setting);
            }
            else if (component is SslComponent2)
            {
                ((SslComponent2)component).ResetSetting(setting);
            }
            else if (component is SslComponent3)
            {
                ((SslComponent3)component).ResetSetting(setting);
            }
            else if (component is SslComponent4)
            {
                ((SslComponent4)component).ResetSetting(setting);
            }
            else if (component is SslComponent5)
            {
                ((SslComponent5)component).ResetSetting(setting);
            }
            else if (component is SslComponent6)
            {
                ((SslComponent6)component).ResetSetting(setting);
            }
            else if (component is SslComponent7)
            {
                ((SslComponent7)component).ResetSetting(setting);
            }
            else if (component is SslComponent8)
            {
                ((SslComponent8)component).ResetSetting(setting);
            }
            else if (component is SslComponent9)
            {
                ((SslComponent9)component).ResetSetting(setting);
            }
            else if (component is SslComponent10)
            {
                ((SslComponent10)component).ResetSetting(setting);
            }
            else if (component is SslComponent11)
            {
                ((SslComponent11)component).ResetSetting(setting);
            }
            else if (component is SslComponent12)
            {
                ((SslComponent12)component).ResetSetting(setting);
            }
            else if (component is SslComponent13)
            {
                ((SslComponent13)component).ResetSetting(setting);
            }
            else if (component is SslComponent14)
            {
                ((SslComponent14)component).ResetSetting(setting);
            }
            else if (component is SslComponent15)
            {
                ((SslComponent15)component).ResetSetting(setting);
            }
            else if (component is SslComponent16)
            {
                ((SslComponent16)component).ResetSetting(setting);
            }
            else if (component is SslComponent17)
            {
                ((SslComponent17)component).ResetSetting(setting);
            }
            else if (component is SslComponent18)
            {
                ((SslComponent18)component).ResetSetting(setting);
            }
            else if (component is SslComponent19)
            {
                ((SslComponent19)component).ResetSetting(setting);
            }
            else if (component is SslComponent20)
            {
                ((SslComponent20)component).ResetSetting(setting);
            }
            else if (component is SslComponent21)
            {
                ((SslComponent21)component).ResetSetting(setting);
            }
            else if (component is SslComponent22)
            {
                ((SslComponent22)component).ResetSetting(setting);
            }
            else if (component is SslComponent23)
            {
                ((SslComponent23)component).ResetSetting(setting);
            }
            else if (component is SslComponent24)
            {
                ((SslComponent24)component).ResetSetting(setting);
            }
            else if (component is SslComponent25)
            {
                ((SslComponent25)component).ResetSetting(setting);
            }
            else if (component is SslComponent26)
            {
                ((SslComponent26)component).ResetSetting(setting);
            }
            else if (component is SslComponent27)
            {
                ((SslComponent27)component).ResetSetting(setting);
            }
            else if (component is SslComponent28)
            {
                ((SslComponent28)component).ResetSetting(setting);
            }
            else if (component is SslComponent29)
            {
                ((SslComponent29)component).ResetSetting(setting);
            }
            else if (component is SslComponent30)
            {
                ((SslComponent30)component).ResetSetting(setting);
            }
            else if (component is SslComponent31)
            {
                ((SslComponent31)component).ResetSetting(setting);
            }
            else if (component is SslComponent32)
            {
                ((SslComponent32)component).ResetSetting(setting);
            }
            else if (component is SslComponent33)
            {
                ((SslComponent33)component).ResetSetting(setting);
            }
            else if (component is SslComponent34)
            {
                ((SslComponent34)component).ResetSetting(setting);
            }
            else
            {
                // SslComponent35 is the last accepted type. Any other object, including any
                // ConfigComponent and null, falls through to the throw.
                if (!(component is SslComponent35))
                {
                    // This message differs from GetSetting's ("SSL-enabled" rather than
                    // "configurable"), which shows in logs which dispatcher rejected the object.
                    throw new Exception("Object " + component + " is not an SSL-enabled component");
                }
                ((SslComponent35)component).ResetSetting(setting);
            }
        }

        /// <summary>
        /// Forwards storeType, store, password and subject unchanged to the matched component. What
        /// the storeType integer selects is up to the component. ConfigureServerCert, the caller in
        /// this class, passes 9, an encoded certificate value as store, an empty password and "*"
        /// as subject. It accepts the same types as ResetSetting and rejects the same ones.
        /// </summary>
        public static void ApplySetting(object component, int storeType, string store, string password, string subject)
        {
            // The component's own exceptions pass straight to the caller. ConfigureServerCert
            // catches and logs them.
            if (component is SslComponent1)
            {
                ((SslComponent1)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is FipsConfigurator)
            {
                ((FipsConfigurator)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent2)
            {
                ((SslComponent2)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent3)
            {
                ((SslComponent3)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent4)
            {
                ((SslComponent4)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent5)
            {
                ((SslComponent5)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent6)
            {
                ((SslComponent6)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent7)
            {
                ((SslComponent7)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent8)
            {
                ((SslComponent8)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent9)
            {
                ((SslComponent9)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent10)
            {
                ((SslComponent10)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent11)
            {
                ((SslComponent11)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent12)
            {
                ((SslComponent12)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent13)
            {
                ((SslComponent13)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent14)
            {
                ((SslComponent14)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent15)
            {
                ((SslComponent15)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent16)
            {
                ((SslComponent16)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent17)
            {
                ((SslComponent17)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent18)
            {
                ((SslComponent18)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent19)
            {
                ((SslComponent19)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent20)
            {
                ((SslComponent20)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent21)
            {
                ((SslComponent21)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent22)
            {
                ((SslComponent22)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent23)
            {
                ((SslComponent23)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent24)
            {
                ((SslComponent24)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent25)
            {
                ((SslComponent25)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent26)
            {
                ((SslComponent26)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent27)
            {
                ((SslComponent27)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent28)
            {
                ((SslComponent28)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent29)
            {
                ((SslComponent29)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent30)
            {
                ((SslComponent30)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent31)
            {
                ((SslComponent31)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent32)
            {
                ((SslComponent32)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent33)
            {
                ((SslComponent33)component).ApplySetting(storeType, store, password, subject);
            }
            else if (component is SslComponent34)
            {
                ((SslComponent34)component).ApplySetting(storeType, store, password, subject);
            }
            else
            {
                // Same closing pattern as ResetSetting: only SslComponent35 is tested here, and
                // everything else, null included, throws below.
                if (!(component is SslComponent35))
                {
                    // Same message as ResetSetting uses, so a log line alone does not show which
                    // of the two rejected the object.
                    throw new Exception("Object " + component + " is not an SSL-enabled component");
                }
                ((SslComponent35)component).ApplySetting(storeType, store, password, subject);
            }
        }

        /// <summary>
        /// Applies a server certificate value to a component in up to three independent steps, each
        /// in its own try block. A failed step is logged when a logger is given and otherwise
        /// ignored, and the method itself never throws from those calls. Example: for a
        /// ConfigComponent5 and a path to an existing file, ResetSetting throws and is logged under
        /// "SSLServerCert File". ApplySetting then throws and is logged under "SSLServerCert
        /// Encoded". Only the GetSetting step succeeds.
        /// </summary>
        public static void ConfigureServerCert(object component, string serverCert, ILogSink logger)
        {
            // A null or empty serverCert makes the whole method do nothing: no component call and
            // no log entry.
            if (!StringHelper.IsNullOrEmpty(serverCert))
            {
                // A literal "*" skips both certificate-loading attempts but still falls through to
                // the CA-certs step below. That step then receives the encoded form of "*".
                if (!StringHelper.AreEqual("*", serverCert))
                {
                    // Set only when the file route completes without an exception. It stays false
                    // when the file is missing or ResetSetting threw, and false selects the
                    // encoded route below.
                    var flag = false;
                    // Only a string that names an existing file is tried as a file. Any other
                    // string goes straight to the encoded route.
                    if (StringHelper.FileExists(serverCert))
                    {
                        try
                        {
                            // The path itself is the setting passed to the component's
                            // ResetSetting. Whether this succeeds depends on the component's type
                            // and on what that method does with the path.
                            ResetSetting(component, serverCert);
                            // Placed after the call so that an exception skips it, leaving flag
                            // false and triggering the fallback.
                            flag = true;
                        }
                        catch (Exception e)
                        {
                            // Without a logger, failures in this step leave no trace and the
                            // method carries on.
                            if (logger != null)
                            {
                                // Logged with level 4 and category Ssl. Only the text from
                                // StringHelper.GetMessage is kept, not the exception object.
                                logger.Log(4, LogCategory.Ssl, "SSLServerCert File: {0}", new object[] { StringHelper.GetMessage(e) });
                            }
                        }
                    }
                    // Runs when no file exists at serverCert, and also when the file exists but
                    // ResetSetting threw. A file that cannot be reset is therefore retried as an
                    // encoded value.
                    if (!flag)
                    {
                        // A failure here is caught separately, so it never stops the CA-certs step
                        // that follows.
                        try
                        {
                            // The value goes through StringHelper.EncodeValue with false as its
                            // second argument and is passed as store, with storeType 9, an empty
                            // password and "*" as subject. An unsupported component type throws
                            // from ApplySetting and lands in the catch below.
                            ApplySetting(component, 9, StringHelper.EncodeValue(serverCert, false), "", "*");
                        }
                        catch (Exception e)
                        {
                            // Same null-logger rule as the file step: without a logger the failure
                            // is ignored silently.
                            if (logger != null)
                            {
                                // The "Encoded" label tells this failure apart from the file
                                // step's in the log.
                                logger.Log(4, LogCategory.Ssl, "SSLServerCert Encoded: {0}", new object[] { StringHelper.GetMessage(e) });
                            }
                        }
                    }
                }
                // Runs in every non-empty case: after success or failure of either earlier step,
                // and also when serverCert is "*".
                try
                {
                    // Builds a "SSLServerCACerts=" string from the encoded serverCert and hands it
                    // to GetSetting, which accepts more component types than the other two
                    // dispatchers. The returned string is discarded.
                    GetSetting(component, "SSLServerCACerts=" + StringHelper.EncodeValue(serverCert, false));
                }
                catch (Exception e)
                {
                    // A rejected type or a component exception is logged under "SSLServerCACert"
                    // when a logger exists, and ignored otherwise.
                    if (logger != null)
                    {
                        // Uses the same level 4 and Ssl category as the other two failure logs;
                        // only the label differs.
                        logger.Log(4, LogCategory.Ssl, "SSLServerCACert: {0}", new object[] { StringHelper.GetMessage(e) });
                    }
                }
            }
        }

        /// <summary>
        /// The request argument is not read. Every call returns the same ConnectionHandles.Default
        /// value, whatever request is passed.
        /// </summary>
        public static ConnectionHandle CreateDefaultHandle(IRequestBase request)
        {
            // This is the shared default handle, not a new one created for this call.
            return ConnectionHandles.Default;
        }
    }
}
