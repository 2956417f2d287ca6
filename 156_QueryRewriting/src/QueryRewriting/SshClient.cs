/*
 * Implements an SSH client session on top of SshSessionBase: connecting, key exchange, server host
 * key checks, user authentication, channel requests and automatic reconnect. A connect enters
 * through SetChannelCounter and then SetConnectionState(true), whose ResetConnectionState calls
 * ConnectCore and then SetCaCerts to authenticate the user for "ssh-connection". Until KexState
 * reaches 4, DispatchMessage sends every incoming packet to HandleKexMessage, which drives
 * HandleDhGroupReply and VerifyDhReply and advances KexState. Key exchange steps share the
 * exchange-value, shared-secret and hash fields that PrepareKeys and the signature check read. The
 * connect, disconnect and reconnect paths hold the lock object ((CryptoSettings)this).x. Events
 * and prompts go to the tunnel object only if it implements SshEventListener or SshAuthCallbacks.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace QueryRewriting {
  /// <summary>
  /// The fields fall into three groups: server host key checks, client authentication and
  /// reconnect, and per-exchange scratch state. Initialize resets only part of them, so the
  /// fingerprint encoding, agent, fallback and wait settings keep their values across Reset.
  /// </summary>
  internal class SshClient : SshSessionBase {
    /// <summary>
    /// These Win32 imports serve agent authentication. SetCaCerts uses FindWindow to detect the
    /// agent window, and AuthenticateWithPageant uses all six to share a named memory mapping with
    /// that window and notify it.
    /// </summary>
    [DllImport("Kernel32", EntryPoint = "CreateFileMapping")]
    private static extern IntPtr CreateFileMapping(IntPtr hFile, uint attributes, uint protect, uint maximumSizeHigh, uint maximumSizeLow, string name);
    [DllImport("Kernel32", EntryPoint = "MapViewOfFile")]
    private static extern IntPtr MapViewOfFile(IntPtr hMapping, uint desiredAccess, uint offsetHigh, uint offsetLow, uint bytesToMap);
    [DllImport("Kernel32", EntryPoint = "UnmapViewOfFile")]
    private static extern int UnmapViewOfFile(IntPtr baseAddress);
    [DllImport("Kernel32", EntryPoint = "CloseHandle")]
    private static extern int CloseHandle(IntPtr handle);
    [DllImport("user32", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string className, string windowName);
    [DllImport("user32", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyDataStruct lParam);

    // server auth
    private Certificate serverHostKey = null;
    /// <summary>
    /// Gives the first value of the accept decision in VerifyDhReply. A configured serverHostKey
    /// comparison can overwrite it, and the fingerprint, CA-key and X.509 checks can change it
    /// afterwards.
    /// </summary>
    private bool acceptAnyServerHostKey = false;
    /// <summary>
    /// A comma-separated list. VerifyDhReply compares it with the host fingerprint in the
    /// configured hash and encoding, and then in the other two hashes.
    /// </summary>
    private string acceptedFingerprints = "";
    /// <summary>
    /// Kept in the three-part, space-separated form that ParseSignedCertificate takes. Setting it
    /// through SetTls12SupportedGroups also reorders the public key algorithm list.
    /// </summary>
    private string acceptedCaKey = "";
    /// <summary>
    /// Uses the same three-part form. When it is set, public key authentication sends its first
    /// part as the algorithm and the decoded middle part as the key, and skips
    /// SelectSignatureAlgorithm.
    /// </summary>
    private string signedSshCert = "";
    private string userName = "";
    private string password = "";
    /// <summary>
    /// Stays null until the first key exchange finishes its checks. Every later exchange must
    /// present the same public key. ResetConnectionState clears it, so a fresh connection verifies
    /// the key again in full.
    /// </summary>
    private Certificate receivedHostKey = null;

    // client auth
    private string passwordPrompt = "";
    /// <summary>
    /// Value 99 selects the custom authentication loop in SetCaCerts, and value 5 enables
    /// gssapi-with-mic. SetUseStrictKeyExchange rejects 5 on unsupported systems.
    /// </summary>
    private int authMode = 2;
    /// <summary>
    /// When true, the first authentication request names the method "none". When false, the request
    /// carries an empty method name and a false flag instead.
    /// </summary>
    private bool allowNone = true;
    /// <summary>
    /// When true, each method sets its methodAttempted slot after one try, so the loop in
    /// SetCaCerts never picks that method again.
    /// </summary>
    private bool doNotRepeatAuthMethods = true;
    private String krbRealm = null;
    private bool krbDelegation = true;
    /// <summary>
    /// When true, a failure reply after a signed public key request is turned into a fabricated
    /// packet of type 52, but only if response.t(response.U() - 1) is 0.
    /// </summary>
    private bool allowRejectedSignature = false;
    /// <summary>
    /// Passed to AlgorithmCatalog.GetGssapiMechanisms, which chooses the mechanism OIDs offered in
    /// gssapi-with-mic.
    /// </summary>
    private int gssAuthType = 0;
    /// <summary>
    /// Read back through GetConfigString. WaitWithTimeout reconnects only when this is above 0, and
    /// a value of 2 makes SetChannelCounter turn reconnect on even if the connect throws.
    /// </summary>
    private int autoReconnect = 0;
    /// <summary>
    /// Read back through GetConnectionTimeout. A value of 0 or below means no limit:
    /// GetKeyExchangeAlgorithmList keeps retrying, and TryConnect reports attemptsLeft as -1.
    /// </summary>
    private int maxRetryCount = 0;
    private int retryInterval = 5; //in seconds
    /// <summary>
    /// At 0, the Z() output of the certificate is used as it stands. Any other value strips the
    /// colons and passes the result through StringHelper2.Us and then UQ. The same rule applies in
    /// VerifyDhReply and in the SSHFingerPrint* reads.
    /// </summary>
    private int sshFingerprintEncoding = 0; //base64

    // other
    private String fingerprintHashAlgorithm = "SHA256";
    /// <summary>
    /// Non-null only while OnVerifyHostKey runs. The SSHFingerPrintMD5/SHA1/SHA256 reads in
    /// ApplyConfigSetting therefore return a value only from inside that callback, and "" at any
    /// other time.
    /// </summary>
    private Certificate verifyingHostKey = null;
    /// <summary>
    /// Compared with ArrayUtil.t(). A reconnect attempt is allowed only once ArrayUtil.t() reaches
    /// this value.
    /// </summary>
    private long nextRetryTime = 0;
    private int retryAttempts = 0;
    /// <summary>
    /// Set only after a successful ResetConnectionState, or by SetChannelCounter when autoReconnect
    /// is 2. It is cleared by a cancel in TryConnect, the 301 stop code, reaching the retry limit,
    /// and logoff.
    /// </summary>
    private bool reconnectEnabled = false;
    /// <summary>
    /// Guards GetKeyExchangeAlgorithmList and WaitWithTimeout against starting a second reconnect
    /// while one is already running.
    /// </summary>
    private bool reconnecting = false;
    private int enablePageantAuth = 0;
    private bool fallbackKeyboardAuth = false;
    private bool waitForChannelClose = true;
    private bool waitForServerDisconnect = false;
    /// <summary>
    /// True only while SetConnectionState(false) closes channels and sends the disconnect. A
    /// finally block resets it even if closing throws.
    /// </summary>
    protected internal bool loggingOff = false;
    private bool tryAllAvailableAuthMethods = false;
    private bool fallbackPasswordAuth = false;
    /// <summary>
    /// Holds the tokens of the GSS key exchange. gssServerToken is set by the KEXGSS continue and
    /// complete messages, and each InitGssKeyExchange or ComputeGssMic call feeds it back into
    /// gssContext and overwrites gssClientToken.
    /// </summary>
    private byte[] gssClientToken = null;
    private byte[] gssServerToken = null;
    /// <summary>
    /// Set by the ML-KEM decapsulation in VerifyDhReply. PrepareKeys later hashes it ahead of the
    /// elliptic-curve secret.
    /// </summary>
    private byte[] mlKemSecret = null;
    /// <summary>
    /// InitGssKeyExchange replaces this with a new context on every call. ComputeGssMic then reuses
    /// that context to sign the gssapi-keyex MIC.
    /// </summary>
    private GssapiContext gssContext = new GssapiContext();

    private SshAuthCallbacks sshCallback = null;
    private SshEventListener sshEventRef = null;

    /// <summary>
    /// The tunnel object may implement both interfaces, and each is stored in its own field.
    /// Initialize runs last, so the field defaults apply no matter what the base constructor did.
    /// </summary>
    public SshClient(object tunnelRef, object socke): base(tunnelRef, null, socke) {
      if (tunnelRef is SshEventListener) {
        sshEventRef = (SshEventListener) tunnelRef;
      }
      if (tunnelRef is SshAuthCallbacks) {
        sshCallback = (SshAuthCallbacks) tunnelRef;
      }
      Initialize();
    }

    /// <summary>
    /// Restores the defaults for connect, authentication and retry. It assigns acceptedCaKey
    /// directly, not through SetTls12SupportedGroups, so the public key algorithm list keeps
    /// whatever order it had.
    /// </summary>
    private void Initialize() {
      serverHostKey = null;
      acceptAnyServerHostKey = false;
      acceptedFingerprints = "";
      acceptedCaKey = "";
      signedSshCert = "";
      userName = "";
      password = "";
      receivedHostKey = null;
      passwordPrompt = "";
      authMode = 2;
      allowNone = true;
      doNotRepeatAuthMethods = true;
      krbRealm = null;
      krbDelegation = true;
      allowRejectedSignature = false;
      gssAuthType = 0;
      autoReconnect = 0;
      maxRetryCount = 0;
      retryInterval = 5; // in seconds
      nextRetryTime = 0;
      retryAttempts = 0;
      reconnectEnabled = false;
      reconnecting = false;
      SetSshVersion("SSH-2.0-IPWorks SSH Client 2024");
      // The preferred group size that SendDhGroupRequest sends. It is 2048 here and can be changed
      // through PreferredDHGroupBits.
      DhGroupSize = 2048;
    }

    /// <summary>
    /// A target that lacks one of the two interfaces leaves the reference already stored for that
    /// interface in place. Only ClearEventTarget clears both.
    /// </summary>
    public override void AssignEventTarget(object tunnelRef) {
      if (tunnelRef is SshEventListener) {
        sshEventRef = (SshEventListener) tunnelRef;
      }
      if (tunnelRef is SshAuthCallbacks) {
        sshCallback = (SshAuthCallbacks) tunnelRef;
      }
      base.AssignEventTarget(tunnelRef);
    }

    public override void ClearEventTarget() {
      sshEventRef = null;
      sshCallback = null;
      base.ClearEventTarget();
    }

    // getters

    public bool GetReadReady() {
      return ChannelOpenAllowed;
    }
    /// <summary>
    /// The getters return fields whose names differ from the method names. GetConfigString returns
    /// autoReconnect, GetConnectionTimeout returns maxRetryCount, GetCompressionAlgorithmList
    /// returns retryInterval, GetTransportBlocking returns acceptAnyServerHostKey,
    /// GetTls12SignatureAlgorithms returns password, and GetKeyExchangeAlgorithms returns
    /// acceptedCaKey. The base.GetConfigString call elsewhere is a separate member, used as the
    /// host name.
    /// </summary>
    public int GetConfigString() {
      return autoReconnect;
    }
    public int GetConnectionTimeout() {
      return maxRetryCount;
    }
    public int GetCompressionAlgorithmList() {
      return retryInterval;
    }
    public Certificate GetServerHostKey() {
      return serverHostKey;
    }
    public bool GetTransportBlocking() {
      return acceptAnyServerHostKey;
    }
    public string GetUsername() { 
      return userName;
    }
    public string GetTls12SignatureAlgorithms() {
      return password;
    }
    public int GetAuthenticationMode() {
      return authMode;
    }
    public int GetPublicKeySignatureAlgorithms() {
      return gssAuthType;
    }
    public string GetKeyExchangeAlgorithms() {
      return acceptedCaKey;
    }

    // setters

    public void SetSshKeepAliveCountMax(int autoReconnect) {
      // Writes autoReconnect, the same field that WaitWithTimeout and SetChannelCounter test.
      this.autoReconnect = autoReconnect;
    }

    public void SetServerHostKey(Certificate serverHostKey) {
      this.serverHostKey = serverHostKey;
    }

    public void SetHostKeyVerified(bool acceptAny) {
      acceptAnyServerHostKey = acceptAny;
    }

    public void SetUsername(string userName) {
      this.userName = userName;
    }

    public void SetPassword(string password) {
      this.password = password;
    }

    /// <summary>
    /// Stores any mode except that 5 throws 702 when CryptoSettings.N() is false. No other value is
    /// checked here.
    /// </summary>
    public void SetUseStrictKeyExchange(int authMode) {
      if (!CryptoSettings.N() && authMode == 5) {
        throw new PgpException(702, "GSSAPIWithMic mode is not supported on this operating system.");
      }
      this.authMode = authMode;
    }

    public void SetGssapiMechanisms(int gssAuthType) {
      this.gssAuthType = gssAuthType;
    }

    /// <summary>
    /// The stored CA key changes which host key algorithms are offered. The code never checks
    /// whether the key parses.
    /// </summary>
    public void SetTls12SupportedGroups(string caKey) {
      acceptedCaKey = caKey;

      // a CA key puts "ssh-rsa-cert-v01@openssh.com" first
      string[] newList = this.GetPublicKeyAlgorithmList();
      ObjectList2 controlList = new ObjectList2();
      
      // Unless StringHelper2.Ha(caKey) holds, the certificate algorithm name goes to the head of
      // the new list.
      if (!StringHelper2.Ha(caKey)) {
        controlList.Add("ssh-rsa-cert-v01@openssh.com"); 
      }
      for (int g = 0; g < newList.Length; g++) {       
        // Entries for which GM(entry, cert name) is true are dropped and the rest keep their
        // order. The certificate name therefore appears only where the head entry above put it.
        if (!StringHelper2.GM(newList[g], "ssh-rsa-cert-v01@openssh.com")) {
          controlList.Add(newList[g]); 
        }
      }
      
      newList = new String[controlList.Count];
      for (int g = 0; g < controlList.Count; g++) {
        newList[g] = (String) controlList[g];
      }
      SetPublicKeyAlgorithmList(newList);
    }

    public void SetTls13SignatureAlgorithms(string fingerprintHashAlgorithm) {
      this.fingerprintHashAlgorithm = fingerprintHashAlgorithm;
    }

    public string GetFingerprintHashAlgorithm() {
      return fingerprintHashAlgorithm;
    }

    /// <summary>
    /// Clears the base state first and then restores this class's defaults.
    /// </summary>
    public override void Reset() {
      base.Reset();
      Initialize();
    }

    /// <summary>
    /// These hooks have empty bodies. TryConnect calls OnConnectionEstablished after a successful
    /// reconnect, and calls OnConnectionError before it rethrows a failure.
    /// </summary>
    protected internal virtual void OnConnectionEstablished() { }

    protected internal virtual void OnConnectionError(int statusCode, string description, int attemptNum, int attemptsLeft) { }

    /// <summary>
    /// Makes one reconnect attempt. It asks CheckReconnectAllowed whether to go on, connects under
    /// the session lock, and reports the result. The attempt number it passes is retryAttempts + 1.
    /// </summary>
    protected internal virtual void TryConnect() {
      if (IsConnected()) {
        return;
      }

      bool[] cancel = new bool[1];
      // Example: maxRetryCount 3 and retryAttempts 1 give 3 - 1 - 1 = 1 attempt left after this
      // one. With maxRetryCount 0 the value is -1, meaning no limit.
      int attemptsLeft = GetConnectionTimeout() > 0 ? GetConnectionTimeout() - retryAttempts - 1 : -1;
      // The empty CheckReconnectAllowed in this class never sets cancel[0]. Only an override can
      // stop the attempt at this point.
      CheckReconnectAllowed(base.GetConfigString(), base.GetConnectionTimeout(), retryAttempts + 1, attemptsLeft, GetConnectionTimeout(), GetCompressionAlgorithmList(), 0, 0, cancel);

      // A cancel turns reconnect off entirely, not just for this attempt. Later WaitWithTimeout
      // calls therefore stop retrying.
      if (cancel[0]) {
        reconnectEnabled = false;
        return;
      }

      bool tookLock = false;
      // This is the same lock object that SetConnectionState, SetChannelCounter and
      // WaitWithTimeout use. The tookLock form makes sure Exit runs only if Enter succeeded.
      System.Object sL = ((CryptoSettings) this).x;
      try {
        Monitor.Enter(sL, ref tookLock);
        try {
          // The connection state is checked outside the lock, so SetConnectionState(true) can
          // still throw code 104 if another caller connected first. The catch below wraps that
          // error like any other.
          SetConnectionState(true);
          if (IsConnected()) {
            retryAttempts = 0;
            OnConnectionEstablished();
          }
        }
        catch (Exception e) {
          // The error is reported only while still disconnected, and then rethrown wrapped.
          // GetKeyExchangeAlgorithmList counts the rethrow as a failed attempt.
          if (!IsConnected()) {
            NotifyError(PgpException.I(e), PgpException.D(e));
            this.OnConnectionError(PgpException.I(e), PgpException.D(e), retryAttempts + 1, attemptsLeft);  
          }

          throw new PgpException(e);
        }
      }
      finally {
        if (tookLock)  {
          Monitor.Exit(sL);
        }
      }
    }

    /// <summary>
    /// Runs at most one timed reconnect attempt. It needs the reconnecting guard to be clear, the
    /// retry limit not reached, and ArrayUtil.t() to have reached nextRetryTime. Example with
    /// maxRetryCount 3: after the third failure retryAttempts is 3, reconnect is turned off, and
    /// error 1037 is raised if still disconnected.
    /// </summary>
    protected internal virtual void GetKeyExchangeAlgorithmList() {
      if (reconnecting) {
        return;
      }
      if (GetConnectionTimeout() <= 0 || retryAttempts < GetConnectionTimeout()) {
        if (ArrayUtil.t() >= nextRetryTime) {
          try {
            reconnecting = true;
            TryConnect();
            // A successful TryConnect, including one that returned early because the session was
            // already connected, resets the failure count.
            retryAttempts = 0;
          }
          catch (Exception ex) {
            retryAttempts++;
            // Turning reconnect off here also keeps the limit check in finally from firing.
            // Resetting the count lets a later manual connect start over.
            if (ex is PgpException && ((PgpException) ex).D() == 301) { // the user stopped reconnecting
              reconnectEnabled = false;
              retryAttempts = 0;
            }
          }
          finally {
            if (reconnectEnabled && GetConnectionTimeout() > 0 && retryAttempts >= GetConnectionTimeout()) {
              reconnectEnabled = false;
              if (!IsConnected()) {
                NotifyError(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
              }
            }

            // Set after success and after failure alike. Example: retryInterval 5 puts the next
            // attempt 5000 past the current ArrayUtil.t().
            nextRetryTime = ArrayUtil.t() + (retryInterval * 1000);
            // Cleared last, so nothing can start a new attempt while the finally block is still
            // updating the counters.
            reconnecting = false;
          }
        }
      }
    }

    /// <summary>
    /// Waits through the base. When automatic reconnect applies, a failure is reported and
    /// negotiation is reset instead of the error propagating, and then one reconnect step runs
    /// under the lock. Otherwise any caught exception is rethrown wrapped.
    /// </summary>
    internal override void WaitWithTimeout(int level) {
      Exception exception = null;
      try {
        base.WaitWithTimeout(level);
      }
      catch (Exception e) {
        exception = e;
      }
      // This branch runs even when the wait succeeded. While connected, the reconnect step only
      // refreshes nextRetryTime, because TryConnect returns at once.
      if (!reconnecting && reconnectEnabled && GetConfigString() > 0) {
        if (exception != null) {
          NotifyError(PgpException.I(exception), PgpException.D(exception));
          // The negotiation state is reset before reconnecting, so the next handshake does not
          // continue a half-finished exchange.
          ResetNegotiation();
        }

        bool tookLock = false;
        System.Object sL = ((CryptoSettings) this).x;
        try {
          Monitor.Enter(sL, ref tookLock);
          GetKeyExchangeAlgorithmList();
        } finally {
          if (tookLock)  {
            Monitor.Exit(sL);
          }
        }
      }
      else {
        if (exception != null) {
          throw new PgpException(exception);
        }
      }
    }

    // GetProperty / SetProperty
    protected internal override string ApplyConfigSetting(ConfigReader k) {
      // Each branch handles one setting name or a pair of aliases. When k.k() is true the branch
      // returns the current value as text. Otherwise it stores what k.X(), k.J(), k.l() or k.m()
      // yields, and the method returns "". Names no branch matches go to the base.
      if (k.U("UseNone")) {
        if (k.k()) {
          return this.allowNone.ToString();
        }
        this.allowNone = k.X();
      }
      else if (k.U("AcceptAnyServerCert") || k.U("SSHAcceptAnyServerHostKey")) {
        if (k.k()) {
          return this.GetTransportBlocking().ToString();
        }
        this.SetHostKeyVerified(k.X());
      }
      else if (k.U("SSHAcceptServerHostKeyFingerPrint")) {
        if (k.k()) {
          return acceptedFingerprints;
        }
        acceptedFingerprints = k.J();
      }
      else if (k.U("SSHAcceptServerCAKey")) {
        if (k.k()) {
          return GetKeyExchangeAlgorithms();
        }
        // Goes through SetTls12SupportedGroups, so setting a CA key also moves the certificate
        // algorithm to the head of the public key algorithm list.
        SetTls12SupportedGroups(k.J());
      }
      else if (k.U("DoNotRepeatAuthMethods")) {
        if (k.k()) {
          return this.doNotRepeatAuthMethods.ToString();
        }
        this.doNotRepeatAuthMethods = k.X();
      }
      else if (k.U("ClientSSHVersion") || k.U("ClientSSHVersionString")) {
        if (k.k()) {
          return this.GetSshVersion();
        }
        SetSshVersion(k.J());
      }
      else if ((k.U("ServerSSHVersion") || k.U("ServerSSHVersionString")) && k.k()) {
        return GetVersionString();
      }
      else if (k.U("KerberosRealm")) {
        if (k.k()) {
          return krbRealm;
        }
        krbRealm = k.m();
      }
      else if (k.U("KerberosDelegation")) {
        if (k.k()) {
          return this.krbDelegation.ToString();
        }
        this.krbDelegation = k.X();
      }
      else if (k.U("GSSAPIMechanisms")) {
        if (k.k()) {
          return GetPublicKeySignatureAlgorithms().ToString();
        }
        SetGssapiMechanisms(k.l());
      }
      else if (k.U("KerberosCacheCredentials")) {
        // The three Kerberos cache settings throw 702 on unsupported systems before any get or
        // set. They act on static GssapiContext members, which all instances share, rather than on
        // this client.
        if (!CryptoSettings.N()) {
          throw new PgpException(702, "KerberosCacheCredentials is not supported on this operating system.");
        }
        if (k.k()) {
          return GssapiContext.k().ToString();
        }
        GssapiContext.l(k.X());
      }
      else if (k.U("KerberosCacheExpiration")) {
        if (!CryptoSettings.N()) {
          throw new PgpException(702, "KerberosCacheExpiration is not supported on this operating system.");
        }
        if (k.k()) {
          return GssapiContext.l().ToString();
        }
        GssapiContext.N(k.l());
      }
      else if (k.U("KerberosReleaseCachedCredentials")) {
        // Runs GssapiContext.c() for a get and for a set alike, and returns "".
        if (!CryptoSettings.N()) {
          throw new PgpException(702, "KerberosReleaseCachedCredentials is not supported on this operating system.");
        }
        GssapiContext.c();
      }
      else if (k.U("PreferredDHGroupBits")) {
        if (k.k()) {
          return this.DhGroupSize.ToString();
        }
        // The value passes through AlgorithmCatalog normalization before it is stored. A read can
        // therefore return a different number than the one set.
        this.DhGroupSize = AlgorithmCatalog.NormalizeDhGroupSize(k.l());
      }
      else if (k.U("MaxDHGroupBits")) {
        if (k.k()) {
          return this.DhMaximumGroupSize.ToString();
        }
        this.DhMaximumGroupSize = AlgorithmCatalog.NormalizeDhMaxGroupSize(k.l());
      }
      else if (k.U("AllowRejectedSignature")) {
        if (k.k()) {
          return this.allowRejectedSignature.ToString();
        }
        this.allowRejectedSignature = k.X();
      }
      else if (k.U("UpdateTerminalSize") && !k.k()) {
        // Takes four comma-separated fields: channel id, width, height, and a flag compared with
        // "true" through I(...) == 0, which gives inChars. Any other field count is ignored
        // without an error.
        String[] values = StringHelper2.GD(k.J(), ",");
        if (values.Length == 4) {
          ResizeTerminal(
            GetChannel(values[0]), (int)StringHelper2.UT(values[1]), (int)StringHelper2.UT(values[2]), 
            I(values[3], "true") == 0
          );
        }
      }
      else if (k.U("SignedSSHCert")) {
        if (k.k()) {
          return signedSshCert ?? "";
        }
        signedSshCert = k.J();
      }
      else if (k.U("SSHPubKeyAuthSigAlgorithms")) {
        if (k.k()) {
          // Reads the base signature algorithm list, the same list SelectSignatureAlgorithm uses
          // as the configured one. A set stores its value through SetServerCaCerts.
          return base.GetPublicKeySignatureAlgorithms();
        }
        this.SetServerCaCerts(k.J());
      }
      else if (k.U("PasswordPrompt")) {
        if (k.k()) {
          return this.passwordPrompt;
        }
        this.passwordPrompt = k.J();
      }
      else if (k.U("AutoReconnect")) {
        if (k.k()) {
          return autoReconnect.ToString();
        }
        autoReconnect = k.l();
      }
      else if (k.U("MaxRetryCount")) {
        if (k.k()) {
          return maxRetryCount.ToString();
        }
        maxRetryCount = k.l();
      }
      else if (k.U("RetryInterval")) {
        if (k.k()) {
          return retryInterval.ToString();
        }
        retryInterval = k.l();
      }
      else if (k.U("SSHFingerprintHashAlgorithm")) {
        if (k.k()) {
          return GetFingerprintHashAlgorithm();
        }
        SetTls13SignatureAlgorithms(k.J());
      }
      else if (k.U("SSHFingerprintEncoding")) {
        if (k.k()) {
          return sshFingerprintEncoding.ToString();
        }
        sshFingerprintEncoding = k.l();
      }
      else if (k.U("EnablePageantAuth")) {
        if (k.k()) {
          return enablePageantAuth.ToString();
        }
        // A nonzero value is rejected on unsupported systems, while 0 is always accepted. The
        // value is read a second time when it is stored.
        if (!CryptoSettings.N() && k.l() != 0) {    
          throw new PgpException(702, "EnablePageantAuth is not supported on this operating system.");
        }
        enablePageantAuth = k.l();
      }
      else if (k.U("FallbackKeyboardAuth")) {
        if (k.k()) {
          return fallbackKeyboardAuth.ToString();
        }
        fallbackKeyboardAuth = k.X();
      }
      else if (k.U("FallbackPasswordAuth")) {
        if (k.k()) {
          return this.fallbackPasswordAuth.ToString();
        }
        this.fallbackPasswordAuth = k.X();
      }
      else if (k.U("WaitForServerDisconnect")) {
        if (k.k()) {
          return waitForServerDisconnect.ToString();
        }
        waitForServerDisconnect = k.X();
      }
      else if (k.U("WaitForChannelClose")) {
        if (k.k()) {
          return waitForChannelClose.ToString();
        }
        waitForChannelClose = k.X();
      }
      else if (k.U("TryAllAvailableAuthMethods")) {
        if (k.k()) {
          return tryAllAvailableAuthMethods.ToString();
        }
        tryAllAvailableAuthMethods = k.X();
      }
      else if (k.U("SSHFingerPrintMD5") && k.k()) {
        if (verifyingHostKey != null) {
          return sshFingerprintEncoding == 0? 
            verifyingHostKey.Z("MD5") : 
            StringHelper2.UQ(StringHelper2.Us(verifyingHostKey.Z("MD5").Replace(":", "")));
        }
      }
      else if (k.U("SSHFingerPrintSHA1") && k.k()) {
        if (verifyingHostKey != null) {
          return sshFingerprintEncoding == 0? 
            verifyingHostKey.Z("SHA1") : 
            StringHelper2.UQ(StringHelper2.Us(verifyingHostKey.Z("SHA1").Replace(":", "")));
        }
      }
      else if (k.U("SSHFingerPrintSHA256") && k.k()) {
        if (verifyingHostKey != null) {
          return sshFingerprintEncoding == 0? 
            verifyingHostKey.Z("SHA256") : 
            StringHelper2.UQ(StringHelper2.Us(verifyingHostKey.Z("SHA256").Replace(":", "")));
        }
      }
      else if (k.U("SendExtInfoC")) {
        if (k.k()) {
          return ExtInfoEnabled.ToString();
        }
        ExtInfoEnabled = k.X();
      }
      else {
        return base.ApplyConfigSetting(k);
      }

      // Returned for every set, and for reads whose branch produced no value.
      return "";
    }

    private void BeforeDisconnect() {
    }

    /// <summary>
    /// The connect entry point. It passes the host name and port to SetDebugString and
    /// base.WriteDebugText, then calls SetConnectionState(true). The finally block runs whether or
    /// not the connect throws, and any exception then propagates.
    /// </summary>
    public virtual void SetChannelCounter(string hostName, int port) {
      bool tookLock = false;
      System.Object sL = ((CryptoSettings) this).x;
      try {
        Monitor.Enter(sL, ref tookLock);
        try {
          SetDebugString(hostName);
          base.WriteDebugText(port);
          SetConnectionState(true);
        }
        finally {
          // With autoReconnect 2, reconnect is turned on even after a failed first connect, so
          // later WaitWithTimeout calls keep retrying.
          if (GetConfigString() == 2) {
            reconnectEnabled = true;
          }

          ProcessPendingEvents();
          this.AfterConnect();
        }
      }
      finally {
        if (tookLock)  {
          Monitor.Exit(sL);
        }
      }
    }

    /// <summary>
    /// A true argument performs a full connect, with handshake and authentication, through
    /// ResetConnectionState. A false argument performs an orderly logoff. Both run under the
    /// session lock.
    /// </summary>
    public override void SetConnectionState(bool doConnect) {
      bool tookLock = false;
      System.Object sL = ((CryptoSettings) this).x;
      try 
      {
        Monitor.Enter(sL, ref tookLock);
        if (doConnect) {
          if (this.IsConnected()) {
            String info = "Already connected. If you want to reconnect, close the current connection first.";
            throw new PgpException(104, info);
          }
          try {
            // reconnectEnabled is set only after ResetConnectionState returns. A failed connect
            // therefore leaves it unchanged.
            ResetConnectionState();
            reconnectEnabled = true;
          }
          catch (PgpException ex) {
            // Every failure disconnects the base first. Code 1200 then triggers one more full
            // connect by calling this method again. Monitor locks are reentrant, so the nested
            // Enter succeeds on the same thread.
            base.SetConnectionState(false);   
            if (doConnect && ex.D() == 1200) {
              this.SetConnectionState(true);
            }
            else {
              throw new PgpException(ex);
            }
          } 
          catch (Exception ex) { 
            base.SetConnectionState(false);
            // Errors that are not PgpException are wrapped with code 1036, and their own
            // description is appended to the message.
            throw new PgpException(ex, 1036, "SSH connection failed: " + PgpException.D(ex)); 
          }
        } else {
          // When not connected, a disconnect request does nothing at all.
          if (this.IsConnected()) {
            // Reconnect is turned off before any channel is closed, so errors raised during logoff
            // do not trigger an automatic reconnect.
            BeforeDisconnect();
            reconnectEnabled = false;
            loggingOff = true; 
            try {  
              Hashtable channelIds = GetChannels();
              IEnumerator channelEnum = DictionaryHelper.O(channelIds);
              // Each channel's BZ() is called and its errors are swallowed, so one failing channel
              // does not stop the logoff.
              while (channelEnum.MoveNext()) {
                string channelID = (string) channelEnum.Current;
                try {
                  ((SshChannel) DictionaryHelper.Y(channelIds, channelID)).BZ();
                }
                catch (Exception) { }
              }

              SendDisconnect(11, "logoff");
              // Waiting happens only when ewj is true and at least one of the two wait settings is
              // on.
              bool waitForClose = ewj && (waitForChannelClose || waitForServerDisconnect);
              try {
                if (waitForClose) {
                  base.A();
                }
                
                if (waitForChannelClose) {
                  // Keeps calling @as() while connected and the channel table is not empty. If
                  // either condition ends, the wait ends.
                  while (IsConnected() && DictionaryHelper.k(channelIds) > 0) {
                    @as();
                  }
                }
              }
              finally {
                channelIds.Clear();
                // With waitForServerDisconnect, only the server side ends the connection, and the
                // loop runs until IsConnected turns false. Otherwise the base closes the
                // connection here.
                if (waitForServerDisconnect) {
                  while (IsConnected()) {
                    @as();
                  }
                }
                else {
                  base.SetConnectionState(false);
                }

                if (waitForClose) {
                  ProcessPendingEvents();
                }
              }
            }
            finally {
              loggingOff = false;
            }
          }
        }
      }
      finally {
        if (tookLock)  {
          Monitor.Exit(sL);
        }
      }
    }

    /// <summary>
    /// Order matters here. The negotiation and stored host key are cleared first, so VerifyDhReply
    /// performs a full first-time check. ConnectCore and the base reset run next, and
    /// authentication comes only after them.
    /// </summary>
    protected internal override void ResetConnectionState() {
      ResetNegotiation();
      receivedHostKey = null;
      LogInfo(CryptoSettings.evr);
      ((SecureTcpClient) this).SetSingleLineMode(true);
      ConnectCore(true, true);
      base.ResetConnectionState();
      SetCaCerts("ssh-connection");
      ProcessPendingEvents();
    }

    private void AfterConnect() {
    }

    public virtual void Logoff() {
      LogEvent(1, "Starting SSH client logoff", "Info");
      SetConnectionState(false);
    }

    /// <summary>
    /// Starts a new key exchange. receivedHostKey is kept, so VerifyDhReply only checks that the
    /// server presents the same key.
    /// </summary>
    public void Close2() {
      BeginKeyExchange();
    }

    /// <summary>
    /// Opens a channel and returns channel.Z() as text, the same value this class uses in log text
    /// and events for the channel.
    /// </summary>
    public string SetTls13KeyShareGroups(string remotehost) {
      SshChannel dtcp = OpenChannel(remotehost, null);
      return dtcp.Z().ToString();
    }

    public string ExecuteCommandWithParams(string remotehost, int remoteport, string originatorip, int originatorport) {
      SshChannel dtcp = OpenDirectChannel(remotehost, remoteport, originatorip, originatorport);
      return dtcp.Z().ToString();
    }

    /// <summary>
    /// Only hostFilePath is used to look up the channel. The remaining arguments go in order to
    /// RequestTerminal as channel type, width, height, inChars and terminal info.
    /// </summary>
    public void OpenTerminal(string hostFilePath, string hostFileFormat, int type, int port, bool allowReadOnly, string knownHostsFilter) {
      RequestTerminal(GetChannel(hostFilePath), hostFileFormat, type, port, allowReadOnly, knownHostsFilter);
    }

    /// <summary>
    /// subsystemName is used as the channel id for GetChannel. The request type and data are passed
    /// on unchanged.
    /// </summary>
    public void StartSubsystem(string subsystemName, string requestType, string requestData) {
      this.RequestService(GetChannel(subsystemName), requestType, requestData);
    }

    protected internal override void OnInitialize() {
      SetRemotePort(22);
    }

    protected internal override String NegotiateAlgorithm(String[] clientEncs, String[] serverEncs) {
      return SshSessionBase.FindCommonAlgorithm(clientEncs, serverEncs);
    }

    /// <summary>
    /// The four setters cross over. The BigNumber forms store ClientExchangeKey and
    /// ServerExchangeKey, and the byte forms store ExchangeValueB (our value) and ExchangeValueA
    /// (the server's). PrepareKeys reads the server's value from ExchangeValueA and from
    /// ServerExchangeKey.
    /// </summary>
    public override void SetExchangeValue(BigNumber value) { // classic DH
      ClientExchangeKey = value;
    }
    public override void SetSharedSecret(BigNumber value) {
      ServerExchangeKey = value;
    }
    public override void SetExchangeValue(byte[] value) {
      ExchangeValueB = value;
    }
    public override void SetSharedSecret(byte[] value) {
      ExchangeValueA = value;
    }

    /// <summary>
    /// Computes the shared secret for whichever kind of exchange was negotiated. The elliptic-curve
    /// kinds combine EcHostKey with the server's ExchangeValueA. ML-KEM hashes mlKemSecret and then
    /// that same elliptic-curve secret with SHA256 into GexMaximum. Classic DH passes
    /// ServerExchangeKey, DhLocalValue, DhPrime and DhGenerator to ModularMul.
    /// </summary>
    public override void PrepareKeys() {
      if (AlgorithmCatalog.IsEcdhOrCurve25519(KeyExchangeAlgorithm) || AlgorithmCatalog.IsGssNistOrCurve25519(KeyExchangeAlgorithm)) { // elliptic-curve
        byte[] encodedKeyField = null;
        try {
          encodedKeyField = CryptoEngine.DeriveSharedSecret(EcHostKey, new EcKey(EcHostKey.fzs, ExchangeValueA));
        }
        catch (Exception ex) {
          // Derivation failures here go to NotifyError with code 1038, or 1034 in the classic
          // branch, and are not thrown. Only the SHA256 step in the ML-KEM branch throws.
          NotifyError(1038, PgpException.D(ex));
        }
        DhSharedSecret = new BigNumber(1, encodedKeyField);
      }
      else if (AlgorithmCatalog.IsMlKem768KeyExchange(KeyExchangeAlgorithm)) { // hybrid ML-KEM
        byte[] encodedKeyField = null;
        try {
          encodedKeyField = CryptoEngine.DeriveSharedSecret(EcHostKey, new EcKey(EcHostKey.fzs, ExchangeValueA));
        }
        catch (Exception ex) {
          NotifyError(1038, PgpException.D(ex));
        }

        CryptoEngine sha256 = new CryptoEngine();
        try {
          sha256.InitHash("SHA256"); 
          sha256.HashData(mlKemSecret, false);
          sha256.HashData(encodedKeyField, true);
        }
        catch (Exception ex) {
          throw new PgpException(ex);
        }
        GexMaximum = sha256.GetHash();
      }
      else {
        try {
          DhSharedSecret = CryptoEngine.ModularMul(ServerExchangeKey, DhLocalValue, DhPrime, DhGenerator);
        }
        catch (Exception ex) {
          NotifyError(1034, PgpException.D(ex));
        }
      }
    }

    public override void SetLocalVersion(string version) {
      LocalVersionString = version;
    }
    public override void SetRemoteVersion(String version) {
      RemoteVersionString = version;
    }
    public override String GetVersionString() {
      return RemoteVersionString;
    }
    /// <summary>
    /// Only records the KEXINIT bytes in LocalKexInit. Nothing is written to the connection here.
    /// </summary>
    public override void SendKexInit(byte[] kexInit) {
      LocalKexInit = kexInit;
    }
    public override void SetRemoteKexInit(byte[] kexInit) {
      RemoteKexInit = kexInit;
    }

    /// <summary>Starts the key exchange chosen from the server's KEXINIT.</summary>
    protected internal override void ReadRemoteKexInit(BitBuffer connMsg) {
      // The base parses the server's KEXINIT first, which fixes KeyExchangeAlgorithm for the tests
      // that follow. The tests run in order: group exchange, then ECDH or curve25519, then GSS,
      // then ML-KEM, with classic DH as the fallback. HandleKexMessage handles the replies.
      base.ReadRemoteKexInit(connMsg);
      byte[] encodedKeyField;

      if (AlgorithmCatalog.IsGexKeyExchange(KeyExchangeAlgorithm)) {
        SendDhGroupRequest();
      }
      else if (AlgorithmCatalog.IsEcdhOrCurve25519(KeyExchangeAlgorithm)) { // ecdh
        SendEcdhInit();
      }
      else if (AlgorithmCatalog.IsGssKeyExchange(KeyExchangeAlgorithm)) { // GSS-API key exchange
        // For GSS, a single packet of type 30 carries gssClientToken followed by our public value.
        // That value is the elliptic-curve point that SendEcdhInit stores without sending for GSS
        // names, or the DH value from InitializeDhGroup.
        encodedKeyField = CryptoSettings.a;
        if (AlgorithmCatalog.IsGssNistOrCurve25519(KeyExchangeAlgorithm)) {
          SendEcdhInit();
          encodedKeyField = ExchangeValueB;
        }
        else {
          InitializeDhGroup();
          encodedKeyField = GetClientExchangeKey().l();
        }
        InitGssKeyExchange();
        connMsg = SshSessionBase.CreatePacket(30); 
        connMsg.CV(gssClientToken);
        connMsg.CV(encodedKeyField);
        this.SendPacketCore(connMsg, true);
      }
      else if (AlgorithmCatalog.IsMlKem768KeyExchange(KeyExchangeAlgorithm)) { // mlkem768x25519-sha256
        SendPostQuantumInit();
      }
      else {
        // The classic DH branch sends only our exchange value. The reply arrives as type 31 while
        // KexState is 1.
        InitializeDhGroup();
        LogInfo("Sending Diffie-Hellman key exchange initialization request.");
        connMsg = SshSessionBase.CreatePacket(30);
        connMsg.CV(GetClientExchangeKey().l());
        this.SendPacketCore(connMsg, true);
      }
    }

    /// <summary>
    /// Sends the group-size request with a fixed minimum of 1024, the preferred DhGroupSize, and
    /// DhMaximumGroupSize. With the default size this gives 1024, 2048 and the configured maximum.
    /// </summary>
    protected internal void SendDhGroupRequest() {
      LogInfo("Sending Diffie-Hellman Group key exchange initialization request.");

      // When CryptoSettings.evv is set, a preferred size above 4096 throws before anything is
      // sent.
      if (CryptoSettings.evv && DhGroupSize > 4096) {
        throw new PgpException(1034, "The DH key size should less than or equal to 4096 bits.");
      }

      BitBuffer connMsg = SshSessionBase.CreatePacket(34);
      connMsg.CI(1024);
      connMsg.CI(DhGroupSize);
      connMsg.CI(DhMaximumGroupSize);
      this.SendPacketCore(connMsg, true);
    }

    /// <summary>
    /// Creates our elliptic-curve key and sets the exchange hash according to the algorithm name,
    /// then stores our public value in ExchangeValueB. For GSS names the packet is not sent, so
    /// that ReadRemoteKexInit can send it together with the GSS token.
    /// </summary>
    protected internal void SendEcdhInit() {
      LogInfo("Sending ECDH key exchange initialization request.");

      try {
        BitBuffer connMsg = SshSessionBase.CreatePacket(30); // SSH_MSG_KEX_ECDH_INIT = 30
        byte[] encodedKeyField;

        if (KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp256") || KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssNistp256Sha256)) {
          EcHostKey = CryptoEngine.CreateEdCurve(0);
          ExchangeHasher.InitHash("SHA256");
        }
        else if (KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp384")) {
          EcHostKey = CryptoEngine.CreateEdCurve(1);
          ExchangeHasher.InitHash("SHA384");
        }
        else if (KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp521")) {
          EcHostKey = CryptoEngine.CreateEdCurve(2);
          ExchangeHasher.InitHash("SHA512");
        }
        else if (KeyExchangeAlgorithm.Equals("curve25519-sha256") || KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssCurve25519Sha256)) {
          EcHostKey = CryptoEngine.CreateEdCurve(5);
          ExchangeHasher.InitHash("SHA256");
        }
        encodedKeyField = CryptoSettings.a;
      
        // The curve25519 names send EcHostKey.Q, while the NIST names send EcHostKey.D(false).
        if (KeyExchangeAlgorithm.Equals("curve25519-sha256") || KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssCurve25519Sha256)) {
          encodedKeyField = EcHostKey.Q;
        }
        else {
          encodedKeyField = EcHostKey.D(false);
        }
        SetExchangeValue(encodedKeyField);

        if (!AlgorithmCatalog.IsGssKeyExchange(KeyExchangeAlgorithm)) {
          connMsg.CV(encodedKeyField);
          this.SendPacketCore(connMsg, true);
        }
      }
      catch (CryptographicException ex) {
        throw new PgpException(1038, PgpException.D(ex));
      }
    }

    /// <summary>
    /// Builds the hybrid exchange value. Index 0 of the ML-KEM pair stays local as ExchangeValueD,
    /// for the decapsulation in VerifyDhReply, and index 1 (ExchangeValueC) is sent.
    /// </summary>
    protected internal void SendPostQuantumInit() {
      LogInfo("Sending Post-Quantum Traditional key exchange initialization request.");

      try {
        BitBuffer connMsg = SshSessionBase.CreatePacket(30); // SSH_MSG_KEX_ECDH_INIT = 30
        
        if (KeyExchangeAlgorithm.Equals("mlkem768x25519-sha256")) {
          EcHostKey = CryptoEngine.CreateEdCurve(5);
          ExchangeHasher.InitHash("SHA256");
          byte[][] mlkemKeyPair = CryptoEngine.GetDhParameterSet(768);
          ExchangeValueD = mlkemKeyPair[0];
          ExchangeValueC = mlkemKeyPair[1];
        }

        // public keys exchange
        GexMinimum = new byte[ExchangeValueC.Length + EcHostKey.Q.Length];
        ArrayUtil.U(ExchangeValueC, 0, GexMinimum, 0, ExchangeValueC.Length);
        ArrayUtil.U(EcHostKey.Q, 0, GexMinimum, ExchangeValueC.Length, EcHostKey.Q.Length);
        SetExchangeValue(EcHostKey.Q);
        
        connMsg.CV(GexMinimum);
        this.SendPacketCore(connMsg, true);
      }
      catch (CryptographicException ex) {
        throw new PgpException(1038, PgpException.D(ex));
      }
    }

    /// <summary>
    /// Handles the server's group choice. The prime and generator are read as positive numbers, the
    /// hash is set (SHA256 for DhGexSha256, otherwise SHA1), a key pair is made with ModularExp,
    /// and our public half is sent in a type 32 packet. HandleKexMessage calls this only in
    /// KexState 1.
    /// </summary>
    protected internal void HandleDhGroupReply(BitBuffer data) {
      DhPrime = new BigNumber(1, data.KN());
      DhGenerator = new BigNumber(1, data.KN());

      int safePrimeBits = DhPrime.X();
      try {
        if (KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGexSha256)) {
          ExchangeHasher.InitHash("SHA256"); 
        }
        else {
          ExchangeHasher.InitHash("SHA1"); 
        }
        
        BigNumber[] composites = CryptoEngine.ModularExp(DhGenerator, DhPrime, safePrimeBits);
        // Element 0 stays local as DhLocalValue for PrepareKeys. Element 1 becomes
        // ClientExchangeKey through SetExchangeValue, and ClientExchangeKey.l() is what gets sent.
        DhLocalValue = composites[0];
        this.SetExchangeValue(composites[1]);
      }
      catch (CryptographicException ex) {
        string info = "Cannot set diffie-hellman group: " + PgpException.D(ex);
        throw new PgpException(1034, info);
      }

      LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + safePrimeBits + " bits.");
      data = SshSessionBase.CreatePacket(32);
      data.CV(ClientExchangeKey.l());
      this.SendPacketCore(data, true);
    }

    /// <summary>
    /// Checks the server's exchange reply in packet order: host key blob, then server exchange
    /// value, then signature. The host key is fully judged on the first exchange and only matched
    /// on later ones. The signature must verify over the exchange hash before DeriveKeys runs.
    /// </summary>
    protected internal void VerifyDhReply(BitBuffer msg) {
      LogInfo("Verifying server's Diffie-Hellman key exchange response.");

      byte[] hk = msg.KN();
      // The raw host key bytes are recorded before any parsing, so they are in place even when a
      // later check throws.
      SetKexExtraData(hk);      
      byte[] resultc = CryptoSettings.a;
      bool result = false;
      string rsaCAKeyAlgorithm = "";
      string rsaCAKeyFinger = "";

      Certificate fp = null;
      // For the RSA certificate algorithm, fp holds the plain ssh-rsa key rebuilt by
      // ParseSignedHostKey, resultc holds the CA key bytes, and result holds the outcome of the
      // certificate's own checks.
      if (StringHelper2.GM(ServerHostKeyAlgorithm, "ssh-rsa-cert-v01@openssh.com")) {
        Hashtable certHk = ParseSignedHostKey(hk);
        fp = new Certificate(10, (byte[]) DictionaryHelper.Y(certHk, "HostKey"), "", "");
        resultc = (byte[]) DictionaryHelper.Y(certHk, "CAKey");
        result = StringHelper2.GM("true", (String) DictionaryHelper.Y(certHk, "Result"));
      }
      else if (SshSessionBase.IsX509Algorithm(ServerHostKeyAlgorithm)) {
        fp = new Certificate(hk);
        rsaCAKeyAlgorithm = fp.jC();
        rsaCAKeyFinger = fp.js();
      }
      else {
        fp = new Certificate(10, hk, "", "");
      }

      if (this.receivedHostKey == null) {
        this.receivedHostKey = fp;

        bool[] acceptState = new bool[1];
        // An array is used so that OnVerifyHostKey can change the decision in place.
        acceptState[0] = acceptAnyServerHostKey;

        // Check the configured server host key:
        if (serverHostKey != null) {
          // When both handles exist, equality of the keys replaces the accept-any flag. A
          // configured key that does not match therefore rejects the server even if accept-any is
          // on.
          CertificateHandle expectedPublicKey = serverHostKey.kg();
          CertificateHandle serverPublicKey = this.receivedHostKey.kg();
          if (expectedPublicKey != null && serverPublicKey != null) {
            acceptState[0] = expectedPublicKey.Equals(serverPublicKey);
          }
        }

        // Check fingerprint:
        String hostFingerprint = sshFingerprintEncoding == 0 ? this.receivedHostKey.Z(GetFingerprintHashAlgorithm()) : // base64
          StringHelper2.UQ(StringHelper2.Us(this.receivedHostKey.Z(GetFingerprintHashAlgorithm()).Replace(":", ""))); // base16

        // The fingerprint list is tried only while nothing has accepted the key yet. Each loop
        // stops at its first match.
        if (acceptedFingerprints != null && acceptedFingerprints.Length > 0) {
          String[] fingerprints = StringHelper2.I(acceptedFingerprints, ",", true, false);
          if (fingerprints != null && fingerprints.Length > 0) {
            for (int i = 0; !acceptState[0] && i < fingerprints.Length; i++) {
              acceptState[0] |= StringHelper2.GM(hostFingerprint, fingerprints[i]);
            }

            if (!acceptState[0]) {
              // The second pass tries the two hashes other than the configured one, in the same
              // encoding. Example: with SHA256 configured and an MD5 fingerprint in the list,
              // SHA256 is skipped, SHA1 fails and MD5 matches.
              String[] fingerprintHashMethods = { "SHA256", "SHA1", "MD5" };
              for (int f = 0; f < fingerprintHashMethods.Length; f++) {
                if (StringHelper2.GM(fingerprintHashMethods[f], GetFingerprintHashAlgorithm())) {
                  continue;
                }
                var otherFinger = sshFingerprintEncoding == 0 ? this.receivedHostKey.Z(fingerprintHashMethods[f]) : // base64
                  StringHelper2.UQ(StringHelper2.Us(this.receivedHostKey.Z(fingerprintHashMethods[f]).Replace(":", ""))); // base16
                for (int i = 0; !acceptState[0] && i < fingerprints.Length; i++) {
                  acceptState[0] |= StringHelper2.GM(otherFinger, fingerprints[i]);
                }
                if (acceptState[0]) {
                  break;
                }
              }
            }
          }
        }

        // Check the CA key that signed the host certificate:
        if (!acceptState[0] && result && resultc.Length > 0 && !StringHelper2.Ha(acceptedCaKey)) {
          if (StringHelper2.GG(resultc, ParseSignedCertificate(acceptedCaKey, null))) {
            acceptState[0] = true;
          }
        }

        // Validate X.509 host certificates:
        String descOrMsgPart = "";
        if (SshSessionBase.IsX509Algorithm(ServerHostKeyAlgorithm)) {
          String[] signingKeyOut = new String[1];
          String[] diagnostic = new String[1];
          uint validationStatus = 0;
          bool validated = false;
          try {
            // Validation text, from the validator or from an exception, becomes descOrMsgPart,
            // which OnVerifyHostKey receives.
            validationStatus = KeyFormatter.ValidateCertificate(receivedHostKey, "", "", "", 0, signingKeyOut, diagnostic);
            validated = true;
          }
          catch (Exception ex) {
            diagnostic[0] = PgpException.D(ex);
          }
          
          // For X.509 host keys a completed validation overrides every earlier decision. If the
          // validation throws, the earlier decision stands.
          if (validated) {
            acceptState[0] = validationStatus == 0;
          }
          if (!StringHelper2.Ha(diagnostic[0])) {
            descOrMsgPart = diagnostic[0];
          }
        }

        // Exposes the key to the SSHFingerPrint* reads for the length of the callback only.
        verifyingHostKey = receivedHostKey;
        this.OnVerifyHostKey(hk, hostFingerprint, ServerHostKeyAlgorithm, rsaCAKeyAlgorithm, rsaCAKeyFinger, descOrMsgPart, acceptState);
        verifyingHostKey = null;  

        // The decision is final only after the callback. A false value aborts the exchange with
        // 1030.
        if (!acceptState[0]) {
          throw new PgpException(1030, "Server's host key has been rejected by user.");
        }
      }
      else {
        LogInfo("Verifying that server's host key matches original.");
        // fp is the key just received and receivedHostKey is the one stored at the first exchange.
        // If either handle is null, the keys count as different and 1030 is thrown.
        CertificateHandle origPublicKey = fp.kg();
        CertificateHandle reNegotPublicKey = receivedHostKey.kg();
        bool keyVerified = false;

        if (origPublicKey != null && reNegotPublicKey != null) {
          keyVerified = origPublicKey.Equals(reNegotPublicKey);
        }

        if (!keyVerified) {
          throw new PgpException(1030, "Server's host key was different during key renegotiation.");
        }
        LogInfo("Verified server's host key matched original.");
      }

      // The server's value goes to ExchangeValueA for the curve exchanges and to ServerExchangeKey
      // for classic DH. PrepareKeys reads it from there.
      if (AlgorithmCatalog.IsEcdhOrCurve25519(KeyExchangeAlgorithm)) {
        SetSharedSecret(msg.KN());
      }
      else if (AlgorithmCatalog.IsMlKem768KeyExchange(KeyExchangeAlgorithm)) {
        GexPreferred = msg.KN();
        // The reply must hold exactly 1088 + 32 = 1120 bytes. The first 1088 go to C for
        // decapsulation, and the last 32 go to ExchangeValueA as the curve part.
        if (GexPreferred == null || GexPreferred.Length != 1088 + 32) {
          throw new PgpException(1038, "Invalid ML-KEM key exchange reply length.");
        }
        byte[] C = new byte[1088];
        byte[] K = new byte[32];
        ArrayUtil.U(GexPreferred, 0, C, 0, 1088);
        ArrayUtil.U(GexPreferred, 1088, K, 0, 32);

        SetSharedSecret(K);

        // cipher text decapsulation
        try {
          // Decapsulation uses the private part ExchangeValueD kept by SendPostQuantumInit. An
          // empty result is rejected below rather than hashed.
          mlKemSecret = CryptoEngine.ComputeDhSecret(ExchangeValueD, C);
        }
        catch (Exception ex) {
          throw new PgpException(1038, PgpException.D(ex));
        }
        if (mlKemSecret == null || mlKemSecret.Length == 0) {
          throw new PgpException(1038, "ML-KEM decapsulation produced no shared secret.");
        }
      }
      else {
        SetSharedSecret(new BigNumber(1, msg.KN()));
      }  

      // The signature comes after the exchange value in the reply, so it must be read last.
      byte[] rgcbCheck = msg.KN();

      GetMaxTransferRate();
      // The RSA certificate algorithm is verified as plain "ssh-rsa", because fp and
      // receivedHostKey hold the bare RSA key.
      String fn = ServerHostKeyAlgorithm.Equals("ssh-rsa-cert-v01@openssh.com")? "ssh-rsa" : ServerHostKeyAlgorithm;
      if (this.VerifySignature(receivedHostKey, fn, rgcbCheck, this.GetExchangeHash()) == false) {
        throw new PgpException(1031, "Cannot verify server host key.");
      }
      LogInfo("Diffie-Hellman key exchange complete. Calculating key sets.");

      DeriveKeys();
      // Unless SendLocalKeysAfterRemoteKeys is set, EnableCompression sends the type 21 packet and
      // switches our outbound keys right away.
      if (!SendLocalKeysAfterRemoteKeys) {
        EnableCompression();
      }
    }

    /// <summary>
    /// The type 21 packet is sent before SetupOutboundKeys, so the outbound switch takes place
    /// after that packet.
    /// </summary>
    protected internal override void EnableCompression() {
      LogInfo("Sending new key packet to server. Setting client keys.");
      this.SendPacketCore(SshSessionBase.CreatePacket(21), true);
      SetupOutboundKeys(ClientEncryption, InitialIvClientToServer, EncryptionKeyClientToServer, ClientMacAlgorithm, MacKeyClientToServer, ClientCompression);
    }

    /// <summary>
    /// Installs the server-to-client cipher, IV (lib), key, MAC and compression, the inbound
    /// counterpart of EnableCompression.
    /// </summary>
    protected internal override void ActivateKeys() {
      LogInfo("Received new key packet from server. Setting server keys.");
      SetupInboundKeys(ServerEncryption, lib, EncryptionKeyServerToClient, ServerMacAlgorithm, MacKeyServerToClient, ServerCompression);
    }

    /// <summary>
    /// Picks the signature algorithm for public key authentication. It walks the configured list,
    /// with a trailing "," appended, and the key kind from ValidateSslProvider() decides which
    /// names can match. If nothing matches, it throws 1032 with a message that depends on whether a
    /// list was configured.
    /// </summary>
    private String SelectSignatureAlgorithm() {
      string separator = ",";
      string algorithmList = separator;
      string configured = base.GetPublicKeySignatureAlgorithms();
      if (configured != null) {
        algorithmList = configured + algorithmList;
      }
      String[] clientSupported = StringHelper2.I(algorithmList, ",", true, true);
      String[] serverSupported = remoteSignatureAlgorithms.Length > 0 ? StringHelper2.I(remoteSignatureAlgorithms, ",", true, true) : null;

      for (int i = 0; i < clientSupported.Length; i++) {
        var current = clientSupported[i].Trim();
        if (ValidateSslProvider() == 1) {
          // server-sig-algs negotiation
          if (serverSupported != null) {
            if (StringHelper2.Gc(clientSupported, "rsa-sha2-256") && StringHelper2.Gc(serverSupported, "rsa-sha2-256")) {
              return "rsa-sha2-256";
            }
            if (StringHelper2.Gc(clientSupported, "rsa-sha2-512") && StringHelper2.Gc(serverSupported, "rsa-sha2-512")) {
              return "rsa-sha2-512";
            }
          }

          // If no list is configured, kind 1 falls back to "ssh-rsa" before any later name is
          // tested.
          if (StringHelper2.Ha(configured) || StringHelper2.GM(current, "ssh-rsa")) {
            return "ssh-rsa";
          }
          if (StringHelper2.GM(current, "rsa-sha2-256")) {
            return "rsa-sha2-256";
          }
          if (StringHelper2.GM(current, "rsa-sha2-512")) {
            return "rsa-sha2-512";
          }
          if (StringHelper2.GM(current, "rsa-sha2-256-cert-v01@openssh.com")) {
            return "rsa-sha2-256-cert-v01@openssh.com";
          }
          if (StringHelper2.GM(current, "rsa-sha2-512-cert-v01@openssh.com")) {
            return "rsa-sha2-512-cert-v01@openssh.com";
          }
        }
        if (ValidateSslProvider() == 2 && (StringHelper2.Ha(configured) || StringHelper2.GM(current, "ssh-dss"))) {
          return "ssh-dss";
        }        
        if (ValidateSslProvider() == 3 && (StringHelper2.Ha(configured) || StringHelper2.GM(current, "ecdsa-sha2-nistp256") || StringHelper2.GM(current, "ecdsa-sha2-nistp384") || StringHelper2.GM(current, "ecdsa-sha2-nistp521"))) {
          // For kind 3 the name is read from the head of our own public key blob, so the key's
          // actual curve decides it, not the configured entry.
          byte[] keyBytes = EncodePublicKeyBlob(GetLocalCertificate());
          BitBuffer ecInfo = new BitBuffer(keyBytes);
          return ecInfo.Kc();
        }
        // For kind 4 with no configured list, ssh-ed448 is chosen only when our key blob names it.
        // Otherwise the next test returns ssh-ed25519.
        if (ValidateSslProvider() == 4 && (StringHelper2.Ha(configured) ? StringHelper2.GM(new BitBuffer(EncodePublicKeyBlob(GetLocalCertificate())).Kc(), "ssh-ed448") : StringHelper2.GM(current, "ssh-ed448"))) {  
          return "ssh-ed448";
        }
        if (ValidateSslProvider() == 4 && (StringHelper2.Ha(configured) || StringHelper2.GM(current, "ssh-ed25519"))) {
          return "ssh-ed25519";
        }
        // The X.509 names are chosen only when GetLocalCertificate().kt() is false.
        if (ValidateSslProvider() == 1 && !GetLocalCertificate().kt() && StringHelper2.GM(current, "x509v3-sign-rsa")) {
          return "x509v3-sign-rsa";
        }
        if (ValidateSslProvider() == 2 && !GetLocalCertificate().kt() && StringHelper2.GM(current, "x509v3-sign-dss")) {
          return "x509v3-sign-dss";
        }
      }
      if (StringHelper2.Ha(configured)) {
        var info = "Cannot find a valid client signing algorithm.";
        throw new PgpException(1032, info);
      }
      else {
        var info = "The client signing algorithm is not available: " + configured;
        throw new PgpException(1032, info);
      }
    }

    /// <summary>
    /// Authenticates the user for the service. After the "ssh-userauth" service request, one
    /// initial request learns the offered methods. Each loop pass then tries one method in fixed
    /// priority: custom, public key, gssapi-keyex, gssapi-with-mic, password, keyboard-interactive.
    /// The loop ends on type 52, and on a total failure it throws 1032.
    /// </summary>
    protected internal void SetCaCerts(String service) {
      RequestService("ssh-userauth");
      LogInfo("Authenticating user for service \"" + service + "\".");

      BitBuffer sshUserRequest = SshSessionBase.CreatePacket(50);
      sshUserRequest.W(this.userName, "UTF-8");
      sshUserRequest.W(service, "US-ASCII");

      if (allowNone) {
        sshUserRequest.W("none", "US-ASCII");
      }
      else {
        // Empty method name, probe for available methods
        sshUserRequest.CG("");
        sshUserRequest.Z(false);
      }
      LogInfo("Requesting user's authentication mechanism list from SSH host.");
      // Reused for each SendAndWaitMatch call as the list of reply types accepted. Here they are
      // 52 and 51.
      byte[] messageData = {52, 51};
      BitBuffer response = SendAndWaitMatch(sshUserRequest, messageData);

      string methodsRemaining = "";
      // On anything but type 52, the method list is taken from the reply and drives the first
      // pass.
      if (SshSessionBase.GetPacketType(response) != 52) {
        methodsRemaining = response.Kc();
      }

      bool[] methodAttempted = new bool[7];
      // The other slots used are 2 password, 3 public key, 4 keyboard-interactive, 5
      // gssapi-with-mic and 6 gssapi-keyex.
      methodAttempted[0] = true; // 'none' was attempted at the beginning of the method.

      // The agent window is looked up once, and only when enablePageantAuth is nonzero. A zero
      // handle later means no agent is available.
      IntPtr pageantWindowHandle = enablePageantAuth != 0 ? FindWindow("Pageant", "Pageant") : IntPtr.Zero;
      bool hasRetriedPasswordAuth = false;

      while (SshSessionBase.GetPacketType(response) != 52) { // SSH_MSG_USERAUTH_SUCCESS
        string[] availableMethods = StringHelper2.GD(methodsRemaining, ",");

        String authMethodToAttempt = "Anonymous";
        sshUserRequest = SshSessionBase.CreatePacket(50);
        sshUserRequest.W(this.userName, "UTF-8");
        sshUserRequest.W(service, "US-ASCII");

        // If authentication method is 'custom'
        if (GetAuthenticationMode() == 99) { 
          LogInfo("Attempting custom authentication.");
          while (true) {
            String[] methodsRemained = new String[1]{ EncodeBytesToString(response.J()) };
            SetPublicKeySignatureAlgorithmList(methodsRemained);

            sshUserRequest = new BitBuffer();
            sshUserRequest.CI(0);
            sshUserRequest.CX(0);
            sshUserRequest.b(this.DecodeStringToBytes(methodsRemained[0]));

            response = SendAndWaitMatch(sshUserRequest, CryptoSettings.a);
            if (SshSessionBase.GetPacketType(response) == 52 || SshSessionBase.GetPacketType(response) == 51) { // success or failure 
              break;
            }
          }
        }
        else {
          // Public key authentication needs the server to offer it, not yet tried, and one of
          // three sources: a local key (ValidateSslProvider() nonzero), enablePageantAuth 2, or an
          // agent window that was found.
          if (StringHelper2.Gc(availableMethods, "publickey") && 
            ((ValidateSslProvider() != 0 || enablePageantAuth == 2 || pageantWindowHandle != IntPtr.Zero) && !methodAttempted[3])) {
            authMethodToAttempt = "Public key";

            LogInfo("Attempting public key authentication.");

            // The agent is used when forced by value 2, or when there is no local key and the
            // window was found.
            if (enablePageantAuth == 2 || (ValidateSslProvider() == 0 && pageantWindowHandle != IntPtr.Zero)) { 
              LogInfo("PageantAuth is enabled, attempting Pageant authentication.");
              try {
                response = this.AuthenticateWithPageant(service, response);
                LogInfo("Pageant authentication succeeded.");
              }
              catch (Exception ex) {
                LogInfo("Pageant authentication failed: " + ex.Message);
                // With value 2 an agent failure ends authentication. With value 1 the slot is
                // marked and the loop restarts on the same reply. Other values fall through to the
                // marking step below.
                if (enablePageantAuth == 2) {
                  throw ex;
                }
                if (enablePageantAuth == 1) {
                  methodAttempted[3] = true;
                  continue;
                }
              }
            }
            else {
              byte[] raw = CryptoSettings.a;
              string hostKeyAlgo = "";
            
              // A configured SignedSSHCert replaces algorithm selection. If it fails to parse, the
              // request still goes out with the parsed result, and the failure is only logged.
              if (!StringHelper2.Ha(signedSshCert)) {
                String[] certParts = new string[1];
                raw = ParseSignedCertificate(signedSshCert, certParts);
                hostKeyAlgo = certParts[0];

                if (raw.Length == 0) {
                  LogInfo("Failed to parse 'SignedSSHCert': \"" + signedSshCert + "\".");
                }
              }
              else {
                hostKeyAlgo = this.SelectSignatureAlgorithm();
                raw = GetSignatureBlob(hostKeyAlgo);

                if (this.GetLogLevel() >= 2) {
                  LogMessage(2, "Selected public key signature algorithm: " + hostKeyAlgo);
                }
              }

              sshUserRequest.W("publickey", "US-ASCII");
              sshUserRequest.Z(false);
              sshUserRequest.CG(hostKeyAlgo);
              sshUserRequest.CV(raw);
              // The first request carries no signature and asks whether the key is acceptable.
              // Only a type 60 reply leads to the signed request.
              response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 60, 51, 52 });

              if (SshSessionBase.GetPacketType(response) == 60) {
                sshUserRequest = SshSessionBase.CreatePacket(50);
                sshUserRequest.W(this.userName, "UTF-8");
                sshUserRequest.W(service, "US-ASCII");
                sshUserRequest.W("publickey", "US-ASCII");
                sshUserRequest.Z(true);
                sshUserRequest.CG(hostKeyAlgo);
                sshUserRequest.CV(raw);

                BitBuffer pkAuthData = new BitBuffer();
                pkAuthData.CV(this.GetSessionId());
                // The signed data is the session id followed by sshUserRequest.V(5) of the second
                // request, which carries the true flag. AppendSignature then signs pkAuthData.J()
                // with hostKeyAlgo.
                pkAuthData.b(sshUserRequest.V(5));

                this.AppendSignature(sshUserRequest, pkAuthData.J(), hostKeyAlgo);

                response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 51 });

                if (SshSessionBase.GetPacketType(response) == 51) {
                  if (this.allowRejectedSignature) {
                    if (response.t(response.U() - 1) == 0) {
                      response = SshSessionBase.CreatePacket(52);
                    }
                  }
                }
              }
            }

            if (doNotRepeatAuthMethods) {
              methodAttempted[3] = true;
            }
          }
          else if (CryptoSettings.y && StringHelper2.Gc(availableMethods, "gssapi-keyex") && AlgorithmCatalog.IsGssKeyExchange(KeyExchangeAlgorithm) && !methodAttempted[6] && CryptoSettings.N()) {
            authMethodToAttempt = "GSS-API KeyExchange";
            LogInfo("Attempting GSS-API KeyExchange authentication.");

            sshUserRequest.W("gssapi-keyex", "US-ASCII");

            // The MIC input is the session id, the byte 50, the user name, the service and the
            // method name. ComputeGssMic signs it using the context left by the key exchange.
            BitBuffer mic = new BitBuffer();
            mic.CV(this.GetSessionId());
            mic.Ct(50); // SSH_MSG_USERAUTH_REQUEST
            mic.W(this.userName, "UTF-8");
            mic.W(service, "US-ASCII");
            mic.CG("gssapi-keyex");

            byte[] bb = ComputeGssMic(mic.J());

            sshUserRequest.CV(bb);

            response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 51, 64 });

            if (doNotRepeatAuthMethods) {
              methodAttempted[6] = true;
            }
          }
          else if (CryptoSettings.y && StringHelper2.Gc(availableMethods, "gssapi-with-mic") && GetAuthenticationMode() == 5 && !methodAttempted[5] && CryptoSettings.N()) {
            authMethodToAttempt = "GSS-API with MIC";
            LogInfo("Attempting GSS-API with MIC authentication.");

            sshUserRequest.W("gssapi-with-mic", "US-ASCII");

            GssapiContext gssapi = new GssapiContext();
            try {
              String[] oids = AlgorithmCatalog.GetGssapiMechanisms(GetPublicKeySignatureAlgorithms());
              sshUserRequest.CI(oids.Length);
              for (int i = 0; i < oids.Length; i++) {
                Asn1Validator oidBE = new Asn1Validator();
                oidBE.Mk(oids[i]);
                sshUserRequest.CV(oidBE.qO());
              }

              // The request lists one OID per mechanism chosen by gssAuthType. A type 51 reply
              // skips everything up to the marking step.
              response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 60, 51 });

              if (SshSessionBase.GetPacketType(response) == 60) {
                // Received SSH_MSG_USERAUTH_GSSAPI_RESPONSE
                bool initialized = true;
                string serviceRealm = krbRealm;

                gssapi.b(AlgorithmCatalog.MechanismNameFromOid(response.KN()));
                initialized = gssapi.N();
                bool hasPassword = GetTls12SignatureAlgorithms() != null && GetTls12SignatureAlgorithms().Length > 0;

                // A realm lookup happens only when gssapi.N() is true and no realm is configured,
                // and then only if there is no Kerberos SPN or a password is set. Example: no
                // realm and no SPN lead to the lookup through J(null).
                bool realmKnown;
                if (initialized && (serviceRealm == null || serviceRealm.Length == 0)) {
                  realmKnown = GetKerberosSpn() != null && GetKerberosSpn().Length != 0 && !hasPassword;
                }
                else {
                  realmKnown = true;
                }

                if (!realmKnown) {
                  LogInfo("Looking up default Kerberos Realm.");
                  serviceRealm = gssapi.J(null);
                }
                if (serviceRealm != null && serviceRealm.Length > 0) {
                  LogInfo("Using Kerberos Realm '" + serviceRealm + "'.");
                }

                if (hasPassword) {
                  // With a password set, credentials are acquired for "user@realm" when gssapi.N()
                  // is true, and for the bare user name otherwise.
                  gssapi.S(GetUsername() + (initialized ? "@" + serviceRealm : ""), (string) null, GetTls12SignatureAlgorithms());
                }
                string targetName = GetKerberosSpn();
                if (initialized && (targetName == null || targetName.Length == 0)) {
                  // Example: base.GetConfigString() "srv" and realm "EX" give the target
                  // "host/srv@EX".
                  targetName = "host/" + base.GetConfigString() + "@" + serviceRealm;
                }
                if (initialized) {
                  LogInfo("Acquiring client Kerberos credentials with service principal '" + targetName + "'.");
                }

                BitBuffer mic = new BitBuffer();
                mic.CV(this.GetSessionId());
                mic.Ct(50); // SSH_MSG_USERAUTH_REQUEST
                mic.W(this.userName, "UTF-8");
                mic.W(service, "US-ASCII");
                mic.CG("gssapi-with-mic");

                gssapi.S(targetName, false);

                // The first call has no server token; later calls pass the token the server returned.
                byte[] serverToken = null;
                byte[] clientToken = null;
                bool moreNeeded = true;

                // U() returns true while more round trips are needed. Each client token is sent as
                // type 61, and the server's type 61 token is fed back. Any other reply ends the
                // loop early.
                while (moreNeeded) {
                  LogInfo("Calling InitializeSecurityContext." + (serverToken != null ? " Server Token has " + serverToken.Length + " bytes." : ""));
                  moreNeeded = gssapi.U(targetName, krbDelegation, false, serverToken, out clientToken);

                  if (moreNeeded) { // RFC 4462 Section 3.7
                    sshUserRequest = SshSessionBase.CreatePacket(61);  // SSH_MSG_USERAUTH_GSSAPI_TOKEN
                    sshUserRequest.CV(clientToken);

                    response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 61, 51 });
                    if (SshSessionBase.GetPacketType(response) != 61) { // Didn't receive SSH_MSG_USERAUTH_GSSAPI_TOKEN
                      LogInfo("GSSAPI-WITH-MIC authentication failed - invalid server response");
                      break;
                    }
                    serverToken = response.KN();
                  }
                }

                // A final non-empty client token is sent without waiting for a reply, because the
                // MIC packet follows directly.
                if (clientToken != null && clientToken.Length > 0) {
                  sshUserRequest = SshSessionBase.CreatePacket(61);
                  sshUserRequest.CV(clientToken);
                  this.SendPacket(sshUserRequest);
                }
                LogInfo("Authenticating with username '" + gssapi.D() + "'.");

                LogInfo("Signing GSSAPI MIC packet.");
                byte[] bb = gssapi.c(mic.J());

                sshUserRequest = SshSessionBase.CreatePacket(66);   
                sshUserRequest.CV(bb);
                response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 51, 64 });
              }
            }
            finally {
              gssapi.t();
            }

            if (doNotRepeatAuthMethods) {
              methodAttempted[5] = true;
            }
          }
          else if (StringHelper2.Gc(availableMethods, "password") && (fallbackPasswordAuth || (password != null && password.Length > 0)) && !methodAttempted[2]) {
            authMethodToAttempt = "Password";
            LogInfo("Attempting password authentication.");

            // On a retry, or with fallbackPasswordAuth, the stored password is replaced by the
            // prompt answer. A null answer becomes "".
            if (hasRetriedPasswordAuth || fallbackPasswordAuth) {
              string[] credentials = new string[1]{ "" };
              OnPrompt("", "Please enter the password.", "Password: ", credentials, true);
              password = credentials[0] == null ? "" : credentials[0];
            }

            sshUserRequest.W("password", "US-ASCII");
            sshUserRequest.Z(false);
            sshUserRequest.W(this.password, "UTF-8");
            response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 51, 60 });

            // Type 60 is handled as a request to change the password. The new password is kept
            // only if the change reply is not type 51.
            if (SshSessionBase.GetPacketType(response) == 60) {
              LogInfo("SSHHost has requested that the user change their password.");
              string[] newPassword = new string[1]{ "" };
              OnPrompt("", "Please enter a new password.", "New password: ", newPassword, true);
              if (newPassword[0] == null) {
                 newPassword[0] = "";
              }
              LogInfo("Requesting new user password.");
              sshUserRequest = SshSessionBase.CreatePacket(50);
              sshUserRequest.W(this.userName, "UTF-8");
              sshUserRequest.W(service, "US-ASCII");
              sshUserRequest.W("password", "US-ASCII");
              sshUserRequest.Z(true);
              sshUserRequest.W(this.password, "UTF-8");
              sshUserRequest.W(newPassword[0], "UTF-8");
              response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 51 }); // SSH_MSG_USERAUTH_SUCCESS or SSH_MSG_USERAUTH_FAILURE
              if (SshSessionBase.GetPacketType(response) != 51) {
                password = (String) newPassword[0];
              }
            }

            if (doNotRepeatAuthMethods) {
              methodAttempted[2] = true;
            }
          }
          else if (StringHelper2.Gc(availableMethods, "keyboard-interactive") && !methodAttempted[4]) {
            authMethodToAttempt = "Keyboard-Interactive";
            LogInfo("Attempting keyboard-interactive authentication.");

            // Sends empty language and submethods fields, then answers info requests until the
            // reply is no longer type 60.
            sshUserRequest.W("keyboard-interactive", "US-ASCII");
            sshUserRequest.CG("");
            sshUserRequest.CG("");
            response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 60, 51 }); // SSH_MSG_USERAUTH_SUCCESS or SSH_MSG_USERAUTH_INFO_REQUEST
            
            while (SshSessionBase.GetPacketType(response) == 60) { // Received SSH_MSG_USERAUTH_INFO_REQUEST packet
              string name = response.Kc();
              string instructions = response.Kc();
              response.Kc(); // Language Tag
              int numPrompts = response.V();

              string[] values = new string[1]{ "" };
              sshUserRequest = SshSessionBase.CreatePacket(61); // SSH_MSG_USERAUTH_INFO_RESPONSE
              sshUserRequest.CI(numPrompts);
              // A request with zero prompts still calls OnPrompt once with an empty prompt, and
              // the reply carries only the count 0.
              if (numPrompts == 0) {
                OnPrompt(name, instructions, "", values, false);
              }
              else {
                for (int i = 0; i < numPrompts; i++) {
                  string prompt = response.Kc();
                  bool echo = response.I();

                  // A prompt that matches passwordPrompt is pre-filled with the stored password.
                  // The callback may still overwrite it.
                  if (CaseInsensitiveHelper.D(prompt.ToLower(CultureInfo.InvariantCulture).Trim(), this.passwordPrompt.ToLower(CultureInfo.InvariantCulture))) {
                    values[0] = this.password;
                  }

                  OnPrompt(name, instructions, prompt, values, echo);
                  if (values[0] == null) {
                    values[0] = "";
                  }
                  sshUserRequest.CG(values[0]);
                  // The answer is cleared after each prompt, so one prompt's value cannot carry
                  // into the next.
                  values[0] = "";
                }
              }
              response = SendAndWaitMatch(sshUserRequest, messageData = new byte[] { 52, 60, 51 }); // SSH_MSG_USERAUTH_SUCCESS or SSH_MSG_USERAUTH_FAILURE
            }
            if (doNotRepeatAuthMethods) {
              methodAttempted[4] = true;
            }
          }
          else {
            // Reached when no method matches the conditions above. The message lists the methods
            // the server last offered.
            string info = "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + methodsRemaining + ".";
            throw new PgpException(1032, info);
          }
        }

        // A failure updates methodsRemaining for the next pass. availableMethods still holds the
        // list this pass chose from, and the fallback tests use that list.
        if (SshSessionBase.GetPacketType(response) == 51) { // SSH_MSG_USERAUTH_FAILURE
          methodsRemaining = response.Kc();
          var isPartialSuccess = response.I();
          // A partial success falls through to the "succeeded" log and continues with the new
          // method list.
          if (!isPartialSuccess) { // Real Failure
            // With fallbackKeyboardAuth, a failed password gets one retry: the slot is cleared and
            // hasRetriedPasswordAuth makes the next pass prompt for a new password.
            if (this.fallbackKeyboardAuth && StringHelper2.Gc(availableMethods, "password") && methodAttempted[2] && !hasRetriedPasswordAuth) {                   
              methodAttempted[2] = false;
              hasRetriedPasswordAuth = true;
              continue;
            }
            else if (this.fallbackKeyboardAuth && StringHelper2.Gc(availableMethods, "keyboard-interactive") && !methodAttempted[4]) {
              LogInfo(authMethodToAttempt + " authentication failed. Attempting keyboard-interactive authentication.");
              continue;
            }
            else if (fallbackPasswordAuth && StringHelper2.Gc(availableMethods, "password") && !methodAttempted[2]) {
              LogInfo(authMethodToAttempt + " authentication failed. Attempting Password authentication.");
              continue;
            }
            else if (this.tryAllAvailableAuthMethods) {
              if ((StringHelper2.Gc(availableMethods, "password") && !methodAttempted[2] && (password != null && password.Length > 0))
                || (StringHelper2.Gc(availableMethods, "publickey") && !methodAttempted[3] &&                
                  (ValidateSslProvider() != 0 || enablePageantAuth == 2 || pageantWindowHandle != IntPtr.Zero))
                || (StringHelper2.Gc(availableMethods, "gssapi-with-mic") && !methodAttempted[5] && 
                  CryptoSettings.y && GetAuthenticationMode() == 5)
                || (StringHelper2.Gc(availableMethods, "keyboard-interactive") && !methodAttempted[4])) {
                LogInfo(authMethodToAttempt + " authentication failed.");
                continue;
              }
            }

            string possibleReason = "";
            // After a public key failure, the code checks whether any configured signature
            // algorithm appears in the server's list. Example: client "rsa-sha2-512" and server
            // "ssh-ed25519" add both lists to the message.
            if (authMethodToAttempt.Equals("Public key") && remoteSignatureAlgorithms.Length > 0) {
              bool commonSignatureAlgoExists = false;
              String[] privateKeyAttemptedSignatures = StringHelper2.I(base.GetPublicKeySignatureAlgorithms(), ",", true, true);
              String[] publicKeyAcceptedSignatures = StringHelper2.I(remoteSignatureAlgorithms, ",", true, true);

              for (int i = 0; i < privateKeyAttemptedSignatures.Length; i++) {
                var current = privateKeyAttemptedSignatures[i].Trim();
                if (StringHelper2.Gc(publicKeyAcceptedSignatures, current)) {
                  commonSignatureAlgoExists = true;
                  break;
                }
              }
              
              if (!commonSignatureAlgoExists) {
                possibleReason = "no mutually supported public key signature algorithms (client: " + 
                  StringHelper2.Gt(",", privateKeyAttemptedSignatures) + " server: " + remoteSignatureAlgorithms + ")";
              }
            }

            var detailedInfo = authMethodToAttempt + " authentication failed. The following authentication methods are available for this user: " + methodsRemaining + ".";
            if (possibleReason.Length > 0) {
              detailedInfo += " Possible reason: " + possibleReason;
            }
            LogInfo(detailedInfo);
            throw new PgpException(1032, detailedInfo);
          }
        }

        LogInfo(authMethodToAttempt + " authentication succeeded.");
      }

      // enable delayed zlib compression after successful authentication
      if (ServerCompression.Equals("zlib@openssh.com")) {
        EnableInboundCompression();
      }

      LogInfo("Successfully authenticated user for service \"" + service + "\".");
      // Allows channels to be opened. GetReadReady reports this flag, and NotifyDisconnect clears
      // it.
      this.ChannelOpenAllowed = true;
    }

    /// <summary>
    /// Sends a "pty-req" channel request that wants a reply and waits for type 99 or 100. A type
    /// 100 reply throws 1033.
    /// </summary>
    protected internal void RequestTerminal(SshChannel channel, String channelType, int width, int height, bool inChars, String termInfo) {
      int channelNum = channel.Z();
      LogInfo("Attempting to open " + channelType + " terminal for channel [" + channelNum + "].");

      BitBuffer sshTerminalReq = SshSessionBase.CreatePacket(98);
      sshTerminalReq.CI(channel.BF());
      sshTerminalReq.CG("pty-req");
      sshTerminalReq.Z(true);
      sshTerminalReq.CG(channelType);
      // The size goes in the first pair when inChars is false and in the second pair when it is
      // true. Example: width 80 and height 24 give 80,24,0,0 or 0,0,80,24.
      sshTerminalReq.CI(!inChars ? width : 0);
      sshTerminalReq.CI(!inChars ? height : 0);
      sshTerminalReq.CI(!inChars ? 0 : width);
      sshTerminalReq.CI(!inChars ? 0 : height);
      sshTerminalReq.CV(StringHelper2.al(termInfo));

      byte[] messageData = {99, 100};
      BitBuffer response = SendAndWaitMatch(sshTerminalReq, messageData);
      if (SshSessionBase.GetPacketType(response) == 100) { // SSH_MSG_CHANNEL_FAILURE
        string info = "Could not open " + channelType + " terminal for channel [" + channelNum + "].";
        throw new PgpException(1033, info);
      }

      LogInfo("Successfully opened " + channelType + " terminal for channel [" + channelNum + "].");
    }

    /// <summary>
    /// Uses the same four-number layout as RequestTerminal, but asks for no reply, so it sends and
    /// returns without waiting.
    /// </summary>
    protected internal void ResizeTerminal(SshChannel channel, int width, int height, bool inChars) {
      int channelNum = channel.Z();
      LogInfo("Attempting to update terminal size for channel [" + channelNum + "].");
      BitBuffer sshWindowsChange = SshSessionBase.CreatePacket(98);

      sshWindowsChange.CI(channel.BF());
      sshWindowsChange.CG("window-change");
      sshWindowsChange.Z(false);
      sshWindowsChange.CI(!inChars ? width : 0);
      sshWindowsChange.CI(!inChars ? height : 0);
      sshWindowsChange.CI(!inChars ? 0 : width);
      sshWindowsChange.CI(!inChars ? 0 : height);
      this.SendPacket(sshWindowsChange);
      LogInfo("Successfully update terminal size for channel [" + channelNum + "].");
    }

    // Sends an SSH_MSG_CHANNEL_REQUEST on the channel and waits for the reply.
    protected internal void RequestService(SshChannel channel, String requestType, String requestData) {
      // The label is only for log and error text. Example: type "subsystem" with data "sftp" gives
      // "sftp subsystem". For any other type, the label is just the type.
      string subsystemName = "";
      if (StringHelper2.GM(requestType, "subsystem") && requestData != null && requestData.Length > 0) {
        subsystemName += requestData + " ";
      }
      subsystemName += requestType;

      int channelNum = channel.Z();
      LogInfo("Attempting to start service \"" + subsystemName + "\" on channel [" + channelNum + "].");

      BitBuffer channelReq = SshSessionBase.CreatePacket(98);
      channelReq.CI(channel.BF());
      channelReq.CG(requestType);
      channelReq.Z(true);

      // Empty or null data adds no field to the request at all. Non-empty data is written in the
      // encoding from an().
      if (requestData != null && requestData.Length > 0) {
        channelReq.W(requestData, this.an());
      }

      byte[] messageData = {99, 100};
      BitBuffer response = SendAndWaitMatch(channelReq, messageData);
      if (SshSessionBase.GetPacketType(response) == 100) { // SSH_MSG_CHANNEL_FAILURE
        string info = "Channel request failed: could not start \"" + subsystemName + "\".";
        throw new PgpException(1033, info);
      }

      LogInfo("Successfully started service \"" + subsystemName + "\" on channel [" + channelNum + "].");
    }

    /// <summary>
    /// Until KexState is 4, every packet goes to HandleKexMessage. After that, banners are logged,
    /// GSS errors are reported as 1032 in the form "(major.minor) text", and everything else goes
    /// to the base.
    /// </summary>
    protected internal override bool DispatchMessage(BitBuffer msg) {
      if (KexState != 4) {
         return HandleKexMessage(msg);
      }
      switch (SshSessionBase.GetPacketType(msg)) {
        case 53: // SSH_MSG_USERAUTH_BANNER
          LogInfo("Userauth banner: " + msg.tX("UTF-8"));
          break;
        case 64: // SSH_MSG_USERAUTH_GSSAPI_ERROR
          string err = "(" + msg.V() + "." + msg.V() + ") " + msg.tX("UTF-8");
          NotifyError(1032, err);
          break;
        default:
          return base.DispatchMessage(msg);
      }
      return true;
    }

    /// <summary>
    /// Accepts exactly three space-separated parts. The first part goes into keyalgo[0] when an
    /// array is given, and the middle part goes through StringHelper2.p. Any other shape, and any
    /// exception, returns CryptoSettings.a.
    /// </summary>
    protected internal byte[] ParseSignedCertificate(String certdata, String[] keyalgo) {
      try {
        if (StringHelper2.Ha(certdata)) {
          return CryptoSettings.a;
        }
        var certParts = StringHelper2.I(certdata, " ", true, false);
        if (certParts.Length != 3) {
          return CryptoSettings.a;
        }
        if (keyalgo != null && keyalgo.Length > 0) {
          keyalgo.SetValue(certParts[0], 0);
        }
        return StringHelper2.p(certParts[1]);
      }
      catch (Exception) {
        return CryptoSettings.a;
      }
    }

    /// <summary>
    /// Starts or continues the GSS key exchange on a new "Kerberos" context. It uses the same realm
    /// and target rules as gssapi-with-mic, and makes one U() call with the last server token. That
    /// token is null on the first call and is then set by the continue message.
    /// </summary>
    private void InitGssKeyExchange() {
      gssContext = new GssapiContext();

      bool initialized = true;
      string serviceRealm = krbRealm;

      gssContext.b("Kerberos");
      initialized = gssContext.N();
      bool hasPassword = GetTls12SignatureAlgorithms() != null && GetTls12SignatureAlgorithms().Length > 0;

      bool realmKnown;
      if (initialized && (serviceRealm == null || serviceRealm.Length == 0)) {
        realmKnown = GetKerberosSpn() != null && GetKerberosSpn().Length != 0 && !hasPassword;
      }
      else {
        realmKnown = true;
      }

      if (!realmKnown) {
        LogInfo("Looking up default Kerberos Realm.");
        serviceRealm = gssContext.J(null);
      }
      if (serviceRealm != null && serviceRealm.Length > 0) {
        LogInfo("Using Kerberos Realm '" + serviceRealm + "'.");
      }

      if (hasPassword) {
        gssContext.S(GetUsername() + (initialized ? "@" + serviceRealm : ""), (string) null, GetTls12SignatureAlgorithms());
      }
      string targetName = GetKerberosSpn();
      if (initialized && (targetName == null || targetName.Length == 0)) {
        targetName = "host/" + base.GetConfigString() + "@" + serviceRealm;
      }
      if (initialized) {
        LogInfo("Acquiring client Kerberos credentials with service principal '" + targetName + "'.");
      }
      gssContext.S(targetName, false);

      gssClientToken = null;
      LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
      // The return value of U() is not used. HandleKexMessage sends gssClientToken back on each
      // continue message.
      gssContext.U(targetName, krbDelegation, false, gssServerToken, out gssClientToken);
      LogInfo("Authenticating with username '" + gssContext.D() + "'.");
    }

    /// <summary>
    /// Reuses gssContext from the key exchange. It repeats the credential and target steps and one
    /// U() call, which overwrites gssClientToken, and then returns the signature of data from c().
    /// </summary>
    private byte[] ComputeGssMic(byte[] data) {
      byte[] mic = null;
      bool initialized = true;
      string serviceRealm = krbRealm;

      initialized = gssContext.N();
      bool hasPassword = GetTls12SignatureAlgorithms() != null && GetTls12SignatureAlgorithms().Length > 0;

      bool realmKnown;
      if (initialized && (serviceRealm == null || serviceRealm.Length == 0)) {
        realmKnown = GetKerberosSpn() != null && GetKerberosSpn().Length != 0 && !hasPassword;
      }
      else {
        realmKnown = true;
      }

      if (!realmKnown) {
        LogInfo("Looking up default Kerberos Realm.");
        serviceRealm = gssContext.J(null);
      }
      if (serviceRealm != null && serviceRealm.Length > 0) {
        LogInfo("Using Kerberos Realm '" + serviceRealm + "'.");
      }

      if (hasPassword) {
        gssContext.S(GetUsername() + (initialized ? "@" + serviceRealm : ""), (string) null, GetTls12SignatureAlgorithms());
      }
      string targetName = GetKerberosSpn();
      if (initialized && (targetName == null || targetName.Length == 0)) {
        targetName = "host/" + base.GetConfigString() + "@" + serviceRealm;
      }
      if (initialized) {
        LogInfo("Acquiring client Kerberos credentials with service principal '" + targetName + "'.");
      }
      gssContext.S(targetName, false);

      LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
      gssContext.U(targetName, krbDelegation, false, gssServerToken, out gssClientToken);
      LogInfo("Authenticating with username '" + gssContext.D() + "'.");

      LogInfo("Signing GSSAPI MIC packet.");
      mic = gssContext.c(data);

      return mic;
    }

    /// <summary>
    /// Authenticates through the agent window in two rounds over a shared 8192-byte mapping. The
    /// first round lists the agent's keys and queries the server with each until one gets type 60.
    /// The second round has the agent sign the request and sends it. Only a type 52 reply is
    /// returned, and every other outcome throws.
    /// </summary>
    private BitBuffer AuthenticateWithPageant(string service, BitBuffer msgPack) {
      string clientPublicKeyAlgo = "";
      byte[] publicKey = null;
      byte[] signedContent = null;
      IntPtr hWrite = IntPtr.Zero;
      IntPtr hRead = IntPtr.Zero;
      IntPtr pageantWindowHandle = FindWindow("Pageant", "Pageant");

      if (pageantWindowHandle == IntPtr.Zero) {
        throw new PgpException("Pageant is not running");
      }
      try {
        int g;
        // A random mapping name keeps concurrent requests from sharing a mapping. Each round
        // creates, uses and closes its own mapping.
        var mapName = Path.GetRandomFileName();
        hWrite = CreateFileMapping(new IntPtr(-1), 0, 0x04, 0, 8192, mapName);
        if (hWrite == IntPtr.Zero) {
          throw new PgpException("Failed to CreateFileMapping.");
        }
        IntPtr raw = IntPtr.Zero;
        try {
          raw = MapViewOfFile(hWrite, 0x02, 0, 0, 8192);
          if (raw == IntPtr.Zero) {
            throw new PgpException("Failed to MapViewOfFile for hWrite.");
          }
          // NetworkToHostOrder reverses the byte order on little-endian hosts, so the 4-byte
          // header lands big-endian, followed by one type byte at offset 4.
          Marshal.WriteInt32(raw, 0, IPAddress.NetworkToHostOrder(8188));
          Marshal.WriteByte(raw, 4, 11);
        }
        finally {
          if (raw != IntPtr.Zero) {
            UnmapViewOfFile(raw);
            raw = IntPtr.Zero;
          }
        }

        CopyDataStruct inUse = new CopyDataStruct();
        // The id is larger than int.MaxValue, so a 32-bit process builds the IntPtr from an
        // unchecked int conversion.
        if (IntPtr.Size == 4) {
          inUse.d = new IntPtr(unchecked((int)0x804E50BA)); // agent copy-data id
        }
        else {
          inUse.d = new IntPtr(0x804E50BAL); // agent copy-data id
        }
        inUse.ltx = mapName.Length + 1;
        try {
          // The mapping name is copied to unmanaged memory only for the duration of SendMessage
          // and freed right after, even if the call throws.
          inUse.B = Marshal.StringToCoTaskMemAnsi(mapName);
          SendMessage(pageantWindowHandle, 0x004A, IntPtr.Zero, ref inUse);
        }
        finally {
          if (inUse.B != IntPtr.Zero) {
            Marshal.FreeCoTaskMem(inUse.B);
            inUse.B = IntPtr.Zero;
          }
        }

        // SendMessage waits until the window has processed the message, so the reply is already in
        // the mapping when it is read here.
        hRead = MapViewOfFile(hWrite, 0x04, 0, 0, 8192);
        if (hRead == IntPtr.Zero) {
          throw new PgpException("Failed to MapViewOfFile for hRead.");
        }

        // The reply has a type byte at offset 4, a key count at offset 5 and entries from offset
        // 9. Each entry is a 4-byte length with a blob, then a 4-byte length with a comment.
        // Example: a 51-byte blob at 13..63 puts the comment length at 64.
        if (Marshal.ReadByte(hRead, 4) != 12) {
          throw new PgpException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
        }

        var keyCount = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(hRead, 5));
        if (keyCount == 0) {
          throw new PgpException("No keys are available from Pageant.");
        }

        int pos = 9;
        for (int keyi = 0; keyi < keyCount; keyi++) {
          var blob_len = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(hRead, pos));
          pos += 4;
          publicKey = new byte[blob_len];
          for (g = 0; g < blob_len; g++) {
            publicKey[g] = Marshal.ReadByte(hRead, pos + g);
          }
          pos += blob_len;
          var comment_len = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(hRead, pos));
          pos += 4;
          byte[] comment = new byte[comment_len];
          for (g = 0; g < comment_len; g++) {
            comment[g] = Marshal.ReadByte(hRead, pos + g);
          }
          pos += comment_len;
          var szComment = StringHelper2.aH(comment);

          var pubKeyInfo = new BitBuffer(publicKey);
          clientPublicKeyAlgo = pubKeyInfo.Kc();
          Certificate pubKeyBlob = new Certificate(10, publicKey, "", "");

          signedContent = EncodePublicKeyBlob(pubKeyBlob);
          BitBuffer request = SshSessionBase.CreatePacket(50);
          request.W(this.userName, "UTF-8");
          request.W(service, "US-ASCII");
          request.W("publickey", "US-ASCII");
          request.Z(false);
          request.CG(clientPublicKeyAlgo);
          request.CV(signedContent);

          byte[] messageData = { 60, 51, 52 };
          msgPack = SendAndWaitMatch(request, messageData);
          // The first key the server accepts ends the search, leaving publicKey,
          // clientPublicKeyAlgo and signedContent set for that key. If none is accepted, the last
          // reply is kept and the method throws below.
          if (SshSessionBase.GetPacketType(msgPack) == 60) {
            break;
          }
        }
      }
      finally {
        if (hRead != IntPtr.Zero) {
          UnmapViewOfFile(hRead);
          hRead = IntPtr.Zero;
        }

        if (hWrite != IntPtr.Zero) {
          CloseHandle(hWrite);
          hWrite = IntPtr.Zero;
        }
      }

      if (msgPack != null && SshSessionBase.GetPacketType(msgPack) == 60) {
        BitBuffer request = SshSessionBase.CreatePacket(50);
        request.W(this.userName, "UTF-8");
        request.W(service, "US-ASCII");
        request.W("publickey", "US-ASCII");
        request.Z(true);
        request.CG(clientPublicKeyAlgo);
        request.CV(signedContent);
        var pkAuthData = new BitBuffer();
        pkAuthData.CV(this.GetSessionId());
        pkAuthData.b(request.V(5));
        var signData = pkAuthData.J();
        try {
          // sign process
          int g;
          var mapName = Path.GetRandomFileName();
          hWrite = CreateFileMapping(new IntPtr(-1), 0, 0x04, 0, 8192, mapName);
          if (hWrite == IntPtr.Zero) {
            throw new PgpException("Failed to CreateFileMapping.");
          }
          IntPtr raw = IntPtr.Zero;
          try {
            raw = MapViewOfFile(hWrite, 0x02, 0, 0, 8192);
            if (raw == IntPtr.Zero) {
              throw new PgpException("Failed to MapViewOfFile for hWrite.");
            }
            // The sign request has the type at offset 4, the key length at 5 and the key at 9,
            // then the data length and the data. Example: a 51-byte key puts the data length at 60
            // and the data at 64.
            Marshal.WriteInt32(raw, 0, IPAddress.NetworkToHostOrder(8188));
            Marshal.WriteByte(raw, 4, 13);
            Marshal.WriteInt32(raw, 5, IPAddress.NetworkToHostOrder(publicKey.Length));
            for (g = 0; g < publicKey.Length; g++) {
              Marshal.WriteByte(raw, 9 + g, publicKey[g]);
            }
            Marshal.WriteInt32(raw, 9 + publicKey.Length, IPAddress.NetworkToHostOrder(signData.Length));
            for (g = 0; g < signData.Length; g++) {
              Marshal.WriteByte(raw, 13 + publicKey.Length + g, signData[g]);
            }
          }
          finally {
            if (raw != IntPtr.Zero) {
              UnmapViewOfFile(raw);
              raw = IntPtr.Zero;
            }
          }

          CopyDataStruct inUse = new CopyDataStruct();
          if (IntPtr.Size == 4) {
            inUse.d = new IntPtr(unchecked((int)0x804E50BA)); // agent copy-data id
          }
          else {
            inUse.d = new IntPtr(0x804E50BAL); // agent copy-data id
          }
          inUse.ltx = mapName.Length + 1;
          try {
            inUse.B = Marshal.StringToCoTaskMemAnsi(mapName);
            SendMessage(pageantWindowHandle, 0x004A, IntPtr.Zero, ref inUse);
          }
          finally {
            if (inUse.B != IntPtr.Zero) {
              Marshal.FreeCoTaskMem(inUse.B);
              inUse.B = IntPtr.Zero;
            }
          }

          hRead = MapViewOfFile(hWrite, 0x04, 0, 0, 8192);
          if (hRead == IntPtr.Zero) {
            throw new PgpException("Failed to MapViewOfFile for hRead.");
          }

          // The signature length is read at offset 5 and the bytes from offset 9, and they are
          // appended to the signed request.
          if (Marshal.ReadByte(hRead, 4) != 14) {
            throw new PgpException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
          }
          int bytes = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(hRead, 5));
          byte[] respData = new byte[bytes];

          for (g = 0; g < bytes; g++) {
            respData[g] = Marshal.ReadByte(hRead, 9 + g);
          }
          request.CV(respData);

          byte[] messageData = { 52, 51 };
          BitBuffer resp = SendAndWaitMatch(request, messageData);
          if (SshSessionBase.GetPacketType(resp) == 52) {
            return resp;
          }
          else {
            throw new PgpException("Sign get response SSH_MSG_USERAUTH_FAILURE.");
          }
        }
        finally {
          if (hRead != IntPtr.Zero) {
            UnmapViewOfFile(hRead);
            hRead = IntPtr.Zero;
          }
          if (hWrite != IntPtr.Zero) {
            CloseHandle(hWrite);
            hWrite = IntPtr.Zero;
          }
        }
      }
      else {
        throw new PgpException("Pageant does not contain the required key.");
      }
    }

    /// <summary>
    /// Adds the seconds, cast to int, to the epoch start and formats the result in local time.
    /// Example: 86400 gives the day after the epoch.
    /// </summary>
    private string FormatUnixTime(long time) {
      DateTimeValue timeFormatter = new DateTimeValue("19700101000000+00:00").AddSeconds((int)time);
      var timeStr = timeFormatter.FormatLocalTime("yyyy-MM-dd HH:mm:ss");
      return timeStr;
    }

    /// <summary>
    /// Parses an RSA host certificate. The defaults are the raw bytes as HostKey, no CAKey and
    /// Result "True". The principal and tag check, the validity window, and the CA's RSA signature
    /// can each set Result to "False". On success, HostKey becomes a rebuilt "ssh-rsa" blob and
    /// CAKey the CA's key blob.
    /// </summary>
    protected internal Hashtable ParseSignedHostKey(byte[] certInfo) {
      var certFields = new Hashtable();
      DictionaryHelper.D(certFields, "HostKey", certInfo);
      DictionaryHelper.D(certFields, "CAKey", CryptoSettings.a);
      DictionaryHelper.D(certFields, "Result", "True");
      try {
        BitBuffer fcs = new BitBuffer(certInfo);
        // The fields are read in certificate order. Each read depends on the one before, so the
        // order cannot change.
        var keyType = fcs.Kc();
        var nonce = fcs.KN();
        var e = fcs.KN();
        var n = fcs.KN();
        var reserved = fcs.CO(8);
        var tag = fcs.V();
        var kidName = fcs.Kc();
        var vpvip = fcs.KN();
        var validAfter = fcs.KU();
        var validBefore = fcs.KU();
        var criticalOptions = fcs.KN();
        var exOptions = fcs.KN();
        var reservedField = fcs.KN();
        var caPBK = fcs.KN();
        var sigPos = fcs.c();
        var sig = fcs.KN();
        var caPBKI = new BitBuffer(caPBK);
        var caKeyType = caPBKI.Kc();
        var caE = caPBKI.KN();
        var caN = caPBKI.KN();
        long unixTime = StringHelper2.k();
        // The tag must be 2 and the principals must include base.GetConfigString(). An empty
        // principal list counts as a match.
        if (tag != 2 || !CertificateHasPrincipal(vpvip, base.GetConfigString())) {
          LogInfo("The server host key certificate is not a host certificate for this host.");
          DictionaryHelper.D(certFields, "Result", "False");
        }
        else if ((ulong)unixTime < (ulong)validAfter || (ulong)unixTime > (ulong)validBefore) {
          LogInfo("The server host key is expired.(valid after: " + FormatUnixTime(validAfter) + "  valid before: " + FormatUnixTime(validBefore) + ").");
          DictionaryHelper.D(certFields, "Result", "False");
        }
        else {
          // After fcs.N(), the first sigPos bytes (everything before the signature field) are
          // taken as the signed data. The signature's own type picks SHA512, SHA256 or otherwise
          // SHA1.
          var pos = sigPos;
          fcs.N();
          var signData = fcs.CO(pos);
          var sigKeyBlob = fcs.KN();
          caPBKI = new BitBuffer(sigKeyBlob);
          var sigKeyType = caPBKI.Kc();
          var signature = caPBKI.KN();
          var hashName = "rsa-sha2-512".Equals(sigKeyType) ? "SHA512" : ("rsa-sha2-256".Equals(sigKeyType) ? "SHA256" : "SHA1");
          var hash = CryptoEngine.ComputeHash(hashName, signData);
          RSAParameters rsaParam = new RSAParameters();
          rsaParam.Exponent = caE;
          rsaParam.Modulus = caN;
          CryptoEngine rsa = new CryptoEngine();
          rsa.InitRsaParameters(rsaParam);
          var verifying = rsa.VerifyRsa(signature, hash, hashName);
          if (!verifying) {
            LogInfo("Failed to verify signed host key.");
            DictionaryHelper.D(certFields, "Result", "False");
          }
        }
        // Runs only if no exception occurred. After a parse error, HostKey stays the raw
        // certificate and CAKey stays the default.
        BitBuffer info = new BitBuffer();
        info.CG("ssh-rsa");
        info.CV(e);
        info.CV(n);

        DictionaryHelper.D(certFields, "HostKey", info.J()); // Actual server's host key
        DictionaryHelper.D(certFields, "CAKey", caPBK); // The CA's public key that signed it
      }
      catch (Exception ex) {
        LogInfo("Failed to parse signed host key: " + PgpException.D(ex));
        DictionaryHelper.D(certFields, "Result", "False");
      }
      return certFields;
    }

    /// <summary>
    /// A null or empty principal list matches any host. Otherwise each name is read until one
    /// equals host ignoring case, or until the data runs out.
    /// </summary>
    private bool CertificateHasPrincipal(byte[] principals, string host) {
      if (principals == null || principals.Length == 0)
        return true;
      BitBuffer reader = new BitBuffer(principals);
      while (reader.c() < principals.Length) {
        if (string.Equals(reader.Kc(), host, StringComparison.OrdinalIgnoreCase))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Steps the key exchange forward by message type. For group exchange, 31 is accepted in state
    /// 1 and moves to 2, and 33 in state 2 moves to 3. For GSS, the continue, host key, complete
    /// and error messages are handled. For the other kinds, 31 is accepted in state 1 and moves to
    /// 3. Other types go to the base.
    /// </summary>
    private bool HandleKexMessage(BitBuffer msg) {
      if (AlgorithmCatalog.IsGexKeyExchange(KeyExchangeAlgorithm)) {
        switch (SshSessionBase.GetPacketType(msg)) {
          case 31: // SSH_MSG_KEX_DH_GEX_GROUP
            if (KexState != 1) {
              string info = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
              throw new PgpException(13003, info);
            }
            this.HandleDhGroupReply(msg);
            KexState = 2;
            break;
          case 33: // SSH_MSG_KEX_DH_GEX_REPLY
            if (KexState != 2) {
              string info = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
              throw new PgpException(13003, info);
            }
            this.VerifyDhReply(msg);
            KexState = 3;
            break;
          default:
            return base.DispatchMessage(msg);
        }
      }
      else if (AlgorithmCatalog.IsGssKeyExchange(KeyExchangeAlgorithm)) {
        switch (SshSessionBase.GetPacketType(msg)) {
          case 31: // SSH_MSG_KEXGSS_CONTINUE
            // Each continue message feeds the server token into a new context and sends the new
            // client token back as type 31.
            gssServerToken = msg.KN();
            this.InitGssKeyExchange();
            msg = SshSessionBase.CreatePacket(31);
            msg.CV(gssClientToken);
            this.SendPacketCore(msg, true);
            break;
          case 33: // SSH_MSG_KEXGSS_HOSTKEY
            HostKeyAlgorithmsData = msg.KN();
            break;
          case 32: // SSH_MSG_KEXGSS_COMPLETE
            if (AlgorithmCatalog.IsGssNistOrCurve25519(KeyExchangeAlgorithm)) {
              SetSharedSecret(msg.KN());
            }
            else {
              SetSharedSecret(new BigNumber(1, msg.KN()));
            }
            msg.Kc();
            // Only a completion message that carries a final token sets KexState to 3 and derives
            // keys. Without one, the state is left unchanged.
            var hasToken = msg.I();
            if (hasToken) {
              gssServerToken = msg.KN();
              KexState = 3;
              DeriveKeys();
              if (!SendLocalKeysAfterRemoteKeys) {
                EnableCompression();
              }
            }
            break;
          case 34: // SSH_MSG_KEXGSS_ERROR
            msg.V(); // major status
            msg.V(); // minor status
            var message = msg.Kc();
            msg.Kc();
            throw new PgpException(13003, "GSS Key exchange error: " + message);
          default:
            return base.DispatchMessage(msg);
        }
      }
      else {
        int mt = SshSessionBase.GetPacketType(msg);
        switch (mt) {
          case 31: // SSH_MSG_KEXDH_REPLY
            if (KexState != 1) {
              string info = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
              throw new PgpException(13003, info);
            }
            this.VerifyDhReply(msg);
            KexState = 3;
            break;
          default:
            return base.DispatchMessage(msg);
        }
      }

      return true;
    }

    /// <summary>
    /// Empty here. An override can set cancelReconnect[0] to stop TryConnect before it connects.
    /// </summary>
    protected internal virtual void CheckReconnectAllowed(string customAuthMethodList, int autoReconnect, int attemptNo, int retryCounter, int retryLimit, int retryInterval, int breakReconnect, int cancelConnection, bool[] cancelReconnect) { }

    public override void NotifyConnectionClosed(int statusCode, String description) {
      base.NotifyConnectionClosed(statusCode, description);
      if (sshEventRef != null) {
        sshEventRef.eC(statusCode, description);
      }
    }

    /// <summary>
    /// Forwards only the first three arguments. The host key argument is not passed on.
    /// </summary>
    public override void NotifyResponse(string fingerprint, int fingerprintType, string serverKeyAlgorithm, string hostKey) {
      if (sshEventRef != null) {
        sshEventRef.sM(fingerprint, fingerprintType, serverKeyAlgorithm);
      }
    }

    public override void NotifyDisconnect(int statusCode, string description) {
      base.NotifyDisconnect(statusCode, description);
      if (sshEventRef != null) {
        sshEventRef.ei(statusCode, description);
      }

      // After the events, further channel opens are blocked and every key returned by
      // DictionaryHelper.O is removed from the channel table.
      ChannelOpenAllowed = false;
      Hashtable channelIds = GetChannels();
      IEnumerator channelEnum = DictionaryHelper.O(channelIds);
      while (channelEnum.MoveNext()) {
        channelIds.Remove((string) channelEnum.Current);
      }
    }

    /// <summary>
    /// Only forwards to the listener. Without one, errors reported by the reconnect path and
    /// PrepareKeys go nowhere.
    /// </summary>
    public override void NotifyError(int statusCode, String description) {
      if (sshEventRef != null) {
        sshEventRef.ev(statusCode, description);
      }
    }

    protected internal override void OnChannelOpened(SshChannel channel) {
      if (sshEventRef != null) {
        sshEventRef.dLu("" + channel.Z());
      }
    }

    protected internal override void OnChannelClosed(SshChannel channel) {
      if (sshEventRef != null) {
        sshEventRef.dLy("" + channel.Z());
      }
    }

    protected internal override void OnChannelEof(SshChannel channel) {
      if (sshEventRef != null) {
        sshEventRef.dLQ("" + channel.Z());
      }
    }

    protected internal override void OnChannelData(SshChannel channel, BitBuffer response) {
      if (sshEventRef != null) {
        sshEventRef.sz(channel.E(), response.KN(), channel.U());
      }
    }

    protected internal override void OnChannelRequest(SshChannel channel, String responseRequestType, BitBuffer rawResponse, bool[] acceptRequest) {
      if (sshEventRef != null) {
        sshEventRef.gz(channel.E(), responseRequestType, rawResponse.J(), acceptRequest);
      }
    }

    protected internal override void OnChannelRequestReply(SshChannel channel, string type, BitBuffer request) {
      if (sshEventRef != null) {
        sshEventRef.Kj(channel.E(), type, request.J());
      }
    }

    protected internal override void OnChannelReady(SshChannel channel) {
      if (sshEventRef != null) {
        sshEventRef.dLg(channel.E());
      }
    }

    /// <summary>
    /// The callback may replace methodsRemained[0]. The custom authentication loop sends whatever
    /// it holds afterwards.
    /// </summary>
    protected internal virtual void SetPublicKeySignatureAlgorithmList(string[] methodsRemained) {
      if (sshCallback != null) {
        sshCallback.dLn(methodsRemained);
      }
    }

    /// <summary>
    /// Without a callback, the accept decision computed by VerifyDhReply stands unchanged.
    /// </summary>
    protected internal virtual void OnVerifyHostKey(byte[] hostKeyData, string fingerprint, string serverKeyAlgorithm, string rsaCAKeyAlgorithm, string rsaCAKeyFinger, string messagePart, bool[] acceptPrompt) {
      if (sshCallback != null) {
        sshCallback.x(hostKeyData, fingerprint, serverKeyAlgorithm, rsaCAKeyAlgorithm, rsaCAKeyFinger, messagePart, acceptPrompt);
      }
    }

    protected internal override void WriteDebugLine(String keySignature) {
      if (sshCallback != null) {
        sshCallback.dLd(keySignature);
      }
    }

    public override void LogEvent(int loglevel, String message, String logtype) {
      if (sshCallback != null) {
        sshCallback.si(loglevel, message, logtype);
      }
    }

    /// <summary>
    /// Without a callback, values keep their initial contents, so password and keyboard-interactive
    /// prompts answer with "" or the pre-filled password.
    /// </summary>
    protected internal virtual void OnPrompt(string name, string instructions, string prompt, string[] values, bool echo) {
      if (sshCallback != null) {
        sshCallback.oo(name, instructions, prompt, values, echo);
      }
    }

    /// <summary>
    /// The cancel array lets the listener refuse the incoming channel open.
    /// </summary>
    protected internal override void OnChannelOpenRequest(String initialInfo, String additionalInfo, byte[] data, bool[] cancel) {
      if (sshEventRef != null) {
        sshEventRef.gM(initialInfo, additionalInfo, data, cancel);
      }
    }
  }
}
