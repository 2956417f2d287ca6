/*
 * Wraps a ProtocolClient behind a setter-style interface. Each setter forwards one setting to the
 * client and rethrows any ArchiveException as an AbortException, and each client callback is
 * passed on to an optional IDataWriter listener. AzureFileTransferClient extends the wrapper with
 * the connection settings: it routes progress messages to the listener or to request logging, and
 * it sends every certificate check to a CertificateVerifier. The directory listing used by
 * AzureFileStorage is read back through GetEntryCount and the per-index entry accessors.
 */
using System;
using System.Data.Common;

namespace DataProvider {
  internal class FileTransferClient : IWriteBatch, IBoxApiSession, IChunkSink, IDisposable {
    private ProtocolClient _client = null;
    private IDataWriter _eventListener = null;

    public FileTransferClient() : this(null) { }
    public FileTransferClient(IDataWriter listener) : this(listener, null) { }
    /// <summary>
    /// When no owner is given, the wrapper itself is passed as owner. The client starts with mode
    /// 0, no local file, overwrite off, certificate store 0 and a 60-second timeout.
    /// </summary>
    public FileTransferClient(IDataWriter listener, Object owner) {
      _eventListener = listener;
      try {
        _client = new ProtocolClient(this, owner == null ? this : owner);
        _client.SetMode(0);
        ((TransferBase) _client).SetLocalFile("");
        _client.SetOverwrite(false);
        _client.SetCertificateStore(0);
        _client.SetTimeout(60);
      } catch (ArchiveException) {
      }
    }

    /// <summary>
    /// Setting _client to null makes a second Dispose do nothing; any other call after Dispose
    /// dereferences a null client.
    /// </summary>
    public void Dispose() {
      if (_client != null) {
        _client.Dispose();
        _client = null;
      }
    }

    public void SetEventListener(IDataWriter listener) {
        _eventListener = listener;
    }

    public void SetPassword(String value) {
      try {
        _client.SetAccessKey(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetHostName(String value) {
      try {
        _client.SetAccount(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// Replaces the firewall with a fresh ClearRequest. The SetFirewall methods below change
    /// whatever firewall object the client holds at the time of the call.
    /// </summary>
    public void ResetFirewall() {
      try {
        _client.SetFirewall(new ClearRequest());
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetFirewallType(int value) {
      try {
        _client.GetFirewall().SetType(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetFirewallHost(String value) {
      try {
        _client.GetFirewall().SetHost(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetFirewallPassword(String value) {
      try {
        _client.GetFirewall().SetPassword(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetFirewallPort(int value) {
      try {
        _client.GetFirewall().SetPort(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetFirewallUser(String value) {
      try {
        _client.GetFirewall().SetUser(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetProxy(String host, int port) {
      try {
        _client.SetProxy(new ProxyConfig(host, port));
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetAuthenticationMethod(int value) {
      try {
        // Sets the numeric auth scheme on the proxy object the client holds at the time of the
        // call.
        _client.GetProxy().SetAuthScheme(value);
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetProxyScheme(String value) {
      try {
        if(value == null) {
          throw new ArchiveException("The Enum string value can't be null.");
        }
        // Names are matched after ToUpper, so "ntlm" maps to 4. Null or an unknown name throws
        // ArchiveException, which the catch below turns into AbortException like every other
        // failure here.
        switch(value.ToUpper()) {
          case "BASIC":
            SetAuthenticationMethod(0);
            break;
          case "DIGEST":
            SetAuthenticationMethod(1);
            break;
          case "PROPRIETARY":
            SetAuthenticationMethod(2);
            break;
          case "NONE":
            SetAuthenticationMethod(3);
            break;
          case "NTLM":
            SetAuthenticationMethod(4);
            break;
          case "NEGOTIATE":
            SetAuthenticationMethod(5);
            break;
          default:
            throw new ArchiveException("The Enum string value '" + value + "' is invalid.");
        }
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetRaiseReadErrors(bool value) {
      try {
        // The value sets the proxy's use-default-credentials flag.
        _client.GetProxy().SetUseDefaultCredentials(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetProxyPassword(String value) {
      try {
        _client.GetProxy().SetPassword(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetProxySslType(int value) {
      try {
        _client.GetProxy().SetFlags(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetProxyUser(String value) {
      try {
        _client.GetProxy().SetUserName(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public string GetLastResponse() {
      string retorno = _client.GetLastReply();
      return retorno;
    }

    public int GetEntryCount() {
      int retorno = _client.GetEntries().Count;
      return retorno;
    }

    public string GetEntryName(int index) {
      // Each entry is a PageState, and its keywords are returned here; AzureFileStorage.List
      // parses this value as the modification time. The index must lie between 0 and
      // GetEntryCount() - 1.
      string retorno = ((PageState) _client.GetEntries()[index]).GetKeywords();
      return retorno;
    }

    public string GetEntryPath(int index) {
      // Returns the entry's category as its path; AzureFileStorage.List uses this value as the
      // entry name.
      string retorno = ((PageState) _client.GetEntries()[index]).GetCategory();
      return retorno;
    }

    public int GetEntrySize(int index) {
      // Returns the entry's depth as its size.
      int retorno = ((PageState) _client.GetEntries()[index]).GetDepth();
      return retorno;
    }

    public void ChangeDirectory(String value) {
      try {
        _client.ChangeDirectory(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void LoadServerCertificateFile(String value) {
      try {
        _client.SetServerCertificate(new CertStoreSettings(value));
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void LoadServerCertificateBytes(byte[] value) {
      try {
        // The bytes are cloned, so later changes to the caller's array don't reach the client.
        // Null passes through as null.
        _client.SetServerCertificate(new CertStoreSettings(value != null ? ((byte[]) value.Clone()) : null));
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetServerCertificate(int storeType, String store, String password, String subject) {
      try {
        _client.SetServerCertificate(new CertStoreSettings(storeType, store, password, subject));
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetClientCertificate(int storeType, String store, String password, String subject) {
      try {
        _client.SetClientCertificate(new CertStoreSettings(storeType, store, password, subject));
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetCertificateStore(int value) {
      try {
        _client.SetCertificateStore(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetConnectionTimeout(int value) {
      try {
        _client.SetTimeout(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public string SendCommand(String command) {
      try {
        // Sends a "name=value" configuration string and returns the client's reply.
        return _client.Config(command);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetRootDirectory(String value) {
      try {
        _client.SetRootDirectory(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void Commit() {
      try {
        // AzureFileStorage.Flush uses this to stop work in progress.
        _client.Interrupt();
      } catch (ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public void SetResourceName(String value) {
      try {
        _client.SetResourceName(value);
      } catch(ArchiveException e) {
        throw new AbortException(e);
      }
    }

    public virtual void OnStatusChanged(int status) {
      // Client callbacks arrive here and are forwarded to the listener when one is set; with no
      // listener they are dropped.
      if(_eventListener != null) {
        _eventListener.OnStep(status);
      }
    }

    public virtual void OnMessage(int code, String message) {
      if(_eventListener != null) {
        _eventListener.RecordMessage(code, message);
      }
    }

    public virtual void OnChunkProgress(int first, int second, bool[] flags) {
      if(_eventListener != null) {
        _eventListener.OnChunkFlags(first, second, flags);
      }
    }

    public virtual void OnReply(String name, String value) {
      if(_eventListener != null) {
        _eventListener.OnStatusUpdate(name, value);
      }
    }

    public virtual void OnProgress(int code, String name, String value) {
      if(_eventListener != null) {
        _eventListener.WriteTriple(code, name, value);
      }
    }

    public virtual void OnTransferBytes(int direction, long bytesTransferred, long totalBytes, int percent) {
      if(_eventListener != null) {
        _eventListener.OnProgress(direction, bytesTransferred, totalBytes, percent);
      }
    }

    public virtual void OnFileInfo(String name, String path, String type, int size, String timestamp, Int64 length, String extra) {
      if(_eventListener != null) {
        _eventListener.OnEntryRecord(name, path, type, size, timestamp, length, extra);
      }
    }

    public virtual void OnCommand(String name, String path, String type, int code) {
      if(_eventListener != null) {
        _eventListener.OnCodeRecord(name, path, type, code);
      }
    }

    public virtual void OnEnvelope(byte[] data, String first, String second, String third, bool[] accept) {
      if(_eventListener != null) {
        _eventListener.HandleSslData(data, first, second, third, accept);
      }
    }

    public virtual void OnMessage(String message) {
      if(_eventListener != null) {
        _eventListener.LogConnectionMessage(message);
      }
    }

    public virtual void OnCode(int code) {
      if(_eventListener != null) {
        _eventListener.OnProgress(code);
      }
    }

    public virtual void OnBlock(int direction, long offset, int length, byte[] data) {
      if(_eventListener != null) {
        _eventListener.OnData(direction, offset, length, data);
      }
    }
  }

  /// <summary>
  /// Adds settings-aware behaviour on top of FileTransferClient and implements the configurator
  /// interfaces through which ConnectionConfigurator applies the security, proxy, firewall and SSL
  /// settings.
  /// </summary>
  internal sealed class AzureFileTransferClient : FileTransferClient, ConnectionConfigurator.IFirewallSettings, ConnectionConfigurator.IProxySettings, ConnectionConfigurator.ISslSettings, ConnectionConfigurator.ISettingsSink {
    private readonly Logger _logger;
    private readonly ConnectionSettings4 _storage;
    private readonly RecordList2<string> _sensitiveParams;
    private readonly CertificateVerifier _certificateVerifier;
    private IDataWriter _listener;

    /// <summary>
    /// Calls the parameterless base constructor, so the base starts with no listener and itself as
    /// owner.
    /// </summary>
    public AzureFileTransferClient(ConnectionSettings4 storage) {
      _storage = storage;
      _logger = storage.getLogger();
      _certificateVerifier = new CertificateVerifier(this, storage);
      _sensitiveParams = ConnectionConfigurator.BuildSensitiveParams(storage);
    }

    public void SetListenerObject(Object listener) {
      // Casts to IDataWriter, so any other object throws InvalidCastException. The same listener
      // is also installed in the base, so every forwarded callback reaches it.
      _listener = (IDataWriter) listener;
      SetEventListener(_listener);
    }

    public override void OnProgress(int code, String name, String value) {
      // With a listener, progress triples go to it. Without one they are logged through
      // ConnectionConfigurator.LogRequest with the sensitive-parameter list built in the
      // constructor.
      if(_listener != null) {
        _listener.WriteTriple(code, name, value);
      } else {
        ConnectionConfigurator.LogRequest(_storage, _sensitiveParams, _logger, code, name, value);
      }
    }
    public override void OnEnvelope(byte[] data, String first, String second, String third, bool[] accept) {
      // Certificate data always goes to the verifier and never to the listener, replacing the base
      // class forwarding.
      _certificateVerifier.Verify(data, first, second, third, accept);
    }
  }
}
