/*
 * Wraps one client object behind a flat set of get and set methods and relays the client's
 * callbacks to an optional event sink. The constructor builds the client with this instance as its
 * first argument, applies starting settings and keeps it in a field that the property and
 * operation members read; Dispose releases it and sets the field to null, after which those
 * members throw NullReferenceException. Plain getters return the client's value directly and let
 * its exceptions through, while setters and operations catch EdiException and rethrow it wrapped
 * in ClientException. Integer codes for modes, kinds and formats are paired with upper-case names
 * through switch tables that reject unknown values. Nested settings objects (account info,
 * firewall, auth result, auth settings and the three stores) are fetched from the client again on
 * each access, so callers check the matching IsXMissing method before reading their fields.
 */
using System;

namespace Archiving {
  /// <summary>
  /// Passed to the client as its first constructor argument, and its On* methods at the end pass
  /// each callback on to the event sink.
  /// </summary>
  internal class ServiceClient: IClientEvents, IBlobRequestTarget, ISecureClient, System.IDisposable {
    /// <summary>
    /// Builds an instance with no event sink, so each callback reaching the On* methods finds
    /// events null and goes no further.
    /// </summary>
    public ServiceClient(): this(null) { }

    /// <summary>
    /// Builds an instance with a sink and no owner; the three-argument constructor then passes this
    /// object as the client's owner.
    /// </summary>
    public ServiceClient(EventSink3 sink): this(sink, null) { }
    /// <summary>
    /// The wrapped client, set once in the constructor and cleared by Dispose. Almost every member
    /// dereferences it without a null check, so it must be non-null when they run.
    /// </summary>
    private DropboxClient client = null;
    /// <summary>
    /// Receiver for relayed callbacks; it may be null, and each On* method tests it before
    /// forwarding.
    /// </summary>
    private EventSink3 events = null;

    /// <summary>
    /// Creates the client, then applies the starting settings in order. A null owner is replaced by
    /// this instance, so the client's second argument is never null.
    /// </summary>
    public ServiceClient(EventSink3 sink, object owner) {
      events = sink;
      // An EdiException from any step here is caught and not rethrown, so construction completes.
      // If the client constructor itself threw, client stays null and later calls meet a null
      // reference; if a setting call threw, the settings after it in this block are not applied.
      try {
        // this goes in as the first argument whatever owner is, and as the second as well when
        // owner is null.
        client = new DropboxClient(this, owner == null ? this : owner);
        // Starting values: empty access token and log path, cipher code 0 (named "AES" by
        // GetCipherName), secure flag off, SSL provider 0 (named "AUTOMATIC" by
        // GetSslProviderName) and a retry limit of 60. Each can be changed later through the
        // matching setter.
        client.SetAccessToken("");
        client.SetCipherType(0);
        client.SetLogPath("");
        client.SetSecureFlag(false);
        client.SetSslProvider(0);
        client.SetMaxRetries(60);
      }
      catch (EdiException ex) {
      }
    }

    /// <summary>
    /// Releases the client once; a second call finds client null and does nothing. The other
    /// members have no such guard, so calling them after Dispose throws NullReferenceException.
    /// </summary>
    public  void Dispose() {
      bool disposed = client == null;
      if (!disposed) {
        client.Dispose();
        // Clearing the field is what turns a repeated Dispose into a no-op.
        client = null;
      }
    }

    /// <summary>
    /// Reports whether GetAccountInfo() returns null. The account getters below dereference that
    /// result without a check and throw NullReferenceException when it is null, so this is the test
    /// to run before them. An EdiException from the client is rethrown as ClientException.
    /// </summary>
    public virtual bool IsSessionMissing() {
      try {
        bool result = client.GetAccountInfo() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The account getters each fetch the account info object again and read one field from it.
    /// They have no try block, so an EdiException from the client reaches the caller unwrapped,
    /// unlike the setters in this class.
    /// </summary>
    public virtual string GetUserName() {
      string result = client.GetAccountInfo().GetUserName();
      return result;
    }

    /// <summary>
    /// Same pattern as GetUserName: one fresh GetAccountInfo() call, one field read, no wrapping of
    /// exceptions.
    /// </summary>
    public virtual string GetHostName() {
      string result = client.GetAccountInfo().GetHostName();
      return result;
    }

    public virtual string GetServerAddress() {
      string result = client.GetAccountInfo().GetServerAddress();
      return result;
    }

    public virtual string GetLocalAddress() {
      string result = client.GetAccountInfo().GetLocalAddress();
      return result;
    }

    public virtual string GetDisplayName() {
      string result = client.GetAccountInfo().GetDisplayName();
      return result;
    }

    public virtual string GetCaption() {
      string result = client.GetAccountInfo().GetCaption();
      return result;
    }

    public virtual string GetEncodingName() {
      string result = client.GetAccountInfo().GetEncodingName();
      return result;
    }

    public virtual string GetDescription() {
      string result = client.GetAccountInfo().GetDescription();
      return result;
    }

    public virtual string GetContactInfo() {
      string result = client.GetAccountInfo().GetContactInfo();
      return result;
    }

    /// <summary>
    /// Byte figures come back as long, so sizes beyond the int range are returned whole.
    /// </summary>
    public virtual long GetMaxBytes() {
      long result = client.GetAccountInfo().GetMaxBytes();
      return result;
    }

    public virtual long GetTotalBytes() {
      long result = client.GetAccountInfo().GetTotalBytes();
      return result;
    }

    public virtual long GetBytesSent() {
      long result = client.GetAccountInfo().GetBytesSent();
      return result;
    }

    /// <summary>
    /// Returns the raw license code; GetLicenseName turns it into text.
    /// </summary>
    public virtual int GetLicenseLevel() {
      int result = client.GetAccountInfo().GetLicenseLevel();
      return result;
    }

    /// <summary>
    /// Turns the license code into a name: 0 gives "BASIC", 1 "PRO", 2 "BUSINESS". Any other code,
    /// say 3, throws EdiException with the text "The Enum value '3' is invalid.", and the catch
    /// rethrows it as ClientException. GetLicenseLevel runs inside the try, so a client
    /// EdiException from it is wrapped too.
    /// </summary>
    public virtual string GetLicenseName() {
      try {
        int current = this.GetLicenseLevel();
        int selector = current;
        switch(selector) {
          case 0:
            return "BASIC";
          case 1:
            return "PRO";
          case 2:
            return "BUSINESS";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Another single-field account read, returned as long without wrapping exceptions.
    /// </summary>
    public virtual long GetUsedBytes() {
      long result = client.GetAccountInfo().GetUsedBytes();
      return result;
    }

    /// <summary>
    /// Reads client.GetAccessToken(), the counterpart of the SetAccessToken call that SetSessionKey
    /// makes; no other value is consulted.
    /// </summary>
    public virtual string GetLastError() {
      string result = client.GetAccessToken();
      return result;
    }

    /// <summary>
    /// Replaces the access token that the constructor set to an empty string; a client EdiException
    /// is rethrown as ClientException.
    /// </summary>
    public virtual void SetSessionKey(string value) {
      try {
        client.SetAccessToken(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads client.GetParentName(), while SetContent writes client.SetFolderPath(), so this getter
    /// and setter reach different client members.
    /// </summary>
    public virtual string GetContent() {
      string result = client.GetParentName();
      return result;
    }

    /// <summary>
    /// Writes the folder path on the client; an EdiException comes back as ClientException.
    /// </summary>
    public virtual void SetContent(string value) {
      try {
        client.SetFolderPath(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Casts the client to ChannelCore to reach GetStatusCode; the cast throws InvalidCastException
    /// if the client object is not a ChannelCore, and nothing here catches it.
    /// </summary>
    public virtual int GetStatusCode() {
      int result = ((ChannelCore)client).GetStatusCode();
      return result;
    }

    /// <summary>
    /// Reads the client's download type code; GetFileKindName maps 0, 1 and 2 to names.
    /// </summary>
    public virtual int GetFileKind() {
      int result = client.GetDownloadType();
      return result;
    }

    /// <summary>
    /// Maps the download code to a name, for example 1 gives "FILE_THUMBNAIL". A code outside 0 to
    /// 2 throws EdiException, which the catch rethrows as ClientException.
    /// </summary>
    public virtual string GetFileKindName() {
      try {
        int current = this.GetFileKind();
        int selector = current;
        switch(selector) {
          case 0:
            return "FILE_CONTENT";
          case 1:
            return "FILE_THUMBNAIL";
          case 2:
            return "FILE_PREVIEW";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Hands the code straight to the client with no range check in this method; a code the table
    /// has no name for makes GetFileKindName throw later.
    /// </summary>
    public virtual void SetFileKind(int value) {
      try {
        client.SetDownloadType(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Parses a name into a download code. Null is rejected first, because ToUpper on null would
    /// throw NullReferenceException, which the catch does not handle. Matching ignores case through
    /// ToUpper: "file_preview" becomes "FILE_PREVIEW" and sets 2.
    /// </summary>
    public virtual void SetFileKind(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        // ToUpper never returns null, so this test passes for any non-null input; an unmatched
        // name falls out of the switch to the throw below.
        if (upper != null) {
          switch(upper) {
            case "FILE_CONTENT":
              // SetFileKind(int) is virtual, so a subclass override also handles the string form;
              // it wraps its own client errors, so they arrive here already as ClientException.
              SetFileKind(0);
              return;
            case "FILE_THUMBNAIL":
              SetFileKind(1);
              return;
            case "FILE_PREVIEW":
              SetFileKind(2);
              return;
          }
        }
        // Reached only when no case returned; the message quotes the caller's original string, not
        // the upper-cased one.
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads the cipher code, 0 after construction.
    /// </summary>
    public virtual int GetCipherType() {
      int result = client.GetCipherType();
      return result;
    }

    /// <summary>
    /// Maps cipher codes 0 to 12 to names in a fixed order, for example 8 gives "TRIPLE_DES" and 12
    /// gives "XSALSA_20". SetCipherType(string) holds the same pairs in reverse, so a change to one
    /// list needs the same change in the other.
    /// </summary>
    public virtual string GetCipherName() {
      try {
        int current = GetCipherType();
        int selector = current;
        switch(selector) {
          case 0:
            return "AES";
          case 1:
            return "BLOWFISH";
          case 2:
            return "CAST";
          case 3:
            return "DES";
          case 4:
            return "IDEA";
          case 5:
            return "RC2";
          case 6:
            return "RC4";
          case 7:
            return "TEA";
          case 8:
            return "TRIPLE_DES";
          case 9:
            return "TWOFISH";
          case 10:
            return "RIJNDAEL";
          case 11:
            return "CHA_CHA";
          case 12:
            return "XSALSA_20";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Passes the cipher code through with no range check here; a code above 12 is accepted by this
    /// method but GetCipherName cannot name it.
    /// </summary>
    public virtual void SetCipherType(int value) {
      try {
        client.SetCipherType(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Uses break instead of return: after a match, control leaves the switch and the method ends
    /// normally, and only the default case throws. An input such as "Rc4" is upper-cased to "RC4"
    /// and sets 6.
    /// </summary>
    public virtual void SetCipherType(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        // value is known to be non-null here, so ToUpper cannot throw NullReferenceException.
        switch(value.ToUpper()) {
          case "AES":
            SetCipherType(0);
            break;
          case "BLOWFISH":
            SetCipherType(1);
            break;
          case "CAST":
            SetCipherType(2);
            break;
          case "DES":
            SetCipherType(3);
            break;
          case "IDEA":
            SetCipherType(4);
            break;
          case "RC2":
            SetCipherType(5);
            break;
          case "RC4":
            SetCipherType(6);
            break;
          case "TEA":
            SetCipherType(7);
            break;
          case "TRIPLE_DES":
            SetCipherType(8);
            break;
          case "TWOFISH":
            SetCipherType(9);
            break;
          case "RIJNDAEL":
            SetCipherType(10);
            break;
          case "CHA_CHA":
            SetCipherType(11);
            break;
          case "XSALSA_20":
            SetCipherType(12);
            break;
          default:
            throw new EdiException("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Title text passes through unchanged in both directions, with client exceptions unwrapped on
    /// read and wrapped on write.
    /// </summary>
    public virtual string GetTitleText() {
      string result = client.GetTitleText();
      return result;
    }

    public virtual void SetTitleText(string value) {
      try {
        client.SetTitleText(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Hands the client a new ResetRequest on each call; this class keeps no state of its own to
    /// reset.
    /// </summary>
    public virtual void Refresh() {
      try {
        client.Reset(new ResetRequest());
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reports whether GetFirewall() returns null. The proxy getters and setters below dereference
    /// it directly, so with no firewall object they throw NullReferenceException, which the
    /// setters' catch does not convert.
    /// </summary>
    public virtual bool IsProxyMissing() {
      try {
        bool result = client.GetFirewall() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The proxy getters fetch the firewall object anew each time and let client exceptions through
    /// unwrapped.
    /// </summary>
    public virtual bool GetProxyEnabled() {
      bool result = client.GetFirewall().GetEnabled();
      return result;
    }

    /// <summary>
    /// Sets the enabled flag on the firewall object the client returns at this moment.
    /// </summary>
    public virtual void SetProxyEnabled(bool value) {
      try {
        client.GetFirewall().SetEnabled(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the raw proxy kind code; GetProxyKindName names it.
    /// </summary>
    public virtual int GetProxyKind() {
      int result = client.GetFirewall().GetKind();
      return result;
    }

    /// <summary>
    /// Proxy codes are not contiguous: 0 to 3 map to "NONE", "TUNNEL", "SOCKS4" and "SOCKS5", and
    /// 10 maps to "SOCKS4A". Codes 4 to 9, for instance 5, fall to the default and throw, rethrown
    /// as ClientException.
    /// </summary>
    public virtual string GetProxyKindName() {
      try {
        int current = GetProxyKind();
        int selector = current;
        switch(selector) {
          case 0:
            return "NONE";
          case 1:
            return "TUNNEL";
          case 2:
            return "SOCKS4";
          case 3:
            return "SOCKS5";
          case 10:
            return "SOCKS4A";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Writes the code to the firewall object without checking it against the names
    /// GetProxyKindName knows.
    /// </summary>
    public virtual void SetProxyKind(int value) {
      try {
        client.GetFirewall().SetKind(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reverse of GetProxyKindName: "socks4a" upper-cases to "SOCKS4A" and sets 10, so the gap in
    /// the numbering holds in both directions. Null is refused before ToUpper is reached.
    /// </summary>
    public virtual void SetProxyKind(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        if (upper != null) {
          switch(upper) {
            case "NONE":
              SetProxyKind(0);
              return;
            case "TUNNEL":
              SetProxyKind(1);
              return;
            case "SOCKS4":
              SetProxyKind(2);
              return;
            case "SOCKS5":
              SetProxyKind(3);
              return;
            case "SOCKS4A":
              SetProxyKind(10);
              return;
          }
        }
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetProxyHost() {
      string result = client.GetFirewall().GetHost();
      return result;
    }

    /// <summary>
    /// Sets the host on the current firewall object; no format check is made here.
    /// </summary>
    public virtual void SetProxyHost(string value) {
      try {
        client.GetFirewall().SetHost(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetProxyUser() {
      string result = client.GetFirewall().GetUser();
      return result;
    }

    public virtual void SetProxyUser(string value) {
      try {
        client.GetFirewall().SetUser(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The proxy port is an int passed through without a range check in this class.
    /// </summary>
    public virtual int GetProxyPort() {
      int result = client.GetFirewall().GetPort();
      return result;
    }

    public virtual void SetProxyPort(int value) {
      try {
        client.GetFirewall().SetPort(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetProxyPassword() {
      string result = client.GetFirewall().GetPassword();
      return result;
    }

    /// <summary>
    /// The password is handed to the firewall object as given.
    /// </summary>
    public virtual void SetProxyPassword(string value) {
      try {
        client.GetFirewall().SetPassword(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Read-only in this class: there is no setter for the verbose flag here.
    /// </summary>
    public virtual bool GetVerboseFlag() {
      bool result = client.GetVerboseFlag();
      return result;
    }

    /// <summary>
    /// The log path starts as an empty string from the constructor.
    /// </summary>
    public virtual string GetLogPath() {
      string result = client.GetLogPath();
      return result;
    }

    public virtual void SetLogPath(string value) {
      try {
        client.SetLogPath(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetDefaultHeader() {
      string result = client.GetDefaultHeader();
      return result;
    }

    /// <summary>
    /// Sets the default header text on the client as a single string; nothing here splits or checks
    /// it.
    /// </summary>
    public virtual void SetDefaultHeader(string value) {
      try {
        client.SetDefaultHeader(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads client.GetItems(), while SetCustomText writes client.SetListCursor(), so this pair
    /// reaches different client members.
    /// </summary>
    public virtual string GetCustomText() {
      string result = client.GetItems();
      return result;
    }

    public virtual void SetCustomText(string value) {
      try {
        client.SetListCursor(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reports whether GetAuthResult() returns null. The OAuth accessors below dereference it
    /// directly, so this check comes first when the object may be missing.
    /// </summary>
    public virtual bool IsOAuthMissing() {
      try {
        bool result = client.GetAuthResult() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The OAuth getters fetch the auth result object on each call and return one field, passing
    /// client exceptions through unwrapped.
    /// </summary>
    public virtual string GetOAuthClientId() {
      string result = client.GetAuthResult().GetClientId();
      return result;
    }

    /// <summary>
    /// OAuth setters write one field on the auth result object and rethrow a client EdiException as
    /// ClientException; a missing object gives NullReferenceException instead.
    /// </summary>
    public virtual void SetOAuthClientId(string value) {
      try {
        client.GetAuthResult().SetClientId(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthClientSecret() {
      string result = client.GetAuthResult().GetClientSecret();
      return result;
    }

    public virtual void SetOAuthClientSecret(string value) {
      try {
        client.GetAuthResult().SetClientSecret(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthRedirectUri() {
      string result = client.GetAuthResult().GetRedirectUri();
      return result;
    }

    public virtual void SetOAuthRedirectUri(string value) {
      try {
        client.GetAuthResult().SetRedirectUri(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthScope() {
      string result = client.GetAuthResult().GetScope();
      return result;
    }

    public virtual void SetOAuthScope(string value) {
      try {
        client.GetAuthResult().SetScope(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the raw application type code; GetOAuthAppTypeName names it.
    /// </summary>
    public virtual int GetOAuthAppType() {
      int result = client.GetAuthResult().GetAppType();
      return result;
    }

    /// <summary>
    /// Two app type codes are known: 0 is "APPLICATION" and 1 is "WEB". Anything else, such as 2,
    /// throws EdiException, which is rethrown as ClientException.
    /// </summary>
    public virtual string GetOAuthAppTypeName() {
      try {
        int current = GetOAuthAppType();
        int selector = current;
        switch(selector) {
          case 0:
            return "APPLICATION";
          case 1:
            return "WEB";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetOAuthAppType(int value) {
      try {
        client.GetAuthResult().SetAppType(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// "web" upper-cases to "WEB" and sets 1. Null throws EdiException before ToUpper runs, and
    /// that too is rethrown as ClientException.
    /// </summary>
    public virtual void SetOAuthAppType(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        if (upper != null) {
          switch(upper) {
            case "APPLICATION":
              SetOAuthAppType(0);
              return;
            case "WEB":
              SetOAuthAppType(1);
              return;
          }
        }
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthAuthUrl() {
      string result = client.GetAuthResult().GetAuthUrl();
      return result;
    }

    public virtual void SetOAuthAuthUrl(string value) {
      try {
        client.GetAuthResult().SetAuthUrl(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the raw grant type code; GetOAuthGrantTypeName names it.
    /// </summary>
    public virtual int GetOAuthGrantType() {
      int result = client.GetAuthResult().GetGrantType();
      return result;
    }

    /// <summary>
    /// Grant codes 0 to 3 map to "AUTHORIZATION_CODE", "IMPLICIT", "PASSWORD" and
    /// "CLIENT_CREDENTIALS"; SetOAuthGrantType(string) uses the same table in reverse.
    /// </summary>
    public virtual string GetOAuthGrantTypeName() {
      try {
        int current = this.GetOAuthGrantType();
        int selector = current;
        switch(selector) {
          case 0:
            return "AUTHORIZATION_CODE";
          case 1:
            return "IMPLICIT";
          case 2:
            return "PASSWORD";
          case 3:
            return "CLIENT_CREDENTIALS";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetOAuthGrantType(int value) {
      try {
        client.GetAuthResult().SetGrantType(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Matching is exact after upper-casing, so "client credentials" with a space does not match
    /// "CLIENT_CREDENTIALS" and falls through to the throw.
    /// </summary>
    public virtual void SetOAuthGrantType(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        if (upper != null) {
          switch(upper) {
            case "AUTHORIZATION_CODE":
              SetOAuthGrantType(0);
              return;
            case "IMPLICIT":
              SetOAuthGrantType(1);
              return;
            case "PASSWORD":
              SetOAuthGrantType(2);
              return;
            case "CLIENT_CREDENTIALS":
              SetOAuthGrantType(3);
              return;
          }
        }
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthTokenUrl() {
      string result = client.GetAuthResult().GetTokenUrl();
      return result;
    }

    public virtual void SetOAuthTokenUrl(string value) {
      try {
        client.GetAuthResult().SetTokenUrl(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads the access token held on the auth result object, which is a different call from
    /// client.GetAccessToken() used by GetLastError.
    /// </summary>
    public virtual string GetOAuthAccessToken() {
      string result = client.GetAuthResult().GetAccessToken();
      return result;
    }

    public virtual void SetOAuthAccessToken(string value) {
      try {
        client.GetAuthResult().SetAccessToken(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthRefreshToken() {
      string result = client.GetAuthResult().GetRefreshToken();
      return result;
    }

    public virtual void SetOAuthRefreshToken(string value) {
      try {
        client.GetAuthResult().SetRefreshToken(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetOAuthCodeVerifier() {
      string result = client.GetAuthResult().GetCodeVerifier();
      return result;
    }

    public virtual void SetOAuthCodeVerifier(string value) {
      try {
        client.GetAuthResult().SetCodeVerifier(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Read-only in this class: there is no setter for the ID token here.
    /// </summary>
    public virtual string GetOAuthIdToken() {
      string result = client.GetAuthResult().GetIdToken();
      return result;
    }

    public virtual string GetKeyDirectory() {
      string result = client.GetKeyDirectory();
      return result;
    }

    public virtual void SetKeyDirectory(string value) {
      try {
        client.SetKeyDirectory(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The secure flag starts false from the constructor.
    /// </summary>
    public virtual bool GetSecureFlag() {
      bool result = client.GetSecureFlag();
      return result;
    }

    public virtual void SetSecureFlag(bool value) {
      try {
        client.SetSecureFlag(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Indexes the client's header collection and casts the element to AttachmentItem. The index is
    /// not checked here, a wrong element type throws InvalidCastException, and the getter wraps no
    /// exceptions.
    /// </summary>
    public virtual string GetHeaderValue(int index) {
      string result = ((AttachmentItem)client.GetHeaders()[index]).GetValue();
      return result;
    }

    /// <summary>
    /// Changes the entry at index in place. Only EdiException is converted; an out-of-range index
    /// or failed cast surfaces as the collection's or the runtime's own exception.
    /// </summary>
    public virtual void SetHeaderValue(int index, string value) {
      try {
        ((AttachmentItem)client.GetHeaders()[index]).SetValue(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads the name from the same header collection and element type as GetHeaderValue.
    /// </summary>
    public virtual string GetHeaderName(int index) {
      string result = ((AttachmentItem)client.GetHeaders()[index]).GetName();
      return result;
    }

    public virtual void SetHeaderName(int index, string value) {
      try {
        ((AttachmentItem)client.GetHeaders()[index]).SetName(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Each AddConnectionInfo overload builds a new AuthorizationEntry and passes it to
    /// SetConnectionInfo; the overloads differ only in which constructor arguments they forward.
    /// </summary>
    public virtual void AddConnectionInfo() {
      try {
        client.SetConnectionInfo(new AuthorizationEntry());
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddConnectionInfo(string host, int port) {
      try {
        client.SetConnectionInfo(new AuthorizationEntry(host, port));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// user and password go into the entry as given, with no copy or check in this class.
    /// </summary>
    public virtual void AddConnectionInfo(string host, int port, string user, string password) {
      try {
        client.SetConnectionInfo(new AuthorizationEntry(host, port, user, password));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reports whether GetAuthSettings() returns null; the auth accessors below dereference it
    /// directly and throw NullReferenceException when it is null.
    /// </summary>
    public virtual bool IsAuthMissing() {
      try {
        bool result = client.GetAuthSettings() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the auth scheme code; GetAuthTypeName names it.
    /// </summary>
    public virtual int GetAuthType() {
      int result = client.GetAuthSettings().GetAuthScheme();
      return result;
    }

    /// <summary>
    /// Scheme codes 0 to 5 map to "BASIC", "DIGEST", "PROPRIETARY", "NONE", "NTLM" and "NEGOTIATE".
    /// "NONE" is 3, not 0, so a zero code means "BASIC".
    /// </summary>
    public virtual string GetAuthTypeName() {
      try {
        int current = this.GetAuthType();
        int selector = current;
        switch(selector) {
          case 0:
            return "BASIC";
          case 1:
            return "DIGEST";
          case 2:
            return "PROPRIETARY";
          case 3:
            return "NONE";
          case 4:
            return "NTLM";
          case 5:
            return "NEGOTIATE";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetAuthType(int value) {
      try {
        client.GetAuthSettings().SetAuthScheme(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Uses the break form: "ntlm" becomes "NTLM" and sets 4, the method then ends normally, and
    /// only the default case throws.
    /// </summary>
    public virtual void SetAuthType(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        switch(value.ToUpper()) {
          case "BASIC":
            SetAuthType(0);
            break;
          case "DIGEST":
            SetAuthType(1);
            break;
          case "PROPRIETARY":
            SetAuthType(2);
            break;
          case "NONE":
            SetAuthType(3);
            break;
          case "NTLM":
            SetAuthType(4);
            break;
          case "NEGOTIATE":
            SetAuthType(5);
            break;
          default:
            throw new EdiException("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool GetAuthFlag() {
      bool result = client.GetAuthSettings().GetFlag();
      return result;
    }

    /// <summary>
    /// Sets the flag on the current auth settings object; wrapped like the other setters.
    /// </summary>
    public virtual void SetAuthFlag(bool value) {
      try {
        client.GetAuthSettings().SetFlag(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetAuthUser() {
      string result = client.GetAuthSettings().GetUser();
      return result;
    }

    public virtual void SetAuthUser(string value) {
      try {
        client.GetAuthSettings().SetUser(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetAuthPort() {
      int result = client.GetAuthSettings().GetPort();
      return result;
    }

    /// <summary>
    /// The auth port is passed through as an int without a range check here.
    /// </summary>
    public virtual void SetAuthPort(int value) {
      try {
        client.GetAuthSettings().SetPort(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetAuthPassword() {
      string result = client.GetAuthSettings().GetPassword();
      return result;
    }

    public virtual void SetAuthPassword(string value) {
      try {
        client.GetAuthSettings().SetPassword(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the auth mode code; GetAuthModeName names it.
    /// </summary>
    public virtual int GetAuthMode() {
      int result = client.GetAuthSettings().GetMode();
      return result;
    }

    /// <summary>
    /// Mode codes 0 to 3 are "AUTOMATIC", "ALWAYS", "NEVER" and "TUNNEL". The text "TUNNEL" is also
    /// proxy kind 1, so the same name maps to different numbers depending on which setter receives
    /// it.
    /// </summary>
    public virtual string GetAuthModeName() {
      try {
        int current = this.GetAuthMode();
        int selector = current;
        switch(selector) {
          case 0:
            return "AUTOMATIC";
          case 1:
            return "ALWAYS";
          case 2:
            return "NEVER";
          case 3:
            return "TUNNEL";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetAuthMode(int value) {
      try {
        client.GetAuthSettings().SetMode(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// "never" upper-cases to "NEVER" and sets 2; an unknown name reaches the throw after the
    /// switch.
    /// </summary>
    public virtual void SetAuthMode(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        if (upper != null) {
          switch(upper) {
            case "AUTOMATIC":
              SetAuthMode(0);
              return;
            case "ALWAYS":
              SetAuthMode(1);
              return;
            case "NEVER":
              SetAuthMode(2);
              return;
            case "TUNNEL":
              SetAuthMode(3);
              return;
          }
        }
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetAuthRealm() {
      string result = client.GetAuthSettings().GetRealm();
      return result;
    }

    /// <summary>
    /// Realm text goes to the auth settings object unchanged.
    /// </summary>
    public virtual void SetAuthRealm(string value) {
      try {
        client.GetAuthSettings().SetRealm(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads a name from client.GetCustomHeaders() cast to HeaderEntry, a different collection and
    /// element type from those GetHeaderName uses.
    /// </summary>
    public virtual string GetAttributeName(int index) {
      string result = ((HeaderEntry)client.GetCustomHeaders()[index]).GetName();
      return result;
    }

    public virtual void SetAttributeName(int index, string value) {
      try {
        ((HeaderEntry)client.GetCustomHeaders()[index]).SetName(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetAttributeValue(int index) {
      string result = ((HeaderEntry)client.GetCustomHeaders()[index]).GetValue();
      return result;
    }

    /// <summary>
    /// Changes the value of the custom header at index in place; only EdiException is converted.
    /// </summary>
    public virtual void SetAttributeValue(int index, string value) {
      try {
        ((HeaderEntry)client.GetCustomHeaders()[index]).SetValue(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns client.GetCurrentName() as the buffer, while SetBuffer writes through
    /// SetUploadContent, so the pair reaches different client members.
    /// </summary>
    public virtual byte[] GetBuffer() {
      byte[] result = client.GetCurrentName();
      return result;
    }

    /// <summary>
    /// The array reference is handed over as is, unlike the store data setters, which pass a Clone;
    /// later changes the caller makes to the array may be seen by the client.
    /// </summary>
    public virtual void SetBuffer(byte[] value) {
      try {
        client.SetUploadContent(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Passes the array that ByteConverter.CopySegment builds from value, offset and length, so
    /// only that range is given to SetUploadContent.
    /// </summary>
    public virtual void SetBufferSegment(byte[] value, int offset, int length) {
      try {
        client.SetUploadContent(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Encodes the text with the charset the client reports at the time of this call; changing the
    /// charset later does not re-encode content already set.
    /// </summary>
    public virtual void SetBufferText(string value) {
      try {
        client.SetUploadContent(TextCodec2.GetBytes(value, client.GetCharset()));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetBlockText() {
      string result = client.GetFolderCursor();
      return result;
    }

    /// <summary>
    /// Writes the folder cursor text unchanged; GetBlockText reads it back through GetFolderCursor.
    /// </summary>
    public virtual void SetBlockText(string value) {
      try {
        client.SetFolderCursor(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Field accessors index client.GetEntries() and cast each element to EntryMetadata. They read
    /// the collection again on each call and let exceptions through unwrapped; valid indexes depend
    /// on how many entries the client holds at that moment.
    /// </summary>
    public virtual int GetFieldLength(int index) {
      int result = ((EntryMetadata)client.GetEntries()[index]).GetLength();
      return result;
    }

    public virtual string GetFieldName(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetName();
      return result;
    }

    /// <summary>
    /// Returns the entry's null flag as a bool read by index, with the same index and cast rules as
    /// the other field accessors.
    /// </summary>
    public virtual bool IsFieldNull(int index) {
      bool result = ((EntryMetadata)client.GetEntries()[index]).IsNull();
      return result;
    }

    public virtual string GetFieldType(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetKind();
      return result;
    }

    public virtual string GetFieldFormat(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetFormat();
      return result;
    }

    public virtual string GetFieldDefault(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetDefault();
      return result;
    }

    public virtual string GetFieldLabel(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetLabel();
      return result;
    }

    public virtual string GetFieldDescription(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetDescription();
      return result;
    }

    public virtual string GetFieldAlias(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetAlias();
      return result;
    }

    public virtual string GetFieldHint(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetHint();
      return result;
    }

    public virtual string GetFieldMinimum(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetMinimum();
      return result;
    }

    public virtual string GetFieldMaximum(int index) {
      string result = ((EntryMetadata)client.GetEntries()[index]).GetMaximum();
      return result;
    }

    /// <summary>
    /// The offset is a long, so positions past the int range are returned whole.
    /// </summary>
    public virtual long GetFieldOffset(int index) {
      long result = ((EntryMetadata)client.GetEntries()[index]).GetOffset();
      return result;
    }

    /// <summary>
    /// Returns the flags as one int; this class does not split them into bits.
    /// </summary>
    public virtual int GetFieldFlags(int index) {
      int result = ((EntryMetadata)client.GetEntries()[index]).GetFlags();
      return result;
    }

    /// <summary>
    /// Status text reads the client's search categories, and SetStatusText writes the same member.
    /// </summary>
    public virtual string GetStatusText() {
      string result = client.GetSearchCategories();
      return result;
    }

    public virtual void SetStatusText(string value) {
      try {
        client.SetSearchCategories(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The preamble reads and writes the client's search extensions.
    /// </summary>
    public virtual string GetPreamble() {
      string result = client.GetSearchExtensions();
      return result;
    }

    public virtual void SetPreamble(string value) {
      try {
        client.SetSearchExtensions(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the client's search mode code; GetEncodingKindName names it.
    /// </summary>
    public virtual int GetEncodingKind() {
      int result = client.GetSearchMode();
      return result;
    }

    /// <summary>
    /// Two codes exist: 0 is "ACTIVE" and 1 is "DELETED"; any other search mode throws and is
    /// rethrown as ClientException.
    /// </summary>
    public virtual string GetEncodingKindName() {
      try {
        int current = this.GetEncodingKind();
        int selector = current;
        switch(selector) {
          case 0:
            return "ACTIVE";
          case 1:
            return "DELETED";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetEncodingKind(int value) {
      try {
        client.SetSearchMode(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// "deleted" upper-cases to "DELETED" and sets search mode 1; null is refused before ToUpper is
    /// reached.
    /// </summary>
    public virtual void SetEncodingKind(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        if (upper != null) {
          switch(upper) {
            case "ACTIVE":
              SetEncodingKind(0);
              return;
            case "DELETED":
              SetEncodingKind(1);
              return;
          }
        }
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The encoding label reads and writes the client's search cursor.
    /// </summary>
    public virtual string GetEncodingLabel() {
      string result = client.GetSearchCursor();
      return result;
    }

    public virtual void SetEncodingLabel(string value) {
      try {
        client.SetSearchCursor(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The verify flag reads and writes the client's filename-only search setting.
    /// </summary>
    public virtual bool GetVerifyFlag() {
      bool result = client.GetSearchFilenameOnly();
      return result;
    }

    public virtual void SetVerifyFlag(bool value) {
      try {
        client.SetSearchFilenameOnly(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The archive name reads and writes the client's shared links cursor.
    /// </summary>
    public virtual string GetArchiveName() {
      string result = client.GetSharedLinksCursor();
      return result;
    }

    public virtual void SetArchiveName(string value) {
      try {
        client.SetSharedLinksCursor(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Shared link accessors index client.GetSharedLinks() and cast to SharedLinkInfo, reading the
    /// list again on each call; the getters wrap no exceptions.
    /// </summary>
    public virtual bool IsItemActive(int index) {
      bool result = ((SharedLinkInfo)client.GetSharedLinks()[index]).IsActive();
      return result;
    }

    public virtual string GetItemPath(int index) {
      string result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetPath();
      return result;
    }

    public virtual string GetItemOwner(int index) {
      string result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetOwner();
      return result;
    }

    public virtual string GetItemGroup(int index) {
      string result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetGroup();
      return result;
    }

    public virtual string GetItemMode(int index) {
      string result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetMode();
      return result;
    }

    /// <summary>
    /// Returns the index field stored on the item; the index argument only chooses the list
    /// position it is read from.
    /// </summary>
    public virtual int GetItemIndex(int index) {
      int result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetIndex();
      return result;
    }

    public virtual string GetItemTag(int index) {
      string result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetTag();
      return result;
    }

    public virtual int GetItemStatus(int index) {
      int result = ((SharedLinkInfo)client.GetSharedLinks()[index]).GetStatus();
      return result;
    }

    /// <summary>
    /// AddKeyMaterial overloads build a new KeyMaterial and pass it to SetKeystore. Byte array
    /// arguments are cloned first, so the caller can reuse or clear its array afterwards without
    /// changing what goes to the keystore; a null array stays null.
    /// </summary>
    public virtual void AddKeyMaterial() {
      try {
        client.SetKeystore(new KeyMaterial());
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(string encoded) {
      try {
        client.SetKeystore(new KeyMaterial(encoded));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(byte[] encoded) {
      try {
        // Clone on a byte array copies each element, as bytes are value types, so the copy shares
        // nothing with the caller's array.
        client.SetKeystore(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// storeType, store, password and subject are passed to the KeyMaterial constructor in that
    /// order, with no checks in this method.
    /// </summary>
    public virtual void AddKeyMaterial(int storeType, string store, string password, string subject) {
      try {
        client.SetKeystore(new KeyMaterial(storeType, store, password, subject));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(int storeType, string store, string password, string subject, string configuration) {
      try {
        client.SetKeystore(new KeyMaterial(storeType, store, password, subject, configuration));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(int storeType, string store, string password, byte[] encoded) {
      try {
        client.SetKeystore(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(int storeType, byte[] store, string password, string subject) {
      try {
        client.SetKeystore(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(int storeType, byte[] store, string password, string subject, string configuration) {
      try {
        client.SetKeystore(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, configuration));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddKeyMaterial(int storeType, byte[] store, string password, byte[] encoded) {
      try {
        // The two arrays are cloned separately, each with its own null check, so one can be null
        // while the other is copied.
        client.SetKeystore(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reports whether GetKeystore() returns null; the keystore accessors below dereference it
    /// directly and throw NullReferenceException when there is none.
    /// </summary>
    public virtual bool IsKeystoreMissing() {
      try {
        bool result = client.GetKeystore() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeystorePath() {
      string result = client.GetKeystore().GetPath();
      return result;
    }

    /// <summary>
    /// Returns whatever GetData gives back; this method makes no copy.
    /// </summary>
    public virtual byte[] GetKeystoreData() {
      byte[] result = client.GetKeystore().GetData();
      return result;
    }

    /// <summary>
    /// Clones value before storing, so later edits to the caller's array do not reach the keystore;
    /// null is passed as null.
    /// </summary>
    public virtual void SetKeystoreData(byte[] value) {
      try {
        client.GetKeystore().SetData(value != null ? (byte[])value.Clone() : null);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Stores the array ByteConverter.CopySegment builds from the given range of value.
    /// </summary>
    public virtual void SetKeystoreData(byte[] value, int offset, int length) {
      try {
        client.GetKeystore().SetData(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Converts the string with ByteConverter.FromString before storing; the conversion rule is in
    /// ByteConverter.
    /// </summary>
    public virtual void SetKeystoreData(string value) {
      try {
        client.GetKeystore().SetData(ByteConverter.FromString(value));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// There is no password setter here; in this class the password is supplied only through the
    /// AddKeyMaterial overloads.
    /// </summary>
    public virtual string GetKeystorePassword() {
      string result = client.GetKeystore().GetPassword();
      return result;
    }

    public virtual string GetKeystoreAlias() {
      string result = client.GetKeystore().GetAlias();
      return result;
    }

    public virtual void SetKeystoreAlias(string value) {
      try {
        client.GetKeystore().SetAlias(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeystoreSubject() {
      string result = client.GetKeystore().GetSubject();
      return result;
    }

    public virtual string GetKeystoreIssuer() {
      string result = client.GetKeystore().GetIssuer();
      return result;
    }

    public virtual string GetKeystoreSerial() {
      string result = client.GetKeystore().GetSerial();
      return result;
    }

    public virtual string GetKeystoreThumbprint() {
      string result = client.GetKeystore().GetThumbprint();
      return result;
    }

    public virtual string GetKeystoreFriendlyName() {
      string result = client.GetKeystore().GetFriendlyName();
      return result;
    }

    public virtual bool IsKeystoreLocked() {
      bool result = client.GetKeystore().IsLocked();
      return result;
    }

    public virtual string GetKeystoreUsage() {
      string result = client.GetKeystore().GetUsage();
      return result;
    }

    public virtual string GetKeystoreNotBefore() {
      string result = client.GetKeystore().GetNotBefore();
      return result;
    }

    public virtual string GetKeystoreNotAfter() {
      string result = client.GetKeystore().GetNotAfter();
      return result;
    }

    public virtual void SetKeystoreUsage(string value) {
      try {
        client.GetKeystore().SetUsage(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetKeystoreVersion() {
      int result = client.GetKeystore().GetVersion();
      return result;
    }

    public virtual string GetKeystoreProvider() {
      string result = client.GetKeystore().GetProvider();
      return result;
    }

    public virtual string GetKeystoreContainer() {
      string result = client.GetKeystore().GetContainer();
      return result;
    }

    public virtual byte[] GetKeystoreRaw() {
      byte[] result = client.GetKeystore().GetRaw();
      return result;
    }

    /// <summary>
    /// Same copy rule as SetKeystoreData: the array is cloned and null is passed as null.
    /// </summary>
    public virtual void SetKeystoreRaw(byte[] value) {
      try {
        client.GetKeystore().SetRaw(value != null ? (byte[])value.Clone() : null);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Stores the CopySegment result for the given offset and length as the raw value.
    /// </summary>
    public virtual void SetKeystoreRaw(byte[] value, int offset, int length) {
      try {
        client.GetKeystore().SetRaw(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetKeystoreRaw(string value) {
      try {
        client.GetKeystore().SetRaw(ByteConverter.FromString(value));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeystoreCommonName() {
      string result = client.GetKeystore().GetCommonName();
      return result;
    }

    public virtual void SetKeystoreCommonName(string value) {
      try {
        client.GetKeystore().SetCommonName(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the keystore format code; GetKeystoreFormatName names it.
    /// </summary>
    public virtual int GetKeystoreFormat() {
      int result = client.GetKeystore().GetFormat();
      return result;
    }

    /// <summary>
    /// Format codes 0 to 23 are named in order from "USER" to "PKCS11", and 99 is "AUTO"; codes 24
    /// to 98, say 50, have no name and throw. The same table appears for the trust and signing
    /// stores, so a change to one belongs in all three and in the three string setters.
    /// </summary>
    public virtual string GetKeystoreFormatName() {
      try {
        int current = GetKeystoreFormat();
        int selector = current;
        switch(selector) {
          case 0:
            return "USER";
          case 1:
            return "MACHINE";
          case 2:
            return "PFXFILE";
          case 3:
            return "PFXBLOB";
          case 4:
            return "JKSFILE";
          case 5:
            return "JKSBLOB";
          case 6:
            return "PEMKEY_FILE";
          case 7:
            return "PEMKEY_BLOB";
          case 8:
            return "PUBLIC_KEY_FILE";
          case 9:
            return "PUBLIC_KEY_BLOB";
          case 10:
            return "SSHPUBLIC_KEY_BLOB";
          case 11:
            return "P7BFILE";
          case 12:
            return "P7BBLOB";
          case 13:
            return "SSHPUBLIC_KEY_FILE";
          case 14:
            return "PPKFILE";
          case 15:
            return "PPKBLOB";
          case 16:
            return "XMLFILE";
          case 17:
            return "XMLBLOB";
          case 18:
            return "JWKFILE";
          case 19:
            return "JWKBLOB";
          case 20:
            return "SECURITY_KEY";
          case 21:
            return "BCFKSFILE";
          case 22:
            return "BCFKSBLOB";
          case 23:
            return "PKCS11";
          case 99:
            return "AUTO";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetKeystoreFormat(int value) {
      try {
        client.GetKeystore().SetFormat(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Each known name calls the int overload, for instance "pemkey_blob" becomes "PEMKEY_BLOB" and
    /// sets 7, while "AUTO" sets 99; the method then ends normally.
    /// </summary>
    public virtual void SetKeystoreFormat(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        switch(value.ToUpper()) {
          case "USER":
            this.SetKeystoreFormat(0);
            break;
          case "MACHINE":
            this.SetKeystoreFormat(1);
            break;
          case "PFXFILE":
            this.SetKeystoreFormat(2);
            break;
          case "PFXBLOB":
            this.SetKeystoreFormat(3);
            break;
          case "JKSFILE":
            this.SetKeystoreFormat(4);
            break;
          case "JKSBLOB":
            this.SetKeystoreFormat(5);
            break;
          case "PEMKEY_FILE":
            this.SetKeystoreFormat(6);
            break;
          case "PEMKEY_BLOB":
            this.SetKeystoreFormat(7);
            break;
          case "PUBLIC_KEY_FILE":
            this.SetKeystoreFormat(8);
            break;
          case "PUBLIC_KEY_BLOB":
            this.SetKeystoreFormat(9);
            break;
          case "SSHPUBLIC_KEY_BLOB":
            this.SetKeystoreFormat(10);
            break;
          case "P7BFILE":
            this.SetKeystoreFormat(11);
            break;
          case "P7BBLOB":
            this.SetKeystoreFormat(12);
            break;
          case "SSHPUBLIC_KEY_FILE":
            this.SetKeystoreFormat(13);
            break;
          case "PPKFILE":
            this.SetKeystoreFormat(14);
            break;
          case "PPKBLOB":
            this.SetKeystoreFormat(15);
            break;
          case "XMLFILE":
            this.SetKeystoreFormat(16);
            break;
          case "XMLBLOB":
            this.SetKeystoreFormat(17);
            break;
          case "JWKFILE":
            this.SetKeystoreFormat(18);
            break;
          case "JWKBLOB":
            this.SetKeystoreFormat(19);
            break;
          case "SECURITY_KEY":
            this.SetKeystoreFormat(20);
            break;
          case "BCFKSFILE":
            this.SetKeystoreFormat(21);
            break;
          case "BCFKSBLOB":
            this.SetKeystoreFormat(22);
            break;
          case "PKCS11":
            this.SetKeystoreFormat(23);
            break;
          case "AUTO":
            this.SetKeystoreFormat(99);
            break;
          default:
            throw new EdiException("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeystoreHash() {
      string result = client.GetKeystore().GetHash();
      return result;
    }

    public virtual void SetKeystoreHash(string value) {
      try {
        client.GetKeystore().SetHash(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeystoreSecret() {
      string result = client.GetKeystore().GetSecret();
      return result;
    }

    public virtual string GetKeystoreSignature() {
      string result = client.GetKeystore().GetSignature();
      return result;
    }

    public virtual string GetKeystoreExtension() {
      string result = client.GetKeystore().GetExtension();
      return result;
    }

    public virtual string GetKeystoreComment() {
      string result = client.GetKeystore().GetComment();
      return result;
    }

    public virtual string GetKeystoreLabel() {
      string result = client.GetKeystore().GetLabel();
      return result;
    }

    public virtual void SetKeystoreLabel(string value) {
      try {
        client.GetKeystore().SetLabel(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The count is read and written on the keystore object as given, with no bounds check in this
    /// class.
    /// </summary>
    public virtual int GetKeystoreCount() {
      int result = client.GetKeystore().GetCount();
      return result;
    }

    public virtual void SetKeystoreCount(int value) {
      try {
        client.GetKeystore().SetCount(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetKeystoreOwner() {
      string result = client.GetKeystore().GetOwner();
      return result;
    }

    /// <summary>
    /// AddCertificateMaterial mirrors AddKeyMaterial with the same constructor shapes but passes
    /// the new KeyMaterial to SetTrustStore; byte arrays are cloned the same way.
    /// </summary>
    public virtual void AddCertificateMaterial() {
      try {
        client.SetTrustStore(new KeyMaterial());
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(string encoded) {
      try {
        client.SetTrustStore(new KeyMaterial(encoded));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(byte[] encoded) {
      try {
        client.SetTrustStore(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(int storeType, string store, string password, string subject) {
      try {
        client.SetTrustStore(new KeyMaterial(storeType, store, password, subject));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(int storeType, string store, string password, string subject, string configuration) {
      try {
        client.SetTrustStore(new KeyMaterial(storeType, store, password, subject, configuration));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(int storeType, string store, string password, byte[] encoded) {
      try {
        client.SetTrustStore(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(int storeType, byte[] store, string password, string subject) {
      try {
        client.SetTrustStore(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(int storeType, byte[] store, string password, string subject, string configuration) {
      try {
        client.SetTrustStore(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, configuration));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void AddCertificateMaterial(int storeType, byte[] store, string password, byte[] encoded) {
      try {
        // Both arrays are cloned independently before the trust store receives them.
        client.SetTrustStore(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reports whether GetTrustStore() returns null; the trust store accessors below dereference it
    /// without a check.
    /// </summary>
    public virtual bool IsTrustStoreMissing() {
      try {
        bool result = client.GetTrustStore() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStorePath() {
      string result = client.GetTrustStore().GetPath();
      return result;
    }

    public virtual byte[] GetTrustStoreData() {
      byte[] result = client.GetTrustStore().GetData();
      return result;
    }

    /// <summary>
    /// Clones value before storing, as the keystore setter does.
    /// </summary>
    public virtual void SetTrustStoreData(byte[] value) {
      try {
        client.GetTrustStore().SetData(value != null ? (byte[])value.Clone() : null);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Stores the CopySegment result for the given range on the trust store.
    /// </summary>
    public virtual void SetTrustStoreData(byte[] value, int offset, int length) {
      try {
        client.GetTrustStore().SetData(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Converts the string through ByteConverter.FromString, the same route the keystore and
    /// signing store setters use.
    /// </summary>
    public virtual void SetTrustStoreData(string value) {
      try {
        client.GetTrustStore().SetData(ByteConverter.FromString(value));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStorePassword() {
      string result = client.GetTrustStore().GetPassword();
      return result;
    }

    public virtual string GetTrustStoreAlias() {
      string result = client.GetTrustStore().GetAlias();
      return result;
    }

    public virtual void SetTrustStoreAlias(string value) {
      try {
        client.GetTrustStore().SetAlias(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStoreSubject() {
      string result = client.GetTrustStore().GetSubject();
      return result;
    }

    public virtual string GetTrustStoreIssuer() {
      string result = client.GetTrustStore().GetIssuer();
      return result;
    }

    public virtual string GetTrustStoreSerial() {
      string result = client.GetTrustStore().GetSerial();
      return result;
    }

    public virtual string GetTrustStoreThumbprint() {
      string result = client.GetTrustStore().GetThumbprint();
      return result;
    }

    public virtual string GetTrustStoreFriendlyName() {
      string result = client.GetTrustStore().GetFriendlyName();
      return result;
    }

    public virtual bool IsTrustStoreLocked() {
      bool result = client.GetTrustStore().IsLocked();
      return result;
    }

    public virtual string GetTrustStoreUsage() {
      string result = client.GetTrustStore().GetUsage();
      return result;
    }

    public virtual string GetTrustStoreNotBefore() {
      string result = client.GetTrustStore().GetNotBefore();
      return result;
    }

    public virtual string GetTrustStoreNotAfter() {
      string result = client.GetTrustStore().GetNotAfter();
      return result;
    }

    public virtual void SetTrustStoreUsage(string value) {
      try {
        client.GetTrustStore().SetUsage(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetTrustStoreVersion() {
      int result = client.GetTrustStore().GetVersion();
      return result;
    }

    public virtual string GetTrustStoreProvider() {
      string result = client.GetTrustStore().GetProvider();
      return result;
    }

    public virtual string GetTrustStoreContainer() {
      string result = client.GetTrustStore().GetContainer();
      return result;
    }

    public virtual byte[] GetTrustStoreRaw() {
      byte[] result = client.GetTrustStore().GetRaw();
      return result;
    }

    /// <summary>
    /// Clones the raw bytes before handing them to the trust store; null stays null.
    /// </summary>
    public virtual void SetTrustStoreRaw(byte[] value) {
      try {
        client.GetTrustStore().SetRaw(value != null ? (byte[])value.Clone() : null);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetTrustStoreRaw(byte[] value, int offset, int length) {
      try {
        client.GetTrustStore().SetRaw(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetTrustStoreRaw(string value) {
      try {
        client.GetTrustStore().SetRaw(ByteConverter.FromString(value));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStoreCommonName() {
      string result = client.GetTrustStore().GetCommonName();
      return result;
    }

    public virtual void SetTrustStoreCommonName(string value) {
      try {
        client.GetTrustStore().SetCommonName(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetTrustStoreFormat() {
      int result = client.GetTrustStore().GetFormat();
      return result;
    }

    /// <summary>
    /// Same code table as GetKeystoreFormatName, read from the trust store; for example 3 gives
    /// "PFXBLOB" and 99 gives "AUTO".
    /// </summary>
    public virtual string GetTrustStoreFormatName() {
      try {
        int current = GetTrustStoreFormat();
        int selector = current;
        switch(selector) {
          case 0:
            return "USER";
          case 1:
            return "MACHINE";
          case 2:
            return "PFXFILE";
          case 3:
            return "PFXBLOB";
          case 4:
            return "JKSFILE";
          case 5:
            return "JKSBLOB";
          case 6:
            return "PEMKEY_FILE";
          case 7:
            return "PEMKEY_BLOB";
          case 8:
            return "PUBLIC_KEY_FILE";
          case 9:
            return "PUBLIC_KEY_BLOB";
          case 10:
            return "SSHPUBLIC_KEY_BLOB";
          case 11:
            return "P7BFILE";
          case 12:
            return "P7BBLOB";
          case 13:
            return "SSHPUBLIC_KEY_FILE";
          case 14:
            return "PPKFILE";
          case 15:
            return "PPKBLOB";
          case 16:
            return "XMLFILE";
          case 17:
            return "XMLBLOB";
          case 18:
            return "JWKFILE";
          case 19:
            return "JWKBLOB";
          case 20:
            return "SECURITY_KEY";
          case 21:
            return "BCFKSFILE";
          case 22:
            return "BCFKSBLOB";
          case 23:
            return "PKCS11";
          case 99:
            return "AUTO";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetTrustStoreFormat(int value) {
      try {
        client.GetTrustStore().SetFormat(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// "jksfile" becomes "JKSFILE" and sets 4 on the trust store; an unknown name reaches default
    /// and throws.
    /// </summary>
    public virtual void SetTrustStoreFormat(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        switch(value.ToUpper()) {
          case "USER":
            SetTrustStoreFormat(0);
            break;
          case "MACHINE":
            SetTrustStoreFormat(1);
            break;
          case "PFXFILE":
            SetTrustStoreFormat(2);
            break;
          case "PFXBLOB":
            SetTrustStoreFormat(3);
            break;
          case "JKSFILE":
            SetTrustStoreFormat(4);
            break;
          case "JKSBLOB":
            SetTrustStoreFormat(5);
            break;
          case "PEMKEY_FILE":
            SetTrustStoreFormat(6);
            break;
          case "PEMKEY_BLOB":
            SetTrustStoreFormat(7);
            break;
          case "PUBLIC_KEY_FILE":
            SetTrustStoreFormat(8);
            break;
          case "PUBLIC_KEY_BLOB":
            SetTrustStoreFormat(9);
            break;
          case "SSHPUBLIC_KEY_BLOB":
            SetTrustStoreFormat(10);
            break;
          case "P7BFILE":
            SetTrustStoreFormat(11);
            break;
          case "P7BBLOB":
            SetTrustStoreFormat(12);
            break;
          case "SSHPUBLIC_KEY_FILE":
            SetTrustStoreFormat(13);
            break;
          case "PPKFILE":
            SetTrustStoreFormat(14);
            break;
          case "PPKBLOB":
            SetTrustStoreFormat(15);
            break;
          case "XMLFILE":
            SetTrustStoreFormat(16);
            break;
          case "XMLBLOB":
            SetTrustStoreFormat(17);
            break;
          case "JWKFILE":
            SetTrustStoreFormat(18);
            break;
          case "JWKBLOB":
            SetTrustStoreFormat(19);
            break;
          case "SECURITY_KEY":
            SetTrustStoreFormat(20);
            break;
          case "BCFKSFILE":
            SetTrustStoreFormat(21);
            break;
          case "BCFKSBLOB":
            SetTrustStoreFormat(22);
            break;
          case "PKCS11":
            SetTrustStoreFormat(23);
            break;
          case "AUTO":
            SetTrustStoreFormat(99);
            break;
          default:
            throw new EdiException("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStoreHash() {
      string result = client.GetTrustStore().GetHash();
      return result;
    }

    public virtual void SetTrustStoreHash(string value) {
      try {
        client.GetTrustStore().SetHash(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStoreSecret() {
      string result = client.GetTrustStore().GetSecret();
      return result;
    }

    public virtual string GetTrustStoreSignature() {
      string result = client.GetTrustStore().GetSignature();
      return result;
    }

    public virtual string GetTrustStoreExtension() {
      string result = client.GetTrustStore().GetExtension();
      return result;
    }

    public virtual string GetTrustStoreComment() {
      string result = client.GetTrustStore().GetComment();
      return result;
    }

    public virtual string GetTrustStoreLabel() {
      string result = client.GetTrustStore().GetLabel();
      return result;
    }

    public virtual void SetTrustStoreLabel(string value) {
      try {
        client.GetTrustStore().SetLabel(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetTrustStoreCount() {
      int result = client.GetTrustStore().GetCount();
      return result;
    }

    /// <summary>
    /// The count is written to the trust store as given, with no bounds check here.
    /// </summary>
    public virtual void SetTrustStoreCount(int value) {
      try {
        client.GetTrustStore().SetCount(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetTrustStoreOwner() {
      string result = client.GetTrustStore().GetOwner();
      return result;
    }

    /// <summary>
    /// Reads the SSL provider code, 0 after construction.
    /// </summary>
    public virtual int GetSslProvider() {
      int result = client.GetSslProvider();
      return result;
    }

    /// <summary>
    /// Codes 0 to 2 are "AUTOMATIC", "PLATFORM" and "INTERNAL"; any other value throws and is
    /// rethrown as ClientException.
    /// </summary>
    public virtual string GetSslProviderName() {
      try {
        int current = this.GetSslProvider();
        int selector = current;
        switch(selector) {
          case 0:
            return "AUTOMATIC";
          case 1:
            return "PLATFORM";
          case 2:
            return "INTERNAL";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetSslProvider(int value) {
      try {
        client.SetSslProvider(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// "Platform" upper-cases to "PLATFORM" and sets 1; null is refused before ToUpper runs.
    /// </summary>
    public virtual void SetSslProvider(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        string upper = value.ToUpper();
        if (upper != null) {
          switch(upper) {
            case "AUTOMATIC":
              this.SetSslProvider(0);
              return;
            case "PLATFORM":
              this.SetSslProvider(1);
              return;
            case "INTERNAL":
              this.SetSslProvider(2);
              return;
          }
        }
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reports whether GetSigningStore() returns null; the signing store accessors below
    /// dereference it directly.
    /// </summary>
    public virtual bool IsSigningStoreMissing() {
      try {
        bool result = client.GetSigningStore() == null;
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStorePath() {
      string result = client.GetSigningStore().GetPath();
      return result;
    }

    public virtual byte[] GetSigningStoreData() {
      byte[] result = client.GetSigningStore().GetData();
      return result;
    }

    /// <summary>
    /// Stores a clone of value on the signing store, so later edits to the caller's array do not
    /// reach it.
    /// </summary>
    public virtual void SetSigningStoreData(byte[] value) {
      try {
        client.GetSigningStore().SetData(value != null ? (byte[])value.Clone() : null);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Stores the CopySegment result for the given range on the signing store.
    /// </summary>
    public virtual void SetSigningStoreData(byte[] value, int offset, int length) {
      try {
        client.GetSigningStore().SetData(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetSigningStoreData(string value) {
      try {
        client.GetSigningStore().SetData(ByteConverter.FromString(value));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStorePassword() {
      string result = client.GetSigningStore().GetPassword();
      return result;
    }

    public virtual string GetSigningStoreAlias() {
      string result = client.GetSigningStore().GetAlias();
      return result;
    }

    public virtual void SetSigningStoreAlias(string value) {
      try {
        client.GetSigningStore().SetAlias(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStoreSubject() {
      string result = client.GetSigningStore().GetSubject();
      return result;
    }

    public virtual string GetSigningStoreIssuer() {
      string result = client.GetSigningStore().GetIssuer();
      return result;
    }

    public virtual string GetSigningStoreSerial() {
      string result = client.GetSigningStore().GetSerial();
      return result;
    }

    public virtual string GetSigningStoreThumbprint() {
      string result = client.GetSigningStore().GetThumbprint();
      return result;
    }

    public virtual string GetSigningStoreFriendlyName() {
      string result = client.GetSigningStore().GetFriendlyName();
      return result;
    }

    public virtual bool IsSigningStoreLocked() {
      bool result = client.GetSigningStore().IsLocked();
      return result;
    }

    public virtual string GetSigningStoreUsage() {
      string result = client.GetSigningStore().GetUsage();
      return result;
    }

    public virtual string GetSigningStoreNotBefore() {
      string result = client.GetSigningStore().GetNotBefore();
      return result;
    }

    public virtual string GetSigningStoreNotAfter() {
      string result = client.GetSigningStore().GetNotAfter();
      return result;
    }

    public virtual void SetSigningStoreUsage(string value) {
      try {
        client.GetSigningStore().SetUsage(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetSigningStoreVersion() {
      int result = client.GetSigningStore().GetVersion();
      return result;
    }

    public virtual string GetSigningStoreProvider() {
      string result = client.GetSigningStore().GetProvider();
      return result;
    }

    public virtual string GetSigningStoreContainer() {
      string result = client.GetSigningStore().GetContainer();
      return result;
    }

    public virtual byte[] GetSigningStoreRaw() {
      byte[] result = client.GetSigningStore().GetRaw();
      return result;
    }

    /// <summary>
    /// Clones the raw bytes before storing them on the signing store.
    /// </summary>
    public virtual void SetSigningStoreRaw(byte[] value) {
      try {
        client.GetSigningStore().SetRaw(value != null ? (byte[])value.Clone() : null);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetSigningStoreRaw(byte[] value, int offset, int length) {
      try {
        client.GetSigningStore().SetRaw(ByteConverter.CopySegment(value, offset, length));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetSigningStoreRaw(string value) {
      try {
        client.GetSigningStore().SetRaw(ByteConverter.FromString(value));
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStoreCommonName() {
      string result = client.GetSigningStore().GetCommonName();
      return result;
    }

    public virtual void SetSigningStoreCommonName(string value) {
      try {
        client.GetSigningStore().SetCommonName(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetSigningStoreFormat() {
      int result = client.GetSigningStore().GetFormat();
      return result;
    }

    /// <summary>
    /// Third copy of the store format table, here for the signing store: 23 gives "PKCS11", 99
    /// gives "AUTO", and 30 throws.
    /// </summary>
    public virtual string GetSigningStoreFormatName() {
      try {
        int current = GetSigningStoreFormat();
        int selector = current;
        switch(selector) {
          case 0:
            return "USER";
          case 1:
            return "MACHINE";
          case 2:
            return "PFXFILE";
          case 3:
            return "PFXBLOB";
          case 4:
            return "JKSFILE";
          case 5:
            return "JKSBLOB";
          case 6:
            return "PEMKEY_FILE";
          case 7:
            return "PEMKEY_BLOB";
          case 8:
            return "PUBLIC_KEY_FILE";
          case 9:
            return "PUBLIC_KEY_BLOB";
          case 10:
            return "SSHPUBLIC_KEY_BLOB";
          case 11:
            return "P7BFILE";
          case 12:
            return "P7BBLOB";
          case 13:
            return "SSHPUBLIC_KEY_FILE";
          case 14:
            return "PPKFILE";
          case 15:
            return "PPKBLOB";
          case 16:
            return "XMLFILE";
          case 17:
            return "XMLBLOB";
          case 18:
            return "JWKFILE";
          case 19:
            return "JWKBLOB";
          case 20:
            return "SECURITY_KEY";
          case 21:
            return "BCFKSFILE";
          case 22:
            return "BCFKSBLOB";
          case 23:
            return "PKCS11";
          case 99:
            return "AUTO";
          default:
            throw new EdiException("The Enum value '" + current + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void SetSigningStoreFormat(int value) {
      try {
        client.GetSigningStore().SetFormat(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// "auto" becomes "AUTO" and sets 99; a name outside the table, such as "PEM", reaches default
    /// and throws.
    /// </summary>
    public virtual void SetSigningStoreFormat(string value) {
      try {
        bool hasValue = !(value == null);
        if (!hasValue) {
          throw new EdiException("The Enum string value can't be null.");
        }
        switch(value.ToUpper()) {
          case "USER":
            SetSigningStoreFormat(0);
            break;
          case "MACHINE":
            SetSigningStoreFormat(1);
            break;
          case "PFXFILE":
            SetSigningStoreFormat(2);
            break;
          case "PFXBLOB":
            SetSigningStoreFormat(3);
            break;
          case "JKSFILE":
            SetSigningStoreFormat(4);
            break;
          case "JKSBLOB":
            SetSigningStoreFormat(5);
            break;
          case "PEMKEY_FILE":
            SetSigningStoreFormat(6);
            break;
          case "PEMKEY_BLOB":
            SetSigningStoreFormat(7);
            break;
          case "PUBLIC_KEY_FILE":
            SetSigningStoreFormat(8);
            break;
          case "PUBLIC_KEY_BLOB":
            SetSigningStoreFormat(9);
            break;
          case "SSHPUBLIC_KEY_BLOB":
            SetSigningStoreFormat(10);
            break;
          case "P7BFILE":
            SetSigningStoreFormat(11);
            break;
          case "P7BBLOB":
            SetSigningStoreFormat(12);
            break;
          case "SSHPUBLIC_KEY_FILE":
            SetSigningStoreFormat(13);
            break;
          case "PPKFILE":
            SetSigningStoreFormat(14);
            break;
          case "PPKBLOB":
            SetSigningStoreFormat(15);
            break;
          case "XMLFILE":
            SetSigningStoreFormat(16);
            break;
          case "XMLBLOB":
            SetSigningStoreFormat(17);
            break;
          case "JWKFILE":
            SetSigningStoreFormat(18);
            break;
          case "JWKBLOB":
            SetSigningStoreFormat(19);
            break;
          case "SECURITY_KEY":
            SetSigningStoreFormat(20);
            break;
          case "BCFKSFILE":
            SetSigningStoreFormat(21);
            break;
          case "BCFKSBLOB":
            SetSigningStoreFormat(22);
            break;
          case "PKCS11":
            SetSigningStoreFormat(23);
            break;
          case "AUTO":
            SetSigningStoreFormat(99);
            break;
          default:
            throw new EdiException("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStoreHash() {
      string result = client.GetSigningStore().GetHash();
      return result;
    }

    public virtual void SetSigningStoreHash(string value) {
      try {
        client.GetSigningStore().SetHash(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStoreSecret() {
      string result = client.GetSigningStore().GetSecret();
      return result;
    }

    public virtual string GetSigningStoreSignature() {
      string result = client.GetSigningStore().GetSignature();
      return result;
    }

    public virtual string GetSigningStoreExtension() {
      string result = client.GetSigningStore().GetExtension();
      return result;
    }

    public virtual string GetSigningStoreComment() {
      string result = client.GetSigningStore().GetComment();
      return result;
    }

    public virtual string GetSigningStoreLabel() {
      string result = client.GetSigningStore().GetLabel();
      return result;
    }

    public virtual void SetSigningStoreLabel(string value) {
      try {
        client.GetSigningStore().SetLabel(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int GetSigningStoreCount() {
      int result = client.GetSigningStore().GetCount();
      return result;
    }

    /// <summary>
    /// The count goes to the signing store unchanged.
    /// </summary>
    public virtual void SetSigningStoreCount(int value) {
      try {
        client.GetSigningStore().SetCount(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSigningStoreOwner() {
      string result = client.GetSigningStore().GetOwner();
      return result;
    }

    /// <summary>
    /// The timeout is a long passed straight through; no unit conversion is done here.
    /// </summary>
    public virtual long GetTimeout() {
      long result = client.GetTimeout();
      return result;
    }

    public virtual void SetTimeout(long value) {
      try {
        client.SetTimeout(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The retry limit, 60 after construction.
    /// </summary>
    public virtual int GetMaxRetries() {
      int result = client.GetMaxRetries();
      return result;
    }

    public virtual void SetMaxRetries(int value) {
      try {
        client.SetMaxRetries(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Reads client.GetUploadSessionId(), and SetUserAgent writes SetUploadSessionId, so this pair
    /// reaches the same client member.
    /// </summary>
    public virtual string GetUserAgent() {
      string result = client.GetUploadSessionId();
      return result;
    }

    public virtual void SetUserAgent(string value) {
      try {
        client.SetUploadSessionId(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool IsKeepAlive() {
      bool result = client.IsKeepAlive();
      return result;
    }

    /// <summary>
    /// Sets the keep-alive flag on the client; wrapped like the other setters.
    /// </summary>
    public virtual void SetKeepAlive(bool value) {
      try {
        client.SetKeepAlive(value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Passes name and value to client.AddCustomHeader without checking either for null here.
    /// </summary>
    public virtual void AddCustomHeader(string name, string value) {
      try {
        client.AddCustomHeader(name, value);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.RefreshAccessToken(); this method does nothing else.
    /// </summary>
    public virtual void Connect() {
      try {
        client.RefreshAccessToken();
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Casts the client to EngineInfoProvider to reach Disconnect; the cast throws
    /// InvalidCastException if the object is not one, which the EdiException catch does not handle.
    /// </summary>
    public virtual void Disconnect() {
      try {
        ((EngineInfoProvider) client).Disconnect();
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the string client.Config gives for setting, with failures rethrown as
    /// ClientException.
    /// </summary>
    public virtual string FetchText(string setting) {
      try {
        string result = client.Config(setting);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns what client.CopyItem(source, destination) returns.
    /// </summary>
    public virtual string ConvertText(string source, string destination) {
      try {
        string result = client.CopyItem(source, destination);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.CreateFolder(path) and returns its result.
    /// </summary>
    public virtual string ListEntries(string path) {
      try {
        string result = client.CreateFolder(path);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.CreateSharedLink(path) and returns its result.
    /// </summary>
    public virtual string ReadEntry(string path) {
      try {
        string result = client.CreateSharedLink(path);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.DeleteItem(path); there is no return value.
    /// </summary>
    public virtual void RemoveEntry(string path) {
      try {
        client.DeleteItem(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.DownloadItem(path) and returns nothing, so any outcome shows only through the
    /// client's state or the callbacks relayed below.
    /// </summary>
    public virtual void RenameEntry(string path) {
      try {
        client.DownloadItem(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.LoadAccountDetails(); the account getters above read GetAccountInfo(), and
    /// IsSessionMissing tells whether that object is present.
    /// </summary>
    public virtual void Flush() {
      try {
        client.LoadAccountDetails();
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.GetLatestCursor(path) and discards nothing, since this method returns no value
    /// of its own.
    /// </summary>
    public virtual void CreateEntry(string path) {
      try {
        client.GetLatestCursor(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.GetMetadata(path); the method itself returns nothing.
    /// </summary>
    public virtual void OpenEntry(string path) {
      try {
        client.GetMetadata(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.Interrupt(); it does not release the client, which only Dispose does.
    /// </summary>
    public virtual void Close() {
      try {
        client.Interrupt();
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.ListFolderContents(path).
    /// </summary>
    public virtual void MoveEntry(string path) {
      try {
        client.ListFolderContents(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.ListFolderNext(cursor), passing the cursor text unchanged.
    /// </summary>
    public virtual void CopyEntry(string cursor) {
      try {
        client.ListFolderNext(cursor);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.ListRevisions(path).
    /// </summary>
    public virtual void DeleteEntry(string path) {
      try {
        client.ListRevisions(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.ListSharedLinks(path); the shared link accessors above read the client's list
    /// by index.
    /// </summary>
    public virtual void QueryEntry(string path) {
      try {
        client.ListSharedLinks(path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.MoveItem(source, destination) and returns nothing.
    /// </summary>
    public virtual void AppendText(string source, string destination) {
      try {
        client.MoveItem(source, destination);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.ResetWriter(); failures come back as ClientException.
    /// </summary>
    public virtual void Commit() {
      try {
        client.ResetWriter();
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the string from client.RestoreRevision(path, revision).
    /// </summary>
    public virtual string ReplaceText(string path, string revision) {
      try {
        string result = client.RestoreRevision(path, revision);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.RevokeSharedLink(url).
    /// </summary>
    public virtual void LockEntry(string url) {
      try {
        client.RevokeSharedLink(url);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Calls client.SearchFiles with query first and path second.
    /// </summary>
    public virtual void WriteText(string query, string path) {
      try {
        client.SearchFiles(query, path);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Forwards method, url and body unchanged to client.SendRequest.
    /// </summary>
    public virtual void WriteRecord(string method, string url, string body) {
      try {
        client.SendRequest(method, url, body);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The cast through object compiles for any Stream, but at run time it succeeds only when the
    /// object is a NativeStream or derived from one; otherwise InvalidCastException is thrown and
    /// not converted, as the catch handles only EdiException. A null stream casts to null without
    /// error.
    /// </summary>
    public virtual void UploadStream(System.IO.Stream stream) {
      try {
        client.SetUploadStream((NativeStream)(object) stream);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Same cast rule as UploadStream, applied to the download stream.
    /// </summary>
    public virtual void DownloadStream(System.IO.Stream stream) {
      try {
        client.SetDownloadStream((NativeStream)(object) stream);
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Returns the string client.UploadFile(path) gives back.
    /// </summary>
    public virtual string ReadChecksum(string path) {
      try {
        string result = client.UploadFile(path);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Passes timeout to client.WaitForChanges and returns its bool result.
    /// </summary>
    public virtual bool IsSupported(int timeout) {
      try {
        bool result = client.WaitForChanges(timeout);
        return result;
      }
      catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }
    /// <summary>
    /// Callback relays: each tests the sink and forwards its arguments unchanged, so with no sink
    /// the event is dropped. None has a try block, so an exception thrown by the sink travels back
    /// into the client that raised the callback.
    /// </summary>
    public virtual void OnCode(int code) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnCode(code);
      }
    }
    /// <summary>
    /// Forwards the level and message as given; this class does no filtering by level.
    /// </summary>
    public virtual void OnLog(int level, string message) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnLog(level, message);
      }
    }
    /// <summary>
    /// cancel is an array, so when the sink writes to one of its elements, the client that passed
    /// it in sees the change after this returns.
    /// </summary>
    public virtual void OnRange(int start, int end, bool[] cancel) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnRange(start, end, cancel);
      }
    }
    /// <summary>
    /// Name and value pairs are forwarded one per call, unchanged.
    /// </summary>
    public virtual void OnInfo(string name, string value) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnInfo(name, value);
      }
    }
    /// <summary>
    /// Forwards the code, description and source without turning them into an exception.
    /// </summary>
    public virtual void OnWarning(int code, string description, string source) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnWarning(code, description, source);
      }
    }
    /// <summary>
    /// Forwards the four progress values as given; percentDone is not recomputed from
    /// bytesTransferred and totalBytes here.
    /// </summary>
    public virtual void OnTransfer(int direction, long bytesTransferred, long totalBytes, int percentDone) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnTransfer(direction, bytesTransferred, totalBytes, percentDone);
      }
    }
    /// <summary>
    /// The ten values pass through in the same order the sink's OnResult takes them.
    /// </summary>
    public virtual void OnResult(string id, string name, string path, int kind, string revision, long size, int mode, string modifiedTime, string contentHash, bool flag) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnResult(id, name, path, kind, revision, size, mode, modifiedTime, contentHash, flag);
      }
    }
    /// <summary>
    /// The seven values are forwarded unchanged to the sink's OnAuthorization.
    /// </summary>
    public virtual void OnAuthorization(string url, string id, string name, string path, int visibility, int access, string expires) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnAuthorization(url, id, name, path, visibility, access, expires);
      }
    }
    /// <summary>
    /// data and cancel are passed by reference, not copied, so the sink sees the client's array and
    /// its writes to cancel reach the client.
    /// </summary>
    public virtual void OnPayload(byte[] data, string name, string path, string kind, bool[] cancel) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnPayload(data, name, path, kind, cancel);
      }
    }
    /// <summary>
    /// Forwards the message text as is.
    /// </summary>
    public virtual void OnNotice(string message) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnNotice(message);
      }
    }
    /// <summary>
    /// Forwards the state code as is; no name mapping is applied here.
    /// </summary>
    public virtual void OnStateChanged(int state) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnStateChanged(state);
      }
    }
    /// <summary>
    /// data goes to the sink without a copy; offset and length are forwarded as given, not applied
    /// to data here.
    /// </summary>
    public virtual void OnDataBlock(int direction, long offset, int length, byte[] data) {
      bool noSink = events == null;
      if (!noSink) {
        events.OnDataBlock(direction, offset, length, data);
      }
    }
  }
}
