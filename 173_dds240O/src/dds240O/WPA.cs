/*
 * Runs SCP transfers over an exec channel. J(bool) builds the remote "scp -f" (download) or "scp
 * -t" (upload) command, pMK hands it to the session, and pMp then drives mJ or ma according to
 * kaa. mJ reads the peer's T, D, E and C header lines from receiveBuffer and opens local paths,
 * while pMr writes incoming file bytes straight to outputStream as long as receivingData is set.
 * ma first builds uploadQueue from file and directory entries, then writes D, E, T and C headers
 * and 1024-byte chunks for each entry. Both methods keep their step in base.a and finish an entry
 * at step 5. Writes to outputStream and its closing happen under the base.j lock.
 */
namespace dds240O
{
	internal sealed class WPA : Wyz
	{
		/// <summary>
		/// When false, an existing local file stops a download, and new files are opened with
		/// !overwrite passed to IkW.
		/// </summary>
		private bool overwrite = false;

		private bool recursive = false;

		private bool continueOnError = true;

		private bool preserveTimes = false;

		/// <summary>
		/// True only when mJ opened outputStream itself; only then does step 5 call zq on it, so zq
		/// is never called here on a caller-supplied downloadStream.
		/// </summary>
		private bool ownsOutputStream = false;

		/// <summary>
		/// Set once a C header is accepted. pMr clears it when fileSize bytes have arrived or a
		/// write fails. While it is true, pMr writes packets to outputStream instead of
		/// receiveBuffer.
		/// </summary>
		private bool receivingData = false;

		/// <summary>
		/// ma calls kab.yf() waitTime / 20 times after a C header, so 20 gives one call and 100
		/// gives five.
		/// </summary>
		private int waitTime = 20;

		/// <summary>
		/// Seconds values, taken from a T header when downloading or from HandleFileTimes when
		/// uploading; multiplied by 1000 wherever they are converted.
		/// </summary>
		private int modifiedTime = 0;

		private int accessTime = 0;

		/// <summary>
		/// Stays -1 until a C header or a queue entry supplies the size.
		/// </summary>
		private long fileSize = -1L;

		private long bytesTransferred = 0L;

		private string command = "";

		private string remotePath = "";

		private string remoteFile = "";

		private string localFile = "";

		/// <summary>
		/// Octal permission strings placed in outgoing C and D headers; mJ overwrites them with the
		/// modes it receives.
		/// </summary>
		private string fileMode = "0600";

		private string directoryMode = "0700";

		private string currentLocalFile = "";

		private string currentFileName = "";

		private string currentRemotePath = "";

		private string lastResponse = "";

		private dmg downloadStream = null;

		private dmg uploadStream = null;

		private dmg outputStream = null;

		private IId receiveBuffer = new IId();

		/// <summary>
		/// Names of remote directories entered through D headers, in order. An E header pops the
		/// last one, and BuildPath joins them into the current paths.
		/// </summary>
		private dRs directoryStack = new dRs();

		/// <summary>
		/// Null between uploads. ma takes null as the cue to build a new queue and sets it back to
		/// null when the transfer ends.
		/// </summary>
		private dRs uploadQueue = null;

		/// <summary>
		/// A single zero byte, the SCP acknowledgement value. It is passed to SQ after each
		/// accepted header and at the start of a download.
		/// </summary>
		private static byte[] AckBytes = new byte[1];

		/// <summary>
		/// Local separator from IIB.aq(); the path helpers accept it and '/' alike.
		/// </summary>
		private static char PathSeparator = IIB.aq();

		public WPA(string s) 
            : base(s)
		{
		}

		public void a(bool flag)
		{
			recursive = flag;
            return;
		}

		public void l(bool flag)
		{
			continueOnError = flag;
            return;
		}

		public void g(bool flag)
		{
			preserveTimes = flag;
            return;
		}

		public void o(int i)
		{
			waitTime = i;
            return;
		}

		public void U(string s)
		{
			directoryMode = s;
            return;
		}

		public bool m()
		{
			bool flag;
			flag = recursive;
			return flag;
		}

		public bool J()
		{
			bool flag;
			flag = continueOnError;
			return flag;
		}

		public bool a()
		{
			bool flag;
			flag = preserveTimes;
			return flag;
		}

		public int i()
		{
			int i;
			i = waitTime;
			return i;
		}

		public string d()
		{
			string s;
			s = command;
			return s;
		}

		public string w()
		{
			string s;
			s = FormatTime(modifiedTime);
			return s;
		}

		public string R()
		{
			string s;
			s = FormatTime(accessTime);
			return s;
		}

		public string s()
		{
			string path;
			path = remotePath;
			return path;
		}

		public string Q()
		{
			string s;
			s = remoteFile;
			return s;
		}

		public string E()
		{
			string s;
			s = localFile;
			return s;
		}

		public string F()
		{
			string s;
			s = directoryMode;
			return s;
		}

		public dmg mt()
		{
			return downloadStream;
        }

		public dmg mm()
		{
			return uploadStream;
		}

		/// <summary>
		/// With flag true (download), preserveTimes, recursive, remotePath "/home/u" and remoteFile
		/// "x y", the options are "-fpr " and the command is scp -fpr "/home/u/x y". Only an upload
		/// without uploadStream, whose localFile has wildcards or has IIB.aa() true, cuts the path
		/// to its directory plus '/'.
		/// </summary>
		public void J(bool flag)
		{
			string path = AppendSeparator(remotePath, '/') + remoteFile;
			string options = (flag ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");
			bool useFullPath = flag || uploadStream != null || !HasWildcards(localFile) && !(new IIB(localFile)).aa();
			if (!useFullPath) {
				path = AppendSeparator(GetDirectory(path), '/');
			}
			command = "scp " + options + QuotePath(path);
			return;
		}

		/// <summary>
		/// Restores every setting and per-transfer field to its declared default and replaces
		/// receiveBuffer and directoryStack with new instances, discarding any unread data.
		/// </summary>
		public override void pMH()
		{
			overwrite = false;
			recursive = false;
			continueOnError = true;
			preserveTimes = false;
			ownsOutputStream = false;
			receivingData = false;
			waitTime = 20;
			modifiedTime = 0;
			accessTime = 0;
			fileSize = (long)-1;
			bytesTransferred = (long)0;
			command = "";
			remotePath = "";
			remoteFile = "";
			localFile = "";
			currentLocalFile = "";
			currentFileName = "";
			currentRemotePath = "";
			lastResponse = "";
			fileMode = "0600";
			directoryMode = "0700";
			downloadStream = null;
			uploadStream = null;
			outputStream = null;
			receiveBuffer = new IId();
			directoryStack = new dRs();
            return;
		}

		/// <summary>
		/// Copies settings, the prepared command and the caller's streams from another WPA; the
		/// cast throws InvalidCastException for any other Wyz. Per-transfer state such as times,
		/// sizes and buffers is not copied.
		/// </summary>
		public override void Vj(Wyz wyz)
		{
			overwrite = ((WPA)wyz).overwrite;
			recursive = ((WPA)wyz).recursive;
			continueOnError = ((WPA)wyz).continueOnError;
			preserveTimes = ((WPA)wyz).preserveTimes;
			waitTime = ((WPA)wyz).waitTime;
			command = ((WPA)wyz).command;
			remotePath = ((WPA)wyz).remotePath;
			remoteFile = ((WPA)wyz).remoteFile;
			localFile = ((WPA)wyz).localFile;
			directoryMode = ((WPA)wyz).directoryMode;
			fileMode = ((WPA)wyz).fileMode;
			downloadStream = ((WPA)wyz).downloadStream;
			uploadStream = ((WPA)wyz).uploadStream;
			outputStream = ((WPA)wyz).outputStream;
			return;
		}

		/// <summary>
		/// Acts only when base.M is set. A kaa of 1 resumes a download through mJ, 2 resumes an
		/// upload through ma, and 0 does nothing.
		/// </summary>
		public override void pMp()
		{
			if (base.M) {
				if (kaa == 1) {
					this.mJ();
				} else if (kaa == 2) {
					this.ma();
				}
			}
            return;
		}

		/// <summary>
		/// J must run before this; otherwise the empty command string is what gets passed to
		/// session.C.
		/// </summary>
		public override void pMK(WPU session)
		{
			base.pMK(session);
			this.kab.pMp(string.Concat("SCP command: ", this.d()));
			session.C(this, "exec", this.d());
			return;
		}

		public string mJ()
		{
			string remote = AppendSeparator(remotePath, '/') + remoteFile;
			bool multiple = recursive || HasWildcards(remote);
			// First call only: starts a new download by clearing directoryStack, setting kaa to 1,
			// taking a new p from kab.pDz() when base.M is set, and writing the zero byte that
			// tells the remote source to begin.
			if (kaa == 0)
			{
				directoryStack.Clear();
				kaa = 1;
				base.U = null;
				if (base.M)
				{
					p = this.kab.pDz();
				}

				SQ(AckBytes);
			}
			// With base.M set, each call makes one pass and returns p; otherwise the loop runs
			// until one of the breaks.
			do
			{
				if (kab != null && !kab.Vc() || KE() || kab.F())
				{
					break;
				}
				// An error already recorded, by pMr or an earlier step, ends the download: Km is
				// called and kab.yf() is pumped until KE() holds.
				if (base.U != null)
				{
					Km();
					while (!KE())
					{
						kab.yf();
					}
					break;
				}
				try
				{
					switch (base.a)
					{
						// Step 0 clears the per-file fields before the next header line is
						// awaited.
						case 0:
							ownsOutputStream = false;
							receivingData = false;
							fileSize = -1L;
							bytesTransferred = 0L;
							currentLocalFile = "";
							currentFileName = "";
							currentRemotePath = "";
							lastResponse = "";
							base.a = 1;
							break;
						case 1:
							try
							{
								lastResponse = ReadResponse(false);
							}
							catch (WIk error)
							{
								if (!continueOnError || !multiple || error.E() != 1104)
								{
									throw new WIk(error.E(), error.v());
								}
								else if (kab != null)
								{
									kab.P(p, error.E(), error.v());
								}
							}
							if (IWz.Dg(lastResponse))
							{
								break;
							}
							// Once KE() holds, one more polled read drains any final status line
							// before the loop stops.
							if (KE())
							{
								try
								{
									ReadResponse(true);
								}
								catch (WIk error)
								{
									if (!continueOnError || !multiple || error.E() != 1104)
									{
										throw new WIk(error.E(), error.v());
									}
									else
									{
										kab.P(p, error.E(), error.v());
									}
								}
								break;
							}
							base.a = 2;
							goto case 2;
						case 2:
							// For "T100 0 200 0", the first token sets modifiedTime to 100 and the
							// "0" leaves accessTime at 0, so the next token sets accessTime to
							// 200; the loop breaks on the last token because both are now nonzero.
							if (lastResponse.StartsWith("T", System.StringComparison.Ordinal))
							{
								IIU tokens = new IIU(IWz.iw(lastResponse, 1), " ", false);
								modifiedTime = 0;
								accessTime = 0;
								while (tokens.U())
								{
									string token = tokens.P();
									if (token.Trim().Length == 0)
									{
										continue;
									}
									try
									{
										if (modifiedTime != 0)
										{
											if (accessTime != 0)
											{
												break;
											}
											accessTime = int.Parse(token);
										}
										else
										{
											modifiedTime = int.Parse(token);
										}
									}
									catch (System.Exception)
									{
									}
								}
								// After the zero byte the loop returns to step 0, so the following
								// C or D header finds these times already set.
								SQ(AckBytes);
								base.a = 0;
								goto case 0;
							}
							// BuildPath runs before the pop, so the reported paths still include
							// the directory being closed.
							if (lastResponse.StartsWith("E", System.StringComparison.Ordinal))
							{
								currentRemotePath = BuildPath(GetDirectory(remote), directoryStack, '/');
								currentLocalFile = BuildPath(localFile, directoryStack, PathSeparator);
								kab.tq(p, 1, currentLocalFile, "", currentRemotePath);
								directoryStack.RemoveAt(directoryStack.Count - 1);
								SQ(AckBytes);
								base.a = 0;
								goto case 0;
							}
							// C and D lines share the form "C0644 123 name": the mode is the text
							// after the first letter up to the first space, then come the size and
							// the rest as the name.
							string rest = lastResponse.Trim();
							int spaceIndex = rest.IndexOf(' ');
							string mode = IWz.Eq(rest, 1, spaceIndex);
							rest = IWz.iw(rest, spaceIndex + 1);
							spaceIndex = rest.IndexOf(' ');
							long size = IWz.iJ(IWz.Eq(rest, 0, spaceIndex), 10);
							string name = IWz.iw(rest, spaceIndex + 1);
							// Rejects empty names, ".", ".." and names containing either separator
							// with error 1103.
							if (!IsSingleName(name))
							{
								throw new WIk(1103, string.Concat("SCP protocol error. ", IWz.iw(lastResponse, 1)));
							}
							// A D header pushes the name, calls ak() on the matching local path
							// and keeps the received mode.
							if (lastResponse.StartsWith("D", System.StringComparison.Ordinal))
							{
								directoryStack.Add(name);
								currentRemotePath = BuildPath(GetDirectory(remote), directoryStack, '/');
								currentLocalFile = BuildPath(localFile, directoryStack, PathSeparator);
								directoryMode = mode;
								kab.pc(p, 1, currentLocalFile, "", currentRemotePath, new string[] { mode });
								(new IIB(currentLocalFile)).ak();
								SQ(AckBytes);
								base.a = 0;
								goto case 0;
							}
							if (lastResponse.StartsWith("C", System.StringComparison.Ordinal))
							{
								currentRemotePath = BuildPath(GetDirectory(remote), directoryStack, '/');
								currentFileName = name;
								// For a single-file download localFile is used as it stands. When
								// the download is multiple, or when aa() is true for localFile,
								// the name is appended to the built path: localFile "C:\dl", stack
								// [sub] and name "f.txt" give "C:\dl\sub\f.txt" when PathSeparator
								// is '\\'.
								bool isLocalDirectory = false;
								if (!multiple) {
									currentLocalFile = localFile;
									isLocalDirectory = (new IIB(currentLocalFile)).aa();
								}
								if (multiple || isLocalDirectory) {
									currentLocalFile = BuildPath(localFile, directoryStack, PathSeparator) + currentFileName;
								}
								kab.pc(p, 1, currentLocalFile, currentFileName, currentRemotePath, new string[] { mode });
								fileSize = size;
								fileMode = mode;
							}
							else
							{
								throw new WIk(1103, string.Concat("SCP protocol error. ", IWz.iw(lastResponse, 1)));
							}
							// When kab.F() is true the loop breaks while still at step 2, before
							// any file is opened.
							if (kab.F())
							{
								break;
							}
							base.a = 3;
							goto case 3;
						// A caller-supplied downloadStream receives all file data; otherwise a new
						// IkW is opened for each file.
						case 3:
							outputStream = downloadStream;
							if (outputStream == null)
							{
								IIB target = new IIB(currentLocalFile);
								// An existing file with overwrite false is thrown as an error for
								// a single file. In the multiple case it is passed to kab.P,
								// answered with SendError, and step 0 then waits for the next
								// header.
								if (!overwrite && target.k())
								{
									string existsMessage = "Cannot download file: LocalFile exists and Overwrite is set to false.";
									if (multiple)
									{
										kab.P(p, 1102, existsMessage);
									}
									else
									{
										throw new WIk(1102, existsMessage);
									}
									this.SendError(existsMessage);
									base.a = 0;
									goto case 0;
								}
								try
								{
									outputStream = new IkW(currentLocalFile, !overwrite);
								}
								catch (System.IO.IOException ioException)
								{
									string createMessage = string.Concat("Cannot create file: ", WIk.C(ioException));
									if (multiple)
									{
										kab.P(p, 306, createMessage);
									}
									else
									{
										throw new WIk(306, createMessage);
									}
									this.SendError(createMessage);
									base.a = 0;
									goto case 0;
								}
								ownsOutputStream = true;
							}
							// From here on pMr sends incoming packets to outputStream; the zero
							// byte asks the source for the file contents.
							receivingData = true;
							SQ(AckBytes);
							base.a = 4;
							goto case 4;
						// Step 4 pumps packets until pMr clears receivingData or an error is set,
						// then writes the zero byte and moves to step 5.
						case 4:
							kab.yf();
							if (!kab.Vc())
							{
								throw new WIk(1001, "Encountered error while waiting for packet: server disconnected.");
							}
							else if (!receivingData || base.U != null)
							{
								SQ(AckBytes);
								kab.tq(p, 1, currentLocalFile, currentFileName, currentRemotePath);
								base.a = 5;
							}
							break;
						default:
							break;
					}
				}
				catch (System.Exception exception)
				{
					// Any exception becomes a WIk in base.U, is passed to kab.P, and forces step 5
					// so that the stream handling below still runs.
					if (!(exception is WIk))
					{
						base.U = new WIk(exception);
					}
					else
					{
						base.U = (WIk)exception;
					}
					kab.P(p, base.U.E(), base.U.v());
					base.a = 5;
				}
				// Step 5 calls zW under base.j, and zq as well only when this class opened the
				// stream, ignoring IO errors. It then applies the received modified time when
				// preserveTimes is set.
				if (base.a == 5)
				{
					lock (base.j)
					{
						if (outputStream != null)
						{
							try
							{
								outputStream.zW();
							}
							catch (System.IO.IOException)
							{
							}
							if (ownsOutputStream)
							{
								try
								{
									outputStream.zq();
								}
								catch (System.IO.IOException)
								{
								}
							}
							outputStream = null;
						}
					}
					HandleFileTimes(currentLocalFile, false);
					base.a = 0;
				}
			}
			while (!base.M);
			bool nonBlocking = base.M;
			WIk lastError = base.U;
			// On completion, downloadStream gets zq when kab.VX() is true and kaa returns to 0.
			// Non-blocking callers get the result through kab.pb; blocking callers have the stored
			// error thrown.
			if (KE())
			{
				if (downloadStream != null && kab != null && kab.VX())
				{
					try
					{
						downloadStream.zq();
					}
					catch (System.IO.IOException)
					{
					}
				}
				kaa = 0;
				if (nonBlocking)
				{
					int code = (lastError != null ? lastError.E() : 0);
					string description = (lastError != null ? lastError.v() : "");
					kab.pb(p, code, description, localFile, remoteFile, remotePath);
				}
				l();
			}
			if (!nonBlocking && lastError != null)
			{
				throw lastError;
			}
			string result = p;
			return result;
		}

		/// <summary>
		/// Upload counterpart of mJ, using the same step values, driven by the entries in
		/// uploadQueue.
		/// </summary>
		public string ma()
		{
			// First call only builds the queue. A localFile with wildcards splits into directory
			// and pattern; one with IIB.aa() true is walked with pattern "*"; anything else queues
			// a single file. In the walked cases the remote target is cut to its directory, so
			// "/srv/x" becomes "/srv".
			if (uploadQueue == null)
			{
				string remote = string.Concat(AppendSeparator(remotePath, '/'), remoteFile);
				bool isDirectory = false;
				kaa = 2;
				base.U = null;
				if (base.M)
				{
					p = kab.pDz();
				}

				uploadQueue = new dRs();
				if (uploadStream == null)
				{
					string localDirectory = "";
					string pattern = "*";
					if (HasWildcards(localFile))
					{
						isDirectory = true;
						localDirectory = GetDirectory(localFile);
						pattern = GetFileName(localFile);
					}
					else
					{
						IIB iIB = new IIB(localFile);
						if (iIB.aa())
						{
							isDirectory = true;
							localDirectory = localFile;
						}
					}
					if (!isDirectory)
					{
						this.AddFileToQueue(localFile, remote);
					}
					else
					{
						remote = GetDirectory(remote);
						AddDirectoryToQueue(pattern, localDirectory, remote);
					}
				}
				else
				{
					// An uploadStream becomes a single entry whose size comes from zN(). Y =
					// kab.VX() decides whether zq is called on it after sending.
					WPs streamEntry = new WPs()
					{
						j = uploadStream
					};
					try
					{
						streamEntry.M = uploadStream.zN();
					}
					catch (System.IO.IOException)
					{
					}
					HandleFileTimes("", true);
					streamEntry.a = "";
					streamEntry.G = GetFileName(remote);
					streamEntry.E = GetDirectory(remote);
					streamEntry.Y = kab.VX();
					uploadQueue.Add(streamEntry);
				}
			}
			do
			{
				// Stops when the queue is empty or kab.F() is true.
				if (uploadQueue.Count == 0 || kab.F())
				{
					break;
				}
				WPs entry = (WPs)uploadQueue[0];
				try
				{
					if (base.U != null)
					{
						throw base.U;
					}
					switch (base.a)
					{
						case 0:
							fileSize = entry.M;
							bytesTransferred = (long)0;
							base.a = 1;
							break;
						case 1:
							// Entries with a non-empty n are directory markers from
							// AddDirectoryToQueue. An x of true writes a D header with
							// directoryMode and size 0; false writes E.
							if (entry.n.Length > 0)
							{
								string header = "";
								if (entry.x)
								{
									string[] directoryModes = new string[] { directoryMode };
									kab.pc(p, 0, entry.a, "", entry.G, directoryModes);
									header = string.Concat(new string[] { "D", directoryModes[0], " 0 ", entry.n, dgz.M });
									this.SQ(IWz.Js(header));
								}
								else
								{
									header = string.Concat("E", dgz.M);
									this.SQ(IWz.Js(header));
									kab.tq(p, 0, entry.a, "", entry.G);
								}
								base.a = 5;
								break;
							}
							// For a file, HandleFileTimes loads the times first so the T line
							// below carries them.
							this.HandleFileTimes(entry.a, true);
							string[] fileModes = new string[] { fileMode };
							kab.pc(p, 0, entry.a, entry.G, entry.E, fileModes);
							if (preserveTimes)
							{
								// Times 100 and 200 produce "T100 0 200 0" followed by a newline.
								string timesLine = string.Concat(new object[] { "T", modifiedTime, " 0 ", accessTime, " 0", '\n' });
								this.SQ(IWz.Js(timesLine));
								string timesResponse = this.ReadResponse(false);
								if (!IWz.Dg(timesResponse))
								{
									throw new WIk(1103, string.Concat("SCP protocol error. ", timesResponse, "."));
								}
							}
							// Mode "0600", size 2500 and name "a.txt" give "C0600 2500 a.txt"
							// followed by dgz.M.
							string fileHeader = string.Concat(new object[] { "C", fileModes[0], " ", entry.M, " ", entry.G, dgz.M });
							this.SQ(IWz.Js(fileHeader));
							string headerResponse = this.ReadResponse(false);
							if (!IWz.Dg(headerResponse))
							{
								throw new WIk(1103, string.Concat("SCP protocol error. ", headerResponse, "."));
							}
							// Integer division: 20 gives 1 call, 59 gives 2, and anything under 20
							// gives none.
							for (int i = 0; i < waitTime / 20; i++)
							{
								kab.yf();
							}
							kab.Gq(0);
							bytesTransferred = (long)0;
							base.a = 4;
							goto case 4;
						// Step 4 sends one chunk per pass. CheckResponse first consumes any status
						// bytes without blocking and rethrows remote errors.
						case 4:
							if (!kab.Vc())
							{
								string disconnectMessage = "Encountered error while waiting for packet: server disconnected.";
								throw new WIk(1001, disconnectMessage);
							}
							try
							{
								this.CheckResponse();
							}
							catch (WIk error)
							{
								throw new WIk(error.E(), error.v());
							}
							if (kab.F())
							{
								break;
							}
							// A 2500-byte file goes out as 1024, 1024 and 452 bytes. The third
							// pass reaches fileSize, writes the zero byte, reads the reply and
							// moves to step 5.
							byte[] buffer = new byte[1024];
							int read = 0;
							try
							{
								read = entry.j.Lz(buffer, 0, buffer.Length);
							}
							catch (System.Exception readError)
							{
								throw new WIk(readError);
							}
							// The end of the stream before fileSize is reached ends the entry with an
							// error; an empty file is finished below.
							if (read < 0)
							{
								if (bytesTransferred < fileSize)
								{
									throw new WIk(new System.IO.EndOfStreamException());
								}
								read = 0;
							}
							v(buffer, 0, read);
							kab.Gq(0);
							bytesTransferred += (long)read;
							// Pumps pending packets once every 256 KiB, which is 262144 bytes. This
							// only happens when bytesTransferred lands exactly on a multiple.
							if (bytesTransferred % (long)262144 == (long)0)
							{
								kab.yf();
							}
							byte[] data = IWz.E(buffer, 0, read);
							// Truncated percentage: 1024 of 2500 gives 40, and a zero-size file
							// reports -1.
							int percent = (fileSize != (long)0 ? (int)(((double)bytesTransferred / (double)fileSize) * 100) : -1);
							kab.u(p, 0, entry.a, entry.G, entry.E, bytesTransferred, percent, data);
							if (bytesTransferred >= fileSize)
							{
								kab.tq(p, 0, entry.a, entry.G, entry.E);
								SQ(AckBytes);
								ReadResponse(false);
								base.a = 5;
							}
							break;
						default:
							break;
					}
				}
				catch (System.Exception exception)
				{
					if (!(exception is WIk))
					{
						base.U = new WIk(exception);
					}
					else
					{
						base.U = (WIk)exception;
					}
					kab.P(p, base.U.E(), base.U.v());
					base.a = 5;
				}
				// Step 5 ends the entry: zq is called only when entry.Y is set, and the entry is
				// removed. After the last entry, Km is called and kab.yf() is pumped until KE()
				// holds.
				if (base.a == 5)
				{
					if (entry.Y)
					{
						try
						{
							entry.j.zq();
						}
						catch (System.IO.IOException)
						{
						}
					}
					uploadQueue.RemoveAt(0);
					if (uploadQueue.Count == 0)
					{
						Km();
						while (!KE())
						{
							kab.yf();
						}
					}
					base.a = 0;
				}
			}
			while (!base.M);
			// Same completion as mJ, but it also drops uploadQueue and reports through kab.pN.
			bool nonBlocking = base.M;
			WIk lastError = base.U;
			if (KE())
			{
				kaa = 0;
				uploadQueue = null;
				if (nonBlocking)
				{
					int code = (lastError != null ? lastError.E() : 0);
					string description = (lastError != null ? lastError.v() : "");
					kab.pN(p, code, description, localFile, remoteFile, remotePath);
				}
				l();
			}
			if (!nonBlocking && lastError != null)
			{
				throw lastError;
			}
			string result = p;
			return result;
		}

		/// <summary>
		/// Queues matching files and, when recursive, each subdirectory as a D marker, then its
		/// contents, then an E marker, so a folder a holding f.txt queues [D a, f.txt, E a]. If the
		/// directory cannot be opened, the error is passed to kab.P with code 303 and nothing is
		/// added.
		/// </summary>
		private void AddDirectoryToQueue(string pattern, string localDirectory, string remoteDirectory)
		{
			if (localDirectory.Equals(""))
			{
				localDirectory = ".";
			}
			IIB directory = null;
			try
			{
				directory = (new IIB(localDirectory)).Z();
			}
			catch (System.IO.IOException ioException)
			{
				string message = string.Concat("Cannot open LocalFile: ", WIk.C(ioException));
				kab.P(p, 303, message);
			}
			string[] names = directory != null ? directory.ay() : null;
			if (names != null)
			{
				for (int i = 0; i < names.Length; i++)
				{
					string name = names[i];
					string localPath = string.Concat(AppendSeparator(localDirectory, PathSeparator), name);
					string remoteItemPath = string.Concat(AppendSeparator(remoteDirectory, '/'), name);
					try
					{
						IIB item = new IIB(localPath);
						if (!item.aa())
						{
							// Names are matched against the pattern through IIC.n; its last
							// argument is true when the local separator differs from '/'.
							if (IIC.n(name, pattern, '/' != PathSeparator))
							{
								this.AddFileToQueue(localPath, remoteItemPath);
							}
						}
						else if (recursive)
						{
							WPs wPs = new WPs()
							{
								a = localPath,
								G = remoteItemPath,
								n = name,
								x = true
							};
							uploadQueue.Add(wPs);
							this.AddDirectoryToQueue(pattern, localPath, remoteItemPath);
							wPs = new WPs()
							{
								a = localPath,
								G = remoteItemPath,
								n = name,
								x = false
							};
							uploadQueue.Add(wPs);
						}
					}
					catch (WIk wIk)
					{
						// Disconnect errors (1001) abort the walk; any other error is passed to
						// kab.P and the next name is processed.
						if (wIk.E() == 1001)
						{
							throw wIk;
						}
						else
						{
							kab.P(p, wIk.E(), wIk.v());
						}
					}
				}
			}
			return;
		}

		/// <summary>
		/// Skips the file when IIB.k() is false (code 305) or an Ikd cannot be opened (code 303).
		/// Otherwise it queues the file with its size from x() and Y set, so zq is called on its
		/// stream after sending.
		/// </summary>
		private void AddFileToQueue(string s, string s1)
		{
			IIB iIB = new IIB(s);
			if (!iIB.k())
			{
				kab.P(p, 305, string.Concat("Could not open file \"", s, "\"."));
				return;
			}
			dmg stream = null;
			try
			{
				stream = new Ikd(s);
			}
			catch (System.IO.IOException ioException)
			{
				string message = string.Concat("Cannot open LocalFile: ", WIk.C(ioException));
				kab.P(p, 303, message);
				return;
			}
			WPs wPs = new WPs()
			{
				j = stream,
				a = s,
				G = GetFileName(s1),
				E = GetDirectory(s1),
				M = iIB.x(),
				Y = true
			};
			uploadQueue.Add(wPs);
			return;
		}

		/// <summary>
		/// Writes a byte of 1, the message and dgz.ewg, the same warning form that ReadResponse
		/// maps to code 1104 on the receiving side.
		/// </summary>
		private void SendError(string s)
		{
			IId iD = new IId();
			iD.n((byte)1);
			iD.o(s);
			iD.i(dgz.ewg);
			SQ(iD.i());
			return;
		}

		/// <summary>
		/// Reads from receiveBuffer, which pMr fills. A leading 0 is consumed and returns an empty
		/// string. A leading 1 or 2 starts a message up to dgz.ewg, thrown as 1104 or 1103 once
		/// complete. Any other line is returned without its terminator. Incomplete data keeps the
		/// loop pumping kab.yf() until KE(), unless pollOnce limits it to one pass.
		/// </summary>
		private string ReadResponse(bool pollOnce)
		{
			string response = "";
			while (!KE() || pollOnce)
			{
				lock (base.j)
				{
					kab.yf();
					if (receiveBuffer.Y() > 0)
					{
						if (receiveBuffer.KP(0) == 0)
						{
							receiveBuffer.U(0, 1);
							return response;
						}
						else if (receiveBuffer.KP(0) == 1 || receiveBuffer.KP(0) == 2)
						{
							int end = receiveBuffer.KF(dgz.ewg);
							// Until the terminator arrives, the bytes stay buffered for the next
							// pass.
							if (end > 0)
							{
								string message = IWz.JO(receiveBuffer.m(1, end));
								int code = (receiveBuffer.KP(0) == 1 ? 1104 : 1103);
								receiveBuffer.U(0, end + 1);
								throw new WIk(code, message);
							}
						}
						else
						{
							int end = receiveBuffer.KF(dgz.ewg);
							if (end > 0)
							{
								response = IWz.JO(receiveBuffer.m(0, end));
								receiveBuffer.U(0, end + 1);
								return response;
							}
						}
					}
				}
				if (pollOnce)
				{
					return response;
				}
				// While waiting, only a disconnect ends the loop with an error, code 1001.
				if (kab != null && !kab.Vc())
				{
					throw new WIk(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}
			return response;
		}

		/// <summary>
		/// Makes one pass over receiveBuffer without pumping. A complete non-status line is
		/// discarded, and incomplete data is left for a later call.
		/// </summary>
		private void CheckResponse()
		{
			if (receiveBuffer.Y() > 0)
			{
				int end = -1;
				if (receiveBuffer.KP(0) == 0)
				{
					receiveBuffer.U(0, 1);
					return;
				}
				else if (receiveBuffer.KP(0) == 1 || receiveBuffer.KP(0) == 2)
				{
					end = receiveBuffer.KF(dgz.ewg);
					if (end <= 0)
					{
						return;
					}
					else
					{
						string message = IWz.JO(receiveBuffer.m(1, end));
						int code = (receiveBuffer.KP(0) == 1 ? 1104 : 1103);
						receiveBuffer.U(0, end + 1);
						throw new WIk(code, message);
					}
				}
				else
				{
					end = receiveBuffer.KF(dgz.ewg);
					if (end <= 0)
					{
						return;
					}
					else
					{
						receiveBuffer.U(0, end + 1);
						return;
					}
				}
			}
			else
			{
				return;
			}
		}

		/// <summary>
		/// With read false and preserveTimes set, sets the local file's time from modifiedTime ×
		/// 1000; any failure is reported as 1105. With read true, clears both times, then when
		/// preserveTimes is set takes o() / 1000 of the file, or dRz().n() / 1000 when k() is
		/// false, for both values.
		/// </summary>
		private void HandleFileTimes(string s, bool read)
		{
			long time;
			if (!read)
			{
				try
				{
					if (preserveTimes)
					{
						time = (long)modifiedTime * 1000;
						(new IIB(s)).v(time);
					}
				}
				catch (System.Exception)
				{
					kab.P(p, 1105, string.Concat("Failed to set the file time.(file:", s, ")"));
				}
			}
			else
			{
				this.accessTime = 0;
				this.modifiedTime = 0;
				if (preserveTimes)
				{
					if ((new IIB(s)).k())
					{
						IIB file = new IIB(s);
						this.modifiedTime = (int)(file.o() / (long)1000);
						this.accessTime = this.modifiedTime;
					}
					else
					{
						dRz now = new dRz();
						this.modifiedTime = (int)(now.n() / (long)1000);
						this.accessTime = this.modifiedTime;
					}
				}
			}
			return;
		}

		/// <summary>
		/// During a download with receivingData set, each packet is capped at the bytes still
		/// expected: with 10 expected, 8 received and a 5-byte packet, count is 2 and the other 3
		/// bytes are neither written nor buffered. Otherwise non-empty packets are appended to
		/// receiveBuffer.
		/// </summary>
		public override void pMr(dUO packet)
		{
			byte[] bArray = packet.MP();
			if (kaa == 1 && receivingData)
			{
				try
				{
					int count = (int)System.Math.Min(fileSize - bytesTransferred, (long)bArray.Length);
					bytesTransferred += (long)count;
					lock (base.j)
					{
						if (outputStream != null)
						{
							outputStream.DH(bArray, 0, count);
						}
					}
					bArray = IWz.E(bArray, 0, count);
					int percent = (fileSize != (long)0 ? (int)(((double)bytesTransferred / (double)fileSize) * 100) : -1);
					kab.u(p, 1, currentLocalFile, currentFileName, currentRemotePath, bytesTransferred, percent, bArray);
					if (bytesTransferred >= fileSize)
					{
						receivingData = false;
					}
				}
				catch (System.IO.IOException ioException)
				{
					// A write failure stores 304 in base.U, which ends the download on mJ's next
					// pass.
					string message = string.Concat("Cannot write LocalFile: ", WIk.C(ioException));
					kab.P(p, 304, message);
					base.U = new WIk(304, message);
					receivingData = false;
				}
				return;
			}
			else if (bArray.Length <= 0)
			{
				return;
			}
			else
			{
				receiveBuffer.i(bArray);
				return;
			}
		}

		/// <summary>
		/// Treats i as seconds, multiplied by 1000 for dRz.
		/// </summary>
		private string FormatTime(int i)
		{
			string formatted = (new dRz((long)i * 1000)).B("MM/dd/yyyy HH:mm:ss");
			return formatted;
		}

		/// <summary>
		/// Joins the names after s, each followed by c: "out", [a, b] and '/' give "out/a/b/".
		/// </summary>
		private static string BuildPath(string s, dRs parts, char c)
		{
			s = AppendSeparator(s, c);
			for (int i = 0; i < parts.Count; i++)
			{
				s = string.Concat(new object[] { s, parts[i], c });
			}
			return s;
		}

		/// <summary>
		/// When IWz.Dg(s) is true the result is empty. A trailing '/' or PathSeparator is kept as
		/// is, so "x\\" stays unchanged even when c is '/'.
		/// </summary>
		private static string AppendSeparator(string s, char c)
		{
			string str;
			if (IWz.Dg(s))
			{
				str = "";
			} else
			{
				char chr = s[s.Length - 1];
				if (chr == PathSeparator || chr == '/')
				{
					str = s;
				} else
				{
					str = string.Concat(s, c);
				}
			}
			return str;
		}

		/// <summary>
		/// Leaves already quoted text alone and adds double quotes only when s contains a space or
		/// a backslash, so a b becomes "a b" and a/b is unchanged.
		/// </summary>
		private static string QuotePath(string s)
		{
			string str;
			if (IWz.Dg(s))
			{
				str = s;
			} else if (s[0] == '\"' && s[s.Length - 1] == '\"')
			{
				str = s;
			} else if (s.IndexOf(' ') >= 0 || s.IndexOf('\\') >= 0)
			{
				str = "\"" + s + "\"";
			} else
			{
				str = s;
			}
			return str;
		}

		private static bool IsSingleName(string s)
		{
			if (string.IsNullOrEmpty(s) || s == "." || s == "..")
			{
				return false;
			}
			return s.IndexOf('/') < 0 && s.IndexOf(PathSeparator) < 0;
		}

		/// <summary>
		/// '&lt;' counts as a wildcard alongside '?' and '*'.
		/// </summary>
		private static bool HasWildcards(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				char chr = s[i];
				if (chr == '?' || chr == '*' || chr == '<')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns whichever of the last '\\' and the last '/' comes later, or -1 if there is
		/// neither.
		/// </summary>
		private static int LastSeparatorIndex(string s)
		{
			int backslashIndex = s.LastIndexOf('\\');
			int slashIndex = s.LastIndexOf('/');
			if (backslashIndex > slashIndex)
			{
				slashIndex = backslashIndex;
			}
			return slashIndex;
		}

		/// <summary>
		/// Index 0 keeps the root separator, -1 gives "", and a separator right after a drive colon
		/// beyond index 1 is kept, as in "C:\f" giving "C:\". Otherwise the text before the
		/// separator is returned.
		/// </summary>
		private static string GetDirectory(string s)
		{
			int index = WPA.LastSeparatorIndex(s);
			string str;
			if (index == 0)
			{
				str = IWz.Eq(s, 0, 1);
			}
			else if (index == -1)
			{
				str = "";
			}
			else if (index <= 1 || s[index - 1] != ':')
			{
				str = IWz.Eq(s, 0, index);
			}
			else
			{
				str = IWz.Eq(s, 0, index + 1);
			}
			return str;
		}

		/// <summary>
		/// Text after the last separator, or all of s when there is none.
		/// </summary>
		private static string GetFileName(string s)
		{
			int index = WPA.LastSeparatorIndex(s);
			string str;
			if (index == -1)
			{
				str = s;
			}
			else
			{
				str = IWz.iw(s, index + 1);
			}
			return str;
		}
	}
}
