/*
 * Runs an SCP transfer. m(bool) builds an "scp -f" (download) or "scp -t" (upload) command, and
 * KIU passes it to the session as "exec". GA handles a download by turning the source's T, D, E
 * and C lines into steps of the counter q, while KIV writes the incoming file bytes. GE handles an
 * upload by building a queue of TEr entries and sending each entry's headers and data. Both use
 * ReadResponse and CheckResponse to read replies that KIV buffers in inputBuffer, and both report
 * through lwl under lwk.
 */
using System;
using System.IO;

using evdefen.drivers.base1;
using dfs;

namespace dds230x
{
	internal sealed class TEv : TPE
	{
		public TEv(string name) : base(name)
		{
		}

		public void y(bool value)
		{
			recursive = value;
		}

		public void j(bool value)
		{
			tolerateWarnings = value;
		}

		public void Q(bool value)
		{
			preserveTimes = value;
		}

		/// <summary>
		/// GE divides this value by 20 to get its wait rounds after each file header. The default
		/// of 20 gives one round, 100 gives five, and anything below 20 gives none.
		/// </summary>
		public void C(int value)
		{
			waitTime = value;
		}

		public void k(string value)
		{
			dirPermissions = value;
		}

		public bool A()
		{
			bool value = recursive;
			return value;
		}

		public bool E()
		{
			bool value = tolerateWarnings;
			return value;
		}

		public bool d()
		{
			bool value = preserveTimes;
			return value;
		}

		public int b()
		{
			int value = waitTime;
			return value;
		}

		public string m()
		{
			string value = command;
			return value;
		}

		public string k()
		{
			string value = FormatTime(modifiedTime);
			return value;
		}

		public string Q()
		{
			string value = FormatTime(accessTime);
			return value;
		}

		public string W()
		{
			string value = remotePath;
			return value;
		}

		public string F()
		{
			string value = remoteFile;
			return value;
		}

		public string v()
		{
			string value = localFile;
			return value;
		}

		public string o()
		{
			string value = dirPermissions;
			return value;
		}

		public DQc r()
		{
			DQc value = downloadStream;
			return value;
		}

		public DQc Z()
		{
			DQc value = uploadStream;
			return value;
		}

		/// <summary>
		/// Example: a download with preserveTimes and recursive set, remotePath "dir" and
		/// remoteFile "a b", gives the options "-fpr " and the command: scp -fpr "dir/a b". Quote
		/// adds the quotes because the path contains a space.
		/// </summary>
		public void m(bool download)
		{
			string path = AppendSeparator(remotePath, '/') + remoteFile;
			string options = (download ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");
			// An upload from a local wildcard pattern or a local directory is sent to a directory.
			// In that case the path is replaced by its GetDirectory result with a trailing slash.
			bool single = download || uploadStream != null || !HasWildcards(localFile) && !new aki(localFile).Gm();

			if (!single)
			{
				path = AppendSeparator(GetDirectory(path), '/');
			}
			command = "scp " + options + Quote(path);
		}

		/// <summary>
		/// Resets the settings and per-transfer fields and gives inputBuffer and dirStack fresh
		/// instances. uploadQueue is left as it is.
		/// </summary>
		public override void KIw()
		{
			overwrite = false;
			recursive = false;
			tolerateWarnings = true;
			preserveTimes = false;
			this.createdFile = false;
			receiving = false;
			waitTime = 20;
			modifiedTime = 0;
			accessTime = 0;
			fileSize = -1;
			transferred = 0;
			command = "";
			remotePath = "";
			remoteFile = "";
			localFile = "";
			currentLocalFile = "";
			currentRemoteName = "";
			currentRemotePath = "";
			reply = "";
			filePermissions = "0600";
			dirPermissions = "0700";
			downloadStream = null;
			uploadStream = null;
			outputStream = null;
			inputBuffer = new aLZ();
			dirStack = new DQs();
		}

		/// <summary>
		/// Copies the settings and streams from source. The casts throw InvalidCastException unless
		/// source is a TEv. Progress fields, inputBuffer and dirStack keep their own values.
		/// </summary>
		public override void Nf(TPE source)
		{
			overwrite = ((TEv) source).overwrite;
			recursive = ((TEv) source).recursive;
			tolerateWarnings = ((TEv) source).tolerateWarnings;
			preserveTimes = ((TEv) source).preserveTimes;
			waitTime = ((TEv) source).waitTime;
			command = ((TEv) source).command;
			remotePath = ((TEv) source).remotePath;
			remoteFile = ((TEv) source).remoteFile;
			localFile = ((TEv) source).localFile;
			dirPermissions = ((TEv) source).dirPermissions;
			filePermissions = ((TEv) source).filePermissions;
			downloadStream = ((TEv) source).downloadStream;
			uploadStream = ((TEv) source).uploadStream;
			outputStream = ((TEv) source).outputStream;
		}

		/// <summary>
		/// Runs only when lwj is set. It resumes the transfer that F marks: 1 calls GA, 2 calls GE,
		/// and any other value does nothing.
		/// </summary>
		public override void KIB()
		{
			if (lwj)
			{
				if (base.F == 1)
				{
					GA();
				}
				else if (base.F == 2)
				{
					this.GE();
				}
			}
		}

		/// <summary>
		/// Sends the command that m(bool) last built, so m(bool) must run before this.
		/// </summary>
		public override void KIU(TEf session)
		{
			base.KIU(session);
			lwl.KIh("SCP command: " + this.m());
			session.m(this, "exec", this.m());
		}

		/// <summary>
		/// Receives from an scp source. The first call (F is 0) clears dirStack and sets F to 1.
		/// After that, q moves through these steps: 1 reads a line, 2 parses it, 3 opens the
		/// target, 4 takes data, 5 closes, and 0 resets to 1. The loop repeats while lwj is set and
		/// makes a single pass when it is clear.
		/// </summary>
		public string GA()
		{
			string remote = AppendSeparator(remotePath, '/') + remoteFile;
			// multiple is true for recursive or wildcard sources. It decides two things: whether
			// per-file problems are reported and skipped rather than thrown, and whether the
			// remote file name is added to the local path.
			bool multiple = recursive || HasWildcards(remote);

			if (base.F == 0)
			{
				dirStack.Clear();
				base.F = 1;
				lwm = null;
				if (lwj)
				{
					lwk = lwl.KII();
				}
				m(ack);
			}
			do
			{
				if (!((lwl == null || lwl.Nc()) && !Kj() && !lwl.l()))
				{
					break;
				}
				// An error that an earlier pass stored ends the transfer here, before any further
				// control lines are read.
				if (lwm != null)
				{
					Ko();
					while (!Kj())
					{
						lwl.NX();
					}
					break;
				}
				try
				{
					if (q == 1)
					{
						try
						{
							reply = ReadResponse(false);
						}
						catch (TkU ex)
						{
							// A 1104 warning is passed over only when tolerateWarnings is set and
							// the transfer is multiple. Then it is reported and reply keeps the
							// value the q 0 reset gave it.
							if (!(tolerateWarnings && multiple && ex.r() == 1104))
							{
								throw new TkU(ex.r(), ex.m());
							}
							if (lwl != null)
							{
								lwl.u(lwk, ex.r(), ex.m());
							}
						}
						// When xp(reply) is false, the line moves on to parsing at q 2. Otherwise,
						// if Kj() is true, one more ReadResponse(true) pass runs under the same
						// warning rule.
						if (!aLo.xp(reply))
						{
							if (Kj())
							{
								try
								{
									ReadResponse(true);
								}
								catch (TkU ex)
								{
									if (tolerateWarnings && multiple && ex.r() == 1104)
									{
										lwl.u(lwk, ex.r(), ex.m());
									}
									else
									{
										throw new TkU(ex.r(), ex.m());
									}
								}
							}
							else
							{
								q = 2;
							}
						}
					}
					if (q == 2)
					{
						if (reply.StartsWith("T", StringComparison.Ordinal))
						{
							// A field counts as filled only once it is nonzero, so a parsed 0 does
							// not use up a slot. Example: tokens 100, 0, 200, 0 give modifiedTime
							// 100 and accessTime 200, and the last 0 ends the scan. Tokens that do
							// not parse, or that overflow int, are skipped.
							akf tokens = new akf(aLo.CI(reply, 1), " ", false);
							modifiedTime = 0;
							accessTime = 0;
							while (tokens.l())
							{
								string token = tokens.m();
								if (token.Trim().Length != 0)
								{
									try
									{
										if (modifiedTime == 0)
										{
											modifiedTime = int.Parse(token);
										}
										else if (accessTime == 0)
										{
											accessTime = int.Parse(token);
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
							}
							m(ack);
							q = 0;
						}
						else if (reply.StartsWith("E", StringComparison.Ordinal))
						{
							// An E line closes the current directory. The end is reported for
							// paths built from dirStack before its last entry is removed.
							currentRemotePath = BuildPath(GetDirectory(remote), dirStack, '/');
							currentLocalFile = BuildPath(localFile, dirStack, separator);
							lwl.hD(lwk, 1, currentLocalFile, "", currentRemotePath);
							dirStack.RemoveAt(dirStack.Count - 1);
							m(ack);
							q = 0;
						}
						else
						{
							// D and C lines have the SCP form: type letter and mode, then size,
							// then name. The parse splits the line at its first two spaces and
							// reads the size in base 10.
							string line = reply.Trim();
							int pos = line.IndexOf(' ');
							string mode = aLo.UC(line, 1, pos);
							line = aLo.CI(line, pos + 1);
							pos = line.IndexOf(' ');
							long size = aLo.CD(aLo.UC(line, 0, pos), 10);
							string name = aLo.CI(line, pos + 1);
							// A name that is empty, is "..", or contains either separator is
							// refused with 1103. This keeps each name a single path part under the
							// local target.
							if ((reply.StartsWith("D", StringComparison.Ordinal) || reply.StartsWith("C", StringComparison.Ordinal)) && !IsPlainName(name))
							{
								throw new TkU(1103, "SCP protocol error. Invalid file name: " + name);
							}
							if (reply.StartsWith("D", StringComparison.Ordinal))
							{
								// Pushing the name makes later files and directories nest under
								// it. The directory's mode is kept in dirPermissions.
								dirStack.Add(name);
								currentRemotePath = BuildPath(GetDirectory(remote), dirStack, '/');
								currentLocalFile = BuildPath(localFile, dirStack, separator);
								dirPermissions = mode;
								lwl.KD(lwk, 1, currentLocalFile, "", currentRemotePath, new string[] { mode });
								new aki(currentLocalFile).Gv();
								m(ack);
								q = 0;
							}
							else if (reply.StartsWith("C", StringComparison.Ordinal))
							{
								currentRemotePath = BuildPath(GetDirectory(remote), dirStack, '/');
								currentRemoteName = name;
								bool targetIsDirectory = false;
								// A single-file download writes to localFile itself unless Gm() is
								// true for it. In that case, and for multiple transfers, the
								// remote name is added to the path built from dirStack.
								if (!multiple)
								{
									currentLocalFile = localFile;
									targetIsDirectory = new aki(currentLocalFile).Gm();
								}
								if (multiple || targetIsDirectory)
								{
									currentLocalFile = BuildPath(localFile, dirStack, separator) + currentRemoteName;
								}
								lwl.KD(lwk, 1, currentLocalFile, currentRemoteName, currentRemotePath, new string[] { mode });
								fileSize = size;
								filePermissions = mode;
								if (!lwl.l())
								{
									q = 3;
								}
							}
							else
							{
								throw new TkU(1103, "SCP protocol error. " + aLo.CI(reply, 1));
							}
						}
					}
					if (q == 3)
					{
						// A downloadStream set by the caller receives every file. Only without one
						// is a local file opened, and createdFile records that.
						outputStream = downloadStream;
						if (outputStream == null)
						{
							aki target = new aki(currentLocalFile);
							// If the target exists and overwrite is off, a single file throws
							// 1102. A multiple transfer instead reports 1102, sends an error line
							// back to the source and skips to the next line.
							if (!overwrite && target.m())
							{
								string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
								if (multiple)
								{
									lwl.u(lwk, 1102, message);
								}
								else
								{
									throw new TkU(1102, message);
								}
								SendError(message);
								q = 0;
							}
							else
							{
								try
								{
									outputStream = new aUL(currentLocalFile, !overwrite);
									createdFile = true;
								}
								catch (IOException ex)
								{
									string message = "Cannot create file: " + TkU.C(ex);
									if (multiple)
									{
										lwl.u(lwk, 306, message);
									}
									else
									{
										throw new TkU(306, message);
									}
									SendError(message);
									q = 0;
								}
							}
						}
						if (q == 3)
						{
							// Setting receiving makes KIV write file bytes instead of buffering
							// replies. The ack byte tells the source to start the data.
							receiving = true;
							m(ack);
							q = 4;
						}
					}
					if (q == 4)
					{
						lwl.NX();
						if (!lwl.Nc())
						{
							throw new TkU(1001, "Encountered error while waiting for packet: server disconnected.");
						}
						// Waits until KIV clears receiving after fileSize bytes, or until a write
						// error is stored in lwm. Then it acks and reports the end of the file.
						if (!receiving || lwm != null)
						{
							m(ack);
							lwl.hD(lwk, 1, currentLocalFile, currentRemoteName, currentRemotePath);
							q = 5;
						}
					}
					// Per-file reset. q goes back to 1 so the next pass reads a new control line.
					if (q == 0)
					{
						createdFile = false;
						receiving = false;
						fileSize = -1L;
						transferred = 0L;
						currentLocalFile = "";
						currentRemoteName = "";
						currentRemotePath = "";
						reply = "";
						q = 1;
					}
				}
				catch (Exception ex)
				{
					if (ex is TkU)
					{
						lwm = (TkU) ex;
					}
					else
					{
						lwm = new TkU(ex);
					}
					lwl.u(lwk, lwm.r(), lwm.m());
					q = 5;
				}
				if (q == 5)
				{
					// KIV takes the same base.u lock while it writes, so the stream cannot be
					// closed in the middle of a write. az is called on every output stream, but aa
					// only on a file opened here.
					lock (base.u)
					{
						if (outputStream != null)
						{
							try
							{
								outputStream.az();
							}
							catch (IOException)
							{
							}
							if (createdFile)
							{
								try
								{
									outputStream.aa();
								}
								catch (IOException)
								{
								}
							}
							outputStream = null;
						}
					}
					// Does something only when preserveTimes is set. It uses modifiedTime from the
					// last T line.
					ApplyFileTime(currentLocalFile, false);
					q = 0;
				}
			}
			while (lwj);

			bool nonBlocking = lwj;
			TkU error = lwm;
			// Runs once Kj() is false. A caller's downloadStream gets aa only when lwl.NV() is
			// true, F returns to 0, and lwl.Ke receives the result when lwj is set. Errors are
			// thrown only when lwj is clear.
			if (!Kj())
			{
				if (downloadStream != null && lwl != null && lwl.NV())
				{
					try
					{
						downloadStream.aa();
					}
					catch (IOException)
					{
					}
				}
				base.F = 0;
				if (nonBlocking)
				{
					lwl.Ke(lwk, (error != null) ? error.r() : 0, (error != null) ? error.m() : "", localFile, remoteFile, remotePath);
				}
				i();
			}
			if (!nonBlocking && error != null)
			{
				throw error;
			}
			return lwk;
		}

		/// <summary>
		/// Sends to an scp sink. The first call builds uploadQueue, and later calls continue with
		/// it. Each pass works on the head entry: q 0 sets sizes, 1 sends headers, 4 sends one
		/// block, and 5 closes and removes the entry.
		/// </summary>
		public string GE()
		{
			if (uploadQueue == null)
			{
				string remote = AppendSeparator(remotePath, '/') + remoteFile;
				bool isDirectory = false;
				base.F = 2;
				lwm = null;
				if (lwj)
				{
					lwk = lwl.KII();
				}
				uploadQueue = new DQs();
				// The size comes from aG() when that succeeds. The remote path is split into a
				// name and a directory. The stream is closed at the end only when lwl.NV() is
				// true.
				if (uploadStream != null)
				{
					TEr entry = new TEr();
					entry.L = uploadStream;
					try
					{
						entry.M = uploadStream.aG();
					}
					catch (IOException)
					{
					}
					ApplyFileTime("", true);
					entry.h = "";
					entry.X = GetFileName(remote);
					entry.U = GetDirectory(remote);
					entry.mdd = lwl.NV();
					uploadQueue.Add(entry);
				}
				else
				{
					string directory = "";
					string pattern = "*";
					// With a wildcard in localFile, the directory and pattern are taken from it. A
					// plain directory uses the pattern *. In both cases the remote target is cut
					// back to its directory.
					if (HasWildcards(localFile))
					{
						isDirectory = true;
						directory = GetDirectory(localFile);
						pattern = GetFileName(localFile);
					}
					else
					{
						aki local = new aki(localFile);
						if (local.Gm())
						{
							isDirectory = true;
							directory = localFile;
						}
					}
					if (isDirectory)
					{
						remote = GetDirectory(remote);
						QueueDirectory(pattern, directory, remote);
					}
					else
					{
						QueueFile(localFile, remote);
					}
				}
			}
			do
			{
				if (!(uploadQueue.Count != 0 && !lwl.l()))
				{
					break;
				}
				TEr current = (TEr) uploadQueue[0];
				try
				{
					// A stored error is rethrown into the catch below. Each remaining entry is
					// therefore reported with that error and removed in turn.
					if (lwm != null)
					{
						throw lwm;
					}
					if (q == 0)
					{
						fileSize = current.M;
						transferred = 0L;
						q = 1;
					}
					else if (q == 1)
					{
						// An entry with a name in s marks a directory. If D is true, a D line is
						// sent with dirPermissions and size 0; if D is false, an E line closes the
						// directory.
						if (current.s.Length > 0)
						{
							string line = "";
							if (current.D)
							{
								string[] modes = new string[] { dirPermissions };
								lwl.KD(lwk, 0, current.h, "", current.X, modes);
								line = string.Concat(new string[] { "D", modes[0], " 0 ", current.s, hXE.o });
								m(aLo.rB(line));
							}
							else
							{
								line = "E" + hXE.o;
								m(aLo.rB(line));
								lwl.hD(lwk, 0, current.h, "", current.X);
							}
							q = 5;
						}
						else
						{
							ApplyFileTime(current.h, true);
							string[] modes = new string[] { filePermissions };
							lwl.KD(lwk, 0, current.h, current.X, current.U, modes);
							// With preserveTimes, a T line is sent first, carrying modifiedTime
							// and accessTime with zero microseconds. Then the C line with mode,
							// size and remote name is sent. A reply to either line for which xp is
							// false throws 1103.
							if (preserveTimes)
							{
								string times = string.Concat(new object[] { "T", modifiedTime, " 0 ", accessTime, " 0", '\n' });
								m(aLo.rB(times));
								string timesReply = ReadResponse(false);
								if (!aLo.xp(timesReply))
								{
									throw new TkU(1103, "SCP protocol error. " + timesReply + ".");
								}
							}
							string header = string.Concat(new object[] { "C", modes[0], " ", current.M, " ", current.X, hXE.o });
							m(aLo.rB(header));
							string headerReply = ReadResponse(false);
							if (!aLo.xp(headerReply))
							{
								throw new TkU(1103, "SCP protocol error. " + headerReply + ".");
							}
							int i = 0;
							// Integer division: a waitTime of 59 gives 2 rounds.
							while (i < waitTime / 20)
							{
								lwl.NX();
								i++;
							}
							lwl.TY(0);
							transferred = 0L;
							q = 4;
						}
					}
					if (q == 4)
					{
						if (!lwl.Nc())
						{
							string message = "Encountered error while waiting for packet: server disconnected.";
							throw new TkU(1001, message);
						}
						try
						{
							// Before each block, CheckResponse takes any reply already buffered
							// and throws if it is an error line. It does not wait.
							CheckResponse();
						}
						catch (TkU ex)
						{
							throw new TkU(ex.r(), ex.m());
						}
						if (!lwl.l())
						{
							// Each pass sends at most 1024 bytes, so a file of 10240 bytes takes
							// ten data passes.
							byte[] buffer = new byte[1024];
							int count = 0;
							try
							{
								count = current.L.RY(buffer, 0, buffer.Length);
							}
							catch (Exception readError)
							{
								// A failed read ends the entry with an error.
								throw new TkU(readError);
							}
							// The end of the stream before fileSize is reached ends the entry with an error; an
							// empty file is finished below.
							if (count < 0)
							{
								if (transferred < fileSize)
								{
									throw new TkU(new System.IO.EndOfStreamException());
								}
								count = 0;
							}
							if (count >= 0)
							{
								o(buffer, 0, count);
								lwl.TY(0);
								transferred += count;
								// Pumps pending packets on each exact multiple of 256 KiB
								// (262144) sent; a count that never lands on a multiple skips it.
								if (transferred % 262144L == 0L)
								{
									lwl.NX();
								}
								byte[] data = aLo.o(buffer, 0, count);
								// The percentage is -1 for a zero-size file. Example: 3072 of
								// 10240 bytes gives 30.
								int percent = (fileSize != 0L) ? (int) ((double) transferred / (double) fileSize * 100.0) : -1;
								lwl.u(lwk, 0, current.h, current.X, current.U, transferred, percent, data);
								// After the final block, the ack byte ends the file and the sink's
								// reply is read before the entry is dropped.
								if (transferred >= fileSize)
								{
									lwl.hD(lwk, 0, current.h, current.X, current.U);
									m(ack);
									ReadResponse(false);
									q = 5;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (ex is TkU)
					{
						lwm = (TkU) ex;
					}
					else
					{
						lwm = new TkU(ex);
					}
					lwl.u(lwk, lwm.r(), lwm.m());
					q = 5;
				}
				if (q == 5)
				{
					// Streams the entry owns (mdd) are closed. After the last entry, Ko() is
					// called and the loop waits for Kj().
					if (current.mdd)
					{
						try
						{
							current.L.aa();
						}
						catch (IOException)
						{
						}
					}
					uploadQueue.RemoveAt(0);
					if (uploadQueue.Count == 0)
					{
						Ko();
						while (!Kj())
						{
							lwl.NX();
						}
					}
					q = 0;
				}
			}
			while (lwj);

			bool nonBlocking = lwj;
			TkU error = lwm;
			// uploadQueue is set back to null only here, so the next GE call starts with a new
			// queue. lwl.KO receives the result when lwj is set.
			if (!Kj())
			{
				base.F = 0;
				uploadQueue = null;
				if (nonBlocking)
				{
					lwl.KO(lwk, (error != null) ? error.r() : 0, (error != null) ? error.m() : "", localFile, remoteFile, remotePath);
				}
				i();
			}
			if (!nonBlocking && error != null)
			{
				throw error;
			}
			return lwk;
		}

		/// <summary>
		/// Adds one directory level to uploadQueue. Files that match pattern go through QueueFile.
		/// With recursive set, each subdirectory's contents are placed between a D-true entry and a
		/// D-false entry; without it, subdirectories are left out.
		/// </summary>
		private void QueueDirectory(string pattern, string directory, string remote)
		{
			if (directory.Equals(""))
			{
				// An empty directory, as in a bare pattern like *.txt, means the current
				// directory.
				directory = ".";
			}
			aki folder = null;
			try
			{
				folder = new aki(directory).Gd();
			}
			catch (IOException ex)
			{
				// A directory that cannot be opened is reported as 303 and skipped; queuing
				// continues elsewhere.
				string text = "Cannot open LocalFile: " + TkU.C(ex);
				lwl.u(lwk, 303, text);
				return;
			}
			string[] names = folder.Go();
			if (names == null)
			{
				return;
			}
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				string localPath = AppendSeparator(directory, separator) + name;
				string remoteName = AppendSeparator(remote, '/') + name;
				try
				{
					aki item = new aki(localPath);
					if (item.Gm())
					{
						if (recursive)
						{
							TEr entry = new TEr();
							entry.h = localPath;
							entry.X = remoteName;
							entry.s = name;
							entry.D = true;
							uploadQueue.Add(entry);
							QueueDirectory(pattern, localPath, remoteName);
							entry = new TEr();
							entry.h = localPath;
							entry.X = remoteName;
							entry.s = name;
							entry.D = false;
							uploadQueue.Add(entry);
						}
					}
					else if (akD.m(name, pattern, separator != '/'))
					{
						QueueFile(localPath, remoteName);
					}
				}
				catch (TkU ex)
				{
					// 1001 stops the whole queuing. Other errors are reported, and the loop moves
					// on to the next name.
					if (ex.r() == 1001)
					{
						throw ex;
					}
					lwl.u(lwk, ex.r(), ex.m());
				}
			}
		}

		/// <summary>
		/// Queues one file with a stream that the entry owns (mdd) and a size taken from Q(). If
		/// file.m() is false it reports 305, and if the open fails it reports 303; in both cases
		/// nothing is queued.
		/// </summary>
		private void QueueFile(string path, string remote)
		{
			aki file = new aki(path);
			if (!file.m())
			{
				lwl.u(lwk, 305, "Could not open file \"" + path + "\".");
				return;
			}
			DQc stream = null;
			try
			{
				stream = new akZ(path);
			}
			catch (IOException ex)
			{
				string text = "Cannot open LocalFile: " + TkU.C(ex);
				lwl.u(lwk, 303, text);
				return;
			}
			TEr entry = new TEr();
			entry.L = stream;
			entry.h = path;
			entry.X = GetFileName(remote);
			entry.U = GetDirectory(remote);
			entry.M = file.Q();
			entry.mdd = true;
			uploadQueue.Add(entry);
		}

		/// <summary>
		/// Byte 1 marks an SCP warning, so the source can go on to its next file.
		/// </summary>
		private void SendError(string message)
		{
			aLZ buffer = new aLZ();
			buffer.KBL(1);
			buffer.KBU(message);
			buffer.KBV(hXE.U);
			m(buffer.p());
		}

		/// <summary>
		/// Reads under the base.u lock. A leading 0 byte is consumed and returns the empty text. A
		/// leading 1 or 2 with a hXE.U terminator throws 1104 or 1103 with the message text. Any
		/// other complete line is returned. The method waits until Kj() is true and throws 1001 on
		/// disconnect; once makes a single pass.
		/// </summary>
		private string ReadResponse(bool once)
		{
			string text = "";
			while (!Kj() || once)
			{
				lock (base.u)
				{
					lwl.NX();
					if (inputBuffer.x() > 0)
					{
						if (inputBuffer.KBT(0) == 0)
						{
							inputBuffer.x(0, 1);
							return text;
						}
						if (inputBuffer.KBT(0) == 1 || inputBuffer.KBT(0) == 2)
						{
							int end = inputBuffer.KBO(hXE.U);
							if (end > 0)
							{
								string message = aLo.rU(inputBuffer.C(1, end));
								int code = (inputBuffer.KBT(0) == 1) ? 1104 : 1103;
								inputBuffer.x(0, end + 1);
								throw new TkU(code, message);
							}
						}
						else
						{
							int end = inputBuffer.KBO(hXE.U);
							if (end > 0)
							{
								text = aLo.rU(inputBuffer.C(0, end));
								inputBuffer.x(0, end + 1);
								return text;
							}
						}
					}
				}
				if (once)
				{
					return text;
				}
				if (lwl != null && !lwl.Nc())
				{
					throw new TkU(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}
			return text;
		}

		/// <summary>
		/// Handles the same reply forms as ReadResponse but only looks at what is already buffered.
		/// A text line is dropped, and an incomplete line is left for a later call.
		/// </summary>
		private void CheckResponse()
		{
			if (inputBuffer.x() <= 0)
			{
				return;
			}
			int end = -1;
			if (inputBuffer.KBT(0) == 0)
			{
				inputBuffer.x(0, 1);
				return;
			}
			if (inputBuffer.KBT(0) == 1 || inputBuffer.KBT(0) == 2)
			{
				end = inputBuffer.KBO(hXE.U);
				if (end > 0)
				{
					string text = aLo.rU(inputBuffer.C(1, end));
					int code = (inputBuffer.KBT(0) == 1) ? 1104 : 1103;
					inputBuffer.x(0, end + 1);
					throw new TkU(code, text);
				}
			}
			else
			{
				end = inputBuffer.KBO(hXE.U);
				if (end > 0)
				{
					inputBuffer.x(0, end + 1);
				}
			}
		}

		private void ApplyFileTime(string path, bool read)
		{
			// For an upload, both times are 0 unless preserveTimes is set. Then they are the aki
			// W() value divided by 1000 for an existing file, or the DQE j() value divided by 1000
			// otherwise.
			if (read)
			{
				modifiedTime = (accessTime = 0);
				if (preserveTimes)
				{
					if (new aki(path).m())
					{
						aki file = new aki(path);
						modifiedTime = (int) (file.W() / 1000L);
						accessTime = modifiedTime;
					}
					else
					{
						modifiedTime = (int) (new DQE().j() / 1000L);
						accessTime = modifiedTime;
					}
				}
			}
			else
			{
				try
				{
					// Failures are reported as 1105 and do not stop the transfer.
					if (preserveTimes)
					{
						long time = modifiedTime * 1000L;
						new aki(path).m(time);
					}
				}
				catch (Exception)
				{
					lwl.u(lwk, 1105, "Failed to set the file time.(file:" + path + ")");
				}
			}
		}

		public override void KIV(DjX packet)
		{
			// While downloading with receiving set, at most fileSize minus transferred bytes are
			// written. Example: with fileSize 1500, 1024 bytes already in and a 600-byte packet,
			// 476 bytes are written, receiving is cleared and the other 124 bytes are not kept.
			// All other data goes to inputBuffer.
			byte[] data = packet.FF();
			if (base.F == 1 && receiving)
			{
				try
				{
					int count = (int) Math.Min(fileSize - transferred, (long) data.Length);
					transferred += count;
					lock (base.u)
					{
						if (outputStream != null)
						{
							outputStream.RT(data, 0, count);
						}
					}
					data = aLo.o(data, 0, count);
					int percent = (fileSize != 0L) ? (int) ((double) transferred / (double) fileSize * 100.0) : -1;
					lwl.u(lwk, 1, currentLocalFile, currentRemoteName, currentRemotePath, transferred, percent, data);
					if (transferred >= fileSize)
					{
						receiving = false;
					}
				}
				catch (IOException ex)
				{
					string text = "Cannot write LocalFile: " + TkU.C(ex);
					lwl.u(lwk, 304, text);
					// Storing the error makes step 4 of GA stop waiting and close the file.
					lwm = new TkU(304, text);
					receiving = false;
				}
			}
			else
			{
				if (data.Length > 0)
				{
					inputBuffer.KBV(data);
				}
			}
		}

		private string FormatTime(int seconds)
		{
			// Multiplying in long keeps large second counts from overflowing int.
			string text = new DQE((long) seconds * 1000L).GJ("MM/dd/yyyy HH:mm:ss");
			return text;
		}

		/// <summary>
		/// Each part is followed by sep, so the result ends in a separator and a file name can be
		/// appended directly.
		/// </summary>
		private static string BuildPath(string root, DQs parts, char sep)
		{
			root = AppendSeparator(root, sep);
			for (int i = 0; i < parts.Count; i++)
			{
				root = root + (string) parts[i] + sep.ToString();
			}
			return root;
		}

		private static string AppendSeparator(string path, char sep)
		{
			string result;
			if (aLo.xp(path))
			{
				result = "";
			}
			else
			{
				char last = path[path.Length - 1];
				// A path that already ends in either style of separator is kept as it is, so no
				// second separator is added.
				if (last == separator || last == '/')
				{
					result = path;
				}
				else
				{
					result = path + sep;
				}
			}
			return result;
		}

		/// <summary>
		/// Example: a b becomes "a b". Text that already starts and ends with a quote, or has no
		/// spaces or backslashes, is kept unchanged.
		/// </summary>
		private static string Quote(string text)
		{
			string result;
			if (aLo.xp(text))
			{
				result = text;
			}
			else if (text[0] == '"' && text[text.Length - 1] == '"')
			{
				result = text;
			}
			else if (text.IndexOf(' ') < 0 && text.IndexOf('\\') < 0)
			{
				result = text;
			}
			else
			{
				result = "\"" + text + "\"";
			}
			return result;
		}

		private static bool IsPlainName(string name)
		{
			return !aLo.xp(name) && !name.Equals("..") && name.IndexOf('/') < 0 && name.IndexOf(separator) < 0;
		}

		private static bool HasWildcards(string path)
		{
			bool result = false;
			for (int i = 0; i < path.Length; i++)
			{
				// ?, * and < all count as wildcard characters.
				if (path[i] == '?' || path[i] == '*' || path[i] == '<')
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Both separator styles are checked, whatever the local one is. The result is -1 when
		/// neither is present.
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

		private static string GetDirectory(string path)
		{
			int index = TEv.LastSeparatorIndex(path);
			string result;
			// The cases differ only in the end index passed to UC. It is 1 for a leading
			// separator, index + 1 when a colon sits before a separator at index 2 or later, and
			// index otherwise. No separator gives an empty result.
			if (index == 0)
			{
				result = aLo.UC(path, 0, 1);
			}
			else if (index == -1)
			{
				result = "";
			}
			else if (index > 1 && path[index - 1] == ':')
			{
				result = aLo.UC(path, 0, index + 1);
			}
			else
			{
				result = aLo.UC(path, 0, index);
			}
			return result;
		}

		private static string GetFileName(string path)
		{
			int index = TEv.LastSeparatorIndex(path);
			string result;
			if (index == -1)
			{
				result = path;
			}
			else
			{
				result = aLo.CI(path, index + 1);
			}
			return result;
		}

		/// <summary>
		/// A single zero byte, the positive reply in the SCP protocol.
		/// </summary>
		private static byte[] ack = new byte[1];

		/// <summary>
		/// Read once for the whole process. Local paths use it, while remote paths always use '/'.
		/// </summary>
		private static char separator = aki.GZ();

		private bool overwrite = false;

		private bool recursive = false;

		private bool tolerateWarnings = true;

		private bool preserveTimes = false;

		/// <summary>
		/// Set only when GA opens the output file itself; step 5 calls aa only in that case.
		/// </summary>
		private bool createdFile = false;

		private bool receiving = false;

		private int waitTime = 20;

		private int modifiedTime = 0;

		private int accessTime = 0;

		/// <summary>
		/// -1 until a C line or an upload entry sets a size, and again after each per-file reset.
		/// </summary>
		private long fileSize = -1L;

		private long transferred = 0L;

		private string command = "";

		private string remotePath = "";

		private string remoteFile = "";

		private string localFile = "";

		private string filePermissions = "0600";

		private string dirPermissions = "0700";

		private string currentLocalFile = "";

		private string currentRemoteName = "";

		private string currentRemotePath = "";

		private string reply = "";

		private DQc downloadStream = null;

		private DQc uploadStream = null;

		private DQc outputStream = null;

		private aLZ inputBuffer = new aLZ();

		private DQs dirStack = new DQs();

		/// <summary>
		/// null between uploads. GE builds the queue on its first call.
		/// </summary>
		private DQs uploadQueue = null;
	}
}
