/*
 * Runs SFTP operations over an SSH session. Setters and config keys fill fields, and each public
 * operation becomes a numbered action that RunAction runs one at a time under the monitor on
 * ((ByteConstants)this).P. In the default mode, requests are built as PacketBuffers and given a
 * rising request id by SendSftpPacket before they go out on sftpChannel. OnChannelDataReceived
 * rebuilds reply packets from channel data into receivedPackets, and ReceiveResponse and the
 * transfer loops take them from there by id. When useSftpChannel is set, directory changes,
 * listings, deletes and handles go through a separate SftpChannel object instead; downloads and
 * uploads either wait for each reply or keep several requests per file in flight, optionally over
 * a queue of file pairs.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataProvider
{
  /// <summary>
  /// Implements ISessionHandler so another component can push file events in. The Forward methods
  /// near the end send those events to the same listener callbacks that this class's own transfers
  /// use.
  /// </summary>
  internal sealed class SftpTransferSession : SshClient, ISessionHandler
  {
    /// <summary>
    /// Set by action 1 to the lower of maxProtocolVersion and the server's version. Packet layouts
    /// branch on it: from 4 on, stat and mkdir requests carry extra fields, and above 3 a newline
    /// extension is read.
    /// </summary>
    public int NegotiatedProtocolVersion = 0;
    /// <summary>
    /// Highest version offered in the initialization packet. It is set through the ProtocolVersion
    /// key and copied into a new SftpChannel.
    /// </summary>
    private int maxProtocolVersion = 3;
    /// <summary>
    /// Only 0 or 1 get past SetTransferMode. In mode 1, transfers convert line endings between
    /// localEol and serverEol.
    /// </summary>
    private int transferMode = 0;
    /// <summary>
    /// Set while one thread writes a packet. Other senders loop in SendSftpPacket until it clears,
    /// so ids are stamped and queued one packet at a time.
    /// </summary>
    private bool sendingPacket = false;
    private bool waitingForResponse = false;
    /// <summary>
    /// Set once by CloseConnection and cleared when RunAction starts an action. Transfer loops and
    /// CheckInterrupted test it to stop work.
    /// </summary>
    private bool interrupted = false;
    /// <summary>
    /// Status code from the last status reply that ReceiveResponse read. ReadLink,
    /// CanonicalizePath, FileExists and the download loops inspect it after an accepted status.
    /// </summary>
    private int lastStatusCode = 0;
    private int lastResponseId = 0;
    /// <summary>
    /// Number of the action RunAction is running, 0 when idle. OpenTransfer, the CreateEntry calls
    /// and the upload loops also read it to tell download (3), upload (4) and append (5) apart.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Session channel opened by action 1. Every default-mode packet goes out through it, and its
    /// remote window limits download read sizes.
    /// </summary>
    private SshChannel sftpChannel = null;
    private bool realPathEnabled = true;
    /// <summary>
    /// Current remote directory; after canonicalization it ends with a separator. Relative names
    /// are joined to it through FileOps.ToVirtualPath.
    /// </summary>
    private string remotePath = "";
    private string remoteFile = "";
    /// <summary>
    /// Argument for path-based actions. RunAction clears it after every action except 1, so callers
    /// must set it right before each run.
    /// </summary>
    private string requestedPath = "";
    /// <summary>
    /// Local file for single transfers and hash checks. SetServerCaKey writes it.
    /// </summary>
    private string localFile = "";
    /// <summary>
    /// Passed to WildcardMatcher2.MatchesIgnoreCase when listing entries are tested against the
    /// RemoteFile and ExcludeFileMask masks.
    /// </summary>
    private bool ignoreFileMaskCasing = true;
    private StreamWrapper outputStream = null;
    private StreamWrapper inputStream = null;
    /// <summary>
    /// Offset where a single transfer starts. The transfer setup code sets it back to 0 so it does
    /// not carry into the next action.
    /// </summary>
    private long startByte = 0L;
    /// <summary>
    /// Copied into each transfer's PendingOffset. When positive, downloads stop after that many
    /// bytes and cut the last chunk short.
    /// </summary>
    private long transferredDataLimit = 0L;
    /// <summary>
    /// Largest data size per read or write request. SetGssapiMode keeps it between 4096 and 131072.
    /// </summary>
    private int maxFileData = 0;
    /// <summary>
    /// The 4-byte length prefix of an incoming packet can arrive split across channel messages. Its
    /// bytes collect here, and lengthBytesRead counts them.
    /// </summary>
    private byte[] lengthBuffer = null;
    private int lengthBytesRead = 0;
    private int packetLength = 0;
    /// <summary>
    /// Body of the packet being assembled. SetGssapiMode sizes it, and OnChannelDataReceived
    /// replaces it when a longer packet is announced.
    /// </summary>
    private byte[] packetBuffer = null;
    private int packetBytesRead = 0;
    /// <summary>
    /// Complete reply packets with the type byte already consumed. They wait here for
    /// ReceiveResponse or a transfer loop.
    /// </summary>
    private ItemList receivedPackets = new ItemList();
    /// <summary>
    /// 0 while reading a length prefix, 1 while reading a packet body.
    /// </summary>
    private int receiveState = 0;
    /// <summary>
    /// Id of the last request sent. SendSftpPacket increments it before stamping each non-INIT
    /// packet, so the first such request after a reset carries 1.
    /// </summary>
    private int requestId = 0;
    /// <summary>
    /// Handle from OpenDirectory. CloseDirectory sets it back to ByteConstants.DefaultKey, and
    /// CloseHandle sends no close for that value.
    /// </summary>
    private byte[] directoryHandle = ByteConstants.DefaultKey;
    /// <summary>
    /// Attributes of RemoteFile used by actions 12 and 13. They are cleared when RemoteFile or
    /// GetSymLinkAttrs changes, so stale values are not written back by action 12.
    /// </summary>
    private EntryHeader fileAttributes = null;
    private string fileTimeFormat = "";
    /// <summary>
    /// Filled by ListDirectory through AddListingEntry and returned as the live list by
    /// IsAuthenticated.
    /// </summary>
    private ItemList directoryListing = new ItemList();
    private bool overwrite = false;
    private bool allowBackslashInName = false;
    /// <summary>
    /// True selects DownloadAsync and UploadAsync, which keep several requests per file in flight.
    /// False selects DownloadSync and UploadSync.
    /// </summary>
    private bool asyncTransfer = true;
    private bool preserveFileTime = false;
    /// <summary>
    /// Passed to Buffer.W of each async transfer when it is created.
    /// </summary>
    private int maxOutstandingPackets = 8;
    private IExtendedChunkLog listener = null;
    /// <summary>
    /// End-of-line sequences used only in transfer mode 1. Downloads replace serverEol with
    /// localEol, and uploads do the reverse. Action 1 can replace serverEol with the server's
    /// newline extension value.
    /// </summary>
    private byte[] serverEol = ByteConstants.HeaderDelimiter;
    private byte[] localEol = ByteConstants.ekc;
    /// <summary>
    /// Lets an upload follow a growing source. An empty read keeps the file open until
    /// realTimeUploadAgeLimit seconds have passed since the last acknowledged write.
    /// </summary>
    private bool realTimeUpload = false;
    private bool checkInterrupt = true;
    private int realTimeUploadAgeLimit = 1;
    /// <summary>
    /// Batch transfers stored as flat pairs, remote name first and local name second. The starters
    /// pop an entry only while at least two items remain.
    /// </summary>
    private ItemList queuedTransfers = new ItemList();
    /// <summary>
    /// Most transfers a batch runs at once; queued pairs wait until a running transfer is removed.
    /// </summary>
    private int simultaneousTransferLimit = 5;
    /// <summary>
    /// Sent as the REALPATH control byte only when it is 2 or 3. The default 1 sends no control
    /// byte.
    /// </summary>
    private int realPathControlFlag = 1;
    private int cacheTimeout = 2000;
    /// <summary>
    /// Names left out of listings. The IgnoreEntries key sets them from a comma-separated value.
    /// </summary>
    private string[] ignoreEntries = new string[0];
    /// <summary>
    /// When non-empty, RemoteFile and ExcludeFileMask are split on it into several masks during
    /// listings.
    /// </summary>
    private string fileMaskDelimiter = "";
    private string excludeFileMask = "";
    /// <summary>
    /// When non-empty, action 1 starts this command with an exec request instead of asking for the
    /// sftp subsystem.
    /// </summary>
    private string sftpServerExec = "";
    private long freeSpace = 0L;
    private long totalSpace = 0L;
    /// <summary>
    /// Channel object used when useSftpChannel is set. OpenSftpChannel creates it, and action 1 and
    /// ResetTransportState drop it.
    /// </summary>
    private SftpChannel sftpSession = null;
    private bool suppressErrors = false;
    private bool getSymLinkAttrs = false;
    /// <summary>
    /// When an action that needs a connection finds Sb() false, RunAction runs action 1 first
    /// instead of throwing 32000.
    /// </summary>
    private bool autoReconnect = true;
    private bool normalizeRemotePath = true;
    /// <summary>
    /// Routes directory changes, listings, deletes, remote file names and handles through
    /// sftpSession instead of the packets built in this class.
    /// </summary>
    private bool useSftpChannel = false;
    /// <summary>
    /// Exception caught while the current action ran; the finally block of RunAction rethrows it.
    /// </summary>
    private ArchiveException lastError = null;
    /// <summary>
    /// Set while OpenSftpChannel builds sftpSession, so a second caller loops until the first one
    /// finishes.
    /// </summary>
    private bool openingChannel = false;
    /// <summary>
    /// True reads attributes with STAT or LSTAT. False makes GetFileAttributes scan a directory
    /// listing and makes async downloads skip their stat step.
    /// </summary>
    private bool useFxpStat = true;
    private bool useServerFileTime = false;
    private bool ignoreMkdirPathErrors = false;
    /// <summary>
    /// Arguments for actions 27 and 28, filled by the CopyRemoteFile and CopyRemoteData keys.
    /// </summary>
    private string copyDestination = "";
    private long copyLength = 0L;
    private long copyWriteOffset = 0L;
    /// <summary>
    /// Attributes of the listing entry being processed. The Attr config keys read it, so they give
    /// real values only from listener callbacks raised while ListDirectory handles that entry.
    /// </summary>
    private EntryHeader currentEntryAttributes = null;

    /// <summary>
    /// The owner becomes the listener when it implements IExtendedChunkLog; AttachHandlers can
    /// replace it later.
    /// </summary>
    public SftpTransferSession(object owner, object handler) : base(owner, handler)
    {
      if (owner is IExtendedChunkLog)
      {
        listener = (IExtendedChunkLog)owner;
      }

      // ResetState also allocates the length buffer and the packet buffer, so it must run before
      // any channel data arrives.
      this.ResetState();
      this.SetLogChannelData(false);
    }

    /// <summary>
    /// Returns session fields to their defaults, closes any attached streams and allocates new
    /// reassembly buffers. The constructor calls it, and OnConnectionReset calls it after a reset.
    /// Fields it does not touch keep their values across resets, including useSftpChannel,
    /// sftpServerExec, excludeFileMask, useFxpStat, autoReconnect and cacheTimeout.
    /// </summary>
    private void ResetState()
    {
      NegotiatedProtocolVersion = 0;
      maxProtocolVersion = 3;
      transferMode = 0;
      sendingPacket = false;
      waitingForResponse = false;
      interrupted = false;
      lastStatusCode = 0;
      lastResponseId = 0;
      currentAction = 0;
      sftpChannel = null;
      realPathEnabled = true;
      remotePath = "";
      remoteFile = "";
      requestedPath = "";
      localFile = "";
      ignoreFileMaskCasing = true;
      startByte = 0L;
      transferredDataLimit = 0L;
      maxFileData = 0;
      freeSpace = 0L;
      totalSpace = 0L;
      lengthBuffer = null;
      lengthBytesRead = 0;
      packetLength = 0;
      packetBuffer = null;
      packetBytesRead = 0;
      receivedPackets = new ItemList();
      receiveState = 0;
      requestId = 0;
      directoryHandle = ByteConstants.DefaultKey;
      fileAttributes = null;
      fileTimeFormat = "";
      directoryListing = new ItemList();
      overwrite = false;
      allowBackslashInName = false;
      asyncTransfer = true;
      preserveFileTime = false;
      maxOutstandingPackets = 8;
      serverEol = ByteConstants.HeaderDelimiter;
      localEol = ByteConstants.ekc;
      realTimeUpload = false;
      checkInterrupt = true;
      realTimeUploadAgeLimit = 1;
      queuedTransfers = new ItemList();
      simultaneousTransferLimit = 5;
      realPathControlFlag = 1;
      ignoreEntries = new string[0];
      fileMaskDelimiter = "";
      // Close errors are ignored so a broken stream cannot stop the reset. The reference is
      // dropped either way.
      if (outputStream != null)
      {
        try
        {
          outputStream.CloseStream();
        }
        catch (IOException)
        {
        }

        outputStream = null;
      }

      if (inputStream != null)
      {
        try
        {
          inputStream.CloseStream();
        }
        catch (IOException)
        {
        }

        inputStream = null;
      }

      // Replaces the null set above, because OnChannelDataReceived writes each length prefix into
      // these four bytes.
      lengthBuffer = new byte[4];
      base.F(true);
      ((ComponentBase)this).s(true);
      // With 32768, maxFileData becomes 32768 and the packet buffer gets 33024 bytes (32768 +
      // 256).
      this.SetGssapiMode(32768);
      ((ByteConstants)this).n("UTF-8");
    }

    /// <summary>
    /// A handler that implements IExtendedChunkLog replaces the current listener before the base
    /// class attaches it.
    /// </summary>
    public override void AttachHandlers(object handler)
    {
      if (handler is IExtendedChunkLog)
      {
        listener = (IExtendedChunkLog)handler;
      }

      base.AttachHandlers(handler);
    }

    /// <summary>
    /// Public entry into RunAction. RunAction also uses it to reconnect with action 1.
    /// </summary>
    public void StartAction(int action)
    {
      RunAction(action);
    }

    public void SetRequestedPath(string path)
    {
      requestedPath = path;
    }

    /// <summary>
    /// Returns the live listing, not a copy. The next listing and every directory change (action
    /// 11) clear it.
    /// </summary>
    public ItemList IsAuthenticated()
    {
      return directoryListing;
    }

    public void SetIgnoreFileMaskCasing(bool value)
    {
      ignoreFileMaskCasing = value;
    }

    public bool IsLogSftpFileData()
    {
      return ignoreFileMaskCasing;
    }

    /// <summary>
    /// Clamps the chunk size and resizes the receive buffer to hold a data reply plus 256 bytes,
    /// with a floor of 32768. For example, 1000 gives 4096 with a 32768-byte buffer, and 200000
    /// gives 131072 with a 131328-byte buffer. The buffer is a new array, so a packet half
    /// assembled in the old one is gone.
    /// </summary>
    public void SetGssapiMode(int value)
    {
      maxFileData = Math.Max(4096, Math.Min(value, 131072));
      int bufferSize = Math.Max(maxFileData + 256, 32768);
      packetBuffer = new byte[bufferSize];
    }

    public int GetCompressionAlgorithms()
    {
      return maxFileData;
    }

    private string GetLocalEol()
    {
      return StringHelper.rf(localEol);
    }

    private void SetLocalEol(string value)
    {
      localEol = StringHelper.rZ(value);
    }

    private string GetServerEol()
    {
      return StringHelper.rf(serverEol);
    }

    private void SetServerEol(string value)
    {
      serverEol = StringHelper.rZ(value);
    }

    public void SetTransferMode(int mode)
    {
      // Only modes 0 and 1 are accepted; any other value throws 202 and leaves transferMode
      // unchanged.
      if (!(mode == 0 || mode == 1))
      {
        throw new ArchiveException(202, "TransferMode must be either tmBinary or tmASCII.");
      }

      transferMode = mode;
    }

    public int GetCompressionList()
    {
      return transferMode;
    }

    /// <summary>
    /// Stores the overwrite flag and also pushes it into an existing sftpSession, so channel-mode
    /// transfers see the change without a reconnect.
    /// </summary>
    public void SetForceTransfer(bool value)
    {
      overwrite = value;
      if (sftpSession != null)
      {
        sftpSession.SetOverwriteExisting(value);
      }
    }

    public void SetServerCaKey(string value)
    {
      localFile = value;
    }

    /// <summary>
    /// In channel mode the name goes to sftpSession instead of remoteFile. Either way the cached
    /// fileAttributes are dropped because they described the old name.
    /// </summary>
    public void SetRemoteFile(string value)
    {
      if (useSftpChannel)
      {
        sftpSession.SetRemoteTarget(value);
      }
      else
      {
        remoteFile = value;
      }

      fileAttributes = null;
    }

    public long GetPassword()
    {
      return startByte;
    }

    public void SetStartByte(long value)
    {
      startByte = value;
    }

    public long GetGssapiMode()
    {
      return transferredDataLimit;
    }

    public void SetTransferredDataLimit(long value)
    {
      transferredDataLimit = value;
    }

    /// <summary>
    /// Changes the remote directory. In the default mode the lock covers both setting requestedPath
    /// and running action 11, so another thread cannot change requestedPath in between. RunAction
    /// takes the same lock again, which C# allows on the same thread.
    /// </summary>
    public void SetEncryptionList(string path)
    {
      if (useSftpChannel)
      {
        sftpSession.ChangeDirectory(path);
      }
      else
      {
        lock (((ByteConstants)this).P)
        {
          SetRequestedPath(path);
          RunAction(11);
        }
      }
    }

    public void SetRealPathEnabled(bool value)
    {
      realPathEnabled = value;
    }

    public bool GetGssapiMechanisms()
    {
      return realPathEnabled;
    }

    /// <summary>
    /// After the base reset, ResetState drops the protocol state and closes the streams, so the
    /// next action starts from a clean session.
    /// </summary>
    public override void OnConnectionReset()
    {
      base.OnConnectionReset();
      this.ResetState();
    }

    /// <summary>
    /// Deletes through action 6 in the default mode. A path that starts with the root separator is
    /// used as given; anything else is joined to remotePath.
    /// </summary>
    public void DeleteRemoteFile(string path)
    {
      if (useSftpChannel)
      {
        sftpSession.SetRemoteTarget(path);
        sftpSession.DeleteFile(false);
      }
      else
      {
        SetRequestedPath(path);
        RunAction(6);
      }
    }

    /// <summary>
    /// Action 3 downloads RemoteFile, or the queued pairs, into the local file or output stream.
    /// </summary>
    public void GetServerCaKey()
    {
      RunAction(3);
    }

    /// <summary>
    /// Action 0 makes RunAction call CloseConnection and return without passing the busy check.
    /// </summary>
    public override void Connect()
    {
      RunAction(0);
    }

    /// <summary>
    /// Lists remotePath through action 8, or through sftpSession in channel mode.
    /// </summary>
    public void GetHostKeyList()
    {
      if (useSftpChannel)
      {
        sftpSession.ReadDirectoryListing(false);
      }
      else
      {
        RunAction(8);
      }
    }

    /// <summary>
    /// In channel mode the transport is reset, a new SftpChannel is built and its directory is set
    /// to "". Otherwise action 1 runs, which reopens the session channel and renegotiates the
    /// protocol.
    /// </summary>
    protected internal override void ResetTransportState()
    {
      if (useSftpChannel)
      {
        base.ResetTransportState();
        fQ();
        sftpSession = null;
        OpenSftpChannel();
        sftpSession.ChangeDirectory("");
      }
      else
      {
        RunAction(1);
      }
    }

    /// <summary>
    /// Action 26 needs no live connection, so logoff runs even when Sb() is false.
    /// </summary>
    public override void Logoff()
    {
      LogMessage(1, "Starting SFTP logoff", "Info");
      RunAction(26);
    }

    public void SetOutputStream(StreamWrapper stream)
    {
      outputStream = stream;
    }

    /// <summary>
    /// Action 4 uploads the local file or input stream to RemoteFile.
    /// </summary>
    public void GetEncryptionList()
    {
      RunAction(4);
    }

    public void SetInputStream(StreamWrapper stream)
    {
      inputStream = stream;
    }

    /// <summary>
    /// Handles the SFTP-specific keys. For most keys, a bare key returns the current value as text
    /// and a key with a value stores it and returns "". Status keys such as
    /// NegotiatedProtocolVersion and FreeSpace answer only when bare. ReadLink, SendSFTPPacket and
    /// CloseFile act only when given a value. A key that matches no branch, including one of those
    /// keys in the other form, goes to the base class.
    /// </summary>
    protected internal override string ApplyConfigOption(ConfigEntry entry)
    {
      if (entry.KeyIs("FileTimeFormat"))
      {
        if (entry.IsBareKey())
        {
          return fileTimeFormat;
        }

        fileTimeFormat = entry.GetValue();
      }
      else if (entry.KeyIs("TransferMode"))
      {
        if (entry.IsBareKey())
        {
          return this.GetCompressionList().ToString();
        }

        SetTransferMode(entry.GetInt());
      }
      else if (entry.KeyIs("DisableRealPath"))
      {
        if (entry.IsBareKey())
        {
          return (!this.GetGssapiMechanisms()).ToString();
        }

        // The key is the inverse of realPathEnabled, so DisableRealPath=true turns
        // canonicalization off.
        SetRealPathEnabled(!entry.GetBoolean());
      }
      else if (entry.KeyIs("MaxFileData"))
      {
        if (entry.IsBareKey())
        {
          return GetCompressionAlgorithms().ToString();
        }

        // Goes through SetGssapiMode, so out-of-range values are clamped and the receive buffer is
        // resized.
        this.SetGssapiMode(entry.GetInt());
      }
      else if (entry.KeyIs("ProtocolVersion"))
      {
        if (entry.IsBareKey())
        {
          return maxProtocolVersion.ToString();
        }

        maxProtocolVersion = entry.GetInt();
      }
      else if (entry.KeyIs("IgnoreFileMaskCasing"))
      {
        if (entry.IsBareKey())
        {
          return this.IsLogSftpFileData().ToString();
        }

        SetIgnoreFileMaskCasing(entry.GetBoolean());
      }
      else if (entry.KeyIs("StartByte"))
      {
        if (entry.IsBareKey())
        {
          return GetPassword().ToString();
        }

        SetStartByte(entry.GetLong());
      }
      else if (entry.KeyIs("TransferredDataLimit"))
      {
        if (entry.IsBareKey())
        {
          return GetGssapiMode().ToString();
        }

        SetTransferredDataLimit(entry.GetLong());
      }
      else if (entry.KeyIs("ResetRemotePath"))
      {
        if (entry.IsBareKey())
        {
          return remotePath;
        }

        SetResetRemotePath(entry.GetValue());
      }
      else if (entry.KeyIs("LocalEOL"))
      {
        if (entry.IsBareKey())
        {
          return GetLocalEol() ?? "";
        }

        SetLocalEol(entry.GetValue());
      }
      else if (entry.KeyIs("ServerEOL"))
      {
        if (entry.IsBareKey())
        {
          return GetServerEol() ?? "";
        }

        SetServerEol(entry.GetValue());
      }
      else if (entry.KeyIs("RealTimeUpload"))
      {
        if (entry.IsBareKey())
        {
          return realTimeUpload.ToString();
        }

        realTimeUpload = entry.GetBoolean();
      }
      else if (entry.KeyIs("CheckInterrupt"))
      {
        if (entry.IsBareKey())
        {
          return checkInterrupt.ToString();
        }

        checkInterrupt = entry.GetBoolean();
      }
      else if (entry.KeyIs("RealTimeUploadAgeLimit"))
      {
        if (entry.IsBareKey())
        {
          return realTimeUploadAgeLimit.ToString();
        }

        realTimeUploadAgeLimit = entry.GetInt();
      }
      else if (entry.KeyIs("IgnoreEntries"))
      {
        if (entry.IsBareKey())
        {
          return StringHelper.sm(ignoreEntries, ",");
        }

        // The comma-separated value becomes the IgnoreEntries array. The bare form joins it back
        // with commas.
        ignoreEntries = StringHelper.U(entry.GetValue(), ",", true, false);
      }
      else if (entry.KeyIs("SimultaneousTransferLimit"))
      {
        if (entry.IsBareKey())
        {
          return simultaneousTransferLimit.ToString();
        }

        simultaneousTransferLimit = entry.GetInt();
      }
      else if (entry.KeyIs("NegotiatedProtocolVersion") && entry.IsBareKey())
      {
        // Read-only: it reports the version settled during action 1, or 0 before any connection.
        return NegotiatedProtocolVersion.ToString();
      }
      else if (entry.KeyIs("RealPathControlFlag"))
      {
        if (entry.IsBareKey())
        {
          return realPathControlFlag.ToString();
        }

        realPathControlFlag = entry.GetInt();
      }
      else if (entry.KeyIs("AllowBackslashInName"))
      {
        if (entry.IsBareKey())
        {
          return allowBackslashInName.ToString();
        }

        allowBackslashInName = entry.GetBoolean();
      }
      else if (entry.KeyIs("ReadLink") && !entry.IsBareKey())
      {
        // Resolves a symbolic link on the server right away and returns its target as the key's
        // result.
        return ReadLink(entry.GetValue());
      }
      else if (entry.KeyIs("SendSFTPPacket") && !entry.IsBareKey())
      {
        // Takes a packet body as text and returns the reply as text through BytesToString.
        return SendRawSftpPacket(entry.GetValue());
      }
      else if (entry.KeyIs("AsyncTransfer"))
      {
        if (entry.IsBareKey())
        {
          return asyncTransfer.ToString();
        }

        asyncTransfer = entry.GetBoolean();
      }
      else if (entry.KeyIs("PreserveFileTime"))
      {
        if (entry.IsBareKey())
        {
          return preserveFileTime.ToString();
        }

        preserveFileTime = entry.GetBoolean();
      }
      else if (entry.KeyIs("MaxOutstandingPackets"))
      {
        if (entry.IsBareKey())
        {
          return maxOutstandingPackets.ToString();
        }

        maxOutstandingPackets = entry.GetInt();
      }
      else if (entry.KeyIs("FileMaskDelimiter"))
      {
        if (entry.IsBareKey())
        {
          return fileMaskDelimiter;
        }

        fileMaskDelimiter = entry.GetRawValue();
      }
      else if (entry.KeyIs("ExcludeFileMask"))
      {
        if (entry.IsBareKey())
        {
          return excludeFileMask;
        }

        excludeFileMask = entry.GetRawValue();
      }
      else if (entry.KeyIs("CheckFileHash") && entry.IsBareKey())
      {
        // Runs action 15 and returns "True" only if the action did not throw. A mismatch raises
        // 1109 from RunAction unless errors are suppressed.
        RunAction(15);
        return "True";
      }
      else if (entry.KeyIs("FreeSpace") && entry.IsBareKey())
      {
        return freeSpace.ToString();
      }
      else if (entry.KeyIs("TotalSpace") && entry.IsBareKey())
      {
        return totalSpace.ToString();
      }
      else if (entry.KeyIs("GetSpaceInfo") && entry.IsBareKey())
      {
        // Results are read back afterwards through the FreeSpace and TotalSpace keys. In channel
        // mode they come from sftpSession after it canonicalizes its working directory.
        if (useSftpChannel)
        {
          sftpSession.CanonicalizeWorkingDirectory(false);
          freeSpace = sftpSession.GetAvailableSpace();
          totalSpace = sftpSession.GetTotalSpace();
        }
        else
        {
          RunAction(16);
        }
      }
      else if (entry.KeyIs("GetSymLinkAttrs"))
      {
        if (entry.IsBareKey())
        {
          return getSymLinkAttrs.ToString();
        }

        // The cache is cleared only when the value really changes, because stat and lstat give
        // different attributes for a link.
        if (getSymLinkAttrs != entry.GetBoolean())
        {
          getSymLinkAttrs = entry.GetBoolean();
          fileAttributes = null;
        }
      }
      else if (entry.KeyIs("NormalizeRemotePath"))
      {
        if (entry.IsBareKey())
        {
          return normalizeRemotePath.ToString();
        }

        normalizeRemotePath = entry.GetBoolean();
      }
      else if (entry.KeyIs("AttrAccessTime") && entry.IsBareKey())
      {
        // The Attr keys read currentEntryAttributes. It is set only while ListDirectory handles
        // one entry, so outside that window they return "" or "-1".
        return currentEntryAttributes == null ? "" : FormatFileTime(currentEntryAttributes.AccessTime);
      }
      else if (entry.KeyIs("AttrCreationTime") && entry.IsBareKey())
      {
        return currentEntryAttributes == null ? "" : FormatFileTime(currentEntryAttributes.ChangeTime);
      }
      else if (entry.KeyIs("AttrFileType") && entry.IsBareKey())
      {
        return currentEntryAttributes == null ? "-1" : currentEntryAttributes.Version.ToString();
      }
      else if (entry.KeyIs("AttrGroupId") && entry.IsBareKey())
      {
        return currentEntryAttributes == null ? "" : currentEntryAttributes.GroupName;
      }
      else if (entry.KeyIs("AttrLinkCount") && entry.IsBareKey())
      {
        return currentEntryAttributes == null ? "-1" : currentEntryAttributes.Attributes.ToString();
      }
      else if (entry.KeyIs("AttrOwnerId") && entry.IsBareKey())
      {
        return currentEntryAttributes == null ? "" : currentEntryAttributes.UserName;
      }
      else if (entry.KeyIs("AttrPermission") && entry.IsBareKey())
      {
        return currentEntryAttributes == null ? "-1" : currentEntryAttributes.Mode.ToString();
      }
      else if (entry.KeyIs("SftpServerExec"))
      {
        if (entry.IsBareKey())
        {
          return sftpServerExec;
        }

        sftpServerExec = entry.GetValue();
      }
      else if (entry.KeyIs("UseFxpStat"))
      {
        if (entry.IsBareKey())
        {
          return useFxpStat.ToString();
        }

        useFxpStat = entry.GetBoolean();
      }
      else if (entry.KeyIs("UseServerFileTime"))
      {
        if (entry.IsBareKey())
        {
          return useServerFileTime.ToString();
        }

        useServerFileTime = entry.GetBoolean();
      }
      else if (entry.KeyIs("OpenFile") && entry.IsBareKey())
      {
        // Uses sftpSession directly, so sftpSession must already exist. It passes
        // sftpSession.GetWorkingDirectory() and GetIsDirectory() as path and name, opens for
        // writing, and returns the handle as text from StringHelper.rP.
        return StringHelper.rP(OpenRemoteHandle(sftpSession.GetWorkingDirectory(), sftpSession.GetIsDirectory(), true));
      }
      else if (entry.KeyIs("CloseFile") && !entry.IsBareKey())
      {
        // Takes a handle in the text form that OpenFile returns and converts it back with
        // StringHelper.rS before closing.
        CloseRemoteHandle(StringHelper.rS(entry.GetRawValue()));
      }
      else if (entry.KeyIs("SendFileData") && !entry.IsBareKey())
      {
        byte[] data = StringHelper.rS(entry.GetRawValue());
        // Writes all decoded bytes in one request at startByte, using sftpSession's working
        // directory and GetIsDirectory() values as the target.
        sftpSession.ExecuteRequest(sftpSession.GetWorkingDirectory(), sftpSession.GetIsDirectory(), startByte, data.Length, data);
      }
      else if (entry.KeyIs("UseSFTPChannel") || entry.KeyIs("EnableDirectUpload"))
      {
        if (entry.IsBareKey())
        {
          return useSftpChannel.ToString();
        }

        // Both key names read and write the same flag.
        useSftpChannel = entry.GetBoolean();
      }
      else if (entry.KeyIs("IgnoreMkdirPathErrors"))
      {
        if (entry.IsBareKey())
        {
          return ignoreMkdirPathErrors.ToString();
        }

        ignoreMkdirPathErrors = entry.GetBoolean();
      }
      else if (entry.KeyIs("CopyRemoteFile") && !entry.IsBareKey())
      {
        copyDestination = entry.GetRawValue();
        // The value is the destination. RemoteFile is the source, and both are resolved against
        // remotePath in CopyRemoteFile.
        RunAction(27);
      }
      else if (entry.KeyIs("CopyRemoteData") && !entry.IsBareKey())
      {
        // Parses name=value pairs split on ';', for example
        // destfile=b.dat;length=4096;writeoffset=0. Length and offset are reset first so values
        // from an earlier call do not carry over.
        copyLength = 0L;
        copyWriteOffset = 0L;
        string[] parts = StringHelper.yJ(entry.GetRawValue(), ";", true);
        for (int n = 0; n < parts.Length; n++)
        {
          // Entries with no '=' or with '=' first are skipped.
          int separator = parts[n].IndexOf("=", StringComparison.Ordinal);
          if (separator <= 0)
          {
            continue;
          }

          // Names are compared with StringHelper.sj; unknown names are ignored.
          string name = StringHelper.yN(parts[n], 0, separator);
          string value = StringHelper.ss(parts[n], separator + 1);
          if (StringHelper.sj(name, "destfile"))
          {
            copyDestination = value;
          }
          else if (StringHelper.sj(name, "length"))
          {
            try
            {
              // An unparseable number becomes 0 instead of failing the key.
              copyLength = long.Parse(value);
            }
            catch (Exception)
            {
              copyLength = 0L;
            }
          }
          else if (StringHelper.sj(name, "writeoffset"))
          {
            try
            {
              copyWriteOffset = long.Parse(value);
            }
            catch (Exception)
            {
              copyWriteOffset = 0L;
            }
          }
        }

        RunAction(28);
      }
      else
      {
        return base.ApplyConfigOption(entry);
      }

      return "";
    }

    /// <summary>
    /// Builds one log line for an SFTP packet: direction, the numeric type padded to a fixed width,
    /// its SSH_FXP name, request id and size, plus decoded fields for a few types. Outgoing buffers
    /// still start with their 4-byte length prefix, so offset 4 finds the type byte. Incoming
    /// packets start at the type byte.
    /// </summary>
    public static string FormatPacket(PacketBuffer packet, bool outgoing, bool includeData, bool logFileData)
    {
      TextBuilder2 text = new TextBuilder2();
      text.byu("[SFTP] ");
      text.byu(outgoing ? "Outgoing" : "Incoming");
      text.byu(" packet type ");
      int offset = outgoing ? 4 : 0;
      string typeName = "------";
      int type = packet.GetByteAt(offset) & 255;
      text.byu("(" + type + ")");
      // Pads so the names line up: "(5)" is followed by two spaces before the colon, "(17)" by one
      // and "(101)" by none.
      text.byu(type >= 100 ? ": " : type >= 10 ? " : " : "  : ");
      switch (type)
      {
        case 1: typeName = "SSH_FXP_INIT"; break;
        case 2: typeName = "SSH_FXP_VERSION"; break;
        case 3: typeName = "SSH_FXP_OPEN"; break;
        case 4: typeName = "SSH_FXP_CLOSE"; break;
        case 5: typeName = "SSH_FXP_READ"; break;
        case 6: typeName = "SSH_FXP_WRITE"; break;
        case 7: typeName = "SSH_FXP_LSTAT"; break;
        case 8: typeName = "SSH_FXP_FSTAT"; break;
        case 9: typeName = "SSH_FXP_SETSTAT"; break;
        case 10: typeName = "SSH_FXP_FSETSTAT"; break;
        case 11: typeName = "SSH_FXP_OPENDIR"; break;
        case 12: typeName = "SSH_FXP_READDIR"; break;
        case 13: typeName = "SSH_FXP_REMOVE"; break;
        case 14: typeName = "SSH_FXP_MKDIR"; break;
        case 15: typeName = "SSH_FXP_RMDIR"; break;
        case 16: typeName = "SSH_FXP_REALPATH"; break;
        case 17: typeName = "SSH_FXP_STAT"; break;
        case 18: typeName = "SSH_FXP_RENAME"; break;
        case 19: typeName = "SSH_FXP_READLINK"; break;
        case 20: typeName = "SSH_FXP_SYMLINK"; break;
        case 101: typeName = "SSH_FXP_STATUS"; break;
        case 102: typeName = "SSH_FXP_HANDLE"; break;
        case 103: typeName = "SSH_FXP_DATA"; break;
        case 104: typeName = "SSH_FXP_NAME"; break;
        case 105: typeName = "SSH_FXP_ATTRS"; break;
        case 200: typeName = "SSH_FXP_EXTENDED"; break;
        case 201: typeName = "SSH_FXP_EXTENDED_REPLY"; break;
      }

      text.byu(typeName);
      // Field decoding reads through a separate PacketBuffer built from packet.ToArray(), skipping
      // the outgoing length prefix. The header values above use absolute GetByteAt and GetInt32At
      // reads.
      PacketBuffer body = new PacketBuffer(packet.ToArray());
      body.ReadBytes(offset);
      // INIT (1) and VERSION (2) carry a version number where other packets carry a request id, so
      // no id is printed for them.
      if (!(packet.GetByteAt(offset) == 1 || packet.GetByteAt(offset) == 2))
      {
        text.byu(", RequestId: " + packet.GetInt32At(offset + 1));
      }

      // Size counts the type byte and everything after it, not the length prefix.
      text.byu(", Size: " + (packet.GetLength() - offset));
      long length;
      long fileOffset;
      byte[] handle;
      switch (packet.GetByteAt(offset))
      {
        case 5:
        {
          // Each decoder first skips the type byte and the request id, then reads the type's own
          // fields in wire order.
          body.ReadByte();
          body.ReadInt32();
          handle = body.ReadBlock();
          fileOffset = body.ReadInt64();
          // The length field is an unsigned 32-bit value. Masking with 4294967295 keeps values
          // above 2147483647 positive.
          length = body.ReadInt32() & 4294967295L;
          text.byu(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + StringHelper.rP(handle) + ")");
          break;
        }

        case 6:
        {
          body.ReadByte();
          body.ReadInt32();
          handle = body.ReadBlock();
          fileOffset = body.ReadInt64();
          length = body.ReadInt32() & 4294967295L;
          text.byu(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + StringHelper.rP(handle) + ")");
          // For WRITE and DATA, the file bytes are left out of the dump unless logFileData is
          // true.
          if (!logFileData)
          {
            includeData = false;
          }

          break;
        }

        case 17:
        {
          body.ReadByte();
          body.ReadInt32();
          text.byu(" (Path=" + body.ReadEncodedString("UTF-8") + ")");
          break;
        }

        case 7:
        {
          body.ReadByte();
          body.ReadInt32();
          text.byu(" (Path=" + body.ReadEncodedString("UTF-8") + ")");
          break;
        }

        case 103:
        {
          body.ReadByte();
          body.ReadInt32();
          text.byu(" (Len=" + body.ReadInt32() + ")");
          if (!logFileData)
          {
            includeData = false;
          }

          break;
        }

        case 102:
        {
          body.ReadByte();
          body.ReadInt32();
          handle = body.ReadBlock();
          text.byu(" (Handle=" + StringHelper.rP(handle) + ")");
          break;
        }

        case 3:
        {
          body.ReadByte();
          body.ReadInt32();
          text.byu(" (Path=" + body.ReadEncodedString("UTF-8") + ")");
          break;
        }

        case 4:
        {
          break;
        }
      }

      // Appends the packet bytes from the type byte on, through TextBuilder, after a line break.
      if (includeData)
      {
        TextBuilder dump = new TextBuilder();
        dump.q("\r\n");
        dump.ps(packet.GetSegment(offset, packet.GetLength() - offset));
        text.byu(dump.E());
      }

      return text.d();
    }

    /// <summary>
    /// Logs nothing at level 1 or below. Above level 2 the packet bytes are included as well.
    /// </summary>
    public void LogPacket(PacketBuffer packet, bool outgoing)
    {
      if (GetLogLevel() > 1)
      {
        LogMessage(GetLogLevel(), FormatPacket(packet, outgoing, GetLogLevel() > 2, ((SshTransportBase)this).IsLogSftpFileData()), "Info");
      }
    }

    private void SetResetRemotePath(string path)
    {
      remotePath = path;
    }

    /// <summary>
    /// True during downloads (3), uploads (4) and listings (8). CloseConnection uses this to decide
    /// between closing right away and letting the running loop notice the interruption.
    /// </summary>
    private bool IsTransferActive()
    {
      lock (((ByteConstants)this).P)
      {
        return currentAction == 3 || currentAction == 4 || currentAction == 8;
      }
    }

    /// <summary>
    /// Returns at once when Sb() is false. The interrupted flag is set only once per action, and
    /// the pulse on P lets threads waiting on that monitor see it. With no transfer running, the
    /// base close runs here. During a transfer the base close is not called here; a thread other
    /// than the one F() returns repeats fy() until currentAction moves off the value it had.
    /// </summary>
    internal override void CloseConnection()
    {
      if (!this.Sb())
      {
        return;
      }

      bool transferActive = this.IsTransferActive();
      lock (((ByteConstants)this).P)
      {
        if (interrupted)
        {
          return;
        }

        interrupted = true;
        SystemUtils.PulseAll(((ByteConstants)this).P);
      }

      if (!transferActive)
      {
        base.CloseConnection();
        this.yZ(false, false);
      }
      else if ((object)SystemUtils.CurrentThread() != (object)((ComponentBase)this).F())
      {
        int action = currentAction;
        while (currentAction == action)
        {
          this.fy();
        }
      }
    }

    /// <summary>
    /// Creates sftpSession once. A second caller loops on fy() while openingChannel is set and then
    /// returns because the session exists. A free channel id is searched from LastChannelId upward,
    /// wrapping modulo GetMaxChannelCount(); returning to the start id throws 1020. For example,
    /// with a maximum of 4 and LastChannelId 2, ids 2, 3, 0 and 1 are tried.
    /// </summary>
    private void OpenSftpChannel()
    {
      lock (((ByteConstants)this).P)
      {
        while (openingChannel)
        {
          this.fy();
        }

        if (sftpSession != null)
        {
          return;
        }

        openingChannel = true;
        try
        {
          if (sftpSession != null)
          {
            return;
          }

          int channelId = LastChannelId;
          while (SystemUtils.SyncGet(ChannelTable, string.Concat(channelId)) != null)
          {
            channelId = (channelId + 1) % GetMaxChannelCount();
            if (channelId == LastChannelId)
            {
              throw new ArchiveException(1020, "No channels available.");
            }
          }

          LastChannelId = channelId;
          LogInfo("Attempting to open \"session\" channel [" + channelId + "].");
          sftpSession = new SftpChannel(this, "session", string.Concat(channelId));
          // The channel is registered in ChannelTable under its id and then given this session's
          // transfer settings before InitializeSftp runs.
          sftpSession.SetChannelInfo(channelId, GetMaxWindowSize(), GetMaxPacketSize());
          SystemUtils.SyncSet(ChannelTable, string.Concat(channelId), sftpSession);
          sftpSession.SetOverwriteExisting(overwrite);
          sftpSession.SetTransferMode(transferMode);
          sftpSession.SetAccepting(allowBackslashInName);
          sftpSession.SetBufferSize(maxFileData);
          sftpSession.SetPrimaryBytes(localEol);
          sftpSession.SetMaxProtocolVersion(maxProtocolVersion);
          sftpSession.SetCacheTimeout(cacheTimeout);
          sftpSession.SetExecCommand(sftpServerExec);
          sftpSession.InitializeSftp(this);
        }
        finally
        {
          // Cleared in finally so a failed open does not leave later callers looping.
          openingChannel = false;
        }
      }
    }

    /// <summary>
    /// Runs one numbered action at a time. Under the lock it rejects a second action with 143 and
    /// handles a missing connection: actions other than 1, 2, 11 and 26 reconnect or throw 32000.
    /// It then marks the action as current. An ArchiveException from the action is reported through
    /// OnError, kept in lastError and rethrown from finally once state is restored.
    /// </summary>
    private void RunAction(int action)
    {
      int previousAction;
      lock (((ByteConstants)this).P)
      {
        previousAction = currentAction;
        // Action 0 only closes. It returns before the busy check, so it can interrupt an action
        // that is still running.
        if (action == 0)
        {
          CloseConnection();
          return;
        }

        // Only an idle session gets past this check, so previousAction is 0 whenever the finally
        // block restores it.
        if (currentAction != 0)
        {
          throw new ArchiveException(143, "Busy performing current action.");
        }

        switch (action)
        {
          case 1:
          case 2:
          case 11:
          case 26:
          {
            break;
          }

          default:
          {
            if (!this.Sb())
            {
              if (autoReconnect)
              {
                // The reconnect runs before currentAction is set, so the nested RunAction(1)
                // passes the busy check and sets currentAction back to 0 when it is done.
                this.StartAction(1);
              }
              else
              {
                throw new ArchiveException(32000, "Connection disconnected.");
              }
            }

            break;
          }
        }

        // The action number is published and the interrupt flag cleared together under the lock,
        // so an earlier CloseConnection does not stop the new action.
        currentAction = action;
        interrupted = false;
      }

      fQ();
      lastError = null;
      try
      {
        try
        {
          PacketBuffer request;
          PacketBuffer response;
          string path;
          switch (action)
          {
            case 1:
            {
              // Action 1 rebuilds the protocol session. The transport is reset and sftpSession is
              // dropped, so later channel-mode calls build a new one.
              base.ResetTransportState();
              fQ();
              sftpSession = null;
              sftpChannel = OpenChannel("session");
              try
              {
                // A configured sftpServerExec is started with exec; otherwise the standard sftp
                // subsystem is requested.
                if (!StringHelper.yC(sftpServerExec))
                {
                  StartChannelService(sftpChannel, "exec", sftpServerExec);
                }
                else
                {
                  StartChannelService(sftpChannel, "subsystem", "sftp");
                }
              }
              catch (ArchiveException)
              {
                // If that request fails, a plain shell is started on the same channel and the
                // initialization below is attempted over it.
                LogInfo("Request for sftp subsystem failed; attempting fallback.");
                StartChannelService(sftpChannel, "shell", null);
              }

              // INIT carries only the highest version offered. SendSftpPacket stamps no request id
              // on type 1, and ReceiveResponse reads none from the VERSION reply.
              request = FileOps.CreateCommand(1);
              request.WriteInt32(maxProtocolVersion);
              response = SendRequest(request, 2, 0, "FXP initialization");
              int serverVersion = response.ReadInt32();
              // The lower version wins. For example, offering 3 to a server that reports 6 settles
              // on 3.
              NegotiatedProtocolVersion = Math.Min(maxProtocolVersion, serverVersion);
              // From version 4 the VERSION reply can list name/value extension strings after the
              // version. Only "newline" is used; it replaces serverEol for mode-1 conversion, and
              // the scan stops there.
              if (NegotiatedProtocolVersion > 3)
              {
                while (response.GetPosition() < response.GetLength())
                {
                  string extensionName = response.ReadString();
                  string extensionValue = response.ReadString();
                  if (extensionName.Equals("newline"))
                  {
                    serverEol = StringHelper.rZ(extensionValue);
                    break;
                  }
                }
              }

              LogInfo("Negotiated SFTP protocol draft version: " + NegotiatedProtocolVersion);
              // The starting directory gets a trailing slash and is canonicalized on the server. A
              // failure keeps the server's error code and adds the path to the message.
              if (realPathEnabled)
              {
                try
                {
                  remotePath = CanonicalizePath(AppendTrailingSlash(remotePath));
                }
                catch (ArchiveException ex)
                {
                  string message = "Could not resolve initial remote path \"" + remotePath + "\": " + ex.A();
                  throw new ArchiveException(ex.U(), message);
                }
              }

              break;
            }

            case 26:
            {
              // Logoff runs inside RunAction so the busy check keeps it from overlapping another
              // action.
              base.Logoff();
              break;
            }

            case 2:
            {
              break;
            }

            case 3:
            {
              // Downloads pick the pipelined or the one-request-at-a-time loop from asyncTransfer.
              if (asyncTransfer)
              {
                this.DownloadAsync();
              }
              else
              {
                this.DownloadSync();
              }

              break;
            }

            case 4:
            case 5:
            {
              // Action 4 uploads from the start offset. Action 5 appends after the remote file's
              // current size, which OpenTransfer or the stat step learns.
              if (asyncTransfer)
              {
                this.UploadAsync();
              }
              else
              {
                this.UploadSync();
              }

              break;
            }

            case 14:
            {
              // Action 14 opens the path with mode 14 and closes the handle at once; the open
              // request is its only effect on the server. Paths starting with the root separator
              // are used as given.
              if (requestedPath.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
              {
                path = requestedPath;
              }
              else
              {
                path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, requestedPath);
              }

              TransferState transfer = null;
              try
              {
                transfer = this.OpenTransfer(path, 0L);
              }
              finally
              {
                if (transfer != null)
                {
                  CloseRemoteHandle(transfer.GetData());
                }
              }

              break;
            }

            case 6:
            {
              if (requestedPath.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
              {
                path = requestedPath;
              }
              else
              {
                path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, requestedPath);
              }

              // REMOVE (13) carries only the path; a status other than 0 throws 1103.
              request = FileOps.CreateCommand(13);
              request.WriteEncoded(path, this.fD());
              SendRequest(request, 101, 0, "File delete");
              break;
            }

            case 7:
            {
              // Action 7 renames RemoteFile, resolved against remotePath, to requestedPath.
              // requestedPath is used as given when it starts with the root separator.
              string newPath = requestedPath;
              if (!requestedPath.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
              {
                newPath = FileOps.ToVirtualPath(allowBackslashInName, remotePath, newPath);
              }

              // Version 1 servers have no RENAME, so the request is never sent to them.
              if (NegotiatedProtocolVersion == 1)
              {
                throw new ArchiveException(1104, "Server does not support renaming (version " + NegotiatedProtocolVersion + ").");
              }

              path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, remoteFile);
              request = FileOps.CreateCommand(18);
              request.WriteEncoded(path, this.fD());
              request.WriteEncoded(newPath, this.fD());
              SendRequest(request, 101, 0, "File rename");
              break;
            }

            case 8:
            {
              this.ListDirectory();
              break;
            }

            case 9:
            {
              // Action 9 creates requestedPath one component at a time, starting from "/" for an
              // absolute path or from remotePath otherwise. For example, "a/b" under remotePath
              // "/home/u/" creates the joined paths for "a" and then for "a/b".
              if (requestedPath.StartsWith(AlgorithmRegistry.PathSeparatorText, StringComparison.Ordinal))
              {
                path = "/";
              }
              else
              {
                path = remotePath;
              }

              string[] parts = StringHelper.OF(requestedPath, AlgorithmRegistry.PathSeparatorText);
              // With ignoreMkdirPathErrors, every intermediate MKDIR is sent without a prior check
              // and its failure is swallowed. Only the last component must succeed.
              if (ignoreMkdirPathErrors)
              {
                for (int n = 0; n < parts.Length - 1; n++)
                {
                  path = FileOps.ToVirtualPath(allowBackslashInName, path, parts[n]);
                  request = FileOps.CreateCommand(14);
                  request.WriteEncoded(path, this.fD());
                  // An empty attribute block (flags 0). From version 4 the block also carries a
                  // type byte, and 2 marks a directory.
                  request.WriteInt32(0);
                  if (NegotiatedProtocolVersion >= 4)
                  {
                    request.WriteByteValue(2);
                  }

                  try
                  {
                    SendRequest(request, 101, 0, "Make directory");
                  }
                  catch (ArchiveException)
                  {
                  }
                }

                path = FileOps.ToVirtualPath(allowBackslashInName, path, parts[parts.Length - 1]);
                request = FileOps.CreateCommand(14);
                request.WriteEncoded(path, this.fD());
                request.WriteInt32(0);
                if (NegotiatedProtocolVersion >= 4)
                {
                  request.WriteByteValue(2);
                }

                SendRequest(request, 101, 0, "Make directory");
              }
              else
              {
                // Otherwise each component is stat-ed first and created only when FileExists says
                // it is missing, so an existing path gives no error.
                for (int n = 0; n < parts.Length; n++)
                {
                  path = FileOps.ToVirtualPath(allowBackslashInName, path, parts[n]);
                  if (!FileExists(path))
                  {
                    request = FileOps.CreateCommand(14);
                    request.WriteEncoded(path, this.fD());
                    request.WriteInt32(0);
                    if (NegotiatedProtocolVersion >= 4)
                    {
                      request.WriteByteValue(2);
                    }

                    SendRequest(request, 101, 0, "Make directory");
                  }
                }
              }

              break;
            }

            case 10:
            {
              // Action 10 removes a directory with RMDIR (15). Unlike the other path actions, the
              // test for an absolute path uses AlgorithmRegistry.PathSeparatorText.
              if (requestedPath.StartsWith(AlgorithmRegistry.PathSeparatorText, StringComparison.Ordinal))
              {
                path = requestedPath;
              }
              else
              {
                path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, requestedPath);
              }

              request = FileOps.CreateCommand(15);
              request.WriteEncoded(path, this.fD());
              SendRequest(request, 101, 0, "Remove directory");
              break;
            }

            case 11:
            {
              // Action 11 changes directory. An empty request means ".", which maps to the current
              // remotePath. Other names are joined to remotePath when one is set and used as given
              // otherwise.
              path = requestedPath;
              if (!(path != null && path.Length != 0))
              {
                path = ".";
              }

              if (!(remotePath == null || remotePath.Length <= 0))
              {
                path = path.Equals(".") ? remotePath : FileOps.ToVirtualPath(allowBackslashInName, remotePath, path);
              }

              // Canonicalization needs the server, so it is skipped when Sb() is false or
              // realPathEnabled is off. The joined path is then stored as it stands.
              if (this.Sb() && realPathEnabled)
              {
                path = CanonicalizePath(AppendTrailingSlash(path));
              }

              remotePath = path;
              // The old listing belongs to the previous directory, so it is cleared.
              directoryListing.Clear();
              break;
            }

            case 12:
            {
              // Action 12 writes fileAttributes to RemoteFile; they must have been read or
              // assigned first.
              if (fileAttributes == null)
              {
                throw new ArchiveException(1100, "FileAttributes must be set to a valid value before attempting to update remote file properties.");
              }

              TransferState handleTransfer = null;
              try
              {
                if (sftpSession != null)
                {
                  // Drops sftpSession's cached data for this file so channel-mode readers do not
                  // see the old attributes.
                  sftpSession.InvalidateCachedPath(remotePath, remoteFile);
                }

                // From version 4 a handle is opened and FSETSTAT (10) is used. With no handle,
                // SETSTAT (9) names the path instead.
                if (NegotiatedProtocolVersion >= 4)
                {
                  handleTransfer = this.OpenTransfer(remoteFile, startByte);
                }

                if (handleTransfer != null)
                {
                  request = FileOps.CreateCommand(10);
                  request.WriteBytesPrefixed(handleTransfer.GetData());
                }
                else
                {
                  path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, remoteFile);
                  request = FileOps.CreateCommand(9);
                  request.WriteEncoded(path, this.fD());
                }

                fileAttributes.WriteTo(request, NegotiatedProtocolVersion);
                SendRequest(request, 101, 0, "Set file properties");
              }
              finally
              {
                // The handle is closed only when one was opened and Sb() is still true.
                if (!(NegotiatedProtocolVersion < 4 || !this.Sb() || handleTransfer == null))
                {
                  CloseRemoteHandle(handleTransfer.GetData());
                }
              }

              // Reads the attributes back, so fileAttributes shows what the server kept.
              fileAttributes = this.GetFileAttributes(remoteFile, getSymLinkAttrs);
              break;
            }

            case 13:
            {
              // Action 13 reads RemoteFile's attributes, with lstat when GetSymLinkAttrs is on.
              fileAttributes = this.GetFileAttributes(remoteFile, getSymLinkAttrs);
              break;
            }

            case 15:
            {
              this.CheckFileHash();
              break;
            }

            case 16:
            {
              this.QuerySpaceInfo();
              break;
            }

            case 27:
            {
              this.CopyRemoteFile();
              break;
            }

            case 28:
            {
              this.CopyRemoteData();
              break;
            }
          }
        }
        catch (ArchiveException ex)
        {
          // Errors are reported to the listener before being stored. The rethrow happens only in
          // finally, after currentAction is restored.
          this.OnError(ex.U(), ex.A());
          lastError = ex;
        }
      }
      finally
      {
        fV();
        lock (((ByteConstants)this).P)
        {
          // At this point currentAction still holds the finishing action, so requestedPath
          // survives only a reconnect (action 1), for example the one RunAction makes before
          // another action.
          if (currentAction != 1)
          {
            requestedPath = "";
          }

          currentAction = previousAction;
          // The rethrow happens inside the lock after currentAction is reset, so the session is
          // idle again when the caller sees the error.
          if (lastError != null && !suppressErrors)
          {
            throw lastError;
          }

          ((ByteConstants)this).H();
        }

        // After every action that reaches this point with a channel session, sftpSession is told
        // through OnClosed.
        if (sftpSession != null)
        {
          sftpSession.OnClosed();
        }
      }
    }

    /// <summary>
    /// Returns the attributes of path, made absolute against remotePath unless it starts with the
    /// root separator. With useFxpStat, one STAT or LSTAT answers directly. Otherwise remotePath is
    /// listed and the entry whose name equals remoteFile is returned, or null when none matches.
    /// </summary>
    private EntryHeader GetFileAttributes(string path, bool linkStat)
    {
      PacketBuffer request;
      PacketBuffer response;
      if (!path.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
      {
        path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, path);
      }

      if (useFxpStat)
      {
        // LSTAT (7) describes a link itself; STAT (17) follows it.
        request = FileOps.CreateCommand(linkStat ? (byte)7 : (byte)17);
        request.WriteEncoded(path, this.fD());
        if (NegotiatedProtocolVersion >= 4)
        {
          // From version 4 stat requests carry a flags word; all 16 low bits are requested here.
          request.WriteInt32(65535);
        }

        response = SendRequest(request, 105, 0, "Get file properties");
        return new EntryHeader(response, NegotiatedProtocolVersion);
      }

      OpenDirectory(remotePath);
      bool done = false;
      try
      {
        do
        {
          CheckInterrupted();
          request = FileOps.CreateCommand(12);
          request.WriteBytesPrefixed(directoryHandle);
          // Status 1 is allowed, so the end of the listing comes back as a status packet instead
          // of an exception.
          response = SendRequest(request, 104, 1, "Read remote directory");
          if (SshTransportBase.GetMessageType(response) == 104)
          {
            int count = response.ReadInt32();
            for (int n = 0; n < count; n++)
            {
              string name = response.ReadEncodedString(this.fD());
              // Protocol versions up to 3 send a long name after each file name; it is read only
              // to move past it.
              if (NegotiatedProtocolVersion <= 3)
              {
                response.ReadEncodedString(this.fD());
              }

              EntryHeader attributes = new EntryHeader(response, NegotiatedProtocolVersion);
              if (name.Equals(remoteFile))
              {
                return attributes;
              }
            }
          }
          else if (SshTransportBase.GetMessageType(response) == 101)
          {
            done = true;
          }
        }
        while (!done);
      }
      finally
      {
        // The directory handle is closed even when a match returns early or a read throws.
        CloseDirectory();
      }

      return null;
    }

    /// <summary>
    /// Asks the server to hash RemoteFile through the check-file-handle extension and compares the
    /// result with a local hash of localFile. Any difference throws 1109. The remote handle is
    /// closed in every case.
    /// </summary>
    private void CheckFileHash()
    {
      TransferState transfer = null;
      try
      {
        transfer = this.OpenTransfer(remoteFile, startByte);
        PacketBuffer request = FileOps.CreateCommand(200);
        request.WriteString("check-file-handle");
        request.WriteBytesPrefixed(transfer.GetData());
        // A comma-separated preference list; the server picks one, and its reply names the one it
        // used.
        request.WriteString(ByteConstants.AllowLegacyHash ? "sha256,sha224,sha384,sha512,sha1" : "sha256,sha224,sha384,sha512,sha1,md5");
        // Start offset 0, length 0 and block size 0: in this extension, length 0 hashes to the end
        // of the file and block size 0 asks for a single hash.
        request.WriteInt64(0L);
        request.WriteInt64(0L);
        request.WriteInt32(0);
        PacketBuffer response = SendRequest(request, 201, 0, "Check file hash");
        string algorithm = response.ReadString();
        // After the algorithm name, the rest of the reply is the hash, since a single block was
        // requested.
        byte[] remoteHash = response.ReadBytes(response.RemainingCount());
        ByteBuffer localHash = new ByteBuffer();
        try
        {
          // The local file is hashed whole with the algorithm the server chose. Any exception here
          // leaves localHash empty, which normally fails the length test below.
          long size = new FileHandle(localFile).s();
          localHash.Append(FileOps.ComputeHash(localFile, 0L, size, algorithm));
        }
        catch (Exception)
        {
        }

        // Lengths must match before bytes are compared, because hashes from different algorithms
        // differ in size.
        if (localHash.Length() == remoteHash.Length)
        {
          bool match = true;
          for (int n = 0; n < remoteHash.Length; n++)
          {
            if (localHash.ByteAt(n) != remoteHash[n])
            {
              match = false;
              break;
            }
          }

          if (match)
          {
            return;
          }
        }

        throw new ArchiveException(1109, "Hashes do not match. The remote file is different from the localfile.");
      }
      finally
      {
        if (transfer != null)
        {
          CloseRemoteHandle(transfer.GetData());
        }
      }
    }

    private void QuerySpaceInfo()
    {
      PacketBuffer request = FileOps.CreateCommand(200);
      request.WriteString("statvfs@openssh.com");
      request.WriteString(remotePath);
      PacketBuffer response;
      try
      {
        response = SendRequest(request, 201, 0, "Statvfs");
        // The statvfs reply holds 11 64-bit fields. Only the block size (first), total blocks
        // (third) and free blocks (fourth) are used; the rest are read past.
        long blockSize = response.ReadInt64();
        response.ReadInt64();
        long totalBlocks = response.ReadInt64();
        long freeBlocks = response.ReadInt64();
        response.ReadInt64();
        response.ReadInt64();
        response.ReadInt64();
        response.ReadInt64();
        response.ReadInt64();
        response.ReadInt64();
        response.ReadInt64();
        // For example, a block size of 4096 with 1000 free blocks and 5000 total gives 4096000
        // free and 20480000 total bytes.
        freeSpace = freeBlocks * blockSize;
        totalSpace = totalBlocks * blockSize;
        return;
      }
      catch (Exception ex)
      {
        freeSpace = totalSpace = 0L;
        this.OnError(ex.GetHashCode(), ArchiveException.A(ex));
      }

      request = FileOps.CreateCommand(200);
      request.WriteString("space-available");
      request.WriteString(remotePath);
      try
      {
        response = SendRequest(request, 201, 0, "Query avaliable space");
      }
      catch (Exception ex)
      {
        freeSpace = totalSpace = 0L;
        this.OnError(ex.GetHashCode(), ArchiveException.A(ex));
        return;
      }

      try
      {
        // space-available replies with four 64-bit byte counts and a 32-bit allocation unit size,
        // read in that order.
        long bytesOnDevice = response.ReadInt64();
        long unusedBytesOnDevice = response.ReadInt64();
        long bytesAvailableToUser = response.ReadInt64();
        long unusedBytesAvailableToUser = response.ReadInt64();
        response.ReadInt32();
        // Device-wide numbers are preferred. The per-user figures are used only when the device
        // figure is 0.
        freeSpace = unusedBytesOnDevice > 0L ? unusedBytesOnDevice : unusedBytesAvailableToUser;
        totalSpace = bytesOnDevice > 0L ? bytesOnDevice : bytesAvailableToUser;
      }
      catch (Exception)
      {
        freeSpace = totalSpace = 0L;
      }
    }

    /// <summary>
    /// Copies RemoteFile to copyDestination entirely on the server with the copy-file extension,
    /// sending the overwrite flag. Both names are joined to remotePath unless they start with the
    /// root separator.
    /// </summary>
    public void CopyRemoteFile()
    {
      string source = remoteFile;
      if (!source.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
      {
        source = FileOps.ToVirtualPath(allowBackslashInName, remotePath, remoteFile);
      }

      string destination = copyDestination;
      if (!destination.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
      {
        destination = FileOps.ToVirtualPath(allowBackslashInName, remotePath, copyDestination);
      }

      PacketBuffer request = FileOps.CreateCommand(200);
      request.WriteString("copy-file");
      request.WriteString(source);
      request.WriteString(destination);
      request.WriteBool(overwrite);
      SendRequest(request, 101, 0, "Copy remote file");
    }

    /// <summary>
    /// Copies a byte range between two remote files with the copy-data extension. Both files are
    /// opened here, and CloseHandle closes both handles even on failure.
    /// </summary>
    public void CopyRemoteData()
    {
      TransferState sourceTransfer = null;
      TransferState destinationTransfer = null;
      try
      {
        string source = remoteFile;
        if (!source.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
        {
          source = FileOps.ToVirtualPath(allowBackslashInName, remotePath, remoteFile);
        }

        try
        {
          // currentAction is switched to 3 for the open and back to 28 in finally. OpenTransfer
          // then stats the source and passes the download mode to CreateEntry.
          currentAction = 3;
          sourceTransfer = this.OpenTransfer(source, 0L);
        }
        finally
        {
          currentAction = 28;
        }

        string destination = copyDestination;
        if (!destination.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
        {
          destination = FileOps.ToVirtualPath(allowBackslashInName, remotePath, copyDestination);
        }

        try
        {
          // Mode 4 opens the destination as an upload target at copyWriteOffset; the finally
          // restores 28 even if the open throws.
          currentAction = 4;
          destinationTransfer = this.OpenTransfer(destination, copyWriteOffset);
        }
        finally
        {
          currentAction = 28;
        }

        PacketBuffer request = FileOps.CreateCommand(200);
        // Layout: read handle, read offset (startByte), length (copyLength), write handle, write
        // offset (copyWriteOffset).
        request.WriteString("copy-data");
        request.WriteBytesPrefixed(sourceTransfer.GetData());
        request.WriteInt64(startByte);
        request.WriteInt64(copyLength);
        request.WriteBytesPrefixed(destinationTransfer.GetData());
        request.WriteInt64(copyWriteOffset);
        SendRequest(request, 101, 0, "Copy remote data");
      }
      finally
      {
        if (sourceTransfer != null)
        {
          // CloseHandle sends CLOSE directly, also when useSftpChannel is set, because these
          // handles came from this class's own packets.
          CloseHandle(sourceTransfer.GetData());
        }

        if (destinationTransfer != null)
        {
          CloseHandle(destinationTransfer.GetData());
        }
      }
    }

    /// <summary>
    /// Sends one request and waits for its reply. The expected id is read after SendSftpPacket
    /// returns, so it is the id just stamped on this request. waitingForResponse is cleared and P
    /// pulsed in finally, even when the reply check throws.
    /// </summary>
    private PacketBuffer SendRequest(PacketBuffer request, byte expectedType, int allowedStatus, string description)
    {
      try
      {
        lock (((ByteConstants)this).P)
        {
          waitingForResponse = true;
          lastStatusCode = 0;
        }

        SendSftpPacket(request);
        return this.ReceiveResponse(expectedType, allowedStatus, requestId, description);
      }
      finally
      {
        lock (((ByteConstants)this).P)
        {
          waitingForResponse = false;
          SystemUtils.PulseAll(((ByteConstants)this).P);
        }
      }
    }

    private string SendRawSftpPacket(string text)
    {
      // The text, converted by StringToBytes, must begin with the type byte. Four zero bytes go in
      // front as the length slot, which SendSftpPacket fills. Unless the type is 1, the four bytes
      // after the type are overwritten with the next id.
      byte[] data = StringToBytes(text);
      PacketBuffer request = new PacketBuffer();
      request.WriteInt32(0);
      request.Append(data);
      // allowedStatus -1 skips the status and type checks, but the request id is still checked.
      PacketBuffer response = SendRequest(request, 0, -1, "");
      return this.BytesToString(response.ToArray());
    }

    protected internal override bool IsKeysEstablished()
    {
      // No SFTP packet goes out while keyRenegotiating is set; SendSftpPacket loops on fy() until
      // this returns true.
      return base.IsKeysEstablished() && !keyRenegotiating;
    }

    /// <summary>
    /// Fills in the length, stamps the next request id and queues the packet on sftpChannel. The
    /// sendingPacket flag lets only one sender through at a time, and the packet is logged even if
    /// queuing throws.
    /// </summary>
    private void SendSftpPacket(PacketBuffer packet)
    {
      lock (((ByteConstants)this).P)
      {
        while (sendingPacket)
        {
          this.fy();
        }

        while (!IsKeysEstablished())
        {
          this.fy();
        }

        sendingPacket = true;
      }

      try
      {
        // The length field excludes itself, so a 13-byte buffer gets 9.
        packet.SetInt32At(0, packet.GetLength() - 4);
        if (packet.GetByteAt(4) != 1)
        {
          // Every type except INIT gets the incremented requestId at offset 5, just after the type
          // byte.
          packet.SetInt32At(5, requestId = requestId + 1);
        }

        sftpChannel.EnqueueRange(packet.GetBuffer(), 0, packet.GetLength());
      }
      finally
      {
        this.LogPacket(packet, true);
        lock (((ByteConstants)this).P)
        {
          sendingPacket = false;
          SystemUtils.PulseAll(((ByteConstants)this).P);
        }
      }
    }

    /// <summary>
    /// Takes the first packet from receivedPackets and checks it against expectedId, expectedType
    /// and allowedStatus. allowedStatus -1 skips the status and type checks, and VERSION replies
    /// have no id to check. A server disconnect while waiting throws 1001.
    /// </summary>
    protected internal PacketBuffer ReceiveResponse(int expectedType, int allowedStatus, int expectedId, string description)
    {
      lock (((ByteConstants)this).P)
      {
        waitingForResponse = true;
        try
        {
          while (receivedPackets.Count == 0)
          {
            this.fy();
            if (!this.Sb())
            {
              throw new ArchiveException(1001, "Encountered error while waiting for packet: server disconnected.");
            }
          }
        }
        finally
        {
          waitingForResponse = false;
          SystemUtils.PulseAll(((ByteConstants)this).P);
        }
      }

      // The head of the list is taken whatever its id. A different id fails with 1105 rather than
      // waiting for the right one, so transfer loops compare the head's id with their lowest
      // pending id before calling here.
      PacketBuffer response = (PacketBuffer)receivedPackets[0];
      receivedPackets.RemoveAt(0);
      int type = SshTransportBase.GetMessageType(response);
      try
      {
        string message;
        if (type != 2)
        {
          lastResponseId = response.ReadInt32();
          if (lastResponseId != expectedId)
          {
            message = description + " failed: received invalid response from server (expected response id " + expectedId + "; received " + lastResponseId + ").";
            throw new ArchiveException(1105, message);
          }
        }

        if (allowedStatus != -1)
        {
          // A status with code 0 or allowedStatus comes back as the response even when another
          // type was expected. Callers therefore test GetMessageType or lastStatusCode before
          // reading data.
          if (type == 101)
          {
            lastStatusCode = response.ReadInt32();
            if (!(lastStatusCode == 0 || lastStatusCode == allowedStatus))
            {
              string serverMessage;
              // From version 3 a status carries the server's message text. Earlier versions get
              // text for the code from FileOps.GetErrorMessage.
              if (NegotiatedProtocolVersion > 2)
              {
                serverMessage = response.ReadEncodedString(this.fD());
              }
              else
              {
                serverMessage = FileOps.GetErrorMessage(lastStatusCode);
              }

              message = description + " failed [" + lastStatusCode + "]";
              if (serverMessage != null && serverMessage.Length > 0)
              {
                message = message + ": " + serverMessage;
              }

              // The message always ends with a period, for example "File delete failed [2]: No
              // such file."
              if (!message.EndsWith(".", StringComparison.Ordinal))
              {
                message += ".";
              }

              throw new ArchiveException(1103, message);
            }
          }
          else if (type != expectedType)
          {
            message = description + " failed: received invalid response from server (expected response type " + expectedType + "; received " + type + ").";
            throw new ArchiveException(1105, message);
          }
        }

        // Repeats fy() until the channel's GetRemoteCapacity() is positive before handing the
        // reply back.
        while (sftpChannel.GetRemoteCapacity() <= 0L)
        {
          this.fy();
        }
      }
      finally
      {
        this.LogPacket(response, false);
      }

      return response;
    }

    /// <summary>
    /// Sends CLOSE for a handle. It does nothing when Sb() is false or the handle equals
    /// ByteConstants.DefaultKey, so closing an unopened directory is harmless.
    /// </summary>
    private void CloseHandle(byte[] handle)
    {
      if (!this.Sb())
      {
        return;
      }

      if (!ByteBuffer.ContentEquals(handle, ByteConstants.DefaultKey))
      {
        PacketBuffer request = FileOps.CreateCommand(4);
        request.WriteBytesPrefixed(handle);
        SendRequest(request, 101, 0, "Close file handle");
      }
    }

    /// <summary>
    /// Final cleanup for a transfer loop. Each local side is closed if still open, and each handle
    /// that is non-empty is closed on the server while Sb() is true.
    /// </summary>
    private void CloseTransfers(ItemList transfers)
    {
      for (int n = 0; n < transfers.Count; n++)
      {
        TransferState transfer = (TransferState)transfers[n];
        if (!transfer.IsClosed())
        {
          transfer.Close();
        }

        if (!(transfer.GetData() == null || transfer.GetData().Length <= 0 || !this.Sb()))
        {
          CloseRemoteHandle(transfer.GetData());
        }
      }
    }

    /// <summary>
    /// Opens a directory and keeps its handle in directoryHandle for the READDIR loop. In channel
    /// mode sftpSession keeps the handle instead.
    /// </summary>
    public void OpenDirectory(string path)
    {
      if (useSftpChannel)
      {
        sftpSession.OpenDirectory(path);
      }
      else
      {
        PacketBuffer request = FileOps.CreateCommand(11);
        request.WriteEncoded(path, this.fD());
        PacketBuffer response = SendRequest(request, 102, 0, "Open remote directory");
        directoryHandle = response.ReadBlock();
      }
    }

    /// <summary>
    /// Closes the handle that OpenDirectory produced and resets directoryHandle, so a second call
    /// sends no CLOSE.
    /// </summary>
    public void CloseDirectory()
    {
      if (useSftpChannel)
      {
        sftpSession.ReleaseOpenDirHandle();
      }
      else
      {
        CloseHandle(directoryHandle);
        directoryHandle = ByteConstants.DefaultKey;
      }
    }

    /// <summary>
    /// Lists remotePath into directoryListing through AddListingEntry, raising file-start and
    /// file-done events around the listing. Reading stops on an end status or on an empty NAME
    /// packet. A name mask in RemoteFile and an exclude mask in ExcludeFileMask filter the entries,
    /// and the directory handle is closed in every case.
    /// </summary>
    private void ListDirectory()
    {
      directoryListing.Clear();
      if (!(remotePath != null && remotePath.Length != 0))
      {
        throw new ArchiveException(1106, "You must set RemotePath before attempting to list the directory.");
      }

      OpenDirectory(remotePath);
      bool done = false;
      try
      {
        NotifyFileStart(1, "", remotePath);
        do
        {
          CheckInterrupted();
          PacketBuffer request = FileOps.CreateCommand(12);
          request.WriteBytesPrefixed(directoryHandle);
          PacketBuffer response = SendRequest(request, 104, 1, "Read remote directory");
          if (SshTransportBase.GetMessageType(response) == 104)
          {
            int count = response.ReadInt32();
            // A NAME packet with no entries also ends the loop, so the listing cannot go on
            // forever when a server never sends an end status.
            if (count == 0)
            {
              LogMessage(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
              done = true;
            }

            for (int n = 0; n < count; n++)
            {
              string fileName = response.ReadEncodedString(this.fD());
              string longName = fileName;
              // The long name exists only up to version 3. Later versions pass the plain name
              // twice to FileEntry.
              if (NegotiatedProtocolVersion <= 3)
              {
                longName = response.ReadEncodedString(this.fD());
              }

              EntryHeader attributes = new EntryHeader(response, NegotiatedProtocolVersion);
              // Exposes this entry's attributes to the Attr config keys while its listener
              // callback runs.
              currentEntryAttributes = attributes;
              FileEntry entry = new FileEntry(longName, fileName, attributes.IsDirectory, attributes.IsSymlink, attributes.Size, FormatFileTime(attributes.WriteTime));
              // With no name mask and no exclude mask, every entry is taken without matching.
              bool include = StringHelper.yC(remoteFile) && StringHelper.yC(excludeFileMask);
              if (!include)
              {
                // With a delimiter, each mask list is split and any match counts. For example,
                // RemoteFile "*.txt|*.csv", delimiter "|" and ExcludeFileMask "temp*" keep a.csv
                // and drop temp.txt.
                if (!StringHelper.yC(fileMaskDelimiter))
                {
                  if (!StringHelper.yC(remoteFile))
                  {
                    string[] masks = StringHelper.yJ(remoteFile, fileMaskDelimiter, true);
                    for (int m = 0; m < masks.Length && !include; m++)
                    {
                      include = WildcardMatcher2.MatchesIgnoreCase(fileName, masks[m], ignoreFileMaskCasing);
                    }
                  }
                  else
                  {
                    include = true;
                  }

                  if (!StringHelper.yC(excludeFileMask))
                  {
                    string[] excludes = StringHelper.yJ(excludeFileMask, fileMaskDelimiter, true);
                    bool excluded = false;
                    for (int m = 0; m < excludes.Length && !excluded; m++)
                    {
                      excluded = WildcardMatcher2.MatchesIgnoreCase(fileName, excludes[m], ignoreFileMaskCasing);
                    }

                    if (excluded)
                    {
                      include = false;
                    }
                  }
                }
                else
                {
                  // Without a delimiter, RemoteFile and ExcludeFileMask are each one mask. An
                  // empty name mask takes everything the exclude mask does not drop.
                  if (!StringHelper.yC(remoteFile))
                  {
                    include = WildcardMatcher2.MatchesIgnoreCase(fileName, remoteFile, ignoreFileMaskCasing);
                  }
                  else
                  {
                    include = true;
                  }

                  if (!StringHelper.yC(excludeFileMask))
                  {
                    if (WildcardMatcher2.MatchesIgnoreCase(fileName, excludeFileMask, ignoreFileMaskCasing))
                    {
                      include = false;
                    }
                  }
                }
              }

              if (include)
              {
                AddListingEntry(entry);
              }

              currentEntryAttributes = null;
            }
          }
          else if (SshTransportBase.GetMessageType(response) == 101)
          {
            done = true;
          }
        }
        while (!done);
      }
      finally
      {
        CloseDirectory();
      }

      // Raised only when the listing finished without an exception; a failure skips it.
      NotifyFileDone(1, "", remotePath);
    }

    /// <summary>
    /// Opens a remote file and returns its raw handle. Mode 4 is used for writing and 3 for
    /// reading, the same numbers as the upload and download actions. In channel mode sftpSession
    /// opens it.
    /// </summary>
    public byte[] OpenRemoteHandle(string path, string name, bool forWrite)
    {
      if (useSftpChannel)
      {
        return sftpSession.ReadFileBytes(path, name, forWrite);
      }

      PacketBuffer request = FileOps.CreateEntry(path, name, forWrite ? 4 : 3, 0L, NegotiatedProtocolVersion, transferMode, overwrite, allowBackslashInName, ByteConstants.ekd, this.fD());
      PacketBuffer response = SendRequest(request, 102, 0, "Open remote file");
      return response.ReadBlock();
    }

    /// <summary>
    /// Opens path for the current action and returns a TransferState holding its handle. Downloads,
    /// and appends to a file that exists, stat first, so the size and times are known. An empty
    /// path throws 1107.
    /// </summary>
    private TransferState OpenTransfer(string path, long offset)
    {
      if (path.Length == 0)
      {
        throw new ArchiveException(1107, "You must set RemoteFile before attempting a download or upload.");
      }

      EntryHeader attributes = null;
      if (currentAction == 3 || (currentAction == 5 && FileExists(path)))
      {
        attributes = this.GetFileAttributes(path, false);
      }

      // currentAction is passed as the open mode, which is why CopyRemoteData changes it before
      // calling here.
      PacketBuffer request = FileOps.CreateEntry(remotePath, path, currentAction, offset, NegotiatedProtocolVersion, transferMode, overwrite, allowBackslashInName, ByteConstants.ekd, this.fD());
      PacketBuffer response = SendRequest(request, 102, 0, "Open remote file");
      TransferState transfer = new TransferState(path, response.ReadBlock());
      // An append starts writing at the remote size. Every other case starts at the requested
      // offset.
      if (currentAction == 5 && attributes != null)
      {
        transfer.SetStartByte(attributes.Size);
      }
      else
      {
        transfer.SetStartByte(offset);
      }

      transfer.PendingOffset = transferredDataLimit;
      if (attributes != null)
      {
        // The size goes to SetBytesTransferred, and the write, access and change times go to
        // SetFileSize, SetContentLength and SetElapsed. Progress and preserved file times read
        // them back from there.
        transfer.SetBytesTransferred(attributes.Size);
        transfer.SetFileSize(attributes.WriteTime);
        transfer.SetContentLength(attributes.AccessTime);
        transfer.SetElapsed(attributes.ChangeTime);
      }

      return transfer;
    }

    /// <summary>
    /// Channel mode closes through sftpSession; otherwise CLOSE is sent here.
    /// </summary>
    public void CloseRemoteHandle(byte[] handle)
    {
      if (useSftpChannel)
      {
        sftpSession.CloseFileHandle(handle);
      }
      else
      {
        CloseHandle(handle);
      }
    }

    /// <summary>
    /// Starts queued transfers for the one-request-at-a-time loops, until the queue has fewer than
    /// two items or simultaneousTransferLimit transfers are running. A file that fails to start is
    /// reported and skipped, so one bad pair does not stop the batch.
    /// </summary>
    private void StartQueuedTransfers(ItemList transfers)
    {
      lock (((ByteConstants)this).P)
      {
        while (queuedTransfers.Count >= 2 && transfers.Count < simultaneousTransferLimit)
        {
          if (!this.Sb())
          {
            throw new ArchiveException(32000, "Connection closed unexpectedly.");
          }

          // Both items are removed before the attempt, so a failing pair is not tried again.
          string remoteName = (string)queuedTransfers[0];
          string localName = (string)queuedTransfers[1];
          queuedTransfers.RemoveAt(0);
          queuedTransfers.RemoveAt(0);
          try
          {
            TransferState transfer = null;
            if (currentAction == 3)
            {
              // Downloads open the remote side first. Uploads open the local source first, so a
              // missing local file fails before any remote file is created.
              transfer = this.OpenTransfer(remoteName, 0L);
              transfer.OpenForDownload(localName, overwrite);
              NotifyFileStart(1, transfer.GetLocalPath(), transfer.GetRemoteName());
            }
            else
            {
              long[] fileSize = new long[1];
              StreamWrapper stream = null;
              try
              {
                stream = TransferState.OpenForUpload(localName, fileSize, 0L);
                transfer = this.OpenTransfer(remoteName, 0L);
                transfer.AttachUploadStream(localName, stream, true);
                transfer.SetBytesTransferred(fileSize[0]);
                NotifyFileStart(0, transfer.GetLocalPath(), transfer.GetRemoteName());
              }
              catch (ArchiveException)
              {
                // The local stream opened for a failed upload is closed here, because no
                // TransferState owns it yet.
                if (stream != null)
                {
                  try
                  {
                    stream.CloseStream();
                  }
                  catch (IOException)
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
          catch (ArchiveException ex)
          {
            this.ReportError(ex.U(), ex.A(), localName, remoteName);
          }
        }
      }
    }

    /// <summary>
    /// Returns the target of a symbolic link with READLINK (19). It needs version 3 or later. An
    /// allowed status 5 becomes error 1106.
    /// </summary>
    private string ReadLink(string path)
    {
      if (NegotiatedProtocolVersion < 3)
      {
        throw new ArchiveException(1103, "Not supported for SFTP version " + NegotiatedProtocolVersion);
      }

      PacketBuffer request = FileOps.CreateCommand(19);
      request.WriteEncoded(path, this.fD());
      PacketBuffer response = SendRequest(request, 104, 5, "Read link.");
      if (lastStatusCode == 5)
      {
        throw new ArchiveException(1106, "Cannot resolve symbol link \"" + path + "\": link target does not exist.");
      }

      // The NAME reply starts with an entry count; only the first name is returned.
      response.ReadInt32();
      return response.ReadEncodedString(this.fD());
    }

    /// <summary>
    /// Pipelined download. Every transfer moves through numbered steps that the code tests with
    /// Buffer.r() and advances with Buffer.T(n): stat (0 to 2), open (3 to 4), reads (5), close (6
    /// to 7), finished (10); closed transfers get 1. Each pass sends at most one request per
    /// transfer and then handles at most one reply. The reply goes to the transfer with the lowest
    /// id that Buffer.Y() reports, so responses are processed in request order.
    /// </summary>
    private void DownloadAsync()
    {
      ItemList transfers = new ItemList();
      bool throwOnError = false;
      TransferState transfer;
      PacketBuffer request;
      PacketBuffer response;
      lock (((ByteConstants)this).P)
      {
        // With an empty queue, the one transfer is described by RemoteFile, localFile and
        // startByte. Its handle is filled in later by the open step, so the remote side is not
        // touched yet.
        if (queuedTransfers.Count <= 0)
        {
          throwOnError = true;
          transfer = new TransferState(remoteFile, null);
          transfer.PendingOffset = transferredDataLimit;
          transfer.SetStartByte(startByte);
          transfer.SetBytesTotal(startByte);
          transfer.SetLocalPath(localFile);
          transfer.SetRemoteName(remoteFile);
          transfer.Buffer.W(maxOutstandingPackets);
          // With useFxpStat off, the stat step is skipped and the transfer starts at the open step
          // without size or times.
          if (useFxpStat)
          {
            transfer.Buffer.T(0);
          }
          else
          {
            transfer.Buffer.T(3);
          }

          try
          {
            // A caller-supplied output stream takes the place of a local file.
            if (outputStream != null)
            {
              transfer.AttachStream(outputStream, emc);
            }
            else
            {
              transfer.OpenForDownload(localFile, overwrite);
            }
          }
          catch (ArchiveException)
          {
            // If the local side cannot be prepared, it is closed and the error goes to the caller.
            // No remote handle exists yet.
            try
            {
              transfer.Close();
            }
            catch (ArchiveException)
            {
            }

            throw;
          }

          transfers.Add(transfer);
          NotifyFileStart(1, transfer.GetLocalPath(), transfer.GetRemoteName());
          // Cleared so the offset is not reused by the next action; the transfer keeps its own
          // copy.
          startByte = 0L;
        }
      }

      if (!this.Sb())
      {
        throw new ArchiveException(32000, "Connection closed unexpectedly.");
      }

      lock (((ByteConstants)this).P)
      {
        try
        {
          // Runs until both the queue and the active list are empty.
          while (queuedTransfers.Count > 0 || transfers.Count > 0)
          {
            if (queuedTransfers.Count > 0)
            {
              // After an interruption, queued pairs are not started. The loop ends once no
              // transfer is active, and the rest of the queue is left as it is.
              if (interrupted && transfers.Count == 0)
              {
                break;
              }

              // Refills the active list up to simultaneousTransferLimit. A file whose local side
              // fails is reported and skipped.
              while (!interrupted && queuedTransfers.Count >= 2 && transfers.Count < simultaneousTransferLimit)
              {
                if (!this.Sb())
                {
                  throw new ArchiveException(32000, "Connection closed unexpectedly.");
                }

                string remoteName = (string)queuedTransfers[0];
                string localName = (string)queuedTransfers[1];
                queuedTransfers.RemoveAt(0);
                queuedTransfers.RemoveAt(0);
                try
                {
                  transfer = new TransferState(remoteName, null);
                  transfer.SetLocalPath(localName);
                  transfer.SetRemoteName(remoteName);
                  transfer.Buffer.W(maxOutstandingPackets);
                  if (useFxpStat)
                  {
                    transfer.Buffer.T(0);
                  }
                  else
                  {
                    transfer.Buffer.T(3);
                  }

                  transfer.OpenForDownload(localName, overwrite);
                  NotifyFileStart(1, transfer.GetLocalPath(), transfer.GetRemoteName());
                  transfers.Add(transfer);
                }
                catch (ArchiveException ex)
                {
                  this.ReportError(ex.U(), ex.A(), localName, remoteName);
                }
              }
            }

            for (int index = 0; index < transfers.Count; index++)
            {
              if (!this.Sb())
              {
                throw new ArchiveException(32000, "Connection closed unexpectedly.");
              }

              transfer = (TransferState)transfers[index];
              // A transfer closed locally gets step 1 and is removed at the end of the pass.
              if (transfer.IsClosed())
              {
                transfer.Buffer.T(1);
                continue;
              }

              // On interruption, transfers at step 4 or 5 go to step 6 so their open handle is
              // closed on the server. Transfers at step 3 or below have no handle and jump
              // straight to 10.
              if (interrupted && !transfer.Buffer.C())
              {
                if (3 < transfer.Buffer.r() && transfer.Buffer.r() < 6)
                {
                  transfer.Buffer.T(6);
                }
                else if (transfer.Buffer.r() <= 3)
                {
                  transfer.Buffer.T(10);
                }
              }

              if (transfer.Buffer.r() == 0 && !transfer.Buffer.C())
              {
                // Queued pairs can carry an empty remote name, so the check is repeated here for
                // each transfer.
                if (transfer.GetRemoteName().Length == 0)
                {
                  throw new ArchiveException(1107, "You must set RemoteFile before attempting a download or upload.");
                }

                string path = transfer.GetRemoteName();
                if (!path.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
                {
                  path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, transfer.GetRemoteName());
                }

                request = FileOps.CreateCommand(17);
                request.WriteEncoded(path, this.fD());
                if (NegotiatedProtocolVersion >= 4)
                {
                  request.WriteInt32(65535);
                }

                SendSftpPacket(request);
                // The id just stamped is passed to Buffer.v before the step changes, so the reply
                // can later be matched to this transfer.
                transfer.Buffer.v(requestId);
                transfer.Buffer.T(2);
              }
              else if (transfer.Buffer.r() == 3 && !transfer.Buffer.C())
              {
                // The open goes out with startByte, which setup already reset to 0. The read
                // position comes from the transfer's own counters.
                request = FileOps.CreateEntry(remotePath, transfer.GetRemoteName(), currentAction, startByte, NegotiatedProtocolVersion, transferMode, overwrite, allowBackslashInName, ByteConstants.ekd, this.fD());
                SendSftpPacket(request);
                transfer.Buffer.v(requestId);
                transfer.Buffer.T(4);
              }
              else if (transfer.Buffer.r() == 5 && !transfer.Buffer.C())
              {
                // readOffset is the end of the bytes already requested (BytesTotal); pending is
                // the part of that not yet received (BytesTotal minus StartByte).
                long pending = transfer.GetBytesTotal() - transfer.GetStartByte();
                long readOffset = transfer.GetBytesTotal();
                // Within the file size, held in BytesTransferred, reads go out while fewer bytes
                // than the remote window are pending. Past that size, or when the size is 0, a
                // read goes out only while Buffer.T() returns 0.
                bool canRead = ((transfer.GetBytesTransferred() == 0L || readOffset > transfer.GetBytesTransferred()) && transfer.Buffer.T() == 0)
                  || (readOffset <= transfer.GetBytesTransferred() && pending < sftpChannel.GetRemoteWindow());
                if (canRead)
                {
                  request = FileOps.CreateCommand(5);
                  request.WriteBytesPrefixed(transfer.GetData());
                  request.WriteInt64(readOffset);
                  // The request shrinks to fit the window. For example, with window 40000, pending
                  // 10000 and maxFileData 32768, 30000 bytes are asked for and BytesTotal grows by
                  // 30000.
                  if (sftpChannel.GetRemoteWindow() < pending + maxFileData && pending < sftpChannel.GetRemoteWindow())
                  {
                    request.WriteUInt32(sftpChannel.GetRemoteWindow() - pending);
                    transfer.SetBytesTotal(readOffset + sftpChannel.GetRemoteWindow() - pending);
                  }
                  else
                  {
                    request.WriteInt32(maxFileData);
                    transfer.SetBytesTotal(readOffset + maxFileData);
                  }

                  SendSftpPacket(request);
                  transfer.Buffer.v(requestId);
                }
              }
              else if (transfer.Buffer.r() == 6 && !transfer.Buffer.C())
              {
                request = FileOps.CreateCommand(4);
                request.WriteBytesPrefixed(transfer.GetData());
                SendSftpPacket(request);
                transfer.Buffer.v(requestId);
                transfer.Buffer.T(7);
              }

              // After the send phase, fy() is called once before any received packet is examined.
              this.fy();
              ArchiveException error = null;
              try
              {
                if (receivedPackets.Count > 0)
                {
                  int lowestId = requestId;
                  for (int n = 0; n < transfers.Count; n++)
                  {
                    TransferState candidate = (TransferState)transfers[n];
                    if (candidate.Buffer.T() > 0 && candidate.Buffer.Y() < lowestId)
                    {
                      transfer = candidate;
                      lowestId = candidate.Buffer.Y();
                    }
                  }

                  // receivedPackets is kept in id order. If its head has an id above the lowest
                  // one still awaited, that reply has not arrived, so the loop moves on instead of
                  // letting ReceiveResponse fail on a mismatched id.
                  if (((PacketBuffer)receivedPackets[0]).GetInt32At(1) > lowestId)
                  {
                    continue;
                  }

                  // The stat reply is kept in Buffer.Q for the open step, which copies its size
                  // and times into the transfer.
                  if (transfer.Buffer.r() == 2)
                  {
                    response = this.ReceiveResponse(105, 0, lowestId, "Get file properties");
                    transfer.Buffer.Q = new EntryHeader(response, NegotiatedProtocolVersion);
                    transfer.Buffer.l(lowestId);
                    transfer.Buffer.T(3);
                  }
                  else if (transfer.Buffer.r() == 4)
                  {
                    // The handle from the open reply is stored, and the read step (5) begins.
                    response = this.ReceiveResponse(102, 0, lowestId, "Open remote file");
                    transfer.SetData(response.ReadBlock());
                    if (transfer.Buffer.Q != null)
                    {
                      transfer.SetBytesTransferred(transfer.Buffer.Q.Size);
                      transfer.SetFileSize(transfer.Buffer.Q.WriteTime);
                      transfer.SetContentLength(transfer.Buffer.Q.AccessTime);
                      transfer.SetElapsed(transfer.Buffer.Q.ChangeTime);
                    }

                    transfer.Buffer.l(lowestId);
                    transfer.Buffer.T(5);
                  }
                  else if (transfer.Buffer.r() == 5)
                  {
                    // Status 1 is allowed, so the end of file arrives as a status packet instead
                    // of an exception.
                    response = null;
                    try
                    {
                      response = this.ReceiveResponse(103, 1, lowestId, "Read remote file");
                    }
                    catch (ArchiveException)
                    {
                      // A status-23 failure while fewer bytes have arrived than requested is
                      // turned into a plain status packet. The handling below then ends the
                      // transfer instead of failing it.
                      if (lastStatusCode == 23 && transfer.GetBytesTotal() > transfer.GetBytesTransferred())
                      {
                        response = new PacketBuffer();
                        response.WriteByte(101);
                      }
                      else
                      {
                        throw;
                      }
                    }

                    transfer.Buffer.l(lowestId);
                    if (SshTransportBase.GetMessageType(response) == 103)
                    {
                      bool limitReached = false;
                      byte[] data = response.ReadBlock();
                      // The download limit cuts the chunk. For example, with limit 100, 80 bytes
                      // already received and a 50-byte chunk, only 20 bytes are kept and the
                      // transfer is ended after this progress event.
                      if (transfer.PendingOffset > 0L && data.Length + transfer.GetBytesSent() > transfer.PendingOffset)
                      {
                        data = StringHelper.yV(data, 0, (int)(transfer.PendingOffset - transfer.GetBytesSent()));
                        limitReached = true;
                      }

                      transfer.SetStartByte(transfer.GetStartByte() + data.Length);
                      // Once StartByte reaches the size, BytesTotal is set to that size, so the
                      // next read starts exactly at the end of the file.
                      if (transfer.GetStartByte() == transfer.GetBytesTransferred())
                      {
                        transfer.SetBytesTotal(transfer.GetBytesTransferred());
                      }

                      transfer.AddBytesSent(data.Length);
                      StreamWrapper stream = transfer.GetStream();
                      if (stream != null)
                      {
                        // In mode 1, serverEol is replaced with localEol while writing, unless the
                        // two sequences match.
                        if (transferMode == 1 && FileOps.HasNonMatchingBytes(localEol, serverEol))
                        {
                          FileOps.ReplaceBytes(stream, data, serverEol, localEol);
                        }
                        else
                        {
                          stream.Write(data);
                        }
                      }

                      // Percent is received bytes over file size, for example 512 of 2048 gives
                      // 25; it is -1 when the size is 0.
                      int percent = transfer.GetBytesTransferred() != 0L ? (int)((double)transfer.GetStartByte() / (double)transfer.GetBytesTransferred() * 100d) : -1;
                      // The cancel array starts true when the limit was hit, and the listener can
                      // also set it; either way the transfer goes to the close step.
                      bool[] cancel = { limitReached };
                      NotifyFileProgress(1, transfer.GetLocalPath(), transfer.GetRemoteName(), transfer.GetStartByte(), percent, data, cancel);
                      if (cancel[0])
                      {
                        transfer.Buffer.T(6);
                      }
                    }
                    else if (SshTransportBase.GetMessageType(response) == 101)
                    {
                      // Status 1 (end of file), or the status-23 case above, moves the transfer to
                      // the close step.
                      if (lastStatusCode == 1 || (lastStatusCode == 23 && transfer.GetBytesTotal() > transfer.GetBytesTransferred()))
                      {
                        transfer.Buffer.T(6);
                      }
                    }
                  }
                  else if (transfer.Buffer.r() == 7)
                  {
                    response = null;
                    try
                    {
                      response = this.ReceiveResponse(103, 1, lowestId, "Close file handle");
                    }
                    catch (ArchiveException ex)
                    {
                      // A failed close is only reported. It is turned into a status packet so the
                      // transfer can still finish.
                      this.OnError(ex.U(), ArchiveException.A(ex));
                      response = new PacketBuffer();
                      response.WriteByte(101);
                    }

                    transfer.Buffer.l(lowestId);
                    if (SshTransportBase.GetMessageType(response) == 101 && transfer.Buffer.T() == 0)
                    {
                      transfer.Buffer.T(10);
                    }
                  }
                }
              }
              catch (ArchiveException ex)
              {
                error = ex;
              }
              catch (IOException ex)
              {
                error = new ArchiveException(304, "Cannot write LocalFile: " + ArchiveException.A(ex));
              }

              bool finished = false;
              // Step 10 or any error closes the local side.
              if (transfer.Buffer.r() == 10 || error != null)
              {
                transfer.Close();
                // On a 1103 error (a failed server status), the local path is passed to a new
                // FileHandle and j() is called on it.
                if (error != null && error.U() == 1103)
                {
                  FileHandle partialFile = new FileHandle(transfer.GetLocalPath());
                  partialFile.j();
                }

                finished = true;
              }

              if (error != null)
              {
                // A single download, started without a queue, rethrows so RunAction reports it.
                // Batch transfers are reported one by one and the loop goes on.
                if (throwOnError)
                {
                  throw error;
                }

                this.ReportError(error.U(), error.A(), transfer.GetLocalPath(), transfer.GetRemoteName());
              }
              else if (finished)
              {
                NotifyFileDone(1, transfer.GetLocalPath(), transfer.GetRemoteName());
                // Preserved times come from the attributes recorded when the file was opened; only
                // positive values are applied.
                if (preserveFileTime)
                {
                  SetLocalFileTimes(transfer.GetLocalPath(), transfer.GetFileSize(), transfer.GetContentLength(), transfer.GetElapsed());
                }
              }
            }

            // Finished and closed transfers leave the active list only after the pass, so the
            // indexes above stay valid during the pass.
            for (int n = 0; n < transfers.Count;)
            {
              transfer = (TransferState)transfers[n];
              if (transfer.IsClosed() || transfer.Buffer.r() == 10 || transfer.Buffer.r() == 1)
              {
                transfers.RemoveAt(n);
              }
              else
              {
                n++;
              }
            }
          }
        }
        finally
        {
          // Every remaining transfer is cleaned up. CheckInterrupted then turns an interruption
          // into error 301 after the handles are closed.
          CloseTransfers(transfers);
          CheckInterrupted();
        }
      }
    }

    /// <summary>
    /// Download that waits for each reply. Each pass over the active transfers sends one READ per
    /// transfer through SendRequest and writes the data before moving on. A single transfer stops
    /// the loop on its first error; batch errors are reported and the batch refills from the queue
    /// after each pass.
    /// </summary>
    private void DownloadSync()
    {
      ItemList transfers = new ItemList();
      bool throwOnError = false;
      bool singleTransfer = false;
      TransferState transfer;
      lock (((ByteConstants)this).P)
      {
        // Queued pairs are opened by StartQueuedTransfers. Otherwise RemoteFile is stat-ed and
        // opened right away.
        if (queuedTransfers.Count > 0)
        {
          StartQueuedTransfers(transfers);
        }
        else
        {
          singleTransfer = true;
          throwOnError = true;
          transfer = this.OpenTransfer(remoteFile, startByte);
          transfer.PendingOffset = transferredDataLimit;
          try
          {
            if (outputStream != null)
            {
              transfer.AttachStream(outputStream, emc);
            }
            else
            {
              transfer.OpenForDownload(localFile, overwrite);
            }
          }
          catch (ArchiveException)
          {
            try
            {
              transfer.Close();
              // Here the remote handle already exists, so a local failure also closes it on the
              // server.
              CloseRemoteHandle(transfer.GetData());
            }
            catch (ArchiveException)
            {
            }

            throw;
          }

          transfers.Add(transfer);
          NotifyFileStart(1, transfer.GetLocalPath(), transfer.GetRemoteName());
          startByte = 0L;
        }
      }

      if (!this.Sb())
      {
        throw new ArchiveException(32000, "Connection closed unexpectedly.");
      }

      lock (((ByteConstants)this).P)
      {
        try
        {
          while (true)
          {
            bool anyClosed = false;
            for (int index = 0; index < transfers.Count; index++)
            {
              if (!this.Sb())
              {
                throw new ArchiveException(32000, "Connection closed unexpectedly.");
              }

              // An interruption throws 301 out of the loop; the finally block below still closes
              // the transfers.
              CheckInterrupted();
              ((ByteConstants)this).H();
              transfer = (TransferState)transfers[index];
              if (transfer.IsClosed())
              {
                anyClosed = true;
                continue;
              }

              ArchiveException error = null;
              bool done = false;
              try
              {
                PacketBuffer request = FileOps.CreateCommand(5);
                request.WriteBytesPrefixed(transfer.GetData());
                request.WriteInt64(transfer.GetStartByte());
                // Each read asks for maxFileData bytes, or the remote window when that is smaller.
                if (sftpChannel.GetRemoteWindow() >= maxFileData)
                {
                  request.WriteInt32(maxFileData);
                }
                else
                {
                  request.WriteInt32(sftpChannel.GetRemoteWindow());
                }

                PacketBuffer response = SendRequest(request, 103, 1, "Read remote file");
                if (SshTransportBase.GetMessageType(response) == 103)
                {
                  bool limitReached = false;
                  byte[] data = response.ReadBlock();
                  if (transfer.PendingOffset > 0L && data.Length + transfer.GetBytesSent() > transfer.PendingOffset)
                  {
                    data = StringHelper.yV(data, 0, (int)(transfer.PendingOffset - transfer.GetBytesSent()));
                    limitReached = true;
                  }

                  transfer.SetStartByte(transfer.GetStartByte() + data.Length);
                  transfer.AddBytesSent(data.Length);
                  StreamWrapper stream = transfer.GetStream();
                  if (stream != null)
                  {
                    if (transferMode == 1 && FileOps.HasNonMatchingBytes(localEol, serverEol))
                    {
                      FileOps.ReplaceBytes(stream, data, serverEol, localEol);
                    }
                    else
                    {
                      stream.Write(data);
                    }
                  }

                  int percent = transfer.GetBytesTransferred() == 0L ? -1 : (int)((double)transfer.GetStartByte() / (double)transfer.GetBytesTransferred() * 100d);
                  bool[] cancel = { limitReached };
                  NotifyFileProgress(1, transfer.GetLocalPath(), transfer.GetRemoteName(), transfer.GetStartByte(), percent, data, cancel);
                  // The listener's cancel flag ends the file just as the end of file does.
                  done = cancel[0];
                }
                else if (SshTransportBase.GetMessageType(response) == 101)
                {
                  // A status reply ends the file only when it is 1 (end of file). Status 0 leaves
                  // it open for another read.
                  done = lastStatusCode == 1;
                }
              }
              catch (ArchiveException ex)
              {
                error = ex;
              }
              catch (IOException ex)
              {
                error = new ArchiveException(304, "Cannot write LocalFile: " + ArchiveException.A(ex));
              }

              if (done || error != null)
              {
                anyClosed = true;
                transfer.Close();
                // The remote handle is closed unless the error code is 201. If the close itself
                // fails, its error is kept when nothing failed before; otherwise it is only
                // reported.
                if (!(error != null && error.U() == 201))
                {
                  try
                  {
                    CloseRemoteHandle(transfer.GetData());
                  }
                  catch (ArchiveException ex)
                  {
                    if (error == null)
                    {
                      error = ex;
                    }
                    else
                    {
                      this.ReportError(ex.U(), "Failed to close remote file: " + ex.A(), transfer.GetLocalPath(), transfer.GetRemoteName());
                    }
                  }
                }
              }

              if (error != null)
              {
                if (throwOnError)
                {
                  throw error;
                }

                this.ReportError(error.U(), error.A(), transfer.GetLocalPath(), transfer.GetRemoteName());
              }
              else if (done)
              {
                NotifyFileDone(1, transfer.GetLocalPath(), transfer.GetRemoteName());
                if (preserveFileTime)
                {
                  SetLocalFileTimes(transfer.GetLocalPath(), transfer.GetFileSize(), transfer.GetContentLength(), transfer.GetElapsed());
                }
              }
            }

            if (anyClosed)
            {
              for (int n = 0; n < transfers.Count;)
              {
                transfer = (TransferState)transfers[n];
                if (transfer.IsClosed())
                {
                  transfers.RemoveAt(n);
                }
                else
                {
                  n++;
                }
              }
            }

            // A single transfer does not look at the queue, which keeps this loop separate from
            // batch work.
            if (!singleTransfer)
            {
              OnIdleTimer(0);
              StartQueuedTransfers(transfers);
            }

            if (transfers.Count <= 0)
            {
              break;
            }

            // throwOnError stays true only while one transfer is running, so errors stop the
            // action only in single-file mode.
            throwOnError = throwOnError && transfers.Count <= 1;
          }
        }
        finally
        {
          // Transfers still open when the loop ends, normally or through an exception, are closed
          // here.
          CloseTransfers(transfers);
        }
      }
    }

    /// <summary>
    /// Pipelined upload, using the same numbered steps as DownloadAsync plus 8 and 9, which set the
    /// remote times before the close. Appends (action 5) start at the stat step so writing can
    /// begin at the remote size; plain uploads start at the open step. Each pass reads and sends at
    /// most one WRITE per transfer, and each acknowledgement raises a progress event.
    /// </summary>
    private void UploadAsync()
    {
      ItemList transfers = new ItemList();
      bool throwOnError = false;
      bool singleFile = false;
      long[] fileSize;
      StreamWrapper stream;
      TransferState transfer;
      PacketBuffer request;
      PacketBuffer response;
      lock (((ByteConstants)this).P)
      {
        fQ();
        if (queuedTransfers.Count <= 0)
        {
          throwOnError = true;
          singleFile = true;
          fileSize = new long[1];
          stream = null;
          try
          {
            // Without a caller stream, localFile is opened at startByte. Its size comes back
            // through fileSize[0].
            if (inputStream == null)
            {
              stream = TransferState.OpenForUpload(localFile, fileSize, startByte);
            }
          }
          catch (ArchiveException)
          {
            if (stream != null)
            {
              try
              {
                stream.CloseStream();
              }
              catch (IOException)
              {
              }
            }

            throw;
          }

          transfer = new TransferState(remoteFile, null);
          transfer.PendingOffset = transferredDataLimit;
          transfer.SetStartByte(startByte);
          transfer.SetLocalPath(localFile);
          transfer.SetRemoteName(remoteFile);
          transfer.Buffer.W(maxOutstandingPackets);
          // A plain upload (4) needs no stat and starts at the open step. An append (5) stats
          // first to learn where to write.
          if (currentAction == 4)
          {
            transfer.Buffer.T(3);
          }
          else if (currentAction == 5)
          {
            transfer.Buffer.T(0);
          }

          try
          {
            if (inputStream != null)
            {
              try
              {
                // A caller stream is advanced by startByte. If the skip fails, it is reported and
                // the upload goes on.
                if (startByte > 0L)
                {
                  inputStream.SeekRelative(startByte);
                }
              }
              catch (IOException)
              {
                this.OnError(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
              }

              transfer.AttachUploadStream("", inputStream, emc);
              try
              {
                // For action 4, the expected total includes the skipped bytes, so progress counts
                // from the start of the file. A stream that cannot report its length leaves the
                // total unset.
                transfer.SetBytesTransferred(inputStream.RemainingLength() + (currentAction == 4 ? startByte : 0L));
              }
              catch (Exception)
              {
              }
            }
            else
            {
              transfer.AttachUploadStream(localFile, stream, true);
              // For action 5, startByte is taken off fileSize[0] instead, so progress covers only
              // the appended part.
              transfer.SetBytesTransferred(fileSize[0] - (currentAction == 4 ? 0L : startByte));
            }

            if (currentAction == 4)
            {
              // Counting the skipped bytes as done makes the first progress event start at the
              // resume point, for example 40 percent when 400 of 1000 bytes are skipped.
              transfer.AddBytesDone(startByte);
            }
          }
          catch (ArchiveException)
          {
            try
            {
              transfer.Close();
              CloseRemoteHandle(transfer.GetData());
            }
            catch (ArchiveException)
            {
            }

            throw;
          }

          transfers.Add(transfer);
          NotifyFileStart(0, transfer.GetLocalPath(), transfer.GetRemoteName());
        }
      }

      if (!this.Sb())
      {
        throw new ArchiveException(32000, "Connection closed unexpectedly.");
      }

      // One read buffer serves every transfer. sentData keeps the last chunk sent so the progress
      // event for its acknowledgement can pass it on.
      byte[] readBuffer = new byte[maxFileData];
      byte[] sentData = null;
      ArchiveException error = null;
      lock (((ByteConstants)this).P)
      {
        try
        {
          while (queuedTransfers.Count > 0 || transfers.Count > 0)
          {
            if (queuedTransfers.Count > 0)
            {
              if (interrupted && transfers.Count == 0)
              {
                break;
              }

              // A local file that fails to open is reported and its pair is skipped; the batch
              // goes on.
              while (!interrupted && queuedTransfers.Count >= 2 && transfers.Count < simultaneousTransferLimit)
              {
                if (!this.Sb())
                {
                  throw new ArchiveException(32000, "Connection closed unexpectedly.");
                }

                string remoteName = (string)queuedTransfers[0];
                string localName = (string)queuedTransfers[1];
                queuedTransfers.RemoveAt(0);
                queuedTransfers.RemoveAt(0);
                try
                {
                  transfer = new TransferState(remoteName, null);
                  transfer.SetLocalPath(localName);
                  transfer.SetRemoteName(remoteName);
                  transfer.Buffer.W(maxOutstandingPackets);
                  if (currentAction == 4)
                  {
                    transfer.Buffer.T(3);
                  }
                  else if (currentAction == 5)
                  {
                    transfer.Buffer.T(0);
                  }

                  fileSize = new long[1];
                  stream = null;
                  try
                  {
                    stream = TransferState.OpenForUpload(localName, fileSize, 0L);
                    transfer.AttachUploadStream(localName, stream, true);
                    transfer.SetBytesTransferred(fileSize[0]);
                    NotifyFileStart(0, transfer.GetLocalPath(), transfer.GetRemoteName());
                  }
                  catch (ArchiveException)
                  {
                    if (stream != null)
                    {
                      try
                      {
                        stream.CloseStream();
                      }
                      catch (IOException)
                      {
                      }
                    }

                    throw;
                  }

                  transfers.Add(transfer);
                }
                catch (ArchiveException ex)
                {
                  this.ReportError(ex.U(), ex.A(), localName, remoteName);
                }
              }
            }

            for (int index = 0; index < transfers.Count; index++)
            {
              error = null;
              if (!this.Sb())
              {
                throw new ArchiveException(32000, "Connection closed unexpectedly.");
              }

              transfer = (TransferState)transfers[index];
              if (transfer.IsClosed())
              {
                // A transfer closed locally gets step 1 and leaves the active list at the end of
                // the pass.
                transfer.Buffer.T(1);
                continue;
              }

              if (interrupted && !transfer.Buffer.C())
              {
                // On interruption, transfers at step 4 or 5 go to step 6 so their handle is
                // closed. Transfers at step 3 or below never opened one and jump to 10.
                if (3 < transfer.Buffer.r() && transfer.Buffer.r() < 6)
                {
                  transfer.Buffer.T(6);
                }
                else if (transfer.Buffer.r() <= 3)
                {
                  transfer.Buffer.T(10);
                }
              }

              if (transfer.Buffer.r() == 0 && !transfer.Buffer.C())
              {
                // Only appends stat the remote file; the reply handler stores it in Buffer.Q so
                // the open step can start at the remote size.
                if (currentAction == 5)
                {
                  if (transfer.GetRemoteName().Length == 0)
                  {
                    throw new ArchiveException(1107, "You must set RemoteFile before attempting a download or upload.");
                  }

                  string path = transfer.GetRemoteName();
                  if (!path.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
                  {
                    path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, transfer.GetRemoteName());
                  }

                  request = FileOps.CreateCommand(17);
                  request.WriteEncoded(path, this.fD());
                  if (NegotiatedProtocolVersion >= 4)
                  {
                    request.WriteInt32(65535);
                  }

                  SendSftpPacket(request);
                  transfer.Buffer.v(requestId);
                  transfer.Buffer.T(2);
                }
                else
                {
                  // A plain upload skips straight to the open step and to the next transfer. No
                  // reply is handled for it in this pass.
                  transfer.Buffer.T(3);
                  continue;
                }
              }
              else if (transfer.Buffer.r() == 3 && !transfer.Buffer.C())
              {
                if (transfer.GetRemoteName().Length == 0)
                {
                  throw new ArchiveException(1107, "You must set RemoteFile before attempting a download or upload.");
                }

                // The open goes out with startByte; after the first open reply, startByte is 0.
                request = FileOps.CreateEntry(remotePath, transfer.GetRemoteName(), currentAction, startByte, NegotiatedProtocolVersion, transferMode, overwrite, allowBackslashInName, ByteConstants.ekd, this.fD());
                SendSftpPacket(request);
                transfer.Buffer.v(requestId);
                transfer.Buffer.T(4);
              }
              else if (transfer.Buffer.r() == 5 && !transfer.Buffer.C())
              {
                // A real-time upload gets its first deadline, realTimeUploadAgeLimit seconds from
                // now, before it reads.
                if (realTimeUpload && transfer.GetHandler() == null)
                {
                  transfer.SetHandler(new FlexibleDate().AddSeconds(realTimeUploadAgeLimit));
                }

                try
                {
                  int count = transfer.GetUploadStream().ReadInto(readBuffer, 0, readBuffer.Length);
                  if (count <= 0)
                  {
                    // An empty read before the deadline passes is skipped, so the file stays open
                    // waiting for more data.
                    if (realTimeUpload && transfer.GetHandler().CompareDates(FlexibleDate.Create()) > 0)
                    {
                      continue;
                    }

                    // Only when Buffer.T() returns 0 does an empty read end the file: step 8 sets
                    // the times first when preserveFileTime is on and no interruption happened,
                    // otherwise step 6 closes.
                    if (transfer.Buffer.T() == 0)
                    {
                      transfer.Buffer.T(preserveFileTime && !interrupted ? 8 : 6);
                    }
                  }
                  else
                  {
                    request = FileOps.CreateCommand(6);
                    request.WriteBytesPrefixed(transfer.GetData());
                    request.WriteInt64(transfer.GetStartByte());
                    // In mode 1, localEol is replaced with serverEol before sending. If that turns
                    // 100 read bytes into 110, the expected total grows by 10 so percent still
                    // reaches 100; real-time uploads have no fixed total.
                    if (transferMode == 1 && FileOps.HasNonMatchingBytes(localEol, serverEol))
                    {
                      int originalCount = count;
                      sentData = FileOps.ReplaceAllBytes(readBuffer, localEol, serverEol, count);
                      count = sentData.Length;
                      request.WriteLengthPrefixed(sentData, 0, count);
                      if (!realTimeUpload)
                      {
                        transfer.SetBytesTransferred(transfer.GetBytesTransferred() + (count - originalCount));
                      }
                    }
                    else
                    {
                      request.WriteLengthPrefixed(readBuffer, 0, count);
                      sentData = new byte[count];
                      IoUtil.CopyRange(readBuffer, 0, sentData, 0, count);
                    }

                    SendSftpPacket(request);
                    transfer.Buffer.v(requestId);
                    // The next write offset and the done count both advance by the bytes actually
                    // sent, so a converted chunk moves the remote offset by its converted length.
                    transfer.SetStartByte(transfer.GetStartByte() + count);
                    transfer.AddBytesDone(count);
                  }
                }
                catch (ArchiveException ex)
                {
                  error = ex;
                }
                catch (IOException ex)
                {
                  error = new ArchiveException(305, "Cannot read LocalFile: " + ArchiveException.A(ex));
                }
              }
              else if (transfer.Buffer.r() == 6 && !transfer.Buffer.C())
              {
                // CLOSE is sent once; the reply moves the transfer to 10.
                request = FileOps.CreateCommand(4);
                request.WriteBytesPrefixed(transfer.GetData());
                SendSftpPacket(request);
                transfer.Buffer.v(requestId);
                transfer.Buffer.T(7);
              }
              else if (transfer.Buffer.r() == 8 && !transfer.Buffer.C())
              {
                // Step 8 sends the set-times request built from the local file and then waits at
                // step 9.
                request = CreateSetTimesRequest(transfer);
                SendSftpPacket(request);
                transfer.Buffer.v(requestId);
                transfer.Buffer.T(9);
              }

              this.fy();
              try
              {
                if (receivedPackets.Count > 0)
                {
                  int lowestId = requestId;
                  for (int n = 0; n < transfers.Count; n++)
                  {
                    TransferState candidate = (TransferState)transfers[n];
                    if (candidate.Buffer.T() > 0 && candidate.Buffer.Y() < lowestId)
                    {
                      transfer = candidate;
                      lowestId = candidate.Buffer.Y();
                    }
                  }

                  // receivedPackets is kept in id order. If its head has an id above the lowest
                  // one still awaited, that reply has not arrived yet.
                  if (((PacketBuffer)receivedPackets[0]).GetInt32At(1) > lowestId)
                  {
                    continue;
                  }

                  // A failed stat is ignored. Buffer.Q stays empty and the append starts from the
                  // transfer's own StartByte.
                  if (transfer.Buffer.r() == 2)
                  {
                    try
                    {
                      response = this.ReceiveResponse(105, 0, lowestId, "Get file properties");
                      transfer.Buffer.Q = new EntryHeader(response, NegotiatedProtocolVersion);
                    }
                    catch (ArchiveException)
                    {
                    }

                    transfer.Buffer.l(lowestId);
                    transfer.Buffer.T(3);
                  }
                  else if (transfer.Buffer.r() == 4)
                  {
                    response = null;
                    // A single file lets an open failure end the action. In a batch, the failure
                    // closes that file's stream, marks it finished and is reported, and the others
                    // continue.
                    if (singleFile)
                    {
                      response = this.ReceiveResponse(102, 0, lowestId, "Open remote file");
                    }
                    else
                    {
                      try
                      {
                        response = this.ReceiveResponse(102, 0, lowestId, "Open remote file");
                      }
                      catch (ArchiveException ex)
                      {
                        if (transfer.GetUploadStream() != null)
                        {
                          try
                          {
                            transfer.GetUploadStream().CloseStream();
                          }
                          catch (IOException)
                          {
                          }
                        }

                        transfer.Buffer.l(lowestId);
                        transfer.Buffer.T(10);
                        this.ReportError(ex.U(), ex.A(), transfer.GetLocalPath(), transfer.GetRemoteName());
                        continue;
                      }
                    }

                    // The handle is stored only when no error was kept from this transfer's
                    // earlier send, and the write step begins.
                    if (error == null)
                    {
                      transfer.SetData(response.ReadBlock());
                      if (currentAction == 5 && transfer.Buffer.Q != null)
                      {
                        transfer.SetStartByte(transfer.Buffer.Q.Size);
                      }

                      transfer.Buffer.T(5);
                    }

                    // startByte applies only to the first open, so it is cleared once any open
                    // reply is handled.
                    startByte = 0L;
                    transfer.Buffer.l(lowestId);
                  }
                  else if (transfer.Buffer.r() == 5)
                  {
                    try
                    {
                      this.ReceiveResponse(101, 0, lowestId, "Write remote file");
                    }
                    catch (ArchiveException ex)
                    {
                      // A 1103 failure while Buffer.T() is positive calls Buffer.W with that value
                      // and moves on. Other write failures end the transfer.
                      if (ex.U() == 1103)
                      {
                        transfer.Buffer.l(lowestId);
                        if (transfer.Buffer.T() > 0)
                        {
                          transfer.Buffer.W(transfer.Buffer.T());
                          continue;
                        }
                      }

                      throw;
                    }

                    transfer.Buffer.l(lowestId);
                    // Percent is bytes done over the expected total. It is -1 for real-time
                    // uploads or when the total is 0.
                    int percent = transfer.GetBytesTransferred() != 0L && !realTimeUpload ? (int)((double)transfer.GetBytesDone() / (double)transfer.GetBytesTransferred() * 100d) : -1;
                    bool[] cancel = new bool[1];
                    NotifyFileProgress(0, transfer.GetLocalPath(), transfer.GetRemoteName(), transfer.GetBytesDone(), percent, sentData, cancel);
                    if (cancel[0])
                    {
                      transfer.Buffer.T(preserveFileTime && !interrupted ? 8 : 6);
                    }

                    // Each acknowledged write pushes the real-time deadline back, so the age limit
                    // counts from the last write.
                    if (realTimeUpload)
                    {
                      transfer.SetHandler(new FlexibleDate().AddSeconds(realTimeUploadAgeLimit));
                    }
                  }
                  else if (transfer.Buffer.r() == 7)
                  {
                    // The close reply moves the transfer to step 10 when Buffer.T() returns 0.
                    response = this.ReceiveResponse(103, 1, lowestId, "Close file handle");
                    transfer.Buffer.l(lowestId);
                    if (SshTransportBase.GetMessageType(response) == 101 && transfer.Buffer.T() == 0)
                    {
                      transfer.Buffer.T(10);
                    }
                  }
                  else if (transfer.Buffer.r() == 9)
                  {
                    // The outcome of the set-times request does not change what happens next; the
                    // transfer goes on to close.
                    try
                    {
                      this.ReceiveResponse(101, 0, lowestId, "Set file properties");
                    }
                    catch (ArchiveException timesError)
                    {
                      // Failing to set the file times does not fail the upload.
                      this.OnError(1100, "Failed to set remote file times. (" + ArchiveException.A(timesError) + ")");
                    }
                    transfer.Buffer.l(lowestId);
                    if (transfer.Buffer.T() == 0)
                    {
                      // The remote file is closed once its times are set.
                      transfer.Buffer.T(6);
                    }
                  }
                }
              }
              catch (ArchiveException ex)
              {
                error = ex;
              }

              bool finished = false;
              // Step 10 or any error closes the local side. Errors rethrow only for a single file,
              // and batch errors are reported per file.
              if (transfer.Buffer.r() == 10 || error != null)
              {
                transfer.Close();
                finished = true;
              }

              if (error != null)
              {
                if (throwOnError)
                {
                  throw error;
                }

                this.ReportError(error.U(), error.A(), transfer.GetLocalPath(), transfer.GetRemoteName());
              }
              else if (finished)
              {
                NotifyFileDone(0, transfer.GetLocalPath(), transfer.GetRemoteName());
              }
            }

            // Finished and closed transfers are removed after the pass, so indexes stay valid
            // while it runs.
            for (int n = 0; n < transfers.Count;)
            {
              transfer = (TransferState)transfers[n];
              if (transfer.IsClosed() || transfer.Buffer.r() == 10 || transfer.Buffer.r() == 1)
              {
                transfers.RemoveAt(n);
              }
              else
              {
                n++;
              }
            }
          }
        }
        finally
        {
          CloseTransfers(transfers);
          CheckInterrupted();
        }
      }
    }

    /// <summary>
    /// Upload without step states. In single-file mode WRITEs are pipelined: their ids go into
    /// pendingWrites and replies are drained as they arrive. Batch uploads wait for each write
    /// through SendRequest. Preserved times are set before the handle is closed.
    /// </summary>
    private void UploadSync()
    {
      ItemList transfers = new ItemList();
      bool throwOnError = false;
      ItemList pendingWrites = null;
      long[] fileSize;
      StreamWrapper stream;
      TransferState transfer;
      lock (((ByteConstants)this).P)
      {
        fQ();
        // Batch mode opens each pair through StartQueuedTransfers and leaves pendingWrites null.
        if (queuedTransfers.Count > 0)
        {
          StartQueuedTransfers(transfers);
        }
        else
        {
          pendingWrites = new ItemList();
          throwOnError = true;
          fileSize = new long[1];
          stream = null;
          try
          {
            if (inputStream == null)
            {
              stream = TransferState.OpenForUpload(localFile, fileSize, startByte);
            }
          }
          catch (ArchiveException)
          {
            if (stream != null)
            {
              try
              {
                stream.CloseStream();
              }
              catch (IOException)
              {
              }
            }

            throw;
          }

          transfer = null;
          try
          {
            // OpenTransfer stats an existing target for appends and sets the start to its size. If
            // the open fails, the local stream is closed, and a caller stream is closed only when
            // emc is true.
            transfer = this.OpenTransfer(remoteFile, startByte);
          }
          catch (ArchiveException)
          {
            if (stream != null)
            {
              try
              {
                stream.CloseStream();
              }
              catch (IOException)
              {
              }
            }

            if (inputStream != null && emc)
            {
              try
              {
                inputStream.CloseStream();
              }
              catch (IOException)
              {
              }
            }

            throw;
          }

          try
          {
            if (inputStream != null)
            {
              try
              {
                if (startByte > 0L)
                {
                  inputStream.SeekRelative(startByte);
                }
              }
              catch (IOException)
              {
                this.OnError(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
              }

              transfer.AttachUploadStream("", inputStream, emc);
              try
              {
                // The same totals apply as in UploadAsync. For action 4 the skipped bytes count
                // toward the total and are marked done below.
                transfer.SetBytesTransferred(inputStream.RemainingLength() + (currentAction == 4 ? startByte : 0L));
              }
              catch (IOException)
              {
              }
            }
            else
            {
              transfer.AttachUploadStream(localFile, stream, true);
              transfer.SetBytesTransferred(fileSize[0] - (currentAction == 4 ? 0L : startByte));
            }

            if (currentAction == 4)
            {
              transfer.AddBytesDone(startByte);
            }
          }
          catch (ArchiveException)
          {
            try
            {
              transfer.Close();
              CloseRemoteHandle(transfer.GetData());
            }
            catch (ArchiveException)
            {
            }

            throw;
          }

          transfers.Add(transfer);
          NotifyFileStart(0, transfer.GetLocalPath(), transfer.GetRemoteName());
          startByte = 0L;
        }
      }

      if (!this.Sb())
      {
        throw new ArchiveException(32000, "Connection closed unexpectedly.");
      }

      lock (((ByteConstants)this).P)
      {
        try
        {
          // One buffer of maxFileData bytes serves every transfer in the loop.
          byte[] readBuffer = new byte[maxFileData];
          while (true)
          {
            bool anyClosed = false;
            for (int index = 0; index < transfers.Count; index++)
            {
              if (!this.Sb())
              {
                throw new ArchiveException(32000, "Connection closed unexpectedly.");
              }

              CheckInterrupted();
              ((ByteConstants)this).H();
              transfer = (TransferState)transfers[index];
              if (transfer.IsClosed())
              {
                anyClosed = true;
                continue;
              }

              // A real-time upload gets its deadline before its first read.
              if (realTimeUpload && transfer.GetHandler() == null)
              {
                transfer.SetHandler(new FlexibleDate().AddSeconds(realTimeUploadAgeLimit));
              }

              ArchiveException error = null;
              bool done = false;
              byte[] sentData = null;
              try
              {
                int count = transfer.GetUploadStream().ReadInto(readBuffer, 0, readBuffer.Length);
                if (count <= 0)
                {
                  // Before the deadline, an empty read skips this file for the current pass
                  // instead of finishing it.
                  if (realTimeUpload && transfer.GetHandler().CompareDates(FlexibleDate.Create()) > 0)
                  {
                    continue;
                  }

                  done = true;
                }

                if (!done)
                {
                  PacketBuffer request = FileOps.CreateCommand(6);
                  request.WriteBytesPrefixed(transfer.GetData());
                  request.WriteInt64(transfer.GetStartByte());
                  // In mode 1, localEol is replaced with serverEol, and the expected total grows
                  // by the size change; real-time uploads have no fixed total.
                  if (transferMode == 1 && FileOps.HasNonMatchingBytes(localEol, serverEol))
                  {
                    int originalCount = count;
                    sentData = FileOps.ReplaceAllBytes(readBuffer, localEol, serverEol, count);
                    count = sentData.Length;
                    request.WriteLengthPrefixed(sentData, 0, count);
                    if (!realTimeUpload)
                    {
                      transfer.SetBytesTransferred(transfer.GetBytesTransferred() + (count - originalCount));
                    }
                  }
                  else
                  {
                    request.WriteLengthPrefixed(readBuffer, 0, count);
                    sentData = new byte[count];
                    IoUtil.CopyRange(readBuffer, 0, sentData, 0, count);
                  }

                  // Cleared so a status left over from an earlier reply is not taken for this
                  // write.
                  lastStatusCode = 0;
                  // Single-file mode queues the write and records its id instead of waiting. The
                  // first error among the drained replies is kept and ends the file after the
                  // current chunk.
                  if (pendingWrites != null)
                  {
                    SendSftpPacket(request);
                    pendingWrites.Add(requestId);
                    // With more than 200 writes unanswered, OnIdleTimer(0) is called after each
                    // further send.
                    if (pendingWrites.GetCount() > 200)
                    {
                      OnIdleTimer(0);
                    }

                    // Replies are drained in send order, matching each to the oldest recorded id.
                    // The id is removed even when the reply fails.
                    while (receivedPackets.Count > 0)
                    {
                      try
                      {
                        try
                        {
                          this.ReceiveResponse(101, 0, (int)pendingWrites[0], "Write remote file");
                        }
                        catch (ArchiveException ex)
                        {
                          if (error == null)
                          {
                            error = ex;
                          }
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
                    // Batch mode waits for every write, so a failure surfaces at once.
                    SendRequest(request, 101, 0, "Write remote file");
                  }

                  // Progress counts a chunk once it is sent, which in single-file mode can be
                  // before the server acknowledges it.
                  transfer.SetStartByte(transfer.GetStartByte() + count);
                  transfer.AddBytesDone(count);
                  int percent = transfer.GetBytesTransferred() != 0L && !realTimeUpload ? (int)((double)transfer.GetBytesDone() / (double)transfer.GetBytesTransferred() * 100d) : -1;
                  bool[] cancel = new bool[1];
                  NotifyFileProgress(0, transfer.GetLocalPath(), transfer.GetRemoteName(), transfer.GetBytesDone(), percent, sentData, cancel);
                  done = cancel[0];
                  if (realTimeUpload)
                  {
                    transfer.SetHandler(new FlexibleDate().AddSeconds(realTimeUploadAgeLimit));
                  }
                }
              }
              catch (ArchiveException ex)
              {
                error = ex;
              }
              catch (IOException ex)
              {
                error = new ArchiveException(305, "Cannot read LocalFile: " + ArchiveException.A(ex));
              }

              PacketBuffer setTimesRequest = null;
              if (done || error != null)
              {
                anyClosed = true;
                // The set-times request is built before the local side closes and is sent only if
                // nothing failed.
                if (error == null && done && preserveFileTime)
                {
                  setTimesRequest = CreateSetTimesRequest(transfer);
                }

                transfer.Close();
                try
                {
                  // Every outstanding write is answered before the times are set and the handle
                  // closed, so late write errors are not lost.
                  while (pendingWrites != null && pendingWrites.Count > 0)
                  {
                    try
                    {
                      try
                      {
                        this.ReceiveResponse(101, 0, (int)pendingWrites[0], "Write remote file");
                      }
                      catch (ArchiveException ex)
                      {
                        if (error == null)
                        {
                          error = ex;
                        }
                      }
                    }
                    finally
                    {
                      pendingWrites.RemoveAt(0);
                    }
                  }

                  // With pendingWrites null, later passes call OnIdleTimer and
                  // StartQueuedTransfers, which start nothing while the queue has fewer than two
                  // items.
                  pendingWrites = null;
                  if (setTimesRequest != null && error == null)
                  {
                    try
                    {
                      SendRequest(setTimesRequest, 101, 0, "Set file properties");
                    }
                    catch (Exception ex)
                    {
                      this.OnError(1100, "Failed to set remote file times. (" + ArchiveException.A(ex) + ")");
                    }
                  }

                  // A failure while draining, setting times or closing becomes this file's error.
                  CloseRemoteHandle(transfer.GetData());
                }
                catch (ArchiveException ex)
                {
                  error = ex;
                }
              }

              if (error != null)
              {
                if (throwOnError)
                {
                  throw error;
                }

                this.ReportError(error.U(), error.A(), transfer.GetLocalPath(), transfer.GetRemoteName());
              }
              else if (done)
              {
                NotifyFileDone(0, transfer.GetLocalPath(), transfer.GetRemoteName());
              }
            }

            if (anyClosed)
            {
              for (int n = 0; n < transfers.Count;)
              {
                transfer = (TransferState)transfers[n];
                if (transfer.IsClosed())
                {
                  transfers.RemoveAt(n);
                }
                else
                {
                  n++;
                }
              }
            }

            // Batch mode gets an idle callback and a refill from the queue after each pass.
            if (pendingWrites == null)
            {
              OnIdleTimer(0);
              StartQueuedTransfers(transfers);
            }

            if (transfers.Count <= 0)
            {
              break;
            }

            // throwOnError stays true only while a single file is active.
            throwOnError = throwOnError && !(transfers.Count > 1);
          }
        }
        finally
        {
          CloseTransfers(transfers);
        }
      }
    }

    /// <summary>
    /// Builds a request that copies the local file's times to the remote file. From version 4 it
    /// uses FSETSTAT on the open handle, otherwise SETSTAT on the joined path. A failure is
    /// reported with 1100, and the request may then be incomplete or null.
    /// </summary>
    private PacketBuffer CreateSetTimesRequest(TransferState transfer)
    {
      PacketBuffer request = null;
      try
      {
        if (NegotiatedProtocolVersion >= 4)
        {
          request = FileOps.CreateCommand(10);
          request.WriteBytesPrefixed(transfer.GetData());
        }
        else
        {
          string path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, transfer.GetRemoteName());
          request = FileOps.CreateCommand(9);
          request.WriteEncoded(path, this.fD());
        }

        EntryHeader attributes = new EntryHeader();
        FileHandle file = new FileHandle(transfer.GetLocalPath());
        // Flags 8, 16 and 32 are set together; the times come from the local file through W(), Y()
        // and v() on a FileHandle.
        attributes.SetFlags(8 | 16 | 32);
        attributes.SetWriteTime(file.W());
        attributes.SetAccessTime(file.Y());
        attributes.SetChangeTime(file.v());
        attributes.WriteTo(request, NegotiatedProtocolVersion);
      }
      catch (Exception ex)
      {
        this.OnError(1100, "Failed to set remote file times. (" + ArchiveException.A(ex) + ")");
      }

      return request;
    }

    /// <summary>
    /// With checkInterrupt on, WaitMonitor is called on P with 0, then error 301 is thrown if an
    /// interruption was flagged. With checkInterrupt off it never throws.
    /// </summary>
    private void CheckInterrupted()
    {
      if (checkInterrupt)
      {
        lock (((ByteConstants)this).P)
        {
          SystemUtils.WaitMonitor(((ByteConstants)this).P, 0);
          if (interrupted)
          {
            throw new ArchiveException(301, "Interrupted.");
          }
        }
      }
    }

    /// <summary>
    /// Adds "/" unless normalizeRemotePath is off or the path is empty or already ends with "/",
    /// "." or "..". For example "/home/u" becomes "/home/u/", and "/home/u/.." is unchanged.
    /// </summary>
    private string AppendTrailingSlash(string path)
    {
      return StringHelper.yC(path) || !normalizeRemotePath || path.EndsWith("/", StringComparison.Ordinal) || path.EndsWith(".", StringComparison.Ordinal) || path.EndsWith("..", StringComparison.Ordinal) ? path : path + "/";
    }

    /// <summary>
    /// Resolves path with REALPATH (16) and returns the first name in the reply with a trailing
    /// separator added. Status 2 is allowed and turned into error 1106.
    /// </summary>
    private string CanonicalizePath(string path)
    {
      PacketBuffer request = FileOps.CreateCommand(16);
      request.WriteEncoded(path, this.fD());
      // The control byte is appended only for 2 or 3, so servers that do not expect it never
      // receive it.
      if (realPathControlFlag == 2 || realPathControlFlag == 3)
      {
        request.WriteByte((byte)realPathControlFlag);
      }

      PacketBuffer response = SendRequest(request, 104, 2, "Canonicalize path");
      if (lastStatusCode == 2)
      {
        throw new ArchiveException(1106, "Cannot resolve path \"" + path + "\": path does not exist.");
      }

      // Skips the entry count; only the first name is used.
      response.ReadInt32();
      path = response.ReadEncodedString(this.fD());
      if (!path.EndsWith(AlgorithmRegistry.PathSeparatorText, StringComparison.Ordinal))
      {
        path += AlgorithmRegistry.PathSeparatorText;
      }

      return path;
    }

    /// <summary>
    /// Stats path after joining it to remotePath unless it starts with the root separator. Status 2
    /// gives false, an ATTRS reply gives true, and Sb() being false gives false without sending
    /// anything.
    /// </summary>
    public bool FileExists(string path)
    {
      if (!this.Sb())
      {
        return false;
      }

      if (!path.StartsWith(FileOps.NormalizeRootSeparator(allowBackslashInName, ByteConstants.ekd), StringComparison.Ordinal))
      {
        path = FileOps.ToVirtualPath(allowBackslashInName, remotePath, path);
      }

      PacketBuffer request = FileOps.CreateCommand(17);
      request.WriteEncoded(path, this.fD());
      // The flags word requests no attributes, since only existence matters.
      if (NegotiatedProtocolVersion >= 4)
      {
        request.WriteInt32(0);
      }

      PacketBuffer response = SendRequest(request, 105, 2, "Get file properties");
      if (SshTransportBase.GetMessageType(response) == 101)
      {
        // Any other accepted status reply counts as existing.
        return lastStatusCode != 2;
      }

      return SshTransportBase.GetMessageType(response) == 105;
    }

    /// <summary>
    /// Formats with fileTimeFormat, falling back to "MM/dd/yyyy HH:mm:ss" as the default pattern.
    /// useServerFileTime is passed through to FileOps.FormatDate.
    /// </summary>
    public string FormatFileTime(long time)
    {
      return FileOps.FormatDate(time, fileTimeFormat, "MM/dd/yyyy HH:mm:ss", useServerFileTime);
    }

    /// <summary>
    /// Applies only positive times, each separately. A failure is reported with 1100 and does not
    /// stop the other two.
    /// </summary>
    private void SetLocalFileTimes(string path, long modifiedTime, long accessedTime, long createdTime)
    {
      FileHandle file = new FileHandle(path);
      if (modifiedTime > 0L)
      {
        try
        {
          file.W(modifiedTime);
        }
        catch (Exception)
        {
          this.OnError(1100, "Failed to set last modified time. (file: " + path + ")");
        }
      }

      if (accessedTime > 0L)
      {
        try
        {
          file.B(accessedTime);
        }
        catch (Exception)
        {
          this.OnError(1100, "Failed to set last accessed time. (file: " + path + ")");
        }
      }

      if (createdTime > 0L)
      {
        try
        {
          file.r(createdTime);
        }
        catch (Exception)
        {
          this.OnError(1100, "Failed to set creation time. (file: " + path + ")");
        }
      }
    }

    /// <summary>
    /// Forwards to listener.OnProgress when a listener is attached; otherwise the event is dropped.
    /// </summary>
    public override void OnSessionError(int code, string message)
    {
      if (listener != null)
      {
        listener.OnProgress(code, message);
      }
    }

    /// <summary>
    /// Splits incoming channel data into SFTP packets across any number of calls. The first Int32
    /// of data gives how many bytes follow. Each packet is a 4-byte length and then that many
    /// bytes, and both parts may arrive split. For example, 10 bytes arriving with 2 length bytes
    /// already read finish the length with 2 and put 8 into the body.
    /// </summary>
    protected internal override void OnChannelDataReceived(SshChannel channel, PacketBuffer data)
    {
      int remaining = data.ReadInt32();
      int count = 0;
      while (remaining > 0)
      {
        if (receiveState == 0)
        {
          count = Math.Min(remaining, 4 - lengthBytesRead);
          data.ReadInto(lengthBuffer, lengthBytesRead, count);
          lengthBytesRead += count;
          remaining -= count;
          if (lengthBytesRead >= 4)
          {
            packetLength = StringHelper.su(lengthBuffer, 0);
            // The limit is the larger of maxFileData + 256 and 262144. With the default 32768 it
            // is 262144.
            int maxPacketLength = Math.Max(maxFileData + 256, 262144);
            if (packetLength < 1 || packetLength > maxPacketLength)
            {
              // The count is reset before throwing so the next data is read as a new length.
              lengthBytesRead = 0;
              throw new ArchiveException(1105, "Received invalid packet from server (packet length " + packetLength + ").");
            }

            // The buffer only grows, so a long packet does not shrink it for later ones.
            if (packetLength > packetBuffer.Length)
            {
              packetBuffer = new byte[packetLength];
            }

            packetBytesRead = 0;
            receiveState = 1;
          }

          // Returns to the loop head so the body state is checked with whatever bytes remain.
          continue;
        }

        count = Math.Min(remaining, packetLength - packetBytesRead);
        data.ReadInto(packetBuffer, packetBytesRead, count);
        packetBytesRead += count;
        remaining -= count;
        if (packetBytesRead == packetLength)
        {
          // The packet is built over a copy of the shared buffer, then the type byte is consumed so
          // readers start at the request id. It is filed in sorted order so responses can be matched
          // by lowest id.
          byte[] packetData = new byte[packetLength];
          Array.Copy(packetBuffer, 0, packetData, 0, packetLength);
          PacketBuffer packet = new PacketBuffer(packetData, 0, packetLength);
          packet.ReadByte();
          FileOps.InsertSorted(packet, receivedPackets);
          lengthBytesRead = 0;
          receiveState = 0;
          SystemUtils.PulseAll(((ByteConstants)this).P);
        }
      }
    }

    /// <summary>
    /// Forwards to listener.OnFileInfo when a listener is attached.
    /// </summary>
    public override void OnHostEvent(string source, int code, string message, string detail)
    {
      if (listener != null)
      {
        listener.OnFileInfo(source, code, message);
      }
    }

    /// <summary>
    /// Unless a logoff is under way, yZ(false, false) is called when the channel closes.
    /// </summary>
    protected internal override void OnChannelClosed(SshChannel channel)
    {
      base.OnChannelClosed(channel);
      if (!loggingOff)
      {
        this.yZ(false, false);
      }
    }

    /// <summary>
    /// Adds an entry unless its display name is listed in IgnoreEntries, then tells the listener.
    /// Ignore entries are lower-cased before the exact comparison, so "Foo" in the list matches
    /// only a display name of "foo".
    /// </summary>
    public void AddListingEntry(FileEntry entry)
    {
      for (int n = 0; n < ignoreEntries.Length; n++)
      {
        if (entry.GetDisplayName().Equals(ignoreEntries[n].ToLower(CultureInfo.InvariantCulture)))
        {
          return;
        }
      }

      directoryListing.Add(entry);
      if (listener != null)
      {
        listener.OnEntry(entry.GetPath2(), entry.GetDisplayName(), entry.GetIsDirectory(), entry.GetSize(), entry.GetModifiedDate(), entry.GetIsHidden());
      }
    }

    /// <summary>
    /// Forwards to listener.OnError when a listener is attached.
    /// </summary>
    public override void OnSessionClosed(int code, string message)
    {
      if (listener != null)
      {
        listener.OnError(code, message);
      }
    }

    /// <summary>
    /// Forwards a finished file to listener.OnRename.
    /// </summary>
    public void NotifyFileDone(int direction, string localPath, string remoteName)
    {
      if (listener != null)
      {
        listener.OnRename(direction, localPath, remoteName);
      }
    }

    /// <summary>
    /// Reports with empty local and remote names, for errors that are not tied to one file.
    /// </summary>
    public override void OnError(int code, string message)
    {
      this.ReportError(code, message, "", "");
    }

    /// <summary>
    /// Forwards to listener.OnDelete when a listener is attached; without one the error is dropped
    /// here.
    /// </summary>
    public void ReportError(int code, string message, string localPath, string remoteName)
    {
      if (listener != null)
      {
        listener.OnDelete(code, message, localPath, remoteName);
      }
    }

    /// <summary>
    /// Forwards the start of a file to listener.OnWrite.
    /// </summary>
    public void NotifyFileStart(int direction, string localPath, string remoteName)
    {
      if (listener != null)
      {
        listener.OnWrite(direction, localPath, remoteName);
      }
    }

    /// <summary>
    /// The cancel array is shared with the listener. A true first element set by the listener ends
    /// the current file in the transfer loops.
    /// </summary>
    public void NotifyFileProgress(int direction, string localPath, string remoteName, long bytesDone, int percent, byte[] data, bool[] cancel)
    {
      if (listener != null)
      {
        listener.OnWriteChunk(direction, localPath, remoteName, bytesDone, percent, data, cancel);
      }
    }

    /// <summary>
    /// Returns "" to every caller.
    /// </summary>
    public string GetEmptyString()
    {
      return "";
    }

    /// <summary>
    /// The Forward methods pass events from another component to the same listener calls, dropping
    /// the source and detail arguments.
    /// </summary>
    public void ForwardError(string source, int code, string message, string localPath, string remoteName)
    {
      this.ReportError(code, message, localPath, remoteName);
    }

    public void ForwardProgress(string source, int direction, string localPath, string remoteName, string detail, long bytesDone, int percent, byte[] data, bool[] cancel)
    {
      NotifyFileProgress(direction, localPath, remoteName, bytesDone, percent, data, cancel);
    }

    public void ForwardFileStart(string source, int direction, string localPath, string remoteName, string detail, string[] extra)
    {
      NotifyFileStart(direction, localPath, remoteName);
    }

    public void ForwardFileDone(string source, int direction, string localPath, string remoteName, string detail)
    {
      NotifyFileDone(direction, localPath, remoteName);
    }

    public void ForwardEntry(string source, FileEntry entry)
    {
      AddListingEntry(entry);
    }

    /// <summary>
    /// ISessionHandler callbacks that this class leaves empty; they do nothing when called.
    /// </summary>
    public void OnAuthPrompt(string source, int code, string a, string b, string c, string d)
    {
    }

    public void OnKeyboardPrompt(string source, int code, string a, string b, string c, string d)
    {
    }

    public void OnHostKeyPrompt(string source, int code, string a, string b, string c, string d)
    {
    }

    public void OnPasswordPrompt(string source, int code, string a, string b, string c)
    {
    }

    public void OnPassphrasePrompt(string source, int code, string a, string b, string c)
    {
    }

    public void OnBanner(string source, int code, string a, string b)
    {
    }

    public void OnRequestSucceeded(string source, int code, string a, string b)
    {
    }

    public void OnTransferStatus(string source, int code, string a, string b, string c)
    {
    }

    public void OnRequestFailed(string source, int code, string a, string b, string c, string d)
    {
    }

    public void OnChannelEvent(string source, int code, string a, string b, string c)
    {
    }
  }
}
