/*
 * Wraps one SshEngine2 behind a flat set of virtual get, set and action methods, and relays engine
 * callbacks to an optional ISessionListener. The constructor builds the engine, passing itself and
 * an owner (itself when none is given), then presets several options through the same engine calls
 * the matching setters make, so later setter calls override those presets. Most members forward
 * either to the engine or to objects it hands back: TH() indexed by key for ConfigValue entries,
 * Uy() for session settings, e() for key material and TU() for authentication material. Methods
 * with a try block turn EdiException into ClientException, while plain reads let it pass
 * unchanged. Integer codes for proxy kind, store type and auth method are translated to and from
 * fixed upper-case names, and Dispose releases the engine once and leaves the field null.
 */
using System;
namespace Archiving {
    /// <summary>
    /// Every public member is virtual, so a subclass can replace any single forwarding step. No
    /// member checks engine for null, so all of them except Dispose and the Notify methods need a
    /// live engine.
    /// </summary>
    internal class SshSessionWrapper : SessionBase2, ISessionOptions, System.IDisposable {
        /// <summary>
        /// Chains with a null listener, which turns every Notify method into a no-op.
        /// </summary>
        public SshSessionWrapper() : this(null) {
        }
        /// <summary>
        /// Chains with a null owner, so the constructor below passes this wrapper as the owner too.
        /// </summary>
        public SshSessionWrapper(ISessionListener listener) : this(listener, null) {
        }
        /// <summary>
        /// Stays null if the SshEngine2 constructor throws EdiException, and is set back to null by
        /// Dispose.
        /// </summary>
        private SshEngine2 engine = null;
        /// <summary>
        /// Set only in the constructor. It may be null, and each Notify method checks for that
        /// before forwarding.
        /// </summary>
        private ISessionListener listener = null;
        /// <summary>
        /// Builds and presets the engine. The presets use the same engine calls as SetEngineMode,
        /// SetAuthMethod, SetEngineDataText, SetSessionBanner, SetVersionString, SetHostName,
        /// SetHostPort, SetTimeoutText and SetBufferSize, so calling any of those afterwards
        /// replaces the value set here.
        /// </summary>
        public SshSessionWrapper(ISessionListener listener, object owner) {
            this.listener = listener;
            // An EdiException at any step skips the remaining presets, but construction still
            // completes. If SshEngine2's own constructor threw, engine stays null.
            try {
                // The wrapper always goes in as the first argument, and it is also the second
                // unless an owner was given: new SshSessionWrapper(l) passes (this, this), while
                // new SshSessionWrapper(l, o) passes (this, o).
                engine = new SshEngine2(this, owner == null ? this : owner);
                // Same call that SetEngineMode makes, here with 0.
                engine.ddz(0);
                // Same call that SetAuthMethod makes. GetAuthMethodName maps code 2 to "PASSWORD",
                // though it reads the value back through engine.Nf().
                engine.X(2);
                // Same string overload that SetEngineDataText uses, given a comma-separated list
                // of two names.
                engine.w("none,zlib");
                // Same call that SetSessionBanner makes, given a comma-separated list in the order
                // shown. Replacing it through that setter replaces the whole list.
                engine.M("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
                ((ClientContext)engine).A("");
                // Same call as SetHostName. GetHostName reads it back through engine.P().
                engine.H("");
                // Same call as SetHostPort, here with 22. GetHostPort reads it back through
                // ClientContext.H().
                engine.e(22);
                // Same call as SetTimeoutText. GetTimeout reads it back through engine.M().
                engine.I("");
                // Same call as SetBufferSize, here with 60. GetBufferSize reads it back through
                // engine.pd().
                engine.ddE(60);
            } catch (EdiException) {
            }
        }
        /// <summary>
        /// A repeat call finds engine null and does nothing. After the first call, any other member
        /// that touches engine throws NullReferenceException.
        /// </summary>
        public void Dispose() {
            bool missing = engine == null;
            if (!missing) {
                engine.Dispose();
                // Clearing the field is what makes a second Dispose skip the engine.
                engine = null;
            }
        }
        /// <summary>
        /// Looks up key in the collection TH() returns and casts the entry to ConfigValue. A
        /// non-ConfigValue entry throws InvalidCastException, and a null entry makes the call on it
        /// throw NullReferenceException. Nothing here catches EdiException, so it reaches the
        /// caller unwrapped.
        /// </summary>
        public virtual int ReadIntValue(object key) {
            int value = ((ConfigValue)engine.TH()[key]).X();
            return value;
        }
        /// <summary>
        /// Same lookup as ReadIntValue, read through the ConfigValue accessor s().
        /// </summary>
        public virtual string ReadStringValue(object key) {
            string value = ((ConfigValue)engine.TH()[key]).s();
            return value;
        }
        /// <summary>
        /// Same lookup, read through e(). The Read methods differ only in which ConfigValue
        /// accessor they call.
        /// </summary>
        public virtual string ReadTextValue(object key) {
            string value = ((ConfigValue)engine.TH()[key]).e();
            return value;
        }
        public virtual int ReadNumericValue(object key) {
            int value = ((ConfigValue)engine.TH()[key]).n();
            return value;
        }
        /// <summary>
        /// Clones the array so that later changes by the caller do not reach the stored value. A
        /// null array is passed on as null.
        /// </summary>
        public virtual void WriteBinaryValue(object key, byte[] data) {
            try {
                ((ConfigValue)engine.TH()[key]).n(data != null ? (byte[])data.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Does not clone. It hands the array and the two range values to ByteConverter.BQ and
        /// stores whatever comes back through the same n overload as WriteBinaryValue.
        /// </summary>
        public virtual void WriteBinarySegment(object key, byte[] data, int offset, int length) {
            try {
                ((ConfigValue)engine.TH()[key]).n(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the text with ByteConverter.sQ and stores the result through the byte overload
        /// of n, so text and byte writes land through the same call.
        /// </summary>
        public virtual void WriteTextValue(object key, string text) {
            try {
                ((ConfigValue)engine.TH()[key]).n(ByteConverter.sQ(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string ReadFormattedValue(object key) {
            string value = ((ConfigValue)engine.TH()[key]).K();
            return value;
        }
        /// <summary>
        /// Unlike WriteTextValue, this passes the string straight to the ConfigValue's r method
        /// with no ByteConverter step.
        /// </summary>
        public virtual void WriteRawText(object key, string text) {
            try {
                ((ConfigValue)engine.TH()[key]).r(text);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual int ReadFlagValue(object key) {
            int value = ((ConfigValue)engine.TH()[key]).I();
            return value;
        }
        /// <summary>
        /// Uses ConfigValue.w. The int read methods above use other accessors, so no single read is
        /// shown to be its counterpart.
        /// </summary>
        public virtual void WriteIntValue(object key, int value) {
            try {
                ((ConfigValue)engine.TH()[key]).w(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string ReadLabelValue(object key) {
            string value = ((ConfigValue)engine.TH()[key]).G();
            return value;
        }
        public virtual int ReadCountValue(object key) {
            int value = ((ConfigValue)engine.TH()[key]).c();
            return value;
        }
        public virtual string ReadTitleValue(object key) {
            string value = ((ConfigValue)engine.TH()[key]).TL();
            return value;
        }
        /// <summary>
        /// A plain read: an EdiException from engine.po() is not wrapped.
        /// </summary>
        public virtual bool IsEngineActive() {
            bool active = engine.po();
            return active;
        }
        /// <summary>
        /// Passes the flag to engine.dWd and turns an EdiException into ClientException.
        /// </summary>
        public virtual void SetActiveFlag(bool value) {
            try {
                engine.dWd(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Builds a fresh ResetRequest on each call and hands it to engine.wR.
        /// </summary>
        public virtual void ResetEngine() {
            try {
                engine.wR(new ResetRequest());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns true when engine.Uy() gives null. The Uy()-based getters and setters below call
        /// methods on that result without a check, so with a null result they throw
        /// NullReferenceException.
        /// </summary>
        public virtual bool HasNoSession() {
            try {
                return engine.Uy() == null;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads from the object Uy() returns. An EdiException here is not wrapped, unlike in the
        /// Uy() setters.
        /// </summary>
        public virtual bool IsSessionReady() {
            bool ready = engine.Uy().M();
            return ready;
        }
        public virtual void SetSessionEnabled(bool value) {
            try {
                engine.Uy().D(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the raw int. ProxyTypeName turns it into a name, and SetProxyKind writes it
        /// through Uy().K(int).
        /// </summary>
        public virtual int GetSessionMode() {
            int mode = engine.Uy().K();
            return mode;
        }
        /// <summary>
        /// Maps the session mode to a name: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5, 10 SOCKS4A. Codes
        /// 4 to 9 and all others are rejected; for example, mode 5 raises EdiException("The Enum
        /// value '5' is invalid."), which the catch rethrows wrapped in ClientException.
        /// </summary>
        public virtual string ProxyTypeName() {
            int mode;
            string name;
            try {
                // GetSessionMode has no try of its own, so an EdiException from it is caught and
                // wrapped here.
                mode = GetSessionMode();
                int selector = mode;
                switch (selector) {
                case 0:
                    name = "NONE";
                    break;
                case 1:
                    name = "TUNNEL";
                    break;
                case 2:
                    name = "SOCKS4";
                    break;
                case 3:
                    name = "SOCKS5";
                    break;
                case 10:
                    name = "SOCKS4A";
                    break;
                default:
                    throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return name;
        }
        /// <summary>
        /// Passes the code through with no range check, so an int that ProxyTypeName cannot name
        /// can still be stored. Only SetProxyKindName validates.
        /// </summary>
        public virtual void SetProxyKind(int kind) {
            try {
                engine.Uy().K(kind);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Maps a name to its code without regard to case: "socks5" and "SOCKS5" both give 3. A
        /// null or unknown name raises EdiException inside the try, so the caller sees it as
        /// ClientException.
        /// </summary>
        public virtual void SetProxyKindName(string name) {
            try {
                bool present = !(name == null);
                if (!present) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (name.ToUpper()) {
                case "NONE":
                    // SetProxyKind throws ClientException, not EdiException, so the outer catch
                    // lets it pass without wrapping it a second time.
                    SetProxyKind(0);
                    break;
                case "TUNNEL":
                    SetProxyKind(1);
                    break;
                case "SOCKS4":
                    SetProxyKind(2);
                    break;
                case "SOCKS5":
                    SetProxyKind(3);
                    break;
                case "SOCKS4A":
                    SetProxyKind(10);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + name + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads Uy().f(). Its setter writes through Uy().n(string).
        /// </summary>
        public virtual string GetSessionText() {
            string text = engine.Uy().f();
            return text;
        }
        public virtual void SetSessionText(string text) {
            try {
                engine.Uy().n(text);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Alias is read through Uy().L() and written through Uy().G(string).
        /// </summary>
        public virtual string GetSessionAlias() {
            string alias = engine.Uy().L();
            return alias;
        }
        public virtual void SetSessionAlias(string alias) {
            try {
                engine.Uy().G(alias);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// This is the port stored on the Uy() object, read through t() and written through c(int).
        /// It is separate from GetHostPort and SetHostPort, which go to the engine itself.
        /// </summary>
        public virtual int GetSessionPort() {
            int port = engine.Uy().t();
            return port;
        }
        public virtual void SetSessionPort(int port) {
            try {
                engine.Uy().c(port);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// User is read through Uy().b() and written through Uy().I(string).
        /// </summary>
        public virtual string GetSessionUser() {
            string user = engine.Uy().b();
            return user;
        }
        public virtual void SetSessionUser(string user) {
            try {
                engine.Uy().I(user);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read through engine.pY() and written through engine.ddv(string).
        /// </summary>
        public virtual string GetEngineLabel() {
            string label = engine.pY();
            return label;
        }
        public virtual void SetEngineLabel(string label) {
            try {
                engine.ddv(label);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read-only: the wrapper has no setter that goes with engine.pa().
        /// </summary>
        public virtual int GetEngineCount() {
            int count = engine.pa();
            return count;
        }
        /// <summary>
        /// The constructor presets this through the same ddz call, with 0.
        /// </summary>
        public virtual void SetEngineMode(int mode) {
            try {
                engine.ddz(mode);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Hands a new, empty KeyMaterial to engine.w. Each key-material setter below builds a new
        /// KeyMaterial and passes it through this same overload.
        /// </summary>
        public virtual void ResetKeyData() {
            try {
                engine.w(new KeyMaterial());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Wraps the text in a single-argument KeyMaterial. Unlike SetKeyText, it does not go
        /// through ByteConverter.sQ.
        /// </summary>
        public virtual void SetKeyDataText(string text) {
            try {
                engine.w(new KeyMaterial(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Clones the bytes before building the KeyMaterial. A null array is passed as null.
        /// </summary>
        public virtual void SetKeyDataBytes(byte[] data) {
            try {
                engine.w(new KeyMaterial(data != null ? (byte[])data.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Four strings go in as given. Across the six overloads below, store and the last argument
        /// may each be a string or a byte array, and an optional fifth string may be added.
        /// </summary>
        public virtual void SetKeyMaterial(int storeType, string store, string password, string subject) {
            try {
                engine.w(new KeyMaterial(storeType, store, password, subject));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetKeyMaterialExtended(int storeType, string store, string password, string subject, string extra) {
            try {
                engine.w(new KeyMaterial(storeType, store, password, subject, extra));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The encoded array is cloned, while store and password stay strings.
        /// </summary>
        public virtual void SetKeyMaterialBytes(int storeType, string store, string password, byte[] encoded) {
            try {
                engine.w(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The store is a byte array here and is cloned. A null is passed as null.
        /// </summary>
        public virtual void SetKeyMaterialLeadBytes(int storeType, byte[] store, string password, string subject) {
            try {
                engine.w(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetKeyMaterialExtendedLead(int storeType, byte[] store, string password, string subject, string extra) {
            try {
                engine.w(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Both byte arrays are cloned independently, and either may be null.
        /// </summary>
        public virtual void SetKeyMaterialBothBytes(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                engine.w(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual bool HasKeyData() {
            try {
                return engine.e() == null;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Calls dWW() on whatever e() returns. When e() gives null this throws
        /// NullReferenceException, and an EdiException is not wrapped. This holds for every e()
        /// getter down to GetKeyStoreTag.
        /// </summary>
        public virtual string GetKeyComment() {
            string value = engine.e().dWW();
            return value;
        }
        public virtual byte[] GetKeyBlob() {
            byte[] value = engine.e().ddu();
            return value;
        }
        /// <summary>
        /// SetKeyBlob, SetKeyBlobRange and SetKeyText all feed e().K(byte[]). They differ only in
        /// whether the bytes are cloned, built by ByteConverter.BQ from a range, or converted from
        /// text by ByteConverter.sQ.
        /// </summary>
        public virtual void SetKeyBlob(byte[] data) {
            try {
                engine.e().K(data != null ? (byte[])data.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetKeyBlobRange(byte[] data, int offset, int length) {
            try {
                engine.e().K(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetKeyText(string text) {
            try {
                engine.e().K(ByteConverter.sQ(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetKeyFormat() {
            string value = engine.e().dWi();
            return value;
        }
        public virtual string GetKeyAlgorithm() {
            string value = engine.e().dWm();
            return value;
        }
        /// <summary>
        /// Writes through e().y. GetKeyAlgorithm reads through dWm().
        /// </summary>
        public virtual void SetKeyAlgorithm(string value) {
            try {
                engine.e().y(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetKeyPassphrase() {
            string value = engine.e().dih();
            return value;
        }
        public virtual string GetKeyFingerprint() {
            string value = engine.e().dik();
            return value;
        }
        public virtual string GetKeyFileName() {
            string value = engine.e().diR();
            return value;
        }
        public virtual string GetKeyLabel() {
            string value = engine.e().dWR();
            return value;
        }
        public virtual string GetKeyIssuer() {
            string value = engine.e().dWB();
            return value;
        }
        /// <summary>
        /// Read through e().dWS(). The wrapper has no setter for this value.
        /// </summary>
        public virtual bool IsKeyProtected() {
            bool value = engine.e().dWS();
            return value;
        }
        public virtual string GetKeyContainer() {
            string value = engine.e().dWl();
            return value;
        }
        public virtual string GetKeyOwner() {
            string value = engine.e().dWN();
            return value;
        }
        public virtual string GetKeyPath() {
            string value = engine.e().dWx();
            return value;
        }
        /// <summary>
        /// Writes through e().j. GetKeyPath reads through dWx().
        /// </summary>
        public virtual void SetKeyPath(string value) {
            try {
                engine.e().j(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual int GetKeyVersion() {
            int value = engine.e().dWY();
            return value;
        }
        public virtual string GetKeyCurve() {
            string value = engine.e().dWa();
            return value;
        }
        public virtual string GetKeyRealm() {
            string value = engine.e().dWF();
            return value;
        }
        public virtual byte[] GetKeyPublicData() {
            byte[] value = engine.e().ddS();
            return value;
        }
        /// <summary>
        /// Three entry points write the same H(byte[]) call: a cloned array, a ByteConverter.BQ
        /// range and ByteConverter.sQ text. GetKeyPublicData reads ddS() instead.
        /// </summary>
        public virtual void SetKeyPrivateBytes(byte[] data) {
            try {
                engine.e().H(data != null ? (byte[])data.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetKeyPrivateRange(byte[] data, int offset, int length) {
            try {
                engine.e().H(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetKeyPrivateText(string text) {
            try {
                engine.e().H(ByteConverter.sQ(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetKeyStoreName() {
            string value = engine.e().ddB();
            return value;
        }
        /// <summary>
        /// Writes through e().X(string). GetKeyStoreName reads through ddB().
        /// </summary>
        public virtual void SetKeyStoreName(string value) {
            try {
                engine.e().X(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the raw store code. GetKeyStoreTypeName gives it a name.
        /// </summary>
        public virtual int GetKeyStoreType() {
            int value = engine.e().ddN();
            return value;
        }
        /// <summary>
        /// Codes 0 to 23 map in order from USER to PKCS11, and 99 maps to AUTO; any other value
        /// throws. For example, 14 gives "PPKFILE", while 24 raises EdiException("The Enum value
        /// '24' is invalid."), which is rethrown as ClientException.
        /// </summary>
        public virtual string GetKeyStoreTypeName() {
            int storeType;
            string name;
            try {
                storeType = GetKeyStoreType();
                int selector = storeType;
                switch (selector) {
                case 0:
                    name = "USER";
                    break;
                case 1:
                    name = "MACHINE";
                    break;
                case 2:
                    name = "PFXFILE";
                    break;
                case 3:
                    name = "PFXBLOB";
                    break;
                case 4:
                    name = "JKSFILE";
                    break;
                case 5:
                    name = "JKSBLOB";
                    break;
                case 6:
                    name = "PEMKEY_FILE";
                    break;
                case 7:
                    name = "PEMKEY_BLOB";
                    break;
                case 8:
                    name = "PUBLIC_KEY_FILE";
                    break;
                case 9:
                    name = "PUBLIC_KEY_BLOB";
                    break;
                case 10:
                    name = "SSHPUBLIC_KEY_BLOB";
                    break;
                case 11:
                    name = "P7BFILE";
                    break;
                case 12:
                    name = "P7BBLOB";
                    break;
                case 13:
                    name = "SSHPUBLIC_KEY_FILE";
                    break;
                case 14:
                    name = "PPKFILE";
                    break;
                case 15:
                    name = "PPKBLOB";
                    break;
                case 16:
                    name = "XMLFILE";
                    break;
                case 17:
                    name = "XMLBLOB";
                    break;
                case 18:
                    name = "JWKFILE";
                    break;
                case 19:
                    name = "JWKBLOB";
                    break;
                case 20:
                    name = "SECURITY_KEY";
                    break;
                case 21:
                    name = "BCFKSFILE";
                    break;
                case 22:
                    name = "BCFKSBLOB";
                    break;
                case 23:
                    name = "PKCS11";
                    break;
                case 99:
                    name = "AUTO";
                    break;
                default:
                    throw new EdiException("The Enum value '" + storeType + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return name;
        }
        /// <summary>
        /// Stores the code through e().n(int) with no range check.
        /// </summary>
        public virtual void SetKeyStoreType(int storeType) {
            try {
                engine.e().n(storeType);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Lists the same 25 name and code pairs as GetKeyStoreTypeName, so an accepted name, in
        /// any case, becomes the code that GetKeyStoreTypeName maps back to that name in upper
        /// case. For example, "pemkey_blob" gives 7.
        /// </summary>
        public virtual void SetKeyStoreTypeName(string name) {
            try {
                bool present = !(name == null);
                if (!present) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch(name.ToUpper()) {
                case "USER":
                    SetKeyStoreType(0);
                    break;
                case "MACHINE":
                    SetKeyStoreType(1);
                    break;
                case "PFXFILE":
                    SetKeyStoreType(2);
                    break;
                case "PFXBLOB":
                    SetKeyStoreType(3);
                    break;
                case "JKSFILE":
                    SetKeyStoreType(4);
                    break;
                case "JKSBLOB":
                    SetKeyStoreType(5);
                    break;
                case "PEMKEY_FILE":
                    SetKeyStoreType(6);
                    break;
                case "PEMKEY_BLOB":
                    SetKeyStoreType(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    SetKeyStoreType(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    SetKeyStoreType(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    SetKeyStoreType(10);
                    break;
                case "P7BFILE":
                    SetKeyStoreType(11);
                    break;
                case "P7BBLOB":
                    SetKeyStoreType(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    SetKeyStoreType(13);
                    break;
                case "PPKFILE":
                    SetKeyStoreType(14);
                    break;
                case "PPKBLOB":
                    SetKeyStoreType(15);
                    break;
                case "XMLFILE":
                    SetKeyStoreType(16);
                    break;
                case "XMLBLOB":
                    SetKeyStoreType(17);
                    break;
                case "JWKFILE":
                    SetKeyStoreType(18);
                    break;
                case "JWKBLOB":
                    SetKeyStoreType(19);
                    break;
                case "SECURITY_KEY":
                    SetKeyStoreType(20);
                    break;
                case "BCFKSFILE":
                    SetKeyStoreType(21);
                    break;
                case "BCFKSBLOB":
                    SetKeyStoreType(22);
                    break;
                case "PKCS11":
                    SetKeyStoreType(23);
                    break;
                case "AUTO":
                    SetKeyStoreType(99);
                    break;
                default: throw new EdiException("The Enum string value '" + name + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetKeyStoreLocation() {
            string value = engine.e().dWh();
            return value;
        }
        /// <summary>
        /// Writes through e().U. GetKeyStoreLocation reads through dWh().
        /// </summary>
        public virtual void SetKeyStoreLocation(string value) {
            try {
                engine.e().U(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read-only here: no setter writes dda().
        /// </summary>
        public virtual string GetKeyStorePassword() {
            string value = engine.e().dda();
            return value;
        }
        public virtual string GetKeyStoreAlias() {
            string value = engine.e().dWo();
            return value;
        }
        public virtual string GetKeyStoreSubject() {
            string value = engine.e().dWp();
            return value;
        }
        public virtual string GetKeyStoreIssuerName() {
            string value = engine.e().dWv();
            return value;
        }
        public virtual string GetKeyStoreSerial() {
            string value = engine.e().dWz();
            return value;
        }
        /// <summary>
        /// Writes through e().b. GetKeyStoreSerial reads through dWz().
        /// </summary>
        public virtual void SetKeyStoreSerial(string value) {
            try {
                engine.e().b(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual int GetKeyStoreIndex() {
            int value = engine.e().dim();
            return value;
        }
        /// <summary>
        /// Writes through e().nV(int). GetKeyStoreIndex reads through dim().
        /// </summary>
        public virtual void SetKeyStoreIndex(int value) {
            try {
                engine.e().nV(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetKeyStoreTag() {
            string value = engine.e().did();
            return value;
        }
        /// <summary>
        /// Read through engine.Nf() but written through engine.X(int), the same call the
        /// constructor makes with 2.
        /// </summary>
        public virtual int GetAuthMethod() {
            int method = engine.Nf();
            return method;
        }
        /// <summary>
        /// Codes 0 to 7 map in order: NONE, MULTI_FACTOR, PASSWORD, PUBLIC_KEY,
        /// KEYBOARD_INTERACTIVE, GSSAPIWITH_MIC, CUSTOM, GSSAPIKEYEX. Anything else, such as 8,
        /// throws an EdiException that is rethrown as ClientException.
        /// </summary>
        public virtual string GetAuthMethodName() {
            int method;
            string name;
            try {
                method = GetAuthMethod();
                int selector = method;
                switch (selector) {
                case 0:
                    name = "NONE";
                    break;
                case 1:
                    name = "MULTI_FACTOR";
                    break;
                case 2:
                    name = "PASSWORD";
                    break;
                case 3:
                    name = "PUBLIC_KEY";
                    break;
                case 4:
                    name = "KEYBOARD_INTERACTIVE";
                    break;
                case 5:
                    name = "GSSAPIWITH_MIC";
                    break;
                case 6:
                    name = "CUSTOM";
                    break;
                case 7:
                    name = "GSSAPIKEYEX";
                    break;
                default:
                    throw new EdiException("The Enum value '" + method + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return name;
        }
        /// <summary>
        /// No range check: any int reaches engine.X.
        /// </summary>
        public virtual void SetAuthMethod(int method) {
            try {
                engine.X(method);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Matches GetAuthMethodName's table regardless of case, so "public_key" becomes 3. A null
        /// or unknown name ends up as ClientException.
        /// </summary>
        public virtual void SetAuthMethodName(string name) {
            try {
                bool present = !(name == null);
                if (!present) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch(name.ToUpper()) {
                case "NONE":
                    SetAuthMethod(0);
                    break;
                case "MULTI_FACTOR":
                    SetAuthMethod(1);
                    break;
                case "PASSWORD":
                    SetAuthMethod(2);
                    break;
                case "PUBLIC_KEY":
                    SetAuthMethod(3);
                    break;
                case "KEYBOARD_INTERACTIVE":
                    SetAuthMethod(4);
                    break;
                case "GSSAPIWITH_MIC":
                    SetAuthMethod(5);
                    break;
                case "CUSTOM":
                    SetAuthMethod(6);
                    break;
                case "GSSAPIKEYEX":
                    SetAuthMethod(7);
                    break;
                default: throw new EdiException("The Enum string value '" + name + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The auth-material block repeats the key-material block, but goes through engine.Iy for
        /// replacement and engine.TU() for access. Its KeyMaterial overloads and cloning rules are
        /// the same.
        /// </summary>
        public virtual void ResetAuthInfo() {
            try {
                engine.Iy(new KeyMaterial());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthInfoText(string text) {
            try {
                engine.Iy(new KeyMaterial(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Clones the array. Null is passed on as null.
        /// </summary>
        public virtual void SetAuthInfoBytes(byte[] data) {
            try {
                engine.Iy(new KeyMaterial(data != null ? (byte[])data.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthMaterial(int storeType, string store, string password, string subject) {
            try {
                engine.Iy(new KeyMaterial(storeType, store, password, subject));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthMaterialExtended(int storeType, string store, string password, string subject, string extra) {
            try {
                engine.Iy(new KeyMaterial(storeType, store, password, subject, extra));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthMaterialBytes(int storeType, string store, string password, byte[] encoded) {
            try {
                engine.Iy(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The byte store is cloned, and the strings go through unchanged.
        /// </summary>
        public virtual void SetAuthMaterialLeadBytes(int storeType, byte[] store, string password, string subject) {
            try {
                engine.Iy(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthMaterialExtendedLead(int storeType, byte[] store, string password, string subject, string extra) {
            try {
                engine.Iy(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Clones both arrays, each of which may be null.
        /// </summary>
        public virtual void SetAuthMaterialBothBytes(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                engine.Iy(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual bool HasAuthData() {
            try {
                return engine.TU() == null;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Calls dWW() on TU()'s result without a null check or wrapping. The TU() getters below
        /// call the same methods as the matching e() getters.
        /// </summary>
        public virtual string GetAuthComment() {
            string value = engine.TU().dWW();
            return value;
        }
        public virtual byte[] GetAuthBlob() {
            byte[] value = engine.TU().ddu();
            return value;
        }
        /// <summary>
        /// SetAuthBlob, SetAuthBlobRange and SetAuthText all write TU().K(byte[]), from a clone, a
        /// ByteConverter.BQ range or ByteConverter.sQ text.
        /// </summary>
        public virtual void SetAuthBlob(byte[] data) {
            try {
                engine.TU().K(data != null ? (byte[])data.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthBlobRange(byte[] data, int offset, int length) {
            try {
                engine.TU().K(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthText(string text) {
            try {
                engine.TU().K(ByteConverter.sQ(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetAuthFormat() {
            string value = engine.TU().dWi();
            return value;
        }
        public virtual string GetAuthAlgorithm() {
            string value = engine.TU().dWm();
            return value;
        }
        public virtual void SetAuthAlgorithm(string value) {
            try {
                engine.TU().y(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetAuthPassphrase() {
            string value = engine.TU().dih();
            return value;
        }
        public virtual string GetAuthFingerprint() {
            string value = engine.TU().dik();
            return value;
        }
        public virtual string GetAuthFileName() {
            string value = engine.TU().diR();
            return value;
        }
        public virtual string GetAuthLabel() {
            string value = engine.TU().dWR();
            return value;
        }
        public virtual string GetAuthIssuer() {
            string value = engine.TU().dWB();
            return value;
        }
        /// <summary>
        /// Read-only here, through TU().dWS().
        /// </summary>
        public virtual bool IsAuthProtected() {
            bool value = engine.TU().dWS();
            return value;
        }
        public virtual string GetAuthContainer() {
            string value = engine.TU().dWl();
            return value;
        }
        public virtual string GetAuthOwner() {
            string value = engine.TU().dWN();
            return value;
        }
        public virtual string GetAuthPath() {
            string value = engine.TU().dWx();
            return value;
        }
        public virtual void SetAuthPath(string value) {
            try {
                engine.TU().j(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual int GetAuthVersion() {
            int value = engine.TU().dWY();
            return value;
        }
        public virtual string GetAuthCurve() {
            string value = engine.TU().dWa();
            return value;
        }
        public virtual string GetAuthRealm() {
            string value = engine.TU().dWF();
            return value;
        }
        public virtual byte[] GetAuthPublicData() {
            byte[] value = engine.TU().ddS();
            return value;
        }
        /// <summary>
        /// The same three routes as the blob setters, but into TU().H.
        /// </summary>
        public virtual void SetAuthPrivateBytes(byte[] data) {
            try {
                engine.TU().H(data != null ? (byte[])data.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthPrivateRange(byte[] data, int offset, int length) {
            try {
                engine.TU().H(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void SetAuthPrivateText(string text) {
            try {
                engine.TU().H(ByteConverter.sQ(text));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetAuthStoreName() {
            string value = engine.TU().ddB();
            return value;
        }
        public virtual void SetAuthStoreName(string value) {
            try {
                engine.TU().X(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns TU().ddN() raw. GetAuthStoreTypeName uses the same 25-entry table as
        /// GetKeyStoreTypeName.
        /// </summary>
        public virtual int GetAuthStoreType() {
            int value = engine.TU().ddN();
            return value;
        }
        /// <summary>
        /// For example, 99 gives "AUTO" and 3 gives "PFXBLOB". An unlisted code such as 50 throws
        /// an EdiException, which is rethrown as ClientException.
        /// </summary>
        public virtual string GetAuthStoreTypeName() {
            int storeType;
            string name;
            try {
                storeType = GetAuthStoreType();
                int selector = storeType;
                switch (selector) {
                case 0:
                    name = "USER";
                    break;
                case 1:
                    name = "MACHINE";
                    break;
                case 2:
                    name = "PFXFILE";
                    break;
                case 3:
                    name = "PFXBLOB";
                    break;
                case 4:
                    name = "JKSFILE";
                    break;
                case 5:
                    name = "JKSBLOB";
                    break;
                case 6:
                    name = "PEMKEY_FILE";
                    break;
                case 7:
                    name = "PEMKEY_BLOB";
                    break;
                case 8:
                    name = "PUBLIC_KEY_FILE";
                    break;
                case 9:
                    name = "PUBLIC_KEY_BLOB";
                    break;
                case 10:
                    name = "SSHPUBLIC_KEY_BLOB";
                    break;
                case 11:
                    name = "P7BFILE";
                    break;
                case 12:
                    name = "P7BBLOB";
                    break;
                case 13:
                    name = "SSHPUBLIC_KEY_FILE";
                    break;
                case 14:
                    name = "PPKFILE";
                    break;
                case 15:
                    name = "PPKBLOB";
                    break;
                case 16:
                    name = "XMLFILE";
                    break;
                case 17:
                    name = "XMLBLOB";
                    break;
                case 18:
                    name = "JWKFILE";
                    break;
                case 19:
                    name = "JWKBLOB";
                    break;
                case 20:
                    name = "SECURITY_KEY";
                    break;
                case 21:
                    name = "BCFKSFILE";
                    break;
                case 22:
                    name = "BCFKSBLOB";
                    break;
                case 23:
                    name = "PKCS11";
                    break;
                case 99:
                    name = "AUTO";
                    break;
                default:
                    throw new EdiException("The Enum value '" + storeType + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return name;
        }
        /// <summary>
        /// No range check before TU().n(int).
        /// </summary>
        public virtual void SetAuthStoreType(int storeType) {
            try {
                engine.TU().n(storeType);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Same name table as SetKeyStoreTypeName, but it writes through SetAuthStoreType. Null and
        /// unknown names end up as ClientException.
        /// </summary>
        public virtual void SetAuthStoreTypeName(string name) {
            try {
                bool present = !(name == null);
                if (!present) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch(name.ToUpper()) {
                case "USER":
                    SetAuthStoreType(0);
                    break;
                case "MACHINE":
                    SetAuthStoreType(1);
                    break;
                case "PFXFILE":
                    SetAuthStoreType(2);
                    break;
                case "PFXBLOB":
                    SetAuthStoreType(3);
                    break;
                case "JKSFILE":
                    SetAuthStoreType(4);
                    break;
                case "JKSBLOB":
                    SetAuthStoreType(5);
                    break;
                case "PEMKEY_FILE":
                    SetAuthStoreType(6);
                    break;
                case "PEMKEY_BLOB":
                    SetAuthStoreType(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    SetAuthStoreType(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    SetAuthStoreType(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    SetAuthStoreType(10);
                    break;
                case "P7BFILE":
                    SetAuthStoreType(11);
                    break;
                case "P7BBLOB":
                    SetAuthStoreType(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    SetAuthStoreType(13);
                    break;
                case "PPKFILE":
                    SetAuthStoreType(14);
                    break;
                case "PPKBLOB":
                    SetAuthStoreType(15);
                    break;
                case "XMLFILE":
                    SetAuthStoreType(16);
                    break;
                case "XMLBLOB":
                    SetAuthStoreType(17);
                    break;
                case "JWKFILE":
                    SetAuthStoreType(18);
                    break;
                case "JWKBLOB":
                    SetAuthStoreType(19);
                    break;
                case "SECURITY_KEY":
                    SetAuthStoreType(20);
                    break;
                case "BCFKSFILE":
                    SetAuthStoreType(21);
                    break;
                case "BCFKSBLOB":
                    SetAuthStoreType(22);
                    break;
                case "PKCS11":
                    SetAuthStoreType(23);
                    break;
                case "AUTO":
                    SetAuthStoreType(99);
                    break;
                default: throw new EdiException("The Enum string value '" + name + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetAuthStoreLocation() {
            string value = engine.TU().dWh();
            return value;
        }
        public virtual void SetAuthStoreLocation(string value) {
            try {
                engine.TU().U(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetAuthStorePassword() {
            string value = engine.TU().dda();
            return value;
        }
        public virtual string GetAuthStoreAlias() {
            string value = engine.TU().dWo();
            return value;
        }
        public virtual string GetAuthStoreSubject() {
            string value = engine.TU().dWp();
            return value;
        }
        public virtual string GetAuthStoreIssuer() {
            string value = engine.TU().dWv();
            return value;
        }
        public virtual string GetAuthStoreSerial() {
            string value = engine.TU().dWz();
            return value;
        }
        public virtual void SetAuthStoreSerial(string value) {
            try {
                engine.TU().b(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual int GetAuthStoreIndex() {
            int value = engine.TU().dim();
            return value;
        }
        /// <summary>
        /// Writes TU().nV(int). GetAuthStoreIndex reads through dim().
        /// </summary>
        public virtual void SetAuthStoreIndex(int value) {
            try {
                engine.TU().nV(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetAuthStoreTag() {
            string value = engine.TU().did();
            return value;
        }
        /// <summary>
        /// Read through engine.n(). The setter uses the same w(string) overload that the
        /// constructor preset with "none,zlib".
        /// </summary>
        public virtual string GetEngineDataText() {
            string value = engine.n();
            return value;
        }
        public virtual void SetEngineDataText(string value) {
            try {
                engine.w(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The explicit cast to ClientContext succeeds only if the engine object is a
        /// ClientContext; otherwise it throws InvalidCastException.
        /// </summary>
        public virtual string GetSessionIdentity() {
            string value = ((ClientContext)engine).c();
            return value;
        }
        /// <summary>
        /// Same engine.M(string) call that the constructor used for its comma-separated list.
        /// GetTimeout calls a different, parameterless M().
        /// </summary>
        public virtual void SetSessionBanner(string value) {
            try {
                engine.M(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read through ClientContext.M() and written through ClientContext.A(string). The
        /// constructor presets it with an empty string.
        /// </summary>
        public virtual string GetVersionString() {
            string value = ((ClientContext)engine).M();
            return value;
        }
        public virtual void SetVersionString(string value) {
            try {
                ((ClientContext)engine).A(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual string GetHostName() {
            string value = engine.P();
            return value;
        }
        public virtual void SetHostName(string value) {
            try {
                engine.H(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read through ClientContext.H() but written through engine.e(int), which the constructor
        /// called with 22.
        /// </summary>
        public virtual int GetHostPort() {
            int value = ((ClientContext)engine).H();
            return value;
        }
        public virtual void SetHostPort(int value) {
            try {
                engine.e(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns engine.M() as a string. The setter writes through engine.I(string).
        /// </summary>
        public virtual string GetTimeout() {
            string value = engine.M();
            return value;
        }
        public virtual void SetTimeoutText(string value) {
            try {
                engine.I(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual int GetBufferSize() {
            int value = engine.pd();
            return value;
        }
        public virtual void SetBufferSize(int value) {
            try {
                engine.ddE(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Hands the host and port to engine.xa as given. It does not go through GetHostName or
        /// GetHostPort.
        /// </summary>
        public virtual void ConnectToHost(string host, int port) {
            try {
                engine.xa(host, port);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void LoginWithName(string name) {
            try {
                engine.Iw(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Wrapped like the setters, so an EdiException from the lookup reaches the caller as
        /// ClientException.
        /// </summary>
        public virtual string GetNamedValue(string name) {
            try {
                return engine.ddB(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual byte[] GetNamedBytes(string name) {
            try {
                return engine.IM(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void CompleteOperation() {
            try {
                engine.ph();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Unlike the setters, this passes the array to the engine without cloning it.
        /// </summary>
        public virtual string ConvertBytesToText(byte[] data) {
            try {
                return engine.Ip(data);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void ClosePending() {
            try {
                engine.NM();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Passes the array uncloned, together with the name, to engine.w(byte[], string) and
        /// returns its string result.
        /// </summary>
        public virtual string TransformBytesToText(byte[] data, string name) {
            try {
                return engine.w(data, name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual byte[] TransformBytes(byte[] data, string name) {
            try {
                return engine.j(data, name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Forwards two host and port pairs in the order given to engine.V.
        /// </summary>
        public virtual void InvokeCommand(string host, int port, string target, int targetPort) {
            try {
                engine.V(host, port, target, targetPort);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void ResetBuffers() {
            try {
                engine.pR();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The array is passed uncloned to engine.X(string, byte[]).
        /// </summary>
        public virtual void WriteNamedBytes(string name, byte[] data) {
            try {
                engine.X(name, data);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns engine.G's result directly, with the two strings in the order given.
        /// </summary>
        public virtual byte[] ProcessData(byte[] data, string first, string second) {
            try {
                return engine.G(data, first, second);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void ReleaseResources() {
            try {
                engine.dTN();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        public virtual void ForwardPort(string host, int port) {
            try {
                engine.r(host, port);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The wrapper never calls the Notify methods itself. Each one forwards to the listener
        /// when one is set, and otherwise drops the event without error.
        /// </summary>
        public virtual void NotifyStatus(int code, string message) {
            bool missing = listener == null;
            if (!missing) {
                listener.D(code, message);
            }
        }
        public virtual void NotifyDetails(string name, int code, string message) {
            bool missing = listener == null;
            if (!missing) {
                listener.l(name, code, message);
            }
        }
        /// <summary>
        /// Forwards to listener.p(int, string). NotifyClose uses the p(string) overload.
        /// </summary>
        public virtual void NotifyLog(int level, string message) {
            bool missing = listener == null;
            if (!missing) {
                listener.p(level, message);
            }
        }
        public virtual void NotifyAlert(int code, string message) {
            bool missing = listener == null;
            if (!missing) {
                listener.U(code, message);
            }
        }
        public virtual void NotifyChannel(int channel, string name, string message) {
            bool missing = listener == null;
            if (!missing) {
                listener.j(channel, name, message);
            }
        }
        /// <summary>
        /// Arrays are reference types, so a listener that sets accept[0] changes the caller's
        /// array. With no listener, the array keeps whatever the caller put in it.
        /// </summary>
        public virtual void NotifyTransfer(string name, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, bool[] accept) {
            bool missing = listener == null;
            if (!missing) {
                listener.n(name, first, second, third, fourth, fifth, sixth, seventh, accept);
            }
        }
        public virtual void NotifyHostKey(string text) {
            bool missing = listener == null;
            if (!missing) {
                listener.f(text);
            }
        }
        public virtual void NotifyBinary(string name, byte[] data) {
            bool missing = listener == null;
            if (!missing) {
                listener.J(name, data);
            }
        }
        public virtual void NotifyNamed(string name) {
            bool missing = listener == null;
            if (!missing) {
                listener.b(name);
            }
        }
        public virtual void NotifyClose(string text) {
            bool missing = listener == null;
            if (!missing) {
                listener.p(text);
            }
        }
        /// <summary>
        /// Passes the accept array straight through, so the listener's answer reaches the caller
        /// through the same array.
        /// </summary>
        public virtual void NotifyExtended(string kind, string source, string host, int hostPort, string target, int targetPort, bool[] accept) {
            bool missing = listener == null;
            if (!missing) {
                listener.n(kind, source, host, hostPort, target, targetPort, accept);
            }
        }
        public virtual void NotifyError(string message) {
            bool missing = listener == null;
            if (!missing) {
                listener.i(message);
            }
        }
        /// <summary>
        /// The encoded bytes and accept array go to the listener uncloned, so a listener's change
        /// to either is visible to the caller.
        /// </summary>
        public virtual void NotifyCertificate(string subject, string issuer, byte[] encoded, bool[] accept) {
            bool missing = listener == null;
            if (!missing) {
                listener.A(subject, issuer, encoded, accept);
            }
        }
        public virtual void NotifyRaw(string name, string kind, byte[] data) {
            bool missing = listener == null;
            if (!missing) {
                listener.O(name, kind, data);
            }
        }
        public virtual void NotifyArray(string[] values) {
            bool missing = listener == null;
            if (!missing) {
                listener.K(values);
            }
        }
        /// <summary>
        /// The prompts array and echo flag go to listener.V unchanged. NotifyFinish uses the
        /// single-string V overload.
        /// </summary>
        public virtual void NotifyBanner(string name, string instructions, string language, string[] prompts, bool echo) {
            bool missing = listener == null;
            if (!missing) {
                listener.V(name, instructions, language, prompts, echo);
            }
        }
        /// <summary>
        /// Five strings and the accept array go to listener.Y in order. With a null listener,
        /// accept is left untouched.
        /// </summary>
        public virtual void NotifyMessage(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] accept) {
            bool missing = listener == null;
            if (!missing) {
                listener.Y(data, first, second, third, fourth, fifth, accept);
            }
        }
        /// <summary>
        /// Like the other Notify methods, this does nothing when the wrapper was built without a
        /// listener.
        /// </summary>
        public virtual void NotifyFinish(string text) {
            bool missing = listener == null;
            if (!missing) {
                listener.V(text);
            }
        }
    }
}
