/*
 * Runs one side of a session on a socket owned by BaseConnection. Outgoing commands are framed
 * with PacketBuilder, and incoming packets are rebuilt in OnDataReceived and dispatched on their
 * first byte. Public calls such as StartSession, StartSendingFile, QueueOutgoingFile and the
 * receive loops go through HandleEvent, which locks syncRoot, sends a command and then spins in
 * WaitForResponse until OnDataReceived clears waitingForResponse. Outgoing files can be signed,
 * compressed and encrypted into temporary files and are then cut into subrecords of at most 63
 * bytes under a credit window; incoming data goes to a file or a decoding stream and is decoded in
 * reverse order at end of file. The speaker role flips whenever a command 82 packet is logged in
 * either direction, and results reach the SessionListener2 owner, whose progress callbacks stay
 * silent once an error is pending.
 */
namespace Archiving
{
    /// <summary>
    /// All per-session state lives in the fields below, which ResetState restores. Socket callbacks
    /// (OnDataReceived, OnDisconnect) write the same flags that the caller's spin loops in
    /// WaitForResponse, ReceiveFiles and RunFileSendLoop poll, so those flags are the handshake
    /// between the two sides.
    /// </summary>
    internal sealed class OftpSession : BaseConnection
    {
        /// <summary>
        /// Payload of the last complete incoming packet with its 4-byte header stripped; packet[0]
        /// is the command byte that every handler switches on. A new array is created for each
        /// packet, so handlers always read the most recent reply.
        /// </summary>
        private byte[] packet = AuthenticatorBase.EmptyBytes;
        /// <summary>
        /// Collects the 4 header bytes of the incoming packet; OnDataReceived reads the total
        /// packet length, header included, from bytes 1 to 3.
        /// </summary>
        private byte[] header = new byte[4];
        private int packetOffset = 0;
        private int headerOffset = 0;
        /// <summary>
        /// 0 while header bytes are being collected and 1 while the payload is; OnDataReceived
        /// moves between the two states.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// Event being run by HandleEvent. It is saved before and restored after each call, so a
        /// nested event such as the implicit event 2 does not leave it changed.
        /// </summary>
        private int currentEvent = 0;
        /// <summary>
        /// Selects the local certificate slot that GetCertificateForRole and SetCertificateForRole
        /// address: 0 (all four main slots on set), 1 authentication, 2 decryption, 3 file signing,
        /// 4 receipt signing, 10 additional decryption. Any other value addresses nothing.
        /// </summary>
        private int certificateRole = 0;
        /// <summary>
        /// 0 selects 3DES and 1 selects AESCBC256 wherever a CmsEncoder is set up for encryption;
        /// BuildOutgoingHeader also uses it to pick the cipher suite.
        /// </summary>
        private int encryptionAlgorithm = 0;
        /// <summary>
        /// 0, 1 or 2 for SHA1, SHA256 or SHA512, limited to that range by SetReceiptHashAlgorithm;
        /// BuildOutgoingHeader combines it with encryptionAlgorithm into the cipher suite number.
        /// </summary>
        private int receiptHashAlgorithm = 0;
        /// <summary>
        /// Selects the peer certificate slot for GetRecipientCertificate and
        /// SetRecipientCertificate: 0 (all four main slots on set), 1 authentication, 2 encryption,
        /// 3 verification, 4 receipt verification, 10 additional encryption, 11 additional
        /// verification.
        /// </summary>
        private int recipientCertificateType = 0;
        /// <summary>
        /// 1 encrypts, 2 signs and 3 does both; 0 does neither. It only takes effect at protocol
        /// version 3 (see UseFileSigning and UseFileEncryption). When receiving at version 3,
        /// HandleStartFile overwrites it from the incoming header so decoding matches the sender.
        /// </summary>
        private int fileSecurityLevel = 0;
        /// <summary>
        /// Compared against 2 and 3 throughout to choose field widths and optional features.
        /// HandleStartSessionResponse replaces it with the peer's version.
        /// </summary>
        private int protocolVersion = 3;
        private int followRedirects = 0;
        /// <summary>
        /// Read and written through GetReceiptRequested and SetReceiptRequested. UseCompression
        /// combines it with version 3 to decide compression on send and on decode, and
        /// HandleStartFile sets it from the incoming header's compression field.
        /// </summary>
        private bool compressFiles = false;
        private bool overwrite = false;
        /// <summary>
        /// A receive loop sets receiving and spins until HandleEndFile, a refused start, a negative
        /// end file or an unlisted end-session reason clears it. fileReceived then tells the loop
        /// whether a whole file arrived or whether it should stop.
        /// </summary>
        private bool receiving = false;
        private bool fileReceived = false;
        private bool signedReceipt = false;
        /// <summary>
        /// Set by WaitForResponse and cleared by OnDataReceived after every complete packet, so any
        /// incoming packet ends a wait, whatever its command.
        /// </summary>
        private bool waitingForResponse = false;
        /// <summary>
        /// Set when a send or receive event starts and cleared when an event fails. While it is
        /// true, OnDataReceived itself answers an incoming command 70 by disconnecting and calling
        /// HandleEndSession.
        /// </summary>
        private bool transferActive = false;
        /// <summary>
        /// Whether this side currently holds the turn to send commands. LogPacket toggles it on
        /// every command 82, event 21 spins until it is true, and connecting in event 2 makes this
        /// side the speaker.
        /// </summary>
        private bool isSpeaker = true;
        private bool friendlyLogFormat = true;
        /// <summary>
        /// When decoding a received file fails, the intermediate output is deleted if this is true
        /// and left on disk if it is false.
        /// </summary>
        private bool deleteOnError = true;
        private bool sendCdAfterEfpa = false;
        /// <summary>
        /// Decides whether CheckCertificate throws error 690 for a certificate that fails
        /// validation or only reports it through NotifyError.
        /// </summary>
        private bool failOnUntrustedCert = true;
        /// <summary>
        /// Answer sent as Y or N in the command 52 packet. HandleEndFile resets it to true before
        /// the listener may change it, and the receive loops only send an end response when it
        /// stays true.
        /// </summary>
        private bool acceptFile = true;
        /// <summary>
        /// When true, event 21 also raises FireEndResponse for the response this side sends, with
        /// direction 1.
        /// </summary>
        private bool fireEndResponseOnSend = true;
        private bool disconnectAfterEndSession = true;
        private bool enforceProtocolVersion = false;
        /// <summary>
        /// When false, IsRouted always returns false, so every file is encoded, hashed and checked
        /// locally whatever its destination.
        /// </summary>
        private bool allowRouting = true;
        /// <summary>
        /// When true, HandleStartFile copies the incoming destination and originator into
        /// destinationCode and sfidCode instead of checking them.
        /// </summary>
        private bool acceptAnySfidCode = false;
        private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
        private string destinationCode = "";
        private string encodedFileName = "";
        private string processedFile = "";
        private string sfidCode = "";
        private string tempPath = "";
        /// <summary>
        /// Source handed to TrustListImporter. While it still holds this initial value, both
        /// TryValidate methods refuse to run, so it has to be changed through the TrustedCertsData
        /// setting and ImportTrustedCerts has to be called first.
        /// </summary>
        private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
        private string receivePath = ".";
        /// <summary>
        /// Has one element so the listener in NotifyFileHeader can replace the target path through
        /// the array. Element 0 is empty when data goes to downloadStream or when receivePath is
        /// empty.
        /// </summary>
        private string[] receivedFileNames = new string[1];
        /// <summary>
        /// Non-empty only when incoming data was written to a temporary file that HandleEndFile
        /// must decode into receivedFileNames[0].
        /// </summary>
        private string tempReceiveFile = "";
        private string fileDescription = "";
        private string sendFilePath = "";
        private string virtualFileName = "";
        /// <summary>
        /// Data packets received since the last credit packet went out. It is reset after each
        /// credit packet and when a new file is accepted.
        /// </summary>
        private int creditCounter = 0;
        private int maxRecordSize = 0;
        /// <summary>
        /// On send, the number of records completed by SendFileData and reported in command 84; on
        /// receive, the count of subrecords for record formats 2 and 3.
        /// </summary>
        private int recordCount = 0;
        private int restartPosition = 0;
        /// <summary>
        /// 0 to 3, written as U, T, F and V by the SFIDFormat setting. It is sent as 0 whenever the
        /// payload is encoded, and HandleStartFile copies it from the incoming header.
        /// </summary>
        private int recordFormat = 0;
        private long bytesSent = 0L;
        private long bytesReceived = 0L;
        /// <summary>
        /// Sink for received data. WriteReceivedData opens it on the first subrecord of a file, and
        /// HandleEndFile or OnDisconnect closes it and sets it back to null.
        /// </summary>
        private NativeStream outputStream = null;
        private KeyMaterial decryptionCert = null;
        private KeyMaterial additionalDecryptionCert = null;
        private KeyMaterial receiptSigningCert = null;
        private KeyMaterial fileSigningCert = null;
        private KeyMaterial authenticationCert = null;
        private KeyMaterial encryptionCert = null;
        private KeyMaterial verificationCert = null;
        private KeyMaterial receiptVerificationCert = null;
        private KeyMaterial recipientAuthCert = null;
        private KeyMaterial additionalEncryptionCert = null;
        private KeyMaterial additionalVerificationCert = null;
        private DateFormatter fileDateTime = null;
        private string sendingFileDateTime = "";
        /// <summary>
        /// The outgoing start-file header built by BuildOutgoingHeader and sent as command 72. The
        /// incoming one is parsed in HandleStartFile. Each also keeps the running file hash when
        /// signed receipts are in use.
        /// </summary>
        private SendInfo outgoingHeader = new SendInfo();
        private SendInfo incomingHeader = new SendInfo();
        /// <summary>
        /// Local and peer start-session parameters: SSID, password, credit window, buffer size,
        /// version, restart and secure-authentication flags. The local one is written in command 88
        /// and the peer one is parsed from its reply.
        /// </summary>
        private SessionInfo localSession = new SessionInfo();
        private SessionInfo remoteSession = new SessionInfo();
        /// <summary>
        /// End-response records. The outgoing one is written as command 69 or 78; the incoming one
        /// is parsed by HandleEndResponse or HandleNegativeEndResponse.
        /// </summary>
        private VirtualFile outgoingResponse = new VirtualFile();
        private VirtualFile incomingResponse = new VirtualFile();
        /// <summary>
        /// Reason for the next command 70 packet. SendCommand resets it right after writing, so a
        /// reason set for one end-session is not reused by the next.
        /// </summary>
        private ErrorLog endSession = new ErrorLog();
        private ObjectList trustedCerts = new ObjectList();
        private string localSsid = "";
        private string localPassword = "";
        /// <summary>
        /// Phase number kept by LogPacket: 1 after command 73, 2 after an incoming 88, 3 start
        /// file, 4 start accepted, 5 end file, 6 end-file answer, 7 end response, 8 end session, 9
        /// start refused.
        /// </summary>
        private int sessionPhase = 0;
        private int exchangeCertStoreType = 8;
        private string exchangeCertSubject = "*";
        private string receivedFileNameFormat = "%VirtualFileName%";
        private bool retry = false;
        /// <summary>
        /// Two-character reason sent in a command 51 refusal. HandleStartFile sets it, and an empty
        /// value means the file is accepted.
        /// </summary>
        private string answerReasonCode = "";
        private string answerReasonText = "";
        private bool allowRetry = false;
        /// <summary>
        /// Index for HashAlgorithmName used when signing files; 1 gives SHA256.
        /// </summary>
        private int fileHashAlgorithm = 1;
        /// <summary>
        /// Set only when the owner implements SessionListener2. While it is null, every Notify
        /// method does nothing.
        /// </summary>
        private SessionListener2 listener = null;

        /// <summary>
        /// The owner becomes the listener only when it implements SessionListener2. ResetState then
        /// applies all defaults, including the base connection's remote port and start mode, before
        /// the object is used.
        /// </summary>
        public OftpSession(object owner, object config) : base(owner, config)
        {
            if (owner is SessionListener2)
            {
                listener = (SessionListener2)owner;
            }
            ResetState();
        }

        /// <summary>
        /// An owner that does not implement SessionListener2 leaves the previous listener in place
        /// while the base class still takes the new owner.
        /// </summary>
        public override void SetOwner(object owner)
        {
            if (owner is SessionListener2)
            {
                listener = (SessionListener2)owner;
            }
            base.SetOwner(owner);
        }

        /// <summary>
        /// Roles 0 and 1 both return the authentication certificate. Any unlisted role returns
        /// null, which TryValidateSigningCert reports as error 689.
        /// </summary>
        public KeyMaterial GetCertificateForRole()
        {
            switch (certificateRole)
            {
                case 0:
                case 1:
                    return authenticationCert;
                case 2:
                    return decryptionCert;
                case 3:
                    return fileSigningCert;
                case 4:
                    return receiptSigningCert;
                case 10:
                    return additionalDecryptionCert;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Role 0 puts the same certificate into the authentication, decryption, file signing and
        /// receipt signing slots and clears the additional decryption slot. Other listed roles set
        /// a single slot, and unlisted roles change nothing.
        /// </summary>
        public void SetCertificateForRole(KeyMaterial cert)
        {
            switch (certificateRole)
            {
                case 0:
                    authenticationCert = decryptionCert = fileSigningCert = receiptSigningCert = cert;
                    additionalDecryptionCert = null;
                    break;
                case 1:
                    authenticationCert = cert;
                    break;
                case 2:
                    decryptionCert = cert;
                    break;
                case 3:
                    fileSigningCert = cert;
                    break;
                case 4:
                    receiptSigningCert = cert;
                    break;
                case 10:
                    additionalDecryptionCert = cert;
                    break;
            }
        }

        public int GetCertificateRole()
        {
            return certificateRole;
        }

        public void SetCertificateRole(int value)
        {
            certificateRole = value;
        }

        public string GetSessionPassword()
        {
            return localSession.GetPassword();
        }

        public void SetSessionPassword(string value)
        {
            localSession.SetPassword(value);
        }

        public string GetDestinationCode()
        {
            return destinationCode;
        }

        public void SetDestinationCode(string value)
        {
            destinationCode = value;
        }

        public string GetSessionSsid()
        {
            return localSession.GetSsid();
        }

        public void SetSessionSsid(string value)
        {
            localSession.SetSsid(value);
        }

        /// <summary>
        /// Returns compressFiles, the flag UseCompression reads; the signed-receipt flag is read
        /// through IsReceiptSigned.
        /// </summary>
        public bool GetReceiptRequested()
        {
            return compressFiles;
        }

        public void SetReceiptRequested(bool value)
        {
            compressFiles = value;
        }

        public string GetReceivePath()
        {
            return receivePath;
        }

        /// <summary>
        /// null is stored as an empty path. HandleStartFile then leaves the target name empty, so
        /// incoming data has no file target unless the listener supplies one or a download stream
        /// is set.
        /// </summary>
        public void SetReceivePath(string value)
        {
            if (value == null)
            {
                value = "";
            }
            receivePath = value;
        }

        /// <summary>
        /// Returns encryptionAlgorithm, the value SetEncryptionAlgorithm stores. The file
        /// description text itself is reached only through the FileDescription setting.
        /// </summary>
        public int GetFileDescription()
        {
            return encryptionAlgorithm;
        }

        public void SetEncryptionAlgorithm(int value)
        {
            encryptionAlgorithm = value;
        }

        public int GetReceiptHashAlgorithm()
        {
            return receiptHashAlgorithm;
        }

        /// <summary>
        /// Values outside 0 to 2 are rejected with error 682, which keeps BuildOutgoingHeader's
        /// cipher-suite branches from reaching their own error.
        /// </summary>
        public void SetReceiptHashAlgorithm(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new EdiException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            receiptHashAlgorithm = value;
        }

        public int GetFileHashAlgorithm()
        {
            return fileHashAlgorithm;
        }

        /// <summary>
        /// Same range rule as the receipt hash. The value picks the signature hash passed to
        /// CmsEncoder in EncodeStream.
        /// </summary>
        public void SetFileHashAlgorithm(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new EdiException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            fileHashAlgorithm = value;
        }

        /// <summary>
        /// Turns 0, 1 and 2 into the hash names CmsEncoder is given; any other value yields an
        /// empty name.
        /// </summary>
        private string HashAlgorithmName(int algorithm)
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

        public int GetMaxRecordSize()
        {
            return maxRecordSize;
        }

        public void SetMaxRecordSize(int value)
        {
            maxRecordSize = value;
        }

        public bool GetOverwriteAllowed()
        {
            return overwrite;
        }

        public void SetOverwriteAllowed(bool value)
        {
            overwrite = value;
        }

        /// <summary>
        /// Types 0 and 1 both return the peer authentication certificate. Unlisted types return
        /// null, which TryValidateRecipientCert reports as error 689.
        /// </summary>
        public KeyMaterial GetRecipientCertificate()
        {
            switch (recipientCertificateType)
            {
                case 0:
                case 1:
                    return recipientAuthCert;
                case 2:
                    return encryptionCert;
                case 3:
                    return verificationCert;
                case 4:
                    return receiptVerificationCert;
                case 10:
                    return additionalEncryptionCert;
                case 11:
                    return additionalVerificationCert;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Type 0 puts the same certificate into the authentication, encryption, verification and
        /// receipt-verification slots and clears both additional slots. Other listed types set one
        /// slot, and unlisted types change nothing.
        /// </summary>
        public void SetRecipientCertificate(KeyMaterial cert)
        {
            switch (recipientCertificateType)
            {
                case 0:
                    recipientAuthCert = encryptionCert = verificationCert = receiptVerificationCert = cert;
                    additionalEncryptionCert = null;
                    additionalVerificationCert = null;
                    break;
                case 1:
                    recipientAuthCert = cert;
                    break;
                case 2:
                    encryptionCert = cert;
                    break;
                case 3:
                    verificationCert = cert;
                    break;
                case 4:
                    receiptVerificationCert = cert;
                    break;
                case 11:
                    additionalVerificationCert = cert;
                    break;
                case 10:
                    additionalEncryptionCert = cert;
                    break;
            }
        }

        public int GetRecipientCertificateType()
        {
            return recipientCertificateType;
        }

        public void SetRecipientCertificateType(int value)
        {
            recipientCertificateType = value;
        }

        public bool IsSecureAuthRequired()
        {
            return localSession.IsSecureAuthentication();
        }

        public void SetSecureAuthRequired(bool value)
        {
            localSession.SetSecureAuthentication(value);
        }

        public string GetLocalPassword()
        {
            return localPassword;
        }

        public void SetLocalPassword(string value)
        {
            localPassword = value;
        }

        public string GetSfidCode()
        {
            return sfidCode;
        }

        public void SetSfidCode(string value)
        {
            sfidCode = value;
        }

        public string GetLocalSsid()
        {
            return localSsid;
        }

        public void SetLocalSsid(string value)
        {
            localSsid = value;
        }

        public bool IsReceiptSigned()
        {
            return signedReceipt;
        }

        public void SetReceiptSigned(bool value)
        {
            signedReceipt = value;
        }

        /// <summary>
        /// The window is the local session credit: how many data packets SendFileData sends before
        /// waiting, and how many HandleDataPacket receives before sending a credit packet.
        /// HandleStartSessionResponse may lower it.
        /// </summary>
        public int GetWindowSize()
        {
            return localSession.GetCredit();
        }

        public void SetWindowSize(int value)
        {
            localSession.SetCredit(value);
        }

        /// <summary>
        /// True whenever the SSL start mode is anything but 3, the mode SetAuthenticationMode uses
        /// for plain connections. Disconnect uses it to decide whether to call StopTls.
        /// </summary>
        public bool IsSessionOpen()
        {
            return GetSslStartMode() != 3;
        }

        /// <summary>
        /// TLS uses port 6619 with start mode 1; plain uses port 3305 with start mode 3. ResetState
        /// calls this with false, so a reset always returns to the plain settings.
        /// </summary>
        public void SetAuthenticationMode(bool useTls)
        {
            SetRemotePort(useTls ? 6619 : 3305);
            SetSslStartMode(useTls ? 1 : 3);
        }

        public int GetProtocolVersion()
        {
            return protocolVersion;
        }

        /// <summary>
        /// Keeps the local session record's version in step, so the next start-session packet
        /// advertises the same version this object uses for field widths.
        /// </summary>
        public void SetProtocolVersion(int value)
        {
            protocolVersion = value;
            localSession.SetVersion(value);
        }

        /// <summary>
        /// Returns empty when no file date is set. Below version 2 the date is first written in the
        /// fixed MM/dd/yyyy HH:mm:ss pattern and parsed back before virtualFileDateFormat is
        /// applied; otherwise it is formatted directly.
        /// </summary>
        public string GetFormattedDateTime()
        {
            if (fileDateTime == null)
            {
                return "";
            }
            if (protocolVersion < 2)
            {
                string text = fileDateTime.Format("MM/dd/yyyy HH:mm:ss");
                return new DateFormatter(DateFormatter.Parse(text, false)).Format(virtualFileDateFormat);
            }
            return fileDateTime.Format(virtualFileDateFormat);
        }

        /// <summary>
        /// An empty string clears the date, and StartSendingFile then stamps a new DateFormatter on
        /// the next send. Any other text is parsed with DateFormatter.Parse.
        /// </summary>
        public void SetDateFormatter(string value)
        {
            fileDateTime = value.Length == 0 ? null : new DateFormatter(DateFormatter.Parse(value, false));
        }

        public int GetRecordFormat()
        {
            return recordFormat;
        }

        /// <summary>
        /// Values outside 0 to 3 are stored as 0; for example SetRecordFormat(5) leaves
        /// recordFormat at 0.
        /// </summary>
        public void SetRecordFormat(int value)
        {
            if (value < 0 || value > 3)
            {
                value = 0;
            }
            recordFormat = value;
        }

        public int GetFileSecurityLevel()
        {
            return fileSecurityLevel;
        }

        public void SetFileSecurityLevel(int value)
        {
            fileSecurityLevel = value;
        }

        /// <summary>
        /// Returns the live list that ImportTrustedCerts fills and CheckCertificate validates
        /// against, not a copy made here.
        /// </summary>
        public ObjectList GetTrustedCerts()
        {
            return trustedCerts;
        }

        public bool IsSignNerpCreator()
        {
            return outgoingResponse.GetIncludeCreator();
        }

        /// <summary>
        /// Sets the flag on both response records, so the response this side writes and the one it
        /// parses follow the same layout.
        /// </summary>
        public void SetSignNerpCreator(bool value)
        {
            outgoingResponse.SetIncludeCreator(value);
            incomingResponse.SetIncludeCreator(value);
        }

        /// <summary>
        /// Stage 0 runs before a session starts: secure authentication needs version 3 and both
        /// authentication certificates. Stage 1 runs before each send and checks signed-receipt and
        /// file-security needs. Routed files skip stage 1 because PrepareOutgoingStream passes them
        /// through unencoded. Example: fileSecurityLevel 3 at version 3 with no fileSigningCert
        /// fails with 689.
        /// </summary>
        private void ValidateSettings(int stage)
        {
            if (stage == 0 && IsSecureAuthRequired())
            {
                if (protocolVersion < 3)
                {
                    throw new EdiException(688, "SecureAuthentication is only supported when using OFTP version 2.0.");
                }
                if (authenticationCert == null)
                {
                    throw new EdiException(689, "Certificate must be set for secure authentication.");
                }
                if (recipientAuthCert == null)
                {
                    throw new EdiException(689, "RecipientCert must be set for secure authentication.");
                }
            }
            if (stage == 1)
            {
                if (signedReceipt && !IsRouted())
                {
                    if (protocolVersion < 3)
                    {
                        throw new EdiException(688, "SignedReceipt is only supported when using OFTP version 2.0.");
                    }
                    if (receiptVerificationCert == null)
                    {
                        throw new EdiException(689, "RecipientCert must be set for receipt signature verification.");
                    }
                }
                if (fileSecurityLevel != 0 && !IsRouted())
                {
                    if (protocolVersion < 3)
                    {
                        throw new EdiException(688, "VirtualFileSecurityLevel is only supported when using OFTP version 2.0.");
                    }
                    if (UseFileSigning() && fileSigningCert == null)
                    {
                        throw new EdiException(689, "Certificate must be set in order to sign the file.");
                    }
                    if (UseFileEncryption() && encryptionCert == null && additionalEncryptionCert == null)
                    {
                        throw new EdiException(689, "RecipientCert must be set in order to encrypt the file.");
                    }
                }
            }
        }

        /// <summary>
        /// Needs trustedCertsData changed from its initial value and a non-empty trust list,
        /// otherwise error 692. It returns true when CheckCertificate completes; with
        /// failOnUntrustedCert off, CheckCertificate only reports an untrusted certificate and
        /// returns, so the result is still true.
        /// </summary>
        public bool TryValidateSigningCert()
        {
            if (trustedCertsData == "http://www.odette.org/TSL/TSL_OFTP2.XML" || trustedCerts.Count == 0)
            {
                throw new EdiException(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
            }
            KeyMaterial cert = GetCertificateForRole();
            if (cert == null)
            {
                throw new EdiException(689, "No certificate specified. A valid certificate must be specified before calling this method.");
            }
            try
            {
                CheckCertificate(cert);
                return true;
            }
            catch (EdiException)
            {
                if (failOnUntrustedCert)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Same preconditions and trust check as TryValidateSigningCert, applied to the certificate
        /// that recipientCertificateType selects.
        /// </summary>
        public bool TryValidateRecipientCert()
        {
            if (trustedCertsData == "http://www.odette.org/TSL/TSL_OFTP2.XML" || trustedCerts.Count == 0)
            {
                throw new EdiException(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
            }
            KeyMaterial cert = GetRecipientCertificate();
            if (cert == null)
            {
                throw new EdiException(689, "No recipient certificate specified. A valid certificate must be specified before calling this method.");
            }
            try
            {
                CheckCertificate(cert);
                return true;
            }
            catch (EdiException)
            {
                if (failOnUntrustedCert)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Sends command 82 without waiting. The speaker role flips when LogPacket logs that
        /// packet.
        /// </summary>
        public void ChangeDirection()
        {
            SendCommand(82, false);
        }

        /// <summary>
        /// When set, SendFileData reads this stream instead of opening sendFilePath, and
        /// GetSendFileSizeKb measures this stream.
        /// </summary>
        public void SetUploadStream(NativeStream stream)
        {
            uploadStream = stream;
        }

        /// <summary>
        /// When set, HandleStartFile clears the target file name and WriteReceivedData decodes
        /// incoming data into this stream, so no file is written.
        /// </summary>
        public void SetDownloadStream(NativeStream stream)
        {
            downloadStream = stream;
        }

        /// <summary>
        /// Checks stage 1 settings, takes the file's own name as the virtual name when none is
        /// given, and stamps the current time if no date is set. That stamp stays for later sends
        /// until SetDateFormatter clears it. Example: ("in/a.txt", "") sends virtual file a.txt.
        /// Event 19 then performs the transfer.
        /// </summary>
        public void StartSendingFile(string fileName, string virtualName)
        {
            ValidateSettings(1);
            sendFilePath = fileName == null ? "" : fileName;
            string name = fileName == null || fileName.Length == 0 ? "" : new FileHelper(fileName).GetName();
            virtualFileName = virtualName.Length == 0 ? name : virtualName;
            if (fileDateTime == null)
            {
                fileDateTime = new DateFormatter();
            }
            retry = false;
            ProcessEvent(19);
        }

        /// <summary>
        /// Writes a certificate file from the configured exchange store and subject into tempPath
        /// and sends it under a virtual name derived from requestType. The file is deleted
        /// afterwards even if sending throws; if the write itself fails, created stays false and
        /// nothing is deleted.
        /// </summary>
        public void SendFileWithHash(string fileName, int requestType)
        {
            bool created = false;
            try
            {
                fileName = TrustListImporter.WriteCertificateFile(fileName, exchangeCertStoreType, exchangeCertSubject, tempPath, syncRoot);
                created = true;
                StartSendingFile(fileName, OdetteHelpers.CertificateRequestName(requestType));
            }
            finally
            {
                if (created)
                {
                    new FileHelper(fileName).Delete();
                }
            }
        }

        /// <summary>
        /// Fills the outgoing end response, sends it through event 21 and then waits for the peer's
        /// next packet. Reason code and text are set only while unset, so values given earlier
        /// through the OutgoingERPReasonCode and OutgoingERPReasonText settings take precedence. A
        /// non-zero code makes event 21 send command 78 instead of 69.
        /// </summary>
        public void QueueOutgoingFile(string fileName, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string userData, string signature)
        {
            outgoingResponse.SetFileName(fileName);
            outgoingResponse.SetDateTime(dateTime, protocolVersion);
            outgoingResponse.SetDestination(destination);
            outgoingResponse.SetOriginator(originator);
            outgoingResponse.SetCreator(creator);
            outgoingResponse.SetReasonCodeIfUnset(reasonCode);
            outgoingResponse.SetReasonTextIfEmpty(reasonText);
            outgoingResponse.SetUserData(userData);
            outgoingResponse.SetSignature(signature);
            ProcessEvent(21);
            WaitForResponse();
        }

        /// <summary>
        /// Loads certificates from trustedCertsData into trustedCerts using the proxy settings and
        /// redirect limit; the TryValidate methods need this to have run.
        /// </summary>
        public void ImportTrustedCerts()
        {
            TrustListImporter.ImportTrustedCertificates(trustedCertsData, trustedCerts, GetProxySettings(), followRedirects);
        }

        /// <summary>
        /// Checks stage 0 settings, then event 2 connects if needed and exchanges the start-session
        /// packets.
        /// </summary>
        public void StartSession()
        {
            ValidateSettings(0);
            ProcessEvent(2);
        }

        /// <summary>
        /// Does nothing when already disconnected. As speaker it sends command 70, then closes at
        /// once or, when disconnectAfterEndSession is off, pumps events until the peer drops the
        /// link. As listener it closes only when disconnectAfterEndSession is set and otherwise
        /// leaves the link open.
        /// </summary>
        public void RunDisconnectSequence()
        {
            if (IsConnected())
            {
                if (isSpeaker)
                {
                    SendCommand(70, false);
                    if (disconnectAfterEndSession)
                    {
                        Disconnect();
                    }
                    else
                    {
                        while (IsConnected())
                        {
                            DoEvents();
                        }
                    }
                }
                else if (disconnectAfterEndSession)
                {
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Receives files one after another. Each pass runs event 20, enables data and spins until
        /// a handler clears receiving, and stops when no complete file arrived. After a file it
        /// sends the command 52 answer and, if the file was accepted, an end response built from
        /// the incoming header. A command 82 reply, which LogPacket treats as a speaker swap, ends
        /// the loop.
        /// </summary>
        public void RunFileSendLoop()
        {
            while (true)
            {
                receiving = true;
                fileReceived = false;
                ProcessEvent(20);
                // Incoming data is accepted only while this loop spins and is switched off again
                // before the command 52 answer is sent.
                SetAcceptData(true);
                while (receiving)
                {
                    DoEvents();
                }
                SetAcceptData(false);
                if (!fileReceived)
                {
                    break;
                }
                SendCommandAndWait(52);
                if (acceptFile)
                {
                    outgoingResponse.LoadFromRecord(incomingHeader);
                    ProcessEvent(21);
                    WaitForResponse();
                    // packet now holds whatever reply WaitForResponse received last.
                    if (packet[0] == 82)
                    {
                        break;
                    }
                }
                else if (packet[0] == 82 || packet[0] == 70)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Restores defaults for a new session: framing state, role flags, certificates, headers,
        /// response records, the trust list and the plain port. Fields not assigned here, such as
        /// followRedirects, allowRouting, acceptAnySfidCode, sendCdAfterEfpa, fileHashAlgorithm,
        /// the exchange certificate settings and uploadStream, keep their values.
        /// </summary>
        public override void ResetState()
        {
            // The next read from the socket has to collect a 4-byte header, matching readState 0
            // set below.
            SetBytesToRead(4);
            SetRemotePort(3305);
            SetAuthenticationMode(false);
            packet = AuthenticatorBase.EmptyBytes;
            header = new byte[4];
            packetOffset = 0;
            headerOffset = 0;
            readState = 0;
            currentEvent = 0;
            certificateRole = 0;
            encryptionAlgorithm = 0;
            receiptHashAlgorithm = 0;
            recipientCertificateType = 0;
            fileSecurityLevel = 0;
            protocolVersion = 3;
            compressFiles = false;
            overwrite = false;
            receiving = false;
            fileReceived = false;
            signedReceipt = false;
            waitingForResponse = false;
            transferActive = false;
            isSpeaker = true;
            friendlyLogFormat = true;
            deleteOnError = true;
            failOnUntrustedCert = true;
            acceptFile = true;
            virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
            destinationCode = "";
            encodedFileName = "";
            processedFile = "";
            sfidCode = "";
            tempPath = "";
            trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
            receivePath = ".";
            receivedFileNames = new string[1];
            downloadStream = null;
            fileDescription = "";
            sendFilePath = "";
            virtualFileName = "";
            creditCounter = 0;
            maxRecordSize = 0;
            recordCount = 0;
            restartPosition = 0;
            recordFormat = 0;
            bytesSent = 0L;
            bytesReceived = 0L;
            outputStream = null;
            decryptionCert = null;
            additionalDecryptionCert = null;
            receiptSigningCert = null;
            fileSigningCert = null;
            authenticationCert = null;
            encryptionCert = null;
            verificationCert = null;
            receiptVerificationCert = null;
            recipientAuthCert = null;
            additionalVerificationCert = null;
            additionalEncryptionCert = null;
            fileDateTime = null;
            sendingFileDateTime = "";
            outgoingHeader = new SendInfo();
            incomingHeader = new SendInfo();
            localSession = new SessionInfo();
            remoteSession = new SessionInfo();
            outgoingResponse = new VirtualFile();
            incomingResponse = new VirtualFile();
            trustedCerts = new ObjectList();
            localSsid = "";
            localPassword = "";
            sessionPhase = 0;
        }

        /// <summary>
        /// Event 0 only opens the connection; the start-session exchange happens later in event 2.
        /// </summary>
        public override void Open()
        {
            ProcessEvent(0);
        }

        /// <summary>
        /// Handles named settings. A query returns the current value as text; a set stores the
        /// value and falls through to return an empty string. Names not listed go to the base
        /// class. Some names only answer queries (ReceivedFileName, ReceivedFileDateTime), and some
        /// only act (EncodeFile, DecodeFile, ChangeDirection).
        /// </summary>
        protected internal override string ReadSetting(ConfigItem setting)
        {
            if (setting.Is("SFIDFormat"))
            {
                // Letters U, T, F and V map to record formats 0, 1, 2 and 3. On a set, an
                // unrecognised letter changes nothing.
                if (setting.IsQuery())
                {
                    switch (recordFormat)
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
                string value = setting.GetValue();
                if (value.Equals("U"))
                {
                    SetRecordFormat(0);
                }
                else if (value.Equals("T"))
                {
                    SetRecordFormat(1);
                }
                else if (value.Equals("V"))
                {
                    SetRecordFormat(3);
                }
                else if (value.Equals("F"))
                {
                    SetRecordFormat(2);
                }
            }
            else if (setting.Is("RestartSupported"))
            {
                if (setting.IsQuery())
                {
                    // Restart support is kept on the local session record, so it goes out in the
                    // next start-session packet.
                    return localSession.GetRestart();
                }
                localSession.SetRestart(setting.GetValue());
            }
            else if (setting.Is("RestartPosition"))
            {
                if (setting.IsQuery())
                {
                    return restartPosition.ToString();
                }
                restartPosition = setting.GetInt();
            }
            else if (setting.Is("MaxRecordSize"))
            {
                if (setting.IsQuery())
                {
                    return maxRecordSize.ToString();
                }
                maxRecordSize = setting.GetInt();
            }
            else if (setting.Is("RecordCount"))
            {
                if (setting.IsQuery())
                {
                    return recordCount.ToString();
                }
                recordCount = setting.GetInt();
            }
            else if (setting.Is("CreditCount"))
            {
                if (setting.IsQuery())
                {
                    return GetWindowSize().ToString();
                }
                SetWindowSize(setting.GetInt());
            }
            else if (setting.Is("FileDescription"))
            {
                if (setting.IsQuery())
                {
                    return fileDescription;
                }
                fileDescription = setting.GetRawValue();
            }
            else if (setting.Is("TempPath"))
            {
                if (setting.IsQuery())
                {
                    return tempPath;
                }
                tempPath = setting.GetRawValue();
            }
            else if (setting.Is("TrustedCertsData"))
            {
                if (setting.IsQuery())
                {
                    return trustedCertsData;
                }
                trustedCertsData = setting.GetRawValue();
            }
            else if (setting.Is("EncodeFile"))
            {
                // Encodes a local file with the current sign, compress and encrypt settings and
                // returns the full path of the resulting .processed file. The reader is always
                // closed, and any failure becomes error 679.
                if (!setting.IsQuery())
                {
                    string fileName = setting.GetRawValue();
                    NativeStream input = null;
                    try
                    {
                        input = new ContentReader(fileName);
                        EncodeStream(input, fileName, true);
                    }
                    catch (System.Exception ex)
                    {
                        throw new EdiException(679, "Error encoding file: " + EdiException.GetMessage(ex));
                    }
                    finally
                    {
                        if (input != null)
                        {
                            try
                            {
                                input.Close();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    return encodedFileName;
                }
            }
            else if (setting.Is("DecodeFile"))
            {
                // Passes the same path as source and target, so each stage deletes the original
                // after writing its own output, and the final result is moved back onto that path.
                if (!setting.IsQuery())
                {
                    string fileName = setting.GetRawValue();
                    return DecodeReceivedFile(fileName, fileName);
                }
            }
            else if (setting.Is("ConnectionType"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat(localSession.GetConnectionType());
                }
                localSession.SetConnectionType(setting.GetInt());
            }
            else if (setting.Is("ReceivedConnectionType"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat(remoteSession.GetConnectionType());
                }
                remoteSession.SetConnectionType(setting.GetInt());
            }
            else if (setting.Is("FriendlyLogFormat"))
            {
                if (setting.IsQuery())
                {
                    return friendlyLogFormat ? "True" : "False";
                }
                friendlyLogFormat = setting.GetBool();
            }
            else if (setting.Is("DeleteOnError"))
            {
                if (setting.IsQuery())
                {
                    return deleteOnError ? "True" : "False";
                }
                deleteOnError = setting.GetBool();
            }
            else if (setting.Is("FollowRedirects"))
            {
                if (setting.IsQuery())
                {
                    return followRedirects.ToString();
                }
                followRedirects = setting.GetInt();
            }
            else if (setting.Is("CertificateType"))
            {
                if (setting.IsQuery())
                {
                    return GetCertificateRole().ToString();
                }
                SetCertificateRole(setting.GetInt());
            }
            else if (setting.Is("RecipientCertificateType"))
            {
                if (setting.IsQuery())
                {
                    return GetRecipientCertificateType().ToString();
                }
                SetRecipientCertificateType(setting.GetInt());
            }
            else if (setting.Is("FailOnUntrustedCert"))
            {
                if (setting.IsQuery())
                {
                    return failOnUntrustedCert ? "True" : "False";
                }
                failOnUntrustedCert = setting.GetBool();
            }
            else if (setting.Is("AllowRouting"))
            {
                if (setting.IsQuery())
                {
                    return allowRouting ? "True" : "False";
                }
                allowRouting = setting.GetBool();
            }
            else if (setting.Is("AcceptAnySFIDCode"))
            {
                if (setting.IsQuery())
                {
                    return acceptAnySfidCode ? "True" : "False";
                }
                acceptAnySfidCode = setting.GetBool();
            }
            else if (setting.Is("VirtualFileDateFormat"))
            {
                if (setting.IsQuery())
                {
                    return virtualFileDateFormat;
                }
                virtualFileDateFormat = setting.GetValue();
            }
            else if (setting.Is("ChangeDirection") && setting.IsQuery())
            {
                ChangeDirection();
            }
            else if (setting.Is("SignNERPCreator"))
            {
                if (setting.IsQuery())
                {
                    return IsSignNerpCreator() ? "True" : "False";
                }
                SetSignNerpCreator(setting.GetBool());
            }
            else if (setting.Is("FireEndResponseOnSend"))
            {
                if (setting.IsQuery())
                {
                    return fireEndResponseOnSend ? "True" : "False";
                }
                fireEndResponseOnSend = setting.GetBool();
            }
            else if (setting.Is("DisconnectAfterEndSession"))
            {
                if (setting.IsQuery())
                {
                    return disconnectAfterEndSession ? "True" : "False";
                }
                disconnectAfterEndSession = setting.GetBool();
            }
            else if (setting.Is("EnforceProtocolVersion"))
            {
                if (setting.IsQuery())
                {
                    return enforceProtocolVersion ? "True" : "False";
                }
                enforceProtocolVersion = setting.GetBool();
            }
            else if (setting.Is("ExchangeBufferSize"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat(localSession.GetBufferSize());
                }
                localSession.SetBufferSize(setting.GetInt());
            }
            else if (setting.Is("ExchangeCertStoreType"))
            {
                if (setting.IsQuery())
                {
                    return exchangeCertStoreType.ToString();
                }
                exchangeCertStoreType = setting.GetInt();
            }
            else if (setting.Is("ExchangeCertSubject"))
            {
                if (setting.IsQuery())
                {
                    return exchangeCertSubject;
                }
                exchangeCertSubject = setting.GetValue();
            }
            else if (setting.Is("ReceivedFileDescription") && setting.IsQuery())
            {
                // Query-only values taken from the last parsed incoming start-file header.
                return incomingHeader.GetDescription();
            }
            else if (setting.Is("ReceivedFileEncryptionAlg") && setting.IsQuery())
            {
                return string.Concat(incomingHeader.GetCipherSuite());
            }
            else if (setting.Is("ReceivedFileNameFormat"))
            {
                if (setting.IsQuery())
                {
                    return receivedFileNameFormat;
                }
                receivedFileNameFormat = setting.GetValue();
            }
            else if (setting.Is("ReceivedFileName") && setting.IsQuery())
            {
                return receivedFileNames.Length > 0 ? receivedFileNames[0] : "";
            }
            else if (setting.Is("SendingFileDateTime"))
            {
                if (setting.IsQuery())
                {
                    return sendingFileDateTime;
                }
                sendingFileDateTime = setting.GetValue();
            }
            else if (setting.Is("ReceivedFileDateTime") && setting.IsQuery())
            {
                // Concatenates the header's date and time text as received, without reformatting.
                return incomingHeader.GetDate() + incomingHeader.GetTime();
            }
            else if (setting.Is("SendCDAfterEFPA"))
            {
                if (setting.IsQuery())
                {
                    return sendCdAfterEfpa.ToString();
                }
                sendCdAfterEfpa = setting.GetBool();
            }
            else if (setting.Is("Retry"))
            {
                if (setting.IsQuery())
                {
                    return retry.ToString();
                }
                retry = setting.GetBool();
            }
            else if (setting.Is("AllowRetry"))
            {
                if (setting.IsQuery())
                {
                    return allowRetry.ToString();
                }
                allowRetry = setting.GetBool();
            }
            else if (setting.Is("OutgoingERPReasonCode"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat(outgoingResponse.GetReasonCode());
                }
                // Reason code and text stored here are kept by QueueOutgoingFile, whose setters
                // only fill unset values.
                if (outgoingResponse != null)
                {
                    outgoingResponse.SetReasonCode(setting.GetInt());
                }
            }
            else if (setting.Is("OutgoingERPReasonText"))
            {
                if (setting.IsQuery())
                {
                    return outgoingResponse.GetReasonText();
                }
                if (outgoingResponse != null)
                {
                    outgoingResponse.SetReasonText(setting.GetValue());
                }
            }
            else if (setting.Is("ReceiptHashAlgorithm"))
            {
                if (setting.IsQuery())
                {
                    return GetReceiptHashAlgorithm().ToString();
                }
                SetReceiptHashAlgorithm(setting.GetInt());
            }
            else if (setting.Is("FileHashAlgorithm"))
            {
                if (setting.IsQuery())
                {
                    return GetFileHashAlgorithm().ToString();
                }
                SetFileHashAlgorithm(setting.GetInt());
            }
            else
            {
                return base.ReadSetting(setting);
            }
            return "";
        }

        /// <summary>
        /// Public entry point for events; all work happens in HandleEvent under syncRoot.
        /// </summary>
        public void ProcessEvent(int eventId)
        {
            HandleEvent(eventId);
        }

        /// <summary>
        /// Runs one protocol event under syncRoot: 0 opens the socket, 2 connects and exchanges
        /// start-session packets, 19 sends a file, 20 starts a receive, 21 sends an end response.
        /// An EdiException from the body is handed to SetError, and a pending error is then raised
        /// through ThrowPendingError. currentEvent is restored and LeaveOperation runs even when
        /// that happens.
        /// </summary>
        private void HandleEvent(int eventId)
        {
            // Saved before taking the lock so the finally block can put back the caller's event,
            // including for nested calls.
            int previousEvent = currentEvent;
            lock (syncRoot)
            {
                if (eventId == 0)
                {
                    OpenConnection();
                    return;
                }
                EnterOperation();
                // A non-session event on a closed link first runs event 2 recursively to connect
                // and start the session. In that case currentEvent is not set to this event,
                // because the nested call restores the earlier value.
                if (eventId != 2 && !IsConnected())
                {
                    ProcessEvent(2);
                }
                else
                {
                    currentEvent = eventId;
                }
                try
                {
                    switch (eventId)
                    {
                        // Connecting here makes this side the speaker. WaitForResponse waits for
                        // the peer's first packet before command 88 goes out and its reply is
                        // handled; with secure authentication, command 74 and its exchange follow.
                        case 2:
                            if (!IsConnected())
                            {
                                Connect();
                                isSpeaker = true;
                            }
                            WaitForResponse();
                            SendCommandAndWait(88);
                            if (UseSecureAuthentication())
                            {
                                SendCommandAndWait(74);
                            }
                            break;
                        // Sends the start-file header and waits. A command 50 reply leads into
                        // SendFileData, a command 51 reply has its refusal reason raised by
                        // HandleStartFileNegative, and any other packet goes to the general
                        // dispatcher.
                        case 19:
                            transferActive = true;
                            BuildOutgoingHeader();
                            SendCommand(72, false);
                            WaitForResponse();
                            switch (packet[0])
                            {
                                case 50:
                                    HandleStartFilePositive();
                                    SendFileData();
                                    break;
                                case 51:
                                    HandleStartFileNegative();
                                    ProcessEvent(19);
                                    break;
                                default:
                                    HandleIncomingCommand();
                                    break;
                            }
                            break;
                        // A speaker hands over the turn with command 82 and handles the reply. If
                        // the link is gone or the reply is itself 82, there is nothing to receive,
                        // so receiving is cleared and the caller's loop stops spinning.
                        case 20:
                            transferActive = true;
                            if (isSpeaker)
                            {
                                SendCommandAndWait(82);
                            }
                            if (!IsConnected() || packet[0] == 82)
                            {
                                receiving = false;
                            }
                            break;
                        // Only the speaker may send an end response, so this pumps events until a
                        // command 82 swaps the role. A non-zero reason code selects the negative
                        // form 78; otherwise 69 is sent.
                        case 21:
                            while (!isSpeaker)
                            {
                                DoEvents();
                            }
                            if (outgoingResponse.GetReasonCode() != 0)
                            {
                                SendCommand(78, false);
                            }
                            else
                            {
                                SendCommand(69, false);
                            }
                            if (fireEndResponseOnSend)
                            {
                                string[] userData = new string[] { outgoingResponse.GetUserDataText() };
                                NotifyProgress(outgoingResponse.GetFileName(), outgoingResponse.BuildTimestamp(virtualFileDateFormat), outgoingResponse.GetDestination(), outgoingResponse.GetOriginator(), outgoingResponse.GetCreator(), outgoingResponse.GetReasonCode(), outgoingResponse.GetReasonText(), userData, outgoingResponse.GetSignatureText(), 1);
                            }
                            break;
                    }
                }
                catch (EdiException ex)
                {
                    transferActive = false;
                    SetError(ex);
                }
                try
                {
                    if (lastError != null)
                    {
                        // Code 201 is what HandleEndSession raises for reason 9; the connection is
                        // closed before the error is raised, and any error while closing is
                        // ignored.
                        if (lastError.GetCode() == 201)
                        {
                            try
                            {
                                CloseConnection(false, true);
                            }
                            catch (EdiException)
                            {
                            }
                        }
                        ThrowPendingError();
                    }
                }
                finally
                {
                    currentEvent = previousEvent;
                    LeaveOperation();
                }
            }
        }

        /// <summary>
        /// Blocks the caller until OnDataReceived completes any packet, pumping socket events with
        /// DoEvents and raising 1120 if the link drops. Idle time is reset first. The finally
        /// clears the flag and calls CollectionUtil.Notify on syncRoot whether the wait ended
        /// normally or with the error.
        /// </summary>
        protected internal void WaitForResponse()
        {
            waitingForResponse = true;
            SetAcceptData(true);
            SetIdleTime(0);
            lock (syncRoot)
            {
                try
                {
                    while (waitingForResponse)
                    {
                        if (!IsConnected())
                        {
                            throw new EdiException(1120, "Connection dropped by remote host.");
                        }
                        DoEvents();
                    }
                }
                finally
                {
                    waitingForResponse = false;
                    CollectionUtil.Notify(syncRoot);
                }
            }
        }

        /// <summary>
        /// Sends a finished builder and logs it. Used for packets that SendCommand does not build:
        /// data, credit and authentication packets.
        /// </summary>
        private void SendPacket(byte[] data)
        {
            SendData(data);
            LogPacket(0, data);
        }

        /// <summary>
        /// Dispatches the last received packet by its command byte and ignores unknown bytes.
        /// Several cases send further packets and wait, so one call can recurse through
        /// SendReadyToReceive and ReceiveFiles for a whole exchange.
        /// </summary>
        private void HandleIncomingCommand()
        {
            switch (packet[0])
            {
                case 88:
                    HandleStartSessionResponse();
                    break;
                // A start-file from the peer is handled in place while speaking or already inside
                // a receive loop. Otherwise ReceiveFiles starts a loop, and its first pass handles
                // this same packet.
                case 72:
                    if (isSpeaker || receiving)
                    {
                        HandleStartFile();
                    }
                    else
                    {
                        ReceiveFiles();
                    }
                    break;
                case 50:
                    HandleStartFilePositive();
                    break;
                case 51:
                    HandleStartFileNegative();
                    break;
                case 52:
                    HandleEndFilePositive();
                    break;
                // A negative end file ends the session (command 70 only when speaking) and closes
                // the link before HandleEndFileNegative raises the error.
                case 53:
                    if (IsConnected())
                    {
                        if (isSpeaker)
                        {
                            SendCommand(70, false);
                        }
                        Disconnect();
                    }
                    HandleEndFileNegative();
                    break;
                case 65:
                    HandleAuthenticationChallenge();
                    break;
                // After handling the peer's end response, this side sends command 80 and continues
                // with whatever the peer sends next.
                case 69:
                    HandleEndResponse();
                    SendReadyToReceive();
                    break;
                // Command 74 asks for secure authentication. A 20-byte random challenge is
                // encrypted to recipientAuthCert and sent as A, a two-byte length (high byte
                // first) and the data. Example: 300 encrypted bytes give length bytes 1 and 44.
                // The peer must answer with command 83 whose bytes 1 to 20 equal the challenge; a
                // command 70 reply goes to HandleEndSession instead.
                case 74:
                    byte[] challenge = new byte[20];
                    CipherSizes.FillRandom(challenge);
                    CmsEncoder encoder = new CmsEncoder(new SmimeLogger(this), new object());
                    encoder.SetUseOaep(false);
                    encoder.Config("IncludeHeaders=false");
                    encoder.Config("IncludeInternalHeaders=false");
                    encoder.SetInputData(challenge);
                    encoder.GetRecipientCerts().Add(recipientAuthCert);
                    // An encryptionAlgorithm other than 0 or 1 leaves the encoder's own default
                    // algorithm in place.
                    switch (encryptionAlgorithm)
                    {
                        case 0:
                            encoder.SetEncryptionAlgorithm("3DES");
                            break;
                        case 1:
                            encoder.SetEncryptionAlgorithm("AESCBC256");
                            break;
                    }
                    encoder.Encrypt();
                    byte[] encrypted = encoder.GetOutputData();
                    PacketBuilder builder = new PacketBuilder(true);
                    builder.AppendText("A");
                    builder.AppendByte(encrypted.Length >> 8 & 255);
                    builder.AppendByte(encrypted.Length & 255);
                    builder.AppendBytes(encrypted);
                    builder.Finish();
                    SendPacket(builder.ToArray());
                    WaitForResponse();
                    if (packet[0] == 70)
                    {
                        HandleEndSession();
                    }
                    else
                    {
                        if (packet[0] != 83)
                        {
                            throw new EdiException(671, "Authentication failed: Incorrect response packet type (" + OdetteHelpers.CommandName(packet[0]) + ").");
                        }
                        byte[] response = ByteConverter.Slice(packet, 1, 20);
                        if (!ArrayComparer.AreEqual(response, challenge))
                        {
                            throw new EdiException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
                        }
                    }
                    break;
                // A negative end response is reported as an error, then handled like 69 by
                // signalling ready-to-receive.
                case 78:
                    HandleNegativeEndResponse();
                    SendReadyToReceive();
                    break;
                // The link is closed before the reason is parsed; HandleEndSession then throws for
                // any listed reason.
                case 70:
                    Disconnect();
                    HandleEndSession();
                    break;
            }
        }

        /// <summary>
        /// Sends command 80 and handles the reply. A start-file enters ReceiveFiles, and anything
        /// else goes back through the dispatcher, so the exchange goes on until a handler stops
        /// sending.
        /// </summary>
        private void SendReadyToReceive()
        {
            SendCommand(80, false);
            WaitForResponse();
            if (packet[0] == 72)
            {
                ReceiveFiles();
            }
            else
            {
                HandleIncomingCommand();
            }
        }

        /// <summary>
        /// Same per-file cycle as RunFileSendLoop, but the first pass dispatches the start-file
        /// packet that is already in packet instead of running event 20. Later passes use event 20
        /// to get the next file.
        /// </summary>
        private void ReceiveFiles()
        {
            bool first = true;
            while (true)
            {
                receiving = true;
                fileReceived = false;
                if (first)
                {
                    HandleIncomingCommand();
                    first = false;
                }
                else
                {
                    ProcessEvent(20);
                }
                while (receiving)
                {
                    DoEvents();
                }
                if (!fileReceived)
                {
                    break;
                }
                SendCommandAndWait(52);
                if (acceptFile)
                {
                    outgoingResponse.LoadFromRecord(incomingHeader);
                    ProcessEvent(21);
                    WaitForResponse();
                    if (packet[0] == 82)
                    {
                        break;
                    }
                }
                else if (packet[0] == 82 || packet[0] == 70)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Called from LogPacket for every command 82, sent or received. A swap right after an end
        /// response (phase 7) moves the phase back to 2.
        /// </summary>
        private void ToggleSpeaker()
        {
            isSpeaker = !isSpeaker;
            if (sessionPhase == 7)
            {
                sessionPhase = 2;
            }
        }

        /// <summary>
        /// Compression, secure authentication, signed receipts and file security each apply only at
        /// protocol version 3, whatever the stored flags say.
        /// </summary>
        private bool UseCompression()
        {
            return compressFiles && protocolVersion >= 3;
        }

        private bool UseSecureAuthentication()
        {
            return IsSecureAuthRequired() && protocolVersion >= 3;
        }

        private bool UseSignedReceipt()
        {
            return signedReceipt && protocolVersion >= 3;
        }

        /// <summary>
        /// Signing applies at security levels 2 and 3 and encryption at levels 1 and 3; for example
        /// level 3 at version 3 does both.
        /// </summary>
        private bool UseFileSigning()
        {
            return (fileSecurityLevel == 2 || fileSecurityLevel == 3) && protocolVersion >= 3;
        }

        private bool UseFileEncryption()
        {
            return (fileSecurityLevel == 1 || fileSecurityLevel == 3) && protocolVersion >= 3;
        }

        /// <summary>
        /// With routing allowed, a file counts as routed whenever the session SSID differs from the
        /// destination code. Example: SSID A with destination B is routed, so it is neither encoded
        /// nor hashed nor checked here.
        /// </summary>
        private bool IsRouted()
        {
            if (allowRouting)
            {
                return !GetSessionSsid().Equals(GetDestinationCode());
            }
            return false;
        }

        private bool UseFileSecurity()
        {
            return fileSecurityLevel != 0 && protocolVersion >= 3;
        }

        /// <summary>
        /// Size in whole kilobytes by integer division, from the upload stream if set and otherwise
        /// from the file. A failure is reported with code 688 and 0 is returned. Example: 2500
        /// bytes gives 2.
        /// </summary>
        private int GetSendFileSizeKb()
        {
            if (uploadStream != null)
            {
                try
                {
                    return uploadStream.GetLength() / 1024;
                }
                catch (System.Exception ex)
                {
                    NotifyError(688, "Failed to get the size of upload stream.(" + EdiException.GetMessage(ex) + ")");
                    return 0;
                }
            }
            try
            {
                return (int)(new FileHelper(sendFilePath).GetLength() / 1024L);
            }
            catch (System.Exception ex)
            {
                NotifyError(688, "Failed to get the size of sending file.(" + EdiException.GetMessage(ex) + ")");
                return 0;
            }
        }

        /// <summary>
        /// Rebuilds the start-file header from the current settings. When the payload will be
        /// secured or compressed, record format is sent as 0 and the record size is resolved for
        /// that case, because the bytes sent are the encoded envelope. Size goes out as kilobytes
        /// plus one: 3000 bytes gives 2 + 1 = 3.
        /// </summary>
        private void BuildOutgoingHeader()
        {
            outgoingHeader.Reset();
            outgoingHeader.SetVirtualFileName(virtualFileName);
            outgoingHeader.SetDateTime(fileDateTime, protocolVersion);
            outgoingHeader.SetDestination(destinationCode);
            outgoingHeader.SetOriginator(sfidCode);
            outgoingHeader.SetRecordFormat(UseFileSecurity() || UseCompression() ? 0 : recordFormat);
            outgoingHeader.SetMaxRecordSize(OdetteHelpers.ResolveBufferSize(recordFormat, UseCompression() || UseFileSecurity(), maxRecordSize));
            // Text set through the SendingFileDateTime setting replaces the date set just above.
            if (sendingFileDateTime.Length > 0)
            {
                outgoingHeader.SetDateTimeText(sendingFileDateTime, protocolVersion);
            }
            // Other versions carry only size and restart position. Version 3 adds original size,
            // security level, cipher suite, compression, enveloping format, signed-receipt flag
            // and description.
            if (protocolVersion != 3)
            {
                outgoingHeader.SetFileSize(GetSendFileSizeKb() + 1);
                outgoingHeader.SetRestartPosition(restartPosition);
            }
            else
            {
                outgoingHeader.SetFileSize(GetSendFileSizeKb() + 1);
                outgoingHeader.SetOriginalFileSize(GetSendFileSizeKb() + 1);
                outgoingHeader.SetRestartPosition(restartPosition);
                outgoingHeader.SetSecurityLevel(fileSecurityLevel);
                // The suite number works out to 1 + encryptionAlgorithm + 2 ×
                // receiptHashAlgorithm; for example AESCBC256 (1) with SHA512 (2) gives 6. An
                // encryptionAlgorithm other than 0 or 1 sets no suite here.
                if (UseFileSecurity() || UseSignedReceipt())
                {
                    switch (encryptionAlgorithm)
                    {
                        case 0:
                            if (receiptHashAlgorithm == 0)
                            {
                                outgoingHeader.SetCipherSuite(1);
                            }
                            else if (receiptHashAlgorithm == 1)
                            {
                                outgoingHeader.SetCipherSuite(3);
                            }
                            else if (receiptHashAlgorithm == 2)
                            {
                                outgoingHeader.SetCipherSuite(5);
                            }
                            else
                            {
                                throw new EdiException(682, "Invalid receipt hash algorithm.");
                            }
                            break;
                        case 1:
                            if (receiptHashAlgorithm == 0)
                            {
                                outgoingHeader.SetCipherSuite(2);
                            }
                            else if (receiptHashAlgorithm == 1)
                            {
                                outgoingHeader.SetCipherSuite(4);
                            }
                            else if (receiptHashAlgorithm == 2)
                            {
                                outgoingHeader.SetCipherSuite(6);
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
                    outgoingHeader.SetCipherSuite(0);
                }
                outgoingHeader.SetCompression(UseCompression() ? 1 : 0);
                // Enveloping format 1 marks a payload produced by EncodeStream; a plain file gets
                // 0.
                if (UseFileSecurity() || UseCompression())
                {
                    outgoingHeader.SetEnvelopingFormat(1);
                }
                else
                {
                    outgoingHeader.SetEnvelopingFormat(0);
                }
                outgoingHeader.SetSignedReceipt(UseSignedReceipt() ? "Y" : "N");
                outgoingHeader.SetDescription(fileDescription);
            }
        }

        /// <summary>
        /// Validates against trustedCerts. Any failure becomes error 690, which is thrown when
        /// failOnUntrustedCert is set and otherwise only reported, so the caller carries on.
        /// </summary>
        private void CheckCertificate(KeyMaterial cert)
        {
            try
            {
                TrustListImporter.ValidateCertificate(cert, trustedCerts);
            }
            catch (System.Exception ex)
            {
                string message = EdiException.GetMessage(ex);
                if (failOnUntrustedCert)
                {
                    throw new EdiException(690, message);
                }
                NotifyError(690, message);
            }
        }

        /// <summary>
        /// Routed files go out as they are. Other files are encoded into temporary files, and the
        /// path of the last one is left in processedFile so SendFileData can delete it.
        /// </summary>
        private NativeStream PrepareOutgoingStream(NativeStream input)
        {
            if (IsRouted())
            {
                return input;
            }
            return EncodeStream(input, "", false);
        }

        /// <summary>
        /// Applies signing, then compression, then encryption, each stage reading the previous
        /// output and writing tempBase plus .signed, .compressed or .encrypted. The previous
        /// stage's file is deleted once the next exists, and currentFile starts empty so the
        /// caller's own file is never deleted. With finalize the last output is moved to fileName +
        /// .processed in that folder and null is returned; otherwise a reader on it is returned.
        /// </summary>
        private NativeStream EncodeStream(NativeStream input, string fileName, bool finalize)
        {
            string tempBase = "";
            string currentFile = "";
            // A temporary base path is only created when at least one stage will run.
            if (UseFileSecurity() || UseCompression())
            {
                tempBase = OdetteHelpers.CreateTempFilePath(tempPath, fileName, syncRoot);
            }
            if (UseFileSigning())
            {
                if (fileSigningCert == null)
                {
                    throw new EdiException(686, "No certificate was specified.");
                }
                EdiWriter output = new EdiWriter(tempBase + ".signed");
                CmsEncoder signer = new CmsEncoder(new SmimeLogger(this), new object());
                signer.SetSignatureHashAlgorithm(HashAlgorithmName(fileHashAlgorithm));
                signer.SetUseOaep(false);
                signer.Config("IncludeHeaders=false");
                signer.Config("IncludeInternalHeaders=false");
                signer.SetDetachedSignature(false);
                signer.SetCertificate(fileSigningCert);
                signer.SetInputStream(input);
                signer.SetOutputStream(output);
                signer.Sign();
                input.Close();
                output.Close();
                if (currentFile.Length > 0)
                {
                    new FileHelper(currentFile).Delete();
                }
                currentFile = tempBase + ".signed";
                input = new ContentReader(currentFile);
            }
            if (UseCompression())
            {
                EdiWriter output = new EdiWriter(tempBase + ".compressed");
                // The compressing wrapper makes reads return compressed bytes, which are copied
                // out in 64 KB blocks.
                input = new CompressionStream(input, "", null);
                byte[] buffer = new byte[65536];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                }
                input.Close();
                output.Close();
                if (currentFile.Length > 0)
                {
                    new FileHelper(currentFile).Delete();
                }
                currentFile = tempBase + ".compressed";
                input = new ContentReader(currentFile);
            }
            if (UseFileEncryption())
            {
                // Either certificate is enough; when both are set, the file is encrypted to both
                // recipients.
                if (encryptionCert == null && additionalEncryptionCert == null)
                {
                    throw new EdiException(685, "No certificate was specified.");
                }
                EdiWriter output = new EdiWriter(tempBase + ".encrypted");
                CmsEncoder encryptor = new CmsEncoder(new SmimeLogger(this), new object());
                encryptor.SetUseOaep(false);
                encryptor.Config("IncludeHeaders=false");
                encryptor.Config("IncludeInternalHeaders=false");
                encryptor.SetInputStream(input);
                encryptor.SetOutputStream(output);
                if (encryptionCert != null)
                {
                    encryptor.GetRecipientCerts().Add(encryptionCert);
                }
                if (additionalEncryptionCert != null)
                {
                    encryptor.GetRecipientCerts().Add(additionalEncryptionCert);
                }
                switch (encryptionAlgorithm)
                {
                    case 0:
                        encryptor.SetEncryptionAlgorithm("3DES");
                        break;
                    case 1:
                        encryptor.SetEncryptionAlgorithm("AESCBC256");
                        break;
                }
                encryptor.Encrypt();
                input.Close();
                output.Close();
                if (currentFile.Length > 0)
                {
                    new FileHelper(currentFile).Delete();
                }
                currentFile = tempBase + ".encrypted";
                input = new ContentReader(currentFile);
            }
            if (finalize)
            {
                input.Close();
                FileHelper file = new FileHelper(currentFile);
                CollectionUtil.MoveFile(currentFile, System.IO.Path.Combine(file.GetParent(), fileName + ".processed"));
                encodedFileName = new FileHelper(System.IO.Path.Combine(file.GetParent(), fileName + ".processed")).GetFullPath();
                input = null;
            }
            else
            {
                processedFile = currentFile;
            }
            return input;
        }

        /// <summary>
        /// Streams the possibly encoded file as data packets. Each packet starts with D and holds
        /// subrecords of up to 63 bytes, each led by a BuildSubrecordHeader byte. A packet is sent
        /// when it reaches the negotiated exchange buffer size, and after each window of packets
        /// the sender waits for an incoming packet. Finally the listener learns the totals and
        /// command 84 carries the record and byte counts.
        /// </summary>
        private void SendFileData()
        {
            bytesSent = 0L;
            string dateTime = GetFormattedDateTime();
            NotifyFileStarted(0, new string[] { sendFilePath }, virtualFileName, dateTime, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator());
            NativeStream input = uploadStream;
            try
            {
                try
                {
                    if (input == null)
                    {
                        input = new ContentReader(sendFilePath);
                    }
                    // The hash for a signed receipt covers the bytes actually sent, which are read
                    // after encoding, and is skipped for routed files.
                    if (UseSignedReceipt() && !IsRouted())
                    {
                        outgoingHeader.BeginHash();
                    }
                    processedFile = "";
                    input = PrepareOutgoingStream(input);
                    // Progress is reported against the encoded temp file when there is one,
                    // otherwise against the source path.
                    string reportedFile = processedFile.Length > 0 ? processedFile : sendFilePath;
                    int creditUsed = 1;
                    bytesSent = recordCount = 0;
                    int bufferSize = OdetteHelpers.ResolveBufferSize(recordFormat, UseCompression() || UseFileSecurity(), maxRecordSize);
                    // A resolved size of 0 means no fixed records; reads then use a 4096-byte
                    // buffer.
                    byte[] buffer = bufferSize > 0 ? new byte[bufferSize] : new byte[4096];
                    input = new DecryptStream(input);
                    PacketBuilder builder = new PacketBuilder(true);
                    builder.AppendText("D");
                    while (true)
                    {
                        int read = input.ReadBlock(buffer);
                        if (read < 0)
                        {
                            break;
                        }
                        int offset = 0;
                        int exchangeBufferSize = localSession.GetBufferSize();
                        bytesSent += read;
                        while (offset < read)
                        {
                            // Each subrecord holds at most 63 bytes, the most the six length bits
                            // allow, and no more than the room left in the packet after its header
                            // byte. Example: a 200-byte block with only D in a 4096-byte packet
                            // yields subrecords of 63, 63, 63 and 11 bytes.
                            int count = System.Math.Min(63, read - offset);
                            count = System.Math.Min(count, exchangeBufferSize - (builder.GetLength() + 1));
                            // With fixed records, the last subrecord of each block closes a record
                            // and is counted. Without them, only the last subrecord of the whole
                            // stream, when the DecryptStream wrapper has nothing pending, is
                            // flagged.
                            bool endOfRecord = bufferSize != 0 && offset + count >= read;
                            if (endOfRecord)
                            {
                                recordCount++;
                            }
                            if (bufferSize == 0)
                            {
                                endOfRecord = offset + count >= read && !((DecryptStream)input).HasPendingData();
                            }
                            builder.AppendFlags(BuildSubrecordHeader(endOfRecord, false, count));
                            if (UseSignedReceipt() && !IsRouted())
                            {
                                outgoingHeader.UpdateHash(ByteConverter.Slice(buffer, offset, count));
                            }
                            builder.AppendBytes(buffer, offset, count);
                            offset += count;
                            if (builder.GetLength() >= exchangeBufferSize)
                            {
                                builder.Finish();
                                lock (syncRoot)
                                {
                                    SendPacket(builder.ToArray());
                                }
                                int remaining = read - offset;
                                // Progress leaves out the bytes of this block not yet sent:
                                // bytesSent minus the remainder of the block.
                                NotifyDataChunk(0, reportedFile, virtualFileName, dateTime, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), bytesSent - remaining, AuthenticatorBase.EmptyBytes);
                                // Example with window 3: after packets 1 and 2 creditUsed rises to
                                // 3; after packet 3 the sender waits for the next incoming packet
                                // and starts again at 1.
                                if (creditUsed == GetWindowSize())
                                {
                                    WaitForResponse();
                                    creditUsed = 1;
                                }
                                else
                                {
                                    creditUsed++;
                                }
                                builder = new PacketBuilder(true);
                                builder.AppendText("D");
                            }
                        }
                    }
                    // A length above 1 means the builder holds more than the D prefix, so a partly
                    // filled last packet is still sent.
                    if (builder.GetLength() > 1)
                    {
                        builder.Finish();
                        SendPacket(builder.ToArray());
                        NotifyDataChunk(0, reportedFile, virtualFileName, dateTime, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), bytesSent, AuthenticatorBase.EmptyBytes);
                        if (creditUsed == GetWindowSize())
                        {
                            WaitForResponse();
                        }
                    }
                    DoEvents();
                }
                catch (System.Exception ex)
                {
                    throw new EdiException(679, "Error sending files specified: " + EdiException.GetMessage(ex));
                }
            }
            finally
            {
                // Streams are closed and the encoded temp file deleted only when AutoCloseStreams
                // is set; close errors are ignored.
                if (input != null && AutoCloseStreams)
                {
                    try
                    {
                        input.Close();
                        if (processedFile.Length > 0)
                        {
                            new FileHelper(processedFile).Delete();
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    input = null;
                }
                // The hash is finished even when sending failed, so the header's state is closed
                // for this file.
                if (UseSignedReceipt() && !IsRouted())
                {
                    outgoingHeader.FinishHash();
                }
            }
            bool[] accept = new bool[] { true };
            NotifyFileReceived(0, sendFilePath, virtualFileName, dateTime, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), 0, "", bytesSent, outgoingHeader.GetFileHash(), accept);
            // Command 84 carries the totals; the peer's end-file answer is then awaited and
            // dispatched.
            SendCommandAndWait(84);
        }

        /// <summary>
        /// Bit value 128 marks end of record, 64 marks compression, and the low six bits hold the
        /// length. Example: end of record with 20 bytes gives 128 + 20 = 148. A length of 70 would
        /// be masked to 6, so callers keep lengths at 63 or below.
        /// </summary>
        private byte BuildSubrecordHeader(bool endOfRecord, bool compressed, int length)
        {
            int flags = 0;
            flags += endOfRecord ? 128 : 0;
            flags += compressed ? 64 : 0;
            flags += length & 63;
            return (byte)flags;
        }

        private void SendCommandAndWait(int command)
        {
            SendCommand(command, true);
        }

        /// <summary>
        /// Builds the command's body into a PacketBuilder, sends it and logs it; any build or send
        /// failure becomes error 678. With waitForReply it then waits and dispatches the reply, so
        /// one call can drive several further exchanges.
        /// </summary>
        private void SendCommand(int command, bool waitForReply)
        {
            // Negative end responses need protocol version 2 or higher; older versions get error
            // 688 before anything is built.
            if (command == 78 && protocolVersion < 2)
            {
                throw new EdiException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
            }
            PacketBuilder builder = new PacketBuilder(true);
            try
            {
                switch (command)
                {
                    case 88:
                        localSession.WriteTo(builder);
                        break;
                    case 72:
                        outgoingHeader.WriteTo(builder, protocolVersion);
                        break;
                    case 82:
                        builder.AppendText("R");
                        break;
                    case 67:
                        builder.AppendText("C");
                        builder.AppendPadded("", 2, "Reserved");
                        break;
                    // A positive start-file answer carries a zero restart position, 17 digits wide
                    // at version 3 and 9 wide before.
                    case 50:
                        if (protocolVersion == 3)
                        {
                            builder.AppendText("2");
                            builder.AppendNumber(0L, 17, "");
                        }
                        else
                        {
                            builder.AppendText("2");
                            builder.AppendNumber(0L, 9, "");
                        }
                        break;
                    // A refusal carries the two-character reason and a Y or N retry flag; at
                    // version 3, a three-wide text length and the text follow.
                    case 51:
                        builder.AppendText("3");
                        builder.AppendText(answerReasonCode);
                        builder.AppendText(allowRetry ? "Y" : "N");
                        if (protocolVersion == 3)
                        {
                            builder.AppendNumber((long)answerReasonText.Length, 3, "Answer Reason Length");
                            builder.AppendText(answerReasonText);
                        }
                        break;
                    case 53:
                        builder.AppendText("5");
                        builder.AppendNumber(99L, 2, "");
                        break;
                    // Refusing a received file with N sets the phase back to 2.
                    case 52:
                        builder.AppendText("4");
                        builder.AppendText(acceptFile ? "Y" : "N");
                        if (!acceptFile)
                        {
                            sessionPhase = 2;
                        }
                        break;
                    // End-of-file totals: record count and bytes sent, in 17- and 17-wide fields
                    // at version 3 and 9- and 12-wide fields before.
                    case 84:
                        if (protocolVersion == 3)
                        {
                            builder.AppendText("T");
                            builder.AppendNumber((long)recordCount, 17, "");
                            builder.AppendNumber(bytesSent, 17, "Total Sent");
                        }
                        else
                        {
                            builder.AppendText("T");
                            builder.AppendNumber((long)recordCount, 9, "");
                            builder.AppendNumber(bytesSent, 12, "Total Sent");
                        }
                        break;
                    case 80:
                        builder.AppendText("P");
                        break;
                    // Resetting right after writing keeps a reason code set for this end-session
                    // from reaching a later one.
                    case 70:
                        endSession.WriteTo(builder, protocolVersion);
                        endSession.Reset();
                        break;
                    // Both response forms are signed with receiptSigningCert only when signed
                    // receipts apply; the routing state is passed along to the record.
                    case 69:
                        outgoingResponse.WriteEnvelope(builder, protocolVersion, UseSignedReceipt() ? receiptSigningCert : null, syncRoot, IsRouted());
                        break;
                    case 78:
                        outgoingResponse.WriteReasonRecord(builder, protocolVersion, UseSignedReceipt() ? receiptSigningCert : null, syncRoot, IsRouted());
                        break;
                    case 74:
                        builder.AppendText("J");
                        break;
                }
                builder.Finish();
                SendBytes(builder.ToArray());
                LogPacket(0, builder.ToArray());
            }
            catch (System.Exception ex)
            {
                throw new EdiException(678, "Error building packet to send: " + EdiException.GetMessage(ex));
            }
            if (waitForReply)
            {
                WaitForResponse();
                HandleIncomingCommand();
            }
        }

        /// <summary>
        /// TLS is stopped only for a TLS session before the base socket is closed.
        /// </summary>
        private void Disconnect()
        {
            if (IsSessionOpen())
            {
                StopTls();
            }
            base.CloseSocket();
        }

        /// <summary>
        /// Parses the peer's start-session packet and negotiates. The peer's version is adopted
        /// unless enforceProtocolVersion demands a match, in which case the session ends with
        /// reason 10. SSID and password must match the expected values. Credit may only shrink: a
        /// peer asking for more than the local window is an error; otherwise its value becomes the
        /// window. Buffer size takes the smaller value, so local 4096 with peer 2048 gives 2048.
        /// </summary>
        private void HandleStartSessionResponse()
        {
            remoteSession.Parse(packet, 0);
            if (remoteSession.GetVersion() != GetProtocolVersion() && enforceProtocolVersion)
            {
                endSession.SetReasonCode(10);
                SendCommand(70, false);
                throw new EdiException(671, "Server does not support current OFTP version.");
            }
            SetProtocolVersion(remoteSession.GetVersion());
            if (!remoteSession.GetSsid().Equals(localSsid))
            {
                throw new EdiException(672, "Server supplied an invalid SSID code.");
            }
            if (!remoteSession.GetPassword().Equals(localPassword))
            {
                throw new EdiException(674, "Server supplied an invalid password.");
            }
            if (GetWindowSize() < remoteSession.GetCredit())
            {
                throw new EdiException(671, "OFTP protocol error.");
            }
            SetWindowSize(remoteSession.GetCredit());
            if (remoteSession.GetBufferSize() < localSession.GetBufferSize())
            {
                localSession.SetBufferSize(remoteSession.GetBufferSize());
            }
            // At version 3 both sides must agree on secure authentication; the message says which
            // side asked for it.
            if (protocolVersion == 3 && IsSecureAuthRequired() != remoteSession.IsSecureAuthentication())
            {
                if (UseSecureAuthentication())
                {
                    throw new EdiException(671, "Server does not support secure authorization.");
                }
                throw new EdiException(671, "Server requires secure authorization.");
            }
        }

        /// <summary>
        /// Answers a peer challenge. The length is read from bytes 1 and 2 and the following bytes
        /// are decrypted with the authentication certificate, with the additional decryption
        /// certificate as a second choice. The reply is S followed by the plaintext. A decrypt
        /// failure ends the session with reason 12 before error 671 is thrown, and the peer's next
        /// packet is dispatched.
        /// </summary>
        private void HandleAuthenticationChallenge()
        {
            int length = PacketBuilder.ReadLength(packet[1], packet[2]);
            byte[] challenge = ByteConverter.Slice(packet, 3, length);
            CmsEncoder decryptor = new CmsEncoder(new SmimeLogger(this), new object());
            try
            {
                decryptor.SetInputData(challenge);
                decryptor.SetCertificate(authenticationCert);
                decryptor.SetSecondaryCertificate(additionalDecryptionCert);
                decryptor.Decrypt();
            }
            catch (System.Exception ex)
            {
                string message = "Authentication failed: " + EdiException.GetMessage(ex);
                endSession.SetReasonCode(12);
                endSession.SetReasonText(message);
                SendCommand(70, false);
                throw new EdiException(671, message);
            }
            PacketBuilder builder = new PacketBuilder(true);
            builder.AppendText("S");
            builder.AppendBytes(decryptor.GetOutputData());
            builder.Finish();
            SendPacket(builder.ToArray());
            WaitForResponse();
            HandleIncomingCommand();
        }

        /// <summary>
        /// Decides whether to accept the peer's file. Refusals go out as command 51 with a reason:
        /// 14 when this side cannot receive, 02 for a wrong destination (also ending the session
        /// and throwing), 01 for a target outside receivePath, 13 for an existing file without
        /// overwrite, or the listener's code. Acceptance raises FireStartTransfer, clears the
        /// credit counter and sends command 50.
        /// </summary>
        private void HandleStartFile()
        {
            incomingHeader.Parse(packet, 0, protocolVersion);
            answerReasonCode = "";
            answerReasonText = "";
            if (!localSession.CanReceive())
            {
                answerReasonCode = "14";
                answerReasonText = "The client cannot receive files (SSIDSR=S).";
                SendCommand(51, true);
                receiving = false;
                return;
            }
            if (acceptAnySfidCode)
            {
                destinationCode = incomingHeader.GetDestination();
                sfidCode = incomingHeader.GetOriginator();
            }
            else
            {
                // The destination may match either the configured destination code or the local
                // SSID.
                if (!destinationCode.Equals(incomingHeader.GetDestination()) && !localSession.GetSsid().Equals(incomingHeader.GetDestination()))
                {
                    answerReasonCode = "02";
                    answerReasonText = "Unexpected destination.";
                    SendCommand(51, true);
                    RunDisconnectSequence();
                    throw new EdiException(676, "Server returned an invalid client SFID code.");
                }
                // An unexpected originator throws 673 without sending a refusal first.
                if (!sfidCode.Equals(incomingHeader.GetOriginator()))
                {
                    throw new EdiException(673, "Server supplied an invalid SFID code.");
                }
            }
            // Record formats 2 and 3 count incoming records, so the count starts again for each
            // such file.
            recordFormat = incomingHeader.GetRecordFormat();
            if (recordFormat == 2 || recordFormat == 3)
            {
                recordCount = 0;
            }
            maxRecordSize = incomingHeader.GetMaxRecordSize();
            // At version 3, security level, compression, signed receipt and description come from
            // the header, so decoding follows the sender's choices.
            if (protocolVersion == 3)
            {
                restartPosition = incomingHeader.GetRestartPosition();
                fileSecurityLevel = incomingHeader.GetSecurityLevel();
                compressFiles = incomingHeader.GetCompression() == 1;
                signedReceipt = ByteConverter.EqualsIgnoreCase(incomingHeader.GetSignedReceipt(), "Y");
                fileDescription = incomingHeader.GetDescription();
            }
            else
            {
                restartPosition = incomingHeader.GetRestartPosition();
            }
            // The target is receivePath joined with receivedFileNameFormat after the header fills
            // in its placeholders; an empty receivePath gives an empty target.
            receivedFileNames[0] = receivePath.Length <= 0 ? "" : System.IO.Path.Combine(receivePath, incomingHeader.FormatFileName(receivedFileNameFormat));
            // Rejects names that resolve outside receivePath, such as ones with parent-folder
            // parts, before the listener sees the file.
            if (receivedFileNames[0].Length > 0 && !IsInsideReceivePath(receivedFileNames[0]))
            {
                answerReasonCode = "01";
                answerReasonText = "Invalid file name.";
                SendCommand(51, true);
                receiving = false;
                return;
            }
            // One-element arrays let the listener change acceptance, target path, overwrite, error
            // code and error text in place.
            bool[] accept = new bool[] { true };
            bool[] overwriteFile = new bool[] { overwrite };
            int[] errorCode = new int[1];
            string[] errorText = new string[] { "" };
            NotifyFileHeader(incomingHeader.GetVirtualFileName(), incomingHeader.FormatDateTime(virtualFileDateFormat), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), accept, receivedFileNames, overwriteFile, errorCode, errorText);
            if (UseSignedReceipt() && !IsRouted())
            {
                incomingHeader.BeginHash();
            }
            answerReasonCode = "";
            // A rejection with no text gets the standard text for its reason code.
            if (!accept[0])
            {
                answerReasonCode = OdetteHelpers.FormatSequenceNumber(errorCode[0]);
                answerReasonText = errorText[0];
                if (answerReasonText == null || answerReasonText.Length == 0)
                {
                    answerReasonText = OdetteHelpers.ParseErrorText(answerReasonCode);
                }
            }
            else if (downloadStream != null)
            {
                receivedFileNames[0] = "";
            }
            else if (!overwriteFile[0] && new FileHelper(receivedFileNames[0]).Exists())
            {
                answerReasonCode = "13";
                answerReasonText = "File exists and overwrite is set to false.";
            }
            else if (overwriteFile[0] && new FileHelper(receivedFileNames[0]).Exists())
            {
                new FileHelper(receivedFileNames[0]).Delete();
            }
            // A refusal waits for the peer's reply and dispatches it. Acceptance sends command 50
            // without waiting, because the data packets are then handled in OnDataReceived.
            if (answerReasonCode.Length > 0)
            {
                SendCommandAndWait(51);
            }
            else
            {
                NotifyFileStarted(1, receivedFileNames, incomingHeader.GetVirtualFileName(), incomingHeader.FormatDateTime(virtualFileDateFormat), incomingHeader.GetDestination(), incomingHeader.GetOriginator());
                creditCounter = 0;
                SendCommand(50, false);
            }
        }

        /// <summary>
        /// The base path is normalized to end in one separator, and the target must start with it
        /// and be longer. Example: base C:\in becomes C:\in\; C:\in\a.txt passes, while
        /// C:\inbox\a.txt and C:\in\..\x.txt fail. Any path error counts as outside.
        /// </summary>
        private bool IsInsideReceivePath(string path)
        {
            try
            {
                string basePath = System.IO.Path.GetFullPath(receivePath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                string fullPath = System.IO.Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase) && fullPath.Length > basePath.Length;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private void HandleStartFilePositive()
        {
            string answer = ByteConverter.ToText(packet, 1, packet.Length - 2);
        }

        /// <summary>
        /// Always throws 671. At version 3 with reason text, the message is reason: text; otherwise
        /// it is the standard text for the reason, with its own wording for 13. Layout: reason at
        /// bytes 1 to 2, retry flag at 3, text length at 4 to 6, text from 7. A Y flag, in either
        /// case, sets retry first so the Retry setting reports it.
        /// </summary>
        private void HandleStartFileNegative()
        {
            int reason = int.Parse(ByteConverter.ToText(packet, 1, 2));
            string retryFlag = ByteConverter.ToText(packet, 3, 1);
            if (ByteConverter.EqualsIgnoreCase(retryFlag, "y"))
            {
                retry = true;
            }
            if (protocolVersion == 3)
            {
                int textLength = int.Parse(ByteConverter.ToText(packet, 4, 3));
                if (textLength > 0)
                {
                    string text = ByteConverter.ToText(packet, 7, textLength);
                    throw new EdiException(671, reason + ": " + text);
                }
            }
            string message = OdetteHelpers.FileErrorText(reason);
            if (reason == 13)
            {
                message = "File exists and overwrite is set to false.";
            }
            throw new EdiException(671, message);
        }

        /// <summary>
        /// Byte 1 is the peer's change-direction flag. On Y, or when SendCDAfterEFPA is set, this
        /// side sends command 82 and handles the reply.
        /// </summary>
        private void HandleEndFilePositive()
        {
            string changeDirection = ByteConverter.ToText(packet, 1, 1);
            if (changeDirection.Equals("Y") || sendCdAfterEfpa)
            {
                SendCommandAndWait(82);
            }
        }

        /// <summary>
        /// Parses the peer's end response, adopts its destination and originator codes and reports
        /// it to the listener. When the user-data text decodes to bytes and the file was not
        /// routed, those bytes must equal the record's user-data bytes, and the signature is then
        /// checked against receiptVerificationCert.
        /// </summary>
        private void HandleEndResponse()
        {
            incomingResponse.ParseHeaderRecord(packet, 0, protocolVersion);
            SetDestinationCode(incomingResponse.GetDestination());
            SetSfidCode(incomingResponse.GetOriginator());
            string[] userData = new string[] { incomingResponse.GetUserDataText() };
            NotifyProgress(incomingResponse.GetFileName(), incomingResponse.BuildTimestamp(virtualFileDateFormat), incomingResponse.GetDestination(), incomingResponse.GetOriginator(), incomingResponse.GetCreator(), incomingResponse.GetReasonCode(), incomingResponse.GetReasonText(), userData, incomingResponse.GetSignatureText(), 0);
            byte[] expectedHash = ByteConverter.Decode(userData[0]);
            byte[] signature = incomingResponse.GetSignatureBytes();
            if (expectedHash.Length > 0 && !IsRouted())
            {
                if (!ArrayComparer.AreEqual(expectedHash, incomingResponse.GetUserDataBytes()))
                {
                    throw new EdiException(682, "Received hash did not match original hash.");
                }
                CmsEncoder verifier = new CmsEncoder(new SmimeLogger(this), new object());
                verifier.SetUseOaep(false);
                verifier.SetInputData(signature);
                verifier.SetSignerCertificate(receiptVerificationCert);
                verifier.VerifySignature();
            }
        }

        /// <summary>
        /// Same parsing and checks as HandleEndResponse. For files that are not routed, the reason
        /// code's text is then reported as error 671 without throwing.
        /// </summary>
        private void HandleNegativeEndResponse()
        {
            incomingResponse.ParseReasonRecord(packet, 0, protocolVersion);
            SetDestinationCode(incomingResponse.GetDestination());
            SetSfidCode(incomingResponse.GetOriginator());
            string[] userData = new string[] { incomingResponse.GetUserDataText() };
            NotifyProgress(incomingResponse.GetFileName(), incomingResponse.BuildTimestamp(virtualFileDateFormat), incomingResponse.GetDestination(), incomingResponse.GetOriginator(), incomingResponse.GetCreator(), incomingResponse.GetReasonCode(), incomingResponse.GetReasonText(), userData, incomingResponse.GetSignatureText(), 0);
            byte[] expectedHash = ByteConverter.Decode(userData[0]);
            byte[] signature = incomingResponse.GetSignatureBytes();
            if (expectedHash.Length > 0 && !IsRouted())
            {
                if (!ArrayComparer.AreEqual(expectedHash, incomingResponse.GetUserDataBytes()))
                {
                    throw new EdiException(682, "Received hash did not match original hash.");
                }
                CmsEncoder verifier = new CmsEncoder(new SmimeLogger(this), new object());
                verifier.SetUseOaep(false);
                verifier.SetInputData(signature);
                verifier.SetSignerCertificate(receiptVerificationCert);
                verifier.VerifySignature();
            }
            if (!IsRouted())
            {
                string message = OdetteHelpers.ReasonText(incomingResponse.GetReasonCode());
                NotifyError(671, message);
            }
        }

        /// <summary>
        /// Reads the two-digit reason at bytes 1 to 2; at version 3 with a longer packet, a
        /// three-digit length at 3 to 5 and text from 6 are added in parentheses. Reasons 3 and 4
        /// throw 675 and 677, 9 throws 201, other listed reasons throw 671, and an unlisted reason
        /// only clears receiving. Example: reason 9 with text idle gives 201 with Timeout. (idle).
        /// </summary>
        private void HandleEndSession()
        {
            int reason = int.Parse(ByteConverter.ToText(packet, 1, 2));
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
            if (protocolVersion == 3 && packet.Length > 6)
            {
                int textLength = int.Parse(ByteConverter.ToText(packet, 3, 3));
                string text = ByteConverter.ToText(packet, 6, textLength);
                if (text.Length > 0)
                {
                    message = message + " (" + text + ")";
                }
            }
            switch (reason)
            {
                case 3:
                    throw new EdiException(675, message);
                case 4:
                    throw new EdiException(677, message);
                case 9:
                    throw new EdiException(201, message);
                case 1:
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 99:
                    throw new EdiException(671, message);
                default:
                    receiving = false;
                    return;
            }
        }

        /// <summary>
        /// Reason and optional text are read as in HandleEndSession, and the message is prefixed
        /// with the reason, for example [EFNA:5]. Receiving is cleared before throwing so a
        /// spinning receive loop can stop.
        /// </summary>
        private void HandleEndFileNegative()
        {
            int reason = int.Parse(ByteConverter.ToText(packet, 1, 2));
            string message = "[EFNA:" + reason + "] ";
            message += OdetteHelpers.FileErrorTextExtended(reason);
            if (protocolVersion == 3 && packet.Length > 6)
            {
                int textLength = int.Parse(ByteConverter.ToText(packet, 3, 3));
                string text = ByteConverter.ToText(packet, 6, textLength);
                if (text.Length > 0)
                {
                    message = message + " (" + text + ")";
                }
            }
            receiving = false;
            throw new EdiException(671, message);
        }

        private static int GetSubrecordLength(byte[] data)
        {
            return data[0] & 63;
        }

        /// <summary>
        /// Writes every subrecord of a D packet. From offset 1, each header byte gives a length in
        /// its low six bits and that many data bytes follow; the flag bits are not read here. Plain
        /// files of record format 2 or 3 count one record per subrecord. After each window of data
        /// packets, a credit packet (C plus two reserved characters) is sent and the counter reset.
        /// </summary>
        private void HandleDataPacket()
        {
            // With no sink open yet and no download stream, an existing target without overwrite
            // stops the file before anything is written.
            if (outputStream == null && downloadStream == null)
            {
                if (!overwrite && receivedFileNames[0].Length > 0 && new FileHelper(receivedFileNames[0]).Exists())
                {
                    throw new EdiException(681, "Local file exists and overwrite is set to false.");
                }
            }
            creditCounter++;
            int offset = 1;
            while (offset < packet.Length)
            {
                int length = GetSubrecordLength(ByteConverter.Slice(packet, offset, 1));
                offset++;
                if (UseSignedReceipt() && !IsRouted())
                {
                    incomingHeader.UpdateHash(ByteConverter.Slice(packet, offset, length));
                }
                WriteReceivedData(packet, offset, length);
                offset += length;
                if (!UseFileSecurity() && !UseCompression() && (recordFormat == 2 || recordFormat == 3))
                {
                    recordCount++;
                }
            }
            if (creditCounter >= GetWindowSize())
            {
                try
                {
                    PacketBuilder builder = new PacketBuilder(true);
                    builder.AppendText("C");
                    builder.AppendPadded("", 2, "Reserved");
                    builder.Finish();
                    SendPacket(builder.ToArray());
                    creditCounter = 0;
                }
                catch (System.Exception ex)
                {
                    throw new EdiException(678, "Error sending packet: " + EdiException.GetMessage(ex));
                }
            }
        }

        /// <summary>
        /// Closes the sink, or the download stream when AutoCloseStreams is set, and decodes a temp
        /// file into the target. The listener then sees the totals and may refuse the file through
        /// the accept array. Setting fileReceived and clearing receiving ends the spinning receive
        /// loop.
        /// </summary>
        private void HandleEndFile()
        {
            if (UseSignedReceipt() && !IsRouted())
            {
                incomingHeader.FinishHash();
            }
            try
            {
                if (outputStream != null)
                {
                    outputStream.Close();
                }
                else if (downloadStream != null && AutoCloseStreams)
                {
                    downloadStream.Close();
                }
                outputStream = null;
                // Only files written to a temp file for security or compression need decoding;
                // plain files are already at their target.
                if (tempReceiveFile.Length > 0)
                {
                    DecodeReceivedFile(receivedFileNames[0], tempReceiveFile);
                }
            }
            catch (System.Exception ex)
            {
                NotifyError(679, "Error closing file: " + EdiException.GetMessage(ex));
                throw new EdiException(679, "Error closing file: " + EdiException.GetMessage(ex));
            }
            acceptFile = true;
            bool[] accept = new bool[] { acceptFile };
            NotifyFileReceived(1, receivedFileNames[0], incomingHeader.GetVirtualFileName(), incomingHeader.FormatDateTime(virtualFileDateFormat), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), outgoingResponse.GetReasonCode(), outgoingResponse.GetReasonText(), bytesReceived, incomingHeader.GetFileHash(), accept);
            acceptFile = accept[0];
            // A file that needs routing and is addressed to the local SSID raises FireFileRouted
            // with its route code.
            if (incomingHeader.IsRoutingRequired() && incomingHeader.GetDestination().Equals(localSession.GetSsid()))
            {
                NotifyFileClosed(receivedFileNames[0], incomingHeader.GetRouteCode());
            }
            fileReceived = true;
            receiving = false;
            CollectionUtil.Notify(syncRoot);
        }

        /// <summary>
        /// Reverses EncodeStream: decrypt, then decompress, then verify, each stage writing a new
        /// temp file and deleting its input on success. A failing stage sets reason 33, 32 or 31
        /// (only when no reason is set yet), reports it and skips later stages. On success the
        /// result is moved to target, deleting target first when overwrite is set. Any other error
        /// becomes 679 and is thrown.
        /// </summary>
        private string DecodeReceivedFile(string target, string source)
        {
            ContentReader reader = null;
            EdiWriter writer = null;
            bool failed = false;
            string decryptedFile = "";
            string decompressedFile = "";
            string verifiedFile = "";
            try
            {
                if (UseFileEncryption())
                {
                    try
                    {
                        decryptedFile = OdetteHelpers.CreateTempFilePath(tempPath, target + ".decrypted", syncRoot);
                        CmsEncoder decryptor = new CmsEncoder(new SmimeLogger(this), new object());
                        decryptor.SetCertificate(decryptionCert);
                        decryptor.SetSecondaryCertificate(additionalDecryptionCert);
                        decryptor.SetInputFile(source);
                        decryptor.SetOutputFile(decryptedFile);
                        decryptor.Decrypt();
                        new FileHelper(source).Delete();
                        source = decryptedFile;
                    }
                    catch (System.Exception ex)
                    {
                        outgoingResponse.SetReasonCodeIfUnset(33);
                        outgoingResponse.SetReasonTextIfEmpty(OdetteHelpers.ReasonText(33));
                        NotifyError(671, 33 + ":" + OdetteHelpers.ReasonText(33) + " (" + EdiException.GetMessage(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        // A stage's partial output is deleted unless it became the new source.
                        if (!source.Equals(decryptedFile))
                        {
                            OdetteHelpers.DeleteFileQuietly(decryptedFile);
                        }
                    }
                }
                if (!failed && UseCompression())
                {
                    try
                    {
                        decompressedFile = OdetteHelpers.CreateTempFilePath(tempPath, target + ".decompressed", syncRoot);
                        reader = new ContentReader(source);
                        writer = new EdiWriter(decompressedFile);
                        // With decrypt and verify switched off, this decoder only decompresses.
                        CmsDecoder decoder = new CmsDecoder((LogSink)null, syncRoot, writer, true);
                        decoder.SetRuntimeSettings(GetRuntimeSettings());
                        decoder.SetDecrypt(false);
                        decoder.SetVerify(false);
                        decoder.ProcessStream("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", reader);
                        reader.Close();
                        reader = null;
                        writer.Close();
                        writer = null;
                        new FileHelper(source).Delete();
                        source = decompressedFile;
                    }
                    catch (System.Exception ex)
                    {
                        outgoingResponse.SetReasonCodeIfUnset(32);
                        outgoingResponse.SetReasonTextIfEmpty(OdetteHelpers.ReasonText(32));
                        NotifyError(671, 32 + ":" + OdetteHelpers.ReasonText(32) + " (" + EdiException.GetMessage(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            try
                            {
                                reader.Close();
                                reader = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        if (writer != null)
                        {
                            try
                            {
                                writer.Close();
                                writer = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        if (!source.Equals(decompressedFile))
                        {
                            OdetteHelpers.DeleteFileQuietly(decompressedFile);
                        }
                    }
                }
                if (!failed && UseFileSigning())
                {
                    try
                    {
                        verifiedFile = OdetteHelpers.CreateTempFilePath(tempPath, target + ".verified", syncRoot);
                        reader = new ContentReader(source);
                        writer = new EdiWriter(verifiedFile);
                        CmsEncoder verifier = new CmsEncoder(new SmimeLogger(this), new object());
                        // Both verification certificates are offered, so a signature from either
                        // one passes.
                        if (additionalVerificationCert != null)
                        {
                            verifier.GetSignerCerts().Add(additionalVerificationCert);
                        }
                        if (verificationCert != null)
                        {
                            verifier.GetSignerCerts().Add(verificationCert);
                        }
                        verifier.SetInputStream(reader);
                        verifier.SetOutputStream(writer);
                        verifier.VerifySignature();
                        reader.Close();
                        reader = null;
                        writer.Close();
                        writer = null;
                        new FileHelper(source).Delete();
                        source = verifiedFile;
                    }
                    catch (System.Exception ex)
                    {
                        outgoingResponse.SetReasonCodeIfUnset(31);
                        outgoingResponse.SetReasonTextIfEmpty(OdetteHelpers.ReasonText(31));
                        NotifyError(671, 31 + ":" + OdetteHelpers.ReasonText(31) + " (" + EdiException.GetMessage(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            try
                            {
                                reader.Close();
                                reader = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        if (writer != null)
                        {
                            try
                            {
                                writer.Close();
                                writer = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        if (!source.Equals(verifiedFile))
                        {
                            OdetteHelpers.DeleteFileQuietly(verifiedFile);
                        }
                    }
                }
                // Only runs when a stage applied. On failure the last intermediate file is kept or
                // deleted according to deleteOnError.
                if (UseFileSecurity() || UseCompression())
                {
                    if (failed)
                    {
                        if (deleteOnError)
                        {
                            new FileHelper(source).Delete();
                        }
                    }
                    else
                    {
                        if (overwrite)
                        {
                            new FileHelper(target).Delete();
                        }
                        if (!CollectionUtil.MoveFile(source, target))
                        {
                            string message = "Error processing file: Failed to move the result file from '" + source + "' to '" + target + "'.";
                            NotifyError(679, message);
                            throw new EdiException(679, message);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                NotifyError(679, "Error processing file: " + EdiException.GetMessage(ex));
                throw new EdiException(679, "Error processing file: " + EdiException.GetMessage(ex));
            }
            return target;
        }

        /// <summary>
        /// Opens the sink on the first subrecord of a file. A download stream gets a decoder that
        /// decrypts, decompresses and verifies as data arrives unless the file is routed, without
        /// requiring a signature. Otherwise a file is written, to a .tmp file when it must be
        /// decoded later. Every chunk is reported to the listener with the running byte total.
        /// </summary>
        private void WriteReceivedData(byte[] data, int offset, int length)
        {
            try
            {
                if (outputStream == null && downloadStream != null)
                {
                    CmsDecoder decoder = new CmsDecoder(new SmimeLogger(this), syncRoot, downloadStream);
                    decoder.SetRuntimeSettings(GetRuntimeSettings());
                    decoder.SetDecrypt(!IsRouted() && UseFileEncryption());
                    decoder.SetDecompress(!IsRouted() && UseCompression());
                    decoder.SetVerify(!IsRouted() && UseFileSigning());
                    decoder.SetCertificate(decryptionCert);
                    decoder.SetSecondaryCertificate(additionalDecryptionCert);
                    if (additionalVerificationCert != null)
                    {
                        decoder.AddSignerCertificate(additionalVerificationCert);
                    }
                    if (verificationCert != null)
                    {
                        decoder.AddSignerCertificate(verificationCert);
                    }
                    decoder.SetRequireSignature(false);
                    outputStream = new DeflaterOutputStream(decoder, AutoCloseStreams);
                }
                if (outputStream == null && receivedFileNames[0].Length > 0)
                {
                    bytesReceived = 0L;
                    string fileName = receivedFileNames[0];
                    if ((UseFileSecurity() || UseCompression()) && !IsRouted())
                    {
                        fileName = OdetteHelpers.CreateTempFilePath(tempPath, fileName + ".tmp", syncRoot);
                        tempReceiveFile = fileName;
                    }
                    else
                    {
                        tempReceiveFile = "";
                    }
                    outputStream = new EdiWriter(fileName);
                }
                bytesReceived += length;
                string reportedFile = tempReceiveFile.Length > 0 ? tempReceiveFile : receivedFileNames[0];
                NotifyDataChunk(1, reportedFile, incomingHeader.GetVirtualFileName(), incomingHeader.FormatDateTime(virtualFileDateFormat), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), bytesReceived, ByteConverter.Slice(data, offset, length));
                if (outputStream != null)
                {
                    outputStream.Write(data, offset, length);
                }
            }
            catch (System.Exception ex)
            {
                NotifyError(679, "Error writing data to file: " + EdiException.GetMessage(ex));
                throw new EdiException(679, "Error writing data to file: " + EdiException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Rebuilds packets from the socket. A header whose bytes 1 to 3 give 10 leads to a 6-byte
        /// payload; a length of 4 means an empty packet, which is skipped. Data packets (68) are
        /// written before logging, and 84 ends the file after logging. Clearing waitingForResponse
        /// releases WaitForResponse. Exceptions go to SetError instead of the socket layer, and
        /// CollectionUtil.Notify on syncRoot is always called.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool isLast)
        {
            try
            {
                switch (readState)
                {
                    case 0:
                        ArrayHelper.Copy(data, 0, header, headerOffset, data.Length);
                        headerOffset += data.Length;
                        if (headerOffset < header.Length)
                        {
                            SetBytesToRead(header.Length - headerOffset);
                        }
                        else
                        {
                            int packetLength = ByteConverter.ToInt(header, 1, 3);
                            if (packetLength - headerOffset == 0)
                            {
                                SetBytesToRead(4);
                                headerOffset = 0;
                            }
                            else
                            {
                                packet = new byte[packetLength - headerOffset];
                                SetBytesToRead(packetLength - headerOffset);
                                packetOffset = 0;
                                readState = 1;
                            }
                        }
                        break;
                    case 1:
                        ArrayHelper.Copy(data, 0, packet, packetOffset, data.Length);
                        packetOffset += data.Length;
                        if (packetOffset < packet.Length)
                        {
                            SetBytesToRead(packet.Length - packetOffset);
                        }
                        else
                        {
                            if (packet[0] == 68)
                            {
                                HandleDataPacket();
                            }
                            SetBytesToRead(4);
                            readState = 0;
                            LogPacket(1, packet);
                            if (packet[0] == 84)
                            {
                                HandleEndFile();
                            }
                            headerOffset = 0;
                            waitingForResponse = false;
                            // During a transfer an end-session packet is handled here, because no
                            // caller may be waiting for it.
                            if (transferActive && packet[0] == 70)
                            {
                                Disconnect();
                                HandleEndSession();
                            }
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                SetError(ex is EdiException ? (EdiException)ex : new EdiException(ex));
            }
            CollectionUtil.Notify(syncRoot);
        }

        /// <summary>
        /// Closes the current file sink, or the download stream when AutoCloseStreams is set, and
        /// ignores errors, so a dropped link leaves no file open.
        /// </summary>
        public override void OnDisconnect(int code, string description)
        {
            if (outputStream != null)
            {
                try
                {
                    outputStream.Close();
                }
                catch (System.Exception)
                {
                }
                outputStream = null;
            }
            else if (downloadStream != null && AutoCloseStreams)
            {
                try
                {
                    downloadStream.Close();
                }
                catch (System.Exception)
                {
                }
            }
            base.OnDisconnect(code, description);
        }

        /// <summary>
        /// Updates sessionPhase from the command and reports refusals, then logs recognised
        /// commands; unrecognised ones return before logging and before the speaker toggle.
        /// Outgoing arrays still carry their 4 header bytes, so their command is at index 4;
        /// incoming ones get the saved header put back for the log. Command 82 flips the speaker
        /// role whether it was sent or received.
        /// </summary>
        private void LogPacket(int direction, byte[] data)
        {
            int command = direction == 0 ? data[4] : data[0];
            bool incoming = direction == 1;
            switch (command)
            {
                case 73:
                    sessionPhase = 1;
                    break;
                case 88:
                    if (incoming)
                    {
                        sessionPhase = 2;
                    }
                    break;
                case 72:
                    sessionPhase = 3;
                    break;
                case 50:
                    sessionPhase = 4;
                    break;
                case 51:
                    sessionPhase = 9;
                    NotifyError(687, "File was not accepted by the destination.");
                    break;
                case 84:
                    sessionPhase = 5;
                    break;
                case 52:
                    sessionPhase = 6;
                    break;
                case 53:
                    sessionPhase = 6;
                    NotifyError(687, "File was not successfully received by the destination.");
                    break;
                case 70:
                    sessionPhase = 8;
                    break;
                case 69:
                    sessionPhase = 7;
                    break;
                case 78:
                    sessionPhase = 7;
                    if (incoming)
                    {
                        NotifyError(687, "The file was not processed successfully by the destination.");
                    }
                    break;
                case 68:
                case 67:
                case 82:
                case 80:
                case 74:
                case 65:
                case 83:
                    break;
                default:
                    return;
            }
            byte[] logged = data;
            if (direction == 1)
            {
                logged = new byte[data.Length + header.Length];
                ArrayHelper.Copy(header, 0, logged, 0, header.Length);
                ArrayHelper.Copy(data, 0, logged, header.Length, data.Length);
            }
            // Start-session packets are masked when MaskSensitiveData is on, before any other
            // transform.
            if (MaskSensitiveData() && command == 88)
            {
                logged = ApplyMaskPadding(logged);
            }
            if (friendlyLogFormat)
            {
                logged = CompressBytes(logged);
            }
            string commandName = OdetteHelpers.CommandName(command);
            NotifyPacketData(direction, logged, command, commandName);
            if (GetLogLevel() >= 1)
            {
                NotifyLog(1, (direction == 1 ? "Incoming [" : "Outgoing [") + command + "] " + commandName, "OFTP");
            }
            // At log level 3, the packet dump is added after the one-line summary that level 1
            // gives.
            if (GetLogLevel() >= 3)
            {
                string dump = friendlyLogFormat ? ByteConverter.ToDisplayString(logged) : ByteConverter.ToDisplayString(CompressBytes(logged));
                NotifyLog(1, dump, "OFTP");
            }
            if (command == 82)
            {
                ToggleSpeaker();
            }
        }

        /// <summary>
        /// The progress, error, file-received, file-started and data callbacks below are skipped
        /// once lastError is set, so nothing is reported after a failure. NotifyFileClosed,
        /// NotifyFileHeader, NotifyPacketData and NotifyLog only need a listener.
        /// </summary>
        public void NotifyProgress(string fileName, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] userData, string signature, int direction)
        {
            if (lastError == null && listener != null)
            {
                listener.FireEndResponse(fileName, dateTime, destination, originator, creator, reasonCode, reasonText, userData, signature, direction);
            }
        }

        /// <summary>
        /// Only the first error in a failing exchange reaches the listener; later ones are dropped
        /// while lastError is set.
        /// </summary>
        public override void NotifyError(int code, string description)
        {
            if (lastError == null && listener != null)
            {
                listener.FireError(code, description);
            }
        }

        public void NotifyFileReceived(int direction, string fileName, string virtualFile, string dateTime, string destination, string originator, int reasonCode, string reasonText, long bytes, string hash, bool[] accept)
        {
            if (lastError == null && listener != null)
            {
                listener.FireEndTransfer(direction, fileName, virtualFile, dateTime, destination, originator, reasonCode, reasonText, bytes, hash, accept);
            }
        }

        public void NotifyFileStarted(int direction, string[] fileNames, string virtualFile, string dateTime, string destination, string originator)
        {
            if (lastError == null && listener != null)
            {
                listener.FireStartTransfer(direction, fileNames, virtualFile, dateTime, destination, originator);
            }
        }

        public void NotifyDataChunk(int direction, string fileName, string virtualFile, string dateTime, string destination, string originator, long bytes, byte[] chunk)
        {
            if (lastError == null && listener != null)
            {
                listener.FireTransfer(direction, fileName, virtualFile, dateTime, destination, originator, bytes, chunk);
            }
        }

        public void NotifyFileClosed(string fileName, int routeCode)
        {
            if (listener != null)
            {
                listener.FireFileRouted(fileName, routeCode);
            }
        }

        /// <summary>
        /// The listener changes the array elements in place; HandleStartFile reads them back after
        /// this returns.
        /// </summary>
        public void NotifyFileHeader(string virtualFile, string dateTime, string destination, string originator, bool[] accept, string[] fileNames, bool[] overwriteFile, int[] errorCode, string[] errorText)
        {
            if (listener != null)
            {
                listener.FireAcceptFile(virtualFile, dateTime, destination, originator, accept, fileNames, overwriteFile, errorCode, errorText);
            }
        }

        public void NotifyPacketData(int direction, byte[] data, int command, string commandName)
        {
            if (listener != null)
            {
                listener.FirePacketTrail(direction, data, command, commandName);
            }
        }

        public override void NotifyLog(int level, string message, string logType)
        {
            if (listener != null)
            {
                listener.FireLog(level, message, logType);
            }
        }

        /// <summary>
        /// Returns a copy with the eight bytes at indexes 31 to 38 set to 42, leaving the input
        /// unchanged. The input must be at least 39 bytes long, or the indexing throws.
        /// </summary>
        public static byte[] ApplyMaskPadding(byte[] data)
        {
            byte[] masked = new byte[data.Length];
            ArrayHelper.Copy(data, 0, masked, 0, masked.Length);
            for (int index = 0; index < 8; index++)
            {
                masked[31 + index] = 42;
            }
            return masked;
        }

        /// <summary>
        /// Passes the bytes through a TextBuffer and returns its bytes; LogPacket applies it for
        /// the friendly log format.
        /// </summary>
        public static byte[] CompressBytes(byte[] data)
        {
            TextBuffer buffer = new TextBuffer();
            buffer.Append(data);
            return buffer.ToBytes();
        }
    }
}
