/*
 * Runs the server side of SSH on top of ServerHost. It keeps server-wide settings such as
 * algorithm lists, the host certificate and its alternates, and authentication, keepalive and
 * logging options. These are reached through getters and setters and through the key-based
 * GetSetting entry point. CreateConnection copies them into each new SshServerSession, and the
 * host key algorithms it advertises are worked out from the key types of the certificates. Each
 * tick is passed on to sessions' idle timers while keepalive is on. Session callbacks are relayed
 * to the owner when the owner is a ServerEventSink, and some of them first update the shared
 * channel table.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace DataProvider {
/// <summary>
/// Many fields get the same defaults twice, once from their initializers and again from Initialize.
/// Only the fields Initialize assigns go back to those defaults on Reinitialize.
/// </summary>
internal class SecureShellServer : ServerHost
{
  // ************************************************************************
  // Public Constructor
  // ************************************************************************
  public SecureShellServer(object owner, object context) : base(owner, context)
  {
    // Any owner that is not a ServerEventSink leaves eventSink null, and every On* relay below
    // then returns without firing.
    if (owner is ServerEventSink)
    {
      this.eventSink = (ServerEventSink) owner;
    }

    // Runs after the base constructor, so the base setters called inside Initialize act on an
    // already constructed host.
    this.Initialize();
  }

  // ************************************************************************
  // Public(Protected) Methods
  // ************************************************************************

  private void Initialize() {
    // A fresh table drops every channel id known before a Reinitialize.
    this.channels = new Hashtable();
    keyExchangeAlgorithms = AlgorithmRegistry.LegacyKeyExchangeAlgorithms;
    publicKeyAlgorithms = AlgorithmRegistry.PublicKeyAlgorithms;
    this.encryptionAlgorithms = AlgorithmRegistry.CipherAlgorithms;
    macAlgorithms = AlgorithmRegistry.MacAlgorithms;
    compressionAlgorithms = AlgorithmRegistry.CompressionAlgorithms;
    this.certificate = null;
    this.sshVersion = "";
    this.authMethods = "password,publickey";
    this.shutdownChannelOnEof = false;
    this.keyRenegotiationThreshold = 1073741824L;
    this.certificateStore = new ItemList();
    this.banner = "";
    this.gssapiMechanisms = 0;
    this.kerberosSpn = "";
    this.maxAuthAttempts = 3;
    this.utf8Auth = true;
    this.logLevel = 1;
    // This and the calls below go through the setters, so their checks apply. SetMode rejects
    // negatives. SetBlockedClients validates against sshVersionPattern, which Initialize does not
    // reset. If that pattern was changed and no longer matches the default version string,
    // Initialize throws ArchiveException 1002.
    SetLocalPort(22);
    SetMode(60);
    SetBlockedClients("SSH-2.0-IPWorks SSH Daemon 2022");
    SetEnabled(true);
    SetKeyData(ByteConstants.HeaderDelimiter);
  }

  public  bool IsUtf8Auth()
  {
    bool val = utf8Auth;
    return val;
  }

  /// <summary>
  /// Returns the main host certificate, which ActivateListener requires to hold a private key
  /// before enabling.
  /// </summary>
  public  CertStoreSettings GetMode()
  {
    CertStoreSettings val = certificate;
    return val;
  }

  public  ItemList GetAltCertificates()
  {
    ItemList val = altCertificates;
    return val;
  }

  public  string[] GetCompressionAlgorithms()
  {
    string[] val = compressionAlgorithms;
    return val;
  }

  /// <summary>
  /// Returns the stored cipher list after passing it through AlgorithmRegistry.FilterCiphers again
  /// on every read.
  /// </summary>
  public  string[] GetKeyData()
  {
    string[] val = AlgorithmRegistry.FilterCiphers(encryptionAlgorithms);
    return val;
  }

  /// <summary>
  /// Returns the key exchange list, filtered on each read like the other algorithm getters.
  /// </summary>
  public  string[] GetBlockedClients()
  {
    string[] val = AlgorithmRegistry.FilterKeyExchange(keyExchangeAlgorithms);
    return val;
  }

  public  string[] GetMacAlgorithms()
  {
    string[] val = AlgorithmRegistry.FilterMacs(macAlgorithms);
    return val;
  }

  public  string[] GetSignatureAlgorithms()
  {
    string[] val = AlgorithmRegistry.FilterSignatures(signatureAlgorithms);
    return val;
  }

  /// <summary>
  /// Returns the host key algorithms for the main certificate merged with the alternates.
  /// CreateConnection refuses a connection when this is empty.
  /// </summary>
  public  string[] GetConnections()
  {
    string[] val = GetPublicKeyAlgorithms(certificate);
    return val;
  }

  /// <summary>
  /// Collects each distinct algorithm name from certificate c (slot 0) and from every alternate
  /// certificate (slots 1..Count). For example, a plain RSA key with no alternates gives
  /// rsa-sha2-256, rsa-sha2-512 and ssh-rsa. That set is passed to
  /// AlgorithmRegistry.FilterAlgorithms along with the configured publicKeyAlgorithms.
  /// </summary>
  public  string[] GetPublicKeyAlgorithms(CertStoreSettings c)
  {
    ItemList commonHostKeyAlgorithms = new ItemList();
	
	// The loop bound is Count + 1 so that slot 0 can stand for c. With two alternates, i runs 0,
	// 1, 2 and reads c, altCertificates[0] and altCertificates[1].
	for (int i = 0; i < (this.altCertificates.Count + 1); i++) {
		string[] algs = GetCertificateAlgorithms(i == 0 ? c: (CertStoreSettings)(this.altCertificates[i - 1]));
        if (algs != null) {
            for (int j = 0; j < algs.Length; j++) {
                // Keeps first-seen order and skips duplicates, such as ssh-rsa offered by two RSA
                // certificates.
                if (!commonHostKeyAlgorithms.Contains(algs[j])) {
                    commonHostKeyAlgorithms.Add(algs[j]);
                }
            }
        }
    }

    string[] all = new string[0];
    // No recognizable certificate, for example c null and no alternates, means nothing to narrow
    // by, so the full configured list is returned unfiltered.
    if (commonHostKeyAlgorithms.Count == 0) {
      all = this.publicKeyAlgorithms;
    }
    else {
      try {
        all = AlgorithmRegistry.FilterAlgorithms(publicKeyAlgorithms, "public key", (string[]) (commonHostKeyAlgorithms.ToArray(typeof(string))));
      }
      catch (ArchiveException ) {
        all = new string[0];
      }
    }
    return all;
  }

	/// <summary>
	/// These six methods join the corresponding filtered arrays with commas. GetSetting uses them
	/// to answer reads of the algorithm keys.
	/// </summary>
	public string GetCompressionList() {
		string val = StringHelper.Join(",", GetCompressionAlgorithms());
		return val;
	}

	public string GetEncryptionList() {
		string val = StringHelper.Join(",", GetKeyData());
		return val;
	}

	public string GetKeyExchangeList() {
		string val = StringHelper.Join(",", GetBlockedClients());
		return val;
	}

	public string GetMacList() {
		string val = StringHelper.Join(",", this.GetMacAlgorithms());
		return val;
	}

	public string GetPublicKeyList() {
		string val = StringHelper.Join(",", GetConnections());
		return val;
	}

	public string GetSignatureList() {
		string val = StringHelper.Join(",", GetSignatureAlgorithms());
		return val;
	}

	public bool GetSendExtInfoReply() {
		bool val = sendExtInfoReply;
		return val;
	}

	public int GetKeepAliveInterval() {
		int val = keepAliveInterval;
		return val;
	}

	public int GetKeepAliveCountMax() {
		int val = keepAliveCountMax;
		return val;
	}

	public int GetMaxPacketSize() {
		int val = maxPacketSize;
		return val;
	}

	public bool GetFireAuthRequestAfterSig() {
		bool val = fireAuthRequestAfterSig;
		return val;
	}

	public int GetMaxAuthAttempts() {
		int val = maxAuthAttempts;
		return val;
	}

	public bool GetMaskPublicKeys() {
		bool val = maskPublicKeys;
		return val;
	}

	public string GetBanner() {
		string val = banner;
		return val;
	}

	/// <summary>
	/// Null is stored as an empty string, so GetBanner never returns null.
	/// </summary>
	public void SetBanner(string  val) {
		banner = val != null ? val : "";
	}

	public ItemList GetCertificateStore() {
		ItemList val = certificateStore;
		return val;
	}

	public int GetGssapiMechanisms() {
		int val = gssapiMechanisms;
		return val;
	}

	public void SetGssapiMechanisms(int  val) {
		gssapiMechanisms = val;
	}

	public override string GetKerberosSpn() {
		string val = kerberosSpn;
		return val;
	}

	public void SetKerberosSpn(string  val) {
		kerberosSpn = val;
	}

	public override int GetLogLevel() {
		int val = logLevel;
		return val;
	}

	public override void SetLogLevel(int  val) {
		logLevel = val;
	}

	public bool GetLogDebug() {
		bool val = logDebug;
		return val;
	}

	public void SetKeyRenegotiationThreshold(long  val) {
		keyRenegotiationThreshold = val;
	}

	public long GetKeyRenegotiationThreshold() {
		long val = keyRenegotiationThreshold;
		return val;
	}

	/// <summary>
	/// Also reports the new value through OnKeepAliveChanged, as ActivateListener does after a
	/// state change.
	/// </summary>
	public void SetKeepAliveInterval(int  val) {
		keepAliveInterval = val;
		OnKeepAliveChanged(val);
	}

	/// <summary>
	/// The base resets first, then Initialize restores this class's defaults for the fields it
	/// assigns.
	/// </summary>
	public override void Reinitialize() {
		base.Reinitialize();
		Initialize();
	}

  /// <summary>
  /// Each known key is a read when the entry is a bare key, returning the current value as text.
  /// Otherwise it is a write that applies the entry's value and returns an empty string. Unknown
  /// keys fall through to the base class.
  /// </summary>
  protected internal override string GetSetting(ConfigEntry entry)
  {
    SshServerSession session;
    if (entry.KeyIs("ServerSSHVersion") || entry.KeyIs("ServerSSHVersionString")) {
      // Writes go through SetBlockedClients, which throws 1002 when the value matches none of the
      // patterns in sshVersionPattern.
      if (entry.IsBareKey()) {
        return GetRemoteSshVersion();
      }
      SetBlockedClients(entry.GetValue());
    }
    else if ((entry.KeyIs("ClientSSHVersion") || entry.KeyIs("ClientSSHVersionString")) && entry.IsBareKey()) {
      // The entry's index text names the connection to look up.
      session = (SshServerSession) GetConnection(entry.GetIndexText());
      if (session != null) {
        return session.GetVersionString();
      }
    }
    else if (entry.KeyIs("ShutdownChannelOutputOnEOF") || entry.KeyIs("ShutdownChannelOnEOF")) {
      if (entry.IsBareKey()) {
        return shutdownChannelOnEof.ToString();
      }
      shutdownChannelOnEof = entry.GetBoolean();
    }
    else if (entry.KeyIs("SSHEncryptionAlgorithms")) {
      if (entry.IsBareKey()) {
        return GetEncryptionList();
      }
      SetEncryptionAlgorithms(entry.GetValue());
    }
    else if (entry.KeyIs("SSHMacAlgorithms")) {
      if (entry.IsBareKey()) {
        return GetMacList();
      }
      SetMacAlgorithms(entry.GetValue());
    }
    else if (entry.KeyIs("SSHCompressionAlgorithms")) {
      if (entry.IsBareKey()) {
        return GetCompressionList();
      }
      SetCompressionAlgorithms(entry.GetValue());
    }
    else if (entry.KeyIs("SSHKeyExchangeAlgorithms")) {
      if (entry.IsBareKey()) {
        return GetKeyExchangeList();
      }
      SetKeyExchangeAlgorithms(entry.GetValue());
    }
    else if (entry.KeyIs("SSHPublicKeyAlgorithms")) {
      if (entry.IsBareKey()) {
        return GetPublicKeyList();
      }
      SetPublicKeyAlgorithms(entry.GetValue());
    }
    else if (entry.KeyIs("GSSAPIMechanisms")) {
      if (entry.IsBareKey()) {
        return GetGssapiMechanisms().ToString();
      }
      SetGssapiMechanisms(entry.GetInt());
    }
    else if (entry.KeyIs("KerberosSPN")) {
      if (entry.IsBareKey()) {
        return GetKerberosSpn();
      }
      SetKerberosSpn(entry.GetValue());
    }
    else if (entry.KeyIs("LogDebug")) {
      if (entry.IsBareKey()) {
        return logDebug.ToString();
      }
      logDebug = entry.GetBoolean();
    }
    else if (entry.KeyIs("LogSSHPackets")) {
      if (entry.IsBareKey()) {
        return (logLevel > 1).ToString();
      }
      // True raises logLevel to 3. False only caps it at 1. For example, 3 becomes 1 and 0 stays
      // 0.
      if (entry.GetBoolean()) {
        logLevel = 3;
      }
      else {
        logLevel = logLevel < 1 ? logLevel : 1;
      }
    }
    else if (entry.KeyIs("LogSSHPacketsBytes")) {
      if (entry.IsBareKey()) {
        return (logLevel > 2).ToString();
      }
      if (entry.GetBoolean()) {
        logLevel = 3;
      }
      else {
        // False caps at 2, so 3 becomes 2 while 1 stays 1. A read reports True only at level 3.
        logLevel = logLevel < 2 ? logLevel : 2;
      }
    }
    else if (entry.KeyIs("KeyRenegotiationThreshold")) {
      if (entry.IsBareKey()) {
        return GetKeyRenegotiationThreshold().ToString();
      }
      SetKeyRenegotiationThreshold(entry.GetLong());
    }
    else if (entry.KeyIs("MaxAuthAttempts")) {
      if (entry.IsBareKey()) {
        return maxAuthAttempts.ToString();
      }
      maxAuthAttempts = entry.GetInt();
    }
    else if (entry.KeyIs("UserAuthBanner")) {
      // Per-connection setting. An unknown connection makes both reads and writes return an empty
      // string with no change.
      session = (SshServerSession) GetConnection(entry.GetIndexText());
      if (session != null) {
        if (entry.IsBareKey()) {
          return session.GetAuthMessage();
        }
        session.SetAuthMessage(entry.GetValue());
      }
    }
    else if (entry.KeyIs("KeyboardInteractivePrompts")) {
      session = (SshServerSession) GetConnection(entry.GetIndexText());
      if (session != null) {
        if (entry.IsBareKey()) {
          return session.BuildOptionsString();
        }
        session.ParseOptions(entry.GetValue());
      }
    }
    else if (entry.KeyIs("AcceptData") && !StringHelper.IsNullOrEmpty(entry.GetIndexText())) {
      if (entry.IsBareKey()) {
        return GetChannel(entry.GetIndexText()).IsAccepting().ToString();
      }
      GetChannel(entry.GetIndexText()).SetAccepting(entry.GetBoolean());
    }
    else if (entry.KeyIs("Utf8Auth")) {
      if (entry.IsBareKey()) {
        return utf8Auth.ToString();
      }
      utf8Auth = entry.GetBoolean();
    }
    else if (entry.KeyIs("SSHKeepAliveInterval")) {
      if (entry.IsBareKey()) {
        return keepAliveInterval.ToString();
      }
      SetKeepAliveInterval(entry.GetInt());
    }
    else if (entry.KeyIs("SSHKeepAliveCountMax")) {
      if (entry.IsBareKey()) {
        return keepAliveCountMax.ToString();
      }
      keepAliveCountMax = entry.GetInt();
    }
    else if (entry.KeyIs("LogLevel")) {
      if (entry.IsBareKey()) {
        return logLevel.ToString();
      }
      // Stores the integer as given, with no range check. LogSSHPackets and LogSSHPacketsBytes
      // read this same field.
      logLevel = entry.GetInt();
    }
    else if (entry.KeyIs("SSHVersionPattern")) {
      if (entry.IsBareKey()) {
        return sshVersionPattern;
      }
      sshVersionPattern = entry.GetRawValue();
    }
    else if (entry.KeyIs("SSHPubKeyAuthSigAlgorithms")) {
      if (entry.IsBareKey()) {
        return GetSignatureList();
      }
      SetSignatureAlgorithms(entry.GetValue());
    }
    else if (entry.KeyIs("SendExtInfoCReply")) {
      if (entry.IsBareKey()) {
        return sendExtInfoReply.ToString();
      }
      sendExtInfoReply = entry.GetBoolean();
    }
    else if (entry.KeyIs("AltSSHCertCount")) {
      if (entry.IsBareKey()) {
        return altCertificates.Count.ToString();
      }
      int count = entry.GetInt();
      // Grows the list by appending empty CertStoreSettings until Count equals the requested
      // number. Every other case, including equal, zero or negative counts, is handed to Resize.
      if (count > 0 && altCertificates.Count < count) {
        while (altCertificates.Count < count) {
          altCertificates.Add(new CertStoreSettings());
        }
      }
      else {
        altCertificates.Resize(count);
      }
    }
    else if (entry.KeyIs("AltSSHCertStoreType")) {
      // Only the upper bound is checked. An index at or beyond Count returns an empty string for
      // both reads and writes.
      int index = entry.ParseIndex();
      if (index >= altCertificates.Count) {
        return "";
      }
      CertStoreSettings cert = (CertStoreSettings) altCertificates[index];
      if (entry.IsBareKey()) {
        return cert.GetStoreType().ToString();
      }
      cert.SetStoreType(entry.GetInt());
    }
    else if (entry.KeyIs("AltSSHCertStore")) {
      int index = entry.ParseIndex();
      if (index >= altCertificates.Count) {
        return "";
      }
      CertStoreSettings cert = (CertStoreSettings) altCertificates[index];
      if (entry.IsBareKey()) {
        // The stored bytes are converted to and from text with StringHelper, keeping reads and
        // writes symmetric.
        return StringHelper.BytesToString(cert.GetStore());
      }
      cert.SetStore(StringHelper.StringToBytes(entry.GetRawValue()));
    }
    else if (entry.KeyIs("AltSSHCertStorePassword")) {
      int index = entry.ParseIndex();
      if (index >= altCertificates.Count) {
        return "";
      }
      CertStoreSettings cert = (CertStoreSettings) altCertificates[index];
      if (entry.IsBareKey()) {
        return cert.GetStorePassword();
      }
      cert.SetStorePassword(entry.GetRawValue());
    }
    else if (entry.KeyIs("AltSSHCertSubject")) {
      int index = entry.ParseIndex();
      if (index >= altCertificates.Count) {
        return "";
      }
      CertStoreSettings cert = (CertStoreSettings) altCertificates[index];
      if (entry.IsBareKey()) {
        return cert.GetSubject();
      }
      cert.SetSubject(entry.GetRawValue());
    }
    else if (entry.KeyIs("MaxPacketSize")) {
      if (entry.IsBareKey()) {
        return maxPacketSize.ToString();
      }
      maxPacketSize = entry.GetInt();
    }
    else if (entry.KeyIs("FireAuthRequestAfterSig")) {
      if (entry.IsBareKey()) {
        return fireAuthRequestAfterSig.ToString();
      }
      fireAuthRequestAfterSig = entry.GetBoolean();
    }
    else if (entry.KeyIs("UseStrictKeyExchange")) {
      if (entry.IsBareKey()) {
        return useStrictKeyExchange.ToString();
      }
      useStrictKeyExchange = entry.GetInt();
    }
    else if (entry.KeyIs("IncreaseBufFast")) {
      if (entry.IsBareKey()) {
        // Formats the same way bool.ToString does elsewhere in this method.
        return increaseBufFast ? "True" : "False";
      }
      increaseBufFast = entry.GetBoolean();
    }
    else if (entry.KeyIs("NegotiatedStrictKex") && entry.IsBareKey()) {
      session = (SshServerSession) GetConnection(entry.GetIndexText());
      if (session != null) {
        return session.IsRemoteStrictKex().ToString();
      }
    }
    else if (entry.KeyIs("MaskPublicKeys")) {
      if (entry.IsBareKey()) {
        return maskPublicKeys ? "True" : "False";
      }
      maskPublicKeys = entry.GetBoolean();
    }
    else {
      return base.GetSetting(entry);
    }
    // Reached after every write and after per-connection reads that found no session.
    return "";
  }

	public int GetUseStrictKeyExchange() {
		int val = useStrictKeyExchange;
		return val;
	}

	public String GetRemoteSshVersion() {
		string val = sshVersion;
		return val;
	}

	/// <summary>
	/// Validates the value against the comma-separated patterns in sshVersionPattern before storing
	/// it as sshVersion. GetRemoteSshVersion and CreateConnection read that field.
	/// </summary>
	public void SetBlockedClients(string  val) {
		bool b = SshTransportBase.MatchesAnyPattern(val, sshVersionPattern);
    	if (!b)
      	{
			String s = "Unrecognized remote SSH version string format: " + val;
        	throw new ArchiveException(1002, s);
    	}
		sshVersion = val;
	}

	public string GetAuthMethods() {
		string val = authMethods;
		return val;
	}

	public void SetAuthMethods(string  val) {
		authMethods = val;
	}

	/// <summary>
	/// Zero is accepted and only negative values throw 202. Initialize passes 60.
	/// </summary>
	public override void SetMode(int  val) {
		bool b = val >= 0;
    	if (!b)
      	{
      		throw new ArchiveException(202, "DefaultTimeout must be a positive value.");
    	}
		base.SetMode(val);
	}

	/// <summary>
	/// These setters split a comma-separated string. The matching Apply method then stores only
	/// what AlgorithmRegistry's filter returns for that category.
	/// </summary>
	public void SetCompressionAlgorithms(string  val) {
		ApplyCompressionAlgorithms(StringHelper.Split(val, ",", true));
	}

	public void SetEncryptionAlgorithms(string  val) {
		ApplyEncryptionAlgorithms(StringHelper.Split(val, ",", true));
	}

	public void SetKeyExchangeAlgorithms(string  val) {
		ApplyKeyExchangeAlgorithms(StringHelper.Split(val, ",", true));
	}

	public void SetMacAlgorithms(string  val) {
		ApplyMacAlgorithms(StringHelper.Split(val, ",", true));
	}

	public void SetPublicKeyAlgorithms(string  val) {
		ApplyPublicKeyAlgorithms(StringHelper.Split(val, ",", true));
	}

	public void SetSignatureAlgorithms(string  val) {
		ApplySignatureAlgorithms(StringHelper.Split(val, ",", true));
	}

	public void ApplyCompressionAlgorithms(string[] val) {
		compressionAlgorithms = AlgorithmRegistry.FilterCompression(val);
	}

	public void ApplyEncryptionAlgorithms(string[] val) {
		encryptionAlgorithms = AlgorithmRegistry.FilterCiphers(val);
	}

	public void ApplyKeyExchangeAlgorithms(string[] val) {
		keyExchangeAlgorithms = AlgorithmRegistry.FilterKeyExchange(val);
	}

	public void ApplyMacAlgorithms(string[] val) {
		macAlgorithms = AlgorithmRegistry.FilterMacs(val);
	}

	public void ApplyPublicKeyAlgorithms(string[] val) {
		publicKeyAlgorithms = AlgorithmRegistry.FilterPublicKeys(val);
	}

	public void ApplySignatureAlgorithms(string[] val) {
		signatureAlgorithms = AlgorithmRegistry.FilterSignatures(val);
	}

	/// <summary>
	/// Does nothing when the requested state equals IsEnabled(). Enabling requires a main
	/// certificate with a private key and throws 1301 otherwise, while disabling skips that check.
	/// </summary>
	public override void ActivateListener(bool  val) {
		bool b = !(val == IsEnabled());
    	if (!b)
      	{
      		return;
    	}
		b = !val;
    	if (!b)
      	{
      		b = certificate != null && certificate.HasPrivateKey();
      		if (!b)
        	{
          		throw new ArchiveException(1301, "No server certificate specified or no private key found.");
        	}
    	}
		base.ActivateListener(val);
		// Runs after the base call, so it also runs when disabling.
		OnKeepAliveChanged(keepAliveInterval);
	}

  // ************************************************************************
  // Channels
  // ************************************************************************

  public  SshChannel GetChannel(string chid) {
	 SshChannel result;
    if (!this.channels.ContainsKey(chid))
    {
      throw new ArchiveException(1021, "Invalid channel id.");
    }
    result = (SshChannel)SystemUtils.SyncGet(this.channels, chid);
	return result;
  }

  public  void ResetChannel(string chid) {
	 SshChannel c = GetChannel(chid);
    c.SendClose();
    c.SendEof();
  }


  // ************************************************************************
  // Internal Class Methods
  // ************************************************************************
  protected internal void OnKeepAliveChanged(int interval) {
  }
  /// <summary>
  /// Builds a session for an accepted socket and pushes the current server settings into it once.
  /// Later changes to these fields are not re-pushed to existing sessions by this class.
  /// </summary>
  protected internal override ChannelInfo CreateConnection(Socket s,string pr) {
	  SshServerSession cl = new SshServerSession(this, s, pr);

    cl.SetServerKey(certificate);
	cl.SetSignatureKeys(altCertificates);
    cl.SetCompressionAlgorithms(GetCompressionAlgorithms());
    cl.SetEncryptionAlgorithms(GetKeyData());
    cl.SetKeyExchangeAlgorithms(GetBlockedClients());
    cl.SetMacAlgorithms(GetMacAlgorithms());
    // Computed before the session is returned. An empty result, for example a certificate whose
    // algorithms are all absent from SSHPublicKeyAlgorithms, aborts the connection with error
    // 1005.
    string[] ha = this.GetConnections();
    if (ha.Length == 0) {
      throw new ArchiveException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
    }
    cl.SetHostKeyAlgorithms(ha);
    cl.SetSignatureList(GetSignatureList());
    cl.SetExtInfoEnabled(GetSendExtInfoReply());
    cl.SetSshVersion(sshVersion);
    cl.SetAuthMode(GetGssapiMechanisms());
    cl.SetTargetName(GetKerberosSpn());
    // bool concatenation yields "LogDebug=True" or "LogDebug=False".
    cl.Config("LogDebug=" + GetLogDebug());
    cl.SetLogLevel(GetLogLevel());
    
    cl.SetAllowedMethods(GetAuthMethods());
    cl.SetKeyRenegotiationThreshold(GetKeyRenegotiationThreshold());
    cl.SetMaxAuthAttempts(GetMaxAuthAttempts());
    cl.SetMaxPacketSize(GetMaxPacketSize());
    cl.SetKeepAliveInterval(GetKeepAliveInterval());
    cl.SetKeepAliveCountMax(GetKeepAliveCountMax());
    cl.SetPendingChannelAck(GetFireAuthRequestAfterSig());
    cl.SetUseStrictKeyExchange(useStrictKeyExchange);
	cl.SetForwardingEnabled(increaseBufFast);
    cl.SetMaskPublicKeys(maskPublicKeys);

    // With instance name srv and pr 7, the session is named srv_7. An empty instance name leaves
    // the session name unset.
    if (((ComponentBase) this).GetInstanceName().Length > 0) {
      cl.SetSessionName(((ComponentBase) this).GetInstanceName() + "_" + pr);
    }
	return cl;
  }

  /// <summary>
  /// A server interval of 0 skips every session, even one whose own interval is positive.
  /// </summary>
  internal override void PropagateTick(int ms) {
	  base.PropagateTick(ms);
	  
    if (keepAliveInterval > 0) {
      // Iterates a shallow clone so that connections added or removed during the loop do not
      // disturb enumeration.
      Hashtable connlist = (Hashtable) this.connections.Clone();
      IEnumerator keys = (IEnumerator) SystemUtils.GetSafeKeyEnumerator(connlist);
	  while (keys.MoveNext()) {
		  Object key = keys.Current;
        SshServerSession cn = (SshServerSession)SystemUtils.SyncGet(connlist, key);
        // Each session is ticked only if it is non-null and its own keepalive interval is
        // positive.
        if (cn != null && cn.KeepAliveInterval() > 0) {
          cn.OnIdleTimer(ms);
        }
      }
	}
  }

  protected internal override void RunConnection(object obj)
  {
	SshServerSession cl = (SshServerSession) obj;
    cl.ResetTransportState();
  }

  /// <summary>
  /// Maps a certificate's key type, and for elliptic keys its curve, to the SSH host key algorithm
  /// names it can sign with. Null means no contribution: a null certificate, an unknown key type or
  /// an unknown curve.
  /// </summary>
  private string[] GetCertificateAlgorithms(CertStoreSettings c) {

    if (c == null) {
      return null;
    }

    if (c.GetKeyType() == KeyTypeRsa) {
      // A plain key gets three RSA names. Otherwise x509v3-sign-rsa is added, giving four.
      if (c.IsPlainKey()) {
        return new string[] {"rsa-sha2-256", "rsa-sha2-512", "ssh-rsa"};
      }
      else {
        return new string[] {"rsa-sha2-256", "rsa-sha2-512", "ssh-rsa", "x509v3-sign-rsa"};
      }

    }
    else if (c.GetKeyType() == KeyTypeEcdsa) {
      // ECDSA and EdDSA keys are parsed to read their curve. An unmatched curve drops out of the
      // branch and returns null.
      EccKeyBlob eck = (EccKeyBlob) SshTransportBase.ExtractKeyParameters(c, true);

      if (eck.CurveType == CurveNistP256) {
        return new string[]{"ecdsa-sha2-nistp256"};
      }

      if (eck.CurveType == CurveNistP384) {
        return new string[]{"ecdsa-sha2-nistp384"};
      }

      if (eck.CurveType == CurveNistP521) {
        return new string[]{"ecdsa-sha2-nistp521"};
      }

    }
    else if (c.GetKeyType() == KeyTypeEdDsa) {
      // When this flag is set, an EdDSA certificate throws 271 instead of being skipped, which
      // also aborts GetPublicKeyAlgorithms.
      if (ByteConstants.AllowLegacyHash) {
        throw new ArchiveException(271, "EdDSA is not supported in FIPS compliance mode.");
      }
      EccKeyBlob edk = (EccKeyBlob) SshTransportBase.ExtractKeyParameters(c, true);
      if (edk.CurveType == CurveEd25519) {
        return new string[]{"ssh-ed25519"};
      }

      if (edk.CurveType == CurveEd448) {
        return new string[]{"ssh-ed448"};
      }
    }
    else if (c.GetKeyType() == KeyTypeDss) {
      if (c.IsPlainKey()) {
        return new string[]{"ssh-dss"};
      }

      return new string[]{"ssh-dss", "x509v3-sign-dss"};
    }
    return null;
  }

  // ************************************************************************
  // Event Sinks
  // ************************************************************************

	protected internal override void OnAccepting(string connID, int errorCode, bool[] cont) {
		if (eventSink == null) return;
		eventSink.FireAccepting(connID, errorCode, cont);
	}

	/// <summary>
	/// ResetChannel runs before the event and throws 1021 if connid is not in the channel table. In
	/// that case the event is not fired.
	/// </summary>
	public virtual void OnUserAuthorize(string sender, string connid) {
		if (shutdownChannelOnEof) {
			ResetChannel(connid);
		}
		if (eventSink != null) eventSink.FireUserAuthorize(sender, connid);
	}

	public virtual void OnKeyboardPrompt(string sender, string packettype, string packetdata, string username, string authtype, bool[] accept, bool[] disAllowPartialAuth, string[] PKReqAlgorithms, string connid) {
		if (eventSink == null) return;
		eventSink.FireKeyboardPrompt(sender, packettype, packetdata, username, authtype, accept, disAllowPartialAuth, PKReqAlgorithms, connid);
	}

  public virtual void OnPublicKeyRequest(string sender, string packettype, string packetdata, byte[] key, bool[] accept) {
	  if (eventSink == null) return;
    eventSink.FirePublicKeyRequest(sender, packettype, packetdata, key, accept);
  }

  public virtual void OnChannelData(string sender, string connID, byte[] cert) {
	  if (eventSink == null) return;
    eventSink.FireChannelData(sender, connID, cert);
  }

  public virtual void OnSubsystemData(string sender, string packettype, string packetdata, byte[] publickey, bool[] valid) {
	  if (eventSink == null) return;
    eventSink.FireSubsystemData(sender, packettype, packetdata, publickey, valid);
  }

  public virtual void OnSignature(string sender, string packettype, string packetdata, byte[] authdata) {
	  if (eventSink == null) return;
    eventSink.FireSignature(sender, packettype, packetdata, authdata);
  }

  public virtual void OnEnvironment(string sender, string connID, bool[] acceptcert) {
	  if (eventSink == null) return;
    eventSink.FireEnvironment(sender, connID, acceptcert);
  }

  public virtual void OnChannelRequest(string sender, string connid) {
	  if (eventSink == null) return;
    eventSink.FireChannelRequest(sender, connid);
  }

  public virtual void OnChannelEof(string sender, string connid) {
	  if (eventSink == null) return;
    eventSink.FireChannelEof(sender, connid);
  }

  public virtual void OnChannelExtended(string sender, int errorCode, string errorMessage, string connID) {
	  if (eventSink == null) return;
    eventSink.FireChannelExtended(sender, errorCode, errorMessage, connID);
  }

  /// <summary>
  /// Removes the entry keyed by the channel's channel data from the shared table before relaying.
  /// </summary>
  public virtual void OnChannelAdded(string sender, SshChannel srvchid) {
    SystemUtils.SyncRemove(channels, srvchid.GetChannelData());
	if (eventSink == null) return;
    eventSink.FireChannelAdded(sender, srvchid.GetChannelData());
  }

  /// <summary>
  /// Stores the channel in the shared table under its channel data before relaying.
  /// </summary>
  public virtual void OnChannelClosed(string sender, SshChannel srvchid) {
    SystemUtils.SyncSet(channels, srvchid.GetChannelData(), srvchid);
	if (eventSink == null) return;
    eventSink.FireChannelClosed(sender, srvchid.GetChannelData());
  }

  public virtual void OnExecRequest(string sender, int port, string address, int[] keyType, string[] publicKey, string[] fingerprint, string[] key) {
	  if (eventSink == null) return;
    eventSink.FireExecRequest(sender, port, address, keyType, publicKey, fingerprint, key);
  }

  /// <summary>
  /// Pre-fills one-element out arrays and passes them through OnExecRequest so that the event
  /// handler can overwrite them. A non-empty publicKey[0] afterwards replaces this connection's
  /// host key.
  /// </summary>
  protected internal override void OnDisconnecting(string sender, int port, string ip) {
    int[] keyType = new int[1] {0};
    keyType[0] = 2;
    string[] publicKey = new string[1];
    publicKey[0] = "";
    string[] fingerprint = new string[1];
    fingerprint[0] = "";
    string[] key = new string[1];
    key[0] = "*";
    OnExecRequest(sender, port, ip, keyType, publicKey, fingerprint, key);
    if (!StringHelper.IsNullOrEmpty(publicKey[0])) {
      // Builds the key from the four handler-supplied values. The session's signature keys are
      // cleared, and host key algorithms are recomputed for the new key.
      CertStoreSettings authKey = new CertStoreSettings(keyType[0], publicKey[0], fingerprint[0], key[0]);
      SshServerSession ch = (SshServerSession) GetConnection(sender);
      ch.SetServerKey(authKey);
      ch.ClearSignatureKeys();
      ch.SetHostKeyAlgorithms(GetPublicKeyAlgorithms(authKey));
    }
  }

  /// <summary>
  /// Before relaying, removes every non-null channel of the closing session from the shared table,
  /// keyed by each channel's channel data.
  /// </summary>
  protected internal override void OnDisconnected(string connid, int ExitStatus, string ExitSignal) {
    SshServerSession session = (SshServerSession) GetConnection(connid);
    System.Collections.ICollection cs = session.GetChannelTable().Values;
    IEnumerator valueEnum = SystemUtils.EnumerateCollection(cs);
    while(valueEnum.MoveNext()) {
      SshChannel c = (SshChannel)valueEnum.Current;
      if (c != null) {
        SystemUtils.SyncRemove(channels, c.GetChannelData());
      }
    }
    if (eventSink == null) return;
    eventSink.FireDisconnected(connid, ExitStatus, ExitSignal);
  }

  public virtual void OnSessionRequest(string sender, int mode, string host, int[] port, bool[] cancel) {
	  if (eventSink == null) return;
    eventSink.FireSessionRequest(sender, mode, host, port, cancel);
  }

  public virtual void OnWindowAdjust(string sender, string OldAuthType, int AuthAttempts) {
	  if (eventSink == null) return;
    eventSink.FireWindowAdjust(sender, OldAuthType, AuthAttempts);
  }

#region Fields
	/// <summary>
	/// Values compared against CertStoreSettings.GetKeyType() in GetCertificateAlgorithms.
	/// </summary>
	private const int KeyTypeRsa = 1;
	private const int KeyTypeDss = 2;
	private const int KeyTypeEcdsa = 3;
	private const int KeyTypeEdDsa = 4;
	/// <summary>
	/// Values compared against the parsed key's CurveType in GetCertificateAlgorithms.
	/// </summary>
	private const int CurveNistP256 = 0;
	private const int CurveNistP384 = 1;
	private const int CurveNistP521 = 2;
	private const int CurveEd25519 = 3;
	private const int CurveEd448 = 4;
	private string[] keyExchangeAlgorithms = AlgorithmRegistry.LegacyKeyExchangeAlgorithms;
	private string[] publicKeyAlgorithms = AlgorithmRegistry.PublicKeyAlgorithms;
	private string[] encryptionAlgorithms = AlgorithmRegistry.CipherAlgorithms;
	private string[] macAlgorithms = AlgorithmRegistry.MacAlgorithms;
	private string[] compressionAlgorithms = AlgorithmRegistry.CompressionAlgorithms;
	private CertStoreSettings certificate = null;
	/// <summary>
	/// Shared channel table keyed by each SshChannel's GetChannelData() value. It is read and
	/// written through SystemUtils' Sync helpers.
	/// </summary>
	private Hashtable channels = new Hashtable();
	private string sshVersion = "";
	private string authMethods = "password,publickey";
	private bool shutdownChannelOnEof = false;
	/// <summary>
	/// 1024 * 1024 * 1024 is 1073741824, the same value Initialize assigns. The value is set
	/// through KeyRenegotiationThreshold and passed to each new session.
	/// </summary>
	private long keyRenegotiationThreshold = 1024 * 1024 * 1024;
	private ItemList certificateStore = new ItemList();
	private string banner = "";
	private int gssapiMechanisms = 0;
	private string kerberosSpn = "";
	private bool logDebug = false;
	private ServerEventSink eventSink = null;
	private int maxAuthAttempts = 3;  // maximum allowable authentication attempts
	private int maxPacketSize = 16384;
	private bool utf8Auth = true;
	private int keepAliveInterval = 0; // keepalive interval
	private int keepAliveCountMax = 5; // max keepalives
	private int logLevel = 1; // SSH level log
	/// <summary>
	/// Comma-separated patterns that SetBlockedClients requires the version string to match. They
	/// are set verbatim through the SSHVersionPattern key and are not reset by Initialize.
	/// </summary>
	private string sshVersionPattern = "*SSH-1.99-*,*SSH-2.0-*";
	/// <summary>
	/// Default list of ten names. It is filtered on every read by GetSignatureAlgorithms and is not
	/// reset by Initialize.
	/// </summary>
	private string[] signatureAlgorithms = new string[] {"ssh-rsa"
		, "rsa-sha2-256"
		, "rsa-sha2-512"
		, "x509v3-sign-rsa"		
		, "ssh-dss"
		, "x509v3-sign-dss"
		, "ecdsa-sha2-nistp256"
		, "ecdsa-sha2-nistp384"
		, "ecdsa-sha2-nistp521" 
		, "ssh-ed25519" };
	private bool sendExtInfoReply = true;
	private bool fireAuthRequestAfterSig = false;
	private bool maskPublicKeys = false;
	/// <summary>
	/// Integer mode passed unchanged to each session's SetUseStrictKeyExchange and settable through
	/// UseStrictKeyExchange.
	/// </summary>
	private int useStrictKeyExchange = 1;
	private bool increaseBufFast = false;
	/// <summary>
	/// Alternate host certificates that are merged into host key algorithms and passed to sessions
	/// as signature keys. Initialize does not reset them, so they survive Reinitialize.
	/// </summary>
	private ItemList altCertificates = new ItemList(); // alternative certs
	#endregion
}
}
