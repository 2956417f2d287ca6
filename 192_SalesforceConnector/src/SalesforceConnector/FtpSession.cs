using System;
using System.IO;
using System.Text;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Globalization;
using Microsoft.Win32;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
namespace SalesforceConnector
{
       /// <summary>
       /// Session object for one FTP client: holds the login, directory and transfer state for that
       /// client, and forwards every reply, log line and file operation to the FtpHost it was
       /// created with.
       /// </summary>
       internal sealed class FtpSession : SessionBase
       {
              /// <summary>
              /// TLS mode values compared against GetTlsMode(). The data connection is given only
              /// TlsModeAutomatic or TlsModeNone, and UpdateTlsMode sets CurrentTlsMode to
              /// TlsModeImplicit or TlsModeNone.
              /// </summary>
              private const int TlsModeAutomatic = 0;
              private const int TlsModeImplicit = 1;
              private const int TlsModeNone = 3;
              private const int TlsModeExplicitRequired = 4;
              /// <summary>
              /// The TYPE command maps "A" to TransferTypeAscii and "I" to TransferTypeBinary;
              /// binary is the value a new session starts with.
              /// </summary>
              private const int TransferTypeAscii = 1;
              private const int TransferTypeBinary = 2;

              /// <summary>
              /// Ends every reply line, and also separates the lines inside the multi-line FEAT and
              /// HELP replies and inside the directory listings built by PathHelper.
              /// </summary>
              public string CrLf = "\r\n";
              /// <summary>
              /// Replaced by each PASV, EPSV, PORT or EPRT; REST, the transfer commands and the
              /// listing commands all use whichever connection was built last, and the field stays
              /// null until the first of these commands.
              /// </summary>
              private DataConnection dataConnection = null;
              private UserAccount user = null;
              private FtpHost host = null;
              private string userName = "";
              /// <summary>
              /// Local port handed to each new data connection; active-mode connections override it
              /// with port 20 in OpenDataConnection.
              /// </summary>
              private int localDataPort = 0;
              /// <summary>
              /// Set by MODE Z only when the host allows compression; copied onto each later data
              /// connection together with compressionLevel.
              /// </summary>
              private bool compressionEnabled = false;
              /// <summary>
              /// Compression level for later data connections; OPTS MODE Z LEVEL n overwrites it
              /// even when MODE Z itself is not enabled.
              /// </summary>
              private int compressionLevel = 7;
              /// <summary>
              /// Set by AUTH just before the TLS handshake starts; USER and PASS check it when the
              /// TLS mode requires explicit TLS, and OpenDataConnection uses it to choose the data
              /// channel's TLS mode.
              /// </summary>
              private bool tlsActive = false;
              /// <summary>
              /// Set only by a successful PASS; until then ProcessCommand answers anything outside
              /// a short list of commands with 530.
              /// </summary>
              private bool loggedIn = false;
              private string clientId = "";
              private string currentDirectory = "/";
              /// <summary>
              /// Virtual path of the file the last path-taking command named. RNFR sets it and RNTO
              /// reads it as the rename source, and the transfer events read it through
              /// GetTransferPath.
              /// </summary>
              private string transferPath = "";
              private string customHost = "";
              private int dataPort = 0;
              private int idleSeconds = 0;
              private bool enabled = true;
              /// <summary>
              /// First word of the last command line; the upload events compare it with APPE and
              /// STOU to report append and unique-name uploads.
              /// </summary>
              private string lastCommand = "";
              private int transferType = TransferTypeBinary;
              /// <summary>
              /// Non-null from the moment a streamed transfer starts until CompleteFileEvent clears
              /// it; while it is set ProcessCommand accepts ABOR and rejects every other command
              /// with 503.
              /// </summary>
              private string transferFile = null;
              /// <summary>
              /// Local file path reported to the host's completion events; set only when a transfer
              /// reads or writes a local file, and cleared with transferFile.
              /// </summary>
              private string localTransferPath = null;
              private bool passiveAllowed = true;
              private bool sslReuseAllowed = true;
              private bool sslReuseRequired = false;
              /// <summary>
              /// Buffer sizes copied onto each new data connection; changing them through the
              /// setters affects only data connections built afterwards.
              /// </summary>
              private int largeBufferSize = 1048576;
              private int smallBufferSize = 262144;
              /// <summary>
              /// Milliseconds of the last command or reply, as given by
              /// ArrayUtil.CurrentTimeMillis; GetLastActivity also refreshes it while a data
              /// connection is open.
              /// </summary>
              private long lastActivity = 0L;
              /// <summary>
              /// Stream slots for the next download or upload. StartDownload and StartUpload clear
              /// them before the "before" event and test them afterwards; once a slot is handed to
              /// the data connection it is set back to null.
              /// </summary>
              private ByteStream downloadStream = null;
              private ByteStream uploadStream = null;
              /// <summary>
              /// Collection created fresh before each directory-list event; if it holds entries
              /// afterwards, ListDirectory formats them into the listing text in place of whatever
              /// was in values[0].
              /// </summary>
              private ICertificateRecord listEntries = null;
              /// <summary>
              /// When non-empty, the next download is served from this byte array through a
              /// MemoryStream in preference to a local file. It starts as ByteArrays.Empty, so
              /// downloads use the file system or a supplied stream unless it is set.
              /// </summary>
              private byte[] fileData = ByteArrays.Empty;

              /// <summary>
              /// Builds a session with no server, socket, state or id, so host stays null; Clone
              /// uses this constructor for its copy.
              /// </summary>
              public FtpSession()
                     : base(null, null, null, null)
              {

              }

              /// <summary>
              /// Keeps the server also as an FtpHost, because the session calls host-specific
              /// methods on it for events, settings and authentication.
              /// </summary>
              public FtpSession(FtpHost server, Socket socket, object state, string id)
                     : base(server, socket, state, id)
              {
                     host = server;
              }


              /// <summary>
              /// Gets the identifier of the client connection.
              /// </summary>
              public string
                GetClientId()
              {
                     string result = clientId;

                     return result;
              }

              /// <summary>
              /// Gets the local home directory of the authenticated user.
              /// </summary>
              public string
                GetHomeDirectory()
              {

                     // Returns an empty string when no user is set. Throughout this class a
                     // non-empty home directory switches on the local file-system path; with an
                     // empty one all file work is left to host events.
                     string result = (this.user == null) ? "" : this.user.GetLocalDirectory();

                     return result;
              }

              /// <summary>
              /// Gets the root directory of the authenticated user.
              /// </summary>
              public string
                 GetRootDirectory(
                 )
              {
                     // Falls back to "/" both when there is no user and when the user's root is
                     // empty, so callers such as CDUP and the path mapping get a non-empty root.
                     string result = (this.user == null || EncodingHelper.IsNullOrEmpty(this.user.GetRootDirectory()))
                                   ? "/" : this.user.GetRootDirectory();

                     return result;
              }

              /// <summary>
              /// Gets the current directory.
              /// </summary>
              public string
                 GetCurrentDirectory(
                 )
              {
                     string result = currentDirectory;

                     return result;
              }

              /// <summary>
              /// Gets the path of the file in the current transfer or rename.
              /// </summary>
              public string
                 GetTransferPath(
                 )
              {
                     string result = transferPath;

                     return result;
              }

              /// <summary>
              /// Gets the custom host.
              /// </summary>
              public string
                 GetCustomHost(
                 )
              {
                     string result = customHost;

                     return result;
              }

              /// <summary>
              /// Gets the data port.
              /// </summary>
              public int
                 GetDataPort(
                 )
              {
                     int result = dataPort;

                     return result;
              }

              /// <summary>
              /// Gets the inactivity time-out of the control socket.
              /// </summary>
              public override int
                GetIdleSeconds(
                )
              {
                     // Overrides the base accessor with this session's own field;
                     // OpenDataConnection copies the value onto each data connection, and
                     // HandleDisconnect sets it to 5.
                     int result = idleSeconds;

                     return result;
              }

              /// <summary>
              /// Specifies whether the TLS protocol has been enabled on the current control connection.
              /// </summary>
              public bool
                 IsTlsActive(
                 )
              {
                     bool result = tlsActive;

                     return result;
              }

              /// <summary>
              /// Gets a value indicating whether passive mode is allowed.
              /// </summary>
              public bool
                 IsPassiveAllowed(
                 )
              {
                     bool result = passiveAllowed;

                     return result;
              }

              /// <summary>
              /// Gets a value indicating whether the FTP server resumes a new transport layer security (TLS or SSL) session on the data channel when the control channel has already resumed a session.
              /// </summary>
              public bool
                 IsSslReuseAllowed(
                 )
              {
                     bool result = sslReuseAllowed;

                     return result;
              }

              /// <summary>
              /// Gets a value indicating whether the server requires a reused TLS session on data connection.
              /// </summary>
              public bool
                 IsSslReuseRequired(
                 )
              {
                     bool result = sslReuseRequired;

                     return result;
              }

              public byte[]
                 GetFileData(
                 )
              {
                     byte[] result = fileData;

                     return result;
              }

              public override int
                 GetTraceLevel(
                 )
              {
                     // A session without a host, such as a Clone copy, reports trace level 0, so
                     // the trace checks in SendReplyLine, ProcessCommand and LogInfo log nothing
                     // for it.
                     int result = (host == null) ? 0 : host.GetTraceLevel();

                     return result;
              }


              /// <summary>
              /// Sets the identifier of the client connection.
              /// </summary>
              public void
                  SetClientId(string value)
              {
                     clientId = value;
              }

              /// <summary>
              /// Sets the current directory.
              /// </summary>
              public void
                  SetCurrentDirectory(string directory)
              {
                     currentDirectory = directory;
              }

              /// <summary>
              /// Sets the custom host.
              /// </summary>
              public void
                  SetCustomHost(string value)
              {
                     customHost = value;
              }

              /// <summary>
              /// Sets the data port.
              /// </summary>
              public void
                  SetDataPort(int port)
              {
                     dataPort = port;
              }

              /// <summary>
              /// Sets the inactivity time-out of the control socket.
              /// </summary>
              public override void
                SetIdleSeconds(int seconds)
              {
                     idleSeconds = seconds;
              }

              public void
                  SetRequireSslReuse(bool required)
              {
                     sslReuseRequired = required;
              }

              public void
                  SetLargeBufferSize(int size)
              {
                     largeBufferSize = size;
              }

              public void
                  SetSmallBufferSize(int size)
              {
                     smallBufferSize = size;
              }

              public void
                  SetFileData(byte[] data)
              {
                     fileData = data;
              }

              /// <summary>
              /// Returns a copy of the current object.
              /// </summary>
              public override object
                Clone(
                )
              {
                     // The copy gets only the directory, transfer-setting and command fields
                     // listed below. It has no user, no host, no data connection, loggedIn and
                     // tlsActive are false, and the buffer sizes, compression and file data keep
                     // their defaults.
                     FtpSession copy = new FtpSession();

                     copy.clientId = clientId;
                     copy.currentDirectory = currentDirectory;
                     copy.transferPath = transferPath;
                     copy.customHost = customHost;
                     copy.dataPort = dataPort;
                     copy.idleSeconds = idleSeconds;
                     copy.enabled = enabled;
                     copy.lastCommand = lastCommand;
                     copy.transferType = transferType;
                     copy.passiveAllowed = passiveAllowed;
                     copy.sslReuseAllowed = sslReuseAllowed;

                     object result = copy;

                     return result;
              }

              /// <summary>
              /// Associates an authenticated user with the current control.
              /// </summary>
              public void
                  SetUser(UserAccount account)
              {
                     this.user = account;
                     // The session always starts at the root, which is "/" when the account has no
                     // root; the transfer path from any earlier user is cleared.
                     currentDirectory = this.GetRootDirectory();
                     transferPath = "";

                     if (account != null)
                     {
                            string startDirectory = account.GetStartDirectory();

                            // A start directory is used only when it is longer than the root and
                            // begins with it, compared ordinally. With root "/data", start
                            // "/data/in" becomes the current directory, while "/other" or "/data"
                            // itself leave the root in place.
                            if (!EncodingHelper.IsNullOrEmpty(startDirectory) && startDirectory.Length > currentDirectory.Length
                                && startDirectory.StartsWith(currentDirectory, System.StringComparison.Ordinal))
                            {
                                   currentDirectory = startDirectory;
                            }
                     }
              }

              /// <summary>
              /// Returns the authenticated user associated with the control socket.
              /// </summary>
              public UserAccount
                 GetUser(
                 )
              {
                     UserAccount result = this.user;

                     return result;
              }

              public long GetLastActivity()
              {
                     long result;

                            // An open data connection counts as activity, so the idle time stays
                            // current during a long transfer even when no command or reply passes
                            // on the control channel.
                            if (dataConnection != null && !dataConnection.IsClosed())
                            {
                                    lastActivity = ArrayUtil.CurrentTimeMillis();
                            }

                            result = lastActivity;

                     return result;
              }

              public void
                 HandleDisconnect(
                 )
              {
                     // With a transfer running, closing the data connection with code 210 goes
                     // through CompleteFileEvent, which in blocking mode can answer 421 with the
                     // message; otherwise the 421 reply is sent here directly.
                     if (transferFile != null && dataConnection != null) {
                            CloseDataConnection(210, "Disconnected by the server.");
                     }
                     else {
                            SendStatus(421, "Disconnected by the server.");
                     }

                     // After the goodbye reply the session stops reading input, and its idle
                     // time-out drops to 5 seconds.
                     this.SetIdleSeconds(5);
                     this.SetAcceptingInput(false);
              }

              public override void ProcessInput(byte[] data, bool last)
              {
                      // Each received buffer is decoded as one whole command line; ProcessCommand
                      // strips its trailing CRLF.
                      ProcessCommand(EncodingHelper.GetString(data));
              }


              public void SendStatus(int code, string text)
              {
                     // Single-line reply: the code and a space are put in front of the text. A
                     // code of 0 or below sends the text unchanged, which MLST and the
                     // unknown-command path use to send text that already carries its own codes.
                     SendReplyLine(code, text, true);
              }

              public void SendReplyLine(int code, string text, bool addSpace)
              {
                     // Every reply refreshes the activity time, just as every received command
                     // does in ProcessCommand.
                     lastActivity = ArrayUtil.CurrentTimeMillis();

                     // Worked example: (331, "Password required for anonymous", true) becomes "331
                     // Password required for anonymous". With addSpace false the code is joined
                     // directly to text that starts with "-", which gives the first line of a
                     // multi-line reply such as "211-Extensions supported:".
                     if (code > 0)
                     {
                            text = code + (addSpace ? " " : "") + text;
                     }

                     this.SendBytes(EncodingHelper.GetBytes(text + CrLf));

                     // The command event gets 1 for replies sent; ProcessCommand passes 0 for
                     // lines received, so handlers can tell the two directions apart.
                     host.FireCommand(GetClientId(), 1, text);

                     if (GetTraceLevel() >= 2)
                     {
                             host.Log(GetClientId(), 2, "Send " + text, "PITrail");
                     }
              }

              public void ProcessCommand(string line)
              {
                     lastActivity = ArrayUtil.CurrentTimeMillis();

                     // Only an exact CRLF pair is removed; a line ending in a bare LF keeps it,
                     // and the LF becomes part of the command or argument.
                     if (line.EndsWith("\r\n", System.StringComparison.Ordinal))
                     {
                            line = EncodingHelper.Substring(line, 0, line.Length - 2);
                     }

                     // Splits at the first space only. "STOR my file.txt" gives command "STOR" and
                     // argument "my file.txt"; "NOOP" gives argCount 0. "NOOP " gives argCount 1
                     // with an empty argument. A line that starts with a space has space 0, so the
                     // whole line is taken as the command.
                     int space = line.IndexOf(" ", System.StringComparison.Ordinal);
                     string[] parts = (space > 0) ? (new string[] { EncodingHelper.Substring(line, 0, space), EncodingHelper.Substring(line, space + 1) }) : (new string[] { line });
                     int argCount = parts.Length - 1;
                     string command = parts[0];
                     string argument = (argCount > 0) ? parts[1] : "";
                     string logged = line;

                     // Recorded before any check, so even rejected commands update lastCommand,
                     // which the upload events later read.
                     lastCommand = command;

                     // With password masking on, the command event and trace log see "PASS *****"
                     // instead of the password; the real argument is still used for authentication
                     // below.
                     if (this.ShouldMaskPasswords() && command.Equals("PASS"))
                     {
                            logged = command + " *****";
                     }

                     host.FireCommand(GetClientId(), 0, logged);

                     if (GetTraceLevel() >= 2)
                     {
                             host.Log(GetClientId(), 2, "Recv " + logged, "PITrail");
                     }

                     // Checked before the login check: while a streamed transfer is running, every
                     // command except ABOR gets 503, whatever the login state.
                     if (transferFile != null && !command.Equals("ABOR"))
                     {
                             SendStatus(503, "Bad sequence of commands.");
                             return;
                     }

                     // Before PASS succeeds, only the twelve commands named here are processed;
                     // for example PWD or LIST before login get 530. Command names are compared
                     // case-sensitively, so "user" is also refused.
                     if (!loggedIn &&
                         (!(command.Equals("AUTH") ||
                            command.Equals("CLNT") ||
                            command.Equals("FEAT") ||
                            command.Equals("HELP") ||
                            command.Equals("NOOP") ||
                            command.Equals("OPTS") ||
                            command.Equals("PASS") ||
                            command.Equals("PBSZ") ||
                            command.Equals("PROT") ||
                            command.Equals("QUIT") ||
                            command.Equals("SYST") ||
                            command.Equals("USER"))))
                     {
                            SendStatus(530, "Please log in with USER and PASS first.");
                            return;
                     }

                     if (command.Equals("ABOR"))
                     {
                            // Passing -1 lets CloseDataConnection pick the completion code from
                            // the transfer direction. If a transfer was running, CompleteFileEvent
                            // may already have sent a reply of its own before the 226 below. The
                            // 226 is skipped only when closing threw.
                            bool closed = CloseDataConnection(-1, "Connection closed; transfer aborted.");

                            if (closed)
                            {
                                   SendStatus(226, "ABOR command successful");
                            }
                     }
                     else if (command.Equals("AUTH"))
                     {
                            // AUTH is refused in implicit mode and when TLS is disabled; only the
                            // remaining modes start a handshake.
                            if (GetTlsMode() == TlsModeImplicit) {
                                   SendStatus(421, "The TLS mode is implicit. Please change it to automatic or explicit.");
                            }
                            else if (GetTlsMode() == TlsModeNone)
                            {
                                   SendStatus(421, "TLS is disabled.");
                            }
                            else
                            {
                                    // The 234 reply goes out in plain text before the handshake
                                    // starts, so the client reads it before both sides switch to
                                    // TLS.
                                    SendStatus(234, "Starting TLS...");
                                    tlsActive = true;

                                    // Handshake time-out: ConnectTimeout when TimeoutTicks is
                                    // positive, otherwise 20, and a positive SSL time-out
                                    // overrides both.
                                    int timeout = (TimeoutTicks > 0L) ? ConnectTimeout : 20;

                                   if (GetSslTimeout() > 0)
                                   {
                                          timeout = GetSslTimeout();
                                   }
                                   StartTls(timeout);
                            }
                     }
                     else if (command.Equals("CLNT"))
                     {
                            // CLNT only needs an argument; its value is not stored or used.
                            if (argCount == 0)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                            }
                            else
                            {
                                    SendStatus(200, "Don't care");
                            }
                     }
                     else if (command.Equals("OPTS"))
                     {
                            if (argCount == 0)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // The argument is split on spaces. "UTF8 ON" or "UTF-8 ON" gets 202;
                            // "MODE Z LEVEL 9" sets compressionLevel to 9 for later data
                            // connections; any other option gets 502.
                            string[] options = EncodingHelper.Split(parts[1], " ", true, false);
                            int optionCount = options.Length;

                            if (optionCount == 2 && (options[0].Equals("UTF8") || options[0].Equals("UTF-8")) && options[1].Equals("ON"))
                            {
                                SendStatus(202, "UTF8 mode is always enabled. No need to send this command.");
                            }
                            else if (optionCount == 4 && options[0].Equals("MODE") &&
                                        options[1].Equals("Z") && options[2].Equals("LEVEL"))
                            {
                                    try
                                    {
                                            // A level that EncodingHelper.ParseLong rejects by
                                            // throwing is answered with 501 and quoted, and
                                            // compressionLevel keeps its previous value.
                                            compressionLevel = (int)EncodingHelper.ParseLong(options[3]);
                                            SendStatus(200, "Set MODE 'Z' LEVEL '" + compressionLevel + "' successfully.");
                                    }
                                    catch (System.Exception)
                                    {
                                            SendStatus(501, "Syntax error in parameters or arguments \"" + options[3] + "\"");
                                    }
                            }
                            else
                            {
                                    SendStatus(502, "Command not implemented");
                            }
                     }
                     else if (command.Equals("USER"))
                     {
                         // When the mode requires explicit TLS, USER is refused until AUTH has
                         // started TLS on this control connection.
                         if (!tlsActive && GetTlsMode() == TlsModeExplicitRequired)
                            {
                                    SendStatus(503, "Use AUTH first");
                                    return;
                            }

                            // USER with no argument logs in as "anonymous"; the name is stored for
                            // the following PASS.
                            this.userName = (argCount > 0) ? parts[1] : "anonymous";

                            SendStatus(331, "Password required for " + this.userName);
                     }
                     else if (command.Equals("PASS"))
                     {
                          // Same explicit-TLS rule as for USER, checked again so PASS cannot
                          // succeed without AUTH.
                          if (!tlsActive && GetTlsMode() == TlsModeExplicitRequired)
                            {
                                    SendStatus(503, "Login with USER first");
                                    return;
                            }

                            string password = (argCount > 0) ? parts[1] : "";

                            // The user name stored by the last USER, or the initial empty string,
                            // is checked together with the password by the host. Only success sets
                            // loggedIn, after the 230 reply.
                            if (Authenticate(this.userName, password))
                            {
                                    SendStatus(230, "Logged on");
                                    loggedIn = true;
                            }
                            else
                            {
                                    SendStatus(530, "Login or password incorrect!");
                            }

                     }
                     else if (command.Equals("PASV"))
                     {
                            // The data connection has to exist before the reply, because
                            // FormatPassiveAddress reads its local host and port.
                            OpenDataConnection(true, null);
                            SendStatus(227, "Entering Passive Mode " + FormatPassiveAddress(false));
                     }
                     else if (command.Equals("EPSV"))
                     {
                            OpenDataConnection(true, null);
                            SendStatus(229, "Entering extended Passive Mode " + FormatPassiveAddress(true));
                     }
                     else if (command.Equals("PORT"))
                     {
                            // Active mode can be switched off on the host. With no host the check
                            // is skipped and active mode is allowed.
                            if (host != null && !host.IsActiveModeAllowed())
                            {
                                    SendStatus(421, "ActiveMode is disabled. Please enable it.");
                                    return;
                            }

                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // Converts "h1,h2,h3,h4,p1,p2" into "address port"; a null result
                            // means the argument did not have six numeric fields.
                            string address = ParseActiveAddress(parts[1], false);

                            if (address == null)
                            {
                                    SendStatus(451, "Failed to parse address \"" + parts[1] + "\".");
                                    return;
                            }

                            // The client may name only the address it is connected from as the
                            // target of an active data connection; any other address gets 500 and
                            // no connection is built.
                            if (!IsControlPeerAddress(address))
                            {
                                    SendStatus(500, "Illegal PORT command.");
                                    return;
                            }

                            OpenDataConnection(false, address);
                            SendStatus(200, "Entering Active Mode, PORT command successful.");
                     }
                     else if (command.Equals("EPRT"))
                     {
                            if (host != null && !host.IsActiveModeAllowed())
                            {
                                    SendStatus(421, "ActiveMode is disabled. Please enable it.");
                                    return;
                            }

                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // The same steps as PORT, using the EPRT field layout that
                            // ParseActiveAddress parses when its flag is true.
                            string address = ParseActiveAddress(parts[1], true);

                            if (address == null)
                            {
                                    SendStatus(451, "Failed to parse address \"" + parts[1] + "\".");
                                    return;
                            }

                            if (!IsControlPeerAddress(address))
                            {
                                    SendStatus(500, "Illegal EPRT command.");
                                    return;
                            }

                            OpenDataConnection(false, address);
                            SendStatus(200, "Entering Active Mode, EPRT command successful.");
                     }
                     else if (command.Equals("SYST"))
                     {
                            string systemType = host.GetSystemType();

                            // An empty system type from the host is sent as "Windows".
                            if (systemType.Length == 0)
                            {
                                    systemType = "Windows";
                            }

                            SendStatus(215, systemType);
                     }
                     else if (command.Equals("FEAT"))
                     {
                            bool compression = host != null && host.IsCompressionAllowed();

                            string features = "-Extensions supported:" + CrLf +
                                           " MDTM" + CrLf +
                                           " REST STREAM" + CrLf +
                                           " SIZE" + CrLf +
                                           ((compression ?
                                              " MODE Z" + CrLf :
                                              "")) +
                                           " MLST type*;size*;modify*;" + CrLf +
                                           " MLSD" + CrLf +
                                           " AUTH TLS" + CrLf +
                                           " PROT" + CrLf +
                                           " PBSZ" + CrLf +
                                           " UTF8" + CrLf +
                                           " CLNT" + CrLf +
                                           " MFMT" + CrLf +
                                           " EPSV" + CrLf +
                                           " EPRT" + CrLf +
                                           "211 END";

                            SendReplyLine(211, features, false);
                     }
                     else if (command.Equals("PWD"))
                     {
                            SendStatus(257, "\"" + currentDirectory + "\" is the current directory.");
                     }
                     else if (command.Equals("CWD"))
                     {
                            if (argCount != 1)
                            {
                                SendStatus(501, "Syntax error in parameters or arguments");
                                return;
                            }

                            // The argument is combined with the current directory; ChangeDirectory
                            // updates the current directory only on success, so the 250 reply
                            // reads back the new value.
                            string path = PathHelper.Combine(GetCurrentDirectory(), parts[1]);
                            string[] errors = new string[] { "" };

                            if (ChangeDirectory(GetCurrentDirectory(), path, errors))
                            {
                                    SendStatus(250, "\"" + GetCurrentDirectory() + "\" is the current directory.");
                            }
                            else
                            {
                                    SendStatus(450, "Failed to change directory - " + errors[0]);
                            }
                     }
                     else if (command.Equals("CDUP"))
                     {
                            if (argCount != 0)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            bool handled = false;

                            // Only a current directory longer than the root has a parent here. At
                            // the root, or with no slash, the reply is "Failed to CDUP. No parent
                            // directory."
                            if (GetCurrentDirectory().Length > GetRootDirectory().Length)
                            {
                                    int slash = GetCurrentDirectory().LastIndexOf("/", System.StringComparison.Ordinal);

                                    if (slash >= 0)
                                    {
                                            // The parent is everything before the last slash. With
                                            // "/home/a" the slash is at 5 and the parent is
                                            // "/home"; with "/a" the slash is at 0, the substring
                                            // is empty and the parent becomes "/".
                                            string path = EncodingHelper.Substring(GetCurrentDirectory(), 0, slash);

                                            if (slash == 0)
                                            {
                                                    path = "/";
                                            }

                                            // The parent must still begin with the root. With root
                                            // "/home" and current directory "/home/a", the parent
                                            // "/home" passes and the change goes ahead.
                                            if (path.StartsWith(GetRootDirectory(), System.StringComparison.Ordinal))
                                            {
                                                    string[] errors = new string[] { "" };

                                                    if (ChangeDirectory(GetCurrentDirectory(), path, errors))
                                                    {
                                                            SendStatus(200, "CDUP successful." +
                                                                        "\"" + GetCurrentDirectory() + "\" is " +
                                                                        "the current directory.");
                                                    }
                                                    else
                                                    {
                                                            SendStatus(450, "Field to CDUP - " +
                                                               errors[0]);
                                                    }

                                                    handled = true;
                                            }
                                    }
                            }

                            if (!handled)
                            {
                                    SendStatus(450, "Failed to CDUP. No parent directory.");
                            }
                     }
                     else if (command.Equals("REST"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // The restart offset is stored on the data connection, so REST has to
                            // come after PASV, EPSV, PORT or EPRT and before RETR or STOR; without
                            // an open connection the reply is 503.
                            if (this.dataConnection == null || this.dataConnection.IsClosed())
                            {
                                    SendStatus(503, "Bad sequence of commands.");
                            }
                            else
                            {
                                    try
                                    {
                                            // An offset that does not parse is also answered with
                                            // 503; a valid one, such as 100, makes the following
                                            // transfer skip or seek past the first 100 bytes.
                                            long offset = EncodingHelper.ParseLong(parts[1]);

                                            this.dataConnection.SetRestartOffset(offset);
                                            SendStatus(350, "Restarting at " + offset + ". Send STOR or RETR");
                                    }
                                    catch (System.Exception)
                                    {
                                            SendStatus(503, "Bad sequence of commands.");
                                    }
                            }
                     }
                     else if (command.Equals("RETR"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // Paths are resolved against the current directory before use; the
                            // resolved name is what the host events and replies see.
                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            transferPath = fileName;

                            // The 150 reply goes out first, then the session waits for the data
                            // connection the client is told to use.
                            SendStatus(150, "Opening data channel for download from server of file \"" + fileName + "\"");
                            WaitForDataConnection();

                            // StartDownload returns 0 when the host dealt with the request without
                            // streaming, 1 on failure with errors[0] filled, and 2 when streaming
                            // has started. For 2 no reply is sent here: CompleteFileEvent sends
                            // the final one when the transfer ends.
                            int result = StartDownload(fileName, errors);

                            if (result == 0)
                            {
                                    SendStatus(226, "Successfully transferred \"" + fileName + "\"");
                            }
                            else if (result == 1)
                            {
                                    SendStatus(450, "Failed to download file \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("STOR"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            transferPath = fileName;

                            SendStatus(150, "Opening data channel for upload to server of file \"" + fileName + "\"");
                            WaitForDataConnection();

                            // Plain store: no append and no unique name. The same 0/1/2 result
                            // convention as RETR applies.
                            int result = StartUpload(fileName, false, false, errors, null);

                            if (result == 0)
                            {
                                    SendStatus(226, "Successfully transferred \"" + fileName + "\"");
                            }
                            else if (result == 1)
                            {
                                    SendStatus(450, "Failed to upload file \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("APPE"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            transferPath = fileName;

                            SendStatus(150, "Opening data channel for upload to server of file \"" + fileName + "\"");
                            WaitForDataConnection();

                            // Append flag set. StartUpload still refuses an existing file when the
                            // host does not allow overwrite, because that check depends only on
                            // the unique flag.
                            int result = StartUpload(fileName, true, false, errors, null);

                            if (result == 0)
                            {
                                    SendStatus(226, "Successfully transferred \"" + fileName + "\"");
                            }
                            else if (result == 1)
                            {
                                    SendStatus(450, "Failed to upload file \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("STOU"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            // Starts as the requested name; StartUpload replaces it with the
                            // generated name when a unique local file is created, and the 226
                            // reply reports both names.
                            string[] uniqueNames = new string[] { fileName };

                            transferPath = fileName;

                            SendStatus(150, "Opening data channel for upload to server of file \"" + fileName + "\"");
                            WaitForDataConnection();

                            int result = StartUpload(fileName, true, true, errors, uniqueNames);

                            if (result == 0)
                            {
                                    SendStatus(226, "Successfully transferred \"" + fileName + "\" to \"" + uniqueNames[0] + "\"");
                            }
                            else if (result == 1)
                            {
                                    SendStatus(450, "Failed to upload file \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("MFMT"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // Expects exactly two space-separated fields, the time value and then
                            // the file name. A file name that contains a space gives more fields
                            // and gets 501.
                            string[] options = EncodingHelper.Split(parts[1], " ", true, false);

                            if (options.Length != 2)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(options[1]);

                            string[] errors = new string[] { "" };

                            transferPath = fileName;

                            // SetModifiedTime works only on the local file system; with no home
                            // directory it reports success without changing anything, and the
                            // reply echoes the requested time.
                            if (SetModifiedTime(fileName, options[0], errors))
                            {
                                    SendStatus(213, "modify=" + options[0] + ";" + fileName);
                            }
                            else
                            {
                                    SendStatus(450, "Failed to set modified time for \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("MDTM"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            string[] values = new string[] { "" };

                            // The command name itself selects the modified-time branch in
                            // GetFileInfo; values[0] comes back as the reply text after 213.
                            if (GetFileInfo(fileName, command, values, errors))
                            {
                                    SendStatus(213, values[0]);
                            }
                            else
                            {
                                    SendStatus(550, "Failed to get file modified time for \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("DELE"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            transferPath = fileName;

                            // Success and failure are both decided by DeleteFile's two host events
                            // and, with a home directory, by the local delete.
                            if (DeleteFile(fileName, errors))
                            {
                                    SendStatus(250, "File \"" + fileName + "\" was deleted successfully.");
                            }
                            else
                            {
                                    SendStatus(450, "Failed to delete file \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("RMD"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // Directory paths are combined with the current directory here, not
                            // through ResolvePath, but the result is the same combination.
                            string path = PathHelper.Combine(GetCurrentDirectory(), parts[1]);
                            string[] errors = new string[] { "" };

                            if (RemoveDirectory(path, errors))
                            {
                                    SendStatus(250, "Directory \"" + path + "\" was deleted successfully.");
                            }
                            else
                            {
                                    SendStatus(450, "Failed to remove directory \"" + path + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("MKD"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string path = PathHelper.Combine(GetCurrentDirectory(), parts[1]);
                            string[] errors = new string[] { "" };

                            if (CreateDirectory(path, errors))
                            {
                                    SendStatus(257, "Directory \"" + path + "\" was created successfully.");
                            }
                            else
                            {
                                    SendStatus(450, "Failed to create directory \"" + path + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("RNFR"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            // The resolved name is kept in transferPath as the rename source for
                            // the following RNTO.
                            string fileName = ResolvePath(parts[1]);

                            transferPath = fileName;

                            // Only with a local home directory is the source checked for
                            // existence; without one RNFR always answers 350 and leaves any check
                            // to the rename events.
                            if (GetHomeDirectory().Length > 0)
                            {
                                    MdnTarget file = GetLocalFile(fileName);

                                    if (!file.Exists())
                                    {
                                            SendStatus(550, "\"" + fileName + "\" not found.");
                                    }
                                    else
                                    {
                                            SendStatus(350, "\"" + fileName + "\" exists, ready for destination name.");
                                    }
                            }
                            else
                            {
                                    SendStatus(350, "\"" + fileName + "\" exists, ready for destination name.");
                            }

                     }
                     else if (command.Equals("STRU"))
                     {
                            // Only file structure "F" is accepted, in any letter case.
                            if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("F"))
                            {
                                    SendStatus(200, "Set STRU 'F' successfully.");
                            }
                            else
                            {
                                    SendStatus(504, "STRU don't support parameters other than 'F'.");
                            }
                     }
                     else if (command.Equals("MODE"))
                     {
                            // "S" is accepted as it is. "Z" turns compression on for later data
                            // connections only when the host allows it, and a refused "Z" also
                            // turns it off.
                            if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S"))
                            {
                                    SendStatus(200, "Set MODE 'S' successfully.");
                            }
                            else if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("Z"))
                            {
                                    if (host != null && host.IsCompressionAllowed())
                                    {
                                            compressionEnabled = true;
                                            SendStatus(200, "Set MODE 'Z' successfully.");
                                    }
                                    else
                                    {
                                            compressionEnabled = false;
                                            SendStatus(504, "MODE Z not enabled");
                                    }
                            }
                            else
                            {
                                    SendStatus(504, "MODE don't support parameters other than 'S' and 'Z'.");
                            }
                     }
                     else if (command.Equals("RNTO"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] errors = new string[] { "" };

                            // Renames whatever transferPath holds. Because RETR, STOR, DELE, MFMT
                            // and the other path commands also overwrite that field, RNTO has to
                            // follow RNFR directly to rename the file RNFR named.
                            if (RenameFile(this.transferPath, fileName, errors))
                            {
                                    SendStatus(250, "Renamed \"" + this.transferPath + "\" to \"" + fileName + "\" successfully.");
                            }
                            else
                            {
                                    SendStatus(450, "Failed to rename \"" + this.transferPath + "\" to \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("SIZE"))
                     {
                            if (argCount != 1)
                            {
                                    SendStatus(501, "Syntax error in parameters or arguments");
                                    return;
                            }

                            string fileName = ResolvePath(parts[1]);

                            string[] values = new string[] { "" };

                            string[] errors = new string[] { "" };

                            // The command name selects the size branch in GetFileInfo; values[0]
                            // holds the size as text for the 213 reply.
                            if (GetFileInfo(fileName, command, values, errors))
                            {
                                    SendStatus(213, values[0]);
                            }
                            else
                            {
                                    SendStatus(450, "Failed to get size of \"" + fileName + "\" - " + errors[0]);
                            }

                     }
                     else if (command.Equals("TYPE"))
                     {
                            // Only "A" and "I" are accepted, case-sensitively; lower-case "a" or
                            // "i" gets 501.
                            if (argCount == 1 && (parts[1].Equals("A") || parts[1].Equals("I")))
                            {
                                    transferType = parts[1].Equals("A") ? TransferTypeAscii : TransferTypeBinary;
                                    SendStatus(200, "Type set to " + parts[1]);
                            }
                            else
                            {
                                    SendStatus(501, "Unsupported type. Supported types are 'I' and 'A'");
                            }
                     }
                     else if (command.Equals("NLST") || command.Equals("LIST") || command.Equals("MLSD"))
                     {
                            string[] values = new string[] { "" };
                            // Without an argument the listing target is the current directory
                            // combined with an empty path.
                            string target = (argCount == 1) ? parts[1] : "";
                            string fileName = ResolvePath(target);
                            string[] errors = new string[] { "" };

                            SendStatus(150, "Opening data channel for directory listing of \"" + fileName + "\"");
                            WaitForDataConnection();

                            // On success the whole listing is sent as one buffer over the data
                            // connection. The loop keeps processing events until sending finishes,
                            // so the 226 reply follows the data rather than overtaking it.
                            if (ListDirectory(command, fileName, values, errors))
                            {
                                    this.dataConnection.Send(EncodingHelper.GetBytes(values[0]));
                                    while (this.dataConnection.IsSending())
                                    {
                                            DoEvents();
                                    }
                                    SendStatus(226, "Successfully transferred \"" + fileName + "\"");
                            }
                            else
                            {
                                    SendStatus(503, "Failed to list directory - " + errors[0]);
                            }
                     }
                     else if (command.Equals("MLST"))
                     {
                            string[] values = new string[] { "" };
                            string target = (argCount == 1) ? parts[1] : "";
                            string fileName = ResolvePath(target);
                            string[] errors = new string[] { "" };

                            // MLST sends its listing over the control connection instead of a data
                            // connection, as one reply whose text is sent unchanged.
                            if (ListDirectory(command, fileName, values, errors))
                            {
                                    SendStatus(-1, values[0]);
                            }
                            else
                            {
                                    SendStatus(503, "Failed to list directory - " + errors[0]);
                            }
                     }
                     else if (command.Equals("HELP"))
                     {
                            string helpText = "-The following commands are recognized:" + CrLf +
                                           " ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD" + CrLf +
                                           " DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" + CrLf +
                                           " MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS" + CrLf +
                                           " PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" + CrLf +
                                           " RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU" + CrLf +
                                           " SYST   TYPE   USER" + CrLf +
                                           "214 Have a nice day.";

                            SendReplyLine(214, helpText, false);
                     }
                     else if (command.Equals("ALLO"))
                     {
                            SendReplyLine(202, "OK", false);
                     }
                     else if (command.Equals("ACCT"))
                     {
                            SendReplyLine(202, "OK", false);
                     }
                     else if (command.Equals("NOOP"))
                     {
                            SendReplyLine(200, "OK", false);
                     }
                     else if (command.Equals("PBSZ"))
                     {
                            SendStatus(200, "OK");
                     }
                     else if (command.Equals("PROT"))
                     {
                            // Protection level C gets 534, S and E get 536, and anything else,
                            // including P or no argument, gets 200.
                            if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("C"))
                            {
                                    SendStatus(534, "Protection level C not allowed");
                            }
                            else if (argCount == 1 && (parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S") ||
                                         parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("E")))
                            {
                                    SendStatus(536, "Protection level " + parts[1] + " not supported");
                            }
                            else
                            {
                                    SendStatus(200, "OK");
                            }
                     }
                     else if (command.Equals("QUIT"))
                     {
                            // Any running transfer is closed with code 210 before the goodbye;
                            // this branch does not close the control connection itself.
                            CloseDataConnection(210, "Disconnected by the client");
                            SendStatus(221, "Goodbye");
                     }
                     else
                     {
                            // The default reply is handed to the host's unknown-command event,
                            // which receives the argument as well and can replace responses[0];
                            // the text is sent unchanged, so a replacement must carry its own
                            // reply code.
                            string[] responses = new string[] { "500 Command \"" + command + "\" Unrecognized" };

                            host.FireUnknownCommand(GetClientId(), command, argument, responses);
                            SendStatus(-1, responses[0]);
                     }
              }

              private void OpenDataConnection(bool passive, string address)
              {
                     // Each call builds a new DataConnection and replaces the previous reference;
                     // the connection shares the session's SyncRoot, which StartDownload and
                     // StartUpload later notify.
                     this.dataConnection = new DataConnection(this, SyncRoot);
                     this.dataConnection.SetConfig(host.GetConfig());

                     if (!EncodingHelper.IsNullOrEmpty(LocalHost))
                     {
                             this.dataConnection.SetLocalHost(this.GetLocalHost());
                     }

                     this.dataConnection.SetLocalPort(localDataPort);
                     this.dataConnection.SetCompressed(compressionEnabled);
                     this.dataConnection.SetCompressionLevel(compressionLevel);

                     try
                     {
                            this.dataConnection.SetSslCertStoreType(GetSslCertStoreType());
                            // Auto-start is switched off, so the connection is started later by
                            // Send or StartReceiving in StartDownload and StartUpload.
                            this.dataConnection.SetAutoStart(false);
                            this.dataConnection.SetIdleSeconds(this.GetIdleSeconds());
                            this.dataConnection.SetSslTimeout(this.GetSslTimeout());
                            this.dataConnection.SetSslCertStore(GetSslCertStore());
                            this.dataConnection.SetSslCertStorePassword(GetSslCertStorePassword());
                            this.dataConnection.SetSslCertSubject(GetSslCertSubject());
                            this.dataConnection.SetSslCertEncoded(GetSslCertEncoded());
                            this.dataConnection.SetSslProvider(GetSslProvider());
                            this.dataConnection.SetSslEnabledProtocols(this.GetSslEnabledProtocols());
                            this.dataConnection.SetSmallBufferSize(smallBufferSize);
                            this.dataConnection.SetLargeBufferSize(largeBufferSize);
                            this.dataConnection.SetCipherStrength(GetCipherStrength());
                            this.dataConnection.SetSslCipherSuites(GetSslCipherSuites());
                            this.dataConnection.SetLogger(GetLogger());
                            this.dataConnection.SetUserData(GetUserData());
                            this.dataConnection.SetSslAcceptServerCert(GetSslAcceptServerCert());
                            this.dataConnection.SetCertificate(GetCertificate());
                            this.dataConnection.SetSslRevocationCheck(GetSslRevocationCheck());
                            this.dataConnection.SetProxySettings(GetProxySettings());
                            this.dataConnection.SetCharset(Charset);
                            this.dataConnection.SetSslCertPassword(GetSslCertPassword());
                            this.dataConnection.SetSslCertThumbprint(GetSslCertThumbprint());
                            this.dataConnection.SetSslServerCertStore(GetSslServerCertStore());
                            this.dataConnection.SetSslServerCertSubject(GetSslServerCertSubject());
                            this.dataConnection.SetSslServerCertType(GetSslServerCertType());
                            this.dataConnection.SetRemoteAddress(GetRemoteAddress());
                            this.dataConnection.SetOptions(GetOptions());
                            this.dataConnection.SetSslContext(GetSslContext());
                            this.dataConnection.SetSslCertFile(GetSslCertFile());
                            this.dataConnection.SetPassiveAllowed(this.IsPassiveAllowed());
                            // The data channel uses automatic TLS when the control channel has
                            // started TLS or runs in implicit mode, and no TLS otherwise.
                            this.dataConnection.SetTlsMode((tlsActive || GetTlsMode() == TlsModeImplicit) ? TlsModeAutomatic : TlsModeNone);
                            this.dataConnection.SetReuseAddress(false);
                            this.dataConnection.SetSslCertSource(GetSslCertSource());
                            this.dataConnection.SetLogLevel(GetLogLevel());
                            // Registers this session as the listener, which routes data-connection
                            // log, close-code and info callbacks to OnLog, OnCloseCode, OnInfo and
                            // OnMessage below.
                            this.dataConnection.SetListener(this);
                            this.dataConnection.SetTcpNoDelay(GetTcpNoDelay());
                            this.dataConnection.ConnectTimeout = ConnectTimeout;
                            this.dataConnection.SetKeepAlive(GetKeepAlive());
                            this.dataConnection.SetFirewall(GetFirewall());
                            this.dataConnection.SetSslSessionCache(GetSslSessionCache());
                            this.dataConnection.SetSslSecurityFlags(GetSslSecurityFlags());

                            // When reuse is allowed, the control channel's TLS session id and
                            // state are handed over so the data channel can resume that session;
                            // the require flag decides whether the data connection insists on
                            // reuse.
                            if (this.IsSslReuseAllowed())
                            {
                                   this.dataConnection.SetSslSessionId(GetSslSessionId());
                                   this.dataConnection.SetSslSessionState(GetSslSessionState());
                                   this.dataConnection.Config("SSLRequireReuseSSLSession="
                                                     + (this.IsSslReuseRequired() ? "True" : "False"));
                            }

                            if (!EncodingHelper.IsNullOrEmpty(LocalHost))
                            {
                                    this.dataConnection.SetLocalHost(this.GetLocalHost());
                            }
                     }
                     catch (DriverException ex)
                     {
                            this.OnError(ex.GetCode(), ex.GetErrorText());
                     }

                     if (!passive)
                     {
                            string[] endpoint = EncodingHelper.Split(address, " ", true, false);

                            this.dataConnection.SetLocalPort(20);
                            this.dataConnection.SetRemoteHost(endpoint[0]);
                            this.dataConnection.SetRemotePort((int)EncodingHelper.ParseLong(endpoint[1]));
                     }
                     else
                     {
                            if (host != null)
                            {
                                    // Passive connections take their port range from the host;
                                    // without a host no range is set.
                                    this.dataConnection.SetPassivePortStart(host.GetPassivePortStart());
                                    this.dataConnection.SetPassivePortEnd(host.GetPassivePortEnd());
                            }
                     }

                     this.dataConnection.SetPassive(passive);
              }

              private void WaitForDataConnection()
              {
                     // Waits only in blocking mode. Events are processed until the data connection
                     // reports it is connected; in non-blocking mode the method returns at once.
                     while (this.IsBlocking() && !this.dataConnection.IsConnected())
                     {
                            try
                            {
                                    DoEvents();
                            }
                            catch (DriverException ex)
                            {
                                    // Driver code 293 first gets a 425 reply to the client. Every
                                    // DriverException is rethrown, so the transfer command that
                                    // called this does not go on.
                                    if (ex.GetCode() == 293)
                                    {
                                           SendStatus(425, "Unable to build data connection: TLS session of data connection not resumed.");
                                    }

                                    throw;
                            }
                     }
              }

              private bool CloseDataConnection(int code, string message)
              {
                     try
                     {
                             // Returns true both after closing and when there is no data
                             // connection; only an exception while closing makes it return false.
                             if (this.dataConnection != null)
                             {
                                    // Read before Close, and used as the transfer direction:
                                    // sending means a download (1), otherwise an upload (0).
                                    bool sending = this.dataConnection.IsSending();
                                    this.dataConnection.Close();

                                    if (transferFile != null)
                                    {
                                           // A negative code, as ABOR passes, is replaced by 204
                                           // for a download and 206 for an upload before the
                                           // completion event.
                                           if (code < 0)
                                           {
                                                  code = sending ? 204 : 206;
                                           }

                                           CompleteFileEvent(sending ? 1 : 0, code, message);
                                    }
                             }

                             return true;
                     }
                     catch (System.Exception)
                     {
                             return false;
                     }
              }

              private string FormatPassiveAddress(bool extended)
              {
                     string address = this.dataConnection.GetLocalHost();
                     int port = this.dataConnection.GetLocalPort();

                     // A configured external host replaces the data connection's own address in
                     // the PASV reply.
                     if (host != null && !EncodingHelper.IsNullOrEmpty(host.GetExternalHost()))
                     {
                            address = host.GetExternalHost();
                     }

                     string result;

                     if (extended)
                     {
                            // EPSV replies carry only the port, for example "(|||50000|)"; the
                            // client keeps using the control connection's address.
                            result = "(|||" + port + "|)";
                     }
                     else
                     {
                            TextBuilder builder = new TextBuilder();

                            // The wildcard address cannot be sent to a client, so it is replaced
                            // with the address BufferCopy.GetLocalAddress returns.
                            if (address.Equals("0.0.0.0"))
                            {
                                   address = BufferCopy.GetLocalAddress();
                            }

                            builder.Append("(");

                            // Each dot-separated part of the address becomes one comma-separated
                            // field, which assumes a dotted IPv4 address.
                            string[] octets = EncodingHelper.Tokenize(address, ".");
                            for (int i = 0; i < octets.Length; i++)
                            {
                                   builder.Append(octets[i]);
                                   builder.Append(",");
                            }

                            builder.Append((port >> 8) + ",");
                            builder.Append((port & 0xff) + ")");

                            result = builder.GetText();
                     }

                     return result;
              }

              private string ParseActiveAddress(string argument, bool extended)
              {
                     string[] fields;

                     if (extended)
                     {
                            // EPRT arguments are split on "|". Exactly three fields are expected,
                            // and the second and third become the address and port in the same
                            // "address port" form the PORT branch produces.
                            fields = EncodingHelper.Split(argument, "|", true, false);

                            if (fields.Length == 3)
                            {
                                    argument = fields[1] + " " + fields[2];
                                    return argument;
                            }
                     }
                     else
                     {
                            fields = EncodingHelper.Split(argument, ",", true, false);

                            try
                            {
                                   if (fields.Length == 6)
                                   {
                                          int first = (int)EncodingHelper.ParseLong(fields[0]);
                                          int second = (int)EncodingHelper.ParseLong(fields[1]);
                                          int third = (int)EncodingHelper.ParseLong(fields[2]);
                                          int fourth = (int)EncodingHelper.ParseLong(fields[3]);
                                          int high = (int)EncodingHelper.ParseLong(fields[4]);
                                          int low = (int)EncodingHelper.ParseLong(fields[5]);

                                          argument = first + "." + second + "." + third + "." + fourth + " " + (high * 256 + low);

                                          return argument;
                                   }
                            }
                            catch (System.Exception)
                            {
                            }
                     }

                     // Any other field count, and any number that fails to parse in the PORT form,
                     // ends here with null, which ProcessCommand answers with 451.
                     argument = null;

                     return argument;
              }

              private bool IsControlPeerAddress(string address)
              {
                     string[] endpoint = EncodingHelper.Split(address, " ", true, false);
                     System.Net.IPAddress requested;
                     System.Net.IPAddress peer;

                     // Both the requested address and the control connection's remote address must
                     // parse as IP addresses; if either fails, the address is refused.
                     if (endpoint.Length < 1
                         || !System.Net.IPAddress.TryParse(endpoint[0], out requested)
                         || !System.Net.IPAddress.TryParse(Convert.ToString(GetRemoteAddress(), CultureInfo.InvariantCulture), out peer))
                     {
                            return false;
                     }

                     if (requested.IsIPv4MappedToIPv6)
                     {
                            requested = requested.MapToIPv4();
                     }

                     if (peer.IsIPv4MappedToIPv6)
                     {
                            peer = peer.MapToIPv4();
                     }

                     return requested.Equals(peer);
              }

              private string ResolvePath(string path)
              {
                     // Every client path in this class is combined with the current directory
                     // through PathHelper.Combine; the same helper serves CWD, RMD and MKD
                     // directly.
                     string result = PathHelper.Combine(GetCurrentDirectory(), path);

                     return result;
              }

              private MdnTarget GetLocalFile(string path)
              {
                     MdnTarget result = GetLocalFile(path, false);

                     return result;
              }

              private MdnTarget GetLocalFile(string path, bool skipEvent)
              {
                     string fullPath = ResolvePath(path);

                     // Returns null when the user has no local home directory, so callers that use
                     // the result directly rely on the same home-directory check having passed
                     // first.
                     if (GetHomeDirectory().Length > 0)
                     {
                             // The virtual path is mapped under the home directory relative to the
                             // root directory. Unless skipEvent is set, the host gets a chance to
                             // rewrite the mapped path through the one-element array before the
                             // target is built.
                             string[] localPaths = new string[] { PathHelper.MapToLocal(GetHomeDirectory(), GetRootDirectory(), fullPath) };

                             if (!skipEvent && host != null)
                             {
                                    host.ResolveLocalPath(localPaths);
                             }

                             MdnTarget result = new MdnTarget(localPaths[0]);

                             return result;
                     }

                     return null;
              }

              public void OnLog(DataConnection connection, int code, string message)
              {
                     if (host != null)
                     {
                            // Data-connection errors are sent on as host error events for this
                            // client, with "[DI] " in front of the message.
                            host.FireError(GetClientId(), code, "[DI] " + message);
                     }
              }

              public void OnCloseCode(DataConnection connection, int code)
              {
                        // The data connection's close code is stored on the session through
                        // SetCloseCode.
                        SetCloseCode(code);
              }

              public void OnInfo(DataConnection connection, string message)
              {
                     if (host != null)
                     {
                            host.FireInfo(GetClientId(), "[DI] " + message);
                     }
              }

              public void OnMessage(DataConnection connection, int level, string message, string messageType)
              {
                     // Data-connection trace messages are logged only up to this session's trace
                     // level, with "[DI] " in front and their own message type.
                     if (GetTraceLevel() >= level)
                     {
                             host.Log(GetClientId(), level, "[DI] " + message, messageType);
                     }
              }

              public void NotifyPreTransfer(int direction)
              {
                     if (host != null)
                     {
                            // Pre-transfer and per-block notifications name the file by
                            // transferPath, the virtual path set by the command that started the
                            // transfer.
                            host.FirePreTransfer(GetClientId(), GetTransferPath(), direction);
                     }
              }

              public void NotifyData(int direction, long offset, byte[] data)
              {
                     if (host != null)
                     {
                            host.FireTransfer(GetClientId(), GetTransferPath(), direction, offset, data);
                     }
              }

              public void CompleteFileEvent(int direction, int code, string message)
              {
                     if (host != null)
                     {
                            // The end-transfer event gets the original code and message before the
                            // download or upload event, which receives them in arrays it can
                            // change.
                            host.FireEndTransfer(GetClientId(), GetTransferPath(), direction, code, message);
                     }

                     int[] codes = new int[] { code };
                     string[] messages = new string[] { message };

                     // Direction 1 is a download and direction 0 an upload, matching the value
                     // CloseDataConnection derives from whether the connection was sending.
                     if (direction == 1)
                     {
                            if (host != null)
                            {
                                    // The completion form of the download event (the false flag),
                                    // with the restart offset of the current data connection, or 0
                                    // when there is none.
                                    host.FireDownload(GetClientId(), transferFile, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), false, new string[] { localTransferPath }, codes, messages);
                            }

                            // A non-zero code left after the handler is reported as an error; the
                            // reply below is chosen from the handler's codes[0] and from the
                            // original code.
                            if (codes[0] != 0)
                            {
                                    OnError(codes[0], messages[0]);
                            }

                            // In blocking mode this method sends the final reply that RETR, STOR,
                            // APPE and STOU skipped for a streamed transfer: 226 when codes[0] is
                            // 0, 426 when the original code was 301, 421 when it was 210, and 450
                            // with the message otherwise.
                            if (IsBlocking())
                            {
                                    if (codes[0] == 0)
                                    {
                                           SendStatus(226, "Successfully transferred \"" + transferFile + "\"");
                                    }
                                    else if (code == 301)
                                    {
                                           SendStatus(426, messages[0]);
                                    }
                                    else if (code == 210)
                                    {
                                           SendStatus(421, messages[0]);
                                    }
                                    else
                                    {
                                           SendStatus(450, "Failed to download file \"" + transferFile + "\" - " + messages[0]);
                                    }
                            }
                     }
                     else if (direction == 0)
                     {
                            if (host != null)
                            {
                                    // Upload completion reports whether the last command was APPE
                                    // or STOU, compared without regard to case.
                                    host.FireUpload(GetClientId(), transferFile, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), EncodingHelper.EqualsIgnoreCase(lastCommand, "APPE"), EncodingHelper.EqualsIgnoreCase(lastCommand, "STOU"), false, new string[] { localTransferPath }, codes, messages);
                            }

                            if (codes[0] != 0)
                            {
                                    OnError(codes[0], messages[0]);
                            }

                            if (IsBlocking())
                            {
                                    if (codes[0] == 0)
                                    {
                                           SendStatus(226, "Successfully transferred \"" + transferFile + "\"");
                                    }
                                    else if (code == 301)
                                    {
                                           SendStatus(426, messages[0]);
                                    }
                                    else if (code == 210)
                                    {
                                           SendStatus(421, messages[0]);
                                    }
                                    else
                                    {
                                           SendStatus(450, "Failed to upload file \"" + transferFile + "\" - " + messages[0]);
                                    }
                            }
                     }

                     // Clearing transferFile is what lets ProcessCommand accept commands other
                     // than ABOR again.
                     transferFile = localTransferPath = null;
              }

              public bool Authenticate(string name, string password)
              {
                     // Authentication is left entirely to the host, which also receives this
                     // session, for example to attach the user through SetUser.
                     bool result = host.AuthenticateUser(this, name, password);

                     return result;
              }

              public int StartDownload(string path, string[] errors)
              {
                     int[] codes = new int[1] { 0 };

                     string[] localPaths = new string[] { "" };

                     // With a local home directory the virtual path is first mapped to a local
                     // file path; any exception during mapping is ignored and leaves the local
                     // path empty.
                     if (downloadStream == null && GetHomeDirectory().Length > 0)
                     {
                            try
                            {
                                    MdnTarget file = GetLocalFile(path);

                                    if (file != null)
                                    {
                                           localPaths[0] = file.GetPath();
                                    }
                            }
                            catch (System.Exception)
                            {
                            }
                     }

                     // The stream slot is cleared before the "before" event and tested again after
                     // it, so no stream from an earlier call is reused.
                     downloadStream = null;

                     // The "before" download event (the true flag) gets the local path, restart
                     // offset, and code and error arrays; a non-zero code aborts with result 1 and
                     // closes the data connection.
                     host.FireDownload(GetClientId(), path, dataConnection.GetRestartOffset(), true, localPaths, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            dataConnection.Close();

                            return 1;
                     }

                     // Non-empty fileData wins over both a local file and a supplied stream: the
                     // file is opened only when there is no stream and no file data.
                     bool noFileData = (fileData == null || fileData.Length == 0);

                     if (downloadStream == null && noFileData && !EncodingHelper.IsNullOrEmpty(localPaths[0]))
                     {
                            localTransferPath = localPaths[0];

                            MdnTarget file = new MdnTarget(localPaths[0]);

                            // A local path that is not an existing file fails with code 203 and
                            // "does not exist"; an IOException while opening fails with 203 as
                            // well.
                            if (file.IsFile())
                            {
                                    try
                                    {
                                           FileInputStream input = new FileInputStream(file.GetPath());
                                           downloadStream = input;

                                           // A positive restart offset from REST makes the input
                                           // stream skip that many bytes, so with offset 100 the
                                           // client receives the file from byte 100 on.
                                           if (dataConnection.GetRestartOffset() > 0L)
                                           {
                                                  input.Skip(dataConnection.GetRestartOffset());
                                                  LogInfo("Restart transferring file from " + dataConnection.GetRestartOffset() + ".");
                                           }

                                           LogInfo("Downloaded server file at \"" + path + "\"(" + file.GetPath() + ")");
                                    }
                                    catch (System.IO.IOException ex)
                                    {
                                           codes[0] = 203;
                                           errors[0] = "Failed to create input file stream: " + DriverException.Describe(ex);
                                           dataConnection.Close();

                                           return 1;
                                    }
                            }
                            else
                            {
                                    codes[0] = 203;
                                    errors[0] = "File \"" + path + "\" does not exist.";
                                    dataConnection.Close();

                                    return 1;
                            }
                     }
                     else if (downloadStream != null && noFileData)
                     {
                             LogInfo("Downloaded server file at \"" + path + "\"(InputStream)");
                     }

                     if (!noFileData)
                     {
                             LogInfo("Downloaded server file at \"" + path + "\"(FileData)");
                             // The file data is served through a MemoryStream over the array; the
                             // restart offset is not applied on this path.
                             downloadStream = new MemoryStream(fileData);
                     }

                     // A prepared stream is handed to the data connection and sending starts.
                     // transferFile is set, which holds back further commands until
                     // CompleteFileEvent. The result 2 tells the caller the final reply comes
                     // later.
                     if (downloadStream != null)
                     {
                             dataConnection.SetInputStream(downloadStream);
                             downloadStream = null;

                             transferFile = path;
                             dataConnection.Send(null);

                             // Wakes whatever is waiting on the shared SyncRoot now that a
                             // transfer is under way.
                             BufferCopy.Notify(SyncRoot);

                             return 2;
                     }
                     else
                     {
                             // With nothing to stream, the completion event runs at once; its code
                             // decides between 1 (failure) and 0 (done, the caller replies 226).
                             host.FireDownload(GetClientId(), path, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), false, localPaths, codes, errors);

                             if (codes[0] != 0)
                             {
                                    OnError(codes[0], errors[0]);
                                    dataConnection.Close();

                                    return 1;
                             }
                     }

                     return 0;
              }

              public int StartUpload(string path, bool append,
                                     bool unique,
                                     string[] errors,
                                     string[] uniqueNames)
              {
                     string targetName = path;
                     int[] codes = new int[1] { 0 };

                     // Missing upload permission sets code 209 but does not return. The "before"
                     // event still runs and sees the code, and the check after it reads codes[0]
                     // as the event leaves it.
                     bool allowed = this.user.CanUpload();

                     if (!allowed)
                     {
                            codes[0] = 209;
                            errors[0] = "No permission to upload file \"" + path + "\" for user \"" + this.user.GetName() + "\"";
                     }

                     string[] localPaths = new string[] { "" };

                     if (uploadStream == null && GetHomeDirectory().Length > 0)
                     {
                            try
                            {
                                    MdnTarget file = GetLocalFile(path);

                                    if (file != null)
                                    {
                                           localPaths[0] = file.GetPath();
                                    }
                            }
                            catch (System.Exception)
                            {
                            }
                     }

                     uploadStream = null;

                     // The "before" upload event, with APPE and STOU recognised from the last
                     // command; a non-zero code aborts with result 1 and closes the data
                     // connection.
                     host.FireUpload(GetClientId(), path, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), EncodingHelper.EqualsIgnoreCase(lastCommand, "APPE"), EncodingHelper.EqualsIgnoreCase(lastCommand, "STOU"), true, localPaths, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            dataConnection.Close();

                            return 1;
                     }

                     if (uploadStream == null && !EncodingHelper.IsNullOrEmpty(localPaths[0]))
                     {
                            localTransferPath = localPaths[0];

                            MdnTarget file = new MdnTarget(localPaths[0]);

                            // An existing local file is either given a unique name (STOU) or, for
                            // STOR and APPE alike, refused with 205 unless the host allows
                            // overwrite.
                            if (file.IsFile())
                            {
                                    if (unique)
                                    {
                                           try
                                           {
                                                  string localPath = file.GetPath();

                                                  string[] extensions = new string[1];
                                                  string[] suffixes = new string[1];

                                                  // The helper returns a new target and the extension
                                                  // and suffix it used. If it reports extension ".txt"
                                                  // and suffix "_1", "/in/report.txt" becomes
                                                  // "/in/report_1.txt". The virtual name is adjusted
                                                  // only when it ends with that extension, and it is
                                                  // then reported as the unique name and as the
                                                  // transfer name.
                                                  file = PathHelper.GetUniqueFile(localPath, extensions, suffixes);

                                                  if (path.EndsWith(extensions[0], System.StringComparison.Ordinal))
                                                  {
                                                         path = EncodingHelper.Substring(path, 0, path.Length - extensions[0].Length) + suffixes[0] + extensions[0];
                                                  }

                                                  if (uniqueNames != null)
                                                  {
                                                          uniqueNames[0] = path;
                                                  }

                                                  targetName = path;
                                           }
                                           catch (System.IO.IOException ex)
                                           {
                                                  codes[0] = 206;
                                                  errors[0] = "Failed to get unique file name: " + DriverException.Describe(ex);
                                                  dataConnection.Close();

                                                  return 1;
                                           }
                                    }
                                     else
                                     {
                                             if (!host.IsOverwriteAllowed())
                                             {
                                                    codes[0] = 205;
                                                    errors[0] = "The file \"" + path + "\" already exists and Overwrite is false.";
                                                    dataConnection.Close();

                                                    return 1;
                                             }
                                     }
                            }

                            try
                            {
                                    string localPath = file.GetPath();

                                    // With a restart offset the local file is opened for appending
                                    // and positioned at the offset; otherwise a buffered writer is
                                    // opened that either appends or writes from the start,
                                    // depending on the append flag.
                                    if (dataConnection.GetRestartOffset() > 0L)
                                    {
                                            AppendingFileStream output = new AppendingFileStream(localPath, true);
                                            uploadStream = output;
                                            output.SetPosition(dataConnection.GetRestartOffset());
                                            LogInfo("Restart transferring file from " + dataConnection.GetRestartOffset() + ".");
                                    }
                                    else
                                    {
                                            uploadStream = new BufferedStream(new MdnSenderStream(localPath, append));
                                    }

                                    LogInfo("Uploaded client file to server at \"" + targetName + "\"(" + localPath + ")");
                            }
                            catch (System.IO.IOException ex)
                            {
                                    codes[0] = 203;
                                    errors[0] = "Failed to create output file stream: " + DriverException.Describe(ex);
                                    dataConnection.Close();

                                    return 1;
                            }
                     }
                     else if (uploadStream != null)
                     {
                             LogInfo("Uploaded client file to server at \"" + targetName + "\"(OutputStream)");
                     }

                     // With no local path and no supplied stream, data is received into a
                     // ClientInputStream for this session instead of a file.
                     if (uploadStream == null)
                     {
                             LogInfo("Uploaded client file to server at \"" + targetName + "\"(FileData)");
                             uploadStream = new ClientInputStream(this, append);
                     }

                     // Receiving starts on the data connection and transferFile is set under the
                     // possibly unique name; the result 2 leaves the final reply to
                     // CompleteFileEvent.
                     if (uploadStream != null)
                     {
                             dataConnection.SetOutputStream(uploadStream);
                             uploadStream = null;

                             transferFile = targetName;
                             dataConnection.StartReceiving();

                             BufferCopy.Notify(SyncRoot);

                             return 2;
                     }
                     else
                     {
                             codes[0] = 206;
                             errors[0] = "The home directory is empty and an output stream is not specified.";
                             dataConnection.Close();

                             return 1;
                     }
              }

              public bool DeleteFile(string path, string[] errors)
              {
                     int[] codes = new int[1] { 0 };

                     // Same permission pattern as StartUpload: 209 is set, and only the check
                     // after the "before" event decides.
                     bool allowed = this.user.CanDelete();

                     if (!allowed)
                     {
                            codes[0] = 209;
                            errors[0] = "No permission to delete file \"" + path + "\" for user \"" + this.user.GetName() + "\"";
                     }

                     host.FireDeleteFile(GetClientId(), path, true, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     // The local delete runs only with a home directory. Failures there (207, file
                     // missing or not deletable) do not return at once; they go into the "after"
                     // event, whose remaining code decides the result.
                     if (GetHomeDirectory().Length > 0)
                     {
                            MdnTarget file = GetLocalFile(path);

                            if (file.IsFile())
                            {
                                    if (!file.Delete())
                                    {
                                           codes[0] = 207;
                                           errors[0] = "The file \"" + path + "\" cannot be deleted.";
                                    }
                                    else
                                    {
                                           LogInfo("Deleted file \"" + path + "\" successfully");
                                    }
                            }
                            else
                            {
                                    codes[0] = 207;
                                    errors[0] = "The file \"" + path + "\" does not exist.";
                            }
                     }

                     host.FireDeleteFile(GetClientId(), path, false, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     return true;
              }

              public bool RenameFile(string from, string to, string[] errors)
              {
                     int[] codes = new int[1] { 0 };

                     // Same permission-then-event pattern as DeleteFile, with both virtual paths
                     // passed to the rename events.
                     bool allowed = this.user.CanRename();

                     if (!allowed)
                     {
                            codes[0] = 209;
                            errors[0] = "No permission to rename \"" + from + "\" to \"" + to + "\" for user \"" + this.user.GetName() + "\"";
                     }

                     host.FireRename(GetClientId(), from, to, true, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     if (GetHomeDirectory().Length > 0)
                     {
                            MdnTarget source = GetLocalFile(from);
                            // When the source is a directory the target is mapped without the
                            // host's path-rewrite event (skipEvent true); a file target goes
                            // through it.
                            MdnTarget target = GetLocalFile(to, source.IsDirectory());

                            // A failed local rename sets 208 and, like the other local failures,
                            // is only reported if the "after" event leaves the code non-zero.
                            if (!source.RenameTo(target))
                            {
                                    codes[0] = 208;
                                    errors[0] = "Failed to rename file \"" + from + "\" to \"" + to + "\"";
                            }
                            else
                            {
                                    try
                                    {
                                            LogInfo("Renamed file \"" + from + "\" to \"" + to + "\" successfully");
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                            }
                     }

                     host.FireRename(GetClientId(), from, to, false, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     return true;
              }

              public bool GetFileInfo(string path, string command, string[] values, string[] errors)
              {
                     int[] codes = new int[1] { 0 };

                     // One method serves SIZE and MDTM; the command name selects which pair of
                     // host events runs.
                     if (command.Equals("SIZE"))
                     {
                            host.FireFileSize(GetClientId(), path, true, values, codes, errors);
                     }
                     else if (command.Equals("MDTM"))
                     {
                            host.FireModifiedTime(GetClientId(), path, true, values, codes, errors);
                     }

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     // A value supplied by the "before" event is returned at once, without looking
                     // at the local file and without the "after" event.
                     if (values[0].Length > 0)
                     {
                            return true;
                     }

                     if (GetHomeDirectory().Length > 0)
                     {
                            MdnTarget file = GetLocalFile(path);

                            // A missing local file sets 303; an existing one gives its length for
                            // SIZE or its formatted modification time for MDTM in values[0].
                            if (!file.Exists())
                            {
                                    codes[0] = 303;
                                    errors[0] = "The file \"" + path + "\" does not exist.";
                            }
                            else
                            {
                                    if (command.Equals("SIZE"))
                                    {
                                            values[0] = file.GetLength().ToString();
                                    }
                                    else if (command.Equals("MDTM"))
                                    {
                                            ItemInfo info = new ItemInfo(file.GetLastModified());
                                            values[0] = info.Format("");
                                    }
                            }
                     }

                     // The "after" event sees the local result and may keep, replace or clear the
                     // code; with no home directory and no value supplied, the method returns true
                     // with an empty value.
                     if (command.Equals("SIZE"))
                     {
                            host.FireFileSize(GetClientId(), path, false, values, codes, errors);
                     }
                     else if (command.Equals("MDTM"))
                     {
                            host.FireModifiedTime(GetClientId(), path, false, values, codes, errors);
                     }

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     return true;
              }

              public bool ListDirectory(string command, string path, string[] values, string[] errors)
              {
                     LogInfo("List directory \"" + path + "\"");

                     // Listing format from the host, or -1 without a host; it is passed to both
                     // the host-entry formatter and the local directory lister.
                     int listFormat = host == null ? -1 : host.GetDirectoryListFormat();
                     int[] codes = new int[1] { 0 };

                     string[] localPaths = new string[] { "" };

                     if (GetHomeDirectory().Length > 0)
                     {
                            localPaths[0] = PathHelper.MapToLocal(GetHomeDirectory(), GetRootDirectory(), path);
                     }

                     // Entries the host adds to listEntries during the event are formatted with
                     // the list format into values[0], replacing any text the event put there.
                     listEntries = new ICertificateRecord();

                     host.FireDirectoryList(GetClientId(), path, command, true, localPaths, values, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            listEntries = null;
                            return false;
                     }

                     if (listEntries.Count > 0)
                     {
                            values[0] = PathHelper.FormatListing(command, path, CrLf, this.user, listEntries, listFormat, this);
                            listEntries = null;
                     }

                     // A listing produced by the "before" event ends the method; the local
                     // directory is listed only when no text came back.
                     if (values[0].Length > 0)
                     {
                             return true;
                     }

                     if (!EncodingHelper.IsNullOrEmpty(localPaths[0]))
                     {
                            // The local lister writes its text into values[0] and can set codes
                            // and errors; those are passed on to the "after" event, which decides
                            // the result.
                            PathHelper.ListLocalDirectory(localPaths[0], path, command, CrLf, values, this.user, listFormat, codes, errors);
                     }

                     // A fresh collection for the "after" event, so entries it adds replace the
                     // local listing text in the same way as before.
                     listEntries = new ICertificateRecord();

                     host.FireDirectoryList(GetClientId(), path, command, false, localPaths, values, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            listEntries = null;
                            return false;
                     }

                     if (listEntries.Count > 0)
                     {
                            values[0] = PathHelper.FormatListing(command, path, CrLf, this.user, listEntries, listFormat, this);
                            listEntries = null;
                     }

                     return true;
              }

              public bool ChangeDirectory(string current, string path, string[] errors)
              {
                     int[] codes = new int[1] { 0 };

                     // The "before" event can refuse the change with a non-zero code, reported
                     // through OnError.
                     host.FireChangeDirectory(GetClientId(), current, path, true, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     if (GetHomeDirectory().Length > 0)
                     {
                            // With a home directory the target must exist locally; otherwise the
                            // method returns false with 203 in errors[0], without OnError and
                            // without the "after" event.
                            if (!PathHelper.DirectoryExists(GetHomeDirectory(), GetRootDirectory(), path))
                            {
                                    codes[0] = 203;
                                    errors[0] = "Directory \"" + path + "\" does not exist.";

                                    return false;
                            }
                     }

                     // The new directory is set before the "after" event runs, and that event
                     // receives both the old and the new path.
                     SetCurrentDirectory(path);

                     host.FireChangeDirectory(GetClientId(), current, path, false, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     return true;
              }

              public bool RemoveDirectory(string path, string[] errors)
              {
                     LogInfo("Remove directory \"" + path + "\"");

                     int[] codes = new int[1] { 0 };

                     // Same permission-then-event pattern as the file operations; the local
                     // removal uses the mapped local path, and its error messages name that local
                     // path.
                     bool allowed = this.user.CanRemoveDirectory();

                     if (!allowed)
                     {
                            codes[0] = 209;
                            errors[0] = "No permission to remove directory \"" + path + "\" for user \"" + this.user.GetName() + "\"";
                     }

                     host.FireRemoveDirectory(GetClientId(), path, true, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     if (GetHomeDirectory().Length > 0)
                     {
                            string localPath = PathHelper.MapToLocal(GetHomeDirectory(), GetRootDirectory(), path);
                            MdnTarget directory = new MdnTarget(localPath);

                            // A target that is not a directory, or one whose delete fails, sets
                            // 207 for the "after" event to judge.
                            if (directory.IsDirectory())
                            {
                                    if (!directory.Delete())
                                    {
                                           codes[0] = 207;
                                           errors[0] = "The directory \"" + localPath + "\" cannot be deleted.";
                                    }
                            }
                            else
                            {
                                    codes[0] = 207;
                                    errors[0] = "The directory \"" + localPath + "\" does not exist.";
                            }
                     }

                     host.FireRemoveDirectory(GetClientId(), path, false, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     return true;
              }

              public bool CreateDirectory(string path, string[] errors)
              {
                     LogInfo("Create directory \"" + path + "\"");

                     int[] codes = new int[1] { 0 };

                     // Same permission-then-event pattern; the flag variable is reused below to
                     // hold the result of creating the directories.
                     bool allowed = this.user.CanCreateDirectory();

                     if (!allowed)
                     {
                            codes[0] = 209;
                            errors[0] = "No permission to create directory \"" + path + "\" for user \"" + this.user.GetName() + "\"";
                     }

                     host.FireMakeDirectory(GetClientId(), path, true, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     if (GetHomeDirectory().Length > 0)
                     {
                            string localPath = PathHelper.MapToLocal(GetHomeDirectory(), GetRootDirectory(), path);
                            MdnTarget directory = new MdnTarget(localPath);

                            // An existing directory is not an error: creation is attempted only
                            // when the local target is not yet a directory, and a failure sets
                            // 208.
                            if (!directory.IsDirectory())
                            {
                                    allowed = directory.MakeDirectories();

                                    if (!allowed)
                                    {
                                           codes[0] = 208;
                                           errors[0] = "Failed to create directory \"" + localPath + "\".";
                                    }
                            }
                     }

                     host.FireMakeDirectory(GetClientId(), path, false, codes, errors);

                     if (codes[0] != 0)
                     {
                            OnError(codes[0], errors[0]);
                            return false;
                     }

                     return true;
              }

              public bool SetModifiedTime(string path, string time, string[] errors)
              {
                     // Only the local file system is changed, with no host events. Without a home
                     // directory the call does nothing and reports success.
                     if (GetHomeDirectory().Length > 0)
                     {
                            string localPath = PathHelper.MapToLocal(GetHomeDirectory(), GetRootDirectory(), path);

                            if (!PathHelper.SetModifiedTime(localPath, time, errors))
                            {
                                    return false;
                            }
                     }

                     return true;
              }

              public void LogInfo(string message)
              {
                     // Informational messages are logged only at trace level 1 or higher and only
                     // when there is a host.
                     if (host != null && GetTraceLevel() >= 1)
                     {
                             host.Log(GetClientId(), 1, message, "Info");
                     }
              }

              public override void OnError(int code, string message)
              {
                     // Error codes from every operation end up here as host error events for this
                     // client.
                     host.FireError(GetClientId(), code, message);
              }

              internal override void UpdateTlsMode()
              {
                     // Implicit TLS applies when the mode is implicit, or when it is automatic and
                     // the host listens on a port other than 21. In automatic mode a host on port
                     // 21 therefore gets no TLS until AUTH, while one on port 2121 starts in
                     // implicit TLS.
                     CurrentTlsMode = (GetTlsMode() == TlsModeImplicit || (GetTlsMode() == TlsModeAutomatic && host.GetLocalPort() != 21))
                               ? TlsModeImplicit : TlsModeNone;
              }
       }
}
