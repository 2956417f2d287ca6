/*
 * Runs one side of an OFTP session over a socket. OnDataReceived rebuilds length-prefixed packets
 * from incoming bytes, and HandleIncomingPacket dispatches each one on its command byte at offset
 * 4, parsing the payload and sending the reply. Outgoing files are optionally signed, compressed
 * and encrypted into temp files, then cut into records of at most 63 bytes. Incoming records go to
 * a file or stream and are later decrypted, decompressed and verified in that order. TrackPacket
 * sees every packet in both directions and keeps sessionPhase and the turn flag, which RunCommand
 * uses to decide when a transfer may start. Host callbacks all pass through the Send* wrappers at
 * the end, and several of them return answers through one-element arrays.
 */
using System;
using System.IO;
namespace Compression
{
    internal sealed class OftpSession : SocketTransportBase
    {
        /// <summary>
        /// Receives every callback and supplies several options; set once in the constructor.
        /// </summary>
        private SessionHost host = null;
        /// <summary>
        /// Last complete incoming packet, including its 4-byte length header, so the command byte
        /// is packet[4] and payload fields start at packet[5].
        /// </summary>
        private byte[] packet = ByteDefaults.ekh;
        /// <summary>
        /// Gathers the 4 header bytes across partial reads while readState is 0; headerOffset
        /// counts how many have arrived.
        /// </summary>
        private byte[] lengthHeader = new byte[4];
        /// <summary>
        /// The 20 challenge bytes sent in the last A packet; an incoming 83 packet must carry the
        /// same 20 bytes for authentication to pass.
        /// </summary>
        private byte[] challengeData = ByteDefaults.ekh;
        private int packetOffset = 0;
        private int headerOffset = 0;
        /// <summary>
        /// 0 while the 4-byte header is being collected, 1 while the rest of the packet is being
        /// collected.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// Command being run by RunCommand; its finally block restores the previous value, so a
        /// nested DispatchCommand leaves the outer value in place.
        /// </summary>
        private int currentCommand = 0;
        /// <summary>
        /// 0 selects 3DES and 1 selects AESCBC256, both for encryption and for the cipher suite
        /// code in the Start File header; any other value sets no cipher.
        /// </summary>
        private int encryptionAlgorithm = 0;
        /// <summary>
        /// 0, 1 or 2 for SHA1, SHA256 or SHA512; combined with encryptionAlgorithm into the cipher
        /// suite code by BuildStartFileHeader.
        /// </summary>
        private int receiptHashAlgorithm = 0;
        /// <summary>
        /// 0 is none, 1 encryption, 2 signing and 3 both, as read by IsEncryptionEnabled and
        /// IsSigningEnabled; on receive it is taken from the Start File header.
        /// </summary>
        private int securityLevel = 0;
        /// <summary>
        /// 3 is OFTP 2.0, and values below 2 use the 1.2/1.3 layouts; field widths, secure
        /// authentication and every security or compression feature depend on it.
        /// </summary>
        private int protocolVersion = 3;
        private bool compressed = false;
        private bool overwrite = false;
        private bool inSession = false;
        private bool fileCompleted = false;
        private bool signedReceipt = false;
        /// <summary>
        /// Flipped by ToggleTurn on every 82 packet sent or received; IsSessionReady and RunCommand
        /// commands 3, 4 and 8 check it.
        /// </summary>
        private bool hasTurn = false;
        /// <summary>
        /// True from an incoming Start File until command 6 clears it; ProcessDataBuffer finishes
        /// the file once it sees the flag cleared.
        /// </summary>
        private bool receiving = false;
        /// <summary>
        /// Set by command 7 while it sends a Start File and waits; command 6 clears it, which makes
        /// that wait end in an error.
        /// </summary>
        private bool interruptPending = false;
        /// <summary>
        /// Whether the host accepted the last received file; it sets the Y/N of the 52 answer and
        /// decides whether an End-to-End Response follows the next 82.
        /// </summary>
        private bool acceptFile = true;
        private bool restartAllowed = true;
        private bool readyToReceive = false;
        /// <summary>
        /// Full path of the .processed file that EncodeStream writes when saveResult is true;
        /// returned to the caller of the EncodeFile control header.
        /// </summary>
        private string processedFilePath = "";
        /// <summary>
        /// Final temp file produced by EncodeStream for an outgoing transfer; TransmitFile reports
        /// it to the host as the local path and deletes it afterwards.
        /// </summary>
        private string tempSourcePath = "";
        private string sendFileName = "";
        private string partnerName = "";
        private string tempDirectory = "";
        /// <summary>
        /// Base directory for received files, the current directory by default; when empty, the
        /// local path starts empty and is left for the host callback to supply.
        /// </summary>
        private string downloadDirectory = ".";
        /// <summary>
        /// One-element array so SendFileSubmission's host callback can replace the local path of
        /// the incoming file; only element 0 is used.
        /// </summary>
        private string[] localFiles = new string[1];
        /// <summary>
        /// Temp file that receives data when security or compression is active; a non-empty value
        /// makes FinishReceivedFile decode it into localFiles[0].
        /// </summary>
        private string tempReceivePath = "";
        private string fileDescription = "";
        private string sendFilePath = "";
        private string virtualFileName = "";
        /// <summary>
        /// Data packets received since the last credit packet; reset on each accepted Start File
        /// and after each credit is sent.
        /// </summary>
        private int creditCounter = 0;
        /// <summary>
        /// Record size from the MaxRecordSize control header or the incoming Start File; passed to
        /// OftpUtil.Q together with recordFormat.
        /// </summary>
        private int maxRecordSize = 0;
        /// <summary>
        /// Records sent or received for the current file; the End File packet carries it, and on
        /// receive it is counted only for formats 2 and 3 without security or compression.
        /// </summary>
        private int recordCount = 0;
        private int restartPosition = 0;
        private int recordFormat = 0;
        private long bytesSent = 0L;
        private long bytesReceived = 0L;
        /// <summary>
        /// Writer for the incoming file, opened on the first data record; null means nothing is
        /// open yet.
        /// </summary>
        private ByteStream outputStream = null;
        /// <summary>
        /// Encryption recipients: at least one of this and partnerEncryptionCertificate must be set
        /// whenever encryption is enabled.
        /// </summary>
        private Certificate encryptionCertificate = null;
        private Certificate verifyCertificate = null;
        private Certificate receiptCertificate = null;
        /// <summary>
        /// Recipient for the challenge sent when a 74 packet arrives; it must be set before then,
        /// or the session fails.
        /// </summary>
        private Certificate authenticationCertificate = null;
        private Certificate partnerEncryptionCertificate = null;
        private Certificate partnerVerifyCertificate = null;
        /// <summary>
        /// Store, store type, password and subject for each certificate role; ResolveAddress builds
        /// a Certificate from a set only when that set's store string is not null.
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
        /// Chooses which set SetCommandText, SetCommandNumber, SetCommandCode and SetCommandExtra
        /// write: 0 all four main roles (and clears the extra one), 1 authentication, 2 decryption,
        /// 3 signing, 4 receipt, 10 extra.
        /// </summary>
        private int certificateTarget = 0;
        private DateUtil sendTimestamp = null;
        private string sendingFileDateTime = "";
        /// <summary>
        /// Start File records for each direction; when a signed receipt is requested, each one is
        /// also fed the bytes of its file through tl, tG and tB.
        /// </summary>
        private FileHeaderRecord outgoingHeader = new FileHeaderRecord();
        private FileHeaderRecord incomingHeader = new FileHeaderRecord();
        /// <summary>
        /// localSettings is written into our 88 packet, and ProcessStartSession copies parts of
        /// remoteSettings into it.
        /// </summary>
        private SessionSettings localSettings = new SessionSettings();
        private SessionSettings remoteSettings = new SessionSettings();
        private EnvelopeRecord outgoingEnvelope = new EnvelopeRecord();
        private EnvelopeRecord incomingEnvelope = new EnvelopeRecord();
        /// <summary>
        /// Shared by SendEndSession and command 70, which both write it into an End Session packet
        /// in the layout for protocolVersion.
        /// </summary>
        private ErrorRecord errorRecord = new ErrorRecord();
        private string remoteSsid = "";
        private string remotePassword = "";
        /// <summary>
        /// Two-digit reason for refusing an incoming file; when it is not empty, ProcessStartFile
        /// sends a 51 packet instead of 50.
        /// </summary>
        private string answerCode = "";
        private string answerReason = "";
        /// <summary>
        /// Written as the Y/N byte after answerCode in a 51 packet; ProcessStartFileNegative reads
        /// that byte at offset 7.
        /// </summary>
        private bool answered = false;
        /// <summary>
        /// Set when a received 51 packet has y in its Y/N byte.
        /// </summary>
        private bool cancelRequested = false;
        /// <summary>
        /// Hash used when signing outgoing data; the default of 1 names SHA256 in
        /// GetHashAlgorithmName.
        /// </summary>
        private int fileHashAlgorithm = 1;
        /// <summary>
        /// Set by TrackPacket from each packet's command: 1 after 73, 2 after an outgoing 88, 3
        /// Start File, 4 ready, 5 End File, 6 end answers, 7 end-to-end responses, 8 End Session, 9
        /// not ready. ToggleTurn and ProcessEndFileAnswer return it to 2.
        /// </summary>
        private int sessionPhase = 0;
        /// <summary>
        /// Caller-supplied data to send; TransmitFile prefers it over inputData and then over the
        /// file at sendFilePath.
        /// </summary>
        private ByteStream inputStream = null;
        private byte[] inputData = null;
        /// <summary>
        /// When set, received data passes through a ChunkSink into this stream instead of a local
        /// file, and localFiles[0] is cleared.
        /// </summary>
        private ByteStream destinationStream = null;
        /// <summary>
        /// Passed to incomingHeader.te when the local path for a received file is built.
        /// </summary>
        private string requestedPath = null;

        internal OftpSession(SessionHost host, System.Net.Sockets.Socket socket, object context, string name) : base(host, socket, context, name)
        {
            this.host = host;
            // gk gets 4, the size of lengthHeader, before any packet is read; OnDataReceived
            // passes 4 again each time a packet completes.
            gk(4);
            gB(3305);
            // Clears only the outgoing send path, virtual name and timestamps.
            ResetSessionState();
        }

        public override void SetInputStream(ByteStream stream)
        {
            inputStream = stream;
        }

        public FileHeaderRecord GetIncomingHeader()
        {
            return incomingHeader;
        }

        public SessionSettings GetLocalSettings()
        {
            return localSettings;
        }

        public SessionSettings GetRemoteSettings()
        {
            return remoteSettings;
        }

        public int GetCommandState()
        {
            return certificateTarget;
        }

        public void SetCommandState(int value)
        {
            certificateTarget = value;
        }

        /// <summary>
        /// Gives the certificate for a role: a set with a store string produces a new Certificate,
        /// which is then passed to host.m; without one, host.T(target) is returned instead. Targets
        /// 0 and 1 both use the authentication set, and targets without a case always come from the
        /// host. With no host and no stored set, the result is null.
        /// </summary>
        public Certificate ResolveAddress(int target)
        {
            Certificate certificate = null;
            switch (target)
            {
                case 0:
                    if (authCertStore != null)
                    {
                        certificate = new Certificate(authCertStoreType, authCertStore, authCertPassword, authCertSubject);
                    }
                    break;
                case 1:
                    if (authCertStore != null)
                    {
                        certificate = new Certificate(authCertStoreType, authCertStore, authCertPassword, authCertSubject);
                    }
                    break;
                case 2:
                    if (decryptCertStore != null)
                    {
                        certificate = new Certificate(decryptCertStoreType, decryptCertStore, decryptCertPassword, decryptCertSubject);
                    }
                    break;
                case 3:
                    if (signCertStore != null)
                    {
                        certificate = new Certificate(signCertStoreType, signCertStore, signCertPassword, signCertSubject);
                    }
                    break;
                case 4:
                    if (receiptCertStore != null)
                    {
                        certificate = new Certificate(receiptCertStoreType, receiptCertStore, receiptCertPassword, receiptCertSubject);
                    }
                    break;
                case 10:
                    if (extraCertStore != null)
                    {
                        certificate = new Certificate(extraCertStoreType, extraCertStore, extraCertPassword, extraCertSubject);
                    }
                    break;
            }
            if (host != null)
            {
                if (certificate == null)
                {
                    certificate = host.T(target);
                }
                else
                {
                    host.m(certificate);
                }
            }
            return certificate;
        }

        /// <summary>
        /// Stores a store string for the role chosen by certificateTarget; target 0 sets all four
        /// main roles at once and resets the extra role to null, and unknown targets change
        /// nothing.
        /// </summary>
        public void SetCommandText(string value)
        {
            switch (certificateTarget)
            {
                case 0:
                    authCertStore = decryptCertStore = signCertStore = receiptCertStore = value;
                    extraCertStore = null;
                    break;
                case 1:
                    authCertStore = value;
                    break;
                case 2:
                    decryptCertStore = value;
                    break;
                case 3:
                    signCertStore = value;
                    break;
                case 4:
                    receiptCertStore = value;
                    break;
                case 10:
                    extraCertStore = value;
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as SetCommandText, for the store type; target 0 resets the extra role's
        /// type to 0.
        /// </summary>
        public void SetCommandNumber(int value)
        {
            switch (certificateTarget)
            {
                case 0:
                    authCertStoreType = decryptCertStoreType = signCertStoreType = receiptCertStoreType = value;
                    extraCertStoreType = 0;
                    break;
                case 1:
                    authCertStoreType = value;
                    break;
                case 2:
                    decryptCertStoreType = value;
                    break;
                case 3:
                    signCertStoreType = value;
                    break;
                case 4:
                    receiptCertStoreType = value;
                    break;
                case 10:
                    extraCertStoreType = value;
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as SetCommandText, for the store password.
        /// </summary>
        public void SetCommandCode(string value)
        {
            switch (certificateTarget)
            {
                case 0:
                    authCertPassword = decryptCertPassword = signCertPassword = receiptCertPassword = value;
                    extraCertPassword = null;
                    break;
                case 1:
                    authCertPassword = value;
                    break;
                case 2:
                    decryptCertPassword = value;
                    break;
                case 3:
                    signCertPassword = value;
                    break;
                case 4:
                    receiptCertPassword = value;
                    break;
                case 10:
                    extraCertPassword = value;
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as SetCommandText, for the certificate subject.
        /// </summary>
        public void SetCommandExtra(string value)
        {
            switch (certificateTarget)
            {
                case 0:
                    authCertSubject = decryptCertSubject = signCertSubject = receiptCertSubject = value;
                    extraCertSubject = null;
                    break;
                case 1:
                    authCertSubject = value;
                    break;
                case 2:
                    decryptCertSubject = value;
                    break;
                case 3:
                    signCertSubject = value;
                    break;
                case 4:
                    receiptCertSubject = value;
                    break;
                case 10:
                    extraCertSubject = value;
                    break;
            }
        }

        /// <summary>
        /// Values outside 0..2 throw PgpException 682 and leave the previous setting in place.
        /// </summary>
        public void SetReceiptHashAlgorithm(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new PgpException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            receiptHashAlgorithm = value;
        }

        public int GetFileHashAlgorithm()
        {
            return fileHashAlgorithm;
        }

        /// <summary>
        /// Same range check as the receipt setting; the stored value picks the signing hash name
        /// through GetHashAlgorithmName.
        /// </summary>
        public void SetFileHashAlgorithm(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new PgpException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            fileHashAlgorithm = value;
        }

        // Returns the name of the hash algorithm used for signing, or an empty
        // string for an unknown value.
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

        public string GetFileDescription()
        {
            return fileDescription;
        }

        public void SetFileDescription(string value)
        {
            fileDescription = value;
        }

        /// <summary>
        /// Gets a value indicating whether or not the connection is in a phase that
        /// allows attempts to transfer files.
        /// </summary>
        public override bool IsSessionReady()
        {
            // Phase 2 follows our own 88 or a finished or refused file; the turn is also required,
            // so the side without the turn gets false until the next 82.
            return hasTurn && sessionPhase == 2;
        }

        public bool IsRestartAllowed()
        {
            return restartAllowed;
        }

        public void SetRestartAllowed(bool value)
        {
            restartAllowed = value;
        }

        public bool IsAnswered()
        {
            return answered;
        }

        public void SetAnswered(bool value)
        {
            answered = value;
        }

        public bool IsCancelRequested()
        {
            return cancelRequested;
        }

        public void SetCancelRequested(bool value)
        {
            cancelRequested = value;
        }

        /// <summary>
        /// TrackPacket also sees this outgoing 82 and flips hasTurn.
        /// </summary>
        public void SendReadyAck()
        {
            SendCommand(82);
        }

        public bool IsSecureAuthentication()
        {
            return localSettings.r();
        }

        public void SetSecureAuthentication(bool value)
        {
            localSettings.N(value);
        }

        public string GetLocalSsid()
        {
            return localSettings.G();
        }

        public void SetLocalSsid(string value)
        {
            localSettings.P(value);
        }

        public string GetPartnerName()
        {
            return partnerName;
        }

        public void SetPartnerName(string value)
        {
            partnerName = value;
        }

        public string GetLocalPassword()
        {
            return localSettings.e();
        }

        public void SetLocalPassword(string value)
        {
            localSettings.c(value);
        }

        public string GetTempDirectory()
        {
            return tempDirectory;
        }

        public void SetTempDirectory(string value)
        {
            tempDirectory = value;
        }

        public void SetSendFileName(string value)
        {
            sendFileName = value;
        }

        public int GetMaxCredits()
        {
            return localSettings.l();
        }

        public void SetMaxCredits(int value)
        {
            localSettings.s(value);
        }

        public bool IsLegacyProtocol()
        {
            return iN() != 3;
        }

        public int GetProtocolVersion()
        {
            return protocolVersion;
        }

        /// <summary>
        /// Keeps the field and localSettings in step, so the next 88 we send carries the same
        /// version.
        /// </summary>
        public void SetProtocolVersion(int value)
        {
            protocolVersion = value;
            localSettings.k(value);
        }

        /// <summary>
        /// Returns an empty string when no timestamp has been set. For versions below 2, the value
        /// is printed as MM/dd/yyyy HH:mm:ss and parsed back before being formatted with host.k(),
        /// like the newer path.
        /// </summary>
        public string GetSendTimestamp()
        {
            if (sendTimestamp == null)
            {
                return "";
            }
            if (protocolVersion < 2)
            {
                // Version 1.2 and 1.3, force to a format they understand.
                string formatted = sendTimestamp.u("MM/dd/yyyy HH:mm:ss");
                return new DateUtil(DateUtil.i(formatted, false)).u(host.k());
            }
            return sendTimestamp.u(host.k());
        }

        /// <summary>
        /// Out-of-range values become 0, which ProcessControlHeader reports as U, instead of
        /// throwing.
        /// </summary>
        public void SetRecordFormat(int value)
        {
            if (value < 0 || value > 3)
            {
                value = 0;
            }
            recordFormat = value;
        }

        /// <summary>
        /// Sets the same flag on both envelopes so sent and received End-to-End Responses use the
        /// same setting.
        /// </summary>
        public void SetEnvelopeHeaderFlag(bool value)
        {
            outgoingEnvelope.h(value);
            incomingEnvelope.h(value);
        }

        public string GetLocalFilePath()
        {
            return localFiles.Length > 0 ? localFiles[0] : "";
        }

        public string GetRequestedPath()
        {
            return requestedPath;
        }

        public void SetRequestedPath(string value)
        {
            requestedPath = value;
        }

        public int GetEnvelopeCount()
        {
            return outgoingEnvelope.Q();
        }

        public void SetEnvelopeCount(int value)
        {
            if (outgoingEnvelope != null)
            {
                outgoingEnvelope.y(value);
            }
        }

        public string GetEnvelopeText()
        {
            return outgoingEnvelope.k();
        }

        public void SetEnvelopeText(string value)
        {
            if (outgoingEnvelope != null)
            {
                outgoingEnvelope.k(value);
            }
        }

        public override void ResetSessionState()
        {
            sendFilePath = virtualFileName = "";
            sendTimestamp = null;
            sendingFileDateTime = "";
        }

        /// <summary>
        /// Runs command 6: it sends End Session 99 while receiving, or else releases a waiting
        /// command 7.
        /// </summary>
        internal override void OnSessionAborted()
        {
            DispatchCommand(6);
        }

        /// <summary>
        /// Handles named settings. For each known name, a true reader.X() returns the current
        /// value; otherwise a new value is read from the reader and stored, and an empty string is
        /// returned. EncodeFile and DecodeFile only act on the second path. Names not listed here
        /// go to the base class.
        /// </summary>
        protected internal override string ProcessControlHeader(ConfigReader reader)
        {
            if (reader.a("SFIDFormat"))
            {
                if (reader.X())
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
                // U, T, F and V map to formats 0, 1, 2 and 3; any other letter leaves the format
                // unchanged.
                string format = reader.m();
                if (format.Equals("U"))
                {
                    SetRecordFormat(0);
                }
                else if (format.Equals("T"))
                {
                    SetRecordFormat(1);
                }
                else if (format.Equals("V"))
                {
                    SetRecordFormat(3);
                }
                else if (format.Equals("F"))
                {
                    SetRecordFormat(2);
                }
            }
            else if (reader.a("RestartSupported"))
            {
                if (reader.X())
                {
                    return localSettings.h();
                }
                localSettings.D(reader.m());
            }
            else if (reader.a("RestartPosition"))
            {
                if (reader.X())
                {
                    return restartPosition.ToString();
                }
                restartPosition = reader.e();
            }
            else if (reader.a("MaxRecordSize"))
            {
                if (reader.X())
                {
                    return maxRecordSize.ToString();
                }
                maxRecordSize = reader.e();
            }
            else if (reader.a("RecordCount"))
            {
                if (reader.X())
                {
                    return recordCount.ToString();
                }
                recordCount = reader.e();
            }
            else if (reader.a("CreditCount"))
            {
                if (reader.X())
                {
                    return GetMaxCredits().ToString();
                }
                SetMaxCredits(reader.e());
            }
            else if (reader.a("FileDescription"))
            {
                if (reader.X())
                {
                    return fileDescription;
                }
                fileDescription = reader.o();
            }
            else if (reader.a("TempPath"))
            {
                if (reader.X())
                {
                    return tempDirectory;
                }
                tempDirectory = reader.o();
            }
            else if (reader.a("EncodeFile"))
            {
                // Runs the outgoing pipeline on a local file and saves the result beside it as
                // name.processed. Any failure becomes PgpException 679, and errors from closing
                // the input in finally are ignored.
                if (!reader.X())
                {
                    string path = reader.o();
                    ByteStream input = null;
                    try
                    {
                        input = new FileByteStream(path);
                        EncodeStream(input, path, true);
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(679, "Error encoding file: " + PgpException.o(ex));
                    }
                    finally
                    {
                        if (input != null)
                        {
                            try
                            {
                                input.ZA();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    return processedFilePath;
                }
            }
            else if (reader.a("DecodeFile"))
            {
                // The same path is both the final name and the source, so the decoded result is
                // moved back onto the path it was read from.
                if (!reader.X())
                {
                    string path = reader.o();
                    return DecodeFile(path, path);
                }
            }
            else if (reader.a("ConnectionType"))
            {
                if (reader.X())
                {
                    return localSettings.v().ToString();
                }
                localSettings.j(reader.e());
            }
            else if (reader.a("SendingFileDateTime"))
            {
                if (reader.X())
                {
                    return sendingFileDateTime;
                }
                sendingFileDateTime = reader.m();
            }
            else
            {
                // ReceivedFileDateTime can only be read; its value joins two incomingHeader
                // fields, and an attempt to set it falls through to the base class.
                if (reader.a("ReceivedFileDateTime") && reader.X())
                {
                    return incomingHeader.G() + incomingHeader.h();
                }
                return base.ProcessControlHeader(reader);
            }
            return "";
        }

        public void DispatchCommand(int command)
        {
            RunCommand(command);
        }

        /// <summary>
        /// Runs one user command. 5 sends the 22 ready message, 2 sends a file, 3 gives up the
        /// turn, 4 sends an End-to-End Response, 6 and 7 handle interrupts, and 8 ends the session.
        /// Command 0 only calls OnSessionAborted, and a false tS() skips the command. PgpExceptions
        /// are passed to SE instead of being thrown.
        /// </summary>
        private void RunCommand(int command)
        {
            int previousCommand = currentCommand;
            // A C# lock is reentrant, so DispatchCommand calls made inside a command, such as 4
            // from an 82 or 6 from OnSessionAborted, enter again on the same thread.
            lock (ekt)
            {
                if (command == 0)
                {
                    OnSessionAborted();
                    return;
                }
                tO();
                if (!tS())
                {
                    return;
                }
                currentCommand = command;
                try
                {
                    switch (command)
                    {
                        case 5:
                            SendCommand(22);
                            break;
                        case 2:
                            // packet holds the last received packet at this point, so its command
                            // byte decides: 50 starts TransmitFile, 51 is parsed by
                            // ProcessStartFileNegative, and anything else takes the general path.
                            BuildStartFileHeader();
                            SendCommand(72);
                            switch (packet[4])
                            {
                                case 50:
                                    TransmitFile();
                                    break;
                                case 51:
                                    ProcessStartFileNegative();
                                    DispatchCommand(2);
                                    break;
                                default:
                                    HandleIncomingPacket();
                                    break;
                            }
                            break;
                        case 3:
                            // Sends an 82 when holding the turn; inSession is cleared when tS() is
                            // false or the last received packet was also an 82.
                            if (hasTurn)
                            {
                                SendCommand(82);
                            }
                            if (!tS() || packet[4] == 82)
                            {
                                inSession = false;
                            }
                            break;
                        case 4:
                            // Calls tI() until the turn is held. A non-zero envelope reason code
                            // (the value passed as reasonCode to SendFileEnvelope) then selects
                            // the negative 78 form over 69.
                            while (!hasTurn)
                            {
                                tI();
                            }
                            if (outgoingEnvelope.Q() != 0)
                            {
                                SendCommand(78);
                            }
                            else
                            {
                                SendCommand(69);
                            }
                            // The host hears about the sent envelope only when host.j() is true;
                            // direction 1 marks it as outgoing, as in TrackPacket.
                            if (host != null && host.j())
                            {
                                SendFileEnvelope(outgoingEnvelope.T(), outgoingEnvelope.a(host.k()), outgoingEnvelope.X(), outgoingEnvelope.B(), outgoingEnvelope.f(), outgoingEnvelope.Q(), outgoingEnvelope.k(), new string[] { outgoingEnvelope.o() }, outgoingEnvelope.e(), 1);
                            }
                            break;
                        case 6:
                            // While receiving, End Session 99 is sent and receiving is cleared;
                            // otherwise a waiting command 7 is released by clearing
                            // interruptPending.
                            if (receiving)
                            {
                                SendEndSession(99, "Server interrupt.");
                                receiving = false;
                            }
                            else if (interruptPending)
                            {
                                interruptPending = false;
                            }
                            break;
                        case 7:
                            // Sends a Start File, then calls tI() until IsSessionReady. If command
                            // 6 cleared interruptPending in the meantime, it fails with 671, and
                            // the flag is cleared on every exit.
                            interruptPending = true;
                            BuildStartFileHeader();
                            SendCommand(72);
                            try
                            {
                                while (!IsSessionReady())
                                {
                                    tI();
                                }
                                if (!interruptPending)
                                {
                                    throw new PgpException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
                                }
                            }
                            finally
                            {
                                interruptPending = false;
                            }
                            break;
                        case 8:
                            // With the turn held, sends End Session (70) and closes the virtual
                            // connection when host.w() is true; without the turn, it sends an 82
                            // instead.
                            if (hasTurn)
                            {
                                SendCommand(70);
                                if (host != null && host.w())
                                {
                                    CloseVirtualConnection();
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
                    SE(ex);
                }
                try
                {
                    // An error from c(false, true) is ignored so that l() and the finally block
                    // still run.
                    if (base.b != null)
                    {
                        if (base.b.y() == 201)
                        {
                            try
                            {
                                c(false, true);
                            }
                            catch (PgpException)
                            {
                            }
                        }
                        ((ByteDefaults)this).l();
                    }
                }
                finally
                {
                    // Restoring previousCommand lets a nested RunCommand return without leaving
                    // the outer command's value changed.
                    currentCommand = previousCommand;
                    HA();
                }
            }
        }

        /// <summary>
        /// Dispatches the last complete packet on packet[4]. It is called from OnDataReceived once
        /// a packet is fully read, and from command 2 of RunCommand. Each case parses the payload
        /// with a Process* method, replies through SendCommand, or both; unknown commands are
        /// ignored.
        /// </summary>
        private void HandleIncomingPacket()
        {
            int command = packet[4];
            switch (command)
            {
                case 50:
                    TransmitFile();
                    break;
                case 51:
                    ProcessStartFileNegative();
                    break;
                case 52:
                    ProcessEndFileAnswer();
                    break;
                case 53:
                    // A negative end-file answer ends the virtual session. When tS() holds, the
                    // turn holder sends End Session and the connection is closed first;
                    // ProcessEndFileNegative then reports the reason.
                    inSession = false;
                    if (tS())
                    {
                        if (hasTurn)
                        {
                            SendCommand(70);
                        }
                        CloseVirtualConnection();
                    }
                    ProcessEndFileNegative();
                    break;
                case 65:
                    ProcessAuthenticationChallenge();
                    break;
                case 68:
                    ProcessDataBuffer();
                    break;
                case 69:
                    ProcessEndToEndResponse();
                    SendCommand(80);
                    break;
                case 70:
                    inSession = false;
                    CloseVirtualConnection();
                    ProcessEndSession();
                    break;
                case 72:
                    ProcessStartFile();
                    break;
                case 74:
                    {
                        // The 20 bytes filled by CipherFactory.Hk go into a HeaderReader set up
                        // with authenticationCertificate and the configured cipher. Its output is
                        // sent as an A packet preceded by a two-byte length, high byte first, so a
                        // 300-byte result gives 1 and 44 (1*256 + 44). The plain bytes are kept in
                        // challengeData for the check on the 83 reply.
                        if (authenticationCertificate == null)
                        {
                            throw new PgpException(671, "Authentication failed: session authentication certificate is not set.");
                        }
                        byte[] challenge = new byte[20];
                        CipherFactory.Hk(challenge);
                        HeaderReader encryptor = new HeaderReader(new CmsCallback(this), new object());
                        encryptor.Xy(false);
                        encryptor.Sx("IncludeHeaders=false");
                        encryptor.Sx("IncludeInternalHeaders=false");
                        encryptor.Xk(challenge);
                        encryptor.vB().Add(authenticationCertificate);
                        switch (encryptionAlgorithm)
                        {
                            case 0:
                                encryptor.o("3DES");
                                break;
                            case 1:
                                encryptor.o("AESCBC256");
                                break;
                        }
                        encryptor.B();
                        byte[] encrypted = encryptor.dv();
                        PacketWriter challengePacket = new PacketWriter(true);
                        challengePacket.G("A");
                        challengePacket.h((encrypted.Length >> 8) & 0xFF);
                        challengePacket.h(encrypted.Length & 0xFF);
                        challengePacket.e(encrypted);
                        SendPacket(challengePacket);
                        challengeData = challenge;
                    }
                    break;
                case 78:
                    ProcessNegativeEndToEndResponse();
                    SendCommand(80);
                    break;
                // Answers with an 82 only when holding the turn and restartAllowed is true.
                case 80:
                    if (hasTurn && restartAllowed)
                    {
                        SendCommand(82);
                    }
                    readyToReceive = true;
                    break;
                // An 82 that arrives after a completed receive triggers command 4, the End-to-End
                // Response, when the file was accepted; fileCompleted is cleared either way, so
                // this happens once per file.
                case 82:
                    if (fileCompleted)
                    {
                        if (acceptFile)
                        {
                            outgoingEnvelope.w(incomingHeader);
                            DispatchCommand(4);
                        }
                        fileCompleted = false;
                    }
                    break;
                case 83:
                    {
                        // The 20 bytes at offset 5 must equal challengeData; otherwise
                        // authentication fails with 671, and a match is answered with J (74).
                        byte[] response = ArrayUtilities.Q(packet, 5, 20);
                        if (!ResultBuffer.k(response, challengeData))
                        {
                            throw new PgpException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
                        }
                        SendCommand(74);
                    }
                    break;
                case 84:
                    // The file is closed and decoded before the 52 answer goes out, so the answer
                    // uses the acceptFile value the host set in FinishReceivedFile.
                    FinishReceivedFile();
                    SendCommand(52);
                    break;
                case 88:
                    {
                        // Takes the peer's Start Session. For version 3, a host.HX() of 2 skips
                        // the check; otherwise it must be 1 when secure authentication is on and 0
                        // when off, or the session ends with reason 12. The host callback may
                        // lower the version and refuse through the arrays. A refusal ends the
                        // session with the host's reason, and acceptance sends our own 88.
                        ProcessStartSession();
                        bool compatible;
                        if (protocolVersion == 3 && host.HX() != 2)
                        {
                            int secure = IsSecureAuthentication() ? 1 : 0;
                            compatible = secure == host.HX();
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
                        int[] version = { GetProtocolVersion() };
                        bool[] accepted = { true };
                        int[] reasonCode = new int[1];
                        string[] reasonText = { "" };
                        SendAuthentication(remoteSsid, remotePassword, GetProtocolVersion(), version, accepted, reasonCode, reasonText);
                        SetProtocolVersion(version[0]);
                        if (!accepted[0])
                        {
                            SendEndSession(reasonCode[0], reasonText[0]);
                        }
                        else
                        {
                            SendCommand(88);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on every 82 in either direction. Phases 7 and 9, and 6 after a refused file, fall
        /// back to 2, so a new file may start; if the session is then ready, NotifyHostClose is
        /// called.
        /// </summary>
        private void ToggleTurn()
        {
            hasTurn = !hasTurn;
            if (sessionPhase == 7)
            {
                sessionPhase = 2;
            }
            if ((sessionPhase == 6 && !acceptFile) || sessionPhase == 9)
            {
                sessionPhase = 2;
            }
            if (IsSessionReady())
            {
                NotifyHostClose();
            }
        }

        /// <summary>
        /// These checks all require protocol version 3, so a lower negotiated version turns off
        /// compression, signed receipts, signing and encryption even when the flags are set.
        /// </summary>
        private bool IsCompressionEnabled()
        {
            return compressed && protocolVersion >= 3;
        }

        private bool IsSignedReceiptRequested()
        {
            return signedReceipt && protocolVersion >= 3;
        }

        private bool IsSigningEnabled()
        {
            return (securityLevel == 2 || securityLevel == 3) && protocolVersion >= 3;
        }

        private bool IsEncryptionEnabled()
        {
            return (securityLevel == 1 || securityLevel == 3) && protocolVersion >= 3;
        }

        private bool IsSecurityEnabled()
        {
            return securityLevel != 0 && protocolVersion >= 3;
        }

        /// <summary>
        /// Forwarding makes outgoing data go out unchanged and skips receipt hashing, receipt
        /// checks and the decode switches on received data; it needs host.T() to be true.
        /// </summary>
        private bool IsForwarding()
        {
            if (host != null && host.T())
            {
                return !GetLocalPassword().Equals(GetPartnerName());
            }
            return false;
        }

        private bool IsProgressReportingEnabled()
        {
            return host != null && host.f();
        }

        /// <summary>
        /// Size of the outgoing data in kilobytes, rounded down: 5000 bytes gives 4. A failure to
        /// read the size is reported through U with 688 and yields 0 instead of aborting.
        /// </summary>
        private int GetSendSizeKilobytes()
        {
            int size;
            if (inputStream != null)
            {
                try
                {
                    size = inputStream.Zt() / 1024;
                }
                catch (Exception ex)
                {
                    U(688, "Failed to get the size of upload stream.(" + PgpException.o(ex) + ")");
                    size = 0;
                }
            }
            else
            {
                try
                {
                    size = (int)(new FileHelper(sendFilePath).k() / 1024);
                }
                catch (Exception ex)
                {
                    U(688, "Failed to get the size of sending file.(" + PgpException.o(ex) + ")");
                    size = 0;
                }
            }
            return size;
        }

        /// <summary>
        /// Fills outgoingHeader for the next Start File. Security or compression forces the
        /// declared format to 0 and changes the record size passed to OftpUtil.Q. Sizes are the
        /// floored kilobyte count plus one, so 5000 bytes and exactly 4096 bytes both give 5.
        /// Version 3 headers also carry security level, cipher suite, compression, signed-receipt
        /// flag and description.
        /// </summary>
        private void BuildStartFileHeader()
        {
            outgoingHeader.m();
            outgoingHeader.m(virtualFileName);
            outgoingHeader.P(sendTimestamp, protocolVersion);
            outgoingHeader.e(partnerName);
            outgoingHeader.G(sendFileName);
            outgoingHeader.P(IsSecurityEnabled() || IsCompressionEnabled() ? 0 : recordFormat);
            outgoingHeader.l(OftpUtil.Q(recordFormat, IsCompressionEnabled() || IsSecurityEnabled(), maxRecordSize));
            if (sendingFileDateTime.Length > 0)
            {
                outgoingHeader.D(sendingFileDateTime, protocolVersion);
            }
            if (protocolVersion != 3)
            {
                outgoingHeader.B(GetSendSizeKilobytes() + 1);
                outgoingHeader.c(restartPosition);
            }
            else
            {
                outgoingHeader.B(GetSendSizeKilobytes() + 1);
                outgoingHeader.r(GetSendSizeKilobytes() + 1);
                outgoingHeader.c(restartPosition);
                outgoingHeader.k(securityLevel);
                if (IsSecurityEnabled() || IsSignedReceiptRequested())
                {
                    // Cipher suite code is 2*hash + 1 + cipher: 3DES with SHA1, SHA256 or SHA512
                    // gives 1, 3 or 5, and AES gives 2, 4 or 6; for example AES (1) with SHA256
                    // (1) gives 4.
                    switch (encryptionAlgorithm)
                    {
                        case 0:
                            if (receiptHashAlgorithm == 0)
                            {
                                outgoingHeader.Q(1);
                            }
                            else if (receiptHashAlgorithm == 1)
                            {
                                outgoingHeader.Q(3);
                            }
                            else if (receiptHashAlgorithm == 2)
                            {
                                outgoingHeader.Q(5);
                            }
                            else
                            {
                                throw new PgpException(682, "Invalid receipt hash algorithm.");
                            }
                            break;
                        case 1:
                            if (receiptHashAlgorithm == 0)
                            {
                                outgoingHeader.Q(2);
                            }
                            else if (receiptHashAlgorithm == 1)
                            {
                                outgoingHeader.Q(4);
                            }
                            else if (receiptHashAlgorithm == 2)
                            {
                                outgoingHeader.Q(6);
                            }
                            else
                            {
                                throw new PgpException(682, "Invalid receipt hash algorithm.");
                            }
                            break;
                    }
                }
                else
                {
                    outgoingHeader.Q(0);
                }
                outgoingHeader.i(IsCompressionEnabled() ? 1 : 0);
                if (IsSecurityEnabled() || IsCompressionEnabled())
                {
                    outgoingHeader.z(1);
                }
                else
                {
                    outgoingHeader.z(0);
                }
                outgoingHeader.v(IsSignedReceiptRequested() ? "Y" : "N");
                outgoingHeader.h(fileDescription);
            }
        }

        /// <summary>
        /// Every outgoing packet goes through here, so TrackPacket's phase and turn tracking covers
        /// what this side sends as well as what it receives.
        /// </summary>
        private void SendPacket(PacketWriter writer)
        {
            writer.h();
            bd(writer.m(), 1);
            TrackPacket(1, writer.m());
        }

        /// <summary>
        /// When forwarding, the source is sent unchanged; otherwise the pipeline runs without
        /// saving, which leaves the temp file path in tempSourcePath.
        /// </summary>
        private ByteStream PrepareOutgoingStream(ByteStream source)
        {
            if (IsForwarding())
            {
                return source;
            }
            return EncodeStream(source, "", false);
        }

        /// <summary>
        /// Chains up to three steps, always sign, then compress, then encrypt, each writing a temp
        /// file named tempBase plus .signed, .compressed or .encrypted. After each step the input
        /// is closed, the previous temp file is deleted and the new one is opened as the source.
        /// With saveResult, the final file is moved beside the original as fileName.processed and
        /// null is returned. Otherwise the open final stream is returned and its path kept.
        /// </summary>
        private ByteStream EncodeStream(ByteStream source, string fileName, bool saveResult)
        {
            string tempBase = "";
            string currentTemp = "";
            if (IsSecurityEnabled() || IsCompressionEnabled())
            {
                // tempBase is only computed when at least one step will write a temp file.
                tempBase = OftpUtil.k(tempDirectory, fileName, ekt);
            }
            // Perform signing first.
            if (IsSigningEnabled())
            {
                if (ResolveAddress(3) == null)
                {
                    throw new PgpException(686, "No certificate was specified.");
                }
                FileOutputStream signedOutput = new FileOutputStream(tempBase + ".signed");
                HeaderReader signer = new HeaderReader(new CmsCallback(this), new object());
                signer.XF(GetHashAlgorithmName(fileHashAlgorithm));
                signer.Xy(false);
                signer.Sx("IncludeHeaders=false");
                signer.Sx("IncludeInternalHeaders=false");
                signer.i(false);
                signer.e(ResolveAddress(3));
                signer.X(source);
                signer.y(signedOutput);
                signer.v();
                source.ZA();
                signedOutput.ZA();
                // Delete previous temp source files.
                if (currentTemp.Length > 0)
                {
                    new FileHelper(currentTemp).u();
                }
                currentTemp = tempBase + ".signed";
                source = new FileByteStream(currentTemp);
            }
            if (IsCompressionEnabled())
            {
                ByteStream compressedOutput = new FileOutputStream(tempBase + ".compressed");
                // The compressing wrapper is read in 64 KB blocks until Cq returns 0, and each
                // block is copied into the .compressed file.
                source = new CompressingStream(source, "", null);
                byte[] buffer = new byte[65536];
                int count;
                while ((count = source.Cq(buffer, 0, buffer.Length)) > 0)
                {
                    compressedOutput.CK(buffer, 0, count);
                }
                source.ZA();
                compressedOutput.ZA();
                // Delete previous temp source files.
                if (currentTemp.Length > 0)
                {
                    new FileHelper(currentTemp).u();
                }
                currentTemp = tempBase + ".compressed";
                source = new FileByteStream(currentTemp);
            }
            if (IsEncryptionEnabled())
            {
                // Encrypt data.
                if (encryptionCertificate == null && partnerEncryptionCertificate == null)
                {
                    throw new PgpException(685, "No certificate was specified.");
                }
                FileOutputStream encryptedOutput = new FileOutputStream(tempBase + ".encrypted");
                HeaderReader encryptor = new HeaderReader(new CmsCallback(this), new object());
                encryptor.Xy(false);
                encryptor.Sx("IncludeHeaders=false");
                encryptor.Sx("IncludeInternalHeaders=false");
                encryptor.X(source);
                encryptor.y(encryptedOutput);
                // Both the local and the partner certificates are added as recipients when set.
                if (encryptionCertificate != null)
                {
                    encryptor.vB().Add(encryptionCertificate);
                }
                if (partnerEncryptionCertificate != null)
                {
                    encryptor.vB().Add(partnerEncryptionCertificate);
                }
                switch (encryptionAlgorithm)
                {
                    case 0:
                        encryptor.o("3DES");
                        break;
                    case 1:
                        encryptor.o("AESCBC256");
                        break;
                }
                encryptor.B();
                source.ZA();
                encryptedOutput.ZA();
                // Delete previous temp source files.
                if (currentTemp.Length > 0)
                {
                    new FileHelper(currentTemp).u();
                }
                currentTemp = tempBase + ".encrypted";
                source = new FileByteStream(currentTemp);
            }
            // Move the result beside the original file unless it is the outgoing
            // data sent to the other side.
            if (saveResult)
            {
                source.ZA();
                FileHelper result = new FileHelper(currentTemp);
                EdiHashLookup.h(currentTemp, Path.Combine(result.i(), fileName + ".processed"));
                processedFilePath = new FileHelper(Path.Combine(result.i(), fileName + ".processed")).Vc();
                source = null;
            }
            else
            {
                // Needed so we know where the temp source files we need to delete
                // are located.
                tempSourcePath = currentTemp;
            }
            return source;
        }

        /// <summary>
        /// Sends the current file as data packets. The source is inputStream, else inputData, else
        /// the file at sendFilePath. After PrepareOutgoingStream it is read one buffer at a time
        /// and cut into records, each with a header byte from BuildRecordHeader. Full packets are
        /// sent and reported, and the remainder is flushed at the end. SendFileRecord and an End
        /// File (84) then follow. Any error becomes PgpException 679.
        /// </summary>
        private void TransmitFile()
        {
            bytesSent = 0L;
            string timestamp = GetSendTimestamp();
            SendFileListing(1, new string[] { sendFilePath }, virtualFileName, timestamp, outgoingHeader.l(), outgoingHeader.P());
            ByteStream source = inputStream;
            try
            {
                if (source == null && inputData != null)
                {
                    source = new MemoryInputStream(inputData);
                }
                else if (source == null && inputData == null)
                {
                    source = new FileByteStream(sendFilePath);
                }
                // With a signed receipt (and no forwarding), outgoingHeader.tl() is called before
                // the data, tG() gets each record's bytes, and tB() runs in finally.
                if (IsSignedReceiptRequested() && !IsForwarding())
                {
                    outgoingHeader.tl();
                }
                // Cleared before encoding, so an empty value afterwards means no temp file was
                // made and sendFilePath is reported instead.
                tempSourcePath = "";
                source = PrepareOutgoingStream(source);
                string reportedPath = tempSourcePath.Length > 0 ? tempSourcePath : sendFilePath;
                bytesSent = recordCount = 0;
                // A positive size from OftpUtil.Q makes each buffer read one record. A size of 0
                // falls back to 4096-byte reads, where the end-of-record bit is set only on a
                // read's last chunk when tracker.Q() is false.
                int recordSize = OftpUtil.Q(recordFormat, IsCompressionEnabled() || IsSecurityEnabled(), maxRecordSize);
                byte[] buffer = recordSize > 0 ? new byte[recordSize] : new byte[4096];
                ReadTracker tracker = new ReadTracker(source);
                source = tracker;
                PacketWriter writer = new PacketWriter(true);
                writer.G("D");
                while (true)
                {
                    int bytesRead = source.Lt(buffer);
                    if (bytesRead < 0)
                    {
                        break;
                    }
                    int offset = 0;
                    int maxPacketSize = localSettings.P();
                    bytesSent += bytesRead;
                    while (offset < bytesRead)
                    {
                        if (!interruptPending)
                        {
                            SendCommand(84);
                            return;
                        }
                        // Records hold at most 63 bytes because the length sits in the low six
                        // bits of the header byte. A 100-byte read becomes chunks of 63 and 37,
                        // and with a non-zero recordSize only the 37-byte chunk gets the
                        // end-of-record bit.
                        int chunk = Math.Min(63, bytesRead - offset);
                        chunk = Math.Min(chunk, maxPacketSize - (writer.e() + 1));
                        bool endOfRecord = recordSize != 0 && offset + chunk >= bytesRead;
                        if (endOfRecord)
                        {
                            recordCount++;
                        }
                        if (recordSize == 0)
                        {
                            endOfRecord = offset + chunk >= bytesRead && !tracker.Q();
                        }
                        // Write the record header byte.
                        writer.v(BuildRecordHeader(endOfRecord, false, chunk));
                        if (IsSignedReceiptRequested() && !IsForwarding())
                        {
                            outgoingHeader.tG(ArrayUtilities.Q(buffer, offset, chunk));
                        }
                        writer.m(buffer, offset, chunk);
                        offset += chunk;
                        // Check to see if we can send a data packet.
                        if (writer.e() >= maxPacketSize)
                        {
                            lock (ekt)
                            {
                                SendPacket(writer);
                            }
                            // The progress reported is bytesSent minus the part of this read not
                            // yet written: after a 4096-byte read with 2000 bytes written, it is
                            // bytesSent - 2096.
                            int remaining = bytesRead - offset;
                            // Report number of bytes from the source data that were written.
                            SendFileData(1, reportedPath, virtualFileName, timestamp, outgoingHeader.l(), outgoingHeader.P(), bytesSent - remaining, ByteDefaults.ekh);
                            writer = new PacketWriter(true);
                            writer.G("D");
                        }
                    }
                }
                // Send any data that is left over.
                if (writer.e() > 1)
                {
                    SendPacket(writer);
                    SendFileData(1, reportedPath, virtualFileName, timestamp, outgoingHeader.l(), outgoingHeader.P(), bytesSent, ByteDefaults.ekh);
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(679, "Error sending files specified: " + PgpException.o(ex));
            }
            finally
            {
                if (source != null && host.tb())
                {
                    try
                    {
                        source.ZA();
                        if (((ByteDefaults)this).P(tempSourcePath) > 0)
                        {
                            new FileHelper(tempSourcePath).u();
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
                if (IsSignedReceiptRequested() && !IsForwarding())
                {
                    outgoingHeader.tB();
                }
            }
            // End of file.
            SendFileRecord(1, sendFilePath, virtualFileName, timestamp, outgoingHeader.l(), outgoingHeader.P(), 0, "", bytesSent, outgoingHeader.k(), new bool[] { true });
            // The End File packet carries recordCount and bytesSent as totals for the whole file.
            SendCommand(84);
        }

        /// <summary>
        /// Packs one header byte: bit 7 marks end of record, bit 6 compression, and the low six
        /// bits the length. End of record with 40 bytes gives 128 + 40 = 168; lengths over 63 are
        /// masked, so 64 would become 0.
        /// </summary>
        private byte BuildRecordHeader(bool endOfRecord, bool compressedRecord, int length)
        {
            int header = 0;
            header += endOfRecord ? 128 : 0;
            header += compressedRecord ? 64 : 0;
            header += length & 63;
            return (byte)header;
        }

        /// <summary>
        /// Fills the shared errorRecord with the reason and text, writes it in the layout for
        /// protocolVersion, and sends it.
        /// </summary>
        private void SendEndSession(int reason, string text)
        {
            PacketWriter writer = new PacketWriter(true);
            errorRecord.i(reason);
            errorRecord.T(text);
            errorRecord.a(writer, protocolVersion);
            SendPacket(writer);
            errorRecord.i();
        }

        /// <summary>
        /// Builds and sends the packet for one command byte; most write a single letter, such as R
        /// for 82, T for 84 or P for 80, followed by fixed-width fields whose widths depend on
        /// protocolVersion. A command without a case goes out with nothing written. Failures inside
        /// the try become PgpException 678.
        /// </summary>
        private void SendCommand(int command)
        {
            // The negative response 78 is refused for versions below 2 with error 688, before
            // anything is built.
            if (command == 78 && protocolVersion < 2)
            {
                throw new PgpException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
            }
            PacketWriter writer = new PacketWriter(true);
            try
            {
                switch (command)
                {
                    // Sent by OnSessionStarted and by command 5.
                    case 22:
                        writer.G("IODETTE FTP READY ");
                        writer.e(ByteDefaults.i);
                        writer.h();
                        break;
                    case 88:
                        localSettings.w(writer);
                        break;
                    case 72:
                        outgoingHeader.j(writer, protocolVersion);
                        break;
                    case 82:
                        writer.G("R");
                        break;
                    case 67:
                        writer.G("C");
                        writer.e("", 2, "Reserved");
                        break;
                    // The zero field is 17 digits wide for version 3 and 9 digits otherwise.
                    case 50:
                        if (protocolVersion == 3)
                        {
                            writer.G("2");
                            writer.G(0L, 17, "");
                        }
                        else
                        {
                            writer.G("2");
                            writer.G(0L, 9, "");
                        }
                        break;
                    // 51 carries answerCode, the Y/N from answered and, for version 3, a
                    // three-digit reason length followed by answerReason, at the offsets that
                    // ProcessStartFileNegative reads (5, 7, 8 and 11).
                    case 51:
                        writer.G("3");
                        writer.G(answerCode);
                        writer.G(answered ? "Y" : "N");
                        if (protocolVersion == 3)
                        {
                            writer.G(answerReason.Length, 3, "Answer Reason Length");
                            writer.G(answerReason);
                        }
                        break;
                    case 53:
                        writer.G("5");
                        writer.G(99L, 2, "");
                        break;
                    case 52:
                        writer.G("4");
                        writer.G(acceptFile ? "Y" : "N");
                        if (!acceptFile)
                        {
                            sessionPhase = 2;
                        }
                        break;
                    // Record count and byte total are 17 digits each for version 3, and 9 and 12
                    // digits otherwise.
                    case 84:
                        if (protocolVersion == 3)
                        {
                            writer.G("T");
                            writer.G(recordCount, 17, "");
                            writer.G(bytesSent, 17, "Total Sent");
                        }
                        else
                        {
                            writer.G("T");
                            writer.G(recordCount, 9, "");
                            writer.G(bytesSent, 12, "Total Sent");
                        }
                        break;
                    case 80:
                        writer.G("P");
                        break;
                    case 70:
                        errorRecord.a(writer, protocolVersion);
                        errorRecord.i();
                        break;
                    // 69 and 78 pass the receipt certificate (role 4) only when a signed receipt
                    // is requested; the forwarding state goes to the envelope writer too.
                    case 69:
                        {
                            Certificate receiptSigner = IsSignedReceiptRequested() ? ResolveAddress(4) : null;
                            outgoingEnvelope.Q(writer, protocolVersion, receiptSigner, ekt, IsForwarding());
                        }
                        break;
                    case 78:
                        {
                            Certificate receiptSigner = IsSignedReceiptRequested() ? ResolveAddress(4) : null;
                            outgoingEnvelope.y(writer, protocolVersion, receiptSigner, ekt, IsForwarding());
                        }
                        break;
                    case 74:
                        writer.G("J");
                        break;
                }
                SendPacket(writer);
            }
            catch (Exception ex)
            {
                throw new PgpException(678, "Error building packet to send: " + PgpException.o(ex));
            }
        }

        /// <summary>
        /// Responsible for cleaning up the virtual connection once the file transfers have been completed.
        /// </summary>
        private void CloseVirtualConnection()
        {
            if (IsLegacyProtocol())
            {
                ic();
            }
            base.tE();
        }

        /// <summary>
        /// Reads the peer's Start Session from offset 4 and adopts its version, credentials and
        /// some options. A credit count above 999 is rejected as a protocol error; otherwise it
        /// becomes the credit window, so a peer sending 10 makes ProcessDataBuffer send a credit
        /// after every 10 data packets.
        /// </summary>
        private void ProcessStartSession()
        {
            remoteSettings.j(packet, 4);
            SetProtocolVersion(remoteSettings.B());
            remoteSsid = remoteSettings.e();
            remotePassword = remoteSettings.G();
            localSettings.i(remoteSettings.P());
            localSettings.D(remoteSettings.h());
            if (remoteSettings.l() > 999)
            {
                throw new PgpException(671, "OFTP protocol error.");
            }
            SetMaxCredits(remoteSettings.l());
            // Secure authentication is only available from OFTP 2.0 on.
            if (protocolVersion == 3)
            {
                SetSecureAuthentication(remoteSettings.r());
            }
        }

        /// <summary>
        /// Answers the peer's A packet: the length comes from bytes 5 and 6 and the challenge from
        /// byte 7, processed with the authentication (role 1) and extra (role 10) certificates. A
        /// failure ends the session with reason 12 and is reported through U instead of thrown; on
        /// success the result goes back in an S packet.
        /// </summary>
        private void ProcessAuthenticationChallenge()
        {
            int length = PacketWriter.m(packet[5], packet[6]);
            byte[] challenge = ArrayUtilities.Q(packet, 7, length);
            HeaderReader decryptor = new HeaderReader(new CmsCallback(this), new object());
            try
            {
                decryptor.Xk(challenge);
                decryptor.e(ResolveAddress(1));
                decryptor.B(ResolveAddress(10));
                decryptor.Sx("parseInternalHeaders=false");
                decryptor.i();
            }
            catch (Exception ex)
            {
                string message = "Authentication failed: " + PgpException.o(ex);
                SendEndSession(12, message);
                U(671, message);
                return;
            }
            PacketWriter response = new PacketWriter(true);
            response.G("S");
            response.e(decryptor.dv());
            SendPacket(response);
        }

        /// <summary>
        /// Reads an incoming Start File and adopts its format, sizes and, for version 3, security,
        /// compression and receipt options, then works out the local path. Through
        /// SendFileSubmission's arrays the host decides whether to accept, where to write and
        /// whether to overwrite. A refusal, or an existing file with overwrite off, is answered
        /// with 51; otherwise the host gets the file listing, credits restart and 50 is sent.
        /// </summary>
        private void ProcessStartFile()
        {
            receiving = true;
            fileCompleted = false;
            incomingHeader.G(packet, 4, protocolVersion);
            sendFileName = incomingHeader.P();
            partnerName = incomingHeader.l();
            recordFormat = incomingHeader.Q();
            // Only formats 2 and 3 reset recordCount, matching the per-record counting in
            // ProcessDataBuffer.
            if (recordFormat == 2 || recordFormat == 3)
            {
                recordCount = 0;
            }
            maxRecordSize = incomingHeader.i();
            if (protocolVersion == 3)
            {
                restartPosition = incomingHeader.z();
                securityLevel = incomingHeader.tm();
                compressed = incomingHeader.th() == 1;
                signedReceipt = ArrayUtilities.VQ(incomingHeader.r(), "Y");
                fileDescription = incomingHeader.B();
            }
            else
            {
                restartPosition = incomingHeader.z();
            }
            // With no download directory, the path is left for the host to set. Otherwise the name
            // from incomingHeader.te is joined to it, and a result whose full path lies outside
            // the directory is rejected with 679.
            if (downloadDirectory.Length <= 0)
            {
                localFiles[0] = "";
            }
            else
            {
                string localPath = Path.Combine(downloadDirectory, incomingHeader.te(requestedPath));
                if (!IsWithinDirectory(downloadDirectory, localPath))
                {
                    throw new PgpException(679, "Invalid virtual file name: " + incomingHeader.e());
                }
                localFiles[0] = localPath;
            }
            bool[] accept = { true };
            // Starts from the current overwrite setting; the host's answer is kept in overwrite
            // for the following writes.
            bool[] overwriteFile = { overwrite };
            int[] reasonCode = new int[1];
            string[] reasonText = { "" };
            SendFileSubmission(incomingHeader.e(), incomingHeader.tm(host.k()), incomingHeader.l(), incomingHeader.P(), accept, localFiles, overwriteFile, reasonCode, reasonText);
            if (IsSignedReceiptRequested() && !IsForwarding())
            {
                incomingHeader.tl();
            }
            overwrite = overwriteFile[0];
            answerCode = "";
            if (!accept[0])
            {
                // The host's numeric reason is turned into a code by OftpUtil.w, and a missing
                // text is filled in by OftpUtil.o.
                answerCode = OftpUtil.w(reasonCode[0]);
                answerReason = reasonText[0];
                if (answerReason == null || answerReason.Length == 0)
                {
                    answerReason = OftpUtil.o(answerCode);
                }
            }
            else if (destinationStream != null)
            {
                // With a destination stream no local file is used, so the path is cleared and the
                // existence check is skipped.
                localFiles[0] = "";
            }
            else if (!overwriteFile[0] && new FileHelper(localFiles[0]).Q())
            {
                // Refuses with code 13 when the file exists and overwrite is off;
                // ProcessStartFileNegative uses the same wording for 13.
                answerCode = "13";
                answerReason = "File exists and overwrite is set to false.";
            }
            if (answerCode.Length > 0)
            {
                SendCommand(51);
            }
            else
            {
                SendFileListing(0, localFiles, incomingHeader.e(), incomingHeader.tm(host.k()), incomingHeader.l(), incomingHeader.P());
                // Reset to 0 for start/resume of transfer.
                creditCounter = 0;
                SendCommand(50);
            }
        }

        /// <summary>
        /// Compares full paths without regard to case. Adding a separator to the base stops a
        /// sibling with the same prefix from matching: for base C:\in, C:\in\a.txt matches, but
        /// C:\inbox\a.txt and C:\in\..\x.txt do not.
        /// </summary>
        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns a 51 packet into an exception. The reason is at bytes 5-6, and the Y/N at 7 sets
        /// cancelRequested when it is y; version 3 adds a three-digit text length at 8-10 and text
        /// from 11. With text, the message is reason: text; otherwise OftpUtil.i supplies it, with
        /// its own wording for 13. Every path throws, and non-digit fields make int.Parse throw
        /// FormatException.
        /// </summary>
        private void ProcessStartFileNegative()
        {
            int reason = int.Parse(ArrayUtilities.l(packet, 5, 2));
            string retry = ArrayUtilities.l(packet, 7, 1);
            if (ArrayUtilities.VQ(retry, "y"))
            {
                cancelRequested = true;
            }
            if (protocolVersion == 3)
            {
                int textLength = int.Parse(ArrayUtilities.l(packet, 8, 3));
                if (textLength > 0)
                {
                    string text = ArrayUtilities.l(packet, 11, textLength);
                    throw new PgpException(671, reason + ": " + text);
                }
            }
            string message = OftpUtil.i(reason);
            if (reason == 13)
            {
                message = "File exists and overwrite is set to false.";
            }
            throw new PgpException(671, message);
        }

        /// <summary>
        /// Reads the Y/N at byte 5 of the 52 answer. Y, or a true host.m(), hands the turn over
        /// with an 82; otherwise the phase returns to 2 so another file can be sent.
        /// </summary>
        private void ProcessEndFileAnswer()
        {
            string changeDirection = ArrayUtilities.l(packet, 5, 1);
            bool forceChange = host != null && host.m();
            if (changeDirection.Equals("Y") || forceChange)
            {
                SendCommand(82);
            }
            else
            {
                sessionPhase = 2;
            }
        }

        /// <summary>
        /// Reads an End-to-End Response, records partner and file names and reports it to the host,
        /// which may return a local path in files[0]. When ArrayUtilities.LX(files[0]) is not empty
        /// and forwarding is off, it is compared with the envelope's value and the signed data is
        /// checked against receiptCertificate. Failures are reported through U with 682 or 683
        /// instead of thrown.
        /// </summary>
        private void ProcessEndToEndResponse()
        {
            incomingEnvelope.G(packet, 4, protocolVersion);
            SetPartnerName(incomingEnvelope.X());
            SetSendFileName(incomingEnvelope.B());
            string[] files = { incomingEnvelope.o() };
            SendFileEnvelope(incomingEnvelope.T(), incomingEnvelope.a(host.k()), incomingEnvelope.X(), incomingEnvelope.B(), incomingEnvelope.f(), incomingEnvelope.Q(), incomingEnvelope.k(), files, incomingEnvelope.e(), 0);
            byte[] expectedHash = ArrayUtilities.LX(files[0]);
            byte[] signedData = incomingEnvelope.a();
            if (expectedHash.Length > 0 && !IsForwarding())
            {
                if (!ResultBuffer.k(expectedHash, incomingEnvelope.m()))
                {
                    U(682, "Invalid hash.");
                }
                try
                {
                    HeaderReader verifier = new HeaderReader(new CmsCallback(this), new object());
                    verifier.Xy(false);
                    verifier.Xk(signedData);
                    verifier.Q(receiptCertificate);
                    verifier.Sx("parseInternalHeaders=false");
                    verifier.a();
                }
                catch (Exception ex)
                {
                    U(683, PgpException.o(ex));
                }
            }
        }

        /// <summary>
        /// Same as ProcessEndToEndResponse, using the negative parse; unless forwarding, it then
        /// reports the envelope's reason code as error 671 with OftpUtil.B's text.
        /// </summary>
        private void ProcessNegativeEndToEndResponse()
        {
            incomingEnvelope.u(packet, 4, protocolVersion);
            SetPartnerName(incomingEnvelope.X());
            SetSendFileName(incomingEnvelope.B());
            string[] files = { incomingEnvelope.o() };
            SendFileEnvelope(incomingEnvelope.T(), incomingEnvelope.a(host.k()), incomingEnvelope.X(), incomingEnvelope.B(), incomingEnvelope.f(), incomingEnvelope.Q(), incomingEnvelope.k(), files, incomingEnvelope.e(), 0);
            byte[] expectedHash = ArrayUtilities.LX(files[0]);
            byte[] signedData = incomingEnvelope.a();
            if (expectedHash.Length > 0 && !IsForwarding())
            {
                if (!ResultBuffer.k(expectedHash, incomingEnvelope.m()))
                {
                    U(682, "Invalid hash.");
                }
                try
                {
                    HeaderReader verifier = new HeaderReader(new CmsCallback(this), new object());
                    verifier.Xy(false);
                    verifier.Xk(signedData);
                    verifier.Q(receiptCertificate);
                    verifier.Sx("parseInternalHeaders=false");
                    verifier.a();
                }
                catch (Exception ex)
                {
                    U(683, PgpException.o(ex));
                }
            }
            if (!IsForwarding())
            {
                string message = OftpUtil.B(incomingEnvelope.Q());
                U(671, message);
            }
        }

        /// <summary>
        /// Builds a message from the two-digit reason at bytes 5-6. For version 3 packets longer
        /// than 10 bytes, it appends the peer's text (three-digit length at 7, text from 10) in
        /// parentheses, so reason 9 with text idle gives Timeout. (idle). Reasons 3, 4 and 9 use
        /// codes 675, 677 and 201, and the other listed reasons 671; unknown reasons report
        /// nothing. inSession is cleared in every case.
        /// </summary>
        private void ProcessEndSession()
        {
            int reason = int.Parse(ArrayUtilities.l(packet, 5, 2));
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
            if (protocolVersion == 3 && packet.Length > 10)
            {
                int textLength = int.Parse(ArrayUtilities.l(packet, 7, 3));
                string text = ArrayUtilities.l(packet, 10, textLength);
                if (text.Length > 0)
                {
                    message = message + " (" + text + ")";
                }
            }
            switch (reason)
            {
                case 3:
                    U(675, message);
                    break;
                case 4:
                    U(677, message);
                    break;
                case 9:
                    U(201, message);
                    break;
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
                    U(671, message);
                    break;
            }
            inSession = false;
        }

        /// <summary>
        /// The message is [EFNA:reason] plus OftpUtil.X's text, for example [EFNA:5] and the text
        /// for 5, with any version 3 text in parentheses; it is reported as 671 and ends the
        /// virtual session.
        /// </summary>
        private void ProcessEndFileNegative()
        {
            int reason = int.Parse(ArrayUtilities.l(packet, 5, 2));
            string message = "[EFNA:" + reason + "] ";
            message += OftpUtil.X(reason);
            if (protocolVersion == 3 && packet.Length > 10)
            {
                int textLength = int.Parse(ArrayUtilities.l(packet, 7, 3));
                string text = ArrayUtilities.l(packet, 10, textLength);
                if (text.Length > 0)
                {
                    message = message + " (" + text + ")";
                }
            }
            U(671, message);
            inSession = false;
        }

        /// <summary>
        /// Low six bits of a record header byte: 168 (end of record, 40 bytes) gives 40.
        /// </summary>
        private static int GetRecordLength(byte[] header)
        {
            return header[0] & 63;
        }

        /// <summary>
        /// Unpacks a data packet from offset 5: it reads a header byte, takes that many bytes as
        /// one record, feeds them to the receipt hashing when requested and passes them to
        /// WriteReceivedData. If receiving has been cleared, the file is finished instead. Each
        /// packet counts as one credit, and when creditCounter reaches GetMaxCredits a C packet is
        /// sent and the count restarts.
        /// </summary>
        private void ProcessDataBuffer()
        {
            if (!receiving)
            {
                if (!fileCompleted)
                {
                    FinishReceivedFile();
                }
                return;
            }
            if (outputStream == null && destinationStream == null)
            {
                // Refuses to write over an existing local file unless overwrite is on; checked
                // only while no output is open.
                if (!overwrite && localFiles[0].Length > 0 && new FileHelper(localFiles[0]).Q())
                {
                    throw new PgpException(681, "Local file exists and overwrite is set to false.");
                }
            }
            creditCounter++;
            int offset = 5;
            // With records of 63 and 10 bytes: header at 5, data 6-68, header at 69, data 70-79,
            // ending at offset 80, which equals packet.Length.
            while (offset < packet.Length)
            {
                if (!receiving)
                {
                    if (!fileCompleted)
                    {
                        FinishReceivedFile();
                    }
                    return;
                }
                int length = GetRecordLength(ArrayUtilities.Q(packet, offset, 1));
                offset++;
                if (IsSignedReceiptRequested() && !IsForwarding())
                {
                    incomingHeader.tG(ArrayUtilities.Q(packet, offset, length));
                }
                // Write incoming data bytes.
                WriteReceivedData(packet, offset, length);
                offset += length;
                if (!IsSecurityEnabled() && !IsCompressionEnabled() && (recordFormat == 2 || recordFormat == 3))
                {
                    recordCount++;
                }
            }
            // With progress reporting on, the host gets one report per packet without data;
            // otherwise WriteReceivedData reports each record with its bytes.
            if (IsProgressReportingEnabled())
            {
                SendFileData(0, localFiles[0], incomingHeader.e(), incomingHeader.tm(host.k()), incomingHeader.l(), incomingHeader.P(), bytesReceived, ByteDefaults.ekh);
            }
            if (creditCounter >= GetMaxCredits())
            {
                try
                {
                    PacketWriter credit = new PacketWriter(true);
                    credit.G("C");
                    credit.e("", 2, "Reserved");
                    SendPacket(credit);
                    // Reset to 0 for next group of records.
                    creditCounter = 0;
                }
                catch (Exception ex)
                {
                    throw new PgpException(678, "Error sending packet: " + PgpException.o(ex));
                }
            }
        }

        /// <summary>
        /// Ends a received file. It ends the receipt hashing and closes the output, closing the
        /// destination stream only when emn holds. When a temp receive file exists, it is decoded
        /// into localFiles[0]. The host then gets SendFileRecord and may reject the file through
        /// accepted[0], which sets acceptFile for the 52 answer and the later End-to-End Response.
        /// Close or decode errors are reported and rethrown as 679.
        /// </summary>
        private void FinishReceivedFile()
        {
            if (IsSignedReceiptRequested() && !IsForwarding())
            {
                incomingHeader.tB();
            }
            try
            {
                if (outputStream != null)
                {
                    outputStream.ZA();
                }
                else if (destinationStream != null && emn)
                {
                    destinationStream.ZA();
                }
                outputStream = null;
                if (tempReceivePath.Length > 0)
                {
                    DecodeFile(localFiles[0], tempReceivePath);
                }
            }
            catch (Exception ex)
            {
                U(679, "Error closing file: " + PgpException.o(ex));
                throw new PgpException(679, "Error closing file: " + PgpException.o(ex));
            }
            acceptFile = true;
            bool[] accepted = { acceptFile };
            SendFileRecord(0, localFiles[0], incomingHeader.e(), incomingHeader.tm(host.k()), incomingHeader.l(), incomingHeader.P(), outgoingEnvelope.Q(), outgoingEnvelope.k(), bytesReceived, incomingHeader.k(), accepted);
            acceptFile = accepted[0];
            if (incomingHeader.tr() && incomingHeader.l().Equals(localSettings.e()))
            {
                SendRestartOffset(localFiles[0], incomingHeader.tc());
            }
            fileCompleted = true;
            inSession = false;
            EdiHashLookup.k(ekt);
        }

        /// <summary>
        /// Undoes the outgoing pipeline in reverse order: decrypt, decompress, verify, each writing
        /// a tempDirectory file named fileName plus .decrypted, .decompressed or .verified. A
        /// successful step deletes its input and makes its output the source. A failure sets the
        /// envelope reason (33, 32 or 31), reports it and skips the later steps, and finally passes
        /// an unused output path to OftpUtil.r. On success the last file is moved to fileName.
        /// </summary>
        private string DecodeFile(string fileName, string sourcePath)
        {
            FileByteStream input = null;
            FileOutputStream output = null;
            bool failed = false;
            string decryptedPath = "";
            string decompressedPath = "";
            string verifiedPath = "";
            try
            {
                if (IsEncryptionEnabled())
                {
                    try
                    {
                        decryptedPath = OftpUtil.k(tempDirectory, fileName + ".decrypted", ekt);
                        HeaderReader decryptor = new HeaderReader(new CmsCallback(this), new object());
                        decryptor.e(ResolveAddress(2));
                        decryptor.B(ResolveAddress(10));
                        decryptor.Sx("parseInternalHeaders=false");
                        decryptor.Xi(sourcePath);
                        decryptor.Xo(decryptedPath);
                        decryptor.i();
                        new FileHelper(sourcePath).u();
                        sourcePath = decryptedPath;
                    }
                    catch (Exception ex)
                    {
                        outgoingEnvelope.P(33);
                        outgoingEnvelope.c(OftpUtil.B(33));
                        U(671, 33 + ":" + OftpUtil.B(33) + " (" + PgpException.o(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        if (!sourcePath.Equals(decryptedPath))
                        {
                            OftpUtil.r(decryptedPath);
                        }
                    }
                }
                if (!failed && IsCompressionEnabled())
                {
                    try
                    {
                        decompressedPath = OftpUtil.k(tempDirectory, fileName + ".decompressed", ekt);
                        input = new FileByteStream(sourcePath);
                        output = new FileOutputStream(decompressedPath);
                        ChunkSink decompressor = new ChunkSink((IRecipientSink)null, ekt, output);
                        decompressor.SY(HH());
                        decompressor.D(false);
                        decompressor.G(false);
                        decompressor.e(false);
                        decompressor.T("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
                        input.ZA();
                        input = null;
                        output.ZA();
                        output = null;
                        new FileHelper(sourcePath).u();
                        sourcePath = decompressedPath;
                    }
                    catch (Exception ex)
                    {
                        outgoingEnvelope.P(32);
                        outgoingEnvelope.c(OftpUtil.B(32));
                        U(671, 32 + ":" + OftpUtil.B(32) + " (" + PgpException.o(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        if (input != null)
                        {
                            try
                            {
                                input.ZA();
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
                                output.ZA();
                                output = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!sourcePath.Equals(decompressedPath))
                        {
                            OftpUtil.r(decompressedPath);
                        }
                    }
                }
                if (!failed && IsSigningEnabled())
                {
                    try
                    {
                        verifiedPath = OftpUtil.k(tempDirectory, fileName + ".verified", ekt);
                        input = new FileByteStream(sourcePath);
                        output = new FileOutputStream(verifiedPath);
                        HeaderReader verifier = new HeaderReader(new CmsCallback(this), new object());
                        if (partnerVerifyCertificate != null)
                        {
                            verifier.s().Add(partnerVerifyCertificate);
                        }
                        if (verifyCertificate != null)
                        {
                            verifier.s().Add(verifyCertificate);
                        }
                        verifier.X(input);
                        verifier.y(output);
                        verifier.Sx("parseInternalHeaders=false");
                        verifier.a();
                        input.ZA();
                        input = null;
                        output.ZA();
                        output = null;
                        new FileHelper(sourcePath).u();
                        sourcePath = verifiedPath;
                    }
                    catch (Exception ex)
                    {
                        outgoingEnvelope.P(31);
                        outgoingEnvelope.c(OftpUtil.B(31));
                        U(671, 31 + ":" + OftpUtil.B(31) + " (" + PgpException.o(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        if (input != null)
                        {
                            try
                            {
                                input.ZA();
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
                                output.ZA();
                                output = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!sourcePath.Equals(verifiedPath))
                        {
                            OftpUtil.r(verifiedPath);
                        }
                    }
                }
                // Without security or compression no step ran and nothing is moved. After a
                // failure, the remaining file is deleted only when host.c() holds; after success,
                // an existing fileName is deleted first when overwrite is on.
                if (IsSecurityEnabled() || IsCompressionEnabled())
                {
                    if (failed)
                    {
                        if (host.c())
                        {
                            new FileHelper(sourcePath).u();
                        }
                    }
                    else
                    {
                        // Delete the previous result file if we want to overwrite.
                        if (overwrite)
                        {
                            new FileHelper(fileName).u();
                        }
                        // Move the pipeline successful result into the user's spot.
                        if (!EdiHashLookup.h(sourcePath, fileName))
                        {
                            string message = "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + fileName + "'.";
                            U(679, message);
                            throw new PgpException(679, message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                U(679, "Error processing file: " + PgpException.o(ex));
                throw new PgpException(679, "Error processing file: " + PgpException.o(ex));
            }
            return fileName;
        }

        /// <summary>
        /// Writes one record of incoming data, opening the output on first use. With a destination
        /// stream it builds a ChunkSink whose D, N and G switches follow encryption, compression
        /// and signing (all off when forwarding), using the certificates for roles 2 and 10.
        /// Otherwise it opens localFiles[0], or a .tmp file in tempDirectory when the data will
        /// need decoding.
        /// </summary>
        private void WriteReceivedData(byte[] data, int offset, int count)
        {
            try
            {
                if (outputStream == null && destinationStream != null)
                {
                    ChunkSink sink = new ChunkSink(new CmsCallback(this), ekt, destinationStream);
                    sink.SY(HH());
                    sink.D(!IsForwarding() && IsEncryptionEnabled());
                    sink.N(!IsForwarding() && IsCompressionEnabled());
                    sink.G(!IsForwarding() && IsSigningEnabled());
                    sink.i(ResolveAddress(2));
                    sink.j(ResolveAddress(10));
                    if (partnerVerifyCertificate != null)
                    {
                        sink.ty(partnerVerifyCertificate);
                    }
                    if (verifyCertificate != null)
                    {
                        sink.ty(verifyCertificate);
                    }
                    sink.e(false);
                    outputStream = new ChunkWriter(sink, emn);
                }
                // bytesReceived is reset only when a local file is opened. When there is neither a
                // destination stream nor a local path, outputStream stays null and the record is
                // not written.
                if (outputStream == null && localFiles[0].Length > 0)
                {
                    bytesReceived = 0L;
                    string targetPath = localFiles[0];
                    if ((IsSecurityEnabled() || IsCompressionEnabled()) && !IsForwarding())
                    {
                        targetPath = OftpUtil.k(tempDirectory, targetPath + ".tmp", ekt);
                        tempReceivePath = targetPath;
                    }
                    else
                    {
                        tempReceivePath = "";
                    }
                    outputStream = new FileOutputStream(targetPath);
                }
                bytesReceived += count;
                string reportedPath = tempReceivePath.Length > 0 ? tempReceivePath : localFiles[0];
                if (!IsProgressReportingEnabled())
                {
                    SendFileData(0, reportedPath, incomingHeader.e(), incomingHeader.tm(host.k()), incomingHeader.l(), incomingHeader.P(), bytesReceived, ArrayUtilities.Q(data, offset, count));
                }
                if (outputStream != null)
                {
                    outputStream.CK(data, offset, count);
                }
            }
            catch (Exception ex)
            {
                U(679, "Error writing data to file: " + PgpException.o(ex));
                throw new PgpException(679, "Error writing data to file: " + PgpException.o(ex));
            }
        }

        /// <summary>
        /// Rebuilds packets from the pieces the base class delivers, passing to gk each time the
        /// number of bytes still missing. In state 0, bytes go into lengthHeader until all 4 are
        /// present. State 1 then fills the rest of packet, and once it is full the packet is
        /// tracked, dispatched and state returns to 0. Any exception goes to SE and is answered
        /// with End Session 99, and a failure of that send is ignored.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool isLast)
        {
            try
            {
                switch (readState)
                {
                    case 0:
                        ArrayCopier.m(data, 0, lengthHeader, headerOffset, data.Length);
                        headerOffset += data.Length;
                        if (headerOffset < lengthHeader.Length)
                        {
                            gk(lengthHeader.Length - headerOffset);
                        }
                        else
                        {
                            // The length from header bytes 1-3 counts the whole packet including
                            // those 4 bytes: 4 means an empty packet and the header is reset,
                            // while 9 allocates 9 bytes, copies the header into 0-3 and passes 5
                            // to gk.
                            int packetLength = ArrayUtilities.X(lengthHeader, 1, 3);
                            if (packetLength - headerOffset == 0)
                            {
                                gk(4);
                                headerOffset = 0;
                            }
                            else
                            {
                                packet = new byte[packetLength];
                                ArrayCopier.m(lengthHeader, 0, packet, 0, lengthHeader.Length);
                                gk(packetLength - headerOffset);
                                packetOffset = 4;
                                readState = 1;
                            }
                        }
                        break;
                    case 1:
                        ArrayCopier.m(data, 0, packet, packetOffset, data.Length);
                        packetOffset += data.Length;
                        if (packetOffset < packet.Length)
                        {
                            gk(packet.Length - packetOffset);
                        }
                        else
                        {
                            TrackPacket(0, packet);
                            gk(4);
                            readState = 0;
                            headerOffset = 0;
                            HandleIncomingPacket();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions that are not PgpExceptions are wrapped in one before being passed to
                // SE.
                SE(ex as PgpException ?? new PgpException(ex));
                string message = ex.Message;
                try
                {
                    SendEndSession(99, message);
                }
                catch (Exception)
                {
                }
            }
            EdiHashLookup.k(ekt);
            base.OnDataReceived(data, isLast);
        }

        /// <summary>
        /// Closes whatever output is open when the transfer ends and deletes any temp receive file.
        /// Close errors are rethrown only when code is 0, and the base handler runs in every case.
        /// </summary>
        public override void OnTransferEnded(int code, string description)
        {
            try
            {
                try
                {
                    if (outputStream != null)
                    {
                        outputStream.ZA();
                    }
                    else if (destinationStream != null && emn)
                    {
                        destinationStream.ZA();
                    }
                    outputStream = null;
                    if (tempReceivePath.Length > 0)
                    {
                        new FileHelper(tempReceivePath).u();
                    }
                }
                catch (Exception ex)
                {
                    if (code == 0)
                    {
                        U(679, "Error closing file: " + PgpException.o(ex));
                        throw new PgpException(679, "Error closing file: " + PgpException.o(ex));
                    }
                }
            }
            finally
            {
                base.OnTransferEnded(code, description);
            }
        }

        /// <summary>
        /// Called for every packet, with direction 0 from OnDataReceived and 1 from SendPacket. It
        /// updates sessionPhase, reports refusals through U with 687, and passes the packet to the
        /// host and the log. 88 moves to phase 2 only when we send it. For an 88 when host.tp() is
        /// true, and for every packet when host.D() is true, the data goes through EscapeCodec
        /// first. An 82 flips the turn last, so ToggleTurn sees the updated phase.
        /// </summary>
        private void TrackPacket(int direction, byte[] data)
        {
            int command = data[4];
            bool incoming = direction == 0;
            switch (command)
            {
                case 73:
                    // Start Session
                    sessionPhase = 1;
                    break;
                case 88:
                    if (!incoming)
                    {
                        sessionPhase = 2;
                    }
                    break;
                case 72:
                    // Start File
                    sessionPhase = 3;
                    break;
                case 50:
                    // Ready to receive
                    sessionPhase = 4;
                    break;
                case 51:
                    // Not ready to receive.
                    sessionPhase = 9;
                    U(687, "File was not accepted by the destination.");
                    break;
                case 84:
                    // End File
                    sessionPhase = 5;
                    break;
                case 52:
                    sessionPhase = 6;
                    break;
                case 53:
                    sessionPhase = 6;
                    U(687, "File was not successfully received by the destination.");
                    break;
                case 70:
                    // End Session
                    sessionPhase = 8;
                    break;
                case 69:
                    // End-to-End Response
                    sessionPhase = 7;
                    break;
                case 78:
                    sessionPhase = 7;
                    if (incoming)
                    {
                        U(687, "The file was not processed successfully by the destination.");
                    }
                    break;
            }
            if (host.tp() && command == 88)
            {
                data = EscapeCodec.lX(data);
            }
            if (host != null && host.D())
            {
                data = EscapeCodec.lB(data);
            }
            string commandName = OftpUtil.m(command);
            SendDataStatus(direction, data, command, commandName);
            // Log level 1 writes the direction and command name; level 3 adds a dump, passed
            // through EscapeCodec.lB unless that was already done above.
            if (host != null && host.HL() >= 1)
            {
                WriteLogMessage(1, (incoming ? "Incoming [" : "Outgoing [") + command + "] " + commandName, "OFTP");
            }
            if (host != null && host.HL() >= 3)
            {
                string dump = host != null && host.D() ? ArrayUtilities.ip(data) : ArrayUtilities.ip(EscapeCodec.lB(data));
                WriteLogMessage(1, dump, "OFTP");
            }
            if (command == 82)
            {
                ToggleTurn();
            }
        }

        /// <summary>
        /// Passes 4 to gk, the header size OnDataReceived starts with, and sends the 22 ready
        /// message.
        /// </summary>
        public override void OnSessionStarted()
        {
            gk(4);
            SendCommand(22);
        }

        /// <summary>
        /// These wrappers forward events to the host with fxi first. Their array parameters let the
        /// host return answers, such as accept flags, local paths, versions and reason codes, which
        /// the callers read back after the call.
        /// </summary>
        public void NotifyHostClose()
        {
            host.Ab(fxi);
        }

        /// <summary>
        /// The host may change acceptedVersion[0]; the 88 handler applies it with
        /// SetProtocolVersion before checking accepted[0].
        /// </summary>
        public void SendAuthentication(string ssid, string password, int version, int[] acceptedVersion, bool[] accepted, int[] reasonCode, string[] reasonText)
        {
            host.a(fxi, ssid, password, version, acceptedVersion, accepted, reasonCode, reasonText);
        }

        public void SendFileSubmission(string fileName, string dateTime, string destination, string originator, bool[] accept, string[] localFile, bool[] overwriteFile, int[] reasonCode, string[] reasonText)
        {
            host.c(fxi, fileName, dateTime, destination, originator, accept, localFile, overwriteFile, reasonCode, reasonText);
        }

        public void SendDataStatus(int direction, byte[] data, int command, string commandName)
        {
            host.P(fxi, direction, data, command, commandName);
        }

        public override void WriteLogMessage(int level, string message, string category)
        {
            host.m(fxi, level, message, category);
        }

        public void SendFileListing(int direction, string[] localFile, string fileName, string dateTime, string destination, string originator)
        {
            host.j(fxi, direction, localFile, fileName, dateTime, destination, originator);
        }

        public void SendFileData(int direction, string localFile, string fileName, string dateTime, string destination, string originator, long bytesTransferred, byte[] data)
        {
            host.L(fxi, direction, localFile, fileName, dateTime, destination, originator, bytesTransferred, data);
        }

        public void SendFileRecord(int direction, string localFile, string fileName, string dateTime, string destination, string originator, int reasonCode, string reasonText, long bytesTransferred, string fileHash, bool[] accept)
        {
            host.a(fxi, direction, localFile, fileName, dateTime, destination, originator, reasonCode, reasonText, bytesTransferred, fileHash, accept);
        }

        public void SendFileEnvelope(string fileName, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] localFile, string fileHash, int direction)
        {
            host.i(fxi, fileName, dateTime, destination, originator, creator, reasonCode, reasonText, localFile, fileHash, direction);
        }

        public void SendRestartOffset(string localFile, int offset)
        {
            host.w(fxi, localFile, offset);
        }
    }
}
