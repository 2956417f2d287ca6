/*
 * Builds an investment-statement request from settings held in text buffers and flags, and reads
 * the matching response into typed result lists. Callers set the account, broker, date range and
 * the four include flags. WriteRequest then fills an 11-slot array and merges it into a tag
 * template picked by FeatureFlags and qT(). ParseResponse walks the reader in air, handing header
 * buffers to c with response paths. It appends one entry object per indexed child to the
 * transaction, position, balance, open-order, security or closing lists. ClearSettings restores
 * the request settings and calls ResetDefaults, which empties the response figures and five of
 * those lists.
 */
namespace App.Pairs
{
	internal sealed class InvestmentStatementRequest : StatementRequestBase
	{
		/// <summary>
		/// Each include flag becomes Y or N in the written request, and Initialize and
		/// ClearSettings both set all four to true.
		/// </summary>
		private bool includeOpenOrders;

		private bool includeBalances;

		private bool includeTransactions;

		private bool includePositions;

		private TemplateWriter template;

		/// <summary>
		/// Account and broker ids go into request slots 2 and 1. In ParseResponse these same
		/// buffers are also passed to c with the ACCTID and BROKERID response paths.
		/// </summary>
		private TextBuffer accountId;

		private TextBuffer brokerId;

		/// <summary>
		/// Start and end dates are stored through b, and WriteRequest emits them only when their
		/// Y() is above zero.
		/// </summary>
		private TextBuffer startDate;

		private TextBuffer endDate;

		private TextBuffer asOfDate;

		/// <summary>
		/// Scratch buffer passed to T together with responseAsOfDate in GetFormattedAsOfDate.
		/// </summary>
		private TextBuffer asOfDateBuffer;

		private TextBuffer currencyDefault;

		private TextBuffer marketingInfo;

		private TextBuffer responseAsOfDate;

		/// <summary>
		/// The four cash figures start from "0" in ResetDefaults rather than from an empty value.
		/// </summary>
		private TextBuffer availableCash;

		private TextBuffer marginBalance;

		private TextBuffer shortBalance;

		private TextBuffer buyingPower;

		/// <summary>
		/// Set only when the constructor's owner is a StatementListener; while null, ForwardMessage
		/// and ForwardResult do nothing.
		/// </summary>
		private StatementListener listener;

		/// <summary>
		/// Filled only in the qT() == 1 branch of ParseResponse, from INVCLOSING children.
		/// </summary>
		private ResultList closings;

		private ResultList transactions;

		private ResultList positions;

		private ResultList openOrders;

		private ResultList balances;

		private ResultList securities;

		public InvestmentStatementRequest(object owner, object context) : base(owner, context)
		{
			this.template = new TemplateWriter();
			this.accountId = new TextBuffer();
			this.brokerId = new TextBuffer();
			this.startDate = new TextBuffer();
			this.endDate = new TextBuffer();
			this.asOfDate = new TextBuffer();
			this.asOfDateBuffer = new TextBuffer();
			this.currencyDefault = new TextBuffer();
			this.marketingInfo = new TextBuffer();
			this.responseAsOfDate = new TextBuffer();
			this.availableCash = new TextBuffer();
			this.marginBalance = new TextBuffer();
			this.shortBalance = new TextBuffer();
			this.buyingPower = new TextBuffer();
			this.listener = null;
			this.closings = new ResultList();
			this.transactions = new ResultList();
			this.positions = new ResultList();
			this.openOrders = new ResultList();
			this.balances = new ResultList();
			this.securities = new ResultList();
			// Initialize runs last, after every buffer and list exists, because it calls
			// ClearSettings, which writes to those buffers and clears the lists. An OfxException
			// it raises is caught and handed to base.Y.
			bool notListener = !(owner is StatementListener);
			if (!notListener)
			{
				this.listener = (StatementListener)owner;
			}
			try
			{
				this.Initialize();
			}
			catch (OfxException ex)
			{
				base.Y(ex);
			}
		}
		/// <summary>
		/// Every setter returns 0. Ids are given to i directly, while dates go through b.
		/// </summary>
		public int SetAccountId(string value)
		{
			this.accountId.i(value);
			int result = 0;
			return result;
		}
		public int SetBrokerId(string value)
		{
			this.brokerId.i(value);
			int result = 0;
			return result;
		}
		public int SetEndDate(string value)
		{
			this.b(this.endDate, value);
			int result = 0;
			return result;
		}
		public int SetStartDate(string value)
		{
			this.b(this.startDate, value);
			int result = 0;
			return result;
		}
		public int SetIncludeTransactions(bool value)
		{
			this.includeTransactions = value;
			int result = 0;
			return result;
		}
		public int SetIncludePositions(bool value)
		{
			this.includePositions = value;
			int result = 0;
			return result;
		}
		public int SetAsOfDate(string value)
		{
			this.b(this.asOfDate, value);
			int result = 0;
			return result;
		}
		public int SetIncludeOpenOrders(bool value)
		{
			this.includeOpenOrders = value;
			int result = 0;
			return result;
		}
		public int SetIncludeBalances(bool value)
		{
			this.includeBalances = value;
			int result = 0;
			return result;
		}
		public string GetAccountId()
		{
			string result = this.accountId.R();
			return result;
		}
		public string GetBrokerId()
		{
			string result = this.brokerId.R();
			return result;
		}
		public bool GetIncludeTransactions()
		{
			bool result = this.includeTransactions;
			return result;
		}
		public bool GetIncludePositions()
		{
			bool result = this.includePositions;
			return result;
		}
		public bool GetIncludeOpenOrders()
		{
			bool result = this.includeOpenOrders;
			return result;
		}
		public bool GetIncludeBalances()
		{
			bool result = this.includeBalances;
			return result;
		}
		public string GetCurrencyDefault()
		{
			string result = this.currencyDefault.R();
			return result;
		}
		/// <summary>
		/// Uses the response's DTASOF value held in responseAsOfDate, not the asOfDate set for the
		/// request.
		/// </summary>
		public string GetFormattedAsOfDate()
		{
			string result = this.T(this.asOfDateBuffer, this.responseAsOfDate);
			return result;
		}
		public ResultList GetTransactions()
		{
			ResultList result = this.transactions;
			return result;
		}
		public ResultList GetPositions()
		{
			ResultList result = this.positions;
			return result;
		}
		public ResultList GetOpenOrders()
		{
			ResultList result = this.openOrders;
			return result;
		}
		public ResultList GetBalances()
		{
			ResultList result = this.balances;
			return result;
		}
		public ResultList GetSecurities()
		{
			ResultList result = this.securities;
			return result;
		}
		/// <summary>
		/// ClearSettings has already set the four flags to true, so the assignments below repeat
		/// that result. The return value is always 0.
		/// </summary>
		private int Initialize()
		{
			this.ClearSettings();
			this.includeOpenOrders = true;
			this.includeBalances = true;
			this.includeTransactions = true;
			this.includePositions = true;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Runs on every WriteRequest. Flag "1" with qT() == 0 gives the open-tag form with no
		/// closing tags and no ~10~ marker. Flag "2" gives the form with closing tags plus ~10~.
		/// When neither flag holds, template.w is not called here.
		/// </summary>
		private int LoadTemplate()
		{
			checked
			{
				int result;
				if (FeatureFlags.w("1"))
				{
					if (this.qT() == 0)
					{
						this.template.w("<INVSTMTTRNRQ>\r\n<TRNUID>~0~\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~\r\n<ACCTID>~2~\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~\r\n</INCTRAN>\r\n<INCOO>~8~\r\n<INCPOS>\r\n~7~<INCLUDE>~6~\r\n</INCPOS>\r\n<INCBAL>~9~\r\n</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
					}
					else if (this.qT() == 1)
					{
						this.template.w("");
					}
				}
				else if (FeatureFlags.w("2"))
				{
					if (this.qT() == 0)
					{
						this.template.w("<INVSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~</BROKERID>\r\n<ACCTID>~2~</ACCTID>\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~</INCLUDE>\r\n</INCTRAN>\r\n<INCOO>~8~</INCOO>\r\n<INCPOS>\r\n~7~<INCLUDE>~6~</INCLUDE>\r\n</INCPOS>\r\n<INCBAL>~9~</INCBAL>\r\n~10~</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
					}
					else if (this.qT() == 1)
					{
						this.template.w("");
					}
				}
				result = 0;
				return result;
			}
		}
		/// <summary>
		/// Restores every request setting to its start value, then calls ResetDefaults to drop
		/// response data. Always returns 0.
		/// </summary>
		private int ClearSettings()
		{
			this.SetAccountId("");
			this.SetBrokerId("");
			this.SetStartDate("");
			this.SetEndDate("");
			this.SetIncludeTransactions(true);
			this.SetIncludePositions(true);
			this.SetAsOfDate("");
			this.SetIncludeOpenOrders(true);
			this.SetIncludeBalances(true);
			this.ResetDefaults();
			int result = 0;
			return result;
		}
		/// <summary>
		/// Clears five result lists and the response text, resets the cash figures to "0", and
		/// returns whatever base.ResetDefaults returns.
		/// </summary>
		public override int ResetDefaults()
		{
			this.marketingInfo.i("");
			this.responseAsOfDate.i("");
			this.currencyDefault.i("");
			this.availableCash.i("0");
			this.marginBalance.i("0");
			this.shortBalance.i("0");
			this.buyingPower.i("0");
			this.balances.Clear();
			this.openOrders.Clear();
			this.positions.Clear();
			this.securities.Clear();
			this.transactions.Clear();
			int result = base.ResetDefaults();
			return result;
		}
		/// <summary>
		/// ClearSettings runs before base.Reset, so the base class resets after this class's
		/// settings and lists are cleared.
		/// </summary>
		public override void Reset()
		{
			checked
			{
				this.ClearSettings();
				base.Reset();
			}
		}
		public override void WriteRequest(TextBuffer output, bool wrap)
		{
			checked
			{
				this.LoadTemplate();
				// Index n of this array lines up with the ~n~ marker in the template text. For
				// example, slot 1 (broker id) sits inside BROKERID and slot 9 (balances flag)
				// inside INCBAL.
				string[] array = new string[11];
				this.Su(this.I);
				array[0] = this.I.R();
				array[1] = this.GetBrokerId();
				array[2] = this.GetAccountId();
				// Flags turn into "Y" or "N"; for example, SetIncludeBalances(false) puts N into
				// slot 9.
				array[5] = (this.GetIncludeTransactions() ? "Y" : "N");
				array[6] = (this.GetIncludePositions() ? "Y" : "N");
				array[8] = (this.GetIncludeOpenOrders() ? "Y" : "N");
				array[9] = (this.GetIncludeBalances() ? "Y" : "N");
				// When a date is unset its slot stays empty, so nothing appears before <INCLUDE>
				// on that template line. Closing date tags are added only under flag "2", matching
				// that template's closing-tag style.
				TextBuffer startElement = new TextBuffer();
				if (this.startDate.Y() > 0)
				{
					startElement.i("<DTSTART>");
					startElement.B(this.startDate.R());
					if (FeatureFlags.w("2"))
					{
						startElement.B("</DTSTART>");
					}
					startElement.B("\r\n");
				}
				array[3] = startElement.R();
				TextBuffer endElement = new TextBuffer();
				if (this.endDate.Y() > 0)
				{
					endElement.i("<DTEND>");
					endElement.B(this.endDate.R());
					if (FeatureFlags.w("2"))
					{
						endElement.B("</DTEND>");
					}
					endElement.B("\r\n");
				}
				array[4] = endElement.R();
				TextBuffer asOfElement = new TextBuffer();
				if (this.asOfDate.Y() > 0)
				{
					asOfElement.i("<DTASOF>");
					asOfElement.B(this.asOfDate.R());
					if (FeatureFlags.w("2"))
					{
						asOfElement.B("</DTASOF>");
					}
					asOfElement.B("\r\n");
				}
				// The as-of date goes to slot 7, which the template places inside INCPOS rather
				// than INCTRAN.
				array[7] = asOfElement.R();
				// Slot 10 appears only in the flag "2" template. It is filled only when qv() is
				// true and qT() is 0.
				TextBuffer imageElement = new TextBuffer();
				if (this.qv())
				{
					if (this.qT() == 0)
					{
						imageElement.i("<INCTRANIMG>Y</INCTRANIMG>\r\n");
					}
					else if (this.qT() == 1)
					{
						imageElement.i("");
					}
				}
				array[10] = imageElement.R();
				if (wrap)
				{
					output.B("");
				}
				this.template.P(output, array, array.Length, false);
				if (wrap)
				{
					output.B("");
				}
			}
		}
		/// <summary>
		/// Throws OfxException 2000 when a returns 0 for the broker id, then for the account id.
		/// Because the broker is checked first, a request missing both reports the broker.
		/// </summary>
		private void ValidateRequiredFields()
		{
			checked
			{
				if (this.a(this.GetBrokerId()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Broker Id is missing in the request.");
				}
				if (this.a(this.GetAccountId()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Account Number is missing in the request.");
				}
			}
		}
		/// <summary>
		/// qG runs only if neither required-field check throws, and its value is returned
		/// unchanged.
		/// </summary>
		public int ValidateThenProcess()
		{
			this.ValidateRequiredFields();
			int result = this.qG();
			return result;
		}
		/// <summary>
		/// qT() == 0 reads statement sections and qT() == 1 reads INVCLOSING entries; either way
		/// the method returns 0.
		/// </summary>
		public override int ParseResponse()
		{
			checked
			{
				int result = 0;
				if (this.air.G(""))
				{
					this.air.oL("");
				}
				if (this.air.G(""))
				{
					this.Se(0);
				}
				else if (this.air.G(""))
				{
					this.Se(1);
				}
				TextBuffer path = new TextBuffer();
				if (this.qT() == 0)
				{
					if (D(this.air.L(), "") == 0)
					{
						this.Sg("");
					}
					else if (this.air.G(""))
					{
						this.Sg("");
					}
					// After the first path, paths are relative and step to siblings with ../, so
					// these reads depend on the current position and must keep this order.
					this.c(this.currencyDefault, this.air, "INVSTMTRS/CURDEF", true);
					this.c(this.responseAsOfDate, this.air, "../DTASOF", true);
					this.c(this.marketingInfo, this.air, "../MKTGINFO", false);
					this.c(this.accountId, this.air, "../INVACCTFROM/ACCTID", true);
					this.c(this.brokerId, this.air, "../BROKERID", true);
					this.air.oL("../");
					if (this.air.G("../INVTRANLIST"))
					{
						this.air.oL("../INVTRANLIST");
						this.c(this.startDate, this.air, "DTSTART", true);
						this.c(this.endDate, this.air, "../DTEND", true);
						this.air.oL("..");
						// The loop builds an indexed path such as [n] and stops when air.G rejects
						// it. Otherwise it adds a new entry, moves into that node, lets the entry
						// read itself, then steps back with "..". The next index is therefore
						// tested from the list node.
						while (true)
						{
							path.i("[");
							path.Y(this.transactions.h() + 3);
							path.B("]");
							if (!this.air.G(path.R()))
							{
								break;
							}
							InvestmentTransaction newTransaction = new InvestmentTransaction();
							this.transactions.Add(newTransaction);
							InvestmentTransaction transaction = (InvestmentTransaction)this.transactions.q();
							this.air.oL(path.R());
							transaction.Parse(this.air, this);
							this.air.oL("..");
						}
					}
					// Each later section is reached with ../ from the node where the previous
					// section left off.
					if (this.air.G("../INVPOSLIST"))
					{
						this.air.oL("../INVPOSLIST");
						// The index is recomputed from positions.h() on every pass, right after
						// the previous entry was added.
						while (true)
						{
							path.i("[");
							path.Y(this.positions.h() + 1);
							path.B("]");
							if (!this.air.G(path.R()))
							{
								break;
							}
							PositionEntry newPosition = new PositionEntry();
							this.positions.Add(newPosition);
							PositionEntry position = (PositionEntry)this.positions.q();
							this.air.oL(path.R());
							position.B(this.air, this);
							this.air.oL("..");
						}
					}
					// Cash figures are read from INVBAL, and the balance list is then nested under
					// it. The trailing ".." leaves INVBAL before open orders are checked.
					if (this.air.G("../INVBAL"))
					{
						this.air.oL("../INVBAL");
						this.c(this.availableCash, this.air, "AVAILCASH", true);
						this.c(this.marginBalance, this.air, "../MARGINBALANCE", true);
						this.c(this.shortBalance, this.air, "../SHORTBALANCE", true);
						this.c(this.buyingPower, this.air, "../BUYPOWER", false);
						if (this.air.G("../BALLIST"))
						{
							this.air.oL("../BALLIST");
							while (true)
							{
								path.i("[");
								path.Y(this.balances.h() + 1);
								path.B("]");
								if (!this.air.G(path.R()))
								{
									break;
								}
								BalanceInfo newBalance = new BalanceInfo();
								this.balances.Add(newBalance);
								BalanceInfo balance = (BalanceInfo)this.balances.q();
								this.air.oL(path.R());
								balance.Read(this.air, this);
								this.air.oL("..");
							}
						}
						this.air.oL("..");
					}
					if (this.air.G("../INVOOLIST"))
					{
						this.air.oL("../INVOOLIST");
						while (true)
						{
							path.i("[");
							path.Y(this.openOrders.h() + 1);
							path.B("]");
							if (!this.air.G(path.R()))
							{
								break;
							}
							OpenOrderEntry newOrder = new OpenOrderEntry();
							this.openOrders.Add(newOrder);
							OpenOrderEntry order = (OpenOrderEntry)this.openOrders.q();
							this.air.oL(path.R());
							order.t(this.air, this);
							this.air.oL("..");
						}
					}
					// Securities are looked up from the root, not relative to the statement node.
					this.air.oL("/");
					if (this.air.G(""))
					{
						this.air.oL("");
						while (true)
						{
							path.i("[");
							path.Y(this.securities.h() + 1);
							path.B("]");
							if (!this.air.G(path.R()))
							{
								break;
							}
							SecurityEntry newSecurity = new SecurityEntry();
							this.securities.Add(newSecurity);
							SecurityEntry security = (SecurityEntry)this.securities.q();
							this.air.oL(path.R());
							security.w(this.air);
							this.air.oL("..");
						}
					}
				}
				else if (this.qT() == 1)
				{
					if (D(this.air.L(), "") == 0)
					{
						this.Sg("");
					}
					else
					{
						this.Sg("");
					}
					// This branch reads only the default currency and then each INVCLOSING[n]
					// entry through AccountStatement.ReadFrom.
					this.c(this.currencyDefault, this.air, "INVSTMTENDRS/CURDEF", true);
					this.air.oL("..");
					while (true)
					{
						path.i("INVCLOSING[");
						path.Y(this.closings.h() + 1);
						path.B("]");
						if (!this.air.G(path.R()))
						{
							break;
						}
						AccountStatement newClosing = new AccountStatement();
						this.closings.Add(newClosing);
						AccountStatement closing = (AccountStatement)this.closings.q();
						this.air.oL(path.R());
						closing.ReadFrom(this.air, this);
						this.air.oL("..");
					}
				}
				return result;
			}
		}
		/// <summary>
		/// CorrectFITID and CorrectAction queries are answered from the transaction at query.o(),
		/// but only when query.w() is true. A recognised name whose w() check fails yields an empty
		/// string, and any other query goes to the base class.
		/// </summary>
		protected internal override string ResolveCorrection(OfxElementReader query)
		{
			checked
			{
				string result;
				if (query.G("CorrectFITID"))
				{
					if (query.w())
					{
						result = ((InvestmentTransaction)this.transactions.o(query.o())).GetCorrectFitId();
						return result;
					}
				}
				else if (query.G("CorrectAction"))
				{
					if (query.w())
					{
						result = ((InvestmentTransaction)this.transactions.o(query.o())).GetCorrectAction();
						return result;
					}
				}
				else
				{
					result = base.ResolveCorrection(query);
					return result;
				}
				result = "";
				return result;
			}
		}
		/// <summary>
		/// Passes message, code and detail to the listener's E; extra is not forwarded.
		/// </summary>
		public override void ForwardMessage(string message, int code, string detail, string extra)
		{
			checked
			{
				if (this.listener != null)
				{
					this.listener.E(message, code, detail);
				}
			}
		}
		/// <summary>
		/// Forwards the code and message to the listener's D, and does nothing when no listener was
		/// captured.
		/// </summary>
		public override void ForwardResult(int code, string message)
		{
			checked
			{
				if (this.listener != null)
				{
					this.listener.D(code, message);
				}
			}
		}
	}
}
