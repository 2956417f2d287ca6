/*
 * Runs an IMAP client session. Numeric action codes passed to BeginAction or ExecuteAction become
 * tagged IMAP commands: connect and authenticate, select, search or sort, fetch, store, copy, ACL,
 * IDLE and a custom command. SendCommand then reads reply lines until the tagged completion and
 * hands each untagged "*" line to a parser chosen by currentAction and subAction. The parsers fill
 * shared per-message fields (subject, flags, envelopes, headers, body buffer) and the
 * message-info, part and mailbox lists, and raise listener events. Only one action runs at a time:
 * currentAction is checked and set under a lock on ack, and the finally block of ExecuteAction
 * resets it to 0. GetOption is a named get/set switch over the tuning fields.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography;
using CalendarEvents;

namespace CalendarEvents
{
	internal class ImapSession : ContentSource
	{
		/// <summary>
		/// Target user and rights for the DELETEACL and SETACL actions (32 and 33).
		/// </summary>
		private string aclUser = "";
		private string aclRights = "";
		/// <summary>
		/// Action code now running, or 0 when idle. It picks the untagged-reply parser in
		/// SendCommand and the busy check in ExecuteAction.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Sub-state inside an action: 29 routes FETCH replies during a search, and 30 captures a
		/// SORT result into messageSet.
		/// </summary>
		private int subAction = 0;
		private string customCommand = "";
		private string mailbox = "Inbox";
		private string mailboxFlags = "";
		private string contentEncoding = "";
		private string bodyCharset = "";
		private string messageContentType = "";
		private int messageCount = 0;
		private string messageDate = "";
		private string internalDate = "";
		private string messageFlags = "";
		private string messageFrom = "";
		/// <summary>
		/// Maximum number of stored headers; -1 means no limit (see AddHeader).
		/// </summary>
		private int headerLimit = -1;
		private ObjectList headers = new ObjectList();
		private string messageId = "";
		private string messageInReplyTo = "";
		private string messageNetId = "";
		private string messageReplyTo = "";
		private string messageSender = "";
		private string messageSet = "";
		private string gmailMessageId = "";
		private string gmailThreadId = "";
		private string gmailLabels = "";
		private long messageSize = 0;
		private long messageSizeLong = 0;
		private string messageSubject = "";
		private ByteBuffer bodyBuffer = new ByteBuffer();
		private string bodyTextCharset = "";
		private string newMailboxName = "";
		private string partId = "";
		private string password = "";
		private int recentCount = 0;
		private string mimePartHeaders = "";
		private string searchCriteria = "";
		private string sortCriteria = "";
		/// <summary>
		/// Items sent with FETCH by action 19 and by the per-id fetches after a search;
		/// GetFetchItems may add UID.
		/// </summary>
		private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private bool enableIdle = false;
		private bool uidMode = false;
		private bool peekMode = false;
		private string userName = "";
		/// <summary>
		/// Raw "* SEARCH" or "* SORT" line captured during action 9, which resets it to "" before
		/// sending.
		/// </summary>
		private string searchResponse = null;
		private bool mailboxSelected = false;
		private bool fetchBodyStructure = false;
		/// <summary>
		/// One-based inclusive byte range for partial body fetches; both 0 means the whole body.
		/// Actions 21 and 22 turn it into an IMAP "&lt;offset.count&gt;" suffix.
		/// </summary>
		private long rangeStart = 0;
		private long rangeEnd = 0;
		private bool ignoreEmptyHeaderFields = false;
		private bool parseBodyStructure = false;
		private bool decodeHeaders = true;
		private bool alwaysReturnUids = false;
		private string uidValidity = "";
		private bool skipFetchAfterSearch = false;
		private string authorizationIdentity = "";
		private string partEncoding = "";
		private string partCharset = "";
		/// <summary>
		/// Incremented before each command; its text is the tag that SendCommand and
		/// SendContinuation expect at the start of the completion line.
		/// </summary>
		private int commandTag = 0;
		private ImapListener listener = null;
		/// <summary>
		/// For this limit and the next two, -1 stores without limit and 0 stores nothing, because
		/// the On* methods require the limit to be above 0 before they compare counts.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private ObjectList envelopes = new ObjectList();
		private ObjectList messageParts = new ObjectList();
		private ObjectList messageInfos = new ObjectList();
		private ObjectList mailboxes = new ObjectList();
		/// <summary>
		/// When true, mailbox names are sent through codec.PJ and read back through codec.PV.
		/// </summary>
		private bool utf7MailboxNames = true;
		private ByteCodec codec = new ByteCodec(null, new object());
		private string appendDateTime = "";
		private bool useAttachmentNameParam = true;
		/// <summary>
		/// When flagsItem is non-empty, BuildStoreArgument sends it with flagsList instead of FLAGS
		/// with messageFlags.
		/// </summary>
		protected internal string flagsItem = "";
		protected internal string flagsList = "";
		private bool includeHeaders = false;

		/// <summary>
		/// Takes the listener from the first argument when it is an ImapListener. A DriveException
		/// from the Uk and Ao calls is ignored, so construction still completes.
		/// </summary>
		public ImapSession(object aa, object ab) : base(aa, ab)
		{
			if (aa is ImapListener)
			{
				listener = (ImapListener)aa;
			}
			At(ErrorCodes.A);
			codec.n(true);
			try
			{
				Uk(262144);
				Ao(143);
			}
			catch (DriveException)
			{
			}
			afr = 143;
		}

		/// <summary>
		/// Only an ImapListener replaces the typed listener; any other object leaves the previous
		/// one in place, though the base class still receives it.
		/// </summary>
		public override void SetEventListener(object aa)
		{
			if (aa is ImapListener)
			{
				listener = (ImapListener)aa;
			}
			base.SetEventListener(aa);
		}

		/// <summary>
		/// Status code 6 also sets adi before the base handles it. The AuthMechanism option setter
		/// goes through here.
		/// </summary>
		public override void OnStatusCode(int aa)
		{
			if (aa == 6)
			{
				adi = true;
			}
			base.OnStatusCode(aa);
		}

		/// <summary>
		/// After the base update, code 0 passes null to acg.y and code 1 passes "ISO-2022-JP"; any
		/// other code changes only the base state.
		/// </summary>
		public override void OnEncodingChanged(int aa)
		{
			base.OnEncodingChanged(aa);
			if (aa == 0)
			{
				acg.y(null);
			}
			else if (aa == 1)
			{
				acg.y("ISO-2022-JP");
			}
		}

		/// <summary>
		/// Each option name is a get when aa.K() is true, returning the current value as text, and
		/// otherwise a set that returns "". Names not listed here fall through to the base class.
		/// </summary>
		protected internal override string GetOption(PropertyBag aa)
		{
			if (aa.T("AlwaysReturnUIDs"))
			{
				if (aa.K())
				{
					return string.Concat(alwaysReturnUids);
				}
				alwaysReturnUids = aa.A();
			}
			else if (aa.T("PrivateSimpleSearch"))
			{
				if (aa.K())
				{
					return SimpleSearch();
				}
			}
			else if (aa.T("FetchOption"))
			{
				if (aa.K())
				{
					return fetchOption;
				}
				fetchOption = aa.y();
			}
			else if (aa.T("EnableIMAPIDLE"))
			{
				if (aa.K())
				{
					return string.Concat(enableIdle);
				}
				enableIdle = aa.A();
			}
			else if (aa.T("MessagePartLimit"))
			{
				if (aa.K())
				{
					return string.Concat(messagePartLimit);
				}
				messagePartLimit = aa.W();
			}
			else if (aa.T("MessageInfoLimit"))
			{
				if (aa.K())
				{
					return string.Concat(messageInfoLimit);
				}
				messageInfoLimit = aa.W();
			}
			else if (aa.T("MailboxLimit"))
			{
				if (aa.K())
				{
					return string.Concat(mailboxLimit);
				}
				mailboxLimit = aa.W();
			}
			else if (aa.T("HeaderLimit"))
			{
				if (aa.K())
				{
					return string.Concat(headerLimit);
				}
				headerLimit = aa.W();
			}
			else if (aa.T("IgnoreEmptyHeaderFields"))
			{
				if (aa.K())
				{
					return string.Concat(ignoreEmptyHeaderFields);
				}
				ignoreEmptyHeaderFields = aa.A();
			}
			else if (aa.T("AuthorizationIdentity"))
			{
				if (aa.K())
				{
					return ((authorizationIdentity == null) ? "" : authorizationIdentity);
				}
				authorizationIdentity = aa.y();
			}
			else if (aa.T("AutoDecodeHeaders"))
			{
				if (aa.K())
				{
					return string.Concat(GetDecodeHeaders());
				}
				SetDecodeHeaders(aa.A());
			}
			else if (aa.T("FetchAfterSearch"))
			{
				// The option is stored inverted, so FetchAfterSearch true means
				// skipFetchAfterSearch false.
				if (aa.K())
				{
					return string.Concat(!skipFetchAfterSearch);
				}
				skipFetchAfterSearch = !aa.A();
			}
			else if (aa.T("MessageSizeLong"))
			{
				if (aa.K())
				{
					return string.Concat(messageSizeLong);
				}
				messageSizeLong = aa.g();
			}
			else if (aa.T("FetchMessageMIMEPartHeaders"))
			{
				// On a set, this option runs action 51 for the given part id and returns the
				// headers it fetched, instead of "".
				if (aa.K())
				{
					return "";
				}
				RequestMimePartHeaders(aa.T());
				return mimePartHeaders;
			}
			else if (aa.T("UTF7MailboxNames"))
			{
				if (aa.K())
				{
					return string.Concat(utf7MailboxNames);
				}
				utf7MailboxNames = aa.A();
			}
			else if (aa.T("AppendToMailboxDateTime"))
			{
				if (aa.K())
				{
					return appendDateTime;
				}
				appendDateTime = aa.y();
			}
			else if (aa.T("UseAttachmentNameParam"))
			{
				if (aa.K())
				{
					return string.Concat(useAttachmentNameParam);
				}
				useAttachmentNameParam = aa.A();
			}
			else if (aa.T("AuthMechanism"))
			{
				if (aa.K())
				{
					return string.Concat(base.m());
				}
				OnStatusCode(aa.W());
			}
			else if (aa.T("IncludeHeaders"))
			{
				if (aa.K())
				{
					return string.Concat(includeHeaders);
				}
				includeHeaders = aa.A();
			}
			else
			{
				return base.GetOption(aa);
			}
			return "";
		}

		/// <summary>
		/// Searches without the follow-up FETCH and returns everything after the second space of
		/// the raw reply. For example, "* SEARCH 3 5 8" gives "3 5 8", and a line with fewer than
		/// two spaces gives "". The finally block sets the flag back to false even when the search
		/// throws.
		/// </summary>
		private string SimpleSearch()
		{
			skipFetchAfterSearch = true;
			try
			{
				// Setting the criteria starts action 9, so searchResponse is filled by the time
				// this returns.
				SetSearchCriteria(searchCriteria);
				int num = searchResponse.IndexOf(" ");
				if (num == -1)
				{
					return "";
				}
				num = searchResponse.IndexOf(" ", num + 1);
				if (num == -1)
				{
					return "";
				}
				return StringUtil.XC(searchResponse, num + 1);
			}
			finally
			{
				skipFetchAfterSearch = false;
			}
		}

		/// <summary>
		/// Storing the criteria also runs the search (action 9) at once, which is a full network
		/// round trip.
		/// </summary>
		public void SetSearchCriteria(string aa)
		{
			searchCriteria = ((aa == null) ? "" : aa);
			BeginAction(9);
		}

		/// <summary>
		/// Runs action 51 with aa as the part id, so the BODY[aa.MIME] headers end up in
		/// mimePartHeaders and headers.
		/// </summary>
		public void RequestMimePartHeaders(string aa)
		{
			ExecuteAction(51, aa);
		}

		public void SetAuthorizationIdentity(string aa)
		{
			authorizationIdentity = aa;
		}

		public void SetMailboxName(string aa)
		{
			mailbox = ((aa == null) ? "" : aa);
		}

		public ObjectList GetFetchedEnvelopes()
		{
			ObjectList result = envelopes;
			return result;
		}

		public int GetMessageInfoCount()
		{
			int result = messageInfos.A();
			return result;
		}

		public int GetMessagePartCount()
		{
			int result = messageParts.A();
			return result;
		}

		public int GetMailboxCount()
		{
			int result = mailboxes.A();
			return result;
		}

		public string GetHostName()
		{
			string result = CL();
			return result;
		}

		public void SetCharsetEncoding(string aa)
		{
			Av(aa);
		}

		public string GetMessageSet()
		{
			string result = messageSet;
			return result;
		}

		public void SetMessageSet(string aa)
		{
			messageSet = ((aa == null) ? "" : aa);
		}

		/// <summary>
		/// Uses the charset that ParseBodyResponse chose for the last fetched body; without one,
		/// decoding falls back to acg.K.
		/// </summary>
		public string GetBodyText()
		{
			string result;
			if (bodyTextCharset.Length > 0)
			{
				result = StringUtil.XL(bodyBuffer.H(), bodyTextCharset);
			}
			else
			{
				result = acg.K(bodyBuffer.H());
			}
			return result;
		}

		/// <summary>
		/// Appends the encoded text to the body buffer and clears the charset, so later text is
		/// decoded with the default. Action 9 calls it with "" for the clearing alone.
		/// </summary>
		public void AppendBodyChunk(string aa)
		{
			string aa2 = ((aa == null) ? "" : aa);
			bodyBuffer.F(acg.B(aa2));
			bodyTextCharset = "";
		}

		public void SetParseBodyStructure(bool aa)
		{
			parseBodyStructure = aa;
		}

		public void SetDecodeHeaders(bool aa)
		{
			decodeHeaders = aa;
		}

		public bool GetDecodeHeaders()
		{
			bool result = decodeHeaders;
			return result;
		}

		public void SetFetchBodyStructure(bool aa)
		{
			fetchBodyStructure = aa;
		}

		public void SetPassword(string aa)
		{
			password = ((aa == null) ? "" : aa);
		}

		public string GetSortCriteria()
		{
			string result = sortCriteria;
			return result;
		}

		/// <summary>
		/// Strips wrapping parentheses one layer per pass, because ApplySort and action 9 add their
		/// own. "((DATE))" becomes "(DATE)" and then "DATE". If the closing ")" is missing, only
		/// the leading "(" is removed.
		/// </summary>
		public void SetSortCriteria(string aa)
		{
			if (aa == null)
			{
				aa = "";
			}
			while (aa.StartsWith("("))
			{
				int num = aa.Length;
				if (aa[num - 1] == ')')
				{
					num--;
				}
				aa = StringUtil.O(aa, 1, num);
			}
			sortCriteria = aa;
		}

		public void SetUserName(string aa)
		{
			userName = ((aa == null) ? "" : aa);
		}

		protected internal override string DecodeBytes(byte[] aa, int ab, int ac)
		{
			string result = acg.g(aa, ab, ac);
			return result;
		}

		protected internal override int GetReadTimeout()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Extension hook applied only to SEARCH criteria, not to SORT; here it returns the text
		/// unchanged.
		/// </summary>
		protected internal virtual string FormatSearchCriteria(string aa)
		{
			string result = aa;
			return result;
		}

		protected internal void SetFetchOption(string aa)
		{
			fetchOption = aa;
		}

		/// <summary>
		/// For body fetches (actions 21 and 22), a line ending in an IMAP literal marker "{n}" is
		/// followed by n raw bytes. These are read here and joined into one logical line in base.H.
		/// The loop repeats while the next line also ends in "}", so several literals in one reply
		/// are gathered together.
		/// </summary>
		internal override void ReadResponse()
		{
			object obj = null;
			try
			{
				ade.lt(true);
				if (currentAction == 21 || currentAction == 22)
				{
					int num = 0;
					int num2 = 0;
					TextBuilder uK = new TextBuilder();
					do
					{
						base.ReadResponse();
						uK.te(base.H);
						if (base.H.EndsWith("}"))
						{
							num = base.H.LastIndexOf("{") + 1;
							// The byte count sits between the last "{" and the closing "}". For "*
							// 1 FETCH (BODY[TEXT] {11}" it parses to 11.
							num2 = int.Parse(StringUtil.O(base.H, num, base.H.Length - 1));
							uK.te("\r\n");
							afq[1].m = num2;
							if (num2 > 0)
							{
								if (currentAction != 19)
								{
									OnBeginLiteral(1);
								}
								At(ErrorCodes.k);
								bool flag = false;
								try
								{
									// Bytes are taken from the shared buffer while holding ack,
									// which ExecuteAction also locks. num3 counts bytes consumed
									// until the literal length num2 is reached.
									Monitor.Enter(obj = ack, ref flag);
									int num3 = 0;
									while (num3 < num2)
									{
										int num4 = num2 - num3;
										ade.ll(num4);
										AI(true);
										NR();
										if (afj.W() > 0)
										{
											// Takes no more than is still owed to this literal, so
											// bytes of the following line stay in afj for the next
											// read.
											int num5 = Math.Min(num4, afj.W());
											num3 += num5;
											string text = afj.u(0, num5);
											afj.x(0, num5);
											if (currentAction != 19)
											{
												OnBodyData(1, num3, text);
											}
											uK.te(text);
										}
									}
									AI(false);
								}
								finally
								{
									if (flag)
									{
										Monitor.Exit(obj);
									}
								}
								if (currentAction != 19)
								{
									OnEndLiteral(1);
								}
								ade.ll(0);
								At(ErrorCodes.A);
							}
						}
					}
					while (base.H.EndsWith("}"));
					// The caller sees the gathered text, with a CRLF after each literal marker, as
					// a single response line.
					base.H = uK.B();
				}
				else
				{
					base.ReadResponse();
				}
			}
			finally
			{
				ade.lt(false);
			}
		}

		/// <summary>
		/// Any parse failure, including null or non-numeric text, yields 0 rather than an
		/// exception, so an odd count never aborts a reply.
		/// </summary>
		internal static int TryParseInt(string aa)
		{
			try
			{
				return int.Parse(aa);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		internal static long TryParseLong(string aa)
		{
			try
			{
				return long.Parse(aa);
			}
			catch (Exception)
			{
				return 0L;
			}
		}

		/// <summary>
		/// Reads a parenthesized parameter list as name/value pairs, for example ("CHARSET" "UTF-8"
		/// "NAME" "a.txt"). It returns the header-decoded value of the first name matching ab, or
		/// "" when there is no match or a name has no value.
		/// </summary>
		private string GetParameterValue(string aa, string ab)
		{
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			while (xP.x())
			{
				string text = xP.u();
				if (!xP.x())
				{
					return "";
				}
				string text2 = xP.u();
				if (StringUtil.Xp(text, ab))
				{
					return DecodeHeaderValue(text2);
				}
			}
			return "";
		}

		/// <summary>
		/// Skips the leading child-part tokens, which start with "(". The first token that does not
		/// is the multipart subtype, written through ImapTokenizer.J. The result is "" if no such
		/// token exists.
		/// </summary>
		private string GetMultipartSubtype(string aa)
		{
			string text = null;
			TextBuilder uK = new TextBuilder();
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			while (xP.x() && (text == null || text.StartsWith("(")))
			{
				text = xP.H(false);
			}
			if (text != null)
			{
				ImapTokenizer.J(text, 0, uK);
			}
			string result = uK.B();
			return result;
		}

		/// <summary>
		/// Handles "* FLAGS (...)", "* n EXISTS", "* n RECENT" and "* OK [UIDVALIDITY n]" lines
		/// during NOOP, SELECT, EXAMINE and IDLE.
		/// </summary>
		private void ParseUntaggedStatus()
		{
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			string text = xP.u();
			string text2 = xP.u();
			if (StringUtil.Xp(text, "FLAGS"))
			{
				mailboxFlags = text2;
			}
			else if (StringUtil.Xp(text2, "EXISTS"))
			{
				messageCount = TryParseInt(text);
			}
			else if (StringUtil.Xp(text2, "RECENT"))
			{
				recentCount = TryParseInt(text);
			}
			else
			{
				if (!StringUtil.Xp(text, "OK"))
				{
					return;
				}
				// The keyword is found case-insensitively, and its offset is then used on the
				// original line. "* OK [UIDVALIDITY 42] ok" stores "42".
				int num = base.H.ToLower().IndexOf("uidvalidity");
				if (num == -1)
				{
					return;
				}
				num += "uidvalidity".Length;
				int num2 = base.H.IndexOf("]", num);
				if (num2 == -1)
				{
					return;
				}
				uidValidity = StringUtil.O(base.H, num, num2).Trim();
			}
		}

		/// <summary>
		/// A LIST or LSUB line such as "* LIST (\HasNoChildren) "/" INBOX" gives the attributes,
		/// the delimiter and the mailbox name. The name is decoded before it is reported through
		/// OnMailboxAdded.
		/// </summary>
		private void ParseListResponse()
		{
			if (IsUntaggedUpdate())
			{
				return;
			}
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			xP.u();
			string text = xP.u();
			string text2 = xP.u();
			string text3 = DecodeMailboxName(xP.u());
			OnMailboxAdded(text3, text2, text);
		}

		/// <summary>
		/// An IMAP address is the tuple (name route mailbox host). The name is header-decoded, the
		/// route is skipped, and mailbox and host are joined with "@": ("Box" NIL "user" "host")
		/// becomes "user@host".
		/// </summary>
		private ImapEnvelope ParseAddress(string aa)
		{
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			TextBuilder uK = new TextBuilder();
			string aa2 = xP.u();
			string text = DecodeHeaderValue(aa2);
			xP.u();
			string aa3 = xP.u() + "@" + xP.u();
			ImapEnvelope result = new ImapEnvelope(text, aa3, "", 0);
			return result;
		}

		/// <summary>
		/// NIL, empty and "()" give "". Otherwise each address is formatted through ImapEnvelope.y
		/// and the results are joined with ", ".
		/// </summary>
		private string FormatAddressList(string aa)
		{
			aa = NilToEmpty(aa);
			if (aa.Length <= 0 || aa.Equals("()"))
			{
				return "";
			}
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			string text = xP.H(false);
			TextBuilder uK = new TextBuilder(ParseAddress(text).y());
			while ((text = xP.H(false)).Length > 0)
			{
				uK.te(", ").te(ParseAddress(text).y());
			}
			string result = uK.B();
			return result;
		}

		/// <summary>
		/// Same walk as FormatAddressList, but it keeps the ImapEnvelope objects; the result is an
		/// empty list for NIL or "()".
		/// </summary>
		private ObjectList ParseAddressList(string aa)
		{
			ObjectList cV = new ObjectList();
			aa = NilToEmpty(aa);
			if (aa.Length <= 0 || aa.Equals("()"))
			{
				return cV;
			}
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			string aa2 = xP.H(false);
			cV.r(ParseAddress(aa2));
			while ((aa2 = xP.H(false)).Length > 0)
			{
				cV.r(ParseAddress(aa2));
			}
			return cV;
		}

		/// <summary>
		/// ENVELOPE fields arrive in fixed order: date, subject, from, sender, reply-to, to, cc,
		/// bcc, in-reply-to, message-id. The to, cc and bcc entries are passed 0, 1 and 2 through m
		/// and appended to envelopes; the other address fields become formatted strings.
		/// </summary>
		private void ParseEnvelope(string aa)
		{
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			messageDate = NilToEmpty(xP.u());
			messageSubject = DecodeHeaderValue(xP.u());
			messageFrom = FormatAddressList(xP.H(false));
			messageSender = FormatAddressList(xP.H(false));
			messageReplyTo = FormatAddressList(xP.H(false));
			ObjectList cV = ParseAddressList(xP.H(false));
			for (int i = 0; i < cV.A(); i++)
			{
				ImapEnvelope xd = (ImapEnvelope)cV.O(i);
				xd.m(0);
				envelopes.Add((object)xd);
			}
			cV = ParseAddressList(xP.H(false));
			for (int i = 0; i < cV.A(); i++)
			{
				ImapEnvelope xd = (ImapEnvelope)cV.O(i);
				xd.m(1);
				envelopes.Add((object)xd);
			}
			cV = ParseAddressList(xP.H(false));
			for (int i = 0; i < cV.A(); i++)
			{
				ImapEnvelope xd = (ImapEnvelope)cV.O(i);
				xd.m(2);
				envelopes.Add((object)xd);
			}
			messageInReplyTo = NilToEmpty(xP.u());
			messageNetId = NilToEmpty(xP.u());
		}

		private bool IsUntaggedUpdate()
		{
			bool result = IsUntaggedUpdate("");
			return result;
		}

		/// <summary>
		/// Consumes unsolicited "* n EXISTS", "* n RECENT" and "* n EXPUNGE" lines, updating the
		/// counts, so the callers' parsers skip them. Passing "FETCH" as aa also makes lines whose
		/// third token occurs in it count as updates. This keeps stray FETCH lines out of
		/// searchResponse.
		/// </summary>
		private bool IsUntaggedUpdate(string aa)
		{
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			string text = xP.u();
			string text2 = xP.u();
			if (StringUtil.Xp(text2, "EXISTS"))
			{
				messageCount = TryParseInt(text);
				return true;
			}
			if (StringUtil.Xp(text2, "RECENT"))
			{
				recentCount = TryParseInt(text);
				return true;
			}
			if (StringUtil.Xp(text2, "EXPUNGE"))
			{
				return true;
			}
			if (!StringUtil.RT(aa) && aa.IndexOf(text2) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds messageParts from a BODYSTRUCTURE value. A leading "(" means multipart: the
		/// content type becomes "multipart/" plus the subtype, and the children are numbered 1, 2,
		/// 3 in order. Otherwise it is a single part, whose type, charset, transfer encoding and
		/// size are read straight from the field list.
		/// </summary>
		private void ParseBodyStructure(string aa)
		{
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			messageParts.Clear();
			string text = xP.H(false);
			if (text.StartsWith("("))
			{
				string text2 = GetMultipartSubtype(aa);
				messageContentType = "multipart/" + text2;
				int num = 1;
				while (text.StartsWith("("))
				{
					ParseBodyPart(text, string.Concat(num++), text2);
					text = xP.H(false);
				}
			}
			else
			{
				messageContentType = text + "/" + xP.u();
				bodyCharset = GetParameterValue(xP.u(), "CHARSET");
				// Skips the body id and description fields, which sit between the parameters and
				// the encoding.
				xP.u();
				xP.u();
				contentEncoding = xP.u();
				text = xP.u();
				messageSize = (messageSizeLong = TryParseLong(text));
			}
		}

		/// <summary>
		/// Recursively reports each leaf part with its IMAP part number, built by appending ".n" to
		/// the parent's number: children of part "2" become "2.1" and "2.2". ac carries the
		/// enclosing multipart subtype.
		/// </summary>
		private void ParseBodyPart(string aa, string ab, string ac)
		{
			ImapTokenizer xP = new ImapTokenizer(aa, true);
			string text = xP.H(false);
			if (text.StartsWith("("))
			{
				string text2 = GetMultipartSubtype(aa);
				int num = 1;
				while (text.StartsWith("("))
				{
					string aa2 = ((ab.Length == 0) ? ab : (ab + "."));
					ParseBodyPart(text, string.Concat(aa2, num++), text2);
					text = xP.H(false);
				}
			}
			else
			{
				// Leaf fields in order: type/subtype (lowercased), parameter list, id, description
				// (skipped), encoding and size.
				string text3 = text.ToLower() + '/' + xP.u().ToLower();
				string text4 = xP.u();
				string text5 = NilToEmpty(xP.u());
				xP.u();
				string text6 = xP.u();
				long num2 = TryParseLong(xP.u());
				string text7 = "";
				// An attached message carries an envelope, its own body structure and a line count
				// before the MD5 and disposition extensions, so those extensions are read in that
				// order.
				if (StringUtil.Xp(text3, "message/rfc822"))
				{
					xP.u();
					string text8 = xP.H(false);
					xP.u();
					if (xP.x())
					{
						xP.u();
					}
					if (xP.x())
					{
						text7 = NilToEmpty(xP.u());
					}
					OnMessagePart(ab, num2, text3, "", text6, text4, ac, text5, text7);
					if (text8.Length == 0)
					{
						return;
					}
					// A nested single-part message body gets the number ab + ".1". When the nested
					// structure is itself multipart (second character "("), its children are
					// numbered directly under ab.
					string aa2 = ((text8.Length <= 1 || text8[1] == "("[0]) ? ab : (ab + ".1"));
					ParseBodyPart(text8, aa2, "");
				}
				else
				{
					string text9 = "";
					try
					{
						// Drops the outer parentheses of the parameter list. If that fails, the
						// list stays "" and no NAME is found.
						text9 = StringUtil.O(text4, 1, text4.Length - 1);
					}
					catch (Exception)
					{
					}
					// Text parts have an extra line-count field before the extensions, which must
					// be skipped to reach MD5 and disposition.
					if (text3.StartsWith("text/"))
					{
						xP.u();
					}
					if (xP.x())
					{
						xP.u();
					}
					if (xP.x())
					{
						text7 = NilToEmpty(xP.u());
					}
					string text10 = GetParameterValue(text9, "NAME");
					// The disposition FILENAME is used when the NAME parameter is disabled, or
					// when NAME is empty and a disposition exists. The first pass looks for
					// FILENAME and the second for the extended FILENAME*. Only the second pass's
					// value goes through DecodeExtendedValue, and only while header decoding is
					// on. If nothing is found, NAME is kept.
					if (!useAttachmentNameParam || (text10.Length == 0 && text7.Length > 0))
					{
						string text11 = "";
						for (bool flag = false; ; flag = true)
						{
							ImapTokenizer xP2 = new ImapTokenizer(text7, true);
							while (xP2.x() && (text11 = GetParameterValue(xP2.u(), "FILENAME" + (flag ? "*" : ""))).Length == 0)
							{
							}
							if (text11.Length > 0)
							{
								if (flag && decodeHeaders)
								{
									text11 = DecodeExtendedValue(text11);
								}
								break;
							}
							if (flag)
							{
								break;
							}
						}
						if (text11.Length > 0)
						{
							text10 = text11;
						}
					}
					OnMessagePart(ab, num2, text3, text10, text6, text4, ac, text5, text7);
				}
			}
		}

		/// <summary>
		/// Decodes an extended parameter value of the form charset'language'percent-text. For
		/// "UTF-8''a%20b" the charset is "UTF-8" and the text "a%20b" becomes the bytes of "a b",
		/// which are then decoded with that charset. Without two distinct quotes, the whole value
		/// is treated as the text and the charset stays "".
		/// </summary>
		private string DecodeExtendedValue(string aa)
		{
			if (StringUtil.RT(aa))
			{
				return aa;
			}
			int num = aa.IndexOf("'");
			int num2 = aa.LastIndexOf("'");
			string text = "";
			if (num != num2 && num != -1 && num2 != -1)
			{
				text = StringUtil.O(aa, 0, num);
				aa = StringUtil.XC(aa, num2 + 1);
			}
			if (StringUtil.RT(aa))
			{
				return aa;
			}
			byte[] bytes = StringUtil.XD(aa, acg.H());
			ByteBuffer lC = new ByteBuffer();
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = bytes[i];
				// A "%" is followed by two characters, which go through StringUtil.RV and are
				// masked to one byte. The check i + 2 < bytes.Length leaves a truncated "%"
				// sequence at the end as plain bytes.
				if (b == 37 && i + 2 < bytes.Length)
				{
					lC.r((byte)(StringUtil.RV(acg.g(bytes, i + 1, 2)) & 0xFFL));
					i += 2;
				}
				else
				{
					lC.r(b);
				}
			}
			string result = StringUtil.XL(lC.H(), text);
			return result;
		}

		/// <summary>
		/// Unsolicited updates are skipped. The second token is the message sequence number, and
		/// the parenthesized item list after FETCH is tokenized for the parsers.
		/// </summary>
		private void ParseFetchResponse()
		{
			if (IsUntaggedUpdate())
			{
				return;
			}
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			string text = xP.u();
			xP.u();
			ImapTokenizer xP2 = new ImapTokenizer(xP.H(false), true);
			if (currentAction == 50)
			{
				ParseMimePartFetch(xP2);
			}
			else
			{
				// When the requested items include BODY but this line has none (for example a
				// flags-only FETCH), the line is ignored. This keeps it from overwriting the
				// per-message fields.
				if (fetchOption.Contains("BODY") && !base.H.Contains("BODY"))
				{
					return;
				}
				ParseMessageInfo(text, xP2);
			}
		}

		/// <summary>
		/// For a BODY[partId.MIME] item, and only while parseBodyStructure is on, records the
		/// part's Content-Transfer-Encoding and charset. WriteBodyLine and ParseBodyResponse use
		/// these when the part body is fetched later.
		/// </summary>
		private void ParseMimePartFetch(ImapTokenizer aa)
		{
			string text;
			while ((text = aa.u()).Length > 0)
			{
				string text2 = aa.H(false);
				if (parseBodyStructure && StringUtil.Xp(text, "BODY[" + partId + ".MIME]"))
				{
					MimeHeaderParser vr = new MimeHeaderParser(text2);
					for (int i = 0; i < vr.O(); i++)
					{
						string text3 = vr.L(i);
						if (StringUtil.Xp(text3, "Content-Transfer-Encoding"))
						{
							partEncoding = vr.g(i);
							continue;
						}
						if (!StringUtil.Xp(text3, "Content-Type"))
						{
							continue;
						}
						ObjectList cV = ContentTypeParameter.c(vr.g(i));
						for (int i2 = 0; i2 < cV.A(); i2++)
						{
							ContentTypeParameter hZ = (ContentTypeParameter)cV.O(i2);
							if (hZ.s("charset"))
							{
								partCharset = hZ.c();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps the trimmed value of the first BODY item in mimePartHeaders and parses it into
		/// headers, replacing the earlier ones.
		/// </summary>
		private void ParseMimeHeaderResponse()
		{
			headers.Clear();
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			xP.u();
			xP.u();
			ImapTokenizer xP2 = new ImapTokenizer(xP.H(false), true);
			string text2;
			while ((text2 = xP2.u()).Length > 0)
			{
				if (text2.StartsWith("BODY"))
				{
					mimePartHeaders = xP2.H(false).Trim();
					ParseHeaders(mimePartHeaders);
					break;
				}
			}
		}

		/// <summary>
		/// Every per-message field is reset first, so values from the previous FETCH line cannot
		/// carry over. envelopes gets a new list rather than being cleared, so a list handed out
		/// earlier by GetFetchedEnvelopes keeps its contents. The id starts as the sequence number
		/// and is replaced by the UID when one is present.
		/// </summary>
		private void ParseMessageInfo(string aa, ImapTokenizer ab)
		{
			messageId = aa;
			messageSubject = "";
			messageContentType = "";
			bodyCharset = "";
			contentEncoding = "";
			messageInReplyTo = "";
			messageNetId = "";
			messageFlags = "";
			messageFrom = "";
			messageSender = "";
			messageReplyTo = "";
			messageDate = "";
			internalDate = "";
			bodyBuffer = new ByteBuffer();
			bodyTextCharset = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			headers.Clear();
			messageSize = 0L;
			envelopes = new ObjectList();
			string text;
			while ((text = ab.u()).Length > 0)
			{
				string text2 = ab.H(false);
				if (StringUtil.Xp(text, "UID"))
				{
					messageId = text2;
				}
				else if (StringUtil.Xp(text, "FLAGS"))
				{
					messageFlags = NilToEmpty(text2);
				}
				else if (StringUtil.Xp(text, "INTERNALDATE"))
				{
					internalDate = NilToEmpty(text2);
				}
				else if (StringUtil.Xp(text, "RFC822.SIZE"))
				{
					messageSize = (messageSizeLong = TryParseLong(text2));
				}
				else if (StringUtil.Xp(text, "ENVELOPE"))
				{
					ParseEnvelope(text2);
				}
				else if (StringUtil.Xp(text, "BODY") || StringUtil.Xp(text, "BODYSTRUCTURE"))
				{
					ParseBodyStructure(text2);
				}
				else if (StringUtil.Xp(text, "X-GM-THRID"))
				{
					gmailThreadId = NilToEmpty(text2);
				}
				else if (StringUtil.Xp(text, "X-GM-MSGID"))
				{
					gmailMessageId = NilToEmpty(text2);
				}
				else if (StringUtil.Xp(text, "X-GM-LABELS"))
				{
					gmailLabels = DecodeMailboxName(NilToEmpty(text2));
				}
			}
			// Raised once per FETCH line, after all of its items have been parsed.
			OnMessageInfo(messageId, messageSubject, messageDate, messageFrom, messageFlags, messageSize, gmailMessageId, gmailThreadId, gmailLabels);
		}

		/// <summary>
		/// For header fetches: the UID item sets messageId, and the value of a BODY... or RFC822...
		/// item is parsed into headers. Item names are uppercased before they are compared.
		/// </summary>
		private void ParseHeaderResponse()
		{
			if (IsUntaggedUpdate())
			{
				return;
			}
			headers.Clear();
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			xP.u();
			xP.u();
			xP = new ImapTokenizer(xP.H(false), true);
			string text;
			while ((text = xP.u().ToUpper()).Length > 0)
			{
				string text2 = xP.H(false);
				if (text.Equals("UID"))
				{
					messageId = text2;
				}
				else if (text.StartsWith("BODY") || text.StartsWith("RFC822"))
				{
					ParseHeaders(text2.Trim());
				}
			}
		}

		/// <summary>
		/// Splits the header block on CRLF. A line "Name: value" starts a header (for "Subject: Hi"
		/// the value is " Hi"). A line starting with whitespace, or having no colon, keeps an empty
		/// name, which AddHeader treats as a continuation. With includeHeaders and base.F() true,
		/// each raw line is also passed to x and reported as literal data.
		/// </summary>
		private void ParseHeaders(string aa)
		{
			int num = 0;
			if (includeHeaders && base.F())
			{
				// The declared literal length is the text length plus 4, covering the separator
				// CRLF added at the end.
				afq[1].m = aa.Length + 4;
				OnBeginLiteral(1);
			}
			string aa2 = StringUtil.V(aa);
			string[] array = StringUtil.XV(aa2, "\r\n");
			for (int i = 0; i < array.Length; i++)
			{
				if (includeHeaders && base.F())
				{
					try
					{
						x(StringUtil.XD(array[i], acg.H()), ErrorCodes.A);
					}
					catch (DriveException ex)
					{
						p(ex);
						B(ex);
					}
					// Running count: each line adds its length plus 2 for its CRLF.
					num += array[i].Length + 2;
					OnBodyData(1, num, array[i] + "\r\n");
				}
				if (array[i].Length == 0)
					continue;
				string text = "";
				string text2 = array[i];
				if (!char.IsWhiteSpace(array[i][0]))
				{
					int num2 = array[i].IndexOf(":");
					if (num2 > 0)
					{
						text = StringUtil.O(text2, 0, num2);
						text2 = StringUtil.XC(text2, num2 + 1);
					}
					else if (num2 == 0 && ignoreEmptyHeaderFields)
					{
						text = StringUtil.XC(text2, num2 + 1).Trim();
						text2 = "";
					}
				}
				string text3 = DecodeHeaderValue(text2);
				// The third argument is true when header decoding left the value unchanged.
				AddHeader(text, text3, text3.Equals(text2));
			}
			if (includeHeaders && base.F())
			{
				try
				{
					x(ErrorCodes.k, ErrorCodes.A);
				}
				catch (DriveException ex2)
				{
					p(ex2);
					B(ex2);
				}
				num += 2;
				OnBodyData(1, num, "\r\n");
				OnEndLiteral(1);
			}
		}

		/// <summary>
		/// Mode 1 goes through StringUtil.d. Any other mode runs the text bytes through codec with
		/// that mode. A DriveException from the codec makes the result ErrorCodes.k.
		/// </summary>
		private byte[] DecodeContent(int aa, string ab)
		{
			if (aa == 1)
			{
				return StringUtil.d(ab);
			}
			codec.K(false);
			codec.O(acg.B(ab));
			codec.L(aa);
			try
			{
				codec.i();
			}
			catch (DriveException)
			{
				return ErrorCodes.k;
			}
			return codec.L();
		}

		/// <summary>
		/// Decodes one body line by transfer encoding, then sends the bytes either to x (when
		/// base.F() is true) or to bodyBuffer, and reports the text with running count ab. The
		/// encoding is consulted only when parseBodyStructure is set: the message encoding for
		/// action 21, otherwise the MIME part's encoding.
		/// </summary>
		private void WriteBodyLine(string aa, int ab)
		{
			byte[] array = null;
			bool flag = true;
			try
			{
				string text = "";
				if (parseBodyStructure)
				{
					text = ((currentAction == 21) ? contentEncoding : partEncoding);
				}
				if (text != null && text.Length > 0)
				{
					if (StringUtil.Xp(text, "quoted-printable"))
					{
						array = DecodeContent(2, aa);
						// A quoted-printable line ending in "=" is a soft break, so no CRLF is
						// added and it joins the next line.
						flag = !aa.EndsWith("=");
					}
					else if (StringUtil.Xp(text, "base64"))
					{
						array = DecodeContent(1, aa);
						// Base64 lines never get a CRLF, because decoded data is contiguous across
						// lines.
						flag = false;
					}
					else if (!StringUtil.Xp(text, "7bit") && !StringUtil.Xp(text, "8bit") && !StringUtil.Xp(text, "binary"))
					{
						// Any encoding other than quoted-printable, base64, 7bit, 8bit or binary
						// is reported through l with code 317.
						l(317, "Unknown content encoding \"" + text + "\".");
					}
				}
			}
			catch (DriveException ex)
			{
				B(ex);
				p(ex);
				return;
			}
			if (array == null)
			{
				array = acg.B(aa);
			}
			if (flag)
			{
				byte[] array2 = new byte[array.Length + 2];
				UW.K(array, 0, array2, 0, array.Length);
				UW.K(ErrorCodes.A, 0, array2, array.Length, 2);
				array = array2;
				aa += "\r\n";
			}
			if (base.F())
			{
				try
				{
					x(array, ErrorCodes.k);
				}
				catch (DriveException ex2)
				{
					p(ex2);
					B(ex2);
				}
			}
			else
			{
				bodyBuffer.g(array);
			}
			OnBodyData(1, ab, aa);
		}

		/// <summary>
		/// Finds the body size: "{n}" at the end of the line gives n. Otherwise the line is checked
		/// for balanced parentheses outside quoted strings. When balanced, the last token d()
		/// becomes the body, but only if it was quoted in the line; any other balanced line is
		/// ignored. When unbalanced, num stays -1 and the whole line is written as the body.
		/// </summary>
		private void ParseBodyResponse()
		{
			if (IsUntaggedUpdate())
			{
				return;
			}
			int num = -1;
			int num2 = 0;
			if (base.H.EndsWith("}"))
			{
				num = int.Parse(StringUtil.O(base.H, base.H.LastIndexOf("{") + 1, base.H.Length - 1));
			}
			else
			{
				int num3 = 0;
				bool flag = false;
				for (int i = 0; i < base.H.Length; i++)
				{
					char c = base.H[i];
					if (c == '"')
					{
						flag = !flag;
					}
					else if (flag && c == '\\')
					{
						i++;
					}
					else if (c == '(')
					{
						num3++;
					}
					else if (c == ')')
					{
						num3--;
					}
				}
				ImapTokenizer xP = new ImapTokenizer(base.H);
				string text = xP.d();
				if (num3 == 0)
				{
					if (StringUtil.RT(text))
					{
						return;
					}
					int num4 = base.H.LastIndexOf(text);
					if (num4 <= 0 || base.H[num4 - 1] != '"')
					{
						return;
					}
					base.H = text;
				}
			}
			// A fresh buffer per body response, so GetBodyText returns only the latest body.
			bodyBuffer = new ByteBuffer();
			if (base.F() && !includeHeaders)
			{
				try
				{
					if (afl.Length != 0)
					{
						n(0L);
					}
				}
				catch (DriveException ex)
				{
					p(ex);
					B(ex);
				}
			}
			afq[1].m = num;
			OnBeginLiteral(1);
			if (num < 0)
			{
				WriteBodyLine(base.H, num2);
			}
			else
			{
				// Reads lines until n bytes are accounted for, counting 2 extra per line for its
				// CRLF and cutting the last line to what remains. With n = 10 and lines "abcd" and
				// "efghij)", the first brings the count to 6, the second is cut to "efgh", and the
				// count reaches 12.
				while (num2 < num)
				{
					ReadResponse();
					if (num2 + base.H.Length > num)
					{
						base.H = StringUtil.O(base.H, 0, num - num2);
					}
					num2 += base.H.Length + 2;
					WriteBodyLine(base.H, num2);
				}
			}
			OnEndLiteral(1);
			// The charset for GetBodyText comes from BODYSTRUCTURE for a whole-text fetch, else
			// from the MIME part headers when structure parsing is on, else none.
			if (currentAction == 21 && bodyCharset.Length > 0)
			{
				bodyTextCharset = bodyCharset;
			}
			else if (parseBodyStructure && partCharset.Length > 0)
			{
				bodyTextCharset = partCharset;
			}
			else
			{
				bodyTextCharset = "";
			}
		}

		/// <summary>
		/// A "* ACL mailbox user rights user rights ..." line is reported as one OnLabelsChanged
		/// call per user and rights pair, with the mailbox name decoded.
		/// </summary>
		private void ParseAclResponse()
		{
			if (IsUntaggedUpdate())
			{
				return;
			}
			ImapTokenizer xP = new ImapTokenizer(base.H);
			xP.u();
			xP.u();
			string text = DecodeMailboxName(xP.u());
			string text2 = "";
			string text3 = "";
			while (xP.x())
			{
				text2 = xP.u();
				text3 = xP.u();
				OnLabelsChanged(text, text2, text3);
			}
		}

		/// <summary>
		/// Sends one continuation line for authentication. The log shows "********" instead of the
		/// data. When ab is true, the reply must be this command's tagged OK; otherwise a 311
		/// DriveException is thrown.
		/// </summary>
		private void SendContinuation(string aa, bool ab)
		{
			OnRawResponse(0, "********");
			L(aa, "\r\n");
			OnRawResponse(1, base.H);
			if (ab && !base.H.StartsWith(string.Concat(commandTag) + " OK "))
			{
				throw new DriveException(311, "IMAP protocol error. " + base.H + ".");
			}
		}

		/// <summary>
		/// Builds "tag command [ab] [ac] [{n}]". A non-null empty argument is sent as "". Then
		/// reply lines are read: untagged ones go to the parser for the current action, and a
		/// tagged OK ends the loop. For LOGIN and AUTHENTICATE with an argument, the log line
		/// replaces the arguments with "********".
		/// </summary>
		private void SendCommand(string aa, string ab, string ac, string ae)
		{
			TextBuilder uK = new TextBuilder();
			// The incremented tag, rendered by StringUtil.RK, is what identifies this command's
			// completion line below. After four commands, the next one is tagged from 5.
			string text = StringUtil.RK(commandTag = commandTag + 1);
			uK.te(text).te(' ');
			uK.te(aa);
			if (ab != null)
			{
				uK.te(" ").te((!(ab.Length > 0)) ? "\"\"" : ab);
			}
			if (ac != null)
			{
				uK.te(" ").te((!(ac.Length > 0)) ? "\"\"" : ac);
			}
			if (ae != null)
			{
				// The literal size is the byte length from acg.B, not the character count. The
				// literal itself is written after the server's response to the header line.
				int num = acg.B(ae).Length;
				uK.te(" {").te((object)num).te("}");
			}
			string text2 = uK.B();
			string logLine = text2;
			if (ab != null && (aa == "LOGIN" || aa.StartsWith("AUTHENTICATE ")))
			{
				logLine = text + " " + aa + " ********";
			}
			OnRawResponse(0, logLine);
			L(text2, "\r\n");
			if (ae != null)
			{
				OnRawResponse(1, base.H);
				OnRawResponse(0, ae);
				base.Q(ae);
				O(ErrorCodes.A);
			}
			while (true)
			{
				OnRawResponse(1, base.H);
				if (base.H.StartsWith("*"))
				{
					if (subAction == 30)
					{
						if (currentAction != 9)
						{
							// During a sort (subAction 30), "* SORT 3 1 2" becomes the message set
							// "3,1,2". Any other untagged line gives an empty set, and during
							// action 9 the raw line is kept instead.
							SetMessageSet(base.H.StartsWith("* SORT ") ? StringUtil.XC(base.H, 7).Replace(' ', ',') : "");
						}
						else
						{
							searchResponse = base.H;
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
							ParseUntaggedStatus();
							break;
						case 9:
							// Inside a search, subAction 29 means the per-id FETCH replies are
							// being read. Otherwise the line is the search result, unless it is an
							// unsolicited update or a stray FETCH.
							if (subAction == 29)
							{
								ParseFetchResponse();
							}
							else if (!IsUntaggedUpdate("FETCH"))
							{
								searchResponse = base.H;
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
							ParseHeaderResponse();
							break;
						case 21:
						case 22:
							ParseBodyResponse();
							break;
						case 31:
							ParseAclResponse();
							break;
						case 51:
							ParseMimeHeaderResponse();
							break;
						}
					}
				}
				else if (base.H.StartsWith("+"))
				{
					// A "+" continuation ends the loop only during action 2, so the authentication
					// code can answer it. In any other action it is read past.
					if (currentAction == 2)
					{
						break;
					}
				}
				else if (base.H.StartsWith(text))
				{
					if (base.H.StartsWith(text + " OK "))
					{
						break;
					}
					// Any tagged reply other than OK (NO or BAD) aborts with code 311, carrying
					// the server's line.
					throw new DriveException(311, "IMAP protocol error. " + base.H + ".");
				}
				ReadResponse();
			}
		}

		private void SendCommand(string aa)
		{
			SendCommand(aa, null, null, null);
		}

		private void SendCommand(string aa, string ab)
		{
			SendCommand(aa, ab, null, null);
		}

		private void SendCommand(string aa, string ab, string ac)
		{
			SendCommand(aa, ab, ac, null);
		}

		/// <summary>
		/// mailboxSelected is set after a successful SELECT or EXAMINE and cleared whenever a new
		/// connection is opened.
		/// </summary>
		internal void RequireSelectedMailbox()
		{
			if (!mailboxSelected)
			{
				throw new DriveException(314, "Please select a mailbox first.");
			}
		}

		/// <summary>
		/// ApplySort runs first, so a sort criterion can replace messageSet with the server's
		/// sorted id list before it is checked for emptiness.
		/// </summary>
		private void RequireMessageSet()
		{
			ApplySort();
			if (messageSet.Length == 0)
			{
				throw new DriveException(315, "MessageSet cannot be empty for this Action.");
			}
		}

		/// <summary>
		/// Wraps the value in parentheses unless it already starts with "(": "\Seen" becomes
		/// "(\Seen)".
		/// </summary>
		private string Parenthesize(string aa)
		{
			string result;
			if (aa.StartsWith("("))
			{
				result = aa;
			}
			else
			{
				result = "(" + aa + ")";
			}
			return result;
		}

		/// <summary>
		/// With alwaysReturnUids on, UID is appended inside the parentheses unless "UID" already
		/// appears anywhere in the option. "FLAGS" becomes "(FLAGS UID)".
		/// </summary>
		private string GetFetchItems()
		{
			string result;
			if (alwaysReturnUids)
			{
				if (fetchOption.IndexOf("UID") != -1)
				{
					result = fetchOption;
				}
				else
				{
					string text = Parenthesize(fetchOption);
					if (text.EndsWith(")"))
					{
						text = StringUtil.O(text, 0, text.Length - 1);
					}
					text += " UID)";
					result = text;
				}
			}
			else
			{
				result = fetchOption;
			}
			return result;
		}

		/// <summary>
		/// True only while no action is running, since currentAction is 0 exactly when idle.
		/// </summary>
		public bool IsReady()
		{
			bool result = currentAction == 0;
			return result;
		}

		public void BeginAction(int aa)
		{
			RunAction(aa);
		}

		internal override void SetDisconnectedState()
		{
			base.M = 3;
		}

		private void RunAction(int aa)
		{
			ExecuteAction(aa, "");
		}

		/// <summary>
		/// Runs one action. Action 0 calls NT without taking the lock. Any other code is refused
		/// with 312 while another action is running, except during IDLE (52). In that case this
		/// call only sends "DONE", which lets the blocked IDLE command receive its tagged reply,
		/// and the requested action is not run. When CX() is false, a connect and login (action 2)
		/// runs first, except for actions 2 and 3.
		/// </summary>
		private void ExecuteAction(int aa, string ab)
		{
			object obj = null;
			if (aa == 0)
			{
				NT();
				return;
			}
			bool flag4 = false;
			try
			{
				Monitor.Enter(obj = ack, ref flag4);
				if (currentAction != 0 && aa != 0 && currentAction != 52)
				{
					throw new DriveException(312, "Busy performing current action.");
				}
				if (currentAction == 52)
				{
					base.Q("DONE\r\n");
					OnRawResponse(0, "DONE");
					return;
				}
				base.c();
				if (!CX() && aa != 2 && aa != 3)
				{
					// The nested call passes the busy check because currentAction is still 0 at
					// this point.
					RunAction(2);
				}
				currentAction = aa;
				subAction = 0;
			}
			finally
			{
				if (flag4)
				{
					Monitor.Exit(obj);
				}
			}
			try
			{
				switch (aa)
				{
				case 1:
					SendCommand("NOOP");
					break;
				// IDLE: the K() value is saved and set to 0 with z, and the thread reference is
				// kept. SendCommand then blocks until another caller sends "DONE" through
				// ExecuteAction. Both values are restored afterward, even on failure.
				case 52:
				{
					int num2 = K();
					z(0);
					System.Threading.Thread d2 = ((yC)this).D;
					d();
					try
					{
						SendCommand("IDLE");
					}
					finally
					{
						z(num2);
						A(d2);
					}
					break;
				}
				case 2:
					if (!CX())
					{
						OnRawResponse(2, "Connecting to IMAP server.");
						mailboxSelected = false;
						base.V();
						bool flag = false;
						// Mode 0 on port 143 is handled as mode 2. The greeting is read in the
						// clear, STARTTLS is sent, and Cw runs only after the server has accepted
						// it. Modes 0 and 1 call Cw before the greeting is read.
						int sslMode = Cu();
						if (sslMode == 0 && Cd() == 143)
						{
							sslMode = 2;
						}
						switch (sslMode)
						{
						case 0:
							Cw();
							break;
						case 2:
							ReadResponse();
							flag = true;
							OnRawResponse(1, base.H);
							SendCommand("STARTTLS");
							Cw();
							break;
						case 1:
							Cw();
							break;
						}
						if (!flag)
						{
							ReadResponse();
							OnRawResponse(1, base.H);
						}
					}
					// afo picks the login method. Each AUTHENTICATE path relies on SendCommand
					// stopping at the "+" line during action 2, so base.H holds the server
					// challenge when the continuation is built.
					switch (afo)
					{
					case 0:
						SendCommand("LOGIN", ImapTokenizer.g(userName, true), ImapTokenizer.g(password, false));
						break;
					case 1:
					{
						SendCommand("AUTHENTICATE CRAM-MD5");
						// The challenge is the text after the first space of the "+ ..." line. It
						// goes through StringUtil.RE, the digest from A goes through
						// StringUtil.RC, and the result is sent back.
						string challenge = StringUtil.XC(base.H, base.H.IndexOf(" ") + 1);
						string response = StringUtil.RC(A(StringUtil.RE(challenge), userName, password));
						SendContinuation(response, true);
						break;
					}
					case 2:
						SendCommand("AUTHENTICATE NTLM");
						SendContinuation(j("NTLM", userName, password, CL(), ""), false);
						// NTLM takes two rounds. The first message has no server data; the second
						// passes the server's reply from its first space onward.
						SendContinuation(j("NTLM", userName, password, CL(), StringUtil.XC(base.H, base.H.IndexOf(" "))), true);
						break;
					case 3:
					case 4:
					{
						SendCommand("AUTHENTICATE PLAIN");
						PlainAuthenticator plainAuthenticator = new PlainAuthenticator();
						plainAuthenticator.m(1);
						SendContinuation(plainAuthenticator.R(userName, password, authorizationIdentity), true);
						break;
					}
					case 7:
					{
						XOAuth2Authenticator xoauth2Authenticator = new XOAuth2Authenticator();
						xoauth2Authenticator.m(1);
						SendCommand("AUTHENTICATE XOAUTH2", xoauth2Authenticator.R(userName, password, authorizationIdentity));
						// XOAUTH2 sends its credentials with the command. A "+ " reply means they
						// were rejected: the payload is decoded into the error text, an empty line
						// is sent to close the exchange, and 311 is thrown.
						if (base.H.StartsWith("+ "))
						{
							string errorText = StringUtil.XC(base.H, 2);
							errorText = errorText.Trim();
							errorText = StringUtil.RC(StringUtil.d(errorText));
							SendContinuation("\r\n", false);
							throw new DriveException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorText + ".");
						}
						break;
					}
					case 5:
					{
						DigestMd5Authenticator digestAuthenticator = new DigestMd5Authenticator();
						digestAuthenticator.m(1);
						digestAuthenticator.E("imap/" + GetHostName());
						SendCommand("AUTHENTICATE DIGEST-MD5");
						digestAuthenticator.s(StringUtil.XC(base.H, base.H.IndexOf(" ") + 1));
						string digestResponse = digestAuthenticator.R(userName, password, authorizationIdentity);
						// DIGEST-MD5 sends its response with CRLFs removed, then an empty line to
						// acknowledge the server's second step. Only that final exchange must end
						// in OK.
						SendContinuation(digestResponse.Replace("\r\n", ""), false);
						SendContinuation("", true);
						break;
					}
					case 6:
					{
						SendCommand("AUTHENTICATE GSSAPI");
						// The service name comes from base.Z() when set, else "IMAP4/" plus the
						// host name.
						string servicePrincipal = base.Z();
						if (servicePrincipal == null || servicePrincipal.Length == 0)
						{
							servicePrincipal = "IMAP4/" + CL();
						}
						SendContinuation(j("Kerberos", userName, password, servicePrincipal, ""), false);
						SendContinuation(O(StringUtil.XC(base.H, base.H.IndexOf(" ") + 1), userName), true);
						break;
					}
					}
					break;
				case 3:
					if (CX())
					{
						SendCommand("LOGOUT");
						OnRawResponse(2, "Forcing disconnection from IMAP server.");
						Ah(false);
					}
					break;
				case 4:
					// The counters and UID validity are cleared before SELECT, so the untagged
					// replies refill them. The mailbox counts as selected only if SendCommand
					// returned without throwing.
					mailboxFlags = "";
					messageCount = (recentCount = 0);
					uidValidity = "";
					SendCommand("SELECT", EncodeMailboxName(mailbox));
					mailboxSelected = true;
					break;
				case 5:
					mailboxFlags = "";
					messageCount = (recentCount = 0);
					SendCommand("EXAMINE", EncodeMailboxName(mailbox));
					mailboxSelected = true;
					break;
				case 6:
					SendCommand("CREATE", EncodeMailboxName(mailbox));
					break;
				case 7:
					SendCommand("DELETE", EncodeMailboxName(mailbox));
					break;
				case 8:
					SendCommand("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
					break;
				case 9:
				{
					// Search or sort. With sortCriteria set, this sends "SORT (criteria) charset
					// keys", using the charset from r() or "UTF-8", and "ALL" when there are no
					// keys. Either command gets a "UID " prefix in UID mode or when UIDs are
					// always returned.
					RequireSelectedMailbox();
					searchResponse = "";
					messageInfos.Clear();
					string ab3 = "";
					string text2 = searchCriteria;
					if (sortCriteria.Length > 0)
					{
						string text3 = ((ErrorCodes)this).r();
						if (text3.Length == 0)
						{
							text3 = "UTF-8";
						}
						ab3 = "SORT (" + sortCriteria + ") " + text3;
						if (text2.Length == 0)
						{
							text2 = "ALL";
						}
					}
					else
					{
						ab3 = "SEARCH";
						text2 = FormatSearchCriteria(text2);
					}
					if (uidMode || alwaysReturnUids)
					{
						ab3 = "UID " + ab3;
					}
					SendCommand(ab3, text2);
					// Without a follow-up fetch, every per-message field is cleared, and each id
					// after the first two tokens of "* SEARCH 3 5" raises OnMessageInfo with empty
					// fields.
					if (skipFetchAfterSearch)
					{
						messageId = (messageInReplyTo = (messageNetId = (messageFlags = (messageFrom = (messageSender = (messageReplyTo = (messageDate = (internalDate = (gmailMessageId = (gmailThreadId = (gmailLabels = (messageSubject = (messageContentType = (contentEncoding = ""))))))))))))));
						AppendBodyChunk("");
						messageSize = 0L;
						headers.Clear();
						envelopes.Clear();
						ImapTokenizer xP2 = new ImapTokenizer(searchResponse);
						xP2.u();
						xP2.u();
						string text4;
						while ((text4 = xP2.u()).Length > 0)
						{
							messageId = text4;
							OnMessageInfo(messageId, "", "", "", "", 0L, "", "", "");
						}
						messageId = "";
					}
					else
					{
						ImapTokenizer xP3 = new ImapTokenizer(searchResponse);
						xP3.u();
						xP3.u();
						// Otherwise subAction 29 routes the replies to ParseFetchResponse. One
						// FETCH with fetchOption is sent per found id: "* SEARCH 3 5" leads to
						// FETCH 3 and then FETCH 5.
						subAction = 29;
						string text5 = ((!uidMode && !alwaysReturnUids) ? "FETCH" : "UID FETCH");
						string text4;
						while ((text4 = xP3.u()).Length > 0)
						{
							SendCommand(text5, text4, fetchOption);
						}
					}
					break;
				}
				case 10:
				{
					RequireSelectedMailbox();
					// The appended message is the folded header block, a blank line, then the body
					// text. It is sent as a literal whose size SendCommand computes in bytes.
					string arg = ((headers.A() > 0) ? (BuildHeaderText(true) + "\r\n") : "") + GetBodyText();
					string text6 = null;
					if (messageFlags != null && messageFlags.Length > 0)
					{
						text6 = Parenthesize(messageFlags);
					}
					if (appendDateTime != null && appendDateTime.Length > 0)
					{
						if (text6 != null && text6.Length > 0)
						{
							text6 += " ";
						}
						else
						{
							text6 = "";
						}
						// The append date is wrapped in double quotes unless it already has them,
						// and it follows the flag list after a space.
						if (!appendDateTime.StartsWith("\""))
						{
							text6 += "\"";
						}
						text6 += appendDateTime;
						if (!appendDateTime.EndsWith("\""))
						{
							text6 += "\"";
						}
					}
					SendCommand("APPEND", EncodeMailboxName(mailbox), text6, arg);
					break;
				}
				case 11:
					RequireSelectedMailbox();
					RequireMessageSet();
					SendCommand(uidMode ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
					break;
				// Copies the message set and then flags the originals \Deleted. They are only
				// removed by a later EXPUNGE or CLOSE.
				case 26:
					RequireSelectedMailbox();
					RequireMessageSet();
					SendCommand(uidMode ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
					SendCommand(uidMode ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
					break;
				case 27:
					RequireSelectedMailbox();
					RequireMessageSet();
					SendCommand(uidMode ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
					break;
				case 12:
					RequireSelectedMailbox();
					SendCommand("CHECK");
					break;
				case 13:
					RequireSelectedMailbox();
					SendCommand("EXPUNGE");
					break;
				case 14:
					RequireSelectedMailbox();
					SendCommand("CLOSE");
					break;
				case 15:
					mailboxes.Clear();
					SendCommand("LIST \"\"", EncodeMailboxName(mailbox));
					break;
				case 16:
					mailboxes.Clear();
					SendCommand("LSUB \"\"", EncodeMailboxName(mailbox));
					break;
				case 17:
					SendCommand("SUBSCRIBE", EncodeMailboxName(mailbox));
					break;
				case 18:
					SendCommand("UNSUBSCRIBE", EncodeMailboxName(mailbox));
					break;
				case 19:
				{
					messageInfos.Clear();
					RequireSelectedMailbox();
					RequireMessageSet();
					string ab2 = GetFetchItems();
					SendCommand(uidMode ? "UID FETCH" : "FETCH", messageSet, ab2);
					break;
				}
				case 20:
				{
					RequireSelectedMailbox();
					RequireMessageSet();
					string ab2 = (peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER");
					if (alwaysReturnUids)
					{
						ab2 = "(" + ab2 + " UID)";
					}
					SendCommand(uidMode ? "UID FETCH" : "FETCH", messageSet, ab2);
					break;
				}
				case 21:
				{
					RequireSelectedMailbox();
					RequireMessageSet();
					string ab2;
					// A byte range becomes a partial fetch: rangeStart 1 and rangeEnd 100 give
					// "BODY.PEEK[]<0.100>", with a zero-based offset and a byte count. This path
					// always peeks, whatever peekMode says.
					if (rangeStart > 0L || rangeEnd > 0L)
					{
						ab2 = "BODY.PEEK[]<" + ((rangeStart != 0L) ? (rangeStart - 1) : 0L) + "." + ((rangeEnd > 0L) ? (rangeEnd - rangeStart + 1) : 0L) + ">";
					}
					else
					{
						ab2 = (peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT");
					}
					if (alwaysReturnUids)
					{
						ab2 = "(" + ab2 + " UID)";
					}
					SendCommand(uidMode ? "UID FETCH" : "FETCH", messageSet, ab2);
					break;
				}
				case 50:
				{
					RequireSelectedMailbox();
					// Part fetches need a part id and a range whose end is not before its start.
					if (partId.Length == 0 || rangeEnd < rangeStart)
					{
						throw new DriveException(315, "A valid PartId is required for this Action.");
					}
					string ab2 = "BODY[" + partId + ".MIME]";
					SendCommand(uidMode ? "UID FETCH" : "FETCH", messageSet, ab2);
					break;
				}
				case 22:
				{
					RequireSelectedMailbox();
					if (partId.Length == 0 || rangeEnd < rangeStart)
					{
						throw new DriveException(315, "A valid PartId is required for this Action.");
					}
					string ab2 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + "]";
					if (rangeStart > 0L || rangeEnd > 0L)
					{
						ab2 = ab2 + "<" + ((rangeStart != 0L) ? (rangeStart - 1) : 0L) + "." + ((rangeEnd > 0L) ? (rangeEnd - rangeStart + 1) : 0L) + ">";
					}
					SendCommand(uidMode ? "UID FETCH" : "FETCH", messageSet, ab2);
					break;
				}
				case 23:
					RequireSelectedMailbox();
					RequireMessageSet();
					SendCommand(uidMode ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(23));
					break;
				case 24:
					RequireSelectedMailbox();
					RequireMessageSet();
					SendCommand(uidMode ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(24));
					break;
				case 25:
					RequireSelectedMailbox();
					RequireMessageSet();
					SendCommand(uidMode ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(25));
					break;
				case 31:
					SendCommand("GETACL", EncodeMailboxName(mailbox));
					break;
				case 32:
					SendCommand("DELETEACL", EncodeMailboxName(mailbox), aclUser);
					break;
				case 33:
					SendCommand("SETACL", EncodeMailboxName(mailbox), aclUser + " " + aclRights);
					break;
				case 51:
				{
					RequireSelectedMailbox();
					RequireMessageSet();
					mimePartHeaders = "";
					// Unlike action 50, the part id comes from the ab argument passed by
					// RequestMimePartHeaders, not from partId.
					string ab2 = "BODY[" + ab + ".MIME]";
					SendCommand(uidMode ? "UID FETCH" : "FETCH", messageSet, ab2);
					break;
				}
				case 28:
					// The custom command is sent as written after the tag, with no arguments or
					// quoting added.
					SendCommand(customCommand);
					break;
				}
			}
			finally
			{
				// Runs on success and on failure alike. Under the lock it returns the session to
				// idle, calls d, and, when ach is set, calls g(false, false) if ach.m() is 201
				// (ignoring a DriveException) and then T. Body actions 21 and 22 also call base.j.
				bool flag5 = false;
				try
				{
					Monitor.Enter(obj = ack, ref flag5);
					currentAction = 0;
					d();
					subAction = 0;
					if (ach != null)
					{
						if (ach.m() == 201)
						{
							try
							{
								g(false, false);
							}
							catch (DriveException)
							{
							}
						}
						((ErrorCodes)this).T();
					}
					switch (aa)
					{
					case 21:
					case 22:
						base.j();
						break;
					}
				}
				finally
				{
					if (flag5)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		/// <summary>
		/// Action 23 replaces flags, 24 adds them ("+") and 25 removes them ("-"). With
		/// messageFlags "\Seen" and action 24, the result is "+FLAGS (\Seen)". A non-empty
		/// flagsItem is used with flagsList in place of FLAGS and messageFlags.
		/// </summary>
		private string BuildStoreArgument(int aa)
		{
			string text = "";
			if (aa == 24)
			{
				text += "+";
			}
			else if (aa == 25)
			{
				text += "-";
			}
			text = ((flagsItem.Length != 0) ? (text + flagsItem + " " + Parenthesize(flagsList)) : (text + "FLAGS " + Parenthesize(messageFlags)));
			return text;
		}

		/// <summary>
		/// Quotes the name with ImapTokenizer.g first, then applies the mailbox-name codec when
		/// enabled. An IOException from the codec is rethrown as a DriveException.
		/// </summary>
		private string EncodeMailboxName(string aa)
		{
			aa = ImapTokenizer.g(aa, true);
			if (utf7MailboxNames)
			{
				try
				{
					aa = codec.PJ(aa);
				}
				catch (IOException ex)
				{
					throw new DriveException(ex);
				}
			}
			return aa;
		}

		/// <summary>
		/// The reverse of EncodeMailboxName's codec step, used on names from LIST, ACL and label
		/// replies. No unquoting is done here.
		/// </summary>
		private string DecodeMailboxName(string aa)
		{
			if (utf7MailboxNames)
			{
				try
				{
					aa = codec.PV(aa);
				}
				catch (IOException ex)
				{
					throw new DriveException(ex);
				}
			}
			return aa;
		}

		/// <summary>
		/// When a sort criterion is set, sends SORT with subAction 30 so SendCommand replaces
		/// messageSet with the sorted ids. The keys are the current message set, else the search
		/// criteria, else "ALL". With messageSet "1:10" and criteria "DATE", it sends "SORT (DATE)
		/// UTF-8 1:10" when r() is empty.
		/// </summary>
		private void ApplySort()
		{
			if (sortCriteria.Length <= 0)
			{
				return;
			}
			RequireSelectedMailbox();
			searchResponse = "";
			string aa = (GetSortCriteria().StartsWith("(") ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")") ? "" : ")");
			string aa2 = ((((ErrorCodes)this).r().Length <= 0) ? "UTF-8" : ((ErrorCodes)this).r());
			string aa3 = ((GetMessageSet().Length > 0) ? messageSet : ((searchCriteria.Length <= 0) ? "ALL" : searchCriteria));
			subAction = 30;
			string text = (uidMode ? "UID SORT" : "SORT");
			SendCommand(text, aa + " " + aa2 + " " + aa3);
			subAction = 0;
		}

		/// <summary>
		/// With aa true, each header goes through acg.j with width 72; with aa false, it is written
		/// as "Name: value". Every header line ends in CRLF.
		/// </summary>
		internal string BuildHeaderText(bool aa)
		{
			string text = "";
			for (int i = 0; i < headers.A(); i++)
			{
				ImapHeader hb = (ImapHeader)headers.O(i);
				if (aa)
				{
					text = text + acg.j(hb.T() + ": ", hb.u(), 72) + "\r\n";
					continue;
				}
				string text2 = text;
				text = text2 + hb.T() + ": " + hb.u() + "\r\n";
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// NIL and empty values become "". Other values are decoded through acg.s and
		/// MimeHeaderParser.n only while decodeHeaders is on.
		/// </summary>
		private string DecodeHeaderValue(string aa)
		{
			aa = NilToEmpty(aa);
			string result;
			if (aa.Length <= 0)
			{
				result = "";
			}
			else if (decodeHeaders)
			{
				result = MimeHeaderParser.n(acg.s(aa));
			}
			else
			{
				result = aa;
			}
			return result;
		}

		/// <summary>
		/// Only the first three arguments reach the listener; ae is not forwarded.
		/// </summary>
		public override void OnMessageLine(string aa, int ab, string ac, string ae)
		{
			if (listener != null)
			{
				listener.k(aa, ab, ac);
			}
		}

		public override void OnBeginLiteral(int aa)
		{
			if (listener != null)
			{
				listener.H(aa);
			}
		}

		public override void OnEndLiteral(int aa)
		{
			if (listener != null)
			{
				listener.X(aa);
			}
		}

		public virtual void OnHeader(string aa, string ab)
		{
			if (listener != null)
			{
				listener.Y(aa, ab);
			}
		}

		/// <summary>
		/// An empty name extends the last stored header, a continuation line. A named header is
		/// stored only below headerLimit. With a limit of 2, a third named header is dropped, while
		/// continuations still join the last stored header. OnHeader fires for every line, whether
		/// or not it was stored.
		/// </summary>
		private void AddHeader(string aa, string ab, bool ac)
		{
			if (aa.Length == 0 && headers.A() > 0 && (headerLimit == -1 || headers.A() <= headerLimit))
			{
				((ImapHeader)headers.x()).K(ab, ac);
			}
			else if (aa.Length > 0 && (headerLimit == -1 || headers.A() < headerLimit))
			{
				headers.r(new ImapHeader(aa, ab));
			}
			OnHeader(aa, ab);
		}

		/// <summary>
		/// aa is 0 for lines sent, 1 for lines received and 2 for status notes, as the calls in
		/// this class use it. x(0) runs before the listener is told.
		/// </summary>
		public override void OnRawResponse(int aa, string ab)
		{
			x(0);
			if (listener != null)
			{
				listener.q(aa, ab);
			}
		}

		public void OnLabelsChanged(string aa, string ab, string ac)
		{
			if (listener != null)
			{
				listener.J(aa, ab, ac);
			}
		}

		/// <summary>
		/// The mailbox is stored only within the limit (-1 means no limit, 0 means none), but the
		/// listener hears about every mailbox.
		/// </summary>
		public virtual void OnMailboxAdded(string aa, string ab, string ac)
		{
			if (mailboxLimit == -1 || (mailboxLimit > 0 && GetMailboxCount() < mailboxLimit))
			{
				MailboxInfo xn = new MailboxInfo(aa, ab, ac);
				mailboxes.r(xn);
			}
			if (listener != null)
			{
				listener.w(aa, ab, ac);
			}
		}

		/// <summary>
		/// Stored under the same limit rules as mailboxes. The listener gets only the first six
		/// values, not the three trailing ones.
		/// </summary>
		public virtual void OnMessageInfo(string aa, string ab, string ac, string ae, string af, long ag, string ah, string ai, string aj)
		{
			if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageInfoCount() < messageInfoLimit))
			{
				MessageInfo xE = new MessageInfo(aa, ab, ac, ae, af, ag, ah, ai, aj);
				messageInfos.r(xE);
			}
			if (listener != null)
			{
				listener.t(aa, ab, ac, ae, af, ag);
			}
		}

		/// <summary>
		/// Stored under the same limit rules. The listener receives all nine values for every part.
		/// </summary>
		public virtual void OnMessagePart(string aa, long ab, string ac, string ae, string af, string ag, string ah, string ai, string aj)
		{
			if (messagePartLimit == -1 || (messagePartLimit > 0 && GetMessagePartCount() < messagePartLimit))
			{
				MessagePart xr = new MessagePart(aa, ab, ac, ae, af, ag, ah, ai, aj);
				messageParts.r(xr);
			}
			if (listener != null)
			{
				listener.W(aa, ab, ac, ae, af, ag, ah, ai, aj);
			}
		}

		/// <summary>
		/// Passes the running byte count widened to long, together with afq[aa].d(ab), for the
		/// literal slot aa.
		/// </summary>
		public virtual void OnBodyData(int aa, int ab, string ac)
		{
			if (listener != null)
			{
				listener.k(aa, (long)ab, afq[aa].d(ab), ac);
			}
		}

		/// <summary>
		/// IMAP NIL, and null, both become "", so callers can test lengths without null checks.
		/// </summary>
		private string NilToEmpty(string aa)
		{
			string result = ((aa == null || StringUtil.Xp(aa, "NIL")) ? "" : aa);
			return result;
		}
	}
}
