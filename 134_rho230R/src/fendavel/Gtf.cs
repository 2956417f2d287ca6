/*
 * Runs an SFTP client over an SSH session channel that the base class provides. Connecting sends
 * INIT and keeps the lower of the offered and the server's version in g. After that, every file
 * operation is a numbered action run by RunAction, which allows one action at a time and rethrows
 * its error only after restoring state. Outgoing requests pass through SendPacket, which fills in
 * the length and a new request id, while IE rebuilds whole packets from channel bytes into
 * receivedPackets for m to take and check against the expected id, type and status. Downloads and
 * uploads run either as pipelined per-transfer state machines or one request at a time, and take
 * files from RemoteFile/LocalFile or from name pairs in transferQueue. Shared state is guarded by
 * the lock on the base object's g, waiting loops call rb(), and events go to an optional GUD
 * listener.
 */
using System;

namespace fendavel
{
    /// <summary>
    /// Gtf derives from GtE and implements Gth. A GUD passed to the constructor or to KF becomes
    /// the listener that every event method forwards to; when none is set, events are dropped. When
    /// useSftpChannel is true, H(string), G(string), VC, Mq, p, Vn and GetSpaceInfo go through a
    /// separate Gtp channel instead of the packets built here.
    /// </summary>
    internal sealed class Gtf : GtE, Gth
    {
        /// <summary>
        /// Protocol version in use. Action 1 sets it to the smaller of protocolVersion and the
        /// version in the server's VERSION reply, for example 3 when 6 is offered and the server
        /// answers 3. Packet layouts branch on it: at 3 or below each NAME entry carries a second
        /// name string, and at 4 or above STAT, MKDIR and SETSTAT requests carry extra fields. It
        /// stays 0 until a connect succeeds.
        /// </summary>
        public int g = 0;

        /// <summary>
        /// Version offered in INIT, 3 by default and changed through the "ProtocolVersion" setting.
        /// It is also handed to a direct channel when OpenDirectChannel builds one.
        /// </summary>
        private int protocolVersion = 3;

        /// <summary>
        /// B(int) only stores 0 or 1. Mode 1 converts line endings between localEol and serverEol
        /// whenever Gtl.U reports they differ. Mode 0 copies bytes unchanged in both directions.
        /// </summary>
        private int transferMode = 0;

        /// <summary>
        /// True while one thread is writing a packet to sftpChannel. SendPacket waits for it to
        /// clear, so two packets never interleave on the channel.
        /// </summary>
        private bool sending = false;

        /// <summary>
        /// Set while a caller waits inside SendAndReceive or m, and cleared again in their finally
        /// blocks.
        /// </summary>
        private bool waitingForPacket = false;

        /// <summary>
        /// Set once by rr when an interrupt is requested; RunAction clears it when a new action
        /// starts. The transfer loops stop drawing queued files while it is set, and
        /// CheckInterrupted turns it into error 301.
        /// </summary>
        private bool interrupted = false;

        /// <summary>
        /// Code from the last STATUS packet that m examined. SendAndReceive zeroes it before each
        /// request, so after a call that tolerates a status (RealPath tolerates 2, ReadLink 5) the
        /// caller reads it to tell that status from a normal reply.
        /// </summary>
        private int lastStatusCode = 0;

        /// <summary>
        /// Request id read from the last reply that carries one; VERSION replies leave it
        /// unchanged.
        /// </summary>
        private int lastResponseId = 0;

        /// <summary>
        /// Number of the running action, 0 when idle. Besides blocking overlapping actions in
        /// RunAction, it is passed to Gtl.q when OPEN requests are built, so its value decides how
        /// a file is opened. For that reason MG switches it briefly to 3 and 4.
        /// </summary>
        private int currentAction = 0;

        /// <summary>
        /// Session channel opened by action 1. Every SFTP packet is written to it, and its z()
        /// value caps read sizes during downloads.
        /// </summary>
        private Gts sftpChannel = null;

        /// <summary>
        /// When true, connecting and changing directory canonicalize the path through RealPath. The
        /// "DisableRealPath" setting stores the inverse of this flag.
        /// </summary>
        private bool useRealPath = true;

        /// <summary>
        /// Current remote directory. Names that do not start with the prefix from
        /// Gtl.w(allowBackslash, EUD.dys) are joined to it with Gtl.T before they are sent.
        /// </summary>
        private string remotePath = "";

        /// <summary>
        /// Remote file for single-file actions. ListDirectory also uses it as the include mask, or
        /// as several masks when fileMaskDelimiter applies.
        /// </summary>
        private string remoteFile = "";

        /// <summary>
        /// Argument for the path actions 6, 7, 9, 10, 11 and 14. RunAction clears it after every
        /// action except connect, so it must be set again before each call.
        /// </summary>
        private string pendingPath = "";

        /// <summary>
        /// Local path for single-file transfers and the file hashed by CheckFileHash. Single
        /// transfers ignore it when the matching stream field is set.
        /// </summary>
        private string localFile = "";

        /// <summary>
        /// Passed to Ghn.f for every include and exclude mask test in ListDirectory.
        /// </summary>
        private bool ignoreMaskCase = true;

        /// <summary>
        /// When non-null, a single-file download writes here instead of opening localFile. Reset
        /// closes it, ignoring IOException, and then clears it.
        /// </summary>
        private Ecq downloadStream = null;

        /// <summary>
        /// When non-null, a single-file upload reads from it instead of localFile, after skipping
        /// startByte bytes. Reset closes and clears it.
        /// </summary>
        private Ecq uploadStream = null;

        /// <summary>
        /// Offset where the next single transfer starts. The transfer code sets it back to 0 once
        /// the first transfer is set up or opened, so queued files start at 0.
        /// </summary>
        private long startByte = 0;

        /// <summary>
        /// Byte cap for downloads, copied into each transfer's P. A value of 0 or less means no
        /// cap; a DATA packet that would cross the cap is trimmed and ends the transfer.
        /// </summary>
        private long transferLimit = 0;

        /// <summary>
        /// Largest chunk requested or written per packet. q(int) clamps it to 4096..131072.
        /// </summary>
        private int maxFileData = 0;

        /// <summary>
        /// Collects the 4-byte length prefix of an incoming packet, which may arrive across several
        /// IE calls.
        /// </summary>
        private byte[] lengthBuffer = null;

        /// <summary>
        /// Prefix bytes collected so far, from 0 to 4.
        /// </summary>
        private int lengthBytesRead = 0;

        /// <summary>
        /// Body length decoded from the prefix of the packet being assembled.
        /// </summary>
        private int packetLength = 0;

        /// <summary>
        /// Assembly buffer for packet bodies. q(int) sizes it and EnsurePacketCapacity grows it for
        /// packets that do not fit.
        /// </summary>
        private byte[] packetBuffer = null;

        /// <summary>
        /// Body bytes of the current packet copied so far.
        /// </summary>
        private int packetBytesRead = 0;

        /// <summary>
        /// FIFO of complete incoming packets. IE appends through Gtl.a and m removes from index 0;
        /// the async transfer loops look at index 0 to match a reply to a pending request before
        /// calling m.
        /// </summary>
        private Ecf receivedPackets = new Ecf();

        /// <summary>
        /// 0 while the length prefix is being read, 1 while the body is being read.
        /// </summary>
        private int readState = 0;

        /// <summary>
        /// Id of the last request sent. SendPacket increments it before writing every packet except
        /// INIT, so right after SendPacket returns it names that packet, and callers record it at
        /// once.
        /// </summary>
        private int requestId = 0;

        /// <summary>
        /// Handle from the last OPENDIR sent by VC, so only one directory can be open at a time. Mq
        /// closes it and puts EUD.dyo back.
        /// </summary>
        private byte[] directoryHandle = EUD.dyo;

        /// <summary>
        /// Attributes fetched by action 13 and required by action 12. Changing the remote file, or
        /// flipping GetSymLinkAttrs, sets it back to null.
        /// </summary>
        private GtB fileAttributes = null;

        /// <summary>
        /// Format passed to Gtl.k by VG when times are turned into text.
        /// </summary>
        private string fileTimeFormat = "";

        /// <summary>
        /// Entries accepted by Vp during the last listing. It is cleared when a listing starts and
        /// when the directory changes.
        /// </summary>
        private Ecf directoryEntries = new Ecf();

        /// <summary>
        /// Sent in every OPEN request and in the copy-file extension. k(bool) also forwards it to
        /// an open direct channel.
        /// </summary>
        private bool overwrite = false;

        /// <summary>
        /// Passed to every Gtl path helper, so the absolute-path test and path joining follow this
        /// setting as those helpers apply it.
        /// </summary>
        private bool allowBackslash = false;

        /// <summary>
        /// Selects the pipelined DownloadAsync/UploadAsync when true, or DownloadSync/UploadSync
        /// when false.
        /// </summary>
        private bool asyncTransfer = true;

        /// <summary>
        /// When true, a finished download copies the remote times onto the local file. An upload
        /// sends the local times to the server before closing the remote file.
        /// </summary>
        private bool preserveFileTime = false;

        /// <summary>
        /// Passed to each async transfer through v.l when the transfer is created.
        /// </summary>
        private int maxOutstandingPackets = 8;

        /// <summary>
        /// Receives all events; null when no GUD was given.
        /// </summary>
        private GUD listener = null;

        /// <summary>
        /// Server line ending as bytes. Connect may replace it with the server's "newline"
        /// extension value.
        /// </summary>
        private byte[] serverEol = EUD.H;

        /// <summary>
        /// Local line ending as bytes; converted to and from text with Ghs.au and Ghs.aX.
        /// </summary>
        private byte[] localEol = EUD.dyr;

        /// <summary>
        /// Upload mode where an empty read of the local input does not end the file until the
        /// deadline in transfer.j() has passed. In this mode expected sizes are not adjusted and
        /// progress percent is -1.
        /// </summary>
        private bool realTimeUpload = false;

        /// <summary>
        /// When false, CheckInterrupted neither touches the lock nor throws, so interrupts only
        /// take effect where the loops test interrupted directly.
        /// </summary>
        private bool checkInterrupt = true;

        /// <summary>
        /// Value passed to Eci.p whenever the realtime upload deadline is set or renewed.
        /// </summary>
        private int realTimeUploadAgeLimit = 1;

        /// <summary>
        /// Flat list in which each remote name is followed by its local name. Transfers take two
        /// entries at a time from the front, so starting always needs at least two entries.
        /// </summary>
        private Ecf transferQueue = new Ecf();

        /// <summary>
        /// Upper bound on how many queued transfers run at once.
        /// </summary>
        private int simultaneousTransferLimit = 5;

        /// <summary>
        /// Values 2 and 3 are appended as a control byte to REALPATH requests; any other value
        /// sends none.
        /// </summary>
        private int realPathControlFlag = 1;

        /// <summary>
        /// Passed to a direct channel through Ji when it is opened.
        /// </summary>
        private int channelWaitTime = 2000;

        /// <summary>
        /// Listing entries whose G() equals one of these, lowercased with the invariant culture,
        /// are dropped by Vp.
        /// </summary>
        private string[] ignoreEntries = new string[0];

        /// <summary>
        /// When Ghs.LB is false for it, RemoteFile and ExcludeFileMask are split on it into several
        /// masks; otherwise each is used as one mask.
        /// </summary>
        private string fileMaskDelimiter = "";

        /// <summary>
        /// Mask for names that ListDirectory drops even when they match RemoteFile.
        /// </summary>
        private string excludeFileMask = "";

        /// <summary>
        /// When Ghs.LB is false for it, connect sends an "exec" request with this text instead of
        /// asking for the "sftp" subsystem. It is also passed to a direct channel.
        /// </summary>
        private string sftpServerExec = "";

        /// <summary>
        /// Results of the last space query. A failed query sets both to 0.
        /// </summary>
        private long freeSpace = 0;

        private long totalSpace = 0;

        /// <summary>
        /// Separate channel built by OpenDirectChannel. The operations that test useSftpChannel use
        /// it, and RunAction calls uFu() on it after each action that ends without a rethrown
        /// error.
        /// </summary>
        private Gtp directChannel = null;

        /// <summary>
        /// When true, RunAction reports an action's error through J but does not rethrow it.
        /// </summary>
        private bool suppressErrors = false;

        /// <summary>
        /// Chooses LSTAT instead of STAT when actions 12 and 13 fetch fileAttributes.
        /// </summary>
        private bool getSymLinkAttrs = false;

        /// <summary>
        /// When true, an action that needs a connection while tA() is false connects first through
        /// D(1); when false such an action throws 32000.
        /// </summary>
        private bool autoConnect = true;

        /// <summary>
        /// When false, AppendSlash returns its input unchanged.
        /// </summary>
        private bool normalizeRemotePath = true;

        /// <summary>
        /// Routes the operations named in the class comment, plus the connect in ugI, through
        /// directChannel.
        /// </summary>
        private bool useSftpChannel = false;

        /// <summary>
        /// MhD caught during the current action. RunAction's finally block rethrows it after
        /// restoring state.
        /// </summary>
        private MhD lastError = null;

        /// <summary>
        /// Set while OpenDirectChannel builds the channel, so a second caller waits instead of
        /// building another.
        /// </summary>
        private bool openingChannel = false;

        /// <summary>
        /// Chooses STAT/LSTAT for attribute lookups. When false, GetFileAttributes scans the
        /// directory instead, and async downloads skip their STAT step.
        /// </summary>
        private bool useFxpStat = true;

        /// <summary>
        /// Passed to Gtl.k by VG together with fileTimeFormat.
        /// </summary>
        private bool useServerFileTime = false;

        /// <summary>
        /// When true, MKDIR errors on parent components are ignored and only the last component
        /// must succeed.
        /// </summary>
        private bool ignoreMkdirPathErrors = false;

        /// <summary>
        /// Destination for actions 27 and 28, joined to remotePath unless it already starts with
        /// the absolute prefix.
        /// </summary>
        private string copyDestination = "";

        /// <summary>
        /// Byte count sent in copy-data; 0 when it is not given or is not a number.
        /// </summary>
        private long copyLength = 0;

        /// <summary>
        /// Offset in the destination where copy-data writes; the destination is also opened at this
        /// offset.
        /// </summary>
        private long copyWriteOffset = 0;

        /// <summary>
        /// Attributes of the listing entry being passed to the listener, null otherwise. The Attr*
        /// settings read during a listener callback therefore describe that entry.
        /// </summary>
        private GtB currentAttributes = null;

        /// <summary>
        /// ab becomes the listener only if it is a GUD, and it goes to the base constructor either
        /// way. Reset runs before G(false), so defaults and buffers exist before that call.
        /// </summary>
        public Gtf(object ab, object ag) : base(ab, ag)
        {
            bool disregard = !(ab is GUD);
            if (!disregard)
            {
                listener = (GUD) ab;
            }

            Reset();
            G(false);
        }

        /// <summary>
        /// Puts connection state back to initial values. It drops queued and received packets,
        /// closes both streams while ignoring IOException, and sizes the buffers. excludeFileMask,
        /// sftpServerExec, useFxpStat, useSftpChannel and the copy fields are not touched and keep
        /// their values.
        /// </summary>
        private void Reset()
        {
            // Clearing g means code that checks the version before connecting sees 0.
            g = 0;
            protocolVersion = 3;
            transferMode = 0;
            sending = false;
            waitingForPacket = false;
            interrupted = false;
            lastStatusCode = 0;
            lastResponseId = 0;
            currentAction = 0;
            sftpChannel = null;
            useRealPath = true;
            remotePath = "";
            remoteFile = "";
            pendingPath = "";
            localFile = "";
            ignoreMaskCase = true;
            startByte = 0;
            transferLimit = 0;
            maxFileData = 0;
            freeSpace = 0;
            totalSpace = 0;
            lengthBuffer = null;
            lengthBytesRead = 0;
            packetLength = 0;
            packetBuffer = null;
            packetBytesRead = 0;
            // New lists replace the old ones, so packets or queue entries left from the last
            // session are not seen by the next one.
            receivedPackets = new Ecf();
            readState = 0;
            requestId = 0;
            directoryHandle = EUD.dyo;
            fileAttributes = null;
            fileTimeFormat = "";
            directoryEntries = new Ecf();
            overwrite = false;
            allowBackslash = false;
            asyncTransfer = true;
            preserveFileTime = false;
            maxOutstandingPackets = 8;
            serverEol = EUD.H;
            localEol = EUD.dyr;
            realTimeUpload = false;
            checkInterrupt = true;
            realTimeUploadAgeLimit = 1;
            transferQueue = new Ecf();
            simultaneousTransferLimit = 5;
            realPathControlFlag = 1;
            ignoreEntries = new string[0];
            fileMaskDelimiter = "";
            // Each stream is closed and then dropped; an IOException from closing is ignored so
            // Reset always completes.
            if (downloadStream != null)
            {
                try
                {
                    downloadStream.ZI();
                }
                catch (System.IO.IOException)
                {
                }

                downloadStream = null;
            }

            if (uploadStream != null)
            {
                try
                {
                    uploadStream.ZI();
                }
                catch (System.IO.IOException)
                {
                }

                uploadStream = null;
            }

            // Replaces the null set earlier. The length prefix is always read into these 4 bytes.
            lengthBuffer = new byte[4];
            ((EUn)this).U(true);
            this.a(true);
            // With 32768, maxFileData becomes 32768 and the packet buffer Max(32768 + 256, 32768)
            // = 33024 bytes.
            q(32768);
            ((EUD) this).i("UTF-8");
        }

        /// <summary>
        /// As in the constructor, only a GUD replaces the listener. Any other object keeps the
        /// current listener and is still passed to the base.
        /// </summary>
        public override void KF(object ab)
        {
            bool disregard = !(ab is GUD);
            if (!disregard)
            {
                listener = (GUD) ab;
            }

            base.KF(ab);
        }

        /// <summary>
        /// Public entry to RunAction. RunAction itself calls D(1) to connect before an action when
        /// autoConnect is set.
        /// </summary>
        public void D(int ab)
        {
            RunAction(ab);
        }

        /// <summary>
        /// Stores the path argument used by the next path action; RunAction clears it after that
        /// action.
        /// </summary>
        public void T(string ab)
        {
            pendingPath = ab;
        }

        public void x(bool ab)
        {
            ignoreMaskCase = ab;
        }

        public bool G()
        {
            bool result = ignoreMaskCase;
            return result;
        }

        /// <summary>
        /// Clamps the chunk size to 4096..131072 and sizes the packet buffer 256 bytes larger, but
        /// never below 32768. For example, 1000 gives 4096 and a 32768-byte buffer, and 200000
        /// gives 131072 and a 131328-byte buffer. A new empty buffer replaces the old one, so bytes
        /// of a partly assembled packet are not carried over.
        /// </summary>
        public void q(int ab)
        {
            maxFileData = System.Math.Max(4096, System.Math.Min(ab, 131072));
            int result = System.Math.Max(maxFileData + 256, 32768);
            packetBuffer = new byte[result];
        }

        public int q()
        {
            int result = maxFileData;
            return result;
        }

        /// <summary>
        /// The EOL settings are exposed as text. Ghs.au and Ghs.aX convert between that text and
        /// the byte arrays the transfer code compares and converts with.
        /// </summary>
        private string GetLocalEol()
        {
            string result = Ghs.au(localEol);
            return result;
        }

        private void SetLocalEol(string ab)
        {
            localEol = Ghs.aX(ab);
        }

        private string GetServerEol()
        {
            string result = Ghs.au(serverEol);
            return result;
        }

        private void SetServerEol(string ab)
        {
            serverEol = Ghs.aX(ab);
        }

        /// <summary>
        /// Rejects anything but 0 and 1 with error 202 before storing, so transferMode never holds
        /// another value.
        /// </summary>
        public void B(int ab)
        {
            bool disregard = ab == 0 || ab == 1;
            if (!disregard)
            {
                throw new MhD(202, "TransferMode must be either tmBinary or tmASCII.");
            }

            transferMode = ab;
        }

        public int e()
        {
            int result = transferMode;
            return result;
        }

        /// <summary>
        /// Keeps an open direct channel in step with overwrite. A channel opened later gets the
        /// value from OpenDirectChannel.
        /// </summary>
        public void k(bool ab)
        {
            overwrite = ab;
            bool disregard = directChannel == null;
            if (!disregard)
            {
                directChannel.w(ab);
            }
        }

        public void O(string ab)
        {
            localFile = ab;
        }

        /// <summary>
        /// With the direct channel the name goes only to that channel, and remoteFile stays as it
        /// was. The cached fileAttributes is cleared either way because it described the earlier
        /// file.
        /// </summary>
        public void H(string ab)
        {
            bool disregard = !useSftpChannel;
            if (!disregard)
            {
                directChannel.i(ab);
            }
            else
            {
                remoteFile = ab;
            }

            fileAttributes = null;
        }

        public long U()
        {
            long result = startByte;
            return result;
        }

        /// <summary>
        /// Read by the next single transfer or by action 12, and by copy-data as the source offset.
        /// </summary>
        public void f(long ab)
        {
            startByte = ab;
        }

        public long p()
        {
            long result = transferLimit;
            return result;
        }

        /// <summary>
        /// Copied into each transfer's P when the transfer is created; it does not affect transfers
        /// already running.
        /// </summary>
        public void i(long ab)
        {
            transferLimit = ab;
        }

        /// <summary>
        /// Changes the remote directory. pendingPath is set and action 11 runs under one lock, so
        /// no other thread can replace pendingPath in between. With the direct channel the path
        /// goes to Sm instead, and remotePath here is left unchanged.
        /// </summary>
        public void G(string ab)
        {
            if (!useSftpChannel)
            {
                lock (((EUD) this).g)
                {
                    T(ab);
                    RunAction(11);
                }
            }
            else
            {
                directChannel.Sm(ab);
            }
        }

        /// <summary>
        /// Stores the flag read by connect and by action 11.
        /// </summary>
        public void p(bool ab)
        {
            useRealPath = ab;
        }

        public bool R()
        {
            bool result = useRealPath;
            return result;
        }

        /// <summary>
        /// Runs the base teardown first, then Reset, so the next connect starts from default state.
        /// </summary>
        public override void rV()
        {
            base.rV();
            Reset();
        }

        /// <summary>
        /// Action 0 is not blocked by a running action: RunAction passes it straight to rr as an
        /// interrupt.
        /// </summary>
        public override void rK()
        {
            RunAction(0);
        }

        /// <summary>
        /// Connect. In direct-channel mode the base connect runs here, any earlier direct channel
        /// is dropped, a new one is opened and Sm("") is called on it. Otherwise action 1 runs the
        /// whole SFTP handshake.
        /// </summary>
        protected internal override void ugI()
        {
            bool disregard = !useSftpChannel;
            if (!disregard)
            {
                base.ugI();
                rQ();
                directChannel = null;
                OpenDirectChannel();
                directChannel.Sm("");
            }
            else
            {
                RunAction(1);
            }
        }

        /// <summary>
        /// Logoff runs as action 26, so it is refused while another action runs and still restores
        /// state through RunAction.
        /// </summary>
        public override void ugV()
        {
            XM(1, "Starting SFTP logoff", "Info");
            RunAction(26);
        }

        /// <summary>
        /// Get/set entry for named settings and commands. A branch is taken when ab.p returns true
        /// for its name. In a setting branch, ab.x() true returns the current value as text, and
        /// false stores a value taken from ab, after which the method returns "". Command branches
        /// such as ReadLink, SendSFTPPacket, CloseFile, SendFileData, CopyRemoteFile and
        /// CopyRemoteData run when ab.x() is false. Read-only names such as FreeSpace, the Attr*
        /// names and OpenFile answer only when it is true. Names no branch matches go to base.Ku.
        /// </summary>
        protected internal override string Ku(Gha ab)
        {
            byte[] data;
            string[] options;
            int i;
            int separator;
            string key;
            string optionValue;
            bool disregard = !ab.p("FileTimeFormat");
            if (!disregard)
            {
                disregard = !ab.x();
                if (!disregard)
                {
                    return fileTimeFormat;
                }

                // Stores the format used by VG for every time formatted after this point,
                // including listing entries.
                fileTimeFormat = ab.e();
            }
            else
            {
                disregard = !ab.p("TransferMode");
                if (!disregard)
                {
                    disregard = !ab.x();
                    if (!disregard)
                    {
                        return e().ToString();
                    }

                    // Goes through B(int), so any value other than 0 or 1 throws 202 here.
                    B(ab.q());
                }
                else
                {
                    disregard = !ab.p("DisableRealPath");
                    if (!disregard)
                    {
                        disregard = !ab.x();
                        if (!disregard)
                        {
                            // DisableRealPath is the inverse of useRealPath: reading returns
                            // !useRealPath, and writing stores the opposite of the value given.
                            return (!R()).ToString();
                        }

                        p(!ab.s());
                    }
                    else
                    {
                        disregard = !ab.p("MaxFileData");
                        if (!disregard)
                        {
                            disregard = !ab.x();
                            if (!disregard)
                            {
                                return q().ToString();
                            }

                            // Goes through q(int), so the value is clamped and the packet buffer
                            // is rebuilt.
                            q(ab.q());
                        }
                        else
                        {
                            disregard = !ab.p("ProtocolVersion");
                            if (!disregard)
                            {
                                disregard = !ab.x();
                                if (!disregard)
                                {
                                    return protocolVersion.ToString();
                                }

                                // Only the offer changes. g keeps the version of an existing
                                // connection until the next connect.
                                protocolVersion = ab.q();
                            }
                            else
                            {
                                disregard = !ab.p("IgnoreFileMaskCasing");
                                if (!disregard)
                                {
                                    disregard = !ab.x();
                                    if (!disregard)
                                    {
                                        return G().ToString();
                                    }

                                    x(ab.s());
                                }
                                else
                                {
                                    disregard = !ab.p("StartByte");
                                    if (!disregard)
                                    {
                                        disregard = !ab.x();
                                        if (!disregard)
                                        {
                                            return U().ToString();
                                        }

                                        // StartByte and TransferredDataLimit are stored as longs
                                        // and take effect at the next transfer.
                                        f(ab.n());
                                    }
                                    else
                                    {
                                        disregard = !ab.p("TransferredDataLimit");
                                        if (!disregard)
                                        {
                                            disregard = !ab.x();
                                            if (!disregard)
                                            {
                                                return p().ToString();
                                            }

                                            this.i(ab.n());
                                        }
                                        else
                                        {
                                            disregard = !ab.p("ResetRemotePath");
                                            if (!disregard)
                                            {
                                                disregard = !ab.x();
                                                if (!disregard)
                                                {
                                                    return remotePath;
                                                }

                                                // Writes remotePath directly, with no RealPath call
                                                // and no round trip to the server.
                                                SetRemotePath(ab.e());
                                            }
                                            else
                                            {
                                                disregard = !ab.p("LocalEOL");
                                                if (!disregard)
                                                {
                                                    disregard = !ab.x();
                                                    if (!disregard)
                                                    {
                                                        return (GetLocalEol() ?? "");
                                                    }

                                                    SetLocalEol(ab.e());
                                                }
                                                else
                                                {
                                                    disregard = !ab.p("ServerEOL");
                                                    if (!disregard)
                                                    {
                                                        disregard = !ab.x();
                                                        if (!disregard)
                                                        {
                                                            return (GetServerEol() ?? "");
                                                        }

                                                        // ServerEOL set here can still be replaced by the
                                                        // server's "newline" extension at the next connect
                                                        // above version 3.
                                                        SetServerEol(ab.e());
                                                    }
                                                    else
                                                    {
                                                        disregard = !ab.p("RealTimeUpload");
                                                        if (!disregard)
                                                        {
                                                            disregard = !ab.x();
                                                            if (!disregard)
                                                            {
                                                                return realTimeUpload.ToString();
                                                            }

                                                            realTimeUpload = ab.s();
                                                        }
                                                        else
                                                        {
                                                            disregard = !ab.p("CheckInterrupt");
                                                            if (!disregard)
                                                            {
                                                                disregard = !ab.x();
                                                                if (!disregard)
                                                                {
                                                                    return checkInterrupt.ToString();
                                                                }

                                                                checkInterrupt = ab.s();
                                                            }
                                                            else
                                                            {
                                                                disregard = !ab.p("RealTimeUploadAgeLimit");
                                                                if (!disregard)
                                                                {
                                                                    disregard = !ab.x();
                                                                    if (!disregard)
                                                                    {
                                                                        return realTimeUploadAgeLimit.ToString();
                                                                    }

                                                                    realTimeUploadAgeLimit = ab.q();
                                                                }
                                                                else
                                                                {
                                                                    disregard = !ab.p("IgnoreEntries");
                                                                    if (!disregard)
                                                                    {
                                                                        disregard = !ab.x();
                                                                        if (!disregard)
                                                                        {
                                                                            return Ghs.Mx(ignoreEntries, ",");
                                                                        }

                                                                        // The text becomes the ignore list through Ghs.m
                                                                        // with a comma separator; reading joins the list
                                                                        // back with Ghs.Mx.
                                                                        ignoreEntries = Ghs.m(ab.e(), ",", true, false);
                                                                    }
                                                                    else
                                                                    {
                                                                        disregard = !ab.p("SimultaneousTransferLimit");
                                                                        if (!disregard)
                                                                        {
                                                                            disregard = !ab.x();
                                                                            if (!disregard)
                                                                            {
                                                                                return simultaneousTransferLimit.ToString();
                                                                            }

                                                                            simultaneousTransferLimit = ab.q();
                                                                        }
                                                                        else
                                                                        {
                                                                            // Read-only. When ab.x() is false the name falls
                                                                            // through to the following tests and nothing is
                                                                            // stored.
                                                                            disregard = !ab.p("NegotiatedProtocolVersion") || !ab.x();
                                                                            if (!disregard)
                                                                            {
                                                                                return g.ToString();
                                                                            }

                                                                            disregard = !ab.p("RealPathControlFlag");
                                                                            if (!disregard)
                                                                            {
                                                                                disregard = !ab.x();
                                                                                if (!disregard)
                                                                                {
                                                                                    return realPathControlFlag.ToString();
                                                                                }

                                                                                realPathControlFlag = ab.q();
                                                                            }
                                                                            else
                                                                            {
                                                                                disregard = !ab.p("AllowBackslashInName");
                                                                                if (!disregard)
                                                                                {
                                                                                    disregard = !ab.x();
                                                                                    if (!disregard)
                                                                                    {
                                                                                        return allowBackslash.ToString();
                                                                                    }

                                                                                    allowBackslash = ab.s();
                                                                                }
                                                                                else
                                                                                {
                                                                                    // ReadLink and SendSFTPPacket are commands: they run
                                                                                    // when ab.x() is false and return their result text
                                                                                    // instead of "".
                                                                                    disregard = !ab.p("ReadLink") || ab.x();
                                                                                    if (!disregard)
                                                                                    {
                                                                                        return ReadLink(ab.e());
                                                                                    }

                                                                                    disregard = !ab.p("SendSFTPPacket") || ab.x();
                                                                                    if (!disregard)
                                                                                    {
                                                                                        return SendRawPacket(ab.e());
                                                                                    }

                                                                                    // AsyncTransfer is read when each transfer action
                                                                                    // starts, not during one.
                                                                                    disregard = !ab.p("AsyncTransfer");
                                                                                    if (!disregard)
                                                                                    {
                                                                                        disregard = !ab.x();
                                                                                        if (!disregard)
                                                                                        {
                                                                                            return asyncTransfer.ToString();
                                                                                        }

                                                                                        asyncTransfer = ab.s();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        disregard = !ab.p("PreserveFileTime");
                                                                                        if (!disregard)
                                                                                        {
                                                                                            disregard = !ab.x();
                                                                                            if (!disregard)
                                                                                            {
                                                                                                return preserveFileTime.ToString();
                                                                                            }

                                                                                            preserveFileTime = ab.s();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            disregard = !ab.p("MaxOutstandingPackets");
                                                                                            if (!disregard)
                                                                                            {
                                                                                                disregard = !ab.x();
                                                                                                if (!disregard)
                                                                                                {
                                                                                                    return maxOutstandingPackets.ToString();
                                                                                                }

                                                                                                maxOutstandingPackets = ab.q();
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                disregard = !ab.p("FileMaskDelimiter");
                                                                                                if (!disregard)
                                                                                                {
                                                                                                    disregard = !ab.x();
                                                                                                    if (!disregard)
                                                                                                    {
                                                                                                        return fileMaskDelimiter;
                                                                                                    }

                                                                                                    // The mask settings take their value from ab.k(),
                                                                                                    // unlike most string settings, which use ab.e().
                                                                                                    fileMaskDelimiter = ab.k();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    disregard = !ab.p("ExcludeFileMask");
                                                                                                    if (!disregard)
                                                                                                    {
                                                                                                        disregard = !ab.x();
                                                                                                        if (!disregard)
                                                                                                        {
                                                                                                            return excludeFileMask;
                                                                                                        }

                                                                                                        excludeFileMask = ab.k();
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // CheckFileHash runs action 15, which throws on a
                                                                                                        // mismatch, so returning "True" means the hashes
                                                                                                        // matched.
                                                                                                        disregard = !ab.p("CheckFileHash") || !ab.x();
                                                                                                        if (!disregard)
                                                                                                        {
                                                                                                            RunAction(15);
                                                                                                            return "True";
                                                                                                        }

                                                                                                        disregard = !ab.p("FreeSpace") || !ab.x();
                                                                                                        if (!disregard)
                                                                                                        {
                                                                                                            return freeSpace.ToString();
                                                                                                        }

                                                                                                        disregard = !ab.p("TotalSpace") || !ab.x();
                                                                                                        if (!disregard)
                                                                                                        {
                                                                                                            return totalSpace.ToString();
                                                                                                        }

                                                                                                        // GetSpaceInfo refreshes freeSpace and totalSpace
                                                                                                        // and returns "". With the direct channel it calls
                                                                                                        // wQ(false) and copies yO() and ya(); otherwise it
                                                                                                        // runs action 16. FreeSpace and TotalSpace then read
                                                                                                        // the results.
                                                                                                        disregard = !ab.p("GetSpaceInfo") || !ab.x();
                                                                                                        if (!disregard)
                                                                                                        {
                                                                                                            disregard = !useSftpChannel;
                                                                                                            if (!disregard)
                                                                                                            {
                                                                                                                directChannel.wQ(false);
                                                                                                                freeSpace = directChannel.yO();
                                                                                                                totalSpace = directChannel.ya();
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                RunAction(16);
                                                                                                            }
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            disregard = !ab.p("GetSymLinkAttrs");
                                                                                                            if (!disregard)
                                                                                                            {
                                                                                                                disregard = !ab.x();
                                                                                                                if (!disregard)
                                                                                                                {
                                                                                                                    return getSymLinkAttrs.ToString();
                                                                                                                }

                                                                                                                // The cache is cleared only when the value really
                                                                                                                // changes, because the cached attributes were
                                                                                                                // fetched with the other STAT variant.
                                                                                                                disregard = getSymLinkAttrs == ab.s();
                                                                                                                if (!disregard)
                                                                                                                {
                                                                                                                    getSymLinkAttrs = ab.s();
                                                                                                                    fileAttributes = null;
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                disregard = !ab.p("NormalizeRemotePath");
                                                                                                                if (!disregard)
                                                                                                                {
                                                                                                                    disregard = !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return normalizeRemotePath.ToString();
                                                                                                                    }

                                                                                                                    normalizeRemotePath = ab.s();
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // The Attr* names are useful during a listing
                                                                                                                    // callback. Outside one, currentAttributes is null
                                                                                                                    // and they answer "" or "-1".
                                                                                                                    disregard = !ab.p("AttrAccessTime") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "" : VG(currentAttributes.H);
                                                                                                                    }

                                                                                                                    disregard = !ab.p("AttrCreationTime") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "" : VG(currentAttributes.b);
                                                                                                                    }

                                                                                                                    disregard = !ab.p("AttrFileType") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "-1" : currentAttributes.kdi.ToString();
                                                                                                                    }

                                                                                                                    disregard = !ab.p("AttrGroupId") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "" : currentAttributes.E;
                                                                                                                    }

                                                                                                                    disregard = !ab.p("AttrLinkCount") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "-1" : currentAttributes.g.ToString();
                                                                                                                    }

                                                                                                                    disregard = !ab.p("AttrOwnerId") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "" : currentAttributes.P;
                                                                                                                    }

                                                                                                                    disregard = !ab.p("AttrPermission") || !ab.x();
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        return currentAttributes == null ? "-1" : currentAttributes.X.ToString();
                                                                                                                    }

                                                                                                                    disregard = !ab.p("SftpServerExec");
                                                                                                                    if (!disregard)
                                                                                                                    {
                                                                                                                        disregard = !ab.x();
                                                                                                                        if (!disregard)
                                                                                                                        {
                                                                                                                            return sftpServerExec;
                                                                                                                        }

                                                                                                                        sftpServerExec = ab.e();
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        disregard = !ab.p("UseFxpStat");
                                                                                                                        if (!disregard)
                                                                                                                        {
                                                                                                                            disregard = !ab.x();
                                                                                                                            if (!disregard)
                                                                                                                            {
                                                                                                                                return useFxpStat.ToString();
                                                                                                                            }

                                                                                                                            useFxpStat = ab.s();
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            disregard = !ab.p("UseServerFileTime");
                                                                                                                            if (!disregard)
                                                                                                                            {
                                                                                                                                disregard = !ab.x();
                                                                                                                                if (!disregard)
                                                                                                                                {
                                                                                                                                    return useServerFileTime.ToString();
                                                                                                                                }

                                                                                                                                useServerFileTime = ab.s();
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                disregard = !ab.p("OpenFile") || !ab.x();
                                                                                                                                if (!disregard)
                                                                                                                                {
                                                                                                                                    // OpenFile passes directChannel's f() and B() as the
                                                                                                                                    // two path arguments of p, so directChannel must be
                                                                                                                                    // open. The handle bytes are returned as text
                                                                                                                                    // through Ghs.ai.
                                                                                                                                    return Ghs.ai(p(directChannel.f(), directChannel.B(), true));
                                                                                                                                }

                                                                                                                                disregard = !ab.p("CloseFile") || ab.x();
                                                                                                                                if (!disregard)
                                                                                                                                {
                                                                                                                                    // CloseFile turns the handle text back into bytes
                                                                                                                                    // with Ghs.aj and closes it with Vn.
                                                                                                                                    Vn(Ghs.aj(ab.k()));
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    disregard = !ab.p("SendFileData") || ab.x();
                                                                                                                                    if (!disregard)
                                                                                                                                    {
                                                                                                                                        data = Ghs.aj(ab.k());
                                                                                                                                        // SendFileData writes the bytes from Ghs.aj at
                                                                                                                                        // startByte through directChannel.R, using the same
                                                                                                                                        // channel values as OpenFile.
                                                                                                                                        directChannel.R(directChannel.f(), directChannel.B(), startByte, data.Length, data);
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        // Both names read or set the same useSftpChannel
                                                                                                                                        // flag.
                                                                                                                                        disregard = !ab.p("UseSFTPChannel") && !ab.p("EnableDirectUpload");
                                                                                                                                        if (!disregard)
                                                                                                                                        {
                                                                                                                                            disregard = !ab.x();
                                                                                                                                            if (!disregard)
                                                                                                                                            {
                                                                                                                                                return useSftpChannel.ToString();
                                                                                                                                            }

                                                                                                                                            useSftpChannel = ab.s();
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            disregard = !ab.p("IgnoreMkdirPathErrors");
                                                                                                                                            if (!disregard)
                                                                                                                                            {
                                                                                                                                                disregard = !ab.x();
                                                                                                                                                if (!disregard)
                                                                                                                                                {
                                                                                                                                                    return ignoreMkdirPathErrors.ToString();
                                                                                                                                                }

                                                                                                                                                ignoreMkdirPathErrors = ab.s();
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                disregard = !ab.p("CopyRemoteFile") || ab.x();
                                                                                                                                                if (!disregard)
                                                                                                                                                {
                                                                                                                                                    // The value becomes the destination, and action 27
                                                                                                                                                    // asks the server to copy remoteFile there.
                                                                                                                                                    copyDestination = ab.k();
                                                                                                                                                    RunAction(27);
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    disregard = !ab.p("CopyRemoteData") || ab.x();
                                                                                                                                                    if (!disregard)
                                                                                                                                                    {
                                                                                                                                                        // Both numbers are reset first, so a value left out
                                                                                                                                                        // of this call does not carry over from an earlier
                                                                                                                                                        // one.
                                                                                                                                                        copyLength = 0;
                                                                                                                                                        copyWriteOffset = 0;
                                                                                                                                                        options = Ghs.x(ab.k(), ";", true);
                                                                                                                                                        for (i = 0; i < options.Length; i++)
                                                                                                                                                        {
                                                                                                                                                            // Only the first "=" splits an option. Options
                                                                                                                                                            // without "=", or with it at position 0, are
                                                                                                                                                            // skipped, and keys are compared with Ghs.MH.
                                                                                                                                                            separator = options[i].IndexOf("=", System.StringComparison.Ordinal);
                                                                                                                                                            disregard = separator <= 0;
                                                                                                                                                            if (!disregard)
                                                                                                                                                            {
                                                                                                                                                                key = Ghs.m(options[i], 0, separator);
                                                                                                                                                                optionValue = Ghs.ys(options[i], separator + 1);
                                                                                                                                                                disregard = !Ghs.MH(key, "destfile");
                                                                                                                                                                if (!disregard)
                                                                                                                                                                {
                                                                                                                                                                    copyDestination = optionValue;
                                                                                                                                                                    continue;
                                                                                                                                                                }

                                                                                                                                                                disregard = !Ghs.MH(key, "length");
                                                                                                                                                                if (!disregard)
                                                                                                                                                                {
                                                                                                                                                                    try
                                                                                                                                                                    {
                                                                                                                                                                        // A value long.Parse cannot read sets the field to 0
                                                                                                                                                                        // instead of failing the call.
                                                                                                                                                                        copyLength = long.Parse(optionValue);
                                                                                                                                                                    }
                                                                                                                                                                    catch (System.Exception)
                                                                                                                                                                    {
                                                                                                                                                                        copyLength = 0;
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    disregard = !Ghs.MH(key, "writeoffset");
                                                                                                                                                                    if (!disregard)
                                                                                                                                                                    {
                                                                                                                                                                        try
                                                                                                                                                                        {
                                                                                                                                                                            copyWriteOffset = long.Parse(optionValue);
                                                                                                                                                                        }
                                                                                                                                                                        catch (System.Exception)
                                                                                                                                                                        {
                                                                                                                                                                            copyWriteOffset = 0;
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }

                                                                                                                                                        // Action 28 then opens both files and sends
                                                                                                                                                        // copy-data with these values.
                                                                                                                                                        RunAction(28);
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        return base.Ku(ab);
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached after every set or command branch that does not return a value itself.
            return "";
        }

        /// <summary>
        /// Builds one log line for a packet; ag marks an outgoing one. Outgoing buffers still start
        /// with the 4-byte length written by SendPacket, so their fields are read from offset 4,
        /// while incoming packets from IE hold only the body and are read from offset 0. aj asks
        /// for a hex dump of the body, and am allows that dump even for WRITE and DATA packets.
        /// </summary>
        public static string O(EoJ ab, bool ag, bool aj, bool am)
        {
            Gfi log = new Gfi();
            log.uJI("[SFTP] ");
            log.uJI((ag) ? "Outgoing" : "Incoming");
            log.uJI(" packet type ");
            int offset = ((ag) ? 4 : 0);
            string typeName = "------";
            int packetType = ab.D(offset) & 255;
            log.uJI("(" + packetType + ")");
            // Pads so names line up after the number: type 5 gives "(5)  : ", type 17 "(17) : ",
            // and type 101 "(101): ".
            log.uJI((packetType < 100) ? ((packetType >= 10) ? " : " : "  : ") : ": ");
            EoJ reader = new EoJ(ab.k());
            // The detail fields below are read through this separate reader, moved to offset,
            // rather than through ab.
            reader.yn(offset);
            bool disregard;
            byte typeByte = (byte) packetType;
            // The switch only names the type; types not listed keep "------".
            switch (typeByte)
            {
                case 1:
                    typeName = "SSH_FXP_INIT";
                    break;
                case 2:
                    typeName = "SSH_FXP_VERSION";
                    break;
                case 3:
                    typeName = "SSH_FXP_OPEN";
                    break;
                case 4:
                    typeName = "SSH_FXP_CLOSE";
                    break;
                case 5:
                    typeName = "SSH_FXP_READ";
                    break;
                case 6:
                    typeName = "SSH_FXP_WRITE";
                    break;
                case 7:
                    typeName = "SSH_FXP_LSTAT";
                    break;
                case 8:
                    typeName = "SSH_FXP_FSTAT";
                    break;
                case 9:
                    typeName = "SSH_FXP_SETSTAT";
                    break;
                case 10:
                    typeName = "SSH_FXP_FSETSTAT";
                    break;
                case 11:
                    typeName = "SSH_FXP_OPENDIR";
                    break;
                case 12:
                    typeName = "SSH_FXP_READDIR";
                    break;
                case 13:
                    typeName = "SSH_FXP_REMOVE";
                    break;
                case 14:
                    typeName = "SSH_FXP_MKDIR";
                    break;
                case 15:
                    typeName = "SSH_FXP_RMDIR";
                    break;
                case 16:
                    typeName = "SSH_FXP_REALPATH";
                    break;
                case 17:
                    typeName = "SSH_FXP_STAT";
                    break;
                case 18:
                    typeName = "SSH_FXP_RENAME";
                    break;
                case 19:
                    typeName = "SSH_FXP_READLINK";
                    break;
                case 20:
                    typeName = "SSH_FXP_SYMLINK";
                    break;
                case 101:
                    typeName = "SSH_FXP_STATUS";
                    break;
                case 102:
                    typeName = "SSH_FXP_HANDLE";
                    break;
                case 103:
                    typeName = "SSH_FXP_DATA";
                    break;
                case 104:
                    typeName = "SSH_FXP_NAME";
                    break;
                case 105:
                    typeName = "SSH_FXP_ATTRS";
                    break;
                case 200:
                    typeName = "SSH_FXP_EXTENDED";
                    break;
                case 201:
                    typeName = "SSH_FXP_EXTENDED_REPLY";
                    break;
            }
            log.uJI(typeName);
            // INIT and VERSION carry no request id, so for every other type the 4 bytes after the
            // type byte are printed as the id.
            disregard = ab.D(offset) == 1 || ab.D(offset) == 2;
            if (!disregard)
            {
                log.uJI(", RequestId: " + ab.f(offset + 1));
            }

            // Size counts from the type byte, so the length prefix of an outgoing buffer is left
            // out.
            log.uJI(", Size: " + (ab.e() - offset));
            long length = 0;
            long fileOffset = 0;
            byte[] handle = EUD.dyo;
            typeByte = ab.D(offset);
            // OPEN, LSTAT and STAT add the path; READ and WRITE add handle, offset and length;
            // HANDLE adds the handle and DATA the length. CLOSE and all other types add nothing.
            switch (typeByte)
            {
                case 3:
                    reader.Y();
                    reader.ee();
                    log.uJI(" (Path=" + reader.yB("UTF-8") + ")");
                    break;
                case 4:
                    break;
                case 5:
                {
                    reader.Y();
                    reader.ee();
                    handle = reader.eb();
                    fileOffset = reader.ef();
                    // The length is a 32-bit value read into an int. The mask prints it unsigned,
                    // so a raw -1 shows as 4294967295.
                    length = (long) reader.ee() & 4294967295L;
                    log.uJI(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + Ghs.ai(handle) + ")");
                    break;
                }
                case 6:
                {
                    reader.Y();
                    reader.ee();
                    handle = reader.eb();
                    fileOffset = reader.ef();
                    length = (long) reader.ee() & 4294967295L;
                    log.uJI(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + Ghs.ai(handle) + ")");
                    // WRITE bodies are dumped only when am is true; otherwise aj is cleared and
                    // the dump below is skipped.
                    disregard = am;
                    if (!disregard)
                    {
                        aj = false;
                    }

                    break;
                }
                case 7:
                    reader.Y();
                    reader.ee();
                    log.uJI(" (Path=" + reader.yB("UTF-8") + ")");
                    break;
                case 17:
                    reader.Y();
                    reader.ee();
                    log.uJI(" (Path=" + reader.yB("UTF-8") + ")");
                    break;
                case 102:
                    reader.Y();
                    reader.ee();
                    handle = reader.eb();
                    log.uJI(" (Handle=" + Ghs.ai(handle) + ")");
                    break;
                case 103:
                    reader.Y();
                    reader.ee();
                    log.uJI(" (Len=" + reader.ee() + ")");
                    disregard = am;
                    if (!disregard)
                    {
                        aj = false;
                    }

                    break;
            }

            // The dump covers the bytes from offset to the end and starts on a new line.
            disregard = !aj;
            if (!disregard)
            {
                MRD dump = new MRD();
                dump.O("\r\n");
                dump.Ox(ab.G(offset, ab.e() - offset));
                log.uJI(dump.O());
            }

            string result = log.R();
            return result;
        }

        /// <summary>
        /// Logs a packet only when rL() is above 1, and adds the dump when it is above 2; base.G()
        /// decides whether WRITE and DATA bodies are dumped. SendPacket logs every packet it sends,
        /// m every packet it takes.
        /// </summary>
        public void H(EoJ ab, bool ag)
        {
            bool disregard = rL() <= 1;
            if (!disregard)
            {
                XM(rL(), O(ab, ag, rL() > 2, base.G()), "Info");
            }
        }

        /// <summary>
        /// Only Ku's ResetRemotePath setting uses this setter; connect and action 11 assign
        /// remotePath directly after resolving it.
        /// </summary>
        private void SetRemotePath(string ab)
        {
            remotePath = ab;
        }

        /// <summary>
        /// Actions 3, 4 and 8 are the ones rr waits on instead of tearing the session down. The
        /// check is made under the lock so it does not read currentAction while RunAction is
        /// changing it.
        /// </summary>
        private bool IsTransferring()
        {
            bool result;
            lock (((EUD) this).g)
            {
                result = currentAction == 3 || currentAction == 4 || currentAction == 8;
            }

            return result;
        }

        /// <summary>
        /// Interrupt. Nothing happens when tA() is false, and only the first caller after an action
        /// starts gets past the interrupted flag. That caller pulses the lock so waiters in
        /// CheckInterrupted and the transfer loops wake and see the flag. With none of actions 3, 4
        /// or 8 running it calls base.rr and C(false, false) at once. Otherwise it lets the running
        /// loop notice the flag and, unless Ghp.l() equals C(), waits with rb() until currentAction
        /// changes.
        /// </summary>
        internal override void rr()
        {
            bool disregard = tA();
            if (!disregard)
            {
                return;
            }

            // Read before the lock below is taken, so a transfer that starts right after this line
            // is treated as idle.
            bool idle = !IsTransferring();
            lock (((EUD) this).g)
            {
                disregard = !interrupted;
                if (!disregard)
                {
                    return;
                }

                interrupted = true;
                Ghp.a(((EUD) this).g);
            }

            disregard = !idle;
            if (!disregard)
            {
                base.rr();
                C(false, false);
            }
            else
            {
                disregard = Ghp.l() == ((EUn) this).C();
                if (!disregard)
                {
                    // The action number is captured first, so the wait ends as soon as that action
                    // finishes, whatever currentAction becomes afterwards.
                    int action = currentAction;
                    while (currentAction == action)
                    {
                        rb();
                    }
                }
            }
        }

        /// <summary>
        /// Opens at most one direct channel; a second caller waits while openingChannel is set and
        /// then finds directChannel filled. The id search starts at V and wraps modulo ys(). For
        /// example, with V 3, ys() 4 and ids 3 and 0 in use, it tries 3, then 0, and takes 1. After
        /// coming back round to V it throws 1020. The new channel is registered in jre under its id
        /// and given the current settings before nd(this) is called.
        /// </summary>
        private void OpenDirectChannel()
        {
            lock (((EUD) this).g)
            {
                while (openingChannel)
                {
                    rb();
                }

                bool disregard = directChannel != null;
                if (!disregard)
                {
                    openingChannel = true;
                    try
                    {
                        disregard = directChannel != null;
                        if (!disregard)
                        {
                            int channelId = V;
                            while ((Ghp.l(jre, channelId.ToString())) != null)
                            {
                                channelId = (channelId + 1) % this.ys();
                                disregard = channelId != V;
                                if (!disregard)
                                {
                                    throw new MhD(1020, "No channels available.");
                                }
                            }

                            // V keeps the id just used, so the next search starts there.
                            V = channelId;
                            fP("Attempting to open \"session\" channel [" + channelId + "].");
                            directChannel = new Gtp((GtR) this, "session", channelId.ToString());
                            directChannel.O(channelId, yw(), yi());
                            Ghp.R(jre, channelId.ToString(), directChannel);
                            directChannel.w(overwrite);
                            directChannel.C(transferMode);
                            directChannel.n(allowBackslash);
                            directChannel.e(maxFileData);
                            directChannel.m(localEol);
                            directChannel.a(protocolVersion);
                            directChannel.Ji(channelWaitTime);
                            directChannel.z(sftpServerExec);
                            directChannel.nd(this);
                        }
                    }
                    finally
                    {
                        // Cleared in finally, so a failed open does not leave later callers
                        // waiting on the flag.
                        openingChannel = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one numbered action to completion on the calling thread. Under the lock it refuses
        /// a second action with 143, connects first when needed, and claims currentAction. The work
        /// runs outside that lock, but its helpers take it for each packet. An MhD from the work is
        /// reported through J and kept in lastError. The finally block restores the previous action
        /// and clears pendingPath before rethrowing, so the busy state is released even on failure.
        /// </summary>
        private void RunAction(int ab)
        {
            int previousAction;
            bool disregard;
            lock (((EUD) this).g)
            {
                previousAction = currentAction;
                disregard = ab != 0;
                if (!disregard)
                {
                    // Action 0 is an interrupt request. rr handles it without claiming
                    // currentAction, which is why it is allowed while another action runs.
                    rr();
                    return;
                }

                disregard = currentAction == 0;
                if (!disregard)
                {
                    // Because this throws unless currentAction is 0, previousAction is always 0
                    // for an action that goes ahead, and the finally block returns the object to
                    // idle.
                    throw new MhD(143, "Busy performing current action.");
                }

                // Connect, the no-op action 2, change directory and logoff run without a
                // connection; every other action needs tA() to be true. With autoConnect, the
                // nested D(1) runs a full connect action, which claims and releases currentAction
                // itself before this action claims it below.
                switch (ab)
                {
                    case 1:
                    case 2:
                    case 11:
                    case 26:
                        break;
                    default:
                        disregard = tA();
                        if (!disregard)
                        {
                            disregard = !autoConnect;
                            if (!disregard)
                            {
                                D(1);
                            }
                            else
                            {
                                throw new MhD(32000, "Connection disconnected.");
                            }
                        }

                        break;
                }

                currentAction = ab;
                // A new action starts with interrupted cleared, so an interrupt that arrived while
                // idle is discarded.
                interrupted = false;
            }

            rQ();
            lastError = null;
            try
            {
                switch (ab)
                {
                    case 1:
                    {
                        // Base SSH connect first; then an earlier direct channel is dropped and
                        // the SFTP session channel is opened.
                        base.ugI();
                        rQ();
                        directChannel = null;
                        sftpChannel = this.fq("session");
                        // When Ghs.LB is false for sftpServerExec the channel runs that command
                        // through "exec"; otherwise it asks for the "sftp" subsystem. If that
                        // request throws MhD, a "shell" request is sent instead and the handshake
                        // goes on over it.
                        try
                        {
                            disregard = !Ghs.LB(sftpServerExec);
                            if (disregard)
                            {
                                H(sftpChannel, "exec", sftpServerExec);
                            }
                            else
                            {
                                H(sftpChannel, "subsystem", "sftp");
                            }
                        }
                        catch (MhD)
                        {
                            fP("Request for sftp subsystem failed; attempting fallback.");
                            H(sftpChannel, "shell", (string) null);
                        }

                        // INIT carries only the offered version. SendPacket gives type 1 no
                        // request id, and m skips the id check for the VERSION reply of type 2.
                        EoJ initPacket = Gtl.i(1);
                        initPacket.yf(protocolVersion);
                        EoJ versionPacket = SendAndReceive(initPacket, 2, 0, "FXP initialization");
                        int serverVersion = versionPacket.ee();
                        // The lower version wins: offering 3 to a server that answers 6 gives 3,
                        // and offering 6 to one that answers 3 also gives 3.
                        g = System.Math.Min(protocolVersion, serverVersion);
                        // Above version 3 the VERSION reply may list extension name/data pairs.
                        // The loop reads pairs to the end, takes the "newline" value as serverEol,
                        // and stops at the first one.
                        disregard = g > 3;
                        if (disregard)
                        {
                            while ((versionPacket.f() < versionPacket.e()))
                            {
                                string extensionName = versionPacket.eH();
                                string extensionData = versionPacket.eH();
                                disregard = !extensionName.Equals("newline");
                                if (!disregard)
                                {
                                    serverEol = Ghs.aX(extensionData);
                                    break;
                                }
                            }
                        }

                        fP("Negotiated SFTP protocol draft version: " + g);
                        disregard = !useRealPath;
                        if (!disregard)
                        {
                            try
                            {
                                // The starting path gets a trailing slash where AppendSlash allows
                                // and is canonicalized. A failure is rethrown with the same code
                                // and the path in the message, so connect fails when the path
                                // cannot be resolved.
                                remotePath = RealPath(AppendSlash(remotePath));
                            }
                            catch (MhD resolveError)
                            {
                                string message = "Could not resolve initial remote path \"" + remotePath + "\": " + resolveError.H();
                                throw new MhD(resolveError.v(), message);
                            }
                        }

                        break;
                    }
                    case 26:
                        // Logoff is the base logoff, and action 2 does nothing beyond the checks
                        // above.
                        base.ugV();
                        break;
                    case 2:
                        break;
                    case 3:
                    {
                        // Download: asyncTransfer chooses the pipelined or the
                        // one-request-at-a-time loop; both read remoteFile/localFile or
                        // transferQueue.
                        disregard = !asyncTransfer;
                        if (!disregard)
                        {
                            DownloadAsync();
                        }
                        else
                        {
                            DownloadSync();
                        }

                        break;
                    }
                    case 4:
                    // Actions 4 and 5 share the upload code. Action 4 opens at startByte; action 5
                    // stats the remote file first and continues from the kdk value of its
                    // attributes.
                    case 5:
                    {
                        disregard = !asyncTransfer;
                        if (!disregard)
                        {
                            UploadAsync();
                        }
                        else
                        {
                            UploadSync();
                        }

                        break;
                    }
                    case 14:
                    {
                        // Action 14 opens the file with the mode Gtl.q gives action 14 and closes
                        // the handle at once, so it fails exactly when the open fails.
                        string path = "";
                        // Paths that start with the prefix from Gtl.w are used as they are; all
                        // others are joined to remotePath.
                        disregard = !pendingPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                        if (!disregard)
                        {
                            path = pendingPath;
                        }
                        else
                        {
                            path = Gtl.T(allowBackslash, remotePath, pendingPath);
                        }

                        Gta handle = null;
                        try
                        {
                            handle = OpenRemoteFile(path, 0);
                        }
                        finally
                        {
                            disregard = handle == null;
                            if (!disregard)
                            {
                                Vn(handle.O());
                            }
                        }

                        break;
                    }
                    case 6:
                    {
                        string path = "";
                        disregard = !pendingPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                        if (!disregard)
                        {
                            path = pendingPath;
                        }
                        else
                        {
                            path = Gtl.T(allowBackslash, remotePath, pendingPath);
                        }

                        EoJ packet = Gtl.i(13);
                        packet.U(path, rd());
                        // DELETE expects a STATUS of 0. Any other code throws 1103 from m, and
                        // RunAction rethrows it.
                        SendAndReceive(packet, 101, 0, "File delete");
                        break;
                    }
                    case 7:
                    {
                        // The new name comes from pendingPath and the old one from remoteFile,
                        // each joined to remotePath unless already absolute.
                        string newPath = pendingPath;
                        disregard = pendingPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                        if (!disregard)
                        {
                            newPath = Gtl.T(allowBackslash, remotePath, newPath);
                        }

                        // Servers at version 1 are refused with 1104 before anything is sent.
                        disregard = g != 1;
                        if (!disregard)
                        {
                            string message = "Server does not support renaming (version " + g + ").";
                            throw new MhD(1104, message);
                        }

                        string oldPath = Gtl.T(allowBackslash, remotePath, remoteFile);
                        EoJ packet = Gtl.i(18);
                        packet.U(oldPath, rd());
                        packet.U(newPath, rd());
                        SendAndReceive(packet, 101, 0, "File rename");
                        break;
                    }
                    case 8:
                    {
                        ListDirectory();
                        break;
                    }
                    case 9:
                    {
                        // Absolute targets, those starting with GUk.d, are built up from "/", and
                        // relative ones from remotePath, one component from Ghs.yG at a time.
                        string directory = null;
                        disregard = !pendingPath.StartsWith(GUk.d, System.StringComparison.Ordinal);
                        if (!disregard)
                        {
                            directory = "/";
                        }
                        else
                        {
                            directory = remotePath;
                        }

                        string[] parts = Ghs.yG(pendingPath, GUk.d);
                        EoJ packet;
                        // With ignoreMkdirPathErrors every parent gets an MKDIR whose error is
                        // ignored, and only the last component's MKDIR must succeed. For three
                        // components that means two tolerant requests and one that can throw.
                        disregard = !ignoreMkdirPathErrors;
                        if (!disregard)
                        {
                            for (int i = 0; i < parts.Length - 1; i++)
                            {
                                directory = Gtl.T(allowBackslash, directory, parts[i]);
                                packet = Gtl.i(14);
                                packet.U(directory, rd());
                                // After the path the request carries yf(0), followed by B(2) from
                                // version 4 on.
                                packet.yf(0);
                                if (g >= 4)
                                {
                                    packet.B(2);
                                }

                                try
                                {
                                    SendAndReceive(packet, 101, 0, "Make directory");
                                }
                                catch (MhD)
                                {
                                }
                            }

                            directory = Gtl.T(allowBackslash, directory, parts[parts.Length - 1]);
                            packet = Gtl.i(14);
                            packet.U(directory, rd());
                            packet.yf(0);
                            if (g >= 4)
                            {
                                packet.B(2);
                            }

                            SendAndReceive(packet, 101, 0, "Make directory");
                        }
                        else
                        {
                            // Otherwise each component is checked with Vi and only missing ones
                            // are created, so an existing path is not an error, while a failing
                            // MKDIR throws.
                            for (int j = 0; j < parts.Length; j++)
                            {
                                directory = Gtl.T(allowBackslash, directory, parts[j]);
                                disregard = Vi(directory);
                                if (!disregard)
                                {
                                    packet = Gtl.i(14);
                                    packet.U(directory, rd());
                                    packet.yf(0);
                                    if (g >= 4)
                                    {
                                        packet.B(2);
                                    }

                                    SendAndReceive(packet, 101, 0, "Make directory");
                                }
                            }
                        }

                        break;
                    }
                    case 10:
                    {
                        string path = "";
                        // The absolute test here uses GUk.d, not the Gtl.w prefix used by the file
                        // actions.
                        disregard = !pendingPath.StartsWith(GUk.d, System.StringComparison.Ordinal);
                        if (!disregard)
                        {
                            path = pendingPath;
                        }
                        else
                        {
                            path = Gtl.T(allowBackslash, remotePath, pendingPath);
                        }

                        EoJ packet = Gtl.i(15);
                        packet.U(path, rd());
                        SendAndReceive(packet, 101, 0, "Remove directory");
                        break;
                    }
                    case 11:
                    {
                        // An empty path means ".", which keeps remotePath; anything else is joined
                        // to remotePath. When connected with useRealPath set, the result is
                        // canonicalized, which makes a missing directory an error. When not
                        // connected the path is stored without checks. The cached listing is
                        // cleared either way.
                        string path = pendingPath;
                        disregard = path != null && path.Length != 0;
                        if (!disregard)
                        {
                            path = ".";
                        }

                        // Without a remotePath the path is taken as given.
                        disregard = remotePath == null || remotePath.Length <= 0;
                        if (!disregard)
                        {
                            path = path.Equals(".") ? remotePath : Gtl.T(allowBackslash, remotePath, path);
                        }

                        disregard = !tA() || !useRealPath;
                        if (!disregard)
                        {
                            path = RealPath(AppendSlash(path));
                        }

                        remotePath = path;
                        directoryEntries.Clear();
                        break;
                    }
                    case 12:
                    {
                        // Action 12 fails with 1100 when no attributes are set.
                        disregard = !(fileAttributes == null);
                        if (!disregard)
                        {
                            string message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                            throw new MhD(1100, message);
                        }

                        Gta handle = null;
                        try
                        {
                            disregard = directChannel == null;
                            if (!disregard)
                            {
                                // An open direct channel is told the current path and file through
                                // B before the attributes are sent.
                                directChannel.B(remotePath, remoteFile);
                            }

                            // From version 4 the file is opened at startByte and FSETSTAT is sent
                            // on its handle; below 4, SETSTAT names the joined path.
                            disregard = g < 4;
                            if (!disregard)
                            {
                                handle = OpenRemoteFile(remoteFile, startByte);
                            }

                            EoJ packet;
                            disregard = handle == null;
                            if (!disregard)
                            {
                                packet = Gtl.i(10);
                                packet.yx(handle.O());
                            }
                            else
                            {
                                string path = Gtl.T(allowBackslash, remotePath, remoteFile);
                                packet = Gtl.i(9);
                                packet.U(path, rd());
                            }

                            // The attributes write themselves into the packet in the layout for
                            // version g.
                            fileAttributes.p(packet, g);
                            SendAndReceive(packet, 101, 0, "Set file properties");
                        }
                        finally
                        {
                            // The handle is closed only when it was opened (version 4 and above)
                            // and the connection is still up.
                            disregard = g < 4 || !tA() || handle == null;
                            if (!disregard)
                            {
                                Vn(handle.O());
                            }
                        }

                        // Reading back afterwards makes fileAttributes show what the server
                        // stored, not what was sent.
                        fileAttributes = GetFileAttributes(remoteFile, getSymLinkAttrs);
                        break;
                    }
                    case 13:
                    {
                        // Action 13 fetches with STAT or LSTAT as getSymLinkAttrs selects, or by a
                        // directory scan when useFxpStat is false.
                        fileAttributes = GetFileAttributes(remoteFile, getSymLinkAttrs);
                        break;
                    }
                    case 15:
                    {
                        CheckFileHash();
                        break;
                    }
                    case 16:
                    {
                        QuerySpaceInfo();
                        break;
                    }
                    case 27:
                    {
                        MB();
                        break;
                    }
                    case 28:
                    {
                        MG();
                        break;
                    }
                }
            }
            catch (MhD mhD)
            {
                // Reported to the listener here, then rethrown from the finally block below.
                J(mhD.v(), mhD.H());
                lastError = mhD;
            }
            finally
            {
                // rI() runs first; then, under the lock, pendingPath, currentAction and the
                // rethrow are handled. directChannel.uFu() runs only when no error is rethrown,
                // because the throw leaves the finally block early.
                rI();
                lock (((EUD) this).g)
                {
                    // Connect keeps pendingPath, and every other action uses it up.
                    disregard = currentAction == 1;
                    if (!disregard)
                    {
                        pendingPath = "";
                    }

                    currentAction = previousAction;
                    disregard = lastError == null || suppressErrors;
                    if (!disregard)
                    {
                        throw lastError;
                    }

                    ((EUD) this).Y();
                }

                disregard = directChannel == null;
                if (!disregard)
                {
                    directChannel.uFu();
                }
            }
        }

        /// <summary>
        /// Returns attributes for ab, joined to remotePath when needed, with ag choosing LSTAT over
        /// STAT. When useFxpStat is false it lists remotePath and returns the entry whose name
        /// equals remoteFile (not ab), or null when no entry matches.
        /// </summary>
        private GtB GetFileAttributes(string ab, bool ag)
        {
            bool disregard = ab.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
            if (!disregard)
            {
                ab = Gtl.T(allowBackslash, remotePath, ab);
            }

            disregard = !useFxpStat;
            if (!disregard)
            {
                EoJ request = Gtl.i((ag) ? (byte) 7 : (byte) 17);
                request.U(ab, rd());
                disregard = g < 4;
                if (!disregard)
                {
                    request.yf(65535);
                }

                // The reply must be ATTRS. A STATUS with any non-zero code throws 1103 from m.
                EoJ reply = SendAndReceive(request, 105, 0, "Get file properties");
                GtB result = new GtB(reply, g);
                return result;
            }

            VC(remotePath);
            bool done = false;
            try
            {
                do
                {
                    CheckInterrupted();
                    EoJ request = Gtl.i(12);
                    request.yx(directoryHandle);
                    // READDIR accepts a NAME reply or a STATUS with code 1 without error; a STATUS
                    // reply ends the scan.
                    EoJ reply = SendAndReceive(request, 104, 1, "Read remote directory");
                    disregard = GtR.fL(reply) != 104;
                    if (!disregard)
                    {
                        int count = reply.ee();
                        for (int i = 0; i < count; i++)
                        {
                            string name = reply.yB(rd());
                            if (g <= 3)
                            {
                                // At version 3 and below each entry has a long name after the file
                                // name, which is read here and discarded.
                                reply.yB(rd());
                            }

                            GtB attributes = new GtB(reply, g);
                            disregard = !name.Equals(remoteFile);
                            if (disregard)
                            {
                                continue;
                            }

                            return attributes;
                        }
                    }
                    else
                    {
                        disregard = GtR.fL(reply) != 101;
                        if (!disregard)
                        {
                            done = true;
                        }
                    }
                } while (!done);
            }
            finally
            {
                // The directory handle is closed even when a match returns early or a request
                // throws.
                Mq();
            }

            return null;
        }

        /// <summary>
        /// Asks the server, through the "check-file-handle" extension, for a hash of remoteFile
        /// opened at startByte, then hashes localFile with the algorithm the server chose. md5 is
        /// left out of the offered list when EUD.dyv is true. A mismatch throws 1109, and the
        /// remote handle is always closed.
        /// </summary>
        private void CheckFileHash()
        {
            Gta handle = null;
            try
            {
                handle = OpenRemoteFile(remoteFile, startByte);
                EoJ request = Gtl.i(200);
                request.yG("check-file-handle");
                request.yx(handle.O());
                request.yG(EUD.dyv
                    ? "sha256,sha224,sha384,sha512,sha1"
                    : "sha256,sha224,sha384,sha512,sha1,md5");
                // The request ends with the values 0, 0 and 0 written by ym, ym and yf.
                request.ym(0);
                request.ym(0);
                request.yf(0);
                EoJ reply = SendAndReceive(request, 201, 0, "Check file hash");
                // The reply gives the chosen algorithm name first, then the hash bytes.
                string hashName = reply.eH();
                byte[] remoteHash = reply.yn(reply.q());
                GhJ localHash = new GhJ();
                long fileSize;
                try
                {
                    fileSize = new GfU(localFile).f();
                    // Errors here are swallowed; the comparison below then decides the result with
                    // whatever localHash holds.
                    localHash.f(Gtl.R(localFile, 0, fileSize, hashName));
                }
                catch (System.Exception)
                {
                }

                bool matches;
                // The bytes are compared only when the lengths agree; a full match returns
                // quietly, and every other case reaches the throw.
                bool disregard = !(localHash.Y() == remoteHash.Length);
                if (!disregard)
                {
                    matches = true;
                    for (int i = 0; i < remoteHash.Length; i++)
                    {
                        disregard = localHash.pX(i) == remoteHash[i];
                        if (!disregard)
                        {
                            matches = false;
                            break;
                        }
                    }

                    disregard = !matches;
                    if (!disregard)
                    {
                        return;
                    }
                }

                throw new MhD(1109, "Hashes do not match. The remote file is different from the localfile.");
            }
            finally
            {
                if (handle != null)
                {
                    Vn(handle.O());
                }
            }
        }

        private void QuerySpaceInfo()
        {
            EoJ request = Gtl.i(200);
            request.yG("statvfs@openssh.com");
            request.yG(remotePath);
            EoJ reply = new EoJ();
            try
            {
                reply = SendAndReceive(request, 201, 0, "Statvfs");
                long blockSize = 0;
                long totalBlocks = 0;
                long freeBlocks = 0;
                // Of the eleven 64-bit fields only the first, third and fourth are used, as block
                // size, total blocks and free blocks. With 4096, 1000 and 250 the results are
                // 4096000 total and 1024000 free.
                blockSize = reply.ef();
                reply.ef();
                totalBlocks = reply.ef();
                freeBlocks = reply.ef();
                reply.ef();
                reply.ef();
                reply.ef();
                reply.ef();
                reply.ef();
                reply.ef();
                reply.ef();
                freeSpace = freeBlocks * blockSize;
                totalSpace = totalBlocks * blockSize;
                // Success returns here, so the second extension is tried only after a failure.
                return;
            }
            catch (System.Exception ex)
            {
                freeSpace = (totalSpace = 0);
                // The exception's hash code is used as the report code.
                J(ex.GetHashCode(), MhD.U(ex));
            }

            request = Gtl.i(200);
            request.yG("space-available");
            request.yG(remotePath);
            reply = new EoJ();
            try
            {
                reply = SendAndReceive(request, 201, 0, "Query avaliable space");
            }
            catch (System.Exception ex)
            {
                freeSpace = (totalSpace = 0);
                J(ex.GetHashCode(), MhD.U(ex));
                return;
            }

            try
            {
                long bytesOnDevice = 0;
                long unusedBytesOnDevice = 0;
                long bytesAvailableToUser = 0;
                long unusedBytesAvailableToUser = 0;
                bytesOnDevice = reply.ef();
                unusedBytesOnDevice = reply.ef();
                bytesAvailableToUser = reply.ef();
                unusedBytesAvailableToUser = reply.ef();
                reply.ee();
                // Device-wide figures are used when positive; otherwise the user figures. The
                // trailing 32-bit field is read but not used.
                freeSpace = ((unusedBytesOnDevice > 0) ? unusedBytesOnDevice : unusedBytesAvailableToUser);
                totalSpace = ((bytesOnDevice > 0) ? bytesOnDevice : bytesAvailableToUser);
            }
            catch (System.Exception)
            {
                freeSpace = (totalSpace = 0);
            }
        }

        /// <summary>
        /// Server-side copy through the "copy-file" extension. Both names are joined to remotePath
        /// unless already absolute, and the overwrite flag is sent with them. A non-zero STATUS
        /// throws from m.
        /// </summary>
        public void MB()
        {
            string sourcePath = remoteFile;
            bool flag = sourcePath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
            if (!flag)
            {
                sourcePath = Gtl.T(allowBackslash, remotePath, remoteFile);
            }

            string destinationPath = copyDestination;
            flag = destinationPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
            if (!flag)
            {
                destinationPath = Gtl.T(allowBackslash, remotePath, copyDestination);
            }

            EoJ request = Gtl.i(200);
            request.yG("copy-file");
            request.yG(sourcePath);
            request.yG(destinationPath);
            request.e(overwrite);
            SendAndReceive(request, 101, 0, "Copy remote file");
        }

        /// <summary>
        /// Server-side copy of a byte range through "copy-data". Both files are opened through
        /// OpenRemoteFile, with currentAction set to 3 for the source and 4 for the destination so
        /// that each open is built as for a download or an upload, and it is put back to 28
        /// afterwards. The request sends the source handle, startByte, copyLength, the destination
        /// handle and copyWriteOffset, and both handles are closed whatever happens.
        /// </summary>
        public void MG()
        {
            Gta source = null;
            Gta destination = null;
            bool flag;
            try
            {
                string sourcePath = remoteFile;
                flag = sourcePath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                if (!flag)
                {
                    sourcePath = Gtl.T(allowBackslash, remotePath, remoteFile);
                }

                try
                {
                    // Action 3 also makes OpenRemoteFile stat the source first; a stat or open
                    // error skips the destination and goes to the finally block.
                    currentAction = 3;
                    source = OpenRemoteFile(sourcePath, 0);
                }
                finally
                {
                    currentAction = 28;
                }

                string destinationPath = copyDestination;
                flag = destinationPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                if (!flag)
                {
                    destinationPath = Gtl.T(allowBackslash, remotePath, copyDestination);
                }

                try
                {
                    currentAction = 4;
                    destination = OpenRemoteFile(destinationPath, copyWriteOffset);
                }
                finally
                {
                    currentAction = 28;
                }

                EoJ request = Gtl.i(200);
                request.yG("copy-data");
                request.yx(source.O());
                request.ym(startByte);
                request.ym(copyLength);
                request.yx(destination.O());
                request.ym(copyWriteOffset);
                SendAndReceive(request, 101, 0, "Copy remote data");
            }
            finally
            {
                flag = source == null;
                if (!flag)
                {
                    CloseHandle(source.O());
                }

                flag = destination == null;
                if (!flag)
                {
                    CloseHandle(destination.O());
                }
            }
        }

        /// <summary>
        /// Sends one request and returns its reply. ag is the expected reply type and aj a status
        /// code accepted without error. The expected id is requestId as SendPacket leaves it, that
        /// is, the id just sent. lastStatusCode is cleared first, so any status read afterwards
        /// belongs to this reply.
        /// </summary>
        private EoJ SendAndReceive(EoJ ab, byte ag, int aj, string am)
        {
            EoJ result;
            try
            {
                lock (((EUD) this).g)
                {
                    waitingForPacket = true;
                    lastStatusCode = 0;
                }

                SendPacket(ab);
                result = m(ag, aj, requestId, am);
            }
            finally
            {
                lock (((EUD) this).g)
                {
                    waitingForPacket = false;
                    // The pulse wakes threads waiting on the lock in rb() loops, such as
                    // SendPacket callers and rr.
                    Ghp.a(((EUD) this).g);
                }
            }

            return result;
        }

        /// <summary>
        /// Sends caller-supplied bytes from ex(ab) behind a 4-byte zero placeholder that SendPacket
        /// overwrites with the length. SendPacket also writes a new request id at offset 5 unless
        /// the first payload byte is 1, so the payload must start with a type byte and room for a
        /// 4-byte id. Passing -1 as the accepted status skips m's type and status checks but keeps
        /// the id check. The reply comes back as text through eG.
        /// </summary>
        private string SendRawPacket(string ab)
        {
            byte[] payload = ex(ab);
            EoJ request = new EoJ();
            request.yf(0);
            request.j(payload);
            EoJ reply = SendAndReceive(request, 0, -1, "");
            string result = eG(reply.k());
            return result;
        }

        protected internal override bool ugL()
        {
            bool result = base.ugL() && !jtt;
            return result;
        }

        /// <summary>
        /// Lets only one writer in at a time: under the lock it waits with rb() while another
        /// packet is being sent and until ugL() is true, then claims the channel. The packet is
        /// logged and the claim released in finally, so a failed write still frees the channel and
        /// wakes waiters.
        /// </summary>
        private void SendPacket(EoJ ab)
        {
            bool disregard;
            lock (((EUD) this).g)
            {
                while (sending)
                {
                    rb();
                }

                disregard = sending;
                if (!disregard)
                {
                    while ((!ugL()))
                    {
                        rb();
                    }
                }

                sending = true;
            }

            try
            {
                // The 32-bit length at offset 0 is the buffer size minus the 4 prefix bytes, so a
                // 13-byte buffer gets 9.
                ab.q(0, (long) (ab.e() - 4));
                // Every type except INIT (1) increments requestId and writes it at offset 5. The
                // INIT handshake therefore uses no id, and the first request gets id 1 after a
                // Reset.
                disregard = ab.D(4) == 1;
                if (!disregard)
                {
                    ab.q(5, (long) (requestId = requestId + 1));
                }

                sftpChannel.e(ab.G(), 0, ab.e());
            }
            finally
            {
                H(ab, true);
                lock (((EUD) this).g)
                {
                    sending = false;
                    Ghp.a(((EUD) this).g);
                }
            }
        }

        /// <summary>
        /// Takes the next queued packet and checks it. ab is the expected type; ag is a status code
        /// accepted besides 0, with -1 skipping type and status checks; aj is the expected request
        /// id; am is the label in error texts. It waits under the lock until a packet is queued and
        /// throws 1001 if tA() turns false. Any reply except VERSION must carry id aj or 1105 is
        /// thrown.
        /// </summary>
        protected internal EoJ m(int ab, int ag, int aj, string am)
        {
            string text;
            bool disregard;
            EoJ packet;
            lock (((EUD) this).g)
            {
                waitingForPacket = true;
                try
                {
                    while (receivedPackets.Count == 0)
                    {
                        rb();
                        disregard = tA();
                        if (!disregard)
                        {
                            text = "Encountered error while waiting for packet: server disconnected.";
                            throw new MhD(1001, text);
                        }
                    }
                }
                finally
                {
                    waitingForPacket = false;
                    Ghp.a(((EUD) this).g);
                }
            }

            packet = null;
            // Removed before checking, so a rejected packet is consumed and does not block later
            // replies.
            packet = (EoJ) receivedPackets[0];
            receivedPackets.RemoveAt(0);
            int packetType = GtR.fL(packet);
            try
            {
                disregard = packetType == 2;
                if (!disregard)
                {
                    lastResponseId = packet.ee();
                    disregard = lastResponseId == aj;
                    if (!disregard)
                    {
                        object[] obj = new object[]
                        {
                            am,
                            " failed: received invalid response from server (expected response id ",
                            aj,
                            "; received ",
                            lastResponseId,
                            ")."
                        };
                        text = string.Concat(obj);
                        throw new MhD(1105, text);
                    }
                }

                disregard = ag == -1;
                if (!disregard)
                {
                    // STATUS replies are accepted whatever ab is. Callers such as the READDIR
                    // loops check the returned type to tell data from an accepted status.
                    disregard = packetType != 101;
                    if (!disregard)
                    {
                        lastStatusCode = packet.ee();
                        disregard = lastStatusCode == 0 || lastStatusCode == ag;
                        if (!disregard)
                        {
                            string statusMessage = null;
                            // Versions 1 and 2 carry no message text, so Gtl.w builds one from the
                            // code; later versions read the server's text.
                            disregard = g > 2;
                            if (!disregard)
                            {
                                statusMessage = Gtl.w(lastStatusCode);
                            }
                            else
                            {
                                statusMessage = packet.yB(rd());
                            }

                            object[] obj2 = new object[]
                            {
                                am,
                                " failed [",
                                lastStatusCode,
                                "]"
                            };
                            text = string.Concat(obj2);
                            disregard = statusMessage == null || statusMessage.Length <= 0;
                            if (!disregard)
                            {
                                text = text + ": " + statusMessage;
                            }

                            // For example, the label "File delete" with code 2 and no text gives
                            // "File delete failed [2]."
                            disregard = text.EndsWith(".", System.StringComparison.Ordinal);
                            if (!disregard)
                            {
                                text += ".";
                            }

                            throw new MhD(1103, text);
                        }
                    }
                    else
                    {
                        disregard = packetType == ab;
                        if (!disregard)
                        {
                            object[] obj3 = new object[]
                            {
                                am,
                                " failed: received invalid response from server (expected response type ",
                                ab,
                                "; received ",
                                packetType,
                                ")."
                            };
                            text = string.Concat(obj3);
                            throw new MhD(1105, text);
                        }
                    }
                }

                // Before returning, it waits with rb() while sftpChannel.eB() is 0 or less.
                while ((sftpChannel.eB() <= 0))
                {
                    rb();
                }
            }
            finally
            {
                // Every packet taken is logged, including one that caused an error.
                H(packet, false);
            }

            EoJ result = packet;
            return result;
        }

        /// <summary>
        /// Sends CLOSE only when connected, and only when GhJ.n reports the handle differs from
        /// EUD.dyo, so closing the reset directoryHandle does nothing. A non-zero STATUS throws.
        /// </summary>
        private void CloseHandle(byte[] ab)
        {
            bool disregard = !tA();
            if (disregard)
            {
                return;
            }

            disregard = GhJ.n(ab, EUD.dyo);
            if (!disregard)
            {
                EoJ request = Gtl.i(4);
                request.yx(ab);
                SendAndReceive(request, 101, 0, "Close file handle");
            }
        }

        /// <summary>
        /// Final cleanup for a list of transfers: each whose k() is false gets z(), and each with a
        /// non-empty handle is closed through Vn while connected. A close error propagates and
        /// stops the loop.
        /// </summary>
        private void CloseTransfers(Ecf ab)
        {
            int i = 0;
            while ((i < ab.Count))
            {
                Gta transfer = (Gta) ab[i];
                bool disregard = transfer.k();
                if (!disregard)
                {
                    transfer.z();
                }

                disregard = transfer.O() == null || transfer.O().Length <= 0 || !tA();
                if (!disregard)
                {
                    Vn(transfer.O());
                }

                i++;
            }
        }

        /// <summary>
        /// Opens a directory for reading: through the direct channel with wK, or with OPENDIR,
        /// keeping the returned handle in directoryHandle for the READDIR loops and Mq.
        /// </summary>
        public void VC(string ab)
        {
            bool disregard = !useSftpChannel;
            if (!disregard)
            {
                directChannel.wK(ab);
            }
            else
            {
                EoJ request = Gtl.i(11);
                request.U(ab, rd());
                EoJ reply = SendAndReceive(request, 102, 0, "Open remote directory");
                directoryHandle = reply.eb();
            }
        }

        /// <summary>
        /// Closes the handle opened by VC and resets directoryHandle, so a second close does
        /// nothing.
        /// </summary>
        public void Mq()
        {
            bool disregard = !useSftpChannel;
            if (!disregard)
            {
                directChannel.MD();
            }
            else
            {
                CloseHandle(directoryHandle);
                directoryHandle = EUD.dyo;
            }
        }

        /// <summary>
        /// Lists remotePath and passes each entry that survives the masks to Vp. It throws 1106
        /// when remotePath is null or empty, sends a start event through l and an end event through
        /// R, and reads until a STATUS reply or an empty NAME. The directory handle is closed in
        /// finally, but the end event is sent only when the listing completes.
        /// </summary>
        private void ListDirectory()
        {
            directoryEntries.Clear();
            bool disregard = remotePath == null || remotePath.Length <= 0;
            if (disregard)
            {
                string text = "You must set RemotePath before attempting to list the directory.";
                throw new MhD(1106, text);
            }

            VC(remotePath);
            bool done = false;
            try
            {
                l(1, "", remotePath);
                do
                {
                    CheckInterrupted();
                    EoJ request = Gtl.i(12);
                    request.yx(directoryHandle);
                    EoJ reply = SendAndReceive(request, 104, 1, "Read remote directory");
                    disregard = GtR.fL(reply) != 104;
                    if (!disregard)
                    {
                        int count = reply.ee();
                        // A NAME with no entries ends the loop after the empty entry pass below.
                        if (count == 0)
                        {
                            XM(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
                            done = true;
                        }

                        for (int i = 0; i < count; i++)
                        {
                            string fileName = reply.yB(rd());
                            string longName = fileName;
                            if (g <= 3)
                            {
                                longName = reply.yB(rd());
                            }

                            GtB attributes = new GtB(reply, g);
                            // Set only while this entry is handled, so Attr* settings read inside
                            // listener callbacks describe it; it is cleared afterwards.
                            currentAttributes = attributes;
                            // The Eol is built from the long name, the file name, the t, kdj and
                            // kdk fields, and VG of kdn.
                            Eol entry = new Eol(longName, fileName, attributes.t, attributes.kdj, attributes.kdk, VG(attributes.kdn));
                            // When Ghs.LB holds for both remoteFile and excludeFileMask, every
                            // entry is kept without mask tests.
                            bool matches = Ghs.LB(remoteFile) && Ghs.LB(excludeFileMask);
                            disregard = matches;
                            if (!disregard)
                            {
                                // With a delimiter, remoteFile is split by Ghs.x and any matching
                                // part includes the entry; then any match among the
                                // excludeFileMask parts drops it. Without a delimiter each mask is
                                // used whole. In both cases a remoteFile for which LB holds
                                // includes every name before exclusions are applied.
                                disregard = Ghs.LB(fileMaskDelimiter);
                                if (!disregard)
                                {
                                    disregard = Ghs.LB(remoteFile);
                                    if (!disregard)
                                    {
                                        string[] masks = Ghs.x(remoteFile, fileMaskDelimiter, true);
                                        for (int j = 0; j < masks.Length; j++)
                                        {
                                            matches = Ghn.f(fileName, masks[j], ignoreMaskCase);
                                            if (matches)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        matches = true;
                                    }

                                    disregard = Ghs.LB(excludeFileMask);
                                    if (!disregard)
                                    {
                                        string[] excludeMasks = Ghs.x(excludeFileMask, fileMaskDelimiter, true);
                                        bool excluded = false;
                                        for (int k = 0; k < excludeMasks.Length; k++)
                                        {
                                            excluded = Ghn.f(fileName, excludeMasks[k], ignoreMaskCase);
                                            if (excluded)
                                            {
                                                break;
                                            }
                                        }

                                        disregard = !excluded;
                                        if (!disregard)
                                        {
                                            matches = false;
                                        }
                                    }
                                }
                                else
                                {
                                    disregard = Ghs.LB(remoteFile);
                                    if (!disregard)
                                    {
                                        matches = Ghn.f(fileName, remoteFile, ignoreMaskCase);
                                    }
                                    else
                                    {
                                        matches = true;
                                    }

                                    disregard = Ghs.LB(excludeFileMask);
                                    if (!disregard)
                                    {
                                        bool excluded = Ghn.f(fileName, excludeFileMask, ignoreMaskCase);
                                        disregard = !excluded;
                                        if (!disregard)
                                        {
                                            matches = false;
                                        }
                                    }
                                }
                            }

                            disregard = !matches;
                            if (!disregard)
                            {
                                Vp(entry);
                            }

                            // Cleared so Attr* queries outside a callback answer "" or "-1".
                            currentAttributes = null;
                        }
                    }
                    else
                    {
                        disregard = GtR.fL(reply) != 101;
                        if (!disregard)
                        {
                            done = true;
                        }
                    }
                } while (!done);
            }
            finally
            {
                Mq();
            }

            // The end event is sent after Mq has closed the handle.
            R(1, "", remotePath);
        }

        /// <summary>
        /// Opens a remote file at offset 0 and returns the raw handle. aj false builds the OPEN as
        /// action 3 would, true as action 4. With the direct channel, the channel's C performs the
        /// open.
        /// </summary>
        public byte[] p(string ab, string ag, bool aj)
        {
            bool disregard = !useSftpChannel;
            byte[] result;
            if (!disregard)
            {
                result = directChannel.C(ab, ag, aj);
            }
            else
            {
                // Here Gtl.q gets ab as the directory and ag as the name, with the current
                // version, mode and overwrite settings.
                EoJ request = Gtl.q(ab, ag, (!aj) ? 3 : 4, 0, g, transferMode, overwrite, allowBackslash, EUD.dys, rd());
                EoJ reply = SendAndReceive(request, 102, 0, "Open remote file");
                result = reply.eb();
            }

            return result;
        }

        /// <summary>
        /// Opens ab with the mode for currentAction and start offset ag through Gtl.q, which is
        /// given remotePath as the directory, and wraps the handle in a Gta. Action 3, and action 5
        /// when Vi finds the file, fetch attributes first. Those attributes set the transfer's size
        /// and times, and for action 5 the position starts at their kdk value instead of ag. An
        /// empty name throws 1107.
        /// </summary>
        private Gta OpenRemoteFile(string ab, long ag)
        {
            bool disregard = ab.Length == 0;
            if (disregard)
            {
                string text = "You must set RemoteFile before attempting a download or upload.";
                throw new MhD(1107, text);
            }

            GtB attributes = null;
            disregard = currentAction != 3 && (currentAction != 5 || !Vi(ab));
            if (!disregard)
            {
                attributes = GetFileAttributes(ab, false);
            }

            EoJ request = Gtl.q(remotePath, ab, currentAction, ag, g, transferMode, overwrite, allowBackslash, EUD.dys, rd());
            EoJ reply = SendAndReceive(request, 102, 0, "Open remote file");
            Gta transfer = new Gta(ab, reply.eb());
            disregard = currentAction != 5 || attributes == null;
            if (!disregard)
            {
                transfer.j(attributes.kdk);
            }
            else
            {
                transfer.j(ag);
            }

            // Each transfer keeps its own copy of the limit in P.
            transfer.P = transferLimit;
            disregard = attributes == null;
            if (!disregard)
            {
                transfer.p(attributes.kdk);
                transfer.i(attributes.kdn);
                transfer.k(attributes.H);
                transfer.T(attributes.b);
            }

            Gta result = transfer;
            return result;
        }

        /// <summary>
        /// Closes a handle through whichever channel is in use.
        /// </summary>
        public void Vn(byte[] ab)
        {
            bool disregard = !useSftpChannel;
            if (!disregard)
            {
                directChannel.wx(ab);
            }
            else
            {
                CloseHandle(ab);
            }
        }

        /// <summary>
        /// Starts queued pairs for the sync loops while at least two names remain and fewer than
        /// simultaneousTransferLimit transfers run; with limit 5 and 4 running, only one pair
        /// starts. A download opens the remote file and then creates the local one; an upload opens
        /// the local input first. A failing pair is reported through s with both names and skipped,
        /// having already left the queue.
        /// </summary>
        private void StartQueuedTransfers(Ecf ab)
        {
            bool disregard;
            lock (((EUD) this).g)
            {
                while (transferQueue.Count >= 2 && ab.Count < simultaneousTransferLimit)
                {
                    // A lost connection throws 32000 and stops the whole transfer instead of
                    // failing pair by pair.
                    disregard = tA();
                    if (!disregard)
                    {
                        string text = "Connection closed unexpectedly.";
                        throw new MhD(32000, text);
                    }

                    string remoteName = (string) transferQueue[0];
                    string localName = (string) transferQueue[1];
                    transferQueue.RemoveAt(0);
                    transferQueue.RemoveAt(0);
                    try
                    {
                        Gta transfer = null;
                        disregard = currentAction != 3;
                        if (!disregard)
                        {
                            transfer = OpenRemoteFile(remoteName, 0);
                            transfer.G(localName, overwrite);
                            l(1, transfer.s(), transfer.R());
                        }
                        else
                        {
                            long[] fileSize = new long[1];
                            Ecq input = null;
                            try
                            {
                                input = Gta.k(localName, fileSize, 0);
                                transfer = OpenRemoteFile(remoteName, 0);
                                transfer.B(localName, input, true);
                                transfer.p(fileSize[0]);
                                l(0, transfer.s(), transfer.R());
                            }
                            catch (MhD mhD)
                            {
                                // On failure the local input is closed before the error is
                                // rethrown to the outer catch, so the file is not left open.
                                disregard = input == null;
                                if (!disregard)
                                {
                                    try
                                    {
                                        input.ZI();
                                    }
                                    catch (System.IO.IOException)
                                    {
                                    }
                                }

                                throw mhD;
                            }
                        }

                        disregard = transfer == null;
                        if (!disregard)
                        {
                            ab.Add(transfer);
                        }
                    }
                    catch (MhD mhD)
                    {
                        s(mhD.v(), mhD.H(), localName, remoteName);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a symbolic link with READLINK and needs version 3 or later. STATUS 5 is
        /// accepted by m and then turned into 1106 here. Otherwise the count is skipped and the
        /// first name returned.
        /// </summary>
        private string ReadLink(string ab)
        {
            bool disregard = g < 3;
            if (disregard)
            {
                throw new MhD(1103, "Not supported for SFTP version " + g);
            }

            EoJ request = Gtl.i(19);
            request.U(ab, rd());
            EoJ reply = SendAndReceive(request, 104, 5, "Read link.");
            disregard = lastStatusCode == 5;
            if (disregard)
            {
                string text = "Cannot resolve symbol link \"" + ab + "\": link target does not exist.";
                throw new MhD(1106, text);
            }

            reply.ee();
            ab = reply.yB(rd());
            string result = ab;
            return result;
        }

        /// <summary>
        /// Pipelined download. Each transfer walks numbered states set with v.q(int) and read with
        /// v.n(). State 0 sends STAT and becomes 2; a reply in 2 stores the attributes and gives 3.
        /// State 3 sends OPEN and becomes 4; a reply in 4 stores the handle and gives 5. State 5
        /// keeps READs going. State 6 sends CLOSE and becomes 7, a reply in 7 gives 10 (done), and
        /// a transfer whose k() is true is set to 1. Each round sends at most one request per
        /// transfer, calls rb() and handles at most one reply.
        /// </summary>
        private void DownloadAsync()
        {
            Ecf transfers = new Ecf();
            bool single = false;
            Gta transfer;
            bool disregard;
            lock (((EUD) this).g)
            {
                // With an empty queue the single RemoteFile/LocalFile transfer is set up here.
                // With useFxpStat it starts at 0 and stats first; otherwise it starts at 3 and
                // goes straight to OPEN.
                disregard = transferQueue.Count > 0;
                if (!disregard)
                {
                    single = true;
                    transfer = new Gta(remoteFile, null);
                    transfer.P = transferLimit;
                    transfer.j(startByte);
                    transfer.O(startByte);
                    transfer.U(localFile);
                    transfer.H(remoteFile);
                    transfer.v.l(maxOutstandingPackets);
                    disregard = !useFxpStat;
                    if (!disregard)
                    {
                        transfer.v.q(0);
                    }
                    else
                    {
                        transfer.v.q(3);
                    }

                    try
                    {
                        disregard = downloadStream != null;
                        if (!disregard)
                        {
                            // Output goes to localFile, or to downloadStream when set. On failure
                            // z() is attempted and the error is rethrown.
                            transfer.G(localFile, overwrite);
                        }
                        else
                        {
                            transfer.j(downloadStream, eaw);
                        }
                    }
                    catch (MhD mhD)
                    {
                        try
                        {
                            transfer.z();
                        }
                        catch (MhD)
                        {
                        }

                        throw mhD;
                    }

                    transfers.Add(transfer);
                    l(1, transfer.s(), transfer.R());
                    // startByte is used up here, so the OPEN sent later in state 3 carries 0,
                    // while the read position set through j and O keeps the original value.
                    startByte = 0;
                }
            }

            disregard = tA();
            if (!disregard)
            {
                string text = "Connection closed unexpectedly.";
                throw new MhD(32000, text);
            }

            lock (((EUD) this).g)
            {
                try
                {
                    // Runs until both the queue and the active list are empty, or until an
                    // interrupt arrives with nothing active.
                    while (transferQueue.Count > 0 || transfers.Count > 0)
                    {
                        disregard = transferQueue.Count <= 0;
                        if (!disregard)
                        {
                            // Once interrupted with no active transfer, the remaining queued names
                            // are left unstarted.
                            disregard = !interrupted || transfers.Count != 0;
                            if (!disregard)
                            {
                                break;
                            }

                            // Fills from the queue up to the limit. Each pair gets its own local
                            // file and starts at state 0 or 3, like the single transfer.
                            while (!interrupted && transferQueue.Count >= 2 && transfers.Count < simultaneousTransferLimit)
                            {
                                disregard = tA();
                                if (!disregard)
                                {
                                    string text = "Connection closed unexpectedly.";
                                    throw new MhD(32000, text);
                                }

                                string remoteName = (string) transferQueue[0];
                                string localName = (string) transferQueue[1];
                                transferQueue.RemoveAt(0);
                                transferQueue.RemoveAt(0);
                                try
                                {
                                    transfer = new Gta(remoteName, null);
                                    transfer.U(localName);
                                    transfer.H(remoteName);
                                    transfer.v.l(maxOutstandingPackets);
                                    disregard = !useFxpStat;
                                    if (!disregard)
                                    {
                                        transfer.v.q(0);
                                    }
                                    else
                                    {
                                        transfer.v.q(3);
                                    }

                                    transfer.G(localName, overwrite);
                                    l(1, transfer.s(), transfer.R());
                                    transfers.Add(transfer);
                                }
                                catch (MhD mhD)
                                {
                                    s(mhD.v(), mhD.H(), localName, remoteName);
                                }
                            }
                        }

                        for (int index = 0; index < transfers.Count; index++)
                        {
                            disregard = tA();
                            if (!disregard)
                            {
                                string text = "Connection closed unexpectedly.";
                                throw new MhD(32000, text);
                            }

                            transfer = (Gta) transfers[index];
                            disregard = !transfer.k();
                            if (!disregard)
                            {
                                transfer.v.q(1);
                                continue;
                            }

                            // On interrupt, transfers holding a handle (states 4 and 5) go to 6 to
                            // close it, those at 3 or below go straight to 10, and later states
                            // carry on. A transfer with v.G() true is exempt here and sends
                            // nothing this round.
                            disregard = !interrupted || transfer.v.G();
                            if (!disregard)
                            {
                                disregard = 3 >= transfer.v.n() || !(transfer.v.n() < 6);
                                if (!disregard)
                                {
                                    transfer.v.q(6);
                                }
                                else
                                {
                                    disregard = transfer.v.n() > 3;
                                    if (!disregard)
                                    {
                                        transfer.v.q(10);
                                    }
                                }
                            }

                            disregard = transfer.v.n() != 0 || transfer.v.G();
                            if (!disregard)
                            {
                                // An empty remote name throws 1107 for the whole download.
                                disregard = transfer.R().Length != 0;
                                if (!disregard)
                                {
                                    string text = "You must set RemoteFile before attempting a download or upload.";
                                    throw new MhD(1107, text);
                                }

                                string statPath = transfer.R();
                                disregard = statPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                                if (!disregard)
                                {
                                    statPath = Gtl.T(allowBackslash, remotePath, transfer.R());
                                }

                                EoJ statPacket = Gtl.i(17);
                                statPacket.U(statPath, rd());
                                if (g >= 4)
                                {
                                    statPacket.yf(65535);
                                }

                                SendPacket(statPacket);
                                transfer.v.O(requestId);
                                transfer.v.q(2);
                            }
                            else
                            {
                                disregard = transfer.v.n() != 3 || transfer.v.G();
                                if (!disregard)
                                {
                                    EoJ openPacket = Gtl.q(remotePath, transfer.R(), currentAction, startByte, g, transferMode, overwrite, allowBackslash, EUD.dys, rd());
                                    SendPacket(openPacket);
                                    transfer.v.O(requestId);
                                    transfer.v.q(4);
                                }
                                else
                                {
                                    disregard = transfer.v.n() != 5 || transfer.v.G();
                                    if (!disregard)
                                    {
                                        // outstanding is the span requested but not yet received,
                                        // a() minus q(). A READ is sent either when transfer.G()
                                        // is 0 or already passed and v.q() is 0, which asks once
                                        // more for data, or when the offset is within G() and
                                        // outstanding is below sftpChannel.z().
                                        long outstanding = transfer.a() - transfer.q();
                                        long offset = transfer.a();
                                        disregard = (transfer.G() != 0 && offset <= transfer.G() ||
                                                     transfer.v.q() != 0) &&
                                                    (offset > transfer.G() || !(outstanding < sftpChannel.z()));
                                        if (!disregard)
                                        {
                                            EoJ readPacket = Gtl.i(5);
                                            readPacket.yx(transfer.O());
                                            readPacket.ym(offset);
                                            // The request asks for what remains under z() when
                                            // that is smaller than maxFileData, and for
                                            // maxFileData otherwise. With z() 100000, maxFileData
                                            // 32768 and 80000 outstanding it asks for 20000 and
                                            // a() moves on by 20000; with nothing outstanding it
                                            // asks for 32768.
                                            disregard = sftpChannel.z() >= outstanding + maxFileData || !(outstanding < sftpChannel.z());
                                            if (!disregard)
                                            {
                                                readPacket.yw(sftpChannel.z() - outstanding);
                                                transfer.O(offset + sftpChannel.z() - outstanding);
                                            }
                                            else
                                            {
                                                readPacket.yf(maxFileData);
                                                transfer.O(offset + maxFileData);
                                            }

                                            SendPacket(readPacket);
                                            transfer.v.O(requestId);
                                        }
                                    }
                                    else
                                    {
                                        disregard = transfer.v.n() != 6 || transfer.v.G();
                                        if (!disregard)
                                        {
                                            EoJ closePacket = Gtl.i(4);
                                            closePacket.yx(transfer.O());
                                            SendPacket(closePacket);
                                            transfer.v.O(requestId);
                                            transfer.v.q(7);
                                        }
                                    }
                                }
                            }

                            // One rb() per transfer per round gives received data a chance to
                            // reach receivedPackets before replies are handled.
                            rb();
                            MhD failure = null;
                            try
                            {
                                disregard = receivedPackets.Count <= 0;
                                if (!disregard)
                                {
                                    // The reply is matched to the transfer with pending requests
                                    // (v.q() above 0) whose v.B() id is the lowest below
                                    // requestId. transfer is reassigned to it, so the rest of this
                                    // round, including the finish handling below, applies to that
                                    // transfer, not the one at index.
                                    int responseId = requestId;
                                    for (int k = 0; k < transfers.Count; k++)
                                    {
                                        Gta candidate = (Gta) transfers[k];
                                        disregard = candidate.v.q() <= 0 || !(candidate.v.B() < responseId);
                                        if (!disregard)
                                        {
                                            transfer = candidate;
                                            responseId = candidate.v.B();
                                        }
                                    }

                                    // If the first queued reply's id is above that lowest id, this
                                    // round handles no reply and the loop moves on.
                                    disregard = ((EoJ) receivedPackets[0]).f(1) <= responseId;
                                    if (!disregard)
                                    {
                                        continue;
                                    }

                                    disregard = transfer.v.n() != 2;
                                    if (!disregard)
                                    {
                                        // The STAT reply's attributes are kept in v.jye until the
                                        // OPEN reply copies them onto the transfer.
                                        EoJ response = m(105, 0, responseId, "Get file properties");
                                        transfer.v.jye = new GtB(response, g);
                                        transfer.v.T(responseId);
                                        transfer.v.q(3);
                                    }
                                    else
                                    {
                                        disregard = transfer.v.n() != 4;
                                        if (!disregard)
                                        {
                                            EoJ response = m(102, 0, responseId, "Open remote file");
                                            transfer.G(response.eb());
                                            disregard = transfer.v.jye == null;
                                            if (!disregard)
                                            {
                                                transfer.p(transfer.v.jye.kdk);
                                                transfer.i(transfer.v.jye.kdn);
                                                transfer.k(transfer.v.jye.H);
                                                transfer.T(transfer.v.jye.b);
                                            }

                                            transfer.v.T(responseId);
                                            transfer.v.q(5);
                                        }
                                        else
                                        {
                                            disregard = transfer.v.n() != 5;
                                            if (!disregard)
                                            {
                                                EoJ response = null;
                                                try
                                                {
                                                    response = m(103, 1, responseId, "Read remote file");
                                                }
                                                catch (MhD readError)
                                                {
                                                    // An error reply with status 23 after a() has passed
                                                    // G() is replaced by an empty STATUS packet, so it
                                                    // goes through the STATUS branch below instead of
                                                    // failing the file.
                                                    disregard = lastStatusCode != 23 || !(transfer.a() > transfer.G());
                                                    if (!disregard)
                                                    {
                                                        response = new EoJ();
                                                        response.z((byte) 101);
                                                    }
                                                    else
                                                    {
                                                        throw readError;
                                                    }
                                                }

                                                transfer.v.T(responseId);
                                                disregard = GtR.fL(response) != 103;
                                                if (!disregard)
                                                {
                                                    bool truncated = false;
                                                    byte[] data = response.eb();
                                                    // With a transfer limit P of 100, T() of 90 and 32
                                                    // bytes received, only 10 bytes are kept, and the
                                                    // cancel flag starting true ends the transfer.
                                                    disregard = transfer.P <= 0 || !(data.Length + transfer.T() > transfer.P);
                                                    if (!disregard)
                                                    {
                                                        data = Ghs.C(data, 0, (int) (transfer.P - transfer.T()));
                                                        truncated = true;
                                                    }

                                                    transfer.j(transfer.q() + data.Length);
                                                    // When q() reaches G(), a() is pulled back to G() so
                                                    // no READ is sent past that point.
                                                    disregard = transfer.q() != transfer.G();
                                                    if (!disregard)
                                                    {
                                                        transfer.O(transfer.G());
                                                    }

                                                    transfer.B((long) data.Length);
                                                    Ecq output = transfer.f();
                                                    disregard = output == null;
                                                    if (!disregard)
                                                    {
                                                        // In mode 1 with differing line endings the data is
                                                        // converted on write; otherwise it is written as
                                                        // received.
                                                        disregard = transferMode != 1 || !Gtl.U(localEol, serverEol);
                                                        if (!disregard)
                                                        {
                                                            Gtl.T(output, data, serverEol, localEol);
                                                        }
                                                        else
                                                        {
                                                            output.bF(data);
                                                        }
                                                    }

                                                    // 16384 of 65536 gives 25; when G() is 0 the percent
                                                    // is -1. The listener may set cancel[0] to move the
                                                    // transfer to 6.
                                                    int percent = (transfer.G() != 0)
                                                        ? (int) ((double) transfer.q() / (double) transfer.G() * 100.0)
                                                        : -1;
                                                    bool[] cancel = new bool[] { truncated };
                                                    B(1, transfer.s(), transfer.R(), transfer.q(), percent, data, cancel);
                                                    disregard = !cancel[0];
                                                    if (!disregard)
                                                    {
                                                        transfer.v.q(6);
                                                    }
                                                }
                                                else
                                                {
                                                    disregard = GtR.fL(response) != 101;
                                                    if (!disregard)
                                                    {
                                                        // A STATUS ends reading when its code is 1, or 23
                                                        // once a() is past G(); other codes were already
                                                        // thrown by m.
                                                        disregard = lastStatusCode != 1 && (lastStatusCode != 23 || !(transfer.a() > transfer.G()));
                                                        if (!disregard)
                                                        {
                                                            transfer.v.q(6);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                disregard = transfer.v.n() != 7;
                                                if (!disregard)
                                                {
                                                    EoJ response = null;
                                                    try
                                                    {
                                                        response = m(103, 1, responseId, "Close file handle");
                                                    }
                                                    catch (MhD closeError)
                                                    {
                                                        // A failing CLOSE is only reported; the made-up
                                                        // STATUS lets the transfer finish.
                                                        J(closeError.v(), MhD.U(closeError));
                                                        response = new EoJ();
                                                        response.z((byte) 101);
                                                    }

                                                    transfer.v.T(responseId);
                                                    // The transfer is done only when v.q() is 0 after
                                                    // this reply.
                                                    disregard = GtR.fL(response) != 101 || transfer.v.q() != 0;
                                                    if (!disregard)
                                                    {
                                                        transfer.v.q(10);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (MhD mhD)
                            {
                                failure = mhD;
                            }
                            catch (System.IO.IOException ioError)
                            {
                                // Local write errors become MhD 304, so they take the same
                                // per-file failure path.
                                failure = new MhD(304, "Cannot write LocalFile: " + MhD.U(ioError));
                            }

                            bool finished = false;
                            disregard = transfer.v.n() != 10 && failure == null;
                            if (!disregard)
                            {
                                transfer.z();
                                // Code 1103, which m uses for failed STATUS replies, also triggers
                                // q() on a GfU for the local file after z().
                                disregard = failure == null || failure.v() != 1103;
                                if (!disregard)
                                {
                                    GfU partialFile = new GfU(transfer.s());
                                    partialFile.q();
                                }

                                finished = true;
                            }

                            disregard = failure == null;
                            if (!disregard)
                            {
                                // For the single transfer the first failure is thrown; queued
                                // transfers are reported through s and the others go on.
                                disregard = !single;
                                if (!disregard)
                                {
                                    throw failure;
                                }

                                s(failure.v(), failure.H(), transfer.s(), transfer.R());
                            }
                            else
                            {
                                disregard = !finished;
                                if (!disregard)
                                {
                                    // A finished transfer sends the end event and, with
                                    // preserveFileTime, gets the times from i(), H() and B()
                                    // applied locally.
                                    R(1, transfer.s(), transfer.R());
                                    disregard = !preserveFileTime;
                                    if (!disregard)
                                    {
                                        SetLocalFileTimes(transfer.s(), transfer.i(), transfer.H(), transfer.B());
                                    }
                                }
                            }
                        }

                        // Removes transfers in state 10 or 1 or whose k() is true; the index moves
                        // on only when nothing was removed.
                        int position = 0;
                        while ((position < transfers.Count))
                        {
                            transfer = (Gta) transfers[position];
                            disregard = transfer.k() || transfer.v.n() == 10 || transfer.v.n() == 1;
                            if (!disregard)
                            {
                                position++;
                                continue;
                            }

                            transfers.RemoveAt(position);
                        }
                    }
                }
                finally
                {
                    // Handles are closed even on error, and CheckInterrupted then turns an
                    // interrupt into error 301 after the cleanup.
                    CloseTransfers(transfers);
                    CheckInterrupted();
                }
            }
        }

        /// <summary>
        /// One READ at a time per transfer, waiting for each reply. Queued pairs start through
        /// StartQueuedTransfers and are topped up after every round; the single transfer opens
        /// remoteFile at startByte directly. A file ends on a STATUS of 1, a listener cancel, the
        /// transfer limit or an error.
        /// </summary>
        private void DownloadSync()
        {
            Ecf transfers = new Ecf();
            // rethrow starts true only for the single transfer and is combined each round with at
            // most one transfer being left.
            bool rethrow = false;
            bool single = false;
            Gta transfer;
            bool disregard;
            lock (((EUD) this).g)
            {
                disregard = transferQueue.Count <= 0;
                if (!disregard)
                {
                    StartQueuedTransfers(transfers);
                }
                else
                {
                    single = true;
                    rethrow = true;
                    // Open errors here propagate directly. If local setup fails, z() and closing
                    // the remote handle are both attempted before rethrowing.
                    transfer = OpenRemoteFile(remoteFile, startByte);
                    transfer.P = transferLimit;
                    try
                    {
                        disregard = downloadStream != null;
                        if (!disregard)
                        {
                            transfer.G(localFile, overwrite);
                        }
                        else
                        {
                            transfer.j(downloadStream, eaw);
                        }
                    }
                    catch (MhD mhD)
                    {
                        try
                        {
                            transfer.z();
                            Vn(transfer.O());
                        }
                        catch (MhD)
                        {
                        }

                        throw mhD;
                    }

                    transfers.Add(transfer);
                    l(1, transfer.s(), transfer.R());
                    startByte = 0;
                }
            }

            disregard = tA();
            if (!disregard)
            {
                string text = "Connection closed unexpectedly.";
                throw new MhD(32000, text);
            }

            lock (((EUD) this).g)
            {
                try
                {
                    while (true)
                    {
                        bool removed = false;
                        for (int index = 0; index < transfers.Count; index++)
                        {
                            disregard = tA();
                            if (!disregard)
                            {
                                string text = "Connection closed unexpectedly.";
                                throw new MhD(32000, text);
                            }

                            // Interrupts are checked once per file per round, before its next
                            // READ.
                            CheckInterrupted();
                            ((EUD) this).Y();
                            transfer = (Gta) transfers[index];
                            disregard = !transfer.k();
                            if (!disregard)
                            {
                                removed = true;
                                continue;
                            }

                            MhD failure = null;
                            bool finished = false;
                            try
                            {
                                EoJ readPacket = Gtl.i(5);
                                readPacket.yx(transfer.O());
                                readPacket.ym(transfer.q());
                                // Each READ asks for the smaller of sftpChannel.z() and
                                // maxFileData.
                                disregard = sftpChannel.z() >= maxFileData;
                                if (!disregard)
                                {
                                    readPacket.yf(sftpChannel.z());
                                }
                                else
                                {
                                    readPacket.yf(maxFileData);
                                }

                                // DATA and a STATUS of 1 are both accepted; any other status
                                // throws into the catch below.
                                EoJ response = SendAndReceive(readPacket, 103, 1, "Read remote file");
                                disregard = GtR.fL(response) != 103;
                                if (!disregard)
                                {
                                    bool truncated = false;
                                    byte[] data = response.eb();
                                    disregard = transfer.P <= 0 || data.Length + transfer.T() <= transfer.P;
                                    if (!disregard)
                                    {
                                        data = Ghs.C(data, 0, (int) (transfer.P - transfer.T()));
                                        truncated = true;
                                    }

                                    transfer.j(transfer.q() + data.Length);
                                    transfer.B((long) data.Length);
                                    Ecq output = transfer.f();
                                    disregard = output == null;
                                    if (!disregard)
                                    {
                                        disregard = transferMode != 1 || !Gtl.U(localEol, serverEol);
                                        if (!disregard)
                                        {
                                            Gtl.T(output, data, serverEol, localEol);
                                        }
                                        else
                                        {
                                            output.bF(data);
                                        }
                                    }

                                    int percent = (transfer.G() == 0)
                                        ? -1
                                        : (int) ((double) transfer.q() / (double) transfer.G() * 100.0);
                                    bool[] cancel = new bool[] { truncated };
                                    B(1, transfer.s(), transfer.R(), transfer.q(), percent, data, cancel);
                                    finished = cancel[0];
                                }
                                else
                                {
                                    disregard = GtR.fL(response) != 101;
                                    if (!disregard)
                                    {
                                        // A STATUS of 1 ends the file; a STATUS of 0 leaves it
                                        // running for another READ.
                                        finished = lastStatusCode == 1;
                                    }
                                }
                            }
                            catch (MhD mhD)
                            {
                                failure = mhD;
                            }
                            catch (System.IO.IOException ioError)
                            {
                                failure = new MhD(304, "Cannot write LocalFile: " + MhD.U(ioError));
                            }

                            disregard = !finished && failure == null;
                            if (!disregard)
                            {
                                removed = true;
                                transfer.z();
                                // After z(), the remote handle is closed unless the failure has
                                // code 201. A close error becomes the failure when there was none,
                                // and is reported separately otherwise.
                                disregard = failure != null && failure.v() == 201;
                                if (!disregard)
                                {
                                    try
                                    {
                                        Vn(transfer.O());
                                    }
                                    catch (MhD closeError)
                                    {
                                        disregard = failure != null;
                                        if (!disregard)
                                        {
                                            failure = closeError;
                                        }
                                        else
                                        {
                                            s(closeError.v(), "Failed to close remote file: " + closeError.H(), transfer.s(), transfer.R());
                                        }
                                    }
                                }
                            }

                            disregard = failure == null;
                            if (!disregard)
                            {
                                disregard = !rethrow;
                                if (!disregard)
                                {
                                    throw failure;
                                }

                                s(failure.v(), failure.H(), transfer.s(), transfer.R());
                            }
                            else
                            {
                                disregard = !finished;
                                if (!disregard)
                                {
                                    R(1, transfer.s(), transfer.R());
                                    disregard = !preserveFileTime;
                                    if (!disregard)
                                    {
                                        SetLocalFileTimes(transfer.s(), transfer.i(), transfer.H(), transfer.B());
                                    }
                                }
                            }
                        }

                        int position = 0;
                        // Removal runs only after something was marked, dropping transfers whose
                        // k() is true.
                        while (removed && position < transfers.Count)
                        {
                            transfer = (Gta) transfers[position];
                            disregard = !transfer.k();
                            if (!disregard)
                            {
                                transfers.RemoveAt(position);
                            }
                            else
                            {
                                position++;
                            }
                        }

                        // In queue mode Kg(0) runs and the list is topped up before the completion
                        // check; the loop ends when no transfers remain.
                        disregard = single;
                        if (!disregard)
                        {
                            Kg(0);
                            StartQueuedTransfers(transfers);
                        }

                        disregard = transfers.Count > 0;
                        if (!disregard)
                        {
                            break;
                        }

                        rethrow = (rethrow && transfers.Count <= 1);
                    }
                }
                finally
                {
                    CloseTransfers(transfers);
                }
            }
        }

        /// <summary>
        /// Pipelined upload using the same round structure and reply matching as DownloadAsync.
        /// State 0 sends STAT for action 5 only, 2 stores the attributes, 3 sends OPEN and 4 takes
        /// the handle. State 5 reads a local chunk and sends WRITE, 6 sends CLOSE and 7 waits for
        /// it, 8 sends the local times and 9 waits for that reply, and 10 is done.
        /// </summary>
        private void UploadAsync()
        {
            Ecf transfers = new Ecf();
            bool single = false;
            Gta transfer;
            bool disregard;
            lock (((EUD) this).g)
            {
                rQ();
                disregard = transferQueue.Count > 0;
                if (!disregard)
                {
                    single = true;
                    long[] fileSize = new long[1];
                    Ecq input = null;
                    try
                    {
                        disregard = uploadStream != null;
                        if (!disregard)
                        {
                            // For a single upload without uploadStream, the local file is opened
                            // from startByte and its size is returned in fileSize[0].
                            input = Gta.k(localFile, fileSize, startByte);
                        }
                    }
                    catch (MhD mhD)
                    {
                        disregard = input == null;
                        if (!disregard)
                        {
                            try
                            {
                                input.ZI();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        throw mhD;
                    }

                    transfer = new Gta(remoteFile, null);
                    transfer.P = transferLimit;
                    transfer.j(startByte);
                    transfer.U(localFile);
                    transfer.H(remoteFile);
                    transfer.v.l(maxOutstandingPackets);
                    // Action 4 starts at state 3 and opens at once; action 5 starts at 0 so the
                    // remote size is read first.
                    disregard = currentAction != 4;
                    if (!disregard)
                    {
                        transfer.v.q(3);
                    }
                    else
                    {
                        disregard = currentAction != 5;
                        if (!disregard)
                        {
                            transfer.v.q(0);
                        }
                    }

                    try
                    {
                        disregard = uploadStream == null;
                        if (!disregard)
                        {
                            try
                            {
                                disregard = startByte <= 0;
                                if (!disregard)
                                {
                                    // Skipping uploadStream by startByte is best effort: a failure
                                    // is only reported with 305.
                                    uploadStream.bX(startByte);
                                }
                            }
                            catch (System.IO.IOException)
                            {
                                J(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
                            }

                            transfer.B("", uploadStream, eaw);
                            try
                            {
                                // The expected total is the stream's Zd() plus startByte for
                                // action 4; an exception leaves it unset.
                                transfer.p(uploadStream.Zd() + ((currentAction == 4) ? startByte : 0));
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            transfer.B(localFile, input, true);
                            // For a local file the expected total is the file size for action 4
                            // and the size minus startByte otherwise: a 1000-byte file with
                            // startByte 200 gives 1000 or 800. For action 4, s is also called with
                            // startByte, the same call that later adds each written count.
                            transfer.p(fileSize[0] - ((currentAction == 4) ? 0 : startByte));
                        }

                        disregard = currentAction != 4;
                        if (!disregard)
                        {
                            transfer.s(startByte);
                        }
                    }
                    catch (MhD mhD)
                    {
                        try
                        {
                            transfer.z();
                            Vn(transfer.O());
                        }
                        catch (MhD)
                        {
                        }

                        throw mhD;
                    }

                    transfers.Add(transfer);
                    l(0, transfer.s(), transfer.R());
                }
            }

            disregard = tA();
            if (!disregard)
            {
                string text = "Connection closed unexpectedly.";
                throw new MhD(32000, text);
            }

            // One read buffer serves every transfer. sentData keeps a copy of the most recent
            // chunk sent, and the next write reply passes that copy to the listener.
            byte[] buffer = new byte[maxFileData];
            byte[] sentData = null;
            // failure persists across rounds. It is thrown in single mode and cleared after it is
            // reported in queue mode.
            MhD failure = null;
            lock (((EUD) this).g)
            {
                try
                {
                    while (transferQueue.Count > 0 || transfers.Count > 0)
                    {
                        disregard = transferQueue.Count <= 0;
                        if (!disregard)
                        {
                            disregard = !interrupted || transfers.Count != 0;
                            if (!disregard)
                            {
                                break;
                            }

                            // Queued uploads get their local file opened from offset 0 and start
                            // at state 3 or 0 by action, like the single one.
                            while (!interrupted && transferQueue.Count >= 2 && transfers.Count < simultaneousTransferLimit)
                            {
                                disregard = tA();
                                if (!disregard)
                                {
                                    string text = "Connection closed unexpectedly.";
                                    throw new MhD(32000, text);
                                }

                                string remoteName = (string) transferQueue[0];
                                string localName = (string) transferQueue[1];
                                transferQueue.RemoveAt(0);
                                transferQueue.RemoveAt(0);
                                try
                                {
                                    transfer = new Gta(remoteName, null);
                                    transfer.U(localName);
                                    transfer.H(remoteName);
                                    transfer.v.l(maxOutstandingPackets);
                                    disregard = currentAction != 4;
                                    if (!disregard)
                                    {
                                        transfer.v.q(3);
                                    }
                                    else
                                    {
                                        disregard = currentAction != 5;
                                        if (!disregard)
                                        {
                                            transfer.v.q(0);
                                        }
                                    }

                                    long[] fileSize = new long[1];
                                    Ecq input = null;
                                    try
                                    {
                                        input = Gta.k(localName, fileSize, 0);
                                        transfer.B(localName, input, true);
                                        transfer.p(fileSize[0]);
                                        l(0, transfer.s(), transfer.R());
                                    }
                                    catch (MhD mhD)
                                    {
                                        disregard = input == null;
                                        if (!disregard)
                                        {
                                            try
                                            {
                                                input.ZI();
                                            }
                                            catch (System.IO.IOException)
                                            {
                                            }
                                        }

                                        throw mhD;
                                    }

                                    transfers.Add(transfer);
                                }
                                catch (MhD mhD)
                                {
                                    s(mhD.v(), mhD.H(), localName, remoteName);
                                }
                            }
                        }

                        for (int index = 0; index < transfers.Count; index++)
                        {
                            disregard = tA();
                            if (!disregard)
                            {
                                string text = "Connection closed unexpectedly.";
                                throw new MhD(32000, text);
                            }

                            transfer = (Gta) transfers[index];
                            disregard = !transfer.k();
                            if (!disregard)
                            {
                                transfer.v.q(1);
                                continue;
                            }

                            // Same interrupt rule as the download: states 4 and 5 go to 6, state 3
                            // or below to 10.
                            disregard = !interrupted || transfer.v.G();
                            if (!disregard)
                            {
                                disregard = 3 >= transfer.v.n() || !(transfer.v.n() < 6);
                                if (!disregard)
                                {
                                    transfer.v.q(6);
                                }
                                else
                                {
                                    disregard = transfer.v.n() > 3;
                                    if (!disregard)
                                    {
                                        transfer.v.q(10);
                                    }
                                }
                            }

                            disregard = transfer.v.n() != 0 || transfer.v.G();
                            if (!disregard)
                            {
                                // Only action 5 stats before opening; an empty remote name throws
                                // 1107.
                                disregard = currentAction != 5;
                                if (!disregard)
                                {
                                    disregard = transfer.R().Length != 0;
                                    if (!disregard)
                                    {
                                        string text = "You must set RemoteFile before attempting a download or upload.";
                                        throw new MhD(1107, text);
                                    }

                                    string statPath = transfer.R();
                                    disregard = statPath.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
                                    if (!disregard)
                                    {
                                        statPath = Gtl.T(allowBackslash, remotePath, transfer.R());
                                    }

                                    EoJ statPacket = Gtl.i(17);
                                    statPacket.U(statPath, rd());
                                    if (g >= 4)
                                    {
                                        statPacket.yf(65535);
                                    }

                                    SendPacket(statPacket);
                                    transfer.v.O(requestId);
                                    transfer.v.q(2);
                                }
                                else
                                {
                                    // Action 4 needs no STAT and moves to 3 for the next round.
                                    transfer.v.q(3);
                                    continue;
                                }
                            }
                            else
                            {
                                disregard = transfer.v.n() != 3 || transfer.v.G();
                                if (!disregard)
                                {
                                    disregard = transfer.R().Length != 0;
                                    if (!disregard)
                                    {
                                        string text = "You must set RemoteFile before attempting a download or upload.";
                                        throw new MhD(1107, text);
                                    }

                                    // OPEN carries startByte, which is non-zero only until the
                                    // first open reply is handled below.
                                    EoJ openPacket = Gtl.q(remotePath, transfer.R(), currentAction, startByte, g, transferMode, overwrite, allowBackslash,
                                        EUD.dys, rd());
                                    SendPacket(openPacket);
                                    transfer.v.O(requestId);
                                    transfer.v.q(4);
                                }
                                else
                                {
                                    disregard = transfer.v.n() != 5 || transfer.v.G();
                                    if (!disregard)
                                    {
                                        // The realtime deadline is set once when the transfer has
                                        // none.
                                        disregard = !realTimeUpload || transfer.j() != null;
                                        if (!disregard)
                                        {
                                            transfer.w(new Eci().p(realTimeUploadAgeLimit));
                                        }

                                        try
                                        {
                                            // Reads up to maxFileData bytes from the local input.
                                            int count = transfer.n().XI(buffer, 0, buffer.Length);
                                            disregard = count > 0;
                                            if (!disregard)
                                            {
                                                // In realtime mode an empty read is tried again
                                                // while transfer.j().Y(Eci.q()) is positive.
                                                disregard = !realTimeUpload || !(transfer.j().Y(Eci.q()) > 0);
                                                if (!disregard)
                                                {
                                                    continue;
                                                }

                                                // Once v.q() is 0, the transfer moves to 8 to send
                                                // times when preserveFileTime is set and no
                                                // interrupt arrived, or to 6 to close.
                                                disregard = transfer.v.q() != 0;
                                                if (!disregard)
                                                {
                                                    transfer.v.q(preserveFileTime && !interrupted ? 8 : 6);
                                                }
                                            }
                                            else
                                            {
                                                EoJ writePacket = Gtl.i(6);
                                                writePacket.yx(transfer.O());
                                                writePacket.ym(transfer.q());
                                                disregard = transferMode != 1 || !Gtl.U(localEol, serverEol);
                                                if (!disregard)
                                                {
                                                    int originalCount = count;
                                                    // In mode 1 the chunk is converted. When conversion
                                                    // changes its size, the expected total moves by the
                                                    // difference unless in realtime mode, so 100 bytes
                                                    // becoming 104 raise G() by 4.
                                                    sentData = Gtl.q(buffer, localEol, serverEol, count);
                                                    count = sentData.Length;
                                                    writePacket.l(sentData, 0, count);
                                                    disregard = realTimeUpload;
                                                    if (!disregard)
                                                    {
                                                        transfer.p(transfer.G() + (count - originalCount));
                                                    }
                                                }
                                                else
                                                {
                                                    writePacket.l(buffer, 0, count);
                                                    sentData = new byte[count];
                                                    GhZ.e(buffer, 0, sentData, 0, count);
                                                }

                                                SendPacket(writePacket);
                                                transfer.v.O(requestId);
                                                // The write position moves on by the bytes actually
                                                // sent, after conversion.
                                                transfer.j(transfer.q() + count);
                                                transfer.s((long) count);
                                            }
                                        }
                                        catch (MhD mhD)
                                        {
                                            failure = mhD;
                                        }
                                        catch (System.IO.IOException ioError)
                                        {
                                            failure = new MhD(305, "Cannot read LocalFile: " + MhD.U(ioError));
                                        }
                                    }
                                    else
                                    {
                                        disregard = transfer.v.n() != 6 || transfer.v.G();
                                        if (!disregard)
                                        {
                                            EoJ closePacket = Gtl.i(4);
                                            closePacket.yx(transfer.O());
                                            SendPacket(closePacket);
                                            transfer.v.O(requestId);
                                            transfer.v.q(7);
                                        }
                                        else
                                        {
                                            disregard = transfer.v.n() != 8 || transfer.v.G();
                                            if (!disregard)
                                            {
                                                EoJ timesPacket = BuildSetTimesPacket(transfer);
                                                SendPacket(timesPacket);
                                                transfer.v.O(requestId);
                                                transfer.v.q(9);
                                            }
                                        }
                                    }
                                }
                            }

                            rb();
                            try
                            {
                                disregard = receivedPackets.Count <= 0;
                                if (!disregard)
                                {
                                    int responseId = requestId;
                                    for (int k = 0; k < transfers.Count; k++)
                                    {
                                        Gta candidate = (Gta) transfers[k];
                                        disregard = candidate.v.q() <= 0 || !(candidate.v.B() < responseId);
                                        if (!disregard)
                                        {
                                            transfer = candidate;
                                            responseId = candidate.v.B();
                                        }
                                    }

                                    disregard = ((EoJ) receivedPackets[0]).f(1) <= responseId;
                                    if (!disregard)
                                    {
                                        continue;
                                    }

                                    disregard = transfer.v.n() != 2;
                                    if (!disregard)
                                    {
                                        // STAT errors are ignored; the transfer goes on to OPEN
                                        // without attributes.
                                        try
                                        {
                                            EoJ response = m(105, 0, responseId, "Get file properties");
                                            transfer.v.jye = new GtB(response, g);
                                        }
                                        catch (MhD)
                                        {
                                        }

                                        transfer.v.T(responseId);
                                        transfer.v.q(3);
                                    }
                                    else
                                    {
                                        disregard = transfer.v.n() != 4;
                                        if (!disregard)
                                        {
                                            EoJ response = null;
                                            // In single mode an open error is thrown. In queue
                                            // mode it closes the local input, marks the transfer
                                            // done at 10, reports the error, and moves on.
                                            disregard = !single;
                                            if (!disregard)
                                            {
                                                response = m(102, 0, responseId, "Open remote file");
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    response = m(102, 0, responseId, "Open remote file");
                                                }
                                                catch (MhD openError)
                                                {
                                                    disregard = transfer.n() == null;
                                                    if (!disregard)
                                                    {
                                                        try
                                                        {
                                                            transfer.n().ZI();
                                                        }
                                                        catch (System.IO.IOException)
                                                        {
                                                        }
                                                    }

                                                    transfer.v.T(responseId);
                                                    transfer.v.q(10);
                                                    s(openError.v(), openError.H(), transfer.s(), transfer.R());
                                                    continue;
                                                }
                                            }

                                            disregard = failure != null;
                                            if (!disregard)
                                            {
                                                // For action 5 with attributes the write position
                                                // jumps to their kdk value, so writing continues
                                                // after the existing remote data.
                                                transfer.G(response.eb());
                                                disregard = currentAction != 5 || transfer.v.jye == null;
                                                if (!disregard)
                                                {
                                                    transfer.j(transfer.v.jye.kdk);
                                                }

                                                transfer.v.q(5);
                                            }

                                            // startByte applies only to the first OPEN.
                                            startByte = 0;
                                            transfer.v.T(responseId);
                                        }
                                        else
                                        {
                                            disregard = transfer.v.n() != 5;
                                            if (!disregard)
                                            {
                                                try
                                                {
                                                    m(101, 0, responseId, "Write remote file");
                                                }
                                                catch (MhD writeError)
                                                {
                                                    // A 1103 failure while other writes are pending
                                                    // calls v.l(v.q()) and skips the rest of the round
                                                    // instead of failing. Any other error, or one with
                                                    // nothing pending, is rethrown.
                                                    disregard = writeError.v() != 1103;
                                                    if (!disregard)
                                                    {
                                                        transfer.v.T(responseId);
                                                        disregard = transfer.v.q() <= 0;
                                                        if (!disregard)
                                                        {
                                                            transfer.v.l(transfer.v.q());
                                                            continue;
                                                        }
                                                    }

                                                    throw writeError;
                                                }

                                                transfer.v.T(responseId);
                                                // Progress is m() over G(); realtime mode or an
                                                // unknown size gives -1.
                                                int percent = (transfer.G() != 0 && !realTimeUpload)
                                                    ? (int) ((double) transfer.m() / (double) transfer.G() * 100.0)
                                                    : -1;
                                                bool[] cancel = new bool[1];
                                                B(0, transfer.s(), transfer.R(), transfer.m(), percent, sentData, cancel);
                                                disregard = !cancel[0];
                                                if (!disregard)
                                                {
                                                    transfer.v.q(preserveFileTime && !interrupted ? 8 : 6);
                                                }

                                                disregard = !realTimeUpload;
                                                if (!disregard)
                                                {
                                                    // The realtime deadline is renewed after each
                                                    // acknowledged write.
                                                    transfer.w(new Eci().p(realTimeUploadAgeLimit));
                                                }
                                            }
                                            else
                                            {
                                                disregard = transfer.v.n() != 7;
                                                if (!disregard)
                                                {
                                                    // The CLOSE reply is taken with m(103, 1, ...), so
                                                    // DATA or a STATUS of 0 or 1 passes; the transfer is
                                                    // done at 10 when no replies are pending.
                                                    EoJ response = m(103, 1, responseId, "Close file handle");
                                                    transfer.v.T(responseId);
                                                    disregard = GtR.fL(response) != 101 || transfer.v.q() != 0;
                                                    if (!disregard)
                                                    {
                                                        transfer.v.q(10);
                                                    }
                                                }
                                                else
                                                {
                                                    disregard = transfer.v.n() != 9;
                                                    if (!disregard)
                                                    {
                                                        try
                                                        {
                                                            m(101, 0, responseId, "Set file properties");
                                                        }
                                                        catch (MhD ex)
                                                        {
                                                            // Failing to set the file times does not fail the upload.
                                                            J(1100, "Failed to set remote file times. (" + MhD.U(ex) + ")");
                                                        }
                                                        // The reply is marked as received whether or not the
                                                        // times were set.
                                                        transfer.v.T(responseId);
                                                        disregard = transfer.v.q() != 0;
                                                        if (!disregard)
                                                        {
                                                            // The remote file is closed once its times are set.
                                                            transfer.v.q(6);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (MhD mhD)
                            {
                                failure = mhD;
                            }

                            bool finished = false;
                            // Reaching state 10, or any failure, calls z() on the local side.
                            disregard = transfer.v.n() != 10 && failure == null;
                            if (!disregard)
                            {
                                transfer.z();
                                finished = true;
                            }

                            disregard = failure == null;
                            if (!disregard)
                            {
                                disregard = !single;
                                if (!disregard)
                                {
                                    throw failure;
                                }

                                s(failure.v(), failure.H(), transfer.s(), transfer.R());
                                // Cleared so the next transfer's round starts without it.
                                failure = null;
                            }
                            else
                            {
                                disregard = !finished;
                                if (!disregard)
                                {
                                    // The end event is sent for uploads that reached state 10
                                    // without a failure.
                                    R(0, transfer.s(), transfer.R());
                                }
                            }
                        }

                        // Same removal rule as DownloadAsync: state 10, state 1, or k() true.
                        int position = 0;
                        while ((position < transfers.Count))
                        {
                            transfer = (Gta) transfers[position];
                            disregard = transfer.k() || transfer.v.n() == 10 || transfer.v.n() == 1;
                            if (!disregard)
                            {
                                position++;
                                continue;
                            }

                            transfers.RemoveAt(position);
                        }
                    }
                }
                finally
                {
                    // Handles are closed even on error; then a pending interrupt is thrown as 301.
                    CloseTransfers(transfers);
                    CheckInterrupted();
                }
            }
        }

        /// <summary>
        /// Upload handling one chunk per transfer per round. A single upload pipelines its WRITEs
        /// through pendingWrites and reads whatever replies have already arrived after each send;
        /// queued uploads wait for each WRITE reply. A file ends on an empty read (outside the
        /// realtime wait), a listener cancel or an error. Then the outstanding replies are drained,
        /// local times are sent when asked for, and the handle is closed.
        /// </summary>
        private void UploadSync()
        {
            Ecf transfers = new Ecf();
            bool rethrow = false;
            Ecf pendingWrites = null;
            Gta transfer;
            bool disregard;
            lock (((EUD) this).g)
            {
                rQ();
                disregard = transferQueue.Count <= 0;
                if (!disregard)
                {
                    StartQueuedTransfers(transfers);
                }
                else
                {
                    pendingWrites = new Ecf();
                    rethrow = true;
                    long[] fileSize = new long[1];
                    Ecq input = null;
                    try
                    {
                        disregard = uploadStream != null;
                        if (!disregard)
                        {
                            input = Gta.k(localFile, fileSize, startByte);
                        }
                    }
                    catch (MhD mhD)
                    {
                        disregard = input == null;
                        if (!disregard)
                        {
                            try
                            {
                                input.ZI();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        throw mhD;
                    }

                    transfer = null;
                    try
                    {
                        transfer = OpenRemoteFile(remoteFile, startByte);
                    }
                    catch (MhD mhD)
                    {
                        disregard = input == null;
                        if (!disregard)
                        {
                            try
                            {
                                input.ZI();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        // When the open fails and eaw is true, uploadStream is closed as well.
                        disregard = uploadStream == null || !eaw;
                        if (!disregard)
                        {
                            try
                            {
                                uploadStream.ZI();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }

                        throw mhD;
                    }

                    try
                    {
                        disregard = uploadStream == null;
                        if (!disregard)
                        {
                            try
                            {
                                disregard = startByte <= 0;
                                if (!disregard)
                                {
                                    uploadStream.bX(startByte);
                                }
                            }
                            catch (System.IO.IOException)
                            {
                                J(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
                            }

                            transfer.B("", uploadStream, eaw);
                            try
                            {
                                transfer.p(uploadStream.Zd() + ((currentAction == 4) ? startByte : 0));
                            }
                            catch (System.IO.IOException)
                            {
                            }
                        }
                        else
                        {
                            transfer.B(localFile, input, true);
                            // Same total rule as UploadAsync: the full size for action 4, the size
                            // minus startByte otherwise.
                            transfer.p(fileSize[0] - ((currentAction == 4) ? 0 : startByte));
                        }

                        disregard = currentAction != 4;
                        if (!disregard)
                        {
                            transfer.s(startByte);
                        }
                    }
                    catch (MhD mhD)
                    {
                        try
                        {
                            transfer.z();
                            Vn(transfer.O());
                        }
                        catch (MhD)
                        {
                        }

                        throw mhD;
                    }

                    transfers.Add(transfer);
                    l(0, transfer.s(), transfer.R());
                    // startByte is used up once the single transfer is set up.
                    startByte = 0;
                }
            }

            disregard = tA();
            if (!disregard)
            {
                string text = "Connection closed unexpectedly.";
                throw new MhD(32000, text);
            }

            lock (((EUD) this).g)
            {
                try
                {
                    byte[] buffer = new byte[maxFileData];
                    while (true)
                    {
                        bool removed = false;
                        for (int index = 0; index < transfers.Count; index++)
                        {
                            disregard = tA();
                            if (!disregard)
                            {
                                string text = "Connection closed unexpectedly.";
                                throw new MhD(32000, text);
                            }

                            CheckInterrupted();
                            ((EUD) this).Y();
                            transfer = (Gta) transfers[index];
                            disregard = !transfer.k();
                            if (!disregard)
                            {
                                removed = true;
                                continue;
                            }

                            disregard = !realTimeUpload || transfer.j() != null;
                            if (!disregard)
                            {
                                transfer.w(new Eci().p(realTimeUploadAgeLimit));
                            }

                            MhD failure = null;
                            bool finished = false;
                            byte[] sentData = null;
                            try
                            {
                                // Up to maxFileData bytes per round; a count of 0 is the end of
                                // the file unless the realtime wait applies.
                                int count = transfer.n().XI(buffer, 0, buffer.Length);
                                disregard = count > 0;
                                if (!disregard)
                                {
                                    disregard = !realTimeUpload || !(transfer.j().Y(Eci.q()) > 0);
                                    if (!disregard)
                                    {
                                        continue;
                                    }

                                    finished = true;
                                }

                                disregard = finished;
                                if (!disregard)
                                {
                                    EoJ writePacket = Gtl.i(6);
                                    writePacket.yx(transfer.O());
                                    writePacket.ym(transfer.q());
                                    disregard = transferMode != 1 || !Gtl.U(localEol, serverEol);
                                    if (!disregard)
                                    {
                                        int originalCount = count;
                                        sentData = Gtl.q(buffer, localEol, serverEol, count);
                                        count = sentData.Length;
                                        writePacket.l(sentData, 0, count);
                                        disregard = realTimeUpload;
                                        if (!disregard)
                                        {
                                            transfer.p(transfer.G() + (count - originalCount));
                                        }
                                    }
                                    else
                                    {
                                        writePacket.l(buffer, 0, count);
                                        sentData = new byte[count];
                                        GhZ.e(buffer, 0, sentData, 0, count);
                                    }

                                    // Cleared before the write so a status code read later belongs
                                    // to it.
                                    lastStatusCode = 0;
                                    disregard = pendingWrites == null;
                                    if (!disregard)
                                    {
                                        SendPacket(writePacket);
                                        pendingWrites.Add(requestId);
                                        // When pendingWrites.a() goes above 200, Kg(0) is called
                                        // before the already-arrived replies are read.
                                        disregard = pendingWrites.a() <= 200;
                                        if (!disregard)
                                        {
                                            Kg(0);
                                        }

                                        // Reads every reply already queued and matches it to the
                                        // oldest pending id. The first error becomes the failure
                                        // and later ones are dropped; each id is removed whether
                                        // or not its reply was an error.
                                        while ((receivedPackets.Count > 0))
                                        {
                                            try
                                            {
                                                m(101, 0, (int) pendingWrites[0], "Write remote file");
                                            }
                                            catch (MhD writeError)
                                            {
                                                disregard = failure != null;
                                                if (!disregard)
                                                {
                                                    failure = writeError;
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
                                        // Queued uploads wait for each WRITE reply in turn.
                                        SendAndReceive(writePacket, 101, 0, "Write remote file");
                                    }

                                    transfer.j(transfer.q() + count);
                                    transfer.s((long) count);
                                    int percent = (transfer.G() != 0 && !realTimeUpload)
                                        ? (int) ((double) transfer.m() / (double) transfer.G() * 100.0)
                                        : -1;
                                    bool[] cancel = new bool[1];
                                    B(0, transfer.s(), transfer.R(), transfer.m(), percent, sentData, cancel);
                                    finished = cancel[0];
                                    disregard = !realTimeUpload;
                                    if (!disregard)
                                    {
                                        transfer.w(new Eci().p(realTimeUploadAgeLimit));
                                    }
                                }
                            }
                            catch (MhD mhD)
                            {
                                failure = mhD;
                            }
                            catch (System.IO.IOException ioError)
                            {
                                failure = new MhD(305, "Cannot read LocalFile: " + MhD.U(ioError));
                            }

                            EoJ timesPacket = null;
                            disregard = !finished && failure == null;
                            if (!disregard)
                            {
                                removed = true;
                                // The times packet is built from the local file before z() is
                                // called, and only for a clean finish with preserveFileTime set.
                                disregard = failure != null || !finished || !preserveFileTime;
                                if (!disregard)
                                {
                                    timesPacket = BuildSetTimesPacket(transfer);
                                }

                                transfer.z();
                                try
                                {
                                    // All replies still pending are read before the times are set
                                    // or the file is closed.
                                    while (pendingWrites != null && pendingWrites.Count > 0)
                                    {
                                        try
                                        {
                                            m(101, 0, (int) pendingWrites[0], "Write remote file");
                                        }
                                        catch (MhD writeError)
                                        {
                                            disregard = failure != null;
                                            if (!disregard)
                                            {
                                                failure = writeError;
                                            }
                                        }
                                        finally
                                        {
                                            pendingWrites.RemoveAt(0);
                                        }
                                    }

                                    // pendingWrites becomes null here, so from now on the round
                                    // uses the queue path, with Kg(0) and StartQueuedTransfers.
                                    pendingWrites = null;
                                    // Times are sent only after a clean upload; their failure is
                                    // reported and does not fail the file.
                                    if (timesPacket != null && failure == null)
                                    {
                                        try
                                        {
                                            SendAndReceive(timesPacket, 101, 0, "Set file properties");
                                        }
                                        catch (System.Exception ex)
                                        {
                                            J(1100, "Failed to set remote file times. (" + MhD.U(ex) + ")");
                                        }
                                    }
                                    // Closing the handle last means the times request and any
                                    // pending writes have been answered first.
                                    Vn(transfer.O());
                                }
                                catch (MhD mhD)
                                {
                                    failure = mhD;
                                }
                            }

                            disregard = failure == null;
                            if (!disregard)
                            {
                                disregard = !rethrow;
                                if (!disregard)
                                {
                                    throw failure;
                                }

                                s(failure.v(), failure.H(), transfer.s(), transfer.R());
                            }
                            else
                            {
                                disregard = !finished;
                                if (!disregard)
                                {
                                    R(0, transfer.s(), transfer.R());
                                }
                            }
                        }

                        int position = 0;
                        while (removed && position < transfers.Count)
                        {
                            transfer = (Gta) transfers[position];
                            disregard = !transfer.k();
                            if (!disregard)
                            {
                                transfers.RemoveAt(position);
                            }
                            else
                            {
                                position++;
                            }
                        }

                        // Topping up from the queue happens only once pendingWrites is null.
                        disregard = pendingWrites != null;
                        if (!disregard)
                        {
                            Kg(0);
                            StartQueuedTransfers(transfers);
                        }

                        disregard = transfers.Count > 0;
                        if (!disregard)
                        {
                            break;
                        }

                        rethrow = (rethrow && transfers.Count <= 1);
                    }
                }
                finally
                {
                    CloseTransfers(transfers);
                }
            }
        }

        /// <summary>
        /// Builds, without sending, a request that gives the remote file the local file's times:
        /// FSETSTAT on the handle from version 4, SETSTAT on the joined path below. The attributes
        /// come from a GfU for the local path and are written in the layout for version g. Any
        /// exception is reported with 1100, and the packet as built so far, possibly null, is
        /// returned.
        /// </summary>
        private EoJ BuildSetTimesPacket(Gta ab)
        {
            EoJ packet = null;
            try
            {
                bool disregard = g < 4;
                if (!disregard)
                {
                    packet = Gtl.i(10);
                    packet.yx(ab.O());
                }
                else
                {
                    string path = Gtl.T(allowBackslash, remotePath, ab.R());
                    packet = Gtl.i(9);
                    packet.U(path, rd());
                }

                GtB attributes = new GtB();
                GfU fileInfo = new GfU(ab.s());
                attributes.p(56);
                attributes.pJ(fileInfo.v());
                attributes.R(fileInfo.i());
                attributes.m(fileInfo.p());
                attributes.p(packet, g);
            }
            catch (System.Exception ex)
            {
                J(1100, "Failed to set remote file times. (" + MhD.U(ex) + ")");
            }

            return packet;
        }

        /// <summary>
        /// Used inside the transfer and listing loops. It takes the lock, calls Ghp.C(g, 0), and
        /// throws 301 once rr has set interrupted.
        /// </summary>
        private void CheckInterrupted()
        {
            bool disregard = !checkInterrupt;
            if (!disregard)
            {
                lock (((EUD) this).g)
                {
                    Ghp.C(((EUD) this).g, 0);
                    disregard = !interrupted;
                    if (!disregard)
                    {
                        throw new MhD(301, "Interrupted.");
                    }
                }
            }
        }

        /// <summary>
        /// Adds "/" unless Ghs.LB holds for the path, normalization is off, or the path already
        /// ends in "/", "." or "..". "/home/user" becomes "/home/user/", while "/home/user/.." is
        /// returned unchanged.
        /// </summary>
        private string AppendSlash(string ab)
        {
            string result = (Ghs.LB(ab) || !normalizeRemotePath || ab.EndsWith("/", System.StringComparison.Ordinal) ||
                             ab.EndsWith(".", System.StringComparison.Ordinal) ||
                             ab.EndsWith("..", System.StringComparison.Ordinal))
                ? ab
                : ab + "/";
            return result;
        }

        /// <summary>
        /// Asks the server to canonicalize ab with REALPATH, appending the control byte when
        /// realPathControlFlag is 2 or 3. STATUS 2 is accepted by m and turned into 1106 here.
        /// Otherwise the first name in the reply is returned, with GUk.d appended when it does not
        /// already end with it.
        /// </summary>
        private string RealPath(string ab)
        {
            EoJ request = Gtl.i(16);
            request.U(ab, rd());
            EoJ reply;
            bool disregard = realPathControlFlag != 2 && realPathControlFlag != 3;
            if (!disregard)
            {
                request.z((byte) realPathControlFlag);
            }

            reply = SendAndReceive(request, 104, 2, "Canonicalize path");
            disregard = lastStatusCode == 2;
            if (disregard)
            {
                string text = "Cannot resolve path \"" + ab + "\": path does not exist.";
                throw new MhD(1106, text);
            }

            reply.ee();
            ab = reply.yB(rd());
            disregard = ab.EndsWith(GUk.d, System.StringComparison.Ordinal);
            if (!disregard)
            {
                ab += GUk.d;
            }

            string result = ab;
            return result;
        }

        /// <summary>
        /// Reports whether a remote path exists: false when tA() is false, otherwise a STAT with
        /// STATUS 2 accepted. A STATUS reply means the path exists unless its code is 2, and an
        /// ATTRS reply means it exists. Relative paths are joined to remotePath first.
        /// </summary>
        public bool Vi(string ab)
        {
            bool disregard = tA();
            if (!disregard)
            {
                return false;
            }

            disregard = ab.StartsWith(Gtl.w(allowBackslash, EUD.dys), System.StringComparison.Ordinal);
            if (!disregard)
            {
                ab = Gtl.T(allowBackslash, remotePath, ab);
            }

            EoJ request = Gtl.i(17);
            request.U(ab, rd());
            if (g >= 4)
            {
                // From version 4 the request adds the value 0 after the path.
                request.yf(0);
            }

            EoJ reply = SendAndReceive(request, 105, 2, "Get file properties");
            disregard = GtR.fL(reply) != 101;

            bool result;
            if (!disregard)
            {
                result = (lastStatusCode != 2);
            }
            else
            {
                result = (GtR.fL(reply) == 105);
            }

            return result;
        }

        /// <summary>
        /// Passes fileTimeFormat, the pattern "MM/dd/yyyy HH:mm:ss" and useServerFileTime to Gtl.k
        /// and returns its text.
        /// </summary>
        public string VG(long ab)
        {
            string result = Gtl.k(ab, fileTimeFormat, "MM/dd/yyyy HH:mm:ss", useServerFileTime);
            return result;
        }

        /// <summary>
        /// Applies the modified, accessed and creation times, in that order, as the report texts
        /// name them. Values of 0 or less are skipped, and each failure is reported with 1100
        /// without stopping the others.
        /// </summary>
        private void SetLocalFileTimes(string ab, long ag, long aj, long am)
        {
            GfU localFileInfo = new GfU(ab);
            bool disregard = ag <= 0;
            if (!disregard)
            {
                try
                {
                    localFileInfo.x(ag);
                }
                catch (System.Exception)
                {
                    J(1100, "Failed to set last modified time. (file: " + ab + ")");
                }
            }

            disregard = aj <= 0;
            if (!disregard)
            {
                try
                {
                    localFileInfo.H(aj);
                }
                catch (System.Exception)
                {
                    J(1100, "Failed to set last accessed time. (file: " + ab + ")");
                }
            }

            disregard = am <= 0;
            if (!disregard)
            {
                try
                {
                    localFileInfo.e(am);
                }
                catch (System.Exception)
                {
                    J(1100, "Failed to set creation time. (file: " + ab + ")");
                }
            }
        }

        /// <summary>
        /// Forwarded to the listener when one is set.
        /// </summary>
        public override void hP(int ab, string ag)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.SW(ab, ag);
            }
        }

        /// <summary>
        /// Rebuilds SFTP packets from channel data that may split or join packets anywhere. It
        /// alternates between collecting the 4-byte length prefix and copying that many body bytes,
        /// keeping partial progress in the fields between calls. A chunk holding a prefix for
        /// length 6 and six body bytes completes one packet in two passes; the same bytes spread
        /// over three calls give the same packet. Each complete body becomes an EoJ over
        /// packetBuffer's first packetLength bytes, is added through Gtl.a, and the lock is pulsed
        /// to wake m.
        /// </summary>
        protected internal override void IE(Gts ab, EoJ ag)
        {
            int remaining = ag.ee();
            int count;
            while (remaining > 0)
            {
                bool disregard = readState == 0;
                if (!disregard)
                {
                    count = System.Math.Min(remaining, packetLength - packetBytesRead);
                    // The buffer grows only when the copy would run past its end.
                    disregard = packetBytesRead + count <= packetBuffer.Length;
                    if (!disregard)
                    {
                        EnsurePacketCapacity(packetBytesRead + count);
                    }

                    ag.Y(packetBuffer, packetBytesRead, count);
                    packetBytesRead += count;
                    remaining -= count;
                    disregard = packetBytesRead != packetLength;
                    if (!disregard)
                    {
                        EoJ packet = new EoJ(packetBuffer, 0, packetLength);
                        packet.Y();
                        // readState goes back to 0, so the next bytes are read as a new length
                        // prefix.
                        Gtl.a(packet, receivedPackets);
                        lengthBytesRead = 0;
                        readState = 0;
                        Ghp.a(((EUD) this).g);
                    }
                }
                else
                {
                    count = System.Math.Min(remaining, 4 - lengthBytesRead);
                    ag.Y(lengthBuffer, lengthBytesRead, count);
                    lengthBytesRead += count;
                    remaining -= count;
                    disregard = lengthBytesRead < 4;
                    if (!disregard)
                    {
                        packetLength = Ghs.MD(lengthBuffer, 0);
                        // A negative decoded length throws 1105 instead of starting a body.
                        disregard = packetLength >= 0;
                        if (!disregard)
                        {
                            throw new MhD(1105, "Received invalid SFTP packet length (" + packetLength + ").");
                        }

                        packetBytesRead = 0;
                        readState = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Grows by doubling from the current size until required is reached, then caps the size at
        /// packetLength so the buffer is never larger than the packet. With 33024 bytes, required
        /// 70000 and packetLength 100000, it goes 66048, then 132096, capped to 100000. Only the
        /// bytes already read are copied over.
        /// </summary>
        private void EnsurePacketCapacity(int required)
        {
            long size = System.Math.Max((long) packetBuffer.Length, 1L);
            while (size < required)
            {
                size *= 2;
            }

            size = System.Math.Min(size, (long) packetLength);
            byte[] grown = new byte[size];
            System.Array.Copy(packetBuffer, 0, grown, 0, packetBytesRead);
            packetBuffer = grown;
        }

        public override void MK(string ab, int ag, string aj, string am)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.cV(ab, ag, aj);
            }
        }

        /// <summary>
        /// After the base handling, C(false, false) runs unless jvd is true.
        /// </summary>
        protected internal override void ugA(Gts ab)
        {
            base.ugA(ab);
            bool disregard = jvd;
            if (!disregard)
            {
                C(false, false);
            }
        }

        /// <summary>
        /// Each ignore entry is lowercased with the invariant culture and compared with G(), so an
        /// entry "Temp" drops a listing entry whose G() is "temp". Accepted entries are stored in
        /// directoryEntries and reported to the listener with six of their values.
        /// </summary>
        public void Vp(Eol ab)
        {
            int num = 0;
            while ((num < ignoreEntries.Length))
            {
                bool flag = !ab.G().Equals(ignoreEntries[num].ToLower(System.Globalization.CultureInfo.InvariantCulture));
                if (!flag)
                {
                    return;
                }

                num++;
            }

            directoryEntries.Add(ab);
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.uS(ab.Y(), ab.G(), ab.T(), ab.k(), ab.w(), ab.B());
            }
        }

        public override void hI(int ab, string ag)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.Su(ab, ag);
            }
        }

        public void R(int ab, string ag, string aj)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.cZ(ab, ag, aj);
            }
        }

        /// <summary>
        /// An error without file names: s is called with empty local and remote names.
        /// </summary>
        public override void J(int ab, string ag)
        {
            s(ab, ag, "", "");
        }

        /// <summary>
        /// Error event with local and remote names; the transfer loops use it to report per-file
        /// failures without stopping.
        /// </summary>
        public void s(int ab, string ag, string aj, string am)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.gK(ab, ag, aj, am);
            }
        }

        /// <summary>
        /// Start event for a transfer or listing, with direction and names.
        /// </summary>
        public void l(int ab, string ag, string aj)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.hW(ab, ag, aj);
            }
        }

        /// <summary>
        /// Progress event. The listener can set aw[0] to true, and the transfer loops read it to
        /// end the file.
        /// </summary>
        public void B(int ab, string ag, string aj, long am, int ar, byte[] au, bool[] aw)
        {
            bool disregard = listener == null;
            if (!disregard)
            {
                listener.t(ab, ag, aj, am, ar, au, aw);
            }
        }

        /// <summary>
        /// Always returns "".
        /// </summary>
        public string ugZ()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Gth callbacks: the first parameter is dropped and the rest go to the matching event
        /// method here.
        /// </summary>
        public void Md(string ab, int ag, string aj, string am, string ar)
        {
            s(ag, aj, am, ar);
        }

        public void c(string ab, int ag, string aj, string am, string ar, long au, int aw, byte[] ay, bool[] az)
        {
            B(ag, aj, am, au, aw, ay, az);
        }

        public void uo(string ab, int ag, string aj, string am, string ar, string[] au)
        {
            l(ag, aj, am);
        }

        public void ML(string ab, int ag, string aj, string am, string ar)
        {
            R(ag, aj, am);
        }

        public void IA(string ab, Eol ag)
        {
            Vp(ag);
        }

        /// <summary>
        /// These Gth callbacks are accepted and ignored.
        /// </summary>
        public void uA(string ab, int ag, string aj, string am, string ar, string au)
        {
        }

        public void uP(string ab, int ag, string aj, string am, string ar, string au)
        {
        }

        public void ud(string ab, int ag, string aj, string am, string ar, string au)
        {
        }

        public void MI(string ab, int ag, string aj, string am, string ar)
        {
        }

        public void MS(string ab, int ag, string aj, string am, string ar)
        {
        }

        public void gE(string ab, int ag, string aj, string am)
        {
        }

        public void go(string ab, int ag, string aj, string am)
        {
        }

        public void MQ(string ab, int ag, string aj, string am, string ar)
        {
        }

        public void uL(string ab, int ag, string aj, string am, string ar, string au)
        {
        }

        public void MK(string ab, int ag, string aj, string am, string ar)
        {
        }
    }
}
