/*
 * Builds the headers of a plain-text mail message from its settings, then drives an SMTP
 * conversation with a server: the greeting, EHLO or HELO, optional STARTTLS, one of several AUTH
 * exchanges, then MAIL, SAML, SOML or SEND, one RCPT TO per recipient, DATA and the closing dot.
 * Public calls such as Connect, SendMail and Disconnect go through RunAction. Under the SyncRoot
 * lock it refuses to start while another action is running, then runs the step and, in a finally
 * block, rethrows any pending error and sets currentAction back to 0. Every command passes through
 * SendAndReadReply, which either writes it to a queue stream or reads reply lines until a final
 * one. Log, progress and status events go to an optional SmtpEventListener given as the
 * constructor's first argument. MessageBody is a small cloneable holder for a file path or an
 * in-memory byte array, with a content type and a charset.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;

namespace ConnectionProperties
{
	/// <summary>
	/// Holds one message part, either by path (string constructor) or as in-memory bytes (byte[]
	/// constructor), together with a content type and a charset handed to MailMessageBase.
	/// </summary>
	internal sealed class MessageBody : MailMessageBase
	{
		//In Memory attachment.

		protected internal byte[] BodyBytes = null;

		/// <summary>
		/// Chains to the path constructor with three empty strings, so a default instance has no
		/// path, type or charset and BodyBytes stays null.
		/// </summary>
		public MessageBody () : this ("", "", "")
		{
		}

		public MessageBody (string pFile, string pContentType, string pCharset) : base (pFile, pContentType, pCharset)
		{
		}
		//Set the path

		public MessageBody (byte[] pData, string pContentType, string pCharset) : base (pContentType, pContentType, pCharset)
		{
			// Only the array reference is stored, so later changes the caller makes to pData show
			// through GetBytes, which returns this same reference.
			this.BodyBytes = pData;
		}
		//set the data

		public string GetText ()
		{
			string result = this.N ();
			return result;
		}

		public byte[] GetBytes ()
		{
			byte[] result = this.BodyBytes;
			return result;
		}

		public override object Clone ()
		{
			// MemberwiseClone makes a shallow copy, so the clone and the original share one
			// BodyBytes array.
			object result = this.MemberwiseClone ();
			return result;
		}
	}

	internal class SmtpSender : HttpClientBase
	{
		/// <summary>
		/// Zero means idle. RunAction stores the running action code here (1 connect, 2 disconnect,
		/// 3 MAIL, 4 reset, 5 EXPN, 6 VRFY, 7 SAML, 8 SOML, 9 SEND, 10 custom command) and clears
		/// it in its finally block.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Fold width passed to the header encoders by FormatHeader when foldHeaders is true, and
		/// also used for the EXPN and VRFY lines.
		/// </summary>
		private int maxLineLength = 72;
		private bool useEhlo = true;
		private bool stopOnToErrors = true;
		private bool stopOnCcErrors = true;
		private bool stopOnBccErrors = false;
		private string fromAddress = "";
		private string replyTo = "";
		private string subject = "";
		private string otherHeaders = "";
		private string bodyText = "";
		private string helloName = "";
		private string customCommand = "";
		private string user = "";
		private string password = "";
		private string returnPath = "";
		/// <summary>
		/// When non-null, send actions skip EnsureConnected and SendAndReadReply writes each
		/// command to this stream in place of the server, without reading any reply.
		/// </summary>
		private BodyStream queueStream = null;
		private bool keepQueue = false;
		/// <summary>
		/// When true and a queue stream is set, SendAndReadReply drops queued command lines
		/// entirely instead of writing them.
		/// </summary>
		private bool skipQueueWrite = false;
		/// <summary>
		/// A null value marks the encoded body as stale. GetBodyBytes then rebuilds it from
		/// bodyText with the configured encoding.
		/// </summary>
		private byte[] bodyBytes = ConfigurableBase.EmptyBytes;
		private string returnReceiptTo = "";
		private string dispositionNotificationTo = "";
		private int priority = 0;
		private int importance = 0;
		private int sensitivity = 0;
		private SmtpEventListener listener = null;
		/// <summary>
		/// The "*" marker means the Date header is generated. Any other value is sent verbatim, and
		/// an empty value omits the header.
		/// </summary>
		private string dateHeader = "*";
		private string generatedDate = "";
		/// <summary>
		/// The same marker rule as dateHeader, applied to Message-Id. The generated id is kept in
		/// generatedMessageId.
		/// </summary>
		private string messageIdHeader = "*";
		private string generatedMessageId = "";
		private bool allowEmptyTo = false;
		/// <summary>
		/// Entries are LabeledValue items whose priority marks the list: 0 for To, 1 for Cc, 2 for
		/// Bcc, as set by the three address setters.
		/// </summary>
		private ObjectList recipients = new ObjectList ();
		private ObjectList parsedHeaders = new ObjectList ();
		private string headersText = "";
		private bool foldHeaders = true;
		private bool sendReset = true;
		private string authorizationIdentity = "";
		private string messageIdAlgorithm = "SHA1";
		private bool addBccHeader = false;
		/// <summary>
		/// While true, SendAndReadReply logs a placeholder instead of the command text. It is set
		/// only for the duration of SendCredentialLine.
		/// </summary>
		private bool hideLoggedLine = false;
		/// <summary>
		/// The last buffer passed to OnDataReceived. Reading the TransferText option returns it as
		/// a string.
		/// </summary>
		protected internal byte[] transferBytes = ConfigurableBase.EmptyBytes;

		public SmtpSender (object pRuntimeLicense, Object SecurityObject) : base (pRuntimeLicense, SecurityObject)
		{
			// The first constructor argument does double duty: when it is a SmtpEventListener, it
			// also becomes the target of every event callback.
			bool flag = !(pRuntimeLicense is SmtpEventListener);
			if (!flag) {
				this.listener = (SmtpEventListener)pRuntimeLicense;
			}
			this.InitDefaults ();
		}

		public override void ResetOnInit ()
		{
			this.InitDefaults ();
		}

		//
		// Initializes certain properties to their default values.
		//
		private void InitDefaults ()
		{
			this.currentAction = 0;
			this.maxLineLength = 72;
			this.useEhlo = true;
			this.stopOnToErrors = true;
			this.stopOnCcErrors = true;
			this.stopOnBccErrors = false;
			this.fromAddress = "";
			this.replyTo = "";
			this.subject = "";
			this.otherHeaders = "";
			this.bodyText = "";
			this.helloName = "";
			this.customCommand = "";
			this.user = "";
			this.password = "";
			this.returnPath = "";
			this.queueStream = null;
			this.keepQueue = false;
			this.bodyBytes = ConfigurableBase.EmptyBytes;
			this.returnReceiptTo = "";
			this.dispositionNotificationTo = "";
			this.priority = 0;
			this.importance = 0;
			this.sensitivity = 0;
			this.dateHeader = "*";
			this.generatedDate = "";
			this.messageIdHeader = "*";
			this.generatedMessageId = "";
			this.allowEmptyTo = false;
			this.recipients = new ObjectList ();
			this.parsedHeaders = new ObjectList ();
			this.headersText = "";
			this.foldHeaders = true;
			this.sendReset = true;
			this.addBccHeader = false;
			this.authorizationIdentity = "";
			this.messageIdAlgorithm = "SHA1";
			this.wr (ConfigurableBase.CrLfBytes);
			// Any PgpException from these two calls is swallowed, so initialization still reaches
			// ResetSession.
			try {
				this.er (4096);
				this.wX (25);
			} catch (PgpException) {
			}
			this.ResetSession ();
			this.etb = 25;
		}

		public override void HandleCode (int pID)
		{
			bool flag = !(pID == 6);
			if (!flag) {
				base.B = true;
			}
			base.HandleCode (pID);
		}

		/// <summary>
		/// Each key works as a getter or a setter. With a name only, the current value is returned
		/// as text, and booleans come out as "True" or "False" through string.Concat. With a value,
		/// the field is set and the method falls through to return an empty string. Keys that match
		/// nothing here are passed to the base class.
		/// </summary>
		protected internal override string GetOrSetOption (SettingEntry entry)
		{
			string result;
			bool flag = !entry.MatchesKey ("KeepQueue");
			if (!flag) {
				flag = !entry.IsNameOnly ();
				if (!flag) {
					result = string.Concat (this.keepQueue);
					return result;
				}
				this.keepQueue = entry.GetBool ();
			} else {
				flag = !entry.MatchesKey ("MaxHeaderLength");
				if (!flag) {
					flag = !entry.IsNameOnly ();
					if (!flag) {
						result = string.Concat (this.GetMaxLineLength ());
						return result;
					}
					this.SetMaxLineLength (entry.GetInteger ());
				} else {
					flag = !entry.MatchesKey ("AllowEmptyTo");
					if (!flag) {
						flag = !entry.IsNameOnly ();
						if (!flag) {
							result = string.Concat (this.GetAllowEmptyTo ());
							return result;
						}
						this.SetAllowEmptyTo (entry.GetBool ());
					} else {
						flag = !entry.MatchesKey ("Hello");
						if (!flag) {
							flag = !entry.IsNameOnly ();
							if (!flag) {
								result = (this.GetHelloName () ?? "");
								return result;
							}
							this.SetHelloName (entry.GetValue ());
						} else {
							flag = !entry.MatchesKey ("StopOnBccErrors");
							if (!flag) {
								flag = !entry.IsNameOnly ();
								if (!flag) {
									result = string.Concat (this.stopOnBccErrors);
									return result;
								}
								this.stopOnBccErrors = entry.GetBool ();
							} else {
								flag = !entry.MatchesKey ("StopOnToErrors");
								if (!flag) {
									flag = !entry.IsNameOnly ();
									if (!flag) {
										result = string.Concat (this.stopOnToErrors);
										return result;
									}
									this.stopOnToErrors = entry.GetBool ();
								} else {
									flag = !entry.MatchesKey ("StopOnCcErrors");
									if (!flag) {
										flag = !entry.IsNameOnly ();
										if (!flag) {
											result = string.Concat (this.stopOnCcErrors);
											return result;
										}
										this.stopOnCcErrors = entry.GetBool ();
									} else {
										flag = !entry.MatchesKey ("OtherHeaders");
										if (!flag) {
											flag = !entry.IsNameOnly ();
											if (!flag) {
												result = this.GetOtherHeaders ();
												return result;
											}
											this.SetOtherHeaders (entry.GetValueAsString ());
										} else {
											flag = !entry.MatchesKey ("ReturnPath");
											if (!flag) {
												flag = !entry.IsNameOnly ();
												if (!flag) {
													result = this.GetReturnPath ();
													return result;
												}
												this.SetReturnPath (entry.GetValueAsString ());
											} else {
												flag = !entry.MatchesKey ("FoldHeaders");
												if (!flag) {
													flag = !entry.IsNameOnly ();
													if (!flag) {
														result = string.Concat (this.foldHeaders);
														return result;
													}
													this.foldHeaders = entry.GetBool ();
												} else {
													flag = !entry.MatchesKey ("AuthorizationIdentity");
													if (!flag) {
														flag = !entry.IsNameOnly ();
														if (!flag) {
															result = (this.authorizationIdentity ?? "");
															return result;
														}
														this.authorizationIdentity = entry.GetValue ();
													} else {
														flag = !entry.MatchesKey ("MessageIdAlgorithm");
														if (!flag) {
															flag = !entry.IsNameOnly ();
															if (!flag) {
																result = this.messageIdAlgorithm;
																return result;
															}
															this.messageIdAlgorithm = entry.GetValue ();
														} else {
															flag = !entry.MatchesKey ("SendRSET");
															if (!flag) {
																flag = !entry.IsNameOnly ();
																if (!flag) {
																	result = string.Concat (this.sendReset);
																	return result;
																}
																this.sendReset = entry.GetBool ();
															} else {
																// MessageHeadersString and TransferText are
																// read-only here. If either is given a value, it
																// fails both checks, misses AddBCcHeader and falls
																// to base.GetOrSetOption.
																flag = !entry.MatchesKey ("MessageHeadersString") || !entry.IsNameOnly ();
																if (!flag) {
																	// Reading the headers does an unforced build, so
																	// Date and Message-Id reflect the last forced build
																	// (empty before the first send).
																	result = this.GetHeaders ();
																	return result;
																}
																flag = !entry.MatchesKey ("TransferText") || !entry.IsNameOnly ();
																if (!flag) {
																	result = StringUtil.nM (this.transferBytes);
																	return result;
																}
																flag = !entry.MatchesKey ("AddBCcHeader");
																if (!flag) {
																	flag = !entry.IsNameOnly ();
																	if (!flag) {
																		result = string.Concat (this.addBccHeader);
																		return result;
																	}
																	this.addBccHeader = entry.GetBool ();
																} else {
																	result = base.GetOrSetOption (entry);
																	return result;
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
			// Reached only after a setter branch, so setting an option always returns an empty
			// string.
			result = "";
			return result;
		}

		public override void Connect ()
		{
			// Connect, Disconnect and SendMail are thin wrappers that run actions 1, 2 and 3
			// through the locked RunAction path.
			this.RunAction (1);
		}

		public override void Disconnect ()
		{
			this.RunAction (2);
		}

		public virtual void SendMail ()
		{
			this.RunAction (3);
		}

		/// <summary>
		/// Sends a line and logs what est holds afterwards, but never checks the reply code. It is
		/// used only to end a failed XOAUTH2 exchange.
		/// </summary>
		private void SendRawLine (string pLine)
		{
			this.OnLog (0, pLine);
			this.U (pLine, "\r\n");
			this.OnLog (1, this.est);
		}

		internal void SendLine (string pIn)
		{
			this.SendAndReadReply (pIn, null);
		}

		private void SendCredentialLine (string pIn)
		{
			// The finally block restores normal logging even when the server rejects the
			// credential and SendLine throws.
			this.hideLoggedLine = true;
			try {
				this.SendLine (pIn);
			} finally {
				this.hideLoggedLine = false;
			}
		}

		/// <summary>
		/// Reply handling, judged by the first character of est. Lines starting with '1' and "2xx-"
		/// continuation lines keep the loop reading. A final "2xx " line, any bare "2xx" of three
		/// characters or fewer, and any '3' reply end the call. An empty reply or any other first
		/// character throws 161. For example, "250-SIZE 1000" reads on, "250 OK" returns, "354
		/// Start" returns and "550 No" throws.
		/// </summary>
		internal void SendAndReadReply (string pIn, BodyStream pQueue)
		{
			// A null command is not logged, but it still goes to U. EnsureConnected relies on this
			// to read the server greeting.
			bool flag = pIn != null;
			if (flag) {
				this.OnLog (0, this.hideLoggedLine ? "[credentials hidden]" : pIn);
			}
			// In queue mode the command plus CRLF is written as bytes and the method returns
			// without reading a reply. IOExceptions become PgpException 304.
			flag = (pQueue != null);
			if (flag) {
				flag = this.skipQueueWrite;
				if (!flag) {
					try {
						pQueue.Vm (StringUtil.nx (pIn + "\r\n"));
					} catch (System.IO.IOException ex) {
						throw new PgpException (304, ex.Message);
					}
				}
				return;
			}
			this.U (pIn, "\r\n");
			while (true) {
				this.OnLog (1, this.est);
				int length = this.est.Length;
				bool failed = false;
				if (length > 0) {
					switch (this.est [0]) {
					case '1':
						break;
					case '2':
						if (length <= 3) {
							return;
						}
						// During EXPN (action 5), each 2xx line's text after its first four
						// characters is passed to LogMessage, so every expanded address reaches
						// the listener.
						if (this.currentAction == 5) {
							this.LogMessage (StringUtil.DB (this.est, 4));
						}
						if (this.est [3] != '-') {
							return;
						}
						break;
					case '3':
						return;
					default:
						failed = true;
						break;
					}
				} else {
					failed = true;
				}
				if (failed) {
					throw new PgpException (161, "SMTP protocol error. " + this.est + ".");
				}
				// After a '1' line or a continuation line, Bu is called and the loop examines est
				// again.
				this.Bu ();
			}
		}

		//
		// Sends the commands necessary for the client to identify itself to the
		// server.
		//
		private void SendHello (string clientName)
		{
			// With useEhlo set, EHLO is tried first, and any exception, including a 5xx reply,
			// makes it fall back to HELO. With useEhlo cleared, HELO is sent directly.
			bool flag = this.useEhlo;
			if (flag) {
				try {
					this.SendLine ("EHLO " + clientName);
					return;
				} catch (System.Exception) {
					this.SendLine ("HELO " + clientName);
					return;
				}
			}
			this.SendLine ("HELO " + clientName);
		}

		private string ExtractAddress (string pRecipient)
		{
			int num = pRecipient.IndexOf ('<') + 1;
			int num2 = pRecipient.IndexOf ('>');
			bool flag = num2 == -1;
			if (flag) {
				num2 = pRecipient.Length;
			}
			flag = (num2 - num > 256);
			if (flag) {
				num2 = num + 256;
			}
			string result = StringUtil.wt (pRecipient, num, num2);
			return result;
		}

		private ObjectList ParseHeaderList (string pInternalHeaders)
		{
			ObjectList list = new ObjectList ();
			HeaderReader.ParseHeaders (list, pInternalHeaders);
			ObjectList result = list;
			return result;
		}

		/// <summary>
		/// Uses an unforced build, so reading headers never regenerates Date or Message-Id.
		/// </summary>
		public string GetHeaders ()
		{
			this.BuildHeaders (false);
			string result = this.headersText;
			return result;
		}

		private string FormatHeader (string pHeader, string pValue, bool pTransformToBase64)
		{
			// With folding off, int.MaxValue is passed as the width, so no line is broken.
			int size = this.foldHeaders ? this.maxLineLength : int.MaxValue;
			string result;
			// Address and subject headers use the charset-aware encoder. Date, Message-Id and
			// Content-Type go through EncodeLine as plain text.
			if (pTransformToBase64) {
				result = this.Config.EncodeWithCharset (pHeader, pValue, size);
			} else {
				result = this.Config.EncodeLine (pHeader + pValue, size);
			}
			return result;
		}

		private string CreateMessageId ()
		{
			// Encoding code 7 is the default. 6 is used when StringUtil.DP matches "md5" and 15
			// when it matches "sha256". The hash of this instance is combined with fromAddress and
			// wrapped in angle brackets.
			int pEncoding = 7;
			// sha1
			bool flag = StringUtil.DP ("md5", this.messageIdAlgorithm);
			if (flag) {
				pEncoding = 6;
			} else {
				flag = StringUtil.DP ("sha256", this.messageIdAlgorithm);
				if (flag) {
					pEncoding = 15;
				}
			}
			string result = "<" + HashUtilities.H (HashUtilities.i (this, pEncoding), this.fromAddress) + ">";
			return result;
		}

		public void BuildHeaders (bool pForceBuild)
		{
			// If OtherHeaders begins with CRLF, it is taken as the whole header block: the two
			// leading characters are dropped and no header is generated at all.
			bool flag = this.GetOtherHeaders ().StartsWith ("\r\n", System.StringComparison.Ordinal);
			if (flag) {
				this.headersText = StringUtil.DB (this.GetOtherHeaders (), 2);
				this.parsedHeaders = this.ParseHeaderList (this.headersText);
			} else {
				// Generated headers are added in a fixed order: To, From, Content-Type, Subject,
				// Reply-To, Date, Message-Id, Cc, optional Bcc, receipt headers, priority,
				// importance and sensitivity, and finally OtherHeaders as stored.
				TextBuilder cCi = new TextBuilder ();
				string text = this.GetToAddresses ();
				flag = (text.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("To: ", text, true) + "\r\n");
				}
				flag = (this.fromAddress.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("From: ", this.fromAddress, true) + "\r\n");
				}
				flag = (this.Config.GetEncodingName ().Length > 0);
				if (flag) {
					// A Content-Type is generated only when OtherHeaders has none starting a line.
					// "content-type:" at index 0 suppresses it. So does "X-A: 1\r\nContent-Type:
					// ..." because the index 8 equals LastIndexOf("\r\n") 6 plus 2. In "X-N:
					// content-type: x" the index is 5, LastIndexOf gives -1, -1 + 2 = 1 is not 5,
					// so the header is still added.
					int num = this.GetOtherHeaders ().ToLower (CultureInfo.InvariantCulture).IndexOf ("content-type:", System.StringComparison.Ordinal);
					flag = (num == -1 || (num > 0 && this.GetOtherHeaders ().LastIndexOf ("\r\n", num, System.StringComparison.Ordinal) + 2 != num));
					if (flag) {
						cCi.YIA (this.FormatHeader ("Content-Type: ", "text/plain; charset=" + this.Config.GetEncodingName (), false) + "\r\n");
					}
				}
				flag = (this.subject.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("Subject: ", this.subject, true) + "\r\n");
				}
				flag = (this.replyTo.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("Reply-To: ", this.replyTo, true) + "\r\n");
				}
				string text2 = "";
				// Only a forced build (from ProcessSend) makes a new date. Unforced builds reuse
				// generatedDate, which stays empty until the first send.
				flag = this.dateHeader.Equals ("*");
				if (flag) {
					flag = pForceBuild;
					if (flag) {
						this.generatedDate = DateFormatter.O ();
					}
					flag = (this.generatedDate.Length > 0);
					if (flag) {
						text2 = this.generatedDate;
					}
				} else {
					text2 = this.dateHeader;
				}
				flag = (text2.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("Date: ", text2, false) + "\r\n");
				}
				string text3 = "";
				flag = this.messageIdHeader.Equals ("*");
				if (flag) {
					flag = pForceBuild;
					if (flag) {
						this.generatedMessageId = this.CreateMessageId ();
					}
					flag = (this.generatedMessageId.Length > 0);
					if (flag) {
						text3 = this.generatedMessageId;
					}
				} else {
					text3 = this.messageIdHeader;
				}
				flag = (text3.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("Message-Id: ", text3, false) + "\r\n");
				}
				string text4 = this.GetCcAddresses ();
				flag = (text4.Length > 0);
				if (flag) {
					cCi.YIA (this.FormatHeader ("Cc: ", text4, true) + "\r\n");
				}
				// Bcc addresses go into the headers only when AddBCcHeader is set, although they
				// always receive RCPT TO.
				flag = this.addBccHeader;
				if (flag) {
					string text5 = this.GetBccAddresses ();
					flag = (text5.Length > 0);
					if (flag) {
						cCi.YIA (this.FormatHeader ("Bcc: ", text5, true) + "\r\n");
					}
				}
				flag = (this.returnReceiptTo.Length > 0);
				if (flag) {
					cCi.YIA ("Return-Receipt-To: " + this.returnReceiptTo + "\r\n");
				}
				flag = (this.dispositionNotificationTo.Length > 0);
				if (flag) {
					cCi.YIA ("Disposition-Notification-To: " + this.dispositionNotificationTo + "\r\n");
				}
				// Priority, importance and sensitivity values outside 1 to 3, including the
				// default 0, add no header.
				switch (this.priority) {
				case 1:
					cCi.YIA ("Priority: Normal\r\n");
					break;
				case 2:
					cCi.YIA ("Priority: Urgent\r\n");
					break;
				case 3:
					cCi.YIA ("Priority: Non-Urgent\r\n");
					break;
				}
				switch (this.importance) {
				case 1:
					cCi.YIA ("Importance: High\r\n");
					break;
				case 2:
					cCi.YIA ("Importance: Normal\r\n");
					break;
				case 3:
					cCi.YIA ("Importance: Low\r\n");
					break;
				}
				switch (this.sensitivity) {
				case 1:
					cCi.YIA ("Sensitivity: Personal\r\n");
					break;
				case 2:
					cCi.YIA ("Sensitivity: Private\r\n");
					break;
				case 3:
					cCi.YIA ("Sensitivity: Company-Confidential\r\n");
					break;
				}
				// OtherHeaders is appended exactly as stored, with no CRLF added.
				flag = (this.GetOtherHeaders ().Length > 0);
				if (flag) {
					cCi.YIA (this.GetOtherHeaders ());
				}
				this.headersText = cCi.g ();
				this.parsedHeaders = this.ParseHeaderList (this.headersText);
			}
		}

		/// <summary>
		/// Checks before any command is sent: a From address is required (error 164), and at least
		/// one To recipient (priority 0) is required unless allowEmptyTo is set (error 165).
		/// </summary>
		private void SendMessage (string pCommand)
		{
			bool flag = this.fromAddress.Length == 0;
			if (flag) {
				throw new PgpException (164, "Please specify a sender (From).");
			}
			bool flag2 = false;
			for (int i = 0; i < this.recipients.Count; i++) {
				flag = (this.GetRecipient (i).GetPriority () == 0);
				if (flag) {
					flag2 = true;
					break;
				}
			}
			flag = (!flag2 && !this.allowEmptyTo);
			if (flag) {
				throw new PgpException (165, "Please specify a recepient (To).");
			}
			// RSET is sent only on a live connection with sendReset set, never in queue mode.
			flag = (this.queueStream == null);
			if (flag) {
				flag = this.sendReset;
				if (flag) {
					this.SendLine ("RSET");
				}
			}
			// The envelope sender is the return path when one is set, otherwise the From address,
			// reduced by ExtractAddress.
			this.SendAndReadReply (pCommand + " FROM:<" + this.ExtractAddress ((this.returnPath.Length > 0) ? this.returnPath : this.fromAddress) + ">", this.queueStream);
			for (int i = 0; i < this.recipients.Count; i++) {
				LabeledValue recipient = this.GetRecipient (i);
				flag = (recipient.GetValue ().Length == 0);
				if (!flag) {
					try {
						// A recipient's source text, when present, is appended after a space on
						// the RCPT TO line. Recipients with an empty value are skipped.
						string text = (recipient.GetSource ().Length > 0) ? (" " + recipient.GetSource ()) : "";
						this.SendAndReadReply (string.Concat (new string [] {
							"RCPT TO:<",
							recipient.GetValue (),
							">",
							text
						}), this.queueStream);
					} catch (PgpException exception) {
						// flag3 is true when the failing recipient's list has its stop flag set.
						// For example, a Bcc recipient (priority 2) with stopOnBccErrors false
						// gives true, true, false, so the error is only reported and sending goes
						// on. A To recipient with stopOnToErrors true rethrows and aborts the
						// message.
						bool flag3 = (recipient.GetPriority () != 0 || this.stopOnToErrors) && (recipient.GetPriority () != 1 || this.stopOnCcErrors) && (recipient.GetPriority () != 2 || this.stopOnBccErrors);
						flag = !flag3;
						if (flag) {
							this.ReportError (exception);
						} else {
							throw;
						}
					}
				}
			}
			this.SendAndReadReply ("DATA", this.queueStream);
			// The headers are followed by an empty line, which separates them from the body.
			this.y (this.GetHeaders () + "\r\n", this.queueStream);
			byte[] array = this.GetBodyBytes ();
			long num = base.E ();
			// The progress total is the in-memory body length plus base.E(). flag4 covers the case
			// where E() is zero but esu offers a readable S.
			long num2 = num + (long)array.Length;
			bool flag4 = num == 0L && this.esu != null && this.esu.S != null && this.esu.S.CanRead;
			flag = (num2 != 0L || flag4);
			if (flag) {
				this.eta [0].h = num2;
				this.esz = 0L;
				this.OnProgressStart (0);
				ByteBuffer buffer = new ByteBuffer ().AssignAll (array);
				// The in-memory body is passed through MimeTextCodec.DotStuff before R writes it.
				this.R (MimeTextCodec.DotStuff (buffer).ToArray (), 2, this.queueStream);
				flag = (num != 0L);
				if (flag) {
					this.D (base.I, 2, 1, false, this.queueStream);
				}
				flag = flag4;
				if (flag) {
					try {
						// Errors while sending this extra stream are swallowed, so the message is
						// still ended with the dot line.
						this.s (this.esu, 2, 1, false, this.queueStream);
					} catch (System.Exception) {
					}
				}
				this.OnFinished (0);
			}
			// The closing CRLF and "." end the DATA section. The server's final reply is checked
			// like any other.
			this.y ("\r\n", this.queueStream);
			this.SendAndReadReply (".", this.queueStream);
		}

		private void ProcessSend (int pAction)
		{
			// A forced build, so each send gets a fresh Date and Message-Id when those are left as
			// "*".
			this.BuildHeaders (true);
			int num = pAction;
			switch (num) {
			case 3:
				this.SendMessage ("MAIL");
				break;
			case 7:
				// SendSAML
				this.SendMessage ("SAML");
				break;
			case 8:
				this.SendMessage ("SOML");
				break;
			case 9:
				this.SendMessage ("SEND");
				break;
			}
		}

		private void Expand ()
		{
			// The EXPN argument is the To list, encoded like a header. Its multi-line reply
			// reaches LogMessage because currentAction is 5 during this call.
			this.SendLine (this.Config.EncodeWithCharset ("EXPN ", this.GetToAddresses (), this.maxLineLength));
		}

		private void Verify ()
		{
			this.SendLine (this.Config.EncodeWithCharset ("VRFY ", this.GetToAddresses (), this.maxLineLength));
			// After VRFY, every To, Cc and Bcc entry is replaced by one To entry holding the
			// server's reply text.
			this.recipients.Clear ();
			this.recipients.Add (new LabeledValue ("", this.est, "", 0));
		}

		protected internal virtual void ResetSession ()
		{
			// Clears the per-message fields, including base.I, and puts Date and Message-Id back
			// on "*". User, password, hello name and the body fields are left untouched.
			this.fromAddress = this.replyTo = this.subject = this.otherHeaders = this.bodyText = base.I = this.dispositionNotificationTo = this.returnReceiptTo = this.returnPath = this.generatedDate = this.generatedMessageId = "";
			this.dateHeader = this.messageIdHeader = "*";
			this.sensitivity = this.importance = this.priority = 0;
			this.recipients.Clear ();
		}

		internal override void SetErrorState ()
		{
			this.esa = 3;
		}

		private void EnsureConnected ()
		{
			// Does nothing when BY() reports an existing connection. The hello name falls back to
			// the local host name when none is set.
			bool flag = !this.BY ();
			if (flag) {
				string text = this.helloName;
				flag = (this.helloName.Length == 0);
				if (flag) {
					text = SystemUtil.GetHostName ();
				}
				this.OnLog (2, "Connecting to mail server.");
				this.Bh ();
				bool flag2 = false;
				try {
					// Case 0 upgrades with STARTTLS only when DT() returns 25 or 587. Case 2
					// always sends STARTTLS before WE. Case 1 calls WE without it. When STARTTLS
					// was used, the greeting has already been read, so only the later hello is
					// repeated.
					switch (this.Gv ()) {
					case 0:
						flag = (this.DT () == 25 || this.DT () == 587);
						if (flag) {
							flag2 = true;
							this.SendLine (null);
							this.SendHello (text);
							this.SendLine ("STARTTLS");
						}
						this.WE ();
						break;
					case 2:
						flag2 = true;
						this.SendLine (null);
						this.SendHello (text);
						this.SendLine ("STARTTLS");
						this.WE ();
						break;
					case 1:
						this.WE ();
						break;
					}
					flag = !flag2;
					if (flag) {
						this.SendLine (null);
					}
					// The hello is sent again here, which after STARTTLS repeats EHLO over the
					// upgraded channel.
					this.SendHello (text);
					AsnReader encoder = new AsnReader (null, this.SyncRoot);
					encoder.j (1);
					encoder.Rq (false);
					// Mechanism by esy code: 0 LOGIN (only when both user and password are
					// non-empty), 1 CRAM-MD5, 2 NTLM, 4 PLAIN, 6 GSSAPI, 7 XOAUTH2. Any other
					// value sends no AUTH command.
					switch (this.esy) {
					case 0:
						flag = (!(this.user.Length <= 0) && this.password.Length > 0);
						if (flag) {
							this.SendLine ("AUTH LOGIN");
							encoder.F (StringUtil.nx (this.user));
							encoder.Rs (2);
							this.SendCredentialLine (StringUtil.nM (encoder.H ()));
							encoder.F (StringUtil.nx (this.password));
							encoder.Rs (2);
							this.SendCredentialLine (StringUtil.nM (encoder.H ()));
						}
						break;
					case 1:
					{
						this.SendLine ("AUTH CRAM-MD5");
						// The CRAM-MD5 challenge is the reply text after its first space. For
						// example, "334 PDEy" yields "PDEy".
						string pStr = StringUtil.DB (this.est, this.est.IndexOf (" ", System.StringComparison.Ordinal) + 1);
						string pStr2 = StringUtil.nM (this.y (StringUtil.nx (pStr), this.user, this.password));
						this.SendLine (pStr2);
						break;
					}
					case 2:
						this.SendLine ("AUTH NTLM " + this.O ("NTLM", this.user, this.password, this.Bm (), ""));
						this.SendLine (this.O ("NTLM", this.user, this.password, this.Bm (), StringUtil.DB (this.est, this.est.IndexOf (" ", System.StringComparison.Ordinal))));
						break;
					case 6:
					{
						string text2 = this.JS ();
						flag = (text2 == null || text2.Length == 0);
						if (flag) {
							// When JS() gives nothing, the GSSAPI service name becomes "SMTP/"
							// followed by Bm().
							text2 = "SMTP/" + this.Bm ();
						}
						this.SendLine ("AUTH GSSAPI " + this.O ("Kerberos", this.user, this.password, text2, ""));
						this.SendLine (this.s (StringUtil.DB (this.est, this.est.IndexOf (" ", System.StringComparison.Ordinal) + 1), this.user));
						break;
					}
					case 7:
					{
						OAuth2SaslAuth rpj = new OAuth2SaslAuth ();
						rpj.F (1);
						this.SendCredentialLine ("AUTH XOAUTH2 " + rpj.pC (this.user, this.password, this.authorizationIdentity));
						// A "334 " reply to XOAUTH2 means failure. The text after it is passed
						// through StringUtil.x and nM into the error message, after an empty line
						// is sent to close the exchange.
						flag = this.est.StartsWith ("334 ", System.StringComparison.Ordinal);
						if (flag) {
							string text3 = StringUtil.DB (this.est, 4);
							text3 = text3.Trim ();
							text3 = StringUtil.nM (StringUtil.x (text3));
							this.SendRawLine ("\r\n");
							throw new PgpException (161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + text3 + ".");
						}
						break;
					}
					case 4:
					{
						PlainAuthenticator rpi = new PlainAuthenticator ();
						rpi.F (1);
						this.SendCredentialLine ("AUTH PLAIN " + rpi.pC (this.user, this.password, this.authorizationIdentity));
						break;
					}
					}
				} catch (PgpException ex) {
					// Any PgpException during setup drops the half-open connection before being
					// rethrown.
					this.ForceDisconnect ();
					throw ex;
				}
			}
		}

		private void ForceDisconnect ()
		{
			// QUIT and eA(false) each have their own try block, so a failed QUIT still leads to
			// the eA(false) call.
			bool flag = this.BY ();
			if (flag) {
				try {
					this.OnLog (2, "Forcing disconnection from SMTP server.");
					this.SendLine ("QUIT");
				} catch (System.Exception) {
				}
				try {
					this.eA (false);
				} catch (System.Exception) {
				}
			}
		}

		internal override void OnClose ()
		{
			base.OnClose ();
		}

		public virtual bool IsIdle ()
		{
			bool result = this.currentAction == 0;
			return result;
		}

		/// <summary>
		/// Action 0 calls JI and returns at once, without taking the lock or touching
		/// currentAction. For the other actions, the lock covers only the busy check and the claim
		/// of currentAction.
		/// </summary>
		protected internal void RunAction (int pAction)
		{
			bool flag;
			PgpException exception;
			if (pAction == 0) {
				this.JI ();
				return;
			}
			bool flag2 = false;
			object obj = null;
			try {
				System.Threading.Monitor.Enter (obj = this.SyncRoot, ref flag2);
				flag = (this.currentAction != 0);
				if (flag) {
					throw new PgpException (166, "Busy performing current action.");
				}
				this.OnClose ();
				this.currentAction = pAction;
			} finally {
				flag = !flag2;
				if (!flag) {
					System.Threading.Monitor.Exit (obj);
				}
			}
			// keepConnection is true if a connection already existed or the action is Connect.
			// Otherwise the finally block disconnects, so SendMail on an unconnected client
			// connects, sends and then disconnects.
			bool keepConnection = (this.BY () || pAction == 1);
			try {
				switch (pAction) {
				case 3:
				case 9:
					// Send actions connect only when no queue stream is set, so queued messages
					// never open a connection.
					flag = (this.queueStream == null);
					if (flag) {
						this.EnsureConnected ();
					}
					this.ProcessSend (pAction);
					break;
				case 1:
					this.EnsureConnected ();
					break;
				case 2:
					this.ForceDisconnect ();
					break;
				case 6:
					this.EnsureConnected ();
					this.Verify ();
					break;
				case 7:
					flag = (this.queueStream == null);
					if (flag) {
						this.EnsureConnected ();
					}
					this.ProcessSend (pAction);
					break;
				case 8:
					flag = (this.queueStream == null);
					if (flag) {
						this.EnsureConnected ();
					}
					this.ProcessSend (pAction);
					break;
				case 5:
					this.EnsureConnected ();
					this.Expand ();
					break;
				case 4:
					this.ResetSession ();
					break;
				case 10:
					this.EnsureConnected ();
					flag = (this.customCommand.Length > 0);
					if (flag) {
						this.SendLine (this.customCommand);
					}
					break;
				}
			} finally {
				// A pending error with code 201 also triggers eA(false) before it is thrown. The
				// inner finally resets currentAction to 0 either way, so a failed action never
				// leaves the client busy.
				exception = this.PendingError;
				flag = keepConnection;
				if (!flag) {
					this.ForceDisconnect ();
				}
				bool flag3 = false;
				try {
					System.Threading.Monitor.Enter (obj = this.SyncRoot, ref flag3);
					try {
						flag = (exception != null);
						if (flag) {
							flag = (exception.w () == 201);
							if (flag) {
								this.eA (false);
							}
							throw exception;
						}
					} finally {
						this.currentAction = 0;
					}
				} finally {
					flag = !flag3;
					if (!flag) {
						System.Threading.Monitor.Exit (obj);
					}
				}
				this.ThrowPendingErrors ();
			}
		}

		public virtual int GetCurrentAction ()
		{
			int result = this.currentAction;
			return result;
		}

		public LabeledValue GetRecipient (int index)
		{
			// Out-of-range indexes throw 202. A null slot is replaced by an empty LabeledValue
			// before it is read, so callers never get null back.
			this.EnsureRecipient (index);
			LabeledValue result = (LabeledValue)this.recipients [index];
			return result;
		}

		internal void EnsureRecipient (int index)
		{
			bool flag = index >= 0 && index < this.recipients.Count;
			if (!flag) {
				throw new PgpException (202, "Invalid MessageRecipientIndex");
			}
			flag = (this.recipients [index] == null);
			if (flag) {
				this.recipients.R (new LabeledValue (), index);
			}
		}

		public void ConnectTo (string pInput)
		{
			try {
				// Catching PgpException and rethrowing it unchanged passes the error from eI
				// straight to the caller.
				this.eI (pInput);
			} catch (PgpException) {
				throw;
			}
		}

		public void SetFromAddress (string pFrom)
		{
			this.fromAddress = ((pFrom != null) ? pFrom : "");
		}

		public void SetToAddresses (string pTo)
		{
			// Null is treated as an empty list. The third argument picks the list: 0 To, 1 Cc, 2
			// Bcc. The getters read the same codes.
			RecipientListHelper.O (this.recipients, (pTo != null) ? pTo : "", 0);
		}

		public string GetToAddresses ()
		{
			string result = RecipientListHelper.c (this.recipients, 0);
			return result;
		}

		public void SetCcAddresses (string pCC)
		{
			RecipientListHelper.O (this.recipients, (pCC != null) ? pCC : "", 1);
		}

		public string GetCcAddresses ()
		{
			string result = RecipientListHelper.c (this.recipients, 1);
			return result;
		}

		public void SetBccAddresses (string pBCC)
		{
			RecipientListHelper.O (this.recipients, (pBCC != null) ? pBCC : "", 2);
		}

		public string GetBccAddresses ()
		{
			string result = RecipientListHelper.c (this.recipients, 2);
			return result;
		}

		public string GetReturnPath ()
		{
			string result = this.returnPath;
			return result;
		}

		public void SetReturnPath (string Value)
		{
			this.returnPath = StringUtil.s (Value);
		}

		public void SetReplyTo (string Value)
		{
			this.replyTo = ((Value != null) ? Value : "");
		}

		public void SetSubject (string Value)
		{
			this.subject = ((Value != null) ? Value : "");
		}

		public virtual string GetOtherHeaders ()
		{
			string result = this.otherHeaders;
			return result;
		}

		public void SetOtherHeaders (string Value)
		{
			// All header text is stored through SetRawHeaders, which applies HttpClientBase.D
			// first.
			this.SetRawHeaders (Value);
		}

		protected internal string GetRawHeaders ()
		{
			string result = this.otherHeaders;
			return result;
		}

		protected internal void SetRawHeaders (string pValue)
		{
			this.otherHeaders = HttpClientBase.D (pValue);
		}

		public byte[] GetBodyBytes ()
		{
			// Encodes lazily after SetBodyText. If the encoding throws PgpException, an empty
			// array is cached so the body sends as nothing.
			bool flag = this.bodyBytes == null;
			if (flag) {
				try {
					this.bodyBytes = this.Config.GetBytes (this.bodyText);
				} catch (PgpException) {
					this.bodyBytes = ConfigurableBase.EmptyBytes;
				}
			}
			byte[] result = this.bodyBytes;
			return result;
		}

		public virtual string GetBodyText ()
		{
			// After InitDefaults, bodyBytes is EmptyBytes rather than null, so this decodes those
			// bytes instead of returning bodyText. If decoding with the configured encoding
			// throws, it falls back to StringUtil.nM.
			bool flag = this.bodyBytes != null;
			string result;
			if (flag) {
				try {
					result = StringUtil.Dn (this.bodyBytes, this.Config.GetEncodingName ());
					return result;
				} catch (PgpException) {
					result = StringUtil.nM (this.bodyBytes);
					return result;
				}
			}
			result = this.bodyText;
			return result;
		}

		public virtual void SetBodyText (string Value)
		{
			this.bodyText = ((Value != null) ? Value : "");
			// Setting null marks the encoded bytes stale, so the next GetBodyBytes re-encodes the
			// new text.
			this.bodyBytes = null;
		}

		public string GetHelloName ()
		{
			string result = this.helloName;
			return result;
		}

		public void SetHelloName (string value)
		{
			this.helloName = ((value != null) ? value : "");
		}

		public bool GetAllowEmptyTo ()
		{
			bool result = this.allowEmptyTo;
			return result;
		}

		public void SetAllowEmptyTo (bool pAllowEmptyTo)
		{
			this.allowEmptyTo = pAllowEmptyTo;
		}

		public int GetMaxLineLength ()
		{
			int result = this.maxLineLength;
			return result;
		}

		public void SetMaxLineLength (int value)
		{
			// Zero and negative values are stored as 0.
			this.maxLineLength = ((value > 0) ? value : 0);
		}

		/// <summary>
		/// Header mapping in BuildHeaders: priority 1 Normal, 2 Urgent, 3 Non-Urgent. Importance 1
		/// High, 2 Normal, 3 Low. Sensitivity 1 Personal, 2 Private, 3 Company-Confidential.
		/// </summary>
		public void SetPriority (int value)
		{
			this.priority = value;
		}

		public void SetSensitivity (int value)
		{
			this.sensitivity = value;
		}

		public void SetReturnReceiptTo (string value)
		{
			this.returnReceiptTo = StringUtil.s (value);
		}

		public void SetImportance (int value)
		{
			this.importance = value;
		}

		public void SetDispositionNotificationTo (string value)
		{
			this.dispositionNotificationTo = StringUtil.s (value);
		}

		public override void OnMessage (string pName, int pType, string pValue, string pCharset)
		{
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.u (pName, pType, pValue);
			}
		}

		/// <summary>
		/// A non-zero code reports error 162 through ReportError, and the errorMessage argument is
		/// not included in it.
		/// </summary>
		public override void OnConnected (int errorCode, string errorMessage)
		{
			bool flag = errorCode == 0;
			if (flag) {
				this.OnLog (2, "Connected.");
				return;
			}
			this.ReportError (new PgpException (162, "Error communicating with server."));
		}

		public override void OnDisconnected (int errorCode, string errorMessage)
		{
			bool flag = errorCode == 0;
			if (flag) {
				this.OnLog (2, "Disconnected.");
				return;
			}
			this.ReportError (new PgpException (162, "Error communicating with server."));
		}

		public override void OnProgressStart (int pID)
		{
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.e (pID);
			}
		}

		public override void OnDataReceived (int pID, long pCount, byte[] pBuffer)
		{
			// The buffer is stored before the listener check, so TransferText works even without a
			// listener.
			this.transferBytes = pBuffer;
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.f (pID, pCount, this.eta [pID].g (pCount), pBuffer);
			}
		}

		public override void OnFinished (int pID)
		{
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.J (pID);
			}
		}

		public override void OnStatus (int pOpCode, string pData)
		{
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.e (pOpCode, pData);
			}
		}

		/// <summary>
		/// In this class opcode 0 marks a line being sent, 1 the reply held in est and 2 a status
		/// message. Without a listener the entry is dropped.
		/// </summary>
		public override void OnLog (int pOpCode, string pData)
		{
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.X (pOpCode, pData);
			}
		}

		public virtual void LogMessage (string value)
		{
			bool flag = this.listener == null;
			if (!flag) {
				this.listener.X (value);
			}
		}

		/// <summary>
		/// Built once by StringUtil.nF when the class is first used.
		/// </summary>
		protected internal static byte[] ServiceReadyBytes = StringUtil.nF ("220");
		protected internal static byte[] OkBytes = StringUtil.nF ("250");
		protected internal static byte[] EmptyBytes = StringUtil.nF ("");
	}
}
