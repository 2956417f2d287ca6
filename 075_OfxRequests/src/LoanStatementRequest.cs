/*
 * Builds an OFX loan statement request from an account id, an account type index, an optional
 * start and end date and an images flag, and reads the loan response back into balances, marketing
 * text, a transaction list and a closing list. A request runs through CreateLoanStatementRequest
 * or CreateLoanEndRequest, which fix the OFX version and statement type and check the account id
 * before SendRequest, and WriteStatements fills the six `~n~` placeholders of the template from
 * the current fields. ParseStatements walks the response with the base Navigator, picking the
 * statement branch from whichever transaction-response element is present. Request inputs survive
 * ClearState, while response values are wiped by it and by ResetSession.
 */
namespace OfxRequests {
	internal sealed class LoanStatementRequest : OfxSession {

		/// <summary>
		/// Index into AccountTypes, kept in the range 0 to 8 by SetAccountType and set from the
		/// response by ParseStatements.
		/// </summary>
		private int	accountType = 0;

		private OfxWriter requestTemplate = new OfxWriter();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer startDate = new TextBuffer();
		private TextBuffer endDate = new TextBuffer();
		private TextBuffer availableBalance = new TextBuffer();
		private TextBuffer availableBalanceDate = new TextBuffer();
		private TextBuffer availableBalanceDateText = new TextBuffer();
		private TextBuffer principalBalance = new TextBuffer();
		private TextBuffer principalBalanceDate = new TextBuffer();
		private TextBuffer principalBalanceDateText = new TextBuffer();
		private TextBuffer ytdPrincipal = new TextBuffer();
		private TextBuffer ltdPrincipal = new TextBuffer();
		private TextBuffer marketingInfo = new TextBuffer();
		private TextBuffer currency = new TextBuffer();

		/// <summary>
		/// Nine OFX loan account type names; the position of a name is the value stored in
		/// accountType, so SetAccountType(2) writes MORTGAGE into the request.
		/// </summary>
		private static string[]  AccountTypes = new string[]{"AUTO", "CONSUMER", "MORTGAGE", "COMMERCIAL", "STUDENT", "MILITARY", "SMB", "CONSTR ", "HOMEEQUITY"};

		private StatusListener listener = null;
		private EntryList transactions = new EntryList();
		private EntryList closings = new EntryList();

		/// <summary>
		/// The listener is kept only when the owner is a StatusListener; otherwise LogEvent and
		/// OnStatusMessage do nothing.
		/// </summary>
		public LoanStatementRequest(object owner, object context): base(owner, context) {

			if (owner is StatusListener) {
				this.listener = (StatusListener)owner;
			}
			// An OfxException2 raised while resetting the fields is handed to N instead of
			// escaping the constructor.
			try {
				this.Initialize();
			} catch (OfxException2 error) {
				this.N(error);
			}
		}

		public void SetAppId(string value) {
			// Stores the value as the loan account id, the field ValidateRequest requires.
			this.accountId.N(value);
		}

		public void SetAccountType(int value) {
			// Rejects anything outside 0 to 8 with code 202 so that AccountTypes can be indexed
			// without a range check later.
			if (value < 0 || value >= 9) {
				throw new OfxException2(202, "AccountType is invalid.");
			}
			this.accountType = value;
		}

		public int SetEndDate(string value) {
			this.ReadDate(this.endDate, value);
			return 0;
		}

		/// <summary>
		/// Stores the value as the request start date, which becomes the DTSTART element.
		/// </summary>
		public int SetUserCred1(string value) {
			this.ReadDate(this.startDate, value);
			return 0;
		}

		public string GetAccountId() {
			return this.accountId.v();
		}

		/// <summary>
		/// Returns the currency read from CURDEF in the response.
		/// </summary>
		public string GetAppId() {
			return this.currency.v();
		}

		public string GetMarketingInfo() {
			return this.marketingInfo.v();
		}

		public string GetPrincipalBalance() {
			return this.FormatAmount(this.principalBalance.v());
		}
		public string GetYtdPrincipal() {
			return this.FormatAmount(this.ytdPrincipal.v());
		}
		public string GetLtdPrincipal() {
			return this.FormatAmount(this.ltdPrincipal.v());
		}
		/// <summary>
		/// Returns the available balance passed through FormatAmount.
		/// </summary>
		public string GetUserPassword() {
			return this.FormatAmount(this.availableBalance.v());
		}
		/// <summary>
		/// Returns the principal balance date from DTASOF, formatted through its text buffer.
		/// </summary>
		public string GetClientUId() {
			return this.FormatDateText(this.principalBalanceDateText, this.principalBalanceDate.v());
		}
		public string GetUserId() {
			return this.FormatDateText(this.availableBalanceDateText, this.availableBalanceDate.v());
		}

		/// <summary>
		/// Returns the live transaction list filled by ParseStatements, so ClearState empties what
		/// a caller holds.
		/// </summary>
		public EntryList GetFiOrganization() {
			return this.transactions;
		}
		public EntryList GetAuthToken() {
			return this.closings;
		}

		private void Initialize() {
			this.ResetFields();
		}

		private int PrepareTemplate() {
			int	result;

			// Statement type 0 gets the LOANSTMTTRNRQ template; its placeholders 0 to 5 are
			// transaction id, account id, account type, start tag, end tag and image tag, with the
			// date tags placed before INCLUDE.
			if (this.GetStatementType() == 0) {
				this.requestTemplate.l("<LOANSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<LOANSTMTRQ>\r\n<LOANACCTFROM>\r\n<LOANACCTID>~1~</LOANACCTID>\r\n<LOANACCTTYPE>~2~</LOANACCTTYPE>\r\n</LOANACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~5~</LOANSTMTRQ>\r\n</LOANSTMTTRNRQ>\r\n");
			} else if (this.GetStatementType() == 1) {
				this.requestTemplate.l("");
			}
			result = 0;
			return result;
		}

		private void ResetFields() {
			this.SetAppId("");
			// Index 0 is in range, so this call cannot throw here.
			this.SetAccountType(0);
			this.SetEndDate("");
			this.SetUserCred1("");
			this.ClearState();
		}

		/// <summary>
		/// Clears only response-side values; the account id, type and dates set for a request are
		/// left in place.
		/// </summary>
		override public int ClearState() {
			this.availableBalance.N("");
			this.availableBalanceDate.N("");
			this.principalBalance.N("");
			this.principalBalanceDate.N("");
			this.ytdPrincipal.N("");
			this.ltdPrincipal.N("");
			this.marketingInfo.N("");
			this.currency.N("");
			this.transactions.Clear();
			this.closings.Clear();
			return base.ClearState();
		}

		override public void ResetSession() {

			// ResetFields already calls ClearState, so the response values are cleared before the
			// base session resets.
			this.ResetFields();
			base.ResetSession();
		}

		private void ValidateRequest() {
			// Throws code 2000 when the check on the account id yields 0, stopping the request
			// before it is sent.
			if (((OfxDocument)this).l(this.GetAccountId()) == 0) {
				throw new OfxException2(2000, "Missing required field: Loan Account Number is missing in the request.");
			}
		}

		override public void WriteStatements(TextBuffer output, bool wrapped) {

			this.PrepareTemplate();
			string[]	 values = new string[6];
			this.AppendRequestId(this.RequestId);
			values[0] = this.RequestId.v();
			values[1] = this.GetAccountId();
			values[2] = AccountTypes[this.accountType];
			TextBuffer	start = new TextBuffer();
			// The start tag is emitted only for a non-empty date; with an empty date placeholder 3
			// becomes an empty string and the tag is left out.
			if (this.startDate.w() > 0) {
				start.N("<DTSTART>");
				start.o(this.startDate.v());
				start.o("</DTSTART>");
				start.o("\r\n");
			}
			values[3] = start.v();
			TextBuffer	end = new TextBuffer();
			if (this.endDate.w() > 0) {
				end.N("<DTEND>");
				end.o(this.endDate.v());
				end.o("</DTEND>");
				end.o("\r\n");
			}
			values[4] = end.v();
			TextBuffer	images = new TextBuffer();
			if (this.GetIncludeImages()) {
				if (this.GetStatementType() == 0) {
					images.N("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				} else if (this.GetStatementType() == 1) {
					images.N("");
				}
			}
			values[5] = images.v();
			if (wrapped) {
				output.o("");
			}
			// The six values fill the template placeholders in order, with the last argument being
			// the inverse of the wrapped flag.
			this.requestTemplate.c(output, values, 6, !wrapped);
			if (wrapped) {
				output.o("");
			}
		}

		public int CreateLoanStatementRequest() {
			// Version 211 and statement type 0 must be set before SendRequest, since
			// WriteStatements chooses its template from the statement type.
			this.SetOfxVersion("211");
			this.SetStatementType(0);
			this.ValidateRequest();
			return this.SendRequest();
		}

		public int CreateLoanEndRequest() {
			this.SetOfxVersion("211");
			this.SetStatementType(1);
			this.ValidateRequest();
			return this.SendRequest();
		}

		override public int ParseStatements() {
		 	int	result = 0;
			TextBuffer typeText = new TextBuffer();
		 	TextBuffer	path;
		 	StatementTransaction	transaction, lastTransaction;
		 	StatementEntry closing, lastClosing;
		 	int	i, ret;

			// Enters the loan message set when it wraps the response; otherwise the navigator
			// stays where it is.
			if (base.Navigator.P("LOANMSGSRSV1")) {
				base.Navigator.l("LOANMSGSRSV1");
			}
			// If neither response element is present, the statement type keeps its earlier value.
			if (base.Navigator.P("LOANSTMTTRNRS/")) {
				this.SetStatementType(0);
			} else if (base.Navigator.P("LOANSTMTENDTRNRS/")) {
				this.SetStatementType(1);
			}
		 	path = new TextBuffer();
			if (this.GetStatementType() == 0) {
				if (this.I(base.Navigator.f(), "LOANSTMTTRNRS") == 0) {
					this.CheckStatus("");
				} else {
					this.CheckStatus("");
				}
				// The relative paths are written as if each read leaves the navigator on the
				// element it read, so these reads must stay in this order.
				this.ReadElement(this.currency, base.Navigator, "LOANSTMTRS/CURDEF", true);
				this.ReadElement(typeText, base.Navigator, "../LOANACCTFROM/LOANACCTTYPE", true);
				this.ReadElement(this.accountId, base.Navigator, "../LOANACCTID", true);
				this.ReadElement(this.principalBalance, base.Navigator, "../../PRINBAL/BALAMT", true);
				this.ReadElement(this.principalBalanceDate, base.Navigator, "../DTASOF", true);
				this.ReadElement(this.ytdPrincipal, base.Navigator, "../PRINYTD", false);
				this.ReadElement(this.ltdPrincipal, base.Navigator, "../PRINLTD", false);
				
				base.Navigator.l("../..");
				// When AVAILBAL is absent both fields are emptied so values from an earlier
				// response do not remain.
				if (base.Navigator.P("AVAILBAL")) {
					this.ReadElement(this.availableBalance, base.Navigator, "AVAILBAL/BALAMT", true);
					this.ReadElement(this.availableBalanceDate, base.Navigator, "../DTASOF", true);
					base.Navigator.l("../..");
				} else {
					this.availableBalance.N("");
					this.availableBalanceDate.N("");
				}

				if (base.Navigator.P("MKTGINFO")) {
					this.ReadElement(this.marketingInfo, base.Navigator, "MKTGINFO", false);
					base.Navigator.l("..");
				}
				if (base.Navigator.P("LOANTRANLIST")) {
					base.Navigator.l("LOANTRANLIST");
					this.ReadElement(this.startDate, base.Navigator, "DTSTART", true);
			 		this.ReadElement(this.endDate, base.Navigator, "../DTEND", true);
					base.Navigator.l("..");
			 		for (;;) {
				 		path.N("");
				 		// The index is the current count plus one, so the first pass asks for item
				 		// 1 and the loop stops at the first index the navigator cannot find.
				 		path.c(this.transactions.s()+1);
				 		path.o("]");
		 				if (!base.Navigator.P(path.v())) {
			 				break;
			 			}
						transaction = new StatementTransaction();
						this.transactions.Add(transaction);
						// The entry is added to the list before it parses, so the navigator step
						// back up after each item returns to the list element for the next index.
						lastTransaction = (StatementTransaction)this.transactions.u();
					 	base.Navigator.l(path.v());
						lastTransaction.Parse(base.Navigator, this);
						base.Navigator.l("..");	
			 		}
					base.Navigator.l("..");
				}
				base.Navigator.l("..");
			} else if (this.GetStatementType() == 1) {
				if (this.I(base.Navigator.f(), "LOANSTMTENDTRNRS") == 0) {
					this.CheckStatus("");
				} else {
					this.CheckStatus("");
				}
				this.ReadElement(this.currency, base.Navigator, "LOANSTMTENDRS/CURDEF", true);
				this.ReadElement(typeText, base.Navigator, "../LOANACCTFROM/LOANACCTTYPE", true);
				this.ReadElement(this.accountId, base.Navigator, "../LOANACCTID", true);
				base.Navigator.l("..");
		 		for (;;) {
			 		// Builds LOANCLOSING[1], LOANCLOSING[2] and so on until one is missing,
			 		// reading each into a new StatementEntry.
			 		path.N("LOANCLOSING[");
			 		path.c(this.closings.s()+1);
			 		path.o("]");
	 				if (!base.Navigator.P(path.v())) {
		 				break;
		 			}
					closing = new StatementEntry();
					this.closings.Add(closing);
					lastClosing = (StatementEntry)this.closings.u();
				 	base.Navigator.l(path.v());
					lastClosing.ReadFrom(base.Navigator, this);
					base.Navigator.l("..");	
		 		}
				base.Navigator.l("..");
			}
		 	
		 	// Maps the LOANACCTTYPE text to its index, so STUDENT gives 4; text that matches no
		 	// name leaves accountType unchanged.
		 	for (i = 0; i < 9; i++) {
		 		if (typeText.X(AccountTypes[i])) {
		 			this.accountType = i;
		 			break;
		 		}
		 	}
			// The result is never changed above, so parsing always returns 0 here.
			ret = result;
			return ret;
		}

		override protected internal string GetSetting(IOfxSetting setting) {
			string value;
			// MarketingInfo, CorrectFITID and CorrectAction are served here, and any other setting
			// goes to the base class.
			if (setting.B("MarketingInfo")) {
				if (setting.T()) {
					value = this.GetMarketingInfo();
				} else {
					value = "";
				}
			} else if (setting.B("CorrectFITID")) {
				if (setting.T()) {
					// The transaction is picked by the index from d(); an empty string comes back
					// when T() is false.
					value = ((StatementTransaction)this.transactions.l(setting.d())).GetCorrectFitId();
				} else {
					value = "";
				}
			} else if (setting.B("CorrectAction")) {
				if (setting.T()) {
					value = ((StatementTransaction)this.transactions.l(setting.d())).GetCorrectAction();
				} else {
					value = "";
				}
			} else {
				value = base.GetSetting(setting);
			}
			return value;
		}
		
		override public void LogEvent(string message, int level, string category, string detail) {

			if (this.listener != null) {
				// Only the message, level and category reach the listener; the detail argument is
				// dropped.
				this.listener.S(message, level, category);
			}
		}
		override public void OnStatusMessage(int code, string message) {

			if (this.listener != null) {
				this.listener.C(code, message);
			}
		}

	}
}
