/*
 * Wraps a ProtocolClient, kept in mObj, behind an API of setters and commands for a remote storage
 * connection. The constructor builds mObj and applies defaults. The setters and commands forward
 * to mObj, or to the object from Vk() for proxy settings and the one from ut() for authentication
 * settings, and the wrapped ones turn an ArchiveException into a ClientException. The ByName
 * methods map case-insensitive names to integer codes and reuse the numeric setters. The Raise
 * methods pass events on to the optional IStorageCallbacks.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;


namespace BigQueryConnector {
internal partial class StorageClient : IConnectionSettings, IProxySettings, ISecuritySettings, IStatusSink, IDisposable {
  /// <summary>
  /// Optional event receiver; while it is null, every Raise method does nothing. It can be replaced
  /// at any time through SetCallbacks.
  /// </summary>
  private IStorageCallbacks remoteEventNotifier = null;

  public StorageClient()
    : this((IStorageCallbacks)null)
  {
  }

  public StorageClient(IStorageCallbacks remoteEventNotifier)
    : this(remoteEventNotifier, null)
  {
  }

  public StorageClient(IStorageCallbacks remoteEventNotifier, object owner)
  {
    // Cleared first so that, if the ProtocolClient constructor throws, mObj is left null and
    // Dispose skips it.
    mObj = null;
    this.remoteEventNotifier = null;
    this.remoteEventNotifier = remoteEventNotifier;

    // An ArchiveException during setup is caught and not rethrown, so construction still returns,
    // but any defaults after the failing call are not applied.
    try {
      // When no owner is given, this client is also passed as the owner.
      mObj = new ProtocolClient(this, (owner != null ? owner : this));
      // These are the same calls SetServer, SetPort and SetUserName make, so the server and user
      // start empty and the port starts at 0.
      mObj.O("");
      mObj.G(Convert.ToInt32(0));
      mObj.s("");
      mObj.y(Convert.ToInt32(0));


      // Same call as SetMaxRetries, so retries default to 0.
      mObj.ur(Convert.ToInt32(0));
      mObj.U("");
      ((IServerConfig)mObj).m(false);
      // Same call as SetRegion, so the region defaults to us-east-1; the Vs call below, which
      // SetEndpoint also uses, leaves the endpoint empty.
      mObj.VG("us-east-1");

      mObj.Vs("");
      mObj.WI(Convert.ToInt32(0));

      // Same call as SetConnectTimeout, so the connect timeout defaults to 60.
      mObj.VC(Convert.ToInt32(60));
    } catch (ArchiveException e) {
    }
  }

  public void Dispose()
  {
    // The null check makes a second Dispose a no-op. Every other method uses mObj without a check,
    // so none of them may be called after Dispose.
    if (mObj != null) {
      mObj.Dispose();
      mObj = null;
    }
  }

  public void SetCallbacks(IStorageCallbacks remoteEventNotifier)
  {
    // Null is allowed and silences all events from then on.
    this.remoteEventNotifier = remoteEventNotifier;
  }

  public void SetServer(String value)
  {
    try {
      // This is the pattern every wrapped call here follows: an ArchiveException does not escape
      // as it is but is wrapped in a new ClientException built from it.
      mObj.O(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetPort(int value)
  {
    try {
      mObj.G(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetUserName(String value)
  {
    try {
      mObj.s(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void ResetSession()
  {
    try {
      // Sends a new ReconnectRequest through mObj.cs; Disconnect does the same with a
      // DisconnectRequest through Ei.
      mObj.cs(new ReconnectRequest());
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public int GetProxyType()
  {
    // There is no try/catch here, so any exception from Vk() or N() reaches the caller unchanged;
    // GetContent and GetEncoding behave the same way.
    int result = mObj.Vk().N();
    return result;
  }

  public void SetProxyType(int value)
  {
    try {
      // Vk() returns the object that every proxy setter here forwards to, covering the type, host,
      // user, port and password.
      mObj.Vk().f(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProxyTypeByName(String value)
  {
    try {
      // A null name is rejected with an ArchiveException, which the catch below turns into a
      // ClientException, the same as for an unknown name.
      if (value == null) {
        throw new ArchiveException("The Enum string value can't be null.");
      }
      // Upper-casing makes the match case-insensitive, so "socks4a" becomes "SOCKS4A" and maps to
      // code 10; the codes are not consecutive.
      string text = value.ToUpper();
      switch (text) {
        case "NONE":
          // SetProxyType wraps its own failures, so errors from the chosen setter arrive already
          // as a ClientException.
          this.SetProxyType(0);
          break;

        case "TUNNEL":
          this.SetProxyType(1);
          break;

        case "SOCKS4":
          this.SetProxyType(2);
          break;

        case "SOCKS5":
          this.SetProxyType(3);
          break;

        case "SOCKS4A":
          this.SetProxyType(10);
          break;

        default:
          throw new ArchiveException("The Enum string value '" + value + "' is invalid.");
      }
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProxyHost(String value)
  {
    try {
      mObj.Vk().N(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProxyUser(String value)
  {
    try {
      mObj.Vk().O(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProxyPort(int value)
  {
    try {
      mObj.Vk().s(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProxyPassword(String value)
  {
    try {
      mObj.Vk().b(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetMaxRetries(int value)
  {
    try {
      mObj.ur(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetUserAgent(String value)
  {
    try {
      mObj.ej(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public byte[] GetContent()
  {
    byte[] result = mObj.c();
    return result;
  }

  public void SetContent(byte[] value)
  {
    try {
      mObj.m(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public String GetEncoding()
  {
    string result = mObj.y();
    return result;
  }

  public void SetCertificatePath(String value)
  {
    try {
      mObj.J(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  /// <summary>
  /// Goes through the IServerConfig view of mObj; the constructor sets the same flag to false.
  /// </summary>
  public void SetSecure(bool value)
  {
    try {
      ((IServerConfig)mObj).m(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void Disconnect()
  {
    try {
      mObj.Ei(new DisconnectRequest());
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetAuthenticationMethod(int value)
  {
    try {
      // ut() returns the object that every authentication-related setter forwards to, including
      // SetCredentialsType, SetRetryMode and SetAuthenticationToken.
      mObj.ut().c(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetAuthenticationMethodByName(String value)
  {
    try {
      if (value == null) {
        throw new ArchiveException("The Enum string value can't be null.");
      }
      // Uses the same name-to-code scheme as SetProxyTypeByName, with BASIC through NEGOTIATE
      // mapping to 0 through 5 in order.
      string text = value.ToUpper();
      switch (text) {
        case "BASIC":
          this.SetAuthenticationMethod(0);
          break;

        case "DIGEST":
          this.SetAuthenticationMethod(1);
          break;

        case "PROPRIETARY":
          this.SetAuthenticationMethod(2);
          break;

        case "NONE":
          this.SetAuthenticationMethod(3);
          break;

        case "NTLM":
          this.SetAuthenticationMethod(4);
          break;

        case "NEGOTIATE":
          this.SetAuthenticationMethod(5);
          break;

        default:
          throw new ArchiveException("The Enum string value '" + value + "' is invalid.");
      }
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetAuthenticationEnabled(bool value)
  {
    try {
      mObj.ut().L(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetAuthenticationUser(String value)
  {
    try {
      mObj.ut().s(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetCredentialsType(int value)
  {
    try {
      mObj.ut().D(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetAuthenticationDomain(String value)
  {
    try {
      mObj.ut().r(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetRetryMode(int value)
  {
    try {
      mObj.ut().y(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetRetryModeByName(String value)
  {
    try {
      if (value == null) {
        throw new ArchiveException("The Enum string value can't be null.");
      }
      // AUTOMATIC, ALWAYS, NEVER and TUNNEL map to 0 through 3, so TUNNEL gives 3 here rather than
      // the 1 it gives in SetProxyTypeByName.
      string text = value.ToUpper();
      switch (text) {
        case "AUTOMATIC":
          this.SetRetryMode(0);
          break;

        case "ALWAYS":
          this.SetRetryMode(1);
          break;

        case "NEVER":
          this.SetRetryMode(2);
          break;

        case "TUNNEL":
          this.SetRetryMode(3);
          break;

        default:
          throw new ArchiveException("The Enum string value '" + value + "' is invalid.");
      }
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetAuthenticationToken(String value)
  {
    try {
      mObj.ut().b(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetRegion(String value)
  {
    try {
      mObj.VG(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetEndpoint(String value)
  {
    try {
      mObj.Vs(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProvider(int value)
  {
    try {
      mObj.RG(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetProviderByName(String value)
  {
    try {
      if (value == null) {
        throw new ArchiveException("The Enum string value can't be null.");
      }
      // Providers map to 0 through 12 in the listed order, but CUSTOM jumps to 255, so "custom"
      // leads to SetProvider(255).
      switch (value.ToUpper()) {
        case "AMAZON_S3":
          this.SetProvider(0);
          break;

        case "DIGITAL_OCEAN":
          this.SetProvider(1);
          break;

        case "GOOGLE_STORAGE":
          this.SetProvider(2);
          break;

        case "WASABI":
          this.SetProvider(3);
          break;

        case "BACKBLAZE_B2":
          this.SetProvider(4);
          break;

        case "HUAWEI":
          this.SetProvider(5);
          break;

        case "ALIBABA":
          this.SetProvider(6);
          break;

        case "IBM":
          this.SetProvider(7);
          break;

        case "ORACLE":
          this.SetProvider(8);
          break;

        case "LINODE":
          this.SetProvider(9);
          break;

        case "CLOUDFLARE_R2":
          this.SetProvider(10);
          break;

        case "SEAGATE_LYVE_CLOUD":
          this.SetProvider(11);
          break;

        case "OORT_DSS":
          this.SetProvider(12);
          break;

        case "CUSTOM":
          this.SetProvider(255);
          break;

        default:
          throw new ArchiveException("The Enum string value '" + value + "' is invalid.");
      }
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetCredentialsFromString(String value)
  {
    try {
      // Credentials reach mObj.VV wrapped in a Request; the three SetCredentials methods differ
      // only in which Request constructor they use.
      mObj.VV(new Request(value));
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetCredentialsFromBytes(byte[] value)
  {
    try {
      // The array is cloned so that later changes to the caller's buffer don't reach the request;
      // null is passed through as null.
      mObj.VV(new Request((value != null) ? ((byte[])value.Clone()) : null));
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetCredentialsFull(int valueLen, String val, String cookie, String isPerm)
  {
    try {
      mObj.VV(new Request(valueLen, val, cookie, isPerm));
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetConnectTimeout(int value)
  {
    try {
      mObj.VC(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetCompression(bool value)
  {
    try {
      mObj.Vc(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetKeepAlive(bool value)
  {
    try {
      mObj.VX(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public bool IsConnected()
  {
    try {
      // Returns from inside the try so that a failing query is still wrapped; GetFingerprint,
      // GetResponse and ReadText have the same shape.
      return mObj.DN();
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public String GetFingerprint(String val)
  {
    try {
      return mObj.VH(val);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void Connect()
  {
    try {
      mObj.DP();
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetLocalPath(String value)
  {
    try {
      mObj.Vb(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void Commit()
  {
    try {
      mObj.Db();
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetRemotePath(String value)
  {
    try {
      mObj.VW(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public String GetResponse()
  {
    try {
      return mObj.DA();
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public String ReadText(String msg, int code)
  {
    try {
      return mObj.v(msg, code);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void SetDirectory(String value)
  {
    try {
      mObj.VJ(value);
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void Remove()
  {
    try {
      mObj.Dl();
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  public void Cancel()
  {
    try {
      mObj.DG();
    } catch (ArchiveException e) {
      throw new ClientException(e);
    }
  }

  /// <summary>
  /// The Raise methods are virtual so subclasses can intercept events, and each one forwards its
  /// arguments unchanged to a single IStorageCallbacks method.
  /// </summary>
  public virtual void RaiseCommandResponse(String psChannelName, String psMsg, String psHandlingCookieValue, String psWCFGetObjectBytes)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.jT(psChannelName, psMsg, psHandlingCookieValue, psWCFGetObjectBytes);
    }
  }

  public virtual void RaiseProgress(int nBSNKeyBits)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.jM(nBSNKeyBits);
    }
  }

  public virtual void RaiseMessage(int fh, String result)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.ju(fh, result);
    }
  }

  /// <summary>
  /// The bool array is passed by reference, so the receiver works on the caller's own array.
  /// </summary>
  public virtual void RaisePermissionChange(int count, int failIndex, bool[] result)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.Rq(count, failIndex, result);
    }
  }

  public virtual void RaiseFileInfo(String psOldKey, String psNewKey)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.ji(psOldKey, psNewKey);
    }
  }

  public virtual void RaiseDirectoryEntry(int fh, String data, String result)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.RY(fh, data, result);
    }
  }

  public virtual void RaiseLinkChanged(String psWorkKEY, String psCipherKEY)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.Pu(psWorkKEY, psCipherKEY);
    }
  }

  public virtual void RaiseObjectMetadata(String data, String data_type, String data_format, long data_length, String data_encoding, String wrapping_key, String wrapping_algorithm, String wrapping_spec, String wrapping_mode, bool extended, bool ephemeral)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.w(data, data_type, data_format, data_length, data_encoding, wrapping_key, wrapping_algorithm, wrapping_spec, wrapping_mode, extended, ephemeral);
    }
  }

  public virtual void RaiseTransferComplete(int fh, String result, String result_type, long result_length, String result_wrapping_mode, String result_information, String parent_identifier)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.P(fh, result, result_type, result_length, result_wrapping_mode, result_information, parent_identifier);
    }
  }

  public virtual void RaiseChecksum(String psWorkKEY, String psCipherKEY)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.PH(psWorkKEY, psCipherKEY);
    }
  }

  public virtual void RaiseBytesTransferred(int fh, long H, long W, int nAction)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.jB(fh, H, W, nAction);
    }
  }

  /// <summary>
  /// The result and mask arrays are handed over by reference and not cloned, unlike the array in
  /// SetCredentialsFromBytes.
  /// </summary>
  public virtual void RaiseDataReceived(byte[] result, String resultType, String resultEncoding, String goodResult, bool[] mask)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.K(result, resultType, resultEncoding, goodResult, mask);
    }
  }

  public virtual void RaiseWarning(String psConnStatus)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.jF(psConnStatus);
    }
  }

  public virtual void RaiseCode(int fh)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.jH(fh);
    }
  }

  /// <summary>
  /// isLast stays an int and is not converted to bool, so the receiver gets the raw value.
  /// </summary>
  public virtual void RaiseDataChunk(int fh, long size, int isLast, byte[] mask)
  {
    if (remoteEventNotifier != null) {
      remoteEventNotifier.jd(fh, size, isLast, mask);
    }
  }

}

}
