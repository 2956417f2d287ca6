/*
 * Runs an IMAP client session: each public operation becomes a numbered action that RunAction
 * executes synchronously, after connecting first when needed. RunAction sends tagged commands
 * through ExecuteCommand, which reads replies until its own tag comes back. Untagged "*" lines go
 * to a parser picked by currentAction and subAction, which fills the session's state fields and
 * lists and forwards events to an optional IImapListener. Only one action runs at a time, and an
 * IDLE action is ended by the next call sending DONE. Message bodies are read as literals, decoded
 * by transfer encoding, and either written out through e or kept in messageBuffer.
 */
using System;
using System.IO;
using System.Threading;

namespace GmailConnector
{
	/// <summary>
	///  IMAP client session.
	/// </summary>
	internal class ImapSession : ClientBase
	{
		//---------------------------------------------
		#region IMAP Component Private Fields
		//---------------------------------------------

		private string aclIdentifier = "";
		private string aclRights = "";
		/// <summary>
		/// Action number being run; 0 means idle, which is what IsReady reports. ExecuteCommand
		/// uses it to route untagged replies, and the value 52 marks an IDLE in progress that the
		/// next RunAction call ends.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Set to 29 while action 9 fetches each search hit and to 30 while RunSort runs, so
		/// ExecuteCommand treats untagged lines differently in those phases. RunAction's finally
		/// resets it to 0.
		/// </summary>
		private int subAction = 0;
		private string rawCommand = "";
		/// <summary>
		/// Used as the argument of SELECT, EXAMINE, CREATE, DELETE, RENAME, LIST/LSUB, SUBSCRIBE,
		/// APPEND, GETACL and as the COPY target, always after EncodeMailboxName.
		/// </summary>
		private string mailbox = "Inbox";
		private string flagList = "";
		private string contentEncoding = "";
		private string charset = "";
		private string contentType = "";
		private int existsCount = 0;
		private string envelopeDate = "";
		private string internalDate = "";
		private string flags = "";
		private string envelopeFrom = "";
		/// <summary>
		/// Cap on stored header entries; -1 stores all. Continuation lines still extend the last
		/// entry until the count exceeds the cap.
		/// </summary>
		private int headerLimit = -1;
		private CertificateList headers = new CertificateList();
		private string messageNumber = "";
		private string inReplyTo = "";
		private string envelopeMessageId = "";
		private string envelopeReplyTo = "";
		private string envelopeSender = "";
		private string messageSet = "";
		private string gmailMessageId = "";
		private string gmailThreadId = "";
		private string gmailLabels = "";
		private long messageSize = 0L;
		private long messageSizeLong = 0L;
		private string envelopeSubject = "";
		private ByteBuffer messageBuffer = new ByteBuffer();
		private string messageTextCharset = "";
		private string newMailboxName = "";
		private string partId = "";
		private string password = "";
		private int recentCount = 0;
		private string partHeaders = "";
		private string searchCriteria = "";
		private string sortCriteria = "";
		/// <summary>
		/// Item list sent by FetchMessageData through BuildFetchItems, and sent unchanged for every
		/// hit of a search that fetches. Its containing "BODY" also makes ParseFetchResponse ignore
		/// FETCH lines without body data.
		/// </summary>
		private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private bool enableIdle = false;
		private bool useUid = false;
		private bool usePeek = false;
		private string userName = "";
		/// <summary>
		/// Holds the raw untagged SEARCH or SORT line. Action 9 sets it to "" before sending, so
		/// SimpleSearch and the hit loop read an empty list when the server returns no such line.
		/// </summary>
		private string searchResponse = null;
		/// <summary>
		/// Set after a successful SELECT or EXAMINE and cleared on each new connection;
		/// RequireSelectedMailbox checks it.
		/// </summary>
		private bool mailboxSelected = false;
		private bool overwrite = false;
		/// <summary>
		/// Together with rangeEnd, a 1-based inclusive byte range for actions 21 and 22. For
		/// example, rangeStart 11 and rangeEnd 20 become the partial fetch suffix "&lt;10.10&gt;".
		/// </summary>
		private long rangeStart = 0L;
		private long rangeEnd = 0L;
		private bool ignoreEmptyHeaderFields = false;
		private bool fetchingPart = false;
		private bool autoDecodeHeaders = true;
		private bool alwaysReturnUids = false;
		private string uidValidity = "";
		private bool skipFetchAfterSearch = false;
		private string authorizationIdentity = "";
		private string partTransferEncoding = "";
		private string partCharset = "";
		/// <summary>
		/// Source of command tags; ExecuteCommand increments it before each command, and
		/// SendAuthResponse expects the final reply to start with this value followed by " OK ".
		/// </summary>
		private int commandCounter = 0;
		private IImapListener listener = null;
		/// <summary>
		/// This and the two limits below cap the stored part, message and mailbox lists. -1 stores
		/// everything, a positive value stores up to that many, and 0 or other negatives store
		/// none. The listener is notified for every item either way.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private CertificateList envelopeAddresses = new CertificateList();
		private CertificateList bodyParts = new CertificateList();
		private CertificateList messageInfos = new CertificateList();
		private CertificateList mailboxes = new CertificateList();
		/// <summary>
		/// When true, EncodeMailboxName and DecodeMailboxName pass names through codec.te and
		/// codec.tx.
		/// </summary>
		private bool utf7MailboxNames = true;
		/// <summary>
		/// One instance is used both for mailbox name conversion and for non-base64 content
		/// decoding in DecodeContent.
		/// </summary>
		private CramMd5Authenticator codec = new CramMd5Authenticator(null, new object());
		private string appendDateTime = "";
		private bool useAttachmentNameParam = true;
		/// <summary>
		/// When storeKeyword is non-empty, BuildStoreArguments sends it with storeValue in place of
		/// FLAGS and the flags field.
		/// </summary>
		protected internal string storeKeyword = "";
		protected internal string storeValue = "";
		/// <summary>
		/// When true and base.m() holds, the message or part headers are written to the output
		/// ahead of the body.
		/// </summary>
		private bool includeHeaders = false;

		#endregion
		//---------------------------------------------
		#region IMAP Component Constructor / Destructor
		//---------------------------------------------

		public ImapSession(object owner, object context) : base(owner, context)
		{
			// An owner that implements IImapListener receives all events without a separate
			// SetEventSink call.
			if (owner is IImapListener)
			{
				listener = (IImapListener) owner;
			}

			lf(CertificateStoreBase.M);
			codec.K(true);
			try
			{
				Tn(0x40000);
				// lD is also what SetPort calls, so the session starts on port 143, the well-known
				// IMAP port. Any ImapException from these two setup calls is swallowed so
				// construction still completes.
				lD(143);
			}
			catch (ImapException)
			{
			}
			aga = 143;
		}

		/// <summary>
		/// Rebinds the listener only when the sink implements IImapListener; the base class
		/// receives the sink in every case.
		/// </summary>
		public override void SetEventSink(object sink)
		{
			if (sink is IImapListener)
			{
				listener = (IImapListener) sink;
			}
			base.SetEventSink(sink);
		}

		public override void SetStateFlag(int state)
		{
			// State 6 also sets adq before the base class handles the value.
			if (state == 6)
			{
				adq = true;
			}
			base.SetStateFlag(state);
		}

		public override void ApplyCharsetOption(int option)
		{
			base.ApplyCharsetOption(option);
			// Option 0 clears the charset on t and option 1 sets ISO-2022-JP; other values reach
			// only the base class.
			if (option == 0)
			{
				((CertificateStoreBase)this).t.c(null);
			}
			else if (option == 1)
			{
				((CertificateStoreBase)this).t.c("ISO-2022-JP");
			}
		}

		/// <summary>
		/// Each branch is chosen by option.W with an option name. Inside it, option.h() picks
		/// between returning the current value as text and storing a value read from option. Names
		/// matched nowhere go to the base class.
		/// </summary>
		protected internal override string GetOption(OptionSet option)
		{
			if (option.W("AlwaysReturnUIDs"))
			{
				if (option.h())
				{
					return alwaysReturnUids.ToString();
				}
				alwaysReturnUids = option.W();
			}
			else if (option.W("PrivateSimpleSearch"))
			{
				if (option.h())
				{
					// This option only reads: it runs a search without the fetch step and returns
					// the bare hit list.
					return SimpleSearch();
				}
			}
			else if (option.W("FetchOption"))
			{
				if (option.h())
				{
					return fetchOption;
				}
				fetchOption = option.S();
			}
			else if (option.W("EnableIMAPIDLE"))
			{
				if (option.h())
				{
					return enableIdle.ToString();
				}
				enableIdle = option.W();
			}
			else if (option.W("MessagePartLimit"))
			{
				if (option.h())
				{
					return messagePartLimit.ToString();
				}
				messagePartLimit = option.a();
			}
			else if (option.W("MessageInfoLimit"))
			{
				if (option.h())
				{
					return messageInfoLimit.ToString();
				}
				messageInfoLimit = option.a();
			}
			else if (option.W("MailboxLimit"))
			{
				if (option.h())
				{
					return mailboxLimit.ToString();
				}
				mailboxLimit = option.a();
			}
			else if (option.W("HeaderLimit"))
			{
				if (option.h())
				{
					return headerLimit.ToString();
				}
				headerLimit = option.a();
			}
			else if (option.W("IgnoreEmptyHeaderFields"))
			{
				if (option.h())
				{
					return ignoreEmptyHeaderFields.ToString();
				}
				ignoreEmptyHeaderFields = option.W();
			}
			else if (option.W("AuthorizationIdentity"))
			{
				if (option.h())
				{
					return authorizationIdentity != null ? authorizationIdentity : "";
				}
				authorizationIdentity = option.S();
			}
			else if (option.W("AutoDecodeHeaders"))
			{
				if (option.h())
				{
					return GetAutoDecodeHeaders().ToString();
				}
				SetAutoDecodeHeaders(option.W());
			}
			else if (option.W("FetchAfterSearch"))
			{
				if (option.h())
				{
					// Stored inverted: FetchAfterSearch true means skipFetchAfterSearch false.
					return (!skipFetchAfterSearch).ToString();
				}
				skipFetchAfterSearch = !option.W();
			}
			else if (option.W("MessageSizeLong"))
			{
				if (option.h())
				{
					return messageSizeLong.ToString();
				}
				messageSizeLong = option.K();
			}
			else if (option.W("FetchMessageMIMEPartHeaders"))
			{
				if (option.h())
				{
					return "";
				}
				// On the write path this runs a MIME header fetch for the part given by option.b()
				// and returns the collected header text instead of "".
				FetchMessagePart(option.b());
				return partHeaders;
			}
			else if (option.W("UTF7MailboxNames"))
			{
				if (option.h())
				{
					return utf7MailboxNames.ToString();
				}
				utf7MailboxNames = option.W();
			}
			else if (option.W("AppendToMailboxDateTime"))
			{
				if (option.h())
				{
					return appendDateTime;
				}
				appendDateTime = option.S();
			}
			else if (option.W("UseAttachmentNameParam"))
			{
				if (option.h())
				{
					return useAttachmentNameParam.ToString();
				}
				useAttachmentNameParam = option.W();
			}
			else if (option.W("AuthMechanism"))
			{
				if (option.h())
				{
					return a().ToString();
				}
				// Writing AuthMechanism goes through SetStateFlag, so the value 6 also gets that
				// method's extra handling.
				SetStateFlag(option.a());
			}
			else if (option.W("IncludeHeaders"))
			{
				if (option.h())
				{
					return includeHeaders.ToString();
				}
				includeHeaders = option.W();
			}
			else
			{
				return base.GetOption(option);
			}
			// Every write path that does not return earlier ends here with "".
			return "";
		}

		#endregion
		//--------------------------------------------------------
		#region IMAP Component Public Methods
		//--------------------------------------------------------

		public void AppendMessage()
		{
			// Like the other one-line wrappers, this runs its action synchronously through
			// StartAction and RunAction. This one appends the current headers and body to the
			// mailbox.
			StartAction(10);
		}

		public void Connect()
		{
			StartAction(2);
		}

		public void CreateMailbox()
		{
			StartAction(6);
		}

		public void DeleteMailbox()
		{
			StartAction(7);
		}

		public void StoreDeletedFlag()
		{
			StartAction(27);
		}

		/// <summary>
		/// Runs Search with the fetch step turned off and returns the text after the second space
		/// of the untagged reply. For example, "* SEARCH 3 5 9" yields "3 5 9", and a reply with
		/// fewer than two spaces yields "".
		/// </summary>
		private string SimpleSearch()
		{
			skipFetchAfterSearch = true;
			try
			{
				Search(searchCriteria);
				int index = searchResponse.IndexOf(" ");
				if (index == -1)
				{
					return "";
				}
				index = searchResponse.IndexOf(" ", index + 1);
				if (index == -1)
				{
					return "";
				}
				return TextUtil.XP(searchResponse, index + 1);
			}
			finally
			{
				// Restores false rather than any earlier value, so a caller that had set
				// FetchAfterSearch off gets it turned back on here.
				skipFetchAfterSearch = false;
			}
		}

		public void Logout()
		{
			StartAction(3);
		}

		public void Examine()
		{
			StartAction(5);
		}

		public void Expunge()
		{
			StartAction(13);
		}

		public void FetchHeaders()
		{
			StartAction(20);
		}

		public void FetchMessageData()
		{
			charset = "";
			partCharset = "";
			StartAction(19);
		}

		/// <summary>
		/// Fetches one MIME part by partId into the output. The existing-file check happens before
		/// any network traffic, and base.N() runs in the finally block whatever happens.
		/// </summary>
		public void SaveMessageToFile(string part)
		{
			// Throws error 318 when afx names an existing file and overwrite is false.
			if (!overwrite && afx.Length > 0)
			{
				LocalFile file = new LocalFile(afx);
				if (file.L())
				{
					throw new ImapException(318, "LocalFile already exists and Overwrite is False.");
				}
			}
			SetPartId(part);
			// Fetches BODY[part.MIME] first (action 50) so WriteBodyData knows the part's transfer
			// encoding and charset before the body arrives.
			if (fetchingPart)
			{
				partTransferEncoding = "";
				partCharset = "";
				StartAction(50);
			}
			try
			{
				// When headers go to the output too, i(0L) runs here before the header bytes are
				// written, and action 51 sends the part's MIME headers through ProcessHeaders.
				// ParseBodyFetch then skips its own i(0L) call, because includeHeaders is true.
				if (base.m() && includeHeaders)
				{
					try
					{
						if (afx.Length != 0)
						{
							i(0L);
						}
					}
					catch (ImapException caught)
					{
						// Errors from preparing the output are passed to F and X instead of ending
						// the save.
						F(caught);
						X(caught);
					}
					RunAction(51, part);
				}
				// Action 22 fetches the part body. With fetchingPart false, WriteBodyData applies
				// no transfer decoding.
				StartAction(22);
			}
			finally
			{
				base.N();
			}
		}

		/// <summary>
		/// Same flow as SaveMessageToFile, but for the message text: action 20 fetches the full
		/// header when headers are included, then action 21 fetches the body text.
		/// </summary>
		public void FetchBodyText()
		{
			if (!overwrite && afx.Length > 0)
			{
				LocalFile file = new LocalFile(afx);
				if (file.L())
				{
					throw new ImapException(318, "LocalFile already exists and Overwrite is False.");
				}
			}
			try
			{
				if (base.m() && includeHeaders)
				{
					try
					{
						if (afx.Length != 0)
						{
							i(0L);
						}
					}
					catch (ImapException caught)
					{
						F(caught);
						X(caught);
					}
					StartAction(20);
				}
				StartAction(21);
			}
			finally
			{
				base.N();
			}
		}

		public void ListMailboxes()
		{
			StartAction(15);
		}

		public void ListSubscribed()
		{
			StartAction(16);
		}

		public void CopyAndDelete()
		{
			StartAction(26);
		}

		/// <summary>
		/// Renames mailbox to value; the mailbox field itself is not updated afterwards.
		/// </summary>
		public void RenameMailbox(string value)
		{
			newMailboxName = value;
			StartAction(8);
		}

		public void ReplaceFlags()
		{
			StartAction(23);
		}

		/// <summary>
		/// A null criteria becomes "". Whether hits are then fetched depends on
		/// skipFetchAfterSearch.
		/// </summary>
		public void Search(string criteria)
		{
			searchCriteria = criteria != null ? criteria : "";
			StartAction(9);
		}

		public void SelectMailbox()
		{
			StartAction(4);
		}

		public void AddFlags(string value)
		{
			flags = value;
			StartAction(24);
		}

		public void RemoveFlags()
		{
			StartAction(25);
		}

		public void FetchMessagePart(string part)
		{
			RunAction(51, part);
		}

		public void SetAuthorizationIdentity(string value)
		{
			authorizationIdentity = value;
		}

		public void SetStoreKeyword(string value)
		{
			storeKeyword = value;
		}

		public void SetStoreValue(string value)
		{
			storeValue = value;
		}

		/// <summary>
		/// With enableIdle on, a command matched by TextUtil.Xq against "IDLE" runs as action 52.
		/// That call blocks until another call to RunAction sends DONE and the server returns the
		/// tagged reply.
		/// </summary>
		public void SendRawCommand(string command)
		{
			rawCommand = command != null ? command : "";
			if (enableIdle && TextUtil.Xq(command, "IDLE"))
			{
				StartAction(52);
			}
			else
			{
				StartAction(28);
			}
		}

		public string GetMailboxName()
		{
			return mailbox;
		}

		public void SetMailboxName(string value)
		{
			mailbox = value != null ? value : "";
		}

		public string GetFlagList()
		{
			return flagList;
		}

		public CertificateList GetEnvelopeAddresses()
		{
			return envelopeAddresses;
		}

		public CertificateList GetMessageInfos()
		{
			return messageInfos;
		}

		public int GetMessageInfoCount()
		{
			return messageInfos.d();
		}

		public int GetBodyPartCount()
		{
			return bodyParts.d();
		}

		public CertificateList GetMailboxes()
		{
			return mailboxes;
		}

		public int GetMailboxCount()
		{
			return mailboxes.d();
		}

		public void SetPort(int value)
		{
			lD(value);
		}

		public string GetHost()
		{
			return Tk();
		}

		public void SetHost(string value)
		{
			lQ(value);
		}

		public int GetExistsCount()
		{
			return existsCount;
		}

		public string GetEnvelopeDate()
		{
			return envelopeDate;
		}

		public string GetFlags()
		{
			return flags;
		}

		public void SetFlags(string value)
		{
			flags = value != null ? value : "";
		}

		public string GetEnvelopeFrom()
		{
			return envelopeFrom;
		}

		public string GetHeaderText()
		{
			return FormatHeaders(false);
		}

		public string GetMessageSet()
		{
			return messageSet;
		}

		public void SetMessageSet(string value)
		{
			messageSet = value != null ? value : "";
		}

		public long GetMessageSize()
		{
			return messageSize;
		}

		public string GetEnvelopeSubject()
		{
			return envelopeSubject;
		}

		/// <summary>
		/// Uses the charset recorded by the last body fetch when there is one, otherwise decodes
		/// through t.m, the counterpart of the t.r encoding used by SetMessageText.
		/// </summary>
		public string GetDecodedBody()
		{
			if (messageTextCharset.Length > 0)
			{
				return TextUtil.Xj(messageBuffer.m(), messageTextCharset);
			}
			return ((CertificateStoreBase)this).t.m(messageBuffer.m());
		}

		public void SetMessageText(string text)
		{
			string value = text != null ? text : "";
			// Clears messageTextCharset so GetDecodedBody decodes this text back through t rather
			// than with a charset from an earlier fetch.
			messageBuffer.K(((CertificateStoreBase)this).t.r(value));
			messageTextCharset = "";
		}

		public void SetFetchingPart(bool value)
		{
			fetchingPart = value;
		}

		public void SetAutoDecodeHeaders(bool value)
		{
			autoDecodeHeaders = value;
		}

		public bool GetAutoDecodeHeaders()
		{
			return autoDecodeHeaders;
		}

		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		public void SetPartId(string value)
		{
			partId = value != null ? value : "";
		}

		public void SetPassword(string value)
		{
			password = value != null ? value : "";
		}

		public int GetRecentCount()
		{
			return recentCount;
		}

		public string GetSortCriteria()
		{
			return sortCriteria;
		}

		/// <summary>
		/// Strips a leading "(" and, when present, a trailing ")" repeatedly, so RunSort and action
		/// 9 can add exactly one pair of parentheses themselves.
		/// </summary>
		public void SetSortCriteria(string criteria)
		{
			if (criteria == null)
			{
				criteria = "";
			}
			while (criteria.StartsWith("("))
			{
				int end = criteria.Length;
				if (criteria[end - 1] == ')')
				{
					end--;
				}
				criteria = TextUtil.I(criteria, 1, end);
			}
			sortCriteria = criteria;
		}

		public void SetUseUid(bool value)
		{
			useUid = value;
		}

		public string GetUserName()
		{
			return userName;
		}

		public void SetUserName(string value)
		{
			userName = value != null ? value : "";
		}

		/// <summary>
		/// Byte-to-text conversion goes through t, the same object used to encode outgoing text.
		/// </summary>
		protected internal override string DecodeBytes(byte[] buf, int start, int length)
		{
			return ((CertificateStoreBase)this).t.y(buf, start, length);
		}

		protected internal override int GetPendingCount()
		{
			return 0;
		}

		/// <summary>
		/// Hook applied only to SEARCH criteria; a SORT sends searchCriteria untouched.
		/// </summary>
		protected internal virtual string TransformSearchCriteria(string criteria)
		{
			return criteria;
		}

		protected internal void SetFetchOption(string value)
		{
			fetchOption = value;
		}

		#endregion
		//--------------------------------------------------------
		#region IMAP Component Response Handling
		//--------------------------------------------------------

		internal override void ReadLiteralResponse()
		{
			// For actions 21 and 22, this joins a response line and any literal that follows into
			// base.t. Each line ending in "{n}" is followed by CRLF and exactly n bytes. For
			// example, "* 1 FETCH (BODY[1] {5}", then "hello", then ")" yields "* 1 FETCH (BODY[1]
			// {5}\r\nhello)". Other actions just read one line.
			try
			{
				ado.GA(true);
				if (currentAction != 21 && currentAction != 22)
				{
					base.ReadLiteralResponse();
					return;
				}
				TextBuilder response = new TextBuilder();
				while (true)
				{
					base.ReadLiteralResponse();
					response.YH(base.t);
					// A line not ending in "}" carries no literal, so it closes the joined
					// response.
					if (!base.t.EndsWith("}"))
					{
						break;
					}
					int start = base.t.LastIndexOf("{") + 1;
					int length = int.Parse(TextUtil.I(base.t, start, base.t.Length - 1));
					response.YH("\r\n");
					// The literal length goes into afz[1].H, which NotifyProgress later reads
					// through afz[1].L.
					afz[1].H = length;
					if (length > 0)
					{
						if (currentAction != 19)
						{
							NotifyStart(1);
						}
						lf(CertificateStoreBase.acl);
						// The literal is read under the acs lock with lf(acl) in place, and lf(M)
						// is restored after the last byte.
						lock (acs)
						{
							int received = 0;
							// Each pass sets ado.Gn to the bytes still owed and consumes at most
							// that many from afv. Bytes past the literal stay buffered for the
							// next line.
							while (received < length)
							{
								int remaining = length - received;
								ado.Gn(remaining);
								lx(true);
								va();
								if (afv.i() > 0)
								{
									int count = Math.Min(remaining, afv.i());
									received += count;
									string chunk = afv.U(0, count);
									afv.F(0, count);
									if (currentAction != 19)
									{
										NotifyProgress(1, received, chunk);
									}
									response.YH(chunk);
								}
							}
							lx(false);
						}
						if (currentAction != 19)
						{
							NotifyEnd(1);
						}
						ado.Gn(0);
						lf(CertificateStoreBase.M);
					}
				}
				base.t = response.c();
			}
			finally
			{
				// Restores ado.GA(false) even when a read throws.
				ado.GA(false);
			}
		}

		/// <summary>
		/// Any unparsable text, such as "NIL" or an out-of-range value, yields 0.
		/// </summary>
		internal static int ParseInt(string text)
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

		/// <summary>
		/// Like ParseInt but for 64-bit sizes; failure yields 0L.
		/// </summary>
		internal static long ParseLong(string text)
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
		/// Walks a parenthesized list as key/value pairs and returns the header-decoded value of
		/// the first key that TextUtil.Xq matches to name. A dangling key or no match gives "".
		/// </summary>
		private string GetParameter(string list, string name)
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(list, true);
			while (tokenizer.a())
			{
				string key = tokenizer.V();
				if (!tokenizer.a())
				{
					return "";
				}
				string value = tokenizer.V();
				if (TextUtil.Xq(key, name))
				{
					return DecodeHeaderValue(value);
				}
			}
			return "";
		}

		/// <summary>
		/// Skips leading parenthesized tokens, which are the child parts of a multipart structure,
		/// and copies the first other token, the subtype, through ResponseTokenizer.W.
		/// </summary>
		private string ExtractSubtype(string text)
		{
			string token = null;
			TextBuilder result = new TextBuilder();
			ResponseTokenizer tokenizer = new ResponseTokenizer(text, true);
			while (tokenizer.a() && (token == null || token.StartsWith("(")))
			{
				token = tokenizer.V(false);
			}
			if (token != null)
			{
				ResponseTokenizer.W(token, 0, result);
			}
			return result.c();
		}

		/// <summary>
		/// Handles untagged SELECT/EXAMINE lines: "* FLAGS (...)" sets flagList, "* 23 EXISTS" and
		/// "* 5 RECENT" set counts, and "* OK [UIDVALIDITY 42] ..." sets uidValidity to "42".
		/// </summary>
		private void ParseSelectResponse()
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			string first = tokenizer.V();
			string second = tokenizer.V();
			if (TextUtil.Xq(first, "FLAGS"))
			{
				flagList = second;
			}
			else if (TextUtil.Xq(second, "EXISTS"))
			{
				existsCount = ParseInt(first);
			}
			else if (TextUtil.Xq(second, "RECENT"))
			{
				recentCount = ParseInt(first);
			}
			else if (TextUtil.Xq(first, "OK"))
			{
				// The keyword is found case-insensitively, and the value runs up to the next "]".
				// Without a "]" the field stays unchanged.
				int index = base.t.ToLower().IndexOf("uidvalidity");
				if (index == -1)
				{
					return;
				}
				index += "uidvalidity".Length;
				int end = base.t.IndexOf("]", index);
				if (end == -1)
				{
					return;
				}
				uidValidity = TextUtil.I(base.t, index, end).Trim();
			}
		}

		/// <summary>
		/// Turns "* LIST (\HasNoChildren) "/" INBOX" into attributes, delimiter and a decoded name.
		/// EXISTS, RECENT and EXPUNGE lines arriving during the listing are consumed instead.
		/// </summary>
		private void ParseListResponse()
		{
			if (IsUntaggedStatus())
			{
				return;
			}
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			tokenizer.V();
			string attributes = tokenizer.V();
			string delimiter = tokenizer.V();
			string name = DecodeMailboxName(tokenizer.V());
			AddMailbox(name, delimiter, attributes);
		}

		/// <summary>
		/// An IMAP address is (name route mailbox host). The route is skipped, and the result is
		/// mailbox@host with the display name header-decoded.
		/// </summary>
		private EmailAddress ParseAddress(string item)
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(item, true);
			string displayName = DecodeHeaderValue(tokenizer.V());
			tokenizer.V();
			string address = tokenizer.V() + "@" + tokenizer.V();
			return new EmailAddress(displayName, address, "", 0);
		}

		/// <summary>
		/// NIL or "()" gives ""; otherwise every address is formatted with j() and joined with ",
		/// ". The loop stops at the first empty token.
		/// </summary>
		private string FormatAddressList(string text)
		{
			text = NilToEmpty(text);
			if (text.Length <= 0 || text.Equals("()"))
			{
				return "";
			}
			ResponseTokenizer tokenizer = new ResponseTokenizer(text, true);
			string item = tokenizer.V(false);
			TextBuilder result = new TextBuilder(ParseAddress(item).j());
			while ((item = tokenizer.V(false)).Length > 0)
			{
				result.YH(", ").YH(ParseAddress(item).j());
			}
			return result.c();
		}

		/// <summary>
		/// Same walk as FormatAddressList but returns the EmailAddress objects; NIL or "()" gives
		/// an empty list.
		/// </summary>
		private CertificateList ParseAddressList(string text)
		{
			CertificateList addresses = new CertificateList();
			text = NilToEmpty(text);
			if (text.Length <= 0 || text.Equals("()"))
			{
				return addresses;
			}
			ResponseTokenizer tokenizer = new ResponseTokenizer(text, true);
			string item = tokenizer.V(false);
			addresses.h(ParseAddress(item));
			while ((item = tokenizer.V(false)).Length > 0)
			{
				addresses.h(ParseAddress(item));
			}
			return addresses;
		}

		/// <summary>
		/// Reads the envelope fields in their fixed IMAP order: date, subject, from, sender,
		/// reply-to, to, cc, bcc, in-reply-to and message-id.
		/// </summary>
		private void ParseEnvelope(string text)
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(text, true);
			envelopeDate = NilToEmpty(tokenizer.V());
			envelopeSubject = DecodeHeaderValue(tokenizer.V());
			envelopeFrom = FormatAddressList(tokenizer.V(false));
			envelopeSender = FormatAddressList(tokenizer.V(false));
			envelopeReplyTo = FormatAddressList(tokenizer.V(false));

			// To, Cc and Bcc recipients are tagged with a(0), a(1) and a(2) and appended to
			// envelopeAddresses, which ParseMessageInfo replaces before each message.
			CertificateList to = ParseAddressList(tokenizer.V(false));
			for (int index = 0; index < to.d(); index++)
			{
				EmailAddress address = (EmailAddress)to.e(index);
				address.a(0);
				envelopeAddresses.Add(address);
			}

			CertificateList cc = ParseAddressList(tokenizer.V(false));
			for (int index = 0; index < cc.d(); index++)
			{
				EmailAddress address = (EmailAddress)cc.e(index);
				address.a(1);
				envelopeAddresses.Add(address);
			}

			CertificateList bcc = ParseAddressList(tokenizer.V(false));
			for (int index = 0; index < bcc.d(); index++)
			{
				EmailAddress address = (EmailAddress)bcc.e(index);
				address.a(2);
				envelopeAddresses.Add(address);
			}

			inReplyTo = NilToEmpty(tokenizer.V());
			envelopeMessageId = NilToEmpty(tokenizer.V());
		}

		private bool IsUntaggedStatus()
		{
			return HandleUntaggedStatus("");
		}

		/// <summary>
		/// Consumes EXISTS and RECENT lines by updating the counts, and EXPUNGE lines by ignoring
		/// them. Action 9 passes "FETCH" so FETCH lines are also swallowed rather than overwriting
		/// searchResponse.
		/// </summary>
		private bool HandleUntaggedStatus(string expected)
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			string count = tokenizer.V();
			string keyword = tokenizer.V();
			if (TextUtil.Xq(keyword, "EXISTS"))
			{
				existsCount = ParseInt(count);
				return true;
			}
			if (TextUtil.Xq(keyword, "RECENT"))
			{
				recentCount = ParseInt(count);
				return true;
			}
			if (TextUtil.Xq(keyword, "EXPUNGE"))
			{
				return true;
			}
			if (!TextUtil.yr(expected) && expected.IndexOf(keyword) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears bodyParts, then parses the top-level structure. A multipart message gets
		/// contentType "multipart/&lt;subtype&gt;" and one entry per child, numbered 1, 2 and so
		/// on. A single-part message fills contentType, charset, contentEncoding and both size
		/// fields but adds no part entries.
		/// </summary>
		private void ParseBodyStructure(string text)
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(text, true);
			bodyParts.Clear();
			string token = tokenizer.V(false);
			if (token.StartsWith("("))
			{
				string subtype = ExtractSubtype(text);
				contentType = "multipart/" + subtype;
				int index = 1;
				while (token.StartsWith("("))
				{
					ParseBodyPart(token, (index++).ToString(), subtype);
					token = tokenizer.V(false);
				}
			}
			else
			{
				contentType = token + "/" + tokenizer.V();
				charset = GetParameter(tokenizer.V(), "CHARSET");
				// Skips the body id and description fields to reach the encoding and size.
				tokenizer.V();
				tokenizer.V();
				contentEncoding = tokenizer.V();
				token = tokenizer.V();
				messageSize = messageSizeLong = ParseLong(token);
			}
		}

		/// <summary>
		/// Records one body part, or recurses through a nested multipart: children of part "2"
		/// become "2.1", "2.2" and so on. For a single part it reads type, parameters, id, skipped
		/// description, encoding and size, then the optional fields that follow.
		/// </summary>
		private void ParseBodyPart(string part, string partNumber, string parentSubtype)
		{
			ResponseTokenizer tokenizer = new ResponseTokenizer(part, true);
			string token = tokenizer.V(false);
			if (token.StartsWith("("))
			{
				string subtype = ExtractSubtype(part);
				int index = 1;
				while (token.StartsWith("("))
				{
					string prefix = partNumber.Length != 0 ? partNumber + "." : partNumber;
					ParseBodyPart(token, prefix + index++, subtype);
					token = tokenizer.V(false);
				}
				return;
			}

			string type = token.ToLower() + "/" + tokenizer.V().ToLower();
			string parameters = tokenizer.V();
			string contentId = NilToEmpty(tokenizer.V());
			tokenizer.V();
			string encoding = tokenizer.V();
			long size = ParseLong(tokenizer.V());
			string disposition = "";

			// A message/rfc822 part is followed by the envelope, the nested body structure and a
			// line count. The optional MD5 and disposition follow those.
			if (TextUtil.Xq(type, "message/rfc822"))
			{
				tokenizer.V();
				string nested = tokenizer.V(false);
				tokenizer.V();
				if (tokenizer.a())
				{
					tokenizer.V();
				}
				if (tokenizer.a())
				{
					disposition = NilToEmpty(tokenizer.V());
				}
				AddBodyPartInfo(partNumber, size, type, "", encoding, parameters, parentSubtype, contentId, disposition);
				if (nested.Length == 0)
				{
					return;
				}
				// The part is recorded first, then its nested body. A single nested part is
				// numbered partNumber + ".1", for example "3.1". A nested multipart keeps
				// partNumber so its children become "3.1", "3.2" and so on.
				string nestedNumber = nested.Length > 1 && nested[1] != '(' ? partNumber + ".1" : partNumber;
				ParseBodyPart(nested, nestedNumber, "");
				return;
			}

			string parameterList = "";
			// Strips the outer parentheses of the parameter list; any exception, as with a short
			// value, leaves it "".
			try
			{
				parameterList = TextUtil.I(parameters, 1, parameters.Length - 1);
			}
			catch (Exception)
			{
			}
			if (type.StartsWith("text/"))
			{
				tokenizer.V();
			}
			if (tokenizer.a())
			{
				tokenizer.V();
			}
			if (tokenizer.a())
			{
				disposition = NilToEmpty(tokenizer.V());
			}
			string fileName = GetParameter(parameterList, "NAME");
			// The disposition's FILENAME, then FILENAME*, is searched when useAttachmentNameParam
			// is off or the NAME parameter is empty. A value found there replaces NAME only when
			// it is non-empty.
			if (!useAttachmentNameParam || fileName.Length == 0 && disposition.Length > 0)
			{
				string found = "";
				bool extended = false;
				while (true)
				{
					ResponseTokenizer dispositionTokenizer = new ResponseTokenizer(disposition, true);
					while (dispositionTokenizer.a() && found.Length == 0)
					{
						found = GetParameter(dispositionTokenizer.V(), "FILENAME" + (extended ? "*" : ""));
					}
					if (found.Length > 0)
					{
						// The starred form is decoded by DecodeExtendedValue only when
						// autoDecodeHeaders is on; otherwise it is kept raw.
						if (extended && autoDecodeHeaders)
						{
							found = DecodeExtendedValue(found);
						}
						break;
					}
					if (extended)
					{
						break;
					}
					extended = true;
				}
				if (found.Length > 0)
				{
					fileName = found;
				}
			}
			AddBodyPartInfo(partNumber, size, type, fileName, encoding, parameters, parentSubtype, contentId, disposition);
		}

		/// <summary>
		/// Decodes the charset'language'value form: text before the first quote is the charset, and
		/// text after the last quote is the value. Each "%" (ASCII 37) followed by two more
		/// characters becomes one byte via TextUtil.yL masked to 8 bits. The bytes are finally
		/// converted with that charset.
		/// </summary>
		private string DecodeExtendedValue(string value)
		{
			if (TextUtil.yr(value))
			{
				return value;
			}
			int first = value.IndexOf("'");
			int last = value.LastIndexOf("'");
			string encoding = "";
			if (first != last && first != -1 && last != -1)
			{
				encoding = TextUtil.I(value, 0, first);
				value = TextUtil.XP(value, last + 1);
			}
			if (TextUtil.yr(value))
			{
				return value;
			}
			byte[] bytes = TextUtil.XH(value, ((CertificateStoreBase)this).t.g());
			ByteBuffer decoded = new ByteBuffer();
			for (int index = 0; index < bytes.Length; index++)
			{
				byte current = bytes[index];
				if (current == 37 && index + 2 < bytes.Length)
				{
					decoded.m((byte)(TextUtil.yL(((CertificateStoreBase)this).t.y(bytes, index + 1, 2)) & 255L));
					index += 2;
				}
				else
				{
					decoded.m(current);
				}
			}
			return TextUtil.Xj(decoded.m(), encoding);
		}

		/// <summary>
		/// Routes a "* n FETCH (...)" line. EXISTS, RECENT and EXPUNGE lines are consumed, and
		/// action 50 reads only the part MIME header. When fetchOption requests BODY but the line
		/// has none, as with a flags-only update, the line is dropped so it does not add a message
		/// entry.
		/// </summary>
		private void ParseFetchResponse()
		{
			if (IsUntaggedStatus())
			{
				return;
			}
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			string number = tokenizer.V();
			tokenizer.V();
			ResponseTokenizer items = new ResponseTokenizer(tokenizer.V(false), true);
			if (currentAction == 50)
			{
				ParseMimeHeaderFetch(items);
				return;
			}
			if (fetchOption.Contains("BODY") && !base.t.Contains("BODY"))
			{
				return;
			}
			ParseMessageInfo(number, items);
		}

		/// <summary>
		/// While fetchingPart is on, reads the BODY[partId.MIME] item and keeps its
		/// Content-Transfer-Encoding and the charset parameter of its Content-Type for
		/// WriteBodyData and ParseBodyFetch.
		/// </summary>
		private void ParseMimeHeaderFetch(ResponseTokenizer items)
		{
			string name;
			while ((name = items.V()).Length > 0)
			{
				string value = items.V(false);
				if (fetchingPart && TextUtil.Xq(name, "BODY[" + partId + ".MIME]"))
				{
					MimeHeaderParser parser = new MimeHeaderParser(value);
					for (int index = 0; index < parser.a(); index++)
					{
						string header = parser.d(index);
						if (TextUtil.Xq(header, "Content-Transfer-Encoding"))
						{
							partTransferEncoding = parser.e(index);
						}
						else if (TextUtil.Xq(header, "Content-Type"))
						{
							CertificateList parameters = ContentParameter.m(parser.e(index));
							for (int position = 0; position < parameters.d(); position++)
							{
								ContentParameter parameter = (ContentParameter)parameters.e(position);
								if (parameter.K("charset"))
								{
									partCharset = parameter.S();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps the trimmed value of the first BODY item as partHeaders and parses it into
		/// headers, ignoring any later items.
		/// </summary>
		private void ParsePartHeaderFetch()
		{
			headers.Clear();
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			tokenizer.V();
			tokenizer.V();
			ResponseTokenizer items = new ResponseTokenizer(tokenizer.V(false), true);
			string name;
			while ((name = items.V()).Length > 0)
			{
				if (name.StartsWith("BODY"))
				{
					string value = items.V(false);
					partHeaders = value.Trim();
					ProcessHeaders(partHeaders);
					return;
				}
			}
		}

		/// <summary>
		/// Resets every per-message field first so nothing carries over from the previous FETCH
		/// line. A UID item replaces the sequence number, and the collected fields become one
		/// AddMessageInfo call.
		/// </summary>
		private void ParseMessageInfo(string number, ResponseTokenizer items)
		{
			messageNumber = number;
			envelopeSubject = "";
			contentType = "";
			contentEncoding = "";
			inReplyTo = "";
			envelopeMessageId = "";
			flags = "";
			envelopeFrom = "";
			envelopeSender = "";
			envelopeReplyTo = "";
			envelopeDate = "";
			internalDate = "";
			messageBuffer = new ByteBuffer();
			messageTextCharset = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			headers.Clear();
			messageSize = 0L;
			envelopeAddresses = new CertificateList();
			string name;
			while ((name = items.V()).Length > 0)
			{
				string value = items.V(false);
				if (TextUtil.Xq(name, "UID"))
				{
					messageNumber = value;
				}
				else if (TextUtil.Xq(name, "FLAGS"))
				{
					flags = NilToEmpty(value);
				}
				else if (TextUtil.Xq(name, "INTERNALDATE"))
				{
					internalDate = NilToEmpty(value);
				}
				else if (TextUtil.Xq(name, "RFC822.SIZE"))
				{
					messageSize = messageSizeLong = ParseLong(value);
				}
				else if (TextUtil.Xq(name, "ENVELOPE"))
				{
					ParseEnvelope(value);
				}
				else if (TextUtil.Xq(name, "BODY") || TextUtil.Xq(name, "BODYSTRUCTURE"))
				{
					ParseBodyStructure(value);
				}
				else if (TextUtil.Xq(name, "X-GM-THRID"))
				{
					gmailThreadId = NilToEmpty(value);
				}
				else if (TextUtil.Xq(name, "X-GM-MSGID"))
				{
					gmailMessageId = NilToEmpty(value);
				}
				else if (TextUtil.Xq(name, "X-GM-LABELS"))
				{
					// The label list is passed through DecodeMailboxName like other mailbox names.
					gmailLabels = DecodeMailboxName(NilToEmpty(value));
				}
			}
			AddMessageInfo(messageNumber, envelopeSubject, envelopeDate, envelopeFrom, flags, messageSize, gmailMessageId, gmailThreadId, gmailLabels);
		}

		/// <summary>
		/// Clears headers on each FETCH line, so after a multi-message fetch only the last
		/// message's headers remain. Item names are uppercased before matching, and a UID item sets
		/// messageNumber.
		/// </summary>
		private void ParseHeaderFetch()
		{
			if (IsUntaggedStatus())
			{
				return;
			}
			headers.Clear();
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			tokenizer.V();
			tokenizer.V();
			tokenizer = new ResponseTokenizer(tokenizer.V(false), true);
			string name;
			while ((name = tokenizer.V().ToUpper()).Length > 0)
			{
				string value = tokenizer.V(false);
				if (name.Equals("UID"))
				{
					messageNumber = value;
				}
				else if (name.StartsWith("BODY") || name.StartsWith("RFC822"))
				{
					ProcessHeaders(value.Trim());
				}
			}
		}

		/// <summary>
		/// Writes the header text to the output when includeHeaders and base.m() hold, then parses
		/// each line into headers. The progress total is text.Length + 4, so 100 characters give
		/// 104, covering a CRLF per line and a final blank line.
		/// </summary>
		private void ProcessHeaders(string text)
		{
			int position = 0;
			if (includeHeaders && base.m())
			{
				afz[1].H = text.Length + 4;
				NotifyStart(1);
			}
			// The text passes through TextUtil.P before being split on CRLF, and the written copy
			// is built from these lines.
			string unfolded = TextUtil.P(text);
			string[] lines = TextUtil.Xf(unfolded, "\r\n");
			for (int index = 0; index < lines.Length; index++)
			{
				if (includeHeaders && base.m())
				{
					try
					{
						e(TextUtil.XH(lines[index], ((CertificateStoreBase)this).t.g()), CertificateStoreBase.M);
					}
					catch (ImapException caught)
					{
						F(caught);
						X(caught);
					}
					position += lines[index].Length + 2;
					NotifyProgress(1, position, lines[index] + "\r\n");
				}
				// Blank lines are skipped for parsing but still written above.
				if (lines[index].Length == 0)
					continue;
				string name = "";
				string value = lines[index];
				// A line starting with whitespace keeps name "", so AddHeader appends it to the
				// previous header. A "Name: value" line is split at its first colon.
				if (!char.IsWhiteSpace(lines[index][0]))
				{
					int colon = lines[index].IndexOf(":");
					if (colon > 0)
					{
						name = TextUtil.I(value, 0, colon);
						value = TextUtil.XP(value, colon + 1);
					}
					else if (colon == 0 && ignoreEmptyHeaderFields)
					{
						// A line starting with ":" gets its own entry only when
						// ignoreEmptyHeaderFields is on: the rest of the line becomes the name and
						// the value is empty. Otherwise it is treated as a continuation.
						name = TextUtil.XP(value, colon + 1).Trim();
						value = "";
					}
				}
				// The flag passed on is true when decoding left the value unchanged.
				string decoded = DecodeHeaderValue(value);
				AddHeader(name, decoded, decoded.Equals(value));
			}
			if (includeHeaders && base.m())
			{
				try
				{
					e(CertificateStoreBase.acl, CertificateStoreBase.M);
				}
				catch (ImapException caught)
				{
					F(caught);
					X(caught);
				}
				position += 2;
				NotifyProgress(1, position, "\r\n");
				NotifyEnd(1);
			}
		}

		/// <summary>
		/// Encoding 1 is decoded by TextUtil.o; other codes go through codec, which is how
		/// WriteBodyData gets quoted-printable with code 2. A codec ImapException returns
		/// CertificateStoreBase.acl.
		/// </summary>
		private byte[] DecodeContent(int encoding, string text)
		{
			if (encoding == 1)
			{
				return TextUtil.o(text);
			}
			codec.L(false);
			codec.e(((CertificateStoreBase)this).t.r(text));
			codec.d(encoding);
			try
			{
				codec.h();
			}
			catch (ImapException)
			{
				return CertificateStoreBase.acl;
			}
			return codec.S();
		}

		private void WriteBodyData(string text, int position)
		{
			byte[] data = null;
			bool appendLineBreak = true;
			try
			{
				string encoding = "";
				// Transfer decoding applies only while fetchingPart is on. Action 21 uses the
				// encoding from the body structure, and part fetches use the encoding read in
				// action 50.
				if (fetchingPart)
				{
					if (currentAction == 21)
					{
						encoding = contentEncoding;
					}
					else
					{
						encoding = partTransferEncoding;
					}
				}
				if (encoding != null && encoding.Length > 0)
				{
					if (TextUtil.Xq(encoding, "quoted-printable"))
					{
						data = DecodeContent(2, text);
						// A quoted-printable line ending in "=" is a soft break, so no CRLF is
						// added after it.
						appendLineBreak = !text.EndsWith("=");
					}
					else if (TextUtil.Xq(encoding, "base64"))
					{
						data = DecodeContent(1, text);
						// Base64 lines never get a CRLF appended, so the decoded bytes are
						// contiguous.
						appendLineBreak = false;
					}
					else if (!(TextUtil.Xq(encoding, "7bit") || TextUtil.Xq(encoding, "8bit") || TextUtil.Xq(encoding, "binary")))
					{
						// Any encoding other than quoted-printable, base64, 7bit, 8bit or binary
						// goes to p with error 317. Exceptions in this block go to X and F, and
						// the chunk is not written.
						p(317, "Unknown content encoding \"" + encoding + "\".");
					}
				}
			}
			catch (ImapException caught)
			{
				X(caught);
				F(caught);
				return;
			}
			// Undecoded text is converted to bytes through t.r.
			if (data == null)
			{
				data = ((CertificateStoreBase)this).t.r(text);
			}
			if (appendLineBreak)
			{
				byte[] extended = new byte[data.Length + 2];
				ArrayUtil.y(data, 0, extended, 0, data.Length);
				ArrayUtil.y(CertificateStoreBase.M, 0, extended, data.Length, 2);
				data = extended;
				text += "\r\n";
			}
			// The bytes go out through e when base.m() holds; otherwise they are added to
			// messageBuffer for GetDecodedBody and GetMessageBytes.
			if (base.m())
			{
				try
				{
					e(data, CertificateStoreBase.acl);
				}
				catch (ImapException caught)
				{
					F(caught);
					X(caught);
				}
			}
			else
			{
				messageBuffer.U(data);
			}
			NotifyProgress(1, position, text);
		}

		/// <summary>
		/// Reads one FETCH body into the output or messageBuffer. A trailing "{n}" gives a literal
		/// length; otherwise the line itself may hold a quoted body. Afterwards it records which
		/// charset GetDecodedBody should use.
		/// </summary>
		private void ParseBodyFetch()
		{
			if (IsUntaggedStatus())
			{
				return;
			}
			int length = -1;
			int position = 0;
			if (base.t.EndsWith("}"))
			{
				length = int.Parse(TextUtil.I(base.t, base.t.LastIndexOf("{") + 1, base.t.Length - 1));
			}
			else
			{
				// Counts parenthesis depth outside quoted strings, stepping past escaped
				// characters, to tell a complete line from one still open.
				int depth = 0;
				bool quoted = false;
				for (int index = 0; index < base.t.Length; index++)
				{
					char current = base.t[index];
					if (current == '"')
					{
						quoted = !quoted;
					}
					else if (quoted && current == '\\')
					{
						index++;
					}
					else if (current == '(')
					{
						depth++;
					}
					else if (current == ')')
					{
						depth--;
					}
				}
				ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
				string token = tokenizer.X();
				// On a balanced line, the last token counts as an inline body only when a quote
				// precedes it. Otherwise, as with a FLAGS-only reply, nothing is written.
				if (depth == 0)
				{
					if (TextUtil.yr(token))
					{
						return;
					}
					int tokenIndex = base.t.LastIndexOf(token);
					if (tokenIndex > 0 && base.t[tokenIndex - 1] == '"')
					{
						base.t = token;
					}
					else
					{
						return;
					}
				}
			}
			// A fresh buffer per message keeps earlier body bytes out.
			messageBuffer = new ByteBuffer();
			// i(0L) runs here only when headers are not included, because SaveMessageToFile and
			// FetchBodyText already did it before writing the headers.
			if (base.m() && !includeHeaders)
			{
				try
				{
					if (afx.Length != 0)
					{
						i(0L);
					}
				}
				catch (ImapException caught)
				{
					F(caught);
					X(caught);
				}
			}
			afz[1].H = length;
			NotifyStart(1);
			if (length < 0)
			{
				WriteBodyData(base.t, position);
			}
			else
			{
				// Reads lines until the literal length is used up, counting 2 per line for CRLF
				// and clipping a line that would run past the end. With length 12, "hello" brings
				// position to 7 and "abc" to 12, which ends the loop.
				while (position < length)
				{
					ReadLiteralResponse();
					if (position + base.t.Length > length)
					{
						base.t = TextUtil.I(base.t, 0, length - position);
					}
					position += base.t.Length + 2;
					WriteBodyData(base.t, position);
				}
			}
			NotifyEnd(1);
			// FetchBodyText uses the charset from the body structure, a part fetch uses the
			// charset from its MIME header, and otherwise none is kept.
			if (currentAction == 21 && charset.Length > 0)
			{
				messageTextCharset = charset;
			}
			else if (fetchingPart && partCharset.Length > 0)
			{
				messageTextCharset = partCharset;
			}
			else
			{
				messageTextCharset = "";
			}
		}

		/// <summary>
		/// Splits "* ACL mailbox id rights id rights ..." into one NotifyFlags call per
		/// identifier/rights pair.
		/// </summary>
		private void ParseAclResponse()
		{
			if (IsUntaggedStatus())
			{
				return;
			}
			ResponseTokenizer tokenizer = new ResponseTokenizer(base.t);
			tokenizer.V();
			tokenizer.V();
			string name = DecodeMailboxName(tokenizer.V());
			while (tokenizer.a())
			{
				string identifier = tokenizer.V();
				string rights = tokenizer.V();
				NotifyFlags(name, identifier, rights);
			}
		}

		/// <summary>
		/// Sends one authentication line, which is logged as outgoing, and logs the reply now in
		/// base.t. When checkOk is set, anything but a tagged OK throws error 311.
		/// </summary>
		private void SendAuthResponse(string response, bool checkOk)
		{
			SendLine(0, response);
			u(response, "\r\n");
			SendLine(1, base.t);
			if (checkOk && !base.t.StartsWith(commandCounter + " OK "))
			{
				throw new ImapException(311, "IMAP protocol error. " + base.t + ".");
			}
		}

		/// <summary>
		/// Builds "tag command arg1 arg2 {size}", sends it, then handles replies until its own tag
		/// returns. OK returns normally and any other tagged status throws 311. Reply lines tagged
		/// otherwise are passed over.
		/// </summary>
		private void ExecuteCommand(string command, string argument1, string argument2, string literal)
		{
			TextBuilder line = new TextBuilder();
			string tag = TextUtil.yE(++commandCounter);
			line.YH(tag).YH(' ');
			line.YH(command);
			if (argument1 != null)
			{
				// A null argument is left out, while an empty one is sent as "" so the argument
				// still appears on the line.
				line.YH(" ").YH(argument1.Length > 0 ? argument1 : "\"\"");
			}
			if (argument2 != null)
			{
				line.YH(" ").YH(argument2.Length > 0 ? argument2 : "\"\"");
			}
			if (literal != null)
			{
				// The literal size is its byte count after t.r encoding, not its character count.
				int size = ((CertificateStoreBase)this).t.r(literal).Length;
				line.YH(" {").YH((object)size).YH("}");
			}
			string text = line.c();
			SendLine(0, text);
			u(text, "\r\n");
			// When a literal is given, the server's continuation reply is logged before the
			// literal and a closing CRLF are sent.
			if (literal != null)
			{
				SendLine(1, base.t);
				SendLine(0, literal);
				h(literal);
				W(CertificateStoreBase.M);
			}
			// The loop starts on the reply already in base.t and reads the next line at the bottom
			// of each pass.
			while (true)
			{
				SendLine(1, base.t);
				if (base.t.StartsWith("*"))
				{
					if (subAction == 30)
					{
						if (currentAction == 9)
						{
							searchResponse = base.t;
						}
						else
						{
							// During RunSort, a "* SORT 4 2 7" line turns into messageSet "4,2,7";
							// any other untagged line sets it to "".
							SetMessageSet(base.t.StartsWith("* SORT ") ? TextUtil.XP(base.t, 7).Replace(' ', ',') : "");
						}
					}
					else
					{
						switch (currentAction)
						{
							case 1:
							case 4:
							case 5:
							case 52:
								ParseSelectResponse();
								break;
							// While hits are being fetched (subAction 29), FETCH lines become
							// message entries. In the SEARCH step, lines not consumed by
							// HandleUntaggedStatus("FETCH") are taken as the search result.
							case 9:
								if (subAction == 29)
								{
									ParseFetchResponse();
								}
								else if (!HandleUntaggedStatus("FETCH"))
								{
									searchResponse = base.t;
								}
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
								ParseHeaderFetch();
								break;
							case 21:
							case 22:
								ParseBodyFetch();
								break;
							case 31:
								ParseAclResponse();
								break;
							case 51:
								ParsePartHeaderFetch();
								break;
						}
					}
				}
				else if (base.t.StartsWith("+"))
				{
					// A "+" continuation ends the command only during Connect, so the
					// authentication steps can read the challenge from base.t. For other actions
					// the loop keeps reading.
					if (currentAction == 2)
					{
						return;
					}
				}
				else if (base.t.StartsWith(tag))
				{
					if (base.t.StartsWith(tag + " OK "))
					{
						return;
					}
					throw new ImapException(311, "IMAP protocol error. " + base.t + ".");
				}
				// Reads the next line; for body actions this also pulls in any literal, as
				// ReadLiteralResponse describes.
				ReadLiteralResponse();
			}
		}

		private void ExecuteCommand(string command)
		{
			ExecuteCommand(command, null, null, null);
		}

		private void ExecuteCommand(string command, string argument)
		{
			ExecuteCommand(command, argument, null, null);
		}

		private void ExecuteCommand(string command, string argument1, string argument2)
		{
			ExecuteCommand(command, argument1, argument2, null);
		}

		/// <summary>
		/// Throws 314 until a SELECT or EXAMINE has succeeded on the current connection.
		/// </summary>
		internal void RequireSelectedMailbox()
		{
			if (!mailboxSelected)
			{
				throw new ImapException(314, "Please select a mailbox first.");
			}
		}

		/// <summary>
		/// A pending sort runs first and may replace messageSet with the sorted list; an empty set
		/// afterwards throws 315.
		/// </summary>
		private void RequireMessageSet()
		{
			RunSort();
			if (messageSet.Length == 0)
			{
				throw new ImapException(315, "MessageSet cannot be empty for this Action.");
			}
		}

		private string WrapInParens(string value)
		{
			if (value.StartsWith("("))
			{
				return value;
			}
			return "(" + value + ")";
		}

		/// <summary>
		/// With alwaysReturnUids on, UID is added unless fetchOption already contains "UID". For
		/// example, "FLAGS" becomes "(FLAGS)", then "(FLAGS", then "(FLAGS UID)".
		/// </summary>
		private string BuildFetchItems()
		{
			if (!alwaysReturnUids)
			{
				return fetchOption;
			}
			if (fetchOption.IndexOf("UID") != -1)
			{
				return fetchOption;
			}
			string items = WrapInParens(fetchOption);
			if (items.EndsWith(")"))
			{
				items = TextUtil.I(items, 0, items.Length - 1);
			}
			items += " UID)";
			return items;
		}

		public bool IsReady()
		{
			return currentAction == 0;
		}

		public void StartAction(int action)
		{
			RunAction(action);
		}

		internal override void ResetConnectionState()
		{
			aff = 3;
		}

		private void RunAction(int action)
		{
			RunAction(action, "");
		}

		/// <summary>
		/// Runs one action start to finish on the calling thread. Action 0 only calls i() and
		/// returns. The busy check, the IDLE exit and the automatic connect happen under the acs
		/// lock, and the finally block always returns the session to idle.
		/// </summary>
		private void RunAction(int action, string argument)
		{
			if (action == 0)
			{
				((NetworkClient)this).i();
				return;
			}
			lock (acs)
			{
				// A second action while one runs throws 312, except during IDLE.
				if (currentAction != 0 && action != 0 && currentAction != 52)
				{
					throw new ImapException(312, "Busy performing current action.");
				}
				// During IDLE the call only sends DONE and returns; the requested action is not
				// run, and the IDLE thread finishes when the tagged reply arrives.
				if (currentAction == 52)
				{
					h("DONE\r\n");
					SendLine(0, "DONE");
					return;
				}
				base.K();
				// When Tu() is false, any action other than connect (2) or logout (3) first runs a
				// nested connect. That nested call resets currentAction to 0 before this action
				// sets its own number.
				if (!Tu() && action != 2 && action != 3)
				{
					RunAction(2);
				}
				currentAction = action;
				subAction = 0;
			}
			try
			{
				string items;
				switch (action)
				{
					case 1:
						ExecuteCommand("NOOP");
						break;
					case 52:
					{
						// IDLE runs with I(0) and the current thread reference saved. The previous
						// value from K() and the saved thread are restored in the finally block.
						int timeout = ((NetworkClient)this).K();
						I(0);
						Thread thread = ((NetworkClient)this).g;
						X();
						try
						{
							ExecuteCommand("IDLE");
						}
						finally
						{
							I(timeout);
							y(thread);
						}
						break;
					}
					case 2:
					{
						if (!Tu())
						{
							SendLine(2, "Connecting to IMAP server.");
							mailboxSelected = false;
							F();
							bool greetingRead = false;
							// Security mode 0 on port 143 is treated as mode 2, where the greeting
							// is read and a tagged command is sent before Tf(). Modes 0 and 1 call
							// Tf() before the greeting, and mode 3 calls neither.
							int securityMode = TW();
							if (securityMode == 0 && TC() == 143)
							{
								securityMode = 2;
							}
							switch (securityMode)
							{
								case 0:
								case 1:
									Tf();
									break;
								case 2:
									ReadLiteralResponse();
									greetingRead = true;
									SendLine(1, base.t);
									ExecuteCommand("");
									Tf();
									break;
								case 3:
									break;
							}
							// Reads and logs the greeting unless mode 2 already did.
							if (!greetingRead)
							{
								ReadLiteralResponse();
								SendLine(1, base.t);
							}
						}
						// The login method is chosen by base.Y; every branch after LOGIN is driven
						// by the "+" challenge lines ExecuteCommand hands back during Connect.
						switch (base.Y)
						{
							case 0:
								// User name and password go through ResponseTokenizer.y with flags
								// true and false respectively.
								ExecuteCommand("LOGIN", ResponseTokenizer.y(userName, true), ResponseTokenizer.y(password, false));
								break;
							case 1:
							{
								ExecuteCommand("AUTHENTICATE CRAM-MD5");
								// The challenge is the text after the first space of the "+ "
								// line; it is decoded by TextUtil.ya, answered by v with the
								// credentials, and encoded by TextUtil.yM.
								string challenge = TextUtil.XP(base.t, base.t.IndexOf(" ") + 1);
								string response = TextUtil.yM(v(TextUtil.ya(challenge), userName, password));
								SendAuthResponse(response, true);
								break;
							}
							// NTLM takes two rounds: an initial message, then a reply computed
							// from the server's challenge text; only the second reply is checked
							// for OK.
							case 2:
								ExecuteCommand("AUTHENTICATE NTLM");
								SendAuthResponse(y("NTLM", userName, password, Tk(), ""), false);
								SendAuthResponse(y("NTLM", userName, password, Tk(), TextUtil.XP(base.t, base.t.IndexOf(" "))), true);
								break;
							case 3:
							case 4:
							{
								ExecuteCommand("AUTHENTICATE PLAIN");
								PlainAuthenticator plain = new PlainAuthenticator();
								plain.U(1);
								SendAuthResponse(plain.u(userName, password, authorizationIdentity), true);
								break;
							}
							case 7:
							{
								XOAuth2Auth oauth = new XOAuth2Auth();
								oauth.U(1);
								ExecuteCommand("AUTHENTICATE XOAUTH2", oauth.u(userName, password, authorizationIdentity));
								// A "+ " reply here carries error details: they are decoded with
								// TextUtil.o and TextUtil.yM, an empty line ends the exchange, and
								// error 311 is thrown with them.
								if (base.t.StartsWith("+ "))
								{
									string error = TextUtil.XP(base.t, 2);
									error = error.Trim();
									error = TextUtil.yM(TextUtil.o(error));
									SendAuthResponse("\r\n", false);
									throw new ImapException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
								}
								break;
							}
							case 5:
							{
								DigestMd5Auth digest = new DigestMd5Auth();
								digest.U(1);
								// The digest URI is "imap/" plus the host. The response has its
								// CRLFs removed, and a final empty response collects the tagged
								// OK.
								digest.F("imap/" + GetHost());
								ExecuteCommand("AUTHENTICATE DIGEST-MD5");
								digest.i(TextUtil.XP(base.t, base.t.IndexOf(" ") + 1));
								string response = digest.u(userName, password, authorizationIdentity);
								SendAuthResponse(response.Replace("\r\n", ""), false);
								SendAuthResponse("", true);
								break;
							}
							case 6:
							{
								ExecuteCommand("AUTHENTICATE GSSAPI");
								// The service principal from S() is used when set; otherwise
								// "IMAP4/" plus the host.
								string servicePrincipal = ((CredentialProvider)this).S();
								if (servicePrincipal == null || servicePrincipal.Length == 0)
								{
									servicePrincipal = "IMAP4/" + Tk();
								}
								SendAuthResponse(y("Kerberos", userName, password, servicePrincipal, ""), false);
								SendAuthResponse(H(TextUtil.XP(base.t, base.t.IndexOf(" ") + 1), userName), true);
								break;
							}
						}
						break;
					}
					// LOGOUT is sent only while Tu() holds; lR(false) then runs.
					case 3:
						if (Tu())
						{
							ExecuteCommand("LOGOUT");
							SendLine(2, "Forcing disconnection from IMAP server.");
							lR(false);
						}
						break;
					// Counts, flag list and uidValidity are cleared first, so they show only what
					// this SELECT returns.
					case 4:
						flagList = "";
						existsCount = recentCount = 0;
						uidValidity = "";
						ExecuteCommand("SELECT", EncodeMailboxName(mailbox));
						// Reached only after the tagged OK, because ExecuteCommand throws on any
						// other status.
						mailboxSelected = true;
						break;
					case 5:
						flagList = "";
						existsCount = recentCount = 0;
						ExecuteCommand("EXAMINE", EncodeMailboxName(mailbox));
						mailboxSelected = true;
						break;
					case 6:
						ExecuteCommand("CREATE", EncodeMailboxName(mailbox));
						break;
					case 7:
						ExecuteCommand("DELETE", EncodeMailboxName(mailbox));
						break;
					case 8:
						ExecuteCommand("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
						break;
					// Runs SORT when sortCriteria is set, with the default charset UTF-8 and ALL
					// for empty criteria, otherwise SEARCH with transformed criteria. Then it
					// either records the bare hit numbers or fetches each hit separately.
					case 9:
					{
						RequireSelectedMailbox();
						searchResponse = "";
						messageInfos.Clear();
						string command = "";
						string criteria = searchCriteria;
						if (sortCriteria.Length > 0)
						{
							string sortCharset = ((CertificateStoreBase)this).d();
							if (sortCharset.Length == 0)
							{
								sortCharset = "UTF-8";
							}
							command = "SORT (" + sortCriteria + ") " + sortCharset;
							if (criteria.Length == 0)
							{
								criteria = "ALL";
							}
						}
						else
						{
							command = "SEARCH";
							criteria = TransformSearchCriteria(criteria);
						}
						// UID mode applies to the search itself and to the follow-up fetches.
						if (useUid || alwaysReturnUids)
						{
							command = "UID " + command;
						}
						ExecuteCommand(command, criteria);
						string token;
						// Without the fetch step, the per-message fields are cleared and each
						// number after the first two tokens ("*" and the keyword) becomes an entry
						// with empty details.
						if (skipFetchAfterSearch)
						{
							envelopeSubject = contentType = contentEncoding = messageNumber = inReplyTo = envelopeMessageId = flags = envelopeFrom = envelopeSender = envelopeReplyTo = envelopeDate = internalDate = gmailMessageId = gmailThreadId = gmailLabels = "";
							SetMessageText("");
							messageSize = 0L;
							headers.Clear();
							envelopeAddresses.Clear();
							ResponseTokenizer tokenizer = new ResponseTokenizer(searchResponse);
							tokenizer.V();
							tokenizer.V();
							while ((token = tokenizer.V()).Length > 0)
							{
								messageNumber = token;
								AddMessageInfo(messageNumber, "", "", "", "", 0L, "", "", "");
							}
							messageNumber = "";
						}
						else
						{
							ResponseTokenizer tokenizer = new ResponseTokenizer(searchResponse);
							tokenizer.V();
							tokenizer.V();
							// Each hit gets its own FETCH with fetchOption, not BuildFetchItems,
							// and each FETCH reply is parsed into a message entry.
							subAction = 29;
							string fetchCommand = useUid || alwaysReturnUids ? "UID FETCH" : "FETCH";
							while ((token = tokenizer.V()).Length > 0)
							{
								ExecuteCommand(fetchCommand, token, fetchOption);
							}
						}
						break;
					}
					case 10:
					{
						RequireSelectedMailbox();
						// The message is the folded headers plus a blank line, when headers exist,
						// followed by the decoded body; it is sent as a literal.
						string message = (headers.d() > 0 ? FormatHeaders(true) + "\r\n" : "") + GetDecodedBody();
						string options = null;
						// Flags become a parenthesized list, for example "\Seen" becomes
						// "(\Seen)". appendDateTime follows it and is wrapped in double quotes
						// unless already quoted.
						if (flags != null && flags.Length > 0)
						{
							options = WrapInParens(flags);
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
							if (!appendDateTime.StartsWith("\""))
							{
								options += "\"";
							}
							options += appendDateTime;
							if (!appendDateTime.EndsWith("\""))
							{
								options += "\"";
							}
						}
						ExecuteCommand("APPEND", EncodeMailboxName(mailbox), options, message);
						break;
					}
					case 11:
						RequireSelectedMailbox();
						RequireMessageSet();
						ExecuteCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
						break;
					// Copies the set to mailbox and then adds \Deleted to the originals; removing
					// them needs a later Expunge.
					case 26:
						RequireSelectedMailbox();
						RequireMessageSet();
						ExecuteCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
						ExecuteCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
						break;
					case 27:
						RequireSelectedMailbox();
						RequireMessageSet();
						ExecuteCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
						break;
					case 12:
						RequireSelectedMailbox();
						ExecuteCommand("CHECK");
						break;
					case 13:
						RequireSelectedMailbox();
						ExecuteCommand("EXPUNGE");
						break;
					case 14:
						RequireSelectedMailbox();
						ExecuteCommand("CLOSE");
						break;
					// LIST and LSUB use an empty reference and the mailbox field as the pattern;
					// the list is cleared first.
					case 15:
						mailboxes.Clear();
						ExecuteCommand("LIST \"\"", EncodeMailboxName(mailbox));
						break;
					case 16:
						mailboxes.Clear();
						ExecuteCommand("LSUB \"\"", EncodeMailboxName(mailbox));
						break;
					case 17:
						ExecuteCommand("SUBSCRIBE", EncodeMailboxName(mailbox));
						break;
					case 18:
						ExecuteCommand("UNSUBSCRIBE", EncodeMailboxName(mailbox));
						break;
					case 19:
						// messageInfos is cleared before the checks, so a failed check still
						// leaves the list empty.
						messageInfos.Clear();
						RequireSelectedMailbox();
						RequireMessageSet();
						items = BuildFetchItems();
						ExecuteCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
						break;
					case 20:
						RequireSelectedMailbox();
						RequireMessageSet();
						// With usePeek off, RFC822.HEADER is requested instead of
						// BODY.PEEK[HEADER].
						items = usePeek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						if (alwaysReturnUids)
						{
							items = "(" + items + " UID)";
						}
						ExecuteCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
						break;
					case 21:
						RequireSelectedMailbox();
						RequireMessageSet();
						// A byte range always uses BODY.PEEK[], the whole message, ignoring
						// usePeek; without a range, usePeek picks BODY.PEEK[TEXT] or RFC822.TEXT.
						if (rangeStart > 0L || rangeEnd > 0L)
						{
							items = "BODY.PEEK[]<" + (rangeStart == 0L ? 0L : rangeStart - 1L) + "." + (rangeEnd > 0L ? rangeEnd - rangeStart + 1L : 0L) + ">";
						}
						else
						{
							items = usePeek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
						}
						if (alwaysReturnUids)
						{
							items = "(" + items + " UID)";
						}
						ExecuteCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
						break;
					case 50:
						RequireSelectedMailbox();
						// Part fetches skip RequireMessageSet, so no pending sort runs. An empty
						// partId or rangeEnd below rangeStart throws 315.
						if (partId.Length == 0 || rangeEnd < rangeStart)
						{
							throw new ImapException(315, "A valid PartId is required for this Action.");
						}
						items = "BODY[" + partId + ".MIME]";
						ExecuteCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
						break;
					case 22:
						RequireSelectedMailbox();
						if (partId.Length == 0 || rangeEnd < rangeStart)
						{
							throw new ImapException(315, "A valid PartId is required for this Action.");
						}
						items = "BODY" + (usePeek ? ".PEEK" : "") + "[" + partId + "]";
						if (rangeStart > 0L || rangeEnd > 0L)
						{
							items = items + "<" + (rangeStart == 0L ? 0L : rangeStart - 1L) + "." + (rangeEnd > 0L ? rangeEnd - rangeStart + 1L : 0L) + ">";
						}
						ExecuteCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
						break;
					// Actions 23, 24 and 25 replace, add and remove flags through
					// BuildStoreArguments.
					case 23:
						RequireSelectedMailbox();
						RequireMessageSet();
						ExecuteCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArguments(23));
						break;
					case 24:
						RequireSelectedMailbox();
						RequireMessageSet();
						ExecuteCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArguments(24));
						break;
					case 25:
						RequireSelectedMailbox();
						RequireMessageSet();
						ExecuteCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArguments(25));
						break;
					case 31:
						ExecuteCommand("GETACL", EncodeMailboxName(mailbox));
						break;
					case 32:
						// aclIdentifier and aclRights are sent as given, without quoting or
						// encoding.
						ExecuteCommand("DELETEACL", EncodeMailboxName(mailbox), aclIdentifier);
						break;
					case 33:
						ExecuteCommand("SETACL", EncodeMailboxName(mailbox), aclIdentifier + " " + aclRights);
						break;
					case 51:
						RequireSelectedMailbox();
						RequireMessageSet();
						partHeaders = "";
						// The part number comes from the argument, not partId, so FetchMessagePart
						// can name any part.
						items = "BODY[" + argument + ".MIME]";
						ExecuteCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
						break;
					case 28:
						ExecuteCommand(rawCommand);
						break;
				}
			}
			finally
			{
				lock (acs)
				{
					// Runs on success and failure alike, so the session always returns to idle and
					// subAction to 0.
					currentAction = 0;
					X();
					subAction = 0;
					// When o reports 201, K(false, false) runs with its ImapException swallowed;
					// c() runs whenever o is set.
					if (((CertificateStoreBase)this).o != null)
					{
						if (((CertificateStoreBase)this).o.i() == 201)
						{
							try
							{
								K(false, false);
							}
							catch (ImapException)
							{
							}
						}
						((CertificateStoreBase)this).c();
					}
					// Body actions also call base.N() here; SaveMessageToFile and FetchBodyText
					// call it again in their own finally blocks.
					if (action == 21 || action == 22)
					{
						base.N();
					}
				}
			}
		}

		/// <summary>
		/// Action 23 sends "FLAGS (x)", 24 sends "+FLAGS (x)" and 25 sends "-FLAGS (x)". With
		/// storeKeyword "X-GM-LABELS" and storeValue "Work", action 24 sends "+X-GM-LABELS (Work)".
		/// </summary>
		private string BuildStoreArguments(int action)
		{
			string arguments = "";
			if (action == 24)
			{
				arguments += "+";
			}
			else if (action == 25)
			{
				arguments += "-";
			}
			if (storeKeyword.Length == 0)
			{
				arguments = arguments + "FLAGS " + WrapInParens(flags);
			}
			else
			{
				arguments = arguments + storeKeyword + " " + WrapInParens(storeValue);
			}
			return arguments;
		}

		/// <summary>
		/// The name passes through ResponseTokenizer.y(name, true) and then, when utf7MailboxNames
		/// is on, codec.te. An IOException is rethrown as ImapException.
		/// </summary>
		private string EncodeMailboxName(string name)
		{
			name = ResponseTokenizer.y(name, true);
			if (utf7MailboxNames)
			{
				try
				{
					name = codec.te(name);
				}
				catch (IOException caught)
				{
					throw new ImapException(caught);
				}
			}
			return name;
		}

		/// <summary>
		/// Reverses only the codec step of EncodeMailboxName; ResponseTokenizer.y is not undone
		/// here.
		/// </summary>
		private string DecodeMailboxName(string name)
		{
			if (utf7MailboxNames)
			{
				try
				{
					name = codec.tx(name);
				}
				catch (IOException caught)
				{
					throw new ImapException(caught);
				}
			}
			return name;
		}

		/// <summary>
		/// With sortCriteria set, sends "SORT (criteria) charset set". The set is messageSet, else
		/// searchCriteria, else ALL. For example, messageSet "1:10" with criteria "DATE" sends
		/// "SORT (DATE) UTF-8 1:10", and the reply "* SORT 3 1 2" makes messageSet "3,1,2".
		/// </summary>
		private void RunSort()
		{
			if (sortCriteria.Length > 0)
			{
				RequireSelectedMailbox();
				searchResponse = "";
				string criteria = (GetSortCriteria().StartsWith("(") ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")") ? "" : ")");
				string sortCharset = ((CertificateStoreBase)this).d().Length > 0 ? ((CertificateStoreBase)this).d() : "UTF-8";
				string set = GetMessageSet().Length > 0 ? messageSet : searchCriteria.Length > 0 ? searchCriteria : "ALL";
				// subAction 30 makes ExecuteCommand rewrite messageSet from the SORT reply instead
				// of routing it to the action's parser.
				subAction = 30;
				string command = useUid ? "UID SORT" : "SORT";
				ExecuteCommand(command, criteria + " " + sortCharset + " " + set);
				subAction = 0;
			}
		}

		/// <summary>
		/// Folded output, used for APPEND, wraps each header through t.a at 72 columns; unfolded
		/// output, used by GetHeaderText, writes "Name: value" lines. Each line ends in CRLF.
		/// </summary>
		internal string FormatHeaders(bool fold)
		{
			string result = "";
			for (int index = 0; index < headers.d(); index++)
			{
				HeaderItem header = (HeaderItem)headers.e(index);
				if (fold)
				{
					result = result + ((CertificateStoreBase)this).t.a(header.W() + ": ", header.o(), 72) + "\r\n";
				}
				else
				{
					result = result + header.W() + ": " + header.o() + "\r\n";
				}
			}
			return result;
		}

		/// <summary>
		/// NIL or empty gives "". With autoDecodeHeaders on, the value passes through t.h and then
		/// MimeHeaderParser.b.
		/// </summary>
		private string DecodeHeaderValue(string value)
		{
			value = NilToEmpty(value);
			if (value.Length <= 0)
			{
				return "";
			}
			if (autoDecodeHeaders)
			{
				return MimeHeaderParser.b(((CertificateStoreBase)this).t.h(value));
			}
			return value;
		}

		public byte[] GetMessageBytes()
		{
			return messageBuffer.m();
		}

		#endregion
		//--------------------------------------------------------
		#region IMAP Component Events
		//--------------------------------------------------------

		public override void OnBodyPart(string part, int position, string text, string unused)
		{
			// Each event method below forwards to the listener when one is set and does nothing
			// otherwise.
			if (listener != null)
			{
				listener.h(part, position, text);
			}
		}

		public override void NotifyStart(int direction)
		{
			if (listener != null)
			{
				listener.t(direction);
			}
		}

		public override void NotifyEnd(int direction)
		{
			if (listener != null)
			{
				listener.N(direction);
			}
		}

		public virtual void NotifyHeader(string name, string value)
		{
			if (listener != null)
			{
				listener.I(name, value);
			}
		}

		/// <summary>
		/// A nameless line extends the last stored header through q unless the list already exceeds
		/// headerLimit. A named line adds an entry while under the limit. The listener hears every
		/// line, stored or not.
		/// </summary>
		private void AddHeader(string name, string value, bool unchanged)
		{
			if (name.Length == 0 && headers.d() > 0 && !(headerLimit != -1 && headers.d() > headerLimit))
			{
				((HeaderItem)headers.o()).q(value, unchanged);
			}
			else if (name.Length > 0 && (headerLimit == -1 || headers.d() < headerLimit))
			{
				headers.h(new HeaderItem(name, value));
			}
			NotifyHeader(name, value);
		}

		public override void SendLine(int direction, string text)
		{
			// q(0) runs before every logged line, even without a listener.
			q(0);
			if (listener != null)
			{
				listener.Q(direction, text);
			}
		}

		public void NotifyFlags(string name, string identifier, string rights)
		{
			if (listener != null)
			{
				listener.s(name, identifier, rights);
			}
		}

		public virtual void AddMailbox(string name, string delimiter, string attributes)
		{
			// Stored only within mailboxLimit, as with the other limits; the listener is notified
			// regardless.
			if (mailboxLimit == -1 || (mailboxLimit > 0 && GetMailboxCount() < mailboxLimit))
			{
				MailboxInfo info = new MailboxInfo(name, delimiter, attributes);
				mailboxes.h(info);
			}
			if (listener != null)
			{
				listener.j(name, delimiter, attributes);
			}
		}

		public virtual void AddMessageInfo(string number, string subject, string date, string from, string messageFlags, long size, string messageId, string threadId, string labels)
		{
			// messageInfoLimit caps the stored entries; the listener still receives every entry,
			// without the three X-GM values.
			if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageInfoCount() < messageInfoLimit))
			{
				MessageInfo info = new MessageInfo(number, subject, date, from, messageFlags, size, messageId, threadId, labels);
				messageInfos.h(info);
			}
			if (listener != null)
			{
				listener.D(number, subject, date, from, messageFlags, size);
			}
		}

		public virtual void AddBodyPartInfo(string partNumber, long size, string type, string fileName, string encoding, string parameters, string parentSubtype, string contentId, string disposition)
		{
			// messagePartLimit caps stored parts; the listener is notified of every part.
			if (messagePartLimit == -1 || (messagePartLimit > 0 && GetBodyPartCount() < messagePartLimit))
			{
				BodyPartInfo info = new BodyPartInfo(partNumber, size, type, fileName, encoding, parameters, parentSubtype, contentId, disposition);
				bodyParts.h(info);
			}
			if (listener != null)
			{
				listener.h(partNumber, size, type, fileName, encoding, parameters, parentSubtype, contentId, disposition);
			}
		}

		public virtual void NotifyProgress(int direction, int position, string text)
		{
			if (listener != null)
			{
				// The listener also gets afz[direction].L(position), computed from the total set
				// in afz[direction].H before the transfer.
				listener.S(direction, position, afz[direction].L(position), text);
			}
		}

		/// <summary>
		/// Treats both null and the IMAP NIL atom, as matched by TextUtil.Xq, as "".
		/// </summary>
		private string NilToEmpty(string value)
		{
			return value == null || TextUtil.Xq(value, "NIL") ? "" : value;
		}

		#endregion
	}
}
