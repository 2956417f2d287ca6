/*
 * Wraps one FtpSession as a flat set of getters, setters, actions and event callbacks. The
 * constructor creates the session, handing it this object and an optional proxy, then pushes a
 * fixed list of starting values. Every later member forwards to that session through the clazz
 * field until Dispose releases it. Setters and actions turn an EdiException from the session into
 * a ClientException, while most plain getters let it pass through unchanged. Proxy, client key,
 * server key and certificate members reach a sub-object of the session and need it to exist;
 * several integer codes also have string names, mapped through paired switch tables.
 */
using System;
using System.ComponentModel;


using Microsoft.Win32;

namespace Archiving {
    using System;
    using System.IO;

    /// <summary>
    /// Wraps a file transfer session with its proxy, security, key and certificate settings.
    /// </summary>
    internal class SecureFtpClient : ClientBase2, ISecureClient, System.IDisposable {
        // construction & destruction

        public SecureFtpClient() : this(null) {
        }

        /// <param name="outer">The object that receives the events of the session.</param>
        public SecureFtpClient(TransferCallbacks outer) : this(outer, null) {
        }

        /// <summary>
        /// The single session that every member forwards to. It is set once by the constructor and
        /// cleared by Dispose, after which any member that dereferences it throws
        /// NullReferenceException.
        /// </summary>
        private FtpSession clazz = null;
        /// <summary>
        /// Receiver for the Notify methods; it may be null, for example when the parameterless
        /// constructor is used, and every Notify method then does nothing.
        /// </summary>
        private TransferCallbacks outer = null;

        /// <param name="outer">The object that receives the events of the session.</param>
        /// <param name="proxy">A proxy for the wrapped object or a null reference.</param>
        public SecureFtpClient(TransferCallbacks outer, object proxy)
            : base() {

            // Stored before the session exists, so the receiver is already in place if the session
            // calls back into this object during setup.
            this.outer = outer;
            // Setup runs in order inside one try block: an EdiException at any step is caught and
            // dropped, so the steps after it do not run and construction still completes.
            try {
                // The session gets this object as its first argument and, when no proxy is
                // supplied, as its second argument too; a non-null proxy replaces only the second.
                clazz = new FtpSession(this, proxy == null ? this : proxy);
                // Same session call that SetLogPath makes, so the log path starts out as an empty
                // string.
                clazz.YM("");
                // Same call as SetLocalDirectory, starting the local directory as empty.
                clazz.dWE("");
                // Same call as SetSecureChannel; the secure channel starts switched off.
                clazz.Yw(false);
                // Same call as SetPassiveMode; passive mode starts switched on.
                clazz.ob(true);
                // Same call as SetHomeDirectory, starting it as empty.
                clazz.YD("");
                // Same call as SetSystemType, starting it as empty.
                clazz.on("");
                // Same call as SetWelcomeMessage, starting it as empty.
                clazz.dWm("");
                // Same call as SetCharset, starting it as empty.
                clazz.YG("");
                // Same call as SetEncodingModeCode; 0 is the code SetEncodingMode assigns for
                // "AUTOMATIC".
                clazz.su(0);
                // Same call as SetSslModeCode; 3 is the code SetSslMode assigns for "NONE".
                clazz.sD(3);
                // Same call as SetRetryCount, giving a starting count of 60.
                clazz.ddE(60);
                // Same call as SetTransferModeCode; 0 is the code SetTransferMode assigns for
                // "DEFAULT".
                clazz.os(0);
                // Same call as SetSessionId, starting it as empty.
                clazz.YU("");

            } catch (EdiException) {

            }

        }


        /// <summary>
        /// Releases all resources held by the object.
        /// </summary>
        public void Dispose() {
            // The null check lets Dispose be called more than once; only the first call reaches
            // the session.
            if (!(clazz == null)) {
                clazz.Dispose();
                // Clearing the field is what makes a second Dispose skip the session; it also
                // means the object must not be used afterwards.
                clazz = null;
            }
        }

        #region Class methods

        /// <summary>
        /// Returns the session's status text directly; like the other plain getters it has no try
        /// block, so an EdiException reaches the caller unwrapped.
        /// </summary>
        public virtual string GetStatusText() {
            string retVal = clazz.Tq();
            return retVal;
        }

        /// <summary>
        /// Forwards through the same call the constructor used to set the empty starting path; an
        /// EdiException becomes a ClientException.
        /// </summary>
        public virtual void SetLogPath(string Value) {
            try {
                clazz.YM(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The constructor sets no starting value through this call, so the remote host holds
        /// whatever the session begins with until this is called.
        /// </summary>
        public virtual void SetRemoteHost(string Value) {
            try {
                clazz.oe(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the session's open state with no wrapping of exceptions.
        /// </summary>
        public virtual bool IsOpen() {
            bool retVal = clazz.po();
            return retVal;
        }

        /// <summary>
        /// Forwards the flag to the session; the constructor sets no starting value for it.
        /// </summary>
        public virtual void SetAutoReconnect(bool Value) {
            try {
                clazz.dWd(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each of the six item accessors fetches the list again through oX(), indexes it and casts
        /// the element to FileEntry; a non-FileEntry element raises InvalidCastException, and range
        /// checking is left to the list.
        /// </summary>
        public virtual string GetItemName(int index) {
            string retVal = ((FileEntry)(clazz.oX()[index])).H();
            return retVal;
        }

        /// <summary>
        /// Same lookup as GetItemName, reading a different FileEntry member.
        /// </summary>
        public virtual string GetItemValue(int index) {
            string retVal = ((FileEntry)(clazz.oX()[index])).V();
            return retVal;
        }

        /// <summary>
        /// Same lookup, returning the entry's value as a long.
        /// </summary>
        public virtual long GetItemLength(int index) {
            long retVal = ((FileEntry)(clazz.oX()[index])).D();
            return retVal;
        }

        /// <summary>
        /// Same lookup, returning a string from the entry.
        /// </summary>
        public virtual string GetItemType(int index) {
            string retVal = ((FileEntry)(clazz.oX()[index])).c();
            return retVal;
        }

        /// <summary>
        /// Same lookup, returning a bool from the entry.
        /// </summary>
        public virtual bool IsItemHidden(int index) {
            bool retVal = ((FileEntry)(clazz.oX()[index])).e();
            return retVal;
        }

        /// <summary>
        /// Same lookup, returning a second bool from the entry; no lookup is cached, so the list is
        /// fetched on every call.
        /// </summary>
        public virtual bool IsItemWritable(int index) {
            bool retVal = ((FileEntry)(clazz.oX()[index])).w();
            return retVal;
        }

        /// <summary>
        /// Reads the session's transfer flag with no exception wrapping.
        /// </summary>
        public virtual bool IsTransferring() {
            bool retVal = clazz.Ts();
            return retVal;
        }

        /// <summary>
        /// Returns a long straight from the session, with no conversion here.
        /// </summary>
        public virtual long GetBytesTransferred() {
            long retVal = clazz.oU();
            return retVal;
        }

        /// <summary>
        /// Reads from the session with no exception wrapping.
        /// </summary>
        public virtual string GetRemoteDirectory() {
            string retVal = clazz.oA();
            return retVal;
        }

        /// <summary>
        /// A new ResetRequest is built on every call and handed to the session; this class keeps no
        /// reference to it.
        /// </summary>
        public virtual void Connect() {
            try {
                clazz.wR(new ResetRequest());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Call this before any proxy member: all of them dereference the result of Uy() and would
        /// throw NullReferenceException when it is null. Unlike most getters this one wraps
        /// EdiException.
        /// </summary>
        public virtual bool HasNoProxy() {
            try {
                bool retVal = clazz.Uy() == null;
                return retVal;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Dereferences the proxy object without a null check and without a try block.
        /// </summary>
        public virtual bool IsProxyAuthenticated() {
            bool retVal = clazz.Uy().M();
            return retVal;
        }

        /// <summary>
        /// Only EdiException is converted; a missing proxy object surfaces as
        /// NullReferenceException.
        /// </summary>
        public virtual void SetProxyAuthentication(bool Value) {
            try {
                clazz.Uy().D(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw code as the proxy object holds it; GetProxyType gives it a name.
        /// </summary>
        public virtual int GetProxyTypeCode() {
            int retVal = clazz.Uy().K();
            return retVal;
        }

        /// <summary>
        /// Maps the code to a name: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5, 10 SOCKS4A. Codes 4 to 9
        /// and any other value have no name; for example 7 raises an EdiException that is rewrapped
        /// as a ClientException.
        /// </summary>
        public virtual string GetProxyType() {
            int ReturnValue;
            string retVal;
            try {
                // Called inside the try block, so an EdiException from reading the code is also
                // wrapped here, although GetProxyTypeCode alone would not wrap it.
                ReturnValue = GetProxyTypeCode();
                switch (ReturnValue) {
                    case 0:
                        retVal = "NONE";
                        break;
                    case 1:
                        retVal = "TUNNEL";
                        break;
                    case 2:
                        retVal = "SOCKS4";
                        break;
                    case 3:
                        retVal = "SOCKS5";
                        break;
                    case 10:
                        retVal = "SOCKS4A";
                        break;
                    default:
                        // The message carries the code, so the ClientException shows which value
                        // had no name.
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            // Reached only when a case matched, since every other path throws.
            return retVal;
        }

        /// <summary>
        /// Passes any integer on without a range check; only SetProxyType limits input to the five
        /// named codes.
        /// </summary>
        public virtual void SetProxyTypeCode(int Value) {
            try {
                clazz.Uy().K(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Inverse of the GetProxyType table, matched after ToUpper so case does not matter:
        /// "Socks5" becomes "SOCKS5" and sets code 3.
        /// </summary>
        public virtual void SetProxyType(string Value) {
            try {
                // Checked before ToUpper, which would otherwise throw NullReferenceException; this
                // way null comes out as a ClientException.
                if (null == Value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (Value.ToUpper()) {
                        case "NONE":
                            SetProxyTypeCode(0);
                            break;
                        case "TUNNEL":
                            SetProxyTypeCode(1);
                            break;
                        case "SOCKS4":
                            SetProxyTypeCode(2);
                            break;
                        case "SOCKS5":
                            SetProxyTypeCode(3);
                            break;
                        case "SOCKS4A":
                            SetProxyTypeCode(10);
                            break;
                        default:
                            // Any unmatched text, including an empty string, ends here and is
                            // rewrapped as a ClientException below.
                            throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Needs a proxy object; see HasNoProxy.
        /// </summary>
        public virtual string GetProxyHost() {
            string retVal = clazz.Uy().f();
            return retVal;
        }

        /// <summary>
        /// Forwards to the proxy object; needs it to exist.
        /// </summary>
        public virtual void SetProxyHost(string Value) {
            try {
                clazz.Uy().n(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the proxy object without a null check.
        /// </summary>
        public virtual string GetProxyUserName() {
            string retVal = clazz.Uy().L();
            return retVal;
        }

        /// <summary>
        /// Forwards to the proxy object; needs it to exist.
        /// </summary>
        public virtual void SetProxyUserName(string Value) {
            try {
                clazz.Uy().G(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the port as an int, as the proxy object holds it.
        /// </summary>
        public virtual int GetProxyPort() {
            int retVal = clazz.Uy().t();
            return retVal;
        }

        /// <summary>
        /// No range check here; any int is passed on.
        /// </summary>
        public virtual void SetProxyPort(int Value) {
            try {
                clazz.Uy().c(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the stored password from the proxy object as a string.
        /// </summary>
        public virtual string GetProxyPassword() {
            string retVal = clazz.Uy().b();
            return retVal;
        }

        /// <summary>
        /// Forwards to the proxy object; needs it to exist.
        /// </summary>
        public virtual void SetProxyPassword(string Value) {
            try {
                clazz.Uy().I(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the session's login state with no exception wrapping.
        /// </summary>
        public virtual bool IsLoggedIn() {
            bool retVal = clazz.oq();
            return retVal;
        }

        /// <summary>
        /// Reads through a different session call than GetBanner and SetBanner use.
        /// </summary>
        public virtual string GetServerBanner() {
            string retVal = clazz.zm();
            return retVal;
        }

        /// <summary>
        /// Reads from the session with no exception wrapping.
        /// </summary>
        public virtual string GetServerVersion() {
            string retVal = clazz.vh();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor used to start the local directory as empty.
        /// </summary>
        public virtual void SetLocalDirectory(string Value) {
            try {
                clazz.dWE(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through pY, a different session call from the one the setter uses.
        /// </summary>
        public virtual string GetLocalDirectory() {
            string retVal = clazz.pY();
            return retVal;
        }

        /// <summary>
        /// Forwards the mask text to the session; the constructor gives it no starting value.
        /// </summary>
        public virtual void SetTransferMask(string Value) {
            try {
                clazz.ddv(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the flag through a different call than SetSecureChannel uses.
        /// </summary>
        public virtual bool IsSecureChannel() {
            bool retVal = clazz.TG();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with false.
        /// </summary>
        public virtual void SetSecureChannel(bool Value) {
            try {
                clazz.Yw(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the flag through a different call than SetPassiveMode uses.
        /// </summary>
        public virtual bool IsPassiveMode() {
            bool retVal = clazz.oH();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with true.
        /// </summary>
        public virtual void SetPassiveMode(bool Value) {
            try {
                clazz.ob(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different session call than the setter.
        /// </summary>
        public virtual string GetHomeDirectory() {
            string retVal = clazz.TP();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with an empty string.
        /// </summary>
        public virtual void SetHomeDirectory(string Value) {
            try {
                clazz.YD(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different session call than the setter.
        /// </summary>
        public virtual string GetSystemType() {
            string retVal = clazz.TZ();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with an empty string.
        /// </summary>
        public virtual void SetSystemType(string Value) {
            try {
                clazz.on(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different session call than the setter.
        /// </summary>
        public virtual string GetWelcomeMessage() {
            string retVal = clazz.pF();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with an empty string.
        /// </summary>
        public virtual void SetWelcomeMessage(string Value) {
            try {
                clazz.dWm(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the session's error text with no exception wrapping.
        /// </summary>
        public virtual string GetErrorText() {
            string retVal = clazz.TX();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with an empty string.
        /// </summary>
        public virtual void SetCharset(string Value) {
            try {
                clazz.YG(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int the session reports, with no conversion here.
        /// </summary>
        public virtual int GetTimeout() {
            int retVal = clazz.Un();
            return retVal;
        }

        /// <summary>
        /// Forwards the int to the session with no range check; the constructor sets no starting
        /// value.
        /// </summary>
        public virtual void SetTimeout(int Value) {
            try {
                clazz.wt(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// All upload overloads build a fresh KeyMaterial from their arguments and pass it to the
        /// same session call; this one uses the parameterless constructor.
        /// </summary>
        public virtual void UploadEmpty() {
            try {
                clazz.ddY(new KeyMaterial());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the text unchanged into the KeyMaterial.
        /// </summary>
        public virtual void UploadText(string contents) {
            try {
                clazz.ddY(new KeyMaterial(contents));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The array is cloned so later changes by the caller do not reach the KeyMaterial; a null
        /// array stays null.
        /// </summary>
        public virtual void UploadBytes(byte[] contents) {
            try {
                clazz.ddY(new KeyMaterial(contents != null ? (byte[])contents.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Four-argument form with both the second and fourth values as strings.
        /// </summary>
        public virtual void UploadRecord(int fileNo, string localFile, string description, string relative) {
            try {
                clazz.ddY(new KeyMaterial(fileNo, localFile, description, relative));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same as the string form of UploadRecord plus a fifth string, inline, passed last.
        /// </summary>
        public virtual void UploadRecordWithTag(int fileNo, string localFile, string description, string relative, string inline) {
            try {
                clazz.ddY(new KeyMaterial(fileNo, localFile, description, relative, inline));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only the byte array, webFile, is cloned; the strings are passed as given.
        /// </summary>
        public virtual void UploadRecord(int fileNo, string localFile, string description, byte[] webFile) {
            try {
                clazz.ddY(new KeyMaterial(fileNo, localFile, description, webFile != null ? (byte[])webFile.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Here the second argument is the byte array, cloned before use; null stays null.
        /// </summary>
        public virtual void UploadRecord(int fileNo, byte[] localFile, string description, string relative) {
            try {
                clazz.ddY(new KeyMaterial(fileNo, localFile != null ? (byte[])localFile.Clone() : null, description, relative));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte-array form with the extra inline string; only the array is copied.
        /// </summary>
        public virtual void UploadRecordWithTag(int fileNo, byte[] localFile, string description, string relative, string inline) {
            try {
                clazz.ddY(new KeyMaterial(fileNo, localFile != null ? (byte[])localFile.Clone() : null, description, relative, inline));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both byte arrays are cloned independently, each keeping null as null.
        /// </summary>
        public virtual void UploadRecord(int fileNo, byte[] localFile, string description, byte[] webFile) {
            try {
                clazz.ddY(new KeyMaterial(fileNo, localFile != null ? (byte[])localFile.Clone() : null, description, webFile != null ? (byte[])webFile.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Call this before any client key member, since all of them dereference pu() with no null
        /// check.
        /// </summary>
        public virtual bool HasNoClientKey() {
            try {
                bool retVal = clazz.pu() == null;
                return retVal;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Client key getters read from pu() without a try block, so an EdiException passes through
        /// unwrapped.
        /// </summary>
        public virtual string GetClientKeyName() {
            string retVal = clazz.pu().dWW();
            return retVal;
        }

        /// <summary>
        /// Returns the array the key object gives back; this method makes no copy of its own,
        /// unlike the setters.
        /// </summary>
        public virtual byte[] GetClientKeyData() {
            byte[] retVal = clazz.pu().ddu();
            return retVal;
        }

        /// <summary>
        /// The caller's array is cloned before it is passed to K, so changing it afterwards has no
        /// effect here.
        /// </summary>
        public virtual void SetClientKeyData(byte[] value) {
            try {
                clazz.pu().K(value != null ? (byte[])value.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds K with the result of ByteConverter.BQ over value, start and length; the same K
        /// receives the array and text forms.
        /// </summary>
        public virtual void SetClientKeyData(byte[] value, int start, int length) {
            try {
                clazz.pu().K(ByteConverter.BQ(value, start, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Third way to fill the same K setter, this time through ByteConverter.sQ on the text.
        /// </summary>
        public virtual void SetClientKeyText(string value) {
            try {
                clazz.pu().K(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads a string from the client key object; needs it to exist.
        /// </summary>
        public virtual string GetClientKeyComment() {
            string retVal = clazz.pu().dWi();
            return retVal;
        }

        /// <summary>
        /// Reads through a call named like the session's welcome-message setter, but on the key
        /// object.
        /// </summary>
        public virtual string GetClientKeyPath() {
            string retVal = clazz.pu().dWm();
            return retVal;
        }

        /// <summary>
        /// Passes the file name to the key object with no check here.
        /// </summary>
        public virtual void SetClientKeyFile(string value) {
            try {
                clazz.pu().y(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyAlgorithm() {
            string retVal = clazz.pu().dih();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyFingerprint() {
            string retVal = clazz.pu().dik();
            return retVal;
        }

        /// <summary>
        /// Returns the stored passphrase text as the key object holds it.
        /// </summary>
        public virtual string GetClientKeyPassphrase() {
            string retVal = clazz.pu().diR();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object; needs it to exist.
        /// </summary>
        public virtual string GetClientKeyAlias() {
            string retVal = clazz.pu().dWR();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object; needs it to exist.
        /// </summary>
        public virtual string GetClientKeyContainer() {
            string retVal = clazz.pu().dWB();
            return retVal;
        }

        /// <summary>
        /// Returns a bool from the key object with no wrapping.
        /// </summary>
        public virtual bool IsClientKeyProtected() {
            bool retVal = clazz.pu().dWS();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than GetClientKeyIssuerName.
        /// </summary>
        public virtual string GetClientKeyIssuer() {
            string retVal = clazz.pu().dWl();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeySubject() {
            string retVal = clazz.pu().dWN();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than the thumbprint setter.
        /// </summary>
        public virtual string GetClientKeyThumbprint() {
            string retVal = clazz.pu().dWx();
            return retVal;
        }

        /// <summary>
        /// Only EdiException is converted; a null key object surfaces as NullReferenceException.
        /// </summary>
        public virtual void SetClientKeyThumbprint(string value) {
            try {
                clazz.pu().j(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads an int through a different call than GetClientKeyLength.
        /// </summary>
        public virtual int GetClientKeySize() {
            int retVal = clazz.pu().dWY();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyUsage() {
            string retVal = clazz.pu().dWa();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyHash() {
            string retVal = clazz.pu().dWF();
            return retVal;
        }

        /// <summary>
        /// Returns the array from the key object with no copy made here.
        /// </summary>
        public virtual byte[] GetClientKeyBlob() {
            byte[] retVal = clazz.pu().ddS();
            return retVal;
        }

        /// <summary>
        /// Blob setters all feed H; this one clones the array first, keeping null as null.
        /// </summary>
        public virtual void SetClientKeyBlob(byte[] value) {
            try {
                clazz.pu().H(value != null ? (byte[])value.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds H with ByteConverter.BQ over the three arguments.
        /// </summary>
        public virtual void SetClientKeyBlob(byte[] value, int start, int length) {
            try {
                clazz.pu().H(ByteConverter.BQ(value, start, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds H with ByteConverter.sQ of the text, the same conversion SetClientKeyText uses for
        /// K.
        /// </summary>
        public virtual void SetClientKeyBlob(string value) {
            try {
                clazz.pu().H(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through ddB on the key object, distinct from the session's ddB used by
        /// ResolvePath.
        /// </summary>
        public virtual string GetClientKeyRaw() {
            string retVal = clazz.pu().ddB();
            return retVal;
        }

        /// <summary>
        /// Passes the text to the key object unchanged.
        /// </summary>
        public virtual void SetClientKeyRaw(string value) {
            try {
                clazz.pu().X(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw store code; GetClientKeyStoreTypeName gives it a name.
        /// </summary>
        public virtual int GetClientKeyStoreType() {
            int retVal = clazz.pu().ddN();
            return retVal;
        }

        /// <summary>
        /// Codes 0 to 23 map in order from USER to PKCS11, and 99 maps to AUTO; for example 14
        /// gives "PPKFILE", while 24 to 98 raise an EdiException rewrapped as a ClientException.
        /// </summary>
        public virtual string GetClientKeyStoreTypeName() {
            int ReturnValue;
            string retVal;
            try {
                // Inside the try block, so an EdiException from the read is wrapped here too.
                ReturnValue = GetClientKeyStoreType();
                switch (ReturnValue) {
                    case 0:
                        retVal = "USER";
                        break;
                    case 1:
                        retVal = "MACHINE";
                        break;
                    case 2:
                        retVal = "PFXFILE";
                        break;
                    case 3:
                        retVal = "PFXBLOB";
                        break;
                    case 4:
                        retVal = "JKSFILE";
                        break;
                    case 5:
                        retVal = "JKSBLOB";
                        break;
                    case 6:
                        retVal = "PEMKEY_FILE";
                        break;
                    case 7:
                        retVal = "PEMKEY_BLOB";
                        break;
                    case 8:
                        retVal = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        retVal = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        retVal = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        retVal = "P7BFILE";
                        break;
                    case 12:
                        retVal = "P7BBLOB";
                        break;
                    case 13:
                        retVal = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        retVal = "PPKFILE";
                        break;
                    case 15:
                        retVal = "PPKBLOB";
                        break;
                    case 16:
                        retVal = "XMLFILE";
                        break;
                    case 17:
                        retVal = "XMLBLOB";
                        break;
                    case 18:
                        retVal = "JWKFILE";
                        break;
                    case 19:
                        retVal = "JWKBLOB";
                        break;
                    case 20:
                        retVal = "SECURITY_KEY";
                        break;
                    case 21:
                        retVal = "BCFKSFILE";
                        break;
                    case 22:
                        retVal = "BCFKSBLOB";
                        break;
                    case 23:
                        retVal = "PKCS11";
                        break;
                    case 99:
                        retVal = "AUTO";
                        break;
                    default:
                        // Any code outside the table, negative ones included, ends here.
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Any int is accepted here; only the name setter limits input to the table.
        /// </summary>
        public virtual void SetClientKeyStoreType(int value) {
            try {
                clazz.pu().n(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Inverse of the name table, matched after ToUpper: "jwkblob" sets 19 and "auto" sets 99.
        /// </summary>
        public virtual void SetClientKeyStoreTypeName(string value) {
            try {
                // Null is rejected before ToUpper and comes out as a ClientException.
                if (null == value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (value.ToUpper()) {
                        case "USER":
                            SetClientKeyStoreType(0);
                            break;
                        case "MACHINE":
                            SetClientKeyStoreType(1);
                            break;
                        case "PFXFILE":
                            SetClientKeyStoreType(2);
                            break;
                        case "PFXBLOB":
                            SetClientKeyStoreType(3);
                            break;
                        case "JKSFILE":
                            SetClientKeyStoreType(4);
                            break;
                        case "JKSBLOB":
                            SetClientKeyStoreType(5);
                            break;
                        case "PEMKEY_FILE":
                            SetClientKeyStoreType(6);
                            break;
                        case "PEMKEY_BLOB":
                            SetClientKeyStoreType(7);
                            break;
                        case "PUBLIC_KEY_FILE":
                            SetClientKeyStoreType(8);
                            break;
                        case "PUBLIC_KEY_BLOB":
                            SetClientKeyStoreType(9);
                            break;
                        case "SSHPUBLIC_KEY_BLOB":
                            SetClientKeyStoreType(10);
                            break;
                        case "P7BFILE":
                            SetClientKeyStoreType(11);
                            break;
                        case "P7BBLOB":
                            SetClientKeyStoreType(12);
                            break;
                        case "SSHPUBLIC_KEY_FILE":
                            SetClientKeyStoreType(13);
                            break;
                        case "PPKFILE":
                            SetClientKeyStoreType(14);
                            break;
                        case "PPKBLOB":
                            SetClientKeyStoreType(15);
                            break;
                        case "XMLFILE":
                            SetClientKeyStoreType(16);
                            break;
                        case "XMLBLOB":
                            SetClientKeyStoreType(17);
                            break;
                        case "JWKFILE":
                            SetClientKeyStoreType(18);
                            break;
                        case "JWKBLOB":
                            SetClientKeyStoreType(19);
                            break;
                        case "SECURITY_KEY":
                            SetClientKeyStoreType(20);
                            break;
                        case "BCFKSFILE":
                            SetClientKeyStoreType(21);
                            break;
                        case "BCFKSBLOB":
                            SetClientKeyStoreType(22);
                            break;
                        case "PKCS11":
                            SetClientKeyStoreType(23);
                            break;
                        case "AUTO":
                            SetClientKeyStoreType(99);
                            break;
                        default:
                            // Unmatched names, including an empty string, end here.
                            throw new EdiException("The Enum string value '" + value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyHint() {
            string retVal = clazz.pu().dWh();
            return retVal;
        }

        /// <summary>
        /// Forwards the hint to the key object; needs it to exist.
        /// </summary>
        public virtual void SetClientKeyHint(string value) {
            try {
                clazz.pu().U(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyLabel() {
            string retVal = clazz.pu().dda();
            return retVal;
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyOwner() {
            string retVal = clazz.pu().dWo();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than GetClientKeyIssuer.
        /// </summary>
        public virtual string GetClientKeyIssuerName() {
            string retVal = clazz.pu().dWp();
            return retVal;
        }

        /// <summary>
        /// Returns the version as a string, as the key object gives it.
        /// </summary>
        public virtual string GetClientKeyVersion() {
            string retVal = clazz.pu().dWv();
            return retVal;
        }

        /// <summary>
        /// Returns the expiry as a string; no date parsing happens here.
        /// </summary>
        public virtual string GetClientKeyExpiry() {
            string retVal = clazz.pu().dWz();
            return retVal;
        }

        /// <summary>
        /// Passes the text unchanged; no date parsing or validation happens here.
        /// </summary>
        public virtual void SetClientKeyExpiry(string value) {
            try {
                clazz.pu().b(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads an int through a different call than GetClientKeySize.
        /// </summary>
        public virtual int GetClientKeyLength() {
            int retVal = clazz.pu().dim();
            return retVal;
        }

        /// <summary>
        /// Any int is passed on without a range check.
        /// </summary>
        public virtual void SetClientKeyLength(int value) {
            try {
                clazz.pu().nV(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the key object without exception wrapping.
        /// </summary>
        public virtual string GetClientKeyPrefix() {
            string retVal = clazz.pu().did();
            return retVal;
        }

        /// <summary>
        /// Download overloads mirror the upload ones but pass the KeyMaterial to the session's sQ,
        /// which is a different member from ByteConverter.sQ.
        /// </summary>
        public virtual void DownloadEmpty() {
            try {
                clazz.sQ(new KeyMaterial());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the text unchanged into the KeyMaterial.
        /// </summary>
        public virtual void DownloadText(string contents) {
            try {
                clazz.sQ(new KeyMaterial(contents));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the array so the caller's later changes do not reach the KeyMaterial; null stays
        /// null.
        /// </summary>
        public virtual void DownloadBytes(byte[] contents) {
            try {
                clazz.sQ(new KeyMaterial(contents != null ? (byte[])contents.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Four-argument form with string values in the second and fourth positions.
        /// </summary>
        public virtual void DownloadRecord(int fileNo, string localFile, string description, string relative) {
            try {
                clazz.sQ(new KeyMaterial(fileNo, localFile, description, relative));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Adds the inline string as a fifth argument.
        /// </summary>
        public virtual void DownloadRecordWithTag(int fileNo, string localFile, string description, string relative, string inline) {
            try {
                clazz.sQ(new KeyMaterial(fileNo, localFile, description, relative, inline));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only webFile is cloned; strings pass as given.
        /// </summary>
        public virtual void DownloadRecord(int fileNo, string localFile, string description, byte[] webFile) {
            try {
                clazz.sQ(new KeyMaterial(fileNo, localFile, description, webFile != null ? (byte[])webFile.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The byte array in second position is cloned before use.
        /// </summary>
        public virtual void DownloadRecord(int fileNo, byte[] localFile, string description, string relative) {
            try {
                clazz.sQ(new KeyMaterial(fileNo, localFile != null ? (byte[])localFile.Clone() : null, description, relative));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte-array form with the inline string; only the array is copied.
        /// </summary>
        public virtual void DownloadRecordWithTag(int fileNo, byte[] localFile, string description, string relative, string inline) {
            try {
                clazz.sQ(new KeyMaterial(fileNo, localFile != null ? (byte[])localFile.Clone() : null, description, relative, inline));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently, each keeping null as null.
        /// </summary>
        public virtual void DownloadRecord(int fileNo, byte[] localFile, string description, byte[] webFile) {
            try {
                clazz.sQ(new KeyMaterial(fileNo, localFile != null ? (byte[])localFile.Clone() : null, description, webFile != null ? (byte[])webFile.Clone() : null));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Call this before any server key member; they all dereference UJ() with no null check.
        /// </summary>
        public virtual bool HasNoServerKey() {
            try {
                bool retVal = clazz.UJ() == null;
                return retVal;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Server key members use the same member names as the client key ones, but on the UJ()
        /// object instead of pu().
        /// </summary>
        public virtual string GetServerKeyName() {
            string retVal = clazz.UJ().dWW();
            return retVal;
        }

        /// <summary>
        /// Returns the array from the key object with no copy made here.
        /// </summary>
        public virtual byte[] GetServerKeyData() {
            byte[] retVal = clazz.UJ().ddu();
            return retVal;
        }

        /// <summary>
        /// The caller's array is cloned before it reaches K.
        /// </summary>
        public virtual void SetServerKeyData(byte[] value) {
            try {
                clazz.UJ().K(value != null ? (byte[])value.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds K with ByteConverter.BQ over the three arguments.
        /// </summary>
        public virtual void SetServerKeyData(byte[] value, int start, int length) {
            try {
                clazz.UJ().K(ByteConverter.BQ(value, start, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds K with ByteConverter.sQ of the text.
        /// </summary>
        public virtual void SetServerKeyText(string value) {
            try {
                clazz.UJ().K(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the server key object; needs it to exist.
        /// </summary>
        public virtual string GetServerKeyComment() {
            string retVal = clazz.UJ().dWi();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyPath() {
            string retVal = clazz.UJ().dWm();
            return retVal;
        }

        /// <summary>
        /// Passes the file name on with no check here.
        /// </summary>
        public virtual void SetServerKeyFile(string value) {
            try {
                clazz.UJ().y(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyAlgorithm() {
            string retVal = clazz.UJ().dih();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyFingerprint() {
            string retVal = clazz.UJ().dik();
            return retVal;
        }

        /// <summary>
        /// Returns the stored passphrase text as the key object holds it.
        /// </summary>
        public virtual string GetServerKeyPassphrase() {
            string retVal = clazz.UJ().diR();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object; needs it to exist.
        /// </summary>
        public virtual string GetServerKeyAlias() {
            string retVal = clazz.UJ().dWR();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object; needs it to exist.
        /// </summary>
        public virtual string GetServerKeyContainer() {
            string retVal = clazz.UJ().dWB();
            return retVal;
        }

        /// <summary>
        /// Returns a bool without exception wrapping.
        /// </summary>
        public virtual bool IsServerKeyProtected() {
            bool retVal = clazz.UJ().dWS();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than GetServerKeyIssuerName.
        /// </summary>
        public virtual string GetServerKeyIssuer() {
            string retVal = clazz.UJ().dWl();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeySubject() {
            string retVal = clazz.UJ().dWN();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than the thumbprint setter.
        /// </summary>
        public virtual string GetServerKeyThumbprint() {
            string retVal = clazz.UJ().dWx();
            return retVal;
        }

        /// <summary>
        /// Only EdiException is converted here.
        /// </summary>
        public virtual void SetServerKeyThumbprint(string value) {
            try {
                clazz.UJ().j(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads an int through a different call than GetServerKeyLength.
        /// </summary>
        public virtual int GetServerKeySize() {
            int retVal = clazz.UJ().dWY();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyUsage() {
            string retVal = clazz.UJ().dWa();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyHash() {
            string retVal = clazz.UJ().dWF();
            return retVal;
        }

        /// <summary>
        /// Returns the array with no copy made here.
        /// </summary>
        public virtual byte[] GetServerKeyBlob() {
            byte[] retVal = clazz.UJ().ddS();
            return retVal;
        }

        /// <summary>
        /// Clones the array before passing it to H.
        /// </summary>
        public virtual void SetServerKeyBlob(byte[] value) {
            try {
                clazz.UJ().H(value != null ? (byte[])value.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds H with ByteConverter.BQ over the range arguments.
        /// </summary>
        public virtual void SetServerKeyBlob(byte[] value, int start, int length) {
            try {
                clazz.UJ().H(ByteConverter.BQ(value, start, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds H with ByteConverter.sQ of the text.
        /// </summary>
        public virtual void SetServerKeyBlob(string value) {
            try {
                clazz.UJ().H(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyRaw() {
            string retVal = clazz.UJ().ddB();
            return retVal;
        }

        /// <summary>
        /// Passes the text unchanged.
        /// </summary>
        public virtual void SetServerKeyRaw(string value) {
            try {
                clazz.UJ().X(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw store code; the name getter below maps it.
        /// </summary>
        public virtual int GetServerKeyStoreType() {
            int retVal = clazz.UJ().ddN();
            return retVal;
        }

        /// <summary>
        /// Same table as the client key: 0 USER through 23 PKCS11, and 99 AUTO; for example 2 gives
        /// "PFXFILE", and any other code raises an EdiException rewrapped as a ClientException.
        /// </summary>
        public virtual string GetServerKeyStoreTypeName() {
            int ReturnValue;
            string retVal;
            try {
                // Read inside the try block, so its EdiException is wrapped here.
                ReturnValue = GetServerKeyStoreType();
                switch (ReturnValue) {
                    case 0:
                        retVal = "USER";
                        break;
                    case 1:
                        retVal = "MACHINE";
                        break;
                    case 2:
                        retVal = "PFXFILE";
                        break;
                    case 3:
                        retVal = "PFXBLOB";
                        break;
                    case 4:
                        retVal = "JKSFILE";
                        break;
                    case 5:
                        retVal = "JKSBLOB";
                        break;
                    case 6:
                        retVal = "PEMKEY_FILE";
                        break;
                    case 7:
                        retVal = "PEMKEY_BLOB";
                        break;
                    case 8:
                        retVal = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        retVal = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        retVal = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        retVal = "P7BFILE";
                        break;
                    case 12:
                        retVal = "P7BBLOB";
                        break;
                    case 13:
                        retVal = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        retVal = "PPKFILE";
                        break;
                    case 15:
                        retVal = "PPKBLOB";
                        break;
                    case 16:
                        retVal = "XMLFILE";
                        break;
                    case 17:
                        retVal = "XMLBLOB";
                        break;
                    case 18:
                        retVal = "JWKFILE";
                        break;
                    case 19:
                        retVal = "JWKBLOB";
                        break;
                    case 20:
                        retVal = "SECURITY_KEY";
                        break;
                    case 21:
                        retVal = "BCFKSFILE";
                        break;
                    case 22:
                        retVal = "BCFKSBLOB";
                        break;
                    case 23:
                        retVal = "PKCS11";
                        break;
                    case 99:
                        retVal = "AUTO";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Accepts any int; only the name setter limits input to the table.
        /// </summary>
        public virtual void SetServerKeyStoreType(int value) {
            try {
                clazz.UJ().n(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Case-insensitive inverse of the table: "PemKey_File" becomes "PEMKEY_FILE" and sets 6.
        /// </summary>
        public virtual void SetServerKeyStoreTypeName(string value) {
            try {
                // Null is rejected before ToUpper and surfaces as a ClientException.
                if (null == value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (value.ToUpper()) {
                        case "USER":
                            SetServerKeyStoreType(0);
                            break;
                        case "MACHINE":
                            SetServerKeyStoreType(1);
                            break;
                        case "PFXFILE":
                            SetServerKeyStoreType(2);
                            break;
                        case "PFXBLOB":
                            SetServerKeyStoreType(3);
                            break;
                        case "JKSFILE":
                            SetServerKeyStoreType(4);
                            break;
                        case "JKSBLOB":
                            SetServerKeyStoreType(5);
                            break;
                        case "PEMKEY_FILE":
                            SetServerKeyStoreType(6);
                            break;
                        case "PEMKEY_BLOB":
                            SetServerKeyStoreType(7);
                            break;
                        case "PUBLIC_KEY_FILE":
                            SetServerKeyStoreType(8);
                            break;
                        case "PUBLIC_KEY_BLOB":
                            SetServerKeyStoreType(9);
                            break;
                        case "SSHPUBLIC_KEY_BLOB":
                            SetServerKeyStoreType(10);
                            break;
                        case "P7BFILE":
                            SetServerKeyStoreType(11);
                            break;
                        case "P7BBLOB":
                            SetServerKeyStoreType(12);
                            break;
                        case "SSHPUBLIC_KEY_FILE":
                            SetServerKeyStoreType(13);
                            break;
                        case "PPKFILE":
                            SetServerKeyStoreType(14);
                            break;
                        case "PPKBLOB":
                            SetServerKeyStoreType(15);
                            break;
                        case "XMLFILE":
                            SetServerKeyStoreType(16);
                            break;
                        case "XMLBLOB":
                            SetServerKeyStoreType(17);
                            break;
                        case "JWKFILE":
                            SetServerKeyStoreType(18);
                            break;
                        case "JWKBLOB":
                            SetServerKeyStoreType(19);
                            break;
                        case "SECURITY_KEY":
                            SetServerKeyStoreType(20);
                            break;
                        case "BCFKSFILE":
                            SetServerKeyStoreType(21);
                            break;
                        case "BCFKSBLOB":
                            SetServerKeyStoreType(22);
                            break;
                        case "PKCS11":
                            SetServerKeyStoreType(23);
                            break;
                        case "AUTO":
                            SetServerKeyStoreType(99);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyHint() {
            string retVal = clazz.UJ().dWh();
            return retVal;
        }

        /// <summary>
        /// Forwards the hint; needs the server key object to exist.
        /// </summary>
        public virtual void SetServerKeyHint(string value) {
            try {
                clazz.UJ().U(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyLabel() {
            string retVal = clazz.UJ().dda();
            return retVal;
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyOwner() {
            string retVal = clazz.UJ().dWo();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than GetServerKeyIssuer.
        /// </summary>
        public virtual string GetServerKeyIssuerName() {
            string retVal = clazz.UJ().dWp();
            return retVal;
        }

        /// <summary>
        /// Returns the version as a string.
        /// </summary>
        public virtual string GetServerKeyVersion() {
            string retVal = clazz.UJ().dWv();
            return retVal;
        }

        /// <summary>
        /// Returns the expiry as a string; no date parsing happens here.
        /// </summary>
        public virtual string GetServerKeyExpiry() {
            string retVal = clazz.UJ().dWz();
            return retVal;
        }

        /// <summary>
        /// Passes the text unchanged, with no validation.
        /// </summary>
        public virtual void SetServerKeyExpiry(string value) {
            try {
                clazz.UJ().b(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads an int through a different call than GetServerKeySize.
        /// </summary>
        public virtual int GetServerKeyLength() {
            int retVal = clazz.UJ().dim();
            return retVal;
        }

        /// <summary>
        /// Any int is passed on without a range check.
        /// </summary>
        public virtual void SetServerKeyLength(int value) {
            try {
                clazz.UJ().nV(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the server key object without exception wrapping.
        /// </summary>
        public virtual string GetServerKeyPrefix() {
            string retVal = clazz.UJ().did();
            return retVal;
        }

        /// <summary>
        /// Reads the flag through a different call than the setter.
        /// </summary>
        public virtual bool IsAutoFlush() {
            bool retVal = clazz.pI();
            return retVal;
        }

        /// <summary>
        /// The constructor sets no starting value through this call.
        /// </summary>
        public virtual void SetAutoFlush(bool Value) {
            try {
                clazz.sa(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw code; GetEncodingMode maps it to a name.
        /// </summary>
        public virtual int GetEncodingModeCode() {
            int retVal = clazz.Uw();
            return retVal;
        }

        /// <summary>
        /// Maps 0 AUTOMATIC, 1 PLATFORM, 2 INTERNAL; for example 5 raises an EdiException rewrapped
        /// as a ClientException.
        /// </summary>
        public virtual string GetEncodingMode() {
            int ReturnValue;
            string retVal;
            try {
                // Read inside the try block, so its EdiException is wrapped here.
                ReturnValue = GetEncodingModeCode();
                switch (ReturnValue) {
                    case 0:
                        retVal = "AUTOMATIC";
                        break;
                    case 1:
                        retVal = "PLATFORM";
                        break;
                    case 2:
                        retVal = "INTERNAL";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with 0; no range check here.
        /// </summary>
        public virtual void SetEncodingModeCode(int Value) {
            try {
                clazz.su(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Case-insensitive inverse of the table: "platform" sets 1.
        /// </summary>
        public virtual void SetEncodingMode(string Value) {
            try {
                // Null is rejected before ToUpper and surfaces as a ClientException.
                if (null == Value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (Value.ToUpper()) {
                        case "AUTOMATIC":
                            SetEncodingModeCode(0);
                            break;
                        case "PLATFORM":
                            SetEncodingModeCode(1);
                            break;
                        case "INTERNAL":
                            SetEncodingModeCode(2);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Call this before any certificate member; they all dereference UM() with no null check.
        /// </summary>
        public virtual bool HasNoCertificateKey() {
            try {
                bool retVal = clazz.UM() == null;
                return retVal;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Certificate members use the same member names as the key groups, on the UM() object.
        /// </summary>
        public virtual string GetCertificateName() {
            string retVal = clazz.UM().dWW();
            return retVal;
        }

        /// <summary>
        /// Returns the array with no copy made here.
        /// </summary>
        public virtual byte[] GetCertificateData() {
            byte[] retVal = clazz.UM().ddu();
            return retVal;
        }

        /// <summary>
        /// The caller's array is cloned before it reaches K.
        /// </summary>
        public virtual void SetCertificateData(byte[] value) {
            try {
                clazz.UM().K(value != null ? (byte[])value.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds K with ByteConverter.BQ over the range arguments.
        /// </summary>
        public virtual void SetCertificateData(byte[] value, int start, int length) {
            try {
                clazz.UM().K(ByteConverter.BQ(value, start, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds K with ByteConverter.sQ of the text.
        /// </summary>
        public virtual void SetCertificateText(string value) {
            try {
                clazz.UM().K(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the certificate object; needs it to exist.
        /// </summary>
        public virtual string GetCertificateComment() {
            string retVal = clazz.UM().dWi();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificatePath() {
            string retVal = clazz.UM().dWm();
            return retVal;
        }

        /// <summary>
        /// Passes the file name on with no check here.
        /// </summary>
        public virtual void SetCertificateFile(string value) {
            try {
                clazz.UM().y(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateAlgorithm() {
            string retVal = clazz.UM().dih();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateFingerprint() {
            string retVal = clazz.UM().dik();
            return retVal;
        }

        /// <summary>
        /// Returns the stored passphrase text as the certificate object holds it.
        /// </summary>
        public virtual string GetCertificatePassphrase() {
            string retVal = clazz.UM().diR();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object; needs it to exist.
        /// </summary>
        public virtual string GetCertificateAlias() {
            string retVal = clazz.UM().dWR();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object; needs it to exist.
        /// </summary>
        public virtual string GetCertificateContainer() {
            string retVal = clazz.UM().dWB();
            return retVal;
        }

        /// <summary>
        /// Returns a bool without exception wrapping.
        /// </summary>
        public virtual bool IsCertificateProtected() {
            bool retVal = clazz.UM().dWS();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than GetCertificateIssuerName.
        /// </summary>
        public virtual string GetCertificateIssuer() {
            string retVal = clazz.UM().dWl();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateSubject() {
            string retVal = clazz.UM().dWN();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than the thumbprint setter.
        /// </summary>
        public virtual string GetCertificateThumbprint() {
            string retVal = clazz.UM().dWx();
            return retVal;
        }

        /// <summary>
        /// Only EdiException is converted; a null certificate object surfaces as
        /// NullReferenceException.
        /// </summary>
        public virtual void SetCertificateThumbprint(string value) {
            try {
                clazz.UM().j(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads an int through a different call than GetCertificateLength.
        /// </summary>
        public virtual int GetCertificateSize() {
            int retVal = clazz.UM().dWY();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateUsage() {
            string retVal = clazz.UM().dWa();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateHash() {
            string retVal = clazz.UM().dWF();
            return retVal;
        }

        /// <summary>
        /// Returns the array with no copy made here.
        /// </summary>
        public virtual byte[] GetCertificateBlob() {
            byte[] retVal = clazz.UM().ddS();
            return retVal;
        }

        /// <summary>
        /// Clones the array before passing it to H; null stays null.
        /// </summary>
        public virtual void SetCertificateBlob(byte[] value) {
            try {
                clazz.UM().H(value != null ? (byte[])value.Clone() : null);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds H with ByteConverter.BQ over the range arguments.
        /// </summary>
        public virtual void SetCertificateBlob(byte[] value, int start, int length) {
            try {
                clazz.UM().H(ByteConverter.BQ(value, start, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Feeds H with ByteConverter.sQ of the text.
        /// </summary>
        public virtual void SetCertificateBlob(string value) {
            try {
                clazz.UM().H(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateRaw() {
            string retVal = clazz.UM().ddB();
            return retVal;
        }

        /// <summary>
        /// Passes the text unchanged.
        /// </summary>
        public virtual void SetCertificateRaw(string value) {
            try {
                clazz.UM().X(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw store code; the name getter below maps it.
        /// </summary>
        public virtual int GetCertificateStoreType() {
            int retVal = clazz.UM().ddN();
            return retVal;
        }

        /// <summary>
        /// Same table as the key groups: 0 USER through 23 PKCS11, and 99 AUTO; for example 23
        /// gives "PKCS11", and 100 raises an EdiException rewrapped as a ClientException.
        /// </summary>
        public virtual string GetCertificateStoreTypeName() {
            int ReturnValue;
            string retVal;
            try {
                // Read inside the try block, so its EdiException is wrapped here.
                ReturnValue = GetCertificateStoreType();
                switch (ReturnValue) {
                    case 0:
                        retVal = "USER";
                        break;
                    case 1:
                        retVal = "MACHINE";
                        break;
                    case 2:
                        retVal = "PFXFILE";
                        break;
                    case 3:
                        retVal = "PFXBLOB";
                        break;
                    case 4:
                        retVal = "JKSFILE";
                        break;
                    case 5:
                        retVal = "JKSBLOB";
                        break;
                    case 6:
                        retVal = "PEMKEY_FILE";
                        break;
                    case 7:
                        retVal = "PEMKEY_BLOB";
                        break;
                    case 8:
                        retVal = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        retVal = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        retVal = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        retVal = "P7BFILE";
                        break;
                    case 12:
                        retVal = "P7BBLOB";
                        break;
                    case 13:
                        retVal = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        retVal = "PPKFILE";
                        break;
                    case 15:
                        retVal = "PPKBLOB";
                        break;
                    case 16:
                        retVal = "XMLFILE";
                        break;
                    case 17:
                        retVal = "XMLBLOB";
                        break;
                    case 18:
                        retVal = "JWKFILE";
                        break;
                    case 19:
                        retVal = "JWKBLOB";
                        break;
                    case 20:
                        retVal = "SECURITY_KEY";
                        break;
                    case 21:
                        retVal = "BCFKSFILE";
                        break;
                    case 22:
                        retVal = "BCFKSBLOB";
                        break;
                    case 23:
                        retVal = "PKCS11";
                        break;
                    case 99:
                        retVal = "AUTO";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Accepts any int; only the name setter limits input to the table.
        /// </summary>
        public virtual void SetCertificateStoreType(int value) {
            try {
                clazz.UM().n(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Case-insensitive inverse of the table: "Security_Key" sets 20.
        /// </summary>
        public virtual void SetCertificateStoreTypeName(string value) {
            try {
                // Null is rejected before ToUpper and surfaces as a ClientException.
                if (null == value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (value.ToUpper()) {
                        case "USER":
                            SetCertificateStoreType(0);
                            break;
                        case "MACHINE":
                            SetCertificateStoreType(1);
                            break;
                        case "PFXFILE":
                            SetCertificateStoreType(2);
                            break;
                        case "PFXBLOB":
                            SetCertificateStoreType(3);
                            break;
                        case "JKSFILE":
                            SetCertificateStoreType(4);
                            break;
                        case "JKSBLOB":
                            SetCertificateStoreType(5);
                            break;
                        case "PEMKEY_FILE":
                            SetCertificateStoreType(6);
                            break;
                        case "PEMKEY_BLOB":
                            SetCertificateStoreType(7);
                            break;
                        case "PUBLIC_KEY_FILE":
                            SetCertificateStoreType(8);
                            break;
                        case "PUBLIC_KEY_BLOB":
                            SetCertificateStoreType(9);
                            break;
                        case "SSHPUBLIC_KEY_BLOB":
                            SetCertificateStoreType(10);
                            break;
                        case "P7BFILE":
                            SetCertificateStoreType(11);
                            break;
                        case "P7BBLOB":
                            SetCertificateStoreType(12);
                            break;
                        case "SSHPUBLIC_KEY_FILE":
                            SetCertificateStoreType(13);
                            break;
                        case "PPKFILE":
                            SetCertificateStoreType(14);
                            break;
                        case "PPKBLOB":
                            SetCertificateStoreType(15);
                            break;
                        case "XMLFILE":
                            SetCertificateStoreType(16);
                            break;
                        case "XMLBLOB":
                            SetCertificateStoreType(17);
                            break;
                        case "JWKFILE":
                            SetCertificateStoreType(18);
                            break;
                        case "JWKBLOB":
                            SetCertificateStoreType(19);
                            break;
                        case "SECURITY_KEY":
                            SetCertificateStoreType(20);
                            break;
                        case "BCFKSFILE":
                            SetCertificateStoreType(21);
                            break;
                        case "BCFKSBLOB":
                            SetCertificateStoreType(22);
                            break;
                        case "PKCS11":
                            SetCertificateStoreType(23);
                            break;
                        case "AUTO":
                            SetCertificateStoreType(99);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateHint() {
            string retVal = clazz.UM().dWh();
            return retVal;
        }

        /// <summary>
        /// Forwards the hint; needs the certificate object to exist.
        /// </summary>
        public virtual void SetCertificateHint(string value) {
            try {
                clazz.UM().U(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateLabel() {
            string retVal = clazz.UM().dda();
            return retVal;
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificateOwner() {
            string retVal = clazz.UM().dWo();
            return retVal;
        }

        /// <summary>
        /// Reads through a different call than GetCertificateIssuer.
        /// </summary>
        public virtual string GetCertificateIssuerName() {
            string retVal = clazz.UM().dWp();
            return retVal;
        }

        /// <summary>
        /// Returns the version as a string.
        /// </summary>
        public virtual string GetCertificateVersion() {
            string retVal = clazz.UM().dWv();
            return retVal;
        }

        /// <summary>
        /// Returns the expiry as a string; no date parsing happens here.
        /// </summary>
        public virtual string GetCertificateExpiry() {
            string retVal = clazz.UM().dWz();
            return retVal;
        }

        /// <summary>
        /// Passes the text unchanged, with no validation.
        /// </summary>
        public virtual void SetCertificateExpiry(string value) {
            try {
                clazz.UM().b(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads an int through a different call than GetCertificateSize.
        /// </summary>
        public virtual int GetCertificateLength() {
            int retVal = clazz.UM().dim();
            return retVal;
        }

        /// <summary>
        /// Any int is passed on without a range check.
        /// </summary>
        public virtual void SetCertificateLength(int value) {
            try {
                clazz.UM().nV(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the certificate object without exception wrapping.
        /// </summary>
        public virtual string GetCertificatePrefix() {
            string retVal = clazz.UM().did();
            return retVal;
        }

        /// <summary>
        /// Raw code; GetSslMode maps it to a name.
        /// </summary>
        public virtual int GetSslModeCode() {
            int retVal = clazz.py();
            return retVal;
        }

        /// <summary>
        /// Maps 0 AUTOMATIC, 1 IMPLICIT, 2 EXPLICIT, 3 NONE; the constructor's starting code 3
        /// therefore reads as "NONE" if it is left unchanged.
        /// </summary>
        public virtual string GetSslMode() {
            int ReturnValue;
            string retVal;
            try {
                // Read inside the try block, so its EdiException is wrapped here.
                ReturnValue = GetSslModeCode();
                switch (ReturnValue) {
                    case 0:
                        retVal = "AUTOMATIC";
                        break;
                    case 1:
                        retVal = "IMPLICIT";
                        break;
                    case 2:
                        retVal = "EXPLICIT";
                        break;
                    case 3:
                        retVal = "NONE";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with 3; no range check here.
        /// </summary>
        public virtual void SetSslModeCode(int Value) {
            try {
                clazz.sD(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Case-insensitive inverse of the table: "explicit" sets 2.
        /// </summary>
        public virtual void SetSslMode(string Value) {
            try {
                // Null is rejected before ToUpper and surfaces as a ClientException.
                if (null == Value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (Value.ToUpper()) {
                        case "AUTOMATIC":
                            SetSslModeCode(0);
                            break;
                        case "IMPLICIT":
                            SetSslModeCode(1);
                            break;
                        case "EXPLICIT":
                            SetSslModeCode(2);
                            break;
                        case "NONE":
                            SetSslModeCode(3);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different call than GetServerBanner.
        /// </summary>
        public virtual string GetBanner() {
            string retVal = clazz.oG();
            return retVal;
        }

        /// <summary>
        /// The constructor sets no starting value through this call.
        /// </summary>
        public virtual void SetBanner(string Value) {
            try {
                clazz.ow(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different call than SetRetryCount.
        /// </summary>
        public virtual int GetRetryCount() {
            int retVal = clazz.pd();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with 60; no range check here.
        /// </summary>
        public virtual void SetRetryCount(int Value) {
            try {
                clazz.ddE(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Raw code; GetTransferMode maps it to a name.
        /// </summary>
        public virtual int GetTransferModeCode() {
            int retVal = clazz.oD();
            return retVal;
        }

        /// <summary>
        /// Maps 0 DEFAULT, 1 ASCII, 2 BINARY; for example 3 raises an EdiException rewrapped as a
        /// ClientException.
        /// </summary>
        public virtual string GetTransferMode() {
            int ReturnValue;
            string retVal;
            try {
                // Read inside the try block, so its EdiException is wrapped here.
                ReturnValue = GetTransferModeCode();
                switch (ReturnValue) {
                    case 0:
                        retVal = "DEFAULT";
                        break;
                    case 1:
                        retVal = "ASCII";
                        break;
                    case 2:
                        retVal = "BINARY";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + ReturnValue + "' is invalid.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with 0; no range check here.
        /// </summary>
        public virtual void SetTransferModeCode(int Value) {
            try {
                clazz.os(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Case-insensitive inverse of the table: "Binary" sets 2.
        /// </summary>
        public virtual void SetTransferMode(string Value) {
            try {
                // Null is rejected before ToUpper and surfaces as a ClientException.
                if (null == Value) {
                    throw new EdiException("The Enum string value can't be null.");
                } else {
                    switch (Value.ToUpper()) {
                        case "DEFAULT":
                            SetTransferModeCode(0);
                            break;
                        case "ASCII":
                            SetTransferModeCode(1);
                            break;
                        case "BINARY":
                            SetTransferModeCode(2);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                    }
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different call than SetSessionId.
        /// </summary>
        public virtual string GetSessionId() {
            string retVal = clazz.TI();
            return retVal;
        }

        /// <summary>
        /// Same call the constructor made with an empty string.
        /// </summary>
        public virtual void SetSessionId(string Value) {
            try {
                clazz.YU(Value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Action methods from here on forward a single session call and turn an EdiException into
        /// a ClientException.
        /// </summary>
        public virtual void Disconnect() {
            try {
                clazz.I();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments; any state it acts on is held by the session.
        /// </summary>
        public virtual void Abort() {
            try {
                clazz.P();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes a single string and passes it on unchanged.
        /// </summary>
        public virtual void Login(string value) {
            try {
                clazz.A(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The position is an int, unlike GetFileSize and GetBytesTransferred, which return long.
        /// </summary>
        public virtual void Seek(int position) {
            try {
                clazz.t(position);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Unlike the plain bool getters, this wraps an EdiException.
        /// </summary>
        public virtual bool HasPendingData() {
            try {
                return clazz.s();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns whatever the session produces for the given path; the session's ddB is distinct
        /// from the key objects' ddB.
        /// </summary>
        public virtual string ResolvePath(string path) {
            try {
                return clazz.ddB(path);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Flush() {
            try {
                clazz.pJ();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only the new name is passed; no source name is supplied by this method.
        /// </summary>
        public virtual void RenameFile(string newName) {
            try {
                clazz.U(newName);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Reset() {
            try {
                clazz.px();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Cancel() {
            try {
                clazz.ph();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Suspend() {
            try {
                clazz.q();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Retry() {
            try {
                clazz.pi();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments; this does not release the session, which only Dispose does.
        /// </summary>
        public virtual void Close() {
            try {
                clazz.X();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Open() {
            try {
                clazz.Z();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes no path, unlike CreateDirectory, which passes one.
        /// </summary>
        public virtual void MakeDirectory() {
            try {
                clazz.TA();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes no path; any directory it acts on comes from session state.
        /// </summary>
        public virtual void RemoveDirectory() {
            try {
                clazz.Tb();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the name on unchanged.
        /// </summary>
        public virtual void DeleteFile(string fileName) {
            try {
                clazz.D(fileName);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Wraps an EdiException, unlike GetBytesTransferred.
        /// </summary>
        public virtual long GetFileSize() {
            try {
                return clazz.G();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Wraps an EdiException, unlike the plain getters.
        /// </summary>
        public virtual string GetCurrentFileName() {
            try {
                return clazz.L();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads through a different call than GetRemoteDirectory and wraps an EdiException.
        /// </summary>
        public virtual string GetWorkingDirectory() {
            try {
                return clazz.c();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the path on unchanged.
        /// </summary>
        public virtual void ChangeDirectory(string path) {
            try {
                clazz.M(path);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes a path, unlike MakeDirectory.
        /// </summary>
        public virtual void CreateDirectory(string path) {
            try {
                clazz.G(path);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void Keepalive() {
            try {
                clazz.pR();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the name on unchanged.
        /// </summary>
        public virtual void SetRemoteFileName(string fileName) {
            try {
                clazz.Yb(fileName);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The stream must be a NativeStream: any other type throws InvalidCastException, which is
        /// not converted; null passes the cast as null.
        /// </summary>
        public virtual void SetInputStream(System.IO.Stream stream) {
            try {
                clazz.Yc((NativeStream)stream);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same cast rule as SetInputStream: a non-NativeStream throws InvalidCastException, which
        /// is not converted.
        /// </summary>
        public virtual void SetOutputStream(System.IO.Stream stream) {
            try {
                clazz.Yn((NativeStream)stream);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments.
        /// </summary>
        public virtual void ClearBuffers() {
            try {
                clazz.TU();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards with no arguments; the session stays referenced until Dispose.
        /// </summary>
        public virtual void Shutdown() {
            try {
                clazz.TM();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        #endregion


        #region Event handling

        /// <summary>
        /// Each Notify method passes its arguments to the receiver when one is set, and silently
        /// drops the event when outer is null.
        /// </summary>
        public virtual void NotifyStatus(string severity, int code, string message) {
            if (!(outer == null)) {
                outer.S(severity, code, message);
            }
        }

        /// <summary>
        /// The five arguments are forwarded in the same order, unchanged.
        /// </summary>
        public virtual void NotifyTransfer(string actualRecipient, string originalRecipient, bool deliveryStatusNotificationType, long dateValue, string diagnosticCode) {
            if (!(outer == null)) {
                outer.K(actualRecipient, originalRecipient, deliveryStatusNotificationType, dateValue, diagnosticCode);
            }
        }

        /// <summary>
        /// Forwards the int unchanged.
        /// </summary>
        public virtual void NotifyProgress(int field) {
            if (!(outer == null)) {
                outer.U(field);
            }
        }

        /// <summary>
        /// Forwards the level and text unchanged.
        /// </summary>
        public virtual void NotifyMessage(int logLevel, string message) {
            if (!(outer == null)) {
                outer.w(logLevel, message);
            }
        }

        /// <summary>
        /// Forwards the code and text unchanged.
        /// </summary>
        public virtual void NotifyResponse(int code, string message) {
            if (!(outer == null)) {
                outer.v(code, message);
            }
        }

        /// <summary>
        /// The same endOfData array instance reaches the receiver, so a value the receiver writes
        /// into it is visible to the caller of NotifyData.
        /// </summary>
        public virtual void NotifyData(byte[] dataBlock, string mimeType, string charset, string contentID, bool[] endOfData) {
            if (!(outer == null)) {
                outer.d(dataBlock, mimeType, charset, contentID, endOfData);
            }
        }

        /// <summary>
        /// Uses the one-string overload of the receiver's d, not the five-argument one NotifyData
        /// calls.
        /// </summary>
        public virtual void NotifyLine(string validationLog) {
            if (!(outer == null)) {
                outer.d(validationLog);
            }
        }

        /// <summary>
        /// Forwards the int unchanged.
        /// </summary>
        public virtual void NotifyCode(int cacheOperation) {
            if (!(outer == null)) {
                outer.t(cacheOperation);
            }
        }

        /// <summary>
        /// The tokenId array is passed as the same instance, not a copy.
        /// </summary>
        public virtual void NotifyBlock(int mode, long token, int tokenType, byte[] tokenId) {
            if (!(outer == null)) {
                outer.O(mode, token, tokenType, tokenId);
            }
        }
        #endregion
    }
}
