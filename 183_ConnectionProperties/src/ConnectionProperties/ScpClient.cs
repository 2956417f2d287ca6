/*
 * Runs SCP file transfers over an SSH session: each upload or download opens an exec channel
 * running a remote "scp -t" or "scp -f" command, then exchanges the protocol's T, C, D and E
 * header lines and single zero-byte acknowledgements over it. Setters and ConfigureOption fill
 * shared fields. StartSession, ResetSessionState and SetMaxPacketSize all go through
 * PerformAction, which runs only one action at a time by checking the action field under SyncRoot.
 * Incoming channel bytes arrive in HandleChannelData: while a file body is expected they go to
 * outputStream, otherwise they pile up in responseBuffer for ReadResponse and CheckResponse to
 * parse. Progress, entries and errors go to an optional ITransferListener.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties
{
    internal sealed class ScpClient : SshClientSession
    {
        /// <summary>
        /// The target doubles as the event listener when it implements ITransferListener; otherwise
        /// every Notify method below is a no-op.
        /// </summary>
        public ScpClient(object target, object owner) : base(target, owner)
        {
            if (target is ITransferListener)
            {
                this.listener = (ITransferListener)target;
            }
            ResetFields();
        }

        /// <summary>
        /// Puts every per-session field back to its default. It runs from the constructor and again
        /// after a disconnect. Defaults include permissions "0600" for files and "0700" for
        /// directories, a response window of 20 and preserved file times.
        /// </summary>
        private void ResetFields()
        {
            action = 0;
            channel = null;
            remotePath = "";
            remoteFile = "";
            localFile = "";
            interrupted = false;
            fileSize = -1;
            currentLocalPath = "";
            currentFileName = "";
            currentRemotePath = "";
            bytesReceived = 0;
            filePermissions = "0600";
            directoryPermissions = "0700";
            overwrite = false;
            receivingData = false;
            responseBuffer = new ByteBuffer();
            recursiveMode = false;
            channelOpen = false;
            ignoreWarning = true;
            serverResponseWindow = 20;
            lastModifiedTime = 0;
            lastAccessedTime = 0;
            preserveFileTime = true;
            // Each of the three streams gets Yml called on it, IO failures are ignored, and the
            // field is then cleared so a later reset cannot reach it again.
            if (downloadStream != null)
            {
                try
                {
                    downloadStream.Yml();
                }
                catch (System.IO.IOException)
                {
                }
                downloadStream = null;
            }
            if (outputStream != null)
            {
                try
                {
                    outputStream.Yml();
                }
                catch (System.IO.IOException)
                {
                }
                outputStream = null;
            }
            if (uploadStream != null)
            {
                try
                {
                    uploadStream.Yml();
                }
                catch (System.IO.IOException)
                {
                }
                uploadStream = null;
            }
            SetSynchronizeEvents(true);
            ((TimedConfigurableBase)this).SetUseMasterThread(true);
            SetCharset("UTF-8");
        }

        /// <summary>
        /// Keeps listener in step with the new target. A target that does not implement
        /// ITransferListener leaves the earlier listener in place.
        /// </summary>
        public override void SetTarget(object target)
        {
            if (target is ITransferListener)
            {
                this.listener = (ITransferListener)target;
            }

            base.SetTarget(target);
        }

        /// <summary>
        /// Passes value straight to PerformAction as an action code, so 3 starts a download and 4
        /// an upload.
        /// </summary>
        public void SetMaxPacketSize(int value)
        {
            PerformAction(value);
        }

        /// <summary>
        /// Stores value as localFile, the local source for uploads and the local destination for
        /// downloads.
        /// </summary>
        public void SetMacAlgorithms(string value)
        {
            localFile = value;
        }

        public void SetRemotePath(string value)
        {
            remotePath = value;
        }

        public void SetRemoteFile(string value)
        {
            remoteFile = value;
        }

        public void SetBlockingOverridden(bool value)
        {
            overwrite = value;
        }

        /// <summary>
        /// Stores value as filePermissions, the mode string sent in upload C headers. Null becomes
        /// an empty string.
        /// </summary>
        public void SetUserName(string value)
        {
            filePermissions = value != null ? value : "";
        }

        /// <summary>
        /// The base reset runs first, then the SCP fields, so that streams and paths from the
        /// dropped connection are not reused.
        /// </summary>
        public override void ResetOnDisconnect()
        {
            base.ResetOnDisconnect();
            ResetFields();
        }

        /// <summary>
        /// Action 0 does not start work; it interrupts the running transfer (see
        /// WaitForKeyExchange).
        /// </summary>
        public override void StartSession()
        {
            PerformAction(0);
        }

        protected internal override void ResetSessionState()
        {
            PerformAction(1);
        }

        /// <summary>
        /// A name-only setting reads the current value back as a string. Any other setting stores
        /// the parsed value and returns "". Keys not handled here go to the base class.
        /// </summary>
        protected internal override string ConfigureOption(SettingEntry setting)
        {
            if (setting.MatchesKey("RecursiveMode"))
            {
                if (setting.IsNameOnly())
                {
                    return "" + recursiveMode;
                }
                recursiveMode = setting.GetBool();
            }
            else if (setting.MatchesKey("DirectoryPermissions"))
            {
                if (setting.IsNameOnly())
                {
                    return directoryPermissions;
                }
                directoryPermissions = setting.GetValue();
            }
            else if (setting.MatchesKey("IgnoreWarning"))
            {
                if (setting.IsNameOnly())
                {
                    return "" + ignoreWarning;
                }
                ignoreWarning = setting.GetBool();
            }
            else if (setting.MatchesKey("ServerResponseWindow"))
            {
                if (setting.IsNameOnly())
                {
                    return "" + serverResponseWindow;
                }
                serverResponseWindow = setting.GetInteger();
            }
            else if (setting.MatchesKey("LastModifiedTime") && setting.IsNameOnly())
            {
                return FormatTime(lastModifiedTime);
            }
            else if (setting.MatchesKey("LastAccessedTime") && setting.IsNameOnly())
            {
                return FormatTime(lastAccessedTime);
            }
            else if (setting.MatchesKey("PreserveFileTime"))
            {
                if (setting.IsNameOnly())
                {
                    return "" + preserveFileTime;
                }
                preserveFileTime = setting.GetBool();
            }
            else
            {
                return base.ConfigureOption(setting);
            }
            return "";
        }

        /// <summary>
        /// Asks the running transfer to stop by setting interrupted and waking threads waiting on
        /// SyncRoot. If interrupted was already set it does nothing.
        /// </summary>
        internal override void WaitForKeyExchange()
        {
            lock (SyncRoot)
            {
                if (interrupted)
                {
                    return;
                }
                interrupted = true;

                // If the value returned is the calling thread itself, it returns without waiting,
                // since the transfer it would wait for cannot finish while this thread blocks.
                if (((TimedConfigurableBase)this).ThrowPendingErrors() == SystemUtil.GetCurrentThread())
                {
                    return;
                }
                SystemUtil.PulseAll(SyncRoot);
            }
            // Blocks until the upload or download ends, that is, until PerformAction's finally
            // restores action.
            while (IsTransferInProgress())
            {
                WaitUntilDeadline();
            }
        }

        /// <summary>
        /// Actions 3 (download) and 4 (upload) are the only ones that count as a transfer in
        /// progress.
        /// </summary>
        private bool IsTransferInProgress()
        {
            bool result;
            lock (SyncRoot)
            {
                result = action == 3 || action == 4;
            }
            return result;
        }

        /// <summary>
        /// Transfer loops call this between steps, so an interrupt takes effect at the next chunk
        /// or entry as error 301.
        /// </summary>
        private void CheckInterrupted()
        {
            lock (SyncRoot)
            {
                if (interrupted)
                {
                    throw new PgpException(301, "Interrupted.");
                }
            }
        }

        /// <summary>
        /// Makes one wait per 20 units of serverResponseWindow, using integer division: 20 gives 1
        /// wait, 100 gives 5, and any value below 20 gives none.
        /// </summary>
        private void WaitResponseWindow()
        {
            for (int index = 0; index < (serverResponseWindow / 20); index++)
            {
                WaitUntilDeadline();
            }
        }

        /// <summary>
        /// Runs one action code: 0 interrupts, 1 resets session state, 3 downloads, 4 uploads, and
        /// 2 does nothing beyond the bookkeeping. Any other code, or a second action while one
        /// runs, fails with 143.
        /// </summary>
        private void PerformAction(int newAction)
        {
            // previousAction is read under the lock and put back in finally, so action returns to
            // its earlier value even when the action fails.
            int previousAction;
            lock (SyncRoot)
            {
                previousAction = action;
                // Action 0 is allowed even while another action is running, because it is the way
                // to stop that action.
                if (newAction == 0)
                {
                    WaitForKeyExchange();
                    return;
                }
                else if (action != 0)
                {
                    throw new PgpException(143, "Busy performing current action.");
                }
                switch (newAction)
                {
                    case 1:
                    case 2:
                        {
                            break;
                        }

                    default:
                        {
                            // For codes outside 1 and 2, action 1 runs first whenever BY() returns
                            // false. Action is still 0 at this point, so the nested call is not
                            // rejected as busy.
                            if (!BY())
                            {
                                SetMaxPacketSize(1);
                            }
                            break;
                        }
                }
                // Clearing interrupted here means an interrupt requested before this action began
                // does not cancel it.
                action = newAction;
                interrupted = false;
            }
            ResetState();
            try
            {
                switch (newAction)
                {
                    case 1:
                        {
                            ReleaseChannel();
                            base.ResetSessionState();
                            ResetState();
                            break;
                        }

                    case 3:
                        {
                            Download();
                            break;
                        }

                    case 4:
                        {
                            Upload();
                            break;
                        }
                }
            }
            catch (PgpException ex)
            {
                SetError(ex);
            }
            finally
            {
                RestoreMasterThread();
                lock (SyncRoot)
                {
                    action = previousAction;
                    ((ConfigurableBase)this).ThrowPendingErrors();
                }
            }
        }

        /// <summary>
        /// Replaces any open channel with a new "session" channel that runs "scp " plus the
        /// arguments, e.g. "scp -tp /home/u/a.txt".
        /// </summary>
        private void StartCommand(string arguments)
        {
            ReleaseChannel();
            channel = OpenChannel("session");
            string command = "scp " + arguments;
            this.LogInfo("SCP command: " + command);
            StartChannelService(channel, "exec", command);
            // channelOpen must be true before any read: ReadResponse and the download loop stop as
            // soon as it is false, and the end-of-data and close callbacks reset it.
            channelOpen = true;
        }

        private void CloseChannel()
        {
            ReleaseChannel();
        }

        /// <summary>
        /// Sends the files in localDirectory whose names match pattern. In recursive mode each
        /// subdirectory is wrapped in a "D&lt;perm&gt; 0 &lt;name&gt;" line and a closing "E" line,
        /// with its contents sent in between by a recursive call.
        /// </summary>
        private void UploadDirectory(string pattern, string localDirectory, string remoteDirectory)
        {
            // An empty local directory means the current directory.
            if (localDirectory.Equals(""))
            {
                localDirectory = ".";
            }
            FilePath directory = null;
            try
            {
                directory = new FilePath(localDirectory).Gc();
            }
            catch (System.IO.IOException ex)
            {
                string message = "Cannot open LocalFile: " + PgpException.c(ex);
                NotifyError(303, message, localDirectory, "", remoteDirectory);
                return;
            }
            // A null listing ends the call without an error.
            string[] entries = directory.GE();
            if (entries == null)
            {
                return;
            }
            for (int index = 0; index < entries.Length; index++)
            {
                string entry = entries[index];
                CheckInterrupted();
                OnIdle(1);

                // Local paths are joined with PathSeparator and remote paths with '/', so local
                // and remote paths can use different separators.
                string localPath = AppendSeparator(localDirectory, PathSeparator) + entry;
                string remoteTarget = AppendSeparator(remoteDirectory, '/') + entry;

                try
                {
                    FilePath file = new FilePath(localPath);
                    if (file.GN())
                    {
                        // Without recursive mode, subdirectories are skipped and nothing is sent
                        // for them.
                        if (recursiveMode)
                        {
                            string[] permissions = new string[]
                            {
                                directoryPermissions
                            };
                            NotifyEntries(0, localPath, "", remoteTarget, permissions);

                            // The header is built from permissions[0] after NotifyEntries returns,
                            // so a value the listener writes into the array is the one sent.
                            string header = "D"
                             + permissions[0]
                             + " 0 "
                             + entry
                             + "\n";
                            SendChannelBytes(channel, StringUtil.nF(header));
                            UploadDirectory(pattern, localPath, remoteTarget);
                            header = "E\n";
                            SendChannelBytes(channel, StringUtil.nF(header));
                            NotifyFileEvent(0, localPath, "", remoteTarget);
                        }
                    }
                    else if (WildcardMatcher.MatchesWithCase(entry, pattern, !('/' == PathSeparator)))
                    {
                        UploadFile(localPath, remoteTarget);
                    }
                }
                catch (PgpException ex)
                {
                    // Error 1001 means the server disconnected, so it ends the whole upload. Any
                    // other error is reported for this entry only and the loop moves on.
                    if (ex.w() == 1001)
                    {
                        throw ex;
                    }
                    NotifyError(ex.w(), ex.N(), localPath, entry, remoteDirectory);
                }
            }
        }

        /// <summary>
        /// Opens one local file and sends it with UploadData, splitting remoteTarget into a name
        /// and a parent path for the events.
        /// </summary>
        private void UploadFile(string localPath, string remoteTarget)
        {
            FilePath file = new FilePath(localPath);
            // If file.L() is false the upload of this file fails with 305 before any header is
            // sent.
            if (!(file.L()))
            {
                throw new PgpException(305, "Could not open file \"" + localPath + "\".");
            }
            BodyStream source = null;
            try
            {
                source = new FileByteSource(localPath);
            }
            catch (System.IO.IOException ex)
            {
                string message = "Cannot open LocalFile: " + PgpException.c(ex);
                throw new PgpException(303, message);
            }
            try
            {
                // Must run before UploadData: it loads lastModifiedTime and lastAccessedTime,
                // which UploadData puts in the T header.
                UpdateFileTime(localPath, true);
                UploadData(source, localPath, GetFileName(remoteTarget), GetParentPath(remoteTarget), file.T());
            }
            finally
            {
                // The source is closed even when the transfer fails. Close errors are ignored so
                // they cannot hide the transfer error.
                try
                {
                    source.Yml();
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        /// <summary>
        /// Sends one file: an optional T line, a C line, then length bytes of content, then a zero
        /// byte. Each header must be answered by an empty response, meaning the server's zero-byte
        /// acknowledgement.
        /// </summary>
        private void UploadData(BodyStream source, string localPath, string fileName, string remoteDirectory, long length)
        {
            string[] permissions;
            permissions = new string[]
            {
                filePermissions
            };
            NotifyEntries(0, localPath, fileName, remoteDirectory, permissions);
            // Example: times 100 and 200 give the line "T100 0 200 0\n". The zeros are the
            // microsecond fields.
            if (preserveFileTime)
            {
                string timeHeader = "T"
                + lastModifiedTime
                + " 0 "
                + lastAccessedTime
                + " 0"
                + '\n';
                SendChannelBytes(channel, StringUtil.nF(timeHeader));
                string timeResponse = ReadResponse();
                if (!IsEmpty(timeResponse))
                {
                    throw new PgpException(1103, "SCP protocol error. " + timeResponse + ".");
                }
            }
            // Example: permissions "0600", length 1500 and name "a.txt" give "C0600 1500 a.txt\n".
            // The server then expects exactly 1500 bytes of content.
            string fileHeader = "C"
            + permissions[0]
            + " "
            + length
            + " "
            + fileName
            + "\n";
            SendChannelBytes(channel, StringUtil.nF(fileHeader));
            string fileResponse = ReadResponse();
            if (!IsEmpty(fileResponse))
            {
                throw new PgpException(1103, "SCP protocol error. " + fileResponse + ".");
            }
            try
            {
                // The loop stops once length bytes are sent or the source returns a negative
                // count. A source that ends early therefore sends fewer bytes than the header
                // announced.
                long sent = 0;
                WaitResponseWindow();
                RefreshDeadline(0);
                while (sent < length)
                {
                    if (!BY())
                    {
                        string message = "Encountered error while waiting for packet: server disconnected.";
                        throw new PgpException(1001, message);
                    }
                    // Checks for any warning or error the server sent while content is flowing,
                    // without blocking, so a refusal stops the upload at the next chunk.
                    CheckResponse();
                    CheckInterrupted();
                    ((ConfigurableBase)this).ThrowPendingErrors();
                    byte[] buffer = new byte[1024];
                    int read = source.pm(buffer, 0, buffer.Length);
                    if (read < 0)
                    {
                        break;
                    }

                    SendChannelDataWindowed(channel, buffer, 0, read);
                    RefreshDeadline(0);
                    sent += read;
                    // An extra wait happens each time the total reaches an exact multiple of 256
                    // KiB, i.e. every 256 full 1024-byte chunks.
                    if ((sent % (256 * 1024)) == 0)
                    {
                        WaitUntilDeadline();
                    }
                    byte[] chunk = StringUtil.w(buffer, 0, read);
                    // Example: 512 of 1024 bytes sent gives 50. The double division keeps the
                    // fraction before it is scaled.
                    int percent = (int)(length != 0 ? (double)sent / length * 100 : -1);
                    NotifyBytes(0, localPath, fileName, remoteDirectory, sent, percent, chunk);
                }

                NotifyFileEvent(0, localPath, fileName, remoteDirectory);
                // The zero byte ends the content, and ReadResponse then waits for the server to
                // confirm the file.
                SendChannelBytes(channel, AckByte);
                ReadResponse();
            }
            catch (System.IO.IOException ex)
            {
                string message = "Cannot read file: " + PgpException.c(ex);
                throw new PgpException(305, message);
            }
            catch (PgpException ex)
            {
                // Before rethrowing, reads once more in drain mode, which does not require the
                // channel to be open, to take whatever the server has already sent.
                ReadResponse(true);
                throw ex;
            }
        }

        /// <summary>
        /// Uploads from uploadStream or from localFile, which may be a file, a directory or a
        /// wildcard pattern. The channel is closed in the finally block whatever the outcome.
        /// </summary>
        private void Upload()
        {
            lock (SyncRoot)
            {
                // The remote target is checked first, so when both settings are missing the remote
                // error is the one reported.
                if (IsEmpty(remoteFile) && IsEmpty(remotePath))
                {
                    string message = "You must set RemoteFile or RemotePath before attempting a download or upload.";
                    throw new PgpException(1101, message);
                }
                else if (uploadStream == null && IsEmpty(localFile))
                {
                    string message = "You must set LocalFile or UploadStream before attempting to upload.";
                    throw new PgpException(1101, message);
                }
                string remoteTarget = AppendSeparator(remotePath, '/') + remoteFile;
                bool isDirectoryUpload = false;
                // The options are "-t" (sink mode) plus "p" to send times and "r" for recursion,
                // e.g. "-tpr " with both on, followed by the target.
                string options = "-t"
                + (preserveFileTime ? "p" : "")
                + (recursiveMode ? "r " : " ");
                try
                {
                    if (uploadStream != null)
                    {
                        StartCommand(options + QuoteIfNeeded(remoteTarget));

                        try
                        {
                            long length = 0;
                            try
                            {
                                // If the stream's length cannot be read, it stays 0 and the C
                                // header announces an empty file.
                                length = uploadStream.Ymn();
                            }
                            catch (System.IO.IOException)
                            {
                            }

                            // An empty path makes UpdateFileTime use the DateFormatter value
                            // instead of a file's time.
                            UpdateFileTime("", true);
                            UploadData(uploadStream, "", GetFileName(remoteTarget), GetParentPath(remoteTarget), length);
                        }
                        finally
                        {
                            // The caller's upload stream is closed only when eqq is true.
                            if (eqq)
                            {
                                try
                                {
                                    uploadStream.Yml();
                                }
                                catch (System.IO.IOException)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        string localDirectory = "";
                        string pattern = "*";
                        // A wildcard in localFile splits it into a directory and a pattern.
                        // Example: "C:\data\*.txt" gives directory "C:\data" and pattern "*.txt".
                        if (HasWildcard(localFile))
                        {
                            isDirectoryUpload = true;
                            localDirectory = GetParentPath(localFile);
                            pattern = GetFileName(localFile);
                        }
                        else
                        {
                            FilePath local = new FilePath(localFile);
                            if (local.GN())
                            {
                                isDirectoryUpload = true;
                                localDirectory = localFile;
                            }
                        }
                        // For directory uploads the command targets the parent of remoteTarget
                        // with a trailing '/'. Example: remotePath "/home/u" and remoteFile "dir"
                        // give "scp -t /home/u/", and the entries are then sent by name.
                        if (isDirectoryUpload)
                        {
                            remoteTarget = GetParentPath(remoteTarget);
                            StartCommand(options + QuoteIfNeeded(AppendSeparator(remoteTarget, '/')));
                            UploadDirectory(pattern, localDirectory, remoteTarget);
                        }
                        else
                        {
                            StartCommand(options + QuoteIfNeeded(remoteTarget));
                            UploadFile(localFile, remoteTarget);
                        }
                    }
                }
                finally
                {
                    CloseChannel();
                }
            }
        }

        /// <summary>
        /// Downloads into downloadStream or localFile. It runs "scp -f" and loops over the server's
        /// header lines, keeping the stack of open remote directories in a list, until the channel
        /// closes or BY() returns false.
        /// </summary>
        private void Download()
        {
            lock (SyncRoot)
            {
                // Unlike Upload, the local destination is checked before the remote source.
                if (downloadStream == null && IsEmpty(localFile))
                {
                    string message = "You must set LocalFile or DownloadStream before attempting to download.";
                    throw new PgpException(1101, message);
                }
                else if (IsEmpty(remoteFile) && IsEmpty(remotePath))
                {
                    string message = "You must set RemoteFile or RemotePath before attempting a download or upload.";
                    throw new PgpException(1101, message);
                }
                string remoteTarget = AppendSeparator(remotePath, '/') + remoteFile;
                string options = "-f"
                + (preserveFileTime ? "p" : "")
                + (recursiveMode ? "r " : " ");
                // More than one file can arrive when recursion is on or the remote target has a
                // wildcard. This choice controls how local paths are formed and whether per-file
                // errors are only reported.
                bool multipleFiles = recursiveMode || HasWildcard(remoteTarget);
                StartCommand(options + QuoteIfNeeded(remoteTarget));

                // Any error left from opening the channel is thrown before the first
                // acknowledgement is sent.
                HandleError(((ConfigurableBase)this).PendingError, "", "", "", false);
                // This first zero byte tells the remote "scp -f" to start sending headers.
                SendChannelBytes(channel, AckByte);
                try
                {
                    ObjectList directories = new ObjectList();
                    while (BY() && channelOpen)
                    {
                        // Per-entry state is cleared at the top of each pass so events and
                        // HandleChannelData never see values from the previous file.
                        currentLocalPath = "";
                        currentFileName = "";
                        currentRemotePath = "";
                        fileSize = -1;
                        receivingData = false;
                        bytesReceived = 0;

                        ((ConfigurableBase)this).PendingError = null;

                        string line = "";
                        // Blank lines and zero-byte acknowledgements both come back as "" and are
                        // skipped. A warning (1104) is only reported, and reading goes on, when
                        // ignoreWarning is set and several files are expected; any other error is
                        // thrown.
                        while (IsEmpty(line) && channelOpen)
                        {
                            try
                            {
                                line = ReadResponse();
                            }
                            catch (PgpException ex)
                            {
                                HandleError(ex, "", "", "", ignoreWarning && multipleFiles && ex.w() == 1104);
                            }
                        }
                        // Once the channel has closed, remaining buffered bytes are read in drain
                        // mode so a final warning or error still surfaces, and then the loop ends.
                        if (!channelOpen)
                        {
                            try
                            {
                                this.ReadResponse(true);
                            }
                            catch (PgpException ex)
                            {
                                HandleError(ex, "", "", "", ignoreWarning && multipleFiles && ex.w() == 1104);
                            }
                            break;
                        }

                        HandleError(((ConfigurableBase)this).PendingError, "", "", "", false);
                        if (line.StartsWith("T", System.StringComparison.Ordinal))
                        {
                            // Reads the first two nonzero integers after "T". Example: "T100 0 200
                            // 0" gives modified 100; the next "0" fills accessed with 0, which
                            // leaves it free, so "200" then becomes accessed and the last "0" ends
                            // the parse. Tokens that are not integers are skipped.
                            HeaderParser parser = new HeaderParser(StringUtil.DB(line, 1), " ", false);
                            lastModifiedTime = 0;
                            lastAccessedTime = 0;
                            while (parser.w())
                            {
                                string token = parser.c();
                                if (token.Trim().Length == 0)
                                {
                                    continue;
                                }

                                try
                                {
                                    if (lastModifiedTime == 0)
                                    {
                                        lastModifiedTime = int.Parse(token);
                                    }
                                    else if (lastAccessedTime == 0)
                                    {
                                        lastAccessedTime = int.Parse(token);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                            SendChannelBytes(channel, AckByte);
                        }
                        else if (line.StartsWith("E", System.StringComparison.Ordinal))
                        {
                            // The paths are built before the pop, so the event names the directory
                            // that is closing. An "E" with no open directory makes RemoveAt fail
                            // with index -1.
                            currentRemotePath = BuildPath(GetParentPath(remoteTarget), directories, '/');
                            currentLocalPath = BuildPath(localFile, directories, PathSeparator);
                            NotifyFileEvent(1, currentLocalPath, "", currentRemotePath);

                            directories.RemoveAt(directories.Count - 1);
                            SendChannelBytes(channel, AckByte);
                        }
                        else
                        {
                            // "D" and "C" lines have the form "<type><perm> <size> <name>". The
                            // first and second spaces mark where permissions and size end, and
                            // everything after the second space is the name, spaces included.
                            string header = line.Trim();
                            int space = header.IndexOf(' ');
                            string permissions = StringUtil.wt(header, 1, space);
                            header = StringUtil.DB(header, space + 1);
                            space = header.IndexOf(' ');
                            long size = StringUtil.Ds(StringUtil.wt(header, 0, space), 10);
                            string name = StringUtil.DB(header, space + 1);
                            // Names that are empty, "." or "..", or that contain a separator are
                            // rejected. HandleError with notifyOnly false throws, so such a name
                            // ends the download.
                            if ((line.StartsWith("D", System.StringComparison.Ordinal) || line.StartsWith("C", System.StringComparison.Ordinal)) && !IsValidEntryName(name))
                            {
                                string message = "SCP protocol error. Invalid entry name \"" + name + "\".";
                                HandleError(new PgpException(1103, message), "", "", "", false);
                                continue;
                            }
                            if (line.StartsWith("D", System.StringComparison.Ordinal))
                            {
                                directories.Add(name);
                                currentRemotePath = BuildPath(GetParentPath(remoteTarget), directories, '/');
                                currentLocalPath = BuildPath(localFile, directories, PathSeparator);
                                // The permissions of the last directory received become the value
                                // that ConfigureOption reports for DirectoryPermissions.
                                directoryPermissions = permissions;

                                NotifyEntries(1, currentLocalPath, "", currentRemotePath, new string[] { permissions });

                                FilePath directory = new FilePath(currentLocalPath);
                                directory.Gj();
                                SendChannelBytes(channel, AckByte);
                                continue;
                            }
                            else if (line.StartsWith("C", System.StringComparison.Ordinal))
                            {
                                currentRemotePath = BuildPath(GetParentPath(remoteTarget), directories, '/');
                                currentFileName = name;

                                bool isDirectory = false;
                                // For a single file, localFile is the destination unless it names
                                // a directory, in which case the remote name is added to it.
                                // Example: localFile "C:\dl" with an open directory "sub" and name
                                // "a.txt" gives "C:\dl\sub\a.txt" when several files are expected.
                                if (!multipleFiles)
                                {
                                    currentLocalPath = localFile;
                                    isDirectory = new FilePath(currentLocalPath).GN();
                                }
                                if (multipleFiles || isDirectory)
                                {
                                    currentLocalPath = BuildPath(localFile, directories, PathSeparator) + currentFileName;
                                }

                                NotifyEntries(1, currentLocalPath, currentFileName, currentRemotePath, new string[] { permissions });

                                fileSize = size;
                                filePermissions = permissions;
                            }
                            else
                            {
                                // A line that is not T, E, D or C becomes error 1103. Because
                                // notifyOnly is false, HandleError throws and the download ends.
                                string message = "SCP protocol error. " + StringUtil.DB(line, 1);
                                HandleError(new PgpException(1103, message), "", "", "", false);
                                continue;
                            }
                            CheckInterrupted();

                            bool ownsStream = false;
                            // A caller-supplied downloadStream takes every file's content, and
                            // existence checks are skipped. Otherwise a new file sink is opened
                            // for each file and is closed after that file.
                            outputStream = downloadStream;
                            if (outputStream == null)
                            {
                                FilePath target = new FilePath(currentLocalPath);
                                // With Overwrite off, if target.L() is true the file is skipped:
                                // error 1102 is reported (or thrown for a single file), and a
                                // warning line is sent so the server does not send the content.
                                if (!overwrite && target.L())
                                {
                                    string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                    HandleError(new PgpException(1102, message), currentLocalPath, currentFileName, currentRemotePath, multipleFiles);
                                    SendWarning(message);
                                    continue;
                                }

                                try
                                {
                                    outputStream = new FileOutputSink(currentLocalPath, !overwrite);
                                }
                                catch (System.IO.IOException ex)
                                {
                                    string message = "Cannot create file: " + PgpException.c(ex);
                                    HandleError(new PgpException(306, message), "", "", "", multipleFiles);
                                    SendWarning(message);
                                    continue;
                                }
                                ownsStream = true;
                            }

                            try
                            {
                                // receivingData must be set before the acknowledgement, because
                                // the server starts sending content as soon as it gets the byte,
                                // and HandleChannelData routes bytes by this flag.
                                receivingData = true;
                                SendChannelBytes(channel, AckByte);
                                // Waits until HandleChannelData has counted fileSize bytes and
                                // cleared receivingData, or until an error is pending. For several
                                // files a pending error is only reported and ends the wait.
                                while (receivingData && ((ConfigurableBase)this).PendingError == null)
                                {
                                    WaitUntilDeadline();
                                    if (!BY())
                                    {
                                        string message = "Encountered error while waiting for packet: server disconnected.";
                                        throw new PgpException(1001, message);
                                    }
                                    CheckInterrupted();
                                    if (HandleError(((ConfigurableBase)this).PendingError, currentLocalPath, currentFileName, currentRemotePath, multipleFiles))
                                    {
                                        break;
                                    }
                                }
                                // Acknowledges the end of this file's content so the server goes
                                // on to its next header.
                                SendChannelBytes(channel, AckByte);
                                NotifyFileEvent(1, currentLocalPath, currentFileName, currentRemotePath);
                            }
                            catch (PgpException ex)
                            {
                                ((ConfigurableBase)this).PendingError = ex;
                            }
                            finally
                            {
                                receivingData = false;
                                if (outputStream != null)
                                {
                                    try
                                    {
                                        // Ymp is called on every output stream, but Yml only on
                                        // streams this method opened. The caller's downloadStream
                                        // stays open for the next file.
                                        outputStream.Ymp();
                                    }
                                    catch (System.IO.IOException)
                                    {
                                    }
                                    if (ownsStream)
                                    {
                                        try
                                        {
                                            outputStream.Yml();
                                        }
                                        catch (System.IO.IOException)
                                        {
                                        }
                                    }
                                    outputStream = null;
                                }
                            }
                            UpdateFileTime(currentLocalPath, false);
                            // Code 201, a disconnect (1001), an interrupt (301), or any error in a
                            // single-file download, stored during the file is rethrown after cleanup,
                            // ending the whole download.
                            PgpException pending = ((ConfigurableBase)this).PendingError;
                            if (pending != null
                                && (pending.w() == 201 || pending.w() == 1001 || pending.w() == 301 || !multipleFiles))
                            {
                                throw pending;
                            }
                        }
                    }
                    // When eqq is true, the caller's download stream is closed after the last
                    // entry.
                    if (downloadStream != null && eqq)
                    {
                        try
                        {
                            downloadStream.Yml();
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                }
                finally
                {
                    CloseChannel();
                }
            }
        }

        /// <summary>
        /// Disposes the channel and ignores any exception from doing so. channel is set to null in
        /// all cases, so calling this again does nothing.
        /// </summary>
        private void ReleaseChannel()
        {
            try
            {
                if (channel != null)
                {
                    DisposeChannel(channel);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                channel = null;
            }
        }

        /// <summary>
        /// Sends an SCP warning: byte 1, the message text, then a line feed. This is the same form
        /// ReadResponse turns into error 1104.
        /// </summary>
        private void SendWarning(string message)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AppendByte((byte)1);
            buffer.AppendText(message);
            buffer.Append(ConfigurableBase.LineFeedBytes);
            SendChannelBytes(channel, buffer.ToArray());
        }

        private string ReadResponse()
        {
            string response = ReadResponse(false);
            return response;
        }

        /// <summary>
        /// Returns the next response from responseBuffer. A leading zero byte is an acknowledgement
        /// and gives "". A leading 1 or 2 plus text up to a line feed throws 1104 or 1103. Any
        /// other complete line is returned without its line feed.
        /// </summary>
        private string ReadResponse(bool drain)
        {
            string line = "";
            // In drain mode the loop runs once even after the channel has closed and returns what
            // was buffered, "" if nothing was. Otherwise it keeps waiting until a response is
            // complete or the channel closes.
            while (channelOpen || drain)
            {
                lock (SyncRoot)
                {
                    WaitUntilDeadline();
                    if (responseBuffer.GetLength() > 0)
                    {
                        int end = -1;
                        if (responseBuffer.GetByte(0) == 0)
                        {
                            responseBuffer.RemoveRange(0, 1);
                            break;
                        }
                        else if (responseBuffer.GetByte(0) == 1 || responseBuffer.GetByte(0) == 2)
                        {
                            end = responseBuffer.IndexOf(ConfigurableBase.LineFeedBytes);
                            // An error line is only taken once its line feed has arrived. Until
                            // then the bytes stay in the buffer and the next pass waits for more
                            // data.
                            if (end > 0)
                            {
                                string message = StringUtil.nM(responseBuffer.Slice(1, end));
                                int code = (responseBuffer.GetByte(0) == 1 ? 1104 : 1103);
                                responseBuffer.RemoveRange(0, end + 1);
                                throw new PgpException(code, message);
                            }
                        }
                        else
                        {
                            end = responseBuffer.IndexOf(ConfigurableBase.LineFeedBytes);
                            if (end > 0)
                            {
                                line = StringUtil.nM(responseBuffer.Slice(0, end));
                                responseBuffer.RemoveRange(0, end + 1);
                                break;
                            }
                        }
                    }
                }
                if (drain)
                {
                    return line;
                }
                // If BY() returns false while waiting, the wait fails with 1001, the code that
                // callers treat as fatal.
                if (!BY())
                {
                    string message = "Encountered error while waiting for packet: server disconnected.";
                    throw new PgpException(1001, message);
                }
            }
            return line;
        }

        /// <summary>
        /// Non-blocking variant used between upload chunks: it consumes one acknowledgement, throws
        /// a complete warning or error line, and discards one complete other line, but never waits.
        /// </summary>
        private void CheckResponse()
        {
            if (responseBuffer.GetLength() > 0)
            {
                int end = -1;
                if (responseBuffer.GetByte(0) == 0)
                {
                    responseBuffer.RemoveRange(0, 1);
                }
                else if (responseBuffer.GetByte(0) == 1 || responseBuffer.GetByte(0) == 2)
                {
                    end = responseBuffer.IndexOf(ConfigurableBase.LineFeedBytes);
                    if (end > 0)
                    {
                        string message = StringUtil.nM(responseBuffer.Slice(1, end));
                        int code = (responseBuffer.GetByte(0) == 1 ? 1104 : 1103);
                        responseBuffer.RemoveRange(0, end + 1);
                        throw new PgpException(code, message);
                    }
                }
                else
                {
                    end = responseBuffer.IndexOf(ConfigurableBase.LineFeedBytes);
                    if (end > 0)
                    {
                        responseBuffer.RemoveRange(0, end + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when there is no error. With notifyOnly it reports the error and returns
        /// true; otherwise it throws, so callers that pass false never see the return value.
        /// </summary>
        private bool HandleError(PgpException error, string localPath, string fileName, string remoteDirectory, bool notifyOnly)
        {
            bool handled;
            if (error != null)
            {
                if (notifyOnly)
                {
                    NotifyError(error.w(), error.N(), localPath, fileName, remoteDirectory);
                }
                else
                {
                    throw error;
                }
                handled = true;
            }
            else
            {
                handled = false;
            }
            return handled;
        }

        private string FormatTime(int seconds)
        {
            // The cast to long comes before multiplying by 1000, because doing it in int would
            // overflow for any value above about 2.1 million seconds.
            string text = new DateFormatter(((long) seconds) * 1000).v("MM/dd/yyyy HH:mm:ss");
            return text;
        }

        /// <summary>
        /// With read true, loads the times to send (seconds, from file.j() divided by 1000) before
        /// an upload. With read false, applies the received modified time to a downloaded file.
        /// </summary>
        private void UpdateFileTime(string path, bool read)
        {
            if (read)
            {
                // Both times are cleared first, so with PreserveFileTime off the later queries
                // report 0.
                lastModifiedTime = lastAccessedTime = 0;
                if (preserveFileTime)
                {
                    if (new FilePath(path).L())
                    {
                        FilePath file = new FilePath(path);
                        lastModifiedTime = (int)(file.j() / 1000);
                        lastAccessedTime = lastModifiedTime;
                    }
                    else
                    {
                        lastModifiedTime = (int)(new DateFormatter().w() / 1000);
                        lastAccessedTime = lastModifiedTime;
                    }
                }
            }
            else
            {
                try
                {
                    // Nothing is set for stream downloads, since there is no local file. A failure
                    // is reported as message 1105 and does not stop the transfer.
                    if (preserveFileTime && downloadStream == null)
                    {
                        long time = ((long) lastModifiedTime) * 1000;
                        new FilePath(path).K(time);
                    }
                }
                catch (System.Exception)
                {
                    NotifyMessage(1105, "Failed to set the file time."
                    + "(file:" + path + ")");
                }
            }
        }

        protected internal override void HandleChannelData(SshChannel sourceChannel, SshPacket packet)
        {
            byte[] data = packet.R();
            // While a download expects content, packet bytes are file data; at all other times
            // they are protocol responses added to responseBuffer.
            if (action == 3 && receivingData)
            {
                try
                {
                    // Only the bytes still owed to this file are written. Example: fileSize 1500
                    // with 1024 already received and a 600-byte packet gives count 476; the other
                    // 124 bytes of that packet are neither written nor added to responseBuffer.
                    int count = (int)System.Math.Min(fileSize - bytesReceived, data.Length);
                    bytesReceived += count;

                    if (outputStream != null)
                    {
                        outputStream.pY(data, 0, count);
                    }

                    data = StringUtil.w(data, 0, count);
                    // Example: 1024 of 1500 bytes gives 68 after truncation. An empty file reports
                    // -1.
                    int percent = (int)(fileSize != 0L ? (double)bytesReceived / fileSize * 100 : -1);
                    NotifyBytes(1, currentLocalPath, currentFileName, currentRemotePath, bytesReceived, percent, data);
                    if (bytesReceived >= fileSize)
                    {
                        receivingData = false;
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // A write failure is stored as pending error 304 and ends the wait loop in
                    // Download, instead of being thrown on this callback's thread.
                    string message = "Cannot write LocalFile: " + PgpException.c(ex);
                    ((ConfigurableBase)this).PendingError = new PgpException(304, message);
                    receivingData = false;
                }
            }
            else
            {
                if (data.Length > 0)
                {
                    responseBuffer.Append(data);
                }
            }
        }

        private static bool IsEmpty(string value)
        {
            bool empty = (value == null) || !(value.Length > 0);
            return empty;
        }

        private static bool IsValidEntryName(string name)
        {
            if (IsEmpty(name) || name.Equals(".") || name.Equals(".."))
            {
                return false;
            }
            // PathSeparator is checked along with both slashes, so a name from the server cannot
            // add a path level on either side.
            return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(PathSeparator) < 0;
        }

        /// <summary>
        /// Adds each list entry to root, each followed by separator. Example: root "C:\dl" with
        /// ["sub","x"] and '\' gives "C:\dl\sub\x\".
        /// </summary>
        private static string BuildPath(string root, ObjectList parts, char separator)
        {
            root = AppendSeparator(root, separator);
            int index = 0;
            while (index < parts.Count)
            {
                root = root + (string)(object)parts[index] + separator;
                index = index + 1;
            }
            string result = root;
            return result;
        }

        /// <summary>
        /// Adds separator unless the path already ends in '/' or PathSeparator. Empty or null gives
        /// "", so a missing RemotePath leaves just the remote file name. Example: "/home/u" with
        /// '/' gives "/home/u/".
        /// </summary>
        private static string AppendSeparator(string path, char separator)
        {
            if (IsEmpty(path))
            {
                return "";
            }
            char last = path[path.Length - 1];
            if (last != PathSeparator && last != '/')
            {
                return path + separator;
            }
            return path;
        }

        /// <summary>
        /// Wraps the path in double quotes when it has a space or backslash and is not already
        /// quoted. Example: "my file.txt" becomes "\"my file.txt\"".
        /// </summary>
        private static string QuoteIfNeeded(string path)
        {
            if (IsEmpty(path))
            {
                return path;
            }
            if (path[0] == '\"' && path[path.Length - 1] == '\"')
            {
                return path;
            }
            if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0)
            {
                return path;
            }
            return "\"" + path + "\"";
        }

        public static bool HasWildcard(string path)
        {
            int index = 0;
            while (index < path.Length)
            {
                char current = path[index];
                // '?', '*' and '<' all count as wildcards.
                if (current == '?' || current == '*' || current == '<')
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Returns the later of the last '\' and the last '/', or -1 when neither occurs, so both
        /// Windows and Unix paths split.
        /// </summary>
        private static int LastSeparatorIndex(string path)
        {
            int backslash = path.LastIndexOf('\\');
            int slash = path.LastIndexOf('/');
            if (backslash > slash)
            {
                slash = backslash;
            }
            int result = slash;
            return result;
        }

        /// <summary>
        /// Examples: "/a" gives "/", "a.txt" gives "", "C:\x" gives "C:\" (the separator is kept
        /// after a drive colon), and "/a/b" gives "/a".
        /// </summary>
        private static string GetParentPath(string path)
        {
            int index = LastSeparatorIndex(path);
            if (index == 0)
            {
                return StringUtil.wt(path, 0, 1);
            }
            else if (index == -1)
            {
                return "";
            }
            else if (index > 1 && path[index - 1] == ':')
            {
                return StringUtil.wt(path, 0, index + 1);
            }
            else
            {
                return StringUtil.wt(path, 0, index);
            }
        }

        /// <summary>
        /// Returns everything after the last separator. A path ending in a separator gives "", and
        /// one with no separator is returned whole.
        /// </summary>
        private static string GetFileName(string path)
        {
            int index = LastSeparatorIndex(path);
            if (index == -1)
            {
                return path;
            }
            return StringUtil.DB(path, index + 1);
        }

        /// <summary>
        /// Clearing channelOpen here ends the reading loops in ReadResponse and Download.
        /// </summary>
        protected internal override void OnChannelEndOfData(SshChannel sourceChannel)
        {
            channelOpen = false;
        }

        protected internal override void OnChannelClosed(SshChannel sourceChannel)
        {
            channelOpen = false;
        }

        /// <summary>
        /// The connection callbacks below forward to the listener only when one is set.
        /// </summary>
        public override void OnSocketClosed(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.CV(code, message);
            }
        }

        public override void NotifyKeyEvent(string hostKey, int code, string fingerprint, string algorithm)
        {
            if (this.listener != null)
            {
                this.listener.Al(hostKey, code, fingerprint);
            }
        }

        public override void OnSocketError(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.Cz(code, message);
            }
        }

        public void NotifyFileEvent(int direction, string localPath, string fileName, string remoteDirectory)
        {
            if (this.listener != null)
            {
                this.listener.po(direction, localPath, fileName, remoteDirectory);
            }
        }

        /// <summary>
        /// General messages go out as errors with empty local path, file name and remote directory.
        /// </summary>
        public override void NotifyMessage(int code, string message)
        {
            NotifyError(code, message, "", "", "");
        }

        public void NotifyError(int code, string message, string localPath, string fileName, string remoteDirectory)
        {
            if (this.listener != null)
            {
                this.listener.nY(code, message, localPath, fileName, remoteDirectory);
            }
        }

        public void NotifyEntries(int direction, string localPath, string fileName, string remoteDirectory, string[] permissions)
        {
            if (this.listener != null)
            {
                this.listener.nf(direction, localPath, fileName, remoteDirectory, permissions);
            }
        }

        public void NotifyBytes(int direction, string localPath, string fileName, string remoteDirectory, long bytesTransferred, int percentDone, byte[] data)
        {
            if (this.listener != null)
            {
                this.listener.J(direction, localPath, fileName, remoteDirectory, bytesTransferred, percentDone, data);
            }
        }

        /// <summary>
        /// The single zero byte used as an acknowledgement in both directions of the SCP exchange.
        /// </summary>
        private static byte[] AckByte = new byte[1];
        /// <summary>
        /// The running action code, 0 when idle, read and written under SyncRoot.
        /// </summary>
        private int action = 0;
        private SshChannel channel = null;
        private BodyStream downloadStream = null;
        private BodyStream outputStream = null;
        private BodyStream uploadStream = null;
        private ITransferListener listener = null;
        private string remotePath = "", remoteFile = "", localFile = "";
        private bool interrupted = false;
        /// <summary>
        /// The announced size of the file being downloaded. HandleChannelData compares
        /// bytesReceived against it to know when the content is complete.
        /// </summary>
        private long fileSize = -1;
        private string currentLocalPath = "", currentFileName = "", currentRemotePath = "";
        private long bytesReceived = 0;
        private string filePermissions = "0600", directoryPermissions = "0700";
        private bool overwrite = false, receivingData = false;
        /// <summary>
        /// Holds the protocol bytes received outside file content until ReadResponse or
        /// CheckResponse takes them.
        /// </summary>
        private ByteBuffer responseBuffer = new ByteBuffer();
        private bool recursiveMode = false, channelOpen = false, ignoreWarning = true;
        private int serverResponseWindow = 20;
        private int lastModifiedTime = 0, lastAccessedTime = 0;
        private bool preserveFileTime = true;
        /// <summary>
        /// The separator used for all local paths.
        /// </summary>
        private static char PathSeparator = FilePath.GH();
    }
}
