/*
 * Requests and parses OFX credit-card statements. StatementLoader builds a request from an account
 * id and optional start and end dates, validates it, submits it, and then walks the response with
 * its Navigator to fill the currency, the balances, and either a transaction list or a list of
 * closing records. GetAuthToken and GetNewPassword set statement type 0 or 1 before validating and
 * submitting. ParseAccountEntries resets that type from the elements it finds, then takes the
 * matching branch. AccountStatement reads one closing record from the reader's current element and
 * formats its amounts and dates through the request that loaded it, while MfaPhrase reads a phrase
 * id and label the same way.
 */
using System.Data.Odbc;
using System.Windows.Forms;

namespace OfxStatements
{
	/// <summary>
	/// Keeps the request fields and the parsed response for one account, and forwards status and
	/// message callbacks to an owner that implements IStatementListener.
	/// </summary>
	internal sealed class StatementLoader : OfxRequest
	{
		/// <summary>
		/// Statement position used when parsing: when it is above zero, ParseAccountEntries moves
		/// to element [statementIndex + 1], so 0 and 1 never pick the same element.
		/// </summary>
		private int statementIndex;

		private OfxWriter writer = new OfxWriter();

		private TextBuffer accountId = new TextBuffer();

		private TextBuffer dtStart = new TextBuffer();

		private TextBuffer startScratch = new TextBuffer();

		private TextBuffer dtEnd = new TextBuffer();

		private TextBuffer endScratch = new TextBuffer();

		private TextBuffer availableBalance = new TextBuffer();

		private TextBuffer availableDate = new TextBuffer();

		/// <summary>
		/// Scratch buffer handed to FormatDateWith together with the raw availableDate text.
		/// </summary>
		private TextBuffer availableDateText = new TextBuffer();

		private TextBuffer ledgerBalance = new TextBuffer();

		private TextBuffer ledgerDate = new TextBuffer();

		/// <summary>
		/// Scratch buffer handed to FormatDateWith together with the raw ledgerDate text.
		/// </summary>
		private TextBuffer ledgerDateText = new TextBuffer();

		private TextBuffer currency = new TextBuffer();

		internal AccountStatement Period = new AccountStatement();

		/// <summary>
		/// Stays null when the owner does not implement IStatementListener, and NotifyStatus and
		/// NotifyMessage then do nothing.
		/// </summary>
		private IStatementListener listener;

		/// <summary>
		/// Filled by the type 0 branch of ParseAccountEntries and emptied by ClearResponseState.
		/// </summary>
		private ItemList transactions = new ItemList();

		/// <summary>
		/// Filled by the type 1 branch of ParseAccountEntries, which numbers its CCCLOSING probes
		/// from this list's current count.
		/// </summary>
		private ItemList closings = new ItemList();

		/// <summary>
		/// An OfxException thrown by Initialize goes to ReportError instead of propagating, so the
		/// constructor still returns an object.
		/// </summary>
		public StatementLoader(object owner, object context) : base(owner, context)
		{
			bool flag = owner is IStatementListener;
			if (flag)
			{
				this.listener = (IStatementListener)owner;
			}
			try
			{
				this.Initialize();
			}
			catch (OfxException ex)
			{
				this.ReportError(ex);
			}
		}

		public void SetAccountId(string value)
		{
			this.accountId.SetText(value);
		}

		/// <summary>
		/// Stores through ParseDate into dtEnd and returns ParseDate's result unchanged; Reset
		/// calls it with an empty string.
		/// </summary>
		public int ParseDtEnd(string value)
		{
			int result = this.ParseDate(this.dtEnd, value);
			return result;
		}

		public int ParseDtStart(string value)
		{
			int result = this.ParseDate(this.dtStart, value);
			return result;
		}

		/// <summary>
		/// Negative values are rejected with code 432 before anything is stored, and zero is
		/// accepted. The setter path in ResolveParameter assigns the field directly and does not
		/// pass through this check.
		/// </summary>
		public void SetStatementIndex(int index)
		{
			bool flag = index < 0;
			if (flag)
			{
				throw new OfxException(432, "Statement index is invalid.");
			}
			this.statementIndex = index;
		}

		/// <summary>
		/// Returns statementIndex, which ParseAccountEntries uses to choose which statement element
		/// to read.
		/// </summary>
		public int ReadTicks()
		{
			int result = this.statementIndex;
			return result;
		}

		public string GetAccountId()
		{
			string result = this.accountId.GetText();
			return result;
		}

		/// <summary>
		/// Returns the CURDEF text read by ParseAccountEntries.
		/// </summary>
		public string GetServerUrl()
		{
			string result = this.currency.GetText();
			return result;
		}

		/// <summary>
		/// Passes the available balance text through FormatCurrency on each call.
		/// </summary>
		public string GetFiOrgName()
		{
			string result = this.FormatCurrency(this.availableBalance.GetText());
			return result;
		}

		public string GetAppId()
		{
			string result = this.FormatCurrency(this.ledgerBalance.GetText());
			return result;
		}

		/// <summary>
		/// Formats the available-balance DTASOF text, using availableDateText as the working
		/// buffer.
		/// </summary>
		public string GetAppVersion()
		{
			string result = this.FormatDateWith(this.availableDateText, this.availableDate);
			return result;
		}

		public string GetOfxVersion()
		{
			string result = this.FormatDateWith(this.ledgerDateText, this.ledgerDate);
			return result;
		}

		/// <summary>
		/// Returns the transactions field itself, so a later parse or ClearResponseState changes
		/// the list the caller already holds.
		/// </summary>
		public ItemList GetUserId()
		{
			ItemList result = this.transactions;
			return result;
		}

		public ItemList GetPassword()
		{
			ItemList result = this.closings;
			return result;
		}

		private void Initialize()
		{
			this.Reset();
		}

		/// <summary>
		/// Chooses the writer template from the OFX version and the statement type. Version "1" is
		/// tested first, then "2". Any other version or type leaves the current template in place,
		/// and the method returns 0 every time.
		/// </summary>
		private int PrepareTemplate()
		{
			int result;
			bool flag = !base.OfxVersion.Matches("1");
			if (!flag)
			{
				flag = !(this.GetStatementType() == 0);
				if (!flag)
				{
					this.writer.SetTemplate("");
				}
				else
				{
					flag = !(this.GetStatementType() == 1);
					if (!flag)
					{
						this.writer.SetTemplate("");
					}
				}
			}
			else
			{
				flag = !base.OfxVersion.Matches("2");
				if (!flag)
				{
					flag = !(this.GetStatementType() == 0);
					if (!flag)
					{
						this.writer.SetTemplate("");
					}
					else
					{
						flag = !(this.GetStatementType() == 1);
						if (!flag)
						{
							this.writer.SetTemplate("");
						}
					}
				}
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Sets the account id, both dates and the statement index back to their starting values,
		/// then clears the response fields; Initialize and ClearSession both run it.
		/// </summary>
		private int Reset()
		{
			this.SetAccountId("");
			this.ParseDtEnd("");
			this.ParseDtStart("");
			this.SetStatementIndex(0);
			this.ClearResponseState();
			int result = 0;
			return result;
		}

		/// <summary>
		/// Both balances go back to "0", and the dates, the currency and the transaction list are
		/// emptied before the base state is cleared. The method returns the base result, and it
		/// leaves accountId and closings as they are.
		/// </summary>
		public override int ClearResponseState()
		{
			this.availableBalance.SetText("0");
			this.availableDate.SetText("");
			this.ledgerBalance.SetText("0");
			this.ledgerDate.SetText("");
			this.currency.SetText("");
			this.transactions.Clear();
			int result = base.ClearResponseState();
			return result;
		}

		/// <summary>
		/// Local fields are reset before the base session is cleared.
		/// </summary>
		public override void ClearSession()
		{
			this.Reset();
			base.ClearSession();
		}

		/// <summary>
		/// The account id is checked first (code 2000), and then images are refused for type 0
		/// (code 202), so a request that fails both checks reports 2000.
		/// </summary>
		private void ValidateRequest()
		{
			bool flag = !(this.TextLength(this.GetAccountId()) == 0);
			if (!flag)
			{
				throw new OfxException(2000, "Missing required field: CC Account Number is missing in the request.");
			}
			// The check passes unless images are requested and the statement type is 0.
			flag = (!this.IsIncludeImages() || this.GetStatementType() != 0);
			if (!flag)
			{
				throw new OfxException(202, "Transaction Images are not available for Credit Card statements.");
			}
		}

		/// <summary>
		/// Fills the five slots that writer.Write expects: a new UUID, the account id, an optional
		/// DTSTART line, an optional DTEND line and an images slot. PrepareTemplate runs first so
		/// the writer uses the template for the current version and type.
		/// </summary>
		public override void WriteTransactions(TextBuffer output, bool wrap)
		{
			this.PrepareTemplate();
			string[] array = new string[5];
			// WriteUuid runs before RandomUuid's text is read, so slot 0 gets the value just
			// produced.
			this.WriteUuid(base.RandomUuid);
			array[0] = base.RandomUuid.GetText();
			array[1] = this.GetAccountId();
			TextBuffer ey = new TextBuffer();
			bool flag = this.dtStart.GetLength() > 0;
			if (flag)
			{
				ey.SetText("<DTSTART>");
				ey.Append(this.dtStart.GetText());
				// Closing tags are added only when the version matches "2". For a start value D
				// this gives "<DTSTART>D</DTSTART>\r\n" under version 2 and "<DTSTART>D\r\n"
				// otherwise.
				flag = !base.OfxVersion.Matches("2");
				if (!flag)
				{
					ey.Append("</DTSTART>");
				}
				ey.Append("\r\n");
			}
			array[2] = ey.GetText();
			TextBuffer ey2 = new TextBuffer();
			flag = this.dtEnd.GetLength() > 0;
			if (flag)
			{
				ey2.SetText("<DTEND>");
				ey2.Append(this.dtEnd.GetText());
				flag = !base.OfxVersion.Matches("2");
				if (!flag)
				{
					ey2.Append("</DTEND>");
				}
				ey2.Append("\r\n");
			}
			array[3] = ey2.GetText();
			TextBuffer ey3 = new TextBuffer();
			// The images slot is filled only for type 1 requests that ask for images; in every
			// other case it holds the text of an unused buffer.
			flag = (this.IsIncludeImages() && this.GetStatementType() == 1);
			if (flag)
			{
				ey3.SetText("");
			}
			array[4] = ey3.GetText();
			flag = !wrap;
			if (!flag)
			{
				output.Append("");
			}
			this.writer.Write(output, array, 5, false);
			flag = !wrap;
			if (!flag)
			{
				output.Append("");
			}
		}

		/// <summary>
		/// Sets type 0 and validates before submitting, so a validation exception stops the call
		/// before SubmitRequest runs, and SubmitRequest's result is returned as is.
		/// </summary>
		public int GetAuthToken()
		{
			this.SetStatementType(0);
			this.ValidateRequest();
			int result = this.SubmitRequest();
			return result;
		}

		/// <summary>
		/// Same sequence as GetAuthToken, but with statement type 1.
		/// </summary>
		public int GetNewPassword()
		{
			this.SetStatementType(1);
			this.ValidateRequest();
			int result = this.SubmitRequest();
			return result;
		}

		/// <summary>
		/// Fixes the statement type from the response elements, reads the status block and the
		/// currency, then reads either balances and transactions (type 0) or closing records (type
		/// 1). num is assigned only in the catch block, which always throws, so the method returns
		/// 0 whenever it returns.
		/// </summary>
		public override int ParseAccountEntries()
		{
			int num = 0;
			TextBuffer ey = new TextBuffer();
			bool flag = !this.Navigator.HasElement("");
			if (!flag)
			{
				this.Navigator.MoveTo("");
			}
			flag = !this.Navigator.HasElement("");
			if (!flag)
			{
				this.SetStatementType(0);
				// With statementIndex 2, for example, the navigator moves to "[3]".
				flag = (this.ReadTicks() > 0);
				if (flag)
				{
					ey.SetText("[");
					ey.Append(this.ReadTicks() + 1);
					ey.Append("]");
					try
					{
						this.Navigator.MoveTo(ey.GetText());
					}
					catch (OfxException ex)
					{
						num = ex.GetCode();
						// A navigation failure with code 207 becomes code 432, "Invalid
						// StatementIndex". Any other code is rethrown wrapped in a new
						// OfxException.
						flag = !(num == 207);
						if (!flag)
						{
							throw new OfxException(432, "Invalid StatementIndex.");
						}
						throw new OfxException(ex);
					}
				}
			}
			else
			{
				flag = !this.Navigator.HasElement("");
				if (!flag)
				{
					this.SetStatementType(1);
				}
			}
			flag = !(this.GetStatementType() == 0);
			if (!flag)
			{
				flag = !(this.CompareText(this.Navigator.GetCurrentName(), "") == 0);
				if (!flag)
				{
					this.ReadStatusBlock("");
					// When statementIndex is above zero, the navigator goes up one level and then
					// into [statementIndex + 1] after the status block has been read.
					flag = !(this.ReadTicks() <= 0);
					if (flag)
					{
						this.Navigator.MoveTo("..");
						ey.SetText("[");
						ey.Append(this.ReadTicks() + 1);
						ey.Append("]");
						this.Navigator.MoveTo(ey.GetText());
					}
				}
				else
				{
					this.ReadStatusBlock("");
				}
				// Every path after this first one starts with "..", relative to where the previous
				// read ended, so these reads must stay in this order.
				this.ReadElement(this.currency, this.Navigator, "CCSTMTRS/CURDEF", true);
				this.ReadElement(this.accountId, this.Navigator, "../CCACCTFROM/ACCTID", true);
				this.ReadElement(this.ledgerBalance, this.Navigator, "../../LEDGERBAL/BALAMT", true);
				this.ReadElement(this.ledgerDate, this.Navigator, "../DTASOF", true);
				// When AVAILBAL is absent, both of its fields are set to empty text, not to the
				// "0" that ClearResponseState stores.
				flag = !this.Navigator.HasElement("../../AVAILBAL/");
				if (!flag)
				{
					this.ReadElement(this.availableBalance, this.Navigator, "../../AVAILBAL/BALAMT", true);
					this.ReadElement(this.availableDate, this.Navigator, "../DTASOF", true);
				}
				else
				{
					this.availableBalance.SetText("");
					this.availableDate.SetText("");
				}
				flag = !this.Navigator.HasElement("../../BANKTRANLIST");
				if (!flag)
				{
					this.Navigator.MoveTo("../../BANKTRANLIST");
					// The DTEND path depends on whether DTSTART was read. If DTSTART was found,
					// DTEND is reached through ".."; if not, it is read from BANKTRANLIST
					// directly.
					this.ReadElement(this.dtStart, this.Navigator, "DTSTART", false);
					flag = (this.dtStart.GetLength() > 0);
					if (!flag)
					{
						this.ReadElement(this.dtEnd, this.Navigator, "DTEND", false);
					}
					else
					{
						this.ReadElement(this.dtEnd, this.Navigator, "../DTEND", false);
					}
					// The navigator moves up once after either date has been read, so the
					// transaction probes start from the same level in every case.
					flag = (this.dtStart.GetLength() > 0 || this.dtEnd.GetLength() > 0);
					if (flag)
					{
						this.Navigator.MoveTo("..");
					}
					// Probes indexes count + 1 in turn (1, 2, 3, …) and stops at the first index
					// not found. Each record is added to the list before it is parsed, with this
					// loader as its owner, and the navigator goes back up after each record.
					while (true)
					{
						ey.SetText("");
						ey.Append(this.transactions.GetCount() + 1);
						ey.Append("]");
						flag = !this.Navigator.HasElement(ey.GetText());
						if (!flag)
						{
							TransactionRecord fV = new TransactionRecord();
							this.transactions.Add(fV);
							TransactionRecord fV2 = (TransactionRecord)this.transactions.GetLast();
							this.Navigator.MoveTo(ey.GetText());
							fV2.Parse(this.Navigator, this);
							this.Navigator.MoveTo("..");
							continue;
						}
						break;
					}
				}
			}
			else
			{
				flag = !(this.GetStatementType() == 1);
				if (!flag)
				{
					flag = !(this.CompareText(this.Navigator.GetCurrentName(), "") == 0);
					if (!flag)
					{
						this.ReadStatusBlock("");
					}
					else
					{
						this.ReadStatusBlock("");
					}
					// Reads CURDEF under CCSTMTENDRS and then moves up one level, where the
					// CCCLOSING probes start.
					this.ReadElement(this.currency, this.Navigator, "CCSTMTENDRS/CURDEF", true);
					this.Navigator.MoveTo("..");
					// Probes CCCLOSING[1], CCCLOSING[2] and so on from the current list count, and
					// stops at the first one missing. Each AccountStatement loads with this loader
					// as its request so that its getters can format values.
					while (true)
					{
						ey.SetText("CCCLOSING[");
						ey.Append(this.closings.GetCount() + 1);
						ey.Append("]");
						flag = !this.Navigator.HasElement(ey.GetText());
						if (flag)
						{
							break;
						}
						AccountStatement jY = new AccountStatement();
						this.closings.Add(jY);
						AccountStatement jY2 = (AccountStatement)this.closings.GetLast();
						this.Navigator.MoveTo(ey.GetText());
						jY2.Load(this.Navigator, this);
						this.Navigator.MoveTo("..");
					}
				}
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// Handles three parameter names and passes all others to the base class. StatementIndex
		/// can be read or written. CorrectFITID and CorrectAction can only be read, from the
		/// transaction at the request's index, and writing either one returns empty text and
		/// changes nothing.
		/// </summary>
		protected internal override string ResolveParameter(CorrectionRequest request)
		{
			bool flag = request.IsNamed("StatementIndex");
			string result;
			if (flag)
			{
				flag = request.IsQuery();
				if (flag)
				{
					result = this.statementIndex.ToString();
				}
				else
				{
					// Assigns the value directly, so a negative value is stored without the 432
					// check that SetStatementIndex makes.
					this.statementIndex = request.GetIntValue();
					result = "";
				}
			}
			else
			{
				flag = request.IsNamed("CorrectFITID");
				if (flag)
				{
					flag = request.IsQuery();
					if (flag)
					{
						result = ((TransactionRecord)this.transactions.GetItem(request.GetIndex())).GetCorrectFitId();
					}
					else
					{
						result = "";
					}
				}
				else
				{
					flag = request.IsNamed("CorrectAction");
					if (flag)
					{
						flag = request.IsQuery();
						if (flag)
						{
							result = ((TransactionRecord)this.transactions.GetItem(request.GetIndex())).GetCorrectAction();
						}
						else
						{
							result = "";
						}
					}
					else
					{
						result = base.ResolveParameter(request);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Forwards status, code and message to the listener, if there is one; detail is not passed
		/// on.
		/// </summary>
		public override void NotifyStatus(string status, int code, string message, string detail)
		{
			bool flag = this.listener == null;
			if (!flag)
			{
				this.listener.OnStatus(status, code, message);
			}
		}

		/// <summary>
		/// Forwards code and message only when a listener is present.
		/// </summary>
		public override void NotifyMessage(int code, string message)
		{
			bool flag = this.listener == null;
			if (!flag)
			{
				this.listener.OnMessage(code, message);
			}
		}
	}
}
namespace OfxStatements
{
	/// <summary>
	/// Holds one MFA phrase read from the reader's current element, together with the reader path
	/// where it was found.
	/// </summary>
	internal sealed class MfaPhrase : OfxElement
	{
		private TextBuffer path = new TextBuffer();

		private TextBuffer phraseId = new TextBuffer();

		private TextBuffer phraseLabel = new TextBuffer();

		private TextBuffer phraseText = new TextBuffer();

		/// <summary>
		/// A static array shared by every instance, which each constructor fills again with the
		/// same four strings in the same order.
		/// </summary>
		private static string[] phraseTypes = new string[4];

		public MfaPhrase()
		{
			int num = 0;
			MfaPhrase.phraseTypes[num++] = "ALPHAONLY";
			MfaPhrase.phraseTypes[num++] = "NUMERICONLY";
			MfaPhrase.phraseTypes[num++] = "ALPHAORNUMERIC";
			MfaPhrase.phraseTypes[num++] = "ALPHAANDNUMERIC";
			this.path.Clear();
			this.phraseId.Clear();
			this.phraseLabel.Clear();
			this.phraseText.Clear();
		}

		/// <summary>
		/// Records the reader path first, then reads MFAPHRASEID through the three-argument
		/// WriteElement and MFAPHRASELABEL with the flag set to false.
		/// </summary>
		public void ReadPhrase(OfxReader reader)
		{
			this.path.SetText(reader.GetPath());
			OfxElement.WriteElement(reader, "MFAPHRASEID", this.phraseId);
			OfxElement.WriteElement(reader, "MFAPHRASELABEL", this.phraseLabel, false);
		}

		/// <summary>
		/// Empties all four buffers and returns 0.
		/// </summary>
		public int ResetPhrase()
		{
			this.path.Clear();
			this.phraseId.Clear();
			this.phraseLabel.Clear();
			this.phraseText.Clear();
			int result = 0;
			return result;
		}

		public string GetPhraseId()
		{
			string result = this.phraseId.GetText();
			return result;
		}

		public string GetPhraseText()
		{
			string result = this.phraseText.GetText();
			return result;
		}
	}
}
namespace OfxStatements
{
	/// <summary>
	/// Holds one closing record. Dates are kept as raw text beside a buffer used when formatting,
	/// and amounts are formatted through the request that loaded the record.
	/// </summary>
	internal sealed class AccountStatement : OfxElement
	{
		private TextBuffer path = new TextBuffer();

		private TextBuffer fitId = new TextBuffer();

		private TextBuffer openDateRaw = new TextBuffer();

		private TextBuffer openDate = new TextBuffer();

		private TextBuffer closeDateRaw = new TextBuffer();

		private TextBuffer closeDate = new TextBuffer();

		private TextBuffer nextDateRaw = new TextBuffer();

		private TextBuffer nextDate = new TextBuffer();

		private TextBuffer openingBalance = new TextBuffer();

		private TextBuffer closingBalance = new TextBuffer();

		private TextBuffer financeCharge = new TextBuffer();

		private TextBuffer depositAndCredit = new TextBuffer();

		private TextBuffer purchaseAndAdvance = new TextBuffer();

		private TextBuffer imageRef = new TextBuffer();

		private TextBuffer imageRefType = new TextBuffer();

		private TextBuffer postStartRaw = new TextBuffer();

		private TextBuffer postStart = new TextBuffer();

		private TextBuffer postEndRaw = new TextBuffer();

		private TextBuffer postEnd = new TextBuffer();

		private TextBuffer paymentDueRaw = new TextBuffer();

		private TextBuffer paymentDue = new TextBuffer();

		private TextBuffer minPaymentDue = new TextBuffer();

		private TextBuffer debitAdjustment = new TextBuffer();

		private TextBuffer creditLimit = new TextBuffer();

		private TextBuffer loanInterest = new TextBuffer();

		private TextBuffer loanRate = new TextBuffer();

		private TextBuffer rateType = new TextBuffer();

		/// <summary>
		/// Null until Load runs, and every formatting getter returns empty text while it is null.
		/// </summary>
		private OfxRequest request;

		public AccountStatement()
		{
		}

		/// <summary>
		/// Reads every field relative to the reader's current element. Where an element is absent,
		/// its alternative name or values read later can replace what is already in the buffer.
		/// </summary>
		public void Load(OfxReader reader, OfxRequest owner)
		{
			this.request = owner;
			this.path.SetText(reader.GetPath());
			OfxElement.WriteElement(reader, "FITID", this.fitId);
			OfxElement.WriteElement(reader, "DTOPEN", this.openDateRaw, false);
			OfxElement.WriteElement(reader, "DTCLOSE", this.closeDateRaw, false);
			OfxElement.WriteElement(reader, "DTNEXT", this.nextDateRaw, false);
			OfxElement.WriteElement(reader, "BALOPEN", this.openingBalance, false);
			OfxElement.WriteElement(reader, "BALCLOSE", this.closingBalance, false);
			OfxElement.WriteElement(reader, "DTPOSTSTART", this.postStartRaw, false);
			OfxElement.WriteElement(reader, "DTPOSTEND", this.postEndRaw, false);
			// Moves into IMAGEDATA to read both image fields and then back up, so the reads after
			// this block start from the record element again. When IMAGEDATA is absent, both
			// fields are emptied.
			bool flag = !reader.HasElement("IMAGEDATA");
			if (!flag)
			{
				reader.MoveTo("IMAGEDATA");
				OfxElement.WriteElement(reader, "IMAGEREF", this.imageRef, false);
				OfxElement.WriteElement(reader, "IMAGEREFTYPE", this.imageRefType, false);
				reader.MoveTo("..");
			}
			else
			{
				this.imageRef.SetText("");
				this.imageRefType.SetText("");
			}
			OfxElement.WriteElement(reader, "FINCHG", this.financeCharge, false);
			// When FINCHG gives empty text, TOTALFEES is read into the same buffer instead; the
			// two blocks below follow the same fallback pattern for deposits and purchases.
			flag = !(this.MeasureText(this.financeCharge.GetText()) == 0);
			if (!flag)
			{
				OfxElement.WriteElement(reader, "TOTALFEES", this.financeCharge, false);
			}
			OfxElement.WriteElement(reader, "PAYANDCREDIT", this.depositAndCredit, false);
			flag = !(this.MeasureText(this.depositAndCredit.GetText()) == 0);
			if (!flag)
			{
				OfxElement.WriteElement(reader, "DEPANDCREDIT", this.depositAndCredit, false);
			}
			OfxElement.WriteElement(reader, "PURANDADV", this.purchaseAndAdvance, false);
			flag = !(this.MeasureText(this.purchaseAndAdvance.GetText()) == 0);
			if (!flag)
			{
				OfxElement.WriteElement(reader, "CHKANDDEB", this.purchaseAndAdvance, false);
			}
			OfxElement.WriteElement(reader, "DTPMTDUE", this.paymentDueRaw, false);
			OfxElement.WriteElement(reader, "MINPMTDUE", this.minPaymentDue, false);
			OfxElement.WriteElement(reader, "DEBADJ", this.debitAdjustment, false);
			OfxElement.WriteElement(reader, "CREDITLIMIT", this.creditLimit, false);
			// LOANINTYTD is read inside LOANINT and the reader then moves up one level; when
			// LOANINT is absent, TOTALINT is read into the same buffer.
			flag = !reader.HasElement("LOANINT");
			if (!flag)
			{
				OfxElement.WriteElement(reader, "LOANINT/LOANINTYTD", this.loanInterest, false);
				reader.MoveTo("..");
			}
			else
			{
				OfxElement.WriteElement(reader, "TOTALINT", this.loanInterest, false);
			}
			// RATETYPE is reached with ".." from LOANINTRATE, and the final move up returns the
			// reader to the record element.
			flag = !reader.HasElement("LOANIRATE");
			if (!flag)
			{
				OfxElement.WriteElement(reader, "LOANIRATE/LOANINTRATE", this.loanRate, true);
				OfxElement.WriteElement(reader, "../RATETYPE", this.rateType, false);
				reader.MoveTo("..");
			}
			// When LOANPMT is present, its PMTAMT and DTPMTDUE replace the MINPMTDUE and DTPMTDUE
			// values read earlier in Load.
			flag = !reader.HasElement("LOANPMT");
			if (!flag)
			{
				OfxElement.WriteElement(reader, "LOANPMT/PMTAMT", this.minPaymentDue, true);
				OfxElement.WriteElement(reader, "../DTPMTDUE", this.paymentDueRaw, true);
				reader.MoveTo("..");
			}
		}

		/// <summary>
		/// Returns the reader path recorded by Load; the fitId buffer is not read here.
		/// </summary>
		public string GetFitId()
		{
			string result = this.path.GetText();
			return result;
		}

		public string GetLoanRate()
		{
			string result = this.loanRate.GetText();
			return result;
		}

		/// <summary>
		/// Returns the same loanRate text as GetLoanRate.
		/// </summary>
		public string GetLoanRateText()
		{
			string result = this.loanRate.GetText();
			return result;
		}

		/// <summary>
		/// Formats the raw amount only after Load has set the request; before that it returns empty
		/// text. The amount getters below follow the same pattern.
		/// </summary>
		public string GetOpeningBalance()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.openingBalance.GetText());
			}
			return result;
		}

		public string GetClosingBalance()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.closingBalance.GetText());
			}
			return result;
		}

		public string GetFinanceCharge()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.financeCharge.GetText());
			}
			return result;
		}

		public string GetLoanInterest()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.loanInterest.GetText());
			}
			return result;
		}

		public string GetDepositAndCredit()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.depositAndCredit.GetText());
			}
			return result;
		}

		public string GetPurchaseAndAdvance()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.purchaseAndAdvance.GetText());
			}
			return result;
		}

		/// <summary>
		/// FormatDateValue receives the openDate buffer and the raw DTOPEN text, and the other date
		/// getters pair their buffers the same way.
		/// </summary>
		public string GetOpenDate()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.openDate, this.openDateRaw.GetText());
			}
			return result;
		}

		public string GetCloseDate()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.closeDate, this.closeDateRaw.GetText());
			}
			return result;
		}

		public string GetPostStart()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.postStart, this.postStartRaw.GetText());
			}
			return result;
		}

		public string GetPostEnd()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.postEnd, this.postEndRaw.GetText());
			}
			return result;
		}

		public string GetMinPaymentDue()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.minPaymentDue.GetText());
			}
			return result;
		}

		public string GetCreditLimit()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.creditLimit.GetText());
			}
			return result;
		}

		public string GetPaymentDueDate()
		{
			bool flag = this.request == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.paymentDue, this.paymentDueRaw.GetText());
			}
			return result;
		}
	}
}
