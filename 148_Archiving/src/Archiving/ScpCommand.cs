/*
 * Runs SCP downloads and uploads over an SSH exec channel as a state machine that can resume
 * across calls. BuildCommandLine turns the base directory, file name, local path and flags into
 * the remote scp command, and ExecuteCommand sends it. RunDownload or RunUpload then drives the
 * protocol: when the blocking flag is clear they run to the end in one call, and when it is set
 * each call makes one pass and ProcessTransfer calls again. ReceiveData writes file bodies
 * straight to the output stream while receivingData is set; otherwise it buffers the bytes for
 * ReadLine and CheckResponse. The inherited step counter keeps the protocol stage between calls,
 * and directoryStack or uploadQueue keeps the position in a recursive tree.
 */
using System;

namespace Archiving {
    /////////////////////////////////////////////////
    //
    // ScpCommand
    //
    // SCP action class.
    // SCP is a file transfer protocol based on SSH.

    internal sealed class ScpCommand : ActionBase
    {	
        /// <summary>
        /// A single zero byte, sent as the acknowledgement at the start of a download and after
        /// each accepted header or body. ReadLine and CheckResponse treat a leading zero byte from
        /// the peer the same way. It is static and shared by every instance, and the shown code
        /// only ever passes it to Send.
        /// </summary>
        private static byte[] scpAck = new byte[1];

        /// <summary>
        /// When false, a download whose local target already exists is refused with code 1102. Its
        /// negation is also passed to the FileWriter constructor when the local file is opened.
        /// </summary>
        private bool overwrite = false;
        private bool recursive = false;
        /// <summary>
        /// Only matters in a multi-file download (rootCatch). There, a status-1 error line from the
        /// server (code 1104) read in step 1 is reported and the transfer goes on instead of
        /// ending.
        /// </summary>
        private bool continueOnError = true;
        private bool preserveTimes = false;
        /// <summary>
        /// Set only when step 3 opened a FileWriter itself. The finalization code and the
        /// disconnect path close outputStream only in that case, so a caller-supplied download
        /// stream is flushed but left open.
        /// </summary>
        private bool createdLocalFile = false;
        /// <summary>
        /// Routes incoming data in ReceiveData: while true and in download mode, bytes go to
        /// outputStream, otherwise to receiveBuffer. It is set in step 3 just before the
        /// acknowledgement that asks for the body. It is cleared once totalBytes have arrived, when
        /// a write fails, or when the connection ends.
        /// </summary>
        private bool receivingData = false;
        /// <summary>
        /// Used only as timeout / 20, the number of ProcessPackets passes after an upload's C
        /// header is accepted. The default 20 gives one pass, 100 gives five, and anything below 20
        /// gives none.
        /// </summary>
        private int timeout = 20;
        /// <summary>
        /// Seconds values taken from a T line on download or from the local file on upload. Zero
        /// means not yet filled, which the T-line parser relies on to choose the slot for the next
        /// number.
        /// </summary>
        private int modifiedTime = 0;
        private int accessTime = 0;
        /// <summary>
        /// Declared size of the current file; -1 until a C header or an upload entry supplies it.
        /// </summary>
        private long totalBytes = -1;
        private long transferredBytes = 0;
        /// <summary>
        /// Stays empty until BuildCommandLine or CopyStateFrom sets it; ExecuteCommand sends
        /// whatever it holds at that moment.
        /// </summary>
        private String commandLine = "";
        private String baseDirectory = "";
        private String fileName = "";
        private String localFilePath = "";
        /// <summary>
        /// Mode sent in upload C headers. On download it is replaced by the mode text from each
        /// received C header, just as directoryMode is by each D header.
        /// </summary>
        private String fileMode = "0600";
        private String directoryMode = "0700";
        /// <summary>
        /// The local path, received name and remote directory of the entry in progress. Progress
        /// and file-list reports use them, and finalization uses the local path to set the file
        /// time.
        /// </summary>
        private String currentLocalPath = "";
        private String currentFileName = "";
        private String currentRemotePath = "";
        private String currentLine = "";
        /// <summary>
        /// Caller-supplied download target. When set, every received file body goes into this one
        /// stream instead of a new local file.
        /// </summary>
        private DataStream downloadStream = null;
        /// <summary>
        /// Caller-supplied upload source. When set, RunUpload queues only this stream instead of
        /// scanning the local path.
        /// </summary>
        private DataStream uploadSource = null;
        /// <summary>
        /// The stream receiving the current download body: either downloadStream or a FileWriter
        /// opened in step 3. It is read and replaced under syncRoot because ReceiveData writes to
        /// it from the packet pipeline.
        /// </summary>
        private DataStream outputStream = null;
        /// <summary>
        /// Holds non-body bytes (acknowledgements, status lines and protocol headers) until
        /// ReadLine or CheckResponse consumes them from the front.
        /// </summary>
        private ByteBuffer2 receiveBuffer = new ByteBuffer2();
        /// <summary>
        /// A D header pushes its name and an E line pops the last one. BuildPath appends the stack
        /// to the local or remote base to form the current directory.
        /// </summary>
        private ObjectList directoryStack = new ObjectList(); // Relative paths of the current directory
        /// <summary>
        /// Null means no upload has started. The first RunUpload call fills it, and entries are
        /// consumed from index 0 in queue order.
        /// </summary>
        private ObjectList uploadQueue = null; // Files and directories waiting to be uploaded
        private static char separatorChar = FilePath.GetSeparator();

        /////////////////////////////////////////////////
        //
        // ScpCommand()
        //
        // constructor

        public ScpCommand(String value) : base(value)
        {
        }


        /////////////////////////////////////////////////
        //
        // SetRecursive()
        //
        // set recursive property
    
        public void SetRecursive(bool value) { recursive = value; }


        /////////////////////////////////////////////////
        //
        // SetContinueOnError()
        //
        // set continue-on-error property

        public void SetContinueOnError(bool value) { continueOnError = value; }


        /////////////////////////////////////////////////
        //
        // SetPreserveTimes()
        //
        // preserve time

        public void SetPreserveTimes(bool value) { preserveTimes = value; }


        /////////////////////////////////////////////////
        //
        // SetTimeout()
        //
        // set timeout

        public void SetTimeout(int value) { timeout = value; }


        /////////////////////////////////////////////////
        //
        // SetDirectoryMode()
        //
        // set directory permission
    
        public void SetDirectoryMode(string value) { directoryMode = value; }


        /////////////////////////////////////////////////
        //
        // IsRecursive()
        //
        // get recursive

        public bool IsRecursive() { bool value = recursive; return value; }


        /////////////////////////////////////////////////
        //
        // IsContinueOnError()
        //
        // get continue-on-error

        public bool IsContinueOnError() { bool value = continueOnError; return value; }


        /////////////////////////////////////////////////
        //
        // IsPreserveTimes()
        //
        // get preserve

        public bool IsPreserveTimes() { bool value = preserveTimes; return value; }


        /////////////////////////////////////////////////
        //
        // GetTimeout()
        //
        // get timeout

        public int GetTimeout() { int value = timeout; return value; }


        /////////////////////////////////////////////////
        //
        // GetCommandLine()
        //
        // get command

        public String GetCommandLine() { String value = commandLine; return value; }


        /////////////////////////////////////////////////
        //
        // GetModifiedTime()
        //
        // get modified time
    
        public String GetModifiedTime() { String value = FormatTime(modifiedTime); return value; }


        /////////////////////////////////////////////////
        //
        // GetAccessTime()
        //
        // get accessed time

        public String GetAccessTime() { String value = FormatTime(accessTime); return value; }


        /////////////////////////////////////////////////
        //
        // GetBaseDirectory()
        //
        // get remote base directory

        public String GetBaseDirectory() { String value = baseDirectory; return value; }


        /////////////////////////////////////////////////
        //
        // GetFileName()
        //
        // get remote file name

        public String GetFileName() { String value = fileName; return value; }


        /////////////////////////////////////////////////
        //
        // GetLocalPath()
        //
        // get local path

        public String GetLocalPath() { String value = this.localFilePath; return value; }


        /////////////////////////////////////////////////
        //
        // GetDirectoryMode()
        //
        // get directory permission
    
        public String GetDirectoryMode() { String value = directoryMode; return value; }


		/////////////////////////////////////////////////
		//
		// GetDownloadStream()
		//
		// get download target stream
		
		public DataStream GetDownloadStream() { DataStream value = downloadStream; return value; }


        /////////////////////////////////////////////////
        //
        // GetUploadSource()
        //
        // get upload source stream
    
        public DataStream GetUploadSource() { DataStream value = uploadSource; return value; }


        /////////////////////////////////////////////////
        //
        // BuildCommandLine(bool)
        //
        // set command

        public void BuildCommandLine(bool download) 
        { 
            // Joins the remote base directory and file name with a '/' unless the base already
            // ends in a separator. An empty base leaves just the file name, because
            // AppendSeparator returns "" for an empty path.
            String remotePath = AppendSeparator(baseDirectory, '/') + fileName;

            // Download uses -f and upload -t, with p added for preserved times and r for
            // recursion, followed by one space. For example, a recursive download with preserved
            // times gives "-fpr ".
            String options = (download?"-f":"-t") + (preserveTimes?"p":"") + (recursive?"r ":" ") ; // for downloading/uploading
            // A download, a stream upload, or an upload of one plain local file targets the exact
            // remote path. An upload whose local path holds wildcards or names a directory targets
            // a remote directory instead.
            bool singleFile = download || uploadSource != null || (!HasWildcards(this.localFilePath) && !new FilePath(this.localFilePath).IsDirectory() ); // for uploading single file
            if (!singleFile) {
                // For a multi-file upload the target becomes the remote directory with a trailing
                // '/'. For example, base "/data" and file "x" give "/data/".
                remotePath = AppendSeparator(GetDirectoryName(remotePath), '/');
            }

            // The remote path is quoted only when it holds a space or backslash. For example, a
            // base of "/data", file "a.txt" and a plain download give "scp -f /data/a.txt".
            commandLine = "scp "+ options + QuoteArgument(remotePath);

        }


        /////////////////////////////////////////////////
        //
        // ResetState()
        //
        // clear variables

        public override void ResetState()
        {
            // Restores the options and per-transfer fields to their declared defaults, drops the
            // stream references, and gives a fresh receive buffer and directory stack so no bytes
            // or directory names carry over into the next use.
            overwrite = false;
            recursive = false;
            continueOnError = true;
            preserveTimes = false;
            createdLocalFile = false;
            receivingData = false;
            timeout = 20;
            modifiedTime = 0;
            accessTime = 0;
            totalBytes = -1;
            transferredBytes = 0;
            commandLine = "";
            baseDirectory = "";
            fileName = "";
            this.localFilePath = "";
            currentLocalPath = "";
            currentFileName = "";
            currentRemotePath = "";
            currentLine = "";
            fileMode = "0600";
            directoryMode = "0700";

            downloadStream = null;
            uploadSource = null;
            outputStream = null;

            receiveBuffer = new ByteBuffer2();
            directoryStack = new ObjectList();
        }
        
        /////////////////////////////////////////////////
        //
        // CopyStateFrom()
        //
        // copy parameters

        public override void CopyStateFrom(ActionBase other)
        {
            // Copies the options, paths, modes, command line and stream references from another
            // instance, but no progress counters or buffers. The cast throws InvalidCastException
            // if other is not an ScpCommand.
            overwrite = ((ScpCommand)other).overwrite;
            recursive = ((ScpCommand)other).recursive;
            continueOnError = ((ScpCommand)other).continueOnError;
            preserveTimes = ((ScpCommand)other).preserveTimes;
            timeout = ((ScpCommand)other).timeout;
            commandLine = ((ScpCommand)other).commandLine;
            baseDirectory = ((ScpCommand)other).baseDirectory;
            fileName = ((ScpCommand)other).fileName;
            this.localFilePath = ((ScpCommand)other).localFilePath;
            directoryMode = ((ScpCommand)other).directoryMode;
            fileMode = ((ScpCommand)other).fileMode;
            downloadStream = ((ScpCommand)other).downloadStream;
            uploadSource = ((ScpCommand)other).uploadSource;
            outputStream = ((ScpCommand)other).outputStream;
        }


        /////////////////////////////////////////////////
        //
        // ProcessTransfer()
        //
        // continue the running transfer

        public override void ProcessTransfer() 
        {
            // Only blocking mode is driven from here, one pass per call. transferMode 1 continues
            // a download and 2 an upload; 0 means nothing is running, so the call does nothing.
            if (base.isBlocking)
            {
                if (base.transferMode == 1) {
                    this.RunDownload();
                } else if (base.transferMode == 2) {
                    this.RunUpload();
                }
            }
        }


        /////////////////////////////////////////////////
        //
        // ExecuteCommand(SessionController)
        //
        // write log and send the command

        public override void ExecuteCommand(SessionController controller)
        {
            // The base class runs first, and then the exec request carries the scp command line to
            // the server. BuildCommandLine must have run beforehand, or an empty command is sent.
            base.ExecuteCommand(controller);

            // build the log message
            base.session.WriteLog("SCP command: " + this.GetCommandLine());
            controller.SendChannelRequest(this, "exec", this.GetCommandLine());

        }


        /////////////////////////////////////////////////
        //
        // RunDownload()
        //
        // downloading
        // package private function

        public String RunDownload() 
        { 

            // Rebuilt on every call from the same fields, so the value stays the same between
            // resumed passes.
            string remotePath = AppendSeparator(this.baseDirectory, '/') + this.fileName;
            // A recursive or wildcard download can bring many files. In that mode, per-file
            // failures such as an existing target or an uncreatable file are reported and skipped,
            // while a single-file download throws them.
            bool rootCatch = (this.recursive || HasWildcards(remotePath));

            // transferMode 0 means this is the first call. The method clears the directory stack
            // and error, takes a new request id in blocking mode, and sends the first
            // acknowledgement that tells the remote scp to start sending headers.
            if (base.transferMode == 0) {

                this.directoryStack.Clear();

                base.transferMode = 1;
                this.lastError = null;

                if (base.isBlocking)
                    base.requestId = base.session.NextRequestId();

                this.Send(ScpCommand.scpAck);
            }

            // With the blocking flag clear this loop runs until a break ends the transfer; with it
            // set the body runs once and the method returns so ProcessTransfer can call again.
            do
            {
                // end of transaction
                if ((base.session != null && !base.session.IsConnected()) || this.IsChannelClosed() || base.session.IsClosing())
                {
                    // A body cut short by a lost connection is reported; the output file is closed.
                    if (receivingData && this.lastError == null && !base.session.IsClosing())
                    {
                        this.lastError = new ProtocolException(1001,
                            "Encountered error while waiting for packet: server disconnected.");
                        base.session.ReportStatus(base.requestId, this.lastError.GetCode(),
                            this.lastError.GetMessage());
                    }
                    // Taken under syncRoot because ReceiveData may write to outputStream from the
                    // pipeline at the same time.
                    lock(base.syncRoot) {
                        if (this.outputStream != null) {
                            try { this.outputStream.Flush(); } catch (System.IO.IOException) {}
                            if (this.createdLocalFile)
                                try { this.outputStream.Close(); } catch (System.IO.IOException) {}
                            this.outputStream = null;
                        }
                    }
                    receivingData = false;
                    break;
                }

                // After any error the channel is closed, and packets are pumped until the close
                // completes, so IsChannelClosed is true when the final notification runs below.
                if (this.lastError != null)
                {
                    this.CloseChannel();
                    while (!this.IsChannelClosed())
                        base.session.ProcessPackets();
                    break;
                }

                try
                {
                    bool nextStage;
                    // Each case that sets nextStage moves straight on to the next step in the same
                    // pass. A case that only breaks leaves the step as it is and waits for the
                    // next pass or call.
                    do
                    {
                        nextStage = false;

                        switch (base.step)
                        {
                            case 0:
                                // Clears the per-entry state before each header, so a previous
                                // file's size, paths or receiving flag cannot leak into the next
                                // one.
                                this.createdLocalFile = false;
                                this.receivingData = false;
                                this.totalBytes = -1;
                                this.transferredBytes = 0;
                                this.currentLocalPath = "";
                                this.currentFileName = "";
                                this.currentRemotePath = "";
                                this.currentLine = "";
                                base.step = 1;
                                break;

                            case 1:
                                try
                                {
                                    // Blocks until a full line, an acknowledgement byte or a
                                    // status line arrives. A status byte 1 surfaces as code 1104
                                    // and a status byte 2 as code 1103.
                                    this.currentLine = this.ReadLine(false);
                                }
                                catch (ProtocolException ex)
                                {
                                    // In a multi-file download with continueOnError, a status-1
                                    // line usually describes one failed entry, so it is reported
                                    // and reading goes on. Any other code is thrown again and ends
                                    // the transfer.
                                    if (this.continueOnError && rootCatch && ex.GetCode() == 1104) 
                                    {
                                        if (base.session != null)
                                            base.session.ReportStatus(base.requestId, ex.GetCode(), ex.GetMessage());
                                    }
                                    else
                                        throw new ProtocolException(ex.GetCode(), ex.GetMessage());
                                }
                         
                                // An empty result means only an acknowledgement byte was read, or
                                // the channel closed before any line arrived, so the state stays
                                // at step 1.
                                if (ByteConverter.IsNullOrEmpty(this.currentLine)) // recv NULL packet.
                                    break;

                                // skip resume case
                                if (IsChannelClosed()) 
                                {
                                    // Once the channel is closed, one last pass with once set
                                    // drains any status line still buffered, so it can be reported
                                    // or thrown before the loop ends the transfer.
                                    try
                                    {
                                        ReadLine(true);
                                    }
                                    catch (ProtocolException ex)
                                    {
                                        if (continueOnError && rootCatch && ex.GetCode() == 1104) 
                                        {
                                            base.session.ReportStatus(base.requestId, ex.GetCode(), ex.GetMessage());
                                        } 
                                        else 
                                        {
                                            throw new ProtocolException(ex.GetCode(), ex.GetMessage());
                                        }
                                    }		
                                
                                    break;
                                }

                                // A real header was read, so it is parsed in the same pass.
                                base.step = 2;
                                nextStage = true;
                                break;

                            case 2:
                                if (this.currentLine.StartsWith("T", System.StringComparison.Ordinal))
                                { 
                                    // A T line carries times as space-separated numbers after the
                                    // letter, and blank tokens are skipped.
                                    LineReader timeInfo = new LineReader(ByteConverter.Substring(this.currentLine, 1), " ", false);
                                    this.modifiedTime = 0;
                                    this.accessTime = 0;
                                    String token;
                                    while (timeInfo.HasMoreTokens())
                                    {
                                        token = timeInfo.NextToken();
                                        if (token.Trim().Length == 0)
                                            continue;
                
                                        try
                                        {
                                            // A zero value leaves its slot open. For example,
                                            // "T100 0 200 0" gives modifiedTime 100, then the
                                            // first "0" leaves accessTime at 0, "200" fills it,
                                            // and the last "0" stops the loop. Tokens that fail to
                                            // parse are ignored.
                                            if (this.modifiedTime == 0) {
                                                this.modifiedTime = int.Parse(token);
                                            }
                                            else if (this.accessTime == 0) {
                                                this.accessTime = int.Parse(token);
                                            }
                                            else
                                                break;
                                        } 
                                        catch (System.Exception) { }
                                    }

                                    // SCPACK
                                    this.Send(ScpCommand.scpAck);
                                    // The T line only stores times for the following C header, so
                                    // the state machine goes back to step 0 and reads that header
                                    // next.
                                    base.step = 0;
                                    nextStage = true;
                                    break;
                                }

                                if (this.currentLine.StartsWith("E", System.StringComparison.Ordinal)) {
                                    // The paths are computed before the pop, so the progress
                                    // report names the directory that is being left.
                                    this.currentRemotePath = BuildPath(GetDirectoryName(remotePath), this.directoryStack, '/');
                                    this.currentLocalPath = BuildPath(this.localFilePath, this.directoryStack, separatorChar);
                                    base.session.ReportTransferProgress(base.requestId, 1, this.currentLocalPath, "", this.currentRemotePath);
                                    // Leaving a directory drops its name, so later headers resolve
                                    // against the parent. An E with an empty stack would fail here
                                    // with an index error, and the catch below would report it.
                                    this.directoryStack.RemoveAt(this.directoryStack.Count-1);

                                    // SCPACK
                                    this.Send(ScpCommand.scpAck);
                                    base.step = 0;
                                    nextStage = true;
                                    break;

                                }

                                // A D or C header such as "C0644 12 a.txt" is split at its first
                                // space and then at the next one into the mode after the letter,
                                // the decimal size and the name, which may itself contain spaces.
                                String header = this.currentLine.Trim();
                                int index = header.IndexOf(' ');
                                string mode = ByteConverter.Substring(header, 1, index);
                                header = ByteConverter.Substring(header, index+1);

                                index = header.IndexOf(' ');
                                long size = ByteConverter.ParseLong(ByteConverter.Substring(header, 0, index), 10);
                                string name = ByteConverter.Substring(header, index+1);

                                // Only a single path component other than "." or ".." is accepted,
                                // so the received name is always joined under the local target
                                // instead of replacing part of it.
                                if ((this.currentLine.StartsWith("D", System.StringComparison.Ordinal) || this.currentLine.StartsWith("C", System.StringComparison.Ordinal)) && !IsPlainEntryName(name))
                                {
                                    throw new ProtocolException(1103, "SCP protocol error. Invalid file name: " + name);
                                }

                                // recieve D

                                if (this.currentLine.StartsWith("D", System.StringComparison.Ordinal))
                                {
                                    // Entering a directory pushes its name before the paths are
                                    // built, so the created local directory and the reported
                                    // remote path both include it.
                                    this.directoryStack.Add(name);

                                    this.currentRemotePath = BuildPath(GetDirectoryName(remotePath), this.directoryStack, '/');
                                    this.currentLocalPath = BuildPath(this.localFilePath, this.directoryStack, separatorChar);

                                    this.directoryMode = mode;
                                    base.session.ReportFileList(base.requestId, 1, this.currentLocalPath, "", this.currentRemotePath, new string[] { mode });
                                    FilePath directory = new FilePath(this.currentLocalPath);
                                    // Creates the local directory and any missing parents before
                                    // acknowledging, so files under it can be opened later.
                                    directory.CreateDirectories();

                                    // SCPACK
                                    this.Send(ScpCommand.scpAck);
                                    base.step = 0;
                                    nextStage = true;
                                    break;

                                }

                                // recieve C
                                else if (this.currentLine.StartsWith("C", System.StringComparison.Ordinal))
                                {
                                    this.currentRemotePath = BuildPath(GetDirectoryName(remotePath), this.directoryStack, '/');
                    
                                    this.currentFileName = name;
                                    bool rootFile = false;
                                    // For a single-file download the local path is used as given,
                                    // unless it is an existing directory, in which case the
                                    // received name is appended to it. In multi-file mode the name
                                    // always goes under the local path plus the directory stack.
                                    if (!rootCatch) {
                                        this.currentLocalPath = this.localFilePath;

                                        FilePath target = new FilePath(this.currentLocalPath);
                                        rootFile = target.IsDirectory();
                                    }

                                    if ((rootCatch || rootFile)) {
                                        this.currentLocalPath = BuildPath(this.localFilePath, this.directoryStack, separatorChar) + this.currentFileName;
                                    }

                                    base.session.ReportFileList(base.requestId, 1, this.currentLocalPath, this.currentFileName, this.currentRemotePath, new string[] { mode });

                                    // start blocking
                                    // check the end of block
                                    this.totalBytes = size;
                                    // The size becomes the body length ReceiveData will accept,
                                    // and the mode is kept for reporting. The body is not
                                    // requested until step 3 acknowledges.
                                    this.fileMode = mode;
                                }
                                else
                                {
                                    throw new ProtocolException(1103, "SCP protocol error. " + ByteConverter.Substring(this.currentLine, 1));
                                }

                                // Stops before opening any local file if the session is shutting
                                // down.
                                if (base.session.IsClosing())
                                    break;

                                base.step = 3;
                                nextStage = true;
                                break;

                            case 3:
                                // A caller-supplied stream takes every body. Only when none is
                                // given is a local file checked and opened.
                                this.outputStream = this.downloadStream;

                                if (this.outputStream == null)
                                {
                                    FilePath localFile = new FilePath(this.currentLocalPath);

                                    // if file exists but overwrite is false, report result code 1102
                                    if (!overwrite && localFile.Exists())
                                    {
                                        string existsMessage = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                        // In multi-file mode the conflict is reported, the server
                                        // is told through an error line, and the state returns to
                                        // step 0 for the next header. In single-file mode the
                                        // throw ends the transfer.
                                        if (rootCatch) {
                                            base.session.ReportStatus(base.requestId, 1102, existsMessage);
                                        } else {
                                            throw new ProtocolException(1102, existsMessage);
                                        }
                                        this.SendError(existsMessage);
                                        base.step = 0;
                                        nextStage = true;
                                        break;
                                    }

                                    // create a file
                                    try
                                    {
                                        // The negated overwrite flag is passed to FileWriter. An
                                        // IOException is handled like an existing file: reported
                                        // and skipped in multi-file mode, thrown otherwise.
                                        this.outputStream = new FileWriter(this.currentLocalPath, !overwrite);
                                    }
                                    catch (System.IO.IOException e)
                                    {
                                        string createMessage = "Cannot create file: " + ProtocolException.Describe(e);
                                        if (rootCatch) {
                                            base.session.ReportStatus(base.requestId, 306, createMessage);
                                        } else {
                                            throw new ProtocolException(306, createMessage);
                                        }
                                        this.SendError(createMessage);

                                        base.step = 0;
                                        nextStage = true;
                                        break;
                                    }
                    
                                    createdLocalFile = true;
                
                                }

                                // Must be set before the acknowledgement below, because that byte
                                // asks the server for the body, and packets arriving after it have
                                // to be routed to outputStream rather than receiveBuffer.
                                receivingData = true;

                                // SCPACK
                                this.Send(ScpCommand.scpAck);
                                base.step = 4;
                                nextStage = true;
                                break;

                            case 4:
                                // Pumps packets so ReceiveData can consume body bytes, and throws
                                // code 1001 if the connection has gone.
                                base.session.ProcessPackets();
                                if (!base.session.IsConnected()) {
                                    throw new ProtocolException(1001, "Encountered error while waiting for packet: server disconnected.");
                                }

                                // end of block
                                if (receivingData && this.lastError == null) 
                                    break;
                            
                                // The whole body has arrived, so it is acknowledged and reported.
                                // Step 5 is set without nextStage, so the inner loop exits into
                                // the finalization code below.
                                this.Send(ScpCommand.scpAck);
                                base.session.ReportTransferProgress(base.requestId, 1, this.currentLocalPath, this.currentFileName, this.currentRemotePath);
                                base.step = 5;
                                break;

                            default:
                                break;
                        }
                    } while (nextStage);
                }
                catch (System.Exception e)
                {
                    // Every failure in a step becomes the stored lastError, is reported, and sends
                    // the entry to finalization. The next loop pass then sees lastError, closes
                    // the channel and stops.
                    if (e is ProtocolException)
                        this.lastError = (ProtocolException)e;
                    else
                        this.lastError = new ProtocolException(e);

                    base.session.ReportStatus(base.requestId, this.lastError.GetCode(), this.lastError.GetMessage());
                    base.step = 5;
                }

                
                
                // finalization
                if (base.step == 5) 
                {

                    // Flushes the current body and closes it only if this class created the file.
                    // Clearing outputStream under the lock stops ReceiveData from writing to it
                    // afterwards.
                    lock(base.syncRoot) {
                        if (this.outputStream != null) {
                            try {
                                this.outputStream.Flush();
                            } catch (System.IO.IOException) {}
                            if (this.createdLocalFile)
                                try {
                                    this.outputStream.Close();
                                }catch (System.IO.IOException) {}

                            this.outputStream = null;
                        }
                    }
                    // Applies the modified time from the last T line when preserveTimes is set.
                    // After an early failure the path may be empty or belong to a partly written
                    // file.
                    this.UpdateFileTime(this.currentLocalPath, false);

                    // Back to step 0, so the next pass reads another header line.
                    base.step = 0;

                } // end of finalization


            } while (!base.isBlocking);

            // Snapshots the mode and error before Release runs, because the results below must not
            // depend on state Release may change.
            bool blocking = base.isBlocking;
		    ProtocolException error = this.lastError;

            if (this.IsChannelClosed()) {
                // The caller-supplied stream is closed only when the channel has ended and the
                // session is set to close streams automatically.
                if (this.downloadStream != null && base.session != null && base.session.IsAutoCloseStreams()) {
                    try {
                        this.downloadStream.Close();
                    } catch (System.IO.IOException) {}
                }

                
                base.transferMode = 0;

                if (blocking) {
                    // In blocking mode the result goes to NotifyCompleted: code 0 and an empty
                    // message on success, otherwise the stored error's code and message.
                    int code = (error != null) ? error.GetCode() : 0;
                    String message = (error != null) ? error.GetMessage() : "";
                    base.session.NotifyCompleted(base.requestId, code, message, this.localFilePath, this.fileName, this.baseDirectory);
                }

                // Release runs only once the channel is closed. A blocking pass that returns while
                // the channel is still open keeps its state for the next ProcessTransfer call.
                this.Release();
            }

            if (!blocking && error != null)
		    {
			    // In non-blocking mode the stored error is thrown to the caller after cleanup,
			    // since no completion callback is made.
			    throw error;  // already cached exception.
		    }

            // The request id is returned in both modes; in non-blocking mode it is whatever id was
            // set before, since none is allocated here.
            string result = base.requestId;
            return result;

        }


        /////////////////////////////////////////////////
        //
        // RunUpload()
        //
        // uploading
        // package private function

        public String RunUpload() {

            // A null queue marks the first call. The queue is then built once from either the
            // supplied stream or the local path, and later calls only continue consuming it.
            if (this.uploadQueue == null) {

                string remotePath = AppendSeparator(baseDirectory, '/') + fileName;
                bool multiple = false;

                // start blocking
                base.transferMode = 2;
                this.lastError = null;

                // RootCatch
                if (base.isBlocking)
                    base.requestId = base.session.NextRequestId();

                this.uploadQueue = new ObjectList();
                // A stream upload becomes one entry. Its requestType stays empty, channelName and
                // channelType hold the remote file name and directory, and bytesReceived holds the
                // size that goes into the C header.
                if (uploadSource != null) {
                    ChannelOptions entry = new ChannelOptions();
                    entry.stream = uploadSource;
                    try {
                        // If the length cannot be read, bytesReceived keeps the default the
                        // ChannelOptions type gives it.
                        entry.bytesReceived = uploadSource.GetLength(); // get file size
                    } catch (System.IO.IOException) {}

                    // Captures the time to send in a T line, which is the current clock when
                    // preserveTimes is set, since there is no local file.
                    this.UpdateFileTime("", true);

                    entry.requestType = "";
                    entry.channelName = GetFileNameOnly(remotePath);
                    entry.channelType = GetDirectoryName(remotePath);
                    // isSecure decides later whether finalization closes the entry's stream. For a
                    // supplied stream it follows the session's auto-close setting.
                    entry.isSecure = base.session.IsAutoCloseStreams();

                    this.uploadQueue.Add(entry);

                } else {

                    string directory = "";
                    string pattern = "*";
                    if (HasWildcards(this.localFilePath)) {
                        multiple = true;
                        directory = GetDirectoryName(this.localFilePath);
                        pattern = GetFileNameOnly(this.localFilePath);
                    } else {

                        FilePath localFile = new FilePath(this.localFilePath);
                        // A plain directory is sent with the pattern "*", so every file in it
                        // matches; subdirectories are only added when recursive is set.
                        if (localFile.IsDirectory()) {
                            multiple = true;
                            directory = this.localFilePath;
                        }
                    }

                    if (multiple) {
                        // Several files go into the remote directory, so the queued remote paths
                        // are built from its parent instead of the full remote path.
                        remotePath = GetDirectoryName(remotePath);
                        this.QueueDirectory(pattern, directory, remotePath);
                    } else {
                        this.QueueFile(this.localFilePath, remotePath);
                    }

                }
            }

            do
            {
                // Ends when every entry is handled or the session is shutting down. In blocking
                // mode one entry step is handled per call.
                if ((this.uploadQueue.Count == 0) || base.session.IsClosing())
                    break;

                ChannelOptions entry = (ChannelOptions)this.uploadQueue[0];

                try
                {
                    // Once any entry has failed, each remaining entry throws the same error at
                    // once, is reported and dropped through finalization, so the queue drains and
                    // the channel gets closed.
                    if (this.lastError != null){
                        throw this.lastError;
                    }

                    bool nextStage;
                    do
                    {
                        nextStage = false;

                        switch (base.step)
                        {
                            case 0:
                                // Loads the size of the entry at the front and resets the sent
                                // counter before its header goes out.
                                this.totalBytes = entry.bytesReceived;
                                this.transferredBytes = 0;

                                base.step = 1;
                                break;

                            case 1:

                                // A non-empty description marks a directory entry added by
                                // QueueDirectory. isEnabled true opens the directory with a D line
                                // and false closes it with E, and neither carries a body.
                                if (entry.description.Length > 0)
                                { 
                                    string command = "";

                                    if (entry.isEnabled) 
                                    { 
                                        string[] modes = new string[1];
                                        modes[0] = this.directoryMode;

                                        base.session.ReportFileList(base.requestId, 0, entry.requestType, "", entry.channelName, modes);
                                        // For example, directoryMode "0700" and name "docs" give
                                        // "D0700 0 docs" followed by the line ending; the size
                                        // field of a directory header is always 0 here.
                                        command = "D" + modes[0] + " 0 " + entry.description + NewLine2.Text;

                                        this.Send(ByteConverter.ToBytes(command));
                                    }
                                    else
                                    {
                                        command = "E" + NewLine2.Text;

                                        this.Send(ByteConverter.ToBytes(command));
                                        base.session.ReportTransferProgress(base.requestId, 0, entry.requestType, "", entry.channelName);
                                    }

                                    // Step 5 without nextStage leaves the inner loop, so
                                    // finalization removes the marker entry and the next entry
                                    // starts.
                                    base.step = 5;
                                    break;
                                }

                                // Reads the time to send from the local file, or the current clock
                                // when that path does not exist, before the T line is built.
                                this.UpdateFileTime(entry.requestType, true);


                                string[] fileModes = new string[1];
                                fileModes[0] = fileMode;

                                base.session.ReportFileList(base.requestId, 0, entry.requestType, entry.channelName, entry.channelType, fileModes);

                                // PRESERVE
                                if (preserveTimes)
                                {
                                    // For example, modifiedTime 100 and accessTime 100 give "T100
                                    // 0 100 0". The server must answer with a bare
                                    // acknowledgement; any text reply is thrown as code 1103.
                                    string timeCommand = "T" + modifiedTime + " 0 " + accessTime + " 0" + '\n';
                                    this.Send(ByteConverter.ToBytes(timeCommand));

                                    string timeReply = this.ReadLine(false);
                                    if (!ByteConverter.IsNullOrEmpty(timeReply))
                                    {
                                        throw new ProtocolException(1103, "SCP protocol error. " + timeReply + ".");
                                    }
                                }

                                // For example, mode "0600", size 12 and name "a.txt" give "C0600
                                // 12 a.txt". The empty reply awaited next is the acknowledgement
                                // that allows the body to be written.
                                string fileCommand = "C" + fileModes[0] + " " + entry.bytesReceived + " " + entry.channelName + NewLine2.Text;

                                this.Send(ByteConverter.ToBytes(fileCommand));

                                string fileReply = this.ReadLine(false);
                                if (!ByteConverter.IsNullOrEmpty(fileReply))
                                {
                                    throw new ProtocolException(1103, "SCP protocol error. " + fileReply + ".");
                                }

                                // to improve performance, send data stepwise without busy polling
                                for (int polls = 0; polls < this.timeout / 20; polls++) {
                                    base.session.ProcessPackets();
                                }

                                base.session.FlushOutput(0);

                                this.transferredBytes = 0;
                                base.step = 4;
                                nextStage = true;
                                break;

                            case 4:
                                if (!base.session.IsConnected())
                                {
                                    string disconnectMessage = "Encountered error while waiting for packet: server disconnected.";
                                    throw new ProtocolException(1001, disconnectMessage);
                                }

                                try
                                {
                                    // Reads at most one buffered reply without waiting. A status
                                    // line the server sent during the body turns into an exception
                                    // here and ends the entry.
                                    this.CheckResponse();
                                }
                                catch (ProtocolException ex)
                                {
                                    throw new ProtocolException(ex.GetCode(), ex.GetMessage());
                                }

                                // Stops writing if the session is closing; the entry stays at step
                                // 4.
                                if (base.session.IsClosing())
                                    break;


                                // write to the server
                                byte[] chunk = new byte[1024];

                                int count = 0;
                                try
                                {
                                    // A read failure ends this entry with an error.
                                    count = entry.stream.Read(chunk, 0, chunk.Length);
                                } catch (System.Exception readError) {
                                    throw new ProtocolException(readError);
                                }

                                // The end of the stream before totalBytes is reached ends this entry with an
                                // error; an empty file is finished below.
                                if (count < 0) {
                                    if (this.transferredBytes < this.totalBytes) {
                                        throw new ProtocolException(new System.IO.EndOfStreamException());
                                    }
                                    count = 0;
                                }

                                // Writes the chunk to the channel and flushes it at once.
                                this.Write(chunk, 0, count);
                                base.session.FlushOutput(0);

                                // break busyPolling for performance
                                this.transferredBytes += count;
                                // Pumps incoming packets whenever the running total is a multiple
                                // of 262144, which with full 1024-byte chunks is every 256 chunks.
                                // A total of 0 also passes the test.
                                if (this.transferredBytes % 262144 == 0) {
                                    base.session.ProcessPackets();
                                }

                                // calc progress
                                byte[] sent = ByteConverter.CopyRange(chunk, 0, count);
                                // Percent is sent against the declared size: 512 of 2048 bytes
                                // gives 25, and a size of 0 gives -1 instead of dividing by zero.
                                int percent = (this.totalBytes != 0) ? (int)(((double)this.transferredBytes / (double)this.totalBytes) * 100) : -1;
                                base.session.ForwardChannelData(base.requestId, 0, entry.requestType, entry.channelName, entry.channelType, this.transferredBytes, percent, sent);

                                // check end of the block
                                if (this.transferredBytes < this.totalBytes) {
                                    break;
                                }

                                base.session.ReportTransferProgress(base.requestId, 0, entry.requestType, entry.channelName, entry.channelType);

                                // The zero byte marks the end of the body, and the reply line is
                                // read so the next header does not see it.
                                this.Send(ScpCommand.scpAck);
                                this.ReadLine(false);
                            
                                base.step = 5;
                                break;

                            default:
                                break;
                        }
                    } while (nextStage);

                }
                catch (System.Exception e)
                {
                    // Any failure is stored as lastError, reported, and sent to finalization,
                    // which drops the entry.
                    if (e is ProtocolException)
                        this.lastError = (ProtocolException)e;
                    else
                        this.lastError = new ProtocolException(e);

                    base.session.ReportStatus(base.requestId, this.lastError.GetCode(), this.lastError.GetMessage());

                    // SCPENDT
                    base.step = 5;
                } // finalization


                if (base.step == 5) 
                {
                    // Closes the entry's stream only when isSecure is set, which QueueFile always
                    // does and a supplied stream does only under the session's auto-close setting.
                    if (entry.isSecure) {
                        try {
                            entry.stream.Close();
                        } catch (System.IO.IOException) {}
                    }

                    // Removes the finished entry. After the last one the channel is closed and
                    // packets are pumped until the close completes, so the final block below runs.
                    this.uploadQueue.RemoveAt(0);
                    if (this.uploadQueue.Count == 0) {

                        this.CloseChannel();
                        while (!this.IsChannelClosed()) {

                            base.session.ProcessPackets();
                        }
                    }

                    // The next entry starts again at step 0.
                    base.step = 0;
                } // end of finalization


            } while (!base.isBlocking);

            bool blocking = base.isBlocking;
            ProtocolException error = this.lastError;

            // The queue is cleared only once the channel has closed, so a later call after
            // completion rebuilds it from scratch.
            if (this.IsChannelClosed()) { 
                base.transferMode = 0;
                this.uploadQueue = null;

                if (blocking) {
                    int code = (error != null) ? error.GetCode() : 0;
                    string message = (error != null) ? error.GetMessage() : "";
                    // In blocking mode the result is reported through NotifyFailed in every case:
                    // code 0 and an empty message when no error occurred, otherwise the stored
                    // error.
                    base.session.NotifyFailed(base.requestId, code, message, this.localFilePath, this.fileName, this.baseDirectory);
                }

                this.Release();
            }

            // In non-blocking mode a stored error is thrown after cleanup.
            if (!blocking && error != null) {
                throw error;  //  already cached exception.
            }

            string result = base.requestId;
            return result;

        }


        /////////////////////////////////////////////////
        //
        // QueueDirectory(string, string, string)
        //
        // queue the matching files of a local directory

        private void QueueDirectory(string pattern, string localDirectory, string remoteDirectory) {
            
            // An empty directory means the current directory.
            if (localDirectory.Equals("")) {
                localDirectory = ".";
            }

            FilePath directory = null;
            try {
                // An IOException while resolving the directory is reported as code 303, and
                // nothing from it is queued.
                directory = new FilePath(localDirectory).GetAbsoluteFile();
            } catch (System.IO.IOException e) {
                string message = "Cannot open LocalFile: " + ProtocolException.Describe(e);	
                base.session.ReportStatus(base.requestId, 303, message);
                return;
            }

            // A null listing queues nothing and reports nothing.
            string[] list = directory.List();
            if (list != null) {

                // get files into a queue
                for (int i = 0; i < list.Length; i++) {
                    string name = list[i];

                    // Local and remote child paths are built side by side, each with its own
                    // separator.
                    string localPath = AppendSeparator(localDirectory, separatorChar) + name;
                    string remotePath = AppendSeparator(remoteDirectory, '/') + name;

                    try {
                        FilePath child = new FilePath(localPath);

                        if (child.IsDirectory()) {
                            // A subdirectory is added only when recursive is set. An opening
                            // marker, then every entry found inside it, then a closing marker are
                            // added in that order, so the D and E lines sent later wrap their
                            // contents.
                            if (recursive) {
                                ChannelOptions item = new ChannelOptions();
                                item.requestType = localPath;
                                item.channelName = remotePath;
                                item.description = name;
                                item.isEnabled = true;
                                this.uploadQueue.Add(item);

                                this.QueueDirectory(pattern, localPath, remotePath);

                                item = new ChannelOptions();
                                item.requestType = localPath;
                                item.channelName = remotePath;
                                item.description = name;
                                item.isEnabled = false;
                                this.uploadQueue.Add(item);
                            }
                        } else {
                            // The pattern is applied only to file names, never to directories. The
                            // third argument is true when the local separator is not '/'.
                            if (PathUtil.MatchesPattern(name, pattern, ('/' != separatorChar))) {
                                this.QueueFile(localPath, remotePath);
                            }
                        }
                    } catch (ProtocolException e) {
                        // A disconnect (code 1001) stops the whole scan; any other protocol error
                        // is reported and the scan moves on to the next name.
                        if (e.GetCode() == 1001) {
                            throw e;
                        }
                        base.session.ReportStatus(base.requestId, e.GetCode(), e.GetMessage());
                    }
                }
            }

        }


        /////////////////////////////////////////////////
        //
        // QueueFile(string, string)
        //
        // queue a single local file

        private void QueueFile(string localFile, string remoteFile) {

            FilePath file = new FilePath(localFile);
            // A missing file is reported as code 305 and skipped rather than failing the transfer.
            if (!file.Exists())
            {
                base.session.ReportStatus(base.requestId, 305, "Could not open file \"" + localFile + "\".");
            }
            else
            {
                DataStream stream = null;
                try {
                    // The reader is opened now, while queueing, and stays open until this entry's
                    // finalization closes it.
                    stream = new FileReader(localFile);
                } catch (System.IO.IOException e) {
                    string message = "Cannot open LocalFile: " + ProtocolException.Describe(e);
                    base.session.ReportStatus(base.requestId, 303, message);
                    return;
                }

                // requestType holds the local path, channelName the remote file name, channelType
                // the remote directory and bytesReceived the size; the description stays unset,
                // which marks the entry as a file.
                ChannelOptions entry = new ChannelOptions();
                entry.stream = stream;
                entry.requestType = localFile;
                entry.channelName = GetFileNameOnly(remoteFile);
                entry.channelType = GetDirectoryName(remoteFile);
                entry.bytesReceived = file.GetLength();
                entry.isSecure = true;
                this.uploadQueue.Add(entry);
            }
        }


        /////////////////////////////////////////////////
        //
        // SendError(string)
        //
        // send an error message to the server

        private void SendError(string message) {
            // Frames the message as the status byte 1, the text and a line feed, the same form
            // that ReadLine turns into code 1104 when received.
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.AppendByte(1);
            buffer.AppendString(message);
            buffer.Append(NewLine2.LineFeed);
            this.Send(buffer.ToArray());
        }

 
        /////////////////////////////////////////////////
        //
        // ReadLine(bool)
        //
        // read a response line from the server
                
        private string ReadLine(bool once) {
            // Stays empty for an acknowledgement byte or when the channel closes before a line
            // arrives, and callers treat that as success.
            string line = "";

            // With once set, the body runs exactly one pass even on a closed channel. Otherwise it
            // waits as long as the channel is open.
            while (!this.IsChannelClosed() || once) {

            // Pumping packets and reading the buffer happen under syncRoot, so ReceiveData cannot
            // change receiveBuffer in between.
            lock (base.syncRoot) { 
                base.session.ProcessPackets();
            
                if (this.receiveBuffer.GetLength() > 0) {
                    int index = -1;

                    // A zero byte is an acknowledgement: it is removed and the method returns an
                    // empty line.
                    if (this.receiveBuffer.ByteAt(0) == 0) {
                        this.receiveBuffer.Remove(0, 1);
                        break;

                    } else if ((this.receiveBuffer.ByteAt(0) == 1 || this.receiveBuffer.ByteAt(0) == 2)) {
                        
                        // A status line is only handled once its line feed has arrived; until then
                        // the bytes stay buffered and the loop waits.
                        index = this.receiveBuffer.IndexOf(NewLine2.LineFeed);
                        if (index > 0)
                        { 
                            String message = ByteConverter.GetString(this.receiveBuffer.GetRange(1, index));

                            // Status byte 1 maps to code 1104 and 2 to 1103. The whole line is
                            // removed before the throw, so the next read starts clean.
                            int code = ((this.receiveBuffer.ByteAt(0) == 1) ? 1104 : 1103);
                            this.receiveBuffer.Remove(0, index + 1);

                            throw new ProtocolException(code, message);
                        }
                    } else {
                        // Any other first byte starts a text line such as a header, which is
                        // returned without its line feed once complete.
                        index = this.receiveBuffer.IndexOf(NewLine2.LineFeed);
                        if (index > 0)
                        { 
                            line = ByteConverter.GetString(this.receiveBuffer.GetRange(0, index));
                            this.receiveBuffer.Remove(0, index + 1);
                            break;
                        } 
                    }
                }
            } // realse lock
            
                // A single pass returns whatever was found, often an empty string.
                if (once) {
                    String result = line;
                    return result;
                }

                // not available yet
                if (base.session != null && !base.session.IsConnected()) {
                    throw new ProtocolException(1001, "Encountered error while waiting for packet: server disconnected.");	
                }

            }

            String value = line;
            return value;
        }


        /////////////////////////////////////////////////
        //
        // CheckResponse()
        //
        // checks the return code
        // 
        private void CheckResponse() {
            
            // Unlike ReadLine, it only looks at data already buffered and never pumps packets or
            // waits.
            if (this.receiveBuffer.GetLength() > 0) {
                int index = -1;

                // An acknowledgement byte is consumed silently.
                if (this.receiveBuffer.ByteAt(0) == 0) {
                    this.receiveBuffer.Remove(0, 1);
                } else if ((this.receiveBuffer.ByteAt(0) == 1 || this.receiveBuffer.ByteAt(0) == 2)) {
                    
                    index = this.receiveBuffer.IndexOf(NewLine2.LineFeed);
                    if (index > 0)
                    { 
                        String message = ByteConverter.GetString(this.receiveBuffer.GetRange(1, index));

                        int code = ((this.receiveBuffer.ByteAt(0) == 1) ? 1104 : 1103);
                        this.receiveBuffer.Remove(0, index + 1);

                        throw new ProtocolException(code, message);
                    }
                } else {
                    // A complete text line is dropped unread; a partial one stays buffered.
                    index = this.receiveBuffer.IndexOf(NewLine2.LineFeed);
                    if (index > 0)
                    { 
                        this.receiveBuffer.Remove(0, index + 1);
                    } 
                }
            }
        }


        /////////////////////////////////////////////////
        //
        // UpdateFileTime(String, bool)
        //
        // read or modify file time attribute
        // bool readTime : whether to read the timestamp instead of setting it

        private void UpdateFileTime(String path, bool readTime) {
            
                // With readTime set, both times are reset and then, only under preserveTimes,
                // filled from the file's last-modified time or the current clock, in whole seconds
                // obtained by dividing by 1000.
                if (readTime) {
                    this.modifiedTime = this.accessTime = 0;
                    if (this.preserveTimes) {
                        if (new FilePath(path).Exists()) {
                            FilePath file = new FilePath(path);
                            this.modifiedTime = (int)(file.GetLastModified() / 1000);
                            accessTime = modifiedTime;
                        }
                        else{
                            this.modifiedTime = (int)(new DateClock().GetTime() / 1000);
                            accessTime = modifiedTime;
                        }
                    }     
                }
                else {
                    try {
                        if (this.preserveTimes) {
                            // Writing back turns the stored seconds into milliseconds; any failure
                            // is reported as code 1105 and does not end the transfer.
                            long time = this.modifiedTime * 1000L;
                            new FilePath(path).SetLastModified(time);
                        }
                    } catch (System.Exception) {
                        base.session.ReportStatus(base.requestId, 1105, "Failed to set the file time.(file:" + path + ")");
                    }
                }
        }


        /////////////////////////////////////////////////
        //
        // ReceiveData(PacketBuffer)
        //
        // called from pipeline

        public override void ReceiveData(PacketBuffer buffer) 
        {
            byte[] data = buffer.GetBytes();
            // Body bytes are taken only during a download while receivingData is set; everything
            // else is appended to receiveBuffer.
            if (base.transferMode == 1 && this.receivingData) 
            { 
                int count = 0;
                try {
                    // Takes no more than the bytes still expected. For example, with totalBytes
                    // 1000, 900 already received and a 300-byte packet, 100 bytes are written, the
                    // total reaches 1000, and the rest of that packet is neither written nor
                    // buffered.
                    count = Convert.ToInt32(Math.Min((this.totalBytes - this.transferredBytes), data.Length));
                    this.transferredBytes += count;

                    // outputStream may be cleared by finalization, so it is checked and used under
                    // syncRoot; if it is null the bytes are still counted.
                    lock (base.syncRoot) {
                        if (this.outputStream != null) {
                            this.outputStream.Write(data, 0, count);
                        }
                    }

                    data = ByteConverter.CopyRange(data, 0, count);

                    // The same percentage rule as upload: received over declared size times 100,
                    // or -1 when the size is 0.
                    int percent = (this.totalBytes != 0) ? (int)(((double)this.transferredBytes / (double)this.totalBytes) * 100) : -1;
                    base.session.ForwardChannelData(base.requestId, 1, this.currentLocalPath, this.currentFileName, this.currentRemotePath, this.transferredBytes, percent, data);

                    // Reaching the declared size ends the body, which lets step 4 of RunDownload
                    // move on.
                    if (this.transferredBytes >= this.totalBytes) {
                        this.receivingData = false;
                    }
                } catch (System.IO.IOException e) {
                    // A write failure is reported as code 304 and stored as lastError, and
                    // clearing receivingData makes RunDownload's loop stop and close the channel.
                    string message = "Cannot write LocalFile: " + ProtocolException.Describe(e);
                    base.session.ReportStatus(base.requestId, 304, message);
                    this.lastError = new ProtocolException(304, message);
                    this.receivingData = false;
                }              
            }else{
                if (data.Length > 0) {    
                    this.receiveBuffer.Append(data);
                }
            }

        }


        /////////////////////////////////////////////////
        //
        // FormatTime(int)
        //
        // convert int to time string

        private String FormatTime(int seconds) 
        {
            // Treats the value as seconds and multiplies it to milliseconds before formatting as
            // month/day/year with 24-hour time.
            String result = new DateClock(seconds * 1000L).Format("MM/dd/yyyy HH:mm:ss");
            return result;
        }


        /////////////////////////////////////////////////
        //
        // BuildPath(string, ObjectList, char)
        //
        //convert relative path to absolute path

        private static string BuildPath(string path, ObjectList segments, char separator) {

            // Every segment is followed by the separator. For example, "/home/u" with segments x
            // and y and '/' gives "/home/u/x/y/", and an empty base gives "x/y/".
            path = AppendSeparator(path, separator);
            for (int index = 0; index < segments.Count; index++) {
                path = path + (string)segments[index] + separator;
            }

            string result = path;
            return result;
        }


        /////////////////////////////////////////////////
        //
        // AppendSeparator(string, char)
        //
        // append a separator unless the path already ends with one
        private static string AppendSeparator(string path, char separator) {

            // An empty or null path gives an empty string, so a joined path never starts with a
            // bare separator.
            if (ByteConverter.IsNullOrEmpty(path)) {
                string empty = "";
                return empty;
            }

            char last = path[path.Length - 1];
            // Either the local separator or '/' counts as a trailing separator; only the given one
            // is appended. For example, "dir" with '/' becomes "dir/".
            if (last != separatorChar && last != '/') {
                path = path + separator;
            }
            string result = path;
            
            return result;
        }


        /////////////////////////////////////////////////
        //
        // QuoteArgument(string)
        //
        // convert command
        
        private static string QuoteArgument(string argument) {

            if (ByteConverter.IsNullOrEmpty(argument)) {
                String empty = argument;
                return empty;
            }

            // An argument already wrapped in double quotes is left as it is.
            if (argument[0] == '"' && argument[argument.Length - 1] == '"') {
                String quoted = argument;
                return quoted;
            }

            // A space or backslash triggers quoting; for example, "my file" becomes "\"my file\"".
            // Other characters are passed through unchanged.
            if (argument.IndexOf(' ') >= 0 || argument.IndexOf('\\') >= 0) {
                String result = "\"" + argument + "\"";
                return result;
            }

            String plain = argument;
            return plain;
        }


        /////////////////////////////////////////////////
        //
        // IsPlainEntryName(string)
        //
        // check that a received name is a single path component

        private static bool IsPlainEntryName(string name) {
            // Rejects empty names, "." and "..", and any name holding '/', '\\' or the local
            // separator.
            if (ByteConverter.IsNullOrEmpty(name) || name == "." || name == "..") {
                return false;
            }
            return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(separatorChar) < 0;
        }


        /////////////////////////////////////////////////
        //
        // HasWildcards(string)
        //
        // check wild card characters

        private static bool HasWildcards(string path) {
            for (int i = 0; i < path.Length; i++) {
                char c = path[i];
                // '?', '*' and '<' count as wildcards; both download mode selection and upload
                // queueing test for them.
                if (c == '?' || c == '*' || c== '<') {
                    bool found = true;
                    return found;
                }
            }
            
            bool none = false;
            return none;
        }


        /////////////////////////////////////////////////
        //
        // LastSeparatorIndex(string)
        //
        // get index of the delimiter which separates the filename

        private static int LastSeparatorIndex(string path) {

            // Takes whichever of '\\' and '/' appears later, so mixed-separator paths split at
            // their last separator of either kind.
            int backslash = path.LastIndexOf('\\');
            int slash = path.LastIndexOf('/');
            if (backslash > slash) 
                slash = backslash;

            int result = slash;
            return result;
        }


        /////////////////////////////////////////////////
        //
        // GetDirectoryName(string)
        //
        // get directory part

        private static string GetDirectoryName(string path) {

            int index = LastSeparatorIndex(path);
            // A separator at position 0 gives the root itself: "/a" yields "/".
            if (index == 0) {
                string root = ByteConverter.Substring(path, 0, 1);
                return root;
            }

            // A path with no separator has an empty directory part.
            if (index == -1) {
                string empty = "";
                return empty;
            }

            // A separator right after a drive colon is kept: "C:\\x" yields "C:\\", so the result
            // still names the drive root.
            if (index > 1 && path[index-1] == ':')
            {
                // "C:\\" or "/"
                string drive = ByteConverter.Substring(path, 0, (index+1));
                return drive;
            }

            // Otherwise everything before the last separator is returned: "a/b/c" gives "a/b".
            string result = ByteConverter.Substring(path, 0, index);
            return result;

        }


        /////////////////////////////////////////////////
        //
        // GetFileNameOnly(string)
        //
        // get filename

        private static string GetFileNameOnly(string path) {

            // Returns the text after the last separator, for example "c.txt" from "a/b/c.txt", or
            // the whole path when it has none.
            int index = LastSeparatorIndex(path);
            if (index == -1) {
                string whole = path;
                return whole;
            }

            string result = ByteConverter.Substring(path, index + 1);
            return result;
        }
    } // class ScpCommand



    /////////////////////////////////////////////////
    //
    // PendingCommand
    //

    internal sealed class PendingCommand : PacketBase
    {
        /// <summary>
        /// Holds a path, an ActionBase reference and a depth counter; the shown code sets Depth
        /// only through its initializer.
        /// </summary>
        public String Path = "";
        public ActionBase Session = null;
        public int Depth = 0;


        /////////////////////////////////////////////////
        //
        // PendingCommand(string, ActionBase)
        //
        // constructor

        public PendingCommand(String path, ActionBase session) {
            this.Path = path;
            this.Session = session;
        
        }

        /////////////////////////////////////////////////
        //
        // Clone()
        //
        // 

        public override object Clone()
        {
            // The copy is built through the constructor from Path and Session only, so its Depth
            // is the default 0 and Session is the same reference.
            PendingCommand copy = new PendingCommand(Path, Session);
            object result = copy;
            
            return result;
        }
    }


    /// <summary>
    /// Pairs a path string with a flag saying whether it is a folder; both start as an empty string
    /// and false and are read and changed only through the accessor methods.
    /// </summary>
    internal sealed class PathEntry
    {
        private string path = "";
        private bool folder = false;

        public PathEntry() {}
        public PathEntry(string path, bool folder) {
            this.path = path;
            this.folder = folder;
        }

        public string GetPath() {
            string value = path;
            return value;
        }
        public void SetPath(string value) {
            path = value;
        }
        public bool IsFolder() {
            bool value = folder;
            return value;
        }
        public void SetFolder(bool value) {
            folder = value;
        }

    } // end of class PathEntry
}
