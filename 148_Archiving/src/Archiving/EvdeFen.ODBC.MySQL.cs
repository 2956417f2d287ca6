/*
 * Wraps a single CryptoCore instance behind CryptoClient. Most public members forward one call to
 * core or to one of the objects that core.bb, bT, bR, bx, bl and bD return, and guarded calls turn
 * EdiException into ClientException. Key material enters through the Load, Save and Append
 * families, which build a KeyMaterial, and key pairs through the Import, Export and Replace
 * families, which build a KeyPairPackage. Fields on those returned objects are then read and
 * written through per-group getters and setters. The constructor configures core before anything
 * else may run, Dispose ends core's use, and log and progress reports go to an optional
 * CryptoSettings.
 */
using System;
using System.IO;
using System.Data.Odbc;
using System.Data.Common;

using System.ComponentModel.Design;
using IServiceContainer = System.ComponentModel.Design.IServiceContainer;
using IServiceProvider = System.IServiceProvider;

using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Security.Principal;

namespace Archiving {
    #region CryptoClient
    /// <summary>
    /// Adapter class whose only state is the core and settings references, so every result comes
    /// either from core or from the fixed switch tables in the store-type and hash-algorithm name
    /// methods. Setters, loaders, actions and the null-test queries catch EdiException and rethrow
    /// it as ClientException built from the original. The plain getters call core without a try
    /// block, so an EdiException they raise reaches callers unwrapped.
    /// </summary>
    internal class CryptoClient : CryptoBase2, System.IDisposable {
        /// <summary>
        /// Parameterless form. Casting null to CryptoSettings selects the one-argument constructor,
        /// which delegates to the two-argument one with a null owner. With settings left null,
        /// ReportLog and ReportProgress do nothing for the life of the object.
        /// </summary>
        public CryptoClient()
            : this((CryptoSettings)null) {
        }

        /// <summary>
        /// Assigned once in the constructor and cleared by Dispose. Every member except Dispose,
        /// ReportLog and ReportProgress dereferences it. Those members must therefore not be called
        /// after Dispose, and not if construction left the field null.
        /// </summary>
        private CryptoCore core = null;
        /// <summary>
        /// Optional sink read only by ReportLog and ReportProgress, which both test it for null
        /// first. Nothing else in the class reads it, so null is a valid value.
        /// </summary>
        private CryptoSettings settings = null;

        /// <summary>
        /// Stores the settings, then builds core and pushes a fixed series of starting values into
        /// it in this order. An EdiException anywhere in the try block is caught and dropped, so
        /// construction still completes. The calls after the failing one are then skipped, and if
        /// the CryptoCore constructor itself threw, core stays null.
        /// </summary>
        public CryptoClient(CryptoSettings cryptoSettings, object owner) {
            this.settings = cryptoSettings;
            try {
                // core receives this client plus an owner. A null owner is replaced by this, so
                // core is always given a non-null owner reference.
                this.core = new CryptoCore(this, owner == null ? this : owner);
                // M is the member SetHashAlgorithm(int) calls, so this matches
                // SetHashAlgorithm(2). In the table of GetHashAlgorithmName, code 2 is the name
                // "SHA256".
                this.core.M(2);
                // The next five calls use the same core members as Update (r), SetIv (G), SetMode
                // (f), SetNonce (O) and SetPublicName (t). Each is given an empty array or an
                // empty string as its starting input.
                this.core.r(new byte[0]);
                this.core.G(new byte[0]);
                this.core.f("");
                this.core.O(new byte[0]);
                this.core.t("");
                // These four flags go through the members used by SetPublicFlag (H), SetReady (K),
                // SetEncrypted (D) and SetSigned (V), and each one starts at false.
                this.core.H(false);
                this.core.K(false);
                this.core.D(false);
                this.core.V(false);
            }
            catch (EdiException) {
            }
        }

        /// <summary>
        /// Delegates with a null owner, which the main constructor replaces with this.
        /// </summary>
        public CryptoClient(CryptoSettings cryptoSettings)
            : this(cryptoSettings, null) {
        }

        /// <summary>
        /// Disposes core and nulls the field, so a second call finds null and returns without doing
        /// anything. It leaves settings alone and does not catch exceptions from core.Dispose.
        /// </summary>
        public void Dispose() {
            bool isNull = this.core == null;
            if (!isNull) {
                this.core.Dispose();
                this.core = null;
            }
        }

        /// <summary>
        /// Passes a KeyMaterial from its parameterless constructor to core.xr. Each Load overload
        /// differs from the Save and Append overload with the same parameters only in the core
        /// member it calls: xr here, xD for Save and xM for Append.
        /// </summary>
        public virtual void LoadEmpty() {
            try {
                this.core.xr(new KeyMaterial());
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The string goes into KeyMaterial unchanged. Strings are immutable, so no copy is needed,
        /// unlike the byte[] overload below.
        /// </summary>
        public virtual void LoadData(string value) {
            try {
                this.core.xr(new KeyMaterial(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the array before wrapping it, so later writes to the caller's array cannot change
        /// what core received. A null argument is passed on as null rather than cloned. Most byte[]
        /// setters in this class follow this clone-or-null pattern.
        /// </summary>
        public virtual void LoadData(byte[] value) {
            try {
                this.core.xr(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Store-based load. storeType is passed as a raw int with no check here, since the name
        /// tables of the Set*StoreType methods are not applied to it. store, password and subject
        /// go into the four-argument KeyMaterial constructor as given.
        /// </summary>
        public virtual void LoadPackage(int storeType, string store, string password, string subject) {
            try {
                this.core.xr(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same inputs as the four-argument string overload plus a configuration string, which
        /// selects the five-argument KeyMaterial constructor.
        /// </summary>
        public virtual void LoadPackageSecured(int storeType, string store, string password, string subject, string configuration) {
            try {
                this.core.xr(new KeyMaterial(storeType, store, password, subject, configuration));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Last argument is a byte array, which is cloned or kept null. The other three arguments
        /// pass through unchanged.
        /// </summary>
        public virtual void LoadPackage(int storeType, string store, string password, byte[] encoded) {
            try {
                this.core.xr(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Here store is a byte array and is cloned, while subject stays a string.
        /// </summary>
        public virtual void LoadPackage(int storeType, byte[] store, string password, string subject) {
            try {
                this.core.xr(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte-array store with a configuration string. Only store is copied, and the strings pass
        /// through as given.
        /// </summary>
        public virtual void LoadPackageSecured(int storeType, byte[] store, string password, string subject, string configuration) {
            try {
                this.core.xr(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, configuration));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both store and encoded are byte arrays, each cloned on its own, so either one may be
        /// null without affecting the other.
        /// </summary>
        public virtual void LoadPackage(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                this.core.xr(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Tests core.bb() for null inside a try block, so this query also wraps EdiException.
        /// Check it before any GetKey or SetKey call, because those dereference bb() without a null
        /// test.
        /// </summary>
        public virtual bool IsKeyEmpty() {
            try {
                return this.core.bb() == null;
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Like every plain GetKey getter, this calls a member on core.bb() with no null check and
        /// no try block. When IsKeyEmpty is true it throws NullReferenceException, and an
        /// EdiException from core propagates unwrapped.
        /// </summary>
        public virtual string GetKeyName() {
            string result = this.core.bb().dWW();
            return result;
        }

        /// <summary>
        /// Returns what ddu on bb() hands back and adds no copy of its own, unlike SetKeyData,
        /// which clones its input.
        /// </summary>
        public virtual byte[] GetKeyData() {
            byte[] result = this.core.bb().ddu();
            return result;
        }

        /// <summary>
        /// Copies the array, or keeps null, and passes it to K on bb(). SetKeyDataRange and the
        /// string overload use the same K member, so all three write through one entry point.
        /// </summary>
        public virtual void SetKeyData(byte[] value) {
            try {
                this.core.bb().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hands buffer, offset and count to ByteConverter.BQ and passes the result to K. This
        /// method checks neither offset nor count itself.
        /// </summary>
        public virtual void SetKeyDataRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bb().K(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The string goes through ByteConverter.sQ before reaching K, the member the array
        /// overloads use. What sQ accepts is decided inside sQ.
        /// </summary>
        public virtual void SetKeyData(string value) {
            try {
                this.core.bb().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Issuer is read through dWi on bb(). This class offers no setter for it, only for the
        /// subject below.
        /// </summary>
        public virtual string GetKeyIssuer() {
            string result = this.core.bb().dWi();
            return result;
        }

        /// <summary>
        /// Read through dWm. SetKeySubject writes through y, a different member, so any link
        /// between the two lives inside the bb() object.
        /// </summary>
        public virtual string GetKeySubject() {
            string result = this.core.bb().dWm();
            return result;
        }

        /// <summary>
        /// Writes through y on bb() and wraps EdiException. A null bb() still raises
        /// NullReferenceException, which the EdiException catch does not handle.
        /// </summary>
        public virtual void SetKeySubject(string value) {
            try {
                this.core.bb().y(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Thumbprint, friendly name, container, algorithm, serial, private flag, provider, usage
        /// and extension are pass-through reads of members on bb(). Of these, only the friendly
        /// name has a setter.
        /// </summary>
        public virtual string GetKeyThumbprint() {
            string result = this.core.bb().dih();
            return result;
        }

        public virtual string GetKeyFriendlyName() {
            string result = this.core.bb().dik();
            return result;
        }

        public virtual string GetKeyContainer() {
            string result = this.core.bb().diR();
            return result;
        }

        public virtual string GetKeyAlgorithm() {
            string result = this.core.bb().dWR();
            return result;
        }

        public virtual string GetKeySerial() {
            string result = this.core.bb().dWB();
            return result;
        }

        /// <summary>
        /// Returns the bool from dWS unchanged. The same null precondition on bb() as the other
        /// getters applies.
        /// </summary>
        public virtual bool HasKeyPrivate() {
            bool result = this.core.bb().dWS();
            return result;
        }

        public virtual string GetKeyProvider() {
            string result = this.core.bb().dWl();
            return result;
        }

        public virtual string GetKeyUsage() {
            string result = this.core.bb().dWN();
            return result;
        }

        public virtual string GetKeyExtension() {
            string result = this.core.bb().dWx();
            return result;
        }

        /// <summary>
        /// Writes through j on bb(), while GetKeyFriendlyName reads dik. Whether a write shows up
        /// in the next read is decided by that object.
        /// </summary>
        public virtual void SetKeyFriendlyName(string value) {
            try {
                this.core.bb().j(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int from dWY unchanged, with no unit conversion or range applied here.
        /// </summary>
        public virtual int GetKeyLength() {
            int result = this.core.bb().dWY();
            return result;
        }

        /// <summary>
        /// Passphrase and public text are read-only in this class, read through dWa and dWF.
        /// </summary>
        public virtual string GetKeyPassphrase() {
            string result = this.core.bb().dWa();
            return result;
        }

        public virtual string GetKeyPublicText() {
            string result = this.core.bb().dWF();
            return result;
        }

        /// <summary>
        /// Raw access reads through ddS and writes through H. This is a separate pair from the Data
        /// accessors (ddu and K), so the two are set independently at this level.
        /// </summary>
        public virtual byte[] GetKeyRaw() {
            byte[] result = this.core.bb().ddS();
            return result;
        }

        /// <summary>
        /// Clones the array, or keeps null, before handing it to H.
        /// </summary>
        public virtual void SetKeyRaw(byte[] value) {
            try {
                this.core.bb().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Range form that feeds ByteConverter.BQ's result to H, with no bounds check of its own.
        /// </summary>
        public virtual void SetKeyRawRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bb().H(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// String form; ByteConverter.sQ's result goes to the same H member.
        /// </summary>
        public virtual void SetKeyRaw(string value) {
            try {
                this.core.bb().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads ddB on bb() with no argument. core also has a ddB that takes a string, used by
        /// GetAliasFor, and the two are separate calls.
        /// </summary>
        public virtual string GetKeyAlias() {
            string result = this.core.bb().ddB();
            return result;
        }

        /// <summary>
        /// Writes the alias through X on bb() and wraps EdiException.
        /// </summary>
        public virtual void SetKeyAlias(string value) {
            try {
                this.core.bb().X(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw code from ddN. GetKeyStoreTypeName turns that code into a name.
        /// </summary>
        public virtual int GetKeyStoreType() {
            int result = this.core.bb().ddN();
            return result;
        }

        /// <summary>
        /// Maps the code from GetKeyStoreType to a name with a fixed table. Codes 0 through 23 are
        /// contiguous and 99 is "AUTO". Example: code 3 gives "PFXBLOB", while code 24 or 50
        /// reaches default, whose EdiException is caught below and rethrown as ClientException. The
        /// table must stay in step with SetKeyStoreType(string), which maps the same names back to
        /// the same numbers.
        /// </summary>
        public virtual string GetKeyStoreTypeName() {
            int value;
            string text;
            try {
                // The call sits inside the try, so an EdiException from core here is wrapped too.
                // A NullReferenceException from an empty bb() is not.
                value = this.GetKeyStoreType();
                int code = value;
                switch (code) {
                    case 0: text = "USER";
                        break;
                    case 1: text = "MACHINE";
                        break;
                    case 2: text = "PFXFILE";
                        break;
                    case 3: text = "PFXBLOB";
                        break;
                    case 4: text = "JKSFILE";
                        break;
                    case 5: text = "JKSBLOB";
                        break;
                    case 6: text = "PEMKEY_FILE";
                        break;
                    case 7: text = "PEMKEY_BLOB";
                        break;
                    case 8: text = "PUBLIC_KEY_FILE";
                        break;
                    case 9: text = "PUBLIC_KEY_BLOB";
                        break;
                    case 10: text = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11: text = "P7BFILE";
                        break;
                    case 12: text = "P7BBLOB";
                        break;
                    case 13: text = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14: text = "PPKFILE";
                        break;
                    case 15: text = "PPKBLOB";
                        break;
                    case 16: text = "XMLFILE";
                        break;
                    case 17: text = "XMLBLOB";
                        break;
                    case 18: text = "JWKFILE";
                        break;
                    case 19: text = "JWKBLOB";
                        break;
                    case 20: text = "SECURITY_KEY";
                        break;
                    case 21: text = "BCFKSFILE";
                        break;
                    case 22: text = "BCFKSBLOB";
                        break;
                    case 23: text = "PKCS11";
                        break;
                    case 99: text = "AUTO";
                        break;
                    // The message embeds the number, for example "The Enum value '24' is
                    // invalid.".
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
            // text is always assigned at this point, because every switch path either sets it or
            // throws.
            return text;
        }

        /// <summary>
        /// Passes the int to n on bb() with no check against the name table. If n accepts a code
        /// the table lacks, GetKeyStoreTypeName will throw for it later.
        /// </summary>
        public virtual void SetKeyStoreType(int value) {
            try {
                this.core.bb().n(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Inverse of GetKeyStoreTypeName: upper-cases the argument, maps each name to its code and
        /// calls the int overload. Example: "pemkey_file" becomes "PEMKEY_FILE" and sets 6. A null
        /// argument throws before ToUpper, and an unknown name reaches default; both are rethrown
        /// as ClientException.
        /// </summary>
        public virtual void SetKeyStoreType(string value) {
            try {
                bool flag = value == null;
                if (flag) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                // ToUpper uses the current culture, so matching ignores case only as far as that
                // culture's upper-casing maps letters onto these ASCII names.
                string text = value.ToUpper();
                string text2 = text;
                switch (text2) {
                    // The int overload has its own try block, so an EdiException from n is wrapped
                    // there before it gets back here.
                    case "USER": this.SetKeyStoreType(0);
                        break;
                    case "MACHINE": this.SetKeyStoreType(1);
                        break;
                    case "PFXFILE": this.SetKeyStoreType(2);
                        break;
                    case "PFXBLOB": this.SetKeyStoreType(3);
                        break;
                    case "JKSFILE": this.SetKeyStoreType(4);
                        break;
                    case "JKSBLOB": this.SetKeyStoreType(5);
                        break;
                    case "PEMKEY_FILE": this.SetKeyStoreType(6);
                        break;
                    case "PEMKEY_BLOB": this.SetKeyStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE": this.SetKeyStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB": this.SetKeyStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB": this.SetKeyStoreType(10);
                        break;
                    case "P7BFILE": this.SetKeyStoreType(11);
                        break;
                    case "P7BBLOB": this.SetKeyStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE": this.SetKeyStoreType(13);
                        break;
                    case "PPKFILE": this.SetKeyStoreType(14);
                        break;
                    case "PPKBLOB": this.SetKeyStoreType(15);
                        break;
                    case "XMLFILE": this.SetKeyStoreType(16);
                        break;
                    case "XMLBLOB": this.SetKeyStoreType(17);
                        break;
                    case "JWKFILE": this.SetKeyStoreType(18);
                        break;
                    case "JWKBLOB": this.SetKeyStoreType(19);
                        break;
                    case "SECURITY_KEY": this.SetKeyStoreType(20);
                        break;
                    case "BCFKSFILE": this.SetKeyStoreType(21);
                        break;
                    case "BCFKSBLOB": this.SetKeyStoreType(22);
                        break;
                    case "PKCS11": this.SetKeyStoreType(23);
                        break;
                    // AUTO is the only code outside the contiguous range 0 to 23.
                    case "AUTO": this.SetKeyStoreType(99);
                        break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Common name, email, country, organization, location and state are read from bb(). Of
        /// these, only common name (through U) and state (through b) have setters.
        /// </summary>
        public virtual string GetKeyCommonName() {
            string result = this.core.bb().dWh();
            return result;
        }

        public virtual void SetKeyCommonName(string value) {
            try {
                this.core.bb().U(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetKeyEmail() {
            string result = this.core.bb().dda();
            return result;
        }

        public virtual string GetKeyCountry() {
            string result = this.core.bb().dWo();
            return result;
        }

        public virtual string GetKeyOrganization() {
            string result = this.core.bb().dWp();
            return result;
        }

        public virtual string GetKeyLocation() {
            string result = this.core.bb().dWv();
            return result;
        }

        public virtual string GetKeyState() {
            string result = this.core.bb().dWz();
            return result;
        }

        /// <summary>
        /// Writes the state through b on bb(), while GetKeyState reads dWz.
        /// </summary>
        public virtual void SetKeyState(string value) {
            try {
                this.core.bb().b(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Iterations are an int read through dim and written through nV, and no range is enforced
        /// in this class.
        /// </summary>
        public virtual int GetKeyIterations() {
            int result = this.core.bb().dim();
            return result;
        }

        public virtual void SetKeyIterations(int value) {
            try {
                this.core.bb().nV(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads did, a different member from dWN, which GetKeyUsage reads, so the two getters need
        /// not return the same string.
        /// </summary>
        public virtual string GetKeyUsageFlags() {
            string result = this.core.bb().did();
            return result;
        }

        /// <summary>
        /// Returns the raw code from core.n(). This setting lives on core, not on the bb() object,
        /// so it needs no loaded key material to be reached.
        /// </summary>
        public virtual int GetHashAlgorithm() {
            int result = this.core.n();
            return result;
        }

        /// <summary>
        /// Maps codes 0 to 8 to names. Example: the constructor's start value 2 gives "SHA256" when
        /// core.n() returns it, while 9 or any negative code goes through default and ends as
        /// ClientException.
        /// </summary>
        public virtual string GetHashAlgorithmName() {
            int value;
            string text;
            try {
                value = this.GetHashAlgorithm();
                int code = value;
                switch (code) {
                    case 0: text = "SHA1";
                        break;
                    case 1: text = "SHA224";
                        break;
                    case 2: text = "SHA256";
                        break;
                    case 3: text = "SHA384";
                        break;
                    case 4: text = "SHA512";
                        break;
                    case 5: text = "RIPEMD160";
                        break;
                    case 6: text = "MD2";
                        break;
                    case 7: text = "MD5";
                        break;
                    case 8: text = "MD5SHA1";
                        break;
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return text;
        }

        /// <summary>
        /// Passes the code to core.M, the member the constructor calls with 2. No check against the
        /// name table happens here.
        /// </summary>
        public virtual void SetHashAlgorithm(int value) {
            try {
                this.core.M(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Upper-cases the name and maps it to 0 through 8, so "sha384" sets 3 and "MD5SHA1" sets
        /// 8. Null and unknown names raise EdiException inside the try and come out as
        /// ClientException.
        /// </summary>
        public virtual void SetHashAlgorithm(string value) {
            try {
                bool flag = value == null;
                if (flag) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                string text = value.ToUpper();
                string text2 = text;
                switch (text2) {
                    case "SHA1": this.SetHashAlgorithm(0);
                        break;
                    case "SHA224": this.SetHashAlgorithm(1);
                        break;
                    case "SHA256": this.SetHashAlgorithm(2);
                        break;
                    case "SHA384": this.SetHashAlgorithm(3);
                        break;
                    case "SHA512": this.SetHashAlgorithm(4);
                        break;
                    case "RIPEMD160": this.SetHashAlgorithm(5);
                        break;
                    case "MD2": this.SetHashAlgorithm(6);
                        break;
                    case "MD5": this.SetHashAlgorithm(7);
                        break;
                    case "MD5SHA1": this.SetHashAlgorithm(8);
                        break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.D(), the parameterless overload. SetEncrypted calls a different D overload
        /// that takes a bool.
        /// </summary>
        public virtual byte[] GetDigest() {
            byte[] result = this.core.D();
            return result;
        }

        /// <summary>
        /// Passes the caller's array to core.r without cloning, unlike most byte[] setters in this
        /// class, so core receives the same array object the caller holds.
        /// </summary>
        public virtual void Update(byte[] value) {
            try {
                this.core.r(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same target member r, fed from ByteConverter.BQ with the caller's buffer, offset and
        /// count.
        /// </summary>
        public virtual void UpdateRange(byte[] buffer, int offset, int count) {
            try {
                this.core.r(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the text with TextCodec2.V, passing core.ov() as the second argument, before
        /// handing it to r. SetIvText and SetNonceText use the same conversion, so all three depend
        /// on what core.ov() returns at call time.
        /// </summary>
        public virtual void UpdateText(string value) {
            try {
                this.core.r(TextCodec2.V(value, this.core.ov()));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.b(), a separate member from the core.D() that GetDigest uses.
        /// </summary>
        public virtual byte[] GetFinalDigest() {
            byte[] result = this.core.b();
            return result;
        }

        /// <summary>
        /// Passes the array to core.G uncopied. G also received the constructor's empty start
        /// array.
        /// </summary>
        public virtual void SetIv(byte[] value) {
            try {
                this.core.G(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Range form feeding ByteConverter.BQ's result to core.G.
        /// </summary>
        public virtual void SetIvRange(byte[] buffer, int offset, int count) {
            try {
                this.core.G(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Text form using the same TextCodec2.V conversion as UpdateText before calling G.
        /// </summary>
        public virtual void SetIvText(string value) {
            try {
                this.core.G(TextCodec2.V(value, this.core.ov()));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.A(), a string result, which is a different member from the G overloads used
        /// by the setters above.
        /// </summary>
        public virtual string GetIvText() {
            string result = this.core.A();
            return result;
        }

        /// <summary>
        /// Passes the string to core.f unchanged. The constructor started it with an empty string,
        /// and no list of allowed values is checked here.
        /// </summary>
        public virtual void SetMode(string value) {
            try {
                this.core.f(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.j(), while the setters below write through core.O.
        /// </summary>
        public virtual byte[] GetNonce() {
            byte[] result = this.core.j();
            return result;
        }

        /// <summary>
        /// The array goes to core.O uncopied, like SetIv and Update rather than the cloning
        /// setters.
        /// </summary>
        public virtual void SetNonce(byte[] value) {
            try {
                this.core.O(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetNonceRange(byte[] buffer, int offset, int count) {
            try {
                this.core.O(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same TextCodec2.V conversion with core.ov() as UpdateText and SetIvText, then core.O.
        /// </summary>
        public virtual void SetNonceText(string value) {
            try {
                this.core.O(TextCodec2.V(value, this.core.ov()));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds an empty KeyPairPackage and passes it to core.xV. The Import, Export and Replace
        /// families share these three overloads and differ only in the core member called: xV, xf
        /// and xO.
        /// </summary>
        public virtual void ImportKeyPairEmpty() {
            try {
                this.core.xV(new KeyPairPackage());
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Two-array form. Both arrays are cloned on their own and either one may be null.
        /// </summary>
        public virtual void ImportKeyPair(byte[] publicKey, byte[] privateKey) {
            try {
                this.core.xV(new KeyPairPackage(publicKey != null ? (byte[])publicKey.Clone() : null, privateKey != null ? (byte[])privateKey.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Six-array form. Positions are kept, so part1 becomes the first KeyPairPackage argument
        /// and part6 the sixth, each one cloned or left null.
        /// </summary>
        public virtual void ImportKeyPairFull(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6) {
            try {
                this.core.xV(new KeyPairPackage(part1 != null ? (byte[])part1.Clone() : null, part2 != null ? (byte[])part2.Clone() : null, part3 != null ? (byte[])part3.Clone() : null, part4 != null ? (byte[])part4.Clone() : null, part5 != null ? (byte[])part5.Clone() : null, part6 != null ? (byte[])part6.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Null test on core.bx(), wrapped for EdiException. The GetPublic and SetPublic members
        /// below dereference bx() and need it non-null.
        /// </summary>
        public virtual bool IsPublicEmpty() {
            try {
                return this.core.bx() == null;
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Data, hash, signature, key bytes, chain, exponent, modulus and blob each have a getter
        /// plus three setters (array, range and string). The getters read c, H, D, A, n, b, M and U
        /// on bx(), and the setters write dNo, dNY, dNa, dNu, dNF, dNC, dNx and dNJ.
        /// </summary>
        public virtual byte[] GetPublicData() {
            byte[] result = this.core.bx().c();
            return result;
        }

        /// <summary>
        /// Copies the array, or keeps null, before passing it to dNo.
        /// </summary>
        public virtual void SetPublicData(byte[] value) {
            try {
                this.core.bx().dNo(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// buffer, offset and count go through ByteConverter.BQ, and its result goes to dNo.
        /// </summary>
        public virtual void SetPublicDataRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNo(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// String form: ByteConverter.sQ's result reaches dNo, the same member the array forms use.
        /// </summary>
        public virtual void SetPublicData(string value) {
            try {
                this.core.bx().dNo(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads H on bx(). This H takes no argument, unlike the H(byte[]) on the bb()-style
        /// objects and the H(bool) on core.
        /// </summary>
        public virtual byte[] GetPublicHash() {
            byte[] result = this.core.bx().H();
            return result;
        }

        public virtual void SetPublicHash(byte[] value) {
            try {
                this.core.bx().dNY(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicHashRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNY(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicHash(string value) {
            try {
                this.core.bx().dNY(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads D on bx(), which is unrelated to core.D() in GetDigest even though the names
        /// match.
        /// </summary>
        public virtual byte[] GetPublicSignature() {
            byte[] result = this.core.bx().D();
            return result;
        }

        public virtual void SetPublicSignature(byte[] value) {
            try {
                this.core.bx().dNa(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicSignatureRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNa(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicSignature(string value) {
            try {
                this.core.bx().dNa(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key bytes are read through A and written through dNu, again on bx().
        /// </summary>
        public virtual byte[] GetPublicKeyBytes() {
            byte[] result = this.core.bx().A();
            return result;
        }

        public virtual void SetPublicKeyBytes(byte[] value) {
            try {
                this.core.bx().dNu(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicKeyBytesRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNu(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicKeyBytes(string value) {
            try {
                this.core.bx().dNu(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Chain is read through n on bx() and written through dNF.
        /// </summary>
        public virtual byte[] GetPublicChain() {
            byte[] result = this.core.bx().n();
            return result;
        }

        public virtual void SetPublicChain(byte[] value) {
            try {
                this.core.bx().dNF(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicChainRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNF(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicChain(string value) {
            try {
                this.core.bx().dNF(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Exponent is read through b and written through dNC.
        /// </summary>
        public virtual byte[] GetPublicExponent() {
            byte[] result = this.core.bx().b();
            return result;
        }

        public virtual void SetPublicExponent(byte[] value) {
            try {
                this.core.bx().dNC(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicExponentRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNC(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicExponent(string value) {
            try {
                this.core.bx().dNC(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Modulus is read through M on bx() and written through dNx.
        /// </summary>
        public virtual byte[] GetPublicModulus() {
            byte[] result = this.core.bx().M();
            return result;
        }

        public virtual void SetPublicModulus(byte[] value) {
            try {
                this.core.bx().dNx(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicModulusRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNx(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicModulus(string value) {
            try {
                this.core.bx().dNx(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Text and label are string-only: s and L read them, dNz and dNv write them, and no
        /// conversion happens in between.
        /// </summary>
        public virtual string GetPublicText() {
            string result = this.core.bx().s();
            return result;
        }

        public virtual void SetPublicText(string value) {
            try {
                this.core.bx().dNz(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPublicLabel() {
            string result = this.core.bx().L();
            return result;
        }

        public virtual void SetPublicLabel(string value) {
            try {
                this.core.bx().dNv(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads U on bx(). core.U(), called with no object in between, is a different call, used
        /// by GetPublicName.
        /// </summary>
        public virtual byte[] GetPublicBlob() {
            byte[] result = this.core.bx().U();
            return result;
        }

        public virtual void SetPublicBlob(byte[] value) {
            try {
                this.core.bx().dNJ(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicBlobRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bx().dNJ(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPublicBlob(string value) {
            try {
                this.core.bx().dNJ(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.U() directly rather than through bx(), so it does not need IsPublicEmpty to
        /// be false. Its setter t was called with an empty string by the constructor.
        /// </summary>
        public virtual string GetPublicName() {
            string result = this.core.U();
            return result;
        }

        public virtual void SetPublicName(string value) {
            try {
                this.core.t(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the parameterless core.G(), distinct from the G(byte[]) overload that SetIv writes
        /// through.
        /// </summary>
        public virtual byte[] GetPublicNonce() {
            byte[] result = this.core.G();
            return result;
        }

        /// <summary>
        /// Reads core.s(). SetPublicFlag writes through core.H(bool).
        /// </summary>
        public virtual bool IsPublicFlag() {
            bool result = this.core.s();
            return result;
        }

        /// <summary>
        /// H here is the bool overload on core, not the H(byte[]) on the bb(), bT() or bR()
        /// objects. The constructor started it at false.
        /// </summary>
        public virtual void SetPublicFlag(bool value) {
            try {
                this.core.H(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Save family: the same KeyMaterial overloads as the Load family, but each passes the
        /// object to core.xD.
        /// </summary>
        public virtual void SaveEmpty() {
            try {
                this.core.xD(new KeyMaterial());
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SaveData(string value) {
            try {
                this.core.xD(new KeyMaterial(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the array, or keeps null, as LoadData(byte[]) does, before building the
        /// KeyMaterial.
        /// </summary>
        public virtual void SaveData(byte[] value) {
            try {
                this.core.xD(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw storeType int and string store, passed into the four-argument KeyMaterial without
        /// checks.
        /// </summary>
        public virtual void SavePackage(int storeType, string store, string password, string subject) {
            try {
                this.core.xD(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Adds the configuration string, which selects the five-argument KeyMaterial constructor.
        /// </summary>
        public virtual void SavePackageSecured(int storeType, string store, string password, string subject, string configuration) {
            try {
                this.core.xD(new KeyMaterial(storeType, store, password, subject, configuration));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only encoded is copied; the store path and password stay strings.
        /// </summary>
        public virtual void SavePackage(int storeType, string store, string password, byte[] encoded) {
            try {
                this.core.xD(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte-array store, cloned or kept null, with subject as a string.
        /// </summary>
        public virtual void SavePackage(int storeType, byte[] store, string password, string subject) {
            try {
                this.core.xD(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte-array store plus configuration, with only store copied.
        /// </summary>
        public virtual void SavePackageSecured(int storeType, byte[] store, string password, string subject, string configuration) {
            try {
                this.core.xD(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, configuration));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned on their own before reaching core.xD.
        /// </summary>
        public virtual void SavePackage(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                this.core.xD(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Null test on core.bT(). The Cert accessors mirror the Key accessors member for member,
        /// only on bT() instead of bb().
        /// </summary>
        public virtual bool IsCertEmpty() {
            try {
                return this.core.bT() == null;
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same precondition as the Key getters: with bT() null this throws NullReferenceException,
        /// and an EdiException passes through unwrapped.
        /// </summary>
        public virtual string GetCertName() {
            string result = this.core.bT().dWW();
            return result;
        }

        public virtual byte[] GetCertData() {
            byte[] result = this.core.bT().ddu();
            return result;
        }

        /// <summary>
        /// Clone-or-null copy passed to K on bT(); the range and string overloads feed the same K.
        /// </summary>
        public virtual void SetCertData(byte[] value) {
            try {
                this.core.bT().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertDataRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bT().K(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertData(string value) {
            try {
                this.core.bT().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertIssuer() {
            string result = this.core.bT().dWi();
            return result;
        }

        public virtual string GetCertSubject() {
            string result = this.core.bT().dWm();
            return result;
        }

        /// <summary>
        /// Writes through y on bT(), while GetCertSubject reads dWm.
        /// </summary>
        public virtual void SetCertSubject(string value) {
            try {
                this.core.bT().y(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertThumbprint() {
            string result = this.core.bT().dih();
            return result;
        }

        public virtual string GetCertFriendlyName() {
            string result = this.core.bT().dik();
            return result;
        }

        public virtual string GetCertContainer() {
            string result = this.core.bT().diR();
            return result;
        }

        public virtual string GetCertAlgorithm() {
            string result = this.core.bT().dWR();
            return result;
        }

        public virtual string GetCertSerial() {
            string result = this.core.bT().dWB();
            return result;
        }

        /// <summary>
        /// Returns dWS from bT() unchanged.
        /// </summary>
        public virtual bool HasCertPrivate() {
            bool result = this.core.bT().dWS();
            return result;
        }

        public virtual string GetCertProvider() {
            string result = this.core.bT().dWl();
            return result;
        }

        public virtual string GetCertUsage() {
            string result = this.core.bT().dWN();
            return result;
        }

        public virtual string GetCertExtension() {
            string result = this.core.bT().dWx();
            return result;
        }

        public virtual void SetCertFriendlyName(string value) {
            try {
                this.core.bT().j(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads dWY, the same member GetKeyLength reads, only on bT().
        /// </summary>
        public virtual int GetCertKeyLength() {
            int result = this.core.bT().dWY();
            return result;
        }

        public virtual string GetCertPassphrase() {
            string result = this.core.bT().dWa();
            return result;
        }

        public virtual string GetCertPublicText() {
            string result = this.core.bT().dWF();
            return result;
        }

        public virtual byte[] GetCertRaw() {
            byte[] result = this.core.bT().ddS();
            return result;
        }

        /// <summary>
        /// Raw write through H on bT(), independent of the Data pair ddu and K.
        /// </summary>
        public virtual void SetCertRaw(byte[] value) {
            try {
                this.core.bT().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertRawRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bT().H(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertRaw(string value) {
            try {
                this.core.bT().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertAlias() {
            string result = this.core.bT().ddB();
            return result;
        }

        public virtual void SetCertAlias(string value) {
            try {
                this.core.bT().X(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw code from ddN on bT(); GetCertStoreTypeName names it.
        /// </summary>
        public virtual int GetCertStoreType() {
            int result = this.core.bT().ddN();
            return result;
        }

        /// <summary>
        /// Same table as GetKeyStoreTypeName, applied to GetCertStoreType. Key, Cert and Trust each
        /// carry their own copy of this table and of its inverse, so a code added to one must be
        /// added to all six to keep names and codes matching.
        /// </summary>
        public virtual string GetCertStoreTypeName() {
            int value;
            string text;
            try {
                value = this.GetCertStoreType();
                int code = value;
                switch (code) {
                    case 0: text = "USER";
                        break;
                    case 1: text = "MACHINE";
                        break;
                    case 2: text = "PFXFILE";
                        break;
                    case 3: text = "PFXBLOB";
                        break;
                    case 4: text = "JKSFILE";
                        break;
                    case 5: text = "JKSBLOB";
                        break;
                    case 6: text = "PEMKEY_FILE";
                        break;
                    case 7: text = "PEMKEY_BLOB";
                        break;
                    case 8: text = "PUBLIC_KEY_FILE";
                        break;
                    case 9: text = "PUBLIC_KEY_BLOB";
                        break;
                    case 10: text = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11: text = "P7BFILE";
                        break;
                    case 12: text = "P7BBLOB";
                        break;
                    case 13: text = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14: text = "PPKFILE";
                        break;
                    case 15: text = "PPKBLOB";
                        break;
                    case 16: text = "XMLFILE";
                        break;
                    case 17: text = "XMLBLOB";
                        break;
                    case 18: text = "JWKFILE";
                        break;
                    case 19: text = "JWKBLOB";
                        break;
                    case 20: text = "SECURITY_KEY";
                        break;
                    case 21: text = "BCFKSFILE";
                        break;
                    case 22: text = "BCFKSBLOB";
                        break;
                    case 23: text = "PKCS11";
                        break;
                    case 99: text = "AUTO";
                        break;
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return text;
        }

        /// <summary>
        /// Passes the code to n on bT() without a table check.
        /// </summary>
        public virtual void SetCertStoreType(int value) {
            try {
                this.core.bT().n(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same name-to-code mapping as SetKeyStoreType(string), routed to SetCertStoreType(int)
        /// and so to n on bT(). Example: "Jksblob" upper-cases to "JKSBLOB" and sets 5.
        /// </summary>
        public virtual void SetCertStoreType(string value) {
            try {
                bool flag = value == null;
                if (flag) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                string text = value.ToUpper();
                string text2 = text;
                switch (text2) {
                    case "USER": this.SetCertStoreType(0);
                        break;
                    case "MACHINE": this.SetCertStoreType(1);
                        break;
                    case "PFXFILE": this.SetCertStoreType(2);
                        break;
                    case "PFXBLOB": this.SetCertStoreType(3);
                        break;
                    case "JKSFILE": this.SetCertStoreType(4);
                        break;
                    case "JKSBLOB": this.SetCertStoreType(5);
                        break;
                    case "PEMKEY_FILE": this.SetCertStoreType(6);
                        break;
                    case "PEMKEY_BLOB": this.SetCertStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE": this.SetCertStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB": this.SetCertStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB": this.SetCertStoreType(10);
                        break;
                    case "P7BFILE": this.SetCertStoreType(11);
                        break;
                    case "P7BBLOB": this.SetCertStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE": this.SetCertStoreType(13);
                        break;
                    case "PPKFILE": this.SetCertStoreType(14);
                        break;
                    case "PPKBLOB": this.SetCertStoreType(15);
                        break;
                    case "XMLFILE": this.SetCertStoreType(16);
                        break;
                    case "XMLBLOB": this.SetCertStoreType(17);
                        break;
                    case "JWKFILE": this.SetCertStoreType(18);
                        break;
                    case "JWKBLOB": this.SetCertStoreType(19);
                        break;
                    case "SECURITY_KEY": this.SetCertStoreType(20);
                        break;
                    case "BCFKSFILE": this.SetCertStoreType(21);
                        break;
                    case "BCFKSBLOB": this.SetCertStoreType(22);
                        break;
                    case "PKCS11": this.SetCertStoreType(23);
                        break;
                    case "AUTO": this.SetCertStoreType(99);
                        break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Common name is read through dWh on bT(); the setter below writes through U.
        /// </summary>
        public virtual string GetCertCommonName() {
            string result = this.core.bT().dWh();
            return result;
        }

        public virtual void SetCertCommonName(string value) {
            try {
                this.core.bT().U(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertEmail() {
            string result = this.core.bT().dda();
            return result;
        }

        public virtual string GetCertCountry() {
            string result = this.core.bT().dWo();
            return result;
        }

        public virtual string GetCertOrganization() {
            string result = this.core.bT().dWp();
            return result;
        }

        public virtual string GetCertLocation() {
            string result = this.core.bT().dWv();
            return result;
        }

        public virtual string GetCertState() {
            string result = this.core.bT().dWz();
            return result;
        }

        public virtual void SetCertState(string value) {
            try {
                this.core.bT().b(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Iterations are an int read through dim on bT(), written through nV, with no range
        /// applied here.
        /// </summary>
        public virtual int GetCertIterations() {
            int result = this.core.bT().dim();
            return result;
        }

        public virtual void SetCertIterations(int value) {
            try {
                this.core.bT().nV(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads did on bT(), separate from GetCertUsage's dWN.
        /// </summary>
        public virtual string GetCertUsageFlags() {
            string result = this.core.bT().did();
            return result;
        }

        /// <summary>
        /// Export family: the same KeyPairPackage overloads as ImportKeyPair, passed to core.xf.
        /// </summary>
        public virtual void ExportKeyPairEmpty() {
            try {
                this.core.xf(new KeyPairPackage());
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void ExportKeyPair(byte[] publicKey, byte[] privateKey) {
            try {
                this.core.xf(new KeyPairPackage(publicKey != null ? (byte[])publicKey.Clone() : null, privateKey != null ? (byte[])privateKey.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Six arrays are cloned in order into a new KeyPairPackage, with null kept as null.
        /// </summary>
        public virtual void ExportKeyPairFull(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6) {
            try {
                this.core.xf(new KeyPairPackage(part1 != null ? (byte[])part1.Clone() : null, part2 != null ? (byte[])part2.Clone() : null, part3 != null ? (byte[])part3.Clone() : null, part4 != null ? (byte[])part4.Clone() : null, part5 != null ? (byte[])part5.Clone() : null, part6 != null ? (byte[])part6.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Null test on core.bl(). The Private accessors use the same member names on bl() that the
        /// Public ones use on bx().
        /// </summary>
        public virtual bool IsPrivateEmpty() {
            try {
                return this.core.bl() == null;
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads c on bl(). It throws NullReferenceException when IsPrivateEmpty is true, and
        /// EdiException is not wrapped.
        /// </summary>
        public virtual byte[] GetPrivateData() {
            byte[] result = this.core.bl().c();
            return result;
        }

        /// <summary>
        /// Clone-or-null copy to dNo on bl().
        /// </summary>
        public virtual void SetPrivateData(byte[] value) {
            try {
                this.core.bl().dNo(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateDataRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNo(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateData(string value) {
            try {
                this.core.bl().dNo(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hash is read through H on bl() and written through dNY.
        /// </summary>
        public virtual byte[] GetPrivateHash() {
            byte[] result = this.core.bl().H();
            return result;
        }

        public virtual void SetPrivateHash(byte[] value) {
            try {
                this.core.bl().dNY(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateHashRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNY(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateHash(string value) {
            try {
                this.core.bl().dNY(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signature is read through D on bl() and written through dNa.
        /// </summary>
        public virtual byte[] GetPrivateSignature() {
            byte[] result = this.core.bl().D();
            return result;
        }

        public virtual void SetPrivateSignature(byte[] value) {
            try {
                this.core.bl().dNa(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateSignatureRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNa(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateSignature(string value) {
            try {
                this.core.bl().dNa(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key bytes are read through A on bl() and written through dNu.
        /// </summary>
        public virtual byte[] GetPrivateKeyBytes() {
            byte[] result = this.core.bl().A();
            return result;
        }

        public virtual void SetPrivateKeyBytes(byte[] value) {
            try {
                this.core.bl().dNu(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateKeyBytesRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNu(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateKeyBytes(string value) {
            try {
                this.core.bl().dNu(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Chain is read through n on bl() and written through dNF.
        /// </summary>
        public virtual byte[] GetPrivateChain() {
            byte[] result = this.core.bl().n();
            return result;
        }

        public virtual void SetPrivateChain(byte[] value) {
            try {
                this.core.bl().dNF(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateChainRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNF(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateChain(string value) {
            try {
                this.core.bl().dNF(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Exponent is read through b on bl() and written through dNC.
        /// </summary>
        public virtual byte[] GetPrivateExponent() {
            byte[] result = this.core.bl().b();
            return result;
        }

        public virtual void SetPrivateExponent(byte[] value) {
            try {
                this.core.bl().dNC(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateExponentRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNC(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateExponent(string value) {
            try {
                this.core.bl().dNC(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Modulus is read through M on bl() and written through dNx.
        /// </summary>
        public virtual byte[] GetPrivateModulus() {
            byte[] result = this.core.bl().M();
            return result;
        }

        public virtual void SetPrivateModulus(byte[] value) {
            try {
                this.core.bl().dNx(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateModulusRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNx(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateModulus(string value) {
            try {
                this.core.bl().dNx(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// String-only text, read through s and written through dNz.
        /// </summary>
        public virtual string GetPrivateText() {
            string result = this.core.bl().s();
            return result;
        }

        public virtual void SetPrivateText(string value) {
            try {
                this.core.bl().dNz(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// String-only label, read through L and written through dNv.
        /// </summary>
        public virtual string GetPrivateLabel() {
            string result = this.core.bl().L();
            return result;
        }

        public virtual void SetPrivateLabel(string value) {
            try {
                this.core.bl().dNv(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Blob is read through U on bl() and written through dNJ; the range and string overloads
        /// go through ByteConverter first.
        /// </summary>
        public virtual byte[] GetPrivateBlob() {
            byte[] result = this.core.bl().U();
            return result;
        }

        public virtual void SetPrivateBlob(byte[] value) {
            try {
                this.core.bl().dNJ(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateBlobRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bl().dNJ(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrivateBlob(string value) {
            try {
                this.core.bl().dNJ(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Append family: the same KeyMaterial overloads again, this time passed to core.xM.
        /// </summary>
        public virtual void AppendEmpty() {
            try {
                this.core.xM(new KeyMaterial());
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendData(string value) {
            try {
                this.core.xM(new KeyMaterial(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the array, or keeps null, before wrapping it.
        /// </summary>
        public virtual void AppendData(byte[] value) {
            try {
                this.core.xM(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendPackage(int storeType, string store, string password, string subject) {
            try {
                this.core.xM(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendPackageSecured(int storeType, string store, string password, string subject, string configuration) {
            try {
                this.core.xM(new KeyMaterial(storeType, store, password, subject, configuration));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendPackage(int storeType, string store, string password, byte[] encoded) {
            try {
                this.core.xM(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendPackage(int storeType, byte[] store, string password, string subject) {
            try {
                this.core.xM(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendPackageSecured(int storeType, byte[] store, string password, string subject, string configuration) {
            try {
                this.core.xM(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, configuration));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned on their own before reaching core.xM.
        /// </summary>
        public virtual void AppendPackage(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                this.core.xM(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Null test on core.bR(). The Trust accessors repeat the Key and Cert set on bR().
        /// </summary>
        public virtual bool IsTrustEmpty() {
            try {
                return this.core.bR() == null;
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same precondition as the other getters, now on bR(): NullReferenceException when
        /// IsTrustEmpty is true, and EdiException unwrapped.
        /// </summary>
        public virtual string GetTrustName() {
            string result = this.core.bR().dWW();
            return result;
        }

        public virtual byte[] GetTrustData() {
            byte[] result = this.core.bR().ddu();
            return result;
        }

        /// <summary>
        /// Clone-or-null copy passed to K on bR().
        /// </summary>
        public virtual void SetTrustData(byte[] value) {
            try {
                this.core.bR().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTrustDataRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bR().K(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTrustData(string value) {
            try {
                this.core.bR().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTrustIssuer() {
            string result = this.core.bR().dWi();
            return result;
        }

        public virtual string GetTrustSubject() {
            string result = this.core.bR().dWm();
            return result;
        }

        public virtual void SetTrustSubject(string value) {
            try {
                this.core.bR().y(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTrustThumbprint() {
            string result = this.core.bR().dih();
            return result;
        }

        public virtual string GetTrustFriendlyName() {
            string result = this.core.bR().dik();
            return result;
        }

        public virtual string GetTrustContainer() {
            string result = this.core.bR().diR();
            return result;
        }

        public virtual string GetTrustAlgorithm() {
            string result = this.core.bR().dWR();
            return result;
        }

        public virtual string GetTrustSerial() {
            string result = this.core.bR().dWB();
            return result;
        }

        public virtual bool HasTrustPrivate() {
            bool result = this.core.bR().dWS();
            return result;
        }

        public virtual string GetTrustProvider() {
            string result = this.core.bR().dWl();
            return result;
        }

        public virtual string GetTrustUsage() {
            string result = this.core.bR().dWN();
            return result;
        }

        public virtual string GetTrustExtension() {
            string result = this.core.bR().dWx();
            return result;
        }

        public virtual void SetTrustFriendlyName(string value) {
            try {
                this.core.bR().j(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads dWY on bR(), the member GetKeyLength and GetCertKeyLength also read on their
        /// objects.
        /// </summary>
        public virtual int GetTrustKeyLength() {
            int result = this.core.bR().dWY();
            return result;
        }

        public virtual string GetTrustPassphrase() {
            string result = this.core.bR().dWa();
            return result;
        }

        public virtual string GetTrustPublicText() {
            string result = this.core.bR().dWF();
            return result;
        }

        public virtual byte[] GetTrustRaw() {
            byte[] result = this.core.bR().ddS();
            return result;
        }

        /// <summary>
        /// Raw write through H on bR(), separate from the K used by SetTrustData.
        /// </summary>
        public virtual void SetTrustRaw(byte[] value) {
            try {
                this.core.bR().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTrustRawRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bR().H(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTrustRaw(string value) {
            try {
                this.core.bR().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTrustAlias() {
            string result = this.core.bR().ddB();
            return result;
        }

        public virtual void SetTrustAlias(string value) {
            try {
                this.core.bR().X(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw code from ddN on bR().
        /// </summary>
        public virtual int GetTrustStoreType() {
            int result = this.core.bR().ddN();
            return result;
        }

        /// <summary>
        /// Third copy of the store-type table, here applied to GetTrustStoreType. Example: code 23
        /// gives "PKCS11" and 99 gives "AUTO"; anything else outside 0 to 23 becomes
        /// ClientException.
        /// </summary>
        public virtual string GetTrustStoreTypeName() {
            int value;
            string text;
            try {
                value = this.GetTrustStoreType();
                int code = value;
                switch (code) {
                    case 0: text = "USER";
                        break;
                    case 1: text = "MACHINE";
                        break;
                    case 2: text = "PFXFILE";
                        break;
                    case 3: text = "PFXBLOB";
                        break;
                    case 4: text = "JKSFILE";
                        break;
                    case 5: text = "JKSBLOB";
                        break;
                    case 6: text = "PEMKEY_FILE";
                        break;
                    case 7: text = "PEMKEY_BLOB";
                        break;
                    case 8: text = "PUBLIC_KEY_FILE";
                        break;
                    case 9: text = "PUBLIC_KEY_BLOB";
                        break;
                    case 10: text = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11: text = "P7BFILE";
                        break;
                    case 12: text = "P7BBLOB";
                        break;
                    case 13: text = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14: text = "PPKFILE";
                        break;
                    case 15: text = "PPKBLOB";
                        break;
                    case 16: text = "XMLFILE";
                        break;
                    case 17: text = "XMLBLOB";
                        break;
                    case 18: text = "JWKFILE";
                        break;
                    case 19: text = "JWKBLOB";
                        break;
                    case 20: text = "SECURITY_KEY";
                        break;
                    case 21: text = "BCFKSFILE";
                        break;
                    case 22: text = "BCFKSBLOB";
                        break;
                    case 23: text = "PKCS11";
                        break;
                    case 99: text = "AUTO";
                        break;
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return text;
        }

        /// <summary>
        /// Passes the code to n on bR() without a table check.
        /// </summary>
        public virtual void SetTrustStoreType(int value) {
            try {
                this.core.bR().n(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Name-to-code mapping for the Trust group. Example: "xmlblob" sets 17 on bR() through
        /// SetTrustStoreType(int).
        /// </summary>
        public virtual void SetTrustStoreType(string value) {
            try {
                bool flag = value == null;
                if (flag) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                string text = value.ToUpper();
                string text2 = text;
                switch (text2) {
                    case "USER": this.SetTrustStoreType(0);
                        break;
                    case "MACHINE": this.SetTrustStoreType(1);
                        break;
                    case "PFXFILE": this.SetTrustStoreType(2);
                        break;
                    case "PFXBLOB": this.SetTrustStoreType(3);
                        break;
                    case "JKSFILE": this.SetTrustStoreType(4);
                        break;
                    case "JKSBLOB": this.SetTrustStoreType(5);
                        break;
                    case "PEMKEY_FILE": this.SetTrustStoreType(6);
                        break;
                    case "PEMKEY_BLOB": this.SetTrustStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE": this.SetTrustStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB": this.SetTrustStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB": this.SetTrustStoreType(10);
                        break;
                    case "P7BFILE": this.SetTrustStoreType(11);
                        break;
                    case "P7BBLOB": this.SetTrustStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE": this.SetTrustStoreType(13);
                        break;
                    case "PPKFILE": this.SetTrustStoreType(14);
                        break;
                    case "PPKBLOB": this.SetTrustStoreType(15);
                        break;
                    case "XMLFILE": this.SetTrustStoreType(16);
                        break;
                    case "XMLBLOB": this.SetTrustStoreType(17);
                        break;
                    case "JWKFILE": this.SetTrustStoreType(18);
                        break;
                    case "JWKBLOB": this.SetTrustStoreType(19);
                        break;
                    case "SECURITY_KEY": this.SetTrustStoreType(20);
                        break;
                    case "BCFKSFILE": this.SetTrustStoreType(21);
                        break;
                    case "BCFKSBLOB": this.SetTrustStoreType(22);
                        break;
                    case "PKCS11": this.SetTrustStoreType(23);
                        break;
                    case "AUTO": this.SetTrustStoreType(99);
                        break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTrustCommonName() {
            string result = this.core.bR().dWh();
            return result;
        }

        public virtual void SetTrustCommonName(string value) {
            try {
                this.core.bR().U(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTrustEmail() {
            string result = this.core.bR().dda();
            return result;
        }

        public virtual string GetTrustCountry() {
            string result = this.core.bR().dWo();
            return result;
        }

        public virtual string GetTrustOrganization() {
            string result = this.core.bR().dWp();
            return result;
        }

        public virtual string GetTrustLocation() {
            string result = this.core.bR().dWv();
            return result;
        }

        public virtual string GetTrustState() {
            string result = this.core.bR().dWz();
            return result;
        }

        public virtual void SetTrustState(string value) {
            try {
                this.core.bR().b(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Iteration count on bR(), read through dim and written through nV.
        /// </summary>
        public virtual int GetTrustIterations() {
            int result = this.core.bR().dim();
            return result;
        }

        public virtual void SetTrustIterations(int value) {
            try {
                this.core.bR().nV(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTrustUsageFlags() {
            string result = this.core.bR().did();
            return result;
        }

        /// <summary>
        /// Replace family: the KeyPairPackage overloads passed to core.xO.
        /// </summary>
        public virtual void ReplaceKeyPairEmpty() {
            try {
                this.core.xO(new KeyPairPackage());
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void ReplaceKeyPair(byte[] publicKey, byte[] privateKey) {
            try {
                this.core.xO(new KeyPairPackage(publicKey != null ? (byte[])publicKey.Clone() : null, privateKey != null ? (byte[])privateKey.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Six arrays are cloned in order into the package, each one independently nullable.
        /// </summary>
        public virtual void ReplaceKeyPairFull(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6) {
            try {
                this.core.xO(new KeyPairPackage(part1 != null ? (byte[])part1.Clone() : null, part2 != null ? (byte[])part2.Clone() : null, part3 != null ? (byte[])part3.Clone() : null, part4 != null ? (byte[])part4.Clone() : null, part5 != null ? (byte[])part5.Clone() : null, part6 != null ? (byte[])part6.Clone() : null));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Null test on core.bD(). The Store accessors use the Public member names on bD().
        /// </summary>
        public virtual bool IsStoreEmpty() {
            try {
                return this.core.bD() == null;
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads c on bD() with no null check or wrapping.
        /// </summary>
        public virtual byte[] GetStoreData() {
            byte[] result = this.core.bD().c();
            return result;
        }

        /// <summary>
        /// Clone-or-null copy to dNo on bD().
        /// </summary>
        public virtual void SetStoreData(byte[] value) {
            try {
                this.core.bD().dNo(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreDataRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNo(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreData(string value) {
            try {
                this.core.bD().dNo(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hash is read through H on bD() and written through dNY.
        /// </summary>
        public virtual byte[] GetStoreHash() {
            byte[] result = this.core.bD().H();
            return result;
        }

        public virtual void SetStoreHash(byte[] value) {
            try {
                this.core.bD().dNY(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreHashRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNY(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreHash(string value) {
            try {
                this.core.bD().dNY(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signature is read through D on bD() and written through dNa.
        /// </summary>
        public virtual byte[] GetStoreSignature() {
            byte[] result = this.core.bD().D();
            return result;
        }

        public virtual void SetStoreSignature(byte[] value) {
            try {
                this.core.bD().dNa(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreSignatureRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNa(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreSignature(string value) {
            try {
                this.core.bD().dNa(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key bytes are read through A on bD() and written through dNu.
        /// </summary>
        public virtual byte[] GetStoreKeyBytes() {
            byte[] result = this.core.bD().A();
            return result;
        }

        public virtual void SetStoreKeyBytes(byte[] value) {
            try {
                this.core.bD().dNu(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreKeyBytesRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNu(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreKeyBytes(string value) {
            try {
                this.core.bD().dNu(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Chain is read through n on bD() and written through dNF.
        /// </summary>
        public virtual byte[] GetStoreChain() {
            byte[] result = this.core.bD().n();
            return result;
        }

        public virtual void SetStoreChain(byte[] value) {
            try {
                this.core.bD().dNF(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreChainRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNF(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreChain(string value) {
            try {
                this.core.bD().dNF(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Exponent is read through b on bD() and written through dNC.
        /// </summary>
        public virtual byte[] GetStoreExponent() {
            byte[] result = this.core.bD().b();
            return result;
        }

        public virtual void SetStoreExponent(byte[] value) {
            try {
                this.core.bD().dNC(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreExponentRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNC(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreExponent(string value) {
            try {
                this.core.bD().dNC(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Modulus is read through M on bD() and written through dNx.
        /// </summary>
        public virtual byte[] GetStoreModulus() {
            byte[] result = this.core.bD().M();
            return result;
        }

        public virtual void SetStoreModulus(byte[] value) {
            try {
                this.core.bD().dNx(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreModulusRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNx(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreModulus(string value) {
            try {
                this.core.bD().dNx(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// String-only text through s and dNz on bD().
        /// </summary>
        public virtual string GetStoreText() {
            string result = this.core.bD().s();
            return result;
        }

        public virtual void SetStoreText(string value) {
            try {
                this.core.bD().dNz(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string GetStoreLabel() {
            string result = this.core.bD().L();
            return result;
        }

        public virtual void SetStoreLabel(string value) {
            try {
                this.core.bD().dNv(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Blob is read through U on bD() and written through dNJ.
        /// </summary>
        public virtual byte[] GetStoreBlob() {
            byte[] result = this.core.bD().U();
            return result;
        }

        public virtual void SetStoreBlob(byte[] value) {
            try {
                this.core.bD().dNJ(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreBlobRange(byte[] buffer, int offset, int count) {
            try {
                this.core.bD().dNJ(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreBlob(string value) {
            try {
                this.core.bD().dNJ(ByteConverter.sQ(value));
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.c(). SetReady writes through core.K(bool), which the constructor called with
        /// false.
        /// </summary>
        public virtual bool IsReady() {
            bool result = this.core.c();
            return result;
        }

        public virtual void SetReady(bool value) {
            try {
                this.core.K(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads core.P(). SetEncrypted writes through the bool overload of core.D, which is
        /// distinct from the parameterless D that GetDigest uses.
        /// </summary>
        public virtual bool IsEncrypted() {
            bool result = this.core.P();
            return result;
        }

        public virtual void SetEncrypted(bool value) {
            try {
                this.core.D(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the parameterless core.O(). SetNonce uses O(byte[]), and SetSigned writes through
        /// V instead.
        /// </summary>
        public virtual bool IsSigned() {
            bool result = this.core.O();
            return result;
        }

        public virtual void SetSigned(bool value) {
            try {
                this.core.V(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns core.ddB(value), wrapped for EdiException. It works on core itself, not on the
        /// bb(), bT() or bR() objects, whose ddB takes no argument.
        /// </summary>
        public virtual string GetAliasFor(string value) {
            try {
                return this.core.ddB(value);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reset, Finish, Flush and Abort each make one argument-less call on core (bn, bP, bO and
        /// bh) and wrap EdiException. This class keeps no state of its own for them, so their
        /// effects and any order they require are decided by core.
        /// </summary>
        public virtual void Reset() {
            try {
                this.core.bn();
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void Finish() {
            try {
                this.core.bP();
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void Flush() {
            try {
                this.core.bO();
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual void Abort() {
            try {
                this.core.bh();
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The Stream is converted to NativeStream before core.xt receives it, so callers must pass
        /// a stream that converts to NativeStream. A failed cast is not caught here, because the
        /// catch handles only EdiException.
        /// </summary>
        public virtual void SetInputStream(Stream stream) {
            try {
                this.core.xt((NativeStream)stream);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Output counterpart, with the same NativeStream conversion, passed to core.xH.
        /// </summary>
        public virtual void SetOutputStream(Stream stream) {
            try {
                this.core.xH((NativeStream)stream);
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls core.bk and wraps EdiException. Close is separate from Dispose: it leaves the core
        /// field set, and IsClosed reads core.bj for the resulting state.
        /// </summary>
        public virtual void Close() {
            try {
                this.core.bk();
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual bool IsClosed() {
            try {
                return this.core.bj();
            }
            catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards to settings.O only when a CryptoSettings was given. With the parameterless
        /// constructor or a null argument the call does nothing. There is no try block, so whatever
        /// settings.O throws reaches the caller.
        /// </summary>
        public virtual void ReportLog(int level, string message) {
            bool flag = this.settings != null;
            if (flag) {
                this.settings.O(level, message);
            }
        }

        /// <summary>
        /// Same null-guarded forwarding for progress, handing the byte count and percent to
        /// settings.r unchanged and applying no range check to the percent.
        /// </summary>
        public virtual void ReportProgress(long bytesProcessed, int percent) {
            bool flag = this.settings != null;
            if (flag) {
                this.settings.r(bytesProcessed, percent);
            }
        }
    }
    #endregion

}
