/*
 * Builds an OFX investment statement request, sends it, and parses the reply into account fields
 * and item lists. Request fields are set through setters, some of which run the value through
 * ParseDate. WriteTransactions then picks a template by OFX version and statement type and fills
 * its eleven slots. After submission, ParseAccountEntries walks the response with Navigator and
 * fills the shared text buffers and the transaction, position, balance, open order, other balance
 * and closing lists that the getters expose. ResetRequest and ClearResponseState restore defaults,
 * and status and message callbacks go to the owner when it is a ParseListener.
 */
namespace OfxStatements
{
	internal sealed class InvestmentStatementRequest : OfxRequest
	{
		/// <summary>
		/// The four include flags start false here, but InitDefaults sets each one to true during
		/// construction, and ResetRequest does the same.
		/// </summary>
		private bool includeTransactions = false;
		private bool includePositions = false;
		private bool includeBalances = false;
		private bool includeOpenOrders = false;
		/// <summary>
		/// Holds the template chosen by SelectTemplate; WriteTransactions fills its numbered ~n~
		/// slots and writes the result.
		/// </summary>
		private OfxWriter writer = new OfxWriter();
		private TextBuffer accountNumber = new TextBuffer();
		private TextBuffer brokerId = new TextBuffer();
		private TextBuffer startDate = new TextBuffer();
		private TextBuffer endDate = new TextBuffer();
		private TextBuffer asOfDate = new TextBuffer();
		/// <summary>
		/// Scratch buffer that GetUserId passes to FormatDateWith when it formats statementDate.
		/// </summary>
		private TextBuffer dateBuffer = new TextBuffer();
		private TextBuffer currency = new TextBuffer();
		private TextBuffer marketingInfo = new TextBuffer();
		private TextBuffer statementDate = new TextBuffer();
		/// <summary>
		/// ClearResponseState resets these balance amounts to "0" rather than to empty text, so
		/// they read as zero until an INVBAL element is parsed.
		/// </summary>
		private TextBuffer availableCash = new TextBuffer();
		private TextBuffer marginBalance = new TextBuffer();
		private TextBuffer shortBalance = new TextBuffer();
		private TextBuffer buyingPower = new TextBuffer();
		/// <summary>
		/// Set only when the constructor's owner is a ParseListener; while it is null, NotifyStatus
		/// and NotifyMessage do nothing.
		/// </summary>
		private ParseListener listener = null;
		/// <summary>
		/// Filled only for statement type 1, with one AccountStatement per INVCLOSING element.
		/// </summary>
		private ItemList closings = new ItemList();
		private ItemList transactions = new ItemList();
		private ItemList positions = new ItemList();
		private ItemList openOrders = new ItemList();
		private ItemList balances = new ItemList();
		private ItemList otherBalances = new ItemList();
		public InvestmentStatementRequest(object owner, object context)
			: base(owner, context)
		{
			// The owner is stored as the listener only when it is a ParseListener; any other owner
			// is still handed to the base constructor.
			bool skip = !(owner is ParseListener);
			if (!skip)
			{
				this.listener = (ParseListener)owner;
			}
			// An OfxException raised while setting defaults goes to HandleError instead of leaving
			// the constructor.
			try
			{
				this.InitDefaults();
			}
			catch (OfxException ex)
			{
				this.HandleError(ex);
			}
		}
		public int SetAccountNumber(string value)
		{
			this.accountNumber.SetText(value);
			int result = 0;
			return result;
		}
		public int SetBrokerId(string value)
		{
			this.brokerId.SetText(value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Parses the value into endDate, which WriteTransactions emits as the DTEND tag.
		/// </summary>
		public int SetFiOrgName(string value)
		{
			this.ParseDate(this.endDate, value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Parses the value into startDate, which WriteTransactions emits as the DTSTART tag.
		/// </summary>
		public int SetAppVersion(string value)
		{
			this.ParseDate(this.startDate, value);
			int result = 0;
			return result;
		}
		public int SetIncludeBalances(bool value)
		{
			this.includeBalances = value;
			int result = 0;
			return result;
		}
		public int SetIncludeOpenOrders(bool value)
		{
			this.includeOpenOrders = value;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Parses the value into asOfDate, which becomes the DTASOF tag in template slot 7.
		/// </summary>
		public int SetPassword(string value)
		{
			this.ParseDate(this.asOfDate, value);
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
		/// <summary>
		/// Returns the account number; WriteTransactions puts it in slot 2, and ValidateRequest
		/// requires it to be non-empty.
		/// </summary>
		public string ReadTicks()
		{
			string result = this.accountNumber.GetText();
			return result;
		}
		public string BrokerId()
		{
			string result = this.brokerId.GetText();
			return result;
		}
		public bool GetServerUrl()
		{
			bool result = this.includeBalances;
			return result;
		}
		public bool GetFiOrgName()
		{
			bool result = this.includeOpenOrders;
			return result;
		}
		public bool GetAppId()
		{
			bool result = this.includeTransactions;
			return result;
		}
		public bool GetAppVersion()
		{
			bool result = this.includePositions;
			return result;
		}
		public string GetOfxVersion()
		{
			string result = this.currency.GetText();
			return result;
		}
		/// <summary>
		/// Formats the statement date read from DTASOF, using dateBuffer as scratch space.
		/// </summary>
		public string GetUserId()
		{
			string result = this.FormatDateWith(this.dateBuffer, this.statementDate);
			return result;
		}
		/// <summary>
		/// Like the other list getters, this returns the live field and not a copy, so the caller
		/// sees the list emptied by ClearResponseState and refilled by a later parse.
		/// </summary>
		public ItemList GetPassword()
		{
			ItemList result = this.transactions;
			return result;
		}
		public ItemList GetSessionCookie()
		{
			ItemList result = this.positions;
			return result;
		}
		public ItemList GetClientUid()
		{
			ItemList result = this.openOrders;
			return result;
		}
		public ItemList GetUserCred1()
		{
			ItemList result = this.balances;
			return result;
		}
		public ItemList GetUserCred2()
		{
			ItemList result = this.otherBalances;
			return result;
		}
		/// <summary>
		/// ResetRequest already turns the four flags on, so they end true either way; the method
		/// always returns 0.
		/// </summary>
		private int InitDefaults()
		{
			this.ResetRequest();
			this.includeTransactions = true;
			this.includePositions = true;
			this.includeBalances = true;
			this.includeOpenOrders = true;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Chooses the writer template from the OFX version and the statement type. The version 1
		/// template leaves elements unclosed; the version 2 template closes them and adds slot ~10~
		/// for the image tag. Statement type 1 sets an empty template, and a version that matches
		/// neither 1 nor 2 leaves the previous template in place.
		/// </summary>
		private int SelectTemplate()
		{
			bool skip = !base.OfxVersion.Matches("1");
			if (!skip)
			{
				skip = !(base.GetStatementType() == 0);
				if (!skip)
				{
					this.writer.SetTemplate("<INVSTMTTRNRQ>\r\n<TRNUID>~0~\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~\r\n<ACCTID>~2~\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~\r\n</INCTRAN>\r\n<INCOO>~8~\r\n<INCPOS>\r\n~7~<INCLUDE>~6~\r\n</INCPOS>\r\n<INCBAL>~9~\r\n</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
				}
				else
				{
					skip = !(base.GetStatementType() == 1);
					if (!skip)
					{
						this.writer.SetTemplate("");
					}
				}
			}
			else
			{
				skip = !base.OfxVersion.Matches("2");
				if (!skip)
				{
					skip = !(base.GetStatementType() == 0);
					if (!skip)
					{
						this.writer.SetTemplate("<INVSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~</BROKERID>\r\n<ACCTID>~2~</ACCTID>\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~</INCLUDE>\r\n</INCTRAN>\r\n<INCOO>~8~</INCOO>\r\n<INCPOS>\r\n~7~<INCLUDE>~6~</INCLUDE>\r\n</INCPOS>\r\n<INCBAL>~9~</INCBAL>\r\n~10~</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
					}
					else
					{
						skip = !(base.GetStatementType() == 1);
						if (!skip)
						{
							this.writer.SetTemplate("");
						}
					}
				}
			}
			int result = 0;
			return result;
		}
		/// <summary>
		/// Blanks the account, broker and three date fields, turns all four include flags on, and
		/// then clears the response data, so a reused object starts over.
		/// </summary>
		private int ResetRequest()
		{
			this.SetAccountNumber("");
			this.SetBrokerId("");
			this.SetAppVersion("");
			this.SetFiOrgName("");
			this.SetIncludeBalances(true);
			this.SetIncludeOpenOrders(true);
			this.SetPassword("");
			this.SetIncludeTransactions(true);
			this.SetIncludePositions(true);
			this.ClearResponseState();
			int result = 0;
			return result;
		}
		/// <summary>
		/// Empties the parsed text fields, sets the four balance amounts to "0", clears five of the
		/// item lists and then defers to the base. The closings list is not among the lists
		/// cleared.
		/// </summary>
		public override int ClearResponseState()
		{
			this.marketingInfo.SetText("");
			this.statementDate.SetText("");
			this.currency.SetText("");
			this.availableCash.SetText("0");
			this.marginBalance.SetText("0");
			this.shortBalance.SetText("0");
			this.buyingPower.SetText("0");
			this.balances.Clear();
			this.openOrders.Clear();
			this.positions.Clear();
			this.otherBalances.Clear();
			this.transactions.Clear();
			int result = base.ClearResponseState();
			return result;
		}
		/// <summary>
		/// Resets the request fields before the base clears its own session state.
		/// </summary>
		public override void ClearSession()
		{
			this.ResetRequest();
			base.ClearSession();
		}
		/// <summary>
		/// Builds the request body. SelectTemplate runs first so the writer has a template; then
		/// all eleven slots are filled and passed to writer.Write in one call.
		/// </summary>
		public override void WriteTransactions(TextBuffer output, bool wrap)
		{
			this.SelectTemplate();
			string[] values = new string[11];
			// RandomUuid is written before its text is read, so slot 0, the TRNUID, carries the
			// value produced for this call.
			this.WriteUuid(this.RandomUuid);
			values[0] = this.RandomUuid.GetText();
			values[1] = this.BrokerId();
			values[2] = this.ReadTicks();
			// Slots 5, 6, 8 and 9 each take Y or N from one of the include getters.
			values[5] = (this.GetServerUrl() ? "Y" : "N");
			values[6] = (this.GetFiOrgName() ? "Y" : "N");
			values[8] = (this.GetAppId() ? "Y" : "N");
			values[9] = (this.GetAppVersion() ? "Y" : "N");
			// Each optional date becomes either a full tag line or an empty string, and an empty
			// string makes that template position vanish. Under OFX 2 the tag is closed, under OFX
			// 1 it is left open, and in both cases a CRLF follows.
			TextBuffer startTag = new TextBuffer();
			bool skip = this.startDate.GetLength() <= 0;
			TextBuffer endTag;
			TextBuffer asOfTag;
			TextBuffer imageTag;
			if (!skip)
			{
				startTag.SetText("<DTSTART>");
				startTag.Append(this.startDate.GetText());
				skip = !base.OfxVersion.Matches("2");
				if (!skip)
				{
					startTag.Append("</DTSTART>");
				}
				startTag.Append("\r\n");
			}
			values[3] = startTag.GetText();
			endTag = new TextBuffer();
			skip = this.endDate.GetLength() <= 0;
			if (!skip)
			{
				endTag.SetText("<DTEND>");
				endTag.Append(this.endDate.GetText());
				skip = !base.OfxVersion.Matches("2");
				if (!skip)
				{
					endTag.Append("</DTEND>");
				}
				endTag.Append("\r\n");
			}
			values[4] = endTag.GetText();
			asOfTag = new TextBuffer();
			skip = this.asOfDate.GetLength() <= 0;
			if (!skip)
			{
				asOfTag.SetText("<DTASOF>");
				asOfTag.Append(this.asOfDate.GetText());
				skip = !base.OfxVersion.Matches("2");
				if (!skip)
				{
					asOfTag.Append("</DTASOF>");
				}
				asOfTag.Append("\r\n");
			}
			values[7] = asOfTag.GetText();
			imageTag = new TextBuffer();
			// The image tag is set only when images are requested and the statement type is 0.
			// Only the version 2 template has a ~10~ slot to receive it.
			skip = !base.IsIncludeImages();
			if (!skip)
			{
				skip = !(base.GetStatementType() == 0);
				if (!skip)
				{
					imageTag.SetText("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
				else
				{
					skip = !(base.GetStatementType() == 1);
					if (!skip)
					{
						imageTag.SetText("");
					}
				}
			}
			values[10] = imageTag.GetText();
			skip = !wrap;
			if (!skip)
			{
				output.Append("");
			}
			// Writes the filled template into output; the count of 11 matches the length of
			// values.
			this.writer.Write(output, values, 11, false);
			skip = !wrap;
			if (!skip)
			{
				output.Append("");
			}
		}
		/// <summary>
		/// Checks both required fields, broker id first. Either one being empty throws OfxException
		/// with code 2000 before anything is sent.
		/// </summary>
		private void ValidateRequest()
		{
			bool skip = !(((ParserBase)this).GetTextLength(this.BrokerId()) == 0);
			if (!skip)
			{
				throw new OfxException(2000, "Missing required field: Broker Id is missing in the request.");
			}
			skip = !(((ParserBase)this).GetTextLength(this.ReadTicks()) == 0);
			if (!skip)
			{
				throw new OfxException(2000, "Missing required field: Account Number is missing in the request.");
			}
		}
		/// <summary>
		/// Validation runs before SubmitRequest, so a missing broker id or account number stops the
		/// call with an exception and no request is submitted.
		/// </summary>
		public int GetServerMessage()
		{
			this.ValidateRequest();
			int result = this.SubmitRequest();
			return result;
		}
		/// <summary>
		/// Reads a parsed response. The statement type is set from whichever response element is
		/// present. Type 0 then fills the account fields and the transaction, position, balance,
		/// open order and other balance lists, while type 1 fills closings. status is never
		/// changed, so any call that completes returns 0.
		/// </summary>
		public override int ParseAccountEntries()
		{
			int status = 0;
			TextBuffer path = new TextBuffer();
			// If neither probed element exists, the statement type keeps whatever value it had
			// before.
			bool skip = !this.Navigator.HasElement("");
			if (!skip)
			{
				this.Navigator.MoveTo("");
			}
			skip = !this.Navigator.HasElement("");
			if (!skip)
			{
				this.SetStatementType(0);
			}
			else
			{
				skip = !this.Navigator.HasElement("");
				if (!skip)
				{
					this.SetStatementType(1);
				}
			}
			skip = !(base.GetStatementType() == 0);
			if (!skip)
			{
				skip = !(this.CompareText(this.Navigator.GetElementName(), "") == 0);
				if (!skip)
				{
					this.ReadStatusBlock("");
				}
				else
				{
					skip = !this.Navigator.HasElement("");
					if (!skip)
					{
						this.ReadStatusBlock("");
					}
				}
				// Each path after the first is written relative to the element read just before
				// it, so the order of these reads matters. MKTGINFO is the one read here with
				// false as its last argument.
				this.ReadElement(this.currency, this.Navigator, "INVSTMTRS/CURDEF", true);
				this.ReadElement(this.statementDate, this.Navigator, "../DTASOF", true);
				this.ReadElement(this.marketingInfo, this.Navigator, "../MKTGINFO", false);
				// These two reads replace the accountNumber and brokerId that were set for the
				// request with the values carried in the response.
				this.ReadElement(this.accountNumber, this.Navigator, "../INVACCTFROM/ACCTID", true);
				this.ReadElement(this.brokerId, this.Navigator, "../BROKERID", true);
				this.Navigator.MoveTo("../");
				skip = !this.Navigator.HasElement("../INVTRANLIST");
				if (!skip)
				{
					this.Navigator.MoveTo("../INVTRANLIST");
					// DTSTART and DTEND likewise overwrite the request's startDate and endDate.
					this.ReadElement(this.startDate, this.Navigator, "DTSTART", true);
					this.ReadElement(this.endDate, this.Navigator, "../DTEND", true);
					this.Navigator.MoveTo("..");
					// Transactions are probed by position. With an empty list the first probe is
					// [3], then [4], and so on. Each item is added before it is read, which
					// advances the count, and the loop stops at the first index that does not
					// exist.
					while (true)
					{
						path.SetText("[");
						path.AppendNumber(this.transactions.GetCount() + 3);
						path.Append("]");
						skip = this.Navigator.HasElement(path.GetText());
						if (!skip)
						{
							break;
						}
						InvestmentTransaction transaction = new InvestmentTransaction();
						this.transactions.Add(transaction);
						InvestmentTransaction current = (InvestmentTransaction)this.transactions.GetLast();
						this.Navigator.MoveTo(path.GetText());
						current.ReadTransaction(this.Navigator, this);
						this.Navigator.MoveTo("..");
					}
				}
				skip = !this.Navigator.HasElement("../INVPOSLIST");
				if (!skip)
				{
					this.Navigator.MoveTo("../INVPOSLIST");
					// Uses the same probing pattern, starting from [1]: each PositionEntry is
					// appended, read at its index, and then the navigator steps back to the list
					// before the next probe.
					while (true)
					{
						path.SetText("[");
						path.AppendNumber(this.positions.GetCount() + 1);
						path.Append("]");
						skip = this.Navigator.HasElement(path.GetText());
						if (!skip)
						{
							break;
						}
						PositionEntry position = new PositionEntry();
						this.positions.Add(position);
						PositionEntry current = (PositionEntry)this.positions.GetLast();
						this.Navigator.MoveTo(path.GetText());
						current.Read(this.Navigator, this);
						this.Navigator.MoveTo("..");
					}
				}
				skip = !this.Navigator.HasElement("../INVBAL");
				if (!skip)
				{
					this.Navigator.MoveTo("../INVBAL");
					this.ReadElement(this.availableCash, this.Navigator, "AVAILCASH", true);
					this.ReadElement(this.marginBalance, this.Navigator, "../MARGINBALANCE", true);
					this.ReadElement(this.shortBalance, this.Navigator, "../SHORTBALANCE", true);
					this.ReadElement(this.buyingPower, this.Navigator, "../BUYPOWER", false);
					skip = !this.Navigator.HasElement("../BALLIST");
					if (!skip)
					{
						this.Navigator.MoveTo("../BALLIST");
						while (true)
						{
							path.SetText("[");
							path.AppendNumber(this.balances.GetCount() + 1);
							path.Append("]");
							skip = this.Navigator.HasElement(path.GetText());
							if (!skip)
							{
								break;
							}
							BalanceInfo balance = new BalanceInfo();
							this.balances.Add(balance);
							BalanceInfo current = (BalanceInfo)this.balances.GetLast();
							this.Navigator.MoveTo(path.GetText());
							current.Read(this.Navigator, this);
							this.Navigator.MoveTo("..");
						}
					}
					this.Navigator.MoveTo("..");
				}
				skip = !this.Navigator.HasElement("../INVOOLIST");
				if (!skip)
				{
					this.Navigator.MoveTo("../INVOOLIST");
					while (true)
					{
						path.SetText("[");
						path.AppendNumber(this.openOrders.GetCount() + 1);
						path.Append("]");
						skip = this.Navigator.HasElement(path.GetText());
						if (!skip)
						{
							break;
						}
						OpenOrderEntry order = new OpenOrderEntry();
						this.openOrders.Add(order);
						OpenOrderEntry current = (OpenOrderEntry)this.openOrders.GetLast();
						this.Navigator.MoveTo(path.GetText());
						current.Read(this.Navigator, this);
						this.Navigator.MoveTo("..");
					}
				}
				// Returns to the document root before looking for the other balance list, whose
				// entries are read with Read(Navigator) and no owner.
				this.Navigator.MoveTo("/");
				skip = !this.Navigator.HasElement("");
				if (!skip)
				{
					this.Navigator.MoveTo("");
					while (true)
					{
						path.SetText("[");
						path.AppendNumber(this.otherBalances.GetCount() + 1);
						path.Append("]");
						skip = this.Navigator.HasElement(path.GetText());
						if (!skip)
						{
							break;
						}
						OtherBalanceEntry otherBalance = new OtherBalanceEntry();
						this.otherBalances.Add(otherBalance);
						OtherBalanceEntry current = (OtherBalanceEntry)this.otherBalances.GetLast();
						this.Navigator.MoveTo(path.GetText());
						current.Read(this.Navigator);
						this.Navigator.MoveTo("..");
					}
				}
			}
			else
			{
				// Statement type 1 reads the status block, then the currency from
				// INVSTMTENDRS/CURDEF, then one AccountStatement per INVCLOSING[n], counting from
				// 1.
				skip = !(base.GetStatementType() == 1);
				if (!skip)
				{
					skip = !(this.CompareText(this.Navigator.GetElementName(), "") == 0);
					if (!skip)
					{
						this.ReadStatusBlock("");
					}
					else
					{
						this.ReadStatusBlock("");
					}
					this.ReadElement(this.currency, this.Navigator, "INVSTMTENDRS/CURDEF", true);
					this.Navigator.MoveTo("..");
					while (true)
					{
						path.SetText("INVCLOSING[");
						path.AppendNumber(this.closings.GetCount() + 1);
						path.Append("]");
						skip = this.Navigator.HasElement(path.GetText());
						if (!skip)
						{
							break;
						}
						AccountStatement closing = new AccountStatement();
						this.closings.Add(closing);
						AccountStatement current = (AccountStatement)this.closings.GetLast();
						this.Navigator.MoveTo(path.GetText());
						current.Load(this.Navigator, this);
						this.Navigator.MoveTo("..");
					}
				}
			}
			int result = status;
			return result;
		}
		/// <summary>
		/// CorrectFITID and CorrectAction are answered from the transaction at the parameter's
		/// index. Either name without an index yields an empty string, and any other name goes to
		/// the base.
		/// </summary>
		protected internal override string ResolveParameter(CorrectionRequest parameter)
		{
			string result;
			bool skip = !parameter.IsParameter("CorrectFITID");
			if (!skip)
			{
				skip = !parameter.HasIndex();
				if (!skip)
				{
					result = ((InvestmentTransaction)this.transactions.GetItem(parameter.GetIndex())).CorrectFitId();
					return result;
				}
			}
			else
			{
				skip = !parameter.IsParameter("CorrectAction");
				if (!skip)
				{
					skip = !parameter.HasIndex();
					if (!skip)
					{
						result = ((InvestmentTransaction)this.transactions.GetItem(parameter.GetIndex())).CorrectAction();
						return result;
					}
				}
				else
				{
					result = base.ResolveParameter(parameter);
					return result;
				}
			}
			result = "";
			return result;
		}
		/// <summary>
		/// Forwards the name, code and message to the listener; detail is not passed on, and with
		/// no listener the call is ignored.
		/// </summary>
		public override void NotifyStatus(string name, int code, string message, string detail)
		{
			bool skip = this.listener == null;
			if (!skip)
			{
				this.listener.OnStatus(name, code, message);
			}
		}
		/// <summary>
		/// Forwards to the listener only when one was set at construction.
		/// </summary>
		public override void NotifyMessage(int code, string message)
		{
			bool skip = this.listener == null;
			if (!skip)
			{
				this.listener.OnMessage(code, message);
			}
		}
	}
}
