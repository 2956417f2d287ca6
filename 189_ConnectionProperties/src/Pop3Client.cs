/*
 * Runs one POP3 action at a time over the base class's connection and reports commands, replies,
 * headers, body data and list entries to an optional IAuditWriter observer. The actions are
 * connect with login, retrieve, delete, LIST, UIDL, STAT, RSET, a custom command and QUIT.
 * RunAction claims the single currentAction slot under the dxr lock and sends each command through
 * SendCommand, which throws on any reply not starting with "+". For multi-line replies it sets
 * readState and pumps input in ReadUntilIdle. ProcessData then handles each line according to
 * readState, and the read ends when readState falls back to 0. After a retrieve, ParseHeaders
 * copies the collected headers into the subject, from, date, cc, reply-to and to fields.
 */
namespace ConnectionProperties {
	using System;
	
	internal class Pop3Client : FtpClientBase {
		/// <summary>
		/// Running count of body bytes passed on during a retrieve, with 2 added per line end;
		/// reset to 0 at each retrieve.
		/// </summary>
		private long bodyBytesReceived;
		/// <summary>
		/// Text between and including the first "&lt;" and "&gt;" of the server greeting, used for
		/// APOP; set to null at each connect.
		/// </summary>
		private string apopTimestamp = "";
		/// <summary>
		/// 0 while idle; RunAction refuses to start a new action while this is nonzero and clears
		/// it in its finally block.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// How ProcessData treats the next line: 0 ordinary reply, 1 header, 2 body, 3 LIST entry,
		/// 4 UIDL entry. ReadUntilIdle keeps reading until this returns to 0.
		/// </summary>
		private int readState = 0;
		private int messageCount = 0;
		private long mailboxSize = 0L;
		private int messageNumber = 1;
		/// <summary>
		/// Chooses the retrieve command: 0 gives RETR, -1 gives "TOP n 0", a positive count gives
		/// "TOP n count". SetHeaderLines stores negative input as 0.
		/// </summary>
		private int messageLines = 0;
		private bool includeHeaders = false;
		private string customCommand = "";
		private string userName = "";
		private string password = "";
		private string authorizationIdentity = "";
		private bool autoDecodeHeaders = true;
		private string lastHeaderName = "";
		private NodeList headers = new NodeList();
		private ByteBuffer2 messageText = null;
		private int messageSize = 0;
		private string messageUid = null;
		private bool lineComplete = false;
		private bool getMessageSize = false;
		/// <summary>
		/// -1 means no limit on stored headers; otherwise header lines beyond this count are
		/// dropped.
		/// </summary>
		private int maxHeaders = -1;
		private NodeList recipients = new NodeList();
		/// <summary>
		/// Index in headers of the header that continuation lines should extend, or -1 once a
		/// header was dropped or the body started.
		/// </summary>
		private int lastHeaderIndex = -1;
		/// <summary>
		/// Raw value of the previous header line, used to join adjacent encoded words split across
		/// folded lines.
		/// </summary>
		private string lastHeaderValue = "";
		private string subjectHeader = "";
		private string fromHeader = "";
		private string dateHeader = "";
		private string ccHeader = "";
		private string replyToHeader = "";
		private string toHeader = "";
		private string charset = "";
		private bool allowTerminationOctetInBody = false;
		private IAuditWriter observer = null;
		private bool populateMessageText = true;

		/// <summary>
		/// 110 is the standard POP3 port. An EdiException thrown by Uo(110) is swallowed, so
		/// construction still completes and ebj is set to 110.
		/// </summary>
		public Pop3Client(object owner, object context) : base(owner, context) {
			if (owner is IAuditWriter) {
				observer = (IAuditWriter) owner;
			}

			this.Um(EmptyBytes.dxh);

			try {
				Uo(110);
			} catch (EdiException) {
			}

			ebj = 110;
		}

		public override void AttachObserver(object target) {
			if (target is IAuditWriter) {
				observer = (IAuditWriter) target;
			}

			base.AttachObserver(target);
		}

		public override void OnOptionChanged(int option) {
			if (option == 6) {
				base.v = true;
			}

			base.OnOptionChanged(option);
		}

		/// <summary>
		/// For each named option, when request.l() is true the current value is returned as text.
		/// Otherwise the value from the request is stored and the method returns an empty string.
		/// Names not listed here go to the base class.
		/// </summary>
		protected internal override string ReadOption(ChannelRequest request) {
			if (request.u("MaxHeaders")) {
				if (request.l()) {
					return maxHeaders.ToString();
				}

				maxHeaders = request.a();
			} else if (request.u("IncludeHeaders")) {
				if (request.l()) {
					return includeHeaders.ToString();
				}

				includeHeaders = request.G();
			} else if (request.u("GetMessageSize")) {
				if (request.l()) {
					return getMessageSize.ToString();
				}

				getMessageSize = request.G();
			} else if (request.u("AuthorizationIdentity")) {
				if (request.l()) {
					return authorizationIdentity ?? "";
				}

				authorizationIdentity = request.i();
			} else if (request.u("AutoDecodeHeaders")) {
				if (request.l()) {
					return IsAutoDecode().ToString();
				}

				SetAutoDecode(request.G());
			} else if (request.u("PopulateMessageText")) {
				if (request.l()) {
					return populateMessageText.ToString();
				}

				populateMessageText = request.G();
			} else if (request.u("charset") || request.u("encoding")) {
				if (!request.l()) {
					charset = request.t();
				}

				return base.ReadOption(request);
			} else if (request.u("AllowTerminationOctetInBody")) {
				if (request.l()) {
					return allowTerminationOctetInBody.ToString();
				}

				allowTerminationOctetInBody = request.G();
			} else {
				return base.ReadOption(request);
			}

			return "";
		}

		public override void Connect() {
			StartAction(1);
		}

		public override void Disconnect() {
			StartAction(2);
		}

		/// <summary>
		/// Sends RSET through the action slot, then forgets the stored charset.
		/// </summary>
		public override void Reset() {
			StartAction(5);
			charset = "";
		}

		public override void ResetState() {
			lock (dxr) {
				base.ResetState();
				readState = 0;
			}
		}

		private void SendCommand(string command) {
			SendCommand(command, command);
		}

		/// <summary>
		/// logText lets callers hide secrets in the log, for example "PASS ********". A null
		/// command skips the outgoing log entry; ReadGreeting relies on this to obtain the greeting
		/// in base.s. Any reply not starting with "+", such as "-ERR", throws EdiException 171, so
		/// callers read fields from base.s only after success.
		/// </summary>
		private void SendCommand(string command, string logText) {
			if (command != null) {
				lock (dxr) {
					OnLog(0, logText);
				}
			}

			X(command, "\r\n");

			lock (dxr) {
				OnLog(1, base.s);
			}

			if (!base.s.StartsWith("+", StringComparison.Ordinal)) {
				throw new EdiException(171,
				                       "POP protocol error. " + base.s + ".");
			}
		}

		/// <summary>
		/// Header names are checked in order for every stored header, so when a name repeats, the
		/// last occurrence wins.
		/// </summary>
		private void ParseHeaders() {
			for (int i = 0; i < headers.Count; i++) {
				ElementPair header = (ElementPair) headers[i];

				if (header.a("subject")) {
					subjectHeader = header.YOJ();
				} else if (header.a("from")) {
					fromHeader = header.YOJ();
				} else if (header.a("date")) {
					dateHeader = header.YOJ();
				} else if (header.a("cc")) {
					ccHeader = header.YOJ();
				} else if (header.a("reply-to")) {
					replyToHeader = header.YOJ();
				} else if (header.a("to")) {
					toHeader = header.YOJ();
				}
			}
		}

		/// <summary>
		/// A fresh messageText buffer is created here so ProcessData has somewhere to collect the
		/// message. SelectMessage sets the buffer to null instead, which stops collection until the
		/// next retrieve.
		/// </summary>
		private void ClearMessage() {
			lastHeaderName = subjectHeader = fromHeader = dateHeader = ccHeader = replyToHeader = toHeader = "";
			headers.Clear();
			messageText = new ByteBuffer2();
		}

		/// <summary>
		/// dxr stays held for the whole loop, and EP is called repeatedly until ProcessData resets
		/// readState to 0, for example on the closing "." line.
		/// </summary>
		private void ReadUntilIdle() {
			lock (dxr) {
				nW(true);

				while (readState != 0) {
					EP();
				}
			}

			nW(false);
		}

		/// <summary>
		/// For a reply "+OK 3 12045" the space search starts past "+OK " at index 5. The two fields
		/// on either side of that space, 3 and 12045, become messageCount and mailboxSize.
		/// </summary>
		private void ReadStatus() {
			SendCommand("STAT");
			int separator = base.s.IndexOf(' ', 5);
			string value = StringUtil.k(base.s, 4, separator);
			messageCount = int.Parse(value);
			value        = StringUtil.AF(base.s, separator + 1);
			mailboxSize  = long.Parse(value);
		}

		/// <summary>
		/// Runs under dxr at the start of every action, so the charset stored by ReadOption reaches
		/// the stream object s each time.
		/// </summary>
		internal override void PrepareStreams() {
			base.PrepareStreams();
			((EmptyBytes) this).s.D();
			((EmptyBytes) this).s.D(charset);
		}

		public void StartAction(int action) {
			RunAction(action);
		}

		/// <summary>
		/// Action 0 calls EW and returns without claiming the busy slot. For any other action, a
		/// second concurrent call gets EdiException 174. The finally block clears currentAction and
		/// calls EL even when a command fails, so a failed action never leaves the client stuck
		/// busy.
		/// </summary>
		private void RunAction(int action) {
			if (action == 0) {
				EW();
				return;
			}

			lock (dxr) {
				if (currentAction != 0) {
					throw new EdiException(174,
					                       "Busy performing current action.");
				}

				PrepareStreams();
				currentAction = action;
			}

			try {
				switch (action) {
					// Connect opens the socket only when cq() is false. It then logs in with the
					// mechanism selected by P and finally runs STAT, so messageCount and
					// mailboxSize are filled.
					case 1:
						if (!cq()) {
							OpenConnection();
						}

						switch (this.P) {
							case 0:
								SendCommand("USER " + userName);
								SendCommand("PASS " + password, "PASS ********");

								break;
							case 1: {
								// The server's challenge follows the first space of its "+ "
								// reply. It is decoded with StringUtil.kI, answered through S with
								// the user name and password, and the result is sent back encoded
								// by StringUtil.kM.
								SendCommand("AUTH CRAM-MD5");
								string challenge = StringUtil.AF(base.s,
								                                 base.s.IndexOf(" ", StringComparison.Ordinal) + 1);
								byte[] response = S(StringUtil.kI(challenge), userName, password);
								SendCommand(StringUtil.kM(response));

								break;
							}
							case 2:
								// NTLM takes two exchanges: an initial message, then a response
								// built from the server's challenge text after the first space.
								SendCommand("AUTH NTLM");
								SendCommand(G("NTLM", userName, password,
								              this.cx(), ""));
								SendCommand(G("NTLM", userName, password,
								              this.cx(),
								              StringUtil.AF(base.s,
								                            base.s.IndexOf(" ", StringComparison.Ordinal) + 1)));

								break;
							case 3:
								SendCommand("APOP " + userName + " " + ComputeApopDigest());

								break;
							case 4: {
								PlainSasl plain = new PlainSasl();
								plain.G(1);
								SendCommand("AUTH PLAIN " + plain.sL(userName, password, authorizationIdentity),
								            "AUTH PLAIN ********");

								break;
							}
							case 5: {
								DigestMd5Sasl digest = new DigestMd5Sasl();
								digest.G(1);
								digest.w("pop/" + GetHostName());
								SendCommand("AUTH DIGEST-MD5");
								digest.N(StringUtil.AF(base.s,
								                       base.s.IndexOf(" ", StringComparison.Ordinal) + 1));
								string digestResponse = digest.sL(userName, password, authorizationIdentity);
								SendCommand(digestResponse.Replace("\r\n", ""));

								// If the server answers the digest with another "+ " continuation,
								// an empty line is sent to finish the exchange.
								if (base.s.StartsWith("+ ", StringComparison.Ordinal)) {
									SendCommand("");
								}

								break;
							}
							case 6: {
								// When EE() gives no service principal, "POP3/" plus the host name
								// is used.
								string servicePrincipal = EE();

								if (servicePrincipal == null || servicePrincipal.Length == 0) {
									servicePrincipal = "POP3/" + this.cx();
								}

								SendCommand("AUTH GSSAPI");
								SendCommand(G("Kerberos", userName, password, servicePrincipal,
								              ""));
								SendCommand(y(
								                StringUtil.AF(base.s,
								                              base.s.IndexOf(" ", StringComparison.Ordinal) + 1), userName));

								break;
							}
							case 7: {
								XOAuth2Sasl oauth = new XOAuth2Sasl();
								oauth.G(1);
								string authCommand = "AUTH XOAUTH2";
								string token = oauth.sL(userName, password, authorizationIdentity);

								// If "AUTH XOAUTH2", a space and the token would exceed 255
								// characters, the token is sent alone after the server's "+ "
								// prompt. With a 250-character token, 12 + 250 + 2 = 264, so two
								// lines are used.
								if (authCommand.Length + token.Length + 2 > 255) {
									SendCommand(authCommand);

									if (base.s.StartsWith("+ ",
									                      StringComparison.Ordinal)) {
										SendCommand(token, "********");
									}
								} else {
									SendCommand(authCommand + " " + token, authCommand + " ********");
								}

								// A "+ " reply after the token carries an error. Its text is
								// decoded through StringUtil.B and kJ, an empty line closes the
								// exchange, and the error is thrown.
								if (base.s.StartsWith("+ ",
								                      StringComparison.Ordinal)) {
									string error = StringUtil.AF(base.s, 2);
									error = error.Trim();
									error = StringUtil.kJ(StringUtil.B(error));
									SendCommand("");
									throw new EdiException(171,
									                       "POP protocol error.  Invalid SASL XOAUTH2 credentials. " +
									                       error + ".");
								}

								break;
							}
						}

						ReadStatus();

						break;
					case 2:
						// QUIT is sent only when cq() is true; nb(false) runs in finally, so it
						// still happens if QUIT fails.
						if (cq()) {
							try {
								lock (dxr) {
									OnLog(2, "Forcing disconnection from POP server.");
								}

								SendCommand("QUIT");
							} finally {
								this.nb(false);
							}
						}
						
						break;
					case 5:
						SendCommand("RSET");
						
						break;
					case 4:
						// STAT after DELE refreshes messageCount and mailboxSize.
						SendCommand("DELE " + messageNumber);
						ReadStatus();
						
						break;
					case 3: {
						recipients.Clear();
						string retrieveCommand;

						lock (dxr) {
							ClearMessage();

							// For message 4, messageLines 10 gives "TOP 4 10", 0 gives "RETR 4"
							// and -1 gives "TOP 4 0".
							switch (messageLines) {
								case -1:
									retrieveCommand = "TOP " + messageNumber + " 0";

									break;
								case 0:
									retrieveCommand = "RETR " + messageNumber;

									break;
								default:
									retrieveCommand = "TOP " + messageNumber + " " + messageLines;

									break;
							}
						}

						SendCommand(retrieveCommand);
						// readState is set only after the "+OK" reply, so every following line is
						// read as a header until BeginBody switches to body state.
						readState         = 1;
						bodyBytesReceived = 0L;
						
						// When headers are part of the output, t(0L) and the state-1 notice happen
						// here, before the first header. Otherwise BeginBody does them when the
						// body starts.
						if (includeHeaders) {
							if (base.u.Length != 0) {
								try {
									t(0L);
								} catch (EdiException ex) {
									this.Tn(ex);
									this.Tc(ex);
								}
							}

							OnStateChanged(1);
						}

						ReadUntilIdle();
						ParseHeaders();

						break;
					}
					case 7:
						SendCommand("LIST");
						readState = 3;
						ReadUntilIdle();

						break;
					case 8:
						SendCommand("UIDL");
						readState = 4;
						ReadUntilIdle();

						break;
					case 9:
						ReadStatus();

						break;
					case 10:
						// The single-message forms of LIST and UIDL reply on one line, so the
						// answer stays in base.s and no reading loop is started.
						SendCommand("LIST " + messageNumber);

						break;
					case 11:
						SendCommand("UIDL " + messageNumber);

						break;
					case 6:
						if (customCommand.Length > 0) {
							SendCommand(customCommand);
						}

						break;
				}
			} finally {
				lock (dxr) {
					try {
						if (dxo != null) {
							if (dxo.G() == 201) {
								try {
									G(false, true);
								} catch (EdiException) {
								}
							}

							bk();
						}
					} finally {
						currentAction = 0;
						EL();
					}
				}
			}
		}

		internal override void ConfigureRetries() {
			eak = 3;
		}

		/// <summary>
		/// Counts and the APOP timestamp are cleared first so values from an earlier session cannot
		/// leak into this one.
		/// </summary>
		private void OpenConnection() {
			messageCount  = 0;
			mailboxSize   = 0L;
			apopTimestamp = null;
			OnLog(2, "Connecting to mail server.");
			this.cP();
			SelectMessage(1);
			bool greetingRead = false;
			int sslMode = this.tU();

			// With mode 2, or mode 0 when hP() is 110, the greeting is read in the clear and STLS
			// is sent before tm(). With mode 0 on another port, or mode 1, tm() comes before the
			// greeting. Any other mode calls neither.
			if (sslMode == 2 || sslMode == 0 && this.hP() == 110) {
				ReadGreeting();
				greetingRead = true;
				SendCommand("STLS");
				this.tm();
			} else if (sslMode == 0 || sslMode == 1) {
				this.tm();
			}

			if (!greetingRead) {
				ReadGreeting();
			}
		}

		private void ReadGreeting() {
			SendCommand(null);
			// The APOP timestamp runs from the first "<" to the following ">", or to the end of
			// the greeting line if there is none. If there is no "<", the timestamp stays null and
			// APOP is refused.
			int start = base.s.IndexOf("<", StringComparison.Ordinal);
			
			if (start > -1) {
				int end = base.s.IndexOf(">", start, StringComparison.Ordinal);
				// For a greeting "+OK ready <abc.1>" the timestamp is "<abc.1>", brackets
				// included.
				apopTimestamp = end > -1 ? StringUtil.k(base.s, start, end + 1) : StringUtil.AF(base.s, start);
			}
		}

		/// <summary>
		/// Throws when the greeting had no timestamp. Otherwise the timestamp followed directly by
		/// the password goes through StringUtil.w with 6 and then with 8.
		/// </summary>
		private string ComputeApopDigest() {
			if (apopTimestamp == null) {
				throw new EdiException(10000, "APOP timestamp not found.");
			}

			return StringUtil.w(8, StringUtil.w(6, apopTimestamp + password));
		}

		public void SetAutoDecode(bool value) {
			autoDecodeHeaders = value;
		}

		public bool IsAutoDecode() {
			return autoDecodeHeaders;
		}

		public string GetHostName() {
			return this.cx();
		}

		public void WriteLine(string line) {
			nf(line);
		}

		public void SetUserName(string value) {
			userName = value != null ? value : "";
		}

		public void SetPassword(string value) {
			password = value != null ? value : "";
		}

		/// <summary>
		/// Numbers below 1, such as 0 or -3, become 1. Cached header, text, size and UID data of
		/// the previous message are dropped.
		/// </summary>
		public void SelectMessage(int number) {
			lock (dxr) {
				messageNumber = number < 1 ? 1 : number;
				headers.Clear();
				messageText = null;
				messageSize = 0;
				messageUid  = null;
			}
		}

		public void SetHeaderLines(int lines) {
			messageLines = lines > 0 ? lines : 0;
		}

		public void SetIncludeHeaders(bool value) {
			includeHeaders = value;
		}

		/// <summary>
		/// Only status, code and description reach the observer; details is not passed on.
		/// </summary>
		public override void ReportStatus(string status, int code, string description, string details) {
			if (observer != null) {
				observer.f(status, code, description);
			}
		}

		/// <summary>
		/// A nonzero code is reported through Tc as EdiException 172, whatever description the
		/// connection gave.
		/// </summary>
		public override void OnConnectCompleted(int code, string description) {
			if (code == 0) {
				OnLog(2, "Connected.");
			} else {
				Tc(new EdiException(172,
				                    "Error communicating with server."));
			}
		}

		public override void OnDisconnectCompleted(int code, string description) {
			if (code == 0) {
				OnLog(2, "Disconnected.");
			} else {
				Tc(new EdiException(172,
				                    "Error communicating with server."));
			}
		}

		/// <summary>
		/// lineComplete starts true so the first body line is checked for a leading dot. Header
		/// tracking is reset so body lines cannot extend a header.
		/// </summary>
		private void BeginBody() {
			if (!includeHeaders && base.u.Length != 0) {
				try {
					t(0L);
				} catch (EdiException ex) {
					this.Tn(ex);
					this.Tc(ex);
				}
			}

			lineComplete    = true;
			readState       = 2;
			OnStateChanged(1);
			lastHeaderIndex = -1;
			lastHeaderValue = "";
		}

		public override void ProcessData(byte[] data, bool endOfLine) {
			// A lone "." while reading headers means the reply ended with no blank line. BeginBody
			// switches to state 2, where the same "." is treated as the terminator and ends the
			// read.
			if (readState == 1 && endOfLine && data.Length == 1 && data[0] == '.') {
				BeginBody();
			}

			switch (readState) {
				case 0:
					base.ProcessData(data, endOfLine);

					break;
				case 1:
					// With includeHeaders, each header line and its line end go to Q and, when
					// enabled, to messageText, so the saved text starts with the headers.
					if (includeHeaders) {
						try {
							Q(data, endOfLine ? EmptyBytes.dxh : EmptyBytes.f);
						} catch (EdiException ex) {
							this.Tn(ex);
							this.Tc(ex);
						}

						if (messageText != null && populateMessageText) {
							messageText.l(data).m(endOfLine ? EmptyBytes.dxh : EmptyBytes.f);
						}
					}

					if (endOfLine) {
						// A blank line ends the headers. ebi[1].a is reduced by each header line's
						// length plus hF().Length, but only when it is large enough, so it never
						// goes negative.
						if (data.Length == 0) {
							if (ebi[1].a >= hF().Length) {
								ebi[1].a -= hF().Length;
							}

							BeginBody();
						} else {
							if (ebi[1].a >= data.Length + hF().Length) {
								ebi[1].a -= data.Length + hF().Length;
							}

							// A folded continuation line yields an empty name, which AddHeaderLine
							// treats as more of the previous header.
							string line = StringUtil.kJ(data);
							string name = AttributeListHelper.H(line);
							string value = AttributeListHelper.w(line);
							string rawValue = value;
							
							// The raw value is kept beside the decoded one so AddHeaderLine can
							// tell when encoded words meet across a fold.
							if (autoDecodeHeaders) {
								value = ((EmptyBytes) this).s.j(value);
							}

							AddHeaderLine(name, value, rawValue);
							
							if (name.Length > 0) {
								if (StringUtil.Ai(name, "TO")) {
									RecipientList.o(recipients, value, 0);
								} else if (StringUtil.Ai(name, "CC")) {
									RecipientList.o(recipients, value, 1);
								}
							} else if (value.Length > 0 && lastHeaderIndex > -1) {
								try {
									ElementPair header = (ElementPair) headers[lastHeaderIndex];
									
									if (StringUtil.Ai("TO", header.YOY())) {
										RecipientList.o(recipients, header.YOJ(), 0);
									} else if (StringUtil.Ai("CC", header.YOY())) {
										RecipientList.o(recipients, header.YOJ(), 1);
									}
								} catch (EdiException ex) {
									this.Tn(ex);
									this.Tc(ex);
								}
							}

							// The name carries over across continuation lines, so a folded
							// Content-Type header is still recognized on its later lines.
							if (name.Length > 0) {
								lastHeaderName = name;
							}

							if (StringUtil.Ai(lastHeaderName, "Content-Type")) {
								((EmptyBytes) this).s.u(value);
								
								if (messageText != null) {
									messageText.F(((EmptyBytes) this).s.m());
								}
							}
						}
					}

					break;
				case 2: {
					int length = data.Length;
					
					// The dot check applies only at the start of a line, because a chunk with
					// endOfLine false leaves the line open. A line ".." is passed on as ".". A
					// lone "." ends the body, unless allowTerminationOctetInBody is set and
					// BlockingRuntime.YYn() is true; in that case it is passed on untrimmed.
					if (lineComplete && length > 0 && data[0] == '.') {
						length--;
						
						if (length == 0 && !(allowTerminationOctetInBody && BlockingRuntime.YYn())) {
							base.X();
							OnComplete(1);
							// Setting readState to 0 is what lets ReadUntilIdle return.
							readState = 0;
							CollectionUtil.V(dxr);

							break;
						}

						if (!allowTerminationOctetInBody || length > 0) {
							byte[] original = data;
							data = new byte[length];
							ArrayUtil.xL(original, 1, data, 0, length);
						}
					}

					lineComplete       =  endOfLine;
					// A line "Hello" with its line end adds 5 + 2 = 7 to the count.
					bodyBytesReceived += length;
					
					if (endOfLine) {
						bodyBytesReceived += 2L;
					}

					try {
						Q(data, endOfLine ? EmptyBytes.dxh : EmptyBytes.f);
					} catch (EdiException ex) {
						this.Tn(ex);
						this.Tc(ex);
					}

					if (messageText != null && populateMessageText) {
						messageText.l(data).m(endOfLine ? EmptyBytes.dxh : EmptyBytes.f);
					}

					// Q and messageText receive the raw bytes. Only the copy sent to the observer
					// is converted through s.w and kI, and only when s.m() is nonempty.
					if (((EmptyBytes) this).s.m().Length > 0) {
						data = StringUtil.kI(((EmptyBytes) this).s.w(data));
					}

					NotifyDataChunk(1, bodyBytesReceived, data, endOfLine);

					break;
				}
				// A line "2 1530" calls OnProgress(2, 1530). The closing "." line, or any line
				// that fails to parse, lands in the catch and ends the LIST read.
				case 3: {
					string line = ((EmptyBytes) this).s.w(data);
					int separator = line.IndexOf(' ');
					
					try {
						int number = int.Parse(StringUtil.k(line, 0, separator));
						int size = int.Parse(StringUtil.AF(line, separator + 1));
						OnProgress(number, size);
					} catch (Exception) {
						readState = 0;
					}

					break;
				}
				// A line "2 abc123" calls OnMessage(2, "abc123"). The closing "." fails to parse
				// and ends the UIDL read.
				case 4: {
					string line = ((EmptyBytes) this).s.w(data);
					int separator = line.IndexOf(' ');
					
					try {
						int number = int.Parse(StringUtil.k(line, 0, separator));
						string uid = StringUtil.AF(line, separator + 1);
						OnMessage(number, uid);
					} catch (Exception) {
						readState = 0;
					}

					break;
				}
			}
		}

		public override void OnStateChanged(int state) {
			if (observer != null) {
				observer.A(state);
			}
		}

		public void NotifyDataChunk(int index, long position, byte[] data, bool endOfLine) {
			if (observer != null) {
				observer.Y(index, position, ebi[index].e(position), data, endOfLine);
			}
		}

		public override void ReportDataChunk(int index, long position, byte[] data) {
			if (observer != null) {
				observer.Y(index, position, ebi[index].e(position), data, false);
			}
		}

		public override void OnComplete(int index) {
			if (observer != null) {
				observer.T(index);
			}
		}

		public override void OnStatusText(int index, string text) {
			if (observer != null) {
				observer.T(index, text);
			}
		}

		public virtual void OnProgress(int number, int size) {
			if (observer != null) {
				observer.b(number, "", size);
			}
		}

		/// <summary>
		/// Shares observer.b with OnProgress: LIST entries pass an empty UID, while UIDL entries
		/// pass a size of 0.
		/// </summary>
		public virtual void OnMessage(int number, string uid) {
			if (observer != null) {
				observer.b(number, uid, 0);
			}
		}

		public override void OnLog(int level, string message) {
			if (observer != null) {
				observer.A(level, message);
			}
		}

		/// <summary>
		/// An empty name means a continuation line. It is applied when there is no limit, or when
		/// the header it continues is the last one stored and the count is within maxHeaders.
		/// Encoded words split across the fold ("...?=" followed by "=?...") are joined directly
		/// through header.w; other continuations go to header.m. With maxHeaders 2, a third header
		/// is dropped and lastHeaderIndex becomes -1, so its continuation lines are dropped too.
		/// The observer still sees every line.
		/// </summary>
		public virtual void AddHeaderLine(string name, string value, string rawValue) {
			if (name.Length == 0
			    && (maxHeaders == -1
			        || (headers.Count <= maxHeaders && lastHeaderIndex > -1 && lastHeaderIndex == headers.Count - 1))) {
				ElementPair header = (ElementPair) global::CollectionUtil.i(headers);
				rawValue = rawValue.Trim();
				
				if (autoDecodeHeaders && lastHeaderValue.EndsWith("?=", StringComparison.Ordinal) &&
				    rawValue.StartsWith("=?", StringComparison.Ordinal)) {
					header.w(header.YOJ() + value);
				} else {
					header.m(value);
				}
			} else if (maxHeaders == -1 || headers.Count < maxHeaders) {
				headers.Add(new ElementPair(name, value));
				lastHeaderIndex = headers.Count - 1;
			} else {
				lastHeaderIndex = -1;
			}

			lastHeaderValue = rawValue;
			
			if (observer != null) {
				observer.U(name, value);
			}
		}

		protected internal static byte[] PlusBytes = StringUtil.kt("+");
		protected internal static byte[] StlsBytes = StringUtil.kt("STLS\r\n");
	}
}
