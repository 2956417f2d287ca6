/*
 * Builds a loan statement request from a fixed template and reads the matching response back into
 * balances, transaction records and loan closing records. WriteRequest fills six template
 * placeholders from the account id, the account type name and the optional date and image
 * elements. GetStatement and GetEndStatement pass 0 or 1 to Se, validate, then call qG().
 * Elsewhere the code branches on qT() being 0 or 1. ParseStatement maps the returned type text
 * back to an index, and errors and messages go to the owner only when it is a StatementCallback.
 */
using App.Pairs;

namespace App.Pairs
{
	internal sealed class LoanStatementRequest : StatementRequestBase
	{
		/// <summary>
		/// Index into AccountTypes, kept within 0..8 by SetAccountType; it starts at 0 ("AUTO")
		/// after ResetValues.
		/// </summary>
		private int accountType;

		private TemplateWriter template = new TemplateWriter();

		private TextBuffer accountId = new TextBuffer();

		private TextBuffer startDate = new TextBuffer();

		private TextBuffer endDate = new TextBuffer();

		private TextBuffer availableBalance = new TextBuffer();

		private TextBuffer availableBalanceDate = new TextBuffer();

		private TextBuffer availableBalanceTag = new TextBuffer();

		private TextBuffer principalBalance = new TextBuffer();

		private TextBuffer principalBalanceDate = new TextBuffer();

		private TextBuffer principalBalanceTag = new TextBuffer();

		private TextBuffer principalYtd = new TextBuffer();

		private TextBuffer principalLtd = new TextBuffer();

		private TextBuffer marketingInfo = new TextBuffer();

		private TextBuffer currencyDefinition = new TextBuffer();

		/// <summary>
		/// Stays null unless the owner is a StatementCallback, in which case OnError and OnMessage
		/// do nothing.
		/// </summary>
		private StatementCallback callback = null;

		private ResultList transactions = new ResultList();

		private ResultList loanClosings = new ResultList();

		/// <summary>
		/// Position matters: the index is what accountType stores, what WriteRequest emits as
		/// LOANACCTTYPE, and what ParseStatement scans all nine entries for.
		/// </summary>
		private static string[] AccountTypes = new string[]{
		"AUTO",
		"CONSUMER",
		"MORTGAGE",
		"COMMERCIAL",
		"STUDENT",
		"MILITARY",
		"SMB",
		"CONSTR",
		"HOMEEQUITY"};

		/// <summary>
		/// An OfxException from Initialize is handed to Y instead of escaping the constructor;
		/// other exception types still propagate.
		/// </summary>
		public LoanStatementRequest(object owner, object context) : base(owner, context)
		{
			if (owner is StatementCallback)
			{
				callback = (StatementCallback)owner;
			}
			try
			{
				Initialize();
			}
			catch (OfxException ex)
			{
				Y(ex);
			}
		}

		public void SetAccountId(string value)
		{
			accountId.i(value);
		}

		public void SetAccountType(int value)
		{
			// The bound 9 equals the length of AccountTypes. For example, 8 (HOMEEQUITY) is
			// accepted, while 9 throws code 202 and leaves the previous value in place.
			bool valid = value >= 0 && value < 9;
			if (!valid)
			{
				throw new OfxException(202, "AccountType is invalid.");
			}
			accountType = value;
		}

		/// <summary>
		/// Always returns 0; the value itself goes through b.
		/// </summary>
		public int SetEndDate(string value)
		{
			b(endDate, value);
			int result = 0;
			return result;
		}

		public int SetStartDate(string value)
		{
			b(startDate, value);
			int result = 0;
			return result;
		}

		public string GetAccountId()
		{
			string result = accountId.R();
			return result;
		}

		public string GetCurrencyDefinition()
		{
			string result = currencyDefinition.R();
			return result;
		}

		public string GetMarketingInfo()
		{
			string result = marketingInfo.R();
			return result;
		}

		/// <summary>
		/// The balance getters pass the stored text through SO, while the two tag getters combine a
		/// tag buffer with its matching date.
		/// </summary>
		public string GetPrincipalBalance()
		{
			string result = SO(principalBalance.R());
			return result;
		}

		public string GetPrincipalYtd()
		{
			string result = SO(principalYtd.R());
			return result;
		}

		public string GetPrincipalLtd()
		{
			string result = SO(principalLtd.R());
			return result;
		}

		public string GetAvailableBalance()
		{
			string result = SO(availableBalance.R());
			return result;
		}

		public string GetPrincipalBalanceTag()
		{
			string result = J(principalBalanceTag, principalBalanceDate.R());
			return result;
		}

		public string GetAvailableBalanceTag()
		{
			string result = J(availableBalanceTag, availableBalanceDate.R());
			return result;
		}

		/// <summary>
		/// Returns the field itself, so a caller's reference sees entries added by ParseStatement
		/// and removals by ClearValues.
		/// </summary>
		public ResultList GetTransactions()
		{
			ResultList result = transactions;
			return result;
		}

		public ResultList GetLoanClosings()
		{
			ResultList result = loanClosings;
			return result;
		}

		private void Initialize()
		{
			ResetValues();
		}

		/// <summary>
		/// Picks the template according to qT(); the result is always 0.
		/// </summary>
		private int PrepareTemplate()
		{
			int result;
			if (qT() == 0)
			{
				// ~0~ is the TRNUID and ~1~/~2~ the account id and type name. ~3~ and ~4~ are
				// optional DTSTART/DTEND lines placed before INCLUDE, and ~5~ is the optional
				// image flag.
				template.w("<LOANSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<LOANSTMTRQ>\r\n<LOANACCTFROM>\r\n<LOANACCTID>~1~</LOANACCTID>\r\n<LOANACCTTYPE>~2~</LOANACCTTYPE>\r\n</LOANACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~5~</LOANSTMTRQ>\r\n</LOANSTMTTRNRQ>\r\n");
			}
			else if (qT() == 1)
			{
				template.w("");
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Request inputs are reset first, then ClearValues wipes the parsed response fields.
		/// </summary>
		private void ResetValues()
		{
			SetAccountId("");
			SetAccountType(0);
			SetEndDate("");
			SetStartDate("");
			ClearValues();
		}

		/// <summary>
		/// Clears only response data and the two result lists; the account id, type and dates set
		/// by the caller are kept.
		/// </summary>
		public override int ClearValues()
		{
			availableBalance.i("");
			availableBalanceDate.i("");
			principalBalance.i("");
			principalBalanceDate.i("");
			principalYtd.i("");
			principalLtd.i("");
			marketingInfo.i("");
			currencyDefinition.i("");
			transactions.Clear();
			loanClosings.Clear();
			int result = base.ClearValues();
			return result;
		}

		/// <summary>
		/// Local fields are reset before the base class resets its own state.
		/// </summary>
		public override void Reset()
		{
			ResetValues();
			base.Reset();
		}

		private void ValidateRequest()
		{
			// GetStatement and GetEndStatement both run this before qG(), so no request goes out
			// when a() yields 0 for the account id.
			if (a(GetAccountId()) == 0)
			{
				throw new OfxException(2000, "Missing required field: Loan Account Number is missing in the request.");
			}
		}

		public override void WriteRequest(TextBuffer output, bool wrap)
		{
			PrepareTemplate();
			// Six slots, one per template placeholder, matching the count 6 passed to template.P.
			string[] values = new string[6];
			Su(base.I);
			values[0] = base.I.R();
			values[1] = GetAccountId();
			// Indexes directly, relying on SetAccountType having kept accountType within 0..8.
			values[2] = AccountTypes[accountType];
			TextBuffer startElement = new TextBuffer();
			TextBuffer endElement;
			TextBuffer imageElement;
			// A DTSTART line is added only when startDate.Y() is positive; otherwise the INCTRAN
			// block carries no start bound.
			if (startDate.Y() > 0)
			{
				startElement.i("<DTSTART>");
				startElement.B(startDate.R());
				startElement.B("</DTSTART>");
				startElement.B("\r\n");
			}
			values[3] = startElement.R();
			endElement = new TextBuffer();
			if (endDate.Y() > 0)
			{
				endElement.i("<DTEND>");
				endElement.B(endDate.R());
				endElement.B("</DTEND>");
				endElement.B("\r\n");
			}
			values[4] = endElement.R();
			imageElement = new TextBuffer();
			// The image element is written only when qv() holds and qT() is 0.
			if (qv())
			{
				if (qT() == 0)
				{
					imageElement.i("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
				else if (qT() == 1)
				{
					imageElement.i("");
				}
			}
			values[5] = imageElement.R();
			if (wrap)
			{
				output.B("");
			}
			// The last argument is the opposite of wrap.
			template.P(output, values, 6, !wrap);
			if (wrap)
			{
				output.B("");
			}
		}

		/// <summary>
		/// Differs from GetEndStatement only in the argument passed to Se.
		/// </summary>
		public int GetStatement()
		{
			x("211");
			Se(0);
			ValidateRequest();
			int result = qG();
			return result;
		}

		public int GetEndStatement()
		{
			x("211");
			Se(1);
			ValidateRequest();
			int result = qG();
			return result;
		}

		public override int ParseStatement()
		{
			int result = 0;
			TextBuffer accountTypeValue = new TextBuffer();
			TextBuffer path;
			if (air.G(""))
			{
				air.oL("");
			}
			if (air.G(""))
			{
				Se(0);
			}
			else if (air.G(""))
			{
				Se(1);
			}
			path = new TextBuffer();
			if (qT() == 0)
			{
				if (D(air.L(), "") == 0)
				{
					Sg("");
				}
				else
				{
					Sg("");
				}
				// Each later path is read relative to the element reached by the one before, so
				// reordering these calls changes which elements are read. The last flag is false
				// only for PRINYTD and PRINLTD here.
				c(currencyDefinition, air, "LOANSTMTRS/CURDEF", true);
				c(accountTypeValue, air, "../LOANACCTFROM/LOANACCTTYPE", true);
				c(accountId, air, "../LOANACCTID", true);
				c(principalBalance, air, "../../PRINBAL/BALAMT", true);
				c(principalBalanceDate, air, "../DTASOF", true);
				c(principalYtd, air, "../PRINYTD", false);
				c(principalLtd, air, "../PRINLTD", false);
				air.oL("../..");
				// Without AVAILBAL, both buffers are blanked so values from an earlier response do
				// not linger.
				if (air.G("AVAILBAL"))
				{
					c(availableBalance, air, "AVAILBAL/BALAMT", true);
					c(availableBalanceDate, air, "../DTASOF", true);
					air.oL("../..");
				}
				else
				{
					availableBalance.i("");
					availableBalanceDate.i("");
				}
				if (air.G("MKTGINFO"))
				{
					c(marketingInfo, air, "MKTGINFO", false);
					air.oL("..");
				}
				if (air.G("LOANTRANLIST"))
				{
					air.oL("LOANTRANLIST");
					// Overwrites the caller's startDate and endDate with the range in the
					// response, so a later WriteRequest reuses that range.
					c(startDate, air, "DTSTART", true);
					c(endDate, air, "../DTEND", true);
					air.oL("..");
					// The index is the list count plus one, so the first pass asks for "1]", then
					// "2]", and so on. The loop stops at the first missing index. A record is
					// added before it reads its element, so one whose read throws stays in the
					// list.
					while (true)
					{
						path.i("");
						path.Y(transactions.h() + 1);
						path.B("]");
						if (!air.G(path.R()))
						{
							break;
						}
						TransactionRecord record = new TransactionRecord();
						transactions.Add(record);
						TransactionRecord current = (TransactionRecord)transactions.q();
						air.oL(path.R());
						current.L(air, this);
						air.oL("..");
					}
					air.oL("..");
				}
				air.oL("..");
			}
			else if (qT() == 1)
			{
				if (D(air.L(), "") == 0)
				{
					Sg("");
				}
				else
				{
					Sg("");
				}
				c(currencyDefinition, air, "LOANSTMTENDRS/CURDEF", true);
				c(accountTypeValue, air, "../LOANACCTFROM/LOANACCTTYPE", true);
				c(accountId, air, "../LOANACCTID", true);
				air.oL("..");
				// Same scheme as the transaction loop: LOANCLOSING[1], LOANCLOSING[2] and so on,
				// until the first one that is absent.
				while (true)
				{
					path.i("LOANCLOSING[");
					path.Y(loanClosings.h() + 1);
					path.B("]");
					if (!air.G(path.R()))
					{
						break;
					}
					AccountStatement closing = new AccountStatement();
					loanClosings.Add(closing);
					AccountStatement current = (AccountStatement)loanClosings.q();
					air.oL(path.R());
					current.ReadFrom(air, this);
					air.oL("..");
				}
				air.oL("..");
			}
			// The first matching name sets the index; when nothing matches, accountType keeps its
			// earlier value.
			for (int index = 0; index < 9; index++)
			{
				if (accountTypeValue.q(AccountTypes[index]))
				{
					accountType = index;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The three names are answered only when element.w() holds, otherwise the result is the
		/// empty string. The correction fields index transactions with element.o(), and every other
		/// name goes to the base class.
		/// </summary>
		protected internal override string GetElementValue(OfxElementReader element)
		{
			if (element.G("MarketingInfo"))
			{
				if (element.w())
				{
					return GetMarketingInfo();
				}
			}
			else if (element.G("CorrectFITID"))
			{
				if (element.w())
				{
					return ((TransactionRecord)transactions.o(element.o())).B();
				}
			}
			else if (element.G("CorrectAction"))
			{
				if (element.w())
				{
					return ((TransactionRecord)transactions.o(element.o())).w();
				}
			}
			else
			{
				return base.GetElementValue(element);
			}
			return "";
		}

		/// <summary>
		/// Forwards source, code and message; details is not passed on.
		/// </summary>
		public override void OnError(string source, int code, string message, string details)
		{
			if (callback != null)
			{
				callback.H(source, code, message);
			}
		}

		public override void OnMessage(int level, string message)
		{
			if (callback != null)
			{
				callback.m(level, message);
			}
		}
	}
}
