/*
 * Builds OFX request text for either a version-1 (SGML-style, unclosed leaf tags) or a version-2
 * (closing tags) dialect from stored sign-on settings and queued request entries, then parses
 * response text back into fields, status messages, challenge phrases and per-transaction entries.
 * SubmitRequest drives the main path: it resets response state, has BuildRequest fill the header,
 * sign-on and optional templates plus the message sets from WriteTransactions, logs and hands the
 * text off, and then runs ParseResponse on the text that GetResponseText returns. ParseResponse
 * reads sign-on status and returned identifiers and collects MFA phrases; when no challenge is
 * pending it hands off to ParseAccountEntries, which matches response transactions to request
 * entries by TRNUID. Static tables shared by every instance pair transaction tags with message-set
 * tags by index. A clock-seeded counter behind a lock gives each generated UUID its own seed.
 */
using System;
using System.IO;
using System.Globalization;

namespace OfxStatements
{
	/// <summary>
	/// The constructor passes owner and context straight to ObjectPair; the owner also becomes the
	/// listener when it implements IOfxListener.
	/// </summary>
	internal class OfxRequest : ObjectPair
	{
		/// <summary>
		/// Every parse and status read moves this navigator by path strings, so readers such as
		/// ReadStatus put it back where they found it, and ParseResponse resets it before loading
		/// new text.
		/// </summary>
		public OfxTagNavigator Navigator;
		/// <summary>
		/// transactionTags and messageSetTags are read in step by index: entry i of the first is
		/// the aggregate name and entry i of the second is the message set that wraps it, so index
		/// 2 (INTRA) belongs under BANK. Both hold nine entries, matching the bound of 9 in
		/// WriteTransactions and ParseAccountEntries.
		/// </summary>
		private static string[] transactionTags;
		private static string[] messageSetTags;
		private static string[] statementKinds;
		/// <summary>
		/// Captured once in the static constructor and used only by ParseDate's ParseExact,
		/// together with dateStyles.
		/// </summary>
		private static DateTimeFormatInfo dateFormatInfo;
		private static DateTimeStyles dateStyles;
		public bool IncludeImages;
		public bool overwrite;
		/// <summary>
		/// Set by ParseResponse and by ReadStatus on status 3000, and cleared only by ResetFields.
		/// While it is true, BuildRequest adds a challenge request and leaves out the message sets,
		/// and ParseResponse skips account parsing.
		/// </summary>
		public bool MfaChallengeRequired;
		/// <summary>
		/// Challenge answers go into the sign-on only when this flag is true and challengeEntries
		/// is not empty.
		/// </summary>
		public bool SendChallengeAnswers;
		/// <summary>
		/// SetStatementType keeps this at 0 or 1, the two positions of statementKinds.
		/// </summary>
		private int statementType;
		/// <summary>
		/// Guards requestCounter so that the increment and the read in NextSeed happen together.
		/// </summary>
		private static object counterLock;
		public static long requestCounter;
		/// <summary>
		/// Toggled through the "DebugTrace" parameter; when true, SubmitRequest reports the masked
		/// request and the raw response to the listener through LogTraffic.
		/// </summary>
		private bool debugTrace;
		private static char[] hexDigits;
		/// <summary>
		/// These templates are refilled at the start of every BuildRequest according to the version
		/// check, so the version in effect at build time decides the dialect. Each ~n~ marker lines
		/// up with index n of the value array that BuildRequest passes for that template.
		/// </summary>
		private OfxWriter headerTemplate = new OfxWriter();
		private OfxWriter signonTemplate = new OfxWriter();
		private OfxWriter pinChangeTemplate = new OfxWriter();
		private OfxWriter challengeTemplate = new OfxWriter();
		private OfxWriter imageTemplate = new OfxWriter();
		public TextBuffer OfxVersion = new TextBuffer();
		private TextBuffer ofxDateFormat = new TextBuffer();
		public TextBuffer DateFormat = new TextBuffer();
		private TextBuffer currencyFormat = new TextBuffer();
		private TextBuffer serverUrl = new TextBuffer();
		private TextBuffer userId = new TextBuffer();
		private TextBuffer password = new TextBuffer();
		private TextBuffer fiOrgName = new TextBuffer();
		private TextBuffer fiId = new TextBuffer();
		private TextBuffer appId = new TextBuffer();
		private TextBuffer appVersion = new TextBuffer();
		private TextBuffer language = new TextBuffer();
		private TextBuffer ofxLogPath = new TextBuffer();
		private TextBuffer oldFileUid = new TextBuffer();
		private TextBuffer newFileUid = new TextBuffer();
		private TextBuffer sessionCookie = new TextBuffer();
		private TextBuffer clientUid = new TextBuffer();
		private TextBuffer userCred1 = new TextBuffer();
		private TextBuffer userCred2 = new TextBuffer();
		private TextBuffer accessKey = new TextBuffer();
		private TextBuffer authToken = new TextBuffer();
		private TextBuffer newPassword = new TextBuffer();
		private TextBuffer responseValue = new TextBuffer();
		/// <summary>
		/// Reused for every UUID that BuildRequest generates (image, then pin change, then
		/// challenge), so after a build it holds the last one made.
		/// </summary>
		public TextBuffer RandomUuid = new TextBuffer();
		public TextBuffer LastRequest = new TextBuffer();
		public TextBuffer LastResponse = new TextBuffer();
		/// <summary>
		/// Collects INFO and WARN status texts from ReadStatus; error severities throw instead of
		/// being stored here.
		/// </summary>
		public TextBuffer ServerMessages = new TextBuffer();
		/// <summary>
		/// When this is non-empty, BuildRequest writes an image request in place of the message
		/// sets, even if a challenge is pending.
		/// </summary>
		public TextBuffer ImageReference = new TextBuffer();
		public TextBuffer ProfileFilter = new TextBuffer();
		internal RequestEntry CurrentEntry = new RequestEntry();
		internal MfaPhrase PendingChallenge = new MfaPhrase();
		private IOfxListener listener = null;
		/// <summary>
		/// WriteTransactions groups these entries by tag to write requests, and ParseAccountEntries
		/// updates them by TRNUID or appends new ones from the response.
		/// </summary>
		private ItemList requestEntries = new ItemList();
		/// <summary>
		/// ParseResponse appends phrases here, and WriteChallengeAnswers writes them back in stored
		/// order.
		/// </summary>
		public ItemList challengeEntries = new ItemList();
		internal TextBuffer ScratchText = new TextBuffer();

		public OfxRequest(object owner, object context) : base(owner, context)
		{
			// Created first because InitTemplates and ResetFields both call into the navigator.
			this.Navigator = new OfxTagNavigator(null, context);

			if (owner is IOfxListener)
			{
				this.listener = (IOfxListener)owner;
			}

			// Set before InitTemplates so that BuildRequest's DTCLIENT value always has a format,
			// even when none is configured.
			this.SetOfxDateFormat("YYYYMMddHHmmss.xxx[G:Z]");
			this.tL(0L);
			this.debugTrace = false;

			// An OfxException from setting up the templates is passed to h rather than escaping
			// the constructor.
			try
			{
				this.InitTemplates();
			}
			catch (OfxException error)
			{
				this.h(error);
			}
		}

		internal static long ReadTicks()
		{
			return SystemClock.l();
		}

		/// <summary>
		/// The counter starts at the clock reading taken in the static constructor, so when that
		/// reading is 1000 the first seed is 1001 and the next is 1002. The lock makes sure that
		/// concurrent WriteUuid calls never share a seed.
		/// </summary>
		private static long NextSeed()
		{
			lock (OfxRequest.counterLock)
			{
				return ++OfxRequest.requestCounter;
			}
		}

		/// <summary>
		/// The getters return the buffer's text; the setters below return whatever the buffer's T
		/// call returns, except SetIncludeImages, which always returns 0.
		/// </summary>
		public string GetServerUrl()
		{
			return this.serverUrl.W();
		}

		public string GetFiOrgName()
		{
			return this.fiOrgName.W();
		}

		public string GetAppId()
		{
			return this.appId.W();
		}

		public string GetAppVersion()
		{
			return this.appVersion.W();
		}

		public string GetOfxVersion()
		{
			return this.OfxVersion.W();
		}

		public string GetUserId()
		{
			return this.userId.W();
		}

		public string GetPassword()
		{
			return this.password.W();
		}

		public string GetSessionCookie()
		{
			return this.sessionCookie.W();
		}

		public string GetClientUid()
		{
			return this.clientUid.W();
		}

		public string GetUserCred1()
		{
			return this.userCred1.W();
		}

		public string GetUserCred2()
		{
			return this.userCred2.W();
		}

		public string GetAuthToken()
		{
			return this.authToken.W();
		}

		public string GetNewPassword()
		{
			return this.newPassword.W();
		}

		public int GetStatementType()
		{
			return this.statementType;
		}

		public bool IsIncludeImages()
		{
			return this.IncludeImages;
		}

		public string GetServerMessage()
		{
			return this.ServerMessages.W();
		}

		public string GetDateFormat()
		{
			return this.DateFormat.W();
		}

		public string GetOfxDateFormat()
		{
			return this.ofxDateFormat.W();
		}

		public string GetCurrencyFormat()
		{
			return this.currencyFormat.W();
		}

		public int SetServerUrl(string value)
		{
			return this.serverUrl.T(value);
		}

		public int SetFiOrgName(string value)
		{
			return this.fiOrgName.T(value);
		}

		public int SetFiId(string value)
		{
			return this.fiId.T(value);
		}

		public int SetAppId(string value)
		{
			return this.appId.T(value);
		}

		public int SetAppVersion(string value)
		{
			return this.appVersion.T(value);
		}

		public int SetOfxVersion(string value)
		{
			return this.OfxVersion.T(value);
		}

		public int SetUserId(string value)
		{
			return this.userId.T(value);
		}

		public int SetPassword(string value)
		{
			return this.password.T(value);
		}

		public int SetLanguage(string value)
		{
			return this.language.T(value);
		}

		public int SetOldFileUid(string value)
		{
			return this.oldFileUid.T(value);
		}

		public int SetNewFileUid(string value)
		{
			return this.newFileUid.T(value);
		}

		public int SetSessionCookie(string value)
		{
			return this.sessionCookie.T(value);
		}

		public int SetClientUid(string value)
		{
			return this.clientUid.T(value);
		}

		public int SetUserCred1(string value)
		{
			return this.userCred1.T(value);
		}

		public int SetUserCred2(string value)
		{
			return this.userCred2.T(value);
		}

		public int SetAccessKey(string value)
		{
			return this.accessKey.T(value);
		}

		public int SetAuthToken(string value)
		{
			return this.authToken.T(value);
		}

		public int SetNewPassword(string value)
		{
			return this.newPassword.T(value);
		}

		public int SetProfileFilter(string value)
		{
			return this.ProfileFilter.T(value);
		}

		public int SetIncludeImages(bool value)
		{
			this.IncludeImages = value;
			return 0;
		}

		/// <summary>
		/// Only 0 and 1 pass, so 2 or -1 throws code 202 and leaves the previous type unchanged.
		/// </summary>
		public void SetStatementType(int value)
		{
			if (value < 0 || value >= 2)
			{
				throw new OfxException(202, "Statement type is invalid.");
			}

			this.statementType = value;
		}

		public void SetDateFormat(string value)
		{
			this.DateFormat.T(value);
		}

		public void SetOfxDateFormat(string value)
		{
			this.ofxDateFormat.T(value);
		}

		public void SetCurrencyFormat(string value)
		{
			this.currencyFormat.T(value);
		}

		/// <summary>
		/// Chooses templates from OfxVersion as it stands at this moment. ResetFields runs last and
		/// sets OfxVersion to "102" afterwards, which is why BuildRequest selects the templates
		/// again for the version that is current at build time.
		/// </summary>
		private int InitTemplates()
		{
			this.CurrentEntry = new RequestEntry();

			if (this.OfxVersion.Q("1"))
			{
				this.headerTemplate.I("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:~0~\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:~1~\r\nNEWFILEUID:~2~\r\n\r\n");
				this.signonTemplate.I("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~\r\n<USERID>~0~\r\n<USERPASS>~1~\r\n<LANGUAGE>ENG\r\n<FI>\r\n<ORG>~2~\r\n~3~</FI>\r\n~7~<APPID>~4~\r\n<APPVER>~5~\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
				this.challengeTemplate.I("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
			}
			else if (this.OfxVersion.Q("2"))
			{
				this.headerTemplate.I("<?OFX OFXHEADER=\"200\" VERSION=\"~0~\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"?>\r\n");
				this.signonTemplate.I("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~</DTCLIENT>\r\n<USERID>~0~</USERID>\r\n<USERPASS>~1~</USERPASS>\r\n<LANGUAGE>ENG</LANGUAGE>\r\n<FI>\r\n<ORG>~2~</ORG>\r\n~3~</FI>\r\n~7~<APPID>~4~</APPID>\r\n<APPVER>~5~</APPVER>\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
				this.challengeTemplate.I("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~</DTCLIENT>\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");

				if (this.a(this.OfxVersion.W(), "211") == 0)
				{
					this.imageTemplate.I("<IMAGEMSGSRQV1>\r\n<IMAGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<IMAGERQ>\r\n<IMAGEREF>~1~</IMAGEREF>\r\n</IMAGERQ>\r\n</IMAGETRNRQ>\r\n</IMAGEMSGSRQV1>\r\n");
				}
			}

			this.pinChangeTemplate.I("");
			// With format "G", FormatCurrency turns "12.50" into the decimal 12.50 and prints it
			// back as "12.50", because decimal keeps its scale under G.
			this.SetCurrencyFormat("G");
			this.Navigator.C();
			this.ResetFields();
			return 0;
		}

		/// <summary>
		/// Restores the sign-on defaults: version "102", both file UIDs "NONE", statement type 0,
		/// and both MFA flags off. The client UID, user credentials, access key and auth token are
		/// not touched here.
		/// </summary>
		private int ResetFields()
		{
			this.Navigator.sP();
			this.Navigator.x(true);
			this.Navigator.A(true);
			this.Navigator.l(true);
			this.SetServerUrl("");
			this.SetUserId("");
			this.SetPassword("");
			this.SetFiOrgName("");
			this.SetFiId("");
			this.SetAppId("");
			this.SetOfxVersion("102");
			this.SetAppVersion("");
			this.SetLanguage("");
			this.SetOldFileUid("NONE");
			this.SetNewFileUid("NONE");
			this.SetSessionCookie("");
			this.SetNewPassword("");
			this.SetIncludeImages(false);
			this.SetStatementType(0);
			this.MfaChallengeRequired = false;
			this.SendChallengeAnswers = false;
			return 0;
		}

		private void SetExtraTags(string value)
		{
			// The parts are not trimmed, so "A, B" passes " B" with its leading space. An input
			// with no comma yields a single part.
			string[] tags = value.Split(',');

			foreach (string tag in tags)
			{
				this.Navigator.S(tag);
			}
		}

		/// <summary>
		/// Each branch matches a parameter name. When r() is true it returns the current value;
		/// otherwise it stores W() and falls through to return "". Names that match no branch go to
		/// the base class.
		/// </summary>
		protected internal override string ResolveParameter(CorrectionRequest parameter)
		{
			if (parameter.I("Overwrite"))
			{
				if (parameter.r())
				{
					return this.overwrite ? "True" : "False";
				}

				this.overwrite = parameter.k();
			}
			else if (parameter.I("OFXLog"))
			{
				if (parameter.r())
				{
					return this.ofxLogPath.W();
				}

				this.ofxLogPath.T(parameter.W());
			}
			else if (parameter.I("DebugTrace"))
			{
				if (parameter.r())
				{
					return this.debugTrace ? "True" : "False";
				}

				this.debugTrace = parameter.k();
			}
			else if (parameter.I("IncludeImages"))
			{
				if (parameter.r())
				{
					return this.IncludeImages ? "True" : "False";
				}

				this.IncludeImages = parameter.k();
			}
			else if (parameter.I("DateFormat"))
			{
				if (parameter.r())
				{
					return this.GetDateFormat();
				}

				this.SetDateFormat(parameter.W());
			}
			else if (parameter.I("OFXDateFormat"))
			{
				if (parameter.r())
				{
					return this.GetOfxDateFormat();
				}

				this.SetOfxDateFormat(parameter.W());
			}
			else if (parameter.I("CurrencyFormat"))
			{
				if (parameter.r())
				{
					return this.GetCurrencyFormat();
				}

				this.SetCurrencyFormat(parameter.W());
			}
			else if (parameter.I("OFXData"))
			{
				// On write, the text is treated as a whole response and parsed through
				// ParseResponseText, so it replaces the navigator content and the response state.
				if (parameter.r())
				{
					return OfxMessageUtil.Mt(this.rV());
				}

				this.ParseResponseText(parameter.W());
			}
			else if (parameter.I("ExtraTags"))
			{
				if (parameter.r())
				{
					return this.Navigator.u();
				}

				this.SetExtraTags(parameter.W());
			}
			else if (parameter.I("NewPassword"))
			{
				if (parameter.r())
				{
					return this.GetNewPassword();
				}

				this.SetNewPassword(parameter.W());
			}
			else if (parameter.I("ClientUId"))
			{
				if (parameter.r())
				{
					return this.GetClientUid();
				}

				this.SetClientUid(parameter.W());
			}
			else if (parameter.I("UserCred1A"))
			{
				if (parameter.r())
				{
					return this.GetUserCred1();
				}

				this.SetUserCred1(parameter.W());
			}
			else if (parameter.I("UserCred2A"))
			{
				if (parameter.r())
				{
					return this.GetUserCred2();
				}

				this.SetUserCred2(parameter.W());
			}
			else if (parameter.I("AuthToken"))
			{
				if (parameter.r())
				{
					return this.GetAuthToken();
				}

				this.SetAuthToken(parameter.W());
			}
			else if (parameter.I("ServerMessage"))
			{
				if (parameter.r())
				{
					return this.GetServerMessage();
				}

				// ServerMessage is read-only: a write changes nothing.
				return "";
			}
			else if (parameter.I("SESSCOOKIE"))
			{
				if (parameter.r())
				{
					return this.GetSessionCookie();
				}

				this.SetSessionCookie(parameter.W());
			}
			else if (parameter.I("GuiAvailable"))
			{
				// GuiAvailable is passed to the navigator and then to the base for both reads and
				// writes.
				if (this.Navigator != null)
				{
					this.Navigator.n(parameter);
				}

				return base.ResolveParameter(parameter);
			}
			else if (parameter.I("GetResponseVar") && !parameter.r())
			{
				this.ReadElement(this.responseValue, this.Navigator, parameter.W(), false);
				return this.responseValue.W();
			}
			else
			{
				return base.ResolveParameter(parameter);
			}

			return "";
		}

		/// <summary>
		/// Reformats only when both the format and the value are non-empty. decimal.Parse uses the
		/// current culture, and any parse or format failure returns the input unchanged, so "abc"
		/// comes back as "abc".
		/// </summary>
		public string FormatCurrency(string value)
		{
			if (this.currencyFormat.r() > 0 && value.Length > 0)
			{
				try
				{
					value = decimal.Parse(value).ToString(this.currencyFormat.W());
				}
				catch (Exception)
				{
				}
			}

			return value;
		}

		/// <summary>
		/// Reads fixed-width fields in order: field 0 takes 4 characters, fields 1 to 5 take 2
		/// each, an optional field 6 takes 3 characters after a '.', and an optional field 7 is the
		/// zone after '['. hasZone is an array so that it can act as an out flag; it is reset
		/// first, so a null return always leaves it false.
		/// </summary>
		public static OfxDateValue ParseDateValue(OfxDateValue value, TextBuffer text, bool[] hasZone)
		{
			hasZone[0] = false;

			if (text.r() == 0)
			{
				return null;
			}

			if (value == null)
			{
				value = new OfxDateValue();
			}

			TextBuffer part = new TextBuffer();
			int position = 0;
			int field = 0;
			// Field 0 needs 4 characters; case 0 then drops the width to 2 for the following
			// fields.
			int width = 4;

			while (position < text.r())
			{
				// A field cut short returns null: 7 characters fill field 0 (4) and field 1 (2),
				// and then field 2 needs 2 with only 1 left. Text that ends exactly on a field
				// boundary instead ends the outer loop, so 8 characters return fields 0 to 2 and
				// leave the rest unset.
				while (part.r() < width)
				{
					if (position == text.r())
					{
						return null;
					}

					part.h(text.Wi(position++));
				}

				switch (field)
				{
					case 0:
						value.C(part.Q());
						width = 2;
						break;
					case 1:
						value.k(part.Q());
						break;
					case 2:
						value.p(part.Q());
						break;
					case 3:
						value.Y(part.Q());
						break;
					case 4:
						value.M(part.Q());
						break;
					case 5:
						value.W(part.Q());

						// The character after field 5 is peeked without being taken unless it is
						// '.' (move to the 3-character field 6) or '[' (jump to the zone).
						if (position < text.r())
						{
							char next = text.Wi(position);

							if (next == '.')
							{
								position++;
								width = 3;
							}
							else if (next == '[')
							{
								// This increment plus the one at the end of the loop takes field
								// from 5 straight to 7. A width of 0 lets the zone case collect
								// its own characters.
								field++;
								position++;
								width = 0;
							}
						}

						break;
					case 6:
						value.A(part.Q());

						// After the fraction, a '[' is skipped so that the zone starts at its
						// first character; if the text ends here, the loop stops with hasZone
						// still false.
						if (position < text.r() && text.Wi(position) == '[')
						{
							position++;
						}

						width = 0;
						break;
					case 7:
						// Collects zone characters up to ':' or ']'; for "[-5:EST]" this gathers
						// "-5" and steps over ':'. The name after ':' is never read because the
						// loop breaks right after this case.
						while (position < text.r() && text.Wi(position) != ':' && text.Wi(position) != ']')
						{
							part.h(text.Wi(position++));
						}

						if (position < text.r() && text.Wi(position) == ':')
						{
							position++;
						}

						// When the part passes the g("00") check, its number is divided by 100, so
						// 500 becomes 5; otherwise it is used as is.
						value.F(part.g("00") ? part.Q() / 100 : part.Q());
						hasZone[0] = true;
						break;
				}

				if (field == 7)
				{
					break;
				}

				field++;
				part.F();
			}

			return value;
		}

		public string FormatDateWith(TextBuffer output, TextBuffer dateText)
		{
			return this.FormatDateValue(output, dateText.W());
		}

		/// <summary>
		/// An empty DateFormat is replaced by "MM/dd/yyyy HH:mm:ss" and stays stored in the field,
		/// so GetDateFormat returns it afterwards.
		/// </summary>
		public string FormatDateValue(TextBuffer output, string dateText)
		{
			if (this.DateFormat.r() == 0)
			{
				this.DateFormat.T("MM/dd/yyyy HH:mm:ss");
			}

			this.ConvertDate(output, dateText, this.DateFormat);
			return output.W();
		}

		/// <summary>
		/// On empty input it returns 0 with output left empty. The "OFXDATE" format and any text
		/// that fails to parse or to format are copied to output unchanged, and in those cases the
		/// return value is whatever output.T returns, not 0.
		/// </summary>
		public int ConvertDate(TextBuffer output, string dateText, TextBuffer format)
		{
			output.F();
			TextBuffer text = new TextBuffer();
			text.T(dateText);

			if (text.r() == 0)
			{
				return 0;
			}

			if (this.a(format.W(), "OFXDATE") == 0)
			{
				return output.T(dateText);
			}

			OfxDateValue value = new OfxDateValue();
			bool[] hasZone = new bool[1];

			if (OfxRequest.ParseDateValue(value, text, hasZone) == null)
			{
				return output.T(dateText);
			}

			// d is called only when no zone was parsed, and any failure it raises is ignored.
			if (!hasZone[0])
			{
				try
				{
					value.d();
				}
				catch (Exception)
				{
				}
			}

			// A format string that DateTime.ToString rejects throws FormatException, which falls
			// back to copying the raw text.
			try
			{
				DateTime date = value.g();
				output.T(date.ToString(format.W()));
			}
			catch (Exception)
			{
				return output.T(dateText);
			}

			return 0;
		}

		/// <summary>
		/// Converts user-format text into the OFX date format. With no DateFormat it uses
		/// DateTime.Parse under the current culture; otherwise it uses ParseExact with the captured
		/// culture and AllowWhiteSpaces. Any failure inside the try, including the final write
		/// through p, becomes error 676.
		/// </summary>
		public int ParseDate(TextBuffer output, string dateText)
		{
			TextBuffer text = new TextBuffer();
			text.T(dateText);
			output.F();

			if (text.r() == 0)
			{
				return 0;
			}

			OfxDateValue value = new OfxDateValue();

			try
			{
				if (this.a(this.DateFormat.W(), "OFXDATE") == 0)
				{
					return output.T(dateText);
				}

				if (this.DateFormat.r() == 0)
				{
					value = new OfxDateValue(DateTime.Parse(dateText));
				}
				else
				{
					value = new OfxDateValue(DateTime.ParseExact(dateText, this.DateFormat.W(), OfxRequest.dateFormatInfo, OfxRequest.dateStyles));
				}

				output.F();
				value.p(output, this.ofxDateFormat.W());
			}
			catch
			{
				throw new OfxException(676, "Cannot parse date.");
			}

			return 0;
		}

		/// <summary>
		/// Any IOException while creating or writing becomes error 306. The writer is closed in the
		/// finally even after a failed write, and a failure while closing is ignored.
		/// </summary>
		public void WriteDataFile(string path)
		{
			OfxFileWriter writer = null;

			try
			{
				try
				{
					writer = new OfxFileWriter(path, false);
					writer.sm(this.rV());
				}
				catch (IOException)
				{
					throw new OfxException(306, "Cannot create OFX data file.");
				}
			}
			finally
			{
				try
				{
					if (writer != null)
					{
						writer.sn();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// LastResponse is set only after parsing succeeds. Codes 207 and 201 map to 2002 and 2003,
		/// and every error is rethrown with the original passed into the new exception, unlike
		/// ParseResponseText.
		/// </summary>
		public void ParseResponseFile(string path)
		{
			try
			{
				this.ClearResponseState();
				this.Navigator.h(path);
				this.ParseResponse(this.Navigator.l());
				this.LastResponse.T(this.Navigator.l());
			}
			catch (OfxException error)
			{
				if (error.T() == 207)
				{
					throw new OfxException(error, 2002, "Invalid OFX response.");
				}

				if (error.T() == 201)
				{
					throw new OfxException(error, 2003, "OFX response contains unknown element tags.");
				}

				throw new OfxException(error);
			}
		}

		/// <summary>
		/// Builds a second copy of the request with includeCredentials false, so the log shows
		/// "******anon" for user id and password. Because BuildRequest runs again, the TRNUIDs for
		/// the image, pin-change and challenge requests and DTCLIENT are generated anew for this
		/// copy. The request log opens its writer with false as the second argument, while
		/// LogResponse passes true.
		/// </summary>
		private void LogRequest()
		{
			TextBuffer request = new TextBuffer();
			this.BuildRequest(request, false);
			TextWriter writer = null;

			try
			{
				try
				{
					writer = StreamWriterFactory.l(new OfxFileWriter(this.ofxLogPath.W(), false));
					writer.Write("================= BEGIN OFX REQUEST =================\r\n\r\n");
					writer.Write(request.W());
					writer.Write("\r\n\r\n================== END OFX REQUEST ==================\r\n\r\n");
				}
				catch (IOException)
				{
					throw new OfxException(306, "Cannot create OFX log file.");
				}
			}
			finally
			{
				try
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		private void LogResponse()
		{
			TextWriter writer = null;

			try
			{
				try
				{
					// SubmitRequest calls this from a finally block, so the response log is
					// written even when the exchange with the server throws.
					writer = StreamWriterFactory.l(new OfxFileWriter(this.ofxLogPath.W(), true));
					writer.Write("\r\n\r\n================ BEGIN OFX RESPONSE =================\r\n\r\n");
					writer.Write(this.GetResponseText());
					writer.Write("\r\n\r\n================= END OFX RESPONSE ==================");
				}
				catch (IOException)
				{
					throw new OfxException(304, "Cannot append to OFX log file.");
				}
			}
			finally
			{
				try
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Resets the sign-on fields and the pending challenge; requestEntries and challengeEntries
		/// are left as they are.
		/// </summary>
		public virtual void ClearSession()
		{
			this.ResetFields();
			this.PendingChallenge.ResetPhrase();
			this.CM(4);
		}

		/// <summary>
		/// Runs at the start of SubmitRequest, ParseResponseText and ParseResponseFile, so every
		/// path resets the navigator flags and the three response buffers in the same way.
		/// </summary>
		public virtual int ClearResponseState()
		{
			this.Navigator.sP();
			this.Navigator.x(true);
			this.Navigator.A(true);
			this.Navigator.l(true);
			this.ServerMessages.F();
			this.LastRequest.F();
			this.LastResponse.F();
			return 0;
		}

		/// <summary>
		/// Produces 8-4-4-4-12 hex groups (36 characters): 4 bytes, then three 2-byte values, then
		/// 2 and 4 bytes without a dash between them. The seed from NextSeed is cast to int,
		/// keeping its low 32 bits. Values from Next(32767) stay below 0x7FFF, so the second byte
		/// of each 2-byte group is at most 7f.
		/// </summary>
		public int WriteUuid(TextBuffer output)
		{
			output.F();
			Random random = new Random((int)OfxRequest.NextSeed());
			OfxRequest.AppendHex(output, random.Next(int.MaxValue), 4);
			output.h('-');
			OfxRequest.AppendHex(output, random.Next(32767), 2);
			output.h('-');
			OfxRequest.AppendHex(output, random.Next(32767), 2);
			output.h('-');
			OfxRequest.AppendHex(output, random.Next(32767), 2);
			output.h('-');
			OfxRequest.AppendHex(output, random.Next(32767), 2);
			OfxRequest.AppendHex(output, random.Next(int.MaxValue), 4);
			return 0;
		}

		/// <summary>
		/// Writes the low byte first, each byte as high nibble then low nibble: a value of 0x1234
		/// with byteCount 2 gives "3412". Bytes above byteCount are dropped.
		/// </summary>
		public static int AppendHex(TextBuffer output, int value, int byteCount)
		{
			for (int index = 0; index < byteCount; index++)
			{
				output.h(OfxRequest.hexDigits[(value >> 4) & 15]);
				output.h(OfxRequest.hexDigits[value & 15]);
				value >>= 8;
			}

			return 0;
		}

		/// <summary>
		/// Checks user id, password, app id, app version and FI org in that order and throws 2000
		/// naming the first one for which x returns 0. Asking for images under a version-1 string
		/// then throws 202. SubmitRequest runs this after the request text has been handed off and
		/// logged, but before the server URL is passed on.
		/// </summary>
		private void ValidateRequest()
		{
			if (((ParserBase)this).x(this.GetUserId()) == 0)
			{
				throw new OfxException(2000, "Missing required field: OFX User Id is missing in the request.");
			}

			if (((ParserBase)this).x(this.GetPassword()) == 0)
			{
				throw new OfxException(2000, "Missing required field: OFX Password is missing in the request.");
			}

			if (((ParserBase)this).x(this.GetAppId()) == 0)
			{
				throw new OfxException(2000, "Missing required field: OFX Application Id is missing in the request.");
			}

			if (((ParserBase)this).x(this.GetAppVersion()) == 0)
			{
				throw new OfxException(2000, "Missing required field: OFX Application Version is missing in the request.");
			}

			if (((ParserBase)this).x(this.GetFiOrgName()) == 0)
			{
				throw new OfxException(2000, "Missing required field: FI Organization Name is missing in the request.");
			}

			if (this.IsIncludeImages() && this.OfxVersion.Q("1"))
			{
				throw new OfxException(202, "Transaction Images are not available for OFX Version(s) 1.x.");
			}
		}

		/// <summary>
		/// Leaf tags are closed only under version "2", matching the unclosed leaf style of the
		/// version-1 templates.
		/// </summary>
		public void WriteChallengeAnswers(TextBuffer output)
		{
			for (int index = 0; index < this.challengeEntries.d(); index++)
			{
				MfaPhrase phrase = (MfaPhrase)this.challengeEntries.Q(index);
				output.p("<MFACHALLENGEANSWER>\r\n");
				output.p("<MFAPHRASEID>");
				output.p(phrase.GetPhraseId());

				if (this.OfxVersion.Q("2"))
				{
					output.p("</MFAPHRASEID>");
				}

				output.p("\r\n");
				output.p("<MFAPHRASEA>");
				output.p(phrase.GetPhraseText());

				if (this.OfxVersion.Q("2"))
				{
					output.p("</MFAPHRASEA>");
				}

				output.p("\r\n");
				output.p("</MFACHALLENGEANSWER>\r\n");
			}
		}

		/// <summary>
		/// With includeCredentials false, user id and password become "******anon", and the
		/// pin-change values reuse those masked entries. Signon marker map: 0 user, 1 password, 2
		/// org, 3 FID line, 4 app id, 5 app version, 6 DTCLIENT, 7 cookie (before APPID), 8
		/// CLIENTUID, 9 and 10 credentials, 11 AUTHTOKEN, 12 ACCESSKEY, 13 answers, 14 pin change
		/// and 15 challenge (after SONRQ).
		/// </summary>
		public void BuildRequest(TextBuffer output, bool includeCredentials)
		{
			if (this.OfxVersion.Q("1"))
			{
				this.headerTemplate.I("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:~0~\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:~1~\r\nNEWFILEUID:~2~\r\n\r\n");
				this.signonTemplate.I("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~\r\n<USERID>~0~\r\n<USERPASS>~1~\r\n<LANGUAGE>ENG\r\n<FI>\r\n<ORG>~2~\r\n~3~</FI>\r\n~7~<APPID>~4~\r\n<APPVER>~5~\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
				this.challengeTemplate.I("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
			}
			else if (this.OfxVersion.Q("2"))
			{
				this.headerTemplate.I("<?OFX OFXHEADER=\"200\" VERSION=\"~0~\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"?>\r\n");
				this.signonTemplate.I("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~</DTCLIENT>\r\n<USERID>~0~</USERID>\r\n<USERPASS>~1~</USERPASS>\r\n<LANGUAGE>ENG</LANGUAGE>\r\n<FI>\r\n<ORG>~2~</ORG>\r\n~3~</FI>\r\n~7~<APPID>~4~</APPID>\r\n<APPVER>~5~</APPVER>\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
				this.challengeTemplate.I("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~</DTCLIENT>\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");

				if (this.a(this.OfxVersion.W(), "211") == 0)
				{
					this.imageTemplate.I("<IMAGEMSGSRQV1>\r\n<IMAGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<IMAGERQ>\r\n<IMAGEREF>~1~</IMAGEREF>\r\n</IMAGERQ>\r\n</IMAGETRNRQ>\r\n</IMAGEMSGSRQV1>\r\n");
				}
			}

			// Each array is sized to its template's markers: header 3, signon 16, pin change 3,
			// challenge 2 and image 2.
			string[] headerValues = new string[3];
			string[] signonValues = new string[16];
			string[] pinChangeValues = new string[3];
			string[] challengeValues = new string[2];
			string[] imageValues = new string[2];
			headerValues[0] = this.GetOfxVersion();
			headerValues[1] = this.oldFileUid.W();
			headerValues[2] = this.newFileUid.W();

			if (includeCredentials)
			{
				signonValues[0] = this.GetUserId();
				signonValues[1] = this.GetPassword();
			}
			else
			{
				signonValues[0] = "******anon";
				signonValues[1] = "******anon";
			}

			signonValues[2] = this.GetFiOrgName();
			TextBuffer fidTag = new TextBuffer();

			// Each optional sign-on line is built only when its source is set. An fiId of "1234"
			// under version "102" gives "<FID>1234" plus CRLF, and version "2" adds the closing
			// tag.
			if (this.fiId.r() > 0)
			{
				fidTag.T("<FID>");
				fidTag.p(this.fiId.W());

				if (this.OfxVersion.Q("2"))
				{
					fidTag.p("</FID>");
				}

				fidTag.p("\r\n");
			}

			signonValues[3] = fidTag.W();
			signonValues[4] = this.GetAppId();
			signonValues[5] = this.GetAppVersion();
			TextBuffer clientUidTag = new TextBuffer();

			if (this.clientUid.r() > 0)
			{
				clientUidTag.T("<CLIENTUID>");
				clientUidTag.p(this.clientUid.W());

				if (this.OfxVersion.Q("2"))
				{
					clientUidTag.p("</CLIENTUID>");
				}

				clientUidTag.p("\r\n");
			}

			signonValues[8] = clientUidTag.W();
			TextBuffer userCred1Tag = new TextBuffer();

			if (this.userCred1.r() > 0)
			{
				userCred1Tag.T("<USERCRED1>");
				userCred1Tag.p(this.userCred1.W());

				if (this.OfxVersion.Q("2"))
				{
					userCred1Tag.p("</USERCRED1>");
				}

				userCred1Tag.p("\r\n");
			}

			signonValues[9] = userCred1Tag.W();
			TextBuffer userCred2Tag = new TextBuffer();

			if (this.userCred2.r() > 0)
			{
				userCred2Tag.T("<USERCRED2>");
				userCred2Tag.p(this.userCred2.W());

				if (this.OfxVersion.Q("2"))
				{
					userCred2Tag.p("</USERCRED2>");
				}

				userCred2Tag.p("\r\n");
			}

			signonValues[10] = userCred2Tag.W();
			TextBuffer authTokenTag = new TextBuffer();

			if (this.authToken.r() > 0)
			{
				authTokenTag.T("<AUTHTOKEN>");
				authTokenTag.p(this.authToken.W());

				if (this.OfxVersion.Q("2"))
				{
					authTokenTag.p("</AUTHTOKEN>");
				}

				authTokenTag.p("\r\n");
			}

			signonValues[11] = authTokenTag.W();
			TextBuffer accessKeyTag = new TextBuffer();

			if (this.accessKey.r() > 0)
			{
				accessKeyTag.T("<ACCESSKEY>");
				accessKeyTag.p(this.accessKey.W());

				if (this.OfxVersion.Q("2"))
				{
					accessKeyTag.p("</ACCESSKEY>");
				}

				accessKeyTag.p("\r\n");
			}

			signonValues[12] = accessKeyTag.W();
			TextBuffer answers = new TextBuffer();

			if (this.SendChallengeAnswers && this.challengeEntries.d() > 0)
			{
				this.WriteChallengeAnswers(answers);
			}

			signonValues[13] = answers.W();
			TextBuffer clientDate = new TextBuffer();
			// DTCLIENT is computed once and reused by the challenge request, so both carry the
			// same client time.
			OfxDateValue.Q(clientDate, this.ofxDateFormat.W());
			signonValues[6] = clientDate.W();
			TextBuffer cookieTag = new TextBuffer();

			if (this.sessionCookie.r() > 0)
			{
				cookieTag.T("<SESSCOOKIE>");
				cookieTag.p(this.sessionCookie.W());

				if (this.OfxVersion.Q("2"))
				{
					cookieTag.p("</SESSCOOKIE>");
				}

				cookieTag.p("\r\n");
			}

			signonValues[7] = cookieTag.W();
			TextBuffer imageRequest = new TextBuffer();

			if (this.ImageReference.r() > 0)
			{
				this.WriteUuid(this.RandomUuid);
				imageValues[0] = this.RandomUuid.W();
				imageValues[1] = this.ImageReference.W();
				this.imageTemplate.W(imageRequest, imageValues, 2, true);
			}

			TextBuffer pinChange = new TextBuffer();

			if (this.newPassword.r() > 0)
			{
				this.WriteUuid(this.RandomUuid);
				pinChangeValues[0] = this.RandomUuid.W();
				pinChangeValues[1] = signonValues[0];

				if (includeCredentials)
				{
					pinChangeValues[2] = this.GetNewPassword();
				}
				else
				{
					pinChangeValues[2] = signonValues[1];
				}

				this.pinChangeTemplate.W(pinChange, pinChangeValues, 3, true);
			}

			signonValues[14] = pinChange.W();
			TextBuffer challengeRequest = new TextBuffer();

			if (this.MfaChallengeRequired)
			{
				this.WriteUuid(this.RandomUuid);
				challengeValues[0] = this.RandomUuid.W();
				challengeValues[1] = clientDate.W();
				this.challengeTemplate.W(challengeRequest, challengeValues, 2, false);
			}

			signonValues[15] = challengeRequest.W();
			this.headerTemplate.W(output, headerValues, 3, true);
			output.p("<OFX>\r\n");
			this.signonTemplate.W(output, signonValues, 16, false);

			// The body after the sign-on is the image request when an image reference is set;
			// otherwise it is the message sets, but only while no challenge is pending. A pending
			// challenge without an image therefore sends a sign-on alone.
			if (this.ImageReference.r() > 0)
			{
				output.p(imageRequest.W());
			}
			else if (!this.MfaChallengeRequired)
			{
				this.WriteTransactions(output, true);
			}

			output.p("</OFX>");
		}

		/// <summary>
		/// For each of the nine slots, entries are first scanned for a tag matching
		/// transactionTags[type]; only then is the wrapper built from messageSetTags[type] written.
		/// Because BANK sits at indexes 1, 2 and 6, STMT, INTRA and INTER entries each get a
		/// separate BANK wrapper.
		/// </summary>
		public virtual void WriteTransactions(TextBuffer output, bool required)
		{
			for (int type = 0; type < 9; type++)
			{
				bool found = false;

				for (int index = 0; index < this.requestEntries.d(); index++)
				{
					RequestEntry entry = (RequestEntry)this.requestEntries.Q(index);

					if (this.a(entry.S(), OfxRequest.transactionTags[type]) == 0)
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					continue;
				}

				output.p("<");
				output.p(OfxRequest.messageSetTags[type]);
				output.p("");
				output.p(">\r\n");

				for (int index = 0; index < this.requestEntries.d(); index++)
				{
					RequestEntry entry = (RequestEntry)this.requestEntries.Q(index);

					// This TRNUID check runs on every entry once any slot matches, so an entry
					// without an id throws 2000 even when it belongs to another slot.
					if (((ParserBase)this).x(entry.e()) == 0)
					{
						throw new OfxException(2000, "Missing required field: OFXRequest must contain a valid transaction id (TRNUID).");
					}

					if (this.a(entry.S(), OfxRequest.transactionTags[type]) == 0)
					{
						output.p(entry.h());
					}
				}

				output.p("</");
				output.p(OfxRequest.messageSetTags[type]);
				output.p("");
				output.p(">\r\n");
			}
		}

		/// <summary>
		/// LastResponse is set only after parsing succeeds. Codes 207 and 201 map to 2002 and 2003
		/// without carrying the original error, and any other OfxException is rethrown.
		/// </summary>
		public void ParseResponseText(string text)
		{
			try
			{
				this.ClearResponseState();
				this.ParseResponse(text);
				this.LastResponse.T(text);
			}
			catch (OfxException error)
			{
				int code = error.T();

				if (code == 207)
				{
					throw new OfxException(2002, "Invalid OFX response.");
				}

				if (code == 201)
				{
					throw new OfxException(2003, "OFX response contains unknown element tags.");
				}

				throw error;
			}
		}

		/// <summary>
		/// Order: reset response state, build the request with real credentials, hand the body off,
		/// record LastRequest, log it, validate, pass the server URL on (logging the response in
		/// the finally), then parse. Every failed parse throws, so a normal return value is always
		/// 0.
		/// </summary>
		public int SubmitRequest()
		{
			TextBuffer request = new TextBuffer();
			this.Cs("application/x-ofx");
			this.ClearResponseState();
			this.BuildRequest(request, true);

			if (this.debugTrace)
			{
				this.LogTraffic("REQUEST", 0, this.MaskSecrets(request.W()));
			}

			this.Navigator.sP();
			this.Navigator.x(true);
			this.Navigator.A(true);
			this.Navigator.l(true);

			if (this.debugTrace)
			{
				this.LogTraffic("REQUEST", 0, this.MaskSecrets(request.W()));
			}

			this.SendRequestBody(request);
			this.LastRequest.T(request.W());

			if (this.ofxLogPath.r() > 0)
			{
				this.LogRequest();
			}

			this.ValidateRequest();

			try
			{
				this.sE(this.GetServerUrl());
			}
			finally
			{
				if (this.ofxLogPath.r() > 0)
				{
					this.LogResponse();
				}
			}

			string response = this.GetResponseText();

			if (this.debugTrace)
			{
				this.LogTraffic("RESPONSE", 0, response);
			}

			int status = 0;

			try
			{
				this.ParseResponse(response);
				this.LastResponse.T(response);
				((OfxTransport)this).CH(false);
			}
			catch (OfxException error)
			{
				status = error.T();

				if (status == 207)
				{
					throw new OfxException(2002, "Invalid OFX response.");
				}

				if (status == 201)
				{
					throw new OfxException(2003, "OFX response contains unknown element tags.");
				}

				throw error;
			}

			return status;
		}

		/// <summary>
		/// string.Replace masks every occurrence of the password and the new password, even inside
		/// other values: a password "abc" also masks "abc" inside an org name.
		/// </summary>
		private string MaskSecrets(string text)
		{
			string masked = text;

			if (this.password.r() > 0)
			{
				masked = masked.Replace(this.password.W(), "******anon");
			}

			if (this.newPassword.r() > 0)
			{
				masked = masked.Replace(this.newPassword.W(), "******anon");
			}

			return masked;
		}

		/// <summary>
		/// Walks children by 1-based bracket indexes "[1]", "[2]" and so on, first over message
		/// sets and then over their items. For each item whose name matches the slot's transaction
		/// tag, INTRA or INTER, it reads the TRNUID and stores the element text and id in the
		/// matching request entry.
		/// </summary>
		public virtual int ParseAccountEntries()
		{
			TextBuffer securities = new TextBuffer();
			TextBuffer combined = new TextBuffer();

			if (this.Navigator.e(""))
			{
				this.Navigator.bb("");
				securities.T(this.Navigator.l());
				this.Navigator.bb("..");
			}

			TextBuffer transactionId = new TextBuffer();
			TextBuffer path = new TextBuffer();

			for (int messageSet = 1; messageSet <= this.Navigator.Un(); messageSet++)
			{
				path.T("[");
				path.W(messageSet);
				path.p("]");
				this.Navigator.bb(path.W());
				path.T(this.Navigator.F());

				for (int type = 0; type < 9; type++)
				{
					if (!path.Q(OfxRequest.messageSetTags[type]))
					{
						continue;
					}

					for (int item = 1; item <= this.Navigator.Un(); item++)
					{
						path.T("[");
						path.W(item);
						path.p("]");
						this.Navigator.bb(path.W());
						path.T(this.Navigator.F());

						if (!path.Q(OfxRequest.transactionTags[type]) && !path.Q("INTRA") && !path.Q("INTER"))
						{
							continue;
						}

						this.Navigator.bb("TRNUID");
						transactionId.T(this.Navigator.Ua());
						this.Navigator.bb("..");
						bool found = false;
						RequestEntry entry = null;

						// A linear search by TRNUID in which the first match wins, so when two
						// entries share an id only the first is updated. A response item with no
						// matching request is still kept by appending a new entry.
						for (int index = 0; index < this.requestEntries.d() && !found; index++)
						{
							entry = (RequestEntry)this.requestEntries.Q(index);
							found = this.a(transactionId.W(), entry.e()) == 0;
						}

						if (!found)
						{
							this.requestEntries.Add(new RequestEntry());
							entry = (RequestEntry)this.requestEntries.v();
						}

						entry.h(this.Navigator.l());
						entry.e(transactionId.W());
						this.Navigator.bb("..");

						if (path.Q(""))
						{
							combined.T("<INVSECLIST>");
							combined.p(entry.N());
							combined.p(securities.W());
							combined.p("</INVSECLIST>");
							entry.h(combined.W());
							entry.Q(securities.W());
						}
					}
				}

				this.Navigator.bb("../");
			}

			return 0;
		}

		/// <summary>
		/// Loading the text replaces whatever the navigator held before. The ORG, FID, SESSCOOKIE
		/// and ACCESSKEY values read here overwrite the same buffers that BuildRequest sends, so
		/// the next request echoes what the server returned; a missing element overwrites a
		/// configured value.
		/// </summary>
		public int ParseResponse(string text)
		{
			this.Navigator.sP();
			this.Navigator.x(true);
			this.Navigator.A(true);
			this.Navigator.l(true);
			this.Navigator.C();
			this.Navigator.k(text);
			this.Navigator.bb("/");

			if (this.Navigator.e(""))
			{
				// Reads the sign-on status with returnToStart true, so the navigator comes back to
				// the point it left. An error severity throws here, before any other field is
				// read.
				this.ReadStatus("", true);
				this.ReadElement(this.fiOrgName, this.Navigator, "SIGNONMSGSRSV1/SONRS/FI/ORG", false);
				this.ReadElement(this.fiId, this.Navigator, "../FID", false);

				if (this.fiOrgName.r() > 0 || this.fiId.r() > 0)
				{
					this.Navigator.bb("/OFX");
				}

				if (this.Navigator.e(""))
				{
					this.ReadElement(this.sessionCookie, this.Navigator, "SIGNONMSGSRSV1/SONRS/SESSCOOKIE", false);
					this.Navigator.bb("/OFX");
				}

				this.ReadElement(this.accessKey, this.Navigator, "SIGNONMSGSRSV1/SONRS/ACCESSKEY", false);

				if (this.accessKey.r() > 0)
				{
					this.Navigator.bb("/OFX");
				}
			}

			if (this.Navigator.e(""))
			{
				this.MfaChallengeRequired = true;
				this.Navigator.bb("");
				this.ReadStatus("", true);
				this.Navigator.bb("");
				TextBuffer index = new TextBuffer();

				while (true)
				{
					index.T("[");
					// The index starts after the phrases already stored: with 2 entries it first
					// looks for "[3]". The loop stops at the first index that is missing.
					index.W(this.challengeEntries.d() + 1);
					index.p("]");

					if (!this.Navigator.e(index.W()))
					{
						break;
					}

					this.challengeEntries.Add(new MfaPhrase());
					MfaPhrase phrase = (MfaPhrase)this.challengeEntries.v();
					this.Navigator.bb(index.W());
					phrase.ReadPhrase(this.Navigator);
					this.Navigator.bb("..");
				}
			}

			// The flag is only set here, never cleared, so a challenge seen once keeps later
			// parses from reading account entries until ResetFields runs.
			if (this.MfaChallengeRequired)
			{
				return 0;
			}

			return this.ParseAccountEntries();
		}

		public void SendRequestBody(TextBuffer request)
		{
			this.Ck(request.Y());
		}

		public int ReadStatusBlock(string path)
		{
			return this.ReadStatus(path, false);
		}

		/// <summary>
		/// Remembers the navigator position before moving to path. With returnToStart false, the
		/// remembered position is taken after the move, so the navigator finishes at path instead
		/// of its starting point.
		/// </summary>
		public int ReadStatus(string path, bool returnToStart)
		{
			TextBuffer origin = new TextBuffer();
			origin.T(this.Navigator.Uc());

			if (((ParserBase)this).x(path) > 0)
			{
				this.Navigator.bb(path);
			}

			if (!returnToStart)
			{
				origin.T(this.Navigator.Uc());
			}

			int code = 0;
			string message = "";
			TextBuffer severity = new TextBuffer();
			TextBuffer text = new TextBuffer();

			if (this.Navigator.e("STATUS/CODE"))
			{
				this.Navigator.bb("STATUS/CODE");
				code = this.W(this.Navigator.Ua());
			}

			if (this.Navigator.e("../SEVERITY"))
			{
				this.Navigator.bb("../SEVERITY");
				severity.p(this.Navigator.Ua());
			}

			if (this.Navigator.e("../MESSAGE"))
			{
				this.Navigator.bb("../MESSAGE");
				message = this.Navigator.Ua();
			}
			else
			{
				// When the response has no MESSAGE, the text comes from the built-in table, so
				// code 2000 gives "General error".
				message = OfxRequest.GetStatusMessage(code);
			}

			// The MFA flag is set before the severity check, so it stays set even when this status
			// then throws.
			if (code == 3000)
			{
				this.MfaChallengeRequired = true;
			}

			// Code 0 produces nothing. A nonzero code with INFO or WARN goes to the listener and
			// to ServerMessages; any other severity, including a missing one, throws 2001. For
			// example, code 2000 with ERROR and no message throws "OFX server error (2000):
			// General error".
			if (code != 0)
			{
				if (this.a(severity.W(), "INFO") == 0 || this.a(severity.W(), "WARN") == 0)
				{
					text.p(severity.W());
					text.p(": ");
					text.p(message);
					this.NotifyMessage(code, text.W());
					this.ServerMessages.z(text);
				}
				else
				{
					text.p("OFX server error (");
					text.W(code);
					text.p("): ");
					text.p(message);
					throw new OfxException(2001, text.W());
				}
			}

			this.Navigator.bb(origin.W());
			return 0;
		}

		/// <summary>
		/// When the element is found, the reader is left at it, which is why ParseResponse moves
		/// back to "/OFX" after reads. When it is missing, required true throws 2000 and required
		/// false overwrites the target with empty text.
		/// </summary>
		public void ReadElement(TextBuffer target, OfxReader reader, string path, bool required)
		{
			if (reader.e(path))
			{
				reader.bb(path);
				target.T(reader.Ua());
			}
			else
			{
				if (required)
				{
					throw new OfxException(2000, "Expected element missing from server response.");
				}

				target.T("");
			}
		}

		/// <summary>
		/// Fallback text for status codes when the response has no MESSAGE; any code not listed,
		/// such as 2013, gives "Unknown server error.".
		/// </summary>
		private static string GetStatusMessage(int code)
		{
			switch (code)
			{
				case 1:
					return "Client is up-to-date .";
				case 2000:
					return "General error";
				case 2001:
					return "Invalid account";
				case 2002:
					return "General account error";
				case 2003:
					return "Account not found";
				case 2004:
					return "Account closed";
				case 2005:
					return "Account not authorized";
				case 2006:
					return "Source account not found";
				case 2007:
					return "Source account closed";
				case 2008:
					return "Source account not authorized";
				case 2009:
					return "Destination account not found";
				case 2010:
					return "Destination account closed";
				case 2011:
					return "Destination account not authorized";
				case 2012:
					return "Invalid amount";
				case 2014:
					return "Date too soon";
				case 2015:
					return "Date too far in future";
				case 2016:
					return "Already committed";
				case 2017:
					return "Already canceled";
				case 2018:
					return "Unknown server ID";
				case 2019:
					return "Duplicate request";
				case 2020:
					return "Invalid date";
				case 2021:
					return "Unsupported version";
				case 2022:
					return "Invalid TAN";
				case 2023:
					return "Unknown FITID. BILLID not found in the billing message sets.";
				case 2025:
					return "Branch ID missing. This is required for this country system.";
				case 2026:
					return "Bank name does not match Bank ID.";
				case 2027:
					return "Invalid date range.";
				case 2028:
					return "Requested element unknown (WARNING). One or more elements of the request were not recognized by the server or the server (as noted in the FI Profile) does not support the elements. The server executed the element transactions it understood and supported.";
				case 3000:
					return "MFA Challenge authentication required. User credentials are correct, but further authentication is required by your FI. Please call RequestChallengeQuestions method in FIProfile component.";
				case 3001:
					return "MFA Challenge answers contain invalid information.";
				case 6500:
					return "<REJECTIFMISSING>Y invalid without <TOKEN>.";
				case 6501:
					return "Embedded transactions in request failed to process: Out of date (WARNING). <REJECTIFMISSING>Y and embedded transactions appeared in the request sync wrapper and the provided <TOKEN> was out of date.";
				case 6502:
					return "Unable to process embedded transaction due to out-of-date Token.";
				case 10000:
					return "Stop check in process (INFO).";
				case 10500:
					return "Too many checks to process";
				case 10501:
					return "Invalid payee";
				case 10502:
					return "Invalid payee address";
				case 10503:
					return "Invalid payee account number";
				case 10504:
					return "Insufficient funds";
				case 10505:
					return "Cannot modify element";
				case 10506:
					return "Cannot modify source account";
				case 10507:
					return "Cannot modify destination account";
				case 10508:
					return "Invalid frequency";
				case 10509:
					return "Model already canceled";
				case 10510:
					return "Invalid payee ID";
				case 10511:
					return "Invalid payee city";
				case 10512:
					return "Invalid payee state";
				case 10513:
					return "Invalid payee postal code";
				case 10514:
					return "Bank payment already processed";
				case 10515:
					return "Payee not modifiable by client";
				case 10516:
					return "Wire beneficiary invalid";
				case 10517:
					return "Invalid payee name";
				case 10518:
					return "Unknown model ID";
				case 10519:
					return "Invalid payee list ID";
				case 10600:
					return "Table type not found. The specified table type is not recognized or does not exist.";
				case 12250:
					return "Investment transaction download not supported";
				case 12251:
					return "Investment position download not supported";
				case 12252:
					return "Investment positions for specified date not available";
				case 12253:
					return "Investment open order download not supported";
				case 12254:
					return "Investment balances download not supported";
				case 12255:
					return "401(k) not available for this account.";
				case 12500:
					return "One or more securities not found";
				case 13000:
					return "User ID & password will be sent out-of-band (INFO)";
				case 13500:
					return "Unable to enroll user";
				case 13501:
					return "User already enrolled";
				case 13502:
					return "Invalid service";
				case 13503:
					return "Cannot change user information";
				case 13504:
					return "FI information is missing or invalid in <SONRQ>.";
				case 14500:
					return "1099 forms not available for the tax year requested.";
				case 14501:
					return "1099 forms not available for user ID.";
				case 14600:
					return "W2 forms not available for the tax year requested.";
				case 14601:
					return "W2 forms not available for user ID.";
				case 14700:
					return "1098 forms not available for the tax year requested.";
				case 14701:
					return "1098 forms not available for user ID.";
				case 15000:
					return "Must change user password";
				case 15500:
					return "Signon (user ID or password) invalid";
				case 15501:
					return "Customer account already in use";
				case 15502:
					return "USERPASS lockout";
				case 15503:
					return "Could not change password";
				case 15504:
					return "Could not provide random data";
				case 15505:
					return "Server does not support the country specified in the <COUNTRY> field of the <SONRQ> aggregate.";
				case 15506:
					return "Empty signon transaction not supported.";
				case 15507:
					return "Signon invalid without supporting pin change request.";
				case 15508:
					return "Transaction not authorized.";
				case 15509:
					return "Multiple accounts not supported . 1-Way server does not support returning multiple accounts in response.";
				case 15510:
					return "CLIENTUID error.";
				case 15511:
					return "User should contact financial institution.";
				case 15512:
					return "OFX server requires AUTHTOKEN in signon during the next session.";
				case 15513:
					return "AUTHTOKEN invalid.";
				case 16500:
					return "HTML not allowed";
				case 16501:
					return "Unknown mail To:";
				case 16502:
					return "Invalid URL";
				case 16503:
					return "Unable to get URL";
				case 16510:
					return "Image not available yet. Try again later.";
				case 16511:
					return "Image expired and is no longer available.";
				case 16512:
					return "Image Reference Identifier not found.";
				case 16513:
					return "Image server not available. Try again later.";
				default:
					return "Unknown server error.";
			}
		}

		public string GetResponseText()
		{
			return ((ParserBase)this).Q.v(this.rV());
		}

		/// <summary>
		/// The extra argument is not passed on, and without a listener the notice is dropped.
		/// </summary>
		public override void NotifyStatus(string direction, int level, string message, string extra)
		{
			if (this.listener != null)
			{
				this.listener.d(direction, level, message);
			}
		}

		/// <summary>
		/// Called by ReadStatus for INFO and WARN statuses; without a listener nothing happens.
		/// </summary>
		public virtual void NotifyMessage(int code, string message)
		{
			if (this.listener != null)
			{
				this.listener.d(code, message);
			}
		}

		public void LogTraffic(string direction, int level, string message)
		{
			this.NotifyStatus(direction, level, message, "");
		}

		/// <summary>
		/// Runs once before any instance. Seeding the counter from the clock makes UUID seeds
		/// differ between runs. The culture's date format is captured here, so a later culture
		/// change does not affect ParseDate.
		/// </summary>
		static OfxRequest()
		{
			OfxRequest.transactionTags = new string[] { "ACCTINFO", "STMT", "INTRA", "CCSTMT", "LOANSTMT", "INVSTMT", "INTER", "BILLPAY", "PROF" };
			OfxRequest.messageSetTags = new string[] { "SIGNUP", "BANK", "BANK", "CREDITCARD", "LOAN", "INVSTMT", "BANK", "BILLPAY", "PROF" };
			OfxRequest.statementKinds = new string[] { "TRANSACTIONS", "CLOSING" };
			OfxRequest.dateFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
			OfxRequest.dateStyles = DateTimeStyles.AllowWhiteSpaces;
			OfxRequest.counterLock = new object();
			OfxRequest.requestCounter = OfxRequest.ReadTicks();
			OfxRequest.hexDigits = "0123456789abcdef".ToCharArray();
		}
	}
}
