/*
 * Runs an SFTP client over an SSH connection. Action 1 opens a session channel, starts the sftp
 * subsystem, negotiates the protocol version and resolves the starting directory. Later numbered
 * actions (listing, transfers, delete, rename, mkdir, attributes, hashes, space queries, server
 * copies) then run one at a time through ExecuteAction under the dxr lock. WritePacket frames and
 * numbers requests, and OnChannelRequest reassembles replies into incomingPackets, which
 * ReceiveResponse takes in arrival order. Transfers either wait for each reply or keep requests
 * for several files in flight through per-file stage numbers fed from transferQueue. Settings pass
 * through ApplyConfiguration, and events go to the owner's TransferEventListener.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// Keeps at most one action running: currentAction is nonzero while ExecuteAction works, and a
    /// second call made during that time throws "Busy performing current action.". ResetState
    /// restores most defaults on construction and on ResetConnection. useSftpChannel,
    /// excludeFileMask, sftpServerExec, getSymLinkAttrs, useFxpStat, normalizeRemotePath and the
    /// copy fields keep their values across a reset.
    /// </summary>
    internal sealed class SftpSession : SecureShellClient, ISessionStatus
    {
        /// <summary>
        /// Set during action 1 to the smaller of requestedProtocolVersion and the version in the
        /// server's reply, and 0 until then. Packet layouts branch on it: version 4 and later add
        /// an extra value to stat and mkdir requests, version 3 and earlier carry a second name per
        /// directory entry, and only versions above 2 send reason text in failed status replies.
        /// </summary>
        public int NegotiatedProtocolVersion = 0;
        /// <summary>
        /// Version offered in the initialization request; changed through the "ProtocolVersion"
        /// setting and copied into a newly created sftpChannel.
        /// </summary>
        private int requestedProtocolVersion = 3;
        /// <summary>
        /// Only 0 or 1 are accepted by SetStrictKexMode. With 1, reads and writes convert line
        /// endings between serverEol and localEol whenever DateFormatter.y returns true for the
        /// pair.
        /// </summary>
        private int transferMode = 0;
        /// <summary>
        /// Held true by WritePacket while one thread writes, so packets from different threads are
        /// never interleaved on sessionChannel.
        /// </summary>
        private bool sending = false;
        /// <summary>
        /// True while SendRequest or ReceiveResponse waits for a reply.
        /// </summary>
        private bool waitingForResponse = false;
        /// <summary>
        /// Raised by WaitUntilIdle and cleared when an action starts. CheckInterrupted turns it
        /// into an "Interrupted." exception, and the async transfer loops use it to send open files
        /// to their closing stage.
        /// </summary>
        private bool interrupted = false;
        /// <summary>
        /// Status code from the most recent status reply. SendRequest resets it to 0, so callers
        /// that pass a tolerated status (ReadLink, CanonicalizePath, IsDirectoryPath, the read
        /// loops) test it afterwards to learn which status arrived.
        /// </summary>
        private int lastStatusCode = 0;
        /// <summary>
        /// Id read from the latest reply other than a version reply; ReceiveResponse compares it
        /// with the expected id.
        /// </summary>
        private int lastResponseId = 0;
        /// <summary>
        /// Action number now running, 0 when idle. OpenTransfer and the transfer loops also read it
        /// to tell a download (3) from an upload (4) or append (5), which is why
        /// ExecuteCopyRemoteData switches it briefly.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Channel opened by action 1. Every WritePacket goes out on it, and its remote window and
        /// window space pace ReceiveResponse and the read loops.
        /// </summary>
        private DataChannel2 sessionChannel = null;
        private bool realPathEnabled = true;
        /// <summary>
        /// Current remote directory that relative names are resolved against; canonicalized in
        /// actions 1 and 11 when realPathEnabled is true.
        /// </summary>
        private string remotePath = "";
        private string remoteFile = "";
        /// <summary>
        /// Argument for the next action (directory, path to delete, new name, directory to create);
        /// ExecuteAction clears it after every action except 1.
        /// </summary>
        private string actionPath = "";
        /// <summary>
        /// Local path for single-file transfers and for the hash comparison.
        /// </summary>
        private string localFile = "";
        private bool ignoreFileMaskCasing = true;
        /// <summary>
        /// Caller-supplied streams used instead of localFile for single-file transfers; ResetState
        /// closes and drops them.
        /// </summary>
        private ByteStream downloadStream = null;
        private ByteStream uploadStream = null;
        /// <summary>
        /// Offset for the next single-file transfer. The transfer setup zeroes it once the file is
        /// prepared, so it applies to one transfer only.
        /// </summary>
        private long startByte = 0L;
        /// <summary>
        /// Copied into each TransferState's ExtraBytes; when positive, downloads stop after that
        /// many bytes have been received.
        /// </summary>
        private long transferredDataLimit = 0L;
        /// <summary>
        /// Chunk size for reads and writes, always kept between 4096 and 131072 by SetMaxFileData.
        /// </summary>
        private int maxFileData = 0;
        /// <summary>
        /// Holds the four-byte length of the reply being reassembled; lengthBytesRead counts how
        /// much of it has arrived.
        /// </summary>
        private byte[] lengthBuffer = null;
        private int lengthBytesRead = 0;
        /// <summary>
        /// Length of the reply body being reassembled; packetBuffer collects it and packetBytesRead
        /// counts its bytes.
        /// </summary>
        private int packetLength = 0;
        private byte[] packetBuffer = null;
        private int packetBytesRead = 0;
        /// <summary>
        /// Complete replies in arrival order; OnChannelRequest supplies them and ReceiveResponse
        /// takes them from the front.
        /// </summary>
        private NodeList incomingPackets = new NodeList();
        /// <summary>
        /// Reassembly state: 0 while the length prefix is read, 1 while the body is read.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// Id of the last request written. WritePacket increments it for every packet except
        /// initialization, and the async loops read it right after WritePacket to learn the id they
        /// just used.
        /// </summary>
        private int requestId = 0;
        /// <summary>
        /// Handle of the directory opened by OpenRemoteDirectory. CloseRemoteDirectory puts
        /// EmptyBytes.f back, and CloseHandle sends no close request for that value.
        /// </summary>
        private byte[] directoryHandle = EmptyBytes.f;
        /// <summary>
        /// Attributes of remoteFile from action 13, or re-read after action 12, which needs them
        /// set. SetRemoteFile and a change to "GetSymLinkAttrs" clear them.
        /// </summary>
        private ChannelEventSink fileAttributes = null;
        private string fileTimeFormat = "";
        /// <summary>
        /// Entries kept by the last listing; cleared at the start of ListDirectory and by action
        /// 11.
        /// </summary>
        private NodeList directoryEntries = new NodeList();
        private bool overwrite = false;
        private bool allowBackslashInName = false;
        /// <summary>
        /// Chooses the pipelined transfer paths (DownloadAsync, UploadAsync) over the paths that
        /// wait for each reply.
        /// </summary>
        private bool asyncTransfer = true;
        private bool preserveFileTime = false;
        /// <summary>
        /// Passed to AckQueue.H for every file started by the async loops.
        /// </summary>
        private int maxOutstandingPackets = 8;
        private TransferEventListener listener = null;
        /// <summary>
        /// Line-ending byte sequences for the server and local sides, used only when transferMode
        /// is 1. A server at version 4 or later can replace serverEol through a "newline" pair in
        /// its version reply.
        /// </summary>
        private byte[] serverEol = EmptyBytes.dxh;
        private byte[] localEol = EmptyBytes.U;
        /// <summary>
        /// With this set, an upload whose source returns no data keeps waiting instead of finishing
        /// while the file's listener, built from realTimeUploadAgeLimit, reports a positive value.
        /// The listener is renewed after each write.
        /// </summary>
        private bool realTimeUpload = false;
        private bool checkInterrupt = true;
        private int realTimeUploadAgeLimit = 1;
        /// <summary>
        /// Pending batch transfers as a flat list of pairs, remote path first and local path
        /// second. The loops remove two entries at a time, so an entry leaves the queue only
        /// together with its partner.
        /// </summary>
        private NodeList transferQueue = new NodeList();
        /// <summary>
        /// Largest number of files the transfer loops keep active at once.
        /// </summary>
        private int simultaneousTransferLimit = 5;
        /// <summary>
        /// Byte appended to realpath requests, sent only when it is 2 or 3.
        /// </summary>
        private int realPathControlFlag = 1;
        /// <summary>
        /// Timeout copied into a newly created sftpChannel.
        /// </summary>
        private int channelTimeout = 2000;
        /// <summary>
        /// Names dropped by AddDirectoryEntry; set from a comma-separated "IgnoreEntries" value.
        /// </summary>
        private string[] ignoreEntries = new string[0];
        /// <summary>
        /// When set, ListDirectory splits remoteFile and excludeFileMask on it into several masks;
        /// when unset, each is a single mask.
        /// </summary>
        private string fileMaskDelimiter = "";
        private string excludeFileMask = "";
        /// <summary>
        /// Command started with an "exec" request instead of the "sftp" subsystem whenever
        /// StringUtil.Gp is false for it.
        /// </summary>
        private string sftpServerExec = "";
        /// <summary>
        /// Filled by QuerySpaceInfo or by the sftpChannel in "GetSpaceInfo"; set to 0 after a
        /// failed query.
        /// </summary>
        private long freeSpace = 0L;
        private long totalSpace = 0L;
        /// <summary>
        /// Alternate channel for directory, handle and remote-path operations when useSftpChannel
        /// is true. EnsureSftpChannel creates it lazily, and ResetCipherState and action 1 discard
        /// it.
        /// </summary>
        private SftpChannel sftpChannel = null;
        /// <summary>
        /// When true, ExecuteAction keeps an action's exception in lastError instead of throwing
        /// it.
        /// </summary>
        private bool ignoreErrors = false;
        private bool getSymLinkAttrs = false;
        /// <summary>
        /// When true, an action other than 1, 2, 11 or 26 started while cq() is false first runs
        /// action 1. When false, such an action throws code 0x7d00.
        /// </summary>
        private bool autoConnect = true;
        /// <summary>
        /// When false, AppendTrailingSlash leaves paths unchanged before a realpath request.
        /// </summary>
        private bool normalizeRemotePath = true;
        /// <summary>
        /// Routes SetRemoteFile, directory changes, directory opening and closing, handle closing
        /// and OpenRemoteFile through sftpChannel.
        /// </summary>
        private bool useSftpChannel = false;
        /// <summary>
        /// Exception caught while the current action ran; ExecuteAction's finally block rethrows
        /// it.
        /// </summary>
        private EdiException lastError = null;
        /// <summary>
        /// True while EnsureSftpChannel builds a channel; other callers loop on EP until it drops.
        /// </summary>
        private bool openingChannel = false;
        /// <summary>
        /// When true, attributes come from a stat request and async downloads start at stage 0.
        /// When false, GetRemoteFileAttributes scans the directory instead, and async downloads
        /// start at stage 3.
        /// </summary>
        private bool useFxpStat = true;
        /// <summary>
        /// Passed to DateFormatter.S when file times are formatted.
        /// </summary>
        private bool useServerFileTime = false;
        /// <summary>
        /// When true, action 9 ignores failures for every path component except the last.
        /// </summary>
        private bool ignoreMkdirPathErrors = false;
        /// <summary>
        /// Destination path and byte counts for the "copy-file" and "copy-data" requests, set by
        /// the CopyRemoteFile and CopyRemoteData settings.
        /// </summary>
        private string copyDestination = "";
        private long copyLength = 0L;
        private long copyWriteOffset = 0L;
        /// <summary>
        /// Attributes of the entry ListDirectory is processing, set before AddDirectoryEntry calls
        /// the listener and cleared afterwards. The Attr* settings read during that callback
        /// therefore describe that entry, and at any other time they return "" or "-1".
        /// </summary>
        private ChannelEventSink currentAttributes = null;

        /// <summary>
        /// Takes the owner as event listener when it implements TransferEventListener; otherwise
        /// events are dropped until AttachListeners supplies one.
        /// </summary>
        public SftpSession(object owner, object context)
            : base(owner, context)
        {
            if (owner is TransferEventListener)
            {
                this.listener = (TransferEventListener) owner;
            }
            // ResetState must run before any data arrives, because it allocates the lengthBuffer
            // and packetBuffer that OnChannelRequest fills.
            this.ResetState();
            this.SetLogChannelData(false);
        }

        /// <summary>
        /// Restores defaults for a fresh or reset session, closes any caller-supplied streams while
        /// ignoring IOException, and allocates new reassembly buffers.
        /// </summary>
        private void ResetState()
        {
            this.NegotiatedProtocolVersion = 0;
            this.requestedProtocolVersion = 3;
            this.transferMode = 0;
            this.sending = false;
            this.waitingForResponse = false;
            this.interrupted = false;
            this.lastStatusCode = 0;
            this.lastResponseId = 0;
            this.currentAction = 0;
            this.sessionChannel = null;
            this.realPathEnabled = true;
            this.remotePath = "";
            this.remoteFile = "";
            this.actionPath = "";
            this.localFile = "";
            this.ignoreFileMaskCasing = true;
            this.startByte = 0L;
            this.transferredDataLimit = 0L;
            this.maxFileData = 0;
            this.freeSpace = 0L;
            this.totalSpace = 0L;
            this.lengthBuffer = null;
            this.lengthBytesRead = 0;
            this.packetLength = 0;
            this.packetBuffer = null;
            this.packetBytesRead = 0;
            this.incomingPackets = new NodeList();
            this.readState = 0;
            this.requestId = 0;
            this.directoryHandle = EmptyBytes.f;
            this.fileAttributes = null;
            this.fileTimeFormat = "";
            this.directoryEntries = new NodeList();
            this.overwrite = false;
            this.allowBackslashInName = false;
            this.asyncTransfer = true;
            this.preserveFileTime = false;
            this.maxOutstandingPackets = 8;
            this.serverEol = EmptyBytes.dxh;
            this.localEol = EmptyBytes.U;
            this.realTimeUpload = false;
            this.checkInterrupt = true;
            this.realTimeUploadAgeLimit = 1;
            this.transferQueue = new NodeList();
            this.simultaneousTransferLimit = 5;
            this.realPathControlFlag = 1;
            this.ignoreEntries = new string[0];
            this.fileMaskDelimiter = "";
            if (this.downloadStream != null)
            {
                try
                {
                    this.downloadStream.ZL();
                }
                catch (IOException)
                {
                }
                this.downloadStream = null;
            }
            if (this.uploadStream != null)
            {
                try
                {
                    this.uploadStream.ZL();
                }
                catch (IOException)
                {
                }
                this.uploadStream = null;
            }
            // Four bytes, because each reply starts with a four-byte length that OnChannelRequest
            // collects here.
            this.lengthBuffer = new byte[4];
            this.r(true);
            base.w(true);
            // Gives maxFileData 32768 and a packetBuffer of max(32768 + 256, 32768) = 33024 bytes.
            this.SetMaxFileData(0x8000);
            this.y("UTF-8");
        }

        /// <summary>
        /// Updates the listener when the new owner implements TransferEventListener, then lets the
        /// base attach its own listeners.
        /// </summary>
        public override void AttachListeners(object owner)
        {
            if (owner is TransferEventListener)
            {
                this.listener = (TransferEventListener) owner;
            }
            base.AttachListeners(owner);
        }

        /// <summary>
        /// Public entry to ExecuteAction, with the same busy check and auto-connect rules.
        /// </summary>
        public void RunAction(int action)
        {
            this.ExecuteAction(action);
        }

        /// <summary>
        /// Stores the argument for the next action in actionPath; SetEncryptionAlgorithms uses it
        /// to change directory.
        /// </summary>
        public void SetHostName(string path)
        {
            this.actionPath = path;
        }

        public void SetIgnoreFileMaskCasing(bool value)
        {
            this.ignoreFileMaskCasing = value;
        }

        /// <summary>
        /// Returns ignoreFileMaskCasing, the value reported for the "IgnoreFileMaskCasing" setting.
        /// </summary>
        public bool GetAutoReconnect()
        {
            bool flag = this.ignoreFileMaskCasing;
            return flag;
        }

        /// <summary>
        /// Clamps the chunk size and reallocates the reassembly buffer with 256 bytes above the
        /// chunk size, but never under 32768 bytes. For example, 1000 gives 4096 and a 32768-byte
        /// buffer, and 200000 gives 131072 and a 131328-byte buffer. EnsurePacketCapacity grows the
        /// buffer later if a reply is larger.
        /// </summary>
        public void SetMaxFileData(int value)
        {
            this.maxFileData = Math.Max(0x1000, Math.Min(value, 0x20000));
            int num = Math.Max(this.maxFileData + 0x100, 0x8000);
            this.packetBuffer = new byte[num];
        }

        /// <summary>
        /// Returns maxFileData, the value reported for the "MaxFileData" setting.
        /// </summary>
        public int IsLogSftpFileDataEnabled()
        {
            int x = this.maxFileData;
            return x;
        }

        /// <summary>
        /// Converts localEol back to text through StringUtil.kM for the "LocalEOL" setting.
        /// </summary>
        private string GetLocalEol()
        {
            string str = StringUtil.kM(this.localEol);
            return str;
        }

        /// <summary>
        /// Stores the "LocalEOL" setting as bytes through StringUtil.kI; a sftpChannel that already
        /// exists keeps the value it was created with.
        /// </summary>
        private void SetLocalEol(string value)
        {
            this.localEol = StringUtil.kI(value);
        }

        /// <summary>
        /// Same conversion for serverEol, reported by "ServerEOL".
        /// </summary>
        private string GetServerEol()
        {
            string str = StringUtil.kM(this.serverEol);
            return str;
        }

        /// <summary>
        /// Stores "ServerEOL"; a later action 1 can replace it from the server's "newline" pair.
        /// </summary>
        private void SetServerEol(string value)
        {
            this.serverEol = StringUtil.kI(value);
        }

        /// <summary>
        /// Validates and stores the transfer mode for the "TransferMode" setting. Anything other
        /// than 0 or 1 throws code 0xca before the field changes, and an existing sftpChannel is
        /// not updated.
        /// </summary>
        public void SetStrictKexMode(int mode)
        {
            if ((mode != 0) && (mode != 1))
            {
                throw new EdiException(0xca, "TransferMode must be either tmBinary or tmASCII.");
            }
            this.transferMode = mode;
        }

        /// <summary>
        /// Returns transferMode, which is 0 or 1.
        /// </summary>
        public int GetTransferMode()
        {
            int mode = this.transferMode;
            return mode;
        }

        /// <summary>
        /// Stores the overwrite flag and forwards it to sftpChannel when one exists; a channel
        /// created later receives it from EnsureSftpChannel.
        /// </summary>
        public void SetOverwriteExisting(bool value)
        {
            this.overwrite = value;
            if (this.sftpChannel != null)
            {
                this.sftpChannel.u(value);
            }
        }

        /// <summary>
        /// Local path for the next single-file transfer or hash check.
        /// </summary>
        public void SetLocalFile(string path)
        {
            this.localFile = path;
        }

        /// <summary>
        /// In channel mode the path goes only to sftpChannel, and remoteFile keeps its old value.
        /// Either way the cached attributes are dropped, so action 12 must reload them before it
        /// can run.
        /// </summary>
        public void SetRemoteFile(string path)
        {
            if (this.useSftpChannel)
            {
                this.sftpChannel.C(path);
            }
            else
            {
                this.remoteFile = path;
            }
            this.fileAttributes = null;
        }

        /// <summary>
        /// Returns startByte, the value reported for the "StartByte" setting.
        /// </summary>
        public long GetPeerName()
        {
            long o = this.startByte;
            return o;
        }

        /// <summary>
        /// Offset for the next single-file transfer; the transfer setup reads it once and then
        /// zeroes it.
        /// </summary>
        public void SetStartByte(long value)
        {
            this.startByte = value;
        }

        /// <summary>
        /// Returns transferredDataLimit for the "TransferredDataLimit" setting.
        /// </summary>
        public long GetMacAlgorithmList()
        {
            long limit = this.transferredDataLimit;
            return limit;
        }

        /// <summary>
        /// Byte limit copied into each TransferState; 0 or less means no limit.
        /// </summary>
        public void SetTransferredDataLimit(long value)
        {
            this.transferredDataLimit = value;
        }

        /// <summary>
        /// Changes the remote directory. In channel mode this goes through sftpChannel. Otherwise
        /// the path is stored in actionPath and action 11 runs while dxr is held, so no other
        /// thread can change actionPath between the two steps.
        /// </summary>
        public void SetEncryptionAlgorithms(string path)
        {
            if (this.useSftpChannel)
            {
                this.sftpChannel.by(path);
            }
            else
            {
                lock (this.dxr)
                {
                    this.SetHostName(path);
                    this.ExecuteAction(11);
                }
            }
        }

        /// <summary>
        /// Controls whether actions 1 and 11 send a realpath request to canonicalize remotePath.
        /// </summary>
        public void SetRealPathEnabled(bool value)
        {
            this.realPathEnabled = value;
        }

        public bool IsRealPathEnabled()
        {
            bool enabled = this.realPathEnabled;
            return enabled;
        }

        /// <summary>
        /// Lets the base reset the connection, then restores this class's defaults.
        /// </summary>
        public override void ResetConnection()
        {
            base.ResetConnection();
            this.ResetState();
        }

        /// <summary>
        /// Action 0 makes ExecuteAction call WaitUntilIdle and return at once, without the busy
        /// check.
        /// </summary>
        public override void CloseConnection()
        {
            this.ExecuteAction(0);
        }

        /// <summary>
        /// In channel mode the base cipher state is reset, a new sftpChannel is created, and it is
        /// given an empty path through by(""). Otherwise action 1 reopens the session channel and
        /// negotiates again.
        /// </summary>
        protected internal override void ResetCipherState()
        {
            if (this.useSftpChannel)
            {
                base.ResetCipherState();
                this.Ef();
                this.sftpChannel = null;
                this.EnsureSftpChannel();
                this.sftpChannel.by("");
            }
            else
            {
                this.ExecuteAction(1);
            }
        }

        /// <summary>
        /// Action 26 runs base.Logoff and is allowed even while cq() is false.
        /// </summary>
        public override void Logoff()
        {
            NotifyStatus(1, "Starting SFTP logoff", "Info");
            this.ExecuteAction(0x1a);
        }

        /// <summary>
        /// Reads or writes a setting by name. Each branch returns the current value as text when
        /// setting.l() is true; otherwise it stores a value taken from the setting and falls
        /// through to return "". Some names act in one direction only: NegotiatedProtocolVersion,
        /// FreeSpace and the Attr* names respond only when l() is true, ReadLink and CloseFile only
        /// when it is false. In the other direction their condition fails and the chain goes on,
        /// ending at base.ApplyConfiguration for anything unmatched.
        /// </summary>
        protected internal override string ApplyConfiguration(ChannelRequest setting)
        {
            if (setting.u("FileTimeFormat"))
            {
                if (setting.l())
                {
                    return this.fileTimeFormat;
                }
                this.fileTimeFormat = setting.i();
            }
            else if (setting.u("TransferMode"))
            {
                if (setting.l())
                {
                    return this.GetTransferMode().ToString();
                }
                // Values other than 0 and 1 throw from SetStrictKexMode.
                this.SetStrictKexMode(setting.a());
            }
            else if (setting.u("DisableRealPath"))
            {
                if (setting.l())
                {
                    return (!this.IsRealPathEnabled()).ToString();
                }
                // The stored flag is the inverse: setting DisableRealPath to true turns realpath
                // requests off.
                this.SetRealPathEnabled(!setting.G());
            }
            else if (setting.u("MaxFileData"))
            {
                if (setting.l())
                {
                    return this.IsLogSftpFileDataEnabled().ToString();
                }
                // Clamped by SetMaxFileData, so reading the setting back can return a different
                // number than the one written.
                this.SetMaxFileData(setting.a());
            }
            else if (setting.u("ProtocolVersion"))
            {
                if (setting.l())
                {
                    return this.requestedProtocolVersion.ToString();
                }
                // Takes effect at the next action 1, whose initialization request carries it.
                this.requestedProtocolVersion = setting.a();
            }
            else if (setting.u("IgnoreFileMaskCasing"))
            {
                if (setting.l())
                {
                    return this.GetAutoReconnect().ToString();
                }
                this.SetIgnoreFileMaskCasing(setting.G());
            }
            else if (setting.u("StartByte"))
            {
                if (setting.l())
                {
                    return this.GetPeerName().ToString();
                }
                this.SetStartByte(setting.F());
            }
            else if (setting.u("TransferredDataLimit"))
            {
                if (setting.l())
                {
                    return this.GetMacAlgorithmList().ToString();
                }
                this.SetTransferredDataLimit(setting.F());
            }
            else if (setting.u("ResetRemotePath"))
            {
                if (setting.l())
                {
                    return this.remotePath;
                }
                // Replaces remotePath as given, with no realpath request and no trailing separator
                // added.
                this.SetRemotePath(setting.i());
            }
            else if (setting.u("LocalEOL"))
            {
                if (setting.l())
                {
                    // The ?? "" keeps the reply non-null even if the conversion yields null.
                    return this.GetLocalEol() ?? "";
                }
                this.SetLocalEol(setting.i());
            }
            else if (setting.u("ServerEOL"))
            {
                if (setting.l())
                {
                    return this.GetServerEol() ?? "";
                }
                this.SetServerEol(setting.i());
            }
            else if (setting.u("RealTimeUpload"))
            {
                if (setting.l())
                {
                    return this.realTimeUpload.ToString();
                }
                this.realTimeUpload = setting.G();
            }
            else if (setting.u("CheckInterrupt"))
            {
                if (setting.l())
                {
                    return this.checkInterrupt.ToString();
                }
                this.checkInterrupt = setting.G();
            }
            else if (setting.u("RealTimeUploadAgeLimit"))
            {
                if (setting.l())
                {
                    return this.realTimeUploadAgeLimit.ToString();
                }
                this.realTimeUploadAgeLimit = setting.a();
            }
            else if (setting.u("IgnoreEntries"))
            {
                if (setting.l())
                {
                    return StringUtil.ms(this.ignoreEntries, ",");
                }
                // Splits on commas. AddDirectoryEntry compares each entry lowercased.
                this.ignoreEntries = StringUtil.y(setting.i(), ",", true, false);
            }
            else if (setting.u("SimultaneousTransferLimit"))
            {
                if (setting.l())
                {
                    return this.simultaneousTransferLimit.ToString();
                }
                this.simultaneousTransferLimit = setting.a();
            }
            else if (setting.u("NegotiatedProtocolVersion") && setting.l())
            {
                // Read-only: when l() is false this branch's condition fails and the chain
                // continues, so the value cannot be written.
                return this.NegotiatedProtocolVersion.ToString();
            }
            else if (setting.u("RealPathControlFlag"))
            {
                if (setting.l())
                {
                    return this.realPathControlFlag.ToString();
                }
                this.realPathControlFlag = setting.a();
            }
            else if (setting.u("AllowBackslashInName"))
            {
                if (setting.l())
                {
                    return this.allowBackslashInName.ToString();
                }
                this.allowBackslashInName = setting.G();
            }
            else if (setting.u("ReadLink") && !setting.l())
            {
                // Sends a readlink request for the given path and returns the link target instead
                // of "".
                return this.ReadLink(setting.i());
            }
            else if (setting.u("SendSFTPPacket") && !setting.l())
            {
                // Sends caller-supplied bytes as a request and returns the whole reply as text;
                // SendRawPacket describes the layout the bytes need.
                return this.SendRawPacket(setting.i());
            }
            else if (setting.u("AsyncTransfer"))
            {
                if (setting.l())
                {
                    return this.asyncTransfer.ToString();
                }
                this.asyncTransfer = setting.G();
            }
            else if (setting.u("PreserveFileTime"))
            {
                if (setting.l())
                {
                    return this.preserveFileTime.ToString();
                }
                this.preserveFileTime = setting.G();
            }
            else if (setting.u("MaxOutstandingPackets"))
            {
                if (setting.l())
                {
                    return this.maxOutstandingPackets.ToString();
                }
                this.maxOutstandingPackets = setting.a();
            }
            else if (setting.u("FileMaskDelimiter"))
            {
                if (setting.l())
                {
                    return this.fileMaskDelimiter;
                }
                this.fileMaskDelimiter = setting.t();
            }
            else if (setting.u("ExcludeFileMask"))
            {
                if (setting.l())
                {
                    return this.excludeFileMask;
                }
                this.excludeFileMask = setting.t();
            }
            else if (setting.u("CheckFileHash") && setting.l())
            {
                // Runs action 15 and returns "True" when it completes. A hash mismatch or request
                // failure is thrown out of ExecuteAction unless ignoreErrors is set.
                this.ExecuteAction(15);
                return "True";
            }
            else if (setting.u("FreeSpace") && setting.l())
            {
                return this.freeSpace.ToString();
            }
            else if (setting.u("TotalSpace") && setting.l())
            {
                return this.totalSpace.ToString();
            }
            else if (setting.u("GetSpaceInfo") && setting.l())
            {
                // In channel mode sftpChannel supplies both figures; otherwise action 16 runs
                // QuerySpaceInfo. Either way the reply is "", and the numbers are read afterwards
                // through FreeSpace and TotalSpace.
                if (this.useSftpChannel)
                {
                    this.sftpChannel.uA(false);
                    this.freeSpace = this.sftpChannel.sw();
                    this.totalSpace = this.sftpChannel.so();
                }
                else
                {
                    this.ExecuteAction(0x10);
                }
            }
            else if (setting.u("GetSymLinkAttrs"))
            {
                if (setting.l())
                {
                    return this.getSymLinkAttrs.ToString();
                }
                // The cached attributes are dropped only when the flag actually changes, because
                // they were read with the other choice between stat and lstat.
                if (this.getSymLinkAttrs != setting.G())
                {
                    this.getSymLinkAttrs = setting.G();
                    this.fileAttributes = null;
                }
            }
            else if (setting.u("NormalizeRemotePath"))
            {
                if (setting.l())
                {
                    return this.normalizeRemotePath.ToString();
                }
                this.normalizeRemotePath = setting.G();
            }
            else if (setting.u("AttrAccessTime") && setting.l())
            {
                // The Attr* names read currentAttributes, which is set only while ListDirectory
                // handles an entry, so they give values only when queried from the directory-entry
                // callback. At other times text values are "" and numeric ones "-1".
                return (this.currentAttributes == null) ? "" : this.FormatFileTime(this.currentAttributes.kau);
            }
            else if (setting.u("AttrCreationTime") && setting.l())
            {
                return (this.currentAttributes == null) ? "" : this.FormatFileTime(this.currentAttributes.Y);
            }
            else if (setting.u("AttrFileType") && setting.l())
            {
                return (this.currentAttributes == null) ? "-1" : (this.currentAttributes.kas).ToString();
            }
            else if (setting.u("AttrGroupId") && setting.l())
            {
                return (this.currentAttributes == null) ? "" : this.currentAttributes.H;
            }
            else if (setting.u("AttrLinkCount") && setting.l())
            {
                return (this.currentAttributes == null) ? "-1" : (this.currentAttributes.d).ToString();
            }
            else if (setting.u("AttrOwnerId") && setting.l())
            {
                return (this.currentAttributes == null) ? "" : this.currentAttributes.S;
            }
            else if (setting.u("AttrPermission") && setting.l())
            {
                return (this.currentAttributes == null) ? "-1" : (this.currentAttributes.kat).ToString();
            }
            else if (setting.u("SftpServerExec"))
            {
                if (setting.l())
                {
                    return this.sftpServerExec;
                }
                this.sftpServerExec = setting.i();
            }
            else if (setting.u("UseFxpStat"))
            {
                if (setting.l())
                {
                    return this.useFxpStat.ToString();
                }
                this.useFxpStat = setting.G();
            }
            else if (setting.u("UseServerFileTime"))
            {
                if (setting.l())
                {
                    return this.useServerFileTime.ToString();
                }
                this.useServerFileTime = setting.G();
            }
            else if (setting.u("OpenFile") && setting.l())
            {
                // Opens a file through sftpChannel, using the directory and name taken from its
                // p() and V(), and returns the handle as text from StringUtil.kQ. sftpChannel must
                // already exist.
                return StringUtil.kQ(this.OpenRemoteFile(this.sftpChannel.p(), this.sftpChannel.V(), true));
            }
            else if (setting.u("CloseFile") && !setting.l())
            {
                // Closes a handle given in the text form that "OpenFile" returns, through
                // CloseRemoteHandle.
                this.CloseRemoteHandle(StringUtil.kC(setting.t()));
            }
            else if (setting.u("SendFileData") && !setting.l())
            {
                // Writes the decoded bytes at startByte through sftpChannel. startByte is not
                // advanced here, so consecutive writes need a new StartByte each time.
                byte[] buffer = StringUtil.kC(setting.t());
                this.sftpChannel.G(this.sftpChannel.p(), this.sftpChannel.V(), this.startByte, buffer.Length, buffer);
            }
            else if (setting.u("UseSFTPChannel") || setting.u("EnableDirectUpload"))
            {
                if (setting.l())
                {
                    return this.useSftpChannel.ToString();
                }
                // Both names set the same flag, which affects later calls; the channel itself is
                // only built when EnsureSftpChannel runs.
                this.useSftpChannel = setting.G();
            }
            else if (setting.u("IgnoreMkdirPathErrors"))
            {
                if (setting.l())
                {
                    return this.ignoreMkdirPathErrors.ToString();
                }
                this.ignoreMkdirPathErrors = setting.G();
            }
            else if (setting.u("CopyRemoteFile") && !setting.l())
            {
                // Stores the destination and runs action 27, the "copy-file" request.
                this.copyDestination = setting.t();
                this.ExecuteAction(0x1b);
            }
            else if (setting.u("CopyRemoteData") && !setting.l())
            {
                // Parses a value such as "destfile=/b.dat;length=100;writeoffset=5", split on ";",
                // into copyDestination "/b.dat", copyLength 100 and copyWriteOffset 5, then runs
                // action 28. Length and offset start at 0 on every call, so omitted or unparsable
                // numbers mean 0, while an omitted destfile keeps the previous destination. Items
                // with no "=", or with "=" as the first character, are skipped.
                this.copyLength = (long) 0;
                this.copyWriteOffset = (long) 0;
                string[] strArray = StringUtil.m(setting.t(), ";", true);
                for (int i = 0; i < strArray.Length; i++)
                {
                    int index = strArray[i].IndexOf("=", StringComparison.Ordinal);
                    if (index > 0)
                    {
                        string name = StringUtil.k(strArray[i], 0, index);
                        string str2 = StringUtil.AF(strArray[i], index + 1);
                        if (StringUtil.Ai(name, "destfile"))
                        {
                            this.copyDestination = str2;
                        }
                        else if (StringUtil.Ai(name, "length"))
                        {
                            try
                            {
                                this.copyLength = long.Parse(str2);
                            }
                            catch (Exception)
                            {
                                this.copyLength = (long) 0;
                            }
                        }
                        else if (StringUtil.Ai(name, "writeoffset"))
                        {
                            try
                            {
                                this.copyWriteOffset = long.Parse(str2);
                            }
                            catch (Exception)
                            {
                                this.copyWriteOffset = (long) 0;
                            }
                        }
                    }
                }
                this.ExecuteAction(0x1c);
            }
            else
            {
                return base.ApplyConfiguration(setting);
            }
            // Every write path ends here with an empty reply.
            return "";
        }

        /// <summary>
        /// Builds one log line for an SFTP packet. Outgoing packets still carry their four-byte
        /// length prefix, so their type byte is at offset 4; incoming ones were stored without it,
        /// so theirs is at offset 0. The line gives the padded type number, a name from the table
        /// below ("------" for unknown types), the request id for all types except 1 and 2, the
        /// size, selected fields for some types, and a byte dump when includeData is true.
        /// </summary>
        public static string FormatPacketLog(ByteBuffer packet, bool outgoing, bool includeData, bool logFileData)
        {
            TextBuilder2 builder = new TextBuilder2();
            TextBuilder2 unused = new TextBuilder2();
            builder.YLb("[SFTP] ");
            builder.YLb(outgoing ? "Outgoing" : "Incoming");
            builder.YLb(" packet type ");
            int off = outgoing ? 4 : 0;
            string str = "------";
            int num2 = packet.m(off) & 0xff;
            builder.YLb("(" + num2 + ")");
            // Padding keeps the colon aligned: type 5 gives "(5)  : ", type 16 gives "(16) : " and
            // type 101 gives "(101): ".
            builder.YLb((num2 >= 100) ? ": " : ((num2 >= 10) ? " : " : "  : "));
            switch (((byte) num2))
            {
                case 1:
                    str = "SSH_FXP_INIT";
                    break;

                case 2:
                    str = "SSH_FXP_VERSION";
                    break;

                case 3:
                    str = "SSH_FXP_OPEN";
                    break;

                case 4:
                    str = "SSH_FXP_CLOSE";
                    break;

                case 5:
                    str = "SSH_FXP_READ";
                    break;

                case 6:
                    str = "SSH_FXP_WRITE";
                    break;

                case 7:
                    str = "SSH_FXP_LSTAT";
                    break;

                case 8:
                    str = "SSH_FXP_FSTAT";
                    break;

                case 9:
                    str = "SSH_FXP_SETSTAT";
                    break;

                case 10:
                    str = "SSH_FXP_FSETSTAT";
                    break;

                case 11:
                    str = "SSH_FXP_OPENDIR";
                    break;

                case 12:
                    str = "SSH_FXP_READDIR";
                    break;

                case 13:
                    str = "SSH_FXP_REMOVE";
                    break;

                case 14:
                    str = "SSH_FXP_MKDIR";
                    break;

                case 15:
                    str = "SSH_FXP_RMDIR";
                    break;

                case 0x10:
                    str = "SSH_FXP_REALPATH";
                    break;

                case 0x11:
                    str = "SSH_FXP_STAT";
                    break;

                case 0x12:
                    str = "SSH_FXP_RENAME";
                    break;

                case 0x13:
                    str = "SSH_FXP_READLINK";
                    break;

                case 20:
                    str = "SSH_FXP_SYMLINK";
                    break;

                case 0x65:
                    str = "SSH_FXP_STATUS";
                    break;

                case 0x66:
                    str = "SSH_FXP_HANDLE";
                    break;

                case 0x67:
                    str = "SSH_FXP_DATA";
                    break;

                case 0x68:
                    str = "SSH_FXP_NAME";
                    break;

                case 0x69:
                    str = "SSH_FXP_ATTRS";
                    break;

                case 200:
                    str = "SSH_FXP_EXTENDED";
                    break;

                case 0xc9:
                    str = "SSH_FXP_EXTENDED_REPLY";
                    break;
            }
            builder.YLb(str);
            // The type-specific cases below read from lxPacket, starting at the type byte and
            // taking fields in the order the packet was written: type, request id, then the fields
            // shown.
            ByteBuffer lxPacket = new ByteBuffer(packet.F());
            lxPacket.TC(off);
            // Types 1 and 2 carry the protocol version where other packets carry a request id, as
            // action 1 shows, so no id is printed for them.
            if ((packet.m(off) != 1) && (packet.m(off) != 2))
            {
                builder.YLb(", RequestId: " + packet.H(off + 1));
            }
            // The size counts bytes from the type byte onward, so it leaves out an outgoing
            // packet's length prefix.
            builder.YLb(", Size: " + (packet.N() - off));
            long length = 0L;
            long num4 = 0L;
            byte[] handle = EmptyBytes.f;
            switch (((byte) packet.m(off)))
            {
                case 5:
                    {
                        lxPacket.t();
                        lxPacket.k();
                        handle = lxPacket.QY();
                        num4 = lxPacket.QN();
                        // Masking with uint.MaxValue shows the 32-bit length as unsigned, so a raw
                        // value of -1 is logged as 4294967295.
                        length = ((long) (lxPacket.k() & uint.MaxValue));
                        builder.YLb(" (Offset=" + num4 + " Len=" + length + " Handle=" + StringUtil.kQ(handle) + ")");
                        break;
                    }
                case 6:
                    {
                        lxPacket.t();
                        lxPacket.k();
                        handle = lxPacket.QY();
                        num4 = lxPacket.QN();
                        length = ((long) (lxPacket.k() & uint.MaxValue));
                        builder.YLb(" (Offset=" + num4 + " Len=" + length + " Handle=" + StringUtil.kQ(handle) + ")");
                        // File contents in write requests are dumped only when logFileData allows
                        // it, even at a log level that dumps data.
                        if (!logFileData)
                        {
                            includeData = false;
                        }
                        break;
                    }
                case 7:
                    lxPacket.t();
                    lxPacket.k();
                    builder.YLb(" (Path=" + lxPacket.Tj("UTF-8") + ")");
                    break;

                case 3:
                    lxPacket.t();
                    lxPacket.k();
                    builder.YLb(" (Path=" + lxPacket.Tj("UTF-8") + ")");
                    break;

                case 0x11:
                    lxPacket.t();
                    lxPacket.k();
                    builder.YLb(" (Path=" + lxPacket.Tj("UTF-8") + ")");
                    break;

                // For data replies only the payload length is shown, and the payload is dumped
                // only when logFileData allows it.
                case 0x67:
                    lxPacket.t();
                    lxPacket.k();
                    builder.YLb(" (Len=" + lxPacket.k() + ")");
                    if (!logFileData)
                    {
                        includeData = false;
                    }
                    break;

                case 0x66:
                    lxPacket.t();
                    lxPacket.k();
                    handle = lxPacket.QY();
                    builder.YLb(" (Handle=" + StringUtil.kQ(handle) + ")");
                    break;
            }
            // The dump starts on a new line and covers the packet from the type byte to its end.
            if (includeData)
            {
                TextBuilder hexBuilder = new TextBuilder();
                hexBuilder.G("\r\n");
                hexBuilder.Gv(packet.bL(off, packet.N() - off));
                builder.YLb(hexBuilder.w());
            }
            string str2 = builder.i();
            return str2;
        }

        /// <summary>
        /// Logs nothing at level 1 or below, the packet summary at level 2, and the summary plus a
        /// byte dump above 2. Whether file payloads appear in the dump is decided by
        /// base.IsLogSftpFileDataEnabled, the base class's method, not this class's member of that
        /// name.
        /// </summary>
        public void LogPacket(ByteBuffer packet, bool outgoing)
        {
            if (this.GetLogLevel() > 1)
            {
                this.NotifyStatus(this.GetLogLevel(), FormatPacketLog(packet, outgoing, this.GetLogLevel() > 2, base.IsLogSftpFileDataEnabled()), "Info");
            }
        }

        /// <summary>
        /// Replaces remotePath as given, with no realpath request.
        /// </summary>
        private void SetRemotePath(string path)
        {
            this.remotePath = path;
        }

        /// <summary>
        /// True while action 3, 4 or 8 (download, upload or listing) runs. It is read under dxr so
        /// the value matches ExecuteAction's updates.
        /// </summary>
        private bool IsTransferInProgress()
        {
            bool flag;
            lock (this.dxr)
            {
                flag = ((this.currentAction == 3) || (this.currentAction == 4)) || (this.currentAction == 8);
            }
            return flag;
        }

        /// <summary>
        /// Stops the running action. It acts only while cq() is true, and raises the interrupted
        /// flag once; a second call returns immediately. If no download, upload or listing runs,
        /// the base waits and G(false, false) follows. If one runs and CollectionUtil.u() differs
        /// from Q(), this caller keeps calling EP until currentAction changes, which happens after
        /// the transfer loop sees the flag and ExecuteAction restores the previous action.
        /// </summary>
        internal override void WaitUntilIdle()
        {
            if (this.cq())
            {
                bool flag = !this.IsTransferInProgress();
                lock (this.dxr)
                {
                    if (this.interrupted)
                    {
                        return;
                    }
                    this.interrupted = true;
                    CollectionUtil.V(this.dxr);
                }
                if (flag)
                {
                    base.WaitUntilIdle();
                    this.G(false, false);
                }
                else if (CollectionUtil.u() != ((FtpSocketBase) this).Q())
                {
                    int action = this.currentAction;
                    while (action == this.currentAction)
                    {
                        this.EP();
                    }
                }
            }
        }

        /// <summary>
        /// Creates sftpChannel at most once. Callers that arrive while another builds it loop on EP
        /// until openingChannel drops, then return if a channel now exists. A free channel id is
        /// searched from lastChannelId upward, wrapping at GetMaxChannelCount: with lastChannelId
        /// 3, a maximum of 4 and ids 3 and 0 in use, it tries 3, then 0, then takes 1. Coming back
        /// to the starting id throws code 0x3fc. The new channel receives the current settings
        /// once, and of these only the overwrite flag is forwarded again when it changes.
        /// </summary>
        private void EnsureSftpChannel()
        {
            lock (this.dxr)
            {
                while (this.openingChannel)
                {
                    this.EP();
                }
                if (this.sftpChannel != null)
                {
                    return;
                }
                // Set inside the lock before the channel is built, so any second caller waits in
                // the loop above instead of building another channel.
                this.openingChannel = true;
                try
                {
                    if (this.sftpChannel != null)
                    {
                        return;
                    }
                    int num = this.lastChannelId;
                    // channels is keyed by the id as text, so the number is turned into a string
                    // with num + "".
                    while (CollectionUtil.G((IDictionary) this.channels, num + "") != null)
                    {
                        num = (num + 1) % this.GetMaxChannelCount();
                        if (num == this.lastChannelId)
                        {
                            throw new EdiException(0x3fc, "No channels available.");
                        }
                    }
                    this.lastChannelId = num;
                    this.LogInfo("Attempting to open \"session\" channel [" + num + "].");
                    this.sftpChannel = new SftpChannel(this, "session", num + "");
                    this.sftpChannel.SetWindowParams(num, this.GetMaxWindowSize(), this.GetMaxPacketSize());
                    CollectionUtil.G((IDictionary) this.channels, num + "", this.sftpChannel);
                    this.sftpChannel.u(this.overwrite);
                    this.sftpChannel.k(this.transferMode);
                    this.sftpChannel.w(this.allowBackslashInName);
                    this.sftpChannel.F(this.maxFileData);
                    this.sftpChannel.y(this.localEol);
                    this.sftpChannel.N(this.requestedProtocolVersion);
                    this.sftpChannel.dC(this.channelTimeout);
                    this.sftpChannel.e(this.sftpServerExec);
                    this.sftpChannel.wp(this);
                }
                finally
                {
                    // Cleared in finally so that a failed build lets the next caller try again.
                    this.openingChannel = false;
                }
            }
        }

        /// <summary>
        /// Runs one numbered action. Under dxr, action 0 only calls WaitUntilIdle; any other action
        /// throws code 0x8f while another runs. While cq() is false, all actions except 1, 2, 11
        /// and 26 first connect through action 1, or throw 0x7d00 when autoConnect is false. The
        /// action then runs outside the lock. An EdiException is reported through OnStatusMessage
        /// and kept in lastError. The finally block restores the previous action, clears actionPath
        /// (except after action 1) and rethrows unless ignoreErrors is set.
        /// </summary>
        private void ExecuteAction(int action)
        {
            int previousAction;
            lock (this.dxr)
            {
                previousAction = this.currentAction;
                if (action == 0)
                {
                    this.WaitUntilIdle();
                    return;
                }
                if (this.currentAction != 0)
                {
                    // The busy check and the assignment below happen inside one lock, so two
                    // threads can never both start an action.
                    throw new EdiException(0x8f, "Busy performing current action.");
                }
                switch (action)
                {
                    case 1:
                    case 2:
                    case 11:
                    case 26:
                        break;

                    default:
                        if (!this.cq())
                        {
                            if (this.autoConnect)
                            {
                                // The nested connect runs while currentAction is still 0, so its
                                // own busy check passes, and it restores 0 before this action
                                // claims the slot.
                                this.RunAction(1);
                            }
                            else
                            {
                                throw new EdiException(0x7d00, "Connection disconnected.");
                            }
                        }
                        break;
                }
                this.currentAction = action;
                this.interrupted = false;
            }
            this.Ef();
            this.lastError = null;
            try
            {
                try
                {
                    ByteBuffer packet = null;
                    ByteBuffer packet4 = null;
                    string str = null;
                    switch (action)
                    {
                        case 1:
                            {
                                // Action 1 resets the base cipher state, drops any sftpChannel and
                                // opens a fresh session channel for SFTP traffic.
                                base.ResetCipherState();
                                this.Ef();
                                this.sftpChannel = null;
                                this.sessionChannel = this.OpenChannel("session");
                                try
                                {
                                    // A configured sftpServerExec is started with "exec";
                                    // otherwise the "sftp" subsystem is requested. If either
                                    // request throws an EdiException, a shell is started on the
                                    // same channel instead.
                                    if (!StringUtil.Gp(this.sftpServerExec))
                                    {
                                        this.StartSubsystem(this.sessionChannel, "exec", this.sftpServerExec);
                                    }
                                    else
                                    {
                                        this.StartSubsystem(this.sessionChannel, "subsystem", "sftp");
                                    }
                                }
                                catch (EdiException)
                                {
                                    this.LogInfo("Request for sftp subsystem failed; attempting fallback.");
                                    this.StartSubsystem(this.sessionChannel, "shell", null);
                                }
                                // The initialization packet carries the requested version, and the
                                // reply must have type 2. The expected id is 0 because
                                // ReceiveResponse skips the id check for type 2 and WritePacket
                                // never numbers a type-1 packet. The negotiated version is the
                                // lower of the two: asking for 3 from a server answering 6 gives
                                // 3, and asking for 6 from a server answering 4 gives 4.
                                packet = DateFormatter.m(1);
                                packet.TH(this.requestedProtocolVersion);
                                packet4 = this.SendRequest(packet, 2, 0, "FXP initialization");
                                int num = packet4.k();
                                this.NegotiatedProtocolVersion = Math.Min(this.requestedProtocolVersion, num);
                                if (this.NegotiatedProtocolVersion > 3)
                                {
                                    // Above version 3 the reply goes on with name and value pairs.
                                    // The loop reads pairs until the end of the reply and stops at
                                    // the first "newline" pair, whose value becomes serverEol.
                                    while (packet4.Q() < packet4.N())
                                    {
                                        string str2 = packet4.QQ();
                                        string str3 = packet4.QQ();
                                        if (str2.Equals("newline"))
                                        {
                                            this.serverEol = StringUtil.kI(str3);
                                            break;
                                        }
                                    }
                                }
                                this.LogInfo("Negotiated SFTP protocol draft version: " + this.NegotiatedProtocolVersion);
                                // Resolves the starting directory through realpath. A failure is
                                // rethrown with the same code and a message naming the path, which
                                // ends action 1 with that error.
                                if (this.realPathEnabled)
                                {
                                    try
                                    {
                                        this.remotePath = this.CanonicalizePath(this.AppendTrailingSlash(this.remotePath));
                                    }
                                    catch (EdiException exception)
                                    {
                                        string text8 =
                                            ("Could not resolve initial remote path \"" + this.remotePath
                                            + "\": " + exception.D());
                                        throw new EdiException(exception.G(), text8);
                                    }
                                }
                                break;
                            }

                        // Action 26 logs off through the base.
                        case 26:
                            base.Logoff();
                            break;

                        // Action 2 does nothing beyond the shared setup and cleanup.
                        case 2:
                            break;

                        // Action 3 downloads remoteFile, or the queued batch when transferQueue is
                        // not empty.
                        case 3:
                            if (this.asyncTransfer)
                            {
                                this.DownloadAsync();
                            }
                            else
                            {
                                this.DownloadSync();
                            }
                            break;

                        // Actions 4 and 5 upload; for 5, OpenTransfer takes the start offset from
                        // the remote file's attributes.
                        case 4:
                        case 5:
                            if (this.asyncTransfer)
                            {
                                this.UploadAsync();
                            }
                            else
                            {
                                this.UploadSync();
                            }
                            break;

                        // Action 14 opens the resolved path with 14 as the mode value for
                        // DateFormatter.k and closes the handle in finally, so only the effect of
                        // the open itself remains.
                        case 14:
                            {
                                string str5 = "";
                                // A path that starts with DateFormatter.u(allowBackslashInName,
                                // EmptyBytes.dxj) is used unchanged; any other path is passed with
                                // remotePath through DateFormatter.y. The same test is used
                                // wherever a remote path is resolved below.
                                if (this.actionPath.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                                {
                                    str5 = this.actionPath;
                                }
                                else
                                {
                                    str5 = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.actionPath);
                                }
                                TransferState file = null;
                                try
                                {
                                    file = this.OpenTransfer(str5, 0L);
                                }
                                finally
                                {
                                    if (file != null)
                                    {
                                        this.CloseRemoteHandle(file.GetData());
                                    }
                                }
                                break;
                            }
                        // Action 6 deletes the resolved actionPath with a remove request (type
                        // 13); any status other than 0 throws.
                        case 6:
                            {
                                string text2 = "";
                                if (this.actionPath.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj),
                                    StringComparison.Ordinal))
                                {
                                    text2 = this.actionPath;
                                }
                                else
                                {
                                    text2 = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.actionPath);
                                }
                                packet = DateFormatter.m(13);
                                packet.bf(text2, this.Es());
                                this.SendRequest(packet, 0x65, 0, "File delete");
                                break;
                            }
                        // Action 7 renames remoteFile to actionPath. The new name is resolved with
                        // the usual prefix test, while the old name is always passed with
                        // remotePath through DateFormatter.y. Version 1 servers are refused with
                        // code 0x450 before anything is sent.
                        case 7:
                            {
                                str = this.actionPath;
                                if (!this.actionPath.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                                {
                                    str = DateFormatter.y(this.allowBackslashInName, this.remotePath, str);
                                }
                                if (this.NegotiatedProtocolVersion == 1)
                                {
                                    throw new EdiException(0x450, "Server does not support renaming (version " + this.NegotiatedProtocolVersion + ").");
                                }
                                string text2 = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.remoteFile);
                                packet = DateFormatter.m(0x12);
                                packet.bf(text2, this.Es());
                                packet.bf(str, this.Es());
                                this.SendRequest(packet, 0x65, 0, "File rename");
                                break;
                            }
                        case 8:
                            this.ListDirectory();
                            break;

                        // Action 9 creates actionPath one component at a time, splitting on
                        // AlgorithmNames.kce. It starts from "/" when actionPath begins with that
                        // value and from remotePath otherwise. For three components it works on
                        // the first, then on that result with the second, then with the third,
                        // each step going through DateFormatter.y.
                        case 9:
                            {
                                str = null;
                                if (this.actionPath.StartsWith(AlgorithmNames.kce, StringComparison.Ordinal))
                                {
                                    str = "/";
                                }
                                else
                                {
                                    str = this.remotePath;
                                }
                                string[] strArray = StringUtil.su(this.actionPath, AlgorithmNames.kce);
                                int num2;
                                // With ignoreMkdirPathErrors, every intermediate create is sent
                                // without a check and its failure is swallowed. Only the last
                                // component must succeed, so a final directory that already exists
                                // still throws.
                                if (this.ignoreMkdirPathErrors)
                                {
                                    num2 = 0;
                                    while (num2 < (strArray.Length - 1))
                                    {
                                        str = DateFormatter.y(this.allowBackslashInName, str, strArray[num2]);
                                        packet = DateFormatter.m(14);
                                        packet.bf(str, this.Es());
                                        packet.TH(0);
                                        // Version 4 and later expect one more value after the zero
                                        // written above, so it is added only for them.
                                        if (this.NegotiatedProtocolVersion >= 4)
                                        {
                                            packet.j(2);
                                        }
                                        try
                                        {
                                            this.SendRequest(packet, 0x65, 0, "Make directory");
                                        }
                                        catch (EdiException)
                                        {
                                        }
                                        num2++;
                                    }
                                    str = DateFormatter.y(this.allowBackslashInName, str, strArray[strArray.Length - 1]);
                                    packet = DateFormatter.m(14);
                                    packet.bf(str, this.Es());
                                    packet.TH(0);
                                    if (this.NegotiatedProtocolVersion >= 4)
                                    {
                                        packet.j(2);
                                    }
                                    this.SendRequest(packet, 0x65, 0, "Make directory");
                                    break;
                                }
                                // Otherwise each level is checked with IsDirectoryPath and created
                                // only when that returns false. Any failed create throws and stops
                                // the walk.
                                num2 = 0;
                                while (num2 < strArray.Length)
                                {
                                    str = DateFormatter.y(this.allowBackslashInName, str, strArray[num2]);
                                    if (!this.IsDirectoryPath(str))
                                    {
                                        packet = DateFormatter.m(14);
                                        packet.bf(str, this.Es());
                                        packet.TH(0);
                                        if (this.NegotiatedProtocolVersion >= 4)
                                        {
                                            packet.j(2);
                                        }
                                        this.SendRequest(packet, 0x65, 0, "Make directory");
                                    }
                                    num2++;
                                }
                                break;
                            }
                        // Action 10 removes the resolved directory. Here a path is used unchanged
                        // when it starts with AlgorithmNames.kce, not through the DateFormatter.u
                        // prefix the other actions test.
                        case 10:
                            {
                                string text3 = "";
                                if (this.actionPath.StartsWith(AlgorithmNames.kce, StringComparison.Ordinal))
                                {
                                    text3 = this.actionPath;
                                }
                                else
                                {
                                    text3 = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.actionPath);
                                }
                                packet = DateFormatter.m(15);
                                packet.bf(text3, this.Es());
                                this.SendRequest(packet, 0x65, 0, "Remove directory");
                                break;
                            }
                        // Action 11 changes directory. An empty actionPath means ".", and "."
                        // keeps the current remotePath; anything else goes with remotePath through
                        // DateFormatter.y. For "docs" under "/home/u/", that result gains a
                        // trailing "/" from AppendTrailingSlash and is canonicalized when cq() and
                        // realPathEnabled are both true. The old listing is cleared because it
                        // described the previous directory.
                        case 11:
                            str = this.actionPath;
                            if ((str == null) || (str.Length == 0))
                            {
                                str = ".";
                            }
                            if ((this.remotePath != null) && (this.remotePath.Length > 0))
                            {
                                str = str.Equals(".") ? this.remotePath
                                    : DateFormatter.y(this.allowBackslashInName, this.remotePath, str);
                            }
                            // Without realpath, remotePath keeps exactly what DateFormatter.y
                            // produced.
                            if (this.cq() && this.realPathEnabled)
                            {
                                str =
                                    this.CanonicalizePath(this.AppendTrailingSlash(str));
                            }
                            this.remotePath = str;
                            this.directoryEntries.Clear();
                            break;

                        // Action 12 applies fileAttributes to remoteFile, throwing 0x44c when none
                        // have been loaded. Version 4 and later open the file, send a handle-based
                        // request (type 10) and close the handle in finally; older versions send a
                        // path-based request (type 9). Afterwards the attributes are read back, so
                        // fileAttributes matches what the server now holds.
                        case 12:
                            {
                                if (this.fileAttributes == null)
                                {
                                    string text2 = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                                    throw new EdiException(0x44c, text2);
                                }
                                TransferState xs2 = null;
                                try
                                {
                                    // When a sftpChannel exists, remotePath and remoteFile are
                                    // also passed to its G method.
                                    if (this.sftpChannel != null)
                                    {
                                        this.sftpChannel.G(this.remotePath, this.remoteFile);
                                    }
                                    if (this.NegotiatedProtocolVersion >= 4)
                                    {
                                        xs2 = this.OpenTransfer(this.remoteFile, this.startByte);
                                    }
                                    if (xs2 != null)
                                    {
                                        packet = DateFormatter.m(10);
                                        packet.TX(xs2.GetData());
                                    }
                                    else
                                    {
                                        str = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.remoteFile);
                                        packet = DateFormatter.m(9);
                                        packet.bf(str, this.Es());
                                    }
                                    this.fileAttributes.t(packet, this.NegotiatedProtocolVersion);
                                    this.SendRequest(packet, 0x65, 0, "Set file properties");
                                }
                                finally
                                {
                                    // The handle is closed only if the file was opened and cq() is
                                    // still true.
                                    if (((this.NegotiatedProtocolVersion >= 4) && this.cq()) && (xs2 != null))
                                    {
                                        this.CloseRemoteHandle(xs2.GetData());
                                    }
                                }
                                this.fileAttributes = this.GetRemoteFileAttributes(this.remoteFile, this.getSymLinkAttrs);
                                break;
                            }
                        // Action 13 reloads fileAttributes for remoteFile, using lstat instead of
                        // stat when getSymLinkAttrs is set.
                        case 13:
                            this.fileAttributes = this.GetRemoteFileAttributes(this.remoteFile, this.getSymLinkAttrs);
                            break;

                        // Action 15 runs VerifyFileHash, 16 runs QuerySpaceInfo, and 27 and 28 run
                        // the copy requests.
                        case 15:
                            this.VerifyFileHash();
                            break;

                        case 0x10:
                            this.QuerySpaceInfo();
                            break;

                        case 0x1b:
                            this.ExecuteCopyRemoteFile();
                            break;

                        case 0x1c:
                            this.ExecuteCopyRemoteData();
                            break;
                    }
                }
                catch (EdiException exception3)
                {
                    // Only EdiException is caught here; any other exception type skips the report
                    // and leaves through the finally block.
                    this.OnStatusMessage(exception3.G(), exception3.D());
                    this.lastError = exception3;
                }
            }
            finally
            {
                // Cleanup runs on every path. actionPath is cleared except after a connect,
                // currentAction returns to the value found on entry (normally 0), and the stored
                // error is thrown from inside the lock.
                this.EL();
                lock (this.dxr)
                {
                    if (this.currentAction != 1)
                    {
                        this.actionPath = "";
                    }
                    this.currentAction = previousAction;
                    if ((this.lastError != null) && !this.ignoreErrors)
                    {
                        throw this.lastError;
                    }
                    this.bk();
                }
                if (this.sftpChannel != null)
                {
                    this.sftpChannel.YsA();
                }
            }
        }

        /// <summary>
        /// Returns attributes for a path, resolved against remotePath when it lacks the
        /// DateFormatter.u prefix. With useFxpStat it sends lstat (type 7) when linkAttributes is
        /// true and stat (type 17) otherwise, adding the 0xffff value from version 4 on; a failed
        /// status throws. Without useFxpStat it lists remotePath and returns the attributes of the
        /// matching entry, or null when none matches. The directory is closed in every case.
        /// </summary>
        private ChannelEventSink GetRemoteFileAttributes(string path, bool linkAttributes)
        {
            if (!path.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
            {
                path = DateFormatter.y(this.allowBackslashInName, this.remotePath, path);
            }
            if (this.useFxpStat)
            {
                ByteBuffer packet = DateFormatter.m((byte) (linkAttributes ? 7 : 0x11));
                packet.bf(path, this.Es());
                if (this.NegotiatedProtocolVersion >= 4)
                {
                    packet.TH(0xffff);
                }
                ByteBuffer packet2 = this.SendRequest(packet, 0x69, 0, "Get file properties");
                ChannelEventSink xa2 = new ChannelEventSink(packet2, this.NegotiatedProtocolVersion);
                return xa2;
            }
            // The scan lists remotePath and compares entry names with the remoteFile field, not
            // with the path argument.
            this.OpenRemoteDirectory(this.remotePath);
            bool flag = false;
            try
            {
                ByteBuffer packet;
                do
                {
                    this.CheckInterrupted();
                    packet = DateFormatter.m(12);
                    packet.TX(this.directoryHandle);
                    // A status reply with code 1 is tolerated and ends the loop; any other failing
                    // status throws.
                    ByteBuffer packet2 = this.SendRequest(packet, 0x68, 1, "Read remote directory");
                    if (SshSession.GetMessageType(packet2) == 0x68)
                    {
                        int num = packet2.k();
                        for (int i = 0; i < num; i++)
                        {
                            string fileName = packet2.Tj(this.Es());
                            // Version 3 and earlier send a second name for each entry. It is read
                            // and discarded here so the attributes that follow are parsed from the
                            // right place.
                            if (this.NegotiatedProtocolVersion <= 3)
                            {
                                packet2.Tj(this.Es());
                            }
                            ChannelEventSink xa = new ChannelEventSink(packet2, this.NegotiatedProtocolVersion);
                            if (fileName.Equals(this.remoteFile))
                            {
                                return xa;
                            }
                        }
                    }
                    else if (SshSession.GetMessageType(packet2) == 0x65)
                    {
                        flag = true;
                    }
                }
                while (!flag);
            }
            finally
            {
                this.CloseRemoteDirectory();
            }
            return null;
        }

        /// <summary>
        /// Compares remoteFile with localFile by hash. The remote file is opened at startByte, and
        /// a "check-file-handle" request lists acceptable algorithms, leaving md5 out when
        /// EmptyBytes.dxl is true. The reply gives the algorithm the server chose, then its hash
        /// bytes. The local file is hashed with that algorithm over its full length, and any
        /// difference in length or content throws code 0x455. The remote handle is closed in
        /// finally.
        /// </summary>
        private void VerifyFileHash()
        {
            TransferState xs = null;
            try
            {
                xs = this.OpenTransfer(this.remoteFile, this.startByte);
                ByteBuffer request = DateFormatter.m(200);
                request.Tr("check-file-handle");
                request.TX(xs.GetData());
                if (EmptyBytes.dxl)
                {
                    request.Tr("sha256,sha224,sha384,sha512,sha1");
                }
                else
                {
                    request.Tr("sha256,sha224,sha384,sha512,sha1,md5");
                }
                request.Tu(0L);
                request.Tu(0L);
                request.TH(0);
                ByteBuffer packet = this.SendRequest(request, 0xc9, 0, "Check file hash");
                string text = packet.QQ();
                byte[] remoteHash = packet.TC(packet.D());
                ByteBuffer2 localHash = new ByteBuffer2();
                // A failure while hashing the local file is swallowed. The comparison below then
                // decides the outcome, so the caller sees the mismatch error rather than the local
                // file error.
                try
                {
                    long num = new FileLocator(this.localFile).N();
                    localHash.m(DateFormatter.o(this.localFile, 0L, num, text));
                }
                catch (Exception)
                {
                }
                if (localHash.V() == remoteHash.Length)
                {
                    bool flag = true;
                    for (int i = 0; i < remoteHash.Length; i++)
                    {
                        if (localHash.cF(i) != remoteHash[i])
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                    {
                        return;
                    }
                }
                throw new EdiException(0x455, "Hashes do not match. The remote file is different from the localfile.");
            }
            finally
            {
                if (xs != null)
                {
                    this.CloseRemoteHandle(xs.GetData());
                }
            }
        }

        private void QuerySpaceInfo()
        {
            ByteBuffer packet = DateFormatter.m(200);
            packet.Tr("statvfs@openssh.com");
            packet.Tr(this.remotePath);
            ByteBuffer packet2 = new ByteBuffer();
            try
            {
                packet2 = this.SendRequest(packet, 0xc9, 0, "Statvfs");
                long num = 0L;
                long num2 = 0L;
                long num3 = 0L;
                num = packet2.QN();
                packet2.QN();
                num2 = packet2.QN();
                num3 = packet2.QN();
                packet2.QN();
                packet2.QN();
                packet2.QN();
                packet2.QN();
                packet2.QN();
                packet2.QN();
                packet2.QN();
                this.freeSpace = num3 * num;
                this.totalSpace = num2 * num;
                return;
            }
            catch (Exception exception)
            {
                // The failure is reported but not thrown, so a server that rejects the first
                // request still gets the second attempt.
                this.freeSpace = this.totalSpace = (long) 0;
                this.OnStatusMessage(exception.GetHashCode(), EdiException.G(exception));
            }
            // In the "space-available" reply, freeSpace is the second value when positive and the
            // fourth otherwise, and totalSpace is the first when positive and the third otherwise.
            // Values 0, 0, 8000 and 2000 give totalSpace 8000 and freeSpace 2000. A failed request
            // leaves both at 0 after a report, and a reply that cannot be read leaves both at 0
            // without one.
            packet = DateFormatter.m(200);
            packet.Tr("space-available");
            packet.Tr(this.remotePath);
            packet2 = new ByteBuffer();
            try
            {
                packet2 = this.SendRequest(packet, 0xc9, 0, "Query avaliable space");
            }
            catch (Exception exception2)
            {
                this.freeSpace = this.totalSpace = (long) 0;
                this.OnStatusMessage(exception2.GetHashCode(), EdiException.G(exception2));
                return;
            }
            try
            {
                long num4 = 0L;
                long num5 = 0L;
                long num6 = 0L;
                long num7 = 0L;
                num4 = packet2.QN();
                num5 = packet2.QN();
                num6 = packet2.QN();
                num7 = packet2.QN();
                packet2.k();
                this.freeSpace = (num5 > 0L) ? num5 : num7;
                this.totalSpace = (num4 > 0L) ? num4 : num6;
            }
            catch (Exception)
            {
                this.freeSpace = this.totalSpace = (long) 0;
            }
        }

        /// <summary>
        /// Asks the server to copy remoteFile to copyDestination with a "copy-file" request,
        /// passing the overwrite flag. Each path is resolved against remotePath unless it has the
        /// DateFormatter.u prefix, and a failed status throws through SendRequest.
        /// </summary>
        public void ExecuteCopyRemoteFile()
        {
            string text = this.remoteFile;
            if (!text.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
            {
                text = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.remoteFile);
            }
            string text2 = this.copyDestination;
            if (!text2.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
            {
                text2 = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.copyDestination);
            }
            ByteBuffer packet = DateFormatter.m(200);
            packet.Tr("copy-file");
            packet.Tr(text);
            packet.Tr(text2);
            packet.S(this.overwrite);
            ByteBuffer packet2 = this.SendRequest(packet, 0x65, 0, "Copy remote file");
        }

        /// <summary>
        /// Copies a byte range between two remote files with a "copy-data" request. The source is
        /// opened with currentAction set to 3, and the destination with 4 at copyWriteOffset, so
        /// OpenTransfer and DateFormatter.k treat them as a download and an upload. currentAction
        /// goes back to 28 after each open. The request carries the source handle, startByte,
        /// copyLength, the destination handle and copyWriteOffset. Both handles are closed in
        /// finally through CloseHandle, which always uses the session channel.
        /// </summary>
        public void ExecuteCopyRemoteData()
        {
            TransferState xs = null;
            TransferState xs2 = null;
            try
            {
                string s = this.remoteFile;
                if (!s.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                {
                    s = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.remoteFile);
                }
                try
                {
                    this.currentAction = 3;
                    xs = this.OpenTransfer(s, 0L);
                }
                finally
                {
                    this.currentAction = 0x1c;
                }
                string text2 = this.copyDestination;
                if (!text2.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                {
                    text2 = DateFormatter.y(this.allowBackslashInName, this.remotePath, this.copyDestination);
                }
                try
                {
                    this.currentAction = 4;
                    xs2 = this.OpenTransfer(text2, this.copyWriteOffset);
                }
                finally
                {
                    this.currentAction = 0x1c;
                }
                ByteBuffer packet = DateFormatter.m(200);
                packet.Tr("copy-data");
                packet.TX(xs.GetData());
                packet.Tu(this.startByte);
                packet.Tu(this.copyLength);
                packet.TX(xs2.GetData());
                packet.Tu(this.copyWriteOffset);
                ByteBuffer packet2 = this.SendRequest(packet, 0x65, 0, "Copy remote data");
            }
            finally
            {
                if (xs != null)
                {
                    this.CloseHandle(xs.GetData());
                }
                if (xs2 != null)
                {
                    this.CloseHandle(xs2.GetData());
                }
            }
        }

        /// <summary>
        /// Sends one request and returns its reply. The expected id is requestId as read after
        /// WritePacket returns, which is the id WritePacket just wrote. lastStatusCode is reset
        /// first, so a caller that tolerates a status can tell from it which status arrived.
        /// waitingForResponse is cleared in finally even when the write or the wait throws.
        /// </summary>
        private ByteBuffer SendRequest(ByteBuffer request, byte expectedType, int expectedStatus, string operation)
        {
            ByteBuffer packet;
            try
            {
                lock (this.dxr)
                {
                    this.waitingForResponse = true;
                    this.lastStatusCode = 0;
                }
                this.WritePacket(request);
                packet = this.ReceiveResponse((int) expectedType, expectedStatus, this.requestId, operation);
            }
            finally
            {
                lock (this.dxr)
                {
                    this.waitingForResponse = false;
                    CollectionUtil.V(this.dxr);
                }
            }
            return packet;
        }

        /// <summary>
        /// Sends caller-supplied bytes as a raw request. A zero is written first where the length
        /// goes, and WritePacket fills it. Unless the byte at offset 4 is 1, WritePacket also
        /// overwrites the four bytes from offset 5 with a fresh id, so the data must start with a
        /// type byte followed by four bytes for that id. expectedStatus -1 skips the status and
        /// type checks, but the id check still applies to every reply type except 2.
        /// </summary>
        private string SendRawPacket(string data)
        {
            byte[] sourceArray = this.StringToBytes(data);
            ByteBuffer packet = new ByteBuffer();
            packet.TH(0);
            packet.e(sourceArray);
            ByteBuffer packet2 = this.SendRequest(packet, 0, -1, "");
            string text4 = this.BytesToString(packet2.F());
            return text4;
        }

        /// <summary>
        /// Reports key exchange as unfinished while rekeyRequested is set, so WritePacket holds
        /// SFTP requests until a requested rekey completes.
        /// </summary>
        protected internal override bool IsKexDone()
        {
            bool flag = base.IsKexDone() && !this.rekeyRequested;
            return flag;
        }

        /// <summary>
        /// Writes one framed request. Under dxr it calls EP until no other thread is sending and
        /// key exchange is done, then claims sending. Offset 0 receives N() minus the four prefix
        /// bytes, and every packet whose type byte at offset 4 is not 1 receives the next requestId
        /// at offset 5. So a 13-byte packet written after request 41 carries 9 and id 42. The
        /// packet is logged and sending released in finally, even when the send fails.
        /// </summary>
        private void WritePacket(ByteBuffer packet)
        {
            lock (this.dxr)
            {
                while (this.sending)
                {
                    this.EP();
                }
                if (!this.sending)
                {
                    while (!this.IsKexDone())
                    {
                        this.EP();
                    }
                }
                this.sending = true;
            }

            try
            {
                packet.bs(0, packet.N() - 4);
                if (packet.m(4) != 1)
                {
                    packet.bs(5, ++this.requestId);
                }
                this.sessionChannel.SendSegment(packet.r(), 0, packet.N());
            }
            finally
            {
                this.LogPacket(packet, true);
                lock (this.dxr)
                {
                    this.sending = false;
                    CollectionUtil.V(this.dxr);
                }
            }
        }

        /// <summary>
        /// Waits for and checks the next reply. Under dxr it loops on EP until incomingPackets is
        /// not empty, throwing code 0x3e9 if cq() turns false. It always takes the oldest reply and
        /// never searches for expectedId, so a different id throws 0x451. Callers with several
        /// requests in flight must therefore compare ids first, as the async loops do. Version
        /// replies (type 2) skip the id check, and expectedStatus -1 skips every later check.
        /// </summary>
        protected internal ByteBuffer ReceiveResponse(int expectedType, int expectedStatus, int expectedId, String operation)
        {
            lock (this.dxr)
            {
                this.waitingForResponse = true;
                try
                {
                    while (this.incomingPackets.Count == 0)
                    {
                        this.EP();
                        if (this.cq())
                        {
                            continue;
                        }
                        string text = "Encountered error while " +
                                      "waiting for packet: server disconnected.";
                        throw new EdiException(0x3e9, text);
                    }
                }
                finally
                {
                    this.waitingForResponse = false;
                    CollectionUtil.V(this.dxr);
                }
            }
            ByteBuffer packet = null;
            packet = (ByteBuffer) this.incomingPackets[0];
            this.incomingPackets.RemoveAt(0);
            int type = SshSession.GetMessageType(packet);
            try
            {
                if (type != 2)
                {
                    this.lastResponseId = packet.k();
                    if (this.lastResponseId != expectedId)
                    {
                        string text = string.Concat(new object[] { operation, " failed: received invalid response from server (expected response id ", expectedId, "; received ", this.lastResponseId, ")." });
                        throw new EdiException(0x451, text);
                    }
                }
                // A status reply passes when its code is 0 or expectedStatus. Any other code
                // throws 0x44f with the operation, code and reason, for example "File delete
                // failed [3]." when no reason text exists. Servers at version 3 or later supply
                // the reason in the reply; for older ones DateFormatter.l provides text for the
                // code. A non-status reply of the wrong type throws 0x451.
                if (expectedStatus != -1)
                {
                    if (type == 0x65)
                    {
                        this.lastStatusCode = packet.k();
                        if ((this.lastStatusCode != 0) && (this.lastStatusCode != expectedStatus))
                        {
                            string text2 = null;
                            if (this.NegotiatedProtocolVersion > 2)
                            {
                                text2 = packet.Tj(this.Es());
                            }
                            else
                            {
                                text2 = DateFormatter.l(this.lastStatusCode);
                            }
                            string text = string.Concat(new object[] { operation, " failed [", this.lastStatusCode, "]" });
                            if ((text2 != null) && (text2.Length > 0))
                            {
                                text = text + ": " + text2;
                            }
                            if (!text.EndsWith(".", StringComparison.Ordinal))
                            {
                                text = text + ".";
                            }
                            throw new EdiException(0x44f, text);
                        }
                    }
                    else if (type != expectedType)
                    {
                        string text = string.Concat(new object[] { operation, " failed: received invalid response from server (expected response type ", expectedType, "; received ", type, ")." });
                        throw new EdiException(0x451, text);
                    }
                }
                // Before returning, it waits until sessionChannel's remote window is above 0, so
                // the caller's next request has room to go out.
                while (this.sessionChannel.GetRemoteWindow() <= 0L)
                {
                    this.EP();
                }
            }
            finally
            {
                // Logged in finally, so rejected replies also appear in the log.
                this.LogPacket(packet, false);
            }
            ByteBuffer packet2 = packet;
            return packet2;
        }

        /// <summary>
        /// Sends a close request (type 4) for a handle and expects status 0. Nothing is sent when
        /// cq() is false or when ByteBuffer2.C matches the handle against EmptyBytes.f.
        /// </summary>
        private void CloseHandle(byte[] handle)
        {
            if (this.cq())
            {
                if (!ByteBuffer2.C(handle, EmptyBytes.f))
                {
                    ByteBuffer packet = DateFormatter.m(4);
                    packet.TX(handle);
                    this.SendRequest(packet, 0x65, 0, "Close file handle");
                }
            }
        }

        /// <summary>
        /// Cleans up every TransferState left in a list: files that are not idle are reset, and
        /// those with a non-empty handle are closed while cq() is true. All transfer paths call
        /// this from their finally blocks, so handles of files still listed are closed on every
        /// exit.
        /// </summary>
        private void CloseTransfers(NodeList transfers)
        {
            for (int i = 0; i < transfers.Count; i++)
            {
                TransferState file = (TransferState) transfers[i];
                if (!file.IsIdle())
                {
                    file.Reset();
                }
                if (((file.GetData() != null) && (file.GetData().Length > 0)) && this.cq())
                {
                    this.CloseRemoteHandle(file.GetData());
                }
            }
        }

        /// <summary>
        /// Opens a remote directory for reading, through sftpChannel in channel mode or otherwise
        /// with an opendir request (type 11) whose handle reply is kept in directoryHandle.
        /// </summary>
        public void OpenRemoteDirectory(string path)
        {
            if (this.useSftpChannel)
            {
                this.sftpChannel.uv(path);
            }
            else
            {
                ByteBuffer request = DateFormatter.m(11);
                request.bf(path, this.Es());
                ByteBuffer packet2 = this.SendRequest(request, 0x66, 0, "Open remote directory");
                this.directoryHandle = packet2.QY();
            }
        }

        /// <summary>
        /// Closes the directory opened above and puts EmptyBytes.f back, so a second close sends
        /// nothing.
        /// </summary>
        public void CloseRemoteDirectory()
        {
            if (this.useSftpChannel)
            {
                this.sftpChannel.mY();
            }
            else
            {
                this.CloseHandle(this.directoryHandle);
                this.directoryHandle = EmptyBytes.f;
            }
        }

        /// <summary>
        /// Lists remotePath into directoryEntries and the listener. It throws 0x452 when remotePath
        /// is not set, sends readdir requests (type 12) until a status-1 reply or an empty name
        /// reply arrives, and always closes the directory. NotifyFileEvent marks the start and
        /// NotifyTransferEvent the end, both with direction 1 and the directory path.
        /// </summary>
        private void ListDirectory()
        {
            this.directoryEntries.Clear();
            if ((this.remotePath == null) || (this.remotePath.Length == 0))
            {
                string text = "You must set RemotePath before attempting to list the directory.";
                throw new EdiException(0x452, text);
            }
            this.OpenRemoteDirectory(this.remotePath);
            bool flag = false;
            try
            {
                this.NotifyFileEvent(1, "", this.remotePath);
                do
                {
                    // CheckInterrupted runs before every readdir, so an interrupt stops a long
                    // listing between batches.
                    this.CheckInterrupted();
                    ByteBuffer request = DateFormatter.m(12);
                    request.TX(this.directoryHandle);
                    ByteBuffer packet2 = this.SendRequest(request, 0x68, 1, "Read remote directory");
                    if (SshSession.GetMessageType(packet2) == 0x68)
                    {
                        int num = packet2.k();
                        if (num == 0)
                        {
                            this.NotifyStatus(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
                            flag = true;
                        }
                        for (int i = 0; i < num; i++)
                        {
                            string text2 = packet2.Tj(this.Es());
                            string longName = text2;
                            // On version 3 and earlier the second string becomes longName; later
                            // versions send one name, which is used for both.
                            if (this.NegotiatedProtocolVersion <= 3)
                            {
                                longName = packet2.Tj(this.Es());
                            }
                            ChannelEventSink xa = new ChannelEventSink(packet2, this.NegotiatedProtocolVersion);
                            // Set before filtering and cleared after, so Attr* settings queried by
                            // the listener during AddDirectoryEntry describe this entry.
                            this.currentAttributes = xa;
                            DirEntryRecord entry = new DirEntryRecord(longName, text2, xa.J, xa.O, xa.R, this.FormatFileTime(xa.M));
                            // When StringUtil.Gp holds for both remoteFile and excludeFileMask,
                            // every entry is kept. Otherwise an entry is kept when Gp holds for
                            // remoteFile or FileMaskMatcher.G is true for it. It is then dropped
                            // again when G is true for the exclude mask. With a fileMaskDelimiter,
                            // each value splits into several masks tried in order until one gives
                            // true: remoteFile "A;B" with delimiter ";" tries A, then B.
                            bool flag2 = StringUtil.Gp(this.remoteFile) && StringUtil.Gp(this.excludeFileMask);
                            if (!flag2)
                            {
                                if (!StringUtil.Gp(this.fileMaskDelimiter))
                                {
                                    if (!StringUtil.Gp(this.remoteFile))
                                    {
                                        string[] strArray = StringUtil.m(this.remoteFile, this.fileMaskDelimiter, true);
                                        for (int j = 0; !(flag2 || (j >= strArray.Length)); j++)
                                        {
                                            flag2 = FileMaskMatcher.G(text2, strArray[j], this.ignoreFileMaskCasing);
                                        }
                                    }
                                    else
                                    {
                                        flag2 = true;
                                    }
                                    if (!StringUtil.Gp(this.excludeFileMask))
                                    {
                                        string[] strArray = StringUtil.m(this.excludeFileMask, this.fileMaskDelimiter, true);
                                        bool flag3 = false;
                                        for (int j = 0; !(flag3 || (j >= strArray.Length)); j++)
                                        {
                                            flag3 = FileMaskMatcher.G(text2, strArray[j], this.ignoreFileMaskCasing);
                                        }
                                        if (flag3)
                                        {
                                            flag2 = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!StringUtil.Gp(this.remoteFile))
                                    {
                                        flag2 = FileMaskMatcher.G(text2, this.remoteFile, this.ignoreFileMaskCasing);
                                    }
                                    else
                                    {
                                        flag2 = true;
                                    }
                                    if (!StringUtil.Gp(this.excludeFileMask))
                                    {
                                        bool flag3 = FileMaskMatcher.G(text2, this.excludeFileMask, this.ignoreFileMaskCasing);
                                        if (flag3)
                                        {
                                            flag2 = false;
                                        }
                                    }
                                }
                            }
                            if (flag2)
                            {
                                this.AddDirectoryEntry(entry);
                            }
                            this.currentAttributes = null;
                        }
                    }
                    else if (SshSession.GetMessageType(packet2) == 0x65)
                    {
                        flag = true;
                    }
                }
                while (!flag);
            }
            finally
            {
                this.CloseRemoteDirectory();
            }
            this.NotifyTransferEvent(1, "", this.remotePath);
        }

        /// <summary>
        /// Opens a remote file and returns its handle. The mode value is 4 for writing and 3 for
        /// reading, the same numbers as the upload and download actions. In channel mode
        /// sftpChannel does the open.
        /// </summary>
        public byte[] OpenRemoteFile(string directory, string fileName, bool forWriting)
        {
            if (this.useSftpChannel)
            {
                return this.sftpChannel.D(directory, fileName, forWriting);
            }
            ByteBuffer request = DateFormatter.k(directory, fileName, forWriting ? 4 : 3, 0L, this.NegotiatedProtocolVersion, this.transferMode, this.overwrite, this.allowBackslashInName, EmptyBytes.dxj, this.Es());
            ByteBuffer packet2 = this.SendRequest(request, 0x66, 0, "Open remote file");
            return packet2.QY();
        }

        /// <summary>
        /// Opens a file for a transfer and wraps the handle in a TransferState. An empty path
        /// throws 0x453. For a download, or for an append when IsDirectoryPath is true for the
        /// path, the attributes are read first. The open request carries currentAction as its mode
        /// value and offset as its start, and an append then starts from the attributes' R value
        /// instead of offset.
        /// </summary>
        private TransferState OpenTransfer(string path, long offset)
        {
            if (path.Length == 0)
            {
                string text = "You must set RemoteFile before attempting a download or upload.";
                throw new EdiException(0x453, text);
            }
            ChannelEventSink xa = null;
            if ((this.currentAction == 3) || ((this.currentAction == 5) && this.IsDirectoryPath(path)))
            {
                xa = this.GetRemoteFileAttributes(path, false);
            }
            ByteBuffer packet = DateFormatter.k(this.remotePath, path, this.currentAction, offset, this.NegotiatedProtocolVersion, this.transferMode, this.overwrite, this.allowBackslashInName, EmptyBytes.dxj, this.Es());
            ByteBuffer packet2 = this.SendRequest(packet, 0x66, 0, "Open remote file");
            TransferState file = new TransferState(path, packet2.QY());
            if ((this.currentAction == 5) && (xa != null))
            {
                file.SetStartByte(xa.R);
            }
            else
            {
                file.SetStartByte(offset);
            }
            // ExtraBytes carries the byte limit, so the transfer stops at transferredDataLimit
            // when that is positive.
            file.ExtraBytes = this.transferredDataLimit;
            // The attribute values are kept on the TransferState. BytesDone is the denominator of
            // progress percentages. ResumeOffset, BytesLimit and SentBytes later go to
            // SetLocalFileTimes as modified, accessed and creation times when preserveFileTime is
            // set.
            if (xa != null)
            {
                file.SetBytesDone(xa.R);
                file.SetResumeOffset(xa.M);
                file.SetBytesLimit(xa.kau);
                file.SetSentBytes(xa.Y);
            }
            TransferState file2 = file;
            return file2;
        }

        /// <summary>
        /// Closes a handle through sftpChannel in channel mode, otherwise through CloseHandle on
        /// the session channel.
        /// </summary>
        public void CloseRemoteHandle(byte[] handle)
        {
            if (this.useSftpChannel)
            {
                this.sftpChannel.ur(handle);
            }
            else
            {
                this.CloseHandle(handle);
            }
        }

        /// <summary>
        /// Tops up the synchronous transfer list from transferQueue, taking remote and local path
        /// pairs until the list reaches simultaneousTransferLimit. A download opens the remote
        /// file, then the local target. An upload prepares the local source first, opens the remote
        /// file, and closes the source again if either step throws. A failing pair is reported
        /// through NotifyFileError and skipped, so one bad file does not stop the batch. cq()
        /// turning false throws 0x7d00.
        /// </summary>
        private void StartQueuedTransfers(NodeList transfers)
        {
            lock (this.dxr)
            {
                while ((this.transferQueue.Count >= 2) && (transfers.Count < this.simultaneousTransferLimit))
                {
                    if (!this.cq())
                    {
                        string text =
                            "Connection closed unexpectedly.";
                        throw new EdiException(0x7d00, text);
                    }

                    string text2 = (string) this.transferQueue[0];
                    string srcFile = (string) this.transferQueue[1];

                    this.transferQueue.RemoveAt(0);
                    this.transferQueue.RemoveAt(0);

                    try
                    {
                        TransferState item = null;
                        if (this.currentAction == 3)
                        {
                            // Offset 0: queued downloads always start at the beginning of the
                            // file.
                            item = this.OpenTransfer(text2, 0L);
                            item.OpenLocalFile(srcFile, this.overwrite);
                            this.NotifyFileEvent(1, item.GetDisplayName(), item.GetPath());
                        }
                        else
                        {
                            long[] length = new long[1];

                            ByteStream input = null;
                            try
                            {
                                input = TransferState.PrepareUpload(srcFile, length, 0L);
                                item = this.OpenTransfer(text2, 0L);
                                item.BeginStream(srcFile, input, true);
                                item.SetBytesDone(length[0]);
                                this.NotifyFileEvent(0, item.GetDisplayName(), item.GetPath());
                            }
                            catch (EdiException exception)
                            {
                                if (input != null)
                                {
                                    try
                                    {
                                        input.ZL();
                                    }
                                    catch (IOException)
                                    {
                                    }
                                }
                                throw exception;
                            }
                        }
                        if (item != null)
                        {
                            transfers.Add(item);
                        }
                    }
                    catch (EdiException exception2)
                    {
                        this.NotifyFileError(exception2.G(), exception2.D(), srcFile, text2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the target of a symbolic link. Versions below 3 are refused with 0x44f. Status 5
        /// is tolerated by SendRequest and turned here into an error naming the path; other failing
        /// statuses throw from SendRequest. From the name reply the first value is skipped and the
        /// first name returned.
        /// </summary>
        private string ReadLink(string path)
        {
            if (this.NegotiatedProtocolVersion < 3)
            {
                throw new EdiException(0x44f, "Not supported for SFTP version " + this.NegotiatedProtocolVersion);
            }
            ByteBuffer packet = DateFormatter.m(0x13);
            packet.bf(path, this.Es());
            ByteBuffer packet2 = this.SendRequest(packet, 0x68, 5, "Read link.");
            if (this.lastStatusCode == 5)
            {
                string text = "Cannot resolve symbol link \"" + path + "\": link target does not exist.";
                throw new EdiException(0x452, text);
            }
            packet2.k();
            path = packet2.Tj(this.Es());
            string text2 = path;
            return text2;
        }

        /// <summary>
        /// Pipelined download of remoteFile or of the queued pairs. Each file moves through stage
        /// numbers passed to AckQueue.p and read through AckQueue.S(): 0 sends stat and waits at 2,
        /// 3 sends open and waits at 4, 5 keeps reads in flight, 6 sends close and waits at 7, and
        /// 10 marks the file finished. Each outer pass tops up the list from the queue, lets every
        /// file send at most one request, and handles at most one reply per file turn. The finally
        /// block closes what is left and raises any interrupt.
        /// </summary>
        private void DownloadAsync()
        {
            NodeList list = new NodeList();
            bool singleFile = false;
            TransferState file;
            lock (this.dxr)
            {
                // Single-file mode: the file starts at startByte, with TotalSize, the next offset
                // to request, set to the same value. It writes to downloadStream when one was
                // supplied and to localFile otherwise. A failure to open the local side resets the
                // file and rethrows. startByte is zeroed once the file is set up, so it applies
                // only to this transfer.
                if (this.transferQueue.Count == 0)
                {
                    singleFile = true;
                    file = new TransferState(this.remoteFile, null);
                    file.ExtraBytes = this.transferredDataLimit;
                    file.SetStartByte(this.startByte);
                    file.SetTotalSize(this.startByte);
                    file.SetDisplayName(this.localFile);
                    file.SetPath(this.remoteFile);
                    file.AckQueue.H(this.maxOutstandingPackets);
                    // With useFxpStat the file starts at stage 0, so its size is fetched before
                    // the open; otherwise it starts at stage 3.
                    if (this.useFxpStat)
                    {
                        file.AckQueue.p(0);
                    }
                    else
                    {
                        file.AckQueue.p(3);
                    }
                    try
                    {
                        if (this.downloadStream != null)
                        {
                            file.SetPrimaryStream(this.downloadStream, this.dzd);
                        }
                        else
                        {
                            file.OpenLocalFile(this.localFile, this.overwrite);
                        }
                    }
                    catch (EdiException exception)
                    {
                        try
                        {
                            file.Reset();
                        }
                        catch (EdiException)
                        {
                        }
                        throw exception;
                    }
                    list.Add(file);
                    this.NotifyFileEvent(1, file.GetDisplayName(), file.GetPath());
                    this.startByte = 0L;
                }
            }
            if (!this.cq())
            {
                string text = "Connection closed unexpectedly.";
                throw new EdiException(0x7d00, text);
            }
            lock (this.dxr)
            {
                try
                {
                    while ((this.transferQueue.Count > 0) || (list.Count > 0))
                    {
                        if (this.transferQueue.Count > 0)
                        {
                            // Once interrupted, queue refilling stops, and the loop ends as soon
                            // as no file is left in the list.
                            if (this.interrupted && (list.Count == 0))
                            {
                                break;
                            }
                            while ((!this.interrupted && (this.transferQueue.Count >= 2)) &&
                                   (list.Count < this.simultaneousTransferLimit))
                            {
                                if (!this.cq())
                                {
                                    string text2 = "Connection closed unexpectedly.";
                                    throw new EdiException(0x7d00, text2);
                                }
                                string path = (string) this.transferQueue[0];
                                string destFile = (string) this.transferQueue[1];

                                this.transferQueue.RemoveAt(0);
                                this.transferQueue.RemoveAt(0);
                                try
                                {
                                    file = new TransferState(path, null);
                                    file.SetDisplayName(destFile);
                                    file.SetPath(path);
                                    file.AckQueue.H(this.maxOutstandingPackets);
                                    if (this.useFxpStat)
                                    {
                                        file.AckQueue.p(0);
                                    }
                                    else
                                    {
                                        file.AckQueue.p(3);
                                    }
                                    file.OpenLocalFile(destFile, this.overwrite);
                                    this.NotifyFileEvent(1, file.GetDisplayName(), file.GetPath());
                                    if (file != null)
                                    {
                                        list.Add(file);
                                    }
                                }
                                catch (EdiException exception)
                                {
                                    this.NotifyFileError(exception.G(), exception.D(), destFile, path);
                                }
                            }
                        }
                        for (int num = 0; num < list.Count; num++)
                        {
                            if (!this.cq())
                            {
                                string text4 = "Connection closed unexpectedly.";
                                throw new EdiException(0x7d00, text4);
                            }
                            file = (TransferState) list[num];
                            // An idle file moves to stage 1, which the cleanup below removes from
                            // the list.
                            if (file.IsIdle())
                            {
                                file.AckQueue.p(1);
                                continue;
                            }
                            // On interrupt, files already open (stages 4 and 5) go to 6 so their
                            // handle is closed, and files not yet open (stage 3 or earlier) go
                            // straight to 10.
                            if (this.interrupted && !file.AckQueue.C())
                            {
                                if ((3 < file.AckQueue.S()) && (file.AckQueue.S() < 6))
                                {
                                    file.AckQueue.p(6);
                                }
                                else if (file.AckQueue.S() <= 3)
                                {
                                    file.AckQueue.p(10);
                                }
                            }
                            // Stage 0 sends a stat for the resolved path and records the id with
                            // AckQueue.k before moving to 2. Stage 3 does the same with the open
                            // request and moves to 4.
                            if ((file.AckQueue.S() == 0) && !file.AckQueue.C())
                            {
                                if (file.GetPath().Length == 0)
                                {
                                    string text5 = "You must set RemoteFile before attempting a download or upload.";
                                    throw new EdiException(0x453, text5);
                                }
                                string text6 = file.GetPath();
                                if (!text6.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                                {
                                    text6 = DateFormatter.y(this.allowBackslashInName, this.remotePath, file.GetPath());
                                }
                                ByteBuffer packet = DateFormatter.m(0x11);
                                packet.bf(text6, this.Es());
                                if (this.NegotiatedProtocolVersion >= 4)
                                {
                                    packet.TH(0xffff);
                                }
                                this.WritePacket(packet);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(2);
                            }
                            else if ((file.AckQueue.S() == 3) && !file.AckQueue.C())
                            {
                                // The open carries this.startByte, which the single-file setup has
                                // already zeroed; the resume point comes from the file's StartByte
                                // and TotalSize instead.
                                ByteBuffer packet2 = DateFormatter.k(this.remotePath, file.GetPath(), this.currentAction, this.startByte, this.NegotiatedProtocolVersion, this.transferMode, this.overwrite, this.allowBackslashInName, EmptyBytes.dxj, this.Es());
                                this.WritePacket(packet2);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(4);
                            }
                            else if ((file.AckQueue.S() == 5) && !file.AckQueue.C())
                            {
                                // pending is the bytes requested but not yet received (TotalSize
                                // minus StartByte), and requestedEnd is the offset of the next
                                // read. A read is held back when AckQueue.l() is nonzero and
                                // either requestedEnd is past BytesDone or pending fills the
                                // window. It is also held back when everything up to a known
                                // BytesDone is requested and the window is full. With BytesDone
                                // 100000 and 32768-byte chunks, reads go out at 0, 32768, 65536
                                // and 98304; after that, requestedEnd 131072 exceeds 100000 and
                                // new reads wait.
                                long pending = (file.GetTotalSize() - file.GetStartByte());
                                long requestedEnd = file.GetTotalSize();
                                bool waitForReplies = (((file.GetBytesDone() != 0L) && (requestedEnd <= file.GetBytesDone())) || (file.AckQueue.l() != 0))
                                    && ((requestedEnd > file.GetBytesDone()) || (pending >= this.sessionChannel.GetWindowSpace()));
                                if (!waitForReplies)
                                {
                                    ByteBuffer packet3 = DateFormatter.m(5);
                                    packet3.TX(file.GetData());
                                    packet3.Tu(requestedEnd);
                                    // When the window has room for pending but not for a full
                                    // chunk, the read asks only for what is left: window space
                                    // 40000 with 32768 pending gives a 7232-byte read. TotalSize
                                    // advances by the amount asked for.
                                    if ((this.sessionChannel.GetWindowSpace() < (pending + this.maxFileData)) && (pending < this.sessionChannel.GetWindowSpace()))
                                    {
                                        packet3.TG((int) (this.sessionChannel.GetWindowSpace() - pending));
                                        file.SetTotalSize(requestedEnd + (this.sessionChannel.GetWindowSpace() - pending));
                                    }
                                    else
                                    {
                                        packet3.TH(this.maxFileData);
                                        file.SetTotalSize(requestedEnd + ((long) this.maxFileData));
                                    }
                                    this.WritePacket(packet3);
                                    file.AckQueue.k(this.requestId);
                                }
                            }
                            else if ((file.AckQueue.S() == 6) && !file.AckQueue.C())
                            {
                                // Stage 6 sends the close request and moves to 7.
                                ByteBuffer packet4 = DateFormatter.m(4);
                                packet4.TX(file.GetData());
                                this.WritePacket(packet4);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(7);
                            }
                            // After each file's send step, EP runs, and then at most one queued
                            // reply is handled.
                            this.EP();
                            EdiException exception2 = null;
                            try
                            {
                                if (this.incomingPackets.Count > 0)
                                {
                                    // The reply must belong to the file with the lowest
                                    // outstanding id from AckQueue.G(). When H(1) on the head of
                                    // incomingPackets gives a higher value, the reply stays queued
                                    // and the turn ends, because ReceiveResponse only takes the
                                    // oldest reply and checks its id.
                                    int lowestId = this.requestId;
                                    for (int l = 0; l < list.Count; l++)
                                    {
                                        TransferState file3 = (TransferState) list[l];
                                        if ((file3.AckQueue.l() > 0) && (file3.AckQueue.G() < lowestId))
                                        {
                                            file = file3;
                                            lowestId = file3.AckQueue.G();
                                        }
                                    }
                                    if (((ByteBuffer) this.incomingPackets[0]).H(1) > lowestId)
                                    {
                                        continue;
                                    }
                                    // Stage 2 keeps the stat reply in AckQueue.x and moves to 3.
                                    // Stage 4 stores the handle, copies the stat values as
                                    // OpenTransfer does, and moves to 5.
                                    if (file.AckQueue.S() == 2)
                                    {
                                        ByteBuffer packet2 = this.ReceiveResponse(0x69, 0, lowestId, "Get file properties");
                                        file.AckQueue.x = new ChannelEventSink(packet2, this.NegotiatedProtocolVersion);
                                        file.AckQueue.j(lowestId);
                                        file.AckQueue.p(3);
                                    }
                                    else if (file.AckQueue.S() == 4)
                                    {
                                        ByteBuffer packet5 = this.ReceiveResponse(0x66, 0, lowestId, "Open remote file");
                                        file.SetData(packet5.QY());
                                        if (file.AckQueue.x != null)
                                        {
                                            file.SetBytesDone(file.AckQueue.x.R);
                                            file.SetResumeOffset(file.AckQueue.x.M);
                                            file.SetBytesLimit(file.AckQueue.x.kau);
                                            file.SetSentBytes(file.AckQueue.x.Y);
                                        }
                                        file.AckQueue.j(lowestId);
                                        file.AckQueue.p(5);
                                    }
                                    else if (file.AckQueue.S() == 5)
                                    {
                                        ByteBuffer packet5 = null;
                                        try
                                        {
                                            // Status 1 is tolerated by ReceiveResponse. Status 23
                                            // (0x17) is also accepted, but only when reads were
                                            // requested beyond BytesDone: a buffer built through
                                            // z(0x65) goes to the status branch below, which then
                                            // ends the file.
                                            packet5 = this.ReceiveResponse(0x67, 1, lowestId, "Read remote file");
                                        }
                                        catch (EdiException exception3)
                                        {
                                            if ((this.lastStatusCode == 0x17) && (file.GetTotalSize() > file.GetBytesDone()))
                                            {
                                                packet5 = new ByteBuffer();
                                                packet5.z(0x65);
                                            }
                                            else
                                            {
                                                throw exception3;
                                            }
                                        }
                                        file.AckQueue.j(lowestId);
                                        if (SshSession.GetMessageType(packet5) == 0x67)
                                        {
                                            bool flag3 = false;
                                            byte[] data = packet5.QY();
                                            // With a positive limit, data beyond ExtraBytes is cut
                                            // off and the truncated flag is set, which ends the
                                            // file after this chunk. With a limit of 50000 and
                                            // 40000 already received, a 32768-byte chunk is cut to
                                            // 10000.
                                            if ((file.ExtraBytes > 0) && ((data.Length + file.GetReceivedBytes()) > file.ExtraBytes))
                                            {
                                                data = StringUtil.V(data, 0, (int) (file.ExtraBytes - file.GetReceivedBytes()));
                                                flag3 = true;
                                            }
                                            file.SetStartByte((long) (file.GetStartByte() + data.Length));
                                            // Once StartByte reaches BytesDone, TotalSize is
                                            // pulled back to BytesDone, so the next read asks at
                                            // exactly that offset, and its status-1 reply moves
                                            // the file to stage 6.
                                            if (file.GetStartByte() == file.GetBytesDone())
                                            {
                                                file.SetTotalSize(file.GetBytesDone());
                                            }
                                            file.AddReceivedBytes((long) data.Length);
                                            ByteStream input2 = file.GetPrimaryStream();
                                            if (input2 != null)
                                            {
                                                // In mode 1, when DateFormatter.y is true for
                                                // localEol and serverEol, data is converted from
                                                // serverEol to localEol on the way to the stream;
                                                // otherwise it is written as received.
                                                if ((this.transferMode == 1) && DateFormatter.y(this.localEol, this.serverEol))
                                                {
                                                    DateFormatter.u(input2, data, this.serverEol, this.localEol);
                                                }
                                                else
                                                {
                                                    input2.hY(data);
                                                }
                                            }
                                            // Percent done is StartByte over BytesDone, so 50000
                                            // of 200000 gives 25, and it is -1 while BytesDone is
                                            // 0. The listener can set cancel[0] to stop the file,
                                            // and a truncated chunk arrives with it already true;
                                            // either way the file moves to stage 6.
                                            int num9 = (file.GetBytesDone() != 0L) ? ((int) ((double) file.GetStartByte() / (double) file.GetBytesDone() * 100d)) : -1;
                                            bool[] flag4 = new bool[1];
                                            flag4[0] = flag3;
                                            this.NotifyProgress(1, file.GetDisplayName(), file.GetPath(), file.GetStartByte(), num9, data, flag4);
                                            if (flag4[0])
                                            {
                                                file.AckQueue.p(6);
                                            }
                                        }
                                        else if ((SshSession.GetMessageType(packet5) == 0x65) && ((this.lastStatusCode == 1) || ((this.lastStatusCode == 0x17) && (file.GetTotalSize() > file.GetBytesDone()))))
                                        {
                                            // A status 1, or status 23 after reading past
                                            // BytesDone, also ends the file.
                                            file.AckQueue.p(6);
                                        }
                                    }
                                    else if (file.AckQueue.S() == 7)
                                    {
                                        // Stage 7 fetches the close reply with type 0x67 and
                                        // status 1 allowed. A failure is reported rather than
                                        // thrown and handled like a status reply, so the file
                                        // still reaches stage 10 once AckQueue.l() is 0.
                                        ByteBuffer packet5 = null;
                                        try
                                        {
                                            packet5 = this.ReceiveResponse(0x67, 1, lowestId, "Close file handle");
                                        }
                                        catch (EdiException exception4)
                                        {
                                            this.OnStatusMessage(exception4.G(), EdiException.G(exception4));
                                            packet5 = new ByteBuffer();
                                            packet5.z(0x65);
                                        }
                                        file.AckQueue.j(lowestId);
                                        if ((SshSession.GetMessageType(packet5) == 0x65) && (file.AckQueue.l() == 0))
                                        {
                                            file.AckQueue.p(10);
                                        }
                                    }
                                }
                            }
                            catch (EdiException exception5)
                            {
                                exception2 = exception5;
                            }
                            catch (IOException exception6)
                            {
                                // A local write failure is wrapped as code 0x130 so it goes
                                // through the same per-file error handling.
                                string text2 = "Cannot write LocalFile: " + EdiException.G(exception6);
                                exception2 = new EdiException(0x130, text2);
                            }
                            bool flag5 = false;
                            // A finished or failed file is reset. For a failed status (code
                            // 0x44f), the partial local file named by the display path goes
                            // through FileLocator.u().
                            if ((file.AckQueue.S() == 10) || (exception2 != null))
                            {
                                file.Reset();
                                if ((exception2 != null) && (exception2.G() == 0x44f))
                                {
                                    FileLocator partialFile = new FileLocator(file.GetDisplayName());
                                    partialFile.u();
                                }
                                flag5 = true;
                            }
                            if (exception2 != null)
                            {
                                // In single-file mode the error is thrown and the finally block
                                // cleans up; in batch mode it is reported and the loop goes on
                                // with the other files.
                                if (singleFile)
                                {
                                    throw exception2;
                                }
                                this.NotifyFileError(exception2.G(), exception2.D(), file.GetDisplayName(), file.GetPath());
                            }
                            else if (flag5)
                            {
                                this.NotifyTransferEvent(1, file.GetDisplayName(), file.GetPath());
                                // With preserveFileTime, the local file gets the remote times
                                // captured from the stat reply.
                                if (this.preserveFileTime)
                                {
                                    this.SetLocalFileTimes(file.GetDisplayName(), file.GetResumeOffset(), file.GetBytesLimit(), file.GetSentBytes());
                                }
                            }
                        }
                        // Files that are idle or at stage 10 or 1 are removed in place. The index
                        // advances only when nothing was removed, so no entry is skipped.
                        int k = 0;
                        while (k < list.Count)
                        {
                            TransferState file4 = (TransferState) list[k];
                            if (file4.IsIdle() || (file4.AckQueue.S() == 10) || (file4.AckQueue.S() == 1))
                            {
                                list.RemoveAt(k);
                            }
                            else
                            {
                                k++;
                            }
                        }
                    }
                }
                finally
                {
                    // CloseTransfers runs before CheckInterrupted, so open handles are closed even
                    // when the interrupt then throws.
                    this.CloseTransfers(list);
                    this.CheckInterrupted();
                }
            }
        }

        /// <summary>
        /// Download that waits for each read reply before sending the next. Each pass sends one
        /// read per file at its StartByte, sized to the smaller of maxFileData and the window
        /// space, and handles the reply. Batch mode refills the list through StartQueuedTransfers
        /// after every pass. Single-file mode opens remoteFile at startByte directly and ends when
        /// that file finishes.
        /// </summary>
        private void DownloadSync()
        {
            NodeList list = new NodeList();
            // flag makes errors throw instead of being reported, and it starts true only for a
            // single file. flag2 marks single-file mode and stops queue refills.
            bool flag = false;
            bool flag2 = false;
            lock (this.dxr)
            {
                if (this.transferQueue.Count > 0)
                {
                    this.StartQueuedTransfers(list);
                }
                else
                {
                    flag2 = true;
                    flag = true;
                    TransferState file = this.OpenTransfer(this.remoteFile, this.startByte);
                    file.ExtraBytes = this.transferredDataLimit;
                    try
                    {
                        if (this.downloadStream != null)
                        {
                            file.SetPrimaryStream(this.downloadStream, this.dzd);
                        }
                        else
                        {
                            file.OpenLocalFile(this.localFile, this.overwrite);
                        }
                    }
                    catch (EdiException exception)
                    {
                        try
                        {
                            file.Reset();
                            this.CloseRemoteHandle(file.GetData());
                        }
                        catch (EdiException)
                        {
                        }
                        throw exception;
                    }
                    list.Add(file);
                    this.NotifyFileEvent(1, file.GetDisplayName(), file.GetPath());
                    this.startByte = 0L;
                }
            }
            if (!this.cq())
            {
                string text = "Connection closed unexpectedly.";
                throw new EdiException(0x7d00, text);
            }
            lock (this.dxr)
            {
                try
                {
                    while (true)
                    {
                        bool anyFinished = false;
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (!this.cq())
                            {
                                string text2 = "Connection closed unexpectedly.";
                                throw new EdiException(0x7d00, text2);
                            }
                            // CheckInterrupted runs for every file on every pass, so an interrupt
                            // throws out of the loop and the finally block closes all files.
                            this.CheckInterrupted();
                            this.bk();
                            TransferState file = (TransferState) list[i];
                            if (file.IsIdle())
                            {
                                anyFinished = true;
                                continue;
                            }
                            EdiException exception2 = null;
                            bool flag3 = false;
                            try
                            {
                                ByteBuffer packet = DateFormatter.m(5);
                                packet.TX(file.GetData());
                                packet.Tu(file.GetStartByte());
                                // The read never asks for more than the channel's window space, so
                                // the data reply can always be delivered.
                                if (this.sessionChannel.GetWindowSpace() < this.maxFileData)
                                {
                                    packet.TH(this.sessionChannel.GetWindowSpace());
                                }
                                else
                                {
                                    packet.TH(this.maxFileData);
                                }
                                ByteBuffer packet2 = this.SendRequest(packet, 0x67, 1, "Read remote file");
                                if (SshSession.GetMessageType(packet2) == 0x67)
                                {
                                    bool truncated = false;
                                    bool withinLimit;
                                    byte[] data = packet2.QY();
                                    // ExtraBytes of 0 or less means no limit. Otherwise data past
                                    // the limit is cut: a 32768-byte chunk arriving after 40000 of
                                    // 50000 bytes becomes 10000 bytes and ends the file.
                                    if (file.ExtraBytes <= 0L)
                                    {
                                        withinLimit = true;
                                    }
                                    else
                                    {
                                        withinLimit = (data.Length + file.GetReceivedBytes()) <= file.ExtraBytes;
                                    }
                                    if (!withinLimit)
                                    {
                                        data = StringUtil.V(data, 0, (int) (file.ExtraBytes - file.GetReceivedBytes()));
                                        truncated = true;
                                    }
                                    file.SetStartByte((long) (file.GetStartByte() + data.Length));
                                    file.AddReceivedBytes((long) data.Length);
                                    ByteStream input3 = file.GetPrimaryStream();
                                    if (input3 != null)
                                    {
                                        if ((this.transferMode == 1) && DateFormatter.y(this.localEol, this.serverEol))
                                        {
                                            DateFormatter.u(input3, data, this.serverEol, this.localEol);
                                        }
                                        else
                                        {
                                            input3.hY(data);
                                        }
                                    }
                                    int num5 = (file.GetBytesDone() == 0L) ? -1 : ((int) ((double) file.GetStartByte() / (double) file.GetBytesDone() * 100d));
                                    bool[] flag6 = new bool[1];
                                    flag6[0] = truncated;
                                    this.NotifyProgress(1, file.GetDisplayName(), file.GetPath(), file.GetStartByte(), num5, data, flag6);
                                    flag3 = flag6[0];
                                }
                                else if (SshSession.GetMessageType(packet2) == 0x65)
                                {
                                    // Status 1 ends the file; a status-0 reply leaves it running
                                    // for another read.
                                    flag3 = this.lastStatusCode == 1;
                                }
                            }
                            catch (EdiException exception3)
                            {
                                exception2 = exception3;
                            }
                            catch (IOException exception)
                            {
                                string text2 = "Cannot write LocalFile: " + EdiException.G(exception);
                                exception2 = new EdiException(0x130, text2);
                            }
                            if (flag3 || (exception2 != null))
                            {
                                anyFinished = true;
                                file.Reset();
                                // The handle is closed unless the error has code 0xc9. A close
                                // failure becomes the file's error when there was none, and is
                                // reported separately otherwise.
                                if ((exception2 == null) || (exception2.G() != 0xc9))
                                {
                                    try
                                    {
                                        this.CloseRemoteHandle(file.GetData());
                                    }
                                    catch (EdiException exception4)
                                    {
                                        if (exception2 == null)
                                        {
                                            exception2 = exception4;
                                        }
                                        else
                                        {
                                            this.NotifyFileError(exception4.G(), "Failed to close remote file: " + exception4.D(), file.GetDisplayName(), file.GetPath());
                                        }
                                    }
                                }
                            }
                            if (exception2 != null)
                            {
                                if (flag)
                                {
                                    throw exception2;
                                }
                                this.NotifyFileError(exception2.G(), exception2.D(), file.GetDisplayName(), file.GetPath());
                            }
                            else if (flag3)
                            {
                                this.NotifyTransferEvent(1, file.GetDisplayName(), file.GetPath());
                                if (this.preserveFileTime)
                                {
                                    this.SetLocalFileTimes(file.GetDisplayName(), file.GetResumeOffset(), file.GetBytesLimit(), file.GetSentBytes());
                                }
                            }
                        }
                        int j = 0;
                        // Removal runs only in passes where some file finished or was found idle,
                        // and it keeps the index when an entry is removed.
                        while (anyFinished && (j < list.Count))
                        {
                            TransferState file2 = (TransferState) list[j];
                            if (file2.IsIdle())
                            {
                                list.RemoveAt(j);
                            }
                            else
                            {
                                j++;
                            }
                        }
                        // In batch mode OnTimerTick(0) runs and the list is refilled after every
                        // pass; the loop ends when the list is empty.
                        if (!flag2)
                        {
                            this.OnTimerTick(0);
                            this.StartQueuedTransfers(list);
                        }
                        if (list.Count <= 0)
                        {
                            break;
                        }
                        // Once more than one file is active, errors are reported per file instead
                        // of thrown.
                        if (flag && (list.Count > 1))
                        {
                            flag = false;
                        }
                    }
                }
                finally
                {
                    this.CloseTransfers(list);
                }
            }
        }

        /// <summary>
        /// Pipelined upload of localFile or uploadStream to remoteFile, or of the queued pairs. It
        /// uses DownloadAsync's stage numbers plus 8, which sends set-times and waits at 9. Action
        /// 4 starts files at stage 3 (open), and action 5 at 0 so the remote attributes are fetched
        /// first. At stage 5 each turn reads up to maxFileData from the file's secondary stream and
        /// sends one write without waiting. Replies are matched by lowest outstanding id as in
        /// DownloadAsync.
        /// </summary>
        private void UploadAsync()
        {
            NodeList list = new NodeList();
            bool singleFile = false;
            bool singleMode = false;
            TransferState file;
            long[] length;
            lock (this.dxr)
            {
                this.Ef();
                if (this.transferQueue.Count == 0)
                {
                    // singleFile makes errors throw, and singleMode makes a failed open throw
                    // instead of being reported.
                    singleFile = true;
                    singleMode = true;
                    length = new long[1];
                    ByteStream bufferedInputStream = null;
                    try
                    {
                        // Without an uploadStream, the local file is prepared from startByte. A
                        // failure closes what was opened and rethrows before any remote request.
                        if (this.uploadStream == null)
                        {
                            bufferedInputStream = TransferState.PrepareUpload(this.localFile, length, this.startByte);
                        }
                    }
                    catch (EdiException exception)
                    {
                        if (bufferedInputStream != null)
                        {
                            try
                            {
                                bufferedInputStream.ZL();
                            }
                            catch (IOException)
                            {
                            }
                        }
                        throw exception;
                    }
                    file = new TransferState(this.remoteFile, null);
                    file.ExtraBytes = this.transferredDataLimit;
                    file.SetStartByte(this.startByte);
                    file.SetDisplayName(this.localFile);
                    file.SetPath(this.remoteFile);
                    file.AckQueue.H(this.maxOutstandingPackets);
                    if (this.currentAction == 4)
                    {
                        file.AckQueue.p(3);
                    }
                    else if (this.currentAction == 5)
                    {
                        file.AckQueue.p(0);
                    }
                    try
                    {
                        if (this.uploadStream != null)
                        {
                            try
                            {
                                // A supplied stream is advanced past startByte; if that fails it
                                // is reported with code 0x131 and the upload continues.
                                if (this.startByte > 0L)
                                {
                                    this.uploadStream.cZ(this.startByte);
                                }
                            }
                            catch (IOException)
                            {
                                this.OnStatusMessage(0x131,
                                    "Failed to skip '" + this.startByte +
                                    "' bytes for upload stream.");
                            }
                            file.BeginStream("", this.uploadStream, this.dzd);
                            try
                            {
                                // BytesDone is the total used for percentages. From a supplied
                                // stream it is Zs() plus startByte for action 4. From a file it is
                                // length[0], less startByte for action 5. For action 4,
                                // PendingBytes also starts at startByte, so a resumed upload
                                // counts the skipped prefix as already sent.
                                file.SetBytesDone(
                                    (this.uploadStream.Zs() +
                                     ((this.currentAction == 4)
                                          ? this.startByte
                                          : 0L)));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            file.BeginStream(this.localFile, bufferedInputStream,
                                true);
                            file.SetBytesDone(length[0] -
                                   ((this.currentAction == 4)
                                        ? 0L
                                        : this.startByte));
                        }
                        if (this.currentAction == 4)
                        {
                            file.AddPendingBytes(this.startByte);
                        }
                    }
                    catch (EdiException exception)
                    {
                        try
                        {
                            file.Reset();
                            this.CloseRemoteHandle(file.GetData());
                        }
                        catch (EdiException)
                        {
                        }
                        throw exception;
                    }
                    list.Add(file);
                    this.NotifyFileEvent(0, file.GetDisplayName(), file.GetPath());
                }
            }
            if (!this.cq())
            {
                string text = "Connection closed unexpectedly.";
                throw new EdiException(0x7d00, text);
            }
            // One chunk buffer is reused for every read. lastData keeps a copy of what the last
            // write sent, so the progress callback can receive it when the reply arrives.
            byte[] buffer = new byte[this.maxFileData];
            byte[] lastData = null;
            EdiException exception4 = null;
            lock (this.dxr)
            {
                try
                {
                    while ((this.transferQueue.Count > 0) || (list.Count > 0))
                    {
                        if (this.transferQueue.Count > 0)
                        {
                            if (this.interrupted && (list.Count == 0))
                            {
                                break;
                            }
                            while ((!this.interrupted && (this.transferQueue.Count >= 2)) &&
                                   (list.Count < this.simultaneousTransferLimit))
                            {
                                if (!this.cq())
                                {
                                    string text2 = "Connection closed unexpectedly.";
                                    throw new EdiException(0x7d00, text2);
                                }
                                string path = (string) this.transferQueue[0];
                                string srcFile = (string) this.transferQueue[1];

                                this.transferQueue.RemoveAt(0);
                                this.transferQueue.RemoveAt(0);
                                try
                                {
                                    file = new TransferState(path, null);
                                    file.SetDisplayName(srcFile);
                                    file.SetPath(path);
                                    file.AckQueue.H(this.maxOutstandingPackets);
                                    if (this.currentAction == 4)
                                    {
                                        file.AckQueue.p(3);
                                    }
                                    else if (this.currentAction == 5)
                                    {
                                        file.AckQueue.p(0);
                                    }
                                    length = new long[1];
                                    ByteStream input5 = null;
                                    try
                                    {
                                        input5 = TransferState.PrepareUpload(srcFile, length, 0L);
                                        file.BeginStream(srcFile, input5, true);
                                        file.SetBytesDone(length[0]);
                                        this.NotifyFileEvent(0, file.GetDisplayName(), file.GetPath());
                                    }
                                    catch (EdiException exception)
                                    {
                                        if (input5 != null)
                                        {
                                            try
                                            {
                                                input5.ZL();
                                            }
                                            catch (IOException)
                                            {
                                            }
                                        }
                                        throw exception;
                                    }
                                    if (file != null)
                                    {
                                        list.Add(file);
                                    }
                                }
                                catch (EdiException exception)
                                {
                                    this.NotifyFileError(exception.G(), exception.D(), srcFile, path);
                                }
                            }
                        }
                        for (int num = 0; num < list.Count; num++)
                        {
                            if (!this.cq())
                            {
                                string text4 = "Connection closed unexpectedly.";
                                throw new EdiException(0x7d00, text4);
                            }
                            file = (TransferState) list[num];
                            if (file.IsIdle())
                            {
                                file.AckQueue.p(1);
                                continue;
                            }
                            if (this.interrupted && !file.AckQueue.C())
                            {
                                if ((3 < file.AckQueue.S()) && (file.AckQueue.S() < 6))
                                {
                                    file.AckQueue.p(6);
                                }
                                else if (file.AckQueue.S() <= 3)
                                {
                                    file.AckQueue.p(10);
                                }
                            }
                            // An upload at stage 0 moves straight to 3, so only an append sends
                            // the stat for its resolved path and waits at 2.
                            if ((file.AckQueue.S() == 0) && !file.AckQueue.C())
                            {
                                if (this.currentAction != 5)
                                {
                                    file.AckQueue.p(3);
                                    continue;
                                }
                                if (file.GetPath().Length == 0)
                                {
                                    string text5 = "You must set RemoteFile before attempting a download or upload.";
                                    throw new EdiException(0x453, text5);
                                }
                                string text6 = file.GetPath();
                                if (!text6.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                                {
                                    text6 = DateFormatter.y(this.allowBackslashInName, this.remotePath, file.GetPath());
                                }
                                ByteBuffer packet = DateFormatter.m(0x11);
                                packet.bf(text6, this.Es());
                                if (this.NegotiatedProtocolVersion >= 4)
                                {
                                    packet.TH(0xffff);
                                }
                                this.WritePacket(packet);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(2);
                            }
                            else if ((file.AckQueue.S() == 3) && !file.AckQueue.C())
                            {
                                if (file.GetPath().Length == 0)
                                {
                                    string text6 = "You must set RemoteFile before attempting a download or upload.";
                                    throw new EdiException(0x453, text6);
                                }
                                // The open carries this.startByte, which the first handle reply
                                // zeroes, so files opened before that reply carry the caller's
                                // start offset and later ones carry 0.
                                ByteBuffer packet2 = DateFormatter.k(this.remotePath, file.GetPath(), this.currentAction, this.startByte, this.NegotiatedProtocolVersion, this.transferMode, this.overwrite, this.allowBackslashInName, EmptyBytes.dxj, this.Es());
                                this.WritePacket(packet2);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(4);
                            }
                            else if ((file.AckQueue.S() == 5) && !file.AckQueue.C())
                            {
                                // For realTimeUpload, a listener built from realTimeUploadAgeLimit
                                // is attached on the first visit and renewed after every
                                // acknowledged write.
                                if (this.realTimeUpload && (file.GetListener() == null))
                                {
                                    file.SetListener(new MessageOriginator().a(this.realTimeUploadAgeLimit));
                                }
                                try
                                {
                                    // A positive read produces a write at StartByte. In mode 1,
                                    // when DateFormatter.y is true for the line endings, the chunk
                                    // is converted first and BytesDone grows by the change in
                                    // size, so percentages use the converted total: 1000 bytes
                                    // converted to 1020 add 20.
                                    int num14 = file.GetSecondaryStream().MU(buffer, 0, buffer.Length);
                                    if (num14 > 0)
                                    {
                                        ByteBuffer packetWrite = DateFormatter.m(6);
                                        packetWrite.TX(file.GetData());
                                        packetWrite.Tu(file.GetStartByte());
                                        if ((this.transferMode == 1) && DateFormatter.y(this.localEol, this.serverEol))
                                        {
                                            int num11 = num14;
                                            lastData = DateFormatter.F(buffer, this.localEol, this.serverEol, num14);
                                            num14 = lastData.Length;
                                            packetWrite.X(lastData, 0, num14);
                                            if (!this.realTimeUpload)
                                            {
                                                file.SetBytesDone(file.GetBytesDone() + (num14 - num11));
                                            }
                                        }
                                        else
                                        {
                                            packetWrite.X(buffer, 0, num14);
                                            lastData = new byte[num14];
                                            ArrayUtil.xL(buffer, 0, lastData, 0, num14);
                                        }
                                        this.WritePacket(packetWrite);
                                        file.AckQueue.k(this.requestId);
                                        // StartByte and PendingBytes advance by the bytes actually
                                        // sent, after any conversion.
                                        file.SetStartByte(file.GetStartByte() + num14);
                                        file.AddPendingBytes(num14);
                                    }
                                    else
                                    {
                                        // A read of 0 or less means the source has nothing more
                                        // for now. In real-time mode the file waits while its
                                        // listener reports a positive value. Otherwise, once
                                        // AckQueue.l() is 0, the file moves to 8 when
                                        // preserveFileTime is set and no interrupt came, or to 6
                                        // to close.
                                        if (this.realTimeUpload && (file.GetListener().C(MessageOriginator.i()) > 0))
                                        {
                                            continue;
                                        }
                                        if (file.AckQueue.l() == 0)
                                        {
                                            file.AckQueue.p((this.preserveFileTime && !this.interrupted) ? 8 : 6);
                                        }
                                    }
                                }
                                catch (EdiException exception5)
                                {
                                    exception4 = exception5;
                                }
                                catch (IOException exception6)
                                {
                                    string text2 = "Cannot read LocalFile: " + EdiException.G(exception6);
                                    exception4 = new EdiException(0x131, text2);
                                }
                            }
                            else if ((file.AckQueue.S() == 6) && !file.AckQueue.C())
                            {
                                // Stage 6 sends close and waits at 7. Stage 8 sends the request
                                // from BuildSetTimesPacket and waits at 9.
                                ByteBuffer packet3 = DateFormatter.m(4);
                                packet3.TX(file.GetData());
                                this.WritePacket(packet3);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(7);
                            }
                            else if ((file.AckQueue.S() == 8) && !file.AckQueue.C())
                            {
                                ByteBuffer packet5 = this.BuildSetTimesPacket(file);
                                this.WritePacket(packet5);
                                file.AckQueue.k(this.requestId);
                                file.AckQueue.p(9);
                            }
                            this.EP();
                            try
                            {
                                if (this.incomingPackets.Count > 0)
                                {
                                    int lowestId = this.requestId;
                                    for (int k = 0; k < list.Count; k++)
                                    {
                                        TransferState file7 = (TransferState) list[k];
                                        if ((file7.AckQueue.l() > 0) && (file7.AckQueue.G() < lowestId))
                                        {
                                            file = file7;
                                            lowestId = file7.AckQueue.G();
                                        }
                                    }
                                    if (((ByteBuffer) this.incomingPackets[0]).H(1) > lowestId)
                                    {
                                        continue;
                                    }
                                    // Stage 2 ignores a failed stat, leaving AckQueue.x unset, so
                                    // the open goes ahead and an append keeps the StartByte it
                                    // already has.
                                    if (file.AckQueue.S() == 2)
                                    {
                                        try
                                        {
                                            ByteBuffer packet5 = this.ReceiveResponse(0x69, 0, lowestId, "Get file properties");
                                            file.AckQueue.x = new ChannelEventSink(packet5, this.NegotiatedProtocolVersion);
                                        }
                                        catch (EdiException)
                                        {
                                        }
                                        file.AckQueue.j(lowestId);
                                        file.AckQueue.p(3);
                                    }
                                    else if (file.AckQueue.S() == 4)
                                    {
                                        ByteBuffer packet5 = null;
                                        // Stage 4: in single mode a failed open throws. In batch
                                        // mode the source stream is closed, the file jumps to 10,
                                        // and the error is reported.
                                        if (singleMode)
                                        {
                                            packet5 = this.ReceiveResponse(0x66, 0, lowestId, "Open remote file");
                                        }
                                        else
                                        {
                                            try
                                            {
                                                packet5 = this.ReceiveResponse(0x66, 0, lowestId, "Open remote file");
                                            }
                                            catch (EdiException exception9)
                                            {
                                                if (file.GetSecondaryStream() != null)
                                                {
                                                    try
                                                    {
                                                        file.GetSecondaryStream().ZL();
                                                    }
                                                    catch (IOException)
                                                    {
                                                    }
                                                }
                                                file.AckQueue.j(lowestId);
                                                file.AckQueue.p(10);
                                                this.NotifyFileError(exception9.G(), exception9.D(), file.GetDisplayName(), file.GetPath());
                                                continue;
                                            }
                                        }
                                        // The handle is stored only when no earlier error is
                                        // pending, and an append then starts from the stat reply's
                                        // R value. this.startByte is zeroed here whether or not
                                        // the open succeeded.
                                        if (exception4 == null)
                                        {
                                            file.SetData(packet5.QY());
                                            if ((this.currentAction == 5) && (file.AckQueue.x != null))
                                            {
                                                file.SetStartByte(file.AckQueue.x.R);
                                            }
                                            file.AckQueue.p(5);
                                        }
                                        this.startByte = 0L;
                                        file.AckQueue.j(lowestId);
                                    }
                                    else if (file.AckQueue.S() == 5)
                                    {
                                        // Stage 5: a failed write status (code 0x44f) while other
                                        // writes are still outstanding passes AckQueue.l() to
                                        // AckQueue.H and moves on. Otherwise the error goes to the
                                        // per-file handling.
                                        try
                                        {
                                            this.ReceiveResponse(0x65, 0, lowestId, "Write remote file");
                                        }
                                        catch (EdiException exception11)
                                        {
                                            if (exception11.G() == 0x44f)
                                            {
                                                file.AckQueue.j(lowestId);
                                                if (file.AckQueue.l() > 0)
                                                {
                                                    file.AckQueue.H(file.AckQueue.l());
                                                    continue;
                                                }
                                            }
                                            throw exception11;
                                        }
                                        file.AckQueue.j(lowestId);
                                        // Percent done is PendingBytes over BytesDone, so 75000 of
                                        // 300000 gives 25; it is -1 when the total is unknown or
                                        // realTimeUpload is on. Setting cancel[0] stops sending
                                        // and moves to 8 or 6.
                                        int num18 = ((file.GetBytesDone() != 0L) && !this.realTimeUpload) ? ((int) ((double) file.GetPendingBytes() / (double) file.GetBytesDone() * 100d)) : -1;
                                        bool[] flag10 = new bool[1];
                                        this.NotifyProgress(0, file.GetDisplayName(), file.GetPath(), file.GetPendingBytes(), num18, lastData, flag10);
                                        if (flag10[0])
                                        {
                                            file.AckQueue.p((this.preserveFileTime && !this.interrupted) ? 8 : 6);
                                        }
                                        if (this.realTimeUpload)
                                        {
                                            file.SetListener(new MessageOriginator().a(this.realTimeUploadAgeLimit));
                                        }
                                    }
                                    else if (file.AckQueue.S() == 7)
                                    {
                                        // Stage 7: once the close reply arrives and nothing is
                                        // outstanding, the file reaches 10.
                                        ByteBuffer packet5 = this.ReceiveResponse(0x67, 1, lowestId, "Close file handle");
                                        file.AckQueue.j(lowestId);
                                        if ((SshSession.GetMessageType(packet5) == 0x65) && (file.AckQueue.l() == 0))
                                        {
                                            file.AckQueue.p(10);
                                        }
                                    }
                                    else if (file.AckQueue.S() == 9)
                                    {
                                        try
                                        {
                                            this.ReceiveResponse(0x65, 0, lowestId, "Set file properties");
                                        }
                                        catch (EdiException timesError)
                                        {
                                            // Failing to set the file times does not fail the upload.
                                            this.OnStatusMessage(0x44c, "Failed to set remote file times. (" +
                                                  EdiException.G(timesError) + ")");
                                        }
                                        file.AckQueue.j(lowestId);
                                        if (file.AckQueue.l() == 0)
                                        {
                                            // The remote file is closed once its times are set.
                                            file.AckQueue.p(6);
                                        }
                                    }
                                }
                            }
                            catch (EdiException exception12)
                            {
                                exception4 = exception12;
                            }
                            // Finished or failed files are reset. Errors throw in single-file mode
                            // and are reported otherwise, after which exception4 is cleared so the
                            // next file starts clean.
                            bool flag12 = false;
                            if ((file.AckQueue.S() == 10) || (exception4 != null))
                            {
                                file.Reset();
                                flag12 = true;
                            }
                            if (exception4 != null)
                            {
                                if (singleFile)
                                {
                                    throw exception4;
                                }
                                this.NotifyFileError(exception4.G(), exception4.D(), file.GetDisplayName(), file.GetPath());
                                exception4 = null;
                            }
                            else if (flag12)
                            {
                                this.NotifyTransferEvent(0, file.GetDisplayName(), file.GetPath());
                            }
                        }
                        // Same in-place removal as in DownloadAsync.
                        int j = 0;
                        while (j < list.Count)
                        {
                            TransferState file3 = (TransferState) list[j];
                            if (file3.IsIdle() || (file3.AckQueue.S() == 10) || (file3.AckQueue.S() == 1))
                            {
                                list.RemoveAt(j);
                            }
                            else
                            {
                                j++;
                            }
                        }
                    }
                }
                finally
                {
                    // CloseTransfers runs before CheckInterrupted, so handles are closed even when
                    // the interrupt then throws.
                    this.CloseTransfers(list);
                    this.CheckInterrupted();
                }
            }
        }

        /// <summary>
        /// Upload that reads one chunk per file per pass. In single-file mode writes are pipelined:
        /// each id goes into pendingIds, replies are drained whenever incomingPackets is not empty,
        /// and OnTimerTick(0) runs while more than 200 are outstanding. In batch mode, used when
        /// transferQueue is not empty, each write waits for its reply through SendRequest, and the
        /// list is refilled after every pass.
        /// </summary>
        private void UploadSync()
        {
            NodeList list = new NodeList();
            bool flag = false;
            NodeList pendingIds = null;
            lock (this.dxr)
            {
                this.Ef();
                if (this.transferQueue.Count > 0)
                {
                    this.StartQueuedTransfers(list);
                }
                else
                {
                    pendingIds = new NodeList();
                    flag = true;
                    long[] length = new long[1];
                    ByteStream bufferedInputStream = null;
                    try
                    {
                        if (this.uploadStream == null)
                        {
                            bufferedInputStream = TransferState.PrepareUpload(this.localFile, length, this.startByte);
                        }
                    }
                    catch (EdiException exception2)
                    {
                        if (bufferedInputStream != null)
                        {
                            try
                            {
                                bufferedInputStream.ZL();
                            }
                            catch (IOException)
                            {
                            }
                        }
                        throw exception2;
                    }
                    TransferState file = null;
                    try
                    {
                        // A failed remote open closes the prepared local stream, and also the
                        // supplied uploadStream when dzd is true, before rethrowing.
                        file = this.OpenTransfer(this.remoteFile, this.startByte);
                    }
                    catch (EdiException exception2)
                    {
                        if (bufferedInputStream != null)
                        {
                            try
                            {
                                bufferedInputStream.ZL();
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if ((this.uploadStream != null) && this.dzd)
                        {
                            try
                            {
                                this.uploadStream.ZL();
                            }
                            catch (IOException)
                            {
                            }
                        }
                        throw exception2;
                    }
                    try
                    {
                        if (this.uploadStream != null)
                        {
                            try
                            {
                                if (this.startByte > 0L)
                                {
                                    this.uploadStream.cZ(this.startByte);
                                }
                            }
                            catch (IOException)
                            {
                                this.OnStatusMessage(0x131,
                                    "Failed to skip '" + this.startByte +
                                    "' bytes for upload stream.");
                            }
                            file.BeginStream("", this.uploadStream, this.dzd);
                            try
                            {
                                file.SetBytesDone(
                                    (this.uploadStream.Zs() +
                                     ((this.currentAction == 4)
                                          ? this.startByte
                                          : 0L)));
                            }
                            catch (IOException)
                            {
                            }
                        }
                        else
                        {
                            file.BeginStream(this.localFile, bufferedInputStream,
                                true);
                            // BytesDone and PendingBytes are set as in UploadAsync, so a resumed
                            // action 4 counts the skipped prefix as already sent.
                            file.SetBytesDone(length[0] -
                                   ((this.currentAction == 4)
                                        ? 0L
                                        : this.startByte));
                        }
                        if (this.currentAction == 4)
                        {
                            file.AddPendingBytes(this.startByte);
                        }
                    }
                    catch (EdiException exception2)
                    {
                        try
                        {
                            file.Reset();
                            this.CloseRemoteHandle(file.GetData());
                        }
                        catch (EdiException)
                        {
                        }
                        throw exception2;
                    }
                    list.Add(file);
                    this.NotifyFileEvent(0, file.GetDisplayName(), file.GetPath());
                    this.startByte = 0L;
                }
            }
            if (!this.cq())
            {
                string text = "Connection closed unexpectedly.";
                throw new EdiException(0x7d00, text);
            }
            lock (this.dxr)
            {
                try
                {
                    byte[] buffer = new byte[this.maxFileData];
                    while (true)
                    {
                        bool anyFinished = false;
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (!this.cq())
                            {
                                string text4 = "Connection closed unexpectedly.";
                                throw new EdiException(0x7d00, text4);
                            }
                            this.CheckInterrupted();
                            this.bk();
                            TransferState file = (TransferState) list[j];
                            if (file.IsIdle())
                            {
                                anyFinished = true;
                                continue;
                            }
                            if (this.realTimeUpload && (file.GetListener() == null))
                            {
                                file.SetListener(new MessageOriginator().a(this.realTimeUploadAgeLimit));
                            }
                            EdiException exception4 = null;
                            bool flag3 = false;
                            byte[] sourceArray = null;
                            try
                            {
                                int bytesRead = file.GetSecondaryStream().MU(buffer, 0, buffer.Length);
                                if (bytesRead <= 0)
                                {
                                    // A read of 0 or less ends the file, except in real-time mode
                                    // while the listener reports a positive value; then the file
                                    // is simply visited again on the next pass.
                                    if (this.realTimeUpload && (file.GetListener().C(MessageOriginator.i()) > 0))
                                    {
                                        continue;
                                    }
                                    flag3 = true;
                                }
                                if (!flag3)
                                {
                                    ByteBuffer packet = DateFormatter.m(6);
                                    packet.TX(file.GetData());
                                    packet.Tu(file.GetStartByte());
                                    if ((this.transferMode == 1) && DateFormatter.y(this.localEol, this.serverEol))
                                    {
                                        int num7 = bytesRead;
                                        sourceArray = DateFormatter.F(buffer, this.localEol, this.serverEol, bytesRead);
                                        bytesRead = sourceArray.Length;
                                        packet.X(sourceArray, 0, bytesRead);
                                        if (!this.realTimeUpload)
                                        {
                                            file.SetBytesDone(file.GetBytesDone() + (bytesRead - num7));
                                        }
                                    }
                                    else
                                    {
                                        packet.X(buffer, 0, bytesRead);
                                        sourceArray = new byte[bytesRead];
                                        ArrayUtil.xL(buffer, 0, sourceArray, 0, bytesRead);
                                    }
                                    // lastStatusCode is cleared before each write, so a status
                                    // from an earlier reply is not taken for this one.
                                    this.lastStatusCode = 0;
                                    if (pendingIds != null)
                                    {
                                        this.WritePacket(packet);
                                        pendingIds.Add(this.requestId);
                                        if (pendingIds.CurrentCount() > 200)
                                        {
                                            this.OnTimerTick(0);
                                        }
                                        // Replies are taken in order from the front of pendingIds,
                                        // matching ReceiveResponse's oldest-first rule. Only the
                                        // first write error is kept, and every id is removed
                                        // whether its reply passed or failed.
                                        while (this.incomingPackets.Count > 0)
                                        {
                                            try
                                            {
                                                this.ReceiveResponse(0x65, 0, (int) pendingIds[0], "Write remote file");
                                            }
                                            catch (EdiException exception7)
                                            {
                                                if (exception4 == null)
                                                {
                                                    exception4 = exception7;
                                                }
                                            }
                                            finally
                                            {
                                                pendingIds.RemoveAt(0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.SendRequest(packet, 0x65, 0, "Write remote file");
                                    }
                                    file.SetStartByte(file.GetStartByte() + bytesRead);
                                    file.AddPendingBytes(bytesRead);
                                    // Percent done is PendingBytes over BytesDone, and -1 when the
                                    // total is unknown or in real-time mode. Setting cancel[0]
                                    // ends the file just like the end of the source.
                                    int k = ((file.GetBytesDone() != 0L) && !this.realTimeUpload)
                                        ? ((int) ((double) file.GetPendingBytes() / (double) file.GetBytesDone() * 100d))
                                        : -1;
                                    bool[] flag5 = new bool[1];
                                    this.NotifyProgress(0, file.GetDisplayName(), file.GetPath(), file.GetPendingBytes(), k, sourceArray, flag5);
                                    flag3 = flag5[0];
                                    if (this.realTimeUpload)
                                    {
                                        file.SetListener(new MessageOriginator().a(this.realTimeUploadAgeLimit));
                                    }
                                }
                            }
                            catch (EdiException exception5)
                            {
                                exception4 = exception5;
                            }
                            catch (IOException exception6)
                            {
                                string text2 = ("Cannot read LocalFile: " + EdiException.G(exception6));
                                exception4 = new EdiException(0x131, text2);
                            }
                            ByteBuffer setTimesPacket = null;
                            // On finish or error, the set-times request is built before Reset so
                            // it is made from the file's state before the reset. The remaining
                            // write replies are then drained. Set-times is sent only when no error
                            // occurred, and its failure is only reported. Finally the handle is
                            // closed. Setting pendingIds to null switches later passes to batch
                            // refills.
                            if (flag3 || (exception4 != null))
                            {
                                anyFinished = true;
                                if ((exception4 == null) && flag3 && this.preserveFileTime)
                                {
                                    setTimesPacket = this.BuildSetTimesPacket(file);
                                }
                                file.Reset();
                                try
                                {
                                    while ((pendingIds != null) && (pendingIds.Count > 0))
                                    {
                                        try
                                        {
                                            this.ReceiveResponse(0x65, 0, (int) pendingIds[0], "Write remote file");
                                        }
                                        catch (EdiException exception8)
                                        {
                                            if (exception4 == null)
                                            {
                                                exception4 = exception8;
                                            }
                                        }
                                        finally
                                        {
                                            pendingIds.RemoveAt(0);
                                        }
                                    }
                                    pendingIds = null;
                                    if ((setTimesPacket != null) && (exception4 == null))
                                    {
                                        try
                                        {
                                            this.SendRequest(setTimesPacket, 0x65, 0, "Set file properties");
                                        }
                                        catch (Exception exception10)
                                        {
                                            this.OnStatusMessage(0x44c, "Failed to set remote file times. (" +
                                                  EdiException.G(exception10) + ")");
                                        }
                                    }
                                    this.CloseRemoteHandle(file.GetData());
                                }
                                catch (EdiException exception9)
                                {
                                    exception4 = exception9;
                                }
                            }
                            if (exception4 != null)
                            {
                                if (flag)
                                {
                                    throw exception4;
                                }
                                this.NotifyFileError(exception4.G(), exception4.D(), file.GetDisplayName(), file.GetPath());
                            }
                            else if (flag3)
                            {
                                this.NotifyTransferEvent(0, file.GetDisplayName(), file.GetPath());
                            }
                        }
                        // Removal runs only in passes where some file finished or was found idle.
                        int position = 0;
                        while (anyFinished && (position < list.Count))
                        {
                            TransferState file2 = (TransferState) list[position];
                            if (file2.IsIdle())
                            {
                                list.RemoveAt(position);
                            }
                            else
                            {
                                position++;
                            }
                        }
                        if (pendingIds == null)
                        {
                            this.OnTimerTick(0);
                            this.StartQueuedTransfers(list);
                        }
                        if (list.Count <= 0)
                        {
                            break;
                        }
                        // Errors stop being thrown once more than one file is in the list.
                        flag = flag && !(list.Count > 1);
                    }
                }
                finally
                {
                    this.CloseTransfers(list);
                }
            }
        }

        /// <summary>
        /// Builds a request that copies the local file's times to the remote file. Version 4 and
        /// later use a handle-based request (type 10) with the open handle. Older versions use a
        /// path-based one (type 9), passing remotePath and the transfer's path through
        /// DateFormatter.y. The flag value 0x38 and three values from a FileLocator on the local
        /// display path are written through ChannelEventSink.t. Failures are reported with code
        /// 0x44c, not thrown.
        /// </summary>
        private ByteBuffer BuildSetTimesPacket(TransferState transfer)
        {
            ByteBuffer packet = null;
            try
            {
                if (this.NegotiatedProtocolVersion >= 4)
                {
                    packet = DateFormatter.m(10);
                    packet.TX(transfer.GetData());
                }
                else
                {
                    string text = DateFormatter.y(this.allowBackslashInName, this.remotePath, transfer.GetPath());
                    packet = DateFormatter.m(9);
                    packet.bf(text, this.Es());
                }
                ChannelEventSink attributes = new ChannelEventSink();
                FileLocator localInfo = new FileLocator(transfer.GetDisplayName());
                attributes.y(0x38);
                attributes.G(localInfo.C());
                attributes.e(localInfo.w());
                attributes.C(localInfo.r());
                attributes.t(packet, this.NegotiatedProtocolVersion);
            }
            catch (Exception exception)
            {
                this.OnStatusMessage(0x44c, "Failed to set remote file times. (" +
                      EdiException.G(exception) + ")");
            }
            ByteBuffer packet3 = packet;
            return packet3;
        }

        /// <summary>
        /// Throws "Interrupted." (code 0x12d) when the flag is set. When checkInterrupt is false it
        /// does nothing at all, so only the async loops' own tests of interrupted still react to
        /// WaitUntilIdle.
        /// </summary>
        private void CheckInterrupted()
        {
            if (this.checkInterrupt)
            {
                lock (this.dxr)
                {
                    CollectionUtil.V(this.dxr, 0);
                    if (this.interrupted)
                    {
                        throw new EdiException(0x12d, "Interrupted.");
                    }
                }
            }
        }

        /// <summary>
        /// Adds "/" to a path before a realpath request, unless normalizeRemotePath is false,
        /// StringUtil.Gp holds for the path, or it already ends with "/", "." or "..". "/home/u"
        /// becomes "/home/u/", while "/home/u/", "/home/.." and "." stay unchanged.
        /// </summary>
        private string AppendTrailingSlash(string path)
        {
            string text = (StringUtil.Gp(path) || !this.normalizeRemotePath
                           || path.EndsWith("/", StringComparison.Ordinal)
                           || path.EndsWith(".", StringComparison.Ordinal)
                           || path.EndsWith("..", StringComparison.Ordinal))
                              ? path
                              : (path + "/");
            return text;
        }

        /// <summary>
        /// Sends a realpath request (type 16) and returns the first name in the reply, adding
        /// AlgorithmNames.kce when it is missing. Status 2 is tolerated by SendRequest and turned
        /// into "path does not exist" with code 0x452; other failures throw from SendRequest.
        /// </summary>
        private string CanonicalizePath(string path)
        {
            ByteBuffer packet = DateFormatter.m(0x10);
            packet.bf(path, this.Es());
            if ((this.realPathControlFlag == 2) || (this.realPathControlFlag == 3))
            {
                packet.z((byte) this.realPathControlFlag);
            }
            ByteBuffer packet2 = this.SendRequest(packet, 0x68, 2, "Canonicalize path");
            if (this.lastStatusCode == 2)
            {
                string text2 = "Cannot resolve path \"" + path + "\": path does not exist.";
                throw new EdiException(0x452, text2);
            }
            packet2.k();
            path = packet2.Tj(this.Es());
            if (!path.EndsWith(AlgorithmNames.kce, StringComparison.Ordinal))
            {
                path = path + AlgorithmNames.kce;
            }
            string text3 = path;
            return text3;
        }

        /// <summary>
        /// Sends a stat request for the path, resolved against remotePath unless it has the
        /// DateFormatter.u prefix. It returns false for a status-2 reply and true for an attributes
        /// reply or a status-0 reply; other statuses throw. When cq() is false it sends nothing and
        /// returns false. Version 4 and later add the zero value the request expects.
        /// </summary>
        public bool IsDirectoryPath(string path)
        {
            if (this.cq())
            {
                if (!path.StartsWith(DateFormatter.u(this.allowBackslashInName, EmptyBytes.dxj), StringComparison.Ordinal))
                {
                    path = DateFormatter.y(this.allowBackslashInName, this.remotePath, path);
                }
                ByteBuffer request = DateFormatter.m(0x11);
                request.bf(path, this.Es());
                if (this.NegotiatedProtocolVersion >= 4)
                {
                    request.TH(0);
                }
                ByteBuffer packet2 = this.SendRequest(request, 0x69, 2, "Get file properties");
                if (SshSession.GetMessageType(packet2) == 0x65)
                {
                    return this.lastStatusCode != 2;
                }
                return SshSession.GetMessageType(packet2) == 0x69;
            }
            return false;
        }

        /// <summary>
        /// Formats a file time with DateFormatter.S, passing fileTimeFormat, the pattern
        /// "MM/dd/yyyy HH:mm:ss" and useServerFileTime.
        /// </summary>
        public string FormatFileTime(long time)
        {
            string text = DateFormatter.S(time, this.fileTimeFormat, "MM/dd/yyyy HH:mm:ss", this.useServerFileTime);
            return text;
        }

        /// <summary>
        /// Applies each positive time to the local file on its own. A zero or negative time is
        /// skipped, and a failure is reported with code 0x44c without stopping the others.
        /// </summary>
        private void SetLocalFileTimes(string path, long modifiedTime, long accessedTime, long creationTime)
        {
            FileLocator file = new FileLocator(path);
            if (modifiedTime > 0L)
            {
                try
                {
                    file.o(modifiedTime);
                }
                catch (Exception)
                {
                    this.OnStatusMessage(0x44c, "Failed to set last modified time. (file: " + path + ")");
                }
            }
            if (accessedTime > 0L)
            {
                try
                {
                    file.D(accessedTime);
                }
                catch (Exception)
                {
                    this.OnStatusMessage(0x44c, "Failed to set last accessed time. (file: " + path + ")");
                }
            }
            if (creationTime > 0L)
            {
                try
                {
                    file.e(creationTime);
                }
                catch (Exception)
                {
                    this.OnStatusMessage(0x44c, "Failed to set creation time. (file: " + path + ")");
                }
            }
        }

        /// <summary>
        /// Forwards the connection notice to the listener's UZ when a listener is attached.
        /// </summary>
        public override void OnConnected(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.UZ(code, message);
            }
        }

        /// <summary>
        /// Reassembles SFTP replies from channel data that can split or join them at any point. In
        /// readState 0 the four length bytes collect in lengthBuffer. In readState 1 body bytes are
        /// copied into packetBuffer until packetLength is reached, then the reply is queued and
        /// reassembly starts over. A length of 10 arriving in chunks of 3, 5 and 6 bytes takes
        /// three length bytes from the first chunk, the last length byte and four body bytes from
        /// the second, and the last six body bytes from the third.
        /// </summary>
        protected internal override void OnChannelRequest(DataChannel2 channel, ByteBuffer data)
        {
            int count = data.k();
            int index = 0;
            while (count > 0)
            {
                if (this.readState == 0)
                {
                    index = Math.Min(count, 4 - this.lengthBytesRead);
                    data.V(this.lengthBuffer, this.lengthBytesRead, index);
                    this.lengthBytesRead += index;
                    count -= index;
                    if (this.lengthBytesRead >= 4)
                    {
                        this.packetLength = StringUtil.AH(this.lengthBuffer, 0);
                        // A negative length throws 0x451. lengthBytesRead is reset first, so the
                        // next data starts a new length.
                        if (this.packetLength < 0)
                        {
                            this.lengthBytesRead = 0;
                            throw new EdiException(0x451, "Received invalid SFTP packet length from server (" + this.packetLength + ").");
                        }
                        this.packetBytesRead = 0;
                        this.readState = 1;
                    }
                }
                else
                {
                    index = Math.Min(count, this.packetLength - this.packetBytesRead);
                    // Grows packetBuffer when the reply is larger than it.
                    this.EnsurePacketCapacity(this.packetBytesRead + index);
                    data.V(this.packetBuffer, this.packetBytesRead, index);
                    this.packetBytesRead += index;
                    count -= index;
                    if (this.packetBytesRead == this.packetLength)
                    {
                        // The finished body is passed with incomingPackets to DateFormatter.X, and
                        // reassembly then returns to the length prefix.
                        ByteBuffer packet = new ByteBuffer(this.packetBuffer, 0, this.packetLength);
                        packet.t();
                        DateFormatter.X(packet, this.incomingPackets);
                        this.lengthBytesRead = 0;
                        this.readState = 0;
                        CollectionUtil.V(this.dxr);
                    }
                }
            }
        }

        /// <summary>
        /// Grows packetBuffer to at least the required size, doubling when that is larger but never
        /// beyond packetLength, and keeps the bytes already read. With a 33024-byte buffer and a
        /// 100000-byte reply, needing 40000 gives 66048, and needing 90000 later gives min(100000,
        /// 132096) = 100000.
        /// </summary>
        private void EnsurePacketCapacity(int required)
        {
            if (required > this.packetBuffer.Length)
            {
                long grown = Math.Max((long) required, (long) this.packetBuffer.Length * 2L);
                int size = (int) Math.Min((long) this.packetLength, grown);
                byte[] buffer = new byte[size];
                Array.Copy(this.packetBuffer, 0, buffer, 0, this.packetBytesRead);
                this.packetBuffer = buffer;
            }
        }

        /// <summary>
        /// Forwards the prompt to the listener's KR, leaving out detail.
        /// </summary>
        public override void OnAuthPrompt(string name, int code, string message, string detail)
        {
            if (this.listener != null)
            {
                this.listener.KR(name, code, message);
            }
        }

        /// <summary>
        /// Lets the base handle the close, then calls G(false, false) unless a logoff is in
        /// progress.
        /// </summary>
        protected internal override void OnChannelClosed(DataChannel2 channel)
        {
            base.OnChannelClosed(channel);
            if (!this.isLoggingOff)
            {
                this.G(false, false);
            }
        }

        /// <summary>
        /// Adds a listing entry unless its N() equals a lowercased ignoreEntries value. N() itself
        /// is not lowercased, so an ignore entry "Foo" drops only an entry whose N() is exactly
        /// "foo". Kept entries go to directoryEntries and to the listener's YA.
        /// </summary>
        public void AddDirectoryEntry(DirEntryRecord entry)
        {
            for (int i = 0; i < this.ignoreEntries.Length; i++)
            {
                if (!entry.N().Equals(this.ignoreEntries[i].ToLower(CultureInfo.InvariantCulture)))
                {
                    continue;
                }
                return;
            }
            this.directoryEntries.Add(entry);
            if (this.listener != null)
            {
                this.listener.YA(entry.D(), entry.N(), entry.o(), entry.p(), entry.y(), entry.G());
            }
        }

        /// <summary>
        /// Forwards the close notice to the listener's AO.
        /// </summary>
        public override void OnClosed(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.AO(code, message);
            }
        }

        /// <summary>
        /// Tells the listener a file or listing finished; this class passes 1 for downloads and
        /// listings and 0 for uploads.
        /// </summary>
        public void NotifyTransferEvent(int direction, string localPath, string remotePath)
        {
            if (this.listener != null)
            {
                this.listener.KZ(direction, localPath, remotePath);
            }
        }

        /// <summary>
        /// Routes status messages into NotifyFileError with empty local and remote paths.
        /// </summary>
        public override void OnStatusMessage(int code, string message)
        {
            this.NotifyFileError(code, message, "", "");
        }

        /// <summary>
        /// Forwards errors to the listener's sn; without a listener they are dropped.
        /// </summary>
        public void NotifyFileError(int code, string message, string localPath, string remotePath)
        {
            if (this.listener != null)
            {
                this.listener.sn(code, message, localPath, remotePath);
            }
        }

        /// <summary>
        /// Tells the listener a file or listing started, with 1 for downloads and listings and 0
        /// for uploads.
        /// </summary>
        public void NotifyFileEvent(int direction, string localPath, string remotePath)
        {
            if (this.listener != null)
            {
                this.listener.fO(direction, localPath, remotePath);
            }
        }

        /// <summary>
        /// The listener may set cancel[0] to true to stop the current file; the transfer loops
        /// check it after this returns.
        /// </summary>
        public void NotifyProgress(int direction, string localPath, string remotePath, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
        {
            if (this.listener != null)
            {
                this.listener.c(direction, localPath, remotePath, bytesTransferred, percentDone, data, cancel);
            }
        }

        /// <summary>
        /// Returns "" as the label.
        /// </summary>
        public string GetSessionLabel()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// The Forward methods pass events from another source to this session's listener, dropping
        /// the source name and any extra arguments.
        /// </summary>
        public void ForwardFileError(string source, int code, string message, string localPath, string remotePath)
        {
            this.NotifyFileError(code, message, localPath, remotePath);
        }

        public void ForwardProgress(string source, int direction, string localPath, string remotePath, string extra, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
        {
            this.NotifyProgress(direction, localPath, remotePath, bytesTransferred, percentDone, data, cancel);
        }

        public void ForwardFileEvent(string source, int direction, string localPath, string remotePath, string extra, string[] details)
        {
            this.NotifyFileEvent(direction, localPath, remotePath);
        }

        public void ForwardTransferEvent(string source, int direction, string localPath, string remotePath, string extra)
        {
            this.NotifyTransferEvent(direction, localPath, remotePath);
        }

        public void ForwardDirectoryEntry(string source, DirEntryRecord entry)
        {
            this.AddDirectoryEntry(entry);
        }

        /// <summary>
        /// The IgnoreNotice handlers accept their notifications and do nothing with them.
        /// </summary>
        public void IgnoreNoticeOne(string source, int code, string first, string second, string third, string fourth)
        {
        }

        public void IgnoreNoticeTwo(string source, int code, string first, string second, string third, string fourth)
        {
        }

        public void IgnoreNoticeThree(string source, int code, string first, string second, string third, string fourth)
        {
        }

        public void IgnoreNoticeFour(string source, int code, string first, string second, string third)
        {
        }

        public void IgnoreNoticeFive(string source, int code, string first, string second, string third)
        {
        }

        public void IgnoreNoticeSix(string source, int code, string first, string second)
        {
        }

        public void IgnoreNoticeSeven(string source, int code, string first, string second)
        {
        }

        public void IgnoreNoticeEight(string source, int code, string first, string second, string third)
        {
        }

        public void IgnoreNoticeNine(string source, int code, string first, string second, string third, string fourth)
        {
        }

        public void IgnoreNoticeTen(string source, int code, string first, string second, string third)
        {
        }
    }
}
