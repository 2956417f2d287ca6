/*
 * Carries a TCP byte stream over an SSH-forwarded channel, optionally wrapped in TLS, and reports
 * the client's events to a log. Setters either store configuration or forward it to sshClient. js
 * opens the channel to remoteHost and remotePort, and jq then layers an SslSession on that
 * channel. Outgoing bytes pass through kf into the TLS session when there is one, or straight onto
 * the channel. Incoming channel data arrives in Mn and goes to the TLS session or to a registered
 * handler. Host key and certificate checks report their decision by setting accept[0] in the array
 * passed in.
 */
using System;

namespace esp220t
{
internal sealed class jXV : jXj, jXC
{
  public jXV ()
  {
    // Created once and held in a readonly field, and every other member here works through this
    // same client.
    sshClient = new VEA ((jXj) this);
    return;
  }

  public void c (string value)
  {
    sshClient.K (value);
    return;
  }

  public void N (int value)
  {
    sshClient.H (value);
    return;
  }

  public void P (string value)
  {
    sshClient.d (value);
    return;
  }

  public void a (string value)
  {
    sshClient.N (value);
    return;
  }

  public void d (string fingerprint)
  {
    // Stored for the host key check in b, where null or empty accepts any key.
    sshHostKeyFingerprint = fingerprint;
    return;
  }

  public void vf (byte[] data)
  {
    // Sends the whole array through kf, and a null array throws because Length is read first.
    this.kf (data, 0, data.Length);
    return;
  }

  public void vT (string value)
  {
    return;
  }

  public void vo (string value)
  {
    sshClient.G (value);
    return;
  }

  public void vv (int value)
  {
    sshClient.a (value);
    return;
  }

  public void vj (string value)
  {
    sshClient.P (value);
    return;
  }

  public void vD (string value)
  {
    sshClient.U (value);
    return;
  }

  public void vp (int value)
  {
    sshClient.B (value);
    return;
  }

  public bool jW ()
  {
    var result = sshClient.P ();
    return result;
  }

  public void vR (bool value)
  {
    sshClient.J (value);
    return;
  }

  public void vA (jpw handler)
  {
    dataHandler = handler;
    return;
  }

  public void vA (jpL handler)
  {
    streamHandler = handler;
    return;
  }

  public void jM ()
  {
    // The channel-specific call runs only when js has opened a channel, and sshClient.J runs in
    // every case.
    if (this.channelId != null)
      sshClient.r (this.channelId);

    sshClient.J ();
    return;
  }

  public int jL ()
  {
    var result = sshClient.G ();
    return result;
  }

  public void ju ()
  {
    sshClient.O ();
    return;
  }

  public void je ()
  {
    // Monitor.PulseAll requires the caller to already hold the lock on sshClient, otherwise it
    // throws SynchronizationLockException.
    System.Threading.Monitor.PulseAll (sshClient);
    return;
  }

  public void vz (string host)
  {
    remoteHost = host;
    return;
  }

  public void jg (int port)
  {
    remotePort = port;
    return;
  }

  public void jq ()
  {
    // The session is created on the first call from the settings stored at that moment, and later
    // calls reuse it. Certificate, protocol and logging settings must therefore be set before the
    // first jq.
    if (sslSession == null)
      sslSession = new jXV.SslSession (this);

    sslSession.Y ();
    return;
  }

  public void js ()
  {
    // Opens at most one channel, and later calls keep the first id. vz and jg must be called
    // beforehand, because their current values are used here.
    if (this.channelId == null)
      this.channelId = sshClient.r (remoteHost, remotePort, "127.0.0.1", 0);

    return;
  }

  public int jA ()
  {
    var result = 0;
    return result;
  }

  public void jf ()
  {
    sshClient.Dispose ();
    return;
  }

  public string jT ()
  {
    string result = null;
    return result;
  }

  public gT jo ()
  {
    var result = this.lastError;
    return result;
  }

  public void kf (byte[] buffer, int offset, int count)
  {
    if (this.logger != null)
      {
        this.logger.I (3, this.connectionTag, "Send Begin.", "TCP", "SENT");
        this.logger.I (3, this.connectionTag, "Send Data Length: " + count, "TCP", "SENT");
        this.logger.C (5, this.connectionTag, buffer, offset, count, "TCP", "SENT");
      }

    // Once jq has run, every send goes through TLS. Otherwise the bytes go directly to channelId,
    // which is still null if js has not run.
    if (sslSession != null)
      sslSession.V (buffer, offset, count);
    else
      sshClient.F (this.channelId, buffer, offset, count);

    return;
  }

  public string vW (string config)
  {
    string result;
    // Any config text containing LogSSLPackets turns packet logging on, and nothing here turns it
    // off. The same text still continues to the checks below.
    if (config != null && config.IndexOf ("LogSSLPackets") != -1)
      this.logSslPackets = true;

    if (config != null && config.IndexOf ("SSLEnabledProtocols=") != -1)
      {
        // A protocol setting is handled here and never forwarded. A gT raised while parsing is
        // dropped and the previous value is kept, and an empty string is returned in either case.
        try
          {
          this.sslEnabledProtocols = Ho.E (biA.H (config, "SSLEnabledProtocols=".Length), this.sslEnabledProtocols);
          }
        catch (gT)
          {
          }

        result = "";
        return result;
      }

    result = sshClient.Z (config);
    return result;
  }

  public void vM (bool value)
  {
    return;
  }

  public void vL (int value)
  {
    // Zero counts as no setting and never reaches the client.
    if (value == 0)
      return;

    sshClient.E (value);
    return;
  }

  public void yx (int storeType, string store, string password, string subject)
  {
    this.certStoreType = storeType;
    this.certStore = store;
    this.certPassword = password;
    this.certSubject = subject;
    return;
  }

  public void vu (string serverCert)
  {
    this.sslServerCert = serverCert;
    return;
  }

  public void t (int storeType, string store, string password, string subject)
  {
    sshClient.G (storeType, store, password, subject);
    return;
  }

  public void X (string value)
  {
    sshClient.V (value);
    return;
  }

  public void ve (Ej log)
  {
    this.logger = log;
    return;
  }

  public void vq (string value)
  {
    return;
  }

  public void vs (string connectionId)
  {
    if (connectionId != null)
      this.connectionTag = "[Connection: " + connectionId + "]";

    return;
  }

  public void Mb (int code, string description)
  {
    if (this.logger != null)
      this.logger.I (2, this.connectionTag, "Connected (" + code + " - " + description + ")", "TCP", "");

    return;
  }

  public void kT (string status, int code, string description)
  {
    if (this.logger != null)
      this.logger.I (2, this.connectionTag, "ConnectionStatus: " + status + " (" + code + " - " + description + ")", "TCP", "");

    return;
  }

  public void Mk (int code, string description)
  {
    if (this.logger != null)
      this.logger.I (2, this.connectionTag, "Disconnected (" + code + " - " + description + ")", "TCP", "");

    return;
  }

  public void Mh (int code, string description)
  {
    if (this.logger != null)
      this.logger.I (0, this.connectionTag, "Socket Error (" + code + " - " + description + ")", "TCP", "");

    return;
  }

  public void ko (int level, string category, string message)
  {
    if (this.logger != null)
      this.logger.I (4, this.connectionTag, message, "TCP", "");

    return;
  }

  public void jC (string channel)
  {
    if (this.logger != null)
      this.logger.I (3, this.connectionTag, "SSHChannelClosed: " + channel, "TCP", "");

    return;
  }

  public void Mn (string channel, byte[] data)
  {
    // Raw channel data is logged only when there is no TLS session. With TLS, SslSession.kj logs
    // the decrypted bytes instead.
    if (this.logger != null && sslSession == null)
      {
        this.logger.I (4, this.connectionTag, "SSHChannelData:[" + channel + "]", "TCP", "RECEIVE");
        this.logger.I (4, this.connectionTag, "Length: " + (data == null ? 0 : data.Length), "TCP", "RECEIVE");
        this.logger.I (5, this.connectionTag, data, "TCP", "RECEIVE");
      }

    // With a TLS session, every incoming byte feeds it and no handler sees the raw data.
    if (sslSession != null)
      {
        sslSession.m (data, 0, data.Length);
        return;
      }

    // dataHandler takes precedence, so when both handlers are set streamHandler receives nothing.
    // An exception from a handler is logged and swallowed here.
    if (dataHandler != null)
      {
        try
          {
          dataHandler.vI (data);
          return;
          }
        catch (System.Exception ex)
          {
          this.logger.I (4, this.connectionTag, "SSHChannelData," + Ho.Gf (ex), "TCP", "RECEIVE");
          return;
          }
      }

    if (streamHandler != null)
      {
        try
          {
          streamHandler.kA (data, 0, data.Length);
          return;
          }
        catch (System.Exception ex)
          {
          this.logger.I (4, this.connectionTag, "SSHChannelData," + Ho.Gf (ex), "TCP", "RECEIVE");
          }
      }

    return;
  }

  public void jy (string channel)
  {
    if (this.logger != null)
      this.logger.I (3, this.connectionTag, "SSHChannelEOF:" + channel, "TCP", "");

    return;
  }

  public void jb (string channel)
  {
    if (this.logger != null)
      this.logger.I (3, this.connectionTag, "SSHChannelOpened:" + channel, "TCP", "");

    return;
  }

  public void yI (string name, string text, byte[] data, bool[] result)
  {
    return;
  }

  public void jk (string value)
  {
    return;
  }

  public void yW (string name, string text, byte[] data, bool[] result)
  {
    return;
  }

  public void kv (string name, string text, byte[] data)
  {
    return;
  }

  public void jh (string[] values)
  {
    return;
  }

  public void v (string name, string instructions, string prompt, string[] response, bool echo)
  {
    return;
  }

  public void b (byte[] hostKey, string fingerprint, string algorithm, string certSubject, string certIssuer, string status, bool[] accept)
  {
    // With no fingerprint configured, or when Ho.Lt("*", configured) holds, any key is accepted.
    // Otherwise the server's fingerprint must pass Ho.Lt against the configured one. On failure
    // the key is rejected and a bHT is recorded for jo.
    if (this.sshHostKeyFingerprint != null && this.sshHostKeyFingerprint.Length > 0)
      {
      if (!Ho.Lt ("*", this.sshHostKeyFingerprint))
        {
        if (!Ho.Lt (this.sshHostKeyFingerprint, fingerprint))
          {
          this.lastError = new bHT ("SSHFingerprintCert", Ho.fH ("The sever’s host key does not match the RSA2 key fingerprint configured in the connection. The fingerprint of the key from the server is: <{0}>. Please set the fingerprint connection property appropriately to connect.", fingerprint));
          accept[0] = false;
          }
        else
          accept[0] = true;
        }
      else
        accept[0] = true;
      }
    else
      accept[0] = true;

    return;
  }

  public void jn (string message)
  {
    if (this.logger != null)
      this.logger.I (3, this.connectionTag, "SSHStatus: " + message, "TCP", "");

    return;
  }

  private sealed class SslSession : jXg
  {
    /// <summary>
    /// Reads the owner's settings once: host name, enabled protocols, packet logging, the client
    /// certificate when Ho.LO(certStore) is false, and the trusted server certificate. A gT while
    /// loading that certificate is rethrown wrapped in System.Exception, so jq fails and
    /// owner.sslSession stays null.
    /// </summary>
    public SslSession (jXV owner)
    {
      this.owner = owner;
      ssl = new VEL ((jXg) this, this);
      ssl.G (true);
      ssl.Y (owner.sslEnabledProtocols);
      ssl.J ("*");
      ssl.V ("HostName=" + owner.remoteHost);
      ssl.V ("SSLIncludeCertChain=True");
      ssl.V ("ReuseSSLSession=False");
      if (owner.logSslPackets)
        ssl.V ("LogSSLPackets=True");

      if (!Ho.LO (owner.certStore))
        ssl.V (owner.certStoreType, owner.certStore, owner.certPassword, owner.certSubject);

      if (!Ho.LO (owner.sslServerCert))
        try
          {
          ssl.V ("SSLServerCACerts=" + Ho.Lf (owner.sslServerCert));
          return;
          }
        catch (gT ex)
          {
          throw new System.Exception (null, ex);
          }

      return;
    }

    public void Y ()
    {
      ssl.B ();
      return;
    }

    public void V (byte[] buffer, int offset, int count)
    {
      // Plaintext from owner.kf is handed to ssl here with a trailing argument of 1.
      ssl.w (buffer, offset, count, 1);
      return;
    }

    public void m (byte[] buffer, int offset, int count)
    {
      ssl.m (buffer, offset, count);
      return;
    }

    public void kj (byte[] buffer, int offset, int count)
    {
      if (this.owner.logger != null)
        {
        this.owner.logger.I (4, this.owner.connectionTag, "Length: " + count, "TCP", "RECEIVE");
        this.owner.logger.I (4, this.owner.connectionTag, "SSHChannelData:[" + this.owner.channelId + "]", "TCP", "RECEIVE");
        this.owner.logger.C (5, this.owner.connectionTag, buffer, offset, count, "TCP", "RECEIVE");
        }

      try
        {
        // Only streamHandler receives decrypted data. Any exception it raises, including a
        // NullReferenceException when no handler is registered, is logged if a logger exists and
        // then dropped.
        this.owner.streamHandler.kA (buffer, offset, count);
        return;
        }
      catch (System.Exception ex)
        {
        if (this.owner.logger != null)
          this.owner.logger.I (4, this.owner.connectionTag, "SSHChannelData," + Ho.Gf (ex), "TCP", "RECEIVE");
        }

      return;
    }

    public void Mx (int code, string description)
    {
      if (this.owner.logger != null)
        this.owner.logger.I (0, this.owner.connectionTag, "SSL|Tls error with code " + code + ", " + description, "TCP", "RECEIVE");

      return;
    }

    public void j (byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
    {
      return;
    }

    public void jv ()
    {
      return;
    }

    public void kD (byte[] buffer, int offset, int count)
    {
      // Copies the slice into a new array of exactly count bytes, because sshClient.O takes a
      // whole array with no offset.
      var data = new byte[count];
      bNp.J (buffer, offset, data, 0, count);
      this.owner.sshClient.O (this.owner.channelId, data);
      return;
    }

    public void jj ()
    {
      return;
    }

    public void D (byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
    {
      try
        {
        // A certificate that is already accepted is left alone, and only a rejected one is
        // rechecked against sslServerCert. A gT during that check keeps the rejection and logs the
        // error.
        if (!accept[0])
          accept[0] = esp220t.jj.q (Ho.Lf (this.owner.sslServerCert), null, certEncoded, accept[0]);
        }
      catch (gT ex)
        {
        if (this.owner.logger != null)
          this.owner.logger.I (0, this.owner.connectionTag, bZL.d (ex), "TCP", "RECEIVE");
        }

      // Logging runs after the decision, so the Accept line shows the final value.
      if (this.owner.logger != null)
        {
        this.owner.logger.I (2, this.owner.connectionTag, "SSLServerAuthentication", "TCP", "RECEIVE");
        if (!Ho.LO (this.owner.sslServerCert))
          this.owner.logger.I (3, this.owner.connectionTag, "User Authorized SSL Cert: [" + this.owner.sslServerCert + "]", "TCP", "RECEIVE");

        this.owner.logger.yk (3, "Server Cert: [" + Ho.Ga (certEncoded) + "]", "RECEIVE");
        this.owner.logger.yk (3, "Subject: " + subject, "RECEIVE");
        this.owner.logger.yk (3, "Issuer: " + issuer, "RECEIVE");
        this.owner.logger.yk (3, "Status: " + status, "RECEIVE");
        this.owner.logger.yk (3, "Accept: " + (accept[0] ? "true" : "false"), "RECEIVE");
        }

      return;
    }

    public void jx (string message)
    {
      if (this.owner.logger != null)
        this.owner.logger.yk (3, "fireSSLStatus:" + message, "");

      return;
    }

    private readonly VEL ssl;
    private jXV owner;
  }

  private readonly VEA sshClient;
  private jpw dataHandler;
  private jpL streamHandler;
  private Ej logger;
  /// <summary>
  /// Null until js opens a channel. jM tests it, and kf and kD pass it on as it is.
  /// </summary>
  private string channelId;
  /// <summary>
  /// Null until vs receives a non-null id, and it prefixes every log line written here.
  /// </summary>
  private string connectionTag;
  private string remoteHost;
  private int remotePort;
  private string sshHostKeyFingerprint;
  private gT lastError;
  private int certStoreType;
  private string certStore;
  private string certPassword;
  private string certSubject;
  private string sslServerCert;
  private bool logSslPackets;
  /// <summary>
  /// Null means no TLS. jq sets it once and it is never cleared.
  /// </summary>
  private jXV.SslSession sslSession;
  /// <summary>
  /// The default protocol set handed to the TLS engine, which vW replaces only when parsing
  /// succeeds.
  /// </summary>
  private int sslEnabledProtocols = 4032;
}
}
