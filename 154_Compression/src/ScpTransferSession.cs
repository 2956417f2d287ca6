using System;

using Compression;

namespace Compression {
  /// <summary>
  /// SCP client.
  /// </summary>
  internal sealed class ScpTransferSession : ScpSessionBase {
    /// True if existing local files may be overwritten
    private bool overwrite = false;
    /// True if subfolders are also uploaded/downloaded
    private bool recursive = false;
    /// True if errors on single files are logged and the transfer goes on
    private bool continueOnError = true;
    /// True if the modification and access times are also transferred
    private bool preserveTimes = false;
    /// True if the local file of the current download was created by this component
    private bool createdLocalFile = false;
    /// True while file data is being received
    private bool receivingData = false;
    /// Number of polls (divided by 20) made before file data is sent
    private int pollInterval = 20;
    /// Modification time in seconds since 1970
    private int modifiedTime = 0;
    /// Access time in seconds since 1970
    private int accessTime = 0;
    /// Size of file in bytes
    private long fileSize = -1;
    /// Number of bytes transferred
    private long bytesTransferred = 0;
    /// Full SCP command string
    private string command = "";
    /// Directory on the remote server
    private string remoteDirectory = "";
    /// Remote file/directory name
    private string remoteFileName = "";
    /// Local file/directory name
    private string localFileName = "";
    /// Permissions of the current file
    private string fileMode = "0600";
    /// Permissions of directories
    private string directoryMode = "0700";
    /// Full pathname of file on local system
    private string localPath = "";
    /// File name of file (relative pathname)
    private string currentFileName = "";
    /// Full pathname on remote server
    private string remotePath = "";
    /// Current packet response
    private string response = "";
    /// Used for download only: where to store downloaded SCP data
    private ByteStream downloadStream = null;
    /// Used for upload only: where to get the data to upload
    private ByteStream uploadStream = null;
    /// Used for either up/download: where the local file / data is stored
    private ByteStream currentStream = null;
    /// Buffer for the responses received from the server
    private ResultBuffer responseBuffer = new ResultBuffer();

    /// Folders of the current download, relative to the root
    private HeaderCollection folderStack = new HeaderCollection();

    /// Items waiting to be uploaded
    private HeaderCollection uploadQueue = null;

    /// <summary>
    /// Creates a new instance of the SCP client core component.
    /// </summary>
    /// <param name="id">ID of the core.</param>
    public ScpTransferSession(string id) : base(id) {
    }

    /// <summary>
    /// Sets whether or not subfolders are included in a transfer.
    /// </summary>
    public void SetRecursive(bool value) {
      recursive = value;
    }

    /// <summary>
    /// Sets whether or not errors on single files are logged instead of stopping the transfer.
    /// </summary>
    public void SetContinueOnError(bool value) {
      continueOnError = value;
    }

    /// <summary>
    /// Sets whether or not to upload/download modification and access times.
    /// </summary>
    public void SetPreserveTimes(bool value) {
      preserveTimes = value;
    }

    /// <summary>
    /// Sets the poll interval used before file data is sent.
    /// </summary>
    public void SetPollInterval(int value) {
      pollInterval = value;
    }

    /// <summary>
    /// Sets the permissions to send to the server for directories.
    /// </summary>
    public void SetDirectoryMode(string value) {
      directoryMode = value;
    }

    /// <summary>
    /// Gets whether or not subfolders are included in a transfer.
    /// </summary>
    public bool IsRecursive() {
      bool ret = recursive;
      return ret;
    }

    /// <summary>
    /// Gets whether or not errors on single files are logged instead of stopping the transfer.
    /// </summary>
    public bool IsContinueOnError() {
      bool ret = continueOnError;
      return ret;
    }

    /// <summary>
    /// Gets whether or not modification and access times are transferred.
    /// </summary>
    public bool IsPreserveTimes() {
      bool ret = preserveTimes;
      return ret;
    }

    /// <summary>
    /// Gets the poll interval used before file data is sent.
    /// </summary>
    public int GetPollInterval() {
      int ret = pollInterval;
      return ret;
    }

    /// <summary>
    /// Gets the actual SCP command used.
    /// </summary>
    public string GetCommand() {
      string ret = command;
      return ret;
    }

    /// <summary>
    /// Gets the modification time of the current file.
    /// </summary>
    public string GetModifiedTimeText() {
      string ret = this.FormatTime(modifiedTime);
      return ret;
    }

    /// <summary>
    /// Gets the access time of the current file.
    /// </summary>
    public string GetAccessTimeText() {
      string ret = this.FormatTime(accessTime);
      return ret;
    }

    /// <summary>
    /// Gets the remote folder to download a file from, or to upload a file to.
    /// </summary>
    public string GetRemoteDirectory() {
      string ret = this.remoteDirectory;
      return ret;
    }

    /// <summary>
    /// Gets the remote file/directory name.
    /// </summary>
    public string GetRemoteFileName() {
      string ret = remoteFileName;
      return ret;
    }

    /// <summary>
    /// Gets the local file/directory name to download to, or to upload from.
    /// </summary>
    public string GetLocalFileName() {
      string ret = localFileName;
      return ret;
    }

    /// <summary>
    /// Gets the permissions used for directories.
    /// </summary>
    public string GetDirectoryMode() {
      string ret = directoryMode;
      return ret;
    }

    /// <summary>
    /// Gets the stream that downloaded data is written to.
    /// </summary>
    public ByteStream GetFileStream() {
      ByteStream ret = downloadStream;
      return ret;
    }

    /// <summary>
    /// Gets the stream that upload data is read from.
    /// </summary>
    public ByteStream GetRootStream() {
      ByteStream ret = uploadStream;
      return ret;
    }

    /// <summary>
    /// Used for both download and upload.
    /// </summary>
    public void BuildScpCommand(bool download) {
      // Target starts as the remote directory joined to the remote name; with an empty directory
      // EnsureTrailingDelimiter returns "" so the name stands alone.
      string target = EnsureTrailingDelimiter(this.remoteDirectory, '/') + remoteFileName;
      // Options are "-f" to read from the server or "-t" to write to it, with "p" for times and
      // "r" for recursion. For example a recursive download with times gives "-fpr ".
      string options = (download ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");
      // Only an upload of a local folder or wildcard without an upload stream needs the parent
      // folder as target; downloads and single files keep the full remote path.
      bool singleTarget = download || uploadStream != null || !HasWildcard(localFileName) && !(new FileHelper(localFileName)).VQ();

      if (!singleTarget) {
        // GetParentPath drops the trailing delimiter, so it is added back here so the server
        // treats the target as a folder.
        target = EnsureTrailingDelimiter(GetParentPath(target), '/');  // keep trailing '/'
      }

      // Quoting is applied only when the target holds a space or backslash and is not already
      // quoted.
      command = "scp " + options + QuoteIfNeeded(target);
    }

    /// <summary>
    /// Resets every option and transfer field to the same defaults as the field initialisers;
    /// uploadQueue is not touched here.
    /// </summary>
    public override void Reset() {
      overwrite = false;
      recursive = false;
      continueOnError = true;
      preserveTimes = false;
      createdLocalFile = false;
      receivingData = false;
      pollInterval = 20;

      modifiedTime = 0;
      accessTime = 0;
      fileSize = -1;
      bytesTransferred = 0;
      command = "";
      this.remoteDirectory = "";
      remoteFileName = "";
      localFileName = "";
      localPath = "";
      this.currentFileName = "";
      remotePath = "";
      response = "";
      fileMode = "0600";
      directoryMode = "0700";

      downloadStream = null;
      uploadStream = null;
      currentStream = null;

      responseBuffer = new ResultBuffer();
      folderStack = new HeaderCollection();
    }

    /// <summary>
    /// Copies private properties from another object of the same type.  
    /// This object is assumed to be UNINITIALIZED. 
    /// </summary>
    public override void CopyFrom(ScpSessionBase other) {
      // Every line casts other, so passing a different subclass throws InvalidCastException on the
      // first line.
      overwrite = ((ScpTransferSession)other).overwrite;
      recursive = ((ScpTransferSession)other).recursive;
      continueOnError = ((ScpTransferSession)other).continueOnError;
      preserveTimes = ((ScpTransferSession)other).preserveTimes;
      pollInterval = ((ScpTransferSession)other).pollInterval;
      command = ((ScpTransferSession)other).command;
      this.remoteDirectory = ((ScpTransferSession)other).remoteDirectory;
      remoteFileName = ((ScpTransferSession)other).remoteFileName;
      localFileName = ((ScpTransferSession)other).localFileName;
      directoryMode = ((ScpTransferSession)other).directoryMode;
      fileMode = ((ScpTransferSession)other).fileMode;
      // The stream references are shared with other, not duplicated, so both sessions write to or
      // read from the same streams.
      downloadStream = ((ScpTransferSession)other).downloadStream;
      uploadStream = ((ScpTransferSession)other).uploadStream;
      currentStream = ((ScpTransferSession)other).currentStream;
    }

    public override void ProcessNext() {
      // Only steps the transfer while base.b holds; base.e picks download (1) or upload (2), and
      // any other value does nothing.
      if (base.b) {
        if (base.e == 1) {
          ProcessDownload();
        }
        else if (base.e == 2) {
          ProcessUpload();
        }
      }
    }

    /// <summary>
    /// Logs the full scp command and then starts the component.
    /// </summary>
    public override void LogAndExecute(SshSession session) {
      base.LogAndExecute(session);

      // The command is logged before the exec request so it appears even if the exec fails.
      scpSink.qRF("SCP command: " + this.GetCommand());

      // The server runs the command built by BuildScpCommand, so that must have been called first.
      session.o(this, "exec", GetCommand());
    }

    /// <summary>
    /// Runs the SCP download.
    /// </summary>
    public string ProcessDownload() {
      //  File on remote server, that will be downloaded to local directory
      string remoteFile = EnsureTrailingDelimiter(this.remoteDirectory, '/') + remoteFileName;

      //  True if more than one file may be downloaded
      bool multipleFiles = recursive || HasWildcard(remoteFile);

      // Setup runs only on the first call, while base.e is still 0; later calls resume the state
      // machine in base.w.
      if (base.e == 0) {
        folderStack.Clear();
        base.e = 1;
        lastError = null;
        if (base.b) {
          base.W = scpSink.NextUniqueId();
        }
        // The single zero byte tells the server this side is ready for the first header.
        Ji(statusOk);
      }

      do {
        // Stop looping once the sink reports the link is down or closed, or Tp() is true.
        if ((scpSink != null && !scpSink.tS()) || Tp() || scpSink.IsClosed()) {
          // A body cut short by a lost connection is reported; the output file is closed.
          if (receivingData && lastError == null && !scpSink.IsClosed()) {
            lastError = new PgpException(1001, "Encountered error while waiting for packet: server disconnected.");
            scpSink.ReportLog(base.W, lastError.y(), lastError.o());
          }
          lock (syncLock) {
            if (null != currentStream) {
              try { currentStream.ZZ(); } catch (System.IO.IOException) { }
              if (createdLocalFile) {
                try { currentStream.ZA(); } catch (System.IO.IOException) { }
              }
              currentStream = null;
            }
          }
          receivingData = false;
          break;
        }

        // After a recorded error, Tb() is called and tI() is polled until Tp() turns true before
        // leaving the loop.
        if (lastError != null) {
          this.Tb();
          while (!Tp()) {
            scpSink.tI();
          }
          break;
        }

        try {
          bool nextState;
          do {
            nextState = false;
            switch (base.w) {
              //  State 0 : Reset the data of the current file.
              case 0:
                createdLocalFile = false;
                receivingData = false;
                fileSize = -1;
                bytesTransferred = 0;
                localPath = "";
                this.currentFileName = "";
                remotePath = "";
                this.response = "";
                base.w = 1;
                break;
              //  State 1 : Wait for the next packet from the server.
              case 1: {
                  //  Read the packet
                  try {
                    this.response = ReadResponse(false);
                  }
                  catch (PgpException x) {
                    // An error code 1104 from the server is only logged when several files may
                    // come and continueOnError is set; any other error ends the download.
                    if (continueOnError && multipleFiles && (x.y() == 1104)) {
                      if (null != scpSink) {
                        scpSink.ReportLog(base.W, x.y(), x.o());
                      }
                    }
                    else {
                      throw new PgpException(x.y(), x.o());
                    }
                  }

                  //  SCP sends 0-length packet when ALL files are transferred
                  if (ArrayUtilities.iV(this.response)) {
                    break;
                  }

                  // Once Tp() is true, one last non-blocking read drains any remaining reply
                  // before leaving this state.
                  if (Tp()) {
                    try {
                      ReadResponse(true);
                    }
                    catch (PgpException x) {
                      if (continueOnError && multipleFiles && (x.y() == 1104)) {
                        scpSink.ReportLog(base.W, x.y(), x.o());
                      }
                      else {
                        throw new PgpException(x.y(), x.o());
                      }
                    }
                    break;
                  }

                  /// Transition to State 2
                  base.w = 2;
                  nextState = true;
                }
                break;
              //  State 2 : Handle the packet.
              case 2: {
                  // A "T" packet holds times in seconds; they apply to the next "C" file, and the
                  // zero byte reply asks for that header.
                  if (this.response.StartsWith("T", System.StringComparison.Ordinal)) {
                    /// Parse the modification and access times from the packet
                    StringTokenizer tokens = new StringTokenizer(ArrayUtilities.Vk(this.response, 1), " ", false);

                    // Zero means "not yet read", so a real time of 0 would let the next number
                    // take its place.
                    modifiedTime = 0;
                    accessTime = 0;

                    while (tokens.i()) {
                      string token = tokens.e();

                      if (token.Trim().Length == 0) {
                        continue;
                      }

                      try {
                        //  The first time wins, though there should only be two times.
                        if (modifiedTime == 0) {
                          // int.Parse throws on non-numbers and on values beyond int range; such
                          // tokens are skipped.
                          modifiedTime = int.Parse(token);
                        }
                        else if (accessTime == 0) {
                          accessTime = int.Parse(token);
                        }
                        else {
                          break;
                        }
                      }
                      catch (System.Exception) {
                        //  Skip tokens that are not numbers.
                        continue;
                      }
                    }

                    Ji(statusOk);
                    base.w = 0;
                    nextState = true;
                    break;
                  }

                  // An "E" packet closes the innermost folder; paths are built before popping so
                  // the report names the folder being closed.
                  if (this.response.StartsWith("E", System.StringComparison.Ordinal)) {
                    //  End of a folder
                    remotePath = AppendFolders((GetParentPath(remoteFile)), folderStack, '/');
                    localPath = AppendFolders(localFileName, folderStack, pathSeparator);

                    scpSink.ReportStatusMessage(base.W, 1, localPath, "", remotePath);
                    // An "E" with an empty folderStack makes this RemoveAt(-1) throw, which ends
                    // the download as an error.
                    folderStack.RemoveAt(folderStack.Count - 1);

                    Ji(statusOk);
                    base.w = 0;
                    nextState = true;
                    break;
                  }

                  string header = this.response.Trim();

                  // A "C" or "D" header has the form mode, size and name separated by single
                  // spaces, for example "C0644 12 a.txt" gives mode "0644", size 12, name "a.txt".
                  int space = header.IndexOf(' ');
                  string mode = ArrayUtilities.k(header, 1, space);
                  header = ArrayUtilities.Vk(header, space + 1);
                  space = header.IndexOf(' ');
                  long size = ArrayUtilities.Vo(ArrayUtilities.k(header, 0, space), 10);
                  string name = ArrayUtilities.Vk(header, space + 1);

                  // The name must be a single segment, so a server cannot send "..", a drive
                  // letter or a path that writes outside the target folder.
                  if ((this.response.StartsWith("D", System.StringComparison.Ordinal) || this.response.StartsWith("C", System.StringComparison.Ordinal)) && !IsPlainName(name)) {
                    throw new PgpException(1103, "SCP protocol error. " + ArrayUtilities.Vk(this.response, 1));
                  }

                  if (this.response.StartsWith("D", System.StringComparison.Ordinal)) {
                    // The folder is pushed before the paths are built so they include the new
                    // level.
                    folderStack.Add(name);
                    remotePath = AppendFolders((GetParentPath(remoteFile)), folderStack, '/');
                    localPath = AppendFolders(localFileName, folderStack, pathSeparator);

                    directoryMode = mode;

                    scpSink.ReportFileList(base.W, 1, localPath, "", remotePath, new String[] { mode });

                    FileHelper directory = new FileHelper(localPath);
                    // The local folder is created as soon as the "D" header arrives, before any of
                    // its files.
                    directory.Vo();

                    Ji(statusOk);
                    base.w = 0;
                    nextState = true;
                    break;
                  }
                  else if (this.response.StartsWith("C", System.StringComparison.Ordinal)) {
                    //  Generate remote filename
                    remotePath = AppendFolders((GetParentPath(remoteFile)), folderStack, '/');

                    this.currentFileName = name;
                    bool isDirectory = false;

                    // For a single-file download the local name is the target itself, unless it
                    // names an existing folder, in which case the remote name is appended.
                    if (!multipleFiles) {
                      localPath = localFileName;
                      isDirectory = new FileHelper(localPath).VQ();
                    }

                    if (multipleFiles || isDirectory) {
                      localPath = AppendFolders(localFileName, folderStack, pathSeparator) + this.currentFileName;
                    }

                    scpSink.ReportFileList(base.W, 1, localPath, this.currentFileName, remotePath, new string[] { mode });

                    this.fileSize = size;
                    fileMode = mode;
                  }
                  else {
                    //  Parsing stopped working properly.
                    throw new PgpException(1103, "SCP protocol error. " + ArrayUtilities.Vk(this.response, 1));
                  }

                  //  Check to see if archive terminated before we create file etc
                  if (scpSink.IsClosed()) {
                    // If the sink closed while the header was handled, no local file is created.
                    break;
                  }

                  /// Transition to State 3
                  base.w = 3;
                  nextState = true;
                }
                break;
              //  State 3 : Open the local file.
              case 3:
                // A caller-supplied download stream takes all data and the local file checks are
                // skipped.
                currentStream = downloadStream;
                if (null == currentStream) {
                  // An existing file is kept unless overwrite is set; for several files it is
                  // skipped with a log entry, for one file the download fails.
                  if (!overwrite && (new FileHelper(localPath)).Q()) {
                    string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                    if (multipleFiles) {
                      scpSink.ReportLog(base.W, 1102, message);
                    }
                    else {
                      throw new PgpException(1102, message);
                    }

                    /// go back to the packet wait state after skipping downloading this file 
                    this.SendError(message);
                    base.w = 0;
                    nextState = true;
                    break;
                  }

                  try {
                    currentStream = new FileOutputStream(localPath, overwrite == false);
                  }
                  catch (System.IO.IOException x) {
                    string message = "Cannot create file: " + PgpException.o(x);
                    if (multipleFiles) {
                      scpSink.ReportLog(base.W, 306, message);
                    }
                    else {
                      throw new PgpException(306, message);
                    }

                    this.SendError(message);
                    base.w = 0;
                    nextState = true;
                    break;
                  }

                  // Marks the stream as opened here, so only this one is closed at the end; a
                  // caller's stream stays open.
                  createdLocalFile = true;
                }

                // From here WriteData routes incoming bytes into the file instead of the response
                // buffer.
                receivingData = true;

                // The zero byte asks the server to start sending the file contents.
                Ji(statusOk);
                base.w = 4;
                nextState = true;
                break;
              //  State 4 : Receive the file
              case 4:
                // Polling lets WriteData receive data; this state stays until receivingData turns
                // false or an error is stored.
                scpSink.tI();

                //  Abort if we are disconnected
                if (!scpSink.tS()) {
                  throw new PgpException(1001, "Encountered error while waiting for packet: server disconnected.");
                }

                //  Done with file
                if (!receivingData || lastError != null) {
                  Ji(statusOk);
                  scpSink.ReportStatusMessage(base.W, 1, localPath, this.currentFileName, remotePath);
                  base.w = 5;
                }
                break;
              //  State 5 : Prepare to shutdown
              default:
                break;
            }
          } while (nextState);
        }
        catch (System.Exception x) {
          if (x is PgpException) {
            // Any exception becomes lastError and the state jumps to 5 so the current file is
            // still closed.
            lastError = (PgpException)x;
          }
          else {
            lastError = new PgpException(x);
          }

          scpSink.ReportLog(base.W, lastError.y(), lastError.o());
          base.w = 5;
        }

        // Close this file
        if (base.w == 5) {
          lock (syncLock) {
            if (null != currentStream) {
              try {
                // ZZ() is always attempted, but ZA() only for streams opened here.
                currentStream.ZZ();
              }
              catch (System.IO.IOException) {
                //  Errors on closing are ignored.
              }

              if (createdLocalFile) {
                try {
                  currentStream.ZA();
                }
                catch (System.IO.IOException) {
                  //  Errors on closing are ignored.
                }
              }

              currentStream = null;
            }
          }

          // Times are applied after the stream is closed so the final write does not overwrite
          // them.
          this.UpdateFileTimes(localPath, false);

          base.w = 0;
        }
      } while (base.b);

      bool requested;
      PgpException error;

      requested = base.b;
      error = lastError;

      // While Tp() is still false, the caller's download stream is handled and the done report is
      // sent.
      if (!Tp()) {
        // The caller's stream is only closed when the sink's tb() asks for it.
        if ((null != downloadStream) && (null != scpSink) && scpSink.tb()) {
          try {
            downloadStream.ZA();
          }
          catch (System.IO.IOException) {
            //  Errors on closing are ignored.
          }
        }

        //  We are done
        base.e = 0;

        if (requested) {
          int code = (null != error) ? error.y() : 0;
          string text = (null != error) ? error.o() : "";
          // The report carries code 0 and empty text on success, or the stored error.
          scpSink.ReportRename(base.W, code, text, localFileName, remoteFileName, this.remoteDirectory);
        }

        base.i();
      }

      // When not running under base.b, the error is thrown to the caller instead of being
      // reported.
      if (!requested && (error != null)) {
        throw error;
      }

      string id = base.W;

      return id;
    }

    /// <summary>
    /// Runs the SCP upload.
    /// </summary>
    public string ProcessUpload() {
      // The queue is built only on the first call; later calls keep working through the existing
      // queue.
      if (null == uploadQueue) {
        //  Remote file for upload:
        string remoteFile = EnsureTrailingDelimiter(this.remoteDirectory, '/') + remoteFileName;

        bool isFolder = false;

        base.e = 2;
        lastError = null;

        if (base.b) {
          base.W = scpSink.NextUniqueId();
        }

        uploadQueue = new HeaderCollection();

        // An upload from a stream sends one item named after the remote name, with times from the
        // clock since there is no local file.
        if (uploadStream != null) {
          ChannelState item = new ChannelState();
          item.stream = uploadStream;

          try {
            // Zt() gives the stream size; if it throws, the byte count stays at the item's
            // default.
            item.byteCount = uploadStream.Zt();
          }
          catch (System.IO.IOException) {
            //  The size stays unknown.
          }

          this.UpdateFileTimes("", true);

          // Empty string means there is no local file to queue.
          item.label = "";
          item.j = GetFileName(remoteFile);
          item.text = GetParentPath(remoteFile);
          item.isEnabled = scpSink.tb();
          uploadQueue.Add(item);
        }
        else {
          FileHelper local;
          string folder = "";
          string mask = "*";

          // A wildcard sends every file in the parent folder that matches the last segment; a
          // local folder sends its contents with mask "*".
          if (HasWildcard(localFileName)) {
            isFolder = true;
            folder = GetParentPath(localFileName);
            mask = GetFileName(localFileName);
          }
          else {
            local = new FileHelper(localFileName);
            if (local.VQ()) {
              isFolder = true;
              folder = localFileName;
            }
          }

          if (isFolder) {
            // For a folder, the items are placed into the parent of the remote path.
            remoteFile = GetParentPath(remoteFile);
            this.QueueDirectory(mask, folder, remoteFile);
          }
          else {
            this.QueueFile(localFileName, remoteFile);
          }
        }
      }

      do {
        // Stops when the queue is empty or the sink has closed.
        if ((uploadQueue.Count == 0) || scpSink.IsClosed()) {
          break;
        }

        ChannelState item;
        item = (ChannelState)uploadQueue[0];

        try {
          if (lastError != null) {
            throw lastError;
          }

          bool nextState;
          do {
            nextState = false;
            switch (base.w) {
              case 0:
                fileSize = item.byteCount;
                bytesTransferred = 0;
                base.w = 1;
                break;
              case 1: {
                  // Folder items carry a name in detail; isOpen true sends a "D" header to enter
                  // the folder, false sends "E" to leave it.
                  if (item.detail.Length > 0) {
                    string header = "";

                    if (item.isOpen) {
                      string[] directoryModes = new String[] { directoryMode };

                      scpSink.ReportFileList(base.W, 0, item.label, "", item.j, directoryModes);
                      header = "D" + directoryModes[0] + " 0 " + item.detail + DefaultBytes.y;

                      Ji(ArrayUtilities.iQ(header));
                    }
                    else {
                      header = "E" + DefaultBytes.y;
                      Ji(ArrayUtilities.iQ(header));
                      scpSink.ReportStatusMessage(base.W, 0, item.label, "", item.j);
                    }

                    // Folder headers need no data, so the item is finished straight away.
                    base.w = 5;
                    break;
                  }

                  this.UpdateFileTimes(item.label, true);

                  string[] fileModes = new String[] { fileMode };

                  scpSink.ReportFileList(base.W, 0, item.label, item.j, item.text, fileModes);

                  string reply;

                  if (preserveTimes) {
                    // The times line has the form "T<mtime> 0 <atime> 0" with zero microseconds,
                    // for example "T1000 0 1000 0\n".
                    string times = "T" + modifiedTime + " 0 " + accessTime + " 0" + '\n';
                    Ji(ArrayUtilities.iQ(times));

                    reply = ReadResponse(false);

                    if (!ArrayUtilities.iV(reply)) {
                      throw new PgpException(1103, "SCP protocol error. " + reply + ".");
                    }
                  }

                  // The file header gives mode, size and name, for example "C0600 5 a.txt\n"; the
                  // server must reply with a zero byte before data follows.
                  string fileHeader = "C" + fileModes[0] + ' ' + (item.byteCount) + ' ' + item.j + DefaultBytes.y;

                  Ji(ArrayUtilities.iQ(fileHeader));

                  reply = ReadResponse(false);

                  if (!ArrayUtilities.iV(reply)) {
                    throw new PgpException(1103, "SCP protocol error. " + reply + ".");
                  }

                  // With the default of 20 this polls once; values below 20 poll no times.
                  for (int i = 0; i < pollInterval / 20; i++) {
                    scpSink.tI();
                  }

                  scpSink.SH(0);
                  bytesTransferred = 0;

                  base.w = 4;
                  nextState = true;
                }
                break;
              case 4: {
                  if (!scpSink.tS()) {
                    string message = "Encountered error while waiting for packet: server disconnected.";
                    throw new PgpException(1001, message);
                  }

                  try {
                    // Errors sent by the server during the upload are thrown here and end this
                    // file.
                    CheckResponse();
                  }
                  catch (PgpException x) {
                    throw new PgpException(x.y(), x.o());
                  }

                  //  When this goes to true, the socket client is 
                  //  closing, so we don't need to send a reply
                  if (scpSink.IsClosed()) {
                    break;
                  }

                  byte[] buffer = new byte[1024];
                  int count = 0;

                  try {
                    count = item.stream.Cq(buffer, 0, buffer.Length);
                  }
                  catch (System.Exception readError) {
                    //  A read failure ends this item with an error.
                    throw new PgpException(readError);
                  }

                  // A negative count means end of stream; before fileSize is reached this ends the
                  // file with an error, otherwise (an empty file) the file is finished below.
                  if (count < 0) {
                    if (bytesTransferred < fileSize) {
                      throw new PgpException(new System.IO.EndOfStreamException());
                    }
                    count = 0;
                  }

                  G(buffer, 0, count);

                  scpSink.SH(0);
                  bytesTransferred = bytesTransferred + count;

                  // Every 256 KiB (262144 bytes) pending packets are processed.
                  if ((bytesTransferred % 262144) == 0) {
                    scpSink.tI();
                  }

                  byte[] sent = ArrayUtilities.Q(buffer, 0, count);
                  // Percent is based on the size sent in the header; for example 512 of 2048 bytes
                  // gives 25; a zero size reports -1.
                  int percent = this.fileSize != 0 ? (int)((double)bytesTransferred / (double)this.fileSize * 100.0) : -1;

                  scpSink.ReportFileTransfer(base.W, 0, item.label, item.j, item.text, bytesTransferred, percent, sent);

                  // The item stays in state 4 until as many bytes as the header announced have
                  // been sent.
                  if (bytesTransferred < fileSize) {
                    break;
                  }

                  scpSink.ReportStatusMessage(base.W, 0, item.label, item.j, item.text);

                  // After all data, a zero byte ends the file and the server's reply is read.
                  Ji(statusOk);
                  ReadResponse(false);

                  base.w = 5;
                }
                break;
              default:
                break;
            }
          } while (nextState);
        }
        catch (System.Exception x) {
          if (x is PgpException) {
            lastError = (PgpException)x;
          }
          else {
            lastError = new PgpException(x);
          }

          scpSink.ReportLog(base.W, lastError.y(), lastError.o());
          base.w = 5;
        }

        //  Close this file
        if (base.w == 5) {
          // Only items marked isEnabled have their stream closed; a caller's stream is closed only
          // when tb() said so.
          if (item.isEnabled && item.stream != null) {
            try {
              item.stream.ZA();
            }
            catch (System.IO.IOException) {
              //  Errors on closing are ignored.
            }
          }

          uploadQueue.RemoveAt(0);

          // After the last item Tb() is called and tI() is polled until Tp() is true.
          if (uploadQueue.Count == 0) {
            //  We are done
            this.Tb();
            while (!Tp()) {
              scpSink.tI();
            }
          }

          base.w = 0;
        }
      } while (base.b);

      bool requested;
      PgpException error;

      requested = base.b;
      error = lastError;

      if (!Tp()) {
        //  We are done
        base.e = 0;
        uploadQueue = null;

        if (requested) {
          int code = (error != null) ? error.y() : 0;
          string text = (error != null) ? error.o() : "";
          scpSink.ReportFileSize(base.W, code, text, localFileName, remoteFileName, this.remoteDirectory);
        }

        base.i();
      }

      if (!requested && (error != null)) {
        throw error;
      }

      string id = base.W;

      return id;
    }

    /// <summary>
    /// Recursive call to provide multi-folder upload support. 
    /// </summary>
    private void QueueDirectory(string mask, string folder, string remoteFolder) {
      // An empty folder, as from a wildcard with no path, means the current directory.
      if (folder.Equals("")) {
        folder = ".";
      }

      FileHelper directory = null;

      try {
        directory = new FileHelper(folder).VN();
      }
      catch (System.IO.IOException x) {
        string message = "Cannot open LocalFile: " + PgpException.o(x);
        scpSink.ReportLog(base.W, 303, message);
      }

      if (null == directory) {
        return;
      }

      string[] names = directory.Vy();

      if (null == names) {
        return;
      }

      for (int index = 0; index < names.Length; index++) {
        string name = names[index];
        string localItem = EnsureTrailingDelimiter(folder, pathSeparator) + name;
        string remoteItem = EnsureTrailingDelimiter(remoteFolder, '/') + name;

        try {
          FileHelper entry = new FileHelper(localItem);

          if (entry.VQ()) {
            // Subfolders are only included when recursive; each is wrapped in a "D" item and a
            // matching "E" item around its contents.
            if (recursive) {
              ChannelState item = new ChannelState();
              item.label = localItem;
              item.j = remoteItem;
              item.detail = name;
              item.isOpen = true;
              uploadQueue.Add(item);

              this.QueueDirectory(mask, localItem, remoteItem);

              item = new ChannelState();
              item.label = localItem;
              item.j = remoteItem;
              item.detail = name;
              item.isOpen = false;
              uploadQueue.Add(item);
            }
            continue;
          }

          // Names are matched against the mask; the third argument is true only when the platform
          // separator is not '/'.
          if (FileMask.B(name, mask, '/' == pathSeparator == false)) {
            this.QueueFile(localItem, remoteItem);
          }
        }
        catch (PgpException x) {
          // Error 1001 (server disconnected) stops the whole scan; other errors skip only this
          // entry.
          if (x.y() == 1001) {
            throw x;
          }

          scpSink.ReportLog(base.W, x.y(), x.o());
          continue;
        }
      }
    }

    /// <summary>
    /// Prepares the source and target for the upload.
    /// </summary>
    private void QueueFile(string localItem, string remoteItem) {
      FileHelper file = new FileHelper(localItem);

      // A missing file is logged with code 305 and left out of the queue.
      if (!file.Q()) {
        scpSink.ReportLog(base.W, 305, "Could not open file \"" + localItem + "\".");
        return;
      }

      ByteStream stream = null;
      string message = "";

      try {
        stream = new FileByteStream(localItem);
      }
      catch (System.IO.IOException x) {
        message = "Cannot open LocalFile: " + PgpException.o(x);
        scpSink.ReportLog(base.W, 303, message);
        return;
      }

      ChannelState item = new ChannelState();
      item.stream = stream;
      item.label = localItem;
      item.j = GetFileName(remoteItem);
      item.text = GetParentPath(remoteItem);
      item.byteCount = file.k();
      item.isEnabled = true;
      uploadQueue.Add(item);
    }

    /// <summary>
    /// Sends an error message to the remote system.
    /// </summary>
    private void SendError(string message) {
      // SCP error replies start with byte 1, then the message and a line end.
      ResultBuffer buffer = new ResultBuffer();
      buffer.k((byte)1);
      buffer.l(message);
      buffer.B(DefaultBytes.m);

      Ji(buffer.G());
    }

    /// <summary>
    /// Returns the packet data from the remote system as a string.  
    /// This method throws exceptions.
    /// </summary>
    private string ReadResponse(bool singlePass) {
      string line = "";

      // Waits until a full reply arrives; singlePass makes one attempt and returns "" if nothing
      // is ready.
      while (!Tp() || singlePass) {
        lock (syncLock) {
          scpSink.tI();

          if (responseBuffer.h() > 0) {
            // A zero byte is a success reply; it is consumed and "" is returned.
            if (responseBuffer.tG(0) == 0) {
              responseBuffer.G(0, 1);
              return line;
            }
            else if ((responseBuffer.tG(0) == 1) || (responseBuffer.tG(0) == 2)) {
              int end = responseBuffer.tm(DefaultBytes.m);
              if (end > 0) {
                string message = ArrayUtilities.ip(responseBuffer.c(1, end));
                // Byte 1 is a warning (code 1104), byte 2 a fatal error (code 1103); the message
                // runs to the line end.
                int code = ((responseBuffer.tG(0) == 1) ? 1104 : 1103);
                responseBuffer.G(0, end + 1);
                throw new PgpException(code, message);
              }
            }
            else {
              // Any other first byte starts a header line, which is returned without its line end.
              int end = responseBuffer.tm(DefaultBytes.m);
              if (end > 0) {
                line = ArrayUtilities.ip(responseBuffer.c(0, end));
                responseBuffer.G(0, end + 1);
                return line;
              }
            }
          }
        }

        if (singlePass) {
          return line;
        }

        if (scpSink != null && !scpSink.tS()) {
          throw new PgpException(1001, "Encountered error while waiting for packet: server disconnected.");
        }
      }

      return line;
    }

    /// <summary>
    /// Checks for, and extracts, packet data from the remote system.
    /// </summary>
    private void CheckResponse() {
      // Removes at most one reply per call; partial lines stay in the buffer until complete.
      if (responseBuffer.h() > 0) {
        int end = -1;

        if (responseBuffer.tG(0) == 0) {
          responseBuffer.G(0, 1);
        }
        else if (responseBuffer.tG(0) == 1 || responseBuffer.tG(0) == 2) {
          end = responseBuffer.tm(DefaultBytes.m);

          if (end > 0) {
            string message = ArrayUtilities.ip(responseBuffer.c(1, end));
            int code = responseBuffer.tG(0) == 1 ? 1104 : 1103;
            responseBuffer.G(0, end + 1);

            throw new PgpException(code, message);
          }
        }
        else {
          end = responseBuffer.tm(DefaultBytes.m);

          if (end > 0) {
            responseBuffer.G(0, end + 1);
          }
        }
      }
    }

    /// <summary>
    /// Sets the modification time of the file, or fills the time variables with the file's data.
    /// </summary>
    private void UpdateFileTimes(string path, bool read) {
      if (read) {
        // With read set, the times are filled from the local file, or the current clock if it is
        // missing, in seconds; access time always equals modification time.
        modifiedTime = accessTime = 0;

        if (preserveTimes) {
          //  Use the times of the local file, if it exists
          if ((new FileHelper(path)).Q()) {
            FileHelper file = new FileHelper(path);
            // P() returns milliseconds, so dividing by 1000 gives seconds; the cast to int limits
            // the range.
            modifiedTime = (int)(file.P() / 1000);
            accessTime = modifiedTime;
          }
          else {
            modifiedTime = (int)((new DateUtil()).f() / 1000);
            accessTime = modifiedTime;
          }
        }

        return;
      }

      // Only the modification time is set on the downloaded file; access time is not applied.
      try {
        if (preserveTimes) {
          long time = (long)(modifiedTime) * 1000;
          (new FileHelper(path)).N(time);
        }
      }
      catch (System.Exception) {
        scpSink.ReportLog(base.W, 1105, "Failed to set the file time.(file:" + path + ")");
      }
    }

    /// <summary>
    /// Processes the data being sent from the server.
    /// </summary>
    public override void WriteData(ByteBuffer packet) {
      byte[] data = packet.tG();

      // During a download body the bytes go to the file; everything else is buffered as protocol
      // replies.
      if (base.e == 1 && receivingData) {
        int count;

        try {
          // Only bytes up to the announced size belong to the file; for example with 10 left and
          // 30 received, 10 are written and the rest is dropped.
          count = (int)(System.Math.Min(fileSize - bytesTransferred, data.Length));
          bytesTransferred += count;

          lock (syncLock) {
            if (currentStream != null) {
              currentStream.CK(data, 0, count);
            }
          }

          data = ArrayUtilities.Q(data, 0, count);
          int percent = fileSize != 0 ? (int)((double)bytesTransferred / (double)fileSize * 100.0) : -1;

          scpSink.ReportFileTransfer(base.W, 1, localPath, currentFileName, remotePath, bytesTransferred, percent, data);

          if (bytesTransferred >= fileSize) {
            receivingData = false;
          }
        }
        catch (System.IO.IOException x) {
          string message = "Cannot write LocalFile: " + PgpException.o(x);
          scpSink.ReportLog(base.W, 304, message);
          // A write error stops this file and is stored so the next step ends the transfer.
          lastError = new PgpException(304, message);
          receivingData = false;
        }
      }
      else if (data.Length > 0) {
        responseBuffer.B(data);
      }
    }

    /// <summary>
    /// Returns a datestamp as it should appear in the log file, based on a time given in secs.
    /// </summary>
    private string FormatTime(int seconds) {
      // Seconds are turned into milliseconds before formatting.
      string text = (new DateUtil((long)seconds * 1000)).j("MM/dd/yyyy HH:mm:ss");

      return text;
    }

    /// <summary>
    /// Appends the array of folders to the root path and delimits each with the provided delimiter.
    /// </summary>
    private static string AppendFolders(string root, HeaderCollection folders, char delimiter) {
      // Each folder is appended with the delimiter after it, so the result always ends with one
      // unless root and folders are empty.
      root = EnsureTrailingDelimiter(root, delimiter);

      for (int index = 0; index < folders.Count; index++) {
        root = root + (string)folders[index] + delimiter;
      }

      return root;
    }

    /// <summary>
    /// Adds a delimiter to the end of the file/directory name if it doesn't already exist.
    /// </summary>
    private static string EnsureTrailingDelimiter(string path, char delimiter) {
      if (ArrayUtilities.iV(path)) {
        return "";
      }

      char last = path[path.Length - 1];

      // Either separator counts as already present, so a path ending in '\' is not given a second
      // '/'.
      if (last == pathSeparator || last == '/') {
        return path;
      }

      return path + delimiter;
    }

    /// <summary>
    /// Encases the file/directory name in quotes if the name contains spaces or backslashes and 
    /// is not already contained in quotes.
    /// </summary>
    private static string QuoteIfNeeded(string name) {
      if (ArrayUtilities.iV(name)) {
        return name;
      }

      // A name that starts and ends with a quote is left as it is.
      if (name[0] == '"' && name[name.Length - 1] == '"') {
        return name;
      }

      if (name.IndexOf(' ') < 0 && name.IndexOf('\\') < 0) {
        return name;
      }

      return "\"" + name + '"';
    }

    /// <summary>
    /// Returns true if the name is a single path segment that stays inside its folder.
    /// </summary>
    private static bool IsPlainName(string name) {
      if (ArrayUtilities.iV(name) || name.Equals(".") || name.Equals("..")) {
        return false;
      }

      if (name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0 || name.IndexOf(pathSeparator) >= 0) {
        return false;
      }

      // On backslash systems a second character of ':' marks a drive path like "C:x", which is
      // rejected.
      if (pathSeparator == '\\' && name.Length >= 2 && name[1] == ':') {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns true if the pathname contains a wildcard.
    /// </summary>
    private static bool HasWildcard(string path) {
      for (int index = 0; index < path.Length; index++) {
        char ch = path[index];

        // '<' also counts as a wildcard here.
        if (ch == '?' || ch == '*' || ch == '<') {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the last delimiter (default or alt) in the string, or -1.
    /// </summary>
    private static int LastDelimiterIndex(string path) {
      int backslash = path.LastIndexOf('\\');
      int slash = path.LastIndexOf('/');

      if (backslash > slash) {
        slash = backslash;
      }

      return slash;
    }

    /// <summary>
    /// Returns the path portion of a pathname with the 
    /// right-most segment NOT included, with its delimiter.
    /// </summary>
    private static string GetParentPath(string path) {
      int index = LastDelimiterIndex(path);

      // A delimiter at position 0 keeps it, so "/a" gives "/".
      if (index == 0) {
        return ArrayUtilities.k(path, 0, 1);
      }

      if (index == -1) {
        return "";
      }

      // A path like "C:\a" gives "C:\" so the root backslash is kept.
      if ((index > 1) && (path[index - 1] == ':')) {
        // Keep trailing backslash
        return ArrayUtilities.k(path, 0, index + 1);
      }

      return ArrayUtilities.k(path, 0, index);
    }

    /// <summary>
    /// Returns the right-most segment of a pathname.
    /// </summary>
    private static string GetFileName(string path) {
      int index = LastDelimiterIndex(path);

      if (index == -1) {
        return path;
      }

      // Everything after the last '/' or '\' is returned; a trailing delimiter gives "".
      return ArrayUtilities.Vk(path, index + 1);
    }

    /// <summary>
    /// Status byte sent to the server
    /// </summary>
    private static byte[] statusOk = new byte[1];

    /// <summary>
    /// The local platform's preferred path separator
    /// </summary>
    private static char pathSeparator = FileHelper.Vz();
  }
}
