/*
 * Wraps a MessageFormatter session behind the ISftpConnection and ISessionOptions interfaces,
 * turning its short-named members into named properties and operations. The constructor builds the
 * session with this instance as its callback target and applies starting values through the same
 * members the public setters call later. Setters and actions catch EdiException and rethrow it as
 * ClientException, while most plain getters call straight through, so an EdiException from them
 * reaches the caller unconverted. Four groups of accessors dereference an object fetched from the
 * session on every call (dlz(), Uy(), e() and TU()), and each group has an Is...Closed or
 * Is...Missing check that reports when that object is null. Events raised through ISessionOptions
 * are forwarded to an optional SftpEventListener.
 */
using System;

namespace Archiving {
  /// <summary>
  /// Every public member except Dispose and the event forwarders reads or writes the session field.
  /// Once Dispose sets it to null, any other call throws NullReferenceException, and that exception
  /// is not an EdiException, so no catch block here converts it.
  /// </summary>
  class SshSftpClient : ISftpConnection, ISessionOptions, IDisposable {

    /// <summary>
    /// Chains to the listener constructor with no listener, so every On... forwarder in the
    /// ISessionOptions region becomes a no-op for clients built this way.
    /// </summary>
    public SshSftpClient() : this(null) {
    }

    /// <summary>
    /// Chains with a null owner. The three-argument constructor then passes this instance to
    /// MessageFormatter in the owner position as well as the first position.
    /// </summary>
    public SshSftpClient(SftpEventListener listener) : this(listener, null) {
    }

    /// <summary>
    /// Created once in the constructor and released only in Dispose. All wrappers go through it,
    /// some through a ClientContext cast that selects members declared on ClientContext rather than
    /// same-named members on MessageFormatter.
    /// </summary>
    private MessageFormatter session = null;
    /// <summary>
    /// May be null. Each event forwarder checks it before calling, so a client without a listener
    /// still accepts every callback and simply drops it.
    /// </summary>
    private SftpEventListener listener = null;

    /// <summary>
    /// owner falls back to this when null, so MessageFormatter's second argument is never null. The
    /// first argument is always this instance, which implements ISessionOptions and so exposes the
    /// On... methods at the bottom of the class.
    /// </summary>
    public SshSftpClient(SftpEventListener listener, object owner) {
      this.listener = listener;
      try {
        // The session must exist before the setup calls that follow. Each of them uses the same
        // member that a public setter calls, so these are starting values that those setters
        // overwrite later.
        this.session = new MessageFormatter(this, (owner == null ? this : owner));
        // Same q call that SetCompressionAlgorithm makes.
        this.session.q("");
        // Same call as SetKeepAliveInterval(0); GetKeepAliveInterval reads it back through pa().
        this.session.ddz(0);
        // Resolves to the bool overload of w, the one SetStrictHostKeyCheck uses. Other w
        // overloads take a string (compression list), a KeyMaterial (primary key) or a byte array
        // with an encoding, and the compiler picks among them by argument type.
        this.session.w(false);
        // Same f overload as SetHostKeyFile. The two-string f overload is a different call, used
        // by CopyRemoteFile.
        this.session.f("");
        // Same s call as SetCipherList. This is separate from the ClientContext M list set two
        // calls later, which SetCiphers replaces.
        this.session.s("");
        // Same call that SetAuthMethod(2) makes. 2 is what SetAuthMethod("PASSWORD") passes, but
        // GetAuthMethod reads Nf() rather than X, so the getter's result comes from a different
        // member.
        this.session.X(2);
        // String overload of w, matching SetCompressionList, which writes to a different member
        // than q.
        this.session.w("none,zlib");
        ((ClientContext)this.session).M("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
        ((ClientContext)this.session).A("");
        // H with a string argument is what SetHostName calls. GetPort calls H with no arguments
        // through the ClientContext cast, which is a different binding, and GetHostName reads P().
        this.session.H("");
        ((ClientContext)this.session).e(22);
        // Same as SetUserName. GetUserName reads the value back through M() on the uncast session.
        this.session.I("");
        // Same call as SetWindowSize(0L); GetWindowSize reads it back through dTz().
        this.session.O(0L);
        // Same as SetTimeout(60). The value passes straight through, and no unit is applied in
        // this class.
        this.session.ddE(60);
      } catch (EdiException) {}
    }

    /// <summary>
    /// Can be called more than once. The null check lets a second call return without touching the
    /// session, and that check only works because the field is cleared right after the session is
    /// disposed.
    /// </summary>
    public void Dispose() {
      bool isDisposed = (this.session == null);
      if (!isDisposed){
        this.session.Dispose();
        this.session = null;
      }
    }

    /// <summary>
    /// Reads po() directly. As with the other plain getters, an EdiException from the session is
    /// not converted here.
    /// </summary>
    public virtual bool IsConnected() {
      bool result = this.session.po();
      return result;
    }

    /// <summary>
    /// Write-only in this class. No getter reads the value back, and the value is forwarded as
    /// given.
    /// </summary>
    public virtual void SetAgentForwarding(bool value) {
      try {
        this.session.dWd(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Each entry getter fetches dTu() anew, indexes it and casts the element to FileEntry. An
    /// element of another type throws InvalidCastException. An index is only meaningful against the
    /// list dTu() returns at that moment, because nothing is cached between calls.
    /// </summary>
    public virtual string GetEntryName(int index) {
      string result = ((FileEntry)this.session.dTu()[index]).H();
      return result;
    }

    /// <summary>
    /// Same indexing and cast as GetEntryName, reading V() from the entry.
    /// </summary>
    public virtual string GetEntryLongName(int index) {
      string result = ((FileEntry)this.session.dTu()[index]).V();
      return result;
    }

    /// <summary>
    /// The size comes from D() on the entry and is returned as a long without conversion.
    /// </summary>
    public virtual long GetEntrySize(int index) {
      long result = ((FileEntry)this.session.dTu()[index]).D();
      return result;
    }

    public virtual string GetEntryOwner(int index) {
      string result = ((FileEntry)this.session.dTu()[index]).c();
      return result;
    }

    /// <summary>
    /// The e() called here is FileEntry's member. It is unrelated to the session's e() that the
    /// key-info accessors use.
    /// </summary>
    public virtual bool IsEntryDirectory(int index) {
      bool result = ((FileEntry)this.session.dTu()[index]).e();
      return result;
    }

    /// <summary>
    /// Same lookup pattern, so reading several flags of one entry calls dTu() once per flag.
    /// </summary>
    public virtual bool IsEntryLink(int index) {
      bool result = ((FileEntry)this.session.dTu()[index]).w();
      return result;
    }

    /// <summary>
    /// True when dlz() yields null. Every handle accessor below calls a member on dlz() without a
    /// check, so callers should test this first. Otherwise a null result surfaces as
    /// NullReferenceException, which the catch blocks do not convert.
    /// </summary>
    public virtual bool IsHandleClosed() {
      try {
        return (this.session.dlz() == null);
      } catch (EdiException ex){
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Read fresh from whatever dlz() returns now. Nothing about the handle is cached in this
    /// class.
    /// </summary>
    public virtual long GetHandlePosition() {
      long result = this.session.dlz().M();
      return result;
    }

    /// <summary>
    /// Forwards value unchanged to b. No range check happens here, so negative positions reach the
    /// handle as given.
    /// </summary>
    public virtual void SetHandlePosition(long value) {
      try {
        this.session.dlz().b(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Raw integer flags. This class neither names nor validates their bits.
    /// </summary>
    public virtual int GetHandleFlags() {
      int result = this.session.dlz().D();
      return result;
    }

    public virtual void SetHandleFlags(int value) {
      try {
        this.session.dlz().M(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetHandlePath() {
      string result = this.session.dlz().V();
      return result;
    }

    /// <summary>
    /// The path is stored through L exactly as given, including null.
    /// </summary>
    public virtual void SetHandlePath(string value) {
      try {
        this.session.dlz().L(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Read-only. The handle fields are writable only where a Set... method exists, and length has
    /// none.
    /// </summary>
    public virtual long GetHandleLength() {
      long result = this.session.dlz().O();
      return result;
    }

    /// <summary>
    /// User and group ids are read-only here. Owner and group names have setters, and nothing in
    /// this class keeps an id in step with its name.
    /// </summary>
    public virtual int GetHandleUserId() {
      int result = this.session.dlz().f();
      return result;
    }

    public virtual int GetHandleGroupId() {
      int result = this.session.dlz().t();
      return result;
    }

    public virtual long GetHandleAccessTime() {
      long result = this.session.dlz().H();
      return result;
    }

    /// <summary>
    /// Times are passed as raw longs. This class applies no conversion or unit in either direction.
    /// </summary>
    public virtual void SetHandleAccessTime(long value) {
      try {
        this.session.dlz().P(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Permissions (K/O) and mode (xV) come from separate members, and only permissions has a
    /// setter here.
    /// </summary>
    public virtual int GetHandlePermissions() {
      int result = this.session.dlz().K();
      return result;
    }

    public virtual void SetHandlePermissions(int value) {
      try {
        this.session.dlz().O(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Raw code. GetFileTypeName turns it into a name.
    /// </summary>
    public virtual int GetHandleType() {
      int result = this.session.dlz().xG();
      return result;
    }

    /// <summary>
    /// Maps codes 1 to 9 to names, for example 3 gives "SYM_LINK" and 9 gives "FIFO". Any other
    /// code, including 0, throws EdiException inside the try, so the caller gets a ClientException.
    /// GetHandleType also runs inside the try, so an EdiException from it is wrapped the same way.
    /// </summary>
    public virtual string GetFileTypeName() {
      try {
        int type = GetHandleType(); switch (type) {
          case 1: return "REGULAR";
          case 2: return "DIRECTORY";
          case 3: return "SYM_LINK";
          case 4: return "SPECIAL";
          case 5: return "UNKNOWN";
          case 6: return "SOCKET";
          case 7: return "CHAR_DEVICE";
          case 8: return "BLOCK_DEVICE";
          case 9: return "FIFO";
          default : throw new EdiException("The Enum value '" + type + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Attributes (r/e) are a raw int, separate from flags and permissions.
    /// </summary>
    public virtual int GetHandleAttributes() {
      int result = this.session.dlz().r();
      return result;
    }

    public virtual void SetHandleAttributes(int value) {
      try {
        this.session.dlz().e(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetHandleOwnerName() {
      string result = this.session.dlz().xr();
      return result;
    }

    public virtual void SetHandleOwnerName(string value) {
      try {
        this.session.dlz().r(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Read-only and hidden flags have no setters in this class.
    /// </summary>
    public virtual bool IsHandleReadOnly() {
      bool result = this.session.dlz().xM();
      return result;
    }

    public virtual bool IsHandleHidden() {
      bool result = this.session.dlz().xD();
      return result;
    }

    public virtual int GetHandleMode() {
      int result = this.session.dlz().xV();
      return result;
    }

    public virtual string GetHandleGroupName() {
      string result = this.session.dlz().xf();
      return result;
    }

    public virtual void SetHandleGroupName(string value) {
      try {
        this.session.dlz().bk(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual long GetHandleModifyTime() {
      long result = this.session.dlz().xt();
      return result;
    }

    public virtual void SetHandleModifyTime(long value) {
      try {
        this.session.dlz().bY(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// AclCount and AclText have separate setters. Nothing here keeps the count consistent with the
    /// text.
    /// </summary>
    public virtual int GetHandleAclCount() {
      int result = this.session.dlz().xH();
      return result;
    }

    public virtual void SetHandleAclCount(int value) {
      try {
        this.session.dlz().bv(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetHandleAclText() {
      string result = this.session.dlz().xK();
      return result;
    }

    public virtual void SetHandleAclText(string value) {
      try {
        this.session.dlz().bW(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Checksum type is a raw int with no name mapping. SetHandleChecksum writes the checksum
    /// string independently of it.
    /// </summary>
    public virtual int GetHandleChecksumType() {
      int result = this.session.dlz().xZ();
      return result;
    }

    public virtual void SetHandleChecksumType(int value) {
      try {
        this.session.dlz().bC(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetHandleChecksum() {
      string result = this.session.dlz().Gp();
      return result;
    }

    public virtual void SetHandleChecksum(string value) {
      try {
        this.session.dlz().bF(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Creation time is read-only here, unlike access and modify time.
    /// </summary>
    public virtual long GetHandleCreateTime() {
      long result = this.session.dlz().Z();
      return result;
    }

    /// <summary>
    /// Extended count and text are read-only and separate calls, so they are not read as a
    /// consistent pair.
    /// </summary>
    public virtual int GetHandleExtendedCount() {
      int result = this.session.dlz().Gx();
      return result;
    }

    public virtual string GetHandleExtendedText() {
      string result = this.session.dlz().xO();
      return result;
    }

    /// <summary>
    /// Reads dlp() directly, without converting EdiException.
    /// </summary>
    public virtual bool IsSessionReady() {
      bool result = this.session.dlp();
      return result;
    }

    /// <summary>
    /// Passes a newly created ResetRequest on every call. No request object is kept or reused.
    /// </summary>
    public virtual void ResetSession() {
      try {
        this.session.wR(new ResetRequest());
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Same guard pattern as IsHandleClosed, but for Uy(). The subsystem and proxy accessors below
    /// all dereference Uy() without a check.
    /// </summary>
    public virtual bool IsSubsystemClosed() {
      try {
        return (this.session.Uy() == null);
      } catch (EdiException ex){
        throw new ClientException(ex);
      }
    }

    public virtual bool IsSubsystemEnabled() {
      bool result = this.session.Uy().M();
      return result;
    }

    public virtual void SetSubsystemEnabled(bool value) {
      try {
        this.session.Uy().D(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Raw proxy code. GetProxyTypeName maps it to a name, and SetProxyType(string) maps names
    /// back.
    /// </summary>
    public virtual int GetProxyType() {
      int result = this.session.Uy().K();
      return result;
    }

    /// <summary>
    /// Codes 0 to 3 and 10 have names, for example 10 gives "SOCKS4A". The codes 4 to 9, and any
    /// other value, throw and reach the caller as ClientException.
    /// </summary>
    public virtual string GetProxyTypeName() {
      try {
        int type = GetProxyType(); switch (type) {
          case 0: return "NONE";
          case 1: return "TUNNEL";
          case 2: return "SOCKS4";
          case 3: return "SOCKS5";
          case 10: return "SOCKS4A";
          default : throw new EdiException("The Enum value '" + type + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Any int passes through unchecked. Storing 5, for example, succeeds here but makes
    /// GetProxyTypeName throw later.
    /// </summary>
    public virtual void SetProxyType(int value) {
      try {
        this.session.Uy().K(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Case-insensitive through ToUpper: "socks4a" becomes "SOCKS4A" and calls SetProxyType(10).
    /// Null and unknown strings raise EdiException, which the catch below converts.
    /// </summary>
    public virtual void SetProxyType(string value) {
      try {
        // Checked first because calling ToUpper on null would throw NullReferenceException, which
        // the catch would not convert.
        bool isNull = (value == null);
        if (isNull){
          throw new EdiException("The Enum string value can't be null.");
        }
        switch (value.ToUpper()) {
          case "NONE": this.SetProxyType(0); break;
          case "TUNNEL": this.SetProxyType(1); break;
          case "SOCKS4": this.SetProxyType(2); break;
          case "SOCKS5": this.SetProxyType(3); break;
          case "SOCKS4A": this.SetProxyType(10); break;
          default : throw new EdiException("The Enum string value '" + value + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetProxyHost() {
      string result = this.session.Uy().f();
      return result;
    }

    /// <summary>
    /// Host, user, port and password are each forwarded unchecked. None of them is validated
    /// against the others or against the proxy type.
    /// </summary>
    public virtual void SetProxyHost(string value) {
      try {
        this.session.Uy().n(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetProxyUser() {
      string result = this.session.Uy().L();
      return result;
    }

    public virtual void SetProxyUser(string value) {
      try {
        this.session.Uy().G(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetProxyPort() {
      int result = this.session.Uy().t();
      return result;
    }

    public virtual void SetProxyPort(int value) {
      try {
        this.session.Uy().c(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetProxyPassword() {
      string result = this.session.Uy().b();
      return result;
    }

    public virtual void SetProxyPassword(string value) {
      try {
        this.session.Uy().I(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// No setter pairs with this flag. SetCompressionAlgorithm and SetCompressionList write q and
    /// the string w, respectively.
    /// </summary>
    public virtual bool IsCompressionEnabled() {
      bool result = this.session.dTC();
      return result;
    }

    public virtual string GetCompressionAlgorithm() {
      string result = this.session.dTp();
      return result;
    }

    /// <summary>
    /// Same q call the constructor made with its starting value.
    /// </summary>
    public virtual void SetCompressionAlgorithm(string value) {
      try {
        this.session.q(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Key exchange is read through pY() and written through ddv. No default is set in the
    /// constructor.
    /// </summary>
    public virtual string GetKeyExchange() {
      string result = this.session.pY();
      return result;
    }

    public virtual void SetKeyExchange(string value) {
      try {
        this.session.ddv(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetKeepAliveInterval() {
      int result = this.session.pa();
      return result;
    }

    public virtual void SetKeepAliveInterval(int value) {
      try {
        this.session.ddz(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Reads dTo(), while the setter goes through the bool overload of w that the constructor
    /// called with false.
    /// </summary>
    public virtual bool IsStrictHostKeyCheck() {
      bool result = this.session.dTo();
      return result;
    }

    public virtual void SetStrictHostKeyCheck(bool value) {
      try {
        this.session.w(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Read through dTv() and written through the one-string f, the same call the constructor made.
    /// </summary>
    public virtual string GetHostKeyFile() {
      string result = this.session.dTv();
      return result;
    }

    public virtual void SetHostKeyFile(string value) {
      try {
        this.session.f(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Reads dld(), while SetCipherList writes through s. GetCiphers and SetCiphers form a separate
    /// pair through ClientContext's M.
    /// </summary>
    public virtual string GetCipherList() {
      string result = this.session.dld();
      return result;
    }

    public virtual void SetCipherList(string value) {
      try {
        this.session.s(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Installs a KeyMaterial built with no arguments through the KeyMaterial overload of w. Every
    /// SetKey... overload below replaces the key the same way, so the last call wins.
    /// </summary>
    public virtual void ClearKey() {
      try {
        this.session.w(new KeyMaterial());
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// The string is passed as given to the single-string KeyMaterial constructor. Only byte arrays
    /// are copied in this group.
    /// </summary>
    public virtual void SetKeyText(string value) {
      try {
        this.session.w(new KeyMaterial(value));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Clones value before building the KeyMaterial, so later changes to the caller's array do not
    /// reach the session. Null stays null.
    /// </summary>
    public virtual void SetKeyBlob(byte[] value) {
      try {
        this.session.w(new KeyMaterial((byte[]) (value == null ? null : value.Clone())));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// The SetKeyDetails and SetKeyFull overloads differ in whether store and the last argument are
    /// strings or byte arrays, and SetKeyFull adds option. Byte arrays are cloned and strings are
    /// passed as they are.
    /// </summary>
    public virtual void SetKeyDetails(int storeType, string store, string password, string subject) {
      try {
        this.session.w(new KeyMaterial(storeType, store, password, subject));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetKeyFull(int storeType, string store, string password, string subject, string option) {
      try {
        this.session.w(new KeyMaterial(storeType, store, password, subject, option));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Only data is cloned here, because store is a string.
    /// </summary>
    public virtual void SetKeyDetails(int storeType, string store, string password, byte[] data) {
      try {
        this.session.w(new KeyMaterial(storeType, store, password, (byte[]) (data == null ? null : data.Clone())));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetKeyDetails(int storeType, byte[] store, string password, string subject) {
      try {
        this.session.w(new KeyMaterial(storeType, (byte[]) (store == null ? null : store.Clone()), password, subject));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetKeyFull(int storeType, byte[] store, string password, string subject, string option) {
      try {
        this.session.w(new KeyMaterial(storeType, (byte[]) (store == null ? null : store.Clone()), password, subject, option));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Both arrays are cloned independently, and either may be null without affecting the other.
    /// </summary>
    public virtual void SetKeyDetails(int storeType, byte[] store, string password, byte[] data) {
      try {
        this.session.w(new KeyMaterial(storeType, (byte[]) (store == null ? null : store.Clone()), password, (byte[]) (data == null ? null : data.Clone())));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// True when e() yields null. All key-info accessors below call members on e() without a check.
    /// </summary>
    public virtual bool IsKeyInfoMissing() {
      try {
        return (this.session.e() == null);
      } catch (EdiException ex){
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeyInfoText() {
      string result = this.session.e().dWW();
      return result;
    }

    public virtual byte[] GetKeyInfoBytes() {
      byte[] result = this.session.e().ddu();
      return result;
    }

    /// <summary>
    /// Clones before K, so the stored bytes are detached from the caller's array.
    /// </summary>
    public virtual void SetKeyInfoBytes(byte[] value) {
      try {
        this.session.e().K((byte[]) (value == null ? null : value.Clone()));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Builds the bytes with ByteConverter.BQ from the given range and passes them to the same K
    /// call as SetKeyInfoBytes. offset and count go to BQ without a check here.
    /// </summary>
    public virtual void SetKeyInfoSegment(byte[] buffer, int offset, int count) {
      try {
        this.session.e().K(ByteConverter.BQ(buffer, offset, count));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Converts through ByteConverter.sQ, then calls K. The bytes, segment and text setters
    /// therefore all overwrite the same value.
    /// </summary>
    public virtual void SetKeyInfoText(string value) {
      try {
        this.session.e().K(ByteConverter.sQ(value));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetKeyInfoFingerprint() {
      string result = this.session.e().dWi();
      return result;
    }

    public virtual string GetKeyInfoComment() {
      string result = this.session.e().dWm();
      return result;
    }

    public virtual void SetKeyInfoComment(string value) {
      try {
        this.session.e().y(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetKeyInfoAlgorithm() {
      string result = this.session.e().dih();
      return result;
    }

    public virtual string GetKeyInfoCurve() {
      string result = this.session.e().dik();
      return result;
    }

    public virtual string GetKeyInfoPublicName() {
      string result = this.session.e().diR();
      return result;
    }

    public virtual string GetKeyInfoPrivateName() {
      string result = this.session.e().dWR();
      return result;
    }

    public virtual string GetKeyInfoSignature() {
      string result = this.session.e().dWB();
      return result;
    }

    public virtual bool IsKeyInfoEncrypted() {
      bool result = this.session.e().dWS();
      return result;
    }

    public virtual string GetKeyInfoPassphrase() {
      string result = this.session.e().dWl();
      return result;
    }

    public virtual string GetKeyInfoSubject() {
      string result = this.session.e().dWN();
      return result;
    }

    public virtual string GetKeyInfoIssuer() {
      string result = this.session.e().dWx();
      return result;
    }

    /// <summary>
    /// The path is forwarded through j as given. Nothing in this class checks that it exists.
    /// </summary>
    public virtual void SetKeyInfoPath(string value) {
      try {
        this.session.e().j(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetKeyInfoBits() {
      int result = this.session.e().dWY();
      return result;
    }

    public virtual string GetKeyInfoSerial() {
      string result = this.session.e().dWa();
      return result;
    }

    public virtual string GetKeyInfoHash() {
      string result = this.session.e().dWF();
      return result;
    }

    public virtual byte[] GetKeyInfoPayload() {
      byte[] result = this.session.e().ddS();
      return result;
    }

    /// <summary>
    /// Same trio as the K setters, but targeting H: raw bytes cloned, a segment through BQ, or text
    /// through sQ.
    /// </summary>
    public virtual void SetKeyInfoPayload(byte[] value) {
      try {
        this.session.e().H((byte[]) (value == null ? null : value.Clone()));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetKeyInfoPayloadSegment(byte[] buffer, int offset, int count) {
      try {
        this.session.e().H(ByteConverter.BQ(buffer, offset, count));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetKeyInfoPayloadText(string value) {
      try {
        this.session.e().H(ByteConverter.sQ(value));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetKeyInfoLabel() {
      string result = this.session.e().ddB();
      return result;
    }

    public virtual void SetKeyInfoLabel(string value) {
      try {
        this.session.e().X(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Raw code. GetKeyInfoTypeName and SetKeyInfoType(string) translate it in each direction.
    /// </summary>
    public virtual int GetKeyInfoType() {
      int result = this.session.e().ddN();
      return result;
    }

    /// <summary>
    /// Codes 0 to 23 and 99 have names, for example 6 gives "PEMKEY_FILE" and 99 gives "AUTO". The
    /// codes 24 to 98, and any other value, throw and reach the caller as ClientException.
    /// </summary>
    public virtual string GetKeyInfoTypeName() {
      try {
        int type = GetKeyInfoType(); switch (type) {
          case 0: return "USER";
          case 1: return "MACHINE";
          case 2: return "PFXFILE";
          case 3: return "PFXBLOB";
          case 4: return "JKSFILE";
          case 5: return "JKSBLOB";
          case 6: return "PEMKEY_FILE";
          case 7: return "PEMKEY_BLOB";
          case 8: return "PUBLIC_KEY_FILE";
          case 9: return "PUBLIC_KEY_BLOB";
          case 10: return "SSHPUBLIC_KEY_BLOB";
          case 11: return "P7BFILE";
          case 12: return "P7BBLOB";
          case 13: return "SSHPUBLIC_KEY_FILE";
          case 14: return "PPKFILE";
          case 15: return "PPKBLOB";
          case 16: return "XMLFILE";
          case 17: return "XMLBLOB";
          case 18: return "JWKFILE";
          case 19: return "JWKBLOB";
          case 20: return "SECURITY_KEY";
          case 21: return "BCFKSFILE";
          case 22: return "BCFKSBLOB";
          case 23: return "PKCS11";
          case 99: return "AUTO";
          default : throw new EdiException("The Enum value '" + type + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Accepts any int without checking it against the named codes.
    /// </summary>
    public virtual void SetKeyInfoType(int value) {
      try {
        this.session.e().n(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Inverse of GetKeyInfoTypeName: "pemkey_file" upper-cases to "PEMKEY_FILE" and stores 6. Null
    /// and unlisted strings throw EdiException, which is converted below.
    /// </summary>
    public virtual void SetKeyInfoType(string value) {
      try {
        bool isNull = (value == null);
        if (isNull){
          throw new EdiException("The Enum string value can't be null.");
        }
        switch (value.ToUpper()) {
          case "USER": this.SetKeyInfoType(0); break;
          case "MACHINE": this.SetKeyInfoType(1); break;
          case "PFXFILE": this.SetKeyInfoType(2); break;
          case "PFXBLOB": this.SetKeyInfoType(3); break;
          case "JKSFILE": this.SetKeyInfoType(4); break;
          case "JKSBLOB": this.SetKeyInfoType(5); break;
          case "PEMKEY_FILE": this.SetKeyInfoType(6); break;
          case "PEMKEY_BLOB": this.SetKeyInfoType(7); break;
          case "PUBLIC_KEY_FILE": this.SetKeyInfoType(8); break;
          case "PUBLIC_KEY_BLOB": this.SetKeyInfoType(9); break;
          case "SSHPUBLIC_KEY_BLOB": this.SetKeyInfoType(10); break;
          case "P7BFILE": this.SetKeyInfoType(11); break;
          case "P7BBLOB": this.SetKeyInfoType(12); break;
          case "SSHPUBLIC_KEY_FILE": this.SetKeyInfoType(13); break;
          case "PPKFILE": this.SetKeyInfoType(14); break;
          case "PPKBLOB": this.SetKeyInfoType(15); break;
          case "XMLFILE": this.SetKeyInfoType(16); break;
          case "XMLBLOB": this.SetKeyInfoType(17); break;
          case "JWKFILE": this.SetKeyInfoType(18); break;
          case "JWKBLOB": this.SetKeyInfoType(19); break;
          case "SECURITY_KEY": this.SetKeyInfoType(20); break;
          case "BCFKSFILE": this.SetKeyInfoType(21); break;
          case "BCFKSBLOB": this.SetKeyInfoType(22); break;
          case "PKCS11": this.SetKeyInfoType(23); break;
          case "AUTO": this.SetKeyInfoType(99); break;
          default : throw new EdiException("The Enum string value '" + value + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetKeyInfoFormat() {
      string result = this.session.e().dWh();
      return result;
    }

    public virtual void SetKeyInfoFormat(string value) {
      try {
        this.session.e().U(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetKeyInfoDescription() {
      string result = this.session.e().dda();
      return result;
    }

    public virtual string GetKeyInfoNote() {
      string result = this.session.e().dWo();
      return result;
    }

    public virtual string GetKeyInfoSecret() {
      string result = this.session.e().dWp();
      return result;
    }

    public virtual string GetKeyInfoUser() {
      string result = this.session.e().dWv();
      return result;
    }

    public virtual string GetKeyInfoHost() {
      string result = this.session.e().dWz();
      return result;
    }

    public virtual void SetKeyInfoHost(string value) {
      try {
        this.session.e().b(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetKeyInfoVersion() {
      int result = this.session.e().dim();
      return result;
    }

    /// <summary>
    /// Version is written through nV and read through dim(). No range is enforced here.
    /// </summary>
    public virtual void SetKeyInfoVersion(int value) {
      try {
        this.session.e().nV(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetKeyInfoRevision() {
      string result = this.session.e().did();
      return result;
    }

    /// <summary>
    /// Reads Nf(), not the X member that SetAuthMethod and the constructor write.
    /// </summary>
    public virtual int GetAuthMethod() {
      int result = this.session.Nf();
      return result;
    }

    /// <summary>
    /// Codes 0 to 7 have names, for example 4 gives "KEYBOARD_INTERACTIVE". Any other value throws
    /// and arrives as ClientException.
    /// </summary>
    public virtual string GetAuthMethodName() {
      try {
        int method = GetAuthMethod(); switch (method) {
          case 0: return "NONE";
          case 1: return "MULTI_FACTOR";
          case 2: return "PASSWORD";
          case 3: return "PUBLIC_KEY";
          case 4: return "KEYBOARD_INTERACTIVE";
          case 5: return "GSSAPIWITH_MIC";
          case 6: return "CUSTOM";
          case 7: return "GSSAPIKEYEX";
          default: throw new EdiException("The Enum value '" + method + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetAuthMethod(int value) {
      try {
        this.session.X(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// "Public_Key" upper-cases to "PUBLIC_KEY" and stores 3 through X. Null and unknown strings
    /// throw and are converted.
    /// </summary>
    public virtual void SetAuthMethod(string value) {
      try {
        bool isNull = (value == null);
        if (isNull){
          throw new EdiException("The Enum string value can't be null.");
        }
        switch (value.ToUpper()) {
          case "NONE": SetAuthMethod(0); break;
          case "MULTI_FACTOR": SetAuthMethod(1); break;
          case "PASSWORD": SetAuthMethod(2); break;
          case "PUBLIC_KEY": SetAuthMethod(3); break;
          case "KEYBOARD_INTERACTIVE": SetAuthMethod(4); break;
          case "GSSAPIWITH_MIC": SetAuthMethod(5); break;
          case "CUSTOM": SetAuthMethod(6); break;
          case "GSSAPIKEYEX": SetAuthMethod(7); break;
          default: throw new EdiException("The Enum string value '" + value + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Mirrors ClearKey, but through Iy, and the secondary key-info accessors read TU() rather than
    /// e(). The two families must be kept apart when editing.
    /// </summary>
    public virtual void ClearSecondaryKey() {
      try {
        this.session.Iy(new KeyMaterial());
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyText(string value) {
      try {
        this.session.Iy(new KeyMaterial(value));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Cloned for the same reason as SetKeyBlob, so the secondary key does not share the caller's
    /// array.
    /// </summary>
    public virtual void SetSecondaryKeyBlob(byte[] value) {
      try {
        this.session.Iy(new KeyMaterial((byte[]) (value == null ? null : value.Clone())));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyDetails(int storeType, string store, string password, string subject) {
      try {
        this.session.Iy(new KeyMaterial(storeType, store, password, subject));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyFull(int storeType, string store, string password, string subject, string option) {
      try {
        this.session.Iy(new KeyMaterial(storeType, store, password, subject, option));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyDetails(int storeType, string store, string password, byte[] data) {
      try {
        this.session.Iy(new KeyMaterial(storeType, store, password, (byte[]) (data == null ? null : data.Clone())));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyDetails(int storeType, byte[] store, string password, string subject) {
      try {
        this.session.Iy(new KeyMaterial(storeType, (byte[]) (store == null ? null : store.Clone()), password, subject));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyFull(int storeType, byte[] store, string password, string subject, string option) {
      try {
        this.session.Iy(new KeyMaterial(storeType, (byte[]) (store == null ? null : store.Clone()), password, subject, option));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyDetails(int storeType, byte[] store, string password, byte[] data) {
      try {
        this.session.Iy(new KeyMaterial(storeType, (byte[]) (store == null ? null : store.Clone()), password, (byte[]) (data == null ? null : data.Clone())));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Guard for TU(), in the same pattern as IsKeyInfoMissing. Every secondary key-info accessor
    /// dereferences TU() without a check.
    /// </summary>
    public virtual bool IsSecondaryKeyInfoMissing() {
      try {
        return (this.session.TU() == null);
      } catch (EdiException ex){
        throw new ClientException(ex);
      }
    }

    public virtual string GetSecondaryKeyInfoText() {
      string result = this.session.TU().dWW();
      return result;
    }

    public virtual byte[] GetSecondaryKeyInfoBytes() {
      byte[] result = this.session.TU().ddu();
      return result;
    }

    public virtual void SetSecondaryKeyInfoBytes(byte[] value) {
      try {
        this.session.TU().K((byte[]) (value == null ? null : value.Clone()));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Same BQ conversion as SetKeyInfoSegment, but stored through TU().K.
    /// </summary>
    public virtual void SetSecondaryKeyInfoSegment(byte[] buffer, int offset, int count) {
      try {
        this.session.TU().K(ByteConverter.BQ(buffer, offset, count));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyInfoText(string value) {
      try {
        this.session.TU().K(ByteConverter.sQ(value));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetSecondaryKeyInfoFingerprint() {
      string result = this.session.TU().dWi();
      return result;
    }

    public virtual string GetSecondaryKeyInfoComment() {
      string result = this.session.TU().dWm();
      return result;
    }

    public virtual void SetSecondaryKeyInfoComment(string value) {
      try {
        this.session.TU().y(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetSecondaryKeyInfoAlgorithm() {
      string result = this.session.TU().dih();
      return result;
    }

    public virtual string GetSecondaryKeyInfoCurve() {
      string result = this.session.TU().dik();
      return result;
    }

    public virtual string GetSecondaryKeyInfoPublicName() {
      string result = this.session.TU().diR();
      return result;
    }

    public virtual string GetSecondaryKeyInfoPrivateName() {
      string result = this.session.TU().dWR();
      return result;
    }

    public virtual string GetSecondaryKeyInfoSignature() {
      string result = this.session.TU().dWB();
      return result;
    }

    public virtual bool IsSecondaryKeyInfoEncrypted() {
      bool result = this.session.TU().dWS();
      return result;
    }

    public virtual string GetSecondaryKeyInfoPassphrase() {
      string result = this.session.TU().dWl();
      return result;
    }

    public virtual string GetSecondaryKeyInfoSubject() {
      string result = this.session.TU().dWN();
      return result;
    }

    public virtual string GetSecondaryKeyInfoIssuer() {
      string result = this.session.TU().dWx();
      return result;
    }

    public virtual void SetSecondaryKeyInfoPath(string value) {
      try {
        this.session.TU().j(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetSecondaryKeyInfoBits() {
      int result = this.session.TU().dWY();
      return result;
    }

    public virtual string GetSecondaryKeyInfoSerial() {
      string result = this.session.TU().dWa();
      return result;
    }

    public virtual string GetSecondaryKeyInfoHash() {
      string result = this.session.TU().dWF();
      return result;
    }

    public virtual byte[] GetSecondaryKeyInfoPayload() {
      byte[] result = this.session.TU().ddS();
      return result;
    }

    public virtual void SetSecondaryKeyInfoPayload(byte[] value) {
      try {
        this.session.TU().H((byte[]) (value == null ? null : value.Clone()));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyInfoPayloadSegment(byte[] buffer, int offset, int count) {
      try {
        this.session.TU().H(ByteConverter.BQ(buffer, offset, count));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyInfoPayloadText(string value) {
      try {
        this.session.TU().H(ByteConverter.sQ(value));
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetSecondaryKeyInfoLabel() {
      string result = this.session.TU().ddB();
      return result;
    }

    public virtual void SetSecondaryKeyInfoLabel(string value) {
      try {
        this.session.TU().X(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetSecondaryKeyInfoType() {
      int result = this.session.TU().ddN();
      return result;
    }

    /// <summary>
    /// Duplicates the primary key-type table. Any change to one table must be repeated in the other
    /// and in both string setters.
    /// </summary>
    public virtual string GetSecondaryKeyInfoTypeName() {
      try {
        int type = GetSecondaryKeyInfoType(); switch (type) {
          case 0: return "USER";
          case 1: return "MACHINE";
          case 2: return "PFXFILE";
          case 3: return "PFXBLOB";
          case 4: return "JKSFILE";
          case 5: return "JKSBLOB";
          case 6: return "PEMKEY_FILE";
          case 7: return "PEMKEY_BLOB";
          case 8: return "PUBLIC_KEY_FILE";
          case 9: return "PUBLIC_KEY_BLOB";
          case 10: return "SSHPUBLIC_KEY_BLOB";
          case 11: return "P7BFILE";
          case 12: return "P7BBLOB";
          case 13: return "SSHPUBLIC_KEY_FILE";
          case 14: return "PPKFILE";
          case 15: return "PPKBLOB";
          case 16: return "XMLFILE";
          case 17: return "XMLBLOB";
          case 18: return "JWKFILE";
          case 19: return "JWKBLOB";
          case 20: return "SECURITY_KEY";
          case 21: return "BCFKSFILE";
          case 22: return "BCFKSBLOB";
          case 23: return "PKCS11";
          case 99: return "AUTO";
          default : throw new EdiException("The Enum value '" + type + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void SetSecondaryKeyInfoType(int value) {
      try {
        this.session.TU().n(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Same name-to-code table as SetKeyInfoType(string), storing through TU().n.
    /// </summary>
    public virtual void SetSecondaryKeyInfoType(string value) {
      try {
        bool isNull = (value == null);
        if (isNull){
          throw new EdiException("The Enum string value can't be null.");
        }
        switch (value.ToUpper()) {
          case "USER": this.SetSecondaryKeyInfoType(0); break;
          case "MACHINE": this.SetSecondaryKeyInfoType(1); break;
          case "PFXFILE": this.SetSecondaryKeyInfoType(2); break;
          case "PFXBLOB": this.SetSecondaryKeyInfoType(3); break;
          case "JKSFILE": this.SetSecondaryKeyInfoType(4); break;
          case "JKSBLOB": this.SetSecondaryKeyInfoType(5); break;
          case "PEMKEY_FILE": this.SetSecondaryKeyInfoType(6); break;
          case "PEMKEY_BLOB": this.SetSecondaryKeyInfoType(7); break;
          case "PUBLIC_KEY_FILE": this.SetSecondaryKeyInfoType(8); break;
          case "PUBLIC_KEY_BLOB": this.SetSecondaryKeyInfoType(9); break;
          case "SSHPUBLIC_KEY_BLOB": this.SetSecondaryKeyInfoType(10); break;
          case "P7BFILE": this.SetSecondaryKeyInfoType(11); break;
          case "P7BBLOB": this.SetSecondaryKeyInfoType(12); break;
          case "SSHPUBLIC_KEY_FILE": this.SetSecondaryKeyInfoType(13); break;
          case "PPKFILE": this.SetSecondaryKeyInfoType(14); break;
          case "PPKBLOB": this.SetSecondaryKeyInfoType(15); break;
          case "XMLFILE": this.SetSecondaryKeyInfoType(16); break;
          case "XMLBLOB": this.SetSecondaryKeyInfoType(17); break;
          case "JWKFILE": this.SetSecondaryKeyInfoType(18); break;
          case "JWKBLOB": this.SetSecondaryKeyInfoType(19); break;
          case "SECURITY_KEY": this.SetSecondaryKeyInfoType(20); break;
          case "BCFKSFILE": this.SetSecondaryKeyInfoType(21); break;
          case "BCFKSBLOB": this.SetSecondaryKeyInfoType(22); break;
          case "PKCS11": this.SetSecondaryKeyInfoType(23); break;
          case "AUTO": this.SetSecondaryKeyInfoType(99); break;
          default: throw new EdiException("The Enum string value '" + value + "' is invalid."); }
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetSecondaryKeyInfoFormat() {
      string result = this.session.TU().dWh();
      return result;
    }

    public virtual void SetSecondaryKeyInfoFormat(string value) {
      try {
        this.session.TU().U(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetSecondaryKeyInfoDescription() {
      string result = this.session.TU().dda();
      return result;
    }

    public virtual string GetSecondaryKeyInfoNote() {
      string result = this.session.TU().dWo();
      return result;
    }

    public virtual string GetSecondaryKeyInfoSecret() {
      string result = this.session.TU().dWp();
      return result;
    }

    public virtual string GetSecondaryKeyInfoUser() {
      string result = this.session.TU().dWv();
      return result;
    }

    public virtual string GetSecondaryKeyInfoHost() {
      string result = this.session.TU().dWz();
      return result;
    }

    public virtual void SetSecondaryKeyInfoHost(string value) {
      try {
        this.session.TU().b(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual int GetSecondaryKeyInfoVersion() {
      int result = this.session.TU().dim();
      return result;
    }

    public virtual void SetSecondaryKeyInfoVersion(int value) {
      try {
        this.session.TU().nV(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetSecondaryKeyInfoRevision() {
      string result = this.session.TU().did();
      return result;
    }

    /// <summary>
    /// Reads n() on the uncast session. No setter exists in this class.
    /// </summary>
    public virtual string GetSessionIdentifier() {
      string result = this.session.n();
      return result;
    }

    /// <summary>
    /// String overload of w, the one the constructor used for its starting list. It is separate
    /// from SetCompressionAlgorithm, which writes q.
    /// </summary>
    public virtual void SetCompressionList(string value) {
      try {
        this.session.w(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Goes through the ClientContext cast, like ciphers, MACs and port. This c() belongs to
    /// ClientContext, not to FileEntry or a proxy object.
    /// </summary>
    public virtual string GetServerBanner() {
      string result = ((ClientContext)this.session).c();
      return result;
    }

    /// <summary>
    /// Replaces the list the constructor installed through ClientContext's M, and GetCiphers reads
    /// it back through M with no arguments. SetTargetHost calls M with a string on the uncast
    /// session, so the cast must stay here.
    /// </summary>
    public virtual void SetCiphers(string value) {
      try {
        ((ClientContext)this.session).M(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string GetCiphers() {
      string result = ((ClientContext)this.session).M();
      return result;
    }

    /// <summary>
    /// Write-only here: there is no getter, and the constructor's starting value goes through this
    /// same ClientContext A call.
    /// </summary>
    public virtual void SetMacs(string value) {
      try {
        ((ClientContext)this.session).A(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Reads P(), while SetHostName writes through H. ClientContext's H with no arguments is what
    /// GetPort reads.
    /// </summary>
    public virtual string GetHostName() {
      string result = this.session.P();
      return result;
    }

    public virtual void SetHostName(string value) {
      try {
        this.session.H(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Reads ClientContext's H(). SetPort writes through ClientContext's e, which the constructor
    /// called with 22.
    /// </summary>
    public virtual int GetPort() {
      int result = ((ClientContext)this.session).H();
      return result;
    }

    /// <summary>
    /// Not to be confused with the session's e() that the key-info accessors call without the cast.
    /// No range check is made on value.
    /// </summary>
    public virtual void SetPort(int value) {
      try {
        ((ClientContext)this.session).e(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// M() with no arguments on the uncast session. This differs from ClientContext's M() read by
    /// GetCiphers.
    /// </summary>
    public virtual string GetUserName() {
      string result = this.session.M();
      return result;
    }

    /// <summary>
    /// Written through I, the same call the constructor made, and read back through M().
    /// </summary>
    public virtual void SetUserName(string value) {
      try {
        this.session.I(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual long GetWindowSize() {
      long result = this.session.dTz();
      return result;
    }

    /// <summary>
    /// Forwarded to O, matching the constructor's starting value.
    /// </summary>
    public virtual void SetWindowSize(long value) {
      try {
        this.session.O(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Read-only in this class; no member sets the buffer size.
    /// </summary>
    public virtual int GetBufferSize() {
      int result = this.session.pd();
      return result;
    }

    /// <summary>
    /// Write-only here, with no matching getter. The constructor set its starting value through the
    /// same ddE.
    /// </summary>
    public virtual void SetTimeout(int value) {
      try {
        this.session.ddE(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Like all the action methods below, this forwards once and converts EdiException. This class
    /// itself enforces no order among ConnectSession, OpenSession, OpenChannel and the file
    /// operations.
    /// </summary>
    public virtual void ConnectSession() {
      try {
        this.session.dli();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Uncast M(string). This is not the ClientContext M that SetCiphers calls.
    /// </summary>
    public virtual void SetTargetHost(string value) {
      try {
        this.session.M(value);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Unlike most getters, this one converts EdiException into ClientException.
    /// </summary>
    public virtual bool IsAuthenticated() {
      try {
        return this.session.dll();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// The session's ddB takes a path here. GetKeyInfoLabel calls a ddB on e(), which is a
    /// different object.
    /// </summary>
    public virtual string ReadRemoteText(string path) {
      try {
        return this.session.ddB(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Does not clear session, so the instance accepts further calls. Only Dispose releases the
    /// session and sets the field to null.
    /// </summary>
    public virtual void Disconnect() {
      try {
        this.session.pJ();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void CreateRemoteDirectory(string path) {
      try {
        this.session.yA(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Returns the session's array as it is. No clone is made on the way out.
    /// </summary>
    public virtual byte[] ReadRemoteBytes(string path) {
      try {
        return this.session.IM(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// DeleteRemoteFile (yy) and RemoveRemoteFile (yD) call different members. They are not aliases
    /// of each other in this class.
    /// </summary>
    public virtual void DeleteRemoteFile(string path) {
      try {
        this.session.yy(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// FlushBuffers (px), Flush (pR) and ResetBuffers (pi) are three distinct calls with no shared
    /// logic here.
    /// </summary>
    public virtual void FlushBuffers() {
      try {
        this.session.px();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Calls ph() but keeps the field set, in the same way as Disconnect.
    /// </summary>
    public virtual void CloseSession() {
      try {
        this.session.ph();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void OpenChannel() {
      try {
        this.session.dlg();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual string EncodeBytes(byte[] data) {
      try {
        return this.session.Ip(data);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Two-argument w overload (byte array and string), chosen by argument types among the several
    /// w overloads.
    /// </summary>
    public virtual string EncodeBytesWith(byte[] data, string encoding) {
      try {
        return this.session.w(data, encoding);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// j with two arguments on the session, which is separate from the e().j used by
    /// SetKeyInfoPath.
    /// </summary>
    public virtual byte[] DecodeBytesWith(byte[] data, string encoding) {
      try {
        return this.session.j(data, encoding);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void ResetBuffers() {
      try {
        this.session.pi();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void OpenSession() {
      try {
        this.session.dlh();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Takes a single path and forwards it to yg unchanged.
    /// </summary>
    public virtual void RenameRemoteFile(string path) {
      try {
        this.session.yg(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void StartReader() {
      try {
        this.session.dlv();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// The two-string f overload, which is distinct from the one-string f that SetHostKeyFile and
    /// the constructor use.
    /// </summary>
    public virtual void CopyRemoteFile(string source, string target) {
      try {
        this.session.f(source, target);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Forwards the path to yP unchanged. This class does not check whether the directory is empty
    /// or exists.
    /// </summary>
    public virtual void RemoveRemoteDirectory(string path) {
      try {
        this.session.yP(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void RemoveRemoteFile(string path) {
      try {
        this.session.yD(path);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void Flush() {
      try {
        this.session.pR();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void CancelPending() {
      try {
        this.session.dlT();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// The stream is cast to NativeStream. Any other Stream type throws InvalidCastException, which
    /// is not an EdiException and passes through unconverted.
    /// </summary>
    public virtual void UploadStream(System.IO.Stream stream) {
      try {
        this.session.yj((NativeStream) stream);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// G receives data, first and second unchanged. The result array is returned directly.
    /// </summary>
    public virtual byte[] ProcessBytes(byte[] data, string first, string second) {
      try {
        return this.session.G(data, first, second);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Same NativeStream cast and failure mode as UploadStream.
    /// </summary>
    public virtual void DownloadStream(System.IO.Stream stream) {
      try {
        this.session.yx((NativeStream) stream);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void Reconnect() {
      try {
        this.session.dTN();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// mode reaches r as the int given, with no conversion in this class.
    /// </summary>
    public virtual void ChangeRemoteMode(string path, int mode) {
      try {
        this.session.r(path, mode);
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    /// <summary>
    /// Resume (dlR) and Suspend (dlk) are plain forwards. This class keeps no flag recording which
    /// was called last.
    /// </summary>
    public virtual void Resume() {
      try {
        this.session.dlR();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    public virtual void Suspend() {
      try {
        this.session.dlk();
      } catch (EdiException Dime) {
        throw new ClientException(Dime);
      }
    }

    #region ISessionOptions Members

    /// <summary>
    /// Each forwarder in this region checks listener for null and otherwise passes every argument
    /// through unchanged. Exceptions thrown by the listener propagate to whoever raised the event.
    /// </summary>
    public virtual void OnStatusMessage(int code, string message) {
      if (this.listener != null){
        this.listener.R(code, message);
      }
    }

    public virtual void OnDebugMessage(string message, int level, string source) {
      if (this.listener != null){
        this.listener.P(message, level, source);
      }
    }

    public virtual void OnFileTransferProgress(string source, string target, bool upload, long bytes, string message, bool done) {
      if (this.listener != null){
        // Six-argument u. OnKeyboardPrompt and OnRequestResponse call other u overloads, with four
        // and three arguments, chosen by argument types.
        this.listener.u(source, target, upload, bytes, message, done);
      }
    }

    public virtual void OnServerPrompt(int code, string prompt) {
      if (this.listener != null){
        // Two-argument d. OnFileDataEvent uses a seven-argument d overload.
        this.listener.d(code, prompt);
      }
    }

    public virtual void OnHostKeyVerify(int code, string hostKey, string fingerprint) {
      if (this.listener != null){
        // Three-argument q. OnNameList calls the q overload that takes a string array.
        this.listener.q(code, hostKey, fingerprint);
      }
    }

    public virtual void OnKeyboardPrompt(int code, string name, string instruction, string prompt) {
      if (this.listener != null){
        this.listener.u(code, name, instruction, prompt);
      }
    }

    public virtual void OnErrorMessage(int code, string message, string detail) {
      if (this.listener != null){
        this.listener.C(code, message, detail);
      }
    }

    public virtual void OnNameList(string[] names) {
      if (this.listener != null){
        // The array is passed by reference, so changes the listener makes to it are visible to the
        // caller that raised the event.
        this.listener.q(names);
      }
    }

    public virtual void OnInteractiveRequest(string name, string instruction, string language, string[] prompts, bool echo) {
      if (this.listener != null){
        this.listener.Y(name, instruction, language, prompts, echo);
      }
    }

    public virtual void OnBinaryResponse(byte[] data, string name, string type, string text, string extra, string info, bool[] accept) {
      if (this.listener != null){
        // accept is an array, so values the listener stores in it are visible to the code that
        // raised the event after this returns.
        this.listener.m(data, name, type, text, extra, info, accept);
      }
    }

    public virtual void OnBannerText(string text) {
      if (this.listener != null){
        this.listener.w(text);
      }
    }

    public virtual void OnRequestResponse(int code, string request, string response) {
      if (this.listener != null){
        this.listener.u(code, request, response);
      }
    }

    public virtual void OnFileDataEvent(int code, string path, string name, long offset, int length, byte[] data, bool[] cancel) {
      if (this.listener != null){
        // cancel works like accept in OnBinaryResponse. Writes by the listener go into the
        // caller's array, and data is passed without copying.
        this.listener.d(code, path, name, offset, length, data, cancel);
      }
    }

    #endregion
  }
}
