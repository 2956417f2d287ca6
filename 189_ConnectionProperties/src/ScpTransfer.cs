namespace ConnectionProperties
{

using System;

/// <summary>
/// Provides the functionality of SCP. </summary>
internal sealed class ScpTransfer : SessionChannel
{

	//////////////////////////////////////////////////////////////////////////
	//		Private Variables
	//////////////////////////////////////////////////////////////////////////

	private bool overwrite = false;
	private bool recursive = false;
	private bool continueOnError = true;
	private bool preserveTimes = false;
	private bool localFileCreated = false;
	private bool receiving = false;
	private int waitCount = 20;
	private int modifiedTime = 0;
	private int accessTime = 0;
	private long fileSize = -1L;
	private long transferred = 0L;
	private string command = "";
	private string remotePath = "";
	private string remoteFile = "";
	private string localFile = "";
	private string fileMode = "0600";
	private string directoryMode = "0700";
	private string currentLocalPath = "";
	private string currentFileName = "";
	private string currentRemotePath = "";
	private string response = "";
	private ByteStream downloadStream = null;
	private ByteStream uploadStream = null;
	private ByteStream outputStream = null;
	private ByteBuffer2 received = new ByteBuffer2();
	private NodeList directories = new NodeList();
	private NodeList uploads = null;

	//////////////////////////////////////////////////////////////////////////
	//		Public Methods
	//////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Creates a new SCP client processor.
	/// </summary>
	public ScpTransfer(string s) : base(s)
	{
	}

	/// <summary>
	/// Sets whether to transfer directory recursively. </summary>
	/// <param name="b"> true if transfer directory recursively </param>
	public void SetRecursive(bool b)
	{
		recursive = b;
	}

	/// <summary>
	/// Sets whether to go on when a remote file of several files is missing. </summary>
	/// <param name="b"> true to report the missing file and go on </param>
	public void SetContinueOnError(bool b)
	{
		continueOnError = b;
	}

	/// <summary>
	/// Sets whether to preserve modified time and access time. </summary>
	/// <param name="b"> true if preserve modified time and access time </param>
	public void SetOpen(bool b)
	{
		preserveTimes = b;
	}

	/// <summary>
	/// Sets the wait value used before sending file data. </summary>
	/// <param name="i"> value: wait value </param>
	public void ConsumeRemoteWindow(int i)
	{
		waitCount = i;
	}

	/// <summary>
	/// Sets the permissions of directories. </summary>
	/// <param name="s"> value: directory permissions </param>
	public void SetDirectoryMode(string s)
	{
		directoryMode = s;
	}

	/// <summary>
	/// Returns whether to transfer directory recursively. </summary>
	/// <returns> true if transfer directory recursively </returns>
	public bool GetWindowSpace()
	{
		bool b = recursive;
		return b;
	}

	/// <summary>
	/// Returns whether to go on when a remote file of several files is missing. </summary>
	/// <returns> true if the missing file is reported and the transfer goes on </returns>
	public bool GetBufferedCount()
	{
		bool b = continueOnError;
		return b;
	}

	/// <summary>
	/// Returns whether to preserve modified time and access time. </summary>
	/// <returns> true if preserve modified time and access time </returns>
	public bool PreserveTimes()
	{
		bool b = preserveTimes;
		return b;
	}

	/// <summary>
	/// Returns the wait value. </summary>
	/// <returns> value: wait value </returns>
	public int GetRegistered()
	{
		int i = waitCount;
		return i;
	}

	/// <summary>
	/// Returns the SCP command issued. </summary>
	/// <returns> SCP command issued </returns>
	public string Command()
	{
		string s = command;
		return s;
	}

	/// <summary>
	/// Returns the last modified time. </summary>
	/// <returns> last modified time </returns>
	public string GetBufferedBytes()
	{
		string s = FormatTime(modifiedTime);
		return s;
	}

	/// <summary>
	/// Returns the last accessed time. </summary>
	/// <returns> last accessed time </returns>
	public string AccessTimeText()
	{
		string s = FormatTime(accessTime);
		return s;
	}

	/// <summary>
	/// Returns the remote path. </summary>
	/// <returns> remote path </returns>
	public string IsDelimiterFound()
	{
		string s = remotePath;
		return s;
	}

	/// <summary>
	/// Returns the remote file name. </summary>
	/// <returns> remote file name </returns>
	public string FileName()
	{
		string s = remoteFile;
		return s;
	}

	/// <summary>
	/// Returns the local file. </summary>
	/// <returns> local file </returns>
	public string GetRemainingBytes()
	{
		string s = localFile;
		return s;
	}

	/// <summary>
	/// Returns the permissions of directories. </summary>
	/// <returns> directory permissions </returns>
	public string GetPacketLimit()
	{
		string s = directoryMode;
		return s;
	}

	/// <summary>
	/// Returns the download stream. </summary>
	/// <returns> download stream </returns>
	public ByteStream GetDelimiter()
	{
		ByteStream j = downloadStream;
		return j;
	}

	/// <summary>
	/// Returns the upload stream. </summary>
	/// <returns> upload stream </returns>
	public ByteStream StreamSource()
	{
		ByteStream j = uploadStream;
		return j;
	}

	/// <summary>
	/// Builds the SCP Client command. </summary>
	/// <param name="b"> true if download, false if upload </param>
	public void BuildCommand(bool b)
	{
		// The remote target is the remote path joined with '/' to the remote file; an empty remote
		// path leaves just the file name.
		string m = EnsureTrailingDelimiter(remotePath, '/') + remoteFile;

		// Flags follow the SCP form: -f to pull from the server, -t to push to it, p keeps times,
		// r recurses. Example: a recursive download with times kept gives "-fpr ".
		string s = (b ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");

		// A local wildcard or an existing local directory means several files go up, so the remote
		// target is cut back to its directory below.
		bool b1 = b || uploadStream != null || !ContainsWildcard(localFile) && !new FileLocator(localFile).D();

		if (!b1)
		{
			// Example: "/home/u/x.txt" becomes "/home/u/", the folder that takes the uploaded
			// files.
			m = EnsureTrailingDelimiter(GetDirectory(m), '/');
		}

		command = "scp " + s + QuoteIfNeeded(m);
	}

	/// <summary>
	/// Resets the dependent member variables to their default values.
	/// </summary>
	public override void OnEstablished()
	{
		// Restores the same defaults as the field initializers; keep both lists in step when a
		// field is added.
		overwrite = false;
		recursive = false;
		continueOnError = true;
		preserveTimes = false;
		localFileCreated = false;
		receiving = false;
		waitCount = 20;
		modifiedTime = 0;
		accessTime = 0;
		fileSize = -1L;
		transferred = 0L;
		command = "";
		remotePath = "";
		remoteFile = "";
		localFile = "";
		currentLocalPath = "";
		currentFileName = "";
		currentRemotePath = "";
		response = "";
		fileMode = "0600";
		directoryMode = "0700";
		downloadStream = null;
		uploadStream = null;
		outputStream = null;
		received = new ByteBuffer2();
		directories = new NodeList();
	}

	/// <summary>
	/// Sets the attributes of another of the same object to current object. </summary>
	/// <param name="o"> another object of the same object </param>
	public override void OnSubChannel(SessionChannel o)
	{
		// Copies only settings and streams; per-file progress state and the directory stack are
		// left at their own values.
		overwrite = ((ScpTransfer)o).overwrite;
		recursive = ((ScpTransfer)o).recursive;
		continueOnError = ((ScpTransfer)o).continueOnError;
		preserveTimes = ((ScpTransfer)o).preserveTimes;
		waitCount = ((ScpTransfer)o).waitCount;
		command = ((ScpTransfer)o).command;
		remotePath = ((ScpTransfer)o).remotePath;
		remoteFile = ((ScpTransfer)o).remoteFile;
		localFile = ((ScpTransfer)o).localFile;
		directoryMode = ((ScpTransfer)o).directoryMode;
		fileMode = ((ScpTransfer)o).fileMode;
		downloadStream = ((ScpTransfer)o).downloadStream;
		uploadStream = ((ScpTransfer)o).uploadStream;
		outputStream = ((ScpTransfer)o).outputStream;
	}

	/// <summary>
	/// Continues the pending download or upload.
	/// </summary>
	public override void OnCloseRequested()
	{
		if (IsOpen)
		{
			// ErrorCount holds the running direction: 1 means a download is under way, 2 an
			// upload.
			if (ErrorCount == 1)
			{
				GetMaxPacketSize();
			}
			else if (ErrorCount == 2)
			{
				this.HasData();
			}
		}
	}

	/// <summary>
	/// Attaches to the session and executes the SCP command. </summary>
	/// <param name="OR"> session that runs the command </param>
	public override void AttachToSession(SshSession2 OR)
	{
		base.AttachToSession(OR);
		O.WriteDebugLog("SCP command: " + this.Command());

		OR.StartSubsystem(this, "exec", this.Command());
	}

	/// <summary>
	/// Performs the download. </summary>
	public string GetMaxPacketSize()
	{
		// get the remote files
		string Y = string.Concat(EnsureTrailingDelimiter(remotePath, '/'), remoteFile);

		// remote file name contains a wildcard or the transfer is recursive
		bool b1s = recursive || ContainsWildcard(Y);

		// The first call starts the transfer with a single zero byte, which tells the server to
		// begin sending; later calls resume the state loop without sending it again.
		if (ErrorCount == 0)
		{
			directories.Clear();
			ErrorCount = 1;

			LastException = null;

			if (IsOpen)
			{
				LastMessage = O.NextIdentifier();
			}

			this.WriteBytes(Ack);
		}

		do
		{
			if (!((O == null || O.cq()) && !IsCloseSent() && !O.IsLogSftpFileDataEnabled()))
			{
				break;
			}

			// A stored error ends the channel; pumping until the close is seen keeps unread data
			// from being left on the session.
			if (LastException != null)
			{
				SendEof();
				while (!IsCloseSent())
				{
					O.EP();
				}
				break;
			}

			try
			{
				// ExitStatus is the per-file step: 0 reset, 1 read a control line, 2 parse it, 3
				// open the target, 4 receive data, 5 close and finish the file.
				switch (ExitStatus)
				{
				case 0:
					localFileCreated = false;
					receiving = false;
					fileSize = -1L;
					transferred = 0L;
					currentLocalPath = "";
					currentFileName = "";
					currentRemotePath = "";
					response = "";
					this.ExitStatus = 1;
					break;
				case 1:
					try
					{
						response = ReadResponse(false);
					}
					catch (EdiException ex)
					{
						// ignore if file doesn't exist
						if (continueOnError && b1s && ex.G() == 1104)
						{
							if (O != null)
							{
								O.ReportWarning(LastMessage, ex.G(), ex.D());
							}
						}
						else
						{
							throw new EdiException(ex.G(), ex.D());
						}
					}
					// An empty response is a bare acknowledgement, so the loop reads the next
					// line.
					if (StringUtil.Gp(response)) // zero packet
					{
						break;
					}

					if (IsCloseSent())
					{
						try
						{
							ReadResponse(true);
						}
						catch (EdiException ex)
						{
							// ignore if file doesn't exist
							if (continueOnError && b1s && ex.G() == 1104)
							{
								O.ReportWarning(LastMessage, ex.G(), ex.D());
							}
							else
							{
								throw new EdiException(ex.G(), ex.D());
							}
						}
						break;
					}

					this.ExitStatus = 2;
					goto case 2;
				case 2:
					// A time line comes before the C or D line it belongs to; the two values are
					// kept for that entry and the reply goes back to step 0 to read the next line.
					if (response.StartsWith("T", StringComparison.Ordinal)) // T<m_time> 0 <a_time> 0
					{
						StatusLineReader oStr = new StatusLineReader(StringUtil.AF(response, 1), " ", false);

						modifiedTime = 0;
						accessTime = 0;

						string dat;
						while (oStr.u())
						{
							dat = oStr.y();
							if (dat.Trim().Length == 0)
							{
								continue;
							}

							try
							{
								// A value of 0 counts as not yet read, so a real zero time lets
								// the next number take that slot.
								if (modifiedTime == 0)
								{
									modifiedTime = int.Parse(dat);
								}
								else if (accessTime == 0)
								{
									accessTime = int.Parse(dat);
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

						this.WriteBytes(Ack);
						this.ExitStatus = 0;
						goto case 0;
					}
					else if (response.StartsWith("E", StringComparison.Ordinal)) // directory ends
					{
						// Paths are reported before the last name is popped, so the report names
						// the directory being closed.
						currentRemotePath = BuildPath(GetDirectory(Y), directories, '/');
						currentLocalPath = BuildPath(localFile, directories, NativeSeparator);

						O.ReportFileStart(LastMessage, 1, currentLocalPath, "", currentRemotePath);

						directories.RemoveAt(directories.Count - 1);
						this.WriteBytes(Ack);
						this.ExitStatus = 0;
						goto case 0;
					}

					// Example: "C0644 1234 a.txt" gives perm "0644", size 1234 and name "a.txt".
					string s = response.Trim();
					int i = s.IndexOf(' ');
					string perm = StringUtil.k(s, 1, i);
					s = StringUtil.AF(s, i + 1);
					i = s.IndexOf(' ');
					long j = StringUtil.sH(StringUtil.k(s, 0, i), 10);
					string k = StringUtil.AF(s, i + 1);

					// Only a single path element is accepted, so a server name such as "../x"
					// cannot lead outside the local target.
					if (!IsPlainName(k))
					{
						throw new EdiException(1103, "SCP protocol error. " + StringUtil.AF(response, 1));
					}

					if (response.StartsWith("D", StringComparison.Ordinal)) // go to dir
					{
						directories.Add(k);
						currentRemotePath = BuildPath(GetDirectory(Y), directories, '/');
						currentLocalPath = BuildPath(localFile, directories, NativeSeparator);
						// The directory's mode from the server is kept as directoryMode, so
						// GetPacketLimit returns it afterwards.
						directoryMode = perm;

						O.ReportDirectoryListing(LastMessage, 1, currentLocalPath, "", currentRemotePath, new string[]{perm});

						FileLocator lf = new FileLocator(currentLocalPath);
						lf.fa();

						this.WriteBytes(Ack);
						this.ExitStatus = 0;
						goto case 0;
					}
					else if (response.StartsWith("C", StringComparison.Ordinal)) // file name
					{
						currentRemotePath = BuildPath(GetDirectory(Y), directories, '/');
						currentFileName = k;
						bool b1 = false;
						// For a single file the local file is the target unless it is an existing
						// directory, in which case the remote name is added to it.
						if (!b1s)
						{
							currentLocalPath = localFile;
							b1 = new FileLocator(currentLocalPath).D();
						}

						if (b1s || b1)
						{
							currentLocalPath = BuildPath(localFile, directories, NativeSeparator) + currentFileName;
						}

						O.ReportDirectoryListing(LastMessage, 1, currentLocalPath, currentFileName, currentRemotePath, new string[]{perm});

						fileSize = j;
						fileMode = perm;
					}
					else
					{
						throw new EdiException(1103, "SCP protocol error. " + StringUtil.AF(response, 1));
					}

					if (O.IsLogSftpFileDataEnabled())
					{
						break;
					}

					this.ExitStatus = 3;
					goto case 3;
				case 3:
					outputStream = downloadStream;

					if (outputStream == null)
					{
						FileLocator lf = new FileLocator(currentLocalPath);
						// An existing file is kept when overwrite is off; the server gets an error
						// line so it skips this file's data.
						if (!overwrite && lf.o())
						{
							string msg = "Cannot download file: LocalFile exists and Overwrite is set to false.";
							if (b1s)
							{
								O.ReportWarning(LastMessage, 1102, msg);
							}
							else
							{
								throw new EdiException(1102, msg);
							}

							this.SendError(msg);
							this.ExitStatus = 0;
							goto case 0;
						}
						try
						{
							// The second argument is true when overwrite is off.
							outputStream = new FileOutputStream(currentLocalPath, !overwrite);
						}
						catch (System.IO.IOException e)
						{
							string msg = "Cannot create file: " + EdiException.G(e);
							if (b1s)
							{
								O.ReportWarning(LastMessage, 306, msg);
							}
							else
							{
								throw new EdiException(306, msg);
							}

							this.SendError(msg);
							this.ExitStatus = 0;
							goto case 0;
						}
						localFileCreated = true;
					}

					// From here OnMessage writes incoming bytes straight to the file until
					// fileSize bytes are in.
					receiving = true;
					this.WriteBytes(Ack);

					this.ExitStatus = 4;
					goto case 4;
				case 4:
					O.EP();

					if (!O.cq())
					{
						throw new EdiException(1001, "Encountered error while waiting for packet: server disconnected.");
					}

					// wait while the file data is still arriving
					if (receiving && LastException == null)
					{
						break;
					}

					// Acknowledges the whole file so the server sends the next control line.
					this.WriteBytes(Ack);
					O.ReportFileStart(LastMessage, 1, currentLocalPath, currentFileName, currentRemotePath);

					this.ExitStatus = 5;
					break;
				default:
					break;
				}
			}
			catch (Exception ex)
			{
				if (ex is EdiException)
				{
					LastException = (EdiException)ex;
				}
				else
				{
					LastException = new EdiException(ex);
				}

				O.ReportWarning(LastMessage, LastException.G(), LastException.D());
				this.ExitStatus = 5;
			}

			if (ExitStatus == 5)
			{
				lock (SessionContext)
				{
					// Disposal happens under the session lock so OnMessage cannot write to a
					// closed stream.
					if (outputStream != null)
					{
						try
						{
							outputStream.ZK();
						}
						catch (System.IO.IOException e)
						{
						}
						// Only streams this class opened are closed here; a caller's download
						// stream stays open.
						if (localFileCreated)
						{
							try
							{
								outputStream.ZL();
							}
							catch (System.IO.IOException e)
							{
							}
						}
						outputStream = null;
					}
				}

				// The file time is set after the stream is closed, so the write cannot change it
				// again.
				HandleFileTime(currentLocalPath, false);

				this.ExitStatus = 0;
			}
		}
		while (IsOpen);

		bool bSucceeded = IsOpen;
		EdiException x = LastException;

		if (IsCloseSent())
		{
			// The caller's download stream is closed only when O.En() is true.
			if (downloadStream != null && O != null && O.En())
			{
				try
				{
					downloadStream.ZL();
				}
				catch (System.IO.IOException e)
				{
				}
			}

			ErrorCount = 0;

			if (bSucceeded)
			{
				int i = x != null ? x.G() : 0;
				string msg = x != null ? x.D() : "";
				O.ReportFileCreated(LastMessage, i, msg, localFile, remoteFile, remotePath);
			}

			GetRequestedLength();
		}

		// A failure only throws when the channel has closed; while it is still open, the caller
		// gets the message identifier.
		if (!bSucceeded && x != null)
		{
			throw x;
		}

		return LastMessage;
	}

	/// <summary>
	/// Performs the upload. </summary>
	public string HasData()
	{
		// The queue is built once per upload; later calls resume with the files still queued.
		if (uploads == null)
		{
			// get the remote files
			string Y = string.Concat(EnsureTrailingDelimiter(remotePath, '/'), remoteFile);

			bool bRemoteFileOKs = false;

			ErrorCount = 2;

			LastException = null;
			if (IsOpen)
			{
				LastMessage = O.NextIdentifier();
			}

			uploads = new NodeList();

			// A caller's stream is sent as one file named after the remote target; its size comes
			// from Zs().
			if (uploadStream != null)
			{
				ChannelSettings d = new ChannelSettings();
				d.owner = uploadStream;
				try
				{
					d.offset = uploadStream.Zs();
				}
				catch (System.IO.IOException e)
				{
				}
				// No local file exists, so when times are kept the current time is used.
				HandleFileTime("", true);
				d.prompt = "";
				d.command = GetFileName(Y);
				d.pattern = GetDirectory(Y);
				d.verbose = O.En();
				uploads.Add(d);
			}
			else
			{
				// get the local files
				string lf = "";
				string remoteFileNameFilter = "*";
				bool bRemoteFileContainsStars = ContainsWildcard(localFile);

				if (bRemoteFileContainsStars)
				{
					bRemoteFileOKs = true;
					lf = GetDirectory(localFile);
					remoteFileNameFilter = GetFileName(localFile);
				}
				else
				{
					FileLocator old_file = new FileLocator(localFile);
					if (old_file.D())
					{
						bRemoteFileOKs = true;
						lf = localFile;
					}
				}

				if (bRemoteFileOKs)
				{
					Y = GetDirectory(Y);
					QueueLocalDirectory(remoteFileNameFilter, lf, Y);
				}
				else
				{
					QueueLocalFile(localFile, Y);
				}
			}
		}

		do
		{
			if (uploads.Count == 0 || O.IsLogSftpFileDataEnabled())
			{
				break;
			}

			ChannelSettings downFile = (ChannelSettings)uploads[0];

			try
			{
				if (LastException != null)
				{
					throw LastException;
				}

				switch (ExitStatus)
				{
				case 0:
					fileSize = downFile.offset;
					transferred = 0L;
					this.ExitStatus = 1;
					break;
				case 1:
					// A labelled entry is a directory marker: enabled opens it with a D line,
					// otherwise an E line closes it.
					if (downFile.label.Length > 0)
					{
						string s = "";
						if (downFile.enabled)
						{
							string[] perm = new string[]{directoryMode};
							O.ReportDirectoryListing(LastMessage, 0, downFile.prompt, "", downFile.command, perm);

							s = "D" + perm[0] + " 0 " + downFile.label + BinaryDefaults.E;
							this.WriteBytes(StringUtil.kt(s));
						}
						else
						{
							s = "E" + BinaryDefaults.E;
							this.WriteBytes(StringUtil.kt(s));
							O.ReportFileStart(LastMessage, 0, downFile.prompt, "", downFile.command);
						}

						this.ExitStatus = 5;
						break;
					}

					HandleFileTime(downFile.prompt, true);

					string[] filePerm = new string[]{fileMode};
					O.ReportDirectoryListing(LastMessage, 0, downFile.prompt, downFile.command, downFile.pattern, filePerm);

					if (preserveTimes)
					{
						// Example: "T1700000000 0 1700000000 0\n"; modified and access time are
						// sent as the same value.
						object[] objArray = new object[] {"T", (object)modifiedTime, " 0 ", (object)accessTime, " 0", (object)'\n'};
						string timeLine = string.Concat(objArray);
						this.WriteBytes(StringUtil.kt(timeLine));

						string timeResponse = ReadResponse(false);
						if (!StringUtil.Gp(timeResponse))
						{
							throw new EdiException(1103, string.Concat("SCP protocol error. ", timeResponse, "."));
						}
					}

					// Example: "C0600 1234 a.txt" followed by the line end announces a 1234-byte
					// file.
					object[] fileLine = new object[] {"C", filePerm[0], " ", (object)downFile.offset, " ", downFile.command, BinaryDefaults.E};
					string s6 = string.Concat(fileLine);
					this.WriteBytes(StringUtil.kt(s6));

					string reply = ReadResponse(false);
					if (!StringUtil.Gp(reply))
					{
						throw new EdiException(1103, string.Concat("SCP protocol error. ", reply, "."));
					}

					// The wait value is in steps of 20; the default 20 gives one pump of the
					// session before data goes out.
					for (int i = 0; i < waitCount / 20; i++)
					{
						O.EP();
					}

					O.TZ(0);
					transferred = 0L;
					this.ExitStatus = 4;
					goto case 4;
				case 4:
					if (!O.cq())
					{
						string msg = "Encountered error while waiting for packet: server disconnected.";
						throw new EdiException(1001, msg);
					}

					try
					{
						// Takes any error the server has sent before more data is written.
						CheckResponse();
					}
					catch (EdiException e)
					{
						throw new EdiException(e.G(), e.D());
					}

					if (O.IsLogSftpFileDataEnabled())
					{
						break;
					}

					byte[] data = new byte[1024];
					int len = 0;
					try
					{
						len = downFile.owner.MU(data, 0, data.Length);
					}
					catch (Exception e)
					{
						throw new EdiException(e);
					}

					// A negative read means no more data; before fileSize is reached this ends the file
					// with an error, otherwise (an empty file) the file is finished below.
					if (len < 0)
					{
						if (transferred < fileSize)
						{
							throw new EdiException(new System.IO.EndOfStreamException());
						}
						len = 0;
					}

					WriteSegment(data, 0, len);

					// to check a stop notification every 1k bytes.
					O.TZ(0);

					transferred += len;

					// Every 256 KiB (262144 bytes) sent, pending packets are processed.
					if (transferred % 262144L == 0L)
					{
						O.EP();
					}

					byte[] tmp = StringUtil.V(data, 0, len);

					// Example: 512 of 2048 bytes gives 25; a zero-byte file reports -1.
					int progress = fileSize != 0L ? (int)(((double)transferred / (double)fileSize) * 100d) : -1;
					O.ReportFileChunk(LastMessage, 0, downFile.prompt, downFile.command, downFile.pattern, transferred, progress, tmp);

					if (transferred < fileSize)
					{
						break;
					}

					O.ReportFileStart(LastMessage, 0, downFile.prompt, downFile.command, downFile.pattern);

					// The zero byte after the data ends the file; the server's reply is read
					// before the next file.
					this.WriteBytes(Ack);

					// get server's answer
					ReadResponse(false);

					this.ExitStatus = 5;
					break;
				default:
					break;
				}
			}
			catch (Exception ex)
			{
				if (ex is EdiException)
				{
					LastException = (EdiException)ex;
				}
				else
				{
					LastException = new EdiException(ex);
				}

				O.ReportWarning(LastMessage, LastException.G(), LastException.D());
				this.ExitStatus = 5;
			}

			if (ExitStatus == 5)
			{
				if (downFile.verbose)
				{
					try
					{
						downFile.owner.ZL();
					}
					catch (System.IO.IOException e)
					{
					}
				}

				uploads.RemoveAt(0);
				// After the last file, EOF is sent and the session is pumped until the server
				// closes.
				if (uploads.Count == 0)
				{
					SendEof();

					while (!IsCloseSent())
					{
						O.EP();
					}
				}

				this.ExitStatus = 0;
			}
		}
		while (IsOpen);

		bool bSucceeded = IsOpen;
		EdiException x = LastException;

		if (IsCloseSent())
		{
			this.ErrorCount = 0;
			uploads = null;

			if (bSucceeded)
			{
				int i = x != null ? x.G() : 0;
				string msg = x != null ? x.D() : "";
				O.ReportFileRenamed(LastMessage, i, msg, localFile, remoteFile, remotePath);
			}

			GetRequestedLength();
		}

		if (!bSucceeded && x != null)
		{
			throw x;
		}

		return LastMessage;
	}

	/// <summary>
	/// Queues the files of a local directory for upload.
	/// </summary>
	private void QueueLocalDirectory(string sF, string sL, string sR)
	{
		// An empty directory part means the current directory.
		if (sL.Equals(""))
		{
			sL = ".";
		}

		FileLocator f2up = null;
		try
		{
			f2up = new FileLocator(sL).i();
		}
		catch (System.IO.IOException e)
		{
			string msg = "Cannot open LocalFile: " + EdiException.G(e);
			O.ReportWarning(LastMessage, 303, msg);
			return;
		}

		string[] files = f2up.fo();
		if (files == null)
		{
			return;
		}

		string f;
		string lf;
		string rf;
		for (int i=0; i<files.Length; i++)
		{
			f = files[i];

			// get the local files
			lf = EnsureTrailingDelimiter(sL, NativeSeparator) + f;

			// get the remote files
			rf = EnsureTrailingDelimiter(sR, '/') + f;

			try
			{
				FileLocator file = new FileLocator(lf);
				if (file.D())
				{
					// A directory is queued as an opening marker, its contents, then a closing
					// marker, matching the D and E lines the protocol needs; without recursion
					// directories are skipped.
					if (recursive)
					{
						ChannelSettings d = new ChannelSettings();
						d.prompt = lf;
						d.command = rf;
						d.label = f;
						d.enabled = true;
						uploads.Add(d);

						// down sub directory
						QueueLocalDirectory(sF, lf, rf);

						d = new ChannelSettings();
						d.prompt = lf;
						d.command = rf;
						d.label = f;
						d.enabled = false;
						uploads.Add(d);
					}
				}
				else
				{
					// Names are matched case-insensitively only when the native separator is not
					// '/'.
					if (FileMaskMatcher.G(f, sF, !(NativeSeparator == '/')))
					{
						QueueLocalFile(lf, rf);
					}
				}
			}
			catch (EdiException e)
			{
				// skip missing file which was deleted by callback processing
				if (e.G() == 1001)
				{
					throw e;
				}

				O.ReportWarning(LastMessage, e.G(), e.D());
			}
		}
	}

	/// <summary>
	/// Queues one file for upload.
	/// </summary>
	private void QueueLocalFile(string dF, string dR)
	{
		FileLocator file = new FileLocator(dF);
		if (!file.o())
		{
			O.ReportWarning(LastMessage, 305, "Could not open file \"" + dF + "\".");
		}
		else
		{
			ByteStream u = null;
			try
			{
				u = new FileInputSource(dF);
			}
			catch (System.IO.IOException e)
			{
				string msg = "Cannot open LocalFile: " + EdiException.G(e);
				O.ReportWarning(LastMessage, 303, msg);
				return;
			}

			ChannelSettings d = new ChannelSettings();
			d.owner = u;
			d.prompt = dF;
			d.command = GetFileName(dR);
			d.pattern = GetDirectory(dR);
			d.offset = file.N();
			d.verbose = true;
			uploads.Add(d);
		}
	}

	/// <summary>
	/// Sends an ERROR packet to server.
	/// </summary>
	private void SendError(string s)
	{
		ByteBuffer2 packet = new ByteBuffer2();
		// An SCP error line: byte 1, the text, then the line end.
		packet.j(1);
		packet.B(s);
		packet.m(BinaryDefaults.A);

		this.WriteBytes(packet.X());
	}

	/// <summary>
	/// Reads packet of response from SCP server.
	/// </summary>
	private string ReadResponse(bool bUntilReceived)
	{
		string type = "";
		while (!IsCloseSent() || bUntilReceived)
		{
			lock (SessionContext)
			{
				O.EP();

				if (received.V() > 0)
				{
					int h = -1;
					// The first byte decides: 0 is OK, 1 a warning (1104), 2 a fatal error (1103),
					// anything else a control line ending at the line end.
					if (received.cF(0) == 0)
					{
						received.a(0,1);
						return type;
					}

					if (received.cF(0) == 1 || received.cF(0) == 2)
					{
						h = received.D(BinaryDefaults.A);

						// An error line without its line end yet is left in the buffer until the
						// rest comes in.
						if (h > 0)
						{
							string msg = StringUtil.kJ(received.e(1, h));
							int c = received.cF(0) == 1 ? 1104 : 1103;

							received.a(0, h+1);

							throw new EdiException(c, msg);
						}
					}
					else
					{
						h = received.D(BinaryDefaults.A);
						if (h > 0)
						{
							type = StringUtil.kJ(received.e(0, h));

							received.a(0, h+1);

							return type;
						}
					}
				}
			}

			// With bUntilReceived only one pass is made, so an empty result means nothing was
			// waiting.
			if (bUntilReceived)
			{
				return type;
			}

			if (O != null && !O.cq())
			{
				throw new EdiException(1001, "Encountered error while waiting for packet: server disconnected.");
			}
		}

		return type;
	}

	/// <summary>
	/// Checks the received data for an error response from SCP server.
	/// </summary>
	private void CheckResponse()
	{
		// Unlike ReadResponse this never waits; it only takes what is already buffered.
		if (received.V() <= 0)
		{
			return;
		}

		int h = -1;
		if (received.cF(0) == 0)
		{
			received.a(0,1);
			return;
		}

		if (received.cF(0) == 1 || received.cF(0) == 2)
		{
			h = received.D(BinaryDefaults.A);

			if (h > 0)
			{
				string msg = StringUtil.kJ(received.e(1, h));
				int c = received.cF(0) == 1 ? 1104 : 1103;

				received.a(0, h+1);

				throw new EdiException(c, msg);
			}

			return;
		}

		h = received.D(BinaryDefaults.A);
		if (h > 0)
		{
			received.a(0, h+1);
		}
	}

	/// <summary>
	/// Reads or sets the local file time.
	/// </summary>
	private void HandleFileTime(string sLF, bool bSet)
	{
		if (bSet)
		{
			modifiedTime = accessTime = 0;

			if (preserveTimes)
			{
				if (new FileLocator(sLF).o())
				{
					FileLocator l = new FileLocator(sLF);
					// Millisecond times are turned into whole seconds as SCP sends them; the int
					// cast limits the range.
					modifiedTime = accessTime = (int)(l.C() / 1000L);
				}
				else
				{
					modifiedTime = accessTime = (int)(new MessageOriginator().Q() / 1000L);
				}
			}
		}
		else
		{
			try
			{
				if (preserveTimes)
				{
					long t = (long)modifiedTime * 1000L;
					new FileLocator(sLF).o(t);
				}
			}
			catch (Exception e)
			{
				O.ReportWarning(LastMessage, 1105, "Failed to set the file time.(file:" + sLF + ")");
			}
		}
	}

	/// <summary>
	/// Handles received channel data.
	/// </summary>
	public override void OnMessage(ByteBuffer s)
	{
		byte[] data = s.QY();

		if (ErrorCount == 1 && receiving)
		{
			try
			{
				// Only the bytes still owed to this file are written; anything past fileSize is
				// dropped here. Example: 100 left of a 4096-byte chunk writes 100.
				int tmp = (int)System.Math.Min(fileSize - this.transferred, (long)data.Length);
				this.transferred += tmp;
				lock (SessionContext)
				{
					if (outputStream != null)
					{
						outputStream.MA(data, 0, tmp);
					}
				}

				data = StringUtil.V(data, 0, tmp);

				int progress = fileSize != 0L ? (int)(((double)transferred / (double)fileSize) * 100d) : -1;

				O.ReportFileChunk(LastMessage, 1, currentLocalPath, currentFileName, currentRemotePath, this.transferred, progress, data);

				if (this.transferred >= fileSize)
				{
					receiving = false;
				}
			}
			catch (System.IO.IOException e)
			{
				string msg = "Cannot write LocalFile: " + EdiException.G(e);
				O.ReportWarning(LastMessage, 304, msg);

				LastException = new EdiException(304, msg);
				receiving = false;
			}
		}
		else
		{
			// Outside a download body, data is buffered for ReadResponse and CheckResponse.
			if (data.Length > 0)
			{
				received.m(data);
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	//		Private Methods
	//////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Converts from seconds to time text.
	/// </summary>
	private string FormatTime(int t)
	{
		string s = (new MessageOriginator((long)t * 1000L)).o("MM/dd/yyyy HH:mm:ss");

		return s;
	}

	/// <summary>
	/// Gets the path string from the delimited path list.
	/// </summary>
	private static string BuildPath(string s, NodeList v, char d)
	{
		s = EnsureTrailingDelimiter(s, d);
		for (int i=0; i<v.Count; i++)
		{
			s = s + (string)v[i] + d;
		}

		return s;
	}

	/// <summary>
	/// Ensures delimiter at the end of path name.
	/// </summary>
	private static string EnsureTrailingDelimiter(string path, char d)
	{
		if (StringUtil.Gp(path))
		{
			return "";
		}

		char last = path[path.Length-1];
		// Either separator counts as a path end, so a mixed path gains no second delimiter.
		if (last == NativeSeparator || last == '/')
		{
			return path;
		}
		else
		{
			return path + d;
		}
	}

	/// <summary>
	/// Add two quotes when there is a separator of space or escape.
	/// </summary>
	private static string QuoteIfNeeded(string s)
	{
		if (StringUtil.Gp(s))
		{
			return s;
		}

		// A value already in double quotes is sent as it stands.
		if (s[0]=='"' && s[s.Length-1]=='"')
		{
			return s;
		}

		if (s.IndexOf(' ') < 0 && s.IndexOf('\\') < 0)
		{
			return s;
		}

		return "\"" + s + "\"";
	}

	//////////////////////////////////////////////////////////////////////////
	//		Static Methods
	//////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Checks whether the filter contains a wildcard.
	/// </summary>
	private static bool ContainsWildcard(string f)
	{
		for (int i=0; i<f.Length; i++)
		{
			// '<' counts as a wildcard too, so a name holding it is handled as a file set.
			if (f[i] == '?' || f[i] == '*' || f[i] == '<')
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks whether the name is a single path element.
	/// </summary>
	private static bool IsPlainName(string s)
	{
		return s.Length > 0 && !s.Equals(".") && !s.Equals("..")
			&& s.IndexOf('/') < 0 && s.IndexOf('\\') < 0 && s.IndexOf(NativeSeparator) < 0;
	}

	/// <summary>
	/// Gets the position of directory path
	/// </summary>
	private static int LastSeparatorIndex(string s)
	{
		int i1 = s.LastIndexOf('\\');
		int i2 = s.LastIndexOf('/');

		if (i1 > i2)
		{
			i2 = i1;
		}

		return i2;
	}

	/// <summary>
	/// Truncates the file name.
	/// </summary>
	private static string GetDirectory(string s)
	{
		int i = LastSeparatorIndex(s);

		// A separator at index 0 keeps the root: "/a" gives "/".
		if (i == 0)
		{
			return StringUtil.k(s, 0, 1);
		}
		else if (i == -1)
		{
			return "";
		}

		// A drive root keeps its separator: "C:\a" gives "C:\" rather than "C:".
		if (i > 1 && s[i-1] == ':')
		{
			return StringUtil.k(s, 0, i+1);
		}
		else
		{
			return StringUtil.k(s, 0, i);
		}
	}

	/// <summary>
	/// Gets the file name.
	/// </summary>
	private static string GetFileName(string s)
	{
		int i = LastSeparatorIndex(s);
		if (i == -1)
		{
			return s;
		}

		return StringUtil.AF(s, i+1);
	}

	/// <summary>
	/// A single zero byte sent as acknowledgement.
	/// </summary>
	private static readonly byte[] Ack = new byte[1];

	/// <summary>
	/// delimiter of native path.
	/// </summary>
	private static readonly char NativeSeparator = FileLocator.fN();
}

}
