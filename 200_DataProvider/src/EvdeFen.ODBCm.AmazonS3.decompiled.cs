/*
 * Runs SCP file transfers over an SSH exec channel and defines two small value holders.
 * ScpFileTransfer is configured through its setters, then BuildCommand composes the scp -f
 * (download) or -t (upload) command that Attach starts on the session. Download and Upload then
 * drive the SCP exchange as step machines kept in errorCount, while pendingCode records which one
 * is active so OnClosed can call it again. Incoming channel bytes arrive in OnData, which writes
 * file data to the output stream while a file body is expected and otherwise queues them in
 * responseBuffer for ReadResponse and DrainResponses to parse. Progress, per-item results and
 * errors are passed to methods such as OnFileData, OnNameEntry and ReportStatus on base.d; with
 * connected false the final error is thrown to the caller instead.
 */
using System;
using System.IO;
using System.Threading;

namespace DataProvider
{
    /// <summary>
    /// Settings and the state of the file in flight live in the fields at the end of the class;
    /// Download and Upload both use errorCount as the current step of their step machines, not as a
    /// count of errors.
    /// </summary>
    internal sealed class ScpFileTransfer : SessionChannel
    {
        public ScpFileTransfer(string name) : base(name)
        {
        }
        /// <summary>
        /// Recursive mode adds r to the scp options in BuildCommand and, on upload, makes
        /// CollectDirectoryFiles queue subdirectories instead of skipping them.
        /// </summary>
        public void SetRecursive(bool value)
        {
            recursive = value;
        }
        /// <summary>
        /// reportErrors only matters for multi-file downloads: with it set, a 1104 reply is
        /// reported and the download goes on with the next entry.
        /// </summary>
        public void SetReportErrors(bool value)
        {
            this.reportErrors = value;
        }
        public void SetPreserveTimes(bool value)
        {
            this.preserveTimes = value;
        }
        /// <summary>
        /// Upload reads this as waitCycles / 20 calls to base.d.fy after each C header: the default
        /// 20 gives one call, 100 gives five, and anything below 20 gives none.
        /// </summary>
        public void SetWaitCycles(int value)
        {
            this.waitCycles = value;
        }
        /// <summary>
        /// Sets directoryPermissions, the mode sent in D lines for uploaded directories; the mode
        /// in C lines for files comes from filePermissions.
        /// </summary>
        public void SetUploadPermissions(string value)
        {
            this.directoryPermissions = value;
        }
        /// <summary>
        /// Returns the recursive flag.
        /// </summary>
        public bool GetCommand()
        {
            bool value = recursive;
            return value;
        }
        public bool GetReportErrors()
        {
            bool value = this.reportErrors;
            return value;
        }
        /// <summary>
        /// Returns the preserveTimes flag.
        /// </summary>
        public bool GetIsDirectory()
        {
            bool value = this.preserveTimes;
            return value;
        }
        /// <summary>
        /// Returns waitCycles.
        /// </summary>
        public int GetPendingBytes()
        {
            int value = this.waitCycles;
            return value;
        }
        /// <summary>
        /// Holds what BuildCommand last composed; Attach logs and executes this text.
        /// </summary>
        public string Command()
        {
            string value = this.command;
            return value;
        }
        /// <summary>
        /// Formats modifiedTime, which holds seconds since the Unix epoch as the T-line parser and
        /// SyncFileTime store it.
        /// </summary>
        public string ModifiedTimeText()
        {
            string value = FormatUnixTime(this.modifiedTime);
            return value;
        }
        public string AccessTimeText()
        {
            string value = FormatUnixTime(this.accessTime);
            return value;
        }
        /// <summary>
        /// Returns remotePath, the remote directory that BuildCommand, Download and Upload join
        /// with remoteFileName.
        /// </summary>
        public string HasBufferedData()
        {
            string value = this.remotePath;
            return value;
        }
        public string GetRemoteFileName()
        {
            string value = this.remoteFileName;
            return value;
        }
        public string GetLocalPath()
        {
            string value = this.localPath;
            return value;
        }
        /// <summary>
        /// Returns directoryPermissions; after a download it holds the mode of the most recent D
        /// line received.
        /// </summary>
        public string HasDelimiter()
        {
            string value = this.directoryPermissions;
            return value;
        }
        /// <summary>
        /// When set, Download writes every received file into this stream instead of opening local
        /// files, and closes it at the end only if base.d.fL() returns true.
        /// </summary>
        public StreamWrapper GetDownloadStream()
        {
            StreamWrapper value = this.downloadStream;
            return value;
        }
        /// <summary>
        /// When set, Upload sends this single stream instead of reading localPath.
        /// </summary>
        public StreamWrapper GetUploadStream()
        {
            StreamWrapper value = this.uploadStream;
            return value;
        }
        /// <summary>
        /// In SCP, -f puts the remote side in source mode for a download and -t in sink mode for an
        /// upload; p asks it to keep times and r to recurse. For a download with preserveTimes set
        /// and recursive clear, the options are -fp followed by a space.
        /// </summary>
        public void BuildCommand(bool download)
        {
            string target = EnsureTrailingSeparator(this.remotePath, '/') + this.remoteFileName;
            string options = (download ? "-f" : "-t") + (this.preserveTimes ? "p" : "") + (recursive ? "r " : " ");
            // The full remote path is kept for downloads, stream uploads and a local path with no
            // wildcards for which FileHandle.rd() is false; otherwise the target is cut to its
            // directory part with a trailing '/', matching Upload, which also cuts remoteTarget in
            // its fromDirectory case.
            bool keepTarget = download || this.uploadStream != null || !HasWildcards(this.localPath) && !new FileHandle(this.localPath).rd();
            if (!keepTarget)
            {
                target = EnsureTrailingSeparator(GetDirectoryPart(target), '/');
            }
            // QuoteIfNeeded wraps a target holding a space or backslash in double quotes, so a
            // path like my dir/x is passed as one quoted argument.
            this.command = "scp " + options + QuoteIfNeeded(target);
        }
        /// <summary>
        /// Restores the settings and per-file fields declared below to their defaults and gives the
        /// channel a fresh responseBuffer and directoryStack; pendingCode, errorCount, lastError
        /// and uploadQueue are not touched here.
        /// </summary>
        public override void OnOpened()
        {
            this.overwrite = false;
            recursive = false;
            this.reportErrors = true;
            this.preserveTimes = false;
            this.ownsOutputStream = false;
            this.receivingData = false;
            // The default of 20 makes Upload call base.d.fy once after each C header.
            this.waitCycles = 20;
            this.modifiedTime = 0;
            this.accessTime = 0;
            this.expectedSize = -1L;
            this.transferredBytes = 0L;
            this.command = "";
            this.remotePath = "";
            this.remoteFileName = "";
            this.localPath = "";
            this.currentLocalFile = "";
            this.currentFileName = "";
            this.currentRemoteDir = "";
            this.lastResponse = "";
            // Defaults for the modes sent in C and D lines on upload; a download overwrites them
            // with the mode of each received header.
            this.filePermissions = "0600";
            this.directoryPermissions = "0700";
            this.downloadStream = null;
            this.uploadStream = null;
            this.outputStream = null;
            this.responseBuffer = new ByteBuffer();
            this.directoryStack = new ItemList();
        }
        /// <summary>
        /// Copies configuration and the stream references from another ScpFileTransfer, which must
        /// be of this type or the cast throws InvalidCastException. Per-file progress, times,
        /// buffers and the upload queue are not copied, and both channels end up holding the same
        /// StreamWrapper objects.
        /// </summary>
        public override void OnPeerChannel(SessionChannel other)
        {
            this.overwrite = ((ScpFileTransfer)other).overwrite;
            recursive = ((ScpFileTransfer)other).recursive;
            this.reportErrors = ((ScpFileTransfer)other).reportErrors;
            this.preserveTimes = ((ScpFileTransfer)other).preserveTimes;
            this.waitCycles = ((ScpFileTransfer)other).waitCycles;
            this.command = ((ScpFileTransfer)other).command;
            this.remotePath = ((ScpFileTransfer)other).remotePath;
            this.remoteFileName = ((ScpFileTransfer)other).remoteFileName;
            this.localPath = ((ScpFileTransfer)other).localPath;
            this.directoryPermissions = ((ScpFileTransfer)other).directoryPermissions;
            this.filePermissions = ((ScpFileTransfer)other).filePermissions;
            this.downloadStream = ((ScpFileTransfer)other).downloadStream;
            this.uploadStream = ((ScpFileTransfer)other).uploadStream;
            this.outputStream = ((ScpFileTransfer)other).outputStream;
        }
        /// <summary>
        /// Called back to resume an active transfer: pendingCode 1 is a download and 2 is an
        /// upload.
        /// </summary>
        public override void OnClosed()
        {
            // With connected false, or pendingCode other than 1 or 2, the call does nothing.
            bool skip = !this.connected;
            if (!skip)
            {
                skip = !(this.pendingCode == 1);
                if (!skip)
                {
                    this.Download();
                }
                else
                {
                    skip = !(this.pendingCode == 2);
                    if (!skip)
                    {
                        this.Upload();
                    }
                }
            }
        }
        /// <summary>
        /// Must come after BuildCommand, because the exec request carries whatever Command()
        /// returns at this point.
        /// </summary>
        public override void Attach(SshSession session)
        {
            base.Attach(session);
            base.d.OnDebugOutput("SCP command: " + Command());
            session.StartChannelService(this, "exec", Command());
        }

        /// <summary>
        /// Runs the receiving side of SCP as a step machine in errorCount: 0 resets per-file state,
        /// 1 reads a control line, 2 interprets it (T, E, D or C), 3 opens the output, 4 waits for
        /// the file body that OnData writes, and 5 closes the output and applies the file time.
        /// With connected set the loop runs until the channel ends; with connected false each call
        /// makes one pass, and a later call continues from the saved step because pendingCode is no
        /// longer 0.
        /// </summary>
        public string Download()
        {
            string remoteSource = EnsureTrailingSeparator(this.remotePath, '/') + this.remoteFileName;
            // toDirectory marks a transfer that may deliver several files: received files then go
            // below localPath, and per-file failures are reported and skipped instead of ending
            // the transfer (for a 1104 reply only when reportErrors is also set).
            bool toDirectory = recursive || HasWildcards(remoteSource);
            // First call only: pendingCode 0 means no download is under way, so the stack is
            // cleared, a new Label is taken when connected, and a zero byte is sent, which in SCP
            // tells the remote source to start.
            if (this.pendingCode == 0)
            {
                this.directoryStack.Clear();
                this.pendingCode = 1;
                this.lastError = null;
                if (this.connected)
                {
                    base.Label = base.d.NextChannelKey();
                }
                Send(ackPacket);
            }
            do
            {
                // The loop stops when base.d is present and base.d.Sb() is false, when EOF has
                // been sent, or when GetSocketTimeout returns true; errorCount keeps the step so a
                // later call resumes there.
                if (!((base.d == null || base.d.Sb()) && !this.IsEofSent() && !base.d.GetSocketTimeout()))
                {
                    break;
                }
                // After a failure the channel is closed and base.d.fy is called until IsEofSent is
                // true, so no further headers are processed.
                if (this.lastError != null)
                {
                    this.SendClose();
                    while (!this.IsEofSent())
                    {
                        base.d.fy();
                    }
                    break;
                }
                try
                {
                    // Step 0 only resets per-file fields; ResetCurrentFile sets errorCount to 1,
                    // so the next pass of the loop reads a line.
                    if (this.errorCount == 0)
                    {
                        ResetCurrentFile();
                    }
                    else
                    {
                        if (this.errorCount == 1)
                        {
                            try
                            {
                                // ReadResponse(false) waits for a complete line. A 1104 reply (a
                                // leading 1 byte, the SCP warning) is reported and skipped during
                                // multi-file downloads when reportErrors is set; every other error
                                // is raised again as a new ArchiveException with the same code and
                                // text.
                                this.lastResponse = ReadResponse(false);
                            }
                            catch (ArchiveException ex)
                            {
                                if (this.reportErrors && toDirectory && ex.U() == 1104)
                                {
                                    if (base.d != null)
                                    {
                                        base.d.ReportStatus(base.Label, ex.U(), ex.A());
                                    }
                                }
                                else
                                {
                                    throw new ArchiveException(ex.U(), ex.A());
                                }
                            }
                            // When StringHelper.yC(lastResponse) is false, the line moves on to
                            // step 2 unless EOF has already been sent, in which case only one more
                            // ReadResponse(true) pass runs; otherwise errorCount stays 1 and the
                            // next pass reads again.
                            if (!StringHelper.yC(this.lastResponse))
                            {
                                if (this.IsEofSent())
                                {
                                    try
                                    {
                                        ReadResponse(true);
                                    }
                                    catch (ArchiveException ex)
                                    {
                                        if (this.reportErrors && toDirectory && ex.U() == 1104)
                                        {
                                            base.d.ReportStatus(base.Label, ex.U(), ex.A());
                                        }
                                        else
                                        {
                                            throw new ArchiveException(ex.U(), ex.A());
                                        }
                                    }
                                }
                                else
                                {
                                    this.errorCount = 2;
                                }
                            }
                        }
                        if (this.errorCount == 2)
                        {
                            // A T line carries the modification and access times in seconds for
                            // the file that follows. Parsed values are taken in order: if the
                            // tokens are 100, 0, 200 and 0, modifiedTime becomes 100, the 0 leaves
                            // accessTime at 0 so 200 becomes accessTime, and the last 0 reaches
                            // the break. Tokens that fail int.Parse are skipped.
                            if (this.lastResponse.StartsWith("T", StringComparison.Ordinal))
                            {
                                PathSegment tokens = new PathSegment(StringHelper.ss(this.lastResponse, 1), " ", false);
                                this.modifiedTime = 0;
                                this.accessTime = 0;
                                while (tokens.p())
                                {
                                    string token = tokens.g();
                                    if (token.Trim().Length == 0)
                                    {
                                        continue;
                                    }
                                    try
                                    {
                                        if (this.modifiedTime == 0)
                                        {
                                            this.modifiedTime = int.Parse(token);
                                        }
                                        else if (this.accessTime == 0)
                                        {
                                            this.accessTime = int.Parse(token);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // The T line is acknowledged with a zero byte, and errorCount
                                // returns to 1 to read the following C or D line.
                                Send(ackPacket);
                                ResetCurrentFile();
                            }
                            else if (this.lastResponse.StartsWith("E", StringComparison.Ordinal))
                            {
                                // An E line ends the current directory: the paths are computed
                                // while its name is still on directoryStack, so OnNameEntry
                                // reports that directory, and only then is the name popped.
                                this.currentRemoteDir = JoinPath(GetDirectoryPart(remoteSource), this.directoryStack, '/');
                                this.currentLocalFile = JoinPath(this.localPath, this.directoryStack, localSeparator);
                                base.d.OnNameEntry(base.Label, 1, this.currentLocalFile, "", this.currentRemoteDir);
                                this.directoryStack.RemoveAt(this.directoryStack.Count - 1);
                                Send(ackPacket);
                                ResetCurrentFile();
                            }
                            else
                            {
                                // C and D lines have the SCP form letter, mode, size and name, as
                                // in C0644 5 a.txt; the two IndexOf(' ') calls locate the spaces
                                // before the size and before the name, and Oq is given radix 10
                                // for the size.
                                string header = this.lastResponse.Trim();
                                int space = header.IndexOf(' ');
                                string mode = StringHelper.yN(header, 1, space);
                                header = StringHelper.ss(header, space + 1);
                                space = header.IndexOf(' ');
                                long size = StringHelper.Oq(StringHelper.yN(header, 0, space), 10);
                                string name = StringHelper.ss(header, space + 1);
                                // Names from C and D lines must pass IsPlainEntryName before any
                                // local path is built, so values such as .., . or a/b end the
                                // download with protocol error 1103.
                                if ((this.lastResponse.StartsWith("D", StringComparison.Ordinal) || this.lastResponse.StartsWith("C", StringComparison.Ordinal)) && !IsPlainEntryName(name))
                                {
                                    throw new ArchiveException(1103, "SCP protocol error. Invalid entry name: " + name);
                                }
                                // A D line opens a remote directory: its name is pushed onto
                                // directoryStack, the local directory path is built from localPath
                                // plus the stack, FileHandle.rj() is called on it, and the line is
                                // acknowledged so the source goes on to send the directory's
                                // contents.
                                if (this.lastResponse.StartsWith("D", StringComparison.Ordinal))
                                {
                                    this.directoryStack.Add(name);
                                    this.currentRemoteDir = JoinPath(GetDirectoryPart(remoteSource), this.directoryStack, '/');
                                    this.currentLocalFile = JoinPath(this.localPath, this.directoryStack, localSeparator);
                                    this.directoryPermissions = mode;
                                    base.d.OnFileNames(base.Label, 1, this.currentLocalFile, "", this.currentRemoteDir, new string[1]
                                    {
                                        mode
                                    });
                                    FileHandle directory = new FileHandle(this.currentLocalFile);
                                    directory.rj();
                                    Send(ackPacket);
                                    ResetCurrentFile();
                                }
                                else if (this.lastResponse.StartsWith("C", StringComparison.Ordinal))
                                {
                                    this.currentRemoteDir = JoinPath(GetDirectoryPart(remoteSource), this.directoryStack, '/');
                                    this.currentFileName = name;
                                    // Outside toDirectory mode the file goes to localPath itself,
                                    // unless FileHandle.rd() is true for it; then, as in
                                    // toDirectory mode, the name is appended: for localPath out,
                                    // stack a then b, name f.txt and '/' as localSeparator,
                                    // currentLocalFile becomes out/a/b/f.txt.
                                    bool localIsDirectory = false;
                                    if (!toDirectory)
                                    {
                                        this.currentLocalFile = this.localPath;
                                        localIsDirectory = new FileHandle(this.currentLocalFile).rd();
                                    }
                                    if (toDirectory || localIsDirectory)
                                    {
                                        this.currentLocalFile = JoinPath(this.localPath, this.directoryStack, localSeparator) + this.currentFileName;
                                    }
                                    base.d.OnFileNames(base.Label, 1, this.currentLocalFile, this.currentFileName, this.currentRemoteDir, new string[1]
                                    {
                                        mode
                                    });
                                    // expectedSize and the mode are kept for OnData and step 3;
                                    // when GetSocketTimeout is true errorCount stays 2 and the
                                    // same line is parsed again on the next pass.
                                    this.expectedSize = size;
                                    this.filePermissions = mode;
                                    if (!base.d.GetSocketTimeout())
                                    {
                                        this.errorCount = 3;
                                    }
                                }
                                else
                                {
                                    // Any other first letter ends the download with error 1103.
                                    throw new ArchiveException(1103, "SCP protocol error. " + StringHelper.ss(this.lastResponse, 1));
                                }
                            }
                        }
                        if (this.errorCount == 3)
                        {
                            // Step 3 picks the output: downloadStream when set, else a local file
                            // opened here. A failure in single-file mode is thrown; in toDirectory
                            // mode it is reported, an SCP reply starting with byte 1 is sent
                            // through SendError so the source skips this file, and errorCount
                            // returns to 1 for the next header.
                            string failure = null;
                            this.outputStream = this.downloadStream;
                            if (this.outputStream == null)
                            {
                                FileHandle localFile = new FileHandle(this.currentLocalFile);
                                if (!this.overwrite && localFile.H())
                                {
                                    failure = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                    if (!toDirectory)
                                    {
                                        throw new ArchiveException(1102, failure);
                                    }
                                    base.d.ReportStatus(base.Label, 1102, failure);
                                }
                                else
                                {
                                    try
                                    {
                                        // ownsOutputStream marks streams opened here, so step 5
                                        // closes them; a downloadStream supplied by the caller is
                                        // only flushed there.
                                        this.outputStream = new FileWriteStream(this.currentLocalFile, !this.overwrite);
                                        this.ownsOutputStream = true;
                                    }
                                    catch (IOException ex)
                                    {
                                        failure = "Cannot create file: " + ArchiveException.A(ex);
                                        if (!toDirectory)
                                        {
                                            throw new ArchiveException(306, failure);
                                        }
                                        base.d.ReportStatus(base.Label, 306, failure);
                                    }
                                }
                            }
                            if (failure != null)
                            {
                                this.SendError(failure);
                                ResetCurrentFile();
                            }
                            else
                            {
                                // receivingData must be true before the zero-byte acknowledgement
                                // goes out, because once it is sent the file body can arrive in
                                // OnData, which only writes to outputStream while receivingData is
                                // set.
                                this.receivingData = true;
                                Send(ackPacket);
                                this.errorCount = 4;
                            }
                        }
                        if (this.errorCount == 4)
                        {
                            // Step 4 waits: base.d.fy is called once per pass, and a false
                            // base.d.Sb() ends the file with code 1001. Once OnData has cleared
                            // receivingData (all expectedSize bytes written, or a write failure)
                            // or lastError is set, the file is acknowledged and reported finished.
                            base.d.fy();
                            if (!base.d.Sb())
                            {
                                throw new ArchiveException(1001, "Encountered error while waiting for packet: server disconnected.");
                            }
                            if (!this.receivingData || this.lastError != null)
                            {
                                Send(ackPacket);
                                base.d.OnNameEntry(base.Label, 1, this.currentLocalFile, this.currentFileName, this.currentRemoteDir);
                                this.errorCount = 5;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in steps 1 to 4 becomes lastError, is reported through
                    // ReportStatus and jumps to step 5 to release the output; the next pass then
                    // closes the channel.
                    this.lastError = ex as ArchiveException ?? new ArchiveException(ex);
                    base.d.ReportStatus(base.Label, this.lastError.U(), this.lastError.A());
                    this.errorCount = 5;
                }
                // Step 5 runs under the same lock on target that OnData takes for writes, so the
                // output stream is not closed or set to null in the middle of a write. Flush and
                // close failures are ignored so the time update and the return to step 0 still
                // happen.
                if (this.errorCount == 5)
                {
                    object lockTarget = default(object);
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(lockTarget = this.target, ref lockTaken);
                        if (this.outputStream != null)
                        {
                            try
                            {
                                this.outputStream.FlushStream();
                            }
                            catch (IOException)
                            {
                            }
                            if (this.ownsOutputStream)
                            {
                                try
                                {
                                    this.outputStream.CloseStream();
                                }
                                catch (IOException)
                                {
                                }
                            }
                            this.outputStream = null;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(lockTarget);
                        }
                    }
                    // With readFromFile false, SyncFileTime writes modifiedTime from the T line to
                    // the file, and only when preserveTimes is set.
                    this.SyncFileTime(this.currentLocalFile, false);
                    this.errorCount = 0;
                }
            }
            while (this.connected);
            // Completion is handled only once EOF has been sent: the download stream is closed
            // when base.d.fL() is true, pendingCode returns to 0, a connected channel gets
            // OnRequestFailed (with code 0 and an empty message when there was no error), and the
            // channel is detached.
            bool wasConnected = this.connected;
            ArchiveException error = this.lastError;
            if (this.IsEofSent())
            {
                if (this.downloadStream != null && base.d != null && base.d.fL())
                {
                    try
                    {
                        this.downloadStream.CloseStream();
                    }
                    catch (IOException)
                    {
                    }
                }
                this.pendingCode = 0;
                if (wasConnected)
                {
                    int code = (error != null) ? error.U() : 0;
                    string message = (error != null) ? error.A() : "";
                    base.d.OnRequestFailed(base.Label, code, message, this.localPath, this.remoteFileName, this.remotePath);
                }
                Detach();
            }
            // A caller without connected receives the error as an exception instead of a callback;
            // Label identifies the transfer either way.
            if (!wasConnected && error != null)
            {
                throw error;
            }
            return base.Label;
        }

        /// <summary>
        /// Clears the per-file fields before each header and sets errorCount to 1, so the step
        /// machine's next action is reading a control line. ownsOutputStream is cleared here too,
        /// which is why step 5 closes the stream before errorCount returns to 0 and this reset
        /// runs.
        /// </summary>
        private void ResetCurrentFile()
        {
            this.ownsOutputStream = false;
            this.receivingData = false;
            this.expectedSize = -1L;
            this.transferredBytes = 0L;
            this.currentLocalFile = "";
            this.currentFileName = "";
            this.currentRemoteDir = "";
            this.lastResponse = "";
            this.errorCount = 1;
        }

        /// <summary>
        /// Runs the sending side of SCP. The first call, with uploadQueue null, fills the queue
        /// with one item per file plus opening and closing markers for directories; each pass then
        /// works on the head item with errorCount as the step: 0 sets size counters, 1 sends the D,
        /// E or T and C header, 4 sends the body in 1024-byte chunks, and 5 closes the item's
        /// stream and removes it. As in Download, connected decides whether the loop runs to the
        /// end or one pass is made per call.
        /// </summary>
        public string Upload()
        {
            if (this.uploadQueue == null)
            {
                string remoteTarget = EnsureTrailingSeparator(this.remotePath, '/') + this.remoteFileName;
                bool fromDirectory = false;
                this.pendingCode = 2;
                this.lastError = null;
                if (this.connected)
                {
                    base.Label = base.d.NextChannelKey();
                }
                this.uploadQueue = new ItemList();
                // A caller-supplied stream becomes the only item; its ByteCount comes from
                // RemainingLength when that does not throw, and Flag from base.d.fL() decides
                // whether step 5 closes it.
                if (this.uploadStream != null)
                {
                    ChannelSettings streamItem = new ChannelSettings();
                    streamItem.Stream = this.uploadStream;
                    try
                    {
                        streamItem.ByteCount = this.uploadStream.RemainingLength();
                    }
                    catch (IOException)
                    {
                    }
                    this.SyncFileTime("", true);
                    streamItem.Name = "";
                    streamItem.Label = GetFileNamePart(remoteTarget);
                    streamItem.Description = GetDirectoryPart(remoteTarget);
                    streamItem.Flag = base.d.fL();
                    this.uploadQueue.Add(streamItem);
                }
                else
                {
                    // A wildcard in localPath splits it into a directory and a file-name pattern;
                    // when FileHandle.rd() is true the whole path is the directory and the pattern
                    // is *. Either way the remote target is cut to its directory, since each file
                    // keeps its own name there.
                    string sourceDirectory = "";
                    string pattern = "*";
                    if (HasWildcards(this.localPath))
                    {
                        fromDirectory = true;
                        sourceDirectory = GetDirectoryPart(this.localPath);
                        pattern = GetFileNamePart(this.localPath);
                    }
                    else
                    {
                        FileHandle source = new FileHandle(this.localPath);
                        if (source.rd())
                        {
                            fromDirectory = true;
                            sourceDirectory = this.localPath;
                        }
                    }
                    if (fromDirectory)
                    {
                        remoteTarget = GetDirectoryPart(remoteTarget);
                        this.CollectDirectoryFiles(pattern, sourceDirectory, remoteTarget);
                    }
                    else
                    {
                        this.AddLocalFile(this.localPath, remoteTarget);
                    }
                }
            }
            do
            {
                // The loop ends when every item has been removed or GetSocketTimeout returns true;
                // the step and the head item stay as they are, so the next call continues with
                // them.
                if (this.uploadQueue.Count == 0 || base.d.GetSocketTimeout())
                {
                    break;
                }
                ChannelSettings item = (ChannelSettings)this.uploadQueue[0];
                try
                {
                    // Once an item has failed, lastError is rethrown for each remaining item, so
                    // each is reported with the same error, closed if its Flag is set and removed,
                    // after which the channel is closed.
                    if (this.lastError != null)
                    {
                        throw this.lastError;
                    }
                    if (this.errorCount == 0)
                    {
                        this.expectedSize = item.ByteCount;
                        this.transferredBytes = 0L;
                        this.errorCount = 1;
                    }
                    else
                    {
                        if (this.errorCount == 1)
                        {
                            // Items with a non-empty Value are directory markers from
                            // CollectDirectoryFiles: IsEnabled true sends a D line with mode and
                            // size 0 to open the remote directory, false sends E to close it. The
                            // handler reached through OnFileNames receives the permissions array
                            // and can replace element 0 before the line is built.
                            if (item.Value.Length > 0)
                            {
                                string line;
                                if (item.IsEnabled)
                                {
                                    string[] permissions = new string[1];
                                    permissions[0] = this.directoryPermissions;
                                    base.d.OnFileNames(base.Label, 0, item.Name, "", item.Label, permissions);
                                    line = "D" + permissions[0] + " 0 " + item.Value + EnvironmentInfo.l;
                                    Send(StringHelper.wr(line));
                                }
                                else
                                {
                                    line = "E" + EnvironmentInfo.l;
                                    Send(StringHelper.wr(line));
                                    base.d.OnNameEntry(base.Label, 0, item.Name, "", item.Label);
                                }
                                this.errorCount = 5;
                            }
                            else
                            {
                                // For a file, SyncFileTime loads its times when preserveTimes is
                                // set, and then a T line is sent and answered before the C header.
                                // With filePermissions 0600, ByteCount 1234 and Label report.txt
                                // the header is C0600 1234 report.txt followed by
                                // EnvironmentInfo.l.
                                this.SyncFileTime(item.Name, true);
                                string[] permissions = new string[1];
                                permissions[0] = this.filePermissions;
                                base.d.OnFileNames(base.Label, 0, item.Name, item.Label, item.Description, permissions);
                                if (this.preserveTimes)
                                {
                                    string times = "T" + this.modifiedTime + " 0 " + this.accessTime + " 0" + '\n';
                                    Send(StringHelper.wr(times));
                                    string timesReply = ReadResponse(false);
                                    // A reply for which StringHelper.yC returns false is raised as
                                    // protocol error 1103; replies starting with byte 1 or 2 are
                                    // already thrown inside ReadResponse.
                                    if (!StringHelper.yC(timesReply))
                                    {
                                        throw new ArchiveException(1103, "SCP protocol error. " + timesReply + ".");
                                    }
                                }
                                string header = "C" + permissions[0] + " " + item.ByteCount + " " + item.Label + EnvironmentInfo.l;
                                Send(StringHelper.wr(header));
                                string headerReply = ReadResponse(false);
                                if (!StringHelper.yC(headerReply))
                                {
                                    throw new ArchiveException(1103, "SCP protocol error. " + headerReply + ".");
                                }
                                for (int cycle = 0; cycle < this.waitCycles / 20; cycle++)
                                {
                                    base.d.fy();
                                }
                                base.d.cN(0);
                                this.transferredBytes = 0L;
                                this.errorCount = 4;
                            }
                        }
                        if (this.errorCount == 4)
                        {
                            // Step 4 sends one chunk per pass: a false base.d.Sb() ends the item
                            // with 1001, and DrainResponses first throws any error reply already
                            // waiting in responseBuffer, raised again with the same code and text.
                            if (!base.d.Sb())
                            {
                                string disconnected = "Encountered error while waiting for packet: server disconnected.";
                                throw new ArchiveException(1001, disconnected);
                            }
                            try
                            {
                                this.DrainResponses();
                            }
                            catch (ArchiveException ex)
                            {
                                throw new ArchiveException(ex.U(), ex.A());
                            }
                            if (!base.d.GetSocketTimeout())
                            {
                                byte[] chunk = new byte[1024];
                                int read = 0;
                                try
                                {
                                    // A read failure ends this item with an error.
                                    read = item.Stream.ReadInto(chunk, 0, chunk.Length);
                                }
                                catch (Exception readError)
                                {
                                    throw new ArchiveException(readError);
                                }
                                // The end of the stream before expectedSize is reached ends this item with an
                                // error; an empty file is finished below.
                                if (read < 0)
                                {
                                    if (this.transferredBytes < this.expectedSize)
                                    {
                                        throw new ArchiveException(new System.IO.EndOfStreamException());
                                    }
                                    read = 0;
                                }
                                if (read >= 0)
                                {
                                    SendRange(chunk, 0, read);
                                    base.d.cN(0);
                                    this.transferredBytes += read;
                                    // Every 256 KiB pending packets are processed. transferredBytes
                                    // only lands on exact multiples if reads return the full 1024
                                    // bytes.
                                    if (this.transferredBytes % 262144L == 0L)
                                    {
                                        base.d.fy();
                                    }
                                    byte[] sent = StringHelper.yV(chunk, 0, read);
                                    // Percent is truncated: with expectedSize 2500 and reads of
                                    // 1024, 1024 and 452 bytes the reports show 40, 81 and 100; an
                                    // expectedSize of 0 gives -1.
                                    int percent = (this.expectedSize != 0L) ? ((int)((double)this.transferredBytes / (double)this.expectedSize * 100.0)) : (-1);
                                    base.d.OnFileData(base.Label, 0, item.Name, item.Label, item.Description, this.transferredBytes, percent, sent);
                                    // When the last byte has gone out the file is reported
                                    // finished, a zero byte marks the end of the body as SCP
                                    // requires, and ReadResponse waits for the remote
                                    // acknowledgement before the item is removed.
                                    if (this.transferredBytes >= this.expectedSize)
                                    {
                                        base.d.OnNameEntry(base.Label, 0, item.Name, item.Label, item.Description);
                                        Send(ackPacket);
                                        ReadResponse(false);
                                        this.errorCount = 5;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.lastError = ex as ArchiveException ?? new ArchiveException(ex);
                    base.d.ReportStatus(base.Label, this.lastError.U(), this.lastError.A());
                    this.errorCount = 5;
                }
                // Step 5 closes the stream only for items whose Flag is set (AddLocalFile sets it
                // for files it opened, base.d.fL() decides it for a caller stream), removes the
                // head item, and after the last one closes the channel and calls base.d.fy until
                // IsEofSent is true.
                if (this.errorCount == 5)
                {
                    if (item.Flag)
                    {
                        try
                        {
                            item.Stream.CloseStream();
                        }
                        catch (IOException)
                        {
                        }
                    }
                    this.uploadQueue.RemoveAt(0);
                    if (this.uploadQueue.Count == 0)
                    {
                        this.SendClose();
                        while (!this.IsEofSent())
                        {
                            base.d.fy();
                        }
                    }
                    this.errorCount = 0;
                }
            }
            while (this.connected);
            // Completion mirrors Download: pendingCode returns to 0, uploadQueue goes back to null
            // so the next Upload builds a new queue, a connected channel gets OnRequestStatus, and
            // the channel is detached.
            bool wasConnected = this.connected;
            ArchiveException error = this.lastError;
            if (this.IsEofSent())
            {
                this.pendingCode = 0;
                this.uploadQueue = null;
                if (wasConnected)
                {
                    int code = (error != null) ? error.U() : 0;
                    string message = (error != null) ? error.A() : "";
                    base.d.OnRequestStatus(base.Label, code, message, this.localPath, this.remoteFileName, this.remotePath);
                }
                Detach();
            }
            if (!wasConnected && error != null)
            {
                throw error;
            }
            return base.Label;
        }

        /// <summary>
        /// Adds the contents of one local directory to uploadQueue in listing order. Files are
        /// queued when MatchesIgnoreCase accepts their name against pattern; subdirectories are
        /// only followed when recursive is set, and each is wrapped in an opening and a closing
        /// marker so its files are sent between a D and an E line. The pattern is applied to files
        /// only, at every depth.
        /// </summary>
        private void CollectDirectoryFiles(string pattern, string directory, string remoteDirectory)
        {
            // An empty directory part, as GetDirectoryPart returns for a bare pattern like *.txt,
            // is read as the current directory.
            if (directory.Equals(""))
            {
                directory = ".";
            }
            FileHandle folder = null;
            try
            {
                // When FileHandle.rx() throws IOException, code 303 is reported and nothing is
                // queued for this directory.
                folder = new FileHandle(directory).rx();
            }
            catch (IOException ex)
            {
                string text = "Cannot open Local" + "File: " + ArchiveException.A(ex);
                base.d.ReportStatus(base.Label, 303, text);
                return;
            }
            // A null result from rM() queues nothing.
            string[] entries = folder.rM();
            if (entries == null)
            {
                return;
            }
            for (int i = 0; i < entries.Length; i++)
            {
                string name = entries[i];
                // For directory src, remote directory /dst, entry a.txt and '/' as localSeparator,
                // the paths are src/a.txt and /dst/a.txt.
                string localItem = EnsureTrailingSeparator(directory, localSeparator) + name;
                string remoteItem = EnsureTrailingSeparator(remoteDirectory, '/') + name;
                try
                {
                    FileHandle entry = new FileHandle(localItem);
                    if (entry.rd())
                    {
                        if (recursive)
                        {
                            ChannelSettings openEntry = new ChannelSettings();
                            openEntry.Name = localItem;
                            openEntry.Label = remoteItem;
                            openEntry.Value = name;
                            openEntry.IsEnabled = true;
                            this.uploadQueue.Add(openEntry);
                            this.CollectDirectoryFiles(pattern, localItem, remoteItem);
                            ChannelSettings closeEntry = new ChannelSettings();
                            closeEntry.Name = localItem;
                            closeEntry.Label = remoteItem;
                            closeEntry.Value = name;
                            closeEntry.IsEnabled = false;
                            this.uploadQueue.Add(closeEntry);
                        }
                    }
                    else if (WildcardMatcher2.MatchesIgnoreCase(name, pattern, '/' != localSeparator))
                    {
                        this.AddLocalFile(localItem, remoteItem);
                    }
                }
                catch (ArchiveException ex)
                {
                    if (ex.U() == 1001)
                    {
                        throw;
                    }
                    base.d.ReportStatus(base.Label, ex.U(), ex.A());
                }
            }
        }

        /// <summary>
        /// Queues one local file. If FileHandle.H() is false code 305 is reported, if opening
        /// throws IOException code 303 is reported, and in both cases nothing is added. ByteCount
        /// is taken from FileHandle.s() at queue time, and Flag true makes step 5 of Upload close
        /// the FileReadStream.
        /// </summary>
        private void AddLocalFile(string path, string remoteTarget)
        {
            FileHandle file = new FileHandle(path);
            StreamWrapper stream;
            if (!file.H())
            {
                base.d.ReportStatus(base.Label, 305, "Could not open file \"" + path + "\".");
                return;
            }
            stream = null;
            try
            {
                stream = new FileReadStream(path);
            }
            catch (IOException ex)
            {
                string text = "Cannot open Local" + "File: " + ArchiveException.A(ex);
                base.d.ReportStatus(base.Label, 303, text);
                return;
            }
            ChannelSettings item = new ChannelSettings();
            item.Stream = stream;
            item.Name = path;
            item.Label = GetFileNamePart(remoteTarget);
            item.Description = GetDirectoryPart(remoteTarget);
            item.ByteCount = file.s();
            item.Flag = true;
            this.uploadQueue.Add(item);
        }

        /// <summary>
        /// Sends an SCP reply starting with byte 1, followed by the message and EnvironmentInfo.W;
        /// within this class ReadResponse maps a leading 1 to code 1104 and a leading 2 to 1103.
        /// </summary>
        private void SendError(string message)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AppendByte(1);
            buffer.AppendText(message);
            buffer.Append(EnvironmentInfo.W);
            Send(buffer.ToArray());
        }

        /// <summary>
        /// Waits for one reply in responseBuffer, which OnData fills. A leading 0 byte is the SCP
        /// acknowledgement and yields an empty string; a leading 1 or 2 with its terminator is
        /// removed and thrown as 1104 or 1103, its message built from responseBuffer.Slice(1, end);
        /// any other line complete up to EnvironmentInfo.W is removed and returned. Partial lines
        /// stay in the buffer.
        /// </summary>
        private string ReadResponse(bool once)
        {
            string response = "";
            // With once true exactly one pass is made, even after EOF; otherwise the loop repeats
            // until a reply is complete, EOF has been sent, or base.d.Sb() is false, which raises
            // 1001.
            while (!this.IsEofSent() || once)
            {
                object lockTarget = default(object);
                bool flag = false;
                try
                {
                    // The buffer is read under the lock on target, which Download's step 5 and
                    // OnData's file writes also take.
                    Monitor.Enter(lockTarget = this.target, ref flag);
                    base.d.fy();
                    if (this.responseBuffer.Length() > 0)
                    {
                        int end;
                        if (this.responseBuffer.ByteAt(0) == 0)
                        {
                            this.responseBuffer.RemoveRange(0, 1);
                            return response;
                        }
                        else if (this.responseBuffer.ByteAt(0) == 1 || this.responseBuffer.ByteAt(0) == 2)
                        {
                            end = this.responseBuffer.IndexOfBytes(EnvironmentInfo.W);
                            // An end of 0 or less leaves the bytes in place, so a later pass tries
                            // again once more data has arrived.
                            if (end > 0)
                            {
                                string message = StringHelper.rG(this.responseBuffer.Slice(1, end));
                                int code = (this.responseBuffer.ByteAt(0) == 1) ? 1104 : 1103;
                                this.responseBuffer.RemoveRange(0, end + 1);
                                throw new ArchiveException(code, message);
                            }
                        }
                        else
                        {
                            end = this.responseBuffer.IndexOfBytes(EnvironmentInfo.W);
                            if (end > 0)
                            {
                                response = StringHelper.rG(this.responseBuffer.Slice(0, end));
                                this.responseBuffer.RemoveRange(0, end + 1);
                                return response;
                            }
                        }
                    }
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(lockTarget);
                    }
                }
                if (once)
                {
                    return response;
                }
                if (base.d != null && !base.d.Sb())
                {
                    throw new ArchiveException(1001, "Encountered error while waiting for packet: server disconnected.");
                }
            }
            return response;
        }

        /// <summary>
        /// Handles only the first reply in responseBuffer without calling base.d.fy or looping: an
        /// acknowledgement byte or a complete line is dropped, an error reply is removed and thrown
        /// as 1104 or 1103, and an incomplete line is left for a later call.
        /// </summary>
        private void DrainResponses()
        {
            if (this.responseBuffer.Length() > 0)
            {
                int end;
                if (this.responseBuffer.ByteAt(0) == 0)
                {
                    this.responseBuffer.RemoveRange(0, 1);
                }
                else if (this.responseBuffer.ByteAt(0) != 1 && this.responseBuffer.ByteAt(0) != 2)
                {
                    end = this.responseBuffer.IndexOfBytes(EnvironmentInfo.W);
                    if (end > 0)
                    {
                        this.responseBuffer.RemoveRange(0, end + 1);
                    }
                }
                else
                {
                    end = this.responseBuffer.IndexOfBytes(EnvironmentInfo.W);
                    if (end > 0)
                    {
                        string text = StringHelper.rG(this.responseBuffer.Slice(1, end));
                        int code = ((this.responseBuffer.ByteAt(0) != 1) ? 1103 : 1104);
                        this.responseBuffer.RemoveRange(0, end + 1);
                        throw new ArchiveException(code, text);
                    }
                }
            }
        }

        /// <summary>
        /// With readFromFile true, loads times for an upload: both become 0 unless preserveTimes is
        /// set, in which case modifiedTime is file.W() / 1000 when FileHandle.H() is true, else the
        /// seconds of a new FlexibleDate, and accessTime is set equal to it. With readFromFile
        /// false, writes modifiedTime back to a downloaded file.
        /// </summary>
        private void SyncFileTime(string path, bool readFromFile)
        {
            FileHandle file;
            long milliseconds;
            if (readFromFile)
            {
                this.modifiedTime = 0;
                accessTime = 0;
                if (this.preserveTimes)
                {
                    if (new FileHandle(path).H())
                    {
                        file = new FileHandle(path);
                        modifiedTime = (int)(file.W() / 1000);
                        accessTime = modifiedTime;
                        return;
                    }
                    modifiedTime = (int)(new FlexibleDate().ToUnixMilliseconds() / 1000);
                    accessTime = modifiedTime;
                }
                return;
            }
            try
            {
                if (!this.preserveTimes)
                {
                    return;
                }
                // The multiplication is done in long: 2,000,000,000 seconds times 1000 would
                // overflow int.
                milliseconds = (long)this.modifiedTime * 1000L;
                new FileHandle(path).W(milliseconds);
            }
            catch (Exception)
            {
                // A failure to set the time is reported as 1105 and does not stop the transfer.
                base.d.ReportStatus(base.Label, 1105, "Failed to set the file time.(file:" + path + ")");
            }
        }

        /// <summary>
        /// Outside the body of a download file, bytes go to responseBuffer for ReadResponse and
        /// DrainResponses. During a body at most expectedSize - transferredBytes bytes are written:
        /// with expectedSize 10, 8 already written and a 5-byte packet, 2 are written, the count
        /// reaches 10, receivingData turns false and the other 3 bytes are not kept.
        /// </summary>
        public override void OnData(PacketBuffer packet)
        {
            byte[] data;
            object lockTarget = default(object);
            if (this.pendingCode != 1 || !this.receivingData)
            {
                data = packet.ReadBlock();
                if (data.Length > 0)
                {
                    this.responseBuffer.Append(data);
                }
                return;
            }
            data = packet.ReadBlock();
            int count;
            try
            {
                // For expectedSize 0 the count is 0, so the first packet after the acknowledgement
                // ends an empty file.
                count = (int)Math.Min(this.expectedSize - this.transferredBytes, (long)data.Length);
                this.transferredBytes += count;
                bool flag = false;
                try
                {
                    // Writes happen under the lock on target, so they do not overlap the flush,
                    // close and null assignment in Download's step 5.
                    Monitor.Enter(lockTarget = this.target, ref flag);
                    if (this.outputStream != null)
                    {
                        this.outputStream.WriteRange(data, 0, count);
                    }
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(lockTarget);
                    }
                }
                data = StringHelper.yV(data, 0, count);
                int percent = ((this.expectedSize != 0L) ? ((int)((double)this.transferredBytes / (double)this.expectedSize * 100.0)) : (-1));
                base.d.OnFileData(base.Label, 1, this.currentLocalFile, this.currentFileName, this.currentRemoteDir, this.transferredBytes, percent, data);
                if (this.transferredBytes >= this.expectedSize)
                {
                    this.receivingData = false;
                }
            }
            catch (IOException ex)
            {
                // A write failure is reported as 304, stored in lastError and stops reception, so
                // Download's step 4 finishes the file and its next pass closes the channel.
                string text = "Cannot write L" + "ocalFile: " + ArchiveException.A(ex);
                base.d.ReportStatus(base.Label, 304, text);
                this.lastError = new ArchiveException(304, text);
                this.receivingData = false;
            }
        }

        /// <summary>
        /// Converts seconds to milliseconds in long before building the FlexibleDate, then formats
        /// in UTC as month/day/year with 24-hour time.
        /// </summary>
        private string FormatUnixTime(int seconds)
        {
            return new FlexibleDate((long)seconds * 1000L).FormatUtc("MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// After the path has been given a trailing separator, each part is appended followed by
        /// separator, so parts a and b add a/b/ when separator is '/'.
        /// </summary>
        private static string JoinPath(string path, ItemList parts, char separator)
        {
            path = EnsureTrailingSeparator(path, separator);
            for (int i = 0; i < parts.Count; i++)
            {
                path = path + (string)parts[i] + separator;
            }
            return path;
        }

        /// <summary>
        /// A path that already ends in localSeparator or '/' is returned unchanged whichever
        /// separator was requested, so dir/ requested with localSeparator stays dir/; otherwise
        /// separator is appended, making dir into dir/ for '/'. When StringHelper.yC(path) is true
        /// the result is an empty string.
        /// </summary>
        private static string EnsureTrailingSeparator(string path, char separator)
        {
            if (StringHelper.yC(path))
            {
                return "";
            }
            char c = path[path.Length - 1];
            if (c == localSeparator || c == '/')
            {
                return path;
            }
            return path + separator;
        }

        /// <summary>
        /// A path already wrapped in double quotes is left as it is, and one containing a space or
        /// backslash is wrapped, so my file becomes "my file"; paths for which StringHelper.yC is
        /// true are returned unchanged.
        /// </summary>
        private static string QuoteIfNeeded(string path)
        {
            if (!StringHelper.yC(path))
            {
                if (path[0] == '"' && path[path.Length - 1] == '"')
                {
                    return path;
                }
                if (path.IndexOf(' ') >= 0 || path.IndexOf('\\') >= 0)
                {
                    return "\"" + path + "\"";
                }
                return path;
            }
            return path;
        }

        /// <summary>
        /// Accepts only a single path component: ., .., names containing '/' or localSeparator and
        /// names for which StringHelper.yC is true are rejected, so a received name cannot add
        /// levels or step upward when joined under localPath.
        /// </summary>
        private static bool IsPlainEntryName(string name)
        {
            if (StringHelper.yC(name) || name == "." || name == "..")
            {
                return false;
            }
            return name.IndexOf('/') < 0 && name.IndexOf(localSeparator) < 0;
        }

        /// <summary>
        /// Counts ?, * and &lt; as wildcard characters; any one of them makes Upload treat
        /// localPath as a directory plus pattern and makes BuildCommand keep only the remote
        /// directory.
        /// </summary>
        private static bool HasWildcards(string path)
        {
            for (int i = 0; i < path.Length; i++)
            {
                char c = path[i];
                if (c == '?' || c == '*' || c == '<')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the later of the last backslash and the last slash, so mixed paths work: a/b\c
        /// gives 3, and -1 means neither appears.
        /// </summary>
        private static int LastSeparatorIndex(string path)
        {
            int backslash = path.LastIndexOf('\\');
            int slash = path.LastIndexOf('/');
            if (backslash > slash)
            {
                slash = backslash;
            }
            return slash;
        }

        /// <summary>
        /// Chooses by the last separator index: -1 gives an empty string; 0, as in /x, passes 1 as
        /// the third argument; after a colon with index above 1, as in C:\x where index is 2, index
        /// + 1 is passed; any other index is passed as it is.
        /// </summary>
        private static string GetDirectoryPart(string path)
        {
            int index = LastSeparatorIndex(path);
            if (index != 0)
            {
                if (index == -1)
                {
                    return "";
                }
                if (index > 1 && path[index - 1] == ':')
                {
                    return StringHelper.yN(path, 0, index + 1);
                }
                return StringHelper.yN(path, 0, index);
            }
            return StringHelper.yN(path, 0, 1);
        }

        /// <summary>
        /// Without a separator the whole path is returned; otherwise StringHelper.ss is called from
        /// index + 1.
        /// </summary>
        private static string GetFileNamePart(string path)
        {
            int index = LastSeparatorIndex(path);
            if (index == -1)
            {
                return path;
            }
            return StringHelper.ss(path, index + 1);
        }

        /// <summary>
        /// A single zero byte, the SCP acknowledgement sent at the start of a download and after
        /// each accepted header and file body.
        /// </summary>
        private static byte[] ackPacket = new byte[1];

        /// <summary>
        /// Obtained from FileHandle.ri(); local paths are built with it, and
        /// EnsureTrailingSeparator and IsPlainEntryName treat it as a separator alongside '/'.
        /// </summary>
        private static char localSeparator = FileHandle.ri();

        /// <summary>
        /// Checked in Download step 3 together with FileHandle.H() before a local file is opened.
        /// </summary>
        private bool overwrite = false;

        private bool recursive = false;

        private bool reportErrors = true;

        private bool preserveTimes = false;

        /// <summary>
        /// True only for a FileWriteStream opened by Download step 3, so step 5 does not close a
        /// caller's downloadStream.
        /// </summary>
        private bool ownsOutputStream = false;

        /// <summary>
        /// Set by Download just before acknowledging a C header and cleared by OnData when the body
        /// is complete or a write fails; while it is true OnData writes to outputStream instead of
        /// responseBuffer.
        /// </summary>
        private bool receivingData = false;

        private int waitCycles = 20;

        /// <summary>
        /// Unix seconds from a received T line, or loaded by SyncFileTime on upload; 0 when not
        /// set.
        /// </summary>
        private int modifiedTime = 0;

        private int accessTime = 0;

        /// <summary>
        /// -1 until a C header or upload item supplies the size; OnData and Upload compare
        /// transferredBytes against it.
        /// </summary>
        private long expectedSize = -1L;

        private long transferredBytes = 0L;

        private string command = "";

        private string remotePath = "";

        private string remoteFileName = "";

        private string localPath = "";

        private string filePermissions = "0600";

        private string directoryPermissions = "0700";

        private string currentLocalFile = "";

        private string currentFileName = "";

        private string currentRemoteDir = "";

        /// <summary>
        /// Control line read in Download step 1 and interpreted in step 2; kept across passes so a
        /// timed-out step 2 can parse it again.
        /// </summary>
        private string lastResponse = "";

        private StreamWrapper downloadStream = null;

        private StreamWrapper uploadStream = null;

        private StreamWrapper outputStream = null;

        /// <summary>
        /// Reply bytes collected by OnData outside file bodies; ReadResponse and DrainResponses
        /// remove what they parse from the front.
        /// </summary>
        private ByteBuffer responseBuffer = new ByteBuffer();

        /// <summary>
        /// Names of the D entries currently open, innermost last; JoinPath turns them into local
        /// and remote subpaths, and an E line pops one.
        /// </summary>
        private ItemList directoryStack = new ItemList();

        /// <summary>
        /// Null while no upload is under way; Upload builds it on its first call and sets it back
        /// to null once EOF has been sent.
        /// </summary>
        private ItemList uploadQueue = null;
    }
    /// <summary>
    /// Holds a path, the owning SessionChannel and an Index; Clone copies Path and Owner into a new
    /// instance, whose Index starts at 0.
    /// </summary>
    internal sealed class TransferState2 : BaseComponent
    {
        public string Path = "";
        public SessionChannel Owner = null;
        public int Index = 0;
        public TransferState2(string path, SessionChannel owner)
        {
            Path = path;
            Owner = owner;
        }
        public override object Clone()
        {
            TransferState2 copy = new TransferState2(Path, Owner);
            object result = copy;
            return result;
        }
    }
    /// <summary>
    /// Pairs a path with a directory flag, both set only through the constructor; the parameterless
    /// one leaves path as an empty string and the flag false.
    /// </summary>
    internal sealed class FileEntry5
    {
        private string path = "";
        private bool directory = false;
        public FileEntry5()
        {
        }
        public FileEntry5(string path, bool directory)
        {
            this.path = path;
            this.directory = directory;
        }
        public string GetPath()
        {
            string value = path;
            return value;
        }
        public bool IsDirectory()
        {
            bool value = directory;
            return value;
        }
    }
}
