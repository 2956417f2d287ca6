/*
 * Builds OFX request documents for a financial institution session, sends them, and parses the
 * replies back into session state. Connection settings, credentials and options live in TextBuffer
 * fields, set either through setters or through GetSetting keys. BuildRequest fills the header,
 * signon, MFA, password-change and image templates from those fields and appends statement blocks
 * taken from the statements list. SendRequest chains ClearState, BuildRequest, optional tracing
 * and logging, ValidateRequest, the post and ParseResponse. ParseResponse checks status codes,
 * captures signon values and MFA phrases, and ties transaction replies back to statements by
 * TRNUID. Helper methods convert amounts and dates between OFX text and user-chosen formats.
 */
using System;
using System.Globalization;
using System.IO;

namespace OfxRequests
{
    /// <summary>
    /// Passes owner and context to RecordEntry and overrides its GetSetting and LogEvent, so
    /// string-keyed configuration and event logging pass through this class before reaching the
    /// base.
    /// </summary>
    internal class OfxSession : RecordEntry
    {
        /// <summary>
        /// Shared by every parse and lookup in this class. ParseResponse, ParseStatements and
        /// CheckStatusCode address it with path strings, several of them relative ("..",
        /// "../SEVERITY"), so any use between those calls changes where later lookups start. It is
        /// cast to OfxReader for ReadElement, so the object built in the constructor must allow
        /// that cast or an InvalidCastException follows.
        /// </summary>
        public OfxSgmlWriter Navigator;
        /// <summary>
        /// Parallel to MessageSetGroups by index: entry i names a message set, and
        /// MessageSetGroups[i] is the wrapper it is written under. WriteStatements and
        /// ParseStatements both loop over a fixed 9 entries, so both arrays must keep exactly nine
        /// items in matching order.
        /// </summary>
        private static string[] MessageSetNames = { "ACCTINFO", "STMT", "INTRA", "CCSTMT", "LOANSTMT", "INVSTMT", "INTER", "BILLPAY", "PROF" };
        /// <summary>
        /// "BANK" appears at indexes 1, 2 and 6 (STMT, INTRA, INTER), so those three sets share one
        /// group name. WriteStatements still writes a separate wrapper for each of them that has
        /// statements.
        /// </summary>
        private static string[] MessageSetGroups = { "SIGNUP", "BANK", "BANK", "CREDITCARD", "LOAN", "INVSTMT", "BANK", "BILLPAY", "PROF" };
        private static string[] StatementParts = { "TRANSACTIONS", "CLOSING" };
        /// <summary>
        /// Captured once, when the type initializes, from the culture of whichever thread triggers
        /// that. Later culture changes are therefore not seen by ReadDate's ParseExact call.
        /// </summary>
        private static DateTimeFormatInfo DateFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
        private static DateTimeStyles DateStyles = DateTimeStyles.AllowWhiteSpaces;
        public bool IncludeImages;
        public bool Overwrite;
        public bool MfaRequired;
        public bool HasMfaAnswers;
        // The statement type of this request
        private int statementType;
        /// <summary>
        /// Guards every increment of Counter in NextCounter, so concurrent sessions on any thread
        /// each get a distinct value.
        /// </summary>
        private static object counterLock = new object(); // For protecting the counter
        /// <summary>
        /// Static and public: one counter shared by all sessions, seeded from GetTicks at type
        /// initialization and advanced by NextCounter to seed request-id generation. Code that
        /// writes it directly bypasses counterLock.
        /// </summary>
        public static long Counter = GetTicks();
        private bool debugTrace;
        /// <summary>
        /// Lowercase digits, so ids built through AppendHex contain only 0-9 and a-f.
        /// </summary>
        private static char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
        /// <summary>
        /// Holds a template with numbered ~n~ markers. Initialize and BuildRequest load these
        /// writers with text chosen by the OFX version, and BuildRequest fills them from value
        /// arrays whose indexes match the markers.
        /// </summary>
        private OfxWriter headerWriter = new OfxWriter();
        private OfxWriter signonWriter = new OfxWriter();
        private OfxWriter passwordChangeWriter = new OfxWriter();
        private OfxWriter mfaChallengeWriter = new OfxWriter();
        private OfxWriter imageWriter = new OfxWriter();
        /// <summary>
        /// Public, so it can be changed directly. BuildRequest reselects the templates from it on
        /// every call, so a change made after construction still shapes the next request.
        /// </summary>
        public TextBuffer OfxVersion = new TextBuffer();
        private TextBuffer ofxDateFormat = new TextBuffer();
        public TextBuffer DateFormat = new TextBuffer();
        private TextBuffer currencyFormat = new TextBuffer();
        private TextBuffer serverUrl = new TextBuffer();
        private TextBuffer userId = new TextBuffer();
        private TextBuffer userPassword = new TextBuffer();
        private TextBuffer fiOrganization = new TextBuffer();
        private TextBuffer fiId = new TextBuffer();
        private TextBuffer appId = new TextBuffer();
        private TextBuffer appVersion = new TextBuffer();
        private TextBuffer extraHeaderValue = new TextBuffer();
        private TextBuffer ofxLogPath = new TextBuffer();
        private TextBuffer oldFileUid = new TextBuffer();
        private TextBuffer newFileUid = new TextBuffer();
        private TextBuffer sessionCookie = new TextBuffer();
        private TextBuffer clientUId = new TextBuffer();
        private TextBuffer userCred1 = new TextBuffer();
        private TextBuffer userCred2 = new TextBuffer();
        private TextBuffer accessKey = new TextBuffer();
        private TextBuffer authToken = new TextBuffer();
        private TextBuffer newPassword = new TextBuffer();
        /// <summary>
        /// Receives the value looked up for the "GetResponseVar" setting and is overwritten on each
        /// such lookup.
        /// </summary>
        private TextBuffer responseVar = new TextBuffer();
        /// <summary>
        /// Overwritten by each AppendRequestId call in BuildRequest. After a build it holds the id
        /// of the last of the image, password-change or MFA transactions that was generated.
        /// </summary>
        public TextBuffer RequestId = new TextBuffer();
        public TextBuffer LastRequest = new TextBuffer();
        public TextBuffer LastResponse = new TextBuffer();
        public TextBuffer ServerMessage = new TextBuffer();
        public TextBuffer ImageReference = new TextBuffer();
        public TextBuffer ProfileRequest = new TextBuffer();
        internal ProfileMessageSet StatementRequest22 = new ProfileMessageSet();
        internal MfaPhrase MfaAnswer = new MfaPhrase();
        private IOfxListener listener = null;
        /// <summary>
        /// Holds statement requests and their parsed replies. ParseStatements matches reply
        /// transactions to entries by comparing GetIntra with TRNUID, and adds an entry when no
        /// match exists. WriteStatements emits the entries grouped by message set.
        /// </summary>
        private EntryList statements = new EntryList();
        /// <summary>
        /// Filled with MFA phrases by ParseResponse from a challenge reply. WriteMfaAnswers writes
        /// these entries as answers when HasMfaAnswers is set.
        /// </summary>
        public EntryList MfaAnswers = new EntryList();
        internal TextBuffer PendingText = new TextBuffer();

        /// <summary>
        /// The Navigator is built with a null owner and the same context. An OfxException2 from
        /// Initialize is passed to N rather than thrown, so construction still completes.
        /// </summary>
        public OfxSession(object owner, object context) : base(owner, context)
        {
            this.Navigator = new OfxSgmlWriter(null, context);
            // The owner doubles as the event listener only when it implements IOfxListener;
            // otherwise LogEvent and OnStatusMessage do nothing.
            if (owner is IOfxListener)
            {
                this.listener = (IOfxListener)owner;
            }
            // Sets the default pattern that BuildRequest hands to OfxDateValue for DTCLIENT and
            // that ReadDate writes with. It is set before Initialize, so it is in place before
            // anything can build a request.
            this.SetOfxDateFormat("YYYYMMddHHmmss.xxx[G:Z]");
            this.de(0L);
            this.debugTrace = false;
            try
            {
                this.Initialize();
            }
            catch (OfxException2 e)
            {
                this.N(e);
            }
        }

        /// <summary>
        /// Wraps OfxClock.B for the static Counter initializer.
        /// </summary>
        internal static long GetTicks()
        {
            long ticks = OfxClock.B();
            return ticks;
        }

        /// <summary>
        /// Pre-increments inside the lock, so the first caller gets the seed plus one and no two
        /// callers see the same value.
        /// </summary>
        private static long NextCounter()
        {
            long value;
            lock (OfxSession.counterLock)
            {
                value = ++OfxSession.Counter;
            }

            return value;
        }

        public string GetServerUrl() { string value = this.serverUrl.v(); return value; }
        public string GetFiOrganization() { string value = this.fiOrganization.v(); return value; }
        public string GetAppId() { string value = this.appId.v(); return value; }
        public string GetAppVersion() { string value = this.appVersion.v(); return value; }
        public string GetOfxVersion() { string value = this.OfxVersion.v(); return value; }
        public string GetUserId() { string value = this.userId.v(); return value; }
        public string GetUserPassword() { string value = this.userPassword.v(); return value; }
        public string GetSessionCookie() { string value = this.sessionCookie.v(); return value; }
        public string GetClientUId() { string value = this.clientUId.v(); return value; }
        public string GetUserCred1() { string value = this.userCred1.v(); return value; }
        public string GetUserCred2() { string value = this.userCred2.v(); return value; }
        public string GetAuthToken() { string value = this.authToken.v(); return value; }
        public string GetNewPassword() { string value = this.newPassword.v(); return value; }
        public int GetStatementType() { int value = this.statementType; return value; }
        public bool GetIncludeImages() { bool value = this.IncludeImages; return value; }
        public string GetServerMessage() { string value = this.ServerMessage.v(); return value; }
        public string GetDateFormat() { string value = this.DateFormat.v(); return value; }
        public string GetOfxDateFormat() { string value = this.ofxDateFormat.v(); return value; }
        public string GetCurrencyFormat() { string value = this.currencyFormat.v(); return value; }

        /// <summary>
        /// Each of these setters returns whatever the buffer's N call returns, unchanged.
        /// </summary>
        public int SetServerUrl(string value) { int result = this.serverUrl.N(value); return result; }
        public int SetFiOrganization(string value) { int result = this.fiOrganization.N(value); return result; }
        public int SetFiId(string value) { int result = this.fiId.N(value); return result; }
        public int SetAppId(string value) { int result = this.appId.N(value); return result; }
        public int SetAppVersion(string value) { int result = this.appVersion.N(value); return result; }
        public int SetOfxVersion(string value) { int result = this.OfxVersion.N(value); return result; }
        public int SetUserId(string value) { int result = this.userId.N(value); return result; }
        public int SetUserPassword(string value) { int result = this.userPassword.N(value); return result; }
        public int SetExtraHeaderValue(string value) { int result = this.extraHeaderValue.N(value); return result; }
        public int SetOldFileUid(string value) { int result = this.oldFileUid.N(value); return result; }
        public int SetNewFileUid(string value) { int result = this.newFileUid.N(value); return result; }
        public int SetSessionCookie(string value) { int result = this.sessionCookie.N(value); return result; }
        public int SetClientUId(string value) { int result = this.clientUId.N(value); return result; }
        public int SetUserCred1(string value) { int result = this.userCred1.N(value); return result; }
        public int SetUserCred2(string value) { int result = this.userCred2.N(value); return result; }
        public int SetAccessKey(string value) { int result = this.accessKey.N(value); return result; }
        public int SetAuthToken(string value) { int result = this.authToken.N(value); return result; }
        public int SetNewPassword(string value) { int result = this.newPassword.N(value); return result; }
        public int SetProfileRequest(string value) { int result = this.ProfileRequest.N(value); return result; }
        /// <summary>
        /// Always returns 0 and only stores the flag. ValidateRequest later rejects the flag when
        /// OfxVersion.f("1") holds.
        /// </summary>
        public int SetIncludeImages(bool value) { this.IncludeImages = value; int result = 0; return result; }

        /// <summary>
        /// Only 0 and 1 pass, matching the two entries of StatementParts. Anything else, for
        /// example 2 or -1, throws code 202 and leaves statementType unchanged.
        /// </summary>
        public void SetStatementType(int type)
        {
            if (!(type >= 0 && type < 2))
            {
                throw new OfxException2(202, "Statement type is invalid.");
            }

            this.statementType = type;
        }

        public void SetDateFormat(string value) { this.DateFormat.N(value); }
        public void SetOfxDateFormat(string value) { this.ofxDateFormat.N(value); }
        public void SetCurrencyFormat(string value) { this.currencyFormat.N(value); }

        /// <summary>
        /// Runs once, from the constructor. It chooses templates by OfxVersion, loads an empty
        /// password-change template, sets currency format "G" and registers the Navigator's tag
        /// names. It then calls ResetFields, which sets OfxVersion to "102". BuildRequest repeats
        /// the template choice at send time, so the choice made here is not the one that finally
        /// counts.
        /// </summary>
        private int Initialize()
        {
            this.StatementRequest22 = new ProfileMessageSet();
            if (this.OfxVersion.f("1"))
            {
                this.headerWriter.l("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:~0~\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:~1~\r\nNEWFILEUID:~2~\r\n\r\n");
                this.signonWriter.l("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~\r\n<USERID>~0~\r\n<USERPASS>~1~\r\n<LANGUAGE>ENG\r\n<FI>\r\n<ORG>~2~\r\n~3~</FI>\r\n~7~<APPID>~4~\r\n<APPVER>~5~\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
                this.mfaChallengeWriter.l("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
            }
            else if (this.OfxVersion.f("2"))
            {
                this.headerWriter.l("<?OFX OFXHEADER=\"200\" VERSION=\"~0~\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"?>\r\n");
                this.signonWriter.l("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~</DTCLIENT>\r\n<USERID>~0~</USERID>\r\n<USERPASS>~1~</USERPASS>\r\n<LANGUAGE>ENG</LANGUAGE>\r\n<FI>\r\n<ORG>~2~</ORG>\r\n~3~</FI>\r\n~7~<APPID>~4~</APPID>\r\n<APPVER>~5~</APPVER>\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
                this.mfaChallengeWriter.l("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~</DTCLIENT>\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");

                // The image template is loaded only when I(OfxVersion.v(), "211") returns 0. In
                // every other case imageWriter keeps whatever it held before.
                if (this.I(this.OfxVersion.v(), "211") == 0)
                {
                    this.imageWriter.l("<IMAGEMSGSRQV1>\r\n<IMAGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<IMAGERQ>\r\n<IMAGEREF>~1~</IMAGEREF>\r\n</IMAGERQ>\r\n</IMAGETRNRQ>\r\n</IMAGEMSGSRQV1>\r\n");
                }
            }

            this.passwordChangeWriter.l("");
            // "G" is the general .NET numeric format, so by default FormatAmount writes the parsed
            // decimal without digit grouping.
            this.SetCurrencyFormat("G");
            this.Navigator.RegisterTagNames();
            this.ResetFields();
            int result = 0;
            return result;
        }

        /// <summary>
        /// Starts a fresh Navigator document and resets the connection fields, OFX version "102",
        /// both file uids to "NONE", images off, statement type 0 and both MFA flags. It leaves
        /// clientUId, userCred1, userCred2, accessKey, authToken, ImageReference, DateFormat,
        /// currencyFormat, ofxLogPath, statements and MfaAnswers as they were.
        /// </summary>
        private int ResetFields()
        {
            this.Navigator.BeginDocument();
            this.Navigator.d(true);
            this.Navigator.j(true);
            this.Navigator.Y(true);
            this.SetServerUrl("");
            this.SetUserId("");
            this.SetUserPassword("");
            this.SetFiOrganization("");
            this.SetFiId("");
            this.SetAppId("");
            this.SetOfxVersion("102");
            this.SetAppVersion("");
            this.SetExtraHeaderValue("");
            this.SetOldFileUid("NONE");
            this.SetNewFileUid("NONE");
            this.SetSessionCookie("");
            this.SetNewPassword("");
            this.SetIncludeImages(false);
            this.SetStatementType(0);
            this.MfaRequired = false;
            this.HasMfaAnswers = false;
            int result = 0;
            return result;
        }

        /// <summary>
        /// Splits on commas only, so spaces around a name stay part of that name, and a null
        /// argument throws NullReferenceException from Split. Names are added to the Navigator one
        /// at a time, and nothing already registered is removed first.
        /// </summary>
        private void SetExtraTags(string tags)
        {
            string[] names = tags.Split(",".ToCharArray());
            for (int i = 0; i < names.Length; i++)
            {
                this.Navigator.AddTagName(names[i]);
            }
        }

        /// <summary>
        /// Handles named settings in one chain. Each branch is chosen by setting.B with a key. When
        /// setting.T() is true, the branch returns the current value as text ("True" or "False" for
        /// flags). Otherwise it stores setting.v() or setting.P() and falls through to the final
        /// return. Keys not listed here go to the base class.
        /// </summary>
        protected internal override string GetSetting(IOfxSetting setting)
        {
            if (setting.B("Overwrite"))
            {
                if (setting.T())
                {
                    return this.Overwrite ? "True" : "False";
                }

                this.Overwrite = setting.P();
            }

            else if (setting.B("OFXLog"))
            {
                if (setting.T())
                {
                    return this.ofxLogPath.v();
                }

                this.ofxLogPath.N(setting.v());
            }

            else if (setting.B("DebugTrace"))
            {
                if (setting.T())
                {
                    return this.debugTrace ? "True" : "False";
                }

                this.debugTrace = setting.P();
            }

            else if (setting.B("IncludeImages"))
            {
                if (setting.T())
                {
                    return this.IncludeImages ? "True" : "False";
                }

                this.IncludeImages = setting.P();
            }

            else if (setting.B("DateFormat"))
            {
                if (setting.T())
                {
                    return this.GetDateFormat();
                }

                this.SetDateFormat(setting.v());
            }

            else if (setting.B("OFXDateFormat"))
            {
                if (setting.T())
                {
                    return this.GetOfxDateFormat();
                }

                this.SetOfxDateFormat(setting.v());
            }

            else if (setting.B("CurrencyFormat"))
            {
                if (setting.T())
                {
                    return this.GetCurrencyFormat();
                }

                this.SetCurrencyFormat(setting.v());
            }

            else if (setting.B("OFXData"))
            {
                if (setting.T())
                {
                    return OfxFormatter.j(this.aj());
                }

                // Storing OFXData parses the text at once through ReadOfxData. That resets the
                // Navigator and the output buffers, and can throw 2002 or 2003.
                this.ReadOfxData(setting.v());
            }

            else if (setting.B("ExtraTags"))
            {
                if (setting.T())
                {
                    return this.Navigator.GetTagList();
                }

                this.SetExtraTags(setting.v());
            }

            else if (setting.B("NewPassword"))
            {
                if (setting.T())
                {
                    return this.GetNewPassword();
                }

                this.SetNewPassword(setting.v());
            }

            else if (setting.B("ClientUId"))
            {
                if (setting.T())
                {
                    return this.GetClientUId();
                }

                this.SetClientUId(setting.v());
            }

            else if (setting.B("UserCred1A"))
            {
                if (setting.T())
                {
                    return this.GetUserCred1();
                }

                this.SetUserCred1(setting.v());
            }

            else if (setting.B("UserCred2A"))
            {
                if (setting.T())
                {
                    return this.GetUserCred2();
                }

                this.SetUserCred2(setting.v());
            }

            else if (setting.B("AuthToken"))
            {
                if (setting.T())
                {
                    return this.GetAuthToken();
                }

                this.SetAuthToken(setting.v());
            }

            else if (setting.B("ServerMessage"))
            {
                if (setting.T())
                {
                    return this.GetServerMessage();
                }

                // ServerMessage can only be read; a store request for it is accepted and ignored.
                return "";
            }

            else if (setting.B("SESSCOOKIE"))
            {
                if (setting.T())
                {
                    return this.GetSessionCookie();
                }

                this.SetSessionCookie(setting.v());
            }

            else if (setting.B("GuiAvailable"))
            {
                // GuiAvailable goes both to the Navigator, when there is one, and to the base
                // class, and the caller gets the base's result.
                if (this.Navigator != null) { this.Navigator.G(setting); }

                return base.GetSetting(setting);
            }

            else if (setting.B("GetResponseVar") && !setting.T())
            {
                // Only the form without T() is handled here; with T() true this key falls through
                // to the base class. The lookup treats setting.v() as a path and is not required,
                // so a missing element overwrites responseVar instead of throwing.
                this.ReadElement(this.responseVar, (OfxReader)this.Navigator, setting.v(), false);
                return this.responseVar.v();
            }

            else { return base.GetSetting(setting); }

            return "";
        }

        /// <summary>
        /// Reformats only when currencyFormat.w() is above zero and amount is not empty.
        /// Decimal.Parse uses the current culture, and any parse or format failure returns the
        /// input unchanged. For example, with format "N2" under en-US, "1234.5" becomes "1,234.50",
        /// while "abc" stays "abc". A null amount throws from amount.Length when currencyFormat.w()
        /// is above zero.
        /// </summary>
        public string FormatAmount(string amount)
        {
            if (this.currencyFormat.w() > 0 && amount.Length > 0)
            {
                try
                {
                    amount = Decimal.Parse(amount).ToString(this.currencyFormat.v());
                }
                catch (Exception)
                {
                    // Ignore errors
                }
            }
            return amount;
        }

        // Parses an ISO OFX date
        public static OfxDateValue ParseDateValue(OfxDateValue value, TextBuffer text, bool[] hasZone)
        {
            // hasZone acts as an out flag in a one-element array. It is cleared first, so every
            // return, including the null ones, leaves it false unless a zone part was read.
            hasZone[0] = false;
            if (text.w() == 0) { return null; }
            // A null value gets a new OfxDateValue; otherwise the caller's object is filled in
            // place and also returned.
            if (value == null) { value = new OfxDateValue(); }
            TextBuffer part = new TextBuffer();
            int pos = 0;
            int phase = 0;
            // Field widths drive the loop. Phase 0 takes 4 characters, and phases 1 to 5 take 2
            // each, because need stays 2 after phase 0. The first 4+2+2+2+2+2 = 14 characters
            // therefore feed X, P, Y, s, R and M in that order.
            int need = 4;        // number of chars that need to be appended for the current phase
            while (pos < text.w())
            {
                // Characters are taken through text.j(pos++) until part.w() reaches need. If pos
                // hits text.w() first, the whole parse returns null rather than a partly filled
                // value.
                while (part.w() < need)
                {
                    if (pos == text.w()) { return null; }
                    part.I(text.j(pos++));
                }

                switch (phase)
                {
                    case 0:
                        value.X(part.e());
                        need = 2;
                        break;
                    case 1:
                        value.P(part.e());
                        break;
                    case 2:
                        value.Y(part.e());
                        break;
                    case 3:
                        value.s(part.e());
                        break;
                    case 4:
                        value.R(part.e());
                        break;
                    case 5:
                        value.M(part.e());
                        // After the six fixed fields, one character decides what comes next. A '.'
                        // means a 3-character part follows in phase 6. A '[' skips phase 6 and
                        // goes straight to phase 7, through the phase++ here plus the one at the
                        // end of the loop. If pos has reached text.w(), the loop stops with
                        // hasZone false.
                        if (pos < text.w())
                        {
                            char next = text.j(pos);
                            if (next == '.')
                            {
                                pos++;
                                need = 3;
                            }
                            else if (next == '[')
                            {
                                phase++;
                                pos++;
                                need = 0;
                            }
                        }
                        break;
                    case 6:

                        value.H(part.e());       // assume hhmmss is present
                        // Skipping '[' lets phase 7 start at the zone text. Setting need to 0
                        // means phase 7 starts without collecting fixed-width characters.
                        if (pos < text.w() && text.j(pos) == '[')
                        {
                            pos++;
                        }
                        need = 0;
                        break;
                    case 7:
                        // The zone runs up to ':' or ']'. The ':' is skipped, but nothing after it
                        // is read, because the loop breaks right after this phase.
                        while (pos < text.w() && text.j(pos) != ':' && text.j(pos) != ']')
                        {
                            part.I(text.j(pos++));
                        }

                        if (pos < text.w() && text.j(pos) == ':')
                        {
                            pos++;
                        }

                        // Whether part.s("00") holds decides between e()/100 and e() as the value
                        // passed to u. Setting hasZone then tells callers that this part was
                        // present.
                        value.u(part.s("00") ? part.e() / 100 : part.e());
                        hasZone[0] = true;
                        break;
                    // Must be 8
                    default:
                        while (pos < text.w() && text.j(pos) != ']')
                        {
                            part.I(text.j(pos++));
                        }

                        break;
                }

                // Phase 7 always ends the parse, so any remaining input is ignored.
                if (phase == 7)
                {
                    // Done
                    break;
                }

                phase++;
                part.o();
            }

            return value;
        }

        /// <summary>
        /// Overload that takes the date text out of a TextBuffer through v().
        /// </summary>
        public string FormatDate(TextBuffer output, TextBuffer date)
        {
            string text = this.FormatDateText(output, date.v());
            return text;
        }

        public string FormatDateText(TextBuffer output, string date)
        {
            // When DateFormat.w() is 0, the default "MM/dd/yyyy HH:mm:ss" is stored in DateFormat
            // itself. It stays in effect afterwards, which also moves ReadDate onto its ParseExact
            // branch.
            if (this.DateFormat.w() == 0)
            {
                this.DateFormat.N("MM/dd/yyyy HH:mm:ss");
            }
            this.WriteFormattedDate(output, date, this.DateFormat);
            return output.v();
        }

        /// <summary>
        /// Converts OFX date text into format and writes the result to output. Every failure path
        /// hands the original date to output.N and returns that call's result, so callers get the
        /// raw text instead of an exception. Success, and a date whose text.w() is 0, both return
        /// 0.
        /// </summary>
        public int WriteFormattedDate(TextBuffer output, string date, TextBuffer format)
        {
            output.o();
            TextBuffer text = new TextBuffer();
            text.N(date);
            if (text.w() == 0)
            {
                return 0;
            }
            // The format name "OFXDATE", compared through I, means no conversion: the raw text is
            // copied across.
            if (this.I(format.v(), "OFXDATE") == 0)
            {
                return output.N(date);
            }
            OfxDateValue value = new OfxDateValue();
            bool[] hasZone = new bool[1];
            if (OfxSession.ParseDateValue(value, text, hasZone) == null)
            {
                return output.N(date);
            }
            // When the text carried no zone, value.f() is tried, and any exception from it is
            // ignored so the conversion continues with value as it stands.
            if (!hasZone[0])
            {
                try
                {
                    value.f();
                }
                catch (Exception)
                {
                }
            }
            // DateTime.ToString uses the current culture. An invalid pattern, or a failure inside
            // value.H(), falls back to the raw date.
            try
            {
                DateTime dateTime = value.H();
                output.N(dateTime.ToString(format.v()));
            }
            catch (Exception)
            {
                return output.N(date);
            }
            return 0;
        }

        /// <summary>
        /// Reverse of WriteFormattedDate: parses text written in DateFormat and writes it out in
        /// ofxDateFormat. When text.w() is 0 it returns 0 right after output.o(). Any failure
        /// inside the try becomes code 676.
        /// </summary>
        public int ReadDate(TextBuffer output, string date)
        {
            TextBuffer text = new TextBuffer();
            text.N(date);
            output.o();
            if (text.w() == 0)
            {
                return 0;
            }
            OfxDateValue value = new OfxDateValue();
            try
            {
                if (this.I(this.DateFormat.v(), "OFXDATE") == 0)
                {
                    return output.N(date);
                }
                // When DateFormat.w() is 0, DateTime.Parse accepts any form the current culture
                // recognizes. Otherwise ParseExact demands the exact pattern, and AllowWhiteSpaces
                // only adds tolerance for extra white space. For example, with pattern
                // "MM/dd/yyyy", input that also carries a time fails and becomes error 676.
                if (this.DateFormat.w() == 0)
                {
                    value = new OfxDateValue(DateTime.Parse(date));
                }
                else
                {
                    value = new OfxDateValue(DateTime.ParseExact(date, this.DateFormat.v(), OfxSession.DateFormatInfo, OfxSession.DateStyles));
                }
                output.o();
                value.H(output, this.ofxDateFormat.v());
            }
            catch
            {
                // The bare catch turns every exception in the try, including parse and format
                // errors, into code 676, so callers never see the underlying message.
                throw new OfxException2(676, "Cannot parse date.");
            }
            return 0;
        }

        /// <summary>
        /// Writes aj() to path through OfxFileWriter.rC. An IOException from the constructor or
        /// from rC becomes code 306. An IOException from the final rG call is dropped so it cannot
        /// replace an exception already in flight.
        /// </summary>
        public void SaveDataFile(string path)
        {
            OfxFileWriter writer = null;
            try
            {
                writer = new OfxFileWriter(path, false);
                writer.rC(this.aj());
            }
            catch (IOException)
            {
                throw new OfxException2(306, "Cannot create OFX data file.");
            }
            finally
            {
                try
                {
                    if (writer != null)
                    {
                        writer.rG();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Clears state, hands data to Navigator.e and parses what Navigator.o() returns. Codes 207
        /// and 201 become 2002 and 2003, and other codes are wrapped. Unlike ReadOfxData, each
        /// rethrown OfxException2 keeps the original exception as its first argument. LastResponse
        /// is set only after a successful parse.
        /// </summary>
        public void ReadResponse(string data)
        {
            try
            {
                this.ClearState();
                this.Navigator.e(data);
                this.ParseResponse(this.Navigator.o());
                this.LastResponse.N(this.Navigator.o());
            }
            catch (OfxException2 e)
            {
                if (e.q() == 207)
                {
                    throw new OfxException2(e, 2002, "Invalid OFX response.");
                }
                if (e.q() == 201)
                {
                    throw new OfxException2(e, 2003, "OFX response contains unknown element tags.");
                }
                throw new OfxException2(e);
            }
        }

        /// <summary>
        /// Builds a second copy of the request with includeCredentials false, so the log shows
        /// "******anon" in place of the user id, password and new password, and writes it between
        /// banner lines. The OfxFileWriter flag is false here and true in WriteResponseLog. An
        /// IOException while writing becomes code 306, and one from Close is dropped.
        /// </summary>
        private void WriteRequestLog()
        {
            TextBuffer request = new TextBuffer();
            this.BuildRequest(request, false);
            TextWriter writer = null;
            try
            {
                writer = OfxStreams.Y(new OfxFileWriter(this.ofxLogPath.v(), false));
                writer.Write("================= BEGIN OFX REQUEST =================\r\n\r\n");
                writer.Write(request.v());
                writer.Write("\r\n\r\n================== END OFX REQUEST ==================\r\n\r\n");
            }
            catch (IOException)
            {
                throw new OfxException2(306, "Cannot create OFX log file.");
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
        /// Writes the response text from ReadResponseText between banners. SendRequest calls this
        /// from a finally block, so it also runs when the post throws. An IOException becomes code
        /// 304, and one from Close is dropped.
        /// </summary>
        private void WriteResponseLog()
        {
            TextWriter writer = null;
            try
            {
                writer = OfxStreams.Y(new OfxFileWriter(this.ofxLogPath.v(), true));
                writer.Write("\r\n\r\n================ BEGIN OFX RESPONSE =================\r\n\r\n");
                writer.Write(this.ReadResponseText());
                writer.Write("\r\n\r\n================= END OFX RESPONSE ==================");
            }
            catch (IOException)
            {
                throw new OfxException2(304, "Cannot append to OFX log file.");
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

        /*
            Resets all data that are specific to an individual request.
        */
        public virtual void ResetSession()
        {
            // Besides ResetFields, this resets the MFA answer phrase and passes 4 to WT. It does
            // not call ClearState, which SendRequest runs on its own.
            this.ResetFields();
            this.MfaAnswer.ResetPhrase();
            this.WT(4);
        }

        /// <summary>
        /// Unlike ResetSession, this keeps all configuration, credentials and statements. Only the
        /// Navigator document and the three output buffers are touched.
        /// </summary>
        public virtual int ClearState()
        {
            //  Clear and initialize for the new request, in case
            //  user did not call clear().
            this.Navigator.BeginDocument();
            this.Navigator.d(true);
            this.Navigator.j(true);
            this.Navigator.Y(true);

            //  Clear the output variables
            this.ServerMessage.o();
            this.LastRequest.o();
            this.LastResponse.o();

            //  All done
            return 0;
        }

        /*
            Formulates a GUID.
            @param A variable to receive the GUID.
            @return 0 (currently)
        */
        public int AppendRequestId(TextBuffer output)
        {
            // Always returns 0; the id is built into output after output.o().
            int result = 0;
            output.o();
            // Seeds a new Random from NextCounter, so ids built in quick succession use different
            // seeds. The cast keeps only the low 32 bits of the counter in the default unchecked
            // context.
            Random random = new Random((int)OfxSession.NextCounter());
            // Byte counts 4, 2, 2, 2, then 2 and 4 run together give 8-4-4-4-12 hex characters, 36
            // characters with the four dashes, in the usual GUID layout. Random.Next(32767) stays
            // below 0x7FFF and Next(Int32.MaxValue) below 2^31, so the last hex pair written for
            // each such value starts with 0 to 7.
            OfxSession.AppendHex(output, random.Next(Int32.MaxValue), 4);
            output.I('-');
            OfxSession.AppendHex(output, random.Next(32767), 2);
            output.I('-');
            OfxSession.AppendHex(output, random.Next(32767), 2);
            output.I('-');
            OfxSession.AppendHex(output, random.Next(32767), 2);
            output.I('-');
            OfxSession.AppendHex(output, random.Next(32767), 2);
            OfxSession.AppendHex(output, random.Next(Int32.MaxValue), 4);
            return result;
        }

        /// <summary>
        /// Writes the low `bytes` bytes of value as two hex characters each, lowest byte first, and
        /// always returns 0. For example, value 0x1234 with bytes 2 gives "3412": 0x34 yields '3'
        /// and '4', then value &gt;&gt; 8 is 0x12, which yields '1' and '2'. A bytes value of 0 or
        /// less writes nothing.
        /// </summary>
        public static int AppendHex(TextBuffer output, int value, int bytes)
        {
            int count = 0;
            while (count < bytes)
            {
                // The & 0x0f masks keep every index within HexDigits' 0 to 15 range, even for
                // negative values, whose arithmetic shift fills with ones.
                output.I(OfxSession.HexDigits[(value >> 4) & 0x0f]);
                output.I(OfxSession.HexDigits[value & 0x0f]);
                count++;
                value = value >> 8;
            }

            return 0;
        }

        /*
            This routine checks the required fields of the request and throws an exception if
            there's any problem.
        */
        private void ValidateRequest()
        {
            // The checks run in a fixed order, and the first one where this.l(...) is 0 throws
            // code 2000 naming that field. A request missing several fields therefore reports only
            // the first. SendRequest calls this after the request log is written and before the
            // post.
            if (this.l(this.GetUserId()) == 0)
            {
                throw new OfxException2(2000, "Missing required field: OFX User Id is missing in the request.");
            }

            if (this.l(this.GetUserPassword()) == 0)
            {
                throw new OfxException2(2000, "Missing required field: OFX Password is missing in the request.");
            }

            if (this.l(this.GetAppId()) == 0)
            {
                throw new OfxException2(2000, "Missing required field: OFX Application Id is missing in the request.");
            }

            if (this.l(this.GetAppVersion()) == 0)
            {
                throw new OfxException2(2000, "Missing required field: OFX Application Version is missing in the request.");
            }

            if (this.l(this.GetFiOrganization()) == 0)
            {
                throw new OfxException2(2000, "Missing required field: FI Organization Name is missing in the request.");
            }

            if (this.l(this.GetUserId()) == 0)
            {
                throw new OfxException2(2000, "Missing required field: OFX User Id is missing in the request.");
            }

            // Transaction images are refused with code 202 when OfxVersion.f("1") holds, even
            // after every field check has passed.
            if (this.GetIncludeImages() && this.OfxVersion.f("1"))
            {
                throw new OfxException2(202, "Transaction Images are not available for OFX Version(s) 1.x.");
            }
        }

        /// <summary>
        /// Writes one MFACHALLENGEANSWER block per MfaAnswers entry, in list order, each with
        /// MFAPHRASEID and MFAPHRASEA lines. BuildRequest calls this only when HasMfaAnswers is set
        /// and MfaAnswers.s() is above zero. Any entry that is not an MfaPhrase makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public void WriteMfaAnswers(TextBuffer output)
        {
            MfaPhrase phrase = null;
            for (int i = 0; i < this.MfaAnswers.s(); i++)
            {
                phrase = (MfaPhrase)this.MfaAnswers.l(i);
                output.o("<MFACHALLENGEANSWER>\r\n");
                output.o("<MFAPHRASEID>");
                output.o(phrase.GetPhraseId());
                // Closing tags are written only when OfxVersion.f("2") holds. This matches the
                // OFXSGML templates of version 1, where elements are left open.
                if (this.OfxVersion.f("2"))
                {
                    output.o("</MFAPHRASEID>");
                }

                output.o("\r\n");
                output.o("<MFAPHRASEA>");
                output.o(phrase.GetPhraseValue());
                if (this.OfxVersion.f("2"))
                {
                    output.o("</MFAPHRASEA>");
                }

                output.o("\r\n");
                output.o("</MFACHALLENGEANSWER>\r\n");
            }

        }

        /*
            Builds the complete request packet.

            @param output
            @param includeCredentials
                FALSE replaces the user id and password with placeholders.
        */
        public void BuildRequest(TextBuffer output, bool includeCredentials)
        {
            // Reloading the templates on every build lets a change to OfxVersion made since
            // construction take effect. The template text duplicates the text in Initialize, so
            // the two copies must be changed together.
            if (this.OfxVersion.f("1"))
            {
                this.headerWriter.l("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:~0~\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:~1~\r\nNEWFILEUID:~2~\r\n\r\n");
                this.signonWriter.l("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~\r\n<USERID>~0~\r\n<USERPASS>~1~\r\n<LANGUAGE>ENG\r\n<FI>\r\n<ORG>~2~\r\n~3~</FI>\r\n~7~<APPID>~4~\r\n<APPVER>~5~\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
                this.mfaChallengeWriter.l("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
            }

            else if (this.OfxVersion.f("2"))
            {
                this.headerWriter.l("<?OFX OFXHEADER=\"200\" VERSION=\"~0~\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"?>\r\n");
                this.signonWriter.l("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~</DTCLIENT>\r\n<USERID>~0~</USERID>\r\n<USERPASS>~1~</USERPASS>\r\n<LANGUAGE>ENG</LANGUAGE>\r\n<FI>\r\n<ORG>~2~</ORG>\r\n~3~</FI>\r\n~7~<APPID>~4~</APPID>\r\n<APPVER>~5~</APPVER>\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
                this.mfaChallengeWriter.l("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~</DTCLIENT>\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");

                if (this.I(this.OfxVersion.v(), "211") == 0)
                {
                    this.imageWriter.l("<IMAGEMSGSRQV1>\r\n<IMAGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<IMAGERQ>\r\n<IMAGEREF>~1~</IMAGEREF>\r\n</IMAGERQ>\r\n</IMAGETRNRQ>\r\n</IMAGEMSGSRQV1>\r\n");
                }

            }
            // The array sizes match the template markers: 3 for ~0~ to ~2~ in the header, 16 for
            // ~0~ to ~15~ in signon, and 2 each for the MFA and image templates. In the signon
            // template, slot 6 follows DTCLIENT, 7 sits before APPID, 8 to 13 follow APPVER inside
            // SONRQ, and 14 and 15 follow the close of SONRQ.
            string[] headerValues = new string[3];
            string[] signonValues = new string[16];
            string[] passwordValues = new string[3];
            string[] mfaValues = new string[2];
            string[] imageValues = new string[2];
            headerValues[0] = this.GetOfxVersion();
            headerValues[1] = this.oldFileUid.v();
            headerValues[2] = this.newFileUid.v();

            // With includeCredentials false, both slots get the "******anon" placeholder.
            // WriteRequestLog and the debug trace use this form.
            if (includeCredentials)
            {
                signonValues[0] = this.GetUserId();
                signonValues[1] = this.GetUserPassword();
            }
            else
            {
                signonValues[0] = "******anon";
                signonValues[1] = "******anon";
            }

            signonValues[2] = this.GetFiOrganization();

            TextBuffer fidText = new TextBuffer();
            // Each optional element below follows one pattern. A fresh TextBuffer gets the open
            // tag and value only when the source's w() is above zero, a closing tag only for
            // OfxVersion.f("2"), and then a CRLF. Its v() fills one signon slot: 3 for FID, 8
            // CLIENTUID, 9 USERCRED1, 10 USERCRED2, 11 AUTHTOKEN, 12 ACCESSKEY and 7 SESSCOOKIE.
            if (this.fiId.w() > 0)      //  FID is optional
            {
                fidText.N("<FID>");
                fidText.o(this.fiId.v());
                if (this.OfxVersion.f("2"))
                {
                    fidText.o("</FID>");
                }

                fidText.o("\r\n");
            }

            signonValues[3] = fidText.v();
            signonValues[4] = this.GetAppId();
            signonValues[5] = this.GetAppVersion();

            TextBuffer clientUIdText = new TextBuffer();
            if (this.clientUId.w() > 0)      //  Client UID is optional
            {
                clientUIdText.N("<CLIENTUID>");
                clientUIdText.o(this.clientUId.v());
                if (this.OfxVersion.f("2"))
                {
                    clientUIdText.o("</CLIENTUID>");
                }

                clientUIdText.o("\r\n");
            }

            signonValues[8] = clientUIdText.v();

            TextBuffer userCred1Text = new TextBuffer();
            if (this.userCred1.w() > 0)      //  UserCred1 is optional
            {
                userCred1Text.N("<USERCRED1>");
                userCred1Text.o(this.userCred1.v());
                if (this.OfxVersion.f("2"))
                {
                    userCred1Text.o("</USERCRED1>");
                }

                userCred1Text.o("\r\n");
            }

            signonValues[9] = userCred1Text.v();

            TextBuffer userCred2Text = new TextBuffer();
            if (this.userCred2.w() > 0)      //  UserCred2 is optional
            {
                userCred2Text.N("<USERCRED2>");
                userCred2Text.o(this.userCred2.v());
                if (this.OfxVersion.f("2"))
                {
                    userCred2Text.o("</USERCRED2>");
                }

                userCred2Text.o("\r\n");
            }

            signonValues[10] = userCred2Text.v();

            TextBuffer authTokenText = new TextBuffer();
            if (this.authToken.w() > 0)      //  AuthToken is optional
            {
                authTokenText.N("<AUTHTOKEN>");
                authTokenText.o(this.authToken.v());
                if (this.OfxVersion.f("2"))
                {
                    authTokenText.o("</AUTHTOKEN>");
                }

                authTokenText.o("\r\n");
            }
            signonValues[11] = authTokenText.v();

            TextBuffer accessKeyText = new TextBuffer();
            if (this.accessKey.w() > 0)     //  AccessKey is optional
            {
                accessKeyText.N("<ACCESSKEY>");
                accessKeyText.o(this.accessKey.v());
                if (this.OfxVersion.f("2"))
                {
                    accessKeyText.o("</ACCESSKEY>");
                }

                accessKeyText.o("\r\n");
            }
            signonValues[12] = accessKeyText.v();

            TextBuffer mfaAnswersText = new TextBuffer();
            // Answers are written only when HasMfaAnswers is set and MfaAnswers.s() is above zero.
            // If either condition fails, slot 13 gets the v() of an untouched buffer.
            if (this.HasMfaAnswers && this.MfaAnswers.s() > 0)
            {
                this.WriteMfaAnswers(mfaAnswersText);
            }

            signonValues[13] = mfaAnswersText.v();

            TextBuffer dateText = new TextBuffer();
            // One timestamp in ofxDateFormat feeds both DTCLIENT in signon (slot 6) and
            // mfaValues[1], so the signon and the MFA challenge carry the same time.
            OfxDateValue.N(dateText, this.ofxDateFormat.v());
            signonValues[6] = dateText.v();

            TextBuffer sessionCookieText = new TextBuffer();
            if (this.sessionCookie.w() > 0)  //  SESSCOOKIE
            {
                sessionCookieText.N("<SESSCOOKIE>");
                sessionCookieText.o(this.sessionCookie.v());
                if (this.OfxVersion.f("2"))
                {
                    sessionCookieText.o("</SESSCOOKIE>");
                }

                sessionCookieText.o("\r\n");
            }

            signonValues[7] = sessionCookieText.v();

            // An image request needs ImageReference.w() above zero. It gets a fresh TRNUID through
            // RequestId, and the body section further down then leaves statements out entirely.
            TextBuffer imageRequest = new TextBuffer();
            if (this.ImageReference.w() > 0)
            {
                this.AppendRequestId(this.RequestId);
                imageValues[0] = this.RequestId.v();
                imageValues[1] = this.ImageReference.v();
                this.imageWriter.c(imageRequest, imageValues, 2, true);
            }

            TextBuffer passwordRequest = new TextBuffer();
            // passwordValues[1] reuses signonValues[0], so the masked build masks the user id here
            // as well. passwordValues[2] holds the new password only when includeCredentials is
            // true.
            if (this.newPassword.w() > 0)
            {
                this.AppendRequestId(this.RequestId);
                passwordValues[0] = this.RequestId.v();
                passwordValues[1] = signonValues[0];
                if (includeCredentials)
                {
                    passwordValues[2] = this.GetNewPassword();
                }

                else
                {
                    passwordValues[2] = signonValues[1];
                }

                this.passwordChangeWriter.c(passwordRequest, passwordValues, 3, true);
            }

            signonValues[14] = passwordRequest.v();

            TextBuffer mfaRequest = new TextBuffer();
            // MfaRequired is set by ParseResponse after a challenge block or a 3000 status. While
            // it is set, the request carries the challenge in slot 15 and no statements.
            if (this.MfaRequired)
            {
                this.AppendRequestId(this.RequestId);
                mfaValues[0] = this.RequestId.v();
                mfaValues[1] = dateText.v();

                // c gets false here, as in the signon call, while the header, image and password
                // calls pass true.
                this.mfaChallengeWriter.c(mfaRequest, mfaValues, 2, false);
            }
            signonValues[15] = mfaRequest.v();

            // Output order is: header, "<OFX>", the filled signon with its password and MFA parts
            // inside, then at most one body section, then "</OFX>".
            this.headerWriter.c(output, headerValues, 3, true);
            output.o("<OFX>\r\n");
            this.signonWriter.c(output, signonValues, 16, false);

            //  Insert the transaction request elements
            if (this.ImageReference.w() > 0)
            {
                // Image requests win: when ImageReference.w() is above zero, statements are not
                // written even if MfaRequired is false.
                output.o(imageRequest.v());
            }

            else if (!this.MfaRequired)
            {
                // WriteStatements can throw code 2000 for a statement without a TRNUID. By then,
                // header and signon have already been added to output.
                this.WriteStatements(output, true);
            }

            output.o("</OFX>");
        }

        public virtual void WriteStatements(TextBuffer output, bool reportErrors)
        {
            int index = 0;
            for (int set = 0; set < 9; set++)
            {
                bool found = false;
                ProfileMessageSet statement = null;

                index = 0;
                while (index < this.statements.s())
                {
                    statement = (ProfileMessageSet)this.statements.l(index);
                    // The search stops at the first match; it only decides whether this set's
                    // wrapper gets written.
                    if (this.I(statement.GetStatement(), OfxSession.MessageSetNames[set]) == 0)
                    {
                        found = true;
                        break;
                    }
                    index++;
                }

                if (!found)
                {
                    //  This transaction package not specified.
                    continue;
                }

                // The opening wrapper is built around the group name. For the BANK group, STMT,
                // INTRA and INTER statements each get their own wrapper, at set positions 1, 2 and
                // 6.
                output.o("<");
                output.o(OfxSession.MessageSetGroups[set]);
                output.o("");
                output.o(">\r\n");

                // index is reset so the second pass starts again from the first statement.
                index = 0;
                while (index < this.statements.s())
                {
                    statement = (ProfileMessageSet)this.statements.l(index);

                    //  Validate transaction Id.
                    if (this.l(statement.GetIntra()) == 0)
                    {
                        // The TRNUID check covers every statement in the list on each pass, not
                        // just the matching ones. A single statement without an id therefore stops
                        // the build as soon as any set is emitted.
                        throw new OfxException2(2000,
                            "Missing required field: OFXRequest must contain a valid transaction id (TRNUID).");
                    }

                    // Only matching statements add their GetAccountInfo text inside this wrapper.
                    if (this.I(statement.GetStatement(), OfxSession.MessageSetNames[set]) == 0)
                    {
                        output.o(statement.GetAccountInfo());
                    }
                    index++;
                }

                output.o("</");
                output.o(OfxSession.MessageSetGroups[set]);
                output.o("");
                output.o(">\r\n");
            }

        }

        /// <summary>
        /// Parses data directly, without passing it through Navigator.e first as ReadResponse does.
        /// Codes 207 and 201 become 2002 and 2003 without keeping the original exception. Other
        /// OfxException2 codes are rethrown as they are. LastResponse is set only after a
        /// successful parse.
        /// </summary>
        public void ReadOfxData(string data)
        {
            try
            {
                this.ClearState();
                this.ParseResponse(data);
                this.LastResponse.N(data);
            }

            // Add on our custom errors back.
            catch (OfxException2 e)
            {
                int code = e.q();
                if (code == 207)
                {
                    throw new OfxException2(2002, "Invalid OFX response.");
                }

                if (code == 201)
                {
                    throw new OfxException2(2003, "OFX response contains unknown element tags.");
                }

                // The bare throw keeps the original stack trace.
                throw;
            }

        }

        /*
            Sends requests packets and parses responses.
        */
        public int SendRequest()
        {
            //  Build buffer
            TextBuffer request = new TextBuffer();
            // Holds the masked copy, built only when debugTrace is on, so traces never carry
            // credentials.
            TextBuffer tracedRequest = new TextBuffer();
            // WH receives the OFX media type before the request is built.
            this.WH("application/x-ofx");
            this.ClearState();

            // The request with credentials is the one that gets sent and the one LastRequest
            // keeps.
            this.BuildRequest(request, true);

            // The trace uses the includeCredentials false build, with "******anon" in place of
            // credentials.
            if (this.debugTrace)
            {
                this.BuildRequest(tracedRequest, false);
                this.LogTrace("REQUEST", 0, tracedRequest.v());
            }

            //  Clear out the document of this object in case the
            //  client forgot to clear it.
            this.Navigator.BeginDocument();
            this.Navigator.d(true);
            this.Navigator.j(true);
            this.Navigator.Y(true);

            if (this.debugTrace)
            {
                this.LogTrace("REQUEST", 0, tracedRequest.v());
            }

            // WriteRequestBody passes request.I() on to Wo.
            this.WriteRequestBody(request);
            this.LastRequest.N(request.v());
            // The log is written before ValidateRequest, so a request that then fails validation
            // still leaves its masked form in the log file.
            if (this.ofxLogPath.w() > 0)
            {
                this.WriteRequestLog();
            }

            //  Validate fields of the request.   Check for errors.
            this.ValidateRequest();

            //  Post to OFX server.
            try
            {
                this.rO(this.GetServerUrl());
            }

            finally
            {
                // The finally makes the response log run even when the post throws. An exception
                // from WriteResponseLog here (code 304) replaces any exception thrown by the post.
                if (this.ofxLogPath.w() > 0)
                {
                    this.WriteResponseLog();
                }
            }

            // ParseResponse works on this string, read after the log has been written.
            string response = this.ReadResponseText();
            if (this.debugTrace)
            {
                this.LogTrace("RESPONSE", 0, response);
            }

            //  Default error code
            int code = 0;
            // LastResponse and LX(false) run only when ParseResponse succeeds.
            try
            {
                this.ParseResponse(response);
                this.LastResponse.N(response);
                this.LX(false);
            }

            catch (OfxException2 e)
            {
                code = e.q();
                if (code == 207)
                {
                    throw new OfxException2(2002, "Invalid OFX response.");
                }

                if (code == 201)
                {
                    throw new OfxException2(2003, "OFX response contains unknown element tags.");
                }

                throw;
            }

            // code is assigned only inside the catch, and the catch always throws, so SendRequest
            // returns 0 whenever it returns normally.
            return code;
        }

        /// <summary>
        /// Walks the numbered children of the reply, taking those for which path.f(group) holds.
        /// Inside each, it walks the numbered children again and keeps those matching the set's
        /// name, INTRA or INTER. Each kept child is tied to a statement by its TRNUID. Always
        /// returns 0.
        /// </summary>
        public virtual int ParseStatements()
        {
            TextBuffer securityList = new TextBuffer();
            TextBuffer text = new TextBuffer();

            if (this.Navigator.P(""))
            {
                this.Navigator.l("");
                securityList.N(this.Navigator.o());
                this.Navigator.l("..");
            }

            //  Obtain a listing of all transaction reponse packages

            TextBuffer transactionId = new TextBuffer();
            TextBuffer path = new TextBuffer();
            // Indexes start at 1 and run up to Navigator.l(), addressed as "[i]" path strings.
            for (int i = 1; i <= this.Navigator.l(); i++)
            {
                //  Go into transaction container packages.
                path.N("[");
                path.c(i);
                path.o("]");
                this.Navigator.l(path.v());

                path.N(this.Navigator.f());

                // Each container is tried against all nine entries, so a container is checked for
                // group BANK under sets 1, 2 and 6.
                for (int set = 0; set < 9; set++)
                {
                    if (path.f(OfxSession.MessageSetGroups[set]))
                    {
                        for (int j = 1; j <= this.Navigator.l(); j++)
                        {
                            path.N("[");
                            path.c(j);
                            path.o("]");
                            this.Navigator.l(path.v());

                            path.N(this.Navigator.f());
                            // INTRA and INTER children are accepted under any matching group, not
                            // only under their own set.
                            if (!path.f(OfxSession.MessageSetNames[set]) && !path.f("INTRA") && !path.f("INTER"))
                            {
                                continue;
                            }
                            // TRNUID is read relative to the child, and ".." then steps back
                            // before the statements are searched.
                            this.Navigator.l("TRNUID");
                            transactionId.N(this.Navigator.Z());
                            this.Navigator.l("..");
                            bool found = false;
                            ProfileMessageSet statement = null;
                            for (int k = 0; k < this.statements.s() && !found; k++)
                            {
                                statement = (ProfileMessageSet)this.statements.l(k);
                                found = this.I(transactionId.v(), statement.GetIntra()) == 0;
                            }

                            // An unmatched TRNUID adds a new ProfileMessageSet, taken back through
                            // statements.u(), so a reply with no known request still gets an
                            // entry.
                            if (!found)
                            {
                                ProfileMessageSet newStatement = new ProfileMessageSet();

                                this.statements.Add(newStatement);
                                statement = (ProfileMessageSet)this.statements.u();
                            }

                            // The reply text from Navigator.o() is stored through SetInvestment
                            // and the TRNUID through SetIntra. A later reply with the same id
                            // therefore overwrites this one.
                            statement.SetInvestment(this.Navigator.o());
                            statement.SetIntra(transactionId.v());
                            this.Navigator.l("..");

                            if (path.f(""))
                            {
                                text.N("<INVSECLIST>");
                                text.o(statement.GetInvestment());
                                text.o(securityList.v());
                                text.o("</INVSECLIST>");
                                statement.SetInvestment(text.v());
                                statement.SetBillPay(securityList.v());
                            }
                        }

                    }
                }

                // Steps back out of the container before moving to the next index.
                this.Navigator.l("../");
            }

            return 0;
        }

        /*
            Parses the OFX server's response and converts all important fields into
            the result buffers.

            @param response
                Response received from the server.
        */
        public int ParseResponse(string response)
        {
            //  Clear internal parse tree for new content.
            this.Navigator.BeginDocument();
            this.Navigator.d(true);
            this.Navigator.j(true);
            this.Navigator.Y(true);

            //  Can now parse the response
            this.Navigator.RegisterTagNames();
            // X receives the raw response after RegisterTagNames, and "/" is passed to Navigator.l
            // before any lookup.
            this.Navigator.X(response);
            this.Navigator.l("/");

            //  Moves into the sign-on container.
            if (this.Navigator.P(""))
            {
                // The signon status is checked first, with restoreOriginalPosition true. A signon
                // error of any severity other than INFO or WARN throws 2001 before anything else
                // is read. A 3000 status sets MfaRequired, which later skips ParseStatements.
                this.CheckStatusCode("SIGNONMSGSRSV1/SONRS/", true);
                this.ReadElement(this.fiOrganization, (OfxReader)this.Navigator, "SIGNONMSGSRSV1/SONRS/FI/ORG", false);
                // "../FID" is relative, so it depends on the ORG lookup just before it. These two
                // reads must stay in this order.
                this.ReadElement(this.fiId, (OfxReader)this.Navigator, "../FID", false);

                // The SESSCOOKIE and ACCESSKEY paths begin at SIGNONMSGSRSV1, so "/OFX" is passed
                // to Navigator.l before them whenever an earlier read may have moved the
                // Navigator. fiOrganization and fiId are overwritten from the reply here, even
                // when the request had set them.
                if (this.fiOrganization.w() > 0 || this.fiId.w() > 0)
                {
                    this.Navigator.l("/OFX");
                }

                if (this.Navigator.P(""))
                {
                    this.ReadElement(this.sessionCookie, (OfxReader)this.Navigator, "SIGNONMSGSRSV1/SONRS/SESSCOOKIE", false);
                    this.Navigator.l("/OFX");
                }

                // accessKey, like sessionCookie above, is overwritten from the reply whether or
                // not the element exists. Whatever this leaves is what the next BuildRequest puts
                // in its signon slot.
                this.ReadElement(this.accessKey, (OfxReader)this.Navigator, "SIGNONMSGSRSV1/SONRS/ACCESSKEY", false);

                if (this.accessKey.w() > 0)
                {
                    this.Navigator.l("/OFX");
                }
            }

            //  Parse the MFA challenge element enclosure.
            if (this.Navigator.P(""))
            {
                // Entering this block sets MfaRequired. The next BuildRequest then carries the
                // challenge, and ParseStatements is skipped for this reply.
                this.MfaRequired = true;
                this.Navigator.l("");
                this.CheckStatusCode("MFACHALLENGETRNRS/", true);
                this.Navigator.l("");
                TextBuffer path = new TextBuffer();
                // Reads "[n]" children, with n taken from MfaAnswers.s() + 1 and recomputed after
                // each Add, until Navigator.P rejects the path. Each child is read by
                // MfaPhrase.ReadPhrase, and ".." returns to the parent.
                while (true)
                {
                    path.N("[");
                    path.c(this.MfaAnswers.s() + 1);
                    path.o("]");
                    if (!this.Navigator.P(path.v()))
                    {
                        break;
                    }
                    MfaPhrase phrase = new MfaPhrase();
                    this.MfaAnswers.Add(phrase);
                    MfaPhrase added = (MfaPhrase)this.MfaAnswers.u();
                    this.Navigator.l(path.v());
                    added.ReadPhrase(this.Navigator);

                    this.Navigator.l("..");
                }
            }

            //  Parse the individual transaction reponse packages.
            int result = 0;
            // An MFA reply, from either the 3000 status or the challenge block, yields 0 without
            // parsing statements.
            if (this.MfaRequired)
            {
                result = 0;
            }
            else
            {
                result = this.ParseStatements();
            }
            return result;
        }

        /// <summary>
        /// Hands request.I() to Wo.
        /// </summary>
        public void WriteRequestBody(TextBuffer request)
        {
            this.Wo(request.I());
        }

        /// <summary>
        /// Same as CheckStatusCode with restoreOriginalPosition false, so the Navigator is left at
        /// path afterwards.
        /// </summary>
        public int CheckStatus(string path)
        {
            int result = this.CheckStatusCode(path, false);

            return result;
        }

        /// <summary>
        /// Reads STATUS/CODE, SEVERITY and MESSAGE under path. It reports INFO and WARN statuses
        /// through OnStatusMessage and ServerMessage, and throws 2001 for any other nonzero code. A
        /// missing CODE leaves code at 0, so nothing is reported. For example, code 2000 with
        /// severity ERROR and no MESSAGE throws "OFX server error (2000): General error".
        /// </summary>
        public int CheckStatusCode(string path, bool restoreOriginalPosition)
        {
            //  Extract status value
            TextBuffer savedPath = new TextBuffer();
            // The starting point is captured with qv() before path is applied, so it can be handed
            // back at the end when restoreOriginalPosition is true.
            savedPath.N(this.Navigator.qv());

            if (this.l(path) > 0)
            {
                this.Navigator.l(path);
            }

            // With restoreOriginalPosition false, the capture is repeated after applying path, so
            // the final Navigator.l call keeps the Navigator at path.
            if (!restoreOriginalPosition)
            {
                savedPath.N(this.Navigator.qv());
            }

            int code = 0;
            string message = "";
            TextBuffer severity = new TextBuffer();
            TextBuffer text = new TextBuffer();

            // SEVERITY and MESSAGE are looked up with "../" from STATUS/CODE, so they rely on that
            // step having run. g converts the CODE text into code.
            if (this.Navigator.P("STATUS/CODE"))
            {
                this.Navigator.l("STATUS/CODE");
                code = this.g(this.Navigator.Z());
            }

            if (this.Navigator.P("../SEVERITY"))
            {
                this.Navigator.l("../SEVERITY");
                severity.o(this.Navigator.Z());
            }

            if (this.Navigator.P("../MESSAGE"))
            {
                this.Navigator.l("../MESSAGE");
                message = this.Navigator.Z();
            }

            else
            {
                // The built-in text from GetStatusMessage is used only when the reply has no
                // MESSAGE element.
                message = OfxSession.GetStatusMessage(code);
            }

            // 3000 sets MfaRequired before the error check, whatever its severity, so the flag is
            // recorded even when this status then throws.
            if (code == 3000)
            {
                this.MfaRequired = true;

            }
            if (code != 0)
            {
                // Severity names are compared through I. Anything other than INFO or WARN,
                // including a missing SEVERITY, is treated as an error.
                if (this.I(severity.v(), "INFO") == 0 || this.I(severity.v(), "WARN") == 0)
                {
                    text.o(severity.v());
                    text.o(": ");
                    text.o(message);
                    // For example, code 2028 with severity WARN and no MESSAGE sends "WARN:
                    // Requested element unknown (WARNING)..." to the listener and ServerMessage,
                    // and parsing continues.
                    this.OnStatusMessage(code, text.v());
                    this.ServerMessage.e(text);

                }

                else
                {
                    // Throwing here skips the position restore below, so the Navigator stays where
                    // the status lookups left it.
                    text.o("OFX server error (");
                    text.c(code);
                    text.o("): ");
                    text.o(message);
                    throw new OfxException2(2001, text.v());

                }
            }

            //  Restore parse tree position
            this.Navigator.l(savedPath.v());
            // Returns 0 whenever it returns; failures show up only as exceptions.
            return 0;
        }

        /// <summary>
        /// target is overwritten in both branches, so a value from an earlier lookup never
        /// survives. A missing path throws 2000 only when required is true. When the path is found,
        /// reader.l(path) runs before reading, so relative paths in later calls start from that
        /// element.
        /// </summary>
        public void ReadElement(TextBuffer target, OfxReader reader, string path, bool required)
        {
            if (reader.P(path))
            {
                reader.l(path);
                target.N(reader.Z());
            }

            else
            {
                if (required)
                {
                    throw new OfxException2(2000, "Expected element missing from server response.");
                }

                target.N("");
            }

        }

        /// <summary>
        /// Fallback text for server status codes, used by CheckStatusCode when the reply has no
        /// MESSAGE. Any code not listed returns "Unknown server error.".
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

        /// <summary>
        /// Passes aj() through d.I. The result feeds both the response log and the text SendRequest
        /// parses.
        /// </summary>
        public string ReadResponseText()
        {
            string text = this.d.I(this.aj());
            return text;
        }

        /// <summary>
        /// Only source, level and message reach the listener; details is dropped. Without a
        /// listener the event is ignored.
        /// </summary>
        public override void LogEvent(string source, int level, string message, string details)
        {
            if (this.listener != null)
            {
                this.listener.o(source, level, message);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can take over the INFO and WARN statuses raised by
        /// CheckStatusCode. The base version forwards code and message to listener.j when a
        /// listener exists.
        /// </summary>
        public virtual void OnStatusMessage(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.j(code, message);
            }

        }

        /// <summary>
        /// Used for the request and response debug traces; it passes no details on to LogEvent.
        /// </summary>
        public void LogTrace(string source, int level, string message)
        {
            this.LogEvent(source, level, message, "");
        }
    }
}
