/*
 * Wraps a NativeClient held in field e behind named setters and event forwarders. The constructor
 * creates the native client, passing either the given target or the wrapper itself, and seeds its
 * starting settings. Each setter passes its value to e, or to the objects returned by e.gA() and
 * e.wT(), and turns a NativeException into a ClientException. String-valued enum setters map a
 * case-insensitive name to a number and delegate to their matching int setter. The Notify methods
 * run the other way, forwarding each callback to the optional IClientCore given at construction
 * and dropping it when there is none.
 */
using System;

namespace ProviderSettings
{
    #pragma warning disable 1591 
    internal class ClientWrapper : IClientBase, IClientEvents, IClientRequests, IClientLifecycle, System.IDisposable {
    /// <summary>
    /// Receiver of all Notify forwards; it is null when the wrapper is built with the parameterless
    /// or null-core constructor, and in that case every event is discarded.
    /// </summary>
    private IClientCore core;

    /// <summary>
    /// The parameterless form keeps core null and uses the wrapper itself as the target.
    /// </summary>
    public ClientWrapper() : this(((IClientCore)(null))) {
    }

    public ClientWrapper(IClientCore clientCore) : this(clientCore, null) {
    }

    /// <summary>
    /// A null target makes the wrapper itself the native client's second argument. A
    /// NativeException anywhere in the block is swallowed: if the NativeClient constructor throws,
    /// e stays null and Dispose does nothing; if a later call throws, the remaining starting values
    /// are skipped.
    /// </summary>
    public ClientWrapper(IClientCore clientCore, object target) {
      e = null;
      core = null;
      core = clientCore;
      try { e = new NativeClient(this, target==null? this:target);
        e.n("");
        e.J(0);
        e.C("");
        e.g(0);
        e.kQ(0);
        e.J("");
        e.n(false);
        // SetRegion and SetTimeoutSeconds call the same native setters as these two lines, so
        // "us-east-1" and 60 are their starting values until changed.
        e.nk("us-east-1");
        e.nr("");
        e.sh(0);
        e.ib(60); } catch (NativeException) { }
    }

    public void Dispose() {
      // Setting e to null after disposing makes a second Dispose call do nothing.
      bool isDisposed = e==null; 
      if (!isDisposed) { 
        e.Dispose();
        e = null; }
    }

    /// <summary>
    /// SetName writes through e.C, the same call the constructor seeds with an empty string.
    /// </summary>
    public void SetName(string value) {
      try { 
      e.C(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetProxyTypeValue(int value) {
      try { 
      // Proxy settings go to the object returned by e.gA(), which each setter fetches again on
      // every call instead of keeping it.
      e.gA().P(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The null check and the default branch throw NativeException inside the try, so callers get
    /// the same ClientException as for native failures. Matching is case-insensitive through
    /// ToUpper.
    /// </summary>
    public void SetProxyType(string value) {
      try {
        if (value == null) {
          throw new NativeException("The Enum string value can't be null."); 
        }
        switch (value.ToUpper())
        {
          case "NONE":
            SetProxyTypeValue(0);
            break;
          case "TUNNEL":
            SetProxyTypeValue(1);
            break;
          case "SOCKS4":
            SetProxyTypeValue(2);
            break;
          case "SOCKS5":
            SetProxyTypeValue(3);
            break;
          // The numbers are not contiguous: "socks4a" maps to 10, not 4.
          case "SOCKS4A":
            SetProxyTypeValue(10);
            break;
          default:
            throw new NativeException("The Enum string value '" + value + "' is invalid.");
        }
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetProxyHost(string value) {
      try { 
      e.gA().o(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetProxyUsername(string value) {
      try { 
      e.gA().A(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetProxyPort(int value) {
      try { 
      e.gA().H(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetProxyPassword(string value) {
      try { 
      e.gA().J(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Unlike the setters, GetState does not convert a NativeException, so one thrown by e.B()
    /// reaches the caller unchanged.
    /// </summary>
    public byte[] GetState() {
      byte[] state = e.B();
      return state;
    }

    public void SetState(byte[] value) {
      try { 
      e.xB(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// This is the same bool call the constructor makes with false, so this setting starts false
    /// until called with true.
    /// </summary>
    public void SetUseSsl(bool value) {
      try { 
      e.n(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetAuthenticationSchemeValue(int value) {
      try { 
      // Authentication and retry settings all go to the object returned by e.wT(), the same target
      // used by SetPreemptiveAuth, SetAuthRealm, SetAuthTimeout, SetAuthDomain, SetRetryModeValue
      // and SetAuthWorkstation.
      e.wT().R(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Names map to 0 through 5 in the listed order, so "negotiate" becomes 5.
    /// </summary>
    public void SetAuthenticationScheme(string value) {
      try {
        if (value == null) {
          throw new NativeException("The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "BASIC":
            SetAuthenticationSchemeValue(0);
            break;
          case "DIGEST":
            SetAuthenticationSchemeValue(1);
            break;
          case "PROPRIETARY":
            SetAuthenticationSchemeValue(2);
            break;
          case "NONE":
            SetAuthenticationSchemeValue(3);
            break;
          case "NTLM":
            SetAuthenticationSchemeValue(4);
            break;
          case "NEGOTIATE":
            SetAuthenticationSchemeValue(5);
            break;
          default:
            throw new NativeException("The Enum string value '" + value + "' is invalid.");
        }
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetPreemptiveAuth(bool value) {
      try { 
      e.wT().J(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetAuthRealm(string value) {
      try { 
      e.wT().I(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetAuthTimeout(int value) {
      try { 
      e.wT().B(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetAuthDomain(string value) {
      try { 
      e.wT().Y(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetRetryModeValue(int value) {
      try { 
      e.wT().o(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Names map to 0 through 3 in order, so "never" reaches SetRetryModeValue as 2.
    /// </summary>
    public void SetRetryMode(string value) {
      try {
        if (value == null) {
          throw new NativeException("The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "AUTOMATIC":
            this.SetRetryModeValue(0);
            break;
          case "ALWAYS":
            this.SetRetryModeValue(1);
            break;
          case "NEVER":
            this.SetRetryModeValue(2);
            break;
          case "TUNNEL":
            this.SetRetryModeValue(3);
            break;
          default:
            throw new NativeException("The Enum string value '" + value + "' is invalid.");
        }
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetAuthWorkstation(string value) {
      try { 
      e.wT().C(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetRegion(string value) {
      try { 
      e.nk(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Accepts any int; only SetStorageProvider limits input to the named values.
    /// </summary>
    public void SetStorageProviderValue(int value) {
      try { 
      e.ne(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetStorageProvider(string value) {
      try {
        if (value == null) {
          throw new NativeException("The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "AMAZON_S3":
            SetStorageProviderValue(0);
            break;
          case "DIGITAL_OCEAN":
            SetStorageProviderValue(1);
            break;
          case "GOOGLE_STORAGE":
            SetStorageProviderValue(2);
            break;
          case "WASABI":
            SetStorageProviderValue(3);
            break;
          case "BACKBLAZE_B2":
            SetStorageProviderValue(4);
            break;
          case "HUAWEI":
            SetStorageProviderValue(5);
            break;
          case "ALIBABA":
            SetStorageProviderValue(6);
            break;
          case "IBM":
            SetStorageProviderValue(7);
            break;
          case "ORACLE":
            SetStorageProviderValue(8);
            break;
          case "LINODE":
            SetStorageProviderValue(9);
            break;
          case "CLOUDFLARE_R2":
            SetStorageProviderValue(10);
            break;
          case "SEAGATE_LYVE_CLOUD":
            SetStorageProviderValue(11);
            break;
          case "OORT_DSS":
            SetStorageProviderValue(12);
            break;
          // CUSTOM is the only value outside the 0 to 12 run and is mapped to 255.
          case "CUSTOM":
            SetStorageProviderValue(255);
            break;
          default:
            throw new NativeException("The Enum string value '" + value + "' is invalid.");
        }
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// AddRequest and AddEntry both hand a ConnectionRequest to e.ie. AddRequest builds it from one
    /// string, and AddEntry builds it from a kind and three strings.
    /// </summary>
    public void AddRequest(string value) {
      try { 
      e.ie(new ConnectionRequest(value)); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void AddEntry(int kind, string first, string second, string third) {
      try { 
      e.ie(new ConnectionRequest(kind, first, second, third)); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetTimeoutSeconds(int value) {
      try { 
      e.ib(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the native client's answer for the name; a NativeException becomes a ClientException
    /// rather than an empty result.
    /// </summary>
    public string GetValue(string name) {
      try { 
      return e.iT(name); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetUserAgent(string value) {
      try { 
      e.nD(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public string GetStatusMessage() {
      try { 
      return e.OL(); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    public void SetCertificate(string value) {
      try { 
      e.nF(value); 
      } catch (NativeException ex) 
      { 
      throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Each Notify method is virtual, so a subclass may override it. The base version passes its
    /// arguments unchanged and in the same order to the core.
    /// </summary>
    public virtual void NotifyConnectionStarted(string first, string second, string third, string fourth) {
      bool noCore = core==null;
      if (!noCore) { 
        core.TS(first,second,third,fourth);
        
      }
    }

    public virtual void NotifyStatusChanged(int status) {
      bool noCore = core==null;
      if (!noCore) { 
        core.xa(status);
        
      }
    }

    /// <summary>
    /// Status, error and warning events carry only codes and text. With no core they are dropped
    /// without trace, so errors reported this way are lost unless a core is supplied.
    /// </summary>
    public virtual void NotifyErrorReceived(int code, string message) {
      bool noCore = core==null;
      if (!noCore) { 
        core.OM(code,message);
        
      }
    }

    public virtual void NotifyFlagsUpdated(int first, int second, bool[] flags) {
      bool noCore = core==null;
      if (!noCore) { 
        core.cN(first,second,flags);
        
      }
    }

    public virtual void NotifyMessage(string first, string second) {
      bool noCore = core==null;
      if (!noCore) { 
        core.Oa(first,second);
        
      }
    }

    public virtual void NotifyItemAdded(int index, string first, string second) {
      bool noCore = core==null;
      if (!noCore) { 
        core.cU(index,first,second);
        
      }
    }

    public virtual void NotifyRecordUpdated(string first, string second) {
      bool noCore = core==null;
      if (!noCore) { 
        core.Op(first,second);
        
      }
    }

    /// <summary>
    /// All eleven arguments are forwarded by position, so any change to this parameter list must
    /// keep the order core.y expects.
    /// </summary>
    public virtual void NotifyTransferDetails(string first, string second, string third, long size, string fifth, string sixth, string seventh, string eighth, string ninth, bool firstFlag, bool secondFlag) {
      bool noCore = core==null;
      if (!noCore) { 
        core.y(first,second,third,size,fifth,sixth,seventh,eighth,ninth,firstFlag,secondFlag);
        
      }
    }

    public virtual void NotifyRecordCreated(int index, string first, string second, long size, string fourth, string fifth, string sixth) {
      bool noCore = core==null;
      if (!noCore) { 
        core.O(index,first,second,size,fourth,fifth,sixth);
        
      }
    }

    public virtual void NotifyTagChanged(string first, string second) {
      bool noCore = core==null;
      if (!noCore) { 
        core.Or(first,second);
        
      }
    }

    public virtual void NotifyProgress(int direction, long done, long total, int percent) {
      bool noCore = core==null;
      if (!noCore) { 
        core.TD(direction,done,total,percent);
        
      }
    }

    public virtual void NotifyDataReady(byte[] data, string first, string second, string third, bool[] flags) {
      bool noCore = core==null;
      if (!noCore) { 
        core.p(data,first,second,third,flags);
        
      }
    }

    public virtual void NotifyWarning(string message) {
      bool noCore = core==null;
      if (!noCore) { 
        core.xp(message);
        
      }
    }

    public virtual void NotifyCodeReceived(int code) {
      bool noCore = core==null;
      if (!noCore) { 
        core.xr(code);
        
      }
    }

    /// <summary>
    /// Forwards direction, position, length and data as received; the byte array is passed by
    /// reference, not copied.
    /// </summary>
    public virtual void NotifyBlockReceived(int direction, long position, int length, byte[] data) {
      bool noCore = core==null;
      if (!noCore) { 
        core.Te(direction,position,length,data);
        
      }
    }
  }

  /// <summary>
  /// This obsolete subclass adds only constructors. The legacy core is cast to IClientCore and
  /// passed to the base, so it receives the same Notify forwards.
  /// </summary>
  [System.Obsolete]
  internal class LegacyClientWrapper : ClientWrapper {
    [System.Obsolete]
    public LegacyClientWrapper()
    {
    }
    [System.Obsolete]
    public LegacyClientWrapper(LegacyClientCore legacyCore) : base((IClientCore)legacyCore)
    {
    }
  }
  #pragma warning restore 1591 
}
