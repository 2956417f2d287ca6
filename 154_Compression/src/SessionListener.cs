/*
 * Runs one FTP control connection. Each received line is turned into text, split into a command
 * word and a single argument, logged, checked against login and transfer state, and passed through
 * one long if/else chain that ends by sending a numbered reply. Each file operation has two
 * phases: it calls a server hook with a true flag, works on the local file system only when the
 * user has a physical root, then calls the same hook with false, and stops at any nonzero result
 * code. Transfers go through a TransferSession that OpenDataConnection builds. RETR and STOR-style
 * handlers attach a stream and return 2, and NotifyTransferComplete later sends the closing reply
 * and clears the active transfer.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Globalization;

namespace Compression
{
	internal sealed class SessionListener : SocketTransportBase
	{
		/// <summary>
		/// Replaced by a new object on every PASV, EPSV, PORT or EPRT, and null until the first of
		/// them. REST, RETR, STOR and the listing commands dereference it.
		/// </summary>
		private TransferSession dataConnection = null;
		/// <summary>
		/// Set through SetUser. It supplies the physical root, the home directory and the
		/// permission checks. While it is null the root is "" and the home is "/".
		/// </summary>
		private IFtpUser user = null;
		private IFtpServer server = null;

		/// <summary>
		/// Appended to every reply line. It also joins the lines of the multi-line FEAT and HELP
		/// texts and of directory listings.
		/// </summary>
		public string NewLine = "\r\n";
		/// <summary>
		/// Kept from USER until PASS arrives. A USER with no argument stores "anonymous".
		/// </summary>
		private string userName = "";
		/// <summary>
		/// Passed to each new data connection before the other settings. Active mode overrides it
		/// with 20.
		/// </summary>
		private int localDataPort = 0;
		/// <summary>
		/// Only MODE Z can set this to true, and only while server.j() allows it. The value is
		/// copied into a data connection when it is opened, so MODE Z must come before PASV or PORT
		/// to affect that transfer.
		/// </summary>
		private bool compressionEnabled = false;
		/// <summary>
		/// Changed by "OPTS MODE Z LEVEL n" without any range check. Like the flag above, it is
		/// copied only when a data connection opens.
		/// </summary>
		private int compressionLevel = 7;
		/// <summary>
		/// Set once 234 has been sent for AUTH. It lets USER and PASS pass the iN() == 4 check and
		/// changes the value given to the data connection's Vr.
		/// </summary>
		private bool tlsActive = false;
		/// <summary>
		/// Only a successful PASS sets this. Until then, every command outside the fixed list in
		/// ProcessCommand gets 530.
		/// </summary>
		private bool loggedIn = false;
		private string sessionId = "";
		private string currentDirectory = "/";
		private string transferPath = "";
		private string remoteAddress = "";
		private int securityLevel = 0;
		/// <summary>
		/// HandleDisconnect sets this to 5. Each new data connection receives it through SS.
		/// </summary>
		private int state = 0;
		private bool enabled = true;
		/// <summary>
		/// The command word of the latest line. After a transfer ends it tells the upload hooks
		/// whether the command was APPE or STOU.
		/// </summary>
		private string lastCommand = "";
		// TYPE: A for ASCII, I for Image(Binary).
		private int transferType = 2;
		/// <summary>
		/// Non-null while a RETR, STOR, APPE or STOU stream is in flight, and during that time only
		/// ABOR is accepted. NotifyTransferComplete resets it to null.
		/// </summary>
		private string activeTransferPath = null;
		/// <summary>
		/// Physical file path of the current transfer. It is handed to the completion hooks and
		/// cleared together with activeTransferPath.
		/// </summary>
		private string activeLocalFile = null;
		private bool passiveAllowed = true;
		private bool listingAllowed = true;
		private bool dataSecure = false;
		/// <summary>
		/// Given to every new data connection through HJ. Like maxRecordSize below, which goes
		/// through HY, a setter call only affects connections opened afterwards.
		/// </summary>
		private int bufferSize = 1048576;
		private int maxRecordSize = 262144;
		/// <summary>
		/// Refreshed on every reply sent and every line received. GetLastActivityTicks also
		/// refreshes it while the data connection is busy.
		/// </summary>
		private long lastActivityTicks = 0L;
		/// <summary>
		/// RetrieveFile resets this to null before the pre-download hook. If it is non-null after
		/// the hook, that stream is sent instead of a local file, and it is reset to null again
		/// once it has been handed to the data connection.
		/// </summary>
		private ByteStream downloadStream = null;
		/// <summary>
		/// Follows the same pattern as downloadStream, but in StoreFile and for uploads.
		/// </summary>
		private ByteStream uploadStream = null;
		/// <summary>
		/// Holds a fresh collection during each ListDirectory hook call. Any entries left in it
		/// afterwards are formatted into the listing text, and it is then set back to null.
		/// </summary>
		private HeaderCollection listingEntries = null;
		/// <summary>
		/// When this is non-empty, RETR sends these bytes from memory, ahead of any stream or local
		/// file.
		/// </summary>
		private byte[] fileData = ByteDefaults.ekh;
		/// <summary>
		/// Remote IP of the control socket, read once at construction. PORT and EPRT are accepted
		/// only for this host, and while it is null every such request is rejected.
		/// </summary>
		private System.Net.IPAddress peerAddress = null;

		/// <summary>
		/// Used by Clone. The server, the user and peerAddress all stay null, so the resulting
		/// object has no owner to report to.
		/// </summary>
		public SessionListener() : base(null, null, null, null) { }
		public SessionListener(IFtpServer owner, Socket socket, object tag, string name) : base(owner, socket, tag, name)
		{
			server = owner;
			try
			{
				// Reading RemoteEndPoint can throw once the socket is closed. Any exception leaves
				// peerAddress null, which later makes IsPeerAddress reject every PORT and EPRT.
				if (socket != null && socket.RemoteEndPoint is System.Net.IPEndPoint) { peerAddress = ((System.Net.IPEndPoint)socket.RemoteEndPoint).Address; }
			}
			catch (Exception) { peerAddress = null; }
		}

		public string GetSessionId() { return sessionId; }
		/// <summary>
		/// An empty root makes every handler skip the local file system and rely on the server
		/// hooks alone.
		/// </summary>
		public string GetPhysicalRoot()
		{
			string root = this.user == null ? "" : this.user.D();
			return root;
		}
		/// <summary>
		/// Falls back to "/" when there is no user. CDUP will not climb above this prefix, and
		/// PathHelper.y builds physical paths from it.
		/// </summary>
		public string GetHomeDirectory()
		{
			string home = this.user == null || ArrayUtilities.iV(this.user.v()) ? "/" : this.user.v();
			return home;
		}
		public string GetCurrentDirectory() { return currentDirectory; }
		public string GetTransferPath() { return this.transferPath; }
		public string GetRemoteAddress() { return remoteAddress; }
		public int GetSecurityLevel() { return securityLevel; }
		public override int GetState() { return state; }

		public bool IsTlsActive() { return tlsActive; }
		public bool IsPassiveAllowed() { return passiveAllowed; }
		public bool IsListingAllowed() { return listingAllowed; }
		public bool IsDataSecure() { return dataSecure; }

		public byte[] GetFileData() { return fileData; }

		/// <summary>
		/// Returns 0 when there is no server. Level 1 enables LogInfo messages, and level 2 also
		/// traces every sent and received line.
		/// </summary>
		public override int GetLogLevel() { return server == null ? 0 : server.HL(); }

		public void SetSessionId(string value) { this.sessionId = value; }
		public void SetCurrentDirectory(string value) { this.currentDirectory = value; }
		public void SetRemoteAddress(string value) { this.remoteAddress = value; }
		public void SetSecurityLevel(int value) { this.securityLevel = value; }
		public override void SetState(int value) { this.state = value; }

		public void SetDataSecure(bool value) { this.dataSecure = value; }

		public void SetBufferSize(int value) { this.bufferSize = value; }
		public void SetMaxRecordSize(int value) { this.maxRecordSize = value; }

		public void SetFileData(byte[] value) { this.fileData = value; }

		/// <summary>
		/// Copies only the strings, numbers and flags listed below. The user, server, data
		/// connection, streams, peer address, compression settings and loggedIn are not carried
		/// over, so the copy starts logged out and has no owner.
		/// </summary>
		public override object Clone()
		{
			SessionListener copy = new SessionListener();
			copy.sessionId = this.sessionId;
			copy.currentDirectory = this.currentDirectory;
			copy.transferPath = this.transferPath;
			copy.remoteAddress = this.remoteAddress;
			copy.securityLevel = this.securityLevel;
			copy.state = this.state;
			copy.enabled = this.enabled;
			copy.lastCommand = this.lastCommand;
			copy.transferType = this.transferType;
			copy.passiveAllowed = this.passiveAllowed;
			copy.listingAllowed = this.listingAllowed;
			object result = copy;
			return result;
		}

		/// <summary>
		/// Resets the current directory to the new home and clears transferPath. The user's a()
		/// directory replaces the home only when it is strictly longer and starts with it: home
		/// "/pub" with a() "/pub/in" gives "/pub/in", while "/other" is ignored.
		/// </summary>
		public void SetUser(IFtpUser newUser)
		{
			this.user = newUser;
			this.currentDirectory = this.GetHomeDirectory();
			this.transferPath = "";
			if (newUser != null)
			{
				string startDirectory = newUser.a();
				if (!ArrayUtilities.iV(startDirectory) && startDirectory.Length > this.currentDirectory.Length && startDirectory.StartsWith(this.currentDirectory, StringComparison.Ordinal)) { this.currentDirectory = startDirectory; }
			}
		}
		public IFtpUser GetUser()
		{
			IFtpUser current = this.user;
			return current;
		}

		public long GetLastActivityTicks()
		{
			long ticks;
			// While the data connection is not idle, the timestamp is refreshed on read, so a long
			// transfer over a quiet control channel still counts as activity.
			if (this.dataConnection != null && !this.dataConnection.IsIdle()) { this.lastActivityTicks = ArrayCopier.m(); }
			ticks = this.lastActivityTicks;
			return ticks;
		}

		public void HandleDisconnect()
		{
			// During an active transfer, closing with code 210 sends the reply through
			// NotifyTransferComplete, which answers 421 if the hooks leave the result nonzero.
			// Otherwise 421 is sent directly here.
			if (this.activeTransferPath != null && this.dataConnection != null) { this.CloseDataConnection(210, "Disconnected by the server."); }
			else { this.SendReply(421, "Disconnected by the server."); }
			this.SetState(5);
			this.HR(false);
		}

		/// <summary>
		/// Each received chunk is turned into a string and handled as exactly one command line.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool last) { this.ProcessCommand(ArrayUtilities.iH(data)); }

		/// <summary>
		/// Puts a space between the code and the text, as in "200 OK".
		/// </summary>
		public void SendReply(int code, string text) { this.SendReplyLine(code, text, true); }
		public void SendReplyLine(int code, string text, bool separate)
		{
			this.lastActivityTicks = ArrayCopier.m();
			// A code of zero or less sends the text unchanged, for replies that are already
			// complete. With separate false the code is glued to the text, so "-Extensions
			// supported:" becomes "211-Extensions supported:", the first line of a multi-line
			// reply.
			if (code > 0) { text = code + (separate ? " " : "") + text; }
			this.gf(ArrayUtilities.iU(text + this.NewLine));
			// ProcessCommand calls the same hook with 0 for received lines, and this line uses 1
			// for sent ones.
			this.server.j(this.GetSessionId(), 1, text);
			if (this.GetLogLevel() >= 2) { this.server.y(this.GetSessionId(), 2, "Send " + text, "PITrail"); }
		}

		public void ProcessCommand(string line)
		{
			this.lastActivityTicks = ArrayCopier.m();
			// Only a trailing CRLF is removed, so a line ending in a bare LF keeps that character
			// in its last word.
			if (line.EndsWith("\r\n", StringComparison.Ordinal)) { line = ArrayUtilities.k(line, 0, line.Length - 2); }
			int spaceIndex = line.IndexOf(" ", StringComparison.Ordinal);
			// The line is split only at the first space, so the argument keeps its inner spaces:
			// "STOR my file.txt" gives command "STOR" and argument "my file.txt". With no space,
			// or a space at index 0, the whole line becomes the command.
			string[] parts = spaceIndex <= 0 ? new string[] { line } : new string[] { ArrayUtilities.k(line, 0, spaceIndex), ArrayUtilities.Vk(line, spaceIndex + 1) };
			int argCount = parts.Length - 1;

			// Commands are compared with case-sensitive string.Equals, so "stor" is not matched
			// and falls through to the unrecognized-command hook.
			string command = parts[0];
			string argument = argCount > 0 ? parts[1] : "";
			string logLine = line;
			this.lastCommand = command;
			// The PASS argument is replaced by asterisks before logging, so passwords never reach
			// the log hooks.
			if (command.Equals("PASS")) { logLine = command + " *****"; }
			this.server.j(this.GetSessionId(), 0, logLine);
			if (this.GetLogLevel() >= 2) { this.server.y(this.GetSessionId(), 2, "Recv " + logLine, "PITrail"); }

			// This gate runs before any dispatch. While a transfer is active, everything except
			// ABOR gets 503. Before login, only the listed commands are dispatched.
			if (this.activeTransferPath != null && !command.Equals("ABOR")) { this.SendReply(503, "Bad sequence of commands."); }
			else if (!this.loggedIn && !(command.Equals("AUTH") || command.Equals("CLNT") || command.Equals("FEAT") || command.Equals("HELP") || command.Equals("NOOP") ||
				command.Equals("OPTS") || command.Equals("PASS") || command.Equals("PBSZ") || command.Equals("PROT") || command.Equals("QUIT") ||
				command.Equals("SYST") || command.Equals("USER"))) { this.SendReply(530, "Please log in with USER and PASS first."); }
			else if (command.Equals("ABOR"))
			{
				// A code of -1 lets CloseDataConnection pick 204 or 206 as the completion code.
				// 226 is sent only when closing did not throw.
				if (this.CloseDataConnection(-1, "Connection closed; transfer aborted.")) { this.SendReply(226, "ABOR command successful"); }	// Closing data connection.
			}
			else if (command.Equals("AUTH"))
			{
				// If iN() is 1 the reply says TLS is implicit, and if it is 3 the reply says TLS
				// is disabled. Otherwise 234 is sent in plain text before dX starts the handshake,
				// as FTP over TLS requires.
				if (this.iN() == 1) { this.SendReply(421, "The TLS mode is implicit. Please change it to automatic or explicit."); }
				else if (this.iN() == 3) { this.SendReply(421, "TLS is disabled."); }
				else
				{
					this.SendReply(234, "Starting TLS...");
					this.tlsActive = true;
					// The timeout defaults to 20, becomes ekx when Q is positive, and a positive
					// tU() overrides both.
					int timeout = this.Q > 0L ? ekx : 20;
					if (this.tU() > 0) { timeout = this.tU(); }
					this.dX(timeout);
				}
			}
			else if (command.Equals("CLNT"))
			{
				if (argCount == 0) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else { this.SendReply(200, "Don't care"); }
			}
			else if (command.Equals("OPTS"))
			{
				if (argCount == 0) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// The argument is split again, so "OPTS MODE Z LEVEL 9" gives four parts and
					// sets the level to 9. A value that iY cannot parse lands in the catch and
					// gets 501.
					parts = ArrayUtilities.l(parts[1], " ", true, false);
					argCount = parts.Length;
					if (argCount == 2 && (parts[0].Equals("UTF8") || parts[0].Equals("UTF-8")) && parts[1].Equals("ON")) { this.SendReply(202, "UTF8 mode is always enabled. No need to send this command."); }
					else if (argCount == 4 && parts[0].Equals("MODE") && parts[1].Equals("Z") && parts[2].Equals("LEVEL"))
					{
						try
						{
							this.compressionLevel = (int)ArrayUtilities.iY(parts[3]);
							this.SendReply(200, "Set MODE 'Z' LEVEL '" + this.compressionLevel + "' successfully.");
						}
						catch (Exception) { this.SendReply(501, "Syntax error in parameters or arguments \"" + parts[3] + "\""); }
					}
					else { this.SendReply(502, "Command not implemented"); }
				}
			}
			else if (command.Equals("USER"))
			{
				// When iN() is 4 and AUTH has not succeeded, USER and PASS are refused with 503,
				// so the client must secure the channel first.
				if (!this.tlsActive && this.iN() == 4) { this.SendReply(503, "Use AUTH first"); }
				else
				{
					this.userName = argCount > 0 ? parts[1] : "anonymous";
					this.SendReply(331, "Password required for " + this.userName);
				}
			}
			else if (command.Equals("PASS"))
			{
				if (!this.tlsActive && this.iN() == 4) { this.SendReply(503, "Login with USER first"); }
				else
				{
					string password = argCount > 0 ? parts[1] : "";
					// The owning server's D decides the login. loggedIn is set only after 230 has
					// been sent.
					if (this.Authenticate(this.userName, password)) { this.SendReply(230, "Logged on"); this.loggedIn = true; }
					else { this.SendReply(530, "Login or password incorrect!"); }
				}
			}
			else if (command.Equals("PASV"))
			{
				// The passive connection is opened first because FormatPassiveAddress reads its
				// host and port for the reply.
				OpenDataConnection(true, null);
				this.SendReply(227, "Entering Passive Mode " + this.FormatPassiveAddress(false));
			}
			else if (command.Equals("EPSV"))
			{
				OpenDataConnection(true, null);
				this.SendReply(229, "Entering extended Passive Mode " + this.FormatPassiveAddress(true));
			}
			else if (command.Equals("PORT"))
			{
				// Active mode is refused with 421 while server.i() is false. The address must then
				// parse and match the control peer before a connection is opened.
				if (this.server != null && !this.server.i()) { this.SendReply(421, "ActiveMode is disabled. Please enable it."); }
				else if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string address = this.ParseActiveAddress(parts[1], false);
					// ParseActiveAddress returns null for a wrong field count or a bad number, and
					// either one gives 451 here.
					if (address == null) { this.SendReply(451, "Failed to parse address \"" + parts[1] + "\"."); }
					else if (!this.IsPeerAddress(address)) { this.SendReply(500, "Illegal PORT command."); }
					else
					{
						OpenDataConnection(false, address);
						this.SendReply(200, "Entering Active Mode, PORT command successful.");
					}
				}
			}
			else if (command.Equals("EPRT"))
			{
				if (this.server != null && !this.server.i()) { this.SendReply(421, "ActiveMode is disabled. Please enable it."); }
				else if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string address = this.ParseActiveAddress(parts[1], true);
					if (address == null) { this.SendReply(451, "Failed to parse address \"" + parts[1] + "\"."); }
					else if (!this.IsPeerAddress(address)) { this.SendReply(500, "Illegal EPRT command."); }
					else
					{
						OpenDataConnection(false, address);
						this.SendReply(200, "Entering Active Mode, EPRT command successful.");
					}
				}
			}
			else if (command.Equals("SYST"))
			{
				// An empty value from server.h() is reported as "Windows".
				string system = this.server.h();
				if (system.Length == 0) { system = "Windows"; }
				this.SendReply(215, system);
			}
			else if (command.Equals("FEAT"))
			{
				// The "MODE Z" line is listed only while server.j() allows compression, the same
				// condition MODE Z checks.
				bool modeZ = this.server != null && this.server.j();
				string features =
					@"-Extensions supported:" + this.NewLine +
					@" MDTM" + this.NewLine +
					@" REST STREAM" + this.NewLine +
					@" SIZE" + this.NewLine +
					(modeZ ? " MODE Z" + this.NewLine : "") +
					@" MLST type*;size*;modify*;" + this.NewLine +
					@" MLSD" + this.NewLine +
					@" AUTH TLS" + this.NewLine +
					@" PROT" + this.NewLine +
					@" PBSZ" + this.NewLine +
					@" UTF8" + this.NewLine +
					@" CLNT" + this.NewLine +
					@" MFMT" + this.NewLine +
					@" EPSV" + this.NewLine +
					@" EPRT" + this.NewLine +
					@"211 END";
				this.SendReplyLine(211, features, false);
			}
			else if (command.Equals("PWD"))
			{
				this.SendReply(257, "\"" + this.currentDirectory + "\" is the current directory.");
			}
			else if (command.Equals("CWD"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// The target is resolved against the current directory. ChangeDirectory stores
					// it on success, so the 250 reply reads the new value back.
					string directory = PathHelper.P(this.GetCurrentDirectory(), parts[1]);
					string[] error = new string[] { "" };
					if (this.ChangeDirectory(this.GetCurrentDirectory(), directory, error)) { this.SendReply(250, "\"" + this.GetCurrentDirectory() + "\" is the current directory."); }
					else { this.SendReply(450, "Failed to change directory - " + error[0]); }
				}
			}
			else if (command.Equals("CDUP"))
			{
				if (argCount != 0) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					bool handled = false;
					// CDUP works only below the home directory. The parent is the text before the
					// last slash, or "/" when that slash is at index 0, so "/pub/in" becomes
					// "/pub". A parent that no longer starts with the home prefix falls through to
					// the 450 "No parent directory" reply.
					if (this.GetCurrentDirectory().Length > this.GetHomeDirectory().Length)
					{
						int slashIndex = this.GetCurrentDirectory().LastIndexOf("/", StringComparison.Ordinal);
						if (slashIndex >= 0)
						{
							string directory = ArrayUtilities.k(this.GetCurrentDirectory(), 0, slashIndex);
							if (slashIndex == 0) { directory = "/"; }
							if (directory.StartsWith(this.GetHomeDirectory(), StringComparison.Ordinal))
							{
								string[] error = new string[] { "" };
								if (this.ChangeDirectory(this.GetCurrentDirectory(), directory, error)) { this.SendReply(200, "CDUP successful." + "\"" + this.GetCurrentDirectory() + "\" is the current directory."); }
								else { this.SendReply(450, "Field to CDUP - " + error[0]); }
								handled = true;
							}
						}
					}
					if (!handled) { this.SendReply(450, "Failed to CDUP. No parent directory."); }
				}
			}
			else if (command.Equals("REST"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else if (this.dataConnection == null || this.dataConnection.IsIdle()) { this.SendReply(503, "Bad sequence of commands."); }
				else
				{
					try
					{
						// A value that iY cannot parse, or that SetResumeOffset rejects, is
						// reported as 503 rather than 501.
						long offset = ArrayUtilities.iY(parts[1]);
						this.dataConnection.SetResumeOffset(offset);
						this.SendReply(350, "Restarting at " + offset + ". Send STOR or RETR");
					}
					catch (Exception) { this.SendReply(503, "Bad sequence of commands."); }
				}
			}
			else if (command.Equals("RETR"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// 150 is sent and the data connection is awaited before RetrieveFile runs. A
					// result of 0 means 226 now, 1 means 450 now, and 2 sends nothing here,
					// because NotifyTransferComplete sends the final reply when the stream ends.
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					this.transferPath = path;
					this.SendReply(150, "Opening data channel for download from server of file \"" + path + "\"");
					this.WaitForDataConnection();
					int result = this.RetrieveFile(path, error);
					if (result == 0) { this.SendReply(226, "Successfully transferred \"" + path + "\""); }
					else if (result == 1) { this.SendReply(450, "Failed to download file \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("STOR"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// Follows the same reply flow as RETR. append false and unique false make an
					// existing file depend on the server's overwrite setting.
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					this.transferPath = path;
					this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
					this.WaitForDataConnection();
					int result = this.StoreFile(path, false, false, error, null);
					if (result == 0) { this.SendReply(226, "Successfully transferred \"" + path + "\""); }
					else if (result == 1) { this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("APPE"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// APPE passes append true, so the file is opened for appending unless a resume
					// offset is set.
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					this.transferPath = path;
					this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
					this.WaitForDataConnection();
					int result = this.StoreFile(path, true, false, error, null);
					if (result == 0) { this.SendReply(226, "Successfully transferred \"" + path + "\""); }
					else if (result == 1) { this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("STOU"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					// Starts as the requested path. StoreFile replaces it when a file with that
					// name already exists, and the 226 reply shows the final name.
					string[] uniqueName = new string[] { path };
					this.transferPath = path;
					this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
					this.WaitForDataConnection();
					int result = this.StoreFile(path, true, true, error, uniqueName);
					if (result == 0) { this.SendReply(226, "Successfully transferred \"" + path + "\" to \"" + uniqueName[0] + "\""); }
					else if (result == 1) { this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("MFMT"))
			{
				// Sets the file modified time.
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// The argument must split into exactly a time and a path, so a path containing
					// spaces gets 501. The time text reaches PathHelper.Q unchanged.
					string[] timeParts = ArrayUtilities.l(parts[1], " ", true, false);
					if (timeParts.Length != 2) { this.SendReply(501, "Syntax error in parameters or arguments"); }
					else
					{
						string path = this.ResolvePath(timeParts[1]);
						string[] error = new string[] { "" };
						this.transferPath = path;
						if (this.SetModifiedTime(path, timeParts[0], error)) { this.SendReply(213, "modify=" + timeParts[0] + ";" + path); }
						else { this.SendReply(450, "Failed to set modified time for \"" + path + "\" - " + error[0]); }
					}
				}
			}
			else if (command.Equals("MDTM"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// GetFileProperty selects the MDTM hooks from the command name, and a failure
					// here answers 550.
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					string[] output = new string[] { "" };
					if (this.GetFileProperty(path, command, output, error)) { this.SendReply(213, output[0]); }
					else { this.SendReply(550, "Failed to get file modified time for \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("DELE"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					// Like RETR, STOR and MFMT, DELE overwrites transferPath, which RNTO later
					// uses as its source.
					this.transferPath = path;
					if (this.DeleteFile(path, error)) { this.SendReply(250, "File \"" + path + "\" was deleted successfully."); }
					else { this.SendReply(450, "Failed to delete file \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("RMD"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					// RMD and MKD resolve the path the same way ResolvePath does, but they do not
					// set transferPath.
					string directory = PathHelper.P(this.GetCurrentDirectory(), parts[1]);
					string[] error = new string[] { "" };
					if (this.RemoveDirectory(directory, error)) { this.SendReply(250, "Directory \"" + directory + "\" was deleted successfully."); }
					else { this.SendReply(450, "Failed to remove directory \"" + directory + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("MKD"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string directory = PathHelper.P(this.GetCurrentDirectory(), parts[1]);
					string[] error = new string[] { "" };
					if (this.CreateDirectory(directory, error)) { this.SendReply(257, "Directory \"" + directory + "\" was created successfully."); }
					else { this.SendReply(450, "Failed to create directory \"" + directory + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("RNFR"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string path = this.ResolvePath(parts[1]);
					this.transferPath = path;
					// RNFR stores the source in transferPath for RNTO. Existence is checked only
					// when there is a physical root, and without one 350 is always sent.
					if (this.GetPhysicalRoot().Length > 0)
					{
						FileHelper fileInfo = this.GetLocalFile(path);
						if (!fileInfo.Q()) { this.SendReply(550, "\"" + path + "\" not found."); }
						else { this.SendReply(350, "\"" + path + "\" exists, ready for destination name."); }
					}
					else { this.SendReply(350, "\"" + path + "\" exists, ready for destination name."); }
				}
			}
			else if (command.Equals("STRU"))
			{
				// Only file structure "F" is accepted, compared case-insensitively.
				if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("F")) { this.SendReply(200, "Set STRU 'F' successfully."); }
				else { this.SendReply(504, "STRU don't support parameters other than 'F'."); }
			}
			else if (command.Equals("MODE"))
			{
				if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S")) { this.SendReply(200, "Set MODE 'S' successfully."); }
				else if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("Z"))
				{
					// MODE Z both enables and disables compression. A refusal clears any earlier
					// MODE Z, and MODE S leaves the flag unchanged.
					if (this.server != null && this.server.j())
					{
						this.compressionEnabled = true;
						this.SendReply(200, "Set MODE 'Z' successfully.");
					}
					else
					{
						this.compressionEnabled = false;
						this.SendReply(504, "MODE Z not enabled");
					}
				}
				else { this.SendReply(504, "MODE don't support parameters other than 'S' and 'Z'."); }
			}
			else if (command.Equals("RNTO"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					// The source is whatever transferPath holds, which is the last path set by
					// RNFR, RETR, STOR, APPE, STOU, MFMT or DELE, not necessarily by RNFR.
					if (this.RenameFile(this.transferPath, path, error)) { this.SendReply(250, "Renamed \"" + this.transferPath + "\" to \"" + path + "\" successfully."); }
					else { this.SendReply(450, "Failed to rename \"" + this.transferPath + "\" to \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("SIZE"))
			{
				if (argCount != 1) { this.SendReply(501, "Syntax error in parameters or arguments"); }
				else
				{
					string path = this.ResolvePath(parts[1]);
					string[] error = new string[] { "" };
					string[] output = new string[] { "" };
					// GetFileProperty chooses the SIZE hooks from the command name. Unlike MDTM, a
					// failure here answers 450.
					if (this.GetFileProperty(path, command, output, error)) { this.SendReply(213, output[0]); }
					else { this.SendReply(450, "Failed to get size of \"" + path + "\" - " + error[0]); }
				}
			}
			else if (command.Equals("TYPE"))
			{
				if (argCount == 1 && (parts[1].Equals("A") || parts[1].Equals("I")))
				{
					// Compared case-sensitively: "A" stores 1 and "I" stores 2, and any other
					// value, including lower case, gets 501.
					this.transferType = parts[1].Equals("A") ? 1 : 2;
					this.SendReply(200, "Type set to " + parts[1]);
				}
				else { this.SendReply(501, "Unsupported type. Supported types are 'I' and 'A'"); }
			}
			else if (command.Equals("NLST") || command.Equals("LIST") || command.Equals("MLSD"))
			{
				string[] output = new string[] { "" };
				// With no argument, or more than one, the empty target resolves to the current
				// directory.
				string target = argCount == 1 ? parts[1] : "";
				string path = this.ResolvePath(target);
				string[] error = new string[] { "" };
				this.SendReply(150, "Opening data channel for directory listing of \"" + path + "\"");
				this.WaitForDataConnection();
				if (this.ListDirectory(command, path, output, error))
				{
					// The listing text is queued on the data connection, and tI is pumped while it
					// is still receiving, so 226 follows only after the data has gone out.
					this.dataConnection.SetPendingData(ArrayUtilities.iU(output[0]));
					while (this.dataConnection.IsReceiving()) { this.tI(); }
					this.SendReply(226, "Successfully transferred \"" + path + "\"");
				}
				else { this.SendReply(503, "Failed to list directory - " + error[0]); }
			}
			else if (command.Equals("MLST"))
			{
				string[] output = new string[] { "" };
				string target = argCount == 1 ? parts[1] : "";
				string path = this.ResolvePath(target);
				string[] error = new string[] { "" };
				// MLST answers on the control channel. The text from ListDirectory is sent as is,
				// using code -1.
				if (this.ListDirectory(command, path, output, error)) { this.SendReply(-1, output[0]); }
				else { this.SendReply(503, "Failed to list directory - " + error[0]); }
			}
			else if (command.Equals("HELP"))
			{
				string help =
					"-The following commands are recognized:" + this.NewLine +
					" ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD" + this.NewLine +
					" DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" + this.NewLine +
					" MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS" + this.NewLine +
					" PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" + this.NewLine +
					" RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU" + this.NewLine +
					" SYST   TYPE   USER" + this.NewLine +
					"214 Have a nice day.";
				this.SendReplyLine(214, help, false);
			}
			else if (command.Equals("ALLO")) { this.SendReplyLine(202, "OK", false); }
			else if (command.Equals("ACCT")) { this.SendReplyLine(202, "OK", false); }
			else if (command.Equals("NOOP")) { this.SendReplyLine(200, "OK", false); }
			else if (command.Equals("PBSZ")) { this.SendReply(200, "OK"); }
			else if (command.Equals("PROT"))
			{
				// Only C is refused with 534 and S or E with 536. P, a missing argument or any
				// other value gets 200.
				if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("C")) { this.SendReply(534, "Protection level C not allowed"); }
				else if (argCount == 1 && (parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S") || parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("E")))
				{
					this.SendReply(536, "Protection level " + parts[1] + " not supported");
				}
				else { this.SendReply(200, "OK"); }
			}
			else if (command.Equals("QUIT"))
			{
				// The data connection is closed with code 210 before 221 is sent. The control
				// socket is not closed here.
				this.CloseDataConnection(210, "Disconnected by the client");
				this.SendReply(221, "Goodbye");
			}
			else 
			{
				// The default 500 text sits in an array so that server.X can replace it. The
				// result is sent as a complete line with code -1.
				string[] output = new string[] { "500 Command \"" + command + "\" Unrecognized" };
				this.server.X(this.GetSessionId(), command, argument, output);
				this.SendReply(-1, output[0]);
			}
		}

		private void OpenDataConnection(bool passive, string address)
		{
			// Every call builds a new TransferSession, and most settings of this session are
			// copied into it. A PgpException during this setup goes to HandleError, but the
			// connection is still started below.
			this.dataConnection = new TransferSession(this, this.ekt);
			this.dataConnection.Vi(this.server.io());
			// This HI call is repeated after the try block, so the value set here is set again
			// once the other settings are in place.
			if (!ArrayUtilities.iV(this.elr)) { this.dataConnection.HI(this.tx()); }
			this.dataConnection.HF(this.localDataPort);
			this.dataConnection.SetCompression(this.compressionEnabled);
			this.dataConnection.SetCompressionLevel(this.compressionLevel);
			try
			{
				this.dataConnection.gi(this.Sl());
				((TransportBase)this.dataConnection).i(false);
				this.dataConnection.SS(this.GetState());
				this.dataConnection.SA(this.tU());
				this.dataConnection.go(this.pi());
				this.dataConnection.Va(this.it());
				this.dataConnection.gu(this.pN());
				this.dataConnection.gc(this.pl());
				this.dataConnection.gz(this.pv());
				this.dataConnection.HW(this.tL());
				this.dataConnection.HY(this.maxRecordSize);
				this.dataConnection.HJ(this.bufferSize);
				this.dataConnection.Vo(this.tb());
				this.dataConnection.Ti(this.pB());
				this.dataConnection.Sg(((ByteDefaults)this).u());
				((ByteDefaults)this.dataConnection).v(this.Ht());
				this.dataConnection.i(this.X());
				((ChannelLifecycle)this.dataConnection).u(this.N());
				this.dataConnection.Hn(this.tA());
				this.dataConnection.B(base.u());
				this.dataConnection.G(this.eku);
				this.dataConnection.@do(this.ir());
				this.dataConnection.df(this.Si());
				this.dataConnection.dk(this.Sj());
				this.dataConnection.dQ(this.Sa());
				this.dataConnection.e(this.v());
				this.dataConnection.Q(base.B());
				this.dataConnection.k(this.D());
				this.dataConnection.f(this.c());
				this.dataConnection.du(this.Su());
				this.dataConnection.Vu(this.IsPassiveAllowed());
				// Vr receives 0 when TLS is active on the control channel or iN() is 1, and 3
				// otherwise.
				this.dataConnection.Vr(this.tlsActive || this.iN() == 1 ? 0 : 3);
				this.dataConnection.Vc(false);
				this.dataConnection.dm(this.iX());
				this.dataConnection.HO(this.tY());
				this.dataConnection.VQ(this);
				this.dataConnection.Vz(this.im());
				this.dataConnection.emv = this.emv;
				((ChannelLifecycle)this.dataConnection).T(((ChannelLifecycle)this).D());
				((TransportBase)this.dataConnection).X(base.j());
				this.dataConnection.VB(this.ip());
				this.dataConnection.dB(this.iy());
				if (this.IsListingAllowed())
				{
					this.dataConnection.dr(this.Sm());
					((TransportBase)this.dataConnection).o(this.m());
					// Only when listing is allowed does the data connection get these extra
					// settings, including an option text built from the data-secure flag.
					this.dataConnection.Sx("SSLRequireReuseSSLSession=" + (this.IsDataSecure() ? "True" : "False"));
				}
				if (!ArrayUtilities.iV(this.elr)) { this.dataConnection.HI(this.tx()); }
			}
			catch (PgpException ex) { this.HandleError(ex.y(), ex.o()); }
			if (!passive) // Active mode.
			{
				string[] endpoint = ArrayUtilities.l(address, " ", true, false);
				this.dataConnection.HF(20);
				this.dataConnection.HC(endpoint[0]);
				this.dataConnection.gB((int)ArrayUtilities.iY(endpoint[1]));
			}
			else
			{
				if (this.server != null)
				{
					// Passive mode takes its two values from the server when one is present, and
					// otherwise keeps the defaults.
					this.dataConnection.v(this.server.s());
					this.dataConnection.s(this.server.k());
				}
			}
			this.dataConnection.Start(passive);
		}

		/// <summary>
		/// Pumps tI until the data connection is active or tS() turns false. For PgpException code
		/// 293, 425 is sent first, and the exception is always rethrown, which ends the current
		/// command handler.
		/// </summary>
		private void WaitForDataConnection()
		{
			while (this.tS() && !this.dataConnection.IsActive())
			{
				try { this.tI(); }
				catch (PgpException ex)
				{
					if (ex.y() == 293) { this.SendReply(425, "Unable to build data connection: TLS session of data connection not resumed."); }
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns true even when there is no data connection, and false only if closing throws. A
		/// completion callback is made only while a transfer is active, and a negative code becomes
		/// 204 when the connection was receiving or 206 otherwise.
		/// </summary>
		private bool CloseDataConnection(int code, string message)
		{
			bool receiving, closed;
			try
			{
				if (this.dataConnection != null)
				{
					receiving = this.dataConnection.IsReceiving();
					this.dataConnection.Abort();

					if (this.activeTransferPath != null)
					{
						if (code < 0) { code = receiving ? 204 : 206; }
						this.NotifyTransferComplete(receiving ? 1 : 0, code, message);
					}
				}
				closed = true;
			}
			catch (Exception) { closed = false; }
			return closed;
		}

		private string FormatPassiveAddress(bool extended)
		{
			string host = this.dataConnection.tx();
			int port = this.dataConnection.td();
			// A non-empty server.N() replaces the host the data connection reports, for example
			// when the server sits behind NAT.
			if (this.server != null && !ArrayUtilities.iV(this.server.N())) { host = this.server.N(); }
			string reply;
			// EPSV gives only the port, as in "(|||50000|)". The client reuses the control
			// connection's host.
			if (extended) { reply = "(|||" + port + "|)"; }
			else
			{
				ModeListBuilder builder = new ModeListBuilder();
				if (host.Equals("0.0.0.0")) { host = EdiHashLookup.h(); }
				builder.qpR("(");
				string[] octets = ArrayUtilities.VX(host, ".");
				for (int index = 0; index < octets.Length; index++)
				{
					builder.qpR(octets[index]);
					builder.qpR(",");
				}
				builder.qpR((port >> 8) + ",");
				builder.qpR((port & 255) + ")");
				reply = builder.j();
			}
			return reply;
		}

		private string ParseActiveAddress(string argument, bool extended)
		{
			string[] fields;
			string address;
			if (extended)
			{
				// EPRT must produce exactly three fields. The second and third become the host and
				// port text, which are not validated here.
				fields = ArrayUtilities.l(argument, "|", true, false);
				if (fields.Length != 3) { return null; }
				address = fields[1] + " " + fields[2];
			}
			else
			{
				fields = ArrayUtilities.l(argument, ",", true, false);
				try
				{
					if (fields.Length != 6) { return null; }
					int octet1 = (int)ArrayUtilities.iY(fields[0]);
					int octet2 = (int)ArrayUtilities.iY(fields[1]);
					int octet3 = (int)ArrayUtilities.iY(fields[2]);
					int octet4 = (int)ArrayUtilities.iY(fields[3]);
					int portHigh = (int)ArrayUtilities.iY(fields[4]);
					int portLow = (int)ArrayUtilities.iY(fields[5]);
					address = octet1 + "." + octet2 + "." + octet3 + "." + octet4 + " " + (portHigh * 256 + portLow);
				}
				catch (Exception) { return null; }
			}
			return address;
		}

		private bool IsPeerAddress(string address)
		{
			System.Net.IPAddress requested;
			// Only the host part before the space is compared. Without a known peer, or with a
			// host that does not parse, the request is refused.
			if (peerAddress == null || !System.Net.IPAddress.TryParse(ArrayUtilities.l(address, " ", true, false)[0], out requested)) { return false; }
			System.Net.IPAddress peer = peerAddress.IsIPv4MappedToIPv6 ? peerAddress.MapToIPv4() : peerAddress;
			if (requested.IsIPv4MappedToIPv6) { requested = requested.MapToIPv4(); }
			return peer.Equals(requested);
		}

		private string ResolvePath(string path)
		{
			string resolved = PathHelper.P(this.GetCurrentDirectory(), path);
			return resolved;
		}

		private FileHelper GetLocalFile(string path) { return this.GetLocalFile(path, false); }
		/// <summary>
		/// Returns null when there is no physical root, so callers check the root first. With
		/// skipServerMapping false, server.Fa receives the path in a one-element array and can
		/// replace it before the FileHelper is built.
		/// </summary>
		private FileHelper GetLocalFile(string path, bool skipServerMapping)
		{
			string resolved = this.ResolvePath(path);
			string[] localPath;
			if (this.GetPhysicalRoot().Length > 0)
			{
				localPath = new string[] { PathHelper.y(this.GetPhysicalRoot(), this.GetHomeDirectory(), resolved) };
				if (!skipServerMapping && this.server != null) { this.server.Fa(localPath); }
				return new FileHelper(localPath[0]);
			}
			else { return null; }
		}

		/// <summary>
		/// These callbacks pass data connection events on to the server, tagging each one "[DI]" so
		/// they can be told apart from control channel messages.
		/// </summary>
		public void OnDataConnectionLog(TransferSession connection, int code, string message)
		{
			if (this.server != null) { this.server.Cb(this.GetSessionId(), code, "[DI] " + message); }
		}

		public void OnDataConnectionCode(TransferSession connection, int code) { this.SH(code); }

		public void OnDataConnectionMessage(TransferSession connection, string message)
		{
			if (this.server != null) { this.server.WW(this.GetSessionId(), "[DI] " + message); }
		}

		public void OnDataConnectionReply(TransferSession connection, int level, string message, string category)
		{
			if (this.GetLogLevel() >= level) { this.server.y(this.GetSessionId(), level, "[DI] " + message, category); }
		}

		public void NotifyTransferStart(int direction)
		{
			if (this.server != null) { this.server.s(this.GetSessionId(), this.GetTransferPath(), direction); }
		}

		public void NotifyTransferData(int direction, long position, byte[] data)
		{
			if (this.server != null) { this.server.a(this.GetSessionId(), this.GetTransferPath(), direction, position, data); }
		}

		/// <summary>
		/// Going by its replies, direction 1 is a download and 0 an upload. The final hook can
		/// change the code and message. A nonzero result goes to HandleError and is answered by the
		/// original code: 301 gives 426, 210 gives 421, and anything else gives 450. Zero gives
		/// 226. Replies are sent only while tS() holds.
		/// </summary>
		public void NotifyTransferComplete(int direction, int code, string message)
		{
			if (this.server != null) { this.server.u(this.GetSessionId(), this.GetTransferPath(), direction, code, message); }
			int[] resultCode = new int[] { code };
			string[] resultMessage = new string[] { message };
			if (direction == 1)
			{
				if (this.server != null) { this.server.G(this.GetSessionId(), this.activeTransferPath, this.dataConnection == null ? 0L : this.dataConnection.GetResumeOffset(), false, new string[] { this.activeLocalFile }, resultCode, resultMessage); }
				if (resultCode[0] != 0) { this.HandleError(resultCode[0], resultMessage[0]); }
				if (this.tS())
				{
					if (resultCode[0] != 0)
					{
						if (code == 301) { this.SendReply(426, resultMessage[0]); }
						else if (code == 210) { this.SendReply(421, resultMessage[0]); }
						else { this.SendReply(450, "Failed to download file \"" + this.activeTransferPath + "\" - " + resultMessage[0]); }
					}
					else { this.SendReply(226, "Successfully transferred \"" + this.activeTransferPath + "\""); }
				}
			}
			if (direction == 0)
			{
				if (this.server != null) { this.server.x(this.GetSessionId(), this.activeTransferPath, this.dataConnection == null ? 0L : this.dataConnection.GetResumeOffset(), ArrayUtilities.VQ(this.lastCommand, "APPE"), ArrayUtilities.VQ(this.lastCommand, "STOU"), false, new string[] { this.activeLocalFile }, resultCode, resultMessage); }
				if (resultCode[0] != 0) { this.HandleError(resultCode[0], resultMessage[0]); }
				if (this.tS())
				{
					if (resultCode[0] != 0)
					{
						if (code == 301) { this.SendReply(426, resultMessage[0]); }
						else if (code == 210) { this.SendReply(421, resultMessage[0]); }
						else { this.SendReply(450, "Failed to upload file \"" + this.activeTransferPath + "\" - " + resultMessage[0]); }
					}
					else { this.SendReply(226, "Successfully transferred \"" + this.activeTransferPath + "\""); }
				}
			}
			// Clearing these lets the command gate accept commands other than ABOR again.
			this.activeTransferPath = null;
			this.activeLocalFile = null;
		}

		public bool Authenticate(string name, string password)
		{
			bool accepted = this.server.D(this, name, password);
			return accepted;
		}

		/// <summary>
		/// Returns 0 when done with nothing to stream, 1 on failure with error[0] set and the data
		/// connection aborted, or 2 when a stream has been attached. The order of preference is
		/// fileData, then a stream present after the hook, then the local file.
		/// </summary>
		public int RetrieveFile(string path, string[] error)
		{
			int[] resultCode;
			string[] localPath;

			resultCode = new int[] { 0 };
			localPath = new string[] { "" };

			if (this.downloadStream == null && this.GetPhysicalRoot().Length > 0)
			{
				try
				{
					FileHelper localFile = this.GetLocalFile(path);
					if (localFile != null) { localPath[0] = localFile.Vi(); }
				}
				catch (Exception) { }
			}
			this.downloadStream = null;

			// The pre-download hook receives the resume offset and a one-element local path it can
			// change. Any nonzero code it leaves aborts the download.
			this.server.G(this.GetSessionId(), path, this.dataConnection.GetResumeOffset(), true, localPath, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				this.dataConnection.Abort();
				return 1;
			}

			bool noFileData = this.fileData == null || this.fileData.Length == 0;
			// A local file is opened only when no stream is present, fileData is empty and the
			// hook left a path. A missing file, or an IOException while opening it, gives 203.
			if (this.downloadStream == null && noFileData && !ArrayUtilities.iV(localPath[0]))
			{
				this.activeLocalFile = localPath[0];
				FileHelper localFile = new FileHelper(localPath[0]);
				if (localFile.Vu())
				{
					try
					{
						this.downloadStream = new FileByteStream(localFile.Vi());
						// A positive REST offset moves the file stream forward before sending, so
						// the transfer resumes from that byte.
						if (this.dataConnection.GetResumeOffset() > 0L)
						{
							((FileByteStream)this.downloadStream).LH(this.dataConnection.GetResumeOffset());
							this.LogInfo("Restart transferring file from " + this.dataConnection.GetResumeOffset() + ".");
						}
						this.LogInfo("Downloaded server file at \"" + path + "\"(" + localFile.Vi() + ")");
					}
					catch (IOException ex)
					{
						resultCode[0] = 203;
						error[0] = "Failed to create input file stream: " + PgpException.o(ex);
						this.dataConnection.Abort();
						return 1;
					}
				}
				else
				{
					resultCode[0] = 203;
					error[0] = "File \"" + path + "\" does not exist.";
					this.dataConnection.Abort();
					return 1;
				}
			}
			else if (this.downloadStream != null && noFileData) { this.LogInfo("Downloaded server file at \"" + path + "\"(InputStream)"); }

			if (!noFileData)
			{
				this.LogInfo("Downloaded server file at \"" + path + "\"(FileData)");
				this.downloadStream = new MemoryInputStream(this.fileData);
			}
			// Once the stream is handed over, activeTransferPath is set, which holds back all
			// commands except ABOR until NotifyTransferComplete runs.
			if (this.downloadStream != null)
			{
				this.dataConnection.SetReader(this.downloadStream);
				this.downloadStream = null;
				this.activeTransferPath = path;
				this.dataConnection.SetPendingData(null);
				EdiHashLookup.k(this.ekt);
				return 2;
			}

			// Reached only when nothing was attached, for example with no root, no stream and no
			// fileData. The post hook runs at once, and a zero result makes RETR reply 226.
			this.server.G(this.GetSessionId(), path, this.dataConnection == null ? 0L : this.dataConnection.GetResumeOffset(), false, localPath, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				this.dataConnection.Abort();
				return 1;
			}
			return 0;
		}

		public int StoreFile(string path, bool append, bool unique, string[] error, string[] uniqueName)
		{
			string storedPath = path;
			int[] resultCode;
			string[] localPath;

			resultCode = new int[] { 0 };
			// A missing upload permission sets 209 before the hook runs. The hook receives that
			// code, and only the value it holds after the hook returns decides whether to abort.
			if (!this.user.i())
			{
				resultCode[0] = 209;
				error[0] = "No permission to upload file \"" + path + "\" for user \"" + this.user.e() + "\"";
			}
			localPath = new string[] { "" };

			if (this.uploadStream == null && this.GetPhysicalRoot().Length > 0)
			{
				try
				{
					FileHelper localFile = this.GetLocalFile(path);
					if (localFile != null) { localPath[0] = localFile.Vi(); }
				}
				catch (Exception) { }
			}
			this.uploadStream = null;

			this.server.x(this.GetSessionId(), path, this.dataConnection == null ? 0L : this.dataConnection.GetResumeOffset(), ArrayUtilities.VQ(this.lastCommand, "APPE"), ArrayUtilities.VQ(this.lastCommand, "STOU"), true, localPath, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				this.dataConnection.Abort();
				return 1;
			}
			if (this.uploadStream == null && !ArrayUtilities.iV(localPath[0]))
			{
				this.activeLocalFile = localPath[0];
				FileHelper localFile = new FileHelper(localPath[0]);
				// For an existing file, STOU asks PathHelper.o for a free name and inserts the
				// suffix before a matching extension. With extension ".txt" and suffix "_1",
				// "/in/a.txt" becomes "/in/a_1.txt".
				if (localFile.Vu())
				{
					if (unique)
					{
						try
						{
							string fullName = localFile.Vi();
							string[] extension = new string[1];
							string[] suffix = new string[1];
							localFile = PathHelper.o(fullName, extension, suffix);
							if (path.EndsWith(extension[0], StringComparison.Ordinal)) { path = ArrayUtilities.k(path, 0, path.Length - extension[0].Length) + suffix[0] + extension[0]; }
							if (uniqueName != null) { uniqueName[0] = path; }
							storedPath = path;
						}
						catch (IOException ex)
						{
							resultCode[0] = 206;
							error[0] = "Failed to get unique file name: " + PgpException.o(ex);
							this.dataConnection.Abort();
							return 1;
						}
					}
					else
					{
						// Without the unique flag, an existing file is refused with 205 while
						// server.D() is false. This also applies to APPE.
						if (!this.server.D())
						{
							resultCode[0] = 205;
							error[0] = "The file \"" + path + "\" already exists and Overwrite is false.";
							this.dataConnection.Abort();
							return 1;
						}
					}
				}

				try
				{
					string localName = localFile.Vi();
					// A positive REST offset opens the file with LocalFileStream and seeks to that
					// offset. Otherwise FileOutputStream is used with the append flag, so STOR
					// truncates and APPE appends.
					if (this.dataConnection.GetResumeOffset() > 0L)
					{
						this.uploadStream = new LocalFileStream(localName, true);
						((LocalFileStream)this.uploadStream).SetPosition(this.dataConnection.GetResumeOffset());
						this.LogInfo("Restart transferring file from " + this.dataConnection.GetResumeOffset() + ".");
					}
					else { this.uploadStream = (ByteStream)(Stream)new ByteStreamWrapper((Stream)(ByteStream)new FileOutputStream(localName, append)); }
					this.LogInfo("Uploaded client file to server at \"" + storedPath + "\"(" + localName + ")");
				}
				catch (IOException ex)
				{
					resultCode[0] = 203;
					error[0] = "Failed to create output file stream: " + PgpException.o(ex);
					this.dataConnection.Abort();
					return 1;
				}
			}
			else if (this.uploadStream != null) { this.LogInfo("Uploaded client file to server at \"" + storedPath + "\"(OutputStream)"); }

			// With no local path and no stream from the hook, the upload goes to a
			// MemoryCaptureStream built on this session.
			if (this.uploadStream == null)
			{
				this.LogInfo("Uploaded client file to server at \"" + storedPath + "\"(FileData)");
				this.uploadStream = new MemoryCaptureStream(this, append);
			}
			if (this.uploadStream != null)
			{
				this.dataConnection.SetWriter(this.uploadStream);
				this.uploadStream = null;
				this.activeTransferPath = storedPath;
				// Unlike downloads, which queue null pending data, uploads call Resume so the
				// connection starts reading.
				this.dataConnection.Resume();
				EdiHashLookup.k(this.ekt);
				return 2;
			}

			resultCode[0] = 206;
			error[0] = "The home directory is empty and an output stream is not specified.";
			this.dataConnection.Abort();
			return 1;
		}

		/// <summary>
		/// Follows the two-phase pattern: the pre hook, then a local delete when there is a root,
		/// then the post hook. A local failure sets 207 without returning, so the post hook sees
		/// that code and decides the outcome.
		/// </summary>
		public bool DeleteFile(string path, string[] error)
		{
			int[] resultCode;
			resultCode = new int[] { 0 };
			if (!this.user.k())
			{
				resultCode[0] = 209;
				error[0] = "No permission to delete file \"" + path + "\" for user \"" + this.user.e() + "\"";
			}

			this.server.B(this.GetSessionId(), path, true, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}

			if (this.GetPhysicalRoot().Length > 0)
			{
				FileHelper localFile = this.GetLocalFile(path);
				if (localFile.Vu())
				{
					if (!localFile.u())
					{
						resultCode[0] = 207;
						error[0] = "The file \"" + path + "\" cannot be deleted.";
					}
					else { this.LogInfo("Deleted file \"" + path + "\" successfully"); }
				}
				else
				{
					resultCode[0] = 207;
					error[0] = "The file \"" + path + "\" does not exist.";
				}
			}

			this.server.B(this.GetSessionId(), path, false, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The source and target are mapped separately. The target's server mapping is skipped when
		/// the source's VQ() holds. A failed local move sets 208, which the post hook sees.
		/// </summary>
		public bool RenameFile(string from, string to, string[] error)
		{
			int[] resultCode;
			resultCode = new int[] { 0 };
			if (!this.user.T())
			{
				resultCode[0] = 209;
				error[0] = "No permission to rename \"" + from + "\" to \"" + to + "\" for user \"" + this.user.e() + "\"";
			}

			this.server.h(this.GetSessionId(), from, to, true, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}

			if (this.GetPhysicalRoot().Length > 0)
			{
				FileHelper source = this.GetLocalFile(from);
				FileHelper target = this.GetLocalFile(to, source.VQ());
				if (!source.k(target))
				{
					resultCode[0] = 208;
					error[0] = "Failed to rename file \"" + from + "\" to \"" + to + "\"";
				}
				else
				{
					try { this.LogInfo("Renamed file \"" + from + "\" to \"" + to + "\" successfully"); }
					catch (Exception) { }
				}
			}

			this.server.h(this.GetSessionId(), from, to, false, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only SIZE and MDTM reach the hooks. If the pre hook fills the output, that value is
		/// returned at once, skipping both the local lookup and the post hook.
		/// </summary>
		public bool GetFileProperty(string path, string command, string[] output, string[] error)
		{
			int[] resultCode;
			resultCode = new int[] { 0 };
			if (command.Equals("SIZE")) { this.server.Q(this.GetSessionId(), path, true, output, resultCode, error); }
			else if (command.Equals("MDTM")) { this.server.B(this.GetSessionId(), path, true, output, resultCode, error); }
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			if (output[0].Length > 0) { return true; }

			if (this.GetPhysicalRoot().Length > 0)
			{
				FileHelper localFile = this.GetLocalFile(path);
				if (!localFile.Q())
				{
					resultCode[0] = 303;
					error[0] = "The file \"" + path + "\" does not exist.";
				}
				else
				{
					// The size is written as a decimal string. The modified time goes through
					// DateUtil.j with an empty argument.
					if (command.Equals("SIZE")) { output[0] = localFile.k() + ""; }
					else if (command.Equals("MDTM"))
					{
						DateUtil modified = new DateUtil(localFile.P());
						output[0] = modified.j("");
					}
				}
			}

			if (command.Equals("SIZE")) { this.server.Q(this.GetSessionId(), path, false, output, resultCode, error); }
			else if (command.Equals("MDTM")) { this.server.B(this.GetSessionId(), path, false, output, resultCode, error); }
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The listing can come from entries the pre hook added, output text it set, the local
		/// directory through PathHelper.S, or entries from the post hook. Any non-empty output
		/// after the first phase is returned at once.
		/// </summary>
		public bool ListDirectory(string command, string path, string[] output, string[] error)
		{
			this.LogInfo("List directory \"" + path + "\"");
			int listStyle = this.server == null ? -1 : this.server.r();
			int[] resultCode;
			string[] localPath;

			resultCode = new int[] { 0 };
			localPath = new string[] { "" };
			// Without a physical root the local path stays empty, and PathHelper.S is never
			// called.
			if (this.GetPhysicalRoot().Length > 0) { localPath[0] = PathHelper.y(this.GetPhysicalRoot(), this.GetHomeDirectory(), path); }

			this.listingEntries = new HeaderCollection();
			this.server.R(this.GetSessionId(), path, command, true, localPath, output, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				this.listingEntries = null;
				return false;
			}

			if (this.listingEntries.Count > 0)
			{
				output[0] = PathHelper.a(command, path, this.NewLine, this.user, this.listingEntries, listStyle, this);
				this.listingEntries = null;
			}
			if (output[0].Length > 0) { return true; }

			if (!ArrayUtilities.iV(localPath[0])) { PathHelper.S(localPath[0], path, command, this.NewLine, output, this.user, listStyle, resultCode, error); }

			this.listingEntries = new HeaderCollection();
			this.server.R(this.GetSessionId(), path, command, false, localPath, output, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				this.listingEntries = null;
				return false;
			}

			if (this.listingEntries.Count > 0)
			{
				output[0] = PathHelper.a(command, path, this.NewLine, this.user, this.listingEntries, listStyle, this);
				this.listingEntries = null;
			}
			return true;
		}

		/// <summary>
		/// A missing local directory returns false with 203, without calling HandleError or the
		/// post hook. currentDirectory is updated before the post hook runs.
		/// </summary>
		public bool ChangeDirectory(string from, string to, string[] error)
		{
			int[] resultCode;
			resultCode = new int[] { 0 };

			this.server.f(this.GetSessionId(), from, to, true, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}

			if (this.GetPhysicalRoot().Length > 0)
			{
				if (!PathHelper.i(this.GetPhysicalRoot(), this.GetHomeDirectory(), to))
				{
					resultCode[0] = 203;
					error[0] = "Directory \"" + to + "\" does not exist.";
					return false;
				}
			}
			this.SetCurrentDirectory(to);

			this.server.f(this.GetSessionId(), from, to, false, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The pre hook sees any missing permission as code 209. Locally, only an existing
		/// directory is deleted, and both a failed delete and a missing directory set 207 for the
		/// post hook.
		/// </summary>
		public bool RemoveDirectory(string path, string[] error)
		{
			this.LogInfo("Remove directory \"" + path + "\"");
			int[] resultCode;
			resultCode = new int[] { 0 };
			if (!this.user.o())
			{
				resultCode[0] = 209;
				error[0] = "No permission to remove directory \"" + path + "\" for user \"" + this.user.e() + "\"";
			}

			this.server.l(this.GetSessionId(), path, true, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}

			if (this.GetPhysicalRoot().Length > 0)
			{
				string localPath = PathHelper.y(this.GetPhysicalRoot(), this.GetHomeDirectory(), path);
				FileHelper directory = new FileHelper(localPath);
				if (directory.VQ())
				{
					if (!directory.u())
					{
						resultCode[0] = 207;
						error[0] = "The directory \"" + localPath + "\" cannot be deleted.";
					}
				}
				else
				{
					resultCode[0] = 207;
					error[0] = "The directory \"" + localPath + "\" does not exist.";
				}
			}

			this.server.l(this.GetSessionId(), path, false, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// An existing directory counts as success. Only when VQ() and Vo() both fail is 208 set
		/// for the post hook.
		/// </summary>
		public bool CreateDirectory(string path, string[] error)
		{
			this.LogInfo("Create directory \"" + path + "\"");
			int[] resultCode;
			resultCode = new int[] { 0 };
			if (!this.user.B())
			{
				resultCode[0] = 209;
				error[0] = "No permission to create directory \"" + path + "\" for user \"" + this.user.e() + "\"";
			}

			this.server.w(this.GetSessionId(), path, true, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}

			if (this.GetPhysicalRoot().Length > 0)
			{
				string localPath = PathHelper.y(this.GetPhysicalRoot(), this.GetHomeDirectory(), path);
				FileHelper directory = new FileHelper(localPath);
				if (!directory.VQ() && !directory.Vo())
				{
					resultCode[0] = 208;
					error[0] = "Failed to create directory \"" + localPath + "\".";
				}
			}

			this.server.w(this.GetSessionId(), path, false, resultCode, error);
			if (resultCode[0] != 0)
			{
				this.HandleError(resultCode[0], error[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// No server hooks are called. Without a physical root this returns true and changes
		/// nothing, and MFMT still answers 213.
		/// </summary>
		public bool SetModifiedTime(string path, string modifiedTime, string[] error)
		{
			string localPath;
			if (this.GetPhysicalRoot().Length > 0)
			{
				localPath = PathHelper.y(this.GetPhysicalRoot(), this.GetHomeDirectory(), path);
				if (!PathHelper.Q(localPath, modifiedTime, error)) { return false; }
			}
			return true;
		}

		public void LogInfo(string message) { if (this.GetLogLevel() >= 1) { this.server.y(this.GetSessionId(), 1, message, "Info"); } }

		/// <summary>
		/// Every failure path in this class reports through this method, using the same Cb hook
		/// that data connection log events use.
		/// </summary>
		public override void HandleError(int code, string message) { this.server.Cb(this.GetSessionId(), code, message); }

		internal override void SetDefaultSecurityMode()
		{
			// base.V becomes 1 when iN() is neither 1 nor 0, or when iN() is 0 and server.td() is
			// 21. It becomes 3 when iN() is 1, or when iN() is 0 with any other td(), such as 990.
			if (this.iN() != 1 && (this.iN() != 0 || this.server.td() == 21)) { base.V = 1; }
			else { base.V = 3; }
		}
	}
}
