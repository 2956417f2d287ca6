/*
 * Runs the control channel of one FTP client session: OnDataReceived hands each received line to
 * ProcessCommand, which dispatches on the verb and answers through SendReply or SendResponse. File
 * and directory helpers call the host once with a true flag before the file-system step and once
 * with false after it. Both calls share errorCode and errorMsg arrays, so the host sees the
 * outcome so far and can change it. PASV, EPSV, PORT and EPRT build a TransferSession in
 * CreateDataSession. RETR, STOR, APPE and STOU hand it a stream and set transferFile, which blocks
 * every command but ABOR until OnDataCompleted sends the final reply and clears it.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ConnectionProperties
{
    /// <summary>
    ///  Control connection of a client session on the FTP server.
    /// </summary>
    internal sealed class FtpSession : OftpSessionBase
    {
		/// <summary>
		/// Values compared with tU(). AUTH, USER, PASS, CreateDataSession and ConfigureTlsMode
		/// branch on them.
		/// </summary>
		private const int TlsModeAutomatic = 0;
		private const int TlsModeImplicit = 1;
		private const int TlsModeDisabled = 3;
		private const int TlsModeExplicit = 4;

		/// <summary>
		/// Appended to every reply and used between the lines of the FEAT and HELP texts and of
		/// listings. Because it is public, a change affects all later output of this session.
		/// </summary>
		public string NewLine = "\r\n";
        /// <summary>
        /// Latest data channel, replaced by each PASV, EPSV, PORT or EPRT and null before the first
        /// of them. REST, RETR, STOR, APPE, STOU, the listing commands and the transfer callbacks
        /// all read it.
        /// </summary>
        private TransferSession dataSession = null;
		private IUserAccount account = null;
		private IFtpHost host = null;
		/// <summary>
		/// Name from the last USER command, or "anonymous" when USER came without a parameter. PASS
		/// validates the password against this name.
		/// </summary>
		private string loginName = "";
		private int dataSourcePort = 0;
		/// <summary>
		/// MODE Z state and the level from OPTS MODE Z LEVEL. CreateDataSession copies both into
		/// each new data session, so a change affects only data connections opened afterwards.
		/// </summary>
		private bool modeZEnabled = false;
		private int modeZLevel = 7;
		/// <summary>
		/// Set when AUTH succeeds. In explicit TLS mode, USER and PASS are refused until it is
		/// true.
		/// </summary>
		private bool tlsStarted = false;
		/// <summary>
		/// Set only by a successful PASS and not cleared anywhere in this class. While it is false,
		/// ProcessCommand accepts only the twelve pre-login commands.
		/// </summary>
		private bool loggedIn = false;
		private string sessionId = "";
		private string currentDirectory = "/";
		/// <summary>
		/// Path most recently resolved by RETR, STOR, APPE, STOU, MFMT, DELE or RNFR. RNTO renames
		/// from it, and the progress and completion callbacks report it to the host.
		/// </summary>
		private string pendingFile = "";
		private string remoteHost = "";
		private int dataPort = 0;
		private int sessionState = 0;
		private bool optionFlag = true;
		/// <summary>
		/// Verb of the latest command line. UploadFile and OnDataCompleted compare it with "APPE"
		/// and "STOU" when telling the host which kind of upload ran.
		/// </summary>
		private string lastCommand = "";
		private int transferType = 2;
		/// <summary>
		/// Non-null while a transfer handed to the data session is running. During that time
		/// ProcessCommand answers every command but ABOR with 503. OnDataCompleted clears it
		/// together with transferPhysicalPath.
		/// </summary>
		private string transferFile = null;
		private string transferPhysicalPath = null;
		private bool restartAllowed = true;
		private bool sessionReuseEnabled = true;
		private bool sslReuseRequired = false;
		/// <summary>
		/// Passed to each new data session by CreateDataSession. The setters therefore take effect
		/// only with the next PASV, EPSV, PORT or EPRT.
		/// </summary>
		private int maxTransferChunk = 1048576;
		private int bufferSize = 262144;
		/// <summary>
		/// Updated by ArrayUtil.a() on every received command and sent reply. GetLastActivityTime
		/// also updates it while a data session is busy.
		/// </summary>
		private long lastActivityTime = 0;
		/// <summary>
		/// Built by DownloadFile and UploadFile. Each stream is handed to the data session and set
		/// back to null in the same call, so none carries over to the next command.
		/// </summary>
		private ByteStream sendStream = null;
		private ByteStream receiveStream = null;
		/// <summary>
		/// ListDirectory creates a new list before each host listing call. If the list holds
		/// entries after the call, they are formatted into the listing text and the field is set
		/// back to null.
		/// </summary>
		private NodeList listedEntries = null;
		/// <summary>
		/// Bytes set through SetUploadData. When non-empty, DownloadFile sends them instead of any
		/// file on disk.
		/// </summary>
		private byte[] uploadData = EmptyBytes.f;
		/// <summary>
		/// Remote IP of the control socket. IsPeerAddress requires every PORT or EPRT address to
		/// match it.
		/// </summary>
		private System.Net.IPAddress peerAddress = null;

		/// <summary>
		/// Creates a session with no host, socket or peer address. Clone uses it, so a clone's
		/// IsPeerAddress returns false for every address.
		/// </summary>
		public FtpSession()
            : base(null, null, null, null)
        {
		}        

		/// <summary>
		/// Keeps the host and records the socket's remote IP when the endpoint is an IPEndPoint. If
		/// reading the endpoint throws, peerAddress stays null and later PORT or EPRT commands get
		/// 500.
		/// </summary>
		public FtpSession(IFtpHost ftpHost, Socket socket, Object state, string remoteAddress)
			: base(ftpHost, socket, state, remoteAddress)
		{
			host = ftpHost;
			try
			{
				if (socket != null && socket.RemoteEndPoint is System.Net.IPEndPoint)
				{
					peerAddress = ((System.Net.IPEndPoint)socket.RemoteEndPoint).Address;
				}
			}
			catch (Exception)
			{
				peerAddress = null;
			}
		}   

		public string GetSessionId()
		{
			string result = sessionId;
			return result;
		}

		public string GetUserName()
		{
            // Empty when no account is set. The file helpers treat an empty name as "no user":
            // they skip the physical file step and leave the work to the host callbacks.
            string result = account == null ? "" : account.k();
			return result;
		}

		public string GetHomeDirectory()
		{
			// Uses "/" when there is no account or when StringUtil.Gp returns true for the
			// account's l() value; otherwise it returns l() unchanged.
			string result = account == null || StringUtil.Gp(account.l()) ? "/" : account.l();
			return result;
		}
		
		public string GetCurrentDirectory()
		{
			string result = currentDirectory;
			return result;
		}
		
		public string GetPendingFile()
		{
			string result = this.pendingFile;
			return result;
		}
		
		public string GetRemoteHost()
		{
			string result = remoteHost;
			return result;
		}
		
		public int GetDataPort()
		{
			int result = dataPort;
			return result;
		}
		
		public override int GetSessionState()
		{
			int result = sessionState;
			return result;
		}

		public bool IsTlsActive()
		{
			bool result = tlsStarted;
			return result;
		}
		
		public bool IsRestartAllowed()
		{
			bool result = restartAllowed;
			return result;
		}
		
		public bool IsSessionReuseEnabled()
		{
			bool result = sessionReuseEnabled;
			return result;
		}
		
		public bool GetSslReuseRequired()
		{
			bool result = sslReuseRequired;
			return result;
		}

		public byte[] GetUploadData()
		{
			byte[] result = uploadData;
			return result;
		}

		public override int GetLogLevel()
        {
            // Level 0 without a host, which keeps the level-gated output of LogInfo, SendResponse
            // and ProcessCommand off.
            int result = host == null ? 0 : host.EI();
            return result;
        }

		public void SetSessionId(string value)
		{
			sessionId = value;
		}
		
		public void SetCurrentDirectory(string value)
		{
			currentDirectory = value;
		}
		
		public void SetRemoteHost(string value)
		{
			remoteHost = value;
		}
		
		public void SetDataPort(int value)
		{
			dataPort = value;
		}
		
		public override void SetSessionState(int value)
		{
			sessionState = value;
		}

		public void SetSslReuseRequired(bool value)
		{
			sslReuseRequired = value;
		}

		public void SetMaxTransferChunk(int value)
		{
			maxTransferChunk = value;
		}
		
		public void SetBufferSize(int value)
		{
			bufferSize = value;
		}
		
		public void SetUploadData(byte[] value)
		{
			uploadData = value;
		}
		
		/// <summary>
		/// Copies only the directory, path, state and option fields into a session made by the
		/// parameterless constructor. Account, host, data session, login and TLS flags, streams and
		/// peer address keep that constructor's defaults.
		/// </summary>
		public override Object Clone()
		{
			FtpSession copy = new FtpSession();
			copy.sessionId = sessionId;
			copy.currentDirectory = currentDirectory;
			copy.pendingFile = this.pendingFile;
			copy.remoteHost = remoteHost;
			copy.dataPort = dataPort;
			copy.sessionState = sessionState;
			copy.optionFlag = optionFlag;
			copy.lastCommand = lastCommand;
			copy.transferType = transferType;
			copy.restartAllowed = restartAllowed;
			copy.sessionReuseEnabled = this.sessionReuseEnabled;

			object result = copy;
			return result;
		}

		/// <summary>
		/// The account is stored before GetHomeDirectory is called because that method reads it.
		/// The working directory starts at the home and pendingFile is cleared. A non-empty m()
		/// value that is longer than the home and starts with it becomes the starting directory
		/// instead. Example: home "/users/a" with m() "/users/a/in" starts in "/users/a/in"; m()
		/// "/other" is ignored.
		/// </summary>
		public void SetAccount(IUserAccount loginUser)
		{
			account = loginUser;
			currentDirectory = this.GetHomeDirectory();
			this.pendingFile = "";

            string dir;
            if (loginUser != null)
            {
                dir = loginUser.m();
                if (! StringUtil.Gp(dir))
                {
                    if (dir.Length > currentDirectory.Length && dir.StartsWith(currentDirectory, StringComparison.Ordinal))
                    {
                        currentDirectory = dir;
                    }
                }
            }
        }

		public IUserAccount GetAccount()
		{
			IUserAccount result = account;
			return result;
		}

		/// <summary>
		/// While a data session exists and is not idle, the stamp is refreshed on each call. A long
		/// transfer on a quiet control line therefore still counts as recent activity.
		/// </summary>
		public long GetLastActivityTime()
		{
			if (dataSession != null && ! dataSession.IsIdle())
			{
				lastActivityTime = ArrayUtil.a();
			}

			long result = lastActivityTime;
			return result;
		}
		
		/// <summary>
		/// With a transfer running, AbortTransfer reports code 210 through OnDataCompleted, and
		/// that path answers with 421 when an error code remains. Otherwise 421 is sent directly.
		/// The state then becomes 5 before nb(false) is called.
		/// </summary>
		public void Disconnect()
		{
			if (transferFile != null && dataSession != null)
			{
				AbortTransfer(210, "Disconnected by the server.");
			}
			else
			{
				SendReply(421, "Disconnected by the server.");
			}

			SetSessionState(5);
            nb(false); 
		}

        /// <summary>
        /// Passes the whole received block, as the string returned by StringUtil.kX, to
        /// ProcessCommand as one command line. The stop flag is not read.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool stop)
        {
            this.ProcessCommand(StringUtil.kX(data));
        }
		
		public void SendReply(int resultCode, string replyMsg)
		{
			SendResponse(resultCode, replyMsg, true);
		}

		/// <summary>
		/// A positive code is put in front of the text. With doErrorCounter true a space separates
		/// them, as in "200 OK". With false nothing is inserted, so a text starting with "-"
		/// becomes a multi-line reply: FEAT produces "211-Extensions supported:" and ends with its
		/// own "211 END" line. A code of 0 or less sends the text as it is.
		/// </summary>
		public void SendResponse(int resultCode, string replyMsg, bool doErrorCounter)
		{
			// Sending counts as activity, just as receiving does in ProcessCommand.
			lastActivityTime = ArrayUtil.a();

			if (resultCode > 0)
			{
				replyMsg = resultCode + (doErrorCounter ? " " : "") + 
					replyMsg; // append resultCode
			}

			// Only the text written to the socket gets NewLine. The copies given to the host and
			// to the level 2 trail do not.
			this.Uw(StringUtil.kR(replyMsg + NewLine));
			this.host.D(GetSessionId(), 1, replyMsg); 
			if (GetLogLevel() >= 2)
			{
				this.host.k(GetSessionId(), 2,
					"Send " + replyMsg, "PITrail"); 
			}
		}

        /// <summary>
        /// The line is logged (with any PASS password masked), then checked against the transfer
        /// gate and the login gate before dispatch. Verbs are matched with case-sensitive Equals,
        /// so "user" is not recognised as USER: before login it gets 530, and after login it goes
        /// to the host's unrecognised-command handling.
        /// </summary>
        public void ProcessCommand(string fireRequestLine)
        {
			lastActivityTime = ArrayUtil.a();

            // Only one trailing CRLF is removed. A line ending in a bare LF keeps that character
            // in its last field.
            if (fireRequestLine.EndsWith("\r\n", StringComparison.Ordinal))
            {
                fireRequestLine = StringUtil.k(fireRequestLine, 0, fireRequestLine.Length - 2);
            }

            // Parse the command line
            int spaceIndex = fireRequestLine.IndexOf(" ", StringComparison.Ordinal);
            string[] cmdAndParams;
            // When there is no space, or the space is the first character, the whole line is the
            // command and there are no parameters. Otherwise the line is cut at the first space,
            // so "STOR my file.txt" gives the command "STOR" and the parameter "my file.txt".
            if (spaceIndex <= 0)
            {
                cmdAndParams = new string[]{ fireRequestLine };
            }
            else
            {
                cmdAndParams = new string[]{ StringUtil.k(fireRequestLine, 0, spaceIndex),
                    StringUtil.AF(fireRequestLine, spaceIndex + 1) };
            }
			// Is 0 or 1, since the split yields at most two elements; commands that take a
			// parameter test it against 1.
			int cmdAndParamCount = cmdAndParams.Length - 1;
			string cmd = cmdAndParams[0];
			string cmdParams = cmdAndParamCount > 0 ? cmdAndParams[1] : "";

			string log = fireRequestLine;
			lastCommand = cmd;
			// The text given to the host and the trail shows "PASS *****" instead of the password.
			if (cmd.Equals("PASS"))
			{
				log = cmd + " *****";
			}
			this.host.D(GetSessionId(), 0, log);
			if (GetLogLevel() >= 2)
			{
				this.host.k(GetSessionId(), 2, "Recv " + log, "PITrail"); 
			}

			// While transferFile is set, everything except ABOR is refused with 503. This check
			// comes before the login check.
			if (transferFile != null && ! cmd.Equals("ABOR"))
			{				
				this.SendReply(503, "Bad sequence of commands.");
			}
			else if (loggedIn == false && !(cmd.Equals("USER") || cmd.Equals("PASS") || cmd.Equals("QUIT") ||
				cmd.Equals("AUTH") || cmd.Equals("SYST") || cmd.Equals("HELP") || cmd.Equals("NOOP") ||
				cmd.Equals("FEAT") || cmd.Equals("OPTS") || cmd.Equals("CLNT") || cmd.Equals("PBSZ") ||
					cmd.Equals("PROT")))
			{
				// Reached for any command other than the twelve pre-login ones (USER, PASS, QUIT,
				// AUTH, SYST, HELP, NOOP, FEAT, OPTS, CLNT, PBSZ, PROT) while loggedIn is false.
				this.SendReply(530, "Please log in with USER and PASS first.");
			}
			else
			{				
				if (cmd.Equals("ABOR"))
				{
					// Passing -1 lets AbortTransfer choose 204 or 206 when a transfer was running.
					// In that case OnDataCompleted may send its own reply before this 226. No
					// reply is sent when AbortTransfer returns false.
					if (AbortTransfer(-1, "Connection closed; transfer aborted."))
					{
						SendReply(226, "ABOR command successful");
					}
				}
				else if (cmd.Equals("AUTH"))
				{
					// AUTH is refused in implicit and disabled modes. In the other modes, 234 is
					// sent over the plain connection first, and only then is tlsStarted set and Qt
					// called.
					if (this.tU() == TlsModeImplicit)
					{
						SendReply(421, "The TLS mode is implicit. Please change it to automatic or explicit.");
					}
					else if (this.tU() == TlsModeDisabled)
					{
						SendReply(421, "TLS is disabled.");
					}
					else
					{
						SendReply(234, "Starting TLS...");
						tlsStarted = true;
						// The timeout starts as base.E when dxt is positive, otherwise 20. A
						// positive EA() value replaces either of them.
						int timeout = dxt > 0 ? base.E : 20;
						if (EA() > 0)
						{
							timeout = EA();
						}
						Qt(timeout);
					}
				}
				else if (cmd.Equals("CLNT"))
				{
					if (cmdAndParamCount == 0)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						SendReply(200, "Don't care");
					}
				}
				else if (cmd.Equals("OPTS"))
				{
					if (cmdAndParamCount == 0)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						// Only two forms are accepted. "UTF8 ON" or "UTF-8 ON" (two fields) gets
						// 202. "MODE Z LEVEL n" (four fields) stores n. Any other form gets 502.
						string[] optCmdParams = StringUtil.y(cmdAndParams[1], " ", true, false);
						int optCmdParamsCount = optCmdParams.Length;
						if (optCmdParamsCount == 2 &&
							(optCmdParams[0].Equals("UTF8") || optCmdParams[0].Equals("UTF-8")) &&
							optCmdParams[1].Equals("ON"))
						{
							SendReply(202, "UTF8 mode is always enabled. No need to send this command.");
						}
						else if (optCmdParamsCount == 4 && optCmdParams[0].Equals("MODE") &&
							optCmdParams[1].Equals("Z") && optCmdParams[2].Equals("LEVEL"))
						{
							try
							{
								// The level is stored only if parsing succeeds; a failed parse
								// leaves the old level and replies 501. It reaches data sessions
								// created afterwards.
								modeZLevel = (int)StringUtil.kB(optCmdParams[3]);
								SendReply(200, "Set MODE 'Z' LEVEL '" + modeZLevel + "' successfully.");
							}
							catch (Exception)
							{
								SendReply(501, "Syntax error in parameters or arguments \"" + optCmdParams[3] + "\"");
							}
						}
						else
						{
							SendReply(502, "Command not implemented");
						}
					}
				}
				else if (cmd.Equals("USER"))
				{
					// In explicit TLS mode both USER and PASS require a completed AUTH.
					if (tlsStarted == false && this.tU() == TlsModeExplicit)
					{
						SendReply(503, "Use AUTH first");
					}
					else
					{
						loginName = cmdAndParamCount > 0 ? cmdAndParams[1] : "anonymous";
						SendReply(331, "Password required for " + loginName);
					}
				}
				else if (cmd.Equals("PASS"))
				{
					if (tlsStarted == false && this.tU() == TlsModeExplicit)
					{
						SendReply(503, "Login with USER first");
					}
					else
					{
						string password = cmdAndParamCount > 0 ? cmdAndParams[1] : "";
						// loggedIn is set only when ValidateCredentials accepts the password for
						// the stored name. A PASS without a prior USER is checked against an empty
						// name.
						if (this.ValidateCredentials(loginName, password))
						{
							SendReply(230, "Logged on");
							this.loggedIn = true;
						}
						else
						{
							SendReply(530, "Login or password incorrect!");
						}
					}
				}
                else if (cmd.Equals("PASV")) // 227 Entering Passive Mode
                {
					// Both passive forms build a passive data session first, then report where it
					// listens. EPSV reports only the port.
					CreateDataSession(true, null);
					SendReply(227, "Entering Passive Mode " + GetPassiveAddress(false));
				}
                else if (cmd.Equals("EPSV")) // 229 Entering Extended Passive Mode
				{
					CreateDataSession(true, null);
					SendReply(229, "Entering extended Passive Mode " + GetPassiveAddress(true));
				}
				else if (cmd.Equals("PORT")) // 200 PORT command successful
				{
					// PORT is refused with 421 when the host's y() returns false. It also needs
					// exactly one parameter, an address that parses, and an IP that matches the
					// control connection's peer.
					if (this.host != null && ! this.host.y())
					{
						SendReply(421, "ActiveMode is disabled. Please enable it.");
					}
					else if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						// The result has the form "host port"; null means the text did not parse.
						string addr = ParseActiveAddress(cmdAndParams[1], false);
						if (addr == null)
						{
							SendReply(451, "Failed to parse address \"" + cmdAndParams[1] + "\".");
						}
						else if (! IsPeerAddress(addr))
						{
							// An address that parses but is not the control connection's peer IP
							// is refused, and no data session is built.
							SendReply(500, "Illegal PORT command.");
						}
						else
						{
							this.CreateDataSession(false, addr);
							SendReply(200, 
								"Entering Active Mode, PORT command successful.");
						}
					}
				}
				else if (cmd.Equals("EPRT")) // 200 EPRT command successful
				{					
					if (this.host != null && ! this.host.y())
					{
						SendReply(421, "ActiveMode is disabled. Please enable it.");
					}
					else if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						// Same checks as PORT, but the parameter uses the "|"-separated EPRT form.
						string addr = ParseActiveAddress(cmdAndParams[1], true);
						if (addr == null)
						{
							SendReply(451, "Failed to parse address \"" + cmdAndParams[1] + "\".");
						}
						else if (! IsPeerAddress(addr))
						{
							SendReply(500, "Illegal EPRT command.");
						}
						else
						{
							this.CreateDataSession(false, addr);
							SendReply(200, 
								"Entering Active Mode, EPRT command successful.");
						}
					}
				}
				else if (cmd.Equals("SYST")) //  215
				{
					// An empty text from the host's u() is replaced by "Windows".
					string sysDesc = this.host.u();
					if (sysDesc.Length == 0)
					{
						sysDesc = "Windows";
					}
					SendReply(215, sysDesc);
				}
				else if (cmd.Equals("FEAT")) // 211
				{
					// The MODE Z line is listed only when a host exists and its a() returns true,
					// the same test MODE Z uses.
					bool supportsModeZ = (this.host != null && this.host.a());
					string lines = "-Extensions supported:" +
						NewLine +
						" MDTM" +
						NewLine +
						" REST STREAM" + // -- https://tools.ietf.org/html/rfc3659#page-10
						NewLine +
						" SIZE" +
						NewLine +
						(supportsModeZ ? (" MODE Z" + NewLine) : "") +
						" MLST type*;size*;modify*;" + NewLine +
						" MLSD" +
						NewLine +
						" AUTH TLS" +
						NewLine +
						" PROT" + // -- https://tools.ietf.org/html/rfc4217#page-5
						NewLine +
						" PBSZ" + // -- https://tools.ietf.org/html/rfc2228#page-10
						NewLine +
						" UTF8" +
						NewLine +
						" CLNT" + // -- https://tools.ietf.org/html/rfc2640#page-14
						NewLine +
						" MFMT" +
                        NewLine + // -- https://tools.ietf.org/html/draft-somers-ftp-mfxx
                        " EPSV" +
                        NewLine + // --  https://tools.ietf.org/html/rfc2428#page-3
                        " EPRT" +
                        NewLine + // --  https://tools.ietf.org/html/rfc2428#page-2
						"211 END";
					// doErrorCounter false puts "211" directly before the leading "-", which makes
					// this a multi-line reply.
					SendResponse(211, lines, false);
				}
				else if (cmd.Equals("PWD")) // 257
				{
					SendReply(257, "\"" + currentDirectory + "\" is the current directory.");
				}				
				else if (cmd.Equals("CWD"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						// The target is resolved against the current directory. On success, the
						// reply shows GetCurrentDirectory() as ChangeDirectory left it.
						string dir = PathHelper.V(this.GetCurrentDirectory(), cmdAndParams[1]);
						string[] msg = new string[]{""};
						if (this.ChangeDirectory(this.GetCurrentDirectory(), dir, msg))
						{
							SendReply(250, "\"" + this.GetCurrentDirectory() + "\" is the current directory.");
						}
						else
						{
							SendReply(450, "Failed to change directory - " + msg[0]);
						}
					}
				}
				else if (cmd.Equals("CDUP"))
				{
					if (cmdAndParamCount > 0)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						bool result = false;
						// A parent exists only while the current path is longer than the home.
						// Example: home "/home", current "/home/a/b": the last "/" is at index 7,
						// giving "/home/a", which starts with "/home", so it is accepted. If
						// current equals home, the reply is 450 "No parent directory".
						if (this.GetCurrentDirectory().Length > this.GetHomeDirectory().Length)
						{
							int parentIndex = this.GetCurrentDirectory().LastIndexOf("/", StringComparison.Ordinal);
							if (parentIndex >= 0)
							{
								string dir = StringUtil.k(this.GetCurrentDirectory(), 0, parentIndex);
								// A last "/" at index 0 means the parent is the root. For example,
								// "/a" becomes "/".
								if (parentIndex == 0)
								{
									dir = "/";
								}
								if (dir.StartsWith(this.GetHomeDirectory(), StringComparison.Ordinal))
								{
									string[] msg = new string[]{""};
									if (this.ChangeDirectory(this.GetCurrentDirectory(), dir, msg))
									{
										SendReply(200, "CDUP successful." +
											"\"" + this.GetCurrentDirectory() + "\" is the current directory.");
									}
									else
									{
										SendReply(450, "Field to CDUP - " + msg[0]);
									}
									// result is set even when ChangeDirectory fails, because that
									// failure already sent its own 450.
									result = true;
								}
							}
						}

						if (! result)
						{
							SendReply(450, "Failed to CDUP. No parent directory.");
						}
					}
				}
				else if (cmd.Equals("REST")) // 350 Restart command successful
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else if (dataSession == null || dataSession.IsIdle())
					{
						SendReply(503, "Bad sequence of commands.");
					}
					else
					{
						try
						{
							// A value that does not parse, or a failure while storing it, is
							// answered with 503 rather than 501.
							long offset = StringUtil.kB(cmdAndParams[1]);
							dataSession.SetResumeOffset(offset);
							SendReply(350, "Restarting at " + offset + ". Send STOR or RETR");
						}
						catch (Exception)
						{
							SendReply(503, "Bad sequence of commands.");
						}
					}
				}
				else if (cmd.Equals("RETR"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						// pendingFile is set before the transfer so the host callbacks can report
						// this path.
						this.pendingFile = file;

						// The 150 reply goes out before waiting for the data connection, which is
						// the point at which the client opens it.
						SendReply(150, "Opening data channel for download from server of file \"" + file + "\"");
						WaitForDataConnection();

						// 0 means the transfer finished here, and 1 means it failed with
						// errorMsg[0] as the reason. 2 means it was handed to the data session; no
						// reply is sent here, and the final one comes from OnDataCompleted.
						int result = this.DownloadFile(file, errorMsg);
						if (result == 0)
						{
							SendReply(226, "Successfully transferred \"" + file + "\"");
						}
						else if (result == 1)
						{
							SendReply(450, "Failed to download file \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("STOR"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						this.pendingFile = file;

						SendReply(150, "Opening data channel for upload to server of file \"" + file + "\"");
						WaitForDataConnection();

						// STOR neither appends nor asks for a unique name.
						int result = this.UploadFile(file, false, false, errorMsg, null);
						if (result == 0)
						{
							SendReply(226, "Successfully transferred \"" + file + "\"");
						}
						else if (result == 1)
						{
							SendReply(450, "Failed to upload file \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("APPE"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						this.pendingFile = file;

						SendReply(150, "Opening data channel for upload to server of file \"" + file + "\"");
						WaitForDataConnection();

						// APPE opens the target in append mode.
						int result = this.UploadFile(file, true, false, errorMsg, 
							null);
						if (result == 0)
						{
							SendReply(226, "Successfully transferred \"" + file + "\"");
						}
						else if (result == 1)
						{
							SendReply(450, "Failed to upload file \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("STOU"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						string[] targetFile = new string[]{file};
						this.pendingFile = file;

						SendReply(150, "Opening data channel for upload to server of file \"" + file + "\"");
						WaitForDataConnection();

						// STOU passes true for both append and unique name. UploadFile writes the
						// name it chose into targetFile[0], and the 226 reply reports that name.
						int result = this.UploadFile(file, true, true, errorMsg, targetFile);
						if (result == 0)
						{
							SendReply(226, "Successfully transferred \"" + file + "\" to \"" +
								targetFile[0]+"\"");
						}
						else if (result == 1)
						{
							SendReply(450, "Failed to upload file \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("MFMT")) // 213
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						// MFMT expects exactly two fields, the time first and then the path. The
						// 213 reply echoes the time given by the client.
						string[] members = StringUtil.y(cmdAndParams[1], " ", true, false);
						if (members.Length != 2)
						{
							SendReply(501, "Syntax error in parameters or arguments");
						}
						else
						{
							string file = ResolvePath(members[1]);
							string[] errorMsg = new string[]{""};
							this.pendingFile = file;

							if (this.CanAccessPath(file, members[0], errorMsg))
							{
								SendReply(213, "modify=" + members[0] + ";" + file);
							}
							else
							{
								SendReply(450, "Failed to set modified time for \"" + file + "\" - " + errorMsg[0]);
							}
						}
					}
				}
				else if (cmd.Equals("MDTM")) // 213
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						string[] timeResult = new string[]{""};

						// The file info result arrives in timeResult[0] and is sent as the whole
						// 213 text.
						if (this.GetFileInfo(file, cmd, timeResult, errorMsg))
						{
							SendReply(213, timeResult[0]);
						}
						else
						{
							SendReply(550, "Failed to get file modified time for \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("DELE"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						this.pendingFile = file;

						if (this.DeleteFile(file, errorMsg))
						{
							SendReply(250, "File \"" + file + "\" was deleted successfully.");
						}
						else
						{
							SendReply(450, "Failed to delete file \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("RMD"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						// RMD and MKD resolve the path against the current directory, as
						// ResolvePath does.
						string dir = PathHelper.V(this.GetCurrentDirectory(), cmdAndParams[1]);
						string[] errorMsg = new string[]{""};

						if (this.RemoveDirectory(dir, errorMsg))
						{
							SendReply(250, "Directory \"" + dir + "\" was deleted successfully.");
						}
						else
						{
							SendReply(450, "Failed to remove directory \"" + dir + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("MKD"))
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string dir = PathHelper.V(this.GetCurrentDirectory(), cmdAndParams[1]);
						string[] errorMsg = new string[]{""};

						if (this.CreateDirectory(dir, errorMsg))
						{
							SendReply(257, "Directory \"" + dir + "\" was created successfully.");
						}
						else
						{
							SendReply(450, "Failed to create directory \"" + dir + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("RNFR")) // 350
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						this.pendingFile = file;

						// Without a user name there is no physical file to check, so RNFR answers
						// 350 without checking. With one, a file whose o() returns false gets 550.
						if (this.GetUserName().Length > 0)
						{
							FileLocator fileObj = GetVirtualFile(file);
							if (! fileObj.o())
							{
								SendReply(550, "\"" + file + "\" not found.");
							}
							else
							{
								SendReply(350, "\"" + file + "\" exists, ready for destination name.");
							}
						}
						else
						{
							SendReply(350, "\"" + file + "\" exists, ready for destination name.");
						}
					}
				}
				else if (cmd.Equals("STRU")) //  200
				{
					// STRU, MODE and PROT compare parameters in upper case, so "f" is accepted
					// like "F". TYPE does not convert the case.
					if (cmdAndParamCount == 1 && cmdAndParams[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("F"))
					{
						SendReply(200, "Set STRU 'F' successfully.");
					}
					else
					{
						SendReply(504, "STRU don't support parameters other than 'F'.");
					}
				}
				else if (cmd.Equals("MODE")) //  200
				{
					if (cmdAndParamCount == 1 && cmdAndParams[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S"))
					{
						SendReply(200, "Set MODE 'S' successfully.");
					}
					else if (cmdAndParamCount == 1 && cmdAndParams[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("Z"))
					{
						// MODE Z is enabled only when a host exists and its a() returns true.
						// Otherwise the flag is cleared and 504 is sent.
						if (this.host != null && this.host.a())
						{
							modeZEnabled = true;
							SendReply(200, "Set MODE 'Z' successfully.");
						}
						else
						{
							modeZEnabled = false;
							SendReply(504, "MODE Z not enabled");
						}
					}
					else
					{
						SendReply(504, "MODE don't support parameters other than 'S' and 'Z'.");
					}
				}
				else if (cmd.Equals("RNTO")) //  250
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string toFile = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};

						// The source is whatever pendingFile holds. Any RETR, STOR, APPE, STOU,
						// MFMT or DELE between RNFR and RNTO replaces it.
						if (this.RenameFile(this.pendingFile, toFile, errorMsg))
						{
							SendReply(250, "Renamed \"" + this.pendingFile + "\" to \"" + toFile +
								"\" successfully.");
						}
						else
						{
							SendReply(450, "Failed to rename \"" + this.pendingFile + 
								"\" to \"" + toFile + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("SIZE")) // 213
				{
					if (cmdAndParamCount != 1)
					{
						SendReply(501, "Syntax error in parameters or arguments");
					}
					else
					{
						string file = ResolvePath(cmdAndParams[1]);
						string[] errorMsg = new string[]{""};
						string[] sizeResult = new string[]{""};

						if (this.GetFileInfo(file, cmd, sizeResult, errorMsg))
						{
							SendReply(213, sizeResult[0]);
						}
						else
						{
							SendReply(450, "Failed to get size of \"" + file + "\" - " + errorMsg[0]);
						}
					}
				}
				else if (cmd.Equals("TYPE")) // 200
				{
					if (cmdAndParamCount == 1 && 
						(cmdAndParams[1].Equals("A") || cmdAndParams[1].Equals("I")))
					{
						// Only upper-case "A" and "I" are accepted. "A" gives 1 and "I" gives 2.
						transferType = cmdAndParams[1].Equals("A") ? 1 : 2;
						SendReply(200, "Type set to " + cmdAndParams[1]);
					}
					else
					{
						SendReply(501, "Unsupported type. Supported types are 'I' and 'A'");
					}
				}
				else if (cmd.Equals("NLST") || cmd.Equals("LIST") || cmd.Equals("MLSD"))
				{
					string[] strListing = new string[]{""};
					// Without a parameter, the empty string resolves to the current directory.
					string dir = cmdAndParamCount == 1 ? cmdAndParams[1] : "";
					string file = ResolvePath(dir);
					string[] errorMsg = new string[]{""};

					SendReply(150, "Opening data channel for directory listing of \"" + file + "\"");
					WaitForDataConnection();

					if (this.ListDirectory(cmd, file, strListing, errorMsg))
					{
                        // The listing text becomes the data to send. EP() is called repeatedly
                        // until the data session no longer reports IsReadyToSend, and only then is
                        // 226 sent.
                        dataSession.SetSendData(StringUtil.kR(strListing[0]));
                        while (dataSession.IsReadyToSend())
                        {
                            EP();
                        }
                        SendReply(226, "Successfully transferred \"" + file + "\"");
					}
					else
					{
						SendReply(503, "Failed to list directory - " + errorMsg[0]);
					}
				}
				else if (cmd.Equals("MLST"))
				{
					string[] strListing = new string[]{ "" };
					string dir = cmdAndParamCount == 1 ? cmdAndParams[1] : "";
					string file = ResolvePath(dir);
					string[] errorMsg = new string[]{""};

					if (this.ListDirectory(cmd, file, strListing, errorMsg))
					{
						// MLST sends its listing on the control connection, with no 150 and no
						// data channel. Code -1 sends the text as it is.
						SendReply(-1, strListing[0]);
                    }
					else
					{
						SendReply(503, "Failed to list directory - " + errorMsg[0]);
					}
				}
				else if (cmd.Equals("HELP"))
				{
					string lines = 
						"-The following commands are recognized:" +
						NewLine +
						" ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD" +
						NewLine +
						" DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" +
						NewLine +
						" MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS" +
						NewLine +
						" PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" +
						NewLine +
						" RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU" +
						NewLine +
						" SYST   TYPE   USER" +
						NewLine +
						"214 Have a nice day.";
					SendResponse(214, lines, false);
				}
				else if (cmd.Equals("ALLO"))
				{
					// ALLO and ACCT are acknowledged with 202 without acting on any parameter.
					SendResponse(202, "OK", false);
				}
				else if (cmd.Equals("ACCT"))
				{
					SendResponse(202, "OK", false);
				}
				else if (cmd.Equals("NOOP"))
				{
					SendResponse(200, "OK", false);
				}
				else if (cmd.Equals("PBSZ"))
				{
					SendReply(200, "OK");
				}
				else if (cmd.Equals("PROT"))
				{
					// Level C gets 534, and S or E get 536. Any other value, or no parameter at
					// all, gets 200.
					if (cmdAndParamCount == 1 && cmdAndParams[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("C"))
					{
						SendReply(534, "Protection level C not allowed");
					}
					else if (cmdAndParamCount == 1 && 
						(cmdAndParams[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S") || cmdAndParams[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("E")))
					{
						SendReply(536, "Protection level " + cmdAndParams[1] + " not supported");
					}
					else
					{
						SendReply(200, "OK");
					}
				}
				else if (cmd.Equals("QUIT")) // 221 Goodbye
				{
					// A running transfer is aborted with code 210 before 221 is sent. The
					// connection itself is not closed here.
					AbortTransfer(210, "Disconnected by the client");
					SendReply(221, "Goodbye");
				}
				else
				{
					// The host's r() receives the default "500 …" text in a one-element array it
					// may replace. Code -1 sends the final text as it is, so it must carry its own
					// reply code.
					string[] resultMsg = new string[]{"500 Command \"" + cmd + "\" Unrecognized"};
					this.host.r(GetSessionId(), cmd, cmdParams, resultMsg);
					SendReply(-1, resultMsg[0]);
				}
			}
		}

		/// <summary>
		/// Builds a new TransferSession from this session's settings. The previous one is replaced
		/// without being destroyed here. An active session connects to requestedAddr, in the "host
		/// port" form produced by ParseActiveAddress; a passive one takes its settings from the
		/// host. Start then begins the connection.
		/// </summary>
		private void CreateDataSession(bool passiveMode, string requestedAddr)
		{
            dataSession = new TransferSession(this, dxr);
            dataSession.Qo(this.host.tS());
            // When dyl is non-empty, nL(cY()) is applied both before the try block and again at
            // its end.
            if (! StringUtil.Gp(dyl))
            {
                dataSession.nL(cY());
			}
            // Set to dataSourcePort here; active mode later overwrites it with 20.
            dataSession.nK(dataSourcePort);
            dataSession.SetModeZ(modeZEnabled);
            dataSession.SetModeZLevel(modeZLevel);
            try
            {
                dataSession.Up(hC());
                dataSession.p(false);
                dataSession.TR(GetSessionState());
                dataSession.nJ(EA());
                dataSession.Um(hF());
                dataSession.Qf(this.tQ());
                dataSession.ap(Sh());
                dataSession.aU(SN());
                dataSession.aa(Sg());
                dataSession.nd(this.cI());
                dataSession.nA(bufferSize);
                dataSession.nU(maxTransferChunk);
                dataSession.Qm(En());
                dataSession.ao(SA());
                dataSession.TT(((EmptyBytes)this).e());
                ((EmptyBytes)dataSession).y(Es());
                dataSession.B(base.r());
                dataSession.D(((FtpSocketBase)this).V());
                dataSession.ng(this.cL());
                dataSession.o(Q());
                dataSession.H(((EmptyBytes)this).X);
                dataSession.dp(hE());
                dataSession.@do(hN());
                dataSession.dk(hg());
                dataSession.dm(hX());
                dataSession.y(this.k());
                dataSession.t(base.m());
                dataSession.j(((FtpStateBase)this).D());
                dataSession.w(base.w());
                dataSession.dV(hL());
                dataSession.Qg(IsRestartAllowed());
                // Passes 0 when TLS is active on the control channel or the mode is implicit,
                // otherwise 3.
                dataSession.Qc(tlsStarted || this.tU() == TlsModeImplicit ? 0 : 3);
                dataSession.QL(false);
                dataSession.QZ(this.tF());
                dataSession.nq(ER());
				dataSession.QE(this);
				dataSession.Qy(tk());
				dataSession.dzp = dzp;
				dataSession.l(((FtpSocketBase)this).S());
				dataSession.a(this.N());
				dataSession.Qk(tX());
				dataSession.Qx(tZ());
				// These three settings, including the SSLRequireReuseSSLSession text, are passed
				// only when session reuse is enabled.
				if (this.IsSessionReuseEnabled())
				{
					dataSession.dy(hQ());
					dataSession.m(base.V());
					dataSession.TE("SSLRequireReuseSSLSession=" + (GetSslReuseRequired() ? "True" : "False"));
				}
				if (! StringUtil.Gp(dyl))
				{
					dataSession.nL(cY());
				}
			}
			catch (EdiException x)
			{
				// An EdiException in the settings block is reported through LogEvent, and setup
				// continues with the data session as configured so far.
				LogEvent(x.G(), x.D());
			}

			if (! passiveMode)
			{
				// requestedAddr must hold at least two space-separated fields: the host and then
				// the port.
				string[] members = StringUtil.y(requestedAddr, " ", true, false);
				dataSession.nK(20);
				dataSession.nf(members[0]);
				dataSession.Uo((int)StringUtil.kB(members[1]));
			}
			else if (this.host != null)
			{
				// In passive mode, the host's Q() and o() values are passed on when a host exists.
				dataSession.i(this.host.Q());
				((IDataChannel)dataSession).m(this.host.o());
			}

			dataSession.Start(passiveMode);
		}
		
		/// <summary>
		/// Calls EP() repeatedly while cq() is true and the data session is not busy. The loop ends
		/// once the connection is established or cq() turns false.
		/// </summary>
		private void WaitForDataConnection()
		{
			while (cq() && ! dataSession.IsBusy())
			{
				try
				{
					EP();
				}
				catch (EdiException x)
				{
					// For error code 293, the client first gets a 425 reply. The exception is then
					// rethrown in every case and leaves ProcessCommand.
					if (x.G() == 293)
					{
						SendReply(425, "Unable to build data connection: TLS session of data connection not resumed.");
					}
					throw x;
				}
			}
		}

		/// <summary>
		/// Returns true whether or not a data session exists, and false only when something throws.
		/// OnDataCompleted is called only when a transfer was running (transferFile set), and that
		/// call clears transferFile.
		/// </summary>
		private bool AbortTransfer(int code, string message)
		{
			bool result;
			try
			{
				if (dataSession != null)
				{
					// IsReadyToSend is read before Destroy, which changes the session's state.
					bool hasTransferred = dataSession.IsReadyToSend();
					dataSession.Destroy();

					if (transferFile != null)
					{
						if (code < 0)
						{ 
							// For code -1, 204 is used when IsReadyToSend was true and 206
							// otherwise. The same flag sends OnDataCompleted into its branch 1 or
							// branch 0.
							code = hasTransferred ? 204 : 206;
						}

						this.OnDataCompleted(hasTransferred ? 1 : 0, code, message); 
					}
				}

				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A non-empty host w() value replaces the data session's own address.
		/// </summary>
		private string GetPassiveAddress(bool isEPSVType)
		{
			string passiveHost = dataSession.cY();
			int port = dataSession.cJ();
			if (this.host != null && ! StringUtil.Gp(this.host.w()))
			{			
				passiveHost = this.host.w();
			}

			string addr;
			if (isEPSVType)
			{
				// EPSV carries only the port. For port 5001 the text is "(|||5001|)".
				addr = "(|||" + port + "|)";
			}
			else
			{
				TextBuilder2 buf = new TextBuilder2();
				// The wildcard address is replaced by CollectionUtil.C() before encoding.
				if (passiveHost.Equals("0.0.0.0"))
				{
					passiveHost = CollectionUtil.C();
				}
				buf.YLb("(");
				string[] parts = StringUtil.su(passiveHost, ".");
				for (int i = 0; i < parts.Length; i++)
				{
					buf.YLb(parts[i]);
					buf.YLb(",");
				}

				buf.YLb((port >> 8) + ",");
				buf.YLb((port & 0xff) + ")");
				addr = buf.i();
			}

			return addr;
		}

		/// <summary>
		/// Returns "host port", or null when the text does not have the expected field count or a
		/// number fails to parse.
		/// </summary>
		private string ParseActiveAddress(string portAddr, bool isEPRTType)
		{
            string addr;
            if (isEPRTType)
			{
				string[] grp = StringUtil.y(portAddr, "|", true, false);
				// The EPRT form must yield exactly three fields after splitting on "|". The second
				// becomes the host and the third the port, with no check that the port is a
				// number.
				if (grp.Length != 3)
				{
					addr = null;
				}
				else
				{
					addr = grp[1] + " " + grp[2];
				}
			}
			else
			{
				string[] grp = StringUtil.y(portAddr, ",", true, false);
				try
				{
					if (grp.Length != 6)
					{
						addr = null;
					}
					else
					{
						int ip1 = (int)StringUtil.kB(grp[0]); 
						int ip2 = (int)StringUtil.kB(grp[1]); 
						int ip3 = (int)StringUtil.kB(grp[2]); 
						int ip4 = (int)StringUtil.kB(grp[3]); 
						int p1 = (int)StringUtil.kB(grp[4]); 
						int p2 = (int)StringUtil.kB(grp[5]); 
						addr = ip1 + "." + ip2 + "." + ip3 + "."+ ip4 + " " + (p1 * 256 + p2);
					}
				}
				catch (Exception)
				{
					addr = null;
				}
			}
            return addr;
		}

		/// <summary>
		/// Compares only the host part (the first space-separated field). If that host is not a
		/// literal IP, or the peer is unknown, the result is false.
		/// </summary>
		private bool IsPeerAddress(string addr)
		{
			System.Net.IPAddress requested;
			if (peerAddress == null || ! System.Net.IPAddress.TryParse(StringUtil.y(addr, " ", true, false)[0], out requested))
			{
				return false;
			}
			System.Net.IPAddress peer = peerAddress.IsIPv4MappedToIPv6 ? peerAddress.MapToIPv4() : peerAddress;
			if (requested.IsIPv4MappedToIPv6)
			{
				requested = requested.MapToIPv4();
			}
			return peer.Equals(requested);
		}

		/// <summary>
		/// Relative and absolute forms are combined with the current directory by PathHelper.V.
		/// </summary>
		private string ResolvePath(string wd)
		{
			string path = PathHelper.V(this.GetCurrentDirectory(), wd);
			return path;
		}
		
		private FileLocator GetVirtualFile(string dir)
		{
			FileLocator temp = this.GetPhysicalFile(dir, false);
		      
		    return temp;
		}

		/// <summary>
		/// Returns null without a user name. With one, the path is mapped under the user's home by
		/// PathHelper.w.
		/// </summary>
		private FileLocator GetPhysicalFile(string dir, bool verified)
		{
			string phyDir = ResolvePath(dir);

			string[] phyDirs;
			FileLocator file;

            if (this.GetUserName().Length > 0)
			{
				phyDirs = new string[]{ PathHelper.w(this.GetUserName(), this.GetHomeDirectory(), phyDir) }; 
				// For an unverified path, the one-element array is passed to the host's j() before
				// phyDirs[0] is read. A value placed there is what the FileLocator is built from.
				if (verified == false && this.host != null)
				{
					this.host.j(phyDirs);
				}

				file = new FileLocator(phyDirs[0]);
			}
			else
			{
				file = null;
			}

			return file;  
		}

		/// <summary>
		/// OnDataLog, OnDataMessage and OnDataReply pass data-channel events to the host with a
		/// "[DI] " prefix. OnDataReply does so only when the log level is at least the facility.
		/// </summary>
		public void OnDataLog(TransferSession curDataHandler, int resultCode, string resultDesc)
		{
			if (this.host != null)
			{
				this.host.sO(GetSessionId(), resultCode, 
					"[DI] " + resultDesc);
			}
		}

		public void OnDataStateChanged(TransferSession curDataHandler, int resultCode)
		{
			TZ(resultCode); 
		}

		public void OnDataMessage(TransferSession curDataHandler, string eventContent)
		{
			if (this.host != null)
			{
				this.host.bM(GetSessionId(), "[DI] " + eventContent);
			}
		}

		public void OnDataReply(TransferSession curDataHandler, int facility, string eventContent, string msgId)
		{
			if (GetLogLevel() >= facility)
			{			
				this.host.k(GetSessionId(), facility, "[DI] " + eventContent, msgId);
			}
		}

		/// <summary>
		/// Progress reports name pendingFile, the path the last file command set.
		/// </summary>
		public void OnDataStatus(int bytesWritten)
		{
			if (this.host != null)
			{
				this.host.m(GetSessionId(), this.GetPendingFile(), bytesWritten);
			}
		}

		public void OnDataBlock(int resultCode, long totalRead, byte[] buffer)
		{
			if (this.host != null)
			{
				this.host.B(GetSessionId(), this.GetPendingFile(), resultCode, totalRead, buffer);
			}
		}

		/// <summary>
		/// Notifies the host's p(), then runs the download (1) or upload (0) post step with arrays
		/// the host may change. Which reply is sent is decided by errorCode[0] after that step. The
		/// 426/421 choice uses the original resultCode. transferFile and transferPhysicalPath are
		/// cleared last in every case.
		/// </summary>
		public void OnDataCompleted(int dataTransferType, int resultCode, string resultDesc)
		{
			int[] errorCode = new int[]{resultCode};
			string[] errorMsg = new string[]{resultDesc}; 

			if (this.host != null)
			{
				this.host.p(GetSessionId(), this.GetPendingFile(), dataTransferType, resultCode, resultDesc);
			}

			// Branch 1 calls the host's w() with false, matching the true call in DownloadFile;
			// branch 0 does the same with V() for UploadFile.
			if (dataTransferType == 1)
			{
				if (this.host != null)
				{
					this.host.w(GetSessionId(), transferFile, dataSession == null ? 0 : dataSession.GetResumeOffset(), false,
						new string[]{transferPhysicalPath}, errorCode, errorMsg);
				}

				if (errorCode[0] != 0)
				{
					LogEvent(errorCode[0], errorMsg[0]);
				}

				// A reply is sent only while cq() is true. Otherwise the result only reaches the
				// host and LogEvent.
				if (cq())
				{
					if (errorCode[0] == 0)
					{
						SendReply(226, "Successfully transferred \"" + transferFile + "\"");
					}
					else if (resultCode == 301)
					{
						SendReply(426, errorMsg[0]);
					}
					else if (resultCode == 210)
					{
						SendReply(421, errorMsg[0]);
					}
					else
					{
						SendReply(450, "Failed to download file \"" + transferFile + 
							"\" - " + errorMsg[0]);
					}
				}
			}
			else if (dataTransferType == 0)
			{
				if (this.host != null)
				{
					this.host.V(GetSessionId(), transferFile, dataSession == null ? 0 : dataSession.GetResumeOffset(), StringUtil.Ai(lastCommand, "APPE"), StringUtil.Ai(lastCommand, "STOU"), false, 
						new string[]{transferPhysicalPath}, errorCode, errorMsg);
				}

				if (errorCode[0] != 0)
				{
					LogEvent(errorCode[0], errorMsg[0]);
				}

				if (cq())
				{
					if (errorCode[0] == 0)
					{
						SendReply(226, "Successfully transferred \"" + transferFile + "\"");
					}
					else if (resultCode == 301)
					{
						SendReply(426, errorMsg[0]);
					}
					else if (resultCode == 210)
					{
						SendReply(421, errorMsg[0]);
					}
					else
					{
						SendReply(450, "Failed to upload file \"" + transferFile + 
							"\" - " + errorMsg[0]);
					}
				}
			}
			transferFile = null;
			transferPhysicalPath = null;
		}

        /// <summary>
        /// The host decides. The first argument is the login name given by USER.
        /// </summary>
        public bool ValidateCredentials(string fileName, string password)
		{
			return this.host.G(this, fileName, password);
		}
		
		/// <summary>
		/// Returns 0 when the host handled everything and no stream was made, 1 on failure with
		/// strMsg[0] set, and 2 when a stream was handed to the data session. Every failure path
		/// destroys the data session. dataSession must exist, because its resume offset is read in
		/// each case.
		/// </summary>
		public int DownloadFile(string strFilePath, string[] strMsg)
		{
            int[] errorCode = new int[]{0};
            string[] targetFilePath = new string[]{""};

            // With a user name, the target path is the physical file under the home. The host's
            // pre call receives it in targetFilePath and may change it.
            if (sendStream == null && this.GetUserName().Length > 0)
			{
				try
				{
					FileLocator file = GetVirtualFile(strFilePath);
					if (file != null)
					{
						targetFilePath[0] = file.S();
					}
				}
				catch (Exception)
				{
				}
			}
			sendStream = null;
			
			// The pre call (flag true) may refuse the download through errorCode.
			this.host.w(GetSessionId(), 
				strFilePath, dataSession.GetResumeOffset(), true,
				targetFilePath, errorCode, strMsg);		
			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], strMsg[0]);
				dataSession.Destroy();
				return 1;
			}
			
			// Non-empty uploadData is sent instead of any file. It also replaces a file stream
			// opened just before.
			bool noFileData = uploadData == null || uploadData.Length == 0;
			if (sendStream == null && noFileData && ! StringUtil.Gp(targetFilePath[0]))
			{
				transferPhysicalPath = targetFilePath[0];
				FileLocator file = new FileLocator(targetFilePath[0]);
				if (file.z())
				{		
					try
					{
						sendStream = new FileInputSource(file.S());
						// A positive REST offset is applied to the file stream before it is handed
						// over.
						if (dataSession.GetResumeOffset() > 0)
						{
							((FileInputSource)sendStream).cZ(dataSession.GetResumeOffset());
							LogInfo("Restart transferring file from " + dataSession.GetResumeOffset() + ".");
						}

						LogInfo("Downloaded server file at \"" + strFilePath + 
							"\"(" + file.S() + ")");
					}
					catch (IOException ioe)
					{
						errorCode[0] = 203;
						strMsg[0] = "Failed to create input file stream: " + 
							EdiException.G(ioe);
						dataSession.Destroy();
						return 1;
					}
				}
				else
				{
					errorCode[0] = 203;
					strMsg[0] = "File \"" + strFilePath + "\" does not exist.";
					dataSession.Destroy();
					return 1;
				}
			}
			else if (sendStream != null && noFileData)
			{
				LogInfo("Downloaded server file at \"" + strFilePath + 
					"\"(InputStream)");
			}

			if (! noFileData)
			{
				LogInfo("Downloaded server file at \"" + strFilePath + 
					"\"(FileData)");
				sendStream = new MemoryInputSource(uploadData);
			}

			// Handing over a stream sets transferFile, so ProcessCommand blocks other commands
			// until OnDataCompleted runs.
			if (sendStream != null)
			{
				dataSession.SetSendFileStream(sendStream);
				sendStream = null;

				transferFile = strFilePath;
				dataSession.SetSendData(null);
				CollectionUtil.V(dxr);
				return 2;
			}
			else
			{
				// With no stream, the host's post call (flag false) decides between 0 and 1, and
				// no data is sent.
				this.host.w(GetSessionId(), strFilePath, dataSession == null ? 0 : dataSession.GetResumeOffset(),
					false, targetFilePath, errorCode, strMsg);
				if (errorCode[0] != 0)
				{
					LogEvent(errorCode[0], strMsg[0]);
					dataSession.Destroy();
					return 1;
				}
				return 0;
			}
		}     
		
		/// <summary>
		/// Returns 1 on failure with strMsg[0] set, or 2 once a stream is handed to the data
		/// session and RequestReceive is called; 0 is not returned. A missing upload permission
		/// sets 209 before the host sees the arrays.
		/// </summary>
		public int UploadFile(string strFilePath, bool fAppend, bool bCreateUniqueFile, 
			string[] strMsg, string[] targetFile)
		{
            string initialTargetFile = strFilePath;
            int[] errorCode = new int[]{0};
			if (account.Ue() == false)
			{
				errorCode[0] = 209;
                strMsg[0] = "No permission to upload file \"" + strFilePath + 
                    "\" for user \"" + account.e() + "\"";
			}

			string[] targetFilePath = new string[]{""};
			if (this.receiveStream == null && this.GetUserName().Length > 0)
			{
				try
				{
					FileLocator file = GetVirtualFile(strFilePath);
					if (file != null)
					{
						targetFilePath[0] = file.S();
					}
				}
				catch (Exception)
				{
				}
			}
			this.receiveStream = null;

			// The pre call receives the APPE/STOU flags derived from lastCommand and the mapped
			// target path. A nonzero code afterwards ends the upload.
			this.host.V(GetSessionId(), 
				strFilePath, dataSession == null ? 0 : dataSession.GetResumeOffset(), 
				StringUtil.Ai(lastCommand, "APPE"), StringUtil.Ai(lastCommand, "STOU"), true, 
				targetFilePath, errorCode, strMsg);		
			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], strMsg[0]);
				dataSession.Destroy();
				return 1;
			}
			
			if (receiveStream == null && ! StringUtil.Gp(targetFilePath[0]))
			{				
				transferPhysicalPath = targetFilePath[0];
				FileLocator file = new FileLocator(targetFilePath[0]);
				if (file.z())
				{
					// An existing file with a unique name requested: PathHelper.H supplies a new
					// file plus an extension and suffix. If the client path ends with that
					// extension, the suffix goes before it. For example, "report.txt" with
					// extension ".txt" and suffix "_1" becomes "report_1.txt".
					if (bCreateUniqueFile)
					{
						try
						{
							string existingPath = file.S();
							string[] extension = new string[1];
							string[] suffix = new string[1];
							FileLocator fileObj = PathHelper.H(existingPath, extension, suffix);
							if (strFilePath.EndsWith(extension[0], StringComparison.Ordinal)) 
							{
								strFilePath = StringUtil.k(strFilePath, 0, 
									strFilePath.Length - extension[0].Length) + 
									suffix[0] + extension[0];
							}

							if (targetFile != null)
							{
								targetFile[0] = strFilePath;
							}

							initialTargetFile = strFilePath;
							file = fileObj;
						}
						catch (IOException ioe)
						{
							errorCode[0] = 206;
							strMsg[0] = "Failed to get unique file name: " + 
								EdiException.G(ioe);
							dataSession.Destroy();
							return 1;
						}
					}
					else
					{
						// An existing file without a unique name is replaced only when the host's
						// r() returns true; otherwise the upload fails with 205.
						if (! this.host.r())
						{		
							errorCode[0] = 205;
							strMsg[0] = "The file \"" + strFilePath + 
								"\" already exists and Overwrite is false.";
							dataSession.Destroy();
							return 1;
						}
					}
				}

				try
				{
					string outputPath = file.S();
					// With a positive REST offset, the file is opened with
					// LocalFileStream(outputPath, true) and seeked to that offset; fAppend is not
					// used. Without one, fAppend chooses between append and a fresh file.
					if (dataSession.GetResumeOffset() > 0)
					{
						this.receiveStream = new LocalFileStream(outputPath, true);
						((LocalFileStream)this.receiveStream).Seek(dataSession.GetResumeOffset());
						LogInfo("Restart transferring file from " + dataSession.GetResumeOffset() + ".");
					}
					else
					{
						this.receiveStream = new FileOutputSink(new FileOutputStream(outputPath, fAppend));
					}
					LogInfo("Uploaded client file to server at \"" + 
						initialTargetFile + "\"(" + 
						outputPath + ")");
				}
				catch (IOException ioe)
				{
					errorCode[0] = 203;
					strMsg[0] = "Failed to create output file stream: " + 
						EdiException.G(ioe);
					dataSession.Destroy();
					return 1;
				}
			}
			else if (receiveStream != null)
			{
				LogInfo("Uploaded client file to server at \"" + 
					initialTargetFile + "\"(OutputStream)");
			}

			// With no physical target (no user name or an empty mapped path), the data goes to a
			// BufferedResponseStream owned by this session.
			if (this.receiveStream == null)
			{
				LogInfo("Uploaded client file to server at \"" + 
					initialTargetFile + "\"(FileData)");
				this.receiveStream = new BufferedResponseStream(this, 
					fAppend);
			}

			// transferFile is set to the possibly renamed path, which OnDataCompleted uses in its
			// replies.
			dataSession.SetReceiveFileStream(this.receiveStream);
			this.receiveStream = null;

			this.transferFile = initialTargetFile;
			dataSession.RequestReceive();
			CollectionUtil.V(dxr);
			return 2;
		}
		
		/// <summary>
		/// Checks permission (209), runs the host's i() pre call, then checks the physical file
		/// when a user name is set: a missing file or one whose u() returns false sets 207. The
		/// post call then decides the result from the codes as they stand.
		/// </summary>
		public bool DeleteFile(string strFilePath, string[] errorMsg)
        {
            int[] errorCode = new int[1];
			if (account.UN() == false)
			{
				errorCode[0] = 209;
                errorMsg[0] = "No permission to delete file \"" + strFilePath + 
                    "\" for user \"" + account.e() + "\"";
			}

			this.host.i(GetSessionId(), strFilePath, true, errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }

			if (GetUserName().Length > 0)
			{
				FileLocator file = GetVirtualFile(strFilePath);
				if (file.z())
				{
					if (file.u() == false)
					{
						errorCode[0] = 207;
						errorMsg[0] = "The file \"" +  strFilePath + "\" cannot be deleted.";
					}
					else
					{
						LogInfo("Deleted file \"" + 
							strFilePath + "\" successfully");
					}
				}
                else
                {
                    errorCode[0] = 207;
                    errorMsg[0] = "The file \"" + strFilePath + "\" does not exist.";
                }
			}

            this.host.i(GetSessionId(), strFilePath, false, errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }
            else
            {
                return true;
            }
		}

		/// <summary>
		/// Pre and post host calls bracket the physical rename. Without a user name, only the host
		/// calls run.
		/// </summary>
		public bool RenameFile(string strFilePath, string strToFilePath, string[] errorMsg)
		{
            int[] errorCode = new int[1];
			if (account.Uk() == false)
			{
                errorCode[0] = 209; 
                errorMsg[0] = "No permission to rename \"" + strFilePath + "\" to \"" + 
                    strToFilePath + "\" for user \"" + account.e() + "\"";
			}

			this.host.B(GetSessionId(), strFilePath, strToFilePath, true,
				errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }

			if (GetUserName().Length > 0)
			{
				FileLocator file = GetVirtualFile(strFilePath);
				// The source's D() result is passed as verified. When it is true, the host's j()
				// step is skipped for the destination.
				FileLocator toFile = GetPhysicalFile(strToFilePath, file.D());

				if (! file.S(toFile))
                {
                    errorCode[0] = 208;
                    errorMsg[0] = "Failed to rename file \"" + strFilePath + 
                        "\" to \"" + strToFilePath + "\"";
                }
                else
                {
					try
					{
						LogInfo("Renamed file \"" + strFilePath + 
							"\" to \"" + strToFilePath + "\" successfully");
					}
					catch (Exception)
					{
					}
                }
			}

			this.host.B(GetSessionId(), strFilePath, strToFilePath, false,
				errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }
            else
            {
                return true;
            }
		}

		/// <summary>
		/// Handles only "SIZE" (host N()) and "MDTM" (host i()); any other key runs no host call
		/// and returns true. A value already in outValue[0] after the pre call is returned at once,
		/// skipping the file lookup and the post call.
		/// </summary>
		public bool GetFileInfo(string strFilePath, string commandKey, string[] outValue, string[] errorMsg)
		{
            int[] errorCode = new int[1];
			if (commandKey.Equals("SIZE"))
			{
				this.host.N(GetSessionId(), strFilePath, true,
					outValue, errorCode, errorMsg);
			}
			else if (commandKey.Equals("MDTM"))
			{
				this.host.i(GetSessionId(), strFilePath, true,
					outValue, errorCode, errorMsg);
			}

			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], errorMsg[0]);
				return false;
			}

			if (outValue[0].Length > 0)
			{
				return true;
			}

			if (this.GetUserName().Length > 0)
			{
				FileLocator file = GetVirtualFile(strFilePath);
				// A file whose o() returns false sets 303. Otherwise SIZE reads N() and MDTM
				// formats C() through MessageOriginator. The post call then sees this code and
				// value.
				if (file.o() == false)
                {
                    errorCode[0] = 303;
					errorMsg[0] = "The file \"" +  strFilePath + "\" does not exist.";
                }
				else if (commandKey.Equals("SIZE"))
				{
					outValue[0] = ""+ file.N();
				} 
				else if (commandKey.Equals("MDTM"))
				{
					MessageOriginator fileTime = new MessageOriginator(file.C());
					outValue[0] = fileTime.o("");
				}
			}

			if (commandKey.Equals("SIZE"))
			{
				this.host.N(GetSessionId(), strFilePath, false,
					outValue, errorCode, errorMsg);
			}
			else if (commandKey.Equals("MDTM"))
			{
				this.host.i(GetSessionId(), strFilePath, false,
					outValue, errorCode, errorMsg);
			}

			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], errorMsg[0]);
				return false;
			}			
            return true;
		}
		
		/// <summary>
		/// Tries three sources in order: what the host's pre call gives, then PathHelper.x on the
		/// mapped directory, then the host's post call. The first two return early once the listing
		/// text is non-empty. The method returns true whenever neither host call reports an error,
		/// even with an empty listing.
		/// </summary>
		public bool ListDirectory(string cmd, string phyFile, string[] strListing, string[] errorMsg)
		{
            LogInfo("List directory \"" + phyFile + "\"");
			// The UTC offset is -1 when there is no host, otherwise the host's t() value. It goes
			// to both formatters.
			int utcOffset = this.host == null ? -1 : this.host.t();

            int[] errorCode = new int[1];
			string[] baseDirPath = new string[]{""};
			if (GetUserName().Length > 0)
			{
                baseDirPath[0] = PathHelper.w(this.GetUserName(),
                    this.GetHomeDirectory(), phyFile);
            }

			// A fresh list before each host call lets entries gathered during that call be
			// formatted with PathHelper.e, replacing strListing[0].
			listedEntries = new NodeList();
			this.host.G(GetSessionId(), phyFile, cmd, 
				true, baseDirPath, strListing, errorCode, errorMsg);
			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], errorMsg[0]);
				listedEntries = null;
				return false;
			}

			if (listedEntries.Count > 0)
			{
				strListing[0] = PathHelper.e(cmd, phyFile, 
                    NewLine, account, listedEntries, utcOffset, this);
				listedEntries = null;
			}

			if (strListing[0].Length > 0)
			{
				return true;
			}

			// The physical listing runs only when a user name gave a mapped base directory.
			if (! StringUtil.Gp(baseDirPath[0]))
			{
                PathHelper.x(baseDirPath[0], phyFile, cmd, 
                    NewLine, strListing, account, 
                    utcOffset, errorCode, errorMsg);
			}

			listedEntries = new NodeList();
			this.host.G(GetSessionId(), phyFile, cmd, 
				false, baseDirPath, strListing, errorCode, errorMsg);
			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], errorMsg[0]);
				listedEntries = null;
				return false;
			}

			if (listedEntries.Count > 0)
			{
				strListing[0] = PathHelper.e(cmd, phyFile, 
                    NewLine, account, listedEntries, utcOffset, this);
				listedEntries = null;
			}
            return true;
		}

		/// <summary>
		/// strFilePath is the old directory and strDirPath the new one. With a user name,
		/// PathHelper.m must accept the target or the result is false with 203, and the post call
		/// is skipped.
		/// </summary>
		public bool ChangeDirectory(string strFilePath, string strDirPath, string[] errorMsg)
		{
			int[] errorCode = new int[1];
            this.host.k(GetSessionId(), strFilePath, strDirPath, true, 
				errorCode, errorMsg);
			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], errorMsg[0]);
				return false;
			}

			if (GetUserName().Length > 0)
			{
				if (PathHelper.m(GetUserName(), this.GetHomeDirectory(), strDirPath) == false)
				{
					errorCode[0] = 203;
					errorMsg[0] = "Directory \"" + strDirPath + "\" does not exist.";
                    return false;
                }
            }

			// The directory is switched before the post call. If that call reports an error, the
			// method returns false with the new directory already in place.
			SetCurrentDirectory(strDirPath);
			this.host.k(GetSessionId(), strFilePath, strDirPath, false, 
				errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }
            else
            {
                return true;
            }
		}

		/// <summary>
		/// A missing permission sets 209 before the host's N() pre call. With a user name, the
		/// mapped directory is then checked: D() false sets 207 "does not exist", and u() false
		/// sets 207 "cannot be deleted". The post call decides the result.
		/// </summary>
		public bool RemoveDirectory(string strDirPath, string[] errorMsg)
		{
			LogInfo("Remove directory \"" + strDirPath + "\"");
			int[] errorCode = new int[1];
			if (account.w() == false)
			{
				errorCode[0] = 209;
                errorMsg[0] = "No permission to remove directory \"" + strDirPath + 
                    "\" for user \"" + account.e() + "\"";
			}

			this.host.N(GetSessionId(), strDirPath, true,
				errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }

			if (GetUserName().Length > 0)
			{
                string phyDir = PathHelper.w(this.GetUserName(), this.GetHomeDirectory(), strDirPath);
                FileLocator dir = new FileLocator(phyDir);
				if (dir.D())
				{
					if (! dir.u())
					{
						errorCode[0] = 207;
						errorMsg[0] = "The directory \"" + phyDir + 
							"\" cannot be deleted.";
					}
				}
				else
                {
                    errorCode[0] = 207;
                    errorMsg[0] = "The directory \"" + phyDir + 
                        "\" does not exist.";
                }
			}

			this.host.N(GetSessionId(), strDirPath, false,
				errorCode, errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }
            else
            {
                return true;
            }
		}
		
		/// <summary>
		/// A missing permission sets 209 before the host's k() pre call. With a user name, the
		/// mapped directory is created only when D() is false; fa() returning false sets 208. An
		/// existing directory is not an error here.
		/// </summary>
		public bool CreateDirectory(string strDirPath, string[] errorMsg)
		{
			LogInfo("Create directory \"" + strDirPath + "\"");
			int[] errorCode = new int[1];
			if (account.t() == false)
			{
                errorCode[0] = 209;
                errorMsg[0] = "No permission to create directory \"" + strDirPath + 
                    "\" for user \"" + account.e() + "\"";
			}

			this.host.k(GetSessionId(), strDirPath, true, errorCode,
				errorMsg);
			if (errorCode[0] != 0)
			{
				LogEvent(errorCode[0], errorMsg[0]);
				return false;
			}

			if (GetUserName().Length > 0)
			{
				string phyDir = PathHelper.w(this.GetUserName(), this.GetHomeDirectory(), strDirPath);
				FileLocator dir = new FileLocator(phyDir);
				if (! dir.D())
				{
					if (dir.fa() == false)
					{
						errorCode[0] = 208;
						errorMsg[0] = "Failed to create directory \"" + phyDir + 
							"\".";
					}
				}
			}

			this.host.k(GetSessionId(), strDirPath, false, errorCode,
				errorMsg);
            if (errorCode[0] != 0)
            {
                LogEvent(errorCode[0], errorMsg[0]);
                return false;
            }
            else
            {
                return true;
            }
		}
        
        /// <summary>
        /// The PathHelper.a check on the mapped file runs only when a user name is set. Without a
        /// user name the method returns true without any check.
        /// </summary>
        public bool CanAccessPath(string strFilePath, string modifiedTimeStr, 
			string[] errorMsg)
		{
			if (this.GetUserName().Length > 0)
			{
				string phyFile = PathHelper.w(this.GetUserName(), this.GetHomeDirectory(), strFilePath);
				if (! PathHelper.a(phyFile, modifiedTimeStr, errorMsg))
				{
					return false;
				}
			}
			return true;
		}
    
        /// <summary>
        /// Sent to the host with facility 1 and message id "Info", only at log level 1 or above.
        /// </summary>
        public void LogInfo(string msg)
		{
			if (GetLogLevel() >= 1)
			{
				this.host.k(GetSessionId(), 1, msg, "Info"); 
			}
		}

		/// <summary>
		/// Unlike LogInfo, this reaches the host at every log level.
		/// </summary>
		public override void LogEvent(int resultCode, string replyMsg)
		{
			this.host.sO(GetSessionId(), resultCode, replyMsg);
		}

		/// <summary>
		/// eak becomes 1 in implicit mode, and in automatic mode when the host's cJ() is not 21. It
		/// becomes 3 otherwise: automatic with cJ() equal to 21, explicit, or disabled.
		/// </summary>
		internal override void ConfigureTlsMode() 
		{
			if (this.tU() == TlsModeImplicit || 
				(this.tU() == TlsModeAutomatic && this.host.cJ() != 21))
			{
				eak = 1;
			}
			else
			{
				eak = 3;
            }
		}
   }
}
