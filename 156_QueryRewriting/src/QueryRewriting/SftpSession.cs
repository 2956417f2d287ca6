/*
 * Runs SFTP file operations over an SSH session channel. Each public operation becomes an action
 * code that PerformAction runs one at a time: it reconnects or fails when the connection is down,
 * dispatches the work, then restores the idle state and rethrows any recorded error. SendPacket
 * stamps each request with its length and a fresh id, OnChannelData rebuilds whole reply packets
 * into the responses list, and ReceiveResponse takes them from its front and checks them.
 * Transfers run one request at a time or as pipelined per-file state machines, optionally over
 * remote/local pairs queued in pendingRequests. With useSftpChannel set, most calls go to a
 * separate SftpChannel, and events reach an optional ISftpEventSink.
 */
using System;
using System.IO;
using System.Collections;

namespace QueryRewriting
{
    /// <summary>
    /// Used to establish and manage a connection to an SFTP server in order to transfer files.
    /// </summary>
    internal class SftpSession : SshClient, ISshSession
    {
        /// <summary>
        /// Indicates to perform the transfer in binary mode.
        /// </summary>
        private const int TRANSFER_MODE_BINARY  = 0;
        /// <summary>
        /// Indicates to peform the transfer in ASCII mode.
        /// </summary>
        private const int TRANSFER_MODE_ASCII   = 1;

        // actions
        private const int CTX_IDLE             = 0;
        /// <summary>
        /// The CTX_ codes are the values held in currentAction. PerformAction runs only one at a
        /// time, and CTX_IDLE means none is running. Only CTX_CONNECT, CTX_NONE,
        /// CTX_CHANGEDIRECTORY and CTX_LOGOFF start without a connection test. CTX_DOWNLOAD and
        /// CTX_UPLOAD also reach SftpPacketFactory.x as the open mode, because OpenTransfer passes
        /// currentAction there. OpenRemoteHandle passes the plain values 3 and 4 in the same
        /// argument position, so these two numbers must keep their values.
        /// </summary>
        private const int CTX_CONNECT          = 1;
        private const int CTX_NONE             = 2;
        private const int CTX_DOWNLOAD         = 3;
        private const int CTX_UPLOAD           = 4;
        private const int CTX_UPLOADRESUME     = 5;
        private const int CTX_DELETEFILE       = 6;
        private const int CTX_RENAME           = 7;
        private const int CTX_LIST             = 8;
        private const int CTX_MAKEDIRECTORY    = 9;
        private const int CTX_REMOVEDIRECTORY  = 10;
        private const int CTX_CHANGEDIRECTORY  = 11;
        private const int CTX_SETREMOTEPROPS   = 12;
        private const int CTX_GETREMOTEPROPS   = 13;
        private const int CTX_CREATEFILE       = 14;
        private const int CTX_CHECKFILEHASH    = 15;
        private const int CTX_GETSPACEINFO     = 16;
        private const int CTX_LOGOFF           = 26;
        private const int CTX_COPYREMOTEFILE   = 27;
        private const int CTX_COPYREMOTEDATA   = 28;

        // transfer states
        private const int ST_START             = 0;
        /// <summary>
        /// Together with ST_START above, the ST_ values are the states of one transfer in
        /// DownloadAsync and UploadAsync. Their numeric order matters. The abort step treats a
        /// state strictly between ST_OPEN_REMOTE_FILE and ST_CLOSE_FILE as possibly holding an open
        /// remote file and moves it to ST_CLOSE_FILE. A state at or below ST_OPEN_REMOTE_FILE has
        /// nothing to close and goes straight to ST_DONE. A new state needs a value that keeps
        /// those ranges right.
        /// </summary>
        private const int ST_CANCELLED         = 1;
        private const int ST_FILE_PROPERTIES   = 2;
        private const int ST_OPEN_REMOTE_FILE  = 3;
        private const int ST_OPENING           = 4;
        private const int ST_TRANSFERRING      = 5;
        private const int ST_CLOSE_FILE        = 6;
        private const int ST_CLOSING           = 7;
        private const int ST_SET_REMOTE_FILE   = 8;
        private const int ST_SETTING_REMOTE    = 9;
        private const int ST_DONE              = 10;

        /// <summary>
        /// Indicates that this packet is a SSH_FXP_INIT packet.
        /// </summary>
        private const int FXP_INIT               = 1;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_VERSION packet.
        /// </summary>
        private const int FXP_VERSION            = 2;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_CLOSE packet.
        /// </summary>
        private const int FXP_CLOSE              = 4;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_READ packet.
        /// </summary>
        private const int FXP_READ               = 5;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_WRITE packet.
        /// </summary>
        private const int FXP_WRITE              = 6;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_LSTAT packet.
        /// </summary>
        private const int FXP_LSTAT              = 7;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_SETSTAT packet.
        /// </summary>
        private const int FXP_SETSTAT            = 9;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_FSETSTAT packet.
        /// </summary>
        private const int FXP_FSETSTAT           = 10;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_OPENDIR packet.
        /// </summary>
        private const int FXP_OPENDIR            = 11;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_READDIR packet.
        /// </summary>
        private const int FXP_READDIR            = 12;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_REMOVE packet.
        /// </summary>
        private const int FXP_REMOVE             = 13;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_MKDIR packet.
        /// </summary>
        private const int FXP_MKDIR              = 14;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_RMDIR packet.
        /// </summary>
        private const int FXP_RMDIR              = 15;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_REALPATH packet.
        /// </summary>
        private const int FXP_REALPATH           = 16;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_STAT packet.
        /// </summary>
        private const int FXP_STAT               = 17;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_RENAME packet.
        /// </summary>
        private const int FXP_RENAME             = 18;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_READLINK packet.
        /// </summary>
        private const int FXP_READLINK           = 19;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_STATUS packet.
        /// </summary>
        private const int FXP_STATUS             = 101;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_HANDLE packet.
        /// </summary>
        private const int FXP_HANDLE             = 102;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_DATA packet.
        /// </summary>
        private const int FXP_DATA               = 103;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_NAME packet.
        /// </summary>
        private const int FXP_NAME               = 104;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_ATTRS packet.
        /// </summary>
        private const int FXP_ATTRS              = 105;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_EXTENDED packet.
        /// </summary>
        private const int FXP_EXTENDED           = 200;
        /// <summary>
        /// Indicates that this packet is a SSH_FXP_EXTENDED_REPLY packet.
        /// </summary>
        private const int FXP_EXTENDED_REPLY     = 201;

        /// <summary>
        /// Set by CTX_CONNECT to the smaller of protocolVersion and the version in the server's
        /// FXP_VERSION reply. Many packet layouts branch on it: 4 and above add attribute flags to
        /// STAT and a type byte to MKDIR and allow FSETSTAT. 3 and below carry a long name per
        /// directory entry. Version 1 refuses rename. It is also readable through the
        /// NegotiatedProtocolVersion setting.
        /// </summary>
        public int NegotiatedVersion = 0;
        /// <summary>
        /// Version offered in FXP_INIT and the upper bound of NegotiatedVersion. A change through
        /// the ProtocolVersion setting only takes effect at the next CTX_CONNECT or channel
        /// creation.
        /// </summary>
        private int protocolVersion = 3;
        /// <summary>
        /// Holds only TRANSFER_MODE_BINARY or TRANSFER_MODE_ASCII, because SetTransferMode rejects
        /// anything else. ASCII turns on end-of-line conversion in every transfer loop.
        /// </summary>
        private int transferMode = 0;
        private bool sending = false;
        private bool waitingForResponse = false;
        /// <summary>
        /// Raised by FlushOutput and cleared when PerformAction starts an action. CheckInterrupt
        /// turns it into exception 301. The async loops also read it directly to stop taking queued
        /// files and to steer open files toward ST_CLOSE_FILE.
        /// </summary>
        private bool interrupted = false;
        /// <summary>
        /// Status code of the last FXP_STATUS reply handled by ReceiveResponse, reset to 0 by
        /// SendAndReceive before each request. Callers that pass an allowed status read it
        /// afterwards to tell the cases apart: 1 ends a read loop, 2 means the path is missing in
        /// Canonicalize and CheckRemotePath, and 5 is the missing link target in ReadLink.
        /// </summary>
        private int lastStatusCode = 0;
        private int lastResponseId = 0;
        /// <summary>
        /// The action being run, or CTX_IDLE. It is passed into open-request building by
        /// OpenTransfer and the async loops, which is why CopyRemoteData briefly switches it while
        /// opening its two handles.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Channel opened during CTX_CONNECT that carries the SFTP stream. SendPacket writes every
        /// request to it, and the read sizes in the download loops are computed from its BR()
        /// value.
        /// </summary>
        private SshChannel sessionChannel = null;
        private bool canonicalizePaths = true;
        /// <summary>
        /// Current remote directory. Relative names in most actions are joined onto it with
        /// SftpPacketFactory.m. After Canonicalize it ends with AlgorithmCatalog.SlashText.
        /// CTX_CONNECT and CTX_CHANGEDIRECTORY replace it, and the ResetRemotePath setting
        /// overwrites it without asking the server.
        /// </summary>
        private string remotePath = "";
        /// <summary>
        /// The file that transfers, renames, attribute calls and hash checks work on. During a
        /// listing it is instead a name mask, or a delimiter-separated list of masks, that entries
        /// must match.
        /// </summary>
        private string remoteFile = "";
        /// <summary>
        /// Argument of the next action, stored by SetServerCaCerts just before PerformAction. The
        /// finally block of PerformAction clears it after every action except CTX_CONNECT.
        /// </summary>
        private string actionPath = "";
        private string localFile = "";
        private bool ignoreFileMaskCasing = true;
        /// <summary>
        /// downloadTarget and uploadSource are caller streams used instead of localFile, but only
        /// when a single file is transferred. initializeFields calls djr() on both, ignores
        /// IOException and drops them.
        /// </summary>
        private CmsContent downloadTarget = null;
        private CmsContent uploadSource = null;
        /// <summary>
        /// Offset at which the next single-file transfer starts, and the read offset of copy-data.
        /// The transfer code sets it back to 0 once a transfer is set up, so a following transfer
        /// starts at 0 unless the caller sets it again.
        /// </summary>
        private long startByte = 0L;
        /// <summary>
        /// Copied into each FileTransfer as C. When it is positive, the download loops cut the data
        /// block that would pass it, and the cut marks the transfer aborted so the file is closed.
        /// </summary>
        private long transferredDataLimit = 0L;
        /// <summary>
        /// Bytes per read or write request. SetMaxPacketSize2 clamps it to the range 4096..131072,
        /// and the upload buffers are allocated with exactly this size.
        /// </summary>
        private int maxFileData = 0;
        /// <summary>
        /// lengthBuffer and lengthBytesRead, together with packetLength, packetBuffer and
        /// packetBytesRead below, hold OnChannelData's progress between calls. Channel data can
        /// split an SFTP packet anywhere, even inside the 4-byte length, so this state must survive
        /// from one data event to the next.
        /// </summary>
        private byte[] lengthBuffer = null;
        private int lengthBytesRead = 0;
        private int packetLength = 0;
        private byte[] packetBuffer = null;
        private int packetBytesRead = 0;
        /// <summary>
        /// Complete incoming packets in arrival order. ReceiveResponse always removes element 0.
        /// The pipelined loops first peek at that packet's request id to find which transfer it
        /// belongs to.
        /// </summary>
        private ObjectList2 responses = new ObjectList2();
        /// <summary>
        /// 0 while the 4 length bytes are being collected; any other value while the packet body is
        /// being collected.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// Id of the last request sent. SendPacket increments it before stamping, so the first
        /// request after INIT carries 1. SendAndReceive and the pipelined loops read it right after
        /// SendPacket to learn the id the reply must carry.
        /// </summary>
        private int requestId = 0;
        /// <summary>
        /// Handle from FXP_OPENDIR while a directory is read. CloseRemoteDirectory closes it and
        /// puts CryptoSettings.a back, and CloseHandle sends nothing for a handle equal to that
        /// value.
        /// </summary>
        private byte[] directoryHandle = CryptoSettings.a;
        /// <summary>
        /// Cached attributes of remoteFile. SetRemoteFile clears it, and so does a change of the
        /// GetSymLinkAttrs setting. GetCurrentAttributes refetches it when it is null, and
        /// CTX_SETREMOTEPROPS requires it to be set.
        /// </summary>
        private FileAttributes2 fileAttributes = null;
        private string fileTimeFormat = "";
        /// <summary>
        /// Entries accepted by AcceptDirectoryEntry during the last listing. ReadDirectoryListing
        /// and CTX_CHANGEDIRECTORY clear it in place.
        /// </summary>
        private ObjectList2 listEntries = new ObjectList2();
        private bool overwrite = false;
        private bool allowBackslashInName = false;
        private bool asyncTransfer = true;
        private bool preserveFileTime = false;
        /// <summary>
        /// Handed to each pipelined FileTransfer through lol.I when the transfer is created in
        /// DownloadAsync or UploadAsync.
        /// </summary>
        private int maxOutstandingPackets = 32;
        private ISftpEventSink eventSink = null;
        /// <summary>
        /// End-of-line bytes for the server and local sides. They are compared with
        /// SftpPacketFactory.X and used for conversion in ASCII mode. CTX_CONNECT replaces
        /// serverEol with the server's "newline" extension when the negotiated version is above 3.
        /// </summary>
        private byte[] serverEol = CryptoSettings.evr;
        private byte[] localEol = CryptoSettings.evs;
        /// <summary>
        /// When true, an upload that hits end of input keeps polling until a deadline
        /// realTimeUploadAgeLimit seconds ahead has passed. Every sent block pushes that deadline
        /// forward again, and percent progress is reported as -1.
        /// </summary>
        private bool realTimeUpload = false;
        private bool checkInterrupt = true;
        private int realTimeUploadAgeLimit = 1;
        /// <summary>
        /// Flat list of pairs, each stored as remote path then local path by EnqueuePendingRequest.
        /// Consumers always take element 0 as remote and element 1 as local and remove both. A
        /// non-empty list makes download and upload actions run as group transfers instead of using
        /// remoteFile and localFile.
        /// </summary>
        private ObjectList2 pendingRequests = new ObjectList2();
        /// <summary>
        /// Upper bound on transfers running at once when pendingRequests is drained. With 3 queued
        /// pairs and a limit of 2, the third starts only after one of the first two leaves the
        /// list.
        /// </summary>
        private int simultaneousTransferLimit = 5;
        /// <summary>
        /// Only the values 2 and 3 change the FXP_REALPATH request, by appending that value as an
        /// extra byte. The default 1 sends the plain request.
        /// </summary>
        private int realPathControlFlag = 1;
        /// <summary>
        /// Copied to each SftpChannel by EnsureChannel and not used otherwise.
        /// </summary>
        private int channelWaitTime = 2000;
        private string[] ignoreEntries = new string[0];
        private string fileMaskDelimiter = "";
        private string excludeFileMask = "";
        /// <summary>
        /// Fallback command run with "exec" when the "sftp" subsystem request fails. The three
        /// shell lines try /usr/lib/sftp-server, then /usr/local/lib/sftp-server, then sftp-server
        /// from the search path. When Ha holds for it, CTX_CONNECT rethrows the subsystem failure
        /// instead of running a fallback.
        /// </summary>
        private string sftpServerExec = "test -x /usr/lib/sftp-server && exec /usr/lib/sftp-server\ntest -x /usr/local/lib/sftp-server && exec /usr/local/lib/sftp-server\nexec sftp-server";
        /// <summary>
        /// Set from the last space query, either by QuerySpaceInfo or through the channel. Both are
        /// 0 after a failed query and readable through the FreeSpace and TotalSpace settings.
        /// </summary>
        private long freeSpace = 0L;
        private long totalSpace = 0L;
        /// <summary>
        /// Separate SFTP channel created by EnsureChannel. When useSftpChannel is true, most public
        /// operations are delegated to it instead of running as actions on sessionChannel.
        /// </summary>
        private SftpChannel sftpChannel = null;
        private bool suppressErrors = false;
        private bool getSymLinkAttrs = false;
        private bool autoReconnect = true;
        private bool normalizeRemotePath = true;
        /// <summary>
        /// Chooses between the two modes described for sftpChannel. It is set only through the
        /// UseSFTPChannel and EnableDirectUpload settings, and initializeFields leaves it as it is.
        /// </summary>
        private bool useSftpChannel = false;
        /// <summary>
        /// Failure of the current PerformAction run. The run's finally block rethrows it unless
        /// suppressErrors is true.
        /// </summary>
        private PgpException lastError = null;
        /// <summary>
        /// True only while EnsureChannel builds a channel. Other callers of EnsureChannel wait on
        /// it, and ReadRemoteData and WriteRemoteData use it to send concurrent callers into that
        /// wait.
        /// </summary>
        private bool openingChannel = false;
        /// <summary>
        /// When true, attributes come from FXP_STAT or FXP_LSTAT, and the async download starts at
        /// ST_START. When false, GetFileProperties scans the directory listing instead, and
        /// downloads skip the stat step.
        /// </summary>
        private bool useFxpStat = true;
        private bool useServerFileTime = false;
        private bool ignoreMkdirPathErrors = false;
        private bool forceMakeDirectory = false;
        /// <summary>
        /// copyDestination, copyLength and copyWriteOffset carry the arguments of CopyRemoteFile
        /// and CopyRemoteData. The CopyRemoteFile and CopyRemoteData settings fill them just before
        /// running the action.
        /// </summary>
        private string copyDestination = "";
        private long copyLength = 0L;
        private long copyWriteOffset = 0L;
        /// <summary>
        /// Attributes of the directory entry being processed. The Attr* settings read it, so they
        /// give that entry's values when queried from inside the listing event. Outside a listing
        /// it is null and they return "" or "-1".
        /// </summary>
        private FileAttributes2 currentEntryAttributes = null;
        /// <summary>
        /// Extension name/value pairs from the server's FXP_VERSION reply. Cleared and refilled at
        /// every CTX_CONNECT.
        /// </summary>
        private Hashtable serverExtensions = new Hashtable();
        private bool useUdp = false;
        /// <summary>
        /// Transport kept aside while the UDP relay is active, so that SetTraceEnabled(false) can
        /// put it back.
        /// </summary>
        private TcpSocketClient savedTransport = null;

        /// <summary>
        /// Creates a session and optionally links it to an event sink.
        /// </summary>
        /// <param name="tag">The object that events from this session are reported to.</param>
        /// <param name="connRef">The connection object used for this session.</param>
        public SftpSession(Object tag, Object connRef) : base(tag, connRef)
        {
            // A tag that implements ISftpEventSink becomes the event target. Any other tag is
            // still passed to the base constructor, but then no SFTP events are raised.
            if (tag is ISftpEventSink)
            {
                this.eventSink = (ISftpEventSink)tag;
            }

            // Must run before the directory call below, because it sets currentAction to CTX_IDLE.
            // PerformAction throws "busy" for any other value.
            initializeFields();
            // Runs CTX_CHANGEDIRECTORY with an empty path before any connection exists. The path
            // becomes ".", is not joined because remotePath is still empty, and is not
            // canonicalized because the session is not connected. remotePath therefore starts as
            // ".", which CTX_CONNECT later resolves on the server.
            SetTls13SupportedGroups("");

            // Calls the base member explicitly. This class has its own SetTransportReady, which
            // only sets ignoreFileMaskCasing.
            base.SetTransportReady(false);
        }

        /// <summary>
        /// Initializes internal fields.
        /// </summary>
        private void initializeFields()
        {
            // Puts the per-session fields back to their defaults; Reset calls this after
            // base.Reset. Fields not listed here survive a reset, for example useSftpChannel,
            // sftpServerExec, excludeFileMask, overwrite handling on the channel, and useUdp.
            NegotiatedVersion = 0;
            protocolVersion = 3;
            transferMode = 0;
            sending = false;
            waitingForResponse = false;
            interrupted = false;
            lastStatusCode = 0;
            lastResponseId = 0;
            currentAction = CTX_IDLE;
            sessionChannel = null;
            canonicalizePaths = true;
            remotePath = "";
            remoteFile = "";
            actionPath = "";
            localFile = "";
            ignoreFileMaskCasing = true;
            startByte = 0;
            transferredDataLimit = 0;
            maxFileData = 0;
            freeSpace = 0;
            totalSpace = 0;
            lengthBuffer = null;
            lengthBytesRead = 0;
            packetLength = 0;
            packetBuffer = null;
            packetBytesRead = 0;
            responses = new ObjectList2();
            readState = 0;
            requestId = 0;
            directoryHandle = CryptoSettings.a;
            fileAttributes = null;
            fileTimeFormat = "";
            listEntries = new ObjectList2();
            overwrite = false;
            allowBackslashInName = false;
            asyncTransfer = true;
            preserveFileTime = false;
            maxOutstandingPackets = 32;
            serverEol = CryptoSettings.evr;
            localEol = CryptoSettings.evs;
            realTimeUpload = false;
            checkInterrupt = true;
            realTimeUploadAgeLimit = 1;
            pendingRequests = new ObjectList2();
            simultaneousTransferLimit = 5;
            realPathControlFlag = 1;
            ignoreEntries = new String[0];
            fileMaskDelimiter = "";

            // Caller streams are released before being dropped. IOException is swallowed so that a
            // reset always completes.
            if (downloadTarget != null)
            {
                try
                {
                    downloadTarget.djr();
                }
                catch (IOException)
                {
                }

                downloadTarget = null;
            }

            if (this.uploadSource != null)
            {
                try
                {
                    this.uploadSource.djr();
                }
                catch (IOException)
                {
                }

                this.uploadSource = null;
            }

            // Recreated because it was set to null above. OnChannelData copies the 4 length bytes
            // of each incoming packet into it.
            lengthBuffer = new byte[4];
            ((ClientBase)this).U(true);
            p(true);
            // Results in maxFileData = 32768 and a packetBuffer of max(32768 + 256, 32768) = 33024
            // bytes.
            SetMaxPacketSize2(32768);
            G("UTF-8");

            SetOutBufferSize(1048576);
        }

        /// <summary>
        /// Changes the object that events from this session are reported to.
        /// </summary>
        public override void AssignEventTarget(object tag)
        {
            // Same filtering as the constructor: only an ISftpEventSink is kept for SFTP events,
            // while the base class receives every tag.
            if (tag is ISftpEventSink)
            {
                this.eventSink = (ISftpEventSink)tag;
            }

            base.AssignEventTarget(tag);
        }

        /// <summary>
        /// Performs the given action.
        /// </summary>
        public void StartAction(int action)
        {
            // Public entry for raw action codes. An unknown code still goes through the busy and
            // connection checks in PerformAction, then matches no case and does nothing.
            PerformAction(action);
        }

        /// <summary>
        /// Sets the path the next action works on.
        /// </summary>
        public void SetServerCaCerts(string path)
        {
            // Only stores actionPath. The next PerformAction that is not CTX_CONNECT consumes the
            // value and clears it.
            actionPath = path;
        }

        /// <summary>
        /// Returns the latest directory listing.
        /// </summary>
        /// <returns>The latest directory listing.</returns>
        public ObjectList2 GetListEntries()
        {
            // Returns the list object itself, not a snapshot. The next listing or directory change
            // clears that same list.
            ObjectList2 entries = listEntries;
            return entries;
        }

        /// <summary>
        /// Returns whether no action is being performed.
        /// </summary>
        public bool IsSslReady()
        {
            // True only between actions: PerformAction sets currentAction at start and restores
            // CTX_IDLE in its finally block.
            bool idle = currentAction == CTX_IDLE;
            return idle;
        }

        /// <summary>
        /// Used to set whether FileMask comparison should ignore case.
        /// </summary>
        public void SetTransportReady(bool ignore)
        {
            // Read by ReadDirectoryListing, which passes it to CaseInsensitiveHelper.D for every
            // mask comparison.
            ignoreFileMaskCasing = ignore;
        }

        /// <summary>
        /// Determines whether FileMask comparison ignores case.
        /// </summary>
        public bool IsIgnoreFileMaskCasing()
        {
            bool ignore = ignoreFileMaskCasing;
            return ignore;
        }

        /// <summary>
        /// Used to set packet size of data read/written from remote file.
        /// </summary>
        /// <param name="nBytes">Bytes per packet (min: 4096, max: 131072). (Excluding packet/write header).</param>
        public void SetMaxPacketSize2(int nBytes)
        {
            // Clamps the value to 4096..131072. A request of 1000 becomes 4096, and 200000 becomes
            // 131072.
            maxFileData = System.Math.Max(4096, System.Math.Min(nBytes, 131072));
            // Room for the data plus 256 bytes of packet header, and never below 32768. 4096 gives
            // a 32768-byte buffer and 131072 gives 131328. OnChannelData still grows the buffer
            // when a longer packet arrives.
            int bufferSize = System.Math.Max(maxFileData + 256, 32768);
            packetBuffer = new byte[bufferSize];
        }

        /// <summary>
        /// Determines packet size of data read/written from remote file.
        /// </summary>
        /// <returns>Bytes per packet.</returns>
        public int GetMacAlgorithms()
        {
            int size = maxFileData;
            return size;
        }

        /// <summary>
        /// Gets the local EOL.
        /// </summary>
        private string GetLocalEol()
        {
            // The end-of-line values are kept as bytes because the transfer loops compare and
            // convert byte data. The string forms exist only for the LocalEOL and ServerEOL
            // settings.
            string eol = StringHelper2.Uz(localEol);
            return eol;
        }

        /// <summary>
        /// Sets the local EOL.
        /// </summary>
        private void SetLocalEol(string eol)
        {
            localEol = StringHelper2.aG(eol);
        }

        /// <summary>
        /// Gets the server EOL.
        /// </summary>
        private string GetServerEol()
        {
            string eol = StringHelper2.Uz(serverEol);
            return eol;
        }

        /// <summary>
        /// Sets the server EOL.
        /// </summary>
        private void SetServerEol(string eol)
        {
            serverEol = StringHelper2.aG(eol);
        }

        /// <summary>
        /// Determines whether ASCII or binary transfer mode is used.
        /// </summary>
        public void SetTransferMode(int type)
        {
            // Only 0 and 1 are accepted. Anything else throws 202 and leaves the current mode
            // unchanged.
            if (!(type == TRANSFER_MODE_BINARY || type == TRANSFER_MODE_ASCII))
            {
                throw (new PgpException(202,
                "TransferMode must be either tmBinary or tmASCII."));
            }

            transferMode = type;
        }

        /// <summary>
        /// Returns the transfer mode.
        /// </summary>
        public int GetLogSslPackets()
        {
            int type = transferMode;
            return type;
        }

        /// <summary>
        /// Determines whether existing files may be overwritten.
        /// </summary>
        public void SetAllowOverwrite(bool value)
        {
            this.overwrite = value;

            // An existing channel gets the new value at once. A channel created later receives it
            // from EnsureChannel.
            if (sftpChannel != null)
            {
                sftpChannel.I(value);
            }
        }

        /// <summary>
        /// Returns whether existing files may be overwritten.
        /// </summary>
        public bool GetTls12SignatureAlgorithms()
        {
            bool value = this.overwrite;
            return value;
        }

        /// <summary>
        /// Used to set the local file.
        /// </summary>
        public void SetCaCerts(string path)
        {
            localFile = path;
        }

        /// <summary>
        /// Used to retrieve the local file.
        /// </summary>
        public string GetConfigString()
        {
            string path = localFile;
            return path;
        }

        /// <summary>
        /// Used to set a remote file to transfer.
        /// </summary>
        public void SetRemoteFile(string path)
        {
            // In channel mode the name is stored only on the channel, so remoteFile keeps its old
            // value.
            if (this.useSftpChannel)
            {
                sftpChannel.Mc(path);
            }
            else
            {
                remoteFile = path;
            }

            // Drops the cached attributes so that GetCurrentAttributes refetches them for the new
            // file.
            fileAttributes = null;
        }

        /// <summary>
        /// Used to retrieve the remote file to transfer.
        /// </summary>
        public string GetUserContext()
        {
            string path;
            // Reads from the same place SetRemoteFile writes to, which depends on useSftpChannel.
            if (this.useSftpChannel)
            {
                path = sftpChannel.A();
            }
            else
            {
                path = remoteFile;
            }

            return path;
        }

        /// <summary>
        /// Used to retrieve the starting byte position of the data to be transferred.
        /// </summary>
        public long GetKeyExchangeAlgorithmList()
        {
            long value = startByte;
            return value;
        }

        /// <summary>
        /// Used to set the starting byte position of the data to be transferred.
        /// </summary>
        public void SetStartOffset(long value)
        {
            startByte = value;
        }

        /// <summary>
        /// Used to retrieve the limit of data to be transferred.
        /// </summary>
        public long GetTransferredDataLimit()
        {
            long value = transferredDataLimit;
            return value;
        }

        /// <summary>
        /// Used to set the limit of data to be transferred.
        /// </summary>
        public void SetTransferredDataLimit(long value)
        {
            transferredDataLimit = value;
        }

        /// <summary>
        /// Used to change the remote directory.
        /// </summary>
        public void ChangeDirectory(string path)
        {
            // Same operation as SetTls13SupportedGroups, which does the work.
            this.SetTls13SupportedGroups(path);
        }

        /// <summary>
        /// Used to change the remote directory.
        /// </summary>
        public void SetTls13SupportedGroups(string path)
        {
            // Channel mode hands the path to the channel; otherwise it is resolved here by
            // CTX_CHANGEDIRECTORY.
            if (this.useSftpChannel)
            {
                sftpChannel.ja(path);
            }
            else
            {
                // Storing the path and running the action happen under one lock(x), so another
                // thread's SetServerCaCerts cannot slip in between. PerformAction takes the same
                // lock again, which a C# monitor allows on the same thread.
                lock (((CryptoSettings)this).x)
                {
                    SetServerCaCerts(path);
                    PerformAction(CTX_CHANGEDIRECTORY);
                }
            }
        }

        /// <summary>
        /// Used to retrieve the remote directory.
        /// </summary>
        public String GetRemotePath()
        {
            String path;
            if (this.useSftpChannel)
            {
                path = sftpChannel.I();
            }
            else
            {
                // Read under lock(x) because CTX_CHANGEDIRECTORY and CTX_CONNECT replace
                // remotePath while holding that lock.
                lock (((CryptoSettings)this).x)
                {
                    path = remotePath;
                }
            }

            return path;
        }

        /// <summary>
        /// Used to set whether remote paths are canonicalized by the server.
        /// </summary>
        public void SetCanonicalizePaths(bool value)
        {
            canonicalizePaths = value;
        }

        /// <summary>
        /// Returns whether remote paths are canonicalized by the server.
        /// </summary>
        public bool AreCanonicalizePaths()
        {
            bool value = canonicalizePaths;
            return value;
        }

        /// <summary>
        /// Switches the transport to UDP and back.
        /// </summary>
        public void SetTraceEnabled(bool enabled)
        {
            // The early return matters. Enabling twice would otherwise store the relay itself as
            // savedTransport and lose the original transport.
            if (enabled == useUdp)
            {
                return;
            }

            useUdp = enabled;

            if (useUdp)
            {
                // The original transport is kept so it can be restored. The relay is built with
                // this session and the lock object x.
                savedTransport = ((SecureTcpClient)this).Transport;
                // replace the transport to intercept received packets.
                ((SecureTcpClient)this).Transport = new RudpConnection(this, null, ((CryptoSettings)this).x);
            }
            else
            {
                ((SecureTcpClient)this).Transport = savedTransport;
            }
        }

        /// <summary>
        /// Returns whether the UDP transport is used.
        /// </summary>
        public bool IsTraceEnabled()
        {
            bool value = useUdp;
            return value;
        }

        internal override void WaitWithTimeout(int timeout)
        {
            // The base wait always runs first. The relay is polled with the same timeout only
            // while UDP is on and the transport really is a RudpConnection.
            base.WaitWithTimeout(timeout);

            if (IsTraceEnabled() == false)
            {
                return;
            }

            RudpConnection relay = ((object)((SecureTcpClient)this).Transport) as RudpConnection;
            if (relay != null)
            {
                relay.PollRelay(timeout);
            }
        }

        /// <summary>
        /// Resets the session to its initial state.
        /// </summary>
        public override void Reset()
        {
            // Base state is reset before the SFTP fields. initializeFields also releases any
            // download or upload stream still held.
            base.Reset();

            initializeFields();
        }

        /// <summary>
        /// Resumes an upload of the remote file.
        /// </summary>
        public void StartUploadOnly()
        {
            // Resume uses the remote file's current size as the write position. OpenTransfer does
            // this in the synchronous path and the ST_OPENING step does it in UploadAsync,
            // whenever the remote file exists.
            PerformAction(CTX_UPLOADRESUME);
        }

        /// <summary>
        /// Creates a remote file.
        /// </summary>
        public void CreateRemoteFile(string path)
        {
            // Channel mode names the file on the channel and then asks the channel to create it.
            // Otherwise CTX_CREATEFILE opens the file and closes the handle again at once.
            if (useSftpChannel)
            {
                sftpChannel.Mc(path);
                sftpChannel.jX(false);
            }
            else
            {
                SetServerCaCerts(path);
                PerformAction(CTX_CREATEFILE);
            }
        }

        /// <summary>
        /// Deletes a remote file.
        /// </summary>
        public void DeleteRemoteFile(string path)
        {
            // Whenever a channel exists, its jo member is called with the current directory
            // followed by the name, even when the delete itself runs as an action on
            // sessionChannel.
            if (sftpChannel != null)
            {
                sftpChannel.jo((this.useSftpChannel ? sftpChannel.I() : GetRemotePath()) + path);
            }

            if (this.useSftpChannel)
            {
                sftpChannel.Mc(path);
                sftpChannel.jP(false);
            }
            else
            {
                SetServerCaCerts(path);
                PerformAction(CTX_DELETEFILE);
            }
        }

        /// <summary>
        /// Downloads the remote file.
        /// </summary>
        public void StartDownload()
        {
            PerformAction(CTX_DOWNLOAD);
        }

        /// <summary>
        /// Reads a chunk of data from a remote file through the SFTP channel.
        /// </summary>
        public int ReadRemoteData(string path, string file, long offset, int length, byte[] buffer)
        {
            int read;

            // The channel is opened on first use. While another thread is opening it, the
            // openingChannel test sends this caller into EnsureChannel, where it waits for that
            // thread.
            if (sftpChannel == null || openingChannel)
            {
                EnsureChannel();
            }

            // Returns whatever count the channel's W call reports for the requested range.
            read = sftpChannel.W(path, file, offset, length, buffer);
            return read;
        }

        public override void Close()
        {
            // CTX_IDLE never becomes an action. PerformAction turns it into FlushOutput, which
            // interrupts a running transfer or listing.
            PerformAction(CTX_IDLE);
        }

        /// <summary>
        /// Lists the remote directory.
        /// </summary>
        public void ListDirectory()
        {
            if (useSftpChannel)
            {
                sftpChannel.QS(false);
            }
            else
            {
                PerformAction(CTX_LIST);
            }
        }

        /// <summary>
        /// Called when the connection is opened.
        /// </summary>
        protected internal override void ResetConnectionState()
        {
            // Channel mode sets sftpChannel to null so that EnsureChannel builds a fresh channel
            // carrying the current settings, then passes "" to the channel's ja member. Otherwise
            // the connection is set up by the CTX_CONNECT action.
            if (useSftpChannel)
            {
                base.ResetConnectionState();

                ResetNegotiation();

                sftpChannel = null;
                EnsureChannel();
                sftpChannel.ja("");
            }
            else
            {
                PerformAction(CTX_CONNECT);
            }
        }

        /// <summary>
        /// Called when the connection is closed.
        /// </summary>
        public override void Logoff()
        {
            // CTX_LOGOFF skips the connection test in PerformAction, so logoff also runs on a
            // session that has already dropped.
            LogEvent(1, "Starting SFTP logoff", "Info");
            PerformAction(CTX_LOGOFF);
        }

        /// <summary>
        /// Creates a remote directory, including missing parent directories.
        /// </summary>
        public void MakeRemoteDirectories(string path)
        {
            // Channel mode passes the whole path to the channel. Otherwise CTX_MAKEDIRECTORY
            // creates each missing component.
            if (useSftpChannel)
            {
                sftpChannel.J(path, false);
            }
            else
            {
                SetServerCaCerts(path);
                PerformAction(CTX_MAKEDIRECTORY);
            }
        }

        /// <summary>
        /// Removes a remote directory.
        /// </summary>
        public void RemoveRemoteDirectory(string path)
        {
            if (useSftpChannel)
            {
                sftpChannel.l(path, false);
            }
            else
            {
                SetServerCaCerts(path);
                PerformAction(CTX_REMOVEDIRECTORY);
            }
        }

        /// <summary>
        /// Renames the remote file to the given name.
        /// </summary>
        public void RenameRemoteFile(string newName)
        {
            // The new name travels as actionPath. The source is always remoteFile in remotePath,
            // so remoteFile must be set before calling this.
            if (useSftpChannel)
            {
                sftpChannel.Y(newName, false);
            }
            else
            {
                SetServerCaCerts(newName);
                PerformAction(CTX_RENAME);
            }
        }

        /// <summary>
        /// Stores the stream downloads are written to.
        /// </summary>
        public void SetDownloadTarget(CmsContent stream)
        {
            // Used only by single-file downloads. Group downloads always write to the local paths
            // from pendingRequests.
            downloadTarget = stream;
        }

        /// <summary>
        /// Uploads the local file or stream.
        /// </summary>
        public void StartUpload()
        {
            PerformAction(CTX_UPLOAD);
        }

        /// <summary>
        /// Writes a chunk of data to a remote file through the SFTP channel.
        /// </summary>
        public void WriteRemoteData(string path, string file, long offset, int length, byte[] buffer)
        {
            if (sftpChannel == null || openingChannel)
            {
                EnsureChannel();
            }

            sftpChannel.R(path, file, offset, length, buffer);
        }

        /// <summary>
        /// Stores the stream to be uploaded.
        /// </summary>
        public void SetUploadSource(CmsContent stream)
        {
            this.uploadSource = stream;
        }

        /// <summary>
        /// Applies the stored file attributes to the remote file.
        /// </summary>
        public void ApplyFileAttributes()
        {
            // Without stored attributes the action fails with 1100. LoadFileAttributes or
            // GetCurrentAttributes fills them.
            if (useSftpChannel)
            {
                sftpChannel.N(fileAttributes, false);
            }
            else
            {
                this.StartAction(CTX_SETREMOTEPROPS);
            }
        }

        /// <summary>
        /// Adds a file transfer to the group transfer list.
        /// </summary>
        public void EnqueuePendingRequest(string local, string remote)
        {
            // Stored as remote then local. Example: EnqueuePendingRequest("a.txt", "/r/a.txt")
            // appends "/r/a.txt", "a.txt", and the consumers read them back as remote = element 0
            // and local = element 1.
            lock (((CryptoSettings)this).x)
            {
                pendingRequests.Add(remote);
                pendingRequests.Add(local);
            }
        }

        /// <summary>
        /// Clears the group transfer list.
        /// </summary>
        public void ClearPendingRequests()
        {
            lock (((CryptoSettings)this).x)
            {
                pendingRequests.Clear();
            }
        }

        /// <summary>
        /// Returns whether the current remote file exists.
        /// </summary>
        public bool HasCurrentRemoteFile()
        {
            bool exists = CurrentRemoteFileExists();
            return exists;
        }

        /// <summary>
        /// Gets or sets a configuration setting.
        /// </summary>
        protected internal override String ApplyConfigSetting(ConfigReader setting)
        {
            // Each branch handles one setting name case by case. When setting.k() is true it
            // returns the current value as text; otherwise it stores the value read from the
            // setting and returns "". A name whose condition already tests k() works in only one
            // direction, and the other direction falls through to the base class.
            if (setting.U("FileTimeFormat"))
            {
                if (setting.k())
                {
                    return fileTimeFormat;
                }

                fileTimeFormat = setting.J();
            }
            else if (setting.U("TransferMode"))
            {
                if (setting.k())
                {
                    return this.GetLogSslPackets() + "";
                }

                SetTransferMode(setting.l());
            }
            else if (setting.U("DisableRealPath"))
            {
                // The value is inverted. DisableRealPath=True stores canonicalizePaths=false, and
                // reading returns the negation again.
                if (setting.k())
                {
                    return (AreCanonicalizePaths() == false) + "";
                }

                SetCanonicalizePaths((setting.X() == false));
            }
            else if (setting.U("MaxFileData"))
            {
                if (setting.k())
                {
                    return this.GetMacAlgorithms() + "";
                }

                // Goes through SetMaxPacketSize2, so the value read back may be the clamped one:
                // setting 1000 and then reading gives 4096.
                SetMaxPacketSize2(setting.l());
            }
            else if (setting.U("ProtocolVersion"))
            {
                if (setting.k())
                {
                    return this.protocolVersion + "";
                }

                // Only stored here. It is used by the next FXP_INIT and by channels created
                // afterwards.
                this.protocolVersion = setting.l();
            }
            else if (setting.U("IgnoreFileMaskCasing"))
            {
                if (setting.k())
                {
                    return this.IsIgnoreFileMaskCasing() + "";
                }

                SetTransportReady(setting.X());
            }
            else if (setting.U("StartByte"))
            {
                if (setting.k())
                {
                    return GetKeyExchangeAlgorithmList() + "";
                }

                SetStartOffset(setting.H());
            }
            else if (setting.U("TransferredDataLimit"))
            {
                if (setting.k())
                {
                    return GetTransferredDataLimit() + "";
                }

                SetTransferredDataLimit(setting.H());
            }
            else if (setting.U("ResetRemotePath"))
            {
                if (setting.k())
                {
                    return remotePath;
                }

                // Sets remotePath directly, without Canonicalize and without contacting the
                // server.
                SetRemotePathDirect(setting.J());
            }
            else if (setting.U("LocalEOL"))
            {
                if (setting.k())
                {
                    return (this.GetLocalEol() ?? "");
                }

                SetLocalEol(setting.J());
            }
            else if (setting.U("ServerEOL"))
            {
                if (setting.k())
                {
                    return (GetServerEol() ?? "");
                }

                SetServerEol(setting.J());
            }
            else if (setting.U("RealTimeUpload"))
            {
                if (setting.k())
                {
                    return realTimeUpload + "";
                }

                realTimeUpload = setting.X();
            }
            else if (setting.U("CheckInterrupt"))
            {
                if (setting.k())
                {
                    return checkInterrupt + "";
                }

                checkInterrupt = setting.X();
            }
            else if (setting.U("RealTimeUploadAgeLimit"))
            {
                if (setting.k())
                {
                    return realTimeUploadAgeLimit + "";
                }

                realTimeUploadAgeLimit = setting.l();
            }
            else if (setting.U("IgnoreEntries"))
            {
                if (setting.k())
                {
                    // The list is written back joined with "," and read by splitting the new value
                    // at ",".
                    return StringHelper2.GS(ignoreEntries, ",");
                }

                ignoreEntries = StringHelper2.I(setting.J(), ",", true, false);
            }
            else if (setting.U("SimultaneousTransferLimit"))
            {
                if (setting.k())
                {
                    return this.simultaneousTransferLimit + "";
                }

                this.simultaneousTransferLimit = setting.l();
            }
            else if (setting.U("NegotiatedProtocolVersion") && setting.k())
            {
                // Read-only. Assigning NegotiatedProtocolVersion falls through to the base class.
                return NegotiatedVersion + "";
            }
            else if (setting.U("RealPathControlFlag"))
            {
                if (setting.k())
                {
                    return realPathControlFlag + "";
                }

                realPathControlFlag = setting.l();
            }
            else if (setting.U("AllowBackslashInName"))
            {
                if (setting.k())
                {
                    return allowBackslashInName + "";
                }

                allowBackslashInName = setting.X();
            }
            else if (setting.U("ReadLink") && !setting.k())
            {
                // Used like a function. Assigning a link path returns its target from ReadLink
                // instead of storing anything.
                return ReadLink(setting.J());
            }
            else if (setting.U("SendSFTPPacket") && !setting.k())
            {
                // Assigning packet text sends it through SendRawPacket and returns the reply text
                // from EncodeBytesToString.
                return SendRawPacket(setting.J());
            }
            else if (setting.U("AsyncTransfer"))
            {
                if (setting.k())
                {
                    return asyncTransfer + "";
                }

                asyncTransfer = setting.X();
            }
            else if (setting.U("PreserveFileTime"))
            {
                if (setting.k())
                {
                    return preserveFileTime + "";
                }

                preserveFileTime = setting.X();
            }
            else if (setting.U("MaxOutstandingPackets"))
            {
                if (setting.k())
                {
                    return maxOutstandingPackets + "";
                }

                maxOutstandingPackets = setting.l();
            }
            else if (setting.U("FileMaskDelimiter"))
            {
                if (setting.k())
                {
                    return this.fileMaskDelimiter;
                }

                this.fileMaskDelimiter = setting.m();
            }
            else if (setting.U("ExcludeFileMask"))
            {
                if (setting.k())
                {
                    return excludeFileMask;
                }

                excludeFileMask = setting.m();
            }
            else if (setting.U("CheckFileHash") && setting.k())
            {
                // Reading runs the hash comparison. A mismatch or failure is thrown from
                // PerformAction as exception 1109 or another code unless suppressErrors is set;
                // otherwise "True" is returned.
                PerformAction(CTX_CHECKFILEHASH);
                return "True";
            }
            else if (setting.U("FreeSpace") && setting.k())
            {
                return freeSpace + "";
            }
            else if (setting.U("TotalSpace") && setting.k())
            {
                return totalSpace + "";
            }
            else if (setting.U("GetSpaceInfo") && setting.k())
            {
                // Reading this name runs the query and returns "". The results are then read
                // through FreeSpace and TotalSpace.
                if (useSftpChannel)
                {
                    sftpChannel.IM(false);
                    freeSpace = sftpChannel.MD();
                    totalSpace = sftpChannel.MI();
                }
                else
                {
                    PerformAction(CTX_GETSPACEINFO);
                }
            }
            else if (setting.U("GetSymLinkAttrs"))
            {
                if (setting.k())
                {
                    return getSymLinkAttrs + "";
                }

                // The cache is dropped only when the value really changes, so the next attribute
                // read uses the new FXP_LSTAT or FXP_STAT choice.
                if (getSymLinkAttrs != setting.X())
                {
                    getSymLinkAttrs = setting.X();
                    fileAttributes = null;
                }
            }
            else if (setting.U("NormalizeRemotePath"))
            {
                if (setting.k())
                {
                    return normalizeRemotePath + "";
                }

                normalizeRemotePath = setting.X();
            }
            else if (setting.U("AttrAccessTime") && setting.k())
            {
                // These read-only Attr* names return details of the entry being listed; see
                // currentEntryAttributes. Text fields default to "" and numeric ones to "-1".
                return currentEntryAttributes == null ? "" : FormatTime(currentEntryAttributes.B);
            }
            else if (setting.U("AttrCreationTime") && setting.k())
            {
                return currentEntryAttributes == null ? "" : FormatTime(currentEntryAttributes.f);
            }
            else if (setting.U("AttrFileType") && setting.k())
            {
                return currentEntryAttributes == null ? "-1" : (currentEntryAttributes.p) + "";
            }
            else if (setting.U("AttrGroupId") && setting.k())
            {
                return currentEntryAttributes == null ? "" : currentEntryAttributes.C;
            }
            else if (setting.U("AttrLinkCount") && setting.k())
            {
                return currentEntryAttributes == null ? "-1" : (currentEntryAttributes.U) + "";
            }
            else if (setting.U("AttrOwnerId") && setting.k())
            {
                return currentEntryAttributes == null ? "" : currentEntryAttributes.g;
            }
            else if (setting.U("AttrPermission") && setting.k())
            {
                return currentEntryAttributes == null ? "-1" : currentEntryAttributes.lsi + "";
            }
            else if (setting.U("SftpServerExec") || setting.U("ExecFallbackCommand"))
            {
                if (setting.k())
                {
                    return sftpServerExec;
                }

                sftpServerExec = setting.J();
            }
            else if (setting.U("UseFxpStat"))
            {
                if (setting.k())
                {
                    return useFxpStat + "";
                }

                useFxpStat = setting.X();
            }
            else if (setting.U("UseServerFileTime"))
            {
                if (setting.k())
                {
                    return useServerFileTime + "";
                }

                useServerFileTime = setting.X();
            }
            else if (setting.U("OpenFile") && setting.k())
            {
                // Opens for writing the file currently named on sftpChannel and returns the handle
                // as text from StringHelper2.Ux. CloseFile and SendFileData take a handle or data
                // in the text form decoded by StringHelper2.Us.
                return StringHelper2.Ux(this.OpenRemoteHandle(sftpChannel.I(), sftpChannel.A(), true));
            }
            else if (setting.U("CloseFile") && !setting.k())
            {
                ReleaseHandle(StringHelper2.Us(setting.m()));
            }
            else if (setting.U("SendFileData") && !setting.k())
            {
                byte[] data = StringHelper2.Us(setting.m());
                // The data is written at startByte on the channel's current directory and file.
                // startByte is not advanced, so repeated calls write to the same offset unless
                // StartByte is changed.
                sftpChannel.R(sftpChannel.I(), sftpChannel.A(), startByte, data.Length, data);
            }
            else if ((setting.U("UseSFTPChannel") || setting.U("EnableDirectUpload")))
            {
                if (setting.k())
                {
                    return this.useSftpChannel + "";
                }

                this.useSftpChannel = setting.X();
            }
            else if (setting.U("IgnoreMkdirPathErrors"))
            {
                if (setting.k())
                {
                    return ignoreMkdirPathErrors + "";
                }

                ignoreMkdirPathErrors = setting.X();
            }
            else if (setting.U("CopyRemoteFile") && !setting.k())
            {
                // Assigning the destination runs CTX_COPYREMOTEFILE at once, copying remoteFile to
                // it on the server.
                copyDestination = setting.m();
                PerformAction(CTX_COPYREMOTEFILE);
            }
            else if (setting.U("CopyRemoteData") && !setting.k())
            {
                // Parses "key=value" pairs separated by ";". Example:
                // "destfile=/b.dat;length=100;writeoffset=5" sets copyDestination "/b.dat",
                // copyLength 100 and copyWriteOffset 5. Length and offset start at 0 for every
                // call, so omitted keys mean 0.
                copyLength = 0;
                copyWriteOffset = 0;
                foreach (String pair in StringHelper2.U(setting.m(), ";", true))
                {
                    int separator = pair.IndexOf("=", System.StringComparison.Ordinal);
                    // A piece with no "=" or with "=" as its first character has no key and is
                    // ignored.
                    if (separator <= 0)
                    {
                        continue;
                    }
                    String key = StringHelper2.Cg(pair, 0, separator), value = StringHelper2.Gb(pair, separator + 1);
                    if (StringHelper2.GM(key, "destfile"))
                    {
                        copyDestination = value;
                    }
                    else if (StringHelper2.GM(key, "length"))
                    {
                        try
                        {
                            // A value that long.Parse rejects leaves 0 instead of failing the
                            // copy.
                            copyLength = long.Parse(value);
                        }
                        catch (Exception)
                        {
                            copyLength = 0;
                        }
                    }
                    else if (StringHelper2.GM(key, "writeoffset"))
                    {
                        try
                        {
                            copyWriteOffset = long.Parse(value);
                        }
                        catch (Exception)
                        {
                            copyWriteOffset = 0;
                        }
                    }
                }
                PerformAction(CTX_COPYREMOTEDATA);
            }
            else if (setting.U("UseUDP"))
            {
                if (setting.k())
                {
                    return this.IsTraceEnabled() + "";
                }

                // Goes through SetTraceEnabled, which swaps the transport only on a real change.
                this.SetTraceEnabled(setting.X());
            }
            else if (setting.U("ForceMakeDirectory"))
            {
                if (setting.k())
                {
                    return forceMakeDirectory + "";
                }

                forceMakeDirectory = setting.X();
            }
            else
            {
                // Names not handled here go to the base class, which returns its own value.
                return base.ApplyConfigSetting(setting);
            }

            return "";
        }

        /// <summary>
        /// Returns a formatted string for a given SFTP packet.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="outgoing">true if this is an outgoing packet, false if this is incoming.</param>
        /// <param name="verbose">true to print out the packet contents.</param>
        /// <param name="showData">if false, the contents of data packets are not displayed.</param>
        /// <returns>The formatted packet string</returns>
        public static string FormatPacketLog(BitBuffer packet, bool outgoing, bool verbose, bool showData)
        {
            // Builds one log line as "[SFTP] direction packet type (n): NAME, RequestId, Size",
            // adds per-type details, and in verbose mode appends the packet bytes formatted by
            // TextBuilder2.Rw.
            HeaderWriter sb = new HeaderWriter();
            sb.dCL("[SFTP] ");
            sb.dCL(outgoing ? "Outgoing" : "Incoming");
            sb.dCL(" packet type ");

            // Outgoing packets still carry the 4-byte length written by SendPacket, while
            // OnChannelData stores incoming packets without it. The type byte is therefore at
            // offset 4 or at offset 0.
            int start = outgoing ? 4 : 0;

            string type = "------";
            int index = packet.t(start) & 0xFF;
            sb.dCL("(" + index + ")");
            // Pads so the names line up: type 5 gives "(5)  : ", 17 gives "(17) : " and 101 gives
            // "(101): ".
            sb.dCL(index >= 100 ? ": " : index >= 10 ? " : " : "  : ");
            switch (((byte)index))
            {
                case 1:
                    type = "SSH_FXP_INIT";
                    break;
                case 2:
                    type = "SSH_FXP_VERSION";
                    break;
                case 3:
                    type = "SSH_FXP_OPEN";
                    break;
                case 4:
                    type = "SSH_FXP_CLOSE";
                    break;
                case 5:
                    type = "SSH_FXP_READ";
                    break;
                case 6:
                    type = "SSH_FXP_WRITE";
                    break;
                case 7:
                    type = "SSH_FXP_LSTAT";
                    break;
                case 8:
                    type = "SSH_FXP_FSTAT";
                    break;
                case 9:
                    type = "SSH_FXP_SETSTAT";
                    break;
                case 10:
                    type = "SSH_FXP_FSETSTAT";
                    break;
                case 11:
                    type = "SSH_FXP_OPENDIR";
                    break;
                case 12:
                    type = "SSH_FXP_READDIR";
                    break;
                case 13:
                    type = "SSH_FXP_REMOVE";
                    break;
                case 14:
                    type = "SSH_FXP_MKDIR";
                    break;
                case 15:
                    type = "SSH_FXP_RMDIR";
                    break;
                case 16:
                    type = "SSH_FXP_REALPATH";
                    break;
                case 17:
                    type = "SSH_FXP_STAT";
                    break;
                case 18:
                    type = "SSH_FXP_RENAME";
                    break;
                case 19:
                    type = "SSH_FXP_READLINK";
                    break;
                case 20:
                    type = "SSH_FXP_SYMLINK";
                    break;
                case 101:
                    type = "SSH_FXP_STATUS";
                    break;
                case 102:
                    type = "SSH_FXP_HANDLE";
                    break;
                case 103:
                    type = "SSH_FXP_DATA";
                    break;
                case 104:
                    type = "SSH_FXP_NAME";
                    break;
                case 105:
                    type = "SSH_FXP_ATTRS";
                    break;
                case 200:
                    type = "SSH_FXP_EXTENDED";
                    break;
                case 201:
                    type = "SSH_FXP_EXTENDED_REPLY";
                    break;
            }
            sb.dCL(type);

            // data is a separate reader over the same bytes, moved to start by CO(start), so the
            // detail reads below do not disturb packet.
            BitBuffer data = new BitBuffer(packet.J());
            data.CO(start);

            // FXP_INIT and FXP_VERSION carry a protocol version instead of a request id at that
            // position, so no id is printed for them.
            if (packet.t(start) != 1 && packet.t(start) != 2)
            {
                sb.dCL(", RequestId: " + packet.H(start + 1));
            }

            // Size excludes the length prefix of outgoing packets, so both directions report the
            // same value for the same packet.
            sb.dCL(", Size: " + (packet.U() - start));
            long length = 0;
            long offset = 0;
            byte[] handle = CryptoSettings.a;

            switch (packet.t(start))
            {
                case 5: // SSH_FXP_READ
                    data.O();
                    data.V();
                    handle = data.KN();
                    offset = data.KU();
                    length = data.V() & 0xFFFFFFFFL;
                    sb.dCL(" (Offset=" + offset + " Len=" + length + " Handle=" + StringHelper2.Ux(handle) + ")");
                    break;
                case 6: // SSH_FXP_WRITE
                    data.O();
                    data.V();
                    handle = data.KN();
                    offset = data.KU();
                    length = data.V() & 0xFFFFFFFFL;
                    sb.dCL(" (Offset=" + offset + " Len=" + length + " Handle=" + StringHelper2.Ux(handle) + ")");
                    // Writes and data replies can be large. Without showData the hex dump is
                    // suppressed even in verbose mode, but offset and length are still printed.
                    if (!showData)
                    {
                        verbose = false;
                    }

                    break;
                case 17: // SSH_FXP_STAT
                    data.O();
                    data.V();
                    sb.dCL(" (Path=" + data.tX("UTF-8") + ")");
                    break;
                case 7: // SSH_FXP_LSTAT
                    data.O();
                    data.V();
                    sb.dCL(" (Path=" + data.tX("UTF-8") + ")");
                    break;
                case 103: // SSH_FXP_DATA
                    data.O();
                    data.V();
                    sb.dCL(" (Len=" + data.V() + ")");
                    if (!showData)
                    {
                        verbose = false;
                    }

                    break;
                case 102: // SSH_FXP_HANDLE
                    data.O();
                    data.V();
                    handle = data.KN();
                    sb.dCL(" (Handle=" + StringHelper2.Ux(handle) + ")");
                    break;
                case 3: // SSH_FXP_OPEN
                    data.O();
                    data.V();
                    sb.dCL(" (Path=" + data.tX("UTF-8") + ")");
                    break;
                case 4: // SSH_FXP_CLOSE
                    data.O();
                    data.V();
                    handle = data.KN();
                    sb.dCL(" (Handle=" + StringHelper2.Ux(handle) + ")");
                    break;
            }

            // The hex dump covers the bytes from the type byte to the end, again without the
            // length prefix.
            if (verbose)
            {
                TextBuilder2 sb2 = new TextBuilder2();
                sb2.R("\r\n");
                sb2.Rw(packet.D(start, packet.U() - start));
                sb.dCL(sb2.b());
            }
            String text = sb.W();
            return text;
        }

        /// <summary>
        /// Logs a packet.
        /// </summary>
        public void LogPacket(BitBuffer packet, bool outgoing)
        {
            // Packets are logged only above level 1, and above level 2 the hex dump is added.
            // Whether data payloads appear follows SshSessionBase.GetTls12SignatureAlgorithms.
            if (this.GetLogLevel() <= 1)
            {
                return;
            }

            LogEvent(this.GetLogLevel(), FormatPacketLog(packet, outgoing, (this.GetLogLevel() > 2), ((SshSessionBase)this).GetTls12SignatureAlgorithms()), "Info");
        }

        /// <summary>
        /// Used to set the remote folder without contacting the server.
        /// </summary>
        private void SetRemotePathDirect(string path)
        {
            // Direct assignment, without lock(x) and without canonicalization.
            remotePath = path;
        }

        private bool IsTransferInProgress()
        {
            bool transferring = false;
            lock (((CryptoSettings)this).x)
            {
                // Only these three actions run loops that check interrupted, which is why
                // FlushOutput waits for them instead of flushing directly.
                transferring = currentAction == CTX_DOWNLOAD || currentAction == CTX_UPLOAD ||
                  currentAction == CTX_LIST;
            }

            return transferring;
        }

        internal override void FlushOutput()
        {
            // Without a connection no request can be outstanding, so the call does nothing.
            if (IsConnected() == false)
            {
                return;
            }

            // Computed before the lock below, which reenters the same monitor.
            bool transferring = IsTransferInProgress();

            lock (((CryptoSettings)this).x)
            {
                // already interrupted?
                if (interrupted == true)
                {
                    return;
                }

                // Set once per action. PerformAction clears it when the next action starts, and a
                // second FlushOutput within the same action returns above without repeating the
                // steps below.
                interrupted = true;
                DictionaryHelper.Y(((CryptoSettings)this).x);
            }

            if (transferring == false)
            {
                // Outside a transfer or listing, nothing polls interrupted, so the base flush and
                // Y(false, false) are called directly.
                base.FlushOutput();

                Y(false, false);
            }
            else if (DictionaryHelper.I() != ((ClientBase)this).b())
            {
                // During a download, upload or listing, this keeps calling @as until currentAction
                // changes, which happens when PerformAction's finally block restores the previous
                // action. The wait is skipped when DictionaryHelper.I() equals
                // ((ClientBase)this).b().
                int action = currentAction;
                while (action == currentAction)
                {
                    @as();
                }
            }
        }

        /// <summary>
        /// Opens the SFTP channel if it is not open yet.
        /// </summary>
        private void EnsureChannel()
        {
            lock (((CryptoSettings)this).x)
            {
                // A second caller arriving while a channel is being built keeps calling @as here,
                // then finds sftpChannel set and returns.
                while (openingChannel)
                {
                    @as();
                }

                if (sftpChannel != null)
                {
                    return;
                }

                // The flag is cleared in the finally block even when opening throws, so waiting
                // callers are not stuck.
                openingChannel = true;
                try
                {
                    // double check to ensure a context switch didn't open the channel for us
                    if (sftpChannel != null)
                    {
                        return;
                    }

                    // Searches for a free id, starting at NextChannelId and wrapping with
                    // GetMaxChannelCount(). Example with a maximum of 8: start 3 with 3 and 4
                    // taken gives 5. If every id is taken, the search comes back to 3 and throws
                    // 1020.
                    int channelId = NextChannelId;

                    while (DictionaryHelper.Y(channels, "" + channelId) != null)
                    {
                        channelId = (channelId + 1) % GetMaxChannelCount();
                        if (channelId == NextChannelId)
                        {
                            throw new PgpException(1020, "No channels available.");
                        }
                    }
                    NextChannelId = channelId;

                    LogInfo("Attempting to open \"session\" channel [" + channelId + "].");
                    // The new channel gets the session's current settings. Only SetAllowOverwrite
                    // also updates an existing channel; other settings changed later affect only
                    // channels created after the change.
                    sftpChannel = new SftpChannel((SshSessionBase)this, "session", "" + channelId);
                    sftpChannel.c(channelId, GetMaxWindowSize(), GetMaxPacketSize());
                    DictionaryHelper.D(channels, "" + channelId, sftpChannel);
                    sftpChannel.I(this.overwrite);
                    sftpChannel.H(transferMode);
                    sftpChannel.S(allowBackslashInName);
                    sftpChannel.X(maxFileData);
                    sftpChannel.k(localEol);
                    sftpChannel.c(protocolVersion);
                    sftpChannel.jS(channelWaitTime);
                    sftpChannel.MH(sftpServerExec);
                    sftpChannel.jj(fileTimeFormat);
                    sftpChannel.uE(this);
                }
                finally
                {
                    openingChannel = false;
                }
            }
        }

        /// <summary>
        /// Performs the given action.
        /// </summary>
        /// <param name="action">Action code to perform.</param>
        private void PerformAction(int action)
        {
            // previousAction holds the action that was current on entry. Because of the busy check
            // below, it is CTX_IDLE whenever an action actually runs.
            int previousAction;

            // Deciding whether the action may start and claiming currentAction happen under one
            // lock(x), so two threads cannot both find CTX_IDLE and start together.
            lock (((CryptoSettings)this).x)
            {
                previousAction = currentAction;
                // The stop request used by Close. It never becomes currentAction; FlushOutput
                // raises the interrupt flag that running loops check.
                if (action == CTX_IDLE)
                {
                    this.FlushOutput();
                    return;
                }

                // Rejects a second action while one runs, including a nested call from inside an
                // action. This is why the auto-reconnect below runs before currentAction is
                // claimed.
                if (currentAction != CTX_IDLE)
                {
                    throw (new PgpException(143,
                    "Busy performing current action."));
                }

                // These four codes skip the connection test. The constructor relies on that to run
                // CTX_CHANGEDIRECTORY before connecting.
                switch (action)
                {
                    case CTX_CONNECT:
                    case CTX_NONE:
                    case CTX_CHANGEDIRECTORY:
                    case CTX_LOGOFF:
                        break;
                    default:
                        if (IsConnected() == false)
                        {
                            // The reconnect re-enters PerformAction on the same thread while
                            // lock(x) is held, which a C# monitor allows. It finds CTX_IDLE, runs
                            // CTX_CONNECT and restores CTX_IDLE before this call claims
                            // currentAction.
                            if (autoReconnect == true)
                            {
                                this.StartAction(CTX_CONNECT);
                            }
                            else
                            {
                                throw (new PgpException(32000,
                                "Connection disconnected."));
                            }
                        }

                        break;
                }

                currentAction = action;
                // Clearing the flag here limits an interrupt to the action that was running when
                // it arrived.
                this.interrupted = false;
            }

            ResetNegotiation();

            // Cleared for this run. The catch below records a failure and the finally block
            // rethrows it after cleanup.
            lastError = null;
            try
            {
                BitBuffer request = null, response = null;

                switch (action)
                {
                    case CTX_CONNECT:
                        base.ResetConnectionState();

                        ResetNegotiation();

                        // Dropping any previous separate channel makes a later EnsureChannel build
                        // a new one over the new connection.
                        sftpChannel = null;
                        sessionChannel = SetSslEnabledCipherSuites("session");

                        // request the 'sftp' subsytem
                        try
                        {
                            // Most servers offer SFTP as the "sftp" subsystem. Only a PgpException
                            // from that request triggers the exec fallback; any other exception
                            // propagates.
                            RequestService(sessionChannel, "subsystem", "sftp");
                        }
                        catch (PgpException)
                        {
                            if (StringHelper2.Ha(sftpServerExec) == true)
                            {
                                LogInfo("Request for sftp subsystem failed, fallback command is empty.");
                                // With no fallback command, the original subsystem failure is
                                // rethrown.
                                throw;
                            }

                            LogInfo("Request for sftp subsystem failed, attempting fallback.");
                            RequestService(sessionChannel, "exec", sftpServerExec);
                        }

                        // FXP_INIT carries the offered version where other packets carry a request
                        // id. SendPacket skips id stamping for this type, so the version survives.
                        request = SftpPacketFactory.J(FXP_INIT);
                        request.CI(this.protocolVersion);

                        // wait for version packet to verify that the subsystem is present
                        response = SendAndReceive(request, FXP_VERSION, 0, "FXP initialization");

                        // determine the protocol draft version that both sides will use
                        int serverVersion = response.V();
                        // Both sides use the lower version. Offering 3 to a server that answers 6
                        // gives 3, and offering 6 through ProtocolVersion to a server that answers
                        // 3 also gives 3.
                        NegotiatedVersion = Math.Min(this.protocolVersion, serverVersion);

                        serverExtensions.Clear();
                        // The rest of the VERSION reply is read as extension name/value string
                        // pairs until it is used up, and every pair is kept in serverExtensions.
                        while (response.c() < response.U())
                        {
                            string extensionName = response.Kc();
                            string extensionValue = response.Kc();

                            DictionaryHelper.D(serverExtensions, extensionName, extensionValue);

                            // The "newline" extension is honoured only above version 3. A version
                            // 3 session keeps the default serverEol even if the server sends it.
                            if (NegotiatedVersion > 3 && extensionName.Equals("newline"))
                            {
                                // override initial remote eol
                                serverEol = StringHelper2.aG(extensionValue);
                            }
                        }

                        LogInfo("Negotiated SFTP protocol draft version: " + NegotiatedVersion);

                        // verify initial remote directory
                        if (canonicalizePaths == true)
                        {
                            // Resolves the starting directory. Straight after construction
                            // remotePath is ".", which NormalizePath leaves unchanged because it
                            // ends with ".". REALPATH then returns the server's directory for ".",
                            // and Canonicalize appends SlashText if it is missing.
                            try
                            {
                                remotePath = Canonicalize(NormalizePath(remotePath));
                            }
                            catch (PgpException e)
                            {
                                String message = "Could not resolve initial remote path \"" + remotePath + "\": " + e.I();
                                // Keeps the original error code and only prefixes the message with
                                // the path that failed.
                                throw new PgpException(e.D(), message);
                            }
                        }
                        break;
                    case CTX_LOGOFF:
                        // Runs the base logoff only; no SFTP packet is sent first.
                        base.Logoff();
                        break;
                    case CTX_NONE:
                        break;
                    case CTX_DOWNLOAD:
                        // Chooses the pipelined loop or the one-request-at-a-time loop.
                        if (asyncTransfer)
                        {
                            DownloadAsync();
                        }
                        else
                        {
                            DownloadSync();
                        }

                        break;
                    case CTX_UPLOAD:
                    // Plain upload and resume share the loops, which read currentAction to choose
                    // between opening directly and first fetching the remote size.
                    case CTX_UPLOADRESUME:
                        if (asyncTransfer)
                        {
                            UploadAsync();
                        }
                        else
                        {
                            UploadSync();
                        }

                        break;
                    case CTX_CREATEFILE:
                        {
                            string path = "";

                            // A path starting with the prefix built by
                            // SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S) is used
                            // as given; any other path is joined onto remotePath.
                            if (actionPath.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal))
                            {
                                path = actionPath;
                            }
                            else
                            {
                                path = SftpPacketFactory.m(allowBackslashInName, remotePath, actionPath);
                            }

                            FileTransfer transfer = null;
                            try
                            {
                                // The file is created by opening it, with currentAction
                                // CTX_CREATEFILE passed on as the open mode. The handle is
                                // released in the finally block right away. When the open throws,
                                // transfer stays null and nothing is closed.
                                transfer = OpenTransfer(path, 0);
                            }
                            finally
                            {
                                if (transfer != null)
                                {
                                    ReleaseHandle(transfer.D());
                                }
                            }

                            break;
                        }
                    case CTX_DELETEFILE:
                        {
                            string path = "";

                            if (actionPath.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal))
                            {
                                path = actionPath;
                            }
                            else
                            {
                                path = SftpPacketFactory.m(allowBackslashInName, remotePath, actionPath);
                            }

                            // The path is encoded with this.an(), as every path in this class is,
                            // and any status other than 0 fails the delete with 1103.
                            request = SftpPacketFactory.J(FXP_REMOVE);
                            request.W(path, this.an());
                            SendAndReceive(request, FXP_STATUS, 0, "File delete");
                            break;
                        }
                    case CTX_RENAME:
                        {
                            string toPath = actionPath;

                            if (!actionPath.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal))
                            {
                                toPath = SftpPacketFactory.m(allowBackslashInName, remotePath, toPath);
                            }

                            // Refused locally with 1104 before anything is sent when version 1 was
                            // negotiated.
                            if (NegotiatedVersion == 1)
                            {
                                String message = "Server does not support renaming (version " + NegotiatedVersion + ").";
                                throw (new PgpException(1104, message));
                            }

                            // The source is always remoteFile joined onto remotePath, even when
                            // remoteFile itself starts with the absolute prefix.
                            String fromPath = SftpPacketFactory.m(allowBackslashInName, remotePath, remoteFile);

                            request = SftpPacketFactory.J(FXP_RENAME);
                            request.W(fromPath, this.an());
                            request.W(toPath, this.an());
                            SendAndReceive(request, FXP_STATUS, 0, "File rename");
                            break;
                        }
                    case CTX_LIST:
                        ReadDirectoryListing();
                        break;
                    case CTX_MAKEDIRECTORY:
                        {
                            String path = null;

                            // A leading SlashText starts from the root; otherwise components are
                            // added below remotePath.
                            if (actionPath.StartsWith(AlgorithmCatalog.SlashText, System.StringComparison.Ordinal))
                            {
                                path = "/";
                            }
                            else
                            {
                                path = remotePath;
                            }

                            // The components are joined one by one, so "a/b/c" below "/home/u/"
                            // visits "/home/u/a", then ".../a/b", then ".../a/b/c", as joined by
                            // SftpPacketFactory.m.
                            String[] dirNames = StringHelper2.GD(actionPath, AlgorithmCatalog.SlashText);

                            // In this mode every parent is attempted blindly and its errors are
                            // swallowed, so parents that already exist cost one failed request
                            // each. Only the last component must succeed.
                            if (ignoreMkdirPathErrors)
                            {
                                for (int i = 0; i < dirNames.Length - 1; ++i)
                                {
                                    path = SftpPacketFactory.m(allowBackslashInName, path, dirNames[i]);

                                    request = SftpPacketFactory.J(FXP_MKDIR);
                                    request.W(path, this.an());
                                    // The trailing 0 is an empty attribute block. Version 4 and
                                    // above also need the type byte after it.
                                    request.CI(0);

                                    if (NegotiatedVersion >= 4)
                                    {
                                        request.CX(2); // type of directory
                                    }

                                    try
                                    {
                                        SendAndReceive(request, FXP_STATUS, 0, "Make directory");
                                    }
                                    catch (PgpException)
                                    {
                                    }
                                }

                                // The final component is sent outside the loop so that its failure
                                // is thrown, unlike the parents above.
                                path = SftpPacketFactory.m(allowBackslashInName, path, dirNames[dirNames.Length - 1]);

                                request = SftpPacketFactory.J(FXP_MKDIR);
                                request.W(path, this.an());
                                request.CI(0);

                                if (NegotiatedVersion >= 4)
                                {
                                    request.CX(2); // type of directory
                                }

                                SendAndReceive(request, FXP_STATUS, 0, "Make directory");
                            }
                            else
                            {
                                for (int i = 0; i < dirNames.Length; ++i)
                                {
                                    path = SftpPacketFactory.m(allowBackslashInName, path, dirNames[i]);

                                    // Components that already exist are skipped. With
                                    // forceMakeDirectory, CheckRemotePath counts only entries
                                    // whose attributes.lsg is true, and the last component is
                                    // always sent. Example: with "a/b", where "a" exists and "b"
                                    // does not, only "b" is created.
                                    if ((!forceMakeDirectory || i != dirNames.Length - 1) && CheckRemotePath(path, true))
                                    {
                                        continue;
                                    }

                                    request = SftpPacketFactory.J(FXP_MKDIR);
                                    request.W(path, this.an());
                                    request.CI(0);

                                    if (NegotiatedVersion >= 4)
                                    {
                                        request.CX(2); // type of directory
                                    }

                                    SendAndReceive(request, FXP_STATUS, 0, "Make directory");
                                }
                            }

                            break;
                        }
                    case CTX_REMOVEDIRECTORY:
                        {
                            string path = "";

                            // Here "absolute" means starting with AlgorithmCatalog.SlashText,
                            // unlike the prefix from SftpPacketFactory.m that other actions test.
                            if (actionPath.StartsWith(AlgorithmCatalog.SlashText, System.StringComparison.Ordinal))
                            {
                                path = actionPath;
                            }
                            else
                            {
                                path = SftpPacketFactory.m(allowBackslashInName, remotePath, actionPath);
                            }

                            request = SftpPacketFactory.J(FXP_RMDIR);
                            request.W(path, this.an());
                            SendAndReceive(request, FXP_STATUS, 0, "Remove directory");

                            break;
                        }
                    case CTX_CHANGEDIRECTORY:
                        {
                            String realName = actionPath;

                            // An empty argument means the current directory, written ".".
                            if (realName == null || realName.Length == 0)
                            {
                                // empty path, point at current directory
                                realName = ".";
                            }

                            // "." is never joined, so an empty argument resolves "." itself on the
                            // server rather than remotePath. Example: remotePath "/home/u/" with
                            // argument "docs" becomes "docs" joined onto "/home/u/".
                            if (remotePath != null && remotePath.Length > 0 && !realName.Equals("."))
                            {
                                realName = SftpPacketFactory.m(allowBackslashInName, remotePath, realName);
                            }

                            // Canonicalization needs the server. Before connecting, the joined
                            // path is stored as it is, which is how remotePath becomes "." during
                            // construction.
                            if (IsConnected() == true && canonicalizePaths == true)
                            {
                                // determine actual real name for the directory
                                realName = Canonicalize(NormalizePath(realName));
                            }

                            remotePath = realName;

                            // The old listing belonged to the old directory, so it is emptied.
                            listEntries.Clear();
                            break;
                        }
                    case CTX_SETREMOTEPROPS:
                        {
                            // The attributes come from LoadFileAttributes or the caller. There is
                            // nothing to send without them, so 1100 is thrown before any request.
                            if (fileAttributes == null)
                            {
                                String message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                                throw (new PgpException(1100, message));
                            }

                            FileTransfer transfer = null;
                            try
                            {
                                if (sftpChannel != null)
                                {
                                    sftpChannel.D(remotePath, remoteFile);
                                }

                                // From version 4 the attributes are set through an open handle.
                                // Older versions use the path form below.
                                if (NegotiatedVersion >= 4)
                                {
                                    transfer = OpenTransfer(remoteFile, startByte);
                                }

                                if (transfer != null)
                                {
                                    // use handle method
                                    request = SftpPacketFactory.J(FXP_FSETSTAT);
                                    request.CV(transfer.D());
                                }
                                else
                                {
                                    // use path method
                                    String path = SftpPacketFactory.m(allowBackslashInName, remotePath, remoteFile);

                                    request = SftpPacketFactory.J(FXP_SETSTAT);
                                    request.W(path, this.an());
                                }

                                // The attribute block is written in the layout of the negotiated
                                // version.
                                fileAttributes.W(request, NegotiatedVersion);
                                SendAndReceive(request, FXP_STATUS, 0, "Set file properties");
                            }
                            finally
                            {
                                // The handle is closed only if it was opened and the connection is
                                // still up, so a dropped connection does not cause a second error.
                                if (NegotiatedVersion >= 4 && IsConnected() == true && transfer != null)
                                {
                                    ReleaseHandle(transfer.D()); // close file
                                }
                            }

                            // reload the properties that were just set
                            fileAttributes = GetFileProperties(remoteFile, getSymLinkAttrs);
                            break;
                        }
                    case CTX_GETREMOTEPROPS:
                        // The link itself is queried instead of its target when getSymLinkAttrs is
                        // set.
                        fileAttributes = GetFileProperties(remoteFile, getSymLinkAttrs);
                        break;
                    case CTX_CHECKFILEHASH:
                        CheckFileHash();
                        break;
                    case CTX_GETSPACEINFO:
                        QuerySpaceInfo();
                        break;
                    case CTX_COPYREMOTEFILE:
                        CopyRemoteFile();
                        break;
                    case CTX_COPYREMOTEDATA:
                        CopyRemoteData();
                        break;
                }
            }
            catch (PgpException e)
            {
                // The failure is reported to the event sink first and rethrown later from the
                // finally block.
                NotifyError(e.D(), e.I());

                lastError = e;
            }
            finally
            {
                // Pending events are processed before the action is marked finished.
                ProcessPendingEvents();
                lock (((CryptoSettings)this).x)
                {
                    // keep the path of a connect action
                    if (currentAction != CTX_CONNECT)
                    {
                        // currentAction still holds this run's action here. Only a CTX_CONNECT run
                        // keeps actionPath; every other action consumes its argument.
                        actionPath = "";
                    }

                    // Returns the session to the state it had on entry, which is CTX_IDLE for
                    // every action that got past the busy check.
                    currentAction = previousAction; // back to previous state
                    // The recorded failure is thrown from the finally block, after cleanup and
                    // after the sink was told through NotifyError.
                    if (lastError != null && suppressErrors == false)
                    {
                        throw lastError;
                    }

                    ((CryptoSettings)this).D();
                }

                // Runs after the lock is released, whether or not the action failed.
                if (sftpChannel != null)
                {
                    sftpChannel.duM();
                }
            }
        }

        /// <summary>
        /// Returns the file properties of the queried remote file.
        /// </summary>
        /// <param name="path">The remote file.</param>
        /// <param name="linkAttributes">true to query the attributes of a symbolic link itself.</param>
        /// <returns>The file properties.</returns>
        private FileAttributes2 GetFileProperties(string path, bool linkAttributes)
        {
            // Relative names are joined onto remotePath; names with the absolute prefix are used
            // as given.
            if (path.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
            {
                path = SftpPacketFactory.m(allowBackslashInName, remotePath, path);
            }

            if (useFxpStat == true)
            {
                // FXP_LSTAT reports on the link itself and FXP_STAT on what it points to.
                BitBuffer request = SftpPacketFactory.J((byte)(linkAttributes == true ? FXP_LSTAT : FXP_STAT));
                request.W(path, this.an());

                if (NegotiatedVersion >= 4)
                {
                    // Version 4 and above send a flags word asking for attributes. 65535 sets all
                    // 16 low bits, so every attribute the server offers is requested.
                    request.CI(65535);
                }

                BitBuffer response = SendAndReceive(request, FXP_ATTRS, 0, "Get file properties");

                return new FileAttributes2(response, NegotiatedVersion);
            }

            // The fallback without STAT lists remotePath and looks for an entry named exactly
            // remoteFile. The path argument only decides whether to use the stat form.
            OpenRemoteDirectory(remotePath);

            /* Uses SSH_FXP_READDIR to retrieve file attributes */
            bool endList = false;

            try
            {
                do
                {
                    /* need to check interrupt concurrently since we could
                       be busy reading a huge directory listing */
                    CheckInterrupt();

                    BitBuffer request = SftpPacketFactory.J(FXP_READDIR);
                    request.CV(directoryHandle);

                    // Status 1 is allowed here, so the end of the listing arrives as an FXP_STATUS
                    // packet rather than an exception.
                    BitBuffer response = SendAndReceive(request, FXP_NAME, 1, "Read remote directory");

                    if (SshSessionBase.GetPacketType(response) == FXP_NAME)
                    {
                        int count = response.V();

                        for (int k = 0; k < count; ++k)
                        {
                            string name = response.tX(this.an());
                            // Version 3 and below send a long name after each file name. It must
                            // be read and discarded to reach the attributes.
                            if (NegotiatedVersion <= 3)
                            {
                                response.tX(this.an());
                            }

                            FileAttributes2 attributes = new FileAttributes2(response, NegotiatedVersion);

                            if (name.Equals(remoteFile) == true)
                            {
                                // The first match is returned. The finally block still closes the
                                // directory handle.
                                return attributes;
                            }
                        }
                    }
                    else if (SshSessionBase.GetPacketType(response) == FXP_STATUS)
                    {
                        endList = true;
                    }
                }
                while (endList == false);
            }
            finally
            {
                CloseRemoteDirectory();
            }

            // The whole listing was read without a match, so null is returned.
            return null;
        }

        /// <summary>
        /// Checks the remote file's hash against the local file's hash.
        /// </summary>
        private void CheckFileHash()
        {
            FileTransfer transfer = null;
            try
            {
                // Opened with currentAction CTX_CHECKFILEHASH at startByte, only to obtain a
                // handle for the hash request.
                transfer = OpenTransfer(remoteFile, startByte);

                BitBuffer request = SftpPacketFactory.J(FXP_EXTENDED);
                request.CG("check-file-handle");
                request.CV(transfer.D());
                // Offers the algorithms in preference order; md5 is offered only when
                // CryptoSettings.evv is false.
                request.CG(CryptoSettings.evv ? "sha256,sha224,sha384,sha512,sha1" : "sha256,sha224,sha384,sha512,sha1,md5");
                request.CD(0L); // start block
                request.CD(0L); // block length; 0 means from position to end of file
                request.CI(0); // reserved; SHOULD be zero

                BitBuffer response = SendAndReceive(request, FXP_EXTENDED_REPLY, 0, "Check file hash");

                // The reply names the algorithm the server chose, and the local hash is computed
                // with that same algorithm.
                string algorithm = response.Kc();
                byte[] remoteHash = response.CO(response.F());
                ByteBuffer2 localHash = new ByteBuffer2();
                long localSize;
                try
                {
                    // Hashes the whole local file from offset 0. If this throws, localHash stays
                    // empty, the length test below fails for any non-empty remote hash, and 1109
                    // is thrown.
                    localSize = new FileHandle(localFile).I();
                    localHash.q(SftpPacketFactory.c(localFile, 0L, localSize, algorithm));
                }
                catch (Exception)
                {
                }

                // Equal length and equal bytes mean a match. Any difference, including a different
                // length, ends in 1109.
                if (localHash.O() == remoteHash.Length)
                {
                    bool equal = true;
                    for (int k = 0; k < remoteHash.Length; ++k)
                    {
                        if (localHash.vN(k) != remoteHash[k])
                        {
                            equal = false;
                            break;
                        }
                    }

                    if (equal == true)
                    {
                        return;
                    }
                }

                throw new PgpException(1109,
                "Hashes do not match. The remote file is different from the localfile.");
            }
            finally
            {
                if (transfer != null)
                {
                    // The handle is closed whether the hashes matched, differed or the request
                    // failed.
                    ReleaseHandle(transfer.D());
                }
            }
        }

        /// <summary>
        /// Queries the free and total disk space on the server.
        /// </summary>
        private void QuerySpaceInfo()
        {
            BitBuffer request = SftpPacketFactory.J(FXP_EXTENDED);
            request.CG("statvfs@openssh.com");
            request.CG(remotePath);
            BitBuffer response = new BitBuffer();

            try
            {
                response = SendAndReceive(request, FXP_EXTENDED_REPLY, 0, "Statvfs");

                long blockSize = 0, totalBlocks = 0, freeBlocks = 0;

                /* read file system block size */
                blockSize = response.KU();

                /* ignore fundamental block size */
                response.KU();

                totalBlocks = response.KU();
                freeBlocks = response.KU();

                /* ignore the remaining fields */
                response.KU();
                response.KU();
                response.KU();
                response.KU();
                response.KU();
                response.KU();
                response.KU();

                // Both sizes are in bytes. A block size of 4096 with 1000 free blocks gives
                // freeSpace 4096000.
                freeSpace = freeBlocks * blockSize;
                totalSpace = totalBlocks * blockSize;

                return;
            }
            catch (Exception e1)
            {
                // Failure is reported and the code falls through to the second extension below; it
                // is not thrown.
                freeSpace = totalSpace = 0;
                NotifyError(e1.GetHashCode(), PgpException.D(e1));
            }

            request = SftpPacketFactory.J(FXP_EXTENDED);
            // The "space-available" extension is the fallback. Its reply holds four 64-bit sizes
            // and one 32-bit value.
            request.CG("space-available");
            request.CG(remotePath);
            response = new BitBuffer();

            try
            {
                response = SendAndReceive(request, FXP_EXTENDED_REPLY, 0, "Query available space");
            }
            catch (Exception e2)
            {
                // When both extensions fail, the sizes stay 0 and the only signs are the two
                // reported errors.
                freeSpace = totalSpace = 0;
                NotifyError(e2.GetHashCode(), PgpException.D(e2));
                return;
            }

            try
            {
                long space1 = 0, space2 = 0, space3 = 0, space4 = 0;

                space1 = response.KU();
                space2 = response.KU();
                space3 = response.KU();
                space4 = response.KU();
                response.V(); /* ignored */

                /* prefer the values for the user, fall back to the values for the file system */
                freeSpace = (space2 > 0) ? space2 : space4;
                // A positive value is taken first, otherwise the alternative. Example: space2 = 0
                // and space4 = 500 gives freeSpace 500.
                totalSpace = (space1 > 0) ? space1 : space3;
            }
            catch (Exception)
            {
                freeSpace = totalSpace = 0;
            }
        }

        /// <summary>
        /// Copies the remote file to another remote location on the server.
        /// </summary>
        public void CopyRemoteFile()
        {
            string src = remoteFile;
            // Source and destination are each joined onto remotePath unless they already start
            // with the absolute prefix.
            if (src.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
            {
                src = SftpPacketFactory.m(allowBackslashInName, remotePath, remoteFile);
            }

            string dst = copyDestination;
            if (dst.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
            {
                dst = SftpPacketFactory.m(allowBackslashInName, remotePath, copyDestination);
            }

            BitBuffer buff = SftpPacketFactory.J(FXP_EXTENDED);
            buff.CG("copy-file");
            buff.CG(src);
            buff.CG(dst);
            // The overwrite flag is sent as the last field of the copy-file request.
            buff.Z(overwrite);

            // Only the status is awaited. Nothing on the client confirms the copy beyond a 0
            // status.
            SendAndReceive(buff, FXP_STATUS, 0, "Copy remote file");
        }

        /// <summary>
        /// Copies a range of the remote file into another remote file on the server.
        /// </summary>
        public void CopyRemoteData()
        {
            FileTransfer src = null;
            FileTransfer dst = null;
            try
            {
                String path = remoteFile;
                if (path.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
                {
                    path = SftpPacketFactory.m(allowBackslashInName, remotePath, remoteFile);
                }

                try
                {
                    // Switching currentAction makes OpenTransfer open the source with the download
                    // mode, including its attribute lookup. The finally block restores
                    // CTX_COPYREMOTEDATA even if the open throws.
                    currentAction = CTX_DOWNLOAD;
                    src = OpenTransfer(path, 0);
                }
                finally
                {
                    currentAction = CTX_COPYREMOTEDATA;
                }

                String path2 = copyDestination;
                if (path2.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
                {
                    path2 = SftpPacketFactory.m(allowBackslashInName, remotePath, copyDestination);
                }

                try
                {
                    // The destination is opened with the upload mode at copyWriteOffset, and
                    // CTX_COPYREMOTEDATA is restored in the same way.
                    currentAction = CTX_UPLOAD;
                    dst = OpenTransfer(path2, copyWriteOffset);
                }
                finally
                {
                    currentAction = CTX_COPYREMOTEDATA;
                }

                BitBuffer pkt = SftpPacketFactory.J(FXP_EXTENDED);
                pkt.CG("copy-data");
                pkt.CV(src.D());
                // startByte is the read offset in the source. A length of 0 is sent unchanged when
                // the CopyRemoteData text gave no length.
                pkt.CD(startByte); // readoffset
                pkt.CD(copyLength); // length
                pkt.CV(dst.D());
                pkt.CD(copyWriteOffset); // writeoffset

                SendAndReceive(pkt, FXP_STATUS, 0, "Copy remote data");
            }
            finally
            {
                // Both handles are closed with CloseHandle directly, not through ReleaseHandle,
                // even in channel mode.
                if (src != null)
                    CloseHandle(src.D());
                if (dst != null)
                    CloseHandle(dst.D());
            }
        }

        /// <summary>
        /// Sends a packet and waits for its response.
        /// </summary>
        /// <param name="packet">The packet buffer to transmit.</param>
        /// <param name="expectedType">Type of packet expected in response.</param>
        /// <param name="allowedStatus">A status code that is not treated as an error, or -1 to skip validation.</param>
        /// <param name="context">Describes the operation in error messages.</param>
        /// <returns>The response packet.</returns>
        private BitBuffer SendAndReceive(BitBuffer packet, byte expectedType, int allowedStatus, string context)
        {
            // Sends one request and waits for its reply. The expected id is requestId as read
            // after SendPacket, which is the id SendPacket just stamped, so this call pairs with
            // exactly one reply.
            BitBuffer response;
            try
            {
                lock (((CryptoSettings)this).x)
                {
                    waitingForResponse = true;
                    // Reset so that callers checking lastStatusCode after the call see only this
                    // reply's status.
                    lastStatusCode = 0;
                }

                SendPacket(packet);

                response = ReceiveResponse(expectedType, allowedStatus, requestId, context);
            }
            finally
            {
                lock (((CryptoSettings)this).x)
                {
                    // Cleared even when sending or waiting throws.
                    waitingForResponse = false;
                    DictionaryHelper.Y(((CryptoSettings)this).x);
                }
            }

            return response;
        }

        /// <summary>
        /// Sends a raw SFTP packet and returns the raw response.
        /// </summary>
        private string SendRawPacket(string data)
        {
            // Sends caller-supplied bytes as a packet body and returns the raw reply.
            byte[] bytes = DecodeStringToBytes(data);

            BitBuffer request = new BitBuffer();
            // Four placeholder bytes for the length, which SendPacket fills in. Unless the first
            // byte is FXP_INIT, bytes 5 to 8 are overwritten with a fresh request id.
            request.CI(0);
            request.b(bytes);

            // Expected type 0 with allowed status -1 skips the type and status checks.
            // ReceiveResponse still compares the reply id for anything other than FXP_VERSION.
            BitBuffer response = SendAndReceive(request, (byte)0, -1, "");
            string result = EncodeBytesToString(response.J());
            return result;
        }

        /// <summary>
        /// Returns whether the session is ready to send packets.
        /// </summary>
        protected internal override bool AreKeysActive()
        {
            // Reports not ready while a rekey is running, so SendPacket holds new packets until
            // the rekey ends.
            bool active = base.AreKeysActive() && isRekeying == false;
            return active;
        }

        private void SendPacket(BitBuffer packet)
        {
            // Only one caller can send at a time
            lock (((CryptoSettings)this).x)
            {
                // Only one packet is written at a time; other callers keep calling @as until the
                // sender finishes.
                while (sending == true)
                {
                    @as(); // Sender is busy
                }

                // Waits for AreKeysActive, which also covers the rekey window.
                while (AreKeysActive() == false)
                {
                    @as(); // wait until the session is ready
                }

                sending = true;
            }

            try
            {
                // add the packet length
                packet.l(0, (long)(packet.U() - 4));

                // Offset 4 is the type byte. Every packet except FXP_INIT carries its request id
                // at offset 5.
                if (packet.t(4) != FXP_INIT)
                {
                    // add the request id
                    packet.l(5, (long)(++requestId));
                }

                // The whole buffer, prefix included, goes to sessionChannel as one write.
                sessionChannel.I(packet.p(), 0, packet.U());
            }
            finally
            {
                // Logged even when the write fails, so the failed packet appears in the log.
                LogPacket(packet, true);

                lock (((CryptoSettings)this).x)
                {
                    sending = false;
                    DictionaryHelper.Y(((CryptoSettings)this).x);
                }
            }
        }

        /// <summary>
        /// Waits for the next packet to arrive, validates it and returns it.
        /// </summary>
        /// <param name="expectedType">Type of packet expected in response.</param>
        /// <param name="allowedStatus">A status code that is not treated as an error, or -1 to skip validation.</param>
        /// <param name="expectedId">Request id of packet expected in response.</param>
        /// <param name="context">Describes the operation in error messages.</param>
        /// <returns>The response packet.</returns>
        protected internal BitBuffer ReceiveResponse(int expectedType, int allowedStatus, int expectedId, string context)
        {
            // Called by SendAndReceive and directly by the pipelined loops, which have already
            // picked the id they expect. It waits for any packet in responses and fails with 1001
            // if the connection drops while waiting.
            lock (((CryptoSettings)this).x)
            {
                waitingForResponse = true;

                try
                {
                    while (responses.Count == 0)
                    {
                        @as();

                        if (IsConnected() == false)
                        {
                            string message = "Encountered error while waiting for packet: server disconnected.";
                            throw new PgpException(1001, message);
                        }
                    }
                }
                finally
                {
                    waitingForResponse = false;
                    DictionaryHelper.Y(((CryptoSettings)this).x);
                }
            }

            // The packet is always taken from the front, so callers must expect replies in the
            // order they are queued.
            BitBuffer response = (BitBuffer)responses[0];
            responses.RemoveAt(0);
            int type = SshSessionBase.GetPacketType(response);

            try
            {
                // FXP_VERSION has no request id; every other reply must carry the expected id or
                // the call fails with 1105.
                if (type != FXP_VERSION)
                {
                    lastResponseId = response.V();
                    if (lastResponseId != expectedId)
                    {
                        String message = String.Concat(new object[] { context, " failed: received invalid response from server (expected response id ", expectedId, "; received ", lastResponseId, ")." });
                        throw new PgpException(1105, message);
                    }
                }

                // -1 skips both status and type validation. Any other value allows one nonzero
                // status in addition to 0.
                if (allowedStatus != -1)
                {
                    if (type == FXP_STATUS)
                    {
                        lastStatusCode = response.V();

                        // An allowed status, such as 1 for end of listing, returns the FXP_STATUS
                        // packet to the caller, which checks the packet type itself.
                        if (lastStatusCode != 0 && lastStatusCode != allowedStatus)
                        {
                            string statusText = null;
                            // From version 3 the server sends a message string. Older versions get
                            // their text from SftpPacketFactory.I. Example message: "File delete
                            // failed [2]: No such file."
                            if (NegotiatedVersion > 2)
                            {
                                statusText = response.tX(this.an());
                            }
                            else
                            {
                                statusText = SftpPacketFactory.I(lastStatusCode);
                            }

                            String message = String.Concat(new object[] { context, " failed [", lastStatusCode, "]" });
                            if (statusText != null && statusText.Length > 0)
                            {
                                message = message + ": " + statusText;
                            }
                            if (message.EndsWith(".", System.StringComparison.Ordinal) == false)
                            {
                                message = message + ".";
                            }
                            throw new PgpException(1103, message);
                        }
                    }
                    else if (type != expectedType)
                    {
                        String message = String.Concat(new object[] { context, " failed: received invalid response from server (expected response type ", expectedType, "; received ", type, ")." });
                        throw new PgpException(1105, message);
                    }
                }

                // Calls @as until sessionChannel.BU() is positive before handing back the reply.
                while (sessionChannel.BU() <= 0)
                {
                    @as();
                }
            }
            finally
            {
                // Logged whether or not validation throws.
                LogPacket(response, false);
            }

            return response;
        }

        /// <summary>
        /// Closes a previously opened file handle on the server.
        /// </summary>
        /// <param name="handle">The handle to close.</param>
        private void CloseHandle(byte[] handle)
        {
            // Nothing is sent once disconnected, so cleanup paths do not fail on a dead
            // connection.
            if (IsConnected() == false)
            {
                return;
            }

            // The value CryptoSettings.a marks "no handle", for example an unopened
            // directoryHandle, and is never sent.
            if (ByteBuffer2.Y(handle, CryptoSettings.a) == false)
            {
                BitBuffer request = SftpPacketFactory.J(FXP_CLOSE);
                request.CV(handle);
                SendAndReceive(request, FXP_STATUS, 0, "Close file handle(" + StringHelper2.Ux(handle) + ")");
            }
        }

        /// <summary>
        /// Closes the file handles of the given transfers on the server.
        /// </summary>
        /// <param name="transfers">The transfers whose handles are closed.</param>
        private void CloseHandles(ObjectList2 transfers)
        {
            // Cleanup for the transfer loops. Every transfer not already marked by W() gets DJ().
            // Its remote handle is released only if it is non-empty, the session is connected, and
            // the state is not ST_DONE.
            for (int i = 0; i < transfers.Count; ++i)
            {
                FileTransfer transfer = (FileTransfer)transfers[i];

                if (transfer.W() == false)
                {
                    transfer.DJ();
                }

                if ((transfer.D() != null) && transfer.D().Length > 0 && IsConnected() == true &&
                    transfer.lol.b() != ST_DONE)
                {
                    ReleaseHandle(transfer.D());
                }
            }
        }

        /// <summary>
        /// Opens a remote directory.
        /// </summary>
        /// <param name="path">The remote path to open.</param>
        public void OpenRemoteDirectory(string path)
        {
            if (useSftpChannel)
            {
                sftpChannel.QX(path);
            }
            else
            {
                BitBuffer request = SftpPacketFactory.J(FXP_OPENDIR);
                request.W(path, this.an());

                BitBuffer response = SendAndReceive(request, FXP_HANDLE, 0, "Open remote directory");
                // Kept in directoryHandle for the READDIR loop and for CloseRemoteDirectory.
                directoryHandle = response.KN();
            }
        }

        /// <summary>
        /// Closes the previously opened remote directory.
        /// </summary>
        public void CloseRemoteDirectory()
        {
            if (useSftpChannel)
            {
                sftpChannel.Ig();
            }
            else
            {
                CloseHandle(directoryHandle);
                // Reset so that a second CloseRemoteDirectory sends nothing.
                directoryHandle = CryptoSettings.a;
            }
        }

        /// <summary>
        /// Retrieves the directory listing of the remote folder.
        /// </summary>
        private void ReadDirectoryListing()
        {
            // Emptied before the path check, so a failed listing leaves no stale entries.
            listEntries.Clear();

            if (remotePath == null || remotePath.Length == 0)
            {
                String message = "You must set RemotePath before attempting to list the directory.";
                throw new PgpException(1106, message);
            }

            /* opens remote directory for read */
            OpenRemoteDirectory(remotePath);

            bool endList = false;

            try
            {
                // A listing reports start and finish like a download, with "" as the local name
                // and the directory as the remote name.
                ReportStatus(1, "", remotePath);

                do
                {
                    CheckInterrupt();

                    BitBuffer request = SftpPacketFactory.J(FXP_READDIR);
                    request.CV(directoryHandle);

                    // Status 1 is allowed, so the end of the listing arrives as an FXP_STATUS
                    // packet and ends the loop instead of failing.
                    BitBuffer response = SendAndReceive(request, FXP_NAME, 1, "Read remote directory");

                    if (SshSessionBase.GetPacketType(response) == FXP_NAME)
                    {
                        int count = response.V();

                        // A NAME packet with zero entries also ends the loop, for servers that
                        // never send the end status.
                        if (count == 0)
                        {
                            LogEvent(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
                            endList = true; // server returned empty directory listing
                        }

                        for (int k = 0; k < count; ++k)
                        {
                            String fileName = response.tX(this.an());
                            String longName = fileName;

                            if (NegotiatedVersion <= 3)
                            {
                                /* SFTPv3 includes the long entry name format that
                                 * looks like what "ls -l" prints */
                                longName = response.tX(this.an());
                            }

                            // Parsing the attributes advances the reader to the next entry, so it
                            // must happen for every entry, kept or not.
                            FileAttributes2 attributes = new FileAttributes2(response, NegotiatedVersion);
                            // Set before AcceptDirectoryEntry raises the entry event, so Attr*
                            // settings queried from inside that event describe this entry.
                            currentEntryAttributes = attributes;

                            /* setup list item */
                            ResourceInfo entry = new ResourceInfo(longName, fileName, attributes.lsg, attributes.x, attributes.lsh, FormatTime(attributes.P));

                            // SetEndIndex and SetCount below get their values from attribute
                            // strings parsed with int.Parse. A non-numeric value is skipped,
                            // leaving the entry field unset.
                            entry.SetStartIndex(attributes.qu());

                            if (attributes.qE().Length > 0)
                            {
                                try
                                {
                                    entry.SetEndIndex(int.Parse(attributes.qE()));
                                }
                                catch (Exception)
                                {
                                    // not parsable as int - user will have to process themselves
                                }
                            }

                            if (attributes.c().Length > 0)
                            {
                                try
                                {
                                    entry.SetCount(int.Parse(attributes.c()));
                                }
                                catch (Exception)
                                {
                                    // not parsable as int - user will have to process themselves
                                }
                            }

                            /* determine if we can publish */
                            bool canPublish = StringHelper2.Ha(remoteFile) && StringHelper2.Ha(excludeFileMask);

                            if (canPublish == false)
                            {
                                // With a delimiter, remoteFile and excludeFileMask are each split
                                // into several masks. Example with ";": "*.txt;*.csv" gives two
                                // include masks, and a name is kept if CaseInsensitiveHelper.D
                                // returns true for any of them.
                                if (StringHelper2.Ha(this.fileMaskDelimiter) == false)
                                {
                                    if (StringHelper2.Ha(remoteFile) == false)
                                    {
                                        String[] items = StringHelper2.U(remoteFile, this.fileMaskDelimiter, true);

                                        for (int i = 0; i < items.Length && !canPublish; ++i)
                                        {
                                            canPublish = CaseInsensitiveHelper.D(fileName, items[i], ignoreFileMaskCasing);
                                        }
                                    }
                                    else
                                    {
                                        canPublish = true;
                                    }

                                    // An exclude match always wins, so a name that matches both an
                                    // include mask and an exclude mask is dropped.
                                    if (StringHelper2.Ha(excludeFileMask) == false)
                                    {
                                        String[] excludes = StringHelper2.U(excludeFileMask, this.fileMaskDelimiter, true);
                                        bool exclude = false;

                                        for (int i = 0; i < excludes.Length && !exclude; ++i)
                                        {
                                            exclude = CaseInsensitiveHelper.D(fileName, excludes[i], ignoreFileMaskCasing);
                                        }

                                        if (exclude == true)
                                        {
                                            canPublish = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a delimiter, each field is used as one whole mask.
                                    if (StringHelper2.Ha(remoteFile) == false)
                                    {
                                        canPublish = CaseInsensitiveHelper.D(fileName, remoteFile, ignoreFileMaskCasing);
                                    }
                                    else
                                    {
                                        canPublish = true;
                                    }

                                    if (StringHelper2.Ha(excludeFileMask) == false)
                                    {
                                        bool exclude = CaseInsensitiveHelper.D(fileName, excludeFileMask, ignoreFileMaskCasing);

                                        if (exclude == true)
                                        {
                                            canPublish = false;
                                        }
                                    }
                                }
                            }

                            if (canPublish == true)
                            {
                                /* add to the directory listing */
                                AcceptDirectoryEntry(entry);
                            }

                            // Cleared so that Attr* queries outside this entry's event return the
                            // defaults.
                            currentEntryAttributes = null;
                        }
                    }
                    else if (SshSessionBase.GetPacketType(response) == FXP_STATUS)
                    {
                        endList = true;
                    }
                }
                while (endList == false);
            }
            finally
            {
                CloseRemoteDirectory();
            }

            // Sent only when the loop ended without an exception; an error propagates straight
            // from the loop.
            ReportFileDone(1, "", remotePath);
        }

        /// <summary>
        /// Opens or creates a remote file.
        /// </summary>
        /// <param name="path">The remote directory.</param>
        /// <param name="file">The remote file.</param>
        /// <param name="write">true to open the file for writing, false for reading.</param>
        /// <returns>The remote file handle.</returns>
        public byte[] OpenRemoteHandle(string path, string file, bool write)
        {
            byte[] handle;

            // Channel mode leaves handle management to the channel.
            if (useSftpChannel)
            {
                handle = sftpChannel.I(path, file, write);
            }
            else
            {
                // 4 and 3 are the values of CTX_UPLOAD and CTX_DOWNLOAD, the same argument
                // OpenTransfer passes as currentAction, so write opens like an upload and read
                // opens like a download.
                BitBuffer request = SftpPacketFactory.x(path, file, write ? 4 : 3, 0L, NegotiatedVersion, transferMode, overwrite, allowBackslashInName, CryptoSettings.S, this.an());

                BitBuffer response = SendAndReceive(request, FXP_HANDLE, 0, "Open remote file");
                handle = response.KN();
            }

            return handle;
        }

        /// <summary>
        /// Opens a transfer for a given remote file.
        /// </summary>
        /// <param name="path">The remote file name, can be a fully qualified path.</param>
        /// <param name="position">The start position for the transfer.</param>
        /// <returns>The transfer for the remote file.</returns>
        private FileTransfer OpenTransfer(string path, long position)
        {
            // An empty name fails early with 1107 rather than sending an open for the directory.
            if (path.Length == 0)
            {
                String message = "You must set RemoteFile before attempting a download or upload.";
                throw new PgpException(1107, message);
            }

            FileAttributes2 attributes = null;
            // The size and times are needed for a download, and for a resume when the remote file
            // exists. Plain uploads skip the extra request.
            if (currentAction == CTX_DOWNLOAD ||
                (currentAction == CTX_UPLOADRESUME && RemoteFileExists(path) == true))
            {
                attributes = GetFileProperties(path, false);
            }

            // Built from remotePath, the name, the current action code, the start position, the
            // negotiated version, the transfer mode and the overwrite flag. The action code is
            // what makes the open read, write, create or resume.
            BitBuffer request = SftpPacketFactory.x(remotePath, path, currentAction, position, NegotiatedVersion, transferMode, overwrite, allowBackslashInName, CryptoSettings.S, this.an());

            BitBuffer response = SendAndReceive(request, FXP_HANDLE, 0, "Open remote file");

            FileTransfer transfer = new FileTransfer(path, response.KN());

            // A resume continues at the remote file's current size and ignores position.
            if (currentAction == CTX_UPLOADRESUME && attributes != null)
            {
                // resume upload at the end of the remote file
                transfer.W(attributes.lsh);
            }
            else
            {
                transfer.W(position);
            }

            // Applies the data limit to every transfer opened here.
            transfer.C = transferredDataLimit;

            if (attributes != null)
            {
                // Download and resume transfers get the remote size and times, used for percent
                // progress and for preserving file times.
                transfer.E(attributes.lsh);
                transfer.O(attributes.P);
                transfer.R(attributes.B);
                transfer.I(attributes.f);
            }

            return transfer;
        }

        /// <summary>
        /// Closes a remote file.
        /// </summary>
        /// <param name="handle">The remote file handle.</param>
        public void ReleaseHandle(byte[] handle)
        {
            // Closes through the channel in channel mode; otherwise by FXP_CLOSE, which does
            // nothing once the session is disconnected.
            if (useSftpChannel)
            {
                sftpChannel.QE(handle);
            }
            else
            {
                CloseHandle(handle);
            }
        }

        /// <summary>
        /// Starts queued transfers up to the simultaneous transfer limit.
        /// </summary>
        private void QueueTransfers(ObjectList2 transfers)
        {
            // Refills the running list for the synchronous loops. Pairs are taken while at least
            // two items, one pair, remain and the running count is below
            // simultaneousTransferLimit. A pair that fails to open is reported with
            // ReportTransferError and skipped, and the remaining pairs are still tried.
            lock (((CryptoSettings)this).x)
            {
                while ((pendingRequests.Count >= 2) && (transfers.Count < simultaneousTransferLimit))
                {
                    if (IsConnected() == false)
                    {
                        String message = "Connection closed unexpectedly.";
                        throw new PgpException(32000, message);
                    }

                    string remote = (String)pendingRequests[0];
                    string local = (String)pendingRequests[1];
                    pendingRequests.RemoveAt(0);
                    pendingRequests.RemoveAt(0);

                    try
                    {
                        FileTransfer transfer = null;

                        // Downloads open the remote file and then the local output. Uploads open
                        // the local source first, so a missing local file fails before any remote
                        // file is created.
                        if (currentAction == CTX_DOWNLOAD)
                        {
                            transfer = OpenTransfer(remote, 0);
                            transfer.c(local, overwrite);

                            ReportStatus(1, transfer.DD(), transfer.Da());
                        }
                        else
                        {
                            long[] fileSize = new long[1];
                            CmsContent source = null;

                            try
                            {
                                source = FileTransfer.J(local, fileSize, 0L);
                                transfer = OpenTransfer(remote, 0L);
                                transfer.b(local, source, true);
                                transfer.E(fileSize[0]);

                                ReportStatus(0, transfer.DD(), transfer.Da());
                            }
                            catch (PgpException)
                            {
                                // An upload source that was opened but whose remote open failed is
                                // released before the error is reported.
                                if (source != null)
                                {
                                    try
                                    {
                                        source.djr();
                                    }
                                    catch (System.IO.IOException)
                                    {
                                    }
                                }

                                throw;
                            }
                        }

                        if (transfer != null)
                        {
                            transfers.Add(transfer);
                        }
                    }
                    catch (PgpException e)
                    {
                        ReportTransferError(e.D(), e.I(), local, remote);
                    }
                }
            }
        }

        private String ReadLink(String path)
        {
            // FXP_READLINK is not sent below version 3 and fails with 1103 instead.
            if (NegotiatedVersion < 3)
            {
                throw new PgpException(1103, "Not supported for SFTP version " + NegotiatedVersion);
            }

            BitBuffer request = SftpPacketFactory.J(FXP_READLINK);
            request.W(path, this.an());

            // Status 5 is allowed here and is turned into the clearer 1106 error below.
            BitBuffer response = SendAndReceive(request, FXP_NAME, 5, "Read link.");

            if (lastStatusCode == 5)
            {
                string message = "Cannot resolve symbol link \"" + path + "\": link target does not exist.";
                throw new PgpException(1106, message);
            }

            // The reply is a NAME list. Its count is skipped and the first file name is returned
            // as the link target.
            response.V(); // count

            path = response.tX(this.an()); // filename

            string target = path;

            return target;
        }

        /// <summary>
        /// Downloads files with several read requests outstanding at a time.
        /// </summary>
        private void DownloadAsync()
        {
            // Pipelined download. Each transfer steps through the ST_ states, with several READ
            // requests in flight, and the replies are matched to transfers by request id. Every
            // pass of the outer loop tops up the running list from pendingRequests, sends at most
            // one request per transfer, then handles the queued replies that belong to waiting
            // transfers. It ends when no queued pairs and no running transfers remain.
            ObjectList2 transfers = new ObjectList2();
            bool singleTransfer = false;

            lock (((CryptoSettings)this).x)
            {
                // With no queued pairs, remoteFile is downloaded to localFile or to
                // downloadTarget, and its errors are thrown rather than only reported.
                if (pendingRequests.Count <= 0)
                {
                    singleTransfer = true;

                    FileTransfer transfer = new FileTransfer(remoteFile, null);
                    transfer.C = transferredDataLimit;
                    // Position and request end both start at startByte. The handle is still null
                    // and is filled in when the open reply arrives.
                    transfer.W(startByte);
                    transfer.V(startByte);
                    transfer.l(localFile);
                    transfer.D(remoteFile);
                    transfer.lol.I(maxOutstandingPackets);
                    // With useFxpStat the transfer first fetches the size and times by FXP_STAT;
                    // otherwise it opens directly and gets no size, so percent progress is
                    // reported as -1.
                    if (useFxpStat)
                    {
                        transfer.lol.m(ST_START);
                    }
                    else
                    {
                        transfer.lol.m(ST_OPEN_REMOTE_FILE);
                    }

                    try
                    {
                        if (downloadTarget != null)
                        {
                            // A caller stream is used in place of localFile, closed afterwards
                            // only if CloseStreamAfterTransfer is set.
                            transfer.R(downloadTarget, CloseStreamAfterTransfer);
                        }
                        else
                        {
                            transfer.c(localFile, overwrite);
                        }
                    }
                    catch (PgpException)
                    {
                        try
                        {
                            transfer.DJ();
                        }
                        catch (PgpException)
                        {
                        }

                        throw;
                    }

                    transfers.Add(transfer);
                    ReportStatus(1, transfer.DD(), transfer.Da());

                    // don't try to resume
                    startByte = 0;
                }
            }

            if (IsConnected() == false)
            {
                string message = "Connection closed unexpectedly.";
                throw new PgpException(32000, message);
            }

            // Loop until all the files are received
            lock (((CryptoSettings)this).x)
            {
                try
                {
                    while ((pendingRequests.Count > 0) || (transfers.Count > 0))
                    {
                        if (pendingRequests.Count > 0)
                        {
                            // Once interrupted, the loop stops here if nothing is running, leaving
                            // the remaining queued pairs in pendingRequests.
                            if (interrupted && transfers.Count == 0)
                            {
                                break;
                            }

                            // No new files are taken after an interrupt, but running transfers are
                            // allowed to reach a closed state.
                            while (interrupted == false && (pendingRequests.Count >= 2) && (transfers.Count < simultaneousTransferLimit))
                            {
                                if (IsConnected() == false)
                                {
                                    string message = "Connection closed unexpectedly.";
                                    throw new PgpException(32000, message);
                                }

                                string remote = (String)pendingRequests[0];
                                string local = (String)pendingRequests[1];
                                pendingRequests.RemoveAt(0);
                                pendingRequests.RemoveAt(0);

                                try
                                {
                                    FileTransfer queued = new FileTransfer(remote, null);
                                    queued.l(local);
                                    queued.D(remote);
                                    queued.lol.I(maxOutstandingPackets);

                                    if (useFxpStat)
                                    {
                                        queued.lol.m(ST_START);
                                    }
                                    else
                                    {
                                        queued.lol.m(ST_OPEN_REMOTE_FILE);
                                    }

                                    queued.c(local, overwrite);

                                    ReportStatus(1, queued.DD(), queued.Da());

                                    transfers.Add(queued);
                                }
                                catch (PgpException e)
                                {
                                    ReportTransferError(e.D(), e.I(), local, remote);
                                }
                            }
                        }

                        for (int k = 0; k < transfers.Count; ++k)
                        {
                            if (IsConnected() == false)
                            {
                                string message = "Connection closed unexpectedly.";
                                throw new PgpException(32000, message);
                            }

                            FileTransfer transfer = (FileTransfer)transfers[k];

                            // A transfer already marked by W() is parked in ST_CANCELLED and
                            // removed by the cleanup loop at the end of the pass.
                            if (transfer.W() == true)
                            {
                                transfer.lol.m(ST_CANCELLED);
                                continue;
                            }

                            // deal with possible abortion of this transfer
                            if ((interrupted == true || transfer.lol.W != null) && (transfer.lol.I() == false))
                            {
                                // An interrupt or recorded error sends a transfer that may hold a
                                // handle to ST_CLOSE_FILE, so its handle gets closed. A transfer
                                // that never opened goes to ST_DONE. This is skipped while lol.I()
                                // is true.
                                if (ST_OPEN_REMOTE_FILE < transfer.lol.b() && transfer.lol.b() < ST_CLOSE_FILE)
                                {
                                    if (transfer.D() != null)
                                    { // file is open
                                        transfer.lol.m(ST_CLOSE_FILE);
                                    }
                                }
                                else if (transfer.lol.b() <= ST_OPEN_REMOTE_FILE)
                                { // file is not open
                                    transfer.lol.m(ST_DONE);
                                }
                            }

                            /* requests are only sent here, the responses get processed below */
                            if (transfer.lol.b() == ST_START && !transfer.lol.I())
                            {
                                // Each send step records the new request id with lol.U and moves
                                // to the state that waits for its reply. The reply part below then
                                // advances the state again.
                                if (transfer.Da().Length == 0)
                                {
                                    string message = "You must set RemoteFile before attempting a download or upload.";
                                    throw new PgpException(1107, message);
                                }

                                string path = transfer.Da();
                                // Relative names are joined onto remotePath, as in
                                // GetFileProperties.
                                if (path.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
                                {
                                    path = SftpPacketFactory.m(allowBackslashInName, remotePath, transfer.Da());
                                }

                                BitBuffer request = SftpPacketFactory.J(FXP_STAT);
                                request.W(path, this.an());

                                if (NegotiatedVersion >= 4)
                                {
                                    request.CI(65535);
                                }

                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_FILE_PROPERTIES);
                            }
                            else if (transfer.lol.b() == ST_OPEN_REMOTE_FILE && !transfer.lol.I())
                            {
                                // Uses startByte, which the single-file setup has already reset to
                                // 0; the read position itself comes from the transfer.
                                BitBuffer request = SftpPacketFactory.x(remotePath, transfer.Da(), currentAction, startByte, NegotiatedVersion, transferMode, overwrite, allowBackslashInName, CryptoSettings.S, this.an());
                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_OPENING);
                            }
                            else if (transfer.lol.b() == ST_TRANSFERRING && !transfer.lol.I())
                            {
                                // length is the span between the transfer's requested end, Y(),
                                // and its confirmed position, J(). It is compared with
                                // sessionChannel.BR() to limit how much is requested ahead.
                                long length = transfer.Y() - transfer.J();
                                long endOffset = transfer.Y();

                                // A new read is held back only when both groups hold. First:
                                // transfer.l() is nonzero and endOffset is within it, or lol.k()
                                // is nonzero. Second: endOffset is beyond transfer.l(), or length
                                // has reached sessionChannel.BR().
                                if (!(((transfer.l() != 0 && endOffset <= transfer.l()) || transfer.lol.k() != 0) &&
                                      (endOffset > transfer.l() || length >= sessionChannel.BR())))
                                {
                                    BitBuffer request = SftpPacketFactory.J(FXP_READ);
                                    request.CV(transfer.D());
                                    request.CD(endOffset);

                                    // Near the limit only the remaining room is requested. With
                                    // BR() = 100000, length = 80000 and maxFileData = 32768, the
                                    // request asks for 20000 bytes and the end advances by 20000;
                                    // otherwise a full maxFileData block is requested.
                                    if (sessionChannel.BR() < length + maxFileData && length < sessionChannel.BR())
                                    {
                                        request.CF(sessionChannel.BR() - length);
                                        transfer.V(endOffset + sessionChannel.BR() - length);
                                    }
                                    else
                                    {
                                        request.CI(maxFileData);
                                        transfer.V(endOffset + maxFileData);
                                    }

                                    SendPacket(request);
                                    transfer.lol.U(requestId);
                                }
                            }
                            else if (transfer.lol.b() == ST_CLOSE_FILE && !transfer.lol.I())
                            {
                                BitBuffer request = SftpPacketFactory.J(FXP_CLOSE);
                                request.CV(transfer.D());
                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_CLOSING);
                            }

                            // process the responses with the lowest request ids
                            int lowId = 0;

                            // If nothing has arrived yet, this waits briefly so the loop does not
                            // spin.
                            if (responses.Count == 0)
                            {
                                WaitWithTimeout(1);
                            }

                            try
                            {
                                // Handles queued replies in id order. The transfer chosen is the
                                // one whose lol.k() is positive and whose lol.S() is smallest.
                                // This reassigns the loop's transfer variable, so the checks after
                                // this block apply to whichever transfer received a reply last.
                                while (responses.Count > 0)
                                {
                                    lowId = requestId;
                                    for (int n = 0; n < transfers.Count; ++n)
                                    {
                                        FileTransfer other = (FileTransfer)transfers[n];
                                        if (other.lol.k() > 0 && other.lol.S() <= lowId)
                                        {
                                            transfer = other;
                                            lowId = other.lol.S();
                                        }
                                    }

                                    // The request id is read at offset 1, right after the type
                                    // byte, as FormatPacketLog does for incoming packets.
                                    if (((BitBuffer)responses[0]).H(1) > lowId)
                                    {
                                        break; // no transfer waiting for this response
                                    }

                                    if (transfer.lol.b() == ST_FILE_PROPERTIES)
                                    {
                                        BitBuffer response = ReceiveResponse(FXP_ATTRS, 0, lowId, "Get file properties");
                                        // The stat reply is kept in lol.x until the open reply
                                        // arrives, then copied into the size and times.
                                        transfer.lol.x = new FileAttributes2(response, NegotiatedVersion);

                                        transfer.lol.N(lowId);
                                        transfer.lol.m(ST_OPEN_REMOTE_FILE);
                                    }
                                    else if (transfer.lol.b() == ST_OPENING)
                                    {
                                        BitBuffer response = ReceiveResponse(FXP_HANDLE, 0, lowId, "Open remote file");
                                        transfer.q(response.KN());

                                        if (transfer.lol.x != null)
                                        {
                                            transfer.E(transfer.lol.x.lsh);
                                            transfer.O(transfer.lol.x.P);
                                            transfer.R(transfer.lol.x.B);
                                            transfer.I(transfer.lol.x.f);
                                        }

                                        transfer.lol.N(lowId);
                                        transfer.lol.m(ST_TRANSFERRING);
                                    }
                                    else if (transfer.lol.b() == ST_TRANSFERRING)
                                    {
                                        BitBuffer response = null;

                                        try
                                        {
                                            // Status 1 is allowed, so end of file returns an
                                            // FXP_STATUS packet instead of throwing.
                                            response = ReceiveResponse(FXP_DATA, 1, lowId, "Read remote file");
                                        }
                                        catch (PgpException)
                                        {
                                            /* handle read-on-truncated-file scenario where pos > file length */
                                            if (lastStatusCode == 23 && transfer.Y() > transfer.l())
                                            {
                                                response = new BitBuffer();
                                                response.Ct(FXP_STATUS);
                                            }
                                            else
                                            {
                                                throw;
                                            }
                                        }

                                        transfer.lol.N(lowId);

                                        if (SshSessionBase.GetPacketType(response) == FXP_DATA)
                                        {
                                            bool truncated = false;
                                            byte[] data = response.KN();

                                            // Enforces transfer.C. With C = 1000, Z() = 900 and a
                                            // 500-byte block, only 100 bytes are kept and
                                            // truncated is set, which pre-sets abort so the file
                                            // is closed.
                                            if (transfer.C > 0 && data.Length + transfer.Z() > transfer.C)
                                            {
                                                data = StringHelper2.W(data, 0, (int)(transfer.C - transfer.Z()));
                                                truncated = true;
                                            }

                                            transfer.W(transfer.J() + data.Length);

                                            // When the confirmed position reaches transfer.l(),
                                            // the requested end is pulled back to it, so no
                                            // further reads are sent past the known size.
                                            if (transfer.J() == transfer.l())
                                            {
                                                transfer.V(transfer.l()); // update position if needed
                                            }

                                            transfer.N((long)data.Length);

                                            CmsContent output = transfer.S();
                                            if (output != null)
                                            {
                                                // In ASCII mode, with end-of-line values that
                                                // SftpPacketFactory.X accepts, the block is
                                                // converted by SftpPacketFactory.N instead of being
                                                // written with dPz.
                                                if (transferMode == TRANSFER_MODE_ASCII && SftpPacketFactory.X(localEol, serverEol))
                                                {
                                                    SftpPacketFactory.N(output, data, serverEol, localEol);
                                                }
                                                else
                                                {
                                                    output.dPz(data);
                                                }
                                            }

                                            // Percent from position over size, for example 2500 of
                                            // 10000 gives 25. An unknown size (0) gives -1.
                                            int percent = (transfer.l() != 0) ? (int)((double)transfer.J() / (double)transfer.l() * 100) : -1;
                                            bool[] abort = new bool[] { truncated };

                                            ReportProgress(1, transfer.DD(), transfer.Da(), transfer.J(),
                                              percent, data, abort);

                                            // The sink may set abort[0] to stop the download; the
                                            // transfer then goes to ST_CLOSE_FILE and its handle
                                            // is closed.
                                            if (abort[0] == true)
                                            {
                                                transfer.lol.m(ST_CLOSE_FILE);
                                            }
                                        }
                                        else if (SshSessionBase.GetPacketType(response) == FXP_STATUS)
                                        {
                                            /* end of file, or read-on-truncated-file scenario where pos > file length */
                                            if (lastStatusCode == 1 || (lastStatusCode == 23 && transfer.Y() > transfer.l()))
                                            {
                                                transfer.lol.m(ST_CLOSE_FILE);
                                            }
                                        }
                                    }
                                    else if (transfer.lol.b() == ST_CLOSING)
                                    {
                                        BitBuffer response = null;

                                        try
                                        {
                                            // Reported rather than thrown. A failed close still
                                            // ends the transfer, because a fake FXP_STATUS reply
                                            // is substituted.
                                            response = ReceiveResponse(FXP_DATA, 1, lowId, "Close file handle(" + StringHelper2.Ux(transfer.D()) + ")");
                                        }
                                        catch (PgpException e)
                                        {
                                            NotifyError(e.D(), PgpException.D((Exception)e));
                                            response = new BitBuffer();
                                            response.Ct(FXP_STATUS);
                                        }

                                        transfer.lol.N(lowId);

                                        // ST_DONE is reached only when the close status arrived
                                        // and lol.k() is 0, so late read replies are still
                                        // consumed first.
                                        if (SshSessionBase.GetPacketType(response) == FXP_STATUS && transfer.lol.k() == 0)
                                        {
                                            transfer.lol.m(ST_DONE);
                                        }
                                    }
                                    else if (transfer.lol.b() == ST_CLOSE_FILE)
                                    {
                                        // Replies to reads sent before the close request are
                                        // drained here and discarded.
                                        ReceiveResponse(FXP_DATA, 1, lowId, "Read remote file");
                                        transfer.lol.N(lowId);
                                    }
                                    else if (transfer.lol.b() == ST_DONE)
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (PgpException e)
                            {
                                // An error is stored on the transfer instead of ending the whole
                                // loop, so other files continue.
                                transfer.lol.W = e;
                                transfer.lol.N(lowId);
                            }
                            catch (System.IO.IOException e)
                            {
                                // IOException here comes from writing the local output and is
                                // recorded as 304.
                                string message = "Cannot write LocalFile: " + PgpException.D((Exception)e);
                                transfer.lol.W = new PgpException(304, message);
                                transfer.lol.N(lowId);
                            }

                            // A failed transfer stays listed while lol.k() is positive, so its
                            // remaining replies can still be consumed.
                            if (transfer.lol.W != null && transfer.lol.k() > 0)
                            {
                                continue;
                            }

                            bool finished = false;
                            if (transfer.lol.b() == ST_DONE || transfer.lol.W != null)
                            {
                                // got final status response
                                transfer.DJ();

                                // 1103 is the code ReceiveResponse uses for a rejected status. In
                                // that case W() is called on a FileHandle for the local path.
                                if (transfer.lol.W != null && transfer.lol.W.D() == 1103)
                                {
                                    FileHandle file = new FileHandle(transfer.DD());

                                    file.W();
                                }

                                finished = true;
                            }

                            if (transfer.lol.W != null)
                            {
                                // A single-file download throws the error. In group mode it is
                                // reported and the other files continue.
                                if (singleTransfer == true)
                                {
                                    throw transfer.lol.W;
                                }
                                else
                                {
                                    ReportTransferError(transfer.lol.W.D(), transfer.lol.W.I(), transfer.DD(), transfer.Da());
                                }
                            }
                            else if (finished == true)
                            {
                                ReportFileDone(1, transfer.DD(), transfer.Da());

                                // Local file times are set from the remote times stored on the
                                // transfer, after the file is finished.
                                if (preserveFileTime == true)
                                {
                                    SetLocalFileTimes(transfer.DD(), transfer.p(), transfer.O(), transfer.N());
                                }
                            }
                        }

                        // remove finished transfers while keeping the order of the others
                        int index = 0;
                        while (index < transfers.Count)
                        {
                            FileTransfer transfer = (FileTransfer)transfers[index];

                            // Only unfinished transfers stay. The list is compacted in place so
                            // the remaining transfers keep their order, which the id-order reply
                            // matching depends on.
                            if (transfer.W() == false &&
                                transfer.lol.b() != ST_DONE && transfer.lol.b() != ST_CANCELLED)
                            {
                                index++;
                                continue;
                            }

                            if (transfer.W() == false)
                            {
                                transfer.DJ();

                                ReportFileDone(1, transfer.DD(), transfer.Da());

                                if (preserveFileTime == true)
                                {
                                    SetLocalFileTimes(transfer.DD(), transfer.p(), transfer.O(), transfer.N());
                                }
                            }

                            transfers.RemoveAt(index);
                        }
                    }
                }
                finally
                {
                    // Runs before the handles are closed. An interrupt throws 301 here, and
                    // CloseHandles then runs only if the throw does not happen.
                    CheckInterrupt();

                    this.CloseHandles(transfers); // close all handles
                }
            }
        }

        /// <summary>
        /// Downloads files with one read request outstanding at a time.
        /// </summary>
        private void DownloadSync()
        {
            // Download with one READ outstanding per transfer. Each pass sends one read per
            // running transfer and waits for its reply with SendAndReceive, then removes finished
            // transfers and tops up from pendingRequests.
            ObjectList2 transfers = new ObjectList2();
            bool singleTransfer = false;
            bool singleFile = false;

            lock (((CryptoSettings)this).x)
            {
                // Queued pairs are opened by QueueTransfers. Otherwise remoteFile is opened at
                // startByte, and its errors are thrown.
                if (pendingRequests.Count > 0)
                {
                    QueueTransfers(transfers);
                }
                else
                {
                    singleFile = true;
                    singleTransfer = true;

                    FileTransfer transfer = OpenTransfer(remoteFile, startByte);
                    transfer.C = transferredDataLimit;

                    try
                    {
                        if (downloadTarget != null)
                        {
                            transfer.R(downloadTarget, CloseStreamAfterTransfer);
                        }
                        else
                        {
                            transfer.c(localFile, overwrite);
                        }
                    }
                    catch (PgpException)
                    {
                        // If the local output cannot be opened, the transfer and the remote handle
                        // are released before the error is rethrown.
                        try
                        {
                            transfer.DJ();
                            ReleaseHandle(transfer.D());
                        }
                        catch (PgpException)
                        {
                        }
                        throw;
                    }

                    transfers.Add(transfer);

                    ReportStatus(1, transfer.DD(), transfer.Da());

                    // don't try to resume
                    startByte = 0;
                }
            }

            if (IsConnected() == false)
            {
                string message = "Connection closed unexpectedly.";
                throw new PgpException(32000, message);
            }

            lock (((CryptoSettings)this).x)
            {
                try
                {
                    while (true)
                    {
                        bool removed = false;

                        for (int k = 0; k < transfers.Count; k = k + 1)
                        {
                            if (IsConnected() == false)
                            {
                                string message = "Connection closed unexpectedly.";
                                throw new PgpException(32000, message);
                            }

                            // Interrupts surface here as exception 301 between reads.
                            CheckInterrupt();
                            ((CryptoSettings)this).D();

                            FileTransfer transfer = (FileTransfer)transfers[k];

                            if (transfer.W() == true)
                            {
                                removed = true;
                                continue;
                            }

                            PgpException error = null;
                            bool done = false;

                            try
                            {
                                BitBuffer request = SftpPacketFactory.J(FXP_READ);
                                request.CV(transfer.D());
                                request.CD(transfer.J());
                                // A read never asks for more than sessionChannel.BR() or
                                // maxFileData, whichever is smaller.
                                if (sessionChannel.BR() < maxFileData)
                                {
                                    request.CI(sessionChannel.BR());
                                }
                                else
                                {
                                    request.CI(maxFileData);
                                }

                                // Status 1 is allowed, so end of file comes back as an FXP_STATUS
                                // packet.
                                BitBuffer response = SendAndReceive(request, FXP_DATA, 1, "Read remote file");

                                if (SshSessionBase.GetPacketType(response) == FXP_DATA)
                                {
                                    bool truncated = false;
                                    byte[] data = response.KN();

                                    if (transfer.C > 0 && data.Length + transfer.Z() > transfer.C)
                                    {
                                        data = StringHelper2.W(data, 0, (int)(transfer.C - transfer.Z()));
                                        truncated = true;
                                    }

                                    transfer.W(transfer.J() + data.Length);
                                    transfer.N((long)data.Length);

                                    CmsContent output = transfer.S();
                                    if (output != null)
                                    {
                                        if (transferMode == TRANSFER_MODE_ASCII && SftpPacketFactory.X(localEol, serverEol))
                                        {
                                            SftpPacketFactory.N(output, data, serverEol, localEol);
                                        }
                                        else
                                        {
                                            output.dPz(data);
                                        }
                                    }

                                    int percent = (transfer.l() != 0) ? (int)((double)transfer.J() / (double)transfer.l() * 100) : -1;
                                    bool[] abort = new bool[] { truncated };

                                    ReportProgress(1, transfer.DD(), transfer.Da(), transfer.J(),
                                      percent, data, abort);

                                    // Truncation pre-sets abort, so reaching the data limit ends
                                    // the transfer like a sink abort.
                                    done = abort[0];
                                }
                                else if (SshSessionBase.GetPacketType(response) == FXP_STATUS)
                                {
                                    // end of file
                                    done = lastStatusCode == 1;
                                }
                            }
                            catch (PgpException e)
                            {
                                error = e;
                            }
                            catch (System.IO.IOException e)
                            {
                                string message = "Cannot write LocalFile: " + PgpException.D((Exception)e);
                                error = new PgpException(304, message);
                            }

                            if (done || error != null)
                            {
                                removed = true;
                                transfer.DJ();

                                // For error code 201 the remote handle is not released here and
                                // the transfer stays listed; CloseHandles in the finally block
                                // deals with it.
                                if (error == null || error.D() != 201)
                                {
                                    try
                                    {
                                        ReleaseHandle(transfer.D());
                                        transfers.RemoveAt(k);
                                    }
                                    catch (PgpException e)
                                    {
                                        // A close failure becomes the main error only when the
                                        // transfer had none; otherwise it is reported separately.
                                        if (error == null)
                                        {
                                            error = e;
                                        }
                                        else
                                        {
                                            ReportTransferError(e.D(), "Failed to close remote file: " + e.I(), transfer.DD(), transfer.Da());
                                        }
                                    }
                                }
                            }

                            if (error != null)
                            {
                                if (singleTransfer == true)
                                {
                                    throw error;
                                }

                                ReportTransferError(error.D(), error.I(), transfer.DD(), transfer.Da());
                            }
                            else if (done)
                            {
                                ReportFileDone(1, transfer.DD(), transfer.Da());

                                if (preserveFileTime == true)
                                {
                                    SetLocalFileTimes(transfer.DD(), transfer.p(), transfer.O(), transfer.N());
                                }
                            }
                        }

                        // remove done transfers
                        int index = 0;
                        // Runs only when something was marked in this pass, and keeps the order of
                        // the rest.
                        while (removed && index < transfers.Count)
                        {
                            FileTransfer transfer = (FileTransfer)transfers[index];

                            if (transfer.W() == true)
                            {
                                transfers.RemoveAt(index);
                            }
                            else
                            {
                                index = index + 1;
                            }
                        }

                        // Group mode waits briefly, then starts new pairs as slots free up.
                        if (singleFile == false)
                        {
                            WaitWithTimeout(0);
                            QueueTransfers(transfers);
                        }

                        if (transfers.Count <= 0)
                        {
                            break;
                        }

                        // Once more than one transfer runs, errors are reported instead of thrown,
                        // and this stays so for the rest of the action.
                        singleTransfer = singleTransfer && transfers.Count <= 1;
                    }
                }
                finally
                {
                    this.CloseHandles(transfers);
                }
            }
        }

        /// <summary>
        /// Uploads files with several write requests outstanding at a time.
        /// </summary>
        private void UploadAsync()
        {
            // Pipelined upload, built like DownloadAsync. It sends WRITE requests from the local
            // source without waiting for each status, then matches status replies by request id.
            // Resumes first fetch the remote size with FXP_STAT.
            ObjectList2 transfers = new ObjectList2();
            bool singleTransfer = false;
            bool singleFile = false;

            lock (((CryptoSettings)this).x)
            {
                ResetNegotiation();

                if (pendingRequests.Count <= 0)
                {
                    singleTransfer = true;
                    singleFile = true;

                    long[] fileSize = new long[1];
                    CmsContent source = null;

                    // caller may have provided a stream to upload
                    try
                    {
                        // With a caller stream, no local file is opened. Otherwise the file is
                        // opened at startByte and its size is written to fileSize[0].
                        if (this.uploadSource == null)
                        {
                            source = FileTransfer.J(localFile, fileSize, startByte);
                        }
                    }
                    catch (PgpException)
                    {
                        if (source != null)
                        {
                            try
                            {
                                source.djr();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        throw;
                    }

                    FileTransfer transfer = new FileTransfer(remoteFile, null);
                    transfer.C = transferredDataLimit;
                    transfer.W(startByte);
                    transfer.l(localFile);
                    transfer.D(remoteFile);
                    transfer.lol.I(maxOutstandingPackets);

                    if (currentAction == CTX_UPLOAD)
                    {
                        // A plain upload opens directly; a resume starts at ST_START to fetch the
                        // remote size first.
                        transfer.lol.m(ST_OPEN_REMOTE_FILE);
                    }
                    else if (currentAction == CTX_UPLOADRESUME)
                    {
                        transfer.lol.m(ST_START);
                    }

                    try
                    {
                        if (this.uploadSource != null)
                        {
                            try
                            {
                                // The caller stream is advanced past startByte. If that fails, 305
                                // is reported and the upload continues from the stream's current
                                // position.
                                if (startByte > 0)
                                {
                                    this.uploadSource.dPB(startByte);
                                }
                            }
                            catch (System.IO.IOException)
                            {
                                NotifyError(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
                            }

                            transfer.b("", this.uploadSource, CloseStreamAfterTransfer);
                            try
                            {
                                // Expected total for a stream. A plain upload adds startByte, so
                                // with 800 bytes left and startByte 200 the expected total is
                                // 1000.
                                transfer.E(this.uploadSource.djg() + ((currentAction == CTX_UPLOAD) ? startByte : 0L));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            transfer.b(localFile, source, true);
                            // For a 1000-byte file with startByte 200, a plain upload expects 1000
                            // and a resume expects 800.
                            transfer.E(fileSize[0] - ((currentAction == CTX_UPLOAD) ? 0L : startByte));
                        }

                        if (currentAction == CTX_UPLOAD)
                        {
                            // A plain upload passes startByte to X() before any block is sent.
                            transfer.X(startByte);
                        }
                    }
                    catch (PgpException)
                    {
                        try
                        {
                            transfer.DJ();
                            ReleaseHandle(transfer.D());
                        }
                        catch (PgpException)
                        {
                        }
                        throw;
                    }

                    transfers.Add(transfer);

                    ReportStatus(0, transfer.DD(), transfer.Da());
                }
            }

            if (IsConnected() == false)
            {
                string message = "Connection closed unexpectedly.";
                throw new PgpException(32000, message);
            }

            byte[] dataBuf = new byte[maxFileData];
            byte[] sent = null;
            lock (((CryptoSettings)this).x)
            {
                try
                {
                    while ((pendingRequests.Count > 0) || (transfers.Count > 0))
                    {
                        if (pendingRequests.Count > 0)
                        {
                            if (interrupted && transfers.Count == 0)
                            {
                                break;
                            }

                            while (interrupted == false && (pendingRequests.Count >= 2) && (transfers.Count < simultaneousTransferLimit))
                            {
                                if (IsConnected() == false)
                                {
                                    string message = "Connection closed unexpectedly.";
                                    throw new PgpException(32000, message);
                                }

                                string remote = (String)pendingRequests[0];
                                string local = (String)pendingRequests[1];
                                pendingRequests.RemoveAt(0);
                                pendingRequests.RemoveAt(0);

                                try
                                {
                                    FileTransfer queued = new FileTransfer(remote, null);
                                    queued.l(local);
                                    queued.D(remote);
                                    queued.lol.I(maxOutstandingPackets);
                                    if (currentAction == CTX_UPLOAD)
                                    {
                                        queued.lol.m(ST_OPEN_REMOTE_FILE);
                                    }
                                    else if (currentAction == CTX_UPLOADRESUME)
                                    {
                                        queued.lol.m(ST_START);
                                    }

                                    long[] fileSize = new long[1];
                                    CmsContent source = null;
                                    try
                                    {
                                        source = FileTransfer.J(local, fileSize, 0L);
                                        queued.b(local, source, true);
                                        queued.E(fileSize[0]);
                                        ReportStatus(0, queued.DD(), queued.Da());
                                    }
                                    catch (PgpException)
                                    {
                                        if (source != null)
                                        {
                                            try
                                            {
                                                source.djr();
                                            }
                                            catch (System.IO.IOException)
                                            {
                                            }
                                        }
                                        throw;
                                    }

                                    transfers.Add(queued);
                                }
                                catch (PgpException e)
                                {
                                    ReportTransferError(e.D(), e.I(), local, remote);
                                }
                            }
                        }

                        for (int k = 0; k < transfers.Count; ++k)
                        {
                            if (IsConnected() == false)
                            {
                                string message = "Connection closed unexpectedly.";
                                throw new PgpException(32000, message);
                            }

                            FileTransfer transfer = (FileTransfer)transfers[k];

                            if (transfer.W() == true)
                            {
                                transfer.lol.m(ST_CANCELLED);
                                continue;
                            }

                            // deal with possible abortion of this transfer
                            if ((interrupted == true || transfer.lol.W != null) && (transfer.lol.I() == false))
                            {
                                if (ST_OPEN_REMOTE_FILE < transfer.lol.b() && transfer.lol.b() < ST_CLOSE_FILE)
                                {
                                    if (transfer.D() != null)
                                    { // file is open
                                        transfer.lol.m(ST_CLOSE_FILE);
                                    }
                                }
                                else if (transfer.lol.b() <= ST_OPEN_REMOTE_FILE)
                                { // file is not open
                                    transfer.lol.m(ST_DONE);
                                }
                            }

                            /* requests are only sent here, the responses get processed below */
                            if (transfer.lol.b() == ST_START && !transfer.lol.I())
                            {
                                // A non-resume transfer found in ST_START moves on and is opened
                                // in the next pass.
                                if (currentAction != CTX_UPLOADRESUME)
                                {
                                    // no need to check the remote file, we can just open it
                                    transfer.lol.m(ST_OPEN_REMOTE_FILE);
                                    continue;
                                }

                                if (transfer.Da().Length == 0)
                                {
                                    string message = "You must set RemoteFile before attempting a download or upload.";
                                    throw new PgpException(1107, message);
                                }

                                string path = transfer.Da();
                                if (path.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
                                {
                                    path = SftpPacketFactory.m(allowBackslashInName, remotePath, transfer.Da());
                                }

                                BitBuffer request = SftpPacketFactory.J(FXP_STAT);
                                request.W(path, this.an());

                                if (NegotiatedVersion >= 4)
                                {
                                    request.CI(65535);
                                }

                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_FILE_PROPERTIES);
                            }
                            else if (transfer.lol.b() == ST_OPEN_REMOTE_FILE && !transfer.lol.I())
                            {
                                if (transfer.Da().Length == 0)
                                {
                                    string message = "You must set RemoteFile before attempting a download or upload.";
                                    throw new PgpException(1107, message);
                                }

                                BitBuffer request = SftpPacketFactory.x(remotePath, transfer.Da(), currentAction, startByte, NegotiatedVersion, transferMode, overwrite, allowBackslashInName, CryptoSettings.S, this.an());
                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_OPENING);
                            }
                            else if (transfer.lol.b() == ST_TRANSFERRING && !transfer.lol.I())
                            {
                                // The first block of a real-time upload sets the deadline
                                // realTimeUploadAgeLimit seconds ahead.
                                if (realTimeUpload && transfer.m() == null)
                                {
                                    // started on open
                                    transfer.S(new DateTimeValue().AddSeconds(realTimeUploadAgeLimit));
                                }

                                try
                                {
                                    // Reads up to maxFileData bytes from the transfer's source
                                    // into dataBuf.
                                    int read = transfer.F().uy(dataBuf, 0, dataBuf.Length);
                                    if (read <= 0)
                                    {
                                        // At end of input a real-time upload skips this pass while
                                        // transfer.m().CompareTo2(now) is positive, so new data
                                        // written to the source can still be sent.
                                        if (realTimeUpload && transfer.m().CompareTo2(DateTimeValue.CreateNow()) > 0)
                                        {
                                            continue;
                                        }

                                        // The file is finished only once lol.k() is 0. With
                                        // preserveFileTime and no interrupt, the times are set
                                        // before closing.
                                        if (transfer.lol.k() == 0)
                                        {
                                            transfer.lol.m(preserveFileTime == true && interrupted == false ? ST_SET_REMOTE_FILE : ST_CLOSE_FILE);
                                        }
                                    }
                                    else
                                    {
                                        BitBuffer request = SftpPacketFactory.J(FXP_WRITE);
                                        request.CV(transfer.D());
                                        // Every write goes to the transfer's current position,
                                        // which advances by the bytes actually sent.
                                        request.CD(transfer.J());

                                        if (transferMode == TRANSFER_MODE_ASCII && SftpPacketFactory.X(localEol, serverEol))
                                        {
                                            int originalLength = read;
                                            // Conversion can change the length. If 100 local bytes
                                            // become 110, transfer.l() grows by 10 so progress is
                                            // measured against what is sent.
                                            sent = SftpPacketFactory.D(dataBuf, localEol, serverEol, read);
                                            read = sent.Length;
                                            request.A(sent, 0, read);
                                            if (!realTimeUpload)
                                            {
                                                transfer.E(transfer.l() + (read - originalLength));
                                            }
                                        }
                                        else
                                        {
                                            request.A(dataBuf, 0, read);
                                            // A copy of the block is kept in sent for the progress
                                            // event, because dataBuf is reused for the next read.
                                            sent = new byte[read];
                                            ArrayUtil.U(dataBuf, 0, sent, 0, read);
                                        }

                                        SendPacket(request);
                                        transfer.lol.U(requestId);
                                        transfer.W(transfer.J() + read);
                                        transfer.X(read);
                                    }
                                }
                                catch (PgpException e)
                                {
                                    transfer.lol.W = e;
                                }
                                catch (System.IO.IOException e)
                                {
                                    string message = "Cannot read LocalFile: " + PgpException.D((Exception)e);
                                    transfer.lol.W = new PgpException(305, message);
                                }

                                // A failed read or send skips the reply handling for this transfer
                                // in this pass.
                                if (transfer.lol.W != null)
                                {
                                    continue;
                                }
                            }
                            else if (transfer.lol.b() == ST_CLOSE_FILE && !transfer.lol.I())
                            {
                                BitBuffer request = SftpPacketFactory.J(FXP_CLOSE);
                                request.CV(transfer.D());
                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_CLOSING);
                            }
                            else if (transfer.lol.b() == ST_SET_REMOTE_FILE && !transfer.lol.I())
                            {
                                // Built from the local file's times. From version 4 it uses the
                                // open handle, which is why times are set before the close.
                                BitBuffer request = BuildSetTimesPacket(transfer);
                                SendPacket(request);
                                transfer.lol.U(requestId);
                                transfer.lol.m(ST_SETTING_REMOTE);
                            }

                            // process the responses with the lowest request ids
                            int lowId = 0;

                            if (responses.Count == 0)
                            {
                                WaitWithTimeout(1);
                            }

                            try
                            {
                                while (responses.Count > 0)
                                {
                                    // Reply matching works as in DownloadAsync. The transfer
                                    // variable is reassigned to the transfer whose reply is
                                    // handled.
                                    lowId = requestId;

                                    for (int n = 0; n < transfers.Count; ++n)
                                    {
                                        FileTransfer other = (FileTransfer)transfers[n];
                                        if (other.lol.k() > 0 && other.lol.S() <= lowId)
                                        {
                                            transfer = other;
                                            lowId = other.lol.S();
                                        }
                                    }

                                    if (((BitBuffer)responses[0]).H(1) > lowId)
                                    {
                                        break; // no transfer waiting for this response
                                    }

                                    if (transfer.lol.b() == ST_FILE_PROPERTIES)
                                    {
                                        try
                                        {
                                            BitBuffer response = ReceiveResponse(FXP_ATTRS, 0, lowId, "Get file properties");
                                            // A failed stat is expected for a file that does not
                                            // exist yet. The transfer then opens without lol.x and
                                            // starts writing at position 0.
                                            transfer.lol.x = new FileAttributes2(response, NegotiatedVersion);
                                        }
                                        catch (PgpException)
                                        {
                                            // the remote file does not exist yet
                                        }

                                        transfer.lol.N(lowId);
                                        transfer.lol.m(ST_OPEN_REMOTE_FILE);
                                    }
                                    else if (transfer.lol.b() == ST_OPENING)
                                    {
                                        BitBuffer response = null;

                                        // A single-file open failure is thrown. In group mode it
                                        // closes that file's source, marks the transfer ST_DONE,
                                        // reports it and continues.
                                        if (singleFile)
                                        {
                                            response = ReceiveResponse(FXP_HANDLE, 0, lowId, "Open remote file");
                                        }
                                        else
                                        {
                                            try
                                            {
                                                response = ReceiveResponse(FXP_HANDLE, 0, lowId, "Open remote file");
                                            }
                                            catch (PgpException e)
                                            {
                                                if (transfer.F() != null)
                                                {
                                                    try
                                                    {
                                                        transfer.F().djr();
                                                    }
                                                    catch (IOException)
                                                    {
                                                    }
                                                }

                                                transfer.lol.N(lowId);
                                                transfer.lol.m(ST_DONE);
                                                ReportTransferError(e.D(), e.I(), transfer.DD(), transfer.Da());
                                                continue;
                                            }
                                        }

                                        // A transfer that already recorded an error keeps its
                                        // state and never starts transferring.
                                        if (transfer.lol.W == null)
                                        { // not aborted
                                            transfer.q(response.KN());

                                            // Resume continues at the remote size from the stat
                                            // reply.
                                            if (currentAction == CTX_UPLOADRESUME && transfer.lol.x != null)
                                            {
                                                transfer.W(transfer.lol.x.lsh);
                                            }

                                            transfer.lol.m(ST_TRANSFERRING);
                                        }

                                        // Cleared once any open reply arrives, so later opens in
                                        // this action start at 0.
                                        startByte = 0;
                                        transfer.lol.N(lowId);
                                    }
                                    else if (transfer.lol.b() == ST_TRANSFERRING)
                                    {
                                        try
                                        {
                                            ReceiveResponse(FXP_STATUS, 0, lowId, "Write remote file");
                                        }
                                        catch (PgpException e)
                                        {
                                            // A rejected write status (1103) while lol.k() is
                                            // still positive is not rethrown. lol.I is given
                                            // lol.k() and the remaining replies are handled in
                                            // later passes.
                                            if (e.D() == 1103)
                                            {
                                                transfer.lol.N(lowId);

                                                if (transfer.lol.k() > 0)
                                                {
                                                    transfer.lol.I(transfer.lol.k());
                                                    continue;
                                                }
                                            }

                                            throw;
                                        }

                                        transfer.lol.N(lowId);

                                        // Progress counts confirmed bytes through G(). Real-time
                                        // uploads and unknown sizes report -1.
                                        int percent = (transfer.l() != 0 && !realTimeUpload) ? (int)((double)transfer.G() / (double)transfer.l() * 100) : -1;
                                        bool[] abort = new bool[1];

                                        ReportProgress(0, transfer.DD(), transfer.Da(), transfer.G(),
                                          percent, sent, abort);

                                        if (abort[0] == true)
                                        {
                                            transfer.lol.m(preserveFileTime == true && interrupted == false ? ST_SET_REMOTE_FILE : ST_CLOSE_FILE);
                                        }

                                        // Each confirmed write pushes the real-time deadline
                                        // forward.
                                        if (realTimeUpload)
                                        {
                                            transfer.S(new DateTimeValue().AddSeconds(realTimeUploadAgeLimit));
                                        }
                                    }
                                    else if (transfer.lol.b() == ST_CLOSING)
                                    {
                                        BitBuffer response = ReceiveResponse(FXP_DATA, 1, lowId, "Close file handle(" + StringHelper2.Ux(transfer.D()) + ")");

                                        transfer.lol.N(lowId);

                                        if (SshSessionBase.GetPacketType(response) == FXP_STATUS && transfer.lol.k() == 0)
                                        {
                                            transfer.lol.m(ST_DONE);
                                        }
                                    }
                                    else if (transfer.lol.b() == ST_SETTING_REMOTE)
                                    {
                                        try
                                        {
                                            // A failure to set times is only reported; the upload
                                            // still counts as successful.
                                            ReceiveResponse(FXP_STATUS, 0, lowId, "Set file properties");
                                        }
                                        catch (PgpException timesError)
                                        {
                                            // failing to set the file times does not fail the upload
                                            NotifyError(1100, "Failed to set remote file times. (" + PgpException.D(timesError) + ")");
                                        }
                                        transfer.lol.N(lowId);

                                        // The file is closed only after every outstanding reply
                                        // for it has arrived.
                                        if (transfer.lol.k() == 0)
                                        {
                                            // the remote file is closed once its times are set
                                            transfer.lol.m(ST_CLOSE_FILE);
                                        }
                                    }
                                    else if (transfer.lol.b() == ST_CLOSE_FILE)
                                    {
                                        // Replies to writes sent before the close request are
                                        // drained here.
                                        ReceiveResponse(FXP_STATUS, 0, lowId, "Write remote file");
                                        transfer.lol.N(lowId);
                                    }
                                    else if (transfer.lol.b() == ST_DONE)
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (PgpException e)
                            {
                                transfer.lol.W = e;
                                transfer.lol.N(lowId);
                            }

                            if (transfer.lol.W != null && transfer.lol.k() > 0)
                            {
                                continue;
                            }

                            bool finished = false;
                            if (transfer.lol.b() == ST_DONE || transfer.lol.W != null)
                            {
                                // got final status response
                                transfer.DJ();

                                finished = true;
                            }

                            if (transfer.lol.W != null)
                            {
                                if (singleTransfer == true)
                                {
                                    throw transfer.lol.W;
                                }
                                else
                                {
                                    ReportTransferError(transfer.lol.W.D(), transfer.lol.W.I(), transfer.DD(), transfer.Da());
                                }
                            }
                            else if (finished == true)
                            {
                                ReportFileDone(0, transfer.DD(), transfer.Da());
                            }
                        }

                        // remove finished transfers while keeping the order of the others
                        int index = 0;
                        while (index < transfers.Count)
                        {
                            FileTransfer transfer = (FileTransfer)transfers[index];

                            if (transfer.W() == false &&
                                transfer.lol.b() != ST_DONE && transfer.lol.b() != ST_CANCELLED)
                            {
                                index++;
                                continue;
                            }

                            if (transfer.W() == false)
                            {
                                transfer.DJ();

                                ReportFileDone(0, transfer.DD(), transfer.Da());
                            }

                            transfers.RemoveAt(index);
                        }
                    }
                }
                finally
                {
                    // As in DownloadAsync, an interrupt is thrown here before the handles are
                    // closed.
                    CheckInterrupt();

                    this.CloseHandles(transfers); // close all handles
                }
            }
        }

        /// <summary>
        /// Uploads files one write request at a time, or pipelined for a single file.
        /// </summary>
        private void UploadSync()
        {
            // Upload that waits for each WRITE status, except for a single file. In that case
            // pendingWrites holds the ids of writes sent without waiting, and their statuses are
            // collected later in order.
            ObjectList2 transfers = new ObjectList2();
            bool singleTransfer = false;
            ObjectList2 pendingWrites = null;

            lock (((CryptoSettings)this).x)
            {
                ResetNegotiation();

                if (pendingRequests.Count > 0)
                {
                    // Group uploads take pairs from pendingRequests and leave pendingWrites null,
                    // so each write waits for its status.
                    QueueTransfers(transfers);
                }
                else
                {
                    /* tracks the write requests awaiting a response */
                    pendingWrites = new ObjectList2();
                    singleTransfer = true;

                    long[] fileSize = new long[1];
                    CmsContent source = null;

                    // caller may have provided a stream to upload
                    try
                    {
                        if (this.uploadSource == null)
                        {
                            source = FileTransfer.J(localFile, fileSize, startByte);
                        }
                    }
                    catch (PgpException)
                    {
                        if (source != null)
                        {
                            try
                            {
                                source.djr();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        throw;
                    }

                    FileTransfer transfer = null;
                    try
                    {
                        // If the remote open fails, the local source, and the caller stream when
                        // CloseStreamAfterTransfer is set, are released before rethrowing.
                        transfer = OpenTransfer(remoteFile, startByte);
                    }
                    catch (PgpException)
                    {
                        if (source != null)
                        {
                            try
                            {
                                source.djr();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        if (this.uploadSource != null && CloseStreamAfterTransfer)
                        {
                            try
                            {
                                this.uploadSource.djr();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        throw;
                    }

                    try
                    {
                        if (this.uploadSource != null)
                        {
                            try
                            {
                                if (startByte > 0)
                                {
                                    this.uploadSource.dPB(startByte);
                                }
                            }
                            catch (System.IO.IOException)
                            {
                                NotifyError(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
                            }

                            transfer.b("", this.uploadSource, CloseStreamAfterTransfer);
                            try
                            {
                                transfer.E(this.uploadSource.djg() + ((currentAction == CTX_UPLOAD) ? startByte : 0L));
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        else
                        {
                            transfer.b(localFile, source, true);
                            transfer.E(fileSize[0] - ((currentAction == CTX_UPLOAD) ? 0L : startByte));
                        }

                        if (currentAction == CTX_UPLOAD)
                        {
                            transfer.X(startByte);
                        }
                    }
                    catch (PgpException)
                    {
                        try
                        {
                            transfer.DJ();
                            ReleaseHandle(transfer.D());
                        }
                        catch (PgpException)
                        {
                        }
                        throw;
                    }

                    transfers.Add(transfer);

                    ReportStatus(0, transfer.DD(), transfer.Da());

                    // don't try to resume
                    startByte = 0;
                }
            }

            if (IsConnected() == false)
            {
                string message = "Connection closed unexpectedly.";
                throw new PgpException(32000, message);
            }

            /* loop until all the files are sent */
            lock (((CryptoSettings)this).x)
            {
                try
                {
                    // One buffer of maxFileData bytes is reused for every block and every file.
                    byte[] readBuffer = new byte[maxFileData];

                    while (true)
                    {
                        bool removed = false;

                        for (int k = 0; k < transfers.Count; ++k)
                        {
                            if (IsConnected() == false)
                            {
                                string message = "Connection closed unexpectedly.";
                                throw new PgpException(32000, message);
                            }

                            CheckInterrupt();
                            ((CryptoSettings)this).D();

                            FileTransfer transfer = (FileTransfer)transfers[k];

                            if (transfer.W() == true)
                            {
                                removed = true;
                                continue;
                            }

                            if (realTimeUpload && transfer.m() == null)
                            {
                                transfer.S(new DateTimeValue().AddSeconds(realTimeUploadAgeLimit));
                            }

                            PgpException error = null;
                            bool done = false;
                            byte[] sent = null;

                            try
                            {
                                int read = transfer.F().uy(readBuffer, 0, readBuffer.Length);

                                if (read <= 0)
                                {
                                    // Same real-time wait as UploadAsync: end of input is ignored
                                    // while the deadline has not passed.
                                    if (realTimeUpload && transfer.m().CompareTo2(DateTimeValue.CreateNow()) > 0)
                                    {
                                        continue;
                                    }

                                    // Any other end of input finishes the file.
                                    done = true; /* normal EOF */
                                }

                                if (!done)
                                {
                                    BitBuffer request = SftpPacketFactory.J(FXP_WRITE);
                                    request.CV(transfer.D());
                                    request.CD(transfer.J());

                                    if (transferMode == TRANSFER_MODE_ASCII && SftpPacketFactory.X(localEol, serverEol))
                                    {
                                        int originalLength = read;
                                        sent = SftpPacketFactory.D(readBuffer, localEol, serverEol, read);
                                        read = sent.Length;
                                        request.A(sent, 0, read);
                                        if (!realTimeUpload)
                                        {
                                            transfer.E(transfer.l() + (read - originalLength));
                                        }
                                    }
                                    else
                                    {
                                        request.A(readBuffer, 0, read);
                                        sent = new byte[read];
                                        ArrayUtil.U(readBuffer, 0, sent, 0, read);
                                    }

                                    // Cleared so a later check does not see the status of an
                                    // earlier write.
                                    lastStatusCode = 0;
                                    if (pendingWrites != null)
                                    {
                                        SendPacket(request);
                                        // The id just stamped by SendPacket is recorded so that
                                        // its status can be matched later.
                                        pendingWrites.Add(requestId);

                                        // Once pendingWrites.W() exceeds 200, WaitWithTimeout(0)
                                        // is called so replies can be collected.
                                        if (pendingWrites.W() > 200)
                                        {
                                            WaitWithTimeout(0);
                                        }

                                        // Every reply already queued is matched to the oldest
                                        // pending id. The first failure is kept, and later ones
                                        // are dropped.
                                        while (responses.Count > 0)
                                        {
                                            try
                                            {
                                                ReceiveResponse(FXP_STATUS, 0, (int)pendingWrites[0], "Write remote file");
                                            }
                                            catch (PgpException e)
                                            {
                                                if (error == null)
                                                {
                                                    error = e;
                                                }
                                            }
                                            finally
                                            {
                                                pendingWrites.RemoveAt(0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Group mode waits for each status before reading the next
                                        // block.
                                        this.SendAndReceive(request, FXP_STATUS, 0, "Write remote file");
                                    }

                                    // The position and the X() counter advance by the bytes
                                    // actually sent, which may differ from the bytes read in ASCII
                                    // mode.
                                    transfer.W(transfer.J() + read);
                                    transfer.X(read);

                                    int percent = (transfer.l() != 0 && !realTimeUpload) ? (int)((double)transfer.G() / (double)transfer.l() * 100) : -1;
                                    bool[] abort = new bool[1];

                                    ReportProgress(0, transfer.DD(), transfer.Da(), transfer.G(),
                                      percent, sent, abort);

                                    done = abort[0];

                                    if (realTimeUpload)
                                    {
                                        transfer.S(new DateTimeValue().AddSeconds(realTimeUploadAgeLimit));
                                    }
                                }
                            }
                            catch (PgpException e)
                            {
                                error = e;
                            }
                            catch (System.IO.IOException e)
                            {
                                string message = "Cannot read LocalFile: " + PgpException.D((Exception)e);
                                error = new PgpException(305, message);
                            }

                            BitBuffer setTimes = null;
                            if (done || error != null)
                            {
                                removed = true;

                                // The times packet is built before DJ() and before the handle is
                                // released, because from version 4 it refers to the open handle.
                                if (error == null && done && preserveFileTime)
                                {
                                    setTimes = BuildSetTimesPacket(transfer);
                                }

                                transfer.DJ();

                                try
                                {
                                    // Before the handle is released, the statuses of all
                                    // outstanding writes are collected, so no write is left
                                    // unconfirmed.
                                    while (pendingWrites != null && pendingWrites.Count > 0)
                                    {
                                        try
                                        {
                                            ReceiveResponse(FXP_STATUS, 0, (int)pendingWrites[0], "Write remote file");
                                        }
                                        catch (PgpException e)
                                        {
                                            if (error == null)
                                            {
                                                error = e;
                                            }
                                        }
                                        finally
                                        {
                                            pendingWrites.RemoveAt(0);
                                        }
                                    }

                                    // Setting pendingWrites to null also switches the bottom of
                                    // the loop into queue-refill mode.
                                    pendingWrites = null;
                                    // Times are sent only if every write succeeded. A failure here
                                    // is reported and does not fail the upload.
                                    if (setTimes != null && error == null)
                                    {
                                        try
                                        {
                                            this.SendAndReceive(setTimes, FXP_STATUS, 0, "Set file properties");
                                        }
                                        catch (Exception e)
                                        {
                                            NotifyError(1100, "Failed to set remote file times. (" + PgpException.D(e) + ")");
                                        }
                                    }
                                    ReleaseHandle(transfer.D());
                                    transfers.RemoveAt(k);
                                }
                                catch (PgpException e)
                                {
                                    error = e;
                                }
                            }

                            if (error != null)
                            {
                                if (singleTransfer == true)
                                {
                                    throw error;
                                }

                                ReportTransferError(error.D(), error.I(), transfer.DD(), transfer.Da());
                            }
                            else if (done)
                            {
                                ReportFileDone(0, transfer.DD(), transfer.Da());
                            }
                        }

                        // remove done transfers
                        int index = 0;
                        while (removed && index < transfers.Count)
                        {
                            FileTransfer transfer = (FileTransfer)transfers[index];

                            if (transfer.W() == true)
                            {
                                transfers.RemoveAt(index);
                            }
                            else
                            {
                                index++;
                            }
                        }

                        // Only group mode refills from pendingRequests; a single file never has
                        // pairs to take.
                        if (pendingWrites == null)
                        {
                            WaitWithTimeout(0);
                            QueueTransfers(transfers);
                        }

                        if (transfers.Count <= 0)
                        {
                            break;
                        }

                        singleTransfer = singleTransfer && transfers.Count <= 1;
                    }
                }
                finally
                {
                    this.CloseHandles(transfers); // close all handles
                }
            }
        }

        /// <summary>
        /// Builds a packet that sets the remote file times to those of the local file.
        /// </summary>
        private BitBuffer BuildSetTimesPacket(FileTransfer transfer)
        {
            // Builds a SETSTAT packet, or an FSETSTAT packet from version 4, carrying the local
            // file's times through FileAttributes2.
            BitBuffer data = null;

            try
            {
                if (NegotiatedVersion >= 4)
                {
                    data = SftpPacketFactory.J(FXP_FSETSTAT);
                    data.CV(transfer.D());
                }
                else
                {
                    string file = SftpPacketFactory.m(allowBackslashInName, remotePath, transfer.Da());
                    data = SftpPacketFactory.J(FXP_SETSTAT);
                    data.W(file, this.an());
                }

                FileAttributes2 attr = new FileAttributes2();
                FileHandle f = new FileHandle(transfer.DD());

                attr.c(56);
                attr.MW(f.b());
                attr.R(f.O());
                attr.V(f.N());

                attr.W(data, NegotiatedVersion);
            }
            catch (Exception e)
            {
                // A failure is reported, and whatever data holds is returned; it can be null if
                // the failure came before the packet was created.
                NotifyError(1100, "Failed to set remote file times. (" + PgpException.D(e) + ")");
            }

            return data;
        }

        private void CheckInterrupt()
        {
            // With checkInterrupt off, the loops that call this never stop on an interrupt.
            if (checkInterrupt == true)
            {
                lock (((CryptoSettings)this).x)
                {
                    DictionaryHelper.c(((CryptoSettings)this).x, 0);

                    if (interrupted == true)
                    {
                        // 301 is the code every interrupted transfer or listing fails with.
                        throw new PgpException(301, "Interrupted.");
                    }
                }
            }
        }

        private string NormalizePath(string path)
        {
            // Appends "/" so that REALPATH treats the path as a directory. "/home/u" becomes
            // "/home/u/". Paths ending in "/", "." or "..", paths for which Ha holds, and any path
            // while normalizeRemotePath is off are left unchanged.
            string normalized = (StringHelper2.Ha(path) || !normalizeRemotePath ||
                     path.EndsWith("/", System.StringComparison.Ordinal) ||
                     path.EndsWith(".", System.StringComparison.Ordinal) ||
                     path.EndsWith("..", System.StringComparison.Ordinal)) ? path : path + "/";
            return normalized;
        }

        private String Canonicalize(String path)
        {
            BitBuffer request = SftpPacketFactory.J(FXP_REALPATH);
            request.W(path, this.an());

            // The optional control byte is added only for flags 2 and 3.
            if (realPathControlFlag == 2 || realPathControlFlag == 3)
            {
                request.Ct((byte)realPathControlFlag);
            }

            // Status 2 is allowed and turned into the clearer 1106 error with the path.
            BitBuffer response = SendAndReceive(request, FXP_NAME, 2, "Canonicalize path");

            if (lastStatusCode == 2)
            {
                string message = "Cannot resolve path \"" + path + "\": path does not exist.";
                throw new PgpException(1106, message);
            }

            // Skips the entry count; the first name in the reply is the resolved path.
            response.V();

            path = response.tX(this.an());

            // The result always ends with AlgorithmCatalog.SlashText, so names can be joined onto
            // it.
            if (path.EndsWith(AlgorithmCatalog.SlashText, System.StringComparison.Ordinal) == false)
            {
                path = path + AlgorithmCatalog.SlashText;
            }

            string result = path;
            return result;
        }

        /// <summary>
        /// Checks whether the current remote file exists.
        /// </summary>
        public bool CurrentRemoteFileExists()
        {
            // Checks remoteFile relative to remotePath, counting files as well as directories.
            bool exists = RemoteFileExists(remoteFile);
            return exists;
        }

        /// <summary>
        /// Checks whether the remote directory or file exists.
        /// </summary>
        /// <param name="path">Path to check for existence of.</param>
        public bool RemoteFileExists(string path)
        {
            bool exists = CheckRemotePath(path, false);
            return exists;
        }

        /// <summary>
        /// Checks whether the remote directory or file exists.
        /// </summary>
        /// <param name="path">Path to check for existence of.</param>
        /// <param name="directoryOnly">When forcing directory creation, only count directories as existing.</param>
        public bool CheckRemotePath(string path, bool directoryOnly)
        {
            // A disconnected session reports false without sending anything.
            if (IsConnected() == false)
            {
                return false;
            }

            if (path.StartsWith(SftpPacketFactory.m(allowBackslashInName, CryptoSettings.S), System.StringComparison.Ordinal) == false)
            {
                path = SftpPacketFactory.m(allowBackslashInName, remotePath, path);
            }

            BitBuffer request = SftpPacketFactory.J(FXP_STAT);
            request.W(path, this.an());

            if (NegotiatedVersion >= 4)
            {
                // Version 4 and above send a flags word of 0, because only existence matters here.
                request.CI(0);
            }

            // Status 2 is allowed, so a missing path returns an FXP_STATUS packet instead of
            // throwing.
            BitBuffer response = SendAndReceive(request, FXP_ATTRS, 2, "Get file properties");

            if (SshSessionBase.GetPacketType(response) == FXP_STATUS)
            {
                // Only status 0 or 2 can reach here, so 0 gives true and 2 gives false.
                return lastStatusCode != 2;
            }

            FileAttributes2 attributes = new FileAttributes2(response, NegotiatedVersion);
            // With directoryOnly and forceMakeDirectory both true, an entry counts only when
            // attributes.lsg is true; otherwise any existing entry counts.
            return SshSessionBase.GetPacketType(response) == FXP_ATTRS && (!directoryOnly || !forceMakeDirectory || attributes.lsg);
        }

        /// <summary>
        /// Loads the properties of the remote file.
        /// </summary>
        public void LoadFileAttributes()
        {
            if (useSftpChannel)
            {
                // Channel mode takes the attributes from the channel instead of running
                // CTX_GETREMOTEPROPS.
                fileAttributes = sftpChannel.jk(false);
            }
            else
            {
                StartAction(CTX_GETREMOTEPROPS);
            }
        }

        /// <summary>
        /// Retrieves the remote file properties.
        /// </summary>
        public FileAttributes2 GetCurrentAttributes()
        {
            // Fetched on first use and after anything that clears the cache. Later calls return
            // the cached object without a request.
            if (fileAttributes == null)
            {
                LoadFileAttributes();
            }

            FileAttributes2 attributes = fileAttributes;
            return attributes;
        }

        /// <summary>
        /// Formats a file time.
        /// </summary>
        /// <param name="date">The Unix timestamp.</param>
        public string FormatTime(long date)
        {
            // fileTimeFormat is used when set; otherwise "MM/dd/yyyy HH:mm:ss". useServerFileTime
            // is passed along unchanged.
            string text = SftpPacketFactory.t(date, fileTimeFormat, "MM/dd/yyyy HH:mm:ss", useServerFileTime);
            return text;
        }

        /// <summary>
        /// Sets the times of a local file.
        /// </summary>
        /// <param name="file">The local file path.</param>
        /// <param name="write">The last modified time.</param>
        /// <param name="access">The last access time.</param>
        /// <param name="create">The creation time.</param>
        private void SetLocalFileTimes(string file, long write, long access, long create)
        {
            // Each time is set only when positive, and each failure is reported separately, so one
            // failing time does not stop the others.
            FileHandle fi = new FileHandle(file);
            if (write > 0)
            {
                try
                {
                    fi.V(write);
                }
                catch (Exception)
                {
                    NotifyError(1100, "Failed to set last modified time. (file: " + file + ")");
                }
            }

            if (access > 0)
            {
                try
                {
                    fi.t(access);
                }
                catch (Exception)
                {
                    NotifyError(1100, "Failed to set last accessed time. (file: " + file + ")");
                }
            }

            if (create > 0)
            {
                try
                {
                    fi.G(create);
                }
                catch (Exception)
                {
                    NotifyError(1100, "Failed to set creation time. (file: " + file + ")");
                }
            }
        }

        public override void NotifyConnectionClosed(int code, String message)
        {
            if (eventSink != null)
            {
                eventSink.eK(code, message);
            }
        }

        /// <summary>
        /// Collects the SFTP packets carried by incoming channel data.
        /// </summary>
        protected internal override void OnChannelData(SshChannel channel, BitBuffer data)
        {
            // Channel data may hold part of a packet or several packets. The loop alternates
            // between collecting the 4 length bytes and collecting the body until the received
            // data is used up.
            int remaining = data.V();
            int count = 0;
            while (remaining > 0)
            {
                switch (readState)
                {
                    case 0: // reading packet length
                        // Takes only the missing length bytes. If 3 of the 4 are already stored,
                        // one byte is taken and the rest of the data goes to the body.
                        count = Math.Min(remaining, 4 - lengthBytesRead);
                        data.N(lengthBuffer, lengthBytesRead, count);
                        lengthBytesRead += count;
                        remaining -= count;

                        if (lengthBytesRead < 4)
                        {
                            break;
                        }

                        /* start reading the packet data */
                        packetLength = StringHelper2.GK(lengthBuffer, 0);
                        if (packetLength < 0)
                        {
                            lengthBytesRead = 0;
                            throw new PgpException(1105, "Received invalid SFTP packet length from server (" + packetLength + ").");
                        }
                        packetBytesRead = 0;
                        readState = 1;
                        break;
                    default: // reading packet data
                        // Never reads past the end of this packet; the rest of the data starts the
                        // next packet.
                        count = Math.Min(remaining, packetLength - packetBytesRead);
                        if ((long)packetBytesRead + count > packetBuffer.Length)
                        {
                            /* grow the packet buffer as the data arrives */
                            long grown = Math.Min((long)packetLength, Math.Max((long)packetBytesRead + count, (long)packetBuffer.Length * 2));
                            byte[] larger = new byte[grown];
                            Array.Copy(packetBuffer, 0, larger, 0, packetBytesRead);
                            packetBuffer = larger;
                        }
                        data.N(packetBuffer, packetBytesRead, count);
                        packetBytesRead += count;
                        remaining -= count;
                        if (packetBytesRead == packetLength)
                        {
                            /* complete packet read, queue the response */
                            BitBuffer packet = new BitBuffer(packetBuffer, 0, packetLength);
                            packet.O();
                            SftpPacketFactory.l(packet, responses);
                            lengthBytesRead = 0;
                            readState = 0;
                            DictionaryHelper.Y(((CryptoSettings)this).x);
                        }
                        break;
                }
            }
        }

        public override void NotifyResponse(String context, int statusCode, String message, String trace)
        {
            if (eventSink != null)
            {
                eventSink.sf(context, statusCode, message);
            }
        }

        protected internal override void OnChannelClosed(SshChannel channel)
        {
            base.OnChannelClosed(channel);

            // Unless a logoff is running, Y(false, false) is called, the same call FlushOutput
            // makes when no transfer is active.
            if (loggingOff == false)
            {
                Y(false, false);
            }
        }

        /// <summary>
        /// Adds a directory entry to the listing unless it is ignored.
        /// </summary>
        /// <param name="entry">The directory entry.</param>
        public void AcceptDirectoryEntry(ResourceInfo entry)
        {
            // Entries whose href equals an ignoreEntries item, compared in lower case with the
            // invariant culture, are dropped before being listed or reported. For example
            // "Thumbs.db" also drops "thumbs.DB".
            for (int i = 0; i < ignoreEntries.Length; i++)
            {
                String name = entry.GetHref().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (name.Equals(ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture)))
                {
                    return;
                }
            }

            // Listed first, so a sink reading GetListEntries from inside the event already sees
            // the entry.
            listEntries.Add(entry);

            if (eventSink != null)
            {
                eventSink.de(entry.GetName(), entry.GetHref(), entry.IsFolder(), entry.GetSize(), entry.GetContentType(), entry.IsHidden());
            }
        }

        public override void NotifyDisconnect(int code, String message)
        {
            if (eventSink != null)
            {
                eventSink.eT(code, message);
            }
        }

        /// <summary>
        /// Reports that a transfer has finished.
        /// </summary>
        /// <param name="direction">1 for download, 0 for upload.</param>
        /// <param name="local">The local file.</param>
        /// <param name="remote">The remote file.</param>
        public void ReportFileDone(int direction, String local, String remote)
        {
            // ReportFileDone, ReportTransferError, ReportStatus and ReportProgress do nothing
            // without a sink, so transfers run the same whether or not anyone listens.
            if (eventSink != null)
            {
                eventSink.se(direction, local, remote);
            }
        }

        public override void NotifyError(int code, String message)
        {
            // Errors without a file pair are reported with empty local and remote names.
            ReportTransferError(code, message, "", "");
        }

        /// <summary>
        /// Reports an error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error description.</param>
        /// <param name="local">The local file.</param>
        /// <param name="remote">The remote file.</param>
        public void ReportTransferError(int code, String message, String local, String remote)
        {
            if (eventSink != null)
            {
                eventSink.ga(code, message, local, remote);
            }
        }

        /// <summary>
        /// Reports that a transfer has started.
        /// </summary>
        /// <param name="direction">1 for download, 0 for upload.</param>
        /// <param name="local">The local file.</param>
        /// <param name="remote">The remote file.</param>
        public void ReportStatus(int direction, String local, String remote)
        {
            if (eventSink != null)
            {
                eventSink.sx(direction, local, remote);
            }
        }

        /// <summary>
        /// Reports transfer progress.
        /// </summary>
        /// <param name="direction">1 for download, 0 for upload.</param>
        /// <param name="local">The local file.</param>
        /// <param name="remote">The remote file.</param>
        /// <param name="bytesTransferred">The total bytes transferred so far.</param>
        /// <param name="percentDone">The progress of the transfer.</param>
        /// <param name="data">The data of this step.</param>
        /// <param name="abort">If set to true, the transfer is aborted.</param>
        public void ReportProgress(int direction, String local, String remote, long bytesTransferred, int percentDone, byte[] data, bool[] abort)
        {
            if (eventSink != null)
            {
                // The sink receives the same abort array, and setting its first element stops the
                // transfer in the calling loop.
                eventSink.a(direction, local, remote, bytesTransferred, percentDone, data, abort);
            }
        }

        public string GetServerBanner()
        {
            // Always returns "", whatever the connection state.
            string banner = "";
            return banner;
        }

        public void ForwardError(String source, int code, String message, String local, String remote)
        {
            // The Forward* methods pass events from another source on to this session's sink,
            // dropping the source name and connection id.
            this.ReportTransferError(code, message, local, remote);
        }

        public void ForwardProgress(String source, int direction, String local, String remote, String connectionId, long bytesTransferred, int percentDone, byte[] data, bool[] abort)
        {
            this.ReportProgress(direction, local, remote, bytesTransferred, percentDone, data, abort);
        }

        public void ForwardStatus(String source, int direction, String local, String remote, String connectionId, String[] details)
        {
            this.ReportStatus(direction, local, remote);
        }

        public void ForwardFileDone(String source, int direction, String local, String remote, String connectionId)
        {
            this.ReportFileDone(direction, local, remote);
        }

        public void ForwardDirectoryEntry(String source, ResourceInfo entry)
        {
            this.AcceptDirectoryEntry(entry);
        }

        /// <summary>
        /// These handlers have empty bodies, so debug, info, key, channel and connection
        /// notifications passed to them are dropped.
        /// </summary>
        public void OnDebugMessage(String ap, int aq, String be, String bf, String bg, String bh)
        {
        }

        public void OnDebugPacket(String ap, int aq, String be, String bf, String bg, String bh)
        {
        }

        public void OnInfoMessage(String ap, int aq, String be, String bf, String bg, String bh)
        {
        }

        public void OnAuthFailure(String ap, int aq, String be, String bf, String bg)
        {
        }

        public void OnKeyExchange(String ap, int aq, String be, String bf, String bg)
        {
        }

        public void OnChannelOpened(String ap, int aq, String be, String bf)
        {
        }

        public void OnChannelClosed(String ap, int aq, String be, String bf)
        {
        }

        public void OnConnectionLost(String ap, int aq, String be, String bf, String bg)
        {
        }

        public void OnHostKeyReceived(String ap, int aq, String be, String bf, String bg, String bh)
        {
        }

        public void OnHostKeyChanged(String ap, int aq, String be, String bf, String bg)
        {
        }
    }
}
