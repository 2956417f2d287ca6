/*
 * Runs the control side of one FTP session. Each received line is split into a verb and an
 * argument, passed through a transfer gate and a login gate, and dispatched by a long if/else
 * chain that answers with numeric replies through n and O. Most file commands follow one shape: an
 * account permission check, an owner call with true, local work under the account's home when n()
 * is non-empty, then the same owner call with false, with a shared codes array carrying any error
 * through every step. RETR, STOR, APPE, STOU and the listing verbs use a data-channel object that
 * OpenDataChannel builds on PASV, EPSV, PORT or EPRT. A handed-off transfer sets transferFile,
 * which blocks every verb but ABOR until g reports the end and clears it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace fpp240k
{
	/// <summary>
	/// Passes itself to each data-channel object it builds, both in the Oep constructor and through
	/// YA. The methods R, m, p and li take an Oep as their first argument and forward to the owner
	/// or the base class.
	/// </summary>
	internal sealed class OeJ : OLH
	{
		/// <summary>
		/// Line terminator that O appends to every reply. It also separates the lines of the FEAT
		/// and HELP replies and is handed to OeX.U and OeX.f for listings. It is public and
		/// writable, so changing it changes all of these.
		/// </summary>
		public string F = "\r\n";
		/// <summary>
		/// Replaced by a new object on every PASV, EPSV, PORT or EPRT and null until the first of
		/// them. RETR, STOR, APPE, STOU, REST and the listing verbs all work through it, so one of
		/// those four verbs must come first.
		/// </summary>
		private Oep dataChannel = null;
		/// <summary>
		/// Set by E(Oei) and null until then. n(), E() and the permission checks in I, W, T and q
		/// read it.
		/// </summary>
		private Oei user = null;
		private Oer server = null;
		/// <summary>
		/// Held between USER and PASS. A USER without an argument stores "anonymous".
		/// </summary>
		private string userName = "";
		private int localPort = 0;
		/// <summary>
		/// Copied into each data channel when OpenDataChannel builds it, so MODE Z and OPTS MODE Z
		/// LEVEL only affect channels built after those commands.
		/// </summary>
		private bool compression = false;
		private int compressionLevel = 7;
		/// <summary>
		/// Set when AUTH is accepted and never reset here. While it is set, USER and PASS are
		/// allowed when az() returns 4, and new data channels get nr(0).
		/// </summary>
		private bool tlsStarted = false;
		/// <summary>
		/// Set only by a successful PASS and never cleared, so a later failed PASS leaves the
		/// session logged in.
		/// </summary>
		private bool loggedIn = false;
		private string connectionId = "";
		/// <summary>
		/// Virtual path shown to the client. E(Oei) resets it, and CWD and CDUP change it through
		/// J. Every relative path is resolved against it by OeX.d.
		/// </summary>
		private string currentDirectory = "/";
		/// <summary>
		/// Last path named by RETR, STOR, APPE, STOU, MFMT, DELE or RNFR. RNTO renames from it, and
		/// X, V and g report it to the owner through g().
		/// </summary>
		private string currentFile = "";
		private string tag = "";
		private int tagValue = 0;
		/// <summary>
		/// Read by Zs and written by aM. T sets it to 5, and OpenDataChannel copies it into each
		/// new channel.
		/// </summary>
		private int stateValue = 0;
		private bool enabled = true;
		private string lastCommand = "";
		/// <summary>
		/// 1 after TYPE A and 2 after TYPE I. It starts at 2.
		/// </summary>
		private int transferType = 2;
		private string transferFile = null;
		/// <summary>
		/// Local file behind the running transfer. g passes it back to the owner in the call made
		/// after the transfer, then clears it.
		/// </summary>
		private string transferLocalPath = null;
		/// <summary>
		/// Returned by u() and copied to new channels through YX.
		/// </summary>
		private bool dataOption = true;
		/// <summary>
		/// When true, OpenDataChannel copies the three TLS settings (nE, m and the session-reuse
		/// text option) into the channel.
		/// </summary>
		private bool copySslOptions = true;
		private bool requireSslSessionReuse = false;
		/// <summary>
		/// Passed to new channels as ai (bufferSize) and aZ (blockSize). The setters m(int) and
		/// p(int) change them for channels built later.
		/// </summary>
		private int bufferSize = 1048576;
		private int blockSize = 262144;
		/// <summary>
		/// Updated by every reply and every received line. K() also updates it while an open data
		/// channel's g() is false.
		/// </summary>
		private long lastActivity = 0L;
		/// <summary>
		/// Streams staged by E and I. Each is set back to null once the data channel has taken it.
		/// </summary>
		private OKH downloadStream = null;
		private OKH uploadStream = null;
		/// <summary>
		/// Set to a fresh HZA right before each owner F call in vj. If it has entries afterwards,
		/// OeX.U formats them into the listing text and the field returns to null.
		/// </summary>
		private HZA listItems = null;
		/// <summary>
		/// Bytes served by RETR in place of a local file whenever they are non-null and non-empty.
		/// C(byte[]) replaces them.
		/// </summary>
		private byte[] fileData = Hpp.j;
		/// <summary>
		/// IP of the control-connection peer. IsPeerAddress compares PORT and EPRT targets with it,
		/// and while it is null every target is refused.
		/// </summary>
		private System.Net.IPAddress peerAddress = null;
		/// <summary>
		/// Clone builds its copies with this constructor. The base receives nulls here, and server,
		/// user and peerAddress stay null.
		/// </summary>
		public OeJ() : base(null, null, null, null)
		{
		}
		/// <summary>
		/// Keeps the owner for the many server calls below. The remote IP is recorded when the
		/// socket's RemoteEndPoint is an IPEndPoint. Any exception while reading it leaves
		/// peerAddress null, so every later PORT and EPRT is refused with 500.
		/// </summary>
		public OeJ(Oer owner, Socket socket, object state, string name) : base(owner, socket, state, name)
		{
			server = owner;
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
		public string V()
		{
			string value = connectionId;
			return value;
		}
		/// <summary>
		/// Returns an empty string without an account. An empty result turns off all local file
		/// work in this class, because every local step checks n().Length &gt; 0 first.
		/// </summary>
		public string n()
		{
			string value = user == null ? "" : user.R();
			return value;
		}
		/// <summary>
		/// Home prefix for virtual paths. It is user.p(), or "/" when there is no account or
		/// DuL.bI(user.p()) is true. E(Oei) starts the session here, CDUP never moves above it, and
		/// OeX.O combines it with n() and a virtual path.
		/// </summary>
		public string E()
		{
			string value = user == null || DuL.bI(user.p()) ? "/" : user.p();
			return value;
		}
		public string W()
		{
			string value = currentDirectory;
			return value;
		}
		public string g()
		{
			string value = currentFile;
			return value;
		}
		public string y()
		{
			string value = tag;
			return value;
		}
		public int O()
		{
			int value = tagValue;
			return value;
		}
		public override int Zs()
		{
			int value = stateValue;
			return value;
		}
		public bool f()
		{
			bool value = tlsStarted;
			return value;
		}
		public bool u()
		{
			bool value = dataOption;
			return value;
		}
		public bool S()
		{
			bool value = copySslOptions;
			return value;
		}
		public bool p()
		{
			bool value = requireSslSessionReuse;
			return value;
		}
		public byte[] I()
		{
			byte[] value = fileData;
			return value;
		}
		/// <summary>
		/// Log verbosity taken from the owner, or 0 without one. Sent and received lines are traced
		/// at 2 or more, Yn messages at 1 or more, and li messages at the level the caller passes.
		/// </summary>
		public override int Zj()
		{
			int value = server == null ? 0 : server.Zj();
			return value;
		}
		public void n(string value)
		{
			connectionId = value;
		}
		public void B(string value)
		{
			currentDirectory = value;
		}
		public void L(string value)
		{
			tag = value;
		}
		public void K(int value)
		{
			tagValue = value;
		}
		public override void aM(int value)
		{
			stateValue = value;
		}
		public void g(bool value)
		{
			requireSslSessionReuse = value;
		}
		/// <summary>
		/// Affects only data channels built after this call, since OpenDataChannel is where the
		/// value is read.
		/// </summary>
		public void m(int value)
		{
			bufferSize = value;
		}
		public void p(int value)
		{
			blockSize = value;
		}
		/// <summary>
		/// Sets the bytes that RETR serves. A null or empty array sends RETR back to the local file
		/// or the owner.
		/// </summary>
		public void C(byte[] value)
		{
			fileData = value;
		}
		/// <summary>
		/// Copies only the identity, path, tag, state and option fields onto a new OeJ. user,
		/// server, dataChannel, the login and TLS flags, compression and the buffer sizes keep
		/// their field defaults in the copy.
		/// </summary>
		public override object Clone()
		{
			OeJ copy = new OeJ();
			copy.connectionId = connectionId;
			copy.currentDirectory = currentDirectory;
			copy.currentFile = currentFile;
			copy.tag = tag;
			copy.tagValue = tagValue;
			copy.stateValue = stateValue;
			copy.enabled = enabled;
			copy.lastCommand = lastCommand;
			copy.transferType = transferType;
			copy.dataOption = dataOption;
			copy.copySslOptions = copySslOptions;
			object result = copy;
			return result;
		}
		/// <summary>
		/// Installs the account and resets the session to its home: currentDirectory becomes E()
		/// and currentFile is cleared.
		/// </summary>
		public void E(Oei account)
		{
			user = account;
			currentDirectory = E();
			currentFile = "";
			string startDirectory;
			bool skip = account == null;
			if (!skip)
			{
				startDirectory = account.m();
				// The account's start directory is used only when it is strictly longer than the
				// home prefix and begins with it, compared ordinally. With home "/pub", a start of
				// "/pub/in" gives "/pub/in", while "/pub" or "/other" leaves "/pub".
				skip = DuL.bI(startDirectory) || startDirectory.Length <= currentDirectory.Length || !startDirectory.StartsWith(currentDirectory, StringComparison.Ordinal);
				if (!skip)
				{
					currentDirectory = startDirectory;
				}
			}
		}
		public Oei J()
		{
			Oei value = user;
			return value;
		}
		/// <summary>
		/// Treats an open data channel as activity. While dataChannel exists and its g() is false,
		/// every call moves the timestamp to Dui.n(), so a long transfer keeps the value current
		/// even with no control traffic.
		/// </summary>
		public long K()
		{
			long value;
			bool skip = dataChannel == null || dataChannel.g();
			if (!skip)
			{
				lastActivity = Dui.n();
			}
			value = lastActivity;
			return value;
		}
		/// <summary>
		/// Server-side disconnect. With a transfer running, code 210 goes through CloseDataChannel
		/// to g, which answers with 421 and this text while Za() holds. Without a transfer, 421 is
		/// sent here directly. In both cases stateValue becomes 5 before ab(false).
		/// </summary>
		public void T()
		{
			bool skip = transferFile == null || dataChannel == null;
			if (!skip)
			{
				CloseDataChannel(210, "Disconnected by the server.");
			}
			else
			{
				n(421, "Disconnected by the server.");
			}
			aM(5);
			ab(false);
		}
		public override void NN(byte[] data, bool last)
		{
			// Each block of received bytes is converted by DuL.Ef and treated as a single command
			// line by W.
			W(DuL.Ef(data));
		}
		/// <summary>
		/// Sends a reply with a space after the code: n(250, "Done") writes "250 Done" plus F. A
		/// code of 0 or less sends the text alone. MLST and the unrecognized-verb path use that
		/// form because their text already holds the code.
		/// </summary>
		public void n(int code, string message)
		{
			O(code, message, true);
		}
		/// <summary>
		/// With separator false the code is joined straight to the text. That is how multi-line
		/// replies are made: O(211, "-Extensions supported:...", false) begins "211-Extensions
		/// supported:", and the text itself ends with the closing "211 END" line.
		/// </summary>
		public void O(int code, string message, bool separator)
		{
			lastActivity = Dui.n();
			bool skip = code <= 0;
			if (!skip)
			{
				message = string.Concat(code, (separator ? " " : ""), message);
			}
			// F is added here, so callers pass text without a final line terminator.
			Bn(DuL.ET(message + F));
			// server.O gets every reply with 1. At log level 2 or more, the reply is also traced
			// through server.V with a "Send " prefix and the PITrail tag.
			server.O(V(), 1, message);
			skip = Zj() < 2;
			if (!skip)
			{
				server.V(V(), 2, "Send " + message, "PITrail");
			}
		}
		public void W(string line)
		{
			lastActivity = Dui.n();
			// Only a trailing CRLF is removed. A line ending in a bare LF keeps it, and the LF
			// becomes part of the verb or argument.
			bool skip = !line.EndsWith("\r\n", StringComparison.Ordinal);
			if (!skip)
			{
				line = DuL.Jm(line, 0, line.Length - 2);
			}
			// The line is split at the first space only. "STOR my file.txt" gives the verb "STOR"
			// and the argument "my file.txt". A line without a space, or one that starts with a
			// space, is taken whole as the verb, so argCount is always 0 or 1.
			int spaceIndex = line.IndexOf(" ", StringComparison.Ordinal);
			string[] parts;
			if (spaceIndex <= 0)
			{
				parts = new string[]
				{
line
				};
			}
			else
			{
				parts = new string[]
				{
DuL.Jm(line, 0, spaceIndex),
DuL.Ae(line, spaceIndex + 1)
				};
			}
			int argCount = parts.Length - 1;
			string command = parts[0];
			string argument = argCount > 0 ? parts[1] : "";
			string logLine = line;
			// Written before any gate, so a line refused with 503 or 530 still becomes
			// lastCommand.
			lastCommand = command;
			// PASS is logged as "PASS *****" in both the owner log and the trace, so the password
			// never reaches either.
			skip = !command.Equals("PASS");
			if (!skip)
			{
				logLine = command + " *****";
			}
			server.O(V(), 0, logLine);
			skip = Zj() < 2;
			if (!skip)
			{
				server.V(V(), 2, "Recv " + logLine, "PITrail");
			}
			// While a handed-off transfer is pending, every verb except ABOR gets 503 and nothing
			// else runs.
			skip = transferFile == null || command.Equals("ABOR");
			if (!skip)
			{
				n(503, "Bad sequence of commands.");
			}
			else
			{
				// Before a successful PASS only these twelve verbs get through; all others get
				// 530. Verbs are compared case-sensitively, so a lower-case verb gets 530 before
				// login and reaches the unrecognized-verb path after it.
				skip = loggedIn || (command.Equals("AUTH") || command.Equals("CLNT") || command.Equals("FEAT") || command.Equals("HELP") || command.Equals("NOOP") || command.Equals("OPTS") || command.Equals("PASS") || command.Equals("PBSZ") || command.Equals("PROT") || command.Equals("QUIT") || command.Equals("SYST") || command.Equals("USER"));
				if (!skip)
				{
					n(530, "Please log in with USER and PASS first.");
				}
				else
				{
					skip = !command.Equals("ABOR");
					if (!skip)
					{
						// With a transfer running, CloseDataChannel passes -1, which becomes 204
						// or 206. g then sends its 450 failure reply for the transfer while
						// codes[0] stays non-zero, and 226 follows here. If CloseDataChannel
						// catches an exception it returns false, and ABOR gets no reply.
						skip = !CloseDataChannel(-1, "Connection closed; transfer aborted.");
						if (!skip)
						{
							n(226, "ABOR command successful");
						}
					}
					else
					{
						skip = !command.Equals("AUTH");
						if (!skip)
						{
							// AUTH is refused with 421 when az() returns 1 or 3. For any other
							// value, 234 is written first, tlsStarted is set, and nF is then
							// called with a timeout.
							skip = !(az() == 1);
							if (!skip)
							{
								n(421, "The TLS mode is implicit. Please change it to automatic or explicit.");
							}
							else
							{
								skip = !(az() == 3);
								if (!skip)
								{
									n(421, "TLS is disabled.");
								}
								else
								{
									n(234, "Starting TLS...");
									tlsStarted = true;
									// The timeout is X from the Hpv base when dsw is positive, and
									// 20 otherwise. A positive ZN() overrides both: with dsw 0 and
									// ZN() 0, nF gets 20; with ZN() 45, it gets 45.
									int timeout = dsw > 0L ? ((Hpv)this).X : 20;
									skip = this.ZN() <= 0;
									if (!skip)
									{
										timeout = this.ZN();
									}
									nF(timeout);
								}
							}
						}
						else
						{
							skip = !command.Equals("CLNT");
							if (!skip)
							{
								skip = !(argCount == 0);
								if (!skip)
								{
									n(501, "Syntax error in parameters or arguments");
								}
								else
								{
									n(200, "Don't care");
								}
							}
							else
							{
								skip = !command.Equals("OPTS");
								if (!skip)
								{
									skip = !(argCount == 0);
									if (!skip)
									{
										n(501, "Syntax error in parameters or arguments");
									}
									else
									{
										// The OPTS argument is run through DuL.O with a space, and
										// the length of the result picks the form. Two items UTF8
										// ON or UTF-8 ON get 202, and four items MODE Z LEVEL n
										// set the compression level. Anything else gets 502.
										parts = DuL.O(parts[1], " ", true, false);
										argCount = parts.Length;
										skip = argCount != 2 || !parts[0].Equals("UTF8") && !parts[0].Equals("UTF-8") || !parts[1].Equals("ON");
										if (!skip)
										{
											n(202, "UTF8 mode is always enabled. No need to send this command.");
										}
										else
										{
											skip = argCount != 4 || !parts[0].Equals("MODE") || !parts[1].Equals("Z") || !parts[2].Equals("LEVEL");
											if (!skip)
											{
												try
												{
													// DuL.ED parses the level, which is cast to int. A
													// parse exception gives 501 and quotes the item. The
													// new level only reaches data channels built after
													// this command.
													compressionLevel = (int)DuL.ED(parts[3]);
													n(200, string.Concat("Set MODE 'Z' LEVEL '", compressionLevel, "' successfully."));
												}
												catch (Exception)
												{
													n(501, "Syntax error in parameters or arguments \"" + parts[3] + "\"");
												}
											}
											else
											{
												n(502, "Command not implemented");
											}
										}
									}
								}
								else
								{
									skip = !command.Equals("USER");
									if (!skip)
									{
										// When az() returns 4 and AUTH has not run, USER is
										// refused with 503. PASS below follows the same rule.
										skip = tlsStarted || !(az() == 4);
										if (!skip)
										{
											n(503, "Use AUTH first");
										}
										else
										{
											userName = argCount > 0 ? parts[1] : "anonymous";
											n(331, "Password required for " + userName);
										}
									}
									else
									{
										skip = !command.Equals("PASS");
										if (!skip)
										{
											skip = tlsStarted || !(az() == 4);
											if (!skip)
											{
												n(503, "Login with USER first");
											}
											else
											{
												string password = argCount > 0 ? parts[1] : "";
												// C sends the name held from USER and this password
												// to the owner's J. A PASS without an earlier USER
												// checks the name left from before, which starts as
												// an empty string.
												skip = !C(userName, password);
												if (!skip)
												{
													n(230, "Logged on");
													loggedIn = true;
												}
												else
												{
													n(530, "Login or password incorrect!");
												}
											}
										}
										else
										{
											skip = !command.Equals("PASV");
											if (!skip)
											{
												// The passive channel is built before the reply, so
												// GetPassiveAddress can read the host and port that
												// this channel reports.
												OpenDataChannel(true, (string)null);
												n(227, "Entering Passive Mode " + GetPassiveAddress(false));
											}
											else
											{
												skip = !command.Equals("EPSV");
												if (!skip)
												{
													OpenDataChannel(true, (string)null);
													// Same as PASV, but the 229 reply uses the extended
													// "(|||port|)" form.
													n(229, "Entering extended Passive Mode " + GetPassiveAddress(true));
												}
												else
												{
													skip = !command.Equals("PORT");
													if (!skip)
													{
														// Active mode is refused with 421 when there is no
														// owner or server.g() is true. The argument is then
														// required (501). ParseAddress must succeed (451),
														// and the target IP must equal the control peer
														// (500) before an active channel is built.
														skip = server == null || server.g();
														if (!skip)
														{
															n(421, "ActiveMode is disabled. Please enable it.");
														}
														else
														{
															skip = argCount == 1;
															if (!skip)
															{
																n(501, "Syntax error in parameters or arguments");
															}
															else
															{
																string address = ParseAddress(parts[1], false);
																skip = !(address == null);
																if (!skip)
																{
																	n(451, "Failed to parse address \"" + parts[1] + "\".");
																}
																else
																{
																	// skip is true only for a matching peer, so 500 goes
																	// to any other IP. It also goes to any target when
																	// peerAddress is null or the IP text does not parse.
																	skip = IsPeerAddress(address);
																	if (!skip)
																	{
																		n(500, "Illegal PORT command.");
																	}
																	else
																	{
																		OpenDataChannel(false, address);
																		n(200, "Entering Active Mode, PORT command successful.");
																	}
																}
															}
														}
													}
													else
													{
														skip = !command.Equals("EPRT");
														if (!skip)
														{
															skip = server == null || server.g();
															if (!skip)
															{
																n(421, "ActiveMode is disabled. Please enable it.");
															}
															else
															{
																skip = argCount == 1;
																if (!skip)
																{
																	n(501, "Syntax error in parameters or arguments");
																}
																else
																{
																	// Same checks as PORT, with the extended parse in
																	// ParseAddress and "EPRT" in the replies.
																	string address = ParseAddress(parts[1], true);
																	skip = !(address == null);
																	if (!skip)
																	{
																		n(451, "Failed to parse address \"" + parts[1] + "\".");
																	}
																	else
																	{
																		skip = IsPeerAddress(address);
																		if (!skip)
																		{
																			n(500, "Illegal EPRT command.");
																		}
																		else
																		{
																			OpenDataChannel(false, address);
																			n(200, "Entering Active Mode, EPRT command successful.");
																		}
																	}
																}
															}
														}
														else
														{
															skip = !command.Equals("SYST");
															if (!skip)
															{
																string systemName = server.L();
																skip = !(systemName.Length == 0);
																if (!skip)
																{
																	systemName = "Windows";
																}
																n(215, systemName);
															}
															else
															{
																skip = !command.Equals("FEAT");
																if (!skip)
																{
																	bool compressionAvailable = server != null && server.d();
																	string[] featureParts = new string[]
																	{
"-Extensions supported:",
F,
" MDTM",
F,
" REST STREAM",
F,
" SIZE",
F,
compressionAvailable ? " MODE Z" + F : "",
" MLST type*;size*;modify*;",
F,
" MLSD",
F,
" AUTH TLS",
F,
" PROT",
F,
" PBSZ",
F,
" UTF8",
F,
" CLNT",
F,
" MFMT",
F,
" EPSV",
F,
" EPRT",
F,
"211 END"
																	};
																	string features = string.Concat(featureParts);
																	O(211, features, false);
																}
																else
																{
																	skip = !command.Equals("PWD");
																	if (!skip)
																	{
																		n(257, "\"" + currentDirectory + "\" is the current directory.");
																	}
																	else
																	{
																		skip = !command.Equals("CWD");
																		if (!skip)
																		{
																			skip = argCount == 1;
																			if (!skip)
																			{
																				n(501, "Syntax error in parameters or arguments");
																			}
																			else
																			{
																				// OeX.d resolves the argument against the current
																				// directory. J then asks the owner and, with local
																				// storage, checks that the directory exists under
																				// the home before moving. The 250 reply reads W()
																				// after J, so it shows the new directory.
																				string directory = OeX.d(W(), parts[1]);
																				string[] error = new string[]
																				{
""
																				};
																				skip = !this.J(W(), directory, error);
																				if (!skip)
																				{
																					n(250, "\"" + W() + "\" is the current directory.");
																				}
																				else
																				{
																					n(450, "Failed to change directory - " + error[0]);
																				}
																			}
																		}
																		else
																		{
																			skip = !command.Equals("CDUP");
																			if (!skip)
																			{
																				// CDUP takes no argument. The current path is cut at
																				// its last "/", and the session moves there only if
																				// the result still starts with the home prefix. With
																				// home "/pub", "/pub/a/b" gives "/pub/a"; with home
																				// "/", "/a" gives "/".
																				skip = argCount == 0;
																				if (!skip)
																				{
																					n(501, "Syntax error in parameters or arguments");
																				}
																				else
																				{
																					bool handled = false;
																					// A current path no longer than the home prefix has
																					// no parent to move to. That case, a path without
																					// "/", and a cut that leaves the home all fall
																					// through to the 450 no-parent reply.
																					skip = W().Length <= E().Length;
																					if (!skip)
																					{
																						int slashIndex = W().LastIndexOf("/", StringComparison.Ordinal);
																						skip = slashIndex < 0;
																						if (!skip)
																						{
																							string directory = DuL.Jm(W(), 0, slashIndex);
																							skip = !(slashIndex == 0);
																							if (!skip)
																							{
																								directory = "/";
																							}
																							skip = !directory.StartsWith(E(), StringComparison.Ordinal);
																							if (!skip)
																							{
																								string[] error = new string[]
																								{
""
																								};
																								skip = !this.J(W(), directory, error);
																								if (!skip)
																								{
																									n(200, "CDUP successful.\"" + W() + "\" is the current directory.");
																								}
																								else
																								{
																									n(450, "Field to CDUP - " + error[0]);
																								}
																								// handled is set once J has been tried, so a failure
																								// inside J gets only its own 450. The generic
																								// no-parent reply is sent only when no move was
																								// attempted.
																								handled = true;
																							}
																						}
																					}
																					skip = handled;
																					if (!skip)
																					{
																						n(450, "Failed to CDUP. No parent directory.");
																					}
																				}
																			}
																			else
																			{
																				skip = !command.Equals("REST");
																				if (!skip)
																				{
																					skip = argCount == 1;
																					if (!skip)
																					{
																						n(501, "Syntax error in parameters or arguments");
																					}
																					else
																					{
																						skip = dataChannel != null && !dataChannel.g();
																						if (!skip)
																						{
																							n(503, "Bad sequence of commands.");
																						}
																						else
																						{
																							try
																							{
																								long offset = DuL.ED(parts[1]);
																								dataChannel.q(offset);
																								n(350, string.Concat("Restarting at ", offset, ". Send STOR or RETR"));
																							}
																							catch (Exception)
																							{
																								n(503, "Bad sequence of commands.");
																							}
																						}
																					}
																				}
																				else
																				{
																					skip = !command.Equals("RETR");
																					if (!skip)
																					{
																						skip = argCount == 1;
																						if (!skip)
																						{
																							n(501, "Syntax error in parameters or arguments");
																						}
																						else
																						{
																							// E returns 0 when the request ends without a data
																							// transfer, 1 on failure with error[0] set, and 2
																							// when the stream has been handed to the data
																							// channel. For 2 nothing is sent here; g sends the
																							// final 226 or failure reply when it is called for
																							// the transfer. For 1, an empty error[0] still
																							// produces the 450 text.
																							string path = ResolvePath(parts[1]);
																							string[] error = new string[]
																							{
""
																							};
																							// Set before the transfer, so X, V and g report this
																							// path. A later RNTO would also use it as its
																							// source.
																							currentFile = path;
																							n(150, "Opening data channel for download from server of file \"" + path + "\"");
																							// The 150 reply goes out first.
																							// WaitForDataConnection then keeps running Zx()
																							// while Za() holds and dataChannel.m() is false, and
																							// only after that is the file opened.
																							WaitForDataConnection();
																							int result = E(path, error);
																							skip = !(result == 0);
																							if (!skip)
																							{
																								n(226, "Successfully transferred \"" + path + "\"");
																							}
																							else
																							{
																								skip = !(result == 1);
																								if (!skip)
																								{
																									n(450, "Failed to download file \"" + path + "\" - " + error[0]);
																								}
																							}
																						}
																					}
																					else
																					{
																						skip = !command.Equals("STOR");
																						if (!skip)
																						{
																							skip = argCount == 1;
																							if (!skip)
																							{
																								n(501, "Syntax error in parameters or arguments");
																							}
																							else
																							{
																								string path = ResolvePath(parts[1]);
																								string[] error = new string[]
																								{
""
																								};
																								currentFile = path;
																								n(150, "Opening data channel for upload to server of file \"" + path + "\"");
																								WaitForDataConnection();
																								int result = I(path, false, false, error, (string[])null);
																								skip = !(result == 0);
																								if (!skip)
																								{
																									n(226, "Successfully transferred \"" + path + "\"");
																								}
																								else
																								{
																									skip = !(result == 1);
																									if (!skip)
																									{
																										n(450, "Failed to upload file \"" + path + "\" - " + error[0]);
																									}
																								}
																							}
																						}
																						else
																						{
																							skip = !command.Equals("APPE");
																							if (!skip)
																							{
																								skip = argCount == 1;
																								if (!skip)
																								{
																									n(501, "Syntax error in parameters or arguments");
																								}
																								else
																								{
																									string path = ResolvePath(parts[1]);
																									string[] error = new string[]
																									{
""
																									};
																									currentFile = path;
																									n(150, "Opening data channel for upload to server of file \"" + path + "\"");
																									WaitForDataConnection();
																									// APPE is STOR with append true. I's write stream
																									// then opens the local file with append set, unless
																									// a REST offset chooses the seeking stream instead.
																									int result = I(path, true, false, error, (string[])null);
																									skip = !(result == 0);
																									if (!skip)
																									{
																										n(226, "Successfully transferred \"" + path + "\"");
																									}
																									else
																									{
																										skip = !(result == 1);
																										if (!skip)
																										{
																											n(450, "Failed to upload file \"" + path + "\" - " + error[0]);
																										}
																									}
																								}
																							}
																							else
																							{
																								skip = !command.Equals("STOU");
																								if (!skip)
																								{
																									skip = argCount == 1;
																									if (!skip)
																									{
																										n(501, "Syntax error in parameters or arguments");
																									}
																									else
																									{
																										string path = ResolvePath(parts[1]);
																										string[] error = new string[]
																										{
""
																										};
																										string[] uniqueName = new string[]
																										{
path
																										};
																										currentFile = path;
																										n(150, "Opening data channel for upload to server of file \"" + path + "\"");
																										WaitForDataConnection();
																										int result = I(path, true, true, error, uniqueName);
																										skip = !(result == 0);
																										if (!skip)
																										{
																											string[] messageParts = new string[]
																											{
"Successfully transferred \"",
path,
"\" to \"",
uniqueName[0],
"\""
																											};
																											n(226, string.Concat(messageParts));
																										}
																										else
																										{
																											skip = !(result == 1);
																											if (!skip)
																											{
																												n(450, "Failed to upload file \"" + path + "\" - " + error[0]);
																											}
																										}
																									}
																								}
																								else
																								{
																									skip = !command.Equals("MFMT");
																									if (!skip)
																									{
																										skip = argCount == 1;
																										if (!skip)
																										{
																											n(501, "Syntax error in parameters or arguments");
																										}
																										else
																										{
																											// The MFMT argument must give exactly two items from
																											// DuL.O with a space: the time text and the path. A
																											// path that contains a space therefore gets 501. The
																											// time text goes to u unchanged and is echoed in the
																											// 213 reply.
																											string[] timeArgs = DuL.O(parts[1], " ", true, false);
																											skip = timeArgs.Length == 2;
																											if (!skip)
																											{
																												n(501, "Syntax error in parameters or arguments");
																											}
																											else
																											{
																												string path = ResolvePath(timeArgs[1]);
																												string[] error = new string[]
																												{
""
																												};
																												currentFile = path;
																												skip = !u(path, timeArgs[0], error);
																												if (!skip)
																												{
																													n(213, "modify=" + timeArgs[0] + ";" + path);
																												}
																												else
																												{
																													n(450, "Failed to set modified time for \"" + path + "\" - " + error[0]);
																												}
																											}
																										}
																									}
																									else
																									{
																										skip = !command.Equals("MDTM");
																										if (!skip)
																										{
																											skip = argCount == 1;
																											if (!skip)
																											{
																												n(501, "Syntax error in parameters or arguments");
																											}
																											else
																											{
																												string path = ResolvePath(parts[1]);
																												string[] error = new string[]
																												{
""
																												};
																												string[] output = new string[]
																												{
""
																												};
																												// lZ fills output[0] from the owner's answer or from
																												// the local file. Unlike most failures in this
																												// chain, MDTM failures reply 550.
																												skip = !lZ(path, command, output, error);
																												if (!skip)
																												{
																													n(213, output[0]);
																												}
																												else
																												{
																													n(550, "Failed to get file modified time for \"" + path + "\" - " + error[0]);
																												}
																											}
																										}
																										else
																										{
																											skip = !command.Equals("DELE");
																											if (!skip)
																											{
																												skip = argCount == 1;
																												if (!skip)
																												{
																													n(501, "Syntax error in parameters or arguments");
																												}
																												else
																												{
																													string path = ResolvePath(parts[1]);
																													string[] error = new string[]
																													{
""
																													};
																													currentFile = path;
																													// W runs the permission check, the two owner calls
																													// and the local delete. Its error text is appended
																													// to the 450 reply.
																													skip = !W(path, error);
																													if (!skip)
																													{
																														n(250, "File \"" + path + "\" was deleted successfully.");
																													}
																													else
																													{
																														n(450, "Failed to delete file \"" + path + "\" - " + error[0]);
																													}
																												}
																											}
																											else
																											{
																												skip = !command.Equals("RMD");
																												if (!skip)
																												{
																													skip = argCount == 1;
																													if (!skip)
																													{
																														n(501, "Syntax error in parameters or arguments");
																													}
																													else
																													{
																														// RMD, MKD and CWD call OeX.d directly, which is the
																														// same call ResolvePath makes for the other verbs.
																														string directory = OeX.d(W(), parts[1]);
																														string[] error = new string[]
																														{
""
																														};
																														skip = !this.T(directory, error);
																														if (!skip)
																														{
																															n(250, "Directory \"" + directory + "\" was deleted successfully.");
																														}
																														else
																														{
																															n(450, "Failed to remove directory \"" + directory + "\" - " + error[0]);
																														}
																													}
																												}
																												else
																												{
																													skip = !command.Equals("MKD");
																													if (!skip)
																													{
																														skip = argCount == 1;
																														if (!skip)
																														{
																															n(501, "Syntax error in parameters or arguments");
																														}
																														else
																														{
																															string directory = OeX.d(W(), parts[1]);
																															string[] error = new string[]
																															{
""
																															};
																															skip = !q(directory, error);
																															if (!skip)
																															{
																																n(257, "Directory \"" + directory + "\" was created successfully.");
																															}
																															else
																															{
																																n(450, "Failed to create directory \"" + directory + "\" - " + error[0]);
																															}
																														}
																													}
																													else
																													{
																														skip = !command.Equals("RNFR");
																														if (!skip)
																														{
																															skip = argCount == 1;
																															if (!skip)
																															{
																																n(501, "Syntax error in parameters or arguments");
																															}
																															else
																															{
																																// RNFR only records the source in currentFile. With
																																// local storage it replies 550 when
																																// GetLocalFile(path).u() is false; without local
																																// storage it answers 350 without any check. Only
																																// currentFile links it to RNTO, and RETR, STOR,
																																// APPE, STOU, MFMT and DELE overwrite that field
																																// too.
																																string path = ResolvePath(parts[1]);
																																currentFile = path;
																																skip = n().Length <= 0;
																																if (!skip)
																																{
																																	Duu file = GetLocalFile(path);
																																	skip = file.u();
																																	if (!skip)
																																	{
																																		n(550, "\"" + path + "\" not found.");
																																	}
																																	else
																																	{
																																		n(350, "\"" + path + "\" exists, ready for destination name.");
																																	}
																																}
																																else
																																{
																																	n(350, "\"" + path + "\" exists, ready for destination name.");
																																}
																															}
																														}
																														else
																														{
																															skip = !command.Equals("STRU");
																															if (!skip)
																															{
																																// Only F is accepted. ToUpper with the invariant
																																// culture makes the check case-insensitive, so "f"
																																// passes as well.
																																skip = argCount != 1 || !parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("F");
																																if (!skip)
																																{
																																	n(200, "Set STRU 'F' successfully.");
																																}
																																else
																																{
																																	n(504, "STRU don't support parameters other than 'F'.");
																																}
																															}
																															else
																															{
																																skip = !command.Equals("MODE");
																																if (!skip)
																																{
																																	// MODE S is accepted without changing anything. MODE
																																	// Z sets compression when the owner's d() is true;
																																	// otherwise it clears the flag and replies 504. The
																																	// flag only reaches channels built afterwards.
																																	skip = argCount != 1 || !parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S");
																																	if (!skip)
																																	{
																																		n(200, "Set MODE 'S' successfully.");
																																	}
																																	else
																																	{
																																		skip = argCount != 1 || !parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("Z");
																																		if (!skip)
																																		{
																																			skip = server == null || !server.d();
																																			if (!skip)
																																			{
																																				compression = true;
																																				n(200, "Set MODE 'Z' successfully.");
																																			}
																																			else
																																			{
																																				compression = false;
																																				n(504, "MODE Z not enabled");
																																			}
																																		}
																																		else
																																		{
																																			n(504, "MODE don't support parameters other than 'S' and 'Z'.");
																																		}
																																	}
																																}
																																else
																																{
																																	skip = !command.Equals("RNTO");
																																	if (!skip)
																																	{
																																		skip = argCount == 1;
																																		if (!skip)
																																		{
																																			n(501, "Syntax error in parameters or arguments");
																																		}
																																		else
																																		{
																																			string path = ResolvePath(parts[1]);
																																			string[] error = new string[]
																																			{
""
																																			};
																																			// The rename source is whatever currentFile holds.
																																			// It is not cleared after the rename, so a second
																																			// RNTO starts from the same old path again.
																																			skip = !this.T(currentFile, path, error);
																																			if (!skip)
																																			{
																																				string[] messageParts = new string[]
																																				{
"Renamed \"",
currentFile,
"\" to \"",
path,
"\" successfully."
																																				};
																																				n(250, string.Concat(messageParts));
																																			}
																																			else
																																			{
																																				string[] messageParts = new string[]
																																				{
"Failed to rename \"",
currentFile,
"\" to \"",
path,
"\" - ",
error[0]
																																				};
																																				n(450, string.Concat(messageParts));
																																			}
																																		}
																																	}
																																	else
																																	{
																																		skip = !command.Equals("SIZE");
																																		if (!skip)
																																		{
																																			skip = argCount == 1;
																																			if (!skip)
																																			{
																																				n(501, "Syntax error in parameters or arguments");
																																			}
																																			else
																																			{
																																				string path = ResolvePath(parts[1]);
																																				string[] output = new string[]
																																				{
""
																																				};
																																				string[] error = new string[]
																																				{
""
																																				};
																																				// SIZE goes through the same lZ path as MDTM, but
																																				// its failures reply 450.
																																				skip = !lZ(path, command, output, error);
																																				if (!skip)
																																				{
																																					n(213, output[0]);
																																				}
																																				else
																																				{
																																					n(450, "Failed to get size of \"" + path + "\" - " + error[0]);
																																				}
																																			}
																																		}
																																		else
																																		{
																																			skip = !command.Equals("TYPE");
																																			if (!skip)
																																			{
																																				skip = argCount != 1 || !parts[1].Equals("A") && !parts[1].Equals("I");
																																				if (!skip)
																																				{
																																					transferType = parts[1].Equals("A") ? 1 : 2;
																																					n(200, "Type set to " + parts[1]);
																																				}
																																				else
																																				{
																																					n(501, "Unsupported type. Supported types are 'I' and 'A'");
																																				}
																																			}
																																			else
																																			{
																																				// NLST, LIST and MLSD share this path. The optional
																																				// argument, or an empty string, is resolved, 150 is
																																				// sent and the data connection awaited. vj then
																																				// builds the whole listing as text. The bytes go to
																																				// the channel through ak, and Zx() runs while
																																				// dataChannel.p() is true, so unlike RETR this
																																				// command waits here and sends its own 226.
																																				skip = !command.Equals("NLST") && !command.Equals("LIST") && !command.Equals("MLSD");
																																				if (!skip)
																																				{
																																					string[] output = new string[]
																																					{
""
																																					};
																																					string target = argCount == 1 ? parts[1] : "";
																																					string path = ResolvePath(target);
																																					string[] error = new string[]
																																					{
""
																																					};
																																					n(150, "Opening data channel for directory listing of \"" + path + "\"");
																																					WaitForDataConnection();
																																					skip = !vj(command, path, output, error);
																																					if (!skip)
																																					{
																																						dataChannel.ak(DuL.ET(output[0]));
																																						while (dataChannel.p())
																																						{
																																							Zx();
																																						}
																																						n(226, "Successfully transferred \"" + path + "\"");
																																					}
																																					else
																																					{
																																						n(503, "Failed to list directory - " + error[0]);
																																					}
																																				}
																																				else
																																				{
																																					skip = !command.Equals("MLST");
																																					if (!skip)
																																					{
																																						string[] output = new string[]
																																						{
""
																																						};
																																						string target = argCount == 1 ? parts[1] : "";
																																						string path = ResolvePath(target);
																																						string[] error = new string[]
																																						{
""
																																						};
																																						skip = !vj(command, path, output, error);
																																						if (!skip)
																																						{
																																							// MLST output goes out on the control connection
																																							// with code -1, so vj's text must already contain
																																							// the reply's code lines.
																																							n(-1, output[0]);
																																						}
																																						else
																																						{
																																							n(503, "Failed to list directory - " + error[0]);
																																						}
																																					}
																																					else
																																					{
																																						skip = !command.Equals("HELP");
																																						if (!skip)
																																						{
																																							string[] helpParts = new string[]
																																							{
"-The following commands are recognized:",
F,
" ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD",
F,
" DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM",
F,
" MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS",
F,
" PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST",
F,
" RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU",
F,
" SYST   TYPE   USER",
F,
"214 Have a nice day."
																																							};
																																							string help = string.Concat(helpParts);
																																							O(214, help, false);
																																						}
																																						else
																																						{
																																							skip = !command.Equals("ALLO");
																																							if (!skip)
																																							{
																																								O(202, "OK", false);
																																							}
																																							else
																																							{
																																								skip = !command.Equals("ACCT");
																																								if (!skip)
																																								{
																																									O(202, "OK", false);
																																								}
																																								else
																																								{
																																									skip = !command.Equals("NOOP");
																																									if (!skip)
																																									{
																																										O(200, "OK", false);
																																									}
																																									else
																																									{
																																										skip = !command.Equals("PBSZ");
																																										if (!skip)
																																										{
																																											n(200, "OK");
																																										}
																																										else
																																										{
																																											skip = !command.Equals("PROT");
																																											if (!skip)
																																											{
																																												// PROT C gets 534 and PROT S or E get 536. Any other
																																												// value, such as P, gets 200, and nothing is stored.
																																												// The data channel's protection comes from
																																												// tlsStarted and az() in OpenDataChannel.
																																												skip = argCount != 1 || !parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("C");
																																												if (!skip)
																																												{
																																													n(534, "Protection level C not allowed");
																																												}
																																												else
																																												{
																																													skip = argCount != 1 || !parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("S") && !parts[1].ToUpper(CultureInfo.InvariantCulture).Equals("E");
																																													if (!skip)
																																													{
																																														n(536, "Protection level " + parts[1] + " not supported");
																																													}
																																													else
																																													{
																																														n(200, "OK");
																																													}
																																												}
																																											}
																																											else
																																											{
																																												skip = !command.Equals("QUIT");
																																												if (!skip)
																																												{
																																													// A running transfer is closed with 210 first, which
																																													// g reports as a 421. Then 221 is sent.
																																													CloseDataChannel(210, "Disconnected by the client");
																																													n(221, "Goodbye");
																																												}
																																												else
																																												{
																																													// reply[0] is filled with a 500 text and passed to
																																													// server.n together with the verb and argument.
																																													// Whatever reply[0] holds after that call is sent as
																																													// it is, with code -1.
																																													string[] reply = new string[]
																																													{
"500 Command \"" + command + "\" Unrecognized"
																																													};
																																													server.n(V(), command, argument, reply);
																																													n(-1, reply[0]);
																																												}
																																											}
																																										}
																																									}
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds a new data-channel object for PASV or EPSV (passive true, address null) or for
		/// PORT or EPRT (passive false, "host port" text from ParseAddress). The session's
		/// connection, TLS, compression and buffer settings are copied in before J(passive) is
		/// called.
		/// </summary>
		private void OpenDataChannel(bool passive, string address)
		{
			dataChannel = new Oep(this, base.w);
			dataChannel.YL(server.lp());
			string[] hostAndPort;
			bool skip = DuL.bI(dti);
			if (!skip)
			{
				dataChannel.aU(ZF());
			}
			dataChannel.at(localPort);
			dataChannel.R(compression);
			dataChannel.g(compressionLevel);
			// An Oup thrown while settings are copied is reported through o with its code and
			// text. Setup then carries on with the mode-specific part and J, so the channel is
			// still started.
			try
			{
				dataChannel.nj(@do());
				dataChannel.n(false);
				dataChannel.aM(this.Zs());
				dataChannel.ac(this.ZN());
				dataChannel.nZ(rn());
				dataChannel.YE(aB());
				dataChannel.BL(iW());
				dataChannel.BK(this.iu());
				dataChannel.Bg(iC());
				dataChannel.aQ(ejj());
				dataChannel.aZ(blockSize);
				dataChannel.ai(bufferSize);
				dataChannel.YC(this.Zw());
				dataChannel.BU(@in());
				dataChannel.aj(((Hpp)this).W());
				((Hpp)dataChannel).W(this.iZ());
				((Hpv)dataChannel).A(m());
				((Hpv)dataChannel).T(base.I());
				dataChannel.aa(eje());
				dataChannel.K(base.T());
				((Hpp)dataChannel).R(((Hpp)this).f);
				dataChannel.ng(dB());
				dataChannel.np(dv());
				dataChannel.nD(dn());
				dataChannel.no(dg());
				dataChannel.C(base.z());
				dataChannel.T(lu());
				((HpM)dataChannel).W(ld());
				dataChannel.E(lW());
				dataChannel.nC(ds());
				dataChannel.YX(u());
				// nr gets 0 when AUTH has run or az() returns 1, and 3 otherwise.
				dataChannel.nr(tlsStarted || az() == 1 ? 0 : 3);
				dataChannel.nn(false);
				dataChannel.nK(dQ());
				dataChannel.aN(this.ZD());
				dataChannel.YA(this);
				dataChannel.nB(da());
				dataChannel.dur = dur;
				dataChannel.W(q());
				((HpM)dataChannel).L(base.u());
				dataChannel.Ym(ad());
				dataChannel.ns(dY());
				// The three TLS options are copied only when copySslOptions is true, which is its
				// initial value. The reuse option is passed as the text
				// "SSLRequireReuseSSLSession=True" or "=False", taken from p().
				skip = !S();
				if (!skip)
				{
					dataChannel.nE(dh());
					dataChannel.m(base.g());
					dataChannel.@as("SSLRequireReuseSSLSession=" + (p() ? "True" : "False"));
				}
				skip = DuL.bI(dti);
				if (!skip)
				{
					dataChannel.aU(ZF());
				}
			}
			catch (Oup ex)
			{
				o(ex.m(), ex.d());
			}
			// Active mode runs the "host port" text through DuL.O with a space. Element 0 goes to
			// aD, element 1 is parsed by DuL.ED and goes to ni, and at(20) replaces localPort.
			// Passive mode takes two values from the owner's J() and q() instead.
			skip = passive;
			if (!skip)
			{
				hostAndPort = DuL.O(address, " ", true, false);
				dataChannel.at(20);
				dataChannel.aD(hostAndPort[0]);
				dataChannel.ni((int)DuL.ED(hostAndPort[1]));
			}
			else
			{
				skip = server == null;
				if (!skip)
				{
					dataChannel.W(server.J());
					dataChannel.L(server.q());
				}
			}
			// J is called last, after every setting and the mode-specific values are in place.
			dataChannel.J(passive);
		}
		/// <summary>
		/// dataChannel must already exist. An Oup with code 293 first sends 425 about the TLS
		/// session not being resumed. Every Oup is rethrown, which ends the command that was
		/// waiting.
		/// </summary>
		private void WaitForDataConnection()
		{
			while (Za() && !dataChannel.m())
			{
				bool skip;
				try
				{
					Zx();
				}
				catch (Oup ex)
				{
					skip = !(ex.m() == 293);
					if (!skip)
					{
						n(425, "Unable to build data connection: TLS session of data connection not resumed.");
					}
					throw;
				}
			}
		}
		/// <summary>
		/// Calls K() on the channel and, when a transfer is pending, reports its end through g.
		/// isDownload is read from dataChannel.p() before K() runs, so it reflects the channel's
		/// state just before K(). A negative code is replaced: 204 for a download, 206 for an
		/// upload. A missing channel returns true; any exception returns false.
		/// </summary>
		private bool CloseDataChannel(int code, string message)
		{
			bool isDownload;
			bool result;
			try
			{
				bool skip = dataChannel == null;
				if (!skip)
				{
					isDownload = dataChannel.p();
					dataChannel.K();
					skip = transferFile == null;
					if (!skip)
					{
						skip = code >= 0;
						if (!skip)
						{
							code = isDownload ? 204 : 206;
						}
						g(isDownload ? 1 : 0, code, message);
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
		/// Host and port come from the channel's ZF() and Zr(). server.X() replaces the host unless
		/// there is no owner or DuL.bI(server.X()) is true. The extended form ignores the host:
		/// port 50000 gives "(|||50000|)".
		/// </summary>
		private string GetPassiveAddress(bool extended)
		{
			string host = dataChannel.ZF();
			int port = dataChannel.Zr();
			Dce builder;
			string[] octets;
			string reply;
			bool skip = server == null || DuL.bI(server.X());
			if (!skip)
			{
				host = server.X();
			}
			skip = !extended;
			if (!skip)
			{
				reply = string.Concat("(|||", port, "|)");
			}
			else
			{
				builder = new Dce();
				skip = !host.Equals("0.0.0.0");
				if (!skip)
				{
					host = DuN.W();
				}
				builder.eNb("(");
				octets = DuL.AV(host, ".");
				for (int i = 0; i < octets.Length; i++)
				{
					builder.eNb(octets[i]);
					builder.eNb(",");
				}
				// The port is split into its high and low bytes. For 50000: 50000 >> 8 = 195 and
				// 50000 & 255 = 80, since 195 * 256 + 80 = 50000, so the reply ends "195,80)".
				builder.eNb(string.Concat(port >> 8, ","));
				builder.eNb(string.Concat(port & 255, ")"));
				reply = builder.H();
			}
			return reply;
		}
		/// <summary>
		/// Returns "host port" text, or null when the text cannot be parsed. OpenDataChannel relies
		/// on exactly this text. The extended form needs exactly three fields from DuL.O with "|"
		/// and joins the second and third.
		/// </summary>
		private string ParseAddress(string text, bool extended)
		{
			string[] fields;
			string address;
			bool skip = !extended;
			if (!skip)
			{
				fields = DuL.O(text, "|", true, false);
				skip = fields.Length == 3;
				if (!skip)
				{
					address = null;
				}
				else
				{
					address = fields[1] + " " + fields[2];
				}
			}
			else
			{
				fields = DuL.O(text, ",", true, false);
				try
				{
					skip = fields.Length == 6;
					if (!skip)
					{
						address = null;
					}
					else
					{
						int part1 = (int)DuL.ED(fields[0]);
						int part2 = (int)DuL.ED(fields[1]);
						int part3 = (int)DuL.ED(fields[2]);
						int part4 = (int)DuL.ED(fields[3]);
						int portHigh = (int)DuL.ED(fields[4]);
						int portLow = (int)DuL.ED(fields[5]);
						address = string.Concat(new object[]
						{
part1,
".",
part2,
".",
part3,
".",
part4,
" ",
portHigh * 256 + portLow
						});
					}
				}
				catch (Exception)
				{
					address = null;
				}
			}
			return address;
		}
		private bool IsPeerAddress(string address)
		{
			System.Net.IPAddress requested;
			if (peerAddress == null || !System.Net.IPAddress.TryParse(DuL.O(address, " ", true, false)[0], out requested))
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
		private string ResolvePath(string path)
		{
			// The argument is resolved against the current virtual directory by OeX.d.
			string resolved = OeX.d(W(), path);
			return resolved;
		}
		private Duu GetLocalFile(string path)
		{
			Duu file = GetLocalFile(path, false);
			return file;
		}
		/// <summary>
		/// Returns null when n() is empty. Otherwise OeX.O combines n(), the home prefix and the
		/// resolved path into a one-element array. server.US receives that array unless noEvent is
		/// true or there is no owner. The Duu is then built from whatever element 0 holds after
		/// that call.
		/// </summary>
		private Duu GetLocalFile(string path, bool noEvent)
		{
			string resolved = ResolvePath(path);
			string[] localPath;
			Duu file;
			bool skip = n().Length <= 0;
			if (!skip)
			{
				localPath = new string[]
				{
OeX.O(n(), E(), resolved)
				};
				skip = noEvent || server == null;
				if (!skip)
				{
					server.US(localPath);
				}
				file = new Duu(localPath[0]);
			}
			else
			{
				file = null;
			}
			return file;
		}
		/// <summary>
		/// Data-channel callback: forwards a code and message to the owner's hi with a "[DI] "
		/// prefix. It does nothing without an owner.
		/// </summary>
		public void R(Oep channel, int code, string message)
		{
			bool skip = server == null;
			if (!skip)
			{
				server.hi(V(), code, "[DI] " + message);
			}
		}
		/// <summary>
		/// Data-channel callback that passes the value on to the base class's ah.
		/// </summary>
		public void m(Oep channel, int value)
		{
			ah(value);
		}
		public void p(Oep channel, string message)
		{
			bool skip = server == null;
			if (!skip)
			{
				server.ks(V(), "[DI] " + message);
			}
		}
		/// <summary>
		/// Forwards data-channel log text to the owner only when the session's log level reaches
		/// the level given.
		/// </summary>
		public void li(Oep channel, int level, string message, string logType)
		{
			bool skip = Zj() < level;
			if (!skip)
			{
				server.V(V(), level, "[DI] " + message, logType);
			}
		}
		/// <summary>
		/// Reports a direction for the current file (g()) to the owner's q.
		/// </summary>
		public void X(int direction)
		{
			bool skip = server == null;
			if (!skip)
			{
				server.q(V(), this.g(), direction);
			}
		}
		/// <summary>
		/// Reports the byte count and data for the current file to the owner's n.
		/// </summary>
		public void V(int direction, long bytesTransferred, byte[] data)
		{
			bool skip = server == null;
			if (!skip)
			{
				server.n(V(), this.g(), direction, bytesTransferred, data);
			}
		}
		/// <summary>
		/// Finishes a handed-off transfer: direction 1 is a download, 0 an upload. codes starts as
		/// the code passed in, so 0 means success. After the owner's after-transfer call, 226 is
		/// sent only when codes[0] is still 0. Otherwise 301 gives 426, 210 gives 421 and any other
		/// code gives 450. Replies are sent only while Za() is true.
		/// </summary>
		public void g(int direction, int code, string message)
		{
			bool skip = server == null;
			if (!skip)
			{
				server.R(V(), this.g(), direction, code, message);
			}
			int[] codes = new int[]
			{
code
			};
			string[] messages = new string[]
			{
message
			};
			skip = !(direction == 1);
			if (!skip)
			{
				skip = server == null;
				if (!skip)
				{
					Oer owner = server;
					string id = V();
					string file = transferFile;
					// The offset is the channel's B() value set by REST, or 0 without a channel.
					// beforeTransfer false marks this as the call made after the transfer,
					// matching the call with true in E.
					long offset = dataChannel == null ? 0L : dataChannel.B();
					bool beforeTransfer = false;
					string[] localPath = new string[1];
					localPath[0] = transferLocalPath;
					owner.t(id, file, offset, beforeTransfer, localPath, codes, messages);
				}
				skip = codes[0] == 0;
				if (!skip)
				{
					// A non-zero result is reported through o before the reply, using the message
					// the owner's call left in messages[0].
					o(codes[0], messages[0]);
				}
				skip = !Za();
				if (!skip)
				{
					skip = codes[0] == 0;
					if (!skip)
					{
						skip = !(code == 301);
						if (!skip)
						{
							n(426, messages[0]);
						}
						else
						{
							skip = !(code == 210);
							if (!skip)
							{
								n(421, messages[0]);
							}
							else
							{
								n(450, "Failed to download file \"" + transferFile + "\" - " + messages[0]);
							}
						}
					}
					else
					{
						n(226, "Successfully transferred \"" + transferFile + "\"");
					}
				}
			}
			skip = !(direction == 0);
			if (!skip)
			{
				skip = server == null;
				if (!skip)
				{
					Oer owner = server;
					string id = V();
					string file = transferFile;
					long offset = dataChannel == null ? 0L : dataChannel.B();
					// The append and unique flags come from lastCommand, which by now may hold a
					// later line that was refused with 503.
					bool append = DuL.AC(lastCommand, "APPE");
					bool unique = DuL.AC(lastCommand, "STOU");
					bool beforeTransfer = false;
					string[] localPath = new string[1];
					localPath[0] = transferLocalPath;
					owner.w(id, file, offset, append, unique, beforeTransfer, localPath, codes, messages);
				}
				skip = codes[0] == 0;
				if (!skip)
				{
					o(codes[0], messages[0]);
				}
				skip = !Za();
				if (!skip)
				{
					skip = codes[0] == 0;
					if (!skip)
					{
						skip = !(code == 301);
						if (!skip)
						{
							n(426, messages[0]);
						}
						else
						{
							skip = !(code == 210);
							if (!skip)
							{
								n(421, messages[0]);
							}
							else
							{
								n(450, "Failed to upload file \"" + transferFile + "\" - " + messages[0]);
							}
						}
					}
					else
					{
						n(226, "Successfully transferred \"" + transferFile + "\"");
					}
				}
			}
			// Clearing these reopens W's command gate, so the session accepts normal verbs again.
			transferFile = null;
			transferLocalPath = null;
		}
		public bool C(string name, string password)
		{
			// Login check: the owner's J decides, given this session, the name and the password.
			bool result = server.J(this, name, password);
			return result;
		}
		/// <summary>
		/// Prepares a download and returns 0, 1 or 2 as RETR expects. The owner is called once with
		/// true before any local step; a non-zero code from it fails at once. A non-empty fileData
		/// takes priority over the local file. With neither a stream nor a local path, the owner's
		/// after call with false decides between 0 and 1.
		/// </summary>
		public int E(string path, string[] error)
		{
			int[] codes;
			string[] localPath;
			Duu file;
			bool noFileData;
			int result;
			codes = new int[]
			{
0
			};
			string[] parts = new string[]
			{
""
			};
			localPath = parts;
			// The local path is looked up only when no stream is staged and local storage is on.
			// Exceptions here are swallowed, leaving localPath[0] empty.
			bool skip = downloadStream != null || !(n().Length > 0);
			if (!skip)
			{
				try
				{
					file = GetLocalFile(path);
					skip = file == null;
					if (!skip)
					{
						localPath[0] = file.z();
					}
				}
				catch (Exception)
				{
				}
			}
			downloadStream = null;
			server.t(V(), path, dataChannel.B(), true, localPath, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				dataChannel.K();
				result = 1;
			}
			else
			{
				noFileData = fileData == null || fileData.Length == 0;
				skip = downloadStream != null || !noFileData || DuL.bI(localPath[0]);
				if (!skip)
				{
					transferLocalPath = localPath[0];
					file = new Duu(localPath[0]);
					// When the file passes BY(), a DcD is opened on it. A REST offset above 0 is
					// applied with ejh and logged. An IOException gives 203 with the exception
					// text, K() on the channel and result 1. A file that fails BY() gives 203
					// "does not exist".
					skip = !file.BY();
					if (!skip)
					{
						try
						{
							downloadStream = new DcD(file.z());
							skip = dataChannel.B() <= 0L;
							if (!skip)
							{
								((DcD)downloadStream).ejh(dataChannel.B());
								Yn(string.Concat("Restart transferring file from ", dataChannel.B(), "."));
							}
							parts = new string[]
							{
"Downloaded server file at \"",
path,
"\"(",
file.z(),
")"
							};
							Yn(string.Concat(parts));
						}
						catch (IOException ex)
						{
							codes[0] = 203;
							error[0] = "Failed to create input file stream: " + Oup.f(ex);
							dataChannel.K();
							result = 1;
							return result;
						}
					}
					else
					{
						codes[0] = 203;
						error[0] = "File \"" + path + "\" does not exist.";
						dataChannel.K();
						result = 1;
						return result;
					}
				}
				else
				{
					skip = downloadStream == null || !noFileData;
					if (!skip)
					{
						Yn("Downloaded server file at \"" + path + "\"(InputStream)");
					}
				}
				// fileData replaces any staged stream. For example, 10 bytes set through C(byte[])
				// are served from a DcH, and the local file is never opened, because the file
				// branch above was skipped.
				skip = noFileData;
				if (!skip)
				{
					Yn("Downloaded server file at \"" + path + "\"(FileData)");
					downloadStream = new DcH(fileData);
				}
				skip = downloadStream == null;
				if (!skip)
				{
					// Handing the stream over: the field is cleared, transferFile is set to close
					// the gate, ak(null) and DuN.p are called, and 2 tells RETR that g will send
					// the reply.
					dataChannel.V(downloadStream);
					downloadStream = null;
					transferFile = path;
					dataChannel.ak(null);
					DuN.p(base.w);
					result = 2;
				}
				else
				{
					server.t(V(), path, dataChannel == null ? 0L : dataChannel.B(), false, localPath, codes, error);
					skip = codes[0] == 0;
					if (!skip)
					{
						o(codes[0], error[0]);
						dataChannel.K();
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Prepares an upload and returns 0, 1 or 2 like E. A failed permission check, user.d()
		/// false, does not return at once: code 209 and its text go into the owner's before call,
		/// and the codes check right after fails the upload while codes[0] is still non-zero.
		/// </summary>
		public int I(string path, bool append, bool unique, string[] error, string[] uniqueName)
		{
			string finalPath = path;
			int[] codes = new int[]
			{
0
			};
			Duu file;
			int result;
			string[] parts;
			bool skip = user.d();
			if (!skip)
			{
				codes[0] = 209;
				parts = new string[]
				{
"No permission to upload file \"",
path,
"\" for user \"",
user.L(),
"\""
				};
				error[0] = string.Concat(parts);
			}
			string[] localPath = new string[]
			{
""
			};
			skip = uploadStream != null || !(n().Length > 0);
			if (!skip)
			{
				try
				{
					file = GetLocalFile(path);
					skip = file == null;
					if (!skip)
					{
						localPath[0] = file.z();
					}
				}
				catch (Exception)
				{
				}
			}
			uploadStream = null;
			server.w(V(), path, dataChannel == null ? 0L : dataChannel.B(), DuL.AC(lastCommand, "APPE"), DuL.AC(lastCommand, "STOU"), true, localPath, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				dataChannel.K();
				result = 1;
			}
			else
			{
				// With a local path, an existing file either gets a unique name (STOU) or is
				// refused with 205 when the owner's S() is false. A missing file is simply
				// created.
				skip = uploadStream != null || DuL.bI(localPath[0]);
				if (!skip)
				{
					transferLocalPath = localPath[0];
					file = new Duu(localPath[0]);
					skip = !file.BY();
					if (!skip)
					{
						skip = !unique;
						if (!skip)
						{
							try
							{
								string localName = file.z();
								string[] suffix = new string[]
								{
""
								};
								string[] counter = new string[]
								{
""
								};
								// OeX.d returns the file to write and sets suffix[0] and
								// counter[0]. When the requested path ends with that suffix, the
								// counter is inserted before it: with suffix ".txt" and counter
								// "_1", "/up/a.txt" becomes "/up/a_1.txt".
								file = OeX.d(localName, suffix, counter);
								skip = !path.EndsWith(suffix[0], StringComparison.Ordinal);
								if (!skip)
								{
									path = DuL.Jm(path, 0, path.Length - suffix[0].Length) + counter[0] + suffix[0];
								}
								skip = uniqueName == null;
								if (!skip)
								{
									uniqueName[0] = path;
								}
								finalPath = path;
							}
							catch (IOException ex)
							{
								codes[0] = 206;
								error[0] = "Failed to get unique file name: " + Oup.f(ex);
								dataChannel.K();
								result = 1;
								return result;
							}
						}
						else
						{
							skip = server.S();
							if (!skip)
							{
								codes[0] = 205;
								error[0] = "The file \"" + path + "\" already exists and Overwrite is false.";
								dataChannel.K();
								result = 1;
								return result;
							}
						}
					}
					try
					{
						string localFile = file.z();
						// A REST offset above 0 opens an Oef on the file and positions it with
						// A(offset). Otherwise a DcJ, honoring the append flag, is wrapped in a
						// DuG.
						skip = dataChannel.B() <= 0L;
						if (!skip)
						{
							uploadStream = new Oef(localFile, true);
							((Oef)uploadStream).A(dataChannel.B());
							Yn(string.Concat("Restart transferring file from ", dataChannel.B(), "."));
						}
						else
						{
							uploadStream = (OKH)(new DuG((OKH)new DcJ(localFile, append)));
						}
						parts = new string[]
						{
"Uploaded client file to server at \"",
finalPath,
"\"(",
localFile,
")"
						};
						Yn(string.Concat(parts));
					}
					catch (IOException ex)
					{
						codes[0] = 203;
						error[0] = "Failed to create output file stream: " + Oup.f(ex);
						dataChannel.K();
						result = 1;
						return result;
					}
				}
				else
				{
					skip = uploadStream == null;
					if (!skip)
					{
						Yn("Uploaded client file to server at \"" + finalPath + "\"(OutputStream)");
					}
				}
				// Without a local path and without a staged stream, the bytes go to an Oev built
				// on this session with the append flag.
				skip = uploadStream != null;
				if (!skip)
				{
					Yn("Uploaded client file to server at \"" + finalPath + "\"(FileData)");
					uploadStream = new Oev(this, append);
				}
				skip = uploadStream == null;
				if (!skip)
				{
					// Handing the stream over: the field is cleared, transferFile is set to the
					// final name, and L() and DuN.p are called. Result 2 tells the caller that g
					// will send the reply.
					dataChannel.C(uploadStream);
					uploadStream = null;
					transferFile = finalPath;
					dataChannel.L();
					DuN.p(base.w);
					result = 2;
				}
				else
				{
					codes[0] = 206;
					error[0] = "The home directory is empty and an output stream is not specified.";
					dataChannel.K();
					result = 1;
				}
			}
			return result;
		}
		/// <summary>
		/// Deletes a file. The permission check (user.u()) writes 209 into codes before the owner's
		/// first m call. With local storage, a file that fails BY() gives 207 "does not exist" and
		/// a failed d() gives 207 "cannot be deleted". The owner's second m call receives those
		/// codes, and the result is true only when codes[0] is 0 after it.
		/// </summary>
		public bool W(string path, string[] error)
		{
			int[] codes;
			Duu file;
			bool result;
			codes = new int[]
			{
0
			};
			bool skip = user.u();
			if (!skip)
			{
				codes[0] = 209;
				string[] parts = new string[]
				{
"No permission to delete file \"",
path,
"\" for user \"",
user.L(),
"\""
				};
				error[0] = string.Concat(parts);
			}
			server.m(V(), path, true, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				result = false;
			}
			else
			{
				skip = n().Length <= 0;
				if (!skip)
				{
					file = GetLocalFile(path);
					skip = !file.BY();
					if (!skip)
					{
						skip = file.d();
						if (!skip)
						{
							codes[0] = 207;
							error[0] = "The file \"" + path + "\" cannot be deleted.";
						}
						else
						{
							Yn("Deleted file \"" + path + "\" successfully");
						}
					}
					else
					{
						codes[0] = 207;
						error[0] = "The file \"" + path + "\" does not exist.";
					}
				}
				server.m(V(), path, false, codes, error);
				skip = codes[0] == 0;
				if (!skip)
				{
					o(codes[0], error[0]);
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Renames a file. user.J() false puts 209 into codes before the owner's first Q call.
		/// Locally, the destination lookup skips server.US when the source's BG() is true, and a
		/// failed W(destination) gives 208. The owner's second Q call sees the codes, and success
		/// requires codes[0] to be 0 after it.
		/// </summary>
		public bool T(string oldPath, string newPath, string[] error)
		{
			int[] codes;
			Duu source;
			Duu destination;
			bool result;
			codes = new int[]
			{
0
			};
			string[] parts;
			bool skip = user.J();
			if (!skip)
			{
				codes[0] = 209;
				parts = new string[]
				{
"No permission to rename \"",
oldPath,
"\" to \"",
newPath,
"\" for user \"",
user.L(),
"\""
				};
				error[0] = string.Concat(parts);
			}
			server.Q(V(), oldPath, newPath, true, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				result = false;
			}
			else
			{
				skip = n().Length <= 0;
				if (!skip)
				{
					source = GetLocalFile(oldPath);
					destination = GetLocalFile(newPath, source.BG());
					skip = source.W(destination);
					if (!skip)
					{
						codes[0] = 208;
						parts = new string[]
						{
"Failed to rename file \"",
oldPath,
"\" to \"",
newPath,
"\""
						};
						error[0] = string.Concat(parts);
					}
					else
					{
						try
						{
							parts = new string[]
							{
"Renamed file \"",
oldPath,
"\" to \"",
newPath,
"\" successfully"
							};
							Yn(string.Concat(parts));
						}
						catch (Exception)
						{
						}
					}
				}
				server.Q(V(), oldPath, newPath, false, codes, error);
				skip = codes[0] == 0;
				if (!skip)
				{
					o(codes[0], error[0]);
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Answers SIZE or MDTM; other verbs reach no owner call. A non-empty value[0] after the
		/// owner's first call is returned at once, skipping both the local lookup and the second
		/// call. Otherwise the local file supplies W() for SIZE or OKL(H()).y("") for MDTM, and a
		/// file whose u() is false gives 303.
		/// </summary>
		public bool lZ(string path, string command, string[] value, string[] error)
		{
			int[] codes;
			Duu file;
			OKL modified;
			bool result;
			codes = new int[]
			{
0
			};
			bool skip = !command.Equals("SIZE");
			if (!skip)
			{
				server.i(V(), path, true, value, codes, error);
			}
			else
			{
				skip = !command.Equals("MDTM");
				if (!skip)
				{
					server.y(V(), path, true, value, codes, error);
				}
			}
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				result = false;
			}
			else
			{
				skip = value[0].Length <= 0;
				if (!skip)
				{
					result = true;
				}
				else
				{
					skip = n().Length <= 0;
					if (!skip)
					{
						file = GetLocalFile(path);
						skip = file.u();
						if (!skip)
						{
							codes[0] = 303;
							error[0] = "The file \"" + path + "\" does not exist.";
						}
						else
						{
							skip = !command.Equals("SIZE");
							if (!skip)
							{
								value[0] = string.Concat(file.W());
							}
							else
							{
								skip = !command.Equals("MDTM");
								if (!skip)
								{
									modified = new OKL(file.H());
									value[0] = modified.y("");
								}
							}
						}
					}
					skip = !command.Equals("SIZE");
					if (!skip)
					{
						server.i(V(), path, false, value, codes, error);
					}
					else
					{
						skip = !command.Equals("MDTM");
						if (!skip)
						{
							server.y(V(), path, false, value, codes, error);
						}
					}
					skip = codes[0] == 0;
					if (!skip)
					{
						o(codes[0], error[0]);
						result = false;
					}
					else
					{
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Builds listing text into output[0]. The owner's first F call runs with a fresh
		/// listItems, and any entries it holds afterwards are formatted by OeX.U. A non-empty
		/// output ends the call there. Otherwise OeX.f lists the local path, and the second F
		/// call's entries, if any, replace that text.
		/// </summary>
		public bool vj(string command, string path, string[] output, string[] error)
		{
			Yn("List directory \"" + path + "\"");
			int listOption = (server == null) ? -1 : server.B();
			int[] codes;
			string[] localPath;
			bool result;
			codes = new int[]
			{
0
			};
			localPath = new string[]
			{
""
			};
			bool skip = n().Length <= 0;
			if (!skip)
			{
				localPath[0] = OeX.O(n(), E(), path);
			}
			listItems = new HZA();
			server.F(V(), path, command, true, localPath, output, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				listItems = null;
				result = false;
			}
			else
			{
				skip = listItems.Count <= 0;
				if (!skip)
				{
					output[0] = OeX.U(command, path, F, user, listItems, listOption, this);
					listItems = null;
				}
				skip = output[0].Length <= 0;
				if (!skip)
				{
					result = true;
				}
				else
				{
					skip = DuL.bI(localPath[0]);
					if (!skip)
					{
						OeX.f(localPath[0], path, command, F, output, user, listOption, codes, error);
					}
					listItems = new HZA();
					server.F(V(), path, command, false, localPath, output, codes, error);
					skip = codes[0] == 0;
					if (!skip)
					{
						o(codes[0], error[0]);
						listItems = null;
						result = false;
					}
					else
					{
						skip = listItems.Count <= 0;
						if (!skip)
						{
							output[0] = OeX.U(command, path, F, user, listItems, listOption, this);
							listItems = null;
						}
						// The result is true even when output[0] is still empty, in which case an
						// empty listing is sent.
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Changes the current directory. The owner's E call with true can refuse first. With local
		/// storage, OeX.T must confirm the directory, or 203 is returned without the second owner
		/// call. currentDirectory is updated before the E call with false, so it has already
		/// changed even if that call then fails.
		/// </summary>
		public bool J(string oldDirectory, string newDirectory, string[] error)
		{
			int[] codes;
			bool result;
			codes = new int[]
			{
0
			};
			server.E(V(), oldDirectory, newDirectory, true, codes, error);
			bool skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				result = false;
			}
			else
			{
				skip = n().Length <= 0;
				if (!skip)
				{
					skip = OeX.T(n(), E(), newDirectory);
					if (!skip)
					{
						codes[0] = 203;
						error[0] = "Directory \"" + newDirectory + "\" does not exist.";
						result = false;
						return result;
					}
				}
				B(newDirectory);
				server.E(V(), oldDirectory, newDirectory, false, codes, error);
				skip = codes[0] == 0;
				if (!skip)
				{
					o(codes[0], error[0]);
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Removes a directory. user.S() false puts 209 into codes before the owner's first K call.
		/// Locally, a path whose BG() is false gives 207 "does not exist" and a failed d() gives
		/// 207 "cannot be deleted". Both messages quote the local path, not the virtual one.
		/// </summary>
		public bool T(string directory, string[] error)
		{
			Yn("Remove directory \"" + directory + "\"");
			int[] codes;
			string localPath;
			Duu folder;
			bool result;
			codes = new int[]
			{
0
			};
			bool skip = user.S();
			if (!skip)
			{
				codes[0] = 209;
				string[] parts = new string[]
				{
"No permission to remove directory \"",
directory,
"\" for user \"",
user.L(),
"\""
				};
				error[0] = string.Concat(parts);
			}
			server.K(V(), directory, true, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				result = false;
			}
			else
			{
				skip = n().Length <= 0;
				if (!skip)
				{
					localPath = OeX.O(n(), E(), directory);
					folder = new Duu(localPath);
					skip = !folder.BG();
					if (!skip)
					{
						skip = folder.d();
						if (!skip)
						{
							codes[0] = 207;
							error[0] = "The directory \"" + localPath + "\" cannot be deleted.";
						}
					}
					else
					{
						codes[0] = 207;
						error[0] = "The directory \"" + localPath + "\" does not exist.";
					}
				}
				server.K(V(), directory, false, codes, error);
				skip = codes[0] == 0;
				if (!skip)
				{
					o(codes[0], error[0]);
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Creates a directory. user.g() false puts 209 into codes before the owner's first p call.
		/// Locally, Bp() is tried only when BG() is false, so an existing directory counts as
		/// success; a failed Bp() gives 208.
		/// </summary>
		public bool q(string directory, string[] error)
		{
			Yn("Create directory \"" + directory + "\"");
			int[] codes;
			string localPath;
			Duu folder;
			bool result;
			codes = new int[]
			{
0
			};
			bool skip = user.g();
			if (!skip)
			{
				codes[0] = 209;
				string[] parts = new string[]
				{
"No permission to create directory \"",
directory,
"\" for user \"",
user.L(),
"\""
				};
				error[0] = string.Concat(parts);
			}
			server.p(V(), directory, true, codes, error);
			skip = codes[0] == 0;
			if (!skip)
			{
				o(codes[0], error[0]);
				result = false;
			}
			else
			{
				skip = n().Length <= 0;
				if (!skip)
				{
					localPath = OeX.O(n(), E(), directory);
					folder = new Duu(localPath);
					skip = folder.BG();
					if (!skip)
					{
						skip = folder.Bp();
						if (!skip)
						{
							codes[0] = 208;
							error[0] = "Failed to create directory \"" + localPath + "\".";
						}
					}
				}
				server.p(V(), directory, false, codes, error);
				skip = codes[0] == 0;
				if (!skip)
				{
					o(codes[0], error[0]);
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Sets a modified time on the local file through OeX.L and returns false when OeX.L does.
		/// Without local storage nothing is changed and the result is true.
		/// </summary>
		public bool u(string path, string modifiedTime, string[] error)
		{
			string localPath;
			bool result;
			bool skip = n().Length <= 0;
			if (!skip)
			{
				localPath = OeX.O(n(), E(), path);
				skip = OeX.L(localPath, modifiedTime, error);
				if (!skip)
				{
					result = false;
					return result;
				}
			}
			result = true;
			return result;
		}
		/// <summary>
		/// Info-level log line, sent to the owner only at log level 1 or more.
		/// </summary>
		public void Yn(string message)
		{
			bool skip = Zj() < 1;
			if (!skip)
			{
				server.V(V(), 1, message, "Info");
			}
		}
		/// <summary>
		/// Every error code collected by the methods above reaches the owner's hi through this
		/// override.
		/// </summary>
		public override void o(int code, string message)
		{
			server.hi(V(), code, message);
		}
		/// <summary>
		/// dvp becomes 1 when az() returns 1, or when az() returns 0 and the owner's Zr() is not
		/// 21. Otherwise it becomes 3. For example, az() 0 with Zr() 990 gives 1, and az() 0 with
		/// Zr() 21 gives 3.
		/// </summary>
		internal override void ZU()
		{
			bool skip = az() != 1 && (az() != 0 || server.Zr() == 21);
			if (!skip)
			{
				dvp = 1;
			}
			else
			{
				dvp = 3;
			}
		}
	}
}
