/*
 * Runs one side of an OFTP session over a socket. Incoming bytes are put back together into
 * packets from a four-byte length prefix and a body. Each packet goes through TracePacket, which
 * updates transferStatus and the speaker role, and then to ProcessPacket, which hands it to a
 * handler by its command byte. Outgoing steps (ready, send file, receipt, end session, abort)
 * start from RequestState, which runs one step under the dxr lock and then restores the previous
 * sessionState. A file to send is signed, compressed and encrypted by EncodeStream into temporary
 * files and cut into subrecords by SendFile. Received data is written by WriteReceivedData and
 * unwrapped in reverse order by DecodeReceivedFile when EFID arrives. Host decisions and progress
 * travel through the forwarding methods at the end.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ConnectionProperties
{
    /// <summary>
    /// Holds all state for a single session in instance fields, so each connection needs its own
    /// instance. Handlers talk to each other through these fields rather than through parameters,
    /// so the order in which packets arrive decides which values are current.
    /// </summary>
    internal sealed class OftpSession : OftpSessionBase
    {
        /// <summary>
        /// Command identifiers compared against packet[4], the first byte after the four-byte
        /// length prefix, in ProcessPacket, ApplyState and TracePacket. SendCommand uses them only
        /// to choose which packet body to write.
        /// </summary>
        private const int CmdReady = 22;
        private const int CmdSfpa = 50;
        private const int CmdSfna = 51;
        private const int CmdEfpa = 52;
        private const int CmdEfna = 53;
        private const int CmdAuch = 65;
        private const int CmdCdt = 67;
        private const int CmdData = 68;
        private const int CmdEerp = 69;
        private const int CmdEsid = 70;
        private const int CmdSfid = 72;
        private const int CmdSsrm = 73;
        private const int CmdSecd = 74;
        private const int CmdNerp = 78;
        private const int CmdRtr = 80;
        private const int CmdCd = 82;
        private const int CmdAurp = 83;
        private const int CmdEfid = 84;
        private const int CmdSsid = 88;

        private IOftpHost host = null;//session connection
        /// <summary>
        /// Holds the whole packet being assembled, length prefix included. Bytes 0-3 are copied
        /// from lengthHeader and the body starts at index 4, so every reader takes the command from
        /// index 4 and its fields from index 5 on.
        /// </summary>
        private byte[] packet = EmptyBytes.f;//buffer of packet data
        /// <summary>
        /// Collects the length prefix across calls to OnDataReceived when the prefix arrives in
        /// pieces. It is copied into packet once all four bytes are present.
        /// </summary>
        private byte[] lengthHeader = new byte[4];//save 4 byte of packet to process
        /// <summary>
        /// Keeps the plain challenge bytes sent in answer to SECD. The AURP case compares the 20
        /// bytes at offset 5 of the reply with these.
        /// </summary>
        private byte[] challengeData = EmptyBytes.f;
        /// <summary>
        /// Next write position in packet while readPhase is 1. It starts at 4 because the prefix is
        /// already copied in.
        /// </summary>
        int packetOffset = 0;//index
        /// <summary>
        /// Number of prefix bytes gathered so far while readPhase is 0. It is reset to 0 after each
        /// complete packet.
        /// </summary>
        int headerOffset = 0;//start index of packet data processed
        int readPhase = 0;//which part of packet will be processed:0 length part,1 data part
        /// <summary>
        /// Holds the state passed to ApplyState only while that step runs. The finally block puts
        /// the previous value back.
        /// </summary>
        int sessionState = 0;
        int cipherAlgorithm = 0; //encrypt algrithm:3des 0,aes 1
        int receiptHashAlgorithm = 0; //hash algrithm:SHA-1 0,SHA-256 1,SHA-512 2
        /// <summary>
        /// 0 means no security. 1 and 3 turn on encryption and 2 and 3 turn on signing, as tested
        /// by UseEncryption and UseSigning. Receiving sides take it from the SFID in version 3.
        /// </summary>
        int securityLevel = 0;
        /// <summary>
        /// Starts at 3 and is replaced by the partner's SSID in ReadSsid and by the version the
        /// host returns from SendAuthRequest. Every Use* helper needs it to be at least 3.
        /// </summary>
        int protocolVersion = 3;
        bool compress = false;//compress
        bool resumeTransfer = false;
        /// <summary>
        /// Cleared when the exchange for a file or session ends (EFNA, ESID, end of received file,
        /// CD in state 3). It is never set true in this class.
        /// </summary>
        bool processing = false;
        /// <summary>
        /// Set true in FinishReceivedFile once a received file is closed. The next CD then makes
        /// ProcessPacket send the receipt. ReceiveFileHeader and that CD clear it again.
        /// </summary>
        bool awaitingAnswer = false;//request waiting flag
        bool signedReceipt = false;
        /// <summary>
        /// Flipped by ToggleDirection each time a CD passes through TracePacket in either
        /// direction. Several states branch on it to decide who sends next.
        /// </summary>
        bool isSpeaker = false;//turn role flag
        /// <summary>
        /// True from an incoming SFID until an abort clears it. ReceiveData ignores data packets
        /// while it is false.
        /// </summary>
        bool fileReceiving = false;
        /// <summary>
        /// Set only for the duration of ApplyState state 7. State 6 clears it, which makes
        /// SendFile's loop send EFID and return early.
        /// </summary>
        bool sendInProgress = false;
        /// <summary>
        /// Defaults to true and is reset to true before each ReportFileComplete on the receiving
        /// side. The host may clear it through the accept array, and EFPA then carries "N".
        /// </summary>
        bool fileAccepted = true;
        bool allowRestart = true;
        bool readyToReceive = false;
        string encodedFileName = "";
        string processedPath = "";
        string remoteSsid = "";
        string localSsid = "";
        string tempPath = "";//Temporary path
        string receivePath = "."; //Receive path
        /// <summary>
        /// Single-element array so that SendFileHeaderRequest can replace the local file name in
        /// place. An empty element means no file is opened, as when receiveTarget is used.
        /// </summary>
        string[] receiveFileNames = new string[1];
        /// <summary>
        /// Path of the .tmp file that holds still-enveloped received data. It is empty when data is
        /// written straight to the final name.
        /// </summary>
        string tempReceiveFile = "";//record the temporary file
        string fileDescription = "";//description
        string sendFileName = "";//original file name
        string virtualFileName = "";//alias file name
        /// <summary>
        /// Counts data packets received since the last credit packet. ReceiveData compares it with
        /// the credit count.
        /// </summary>
        int receivedPacketCount = 0;
        int maxRecordSize = 0;
        /// <summary>
        /// Counted while sending (completed records) and while receiving structured formats without
        /// envelope. It is sent in EFID.
        /// </summary>
        int recordCount = 0;
        int restartPosition = 0;//restartpoint
        int fileFormat = 0;
        /// <summary>
        /// Running total of bytes read from the prepared upload stream. It is reported in progress
        /// events and in EFID.
        /// </summary>
        long sentBytes = 0;
        long receivedBytes = 0;
        ByteStream receiveStream = null;
        CertificateEntry encryptionCert = null;//certificate for encrypt file
        CertificateEntry verifyCert = null;//certificate for verify signed file
        CertificateEntry receiptVerifyCert = null;
        CertificateEntry authCert = null;//certificate for sign authentication data
        CertificateEntry backupEncryptionCert = null;//backup certificate for encrypt file
        CertificateEntry backupVerifyCert = null;//backup certificate for verify signed file
        string destCertName = null;
        int destCertCode = 0;
        string destCertPassword = null;
        string destCertSecret = null;
        string sfidCertName = null;
        int sfidCertCode = 0;
        string sfidCertPassword = null;
        string sfidCertSecret = null;
        string secondaryCertName = null;
        int secondaryCertCode = 0;
        string secondaryCertPassword = null;
        string secondaryCertSecret = null;
        string sourceCertName = null;
        int sourceCertCode = 0;
        string sourceCertPassword = null;
        string sourceCertSecret = null;
        string sendCertName = null;
        int sendCertCode = 0;
        string sendCertPassword = null;
        string sendCertSecret = null;
        int selectedIndex = 0;
        MessageOriginator sendDateTime = null;
        string fileDateTime = ""; //FileDateTime
        /// <summary>
        /// sendHeader is rebuilt by BuildFileHeader before each SFID. receiveHeader is filled by
        /// ReceiveFileHeader and also keeps the running hash used for signed receipts.
        /// </summary>
        FileHeaderRecord sendHeader = new FileHeaderRecord();
        FileHeaderRecord receiveHeader = new FileHeaderRecord();
        /// <summary>
        /// localExchange is what this side advertises in its SSID and also keeps the buffer size
        /// and credit accepted from the partner. remoteExchange holds the partner's parsed SSID.
        /// </summary>
        ExchangeHeader localExchange = new ExchangeHeader();
        ExchangeHeader remoteExchange = new ExchangeHeader();
        /// <summary>
        /// sendRecord is the receipt this side will send (EERP or NERP), and its reason code
        /// chooses between the two. receiveRecord holds the partner's receipt.
        /// </summary>
        FileRecord sendRecord = new FileRecord();
        FileRecord receiveRecord = new FileRecord();
        ReasonRecord reasonRecord = new ReasonRecord();
        string remoteSsidCode = "";
        string remotePassword = "";
        string answerReasonCode = "";//AnswerReasonCode
        string answerReasonText = "";//AnswerReason
        bool acceptedFlag = false;
        bool fileDone = false;
        /// <summary>
        /// Index of the digest used when signing outgoing files. 1 maps to SHA256 through
        /// HashAlgorithmName.
        /// </summary>
        int fileHashAlgorithm = 1;
        /// <summary>
        /// Progress code set by TracePacket for each packet: 1 SSRM, 2 ready after our SSID or a
        /// finished exchange, 3 SFID, 4 SFPA, 5 EFID, 6 EFPA/EFNA, 7 EERP/NERP, 8 ESID, 9 SFNA.
        /// </summary>
        int transferStatus = 0;
        /// <summary>
        /// Takes priority over uploadData and sendFileName as the data source in SendFile.
        /// </summary>
        ByteStream uploadStream = null;//upload stream
        byte[] uploadData = null;
        /// <summary>
        /// When set, received data goes through a SignedDataDecoder into this stream instead of a
        /// file. ReceiveFileHeader then clears the local file name.
        /// </summary>
        ByteStream receiveTarget = null;
        string receiveFilePattern = null;

        /// <summary>
        /// Passes the connection to the base class and keeps host locally for callbacks. Uj(4)
        /// matches readPhase 0, where the next read is the four-byte length prefix. ResetState
        /// clears the outgoing file identity.
        /// </summary>
        internal OftpSession(IOftpHost host, Socket socket, object syncRoot, string name) : base(host, socket, syncRoot, name)
        {
            this.host = host;
            this.Uj(4);
            Uo(3305);
            ResetState();
        }

        /// <summary>
        /// Sets the stream SendFile reads from. GetSendFileSizeKb also measures it in place of the
        /// file at sendFileName.
        /// </summary>
        public override void hJ(ByteStream stream)
        {
            uploadStream = stream;
        }

        public FileHeaderRecord GetReceiveFileInfo()
        {
            FileHeaderRecord header = receiveHeader;
            return header;
        }

        public ExchangeHeader GetSessionState()
        {
            ExchangeHeader exchange = localExchange;
            return exchange;
        }

        public ExchangeHeader GetReceivedSessionState()
        {
            ExchangeHeader exchange = remoteExchange;
            return exchange;
        }

        public int GetSelectedIndex()
        {
            int index = selectedIndex;
            return index;
        }

        public void SetSelectedIndex(int index)
        {
            selectedIndex = index;
        }

        /// <summary>
        /// Returns the identity for a slot. Indexes 0 and 1 both use the send identity; 2, 3, 4 and
        /// 10 use their own slots. A slot with a name is built here and passed to host.y. An unset
        /// slot or any other index is asked of host.D(index). With no host, an unset slot yields
        /// null. Callers use 1 for challenge decryption, 2 for file decryption, 3 for signing, 4
        /// for signing receipts and 10 as the second certificate.
        /// </summary>
        public CertificateEntry BuildCertificate(int index)
        {
            CertificateEntry certificate = null;
            switch (index)
            {
                case 0: { if (sendCertName != null) { certificate = new CertificateEntry(sendCertCode, sendCertName, sendCertPassword, sendCertSecret); } break; }
                case 1: { if (sendCertName != null) { certificate = new CertificateEntry(sendCertCode, sendCertName, sendCertPassword, sendCertSecret); } break; }
                case 2: { if (destCertName != null) { certificate = new CertificateEntry(destCertCode, destCertName, destCertPassword, destCertSecret); } break; }
                case 3: { if (sourceCertName != null) { certificate = new CertificateEntry(sourceCertCode, sourceCertName, sourceCertPassword, sourceCertSecret); } break; }
                case 4: { if (secondaryCertName != null) { certificate = new CertificateEntry(secondaryCertCode, secondaryCertName, secondaryCertPassword, secondaryCertSecret); } break; }
                case 10: { if (sfidCertName != null) { certificate = new CertificateEntry(sfidCertCode, sfidCertName, sfidCertPassword, sfidCertSecret); } break; }
                default: break;
            }
            if (host != null)
            {
                if (certificate != null)
                {
                    host.y(certificate);
                }
                else
                {
                    certificate = host.D(index);
                }
            }
            return certificate;
        }

        /// <summary>
        /// Writes to the slot chosen by selectedIndex, so SetSelectedIndex must come first. Index 0
        /// writes slots 1 to 4 at once and clears slot 10. For example, selectedIndex 0 with "X"
        /// makes BuildCertificate(1) through (4) all use "X", while slot 10 falls back to the host.
        /// </summary>
        public void SetIdentityName(string value)
        {
            switch (selectedIndex)
            {
                case 0: { sendCertName = destCertName = sourceCertName = secondaryCertName = value; sfidCertName = null; break; }
                case 1: { sendCertName = value; break; }
                case 2: { destCertName = value; break; }
                case 3: { sourceCertName = value; break; }
                case 4: { secondaryCertName = value; break; }
                case 10: { sfidCertName = value; break; }
                default: break;
            }
        }

        /// <summary>
        /// Follows the same slot rules as SetIdentityName. Index 0 also resets the slot 10 code to
        /// 0.
        /// </summary>
        public void SetIdentityCode(int value)
        {
            switch (selectedIndex)
            {
                case 0: { sendCertCode = destCertCode = sourceCertCode = secondaryCertCode = value; sfidCertCode = 0; break; }
                case 1: { sendCertCode = value; break; }
                case 2: { destCertCode = value; break; }
                case 3: { sourceCertCode = value; break; }
                case 4: { secondaryCertCode = value; break; }
                case 10: { sfidCertCode = value; break; }
                default: break;
            }
        }

        /// <summary>
        /// Follows the same slot rules. Index 0 sets slots 1 to 4 and clears the slot 10 password
        /// to null.
        /// </summary>
        public void SetIdentityPassword(string value)
        {
            switch (selectedIndex)
            {
                case 0: { sendCertPassword = destCertPassword = sourceCertPassword = secondaryCertPassword = value; sfidCertPassword = null; break; }
                case 1: { sendCertPassword = value; break; }
                case 2: { destCertPassword = value; break; }
                case 3: { sourceCertPassword = value; break; }
                case 4: { secondaryCertPassword = value; break; }
                case 10: { sfidCertPassword = value; break; }
                default: break;
            }
        }

        /// <summary>
        /// Follows the same slot rules. Index 0 sets slots 1 to 4 and clears the slot 10 secret to
        /// null.
        /// </summary>
        public void SetIdentitySecret(string value)
        {
            switch (selectedIndex)
            {
                case 0: { sendCertSecret = destCertSecret = sourceCertSecret = secondaryCertSecret = value; sfidCertSecret = null; break; }
                case 1: { sendCertSecret = value; break; }
                case 2: { destCertSecret = value; break; }
                case 3: { sourceCertSecret = value; break; }
                case 4: { secondaryCertSecret = value; break; }
                case 10: { sfidCertSecret = value; break; }
                default: break;
            }
        }

        /// <summary>
        /// Only 0, 1 or 2 are accepted. Together with cipherAlgorithm, the stored value picks the
        /// cipher suite number in BuildFileHeader.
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
            int algorithm = fileHashAlgorithm;
            return algorithm;
        }

        /// <summary>
        /// Only 0, 1 or 2 are accepted. HashAlgorithmName turns the value into the digest name used
        /// by EncodeStream when signing.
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
        /// Maps 0, 1 and 2 to digest names for SmimeProcessor2. Any other value gives an empty
        /// name, which the setters above prevent.
        /// </summary>
        private string HashAlgorithmName(int algorithm)
        {
            string name;
            if (algorithm == 0)
            {
                name = "SHA1";
            }
            else if (algorithm == 1)
            {
                name = "SHA256";
            }
            else if (algorithm == 2)
            {
                name = "SHA512";
            }
            else
            {
                name = "";
            }
            return name;
        }

        public string GetFileDescription()
        {
            string description = fileDescription;
            return description;
        }

        public void SetFileDescription(string value)
        {
            fileDescription = value;
        }

        /// <summary>
        /// True only when this side holds the turn and transferStatus is 2. State 7 waits for it to
        /// know a send has finished, and ToggleDirection uses it to ask the host for the next job.
        /// </summary>
        public override bool IsAwaitingReceipt()
        {
            bool awaiting = (isSpeaker && transferStatus == 2);
            return awaiting;
        }

        public bool GetAllowRestart()
        {
            bool value = allowRestart;
            return value;
        }

        public void SetAllowRestart(bool value)
        {
            allowRestart = value;
        }

        public bool GetAcceptedFlag()
        {
            bool value = acceptedFlag;
            return value;
        }

        public void SetAcceptedFlag(bool value)
        {
            acceptedFlag = value;
        }

        public bool GetFileDoneFlag()
        {
            bool value = fileDone;
            return value;
        }

        public void SetFileDoneFlag(bool value)
        {
            fileDone = value;
        }

        /// <summary>
        /// Sends CD, which hands the turn to the partner: TracePacket toggles isSpeaker as the
        /// packet goes out.
        /// </summary>
        public void SendReadyAck()
        {
            SendCommand(CmdCd);
        }

        /// <summary>
        /// The flag lives in localExchange, so it is advertised in our SSID. In version 3 it is
        /// compared with host.du() when an SSID arrives.
        /// </summary>
        public bool IsSessionFlagSet()
        {
            bool value = localExchange.IsExtraFlagSet();
            return value;
        }

        public void SetSessionFlag(bool value)
        {
            localExchange.SetExtraFlag(value);
        }

        public string GetSessionText()
        {
            string value = localExchange.GetRemotePassword();
            return value;
        }

        /// <summary>
        /// Stored in localExchange, so it is written into the next outgoing SSID.
        /// </summary>
        public void SetSessionText(string value)
        {
            localExchange.SetRemotePassword(value);
        }

        public string GetLocalSsid()
        {
            string value = localSsid;
            return value;
        }

        public void SetLocalSsid(string value)
        {
            localSsid = value;
        }

        public string GetSessionPartnerId()
        {
            string value = localExchange.GetRemoteSsidCode();
            return value;
        }

        /// <summary>
        /// Stored in localExchange. IsPassThrough compares it with localSsid, and
        /// FinishReceivedFile compares it with a received destination.
        /// </summary>
        public void SetSessionPartnerId(string value)
        {
            localExchange.SetRemoteSsidCode(value);
        }

        public string GetTempPath()
        {
            string value = tempPath;
            return value;
        }

        public void SetTempPath(string value)
        {
            tempPath = value;
        }

        public void SetRemoteSsid(string value)
        {
            remoteSsid = value;
        }

        public int GetCreditCount()
        {
            int value = localExchange.GetCredit();
            return value;
        }

        /// <summary>
        /// Also the packet count after which ReceiveData sends a credit packet. ReadSsid overwrites
        /// it with the partner's value.
        /// </summary>
        public void SetCreditCount(int value)
        {
            localExchange.SetCredit(value);
        }

        /// <summary>
        /// Tests tU() rather than the protocolVersion field. WaitForTurn uses the result to decide
        /// whether to call tD first.
        /// </summary>
        public bool IsNotVersion3()
        {
            bool value = (tU() != 3);
            return value;
        }

        public int GetProtocolVersion()
        {
            int value = protocolVersion;
            return value;
        }

        /// <summary>
        /// Keeps the field and localExchange in step, so the next SSID advertises the same level
        /// that the Use* helpers test.
        /// </summary>
        public void SetProtocolVersion(int value)
        {
            protocolVersion = value;
            localExchange.SetProtocolLevel(value);
        }

        /// <summary>
        /// Returns empty text when no send time is set. Below version 2 the time is first written
        /// with a seconds-only pattern and parsed back, so anything finer than a second is dropped
        /// before host.N() formatting. From version 2 on it is formatted directly.
        /// </summary>
        public string FormatSendDateTime()
        {
            string formatted;
            if (sendDateTime == null)
            {
                formatted = "";
            }
            else if (protocolVersion < 2)
            {
                string floatString = sendDateTime.e("MM/dd/yyyy HH:mm:ss");
                formatted = new MessageOriginator(MessageOriginator.a(floatString, false)).e(host.N());
            }
            else
            {
                formatted = sendDateTime.e(host.N());
            }
            return formatted;
        }

        /// <summary>
        /// Values outside 0 to 3 become 0. For example, 5 is stored as 0, which ReadHeaderValue
        /// reports as "U".
        /// </summary>
        public void SetFileFormat(int value)
        {
            if (value < 0 || value > 3)
            {
                value = 0;
            }
            fileFormat = value;
        }

        /// <summary>
        /// Applies the same flag to both receipt records, so outgoing and parsed receipts agree on
        /// the layout.
        /// </summary>
        public void SetEnvelopeFlag(bool value)
        {
            sendRecord.SetIncludeCreator(value);
            receiveRecord.SetIncludeCreator(value);
        }

        /// <summary>
        /// The array always has one element here, so this returns the name chosen for the current
        /// received file, or empty.
        /// </summary>
        public string GetReceiveFileName()
        {
            string value = (receiveFileNames.Length > 0) ? receiveFileNames[0] : "";
            return value;
        }

        public string GetReceiveFilePattern()
        {
            string value = receiveFilePattern;
            return value;
        }

        public void SetReceiveFilePattern(string value)
        {
            receiveFilePattern = value;
        }

        public int GetEnvelopeFlags()
        {
            int value = sendRecord.GetReasonCode();
            return value;
        }

        /// <summary>
        /// The reason code decides the receipt in ApplyState state 4: 0 sends EERP and anything
        /// else sends NERP.
        /// </summary>
        public void SetEnvelopeFlags(int value)
        {
            if (sendRecord != null)
            {
                sendRecord.SetReasonCodeValue(value);
            }
        }

        public string GetEnvelopeText()
        {
            string value = sendRecord.GetReasonText();
            return value;
        }

        public void SetEnvelopeText(string value)
        {
            if (sendRecord != null)
            {
                sendRecord.SetReasonTextValue(value);
            }
        }

        /// <summary>
        /// Clears only the outgoing file identity and time. Certificates, paths and negotiated
        /// settings stay for the next file.
        /// </summary>
        public override void ResetState()
        {
            sendFileName = virtualFileName = "";//filename and alias filename
            sendDateTime = null;
            fileDateTime = "";
        }

        /// <summary>
        /// Routes an abort into the normal step machinery as state 6, under the same lock as other
        /// steps.
        /// </summary>
        internal override void OnSessionAbort()
        {
            RequestState(6);
        }

        /// <summary>
        /// Reads or writes one named setting. For each name matched with u, a true l() returns the
        /// current value as text. Otherwise the value from i, t or a is stored and an empty string
        /// is returned at the end. EncodeFile and DecodeFile act only on the second path and return
        /// a path. Names not listed here go to the base class.
        /// </summary>
        protected internal override string ReadHeaderValue(ChannelRequest request)
        {
            string result;
            if (request.u("SFIDFormat"))
            {
                if (request.l())
                {
                    switch (fileFormat)
                    {
                        case 0:
                        {
                            result = "U";
                            return result;
                        }
                        case 1:
                        {
                            result = "T";
                            return result;
                        }
                        case 2:
                        {
                            result = "F";
                            return result;
                        }
                        case 3:
                        {
                            result = "V";
                            return result;
                        }
                    }
                }
                // Uses the same letter mapping as above (U 0, T 1, F 2, V 3). Any other letter
                // leaves fileFormat unchanged.
                string SFIDFormat=request.i();
                if (SFIDFormat.Equals("U"))
                {
                    SetFileFormat(0);
                }
                else if (SFIDFormat.Equals("T"))
                {
                    SetFileFormat(1);
                }
                else if (SFIDFormat.Equals("V"))
                {
                    SetFileFormat(3);
                }
                else if (SFIDFormat.Equals("F"))
                {
                    SetFileFormat(2);
                }
            }
            else if (request.u("RestartSupported"))
            {
                if (request.l())
                {
                    result = localExchange.GetReceiveFlag();
                    return result;
                }
                localExchange.SetReceiveFlag(request.i());
            }
            else if (request.u("RestartPosition"))
            {
                if (request.l())
                {
                    // Concatenating with "" turns the number into decimal text, for example 4096
                    // becomes "4096".
                    result = restartPosition + "";
                    return result;
                }
                restartPosition = request.a();
            }
            else if (request.u("MaxRecordSize"))
            {
                if (request.l())
                {
                    result = maxRecordSize + "";
                    return result;
                }
                maxRecordSize = request.a();
            }
            else if (request.u("RecordCount"))
            {
                if (request.l())
                {
                    result = recordCount + "";
                    return result;
                }
                recordCount = request.a();
            }
            else if (request.u("CreditCount"))
            {
                if (request.l())
                {
                    result = this.GetCreditCount() + "";
                    return result;
                }
                SetCreditCount(request.a());
            }
            else if (request.u("FileDescription"))
            {
                if (request.l())
                {
                    result = fileDescription;
                    return result;
                }
                fileDescription = request.t();
            }
            else if (request.u("TempPath"))
            {
                if (request.l())
                {
                    result = tempPath;
                    return result;
                }
                tempPath = request.t();
            }
            else if (request.u("EncodeFile"))
            {
                // Encodes a local file with the current security and compression settings, without
                // sending it. EncodeStream leaves the result beside the intermediate files as
                // fileName plus ".processed" and records that path in encodedFileName. Any failure
                // is rethrown as code 679.
                if (!request.l())
                {
                    string fileName = request.t();

                    ByteStream stream = null;
                    try
                    {
                        stream = new FileInputSource(fileName);
                        EncodeStream(stream, fileName, true);
                    }
                    catch (Exception e)
                    {
                        throw new EdiException(679, "Error encoding file: " + EdiException.G(e));
                    }
                    finally
                    {
                        // The input is closed in finally, and errors during the close are ignored,
                        // so a failure while encoding still releases the file.
                        if (!(null == stream))
                        {
                            try
                            {
                                stream.ZL();
                            }
                            catch (Exception)
                            {
                            }
                            stream = null;
                        }
                    }
                    result = encodedFileName;
                    return result;
                }

            }
            else if (request.u("DecodeFile"))
            {
                if (!request.l())
                {
                    string fileName = request.t();
                    // Passes the same path as target and source, so after the decode steps the
                    // result is moved back onto the file that was given.
                    result = DecodeReceivedFile(fileName, fileName);
                    return result;
                }
            }
            else if (request.u("ConnectionType"))
            {
                if (request.l())
                {
                    result = localExchange.GetCapabilityCode() + "";
                    return result;
                }
                localExchange.SetCapability(request.a());
            }
            else if (request.u("SendingFileDateTime"))
            {
                if (request.l())
                {
                    result = fileDateTime;
                    return result;
                }
                fileDateTime = request.i();
            }
            else if (request.u("ReceivedFileDateTime") && request.l())
            {
                result = receiveHeader.GetVirtualFileDate() + receiveHeader.GetVirtualFileTime();
                return result;
            }
            else
            {
                result = base.ReadHeaderValue(request);
                return result;
            }
            // Reached after every successful write. Writes report no value.
            result = "";
            return result;
        }

        public void RequestState(int state)
        {
            ApplyState(state);
        }

        /// <summary>
        /// Runs one session step under the dxr lock, so it cannot overlap packet handling done
        /// under the same lock. State 0 turns into OnSessionAbort, which calls back with 6. Other
        /// states run only when cq() is true. An EdiException from a step is passed to Tn instead
        /// of escaping. sessionState and EL() are restored in finally whatever happens.
        /// </summary>
        private void ApplyState(int state)
        {
            lock (dxr)
            {
                int previousState = sessionState;
                if (state == 0)
                {
                    OnSessionAbort();
                }
                else
                {
                    Ef();
                    if (cq())
                    {
                        sessionState = state;
                        try
                        {
                            switch (state)
                            {
                                // State 5 sends the READY banner that opens the exchange.
                                case 5: { SendCommand(CmdReady); break; }
                                case 2:
                                {
                                    // State 2 builds and sends SFID and then branches on the
                                    // command byte now in packet. SFPA starts the data transfer,
                                    // SFNA is read, and anything else is handled by ProcessPacket.
                                    BuildFileHeader();
                                    SendCommand(CmdSfid);
                                    switch (packet[4])
                                    {
                                        case CmdSfpa:
                                        {
                                            this.ReadFilePositiveAnswer();
                                            SendFile();
                                            break;
                                        }
                                        case CmdSfna:
                                        {
                                            ReadFileNegativeAnswer();
                                            RequestState(2);
                                            break;
                                        }
                                        default:
                                        {
                                            this.ProcessPacket();
                                            break;
                                        }
                                    }
                                    break;
                                }
                                case 3:
                                {
                                    // State 3 has the speaker hand over the turn with CD.
                                    // processing is cleared when cq() is false or the last packet
                                    // seen was a CD.
                                    if (isSpeaker)
                                    {
                                        SendCommand(CmdCd);
                                    }
                                    if (!cq() || packet[4] == CmdCd)
                                    {
                                        processing = false;
                                    }
                                    break;
                                }
                                case 4:
                                {
                                    // State 4 calls EP repeatedly until the turn comes back to
                                    // this side, because a receipt may only be sent by the
                                    // speaker. It then sends EERP for reason code 0 and NERP
                                    // otherwise. For example, reason 33 recorded after a failed
                                    // decryption gives NERP.
                                    while (!isSpeaker)
                                    {
                                        EP();
                                    }
                                    if (sendRecord.GetReasonCode() == 0)
                                    {
                                        SendCommand(CmdEerp);
                                    }
                                    else
                                    {
                                        SendCommand(CmdNerp);
                                    }
                                    // When host.y() is true, the receipt just sent is also
                                    // reported to the host with direction 1.
                                    if (host != null && host.y())
                                    {

                                        SendFileEnvelope(sendRecord.GetVirtualFileName(), sendRecord.FormatTimestamp(host.N()), sendRecord.GetDestination(), sendRecord.GetOriginator(), sendRecord.GetCreator(), sendRecord.GetReasonCode(), sendRecord.GetReasonText(), new string[] { sendRecord.GetDataText() }, sendRecord.GetAuxText(), 1);
                                    }
                                    break;
                                }
                                case 6:
                                {
                                    // State 6 aborts. While receiving it tells the partner with
                                    // end-session code 99. While sending it only clears
                                    // sendInProgress, and SendFile sees that, sends EFID and
                                    // stops.
                                    if (fileReceiving)
                                    {
                                        SendEndSession(99, "Server interrupt.");
                                        fileReceiving = false;
                                    }
                                    else if (sendInProgress)
                                    {
                                        sendInProgress = false;
                                    }
                                    break;
                                }
                                case 7:
                                {
                                    // State 7 is a full send. It sets sendInProgress, sends SFID,
                                    // and then calls EP until IsAwaitingReceipt reports the send
                                    // finished. If an abort cleared sendInProgress in the
                                    // meantime, the step fails with 671. finally always clears the
                                    // flag.
                                    sendInProgress = true;
                                    BuildFileHeader();
                                    SendCommand(CmdSfid);
                                    try
                                    {
                                        while (!IsAwaitingReceipt())
                                        {
                                            EP();
                                        }
                                        if (!(sendInProgress))
                                        {
                                            throw new EdiException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
                                        }
                                    }
                                    finally
                                    {
                                        sendInProgress = false;
                                    }
                                    break;
                                }
                                case 8:
                                {
                                    // State 8 ends the session. The speaker sends ESID and waits
                                    // for the turn when host.r() is true. Otherwise CD is sent so
                                    // the partner gets the turn.
                                    if (isSpeaker)
                                    {
                                        SendCommand(CmdEsid);
                                        if (host != null && host.r())
                                        {
                                            WaitForTurn();
                                        }
                                    }
                                    else
                                    {
                                        SendCommand(CmdCd);
                                    }
                                    break;
                                }
                            }
                        }
                        catch (EdiException e)
                        {
                            Tn(e);
                        }
                        try
                        {
                            if (dxo != null)
                            {
                                // Runs after every step whether or not it failed. When dxo.G() is
                                // 201, G(false, true) is tried and its errors are ignored, and
                                // then base.bk() is called.
                                if (dxo.G() == 201)
                                {
                                    try
                                    {
                                        G(false, true);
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
                            sessionState = previousState;
                            EL();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches one complete incoming packet by its command byte. TracePacket has already run
        /// for it, so transferStatus and isSpeaker reflect this packet. Command bytes with no case
        /// are ignored.
        /// </summary>
        private void ProcessPacket()
        {
            int lastbyte = (int)packet[4];
            switch (lastbyte)
            {
                // SFPA means the partner accepted our SFID, so the file data is sent straight
                // away.
                case CmdSfpa: { this.ReadFilePositiveAnswer(); SendFile(); break; }
                case CmdSfna: { ReadFileNegativeAnswer(); break; }
                case CmdEfpa: { this.ReadEndFilePositiveAnswer(); break; }
                // EFNA ends the file exchange. When cq() is true the speaker sends ESID and then
                // waits for its turn. After that the reason is read and passed to L as 671.
                case CmdEfna:
                {
                    processing = false;
                    if (!(!cq()))
                    {
                        if (isSpeaker)
                        {
                            SendCommand(CmdEsid);
                        }
                        WaitForTurn();
                    }
                    ReadEndFileNegativeAnswer();
                    break;
                }
                case CmdAuch: { AnswerAuthChallenge(); break; }
                case CmdData: { ReceiveData(); break; }
                // A received EERP or NERP is read, checked and reported, and then answered with
                // RTR.
                case CmdEerp: { ReadEndToEndResponse(); SendCommand(CmdRtr); break; }
                case CmdEsid:
                {
                    processing = false;
                    WaitForTurn();
                    this.ReadEndSession();
                    break;
                }
                case CmdSfid: { ReceiveFileHeader(); break; }
                case CmdSecd:
                {
                    // SECD is answered with an authentication challenge, so a certificate for the
                    // partner must be configured first. Without one the session fails with 671.
                    if (authCert == null)
                    {
                        throw new EdiException(671, "Authentication failed: session authentication certificate is not set.");
                    }
                    // The 20 bytes filled by CipherFactory.tt are encrypted to authCert with 3DES
                    // or AES-256-CBC, following cipherAlgorithm, and without MIME headers.
                    byte[] rnd = new byte[20];
                    CipherFactory.tt(rnd);

                    byte[] encdata;
                    {
                        var encryptor = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                        encryptor.setAppendFlag(false);
                        encryptor.TE("IncludeHeaders=false");
                        encryptor.TE("IncludeInternalHeaders=false");
                        encryptor.setInputBytes(rnd);
                        encryptor.getRecipientCertificates().Add(authCert);
                        switch (cipherAlgorithm)
                        {
                            case 0:
                                {
                                    encryptor.setEncryptionAlgorithm("3DES");
                                    break;
                                }
                            case 1:
                                {
                                    encryptor.setEncryptionAlgorithm("AESCBC256");
                                    break;
                                }
                        }
                        encryptor.V();
                        encdata = encryptor.getOutputBytes();
                    }

                    var buff = new PacketBuffer(true);
                    buff.WriteString("A");
                    // The ciphertext length goes out as two big-endian bytes after "A". For
                    // example, 300 bytes are written as 1 and 44 (1 × 256 + 44).
                    buff.WriteByteValue(encdata.Length >> 8 & 255);
                    buff.WriteByteValue(encdata.Length & 255);
                    buff.WriteAll(encdata);
                    SendPacket(buff);
                    // Stored only after the packet has been sent. The AURP case compares the
                    // echoed bytes with this value.
                    challengeData = rnd;
                    break;
                }
                case CmdNerp: { ReadNegativeResponse(); SendCommand(CmdRtr); break; }
                case CmdRtr:
                {
                    // RTR: the speaker hands the turn over with CD only when allowRestart is true.
                    if (isSpeaker)
                    {
                        if (allowRestart)
                        {
                            SendCommand(CmdCd);
                        }
                    }
                    readyToReceive = true;
                    break;
                }
                case CmdCd:
                {
                    // A CD after a received file has been closed means this side now holds the
                    // turn to send the receipt. When the file was accepted, the received header is
                    // copied into sendRecord and state 4 sends EERP or NERP.
                    if (awaitingAnswer)
                    {
                        if (fileAccepted)
                        {
                            sendRecord.CopyFromHeader(receiveHeader);
                            RequestState(4);
                        }
                        awaitingAnswer = false;
                    }
                    break;
                }
                case CmdAurp:
                {
                    // The partner's 20-byte answer at offset 5 is compared with challengeData
                    // through ByteBuffer2.C. A false result fails with 671, and a match is
                    // acknowledged with SECD.
                    byte[] ret = StringUtil.V(packet, 5, 20);
                    if (!(ByteBuffer2.C(ret, challengeData)))
                    {
                        throw new EdiException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
                    }
                    SendCommand(CmdSecd);
                    break;
                }
                // EFID closes and decodes the received file before EFPA is sent, because EFPA
                // carries fileAccepted, which the host can change during ReportFileComplete.
                case CmdEfid: { this.FinishReceivedFile(); SendCommand(CmdEfpa); break; }
                case CmdSsid:
                {
                    // The partner's SSID is read first, which also replaces protocolVersion and
                    // the session flag.
                    ReadSsid();
                    bool compatible;
                    // In version 3, unless host.du() is 2, the session flag as 0 or 1 must equal
                    // host.du(). For example, flag set with du() 0 ends the session with code 12.
                    if (protocolVersion == 3 && host.du() != 2)
                    {
                        int secureFlag = IsSessionFlagSet() ? 1 : 0;
                        compatible = secureFlag == host.du();
                    }
                    else
                    {
                        compatible = true;
                    }
                    if (!compatible)
                    {
                        SendEndSession(12, "Secure authentication requirements incompatible");
                        break;
                    }
                    // Single-element arrays act as out slots for the host. It may lower the
                    // version, refuse the partner, or supply a reason code and text.
                    int[] version = new int[1] { GetProtocolVersion() };
                    bool[] accepted = new bool[1] { true };
                    int[] reasonCode = new int[1];
                    string[] reasonText = new string[1] { "" };
                    SendAuthRequest(remoteSsidCode, remotePassword, GetProtocolVersion(), version, accepted, reasonCode, reasonText);
                    // The version from the host replaces ours before our SSID is built, so the
                    // reply advertises the agreed level.
                    SetProtocolVersion(version[0]);
                    if (!accepted[0])
                    {
                        SendEndSession(reasonCode[0], reasonText[0]);
                    }
                    else
                    {
                        SendCommand(CmdSsid);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Called for every CD, in or out, after transferStatus has been set. Status 7 (after EERP
        /// or NERP), status 9 (after SFNA) and status 6 with a rejected file all fall back to 2. If
        /// this side is now speaker at status 2, the host is asked for the next job through
        /// SendSessionRequest.
        /// </summary>
        private void ToggleDirection()
        {
            isSpeaker = !isSpeaker;
            if (transferStatus == 7)
            {
                transferStatus = 2;
            }
            if ((transferStatus == 6 && !fileAccepted) || transferStatus == 9)
            {
                transferStatus = 2;
            }
            if (IsAwaitingReceipt())
            {
                SendSessionRequest();
            }
        }

        /// <summary>
        /// Each Use* helper returns false below version 3, so older sessions never sign, encrypt,
        /// compress or use signed receipts whatever was configured.
        /// </summary>
        private bool UseCompression()
        {
            bool value = (compress && protocolVersion >= 3);
            return value;
        }

        private bool UseSignedReceipt()
        {
            bool value = (signedReceipt && protocolVersion >= 3);
            return value;
        }

        private bool UseSigning()
        {
            // securityLevel works as two flags: 2 or 3 turns on signing and 1 or 3 turns on
            // encryption. For example, level 3 gives both UseSigning and UseEncryption.
            bool value = ((securityLevel == 2 || securityLevel == 3) && protocolVersion >= 3);
            return value;
        }

        private bool UseEncryption()
        {
            bool value = ((securityLevel == 1 || securityLevel == 3) && protocolVersion >= 3);
            return value;
        }

        private bool UseSecurity()
        {
            bool value = (securityLevel != 0 && protocolVersion >= 3);
            return value;
        }

        /// <summary>
        /// True only when host.Q() is true and the partner id in localExchange differs from
        /// localSsid. Pass-through skips encoding and decoding, receipt hashing and receipt checks.
        /// </summary>
        private bool IsPassThrough()
        {
            bool value;
            if (host != null && host.Q())
            {
                value = (!(GetSessionPartnerId().Equals(this.GetLocalSsid())));
            }
            else
            {
                value = false;
            }
            return value;
        }

        /// <summary>
        /// When host.t() is true, receive progress is reported once per data packet in ReceiveData
        /// instead of once per subrecord in WriteReceivedData.
        /// </summary>
        private bool ReportsProgressPerCredit()
        {
            bool value = (host != null && host.t());
            return value;
        }

        /// <summary>
        /// Gives the size in whole KiB, with the remainder dropped: 1500 bytes gives 1. A failure
        /// to get the size is passed to L as 688 and gives 0.
        /// </summary>
        private int GetSendFileSizeKb()
        {
            int fileLength;
            if (uploadStream != null)
            {
                try
                {
                    fileLength = (int)(uploadStream.Zs() / 1024);
                }
                catch (Exception e)
                {
                    L(688, "Failed to get the size of upload stream.(" + EdiException.G(e) + ")");
                    fileLength = 0;
                }
            }
            else
            {
                try
                {
                    fileLength = (int)(new FileLocator(sendFileName).N() / 1024);
                }
                catch (Exception e)
                {
                    L(688, "Failed to get the size of sending file.(" + EdiException.G(e) + ")");
                    fileLength = 0;
                }
            }
            return fileLength;
        }

        /// <summary>
        /// Fills sendHeader from the current settings just before each SFID. Reset clears values
        /// left by the previous file.
        /// </summary>
        private void BuildFileHeader()
        {
            sendHeader.Reset();
            sendHeader.SetVirtualFileName(virtualFileName);
            sendHeader.SetDateFromTimestamp(sendDateTime, protocolVersion);
            sendHeader.SetOriginator(localSsid);
            sendHeader.SetDestination(remoteSsid);
            // With security or compression the data sent is an envelope, so the header gives
            // format 0 instead of fileFormat. The record size is worked out by OftpHelpers.r from
            // the same condition.
            sendHeader.SetFileFormat(UseSecurity() || UseCompression() ? 0 : fileFormat);
            sendHeader.SetMaxRecordSize(OftpHelpers.r(fileFormat, UseCompression() || UseSecurity(), maxRecordSize));
            // An explicit SendingFileDateTime replaces the date taken from sendDateTime.
            if (fileDateTime.Length > 0)
            {
                sendHeader.SetDateFromString(fileDateTime, protocolVersion);
            }
            if (protocolVersion != 3)
            {
                // One is added so the size is never 0. For example, a file of 0 to 1023 bytes is
                // announced as 1 and one of 1500 bytes as 2.
                sendHeader.SetFileSize(GetSendFileSizeKb() + 1);
                sendHeader.SetRestartPosition(restartPosition);
            }
            else
            {
                sendHeader.SetFileSize(GetSendFileSizeKb() + 1);
                sendHeader.SetOriginalFileSize(GetSendFileSizeKb() + 1);
                sendHeader.SetRestartPosition(restartPosition);
                // Only version 3 sends the security level, cipher suite, compression, envelope
                // format, signed-receipt flag and description.
                sendHeader.SetSecurityLevel(securityLevel);
                if (UseSecurity() || UseSignedReceipt())
                {
                    // The cipher suite number combines cipher and receipt hash. 3DES with SHA1,
                    // SHA256 or SHA512 gives 1, 3 or 5. AES gives 2, 4 or 6. For example, AES with
                    // SHA256 gives 4. A cipherAlgorithm other than 0 or 1 makes no SetCipherSuite
                    // call.
                    switch (cipherAlgorithm)
                    {
                        case 0:
                            {
                                if (receiptHashAlgorithm == 0)
                                {
                                    sendHeader.SetCipherSuite(1);
                                }
                                else if (receiptHashAlgorithm == 1)
                                {
                                    sendHeader.SetCipherSuite(3);
                                }
                                else if (receiptHashAlgorithm == 2)
                                {
                                    sendHeader.SetCipherSuite(5);
                                }
                                else
                                {
                                    throw new EdiException(682, "Invalid receipt hash algorithm.");
                                }
                                break;
                            }
                        case 1:
                            {
                                if (receiptHashAlgorithm == 0)
                                {
                                    sendHeader.SetCipherSuite(2);
                                }
                                else if (receiptHashAlgorithm == 1)
                                {
                                    sendHeader.SetCipherSuite(4);
                                }
                                else if (receiptHashAlgorithm == 2)
                                {
                                    sendHeader.SetCipherSuite(6);
                                }
                                else
                                {
                                    throw new EdiException(682, "Invalid receipt hash algorithm.");
                                }
                                break;
                            }
                    }
                }
                else
                {
                    sendHeader.SetCipherSuite(0);
                }
                sendHeader.SetCompressionAlgorithm(UseCompression() ? 1 : 0);
                // Enveloping format 1 marks data wrapped by EncodeStream. Plain data uses 0.
                if (!UseSecurity() && !UseCompression())
                {
                    sendHeader.SetEnvelopingFormat(0);
                }
                else
                {
                    sendHeader.SetEnvelopingFormat(1);
                }
                sendHeader.SetSignatureFlag(UseSignedReceipt() ? "Y" : "N");
                sendHeader.SetDescription(fileDescription);
            }
        }

        /// <summary>
        /// Every outgoing packet passes through here. TracePacket with direction 1 updates
        /// transferStatus and toggles the turn on CD, just as it does for incoming packets.
        /// </summary>
        private void SendPacket(PacketBuffer buffer)
        {
            buffer.WriteLengthHeader();
            fW(buffer.GetBuffer(), 1);
            TracePacket(1, buffer.GetBuffer());
        }

        /// <summary>
        /// Pass-through sends the caller's stream unchanged. Otherwise EncodeStream wraps it and
        /// returns a stream over the last temporary file.
        /// </summary>
        private ByteStream PrepareUpload(ByteStream input)
        {
            ByteStream prepared;
            if (IsPassThrough())
            {
                prepared = input;
                return prepared;
            }
            return EncodeStream(input, "", false);
        }

        /// <summary>
        /// Applies up to three layers in a fixed order: sign, then compress, then encrypt. Each
        /// layer writes basePath plus its own suffix, closes its input, deletes the previous
        /// intermediate file and reopens the new one as input. currentPath always names the newest
        /// file. DecodeReceivedFile undoes the layers in the opposite order.
        /// </summary>
        private ByteStream EncodeStream(ByteStream input, string fileName, bool encodeOnly)
        {
            string basePath = "";
            String currentPath = "";
            FileOutputStream output;
            SmimeProcessor2 smime;
            ByteStream compressedOutput;
            int count;
            byte[] buffer;
            FileLocator file;
            ByteStream result;
            if (UseSecurity() || UseCompression())
            {
                // basePath is worked out only when some layer applies. OftpHelpers.k gets
                // tempPath, the file name and dxr.
                basePath = OftpHelpers.k(tempPath, fileName, dxr);
            }
            if (UseSigning())
            {
                // Signing uses identity slot 3, and without it the step fails with 686. The digest
                // comes from fileHashAlgorithm.
                if (BuildCertificate(3) == null)
                {
                    throw new EdiException(686, "No certificate was specified.");
                }

                output = new FileOutputStream(basePath + ".signed");
                smime = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                smime.setDigestAlgorithmName(HashAlgorithmName(fileHashAlgorithm));
                smime.setAppendFlag(false);
                smime.TE("IncludeHeaders=false");
                smime.TE("IncludeInternalHeaders=false");
                smime.B(false);
                smime.p(BuildCertificate(3));
                smime.G(input);
                smime.u(output);
                smime.e();
                input.ZL();
                output.ZL();
                if (currentPath.Length > 0)
                {
                    new FileLocator(currentPath).u();
                }

                currentPath = basePath + ".signed";
                input = new FileInputSource(currentPath);
            }
            if (UseCompression())
            {
                compressedOutput = new FileOutputStream(basePath + ".compressed");

                {
                    // The input is wrapped in a CompressStream and copied 64 KiB at a time. The
                    // loop ends when MU returns 0 or less.
                    input = new CompressStream(input, "", null);

                    count = 0;
                    buffer = new byte[65536];
                    while ((count = input.MU(buffer, 0, buffer.Length)) > 0)
                    {
                        compressedOutput.MA(buffer, 0, count);
                    }
                    input.ZL();
                }
                
                compressedOutput.ZL();
                if (currentPath.Length > 0)
                {
                    new FileLocator(currentPath).u();
                }
                currentPath = basePath + ".compressed";
                input = new FileInputSource(currentPath);
            }
            if (UseEncryption())
            {
                // Either the main or the backup certificate is enough. Both are added as
                // recipients when set, so either holder can decrypt.
                if (encryptionCert == null && backupEncryptionCert == null)
                {
                    throw new EdiException(685, "No certificate was specified.");
                }
                output = new FileOutputStream(basePath + ".encrypted");
                smime = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                smime.setAppendFlag(false);
                smime.TE("IncludeHeaders=false");
                smime.TE("IncludeInternalHeaders=false");
                smime.G(input);
                smime.u(output);
                if (encryptionCert != null)
                {
                    smime.getRecipientCertificates().Add(encryptionCert);
                }
                if (backupEncryptionCert != null)
                {
                    smime.getRecipientCertificates().Add(backupEncryptionCert);
                }
                switch (cipherAlgorithm)
                {
                    case 0:
                    {
                        smime.setEncryptionAlgorithm("3DES");
                        break;
                    }
                    case 1:
                    {
                        smime.setEncryptionAlgorithm("AESCBC256");
                        break;
                    }
                }
                smime.V();
                input.ZL();
                output.ZL();
                if (currentPath.Length > 0)
                {
                    new FileLocator(currentPath).u();
                }
                currentPath = basePath + ".encrypted";
                input = new FileInputSource(currentPath);
            }
            // For EncodeFile, the final file is moved to fileName plus ".processed" in the
            // directory of currentPath, its path is kept in encodedFileName, and null is returned
            // because nothing is sent.
            if (encodeOnly)
            {
                input.ZL();
                file = new FileLocator(currentPath);
                CollectionUtil.p(currentPath, System.IO.Path.Combine(file.t(), fileName + ".processed"));
                encodedFileName = new FileLocator(System.IO.Path.Combine(file.t(), fileName + ".processed")).y();
                input = null;
            }
            else
            {
                // For sending, the final path is kept in processedPath so SendFile can delete it
                // after the transfer.
                processedPath = currentPath;
            }
            result = input;
            return result;
        }

        /// <summary>
        /// Sends the file body as data packets after SFPA. It picks a source, encodes it, splits
        /// each read into subrecords of at most 63 bytes, packs them into packets of the negotiated
        /// buffer size, and finishes with EFID. When signed receipts apply, the bytes as sent are
        /// hashed into sendHeader as they go out.
        /// </summary>
        private void SendFile()
        {
            sentBytes = 0;
            string fileDate = this.FormatSendDateTime();
            this.SendFileOffer(1, new string[] { sendFileName }, virtualFileName, fileDate, sendHeader.GetDestination(), sendHeader.GetOriginator());
            ByteStream uploadstream = uploadStream;
            try
            {
                // The source is chosen in this order: uploadStream if set, then uploadData as an
                // in-memory stream, then the file at sendFileName.
                if (uploadstream == null && uploadData != null)
                {
                    uploadstream = new MemoryInputSource(uploadData);
                }
                else if (uploadstream == null && (uploadData == null))
                {
                    uploadstream = new FileInputSource(sendFileName);
                }
                if (UseSignedReceipt() && !IsPassThrough())
                {
                    sendHeader.InitializeCipher();
                }
                processedPath = "";
                uploadstream = PrepareUpload(uploadstream);
                string filePathName = (processedPath.Length > 0) ? processedPath : (sendFileName);
                sentBytes = recordCount = 0;
                // Structured formats read one record per call into a buffer of exactly recordSize
                // bytes. A record size of 0 uses 4096-byte reads.
                int recordSize = OftpHelpers.r(fileFormat, UseCompression() || UseSecurity(), maxRecordSize);
                byte[] readBuffer = recordSize > 0 ? new byte[recordSize] : new byte[4096];

                OftpInputStream inputStream = new OftpInputStream(uploadstream);
                uploadstream = inputStream;

                // Each data packet starts with the command letter "D", followed by subrecords made
                // of a header byte and its data.
                PacketBuffer buff = new PacketBuffer(true);
                buff.WriteString("D");

                while (true)
                {
                    // A negative count ends the loop. A count of 0 adds nothing and reads again.
                    int nButes = uploadstream.hO(readBuffer);
                    if (nButes < 0)
                    {
                        break;
                    }
                    int ConsumedTotal = 0;
                    // The packet size comes from localExchange, which ReadSsid sets from the
                    // partner's SSID, so packets never exceed what the partner accepted.
                    int sizePerPacket = localExchange.GetBufferSize();
                    sentBytes += nButes;
                    while (ConsumedTotal < nButes)
                    {
                        // An abort during the send sends EFID for what was already sent and
                        // returns early, skipping ReportFileComplete.
                        if (!sendInProgress)
                        {
                            SendCommand(CmdEfid);
                            return;
                        }
                        // A subrecord holds at most 63 bytes, because its length has 6 bits, and
                        // must also fit with its header byte in the packet. For example, with
                        // sizePerPacket 100 and payload length 60, at most min(63, 39) = 39 bytes
                        // are taken.
                        int nButesConsumed = Math.Min(63, nButes - ConsumedTotal);
                        nButesConsumed = Math.Min(nButesConsumed, sizePerPacket - (buff.PayloadLength() + 1));
                        // For structured formats, the piece that finishes the buffer closes a
                        // record, which is flagged and counted. For unstructured data the flag is
                        // set on the last piece of a read only when inputStream.o() is false.
                        bool endOfRecord = recordSize != 0 && ConsumedTotal + nButesConsumed >= nButes;
                        if (endOfRecord)
                        {
                            recordCount++;
                        }
                        if (recordSize == 0)
                        {
                            endOfRecord = ConsumedTotal + nButesConsumed >= nButes && !inputStream.o();
                        }

                        buff.WriteByte(BuildSubrecordHeader(endOfRecord, false, nButesConsumed));

                        // The receipt hash is fed the same bytes, in the same order, as they are
                        // written to the packet.
                        if (UseSignedReceipt() && !IsPassThrough())
                        {
                            sendHeader.ProcessCipherData(StringUtil.V(readBuffer, ConsumedTotal, nButesConsumed));
                        }

                        buff.Write(readBuffer, ConsumedTotal, nButesConsumed);

                        ConsumedTotal += nButesConsumed;
                        // A full packet is sent under the dxr lock. Progress reports only the
                        // bytes already packed. For example, with sentBytes 8192 and 1096 bytes of
                        // the current read still waiting, 7096 is reported.
                        if (buff.PayloadLength() >= sizePerPacket)
                        {
                            lock (dxr)
                            {
                                SendPacket(buff);
                            }

                            int nButesLeft = nButes - ConsumedTotal;
                            ReportFileProgress(1, filePathName, virtualFileName, fileDate, sendHeader.GetDestination(), sendHeader.GetOriginator(), sentBytes - nButesLeft, EmptyBytes.f);

                            buff = new PacketBuffer(true);
                            buff.WriteString("D");
                        }
                    }
                }
                // Whatever is left in the last, partly filled packet is sent, and progress is
                // reported for the full sentBytes.
                if (buff.PayloadLength() > 1)//sent remain packet
                {
                    SendPacket(buff);
                    ReportFileProgress(1, filePathName, virtualFileName, fileDate, sendHeader.GetDestination(), sendHeader.GetOriginator(), sentBytes, EmptyBytes.f);
                }
            }
            catch (Exception e)
            {
                throw new EdiException(679, "Error sending files specified: " + EdiException.G(e));
            }
            finally
            {
                // The stream is closed and the encoded temporary file deleted only when host.En()
                // is true. IOExceptions during this cleanup are ignored.
                if (uploadstream != null && host.En())
                {
                    try
                    {
                        uploadstream.ZL();
                        if (processedPath.Length > 0)
                        {
                            new FileLocator(processedPath).u();
                        }
                    }
                    catch (IOException)
                    {
                    }
                    uploadstream = null;
                }
                // The receipt hash is finished even when sending failed, so sendHeader does not
                // keep a half-open hash.
                if (UseSignedReceipt() && !IsPassThrough())
                {
                    sendHeader.FinalizeCipherOutput();
                }
            }
            // Reported only after a complete send. EFID then tells the partner recordCount and
            // sentBytes.
            this.ReportFileComplete(1, sendFileName, virtualFileName, fileDate, sendHeader.GetDestination(), sendHeader.GetOriginator(), 0, "", sentBytes, sendHeader.GetPayloadText(), new bool[] { true });
            SendCommand(CmdEfid);
        }

        /// <summary>
        /// Packs a subrecord header: bit 7 marks end of record, bit 6 compression, and the low 6
        /// bits the length. For example, end of record with 63 bytes gives 128 + 63 = 191. A length
        /// of 64 would wrap to 0, so callers keep it at 63 or below.
        /// </summary>
        private byte BuildSubrecordHeader(bool endOfRecord, bool compressed, int length)
        {
            int byteBuilder = 0;
            byteBuilder += endOfRecord ? 128 : 0;
            byteBuilder += compressed ? 64 : 0;
            byteBuilder += length & 63;
            byte header = (byte)byteBuilder;
            return header;
        }

        /// <summary>
        /// Sends ESID with the given reason and clears reasonRecord, so a later ESID does not
        /// repeat this reason.
        /// </summary>
        private void SendEndSession(int code, string text)
        {
            PacketBuffer buff = new PacketBuffer(true);
            reasonRecord.SetReasonCode(code);
            reasonRecord.SetReasonText(text);
            reasonRecord.WriteToBuffer(buff, protocolVersion);
            SendPacket(buff);
            reasonRecord.Reset();
        }

        /// <summary>
        /// Builds and sends the body of one command. Only the version check for NERP fails with 688
        /// directly. Every other failure while building or sending is rethrown as 678.
        /// </summary>
        private void SendCommand(int command)
        {
            if (command == CmdNerp && protocolVersion < 2)
            {
                throw new EdiException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
            }
            PacketBuffer transBuff = new PacketBuffer(true);
            try
            {
                switch (command)
                {
                    case CmdReady:
                        {
                            transBuff.WriteString("IODETTE FTP READY ");
                            transBuff.WriteAll(EmptyBytes.x);
                            transBuff.WriteLengthHeader();
                            break;
                        }
                    case CmdSsid: { localExchange.WriteToBuffer(transBuff); break; }
                    case CmdSfid: { sendHeader.WriteToBuffer(transBuff, protocolVersion); break; }
                    case CmdCd: { transBuff.WriteString("R"); break; }
                    case CmdCdt:
                        {
                            transBuff.WriteString("C");
                            transBuff.WriteFixedString("", 2, "Reserved");
                            break;
                        }
                    case CmdSfpa:
                        {
                            // SFPA is "2" followed by a zero number field, 17 characters wide in
                            // version 3 and 9 otherwise.
                            if (protocolVersion == 3)
                            {
                                transBuff.WriteString("2");
                                transBuff.WriteFixedNumber(0L, 17, "");
                            }
                            else
                            {
                                transBuff.WriteString("2");
                                transBuff.WriteFixedNumber(0L, 9, "");
                            }
                            break;
                        }
                    case CmdSfna:
                    {
                        // SFNA is "3", the answer reason code, a Y/N from acceptedFlag and, in
                        // version 3, a 3-character text length followed by the text. For example,
                        // a 42-character text gets the number 42 in that field.
                        transBuff.WriteString("3");
                        transBuff.WriteString(answerReasonCode);
                        transBuff.WriteString(acceptedFlag ? "Y" : "N");
                        if (protocolVersion == 3)
                        {
                            transBuff.WriteFixedNumber((long)answerReasonText.Length, 3, "Answer Reason Length");
                            transBuff.WriteString(answerReasonText);
                        }
                        break;
                    }
                    case CmdEfna:
                    {
                        transBuff.WriteString("5");
                        transBuff.WriteFixedNumber(99L, 2, "");
                        break;
                    }
                    case CmdEfpa:
                    {
                        transBuff.WriteString("4");
                        // EFPA carries Y or N from fileAccepted, which the host may have changed
                        // in ReportFileComplete.
                        transBuff.WriteString(fileAccepted ? "Y" : "N");
                        if(!fileAccepted)
                        {
                            transferStatus = 2;
                        }
                        break;
                    }
                    case CmdEfid:
                    {
                        // EFID is "T" followed by the record count and byte count: 17 and 17
                        // characters wide in version 3, 9 and 12 otherwise.
                        if (protocolVersion == 3)
                        {
                            transBuff.WriteString("T");
                            transBuff.WriteFixedNumber((long)recordCount, 17, "");
                            transBuff.WriteFixedNumber(sentBytes, 17, "Total Sent");
                        }
                        else
                        {
                            transBuff.WriteString("T");
                            transBuff.WriteFixedNumber((long)recordCount, 9, "");
                            transBuff.WriteFixedNumber(sentBytes, 12, "Total Sent");
                        }
                        break;
                    }
                    case CmdRtr: { transBuff.WriteString("P"); break; }
                    case CmdEsid:
                    {
                        reasonRecord.WriteToBuffer(transBuff, protocolVersion);
                        reasonRecord.Reset();
                        break;
                    }
                    case CmdEerp:
                    {
                        // A receipt is signed with identity slot 4 only when signed receipts
                        // apply. Otherwise no certificate is passed.
                        CertificateEntry hostCert = UseSignedReceipt() ? BuildCertificate(4) : null;
                        sendRecord.WriteEnvelopeRecord(transBuff, protocolVersion, hostCert, dxr, IsPassThrough());
                        break;
                    }
                    case CmdNerp:
                    {
                        CertificateEntry hostCert = UseSignedReceipt() ? BuildCertificate(4) : null;
                        sendRecord.WriteNotifyRecord(transBuff, protocolVersion, hostCert, dxr, IsPassThrough());
                        break;
                    }
                    case CmdSecd: { transBuff.WriteString("J"); break; }
                }
                SendPacket(transBuff);
            }
            catch (Exception e)
            {
                throw new EdiException(678, "Error building packet to send: " + EdiException.G(e));
            }
        }

        /// <summary>
        /// Below version 3, by tU(), tD is called before the base class's cO.
        /// </summary>
        private void WaitForTurn()
        {
            if (this.IsNotVersion3())
            {
                tD();
            }
            base.cO();
        }

        /// <summary>
        /// Parses the partner's SSID from offset 4 and takes its version, buffer size, restart flag
        /// and credit as the session's values. Credit above 999 fails with 671 before anything from
        /// it is applied. The session flag is copied only in version 3.
        /// </summary>
        private void ReadSsid()
        {
            remoteExchange.ReadFromBuffer(packet, 4);
            SetProtocolVersion(remoteExchange.GetProtocolCode());
            remoteSsidCode = remoteExchange.GetRemoteSsidCode();
            remotePassword = remoteExchange.GetRemotePassword();
            localExchange.SetBufferSize(remoteExchange.GetBufferSize());
            localExchange.SetReceiveFlag(remoteExchange.GetReceiveFlag());
            if (remoteExchange.GetCredit() > 999)
            {
                throw new EdiException(671, "OFTP protocol error.");
            }
            SetCreditCount(remoteExchange.GetCredit());
            if (protocolVersion == 3)
            {
                this.SetSessionFlag(remoteExchange.IsExtraFlagSet());
            }
        }

        /// <summary>
        /// Answers an authentication challenge. Bytes 5 and 6 give the ciphertext length, high byte
        /// first, as written in the SECD case, and the ciphertext follows from byte 7. It is
        /// decrypted with identity slots 1 and 10 and returned after "S". The partner compares
        /// these bytes with the challenge it sent, as this class does in the AURP case.
        /// </summary>
        private void AnswerAuthChallenge()
        {
            int byteLength = PacketBuffer.CombineBytes(packet[5],packet[6]);
            byte[] encrypted = StringUtil.V(packet, 7, byteLength);
            
            var decryptor = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
            try
            {

                decryptor.setInputBytes(encrypted);
                decryptor.p(BuildCertificate(1));
                decryptor.V(BuildCertificate(10));
                decryptor.TE("parseInternalHeaders=false");
                decryptor.Q();
            }
            catch (Exception e)
            {
                string buildStr = "Authentication failed: " + EdiException.G(e);
                SendEndSession(12, buildStr);
                L(671, buildStr);
                return;
            }

            var buff = new PacketBuffer(true);
            buff.WriteString("S");
            buff.WriteAll(decryptor.getOutputBytes());
            SendPacket(buff);
        }

        /// <summary>
        /// Handles an incoming SFID. The header is parsed, the partner's originator becomes
        /// remoteSsid and its destination localSsid, and the file settings are adopted. A local
        /// name is chosen and the host is asked, which may refuse, rename, turn on resume or give a
        /// reason. The answer is SFNA when a reason code remains and SFPA otherwise.
        /// </summary>
        private void ReceiveFileHeader()
        {
            fileReceiving = true;
            awaitingAnswer = false;
            receiveHeader.ReadFromBuffer(packet, 4, protocolVersion);
            remoteSsid = receiveHeader.GetOriginator();
            localSsid = receiveHeader.GetDestination();
            fileFormat = receiveHeader.GetFileFormatCode();

            // For formats 2 and 3 the record counter restarts for this file.
            if (fileFormat == 2 || fileFormat == 3)
            {
                recordCount = 0;
            }
            maxRecordSize = receiveHeader.GetMaxRecordSize();
            if (protocolVersion == 3)
            {
                restartPosition = receiveHeader.GetRestartPosition();
                securityLevel = receiveHeader.GetSecurityLevel();
                compress = (receiveHeader.GetCompressionAlgorithm() == 1);
                signedReceipt = StringUtil.Ai(receiveHeader.GetSignatureFlag(), "Y");
                fileDescription = receiveHeader.GetDescription();
            }
            else
            {
                restartPosition = receiveHeader.GetRestartPosition();
            }
            bool[] allowOverwrite = new bool[1] { true };
            bool[] resume = new bool[1] { resumeTransfer };
            int[] aRB = new int[1];
            string[] aRTB = new string[1] { "" };
            // The local name is receivePath joined with the name built from receiveFilePattern. An
            // empty receivePath gives an empty name.
            receiveFileNames[0] = (receivePath.Length < 1)
                ? ""
                : System.IO.Path.Combine(receivePath, receiveHeader.ExpandTemplate(receiveFilePattern));
            SendFileHeaderRequest(receiveHeader.GetVirtualFileName(), receiveHeader.GetFormattedDate(host.N()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), allowOverwrite, receiveFileNames, resume, aRB, aRTB);
            // The receipt hash must be started before any data arrives. ReceiveData feeds it each
            // subrecord.
            if (UseSignedReceipt() && !IsPassThrough())
            {
                receiveHeader.InitializeCipher();
            }
            resumeTransfer = resume[0];
            answerReasonCode = "";
            if (!(allowOverwrite[0]))
            {
                // A refusal turns the host's numeric reason into a code with OftpHelpers.N. If the
                // host gave no text, OftpHelpers.i supplies one.
                answerReasonCode = OftpHelpers.N(aRB[0]);
                answerReasonText = aRTB[0];

                if (answerReasonText == null || answerReasonText.Length == 0)
                {
                    answerReasonText = OftpHelpers.i(answerReasonCode);
                }
            }
            else if (!(receiveTarget == null))
            {
                // With a receiveTarget stream no file is written, so the name is cleared and the
                // existing-file check below is skipped.
                receiveFileNames[0] = "";
            }
            else if (!(resume[0]) && (new FileLocator(receiveFileNames[0]).o()))
            {
                answerReasonCode = "13";
                answerReasonText = "File exists and overwrite is set to false.";
            }
            if (answerReasonCode.Length > 0)
            {
                SendCommand(CmdSfna);
            }
            else
            {
                this.SendFileOffer(0, receiveFileNames, receiveHeader.GetVirtualFileName(), receiveHeader.GetFormattedDate(host.N()), receiveHeader.GetDestination(), receiveHeader.GetOriginator());
                receivedPacketCount = 0;
                SendCommand(CmdSfpa);
            }
        }

        private void ReadFilePositiveAnswer()
        {
            string lastPackage = StringUtil.EV(packet, 5, packet.Length - 5);
        }

        /// <summary>
        /// Always ends in an EdiException 671. A "y" in byte 7, matched through StringUtil.Ai, sets
        /// fileDone first. In version 3 a non-empty reason text at byte 11, whose length is at
        /// bytes 8 to 10, gives the message "code: text". Otherwise the text comes from
        /// OftpHelpers.B, with fixed text for code 13.
        /// </summary>
        private void ReadFileNegativeAnswer()
        {
            int rc = int.Parse(StringUtil.EV(packet, 5, 2));
            string rq = StringUtil.EV(packet, 7, 1);
            if (StringUtil.Ai(rq, "y"))
            {
                fileDone = true;
            }
            if (protocolVersion == 3)
            {
                int oNByteLength = int.Parse(StringUtil.EV(packet, 8, 3));
                if (oNByteLength > 0)
                {
                    string ON = (oNByteLength > 0) ? StringUtil.EV(packet, 11, oNByteLength) : "";
                    throw new EdiException(671, (rc + ": " + ON));
                }
            }
            string msg = OftpHelpers.B(rc);
            if (rc == 13)
            {
                msg = "File exists and overwrite is set to false.";
            }
            throw new EdiException(671, msg);
        }

        /// <summary>
        /// EFPA: byte 5 equal to "Y", or host.p() true, makes this side send CD and hand over the
        /// turn. Otherwise transferStatus returns to 2.
        /// </summary>
        private void ReadEndFilePositiveAnswer()
        {
            string speakerChange = StringUtil.EV(packet, 5, 1);
            bool hostWantsTurn = host != null && host.p();
            if (speakerChange.Equals("Y") || hostWantsTurn)
            {
                SendCommand(CmdCd);
            }
            else
            {
                transferStatus = 2;
            }
        }

        /// <summary>
        /// Reads the partner's EERP and reports it to the host with direction 0. The host may
        /// replace the hash text in sb[0]. When that text is non-empty and the session is not
        /// pass-through, it is compared with the record's data bytes (a mismatch is passed to L as
        /// 682). The signed receipt is then checked against receiptVerifyCert, and a failure is
        /// passed to L as 683.
        /// </summary>
        private void ReadEndToEndResponse()
        {
            receiveRecord.ReadFromBuffer(packet, 4, protocolVersion);
            // The receipt's destination and originator become localSsid and remoteSsid for the
            // rest of the session.
            SetLocalSsid(receiveRecord.GetDestination());
            SetRemoteSsid(receiveRecord.GetOriginator());
            string[] sb = new string[1] { receiveRecord.GetDataText() };
            SendFileEnvelope(receiveRecord.GetVirtualFileName(),
                receiveRecord.FormatTimestamp(host.N()),
                receiveRecord.GetDestination(),
                receiveRecord.GetOriginator(),
                receiveRecord.GetCreator(),
                receiveRecord.GetReasonCode(),
                receiveRecord.GetReasonText(),
                sb,
                receiveRecord.GetAuxText(),
                0);
            byte[] hashvalue = StringUtil.B(sb[0]);
            byte[] signedReceiptData = receiveRecord.GetAuxBytes();
            if (hashvalue.Length > 0 && !IsPassThrough())
            {
                if (!(ByteBuffer2.C(hashvalue, receiveRecord.GetDataBytes()))) { L(682, "Invalid hash."); }
                try
                {
                    var verifier = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                    verifier.setAppendFlag(false);
                    verifier.setInputBytes(signedReceiptData);
                    verifier.D(receiptVerifyCert);
                    verifier.TE("parseInternalHeaders=false");
                    verifier.G();
                }
                catch (Exception e)
                {
                    L(683, EdiException.G(e));
                }
            }
        }

        /// <summary>
        /// Handles NERP like ReadEndToEndResponse, but parses the record through
        /// ReadWideFromBuffer. When not pass-through, it also passes the text for the partner's
        /// reason code to L as 671.
        /// </summary>
        private void ReadNegativeResponse()
        {
            receiveRecord.ReadWideFromBuffer(packet, 4, protocolVersion);
            SetLocalSsid(receiveRecord.GetDestination());
            SetRemoteSsid(receiveRecord.GetOriginator());
            string[] sb = new string[1] { receiveRecord.GetDataText() };
            SendFileEnvelope(receiveRecord.GetVirtualFileName(),
                receiveRecord.FormatTimestamp(host.N()),
                receiveRecord.GetDestination(),
                receiveRecord.GetOriginator(),
                receiveRecord.GetCreator(),
                receiveRecord.GetReasonCode(),
                receiveRecord.GetReasonText(),
                sb,
                receiveRecord.GetAuxText(),
                0);
            byte[] hashvalue = StringUtil.B(sb[0]);
            byte[] signedReceiptData = receiveRecord.GetAuxBytes();
            if (hashvalue.Length > 0 && !IsPassThrough())
            {
                if (!(ByteBuffer2.C(hashvalue, receiveRecord.GetDataBytes()))) { L(682, "Invalid hash."); }
                try
                {
                    var verifier = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                    verifier.setAppendFlag(false);
                    verifier.setInputBytes(signedReceiptData);
                    verifier.D(receiptVerifyCert);
                    verifier.TE("parseInternalHeaders=false");
                    verifier.G();
                }
                catch (Exception e)
                {
                    L(683, EdiException.G(e));
                }
            }
            if (!IsPassThrough())
            {
                string msg = OftpHelpers.D(receiveRecord.GetReasonCode());
                L(671, msg);
            }
        }

        /// <summary>
        /// Reads the two-digit reason at bytes 5 and 6 of an ESID and builds a message. Codes 3, 4
        /// and 9 are passed to L as 675, 677 and 201. Other listed codes use 671. A code not
        /// listed, such as 50, gives an empty message and no L call. processing is cleared in every
        /// case.
        /// </summary>
        private void ReadEndSession()
        {
            int rc = int.Parse(StringUtil.EV(packet, 5, 2));
            string msg="";
            switch (rc)
            {
                case 1: { msg += "Command not recognized."; break; }
                case 2: { msg += "Protocol violation."; break; }
                case 3: { msg += "Invalid client SSID code."; break; }
                case 4: { msg += "Invalid client password."; break; }
                case 5: { msg += "Local site emergency close down."; break; }
                case 6: { msg += "Command contained invalid data."; break; }
                case 7: { msg += "Exchange Buffer size error."; break; }
                case 8: { msg += "Resources not available."; break; }
                case 9: { msg += "Timeout."; break; }
                case 10: { msg += "Mode or capabilities incompatible."; break; }
                case 11: { msg += "Invalid challenge response."; break; }
                case 12: { msg += "Secure authentication requirements incompatible"; break; }
                case 99: { msg += "Unspecified OFTP protocol error."; break; }
            }
            // In version 3, an optional text follows the code: its length is in bytes 7 to 9 and
            // the text starts at byte 10. For example, a length of 5 with "Abort" gives "Timeout.
            // (Abort)" for code 9.
            if (protocolVersion == 3 && packet.Length > 10)
            {
                int ONByteLength = int.Parse(StringUtil.EV(packet, 7, 3));
                string ON = StringUtil.EV(packet, 10, ONByteLength);
                if (ON.Length > 0)
                {
                    msg = msg + " (" + ON + ")";
                }
            }
            switch (rc)
            {
                case 1: { L(671, msg); break; }
                case 2: { L(671, msg); break; }
                case 3: { L(675, msg); break; }
                case 4: { L(677, msg); break; }
                case 5: { L(671, msg); break; }
                case 6: { L(671, msg); break; }
                case 7: { L(671, msg); break; }
                case 8: { L(671, msg); break; }
                case 9: { L(201, msg); break; }
                case 10: { L(671, msg); break; }
                case 11: { L(671, msg); break; }
                case 12: { L(671, msg); break; }
                case 99: { L(671, msg); break; }
            }
            processing = false;
        }

        /// <summary>
        /// Builds "[EFNA:code] text" from the two-digit code at byte 5, adds the optional version 3
        /// text the same way as ReadEndSession, passes the result to L as 671 and clears
        /// processing.
        /// </summary>
        private void ReadEndFileNegativeAnswer()
        {
            int rc = int.Parse(StringUtil.EV(packet, 5, 2));
            string msg = "[EFNA:" + rc + "] " + OftpHelpers.p(rc);
            if (protocolVersion == 3 && packet.Length > 10)
            {
                int ONByteLength = int.Parse(StringUtil.EV(packet, 7, 3));
                string ON = StringUtil.EV(packet, 10, ONByteLength);
                if (ON.Length > 0)
                {
                    msg = msg + " (" + ON + ")";
                }
            }
            L(671, msg);
            processing = false;
        }

        /// <summary>
        /// Keeps the low 6 bits of a subrecord header as its length, dropping the end-of-record and
        /// compression flags. For example, 191 gives 63 and 133 gives 5.
        /// </summary>
        private static int GetSubrecordLength(byte[] header)
        {
            short value = (short)(header[0] & 255);
            return (int)(value & ~192);
        }

        /// <summary>
        /// Handles one data packet. It walks the subrecords that follow the command byte, hashes
        /// and writes each one, counts records for plain structured files, and returns a credit
        /// packet once the partner has used up its credit.
        /// </summary>
        private void ReceiveData()
        {
            // Data arriving when no file is being received closes any open file (unless a receipt
            // is already pending) and is otherwise ignored.
            if (!fileReceiving)
            {
                if (!awaitingAnswer)
                {
                    FinishReceivedFile();
                }
                return;
            }
            // Fails with 681 only before the first write, when neither receiveStream nor
            // receiveTarget is set, a file name is set, resume is off and the file already exists.
            // Once receiveStream is open the check no longer applies.
            if (!(receiveStream != null || !(receiveTarget == null)) && !(!(receiveFileNames[0] != "") || !(!(resumeTransfer || receiveFileNames[0].Length <= 0 || !(new FileLocator(receiveFileNames[0]).o())))))
            {
                throw new EdiException(681, "Local file exists and overwrite is set to false.");
            }
            receivedPacketCount++;
            // Subrecords start at offset 5, right after the "D" command byte. Each one is a length
            // byte followed by that many data bytes, so the offset grows by the length plus one.
            for (int ChainFilloffset = 5; ChainFilloffset < packet.Length; )
            {
                if (!fileReceiving)
                {
                    if (!awaitingAnswer)
                    {
                        FinishReceivedFile();
                    }
                    return;
                }
                int subrecordLength = GetSubrecordLength(StringUtil.V(packet, ChainFilloffset, 1));
                ChainFilloffset++;
                if (UseSignedReceipt() && !IsPassThrough())
                {
                    receiveHeader.ProcessCipherData(StringUtil.V(packet, ChainFilloffset, subrecordLength));
                }
                WriteReceivedData(packet, ChainFilloffset, subrecordLength);
                ChainFilloffset += subrecordLength;
                // Each subrecord is counted as a record only for formats 2 and 3 with no envelope.
                // Enveloped data does not match the original record boundaries.
                if (!UseSecurity() && !UseCompression() && (fileFormat == 2 || fileFormat == 3))
                {
                    recordCount++;
                }
            }
            if (ReportsProgressPerCredit())
            {
                this.ReportFileProgress(0, receiveFileNames[0], receiveHeader.GetVirtualFileName(), receiveHeader.GetFormattedDate(host.N()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), receivedBytes, EmptyBytes.f);
            }
            // After GetCreditCount() data packets, "C" with two reserved characters is sent and
            // the count restarts. For example, credit 99 sends it after every 99th packet. Credit
            // 0 sends it after every packet.
            if (receivedPacketCount >= this.GetCreditCount())
            {
                try
                {
                    var buff = new PacketBuffer(true);
                    buff.WriteString("C");
                    buff.WriteFixedString("", 2, "Reserved");
                    SendPacket(buff);
                    receivedPacketCount = 0;
                }
                catch (Exception e)
                {
                    throw new EdiException(678, "Error sending packet: " + EdiException.G(e));
                }
            }
        }

        /// <summary>
        /// Ends a received file. It finishes the receipt hash, closes the output, decodes a
        /// temporary file into the final name and reports completion, where the host may reject the
        /// file. It then sets awaitingAnswer, so the next CD makes ProcessPacket send the receipt
        /// with this file's header.
        /// </summary>
        private void FinishReceivedFile()
        {
            if (!(!UseSignedReceipt() || IsPassThrough()))
            {
                receiveHeader.FinalizeCipherOutput();
            }
            try
            {
                if (!(receiveStream == null))
                {
                    receiveStream.ZL();
                }
                else if (receiveTarget != null && dzd)
                {
                    receiveTarget.ZL();
                }
                receiveStream = null;
                if (tempReceiveFile.Length > 0)
                {
                    DecodeReceivedFile(receiveFileNames[0], tempReceiveFile);
                }
            }
            catch (Exception e)
            {
                L(679, "Error closing file: " + EdiException.G(e));
                throw new EdiException(679, "Error closing file: " + EdiException.G(e));
            }
            fileAccepted = true;
            // Reset to true and passed as a one-element array so the host can reject the file.
            // EFPA, sent right after by ProcessPacket, carries the result.
            bool[] accept = new bool[] { fileAccepted };
            this.ReportFileComplete(0, receiveFileNames[0], receiveHeader.GetVirtualFileName(), receiveHeader.GetFormattedDate(host.N()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), sendRecord.GetReasonCode(), sendRecord.GetReasonText(), receivedBytes, receiveHeader.GetPayloadText(), accept);
            fileAccepted = accept[0];
            
            // A name code the receiver does not know is reported to the host only when the file
            // was addressed to the SSID kept as partner id in localExchange.
            if (receiveHeader.HasUnknownNameCode() && receiveHeader.GetDestination().Equals(localExchange.GetRemoteSsidCode()))
            {
                this.SendSessionStatus(receiveFileNames[0], receiveHeader.GetNameCode());
            }
            awaitingAnswer = true;
            processing = false;

            CollectionUtil.V(dxr);
        }

        /// <summary>
        /// Removes the layers of a received file in reverse order: decrypt, then decompress, then
        /// verify. Each step writes a new file from OftpHelpers.k under tempPath, deletes its input
        /// and becomes the source for the next step. The first failure records reason 33, 32 or 31
        /// in sendRecord, if none is set yet, and skips the later steps, which leads to a NERP in
        /// ApplyState state 4.
        /// </summary>
        private string DecodeReceivedFile(string targetPath, string sourcePath)
        {
            FileInputSource stream = null;
            FileOutputStream tempFile = null;
            bool decryptErr = false;
            String decryptedPath = "";
            String decompressedPath = "";
            String verifiedPath = "";
            try
            {
                if (UseEncryption())
                {
                    try
                    {
                        decryptedPath = OftpHelpers.k(tempPath, targetPath + ".decrypted", dxr);
                        var reader = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                        // Decryption uses identity slots 2 and 10. The received file is deleted
                        // only after decryption has succeeded.
                        reader.p(BuildCertificate(2));
                        reader.V(BuildCertificate(10));
                        reader.TE("parseInternalHeaders=false");
                        reader.setInputFileName(sourcePath);
                        reader.setOutputFileName(decryptedPath);
                        reader.Q();
                        
                        new FileLocator(sourcePath).u();
                        sourcePath = decryptedPath;
                    }
                    catch (Exception e)
                    {
                        sendRecord.SetReasonCodeIfEmpty(33);
                        sendRecord.SetReasonTextIfEmpty(OftpHelpers.D(33));
                        L(671, 33 + ":" + OftpHelpers.D(33) + " (" + EdiException.G(e) + ")");
                        decryptErr = true;
                    }
                    finally
                    {
                        // sourcePath moves to the new file only on success, so this deletes the
                        // partial output of a failed step and keeps a good one.
                        if (!(sourcePath.Equals(decryptedPath)))
                        {
                            OftpHelpers.w(decryptedPath);
                        }
                    }
                }
                if (!(decryptErr) && UseCompression())
                {
                    try
                    {
                        decompressedPath = OftpHelpers.k(tempPath, targetPath + ".decompressed", dxr);
                        stream = new FileInputSource(sourcePath);
                        tempFile = new FileOutputStream(decompressedPath);
                        // Decompression goes through SignedDataDecoder with a fixed
                        // compressed-data content type, because the data carries no MIME headers
                        // of its own.
                        SignedDataDecoder decoder = new SignedDataDecoder(null, dxr, tempFile);
                        decoder.TA(EM());
                        decoder.j(false);
                        decoder.AQ(false);
                        decoder.Ao(false);
                        decoder.w("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", stream);
                        stream.ZL();
                        stream = null;
                        tempFile.ZL();
                        tempFile = null;

                        new FileLocator(sourcePath).u();

                        sourcePath = decompressedPath;
                    }
                    catch (Exception e)
                    {
                        sendRecord.SetReasonCodeIfEmpty(32);
                        sendRecord.SetReasonTextIfEmpty(OftpHelpers.D(32));
                        L(671, 32 + ":" + OftpHelpers.D(32) + " (" + EdiException.G(e) + ")");
                        decryptErr = true;
                    }
                    finally
                    {
                        if (!(stream == null))
                        {
                            try
                            {
                                stream.ZL();
                                stream = null;
                            }
                            catch (IOException)
                            { }
                        }
                        if (!(tempFile == null))
                        {
                            try
                            {
                                tempFile.ZL();
                                tempFile = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!(sourcePath.Equals(decompressedPath)))
                        {
                            OftpHelpers.w(decompressedPath);
                        }
                    }
                }
                if (!(decryptErr) && UseSigning())
                {
                    try
                    {
                        verifiedPath = OftpHelpers.k(tempPath, targetPath + ".verified", dxr);
                        stream = new FileInputSource(sourcePath);
                        tempFile = new FileOutputStream(verifiedPath);
                        var verifiedReader = new SmimeProcessor2(new SmimeLogAdapter(this), new object());
                        // Both the backup and the main verify certificates are offered, and the
                        // backup is added first.
                        if (!(backupVerifyCert == null))
                        {
                            verifiedReader.X().Add(backupVerifyCert);
                        }
                        if (!(verifyCert == null))
                        {
                            verifiedReader.X().Add(verifyCert);
                        }
                        verifiedReader.G(stream);
                        verifiedReader.u(tempFile);
                        verifiedReader.TE("parseInternalHeaders=false");
                        verifiedReader.G();
                        stream.ZL();
                        stream = null;
                        tempFile.ZL();
                        tempFile = null;
                        new FileLocator(sourcePath).u();
                        sourcePath = verifiedPath;
                    }
                    catch (Exception e)
                    {
                        sendRecord.SetReasonCodeIfEmpty(31);
                        sendRecord.SetReasonTextIfEmpty(OftpHelpers.D(31));
                        L(671, 31 + ":" + OftpHelpers.D(31) + " (" + EdiException.G(e) + ")");
                        decryptErr = true;
                    }
                    finally
                    {
                        if (!(stream == null))
                        {
                            try
                            {
                                stream.ZL();
                                stream = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!(tempFile == null))
                        {
                            try
                            {
                                tempFile.ZL();
                                tempFile = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!(sourcePath.Equals(verifiedPath)))
                        {
                            OftpHelpers.w(verifiedPath);
                        }
                    }
                }
                // A plain file was already written at its final name, so moving applies only to
                // enveloped data. After a failure the intermediate file is deleted only when
                // host.e() is true. Otherwise it is left where it is.
                if (UseSecurity() || UseCompression())
                {
                    if (decryptErr)
                    {
                        if (host.e())
                        {
                            new FileLocator(sourcePath).u();
                        }
                    }
                    else
                    {
                        // With resume on, the existing target is deleted before the move, because
                        // CollectionUtil.p is given the target path.
                        if (resumeTransfer)
                        {
                            new FileLocator(targetPath).u();
                        }
                        if (!(CollectionUtil.p(sourcePath, targetPath)))
                        {
                            L(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + targetPath + "'.");
                            throw new EdiException(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + targetPath + "'.");
                        }
                    }
                }
                // Returned even after a failed step. The failure appears only through sendRecord's
                // reason and the L calls.
                return targetPath;
            }
            catch (Exception e)
            {
                L(679, "Error processing file: " + EdiException.G(e));
                throw new EdiException(679, "Error processing file: " + EdiException.G(e));
            }
        }

        /// <summary>
        /// Writes one subrecord. The first call opens the output: a SignedDataDecoder over
        /// receiveTarget when that is set, or otherwise a file, which is a .tmp under tempPath for
        /// enveloped data. Every call then adds to receivedBytes, may report progress with the
        /// subrecord bytes, and writes. Any failure is passed to L as 679 and rethrown as 679.
        /// </summary>
        private void WriteReceivedData(byte[] data, int offset, int length)
        {
            try
            {
                // True only when receiveStream is null and receiveTarget is set. The decoder then
                // removes the layers as the data streams in, except for pass-through sessions.
                if (!(!(receiveStream == null && !(receiveTarget == null))))
                {
                    SignedDataDecoder reader = new SignedDataDecoder(new SmimeLogAdapter(this),dxr, receiveTarget);
                    reader.TA(EM());
                    reader.j(!IsPassThrough() && UseEncryption());
                    reader.Au(!IsPassThrough() && UseCompression());
                    reader.AQ(!IsPassThrough() && UseSigning());
                    reader.o(BuildCertificate(2));
                    reader.D(BuildCertificate(10));
                    if(backupVerifyCert !=null)
                    {
                        reader.xu(backupVerifyCert);
                    }
                    if (verifyCert != null)
                    {
                        reader.xu(verifyCert);
                    }
                    reader.Ao(false);
                    receiveStream = new WrappingStream(reader, dzd);
                }

                // True only when receiveStream is still null and a file name is set. This also
                // restarts receivedBytes for the new file.
                if (!(!(receiveStream == null && receiveFileNames[0].Length > 0)))
                {
                    receivedBytes = 0;
                    string p = receiveFileNames[0];
                    if ((UseSecurity() || UseCompression()) && !IsPassThrough())
                    {
                        p = OftpHelpers.k(tempPath, p + ".tmp", dxr);
                        tempReceiveFile = p;
                    }
                    else
                    {
                        tempReceiveFile = "";
                    }

                    receiveStream = new FileOutputStream(p);
                }
                receivedBytes += length;
                string filePathName = tempReceiveFile.Length > 0 ? tempReceiveFile : receiveFileNames[0];
                // Per-subrecord progress is skipped when the host wants one report per packet,
                // which ReceiveData sends instead.
                if (!ReportsProgressPerCredit())
                {
                    this.ReportFileProgress(0, filePathName, receiveHeader.GetVirtualFileName(), receiveHeader.GetFormattedDate(host.N()), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), receivedBytes, StringUtil.V(data, offset, length));
                }
                if (receiveStream != null)
                {
                    receiveStream.MA(data, offset, length);
                }
            }
            catch (Exception e)
            {
                L(679, "Error writing data to file: " + EdiException.G(e));
                throw new EdiException(679, "Error writing data to file: " + EdiException.G(e));
            }
        }

        /// <summary>
        /// Rebuilds packets from a byte stream in two phases. Phase 0 gathers the four-byte prefix
        /// and reads the total packet length from its bytes 1 to 3. Phase 1 fills the body. For
        /// example, a length of 100 makes a 100-byte packet with the prefix copied in, and Uj(96)
        /// is called for the rest. A length of 4, a prefix with no body, is dropped and the next
        /// prefix is read.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool flag)
        {
            try
            {
                switch (readPhase)
                {
                    case 0:
                        {
                            ArrayUtil.xL(data, 0, lengthHeader, headerOffset, data.Length);
                            headerOffset += data.Length;
                            if (headerOffset < lengthHeader.Length)
                            {
                                // Called with the count of prefix bytes still missing. For
                                // example, after 1 byte has arrived, Uj(3).
                                this.Uj(lengthHeader.Length - headerOffset);
                            }
                            else
                            {
                                int packetLength = StringUtil.G(lengthHeader, 1, 3);
                                if (packetLength - headerOffset == 0)
                                {
                                    this.Uj(4);
                                    headerOffset = 0;
                                }
                                else
                                {
                                    packet = new byte[packetLength];
                                    ArrayUtil.xL(lengthHeader, 0, packet, 0, lengthHeader.Length);
                                    this.Uj(packetLength - headerOffset);
                                    packetOffset = 4;
                                    readPhase = 1;
                                }
                            }
                            break;
                        }
                    case 1:
                        {
                            ArrayUtil.xL(data, 0, packet, packetOffset, data.Length);
                            packetOffset += data.Length;
                            if (packetOffset < packet.Length)
                            {
                                this.Uj(packet.Length - packetOffset);
                            }
                            else
                            {
                                // The packet is traced before it is handled, so handlers see
                                // transferStatus and isSpeaker already updated for it. Reassembly
                                // is reset first, so a handler that sends or waits starts from a
                                // clean phase 0.
                                TracePacket(0, packet);
                                this.Uj(4);
                                readPhase = 0;
                                headerOffset = 0;
                                this.ProcessPacket();
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // Any failure while handling a packet is passed to Tn, and the partner is told
                // with end-session code 99 and the message. Errors while sending that notice are
                // ignored.
                Tn((e is EdiException) ? (EdiException)e : new EdiException(e));
                //try and inform the other side
                String emsg = e.Message;
                try
                {
                    SendEndSession(99, emsg);
                }
                catch (Exception) { }
            }
            
            CollectionUtil.V(dxr);
            base.OnDataReceived(data, flag);
        }
        
        /// <summary>
        /// Releases receive resources when the transfer closes: the output stream is closed and any
        /// temporary enveloped file is deleted. A failure while doing so is rethrown as 679 only
        /// when code is 0. The base class is always called.
        /// </summary>
        public override void OnTransferClosed(int code, string message)
        {
            try
            {
                if (receiveStream != null)
                {
                    receiveStream.ZL();
                }
                else if (receiveTarget != null && dzd)
                {
                    receiveTarget.ZL();
                }
                receiveStream = null;
                if (tempReceiveFile.Length > 0)
                {
                    new FileLocator(tempReceiveFile).u();
                }
            }
            catch (Exception e)
            {
                if (code == 0)
                {
                    L(679, "Error closing file: " + EdiException.G(e));
                    throw new EdiException(679, "Error closing file: " + EdiException.G(e));
                }
            }
            finally
            {
                base.OnTransferClosed(code, message);
            }
        }

        /// <summary>
        /// Called for every packet in both directions (0 incoming, 1 outgoing). It sets
        /// transferStatus from the command, logs refusals through L as 687, hands the bytes to the
        /// host, logs and, on CD, switches the turn.
        /// </summary>
        private void TracePacket(int direction, byte[] data)
        {
            int packetType = (int)data[4];
            bool incoming = direction == 0;
            switch (packetType)
            {
                case CmdSsrm: { transferStatus = 1; break; }
                // Only our own SSID sets status 2. The partner's SSID leaves the status unchanged.
                case CmdSsid: { if (!incoming) { transferStatus = 2; } break; }
                case CmdSfid: { transferStatus = 3; break; }
                case CmdSfpa: { transferStatus = 4; break; }
                case CmdSfna: { transferStatus = 9; L(687, "File was not accepted by the destination."); break; }
                case CmdEfid: { transferStatus = 5; break; }
                case CmdEfpa: { transferStatus = 6; break; }
                case CmdEfna: { transferStatus = 6; L(687, "File was not successfully received by the destination."); break; }
                case CmdEsid: { transferStatus = 8; break; }
                case CmdEerp: { transferStatus = 7; break; }
                case CmdNerp: { transferStatus = 7; if (incoming) { L(687, "The file was not processed successfully by the destination."); } break; }
                default:
                    break;
            }

            // SSID bytes go through MaskHeaderBytes before being handed on when host.ET() is true,
            // and all packets go through ProcessPayload when host.C() is true.
            if (host.ET() && packetType == CmdSsid)
            {
                data = OftpSession2.MaskHeaderBytes(data);
            }

            if (host != null && host.C())
            {
                data = OftpSession2.ProcessPayload(data);
            }
            
            String type = OftpHelpers.r(packetType);
            this.SendRawPacket(direction, data, packetType, type);

            if (host != null && host.EI()>=1)
            {
                this.LogMessage(1, (incoming ? "Incoming [" : "Outgoing [") + packetType + "] " + type, "OFTP");
            }

            // At level 3, a hex dump is logged. When the data was not already run through
            // ProcessPayload above, it is run through it for this dump only.
            if (host != null && host.EI() >= 3)
            {
                string hexforConsole = host != null && host.C() ? StringUtil.kJ(data) : StringUtil.kJ(OftpSession2.ProcessPayload(data));
                this.LogMessage(1, hexforConsole, "OFTP");
            }

            // The turn changes last, after the status and the host have seen the packet, so
            // ToggleDirection works with this packet's transferStatus.
            if (packetType == CmdCd)
            {
                ToggleDirection();
            }
        }

        /// <summary>
        /// READY is the first packet from this side. Uj(4) matches readPhase 0, so the first read
        /// is a length prefix.
        /// </summary>
        public override void OnConnected()
        {
            this.Uj(4);
            SendCommand(CmdReady);
        }

        /// <summary>
        /// Called from ToggleDirection when this side becomes speaker with nothing pending, so the
        /// host can start the next job. The forwarders below all pass fjy first.
        /// </summary>
        public void SendSessionRequest()
        {
            host.hP(fjy);
        }

        /// <summary>
        /// versionOut, accepted, reasonCode and reasonText are one-element out slots. The SSID case
        /// reads element 0 of each after the call.
        /// </summary>
        public void SendAuthRequest(string ssidCode, string password, int version, int[] versionOut, bool[] accepted, int[] reasonCode, string[] reasonText)
        {
            host.e(fjy, ssidCode, password, version, versionOut, accepted, reasonCode, reasonText);
        }

        /// <summary>
        /// accept, localFileNames, resume, reasonCode and reasonText are out slots.
        /// ReceiveFileHeader reads them after the call to choose SFPA or SFNA.
        /// </summary>
        public void SendFileHeaderRequest(string virtualFile, string dateTime, string destination, string originator, bool[] accept, string[] localFileNames, bool[] resume, int[] reasonCode, string[] reasonText)
        {
            host.a(fjy, virtualFile, dateTime, destination, originator, accept, localFileNames, resume, reasonCode, reasonText);
        }

        public void SendRawPacket(int direction, byte[] data, int packetType, string typeName)
        {
            host.D(fjy, direction, data, packetType, typeName);
        }

        public override void LogMessage(int level, string message, string source)
        {
            host.e(fjy, level, message, source);
        }

        /// <summary>
        /// direction 1 is used for files being sent and 0 for files being received, the same as the
        /// progress and completion reports.
        /// </summary>
        public void SendFileOffer(int direction, string[] fileNames, string virtualFile, string dateTime, string destination, string originator)
        {
            host.k(fjy, direction, fileNames, virtualFile, dateTime, destination, originator);
        }

        public void ReportFileProgress(int direction, string fileName, string virtualFile, string dateTime, string destination, string originator, long bytes, byte[] data)
        {
            host.w(fjy, direction, fileName, virtualFile, dateTime, destination, originator, bytes, data);
        }

        /// <summary>
        /// accept is an out slot. FinishReceivedFile copies it back into fileAccepted, while
        /// SendFile ignores it.
        /// </summary>
        public void ReportFileComplete(int direction, string fileName, string virtualFile, string dateTime, string destination, string originator, int reasonCode, string reasonText, long bytes, string payload, bool[] accept)
        {
            host.J(fjy, direction, fileName, virtualFile, dateTime, destination, originator, reasonCode, reasonText, bytes, payload, accept);
        }

        /// <summary>
        /// hash is an out slot. The receipt readers compare the value left in hash[0] with the
        /// receipt's data bytes.
        /// </summary>
        public void SendFileEnvelope(string virtualFile, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hash, string signature, int direction)
        {
            host.j(fjy, virtualFile, dateTime, destination, originator, creator, reasonCode, reasonText, hash, signature, direction);
        }

        public void SendSessionStatus(string fileName, int code)
        {
            host.G(fjy, fileName, code);
        }
    }
}
