/*
 * Drives scp-style file transfers. BuildScpCommand composes the remote command line and Execute
 * hands it to the session. RunDownload or RunUpload then advance a step machine kept in C, and
 * ExecuteStep re-enters them by the value of X, which RunDownload sets to 1 and RunUpload to 2.
 * HandleDataReceived is the inbound path: while a download body is expected it writes bytes to
 * outputStream, otherwise it appends them to receiveBuffer, which ReadResponse and CheckResponse
 * parse. A caught error is kept in lox, and state C = 5 closes the current file or stream before
 * the machine returns to 0.
 */
using System;

namespace QueryRewriting
{
	sealed class ScpCommand : ProtocolCommand
	{
		////////////////////////////////////////////////////////////////////////////////
		//// Member Methods
		////////////////////////////////////////////////////////////////////////////////
		public bool GetRecursive()
		{
			bool result = recursive;
			return result;
		}
		public bool GetReportErrors()
		{
			bool result = reportErrors;
			return result;
		}
		public bool GetPreserveTimes()
		{
			bool result = preserveTimes;
			return result;
		}
		public int GetAckWindow()
		{
			int result = ackWindow;
			return result;
		}
		public String GetCommandLine()
		{
			String result = commandLine;
			return result;
		}
		/// <summary>
		/// A one-element byte array holds a single zero byte; it is passed to yA each time the
		/// exchange moves on.
		/// </summary>
		private static byte[] AckByte = new byte[1];
		/// <summary>
		/// Read once for the type. Local paths are joined with PathSeparator, while remote paths
		/// are always joined with '/'.
		/// </summary>
		private static char PathSeparator = FileHandle.Gb();
		bool overwrite = false;
		bool recursive = false;
		bool reportErrors = true;
		bool preserveTimes = false;
		bool createdLocalFile = false;
		bool receivingData = false;
		/// <summary>
		/// RunUpload calls c.@as ackWindow / 20 times after each file header, so the default 20
		/// gives one call and any value below 20 gives none.
		/// </summary>
		int ackWindow = 20;
		int modifiedTime = 0;
		int accessTime = 0;
		/// <summary>
		/// Stays -1 until a received C header or an upload task supplies the size;
		/// HandleDataReceived and the upload loop compare transferredBytes against it.
		/// </summary>
		long expectedSize = -1;
		long transferredBytes = 0;
		String commandLine = "";
		String directory = "";
		String fileName = "";
		String targetPath = "";
		/// <summary>
		/// Overwritten by the mode of each received C header; uploads send it in their C headers.
		/// </summary>
		String fileMode = "0600";
		String directoryMode = "0700";
		String localPath = "";
		String currentFileName = "";
		/// <summary>
		/// Remote directory of the current entry, rebuilt from the remote source's parent plus
		/// directoryStack whenever a header is handled.
		/// </summary>
		String remoteDir = "";
		String lastResponse = "";
		ByteStream inputStream = null;
		ByteStream uploadStream = null;
		ByteStream outputStream = null;
		/// <summary>
		/// Collects every received byte that is not download body data, until ReadResponse or
		/// CheckResponse removes a complete reply from it.
		/// </summary>
		ByteBuffer receiveBuffer = new ByteBuffer();
		/// <summary>
		/// Names of the directories entered during a recursive download: a D header pushes one, an
		/// E header pops the last.
		/// </summary>
		ObjectList directoryStack = new ObjectList();
		/// <summary>
		/// Null means the next RunUpload call builds the queue from the current settings; it goes
		/// back to null once the transfer ends.
		/// </summary>
		ObjectList uploadQueue = null;

		public ScpCommand(String name)
			: base(name)
		{
		}

		////////////////////////
		// Parameter accessor
		////////////////////////
		public void SetRecursive(bool value)
		{
			recursive = value;
		}
		public void SetReportErrors(bool value)
		{
			reportErrors = value;
		}
		public void SetPreserveTimes(bool value)
		{
			preserveTimes = value;
		}
		public void SetAckWindow(int value)
		{
			ackWindow = value;
		}
		public void SetDirectoryMode(String mode)
		{
			directoryMode = mode;
		}
		public String GetModifiedTimeText()
		{
			String result = FormatUnixTime(modifiedTime);
			return result;
		}
		public String GetAccessTimeText()
		{
			String result = FormatUnixTime(accessTime);
			return result;
		}
		public String GetDirectory()
		{
			String result = directory;
			return result;
		}
		public String GetFileName()
		{
			String result = fileName;
			return result;
		}
		public String GetTargetPath()
		{
			String result = targetPath;
			return result;
		}
		public String GetDirectoryMode()
		{
			String result = directoryMode;
			return result;
		}
		public ByteStream GetInputStream()
		{
			ByteStream result = inputStream;
			return result;
		}
		public ByteStream GetUploadStream()
		{
			ByteStream result = uploadStream;
			return result;
		}

		////////////////////////
		// Enable and Test methods
		////////////////////////
		public void BuildScpCommand(bool download)
		{
			// For example, directory "home/u" and fileName "a.txt" give "home/u/a.txt"; a
			// directory that already ends in a separator gets none added.
			String path = EnsureTrailingSeparator(directory, '/') + fileName;
			// Download uses -f and upload -t, with p for preserveTimes and r for recursive, e.g.
			// "-fpr " or "-t ".
			String options = (download ? "-f" : "-t") +
				(preserveTimes ? "p" : "") +
				(recursive ? "r " : " ");
			// Only a file-based upload (no uploadStream) can target a directory, when targetPath
			// holds a wildcard or FileHandle(targetPath).Gt() holds.
			bool toDirectory = !download && uploadStream == null && (HasWildcard(targetPath) || (new FileHandle(targetPath)).Gt());

			if (toDirectory)
			{
				// The remote path is cut back to its parent, so "home/u/a.txt" becomes "home/u/"
				// and each queued file is named in its own C header.
				path = EnsureTrailingSeparator(GetParentPath(path), '/');
			}

			// Paths with a space or backslash are quoted, e.g. scp -t "home/my dir/".
			commandLine = "scp " + options + QuoteIfNeeded(path);
		}

		////////////////////////
		// Member methods
		////////////////////////
		public override void ResetState()
		{
			// Restores the values of the field initializers; receiveBuffer and directoryStack are
			// replaced with new objects, not cleared.
			overwrite = false;
			recursive = false;
			reportErrors = true;
			preserveTimes = false;
			createdLocalFile = false;
			receivingData = false;
			ackWindow = 20;
			modifiedTime = 0;
			accessTime = 0;
			expectedSize = -1;
			transferredBytes = 0;
			commandLine = "";
			directory = "";
			fileName = "";
			targetPath = "";
			localPath = "";
			currentFileName = "";
			remoteDir = "";
			lastResponse = "";
			fileMode = "0600";
			directoryMode = "0700";
			inputStream = null;
			uploadStream = null;
			outputStream = null;
			receiveBuffer = new ByteBuffer();
			directoryStack = new ObjectList();
		}

		public override void CopyFrom(ProtocolCommand other)
		{
			// Each line casts other to ScpCommand, so any other ProtocolCommand throws
			// InvalidCastException. Only settings, the command line and the stream fields are
			// copied; per-transfer progress fields keep their own values.
			overwrite = ((ScpCommand)other).overwrite;
			recursive = ((ScpCommand)other).recursive;
			reportErrors = ((ScpCommand)other).reportErrors;
			preserveTimes = ((ScpCommand)other).preserveTimes;
			ackWindow = ((ScpCommand)other).ackWindow;
			commandLine = ((ScpCommand)other).commandLine;
			directory = ((ScpCommand)other).directory;
			fileName = ((ScpCommand)other).fileName;
			targetPath = ((ScpCommand)other).targetPath;
			directoryMode = ((ScpCommand)other).directoryMode;
			fileMode = ((ScpCommand)other).fileMode;
			inputStream = ((ScpCommand)other).inputStream;
			uploadStream = ((ScpCommand)other).uploadStream;
			outputStream = ((ScpCommand)other).outputStream;
		}

		// ExecuteStep()
		// Continues the running download or upload.
		public override void ExecuteStep()
		{
			// Nothing runs while i is false or while X is neither 1 nor 2.
			if (i)
			{
				if (X == 1)
				{
					RunDownload();
				}
				else if (X == 2)
				{
					RunUpload();
				}
			}
		}

		// Execute()
		// Starts the scp command on the session.
		public override void Execute(ScpSession session)
		{
			// commandLine is only filled by BuildScpCommand, so that has to run before Execute or
			// the empty default is what gets sent.
			base.Execute(session);

			c.dTL("SCP command: " + GetCommandLine());
			session.F(this, "exec", GetCommandLine());
		}

		// RunDownload()
		// Receives files and directories from the remote side.
		public String RunDownload()
		{
			String remoteSource = EnsureTrailingSeparator(directory, '/') + fileName;
			// isMultiple chooses, further down, between passing a per-file error to c.I and
			// continuing, or throwing it.
			bool isMultiple = recursive || HasWildcard(remoteSource);

			// Only the first call of a transfer passes here; X stays 1 afterwards, so later calls
			// resume at whatever C holds.
			if (X == 0)
			{
				directoryStack.Clear();
				X = 1;
				lox = null;

				if (i) L = c.dua();

				// The zero byte is sent once to start the exchange before any header has been
				// read.
				yA(AckByte);
			}

			do
			{
				// On these exit conditions the local file is closed under lock d, the same lock
				// HandleDataReceived holds while writing, so a write cannot land in a stream being
				// closed.
				if ((c != null && !c.Bj()) || BE() || c.A())
				{
					// A body cut short by a lost connection is reported; the output file is closed.
					if (receivingData && lox == null && !c.A())
					{
						lox = new PgpException(1001,
							"Encountered error while waiting for packet: server disconnected.");
						c.I(L, lox.D(), lox.I());
					}
					lock (d)
					{
						if (outputStream != null)
						{
							try { outputStream.djs(); } catch (System.IO.IOException) { }
							if (createdLocalFile)
							{
								try { outputStream.djr(); } catch (System.IO.IOException) { }
							}
							outputStream = null;
						}
					}
					receivingData = false;
					break;
				}
				// With an error stored, Rd is called and c.@as is pumped until BE() holds, then
				// the loop ends.
				if (lox != null)
				{
					Rd();

					while (!BE())
					{
						c.@as();
					}
					break;
				}

				try
				{
					switch (C)
					{
						case 0:
							{
								// Per-file values are cleared before each header, so a previous
								// file's size or path cannot leak into the next one.
								createdLocalFile = false;
								receivingData = false;
								expectedSize = -1;
								transferredBytes = 0;
								localPath = "";
								currentFileName = "";
								remoteDir = "";
								lastResponse = "";
								C = 1;
							}
							break;
						case 1:
							{
								try
								{
									lastResponse = ReadResponse(false);
								}
								catch (PgpException e)
								{
									// A 1104 error is swallowed only for recursive or wildcard
									// transfers with reportErrors on; every other error is
									// rethrown with its code and message.
									if (reportErrors && isMultiple && e.D() == 1104)
									{
										if (c != null)
										{
											c.I(L, e.D(), e.I());
										}
									}
									else
									{
										throw new PgpException(e.D(), e.I());
									}
								}

								// With no reply yet the state stays 1, and the loop or the next
								// call asks again.
								if (StringUtil.Ha(lastResponse)) break;

								// When BE() already holds, ReadResponse(true) makes one pass over
								// the buffered bytes and the step ends without moving on.
								if (BE())
								{
									try
									{
										ReadResponse(true);
									}
									catch (PgpException e)
									{
										if (reportErrors && isMultiple && e.D() == 1104)
										{
											c.I(L, e.D(), e.I());
										}
										else
										{
											throw new PgpException(e.D(), e.I());
										}
									}

									break;
								}

								C = 2;
							}
							goto case 2;
						case 2:
							{
								// A times line such as "T100 0 200 0" yields modifiedTime 100 and
								// accessTime 200. The "0" after 100 is parsed into accessTime but
								// leaves it 0, so 200 replaces it, and the final "0" stops the
								// loop.
								if (lastResponse.StartsWith("T", StringComparison.Ordinal))
								{
									StringTokenizer tokens = new StringTokenizer(StringUtil.Gb(lastResponse, 1), " ", false);

									modifiedTime = accessTime = 0;

									while (tokens.k())
									{
										String token = tokens.c();

										// Blank tokens are skipped, and tokens that fail
										// Int32.Parse are ignored by the empty catch.
										if (token.Trim().Length == 0) continue;

										try
										{
											if (modifiedTime == 0)
											{
												modifiedTime = Int32.Parse(token);
											}
											else if (accessTime == 0)
											{
												accessTime = Int32.Parse(token);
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

									yA(AckByte);

									C = 0;
									goto case 0;
								}

								if (lastResponse.StartsWith("E", StringComparison.Ordinal))
								{
									// Both paths are built before the pop, so c.Px receives the
									// directory that is being left.
									remoteDir = BuildPath(GetParentPath(remoteSource), directoryStack, '/');
									localPath = BuildPath(targetPath, directoryStack, PathSeparator);
									c.Px(L, 1, localPath, "", remoteDir);

									directoryStack.RemoveAt(directoryStack.Count - 1);

									yA(AckByte);

									C = 0;
									goto case 0;
								}

								// C, D package handling
								String header = lastResponse.Trim();
								// IndexOf(' ') is taken twice, the second time on the remainder,
								// so the pieces go to mode, size (parsed base 10) and name; spaces
								// after the second one stay inside the name.
								int space = header.IndexOf(' ');
								String mode = StringUtil.Cg(header, 1, space);
								header = StringUtil.Gb(header, space + 1);
								space = header.IndexOf(' ');
								long size = StringUtil.GW(StringUtil.Cg(header, 0, space), 10);
								String name = StringUtil.Gb(header, space + 1);

								// The name comes from the remote side and is joined into local
								// paths, so ".", ".." and any name with a separator are refused
								// with 1103.
								if ((lastResponse.StartsWith("D", StringComparison.Ordinal) || lastResponse.StartsWith("C", StringComparison.Ordinal)) && !IsValidEntryName(name))
								{
									throw new PgpException(1103, "SCP protocol error. Invalid file name: " + name);
								}

								if (lastResponse.StartsWith("D", StringComparison.Ordinal))
								{
									directoryStack.Add(name);
									remoteDir = BuildPath(GetParentPath(remoteSource), directoryStack, '/');
									localPath = BuildPath(targetPath, directoryStack, PathSeparator);

									// The directory mode received last replaces the directoryMode
									// setting.
									directoryMode = mode;

									c.dL(L, 1, localPath, "", remoteDir, new String[] { mode });

									FileHandle localDirectory = new FileHandle(localPath);
									localDirectory.GQ();

									yA(AckByte);
									C = 0;
									goto case 0;
								}

								if (lastResponse.StartsWith("C", StringComparison.Ordinal))
								{
									remoteDir = BuildPath(GetParentPath(remoteSource), directoryStack, '/');
									currentFileName = name;

									bool targetIsDirectory = false;

									// For a single file, localPath is targetPath itself unless
									// FileHandle(targetPath).Gt() holds; in that case, as for
									// multiple files, the name is appended, e.g. "out/sub/a.txt"
									// for targetPath "out", stack ["sub"] and '/' as separator.
									if (!isMultiple)
									{
										localPath = targetPath;
										targetIsDirectory = (new FileHandle(localPath)).Gt();
									}

									if (isMultiple || targetIsDirectory)
									{
										localPath = BuildPath(targetPath, directoryStack, PathSeparator) + currentFileName;
									}

									c.dL(L, 1, localPath, currentFileName, remoteDir, new String[] { mode });

									// The announced size limits how many body bytes
									// HandleDataReceived writes for this file.
									expectedSize = size;
									fileMode = mode;
								}
								else
								{
									throw new PgpException(1103, "SCP protocol error. " + StringUtil.Gb(lastResponse, 1));
								}

								// When c.A() holds the loop stops with C still 2, so a later call
								// handles the same header again.
								if (c.A())
								{
									break;
								}

								C = 3;
							}
							goto case 3;
						case 3:
							{
								// A caller-supplied inputStream takes the body instead of a file;
								// createdLocalFile then stays false, so state 5 does not call djr
								// on it.
								outputStream = inputStream;

								if (outputStream == null)
								{
									FileHandle localFile = new FileHandle(localPath);

									// An existing local file with overwrite off is skipped with
									// 1102 in multiple mode, or thrown in single mode; SendError
									// then tells the remote side before state 0.
									if (!overwrite && localFile.c())
									{
										String message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
										if (isMultiple)
										{
											c.I(L, 1102, message);
										}
										else
										{
											throw new PgpException(1102, message);
										}

										SendError(message);

										C = 0;
										goto case 0;
									}

									try
									{
										outputStream = new FileWriter(localPath, !overwrite);
									}
									catch (System.IO.IOException e)
									{
										// A file that cannot be opened gets the same handling
										// under code 306.
										String message = "Cannot create file: " + PgpException.D(e);

										if (isMultiple)
										{
											c.I(L, 306, message);
										}
										else
										{
											throw new PgpException(306, message);
										}

										SendError(message);

										C = 0;
										goto case 0;
									}
									createdLocalFile = true;
								}

								// receivingData is set before the acknowledgement, because the
								// body follows it and has to be routed to outputStream, not
								// receiveBuffer.
								receivingData = true;
								yA(AckByte);

								C = 4;
							}
							goto case 4;
						case 4:
							{
								c.@as();

								if (!c.Bj())
								{
									throw new PgpException(1001, "Encountered error while waiting for packet: server disconnected.");
								}

								// HandleDataReceived clears receivingData once expectedSize bytes
								// are in, or after a write error; only then is the file
								// acknowledged and closed in state 5.
								if (!receivingData || lox != null)
								{
									yA(AckByte);

									c.Px(L, 1, localPath, currentFileName, remoteDir);
									C = 5;
								}
							}
							break;
					}
				}
				catch (Exception e)
				{
					// Any other exception is wrapped so that lox always holds a PgpException with
					// a code and message for c.I.
					if (e is PgpException)
					{
						lox = (PgpException)e;
					}
					else
					{
						lox = new PgpException(e);
					}
					c.I(L, lox.D(), lox.I());
					C = 5;
				}

				if (C == 5)
				{
					lock (d)
					{
						if (outputStream != null)
						{
							try
							{
								outputStream.djs();
							}
							catch (System.IO.IOException)
							{
							}

							if (createdLocalFile)
							{
								try
								{
									outputStream.djr();
								}
								catch (System.IO.IOException)
								{
								}
							}
							outputStream = null;
						}
					}
					// Applies the received modifiedTime to the finished file; it does nothing
					// unless preserveTimes is set.
					UpdateFileTimes(localPath, false);

					C = 0;
				}
			} while (i);

			// i and lox are read once here and used for both the completion call and the final
			// throw.
			bool synchronous = i;
			PgpException error = lox;

			if (BE())
			{
				if (inputStream != null && c != null && c.av())
				{
					try
					{
						inputStream.djr();
					}
					catch (System.IO.IOException)
					{
					}
				}

				X = 0;

				if (synchronous)
				{
					// A transfer without error reports code 0 and an empty message.
					int code = error != null ? error.D() : 0;
					String message = error != null ? error.I() : "";
					c.dC(L, code, message, targetPath, fileName, directory);
				}
				b();
			}
			// When i is false, the caller gets the stored error as an exception rather than
			// through c.dC.
			if (!synchronous && error != null)
			{
				throw error;
			}

			return L;
		}

		// RunUpload()
		// Sends the local files, directories or the upload stream to the remote side.
		public String RunUpload()
		{
			// The queue is built on the first call only; later calls go straight to the loop.
			if (uploadQueue == null)
			{
				String remoteTarget = EnsureTrailingSeparator(directory, '/') + fileName;
				bool isLocalDirectory = false;

				X = 2;
				lox = null;

				if (i) L = c.dua();

				uploadQueue = new ObjectList();

				if (uploadStream != null)
				{
					TransferTask streamTask = new TransferTask();
					streamTask.lux = uploadStream;

					try
					{
						// If djg throws, the task keeps its default size and the upload goes on.
						streamTask.d = uploadStream.djg();
					}
					catch (System.IO.IOException)
					{
					}

					UpdateFileTimes("", true);

					streamTask.i = "";
					// The remote name and directory are split from directory plus fileName, since
					// a stream has no local name.
					streamTask.S = GetBaseName(remoteTarget);
					streamTask.luy = GetParentPath(remoteTarget);
					streamTask.luz = c.av();
					uploadQueue.Add(streamTask);
				}
				else
				{
					String localDir = "", pattern = "*";
					if (HasWildcard(targetPath))
					{
						isLocalDirectory = true;
						localDir = GetParentPath(targetPath);
						pattern = GetBaseName(targetPath);
					}
					else
					{
						FileHandle target = new FileHandle(targetPath);
						if (target.Gt())
						{
							isLocalDirectory = true;
							localDir = targetPath;
						}
					}

					if (isLocalDirectory)
					{
						// Entries are named by their own file names, so only the remote parent is
						// kept.
						remoteTarget = GetParentPath(remoteTarget);
						CollectUploadEntries(pattern, localDir, remoteTarget);
					}
					else
					{
						AddUploadFile(targetPath, remoteTarget);
					}
				}
			}

			do
			{
				if (uploadQueue.Count == 0 || c.A())
				{
					break;
				}

				TransferTask task = (TransferTask)uploadQueue[0];

				try
				{
					// With an error stored, every remaining task is thrown into the catch and
					// removed in state 5, one per pass, so the queue empties.
					if (lox != null)
					{
						throw lox;
					}

					switch (C)
					{
						case 0:
							{
								expectedSize = task.d;
								transferredBytes = 0;
								C = 1;
							}
							break;
						case 1:
							{
								// A non-empty task.k marks a directory pair from
								// CollectUploadEntries; these carry no data and go straight to
								// state 5.
								if (task.k.Length > 0)
								{
									String header = "";

									if (task.c)
									{
										String[] modes = new String[] { directoryMode };
										c.dL(L, 0, task.i, "", task.S, modes);

										// With the default mode and a folder "sub" this sends
										// "D0700 0 sub" followed by ByteConstants.M.
										header = "D" + modes[0] + " 0 " + task.k + ByteConstants.M;
										yA(StringUtil.al(header));
									}
									else
									{
										header = "E" + ByteConstants.M;
										yA(StringUtil.al(header));

										c.Px(L, 0, task.i, "", task.S);
									}

									C = 5;
									break;
								}

								// Reads the local file's times into modifiedTime and accessTime
								// when preserveTimes is set.
								UpdateFileTimes(task.i, true);

								String[] fileModes = new String[] { fileMode };
								c.dL(L, 0, task.i, task.S, task.luy, fileModes);

								if (preserveTimes)
								{
									// For times 100 and 200 this sends "T100 0 200 0\n"; any reply
									// other than what StringUtil.Ha accepts is a protocol error
									// 1103.
									String times = "T" + modifiedTime + " 0 " + accessTime + " 0" + '\n';
									yA(StringUtil.al(times));

									String timesReply = ReadResponse(false);
									if (!StringUtil.Ha(timesReply))
									{
										throw new PgpException(1103, "SCP protocol error. " + timesReply + ".");
									}
								}

								// For example "C0600 12 a.txt" for a 12-byte file with the default
								// file mode.
								String fileHeader = "C" + fileModes[0] + " " + task.d + " " + task.S + ByteConstants.M;
								yA(StringUtil.al(fileHeader));

								String reply = ReadResponse(false);
								if (!StringUtil.Ha(reply))
								{
									throw new PgpException(1103, "SCP protocol error. " + reply + ".");
								}

								for (int n = 0; n < ackWindow / 20; n++)
								{
									c.@as();
								}

								c.dje(0);
								transferredBytes = 0;
								C = 4;
							}
							goto case 4;
						case 4:
							{
								if (!c.Bj())
								{
									String message = "Encountered error while waiting for packet: server disconnected.";
									throw new PgpException(1001, message);
								}
								try
								{
									// CheckResponse does not wait, so an error reply that arrives
									// mid-send stops the upload at the next chunk.
									CheckResponse();
								}
								catch (PgpException e)
								{
									throw new PgpException(e.D(), e.I());
								}

								if (!c.A())
								{
									byte[] buffer = new byte[1024];
									int count = 0;
									try
									{
										// Each pass sends at most 1024 bytes; the rest follows on
										// later passes.
										count = task.lux.uy(buffer, 0, buffer.Length);
									}
									catch (Exception readError)
									{
										throw new PgpException(readError);
									}
									// A negative count means the stream has ended. Before
									// expectedSize is reached this ends the task with an error;
									// otherwise (an empty file) the task is finished below.
									if (count < 0)
									{
										if (transferredBytes < expectedSize)
										{
											throw new PgpException(new System.IO.EndOfStreamException());
										}
										count = 0;
									}

									m(buffer, 0, count);
									c.dje(0);
									transferredBytes += count;

									// Every 256 KiB (262144 bytes) pending packets are processed so
									// that the responses keep moving during a long send.
									if (transferredBytes % 262144 == 0)
									{
										c.@as();
									}

									byte[] progressData = StringUtil.W(buffer, 0, count);
									// Sending 1024 of 4096 bytes gives 25; an empty file gives -1
									// instead of dividing by zero.
									int percent = expectedSize != 0 ? (int)((double)transferredBytes / (double)expectedSize * 100) : -1;
									c.k(L, 0, task.i, task.S, task.luy, transferredBytes, percent, progressData);

									// While bytes remain, the state stays 4 and the next pass or
									// call sends the next chunk.
									if (transferredBytes < expectedSize)
									{
										break;
									}

									// After the last chunk the zero byte is sent and a reply is
									// awaited before the task ends.
									c.Px(L, 0, task.i, task.S, task.luy);

									yA(AckByte);

									ReadResponse(false);

									C = 5;
								}
							}
							break;
					}
				}
				catch (Exception e)
				{
					lox = (e is PgpException) ? ((PgpException)e) : new PgpException(e);

					c.I(L, lox.D(), lox.I());
					C = 5;
				}
				if (C == 5)
				{
					// Only streams opened here, or a stream task for which c.av() held, are closed
					// when their task ends.
					if (task.luz)
					{
						try
						{
							task.lux.djr();
						}
						catch (System.IO.IOException)
						{
						}
					}

					uploadQueue.RemoveAt(0);

					// After the last task, Rd is called and c.@as is pumped until BE() holds.
					if (uploadQueue.Count == 0)
					{
						Rd();

						while (!BE())
						{
							c.@as();
						}
					}

					C = 0;
				}
			} while (i);

			bool synchronous = i;
			PgpException error = lox;

			if (BE())
			{
				X = 0;
				// Clearing the queue lets the next RunUpload call build a fresh one.
				uploadQueue = null;

				if (synchronous)
				{
					int code = (error != null ? error.D() : 0);
					String message = (error != null ? error.I() : "");
					c.di(L, code, message, targetPath, fileName, directory);
				}
				b();
			}
			if (!synchronous && error != null)
			{
				throw error;
			}

			return L;
		}

		// CollectUploadEntries()
		// Queues the matching files of a local directory, descending into subdirectories when recursive.
		private void CollectUploadEntries(String pattern, String localDir, String remoteDir)
		{
			// An empty directory part, as in a bare "*.txt", means the current directory.
			if (localDir.Equals(""))
			{
				localDir = ".";
			}

			FileHandle folder = null;
			try
			{
				folder = (new FileHandle(localDir)).Ge();
			}
			catch (System.IO.IOException e)
			{
				String message = "Cannot open LocalFile: " + PgpException.D(e);
				c.I(L, 303, message);
			}

			if (folder == null)
			{
				return;
			}

			String[] names = folder.GI();

			if (names == null)
			{
				return;
			}

			// Directory entries are queued only when recursive; otherwise they are skipped.
			for (int n = 0; n < names.Length; n++)
			{
				String name = names[n];
				String entryLocal = EnsureTrailingSeparator(localDir, PathSeparator) + name;
				String entryRemote = EnsureTrailingSeparator(remoteDir, '/') + name;

				try
				{
					FileHandle entry = new FileHandle(entryLocal);

					if (entry.Gt())
					{
						if (recursive)
						{
							// A D task is queued before the folder's contents and an E task after
							// them, so the remote side receives them properly nested.
							TransferTask task = new TransferTask();
							task.i = entryLocal;
							task.S = entryRemote;
							task.k = name;
							task.c = true;

							uploadQueue.Add(task);

							CollectUploadEntries(pattern, entryLocal, entryRemote);

							task = new TransferTask();
							task.i = entryLocal;
							task.S = entryRemote;
							task.k = name;
							task.c = false;

							uploadQueue.Add(task);
						}
					}
					else
					{
						// The last argument is true only when PathSeparator is not '/'.
						if (CaseInsensitiveHelper.D(name, pattern, !('/' == PathSeparator)))
						{
							AddUploadFile(entryLocal, entryRemote);
						}
					}
				}
				catch (PgpException e)
				{
					// Code 1001 ends the whole collection; other errors are passed to c.I and the
					// next entry is tried.
					if (e.D() == 1001)
					{
						throw e;
					}
					else
					{
						c.I(L, e.D(), e.I());
					}
				}
			}
		}

		// AddUploadFile()
		// Queues a single local file for upload.
		private void AddUploadFile(String localFile, String remoteFile)
		{
			FileHandle file = new FileHandle(localFile);

			// A file for which c() does not hold is passed to c.I with code 305 and not queued.
			if (!file.c())
			{
				c.I(L, 305, "Could not open file \"" + localFile + "\".");
			}
			else
			{
				ByteStream stream = null;
				try
				{
					stream = new FileReader(localFile);
				}
				catch (System.IO.IOException e)
				{
					String message = "Cannot open LocalFile: " + PgpException.D(e);
					c.I(L, 303, message);
				}

				if (stream == null)
				{
					return;
				}

				TransferTask task = new TransferTask();
				task.lux = stream;
				task.i = localFile;
				task.S = GetBaseName(remoteFile);
				task.luy = GetParentPath(remoteFile);
				// The size is taken from the file here, before any data is read.
				task.d = file.I();
				// The stream was opened here, so state 5 closes it when the task ends.
				task.luz = true;

				uploadQueue.Add(task);
			}
		}

		private void SendError(String message)
		{
			ByteBuffer buffer = new ByteBuffer();

			// The leading value 1 makes ReadResponse on the receiving side raise code 1104.
			buffer.k((byte)1); // Error
			buffer.l(message);
			buffer.q(ByteConstants.w);
			yA(buffer.b());
		}

		// ReadResponse()
		// Waits for the next response line of the remote side.
		private String ReadResponse(bool drain)
		{
			// Answers the first complete reply in receiveBuffer: a leading 0 gives an empty
			// string, leading 1 and 2 throw 1104 and 1103 with the text that follows, and any
			// other byte starts a text reply.
			String reply = "";

			// With drain set the loop makes exactly one pass, even when BE() already holds.
			while (!BE() || drain)
			{
				lock (d)
				{
					c.@as();

					if (receiveBuffer.O() > 0)
					{
						int end;

						if (receiveBuffer.vN(0) == 0)
						{
							receiveBuffer.N(0, 1);
							return reply;
						}

						if (receiveBuffer.vN(0) == 1 || receiveBuffer.vN(0) == 2)
						{
							end = receiveBuffer.vH(ByteConstants.w);
							// An error or text reply without its terminator yet is left in the
							// buffer until more data arrives.
							if (end > 0)
							{
								String message = StringUtil.aU(receiveBuffer.R(1, end));

								int code = (receiveBuffer.vN(0) == 1) ? 1104 : 1103;
								receiveBuffer.N(0, end + 1);

								throw new PgpException(code, message);
							}
						}
						else
						{
							end = receiveBuffer.vH(ByteConstants.w);
							if (end > 0)
							{
								reply = StringUtil.aU(receiveBuffer.R(0, end));
								receiveBuffer.N(0, end + 1);

								return reply;
							}
						}
					}
				}

				if (drain)
				{
					return reply;
				}

				// Without this check a disconnected session would keep the loop waiting.
				if (c != null && !c.Bj())
				{
					throw new PgpException(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}

			return reply;
		}

		// CheckResponse()
		// Handles a pending response without waiting.
		private void CheckResponse()
		{
			// Handles one reply the same way ReadResponse does, but never pumps c.@as or waits; an
			// incomplete reply is left in place and a text reply is dropped.
			int end;

			if (receiveBuffer.O() <= 0)
			{
				return;
			}

			if (receiveBuffer.vN(0) == 0)
			{
				receiveBuffer.N(0, 1);
				return;
			}

			if (receiveBuffer.vN(0) == 1 || receiveBuffer.vN(0) == 2)
			{
				end = receiveBuffer.vH(ByteConstants.w);
				if (end > 0)
				{
					String message = StringUtil.aU(receiveBuffer.R(1, end));
					int code = (receiveBuffer.vN(0) == 1) ? 1104 : 1103;

					receiveBuffer.N(0, end + 1);

					throw new PgpException(code, message);
				}
				return;
			}

			end = receiveBuffer.vH(ByteConstants.w);
			if (end > 0)
			{
				receiveBuffer.N(0, end + 1);
			}
		}

		// UpdateFileTimes()
		// Reads the times of a local file, or applies the received times to it.
		void UpdateFileTimes(String path, bool read)
		{
			// Reading takes both times from file.b() divided by 1000, or from the current UTC time
			// when the path is missing, and only when preserveTimes is set.
			if (read)
			{
				modifiedTime = accessTime = 0;

				if (preserveTimes)
				{
					if ((new FileHandle(path)).c())
					{
						FileHandle file = new FileHandle(path);
						modifiedTime = (int)(file.b() / 1000);
						accessTime = modifiedTime;
					}
					else
					{
						modifiedTime = (int)((new DateTimeValue()).GetUtcUnixMilliseconds() / 1000);
						accessTime = modifiedTime;
					}
				}
			}
			else
			{
				try
				{
					if (preserveTimes)
					{
						// The 1000L keeps the product in long: 3,000,000 seconds would give
						// 3,000,000,000, past Int32.MaxValue.
						long time = modifiedTime * 1000L;
						FileHandle file = new FileHandle(path);
						file.V(time);
					}
				}
				catch (Exception)
				{
					// A failure here is passed to c.I with code 1105 and does not stop the
					// transfer.
					c.I(L, 1105, "Failed to set the file time.(file:" + path + ")");
				}
			}
		}

		// HandleDataReceived()
		// Writes received file data, or buffers protocol responses.
		public override void HandleDataReceived(ByteBuffer3 packet)
		{
			byte[] data = packet.KN();

			// Body bytes go to the file only while a download is between its C header and its last
			// byte; everything else is buffered for ReadResponse.
			if (X == 1 && receivingData)
			{
				try
				{
					// Writing is capped at the remaining size: with expectedSize 10, 8 bytes in
					// and a 5-byte packet, 2 bytes are written and receivingData turns false.
					int count = (int)Math.Min(expectedSize - transferredBytes, data.Length);
					transferredBytes += count;

					lock (d)
					{
						if (outputStream != null)
						{
							outputStream.uu(data, 0, count);
						}
					}

					data = StringUtil.W(data, 0, count);
					int percent = expectedSize != 0 ? (int)((double)transferredBytes / (double)expectedSize * 100) : (-1);
					c.k(L, 1, localPath, currentFileName, remoteDir, transferredBytes, percent, data);

					if (transferredBytes >= expectedSize)
					{
						receivingData = false;
					}
				}
				catch (System.IO.IOException e)
				{
					String message = "Cannot write LocalFile: " + PgpException.D(e);
					c.I(L, 304, message);

					// The error is stored and receivingData cleared, so state 4 in RunDownload
					// moves the file to state 5.
					lox = new PgpException(304, message);
					receivingData = false;
				}
			}
			else
			{
				if (data.Length > 0)
				{
					receiveBuffer.q(data);
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		//// Private methods
		//////////////////////////////////////////////////////////////////////////////

		private String FormatUnixTime(int seconds)
		{
			// The 1000L multiplication avoids int overflow for large second counts.
			DateTimeValue time = new DateTimeValue(seconds * 1000L);
			String text = time.FormatUtc("MM/dd/yyyy HH:mm:ss");
			return text;
		}

		/// <summary>
		/// Joins root and each part with the separator and ends with one, e.g. "out", ["a","b"],
		/// '/' gives "out/a/b/".
		/// </summary>
		private static String BuildPath(String root, ObjectList parts, char separator)
		{
			root = EnsureTrailingSeparator(root, separator);

			for (int k = 0; k < parts.Count; k++)
			{
				root = root + (String)parts[k] + separator;
			}
			String result = root;
			return result;
		}

		/// <summary>
		/// A path ending in '/' or PathSeparator is returned as is; otherwise the given separator
		/// is appended, so "a/b" becomes "a/b/".
		/// </summary>
		private static String EnsureTrailingSeparator(String path, char separator)
		{
			if (StringUtil.Ha(path))
			{
				return "";
			}

			char last = path[path.Length - 1];
			if (last == PathSeparator || last == '/')
			{
				return path;
			}

			String result = path + separator;
			return result;
		}

		/// <summary>
		/// Paths already in double quotes, or with neither space nor backslash, stay unchanged; "my
		/// file" becomes "\"my file\"".
		/// </summary>
		private static String QuoteIfNeeded(String path)
		{
			if (StringUtil.Ha(path))
			{
				return path;
			}

			if (path[0] == '"' && path[path.Length - 1] == '"')
			{
				return path;
			}

			if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0)
			{
				return path;
			}

			String result = "\"" + path + "\"";
			return result;
		}

		private static bool IsValidEntryName(String name)
		{
			if (StringUtil.Ha(name) || name.Equals(".") || name.Equals(".."))
			{
				return false;
			}

			// Rejecting every separator keeps a received name to a single path component under the
			// local target.
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(PathSeparator) < 0;
		}

		private static bool HasWildcard(String path)
		{
			for (int n = 0; n < path.Length; n++)
			{
				char ch = path[n];
				// Any of '?', '*' or '<' counts as a wildcard.
				if (ch == '?' || ch == '*' || ch == '<')
				{
					return true;
				}
			}
			return false;
		}

		private static int LastSeparatorIndex(String path)
		{
			int lastBackslash = path.LastIndexOf('\\');
			int lastSlash = path.LastIndexOf('/');
			// The later of the two separators wins, so "a/b\c" gives 3.
			int result = lastBackslash > lastSlash ? lastBackslash : lastSlash;
			return result;
		}

		private static String GetParentPath(String path)
		{
			int index = LastSeparatorIndex(path);

			// Index 0, as in "/x", keeps the leading separator, and -1 gives an empty parent. A
			// separator right after a colon, as in "C:\x", passes index + 1 instead of index so
			// the separator stays.
			if (index == 0)
			{
				return StringUtil.Cg(path, 0, 1);
			}
			else if (index == -1)
			{
				return "";
			}
			else if (index > 1 && path[index - 1] == ':')
			{
				return StringUtil.Cg(path, 0, index + 1);
			}

			String result = StringUtil.Cg(path, 0, index);
			return result;
		}

		private static String GetBaseName(String path)
		{
			int index = LastSeparatorIndex(path);
			// With no separator the whole path is the base name.
			if (index == -1)
			{
				return path;
			}

			String result = StringUtil.Gb(path, index + 1);
			return result;
		}
	}

	sealed class CloneableCommand : CloneableBase
	{
		public String label = "";

		public ProtocolCommand owner = null;
		public int retryCount = 0;

		public CloneableCommand(String label, ProtocolCommand owner)
		{
			this.label = label;
			this.owner = owner;
		}
		public override Object Clone()
		{
			// The copy shares the same owner reference and starts with retryCount 0.
			CloneableCommand copy = new CloneableCommand(label, owner);
			Object result = copy;
			return result;
		}
	}

	/// <summary>
	/// Holds a string value with a boolean flag, with a getter and setter for each.
	/// </summary>
	sealed class PathSetting
	{
		private String value = "";
		private bool flag = false;

		public PathSetting()
		{
		}
		public PathSetting(String value, bool flag)
		{
			this.value = value;
			this.flag = flag;
		}
		public String GetValue()
		{
			String result = value;
			return result;
		}
		public void SetValue(String value)
		{
			this.value = value;
		}
		public bool GetFlag()
		{
			bool result = flag;
			return result;
		}
		public void SetFlag(bool flag)
		{
			this.flag = flag;
		}
	}
}
