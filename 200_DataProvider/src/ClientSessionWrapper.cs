/*
 * Wraps a single BlobServiceRequest. Each setter or action passes its arguments to one call on
 * that request and rethrows any ArchiveException wrapped in an AbortException. The request is
 * created in the constructor with this wrapper as its first argument. The Notify and On callbacks
 * pass events to an optional ISchemaWriter listener and do nothing while none is set. The entry
 * accessors read the request's current blob list by index. Dispose releases the request and clears
 * the field, so it must be the last call made on the wrapper.
 */
using System;
using System.IO;

namespace DataProvider
{
	internal class ClientSessionWrapper : IRowLog, IBoxApiSession, IChunkSink, IDisposable
  {
    /// <summary>
    /// Both shorter constructors chain to the listener-and-owner constructor and pass null for
    /// whatever they leave out.
    /// </summary>
    public ClientSessionWrapper() : this(null)
    {
    }

    public ClientSessionWrapper(ISchemaWriter listener) : this(listener, null)
    {
    }

    private BlobServiceRequest blobRequest = null;

    private ISchemaWriter listener = null;

    /// <summary>
    /// When owner is null the wrapper itself is passed as owner, so the request never gets a null
    /// second argument. The defaults applied here are an empty endpoint, an empty local file,
    /// encryption 0, overwrite off, SZ 0 and cL 60. An ArchiveException raised while applying them
    /// is caught here and not rethrown.
    /// </summary>
    public ClientSessionWrapper(ISchemaWriter listener, object owner)
    {
      this.listener = listener;
      try
      {
        blobRequest = new BlobServiceRequest(this, owner == null ? this : owner);
        blobRequest.SetCustomEndpoint("");
        blobRequest.SetEncryptionAlgorithm(0);
        blobRequest.SetLocalFile("");
        blobRequest.SetOverwrite(false);
        blobRequest.SZ(0);
        blobRequest.cL(60);
      }
      catch (ArchiveException)
      {
      }
    }

    /// <summary>
    /// A second call does nothing because the field is set to null after the first disposal.
    /// </summary>
    public void Dispose()
    {
      if (blobRequest != null)
      {
        blobRequest.Dispose();
        blobRequest = null;
      }
    }

    /// <summary>
    /// The listener can be replaced or cleared at any time. Later events go to the new listener, or
    /// nowhere if it is null.
    /// </summary>
    public void SetListener(ISchemaWriter listener)
    {
      this.listener = listener;
    }

    /// <summary>
    /// Each setter below calls a request method whose name differs from its own. SetDomain goes to
    /// SetAccountKey, SetPassword to SetAccountName, SetUserName to SetCustomEndpoint and
    /// SetWorkstation to SetDelimiter.
    /// </summary>
    public void SetDomain(string value)
    {
      try
      {
        blobRequest.SetAccountKey(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetPassword(string value)
    {
      try
      {
        blobRequest.SetAccountName(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetUserName(string value)
    {
      try
      {
        blobRequest.SetCustomEndpoint(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// The caller's byte array is passed to WriteBody as it is. Compare LoadServerCertificateBytes,
    /// which clones its array first.
    /// </summary>
    public void SetCertificate(byte[] value)
    {
      try
      {
        blobRequest.WriteBody(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetWorkstation(string value)
    {
      try
      {
        blobRequest.SetDelimiter(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public string GetServerName()
    {
      string name = blobRequest.A();
      return name;
    }

    /// <summary>
    /// Returns the count of GetBlobList at the moment of the call. The index-based accessors below
    /// accept values from 0 to this count minus one.
    /// </summary>
    public int GetHeaderCount()
    {
      int count = blobRequest.GetBlobList().Count;
      return count;
    }

    public long GetEntrySize(int index)
    {
      // Each entry accessor casts the list element to BlobProperties. None of them has a try
      // block, so an out-of-range index or a bad cast throws directly and is not wrapped in
      // AbortException.
      long size = ((BlobProperties)blobRequest.GetBlobList()[index]).n();
      return size;
    }

    public string GetEntryName(int index)
    {
      string name = ((BlobProperties)blobRequest.GetBlobList()[index]).d();
      return name;
    }

    public string GetEntryType(int index)
    {
      string type = ((BlobProperties)blobRequest.GetBlobList()[index]).XK();
      return type;
    }

    public string GetEntryPath(int index)
    {
      string path = ((BlobProperties)blobRequest.GetBlobList()[index]).Xr();
      return path;
    }

    /// <summary>
    /// AddEntry sets the container name through SetContainerName and does not append anything to a
    /// list.
    /// </summary>
    public void AddEntry(string value)
    {
      try
      {
        blobRequest.SetContainerName(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void ResetFirewall()
    {
      try
      {
        blobRequest.vj(new ClearRequest());
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// Each of the five firewall setters calls Ns() again and writes one value through the object
    /// it returns.
    /// </summary>
    public void SetFirewallType(int value)
    {
      try
      {
        blobRequest.Ns().Y(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetFirewallHost(string value)
    {
      try
      {
        blobRequest.Ns().W(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetFirewallPassword(string value)
    {
      try
      {
        blobRequest.Ns().E(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetFirewallPort(int value)
    {
      try
      {
        blobRequest.Ns().o(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetFirewallUser(string value)
    {
      try
      {
        blobRequest.Ns().K(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetEnabled(bool value)
    {
      try
      {
        blobRequest.SetOverwrite(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetTitle(string value)
    {
      try
      {
        blobRequest.SetPrefix(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// A new ProxyConfig is built from host and port on every call and passed to pM.
    /// </summary>
    public void SetProxy(string host, int port)
    {
      try
      {
        blobRequest.pM(new ProxyConfig(host, port));
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// Proxy-related settings are written through the object returned by mW(). This method stores
    /// the raw integer, and SetProxyScheme maps scheme names onto it.
    /// </summary>
    public void SetAuthenticationType(int value)
    {
      try
      {
        blobRequest.mW().SetAuthScheme(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// Matching is case-insensitive through ToUpper, so "ntlm" and "NTLM" both select 4. A null or
    /// unknown name raises an ArchiveException inside the try, and the caller sees it as an
    /// AbortException. AbortExceptions thrown by SetAuthenticationType are not caught here and pass
    /// straight through.
    /// </summary>
    public void SetProxyScheme(string value)
    {
      try
      {
        if (value == null)
        {
          throw new ArchiveException("The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
        case "BASIC":
          SetAuthenticationType(0);
          break;
        case "DIGEST":
          SetAuthenticationType(1);
          break;
        case "PROPRIETARY":
          SetAuthenticationType(2);
          break;
        case "NONE":
          SetAuthenticationType(3);
          break;
        case "NTLM":
          SetAuthenticationType(4);
          break;
        case "NEGOTIATE":
          SetAuthenticationType(5);
          break;
        default:
          throw new ArchiveException("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// The flag is passed to SetUseDefaultCredentials on the mW() object.
    /// </summary>
    public void SetRaiseReadErrors(bool value)
    {
      try
      {
        blobRequest.mW().SetUseDefaultCredentials(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetProxyPassword(string value)
    {
      try
      {
        blobRequest.mW().SetPassword(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetProxySslType(int value)
    {
      try
      {
        blobRequest.mW().SetFlags(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetProxyUser(string value)
    {
      try
      {
        blobRequest.mW().SetUserName(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetAlias(string value)
    {
      try
      {
        blobRequest.AddCustomHeader(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void LoadServerCertificateFile(string value)
    {
      try
      {
        blobRequest.cc(new CertStoreSettings(value));
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void LoadServerCertificateBytes(byte[] value)
    {
      try
      {
        // The array is cloned before it is wrapped, so later changes to the caller's array do not
        // reach the certificate settings. A null array stays null.
        blobRequest.cc(new CertStoreSettings(value != null ? (byte[])value.Clone() : null));
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// Server certificate settings go through cc and client certificate settings through vM, and
    /// each call builds a new CertStoreSettings.
    /// </summary>
    public void SetServerCertificate(int storeType, string store, string password, string subject)
    {
      try
      {
        blobRequest.cc(new CertStoreSettings(storeType, store, password, subject));
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetClientCertificate(int storeType, string store, string password, string subject)
    {
      try
      {
        blobRequest.vM(new CertStoreSettings(storeType, store, password, subject));
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// SetCertificateStore and SetRetryCount change the same SZ and cL values that the constructor
    /// set to 0 and 60.
    /// </summary>
    public void SetCertificateStore(int value)
    {
      try
      {
        blobRequest.SZ(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetRetryCount(int value)
    {
      try
      {
        blobRequest.cL(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetOption(string name, int value)
    {
      try
      {
        blobRequest.AddBlockToList(name, value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// SendCommand, Resolve and Compute return the request's result string unchanged, still inside
    /// the AbortException wrapping.
    /// </summary>
    public string SendCommand(string command)
    {
      try
      {
        return blobRequest.cJ(command);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public string Resolve(string a, string b, string c)
    {
      try
      {
        return blobRequest.CopyBlob(a, b, c);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetRange(string name, int kind, long length)
    {
      try
      {
        blobRequest.PutBlob(name, kind, length);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetPair(string name, int value)
    {
      try
      {
        blobRequest.DeleteBlob(name, value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void AddFilter(string value)
    {
      try
      {
        blobRequest.DownloadRange(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void RemoveFilter(string value)
    {
      try
      {
        blobRequest.FetchBlobProperties(value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// Reset calls Interrupt on the request. It leaves the listener and all stored settings
    /// unchanged.
    /// </summary>
    public void Reset()
    {
      try
      {
        blobRequest.Interrupt();
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void Register(string name, int action, string leaseId, int duration)
    {
      try
      {
        blobRequest.LeaseBlob(name, action, leaseId, duration);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void Flush()
    {
      try
      {
        blobRequest.ListBlobs();
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public string Compute(string a, string b)
    {
      try
      {
        return blobRequest.GetBlockUrl(a, b);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    public void SetAttribute(string name, string value)
    {
      try
      {
        blobRequest.CommitBlockList(name, value);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// The stream is cast to StreamWrapper. Any other Stream type throws InvalidCastException,
    /// which the catch does not wrap.
    /// </summary>
    public void LoadStream(Stream stream)
    {
      try
      {
        blobRequest.SetInputStream((StreamWrapper)stream);
      }
      catch (ArchiveException e)
      {
        throw new AbortException(e);
      }
    }

    /// <summary>
    /// The event methods are virtual, so a subclass may override them. Each one passes its
    /// arguments in the same order to one listener method and does nothing while listener is null.
    /// </summary>
    public virtual void NotifyStarted(string a, string b, int c, string d, long e, string f, string g, string h, string i, bool j, bool k, int l)
    {
      if (listener != null)
      {
        listener.OnFileHeader(a, b, c, d, e, f, g, h, i, j, k, l);
      }
    }

    public virtual void NotifyDataReceived(string a, int b, int c)
    {
      if (listener != null)
      {
        listener.OnRangeInfo(a, b, c);
      }
    }

    public virtual void NotifyError(string a, string b, string c, bool d, int e)
    {
      if (listener != null)
      {
        listener.OnFieldInfo(a, b, c, d, e);
      }
    }

    public virtual void NotifyStatus(int a)
    {
      if (listener != null)
      {
        listener.OnStep(a);
      }
    }

    public virtual void NotifyMessage(int a, string b)
    {
      if (listener != null)
      {
        listener.RecordMessage(a, b);
      }
    }

    public virtual void OnChunkProgress(int a, int b, bool[] c)
    {
      if (listener != null)
      {
        listener.OnChunkFlags(a, b, c);
      }
    }

    public virtual void NotifyPair(string a, string b)
    {
      if (listener != null)
      {
        listener.OnStatusUpdate(a, b);
      }
    }

    public virtual void NotifyEntry(int a, string b, string c)
    {
      if (listener != null)
      {
        listener.WriteTriple(a, b, c);
      }
    }

    public virtual void NotifyDetails(string a, string b, string c, string d, string e)
    {
      if (listener != null)
      {
        listener.OnQuintet(a, b, c, d, e);
      }
    }

    public virtual void NotifyClosed(string a)
    {
      if (listener != null)
      {
        listener.OnText(a);
      }
    }

    public virtual void NotifyProgress(int a, long b, long c, int d)
    {
      if (listener != null)
      {
        listener.OnProgress(a, b, c, d);
      }
    }

    /// <summary>
    /// The bool array is passed by reference, so any changes HandleSslData makes to it are visible
    /// to the code that raised the event.
    /// </summary>
    public virtual void OnEnvelope(byte[] a, string b, string c, string d, bool[] e)
    {
      if (listener != null)
      {
        listener.HandleSslData(a, b, c, d, e);
      }
    }

    public virtual void OnMessage(string a)
    {
      if (listener != null)
      {
        listener.LogConnectionMessage(a);
      }
    }

    /// <summary>
    /// NotifyCode uses the one-argument OnProgress overload. NotifyProgress uses the four-argument
    /// one.
    /// </summary>
    public virtual void NotifyCode(int a)
    {
      if (listener != null)
      {
        listener.OnProgress(a);
      }
    }

    public virtual void NotifyBuffer(int a, long b, int c, byte[] d)
    {
      if (listener != null)
      {
        listener.OnData(a, b, c, d);
      }
    }
  }
}
