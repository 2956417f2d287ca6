/*
 * Runs one OFTP session on a socket through MllpSocketBase. Incoming bytes reach OnDataReceived,
 * which rebuilds length-prefixed commands in lastCommand and passes them to HandleCommand.
 * Outgoing commands are built by SendCommand and written by SendPacket. Actions the application
 * starts, such as sending a file, handing over the turn or ending the session, run through
 * ProcessState and RunState while holding SyncRoot, and several of them wait for the peer's reply.
 * Files being sent pass through PrepareUpload and EncodeStream and then go out as subrecords from
 * SendFileData; received data is written by WriteReceivedData and unwrapped by DecodeFile.
 * TracePacket sees every packet in both directions, advances exchangeState, and calls
 * ToggleDirection on each "R" to flip isSender.
 */
using System;
using System.IO;
using System.Threading;

namespace ConnectionProperties
{
    internal sealed class OftpSession : MllpSocketBase
    {
        /// <summary>
        /// The owning host. Every Notify method and the fallback in CreateCertificate go through
        /// it, and many branches below test its flags.
        /// </summary>
        private OftpHost host = null;
        /// <summary>
        /// Full bytes of the most recently completed incoming command, starting with its four-byte
        /// length prefix. The command code is therefore at index 4, and every parser reads its
        /// fields at fixed offsets from 5 on. RunState also reads index 4 after sending, to see
        /// what the peer last sent.
        /// </summary>
        private byte[] lastCommand = ConfigurableBase.EmptyBytes; // Last Command Received
        /// <summary>
        /// Collects the four prefix bytes. OnDataReceived passes bytes 1 to 3 to StringUtil.a and
        /// uses the result as the size of the whole command, these four bytes included.
        /// </summary>
        private byte[] lengthHeader = new byte[4]; // Input Command Length
        /// <summary>
        /// Bytes sent in this side's own authentication challenge (HandleCommand case 74). They are
        /// kept until the peer's command 83 arrives and is compared with them byte for byte.
        /// </summary>
        private byte[] challenge = ConfigurableBase.EmptyBytes; // Challenge
        /// <summary>
        /// Number of bytes of lastCommand filled so far. It starts at 4 because the prefix is
        /// copied in before any body bytes arrive.
        /// </summary>
        private int commandOffset = 0; // Input Command Length
        /// <summary>
        /// Number of the four prefix bytes received so far. It returns to 0 after each complete
        /// command.
        /// </summary>
        private int headerOffset = 0; // Length of input (command) length
        /// <summary>
        /// Reader position in OnDataReceived: 0 while collecting the prefix, 1 while collecting the
        /// command body.
        /// </summary>
        private int inputState = 0; // Input state
        /// <summary>
        /// Action number RunState is executing. RunState saves the previous value and restores it
        /// in a finally block, so a nested ProcessState leaves the outer value in place when it
        /// returns.
        /// </summary>
        private int state = 0; // State
        /// <summary>
        /// Wherever a CertificateSigner is set up, 0 selects the algorithm name 3DES and 1 selects
        /// AESCBC256; other values set no algorithm name. Together with receiptHashAlgorithm it
        /// also picks the cipher suite in BuildStartFile.
        /// </summary>
        private int encryptionAlgorithm = 0; // Encryption algorithm
        /// <summary>
        /// Valid range is 0 to 2, enforced by SetReceiptHashAlgorithm. BuildStartFile throws if it
        /// meets any other value while security or a signed receipt applies.
        /// </summary>
        private int receiptHashAlgorithm = 0; // Receipt hash algorithm
        /// <summary>
        /// The Is...Required helpers read this as bits: 1 means encryption, 2 signing, 3 both and 0
        /// neither. It only has effect at protocol version 3 or higher, and on receipt it is taken
        /// from the peer's start-file header.
        /// </summary>
        private int securityLevel = 0; // Security level
        /// <summary>
        /// Starts at 3, and HandleStartSession overwrites it with the peer's value. Version 3
        /// selects the wider numeric fields and the extra header fields; below 2, SendCommand
        /// refuses command 78.
        /// </summary>
        private int protocolVersion = 3; // OFTP Version
        /// <summary>
        /// Set from the received start-file header when its compression algorithm is 1. Only
        /// IsCompressed reads it, and that check also requires version 3.
        /// </summary>
        private bool compression = false; // Compression
        /// <summary>
        /// Whether an existing local file may be replaced. HandleStartFile lets the host change it,
        /// and both HandleData and DecodeFile act on it.
        /// </summary>
        private bool overwrite = false; // Overwrite
        private bool receivingFile = false; // Receiving a file
        /// <summary>
        /// Set at the end of HandleEndFile. The next incoming "R" (case 82) then sends the
        /// end-to-end receipt once and clears this flag.
        /// </summary>
        private bool fileEnded = false; // Receiving file step
        /// <summary>
        /// Taken from the "Y" flag in the received start-file header. Through
        /// IsSignedReceiptRequested it turns on running hash updates and the signing of receipts.
        /// </summary>
        private bool signedReceipt = false; // Signed end-to-end response requested
        /// <summary>
        /// True while this side holds the sending turn. TracePacket flips it through
        /// ToggleDirection on every "R" command, incoming or outgoing.
        /// </summary>
        private bool isSender = false; // Sender
        /// <summary>
        /// Set when a start-file command arrives. HandleData treats data arriving while this is
        /// false as the end of the file, and interrupt action 6 sends an end-session only while it
        /// is set.
        /// </summary>
        private bool fileStarted = false;
        /// <summary>
        /// True only during RunState action 7, and the interrupt path clears it. SendFileData
        /// checks it before each subrecord and stops when it is false, after which action 7 throws.
        /// </summary>
        private bool sendActive = false;
        /// <summary>
        /// Holds the host's decision from HandleEndFile. SendCommand(52) writes it as Y or N, and
        /// case 82 sends a receipt only when it is true.
        /// </summary>
        private bool acceptTransfer = true;
        /// <summary>
        /// When true and this side is the sender, an incoming "P" (80) is answered with "R" to hand
        /// over the turn.
        /// </summary>
        private bool confirmFileSent = true; // Confirm file sent
        private bool checkImmediateEfna = false; // Check immediate EFNA
        private string lastProcessedFile = ""; // Last file name processed
        private string lastCreatedFile = ""; // Last file name created
        /// <summary>
        /// When sending, these two fill the start-file header. HandleStartFile and the receipt
        /// handlers overwrite them with the peer's values swapped, so replies are addressed to the
        /// other side.
        /// </summary>
        private string destinationId = ""; // Destination OdetteID
        private string originatorId = ""; // Originator OdetteID
        /// <summary>
        /// Directory passed to CodeLookup.L for the intermediate files of encoding and decoding.
        /// </summary>
        private string tempPath = ""; // Temporary path
        /// <summary>
        /// Received files are placed under this directory. An empty value leaves the local name
        /// empty, so no file is opened for the data.
        /// </summary>
        private string downloadDirectory = "."; // Download directory
        /// <summary>
        /// Always one slot, so the array itself can be handed to the host, which may replace the
        /// local name. Slot 0 starts as null.
        /// </summary>
        private string[] localFileNames = new string[1]; // Local file name
        /// <summary>
        /// Non-empty only when received data went to an intermediate file. HandleEndFile hands that
        /// file to DecodeFile, or OnFileClosed hands it to FilePath.a.
        /// </summary>
        private string tempFileName = ""; // Temporary Unencoded Filename
        private string fileDescription = ""; // File Description
        /// <summary>
        /// File that SendFileData reads when neither uploadStream nor uploadData is set.
        /// GetSendSizeKb also uses it to size the transfer.
        /// </summary>
        private string sendFileName = ""; // Sending filename
        private string sendVirtualFileName = ""; // Sending virtual filename
        /// <summary>
        /// Counts data commands since the last credit packet. HandleData sends "C" and resets it
        /// when it reaches the credit count.
        /// </summary>
        private int recordNumber = 0; // Current File Record Number
        private int maxRecordSize = 0; // MaxRecordSize
        /// <summary>
        /// Records counted on the current transfer. When sending, each read chunk counts one when a
        /// fixed record size applies; when receiving, each subrecord counts one for unenveloped F
        /// and V formats. SendCommand(84) reports this value.
        /// </summary>
        private int recordCount = 0; // Number of Records Sent
        /// <summary>
        /// Sent in the start-file header. It changes only through the RestartPosition attribute or
        /// a received header.
        /// </summary>
        private int restartPosition = 0; // Restart position
        /// <summary>
        /// Ranges from 0 to 3, which ReadAttribute shows as U, T, F and V. The outgoing header
        /// carries 0 instead whenever security or compression applies.
        /// </summary>
        private int fileFormat = 0; // File format
        private bool answerAccepted = false;
        private bool remoteAborted = false;
        private int fileHashAlgorithm = 1; // File hash algorithm
        /// <summary>
        /// Protocol phase, set by TracePacket from each packet's command code. The value 2 while
        /// this side is the sender is the turnaround that IsTurnaround reports and that action 7
        /// waits for.
        /// </summary>
        private int exchangeState = 0;
        /// <summary>
        /// SendFileData picks its source in this order: this stream first, then uploadData, then
        /// the file named by sendFileName.
        /// </summary>
        private BodyStream uploadStream = null; // Input file stream
        private byte[] uploadData = null; // Input binary data
        /// <summary>
        /// When set, received data is fed through an SmimeProcessor into this stream instead of
        /// into a local file.
        /// </summary>
        private BodyStream outputStream = null; // Output file stream
        private long sentLength = 0L; // Size of data sent
        private long receivedLength = 0L; // Received data length
        /// <summary>
        /// Sink for the file being received. The first data subrecord creates it, and HandleEndFile
        /// or OnFileClosed closes it.
        /// </summary>
        private BodyStream outputFile = null; // Output file handle
        /// <summary>
        /// EncodeStream's encryption stage needs this or fileEncryptionCertificate. When both are
        /// present, both are added to the signer's list.
        /// </summary>
        private Certificate encryptionCertificate = null; // temporary encryption certificate
        /// <summary>
        /// Added, together with signerCertificate, to the signature checks in DecodeFile and
        /// WriteReceivedData.
        /// </summary>
        private Certificate verificationCertificate = null; // verification certificate
        /// <summary>
        /// Checks the signature on received receipts. A failed check is only reported, as status
        /// 683.
        /// </summary>
        private Certificate receiptCertificate = null; // Receipt verification certificate
        /// <summary>
        /// Must be set before this side can answer command 74 with its own challenge; otherwise
        /// that case throws.
        /// </summary>
        private Certificate authenticationCertificate = null; // Session authentication certificate
        private Certificate fileEncryptionCertificate = null; // Certificate used to encrypt a file
        private Certificate signerCertificate = null; // Certificate used to sign a file
        /// <summary>
        /// Store, type, password and subject for each certificate role. The SetSelected* methods
        /// fill whichever group certificateSelector names. CreateCertificate builds a certificate
        /// from a group only when that group's store is not null.
        /// </summary>
        private string decryptCertStore = null;
        private int decryptCertStoreType = 0;
        private string decryptCertPassword = null;
        private string decryptCertSubject = null;
        private string extraCertStore = null;
        private int extraCertStoreType = 0;
        private string extraCertPassword = null;
        private string extraCertSubject = null;
        private string receiptCertStore = null;
        private int receiptCertStoreType = 0;
        private string receiptCertPassword = null;
        private string receiptCertSubject = null;
        private string signCertStore = null;
        private int signCertStoreType = 0;
        private string signCertPassword = null;
        private string signCertSubject = null;
        private string authCertStore = null;
        private int authCertStoreType = 0;
        private string authCertPassword = null;
        private string authCertSubject = null;
        /// <summary>
        /// Chooses which role group the SetSelected* methods write: 0 writes all four main roles at
        /// once, 1 authentication, 2 decryption, 3 signing, 4 receipt and 10 the extra group. Any
        /// other value makes those setters do nothing.
        /// </summary>
        private int certificateSelector = 0;
        /// <summary>
        /// Date of the file being sent, used by BuildStartFile and GetSendFileDateTime. When
        /// sendFileDateTime is non-empty, BuildStartFile uses that text instead.
        /// </summary>
        DateFormatter sendFileDate = null;
        string sendFileDateTime = "";

        /// <summary>
        /// sendHeader is rebuilt by BuildStartFile and written as command 72. It also carries the
        /// running hash of sent data when a signed receipt is requested. receiveHeader is parsed
        /// from each incoming 72.
        /// </summary>
        private FileHeader sendHeader = new FileHeader();
        private FileHeader receiveHeader = new FileHeader();
        /// <summary>
        /// localSession is the start-session record this side writes as command 88, and several
        /// public properties are stored directly in it. remoteSession holds the peer's record as
        /// last parsed.
        /// </summary>
        private DataExchangeHeader localSession = new DataExchangeHeader();
        private DataExchangeHeader remoteSession = new DataExchangeHeader();
        /// <summary>
        /// outgoingReceipt is the receipt this side sends as 69 or 78 after receiving a file; its
        /// reason code decides which of the two. incomingReceipt is parsed from the peer's
        /// receipts.
        /// </summary>
        private MessageRecord outgoingReceipt = new MessageRecord();
        private MessageRecord incomingReceipt = new MessageRecord();
        /// <summary>
        /// Filled by SendEndSession, or beforehand by callers, ahead of command 70. It is reset
        /// after each write.
        /// </summary>
        private ReasonRecord endSessionRecord = new ReasonRecord();
        /// <summary>
        /// The peer's identification and password, taken from its start-session record and passed
        /// to the host in the authentication callback.
        /// </summary>
        private string remoteSsidCode = "";
        private string remotePassword = "";
        /// <summary>
        /// A non-empty code makes HandleStartFile refuse the file with command 51. That command
        /// sends the code and, at version 3, the text as well.
        /// </summary>
        private string answerReasonCode = "";
        private string answerReasonText = "";
        /// <summary>
        /// Template that receiveHeader.ExpandTemplate expands into the local file name under
        /// downloadDirectory.
        /// </summary>
        private string receiveFileNameTemplate = null;

        /// <summary>
        /// Keeps the host for all notifications and clears the send settings through
        /// ResetSendState. The 4 passed to wK is the same count OnDataReceived passes each time it
        /// goes back to reading a length prefix.
        /// </summary>
        internal OftpSession(OftpHost ah, System.Net.Sockets.Socket ao, object aq, string at)
          : base(ah, ao, aq, at)
        {
            host = ah;
            wK(4);
            wX(3305);
            ResetSendState();
        }

        /// <summary>
        /// Once set, SendFileData reads from this stream instead of uploadData or sendFileName, and
        /// GetSendSizeKb sizes the transfer from it.
        /// </summary>
        public override void SetUploadStream(BodyStream ah)
        {
            uploadStream = ah;
        }

        /// <summary>
        /// Returns the session's own header object, so a later incoming start-file command changes
        /// what callers already hold.
        /// </summary>
        public FileHeader GetReceiveInfo()
        {
            FileHeader ah = receiveHeader;
            return ah;
        }

        public DataExchangeHeader GetSendInfo()
        {
            DataExchangeHeader ah = localSession;
            return ah;
        }

        /// <summary>
        /// Returns the peer's start-session record as last parsed by HandleStartSession; it is the
        /// same object, not a copy.
        /// </summary>
        public DataExchangeHeader GetHeaderReader()
        {
            DataExchangeHeader ah = remoteSession;
            return ah;
        }

        public int GetSelector()
        {
            int ah = certificateSelector;
            return ah;
        }

        public void SetSelector(int ah)
        {
            certificateSelector = ah;
        }

        /// <summary>
        /// Roles 0 and 1 both build from the authentication group; 2 is decryption, 3 signing, 4
        /// receipt and 10 extra. When no group applies, the host is asked instead: for example,
        /// CreateCertificate(3) with signCertStore null returns host.P(3). A certificate built here
        /// is handed to host.M before it is returned. Without a host the result can be null.
        /// </summary>
        public Certificate CreateCertificate(int ah)
        {
            Certificate ao = (Certificate)null;
            switch (ah)
            {
                case 0:
                case 1:
                    if (authCertStore != null)
                    {
                        ao = new Certificate(authCertStoreType, authCertStore, authCertPassword, authCertSubject);
                    }
                    break;
                case 2:
                    if (decryptCertStore != null)
                    {
                        ao = new Certificate(decryptCertStoreType, decryptCertStore, decryptCertPassword, decryptCertSubject);
                    }
                    break;
                case 3:
                    if (signCertStore != null)
                    {
                        ao = new Certificate(signCertStoreType, signCertStore, signCertPassword, signCertSubject);
                    }
                    break;
                case 4:
                    if (receiptCertStore != null)
                    {
                        ao = new Certificate(receiptCertStoreType, receiptCertStore, receiptCertPassword, receiptCertSubject);
                    }
                    break;
                case 10:
                    if (extraCertStore != null)
                    {
                        ao = new Certificate(extraCertStoreType, extraCertStore, extraCertPassword, extraCertSubject);
                    }
                    break;
            }
            bool flag75 = host != null;
            if (flag75)
            {
                bool flag77 = !(ao != null);
                if (flag77)
                {
                    ao = host.P(ah);
                }
                else
                {
                    host.M(ao);
                }
            }
            return ao;
        }

        /// <summary>
        /// With selector 0, the same store goes to the authentication, decryption, signing and
        /// receipt groups, and the extra store is set to null, so CreateCertificate(10) then falls
        /// back to the host. Setting selector 10 afterwards changes only the extra store.
        /// </summary>
        public void SetSelectedText(string ah)
        {
            int ao = certificateSelector;
            switch (ao)
            {
                case 0:
                    authCertStore = decryptCertStore = signCertStore = receiptCertStore = ah;
                    extraCertStore = (string)null;
                    break;
                case 1:
                    authCertStore = ah;
                    break;
                case 2:
                    decryptCertStore = ah;
                    break;
                case 3:
                    signCertStore = ah;
                    break;
                case 4:
                    receiptCertStore = ah;
                    break;
                case 10:
                    extraCertStore = ah;
                    break;
            }
        }

        /// <summary>
        /// Same selector rules as SetSelectedText, applied to the store type. Selector 0 sets the
        /// extra type back to 0.
        /// </summary>
        public void SetSelectedNumber(int ah)
        {
            int ao = certificateSelector;
            switch (ao)
            {
                case 0:
                    authCertStoreType = decryptCertStoreType = signCertStoreType = receiptCertStoreType = ah;
                    extraCertStoreType = 0;
                    break;
                case 1:
                    authCertStoreType = ah;
                    break;
                case 2:
                    decryptCertStoreType = ah;
                    break;
                case 3:
                    signCertStoreType = ah;
                    break;
                case 4:
                    receiptCertStoreType = ah;
                    break;
                case 10:
                    extraCertStoreType = ah;
                    break;
            }
        }

        /// <summary>
        /// Same selector rules as SetSelectedText, applied to the password. Selector 0 sets the
        /// extra password to null.
        /// </summary>
        public void SetSelectedName(string ah)
        {
            int ao = certificateSelector;
            switch (ao)
            {
                case 0:
                    authCertPassword = decryptCertPassword = signCertPassword = receiptCertPassword = ah;
                    extraCertPassword = (string)null;
                    break;
                case 1:
                    authCertPassword = ah;
                    break;
                case 2:
                    decryptCertPassword = ah;
                    break;
                case 3:
                    signCertPassword = ah;
                    break;
                case 4:
                    receiptCertPassword = ah;
                    break;
                case 10:
                    extraCertPassword = ah;
                    break;
            }
        }

        /// <summary>
        /// Same selector rules as SetSelectedText, applied to the subject. Selector 0 sets the
        /// extra subject to null.
        /// </summary>
        public void SetSelectedAddress(string ah)
        {
            int ao = certificateSelector;
            switch (ao)
            {
                case 0:
                    authCertSubject = decryptCertSubject = signCertSubject = receiptCertSubject = ah;
                    extraCertSubject = (string)null;
                    break;
                case 1:
                    authCertSubject = ah;
                    break;
                case 2:
                    decryptCertSubject = ah;
                    break;
                case 3:
                    signCertSubject = ah;
                    break;
                case 4:
                    receiptCertSubject = ah;
                    break;
                case 10:
                    extraCertSubject = ah;
                    break;
            }
        }

        /// <summary>
        /// Only 0, 1 and 2 are accepted. For example, 3 throws error 682 and keeps the previous
        /// value.
        /// </summary>
        public void SetReceiptHashAlgorithm(int ah)
        {
            bool flag1366 = ah < 0 || ah > 2;
            if (flag1366)
            {
                throw new PgpException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            receiptHashAlgorithm = ah;
        }

        public int GetFileHashAlgorithm()
        {
            int ah = fileHashAlgorithm;
            return ah;
        }

        /// <summary>
        /// Same range check as the receipt hash. The value chooses the hash name that EncodeStream
        /// gives to the signer.
        /// </summary>
        public void SetFileHashAlgorithm(int ah)
        {
            bool flag1367 = ah < 0 || ah > 2;
            if (flag1367)
            {
                throw new PgpException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            fileHashAlgorithm = ah;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to SHA1, SHA256 and SHA512; anything else yields an empty string. The
        /// check in SetFileHashAlgorithm keeps fileHashAlgorithm inside that range.
        /// </summary>
        private string GetHashAlgorithmName(int ah)
        {
            string ao = null;
            bool flag1368 = ah == 0;
            if (flag1368)
            {
                ao = "SHA1";
            }
            else
            {
                bool flag1369 = ah == 1;
                if (flag1369)
                {
                    ao = "SHA256";
                }
                else
                {
                    bool flag1370 = ah == 2;
                    if (flag1370)
                    {
                        ao = "SHA512";
                    }
                    else
                    {
                        ao = "";
                    }
                }
            }
            return ao;
        }

        public string GetFileDescription()
        {
            string ah = fileDescription;
            return ah;
        }

        public void SetFileDescription(string ah)
        {
            fileDescription = ah;
        }

        /// <summary>
        /// RunState action 7 and ToggleDirection use this to detect that the turn is back with this
        /// side, for example isSender true with exchangeState 2 after a refused transfer.
        /// </summary>
        public override bool IsTurnaround()
        {
            bool ah = isSender && exchangeState == 2;
            return ah;
        }

        public bool GetAcknowledgeEnabled()
        {
            bool ah = confirmFileSent;
            return ah;
        }

        public void SetAcknowledgeEnabled(bool ah)
        {
            confirmFileSent = ah;
        }

        public bool GetAnswerAccepted()
        {
            bool ah = answerAccepted;
            return ah;
        }

        public void SetAnswerAccepted(bool ah)
        {
            answerAccepted = ah;
        }

        public bool GetRemoteAborted()
        {
            bool ah = remoteAborted;
            return ah;
        }

        public void SetRemoteAborted(bool ah)
        {
            remoteAborted = ah;
        }

        /// <summary>
        /// The "R" sent here passes through TracePacket, which flips isSender.
        /// </summary>
        public void SendReadyReply()
        {
            SendCommand(82);
        }

        /// <summary>
        /// The flag lives in localSession, so it goes out in this side's start-session record. At
        /// version 3, HandleStartSession overwrites it with the peer's flag before case 88 compares
        /// it with host.E().
        /// </summary>
        public bool GetAuthenticationFlag()
        {
            bool ah = localSession.IsSigned();
            return ah;
        }

        public void SetAuthenticationFlag(bool ah)
        {
            localSession.SetSigned(ah);
        }

        /// <summary>
        /// Stored as the password field of localSession, which goes out with this side's
        /// start-session record.
        /// </summary>
        public string GetSendIdentifier()
        {
            string ah = localSession.GetRemotePassword();
            return ah;
        }

        public void SetSendIdentifier(string ah)
        {
            localSession.SetRemotePassword(ah);
        }

        /// <summary>
        /// Same field as originatorId. It is the originator in outgoing start-file headers, and
        /// IsForwarding compares it with GetFileName.
        /// </summary>
        public string GetUserData()
        {
            string ah = originatorId;
            return ah;
        }

        public void SetUserData(string ah)
        {
            originatorId = ah;
        }

        /// <summary>
        /// Stored as localSession's SSID. IsForwarding and HandleEndFile compare other values
        /// against it.
        /// </summary>
        public string GetFileName()
        {
            string ah = localSession.GetRemoteSsid();
            return ah;
        }

        public void SetFileName(string ah)
        {
            localSession.SetRemoteSsid(ah);
        }

        public string GetTempPath()
        {
            string ah = tempPath;
            return ah;
        }

        public void SetTempPath(string ah)
        {
            tempPath = ah;
        }

        /// <summary>
        /// Sets destinationId, the destination written into outgoing start-file headers.
        /// </summary>
        public void SetDataSetName(string ah)
        {
            destinationId = ah;
        }

        /// <summary>
        /// Credit is stored in localSession, and HandleStartSession copies the peer's value into
        /// it. HandleData sends a credit packet each time this many data commands have arrived.
        /// </summary>
        public int GetCreditCount()
        {
            int ah = localSession.GetCredit();
            return ah;
        }

        public void SetCreditCount(int ah)
        {
            localSession.SetCredit(ah);
        }

        /// <summary>
        /// True whenever Gv() returns anything other than 3. CloseSession uses it to decide whether
        /// WT runs before JB.
        /// </summary>
        public bool HasExtendedProtocol()
        {
            bool ah = Gv() != 3;
            return ah;
        }

        public int GetProtocolVersion()
        {
            int ah = protocolVersion;
            return ah;
        }

        /// <summary>
        /// Also copied into localSession's security level code, so the next outgoing start-session
        /// record announces the same version.
        /// </summary>
        public void SetProtocolVersion(int ah)
        {
            protocolVersion = ah;
            localSession.SetSecurityLevelCode(ah);
        }

        /// <summary>
        /// Empty when no send date is set. Below version 2, the date first goes through a new
        /// DateFormatter built from a fixed MM/dd/yyyy HH:mm:ss text and is then called with
        /// host.F(). From version 2 on, sendFileDate is called with host.F() directly.
        /// </summary>
        public string GetSendFileDateTime()
        {
            string ah = null;
            bool flag1371 = sendFileDate == null;
            if (flag1371)
            {
                ah = "";
            }
            else
            {
                bool flag1372 = protocolVersion < 2;
                if (flag1372)
                {
                    string aq = sendFileDate.Q("MM/dd/yyyy HH:mm:ss");
                    ah = new DateFormatter(DateFormatter.a(aq, false)).Q(host.F());
                }
                else
                {
                    ah = sendFileDate.Q(host.F());
                }
            }
            return ah;
        }

        /// <summary>
        /// Stores into fileFormat. Values outside 0 to 3, such as 5 or -1, become 0, which
        /// ReadAttribute reports as U.
        /// </summary>
        public void SetHashAlgorithm(int ah)
        {
            bool flag1373 = ah < 0 || ah > 3;
            if (flag1373)
            {
                ah = 0;
            }
            fileFormat = ah;
        }

        /// <summary>
        /// Sets the creator flag on both receipts, so sent and parsed receipts follow the same
        /// setting.
        /// </summary>
        public void SetPartnerFlag(bool ah)
        {
            outgoingReceipt.SetCreatorIncluded(ah);
            incomingReceipt.SetCreatorIncluded(ah);
        }

        /// <summary>
        /// Returns slot 0 of localFileNames. It is null before any file has been received and empty
        /// when the data went to outputStream.
        /// </summary>
        public string GetReceivedFileName()
        {
            string ah = null;
            bool flag1374 = localFileNames.Length > 0;
            if (flag1374)
            {
                ah = localFileNames[0];
            }
            else
            {
                ah = "";
            }
            return ah;
        }

        public string GetRemoteSsid()
        {
            string ah = receiveFileNameTemplate;
            return ah;
        }

        public void SetRemoteSsid(string ah)
        {
            receiveFileNameTemplate = ah;
        }

        /// <summary>
        /// Reads the outgoing receipt's reason code. Any non-zero value makes RunState action 4
        /// send command 78 instead of 69.
        /// </summary>
        public int GetEndRecordCount()
        {
            int ah = outgoingReceipt.GetReasonCode();
            return ah;
        }

        public void SetEndRecordCount(int ah)
        {
            bool flag1375 = outgoingReceipt != null;
            if (flag1375)
            {
                outgoingReceipt.SetReasonCode(ah);
            }
        }

        /// <summary>
        /// Reads the outgoing receipt's reason text, which goes into the receipt sent after a
        /// received file.
        /// </summary>
        public string GetEndFileHash()
        {
            string ah = outgoingReceipt.GetReasonText();
            return ah;
        }

        public void SetEndFileHash(string ah)
        {
            bool flag1376 = outgoingReceipt != null;
            if (flag1376)
            {
                outgoingReceipt.SetReasonText(ah);
            }
        }

        /// <summary>
        /// Clears the sending file name, virtual name, date and date text, so the next send starts
        /// from empty values.
        /// </summary>
        public override void ResetSendState()
        {
            sendFileName = sendVirtualFileName = "";
            sendFileDate = (DateFormatter)null;
            sendFileDateTime = "";
        }

        /// <summary>
        /// Routes an interrupt to RunState action 6. That action ends a started file transfer or
        /// cancels a send in progress.
        /// </summary>
        internal override void HandleInterrupt()
        {
            ProcessState(6);
        }

        /// <summary>
        /// A name-only entry reads a setting and an entry with a value writes it; writes return an
        /// empty string. EncodeFile and DecodeFile are actions rather than settings. Keys not
        /// matched here go to the base class.
        /// </summary>
        protected internal override string ReadAttribute(SettingEntry ah)
        {
            string aq1 = "";
            bool flag1377 = ah.MatchesKey("SFIDFormat");
            if (flag1377)
            {
                bool flag1378 = ah.IsNameOnly();
                if (flag1378)
                {
                    switch (fileFormat)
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
                // Letters map U to 0, T to 1, F to 2 and V to 3. Any other letter leaves
                // fileFormat unchanged.
                string az = ah.GetValue();
                bool flag1379 = az.Equals("U");
                if (flag1379)
                {
                    SetHashAlgorithm(0);
                }
                else
                {
                    bool flag1380 = az.Equals("T");
                    if (flag1380)
                    {
                        SetHashAlgorithm(1);
                    }
                    else
                    {
                        bool flag1381 = az.Equals("V");
                        if (flag1381)
                        {
                            SetHashAlgorithm(3);
                        }
                        else
                        {
                            bool flag1382 = az.Equals("F");
                            if (flag1382)
                            {
                                SetHashAlgorithm(2);
                            }
                        }
                    }
                }
            }
            else if (ah.MatchesKey("RestartSupported"))
            {
                bool flag1384 = ah.IsNameOnly();
                if (flag1384)
                {
                    // Backed by the compression flag field of localSession.
                    return localSession.GetCompressionFlag();
                }
                localSession.SetCompressionFlag(ah.GetValue());
            }
            else if (ah.MatchesKey("RestartPosition"))
            {
                bool flag1386 = ah.IsNameOnly();
                if (flag1386)
                {
                    return restartPosition.ToString();
                }
                restartPosition = ah.GetInteger();
            }
            else if (ah.MatchesKey("MaxRecordSize"))
            {
                bool flag1388 = ah.IsNameOnly();
                if (flag1388)
                {
                    return maxRecordSize.ToString();
                }
                // Also passed to CodeLookup.a in BuildStartFile and SendFileData to get the record
                // length used when sending.
                maxRecordSize = ah.GetInteger();
            }
            else if (ah.MatchesKey("RecordCount"))
            {
                bool flag1390 = ah.IsNameOnly();
                if (flag1390)
                {
                    return recordCount.ToString();
                }
                recordCount = ah.GetInteger();
            }
            else if (ah.MatchesKey("CreditCount"))
            {
                bool flag1392 = ah.IsNameOnly();
                if (flag1392)
                {
                    return GetCreditCount().ToString();
                }
                // Stored in localSession through SetCreditCount.
                SetCreditCount(ah.GetInteger());
            }
            else if (ah.MatchesKey("FileDescription"))
            {
                bool flag1394 = ah.IsNameOnly();
                if (flag1394)
                {
                    return fileDescription;
                }
                fileDescription = ah.GetValueAsString();
            }
            else if (ah.MatchesKey("TempPath"))
            {
                bool flag1396 = ah.IsNameOnly();
                if (flag1396)
                {
                    return tempPath;
                }
                tempPath = ah.GetValueAsString();
            }
            else if (ah.MatchesKey("EncodeFile"))
            {
                // Action that encodes the named file with the current security and compression
                // settings and returns the path of the resulting ".processed" file. The source
                // stream is closed in the finally block, with close errors ignored. Any encoding
                // failure is rethrown as error 679.
                bool flag1398 = !ah.IsNameOnly();
                if (flag1398)
                {
                    string aq = ah.GetValueAsString();
                    BodyStream mE = null;
                    try
                    {
                        mE = new FileByteSource(aq);
                        EncodeStream(mE, aq, true);
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(679, "Error encoding file: " + PgpException.c(ex));
                    }
                    finally
                    {
                        bool flag1399 = mE != null;
                        if (flag1399)
                        {
                            try
                            {
                                mE.Close();
                            }
                            catch (Exception)
                            {
                            }
                            mE = null;
                        }
                    }
                    return lastProcessedFile;
                }
            }
            else if (ah.MatchesKey("DecodeFile"))
            {
                bool flag1401 = !ah.IsNameOnly();
                if (flag1401)
                {
                    string aq2 = ah.GetValueAsString();
                    // Passes the path as both target and source, so the decoded result replaces
                    // the named file, and DecodeFile returns that path.
                    return DecodeFile(aq2, aq2);
                }
            }
            else if (ah.MatchesKey("ConnectionType"))
            {
                bool flag1403 = ah.IsNameOnly();
                if (flag1403)
                {
                    return localSession.GetSendReceiveCode().ToString();
                }
                localSession.SetSendReceiveCode(ah.GetInteger());
            }
            else if (ah.MatchesKey("SendingFileDateTime"))
            {
                bool flag1405 = ah.IsNameOnly();
                if (flag1405)
                {
                    return sendFileDateTime;
                }
                sendFileDateTime = ah.GetValue();
            }
            else
            {
                // Read-only setting: the received header's date text and time text joined with no
                // separator.
                bool flag1407 = ah.MatchesKey("ReceivedFileDateTime") && ah.IsNameOnly();
                if (flag1407)
                {
                    return receiveHeader.GetFileDate() + receiveHeader.GetFileTime();
                }
                return base.ReadAttribute(ah);
            }
            return aq1;
        }

        /// <summary>
        /// Public entry for driving the session. The action numbers are the ones handled in
        /// RunState.
        /// </summary>
        public void ProcessState(int ah)
        {
            RunState(ah);
        }

        /// <summary>
        /// Runs one action while holding the SyncRoot lock. Monitor is re-entrant, so nested calls
        /// on the same thread take the lock again without blocking, for example case 82 of
        /// HandleCommand running action 4, or an interrupt running action 6.
        /// </summary>
        private void RunState(int ah)
        {
            object syncRoot = SyncRoot;
            bool flag10 = false;
            // Outer value of state, restored in the finally block below so a nested action leaves
            // it unchanged.
            int obj = state;
            try
            {
                Monitor.Enter(syncRoot, ref flag10);
                // Action 0 goes to HandleInterrupt, which comes back here as action 6.
                bool flag1408 = ah == 0;
                if (flag1408)
                {
                    HandleInterrupt();
                    return;
                }
                ResetState();
                // When BY() is false, the action is dropped without error, after ResetState has
                // already run.
                bool flag1409 = !BY();
                if (flag1409)
                {
                    return;
                }
                state = ah;
                try
                {
                    switch (ah)
                    {
                        case 2:
                            BuildStartFile();
                            SendCommand(72);
                            // lastCommand[4] is the code of the last packet received. 50 starts
                            // sending the data, and 51 goes to HandleStartFileNegative, which
                            // always throws. Any other code is handled as an ordinary incoming
                            // command.
                            int ao = lastCommand[4];
                            switch (ao)
                            {
                                default:
                                    HandleCommand();
                                    break;
                                case 50:
                                    this.ReadStartFilePositive();
                                    SendFileData();
                                    break;
                                case 51:
                                    HandleStartFileNegative();
                                    ProcessState(2);
                                    break;
                            }
                            break;
                        case 3:
                            // As the sender, hands the turn to the peer with "R". If BY() still
                            // holds and the last received command is not "R", the receiving flag
                            // is cleared.
                            bool flag1410 = isSender;
                            if (flag1410)
                            {
                                SendCommand(82);
                            }
                            bool flag1411 = BY() && lastCommand[4] != (byte)82;
                            if (flag1411)
                            {
                                receivingFile = false;
                            }
                            break;
                        case 4:
                            // Blocks until this side holds the turn, because only the sender may
                            // send a receipt. It then sends 69 when the reason code is 0 and 78
                            // for any other code.
                            while (!isSender)
                            {
                                WaitUntilDeadline();
                            }
                            bool flag1421 = outgoingReceipt.GetReasonCode() == 0;
                            if (flag1421)
                            {
                                SendCommand(69);
                            }
                            else
                            {
                                SendCommand(78);
                            }
                            // When host.N() is true, the receipt just sent is also reported
                            // through NotifyFileComplete with last argument 1. Received receipts
                            // are reported with 0.
                            bool flag1422 = host != null && host.N();
                            if (flag1422)
                            {
                                OftpSession obj2 = this;
                                string ao8 = outgoingReceipt.GetVirtualFileName();
                                string ao9 = outgoingReceipt.GetFormattedDate(host.F());
                                string ao10 = outgoingReceipt.GetDestination();
                                string ao11 = outgoingReceipt.GetOriginator();
                                string ao12 = outgoingReceipt.GetCreator();
                                int ao13 = outgoingReceipt.GetReasonCode();
                                string ao14 = outgoingReceipt.GetReasonText();
                                string[] bq = new string[1]
                                {
                                    outgoingReceipt.GetFileDataString()
                                };
                                string[] trv24 = bq;
                                string bv = outgoingReceipt.GetDescriptionString();
                                obj2.NotifyFileComplete(ao8, ao9, ao10, ao11, ao12, ao13, ao14, trv24, bv, 1);
                            }
                            break;
                        case 5:
                            // Command 22 is the ready banner "IODETTE FTP READY " followed by a
                            // carriage return.
                            SendCommand(22);
                            break;
                        case 6:
                            // With a file started, the peer gets an end-session with reason 99.
                            // Otherwise a send in progress is cancelled by clearing sendActive,
                            // which SendFileData and action 7 both check.
                            bool flag1412 = fileStarted;
                            if (flag1412)
                            {
                                SendEndSession(99, "Server interrupt.");
                                fileStarted = false;
                            }
                            else
                            {
                                bool flag1413 = sendActive;
                                if (flag1413)
                                {
                                    sendActive = false;
                                }
                            }
                            break;
                        case 7:
                            // Sends the start-file command and waits until the turn comes back. If
                            // an interrupt cleared sendActive meanwhile, error 671 is thrown. The
                            // finally block clears sendActive either way, so a later interrupt
                            // does not find a send marked active.
                            sendActive = true;
                            BuildStartFile();
                            SendCommand(72);
                            try
                            {
                                while (!IsTurnaround())
                                {
                                    WaitUntilDeadline();
                                }
                                bool flag1415 = !sendActive;
                                if (flag1415)
                                {
                                    throw new PgpException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
                                }
                            }
                            finally
                            {
                                sendActive = false;
                            }
                            break;
                        case 8:
                            // The sender ends the session with 70, then closes it when host.i() is
                            // true. The receiver instead hands the turn over with "R".
                            bool flag1416 = isSender;
                            if (flag1416)
                            {
                                SendCommand(70);
                                bool flag1417 = host != null && host.i();
                                if (flag1417)
                                {
                                    CloseSession();
                                }
                            }
                            else
                            {
                                SendCommand(82);
                            }
                            break;
                    }
                }
                catch (PgpException ex)
                {
                    // Protocol errors are recorded with SetError rather than thrown here, so the
                    // pending-error block below handles them.
                    SetError(ex);
                }
                try
                {
                    // HandleEndSession reports error code 201 for the timeout reason (9). For that
                    // code, N(false, true) runs first, with its own failures ignored, before
                    // ThrowPendingErrors raises the recorded error.
                    bool flag1418 = PendingError != null;
                    if (flag1418)
                    {
                        bool flag1419 = PendingError.w() == 201;
                        if (flag1419)
                        {
                            try
                            {
                                N(false, true);
                            }
                            catch (PgpException)
                            {
                            }
                        }
                        ThrowPendingErrors();
                    }
                }
                finally
                {
                    // Restores the outer action number and calls RestoreMasterThread even when an
                    // error is thrown.
                    state = obj;
                    RestoreMasterThread();
                }
            }
            finally
            {
                if (flag10)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Dispatches the command in lastCommand by its code byte. It runs on the receiving path
        /// from OnDataReceived and also from RunState action 2. Each case either answers the peer
        /// at once or updates transfer state that later actions rely on.
        /// </summary>
        private void HandleCommand()
        {
            int ah = lastCommand[4];
            switch (ah)
            {
                // Start file accepted: the file data is sent right away.
                case 50:
                    this.ReadStartFilePositive();
                    SendFileData();
                    break;
                case 51:
                    HandleStartFileNegative();
                    break;
                // Positive end-file answer. HandleEndFilePositive either hands over the turn or
                // marks the turnaround.
                case 52:
                    HandleEndFilePositive();
                    break;
                case 53:
                    // Negative end-file answer. When BY() is true, the sender first sends
                    // end-session 70 and the session is closed before the reason is reported.
                    receivingFile = false;
                    bool flag1423 = BY();
                    if (flag1423)
                    {
                        bool flag1424 = isSender;
                        if (flag1424)
                        {
                            SendCommand(70);
                        }
                        CloseSession();
                    }
                    HandleEndFileNegative();
                    break;
                case 65:
                    HandleAuthenticationChallenge();
                    break;
                case 68:
                    HandleData();
                    break;
                // An end-to-end receipt is checked and then answered with "P" (80).
                case 69:
                    HandleEndToEndResponse();
                    SendCommand(80);
                    break;
                // The peer ends the session. It is closed locally first, then the reason is
                // reported.
                case 70:
                    receivingFile = false;
                    CloseSession();
                    HandleEndSession();
                    break;
                case 72:
                    HandleStartFile();
                    break;
                case 74:
                    // The peer asked for this side's challenge, which needs the authentication
                    // certificate.
                    bool flag1425 = authenticationCertificate == null;
                    if (flag1425)
                    {
                        throw new PgpException(671, "Authentication failed: session authentication certificate is not set.");
                    }
                    // A new 20-byte buffer is passed to BlobHelper.Iv. It is then processed by a
                    // CertificateSigner with the authentication certificate and the algorithm name
                    // picked from encryptionAlgorithm; the settings strings turn headers off.
                    byte[] bh = new byte[20];
                    BlobHelper.Iv(bh);
                    CertificateSigner bk = new CertificateSigner(new SmimeLogAdapter(this), new object());
                    bk.hE(false);
                    bk.XX("IncludeHeaders=false");
                    bk.XX("IncludeInternalHeaders=false");
                    bk.Pc(bh);
                    bk.tQ().Add((object)authenticationCertificate);
                    switch (encryptionAlgorithm)
                    {
                        case 0:
                            bk.Z("3DES");
                            break;
                        case 1:
                            bk.Z("AESCBC256");
                            break;
                    }
                    bk.Q();
                    byte[] bl = bk.Qj();
                    // The result is sent as "A", then its length in two bytes (high byte first),
                    // then the bytes themselves; 300 bytes, for example, give 1 and 44. The buffer
                    // is kept in challenge for the check in case 83.
                    PacketBuffer bm = new PacketBuffer(true);
                    bm.WriteString("A");
                    bm.WriteByteInt(bl.Length >> 8 & 255);
                    bm.WriteByteInt(bl.Length & 255);
                    bm.WriteRaw(bl);
                    SendPacket(bm);
                    challenge = bh;
                    break;
                case 78:
                    HandleNegativeEndResponse();
                    SendCommand(80);
                    break;
                case 80:
                    // When the sender receives "P" and confirmFileSent is on, it hands the turn
                    // over with "R".
                    bool flag1426 = isSender && confirmFileSent;
                    if (flag1426)
                    {
                        SendCommand(82);
                    }
                    checkImmediateEfna = true;
                    break;
                case 82:
                    // An "R" after a completed receive starts the receipt: the received header is
                    // copied into outgoingReceipt and action 4 sends it. fileEnded is cleared so
                    // later "R" commands do not repeat this. A refused transfer sends no receipt.
                    bool flag1427 = fileEnded;
                    if (flag1427)
                    {
                        bool flag1428 = acceptTransfer;
                        if (flag1428)
                        {
                            outgoingReceipt.CopyFromFileHeader(receiveHeader);
                            ProcessState(4);
                        }
                        fileEnded = false;
                    }
                    break;
                case 83:
                    // StringUtil.w is called on lastCommand with offset 5 and count 20, and the
                    // result must equal the stored challenge. A match is acknowledged with "J"
                    // (74); a mismatch throws error 671.
                    byte[] bq = StringUtil.w(lastCommand, 5, 20);
                    bool bu = ByteBuffer.ContentEquals(bq, challenge);
                    if (!bu)
                    {
                        throw new PgpException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
                    }
                    SendCommand(74);
                    break;
                case 84:
                    // End of file: the received file is closed and processed, then "4" answers Y
                    // or N according to acceptTransfer.
                    HandleEndFile();
                    SendCommand(52);
                    break;
                case 88:
                    // The peer's start session. At version 3, unless host.E() is 2, the signed
                    // flag taken from the peer (as 0 or 1) must equal host.E(). For example,
                    // host.E() 1 with an unsigned peer gives 0 against 1 and ends the session with
                    // reason 12.
                    this.HandleStartSession();
                    bool flag1429 = protocolVersion == 3 && host.E() != 2;
                    bool flag1431;
                    if (flag1429)
                    {
                        int ao;
                        bool flag1430 = !GetAuthenticationFlag();
                        if (flag1430)
                        {
                            ao = 0;
                        }
                        else
                        {
                            ao = 1;
                        }
                        flag1431 = ao == host.E();
                    }
                    else
                    {
                        flag1431 = true;
                    }
                    bool flag1432 = !flag1431;
                    if (flag1432)
                    {
                        SendEndSession(12, "Secure authentication requirements incompatible");
                        break;
                    }
                    // One-element arrays serve as in/out values for the host: version (starting at
                    // the negotiated one), accept (true), reason code (0) and text (""). The host
                    // may change the version. A refusal ends the session with the host's code and
                    // text; acceptance answers with this side's own start-session record.
                    int[] ao1 = new int[1];
                    ao1[0] = GetProtocolVersion();
                    int[] trv23 = ao1;
                    bool[] ao2 = new bool[1];
                    ao2[0] = true;
                    bool[] trv3 = ao2;
                    int[] ao3 = new int[1];
                    int[] trv22 = ao3;
                    string[] ao4 = new string[1];
                    ao4[0] = "";
                    string[] trv20 = ao4;
                    NotifyAuthResult(remoteSsidCode, remotePassword, GetProtocolVersion(), trv23, trv3, trv22, trv20);
                    SetProtocolVersion(trv23[0]);
                    bool flag1433 = !trv3[0];
                    if (flag1433)
                    {
                        SendEndSession(trv22[0], trv20[0]);
                    }
                    else
                    {
                        SendCommand(88);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs after every "R". Besides flipping the turn, it moves exchangeState to 2 after a
        /// receipt (7), after a refused start-file (9), or after an end-file with acceptTransfer
        /// false (6). When that leaves this side as the sender at turnaround, the host is told
        /// through ForwardSessionEvent.
        /// </summary>
        private void ToggleDirection()
        {
            isSender = !isSender;
            bool flag1434 = exchangeState == 7;
            if (flag1434)
            {
                exchangeState = 2;
            }
            bool flag1435 = (exchangeState == 6 && acceptTransfer == false) || exchangeState == 9;
            if (flag1435)
            {
                exchangeState = 2;
            }
            bool flag1436 = IsTurnaround();
            if (flag1436)
            {
                ForwardSessionEvent();
            }
        }

        /// <summary>
        /// This and the four helpers after it require protocol version 3 or higher. Below that, the
        /// stored flags have no effect and data is sent and received unwrapped.
        /// </summary>
        private bool IsCompressed()
        {
            bool ah = false;
            bool flag1437 = !(compression == false || protocolVersion < 3);
            if (flag1437)
            {
                ah = true;
            }
            return ah;
        }

        private bool IsSignedReceiptRequested()
        {
            bool ah = false;
            bool flag1438 = !(signedReceipt == false || protocolVersion < 3);
            if (flag1438)
            {
                ah = true;
            }
            return ah;
        }

        /// <summary>
        /// Signing applies for securityLevel 2 or 3. For example, 3 at version 3 requires both
        /// signing and encryption, while 3 at version 2 requires neither.
        /// </summary>
        private bool IsSigningRequired()
        {
            bool ah = false;
            bool flag1439 = (securityLevel == 2 || securityLevel == 3) && !(protocolVersion < 3);
            if (flag1439)
            {
                ah = true;
            }
            return ah;
        }

        private bool IsEncryptionRequired()
        {
            bool ah = false;
            bool flag1440 = (securityLevel == 1 || securityLevel == 3) && !(protocolVersion < 3);
            if (flag1440)
            {
                ah = true;
            }
            return ah;
        }

        /// <summary>
        /// True for any non-zero securityLevel at version 3, including values other than 1 to 3.
        /// </summary>
        private bool IsSecurityRequired()
        {
            bool ah = false;
            bool flag1441 = !(securityLevel == 0 || protocolVersion < 3);
            if (flag1441)
            {
                ah = true;
            }
            return ah;
        }

        /// <summary>
        /// Applies only when host.v() is true. Forwarding then means the local SSID differs from
        /// originatorId, and in that case encoding, hashing and receipt signature checks are
        /// skipped.
        /// </summary>
        private bool IsForwarding()
        {
            bool ah = false;
            bool flag1442 = host != null && host.v();
            if (flag1442)
            {
                ah = !GetFileName().Equals(GetUserData());
            }
            return ah;
        }

        /// <summary>
        /// When host.O() is true, data progress is reported once per data command rather than once
        /// per subrecord.
        /// </summary>
        private bool IsProgressOnly()
        {
            bool ah = host != null && host.O();
            return ah;
        }

        /// <summary>
        /// Size in whole kilobytes by integer division: 5000 bytes give 4, to which BuildStartFile
        /// adds 1. A failure to read the size is reported as status 688 and counted as 0.
        /// </summary>
        private int GetSendSizeKb()
        {
            int ah = 0;
            bool flag1443 = uploadStream != null;
            if (flag1443)
            {
                try
                {
                    ah = uploadStream.AvailableBytes() / 1024;
                }
                catch (Exception aq)
                {
                    NotifyStatus(688, "Failed to get the size of upload stream.(" + PgpException.c(aq) + ")");
                    ah = 0;
                }
            }
            else
            {
                try
                {
                    ah = (int)(new FilePath(sendFileName).T() / 1024);
                }
                catch (Exception aq)
                {
                    NotifyStatus(688, "Failed to get the size of sending file.(" + PgpException.c(aq) + ")");
                    ah = 0;
                }
            }
            return ah;
        }

        /// <summary>
        /// Rebuilds sendHeader from the send settings before each start-file command. The outgoing
        /// format is forced to 0 when the data is enveloped (secured or compressed). The record
        /// length comes from CodeLookup.a under the same condition.
        /// </summary>
        private void BuildStartFile()
        {
            sendHeader.Reset();
            sendHeader.SetVirtualFileName(sendVirtualFileName);
            sendHeader.SetDateFromFormatter(sendFileDate, protocolVersion);
            sendHeader.SetOriginator(originatorId);
            sendHeader.SetDestination(destinationId);
            sendHeader.SetFileFormatCode(!IsSecurityRequired() && !IsCompressed() ? fileFormat : 0);
            sendHeader.SetMaxRecordSize(CodeLookup.a(fileFormat, IsCompressed() || IsSecurityRequired(), maxRecordSize));
            // A non-empty sendFileDateTime overrides the date taken from sendFileDate.
            bool flag1444 = sendFileDateTime.Length > 0;
            if (flag1444)
            {
                sendHeader.SetDateFromString(sendFileDateTime, protocolVersion);
            }
            // Below version 3, only size and restart position are added. Version 3 also adds
            // original size, security level, cipher suite, compression, enveloping, the
            // signed-receipt flag and the description.
            bool flag1445 = protocolVersion != 3;
            if (flag1445)
            {
                sendHeader.SetFileSizeBlocks(GetSendSizeKb() + 1);
                sendHeader.SetRestartPosition(restartPosition);
            }
            else
            {
                sendHeader.SetFileSizeBlocks(GetSendSizeKb() + 1);
                sendHeader.SetOriginalFileSize(GetSendSizeKb() + 1);
                sendHeader.SetRestartPosition(restartPosition);
                sendHeader.SetSecurityLevel(securityLevel);
                bool flag1446 = IsSecurityRequired() || IsSignedReceiptRequested();
                if (flag1446)
                {
                    // The cipher suite follows from algorithm and receipt hash: 3DES with SHA1,
                    // SHA256 or SHA512 gives 1, 3 or 5, and AESCBC256 gives 2, 4 or 6. For
                    // example, encryptionAlgorithm 1 with receiptHashAlgorithm 1 gives 4. Any
                    // other encryptionAlgorithm leaves the value set by Reset.
                    int trv27 = encryptionAlgorithm;
                    switch (trv27)
                    {
                        case 0:
                            bool flag1447 = receiptHashAlgorithm == 0;
                            if (flag1447)
                            {
                                sendHeader.SetCipherSuite(1);
                            }
                            else
                            {
                                bool flag1448 = receiptHashAlgorithm == 1;
                                if (flag1448)
                                {
                                    sendHeader.SetCipherSuite(3);
                                }
                                else
                                {
                                    bool flag1449 = receiptHashAlgorithm == 2;
                                    if (flag1449)
                                    {
                                        sendHeader.SetCipherSuite(5);
                                    }
                                    else
                                    {
                                        throw new PgpException(682, "Invalid receipt hash algorithm.");
                                    }
                                }
                            }
                            break;
                        case 1:
                            bool flag1450 = receiptHashAlgorithm == 0;
                            if (flag1450)
                            {
                                sendHeader.SetCipherSuite(2);
                            }
                            else
                            {
                                bool flag1451 = receiptHashAlgorithm == 1;
                                if (flag1451)
                                {
                                    sendHeader.SetCipherSuite(4);
                                }
                                else
                                {
                                    bool flag1452 = receiptHashAlgorithm == 2;
                                    if (flag1452)
                                    {
                                        sendHeader.SetCipherSuite(6);
                                    }
                                    else
                                    {
                                        throw new PgpException(682, "Invalid receipt hash algorithm.");
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    sendHeader.SetCipherSuite(0);
                }
                sendHeader.SetCompressionAlgorithm(IsCompressed() ? 1 : 0);
                // Enveloping format is 1 whenever the payload is secured or compressed, and 0 for
                // plain data.
                bool flag1453 = !IsSecurityRequired() && !IsCompressed();
                if (flag1453)
                {
                    sendHeader.SetEnvelopingFormat(0);
                }
                else
                {
                    sendHeader.SetEnvelopingFormat(1);
                }
                sendHeader.SetSignedEerpFlag(IsSignedReceiptRequested() ? "Y" : "N");
                sendHeader.SetVirtualFileDescription(fileDescription);
            }
        }

        /// <summary>
        /// Writes the length prefix, hands the bytes to Ar, and only then passes them to
        /// TracePacket as outgoing (1). State tracking and logging therefore follow the actual
        /// write.
        /// </summary>
        private void SendPacket(PacketBuffer ah)
        {
            ah.WriteHeaderLength();
            Ar(ah.GetBuffer(), 1);
            TracePacket(1, ah.GetBuffer());
        }

        /// <summary>
        /// Forwarded files pass through unchanged. All others go through EncodeStream, which also
        /// records any intermediate file in lastCreatedFile.
        /// </summary>
        private BodyStream PrepareUpload(BodyStream ah)
        {
            BodyStream ao = ah;
            bool flag1454 = !IsForwarding();
            if (flag1454)
            {
                ao = EncodeStream(ah, "", false);
            }
            return ao;
        }

        /// <summary>
        /// Applies signing, then compression, then encryption, each writing a file named from at
        /// plus its own suffix. Each stage reads the previous stage's output and closes it, hands
        /// the previous intermediate path to FilePath.a, and reopens its own file as the next
        /// input. When none of the three applies, the input stream is returned as it is.
        /// </summary>
        private BodyStream EncodeStream(BodyStream ah, string ao, bool aq)
        {
            string at = "";
            string az = "";
            BodyStream bh = ah;
            bool flag1455 = IsSecurityRequired() || IsCompressed();
            if (flag1455)
            {
                // CodeLookup.L receives tempPath and ao; its result is the base name for every
                // stage file.
                at = CodeLookup.L(tempPath, ao, SyncRoot);
            }
            bool flag1456 = IsSigningRequired();
            if (flag1456)
            {
                // Signing needs the role 3 certificate from CreateCertificate. The hash name comes
                // from fileHashAlgorithm.
                bool flag1457 = CreateCertificate(3) == null;
                if (flag1457)
                {
                    throw new PgpException(686, "No certificate was specified.");
                }
                FileOutputSink bk = new FileOutputSink(at + ".signed");
                CertificateSigner bl = new CertificateSigner(new SmimeLogAdapter(this), new object());
                bl.hv(GetHashAlgorithmName(fileHashAlgorithm));
                bl.hE(false);
                bl.XX("IncludeHeaders=false");
                bl.XX("IncludeInternalHeaders=false");
                bl.v(false);
                bl.b(CreateCertificate(3));
                bl.i(bh);
                bl.T(bk);
                bl.x();
                bh.Close();
                bk.Close();
                bool flag1458 = az.Length > 0;
                if (flag1458)
                {
                    new FilePath(az).a();
                }
                az = at + ".signed";
                bh = new FileByteSource(az);
            }
            bool flag1459 = IsCompressed();
            if (flag1459)
            {
                // Compression copies the stream in 64 KB blocks through CompressedContentStream
                // into the ".compressed" file.
                BodyStream bm = new FileOutputSink(at + ".compressed");
                bh = new CompressedContentStream(bh, "", null);
                int trv28 = 0;
                byte[] bq = new byte[65536];
                while ((trv28 = bh.ReadRange(bq, 0, bq.Length)) > 0)
                {
                    bm.Write(bq, 0, trv28);
                }
                bh.Close();
                bm.Close();
                bool flag1461 = az.Length > 0;
                if (flag1461)
                {
                    new FilePath(az).a();
                }
                az = at + ".compressed";
                bh = new FileByteSource(az);
            }
            bool flag1462 = IsEncryptionRequired();
            if (flag1462)
            {
                // Encryption needs at least one of the two certificates; when both are set, both
                // are added to the signer's list.
                bool br = encryptionCertificate == null && fileEncryptionCertificate == null;
                if (br)
                {
                    throw new PgpException(685, "No certificate was specified.");
                }
                FileOutputSink bk = new FileOutputSink(at + ".encrypted");
                CertificateSigner bl = new CertificateSigner(new SmimeLogAdapter(this), new object());
                bl.hE(false);
                bl.XX("IncludeHeaders=false");
                bl.XX("IncludeInternalHeaders=false");
                bl.i(bh);
                bl.T(bk);
                bool flag1463 = encryptionCertificate != null;
                if (flag1463)
                {
                    bl.tQ().Add((object)encryptionCertificate);
                }
                bool flag1464 = fileEncryptionCertificate != null;
                if (flag1464)
                {
                    bl.tQ().Add((object)fileEncryptionCertificate);
                }
                int trv29 = encryptionAlgorithm;
                switch (trv29)
                {
                    case 0:
                        bl.Z("3DES");
                        break;
                    case 1:
                        bl.Z("AESCBC256");
                        break;
                }
                bl.Q();
                bh.Close();
                bk.Close();
                bool flag1465 = az.Length > 0;
                if (flag1465)
                {
                    new FilePath(az).a();
                }
                az = at + ".encrypted";
                bh = new FileByteSource(az);
            }
            // When aq is true (the EncodeFile attribute), the final file is closed and moved to ao
            // plus ".processed", combined with jgrObj.K(); the stream returned is null and the
            // path goes to lastProcessedFile. Path.Combine returns a rooted second argument
            // unchanged, so an absolute C:\data\a.xml becomes C:\data\a.xml.processed. Otherwise
            // the stage file is kept in lastCreatedFile.
            bool bu = aq;
            bool flag1466 = bu;
            if (flag1466)
            {
                bh.Close();
                FilePath jgrObj = new FilePath(az);
                SystemUtil.MovePath(az, System.IO.Path.Combine(jgrObj.K(), ao + ".processed"));
                lastProcessedFile = new FilePath(System.IO.Path.Combine(jgrObj.K(), ao + ".processed")).GK();
                bh = null;
            }
            else
            {
                lastCreatedFile = az;
            }
            return bh;
        }

        /// <summary>
        /// Sends the prepared file as "D" packets of subrecords, reporting progress as it goes, and
        /// ends with "T" (84). It is reached once the peer has accepted the start-file command and
        /// this side still holds the turn.
        /// </summary>
        private void SendFileData()
        {
            sentLength = 0L;
            string ah = GetSendFileDateTime();
            string[] cc = new string[1]
            {
                sendFileName
            };
            NotifyFileInfo(1, cc, sendVirtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator());
            // Source choice: uploadStream if set, otherwise uploadData wrapped in a
            // MemoryByteSource, otherwise the file sendFileName.
            BodyStream ao2 = uploadStream;
            object cf1 = this.SyncRoot;
            try
            {
                try
                {
                    bool flag1467 = ao2 == null && uploadData != null;
                    if (flag1467)
                    {
                        ao2 = new MemoryByteSource(uploadData);
                    }
                    else
                    {
                        bool flag1468 = ao2 == null && uploadData == null;
                        if (flag1468)
                        {
                            ao2 = new FileByteSource(sendFileName);
                        }
                    }
                    // For a requested signed receipt outside forwarding, the running hash in
                    // sendHeader starts before encoding. It is updated with each subrecord's bytes
                    // as sent and finished in the finally block.
                    bool flag1469 = IsSignedReceiptRequested() && !IsForwarding();
                    if (flag1469)
                    {
                        sendHeader.InitCrypto();
                    }
                    lastCreatedFile = "";
                    ao2 = PrepareUpload(ao2);
                    string aq = lastCreatedFile.Length > 0 ? lastCreatedFile : sendFileName;
                    int az = 0;
                    sentLength = recordCount = 0;
                    // Record length from CodeLookup.a. A non-zero value means each read is one
                    // fixed record; zero means data is read in 4096-byte blocks.
                    int bh = CodeLookup.a(fileFormat, IsCompressed() || IsSecurityRequired(), maxRecordSize);
                    byte[] bk = bh > 0 ? new byte[bh] : new byte[4096];
                    ao2 = new ReadStream(ao2);
                    PacketBuffer bm = new PacketBuffer(true);
                    bm.WriteString("D");
                    while (true)
                    {
                        // A negative count from Read ends the loop. A count of zero sends nothing
                        // and reads again.
                        az = ao2.Read(bk);
                        bool flag1470 = az >= 0;
                        if (!flag1470)
                        {
                            break;
                        }
                        int bq = 0;
                        int br = localSession.GetBufferSize();
                        sentLength += (long)az;
                        while (bq < az)
                        {
                            bool flag1471 = !sendActive;
                            if (flag1471)
                            {
                                SendCommand(84);
                                return;
                            }
                            // Each subrecord holds at most 63 bytes and must also fit the buffer,
                            // with the +1 leaving room for its header byte. A 150-byte read into a
                            // large buffer gives 63, 63 and 24 bytes; with buffer size 128 and 100
                            // bytes already queued, at most 27 fit.
                            int bu = Math.Min(63, az - bq);
                            bu = Math.Min(bu, br - (bm.GetPayloadLength() + 1));
                            // With fixed records, the last subrecord of each read carries the
                            // end-of-record flag and counts one record. With variable data, the
                            // flag on the final subrecord depends on ReadStream.b().
                            bool trv30 = bh != 0 && (long)bq + (long)bu >= (long)az;
                            bool bv = trv30;
                            bool flag1472 = bv;
                            if (flag1472)
                            {
                                recordCount++;
                            }
                            bool flag1473 = bh == 0;
                            if (flag1473)
                            {
                                bool flag1474 = (long)bq + (long)bu >= (long)az;
                                if (flag1474)
                                {
                                    bv = !((ReadStream)ao2).b();
                                }
                            }
                            // For example, a 24-byte final subrecord with the flag gets the header
                            // byte 128 + 24 = 152.
                            bm.WriteByte(BuildSubrecordHeader(bv, false, bu));
                            bool trv12223 = IsSignedReceiptRequested() && !IsForwarding();
                            bool flag1475 = trv12223;
                            if (flag1475)
                            {
                                sendHeader.UpdateCrypto(StringUtil.w(bk, bq, bu));
                            }
                            bm.WriteBuffer(bk, bq, bu);
                            bq += bu;
                            // A full buffer is sent under SyncRoot. The position reported is
                            // sentLength minus the bytes of this read not yet sent.
                            bool flag1476 = bm.GetPayloadLength() >= br;
                            if (flag1476)
                            {
                                bool flag11 = false;
                                try
                                {
                                    Monitor.Enter(cf1, ref flag11);
                                    SendPacket(bm);
                                }
                                finally
                                {
                                    bool flag12 = !flag11;
                                    if (!flag12)
                                    {
                                        Monitor.Exit(cf1);
                                    }
                                }
                                int bw = az - bq;
                                NotifyFileData(1, aq, sendVirtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator(), sentLength - (long)bw, ConfigurableBase.EmptyBytes);
                                bm = new PacketBuffer(true);
                                bm.WriteString("D");
                            }
                        }
                    }
                    // The payload always begins with "D", so more than one byte means subrecords
                    // are still waiting to go out.
                    bool flag1478 = bm.GetPayloadLength() > 1;
                    if (flag1478)
                    {
                        SendPacket(bm);
                        NotifyFileData(1, aq, sendVirtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator(), sentLength, ConfigurableBase.EmptyBytes);
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(679, "Error sending files specified: " + PgpException.c(ex));
                }
            }
            finally
            {
                // Only when host.JC() is true is the source closed and any intermediate file from
                // lastCreatedFile handed to FilePath.a.
                bool flag1480 = ao2 != null && host.JC();
                if (flag1480)
                {
                    try
                    {
                        ao2.Close();
                        bool flag1481 = MeasureLength(lastCreatedFile) > 0;
                        if (flag1481)
                        {
                            new FilePath(lastCreatedFile).a();
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    ao2 = null;
                }
                bool flag1482 = IsSignedReceiptRequested() && !IsForwarding();
                if (flag1482)
                {
                    sendHeader.FinishCrypto();
                }
            }
            // After the data, the host gets NotifyFileEnd with the total sent and the hash text.
            // Then "T" reports the record count and byte total.
            OftpSession obj = this;
            int trv = 1;
            string trv2 = sendFileName;
            string trv3 = sendVirtualFileName;
            string trv4 = ah;
            string trv5 = sendHeader.GetDestination();
            string trv6 = sendHeader.GetOriginator();
            int trv7 = 0;
            string trv8 = "";
            long trv9 = sentLength;
            string trv10 = sendHeader.GetFileDataString();
            bool[] bv1 = (bool[])new bool[] { true };
            obj.NotifyFileEnd(trv, trv2, trv3, trv4, trv5, trv6, trv7, trv8, trv9, trv10, bv1);
            SendCommand(84);
        }

        /// <summary>
        /// Bit 7 marks end of record, bit 6 carries the second flag, and the low six bits hold the
        /// length, so lengths must stay within 0 to 63. For example, (true, false, 24) gives 152,
        /// and a length of 64 would encode as 0.
        /// </summary>
        private byte BuildSubrecordHeader(bool ah, bool ao, int aq)
        {
            int at = 0;
            at += ah ? 128 : 0;
            at += ao ? 64 : 0;
            at += (aq & 63);
            byte az = (byte)at;
            return az;
        }

        /// <summary>
        /// The record is reset after writing, so its code and text do not carry into a later
        /// command 70.
        /// </summary>
        private void SendEndSession(int ah, string ao)
        {
            PacketBuffer aq = new PacketBuffer(true);
            endSessionRecord.SetReasonCode(ah);
            endSessionRecord.SetReasonText(ao);
            endSessionRecord.WriteRecord(aq, protocolVersion);
            SendPacket(aq);
            endSessionRecord.Reset();
        }

        /// <summary>
        /// Builds and sends one command by its code; the packet starts with the command's letter or
        /// record. Any failure, including a protocol exception from a record writer, is rethrown as
        /// error 678.
        /// </summary>
        private void SendCommand(int ah)
        {
            // Command 78 requires version 2 or higher.
            bool flag1483 = ah == 78 && protocolVersion < 2;
            if (flag1483)
            {
                throw new PgpException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
            }
            PacketBuffer ao = new PacketBuffer(true);
            try
            {
                switch (ah)
                {
                    case 22:
                        ao.WriteString("IODETTE FTP READY ");
                        ao.WriteRaw(ConfigurableBase.CarriageReturnBytes);
                        ao.WriteHeaderLength();
                        break;
                    // Commands 88 and 72 write complete records taken from localSession and
                    // sendHeader.
                    case 88:
                        localSession.WriteRecord(ao);
                        break;
                    case 72:
                        sendHeader.WriteRecord(ao, protocolVersion);
                        break;
                    case 82:
                        ao.WriteString("R");
                        break;
                    // Credit command "C", followed by two padded reserved characters.
                    case 67:
                        ao.WriteString("C");
                        ao.WritePaddedString("", 2, "Reserved");
                        break;
                    // Positive start-file answer carrying a zero restart position: 17 digits at
                    // version 3, 9 digits otherwise.
                    case 50:
                        bool flag1484 = protocolVersion == 3;
                        if (flag1484)
                        {
                            ao.WriteString("2");
                            ao.WritePaddedNumber(0L, 17, "");
                        }
                        else
                        {
                            ao.WriteString("2");
                            ao.WritePaddedNumber(0L, 9, "");
                        }
                        break;
                    // Negative answer: the stored reason code, Y or N from answerAccepted, and at
                    // version 3 the text prefixed by its three-digit length.
                    case 51:
                        ao.WriteString("3");
                        ao.WriteString(answerReasonCode);
                        ao.WriteString(answerAccepted ? "Y" : "N");
                        bool flag1485 = protocolVersion == 3;
                        if (flag1485)
                        {
                            ao.WritePaddedNumber((long)answerReasonText.Length, 3, "Answer Reason Length");
                            ao.WriteString(answerReasonText);
                        }
                        break;
                    case 53:
                        // Negative end-file answer with the fixed reason 99.
                        ao.WriteString("5");
                        ao.WritePaddedNumber(99L, 2, "");
                        break;
                    case 52:
                        // An N answer also sets exchangeState to 2, so ToggleDirection and
                        // IsTurnaround see the turn coming back.
                        ao.WriteString("4");
                        ao.WriteString(acceptTransfer ? "Y" : "N");
                        bool flag1486 = !acceptTransfer;
                        if (flag1486)
                        {
                            exchangeState = 2;
                        }
                        break;
                    case 84:
                        // Record count and total bytes sent: 17 and 17 digits at version 3, 9 and
                        // 12 below it.
                        bool flag1487 = protocolVersion == 3;
                        if (flag1487)
                        {
                            ao.WriteString("T");
                            ao.WritePaddedNumber((long)recordCount, 17, "");
                            ao.WritePaddedNumber(sentLength, 17, "Total Sent");
                        }
                        else
                        {
                            ao.WriteString("T");
                            ao.WritePaddedNumber((long)recordCount, 9, "");
                            ao.WritePaddedNumber(sentLength, 12, "Total Sent");
                        }
                        break;
                    case 80:
                        ao.WriteString("P");
                        break;
                    case 70:
                        endSessionRecord.WriteRecord(ao, protocolVersion);
                        endSessionRecord.Reset();
                        break;
                    case 69:
                        // Receipts are signed with the role 4 certificate only when a signed
                        // receipt is requested. The forwarding state is passed to the record
                        // writer.
                        Certificate eerpCertificate = IsSignedReceiptRequested() ? CreateCertificate(4) : null;
                        outgoingReceipt.WriteRecord(ao, protocolVersion, eerpCertificate, SyncRoot, IsForwarding());
                        break;
                    case 78:
                        Certificate nerpCertificate = IsSignedReceiptRequested() ? CreateCertificate(4) : null;
                        outgoingReceipt.WriteReasonRecord(ao, protocolVersion, nerpCertificate, SyncRoot, IsForwarding());
                        break;
                    case 74:
                        ao.WriteString("J");
                        break;
                }
                SendPacket(ao);
            }
            catch (Exception ex)
            {
                throw new PgpException(678, "Error building packet to send: " + PgpException.c(ex));
            }
        }

        private void CloseSession()
        {
            bool flag1488 = HasExtendedProtocol();
            if (flag1488)
            {
                WT();
            }
            base.JB();
        }

        /// <summary>
        /// Adopts the peer's version, buffer size, compression flag and credit; a credit above 999
        /// is a protocol error. At version 3, the peer's signed flag replaces this side's before
        /// case 88 checks it.
        /// </summary>
        private void HandleStartSession()
        {
            remoteSession.ParseRecord(lastCommand, 4);
            SetProtocolVersion(remoteSession.GetSecurityLevelCode());
            remoteSsidCode = remoteSession.GetRemoteSsid();
            remotePassword = remoteSession.GetRemotePassword();
            localSession.SetBufferSize(remoteSession.GetBufferSize());
            localSession.SetCompressionFlag(remoteSession.GetCompressionFlag());
            bool flag1489 = remoteSession.GetCredit() > 999;
            if (flag1489)
            {
                throw new PgpException(671, "OFTP protocol error.");
            }
            SetCreditCount(remoteSession.GetCredit());
            bool flag1490 = protocolVersion == 3;
            if (flag1490)
            {
                SetAuthenticationFlag(remoteSession.IsSigned());
            }
        }

        /// <summary>
        /// The challenge length is in bytes 5 and 6 and the data starts at 7, mirroring the "A"
        /// packet built in case 74. The data is processed with the authentication and extra
        /// certificates. On failure the session ends with reason 12 and the error is reported;
        /// otherwise the output goes back as "S", which case 83 checks on the other side.
        /// </summary>
        private void HandleAuthenticationChallenge()
        {
            int bk = PacketBuffer.CombineBytes(lastCommand[5], lastCommand[6]);
            byte[] bl = StringUtil.w(lastCommand, 7, bk);
            CertificateSigner bm = new CertificateSigner(new SmimeLogAdapter(this), new object());
            try
            {
                bm.Pc(bl);
                bm.b(CreateCertificate(1));
                bm.c(CreateCertificate(10));
                bm.XX("parseInternalHeaders=false");
                bm.O();
            }
            catch (Exception ex)
            {
                string bq = "Authentication failed: " + PgpException.c(ex);
                SendEndSession(12, bq);
                NotifyStatus(671, bq);
                return;
            }
            PacketBuffer bh = new PacketBuffer(true);
            bh.WriteString("S");
            bh.WriteRaw(bm.Qj());
            SendPacket(bh);
        }

        /// <summary>
        /// Prepares to receive a file the peer has announced, and answers with 50 (accept) or 51
        /// (refuse).
        /// </summary>
        private void HandleStartFile()
        {
            fileStarted = true;
            fileEnded = false;
            receiveHeader.ParseRecord(lastCommand, 4, protocolVersion);
            // The peer's destination becomes this side's originator and the other way round, so
            // receipts go back to the sender.
            destinationId = receiveHeader.GetOriginator();
            originatorId = receiveHeader.GetDestination();
            fileFormat = receiveHeader.GetFileFormatCode();
            // For formats F (2) and V (3), the record count restarts at 0.
            bool bm = fileFormat != 2;
            bool flag1491;
            if (bm)
            {
                flag1491 = fileFormat != 3;
            }
            else
            {
                flag1491 = false;
            }
            bool bq = flag1491;
            bool flag60 = bq;
            if (!flag60)
            {
                recordCount = 0;
            }
            maxRecordSize = receiveHeader.GetMaxRecordSize();
            bool flag1492 = protocolVersion == 3;
            if (flag1492)
            {
                restartPosition = receiveHeader.GetRestartPosition();
                securityLevel = receiveHeader.GetSecurityLevel();
                compression = receiveHeader.GetCompressionAlgorithm() == 1;
                signedReceipt = StringUtil.DP(receiveHeader.GetSignedEerpFlag(), "Y");
                fileDescription = receiveHeader.GetVirtualFileDescription();
            }
            else
            {
                restartPosition = receiveHeader.GetRestartPosition();
            }
            string[] trv32 = localFileNames;
            int trv33 = 0;
            string trv34;
            // The local path is downloadDirectory joined with the expanded template. A path that
            // resolves outside the directory is refused with error 671.
            bool flag1493 = downloadDirectory.Length <= 0;
            if (flag1493)
            {
                trv34 = "";
            }
            else
            {
                trv34 = System.IO.Path.Combine(downloadDirectory, receiveHeader.ExpandTemplate(receiveFileNameTemplate));
                bool flagOutside = !IsWithinDirectory(downloadDirectory, trv34);
                if (flagOutside)
                {
                    throw new PgpException(671, "Invalid virtual file name: the local file path is outside the download directory.");
                }
            }
            trv32[trv33] = trv34;
            // One-element arrays let the host change accept (true), the local name, overwrite, the
            // reason code (0) and the text (""). The results are read back after the call.
            bool[] ah = (bool[])new bool[] { true };
            bool[] trv3 = ah;
            bool[] ao = new bool[] { overwrite };
            bool[] trv4 = ao;
            int[] aq = new int[] { 0 };
            int[] trv5 = aq;
            string[] at = new string[] { "" };
            string[] trv6 = at;
            this.NotifyFileState(receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate(host.F()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), trv3, localFileNames, trv4, trv5, trv6);
            bool trv1075;
            // The running hash over received data starts only when a signed receipt is requested
            // outside forwarding.
            if (IsSignedReceiptRequested())
            {
                trv1075 = IsForwarding();
            }
            else
            {
                trv1075 = true;
            }
            bool okV5 = trv1075;
            bool flag64 = !okV5;
            if (flag64)
            {
                receiveHeader.InitCrypto();
            }
            overwrite = trv4[0];
            answerReasonCode = "";
            // Refused by the host: the reason code comes from CodeLookup.YWu, and when no text is
            // given, the default text comes from CodeLookup.YWd.
            bool flag1494 = !trv3[0];
            if (flag1494)
            {
                answerReasonCode = CodeLookup.YWu(trv5[0]);
                answerReasonText = trv6[0];
                bool flag1495 = answerReasonText != null && answerReasonText.Length > 0;
                if (!flag1495)
                {
                    answerReasonText = CodeLookup.YWd(answerReasonCode);
                }
            }
            else
            {
                // With outputStream set, the local name is cleared so no file is opened. Otherwise
                // an existing file with overwrite off is refused with code 13.
                bool flag1496 = outputStream != null;
                if (flag1496)
                {
                    localFileNames[0] = "";
                }
                else
                {
                    bool flag1497 = !trv4[0] && new FilePath(localFileNames[0]).L();
                    if (flag1497)
                    {
                        answerReasonCode = "13";
                        answerReasonText = "File exists and overwrite is set to false.";
                    }
                }
            }
            // Any reason code refuses the file with 51. Otherwise the host is told, 50 accepts,
            // and the credit counter starts from 0.
            bool flag1498 = answerReasonCode.Length > 0;
            if (flag1498)
            {
                SendCommand(51);
            }
            else
            {
                NotifyFileInfo(0, localFileNames, receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate(host.F()), receiveHeader.GetDestination(), receiveHeader.GetOriginator());
                recordNumber = 0;
                SendCommand(50);
            }
        }

        /// <summary>
        /// Both paths are made absolute and the directory gets a trailing separator, so C:\in does
        /// not match C:\inbox\f.txt, while C:\in\f.txt does. The comparison ignores case.
        /// </summary>
        private static bool IsWithinDirectory(string ah, string ao)
        {
            string aq = System.IO.Path.GetFullPath(ah).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string at = System.IO.Path.GetFullPath(ao);
            return at.StartsWith(aq, StringComparison.OrdinalIgnoreCase);
        }

        private void ReadStartFilePositive()
        {
            string ah = StringUtil.wM(lastCommand, 5, lastCommand.Length - 5);
        }

        /// <summary>
        /// The reason code is two digits at offset 5, and the character at 7, compared with "y"
        /// through StringUtil.DP, sets remoteAborted. At version 3, a three-digit text length at 8
        /// and the text at 11 supply the message when present; otherwise CodeLookup.YWq supplies
        /// it, with code 13 replaced by the overwrite message. Every path ends by throwing error
        /// 671.
        /// </summary>
        private void HandleStartFileNegative()
        {
            int ah = int.Parse(StringUtil.wM(lastCommand, 5, 2));
            string ao = StringUtil.wM(lastCommand, 7, 1);
            bool flag1499 = StringUtil.DP(ao, "y");
            if (flag1499)
            {
                remoteAborted = true;
            }
            bool flag1500 = protocolVersion == 3;
            if (flag1500)
            {
                int aq = int.Parse(StringUtil.wM(lastCommand, 8, 3));
                bool flag1501 = aq > 0;
                if (flag1501)
                {
                    string at = aq > 0 ? StringUtil.wM(lastCommand, 11, aq) : "";
                    throw new PgpException(671, ah + ": " + at);
                }
            }
            string az = CodeLookup.YWq(ah);
            bool flag1502 = ah == 13;
            if (flag1502)
            {
                az = "File exists and overwrite is set to false.";
            }
            throw new PgpException(671, az);
        }

        /// <summary>
        /// A Y at offset 5, or host.w() being true, makes this side hand over the turn with "R".
        /// Otherwise exchangeState 2 marks that the turn is back.
        /// </summary>
        private void HandleEndFilePositive()
        {
            string ah = StringUtil.wM(lastCommand, 5, 1);
            bool ao = host != null && host.w();
            bool aq = ah.Equals("Y") || ao;
            if (aq)
            {
                SendCommand(82);
            }
            else
            {
                exchangeState = 2;
            }
        }

        /// <summary>
        /// Parses the receipt, adopts its destination and originator, and lets the host see and
        /// replace the hash text.
        /// </summary>
        private void HandleEndToEndResponse()
        {
            incomingReceipt.ParseRecord(lastCommand, 4, protocolVersion);
            SetUserData(incomingReceipt.GetDestination());
            SetDataSetName(incomingReceipt.GetOriginator());
            string[] ao = new string[1]
            {
                incomingReceipt.GetFileDataString()
            };
            string[] trv41 = ao;
            this.NotifyFileComplete(incomingReceipt.GetVirtualFileName(), incomingReceipt.GetFormattedDate(host.F()), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(), incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), trv41, incomingReceipt.GetDescriptionString(), 0);
            byte[] ao2 = StringUtil.x(trv41[0]);
            byte[] trv40 = incomingReceipt.GetDescriptionData();
            // When that text is non-empty and not forwarding, its bytes (from StringUtil.x) must
            // equal the receipt's file data, or status 682 is reported. The signature over the
            // description data is then checked with receiptCertificate, and a failure is reported
            // as 683. Neither stops the session.
            bool flag35 = ao2.Length <= 0 || IsForwarding();
            if (!flag35)
            {
                bool flag36 = !ByteBuffer.ContentEquals(ao2, incomingReceipt.GetFileData());
                if (flag36)
                {
                    NotifyStatus(682, "Invalid hash.");
                }
                try
                {
                    CertificateSigner byzq = new CertificateSigner(new SmimeLogAdapter(this), new object());
                    byzq.hE(false);
                    byzq.Pc(trv40);
                    byzq.s(receiptCertificate);
                    byzq.XX("parseInternalHeaders=false");
                    byzq.i();
                }
                catch (Exception ex)
                {
                    NotifyStatus(683, PgpException.c(ex));
                }
            }
        }

        /// <summary>
        /// Same checks as HandleEndToEndResponse, applied to a negative receipt. Outside
        /// forwarding, the reason text from CodeLookup.YWr is also reported as status 671.
        /// </summary>
        private void HandleNegativeEndResponse()
        {
            incomingReceipt.ParseAlternateRecord(lastCommand, 4, protocolVersion);
            SetUserData(incomingReceipt.GetDestination());
            SetDataSetName(incomingReceipt.GetOriginator());
            string[] ao = new string[1]
            {
                incomingReceipt.GetFileDataString()
            };
            string[] trv19 = ao;
            this.NotifyFileComplete(incomingReceipt.GetVirtualFileName(), incomingReceipt.GetFormattedDate(host.F()), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(), incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), trv19, incomingReceipt.GetDescriptionString(), 0);
            byte[] ao2 = StringUtil.x(trv19[0]);
            byte[] trv18 = incomingReceipt.GetDescriptionData();
            bool flag37 = ao2.Length <= 0 || IsForwarding();
            if (!flag37)
            {
                bool flag38 = !ByteBuffer.ContentEquals(ao2, incomingReceipt.GetFileData());
                if (flag38)
                {
                    NotifyStatus(682, "Invalid hash.");
                }
                try
                {
                    CertificateSigner byzv = new CertificateSigner(new SmimeLogAdapter(this), new object());
                    byzv.hE(false);
                    byzv.Pc(trv18);
                    byzv.s(receiptCertificate);
                    byzv.XX("parseInternalHeaders=false");
                    byzv.i();
                }
                catch (Exception ex)
                {
                    NotifyStatus(683, PgpException.c(ex));
                }
            }
            bool flag39 = !IsForwarding();
            if (flag39)
            {
                string ao3 = CodeLookup.YWr(incomingReceipt.GetReasonCode());
                NotifyStatus(671, ao3);
            }
        }

        /// <summary>
        /// The two-digit reason at offset 5 picks a message. At version 3 with more than 10 bytes,
        /// a three-digit text length at 7 and the text from 10 are appended in brackets; reason 9
        /// with text "idle", for example, gives "Timeout. (idle)".
        /// </summary>
        private void HandleEndSession()
        {
            int ah = int.Parse(StringUtil.wM(lastCommand, 5, 2));
            string ao = "";
            int trv20 = ah;
            switch (trv20)
            {
                case 1:
                    ao += "Command not recognized.";
                    break;
                case 2:
                    ao += "Protocol violation.";
                    break;
                case 3:
                    ao += "Invalid client SSID code.";
                    break;
                case 4:
                    ao += "Invalid client password.";
                    break;
                case 5:
                    ao += "Local site emergency close down.";
                    break;
                case 6:
                    ao += "Command contained invalid data.";
                    break;
                case 7:
                    ao += "Exchange Buffer size error.";
                    break;
                case 8:
                    ao += "Resources not available.";
                    break;
                case 9:
                    ao += "Timeout.";
                    break;
                case 10:
                    ao += "Mode or capabilities incompatible.";
                    break;
                case 11:
                    ao += "Invalid challenge response.";
                    break;
                case 12:
                    ao += "Secure authentication requirements incompatible";
                    break;
                case 99:
                    ao += "Unspecified OFTP protocol error.";
                    break;
            }
            bool flag1503 = protocolVersion == 3 && lastCommand.Length > 10;
            if (flag1503)
            {
                int aq = int.Parse(StringUtil.wM(lastCommand, 7, 3));
                string at = StringUtil.wM(lastCommand, 10, aq);
                bool flag1504 = at.Length > 0;
                if (flag1504)
                {
                    ao = ao + " (" + at + ")";
                }
            }
            int trv21 = ah;
            // Status codes: reason 3 gives 675, 4 gives 677, and 9 gives 201, which RunState
            // handles specially. Every other listed reason gives 671, and an unlisted reason
            // reports nothing.
            switch (trv21)
            {
                case 1:
                    NotifyStatus(671, ao);
                    break;
                case 2:
                    NotifyStatus(671, ao);
                    break;
                case 3:
                    NotifyStatus(675, ao);
                    break;
                case 4:
                    NotifyStatus(677, ao);
                    break;
                case 5:
                    NotifyStatus(671, ao);
                    break;
                case 6:
                    NotifyStatus(671, ao);
                    break;
                case 7:
                    NotifyStatus(671, ao);
                    break;
                case 8:
                    NotifyStatus(671, ao);
                    break;
                case 9:
                    NotifyStatus(201, ao);
                    break;
                case 10:
                    NotifyStatus(671, ao);
                    break;
                case 11:
                    NotifyStatus(671, ao);
                    break;
                case 12:
                    NotifyStatus(671, ao);
                    break;
                case 99:
                    NotifyStatus(671, ao);
                    break;
            }
            receivingFile = false;
        }

        /// <summary>
        /// The message is "[EFNA:" plus the code, then the CodeLookup.YWk text and, at version 3,
        /// the peer's text. Code 5, for example, starts "[EFNA:5] ".
        /// </summary>
        private void HandleEndFileNegative()
        {
            int ah = int.Parse(StringUtil.wM(lastCommand, 5, 2));
            string ao = "[EFNA:" + ah + "] ";
            ao += CodeLookup.YWk(ah);
            bool flag1505 = protocolVersion == 3 && lastCommand.Length > 10;
            if (flag1505)
            {
                int aq = int.Parse(StringUtil.wM(lastCommand, 7, 3));
                string at = StringUtil.wM(lastCommand, 10, aq);
                bool flag1506 = at.Length > 0;
                if (flag1506)
                {
                    ao = ao + " (" + at + ")";
                }
            }
            NotifyStatus(671, ao);
            receivingFile = false;
        }

        /// <summary>
        /// Returns the low six bits of the header byte, dropping the flag bits; 152 gives 24.
        /// </summary>
        private static int GetSubrecordLength(byte[] ah)
        {
            short ao = (short)(ah[0] & 255);
            int aq = (int)((byte)((int)ao & 63));
            return aq;
        }

        /// <summary>
        /// Writes each subrecord of a "D" command to the current sink and issues credit as the
        /// count requires.
        /// </summary>
        private void HandleData()
        {
            // Data arriving with no file started ends the file, unless it has already ended.
            bool flag1507 = !fileStarted;
            if (flag1507)
            {
                bool flag1508 = !fileEnded;
                if (flag1508)
                {
                    HandleEndFile();
                }
                return;
            }
            // Before the first sink exists, an existing local file with overwrite off is refused
            // with error 681.
            bool flag1509 = outputFile != null || outputStream != null;
            if (!flag1509)
            {
                bool trv1197 = outputFile != null || overwrite || localFileNames[0].Length <= 0 || !new FilePath(localFileNames[0]).L();
                bool flag19 = trv1197;
                if (!flag19)
                {
                    throw new PgpException(681, "Local file exists and overwrite is set to false.");
                }
            }
            recordNumber++;
            // Subrecords start at offset 5, after the length prefix and the code byte. Each is one
            // header byte followed by that many data bytes.
            int ah = 5;
            while (ah < lastCommand.Length)
            {
                bool flag1510 = !fileStarted;
                if (flag1510)
                {
                    bool flag1508 = !fileEnded;
                    if (flag1508)
                    {
                        HandleEndFile();
                    }
                    return;
                }
                int ao2 = GetSubrecordLength(StringUtil.w(lastCommand, ah, 1));
                ah++;
                bool flag1511 = IsSignedReceiptRequested() && !IsForwarding();
                if (flag1511)
                {
                    receiveHeader.UpdateCrypto(StringUtil.w(lastCommand, ah, ao2));
                }
                WriteReceivedData(lastCommand, ah, ao2);
                ah += ao2;
                // For unenveloped F and V formats, each subrecord adds one to recordCount.
                bool flag1512 = !IsSecurityRequired() && !IsCompressed() && (fileFormat == 2 || fileFormat == 3);
                if (flag1512)
                {
                    recordCount++;
                }
            }
            bool flag1514 = IsProgressOnly();
            if (flag1514)
            {
                NotifyFileData(0, localFileNames[0], receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate(host.F()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), receivedLength, ConfigurableBase.EmptyBytes);
            }
            // When the count of data commands reaches the credit, "C" with two reserved characters
            // is sent and the count restarts. With credit 10, every tenth data command triggers
            // it.
            bool flag1515 = recordNumber >= GetCreditCount();
            if (flag1515)
            {
                try
                {
                    PacketBuffer ao3 = new PacketBuffer(true);
                    ao3.WriteString("C");
                    ao3.WritePaddedString("", 2, "Reserved");
                    SendPacket(ao3);
                    recordNumber = 0;
                }
                catch (Exception ex)
                {
                    throw new PgpException(678, "Error sending packet: " + PgpException.c(ex));
                }
            }
        }

        /// <summary>
        /// Closes the received file, decodes it when an intermediate file was used, and asks the
        /// host whether to accept it.
        /// </summary>
        private void HandleEndFile()
        {
            bool flag1516 = IsSignedReceiptRequested() && !IsForwarding();
            if (flag1516)
            {
                receiveHeader.FinishCrypto();
            }
            try
            {
                bool flag1517 = outputFile != null;
                if (flag1517)
                {
                    outputFile.Close();
                }
                else
                {
                    // outputStream is closed here only when eqq is true.
                    bool flag1518 = outputStream != null && eqq;
                    if (flag1518)
                    {
                        outputStream.Close();
                    }
                }
                outputFile = (BodyStream)null;
                bool flag1519 = tempFileName.Length > 0;
                if (flag1519)
                {
                    DecodeFile(localFileNames[0], tempFileName);
                }
            }
            catch (Exception ex)
            {
                NotifyStatus(679, "Error closing file: " + PgpException.c(ex));
                throw new PgpException(679, "Error closing file: " + PgpException.c(ex));
            }
            // acceptTransfer is reset to true and handed to the host. The host's answer is kept
            // for the 52 reply and for the receipt.
            acceptTransfer = true;
            bool[] ao = (bool[])new bool[] { acceptTransfer };
            bool[] trv10 = ao;
            this.NotifyFileEnd(0, localFileNames[0], receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate(host.F()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), receivedLength, receiveHeader.GetFileDataString(), trv10);
            acceptTransfer = trv10[0];
            // When the received header's file name is coded and its destination equals the local
            // SSID, NotifyFileProgress gets the local name and the code.
            bool flag1520 = receiveHeader.IsFileNameCoded() && receiveHeader.GetDestination().Equals(localSession.GetRemoteSsid());
            if (flag1520)
            {
                NotifyFileProgress(localFileNames[0], receiveHeader.GetFileNameCode());
            }
            // Marks the file as ended for case 82 and wakes threads waiting on SyncRoot.
            fileEnded = true;
            receivingFile = false;
            SystemUtil.PulseAll(SyncRoot);
        }

        /// <summary>
        /// Undoes the sender's envelope in reverse order: decryption, then decompression, then
        /// signature check. ao is the input file and ah the final target. Each stage writes a file
        /// named by CodeLookup.L from ah plus its suffix, and that file becomes the next input.
        /// </summary>
        private string DecodeFile(string ah, string ao)
        {
            FileByteSource source = null;
            FileOutputSink sink = null;
            bool byzC = false;
            string aq = "";
            string at = "";
            string az = "";
            try
            {
                bool flag1521 = IsEncryptionRequired();
                if (flag1521)
                {
                    try
                    {
                        try
                        {
                            aq = CodeLookup.L(tempPath, ah + ".decrypted", SyncRoot);
                            CertificateSigner byzF = new CertificateSigner(new SmimeLogAdapter(this), new object());
                            byzF.b(CreateCertificate(2));
                            byzF.c(CreateCertificate(10));
                            byzF.XX("parseInternalHeaders=false");
                            byzF.Pu(ao);
                            byzF.Pd(aq);
                            byzF.O();
                            new FilePath(ao).a();
                            ao = aq;
                        }
                        catch (Exception ex)
                        {
                            // A failed stage reports the failure, records its reason code (33, 32
                            // or 31) and text in the outgoing receipt only if none is set yet, and
                            // skips all later stages.
                            outgoingReceipt.SetReasonCodeIfEmpty(33);
                            outgoingReceipt.SetReasonTextIfEmpty(CodeLookup.YWr(33));
                            NotifyStatus(671, "33:" + CodeLookup.YWr(33) + " (" + PgpException.c(ex) + ")");
                            byzC = true;
                        }
                    }
                    finally
                    {
                        // When the stage did not complete, its output path is passed to
                        // CodeLookup.YWo.
                        bool flag1522 = !ao.Equals(aq);
                        if (flag1522)
                        {
                            CodeLookup.YWo(aq);
                        }
                    }
                }
                bool flag1523 = !byzC && IsCompressed();
                if (flag1523)
                {
                    try
                    {
                        try
                        {
                            at = CodeLookup.L(tempPath, ah + ".decompressed", SyncRoot);
                            source = new FileByteSource(ao);
                            sink = new FileOutputSink(at);
                            SmimeProcessor byzG = new SmimeProcessor((IMimeContext)null, SyncRoot, (BodyStream)sink);
                            byzG.SetGuiAvailable(IsGuiAvailable());
                            byzG.SetUseMasterThread(false);
                            byzG.SetVerificationStarted(false);
                            byzG.SetStateFlag(false);
                            byzG.ProcessMessage("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", source);
                            source.Close();
                            source = null;
                            sink.Close();
                            sink = null;
                            new FilePath(ao).a();
                            ao = at;
                        }
                        catch (Exception ex)
                        {
                            outgoingReceipt.SetReasonCodeIfEmpty(32);
                            outgoingReceipt.SetReasonTextIfEmpty(CodeLookup.YWr(32));
                            NotifyStatus(671, "32:" + CodeLookup.YWr(32) + " (" + PgpException.c(ex) + ")");
                            byzC = true;
                        }
                    }
                    finally
                    {
                        bool flag1524 = source != null;
                        if (flag1524)
                        {
                            try
                            {
                                source.Close();
                                source = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        bool flag1525 = sink != null;
                        if (flag1525)
                        {
                            try
                            {
                                sink.Close();
                                sink = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        bool flag1526 = !ao.Equals(at);
                        if (flag1526)
                        {
                            CodeLookup.YWo(at);
                        }
                    }
                }
                bool flag1527 = !byzC && IsSigningRequired();
                if (flag1527)
                {
                    try
                    {
                        try
                        {
                            az = CodeLookup.L(tempPath, ah + ".verified", SyncRoot);
                            source = new FileByteSource(ao);
                            sink = new FileOutputSink(az);
                            CertificateSigner byzI = new CertificateSigner(new SmimeLogAdapter(this), new object());
                            bool flag1528 = signerCertificate != null;
                            if (flag1528)
                            {
                                byzI.j().Add((object)signerCertificate);
                            }
                            bool flag1529 = verificationCertificate != null;
                            if (flag1529)
                            {
                                byzI.j().Add((object)verificationCertificate);
                            }
                            byzI.i((BodyStream)source);
                            byzI.T(sink);
                            byzI.XX("parseInternalHeaders=false");
                            byzI.i();
                            source.Close();
                            source = null;
                            sink.Close();
                            sink = null;
                            new FilePath(ao).a();
                            ao = az;
                        }
                        catch (Exception ex)
                        {
                            outgoingReceipt.SetReasonCodeIfEmpty(31);
                            outgoingReceipt.SetReasonTextIfEmpty(CodeLookup.YWr(31));
                            NotifyStatus(671, "31:" + CodeLookup.YWr(31) + " (" + PgpException.c(ex) + ")");
                            byzC = true;
                        }
                    }
                    finally
                    {
                        bool flag1530 = source != null;
                        if (flag1530)
                        {
                            try
                            {
                                source.Close();
                                source = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        bool flag1531 = sink != null;
                        if (flag1531)
                        {
                            try
                            {
                                sink.Close();
                                sink = null;
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        bool flag1532 = !ao.Equals(az);
                        if (flag1532)
                        {
                            CodeLookup.YWo(az);
                        }
                    }
                }
                // After a failure, the leftover input is handed to FilePath.a when host.a() is
                // true. On success with overwrite on, the target is first handed to FilePath.a;
                // the result is then moved onto ah, and a failed move is error 679. Without
                // security or compression nothing is moved and ah is returned.
                bool flag1533 = IsSecurityRequired() || IsCompressed();
                if (flag1533)
                {
                    bool flag1534 = byzC;
                    if (flag1534)
                    {
                        bool flag1535 = host.a();
                        if (flag1535)
                        {
                            new FilePath(ao).a();
                        }
                    }
                    else
                    {
                        bool flag1536 = overwrite;
                        if (flag1536)
                        {
                            new FilePath(ah).a();
                        }
                        bool flag1537 = SystemUtil.MovePath(ao, ah);
                        if (!flag1537)
                        {
                            string moveError = "Error processing file: Failed to move the result file from '" + ao + "' to '" + ah + "'.";
                            NotifyStatus(679, moveError);
                            throw new PgpException(679, moveError);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in the chain is reported and rethrown as error 679.
                NotifyStatus(679, "Error processing file: " + PgpException.c(ex));
                throw new PgpException(679, "Error processing file: " + PgpException.c(ex));
            }
            return ah;
        }

        /// <summary>
        /// Handles one subrecord's bytes, starting at offset ao with length aq.
        /// </summary>
        private void WriteReceivedData(byte[] ah, int ao, int aq)
        {
            try
            {
                // With outputStream set, the first subrecord wraps it in an SmimeProcessor. Its
                // flags follow the negotiated encryption, compression and signing (all off when
                // forwarding), and it gets the decryption and extra certificates.
                bool flag1538 = outputFile != null || outputStream == null;
                if (!flag1538)
                {
                    SmimeProcessor jhfObj = new SmimeProcessor((IMimeContext)new SmimeLogAdapter(this), SyncRoot, outputStream);
                    jhfObj.SetGuiAvailable(IsGuiAvailable());
                    jhfObj.SetUseMasterThread(!IsForwarding() && IsEncryptionRequired());
                    jhfObj.ApplySecurityApiMode(!IsForwarding() && IsCompressed());
                    jhfObj.SetVerificationStarted(!IsForwarding() && IsSigningRequired());
                    jhfObj.SetRecipientCertificate(CreateCertificate(2));
                    jhfObj.SetRolloverCertificate(CreateCertificate(10));
                    bool flag1539 = signerCertificate != null;
                    if (flag1539)
                    {
                        jhfObj.AddCertificate(signerCertificate);
                    }
                    bool flag1540 = verificationCertificate != null;
                    if (flag1540)
                    {
                        jhfObj.AddCertificate(verificationCertificate);
                    }
                    jhfObj.SetStateFlag(false);
                    outputFile = (BodyStream)new StreamWrapper2(jhfObj, eqq);
                }
                // Otherwise a file is opened for the local name: an intermediate file under
                // tempPath, recorded in tempFileName, when the data is enveloped and not
                // forwarding, or the final name otherwise. receivedLength restarts at 0 here.
                bool flag1541 = outputFile != null || localFileNames[0].Length <= 0;
                if (!flag1541)
                {
                    receivedLength = 0L;
                    string ak = localFileNames[0];
                    bool flag1543 = (IsSecurityRequired() || IsCompressed()) && !IsForwarding();
                    bool okV5 = flag1543;
                    bool flag66 = okV5;
                    if (flag66)
                    {
                        ak = CodeLookup.L(tempPath, ak + ".tmp", SyncRoot);
                        tempFileName = ak;
                    }
                    else
                    {
                        tempFileName = "";
                    }
                    outputFile = (BodyStream)new FileOutputSink(ak);
                }
                // With neither sink, the bytes are still counted and reported but not written
                // anywhere.
                receivedLength += (long)aq;
                string trv48 = tempFileName.Length > 0 ? tempFileName : localFileNames[0];
                bool flag1544 = IsProgressOnly();
                if (!flag1544)
                {
                    NotifyFileData(0, trv48, receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate(host.F()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), receivedLength, StringUtil.w(ah, ao, aq));
                }
                bool flag1545 = outputFile != null;
                if (flag1545)
                {
                    outputFile.Write(ah, ao, aq);
                }
            }
            catch (Exception ex)
            {
                NotifyStatus(679, "Error writing data to file: " + PgpException.c(ex));
                throw new PgpException(679, "Error writing data to file: " + PgpException.c(ex));
            }
        }

        /// <summary>
        /// Reassembles commands from the socket: first the four-byte prefix, then the body. Each
        /// complete command is traced and then dispatched.
        /// </summary>
        public override void OnDataReceived(byte[] ah, bool ao)
        {
            try
            {
                int trv45 = inputState;
                switch (trv45)
                {
                    case 0:
                        {
                            IoUtil.CopyArray((System.Array)ah, 0, (System.Array)lengthHeader, headerOffset, ah.Length);
                            headerOffset += ah.Length;
                            bool flag1546 = headerOffset < lengthHeader.Length;
                            if (flag1546)
                            {
                                wK(lengthHeader.Length - headerOffset);
                            }
                            else
                            {
                                // For example, if StringUtil.a gives 30, a 30-byte array receives
                                // the prefix and 26 is passed to wK. A total of exactly 4 means
                                // there is no body, and reading starts over with a new prefix.
                                int aq = StringUtil.a(lengthHeader, 1, 3);
                                bool flag1547 = aq - headerOffset == 0;
                                if (flag1547)
                                {
                                    wK(4);
                                    headerOffset = 0;
                                }
                                else
                                {
                                    lastCommand = new byte[aq];
                                    IoUtil.CopyArray((System.Array)lengthHeader, 0, (System.Array)lastCommand, 0, lengthHeader.Length);
                                    wK(aq - headerOffset);
                                    commandOffset = 4;
                                    inputState = 1;
                                }
                            }
                        }
                        break;
                    case 1:
                        {
                            IoUtil.CopyArray((System.Array)ah, 0, (System.Array)lastCommand, commandOffset, ah.Length);
                            commandOffset += ah.Length;
                            bool flag1548 = commandOffset < lastCommand.Length;
                            if (flag1548)
                            {
                                wK(lastCommand.Length - commandOffset);
                            }
                            else
                            {
                                // The reader is reset before HandleCommand, so a handler that
                                // throws still leaves it ready for the next prefix.
                                TracePacket(0, lastCommand);
                                wK(4);
                                inputState = 0;
                                headerOffset = 0;
                                HandleCommand();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is stored with SetError, and the peer gets end-session 99 with the
                // message, ignoring errors from that send. Waiting threads are then woken and the
                // base handler runs.
                SetError(ex is PgpException ? (PgpException)ex : new PgpException(ex));
                string ao2 = ex.Message;
                try
                {
                    SendEndSession(99, ao2);
                }
                catch (Exception)
                {
                }
            }
            SystemUtil.PulseAll(SyncRoot);
            base.OnDataReceived(ah, ao);
        }

        /// <summary>
        /// Closes whatever sink is open and hands any intermediate file to FilePath.a. Close errors
        /// are rethrown as 679 only when ah is 0, and the base handler always runs.
        /// </summary>
        public override void OnFileClosed(int ah, string ao)
        {
            try
            {
                try
                {
                    bool flag1549 = outputFile != null;
                    if (flag1549)
                    {
                        outputFile.Close();
                    }
                    else
                    {
                        bool flag1550 = outputStream != null && eqq;
                        if (flag1550)
                        {
                            outputStream.Close();
                        }
                    }
                    outputFile = (BodyStream)null;
                    bool flag1551 = tempFileName.Length > 0;
                    if (flag1551)
                    {
                        new FilePath(tempFileName).a();
                    }
                }
                catch (Exception ex)
                {
                    bool flag1552 = ah == 0;
                    if (flag1552)
                    {
                        NotifyStatus(679, "Error closing file: " + PgpException.c(ex));
                        throw new PgpException(679, "Error closing file: " + PgpException.c(ex));
                    }
                }
            }
            finally
            {
                base.OnFileClosed(ah, ao);
            }
        }

        /// <summary>
        /// ah is 0 for incoming packets and 1 for outgoing ones.
        /// </summary>
        private void TracePacket(int ah, byte[] ao)
        {
            // The command byte at index 4 moves exchangeState. 88 sets it to 2 only when sent; 51
            // and 53 report status 687 in both directions, and 78 reports it only when received.
            int aq = (int)ao[4];
            bool at = ah == 0;
            int trv54 = aq;
            switch (trv54)
            {
                case 73:
                    exchangeState = 1;
                    break;
                case 88:
                    bool flag1553 = !at;
                    if (flag1553)
                    {
                        exchangeState = 2;
                    }
                    break;
                case 72:
                    exchangeState = 3;
                    break;
                case 50:
                    exchangeState = 4;
                    break;
                case 51:
                    exchangeState = 9;
                    NotifyStatus(687, "File was not accepted by the destination.");
                    break;
                case 84:
                    exchangeState = 5;
                    break;
                case 52:
                    exchangeState = 6;
                    break;
                case 53:
                    exchangeState = 6;
                    NotifyStatus(687, "File was not successfully received by the destination.");
                    break;
                case 70:
                    exchangeState = 8;
                    break;
                case 69:
                    exchangeState = 7;
                    break;
                case 78:
                    exchangeState = 7;
                    bool flag1554 = at;
                    if (flag1554)
                    {
                        NotifyStatus(687, "The file was not processed successfully by the destination.");
                    }
                    break;
            }
            // The result replaces ao for NotifyRecord and the logs: it is padded when host.Jr() is
            // true and the command is 88, and deflated when host.T() is true.
            bool flag1555 = host.Jr() && aq == 88;
            if (flag1555)
            {
                ao = OftpSession2.ApplyAsteriskPadding(ao);
            }
            bool flag1556 = host != null && host.T();
            if (flag1556)
            {
                ao = OftpSession2.DeflatePayload(ao);
            }
            string az = CodeLookup.YWS(aq);
            this.NotifyRecord(ah, ao, aq, az);
            // A host.JW() value of 1 or more logs a line with direction, code and name; 3 or more
            // also logs a dump of the bytes.
            bool flag1557 = host != null && host.JW() >= 1;
            if (flag1557)
            {
                NotifyLog(1, (ah == 0 ? "Incoming [" : "Outgoing [") + aq + "] " + az, "OFTP");
            }
            bool flag1558 = host != null && host.JW() >= 3;
            if (flag1558)
            {
                string bh = (host != null && host.T()) ? StringUtil.nM(ao) : StringUtil.nM(OftpSession2.DeflatePayload(ao));
                NotifyLog(1, bh, "OFTP");
            }
            // Every "R", sent or received, flips the turn after the packet has been logged.
            bool flag1559 = aq == 82;
            if (flag1559)
            {
                ToggleDirection();
            }
        }

        /// <summary>
        /// Sends the ready banner. The 4 passed to wK matches the prefix length OnDataReceived
        /// reads first.
        /// </summary>
        public override void StartHandshake()
        {
            wK(4);
            SendCommand(22);
        }

        /// <summary>
        /// Called from ToggleDirection when the turn comes back to this side as the sender.
        /// </summary>
        public void ForwardSessionEvent()
        {
            host.Vd(gob);
        }

        /// <summary>
        /// Array arguments here and in the methods below are one-element holders that the host may
        /// change; callers read them back after the call.
        /// </summary>
        public void NotifyAuthResult(string ah, string ao, int aq, int[] at, bool[] az, int[] bh, string[] bk)
        {
            host.U(gob, ah, ao, aq, at, az, bh, bk);
        }

        /// <summary>
        /// HandleStartFile reads the accept flag, local name, overwrite, reason code and text back
        /// from these arrays.
        /// </summary>
        public void NotifyFileState(string ah, string ao, string aq, string at, bool[] az, string[] bh, bool[] bk, int[] bl, string[] bm)
        {
            host.U(gob, ah, ao, aq, at, az, bh, bk, bl, bm);
        }

        /// <summary>
        /// TracePacket calls this for every packet, with direction, bytes, command code and name.
        /// </summary>
        public void NotifyRecord(int ah, byte[] ao, int aq, string at)
        {
            host.U(gob, ah, ao, aq, at);
        }

        public override void NotifyLog(int ah, string ao, string aq)
        {
            host.U(gob, ah, ao, aq);
        }

        public void NotifyFileInfo(int ah, string[] ao, string aq, string at, string az, string bh)
        {
            host.U(gob, ah, ao, aq, at, az, bh);
        }

        public void NotifyFileData(int ah, string ao, string aq, string at, string az, string bh, long bk, byte[] bl)
        {
            host.U(gob, ah, ao, aq, at, az, bh, bk, bl);
        }

        /// <summary>
        /// On receive, br[0] carries the accept decision back to HandleEndFile.
        /// </summary>
        public void NotifyFileEnd(int ah, string ao, string aq, string at, string az, string bh, int bk, string bl, long bm, string bq, bool[] br)
        {
            host.U(gob, ah, ao, aq, at, az, bh, bk, bl, bm, bq, br);
        }

        public void NotifyFileComplete(string ah, string ao, string aq, string at, string az, int bh, string bk, string[] bl, string bm, int bq)
        {
            host.U(gob, ah, ao, aq, at, az, bh, bk, bl, bm, bq);
        }

        /// <summary>
        /// Called from HandleEndFile for coded file names addressed to the local SSID.
        /// </summary>
        public void NotifyFileProgress(string ah, int ao)
        {
            host.c(gob, ah, ao);
        }
    }
}
