/*
 * Builds a bank statement request or a closing-statement request for one account, then parses the
 * reply into balances, transactions or closing records. The setters store the bank id, account
 * number, type index and date range. RequestStatement and RequestStatementEnd choose the kind
 * through Se, validate, and call qG. PrepareTemplate reads the kind back through qT. ParseResponse
 * reads currency, account identity, balances and a numbered transaction list for kind 0, or a
 * numbered CLOSING list for kind 1. GetCorrectionValue exposes BankIdPresent and per-transaction
 * values through named queries.
 */
using App.Pairs;
using System.Windows.Forms;

namespace App.Pairs
{
	internal sealed class StatementRequest : StatementRequestBase
	{
		private int accountType;

		/// <summary>
		/// When false, ValidateRequest accepts an empty bank id. Reset sets it back to true.
		/// </summary>
		private bool bankIdPresent;

		/// <summary>
		/// An account type is stored as an index into this table. SetAccountType accepts only 0 to
		/// 3, which keeps the lookup in WriteFields within range.
		/// </summary>
		private static string[] AccountTypes;

		private TemplateWriter writer = new TemplateWriter();

		private TextBuffer accountNumber = new TextBuffer();

		private TextBuffer bankId = new TextBuffer();

		private TextBuffer startDate = new TextBuffer();

		private TextBuffer endDate = new TextBuffer();

		private TextBuffer availableAmount = new TextBuffer();

		private TextBuffer availableDate = new TextBuffer();

		private TextBuffer availableBalance = new TextBuffer();

		private TextBuffer ledgerAmount = new TextBuffer();

		private TextBuffer ledgerDate = new TextBuffer();

		private TextBuffer ledgerBalance = new TextBuffer();

		private TextBuffer currency = new TextBuffer();

		private StatementHandler handler = null;

		private ResultList transactions = new ResultList();

		private ResultList closings = new ResultList();

		static StatementRequest()
		{
			StatementRequest.AccountTypes = new string[] { "CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE" };
		}

		/// <summary>
		/// The owner becomes the handler only if it is a StatementHandler. An OfxException raised
		/// while initializing goes to Y instead of escaping the constructor.
		/// </summary>
		public StatementRequest(object owner, object context) : base(owner, context)
		{
			if (owner is StatementHandler)
			{
				this.handler = (StatementHandler)owner;
			}
			try
			{
				this.Initialize();
			}
			catch (OfxException ex)
			{
				((OfxProcessor)this).Y(ex);
			}
		}

		public void SetAccountNumber(string value)
		{
			this.accountNumber.i(value);
		}

		public void SetAccountType(int value)
		{
			if ((value < 0 ? true : value >= 4))
			{
				throw new OfxException(202, "AccountType is invalid.");
			}
			this.accountType = value;
		}

		public void SetBankId(string value)
		{
			this.bankId.i(value);
		}

		public int SetEndDate(string value)
		{
			this.b(this.endDate, value);
			return 0;
		}

		public int SetStartDate(string value)
		{
			this.b(this.startDate, value);
			return 0;
		}

		public int SetBankIdPresent(bool value)
		{
			this.bankIdPresent = value;
			return 0;
		}

		public bool IsBankIdPresent()
		{
			return this.bankIdPresent;
		}

		public string GetAccountNumber()
		{
			return this.accountNumber.R();
		}

		public string GetBankId()
		{
			return this.bankId.R();
		}

		public string GetCurrencyDefault()
		{
			return this.currency.R();
		}

		/// <summary>
		/// The stored amount text is returned after passing through the base's SO.
		/// </summary>
		public string GetLedgerAmount()
		{
			return this.SO(this.ledgerAmount.R());
		}

		public string GetAvailableAmount()
		{
			return this.SO(this.availableAmount.R());
		}

		public string GetLedgerBalance()
		{
			return this.J(this.ledgerBalance, this.ledgerDate.R());
		}

		public string GetAvailableBalance()
		{
			return this.J(this.availableBalance, this.availableDate.R());
		}

		public ResultList GetAccounts()
		{
			return this.transactions;
		}

		public ResultList GetClosingBalances()
		{
			return this.closings;
		}

		private void Initialize()
		{
			this.Reset();
		}

		/// <summary>
		/// The flag order and fallback are the same as in the account-info request, and the kind
		/// comes from qT. Markers ~4~ and ~5~ receive the optional DTSTART and DTEND lines, and ~6~
		/// receives the image line. The flag-"1" closing template has no ~6~, so slot 6 is ignored
		/// there.
		/// </summary>
		private int PrepareTemplate()
		{
			if (!FeatureFlags.w("1"))
			{
				if (FeatureFlags.w("2"))
				{
					if (this.qT() != 0)
					{
						if (this.qT() == 1)
						{
							this.writer.w("<STMTENDTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~</BANKID>\r\n<ACCTID>~2~</ACCTID>\r\n<ACCTTYPE>~3~</ACCTTYPE>\r\n</BANKACCTFROM>\r\n~4~~5~~6~</STMTENDRQ>\r\n</STMTENDTRNRQ>\r\n");
						}
					}
					else
					{
						this.writer.w("<STMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<STMTRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~</BANKID>\r\n<ACCTID>~2~</ACCTID>\r\n<ACCTTYPE>~3~</ACCTTYPE>\r\n</BANKACCTFROM>\r\n<INCTRAN>\r\n~4~~5~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~6~</STMTRQ>\r\n</STMTTRNRQ>\r\n");
					}
				}
			}
			else
			{
				if (this.qT() != 0)
				{
					if (this.qT() == 1)
					{
						this.writer.w("<STMTENDTRNRQ>\r\n<TRNUID>~0~\r\n<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~\r\n<ACCTID>~2~\r\n<ACCTTYPE>~3~\r\n</BANKACCTFROM>\r\n~4~~5~</STMTENDRQ>\r\n</STMTENDTRNRQ>\r\n");
					}
				}
				else
				{
					this.writer.w("<STMTTRNRQ>\r\n<TRNUID>~0~\r\n<STMTRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~\r\n<ACCTID>~2~\r\n<ACCTTYPE>~3~\r\n</BANKACCTFROM>\r\n<INCTRAN>\r\n~4~~5~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~6~</STMTRQ>\r\n</STMTTRNRQ>\r\n");
				}
			}
			return 0;
		}

		/// <summary>
		/// Defaults are type index 0 (CHECKING), an empty id, account number and dates, and
		/// bankIdPresent set to true. The stored results are also cleared through ResetState.
		/// </summary>
		private void Reset()
		{
			this.SetAccountNumber("");
			this.SetAccountType(0);
			this.SetBankId("");
			this.SetEndDate("");
			this.SetStartDate("");
			this.SetBankIdPresent(true);
			this.ResetState();
		}

		/// <summary>
		/// Both amounts reset to "0" and both dates to empty. Both result lists are emptied before
		/// the base state is reset.
		/// </summary>
		public override int ResetState()
		{
			this.availableAmount.i("0");
			this.availableDate.i("");
			this.ledgerAmount.i("0");
			this.ledgerDate.i("");
			this.currency.i("");
			this.transactions.Clear();
			this.closings.Clear();
			return base.ResetState();
		}

		public override void Restart()
		{
			this.Reset();
			base.Restart();
		}

		/// <summary>
		/// The bank id is required only while bankIdPresent is set, and its error is reported
		/// before the account-number check.
		/// </summary>
		private void ValidateRequest()
		{
			if (((OfxProcessor)this).a(this.GetBankId()) == 0 && this.IsBankIdPresent())
			{
				throw new OfxException(2000, "Missing required field: Bank Id is missing in the request.");
			}
			if (((OfxProcessor)this).a(this.GetAccountNumber()) == 0)
			{
				throw new OfxException(2000, "Missing required field: Account Number is missing in the request.");
			}
		}

		/// <summary>
		/// Slots 4 and 5 hold a whole element line or nothing. For example, with flag "2" and start
		/// date S, slot 4 is &lt;DTSTART&gt;S&lt;/DTSTART&gt; followed by CRLF. Without flag "2"
		/// the line has no closing tag, matching the tag-less templates.
		/// </summary>
		public override void WriteFields(TextBuffer output, bool wrap)
		{
			this.PrepareTemplate();
			string[] strArrays = new string[7];
			this.Su(this.I);
			strArrays[0] = this.I.R();
			strArrays[1] = this.GetBankId();
			strArrays[2] = this.GetAccountNumber();
			strArrays[3] = StatementRequest.AccountTypes[this.accountType];
			TextBuffer startText = new TextBuffer();
			if (this.startDate.Y() > 0)
			{
				startText.i("<DTSTART>");
				startText.B(this.startDate.R());
				if (FeatureFlags.w("2"))
				{
					startText.B("</DTSTART>");
				}
				startText.B("\r\n");
			}
			strArrays[4] = startText.R();
			TextBuffer endText = new TextBuffer();
			if (this.endDate.Y() > 0)
			{
				endText.i("<DTEND>");
				endText.B(this.endDate.R());
				if (FeatureFlags.w("2"))
				{
					endText.B("</DTEND>");
				}
				endText.B("\r\n");
			}
			strArrays[5] = endText.R();
			TextBuffer imageText = new TextBuffer();
			// The image line is added only when qv holds and the kind is 0. For kind 1 the slot
			// stays empty.
			if (this.qv())
			{
				if (this.qT() != 0)
				{
					if (this.qT() == 1)
					{
						imageText.i("");
					}
				}
				else
				{
					imageText.i("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
			}
			strArrays[6] = imageText.R();
			if (wrap)
			{
				output.B("");
			}
			this.writer.P(output, strArrays, 7, !wrap);
			if (wrap)
			{
				output.B("");
			}
		}

		/// <summary>
		/// The kind must be set before validating and calling qG, since PrepareTemplate and
		/// WriteFields read it through qT.
		/// </summary>
		public int RequestStatement()
		{
			this.Se(0);
			this.ValidateRequest();
			return this.qG();
		}

		public int RequestStatementEnd()
		{
			this.Se(1);
			this.ValidateRequest();
			return this.qG();
		}

		/// <summary>
		/// The kind can be reset from the reply before parsing. The later paths begin with "../"
		/// and are written relative to the earlier reads, so their order matters.
		/// </summary>
		public override int ParseResponse()
		{
			TextBuffer path;
			if (this.air.G("") || this.air.G("") || this.air.G(""))
			{
				if (this.air.G(""))
				{
					this.air.oL("");
				}
				else
				{
					if (this.air.G(""))
					{
						this.air.oL("");
					}
				}
				if (this.air.G(""))
				{
					this.Se(0);
				}
				else
				{
					if (this.air.G(""))
					{
						this.Se(1);
					}
				}
				path = new TextBuffer();
				if (this.qT() == 0)
				{
					if (this.D(this.air.L(), "") == 0)
					{
						this.Sg("");
					}
					else
					{
						this.Sg("");
					}
					this.c(this.currency, this.air, "STMTRS/CURDEF", true);
					TextBuffer typeText = new TextBuffer();
					if (this.air.G(""))
					{
						this.c(typeText, this.air, "../BANKACCTFROM/ACCTTYPE2", true);
					}
					else
					{
						this.c(typeText, this.air, "../BANKACCTFROM/ACCTTYPE", true);
					}
					// A type text that matches none of the four entries leaves accountType
					// unchanged.
					int index = 0;
					while (index < 4)
					{
						if (!typeText.q(StatementRequest.AccountTypes[index]))
						{
							index++;
						}
						else
						{
							this.accountType = index;
							break;
						}
					}
					this.c(this.bankId, this.air, "../BANKID", true);
					this.c(this.accountNumber, this.air, "../ACCTID", true);
					this.c(this.ledgerAmount, this.air, "../../LEDGERBAL/BALAMT", true);
					this.c(this.ledgerDate, this.air, "../DTASOF", true);
					if (this.air.G(""))
					{
						this.c(this.availableAmount, this.air, "../../AVAILBAL/BALAMT", true);
						this.c(this.availableDate, this.air, "../DTASOF", true);
					}
					else
					{
						// Without an available balance, both values become empty text instead of
						// the "0" that ResetState uses.
						this.availableAmount.i("");
						this.availableDate.i("");
					}
					if (this.air.G(""))
					{
						this.air.oL("../../BANKTRANLIST");
						// DTEND is looked up relative to where the DTSTART read left off. The
						// extra step back runs only when either date was found.
						this.c(this.startDate, this.air, "DTSTART", false);
						if (this.startDate.Y() > 0)
						{
							this.c(this.endDate, this.air, "../DTEND", false);
						}
						else
						{
							this.c(this.endDate, this.air, "DTEND", false);
						}
						if ((this.startDate.Y() > 0 ? true : this.endDate.Y() > 0))
						{
							this.air.oL("..");
						}
						while (true)
						{
							path.i("");
							path.Y(this.transactions.h() + 1);
							path.B("]");
							if (!this.air.G(path.R()))
							{
								break;
							}
							TransactionRecord record = new TransactionRecord();
							this.transactions.Add(record);
							TransactionRecord current = (TransactionRecord)this.transactions.q();
							this.air.oL(path.R());
							current.L(this.air, this);
							this.air.oL("..");
						}
					}
				}
				else
				{
					if (this.qT() == 1)
					{
						if (this.D(this.air.L(), "") == 0)
						{
							this.Sg("");
						}
						else
						{
							this.Sg("");
						}
						this.c(this.currency, this.air, "STMTENDRS/CURDEF", true);
						this.air.oL("..");
						// Closing records are visited as CLOSING[1], CLOSING[2] and onward until G
						// rejects an index. Each one is parsed with this request as its owner.
						while (true)
						{
							path.i("CLOSING[");
							path.Y(this.closings.h() + 1);
							path.B("]");
							if (!this.air.G(path.R()))
							{
								break;
							}
							AccountStatement closing = new AccountStatement();
							this.closings.Add(closing);
							AccountStatement current = (AccountStatement)this.closings.q();
							this.air.oL(path.R());
							current.ReadFrom(this.air, this);
							this.air.oL("..");
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Only the name, code and text are forwarded; detail is dropped.
		/// </summary>
		public override void ReportStatus(string name, int code, string text, string detail)
		{
			if (this.handler != null)
			{
				this.handler.r(name, code, text);
			}
		}

		public override void ReportMessage(int code, string text)
		{
			if (this.handler != null)
			{
				this.handler.J(code, text);
			}
		}

		/// <summary>
		/// BankIdPresent returns "True" or "False" when query.w() holds, and otherwise sets the
		/// flag from query.i() and returns an empty string. CorrectFITID and CorrectAction read
		/// from the transaction at index query.o(). Any other name is passed to the base.
		/// </summary>
		protected internal override string GetCorrectionValue(OfxElementReader query)
		{
			if (query.G("BankIdPresent"))
			{
				if (query.w())
				{
					return (this.bankIdPresent ? "True" : "False");
				}
				this.bankIdPresent = query.i();
			}
			else if (query.G("CorrectFITID"))
			{
				if (query.w())
				{
					return ((TransactionRecord)this.transactions.o(query.o())).B();
				}
			}
			else if (query.G("CorrectAction"))
			{
				if (query.w())
				{
					return ((TransactionRecord)this.transactions.o(query.o())).w();
				}
			}
			else
			{
				return base.GetCorrectionValue(query);
			}
			return "";
		}
	}
}
