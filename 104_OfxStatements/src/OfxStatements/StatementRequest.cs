/*
 * Builds and submits an OFX bank statement request and parses the response into balances,
 * currency, transactions and closing entries. The request is either a full statement (type 0) or
 * an end-of-statement closing request (type 1). Setters store the bank id, account id, account
 * type index, date range and the bank-id-required flag, and GetNewPassword and GetStatementType
 * each pick a statement type, validate and submit. WriteTransactions fills the version-specific
 * template from those inputs. ParseAccountEntries reads the response back and overwrites the
 * account fields and dates with what the server returned, while notifications go to an optional
 * StatementCallback.
 */
using System;

namespace OfxStatements
{
	internal sealed class StatementRequest : OfxRequest
	{
		/// <summary>
		/// Index into AccountTypes, kept within 0 to 3 by SetAccountType; ParseAccountEntries may
		/// also set it from the response.
		/// </summary>
		private int accountType;
		/// <summary>
		/// Set by SetServerUrl and returned by GetAccountId. It fills the account id marker and is
		/// always required by ValidateFields.
		/// </summary>
		private TextBuffer accountId = new TextBuffer();
		/// <summary>
		/// Set by SetFiId and returned by GetServerUrl. It fills the bank id marker and is required
		/// only while bankIdRequired is true.
		/// </summary>
		private TextBuffer bankId = new TextBuffer();
		private TextBuffer startDate = new TextBuffer();
		private TextBuffer reservedStart = new TextBuffer();
		/// <summary>
		/// Set by SetRequireCurrency and read by ReadTicks; ResolveParameter also reads and writes
		/// it as the BankIdPresent parameter.
		/// </summary>
		private bool bankIdRequired;
		private TextBuffer endDate = new TextBuffer();
		private TextBuffer reservedEnd = new TextBuffer();
		private TextBuffer availableBalance = new TextBuffer();
		private TextBuffer availableBalanceDate = new TextBuffer();
		/// <summary>
		/// This buffer and ledgerDateBuffer are the work buffers that GetUserId and GetOfxVersion
		/// hand to FormatDateValue.
		/// </summary>
		private TextBuffer availableDateBuffer = new TextBuffer();
		private TextBuffer ledgerBalance = new TextBuffer();
		private TextBuffer ledgerBalanceDate = new TextBuffer();
		private TextBuffer ledgerDateBuffer = new TextBuffer();
		private TextBuffer currency = new TextBuffer();
		private OfxWriter template = new OfxWriter();
		/// <summary>
		/// The array order defines the account type index: 0 is CHECKING, 1 SAVINGS, 2 MONEYMRKT
		/// and 3 CREDITLINE.
		/// </summary>
		private static string[] AccountTypes = new string[]
		{
			"CHECKING",
			"SAVINGS",
			"MONEYMRKT",
			"CREDITLINE"
		};
		private StatementCallback callback = null;
		private ItemList transactions = new ItemList();
		private ItemList closings = new ItemList();
		/// <summary>
		/// The first argument is also kept as the callback when it implements StatementCallback.
		/// Initialization failures go to HandleException, and the constructor still returns.
		/// </summary>
		public StatementRequest(object aa, object ab) : base(aa, ab)
		{
            bool ae = !(aa is StatementCallback);
            if (!ae)
            {
                this.callback = (StatementCallback)aa;
            }

			try
			{
				// Set the initial values in the class variables to the defaults.
				this.Initialize();
			}
			catch(OfxException exception)
			{
				this.HandleException(exception);
				return; 
			}
		}
		public void SetServerUrl(string aa)
        {
			this.accountId.Set(aa);
		}
		public void SetAccountType(int aa)
        {
			bool ab = aa < 0 || aa > 3;
			if (ab)
			{
				throw new OfxException(202, "AccountType is invalid.");
			}
			this.accountType = aa;
		}
		public void SetFiId(string aa)
        {
			this.bankId.Set(aa);
		}
		/// <summary>
		/// Parses into endDate, while SetAppVersion below fills startDate the same way; both always
		/// return 0.
		/// </summary>
		public int SetAppId(string aa)
        {
			this.ParseDate(this.endDate, aa);
			int ab = 0;
			return ab;
		}
		public int SetAppVersion(string aa)
        {
			this.ParseDate(this.startDate, aa);
			int ab = 0;
			return ab;
		}
		public int SetRequireCurrency(bool aa)
        {
			this.bankIdRequired = aa;
			int ab = 0;
			return ab;
		}
		public bool ReadTicks()
        {
			bool aa = this.bankIdRequired;
			return aa;
		}
		public string GetAccountId()
        {
			string aa = this.accountId.GetString();
			return aa;
		}
		public string GetServerUrl()
        {
			string aa = this.bankId.GetString();
			return aa;
		}
		public string GetFiOrgName()
        {
			string aa = this.currency.GetString();
			return aa;
		}
		/// <summary>
		/// The balance getters pass the stored amount through FormatCurrency: GetAppId gives the
		/// ledger balance and GetAppVersion the available balance.
		/// </summary>
		public string GetAppId()
        {
			string aa = this.FormatCurrency(this.ledgerBalance.GetString());
			return aa;
		}
		public string GetAppVersion()
        {
			string aa = this.FormatCurrency(this.availableBalance.GetString());
			return aa;
		}
		/// <summary>
		/// The date getters each format through FormatDateValue with their own buffer:
		/// GetOfxVersion for the ledger balance date and GetUserId for the available balance date.
		/// </summary>
		public string GetOfxVersion()
        {
			string aa = this.FormatDateValue(this.ledgerDateBuffer, this.ledgerBalanceDate.GetString());
			return aa;
		}
		public string GetUserId()
        {
			string aa = this.FormatDateValue(this.availableDateBuffer, this.availableBalanceDate.GetString());
			return aa;
		}
		public ItemList GetPassword()
        {
			ItemList aa = this.transactions;
			return aa;
		}
		public ItemList GetSessionCookie()
        {
			ItemList aa = this.closings;
			return aa;
		}
		private void Initialize()
        {
			this.ResetFields();
		}
		/// <summary>
		/// Chooses the template from the version's first character and base.GetStatementType(). The
		/// version-1 end-statement template has no ~6~ marker, so the image fragment is never
		/// written there, and an unmatched version keeps the previous template.
		/// </summary>
		private int LoadTemplate()
		{
			if (base.OfxVersion.StartsWith("1"))
			{
				if (base.GetStatementType() == 0)
				{
					this.template.SetTemplate("");
				}
				else
				{
					if (base.GetStatementType() == 1)
					{
						this.template.SetTemplate("<STMTENDTRNRQ>\r\n<TRNUID>~0~\r\n<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~\r\n<ACCTID>~2~\r\n<ACCTTYPE>~3~\r\n</BANKACCTFROM>\r\n~4~~5~</STMTENDRQ>\r\n</STMTENDTRNRQ>\r\n");
					}
				}
			}
			else
			{
				if (base.OfxVersion.StartsWith("2"))
				{
					if (base.GetStatementType() == 0)
					{
						this.template.SetTemplate("<STMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<STMTRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~</BANKID>\r\n<ACCTID>~2~</ACCTID>\r\n<ACCTTYPE>~3~</ACCTTYPE>\r\n</BANKACCTFROM>\r\n<INCTRAN>\r\n~4~~5~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~6~</STMTRQ>\r\n</STMTTRNRQ>\r\n");
					}
					else
					{
						if (base.GetStatementType() == 1)
						{
							this.template.SetTemplate("<STMTENDTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~</BANKID>\r\n<ACCTID>~2~</ACCTID>\r\n<ACCTTYPE>~3~</ACCTTYPE>\r\n</BANKACCTFROM>\r\n~4~~5~~6~</STMTENDRQ>\r\n</STMTENDTRNRQ>\r\n");
						}
					}
				}
			}
			int aa = 0;
			return aa;
		}
		/// <summary>
		/// Sets the default request state: account type index 0, bank id required, then cleared
		/// response state. It runs from Initialize and from ClearSession before the base session is
		/// cleared.
		/// </summary>
		private void ResetFields()
        {
			this.SetServerUrl("");
			this.SetAccountType(0);
			this.SetFiId("");
			this.SetAppId("");
			this.SetAppVersion("");
			this.SetRequireCurrency(true);
			this.ClearResponseState();
		}
		/// <summary>
		/// Balances restart at "0", and the dates, currency and both lists are emptied before the
		/// base state is cleared.
		/// </summary>
		public override int ClearResponseState()
		{
			this.availableBalance.Set("0");
			this.availableBalanceDate.Set("");
			this.ledgerBalance.Set("0");
			this.ledgerBalanceDate.Set("");
			this.currency.Set("");
			this.transactions.Clear();
			this.closings.Clear();
			int aa = base.ClearResponseState();
			return aa;
		}
		public override void ClearSession()
		{
			this.ResetFields();
			base.ClearSession();
		}
		/// <summary>
		/// The bank id may be missing only when the required flag is off. With
		/// SetRequireCurrency(false) and no bank id, only the account id check can fail.
		/// </summary>
		private void ValidateFields()
        {
			bool aa = ((ParserBase)this).GetLength(this.GetServerUrl()) != 0 || !this.ReadTicks();
			if (!aa)
			{
				throw new OfxException(2000, "Missing required field: Bank Id is missing in the request.");
			}
			aa = ((ParserBase)this).GetLength(this.GetAccountId()) == 0;
			if (aa)
			{
				throw new OfxException(2000, "Missing required field: Account Number is missing in the request.");
			}
		}
		/// <summary>
		/// Slots 4 and 5 hold whole element fragments rather than bare values, so an unset start or
		/// end date leaves its element out of the request entirely. Version 2 adds the closing tag
		/// that version 1 omits.
		/// </summary>
		public override void WriteTransactions(TextBuffer aa, bool ab)
		{
			this.LoadTemplate();
			string[] ad = new string[7];
			this.WriteUuid(base.RandomUuid);
			ad[0] = base.RandomUuid.GetString();
			ad[1] = this.GetServerUrl();
			ad[2] = this.GetAccountId();
			ad[3] = StatementRequest.AccountTypes[this.accountType];
			TextBuffer ae = new TextBuffer();
			bool aj = this.startDate.GetLength() > 0;
			if (aj)
			{
				ae.Set("<DTSTART>");
				ae.Append(this.startDate.GetString());
				aj = base.OfxVersion.StartsWith("2");
				if (aj)
				{
					ae.Append("</DTSTART>");
				}
				ae.Append("\r\n");
			}
			ad[4] = ae.GetString();
			TextBuffer ag = new TextBuffer();
			aj = this.endDate.GetLength() > 0;
			if (aj)
			{
				ag.Set("<DTEND>");
				ag.Append(this.endDate.GetString());
				aj = base.OfxVersion.StartsWith("2");
				if (aj)
				{
					ag.Append("</DTEND>");
				}
				ag.Append("\r\n");
			}
			ad[5] = ag.GetString();
			// The images element is produced only when IsIncludeImages is true and the statement
			// type is 0.
			TextBuffer ah = new TextBuffer();
			aj = this.IsIncludeImages();
			if (aj)
			{
				aj = base.GetStatementType() == 0;
				if (aj)
				{
					ah.Set("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
				else
				{
					aj = base.GetStatementType() == 1;
					if (aj)
					{
						ah.Set("");
					}
				}
			}
			ad[6] = ah.GetString();
			aj = !ab;
			if (aj)
			{
				aa.Append("");
			}
			this.template.Write(aa, ad, 7, !ab);
			aj = !ab;
			if (aj)
			{
				aa.Append("");
			}
		}
		/// <summary>
		/// Both submitters set the statement type before ValidateFields and SubmitRequest; this one
		/// requests a full statement.
		/// </summary>
		public int GetNewPassword()
        {
			this.SetStatementType(0);
			this.ValidateFields();
			int aa = this.SubmitRequest();
			return aa;
		}
		/// <summary>
		/// This member hides the base GetStatementType, which is why the class reads the current
		/// type with base.GetStatementType(). Calling this one submits an end-of-statement request
		/// rather than returning the type.
		/// </summary>
		public int GetStatementType()
        {
			this.SetStatementType(1);
			this.ValidateFields();
			int aa = this.SubmitRequest();
			return aa;
		}
		/// <summary>
		/// Sets the statement type from the response element found, then parses the matching body;
		/// the result is always 0.
		/// </summary>
		public override int ParseAccountEntries()
		{
			int aa = 0;
			bool ao = base.Navigator.HasElement("") || base.Navigator.HasElement("") || base.Navigator.HasElement("");
			if (ao)
			{
				ao = base.Navigator.HasElement("");
				if (ao)
				{
					base.Navigator.MoveTo("");
				}
				else
				{
					ao = base.Navigator.HasElement("");
					if (ao)
					{
						base.Navigator.MoveTo("");
					}
				}
				ao = base.Navigator.HasElement("");
				if (ao)
				{
					this.SetStatementType(0);
				}
				else
				{
					ao = base.Navigator.HasElement("");
					if (ao)
					{
						this.SetStatementType(1);
					}
				}

				TextBuffer ab = new TextBuffer();
				ao = base.GetStatementType() == 0;
				if (ao)
				{
					ao = this.CheckStatus(base.Navigator.GetCurrentPath(), "") == 0;
					if (ao)
					{
						this.ReadStatusBlock("");
					}
					else
					{
						this.ReadStatusBlock("");
					}
					// These paths are written relative to one another, each starting from where
					// the previous read left the navigator, so the reads must keep this order.
					this.ReadElement(this.currency, base.Navigator, "STMTRS/CURDEF", true);
					TextBuffer ad = new TextBuffer();
					ao = base.Navigator.HasElement("");
					if (ao)
					{
						this.ReadElement(ad, base.Navigator, "../BANKACCTFROM/ACCTTYPE2", true);
					}
					else
					{
						this.ReadElement(ad, base.Navigator, "../BANKACCTFROM/ACCTTYPE", true);
					}
					// An exact match against AccountTypes updates the index, while an unknown type
					// leaves the previous value.
					for (int ae = 0; ae < 4; ae++)
					{
						ao = ad.MatchesExact(StatementRequest.AccountTypes[ae]);
						if (ao)
						{
							this.accountType = ae;
							break;
						}
					}
					this.ReadElement(this.bankId, base.Navigator, "../BANKID", true);
					this.ReadElement(this.accountId, base.Navigator, "../ACCTID", true);
					this.ReadElement(this.ledgerBalance, base.Navigator, "../../LEDGERBAL/BALAMT", true);
					this.ReadElement(this.ledgerBalanceDate, base.Navigator, "../DTASOF", true);
					// Without an AVAILBAL aggregate, the available balance and its date are
					// emptied rather than kept at their reset values.
					ao = base.Navigator.HasElement("../../AVAILBAL/");
					if (ao)
					{
						this.ReadElement(this.availableBalance, base.Navigator, "../../AVAILBAL/BALAMT", true);
						this.ReadElement(this.availableBalanceDate, base.Navigator, "../DTASOF", true);
					}
					else
					{
						this.availableBalance.Set("");
						this.availableBalanceDate.Set("");
					}
					ao = base.Navigator.HasElement("../../BANKTRANLIST");
					if (ao)
					{
						base.Navigator.MoveTo("../../BANKTRANLIST");
						// The date range is optional. DTEND is looked up relative to DTSTART when
						// a start date was found, and the navigator steps back up only if one of
						// the dates was read.
						this.ReadElement(this.startDate, base.Navigator, "DTSTART", false);
						ao = this.startDate.GetLength() > 0;
						if (ao)
						{
							this.ReadElement(this.endDate, base.Navigator, "../DTEND", false);
						}
						else
						{
							this.ReadElement(this.endDate, base.Navigator, "DTEND", false);
						}
						ao = this.startDate.GetLength() > 0 || this.endDate.GetLength() > 0;
						if (ao)
						{
							base.Navigator.MoveTo("..");
						}
						// Transactions are probed as STMTTRN[1], STMTTRN[2] and so on, each index
						// being the list count plus one, until an index is absent.
						for (; ; )
						{
							ab.Set("STMTTRN[");
							ab.AppendNumber(this.transactions.GetCount() + 1);
							ab.Append("]");
							ao = base.Navigator.HasElement(ab.GetString());
							if (!ao)
							{
								break;
							}
							TransactionRecord ag = new TransactionRecord();
							this.transactions.Add(ag);
							TransactionRecord ah = (TransactionRecord)this.transactions.GetLast();
							base.Navigator.MoveTo(ab.GetString());
							ah.Parse(base.Navigator, this);
							base.Navigator.MoveTo("..");
						}
					}
				}
				else
				{
					ao = base.GetStatementType() == 1;
					if (ao)
					{
						ao = this.CheckStatus(base.Navigator.GetCurrentPath(), "") == 0;
						if (ao)
						{
							this.ReadStatusBlock("");
						}
						else
						{
							this.ReadStatusBlock("");
						}
						this.ReadElement(this.currency, base.Navigator, "STMTENDRS/CURDEF", true);
						base.Navigator.MoveTo("..");
						// Closing entries are loaded into AccountStatement objects through the
						// same count-plus-one probing, here with CLOSING[n].
						for (; ; )
						{
							ab.Set("CLOSING[");
							ab.AppendNumber(this.closings.GetCount() + 1);
							ab.Append("]");
							ao = base.Navigator.HasElement(ab.GetString());
							if (!ao)
							{
								break;
							}
							AccountStatement aj = new AccountStatement();
							this.closings.Add(aj);
							AccountStatement al = (AccountStatement)this.closings.GetLast();
							base.Navigator.MoveTo(ab.GetString());
							al.Load(base.Navigator, this);
							base.Navigator.MoveTo("..");
						}
					}
				}
			}
			int am = aa;
			return am;
		}
		/// <summary>
		/// Only the first three arguments reach the callback. NotifyMessage below forwards whenever
		/// a callback exists and does not check ExternalHandler.
		/// </summary>
		public override void NotifyStatus(string aa, int ab, string ad, string ae)
		{
			bool ag = this.callback != null;
			if (ag)
			{
				this.callback.OnStatus(aa, ab, ad);
			}
		}
		public override void NotifyMessage(int aa, string ab)
		{
			bool ad = this.callback != null;
			if (ad)
			{
				this.callback.OnMessage(aa, ab);
			}
		}
		/// <summary>
		/// BankIdPresent is returned as "True" or "False" on a get and is set from the request's
		/// boolean value otherwise. CorrectFITID and CorrectAction support gets only and return
		/// that field of the transaction at the request's index. Any other name goes to the base,
		/// and sets return an empty string.
		/// </summary>
		protected internal override string ResolveParameter(CorrectionRequest aa)
		{
			bool ad = aa.IsName("BankIdPresent");
			if (ad)
			{
				bool ae = aa.IsGet();
				if (ae)
				{
					return (this.bankIdRequired ? "True" : "False");
				}
				this.bankIdRequired = aa.GetBooleanValue();
			}
			else
			{
				ad = aa.IsName("CorrectFITID");
				if (ad)
				{
					bool ae = aa.IsGet();
					if (ae)
					{
						return ((TransactionRecord)this.transactions.GetItem(aa.GetIndex())).GetCorrectFitId();
					}
				}
				else
				{
					ad = aa.IsName("CorrectAction");
					if (ad)
					{
						bool ae = aa.IsGet();
						if (ae)
						{
							return ((TransactionRecord)this.transactions.GetItem(aa.GetIndex())).GetCorrectAction();
						}
					}
					else
					{
						return base.ResolveParameter(aa);
					}
				}
			}
			return "";
		}
	}
}
