/*
 * Builds and reads OFX loan statement messages: the setters fill account and date buffers, and
 * WriteTransactions fills a tagged template with those values to form the request body.
 * ParseAccountEntries walks a response through Navigator and fills the balance buffers and the
 * transactions and closings lists, which the getters then return. Statement type 0 covers
 * LOANSTMTRS with transactions, and type 1 covers LOANSTMTENDRS with LOANCLOSING entries. The
 * public GetStatementType and IsIncludeImages methods set that type and submit the request, so
 * code inside the class reads the base versions explicitly.
 */
namespace OfxStatements {
	internal sealed class LoanStatementRequest : OfxRequest {
		private int accountType;
		private OfxWriter requestTemplate = new OfxWriter();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer startDate = new TextBuffer();
		private TextBuffer endDate = new TextBuffer();
		private TextBuffer availableBalance = new TextBuffer();
		private TextBuffer availableBalanceDate = new TextBuffer();
		private TextBuffer availableBalanceDateText = new TextBuffer();
		private TextBuffer principalBalance = new TextBuffer();
		private TextBuffer balanceDate = new TextBuffer();
		private TextBuffer balanceDateText = new TextBuffer();
		private TextBuffer principalYearToDate = new TextBuffer();
		private TextBuffer principalLifeToDate = new TextBuffer();
		private TextBuffer marketingInfo = new TextBuffer();
		private TextBuffer currencyCode = new TextBuffer();
		/// <summary>
		/// Stays null unless the owner is a ResponseHandler, and in that case the Notify overrides
		/// send nothing.
		/// </summary>
		private ResponseHandler handler = null;
		private ItemList transactions = new ItemList();
		private ItemList closings = new ItemList();
		public LoanStatementRequest(object owner, object context) : base(owner, context) {
			bool noHandler = !(owner is ResponseHandler);
			if (!noHandler) {
				handler = (ResponseHandler) owner;
			}
			try {
				Initialize();
			}
			catch (OfxException error) {
				h(error);
			}
		}
		public void SetAccountId(string value) {
			accountId.T(value);
		}
		/// <summary>
		/// The value is an index into AccountTypes, so it must be from 0 to 8. For example, 2 is
		/// written as MORTGAGE, and 9 or -1 throws error 202.
		/// </summary>
		public void SetAccountType(int value) {
			bool isValid = value >= 0 && value < 9;
			if (!isValid) {
				throw new OfxException(202, "AccountType is invalid.");
			}
			accountType = value;
		}
		/// <summary>
		/// The text goes through ParseDate into endDate, and the return value is always 0.
		/// </summary>
		public int SetEndDate(string value) {
			ParseDate(endDate,value);
			int result = 0;
			return result;
		}
		public int SetStartDate(string value) {
			ParseDate(startDate,value);
			int result = 0;
			return result;
		}
		public string ReadTicks() {
			string result = accountId.W();
			return result;
		}
		public string GetCurrencyCode() {
			string result = currencyCode.W();
			return result;
		}
		public string GetServerUrl() {
			string result = marketingInfo.W();
			return result;
		}
		/// <summary>
		/// Returns the principal balance run through FormatCurrency. GetAppId, GetAppVersion and
		/// GetOfxVersion do the same for the year-to-date, life-to-date and available balances.
		/// </summary>
		public string GetFiOrgName() {
			string result = FormatCurrency(principalBalance.W());
			return result;
		}
		public string GetAppId() {
			string result = FormatCurrency(principalYearToDate.W());
			return result;
		}
		public string GetAppVersion() {
			string result = FormatCurrency(principalLifeToDate.W());
			return result;
		}
		public string GetOfxVersion() {
			string result = FormatCurrency(availableBalance.W());
			return result;
		}
		/// <summary>
		/// Pairs the balance date with its text buffer through FormatDateValue. GetPassword does
		/// the same for the available balance date.
		/// </summary>
		public string GetUserId() {
			string result = FormatDateValue(balanceDateText,balanceDate.W());
			return result;
		}
		public string GetPassword() {
			string result = FormatDateValue(availableBalanceDateText,availableBalanceDate.W());
			return result;
		}
		/// <summary>
		/// Returns the transactions field itself, so anything added through it is what
		/// ResolveParameter indexes into.
		/// </summary>
		public ItemList GetSessionCookie() {
			ItemList result = transactions;
			return result;
		}
		public ItemList GetClientUid() {
			ItemList result = closings;
			return result;
		}
		private void Initialize() {
			ResetFields();
		}
		/// <summary>
		/// Chosen by the base statement type. For type 0 the placeholders ~0~ to ~5~ line up with
		/// the values array in WriteTransactions: the transaction id, account id, account type
		/// name, optional DTSTART and DTEND, and the image flag. Type 1 gets an empty template. The
		/// method always returns 0.
		/// </summary>
		private int PrepareTemplate() {
			int result;
			bool skip = !(base.GetStatementType() == 0);
			if (!skip) {
				requestTemplate.I("<" + "LOANSTMTTRNRQ" + ">\r\n<" + "TRNUID" + ">~0~</" + "TRNUID" + ">\r\n<" + 
					"LOANSTMTRQ" + ">\r\n<" + "LOANACCTFROM" + ">\r\n<" + "LOANACCTID" + ">~1~</" + 
					"LOANACCTID" + ">\r\n<" + "LOANACCTTYPE" + ">~2~</" + "LOANACCTTYPE" + ">\r\n</" + 
					"LOANACCTFROM" + ">\r\n<" + "INCTRAN" + ">\r\n~3~~4~<" + "INCLUDE" + ">Y</" + 
					"INCLUDE" + ">\r\n</" + "INCTRAN" + ">\r\n~5~</" + "LOANSTMTRQ" + ">\r\n</" + "LOANSTMTTRNRQ" + 
					">\r\n");
			} else {
				skip = !(base.GetStatementType() == 1);
				if (!skip) {
					requestTemplate.I("");
				}
			}
			result = 0;
			return result;
		}
		/// <summary>
		/// SetAccountType(0) cannot throw here, so Initialize gets past this step. The reset ends
		/// with ClearResponseState so that a new session starts with no balances or transactions.
		/// </summary>
		private void ResetFields() {
			SetAccountId("");
			SetAccountType(0);
			SetEndDate("");
			SetStartDate("");
			ClearResponseState();
		}
		public override int ClearResponseState() {
			availableBalance.T("");
			availableBalanceDate.T("");
			principalBalance.T("");
			balanceDate.T("");
			principalYearToDate.T("");
			principalLifeToDate.T("");
			marketingInfo.T("");
			currencyCode.T("");
			transactions.Clear();
			int result = base.ClearResponseState();
			return result;
		}
		public override void ClearSession() {
			ResetFields();
			base.ClearSession();
		}
		/// <summary>
		/// Throws error 2000 when x returns 0 for the account id. Both submit methods call this
		/// before SubmitRequest.
		/// </summary>
		private void ValidateAccountId() {
			bool hasAccount = !(((ParserBase) this).x(ReadTicks())==0);
			if (!hasAccount) {
				throw new OfxException(2000, "Missing required field: Loan Account Number is missing in the request.");
			}
		}
		/// <summary>
		/// The template is rebuilt and a new RandomUuid is written on every call, so each request
		/// gets its own transaction id.
		/// </summary>
		public override void WriteTransactions(TextBuffer output, bool wrap) {
			PrepareTemplate();
			string[] values = new string[6];
			WriteUuid(RandomUuid);
			values[0] = RandomUuid.W();
			values[1] = ReadTicks();
			values[2] = AccountTypes[accountType];
			TextBuffer start = new TextBuffer();
			// DTSTART is added only when startDate.r() is positive, otherwise ~3~ becomes empty.
			// DTEND below follows the same rule.
			if (startDate.r() > 0) {
				start.T("<DTSTART>");
				start.p(startDate.W());
				start.p("</DTSTART>");
				start.p("\r\n");
			}
			values[3] = start.W();
			TextBuffer end = new TextBuffer();
			if (endDate.r() > 0) {
				end.T("<DTEND>");
				end.p(endDate.W());
				end.p("</DTEND>");
				end.p("\r\n");
			}
			values[4] = end.W();
			TextBuffer images = new TextBuffer();
			// The image flag is added only for type 0 with images on, and it goes into the ~5~
			// slot after INCTRAN.
			if (base.IsIncludeImages()) {
				if (base.GetStatementType() == 0) {
					images.T("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
				else if (base.GetStatementType() == 1) {
					images.T("");
				}
			}
			values[5] = images.W();
			if (wrap) {
				output.p("");
			}
			// The template receives the six values and the negation of wrap.
			requestTemplate.W(output, values, 6, !wrap);
			if (wrap) {
				output.p("");
			}
		}
		/// <summary>
		/// Hides the base member of the same name and submits a type-0 request for OFX version 211.
		/// The account id check runs before submission.
		/// </summary>
		public int GetStatementType() {
			SetOfxVersion("211");
			SetStatementType(0);
			ValidateAccountId();
			int result = SubmitRequest();
			return result;
		}
		/// <summary>
		/// Like GetStatementType, but it submits type 1, the closing request.
		/// </summary>
		public int IsIncludeImages() {
			SetOfxVersion("211");
			SetStatementType(1);
			ValidateAccountId();
			int result = SubmitRequest();
			return result;
		}
		public override int ParseAccountEntries() {
			int result = 0;
			TextBuffer typeText = new TextBuffer();
			if (Navigator.e("")) {
				Navigator.bb("");
			}
			if (Navigator.e("")) {
				SetStatementType(0);
			}
			else if (Navigator.e("")) {
				SetStatementType(1);
			}
			TextBuffer path = new TextBuffer();
			// The ReadElement paths are relative, so each read moves Navigator, and the order of
			// the reads matters. For example, after CURDEF, "../LOANACCTFROM/LOANACCTTYPE" goes up
			// one level and then down, and the later bb("../..") calls go back up to the statement
			// level.
			if (base.GetStatementType() == 0) {
				if (a(Navigator.F(), "") == 0) {
					ReadStatusBlock("");
				}
				else {
					ReadStatusBlock("");
				}
				ReadElement(currencyCode, Navigator, "" + "LOANSTMTRS" + "/" + "CURDEF" + "", true);
				ReadElement(typeText, Navigator, "../LOANACCTFROM/LOANACCTTYPE", true);
				ReadElement(accountId, Navigator, "../LOANACCTID", true);
				ReadElement(principalBalance, Navigator, "../../PRINBAL/BALAMT", true);
				ReadElement(balanceDate, Navigator, "../DTASOF", true);
				ReadElement(principalYearToDate, Navigator, "../PRINYTD", false);
				ReadElement(principalLifeToDate, Navigator, "../PRINLTD", false);
				Navigator.bb("" + ".." + "" + "/" + "" + ".." + "");
				if (Navigator.e("" + "AVAILBAL" + "")) {
					ReadElement(availableBalance, Navigator, "AVAILBAL/BALAMT", true);
					ReadElement(availableBalanceDate, Navigator, "../DTASOF", true);
					Navigator.bb("" + ".." + "" + "/" + "" + ".." + "");
				}
				else {
					availableBalance.T("");
					availableBalanceDate.T("");
				}
				if (Navigator.e("" + "MKTGINFO" + "")) {
					ReadElement(marketingInfo, Navigator, "MKTGINFO", false);
					Navigator.bb("" + ".." + "");
				}
				if (Navigator.e("" + "LOANTRANLIST" + "")) {
					Navigator.bb("" + "LOANTRANLIST" + "");
					ReadElement(startDate, Navigator, "DTSTART", true);
					ReadElement(endDate, Navigator, "../DTEND", true);
					Navigator.bb("" + ".." + "");
					// Items are read one by one. The path index is the list count plus one, so the
					// first pass asks for STMTTRN[1], and the loop ends when Navigator.e fails for
					// the next index. Each record parses while Navigator is inside its element,
					// and bb("..") then steps back out.
					while (true) {
						path.T("" + "STMTTRN" + "[");
						path.W(transactions.d() + 1);
						path.p("]");
						if (!Navigator.e(path.W())) {
							break;
						}
						TransactionRecord added = new TransactionRecord();
						transactions.Add(added);
						TransactionRecord record = (TransactionRecord) transactions.v();
						Navigator.bb(path.W());
						record.Parse((OfxReader) Navigator, (OfxRequest) this);
						Navigator.bb("" + ".." + "");
					}
					Navigator.bb("" + ".." + "");
				}	
				Navigator.bb("" + ".." + "");
			}
			else if (base.GetStatementType() == 1) {
				if (a(Navigator.F(), "") == 0) {
					ReadStatusBlock("");
				}
				else {
					ReadStatusBlock("");
				}
				ReadElement(currencyCode, Navigator, "" + "LOANSTMTENDRS" + "/" + "CURDEF" + "", true);
				ReadElement(typeText, Navigator, "../LOANACCTFROM/LOANACCTTYPE", true);
				ReadElement(accountId, Navigator, "../LOANACCTID", true);
				Navigator.bb("" + ".." + "");
				// Works the same way as the transaction loop, but uses LOANCLOSING[n] and
				// AccountStatement.Load.
				while (true) {
					path.T("" + "LOANCLOSING" + "[");
					path.W(closings.d() + 1);
					path.p("]");
					if (!Navigator.e(path.W())) {
						break;
					}
					AccountStatement added = new AccountStatement();
					closings.Add(added);
					AccountStatement statement = (AccountStatement) closings.v();
					Navigator.bb(path.W());
					statement.Load(Navigator, this);
					Navigator.bb("" + ".." + "");
				}
				Navigator.bb("" + ".." + "");
			}	
			// Sets accountType to the first AccountTypes entry that typeText matches through l. If
			// none match, the previous accountType stays.
			int index = 0;
			while (index < 9) {
				if (typeText.l(AccountTypes[index])) {
					accountType = index;
					break;
				}
				index++;
			}
			int parsed = result;
			return parsed;
		}
		/// <summary>
		/// MarketingInfo returns the marketingInfo buffer. CorrectFITID and CorrectAction read a
		/// transaction at index request.T(). A known name with a false request.r() returns an empty
		/// string, and any other name goes to the base class.
		/// </summary>
		protected internal override string ResolveParameter(CorrectionRequest request) {
			if (request.I("" + "MarketingInfo" + "")) {
				if (request.r()) {
					return GetServerUrl();
				}
			}
			else if (request.I("" + "CorrectFITID" + "")) {
				if (request.r()) {
					return ((TransactionRecord) transactions.Q(request.T())).GetCorrectFitId();
				}
			}
			else if (request.I("" + "CorrectAction" + "")) {
				if (request.r()) {
					return ((TransactionRecord) transactions.Q(request.T())).GetCorrectAction();
				}
			}
			else {
				return base.ResolveParameter(request);
			}
			return "";
		}
		/// <summary>
		/// Only source, code and message are forwarded, and detail is dropped.
		/// </summary>
		public override void NotifyStatus(string source, int code, string message, string detail) {
			bool noHandler = handler == null;
			if (!noHandler) {
				handler.U(source, code, message);
			}
		}
		public override void NotifyMessage(int code, string message) {
			bool noHandler = handler == null;
			if (!noHandler) {
				handler.m(code, message);
			}
		}
		/// <summary>
		/// Nine LOANACCTTYPE names, indexed by accountType. The bounds in SetAccountType and the
		/// parse loop depend on this count.
		/// </summary>
		private static string[] AccountTypes = new string[] {
			"" + "AUTO" + "", "" + "CONSUMER" + "", "" + "MORTGAGE" + "", "" + "COMMERCIAL" + "", 
			"" + "STUDENT" + "", "" + "MILITARY" + "", "" + "SMB" + "", "" + "CONSTR " + "", 
			"" + "HOMEEQUITY" + ""};
	}
}
