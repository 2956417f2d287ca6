/*
 * Runs one client's FTP control conversation. Each received line goes through ProcessCommand,
 * which enforces login and in-transfer ordering, dispatches on the command word and writes
 * numbered replies through SendReplyLines. PASV, EPSV, PORT or EPRT build a data connection in
 * OpenDataConnection. RETR, STOR, APPE, STOU and the listing commands then use it after
 * WaitForDataConnection. File operations share one pattern: a server hook is called with true,
 * local filesystem work runs only when the user has a root path, and the same hook is called again
 * with false, with results and errors passed back through one-element arrays. A transfer handed
 * off to the data connection stays open until FinishTransfer sends the final reply and clears
 * transferFilePath.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Collections.Generic;

namespace App.Session
{
	/// <summary>
	/// The fields below hold the per-connection state shared by the command handlers, the transfer
	/// helpers, the data-connection callbacks and FinishTransfer.
	/// </summary>
	internal sealed class FtpSession:
		FtpConnectionBase
	{
		/// <summary>
		/// Appended to every reply, and also used as the line break inside the multi-line FEAT and
		/// HELP texts and inside generated directory listings.
		/// </summary>
		public string NewLine = "\r\n";

		/// <summary>
		/// Replaced by each PASV, EPSV, PORT or EPRT. REST, transfers and listings all work on
		/// whichever connection was created last.
		/// </summary>
		DataConnection dataConnection = null;
		FtpUser currentUser = null;
		FtpServerHost server = null;
		System.Net.Sockets.Socket controlSocket = null;
		/// <summary>
		/// Set by USER, which uses "anonymous" when no argument is given, and read by the following
		/// PASS; it starts empty.
		/// </summary>
		string userName = "";
		int connectTimeout = 0;
		bool compressionEnabled = false;
		int compressionLevel = 7;
		bool tlsStarted = false;
		/// <summary>
		/// Becomes true only after a successful PASS. Until then ProcessCommand answers 530 to
		/// every command outside its short pre-login list.
		/// </summary>
		bool loggedIn = false;
		string sessionId = "";
		string currentDirectory = "/";
		string lastFilePath = "";
		string localAddress = "";
		int listenPort = 0;
		int statusCode = 0;
		bool enabled = true;
		/// <summary>
		/// Command word of the latest line received. FinishTransfer and UploadFile compare it with
		/// APPE and STOU when they call the server upload hooks.
		/// </summary>
		string lastCommand = "";
		int transferType = 2;
		/// <summary>
		/// Non-null while a transfer handed to the data connection is running. It is set when
		/// DownloadFile or UploadFile returns 2 and cleared at the end of FinishTransfer. While it
		/// is set, ProcessCommand rejects every command except ABOR with 503.
		/// </summary>
		string transferFilePath = null;
		/// <summary>
		/// Local file behind the running transfer; FinishTransfer passes it to the server's
		/// end-of-transfer hooks.
		/// </summary>
		string transferLocalPath = null;
		bool allowUnencryptedData = true;
		bool reuseSslSession = true;
		bool requireReuseSslSession = false;
		/// <summary>
		/// 1048576 bytes is 1 MiB and 256 * 1024 is 256 KiB. OpenDataConnection hands both values
		/// to each new data connection, through YM and Yu.
		/// </summary>
		int bufferSize = 1048576;
		int blockSize = 256 * 1024;
		long lastActivityTime = 0;
		/// <summary>
		/// Both stream fields are reset to null before each transfer is prepared and again right
		/// after the stream is handed to the data connection.
		/// </summary>
		TransferStream downloadStream = null;
		TransferStream uploadStream = null;
		/// <summary>
		/// Recreated before each listing hook call in ListDirectory; when it holds entries they are
		/// formatted into the listing text and the field goes back to null.
		/// </summary>
		FileListing fileListing = null;
		/// <summary>
		/// When non-empty, DownloadFile serves these bytes in place of any local file. SetFileData
		/// replaces them.
		/// </summary>
		byte[] fileData = SocketSessionBase.u;

		/// <summary>
		/// Used by Clone. Server, control socket and user all stay null on an instance made this
		/// way.
		/// </summary>
		public FtpSession():
			base(null, null, null, null)
		{
		}

		/// <summary>
		/// Keeps the host and socket in this class as well as in the base, because reply logging,
		/// the file-operation hooks and IsPeerAddress read them from these fields.
		/// </summary>
		public FtpSession(FtpServerHost host, System.Net.Sockets.Socket socket, object state, string name):
			base(host, socket, state, name)
		{
			this.server = host;
			this.controlSocket = socket;
		}

		public string GetSessionId()
		{
			return sessionId;
		}
		/// <summary>
		/// Empty when no user is set. An empty root makes every file operation skip local
		/// filesystem work and rely on the server hooks alone.
		/// </summary>
		public string GetUserRootPath()
		{
			return currentUser == null ? "" : currentUser.Q();
		}
		/// <summary>
		/// Falls back to "/" when no user is set or when the user's n() is empty.
		/// </summary>
		public string GetHomeDirectory()
		{
			return currentUser == null || StringUtils.jH(currentUser.n()) ? "/" : currentUser.n();
		}
		public string GetCurrentDirectory()
		{
			return currentDirectory;
		}
		public string GetLastFilePath()
		{
			return lastFilePath;
		}
		public string GetLocalAddress()
		{
			return localAddress;
		}
		public int GetListenPort()
		{
			return listenPort;
		}
		public override int GetStatusCode()
		{
			return statusCode;
		}
		public bool IsTlsEnabled()
		{
			return tlsStarted;
		}
		public bool IsAllowUnencryptedData()
		{
			return allowUnencryptedData;
		}
		public bool IsReuseSslSession()
		{
			return reuseSslSession;
		}
		public bool IsRequireReuseSslSession()
		{
			return requireReuseSslSession;
		}
		public byte[] GetFileData()
		{
			return fileData;
		}
		/// <summary>
		/// The result is used as a logging threshold. LogInfo needs at least 1, the command and
		/// reply traces need at least 2, and OnDataReply compares it with the level it is given.
		/// </summary>
		public override int GetActiveConnectionCount()
		{
			return server == null ? 0 : server.YW();
		}
		public void SetSessionId(string value)
		{
			sessionId = value;
		}
		public void SetCurrentDirectory(string value)
		{
			currentDirectory = value;
		}
		public void SetLocalAddress(string value)
		{
			localAddress = value;
		}
		public void SetListenPort(int value)
		{
			listenPort = value;
		}
		public override void SetStatusCode(int value)
		{
			statusCode = value;
		}
		public void SetRequireReuseSslSession(bool value)
		{
			requireReuseSslSession = value;
		}
		public void SetBufferSize(int value)
		{
			bufferSize = value;
		}
		public void SetBlockSize(int value)
		{
			blockSize = value;
		}
		public void SetFileData(byte[] value)
		{
			fileData = value;
		}

		/// <summary>
		/// Copies only the scalar settings listed below. The copy has no user, server, socket, data
		/// connection or streams, and its login flag starts false.
		/// </summary>
		public override object Clone()
		{
			FtpSession session = new FtpSession();
			session.sessionId = sessionId;
			session.currentDirectory = currentDirectory;
			session.lastFilePath = lastFilePath;
			session.localAddress = localAddress;
			session.listenPort = listenPort;
			session.statusCode = statusCode;
			session.enabled = this.enabled;
			session.lastCommand = lastCommand;
			session.transferType = transferType;
			session.allowUnencryptedData = allowUnencryptedData;
			session.reuseSslSession = this.reuseSslSession;
			
			return session;
		}

		/// <summary>
		/// Resets the directory to the new user's home and clears lastFilePath. The user's start
		/// directory replaces the home only when it is strictly longer and begins with the home
		/// text. Example: home "/pub" and start "/pub/in" give "/pub/in", while start "/other"
		/// leaves "/pub".
		/// </summary>
		public void SetCurrentUser(FtpUser user)
		{
			this.currentUser = user;
			this.currentDirectory = GetHomeDirectory();
			this.lastFilePath = "";

			if(user != null)
			{
				string startDirectory = user.o();
				if(!StringUtils.jH(startDirectory) && startDirectory.Length > this.currentDirectory.Length && startDirectory.StartsWith(this.currentDirectory, StringComparison.Ordinal))
					this.currentDirectory = startDirectory;
			}
		}

		public FtpUser GetCurrentUser()
		{
			return this.currentUser;
		}

		/// <summary>
		/// While a data connection exists and its K() is false, each call first refreshes
		/// lastActivityTime from SystemClock.Q(), so an active data channel keeps the session
		/// looking busy even without control traffic.
		/// </summary>
		public long GetLastActivityTime()
		{
			if(dataConnection != null && !dataConnection.K())
				lastActivityTime = SystemClock.Q();

			return lastActivityTime;
		}

		/// <summary>
		/// With a transfer in progress, closing the data connection with code 210 leads
		/// FinishTransfer to send 421 if the end hook keeps an error. Otherwise 421 is sent here
		/// directly. Then the status becomes 5 and YW(false) is called.
		/// </summary>
		public void HandleDisconnect()
		{
			if(transferFilePath != null && dataConnection != null)
				CloseDataConnection(210, "Disconnected by the server.");
			else
				SendReply(421, "Disconnected by the server.");
			SetStatusCode(5);
			YW(false);
		}

		/// <summary>
		/// The whole received buffer is decoded and handled as a single command line; the last flag
		/// is not read.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool last)
		{
			ProcessCommand(StringUtils.sK(data));
		}

		public void SendReply(int code, string text)
		{
			SendReplyLines(code, text, true);
		}
		/// <summary>
		/// Stamps the activity time, prefixes a positive code and logs the sent text. With separate
		/// true, code 226 and "OK" give "226 OK". With separate false the text is joined directly,
		/// so "-Extensions" becomes "211-Extensions", the opening line of a multi-line reply. A
		/// code of zero or less sends the text unchanged.
		/// </summary>
		public void SendReplyLines(int code, string text, bool separate)
		{
			lastActivityTime = SystemClock.Q();

			if(code > 0)
				text = code + (separate ? " " : "") + text;

			this.wJ(StringUtils.sC(text + NewLine));
			// Level 1 marks sent text; ProcessCommand logs received lines with 0.
			server.c(this.GetSessionId(), 1, text);
			if(this.GetActiveConnectionCount() >= 2)
				server.o(this.GetSessionId(), 2, "Send " + text, "PITrail");
		}
		public void ProcessCommand(string line)
		{
			lastActivityTime = SystemClock.Q();

			// Only an exact trailing CRLF is removed; a lone LF stays part of the line.
			if(line.EndsWith("\r\n", StringComparison.Ordinal))
				line = StringUtils.Q(line, 0, line.Length - 2);

			int spaceIndex = line.IndexOf(" ", StringComparison.Ordinal);

			// Splits at the first space only. "RETR my file.txt" gives command "RETR" and argument
			// "my file.txt". A line with no space, or one starting with a space, becomes a single
			// part with argCount 0.
			string[] parts = spaceIndex <= 0 ? new string[] {line} : new string[] {StringUtils.Q(line, 0, spaceIndex), StringUtils.jl(line, spaceIndex + 1)};
			int argCount = parts.Length - 1;
			string command = parts[0];
			string argument = argCount > 0 ? parts[1] : "";

			string logLine = line;
			lastCommand = command;
			// The password is replaced by asterisks in both log calls below whenever YP() is true.
			if(this.YP() && command.Equals("PASS"))
				logLine = command + " *****";
			server.c(this.GetSessionId(), 0, logLine);
			if(this.GetActiveConnectionCount() >= 2)
				server.o(this.GetSessionId(), 2, "Recv " + logLine, "PITrail");

			// A transfer handed to the data connection is still open, so only ABOR is allowed
			// until FinishTransfer clears transferFilePath.
			if(transferFilePath != null && !command.Equals("ABOR"))
			{
				this.SendReply(503, "Bad sequence of commands.");
				return;
			}
			
			// Before login, only these commands are processed: the TLS and protection setup
			// commands, USER and PASS, and a few informational ones.
			if(!(loggedIn || command.Equals("AUTH") || command.Equals("CLNT") || 
				command.Equals("FEAT") || command.Equals("HELP") || command.Equals("NOOP") || 
				command.Equals("OPTS") || command.Equals("PASS") || command.Equals("PBSZ") || 
				command.Equals("PROT") || command.Equals("QUIT") || command.Equals("SYST") || 
				command.Equals("USER")))
			{
				this.SendReply(530, "Please log in with USER and PASS first.");
			}
			else
			{
				if(command.Equals("ABOR"))
				{
					// Code -1 lets CloseDataConnection choose 204 or 206 from the connection's U()
					// state. 226 follows only when closing raised no exception.
					if(this.CloseDataConnection(-1, "Connection closed; transfer aborted."))
						this.SendReply(226, "ABOR command successful");
				}
				else if(command.Equals("AUTH"))
				{
					// br() values 1 and 3 refuse AUTH. Any other value replies 234 first, then
					// marks TLS as started and calls wr with the timeout computed below.
					if(br() == 1)
						this.SendReply(421, "The TLS mode is implicit. Please change it to automatic or explicit.");
					else if(br() == 3)
						this.SendReply(421, "TLS is disabled.");
					else
					{
						this.SendReply(234, "Starting TLS...");
						tlsStarted = true;
						// The timeout is 20 unless ebk is positive, in which case ServerSettings.M
						// is used; a positive Yk() overrides both.
						int timeout = ebk > 0 ? ((ServerSettings)this).M : 20;
						if(this.Yk() > 0) timeout = this.Yk();
						wr(timeout);
					}
				}
				else if(command.Equals("CLNT"))
				{
					if(argCount == 0)
						this.SendReply(501, "Syntax error in parameters or arguments");
					else
						this.SendReply(200, "Don't care");
				}
				else if(command.Equals("OPTS"))
				{
					if(argCount == 0)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
						
					// "OPTS UTF8 ON" splits into two fields and gets 202. "OPTS MODE Z LEVEL 9"
					// splits into four fields and sets compressionLevel to 9. Any other shape gets
					// 502.
					string[] options = StringUtils.n(parts[1], " ", true, false);
					argCount = options.Length;
					if(argCount == 2 && (options[0].Equals("UTF8") || options[0].Equals("UTF-8")) && options[1].Equals("ON"))
						this.SendReply(202, "UTF8 mode is always enabled. No need to send this command.");
					else if(argCount == 4 && options[0].Equals("MODE") && 
						options[1].Equals("Z") && options[2].Equals("LEVEL"))
					{
						try
						{
							// The new level reaches a data connection only when OpenDataConnection
							// next builds one. An unparsable value throws and is answered with
							// 501.
							compressionLevel = (int)StringUtils.sP(options[3]);
							this.SendReply(200, "Set MODE 'Z' LEVEL '" + compressionLevel + "' successfully.");
						}
						catch(Exception)
						{
							this.SendReply(501, "Syntax error in parameters or arguments \"" + options[3] + "\"");
						}
					}
					else
						this.SendReply(502, "Command not implemented");
				}
				else if(command.Equals("USER"))
				{
					// When br() is 4, USER and PASS are refused until AUTH has set tlsStarted.
					if(!tlsStarted && br() == 4)
					{
						this.SendReply(503, "Use AUTH first");
						return;
					}
					
					userName = argCount > 0 ? parts[1] : "anonymous";
					this.SendReply(331, "Password required for " + userName);
				}
				else if(command.Equals("PASS"))
				{
					if(!tlsStarted && br() == 4)
					{
						this.SendReply(503, "Login with USER first");
						return;
					}
					
					string password = argCount > 0 ? parts[1] : "";
					// Failure leaves loggedIn unchanged and keeps userName, so the client can send
					// PASS again or a new USER.
					if(ValidateLogin(userName, password))
					{
						this.SendReply(230, "Logged on");
						loggedIn = true;
					}
					else
						this.SendReply(530, "Login or password incorrect!");
				}
				else if(command.Equals("PASV"))
				{
					// The passive connection is created before the reply so that GetPassiveAddress
					// can read its address and port.
					OpenDataConnection(true, null);
					this.SendReply(227, "Entering Passive Mode " + GetPassiveAddress(false));
				}
				else if(command.Equals("EPSV"))
				{
					OpenDataConnection(true, null);		
					this.SendReply(229, "Entering extended Passive Mode " + GetPassiveAddress(true));
				}
				else if(command.Equals("PORT"))
				{
					// Active mode is refused with 421 when the server's F() is false.
					if(this.server != null && !this.server.F())
					{
						this.SendReply(421, "ActiveMode is disabled. Please enable it.");
						return;
					}
					
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					// Produces "host port" text, or null when the argument cannot be parsed.
					string address = this.ParseActiveAddress(parts[1], false);
					if(address == null)
					{
						this.SendReply(451, "Failed to parse address \"" + parts[1] + "\".");
						return;
					}
					
					// The host taken from "host port" must equal the control connection's peer
					// address; any other host is refused with 500 before a data connection is
					// built.
					if(!this.IsPeerAddress(StringUtils.n(address, " ", true, false)[0]))
					{
						this.SendReply(500, "Illegal PORT command.");
						return;
					}
					
					OpenDataConnection(false, address);
					this.SendReply(200, "Entering Active Mode, PORT command successful.");				
				}
				else if(command.Equals("EPRT"))
				{
					if(this.server != null && !this.server.F())
					{
						this.SendReply(421, "ActiveMode is disabled. Please enable it.");
						return;
					}
					
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string address = this.ParseActiveAddress(parts[1], true);
					if(address == null)
					{
						this.SendReply(451, "Failed to parse address \"" + parts[1] + "\".");
						return;
					}
					
					if(!this.IsPeerAddress(StringUtils.n(address, " ", true, false)[0]))
					{
						this.SendReply(500, "Illegal EPRT command.");
						return;
					}
					
					OpenDataConnection(false, address);
					this.SendReply(200, "Entering Active Mode, EPRT command successful.");	
				}
				else if(command.Equals("SYST"))
				{
					// An empty system string from the server is replaced by "Windows".
					string system = server.U();
					if(system.Length == 0)
						system = "Windows";
					this.SendReply(215, system);
				}
				else if(command.Equals("FEAT"))
				{
					bool modeZ = server != null && server.e();
					// Sent with separate false, so the first line reads "211-Extensions
					// supported:" and the final "211 END" closes the multi-line reply. MODE Z is
					// listed only when server.e() is true.
					string features = "-Extensions supported:" + NewLine +
						" MDTM" + NewLine +
						" REST STREAM" + NewLine +
						" SIZE" + NewLine +
						(modeZ ? " MODE Z" + NewLine : "") +
						" MLST type*;size*;modify*;" + NewLine +
						" MLSD" + NewLine +
						" AUTH TLS" + NewLine +
						" PROT" + NewLine +
						" PBSZ" + NewLine +
						" UTF8" + NewLine +
						" CLNT" + NewLine +
						" MFMT" + NewLine +
						" EPSV" + NewLine +
						" EPRT" + NewLine +
						"211 END";
					
					this.SendReplyLines(211, features, false);
				}
				else if(command.Equals("PWD"))
				{
					this.SendReply(257, "\"" + currentDirectory + "\" is the current directory.");
				}
				else if(command.Equals("CWD"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					// The argument is combined with the current directory. ChangeDirectory updates
					// currentDirectory, so the success reply shows the new value.
					string path = PathHelper.e(this.GetCurrentDirectory(), parts[1]);
					string[] error = new string[] {""};
					if(this.ChangeDirectory(GetCurrentDirectory(), path, error))
						this.SendReply(250, "\"" + GetCurrentDirectory() + "\" is the current directory.");
					else
						this.SendReply(450, "Failed to change directory - " + error[0]);
				}
				else if(command.Equals("CDUP"))
				{
					if(argCount != 0)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					bool handled = false;
					// Works only below the home directory. With current "/pub/a/b" and home
					// "/pub", the last slash is at index 6 and the parent is "/pub/a". With
					// current "/a" and home "/", the slash is at index 0 and the parent becomes
					// "/". When current equals home, the 450 reply below is sent.
					if(GetCurrentDirectory().Length > this.GetHomeDirectory().Length)
					{
						int slashIndex = GetCurrentDirectory().LastIndexOf("/", StringComparison.Ordinal);
						if(slashIndex >= 0)
						{
							string parentPath = StringUtils.Q(GetCurrentDirectory(), 0, slashIndex);
							if(slashIndex == 0) parentPath = "/";
							if(parentPath.StartsWith(GetHomeDirectory(), StringComparison.Ordinal))
							{
								string[] error = new string[] {""};
								if(this.ChangeDirectory(GetCurrentDirectory(), parentPath, error))
									this.SendReply(200, "CDUP successful." + "\"" + GetCurrentDirectory() + "\" is the current directory.");
								else
									this.SendReply(450, "Field to CDUP - " + error[0]);
								handled = true;
							}
						}
					}
					
					if(!handled)
						this.SendReply(450, "Failed to CDUP. No parent directory.");
				}
				else if(command.Equals("REST"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					// REST needs a data connection whose K() is false; the offset is handed to it
					// through p().
					if(dataConnection == null || dataConnection.K())
					{
						this.SendReply(503, "Bad sequence of commands.");
						return;
					}

					try
					{
						// A non-numeric offset throws and is answered with 503.
						long offset = StringUtils.sP(parts[1]);
						dataConnection.p(offset);
						this.SendReply(350, "Restarting at " + offset + ". Send STOR or RETR");
					}
					catch(Exception)
					{
						this.SendReply(503, "Bad sequence of commands.");
						return;
					}
				}
				else if(command.Equals("RETR"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}

					// Every transfer command replies 150 and then waits for the data connection
					// before transferring. A result of 0 gets 226 and 1 gets 450. A result of 2
					// sends nothing here; FinishTransfer replies when the handed-off transfer
					// ends.
					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					lastFilePath = path;
					this.SendReply(150, "Opening data channel for download from server of file \"" + path + "\"");
					WaitForDataConnection();
					int result = this.DownloadFile(path, error);
					if(result == 0)
						this.SendReply(226, "Successfully transferred \"" + path + "\"");
					else if(result == 1)
						this.SendReply(450, "Failed to download file \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("STOR"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					lastFilePath = path;
					this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
					WaitForDataConnection();
					// STOR passes append false and unique false; APPE below differs only in append
					// true.
					int result = this.UploadFile(path, false, false, error, null);
					if(result == 0)
						this.SendReply(226, "Successfully transferred \"" + path + "\"");
					else if(result == 1)
						this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("APPE"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					lastFilePath = path;
					this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
					WaitForDataConnection();
					int result = this.UploadFile(path, true, false, error, null);
					if(result == 0)
						this.SendReply(226, "Successfully transferred \"" + path + "\"");
					else if(result == 1)
						this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("STOU"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					string[] uniquePath = new string[] {path};
					lastFilePath = path;
					this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
					WaitForDataConnection();
					// STOU appends in unique mode. UploadFile may write a changed name into
					// uniquePath[0], and the synchronous success reply reports it.
					int result = this.UploadFile(path, true, true, error, uniquePath);
					if (result == 0)
						this.SendReply(226, "Successfully transferred \"" + path + "\" to \"" + uniquePath[0] + "\"");
					else if (result == 1)
						this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("MFMT"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					// Expects "MFMT <time> <path>": values[0] is the time text and values[1] the
					// path, which is resolved against the current directory.
					string[] values = StringUtils.n(parts[1], " ", true, false);
					if(values.Length != 2)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = ResolvePath(values[1]);
					string[] error = new string[] {""};
					lastFilePath = path;
					if(this.SetModifiedTime(path, values[0], error))
						this.SendReply(213, "modify=" + values[0] + ";" + path);
					else
						this.SendReply(450, "Failed to set modified time for \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("MDTM"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					string[] value = new string[] {""};
					// GetFileInfo fills value[0] with the reply text for the given command.
					if(this.GetFileInfo(path, command, value, error))
						this.SendReply(213, value[0]);
					else
						this.SendReply(550, "Failed to get file modified time for \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("DELE"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}

					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					lastFilePath = path;
					if(this.DeleteFile(path, error))
						this.SendReply(250, "File \"" + path + "\" was deleted successfully.");
					else
						this.SendReply(450, "Failed to delete file \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("RMD"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = PathHelper.e(GetCurrentDirectory(), parts[1]);
					string[] error = new string[] {""};
					if(this.RemoveDirectory(path, error))
						this.SendReply(250, "Directory \"" + path + "\" was deleted successfully.");
					else
						this.SendReply(450, "Failed to remove directory \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("MKD"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = PathHelper.e(GetCurrentDirectory(), parts[1]);
					string[] error = new string[] {""};
					if(this.CreateDirectory(path, error))
						this.SendReply(257, "Directory \"" + path + "\" was created successfully.");
					else
						this.SendReply(450, "Failed to create directory \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("RNFR"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					// Only records the source in lastFilePath. Existence is checked, and 550 sent,
					// only when the user has a local root.
					string path = ResolvePath(parts[1]);
					lastFilePath = path;
					if(this.GetUserRootPath().Length > 0)
					{
						FileItem file = this.GetFileItem(path);
						if(!file.m())
						{
							this.SendReply(550, "\"" + path + "\" not found.");
							return;
						}
					}
					this.SendReply(350, "\"" + path + "\" exists, ready for destination name.");
				}
				else if(command.Equals("STRU"))
				{
					if(argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("F"))
						this.SendReply(200, "Set STRU 'F' successfully.");
					else
						this.SendReply(504, "STRU don't support parameters other than 'F'.");
				}
				else if(command.Equals("MODE"))
				{
					if(argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S"))
						this.SendReply(200, "Set MODE 'S' successfully.");
					else if(argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("Z"))
					{
						if(server != null && server.e())
						{
							compressionEnabled = true;
							this.SendReply(200, "Set MODE 'Z' successfully.");
						}
						else
						{
							compressionEnabled = false;
							this.SendReply(504, "MODE Z not enabled");
						}
					}
					else
						this.SendReply(504, "MODE don't support parameters other than 'S' and 'Z'.");
				}
				else if(command.Equals("RNTO"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					// The rename source is whatever lastFilePath holds. RETR, STOR, APPE, STOU,
					// MFMT and DELE also overwrite it, so RNFR has to come right before RNTO for
					// the intended source to be used.
					string path = ResolvePath(parts[1]);
					string[] error = new string[] {""};
					if(this.RenameFile(lastFilePath, path, error))
						this.SendReply(250, "Renamed \"" + lastFilePath + "\" to \"" + path + "\" successfully.");
					else
						this.SendReply(450, "Failed to rename \"" + lastFilePath + "\" to \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("SIZE"))
				{
					if(argCount != 1)
					{
						this.SendReply(501, "Syntax error in parameters or arguments");
						return;
					}
					
					string path = ResolvePath(parts[1]);
					string[] value = new string[] {""};
					string[] error = new string[] {""};
					if(this.GetFileInfo(path, command, value, error))
						this.SendReply(213, value[0]);
					else
						this.SendReply(450, "Failed to get size of \"" + path + "\" - " + error[0]);
				}
				else if(command.Equals("TYPE"))
				{
					if(argCount == 1 && (parts[1].Equals("A") || parts[1].Equals("I")))
					{
						// Only the exact uppercase letters are accepted here, unlike STRU and
						// MODE, which upper-case their argument first.
						transferType = parts[1].Equals("A") ? 1 : 2;
						this.SendReply(200, "Type set to " + parts[1]);
					}
					else
						this.SendReply(501, "Unsupported type. Supported types are 'I' and 'A'");
				}
				else if(command.Equals("NLST") || command.Equals("LIST") || command.Equals("MLSD"))
				{
					// The argument is optional; with none, ResolvePath works on an empty string
					// relative to the current directory.
					string[] listing = new string[] {""};
					string target = argCount == 1 ? parts[1] : "";
					string path = ResolvePath(target);
					string[] error = new string[] {""};

					this.SendReply(150, "Opening data channel for directory listing of \"" + path + "\"");
					WaitForDataConnection();

					if(this.ListDirectory(command, path, listing, error))
					{
						// The listing text is written to the data connection, and Yu() is called
						// while U() is true. 226 is sent only after that loop ends.
						dataConnection.IZ(StringUtils.sC(listing[0]));

						while(dataConnection.U())
							this.Yu();
	
						this.SendReply(226, "Successfully transferred \"" + path + "\"");
					}
					else
						this.SendReply(503, "Failed to list directory - " + error[0]);
				}
				else if(command.Equals("MLST"))
				{
					string[] listing = new string[] {""};
					string target = argCount == 1 ? parts[1] : "";
					string path = ResolvePath(target);
					string[] error = new string[] {""};
					
					// MLST sends its result on the control connection with code -1, so the listing
					// text goes out exactly as built.
					if(this.ListDirectory(command, path, listing, error))
						this.SendReply(-1, listing[0]);
					else
						this.SendReply(503, "Failed to list directory - " + error[0]);
				}
				else if(command.Equals("HELP"))
				{
					string help = "-The following commands are recognized:" + NewLine +
						" ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD" + NewLine + 
						" DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" + NewLine + 
						" MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS" + NewLine + 
						" PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" + NewLine + 
						" RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU" + NewLine +
						" SYST   TYPE   USER" + NewLine +
						"214 Have a nice day.";
					
					this.SendReplyLines(214, help, false);
				}
				else if(command.Equals("ALLO"))
				{
					this.SendReplyLines(202, "OK", false);
				}
				else if(command.Equals("ACCT"))
				{
					this.SendReplyLines(202, "OK", false);
				}
				else if(command.Equals("NOOP"))
				{
					this.SendReplyLines(200, "OK", false);
				}
				else if(command.Equals("PBSZ"))
				{
					this.SendReply(200, "OK");
				}
				else if(command.Equals("PROT"))
				{
					if(argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("C"))
					{
						this.SendReply(534, "Protection level C not allowed");
					}
					else if(argCount == 1 && (parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S") || parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("E")))
					{
						this.SendReply(536, "Protection level " + parts[1] + " not supported");
					}
					else
					{
						this.SendReply(200, "OK");
					}
				}
				else if(command.Equals("QUIT"))
				{
					CloseDataConnection(210, "Disconnected by the client");
					this.SendReply(221, "Goodbye");
				}
				else
				{
					// The server hook gets the command and argument and may replace reply[0].
					// Whatever it holds is then sent without a code prefix.
					string[] reply = new string[]
					{
						"500 Command \"" + command + "\" Unrecognized"
					};
					
					server.b(this.GetSessionId(), command, argument, reply);
					this.SendReply(-1, reply[0]);
				}
			}
		}

		/// <summary>
		/// Builds a new DataConnection and copies this session's settings onto it. An FtpException
		/// thrown by one of the setters is logged with its code and message. The setters after it
		/// are skipped, but the connection is still configured for active or passive mode and
		/// stored.
		/// </summary>
		private void OpenDataConnection(bool passive, string address)
		{
			dataConnection = new DataConnection(this, ebg);
			dataConnection.ry(server.bT());
			if(!StringUtils.jH(ecc))
				dataConnection.YD(this.YZ());
			dataConnection.YJ(connectTimeout);
			dataConnection.o(compressionEnabled);
			dataConnection.w(compressionLevel);
			try
			{
				dataConnection.wm(Em());
				((TransferOptions)dataConnection).y(false);
				dataConnection.IC(this.GetStatusCode());
				dataConnection.IY(this.Yk());
				dataConnection.wc(this.ub());
				dataConnection.rS(this.bI());
				dataConnection.Pw(um());
				dataConnection.Pm(JK());
				dataConnection.PQ(Jv());
				dataConnection.YE(this.XW());
				dataConnection.Yu(blockSize);
				dataConnection.YM(bufferSize);
				dataConnection.rQ(this.YC());
				dataConnection.PS(KO());
				dataConnection.IB(((SocketSessionBase)this).S());
				dataConnection.R(this.YV());
				dataConnection.F(base.e());
				dataConnection.x(this.w());
				dataConnection.YL(this.XO());
				dataConnection.l(m());
				((SocketSessionBase)dataConnection).a(ebh);
				dataConnection.wP(fm());
				dataConnection.wB(gl());
				dataConnection.wl(gm());
				dataConnection.wf(Eb());
				((TransferOptions)dataConnection).c(bf());
				dataConnection.Io(bN());
				dataConnection.Iw(bE());
				dataConnection.Iy(bg());
				dataConnection.wN(EK());
				dataConnection.kl(this.IsAllowUnencryptedData());
				// Receives 0 once TLS has started or when br() is 1, and 3 otherwise.
				dataConnection.km(tlsStarted || br() == 1 ? 0 : 3);
				dataConnection.kS(false);
				dataConnection.ww(fv());
				dataConnection.Ih(this.YY());
				dataConnection.ko(this);
				dataConnection.kc(Ab());
				dataConnection.edf = edf;
				dataConnection.n(((ServerSettings)this).b());
				((TransferOptions)dataConnection).o(base.v());
				dataConnection.rl(bP());
				dataConnection.wk(fl());
				// The TLS session reuse values and the require-reuse flag are passed only when
				// reuse is enabled.
				if(IsReuseSslSession())
				{
					dataConnection.wA(El());
					dataConnection.Q(bb());
					dataConnection.Ir("SSLRequireReuseSSLSession=" + (this.IsRequireReuseSslSession() ? "True" : "False"));
				}
				if(!StringUtils.jH(ecc))
					dataConnection.YD(this.YZ());
			}
			catch(FtpException ex)
			{
				this.LogError(ex.gVg(), ex.gVD());
			}
			
			// Active mode splits "host port", sets a timeout of 20 through YJ, then sets host and
			// port. Passive mode takes values from the server instead, and only when a server is
			// present.
			if(!passive)
			{
				string[] hostAndPort = StringUtils.n(address, " ", true, false);
				dataConnection.YJ(20);
				dataConnection.YV(hostAndPort[0]);
				dataConnection.wS((int)StringUtils.sP(hostAndPort[1]));
			}
			else if(this.server != null)
			{
				dataConnection.l(this.server.m());
				((IFtpDataTarget)dataConnection).w(this.server.R());
			}
			dataConnection.y(passive);
		}

		/// <summary>
		/// Calls Yu() repeatedly while XD() is true and the connection's n() is false. An
		/// FtpException with code 293 is first answered with 425 and then rethrown to the caller.
		/// </summary>
		private void WaitForDataConnection()
		{
			while(this.XD() && !dataConnection.n())
			{
				try
				{
					this.Yu();
				}
				catch(FtpException ex)
				{
					if(ex.gVg() == 293)
						this.SendReply(425, "Unable to build data connection: TLS session of data connection not resumed.");
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns false only when closing throws. FinishTransfer is called only when a handed-off
		/// transfer is open: U() true gives direction 1 and default code 204, U() false gives
		/// direction 0 and default code 206. A non-negative code is passed through unchanged.
		/// </summary>
		private bool CloseDataConnection(int code, string message)
		{
			try
			{
				if(dataConnection != null)
				{
					bool transferring = dataConnection.U();
					dataConnection.x();
					if(transferFilePath != null)
					{
						if(code < 0)
							code = transferring ? 204 : 206;

						this.FinishTransfer(transferring ? 1 : 0, code, message);
					}
				}
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		private string GetPassiveAddress(bool extended)
		{
			string address = dataConnection.YZ();
			int port = dataConnection.Xs();
			
			if(this.server != null)
			{
				if(!StringUtils.jH(this.server.j()))
					address = this.server.j();
			}

			string reply;
			if(extended)
				reply = "(|||" + port + "|)";
			else
			{
				StringBuilderWrapper builder = new StringBuilderWrapper();
				if(address.Equals("0.0.0.0")) address = NetworkUtils.F();
				
				builder.gEI("(");
				string[] octets = StringUtils.ji(address, ".");
				for(int index = 0; index < octets.Length; index++)
				{
					builder.gEI(octets[index]);
					builder.gEI(",");
				}
				
				builder.gEI((port >> 8) + ",");
				builder.gEI((port & 255) + ")");
			
				reply = builder.i();
			}
			
			return reply;
		}
		private string ParseActiveAddress(string value, bool extended)
		{
			string address;
			if (extended)
			{
				string[] fields = StringUtils.n(value, "|", true, false);
				address = fields.Length == 3 ? fields[1] + " " + fields[2] : null;
			}
			else
			{
				string[] fields = StringUtils.n(value, ",", true, false);
				try
				{
					if (fields.Length != 6)
					{
						address = null;
					}
					else
					{
						int part1 = (int)StringUtils.sP(fields[0]);
						int part2 = (int)StringUtils.sP(fields[1]);
						int part3 = (int)StringUtils.sP(fields[2]);
						int part4 = (int)StringUtils.sP(fields[3]);
						int portHigh = (int)StringUtils.sP(fields[4]);
						int portLow = (int)StringUtils.sP(fields[5]);
						address = part1 + "." + part2 + "." + part3 + "." + part4 + " " + (portHigh * 256 + portLow);
					}
				}
				catch (Exception)
				{
					address = null;
				}
			}

			return address;
		}

		private bool IsPeerAddress(string host)
		{
			try
			{
				IPEndPoint peer = controlSocket == null ? null : controlSocket.RemoteEndPoint as IPEndPoint;
				IPAddress requested;
				if(peer == null || !IPAddress.TryParse(host, out requested))
					return false;
				IPAddress peerAddress = peer.Address;
				if(peerAddress.IsIPv4MappedToIPv6) peerAddress = peerAddress.MapToIPv4();
				if(requested.IsIPv4MappedToIPv6) requested = requested.MapToIPv4();
				return peerAddress.Equals(requested);
			}
			catch(Exception)
			{
				return false;
			}
		}

		private string ResolvePath(string path)
		{
			return PathHelper.e(GetCurrentDirectory(), path);
		}
		private FileItem GetFileItem(string path)
		{
			return this.ResolveFileItem(path, false);
		}
		/// <summary>
		/// Returns null when the user has no root path, so callers reach this only after checking
		/// the root. Otherwise the FTP path is mapped under the root and home by PathHelper.F. The
		/// server's H may then rewrite the result through the array, unless skipMapping is true.
		/// </summary>
		private FileItem ResolveFileItem(string path, bool skipMapping)
		{
			string fullPath = ResolvePath(path);
			if(this.GetUserRootPath().Length > 0)
			{
				string[] localPath = new string[] {PathHelper.F(GetUserRootPath(), GetHomeDirectory(), fullPath)};
				if(!skipMapping && this.server != null)
					this.server.H(localPath);
				return new FileItem(localPath[0]);
			}
			
			return null;
		}
		
		#region Data connection callbacks

		/// <summary>
		/// The callbacks below forward data-connection events to the server log with a "[DI] "
		/// prefix, or to the status setter. The two transfer callbacks report against lastFilePath.
		/// </summary>
		public void OnDataLog(DataConnection connection, int code, string message)
		{
			if(server != null)
				server.OL(this.GetSessionId(), code, "[DI] " + message);
		}
		public void OnDataStatus(DataConnection connection, int status)
		{
			this.IT(status);
		}

		public void OnDataMessage(DataConnection connection, string message)
		{
			if(server != null)
				server.Mk(this.GetSessionId(), "[DI] " + message);
		}
		public void OnDataReply(DataConnection connection, int level, string message, string category)
		{
			if(this.GetActiveConnectionCount() >= level)
				server.o(this.GetSessionId(), level, "[DI] " + message, category);
		}
		public void OnTransferProgress(int percent)
		{
			if(server != null)
				server.w(this.GetSessionId(), GetLastFilePath(), percent);
		}
		public void OnTransferData(int direction, long offset, byte[] data)
		{
			if(server != null)
				server.l(this.GetSessionId(), GetLastFilePath(), direction, offset, data);
		}

		#endregion

		/// <summary>
		/// errorCode starts with the given code, so any nonzero code counts as a failure unless the
		/// server end hook resets it. Direction 1 calls the download hook and direction 0 the
		/// upload hook. When XD() is true, a remaining error 301 is sent as 426, 210 as 421 and
		/// others as 450, and no error is sent as 226. Clearing the paths at the end lets
		/// ProcessCommand accept commands again.
		/// </summary>
		public void FinishTransfer(int direction, int code, string message)
		{
			int[] errorCode;
			string[] errorMessage;
			
			if(server != null)
				server.i(this.GetSessionId(), GetLastFilePath(), direction, code, message);
			errorCode = new int[] {code};
			errorMessage = new string[] {message};
			
			if(direction == 1)
			{
				if(server != null)
					server.U(this.GetSessionId(), transferFilePath, dataConnection == null ? 0 : dataConnection.j(), false, new string[] {transferLocalPath}, errorCode, errorMessage);
					
				if(errorCode[0] != 0)
					this.LogError(errorCode[0], errorMessage[0]);
				
				if(this.XD())
				{
					if(errorCode[0] != 0)
					{
						if(code == 301)
							this.SendReply(426, errorMessage[0]);
						else if(code == 210)
							this.SendReply(421, errorMessage[0]);
						else
							this.SendReply(450, "Failed to download file \"" + transferFilePath + "\" - " + errorMessage[0]);
					}
					else
						this.SendReply(226, "Successfully transferred \"" + transferFilePath + "\"");
				}
			}
			
			if(direction == 0)
			{
				if(server != null)
					server.k(this.GetSessionId(), transferFilePath, dataConnection == null ? 0 : dataConnection.j(), StringUtils.jR(lastCommand, "APPE"), StringUtils.jR(lastCommand, "STOU"), false, new string[] {transferLocalPath}, errorCode, errorMessage);

				if(errorCode[0] != 0)
					this.LogError(errorCode[0], errorMessage[0]);
					
				if(this.XD())
				{
					if(errorCode[0] != 0)
					{
						if(code == 301)
							this.SendReply(426, errorMessage[0]);
						else if(code == 210)
							this.SendReply(421, errorMessage[0]);
						else
							this.SendReply(450, "Failed to upload file \"" + transferFilePath + "\" - " + errorMessage[0]);
					}
					else
						this.SendReply(226, "Successfully transferred \"" + transferFilePath + "\"");
				}
			}
			
			transferFilePath = null;
			transferLocalPath = null;
		}

		/// <summary>
		/// The decision rests wholly on the server's Q, which also receives this session.
		/// </summary>
		public bool ValidateLogin(string user, string password)
		{
			bool valid =  server.Q(this, user, password);
			return valid;
		}

		/// <summary>
		/// Returns 1 on failure, 2 once a stream has been handed to the data connection, and 0 when
		/// the end hook ran with no stream. The local path is found from the user's root and then
		/// offered to the server start hook, which may change it or report an error. Non-empty
		/// fileData wins over any file. When there is neither a file nor bytes, the start and end
		/// hooks both run and nothing is sent.
		/// </summary>
		public int DownloadFile(string path, string[] error)
		{
			int[] errorCode;
			string[] localPath;
			FileItem file;
			bool noFileData;

			errorCode = new int[] {0};
			localPath = new string[] {""};
			if(downloadStream == null && this.GetUserRootPath().Length > 0)
			{
				try
				{
					file = GetFileItem(path);
					if(file != null)
						localPath[0] = file.IS();
				}
				catch(Exception)
				{
				}
			}
			downloadStream = null;
			// Start hook, with true; a nonzero errorCode afterwards closes the data connection
			// through x() and fails the command.
			server.U(this.GetSessionId(), path, dataConnection.j(), true, localPath, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				dataConnection.x();
				return 1;
			}

			// A null or zero-length fileData array counts as no data, so the local file path is
			// used instead.
			noFileData = fileData == null || fileData.Length == 0;
			if(downloadStream == null && noFileData && !StringUtils.jH(localPath[0]))
			{
				transferLocalPath = localPath[0];
				file = new FileItem(localPath[0]);
				if (file.ro()) 
				{
					try 
					{
						downloadStream = new FileReadStream(file.IS());
						// A positive j() on the data connection makes the file stream start at
						// that offset through hC.
						if(dataConnection.j() > 0)
						{
							((FileReadStream)downloadStream).hC(dataConnection.j());
							LogInfo("Restart transferring file from " + dataConnection.j() + ".");
						}
						LogInfo("Downloaded server file at \"" + path + "\"(" + file.IS() + ")");
					}
					catch(System.IO.IOException e) 
					{
						errorCode[0] = 203;
						error[0] = "Failed to create input file stream: " + FtpException.gJC(e);

						dataConnection.x();
						return 1;
					}
				} 
				else 
				{
					errorCode[0] = 203;
					error[0] = "File \"" + path + "\" does not exist.";

					dataConnection.x();
					return 1;
				}
			}
			else if(downloadStream != null && noFileData)
				LogInfo("Downloaded server file at \"" + path + "\"(InputStream)");
			
			// Non-empty fileData replaces whatever stream was chosen above.
			if(!noFileData)
			{
				LogInfo("Downloaded server file at \"" + path + "\"(FileData)");
				downloadStream = new ByteArrayDataSource(fileData);
			}
			
			// The transfer now runs on the data connection. Setting transferFilePath blocks
			// further commands until FinishTransfer, and returning 2 tells the caller not to reply
			// yet.
			if(downloadStream != null)
			{
				dataConnection.U(downloadStream);
				downloadStream = null;
				transferFilePath = path;
				dataConnection.IZ(null);
				NetworkUtils.v(ebg);
				return 2;
			}

			server.U(this.GetSessionId(), path, dataConnection == null ? 0 : dataConnection.j(), false, localPath, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				dataConnection.x();
				return 1;
			}
			
			return 0;
		}

		/// <summary>
		/// Returns 1 on failure and 2 once a stream has been handed to the data connection; the
		/// caller replies 226 only for 0. A false x() on the user records 209 in errorCode, and
		/// that code is then passed into the start hook. Whatever errorCode holds after the hook
		/// decides whether the method stops. The stream writes to the mapped local file, or to a
		/// ClientFileDataSource when there is no local path.
		/// </summary>
		public int UploadFile(string path, bool append, bool unique, string[] error, string[] uniquePath)
		{
			string targetPath = path;
			int[] errorCode;
			string[] localPath;
			FileItem file = null;

			errorCode = new int[] {0};
			if (!this.currentUser.x())
			{
				errorCode[0] = 209;
				error[0] = "No permission to upload file \"" + path + "\" for user \"" + this.currentUser.R() + "\"";
			}
			localPath = new string[] {""};

			if(uploadStream == null && this.GetUserRootPath().Length > 0)
			{
				try
				{
					file = GetFileItem(path);
					if(file != null)
						localPath[0] = file.IS();
				}
				catch(Exception)
				{
				}
			}
			uploadStream = null;
			// Start hook, with true; it also gets the APPE and STOU comparisons of lastCommand and
			// may change localPath[0].
			server.k(this.GetSessionId(), path, dataConnection == null ? 0 : dataConnection.j(), StringUtils.jR(lastCommand, "APPE"), StringUtils.jR(lastCommand, "STOU"), true, localPath, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				dataConnection.x();
				return 1;
			}

			if(uploadStream == null && !StringUtils.jH(localPath[0]))
			{
				transferLocalPath = localPath[0];
				file = new FileItem(localPath[0]);
				if (file.ro()) 
				{
					// When ro() is true, STOU asks PathHelper.o for another file and inserts
					// suffix[0] before the extension. For example, "/up/a.txt" with ".txt" and
					// "_1" becomes "/up/a_1.txt". Other upload commands fail with 205 unless the
					// server's H() is true.
					if(unique)
					{
						try 
						{
							string[] extension = new string[1];
							string[] suffix  = new string[1];
							file = PathHelper.o(file.IS(), extension, suffix);
							if(path.EndsWith(extension[0], StringComparison.Ordinal))
								path = StringUtils.Q(path, 0, path.Length - extension[0].Length) + suffix[0] + extension[0];
							if(uniquePath != null) 
								uniquePath[0] = path;

							targetPath = path;
						} 
						catch (System.IO.IOException e) 
						{
							errorCode[0] = 206;
							error[0] = "Failed to get unique file name: " + FtpException.gJC(e);

							dataConnection.x();
							return 1;
						}
					}
					else if(!server.H())
					{
						errorCode[0] = 205;
						error[0] = "The file \"" + path + "\" already exists and Overwrite is false.";

						dataConnection.x();
						return 1;
					}
				} 
				
				try 
				{
					string filePath = file.IS();
					// A positive j() opens a ResumableFileStream positioned through Q. Otherwise a
					// ThrottledStream is opened over a FileWriteStream in append or overwrite
					// mode.
					if(dataConnection.j() > 0)
					{
						uploadStream = new ResumableFileStream(filePath, true);
						((ResumableFileStream)uploadStream).Q(dataConnection.j());
						LogInfo("Restart transferring file from " + dataConnection.j() + ".");
					}
					else
						uploadStream = new ThrottledStream(new FileWriteStream(filePath, append));
					LogInfo("Uploaded client file to server at \"" + targetPath + "\"(" + filePath + ")");
				}
				catch(System.IO.IOException e) 
				{
					errorCode[0] = 203;
					error[0] = "Failed to create output file stream: " + FtpException.gJC(e);

					dataConnection.x();
					return 1;
				}
			}
			else if(uploadStream != null)
				LogInfo("Uploaded client file to server at \"" + targetPath + "\"(OutputStream)");
			
			
			// No local path: the upload goes to a ClientFileDataSource built on this session.
			if(uploadStream == null)
			{
				LogInfo("Uploaded client file to server at \"" + targetPath + "\"(FileData)");
				uploadStream = new ClientFileDataSource(this, append);
			}
			
			if(uploadStream != null)
			{
				dataConnection.v(uploadStream);
				uploadStream = null;
				// For STOU this is the possibly renamed path, so FinishTransfer reports the new
				// name.
				transferFilePath = targetPath;	
				dataConnection.R();
				NetworkUtils.v(ebg);
				return 2;
			}

			errorCode[0] = 206;
			error[0] = "The home directory is empty and an output stream is not specified.";

			dataConnection.x();
			return 1;
		}
		
		/// <summary>
		/// A false H() on the user records 209 before the start hook. The local delete runs only
		/// with a root path. A false ro() or a failed Q() on the file records 207, which the end
		/// hook sees and which makes the method return false unless the hook clears it.
		/// </summary>
		public bool DeleteFile(string path, string[] error)
		{
			int[] errorCode;
			FileItem file;
			
			errorCode = new int[] {0};

			if (!currentUser.H())
			{
				errorCode[0] = 209;
				error[0] = "No permission to delete file \"" + path + "\" for user \"" + currentUser.R()+ "\"";
			}

			server.j(this.GetSessionId(), path, true, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			if(this.GetUserRootPath().Length > 0)
			{
				file = this.GetFileItem(path);
				if (file.ro()) 
				{
					if(!file.Q())
					{
						errorCode[0] = 207;
						error[0] = "The file \"" + path  + "\" cannot be deleted.";
					} 
					else 
						LogInfo("Deleted file \"" + path + "\" successfully");
				} 
				else 
				{
					errorCode[0] = 207;
					error[0] = "The file \"" + path + "\" does not exist.";
				}
			}
			
			server.j(this.GetSessionId(), path, false, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// A false m() on the user records 209 before the start hook. With a root path, the source
		/// is moved onto the target by S(); a failure records 208, which the end hook then sees.
		/// </summary>
		public bool RenameFile(string fromPath, string toPath, string[] error)
		{
			int[] errorCode;
			
			errorCode = new int[] {0};

			if (!currentUser.m())
			{
				errorCode[0] = 209;
				error[0] = "No permission to rename \"" + fromPath + "\" to \"" + toPath + "\" for user \"" + currentUser.R() + "\"";
			}

			server.c(this.GetSessionId(), fromPath, toPath, true, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			if(this.GetUserRootPath().Length > 0)
			{
				FileItem source = GetFileItem(fromPath);
				// When source.rw() is true, the target is resolved without the server's H mapping.
				FileItem target = ResolveFileItem(toPath, source.rw());
				if(!source.S(target)) 
				{
					errorCode[0] = 208;
					error[0] = "Failed to rename file \"" + fromPath + "\" to \"" + toPath + "\"";
				} 
				else
					try 
						{LogInfo("Renamed file \"" + fromPath + "\" to \"" + toPath + "\" successfully");} catch(Exception) {}
			}

			server.c(this.GetSessionId(), fromPath, toPath, false, errorCode, error);
			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			return true;
		}
		
		/// <summary>
		/// Handles SIZE and MDTM only. A value filled in by the start hook is returned at once,
		/// skipping the local lookup and the end hook. Otherwise, with a root path, a missing file
		/// gives 303, SIZE uses S() and MDTM formats c() through FileInfoReader. The end hook then
		/// runs and may still replace the value or the error.
		/// </summary>
		public bool GetFileInfo(string path, string command, string[] value, string[] error)
		{
			int[] errorCode;
			
			errorCode = new int[] {0};

			if (command.Equals("SIZE"))
				server.w(this.GetSessionId(), path, true, value, errorCode, error);
			else if (command.Equals("MDTM"))
				server.S(this.GetSessionId(), path, true, value, errorCode, error);
				
			if(errorCode[0] != 0)
			{
			    this.LogError(errorCode[0], error[0]);
				return false;
			}

			if(value[0].Length > 0)
				return true;
				
			if(this.GetUserRootPath().Length > 0)
			{
				FileItem file = this.GetFileItem(path);
				if(!file.m())
				{
					errorCode[0] = 303;
					error[0] = "The file \"" + path + "\" does not exist.";
				}
				else if(command.Equals("SIZE"))
					value[0] = file.S().ToString();
				else if(command.Equals("MDTM"))
				{
					FileInfoReader reader = new FileInfoReader(file.c());
					value[0] = reader.bO("");
				}
			}

			if (command.Equals("SIZE"))
				server.w(this.GetSessionId(), path, false, value, errorCode, error);
			else if (command.Equals("MDTM"))
				server.S(this.GetSessionId(), path, false, value, errorCode, error);

			if(errorCode[0] != 0)
			{
			    this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			return true;
		}
		
		/// <summary>
		/// A listing is produced in up to three ways, in order: entries from the start hook, text
		/// from the hook, then PathHelper.X on the local directory. Non-empty listing text after
		/// the start hook returns true, skipping both the local listing and the end hook.
		/// maxEntries is -1 without a server.
		/// </summary>
		public bool ListDirectory(string command, string path, string[] listing, string[] error)
		{
			int maxEntries;
			int[] errorCode;
			string[] localPath;
			
			LogInfo("List directory \"" + path + "\"");
			maxEntries = this.server == null ? -1 : server.o();
			errorCode = new int[] {0};
			localPath = new string[] {""};
			if(this.GetUserRootPath().Length > 0)
				localPath[0] = PathHelper.F(GetUserRootPath(), this.GetHomeDirectory(), path);

			fileListing = new FileListing();

			server.f(this.GetSessionId(), path, command, true, localPath, listing, errorCode, error);

			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				fileListing = null;
				return false;
			}

			if (fileListing.Count > 0)
			{
				listing[0] = PathHelper.Q(command, path, NewLine, currentUser, fileListing, maxEntries, this);
				fileListing = null;
			}

			if(listing[0].Length > 0)
				return true;
				
			// An error that PathHelper.X writes into errorCode is checked only after the end hook
			// has run.
			if(!StringUtils.jH(localPath[0]))
				PathHelper.X(localPath[0], path, command, NewLine, listing, currentUser, maxEntries, errorCode, error);

			fileListing = new FileListing();
				
			server.f(this.GetSessionId(), path, command, false, localPath, listing, errorCode, error);

			if(errorCode[0] != 0)
			{
				this.LogError(errorCode[0], error[0]);
				fileListing = null;
				return false;
			}

			if (fileListing.Count > 0)
			{
				listing[0] = PathHelper.Q(command, path, NewLine, currentUser, fileListing, maxEntries, this);
				fileListing = null;
			}
				
			return true;
		}
		
		/// <summary>
		/// With a root path, PathHelper.Q must accept the target or the method returns false with
		/// 203. The directory changes before the end hook runs, so an error reported by that hook
		/// returns false with currentDirectory already updated.
		/// </summary>
		public bool ChangeDirectory(string fromPath, string toPath, string[] error)
		{
			int[] errorCode;
			
			errorCode = new int[] {0};

			server.l(this.GetSessionId(), fromPath, toPath, true, errorCode, error);
			if(errorCode[0] != 0)
			{			    
			    this.LogError(errorCode[0], error[0]);
				return false;
			}

			if(!this.GetUserRootPath().Equals(""))
			{
				if(!PathHelper.Q(this.GetUserRootPath(), GetHomeDirectory(), toPath))
				{
					errorCode[0] = 203;
					error[0] = "Directory \"" + toPath + "\" does not exist.";
					return false;
				}
			}
				
			this.SetCurrentDirectory(toPath);

			server.l(this.GetSessionId(), fromPath, toPath, false, errorCode, error);
			if(errorCode[0] != 0)
			{
			    this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			return true;
		}
		
		/// <summary>
		/// A false p() on the user records 209 before the start hook. With a root path, the
		/// directory is removed only when rw() is true and Q() succeeds; otherwise 207 is recorded
		/// with the local path in the message.
		/// </summary>
		public bool RemoveDirectory(string path, string[] error)
		{
			LogInfo("Remove directory \"" + path + "\"");
			int[] errorCode;
			string localPath;
			FileItem directory;
			
			errorCode = new int[] {0};

			if (!currentUser.p())
			{
				errorCode[0] = 209;
				error[0] = "No permission to remove directory \"" + path + "\" for user \"" + currentUser.R() + "\"";
			}

			server.y(this.GetSessionId(), path, true, errorCode, error);
			if(errorCode[0] != 0)
			{
			    this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			if(this.GetUserRootPath().Length > 0)
			{
				localPath = PathHelper.F(GetUserRootPath(), GetHomeDirectory(), path);
				directory = new FileItem(localPath);
			
				if (directory.rw()) 
				{
					if(!directory.Q())
					{
						errorCode[0] = 207;
						error[0] = "The directory \"" + localPath + "\" cannot be deleted.";
					}
				} 
				else 
				{
					errorCode[0] = 207;
					error[0] = "The directory \"" + localPath + "\" does not exist.";
				}
			}

			server.y(this.GetSessionId(), path, false, errorCode, error);
			if(errorCode[0] != 0)
			{
			    this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			return true;
		}
		
		/// <summary>
		/// A false S() on the user records 209 before the start hook. With a root path, 208 is
		/// recorded only when both rw() and rS() on the local item are false.
		/// </summary>
		public bool CreateDirectory(string path, string[] error)
		{
			LogInfo("Create directory \"" + path + "\"");
			int[] errorCode;
			string localPath;
			FileItem directory;
			
			errorCode = new int[] {0};
			
			if (!currentUser.S())
			{
				errorCode[0] = 209;
				error[0] = "No permission to create directory \"" + path + "\" for user \"" + currentUser.R() + "\"";
			}

			server.x(this.GetSessionId(), path, true, errorCode, error);
			if(errorCode[0] != 0)
			{				    
			    this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			if(this.GetUserRootPath().Length > 0)
			{
				localPath = PathHelper.F(GetUserRootPath(), GetHomeDirectory(), path);
				directory = new FileItem(localPath);
				// An existing directory counts as success here, because rS() is tried only when
				// rw() is false.
				if(!directory.rw() && !directory.rS())
				{
					errorCode[0] = 208;
					error[0] = "Failed to create directory \"" + localPath + "\".";
				}
			}
			
			server.x(this.GetSessionId(), path, false, errorCode, error);
			if(errorCode[0] != 0)
			{
			    this.LogError(errorCode[0], error[0]);
				return false;
			}
				
			return true;
		}
		
		/// <summary>
		/// No server hooks are called. Without a root path, nothing changes and the method returns
		/// true. Otherwise PathHelper.v applies the time and fills error[0] when it fails.
		/// </summary>
		public bool SetModifiedTime(string path, string time, string[] error)
		{
			int[] errorCode;
			string localPath;
			
			errorCode = new int[] {0};
						
			if(this.GetUserRootPath().Length > 0)
			{
				localPath = PathHelper.F(GetUserRootPath(), GetHomeDirectory(), path);
				if(!PathHelper.v(localPath, time, error))
					return false;
			}

			return true;
		}
		
		/// <summary>
		/// Logged only when GetActiveConnectionCount() is at least 1, under the "Info" category.
		/// </summary>
		public void LogInfo(string message)
		{
			if(GetActiveConnectionCount() >= 1)
				server.o(this.GetSessionId(), 1, message, "Info");
		}

		public override void LogError(int code, string message)
		{
			server.OL(this.GetSessionId(), code, message);
		}

		/// <summary>
		/// eec becomes 1 when br() is 1, or when br() is 0 and server.Xs() is not 21; every other
		/// case sets 3. Example: br() 0 with Xs() 990 gives 1, and with Xs() 21 gives 3.
		/// </summary>
		internal override void UpdateEncryptionMode()
		{
			if(br() == 1 || (br() == 0 && this.server.Xs() != 21))
				eec = 1;
			else
				eec = 3;
		}
	}
}
