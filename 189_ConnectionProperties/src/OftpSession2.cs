/*
 * Runs one side of an OFTP file-exchange session over the connection managed by FtpClientBase. It
 * negotiates the session, sends and receives virtual files in credit-limited data packets,
 * exchanges end-to-end receipts, and reports each step to an optional SessionListener. Outgoing
 * work enters through ProcessEvent, whose HandleEvent switch sends commands through SendCommand
 * and then loops in WaitForResponse. Incoming bytes arrive through OnDataReceived, which frames
 * them into packetData and clears waitingForResponse so the waiting caller can read packetData[0]
 * and dispatch it through ProcessResponse. The speaker role and sessionState are updated inside
 * LogPacket, so every sent and received packet must pass through it. Signing, compression and
 * encryption are applied on the way out (EncodeStream) and undone on the way in (DecodeFile or a
 * streaming SignedDataDecoder), and only at protocol version 3.
 */
using System;
using System.IO;
using System.Threading;

namespace ConnectionProperties
{
  /// <summary>
  /// Summary description for OFTPClient.
  /// </summary>
  internal sealed class OftpSession2 : FtpClientBase
  {
    /// <summary>
    /// Body of the last complete incoming packet without its 4-byte header. Byte 0 is the command
    /// byte that ProcessResponse and the other handlers switch on. A new array is allocated for
    /// each packet.
    /// </summary>
    private byte[] packetData = EmptyBytes.f;
    /// <summary>
    /// Holds the 4-byte header of the packet being read. OnDataReceived subtracts the header length
    /// from the value in bytes 1 to 3 to size the body, so that value counts these 4 bytes too.
    /// LogPacket puts these bytes back in front of an incoming packet when logging it.
    /// </summary>
    private byte[] headerBytes = new byte[4];
    private int packetOffset = 0;
    private int headerOffset = 0;
    /// <summary>
    /// 0 while header bytes are being collected and 1 while the body is being collected;
    /// OnDataReceived moves between the two states.
    /// </summary>
    private int readState = 0;
    /// <summary>
    /// Event that HandleEvent is running. HandleEvent restores the previous value on exit, so after
    /// a nested ProcessEvent call it again names the outer event.
    /// </summary>
    private int currentEvent = 0;
    private int certificateType = 0;
    private int encryptionAlgorithm = 0;
    private int receiptHashAlgorithm = 0;
    private int recipientCertificateType = 0;
    /// <summary>
    /// 1 encrypts, 2 signs, 3 does both and 0 turns security off. It takes effect only at protocol
    /// version 3 (see IsSigningEnabled and IsEncryptionEnabled).
    /// </summary>
    private int securityLevel = 0;
    /// <summary>
    /// Starts at 3. ProcessStartSession replaces it with the version the partner announces.
    /// </summary>
    private int protocolVersion = 3;
    private int followRedirects = 0;
    private bool compressionEnabled = false;
    private bool overwrite = false;
    private bool receiving = false;
    private bool fileCompleted = false;
    private bool signedReceipt = false;
    /// <summary>
    /// WaitForResponse sets this flag and OnDataReceived clears it after each complete incoming
    /// packet; the wait loop ends when it turns false.
    /// </summary>
    private bool waitingForResponse = false;
    private bool sessionActive = false;
    /// <summary>
    /// True while this side holds the turn to send. ToggleSpeaker flips it each time a packet with
    /// command byte 82 is logged, in either direction.
    /// </summary>
    private bool isSpeaker = true;
    private bool friendlyLogFormat = true;
    private bool deleteOnError = true;
    private bool sendCdAfterEfpa = false;
    private bool failOnUntrustedCert = true;
    private bool acceptFile = true;
    private bool fireEndResponseOnSend = true;
    private bool disconnectAfterEndSession = true;
    private bool enforceProtocolVersion = false;
    private bool allowRouting = true;
    private bool acceptAnySfidCode = false;
    private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
    private string localSfid = "";
    private string encodedFileName = "";
    private string processedFilePath = "";
    private string remoteSfid = "";
    private string tempPath = "";
    private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
    private string downloadDirectory = ".";
    /// <summary>
    /// Single-element array so listener callbacks can replace the name. Index 0 is the local target
    /// of the current incoming file, or empty when no file is to be written.
    /// </summary>
    private string[] receivedFileNames = new string[1];
    /// <summary>
    /// Non-empty only while a received file is being written to a .tmp path. ProcessEndFile then
    /// runs DecodeFile from this path into receivedFileNames[0].
    /// </summary>
    private string tempReceivePath = "";
    private string fileDescription = "";
    private string localFileName = "";
    private string virtualFileName = "";
    /// <summary>
    /// Data packets received since the last credit packet was sent; ProcessDataPacket resets it to
    /// 0 after sending one.
    /// </summary>
    private int receivedCreditCount = 0;
    private int maxRecordSize = 0;
    private int recordCount = 0;
    private int restartPosition = 0;
    private int recordFormat = 0;
    private long totalSent = 0;
    private long totalReceived = 0;
    /// <summary>
    /// Sink for received data. WriteReceivedData creates it on the first data subrecord;
    /// ProcessEndFile and OnDisconnected set it back to null.
    /// </summary>
    private ByteStream outputStream = null;
    private CertificateEntry decryptCertificate = null;
    private CertificateEntry privateKeyCertificate = null;
    private CertificateEntry receiptSigningCertificate = null;
    private CertificateEntry signingCertificate = null;
    private CertificateEntry sessionAuthCertificate = null;
    private CertificateEntry encryptionCertificate = null;
    private CertificateEntry signerCertificate = null;
    private CertificateEntry receiptSignerCertificate = null;
    private CertificateEntry remoteSessionAuthCertificate = null;
    private CertificateEntry extraEncryptionCertificate = null;
    private CertificateEntry extraSignerCertificate = null;
    /// <summary>
    /// Timestamp for outgoing virtual files, set through SetTimestampFormat. When it is null,
    /// GetFormattedTimestamp returns an empty string.
    /// </summary>
    private MessageOriginator fileTimestamp = null;
    private string sendingFileDateTime = "";
    private FileHeaderRecord outgoingHeader = new FileHeaderRecord();
    private FileHeaderRecord incomingHeader = new FileHeaderRecord();
    private ExchangeHeader localExchange = new ExchangeHeader();
    private ExchangeHeader remoteExchange = new ExchangeHeader();
    private FileRecord outgoingRecord = new FileRecord();
    private FileRecord incomingRecord = new FileRecord();
    /// <summary>
    /// Reason carried by the next end-session packet. SendCommand resets it right after writing it,
    /// so each reason is used only once.
    /// </summary>
    private ReasonRecord endSessionReason = new ReasonRecord();
    private NodeList pendingNodes = new NodeList();
    private string localSsid = "";
    private string password = "";
    /// <summary>
    /// Progress marker that LogPacket sets from each command byte, for example 3 after 72, 7 after
    /// 69 or 78, and 8 after 70. ToggleSpeaker moves 7 back to 2, and SendCommand sets 2 when it
    /// answers 52 with "N".
    /// </summary>
    private int sessionState = 0;
    private int exchangeCertStoreType = 8;
    private string exchangeCertSubject = "*";
    private string receivedFileNameFormat = "%VirtualFileName%";
    private bool retry = false;
    private string answerReasonCode = "";
    private string answerReasonText = "";
    /// <summary>
    /// Target of the Raise callbacks. It stays null when the host is not a SessionListener, and the
    /// callbacks then do nothing.
    /// </summary>
    private SessionListener listener = null;
    private bool allowRetry = false;
    private int fileHashAlgorithm = 1;

    /// <summary>
    /// Keeps the host as listener only when it is a SessionListener. It then calls ResetState so
    /// every field starts from its default; the base constructor has already run with both
    /// arguments.
    /// </summary>
    public OftpSession2(object host, object session) : base(host, session)
    {
      if (host is SessionListener)
      {
        this.listener = (SessionListener)host;
      }
      this.ResetState();
    }

    /// <summary>
    /// Points the listener at a new SessionListener host. A host of another type leaves the
    /// previous listener in place.
    /// </summary>
    public override void AttachHost(object host)
    {
      if (host is SessionListener)
      {
        this.listener = (SessionListener)host;
      }
      base.AttachHost(host);
    }

    public int GetCertificateType()
    {
      return this.certificateType;
    }

    public void SetCertificateType(int value)
    {
      this.certificateType = value;
    }

    /// <summary>
    /// Stores value as the password field of localExchange, which SendCommand writes into the
    /// outgoing 88 packet. The password checked against the partner's 88 packet is the separate
    /// field set by SetPassword.
    /// </summary>
    public void SendText(string value)
    {
      this.localExchange.SetRemotePassword(value);
    }

    public string GetLocalSfid()
    {
      return this.localSfid;
    }

    public void SetLocalSfid(string value)
    {
      this.localSfid = value;
    }

    /// <summary>
    /// Returns the SSID code carried in this side's outgoing 88 packet. IsRoutedFile compares it
    /// with the local SFID, and ProcessStartFile also accepts it as a file destination.
    /// </summary>
    public string GetSessionSsid()
    {
      return this.localExchange.GetRemoteSsidCode();
    }

    public void SetSessionSsid(string value)
    {
      this.localExchange.SetRemoteSsidCode(value);
    }

    /// <summary>
    /// A null value becomes empty. With an empty directory ProcessStartFile leaves the received
    /// name empty, so data reaches a file only if the listener supplies a name.
    /// </summary>
    public void SetDirectory(string value)
    {
      if (value == null)
      {
        value = "";
      }
      this.downloadDirectory = value;
    }

    public int GetReceiptHashAlgorithm()
    {
      return this.receiptHashAlgorithm;
    }

    /// <summary>
    /// Accepts only 0, 1 or 2 and throws EdiException 682 otherwise. BuildStartFileHeader combines
    /// the value with encryptionAlgorithm to pick a cipher suite number.
    /// </summary>
    public void SetReceiptHashAlgorithm(int value)
    {
      if (value < 0 || value > 2)
      {
        throw new EdiException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
      }
      this.receiptHashAlgorithm = value;
    }

    public int GetFileHashAlgorithm()
    {
      return this.fileHashAlgorithm;
    }

    /// <summary>
    /// Uses the same 0 to 2 range as the receipt hash. EncodeStream passes the matching name from
    /// GetHashAlgorithmName to the signer.
    /// </summary>
    public void SetFileHashAlgorithm(int value)
    {
      if (value < 0 || value > 2)
      {
        throw new EdiException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
      }
      this.fileHashAlgorithm = value;
    }

    /// <summary>
    /// Maps 0, 1 and 2 to digest names; any other value gives an empty string.
    /// </summary>
    private string GetHashAlgorithmName(int algorithm)
    {
      if (algorithm == 0)
      {
        return "SHA1";
      }
      if (algorithm == 1)
      {
        return "SHA256";
      }
      if (algorithm == 2)
      {
        return "SHA512";
      }
      return "";
    }

    public void SetMaxRecordSize(int value)
    {
      this.maxRecordSize = value;
    }

    public void SetOverwrite(bool value)
    {
      this.overwrite = value;
    }

    public int GetRecipientCertificateType()
    {
      return this.recipientCertificateType;
    }

    public void SetRecipientCertificateType(int value)
    {
      this.recipientCertificateType = value;
    }

    /// <summary>
    /// Reads the flag from localExchange, which is sent in the 88 packet. IsSecureAuthActive
    /// additionally requires version 3 before the authentication exchange runs.
    /// </summary>
    public bool IsSecureAuthRequired()
    {
      return this.localExchange.IsExtraFlagSet();
    }

    public void SetPassword(string value)
    {
      this.password = value;
    }

    public void SetRemoteSfid(string value)
    {
      this.remoteSfid = value;
    }

    public void SetLocalSsid(string value)
    {
      this.localSsid = value;
    }

    /// <summary>
    /// The credit is the number of data packets that may be sent before waiting for the partner. It
    /// is kept in localExchange so it is advertised in the 88 packet, and ProcessStartSession
    /// lowers it to the partner's value.
    /// </summary>
    public int GetCreditCount()
    {
      return this.localExchange.GetCredit();
    }

    public void SetCreditCount(int value)
    {
      this.localExchange.SetCredit(value);
    }

    /// <summary>
    /// True unless tU() returns 3. CloseSession uses it to decide whether to call tD first.
    /// </summary>
    public bool IsNotCompleted()
    {
      return this.tU() != 3;
    }

    /// <summary>
    /// Passes one of two fixed pairs to Uo and Qc; ResetState calls it with false.
    /// </summary>
    public void SetSecureMode(bool value)
    {
      this.Uo(value ? 6619 : 3305);
      this.Qc(value ? 1 : 3);
    }

    public int GetProtocolVersion()
    {
      return this.protocolVersion;
    }

    /// <summary>
    /// Updates the field and localExchange together, so the next 88 packet advertises the same
    /// level this class uses to choose packet layouts.
    /// </summary>
    public void SetProtocolVersion(int value)
    {
      this.protocolVersion = value;
      this.localExchange.SetProtocolLevel(value);
    }

    /// <summary>
    /// Below version 2, the timestamp is first written with the fixed pattern, parsed back through
    /// MessageOriginator.a and then written with virtualFileDateFormat. From version 2 on it is
    /// written directly. An unset timestamp gives an empty string.
    /// </summary>
    public string GetFormattedTimestamp()
    {
      if (this.fileTimestamp == null)
      {
        return "";
      }
      if (this.protocolVersion < 2)
      {
        string text = this.fileTimestamp.e("MM/dd/yyyy HH:mm:ss");
        return new MessageOriginator(MessageOriginator.a(text, false)).e(this.virtualFileDateFormat);
      }
      return this.fileTimestamp.e(this.virtualFileDateFormat);
    }

    /// <summary>
    /// Parses value into the outgoing file timestamp, and an empty string clears it. value must not
    /// be null because its Length is read first.
    /// </summary>
    public void SetTimestampFormat(string value)
    {
      this.fileTimestamp = ((value.Length == 0) ? null : new MessageOriginator(MessageOriginator.a(value, false)));
    }

    /// <summary>
    /// Values outside 0 to 3 fall back to 0. ApplySetting maps the letters U, T, F and V to 0, 1, 2
    /// and 3.
    /// </summary>
    public void SetRecordFormat(int value)
    {
      if (value < 0 || value > 3)
      {
        value = 0;
      }
      this.recordFormat = value;
    }

    public bool GetSignNerp()
    {
      return this.outgoingRecord.GetIncludeCreator();
    }

    /// <summary>
    /// Sets the flag on both receipt records, so it covers receipts this side sends and receipts it
    /// reads.
    /// </summary>
    public void SetSignNerp(bool value)
    {
      this.outgoingRecord.SetIncludeCreator(value);
      this.incomingRecord.SetIncludeCreator(value);
    }

    /// <summary>
    /// Sends the 82 ("R") packet without waiting. The speaker flag flips when LogPacket logs that
    /// packet.
    /// </summary>
    public void ChangeDirection()
    {
      this.SendCommand(82, false);
    }

    /// <summary>
    /// Does nothing unless cq() holds. As speaker it first sends the end-session packet 70, then
    /// either closes at once or, when disconnectAfterEndSession is false, repeats EP until cq() no
    /// longer holds. When not the speaker it sends nothing and closes only when configured to.
    /// </summary>
    public void RunEndSession()
    {
      if (this.cq())
      {
        if (this.isSpeaker)
        {
          this.SendCommand(70, false);
          if (this.disconnectAfterEndSession)
          {
            this.CloseSession();
          }
          else
          {
            while (this.cq())
            {
              this.EP();
            }
          }
        }
        else if (this.disconnectAfterEndSession)
        {
          this.CloseSession();
        }
      }
    }

    /// <summary>
    /// Restores session and option fields to their defaults and recreates the header, record and
    /// node objects. followRedirects, sendCdAfterEfpa, fireEndResponseOnSend,
    /// disconnectAfterEndSession, enforceProtocolVersion, allowRouting, acceptAnySfidCode, the
    /// exchange certificate settings, receivedFileNameFormat, retry, allowRetry, the answer
    /// reasons, fileHashAlgorithm, tempReceivePath and endSessionReason keep their values. The
    /// constructor calls it, so the field initializers and this method must stay in agreement.
    /// </summary>
    public override void ResetState()
    {
      this.Uj(4);
      this.Uo(3305);
      this.SetSecureMode(false);
      this.packetData = EmptyBytes.f;
      this.headerBytes = new byte[4];
      this.packetOffset = 0;
      this.headerOffset = 0;
      this.readState = 0;
      this.currentEvent = 0;
      this.certificateType = 0;
      this.encryptionAlgorithm = 0;
      this.receiptHashAlgorithm = 0;
      this.recipientCertificateType = 0;
      this.securityLevel = 0;
      this.protocolVersion = 3;
      this.compressionEnabled = false;
      this.overwrite = false;
      this.receiving = false;
      this.fileCompleted = false;
      this.signedReceipt = false;
      this.waitingForResponse = false;
      this.sessionActive = false;
      this.isSpeaker = true;
      this.friendlyLogFormat = true;
      this.deleteOnError = true;
      this.failOnUntrustedCert = true;
      this.acceptFile = true;
      this.virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
      this.localSfid = "";
      this.encodedFileName = "";
      this.processedFilePath = "";
      this.remoteSfid = "";
      this.tempPath = "";
      this.trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
      this.downloadDirectory = ".";
      this.receivedFileNames = new string[1];
      this.ebg = null;
      this.fileDescription = "";
      this.localFileName = "";
      this.virtualFileName = "";
      this.receivedCreditCount = 0;
      this.maxRecordSize = 0;
      this.recordCount = 0;
      this.restartPosition = 0;
      this.recordFormat = 0;
      this.totalSent = 0;
      this.totalReceived = 0;
      this.outputStream = null;
      this.decryptCertificate = null;
      this.privateKeyCertificate = null;
      this.receiptSigningCertificate = null;
      this.signingCertificate = null;
      this.sessionAuthCertificate = null;
      this.encryptionCertificate = null;
      this.signerCertificate = null;
      this.receiptSignerCertificate = null;
      this.remoteSessionAuthCertificate = null;
      this.extraSignerCertificate = null;
      this.extraEncryptionCertificate = null;
      this.fileTimestamp = null;
      this.sendingFileDateTime = "";
      this.outgoingHeader = new FileHeaderRecord();
      this.incomingHeader = new FileHeaderRecord();
      this.localExchange = new ExchangeHeader();
      this.remoteExchange = new ExchangeHeader();
      this.outgoingRecord = new FileRecord();
      this.incomingRecord = new FileRecord();
      this.pendingNodes = new NodeList();
      this.localSsid = "";
      this.password = "";
      this.sessionState = 0;
    }

    /// <summary>
    /// HandleEvent treats event 0 specially: it calls EW and returns without taking any other step.
    /// </summary>
    public override void StartProtocol()
    {
      this.ProcessEvent(0);
    }

    /// <summary>
    /// Each branch matches one setting name with request.u. When request.l() holds, the branch
    /// returns the current value as text; otherwise it stores the value taken from request.i, t, a
    /// or G, and the method returns an empty string. Names not matched here go to the base class.
    /// </summary>
    protected internal override string ApplySetting(ChannelRequest request)
    {
      if (request.u("SFIDFormat"))
      {
        // Example: recordFormat 2 is reported as "F". Setting "X" matches no letter and leaves the
        // format unchanged.
        if (request.l())
        {
          switch (this.recordFormat)
          {
            case 0:
              return "U";
            case 1:
              return "T";
            case 2:
              return "F";
            case 3:
              return "V";
          }
        }
        string format = request.i();
        if (format.Equals("U"))
        {
          this.SetRecordFormat(0);
        }
        else if (format.Equals("T"))
        {
          this.SetRecordFormat(1);
        }
        else if (format.Equals("V"))
        {
          this.SetRecordFormat(3);
        }
        else if (format.Equals("F"))
        {
          this.SetRecordFormat(2);
        }
      }
      else if (request.u("RestartSupported"))
      {
        // Stored as the receive flag of localExchange, so it goes out in the next 88 packet.
        if (request.l())
        {
          return this.localExchange.GetReceiveFlag();
        }
        this.localExchange.SetReceiveFlag(request.i());
      }
      else if (request.u("RestartPosition"))
      {
        if (request.l())
        {
          return string.Concat(this.restartPosition);
        }
        this.restartPosition = request.a();
      }
      else if (request.u("MaxRecordSize"))
      {
        if (request.l())
        {
          return string.Concat(this.maxRecordSize);
        }
        this.maxRecordSize = request.a();
      }
      else if (request.u("RecordCount"))
      {
        if (request.l())
        {
          return string.Concat(this.recordCount);
        }
        this.recordCount = request.a();
      }
      else if (request.u("CreditCount"))
      {
        if (request.l())
        {
          return string.Concat(this.GetCreditCount());
        }
        this.SetCreditCount(request.a());
      }
      else if (request.u("FileDescription"))
      {
        if (request.l())
        {
          return this.fileDescription;
        }
        this.fileDescription = request.t();
      }
      else if (request.u("TempPath"))
      {
        if (request.l())
        {
          return this.tempPath;
        }
        this.tempPath = request.t();
      }
      else if (request.u("TrustedCertsData"))
      {
        if (request.l())
        {
          return this.trustedCertsData;
        }
        this.trustedCertsData = request.t();
      }
      else if (request.u("EncodeFile"))
      {
        // Acts only in the setting form. The named file runs through the same sign, compress and
        // encrypt stages as outgoing data, with closeResult true, and the path of the resulting
        // .processed file is returned. The input goes to ZL in finally even when encoding fails,
        // and any failure becomes EdiException 679.
        if (!request.l())
        {
          string fileName = request.t();
          ByteStream input = null;
          try
          {
            try
            {
              input = new FileInputSource(fileName);
              this.EncodeStream(input, fileName, true);
            }
            catch (Exception ex)
            {
              throw new EdiException(679, "Error encoding file: " + EdiException.G(ex));
            }
          }
          finally
          {
            if (input != null)
            {
              try
              {
                input.ZL();
              }
              catch (Exception)
              {
              }
              input = null;
            }
          }
          return this.encodedFileName;
        }
      }
      else if (request.u("DecodeFile"))
      {
        // Source and target are the same name, so when a decoding stage runs and succeeds, the
        // result takes the input's name.
        if (!request.l())
        {
          string fileName = request.t();
          return this.DecodeFile(fileName, fileName);
        }
      }
      else if (request.u("ConnectionType"))
      {
        // ConnectionType reads and writes the capability code of localExchange;
        // ReceivedConnectionType does the same for the partner's header.
        if (request.l())
        {
          return string.Concat(this.localExchange.GetCapabilityCode());
        }
        this.localExchange.SetCapability(request.a());
      }
      else if (request.u("ReceivedConnectionType"))
      {
        if (request.l())
        {
          return string.Concat(this.remoteExchange.GetCapabilityCode());
        }
        this.remoteExchange.SetCapability(request.a());
      }
      else if (request.u("FriendlyLogFormat"))
      {
        if (request.l())
        {
          return (this.friendlyLogFormat ? "True" : "False");
        }
        this.friendlyLogFormat = request.G();
      }
      else if (request.u("DeleteOnError"))
      {
        if (request.l())
        {
          return (this.deleteOnError ? "True" : "False");
        }
        this.deleteOnError = request.G();
      }
      else if (request.u("FollowRedirects"))
      {
        if (request.l())
        {
          return string.Concat(this.followRedirects);
        }
        this.followRedirects = request.a();
      }
      else if (request.u("CertificateType"))
      {
        if (request.l())
        {
          return string.Concat(this.GetCertificateType());
        }
        this.SetCertificateType(request.a());
      }
      else if (request.u("RecipientCertificateType"))
      {
        if (request.l())
        {
          return string.Concat(this.GetRecipientCertificateType());
        }
        this.SetRecipientCertificateType(request.a());
      }
      else if (request.u("FailOnUntrustedCert"))
      {
        if (request.l())
        {
          return (this.failOnUntrustedCert ? "True" : "False");
        }
        this.failOnUntrustedCert = request.G();
      }
      else if (request.u("AllowRouting"))
      {
        if (request.l())
        {
          return (this.allowRouting ? "True" : "False");
        }
        this.allowRouting = request.G();
      }
      else if (request.u("AcceptAnySFIDCode"))
      {
        if (request.l())
        {
          return (this.acceptAnySfidCode ? "True" : "False");
        }
        this.acceptAnySfidCode = request.G();
      }
      else if (request.u("VirtualFileDateFormat"))
      {
        if (request.l())
        {
          return this.virtualFileDateFormat;
        }
        this.virtualFileDateFormat = request.i();
      }
      else if (request.u("ChangeDirection") && request.l())
      {
        this.ChangeDirection();
      }
      else if (request.u("SignNERPCreator"))
      {
        if (request.l())
        {
          return (this.GetSignNerp() ? "True" : "False");
        }
        this.SetSignNerp(request.G());
      }
      else if (request.u("FireEndResponseOnSend"))
      {
        if (request.l())
        {
          return (this.fireEndResponseOnSend ? "True" : "False");
        }
        this.fireEndResponseOnSend = request.G();
      }
      else if (request.u("DisconnectAfterEndSession"))
      {
        if (request.l())
        {
          return (this.disconnectAfterEndSession ? "True" : "False");
        }
        this.disconnectAfterEndSession = request.G();
      }
      else if (request.u("EnforceProtocolVersion"))
      {
        if (request.l())
        {
          return (this.enforceProtocolVersion ? "True" : "False");
        }
        this.enforceProtocolVersion = request.G();
      }
      else if (request.u("ExchangeBufferSize"))
      {
        if (request.l())
        {
          return string.Concat(this.localExchange.GetBufferSize());
        }
        this.localExchange.SetBufferSize(request.a());
      }
      else if (request.u("ExchangeCertStoreType"))
      {
        if (request.l())
        {
          return string.Concat(this.exchangeCertStoreType);
        }
        this.exchangeCertStoreType = request.a();
      }
      else if (request.u("ExchangeCertSubject"))
      {
        if (request.l())
        {
          return this.exchangeCertSubject;
        }
        this.exchangeCertSubject = request.i();
      }
      else if (request.u("ReceivedFileDescription") && request.l())
      {
        return this.incomingHeader.GetDescription();
      }
      else if (request.u("ReceivedFileEncryptionAlg") && request.l())
      {
        return string.Concat(this.incomingHeader.GetCipherSuite());
      }
      else if (request.u("ReceivedFileNameFormat"))
      {
        if (request.l())
        {
          return this.receivedFileNameFormat;
        }
        this.receivedFileNameFormat = request.i();
      }
      else if (request.u("ReceivedFileName") && request.l())
      {
        // Only the first received name is reported.
        return ((this.receivedFileNames.Length > 0) ? this.receivedFileNames[0] : "");
      }
      else if (request.u("SendingFileDateTime"))
      {
        if (request.l())
        {
          return this.sendingFileDateTime;
        }
        this.sendingFileDateTime = request.i();
      }
      else if (request.u("ReceivedFileDateTime") && request.l())
      {
        // Joins the date and time fields of the last incoming file header with no separator.
        return this.incomingHeader.GetVirtualFileDate() + this.incomingHeader.GetVirtualFileTime();
      }
      else if (request.u("SendCDAfterEFPA"))
      {
        if (request.l())
        {
          return string.Concat(this.sendCdAfterEfpa);
        }
        this.sendCdAfterEfpa = request.G();
      }
      else if (request.u("Retry"))
      {
        if (request.l())
        {
          return string.Concat(this.retry);
        }
        this.retry = request.G();
      }
      else if (request.u("AllowRetry"))
      {
        if (request.l())
        {
          return string.Concat(this.allowRetry);
        }
        this.allowRetry = request.G();
      }
      else if (request.u("OutgoingERPReasonCode"))
      {
        if (request.l())
        {
          return string.Concat(this.outgoingRecord.GetReasonCode());
        }
        if (this.outgoingRecord != null)
        {
          this.outgoingRecord.SetReasonCodeValue(request.a());
        }
      }
      else if (request.u("OutgoingERPReasonText"))
      {
        if (request.l())
        {
          return this.outgoingRecord.GetReasonText();
        }
        if (this.outgoingRecord != null)
        {
          this.outgoingRecord.SetReasonTextValue(request.i());
        }
      }
      else if (request.u("ReceiptHashAlgorithm"))
      {
        if (request.l())
        {
          return string.Concat(this.GetReceiptHashAlgorithm());
        }
        this.SetReceiptHashAlgorithm(request.a());
      }
      else if (request.u("FileHashAlgorithm"))
      {
        if (request.l())
        {
          return string.Concat(this.GetFileHashAlgorithm());
        }
        this.SetFileHashAlgorithm(request.a());
      }
      else
      {
        return base.ApplySetting(request);
      }
      return "";
    }

    /// <summary>
    /// Public entry point for protocol steps; all the work happens in HandleEvent under the dxr
    /// lock.
    /// </summary>
    public void ProcessEvent(int eventId)
    {
      this.HandleEvent(eventId);
    }

    /// <summary>
    /// Runs one protocol step under the dxr lock. Event 2 opens the session, 19 offers and sends a
    /// file, 20 hands the turn over and marks receiving done, and 21 sends the end-to-end response
    /// for a received file. afterwards currentEvent is restored and EL is called, even when the
    /// cleanup before them throws.
    /// </summary>
    private void HandleEvent(int eventId)
    {
      int previousEvent = this.currentEvent;
      lock (this.dxr)
      {
        if (eventId == 0)
        {
          this.EW();
          return;
        }
        this.Ef();
        // When cq() does not hold and the event is not 2, event 2 runs first through a nested
        // call. The lock is re-entrant for the same thread, so any step can open a session when
        // needed.
        if (!(eventId == 2 || this.cq()))
        {
          this.ProcessEvent(2);
        }
        else
        {
          this.currentEvent = eventId;
        }
        try
        {
          switch (eventId)
          {
            case 2:
              // Only a new connection made with cP makes this side the speaker; an existing
              // connection keeps its current role.
              if (!this.cq())
              {
                this.cP();
                this.isSpeaker = true;
              }
              // Waits for the partner's first packet before sending 88. When secure authentication
              // is active, a 74 ("J") packet follows and its answer is processed by
              // SendCommandAndWait.
              this.WaitForResponse();
              this.SendCommandAndWait(88);
              if (this.IsSecureAuthActive())
              {
                this.SendCommandAndWait(74);
              }
              break;
            // Sends the 72 start-file header built from the current settings, then branches on the
            // answer byte. 50 starts the data transfer; 51 is decoded by ProcessStartFileNegative,
            // which always throws; anything else goes to ProcessResponse.
            case 19:
              this.sessionActive = true;
              this.BuildStartFileHeader();
              this.SendCommand(72, false);
              this.WaitForResponse();
              switch (this.packetData[0])
              {
                case 50:
                  this.ProcessStartFilePositive();
                  this.SendFileData();
                  break;
                case 51:
                  this.ProcessStartFileNegative();
                  this.ProcessEvent(19);
                  break;
                default:
                  this.ProcessResponse();
                  break;
              }
              break;
            // As speaker, hands the turn over with 82 and processes the reply. receiving is
            // cleared when cq() no longer holds or the last packet was 82, so ReceiveFiles stops
            // waiting.
            case 20:
              this.sessionActive = true;
              if (this.isSpeaker)
              {
                this.SendCommandAndWait(82);
              }
              if (!(this.cq() && this.packetData[0] != 82))
              {
                this.receiving = false;
              }
              break;
            // Repeats EP until the partner hands the turn over. It then sends 69 when no reason
            // code is set, or 78 when one is, and can report the sent receipt to the listener with
            // direction 1.
            case 21:
              while (!this.isSpeaker)
              {
                this.EP();
              }
              if (this.outgoingRecord.GetReasonCode() == 0)
              {
                this.SendCommand(69, false);
              }
              else
              {
                this.SendCommand(78, false);
              }
              if (this.fireEndResponseOnSend)
              {
                string[] hashes = new string[1];
                hashes[0] = this.outgoingRecord.GetDataText();
                this.RaiseFileInfo(this.outgoingRecord.GetVirtualFileName(), this.outgoingRecord.FormatTimestamp(this.virtualFileDateFormat), this.outgoingRecord.GetDestination(), this.outgoingRecord.GetOriginator(), this.outgoingRecord.GetCreator(), this.outgoingRecord.GetReasonCode(), this.outgoingRecord.GetReasonText(), hashes, this.outgoingRecord.GetAuxText(), 1);
              }
              break;
          }
        }
        catch (EdiException ex)
        {
          // A failed step clears sessionActive, and the exception goes to Tn instead of
          // propagating to the caller.
          this.sessionActive = false;
          this.Tn(ex);
        }
        // When dxo.G() returns 201, G(false, true) is tried and any EdiException from it is
        // ignored before base.bk runs. 201 is also the code ProcessEndSession uses for end-session
        // reason 9.
        try
        {
          if (this.dxo != null)
          {
            if (this.dxo.G() == 201)
            {
              try
              {
                this.G(false, true);
              }
              catch (EdiException)
              {
              }
            }
            base.bk();
          }
        }
        finally
        {
          this.currentEvent = previousEvent;
          this.EL();
        }
      }
    }

    /// <summary>
    /// Marks a wait, then repeats EP until OnDataReceived clears waitingForResponse after a
    /// complete packet. If cq() stops holding first, it throws EdiException 1120. When it returns,
    /// packetData holds the answer; the finally block clears the flag so a failed wait does not
    /// leave it set.
    /// </summary>
    protected internal void WaitForResponse()
    {
      this.waitingForResponse = true;
      this.nW(true);
      this.nO(0);
      lock (this.dxr)
      {
        try
        {
          while (this.waitingForResponse)
          {
            if (!this.cq())
            {
              throw new EdiException(1120, "Connection dropped by remote host.");
            }
            this.EP();
          }
        }
        finally
        {
          this.waitingForResponse = false;
          CollectionUtil.V(this.dxr);
        }
      }
    }

    /// <summary>
    /// The buffer already includes the 4-byte header, so LogPacket reads the command byte of this
    /// outgoing packet at index 4.
    /// </summary>
    private void SendPacket(byte[] packet)
    {
      this.p(packet);
      this.LogPacket(0, packet);
    }

    /// <summary>
    /// Dispatches on the command byte of the packet just received. Bytes 73, 67, 82 and 80 need no
    /// action here because LogPacket has already recorded them, and unknown bytes are ignored.
    /// </summary>
    private void ProcessResponse()
    {
      switch (this.packetData[0])
      {
        case 73:
          break;
        case 88:
          this.ProcessStartSession();
          break;
        // An incoming 72 is a file offer. It is handled directly when this side is speaker or
        // already receiving; otherwise it starts the ReceiveFiles loop.
        case 72:
          if (this.isSpeaker || this.receiving)
          {
            this.ProcessStartFile();
          }
          else
          {
            this.ReceiveFiles();
          }
          break;
        case 50:
          this.ProcessStartFilePositive();
          break;
        case 51:
          this.ProcessStartFileNegative();
          break;
        case 52:
          this.ProcessEndFilePositive();
          break;
        // A negative end-file answer ends the session while still connected, sending 70 first when
        // speaker. ProcessEndFileNegative then throws with the reason.
        case 53:
          if (this.cq())
          {
            if (this.isSpeaker)
            {
              this.SendCommand(70, false);
            }
            this.CloseSession();
          }
          this.ProcessEndFileNegative();
          break;
        case 65:
          this.ProcessAuthChallenge();
          break;
        case 67:
          break;
        // After a positive or negative receipt is read, this side sends 80 and waits to see
        // whether the partner offers another file.
        case 69:
          this.ProcessEndToEndResponse();
          this.SendReadyToReceive();
          break;
        // An incoming 74 starts this side's challenge. A 20-byte array filled by CipherFactory.tt
        // is encrypted for remoteSessionAuthCertificate and sent in an "A" packet. The answer must
        // be 83 carrying the same 20 bytes from offset 1. A 70 instead goes to ProcessEndSession;
        // any other byte, or a pair that ByteBuffer2.C rejects, throws EdiException 671.
        case 74:
          {
            byte[] challenge = new byte[20];
            CipherFactory.tt(challenge);
            SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
            smime.setAppendFlag(false);
            smime.TE("IncludeHeaders=false");
            smime.TE("IncludeInternalHeaders=false");
            smime.setInputBytes(challenge);
            smime.getRecipientCertificates().Add(this.remoteSessionAuthCertificate);
            switch (this.encryptionAlgorithm)
            {
              case 0:
                smime.setEncryptionAlgorithm("3DES");
                break;
              case 1:
                smime.setEncryptionAlgorithm("AESCBC256");
                break;
            }
            smime.V();
            byte[] encrypted = smime.getOutputBytes();
            PacketBuffer packet = new PacketBuffer(true);
            packet.WriteString("A");
            // The encrypted length is sent as two bytes, high byte first, so 300 becomes 1 and 44.
            packet.WriteByteValue(encrypted.Length >> 8 & 255);
            packet.WriteByteValue(encrypted.Length & 255);
            packet.WriteAll(encrypted);
            packet.WriteLengthHeader();
            this.SendPacket(packet.GetBuffer());
            this.WaitForResponse();
            if (this.packetData[0] == 70)
            {
              this.ProcessEndSession();
            }
            else
            {
              if (this.packetData[0] != 83)
              {
                throw new EdiException(671, "Authentication failed: Incorrect response packet type (" + OftpHelpers.r(this.packetData[0]) + ").");
              }
              byte[] response = StringUtil.V(this.packetData, 1, 20);
              if (!ByteBuffer2.C(response, challenge))
              {
                throw new EdiException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
              }
            }
            break;
          }
        case 78:
          this.ProcessNegativeEndResponse();
          this.SendReadyToReceive();
          break;
        case 82:
          break;
        case 80:
          break;
        // The session is closed before decoding because ProcessEndSession throws for every known
        // reason code.
        case 70:
          this.CloseSession();
          this.ProcessEndSession();
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Sends 80 and processes the answer. Another 72 starts ReceiveFiles; anything else goes back
    /// through ProcessResponse.
    /// </summary>
    private void SendReadyToReceive()
    {
      this.SendCommand(80, false);
      this.WaitForResponse();
      if (this.packetData[0] == 72)
      {
        this.ReceiveFiles();
      }
      else
      {
        this.ProcessResponse();
      }
    }

    /// <summary>
    /// Receives files until the partner stops offering them. The first offer is already in
    /// packetData and goes through ProcessResponse; later rounds run event 20. Each round repeats
    /// EP until ProcessEndFile or an error clears receiving, then confirms the file with 52 and,
    /// when acceptFile holds, sends the receipt through event 21. The loop ends on an 82 answer, on
    /// 82 or 70 after a refused file, or when a file never completed.
    /// </summary>
    private void ReceiveFiles()
    {
      bool first = true;
      while (true)
      {
        this.receiving = true;
        this.fileCompleted = false;
        if (first)
        {
          this.ProcessResponse();
          first = false;
        }
        else
        {
          this.ProcessEvent(20);
        }
        while (this.receiving)
        {
          this.EP();
        }
        if (!this.fileCompleted)
        {
          break;
        }
        this.SendCommandAndWait(52);
        if (this.acceptFile)
        {
          this.outgoingRecord.CopyFromHeader(this.incomingHeader);
          this.ProcessEvent(21);
          this.WaitForResponse();
          if (this.packetData[0] == 82)
          {
            break;
          }
        }
        else if (this.packetData[0] == 82 || this.packetData[0] == 70)
        {
          break;
        }
      }
    }

    /// <summary>
    /// LogPacket calls this for every 82 packet. State 7 (after a receipt) falls back to 2, the
    /// value set when an incoming 88 packet is logged.
    /// </summary>
    private void ToggleSpeaker()
    {
      this.isSpeaker = !this.isSpeaker;
      if (this.sessionState == 7)
      {
        this.sessionState = 2;
      }
    }

    /// <summary>
    /// Compression, signed receipts, signing and encryption all require protocol version 3 or
    /// higher, so at lower versions these settings are ignored.
    /// </summary>
    private bool IsCompressionEnabled()
    {
      return this.compressionEnabled && this.protocolVersion >= 3;
    }

    private bool IsSecureAuthActive()
    {
      return this.IsSecureAuthRequired() && this.protocolVersion >= 3;
    }

    private bool IsSignedReceiptRequested()
    {
      return this.signedReceipt && this.protocolVersion >= 3;
    }

    /// <summary>
    /// Levels 2 and 3 sign, and levels 1 and 3 encrypt. For example, level 3 at version 3 does
    /// both, and level 3 at version 2 does neither.
    /// </summary>
    private bool IsSigningEnabled()
    {
      return (this.securityLevel == 2 || this.securityLevel == 3) && this.protocolVersion >= 3;
    }

    private bool IsEncryptionEnabled()
    {
      return (this.securityLevel == 1 || this.securityLevel == 3) && this.protocolVersion >= 3;
    }

    /// <summary>
    /// A file counts as routed when routing is allowed and the session SSID differs from the local
    /// SFID; SSID "A" with SFID "B" is routed. Routed files are sent and received without encoding,
    /// decoding or receipt hash checks.
    /// </summary>
    private bool IsRoutedFile()
    {
      if (this.allowRouting)
      {
        return !this.GetSessionSsid().Equals(this.GetLocalSfid());
      }
      return false;
    }

    private bool IsSecurityEnabled()
    {
      return this.securityLevel != 0 && this.protocolVersion >= 3;
    }

    /// <summary>
    /// Returns the size in whole kilobytes, rounded down, so 1500 bytes give 1. When base.o is set
    /// it takes priority over localFileName. A failure raises error 688 and yields 0 instead of
    /// throwing.
    /// </summary>
    private int GetFileSizeKb()
    {
      int size;
      if (base.o != null)
      {
        try
        {
          size = base.o.Zs() / 1024;
        }
        catch (Exception ex)
        {
          this.RaiseError(688, "Failed to get the size of upload stream.(" + EdiException.G(ex) + ")");
          size = 0;
        }
      }
      else
      {
        try
        {
          size = (int)(new FileLocator(this.localFileName).N() / 1024);
        }
        catch (Exception ex)
        {
          this.RaiseError(688, "Failed to get the size of sending file.(" + EdiException.G(ex) + ")");
          size = 0;
        }
      }
      return size;
    }

    /// <summary>
    /// Fills outgoingHeader for the 72 packet. Security or compression forces file format 0 and
    /// changes the flag passed to OftpHelpers.r. When sendingFileDateTime is set it replaces the
    /// date taken from fileTimestamp. The size written is the kilobyte count plus one, so 1500
    /// bytes are sent as 2 and 0 bytes as 1.
    /// </summary>
    private void BuildStartFileHeader()
    {
      this.outgoingHeader.Reset();
      this.outgoingHeader.SetVirtualFileName(this.virtualFileName);
      this.outgoingHeader.SetDateFromTimestamp(this.fileTimestamp, this.protocolVersion);
      this.outgoingHeader.SetOriginator(this.localSfid);
      this.outgoingHeader.SetDestination(this.remoteSfid);
      this.outgoingHeader.SetFileFormat(((this.IsSecurityEnabled() || this.IsCompressionEnabled()) ? 0 : this.recordFormat));
      this.outgoingHeader.SetMaxRecordSize(OftpHelpers.r(this.recordFormat, this.IsCompressionEnabled() || this.IsSecurityEnabled(), this.maxRecordSize));
      if (this.sendingFileDateTime.Length > 0)
      {
        this.outgoingHeader.SetDateFromString(this.sendingFileDateTime, this.protocolVersion);
      }
      if (this.protocolVersion != 3)
      {
        this.outgoingHeader.SetFileSize(this.GetFileSizeKb() + 1);
        this.outgoingHeader.SetRestartPosition(this.restartPosition);
      }
      else
      {
        this.outgoingHeader.SetFileSize(this.GetFileSizeKb() + 1);
        this.outgoingHeader.SetOriginalFileSize(this.GetFileSizeKb() + 1);
        this.outgoingHeader.SetRestartPosition(this.restartPosition);
        this.outgoingHeader.SetSecurityLevel(this.securityLevel);
        // The suite combines encryptionAlgorithm with the receipt hash. Algorithm 0 with hashes 0,
        // 1 and 2 gives suites 1, 3 and 5; algorithm 1 gives 2, 4 and 6, so AES with SHA512 is
        // suite 6. Without security or a signed receipt the suite is 0.
        if (this.IsSecurityEnabled() || this.IsSignedReceiptRequested())
        {
          switch (this.encryptionAlgorithm)
          {
            case 0:
              if (this.receiptHashAlgorithm == 0)
              {
                this.outgoingHeader.SetCipherSuite(1);
              }
              else if (this.receiptHashAlgorithm == 1)
              {
                this.outgoingHeader.SetCipherSuite(3);
              }
              else if (this.receiptHashAlgorithm == 2)
              {
                this.outgoingHeader.SetCipherSuite(5);
              }
              else
              {
                throw new EdiException(682, "Invalid receipt hash algorithm.");
              }
              break;
            case 1:
              if (this.receiptHashAlgorithm == 0)
              {
                this.outgoingHeader.SetCipherSuite(2);
              }
              else if (this.receiptHashAlgorithm == 1)
              {
                this.outgoingHeader.SetCipherSuite(4);
              }
              else if (this.receiptHashAlgorithm == 2)
              {
                this.outgoingHeader.SetCipherSuite(6);
              }
              else
              {
                throw new EdiException(682, "Invalid receipt hash algorithm.");
              }
              break;
          }
        }
        else
        {
          this.outgoingHeader.SetCipherSuite(0);
        }
        this.outgoingHeader.SetCompressionAlgorithm((this.IsCompressionEnabled() ? 1 : 0));
        // Enveloping format 1 is used whenever EncodeStream will change the data before sending.
        if (this.IsSecurityEnabled() || this.IsCompressionEnabled())
        {
          this.outgoingHeader.SetEnvelopingFormat(1);
        }
        else
        {
          this.outgoingHeader.SetEnvelopingFormat(0);
        }
        this.outgoingHeader.SetSignatureFlag((this.IsSignedReceiptRequested() ? "Y" : "N"));
        this.outgoingHeader.SetDescription(this.fileDescription);
      }
    }

    /// <summary>
    /// Routed files pass through unchanged. Other files go through EncodeStream with closeResult
    /// false, which records the last intermediate file in processedFilePath.
    /// </summary>
    private ByteStream PrepareSendStream(ByteStream input)
    {
      if (this.IsRoutedFile())
      {
        return input;
      }
      return this.EncodeStream(input, "", false);
    }

    /// <summary>
    /// Runs the enabled stages in a fixed order: sign, compress, encrypt. Each stage reads the
    /// previous result and writes basePath plus .signed, .compressed or .encrypted; currentPath
    /// always names the latest output, which is reopened as input for the next stage. With
    /// closeResult false the open stream is returned and processedFilePath records its file. With
    /// closeResult true, the result goes to fileName plus .processed, encodedFileName receives that
    /// path, and null is returned.
    /// </summary>
    private ByteStream EncodeStream(ByteStream input, string fileName, bool closeResult)
    {
      string basePath = "";
      string currentPath = "";
      if (this.IsSecurityEnabled() || this.IsCompressionEnabled())
      {
        // basePath is derived only when some stage will run. With no stage enabled and closeResult
        // false, input is returned as given.
        basePath = OftpHelpers.k(this.tempPath, fileName, this.dxr);
      }
      if (this.IsSigningEnabled())
      {
        // Signing needs signingCertificate and fails with EdiException 686 before any file is
        // created.
        if (this.signingCertificate == null)
        {
          throw new EdiException(686, "No certificate was specified.");
        }
        FileOutputStream signedOutput = new FileOutputStream(basePath + ".signed");
        SmimeProcessor2 signer = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
        signer.setDigestAlgorithmName(this.GetHashAlgorithmName(this.fileHashAlgorithm));
        signer.setAppendFlag(false);
        signer.TE("IncludeHeaders=false");
        signer.TE("IncludeInternalHeaders=false");
        signer.B(false);
        signer.p(this.signingCertificate);
        signer.G(input);
        signer.u(signedOutput);
        signer.e();
        input.ZL();
        signedOutput.ZL();
        if (currentPath.Length > 0)
        {
          new FileLocator(currentPath).u();
        }
        currentPath = basePath + ".signed";
        input = new FileInputSource(currentPath);
      }
      if (this.IsCompressionEnabled())
      {
        ByteStream compressedOutput = new FileOutputStream(basePath + ".compressed");
        input = new CompressStream(input, "", null);
        int read = 0;
        byte[] buffer = new byte[65536];
        while ((read = input.MU(buffer, 0, buffer.Length)) > 0)
        {
          compressedOutput.MA(buffer, 0, read);
        }
        input.ZL();
        compressedOutput.ZL();
        if (currentPath.Length > 0)
        {
          new FileLocator(currentPath).u();
        }
        currentPath = basePath + ".compressed";
        input = new FileInputSource(currentPath);
      }
      if (this.IsEncryptionEnabled())
      {
        // At least one recipient certificate is required. When both are set, both are added, so
        // either holder can decrypt the file.
        if (this.encryptionCertificate == null && this.extraEncryptionCertificate == null)
        {
          throw new EdiException(685, "No certificate was specified.");
        }
        FileOutputStream encryptedOutput = new FileOutputStream(basePath + ".encrypted");
        SmimeProcessor2 encryptor = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
        encryptor.setAppendFlag(false);
        encryptor.TE("IncludeHeaders=false");
        encryptor.TE("IncludeInternalHeaders=false");
        encryptor.G(input);
        encryptor.u(encryptedOutput);
        if (this.encryptionCertificate != null)
        {
          encryptor.getRecipientCertificates().Add(this.encryptionCertificate);
        }
        if (this.extraEncryptionCertificate != null)
        {
          encryptor.getRecipientCertificates().Add(this.extraEncryptionCertificate);
        }
        // encryptionAlgorithm 0 selects 3DES and 1 selects AES-CBC-256, the same mapping used for
        // the authentication challenge.
        switch (this.encryptionAlgorithm)
        {
          case 0:
            encryptor.setEncryptionAlgorithm("3DES");
            break;
          case 1:
            encryptor.setEncryptionAlgorithm("AESCBC256");
            break;
        }
        encryptor.V();
        input.ZL();
        encryptedOutput.ZL();
        if (currentPath.Length > 0)
        {
          new FileLocator(currentPath).u();
        }
        currentPath = basePath + ".encrypted";
        input = new FileInputSource(currentPath);
      }
      if (!closeResult)
      {
        this.processedFilePath = currentPath;
      }
      else
      {
        input.ZL();
        FileLocator result = new FileLocator(currentPath);
        // CollectionUtil.p is the same call DecodeFile reports as a move of the result file.
        CollectionUtil.p(currentPath, Path.Combine(result.t(), fileName + ".processed"));
        this.encodedFileName = new FileLocator(Path.Combine(result.t(), fileName + ".processed")).y();
        input = null;
      }
      return input;
    }

    /// <summary>
    /// Sends the prepared file as 68 ("D") data packets. Each read buffer is cut into subrecords of
    /// at most 63 bytes, each preceded by a header byte from BuildSubrecordHeader, and subrecords
    /// are packed until the packet reaches the exchange buffer size. After every CreditCount
    /// packets it waits for the partner before continuing. Progress goes to RaiseFileData and the
    /// end to RaiseFileTransfer; an 84 ("T") packet with the record and byte totals follows, and
    /// its answer is processed.
    /// </summary>
    private void SendFileData()
    {
      this.totalSent = 0;
      string timestamp = this.GetFormattedTimestamp();
      string[] fileNames = new string[1];
      fileNames[0] = this.localFileName;
      this.RaiseFileReceive(0, fileNames, this.virtualFileName, timestamp, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator());
      ByteStream input = base.o;
      try
      {
        try
        {
          if (input == null)
          {
            input = new FileInputSource(this.localFileName);
          }
          // When a signed receipt is expected for a non-routed file, every subrecord is fed to the
          // header's cipher in the order sent. InitializeCipher must run before the first chunk,
          // and FinalizeCipherOutput runs in finally after the last.
          if (this.IsSignedReceiptRequested() && !this.IsRoutedFile())
          {
            this.outgoingHeader.InitializeCipher();
          }
          this.processedFilePath = "";
          input = this.PrepareSendStream(input);
          string sentFileName = (this.processedFilePath.Length > 0) ? this.processedFilePath : this.localFileName;
          int creditsUsed = 1;
          int bytesRead = 0;
          this.totalSent = (this.recordCount = 0);
          // A recordSize of 0 means no fixed records, and a 4096-byte buffer is used instead.
          int recordSize = OftpHelpers.r(this.recordFormat, this.IsCompressionEnabled() || this.IsSecurityEnabled(), this.maxRecordSize);
          byte[] buffer = (recordSize > 0) ? new byte[recordSize] : new byte[4096];
          input = new OftpInputStream(input);
          PacketBuffer packet = new PacketBuffer(true);
          packet.WriteString("D");
          while (true)
          {
            bytesRead = input.hO(buffer);
            if (bytesRead < 0)
            {
              break;
            }
            int offset = 0;
            int bufferSize = this.localExchange.GetBufferSize();
            this.totalSent += bytesRead;
            while (offset < bytesRead)
            {
              // A subrecord holds at most 63 bytes and must fit in the packet together with its
              // header byte. With buffer size 128, the packet starts at payload 1 ("D"). The first
              // subrecord takes 63 bytes (payload 65), and the second takes min(63, 128 - 66) = 62
              // (payload 128), which triggers a flush.
              int length = Math.Min(63, bytesRead - offset);
              length = Math.Min(length, bufferSize - (packet.PayloadLength() + 1));
              // With fixed records each read buffer is one record, so its last subrecord carries
              // the end-of-record bit and adds to recordCount. Without fixed records the bit is
              // set on a buffer's last chunk only when OftpInputStream.o() returns false.
              bool endOfRecord = recordSize != 0 && offset + length >= bytesRead;
              if (endOfRecord)
              {
                this.recordCount++;
              }
              if (recordSize == 0)
              {
                endOfRecord = offset + length >= bytesRead && !((OftpInputStream)input).o();
              }
              packet.WriteByte(this.BuildSubrecordHeader(endOfRecord, false, length));
              if (this.IsSignedReceiptRequested() && !this.IsRoutedFile())
              {
                this.outgoingHeader.ProcessCipherData(StringUtil.V(buffer, offset, length));
              }
              packet.Write(buffer, offset, length);
              offset += length;
              if (packet.PayloadLength() >= bufferSize)
              {
                packet.WriteLengthHeader();
                lock (this.dxr)
                {
                  this.SendPacket(packet.GetBuffer());
                }
                // totalSent already counts the whole buffer, so the unsent rest is subtracted.
                // After reading 4096 bytes and flushing at offset 2000, the progress reported is
                // totalSent minus 2096.
                int remaining = bytesRead - offset;
                this.RaiseFileData(0, sentFileName, this.virtualFileName, timestamp, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), this.totalSent - remaining, EmptyBytes.f);
                // creditsUsed counts packets sent since the last wait. With credit 3, packets 1
                // and 2 go out back to back, and packet 3 is followed by a wait for the partner's
                // answer.
                if (creditsUsed == this.GetCreditCount())
                {
                  this.WaitForResponse();
                  creditsUsed = 1;
                }
                else
                {
                  creditsUsed++;
                }
                packet = new PacketBuffer(true);
                packet.WriteString("D");
              }
            }
          }
          // PayloadLength counts the "D" byte, so a value above 1 means data is still waiting to
          // be sent.
          if (packet.PayloadLength() > 1)
          {
            packet.WriteLengthHeader();
            this.SendPacket(packet.GetBuffer());
            this.RaiseFileData(0, sentFileName, this.virtualFileName, timestamp, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), this.totalSent, EmptyBytes.f);
            if (creditsUsed == this.GetCreditCount())
            {
              this.WaitForResponse();
              creditsUsed = 1;
            }
            else
            {
              creditsUsed++;
            }
          }
          this.EP();
        }
        catch (Exception ex)
        {
          throw new EdiException(679, "Error sending files specified: " + EdiException.G(ex));
        }
      }
      finally
      {
        // Cleanup runs only when dzd holds. It passes the stream to ZL and, when
        // V(processedFilePath) is positive, passes that path to FileLocator.u; IOExceptions are
        // ignored.
        if (input != null && this.dzd)
        {
          try
          {
            input.ZL();
            if (V(this.processedFilePath) > 0)
            {
              new FileLocator(this.processedFilePath).u();
            }
          }
          catch (IOException)
          {
          }
          input = null;
        }
        if (this.IsSignedReceiptRequested() && !this.IsRoutedFile())
        {
          this.outgoingHeader.FinalizeCipherOutput();
        }
      }
      bool[] accepted = new bool[1];
      accepted[0] = true;
      this.RaiseFileTransfer(0, this.localFileName, this.virtualFileName, timestamp, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), 0, "", this.totalSent, this.outgoingHeader.GetPayloadText(), accepted);
      this.SendCommandAndWait(84);
    }

    /// <summary>
    /// Packs a subrecord header: 128 marks end of record, 64 marks compression, and the low six
    /// bits hold the length. End of record with 20 bytes gives 148. Lengths above 63 keep only
    /// their low six bits, so 70 becomes 6.
    /// </summary>
    private byte BuildSubrecordHeader(bool endOfRecord, bool compressed, int length)
    {
      int value = 0;
      value += (endOfRecord ? 128 : 0);
      value += (compressed ? 64 : 0);
      value += (length & 63);
      return (byte)value;
    }

    private void SendCommandAndWait(int command)
    {
      this.SendCommand(command, true);
    }

    /// <summary>
    /// Builds the packet for a command number, sends it with Uw and logs it. With waitForResponse
    /// it also waits and dispatches the answer. Command 78 is refused below version 2, and any
    /// failure while building or sending becomes EdiException 678.
    /// </summary>
    private void SendCommand(int command, bool waitForResponse)
    {
      if (command == 78 && this.protocolVersion < 2)
      {
        throw new EdiException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
      }
      PacketBuffer packet = new PacketBuffer(true);
      try
      {
        switch (command)
        {
          case 88:
            this.localExchange.WriteToBuffer(packet);
            break;
          case 72:
            this.outgoingHeader.WriteToBuffer(packet, this.protocolVersion);
            break;
          case 82:
            packet.WriteString("R");
            break;
          case 67:
            packet.WriteString("C");
            packet.WriteFixedString("", 2, "Reserved");
            break;
          // The positive start-file answer is "2" followed by a zero number, 17 digits wide at
          // version 3 and 9 digits otherwise.
          case 50:
            if (this.protocolVersion == 3)
            {
              packet.WriteString("2");
              packet.WriteFixedNumber(0, 17, "");
            }
            else
            {
              packet.WriteString("2");
              packet.WriteFixedNumber(0, 9, "");
            }
            break;
          // The negative start-file answer is "3", the reason code, Y or N for retry and, at
          // version 3, the text after its 3-digit length. For example: "302N018Invalid file
          // name.".
          case 51:
            packet.WriteString("3");
            packet.WriteString(this.answerReasonCode);
            packet.WriteString((this.allowRetry ? "Y" : "N"));
            if (this.protocolVersion == 3)
            {
              packet.WriteFixedNumber(this.answerReasonText.Length, 3, "Answer Reason Length");
              packet.WriteString(this.answerReasonText);
            }
            break;
          case 53:
            packet.WriteString("5");
            packet.WriteFixedNumber(99, 2, "");
            break;
          // Answering "N" moves sessionState back to 2.
          case 52:
            packet.WriteString("4");
            packet.WriteString((this.acceptFile ? "Y" : "N"));
            if (!this.acceptFile)
            {
              this.sessionState = 2;
            }
            break;
          // End of file is "T" followed by the record count and byte total, 17 and 17 digits at
          // version 3, 9 and 12 otherwise.
          case 84:
            if (this.protocolVersion == 3)
            {
              packet.WriteString("T");
              packet.WriteFixedNumber(this.recordCount, 17, "");
              packet.WriteFixedNumber(this.totalSent, 17, "Total Sent");
            }
            else
            {
              packet.WriteString("T");
              packet.WriteFixedNumber(this.recordCount, 9, "");
              packet.WriteFixedNumber(this.totalSent, 12, "Total Sent");
            }
            break;
          case 80:
            packet.WriteString("P");
            break;
          case 70:
            this.endSessionReason.WriteToBuffer(packet, this.protocolVersion);
            this.endSessionReason.Reset();
            break;
          // Receipts are signed with receiptSigningCertificate only when a signed receipt was
          // requested. The routed flag and dxr are passed to the record writer.
          case 69:
            this.outgoingRecord.WriteEnvelopeRecord(packet, this.protocolVersion, (this.IsSignedReceiptRequested() ? this.receiptSigningCertificate : null), this.dxr, this.IsRoutedFile());
            break;
          case 78:
            this.outgoingRecord.WriteNotifyRecord(packet, this.protocolVersion, (this.IsSignedReceiptRequested() ? this.receiptSigningCertificate : null), this.dxr, this.IsRoutedFile());
            break;
          case 74:
            packet.WriteString("J");
            break;
        }
        packet.WriteLengthHeader();
        this.Uw(packet.GetBuffer());
        this.LogPacket(0, packet.GetBuffer());
      }
      catch (Exception ex)
      {
        throw new EdiException(678, "Error building packet to send: " + EdiException.G(ex));
      }
      if (waitForResponse)
      {
        this.WaitForResponse();
        this.ProcessResponse();
      }
    }

    /// <summary>
    /// tD runs only while tU() differs from 3; base.cO runs in every case.
    /// </summary>
    private void CloseSession()
    {
      if (this.IsNotCompleted())
      {
        this.tD();
      }
      base.cO();
    }

    /// <summary>
    /// Checks the partner's 88 packet in order: protocol level, SSID, password, credit and buffer
    /// size, then at version 3 the secure-authentication flag. A differing level ends the session
    /// with reason 10 when enforceProtocolVersion is set; otherwise the partner's level is adopted.
    /// The partner may lower the credit but not raise it. The smaller buffer size wins, so local
    /// 4096 and remote 2048 give 2048.
    /// </summary>
    private void ProcessStartSession()
    {
      this.remoteExchange.ReadFromBuffer(this.packetData, 0);
      if (this.remoteExchange.GetProtocolCode() != this.GetProtocolVersion() && this.enforceProtocolVersion)
      {
        this.endSessionReason.SetReasonCode(10);
        this.SendCommand(70, false);
        throw new EdiException(671, "Server does not support current OFTP version.");
      }
      this.SetProtocolVersion(this.remoteExchange.GetProtocolCode());
      if (!this.remoteExchange.GetRemoteSsidCode().Equals(this.localSsid))
      {
        throw new EdiException(672, "Server supplied an invalid SSID code.");
      }
      if (!this.remoteExchange.GetRemotePassword().Equals(this.password))
      {
        throw new EdiException(674, "Server supplied an invalid password.");
      }
      if (this.GetCreditCount() < this.remoteExchange.GetCredit())
      {
        throw new EdiException(671, "OFTP protocol error.");
      }
      this.SetCreditCount(this.remoteExchange.GetCredit());
      if (this.remoteExchange.GetBufferSize() < this.localExchange.GetBufferSize())
      {
        this.localExchange.SetBufferSize(this.remoteExchange.GetBufferSize());
      }
      // The error text depends on which side wants secure authentication: if this side wants it,
      // the server is reported as not supporting it.
      if (this.protocolVersion == 3 && this.IsSecureAuthRequired() != this.remoteExchange.IsExtraFlagSet())
      {
        if (this.IsSecureAuthActive())
        {
          throw new EdiException(671, "Server does not support secure authorization.");
        }
        throw new EdiException(671, "Server requires secure authorization.");
      }
    }

    /// <summary>
    /// Answers the partner's "A" challenge. The length is in bytes 1 and 2, and the challenge
    /// follows from offset 3. It is decrypted with sessionAuthCertificate and privateKeyCertificate
    /// and returned in an "S" packet, and the next answer is dispatched through ProcessResponse. On
    /// failure, an end-session packet with reason 12 and the error text is sent before EdiException
    /// 671 is thrown.
    /// </summary>
    private void ProcessAuthChallenge()
    {
      int length = PacketBuffer.CombineBytes(this.packetData[1], this.packetData[2]);
      byte[] challenge = StringUtil.V(this.packetData, 3, length);
      SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
      try
      {
        smime.setInputBytes(challenge);
        smime.p(this.sessionAuthCertificate);
        smime.V(this.privateKeyCertificate);
        smime.Q();
      }
      catch (Exception ex)
      {
        string message = "Authentication failed: " + EdiException.G(ex);
        this.endSessionReason.SetReasonCode(12);
        this.endSessionReason.SetReasonText(message);
        this.SendCommand(70, false);
        throw new EdiException(671, message);
      }
      PacketBuffer packet = new PacketBuffer(true);
      packet.WriteString("S");
      packet.WriteAll(smime.getOutputBytes());
      packet.WriteLengthHeader();
      this.SendPacket(packet.GetBuffer());
      this.WaitForResponse();
      this.ProcessResponse();
    }

    /// <summary>
    /// Handles a 72 file offer. It reads the header, refuses with 51 when localExchange cannot
    /// receive (reason 14) or the target path leaves the download directory (reason 01), and checks
    /// the SFIDs. It copies the format, record size and, at version 3, the security, compression
    /// and signed-receipt settings from the header. The listener then accepts, renames or refuses
    /// the file, and the answer is 50 or 51.
    /// </summary>
    private void ProcessStartFile()
    {
      this.incomingHeader.ReadFromBuffer(this.packetData, 0, this.protocolVersion);
      this.answerReasonCode = "";
      this.answerReasonText = "";
      if (!this.localExchange.SupportsBidirectional())
      {
        this.answerReasonCode = string.Concat(14);
        this.answerReasonText = "The client cannot receive files (SSIDSR=S).";
        this.SendCommand(51, true);
        this.receiving = false;
        return;
      }
      // With acceptAnySfidCode, whatever the partner sends is adopted. Otherwise the destination
      // must equal the local SFID or the session SSID, and the originator must equal remoteSfid.
      if (this.acceptAnySfidCode)
      {
        this.localSfid = this.incomingHeader.GetDestination();
        this.remoteSfid = this.incomingHeader.GetOriginator();
      }
      else
      {
        if (!(this.localSfid.Equals(this.incomingHeader.GetDestination()) || this.localExchange.GetRemoteSsidCode().Equals(this.incomingHeader.GetDestination())))
        {
          // The concatenation gives "02".
          this.answerReasonCode = string.Concat("0", 2);
          this.answerReasonText = "Unexpected destination.";
          this.SendCommand(51, true);
          this.RunEndSession();
          throw new EdiException(676, "Server returned an invalid client SFID code.");
        }
        if (!this.remoteSfid.Equals(this.incomingHeader.GetOriginator()))
        {
          throw new EdiException(673, "Server supplied an invalid SFID code.");
        }
      }
      this.recordFormat = this.incomingHeader.GetFileFormatCode();
      // Formats 2 and 3 reset the record counter that ProcessDataPacket increments per subrecord.
      if (this.recordFormat == 2 || this.recordFormat == 3)
      {
        this.recordCount = 0;
      }
      this.maxRecordSize = this.incomingHeader.GetMaxRecordSize();
      if (this.protocolVersion == 3)
      {
        this.restartPosition = this.incomingHeader.GetRestartPosition();
        this.securityLevel = this.incomingHeader.GetSecurityLevel();
        this.compressionEnabled = (this.incomingHeader.GetCompressionAlgorithm() == 1);
        this.signedReceipt = StringUtil.Ai(this.incomingHeader.GetSignatureFlag(), "Y");
        this.fileDescription = this.incomingHeader.GetDescription();
      }
      else
      {
        this.restartPosition = this.incomingHeader.GetRestartPosition();
      }
      if (this.downloadDirectory.Length <= 0)
      {
        this.receivedFileNames[0] = "";
      }
      else
      {
        // The name is receivedFileNameFormat expanded against the header. IsInsideDirectory
        // refuses results such as "../x" that resolve outside downloadDirectory.
        string receivedPath = Path.Combine(this.downloadDirectory, this.incomingHeader.ExpandTemplate(this.receivedFileNameFormat));
        if (!IsInsideDirectory(this.downloadDirectory, receivedPath))
        {
          this.answerReasonCode = string.Concat("0", 1);
          this.answerReasonText = "Invalid file name.";
          this.SendCommand(51, true);
          this.receiving = false;
          return;
        }
        this.receivedFileNames[0] = receivedPath;
      }
      // The single-element arrays act as out parameters: the listener may change accept, the file
      // name, overwrite, the reason code and the reason text.
      bool[] accept = new bool[1];
      accept[0] = true;
      bool[] overwriteFile = new bool[1];
      overwriteFile[0] = this.overwrite;
      int[] reasonCode = new int[1];
      string[] reasonText = new string[1];
      reasonText[0] = "";
      this.RaiseFileOffer(this.incomingHeader.GetVirtualFileName(), this.incomingHeader.GetFormattedDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), accept, this.receivedFileNames, overwriteFile, reasonCode, reasonText);
      if (this.IsSignedReceiptRequested() && !this.IsRoutedFile())
      {
        this.incomingHeader.InitializeCipher();
      }
      this.answerReasonCode = "";
      // Decisions are taken in this order. A refusal by the listener uses its reason, or the
      // helper text for that code when the text is empty. With ebg set, the file name is dropped.
      // Otherwise, when FileLocator.o() holds for the target, the file is refused with reason 13
      // unless overwrite is on; with overwrite on, FileLocator.u is applied to the target.
      if (!accept[0])
      {
        this.answerReasonCode = OftpHelpers.N(reasonCode[0]);
        this.answerReasonText = reasonText[0];
        if (this.answerReasonText == null || this.answerReasonText.Length == 0)
        {
          this.answerReasonText = OftpHelpers.i(this.answerReasonCode);
        }
      }
      else if (this.ebg != null)
      {
        this.receivedFileNames[0] = "";
      }
      else if (!overwriteFile[0] && new FileLocator(this.receivedFileNames[0]).o())
      {
        this.answerReasonCode = string.Concat(13);
        this.answerReasonText = "File exists and overwrite is set to false.";
      }
      else if (overwriteFile[0] && new FileLocator(this.receivedFileNames[0]).o())
      {
        new FileLocator(this.receivedFileNames[0]).u();
      }
      // A non-empty reason code means refusal with 51 and the answer is processed. Otherwise the
      // receive is announced, receivedCreditCount restarts, and 50 is sent without waiting, since
      // data packets follow.
      if (this.answerReasonCode.Length > 0)
      {
        this.SendCommandAndWait(51);
      }
      else
      {
        this.RaiseFileReceive(1, this.receivedFileNames, this.incomingHeader.GetVirtualFileName(), this.incomingHeader.GetFormattedDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator());
        this.receivedCreditCount = 0;
        this.SendCommand(50, false);
      }
    }

    /// <summary>
    /// Compares full paths case-insensitively after making sure the base ends with a separator, so
    /// "/data/in" does not accept "/data/inbox/f". Any exception, such as one for an invalid path,
    /// counts as outside.
    /// </summary>
    private static bool IsInsideDirectory(string baseDirectory, string path)
    {
      try
      {
        string basePath = Path.GetFullPath(baseDirectory);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
          basePath += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        return false;
      }
    }

    private void ProcessStartFilePositive()
    {
      string answer = StringUtil.EV(this.packetData, 1, this.packetData.Length - 2);
    }

    /// <summary>
    /// Decodes a 51 answer. The reason is in bytes 1 and 2 and the retry flag in byte 3; at version
    /// 3, a 3-digit text length in bytes 4 to 6 precedes the text. It always throws EdiException
    /// 671, with the partner's text when there is one, otherwise with OftpHelpers.B's text or the
    /// fixed message for reason 13. retry is stored before the throw, so the Retry setting shows it
    /// afterwards.
    /// </summary>
    private void ProcessStartFileNegative()
    {
      int reason = int.Parse(StringUtil.EV(this.packetData, 1, 2));
      string retryFlag = StringUtil.EV(this.packetData, 3, 1);
      if (StringUtil.Ai(retryFlag, "y"))
      {
        this.retry = true;
      }
      if (this.protocolVersion == 3)
      {
        int textLength = int.Parse(StringUtil.EV(this.packetData, 4, 3));
        if (textLength > 0)
        {
          string text = (textLength > 0) ? StringUtil.EV(this.packetData, 7, textLength) : "";
          throw new EdiException(671, string.Concat(reason, ": ", text));
        }
      }
      string message = OftpHelpers.B(reason);
      if (reason == 13)
      {
        message = "File exists and overwrite is set to false.";
      }
      throw new EdiException(671, message);
    }

    /// <summary>
    /// Byte 1 of the 52 answer is the partner's Y or N. "Y", or sendCdAfterEfpa, makes this side
    /// send 82 and process the reply.
    /// </summary>
    private void ProcessEndFilePositive()
    {
      string answer = StringUtil.EV(this.packetData, 1, 1);
      if (answer.Equals("Y") || this.sendCdAfterEfpa)
      {
        this.SendCommandAndWait(82);
      }
    }

    /// <summary>
    /// Reads an incoming 69 receipt, adopts its destination and originator as the local and remote
    /// SFID, and reports it with direction 0. When the receipt carries a hash and the file is not
    /// routed, the hash must match the record's data bytes or EdiException 682 is thrown. The
    /// signature bytes are then checked against receiptSignerCertificate.
    /// </summary>
    private void ProcessEndToEndResponse()
    {
      this.incomingRecord.ReadFromBuffer(this.packetData, 0, this.protocolVersion);
      this.SetLocalSfid(this.incomingRecord.GetDestination());
      this.SetRemoteSfid(this.incomingRecord.GetOriginator());
      string[] hashes = new string[1];
      hashes[0] = this.incomingRecord.GetDataText();
      this.RaiseFileInfo(this.incomingRecord.GetVirtualFileName(), this.incomingRecord.FormatTimestamp(this.virtualFileDateFormat), this.incomingRecord.GetDestination(), this.incomingRecord.GetOriginator(), this.incomingRecord.GetCreator(), this.incomingRecord.GetReasonCode(), this.incomingRecord.GetReasonText(), hashes, this.incomingRecord.GetAuxText(), 0);
      byte[] expectedHash = StringUtil.B(hashes[0]);
      byte[] signature = this.incomingRecord.GetAuxBytes();
      if (!(expectedHash.Length <= 0 || this.IsRoutedFile()))
      {
        if (!ByteBuffer2.C(expectedHash, this.incomingRecord.GetDataBytes()))
        {
          throw new EdiException(682, "Received hash did not match original hash.");
        }
        SmimeProcessor2 verifier = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
        verifier.setAppendFlag(false);
        verifier.setInputBytes(signature);
        verifier.D(this.receiptSignerCertificate);
        verifier.G();
      }
    }

    /// <summary>
    /// Follows the same steps as ProcessEndToEndResponse for a 78 receipt, read with
    /// ReadWideFromBuffer. For non-routed files it also reports the reason code through RaiseError
    /// 671.
    /// </summary>
    private void ProcessNegativeEndResponse()
    {
      this.incomingRecord.ReadWideFromBuffer(this.packetData, 0, this.protocolVersion);
      this.SetLocalSfid(this.incomingRecord.GetDestination());
      this.SetRemoteSfid(this.incomingRecord.GetOriginator());
      string[] hashes = new string[1];
      hashes[0] = this.incomingRecord.GetDataText();
      this.RaiseFileInfo(this.incomingRecord.GetVirtualFileName(), this.incomingRecord.FormatTimestamp(this.virtualFileDateFormat), this.incomingRecord.GetDestination(), this.incomingRecord.GetOriginator(), this.incomingRecord.GetCreator(), this.incomingRecord.GetReasonCode(), this.incomingRecord.GetReasonText(), hashes, this.incomingRecord.GetAuxText(), 0);
      byte[] expectedHash = StringUtil.B(hashes[0]);
      byte[] signature = this.incomingRecord.GetAuxBytes();
      if (!(expectedHash.Length <= 0 || this.IsRoutedFile()))
      {
        if (!ByteBuffer2.C(expectedHash, this.incomingRecord.GetDataBytes()))
        {
          throw new EdiException(682, "Received hash did not match original hash.");
        }
        SmimeProcessor2 verifier = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
        verifier.setAppendFlag(false);
        verifier.setInputBytes(signature);
        verifier.D(this.receiptSignerCertificate);
        verifier.G();
      }
      if (!this.IsRoutedFile())
      {
        string reasonText = OftpHelpers.D(this.incomingRecord.GetReasonCode());
        this.RaiseError(671, reasonText);
      }
    }

    /// <summary>
    /// Decodes a 70 packet. The reason is in bytes 1 and 2; at version 3, when the packet is longer
    /// than 6 bytes, a 3-digit text length sits in bytes 3 to 5 and the text starts at byte 6.
    /// Every known reason throws: 3, 4 and 9 use codes 675, 677 and 201, and the rest use 671. An
    /// unknown reason only clears receiving and returns. Example: reason 04 with text "bad" gives
    /// "Invalid client password. (bad)" under 677.
    /// </summary>
    private void ProcessEndSession()
    {
      int reason = int.Parse(StringUtil.EV(this.packetData, 1, 2));
      string message = "";
      switch (reason)
      {
        case 1:
          message += "Command not recognized.";
          break;
        case 2:
          message += "Protocol violation.";
          break;
        case 3:
          message += "Invalid client SSID code.";
          break;
        case 4:
          message += "Invalid client password.";
          break;
        case 5:
          message += "Local site emergency close down.";
          break;
        case 6:
          message += "Command contained invalid data.";
          break;
        case 7:
          message += "Exchange Buffer size error.";
          break;
        case 8:
          message += "Resources not available.";
          break;
        case 9:
          message += "Timeout.";
          break;
        case 10:
          message += "Mode or capabilities incompatible.";
          break;
        case 11:
          message += "Invalid challenge response.";
          break;
        case 12:
          message += "Secure authentication requirements incompatible";
          break;
        case 99:
          message += "Unspecified OFTP protocol error.";
          break;
      }
      if (this.protocolVersion == 3 && this.packetData.Length > 6)
      {
        int textLength = int.Parse(StringUtil.EV(this.packetData, 3, 3));
        string text = StringUtil.EV(this.packetData, 6, textLength);
        if (text.Length > 0)
        {
          message = message + " (" + text + ")";
        }
      }
      switch (reason)
      {
        case 1:
          throw new EdiException(671, message);
        case 2:
          throw new EdiException(671, message);
        case 3:
          throw new EdiException(675, message);
        case 4:
          throw new EdiException(677, message);
        case 5:
          throw new EdiException(671, message);
        case 6:
          throw new EdiException(671, message);
        case 7:
          throw new EdiException(671, message);
        case 8:
          throw new EdiException(671, message);
        case 9:
          throw new EdiException(201, message);
        case 10:
          throw new EdiException(671, message);
        case 11:
          throw new EdiException(671, message);
        case 12:
          throw new EdiException(671, message);
        case 99:
          throw new EdiException(671, message);
        default:
          this.receiving = false;
          return;
      }
    }

    /// <summary>
    /// Always throws. The message starts with "[EFNA:" and the reason number, adds OftpHelpers.p's
    /// text and, at version 3, any partner text. receiving is cleared first so ReceiveFiles stops
    /// waiting.
    /// </summary>
    private void ProcessEndFileNegative()
    {
      int reason = int.Parse(StringUtil.EV(this.packetData, 1, 2));
      string message = string.Concat("[EFNA:", reason, "] ");
      message += OftpHelpers.p(reason);
      if (this.protocolVersion == 3 && this.packetData.Length > 6)
      {
        int textLength = int.Parse(StringUtil.EV(this.packetData, 3, 3));
        string text = StringUtil.EV(this.packetData, 6, textLength);
        if (text.Length > 0)
        {
          message = message + " (" + text + ")";
        }
      }
      this.receiving = false;
      throw new EdiException(671, message);
    }

    /// <summary>
    /// Only the low six bits hold the length; the two high bits are the flags set by
    /// BuildSubrecordHeader. A header byte of 133 gives 5.
    /// </summary>
    private static int GetSubrecordLength(byte[] header)
    {
      int length = header[0] & 63;
      return length;
    }

    /// <summary>
    /// Walks the subrecords of a 68 packet after its command byte. Each header byte gives the
    /// length of the bytes that follow; those bytes are hashed when a signed receipt is expected
    /// and then passed to WriteReceivedData. When receivedCreditCount reaches CreditCount, a "C"
    /// packet with two reserved characters is sent and the count restarts, which lets the sender
    /// continue.
    /// </summary>
    private void ProcessDataPacket()
    {
      // This check runs only before a sink exists. With overwrite off and FileLocator.o() holding
      // for a named target, the transfer stops with EdiException 681.
      if (this.outputStream == null && this.ebg == null)
      {
        if (!this.overwrite && this.receivedFileNames[0].Length > 0 && new FileLocator(this.receivedFileNames[0]).o())
        {
          throw new EdiException(681, "Local file exists and overwrite is set to false.");
        }
      }
      this.receivedCreditCount++;
      int offset = 1;
      while (offset < this.packetData.Length)
      {
        int length = GetSubrecordLength(StringUtil.V(this.packetData, offset, 1));
        offset++;
        if (this.IsSignedReceiptRequested() && !this.IsRoutedFile())
        {
          this.incomingHeader.ProcessCipherData(StringUtil.V(this.packetData, offset, length));
        }
        this.WriteReceivedData(this.packetData, offset, length);
        offset += length;
        // Records are counted per subrecord only for formats 2 and 3 sent without security or
        // compression.
        if (!this.IsSecurityEnabled() && !this.IsCompressionEnabled() && (this.recordFormat == 2 || this.recordFormat == 3))
        {
          this.recordCount++;
        }
      }
      if (this.receivedCreditCount >= this.GetCreditCount())
      {
        try
        {
          PacketBuffer packet = new PacketBuffer(true);
          packet.WriteString("C");
          packet.WriteFixedString("", 2, "Reserved");
          packet.WriteLengthHeader();
          this.SendPacket(packet.GetBuffer());
          this.receivedCreditCount = 0;
        }
        catch (Exception ex)
        {
          throw new EdiException(678, "Error sending packet: " + EdiException.G(ex));
        }
      }
    }

    /// <summary>
    /// Completes a received file. It finalizes the receipt hash, passes the sink to ZL, and decodes
    /// the .tmp file into the final name when one was used. acceptFile is reset to true before the
    /// listener sees it, so only the listener's answer in accepted[0] can refuse the file. Setting
    /// fileCompleted and clearing receiving ends the wait loop in ReceiveFiles.
    /// </summary>
    private void ProcessEndFile()
    {
      if (this.IsSignedReceiptRequested() && !this.IsRoutedFile())
      {
        this.incomingHeader.FinalizeCipherOutput();
      }
      try
      {
        if (this.outputStream != null)
        {
          this.outputStream.ZL();
        }
        else if (this.ebg != null && this.dzd)
        {
          this.ebg.ZL();
        }
        this.outputStream = null;
        if (this.tempReceivePath.Length > 0)
        {
          this.DecodeFile(this.receivedFileNames[0], this.tempReceivePath);
        }
      }
      catch (Exception ex)
      {
        this.RaiseError(679, "Error closing file: " + EdiException.G(ex));
        throw new EdiException(679, "Error closing file: " + EdiException.G(ex));
      }
      this.acceptFile = true;
      bool[] accepted = new bool[1];
      accepted[0] = this.acceptFile;
      this.RaiseFileTransfer(1, this.receivedFileNames[0], this.incomingHeader.GetVirtualFileName(), this.incomingHeader.GetFormattedDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), this.outgoingRecord.GetReasonCode(), this.outgoingRecord.GetReasonText(), this.totalReceived, this.incomingHeader.GetPayloadText(), accepted);
      this.acceptFile = accepted[0];
      // RaiseStatusCode fires only when the header reports an unknown name code and the file is
      // addressed to the session SSID.
      if (this.incomingHeader.HasUnknownNameCode() && this.incomingHeader.GetDestination().Equals(this.localExchange.GetRemoteSsidCode()))
      {
        this.RaiseStatusCode(this.receivedFileNames[0], this.incomingHeader.GetNameCode());
      }
      this.fileCompleted = true;
      this.receiving = false;
      CollectionUtil.V(this.dxr);
    }

    /// <summary>
    /// Reverses the sending stages: decrypt, decompress, verify. Each stage writes a new file from
    /// OftpHelpers.k and, on success, moves currentPath to it. The first failing stage sets reason
    /// 33, 32 or 31 on outgoingRecord (only if none is set), raises error 671 and skips the
    /// remaining stages. With security or compression, a failure discards the current file when
    /// deleteOnError holds, and success moves it to fileName, throwing 679 if the move fails.
    /// Returns fileName in both cases.
    /// </summary>
    private string DecodeFile(string fileName, string currentPath)
    {
      FileInputSource input = null;
      FileOutputStream output = null;
      bool failed = false;
      string decryptedPath = "";
      string decompressedPath = "";
      string verifiedPath = "";
      try
      {
        if (this.IsEncryptionEnabled())
        {
          try
          {
            try
            {
              decryptedPath = OftpHelpers.k(this.tempPath, fileName + ".decrypted", this.dxr);
              SmimeProcessor2 decryptor = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
              decryptor.p(this.decryptCertificate);
              decryptor.V(this.privateKeyCertificate);
              decryptor.setInputFileName(currentPath);
              decryptor.setOutputFileName(decryptedPath);
              decryptor.Q();
              new FileLocator(currentPath).u();
              currentPath = decryptedPath;
            }
            catch (Exception ex)
            {
              this.outgoingRecord.SetReasonCodeIfEmpty(33);
              this.outgoingRecord.SetReasonTextIfEmpty(OftpHelpers.D(33));
              this.RaiseError(671, string.Concat(33, ":", OftpHelpers.D(33), " (", EdiException.G(ex), ")"));
              failed = true;
            }
          }
          finally
          {
            // A stage that did not advance currentPath hands its own output path to OftpHelpers.w.
            if (!currentPath.Equals(decryptedPath))
            {
              OftpHelpers.w(decryptedPath);
            }
          }
        }
        if (!failed && this.IsCompressionEnabled())
        {
          try
          {
            try
            {
              decompressedPath = OftpHelpers.k(this.tempPath, fileName + ".decompressed", this.dxr);
              input = new FileInputSource(currentPath);
              output = new FileOutputStream(decompressedPath);
              SignedDataDecoder decoder = new SignedDataDecoder(null, this.dxr, output, true);
              decoder.TA(this.EM());
              decoder.j(false);
              decoder.AQ(false);
              decoder.w("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
              input.ZL();
              input = null;
              output.ZL();
              output = null;
              new FileLocator(currentPath).u();
              currentPath = decompressedPath;
            }
            catch (Exception ex)
            {
              this.outgoingRecord.SetReasonCodeIfEmpty(32);
              this.outgoingRecord.SetReasonTextIfEmpty(OftpHelpers.D(32));
              this.RaiseError(671, string.Concat(32, ":", OftpHelpers.D(32), " (", EdiException.G(ex), ")"));
              failed = true;
            }
          }
          finally
          {
            if (input != null)
            {
              try
              {
                input.ZL();
                input = null;
              }
              catch (IOException)
              {
              }
            }
            if (output != null)
            {
              try
              {
                output.ZL();
                output = null;
              }
              catch (IOException)
              {
              }
            }
            if (!currentPath.Equals(decompressedPath))
            {
              OftpHelpers.w(decompressedPath);
            }
          }
        }
        if (!failed && this.IsSigningEnabled())
        {
          try
          {
            try
            {
              verifiedPath = OftpHelpers.k(this.tempPath, fileName + ".verified", this.dxr);
              input = new FileInputSource(currentPath);
              output = new FileOutputStream(verifiedPath);
              SmimeProcessor2 verifier = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
              if (this.extraSignerCertificate != null)
              {
                verifier.X().Add(this.extraSignerCertificate);
              }
              if (this.signerCertificate != null)
              {
                verifier.X().Add(this.signerCertificate);
              }
              verifier.G(input);
              verifier.u(output);
              verifier.G();
              input.ZL();
              input = null;
              output.ZL();
              output = null;
              new FileLocator(currentPath).u();
              currentPath = verifiedPath;
            }
            catch (Exception ex)
            {
              this.outgoingRecord.SetReasonCodeIfEmpty(31);
              this.outgoingRecord.SetReasonTextIfEmpty(OftpHelpers.D(31));
              this.RaiseError(671, string.Concat(31, ":", OftpHelpers.D(31), " (", EdiException.G(ex), ")"));
              failed = true;
            }
          }
          finally
          {
            if (input != null)
            {
              try
              {
                input.ZL();
                input = null;
              }
              catch (IOException)
              {
              }
            }
            if (output != null)
            {
              try
              {
                output.ZL();
                output = null;
              }
              catch (IOException)
              {
              }
            }
            if (!currentPath.Equals(verifiedPath))
            {
              OftpHelpers.w(verifiedPath);
            }
          }
        }
        if (this.IsSecurityEnabled() || this.IsCompressionEnabled())
        {
          if (failed)
          {
            if (this.deleteOnError)
            {
              new FileLocator(currentPath).u();
            }
          }
          else
          {
            if (this.overwrite)
            {
              new FileLocator(fileName).u();
            }
            if (!CollectionUtil.p(currentPath, fileName))
            {
              string message = "Error processing file: Failed to move the result file from '" + currentPath + "' to '" + fileName + "'.";
              this.RaiseError(679, message);
              throw new EdiException(679, message);
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.RaiseError(679, "Error processing file: " + EdiException.G(ex));
        throw new EdiException(679, "Error processing file: " + EdiException.G(ex));
      }
      return fileName;
    }

    /// <summary>
    /// Writes one subrecord and chooses the sink on the first call. With ebg set, the sink is a
    /// WrappingStream around a SignedDataDecoder that decrypts, decompresses or verifies only for
    /// non-routed files with the matching setting. Otherwise it is a file, a .tmp path kept in
    /// tempReceivePath for DecodeFile when security or compression applies and the file is not
    /// routed. Without either sink, the bytes are only reported to the listener.
    /// </summary>
    private void WriteReceivedData(byte[] data, int offset, int length)
    {
      try
      {
        if (this.outputStream == null && this.ebg != null)
        {
          SignedDataDecoder decoder = new SignedDataDecoder(new SmimeLogAdapter(this), this.dxr, this.ebg);
          decoder.TA(this.EM());
          decoder.j(!this.IsRoutedFile() && this.IsEncryptionEnabled());
          decoder.Au(!this.IsRoutedFile() && this.IsCompressionEnabled());
          decoder.AQ(!this.IsRoutedFile() && this.IsSigningEnabled());
          decoder.o(this.decryptCertificate);
          decoder.D(this.privateKeyCertificate);
          if (this.extraSignerCertificate != null)
          {
            decoder.xu(this.extraSignerCertificate);
          }
          if (this.signerCertificate != null)
          {
            decoder.xu(this.signerCertificate);
          }
          decoder.Ao(false);
          this.outputStream = new WrappingStream(decoder, this.dzd);
        }
        if (this.outputStream == null && this.receivedFileNames[0].Length > 0)
        {
          // The byte total restarts only when a new file is opened.
          this.totalReceived = 0;
          string path = this.receivedFileNames[0];
          if ((this.IsSecurityEnabled() || this.IsCompressionEnabled()) && !this.IsRoutedFile())
          {
            path = OftpHelpers.k(this.tempPath, path + ".tmp", this.dxr);
            this.tempReceivePath = path;
          }
          else
          {
            this.tempReceivePath = "";
          }
          this.outputStream = new FileOutputStream(path);
        }
        this.totalReceived += length;
        string reportedName = (this.tempReceivePath.Length > 0) ? this.tempReceivePath : this.receivedFileNames[0];
        this.RaiseFileData(1, reportedName, this.incomingHeader.GetVirtualFileName(), this.incomingHeader.GetFormattedDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), this.totalReceived, StringUtil.V(data, offset, length));
        if (this.outputStream != null)
        {
          this.outputStream.MA(data, offset, length);
        }
      }
      catch (Exception ex)
      {
        this.RaiseError(679, "Error writing data to file: " + EdiException.G(ex));
        throw new EdiException(679, "Error writing data to file: " + EdiException.G(ex));
      }
    }

    /// <summary>
    /// Frames incoming bytes: state 0 gathers the 4-byte header and state 1 the body. A header
    /// announcing 10 bytes gets a 6-byte body array. A header announcing exactly 4 has no body, and
    /// the next header read starts at once. Any exception goes to Tn, and CollectionUtil.V(dxr)
    /// runs in every case.
    /// </summary>
    public override void OnDataReceived(byte[] data, bool last)
    {
      try
      {
        switch (this.readState)
        {
          case 0:
            ArrayUtil.xL(data, 0, this.headerBytes, this.headerOffset, data.Length);
            this.headerOffset += data.Length;
            if (this.headerOffset < this.headerBytes.Length)
            {
              this.Uj(this.headerBytes.Length - this.headerOffset);
            }
            else
            {
              int packetLength = StringUtil.G(this.headerBytes, 1, 3);
              if (packetLength - this.headerOffset == 0)
              {
                this.Uj(4);
                this.headerOffset = 0;
              }
              else
              {
                this.packetData = new byte[packetLength - this.headerOffset];
                this.Uj(packetLength - this.headerOffset);
                this.packetOffset = 0;
                this.readState = 1;
              }
            }
            break;
          case 1:
            ArrayUtil.xL(data, 0, this.packetData, this.packetOffset, data.Length);
            this.packetOffset += data.Length;
            if (this.packetOffset < this.packetData.Length)
            {
              this.Uj(this.packetData.Length - this.packetOffset);
            }
            else
            {
              // The order matters. Data is written before logging, 84 is handled after logging so
              // the end-of-file state is recorded first, and waitingForResponse is cleared after
              // both, so a waiting caller sees their effects. A 70 while sessionActive holds is
              // closed and decoded here directly.
              if (this.packetData[0] == 68)
              {
                this.ProcessDataPacket();
              }
              this.Uj(4);
              this.readState = 0;
              this.LogPacket(1, this.packetData);
              if (this.packetData[0] == 84)
              {
                this.ProcessEndFile();
              }
              this.headerOffset = 0;
              this.waitingForResponse = false;
              if (this.sessionActive && this.packetData[0] == 70)
              {
                this.CloseSession();
                this.ProcessEndSession();
              }
            }
            break;
        }
      }
      catch (Exception ex)
      {
        this.Tn(ex is EdiException ? (EdiException)ex : new EdiException(ex));
      }
      CollectionUtil.V(this.dxr);
    }

    /// <summary>
    /// Passes any open receive sink, or ebg when dzd holds, to ZL and ignores errors, so the base
    /// class always receives the disconnect.
    /// </summary>
    public override void OnDisconnected(int code, string description)
    {
      if (this.outputStream != null)
      {
        try
        {
          this.outputStream.ZL();
        }
        catch (Exception)
        {
        }
        this.outputStream = null;
      }
      else if (this.ebg != null && this.dzd)
      {
        try
        {
          this.ebg.ZL();
        }
        catch (Exception)
        {
        }
      }
      base.OnDisconnected(code, description);
    }

    /// <summary>
    /// Updates sessionState from the command byte, raises errors for 51, 53 and incoming 78, then
    /// reports the packet. Outgoing buffers carry the 4-byte header, so their command byte is at
    /// index 4; incoming ones are logged with headerBytes in front. Unlisted command bytes return
    /// early without logging. For 82 it flips the speaker flag, so turn tracking depends on every
    /// packet passing through here.
    /// </summary>
    private void LogPacket(int direction, byte[] packet)
    {
      int packetType = (direction == 0) ? packet[4] : packet[0];
      bool incoming = (direction == 1);
      switch (packetType)
      {
        case 73:
          this.sessionState = 1;
          break;
        case 88:
          if (incoming)
          {
            this.sessionState = 2;
          }
          break;
        case 72:
          this.sessionState = 3;
          break;
        case 50:
          this.sessionState = 4;
          break;
        case 51:
          this.sessionState = 9;
          this.RaiseError(687, "File was not accepted by the destination.");
          break;
        case 68:
          break;
        case 67:
          break;
        case 84:
          this.sessionState = 5;
          break;
        case 52:
          this.sessionState = 6;
          break;
        case 53:
          this.sessionState = 6;
          this.RaiseError(687, "File was not successfully received by the destination.");
          break;
        case 70:
          this.sessionState = 8;
          break;
        case 82:
          break;
        case 69:
          this.sessionState = 7;
          break;
        case 78:
          this.sessionState = 7;
          if (incoming)
          {
            this.RaiseError(687, "The file was not processed successfully by the destination.");
          }
          break;
        case 80:
          break;
        case 74:
          break;
        case 65:
          break;
        case 83:
          break;
        default:
          return;
      }
      byte[] logData = packet;
      if (direction == 1)
      {
        logData = new byte[packet.Length + this.headerBytes.Length];
        ArrayUtil.xL(this.headerBytes, 0, logData, 0, this.headerBytes.Length);
        ArrayUtil.xL(packet, 0, logData, this.headerBytes.Length, packet.Length);
      }
      // For 88 packets, when ET() holds, a masked copy is what gets logged.
      if (this.ET() && packetType == 88)
      {
        logData = MaskHeaderBytes(logData);
      }
      if (this.friendlyLogFormat)
      {
        logData = ProcessPayload(logData);
      }
      string typeName = OftpHelpers.r(packetType);
      this.RaiseBlockData(direction, logData, packetType, typeName);
      // At EI() level 1 a one-line summary is logged, and at level 3 a dump as well. The dump
      // always goes through ProcessPayload exactly once, whether or not friendlyLogFormat already
      // applied it.
      if (this.EI() >= 1)
      {
        object[] parts = new object[4];
        parts[0] = ((direction == 1) ? "Incoming [" : "Outgoing [");
        parts[1] = packetType;
        parts[2] = "] ";
        parts[3] = typeName;
        this.RaiseLog(1, string.Concat(parts), "OFTP");
      }
      if (this.EI() >= 3)
      {
        string dump = this.friendlyLogFormat ? StringUtil.kJ(logData) : StringUtil.kJ(ProcessPayload(logData));
        this.RaiseLog(1, dump, "OFTP");
      }
      if (packetType == 82)
      {
        this.ToggleSpeaker();
      }
    }

    /// <summary>
    /// RaiseFileInfo, RaiseError, RaiseFileTransfer and RaiseFileData forward only when dxo is null
    /// and a listener exists. The methods after them check only the listener, so status codes, file
    /// offers, block data and log lines reach it even when dxo is set.
    /// </summary>
    public void RaiseFileInfo(string virtualFile, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hashes, string signature, int direction)
    {
      if (this.dxo == null && this.listener != null)
      {
        this.listener.f(virtualFile, dateTime, destination, originator, creator, reasonCode, reasonText, hashes, signature, direction);
      }
    }

    public override void RaiseError(int code, string description)
    {
      if (this.dxo == null && this.listener != null)
      {
        this.listener.dc(code, description);
      }
    }

    public void RaiseFileTransfer(int direction, string localFile, string virtualFile, string dateTime, string destination, string originator, int reasonCode, string reasonText, long bytesTransferred, string payload, bool[] accepted)
    {
      if (this.dxo == null && this.listener != null)
      {
        this.listener.M(direction, localFile, virtualFile, dateTime, destination, originator, reasonCode, reasonText, bytesTransferred, payload, accepted);
      }
    }

    public void RaiseFileReceive(int direction, string[] localFiles, string virtualFile, string dateTime, string destination, string originator)
    {
      if (this.dxo == null && this.listener != null)
      {
        this.listener.Ys(direction, localFiles, virtualFile, dateTime, destination, originator);
      }
    }

    public void RaiseFileData(int direction, string localFile, string virtualFile, string dateTime, string destination, string originator, long bytesTransferred, byte[] data)
    {
      if (this.dxo == null && this.listener != null)
      {
        this.listener.q(direction, localFile, virtualFile, dateTime, destination, originator, bytesTransferred, data);
      }
    }

    public void RaiseStatusCode(string localFile, int code)
    {
      if (this.listener != null)
      {
        this.listener.dh(localFile, code);
      }
    }

    public void RaiseFileOffer(string virtualFile, string dateTime, string destination, string originator, bool[] accept, string[] localFiles, bool[] overwriteFile, int[] reasonCode, string[] reasonText)
    {
      if (this.listener != null)
      {
        this.listener.q(virtualFile, dateTime, destination, originator, accept, localFiles, overwriteFile, reasonCode, reasonText);
      }
    }

    public void RaiseBlockData(int direction, byte[] data, int packetType, string typeName)
    {
      if (this.listener != null)
      {
        this.listener.ME(direction, data, packetType, typeName);
      }
    }

    public override void RaiseLog(int level, string message, string logType)
    {
      if (this.listener != null)
      {
        this.listener.LE(level, message, logType);
      }
    }

    /// <summary>
    /// Returns a copy with the 8 bytes from offset 31 set to 42; the input is left unchanged. The
    /// input must be at least 39 bytes long.
    /// </summary>
    public static byte[] MaskHeaderBytes(byte[] data)
    {
      byte[] masked = new byte[data.Length];
      ArrayUtil.xL(data, 0, masked, 0, masked.Length);
      for (int index = 0; index < 8; index++)
      {
        masked[31 + index] = 42;
      }
      return masked;
    }

    /// <summary>
    /// Runs the bytes through TextBuilder.Gv and returns the result of m; the friendly log format
    /// and the level-3 dump use it.
    /// </summary>
    public static byte[] ProcessPayload(byte[] data)
    {
      TextBuilder builder = new TextBuilder();
      builder.Gv(data);
      return builder.m();
    }
  }
}
