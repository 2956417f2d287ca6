/*
 * Runs SCP uploads and downloads by starting a remote "scp" command on an SSH session channel and
 * exchanging its control lines and single-byte status replies. RunAction lets one action run at a
 * time, tracked in currentAction under a lock on P, then dispatches to Upload or Download. Those
 * open the channel with StartScp and release it in a finally block. Incoming channel data either
 * goes straight to the current output stream while a file body is expected, or collects in
 * responseBuffer, which ReadResponseLine and CheckServerError parse. Progress, finished entries
 * and errors are forwarded to an optional ITransferObserver.
 */
using System;

using System.Data;



using System.IO;


namespace DataProvider
{
	/// <summary>
	/// Overrides the SshClient channel callbacks so the SCP state machine sees received data, end
	/// of file and channel close.
	/// </summary>
	internal sealed class ScpTransfer : SshClient
	{
        /// <summary>
        /// Action codes compared numerically in RunAction; Pump passes 0 and ResetTransportState
        /// passes 1 directly.
        /// </summary>
        private const int ActionNone = 0; // No activity.
		private const int ActionReset = 1;
		private const int ActionList = 2;
		private const int ActionDownload = 3; // Download.
		private const int ActionUpload = 4; // Upload.
		
		/// <summary>
		/// Non-zero while an action runs; RunAction's busy check and IsTransferring read it under
		/// the lock on P.
		/// </summary>
		private int currentAction = ActionNone;
		
		private SshChannel channel=null;
        /// <summary>
        /// When set, Download writes each file body into this stream instead of creating a local
        /// file.
        /// </summary>
        private StreamWrapper downloadStream=null;
        /// <summary>
        /// Target of the current file body; OnChannelDataReceived writes into it, and Download
        /// assigns it per file and clears it in a finally block.
        /// </summary>
        private StreamWrapper outputStream=null;
        private StreamWrapper uploadStream=null;
		
		private ITransferObserver observer = null;
		
		private string remotePath="";
		private string remoteFile="";
		private string localFile="";
		/// <summary>
		/// Set by CloseConnection and cleared at the start of each action; CheckInterrupted turns
		/// it into error 301.
		/// </summary>
		private bool interrupted = false;
		/// <summary>
		/// Size taken from the current C line, used to stop body reception; -1 between entries.
		/// </summary>
		private long fileLength=-1;

		private string currentLocalPath="";
		private string currentFileName="";
		private string currentRemotePath="";
		/// <summary>
		/// Body bytes counted so far for the current file, so OnChannelDataReceived can stop
		/// exactly at fileLength.
		/// </summary>
		private long bytesReceived=0;
		
		/// <summary>
		/// Mode text sent in the C header of uploads; each downloaded C line overwrites it with the
		/// server's mode.
		/// </summary>
		private string fileMode="0600";
		private string directoryPermissions="0700";
		
		private bool overwrite=false;
		/// <summary>
		/// Switches OnChannelDataReceived between writing file body bytes and buffering control
		/// data.
		/// </summary>
		private bool receivingData=false;	
		
		/// <summary>
		/// Control bytes from the server waiting to be parsed into status replies or protocol
		/// lines.
		/// </summary>
		private ByteBuffer responseBuffer = new ByteBuffer();
		
		private bool recursive = false;
		
		/// <summary>
		/// Set by StartScp and cleared by the EOF and close callbacks; read loops stop when it goes
		/// false.
		/// </summary>
		private bool channelOpen=false;
		/// <summary>
		/// When true, warnings (code 1104) during a multi-file download are reported instead of
		/// aborting.
		/// </summary>
		private bool ignoreWarning = true;
		
		/// <summary>
		/// WaitForServer calls fy() serverResponseWindow / 20 times, so the default 20 gives one
		/// call and any value below 20 gives none.
		/// </summary>
		private int serverResponseWindow = 20;
		/// <summary>
		/// Unix times in seconds, sent in or parsed from T lines.
		/// </summary>
		private int lastModifiedTime=0;
		private int lastAccessedTime=0;
		
		private bool preserveFileTime=true;

		/// <summary>
		/// A single zero byte, sent as the positive acknowledgment and as the end-of-body marker.
		/// </summary>
		static private byte[] NullByte = new byte[1];
		
		/// <summary>
		/// Separator used for local paths; AppendSeparator and IsPlainName treat it alongside '/'.
		/// </summary>
		private static char LocalSeparator = FileHandle.ri();
		
		/// <summary>
		/// An owner that implements ITransferObserver becomes the event receiver; the owner is
		/// passed to the base either way.
		/// </summary>
		public ScpTransfer(object owner, object context) : base(owner, context)
		{
			if(owner is ITransferObserver) observer = (ITransferObserver)owner;
			ResetState();
		}
		
		/// <summary>
		/// Returns every transfer setting and per-entry field to its default and drops the channel
		/// reference without closing it on the server side.
		/// </summary>
		private void ResetState()
        {
            currentAction = ActionNone;

            channel = null;
            remotePath = "";
            remoteFile = "";
            localFile = "";
            interrupted = false;
            fileLength = -1;

            currentLocalPath = "";
            currentFileName = "";
            currentRemotePath = "";

            bytesReceived = 0;

            fileMode = "0600";
            directoryPermissions = "0700";
            overwrite = false;
            receivingData = false;
            responseBuffer = new ByteBuffer();

            recursive = false;
            channelOpen = false;
            ignoreWarning = true;
            serverResponseWindow = 20;
            lastModifiedTime = 0;
            lastAccessedTime = 0;
            preserveFileTime = true;

            // Each stream close swallows IOException so one failing close does not stop the others
            // from being released.
            if (downloadStream != null)
            {
                try { downloadStream.CloseStream(); }
                catch (System.IO.IOException) { }

                downloadStream = null;
            }

            if (outputStream != null)
            {
                try { outputStream.CloseStream(); }
                catch (System.IO.IOException) { }

                outputStream = null;
            }

            if (uploadStream != null)
            {
                try { uploadStream.CloseStream(); }
                catch (System.IO.IOException) { }

                uploadStream = null;
            }

            F(true);
            ((ComponentBase)this).s(true);
            ((ByteConstants)this).n("UTF-8");
        }

        /// <summary>
        /// A handler that does not implement ITransferObserver leaves the current observer in place
        /// but is still passed to the base.
        /// </summary>
        public override void AttachHandlers(Object handler)
        {
            if(handler is ITransferObserver) observer = (ITransferObserver)handler;
            base.AttachHandlers(handler);
        }
        
        /// <summary>
        /// Forwards its argument to RunAction as an action code, so 3 starts a download, 4 an
        /// upload, 1 a reset and 0 an interrupt.
        /// </summary>
        public void SetMaxPacketSize(int action)
		{
			RunAction(action);
		}
		
		public void SetLocalFile(string value)
		{
			localFile = value;
		}
		
		public void SetRemotePath(string value)
		{
			remotePath = value;
		}
		
		/// <summary>
		/// Stores the remote file name, which Upload and Download join onto remotePath.
		/// </summary>
		public void SetClientIdentification(string value)
		{
			remoteFile = value;
		}
		
		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		/// <summary>
		/// Null becomes an empty string, which is then sent as-is in the upload C header.
		/// </summary>
		public void SetFileMode(string value)
		{
			fileMode = (value != null) ? value : "";
		}
		
		/// <summary>
		/// The base handles the reset first, then all SCP state and open streams are cleared.
		/// </summary>
		public override void OnConnectionReset()
		{
			base.OnConnectionReset();
			ResetState();
		}

		/// <summary>
		/// Action 0 makes RunAction call CloseConnection, interrupting any running transfer.
		/// </summary>
		public override void Pump()
		{
			RunAction(0);
		}

		protected internal override void ResetTransportState()
		{
			RunAction(1);
		}

		/// <summary>
		/// A key with no value returns the current setting as text; a key with a value stores it
		/// and returns an empty string. For example, a bare "ServerResponseWindow" returns "20" by
		/// default. LastModifiedTime and LastAccessedTime are only readable here; a value for them
		/// falls through to the base.
		/// </summary>
		protected internal override string ApplyConfigOption(ConfigEntry option)
		{
			if (option.KeyIs("RecursiveMode"))
			{
				if (option.IsBareKey())
					return recursive.ToString();
				else
					recursive = option.GetBoolean();
			}
			else if (option.KeyIs("DirectoryPermissions"))
			{
				if (option.IsBareKey())
					return directoryPermissions;
				else
					directoryPermissions = option.GetValue();
			}
			else if (option.KeyIs("IgnoreWarning"))
			{
				if (option.IsBareKey())
					return ignoreWarning.ToString();
				else
					ignoreWarning = option.GetBoolean();
			}
			else if (option.KeyIs("ServerResponseWindow"))
			{
				if (option.IsBareKey())
					return serverResponseWindow.ToString();
				else
					serverResponseWindow = option.GetInt();
			}
			else if (option.KeyIs("LastModifiedTime") && option.IsBareKey())
			{
				// Seconds are scaled to milliseconds and formatted in UTC as "MM/dd/yyyy
				// HH:mm:ss".
				return FormatTime(lastModifiedTime);
			}
			else if (option.KeyIs("LastAccessedTime") && option.IsBareKey())
			{
				return FormatTime(lastAccessedTime);
			}
			else if (option.KeyIs("PreserveFileTime"))
			{
				if (option.IsBareKey())
					return preserveFileTime.ToString();
				else
					preserveFileTime = option.GetBoolean();
			}
			else
				return base.ApplyConfigOption(option);

			return "";
		}

		/// <summary>
		/// Marks the running action as interrupted, only once, because repeated calls return at the
		/// first check. A call on the thread returned by F() returns without waiting, since waiting
		/// there would block the thread that must finish the transfer. Otherwise PulseAll wakes
		/// anything waiting on P, and the loop keeps calling fy() until no upload or download is
		/// active. The loop runs outside the lock so the transfer can take P to reset
		/// currentAction.
		/// </summary>
		internal override void CloseConnection()
		{
			lock (((ByteConstants)this).P)
            {
                if (interrupted)
                    return;

                interrupted = true;
                if (((ComponentBase)this).F() == SystemUtils.CurrentThread())
                    return;

                SystemUtils.PulseAll(((ByteConstants)this).P);
            }

            while (IsTransferring())
                fy();
		}

		/// <summary>
		/// True only while a download or upload action is marked as running.
		/// </summary>
		private bool IsTransferring()
		{
            lock (((ByteConstants)this).P)
            {
                return (currentAction == ActionDownload || currentAction == ActionUpload);
            }
		}

		/// <summary>
		/// Called between chunks and packets so an interrupt stops a transfer at the next check
		/// point with error 301.
		/// </summary>
		private void CheckInterrupted()
		{
            lock (((ByteConstants)this).P)
            {
                if (interrupted)
                    throw new ArchiveException(301, "Interrupted.");
            }
		}

		/// <summary>
		/// Integer division sets the count: a window of 100 gives five fy() calls, and 39 gives
		/// one.
		/// </summary>
		private void WaitForServer()
		{
			for(int i = 0; i < serverResponseWindow / 20; i++)
				fy();
		}

		/// <summary>
		/// Action 0 bypasses the busy check and only interrupts. Any other action throws 143 while
		/// another one runs, is then marked as current, and is dispatched outside the lock.
		/// ArchiveException from the action goes to ct(ex), and currentAction is restored in the
		/// finally block whatever happens.
		/// </summary>
		private void RunAction(int action)
		{
			int previousAction;

			lock (((ByteConstants)this).P)
            {
				previousAction = currentAction;
				if (action == ActionNone)
				{
					CloseConnection();
					return;
				}

                if (currentAction != ActionNone)
                    throw new ArchiveException(143, "Busy performing current action.");

                // When Sb() is false, a reset runs first as a nested RunAction call; its finally
                // block puts currentAction back to none, so the assignment below still sees a free
                // state.
                if (!(action == ActionReset || action == ActionList) && !Sb())
					SetMaxPacketSize(ActionReset);
					
				currentAction = action;
				interrupted = false;
			}
			fQ();
			
			try
			{
				switch(action)
				{
					case ActionReset:
						this.ReleaseChannel();
						base.ResetTransportState();
						fQ();
						break;
					case ActionDownload:
						Download();
						break;
					case ActionUpload:
						Upload();
						break;
				}
			} 
			catch(ArchiveException ex)
			{
				ct(ex);
			}
			finally
			{
				fV();
                lock (((ByteConstants)this).P)
                {
                    // previousAction is what the busy check saw, which is ActionNone for every
                    // action that got this far.
                    currentAction = previousAction;
                    ((ByteConstants)this).H();
                }
            }
		}

		/// <summary>
		/// Drops any earlier channel, then runs the remote command on a new session channel, for
		/// example "scp -tp /srv/a.txt". Setting channelOpen lets the read loops run until the EOF
		/// or close callback clears it.
		/// </summary>
		private void StartScp(string arguments)
		{
			this.ReleaseChannel();
			channel = OpenChannel("session");
			string command = "scp " + arguments;
			LogInfo("SCP command: " + command);
			StartChannelService(channel, "exec", command);
			channelOpen = true;
		}
		
		private void FinishChannel()
		{
			this.ReleaseChannel();
		}
		
		/// <summary>
		/// Sends the entries of one local directory. A file is sent when its name matches the
		/// pattern ignoring case. A directory is sent only in recursive mode, as a D line, its
		/// contents and an E line, for example "D0700 0 sub\n" followed later by "E\n". An error on
		/// one entry is reported and the loop moves on, except a disconnect (1001), which is
		/// rethrown. If the directory cannot be opened, error 303 is reported and nothing is sent.
		/// </summary>
		private void UploadDirectory(string pattern, string localDir, string remoteDir)
		{
			if(localDir.Equals("")) localDir = ".";
			FileHandle directory = null;
			try{ 
				directory = new FileHandle(localDir).rx();
			} catch(System.IO.IOException ex) {
				string message="Cannot open LocalFile: " + ArchiveException.A(ex);
				NotifyError(303, message, localDir, "", remoteDir);
			}
			if(directory == null) return;
				
			string[] names = directory.rM();
			if(names == null) return;
				
			for(int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				this.CheckInterrupted();
				OnIdleTimer(1);
				
				string localPath = AppendSeparator(localDir, LocalSeparator) + name;
				string remoteEntry = AppendSeparator(remoteDir, '/') + name;
				try{ 
					FileHandle entry = new FileHandle(localPath);
					if(entry.rd())
					{
						if(this.recursive)
						{
							// Passed as an array so the observer can change the mode before the D
							// line is built from permissions[0].
							string[] permissions = new string[]{directoryPermissions};
							NotifyTransferStart(0, localPath, "", remoteEntry, permissions);
							string line = "D" + permissions[0] + " 0 " + name + "\n";
							this.SendChannelData(channel, StringHelper.wr(line));
							UploadDirectory(pattern, localPath, remoteEntry);
							line = "E\n";
							this.SendChannelData(channel, StringHelper.wr(line));
							NotifyEntry(0, localPath, "", remoteEntry);
						}
					}
					else
						if(WildcardMatcher2.MatchesIgnoreCase(name, pattern, '/' != LocalSeparator))
							UploadFile(localPath, remoteEntry);
							
				} catch(ArchiveException ex) {
					if(ex.U() == 1001) throw ex;
					NotifyError(ex.U(), ex.A(), localPath, name, remoteDir);
				}
			}
		}
		
		/// <summary>
		/// The local file must pass H(), or 305 is thrown. Timestamps are read before sending, and
		/// the source stream is closed in a finally block even when the send fails.
		/// </summary>
		private void UploadFile(string localPath, string remoteTarget)
		{
			FileHandle file = new FileHandle(localPath);
			if(!file.H())
				throw new ArchiveException(305, "Could not open file \"" + localPath + "\".");
			StreamWrapper source = null;
			try{ 
                source = new FileReadStream(localPath);
            } catch(System.IO.IOException ex) {
				string message="Cannot open LocalFile: " + ArchiveException.A(ex);
				throw new ArchiveException(303, message);
			}
			
			try
			{
				UpdateFileTime(localPath, true);
				SendFile(source, localPath, GetFileName(remoteTarget), GetParentPath(remoteTarget), file.s());
			}
			finally
			{
				try{ source.CloseStream(); } catch(System.IO.IOException) {}
			}
		}
		
		/// <summary>
		/// Sends one file. An optional time line such as "T100 0 100 0\n" comes first, then a
		/// header such as "C0600 1234 a.txt\n", each waiting for the server's reply. The body
		/// follows in 1024-byte chunks, then a zero byte and a final reply. The mode also goes
		/// through a one-element array so the observer can replace it.
		/// </summary>
		private void SendFile(StreamWrapper source, string localPath, string fileName, string remoteDir, long length)
		{
			string[] mode = new string[]{fileMode};
			NotifyTransferStart(0, localPath, fileName, remoteDir, mode);
			if(preserveFileTime)
			{
				string timeLine = "T" + lastModifiedTime + " 0 " + lastAccessedTime + " 0" + '\n';
				this.SendChannelData(channel, StringHelper.wr(timeLine));
				string timeReply = ReadResponse();
				// ReadResponse returns an empty string when the server answers with the zero
				// status byte, so any text here means the server sent a protocol line instead of
				// an OK.
				if(HasText(timeReply)) throw new ArchiveException(1103, "SCP protocol error. " + timeReply + ".");
			}
			string header = "C" + mode[0] + " " + length + " " + fileName + "\n";
			this.SendChannelData(channel, StringHelper.wr(header));
			string headerReply = ReadResponse();
			if(HasText(headerReply)) throw new ArchiveException(1103, "SCP protocol error. " + headerReply + ".");
			try
			{
				long sent=0;
				WaitForServer();
				cN(0);
				while(sent < length)
				{
					if(Sb() == false)
					{
						string message = "Encountered error while waiting for packet: server disconnected.";
						throw new ArchiveException(1001, message);
					}
					
					// Consumes any status the server sent during the body; a warning (1) or an
					// error (2) throws at once.
					CheckServerError();
					CheckInterrupted();
					((ByteConstants)this).H();
			
					byte[] chunk = new byte[1024];
					int count = source.ReadInto(chunk, 0, chunk.Length);
					// A negative count ends the body early, so fewer than length bytes may be
					// sent.
					if(count < 0) break;
					SendChannelDataWithWindow(channel, chunk, 0, count);
					cN(0);
					sent += count;
					// Each multiple of 262144 bytes sent, that is every 256 full chunks, triggers
					// an extra fy() call.
					if(sent % (1024*256) == 0) fy();
					byte[] data = StringHelper.yV(chunk, 0, count);
					// For a length of 4096, after the first chunk sent = 1024 gives 25; a zero
					// length gives -1.
					int percent = length == 0 ? -1 : (int)((double)sent/length*100);
					NotifyTransferData(0, localPath, fileName, remoteDir, sent, percent, data);
				}
				NotifyEntry(0, localPath, fileName, remoteDir);
				this.SendChannelData(channel, NullByte);
				ReadResponse();
			}
			catch(System.IO.IOException ex)
			{
				string message = "Cannot read file: " + ArchiveException.A(ex);
				throw new ArchiveException(305, message);
			}
			catch(ArchiveException ex)
			{
				// Reads whatever status is already buffered without waiting before the error
				// propagates.
				ReadResponseLine(true);
				throw ex;
			}
		}

		/// <summary>
		/// Needs a remote name or path and either a local file or an upload stream, otherwise it
		/// throws 1101. The target joins them; remotePath "/srv" and remoteFile "a.txt" give
		/// "/srv/a.txt". Options are "-t", plus "p" when preserving times and "r" when recursive. A
		/// stream upload sends a single file. A wildcard or a directory in localFile sends a
		/// directory's entries. Anything else sends one file. The channel is released in the
		/// finally block on every path.
		/// </summary>
		private void Upload()
		{
            lock (((ByteConstants)this).P)
            {
                if (!HasText(remoteFile) && !HasText(remotePath))
                {
                    string message = "You must set RemoteFile or RemotePath before attempting a download or upload.";
                    throw new ArchiveException(1101, message);
                }

                if (uploadStream == null && !HasText(localFile))
                {
                    string message = "You must set LocalFile or UploadStream before attempting to upload.";
                    throw new ArchiveException(1101, message);
                }
                string target = AppendSeparator(remotePath, '/') + remoteFile;

                bool isDirectory = false;
                string options = "-t" + (preserveFileTime ? "p" : "") + (recursive ? "r " : " ");
                try
                {
                    if (uploadStream != null)
                    {
                        StartScp(options + QuoteIfNeeded(target));
                        try
                        {
                            long length = 0;
                            // If the stream cannot report its remaining length, the length stays
                            // 0, so the C header announces an empty file.
                            try { length = uploadStream.RemainingLength(); }
                            catch (System.IO.IOException)
                            {
                            }
                            UpdateFileTime("", true);
                            SendFile(uploadStream, "", GetFileName(target), GetParentPath(target), length);
                        }
                        finally
                        {
                            // The caller's stream is closed only when emc is set.
                            if (emc)
                            {
                                try { uploadStream.CloseStream(); }
                                catch (System.IO.IOException)
                                {
                                }
                            }
                        }
                        return;
                    }

                    string sourceDir = "";
                    string pattern = "*";
                    // With wildcards, the parent folder is read and the last path part becomes the
                    // match pattern; a plain directory keeps the default pattern "*".
                    if (SetSignatureList(localFile))
                    {
                        isDirectory = true;
                        sourceDir = GetParentPath(localFile);
                        pattern = GetFileName(localFile);
                    }
                    else
                    {
                        FileHandle local = new FileHandle(localFile);
                        if (local.rd())
                        {
                            isDirectory = true;
                            sourceDir = localFile;
                        }
                    }

                    if (isDirectory)
                    {
                        // For directory sends, scp is started on the target's parent with a
                        // trailing '/', and each entry's name comes from the D or C line.
                        target = GetParentPath(target);
                        StartScp(options + QuoteIfNeeded(AppendSeparator(target, '/')));
                        UploadDirectory(pattern, sourceDir, target);
                    }
                    else
                    {
                        StartScp(options + QuoteIfNeeded(target));
                        UploadFile(localFile, target);
                    }
                }
                finally
                {
                    FinishChannel();
                }
            }
        }

		/// <summary>
		/// Needs a local file or download stream and a remote name or path, otherwise it throws
		/// 1101. Options are "-f" plus "p" and "r" as for uploads. multipleFiles is true in
		/// recursive mode or when the source has wildcards, and it decides whether per-file errors
		/// are reported or abort the download. After the start, a zero byte tells the server to
		/// begin. Each loop pass reads one control line and handles it as a time line (T), the end
		/// of a directory (E), the start of a directory (D) or a file (C).
		/// </summary>
		private void Download()
		{
            lock (((ByteConstants)this).P)
            {
                if (downloadStream == null && !HasText(localFile))
                {
                    string message = "You must set LocalFile or DownloadStream before attempting to download.";
                    throw new ArchiveException(1101, message);
                }
                if (!HasText(remoteFile) && !HasText(remotePath))
                {
                    string message = "You must set RemoteFile or RemotePath before attempting a download or upload.";
                    throw new ArchiveException(1101, message);
                }

                string source = AppendSeparator(remotePath, '/') + remoteFile;

                string options = "-f" + (preserveFileTime ? "p" : "") + (recursive ? "r " : " ");

                bool multipleFiles = recursive ? true : SetSignatureList(source);
                StartScp(options + QuoteIfNeeded(source));

                // Throws any error left in ekk before the transfer begins.
                HandleError(ekk, "", "", "", false);

                SendChannelData(channel, NullByte);

                try
                {
                    // Stack of directory names opened by D lines and closed by E lines, used to
                    // build nested local and remote paths.
                    ItemList directories = new ItemList();

                    while (Sb() && channelOpen)
                    {
                        currentLocalPath = "";
                        currentFileName = "";
                        currentRemotePath = "";
                        fileLength = -1;
                        receivingData = false;
                        bytesReceived = 0;
                        ekk = null;

                        string line = "";
                        while (!HasText(line) && channelOpen)
                        {
                            try { line = ReadResponse(); }
                            catch (ArchiveException ex)
                            {
                                // A warning (1104) is only reported when ignoreWarning is set and
                                // several files are expected; any other error is thrown.
                                this.HandleError(ex, "", "", "", ignoreWarning && multipleFiles && ex.U() == 1104);
                            }
                        }

                        if (!channelOpen)
                        {
                            try { ReadResponseLine(true); }
                            catch (ArchiveException ex)
                            {
                                this.HandleError(ex, "", "", "", ignoreWarning && multipleFiles && ex.U() == 1104);
                            }
                            break;
                        }

                        this.HandleError(ekk, "", "", "", false);

                        // For "T100 0 200 0", the first number sets lastModifiedTime to 100. The
                        // "0" leaves lastAccessedTime at zero, so it still counts as unset, and
                        // 200 fills it. With both set, the last "0" ends the loop. Tokens that
                        // fail to parse are skipped.
                        if (line.StartsWith("T", StringComparison.Ordinal))
                        {//modify file time
                            PathSegment tokens = new PathSegment(StringHelper.ss(line, 1), " ", false);
                            lastModifiedTime = 0;
                            lastAccessedTime = 0;

                            while (tokens.p())
                            {
                                string token = tokens.g();
                                if (token.Trim().Length == 0)
                                    continue;
                                try
                                {
                                    if (lastModifiedTime == 0)
                                    {
                                        lastModifiedTime = Int32.Parse(token);
                                    }
                                    else if (lastAccessedTime == 0)
                                    {
                                        lastAccessedTime = Int32.Parse(token);
                                    }
                                    else
                                        break;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            SendChannelData(channel, NullByte);
                        }
                        else if (line.StartsWith("E", StringComparison.Ordinal))
                        {//end current directory
                            // Paths are built before the name is popped so the notification names
                            // the directory being closed.
                            currentRemotePath = BuildPath(GetParentPath(source), directories, '/');

                            this.currentLocalPath = BuildPath(localFile, directories, LocalSeparator);

                            NotifyEntry(1, currentLocalPath, "", currentRemotePath);
                            directories.RemoveAt(directories.Count - 1); // Remove this directory's name from the set

                            SendChannelData(channel, NullByte);
                        }
                        else
                        {
                            // In a line such as "C0644 1234 a.txt", the mode, size and name are
                            // the three space-separated fields after the leading letter.
                            String entry = line.Trim();
                            int space = entry.IndexOf(' ');
                            String permissions = StringHelper.yN(entry, 1, space); // Get the permissions

                            entry = StringHelper.ss(entry, space + 1);
                            space = entry.IndexOf(' ');

                            long size = StringHelper.Oq(StringHelper.yN(entry, 0, space), 10);

                            string name = StringHelper.ss(entry, space + 1);

                            // Names that are empty, made only of dots or spaces, or contain a path
                            // separator are rejected with 1103 instead of being written locally.
                            if ((line.StartsWith("D", StringComparison.Ordinal) || line.StartsWith("C", StringComparison.Ordinal)) && !IsPlainName(name))
                            {
                                string error = "SCP protocol error. Invalid file name: " + name;
                                this.HandleError(new ArchiveException(1103, error), "", "", "", false);
                                continue;
                            }

                            if (line.StartsWith("D", StringComparison.Ordinal))
                            {//create this directory
                                directories.Add(name); // Add this directory to the set

                                currentRemotePath = BuildPath(GetParentPath(source), directories, '/');

                                this.currentLocalPath = BuildPath(localFile, directories, LocalSeparator);
                                // The server's mode for this directory replaces the setting that
                                // uploads use for D lines.
                                directoryPermissions = permissions;

                                NotifyTransferStart(1, currentLocalPath, "", currentRemotePath, new string[] { permissions });
                                FileHandle directory = new FileHandle(currentLocalPath);
                                directory.rj();
                                SendChannelData(channel, NullByte);
                                continue;
                            }
                            else if (line.StartsWith("C", StringComparison.Ordinal))
                            {
                                currentRemotePath = BuildPath(GetParentPath(source), directories, '/');

                                currentFileName = name;

                                // A single-file download writes to localFile itself unless that is
                                // an existing directory; then, as in multi-file mode, the server's
                                // name is appended to localFile plus the directory stack.
                                bool localIsDirectory = false;
                                if (!multipleFiles)
                                {
                                    currentLocalPath = localFile;
                                    localIsDirectory = new FileHandle(currentLocalPath).rd();
                                }
                                if (multipleFiles || localIsDirectory)
                                    currentLocalPath = BuildPath(localFile, directories, LocalSeparator) + currentFileName;

                                NotifyTransferStart(1, currentLocalPath, currentFileName, currentRemotePath, new string[] { permissions });

                                fileLength = size;
                                fileMode = permissions;
                            }
                            else
                            {
                                string error = "SCP protocol error. " + StringHelper.ss(line, 1);
                                this.HandleError(new ArchiveException(1103, error), "", "", "", false);
                                continue;
                            }

                            string message;

                            CheckInterrupted();

                            bool ownsStream = false;

                            outputStream = downloadStream;
                            if (outputStream == null)
                            {
                                FileHandle target = new FileHandle(currentLocalPath);
                                // An existing file with Overwrite off gives 1102, which is
                                // reported in multi-file mode and thrown otherwise. The warning
                                // line sent to the server skips this file.
                                if (!overwrite && target.H())
                                {
                                    message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                    this.HandleError(new ArchiveException(1102, message), currentLocalPath, currentFileName, currentRemotePath, multipleFiles);
                                    SendWarning(message);
                                    continue;
                                }

                                try { outputStream = new FileWriteStream(currentLocalPath, !overwrite); }
                                catch (System.IO.IOException ex)
                                {
                                    message = "Cannot create file: " + ArchiveException.A(ex);
                                    this.HandleError(new ArchiveException(306, message), "", "", "", multipleFiles);
                                    SendWarning(message);
                                    continue;
                                }
                                ownsStream = true;
                            }

                            try
                            {
                                receivingData = true;
                                // The zero byte asks the server for the body;
                                // OnChannelDataReceived clears receivingData once fileLength bytes
                                // arrive, or sets ekk on a write failure.
                                SendChannelData(channel, NullByte);

                                while (receivingData && ekk == null)
                                {
                                    fy();
                                    if (!Sb())
                                    {
                                        message = "Encountered error while waiting for packet: server disconnected.";
                                        throw new ArchiveException(1001, message);
                                    }

                                    CheckInterrupted();

                                    if (HandleError(ekk, currentLocalPath, currentFileName, currentRemotePath, multipleFiles))
                                        break;
                                }

                                // Acknowledges the complete body before the file is reported as
                                // finished.
                                SendChannelData(channel, NullByte);
                                NotifyEntry(1, currentLocalPath, currentFileName, currentRemotePath);
                            }
                            catch (ArchiveException ex)
                            {
                                // The error is held in ekk so the stream is flushed and closed
                                // first; the check below decides whether the download continues.
                                ekk = ex;
                            }
                            finally
                            {
                                receivingData = false;
                                if (outputStream != null)
                                {
                                    try { outputStream.FlushStream(); }
                                    catch (System.IO.IOException) { }

                                    // Only a stream this loop created is closed; a caller's
                                    // download stream is flushed but left open.
                                    if (ownsStream)
                                        try { outputStream.CloseStream(); }
                                        catch (System.IO.IOException) { }

                                    outputStream = null;
                                }
                            }

                            UpdateFileTime(currentLocalPath, false); // Preserve file time

                            // Code 201, a disconnect (1001), an interrupt (301), or any error in a
                            // single-file download, aborts the whole download after the file is closed.
                            if (ekk != null && (ekk.U() == 201 || ekk.U() == 1001 || ekk.U() == 301 || !multipleFiles))
                                throw ekk;
                        }
                    }

                    // The caller's stream is closed only when emc is set.
                    if (downloadStream != null && emc)
                    {
                        try { downloadStream.CloseStream(); }
                        catch (System.IO.IOException) { }
                    }
                }
                finally
                {
                    FinishChannel();
                }
            }
        }
		
		/// <summary>
		/// Exceptions from flushing are swallowed, and the reference is cleared in the finally
		/// block either way.
		/// </summary>
		private void ReleaseChannel()
		{
			try
			{
				if(channel != null)
					FlushChannelData(channel);
			}
			catch(Exception) {}
			finally {channel = null;}
		}
		
		/// <summary>
		/// Sends status 1 followed by the message and the same terminator that ReadResponseLine
		/// searches for, which the remote scp reads as a warning.
		/// </summary>
		private void SendWarning(string message)
		{
			ByteBuffer buffer = new ByteBuffer();
			buffer.AppendByte(1);
			buffer.AppendText(message);
			buffer.Append(ByteConstants.ekb);
			SendChannelData(channel, buffer.ToArray());
		}
		
		private string ReadResponse()
		{
			string line = ReadResponseLine(false);
			return line;
		}
		
		/// <summary>
		/// Each pass calls fy() under the lock, then looks at the first buffered byte. A 0 is
		/// consumed and the current, empty, line is returned. A 1 or 2 with a complete message
		/// throws 1104 or 1103 respectively, with the text between the status byte and the
		/// terminator. Any other byte returns the text up to the terminator. Incomplete data stays
		/// buffered for the next pass. With noWait there is a single pass; otherwise the loop ends
		/// when the channel closes, or throws 1001 when the session is lost.
		/// </summary>
		private string ReadResponseLine(bool noWait)
		{
            string line = "";

            while (channelOpen || noWait)
            {
                lock (((ByteConstants)this).P)
                {
                    fy();

                    if (responseBuffer.Length() > 0)
                    {
                        int end = -1;//Ending index of the message

                        if (responseBuffer.ByteAt(0) == 0)
                        {
                            responseBuffer.RemoveRange(0, 1);
                            return line;
                        }
                        else if (responseBuffer.ByteAt(0) == 1 || responseBuffer.ByteAt(0) == 2)
                        {
                            end = responseBuffer.IndexOfBytes(ByteConstants.ekb);

                            if (end > 0)
                            {
                                string error = StringHelper.rG(responseBuffer.Slice(1, end));

                                int code = (responseBuffer.ByteAt(0) == 1 ? 1104 : 1103);

                                responseBuffer.RemoveRange(0, end + 1);

                                throw new ArchiveException(code, error);
                            }
                        }
                        else
                        {
                            end = responseBuffer.IndexOfBytes(ByteConstants.ekb);

                            if (end > 0)
                            {
                                line = StringHelper.rG(responseBuffer.Slice(0, end));
                                responseBuffer.RemoveRange(0, end + 1);
                                return line;
                            }
                        }
                    }
                }

                if (noWait)
                    return line;

                if (!Sb())
                {
                    string message = "Encountered error while waiting for packet: server disconnected.";
                    throw new ArchiveException(1001, message);
                }
            }

            return line;
        }
		
		/// <summary>
		/// A non-blocking variant of the same parsing: it consumes a zero byte, throws on a
		/// complete warning or error, and discards plain text lines.
		/// </summary>
		private void CheckServerError()
		{
			if(responseBuffer.Length() > 0)
			{
				int end = -1;
				
				if(responseBuffer.ByteAt(0) == 0)
				{
					responseBuffer.RemoveRange(0, 1);
				}
				else if(responseBuffer.ByteAt(0) == 1 || responseBuffer.ByteAt(0) == 2)
				{
					end = responseBuffer.IndexOfBytes(ByteConstants.ekb);
					if(end > 0)
					{
						string error = StringHelper.rG(responseBuffer.Slice(1, end));
													
						int code = (responseBuffer.ByteAt(0) == 1 ? 1104 : 1103);

						responseBuffer.RemoveRange(0, end + 1);
						
						throw new ArchiveException(code, error);
					}
				}
				else
				{
					end = responseBuffer.IndexOfBytes(ByteConstants.ekb);
					
					if(end > 0)
						responseBuffer.RemoveRange(0, end + 1);
				}
			}
		}

		/// <summary>
		/// Returns false for no error. In continue mode the error is reported and true is returned;
		/// otherwise it is thrown.
		/// </summary>
		private bool HandleError(ArchiveException error, string localPath, string fileName, string remoteDir, bool canContinue)
		{
			if(error != null)
			{
				if(canContinue)
				{
					NotifyError(error.U(), error.A(), localPath, fileName, remoteDir);
				}
				else
				{
					throw error;
				}
				return true;
			}
			return false;
		}
		
		private string FormatTime(int seconds)
		{
			string text = new FlexibleDate(seconds*1000L).FormatUtc("MM/dd/yyyy HH:mm:ss");
			return text;
		}
		
		/// <summary>
		/// In read mode, both times are reset, then set to the local file's W() value, or to the
		/// current time when H() is false, divided by 1000 to get seconds. Both times get the same
		/// value. In write mode, the modification time is applied only when preserving times and
		/// writing to a local file rather than a caller stream. A failure is reported as 1105
		/// instead of being thrown.
		/// </summary>
		private void UpdateFileTime(string path, bool read)
		{
			if(read)
			{
				lastModifiedTime = lastAccessedTime = 0;
				if(preserveFileTime)
				{
					if(new FileHandle(path).H())
					{
						FileHandle file = new FileHandle(path);
						lastModifiedTime = (int)(file.W()/1000);
						lastAccessedTime = lastModifiedTime;
					}
					else
					{
						lastModifiedTime = (int)(new FlexibleDate().ToUnixMilliseconds()/1000);
						lastAccessedTime = lastModifiedTime;
					}
				}
			}
			else
			{
				try
				{
					if(preserveFileTime && downloadStream == null)
					{
						long time = lastModifiedTime*1000L;
						new FileHandle(path).W(time);
					}
				}
				catch (Exception)
				{
					this.OnError(1105, "Failed to set the file time.(file:" + path + ")");
				}
			}
		}

		/// <summary>
		/// While a download body is expected, at most the bytes still missing are taken from each
		/// packet. With fileLength 1500 and 1024 already received, a 600-byte packet contributes
		/// 476. The bytes are written when a stream exists and are then reported with a percentage,
		/// -1 for an empty file. Any other data is appended to responseBuffer for the response
		/// parsers.
		/// </summary>
		protected internal override void OnChannelDataReceived(SshChannel source, PacketBuffer packet)
		{
			byte[] data = packet.ReadBlock();
			
			if(currentAction == ActionDownload && receivingData)
			{
				try
				{
					int count = (int)System.Math.Min(fileLength - bytesReceived, data.Length);

					bytesReceived += count;
					if(outputStream != null)
                    {
						outputStream.WriteRange(data, 0, count);
                    }
                    data = StringHelper.yV(data, 0, count);
					int percent = (fileLength != 0 ? (int)((double)bytesReceived/fileLength*100) : -1);
					NotifyTransferData(1, currentLocalPath, currentFileName, currentRemotePath, bytesReceived, percent, data);
					
					// Reaching the announced size ends the wait loop in Download.
					if(bytesReceived >= fileLength)
						receivingData = false;
				}
				catch(System.IO.IOException ex)
				{
					string message = "Cannot write LocalFile: " + ArchiveException.A(ex);
					ekk = new ArchiveException(304, message);
					receivingData = false;
				}
			}
			else
			{
				if(data.Length > 0)
					responseBuffer.Append(data);
			}
		}
		
		private static bool HasText(string value)
		{
			return (value != null && value.Length>0);
		}
		
		/// <summary>
		/// Rejects empty names, names of only dots or spaces such as "." or "..", and names
		/// containing '/', '\\' or the local separator.
		/// </summary>
		private static bool IsPlainName(string name)
		{
			if(!HasText(name) || name.TrimEnd('.', ' ').Length == 0)
				return false;
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(LocalSeparator) < 0;
		}
		
		/// <summary>
		/// Joins the stack onto the base with a trailing separator after each part: "/srv", ["a",
		/// "b"] and '/' give "/srv/a/b/". An empty base gives "a/b/".
		/// </summary>
		private static string BuildPath(string basePath, ItemList parts, char separator)
		{
			basePath = AppendSeparator(basePath, separator);
			for(int i = 0; i < parts.Count; i++)
				basePath = basePath + (string)parts[i] + separator;
			return basePath;
		}
		
		/// <summary>
		/// An empty path stays empty; a path already ending in '/' or the local separator is
		/// returned unchanged.
		/// </summary>
		private static string AppendSeparator(string path, char separator)
		{
			if(!HasText(path))
				return "";
							
			char last = path[path.Length - 1];
			
			return (last != LocalSeparator && last != '/') ? (path + separator) : path;
		}

		/// <summary>
		/// Quotes paths containing a space or backslash, so "my dir/a.txt" becomes "\"my
		/// dir/a.txt\""; paths already wrapped in quotes are left alone.
		/// </summary>
		private static string QuoteIfNeeded(string path)
		{
			if(!HasText(path))
				return path;

			if((path[0] == '"' && path[path.Length - 1] == '"'))
				return path;

			return (path.IndexOf(' ') >= 0 || path.IndexOf('\\') >= 0) ? ("\"" + path + "\"") : path;
		}

		/// <summary>
		/// True when the path contains '?', '*' or '&lt;'; callers use it to tell wildcard paths
		/// from plain ones.
		/// </summary>
		public static bool SetSignatureList(string path)
		{
			for(int i = 0; i < path.Length; i++)
			{
				char c = path[i];
				if(c == '?' || c == '*' || c == '<')
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Position of the last '/' or '\\', whichever comes later, or -1 when neither occurs.
		/// </summary>
		private static int LastSeparatorIndex(string path)
		{
			int backslash = path.LastIndexOf('\\'), slash = path.LastIndexOf('/');
			
			if(backslash > slash)
				slash = backslash;
			return slash;
		}

		/// <summary>
		/// A separator at position 0 keeps just the leading character, no separator gives an empty
		/// string, and a separator right after a colon past position 1 keeps that separator in the
		/// cut.
		/// </summary>
		private static string GetParentPath(string path) // Parent directory path
		{
			int index = LastSeparatorIndex(path);
			
			if(index == 0)
			{
				return StringHelper.yN(path, 0, 1);
			}
			else if(index == -1)
			{
				return "";
			}
			else
			{
				return (index > 1 && path[index-1] == ':') ? StringHelper.yN(path, 0, index + 1) : StringHelper.yN(path, 0, index);
			}
		}
		
		/// <summary>
		/// A path without separators is returned whole.
		/// </summary>
		private static string GetFileName(string path)
		{
			int index = LastSeparatorIndex(path);

			return index == -1 ? path : StringHelper.ss(path, index + 1);
		}
		
		/// <summary>
		/// Ends every loop that waits on channelOpen.
		/// </summary>
		protected internal override void OnChannelEof(SshChannel source)
		{
			channelOpen = false;
		}
		
		protected internal override void OnChannelClosed(SshChannel source)
		{
			channelOpen = false;
		}
		
		/// <summary>
		/// Session events are forwarded only when an observer is attached and are dropped
		/// otherwise; OnHostEvent does not pass on its last argument.
		/// </summary>
		public override void OnSessionError(int code, string message)
		{
			if(observer != null)
				observer.Ni(code, message);
		}

		public override void OnHostEvent(string host, int port, string text, string extra)
		{
			if(observer != null)
				observer.aJ(host, port, text);
		}
		
		public override void OnSessionClosed(int code, string message)
		{
			if(observer != null)
				observer.NP(code, message);
		}
		
		/// <summary>
		/// Direction is 0 for uploads and 1 for downloads, as passed by SendFile, UploadDirectory
		/// and Download.
		/// </summary>
		public void NotifyEntry(int direction, string localPath, string fileName, string remoteDir)
		{
			if(observer != null)
				observer.QD(direction, localPath, fileName, remoteDir);
		}
		
		public override void OnError(int code, string message)
		{
			NotifyError(code, message, "", "", "");
		}
		
		public void NotifyError(int code, string message, string localPath, string fileName, string remoteDir)
		{
			if(observer != null)
				observer.DG(code, message, localPath, fileName, remoteDir);
		}
		
		public void NotifyTransferStart(int direction, string localPath, string fileName, string remoteDir, string[] permissions)
		{
			if(observer != null)
				observer.Dt(direction, localPath, fileName, remoteDir, permissions);
		}
		
		public void NotifyTransferData(int direction, string localPath, string fileName, string remoteDir, long bytesDone, int percent, byte[] data)
		{
			if(observer != null)
				observer.bu(direction, localPath, fileName, remoteDir, bytesDone, percent, data);
		}
	}
}
