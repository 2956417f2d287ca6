/*
 * Runs the client side of an SSH-2 session: connecting, key exchange (plain or group
 * Diffie-Hellman, elliptic-curve, or GSS-API variants), host key checks, user authentication, and
 * later terminal and channel-service requests. SetConnected(true) calls ResetTransportState, which
 * calls base.ResetTransportState and then AuthenticateUser. Incoming packets reach ProcessMessage,
 * which sends everything to ProcessKeyExchangeMessage until ConnectionState is 4. Settings live in
 * private fields that ApplyConfigOption reads and writes by key name, and ResetSettings restores
 * most of them after a connection reset. Connect, disconnect and reconnect work holds the monitor
 * on ((ByteConstants)this).P, and OnIdleTimer drives reconnect attempts paced by autoReconnect,
 * maxRetryCount and retryInterval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace DataProvider
{
   internal class SshClient : SshTransportBase
   {
      /// <summary>
      /// Windows imports for the agent exchange in AuthenticateWithPageant, which passes requests
      /// and replies through a shared memory mapping whose name is sent in a WM_COPYDATA message.
      /// AuthenticateUser also calls FindWindow to detect the agent window before choosing
      /// publickey.
      /// </summary>
      [DllImport("Kernel32")]
      private static extern IntPtr CreateFileMapping(IntPtr hFile,UInt32 lpAttributes,UInt32 flProtect,UInt32 dwMaximumSizeHigh,UInt32 dwMaximumSizeLow,string lpName);
      [DllImport("Kernel32")]
      private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject,UInt32 dwDesiredAccess,UInt32 dwFileOffsetHigh,UInt32 dwFileOffsetLow,UInt32 dwNumberOfBytesToMap);
      [DllImport("Kernel32")]
      private static extern int UnmapViewOfFile(IntPtr lpBaseAddress);
      [DllImport("Kernel32")]
      private static extern int CloseHandle(IntPtr hObject);
      [DllImport("user32.dll", SetLastError = true)]
      private static extern IntPtr FindWindow(string lpClassName,string lpWindowName);
      [DllImport("user32.dll", SetLastError = true)]
      private static extern IntPtr SendMessage(IntPtr hWnd,Int32 Msg,IntPtr wParam,ref CopyDataStruct lParam);

    /// <summary>
    /// Flags for CreateFileMapping and MapViewOfFile. The mapping is read-write, and each exchange
    /// maps a write view for the request and a separate read view for the reply.
    /// </summary>
    private const uint PAGE_READWRITE = 4;
    private const uint FILE_MAP_WRITE = 2;
    private const uint FILE_MAP_READ = 4;
    /// <summary>
    /// Size in bytes of every mapping and view. Each agent request and reply is read and written
    /// inside this 8192-byte block.
    /// </summary>
    private const uint AGENT_MAX_MSGLEN = 8192;
    private const int WM_COPYDATA = 74;
    /// <summary>
    /// The copy-data id is kept in two forms because CopyDataStruct.P is an IntPtr. On 4-byte
    /// pointers the unchecked int is used. On 8-byte pointers the long is used, because widening
    /// the negative int would sign-extend it and change the upper half.
    /// </summary>
    private const int AGENT_COPYDATA_ID = unchecked((int)0x804e50ba);
    private const long AGENT_COPYDATA_ID_LONG = 0x804e50ba;
    /// <summary>
    /// Agent message type bytes. Each is written at offset 4 of a request or checked at offset 4 of
    /// a reply.
    /// </summary>
    private const byte SSH2_AGENTC_REQUEST_IDENTITIES = 11;
    private const byte SSH2_AGENT_IDENTITIES_ANSWER = 12;
    private const byte SSH2_AGENTC_SIGN_REQUEST = 13;
    private const byte SSH2_AGENT_SIGN_RESPONSE = 14;

    /// <summary>
    /// Inputs to the first-exchange host key decision in HandleDhKexReply. The accept flag starts
    /// the decision as true, and acceptedFingerprints is a comma-separated list.
    /// </summary>
    private bool acceptAnyServerHostKey = false;
    private string acceptedFingerprints = "";
    /// <summary>
    /// CA key text in the three-field form that DecodeCertificate parses. SetServerCaKey also
    /// reorders the host key algorithm list around it.
    /// </summary>
    private string serverCaKey = "";
    /// <summary>
    /// Signed user certificate text. When it is set and no KeySigner could be built,
    /// AuthenticateUser sends its decoded blob and its first field as the publickey algorithm.
    /// </summary>
    private string signedCertificate = "";
    private string userName = "";
    private string password = "";
    /// <summary>
    /// Host key from the first key exchange of a connection. Later exchanges must present a key
    /// whose KeyIdentity equals it. ResetTransportState clears it so that each new connection is
    /// verified in full.
    /// </summary>
    private CertStoreSettings serverHostKey = null;
    /// <summary>
    /// Pattern for keyboard-interactive prompts. Both sides are lowercased before matching, and a
    /// matching prompt gets the stored password as its preset answer.
    /// </summary>
    private string passwordPrompt = "";
    /// <summary>
    /// Mode 5 enables gssapi-with-mic, and mode 6 switches AuthenticateUser to the custom exchange.
    /// SetGssapiMode refuses 5 when ByteConstants.W() is false.
    /// </summary>
    private int gssapiMode = 2;
    /// <summary>
    /// When true, the first userauth request names the "none" method, and any reply other than type
    /// 52 supplies the method list for the loop.
    /// </summary>
    private bool useNone = true;
    /// <summary>
    /// When true, each method's slot in the tried array is set after one attempt, so the loop does
    /// not choose that method again.
    /// </summary>
    private bool doNotRepeatAuthMethods = true;
    private string kerberosRealm = null;
    private bool kerberosDelegation = true;
    private bool allowRejectedSignature = false;
    /// <summary>
    /// Selector passed to AlgorithmRegistry.GetGssMechanisms to build the mechanism list offered in
    /// gssapi-with-mic.
    /// </summary>
    private int gssapiMechanisms = 0;
    /// <summary>
    /// OnIdleTimer retries only when autoReconnect is above zero. With value 2, ConnectTo arms
    /// reconnection even when the first connect throws. A maxRetryCount of zero or less sets no
    /// limit, and retryInterval is in seconds.
    /// </summary>
    private int autoReconnect = 0;
    private int maxRetryCount = 0;
    private int retryInterval = 5;
    /// <summary>
    /// Hash name used for the fingerprint handed to VerifyHostKey. Accepted fingerprints are tried
    /// against this hash first.
    /// </summary>
    private string fingerprintHashAlgorithm = "SHA256";
    /// <summary>
    /// Set only while VerifyHostKey runs, so the SSHFingerPrint* options can report the key's
    /// fingerprints from inside that callback. It is null at every other time.
    /// </summary>
    private CertStoreSettings currentHostKey = null;
    /// <summary>
    /// Milliseconds value compared with IoUtil.UtcNowMillis. No reconnect attempt starts before it.
    /// </summary>
    private long nextRetryTime = 0;
    private int retryCount = 0;
    /// <summary>
    /// Armed by a successful connect. Turned off by logoff, a cancel from CheckReconnectAllowed,
    /// error 301, or reaching maxRetryCount.
    /// </summary>
    private bool reconnectEnabled = false;
    /// <summary>
    /// Guards against a nested attempt while GetEncryptionList is already running one.
    /// </summary>
    private bool reconnecting = false;
    /// <summary>
    /// 0 disables agent use. 2 routes publickey through the agent and makes agent failure fatal.
    /// Any other nonzero value uses the agent only when no key is set.
    /// </summary>
    private int pageantAuthMode = 0;
    /// <summary>
    /// After a failed attempt, allows one prompted password retry and then keyboard-interactive;
    /// see the checks after a type 51 reply.
    /// </summary>
    private bool fallbackKeyboardAuth = false;
    /// <summary>
    /// Logoff waiting: either wait until the channel table empties, or keep polling until the
    /// connection ends without the base disconnect.
    /// </summary>
    private bool waitForChannelClose = true;        
    private bool waitForServerDisconnect = false;
    /// <summary>
    /// True only while SetConnected(false) sends EOFs and the disconnect; a finally block clears
    /// it.
    /// </summary>
    protected internal bool loggingOff = false;
    private bool tryAllAuthMethods = false;
    private bool fallbackPasswordAuth = false;

    /// <summary>
    /// Client token from the latest Authenticate call in a GSS key exchange. It is sent in the type
    /// 30 init and type 31 replies. gssServerToken holds the server token fed into the next call.
    /// </summary>
    private byte[] gssToken = null;
    private byte[] gssServerToken = null;
        
    /// <summary>
    /// Replaced by each InitializeGssKeyExchange call. SignGssKeyExchange reuses it so that
    /// gssapi-keyex authentication signs with the context from the key exchange.
    /// </summary>
    private KerberosClient kerberosClient = new KerberosClient();

    /// <summary>
    /// Optional event sinks taken from the handler. Every forwarding method checks for null, so
    /// either may be missing.
    /// </summary>
    private IChunkLog notifier = null;
    private ChannelEventListener listener = null;

    /// <summary>
    /// The handler goes to the base with a null second argument. It is kept as listener and/or
    /// notifier for each interface it implements, and defaults are then loaded.
    /// </summary>
    public SshClient(object handler, object owner) : base(handler, null, owner)
    {
      if (handler is ChannelEventListener)
        listener = (ChannelEventListener)handler;
      if (handler is IChunkLog)
        notifier = (IChunkLog)handler;
      ResetSettings();
    }

    /// <summary>
    /// Restores defaults. It leaves fingerprintHashAlgorithm, pageantAuthMode, the fallback, wait
    /// and try-all flags, currentHostKey and the GSS tokens unchanged, so those survive
    /// OnConnectionReset.
    /// </summary>
    private void ResetSettings()
    {
      acceptAnyServerHostKey = false;
      acceptedFingerprints = "";
      serverCaKey = "";
      signedCertificate = "";
      userName = "";
      password = "";
      serverHostKey = null;
      passwordPrompt = "";
      gssapiMode = 2;
      useNone = true;
      doNotRepeatAuthMethods = true;
      kerberosRealm = null;
      kerberosDelegation = true;
      allowRejectedSignature = false;
      gssapiMechanisms = 0;
      autoReconnect = 0;
      maxRetryCount = 0;
      retryInterval = 5;
      nextRetryTime = 0;
      retryCount = 0;
      reconnectEnabled = false;
      reconnecting = false;
      // Sets the client version string, which can also be set as ClientSSHVersion, and 2048 as the
      // preferred size that SendDhGroupRequest writes.
      SetSshVersion("SSH-2.0-IPWorks SSH Client 2022");
      DhKeySizePreferred = 2048;
    }

    /// <summary>
    /// A handler that implements neither interface leaves the current listener and notifier in
    /// place. The base always receives the handler.
    /// </summary>
    override public void AttachHandlers(object handler)
    {
      if (handler is ChannelEventListener)
        listener = (ChannelEventListener)handler;
      if (handler is IChunkLog)
        notifier = (IChunkLog)handler;
      base.AttachHandlers(handler);
    }

    /// <summary>
    /// Both sinks are cleared before the base detaches, so later events are not forwarded.
    /// </summary>
    public override void DetachHandlers()
    {
      listener = null;
      notifier = null;
      base.DetachHandlers();
    }
        
    /// <summary>
    /// acceptChannelOpen becomes true as the last step of AuthenticateUser and false in
    /// OnSessionClosed.
    /// </summary>
    public bool IsAuthenticated()
    {
      return acceptChannelOpen;
    }

    /// <summary>
    /// Returns autoReconnect, which OnIdleTimer and ConnectTo test.
    /// </summary>
    public int IsLogSftpFileData()
    {
      return autoReconnect;
    }

    /// <summary>
    /// Returns maxRetryCount. The reconnect code reads the limit through this method, not through
    /// the field.
    /// </summary>
    public int GetCompressionAlgorithms()
    {
      return maxRetryCount;
    }

    public int GetRetryInterval()
    {
      return retryInterval;
    }

    /// <summary>
    /// Returns acceptAnyServerHostKey. Calls written as base.GetRemoteIdentity() elsewhere reach
    /// the base member instead.
    /// </summary>
    public bool GetRemoteIdentity()
    {
      return acceptAnyServerHostKey;
    }

    /// <summary>
    /// Returns userName. The Kerberos paths append "@" and the realm to it for SetCredentials.
    /// </summary>
    public String GetCompressionList()
    {
      return userName;
    }

    public String GetPassword()
    {
      return password;
    }

    public int GetGssapiMode()
    {
      return gssapiMode;
    }

    public int GetGssapiMechanisms()
    {
      return gssapiMechanisms;
    }

    public String GetServerCaKey()
    {
      return serverCaKey;
    }

    public void SetAutoReconnect(int value)
    {
      autoReconnect = value;
    }

    public void SetAcceptAnyServerHostKey(bool value)
    {
      acceptAnyServerHostKey = value;
    }

    public void SetUsername(String value)
    {
      userName = value;
    }

    public void SetPassword(String value)
    {
      password = value;
    }
        
    /// <summary>
    /// Mode 5 is refused with error 702 when ByteConstants.W() is false. Other values are stored
    /// without checks.
    /// </summary>
    public void SetGssapiMode(int mode)
    {
      if (!ByteConstants.W() && mode == 5)
        throw new ArchiveException(702, "GSSAPIWithMic mode is not supported on this operating system.");
      gssapiMode = mode;
    }

    public void SetGssapiMechanisms(int value)
    {
      gssapiMechanisms = value; 
    }

    /// <summary>
    /// Rebuilds the host key algorithm list. The RSA certificate name is put at the head when
    /// StringHelper.yC(key) is false. Each entry that fails StringHelper.sj against that name is
    /// then appended in its original order, so the certificate name is not listed twice.
    /// </summary>
    public void SetServerCaKey(String key)
    {
      serverCaKey = key; 
      String[] algorithms = GetHostKeyAlgorithms();
      ItemList list = new ItemList();
      if (!StringHelper.yC(key))
        list.Add("ssh-rsa-cert-v01@openssh.com");
      for (int i = 0; i < algorithms.Length; i++)
      {
        String algorithm = algorithms[i];
        if (!(StringHelper.sj(algorithm, "ssh-rsa-cert-v01@openssh.com")))
          list.Add(algorithms[i]);
      }
      algorithms = new String[list.Count];
      for (int i = 0; i < list.Count; i++)
        algorithms[i] = (String)list[i];
      SetHostKeyAlgorithms(algorithms);
    }
        
    /// <summary>
    /// Stores fingerprintHashAlgorithm, which the SSHFingerprintHashAlgorithm option also sets and
    /// HandleDhKexReply reads.
    /// </summary>
    public void SetMacList(String value)
    {
      fingerprintHashAlgorithm = value;
    }

    public String GetHostKeyList()
    {
      return fingerprintHashAlgorithm;
    }

        
    /// <summary>
    /// The base reset runs first. Then every field that ResetSettings covers returns to its
    /// default, credentials included.
    /// </summary>
    public override void OnConnectionReset()
    {
      base.OnConnectionReset();
      ResetSettings();
    }

    /// <summary>
    /// Overridable hook run after a reconnect attempt that ends with Sb() true; empty here.
    /// </summary>
    protected internal virtual void OnReconnected()
    {
    }
        
    /// <summary>
    /// Overridable hook run for a failed reconnect, with the 1-based attempt number and the
    /// remaining count from ReconnectOnce; empty here.
    /// </summary>
    protected internal virtual void OnReconnectFailed(int code, String description, int attempt, int remaining)
    {
    }

    /// <summary>
    /// Makes one reconnect attempt. It returns at once when Sb() is true. CheckReconnectAllowed may
    /// set cancel[0], which turns reconnection off. Otherwise SetConnected(true) runs under the
    /// lock. Any failure is rethrown wrapped, so GetEncryptionList can count it.
    /// </summary>
    protected internal virtual void ReconnectOnce()
    {
      if (Sb())
        return;
      bool[] cancel = new bool[1];
      // -1 when no limit is set. Otherwise it is the attempts left after this one: with
      // maxRetryCount 3 and retryCount 1, 3 - 1 - 1 = 1.
      int remaining = GetCompressionAlgorithms() <= 0 ? -1 : GetCompressionAlgorithms() - retryCount - 1;
      CheckReconnectAllowed(base.GetRemoteIdentity(), GetSocketTimeout(), retryCount + 1, remaining, GetCompressionAlgorithms(), GetRetryInterval(), 0, 0, cancel);
      if (cancel[0])
      {
        reconnectEnabled = false;
        return;
      }
      bool lockTaken = false;
      try
      {
        // Entered with ref lockTaken, so the finally releases only a lock that was actually taken.
        Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
        try
        {
          SetConnected(true);
          // retryCount is cleared and OnReconnected raised only when Sb() reports true after the
          // connect.
          if (Sb())
          {
            retryCount = 0;
            OnReconnected();
          }
        }
        catch (Exception ex)
        {
          // Listeners hear of the failure only when Sb() is still false. The exception is rethrown
          // in every case.
          if (!Sb())
          {
            OnError(ArchiveException.l(ex), ArchiveException.A(ex));
            OnReconnectFailed(ArchiveException.l(ex), ArchiveException.A(ex), retryCount + 1, remaining);
          }
          throw new ArchiveException(ex);
        }
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(((ByteConstants)this).P);
      }
    }

    /// <summary>
    /// Makes at most one scheduled attempt. It is skipped while another attempt runs, once
    /// retryCount has reached a positive maxRetryCount, or before nextRetryTime. Success clears
    /// retryCount, and any failure increments it.
    /// </summary>
    protected internal virtual void GetEncryptionList()
    {
      if (reconnecting)
        return;
      if (GetCompressionAlgorithms() > 0 && retryCount >= GetCompressionAlgorithms())
        return;
      if (IoUtil.UtcNowMillis() < nextRetryTime)
        return;
      try
      {
        reconnecting = true;
        ReconnectOnce();
        retryCount = 0;
      }
      catch (Exception ex)
      {
        retryCount++;
        if (ex is ArchiveException)
        {
          // When U() returns 301, reconnection is turned off and the count cleared, so no further
          // attempts follow.
          if (((ArchiveException)ex).U() == 301)
          {
            reconnectEnabled = false;
            retryCount = 0;
          }
        }
      }
      finally
      {
        // Example: with maxRetryCount 3, the third failure leaves retryCount at 3. Reconnection is
        // then disabled, and error 1037 is raised unless Sb() is true.
        if (reconnectEnabled && GetCompressionAlgorithms() > 0 && retryCount >= GetCompressionAlgorithms())
        {
          reconnectEnabled = false;
          if (!Sb())
            OnError(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
        }
        // Set on success and on failure alike. With retryInterval 5, the next attempt can start
        // 5000 ms after this one ends.
        nextRetryTime = (IoUtil.UtcNowMillis() + (retryInterval * 1000));
        reconnecting = false;
      }
    }

    /// <summary>
    /// Runs the base idle work but holds back its exception. The exception is rethrown wrapped when
    /// no reconnect can run: one is already running, reconnection is disabled, or autoReconnect is
    /// not positive. Otherwise it goes to OnError, fQ() is called, and a reconnect attempt follows
    /// under the lock.
    /// </summary>
    internal override void OnIdleTimer(int elapsed)
    {
      Exception error = null;
      try
      {
        base.OnIdleTimer(elapsed);
      }
      catch (Exception ex)
      {
        error = ex;
      }
      if (reconnecting || !reconnectEnabled || IsLogSftpFileData() <= 0)
      {
        if (error != null)
          throw new ArchiveException(error);
        return;
      }
      if (error != null)
      {
        OnError(ArchiveException.l(error), ArchiveException.A(error));
        fQ();
      }
      bool lockTaken = false;
      try
      {
        Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
        GetEncryptionList();
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(((ByteConstants)this).P);
      }
    }
        
    /// <summary>
    /// Handles one configuration entry. A bare key returns the current value as text, a key with a
    /// value sets it, and any other key goes to the base. Setters and read-only misses return an
    /// empty string. Values become text by concatenation with String.Empty, so booleans read back
    /// as "True" or "False".
    /// </summary>
    protected internal override String ApplyConfigOption(ConfigEntry entry)
    {
      if (entry.KeyIs("UseNone"))
      {
        // Same pattern for every readable key below: the bare form returns the value, and the
        // value form stores it and falls through to the final empty-string return.
        if (entry.IsBareKey())
          return useNone + String.Empty;
        useNone = entry.GetBoolean();
      }
      else if (entry.KeyIs("AcceptAnyServerCert") || entry.KeyIs("SSHAcceptAnyServerHostKey"))
      {
        if (entry.IsBareKey())
          return GetRemoteIdentity() + String.Empty;
        SetAcceptAnyServerHostKey(entry.GetBoolean());
      }
      else if (entry.KeyIs("SSHAcceptServerHostKeyFingerPrint"))
      {
        if (entry.IsBareKey())
          return acceptedFingerprints;
        acceptedFingerprints = entry.GetValue();
      }
      else if (entry.KeyIs("SSHAcceptServerCAKey"))
      {
        if (entry.IsBareKey())
          return GetServerCaKey();
        // Goes through SetServerCaKey so that the host key algorithm list is reordered as well.
        SetServerCaKey(entry.GetValue());
      }
      else if (entry.KeyIs("DoNotRepeatAuthMethods"))
      {
        if (entry.IsBareKey())
          return doNotRepeatAuthMethods + String.Empty;
        doNotRepeatAuthMethods = entry.GetBoolean();
      }
      else if (entry.KeyIs("ClientSSHVersion") || entry.KeyIs("ClientSSHVersionString"))
      {
        if (entry.IsBareKey())
          return GetSshVersion();
        SetSshVersion(entry.GetValue());
      }
      else if ((entry.KeyIs("ServerSSHVersion") || entry.KeyIs("ServerSSHVersionString")) && entry.IsBareKey())
      {
        // Read-only key. An entry with a value matches no later branch and reaches the base.
        return GetVersionString();
      }
      else if (entry.KeyIs("KerberosRealm"))
      {
        if (entry.IsBareKey())
          return kerberosRealm;
        // Stored raw through GetRawValue, not through GetValue as most text options are.
        kerberosRealm = entry.GetRawValue();
      }
      else if (entry.KeyIs("KerberosDelegation"))
      {
        if (entry.IsBareKey())
          return kerberosDelegation + String.Empty;
        kerberosDelegation = entry.GetBoolean();
      }
      else if (entry.KeyIs("GSSAPIMechanisms"))
      {
        if (entry.IsBareKey())
          return GetGssapiMechanisms() + String.Empty;
        SetGssapiMechanisms(entry.GetInt());
      }
      else if (entry.KeyIs("KerberosCacheCredentials"))
      {
        // These cache options raise error 702 first when ByteConstants.W() is false, even for a
        // read.
        if (!ByteConstants.W())
          throw new ArchiveException(702, "KerberosCacheCredentials is not supported on this operating system.");
        if (entry.IsBareKey())
          return KerberosClient.GetCacheCredentialsEnabled() + String.Empty;
        KerberosClient.SetCacheCredentialsEnabled(entry.GetBoolean());
      }
      else if (entry.KeyIs("KerberosCacheExpiration"))
      {
        if (!ByteConstants.W())
          throw new ArchiveException(702, "KerberosCacheExpiration is not supported on this operating system.");
        if (entry.IsBareKey())
          return KerberosClient.GetCredentialExpiration() + String.Empty;
        KerberosClient.SetCredentialExpiration(entry.GetInt());
      }
      else if (entry.KeyIs("KerberosReleaseCachedCredentials"))
      {
        if (!ByteConstants.W())
          throw new ArchiveException(702, "KerberosReleaseCachedCredentials is not supported on this operating system.");
        // Takes no value. Any entry with this key releases the cached credentials and returns an
        // empty string.
        KerberosClient.ReleaseCachedCredentials();
      }
      else if (entry.KeyIs("PreferredDHGroupBits"))
      {
        if (entry.IsBareKey())
          return DhKeySizePreferred + String.Empty;
        // Stored after AlgorithmRegistry.NormalizeRsaKeySize, so the value read back may differ
        // from the one given. MaxDHGroupBits passes through GetFallbackRsaKeySize in the same way.
        DhKeySizePreferred = AlgorithmRegistry.NormalizeRsaKeySize(entry.GetInt());
      }
      else if (entry.KeyIs("MaxDHGroupBits"))
      {
        if (entry.IsBareKey())
          return DhKeySizeMax + String.Empty;
        DhKeySizeMax = AlgorithmRegistry.GetFallbackRsaKeySize(entry.GetInt());
      }
      else if (entry.KeyIs("AllowRejectedSignature"))
      {
        if (entry.IsBareKey())
          return allowRejectedSignature + String.Empty;
        allowRejectedSignature = entry.GetBoolean();
      }
      else if (entry.KeyIs("UpdateTerminalSize") && !(entry.IsBareKey()))
      {
        // Needs a value with exactly four comma-separated parts: channel, width, height and a
        // pixels flag, e.g. "1,80,24,false". Any other part count is ignored. The flag selects
        // pixels when W(parts[3], "true") returns 0.
        String[] parts = StringHelper.OF(entry.GetValue(), ",");
        if (parts.Length == 4)
          UpdateTerminalSize(GetChannel(parts[0]), (int)StringHelper.rj(parts[1]), (int)StringHelper.rj(parts[2]), (W(parts[3], "true")==0));
      }
      else if (entry.KeyIs("SignedSSHCert"))
      {
        if (entry.IsBareKey())
          return signedCertificate + String.Empty;
        signedCertificate = entry.GetValue();
      }
      else if (entry.KeyIs("SSHPubKeyAuthSigAlgorithms"))
      {
        // SignatureList accessors live in the base; SelectSignatureAlgorithm reads the same list.
        if (entry.IsBareKey())
          return GetSignatureList();
        SetSignatureList(entry.GetValue());
      }
      else if (entry.KeyIs("PasswordPrompt"))
      {
        if (entry.IsBareKey())
          return passwordPrompt;
        passwordPrompt = entry.GetValue();
      }
      else if (entry.KeyIs("AutoReconnect"))
      {
        if (entry.IsBareKey())
          return autoReconnect + String.Empty;
        autoReconnect = entry.GetInt();
      }
      else if (entry.KeyIs("MaxRetryCount"))
      {
        if (entry.IsBareKey())
          return maxRetryCount + String.Empty;
        maxRetryCount = entry.GetInt();
      }
      else if (entry.KeyIs("RetryInterval"))
      {
        if (entry.IsBareKey())
          return retryInterval + String.Empty;
        retryInterval = entry.GetInt();
      }
      else if (entry.KeyIs("SSHFingerprintHashAlgorithm"))
      {
        if (entry.IsBareKey())
          return GetHostKeyList();
        SetMacList(entry.GetValue());
      }
      else if (entry.KeyIs("EnablePageantAuth"))
      {
        if (entry.IsBareKey())
          return pageantAuthMode + String.Empty;
        // A nonzero mode raises error 702 when ByteConstants.W() is false. Zero is always stored.
        if (entry.GetInt() != 0 && !ByteConstants.W())
          throw new ArchiveException(702, "EnablePageantAuth is not supported on this operating system.");
        pageantAuthMode = entry.GetInt();
      }
      else if (entry.KeyIs("FallbackKeyboardAuth"))
      {
        if (entry.IsBareKey())
          return fallbackKeyboardAuth + String.Empty;
        fallbackKeyboardAuth = entry.GetBoolean();
      }
      else if (entry.KeyIs("FallbackPasswordAuth"))
      {
        if (entry.IsBareKey())
          return fallbackPasswordAuth + String.Empty;
        fallbackPasswordAuth = entry.GetBoolean();
      }
      else if (entry.KeyIs("WaitForServerDisconnect"))
      {
        if (entry.IsBareKey())
          return waitForServerDisconnect + String.Empty;
        waitForServerDisconnect = entry.GetBoolean();
      }
      else if (entry.KeyIs("WaitForChannelClose"))
      {
        if (entry.IsBareKey())
          return waitForChannelClose + String.Empty;
        waitForChannelClose = entry.GetBoolean();
      }
      else if (entry.KeyIs("TryAllAvailableAuthMethods"))
      {
        if (entry.IsBareKey())
          return tryAllAuthMethods + String.Empty;
        tryAllAuthMethods = entry.GetBoolean();
      }
      else if (entry.KeyIs("SSHFingerPrintMD5") && entry.IsBareKey())
      {
        // These read-only keys give a fingerprint only while currentHostKey is set during
        // VerifyHostKey. Otherwise they fall through to the empty-string return.
        if (currentHostKey != null)
          return currentHostKey.Rd("MD5");
      }
      else if (entry.KeyIs("SSHFingerPrintSHA1") && entry.IsBareKey())
      {
        if (currentHostKey != null)
          return currentHostKey.Rd("SHA1");
      }
      else if (entry.KeyIs("SSHFingerPrintSHA256") && entry.IsBareKey())
      {
        if (currentHostKey != null)
          return currentHostKey.Rd("SHA256");
      }
      else if (entry.KeyIs("SendExtInfoC"))
      {
        if (entry.IsBareKey())
          return SendExtInfoClient + String.Empty;
        SendExtInfoClient = entry.GetBoolean();
      }
      else
        return base.ApplyConfigOption(entry);

      return String.Empty;
    }

    /// <summary>
    /// Passes host to SetClientIdentification and port to SetConnectionTimeout, then connects. The
    /// finally block runs on failure too, so with autoReconnect 2 reconnection is armed even when
    /// the connect throws, and OnIdleTimer can retry it.
    /// </summary>
    public virtual void ConnectTo(String host, int port)
    {
      bool lockTaken = false;
      try
      {
        Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
        SetClientIdentification(host);
        SetConnectionTimeout(port);
        SetConnected(true);
      }
      finally
      {
        if (IsLogSftpFileData() == 2)
          reconnectEnabled = true;
        fV();
        if (lockTaken)
          Monitor.Exit(((ByteConstants)this).P);
      }
    }
        
    /// <summary>
    /// Both directions run under the lock. Connect refuses with error 104 when Sb() is true, then
    /// runs ResetTransportState, including authentication, and arms reconnection. Disconnect ends
    /// the session as described below.
    /// </summary>
    override public void SetConnected(bool connect)
    {
      bool lockTaken = false;
      try
      {
        Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
        if (connect)
        {
          if (Sb())
          {
            String message = "Already connected. If you want to reconnect, close the current connection first.";
            throw new ArchiveException(104, message);
          }
          try
          {
            ResetTransportState();
            reconnectEnabled = true;
          }
          catch (Exception ex)
          {
            // The base side is disconnected before the exception is mapped. A non-ArchiveException
            // becomes error 1036 with its message text.
            base.SetConnected(false);
            if (!(ex is ArchiveException))
            {
              String message = ("SSH connection failed: " + ArchiveException.A(ex));
              throw new ArchiveException(ex, 1036, message);
            }
            // Only an ArchiveException whose U() is 1200 is retried, by a recursive call that
            // starts again at the Sb() check.
            if (!connect || ((ArchiveException)ex).U() != 1200)
              throw new ArchiveException(ex);
            SetConnected(true);
            return;
          }
        }
        else
        {
          if (Sb())
          {
            // Reconnection is turned off first, so the idle timer does not reconnect while the
            // session is being closed.
            reconnectEnabled = false;
            loggingOff = true;
            try{
            // An EOF goes to each channel with errors swallowed, so one failed channel does not
            // stop the disconnect. Reason 11 and "logoff" follow.
            Hashtable channels = GetChannelTable();
            IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(channels);
            while (keys.MoveNext())
            {
              try{
              ((SshChannel)SystemUtils.SyncGet(channels, (string)keys.Current)).SendEof();
              }catch(Exception){}
            }
            SendDisconnect(11, "logoff");
            // The wait is bracketed by m() and fV() only when y is set and at least one wait
            // option is on.
            bool waitForClose = ((ComponentBase)this).y && (waitForChannelClose || waitForServerDisconnect);
            try
            {
              if (waitForClose)
                ((ComponentBase)this).m();
              if (waitForChannelClose)
              {
                // Polls fy() until the channel table is empty or Sb() turns false.
                while (Sb() && SystemUtils.GetCount(channels) > 0)
                  fy();
              }
            }
            finally
            {
              // Runs even if the wait threw. The channel table is cleared. With
              // waitForServerDisconnect, the base disconnect is skipped and fy() is polled until
              // Sb() is false. Otherwise the base disconnects at once.
              channels.Clear();
              if (waitForServerDisconnect)
              {
                while(Sb())
                  fy();
              }
              else
              {
                base.SetConnected(false);
              }
              if(waitForClose)
                fV();
            }}finally{
            loggingOff = false;}
          }
        }
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(((ByteConstants)this).P);
      }
    }
        
    /// <summary>
    /// The order matters. serverHostKey is cleared before base.ResetTransportState, so the first
    /// key exchange of the new connection takes the full verification branch in HandleDhKexReply.
    /// AuthenticateUser runs only after the base call returns.
    /// </summary>
    protected internal override void ResetTransportState()
    {
      fQ();
      serverHostKey = null;
      vt(ByteConstants.p);
      SH(true);
      yZ(true, true);
      base.ResetTransportState();
      AuthenticateUser("ssh-connection");
      fV();
    }

    /// <summary>
    /// Logs at level 1, then disconnects through the same path as SetConnected(false).
    /// </summary>
    public virtual void Logoff()
    {
      LogMessage(1, "Starting SSH client logoff", "Info");
      SetConnected(false);
    }

    protected internal override void OnInitialized()
    {
      vf(22);
    }

    /// <summary>
    /// The client list is passed first, so FindFirstMatch receives the client's preference order.
    /// </summary>
    protected internal override String NegotiateAlgorithm(String[] clientList, String[] serverList)
    {
      return FindFirstMatch(clientList, serverList);
    }
        
    /// <summary>
    /// Each overload pair stores one side's exchange value: BigNumber2 for finite-field
    /// Diffie-Hellman, and byte arrays for elliptic-curve public values.
    /// </summary>
    public override void SetLocalKexValue(BigNumber2 value)
    {
      ClientKexValue = value;
    }

    public override void SetRemoteKexValue(BigNumber2 value)
    {
      ServerKexValue = value;
    }

    public override void SetLocalKexValue(byte[] value)
    {
      ClientEcdhPublic = value;
    }

    public override void SetRemoteKexValue(byte[] value)
    {
      ServerEcdhPublic = value;
    }

    /// <summary>
    /// Computes SharedSecret. Elliptic-curve and GSS elliptic-curve exchanges use EcdsaKey and the
    /// server's public value on the curve given by EcdsaKey.fkl. Other exchanges combine
    /// ServerKexValue, DhLocalValue, DhPrime and DhGenerator. Errors are reported through OnError
    /// with 1038 or 1034 and not thrown.
    /// </summary>
    public override void PrepareKeyExchange()
    {
      if (AlgorithmRegistry.IsEllipticCurveKex(KeyExchangeAlgorithm) || AlgorithmRegistry.IsGssEcKex(KeyExchangeAlgorithm))
      {
        byte[] secret = null;
        try
        {
          secret = CryptoFacade.ProcessEdDsaWithKeys(EcdsaKey, new EccKeyBlob(EcdsaKey.fkl, ServerEcdhPublic));
        }
        catch (Exception ex)
        {
          OnError(1038, ArchiveException.A(ex));
        }
        SharedSecret = new BigNumber2(1, secret);
      }
      else
      {
        try
        {
          SharedSecret = CryptoFacade.ModularMultiplyBigNumber(ServerKexValue, DhLocalValue, DhPrime, DhGenerator);
        }
        catch (Exception ex)
        {
          OnError(1034, ArchiveException.A(ex));
        }
      }
    }

    public override void SetLocalVersion(string version)
    {
      ClientVersion = version;
    }

    public override void SetRemoteVersion(string version)
    {
      ServerVersion = version;
    }

    /// <summary>
    /// Returns the server's version string, which the read-only ServerSSHVersion option reports.
    /// </summary>
    public override string GetVersionString()
    {
      return ServerVersion;
    }

    public override void SetLocalKexInit(byte[] data)
    {
      ClientKexInit = data;
    }

    public override void SetRemoteKexInit(byte[] data)
    {
      ServerKexInit = data;
    }
        
    /// <summary>
    /// After the base call, KeyExchangeAlgorithm decides the first client message: a group size
    /// request, an ECDH init, a combined GSS init, or a plain Diffie-Hellman init of type 30
    /// carrying the client's value.
    /// </summary>
    protected internal override void ReadRemoteAlgorithmList(PacketBuffer packet)
    {
      base.ReadRemoteAlgorithmList(packet);
      if (AlgorithmRegistry.IsGroupExchange(KeyExchangeAlgorithm))
      {
        SendDhGroupRequest();
      }
      else if (AlgorithmRegistry.IsEllipticCurveKex(KeyExchangeAlgorithm))
      {
        SendEcdhInit();
      }
      else if (AlgorithmRegistry.IsGssKex(KeyExchangeAlgorithm))
      {
        // For GSS, SendEcdhInit only creates the key and stores ClientEcdhPublic without sending.
        // The single type 30 packet built here carries gssToken from InitializeGssKeyExchange
        // followed by the client's public value.
        byte[] kexValue = ByteConstants.DefaultKey;
        if (AlgorithmRegistry.IsGssEcKex(KeyExchangeAlgorithm))
        {
          SendEcdhInit();
          kexValue = ClientEcdhPublic;
        }
        else
        {
          SetupDhGroup();
          kexValue = GetClientKexValue().s();
        }
        InitializeGssKeyExchange();
        packet = CreatePacket(30);
        packet.WriteBytesPrefixed(this.gssToken);
        packet.WriteBytesPrefixed(kexValue);
        SendPacket(packet, true);
      }
      else
      {
        SetupDhGroup();
        LogInfo("Sending Diffie-Hellman key exchange initialization request.");
        packet = CreatePacket(30);
        packet.WriteBytesPrefixed(GetClientKexValue().s());
        SendPacket(packet, true);
      }
    }
        
    /// <summary>
    /// Writes three sizes in order: a fixed minimum of 1024 bits, the preferred size and the
    /// maximum. With defaults, that is 1024, 2048 and DhKeySizeMax. When ByteConstants.ekf is set,
    /// a preferred size above 4096 raises 1034 before anything is sent.
    /// </summary>
    protected internal void SendDhGroupRequest()
    {
      LogInfo("Sending Diffie-Hellman Group key exchange initialization request.");
      if (ByteConstants.ekf && DhKeySizePreferred > 4096)
        throw new ArchiveException(1034, "The DH key size should less than or equal to 4096 bits.");
      PacketBuffer packet = null;
      packet = CreatePacket(34);
      packet.WriteInt32(1024);
      packet.WriteInt32(DhKeySizePreferred);
      packet.WriteInt32(DhKeySizeMax);
      SendPacket(packet, true);
    }
        
    /// <summary>
    /// Matches the exchange name to a curve selector and hash: nistp256 uses 0 with SHA256,
    /// nistp384 uses 1 with SHA384, nistp521 uses 2 with SHA512, and the curve25519 names use 5
    /// with SHA256. The values 0, 1 and 2 appear again as EccKeyBlob.fkl in AuthenticateUser. A
    /// CryptographicException becomes error 1038.
    /// </summary>
    protected internal void SendEcdhInit()
    {      
      LogInfo("Sending ECDH key exchange initialization request.");
      try
      {
        PacketBuffer packet = CreatePacket(30);
        if (KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp256") || KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssNistp256Sha256Kex))
        {
          EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(0);
          kexHashEngine.InitHash("SHA256");
        }
        else if (KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp384"))
        {
          EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(1);
          kexHashEngine.InitHash("SHA384");
        }
        else if (KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp521"))
        {
          EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(2);
          kexHashEngine.InitHash("SHA512");
        }
        else if (KeyExchangeAlgorithm.Equals("curve25519-sha256") || KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssCurve25519Sha256Kex))
        {
          EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(5);
          kexHashEngine.InitHash("SHA256");
        }
        byte[] publicValue = ByteConstants.DefaultKey;
        // Curve25519 publishes the fkj bytes, and the NIST curves publish EcdsaKey.T(false).
        // Either way the value is stored as ClientEcdhPublic.
        if (KeyExchangeAlgorithm.Equals("curve25519-sha256") || KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssCurve25519Sha256Kex))
          publicValue = EcdsaKey.fkj;
        else
          publicValue = EcdsaKey.T(false);
        SetLocalKexValue(publicValue);
        // GSS exchanges send nothing here, because ReadRemoteAlgorithmList packs the value into
        // its own packet.
        if (!AlgorithmRegistry.IsGssKex(KeyExchangeAlgorithm))
        {
          packet.WriteBytesPrefixed(publicValue);
          SendPacket(packet, true);
        }
      }
      catch (CryptographicException ex)
      {
        throw new ArchiveException(1038, ArchiveException.A(ex));
      }
    }

    /// <summary>
    /// Reads the server's prime and generator as unsigned values. The sha256 group exchange name
    /// selects SHA256, and any other selects SHA1. ComputeBigNumberPair builds the private value
    /// and the public value, which goes out in a type 32 message.
    /// </summary>
    protected internal void HandleDhGroupReply(PacketBuffer packet)
    {
      DhPrime = new BigNumber2(1, packet.ReadBlock());
      DhGenerator = new BigNumber2(1, packet.ReadBlock());
      int bits = DhPrime.o();
      try
      {
        if (KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroupExchangeSha256Kex))
          kexHashEngine.InitHash("SHA256");
        else
          kexHashEngine.InitHash("SHA1");
        BigNumber2[] pair = CryptoFacade.ComputeBigNumberPair(DhGenerator, DhPrime, bits);
        DhLocalValue = pair[0];
        SetLocalKexValue(pair[1]);
      }
      catch (CryptographicException ex)
      {
        String message = "Cannot set diffie-hellman group: " + ArchiveException.A(ex);
        throw new ArchiveException(1034, message);
      }
      LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
      packet = CreatePacket(32);
      packet.WriteBytesPrefixed(ClientKexValue.s());
      SendPacket(packet, true);
    }

    /// <summary>
    /// Reads the host key blob first and hands it to SetKexInitExtra. On the first exchange of a
    /// connection, the key is accepted or rejected here. On later exchanges it must match the
    /// stored key. Then the server's value and signature are read, the exchange hash is built, the
    /// signature is checked, and keys are derived.
    /// </summary>
    protected internal void HandleDhKexReply(PacketBuffer packet)
    {
      LogInfo("Verifying server's Diffie-Hellman key exchange response.");
      byte[] hostKeyBlob = packet.ReadBlock();
      SetKexInitExtra(hostKeyBlob);
      byte[] caKey = ByteConstants.DefaultKey;       
      bool caSignatureValid = false;
      String subject = "", issuer = "";
      CertStoreSettings hostKey = null;
      if (StringHelper.sj(ServerHostKeyAlgorithm, "ssh-rsa-cert-v01@openssh.com"))
      {
        // For an RSA host certificate, the key checked is the plain ssh-rsa key that
        // ParseSignedHostKey rebuilds. The CA key and the certificate's validity result are kept
        // for the CA test below.
        Hashtable parsed = ParseSignedHostKey(hostKeyBlob);
        hostKey = new CertStoreSettings(10, (byte[])SystemUtils.SyncGet(parsed, "HostKey"), "", "");
        caKey = (byte[])SystemUtils.SyncGet(parsed, "CAKey");
        caSignatureValid = StringHelper.sj("true", (String)SystemUtils.SyncGet(parsed, "Result"));
      }
      else if (SshTransportBase.IsX509Algorithm(ServerHostKeyAlgorithm))
      {
        // X.509 host keys supply the subject and issuer text passed to VerifyHostKey.
        hostKey = new CertStoreSettings(hostKeyBlob);
        subject = hostKey.Rz();
        issuer = hostKey.XW();
      }
      else
      {
        hostKey = new CertStoreSettings(10, hostKeyBlob, "", "");
      }

      if (serverHostKey == null)
      {
        serverHostKey = hostKey;
        // A one-element array, so the VerifyHostKey handler can change the decision in place.
        bool[] accept = new bool[1];
        accept[0] = acceptAnyServerHostKey;
        String fingerprint = serverHostKey.Rd(GetHostKeyList());
        // Entries are first tested against the fingerprint in the configured hash. If none passes,
        // SHA256, SHA1 and MD5 are tried in turn, skipping the configured one. A list holding only
        // an MD5 fingerprint can therefore accept the key while the configured hash is SHA256.
        if (acceptedFingerprints != null && acceptedFingerprints.Length > 0)
        {
          String[] accepted = StringHelper.U(acceptedFingerprints, ",", true, false);
          if (accepted != null && accepted.Length > 0)
          {
            for (int i = 0; !accept[0] && i < accepted.Length; i++ )
              accept[0] |= StringHelper.sj(fingerprint, accepted[i]);
            if (!accept[0])
            {
              String[] hashAlgorithms = new String[] { "SHA256", "SHA1", "MD5" };
              for (int i = 0; i < hashAlgorithms.Length; i++)
              {
                if(!StringHelper.sj(hashAlgorithms[i], GetHostKeyList()))
                { 
                  String otherFingerprint = serverHostKey.Rd(hashAlgorithms[i]);
                  for (int j = 0; !accept[0] && j < accepted.Length; j++)
                    accept[0] |= StringHelper.sj(otherFingerprint, accepted[j]);
                  if (accept[0])
                    break;
                }
              }
            }
          }
        }
        // The CA path applies only when no earlier test accepted the key, the certificate result
        // was true, a CA key was read, and SSHAcceptServerCAKey is set. Acceptance then rests on
        // StringHelper.Ox comparing the certificate's CA key with the decoded configured key.
        if (!accept[0] && caSignatureValid && caKey.Length > 0 && !StringHelper.yC(serverCaKey))
        {
          if (StringHelper.Ox(caKey, DecodeCertificate(serverCaKey, null)))
            accept[0] = true;
        }
        String chainError = "";
        // For X.509 keys, a completed chain check replaces every earlier decision: status 0
        // accepts, and anything else rejects, a fingerprint match included. If the check throws,
        // the earlier decision stands and the exception text becomes the status given to
        // VerifyHostKey.
        if (SshTransportBase.IsX509Algorithm(ServerHostKeyAlgorithm))
        {
          String[] chainStatus = new String[1];
          String[] chainMessage = new String[1];
          UInt32 status = 0;
          bool chainChecked = false;
          try
          {
            status = CertificateChainValidator2.U(serverHostKey, new ItemList(), String.Empty, String.Empty, 0, String.Empty, String.Empty, chainStatus, chainMessage);
            chainChecked = true;
          }
          catch (Exception ex)
          {
            chainError = ArchiveException.A(ex);
          }
          if (chainChecked)
            accept[0] = (status == 0);
          if (!StringHelper.yC(chainMessage[0]))
            chainError = chainMessage[0];
        }
        // Set only around the callback, so the fingerprint options answer while the handler runs.
        currentHostKey = serverHostKey;
        VerifyHostKey(hostKeyBlob, fingerprint, ServerHostKeyAlgorithm, subject, issuer, chainError, accept);
        currentHostKey = null;
        if (!accept[0])
          throw new ArchiveException(1030, "Server's host key has been rejected by user.");
      }
      else
      {
        LogInfo("Verifying that server's host key matches original.");
        // On renegotiation both KeyIdentity values must be non-null and equal. Otherwise error
        // 1030 ends the exchange.
        KeyIdentity newIdentity = hostKey.WX();
        KeyIdentity originalIdentity = serverHostKey.WX();
        bool matches = false;
        if (newIdentity != null && originalIdentity != null)
        {
          matches = newIdentity.Equals(originalIdentity);
        }
        if (!matches)
          throw new ArchiveException(1030, "Server's host key was different during key renegotiation.");
        LogInfo("Verified server's host key matched original.");
      }
      // The server's value follows the host key block. It is taken as raw bytes for elliptic-curve
      // exchanges and as an unsigned big number otherwise.
      if (AlgorithmRegistry.IsEllipticCurveKex(KeyExchangeAlgorithm))
        SetRemoteKexValue(packet.ReadBlock());
      else
        SetRemoteKexValue(new BigNumber2(1, packet.ReadBlock()));
      byte[] signature = packet.ReadBlock();
      EnsureExchangeHash();
      // A host certificate's signature is checked as ssh-rsa against the extracted key, not under
      // the certificate algorithm name.
      string keyAlgName = ServerHostKeyAlgorithm.Equals("ssh-rsa-cert-v01@openssh.com") ? "ssh-rsa" : ServerHostKeyAlgorithm;
      if (!VerifySignature(serverHostKey, keyAlgName, signature, GetSessionHash()))
        throw new ArchiveException(1031, "Cannot verify server host key.");
      LogInfo("Diffie-Hellman key exchange complete. Calculating key sets.");
      DeriveKeyMaterial();
      // When sendLocalKeysFirst is true, OnKeyExchangeComplete is not called here.
      if (!sendLocalKeysFirst)
        OnKeyExchangeComplete();
    }

    /// <summary>
    /// Sends a type 21 message, then passes the client-to-server algorithm, IV, key, MAC and
    /// compression to SetupInboundCipher. ApplyNewKeys passes the server-to-client set to
    /// SetupOutboundCipher.
    /// </summary>
    protected internal override void OnKeyExchangeComplete()
    {
      LogInfo("Sending new key packet to server. Setting client keys.");
      SendPacket(CreatePacket(21), true);
      SetupInboundCipher(ClientEncryptionAlgorithm, ClientToServerIv, ClientToServerKey, ClientMacAlgorithm, ClientToServerMacKey, ClientCompression);
    }

    protected internal override void ApplyNewKeys()
    {
      LogInfo("Received new key packet from server. Setting server keys.");
      SetupOutboundCipher(ServerEncryptionAlgorithm, ServerToClientIv, ServerToClientKey, ServerMacAlgorithm, ServerToClientMacKey, ServerCompression);
    }

    /// <summary>
    /// Picks the user key's signature name by GetServerKeyType(): 1 gives RSA names, 2 DSA, 3 ECDSA
    /// and 4 Ed448 or Ed25519, with configured entries taken in order. For RSA, when the server
    /// advertised signature algorithms, rsa-sha2-256 and then rsa-sha2-512 win if both sides list
    /// them. With no configured list, each type returns its default name. Failure raises 1032.
    /// </summary>
    private String SelectSignatureAlgorithm()
    {
      String separator = ",";
      String list = separator;
      String configured = GetSignatureList();
      if (configured != null)
        list = configured + list;
      String[] clientAlgorithms = StringHelper.U(list, ",", true, true);
      String[] serverAlgorithms;
      if (remoteSignatureAlgorithms.Length > 0)
        serverAlgorithms = StringHelper.U(remoteSignatureAlgorithms, ",", true, true);
      else
        serverAlgorithms = null;
      for (int i = 0; i < clientAlgorithms.Length; i++)
      {
        String algorithm = clientAlgorithms[i].Trim();
        if (GetServerKeyType() == 1)
        {
          if (serverAlgorithms != null)
          {
            if (StringHelper.Oc(clientAlgorithms, "rsa-sha2-256") && StringHelper.Oc(serverAlgorithms, "rsa-sha2-256"))
            {
              return "rsa-sha2-256";
            }
            else if (StringHelper.Oc(clientAlgorithms, "rsa-sha2-512") && StringHelper.Oc(serverAlgorithms, "rsa-sha2-512"))
            {
              return "rsa-sha2-512";
            }
          }
          if (StringHelper.yC(configured) || StringHelper.sj(algorithm, "ssh-rsa"))
          {
            return "ssh-rsa";
          }
          else if (StringHelper.sj(algorithm, "rsa-sha2-256"))
          {
            return "rsa-sha2-256";
          }
          else if (StringHelper.sj(algorithm, "rsa-sha2-512"))
          {
            return "rsa-sha2-512";
          }
          else if (StringHelper.sj(algorithm, "rsa-sha2-256-cert-v01@openssh.com"))
          {
            return "rsa-sha2-256-cert-v01@openssh.com";
          }
          else if (StringHelper.sj(algorithm, "rsa-sha2-512-cert-v01@openssh.com"))
          {
            return "rsa-sha2-512-cert-v01@openssh.com"; 
          }
        }
        if (GetServerKeyType() == 2 && (StringHelper.yC(configured) || StringHelper.sj(algorithm, "ssh-dss")))
        {
          return "ssh-dss";
        }
        if (GetServerKeyType() == 3 && (StringHelper.yC(configured) || StringHelper.sj(algorithm, "ecdsa-sha2-nistp256") || StringHelper.sj(algorithm, "ecdsa-sha2-nistp384") || StringHelper.sj(algorithm, "ecdsa-sha2-nistp521")))
        {
          // ECDSA returns the name stored at the start of the key blob, so the curve of the key
          // decides the answer.
          byte[] keyBlob = GetPublicKeyBlob(GetServerKey());
          PacketBuffer reader = new PacketBuffer(keyBlob);
          return reader.ReadString();
        }
        // Key type 4 checks ed448 before ed25519. With nothing configured, the name is taken
        // from the key blob, so an Ed25519 key is named ssh-ed25519.
        if (GetServerKeyType() == 4 && (StringHelper.yC(configured) ? StringHelper.sj(new PacketBuffer(GetPublicKeyBlob(GetServerKey())).ReadString(), "ssh-ed448") : StringHelper.sj(algorithm, "ssh-ed448")))
        {
          return "ssh-ed448";
        }
        if (GetServerKeyType() == 4 && (StringHelper.yC(configured) || StringHelper.sj(algorithm, "ssh-ed25519")))
        {
          return "ssh-ed25519";
        }
        // x509v3 names are chosen only when GetServerKey().WJ() is false and the configured entry
        // names them.
        if (GetServerKeyType() == 1 && (!GetServerKey().WJ() && StringHelper.sj(algorithm, "x509v3-sign-rsa")))
        {
          return "x509v3-sign-rsa";
        }
        if (GetServerKeyType() == 2 && (!GetServerKey().WJ() && StringHelper.sj(algorithm, "x509v3-sign-dss")))
        {
          return "x509v3-sign-dss";
        }
      }
      // The error text names the configured list when there is one, so the log shows which names
      // were unavailable.
      if (StringHelper.yC(configured))
      {
        String message = "Cannot find a valid client signing algorithm.";
        throw new ArchiveException(1032, message);
      }
      else
      {
        String message = "The client signing algorithm is not available: " + configured;
        throw new ArchiveException(1032, message);
      }
    }

    /// <summary>
    /// Requests ssh-userauth and sends an opening request, then loops until a type 52 reply. Each
    /// pass builds a fresh request and picks one method in fixed priority: custom, publickey,
    /// gssapi-keyex, gssapi-with-mic, password, keyboard-interactive. A type 51 reply brings a new
    /// method list and a partial-success flag, and the fallback settings decide whether to loop
    /// again or throw 1032.
    /// </summary>
    protected internal void AuthenticateUser(String service)
    {
      RequestService("ssh-userauth");
      LogInfo("Authenticating user for service \"" + service + "\".");
      PacketBuffer request = CreatePacket(50);
      request.WriteEncoded(userName, "UTF-8");
      request.WriteEncoded(service, "US-ASCII");
      // Without useNone, an empty method name and a false flag are written instead of "none".
      if (useNone)
        request.WriteEncoded("none", "US-ASCII");
      else
      {
        request.WriteString(String.Empty);
        request.WriteBool(false);
      }

      LogInfo("Requesting user's authentication mechanism list from SSH host.");
      PacketBuffer response = SendAndWait(request, new byte[] { 52, 51 });
      String methods = "";
      // A type 52 reply to the opening request skips the loop. Any other reply's first string
      // becomes the method list.
      if (GetMessageType(response) != 52)
        methods = response.ReadString();
      // Indexed by method: 2 password, 3 publickey, 4 keyboard-interactive, 5 gssapi-with-mic, 7
      // gssapi-keyex. Slots 0, 1 and 6 are never read.
      bool[] tried = new bool[8] { true, false, false, false, false, false, false, false };
      // The agent window is looked up once per authentication and only when pageantAuthMode is
      // nonzero, so IntPtr.Zero here rules out the agent for this whole loop.
      IntPtr pageantWindow = (pageantAuthMode != 0 ? FindWindow("Pageant", "Pageant") : IntPtr.Zero);
      bool promptPassword = false;
      while (GetMessageType(response) != 52)
      {
        String[] available = StringHelper.OF(methods, ",");
        String method = "Anonymous";
        request = CreatePacket(50);
        request.WriteEncoded(userName, "UTF-8");
        request.WriteEncoded(service, "US-ASCII");
        // Custom mode is checked before any method. The raw reply goes to
        // PromptCustomAuthentication, and whatever it leaves in data[0] is sent after a 4-byte
        // zero and a zero byte. This repeats until a reply of type 52 or 51.
        if (GetGssapiMode() == 6)
        {
          // Custom Authentication
          LogInfo("Attempting custom authentication.");
          while (true)
          {
            String[] data = new String[] { BytesToString(response.ToArray()) };
            PromptCustomAuthentication(data);
            request = new PacketBuffer();
            request.WriteInt32(0);
            request.WriteByteValue(0);
            request.Append(StringToBytes(data[0]));
            response = SendAndWait(request, ByteConstants.DefaultKey);
            if (GetMessageType(response) == 52 || GetMessageType(response) == 51)
              break;

          }
        }
        else if (StringHelper.Oc(available, "publickey") && ((GetServerKeyType() != 0 || pageantAuthMode == 2 || pageantWindow != IntPtr.Zero) && !tried[3]))
        {
          // Needs "publickey" in the list, publickey not yet tried, and either a configured key,
          // mode 2, or an agent window found.
          method = "Public key";
          LogInfo("Attempting public key authentication.");
          // The agent is used in mode 2, or when no key is configured and the agent window was
          // found.
          if (pageantAuthMode == 2 || (GetServerKeyType() == 0 && pageantWindow != IntPtr.Zero))
          {
            LogInfo("PageantAuth is enabled, attempting Pageant authentication.");
            try
            {
              response = AuthenticateWithPageant(service, response);
              LogInfo("Pageant authentication succeeded.");
            }
            catch (Exception ex)
            {
              LogInfo("Pageant authentication falied: " + ex.Message);
              // Mode 2 rethrows. Mode 1 marks publickey tried and restarts the loop with the
              // previous reply. Any other mode keeps the previous reply and goes on to the checks
              // below.
              if (pageantAuthMode == 2)
                throw ex;
              if (pageantAuthMode == 1)
              {
                tried[3] = true;
                continue;
              }
            }
          }
          else
          {
            byte[] publicKey = ByteConstants.DefaultKey;
            String algorithm = "";
            int keyType = 0;
            String hashAlgorithm = "";
            KeySigner signer = null;
            // When a key is set and WK() is true, a KeySigner is built. The algorithm name comes
            // from XT() and, for elliptic keys, the curve value. If any step throws, the signer is
            // released, and the certificate or list-based path below takes over.
            if (GetServerKey() != null && GetServerKey().WK())
            {
              try
              {
                signer = new KeySigner(null, ((ByteConstants)this).P);
                signer.d(GetServerKey());
                keyType = GetServerKey().XT();
                if (keyType == 1)
                {
                  algorithm = "ssh-rsa";
                }
                else if (keyType == 2)
                {
                  algorithm = "ssh-dss";
                }
                else if (keyType == 3)
                {
                  int curve = ((EccKeyBlob)CertificateChainValidator2.x(GetServerKey())).fkl;
                  if (curve == 0)
                  {
                    hashAlgorithm = "SHA256";
                    algorithm = "ecdsa-sha2-nistp256";
                  }
                  else if (curve == 1)
                  {
                    hashAlgorithm = "SHA384";
                    algorithm = "ecdsa-sha2-nistp384";
                  }
                  else if (curve == 2)
                  {
                    hashAlgorithm = "SHA512";
                    algorithm = "ecdsa-sha2-nistp521";
                  }
                }
                else if (keyType == 4)
                {
                  int curve = ((EccKeyBlob)CertificateChainValidator2.g(GetServerKey())).fkl;
                  if (curve == 3)
                  {
                    algorithm = "ssh-ed25519";
                  }
                  else if (curve == 4)
                  {
                    algorithm = "ssh-ed448";
                  }
                }
                publicKey = GetPublicKeyBlob(GetServerKey());
              }
              catch (Exception)
              {
                if (signer.E())
                  signer.U();
                signer.p();
                signer = null;
              }
            }

            // Without a signer, a SignedSSHCert supplies both blob and algorithm. Otherwise
            // SelectSignatureAlgorithm and SelectHostKey supply them.
            if (signer == null)
            {
              if (!StringHelper.yC(signedCertificate))
              {
                String[] certAlgorithm = new String[1];
                publicKey = this.DecodeCertificate(signedCertificate, certAlgorithm);
                algorithm = certAlgorithm[0];
                if (publicKey.Length == 0)
                {
                  LogInfo(string.Concat(new String[] { "Failed to parse 'SignedSSHCert': \"", signedCertificate, "\"." }));
                }
              }
              else
              {
                algorithm = this.SelectSignatureAlgorithm();
                publicKey = this.SelectHostKey(algorithm);
                if (GetLogLevel() >= 2)
                {
                  this.LogMessage(2, "Selected public key signature algorithm: " + algorithm);
                }
              }
            }

            // The first publickey request has a false flag and no signature. A type 60 reply leads
            // to the signed request below, and types 51 and 52 go straight to the result checks.
            request.WriteEncoded("publickey", "US-ASCII");
            request.WriteBool(false);
            request.WriteString(algorithm);
            request.WriteBytesPrefixed(publicKey);
            response = SendAndWait(request, new byte[] { 60, 51, 52 });
            if (GetMessageType(response) == 60)
            {
              request = CreatePacket(50);
              request.WriteEncoded(userName, "UTF-8");
              request.WriteEncoded(service, "US-ASCII");
              request.WriteEncoded("publickey", "US-ASCII");
              request.WriteBool(true);
              request.WriteString(algorithm);
              request.WriteBytesPrefixed(publicKey);
              // The signed data is the session identifier as a length-prefixed block, followed by
              // the new request's bytes from offset 5 onward. AuthenticateWithPageant builds the
              // same data.
              PacketBuffer signedData = new PacketBuffer();
              signedData.WriteBytesPrefixed(GetSessionIdentifier());
              signedData.Append(request.SliceFrom(5));
              if (signer != null)
              {
                try
                {
                  // RSA signs the data as it is. ECDSA first hashes it with the curve's hash
                  // chosen above and signs the digest.
                  if (keyType == 1)
                  {
                    signer.H(6);
                    signer.I(signedData.ToArray());
                  }
                  else if (keyType == 3)
                  {
                    byte[] hash = CryptoFacade.ComputeHashOneShot(hashAlgorithm, signedData.ToArray());
                    signer.H(4161);
                    signer.I(hash);
                  }
                  signer.s();
                  byte[] signature = signer.l();
                  if (keyType == 3)
                  {
                    PacketBuffer encoded = new PacketBuffer();
                    // The signature is split into two equal halves, each written as a block after
                    // ArrayUtil.bI. A 64-byte signature gives two 32-byte halves.
                    int half = signature.Length / 2;
                    encoded.WriteBytesPrefixed(ArrayUtil.bI(StringHelper.yV(signature, 0, half)));
                    encoded.WriteBytesPrefixed(ArrayUtil.bI(StringHelper.yV(signature, half, half)));
                    signature = encoded.ToArray();
                  }
                  // The outer length counts both 4-byte prefixes. ssh-rsa with a 256-byte
                  // signature gives 7 + 256 + 8 = 271.
                  request.WriteInt32(algorithm.Length + signature.Length + 8);
                  request.WriteString(algorithm);
                  request.WriteBytesPrefixed(signature);
                }
                finally
                {
                  if (signer.E())
                    signer.U();
                  signer.p();
                  signer = null;
                }
              }
              else
              {
                SignHostKeyData(request, signedData.ToArray(), algorithm);
              }
              response = SendAndWait(request, new byte[] { 52, 51 });
              // With AllowRejectedSignature, a type 51 reply whose last byte is 0 is replaced by a
              // new type 52 packet, which ends the loop as a success.
              if (GetMessageType(response) == 51 && allowRejectedSignature && response.GetByteAt(response.GetLength() - 1) == 0)
              {
                response = SshTransportBase.CreatePacket(52);
              }
            }
          }
          // Marked after the attempt whatever its result, so a later pass chooses another method.
          if (doNotRepeatAuthMethods)
            tried[3] = true;
        }
        else if (ByteConstants.b && StringHelper.Oc(available, "gssapi-keyex") && AlgorithmRegistry.IsGssKex(KeyExchangeAlgorithm) && !tried[7] && ByteConstants.W())
        {
          // Requires ByteConstants.b and W() and a GSS key exchange. The MIC data is the session
          // id, byte 50, user, service and method name, signed by the kerberosClient from the key
          // exchange.
          method = "GSS-API KeyExchange";
          LogInfo("Attempting GSS-API KeyExchange authentication.");
          request.WriteEncoded("gssapi-keyex", "US-ASCII");
          PacketBuffer micData = new PacketBuffer();
          micData.WriteBytesPrefixed(GetSessionIdentifier());
          micData.WriteByte(50);
          micData.WriteEncoded(userName, "UTF-8");
          micData.WriteEncoded(service, "US-ASCII");
          micData.WriteString("gssapi-keyex");
          byte[] signature = SignGssKeyExchange(micData.ToArray());
          request.WriteBytesPrefixed(signature);
          response = SendAndWait(request, new byte[] { 52, 51, 64 });
          if (doNotRepeatAuthMethods)
            tried[7] = true;
        }
        else if (ByteConstants.b && ((StringHelper.Oc(available, "gssapi-with-mic") && GetGssapiMode() == 5) && !tried[5] && ByteConstants.W()))
        {
          // Requires mode 5. Each mechanism from GetGssapiMechanisms is written as a block through
          // BerWriter. A type 60 reply names the mechanism, and then tokens are exchanged before a
          // MIC is sent in a type 66 message.
          method = "GSS-API with MIC";
          LogInfo("Attempting GSS-API with MIC authentication.");
          request.WriteEncoded("gssapi-with-mic", "US-ASCII");
          KerberosClient gss = new KerberosClient();
          try
          {
            String[] mechanisms = AlgorithmRegistry.GetGssMechanisms(GetGssapiMechanisms());
            request.WriteInt32(mechanisms.Length);
            for (int i = 0; i < mechanisms.Length; i++)
            {
              BerWriter writer = new BerWriter();
              writer.to(mechanisms[i]);
              request.WriteBytesPrefixed(writer.Ur());
            }
            response = SendAndWait(request, new byte[] { 60, 51 });
            if (GetMessageType(response) == 60)
            {
              bool isKerberos = true;
              String realm = this.kerberosRealm;
              gss.SetProtocol(AlgorithmRegistry.GetGssMechanismName(response.ReadBlock()));
              isKerberos = gss.IsKerberosProtocol();
              bool hasPassword = this.GetPassword() != null && this.GetPassword().Length > 0;
              // The default realm is looked up only for Kerberos with no realm set, unless fN() is
              // non-empty and no password is stored.
              if (isKerberos && (realm == null || realm.Length == 0) && !(fN() != null && fN().Length > 0 && !hasPassword))
              {
                LogInfo("Looking up default Kerberos Realm.");
                realm = gss.GetDefaultRealm(null);
              }
              if (!(realm == null || realm.Length == 0))
              {
                LogInfo("Using Kerberos Realm '" + realm + "'.");
              }
              if (hasPassword)
              {
                gss.SetCredentials(this.GetCompressionList() + (isKerberos ? "@" + realm : ""), null, this.GetPassword());
              }
              String principal = fN();
              if (isKerberos && (principal == null || principal.Length == 0))
              {
                principal = "host/" + base.GetRemoteIdentity() + "@" + realm;
              }
              if(isKerberos)
              {
                LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
              }
              PacketBuffer micData = new PacketBuffer();
              micData.WriteBytesPrefixed(GetSessionIdentifier());
              micData.WriteByte(50);
              micData.WriteEncoded(userName, "UTF-8");
              micData.WriteEncoded(service, "US-ASCII");
              micData.WriteString("gssapi-with-mic");
              gss.AcquireCredentials(principal, false);
              byte[] serverToken = null;
              byte[] clientToken = null;
              bool continueNeeded = true;
              // Loops while Authenticate asks for more. Each client token goes out in type 61, and
              // the server's type 61 token feeds the next call. Any other reply type ends the loop
              // early.
              while (continueNeeded)
              {
                LogInfo("Calling InitializeSecurityContext." + (serverToken != null ? " Server Token has " + serverToken.Length + " bytes." : ""));
                continueNeeded = gss.Authenticate(principal, kerberosDelegation, false, serverToken, out clientToken);
                if (continueNeeded)
                {
                  request = SshTransportBase.CreatePacket(61);
                  request.WriteBytesPrefixed(clientToken);
                  response = SendAndWait(request, new byte[] { 61, 51 });
                  if (GetMessageType(response) != 61)
                  {
                    LogInfo("GSSAPI-WITH-MIC authentication failed - invalid server response");
                    break; 
                  }
                  serverToken = response.ReadBlock();
                }
              }
              // A last non-empty token from the final Authenticate call is sent without waiting
              // for a reply.
              if (clientToken != null && clientToken.Length > 0)
              {
                request = SshTransportBase.CreatePacket(61);
                request.WriteBytesPrefixed(clientToken);
                SendPlainPacket(request);
              }
              LogInfo("Authenticating with username '" + gss.GetUserName() + "'.");
              LogInfo("Signing GSSAPI MIC packet.");
              byte[] signature = gss.Sign(micData.ToArray());
              request = SshTransportBase.CreatePacket(66);
              request.WriteBytesPrefixed(signature);
              response = SendAndWait(request, new byte[] { 52, 51, 64 });
            }
          }
          finally
          {
            // The context is closed on every path, including exceptions, and the mechanism is then
            // marked tried.
            gss.Close();
          }
          if (doNotRepeatAuthMethods)
            tried[5] = true;
        }
        else if (StringHelper.Oc(available, "password") && (fallbackPasswordAuth || (password != null && password.Length > 0)) && !tried[2])
        {
          // Chosen when a password is stored or fallbackPasswordAuth is on. The user is prompted
          // first when fallbackPasswordAuth is on or a previous failure set promptPassword. A null
          // answer becomes empty.
          method = "Password";
          LogInfo("Attempting password authentication.");
          if (promptPassword || fallbackPasswordAuth)
          {
            String[] input = new String[] { "" };
            PromptUser("", "Please enter the password.", "Password: ", input, true);
            password = input[0] == null ? "" : input[0];
          }
          request.WriteEncoded("password", "US-ASCII");
          request.WriteBool(false);
          request.WriteEncoded(password, "UTF-8");
          response = SendAndWait(request, new byte[] { 52, 51, 60 });
          // A type 60 reply asks for a change. The new password is prompted and sent with the old
          // one, and it replaces password unless the reply is type 51.
          if (GetMessageType(response) == 60)
          {
            LogInfo("SSHHost has requested that the user change their password.");
            String[] newPassword = new String[] { "" };
            PromptUser("", "Please enter a new password.", "New password: ", newPassword, true);
            if (newPassword[0] == null)
            {
              newPassword[0] = "";
            }
            LogInfo("Requesting new user password.");
            request = SshTransportBase.CreatePacket(50);
            request.WriteEncoded(userName, "UTF-8");
            request.WriteEncoded(service, "US-ASCII");
            request.WriteEncoded("password", "US-ASCII");
            request.WriteBool(true);
            request.WriteEncoded(password, "UTF-8");
            request.WriteEncoded(newPassword[0], "UTF-8");
            response = SendAndWait(request, new byte[] { 52, 51 });
            if (GetMessageType(response) != 51)
            {
              password = newPassword[0];
            }
          }
          if (doNotRepeatAuthMethods)
            tried[2] = true;
        }
        else if (StringHelper.Oc(available, "keyboard-interactive") && !tried[4])
        {
          // Sends two empty strings after the method name, then answers each type 60 request with
          // a type 61 response. The loop ends on type 52 or 51.
          method = "Keyboard-Interactive";
          LogInfo("Attempting keyboard-interactive authentication.");
          request.WriteEncoded("keyboard-interactive", "US-ASCII");
          request.WriteString(String.Empty);
          request.WriteString(String.Empty);
          for (response = SendAndWait(request, new byte[] { 52, 60, 51 }); GetMessageType(response) == 60; response = SendAndWait(request, new byte[] { 52, 60, 51 }))
          {
            String name = response.ReadString();
            String instruction = response.ReadString();
            response.ReadString();
            int count = response.ReadInt32();
            String[] answer = new String[] { "" };
            request = SshTransportBase.CreatePacket(61);
            request.WriteInt32(count);
            // With zero prompts, PromptUser still runs once for the name and instruction, and the
            // response carries only the zero count.
            if (count == 0)
            {
              PromptUser(name, instruction, "", answer, false);
            }
            else
            {
              for (int i = 0; i < count; i++)
              {
                String prompt = response.ReadString();
                bool echo = response.ReadBool();
                // Prompt and pattern are compared lowercased, and the prompt is also trimmed, so "
                // Password: " is tested as "password:". A match presets the stored password before
                // PromptUser may change it.
                if (WildcardMatcher2.Matches(prompt.ToLower(CultureInfo.InvariantCulture).Trim(), passwordPrompt.ToLower(CultureInfo.InvariantCulture)))
                {
                  answer[0] = password;
                }
                PromptUser(name, instruction, prompt, answer, echo);
                if (answer[0] == null)
                {
                  answer[0] = "";
                }
                request.WriteString(answer[0]);
                // Cleared after each prompt, so one answer never carries over to the next prompt.
                answer[0] = "";
              }
            }
          }
          if (doNotRepeatAuthMethods)
            tried[4] = true;
        }
        else
        {
          // Reached when no method fits the current list and tried flags. The message lists the
          // server's methods.
          String message = "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + methods + ".";
          throw new ArchiveException(1032, message);
        }
        if (GetMessageType(response) == 51)
        {
          methods = response.ReadString();
          bool partialSuccess = response.ReadBool();
          // Partial success skips these checks, and the loop continues with the new method list.
          if (!partialSuccess)
          {
            // fallbackKeyboardAuth first allows one more password try, with a prompt, by clearing
            // its tried flag. Then it allows keyboard-interactive if that is untried.
            // fallbackPasswordAuth then allows password if untried.
            if (fallbackKeyboardAuth && (StringHelper.Oc(available, "password") && tried[2]) && !promptPassword)
            {
              tried[2] = false;
              promptPassword = true;
              continue;
            }
            else if (fallbackKeyboardAuth && StringHelper.Oc(available, "keyboard-interactive") && !tried[4])
            {
              LogInfo(method + " authentication failed. Attemping keyboard-interactive authentication.");
              continue;
            }
            else if (fallbackPasswordAuth && StringHelper.Oc(available, "password") && !tried[2])
            {
              LogInfo(method + " authentication failed. Attemping Password authentication.");
              continue;
            }
            else if (tryAllAuthMethods && ((StringHelper.Oc(available, "password") && !tried[2]  && password != null && password.Length > 0)
                || (StringHelper.Oc(available, "publickey") && !tried[3] && (GetServerKeyType() != 0 || pageantAuthMode == 2 || pageantWindow != IntPtr.Zero)) 
                || (StringHelper.Oc(available, "gssapi-with-mic") && !tried[5] && ByteConstants.b && GetGssapiMode() == 5)
                || (StringHelper.Oc(available, "keyboard-interactive") && !tried[4])))
            {
              // With tryAllAuthMethods, the loop continues while any listed method is untried and
              // usable under the same conditions the branches above test.
              LogInfo(method + " authentication failed.");
              continue;
            }
            else
            {
              // For a failed publickey attempt, a hint is added when no name from the client's
              // signature list appears in the server's advertised list.
              String reason = "";
              if (method.Equals("Public key") && remoteSignatureAlgorithms.Length > 0)
              {
                bool found = false;
                String[] clientAlgorithms = StringHelper.U(this.GetSignatureList(), ",", true, true);
                String[] serverAlgorithms = StringHelper.U(remoteSignatureAlgorithms, ",", true, true);
                for (int i = 0; i < clientAlgorithms.Length; i++)
                {
                  String algorithm = clientAlgorithms[i].Trim();
                  if (StringHelper.Oc(serverAlgorithms, algorithm))
                  {
                    found = true;
                    break;
                  }
                }
                if (!found)
                {
                  reason = "no mutually supported public key signature algorithms (client: " + StringHelper.OH(",", clientAlgorithms) + " server: " + remoteSignatureAlgorithms + ")";
                }
              }
              String message = method + " authentication failed. The following authentication methods are available for this user: " + methods + ".";
              if (reason.Length > 0)
              {
                message += " Possible reason: " + reason;
              }
              LogInfo(message);
              throw new ArchiveException(1032, message);
            }
          }
        }
        LogInfo(method + " authentication succeeded.");
      }
      if (ServerCompression.Equals("zlib@openssh.com"))
      {
        EnableCompression();
      }
      LogInfo("Successfully authenticated user for service \"" + service + "\".");
      // Marks the session as authenticated, which IsAuthenticated reports.
      acceptChannelOpen = true;
    }
        
    /// <summary>
    /// Sends pty-req on the remote channel and requires a type 100 reply; a type 99 reply raises
    /// 1033. The size goes in either the character or the pixel pair, with the other pair zero:
    /// width 80, height 24 in characters writes 80, 24, 0, 0. modes is passed through
    /// StringHelper.wr and sent as a block.
    /// </summary>
    protected internal void OpenTerminal(SshChannel channel, String terminalType, int width, int height, bool pixels, string modes)
    {
      int channelId = channel.GetLocalChannel();
      LogInfo("Attempting to open " + terminalType + " terminal for channel [" + channelId + "].");
      PacketBuffer request = CreatePacket(98);
      request.WriteInt32(channel.GetRemoteChannel());
      request.WriteString("pty-req");
      request.WriteBool(true);
      request.WriteString(terminalType);
      request.WriteInt32(pixels ? 0 : width);
      request.WriteInt32(pixels ? 0 : height);
      request.WriteInt32(pixels ? width : 0);
      request.WriteInt32(pixels ? height : 0);
      request.WriteBytesPrefixed(StringHelper.wr(modes));
      PacketBuffer response = SendAndWait(request, new byte[] { 99, 100 });
      if (GetMessageType(response) != 100)
      {
        String message = "Could not open " + terminalType + " terminal for channel [" + channelId + "].";
        throw new ArchiveException(1033, message);
      }
      LogInfo("Successfully opened " + terminalType + " terminal for channel [" + channelId + "].");
    }

    /// <summary>
    /// Sends window-change with a false reply flag and no wait, using the same character-or-pixel
    /// layout as OpenTerminal.
    /// </summary>
    protected internal void UpdateTerminalSize(SshChannel channel, int width, int height, bool pixels)
    {
      int channelId = channel.GetLocalChannel();
      LogInfo("Attempting to update terminal size for channel [" + channelId + "].");
      PacketBuffer request = CreatePacket(98);
      request.WriteInt32(channel.GetRemoteChannel());
      request.WriteString("window-change");
      request.WriteBool(false);
      request.WriteInt32(pixels ? 0 : width);
      request.WriteInt32(pixels ? 0 : height);
      request.WriteInt32(pixels ? width : 0);
      request.WriteInt32(pixels ? height : 0);
      SendPlainPacket(request);
      LogInfo("Successfully update terminal size for channel [" + channelId + "].");
    }

    /// <summary>
    /// Sends a channel request of requestType, with the command as its argument when non-empty,
    /// encoded as fD() returns. The log name puts a subsystem's command first, so "subsystem" with
    /// "sftp" reads "sftp subsystem". A reply other than type 100 raises 1033.
    /// </summary>
    protected internal void StartChannelService(SshChannel channel, string requestType, string command)
    {
      String serviceName = "";
      if (StringHelper.sj(requestType, "subsystem") && command != null && command.Length > 0)
      {
        serviceName = serviceName + command + " ";
      }
      serviceName += requestType;
      int channelId = channel.GetLocalChannel();
      LogInfo("Attempting to start service \"" + serviceName + "\" on channel [" + channelId + "].");
      PacketBuffer request = CreatePacket(98);
      request.WriteInt32(channel.GetRemoteChannel());
      request.WriteString(requestType);
      request.WriteBool(true);
      if (command != null && command.Length > 0)
      {
        request.WriteEncoded(command, fD());
      }

      PacketBuffer response = SendAndWait(request, new byte[] { 99, 100 });
      if (GetMessageType(response) != 100)
      {
        String message = "Channel request failed: could not start \"" + serviceName + "\".";
        throw new ArchiveException(1033, message);
      }
      LogInfo("Successfully started service \"" + serviceName + "\" on channel [" + channelId + "].");
    }

    /// <summary>
    /// Until ConnectionState is 4, every message goes to ProcessKeyExchangeMessage. After that,
    /// type 53 is logged as a banner. Type 64 becomes error 1032 with text like "(1.2) message"
    /// from two ints and a string. Other types go to the base.
    /// </summary>
    protected internal override bool ProcessMessage(PacketBuffer packet)
    {
      if (ConnectionState != 4)
      {
        return ProcessKeyExchangeMessage(packet);
      }
      switch (GetMessageType(packet))
      {
        case 53:
          LogInfo("Userauth banner: " + packet.ReadEncodedString("UTF-8"));
          break;
        case 64:
          String message = "(" + packet.ReadInt32() + "." + packet.ReadInt32() + ") " + packet.ReadEncodedString("UTF-8");
          OnError(1032, message);
          break;
        default:
          return base.ProcessMessage(packet);
      }
      return true;
    }
        
    /// <summary>
    /// Expects three space-separated fields. The first is returned in algorithm[0] when the array
    /// is given, and the second becomes the bytes from StringHelper.A; the third is not used. Empty
    /// text, another field count or any exception returns ByteConstants.DefaultKey.
    /// </summary>
    protected internal byte[] DecodeCertificate(String certificate, String[] algorithm)
    {
      try
      {
        if (StringHelper.yC(certificate))
        {
          return ByteConstants.DefaultKey;
        }
        String[] parts = StringHelper.U(certificate, " ", true, false);
        if (parts.Length != 3)
        {
          return ByteConstants.DefaultKey;
        }
        if (algorithm != null && algorithm.Length > 0)
        {
          algorithm[0] = parts[0];
        }
        return StringHelper.A(parts[1]);
      }
      catch(Exception)
      {
        return ByteConstants.DefaultKey;
      }
    }

    /// <summary>
    /// Starts a new Kerberos context for GSS key exchange. It resolves realm and principal as the
    /// gssapi-with-mic path does, acquires credentials, and makes one Authenticate call with
    /// gssServerToken, leaving the client token in gssToken. It runs for the type 30 init and for
    /// each type 31 server token.
    /// </summary>
    private void InitializeGssKeyExchange()
    {
      kerberosClient = new KerberosClient();
      bool isKerberos = true;
      string realm = this.kerberosRealm;
      kerberosClient.SetProtocol("Kerberos");
      isKerberos = kerberosClient.IsKerberosProtocol();
      bool hasPassword = this.GetPassword() != null && this.GetPassword().Length > 0;
      if (isKerberos && (realm == null || realm.Length == 0) && !(this.fN() != null && this.fN().Length > 0 && !hasPassword))
      {
        LogInfo("Looking up default Kerberos Realm.");
        realm = kerberosClient.GetDefaultRealm(null);
      }
      if (!(realm == null || realm.Length == 0))
      {
        LogInfo("Using Kerberos Realm '" + realm + "'.");
      }
      if (hasPassword)
      {
        kerberosClient.SetCredentials(this.GetCompressionList() + (isKerberos ? "@" + realm : ""), null, this.GetPassword());
      }
      String principal = this.fN();
      if (isKerberos && (principal == null || principal.Length == 0))
      {
        principal = "host/" + base.GetRemoteIdentity() + "@" + realm;
      }
      if(isKerberos)
      {
        LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
      }
      kerberosClient.AcquireCredentials(principal, false);
      this.gssToken = null;

      LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
      kerberosClient.Authenticate(principal, kerberosDelegation, false, gssServerToken, out this.gssToken);
      LogInfo("Authenticating with username '" + kerberosClient.GetUserName() + "'.");

    }

    /// <summary>
    /// Repeats the realm, credential and Authenticate steps on the kerberosClient kept from the key
    /// exchange. gssToken is overwritten, and the signature over data is returned.
    /// </summary>
    private byte[] SignGssKeyExchange(byte[] data)
    {
      byte[] signature = null;
      bool isKerberos = true;
      string realm = this.kerberosRealm;
      isKerberos = kerberosClient.IsKerberosProtocol();
      bool hasPassword = this.GetPassword() != null && this.GetPassword().Length > 0;
      if (isKerberos && (realm == null || realm.Length == 0) && !(this.fN() != null && this.fN().Length > 0 && !hasPassword))
      {
        LogInfo("Looking up default Kerberos Realm.");
        realm = kerberosClient.GetDefaultRealm(null);
      }
      if (!(realm == null || realm.Length == 0))
      {
        LogInfo("Using Kerberos Realm '" + realm + "'.");
      }
      if (hasPassword)
      {
        kerberosClient.SetCredentials(this.GetCompressionList() + (isKerberos ? "@" + realm : ""), null, this.GetPassword());
      }
      string principal = this.fN();
      if (isKerberos && (principal == null || principal.Length == 0))
      {
        principal = "host/" + base.GetRemoteIdentity() + "@" + realm;
      }
      if(isKerberos)
      {
        LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
      }
      kerberosClient.AcquireCredentials(principal, false);

      LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
      kerberosClient.Authenticate(principal, kerberosDelegation, false, gssServerToken, out this.gssToken);
      LogInfo("Authenticating with username '" + kerberosClient.GetUserName() + "'.");
      LogInfo("Signing GSSAPI MIC packet.");
      signature = kerberosClient.Sign(data);
      return signature;
    }

    /// <summary>
    /// Asks the agent for its keys through a shared mapping and offers each key unsigned until the
    /// server replies type 60. It then has the agent sign the same data AuthenticateUser signs and
    /// sends the signed request. It throws when the window is missing, no keys are listed, a reply
    /// type is unexpected, no key is accepted, or the final reply is not type 52.
    /// </summary>
    private PacketBuffer AuthenticateWithPageant(string service, PacketBuffer response)
    {
      string algorithm = "";
      byte[] keyBlob = null;
      byte[] publicKey = null;
      IntPtr mapping = IntPtr.Zero, readView = IntPtr.Zero;
      IntPtr window = FindWindow("Pageant", "Pageant");
      if (window == IntPtr.Zero)
      {
        throw new ArchiveException("Pageant is not running");
      }
      PacketBuffer request;
      try
      {
        // The mapping gets a new random name per exchange. The name is sent as an ANSI string in
        // WM_COPYDATA, and the agent's reply is read back from the same mapping.
        string mapName = System.IO.Path.GetRandomFileName();
        mapping = CreateFileMapping(new IntPtr(-1), 0, PAGE_READWRITE, 0, AGENT_MAX_MSGLEN, mapName);
        if (mapping == IntPtr.Zero)
          throw new ArchiveException("Failed to CreateFileMapping.");
        IntPtr writeView = IntPtr.Zero;
        try
        {
          writeView = MapViewOfFile(mapping, FILE_MAP_WRITE, 0, 0, AGENT_MAX_MSGLEN);
          if (writeView == IntPtr.Zero)
            throw new ArchiveException("Failed to MapViewOfFile for hWrite.");
          // Request layout: a 4-byte big-endian length at offset 0, then the type byte at offset
          // 4.
          Marshal.WriteInt32(writeView, 0, IPAddress.NetworkToHostOrder((int)AGENT_MAX_MSGLEN - 4));
          Marshal.WriteByte(writeView, 4, SSH2_AGENTC_REQUEST_IDENTITIES);
        }
        finally
        {
          if (writeView != IntPtr.Zero)
          {
            // The write view is unmapped before SendMessage, and a separate read view is opened
            // for the reply afterwards.
            UnmapViewOfFile(writeView);
            writeView = IntPtr.Zero;
          }
        }
        CopyDataStruct copyData = new CopyDataStruct();
        if (4 == IntPtr.Size)
          copyData.P = new IntPtr(AGENT_COPYDATA_ID);
        else
          copyData.P = new IntPtr(AGENT_COPYDATA_ID_LONG);
        // The byte count includes the terminating zero, so a 12-character name gives 13.
        copyData.kfm = mapName.Length + 1;
        try
        {
          copyData.t = Marshal.StringToCoTaskMemAnsi(mapName);
          SendMessage(window, WM_COPYDATA, IntPtr.Zero, ref copyData);
        }
        finally
        {
          if (copyData.t != IntPtr.Zero)
          {
            Marshal.FreeCoTaskMem(copyData.t);
            copyData.t = IntPtr.Zero;
          }
        }
        readView = MapViewOfFile(mapping, FILE_MAP_READ, 0, 0, AGENT_MAX_MSGLEN);
        if (readView == IntPtr.Zero)
          throw new ArchiveException("Failed to MapViewOfFile for hRead.");
        // Reply layout: type at offset 4, key count at 5, keys from 9. Each key is a 4-byte length
        // and blob, then a 4-byte length and comment.
        if (Marshal.ReadByte(readView, 4) != SSH2_AGENT_IDENTITIES_ANSWER)
          throw new ArchiveException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
        int keyCount = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, 5));
        if (keyCount == 0)
        {
          throw new ArchiveException("No keys are available from Pageant.");
        }
        int offset = 9;
        for (int k = 0; k < keyCount; k++)
        {
          // Example: a 279-byte blob whose length sits at 9 starts at 13, so the comment length is
          // read at 292.
          int blobLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, offset));
          offset += 4;
          keyBlob = new byte[blobLength];
          for(int i=0;i<blobLength;i++)
          {
            keyBlob[i] = Marshal.ReadByte(readView, offset + i);
          }
          offset += blobLength;
          int commentLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, offset));
          offset += 4;
          byte[] comment = new byte[commentLength];
          for (int i = 0; i < commentLength; i++)
          {
            comment[i] = Marshal.ReadByte(readView, offset + i);
          }
          offset += commentLength;
          string commentText = StringHelper.rO(comment);
          // The key's algorithm name is the first string inside its blob.
          request = new PacketBuffer(keyBlob);
          algorithm = request.ReadString();
          CertStoreSettings key = new CertStoreSettings(10, keyBlob, "", "");
          publicKey = GetPublicKeyBlob(key);
          request = CreatePacket(50);
          request.WriteEncoded(userName, "UTF-8");
          request.WriteEncoded(service, "US-ASCII");
          request.WriteEncoded("publickey", "US-ASCII");
          request.WriteBool(false);
          request.WriteString(algorithm);
          request.WriteBytesPrefixed(publicKey);
          response = SendAndWait(request, new byte[] { 60, 51, 52 });
          // The first key that gets a type 60 reply stops the scan. keyBlob, algorithm and
          // publicKey keep that key's values for signing. If no key gets type 60, the final check
          // throws.
          if (GetMessageType(response) == 60)
            break;
        }
      }
      finally
      {
        if (readView != IntPtr.Zero)
        {
          UnmapViewOfFile(readView);
          readView = IntPtr.Zero;
        }
        if (mapping != IntPtr.Zero)
        {
          CloseHandle(mapping);
          mapping = IntPtr.Zero;
        }
      }
      // The signed request repeats the offered fields with a true flag, over the same signed data
      // layout as AuthenticateUser.
      if (response != null && GetMessageType(response) == 60)
      {
        request = CreatePacket(50);
        request.WriteEncoded(userName, "UTF-8");
        request.WriteEncoded(service, "US-ASCII");
        request.WriteEncoded("publickey", "US-ASCII");
        request.WriteBool(true);
        request.WriteString(algorithm);
        request.WriteBytesPrefixed(publicKey);
        PacketBuffer signedData = new PacketBuffer();
        signedData.WriteBytesPrefixed(GetSessionIdentifier());
        signedData.Append(request.SliceFrom(5));
        byte[] data = signedData.ToArray();
        try
        {
          string mapName = System.IO.Path.GetRandomFileName();
          mapping = CreateFileMapping(new IntPtr(-1), 0, PAGE_READWRITE, 0, AGENT_MAX_MSGLEN, mapName);
          if (mapping == IntPtr.Zero)
            throw new ArchiveException("Failed to CreateFileMapping.");
          IntPtr writeView = IntPtr.Zero;
          try
          {
            writeView = MapViewOfFile(mapping, FILE_MAP_WRITE, 0, 0, AGENT_MAX_MSGLEN);
            if (writeView == IntPtr.Zero)
              throw new ArchiveException("Failed to MapViewOfFile for hWrite.");
            // Sign request layout: length, type at 4, key blob length at 5 and blob at 9, data
            // length at 9 + blob length, data from 13 + blob length. With a 51-byte blob, the data
            // length sits at 60 and the data starts at 64.
            Marshal.WriteInt32(writeView, 0, IPAddress.NetworkToHostOrder((int)AGENT_MAX_MSGLEN - 4));
            Marshal.WriteByte(writeView, 4, SSH2_AGENTC_SIGN_REQUEST);
            Marshal.WriteInt32(writeView, 5, IPAddress.NetworkToHostOrder(keyBlob.Length));
            for (int i = 0; i < keyBlob.Length; i++)
            {
              Marshal.WriteByte(writeView, 9 + i, keyBlob[i]);
            }
            Marshal.WriteInt32(writeView, 9 + keyBlob.Length, IPAddress.NetworkToHostOrder(data.Length));
            for (int i = 0; i < data.Length; i++)
            {
              Marshal.WriteByte(writeView, 13 + keyBlob.Length + i, data[i]);
            }
          }
          finally
          {
            if (writeView != IntPtr.Zero)
            {
              UnmapViewOfFile(writeView);
              writeView = IntPtr.Zero;
            }
          }
          CopyDataStruct copyData = new CopyDataStruct();
          if (4 == IntPtr.Size)
            copyData.P = new IntPtr(AGENT_COPYDATA_ID);
          else
            copyData.P = new IntPtr(AGENT_COPYDATA_ID_LONG);
          copyData.kfm = mapName.Length + 1;
          try
          {
            copyData.t = Marshal.StringToCoTaskMemAnsi(mapName);
            SendMessage(window, WM_COPYDATA, IntPtr.Zero, ref copyData);
          }
          finally
          {
            if (copyData.t != IntPtr.Zero)
            {
              Marshal.FreeCoTaskMem(copyData.t);
              copyData.t = IntPtr.Zero;
            }
          }
          readView = MapViewOfFile(mapping, FILE_MAP_READ, 0, 0, AGENT_MAX_MSGLEN);
          if (readView == IntPtr.Zero)
            throw new ArchiveException("Failed to MapViewOfFile for hRead.");
          if (Marshal.ReadByte(readView, 4) != SSH2_AGENT_SIGN_RESPONSE)
            throw new ArchiveException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
          // Signature reply: length at offset 5 and bytes from 9. The bytes go into the request
          // unchanged as its signature block.
          int signatureLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, 5));
          byte[] signature = new byte[signatureLength];
          for (int i = 0; i < signatureLength; i++)
          {
            signature[i] = Marshal.ReadByte(readView, 9 + i);
          }
          request.WriteBytesPrefixed(signature);
          response = SendAndWait(request, new byte[] { 52, 51 });
          if (GetMessageType(response) != 52)
          {
            throw new ArchiveException("Sign get response SSH_MSG_USERAUTH_FAILURE.");
          }
        }
        finally
        {
          if (readView != IntPtr.Zero)
          {
            UnmapViewOfFile(readView);
            readView = IntPtr.Zero;
          }
          if (mapping != IntPtr.Zero)
          {
            CloseHandle(mapping);
            mapping = IntPtr.Zero;
          }
        }
      }
      else
      {
        throw new ArchiveException("Pageant does not contain the required key.");
      }
      return response;
    }

    /// <summary>
    /// Used only for the certificate validity text in log messages. The result is the epoch start
    /// plus the given seconds, in yyyy-MM-dd HH:mm:ss form.
    /// </summary>
    private string FormatUnixTime(long seconds)
    {
      FlexibleDate date = new FlexibleDate("19700101000000+00:00").AddSeconds((int)seconds);
      string text = date.Format("yyyy-MM-dd HH:mm:ss");
      return text;
    }
        
    /// <summary>
    /// Reads an RSA host certificate field by field and returns HostKey, CAKey and a "True" or
    /// "False" Result. Defaults are the whole certificate, ByteConstants.DefaultKey and "True".
    /// Result becomes "False" for a type other than 2 or a host not among principals, a failed time
    /// check, a CA signature that does not verify, or a parse error.
    /// </summary>
    protected internal Hashtable ParseSignedHostKey(byte[] certificate)
    {
      Hashtable result = new Hashtable();
      SystemUtils.SyncSet(result, "HostKey", certificate);
      SystemUtils.SyncSet(result, "CAKey", ByteConstants.DefaultKey);
      SystemUtils.SyncSet(result, "Result", "True");
      try
      {
        PacketBuffer reader = new PacketBuffer(certificate);
        String keyType = reader.ReadString();
        // Read order is fixed: nonce, exponent, modulus, an 8-byte serial, then type, key id and
        // principals. Each read depends on the one before.
        byte[] nonce = reader.ReadBlock(), exponent = reader.ReadBlock(), modulus = reader.ReadBlock(), serial = reader.ReadBytes(8);
        int certType = reader.ReadInt32();
        String keyId = reader.ReadString();
        byte[] principals = reader.ReadBlock();
        long validAfter = reader.ReadInt64();
        long validBefore = reader.ReadInt64();
        byte[] criticalOptions = reader.ReadBlock(); // Critical Options
        byte[] extensions = reader.ReadBlock(); // Extensions
        byte[] reserved = reader.ReadBlock();
        byte[] caKey = reader.ReadBlock(); // CAKey
        PacketBuffer caReader = new PacketBuffer(caKey);
        String caKeyType = caReader.ReadString();
        byte[] caExponent = caReader.ReadBlock(), caModulus = caReader.ReadBlock();
        long now = StringHelper.d();
        // CertificateHasPrincipal receives base.GetRemoteIdentity() as the host.
        if (certType != 2 || !CertificateHasPrincipal(principals, base.GetRemoteIdentity()))
        {
          LogInfo("The server host key certificate is not a host certificate for this host.");
          SystemUtils.SyncSet(result, "Result", "False");
        }
        else if ((ulong)now < (ulong)validAfter || (ulong)now > (ulong)validBefore)
        {
          // Validity bounds are compared with the value from StringHelper.d() as unsigned numbers,
          // so a validBefore with its top bit set counts as very large, not negative.
          LogInfo("The server host key is expired.(valid after: " + FormatUnixTime(validAfter) + "  valid before: " + FormatUnixTime(validBefore) + ").");
          SystemUtils.SyncSet(result, "Result", "False");
        }
        else
        {
          // The position after the CA key equals the length of everything before the signature.
          // Rewinding and reading that many bytes yields exactly the signed portion, and the next
          // block is the signature.
          int signedLength = reader.GetPosition();
          reader.Rewind();
          byte[] signedData = reader.ReadBytes(signedLength);
          byte[] signatureBlob = reader.ReadBlock();
          caReader = new PacketBuffer(signatureBlob);
          String signatureType = caReader.ReadString();
          // rsa-sha2-512 selects SHA512, rsa-sha2-256 selects SHA256, and any other type selects
          // SHA1.
          String hashName = "rsa-sha2-512".Equals(signatureType) ? "SHA512" : ("rsa-sha2-256".Equals(signatureType) ? "SHA256" : "SHA1");
          byte[] signature = caReader.ReadBlock(), hash = CryptoFacade.ComputeHashOneShot(hashName, signedData);
          RSAParameters parameters = new RSAParameters();
          parameters.Exponent = caExponent;
          parameters.Modulus = caModulus;
          CryptoFacade crypto = new CryptoFacade();
          crypto.ImportRsaParameters(parameters);
          if (!crypto.RsaVerifyHash(signature, hash, hashName))
          {
            LogInfo("Failed to verify signed host key.");
            SystemUtils.SyncSet(result, "Result", "False");
          }
        }
        // The extracted key is rebuilt as a plain ssh-rsa blob from exponent and modulus. It
        // replaces HostKey whether or not the checks passed, but only when parsing reached this
        // point.
        PacketBuffer hostKey = new PacketBuffer();
        hostKey.WriteString("ssh-rsa");
        hostKey.WriteBytesPrefixed(exponent);
        hostKey.WriteBytesPrefixed(modulus);
        SystemUtils.SyncSet(result, "HostKey", hostKey.ToArray());
        SystemUtils.SyncSet(result, "CAKey", caKey);
      }
      catch(Exception ex)
      {
        LogInfo("Failed to parse signed host key: " + ArchiveException.A(ex));
        SystemUtils.SyncSet(result, "Result", "False");
      }
      return result;
    }

    /// <summary>
    /// An empty or missing principal list accepts any host. Otherwise strings are read one after
    /// another until one passes StringHelper.sj against host or the block runs out.
    /// </summary>
    private bool CertificateHasPrincipal(byte[] principals, String host)
    {
      if (principals == null || principals.Length == 0)
        return true;
      PacketBuffer reader = new PacketBuffer(principals);
      while (reader.GetPosition() < principals.Length)
      {
        if (StringHelper.sj(reader.ReadString(), host))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Routes key exchange replies by kind and ConnectionState. Group exchange: type 31 needs state
    /// 1 and moves to 2, and type 33 needs state 2 and moves to 3. Plain or ECDH exchange: type 31
    /// needs state 1 and moves to 3. Out-of-order messages raise 13003, and unhandled types go to
    /// the base.
    /// </summary>
    private bool ProcessKeyExchangeMessage(PacketBuffer packet)
    {
      String message;
      bool handled = true;
      if (AlgorithmRegistry.IsGroupExchange(KeyExchangeAlgorithm))
      {
        switch (GetMessageType(packet))
        {
          case 31:
            if (ConnectionState != 1)
            {
              message = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
              throw new ArchiveException(13003, message);
            }
            HandleDhGroupReply(packet);
            ConnectionState = 2;
            break;
          case 33:
            if (ConnectionState != 2)
            {
              message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
              throw new ArchiveException(13003, message);
            }
            HandleDhKexReply(packet);
            ConnectionState = 3;
            break;
          default:
            handled = base.ProcessMessage(packet);
            break;
        }
      }
      else if (AlgorithmRegistry.IsGssKex(KeyExchangeAlgorithm))
      {
        switch (GetMessageType(packet))
        {
          // The server's type 31 token starts a new context through InitializeGssKeyExchange, and
          // the fresh gssToken goes back in type 31.
          case 31:
            gssServerToken = packet.ReadBlock();
            InitializeGssKeyExchange();
            packet = CreatePacket(31);
            packet.WriteBytesPrefixed(gssToken);
            SendPacket(packet, true);
            break;
          case 33:
            // Type 33 only stores the host key blob. Completion is driven by type 32.
            KexInitExtra = packet.ReadBlock();
            break;
          case 32:
            // Type 32 carries the server's value, a string that is skipped, and an optional token.
            // Only when a token is present is state 3 set and key material derived.
            if (AlgorithmRegistry.IsGssEcKex(KeyExchangeAlgorithm))
              SetRemoteKexValue(packet.ReadBlock());
            else
              SetRemoteKexValue(new BigNumber2(1, packet.ReadBlock()));
            packet.ReadString();
            bool hasToken = packet.ReadBool();
            if (hasToken)
            {
              gssServerToken = packet.ReadBlock();
              ConnectionState = 3;
              DeriveKeyMaterial();
              if (!sendLocalKeysFirst)
                OnKeyExchangeComplete();
            }
            break;
          // Type 34 reads two ints and two strings, then raises 13003 with the first string in the
          // message.
          case 34:
            packet.ReadInt32();
            packet.ReadInt32();
            String error = packet.ReadString();
            packet.ReadString();
            throw new ArchiveException(13003, "GSS Key exchange error: " + error);
          default:
            handled = base.ProcessMessage(packet);
            break;
        }
      }
      else
      {
        int messageType = GetMessageType(packet);
        if (messageType == 31)
        {
          if (ConnectionState != 1)
          {
            message = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
            throw new ArchiveException(13003, message);
          }
          HandleDhKexReply(packet);
          ConnectionState = 3;
        }
        else
          handled = base.ProcessMessage(packet);               
      }
      return handled;
    }

    /// <summary>
    /// Overridable hook called before each reconnect attempt, with host, port, attempt and
    /// remaining values. Setting cancel[0] turns reconnection off. Empty here.
    /// </summary>
    protected internal virtual void CheckReconnectAllowed(String host, int port, int attempt, int remaining, int maxRetries, int interval, int reserved1, int reserved2, bool[] cancel)
    {
    }

    /// <summary>
    /// Runs the base handling first, then forwards to the listener.
    /// </summary>
    public override void OnSessionError(int code, String description)
    {
      base.OnSessionError(code, description);
      if (listener != null)
        listener.Ou(code, description);
    }
        
    public override void OnHostEvent(String name, int code, String message, String detail)
    {
      if (listener != null)
        listener.aO(name, code, message);
    }

    /// <summary>
    /// After notifying, clears acceptChannelOpen and removes each channel entry, so IsAuthenticated
    /// is false and the table is empty once the session ends.
    /// </summary>
    public override void OnSessionClosed(int code, String description)
    { 
      base.OnSessionClosed(code, description);
      if (listener != null)
        listener.Ob(code, description);
      acceptChannelOpen = false;
      Hashtable channels = GetChannelTable();
      IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(channels);
      while (keys.MoveNext())
      {
        channels.Remove((string)keys.Current);
      }
    }

    /// <summary>
    /// Does not call the base. With no listener the error is not forwarded anywhere.
    /// </summary>
    public override void OnError(int code, String description)
    {
      if (listener != null)
        listener.Oe(code, description);
    }

    /// <summary>
    /// Channel events pass the local channel number as text, so listeners identify channels by that
    /// string.
    /// </summary>
    protected internal override void OnChannelOpened(SshChannel channel)
    {
      if (listener != null)
        listener.bXN(channel.GetLocalChannel() + String.Empty);
    }

    protected internal override void OnChannelClosed(SshChannel channel)
    {
      if (listener != null)
        listener.bXL(channel.GetLocalChannel() + String.Empty);
    }

    protected internal override void OnChannelEof(SshChannel channel)
    {
      if (listener != null)
        listener.bXi(channel.GetLocalChannel() + String.Empty);
    }

    /// <summary>
    /// Forwards one length-prefixed block read from data, paired with the channel's own data
    /// object.
    /// </summary>
    protected internal override void OnChannelDataReceived(SshChannel channel, PacketBuffer data)
    {
      if (listener != null)
        listener.OD(channel.GetChannelData(), data.ReadBlock());
    }

    /// <summary>
    /// success is passed through, so the listener can set the reply to the request.
    /// </summary>
    protected internal override void OnChannelRequest(SshChannel channel, String requestType, PacketBuffer request, bool[] success)
    {
      if (listener != null)
        listener.Qw(channel.GetChannelData(), requestType, request.ToArray(), success);
    }

    protected internal override void OnUnhandledChannelRequest(SshChannel channel, String requestType, PacketBuffer request)
    {
      if (listener != null)
        listener.ai(channel.GetChannelData(), requestType, request.ToArray());
    }
		
    protected internal override void OnChannelDataAvailable(SshChannel channel)
    {
      if (listener != null)
        listener.bXO(channel.GetChannelData());
    }
		
    /// <summary>
    /// The notifier may replace data[0]. AuthenticateUser sends whatever is left there, which
    /// without a notifier is the reply text itself.
    /// </summary>
    protected internal virtual void PromptCustomAuthentication(String[] data)
    {
      if (notifier != null)
        notifier.NotifyNames(data);
    }

    /// <summary>
    /// accept[0] arrives holding the computed decision. The notifier may change it, and without a
    /// notifier the computed decision stands.
    /// </summary>
    protected internal virtual void VerifyHostKey(byte[] hostKey, string fingerprint, String keyAlgorithm, String subject, String issuer, String status, bool[] accept)
    {
      if (notifier != null)
        notifier.NotifyKeyData(hostKey, fingerprint, keyAlgorithm, subject, issuer, status, accept);
    }

    protected internal override void OnDebugOutput(String text)
    {
      if (notifier != null)
        notifier.NotifyText(text);
    }

    /// <summary>
    /// Log entries go only to the notifier and are not forwarded to the base.
    /// </summary>
    public override void LogMessage(int level, String message, String logType)
    {
      if (notifier != null)
        notifier.NotifyChannel(level, message, logType);
    }

    /// <summary>
    /// Answers return in response[0]. Without a notifier it keeps its preset value, such as the
    /// stored password placed there for a matching keyboard-interactive prompt.
    /// </summary>
    protected internal virtual void PromptUser(string name, string instruction, string prompt, string[] response, bool echo)
    {
      if (notifier != null)
        notifier.NotifyRequest(name, instruction, prompt, response, echo);
    }

    /// <summary>
    /// accept is passed through, so the listener decides whether the channel open is accepted.
    /// </summary>
    protected internal override void OnChannelOpenRequest(String channelType, String origin, byte[] data, bool[] accept)
    {
      if (listener != null)
        listener.QV(channelType, origin, data, accept);
    }
   }
}
