/*
 * Runs an IMAP client session on top of the oCl transport. Setters and kr store mailbox, message
 * set, flag, search and decoding options in fields. OZ passes a numeric action code to RunAction,
 * which builds one or more tagged commands and sends each through SendCommand. SendCommand reads
 * lines until the tagged completion and hands each untagged line to a parser chosen from action
 * and subAction. The parsers fill the message, part, header and mailbox state and report each
 * result to the kIA owner. Only one action may run at a time: the dzf lock and a nonzero action
 * field enforce this, and IDLE traffic is handled as data arrives in wM.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using System.Globalization;
namespace ue240u
{
	/// <summary>
	/// Per-connection IMAP state. Most fields are inputs for the next action or results of the last
	/// one, and Reset restores them together.
	/// </summary>
	internal class oDv : oCY
	{
		/// <summary>
		/// ACL identifier and rights, sent by the DELETEACL (32) and SETACL (33) actions as "user
		/// rights".
		/// </summary>
		private string aclUser = "";
		private string aclRights = "";
		/// <summary>
		/// Code of the action now running, or 0 when idle. RunAction rejects a new action while
		/// this is nonzero, unless it is 52, the IDLE action. SendCommand reads it to choose a
		/// response parser.
		/// </summary>
		private int action = 0;
		/// <summary>
		/// Refines parsing inside one action: 29 routes per-id FETCH replies during a search, 30
		/// routes a SORT reply, and 56 marks the second BODYSTRUCTURE fetch. RunAction resets it to
		/// 0 at the start and end of every action.
		/// </summary>
		private int subAction = 0;
		private string customCommand = "";
		private string mailbox = "Inbox";
		private string mailboxFlags = "";
		private string transferEncoding = "";
		private string bodyCharset = "";
		private string contentType = "";
		private int messageCount = 0;
		private string messageDate = "";
		private string internalDate = "";
		private string messageFlags = "";
		private string messageFrom = "";
		/// <summary>
		/// Maximum number of headers AddHeader stores; -1 means no limit.
		/// </summary>
		private int headerLimit = -1;
		private oqt headers = new oqt();
		private string messageId = "";
		private string inReplyTo = "";
		private string envelopeMessageId = "";
		private string replyTo = "";
		private string sender = "";
		/// <summary>
		/// Message set used by COPY, STORE and FETCH actions. A SORT can overwrite it with a
		/// comma-joined id list.
		/// </summary>
		private string messageSet = "";
		private string gmailMessageId = "";
		private string gmailThreadId = "";
		private string gmailLabels = "";
		private long messageSize = 0L;
		private long messageSizeLong = 0L;
		private string subject = "";
		/// <summary>
		/// Raw bytes of the last fetched or assigned message text. W() turns them into a string
		/// using messageTextCharset.
		/// </summary>
		private MFe messageText = new MFe();
		private string messageTextCharset = "";
		/// <summary>
		/// Flat array of alias pairs: even slots hold a charset name and the following odd slot
		/// holds its replacement. Null means no aliases.
		/// </summary>
		private string[] charsetAliases = null;
		private string newMailbox = "";
		private string partId = "";
		private string password = "";
		private int recentCount = 0;
		private string partHeaders = "";
		private string searchCriteria = "";
		private string sortCriteria = "";
		private string capabilities = "";
		private string fetchInfoResponse = "";
		/// <summary>
		/// FETCH item list used for message info; gA replaces it when the profile changes.
		/// </summary>
		private string fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private bool idleEnabled = false;
		private bool finishAfterIdle = false;
		/// <summary>
		/// When true, j and O still store results but skip the owner callbacks.
		/// ParseFetchInfoResponse sets it for its own duration only.
		/// </summary>
		private bool suppressEvents = false;
		private bool useUids = false;
		private bool peek = false;
		private string user = "";
		/// <summary>
		/// Raw untagged SEARCH or SORT line that the search action and SimpleSearch read ids from.
		/// </summary>
		private string searchResponse = null;
		/// <summary>
		/// Set by SELECT or EXAMINE; hW refuses mailbox-bound actions until it is true.
		/// </summary>
		private bool mailboxSelected = false;
		private bool optionFlag = false;
		private bool headersFolded = false;
		/// <summary>
		/// Optional 1-based, inclusive byte range for text and part fetches; 0 means unset. Actions
		/// 21 and 22 turn it into an IMAP &lt;offset.count&gt; suffix.
		/// </summary>
		private long startByte = 0L;
		private long endByte = 0L;
		private bool ignoreEmptyHeaderFields = false;
		private bool autoDecodeText = false;
		private bool autoDecodeParts = false;
		private bool autoDecodeHeaders = true;
		private bool alwaysReturnUids = false;
		private string uidValidity = "";
		/// <summary>
		/// When true, a search reports only the returned ids and does not FETCH each message.
		/// </summary>
		private bool skipFetchAfterSearch = false;
		private string authorizationIdentity = "";
		private string partEncoding = "";
		private string partCharset = "";
		/// <summary>
		/// Incremented before each command; its formatted value is the tag that SendCommand waits
		/// for in the completion line.
		/// </summary>
		private int tagCounter = 0;
		private kIA owner = null;
		/// <summary>
		/// Limits for stored parts, message infos and mailboxes: -1 keeps all, 0 keeps none, n
		/// keeps the first n. The owner is notified in every case.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private oqt recipients = new oqt();
		private oqt messageParts = new oqt();
		private oqt messageInfos = new oqt();
		private oqt mailboxes = new oqt();
		private bool utf7MailboxNames = true;
		/// <summary>
		/// Encoder shared by DecodeData for transfer decoding and by EncodeMailbox/DecodeMailbox
		/// for mailbox names.
		/// </summary>
		private ogp encoder = new ogp(null, new object());
		private string appendDateTime = "";
		private bool useAttachmentNameParam = false;
		/// <summary>
		/// When aF is non-empty, GetStoreItems sends "aF (aY)" instead of "FLAGS (messageFlags)".
		/// The Gmail label methods set both fields only for the duration of one STORE.
		/// </summary>
		protected internal string aF = "";
		protected internal string aY = "";
		private bool includeHeaders = false;
		private bool fetchTextAndHeaders = false;
		private bool sendIdCommand = false;
		private string profile = "";
		private string idleTag = "";
		private string gmailSearchString = "";
		private string gmailSearchId = "";
		private string gmailSearchThreadId = "";
		private string gmailSearchLabels = "";
		/// <summary>
		/// Gmail ids and labels of the last message passed to j, exposed through kr.
		/// </summary>
		private string lastGmailMessageId = "";
		private string lastGmailThreadId = "";
		private string gmailMessageLabels = "";

		/// <summary>
		/// Keeps the host as owner only when it is a kIA; otherwise callbacks go nowhere, because
		/// every forwarder checks owner for null.
		/// </summary>
		public oDv(object host, object context)
			: base(host, context)
		{
			if (host is kIA)
			{
				owner = (kIA)host;
			}
			Reset();
		}

		public override void JZ()
		{
			Reset();
		}

		/// <summary>
		/// Returns most option and result fields to their initial values and replaces the
		/// collections. owner, profile, charset aliases and the Gmail search fields are left
		/// unchanged.
		/// </summary>
		private void Reset()
		{
			aclUser = "";
			aclRights = "";
			action = 0;
			subAction = 0;
			customCommand = "";
			mailbox = "Inbox";
			mailboxFlags = "";
			transferEncoding = "";
			bodyCharset = "";
			contentType = "";
			messageCount = 0;
			messageDate = "";
			internalDate = "";
			messageFlags = "";
			messageFrom = "";
			headerLimit = -1;
			headers = new oqt();
			messageId = "";
			inReplyTo = "";
			envelopeMessageId = "";
			replyTo = "";
			sender = "";
			messageSet = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			messageSize = 0L;
			messageSizeLong = 0L;
			subject = "";
			messageText = new MFe();
			messageTextCharset = "";
			newMailbox = "";
			partId = "";
			password = "";
			recentCount = 0;
			partHeaders = "";
			searchCriteria = "";
			sortCriteria = "";
			capabilities = "";
			fetchInfoResponse = "";
			fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			idleEnabled = false;
			useUids = false;
			peek = false;
			user = "";
			searchResponse = null;
			mailboxSelected = false;
			optionFlag = false;
			headersFolded = false;
			suppressEvents = false;
			startByte = 0L;
			endByte = 0L;
			ignoreEmptyHeaderFields = false;
			autoDecodeParts = false;
			autoDecodeText = false;
			autoDecodeHeaders = true;
			alwaysReturnUids = false;
			uidValidity = "";
			skipFetchAfterSearch = false;
			authorizationIdentity = "";
			partEncoding = "";
			partCharset = "";
			tagCounter = 0;
			messagePartLimit = -1;
			messageInfoLimit = -1;
			mailboxLimit = -1;
			recipients = new oqt();
			messageParts = new oqt();
			messageInfos = new oqt();
			mailboxes = new oqt();
			utf7MailboxNames = true;
			encoder = new ogp(null, new object());
			appendDateTime = "";
			useAttachmentNameParam = false;
			aF = "";
			aY = "";
			includeHeaders = false;
			fetchTextAndHeaders = false;
			sendIdCommand = false;
			ss(oCl.S);
			encoder.Dy(true);
			// A kFl from sV is swallowed so Reset always completes, and ede is then set to 143
			// directly in either case.
			try
			{
				sV(143);
			}
			catch (kFl)
			{
			}
			ede = 143;
		}

		/// <summary>
		/// Refreshes owner when a new kIA host is attached, then lets the base class handle the
		/// host.
		/// </summary>
		public override void kk(object host)
		{
			if (host is kIA)
			{
				owner = (kIA)host;
			}
			base.kk(host);
		}

		/// <summary>
		/// Value 6 additionally sets eaf before the base class receives the mechanism.
		/// </summary>
		public override void Jl(int mechanism)
		{
			if (mechanism == 6)
			{
				eaf = true;
			}
			base.Jl(mechanism);
		}

		/// <summary>
		/// After the base handles the mode, mode 0 passes null to w.X and mode 1 passes
		/// "ISO-2022-JP". Any other mode changes nothing here.
		/// </summary>
		public override void kT(int mode)
		{
			base.kT(mode);
			if (mode == 0)
			{
				((oCl)this).w.X(null);
			}
			else
			{
				if (mode == 1)
				{
					((oCl)this).w.X("ISO-2022-JP");
				}
			}
		}

		/// <summary>
		/// Named get/set interface for options with no dedicated accessor. Each branch matches the
		/// name with setting.O. When setting.C() is true it returns the current value as a string;
		/// otherwise it stores the value taken from the setting, and control falls to the final
		/// return of "". Unmatched names go to base.kr.
		/// </summary>
		protected internal override string kr(MFI setting)
		{
			if (setting.O("AlwaysReturnUIDs"))
			{
				if (setting.C())
				{
					return "" + alwaysReturnUids;
				}
				alwaysReturnUids = setting.j();
			}
			else
			{
				// Read-only entry: the read form runs a search through SimpleSearch. A write form
				// matches nothing further and returns "".
				if (setting.O("PrivateSimpleSearch"))
				{
					if (setting.C())
					{
						return SimpleSearch();
					}
				}
				else
				{
					if (setting.O("FetchOption"))
					{
						if (setting.C())
						{
							return "" + fetchItems;
						}
						fetchItems = setting.a();
					}
					else
					{
						if (setting.O("EnableIMAPIDLE"))
						{
							if (setting.C())
							{
								return "" + idleEnabled;
							}
							idleEnabled = setting.j();
						}
						else
						{
							if (setting.O("MessagePartLimit"))
							{
								if (setting.C())
								{
									return "" + messagePartLimit;
								}
								messagePartLimit = setting.t();
							}
							else
							{
								if (setting.O("MessageInfoLimit"))
								{
									if (setting.C())
									{
										return "" + messageInfoLimit;
									}
									messageInfoLimit = setting.t();
								}
								else
								{
									if (setting.O("MailboxLimit"))
									{
										if (setting.C())
										{
											return "" + mailboxLimit;
										}
										mailboxLimit = setting.t();
									}
									else
									{
										if (setting.O("HeaderLimit"))
										{
											if (setting.C())
											{
												return "" + headerLimit;
											}
											headerLimit = setting.t();
										}
										else
										{
											if (setting.O("IgnoreEmptyHeaderFields"))
											{
												if (setting.C())
												{
													return "" + ignoreEmptyHeaderFields;
												}
												ignoreEmptyHeaderFields = setting.j();
											}
											else
											{
												if (setting.O("AuthorizationIdentity"))
												{
													if (setting.C())
													{
														return authorizationIdentity ?? "";
													}
													authorizationIdentity = setting.a();
												}
												else
												{
													if (setting.O("AutoDecodeText"))
													{
														if (setting.C())
														{
															return "" + autoDecodeText;
														}
														autoDecodeText = setting.j();
													}
													else
													{
														if (setting.O("AutoDecodeHeaders"))
														{
															if (setting.C())
															{
																return "" + m();
															}
															s(setting.j());
														}
														else
														{
															// Stored inverted: FetchAfterSearch=true means
															// skipFetchAfterSearch=false.
															if (setting.O("FetchAfterSearch"))
															{
																if (setting.C())
																{
																	return "" + !skipFetchAfterSearch;
																}
																skipFetchAfterSearch = !setting.j();
															}
															else
															{
																if (setting.O("MessageSizeLong"))
																{
																	if (setting.C())
																	{
																		return "" + messageSizeLong;
																	}
																	messageSizeLong = setting.R();
																}
																else
																{
																	// The write form does the work: it runs action 51 at
																	// once for the given part id and returns the
																	// collected part headers. The read form returns "".
																	if (setting.O("FetchMessageMIMEPartHeaders"))
																	{
																		if (setting.C())
																		{
																			return "";
																		}
																		L(setting.W());
																		return partHeaders;
																	}
																	else
																	{
																		if (setting.O("UTF7MailboxNames"))
																		{
																			if (setting.C())
																			{
																				return "" + utf7MailboxNames;
																			}
																			utf7MailboxNames = setting.j();
																		}
																		else
																		{
																			if (setting.O("AppendToMailboxDateTime"))
																			{
																				if (setting.C())
																				{
																					return appendDateTime;
																				}
																				appendDateTime = setting.a();
																			}
																			else
																			{
																				if (setting.O("UseAttachmentNameParam"))
																				{
																					if (setting.C())
																					{
																						return "" + useAttachmentNameParam;
																					}
																					useAttachmentNameParam = setting.j();
																				}
																				else
																				{
																					if (setting.O("AuthMechanism"))
																					{
																						if (setting.C())
																						{
																							return "" + cc();
																						}
																						Jl(setting.t());
																					}
																					else
																					{
																						if (setting.O("IncludeHeaders"))
																						{
																							if (setting.C())
																							{
																								return "" + includeHeaders;
																							}
																							includeHeaders = setting.j();
																						}
																						else
																						{
																							if (setting.O("FetchTextAndHeaders"))
																							{
																								if (setting.C())
																								{
																									return "" + fetchTextAndHeaders;
																								}
																								fetchTextAndHeaders = setting.j();
																							}
																							else
																							{
																								if (setting.O("SendIDCommand"))
																								{
																									if (setting.C())
																									{
																										return "" + sendIdCommand;
																									}
																									sendIdCommand = setting.j();
																								}
																								else
																								{
																									if (setting.O("CharsetAlias"))
																									{
																										if (setting.C())
																										{
																											return GetCharsetAliases();
																										}
																										SetCharsetAliases(setting.a());
																									}
																									else
																									{
																										if (setting.O("FetchMessageInfoResp"))
																										{
																											if (setting.C())
																											{
																												return GetFetchInfoResponse();
																											}
																											ParseFetchInfoResponse(setting.a());
																										}
																										else
																										{
																											if (setting.O("MessageHeadersStringFolded"))
																											{
																												if (setting.C())
																												{
																													return (headersFolded ? "True" : "False");
																												}
																												headersFolded = setting.j();
																											}
																											else
																											{
																												// Reports True only when connected and the current
																												// action is 52 or 53.
																												if (setting.O("IsIDLING") && setting.C())
																												{
																													if (cr() && (action == 52 || action == 53))
																													{
																														return "True";
																													}
																													return "False";
																												}
																												if (setting.O("Profile"))
																												{
																													if (setting.C())
																													{
																														return profile;
																													}
																													gA(setting.W());
																												}
																												else
																												{
																													if (setting.O("GmailMessageLabels"))
																													{
																														if (setting.C())
																														{
																															return gmailMessageLabels;
																														}
																														gmailMessageLabels = setting.W();
																													}
																													else
																													{
																														if (setting.O("GmailMessageId"))
																														{
																															if (setting.C())
																															{
																																return lastGmailMessageId;
																															}
																															lastGmailMessageId = setting.W();
																														}
																														else
																														{
																															if (setting.O("GmailMessageThreadId"))
																															{
																																if (setting.C())
																																{
																																	return lastGmailThreadId;
																																}
																																lastGmailThreadId = setting.W();
																															}
																															else
																															{
																																if (setting.O("GmailSearchCriteriaString"))
																																{
																																	if (setting.C())
																																	{
																																		return gmailSearchString;
																																	}
																																	gmailSearchString = setting.W();
																																}
																																else
																																{
																																	if (setting.O("GmailSearchCriteriaId"))
																																	{
																																		if (setting.C())
																																		{
																																			return gmailSearchId;
																																		}
																																		gmailSearchId = setting.W();
																																	}
																																	else
																																	{
																																		if (setting.O("GmailSearchCriteriaThreadId"))
																																		{
																																			if (setting.C())
																																			{
																																				return gmailSearchThreadId;
																																			}
																																			gmailSearchThreadId = setting.W();
																																		}
																																		else
																																		{
																																			if (setting.O("GmailSearchCriteriaLabels"))
																																			{
																																				if (setting.C())
																																				{
																																					return gmailSearchLabels;
																																				}
																																				gmailSearchLabels = setting.W();
																																			}
																																			else
																																			{
																																				// These Gmail entries act rather than store: reading
																																				// ResetMessageLabels or UnsetMessageLabels runs a
																																				// STORE with the saved labels, and writing
																																				// AddMessageLabels runs one with the given labels.
																																				if (setting.O("GmailResetMessageLabels") && setting.C())
																																				{
																																					UX();
																																				}
																																				else
																																				{
																																					if (setting.O("GmailAddMessageLabels") && !setting.C())
																																					{
																																						gb(setting.W());
																																					}
																																					else
																																					{
																																						if (setting.O("GmailUnsetMessageLabels") && setting.C())
																																						{
																																							Uh();
																																						}
																																						else
																																						{
																																							// Per-message Gmail values are looked up in
																																							// messageInfos at the index given by setting.q().
																																							if (setting.O("GmailId") && setting.C())
																																							{
																																								return ((ogv)messageInfos[setting.q()]).C();
																																							}
																																							if (setting.O("GmailLabels") && setting.C())
																																							{
																																								return ((ogv)messageInfos[setting.q()]).P();
																																							}
																																							if (setting.O("GmailThreadId") && setting.C())
																																							{
																																								return ((ogv)messageInfos[setting.q()]).H();
																																							}
																																							return base.kr(setting);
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
			return "";
		}

		/// <summary>
		/// Connects and authenticates through action 2. It then optionally sends an ID command when
		/// the server advertises ID. A Gmail profile against a server without X-GM-EXT-1 logs out
		/// and throws 635.
		/// </summary>
		public override void co()
		{
			OZ(2);
			if (sendIdCommand && HasCapability("ID"))
			{
				string command = "ID (\"name\" \"IPWorksIMAP\")";
				R(command);
			}
			if (profile.Contains("gmail") && !HasCapability("X-GM-EXT-1"))
			{
				cw();
				throw new kFl(635, "Gmail extensions are not supported: Connection aborted.");
			}
		}

		/// <summary>
		/// Runs the current search in ids-only mode. It then passes the position after the second
		/// space of searchResponse to MFo.Wd; for "* SEARCH 4 7 9" that position is 9. The finally
		/// block restores normal fetch-after-search even if the search throws.
		/// </summary>
		private string SimpleSearch()
		{
			skipFetchAfterSearch = true;
			string result;
			try
			{
				O(searchCriteria);
				int index = searchResponse.IndexOf(" ", StringComparison.Ordinal);
				if (index == -1)
				{
					return "";
				}
				index = searchResponse.IndexOf(" ", index + 1, StringComparison.Ordinal);
				if (index == -1)
				{
					return "";
				}
				result = MFo.Wd(searchResponse, index + 1);
			}
			finally
			{
				skipFetchAfterSearch = false;
			}
			return result;
		}

		/// <summary>
		/// Action 3 sends LOGOUT only while connected.
		/// </summary>
		public override void cw()
		{
			OZ(3);
		}

		/// <summary>
		/// Action 23 stores FLAGS without a prefix, replacing the flag set; g adds through action
		/// 24 and v removes through action 25.
		/// </summary>
		public void f()
		{
			OZ(23);
		}

		/// <summary>
		/// A null criteria becomes "", which action 9 sends as a quoted empty argument.
		/// </summary>
		public void O(string criteria)
		{
			searchCriteria = ((criteria != null) ? criteria : "");
			OZ(9);
		}

		public void g(string flags)
		{
			messageFlags = flags;
			OZ(24);
		}

		public void v()
		{
			OZ(25);
		}

		/// <summary>
		/// Action 51 fetches the MIME headers of the given part; ParsePartHeaders fills partHeaders
		/// and headers from the reply.
		/// </summary>
		public void L(string part)
		{
			RunAction(51, part);
		}

		/// <summary>
		/// With IDLE support enabled, a command matching IDLE starts action 52 instead of a plain
		/// custom command (action 28).
		/// </summary>
		public void R(string command)
		{
			customCommand = ((command != null) ? command : "");
			if (idleEnabled && MFo.WC(command, "IDLE"))
			{
				OZ(52);
			}
			else
			{
				OZ(28);
			}
		}

		public void t(string name)
		{
			mailbox = ((name != null) ? name : "");
		}

		public int t()
		{
			int count = messageInfos.Count;
			return count;
		}

		public int R()
		{
			int count = messageParts.Count;
			return count;
		}

		public int s()
		{
			int count = mailboxes.Count;
			return count;
		}

		public string n()
		{
			string host = cA();
			return host;
		}

		public void X(string host)
		{
			Ju(host);
		}

		public string j()
		{
			string flags = messageFlags;
			return flags;
		}

		public string g()
		{
			string set = messageSet;
			return set;
		}

		/// <summary>
		/// A different or null set clears the learned transfer and part encodings, so a later text
		/// fetch cannot decode with an encoding learned for another set.
		/// </summary>
		public void P(string set)
		{
			if (set == null || !set.Equals(messageSet))
			{
				transferEncoding = (partEncoding = "");
			}
			messageSet = ((set != null) ? set : "");
		}

		/// <summary>
		/// Uses the charset recorded after the last text fetch, mapped through the aliases, when
		/// there is one; otherwise w.O converts the bytes. A failure is wrapped in kFl and passed
		/// to h, and the text is then returned through MFo.Wl with a null charset.
		/// </summary>
		public string W()
		{
			try
			{
				if (messageTextCharset.Length > 0)
				{
					return MFo.Wl(messageText.K(), ResolveCharset(messageTextCharset));
				}
				return ((oCl)this).w.O(messageText.K());
			}
			catch (Exception ex)
			{
				kFl error = new kFl(ex);
				h(error.U(), error.O());
			}
			return MFo.Wl(messageText.K(), null);
		}

		/// <summary>
		/// Clears messageTextCharset so W() converts the stored bytes with w.O and not with a
		/// charset from an earlier fetch.
		/// </summary>
		public void U(string text)
		{
			string value = ((text != null) ? text : "");
			messageText.y(((oCl)this).w.W(value));
			messageTextCharset = "";
		}

		/// <summary>
		/// Sets the part and text decoding flags together; StoreTextLine reads both.
		/// </summary>
		public void W(bool decode)
		{
			autoDecodeParts = (autoDecodeText = decode);
		}

		public void s(bool decode)
		{
			autoDecodeHeaders = decode;
		}

		public bool m()
		{
			bool decode = autoDecodeHeaders;
			return decode;
		}

		public void Oc(bool value)
		{
			optionFlag = value;
		}

		public void OO(string value)
		{
			password = ((value != null) ? value : "");
		}

		public string C()
		{
			string criteria = sortCriteria;
			return criteria;
		}

		/// <summary>
		/// Strips enclosing parentheses, repeating while the text still starts with "(". A closing
		/// parenthesis is removed only when it is the last character. The result is kept bare
		/// because ApplySort and action 9 add their own parentheses.
		/// </summary>
		public void Og(string criteria)
		{
			if (criteria == null)
			{
				criteria = "";
			}
			while (criteria.StartsWith("(", StringComparison.Ordinal))
			{
				int end = criteria.Length;
				if (criteria[end - 1] == ')')
				{
					end--;
				}
				criteria = MFo.ln(criteria, 1, end);
			}
			sortCriteria = criteria;
		}

		public void OF(string value)
		{
			user = ((value != null) ? value : "");
		}

		protected internal override int Jr()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// For text fetches (actions 21 and 22), rebuilds a response whose line ends with a {n}
		/// literal marker. The count is taken between the last "{" and the final "}": "... {120}"
		/// gives 120. Up to 120 bytes are then read in chunks of at most Rs() under the dzf lock
		/// and appended, with progress events. Reading repeats while each new line still ends in
		/// "}", and A finally holds the whole assembled text.
		/// </summary>
		internal override void cZ()
		{
			object lockObject = default(object);
			try
			{
				eac.xpA(true);
				if (action == 21 || action == 22)
				{
					Mek response = new Mek();
					while (true)
					{
						base.cZ();
						response.xod(base.A);
						if (!base.A.EndsWith("}", StringComparison.Ordinal))
						{
							break;
						}
						int start = base.A.LastIndexOf("{", StringComparison.Ordinal) + 1;
						// int.Parse throws on a marker that is not a plain number, which ends the
						// read with an exception.
						int length = int.Parse(MFo.ln(base.A, start, base.A.Length - 1));
						response.xod("\r\n");
						edd[1].l = length;
						// A zero-length literal has no bytes to read, so the loop goes straight to
						// the next line.
						if (length <= 0)
						{
							continue;
						}
						if (action != 19)
						{
							V(1);
						}
						ss(oCl.dyt);
						bool lockTaken = false;
						try
						{
							Monitor.Enter(lockObject = dzf, ref lockTaken);
							int received = 0;
							while (received < length)
							{
								int chunk = length - received;
								chunk = Math.Min(chunk, Rs());
								eac.xpT(chunk);
								JS(true);
								JF();
								if (ecv.L() > 0)
								{
									int count = Math.Min(chunk, ecv.L());
									received += count;
									string text = MFo.kC(ecv.P(0, count));
									ecv.X(0, count);
									if (action != 19)
									{
										SE(1, received, text);
									}
									response.xod(text);
								}
							}
							JS(false);
						}
						finally
						{
							if (lockTaken)
							{
								Monitor.Exit(lockObject);
							}
						}
						if (action != 19)
						{
							w(1);
						}
						eac.xpT(0);
						ss(oCl.S);
					}
					base.A = response.L();
				}
				else
				{
					base.cZ();
				}
			}
			finally
			{
				eac.xpA(false);
			}
		}

		/// <summary>
		/// Returns 0 for null, non-numeric or out-of-range input instead of throwing; Oi does the
		/// same for long values.
		/// </summary>
		internal static int OL(string text)
		{
			try
			{
				return int.Parse(text);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		internal static long Oi(string text)
		{
			try
			{
				return long.Parse(text);
			}
			catch (Exception)
			{
				return 0L;
			}
		}

		/// <summary>
		/// Walks a parenthesized name/value list and returns the decoded value of the first name
		/// that MFo.WC matches. For ("CHARSET" "UTF-8" "NAME" "a.txt") and "CHARSET" the result is
		/// "UTF-8". A trailing name with no value, or no match, gives "".
		/// </summary>
		private string GetParameter(byte[] data, string parameterName)
		{
			oDj reader = new oDj(data, true);
			while (reader.O())
			{
				string name = ToText(reader.U());
				if (!reader.O())
				{
					return "";
				}
				string value = ToText(reader.U());
				if (MFo.WC(name, parameterName))
				{
					return DecodeValue(value);
				}
			}
			return "";
		}

		/// <summary>
		/// Skips leading items that begin with "(" (the child parts of a multipart structure). The
		/// first item that does not, the subtype, is written through oDj.U into the buffer.
		/// </summary>
		private string GetSubtype(byte[] data)
		{
			byte[] item = null;
			MFe buffer = new MFe();
			oDj reader = new oDj(data, true);
			while (reader.O() && (item == null || item[0] == 40))
			{
				item = reader.K(false);
			}
			if (item != null)
			{
				oDj.U(item, 0, buffer);
			}
			string subtype = buffer.I();
			return subtype;
		}

		/// <summary>
		/// When w.s() returns a non-empty value, bytes are converted through w.B; otherwise MFo.kC
		/// converts them.
		/// </summary>
		private string ToText(byte[] data)
		{
			string text;
			if (((oCl)this).w.s().Length > 0)
			{
				text = ((oCl)this).w.B(data, 0, data.Length);
			}
			else
			{
				text = MFo.kC(data);
			}
			return text;
		}

		/// <summary>
		/// Handles one untagged SELECT/EXAMINE line by its tokens after "*": "FLAGS (...)", "n
		/// EXISTS", "n RECENT", or "OK [UIDVALIDITY n]". For "* OK [UIDVALIDITY 42]" the text
		/// between the keyword and "]" is " 42", trimmed to "42". The keyword is searched in a
		/// lower-cased copy, so its case does not matter.
		/// </summary>
		private void ParseSelectResponse()
		{
			oDj reader = new oDj(MFo.kD(base.A));
			reader.U();
			string first = ToText(reader.U());
			string second = ToText(reader.U());
			if (MFo.WC(first, "FLAGS"))
			{
				mailboxFlags = second;
			}
			else
			{
				if (MFo.WC(second, "EXISTS"))
				{
					messageCount = OL(first);
				}
				else
				{
					if (MFo.WC(second, "RECENT"))
					{
						recentCount = OL(first);
					}
					else
					{
						if (MFo.WC(first, "OK"))
						{
							int start = base.A.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
							if (start != -1)
							{
								start += "uidvalidity".Length;
								int end = base.A.IndexOf("]", start, StringComparison.Ordinal);
								if (end != -1)
								{
									uidValidity = MFo.ln(base.A, start, end).Trim();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// After status lines are filtered out, a LIST/LSUB line has the tokens "*", command,
		/// flags, delimiter and name; the name is decoded before q stores it.
		/// </summary>
		private void ParseListResponse()
		{
			if (IsStatusResponse())
			{
				return;
			}
			oDj reader = new oDj(MFo.kD(base.A));
			reader.U();
			reader.U();
			string flags = ToText(reader.U());
			string delimiter = ToText(reader.U());
			string name = DecodeMailbox(ToText(reader.U()));
			q(name, delimiter, flags);
		}

		/// <summary>
		/// Parses "from=to,from=to" into alias pairs. Empty input, or input without "=", removes
		/// all aliases. Each accepted pair fills two slots; a pair that fails the check leaves its
		/// slots null.
		/// </summary>
		private void SetCharsetAliases(string value)
		{
			if (MFo.OB(value) || !value.Contains("="))
			{
				charsetAliases = null;
				return;
			}
			string[] pairs = MFo.j(value, ",", true, false);
			charsetAliases = new string[pairs.Length * 2];
			for (int index = 0; index < pairs.Length; index++)
			{
				string[] parts = MFo.j(pairs[index], "=", true, false);
				if (parts.Length == 2 || (parts.Length == 1 && !MFo.OB(parts[0])))
				{
					charsetAliases[index * 2] = parts[0];
					charsetAliases[index * 2 + 1] = parts[1];
				}
			}
		}

		/// <summary>
		/// Rebuilds the "name=value" list joined by commas from the stored pairs, giving "" when
		/// there are none.
		/// </summary>
		private string GetCharsetAliases()
		{
			string text;
			if (charsetAliases == null || charsetAliases.Length < 2)
			{
				return "";
			}
			text = "";
			for (int index = 0; index < charsetAliases.Length; index += 2)
			{
				if (text.Length > 0)
				{
					text += ",";
				}
				if (!MFo.OB(charsetAliases[index]))
				{
					text += charsetAliases[index];
					text += "=";
					text += charsetAliases[index + 1];
				}
			}
			return text;
		}

		/// <summary>
		/// Parses a FETCH line supplied by the caller, so message and part lists can be rebuilt
		/// without raising owner events. The finally block turns events back on even when parsing
		/// throws.
		/// </summary>
		private void ParseFetchInfoResponse(string response)
		{
			suppressEvents = true;
			try
			{
				ParseFetchResponse(response);
			}
			finally
			{
				suppressEvents = false;
			}
		}

		private string GetFetchInfoResponse()
		{
			string response = fetchInfoResponse;
			return response;
		}

		/// <summary>
		/// Returns the value paired with the first alias whose name equals the charset exactly
		/// (case-sensitive), or the charset unchanged.
		/// </summary>
		private string ResolveCharset(string charset)
		{
			if (charsetAliases == null || charsetAliases.Length < 2 || charset == null)
			{
				return charset;
			}
			for (int index = 0; index < charsetAliases.Length - 1; index += 2)
			{
				if (charset.Equals(charsetAliases[index]))
				{
					return charsetAliases[index + 1];
				}
			}
			return charset;
		}

		private ogl ParseAddress(byte[] data)
		{
			oDj reader = new oDj(data, true);
			string name = ToText(reader.U());
			string decodedName = DecodeValue(name);
			reader.U();
			string address = ToText(reader.U()) + "@" + ToText(reader.U());
			ogl result = new ogl(decodedName, address, "", 0);
			return result;
		}

		/// <summary>
		/// NIL or "()" gives "". Otherwise each address's display form is joined with ", ",
		/// stopping at the first empty item.
		/// </summary>
		private string ParseAddressList(byte[] data)
		{
			data = EmptyIfNil(data);
			if (data.Length <= 0 || (data.Length == 2 && data[0] == 40 && data[1] == 41))
			{
				return "";
			}
			oDj reader;
			byte[] item = (reader = new oDj(data, true)).K(false);
			Mek list = new Mek(ParseAddress(item).a());
			while ((item = reader.K(false)).Length > 0)
			{
				list.xod(", ").xod(ParseAddress(item).a());
			}
			string result = list.L();
			return result;
		}

		/// <summary>
		/// Same walk as ParseAddressList, but it keeps the ogl objects so ParseEnvelope can mark
		/// their kind.
		/// </summary>
		private oqt ParseAddresses(byte[] data)
		{
			oqt addresses = new oqt();
			data = EmptyIfNil(data);
			if (data.Length <= 0 || (data.Length == 2 && data[0] == 40 && data[1] == 41))
			{
				return addresses;
			}
			oDj reader = new oDj(data, true);
			byte[] item = reader.K(false);
			addresses.Add(ParseAddress(item));
			while ((item = reader.K(false)).Length > 0)
			{
				addresses.Add(ParseAddress(item));
			}
			return addresses;
		}

		/// <summary>
		/// Reads the envelope fields in IMAP order: date, subject, from, sender, reply-to, to, cc,
		/// bcc, in-reply-to, message-id. To, cc and bcc addresses are marked 0, 1 and 2 through D
		/// and appended to recipients, which ClearMessage replaces before each message.
		/// </summary>
		private void ParseEnvelope(byte[] data)
		{
			oDj reader = new oDj(data, true);
			messageDate = NilToEmpty(ToText(reader.U()));
			subject = DecodeValue(ToText(reader.U()));
			messageFrom = ParseAddressList(reader.K(false));
			sender = ParseAddressList(reader.K(false));
			replyTo = ParseAddressList(reader.K(false));
			oqt toList = ParseAddresses(reader.K(false));
			for (int index = 0; index < toList.Count; index++)
			{
				ogl recipient = (ogl)toList[index];
				recipient.D(0);
				recipients.Add(recipient);
			}
			oqt ccList = ParseAddresses(reader.K(false));
			for (int index = 0; index < ccList.Count; index++)
			{
				ogl recipient = (ogl)ccList[index];
				recipient.D(1);
				recipients.Add(recipient);
			}
			oqt bccList = ParseAddresses(reader.K(false));
			for (int index = 0; index < bccList.Count; index++)
			{
				ogl recipient = (ogl)bccList[index];
				recipient.D(2);
				recipients.Add(recipient);
			}
			inReplyTo = NilToEmpty(ToText(reader.U()));
			envelopeMessageId = NilToEmpty(ToText(reader.U()));
		}

		private bool IsStatusResponse()
		{
			bool result = IsStatusResponse("");
			return result;
		}

		/// <summary>
		/// Consumes lines that are not real data for the caller: EXISTS and RECENT update the
		/// counts, and EXPUNGE is ignored. Any keyword found inside extraKeywords also counts, so
		/// action 9 passes "FETCH" to skip unsolicited FETCH lines.
		/// </summary>
		private bool IsStatusResponse(string extraKeywords)
		{
			oDj reader = new oDj(MFo.kD(base.A));
			reader.U();
			string number = ToText(reader.U());
			string keyword = ToText(reader.U());
			if (MFo.WC(keyword, "EXISTS"))
			{
				messageCount = OL(number);
				return true;
			}
			if (MFo.WC(keyword, "RECENT"))
			{
				recentCount = OL(number);
				return true;
			}
			if (MFo.WC(keyword, "EXPUNGE"))
			{
				return true;
			}
			if (!MFo.OB(extraKeywords) && extraKeywords.IndexOf(keyword, StringComparison.Ordinal) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds messageParts from one BODYSTRUCTURE. A multipart structure (first item starts
		/// with "(") reports each child through ParseBodyPart, numbered 1, 2, and so on. A
		/// single-part structure only fills contentType, charset, encoding and size, and reports
		/// itself as part "1" only during the subAction 56 refetch.
		/// </summary>
		private void ParseBodyStructure(byte[] data)
		{
			oDj reader = new oDj(data, true);
			messageParts.Clear();
			byte[] item = reader.K(false);
			string subtype;
			if (item.Length > 0 && item[0] == 40)
			{
				subtype = GetSubtype(data);
				contentType = "multipart/" + subtype;
				int partNumber = 1;
				while (true)
				{
					ParseBodyPart(item, "" + partNumber++, subtype);
					item = reader.K(false);
					if (item.Length <= 0 || item[0] != 40)
					{
						break;
					}
				}
				return;
			}
			contentType = ToText(item) + "/" + ToText(reader.U());
			byte[] parameters = reader.U();
			bodyCharset = GetParameter(parameters, "CHARSET");
			string contentId = NilToEmpty(ToText(reader.U()));
			reader.U();
			transferEncoding = ToText(reader.U());
			item = reader.U();
			messageSize = (messageSizeLong = Oi(ToText(item)));
			// In the refetch, headers were already filled from RFC822.HEADER. Only the first
			// Content-Disposition header is read, and a filename is taken from it only when it
			// starts with "attachment".
			if (subAction == 56)
			{
				string fileName = "";
				string disposition = "";
				for (int index = 0; index < headers.Count; index++)
				{
					ouq header = (ouq)headers[index];
					if (!header.U().Equals("Content-Disposition"))
					{
						continue;
					}
					disposition = header.y();
					if (disposition.StartsWith("attachment", StringComparison.Ordinal))
					{
						oqt dispositionParams = ouA.C(disposition);
						for (int paramIndex = 0; paramIndex < dispositionParams.Count; paramIndex++)
						{
							ouA param = (ouA)dispositionParams[paramIndex];
							if (param.I("filename"))
							{
								fileName = param.a();
							}
						}
					}
					break;
				}
				string parameterText = ToText(ExpandLiterals(parameters));
				O("1", messageSize, contentType, fileName, transferEncoding, parameterText, "", contentId, disposition);
			}
		}

		/// <summary>
		/// Replaces IMAP literals inside a parameter list ({n} followed by CRLF and n bytes) with
		/// their bytes inline, so the list can be shown as text. Data without both braces is
		/// returned as it is. A brace group not followed by a positive count and CRLF is copied
		/// unchanged, and a "{" with no later "}" is copied as a single byte.
		/// </summary>
		private byte[] ExpandLiterals(byte[] data)
		{
			int position = 0;
			byte[] openBrace = new byte[1] { 123 };
			byte[] closeBrace = new byte[1] { 125 };
			if (data.Length == 0 || MFe.m(data, openBrace, 0) < 0 || MFe.m(data, closeBrace, 0) < 0)
			{
				return data;
			}
			MFe result = new MFe();
			while (position < data.Length)
			{
				int open = MFe.m(data, openBrace, position);
				if (open < position)
				{
					result.f(data, position, data.Length);
					break;
				}
				result.f(data, position, open);
				int close = MFe.m(data, closeBrace, open);
				if (close > open)
				{
					position = close + 1;
					string lengthText = MFo.lJ(data, open + 1, close - open - 1);
					int length = OL(lengthText);
					if (length > 0 && data[position] == 13 && data[position + 1] == 10)
					{
						result.f(data, position + 2, position + length);
					}
					else
					{
						result.f(data, open, position);
						continue;
					}
					position += length;
				}
				else
				{
					result.f(data, open, open + 1);
					position = open + 1;
				}
			}
			return result.K();
		}

		/// <summary>
		/// Reports one body part and recurses into nested ones. Children of a multipart part
		/// numbered "2" become "2.1", "2.2", and so on; with an empty partNumber they become "1",
		/// "2". For a leaf it reads type/subtype (lower-cased), parameters, id, encoding and size,
		/// then the optional fields that depend on the type.
		/// </summary>
		private void ParseBodyPart(byte[] data, string partNumber, string parentSubtype)
		{
			oDj reader = new oDj(data, true);
			byte[] item = reader.K(false);
			if (item.Length > 0 && item[0] == 40)
			{
				string subtype = GetSubtype(data);
				int index = 1;
				while (true)
				{
					ParseBodyPart(item, ((partNumber.Length != 0) ? (partNumber + ".") : "") + index++, subtype);
					item = reader.K(false);
					if (item.Length <= 0 || item[0] != 40)
					{
						break;
					}
				}
				return;
			}
			string partType = ToText(item).ToLower(CultureInfo.InvariantCulture) + '/' + ToText(reader.U()).ToLower(CultureInfo.InvariantCulture);
			byte[] parameters = ExpandLiterals(reader.U());
			string parameterText = ToText(parameters);
			string contentId = NilToEmpty(ToText(reader.U()));
			reader.U();
			string encoding = ToText(reader.U());
			long size = Oi(ToText(reader.U()));
			byte[] disposition = oCl.dyt;
			// A message/rfc822 part carries an envelope, an inner body structure and a line count
			// before the optional fields. The part is reported first and its inner body is parsed
			// after.
			if (MFo.WC(partType, "message/rfc822"))
			{
				reader.U();
				byte[] body = reader.K(false);
				reader.U();
				if (reader.O())
				{
					reader.U();
				}
				if (reader.O())
				{
					disposition = EmptyIfNil(reader.U());
				}
				disposition = ExpandLiterals(disposition);
				O(partNumber, size, partType, "", encoding, parameterText, parentSubtype, contentId, ToText(disposition));
				if (body.Length == 0)
				{
					return;
				}
				string bodyPartNumber;
				// An inner single-part body (second byte not "(") is numbered partNumber.1. An
				// inner multipart keeps partNumber, so its children become partNumber.1,
				// partNumber.2, and so on.
				if (body.Length > 1 && body[1] != 40)
				{
					bodyPartNumber = partNumber + ".1";
				}
				else
				{
					bodyPartNumber = partNumber;
				}
				ParseBodyPart(body, bodyPartNumber, "");
			}
			else
			{
				byte[] parameterList = oCl.dyt;
				// Drops the first and last byte, the list's parentheses, so GetParameter can read
				// the pairs directly.
				if (parameters.Length - 2 >= 0)
				{
					parameterList = new byte[parameters.Length - 2];
					MFp.O(parameters, 1, parameterList, 0, parameters.Length - 2);
				}
				if (partType.StartsWith("text/", StringComparison.Ordinal))
				{
					reader.U();
				}
				if (reader.O())
				{
					reader.U();
				}
				if (reader.O())
				{
					disposition = EmptyIfNil(reader.U());
				}
				string name = GetParameter(parameterList, "NAME");
				// Unless the NAME parameter is preferred, the disposition's FILENAME, and then
				// FILENAME*, replaces it when present. When NAME is preferred, the disposition is
				// consulted only if NAME is empty and a disposition exists.
				if (!useAttachmentNameParam || (name.Length == 0 && disposition.Length > 0))
				{
					string fileName = "";
					bool extended = false;
					while (true)
					{
						oDj dispositionReader = new oDj(disposition, true);
						while (dispositionReader.O() && fileName.Length == 0)
						{
							fileName = GetParameter(dispositionReader.U(), "FILENAME" + (extended ? "*" : ""));
						}
						if (fileName.Length > 0)
						{
							if (extended && autoDecodeHeaders)
							{
								fileName = DecodeExtendedValue(fileName);
							}
							break;
						}
						if (extended)
						{
							break;
						}
						extended = true;
					}
					if (fileName.Length > 0)
					{
						name = fileName;
					}
				}
				disposition = ExpandLiterals(disposition);
				O(partNumber, size, partType, name, encoding, parameterText, parentSubtype, contentId, ToText(disposition));
			}
		}

		/// <summary>
		/// Decodes an extended parameter value of the form charset'lang'encoded. For
		/// "UTF-8''a%20b.txt" the charset is "UTF-8" and the encoded part is "a%20b.txt". When the
		/// value has fewer than two quotes, all of it is treated as encoded with no charset.
		/// </summary>
		private string DecodeExtendedValue(string value)
		{
			if (MFo.OB(value))
			{
				return value;
			}
			int first = value.IndexOf("'", StringComparison.Ordinal);
			int last = value.LastIndexOf("'", StringComparison.Ordinal);
			string charset = "";
			if (first != last && first != -1 && last != -1)
			{
				charset = MFo.ln(value, 0, first);
				value = MFo.Wd(value, last + 1);
			}
			if (MFo.OB(value))
			{
				return value;
			}
			byte[] bytes = MFo.We(value, ((oCl)this).w.s());
			MFe decoded = new MFe();
			for (int index = 0; index < bytes.Length; index++)
			{
				byte current = bytes[index];
				// Each "%" with more than two bytes after it passes the next two bytes to MFo.Ok
				// and keeps the low eight bits as one byte. A "%" nearer the end is copied as it
				// is.
				if (current == 37 && index + 2 < bytes.Length)
				{
					decoded.Af((byte)(MFo.Ok(((oCl)this).w.B(bytes, index + 1, 2)) & 0xFF));
					index += 2;
				}
				else
				{
					decoded.Af(current);
				}
			}
			return MFo.Wl(decoded.K(), charset);
		}

		private void ParseFetchResponse()
		{
			ParseFetchResponse(base.A);
		}

		/// <summary>
		/// Skips status lines, remembers the raw line for FetchMessageInfoResp, and reads "*", id,
		/// "FETCH" and the item list. Action 50 parses MIME headers. Other actions ignore a reply
		/// without BODY when BODY was requested, such as an unsolicited flag update.
		/// </summary>
		private void ParseFetchResponse(string response)
		{
			if (IsStatusResponse())
			{
				return;
			}
			fetchInfoResponse = response;
			oDj reader = new oDj(MFo.kD(response), false);
			reader.U();
			string id = ToText(reader.U());
			reader.U();
			oDj itemReader = new oDj(reader.K(false), true);
			if (action != 50)
			{
				if (fetchItems.Contains("BODY") && !response.Contains("BODY"))
				{
					return;
				}
				ParseMessageInfo(id, itemReader);
			}
			else
			{
				ParseMimeResponse(itemReader);
			}
		}

		/// <summary>
		/// Only when part decoding is on and the key is BODY[partId.MIME] does it read
		/// Content-Transfer-Encoding into partEncoding and the Content-Type charset into
		/// partCharset. The next text fetch of that part uses both.
		/// </summary>
		private void ParseMimeResponse(oDj reader)
		{
			string key;
			while ((key = ToText(reader.U())).Length > 0)
			{
				string value = ToText(reader.K(false));
				if (!autoDecodeParts || !MFo.WC(key, "BODY[" + partId + ".MIME]"))
				{
					continue;
				}
				ktx mimeHeaders = new ktx(value);
				for (int index = 0; index < mimeHeaders.y(); index++)
				{
					string name = mimeHeaders.j(index);
					if (MFo.WC(name, "Content-Transfer-Encoding"))
					{
						partEncoding = mimeHeaders.a(index);
					}
					else if (MFo.WC(name, "Content-Type"))
					{
						oqt typeParams = ouA.C(mimeHeaders.a(index));
						for (int paramIndex = 0; paramIndex < typeParams.Count; paramIndex++)
						{
							ouA param = (ouA)typeParams[paramIndex];
							if (param.I("charset"))
							{
								partCharset = param.a();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The first BODY item holds the part's header block; it is kept trimmed in partHeaders and
		/// also parsed into headers.
		/// </summary>
		private void ParsePartHeaders()
		{
			headers.Clear();
			oDj reader = new oDj(MFo.kD(base.A));
			reader.U();
			ToText(reader.U());
			reader.U();
			oDj itemReader = new oDj(reader.K(false), true);
			string key;
			while ((key = ToText(itemReader.U())).Length > 0)
			{
				if (key.StartsWith("BODY", StringComparison.Ordinal))
				{
					string value = ToText(itemReader.K(false));
					partHeaders = value.Trim();
					ParseHeaders(partHeaders);
					break;
				}
			}
		}

		/// <summary>
		/// Clears the fields of one message so values from a previous FETCH reply don't leak into
		/// the next.
		/// </summary>
		private void ClearMessage()
		{
			messageId = "";
			subject = "";
			contentType = "";
			bodyCharset = "";
			transferEncoding = "";
			inReplyTo = "";
			envelopeMessageId = "";
			messageFlags = "";
			messageFrom = "";
			sender = "";
			replyTo = "";
			messageDate = "";
			internalDate = "";
			messageText = new MFe();
			messageTextCharset = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			headers.Clear();
			messageSize = 0L;
			recipients = new oqt();
			messageParts.Clear();
		}

		/// <summary>
		/// A UID item overrides the sequence number as messageId. RFC822.HEADER appears only in the
		/// subAction 56 refetch, whose message info is not reported again, so the owner does not
		/// get a duplicate.
		/// </summary>
		private void ParseMessageInfo(string id, oDj reader)
		{
			ClearMessage();
			messageId = id;
			string key;
			while ((key = ToText(reader.U())).Length > 0)
			{
				byte[] item = reader.K(false);
				string value = ToText(item);
				if (MFo.WC(key, "UID"))
				{
					messageId = value;
				}
				else if (MFo.WC(key, "FLAGS"))
				{
					messageFlags = NilToEmpty(value);
				}
				else if (MFo.WC(key, "INTERNALDATE"))
				{
					internalDate = NilToEmpty(value);
				}
				else if (MFo.WC(key, "RFC822.SIZE"))
				{
					messageSize = (messageSizeLong = Oi(value));
				}
				else if (MFo.WC(key, "ENVELOPE"))
				{
					ParseEnvelope(item);
				}
				else if (MFo.WC(key, "BODY") || MFo.WC(key, "BODYSTRUCTURE"))
				{
					ParseBodyStructure(item);
				}
				else if (MFo.WC(key, "X-GM-THRID"))
				{
					gmailThreadId = NilToEmpty(value);
				}
				else if (MFo.WC(key, "X-GM-MSGID"))
				{
					gmailMessageId = NilToEmpty(value);
				}
				else if (MFo.WC(key, "X-GM-LABELS"))
				{
					gmailLabels = DecodeMailbox(NilToEmpty(value));
				}
				else if (MFo.WC(key, "RFC822.HEADER"))
				{
					ParseHeaders(NilToEmpty(value));
				}
			}
			if (subAction != 56)
			{
				j(messageId, subject, messageDate, messageFrom, messageFlags, messageSize, gmailMessageId, gmailThreadId, gmailLabels);
			}
		}

		/// <summary>
		/// Fills headers from a header FETCH; keys are upper-cased, and any BODY* or RFC822* item
		/// is treated as the header block.
		/// </summary>
		private void ParseHeaderResponse()
		{
			if (IsStatusResponse())
			{
				return;
			}
			headers.Clear();
			oDj reader = new oDj(MFo.kD(base.A), false);
			reader.U();
			reader.U();
			reader.U();
			oDj itemReader = new oDj(reader.K(false), true);
			while (true)
			{
				string key;
				if ((key = ToText(itemReader.U()).ToUpper(CultureInfo.InvariantCulture)).Length <= 0)
				{
					break;
				}
				string value = ToText(itemReader.K(false));
				if (key.Equals("UID"))
				{
					messageId = value;
				}
				else if (key.StartsWith("BODY", StringComparison.Ordinal) || key.StartsWith("RFC822", StringComparison.Ordinal))
				{
					ParseHeaders(value.Trim());
				}
			}
		}

		/// <summary>
		/// Turns a header block into header entries. NIL, null or blank text is ignored. A line
		/// with a colon after position 0 splits into name and value: "Subject: Hi" gives "Subject"
		/// and " Hi". A leading colon gives a name only when empty-field mode is on. Any other line
		/// keeps an empty name, so AddHeader appends it to the previous header.
		/// </summary>
		private void ParseHeaders(string text)
		{
			if (text == null || text.Trim().Length == 0 || text.Trim().Equals("NIL"))
			{
				return;
			}
			int written = 0;
			// With IncludeHeaders and base.R() true, each raw line is also written through j with
			// progress events. The announced total is the text length plus 4 for the closing line
			// breaks.
			if (includeHeaders && base.R())
			{
				edd[1].l = text.Length + 4;
				V(1);
			}
			string unfolded = MFo.q(text);
			string[] lines = MFo.Wm(unfolded, "\r\n");
			for (int index = 0; index < lines.Length; index++)
			{
				if (includeHeaders && base.R())
				{
					try
					{
						j(MFo.We(lines[index], ((oCl)this).w.s()), oCl.S);
					}
					catch (kFl ex)
					{
						kA(ex);
						kE(ex);
					}
					written += lines[index].Length + 2;
					SE(1, written, lines[index] + "\r\n");
				}
				string name = "";
				string value = lines[index];
				if (!char.IsWhiteSpace(lines[index][0]))
				{
					int colon = lines[index].IndexOf(":", StringComparison.Ordinal);
					if (colon > 0)
					{
						name = MFo.ln(value, 0, colon);
						value = MFo.Wd(value, colon + 1);
					}
					else if (colon == 0 && ignoreEmptyHeaderFields)
					{
						name = MFo.Wd(value, colon + 1).Trim();
						value = "";
					}
				}
				string decoded = DecodeValue(value);
				AddHeader(name, decoded, decoded.Equals(value.Trim()));
			}
			if (!includeHeaders || !base.R())
			{
				return;
			}
			try
			{
				j(oCl.dyt, oCl.S);
			}
			catch (kFl ex2)
			{
				kA(ex2);
				kE(ex2);
			}
			written += 2;
			SE(1, written, "\r\n");
			w(1);
		}

		/// <summary>
		/// Format 1 (base64 in StoreTextLine) goes through MFo.t directly. Other formats run
		/// through the shared encoder, and a kFl from it yields an empty array.
		/// </summary>
		private byte[] DecodeData(int format, string text)
		{
			if (format == 1)
			{
				return MFo.t(text);
			}
			encoder.D(false);
			encoder.e(((oCl)this).w.W(text));
			encoder.O(format);
			try
			{
				encoder.Dv(1);
			}
			catch (kFl)
			{
				return oCl.dyt;
			}
			return encoder.m();
		}

		/// <summary>
		/// Decodes one received text line when part decoding is on. The whole-message text fetch
		/// uses the envelope's transferEncoding only if text decoding is also on; part fetches use
		/// the partEncoding from the MIME headers. The result goes to j when base.R() is true and
		/// to messageText otherwise.
		/// </summary>
		private void StoreTextLine(string line, int position)
		{
			byte[] data = null;
			bool appendNewLine = true;
			string encoding;
			if (autoDecodeParts)
			{
				encoding = "";
				if (action == 21)
				{
					if (autoDecodeText)
					{
						encoding = transferEncoding;
					}
				}
				else
				{
					encoding = partEncoding;
				}
				if (encoding != null && encoding.Length > 0)
				{
					try
					{
						if (MFo.WC(encoding, "quoted-printable"))
						{
							data = DecodeData(2, line);
							// A quoted-printable line ending in "=" is a soft break, so no CRLF is
							// added and the next line joins it.
							appendNewLine = !line.EndsWith("=", StringComparison.Ordinal);
						}
						else if (MFo.WC(encoding, "base64"))
						{
							data = DecodeData(1, line);
							appendNewLine = false;
						}
						else if (!MFo.WC(encoding, "7bit") && !MFo.WC(encoding, "8bit") && !MFo.WC(encoding, "binary"))
						{
							// An unknown encoding is reported through h, and the line is then
							// stored undecoded.
							h(317, "Unknown content encoding \"" + encoding + "\".");
						}
					}
					catch (kFl ex)
					{
						// A kFl during decoding is reported and the line is dropped.
						kE(ex);
						kA(ex);
						return;
					}
				}
			}
			if (data == null)
			{
				data = ((oCl)this).w.W(line);
			}
			if (appendNewLine)
			{
				byte[] extended = new byte[data.Length + 2];
				MFp.O(data, 0, extended, 0, data.Length);
				MFp.O(oCl.S, 0, extended, data.Length, 2);
				data = extended;
				line += "\r\n";
			}
			if (base.R())
			{
				try
				{
					j(data, oCl.dyt);
				}
				catch (kFl ex2)
				{
					kA(ex2);
					kE(ex2);
				}
			}
			else
			{
				messageText.I(data);
			}
			SE(1, position, line);
		}

		/// <summary>
		/// Collects the message or part text from a FETCH reply. A trailing {n} marker gives the
		/// byte count to read. Otherwise the line is checked for balanced parentheses outside
		/// quotes; when balanced, the quoted string given by reader.y() becomes the whole text.
		/// </summary>
		private void ParseTextResponse()
		{
			if (IsStatusResponse())
			{
				return;
			}
			int length = -1;
			int received = 0;
			if (base.A.EndsWith("}", StringComparison.Ordinal))
			{
				length = int.Parse(MFo.ln(base.A, base.A.LastIndexOf("{", StringComparison.Ordinal) + 1, base.A.Length - 1));
			}
			else
			{
				int depth = 0;
				bool quoted = false;
				for (int index = 0; index < base.A.Length; index++)
				{
					char c = base.A[index];
					if (c == '"')
					{
						quoted = !quoted;
						continue;
					}
					if (quoted && c == '\\')
					{
						index++;
						continue;
					}
					if (c == '(')
					{
						depth++;
						continue;
					}
					if (c == ')')
					{
						depth--;
						continue;
					}
				}
				oDj reader = new oDj(MFo.kD(base.A));
				string text = ToText(reader.y());
				if (depth == 0)
				{
					if (MFo.OB(text))
					{
						return;
					}
					int position = base.A.LastIndexOf(text, StringComparison.Ordinal);
					if (position > 0 && base.A[position - 1] == '"')
					{
						base.A = text;
					}
					else
					{
						return;
					}
				}
			}
			messageText = new MFe();
			if (base.R() && !includeHeaders)
			{
				try
				{
					if (ecy.Length != 0)
					{
						y(0L);
					}
				}
				catch (kFl ex)
				{
					kA(ex);
					kE(ex);
				}
			}
			edd[1].l = length;
			V(1);
			// Only the whole-message fetch with FetchTextAndHeaders (and no IncludeHeaders) splits
			// the leading header block off the text.
			bool splitHeaders = fetchTextAndHeaders && !includeHeaders && action == 21;
			if (length < 0)
			{
				if (splitHeaders && base.A.Contains("\r\n\r\n"))
				{
					int end = base.A.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					ParseHeaders(MFo.ln(base.A, 0, end));
					base.A = MFo.Wd(base.A, end + 4);
				}
				StoreTextLine(base.A, received);
			}
			else
			{
				StringBuilder headerText = (splitHeaders ? new StringBuilder() : null);
				while (received < length)
				{
					cZ();
					// The last line is cut to the remaining count, and every line adds 2 for its
					// CRLF. For length 10, "Hello" leaves received at 7; "World!" would pass 10,
					// so MFo.ln keeps 3 characters and received reaches 12, ending the loop.
					if (received + base.A.Length > length)
					{
						base.A = MFo.ln(base.A, 0, length - received);
					}
					received += base.A.Length + 2;
					if (splitHeaders)
					{
						headerText.Append(base.A + "\r\n");
						int end = headerText.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
						if (end < 0)
						{
							continue;
						}
						base.A = headerText.ToString();
						ParseHeaders(MFo.ln(base.A, 0, end));
						base.A = MFo.Wd(base.A, end + 4);
						splitHeaders = false;
						if (base.A.Length <= 0)
						{
							continue;
						}
					}
					StoreTextLine(base.A, received);
				}
			}
			w(1);
			// The body charset wins for whole-message fetches and the part charset for decoded
			// part fetches; otherwise W() uses the default conversion.
			if (action == 21 && bodyCharset.Length > 0)
			{
				messageTextCharset = bodyCharset;
				return;
			}
			if (autoDecodeParts && partCharset.Length > 0)
			{
				messageTextCharset = partCharset;
				return;
			}
			messageTextCharset = "";
		}

		/// <summary>
		/// An ACL line has "*", "ACL", the mailbox, then identifier/rights pairs; each pair is
		/// reported separately.
		/// </summary>
		private void ParseAclResponse()
		{
			if (IsStatusResponse())
			{
				return;
			}
			oDj reader = new oDj(MFo.kD(base.A));
			reader.U();
			reader.U();
			string mailboxName = DecodeMailbox(ToText(reader.U()));
			while (reader.O())
			{
				string identifier = ToText(reader.U());
				string rights = ToText(reader.U());
				j(mailboxName, identifier, rights);
			}
		}

		/// <summary>
		/// Sends one continuation line of a SASL exchange and reads the reply. With checkStatus it
		/// throws 311 unless the reply is the tagged OK for the current tag.
		/// </summary>
		private void SendLine(string line, bool checkStatus)
		{
			wc(0, line);
			K(line, "\r\n");
			wc(1, base.A);
			if (checkStatus && !base.A.StartsWith(tagCounter + " OK ", StringComparison.Ordinal))
			{
				throw new kFl(311, "IMAP protocol error. " + base.A + ".");
			}
		}

		/// <summary>
		/// Builds "tag command arg1 arg2"; an empty argument is sent as "", and a null one is
		/// omitted. Then it reads responses until the matching tagged line, which must be OK or the
		/// method throws 311.
		/// </summary>
		private void SendCommand(string command, string argument, string secondArgument, string literal, bool readResponse)
		{
			Mek line = new Mek();
			Mek maskedLine = new Mek();
			string tag = MFo.OH(tagCounter = tagCounter + 1);
			line.xod(tag).xod(' ');
			line.xod(command);
			if (argument != null)
			{
				line.xod(" ").xod((argument.Length > 0) ? argument : "\"\"");
			}
			if (secondArgument != null)
			{
				line.xod(" ");
				// When cu() is true, the LOGIN line is logged with the password replaced by as
				// many asterisks as its length (2 when empty).
				if (command.Equals("LOGIN") && cu())
				{
					maskedLine.xod(line.L());
					int count = ((secondArgument.Length > 0) ? secondArgument.Length : 2);
					for (int index = 0; index < count; index++)
					{
						maskedLine.xod('*');
					}
				}
				line.xod((secondArgument.Length > 0) ? secondArgument : "\"\"");
			}
			// For APPEND, the size is announced as {n} in bytes after w.W conversion. The literal
			// is sent only after the server's reply to that line has been read.
			if (literal != null)
			{
				int length = ((oCl)this).w.W(literal).Length;
				line.xod(" {").xod(length).xod("}");
			}
			string text = line.L();
			if (command.Equals("LOGIN") && cu())
			{
				wc(0, maskedLine.L());
			}
			else
			{
				wc(0, text);
			}
			base.t(text + "\r\n");
			if (readResponse)
			{
				cZ();
			}
			if (literal != null)
			{
				wc(1, base.A);
				wc(0, literal);
				base.t(literal);
				s(oCl.S);
			}
			while (readResponse)
			{
				wc(1, base.A);
				// Untagged lines are routed by subAction first (search, sort, BODYSTRUCTURE
				// refetch), then by action code to the parser for that command.
				if (base.A.StartsWith("*", StringComparison.Ordinal))
				{
					if (subAction == 30)
					{
						if (action == 9)
						{
							searchResponse = base.A;
						}
						else
						{
							// "* SORT 3 1 2" becomes messageSet "3,1,2"; 7 is the length of "*
							// SORT ".
							P(base.A.StartsWith("* SORT ", StringComparison.Ordinal) ? MFo.Wd(base.A, 7).Replace(' ', ',') : "");
						}
					}
					else if (subAction == 56)
					{
						ParseFetchResponse();
					}
					else
					{
						switch (action)
						{
						case 1:
						case 4:
						case 5:
						case 52:
							ParseSelectResponse();
							break;
						case 9:
							if (subAction == 29)
							{
								ParseFetchResponse();
							}
							else if (!IsStatusResponse("FETCH"))
							{
								searchResponse = base.A;
							}
							break;
						case 54:
							capabilities = base.A;
							break;
						case 15:
						case 16:
							ParseListResponse();
							break;
						case 19:
						case 50:
							ParseFetchResponse();
							break;
						case 20:
							ParseHeaderResponse();
							break;
						case 21:
						case 22:
							ParseTextResponse();
							break;
						case 31:
							ParseAclResponse();
							break;
						case 51:
							ParsePartHeaders();
							break;
						}
					}
				}
				else if (base.A.StartsWith("+", StringComparison.Ordinal))
				{
					// During connection (action 2) a continuation ends the loop so the SASL steps
					// can read the challenge left in A. For other actions it is skipped.
					if (action == 2)
					{
						break;
					}
				}
				else if (base.A.StartsWith(tag, StringComparison.Ordinal))
				{
					if (!base.A.StartsWith(tag + " OK ", StringComparison.Ordinal))
					{
						throw new kFl(311, "IMAP protocol error. " + base.A + ".");
					}
					break;
				}
				cZ();
			}
		}

		private void SendCommand(string command)
		{
			SendCommand(command, null, null, null);
		}

		private void SendCommand(string command, string argument)
		{
			SendCommand(command, argument, null, null);
		}

		private void SendCommand(string command, string argument, string secondArgument)
		{
			SendCommand(command, argument, secondArgument, null);
		}

		private void SendCommand(string command, string argument, string secondArgument, string literal)
		{
			SendCommand(command, argument, secondArgument, literal, true);
		}

		/// <summary>
		/// Sends DONE and switches to action 55, so wM watches for the tagged completion of IDLE
		/// and then sets action back to 0. With wait set, it pumps JF until that happens.
		/// </summary>
		private void StopIdle(bool wait)
		{
			JS(false);
			action = 55;
			base.t("DONE\r\n");
			wc(0, "DONE");
			JS(true);
			while (action != 0 && wait)
			{
				JF();
			}
			if (finishAfterIdle && wait)
			{
				try
				{
					P(false, false);
				}
				catch (kFl)
				{
				}
			}
		}

		internal void hW()
		{
			if (!mailboxSelected)
			{
				throw new kFl(314, "Please select a mailbox first.");
			}
		}

		/// <summary>
		/// A non-empty sort is applied first, since it can replace messageSet with the sorted ids;
		/// an empty set then throws 315.
		/// </summary>
		private void CheckMessageSet()
		{
			ApplySort();
			if (messageSet.Length == 0)
			{
				throw new kFl(315, "MessageSet cannot be empty for this Action.");
			}
		}

		/// <summary>
		/// "\\Seen" becomes "(\\Seen)", and text already starting with "(" is kept.
		/// </summary>
		private string Parenthesize(string text)
		{
			string result;
			if (text.StartsWith("(", StringComparison.Ordinal))
			{
				result = text;
			}
			else
			{
				result = "(" + text + ")";
			}
			return result;
		}

		/// <summary>
		/// With AlwaysReturnUIDs and no UID item yet, "UID" is appended inside the list: "(FLAGS
		/// ENVELOPE)" becomes "(FLAGS ENVELOPE UID)", and "FLAGS" becomes "(FLAGS UID)".
		/// </summary>
		private string GetFetchItems()
		{
			string result;
			if (alwaysReturnUids && fetchItems.IndexOf("UID", StringComparison.Ordinal) == -1)
			{
				string items = Parenthesize(fetchItems);
				if (items.EndsWith(")", StringComparison.Ordinal))
				{
					items = MFo.ln(items, 0, items.Length - 1);
				}
				items += " UID)";
				result = items;
			}
			else
			{
				result = fetchItems;
			}
			return result;
		}

		public void OZ(int actionCode)
		{
			RunAction(actionCode);
		}

		internal override void cY()
		{
			ecd = 3;
		}

		private void RunAction(int actionCode)
		{
			RunAction(actionCode, "");
		}

		/// <summary>
		/// Runs one action. The claim of the action slot, including an automatic connect, happens
		/// under the dzf lock, but the network exchange runs outside it. The finally block always
		/// frees the slot again, even when the command throws.
		/// </summary>
		private void RunAction(int actionCode, string argument)
		{
			object lockObject = default(object);
			if (actionCode == 0)
			{
				Jc();
				return;
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = dzf, ref lockTaken);
				if (action != 0 && actionCode != 0 && action != 52)
				{
					throw new kFl(312, "Busy performing current action.");
				}
				// While IDLE is running, any new action only sends DONE and returns; the requested
				// action itself is not run.
				if (action == 52)
				{
					base.t("DONE\r\n");
					wc(0, "DONE");
					return;
				}
				Jk();
				// Actions other than connect and logout connect first. The nested RunAction(2)
				// runs while this thread still holds the lock, which Monitor allows.
				if (!cr() && actionCode != 2 && actionCode != 3)
				{
					RunAction(2);
				}
				action = actionCode;
				subAction = 0;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			try
			{
				switch (actionCode)
				{
				case 1:
					SendCommand("NOOP");
					break;
				case 52:
				{
					// The value from JM is set aside and restored through kN once IDLE ends, even
					// on failure.
					int timeout = JM();
					kN(0);
					Thread idleThread = dzm;
					JG();
					try
					{
						SendCommand("IDLE");
					}
					finally
					{
						kN(timeout);
						f(idleThread);
					}
					break;
				}
				case 2:
				{
					if (!cr())
					{
						wc(2, "Connecting to IMAP server.");
						capabilities = "";
						mailboxSelected = false;
						cF();
						bool greetingRead = false;
						int securityMode = bL();
						// Depending on bL() and RK(), the greeting is read and a tagged empty
						// command is sent before bq(), or bq() runs first and the greeting is read
						// after.
						if (securityMode == 2 || (securityMode == 0 && RK() == 143))
						{
							cZ();
							greetingRead = true;
							wc(1, base.A);
							SendCommand("");
							bq();
						}
						else if (securityMode == 0 || securityMode == 1)
						{
							bq();
						}
						if (!greetingRead)
						{
							cZ();
							wc(1, base.A);
						}
					}
					// The authentication mechanism is chosen by edb. Each SASL branch reads the
					// challenge after the first space of the continuation line left in A and
					// answers with SendLine.
					switch (edb)
					{
					case 0:
						SendCommand("LOGIN", oDj.q(user, true), oDj.q(password, false));
						break;
					case 1:
					{
						SendCommand("AUTHENTICATE CRAM-MD5");
						string challenge = MFo.Wd(base.A, base.A.IndexOf(" ", StringComparison.Ordinal) + 1);
						string response = MFo.kC(D(MFo.ky(challenge), user, password));
						SendLine(response, true);
						break;
					}
					case 2:
						SendCommand("AUTHENTICATE NTLM");
						SendLine(t("NTLM", user, password, cA(), ""), false);
						SendLine(t("NTLM", user, password, cA(), MFo.Wd(base.A, base.A.IndexOf(" ", StringComparison.Ordinal))), true);
						break;
					case 3:
					case 4:
					{
						SendCommand("AUTHENTICATE PLAIN");
						kCk plain = new kCk();
						plain.e(1);
						SendLine(plain.Yl(user, password, authorizationIdentity), true);
						break;
					}
					case 7:
					{
						kCM oauth = new kCM();
						oauth.e(1);
						SendCommand("AUTHENTICATE XOAUTH2", oauth.Yl(user, password, authorizationIdentity));
						// For XOAUTH2, a continuation instead of OK carries an error. Its text is
						// decoded for the message, an empty line ends the exchange, and 311 is
						// thrown.
						if (base.A.StartsWith("+ ", StringComparison.Ordinal))
						{
							string error;
							error = MFo.Wd(base.A, 2);
							error = error.Trim();
							error = MFo.kC(MFo.t(error));
							SendLine("\r\n", false);
							throw new kFl(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
						}
						break;
					}
					case 5:
					{
						kCr digest = new kCr();
						digest.e(1);
						// The DIGEST-MD5 digest URI is "imap/" plus the host, and the CRLFs in the
						// computed response are removed before sending.
						digest.D("imap/" + n());
						SendCommand("AUTHENTICATE DIGEST-MD5");
						digest.y(MFo.Wd(base.A, base.A.IndexOf(" ", StringComparison.Ordinal) + 1));
						string response = digest.Yl(user, password, authorizationIdentity);
						SendLine(response.Replace("\r\n", ""), false);
						SendLine("", true);
						break;
					}
					case 6:
					{
						SendCommand("AUTHENTICATE GSSAPI");
						string servicePrincipal = cS();
						// Without a configured principal, GSSAPI uses "IMAP4/" plus the host.
						if (servicePrincipal == null || servicePrincipal.Length == 0)
						{
							servicePrincipal = "IMAP4/" + cA();
						}
						SendLine(t("Kerberos", user, password, servicePrincipal, ""), false);
						SendLine(a(MFo.Wd(base.A, base.A.IndexOf(" ", StringComparison.Ordinal) + 1), user), true);
						break;
					}
					}
					break;
				}
				case 3:
					if (cr())
					{
						SendCommand("LOGOUT");
						wc(2, "Forcing disconnection from IMAP server.");
						Jd(false);
					}
					break;
				case 4:
					mailboxFlags = "";
					messageCount = (recentCount = 0);
					// Only SELECT clears uidValidity; EXAMINE keeps the previous value.
					uidValidity = "";
					SendCommand("SELECT", EncodeMailbox(mailbox));
					mailboxSelected = true;
					break;
				case 5:
					mailboxFlags = "";
					messageCount = (recentCount = 0);
					SendCommand("EXAMINE", EncodeMailbox(mailbox));
					mailboxSelected = true;
					break;
				case 6:
					SendCommand("CREATE", EncodeMailbox(mailbox));
					break;
				case 7:
					SendCommand("DELETE", EncodeMailbox(mailbox));
					break;
				case 8:
					SendCommand("RENAME", EncodeMailbox(mailbox), EncodeMailbox(newMailbox));
					break;
				case 9:
				{
					hW();
					searchResponse = "";
					messageInfos.Clear();
					string command = "";
					string criteria = searchCriteria;
					// With sort criteria set, the search is sent as SORT, using charset Jl() or
					// UTF-8 and "ALL" when there are no criteria. Otherwise it is a SEARCH with
					// any Gmail criteria appended.
					if (sortCriteria.Length > 0)
					{
						string charset = Jl();
						if (charset.Length == 0)
						{
							charset = "UTF-8";
						}
						command = "SORT (" + sortCriteria + ") " + charset;
						if (criteria.Length == 0)
						{
							criteria = "ALL";
						}
					}
					else
					{
						command = "SEARCH";
						criteria = AddGmailCriteria(criteria);
					}
					if (useUids || alwaysReturnUids)
					{
						command = "UID " + command;
					}
					SendCommand(command, criteria);
					string id;
					// In ids-only mode, the per-message fields are blanked and each id after "*
					// SEARCH" is reported with empty details. Otherwise one FETCH per id is sent
					// under subAction 29.
					if (skipFetchAfterSearch)
					{
						subject = contentType = transferEncoding = messageId = inReplyTo = envelopeMessageId = messageFlags = messageFrom = sender = replyTo = messageDate = internalDate = gmailMessageId = gmailThreadId = gmailLabels = "";
						U("");
						messageSize = 0L;
						headers.Clear();
						recipients.Clear();
						oDj reader = new oDj(MFo.kD(searchResponse));
						reader.U();
						reader.U();
						while ((id = ToText(reader.U())).Length > 0)
						{
							messageId = id;
							j(messageId, "", "", "", "", 0L, "", "", "");
						}
						messageId = "";
					}
					else
					{
						oDj reader = new oDj(MFo.kD(searchResponse));
						reader.U();
						reader.U();
						subAction = 29;
						string fetchCommand = (useUids || alwaysReturnUids) ? "UID FETCH" : "FETCH";
						while ((id = ToText(reader.U())).Length > 0)
						{
							SendCommand(fetchCommand, id, fetchItems);
						}
					}
					break;
				}
				case 10:
				{
					hW();
					// The appended message is the folded headers, a blank line, then the text from
					// W(). Options become "(flags)" and a quoted date: flags "\\Seen" with date D
					// give "(\\Seen) \"D\"".
					string message = ((headers.Count > 0) ? (gL(true) + "\r\n") : "") + W();
					string options;
					if (messageFlags != null && messageFlags.Length > 0)
					{
						options = Parenthesize(messageFlags);
					}
					else
					{
						options = null;
					}
					if (appendDateTime != null && appendDateTime.Length > 0)
					{
						if (options != null && options.Length > 0)
						{
							options += " ";
						}
						else
						{
							options = "";
						}
						if (!appendDateTime.StartsWith("\"", StringComparison.Ordinal))
						{
							options += "\"";
						}
						options += appendDateTime;
						if (!appendDateTime.EndsWith("\"", StringComparison.Ordinal))
						{
							options += "\"";
						}
					}
					SendCommand("APPEND", EncodeMailbox(mailbox), options, message);
					break;
				}
				case 11:
					hW();
					CheckMessageSet();
					SendCommand(useUids ? "UID COPY" : "COPY", messageSet, EncodeMailbox(mailbox));
					break;
				case 26:
					hW();
					CheckMessageSet();
					// A Gmail profile without UIDs uses MOVE. Otherwise the move is a COPY
					// followed by marking the source \Deleted, which stays until an EXPUNGE.
					if (profile.Contains("gmail") && !useUids)
					{
						SendCommand("MOVE", messageSet, EncodeMailbox(mailbox));
						break;
					}
					SendCommand(useUids ? "UID COPY" : "COPY", messageSet, EncodeMailbox(mailbox));
					SendCommand(useUids ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
					break;
				case 27:
					hW();
					CheckMessageSet();
					SendCommand(useUids ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
					break;
				case 12:
					hW();
					SendCommand("CHECK");
					break;
				case 13:
					hW();
					SendCommand("EXPUNGE");
					break;
				case 14:
					hW();
					SendCommand("CLOSE");
					break;
				case 15:
					mailboxes.Clear();
					SendCommand("LIST \"\"", EncodeMailbox(mailbox));
					break;
				case 16:
					mailboxes.Clear();
					SendCommand("LSUB \"\"", EncodeMailbox(mailbox));
					break;
				case 17:
					SendCommand("SUBSCRIBE", EncodeMailbox(mailbox));
					break;
				case 18:
					SendCommand("UNSUBSCRIBE", EncodeMailbox(mailbox));
					break;
				case 19:
				{
					messageInfos.Clear();
					ClearMessage();
					hW();
					CheckMessageSet();
					string items = GetFetchItems();
					SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					// If BODYSTRUCTURE was requested but no parts were stored (for example a
					// single-part message), the set is fetched again with RFC822.HEADER added
					// under subAction 56. "(FLAGS BODYSTRUCTURE)" becomes "(RFC822.HEADER FLAGS
					// BODYSTRUCTURE)", and the message is then reported as part "1".
					if (messageParts.Count == 0 && items.Contains(" BODYSTRUCTURE"))
					{
						subAction = 56;
						if (items.StartsWith("(", StringComparison.Ordinal))
						{
							items = MFo.Wd(items, 1);
						}
						items = "(RFC822.HEADER " + items;
						SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					}
					break;
				}
				case 20:
				{
					hW();
					CheckMessageSet();
					string items = ((!peek) ? "RFC822.HEADER" : ("BODY.PEEK" + "[HEADER]"));
					if (alwaysReturnUids)
					{
						items = "(" + items + " UID)";
					}
					SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					break;
				}
				case 21:
				{
					hW();
					CheckMessageSet();
					string items;
					if (startByte > 0 || endByte > 0)
					{
						// Turns the 1-based inclusive range into <offset.count>: start 1 and end
						// 100 give <0.100>. Start 5 with no end gives <4.0>.
						items = "BODY.PEEK[]<" + ((startByte == 0L) ? 0L : (startByte - 1)) + "." + ((endByte > 0) ? (endByte - startByte + 1) : 0) + ">";
					}
					else if (fetchTextAndHeaders)
					{
						items = (peek ? "BODY.PEEK[]" : "RFC822");
					}
					else
					{
						items = (peek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT");
					}
					if (alwaysReturnUids)
					{
						items = "(" + items + " UID)";
					}
					SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					break;
				}
				case 50:
				{
					hW();
					// A part id is required, and an end byte below the start byte is rejected,
					// which includes an unset end with a set start.
					if (partId.Length == 0 || endByte < startByte)
					{
						throw new kFl(315, "A valid PartId is required for this Action.");
					}
					string items = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + ".MIME]";
					SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					break;
				}
				case 22:
				{
					hW();
					if (partId.Length == 0 || endByte < startByte)
					{
						throw new kFl(315, "A valid PartId is required for this Action.");
					}
					string items = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + "]";
					if (startByte > 0 || endByte > 0)
					{
						items = items + "<" + ((startByte == 0L) ? 0L : (startByte - 1)) + "." + ((endByte > 0) ? (endByte - startByte + 1) : 0) + ">";
					}
					SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					break;
				}
				case 23:
					hW();
					CheckMessageSet();
					SendCommand(useUids ? "UID STORE" : "STORE", messageSet, GetStoreItems(23));
					break;
				case 24:
					hW();
					CheckMessageSet();
					SendCommand(useUids ? "UID STORE" : "STORE", messageSet, GetStoreItems(24));
					break;
				case 25:
					hW();
					CheckMessageSet();
					SendCommand(useUids ? "UID STORE" : "STORE", messageSet, GetStoreItems(25));
					break;
				case 31:
					SendCommand("GETACL", EncodeMailbox(mailbox));
					break;
				case 32:
					SendCommand("DELETEACL", EncodeMailbox(mailbox), aclUser);
					break;
				case 33:
					SendCommand("SETACL", EncodeMailbox(mailbox), aclUser + " " + aclRights);
					break;
				case 51:
				{
					hW();
					CheckMessageSet();
					partHeaders = "";
					string items = "BODY" + (peek ? ".PEEK" : "") + "[" + argument + ".MIME]";
					SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
					break;
				}
				case 28:
					SendCommand(customCommand);
					break;
				case 54:
					SendCommand("CAPABILITY");
					break;
				}
			}
			finally
			{
				bool finalLockTaken = false;
				try
				{
					Monitor.Enter(lockObject = dzf, ref finalLockTaken);
					action = 0;
					JG();
					subAction = 0;
					if (dzb != null)
					{
						if (dzb.U() == 201)
						{
							try
							{
								P(false, false);
							}
							catch (kFl)
							{
							}
						}
						((oCl)this).s();
					}
					// After a text or part fetch, P() is called while the lock is still held.
					switch (actionCode)
					{
					case 21:
					case 22:
						P();
						break;
					}
				}
				finally
				{
					if (finalLockTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
		}

		/// <summary>
		/// Action 24 adds the "+" prefix and action 25 adds "-". For example, "\\Seen" with action
		/// 24 gives "+FLAGS (\\Seen)", and aF "X-GM-LABELS" with aY "Work" gives "+X-GM-LABELS
		/// (Work)".
		/// </summary>
		private string GetStoreItems(int actionCode)
		{
			string prefix = "";
			if (actionCode == 24)
			{
				prefix += "+";
			}
			else if (actionCode == 25)
			{
				prefix += "-";
			}
			string result = ((aF.Length == 0) ? (prefix + "FLAGS " + Parenthesize(messageFlags)) : (prefix + aF + " " + Parenthesize(aY)));
			return result;
		}

		/// <summary>
		/// The name is quoted through oDj.q first and then passed to the encoder when
		/// UTF7MailboxNames is on; an IOException there is rethrown as kFl.
		/// </summary>
		private string EncodeMailbox(string name)
		{
			name = oDj.q(name, true);
			if (utf7MailboxNames)
			{
				try
				{
					name = encoder.DK(name);
				}
				catch (IOException innerException)
				{
					throw new kFl(innerException);
				}
			}
			return name;
		}

		private string DecodeMailbox(string name)
		{
			if (utf7MailboxNames)
			{
				try
				{
					name = encoder.Dq(name);
				}
				catch (IOException innerException)
				{
					throw new kFl(innerException);
				}
			}
			return name;
		}

		/// <summary>
		/// Sends "SORT (criteria) charset set", where set is messageSet, else the search criteria,
		/// else ALL. For sort "DATE" with nothing else set: "SORT (DATE) UTF-8 ALL". subAction 30
		/// makes the reply replace messageSet.
		/// </summary>
		private void ApplySort()
		{
			if (sortCriteria.Length > 0)
			{
				hW();
				searchResponse = "";
				string criteria = ((!C().StartsWith("(", StringComparison.Ordinal)) ? "(" : "") + sortCriteria + (C().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
				string charset = ((Jl().Length > 0) ? Jl() : "UTF-8");
				string set = ((g().Length > 0) ? messageSet : ((searchCriteria.Length <= 0) ? "ALL" : searchCriteria));
				subAction = 30;
				SendCommand(((!useUids) ? "SORT" : "UID SORT"), criteria + " " + charset + " " + set);
				subAction = 0;
			}
		}

		/// <summary>
		/// With fold, each header goes through w.O with width 72; otherwise each is written as
		/// "Name: value" plus CRLF.
		/// </summary>
		internal string gL(bool fold)
		{
			string text = "";
			for (int index = 0; index < headers.Count; index++)
			{
				ouq header = (ouq)headers[index];
				if (fold)
				{
					text = text + ((oCl)this).w.O(header.U() + ": ", header.y(), 72) + "\r\n";
				}
				else
				{
					text = text + header.U() + ": " + header.y() + "\r\n";
				}
			}
			return text;
		}

		/// <summary>
		/// NIL and empty values give "". Other values pass through w.n and ktx.U only when header
		/// decoding is on.
		/// </summary>
		private string DecodeValue(string value)
		{
			value = NilToEmpty(value);
			string result;
			if (value.Length <= 0)
			{
				result = "";
			}
			else
			{
				result = ((!autoDecodeHeaders) ? value : ktx.U(((oCl)this).w.n(value)));
			}
			return result;
		}

		/// <summary>
		/// Handles incoming data outside the normal command loop. In action 53 each completed line
		/// goes to VZ, and a stop request from the owner ends IDLE without waiting. In action 55
		/// the tagged reply to DONE ends the action, and any other line is still passed to VZ.
		/// </summary>
		public override void wM(byte[] data, bool last)
		{
			base.wM(data, last);
			if (action == 53 && base.A != null)
			{
				bool[] stop = new bool[1];
				try
				{
					VZ(base.A, stop);
				}
				finally
				{
					base.A = null;
					if (stop[0])
					{
						StopIdle(false);
					}
					else
					{
						JS(true);
					}
				}
			}
			else if (action == 55 && base.A != null)
			{
				if (base.A.StartsWith(idleTag + " ", StringComparison.Ordinal))
				{
					wc(1, base.A);
					if (!base.A.StartsWith(idleTag + " OK ", StringComparison.Ordinal))
					{
						kA(new kFl(311, "IMAP protocol error. " + base.A + "."));
					}
					idleTag = "";
					action = 0;
				}
				else
				{
					VZ(base.A, new bool[1]);
					JS(true);
				}
				base.A = null;
			}
			// The pending count in eac goes down by each chunk's length; when it reaches 0,
			// JS(false) is called.
			if (eac.xpZ() > 0)
			{
				eac.xpT(eac.xpZ() - data.Length);
				if (eac.xpZ() == 0)
				{
					JS(false);
				}
			}
		}

		public virtual void VZ(string message, bool[] stop)
		{
			if (owner != null)
			{
				owner.TT(message, stop);
			}
		}

		public override void pJ(string status, int code, string description, string extra)
		{
			if (owner != null)
			{
				owner.bd(status, code, description);
			}
		}

		public override void V(int direction)
		{
			if (owner != null)
			{
				owner.xQc(direction);
			}
		}

		public override void w(int direction)
		{
			if (owner != null)
			{
				owner.xQi(direction);
			}
		}

		public virtual void TQ(string name, string value)
		{
			if (owner != null)
			{
				owner.To(name, value);
			}
		}

		/// <summary>
		/// An empty name appends the value to the last header while the count is within
		/// headerLimit. A new header is stored only while the count is below the limit. The owner
		/// is told about every line, stored or not: with limit 2, a third header is reported but
		/// not kept.
		/// </summary>
		private void AddHeader(string name, string value, bool raw)
		{
			if (name.Length == 0 && headers.Count > 0 && (headerLimit == -1 || headers.Count <= headerLimit))
			{
				((ouq)MeN.R(headers)).q(value, raw);
			}
			else if (name.Length > 0 && (headerLimit == -1 || headers.Count < headerLimit))
			{
				headers.Add(new ouq(name, value));
			}
			TQ(name, value);
		}

		public override void wc(int level, string message)
		{
			kG(0);
			if (owner != null)
			{
				owner.Tw(level, message);
			}
		}

		public void j(string mailboxName, string identifier, string rights)
		{
			if (owner != null)
			{
				owner.bS(mailboxName, identifier, rights);
			}
		}

		/// <summary>
		/// With mailboxLimit 3, the first three mailboxes are stored and the rest are only reported
		/// to the owner.
		/// </summary>
		public virtual void q(string name, string delimiter, string flags)
		{
			if (mailboxLimit == -1 || (mailboxLimit > 0 && s() < mailboxLimit))
			{
				oge entry = new oge(name, delimiter, flags);
				mailboxes.Add(entry);
			}
			if (owner != null)
			{
				owner.bY(name, delimiter, flags);
			}
		}

		/// <summary>
		/// Records the Gmail values of the message before the limit check, so they are current even
		/// when the info itself is not stored.
		/// </summary>
		public virtual void j(string id, string messageSubject, string date, string from, string flags, long size, string gmailId, string threadId, string labels)
		{
			lastGmailMessageId = gmailId;
			lastGmailThreadId = threadId;
			gmailMessageLabels = labels;
			if (messageInfoLimit == -1 || (messageInfoLimit > 0 && t() < messageInfoLimit))
			{
				ogv info = new ogv(id, messageSubject, date, from, flags, size, gmailId, threadId, labels);
				messageInfos.Add(info);
			}
			if (owner != null && !suppressEvents)
			{
				owner.F(id, messageSubject, date, from, flags, size);
			}
		}

		public virtual void O(string part, long size, string type, string fileName, string encoding, string parameters, string multipartMode, string contentId, string disposition)
		{
			if (messagePartLimit == -1 || (messagePartLimit > 0 && R() < messagePartLimit))
			{
				ogj info = new ogj(part, size, type, fileName, encoding, parameters, multipartMode, contentId, disposition);
				messageParts.Add(info);
			}
			if (owner != null && !suppressEvents)
			{
				owner.u(part, size, type, fileName, encoding, parameters, multipartMode, contentId, disposition);
			}
		}

		public virtual void SE(int direction, int position, string text)
		{
			if (owner != null)
			{
				owner.dx(direction, position, edd[direction].t(position), text);
			}
		}

		/// <summary>
		/// Returns the empty array when the item's text is NIL, so length checks treat NIL like an
		/// empty list.
		/// </summary>
		private byte[] EmptyIfNil(byte[] data)
		{
			byte[] result = (NilToEmpty(ToText(data)).Equals("") ? oCl.dyt : data);
			return result;
		}

		private string NilToEmpty(string value)
		{
			string result = ((value == null || MFo.WC(value, "NIL")) ? "" : value);
			return result;
		}

		/// <summary>
		/// Fetches CAPABILITY once when none is known. A name matches only as a whole word: "IDLE"
		/// does not satisfy "ID" because a space or the end of the line must follow.
		/// </summary>
		private bool HasCapability(string capability)
		{
			if (capabilities.Length == 0)
			{
				OZ(54);
			}
			bool result = capabilities.Contains(" " + capability + " ") || capabilities.EndsWith(" " + capability, StringComparison.Ordinal);
			return result;
		}

		/// <summary>
		/// Adds labels through a "+X-GM-LABELS (labels)" STORE with the current flags. aF and aY
		/// are cleared afterwards even on failure, so later STOREs use FLAGS again. Labels for
		/// which K returns 0 throw 630.
		/// </summary>
		public void gb(string labels)
		{
			if (K(labels) == 0)
			{
				throw new kFl(630, "Labels should not be empty.");
			}
			gmailMessageLabels = labels;
			aF = "X-GM-LABELS";
			aY = gmailMessageLabels;
			try
			{
				g(j());
			}
			finally
			{
				aF = "";
				aY = "";
			}
		}

		/// <summary>
		/// Replaces the labels through action 23, with no prefix.
		/// </summary>
		public void UX()
		{
			aF = "X-GM-LABELS";
			aY = gmailMessageLabels;
			try
			{
				f();
			}
			finally
			{
				aF = "";
				aY = "";
			}
		}

		/// <summary>
		/// Removes the saved labels through action 25, with the "-" prefix.
		/// </summary>
		public void Uh()
		{
			aF = "X-GM-LABELS";
			aY = gmailMessageLabels;
			try
			{
				v();
			}
			finally
			{
				aF = "";
				aY = "";
			}
		}

		/// <summary>
		/// A profile containing "gmail" adds the X-GM items to fetchItems, and an empty profile
		/// restores the default list; both overwrite any custom FetchOption. Any other value throws
		/// 202.
		/// </summary>
		public void gA(string value)
		{
			profile = value;
			if (profile.Contains("gmail"))
			{
				fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
				return;
			}
			if (!MFo.OB(profile))
			{
				throw new kFl(202, "Invalid Profile value: " + value);
			}
			fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		}

		/// <summary>
		/// Appends the Gmail search keys, separated by spaces. The raw query is quoted with
		/// backslashes and quotes escaped and CR/LF turned into spaces: "UNSEEN" with raw
		/// has:attachment gives "UNSEEN X-GM-RAW \"has:attachment\"". Outer parentheses are
		/// stripped from the labels.
		/// </summary>
		private string AddGmailCriteria(string criteria)
		{
			if (profile.Contains("gmail"))
			{
				if (gmailSearchString.Length > 0)
				{
					criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-RAW \"" + gmailSearchString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ") + "\"";
				}
				if (gmailSearchId.Length > 0)
				{
					criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-MSGID " + gmailSearchId;
				}
				if (gmailSearchThreadId.Length > 0)
				{
					criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
				}
				string labels = gmailSearchLabels;
				if (labels.StartsWith("(", StringComparison.Ordinal))
				{
					labels = MFo.Wd(labels, 1);
				}
				if (labels.EndsWith(")", StringComparison.Ordinal))
				{
					labels = MFo.ln(labels, 0, labels.Length - 1);
				}
				if (labels.Length > 0)
				{
					criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-LABELS " + labels;
				}
			}
			return criteria;
		}
	}
}
