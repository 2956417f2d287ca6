/*
 * Runs one FTP control-connection session. ReceiveData turns incoming bytes into a line for
 * ProcessCommand, which splits it into a verb and an argument and answers through a chain of verb
 * comparisons that write numbered replies with SendResponse. Transfer verbs need a TransferSession
 * made earlier by PASV, EPSV, PORT or EPRT; RETR, STOR, APPE, STOU and the listing verbs wait for
 * it, then hand it a reader, a writer or pending text. Each file operation raises a server
 * pre-event with a code slot, does local work under the user's root, then raises a post-event, and
 * any nonzero code fails it. While activeTransferPath is set, only ABOR is accepted.
 */
namespace DataProvider {
    using System;
    using System.Globalization;
    /// <summary>
    /// A session belongs to the FtpServer passed to the constructor, and nearly every step reports
    /// to it. Command handlers share their results through the fields below. Transfers run on the
    /// separate TransferSession, and FinishTransfer closes them.
    /// </summary>
    internal sealed class FtpSession2 : ConnectionHandler
    {
        /// <summary>
        /// Added to every reply by SendResponseText. FEAT, HELP and directory listings also use it
        /// between their lines, so changing it changes all outgoing text.
        /// </summary>
        public string LineEnding = "\r\n";
        /// <summary>
        /// Replaced by each PASV, EPSV, PORT or EPRT through OpenDataConnection and null before the
        /// first of them. REST replies 503 while it is null or idle.
        /// </summary>
        private TransferSession dataSession = null;
        /// <summary>
        /// Set through SetUser. Its link target becomes the virtual root, its path the starting
        /// directory, and its Can* permissions gate uploads, deletes, renames and directory
        /// changes.
        /// </summary>
        private FileEntry2 user = null;
        private FtpServer server = null;
        /// <summary>
        /// Filled by USER and defaults to "anonymous" when USER has no argument. PASS sends it,
        /// with the password, to CheckLogin.
        /// </summary>
        private string loginName = "";
        /// <summary>
        /// Passed to the data session's fe call in OpenDataConnection. The active-mode branch later
        /// passes 20 to the same call.
        /// </summary>
        private int dataConnectTimeout = 0;
        /// <summary>
        /// Set only by MODE Z, and only when server.GetKeyData() is true. Like modeZLevel, it is
        /// copied into each new data session, so a change takes effect at the next PASV, EPSV, PORT
        /// or EPRT.
        /// </summary>
        private bool modeZEnabled = false;
        /// <summary>
        /// Default level 7, replaced by "OPTS MODE Z LEVEL n" when the number parses.
        /// </summary>
        private int modeZLevel = 7;
        /// <summary>
        /// Set by AUTH right after the 234 reply. Once true, USER and PASS are allowed even when
        /// mO() is 4, and OpenDataConnection passes 0 to the data session's SA call.
        /// </summary>
        private bool tlsActive = false;
        /// <summary>
        /// Only a successful PASS sets this, and nothing in this class clears it. Until then the
        /// gate in ProcessCommand admits only a fixed list of verbs.
        /// </summary>
        private bool loggedIn = false;
        /// <summary>
        /// Identifies this session in every server log and event call.
        /// </summary>
        private string sessionKey = "";
        /// <summary>
        /// A virtual path, and the base that ListingBuilder.NormalizePath resolves relative
        /// arguments against. ChangeDirectory and SetUser change it.
        /// </summary>
        private string currentDirectory = "/";
        /// <summary>
        /// Last path named by RETR, STOR, APPE, STOU, MFMT, DELE or RNFR. RNTO renames from this
        /// path, so whichever of these came last becomes the source.
        /// </summary>
        private string transferPath = "";
        private string hostName = "";
        private int portNumber = 0;
        private int timeoutSeconds = 0;
        private bool sessionFlag = true;
        private string lastCommand = "";
        /// <summary>
        /// 1 after TYPE A, 2 after TYPE I (the default). This class only stores and clones it.
        /// </summary>
        private int transferType = 2;
        /// <summary>
        /// Non-null from the moment StartDownload or StartUpload hands a stream to the data session
        /// until FinishTransfer clears it. While it is set, ProcessCommand refuses every verb
        /// except ABOR.
        /// </summary>
        private string activeTransferPath = null;
        /// <summary>
        /// The local file behind the active transfer, handed to the server's upload and download
        /// events in FinishTransfer.
        /// </summary>
        private string activeLocalFile = null;
        /// <summary>
        /// Passed to each data session through Sf.
        /// </summary>
        private bool resumeEnabled = true;
        /// <summary>
        /// When true, OpenDataConnection adds the encryption settings, including the
        /// SSLRequireReuseSSLSession flag built from reuseSslSession.
        /// </summary>
        private bool encryptionRequired = true;
        private bool reuseSslSession = false;
        /// <summary>
        /// 1048576 bytes (1 MiB) and, on the next line, 262144 bytes (256 KiB). They go to the data
        /// session's fa and fy calls and can be changed through SetMaxBufferSize and
        /// SetMinBufferSize before a data connection is opened.
        /// </summary>
        private int maxBufferSize = 1048576;
        private int minBufferSize = 262144;
        /// <summary>
        /// Milliseconds from IoUtil.UtcNowMillis. It is refreshed by every command received, every
        /// reply sent, and by GetLastActivity while a data session is busy.
        /// </summary>
        private long lastActivity = 0L;
        /// <summary>
        /// The download and upload streams are held only while a transfer is being set up. Each is
        /// handed to the data session and then set back to null.
        /// </summary>
        private StreamWrapper inputStream = null;
        private StreamWrapper outputStream = null;
        /// <summary>
        /// A fresh ItemList is put here before each listing event. If it holds entries after the
        /// event returns, ListingBuilder.BuildListingReply builds the listing from them instead of
        /// the local directory.
        /// </summary>
        private ItemList listingEntries = null;
        /// <summary>
        /// When non-empty, downloads are served from these bytes through a BufferStream instead of
        /// a local file.
        /// </summary>
        private byte[] fileData = ByteConstants.DefaultKey;
        /// <summary>
        /// The client's IP from the control socket. IsPeerAddress checks PORT and EPRT targets
        /// against it.
        /// </summary>
        private System.Net.IPAddress peerAddress = null;
        /// <summary>
        /// Used by Clone. It has no server, so LogLevel returns 0 and calls that use server
        /// directly need one set some other way.
        /// </summary>
        public FtpSession2() : base(null, null, null, null) {
        }

        /// <summary>
        /// Keeps the owning server and takes the peer IP from the socket. If the endpoint is not an
        /// IPEndPoint, or reading it throws, peerAddress stays null, and IsPeerAddress then accepts
        /// any address.
        /// </summary>
        public FtpSession2(FtpServer owner, System.Net.Sockets.Socket socket, object state, string id) : base(owner, socket, state, id) {
            server = owner;
            try {
                if (socket != null && socket.RemoteEndPoint is System.Net.IPEndPoint) {
                    peerAddress = ((System.Net.IPEndPoint)socket.RemoteEndPoint).Address;
                }
            } catch (System.Exception) {
                peerAddress = null;
            }
        }

        public string SessionKey() {
            return sessionKey;
        }

        public string UserName() {
            // Returns user.GetGroup(), or "" with no user. A non-empty value turns on the local
            // file-system work in GetLocalFile, ListDirectory and the other file methods.
            return user == null ? "" : user.GetGroup();
        }

        public string RootDirectory() {
            // Falls back to "/" when there is no user or when StringHelper.yC returns true for the
            // user's link target. Otherwise the link target is the virtual root that CDUP and path
            // mapping depend on.
            return user == null || StringHelper.yC(user.GetLinkTarget()) ? "/" : user.GetLinkTarget();
        }

        public string GetName() {
            // Returns the current virtual directory. Command handlers use it as the base for path
            // normalization.
            return currentDirectory;
        }

        public string TransferPath() {
            return transferPath;
        }

        public string HostName() {
            return hostName;
        }

        public int PortNumber() {
            return portNumber;
        }

        public override int TimeoutSeconds() {
            return timeoutSeconds;
        }

        public bool IsTlsActive() {
            return tlsActive;
        }

        public bool ResumeEnabled() {
            return resumeEnabled;
        }

        public bool EncryptionRequired() {
            return encryptionRequired;
        }

        public bool ReuseSslSession() {
            return reuseSslSession;
        }

        public byte[] FileData() {
            return fileData;
        }

        public override int LogLevel() {
            // 0 without a server, otherwise server.fR(). Level 1 and above enables LogInfo
            // messages, and level 2 and above adds the Send/Recv trail.
            return server == null ? 0 : server.fR();
        }

        public void SetSessionKey(string value) {
            sessionKey = value;
        }

        public void SetCurrentDirectory(string value) {
            currentDirectory = value;
        }

        public void SetHostName(string value) {
            hostName = value;
        }

        public void SetPortNumber(int value) {
            portNumber = value;
        }

        public override void SetTimeout(int value) {
            timeoutSeconds = value;
        }

        public void SetReuseSslSession(bool value) {
            reuseSslSession = value;
        }

        public void SetMaxBufferSize(int value) {
            maxBufferSize = value;
        }

        public void SetMinBufferSize(int value) {
            minBufferSize = value;
        }

        public void SetFileData(byte[] data) {
            fileData = data;
        }

        /// <summary>
        /// Copies only the settings assigned below. User, login and TLS state, the data session,
        /// streams, peer address, buffer sizes, fileData and the mode-Z settings keep the values of
        /// the parameterless constructor, which also leaves server null.
        /// </summary>
        public override object Clone() {
            FtpSession2 copy = new FtpSession2();
            copy.sessionKey = sessionKey;
            copy.currentDirectory = currentDirectory;
            copy.transferPath = transferPath;
            copy.hostName = hostName;
            copy.portNumber = portNumber;
            copy.timeoutSeconds = timeoutSeconds;
            copy.sessionFlag = sessionFlag;
            copy.lastCommand = lastCommand;
            copy.transferType = transferType;
            copy.resumeEnabled = resumeEnabled;
            copy.encryptionRequired = encryptionRequired;
            object result = copy;
            return result;
        }

        /// <summary>
        /// Resets the directory to the new user's root and clears transferPath. The user's own path
        /// replaces it only if it is longer than the root and starts with it (ordinal). Example:
        /// root "/home", path "/home/docs" gives "/home/docs"; path "/other" leaves "/home".
        /// </summary>
        public void SetUser(FileEntry2 entry) {
            user = entry;
            currentDirectory = RootDirectory();
            transferPath = "";
            if (entry != null) {
                string entryPath = entry.GetPath();
                if (!(StringHelper.yC(entryPath)) && entryPath.Length > currentDirectory.Length && entryPath.StartsWith(currentDirectory, System.StringComparison.Ordinal)) {
                    currentDirectory = entryPath;
                }
            }
        }

        public FileEntry2 GetUser() {
            return user;
        }

        /// <summary>
        /// While a data session exists and is not idle, the timestamp is refreshed here, so a
        /// running transfer counts as activity even when the control connection is silent.
        /// </summary>
        public long GetLastActivity() {
            if (!(dataSession == null || dataSession.IsIdle())) {
                lastActivity = IoUtil.UtcNowMillis();
            }
            return lastActivity;
        }

        /// <summary>
        /// With a transfer running, CloseDataConnection(210) goes through FinishTransfer, which
        /// maps code 210 to a 421 reply. Without one, 421 is sent directly. Then the timeout is cut
        /// to 5 and fR(false) is called.
        /// </summary>
        public void Disconnect() {
            if (activeTransferPath != null && dataSession != null) {
                this.CloseDataConnection(210, "Disconnected by the server.");
            } else {
                this.SendResponse(421, "Disconnected by the server.");
            }
            SetTimeout(5);
            fR(false);
        }

        public override void ReceiveData(byte[] data, bool last) {
            // Each received buffer is decoded with StringHelper.rO and treated as one command
            // line; the last flag is not used.
            ProcessCommand(StringHelper.rO(data));
        }

        public void SendResponse(int code, string text) {
            SendResponseText(code, text, true);
        }

        /// <summary>
        /// A positive code becomes the prefix. With withSpace false the text is joined straight to
        /// the code, which multi-line replies use: 211 plus "-Extensions supported:" gives
        /// "211-Extensions supported:". A code of zero or less sends the text exactly as given, for
        /// replies that already carry their code.
        /// </summary>
        public void SendResponseText(int code, string text, bool withSpace) {
            lastActivity = IoUtil.UtcNowMillis();
            if (code > 0) {
                text = code + (withSpace ? " " : "") + text;
            }
            vw(StringHelper.wC(text + LineEnding));
            server.LogMessage(SessionKey(), 1, text);
            if (LogLevel() >= 2) {
                server.LogEvent(SessionKey(), 2, "Send " + text, "PITrail");
            }
        }

        /// <summary>
        /// Strips a trailing CRLF only when both characters are present, then splits at the first
        /// space. Example: "STOR my file.txt" gives command "STOR" and argument "my file.txt", so
        /// argCount is 1 however many spaces follow. A leading space (index 0) keeps the whole line
        /// as the command, which then matches nothing. Verb matching is case-sensitive.
        /// </summary>
        public void ProcessCommand(string line) {
            lastActivity = IoUtil.UtcNowMillis();
            if (line.EndsWith("\r\n", System.StringComparison.Ordinal)) {
                line = StringHelper.yN(line, 0, line.Length - 2);
            }
            int spaceIndex = line.IndexOf(" ", System.StringComparison.Ordinal);
            // At most two parts, so argCount is 0 or 1 here. The "!= 1" checks below therefore
            // only reject a missing argument.
            string[] parts = spaceIndex <= 0 ? new string[]{line} : new string[]{StringHelper.yN(line, 0, spaceIndex), StringHelper.ss(line, spaceIndex+1)};
            int argCount = (parts.Length) - 1;
            string command = (parts.Length) > 0 ? parts[0] : "";
            string argument = argCount > 0 ? parts[1] : "";
            string logLine = line;
            lastCommand = command;
            // Only the logged line is masked; the password itself still goes to CheckLogin.
            if (command.Equals("PASS")) {
                logLine = command + " *****";
            }
            server.LogMessage(SessionKey(), 0, logLine);
            if (LogLevel() >= 2) {
                server.LogEvent(SessionKey(), 2, "Recv " + logLine, "PITrail");
            }
            // Checked before the login gate, so during a transfer even an unauthenticated verb
            // gets 503 rather than 530.
            if (activeTransferPath != null && !(command.Equals("ABOR"))) {
                this.SendResponse(503, "Bad sequence of commands.");
                return;
            }
            // Before PASS succeeds, only these verbs get through; any other verb, including an
            // unknown or lowercase one, is answered with 530.
            if (!(loggedIn || (command.Equals("AUTH") || command.Equals("CLNT") || command.Equals("FEAT") || command.Equals("HELP") || command.Equals("NOOP") || command.Equals("OPTS") || command.Equals("PASS") || command.Equals("PBSZ") || command.Equals("PROT") || command.Equals("QUIT") || command.Equals("SYST") || command.Equals("USER")))) {
                this.SendResponse(530, "Please log in with USER and PASS first.");
            } else if (command.Equals("ABOR")) {
                // Passing -1 lets CloseDataConnection choose 204 or 206 from the transfer
                // direction. 226 follows only when closing did not throw, and after any reply
                // FinishTransfer sent itself.
                if (this.CloseDataConnection(- 1, "Connection closed; transfer aborted.")) {
                    this.SendResponse(226, "ABOR command successful");
                }
            } else if (command.Equals("AUTH")) {
                // mO() values 1 and 3 refuse AUTH with 421. Any other value sends 234 in plain
                // text first, because the client starts its TLS handshake only after reading that
                // reply, and then Sd starts the handshake.
                if (mO() == 1) {
                    this.SendResponse(421, "The TLS mode is implicit. Please change it to automatic or explicit.");
                } else if (mO() == 3) {
                    this.SendResponse(421, "TLS is disabled.");
                } else {
                    this.SendResponse(234, "Starting TLS...");
                    tlsActive = true;
                    // The timeout is ekr when base.T is positive, otherwise 20, and a positive
                    // fM() overrides both.
                    int handshakeTimeout = base.T > 0L ? ekr : 20;
                    if (fM() > 0) {
                        handshakeTimeout = fM();
                    }

                    Sd(handshakeTimeout);
                }

            } else if (command.Equals("CLNT")) {
                if (argCount == 0) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // Any client identification is accepted and ignored.
                    this.SendResponse(200, "Don't care");
                }
            } else if (command.Equals("OPTS")) {
                if (argCount == 0) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // The argument is split again on spaces. "UTF8 ON" (or "UTF-8 ON") only gets
                    // an informative 202. "MODE Z LEVEL 9" splits into four tokens and sets
                    // modeZLevel to 9. Anything else gets 502.
                    parts = StringHelper.U(parts[1], " ", true, false);
                    argCount = (parts.Length);
                    if (argCount == 2 && (parts[0].Equals("UTF8") || parts[0].Equals("UTF-8")) && parts[1].Equals("ON")) {
                        this.SendResponse(202, "UTF8 mode is always enabled. No need to send this command.");
                    } else if (argCount == 4 && parts[0].Equals("MODE") && parts[1].Equals("Z") && parts[2].Equals("LEVEL")) {
                        try {
                            // If StringHelper.rj throws on the fourth token, the level is left
                            // unchanged and 501 quotes the bad value.
                            modeZLevel = (int)(StringHelper.rj(parts[3]));
                            this.SendResponse(200, "Set MODE 'Z' LEVEL '" + modeZLevel + "' successfully.");
                        } catch (System.Exception) {
                            this.SendResponse(501, "Syntax error in parameters or arguments \"" + parts[3] + "\"");
                        }

                    } else {
                        this.SendResponse(502, "Command not implemented");
                    }
                }
            } else if (command.Equals("USER")) {
                // When mO() is 4, USER and PASS are refused until AUTH has set tlsActive.
                if (!(tlsActive) && mO() == 4) {
                    this.SendResponse(503, "Use AUTH first");
                } else {
                    loginName = argCount > 0 ? parts[1] : "anonymous";
                    this.SendResponse(331, "Password required for " + loginName);
                }

            } else if (command.Equals("PASS")) {
                if (!(tlsActive) && mO() == 4) {
                    this.SendResponse(503, "Login with USER first");
                } else {
                    string password = argCount > 0 ? parts[1] : "";
                    // Authentication is left to the server through CheckLogin. A PASS with no
                    // earlier USER sends an empty login name.
                    if (CheckLogin(loginName, password)) {
                        this.SendResponse(230, "Logged on");
                        // Set after the 230 reply is written; a failed PASS leaves the earlier
                        // state unchanged.
                        loggedIn = true;
                    } else {
                        this.SendResponse(530, "Login or password incorrect!");
                    }

                }

            } else if (command.Equals("PASV")) {
                // The data session must exist before the reply, because FormatPassiveAddress reads
                // the listening address and port from it.
                OpenDataConnection(true, null);
                this.SendResponse(227, "Entering Passive Mode " + FormatPassiveAddress(false));
            } else if (command.Equals("EPSV")) {
                OpenDataConnection(true, null);
                this.SendResponse(229, "Entering extended Passive Mode " + FormatPassiveAddress(true));
            } else if (command.Equals("PORT")) {
                // When the server reports IsEnabled false, PORT is refused with 421. ParseAddress
                // turns "a,b,c,d,19,137" into "a.b.c.d 5001" (19*256+137). IsPeerAddress then
                // requires the host to match the control connection's peer before an active
                // connection is set up.
                if ((server != null) && !(server.IsEnabled())) {
                    this.SendResponse(421, "ActiveMode is disabled. Please enable it.");
                } else if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string address = ParseAddress(parts[1], false);
                    if (address == null) {
                        this.SendResponse(451, "Failed to parse address \"" + parts[1] + "\".");
                    } else if (!(IsPeerAddress(address))) {
                        this.SendResponse(501, "Data connection address must match the control connection address.");
                    } else {
                        OpenDataConnection(false, address);
                        this.SendResponse(200, "Entering Active Mode, PORT command successful.");
                    }

                }

            } else if (command.Equals("EPRT")) {
                // Same checks as PORT, but the argument is parsed in the extended "|"-separated
                // form.
                if ((server != null) && !(server.IsEnabled())) {
                    this.SendResponse(421, "ActiveMode is disabled. Please enable it.");
                } else if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string address = ParseAddress(parts[1], true);
                    if (address == null) {
                        this.SendResponse(451, "Failed to parse address \"" + parts[1] + "\".");
                    } else if (!(IsPeerAddress(address))) {
                        this.SendResponse(501, "Data connection address must match the control connection address.");
                    } else {
                        OpenDataConnection(false, address);
                        this.SendResponse(200, "Entering Active Mode, EPRT command successful.");
                    }

                }

            } else if (command.Equals("SYST")) {
                // The system name comes from server.GetLingerTime(); an empty value is replaced by
                // "Windows".
                string systemName = server.GetLingerTime();
                if (systemName.Length == 0) {
                    systemName = "Windows";
                }

                this.SendResponse(215, systemName);
            } else if (command.Equals("FEAT")) {
                // MODE Z is advertised only under the same server.GetKeyData() condition that lets
                // the MODE Z command succeed.
                bool modeZAllowed = (server != null && server.GetKeyData());
                string features = "-Extensions supported:" + LineEnding + " MDTM" + LineEnding + " REST STREAM" + LineEnding + " SIZE" + LineEnding + (modeZAllowed ? " MODE Z" + LineEnding : "") + " MLST type*;size*;modify*;" + LineEnding + " MLSD" + LineEnding + " AUTH TLS" + LineEnding + " PROT" + LineEnding + " PBSZ" + LineEnding + " UTF8" + LineEnding + " CLNT" + LineEnding + " MFMT" + LineEnding + " EPSV" + LineEnding + " EPRT" + LineEnding + "211 END";
                // withSpace is false so the first line reads "211-Extensions supported:" and the
                // embedded "211 END" closes the multi-line reply.
                SendResponseText(211, features, false);
            } else if (command.Equals("PWD")) {
                this.SendResponse(257, "\"" + currentDirectory + "\" is the current directory.");
            } else if (command.Equals("CWD")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // The target is normalized against the current directory. ChangeDirectory
                    // updates the current directory on success, so the 250 reply shows the new
                    // path.
                    string directory = ListingBuilder.NormalizePath(this.GetName(), parts[1]);
                    string[] errors = {""};
                    if (ChangeDirectory(this.GetName(), directory, errors)) {
                        this.SendResponse(250, "\"" + this.GetName() + "\" is the current directory.");
                    } else {
                        this.SendResponse(450, "Failed to change directory - " + errors[0]);
                    }

                }

            } else if (command.Equals("CDUP")) {
                if (argCount != 0) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    bool handled = false;
                    // Only a directory deeper than the root has a parent to go to. Example: root
                    // "/home/u", current "/home/u/x": the last slash gives parent "/home/u", which
                    // still starts with the root and is accepted. At "/home/u" itself the length
                    // test fails and 450 "No parent directory" is sent.
                    if (this.GetName().Length > RootDirectory().Length) {
                        int slashIndex = this.GetName().LastIndexOf("/", System.StringComparison.Ordinal);
                        if (slashIndex >= 0) {
                            string parent = StringHelper.yN(this.GetName(), 0, slashIndex);
                            // A slash at index 0 means the parent is the top level, so "/a" yields
                            // "/" instead of an empty string.
                            if (slashIndex == 0) {
                                parent = "/";
                            }

                            if (parent.StartsWith(RootDirectory(), System.StringComparison.Ordinal)) {
                                string[] errors = {""};
                                if (ChangeDirectory(this.GetName(), parent, errors)) {
                                    this.SendResponse(200, "CDUP successful.\"" + this.GetName() + "\" is the current directory.");
                                } else {
                                    this.SendResponse(450, "Field to CDUP - " + errors[0]);
                                }

                                handled = true;
                            }

                        }

                    }

                    if (!(handled)) {
                        this.SendResponse(450, "Failed to CDUP. No parent directory.");
                    }

                }

            } else if (command.Equals("REST")) {
                // REST needs a data session that is not idle, so it must come after PASV, EPSV,
                // PORT or EPRT. The parsed offset is stored on that session, and StartDownload or
                // StartUpload seek to it later.
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else if (dataSession == null || dataSession.IsIdle()) {
                    this.SendResponse(503, "Bad sequence of commands.");
                } else {
                    try {
                        long offset = StringHelper.rj(parts[1]);
                        dataSession.SetResumeOffset(offset);
                        this.SendResponse(350, "Restarting at " + offset + ". Send STOR or RETR");
                    } catch (System.Exception) {
                        this.SendResponse(503, "Bad sequence of commands.");
                    }

                }

            } else if (command.Equals("RETR")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // StartDownload returns 0 when it finished without a stream (226 here), 1 on
                    // failure (450 with the error text), and 2 when a stream was handed to the
                    // data session. For 2, no reply is sent here and the final one is left to
                    // FinishTransfer.
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    transferPath = path;
                    this.SendResponse(150, "Opening data channel for download from server of file \"" + path + "\"");
                    // 150 goes out before the wait so the client opens or accepts the data
                    // connection. An ArchiveException from the wait leaves ProcessCommand without
                    // a final reply.
                    WaitForDataConnection();
                    int result = StartDownload(path, errors);
                    if (result == 0) {
                        this.SendResponse(226, "Successfully transferred \"" + path + "\"");
                    } else if (result == 1) {
                        this.SendResponse(450, "Failed to download file \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("STOR")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    transferPath = path;
                    this.SendResponse(150, "Opening data channel for upload to server of file \"" + path + "\"");
                    WaitForDataConnection();
                    // Plain STOR: no append and no unique name. As with RETR, result 2 leaves the
                    // final reply to FinishTransfer.
                    int result = this.StartUpload(path, false, false, errors, null);
                    if (result == 0) {
                        this.SendResponse(226, "Successfully transferred \"" + path + "\"");
                    } else if (result == 1) {
                        this.SendResponse(450, "Failed to upload file \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("APPE")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    transferPath = path;
                    this.SendResponse(150, "Opening data channel for upload to server of file \"" + path + "\"");
                    WaitForDataConnection();
                    // APPE passes append = true, so the write stream opens the existing file for
                    // appending.
                    int result = this.StartUpload(path, true, false, errors, null);
                    if (result == 0) {
                        this.SendResponse(226, "Successfully transferred \"" + path + "\"");
                    } else if (result == 1) {
                        this.SendResponse(450, "Failed to upload file \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("STOU")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    // The one-element array lets StartUpload report the unique name it chose; it
                    // starts as the requested path in case no new name is made.
                    string[] storedNames = {path};
                    transferPath = path;
                    this.SendResponse(150, "Opening data channel for upload to server of file \"" + path + "\"");
                    WaitForDataConnection();
                    int result = this.StartUpload(path, true, true, errors, storedNames);
                    if (result == 0) {
                        this.SendResponse(226, "Successfully transferred \"" + path + "\" to \"" + storedNames[0] + "\"");
                    } else if (result == 1) {
                        this.SendResponse(450, "Failed to upload file \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("MFMT")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // The argument must split into exactly two tokens, a time value then a path,
                    // so paths containing spaces get 501. The 213 reply echoes the time value as
                    // given.
                    string[] timeParts = StringHelper.U(parts[1], " ", true, false);
                    if (timeParts.Length != 2) {
                        this.SendResponse(501, "Syntax error in parameters or arguments");
                    } else {
                        string path = ResolvePath(timeParts[1]);
                        string[] errors = {""};
                        transferPath = path;
                        if (this.SetModifiedTime(path, timeParts[0], errors)) {
                            this.SendResponse(213, "modify=" + timeParts[0] + ";" + path);
                        } else {
                            this.SendResponse(450, "Failed to set modified time for \"" + path + "\" - " + errors[0]);
                        }

                    }

                }

            } else if (command.Equals("MDTM")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    string[] values = {""};
                    // MDTM and SIZE share GetFileAttribute. The command verb selects which server
                    // event and which file property supply values[0].
                    if (GetFileAttribute(path, command, values, errors)) {
                        this.SendResponse(213, values[0]);
                    } else {
                        this.SendResponse(550, "Failed to get file modified time for \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("DELE")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // DELE, RNFR, RNTO, SIZE, MDTM and MFMT all resolve their argument through
                    // ResolvePath, which normalizes it against the current directory.
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    transferPath = path;
                    if (DeleteFile(path, errors)) {
                        this.SendResponse(250, "File \"" + path + "\" was deleted successfully.");
                    } else {
                        this.SendResponse(450, "Failed to delete file \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("RMD")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    // RMD and MKD normalize directly with NormalizePath, the same call ResolvePath
                    // makes.
                    string directory = ListingBuilder.NormalizePath(this.GetName(), parts[1]);
                    string[] errors = {""};
                    if (RemoveDirectory(directory, errors)) {
                        this.SendResponse(250, "Directory \"" + directory + "\" was deleted successfully.");
                    } else {
                        this.SendResponse(450, "Failed to remove directory \"" + directory + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("MKD")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string directory = ListingBuilder.NormalizePath(this.GetName(), parts[1]);
                    string[] errors = {""};
                    if (CreateDirectory(directory, errors)) {
                        this.SendResponse(257, "Directory \"" + directory + "\" was created successfully.");
                    } else {
                        this.SendResponse(450, "Failed to create directory \"" + directory + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("RNFR")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    // Stores the rename source for RNTO before any check, so it is recorded even
                    // when 550 follows.
                    transferPath = path;
                    // The existence check runs only with a local user; GetLocalFile returns null
                    // otherwise and is not called. Without one, the path is accepted unchecked.
                    if (UserName().Length > 0) {
                        FileHandle file = GetLocalFile(path);
                        if (!(file.H())) {
                            this.SendResponse(550, "\"" + path + "\" not found.");
                        } else {
                            this.SendResponse(350, "\"" + path + "\" exists, ready for destination name.");
                        }

                    } else {
                        this.SendResponse(350, "\"" + path + "\" exists, ready for destination name.");
                    }

                }

            } else if (command.Equals("STRU")) {
                // Only file structure F is accepted, case-insensitively.
                if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("F")) {
                    this.SendResponse(200, "Set STRU 'F' successfully.");
                } else {
                    this.SendResponse(504, "STRU don't support parameters other than 'F'.");
                }

            } else if (command.Equals("MODE")) {
                if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S")) {
                    this.SendResponse(200, "Set MODE 'S' successfully.");
                } else if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("Z")) {
                    if (server != null && server.GetKeyData()) {
                        modeZEnabled = true;
                        this.SendResponse(200, "Set MODE 'Z' successfully.");
                    } else {
                        modeZEnabled = false;
                        this.SendResponse(504, "MODE Z not enabled");
                    }

                } else {
                    this.SendResponse(504, "MODE don't support parameters other than 'S' and 'Z'.");
                }

            } else if (command.Equals("RNTO")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    // The source is whatever transferPath holds, normally the path set by the
                    // preceding RNFR.
                    if (RenameFile(transferPath, path, errors)) {
                        this.SendResponse(250, "Renamed \"" + transferPath + "\" to \"" + path + "\" successfully.");
                    } else {
                        this.SendResponse(450, "Failed to rename \"" + transferPath + "\" to \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("SIZE")) {
                if (argCount != 1) {
                    this.SendResponse(501, "Syntax error in parameters or arguments");
                } else {
                    string path = ResolvePath(parts[1]);
                    string[] errors = {""};
                    string[] values = {""};
                    if (GetFileAttribute(path, command, values, errors)) {
                        this.SendResponse(213, values[0]);
                    } else {
                        this.SendResponse(450, "Failed to get size of \"" + path + "\" - " + errors[0]);
                    }

                }

            } else if (command.Equals("TYPE")) {
                if (argCount == 1 && (parts[1].Equals("A") || parts[1].Equals("I"))) {
                    transferType = parts[1].Equals("A") ? 1 : 2;
                    this.SendResponse(200, "Type set to " + parts[1]);
                } else {
                    this.SendResponse(501, "Unsupported type. Supported types are 'I' and 'A'");
                }

            } else if (command.Equals("NLST") || command.Equals("LIST") || command.Equals("MLSD")) {
                // The argument is optional; an empty target is normalized against the current
                // directory. The listing is encoded with StringHelper.wC and queued as pending
                // data. The loop calls fy() while the data session is still receiving, so 226 goes
                // only after the listing has been sent.
                string[] listing = {""};
                string target = argCount == 1 ? parts[1] : "";
                string path = ResolvePath(target);
                string[] errors = {""};
                this.SendResponse(150, "Opening data channel for directory listing of \"" + path + "\"");
                WaitForDataConnection();
                if (ListDirectory(command, path, listing, errors)) {
                    dataSession.SetPendingData(StringHelper.wC(listing[0]));
                    while (dataSession.IsReceiving()) {
                        fy();
                    }

                    this.SendResponse(226, "Successfully transferred \"" + path + "\"");
                } else {
                    this.SendResponse(503, "Failed to list directory - " + errors[0]);
                }

            } else if (command.Equals("MLST")) {
                string[] listing = {""};
                string target = argCount == 1 ? parts[1] : "";
                string path = ResolvePath(target);
                string[] errors = {""};
                if (ListDirectory(command, path, listing, errors)) {
                    // MLST answers on the control connection. Code -1 sends the built listing text
                    // verbatim, so it must already contain its own reply codes.
                    this.SendResponse(- 1, listing[0]);
                } else {
                    this.SendResponse(503, "Failed to list directory - " + errors[0]);
                }

            } else if (command.Equals("HELP")) {
                string helpText = "-The following commands are recognized:" + LineEnding + " ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD" + LineEnding + " DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" + LineEnding + " MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS" + LineEnding + " PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" + LineEnding + " RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU" + LineEnding + " SYST   TYPE   USER" + LineEnding + "214 Have a nice day.";
                // Sent without a space so the text becomes "214-The following commands are
                // recognized:", closed by the embedded "214 Have a nice day.".
                SendResponseText(214, helpText, false);
            } else if (command.Equals("ALLO")) {
                SendResponseText(202, "OK", false);
            } else if (command.Equals("ACCT")) {
                SendResponseText(202, "OK", false);
            } else if (command.Equals("NOOP")) {
                SendResponseText(200, "OK", false);
            } else if (command.Equals("PBSZ")) {
                this.SendResponse(200, "OK");
            } else if (command.Equals("PROT")) {
                // Only C, S and E are refused; P, any other value, or no argument at all gets 200.
                if (argCount == 1 && parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("C")) {
                    this.SendResponse(534, "Protection level C not allowed");
                } else if (argCount == 1 && (parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S") || parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("E"))) {
                    this.SendResponse(536, "Protection level " + parts[1] + " not supported");
                } else {
                    this.SendResponse(200, "OK");
                }

            } else if (command.Equals("QUIT")) {
                // The data connection is closed with code 210 before 221 is sent. The control
                // connection itself is not closed here.
                this.CloseDataConnection(210, "Disconnected by the client");
                this.SendResponse(221, "Goodbye");
            } else {
                // The reply is built in an array so server.LogCommandExchange can replace it
                // before it is sent; -1 sends it unchanged.
                string[] reply = {"500 Command \"" + command + "\" Unrecognized"};
                server.LogCommandExchange(SessionKey(), command, argument, reply);
                this.SendResponse(- 1, reply[0]);
            }

        }

        /// <summary>
        /// Builds a new TransferSession around base.P, the same object that StartDownload and
        /// StartUpload later pass to SystemUtils.PulseAll. It copies this session's settings into
        /// it, then starts it listening (passive) or connecting (active). An ArchiveException
        /// during configuration is reported through SendMessage, and the connection is still
        /// started.
        /// </summary>
        private void OpenDataConnection(bool passive, string address) {
            dataSession = new TransferSession(this, base.P);
            dataSession.SI(server.mt());
            if (!(StringHelper.yC(elj))) {
                dataSession.fb(fS());
            }

            dataSession.fe(dataConnectTimeout);
            dataSession.SetModeZEnabled(modeZEnabled);
            dataSession.SetModeZLevel(modeZLevel);
            try {
                dataSession.vj(Ns());
                dataSession.v(false);
                dataSession.SetTimeout(TimeoutSeconds());
                dataSession.cP(fM());
                dataSession.vt(this.tI());
                dataSession.SH(mr());
                dataSession.vd(this.tA());
                dataSession.IM(tz());
                dataSession.IS(fp());
                dataSession.fh(SR());
                dataSession.fy(minBufferSize);
                dataSession.fa(maxBufferSize);
                dataSession.SB(this.fL());
                dataSession.Iv(fB());
                dataSession.cG(((ByteConstants)this).B());
                ((ByteConstants)dataSession).n(this.fD());
                ((ComponentBase)dataSession).p(base.o());
                ((ComponentBase)dataSession).E(v());
                dataSession.fX(this.SV());
                dataSession.B(r());
                dataSession.g(base.a);
                dataSession.vS(Np());
                dataSession.vx(Nr());
                dataSession.vk(Nd());
                dataSession.vG(NU());
                dataSession.q(K());
                dataSession.p(base.A());
                dataSession.A(s());
                dataSession.n(base.j());
                dataSession.vO(NI());
                dataSession.Sf(this.ResumeEnabled());
                // 0 when TLS is active on the control connection or mO() is 1, otherwise 3.
                dataSession.SA(tlsActive || mO() == 1 ? 0 : 3);
                dataSession.Sc(false);
                dataSession.vM(mE());
                dataSession.cf(IsSuspended());
                dataSession.Sn(this);
                dataSession.SL(mj());
                dataSession.emo = emo;
                ((ComponentBase)dataSession).o(this.C());
                ((ChannelInfo)dataSession).x(this.W());
                dataSession.SG(mQ());
                dataSession.SZ(mz());
                // Added only when EncryptionRequired is true; the reuse flag is passed as a
                // "True"/"False" configuration string.
                if (EncryptionRequired()) {
                    dataSession.vB(Nj());
                    dataSession.E(this.U());
                    dataSession.cJ("SSLRequireReuseSSLSession=" + (ReuseSslSession() ? "True" : "False"));
                }

                if (!(StringHelper.yC(elj))) {
                    dataSession.fb(fS());
                }

            } catch (ArchiveException ex) {
                this.SendMessage(ex.U(), ex.A());
            }

            if (!(passive)) {
                // The address comes from ParseAddress as "host port". The first token goes to fD
                // and the second, parsed by StringHelper.rj, goes to vf, after fe is given 20.
                string[] addressParts = StringHelper.U(address, " ", true, false);
                dataSession.fe(20);
                dataSession.fD(addressParts[0]);
                dataSession.vf((int)StringHelper.rj(addressParts[1]));
            } else {
                // Passive sessions get the server's allowed and blocked client lists; with no
                // server, neither is set.
                if (server != null) {
                    ((PassiveDataConnection)dataSession).H(server.GetAllowedClients());
                    dataSession.LogVerbose(server.GetBlockedClients());
                }

            }

            dataSession.StartConnection(passive);
        }

        /// <summary>
        /// Calls fy() while Sb() is true and the data session is not yet sending. An
        /// ArchiveException with code 293 first sends 425 about the TLS session of the data
        /// connection not being resumed. Every ArchiveException is rethrown, so the command that
        /// waited gets no further reply.
        /// </summary>
        private void WaitForDataConnection() {
            while (Sb() && !dataSession.IsSending()) {
                try {
                    fy();
                } catch (ArchiveException ex) {
                    if (ex.U() == 293) {
                        this.SendResponse(425, "Unable to build data connection: TLS session of data connection not resumed.");
                    }

                    throw;
                }

            }
        }

        /// <summary>
        /// Returns false only when something throws; with no data session it does nothing and
        /// returns true. IsReceiving is read before Disconnect so it shows the session's state from
        /// before the close. FinishTransfer runs only for a registered transfer, with direction 1
        /// when receiving and 0 otherwise. A negative code becomes 204 or 206 to match.
        /// </summary>
        private bool CloseDataConnection(int code, string message) {
            try {
                if (dataSession != null) {
                    bool receiving = dataSession.IsReceiving();
                    dataSession.Disconnect();
                    if (activeTransferPath != null) {
                        if (code < 0) {
                            code = receiving ? 204 : 206;
                        }

                        this.FinishTransfer(receiving ? 1 : 0, code, message);
                    }

                }

                return true;
            } catch (System.Exception) {
            }

            return false;
        }

        private string FormatPassiveAddress(bool extended) {
            string address = dataSession.fS();
            int port = dataSession.fZ();
            if (server != null && !(StringHelper.yC(server.GetMode()))) {
                address = server.GetMode();
            }

            if (extended) {
                return "(|||" + port + "|)";
            } else {
                TextBuilder2 builder = new TextBuilder2();
                if (address.Equals("0.0.0.0")) {
                    address = SystemUtils.GetLocalIPv4();
                }

                builder.byu("(");
                string[] octets = StringHelper.OF(address, ".");
                for (int index = 0; index < (octets.Length); index++) {
                    builder.byu(octets[index]);
                    builder.byu(",");
                }

                builder.byu((port >> 8) + ",");
                builder.byu((port & 255) + ")");
                return builder.d();
            }

        }

        /// <summary>
        /// Returns "host port" or null. Extended form: StringHelper.U splitting on "|" must give
        /// exactly three fields, and the second and third become host and port. Classic form: six
        /// comma fields, four host parts and two port bytes, with port = high * 256 + low, so
        /// "a,b,c,d,19,137" gives port 5001. Any exception from StringHelper.rj gives null, which
        /// PORT and EPRT report as 451.
        /// </summary>
        private string ParseAddress(string text, bool extended) {
            string[] fields;
            if (extended) {
                fields = StringHelper.U(text, "|", true, false);
                if ((fields.Length) != 3) {
                    return null;
                }

                return fields[1] + " " + fields[2];
            }

            fields = StringHelper.U(text, ",", true, false);
            try {
                if ((fields.Length) != 6) {
                    return null;
                }

                int part1 = (int)(StringHelper.rj(fields[0]));
                int part2 = (int)(StringHelper.rj(fields[1]));
                int part3 = (int)(StringHelper.rj(fields[2]));
                int part4 = (int)(StringHelper.rj(fields[3]));
                int portHigh = (int)(StringHelper.rj(fields[4]));
                int portLow = (int)(StringHelper.rj(fields[5]));
                return part1 + "." + part2 + "." + part3 + "." + part4 + " " + ((portHigh * 256) + portLow);
            } catch (System.Exception) {
                return null;
            }

        }

        private string ResolvePath(string path) {
            string resolved = ListingBuilder.NormalizePath(this.GetName(), path);
            return resolved;
        }

        /// <summary>
        /// Returns true when the peer is unknown. Otherwise the host before the first space must
        /// parse as an IP and match the peer byte for byte. IPv4-mapped IPv6 forms are converted to
        /// IPv4 on both sides first, so a client on a dual-stack socket can still name its plain
        /// IPv4 address. Different address lengths never match.
        /// </summary>
        private bool IsPeerAddress(string address) {
            if (peerAddress == null) {
                return true;
            }

            int spaceIndex = address.IndexOf(" ", System.StringComparison.Ordinal);
            string host = spaceIndex < 0 ? address : address.Substring(0, spaceIndex);
            System.Net.IPAddress requested;
            if (!(System.Net.IPAddress.TryParse(host, out requested))) {
                return false;
            }

            System.Net.IPAddress peer = peerAddress.IsIPv4MappedToIPv6 ? peerAddress.MapToIPv4() : peerAddress;
            if (requested.IsIPv4MappedToIPv6) {
                requested = requested.MapToIPv4();
            }

            byte[] peerBytes = peer.GetAddressBytes();
            byte[] requestedBytes = requested.GetAddressBytes();
            if (peerBytes.Length != requestedBytes.Length) {
                return false;
            }

            for (int index = 0; index < peerBytes.Length; index++) {
                if (peerBytes[index] != requestedBytes[index]) {
                    return false;
                }
            }

            return true;
        }

        private FileHandle GetLocalFile(string path) {
            FileHandle file = GetLocalFile(path, false);
            return file;
        }

        /// <summary>
        /// Returns null unless there is a local user. The path is normalized against the current
        /// directory again, then mapped under the user's root with ResolveVirtualPath. Unless
        /// skipNotify is set, the one-element array is passed to server.OnConfigLoaded, which can
        /// replace the mapped path before the FileHandle is built from element 0.
        /// </summary>
        private FileHandle GetLocalFile(string path, bool skipNotify) {
            string resolved = ResolvePath(path);
            if (UserName().Length > 0) {
                string[] localPaths = {ListingBuilder.ResolveVirtualPath(UserName(), RootDirectory(), resolved)};
                if ((!(skipNotify)) && server != null) {
                    server.OnConfigLoaded(localPaths);
                }

                FileHandle file = new FileHandle(localPaths[0]);
                return file;
            }

            return null;
        }

        /// <summary>
        /// The data-session callbacks below forward to the server, adding the session key and a
        /// "[DI] " prefix, and do nothing when there is no server.
        /// </summary>
        public void OnDataLog(TransferSession session, int code, string message) {
            if (server != null) {
                server.OnLog(SessionKey(), code, "[DI] " + message);
            }

        }

        public void OnDataStatus(TransferSession session, int progress) {
            // Progress values go straight to cN.
            cN(progress);
        }

        public void OnDataMessage(TransferSession session, string message) {
            if (server != null) {
                server.GV(SessionKey(), "[DI] " + message);
            }

        }

        public void OnDataLogEntry(TransferSession session, int level, string message, string category) {
            // Filtered by this session's LogLevel. Unlike the other callbacks it calls server
            // without a null check.
            if (LogLevel() >= level) {
                server.LogEvent(SessionKey(), level, "[DI] " + message, category);
            }

        }

        public void OnDataResume(int value) {
            if (server != null) {
                server.LogProtocolCommand(SessionKey(), TransferPath(), value);
            }

        }

        public void OnDataBlock(int kind, long offset, byte[] data) {
            if (server != null) {
                server.LogDataBlock(SessionKey(), TransferPath(), kind, offset, data);
            }

        }

        /// <summary>
        /// Ends a registered transfer. Direction 1 raises the server's upload event and direction 0
        /// its download event, both with codes and messages in arrays the handler may change. A
        /// nonzero result goes to SendMessage. When Sb() is true a reply follows: 426 for 301, 421
        /// for 210, 450 for other failures, 226 for success. Clearing activeTransferPath at the end
        /// lets ProcessCommand accept commands again.
        /// </summary>
        public void FinishTransfer(int direction, int code, string message) {
            if (server != null) {
                server.LogResponse(SessionKey(), TransferPath(), direction, code, message);
            }

            int[] codes = {code};
            string[] messages = {message};
            if (direction == 1) {
                if (server != null) {
                    server.LogUpload(SessionKey(), activeTransferPath, dataSession == null ? 0L : dataSession.GetResumeOffset(), false, new string[]{activeLocalFile}, codes, messages);
                }

                if (codes[0] != 0) {
                    this.SendMessage(codes[0], messages[0]);
                }

                if (this.Sb()) {
                    if (codes[0] != 0) {
                        // The reply kind follows the code passed in, while success or failure
                        // follows the code after the server event. So a handler that zeroes code
                        // 210 turns the 421 into 226.
                        if (code == 301) {
                            this.SendResponse(426, messages[0]);
                        } else if (code == 210) {
                            this.SendResponse(421, messages[0]);
                        } else {
                            this.SendResponse(450, "Failed to download file \"" + activeTransferPath + "\" - " + messages[0]);
                        }

                    } else {
                        this.SendResponse(226, "Successfully transferred \"" + activeTransferPath + "\"");
                    }

                }

            }

            if (direction == 0) {
                if (server != null) {
                    server.LogDownload(SessionKey(), activeTransferPath, dataSession == null ? 0L : dataSession.GetResumeOffset(), StringHelper.sj(lastCommand, "APPE"), StringHelper.sj(lastCommand, "STOU"), false, new string[]{activeLocalFile}, codes, messages);
                }

                if (codes[0] != 0) {
                    this.SendMessage(codes[0], messages[0]);
                }

                if (this.Sb()) {
                    if (codes[0] != 0) {
                        if (code == 301) {
                            this.SendResponse(426, messages[0]);
                        } else if (code == 210) {
                            this.SendResponse(421, messages[0]);
                        } else {
                            this.SendResponse(450, "Failed to upload file \"" + activeTransferPath + "\" - " + messages[0]);
                        }

                    } else {
                        this.SendResponse(226, "Successfully transferred \"" + activeTransferPath + "\"");
                    }

                }

            }

            activeTransferPath = null;
            activeLocalFile = null;
        }

        public bool CheckLogin(string name, string password) {
            // Leaves the decision to server.AuthenticateUser, which also receives this session.
            return server.AuthenticateUser(this, name, password);
        }

        /// <summary>
        /// Returns 1 on failure, 2 when a stream was handed to the data session, and 0 when nothing
        /// was to be sent and the server's post event accepted that. The local path is looked up
        /// only with a local user, and lookup exceptions are ignored, leaving it empty. The
        /// server's pre event (LogUpload with true) can refuse with a nonzero code or supply a
        /// different local path.
        /// </summary>
        public int StartDownload(string path, string[] errors) {
            int[] codes = {0};
            string[] localPaths = {""};
            if (inputStream == null && UserName().Length > 0) {
                try {
                    FileHandle existing = GetLocalFile(path);
                    if (existing != null) {
                        localPaths[0] = existing.rc();
                    }

                } catch (System.Exception) {
                }

            }

            inputStream = null;
            server.LogUpload(SessionKey(), path, dataSession.GetResumeOffset(), true, localPaths, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                dataSession.Disconnect();
                return 1;
            } else {
                // Non-empty fileData takes priority: the local-file branch is skipped and a
                // BufferStream over the bytes becomes the source.
                bool noFileData = fileData == null || fileData.Length == 0;
                if (inputStream == null && noFileData && !(StringHelper.yC(localPaths[0]))) {
                    activeLocalFile = localPaths[0];
                    FileHandle file = new FileHandle(localPaths[0]);
                    // When file.rU() returns false, the download fails with 203 and "does not
                    // exist". A positive REST offset is applied by seeking the new stream forward
                    // before it is handed over.
                    if (file.rU()) {
                        try {
                            inputStream = new FileReadStream(file.rc());
                            if (dataSession.GetResumeOffset() > 0) {
                                ((FileReadStream)(inputStream)).SeekRelative(dataSession.GetResumeOffset());
                                LogInfo("Restart transferring file from " + dataSession.GetResumeOffset() + ".");
                            }

                            LogInfo("Downloaded server file at \"" + path + "\"(" + file.rc() + ")");
                        } catch (System.IO.IOException ex) {
                            codes[0] = 203;
                            errors[0] = "Failed to create input file stream: " + ArchiveException.A(ex);
                            dataSession.Disconnect();
                            return 1;
                        }

                    } else {
                        codes[0] = 203;
                        errors[0] = "File \"" + path + "\" does not exist.";
                        dataSession.Disconnect();
                        return 1;
                    }

                } else if (inputStream != null && noFileData) {
                    LogInfo("Downloaded server file at \"" + path + "\"(InputStream)");
                }

                if (!(noFileData)) {
                    LogInfo("Downloaded server file at \"" + path + "\"(FileData)");
                    inputStream = new BufferStream(fileData);
                }

                // Handing the reader over, clearing pending data, setting activeTransferPath and
                // pulsing base.P make the data session start sending. From then on only ABOR is
                // accepted until FinishTransfer.
                if (inputStream != null) {
                    dataSession.SetLocalReader(inputStream);
                    inputStream = null;
                    activeTransferPath = path;
                    dataSession.SetPendingData(null);
                    SystemUtils.PulseAll(base.P);
                    return 2;
                } else {
                    // Without a stream, the post event runs at once and its code decides between 1
                    // and 0.
                    server.LogUpload(SessionKey(), path, dataSession == null ? 0L : dataSession.GetResumeOffset(), false, localPaths, codes, errors);
                    if (codes[0] != 0) {
                        this.SendMessage(codes[0], errors[0]);
                        dataSession.Disconnect();
                        return 1;
                    }

                    return 0;
                }

            }

        }

        /// <summary>
        /// Returns 1 on failure and 2 once a writer is handed to the data session. A missing
        /// overwrite permission sets 209 before the pre event, so the server handler sees it and
        /// may clear it. The APPE and STOU flags passed to the server come from lastCommand, not
        /// from the append and unique arguments.
        /// </summary>
        public int StartUpload(string path, bool append, bool unique, string[] errors, string[] storedNames) {
            string displayPath = path;
            int[] codes = {0};
            if (!(this.user.CanOverwrite())) {
                codes[0] = 209;
                errors[0] = "No permission to upload file \"" + path + "\" for user \"" + this.user.GetOwner() + "\"";
            }

            string[] localPaths = {""};
            if (outputStream == null && UserName().Length > 0) {
                try {
                    FileHandle existing = GetLocalFile(path);
                    if (existing != null) {
                        localPaths[0] = existing.rc();
                    }

                } catch (System.Exception) {
                }

            }

            outputStream = null;
            server.LogDownload(SessionKey(), path, dataSession == null ? 0L : dataSession.GetResumeOffset(), StringHelper.sj(lastCommand, "APPE"), StringHelper.sj(lastCommand, "STOU"), true, localPaths, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                dataSession.Disconnect();
                return 1;
            } else {
                if (outputStream == null && !(StringHelper.yC(localPaths[0]))) {
                    activeLocalFile = localPaths[0];
                    FileHandle target = new FileHandle(localPaths[0]);
                    // When file.rU() returns true, STOU asks ListingBuilder.CreateUniqueFile for a
                    // new target and rebuilds the virtual name from the returned extension and
                    // suffix. With extension ".txt" and suffix "_1", "a.txt" would become
                    // "a_1.txt". Other uploads are refused with 205 when server.DisconnectAll()
                    // returns false.
                    if (target.rU()) {
                        if (unique) {
                            try {
                                string originalPath = target.rc();
                                string[] extension = new string[1];
                                string[] suffix = new string[1];
                                target = ListingBuilder.CreateUniqueFile(originalPath, extension, suffix);
                                if (path.EndsWith(extension[0], System.StringComparison.Ordinal)) {
                                    path = StringHelper.yN(path, 0, path.Length - extension[0].Length) + suffix[0] + extension[0];
                                }

                                if (storedNames != null) {
                                    storedNames[0] = path;
                                }

                                displayPath = path;
                            } catch (System.IO.IOException ex) {
                                codes[0] = 206;
                                errors[0] = "Failed to get unique file name: " + ArchiveException.A(ex);
                                dataSession.Disconnect();
                                return 1;
                            }

                        } else if (!(server.DisconnectAll())) {
                            codes[0] = 205;
                            errors[0] = "The file \"" + path + "\" already exists and Overwrite is false.";
                            dataSession.Disconnect();
                            return 1;
                        }

                    }

                    try {
                        string localPath = target.rc();
                        // With a REST offset, the file is opened through LocalFileStream and
                        // positioned at the offset, which replaces the append/overwrite choice.
                        // Otherwise a FileWriteStream with the append flag is wrapped in
                        // ProgressStream2.
                        if (dataSession.GetResumeOffset() > 0) {
                            outputStream = new LocalFileStream(localPath, true);
                            ((LocalFileStream)(outputStream)).SeekTo(dataSession.GetResumeOffset());
                            LogInfo("Restart transferring file from " + dataSession.GetResumeOffset() + ".");
                        } else {
                            outputStream = new ProgressStream2(new FileWriteStream(localPath, append));
                        }

                        LogInfo("Uploaded client file to server at \"" + displayPath + "\"(" + localPath + ")");
                    } catch (System.IO.IOException ex) {
                        codes[0] = 203;
                        errors[0] = "Failed to create output file stream: " + ArchiveException.A(ex);
                        dataSession.Disconnect();
                        return 1;
                    }

                } else if (outputStream != null) {
                    LogInfo("Uploaded client file to server at \"" + displayPath + "\"(OutputStream)");
                }

                // With no local path, uploads go into a MemoryBufferStream owned by this session,
                // in append mode when asked.
                if (outputStream == null) {
                    LogInfo("Uploaded client file to server at \"" + displayPath + "\"(FileData)");
                    outputStream = new MemoryBufferStream(this, append);
                }

                dataSession.SetLocalWriter(outputStream);
                outputStream = null;
                activeTransferPath = displayPath;
                // displayPath, which may hold the unique name, becomes activeTransferPath.
                // BeginSend and the pulse on base.P start the data session.
                dataSession.BeginSend();
                SystemUtils.PulseAll(base.P);
                return 2;
            }

        }

        /// <summary>
        /// Pre and post events go through server.LogRename with true, then false. A missing delete
        /// permission sets 209 before the pre event. Local deletion happens only with a local user:
        /// 207 when file.rU() returns false, or when j() returns false. The post event can still
        /// override the code.
        /// </summary>
        public bool DeleteFile(string path, string[] errors) {
            int[] codes = {0};
            if (!(user.CanDelete())) {
                codes[0] = 209;
                errors[0] = "No permission to delete file \"" + path + "\" for user \"" + user.GetOwner() + "\"";
            }

            server.LogRename(SessionKey(), path, true, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                return false;
            } else {
                if (UserName().Length > 0) {
                    FileHandle file = GetLocalFile(path);
                    if (file.rU()) {
                        if (!(file.j())) {
                            codes[0] = 207;
                            errors[0] = "The file \"" + path + "\" cannot be deleted.";
                        } else {
                            LogInfo("Deleted file \"" + path + "\" successfully");
                        }

                    } else {
                        codes[0] = 207;
                        errors[0] = "The file \"" + path + "\" does not exist.";
                    }

                }

                server.LogRename(SessionKey(), path, false, codes, errors);
                if (codes[0] != 0) {
                    this.SendMessage(codes[0], errors[0]);
                    return false;
                } else {
                    return true;
                }

            }

        }

        /// <summary>
        /// Same two-event pattern through server.LogRemoveDirectory. The target is resolved with
        /// skipNotify set to source.rd(), so when that returns true the server is not asked to
        /// remap the target path. 208 is set when source.U(target) returns false.
        /// </summary>
        public bool RenameFile(string oldPath, string newPath, string[] errors) {
            int[] codes = {0};
            if (!(user.CanRename())) {
                codes[0] = 209;
                errors[0] = "No permission to rename \"" + oldPath + "\" to \"" + newPath + "\" for user \"" + user.GetOwner() + "\"";
            }

            server.LogRemoveDirectory(SessionKey(), oldPath, newPath, true, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                return false;
            } else {
                if (UserName().Length > 0) {
                    FileHandle source = GetLocalFile(oldPath);
                    FileHandle target = GetLocalFile(newPath, source.rd());
                    if (!(source.U(target))) {
                        codes[0] = 208;
                        errors[0] = "Failed to rename file \"" + oldPath + "\" to \"" + newPath + "\"";
                    } else {
                        try {
                            LogInfo("Renamed file \"" + oldPath + "\" to \"" + newPath + "\" successfully");
                        } catch (System.Exception) {
                        }

                    }

                }

                server.LogRemoveDirectory(SessionKey(), oldPath, newPath, false, codes, errors);
                if (codes[0] != 0) {
                    this.SendMessage(codes[0], errors[0]);
                    return false;
                } else {
                    return true;
                }

            }

        }

        /// <summary>
        /// Only "SIZE" and "MDTM" select server events. If the pre event puts text in values[0],
        /// that text is the answer and the local lookup and post event are skipped. Otherwise, with
        /// a local user, the value comes from the file: file.s() for SIZE, or file.W() formatted by
        /// FlexibleDate.FormatUtc for MDTM. 303 is set when file.H() returns false, and the post
        /// event decides last.
        /// </summary>
        public bool GetFileAttribute(string path, string attribute, string[] values, string[] errors) {
            int[] codes = {0};
            if (attribute.Equals("SIZE")) {
                server.LogDelete(SessionKey(), path, true, values, codes, errors);
            } else if (attribute.Equals("MDTM")) {
                server.LogMakeDirectory(SessionKey(), path, true, values, codes, errors);
            }

            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                return false;
            } else {
                if (!(values[0].Length > 0)) {
                    if (UserName().Length > 0) {
                        FileHandle file = GetLocalFile(path);
                        if (!(file.H())) {
                            codes[0] = 303;
                            errors[0] = "The file \"" + path + "\" does not exist.";
                        } else {
                            if (attribute.Equals("SIZE")) {
                                values[0] = "" + file.s();
                            } else if (attribute.Equals("MDTM")) {
                                FlexibleDate modified = new FlexibleDate(file.W());
                                values[0] = modified.FormatUtc("");
                            }

                        }

                    }

                    if (attribute.Equals("SIZE")) {
                        server.LogDelete(SessionKey(), path, false, values, codes, errors);
                    } else if (attribute.Equals("MDTM")) {
                        server.LogMakeDirectory(SessionKey(), path, false, values, codes, errors);
                    }

                    if (codes[0] != 0) {
                        this.SendMessage(codes[0], errors[0]);
                        return false;
                    }

                }

                return true;
            }

        }

        /// <summary>
        /// idleTimeout is -1 without a server and is passed to both listing builders. The pre event
        /// can fill listing[0] directly or add entries to listingEntries. If either gives text, it
        /// is returned without a post event. Otherwise the local directory is listed and the post
        /// event gets a fresh entry list, which again replaces the text if it ends up non-empty.
        /// </summary>
        public bool ListDirectory(string command, string path, string[] listing, string[] errors) {
            LogInfo("List directory \"" + path + "\"");
            int idleTimeout = server == null ? - 1 : server.GetIdleTimeout();
            int[] codes = {0};
            string[] localPaths = {""};
            if (UserName().Length > 0) {
                localPaths[0] = ListingBuilder.ResolveVirtualPath(UserName(), RootDirectory(), path);
            }

            listingEntries = new ItemList();
            server.LogFileTransfer(SessionKey(), path, command, true, localPaths, listing, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                listingEntries = null;
                return false;
            } else {
                if (listingEntries.Count > 0) {
                    listing[0] = ListingBuilder.BuildListingReply(command, path, LineEnding, user, listingEntries, idleTimeout, this);
                    listingEntries = null;
                }

                if (!(listing[0].Length > 0)) {
                    if (!(StringHelper.yC(localPaths[0]))) {
                        ListingBuilder.BuildListing(localPaths[0], path, command, LineEnding, listing, user, idleTimeout, codes, errors);
                    }

                    listingEntries = new ItemList();
                    server.LogFileTransfer(SessionKey(), path, command, false, localPaths, listing, codes, errors);
                    if (codes[0] != 0) {
                        this.SendMessage(codes[0], errors[0]);
                        listingEntries = null;
                        return false;
                    } else {
                        if (listingEntries.Count > 0) {
                            listing[0] = ListingBuilder.BuildListingReply(command, path, LineEnding, user, listingEntries, idleTimeout, this);
                            listingEntries = null;
                        }

                        return true;
                    }

                } else {
                    return true;
                }

            }

        }

        /// <summary>
        /// After the pre event, a missing local directory returns false with 203, without
        /// SendMessage and without the post event. The directory is changed before the post event
        /// runs, so a failing post event returns false with the new directory already set.
        /// </summary>
        public bool ChangeDirectory(string fromPath, string toPath, string[] errors) {
            int[] codes = {0};
            server.LogFileAccess(SessionKey(), fromPath, toPath, true, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                return false;
            } else {
                if (UserName().Length > 0) {
                    if (!(ListingBuilder.IsExistingDirectory(UserName(), RootDirectory(), toPath))) {
                        codes[0] = 203;
                        errors[0] = "Directory \"" + toPath + "\" does not exist.";
                        return false;
                    }

                }

                SetCurrentDirectory(toPath);
                server.LogFileAccess(SessionKey(), fromPath, toPath, false, codes, errors);
                if (codes[0] != 0) {
                    this.SendMessage(codes[0], errors[0]);
                    return false;
                }

                return true;
            }

        }

        /// <summary>
        /// Permission comes from user.CanWrite(), and the events go through server.LogListing. Only
        /// with a local user is the mapped directory removed: 207 when directory.rd() returns false
        /// or directory.j() returns false. Errors quote the local path rather than the virtual one.
        /// </summary>
        public bool RemoveDirectory(string path, string[] errors) {
            LogInfo("Remove directory \"" + path + "\"");
            int[] codes = {0};
            if (!(user.CanWrite())) {
                codes[0] = 209;
                errors[0] = "No permission to remove directory \"" + path + "\" for user \"" + user.GetOwner() + "\"";
            }

            server.LogListing(SessionKey(), path, true, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                return false;
            } else {
                if (UserName().Length > 0) {
                    string localPath = ListingBuilder.ResolveVirtualPath(UserName(), RootDirectory(), path);
                    FileHandle directory = new FileHandle(localPath);
                    if (directory.rd()) {
                        if (!(directory.j())) {
                            codes[0] = 207;
                            errors[0] = "The directory \"" + localPath + "\" cannot be deleted.";
                        }
                    } else {
                        codes[0] = 207;
                        errors[0] = "The directory \"" + localPath + "\" does not exist.";
                    }

                }

                server.LogListing(SessionKey(), path, false, codes, errors);
                if (codes[0] != 0) {
                    this.SendMessage(codes[0], errors[0]);
                    return false;
                } else {
                    return true;
                }

            }

        }

        /// <summary>
        /// Permission comes from user.CanRead(), and the events go through
        /// server.LogDirectoryListing. With a local user, directory.rj() is called only when
        /// directory.rd() returns false, and 208 is set if it fails. When rd() returns true, the
        /// call succeeds without creating anything.
        /// </summary>
        public bool CreateDirectory(string path, string[] errors) {
            LogInfo("Create directory \"" + path + "\"");
            int[] codes = {0};
            if (!(user.CanRead())) {
                codes[0] = 209;
                errors[0] = "No permission to create directory \"" + path + "\" for user \"" + user.GetOwner() + "\"";
            }

            server.LogDirectoryListing(SessionKey(), path, true, codes, errors);
            if (codes[0] != 0) {
                this.SendMessage(codes[0], errors[0]);
                return false;
            } else {
                if (UserName().Length > 0) {
                    string localPath = ListingBuilder.ResolveVirtualPath(UserName(), RootDirectory(), path);
                    FileHandle directory = new FileHandle(localPath);
                    if (!(directory.rd())) {
                        if (!(directory.rj())) {
                            codes[0] = 208;
                            errors[0] = "Failed to create directory \"" + localPath + "\".";
                        }
                    }

                }

                server.LogDirectoryListing(SessionKey(), path, false, codes, errors);
                if (codes[0] != 0) {
                    this.SendMessage(codes[0], errors[0]);
                    return false;
                } else {
                    return true;
                }

            }

        }

        /// <summary>
        /// Without a local user this succeeds without doing anything. Otherwise
        /// ListingBuilder.SetModifiedTime applies the raw time text to the mapped local path and
        /// fills errors on failure.
        /// </summary>
        public bool SetModifiedTime(string path, string time, string[] errors) {
            if (UserName().Length > 0) {
                string localPath = ListingBuilder.ResolveVirtualPath(UserName(), RootDirectory(), path);
                if (!(ListingBuilder.SetModifiedTime(localPath, time, errors))) {
                    return false;
                }

            }

            return true;
        }

        public void LogInfo(string message) {
            if (LogLevel() >= 1) {
                server.LogEvent(SessionKey(), 1, message, "Info");
            }

        }

        /// <summary>
        /// Every nonzero result code from the file methods goes through here to server.OnLog with
        /// the session key.
        /// </summary>
        public override void SendMessage(int code, string message) {
            server.OnLog(SessionKey(), code, message);
        }

        internal override void UpdateTransferMode() {
            // Sets N to 1 when mO() is 1, or when mO() is 0 and server.fZ() is not 21, and to 3
            // otherwise. Example: mO() 0 with fZ() 990 gives 1; with fZ() 21 it gives 3.
            if ((mO() == 1) || (mO() == 0 && server.fZ() != 21)) {
                N = 1;
            } else {
                N = 3;
            }

        }

    }

}
