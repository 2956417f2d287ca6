/*
 * Runs a POP3 client session over the connection handling it inherits, and holds proxy connection
 * settings with helpers that read the Windows proxy configuration. Every public operation funnels
 * into PerformAction, which maps an action number to one or more POP commands. Each command goes
 * through SendCommand, which rejects any reply that does not start with "+". Multi-line replies
 * are read by ReadResponseLines, which keeps calling Jh until ProcessData sets receiveState back
 * to 0. ProcessData parses message headers, body lines, LIST sizes or UIDL ids depending on that
 * state and forwards each result to the IPop3Listener. ConnectionSettings keeps a Basic
 * authorization header in step with its user name and password.
 */
using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Keeps one action running at a time. The fields below are shared between PerformAction, which
	/// starts a command under SyncRoot, and ProcessData, which consumes its reply.
	/// </summary>
	internal class Pop3Session : HttpClientBase
	{
		/// <summary>
		/// Body bytes reported so far for the current message. Dot-stuffing is excluded and CRLF
		/// counts as 2. The total is passed as the position to NotifyData.
		/// </summary>
		private long bytesReceived = 0;
		private string apopTimestamp = "";

		/// <summary>
		/// Number of the action now running in PerformAction, or 0 when idle. A second action
		/// started while this is non-zero throws 174.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Parser state for incoming lines: 0 passes data to the base class, 1 reads headers, 2
		/// reads the body, 3 reads LIST lines and 4 reads UIDL lines. ReadResponseLines loops until
		/// it returns to 0.
		/// </summary>
		private int receiveState = 0;
		private int messageCount = 0;
		private long mailboxSize = 0;
		/// <summary>
		/// Message used by GET, DELE, LIST n and UIDL n. SetMessageNumber keeps it at 1 or above.
		/// </summary>
		private int messageNumber = 1;

		/// <summary>
		/// Selects the retrieval command in GET: 0 sends RETR, any other value sends TOP with that
		/// many lines.
		/// </summary>
		private int topLines = 0;
		private bool includeHeaders = false;
		private string pendingCommand = "";
		private string user = "";
		private string password = "";
		private string authorizationIdentity = "";
		private bool autoDecodeHeaders = true;

		/// <summary>
		/// Name of the last header line that had a name. Continuation lines, which have none, are
		/// judged by it, for example in the Content-Type check.
		/// </summary>
		private string lastHeaderName = "";

		private ObjectList headers = new ObjectList();
		/// <summary>
		/// Null until a GET starts, because ResetHeaders creates it and SetMessageNumber clears it.
		/// While null, no text is collected.
		/// </summary>
		private ByteBuffer messageText = null;
		private int messageTextLength = 0;
		private string cachedMessage = null;
		/// <summary>
		/// True when the next data chunk begins a new line. Only then can a leading '.' be
		/// dot-stuffing or the terminator.
		/// </summary>
		private bool atLineStart = false;
		private bool getMessageSize = false;
		/// <summary>
		/// Header limit applied in AddHeader; -1 means no limit.
		/// </summary>
		private int maxHeaders = -1;

		private ObjectList recipients = new ObjectList();
		/// <summary>
		/// Index in headers of the header that continuation lines extend, or -1 when the last
		/// header was dropped or the body has begun.
		/// </summary>
		private int lastHeaderIndex = -1;
		private string lastHeaderRawValue = "";

		private string subject = "";
		private string from = "";
		private string date = "";
		private string cc = "";
		private string replyTo = "";
		private string to = "";
		private string charset = "";
		private bool allowTerminationOctetInBody = false;

		private IPop3Listener listener = null;
		private bool populateMessageText = true;
		/// <summary>
		/// Set just before sending a secret so SendCommand logs "********" instead. It is cleared
		/// after that one log entry.
		/// </summary>
		private bool maskNextCommand = false;

		public Pop3Session(object owner, object context)
		    : base(owner, context)
		{
			// When the owner implements IPop3Listener, it gets the events without a separate
			// SetListener call.
			if (owner is IPop3Listener)
			{
				listener = (IPop3Listener) owner;
			}

			wr(ConfigurableBase.CrLfBytes);

			// Any PgpException from wX(110) is swallowed, so construction still completes. etb is
			// then set to the same value 110 that OpenConnection compares DT() against.
			try
			{
				wX(110);
			}
			catch (PgpException)
			{
			}

			etb = 110;
		}

		#region "Listener"
		/// <summary>
		/// Sets the object that receives the session events.
		/// </summary>
		/// <param name="value"></param>
		public override void SetListener(object value)
		{
			// Non-listener values are still passed to the base class, which keeps its own
			// handling.
			if (value is IPop3Listener)
			{
				listener = (IPop3Listener) value;
			}

			base.SetListener(value);
		}

		public override void HandleCommandFlag(int flag)
		{
            // Flag 6 sets base.B before the base class handles the flag.
            if (flag == 6)
            {
                base.B = true;
            }

			base.HandleCommandFlag(flag);
		}
		#endregion

		#region "Configuration"
		/// <summary>
		/// Works as getter and setter. An entry with only a name returns the current value as text.
		/// An entry with a value stores it and returns "" at the end. Unknown keys go to the base
		/// class.
		/// </summary>
		protected internal override string GetSetting(SettingEntry entry)
		{
			if (entry.MatchesKey("MaxHeaders"))
			{
				if (entry.IsNameOnly())
				{
					return maxHeaders.ToString();
				}
				maxHeaders = entry.GetInteger();
			}
			else if (entry.MatchesKey("IncludeHeaders"))
			{
				if (entry.IsNameOnly())
				{
					return includeHeaders.ToString();
				}
				includeHeaders = entry.GetBool();
			}
			else if (entry.MatchesKey("GetMessageSize"))
			{
				if (entry.IsNameOnly())
				{
					return getMessageSize.ToString();
				}
				getMessageSize = entry.GetBool();
			}
			else if (entry.MatchesKey("AuthorizationIdentity"))
			{
				if (entry.IsNameOnly())
				{
					return ((authorizationIdentity ?? ""));
				}
				authorizationIdentity = entry.GetValue();
			}
			else if (entry.MatchesKey("AutoDecodeHeaders"))
			{
				if (entry.IsNameOnly())
				{
					return GetAutoDecode().ToString();
				}
				SetAutoDecode(entry.GetBool());
			}
			else if (entry.MatchesKey("PopulateMessageText"))
			{
				if (entry.IsNameOnly())
				{
					return populateMessageText.ToString();
				}
				populateMessageText = entry.GetBool();
			}
			else if (entry.MatchesKey("charset") || entry.MatchesKey("encoding"))
			{
				if (!entry.IsNameOnly())
				{
					charset = entry.GetValueAsString();
				}
				return base.GetSetting(entry);
			}
			else if (entry.MatchesKey("AllowTerminationOctetInBody"))
			{
				if (entry.IsNameOnly())
				{
					return allowTerminationOctetInBody.ToString();
				}
				allowTerminationOctetInBody = entry.GetBool();
			}
			else
			{
				return base.GetSetting(entry);
			}
			return "";
		}

		public override void Connect()
		{
			RunAction(1);
		}

		public override void Disconnect()
		{
			RunAction(2);
		}

		/// <summary>
		/// RSET runs first, so if it throws, charset keeps its old value.
		/// </summary>
		public override void ResetMessageState()
		{
			RunAction(5);
			charset = "";
		}

		/// <summary>
		/// Resetting receiveState under the lock stops a half-read reply from steering how the next
		/// lines are parsed.
		/// </summary>
		public override void ClearCounters()
		{
			lock (SyncRoot)
			{
				base.ClearCounters();
				receiveState = 0;
			}
		}
		#endregion

		#region "Action"
		/// <summary>
		/// A null command is not logged but is still passed to U. ReadGreeting uses this to get the
		/// server's first line. Replies starting "+ " (SASL continuations) pass the "+" check like
		/// "+OK".
		/// </summary>
		private void SendCommand(string command)
		{
			if (command != null)
			{
				lock (SyncRoot)
				{
					OnLogMessage(0, maskNextCommand ? "********" : command);
					maskNextCommand = false;
				}
			}
			U(command, "\r\n");

			lock (SyncRoot)
			{
				OnLogMessage(1, est);
			}

			// Every reply not starting with "+", such as "-ERR ...", becomes PgpException 171
			// carrying the reply text. Callers rely on this, not on return values, to detect
			// failure.
			if (!est.StartsWith("+", StringComparison.Ordinal))
			{
				throw new PgpException(171, "POP protocol error. " + est + ".");
			}
		}

		/// <summary>
		/// Runs after a GET. The loop visits every header, so when a name repeats, the last one
		/// wins.
		/// </summary>
		private void ApplyKnownHeaders()
		{
			for ( int i = 0; i < headers.Count ; i++ )
			{
				HeaderField field = (HeaderField) headers[i];
				if(field.D("subject"))
				{
					subject = field.g();
				}
				else if(field.D("from"))
				{
					from = field.g();
				}
				else if(field.D("date"))
				{
					date = field.g();
				}
				else if(field.D("cc"))
				{
					cc = field.g();
				}
				else if(field.D("reply-to"))
				{
					replyTo = field.g();
				}
				else if(field.D("to"))
				{
					to = field.g();
				}
			}
		}

		/// <summary>
		/// Called under SyncRoot at the start of a GET. It replaces messageText with an empty
		/// buffer, so the body of the previous message is not carried over.
		/// </summary>
		private void ResetHeaders()
		{
			lastHeaderName = subject = from = date = cc = replyTo = to = "";
			headers.Clear();
			messageText = new ByteBuffer();
		}

		/// <summary>
		/// The lock is held while Jh is called repeatedly. ProcessData sets receiveState to 0 when
		/// the reply ends, which stops the loop. eh(true) and eh(false) bracket the reading.
		/// </summary>
		private void ReadResponseLines()
		{
			lock (SyncRoot)
			{
				eh(true);
				do
				{
					Jh();
				}while( receiveState != 0 );
			}
			eh(false);
		}

		/// <summary>
		/// Parses the "+OK count size" reply. The space search starts at index 5, past the space
		/// after "+OK" at index 3. For "+OK 2 320" the separator is 5; for "+OK 12 3400" it is 6.
		/// int.Parse or long.Parse throws if a piece is not numeric.
		/// </summary>
		private void ReadStatus()
		{
			SendCommand("STAT");
			int separator = est.IndexOf(' ', 5);
			string text = StringUtil.wt(est, 4, separator);
			messageCount = int.Parse(text);
			text = StringUtil.DB(est, separator + 1);
			mailboxSize = long.Parse(text);

		}

		/// <summary>
		/// Called at the start of every action except 0. It reapplies the stored charset to Config
		/// after Config.x().
		/// </summary>
		internal override void FlushCommand()
		{
			base.FlushCommand();
			Config.x();
			Config.Q(charset);
		}
		#endregion

		#region "Actions"
		public void RunAction(int action)
		{
			PerformAction(action);
		}

		/// <summary>
		/// Invoked by Connect or by the other methods in the correct order to 
		/// perform any action in the class.
		/// </summary>
		private void PerformAction(int action)
		{
			string text;
			byte[] response;
			PlainAuthenticator plainAuth;
			DigestAuthenticator2 digestAuth;
			string digestResponse, servicePrincipal;
			OAuth2SaslAuth oauth;
			string oauthCommand, oauthToken, oauthError;

			// Action 0 skips the busy check and the cleanup in finally, and calls JI directly.
			if (action == 0)
			{
				JI();
			}
			else
			{
				// The busy check and setting currentAction happen under one lock, so two threads
				// cannot both start an action.
				lock (SyncRoot)
				{
					if (currentAction != 0)
					{
						throw new PgpException(174, "Busy performing current action.");
					}

					FlushCommand();
	
					currentAction = action;
				}

				try
				{
					switch (action)
					{
						case 1:
							//CONNECT 
							if ( !BY() )
							{
								OpenConnection();
							}

							// esy picks the login method. After any successful login, ReadStatus
							// loads the message count and mailbox size.
							switch(esy)
							{
								case 0: //PLAIN															
									SendCommand("USER " + user);
									SendCommand("PASS " + password);
									break;
								case 1: //CRAM-MD5								
									SendCommand("AUTH CRAM-MD5");								
									//token
									text = StringUtil.DB(est, est.IndexOf(" ", StringComparison.Ordinal) + 1);
									// The challenge is the text after the first space of the "+ "
									// reply. The credentials are combined with it by y and sent as
									// a single line.
									response = y(StringUtil.nx(text), user, password);
									SendCommand(StringUtil.nR(response));
									break;
								case 2: //NTLM								
									SendCommand("AUTH NTLM");
									// NTLM takes two rounds. The first message is built with an
									// empty challenge. The second uses the server challenge taken
									// after the first space of the reply.
									SendCommand(O("NTLM", user, password, Bm(), ""));									
									SendCommand(O("NTLM", user, password, Bm(), StringUtil.DB(est, est.IndexOf(" ", StringComparison.Ordinal) + 1)));
									break;
								case 3: //APOP									
									SendCommand("APOP " + user + " " + GetApopDigest());
									break;
								case 4: //PLAIN SASL									
									plainAuth = new PlainAuthenticator();
									plainAuth.F(1);
									SendCommand("AUTH PLAIN " + plainAuth.pC(user, password, authorizationIdentity));
									break;
								case 5:  //DIGEST-MD5									
									digestAuth = new DigestAuthenticator2();	
									digestAuth.F(1);
									// The service string is "pop/" followed by GetClientId(),
									// which returns Bm().
									digestAuth.y("pop/" + GetClientId());
									SendCommand("AUTH DIGEST-MD5");
									digestAuth.F(StringUtil.DB(est, est.IndexOf(" ", StringComparison.Ordinal) + 1));
									digestResponse = digestAuth.pC(user, password, authorizationIdentity);
									SendCommand(digestResponse.Replace("\r\n", ""));
									// If the server answers the digest response with another
									// continuation, an empty line is sent to finish the exchange.
									if (est.StartsWith("+ ", StringComparison.Ordinal))
									{
										SendCommand("");
									}
									break;
								case 6:  //KERBEROS (GSSAPI/Negotiate)
									servicePrincipal = JS();
									// When JS() gives null or empty, the principal defaults to
									// "POP3/" plus Bm().
									if(servicePrincipal == null || servicePrincipal.Length == 0)
									{
										servicePrincipal = "POP3/" + Bm();
									}
									SendCommand("AUTH GSSAPI");
									SendCommand(O("Kerberos", user, password, servicePrincipal, ""));
									SendCommand(s(StringUtil.DB(est, est.IndexOf(" ", StringComparison.Ordinal) + 1), user));
									break;
								case 7:  //XOAUTH2
									oauth = new OAuth2SaslAuth();
									oauth.F(1);
									oauthCommand = "AUTH XOAUTH2";
									oauthToken = oauth.pC(user, password, authorizationIdentity);
									// Long tokens are sent after a continuation rather than
									// inline. "AUTH XOAUTH2" is 12 characters, so a 242-character
									// token gives 12 + 242 + 2 = 256, which exceeds 255 and splits
									// the command. maskNextCommand hides the token from the log.
									if(oauthCommand.Length + oauthToken.Length + 2 > 255) // CR LF = 2
									{
										SendCommand(oauthCommand);									
										if(est.StartsWith("+ ", StringComparison.Ordinal))
										{
											maskNextCommand = true;
											SendCommand(oauthToken);
										}
									}
									else
									{
										SendCommand(oauthCommand + " " + oauthToken);
									}
									
									// invalid user or invalid tokens
									if(est.StartsWith("+ ", StringComparison.Ordinal))
									{
										// A "+ " reply at this point holds the server's error
										// details. They are trimmed and converted, an empty line
										// is sent, and 171 is thrown with that text.
										oauthError = StringUtil.DB(est, 2);
										oauthError = oauthError.Trim();
										oauthError = StringUtil.nM(StringUtil.x(oauthError));
										SendCommand("");
										throw new PgpException(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + oauthError + ".");
									}
	
									break;								
							}
							// Shared by every login method and reached only when no SendCommand
							// above has thrown.
							ReadStatus();
							break;
						case 2:
							//DISCONNECT 
							if ( BY() )
							{
								// QUIT is attempted only while BY() is true. eA(false) runs even
								// when QUIT throws.
								try
								{
									lock(SyncRoot)
									{
										OnLogMessage(2, "Forcing disconnection from POP server.");
									}
									SendCommand("QUIT");
								}
								finally
								{
									eA(false);
								}
							}
							break;
						case 5:
							//RESET
							SendCommand("RSET");
							break;
						case 4:
							//DELETE
							SendCommand("DELE " + messageNumber);
							ReadStatus();
							break;
						case 3:
							//GET
							recipients.Clear();
							lock (SyncRoot)
							{
								ResetHeaders();
								// For example, messageNumber 3 with topLines 10 sends "TOP 3 10",
								// and topLines 0 sends "RETR 3".
								switch(topLines)
								{
									case -1:
										text = "TOP " + messageNumber + " 0";
										break;
									case 0:
										text = "RETR " + messageNumber;
										break;
									default:
										text = "TOP " + messageNumber + " " + topLines;
										break;
								}
							}
							SendCommand(text);
							
							// The counters are set only after SendCommand succeeds. An error reply
							// throws before any line is read as a header.
							receiveState = 1;
							bytesReceived = 0;
							// w(0L) runs here when headers are included, or later in BeginBody
							// when they are not, so the output starts at whichever part is
							// delivered first. Its errors are recorded and reported, not thrown.
							if(includeHeaders)
							{
								if(base.V.Length != 0)
								{
									try
									{
										w(0L);
									}
									catch(PgpException ex)
									{
										SetError(ex);
										ReportError(ex);
									}
								}
								ReportProgress(1);
							}

							// After the reply ends, the known headers are copied into subject,
							// from and the other fields.
							ReadResponseLines();
                            ApplyKnownHeaders();
							break;
						case 7:
							//LIST
							SendCommand("LIST");
							// State 3 makes ProcessData read each line as "number size"; state 4
							// below reads "number uid".
							receiveState = 3;
							ReadResponseLines();
							break;
						case 8:
							//UIDL
							SendCommand("UIDL");
							receiveState = 4;
							ReadResponseLines();
							break;
						case 9:
							//STAT
							ReadStatus();
							break;
						case 10:
							//LIST (n)
							SendCommand("LIST " + messageNumber);
							break;
						case 11:
							//UIDL (n)
							SendCommand("UIDL " + messageNumber);
							break;
						case 6:
							//NOOP
							if(pendingCommand.Length > 0)
							{
								// Action 6 sends pendingCommand only when it is non-empty.
								SendCommand(pendingCommand);
							}
							break;
					}
				}
				finally
				{
					lock (SyncRoot)
					{
						try
						{
							// An error stored while reading is rethrown here, after the action's
							// own steps. For code 201, N(false, true) is tried first and its
							// exceptions are ignored.
							if (PendingError != null)
							{
								if(PendingError.w() == 201)
								{
									try
									{
										N(false, true);
									}
									catch (PgpException)
									{
									}
								}
								ThrowPendingErrors();
							}
						}
						finally
						{
							// The inner finally clears currentAction and calls Jl even when
							// ThrowPendingErrors throws, so the session is not left busy.
							currentAction = 0;
							Jl();
						}
					}
				}
			}
		}

		internal override void SetPendingAction()
		{
			esa = 3;
		}

		private void OpenConnection()
		{
			// Counters and the APOP timestamp are cleared first. Without that, a greeting with no
			// "<" would leave an older timestamp in place. SetMessageNumber(1) also drops the
			// cached message.
			messageCount = 0;
			mailboxSize = 0;
			apopTimestamp = null;

			OnLogMessage(2, "Connecting to mail server.");
			Bh();
			SetMessageNumber(1);

			bool startTls = false;
			int securityMode = Gv();
			// Mode 0 with DT() equal to 110 is handled as mode 2. The greeting is read on the
			// plain connection, STLS is sent, and then WE() is called.
			if (securityMode == 0 && DT() == 110)
			{
				securityMode = 2;
			}
			switch(securityMode)
			{
				case 0:
					WE();
					break;
				case 2:
					ReadGreeting(); 
					startTls = true;
					SendCommand("STLS");
					WE();
					break;
				case 1:
					WE();
					break;
			}
			// Modes 0 and 1 read the greeting after WE(). Mode 2 has already read it before STLS.
			if(!startTls)
			{
				ReadGreeting();
			}
		}

		private void ReadGreeting()
		{
			SendCommand((string) null);
			// The APOP timestamp starts at the first "<" of the greeting and runs to the following
			// ">", or to the end of the line if there is none. If there is no "<", it stays null
			// and APOP throws.
			int start = est.IndexOf("<", System.StringComparison.Ordinal);
			if (start > -1)
			{
				int end = est.IndexOf(">", start, System.StringComparison.Ordinal);
				apopTimestamp = end > -1 ? est.Substring(start, end + 1 - start) : StringUtil.DB(est, start);
			}
		}

		/// <summary>
		/// Throws 10000 when the greeting had no "&lt;". Otherwise the digest is computed over the
		/// timestamp followed by the password, in two StringUtil.y steps.
		/// </summary>
		private string GetApopDigest()
		{
			if (apopTimestamp == null)
			{
				throw new PgpException(10000, "APOP timestamp not found.");
			}

			string digest = StringUtil.y(8, StringUtil.y(6, apopTimestamp + password));
			return digest;
		}
		#endregion

		#region "Advanced members"
		/// <summary>
		/// Determines whether encoded headers should be automatically decoded. Default true.
		/// </summary>
		public void SetAutoDecode(bool value)
		{
			autoDecodeHeaders = value;
		}

		/// <summary>
		/// Returns whether encoded headers are automatically decoded.
		/// </summary>
		public bool GetAutoDecode()
		{
			bool value = autoDecodeHeaders;
			return value;
		}

		public string GetClientId()
		{
			string value = Bm();
			return value;
		}

		public void SendRaw(string command)
		{
			eI(command);
		}

		public void SetUserName(string value)
		{
			user = ((value == null) ? "" : value);
		}

		public void SetPassword(string value)
		{
			password = ((value == null) ? "" : value);
		}

		public void SetMessageNumber(int value)
		{
			lock(SyncRoot)
			{
				// Values below 1 become 1, for example 0 gives 1. Changing the number also clears
				// the headers and text held for the previous message.
				messageNumber = (value < 1) ? 1 : value;

				headers.Clear();
				messageText = null;
				messageTextLength = 0;
				cachedMessage = null;
			}
		}

		public void SetTopLines(int value)
		{
			// Negative values become 0, which selects RETR in GET.
			topLines = (value > 0) ? value : 0;
		}

		public void SetIncludeHeaders(bool value)
		{
			includeHeaders = value;
		}
		#endregion

		/// <summary>
		/// Only host, port and text reach the listener; detail is not passed on.
		/// </summary>
		public override void ReportInfo(string host, int port, string text, string detail)
		{
			if (listener != null)
			{
				listener.A(host, port, text);
			}
		}

		#region "Event handler overrides"
		public override void OnConnected(int code, string description)
		{
			if (code == 0)
			{
				OnLogMessage(2, "Connected.");
			}
			else
			{
				ReportError(new PgpException(172, "Error communicating with server."));
			}
		}

		public override void OnDisconnected(int code, string description)
		{
			if (code == 0)
			{
				OnLogMessage(2, "Disconnected.");
			}
			else
			{
				ReportError(new PgpException(172, "Error communicating with server."));
			}
		}

		/// <summary>
		/// Marks the switch from headers to body. lastHeaderIndex is reset so that later body lines
		/// cannot be taken as header continuations.
		/// </summary>
		private void BeginBody()
		{
			if (!includeHeaders)
			{
				if(base.V.Length != 0)
				{
					try
					{
						w(0L);
					}
					catch(PgpException ex)
					{
						SetError(ex);
						ReportError(ex);
					}
				}
			}
			atLineStart = true;
			receiveState = 2;
			ReportProgress(1);
			lastHeaderIndex = -1;
			lastHeaderRawValue = "";
		}

		/// <summary>
		/// Receives one reply line, or a piece of one when endOfLine is false. What happens depends
		/// on receiveState.
		/// </summary>
		public override void ProcessData(byte[] data, bool endOfLine)
		{
			// A lone "." while reading headers means the message ended with no blank line.
			// BeginBody moves to state 2, and the same line then reaches the state 2 code, which
			// ends the message.
			if (receiveState == 1 && endOfLine && data.Length == 1 && data[0] == '.')
			{
				BeginBody();
			}

			switch (receiveState)
			{
				case 0:
					base.ProcessData(data, endOfLine);
					break;
				case 1:
					// With includeHeaders, header lines go to the output and to messageText
					// exactly as received, before they are parsed.
					if (includeHeaders)
					{
						try
						{
							F(data, endOfLine ? ConfigurableBase.CrLfBytes : ConfigurableBase.EmptyBytes);
						}
						catch(PgpException ex)
						{
							SetError(ex);
							ReportError(ex);
						}
						if(messageText != null && populateMessageText)
						{
							messageText.Put(data).Append(endOfLine ? ConfigurableBase.CrLfBytes : ConfigurableBase.EmptyBytes);
						}
					}

					// A header is parsed only once its line is complete. Pieces before that were
					// only copied above.
					if (!endOfLine)
					{
						break;
					}

					// The empty line between headers and body.
					if (data.Length == 0)
					{
						// eta[1].h is reduced only when it is at least as large as the amount
						// subtracted, so this step never drives it below zero.
						if (eta[1].h >= Dr().Length)
						{
							eta[1].h -= Dr().Length;
						}
						BeginBody();
						break;
					}

					if (eta[1].h >= data.Length + Dr().Length)
					{
						eta[1].h -= (data.Length + Dr().Length);
					}

					// Each line is split into a name and a value. A continuation line gives an
					// empty name. The raw value is kept so AddHeader can spot adjacent encoded
					// words.
					string header = StringUtil.nM(data);
					string name = HeaderReader.ExtractName(header);
					string value = HeaderReader.ExtractValue(header);
					string originalValue = value;
					if (autoDecodeHeaders)
					{
						value = Config.g(value);
					}

					AddHeader(name, value, originalValue);

					// TO and CC values add recipients, with kind 0 for To and 1 for Cc.
					if (name.Length > 0)
					{
						if (StringUtil.DP(name, "TO"))
						{
							RecipientListHelper.O(recipients, value, 0);
						}
						else if (StringUtil.DP(name, "CC"))
						{
							RecipientListHelper.O(recipients, value, 1);
						}
					}
					else if (value.Length > 0 && lastHeaderIndex > -1)
					{
						// A folded To or Cc line makes the full value of the header it extends be
						// passed to RecipientListHelper.O again.
						try
						{
							HeaderField field = (HeaderField) headers[lastHeaderIndex];
							if (StringUtil.DP("TO", field.O()))
							{
								RecipientListHelper.O(recipients, field.g(), 0);
							}
							else if (StringUtil.DP("CC", field.O()))
							{
								RecipientListHelper.O(recipients, field.g(), 1);
							}
						}
						catch(PgpException ex)
						{
							SetError(ex);
							ReportError(ex);
						}
					}

					if (name.Length > 0)
					{
						lastHeaderName = name;
					}

					// This tests lastHeaderName rather than name, so folded Content-Type lines
					// also update Config and the encoding of messageText.
					if (StringUtil.DP(lastHeaderName, "Content-Type"))
					{
						Config.i(value);
						if (messageText != null)
						{
							messageText.SetEncoding(Config.a());
						}
					}
					break;
				case 2:
					int length = data.Length;
					// Dot-stuffing is handled only at the start of a line. ".." becomes ".", and a
					// line of just "." ends the message.
					if (atLineStart && length > 0 && data[0] == '.')
					{
						length--;
						// Ends the message, unless allowTerminationOctetInBody is set and
						// UnsupportedFeatures.YfC() is true. Setting receiveState to 0 stops
						// ReadResponseLines, and SyncRoot is pulsed.
						if (length == 0 && !(allowTerminationOctetInBody && UnsupportedFeatures.YfC()))
						{
							base.GetError();
							OnComplete(1);
							receiveState = 0;
							SystemUtil.PulseAll(SyncRoot);
							return;
						}
						else if (!allowTerminationOctetInBody || length > 0)
						{
							// Drops the first '.' by copying the other length bytes into a new
							// array.
							byte[] original = data;
							data = new byte[length];
							IoUtil.CopyArray(original, 1, data, 0, length);
						}
					}
					// A piece without a line end means the next piece continues the same line, so
					// a '.' at its start is body text.
					atLineStart = endOfLine;
					bytesReceived += length;
					if (endOfLine)
					{
						bytesReceived += 2;
					}
					try
					{
						F(data, endOfLine ? ConfigurableBase.CrLfBytes : ConfigurableBase.EmptyBytes);
					}
					catch(PgpException ex)
					{
						SetError(ex);
						ReportError(ex);
					}
					if (messageText != null && populateMessageText)
					{
						messageText.Put(data).Append(endOfLine ? ConfigurableBase.CrLfBytes : ConfigurableBase.EmptyBytes);
					}
					// When Config reports an encoding, the listener gets the bytes after
					// conversion. Output and messageText keep the bytes as received.
					if (Config.a().Length > 0)
					{
						data = StringUtil.nx(Config.T(data));
					}
					NotifyData(1, bytesReceived, data, endOfLine);
					break;
				// Any exception while parsing "number size", from a line that is not two numeric
				// fields, sets receiveState to 0. That ends the ReadResponseLines loop. UIDL lines
				// below are handled the same way.
				case 3:
					string info = Config.T(data);
					int index = info.IndexOf(' ');
					try
					{
						int number = int.Parse(StringUtil.wt(info, 0, index));
						int size = int.Parse(StringUtil.DB(info, index + 1));
						OnSizeReceived(number, size);
					}
					catch(Exception)
					{
						receiveState = 0;
					}
					break;
				case 4:
					info = Config.T(data);
					index = info.IndexOf(' ');
					try
					{
						int number = int.Parse(StringUtil.wt(info, 0, index));
						string uid = StringUtil.DB(info, index + 1);
						OnUniqueId(number, uid);
					}
					catch(Exception)
					{
						receiveState = 0;
					}
					break;
			}
		}

		public override void ReportProgress(int direction)
		{
			if (listener != null)
			{
				listener.S(direction);
			}
		}

		public void NotifyData(int direction, long position, byte[] data, bool endOfLine)
		{
			if (listener != null)
			{
				listener.Y(direction, position, eta[direction].g(position), data, endOfLine);
			}
		}

		public override void OnDataReceived(int direction, long position, byte[] data)
		{
			if (listener != null)
			{
				listener.Y(direction, position, eta[direction].g(position), data, false);
			}
		}

		public override void OnComplete(int direction)
		{
			if (listener != null)
			{
				listener.o(direction);
			}
		}

		public override void OnStatus(int code, string description)
		{
			if (listener != null)
			{
				listener.o(code, description);
			}
		}

		public virtual void OnSizeReceived(int number, int size)
		{
           if (listener != null)
			{
				listener.h(number, "", size);
			}
		}
		
		public virtual void OnUniqueId(int number, string uid)
		{
			if (listener != null)
			{
				listener.h(number, uid, 0);
			}
		}


		public override void OnLogMessage(int level, string message)
		{
			if (listener != null)
			{
				listener.S(level, message);
			}
		}

		public virtual void AddHeader(string name, string value, string rawValue)
		{
			HeaderField field;
			// With maxHeaders == -1 there is no limit. A continuation is still added when Count
			// equals maxHeaders, so the last allowed header keeps its folded lines; those of a
			// dropped header are dropped too. A new header is accepted only while Count < maxHeaders.
			if (name.Length == 0
				&& (maxHeaders == -1
					|| (headers.Count <= maxHeaders && lastHeaderIndex > -1 && lastHeaderIndex == headers.Count - 1)))
			{
				// ListHelper.a(headers) gives the field the continuation is added to.
				field = (HeaderField) ListHelper.a(headers);
				rawValue = rawValue.Trim();
				// When autoDecodeHeaders is on, an encoded word ending "?=" followed on the next
				// line by one starting "=?" is joined with no gap. RFC 2047 ignores whitespace
				// between adjacent encoded words. Other continuations go through field.M.
				if (autoDecodeHeaders && lastHeaderRawValue.EndsWith("?=", StringComparison.Ordinal) && rawValue.StartsWith("=?", StringComparison.Ordinal))
				{
					field.a(field.g() + value);
				}
				else
				{
					field.M(value);
				}
			}
			else if (maxHeaders == -1 || headers.Count < maxHeaders)
			{
				// A new header becomes the target for the continuation lines after it.
				headers.Add(new HeaderField(name, value));
				lastHeaderIndex = headers.Count - 1;
			}
			else
			{
				lastHeaderIndex = -1;
			}
			// Stored for every line, including dropped ones, so the encoded-word test always
			// compares with the line just before.
			lastHeaderRawValue = rawValue;

			// The listener gets every line, including continuations with an empty name and headers
			// dropped by maxHeaders.
			if (listener != null)
			{
				listener.C(name, value);
			}
		}
		#endregion

		protected internal static byte[] plusBytes = StringUtil.nF("+");
		protected internal static byte[] stlsCommandBytes = StringUtil.nF("STLS\r\n");
	}

	/// <summary>
	/// Holds the server, port, mode and credentials for a proxy. UpdateAuthorizationHeader rebuilds
	/// the Basic header whenever the user name or password changes.
	/// </summary>
	internal sealed class ConnectionSettings : AuthenticationBase2
	{
		public string authorizationHeader = "";
		private string password = "";

		public ConnectionSettings()
		{
		}

		public ConnectionSettings(string server, int port)
		    : this(server, port, "", "", 0, false)
		{
		}

		/// <summary>
		/// SetPassword runs before SetUserName. The header is built by the second call, once both
		/// values are in place.
		/// </summary>
		public ConnectionSettings(string server, int port, string userName, string userPassword, int mode, bool useProxy)
		{
			SetServer(server);
			SetPassword(userPassword);
			SetPort(port);
			this.SetMode(mode);
			SetUserName(userName);
			this.SetUseProxy(useProxy);
		}

		#region "Advanced members"
		public string GetAuthMethodName()
		{
			string name = AuthMethodToString(this.authMethod);
			return name;
		}

		/// <summary>
		/// Returns the authentication mechanism used with the proxy server.
		/// </summary>
		public int GetAuthMethod()
		{
			int value = this.authMethod;
			return value;
		}

		/// <summary>
		/// Returns the authorization header sent to the proxy server.
		/// </summary>
		public string GetAuthorizationHeader()
		{
			string value = authorizationHeader;
			return value;
		}

		/// <summary>
		/// Returns the password used for authentication.
		/// </summary>
		public string GetPassword()
		{
			string value = password;
			return value;
		}

		public int GetPort()
		{
			int value = port;
			return value;
		}

		public string GetServer()
		{
			string value = server;
			return value;
		}

		public int GetMode()
		{
			int value = mode;
			return value;
		}

		/// <summary>
		/// Mode 0 with useDefault gives 3; any other mode is returned unchanged.
		/// </summary>
		public int GetEffectiveMode(bool useDefault)
		{
			int value;
			if (mode == 0 && useDefault)
			{
				value = 3;
			}
			else
			{
				value = mode;
			}
			return value;
		}

		public string GetUserName()
		{
			string value = userName;
			return value;
		}

		public bool UsesProxy()
		{
			bool value = useProxy;
			return value;
		}

		public void SetAuthMethod(int value)
		{
			// A change of method clears the stored header. Switching to 3 also clears the
			// credentials. The header is rebuilt only on the next SetUserName or SetPassword.
			if (this.authMethod != value)
			{
				authorizationHeader = "";
                if(value == 3) // none
                {
				    userName = password = "";
                }
			}
			this.authMethod = value;
		}

		/// <summary>
		/// Sets authMethod directly rather than through SetAuthMethod, so the header just stored is
		/// not cleared.
		/// </summary>
		public void SetPreauthorization(string value)
		{
			authorizationHeader = value == null ? "" : value;
			this.authMethod = 2;
		}

		public void SetPassword(string value)
		{
			password = StringUtil.s(value);
			UpdateAuthorizationHeader();
		}

		public void SetPort(int value)
		{
			port = value;
		}

		public void SetServer(string value)
		{
			server = (value != null) ? value : "";
		}

		public void SetMode(int value)
		{
			mode = value;
		}

		public void SetUserName(string value)
		{
			userName = StringUtil.s(value);
			UpdateAuthorizationHeader();
		}

		public void SetAllowFallback(bool value)
		{
			allowFallback = value;
		}

		public void SetDomain(string value)
		{
			domain = value;
		}

		public string GetDomain()
		{
			string value = domain;
			return value;
		}

		public void SetUseProxy(bool value)
		{
			useProxy = value;
		}
		#endregion

		#region "Static methods"
		/// <summary>
		/// Names for the method numbers used by SetAuthMethod; any other number gives "".
		/// </summary>
		public static string AuthMethodToString(int method)
		{
			string name;

			switch (method)
			{
				case 0:
					name = "Basic";
					break;
				case 1:
					name = "Digest";
					break;
				case 2:			
					name = "Proprietary";
					break;
				case 3:
					name = "None";
					break;
				case 4:
					name = "NTLM";
					break;
				case 5:
					name = "Negotiate";
					break;
				case 6:
					name = "Automatic";
					break;
				default:
					name = "";
					break;
			}

			return name;
		}

		public static string GetCredentialsFor(string target, ByteBuffer2 buffer)
		{
			string credentials;

			// On platforms other than Windows, no lookup is made and "" is returned.
			if (ConfigurableBase.IsWindowsPlatform())
			{
				credentials = CredentialProvider.N(target, buffer);
			}
			else
			{
				credentials = "";
			}

			return credentials;
		}

		private const string InternetSettingsKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";

		/// <summary>
		/// Reads ProxyEnable under the Internet Settings key, and only the exact string "1" counts
		/// as enabled. Read errors give false, or become PgpException code 0 when throwOnError is
		/// set.
		/// </summary>
		public static bool IsProxyEnabled(bool throwOnError)
		{
			try
			{
				return RegistryReader.K(InternetSettingsKey, "ProxyEnable").Equals("1");
			}
			catch (System.Exception ex)
			{
				if(throwOnError)
				{
				    throw new PgpException(0, PgpException.c(ex));
				}
			}
			return false;
		}

		public static string GetProxyServer(bool throwOnError)
		{
			try
			{
				return RegistryReader.K(InternetSettingsKey, "ProxyServer");
			}
			catch (System.Exception ex)
			{
				if(throwOnError)
				{
				    throw new PgpException(0, PgpException.c(ex));
				}
			}
			return "";
		}

		/// <summary>
		/// The bypass list is ProxyOverride from the same key. Any failure means not bypassed.
		/// </summary>
		public static bool IsProxyBypassed(string host, int port, string scheme)
		{
			try
			{
				string bypassList = RegistryReader.K(InternetSettingsKey, "ProxyOverride");
				return MatchesBypassList(bypassList, host, port, scheme);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Entries are separated by ';', trimmed and lowercased. Checks run in order: the scheme,
		/// the port as text, the exact host, then wildcard patterns. The first match returns true,
		/// and any exception returns false.
		/// </summary>
		public static bool MatchesBypassList(string bypassList, string host, int port, string scheme)
		{
			try
			{
				if (bypassList == null || bypassList.Trim().Length < 1)
				{
					return false;
				}

				var entries = bypassList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < entries.Length; i++)
				{
					entries[i] = entries[i].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				if (entries.Length == 0)
				{
					return false;
				}

				if (scheme != null && scheme.Trim().Length > 0)
				{
					scheme = scheme.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (!scheme.EndsWith("://", StringComparison.Ordinal))
					{
						scheme += "://";
					}
					for (int i = 0; i < entries.Length; i++)
					{
						if (entries[i].Equals(scheme))
						{
							return true;
						}
					}
				}

				// A bare port entry matches; for example, entry "8080" matches port 8080.
				if (port > 0)
				{
					for (int i = 0; i < entries.Length; i++)
					{
						if (entries[i].Equals(port + ""))
						{
							return true;
						}
					}
				}

				if (host != null && host.Trim().Length > 0)
				{
					host = host.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					for (int i = 0; i < entries.Length; i++)
					{
						if (entries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(host))
						{
							return true;
						}

						// Only entries containing '*' go through this matcher. A plain entry has
						// to equal the host exactly.
						if (entries[i].Contains("*"))
						{
							bool matched = false;
							string remaining = host;
							string pattern = entries[i];
							// Runs while both host and pattern have text left. Running out of
							// either leaves matched false, so a non-empty pattern is not matched
							// by an empty rest of host.
							while (remaining.Length > 0 && pattern.Length > 0)
							{
								if (pattern == "*")
								{
									matched = true;
									break;
								}

								// A run of '*' is skipped, and the following literal text must
								// appear somewhere in the rest of the host. For example,
								// "*.example.com" finds ".example.com" in "mail.example.com", and
								// the remaining text is then compared as a literal.
								if (pattern[0] == '*')
								{
									while (pattern.Length > 0 && pattern[0] == '*')
									{
										pattern = StringUtil.DB(pattern, 1);
									}
									if (pattern.Length == 0)
									{
										matched = true;
										break;
									}

									int index = pattern.IndexOf("*", StringComparison.Ordinal);
									string fixedPart = (index < 0) ? pattern : StringUtil.wt(pattern, 0, index);
									int found = remaining.IndexOf(fixedPart, StringComparison.Ordinal);
									if (found < 0)
									{
										break;
									}
									remaining = StringUtil.DB(remaining, found);
								}
								else
								{
									// Without another '*', the rest of the pattern has to equal
									// the rest of the host. Otherwise the literal part before the
									// next '*' must match at the current position.
									int index = pattern.IndexOf("*", StringComparison.Ordinal);
									if (index < 0)
									{
										matched = pattern.Equals(remaining);
										break;
									}
									else if (StringUtil.wt(remaining, 0, index).Equals(StringUtil.wt(pattern, 0, index)))
									{
										remaining = StringUtil.DB(remaining, index);
										pattern = StringUtil.DB(pattern, index);
									}
									else
									{
										break;
									}
								}
							}
							if (matched)
							{
								return true;
							}
						}
					}
				}

				return false;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		#endregion

		// Member variables
		private int port = 80;
		private string server = "";
		private int mode = 0;
		private string userName = "";
		private int authMethod = 0;
		private string domain = "";

		private bool useProxy = false;
		/// <summary>
		/// Stored by SetAllowFallback; the shown code does not read it.
		/// </summary>
		private bool allowFallback = true;

		/// <summary>
		/// An empty user name clears the header and returns. An empty password clears it too, but
		/// with method 0 the header is still rebuilt. For user "a" and no password, it becomes
		/// "Basic " plus StringUtil.y(1, "a:"). Methods 1 to 4 leave the header as it is.
		/// </summary>
		private void UpdateAuthorizationHeader()
		{
			if (userName.Length == 0 || password.Length == 0)
			{
				authorizationHeader = "";
				if (userName.Length == 0)
				{
					return;
				}
			}

			switch (this.authMethod)
			{
				case 0:
					authorizationHeader = "Basic " + StringUtil.y(1, userName + ":" + password);
					break;
				case 1:
					break;
				case 2:
					break;
				case 3:
					break;
				case 4:
					break;
			}
		}
		/// <summary>
		/// Returns a new object that is a copy of the current instance.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// MemberwiseClone copies each field shallowly, so the copy shares the same string
			// instances.
			object copy = this.MemberwiseClone();
			return copy;
		}
	}
}
