/*
 * Builds an OFX investment statement request and reads the matching response into typed lists. A
 * caller sets account, broker, date and include flags through StatementRequest2's setters. Prepare
 * checks the broker and account ids before calling SendRequest. WriteStatements fills an
 * eleven-slot value array that lines up with the ~0~ to ~10~ markers of a template chosen by OFX
 * version and statement type. ParseStatements walks the response through the base Navigator and
 * creates one InvestmentTransaction, PositionWriter, BalanceInfo, OpenOrderWriter,
 * SecurityInfoWriter or StatementEntry per element it finds.
 */
using System.Configuration.Install;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Web;
using System.Timers;
using System.Management;

namespace OfxRequests
{
	/// <summary>
	/// Holds both the request inputs and the parsed response. ClearState empties only the response
	/// side, but ParseStatements also overwrites accountId, brokerId, startDate and endDate with
	/// values read from the response.
	/// </summary>
	internal sealed class StatementRequest2 : OfxSession
	{
		/// <summary>
		/// The listener is kept only when owner is a StatementListener; otherwise LogEvent and
		/// OnStatusMessage forward nothing. Field initializers have already run, so Initialize
		/// works on allocated buffers and lists. An OfxException2 thrown during Initialize is
		/// handed to N instead of escaping the constructor.
		/// </summary>
		public StatementRequest2(object owner, object context) : base(owner, context)
		{
			bool notListener = !(owner is StatementListener);
			if (!notListener)
			{
				this.listener = (StatementListener)owner;
			}
			try
			{
				this.Initialize();
			}
			catch (OfxException2 ex)
			{
				this.N(ex);
			}
		}
		/// <summary>
		/// Feeds the account number that GetUserId returns and WriteStatements places at ~2~
		/// (ACCTID). Every setter in this class returns 0.
		/// </summary>
		public int SetAccountId(string value)
		{
			this.accountId.N(value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Feeds brokerId, which GetBrokerId returns and the template places at ~1~ (BROKERID).
		/// </summary>
		public int SetAppVersion(string value)
		{
			this.brokerId.N(value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Passes value through ReadDate into endDate; WriteStatements emits it as DTEND at ~4~
		/// only when endDate.w() is positive.
		/// </summary>
		public int SetUserId(string value)
		{
			this.ReadDate(this.endDate, value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Passes value through ReadDate into startDate, emitted as DTSTART at ~3~ when
		/// startDate.w() is positive.
		/// </summary>
		public int SetUserPassword(string value)
		{
			this.ReadDate(this.startDate, value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Drives the Y/N written at ~5~, the INCLUDE element inside INCTRAN.
		/// </summary>
		public int SetIncludeTransactions(bool value)
		{
			this.includeTransactions = value;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Sets includePositions, which becomes the Y/N at ~6~, the INCLUDE element inside INCPOS.
		/// </summary>
		public int SetIncludeOptions(bool value)
		{
			this.includePositions = value;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Passes value through ReadDate into asOfDate, emitted as DTASOF at ~7~ inside INCPOS.
		/// </summary>
		public int SetFiOrganization(string value)
		{
			this.ReadDate(this.asOfDate, value);
			int result = 0;
			return result;
		}
		/// <summary>
		/// Sets includeOpenOrders, which becomes the Y/N at ~8~ (INCOO).
		/// </summary>
		public int SetIncludePositions(bool value)
		{
			this.includeOpenOrders = value;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Sets includeBalances, which becomes the Y/N at ~9~ (INCBAL).
		/// </summary>
		public int SetIncludeBalances(bool value)
		{
			this.includeBalances = value;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Returns the account number; ValidateRequest requires it and WriteStatements places it in
		/// ACCTID.
		/// </summary>
		public string GetUserId()
		{
			string result = this.accountId.v();
			return result;
		}
		public string GetBrokerId()
		{
			string result = this.brokerId.v();
			return result;
		}
		/// <summary>
		/// Returns includeTransactions, the source of slot 5.
		/// </summary>
		public bool GetUserCred2()
		{
			bool result = this.includeTransactions;
			return result;
		}
		/// <summary>
		/// Returns includePositions, the source of slot 6.
		/// </summary>
		public bool GetAppId()
		{
			bool result = this.includePositions;
			return result;
		}
		/// <summary>
		/// Returns includeOpenOrders, the source of slot 8.
		/// </summary>
		public bool GetAppVersion()
		{
			bool result = this.includeOpenOrders;
			return result;
		}
		/// <summary>
		/// Returns includeBalances, the source of slot 9.
		/// </summary>
		public bool GetUserCred1()
		{
			bool result = this.includeBalances;
			return result;
		}
		/// <summary>
		/// Returns the currency that ParseStatements reads from CURDEF.
		/// </summary>
		public string GetServerUrl()
		{
			string result = this.currency.v();
			return result;
		}
		/// <summary>
		/// Formats statementDate, which ParseStatements reads from DTASOF, passing reportDateBuffer
		/// to the base FormatDate.
		/// </summary>
		public string GetFormattedReportDate()
		{
			string result = base.FormatDate(this.reportDateBuffer, this.statementDate);
			return result;
		}
		public EntryList GetTransactions()
		{
			EntryList result = this.transactions;
			return result;
		}
		public EntryList GetPositions()
		{
			EntryList result = this.positions;
			return result;
		}
		public EntryList GetOpenOrders()
		{
			EntryList result = this.openOrders;
			return result;
		}
		/// <summary>
		/// Returns the balances list filled from BALLIST.
		/// </summary>
		public EntryList GetAuthToken()
		{
			EntryList result = this.balances;
			return result;
		}
		public EntryList GetSecurities()
		{
			EntryList result = this.securities;
			return result;
		}
		/// <summary>
		/// ResetFields already sets the four include flags to true through their setters; the
		/// assignments here set the same values again.
		/// </summary>
		private int Initialize()
		{
			this.ResetFields();
			this.includeOpenOrders = true;
			this.includeBalances = true;
			this.includeTransactions = true;
			this.includePositions = true;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Picks one of four templates by OfxVersion and statement type. If neither f("1") nor
		/// f("2") holds, or the type is neither 0 nor 1, requestTemplate.l is not called here.
		/// </summary>
		private int BuildRequestTemplate()
		{
			int result;
			// The version 1 templates leave leaf elements such as TRNUID unclosed and have no ~10~
			// marker. The version 2 templates close every element and add ~10~ for the image
			// element.
			if (this.OfxVersion.f("1"))
			{
				if (this.GetStatementType() != 0)
				{
					if (this.GetStatementType() == 1)
					{
						// The closing-statement request uses only markers 0 to 4, so the include
						// flags in slots 5 to 9 have no place in it.
						this.requestTemplate.l("<INVSTMTENDTRNRQ>\r\n<TRNUID>~0~\r\n<INVSTMTENDRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~\r\n<ACCTID>~2~\r\n</INVACCTFROM>\r\n~3~~4~</INVSTMTENDRQ>\r\n</INVSTMTENDTRNRQ>\r\n");
					}
				}
				else
				{
					this.requestTemplate.l("<INVSTMTTRNRQ>\r\n<TRNUID>~0~\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~\r\n<ACCTID>~2~\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~\r\n</INCTRAN>\r\n<INCOO>~8~\r\n<INCPOS>\r\n~7~<INCLUDE>~6~\r\n</INCPOS>\r\n<INCBAL>~9~\r\n</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
				}
			}
			else
			{
				if (this.OfxVersion.f("2"))
				{
					if (this.GetStatementType() != 0)
					{
						if (this.GetStatementType() == 1)
						{
							this.requestTemplate.l("<INVSTMTENDTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<INVSTMTENDRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~</BROKERID>\r\n<ACCTID>~2~</ACCTID>\r\n</INVACCTFROM>\r\n~3~~4~~10~</INVSTMTENDRQ>\r\n</INVSTMTENDTRNRQ>\r\n");
						}
					}
					else
					{
						this.requestTemplate.l("<INVSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~</BROKERID>\r\n<ACCTID>~2~</ACCTID>\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~</INCLUDE>\r\n</INCTRAN>\r\n<INCOO>~8~</INCOO>\r\n<INCPOS>\r\n~7~<INCLUDE>~6~</INCLUDE>\r\n</INCPOS>\r\n<INCBAL>~9~</INCBAL>\r\n~10~</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
					}
				}
			}
			result = 0;
			return result;
		}
		/// <summary>
		/// Runs every setter with an empty string or true and then ClearState, so request inputs
		/// and parsed data both return to their defaults.
		/// </summary>
		private int ResetFields()
		{
			this.SetAccountId("");
			this.SetAppVersion("");
			this.SetUserPassword("");
			this.SetUserId("");
			this.SetIncludeTransactions(true);
			this.SetIncludeOptions(true);
			this.SetFiOrganization("");
			this.SetIncludePositions(true);
			this.SetIncludeBalances(true);
			this.ClearState();
			int result = 0;
			return result;
		}
		/// <summary>
		/// Numeric balance fields go back to "0" rather than empty, and all six entry lists are
		/// cleared. The result is whatever base.ClearState returns.
		/// </summary>
		public override int ClearState()
		{
			this.marketingInfo.N("");
			this.statementDate.N("");
			this.currency.N("");
			this.availableCash.N("0");
			this.marginBalance.N("0");
			this.shortBalance.N("0");
			this.buyingPower.N("0");
			this.balances.Clear();
			this.openOrders.Clear();
			this.positions.Clear();
			this.securities.Clear();
			this.transactions.Clear();
			this.closings.Clear();
			int result = base.ClearState();
			return result;
		}
		/// <summary>
		/// Local fields are reset before the base session state.
		/// </summary>
		public override void ResetSession()
		{
			this.ResetFields();
			base.ResetSession();
		}
		/// <summary>
		/// Rebuilds the template on every call, so changes to OfxVersion or statement type since
		/// the last call take effect here.
		/// </summary>
		public override void WriteStatements(TextBuffer output, bool wrap)
		{
			this.BuildRequestTemplate();
			string[] values;
			values = new string[]
			{
				null, null, null, null, null, null, null, null,
				null, null, null
			};
			// AppendRequestId runs before RequestId is read, so slot 0 (TRNUID) gets the value as
			// it stands after that call.
			this.AppendRequestId(base.RequestId);
			values[0] = base.RequestId.v();
			values[1] = this.GetBrokerId();
			values[2] = this.GetUserId();
			// The four include flags map to slots 5, 6, 8 and 9 as "Y" or "N"; slot 7 holds the
			// DTASOF text built below.
			values[5] = (this.GetUserCred2() ? "Y" : "N");
			values[6] = (this.GetAppId() ? "Y" : "N");
			values[8] = (this.GetAppVersion() ? "Y" : "N");
			values[9] = (this.GetUserCred1() ? "Y" : "N");
			TextBuffer startText = new TextBuffer();
			// Each date element is written only when its buffer's w() is positive, and an empty
			// slot otherwise. Under version 2 the closing tag is added before the CRLF. The same
			// pattern repeats for DTEND and DTASOF.
			if (this.startDate.w() > 0)
			{
				startText.N("<DTSTART>");
				startText.o(this.startDate.v());
				if (this.OfxVersion.f("2"))
				{
					startText.o("</DTSTART>");
				}
				startText.o("\r\n");
			}
			values[3] = startText.v();
			TextBuffer endText = new TextBuffer();
			if (this.endDate.w() > 0)
			{
				endText.N("<DTEND>");
				endText.o(this.endDate.v());
				if (this.OfxVersion.f("2"))
				{
					endText.o("</DTEND>");
				}
				endText.o("\r\n");
			}
			values[4] = endText.v();
			TextBuffer asOfText = new TextBuffer();
			if (this.asOfDate.w() > 0)
			{
				asOfText.N("<DTASOF>");
				asOfText.o(this.asOfDate.v());
				if (this.OfxVersion.f("2"))
				{
					asOfText.o("</DTASOF>");
				}
				asOfText.o("\r\n");
			}
			values[7] = asOfText.v();
			TextBuffer imageText = new TextBuffer();
			// INCTRANIMG is produced only for statement type 0. Type 1 and the case with images
			// off both leave slot 10 empty.
			if (this.GetIncludeImages())
			{
				if (this.GetStatementType() == 0)
				{
					imageText.N("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
				else
				{
					if (this.GetStatementType() == 1)
					{
						imageText.N("");
					}
				}
			}
			values[10] = imageText.v();
			if (wrap)
			{
				output.o("");
			}
			// The count 11 matches the array length and the ~0~ to ~10~ markers; a new marker
			// needs a larger array and count.
			this.requestTemplate.c(output, values, 11, false);
			if (wrap)
			{
				output.o("");
			}
		}
		/// <summary>
		/// Throws OfxException2 with code 2000, broker id first, so a request missing both ids
		/// reports only the broker id.
		/// </summary>
		private void ValidateRequest()
		{
			bool missing = ((OfxDocument)this).l(this.GetBrokerId()) == 0;
			if (missing)
			{
				throw new OfxException2(2000, "Missing required field: Broker Id is missing in the request.");
			}
			missing = (((OfxDocument)this).l(this.GetUserId()) == 0);
			if (missing)
			{
				throw new OfxException2(2000, "Missing required field: Account Number is missing in the request.");
			}
		}
		/// <summary>
		/// Validation runs before SendRequest, so a request without broker or account id is never
		/// sent.
		/// </summary>
		public int Prepare()
		{
			this.ValidateRequest();
			int result = this.SendRequest();
			return result;
		}
		/// <summary>
		/// The result variable is never changed, so the method returns 0. All parsed data goes into
		/// fields and lists rather than the return value.
		/// </summary>
		public override int ParseStatements()
		{
			int result = 0;
			TextBuffer path = new TextBuffer();
			if (base.Navigator.P("INVSTMTMSGSRSV1"))
			{
				base.Navigator.l("INVSTMTMSGSRSV1");
			}
			// The statement type comes from the response. When neither transaction wrapper path
			// matches, the type previously set stays in force.
			if (base.Navigator.P("INVSTMTTRNRS/"))
			{
				this.SetStatementType(0);
			}
			else
			{
				if (base.Navigator.P("INVSTMTENDTRNRS/"))
				{
					this.SetStatementType(1);
				}
			}
			if (this.GetStatementType() == 0)
			{
				if (this.I(base.Navigator.f(), "INVSTMTTRNRS") == 0)
				{
					this.CheckStatus("");
				}
				else
				{
					if (base.Navigator.P("INVSTMTTRNRS"))
					{
						this.CheckStatus("");
					}
				}
				// Later paths in this chain begin with ../, so they depend on the order of the
				// reads; reordering them changes what each relative path names. The account and
				// broker ids read here replace the values the request was built with.
				this.ReadElement(this.currency, base.Navigator, "INVSTMTRS/CURDEF", true);
				this.ReadElement(this.statementDate, base.Navigator, "../DTASOF", true);
				this.ReadElement(this.marketingInfo, base.Navigator, "../MKTGINFO", false);
				this.ReadElement(this.accountId, base.Navigator, "../INVACCTFROM/ACCTID", true);
				this.ReadElement(this.brokerId, base.Navigator, "../BROKERID", true);
				base.Navigator.l("../");
				if (base.Navigator.P("../INVTRANLIST"))
				{
					base.Navigator.l("../INVTRANLIST");
					this.ReadElement(this.startDate, base.Navigator, "DTSTART", true);
					this.ReadElement(this.endDate, base.Navigator, "../DTEND", true);
					base.Navigator.l("..");
					// The update clause sets found back to true, so the loop ends only at the
					// break once P rejects the probed path. The path is built from "[", the
					// transactions list's s() plus 3, and "]". Each pass adds a new
					// InvestmentTransaction, takes the list's u() entry, lets it read from that
					// path, and calls l("..") before the next probe.
					for (bool found = true; found; found = true)
					{
						path.N("[");
						path.c(this.transactions.s() + 3);
						path.o("]");
						found = base.Navigator.P(path.v());
						if (!found)
						{
							break;
						}
						InvestmentTransaction created;
						created = new InvestmentTransaction();
						this.transactions.Add(created);
						InvestmentTransaction transaction;
						transaction = (InvestmentTransaction)this.transactions.u();
						base.Navigator.l(path.v());
						transaction.ReadTransaction(base.Navigator, this);
						base.Navigator.l("..");
					}
				}
				if (base.Navigator.P("../INVPOSLIST"))
				{
					base.Navigator.l("../INVPOSLIST");
					// This is the same probing loop as for transactions, but the offset is 1, so
					// with an empty positions list the first probe is "[1]".
					for (bool found = true; found; found = true)
					{
						path.N("[");
						path.c(this.positions.s() + 1);
						path.o("]");
						found = base.Navigator.P(path.v());
						if (!found)
						{
							break;
						}
						PositionWriter created;
						created = new PositionWriter();
						this.positions.Add(created);
						PositionWriter position;
						position = (PositionWriter)this.positions.u();
						base.Navigator.l(path.v());
						position.WritePosition(base.Navigator, this);
						base.Navigator.l("..");
					}
				}
				// Buying power is read as optional, unlike the other three balance fields. The
				// nested BALLIST loop needs the l("..") that follows it before the open-order
				// lookup runs.
				if (base.Navigator.P("../INVBAL"))
				{
					base.Navigator.l("../INVBAL");
					this.ReadElement(this.availableCash, base.Navigator, "AVAILCASH", true);
					this.ReadElement(this.marginBalance, base.Navigator, "../MARGINBALANCE", true);
					this.ReadElement(this.shortBalance, base.Navigator, "../SHORTBALANCE", true);
					this.ReadElement(this.buyingPower, base.Navigator, "../BUYPOWER", false);
					if (base.Navigator.P("../BALLIST"))
					{
						base.Navigator.l("../BALLIST");
						for (bool found = true; found; found = true)
						{
							path.N("[");
							path.c(this.balances.s() + 1);
							path.o("]");
							found = base.Navigator.P(path.v());
							if (!found)
							{
								break;
							}
							BalanceInfo created;
							created = new BalanceInfo();
							this.balances.Add(created);
							BalanceInfo balance;
							balance = (BalanceInfo)this.balances.u();
							base.Navigator.l(path.v());
							balance.ReadBalance(base.Navigator, this);
							base.Navigator.l("..");
						}
					}
					base.Navigator.l("..");
				}
				if (base.Navigator.P("../INVOOLIST"))
				{
					base.Navigator.l("../INVOOLIST");
					for (bool found = true; found; found = true)
					{
						path.N("[");
						path.c(this.openOrders.s() + 1);
						path.o("]");
						found = base.Navigator.P(path.v());
						if (!found)
						{
							break;
						}
						OpenOrderWriter created;
						created = new OpenOrderWriter();
						this.openOrders.Add(created);
						OpenOrderWriter order;
						order = (OpenOrderWriter)this.openOrders.u();
						base.Navigator.l(path.v());
						order.WriteOpenOrder(base.Navigator, this);
						base.Navigator.l("..");
					}
				}
				// The l("/") call comes before the security list path, which is taken from the
				// document root outside the statement response. Securities are read only for
				// statement type 0.
				base.Navigator.l("/");
				if (base.Navigator.P("SECLISTMSGSRSV1/SECLIST"))
				{
					base.Navigator.l("SECLISTMSGSRSV1/SECLIST");
					for (bool found = true; found; found = true)
					{
						path.N("[");
						path.c(this.securities.s() + 1);
						path.o("]");
						found = base.Navigator.P(path.v());
						if (!found)
						{
							break;
						}
						SecurityInfoWriter created;
						created = new SecurityInfoWriter();
						this.securities.Add(created);
						SecurityInfoWriter security;
						security = (SecurityInfoWriter)this.securities.u();
						base.Navigator.l(path.v());
						security.WriteSecurityInfo(base.Navigator);
						base.Navigator.l("..");
					}
				}
			}
			else
			{
				if (this.GetStatementType() == 1)
				{
					if (this.I(base.Navigator.f(), "INVSTMTENDTRNRS") == 0)
					{
						this.CheckStatus("");
					}
					else
					{
						this.CheckStatus("");
					}
					this.ReadElement(this.currency, base.Navigator, "INVSTMTENDRS/CURDEF", true);
					base.Navigator.l("..");
					// Closing entries are probed by name, as INVCLOSING[n] with n equal to
					// closings.s() plus 1. Each StatementEntry reads itself from its own path.
					for (bool found = true; found; found = true)
					{
						path.N("INVCLOSING[");
						path.c(this.closings.s() + 1);
						path.o("]");
						found = base.Navigator.P(path.v());
						if (!found)
						{
							break;
						}
						StatementEntry created;
						created = new StatementEntry();
						this.closings.Add(created);
						StatementEntry closing;
						closing = (StatementEntry)this.closings.u();
						base.Navigator.l(path.v());
						closing.ReadFrom(base.Navigator, this);
						base.Navigator.l("..");
					}
				}
			}
			int status = result;
			return status;
		}
		/// <summary>
		/// ParseStatements adds only InvestmentTransaction objects to transactions, so the casts
		/// hold for entries it created. When B accepts one of the two names but T() is false, the
		/// value stays empty and the base lookup is skipped. Any other setting goes to
		/// base.GetSetting.
		/// </summary>
		protected internal override string GetSetting(IOfxSetting setting)
		{
			string value = "";
			bool matched = setting.B("CorrectFITID");
			if (matched)
			{
				matched = setting.T();
				if (matched)
				{
					value = ((InvestmentTransaction)this.transactions.l(setting.d())).GetCorrectFitId();
				}
			}
			else
			{
				matched = setting.B("CorrectAction");
				if (matched)
				{
					matched = setting.T();
					if (matched)
					{
						value = ((InvestmentTransaction)this.transactions.l(setting.d())).GetCorrectAction();
					}
				}
				else
				{
					value = base.GetSetting(setting);
				}
			}
			return value;
		}
		/// <summary>
		/// Only source, code and message reach the listener; detail is not passed on. Without a
		/// listener the call does nothing.
		/// </summary>
		public override void LogEvent(string source, int code, string message, string detail)
		{
			bool hasListener = this.listener != null;
			if (hasListener)
			{
				this.listener.J(source, code, message);
			}
		}
		/// <summary>
		/// Forwards to the listener's V when one was captured in the constructor.
		/// </summary>
		public override void OnStatusMessage(int code, string message)
		{
			bool hasListener = this.listener != null;
			if (hasListener)
			{
				this.listener.V(code, message);
			}
		}
		private bool includeOpenOrders;
		private bool includeBalances;
		/// <summary>
		/// This template is rebuilt by BuildRequestTemplate at the start of every WriteStatements
		/// call.
		/// </summary>
		private OfxWriter requestTemplate = new OfxWriter();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer brokerId = new TextBuffer();
		private TextBuffer startDate = new TextBuffer();
		private TextBuffer endDate = new TextBuffer();
		private TextBuffer asOfDate = new TextBuffer();
		private bool includeTransactions;
		private bool includePositions;
		private TextBuffer reportDateBuffer = new TextBuffer();
		private TextBuffer currency = new TextBuffer();
		private TextBuffer marketingInfo = new TextBuffer();
		private TextBuffer statementDate = new TextBuffer();
		private TextBuffer availableCash = new TextBuffer();
		private TextBuffer marginBalance = new TextBuffer();
		private TextBuffer shortBalance = new TextBuffer();
		private TextBuffer buyingPower = new TextBuffer();
		/// <summary>
		/// Set only when the constructing owner is a StatementListener.
		/// </summary>
		private StatementListener listener = null;
		/// <summary>
		/// Filled only when the response is a type 1 closing statement.
		/// </summary>
		private EntryList closings = new EntryList();
		private EntryList transactions = new EntryList();
		private EntryList positions = new EntryList();
		private EntryList openOrders = new EntryList();
		private EntryList balances = new EntryList();
		private EntryList securities = new EntryList();
	}
	
	/// <summary>
	/// One transaction element from an investment statement, plus display helpers. These helpers
	/// format through the owning session that ReadTransaction stores.
	/// </summary>
	internal sealed class InvestmentTransaction : OfxElementBase
	{
		/// <summary>
		/// Every construction rewrites the shared static tables with the same 21 code and label
		/// pairs in the same order. The index of a pair is the transactionType value a matching
		/// transaction receives. Adding a type means raising both array sizes and the 21 loop bound
		/// in ReadTransaction.
		/// </summary>
		public InvestmentTransaction()
		{
			int index = 0;
			InvestmentTransaction.transactionTypeCodes[index] = "BUYDEBT";
			InvestmentTransaction.transactionTypeNames[index++] = "Buy debt security";
			InvestmentTransaction.transactionTypeCodes[index] = "BUYMF";
			InvestmentTransaction.transactionTypeNames[index++] = "Buy mutual fund";
			InvestmentTransaction.transactionTypeCodes[index] = "BUYOPT";
			InvestmentTransaction.transactionTypeNames[index++] = "Buy option";
			InvestmentTransaction.transactionTypeCodes[index] = "BUYOTHER";
			InvestmentTransaction.transactionTypeNames[index++] = "Buy other security type";
			InvestmentTransaction.transactionTypeCodes[index] = "BUYSTOCK";
			InvestmentTransaction.transactionTypeNames[index++] = "Buy stock";
			InvestmentTransaction.transactionTypeCodes[index] = "CLOSUREOPT";
			InvestmentTransaction.transactionTypeNames[index++] = "Close a position for an option";
			InvestmentTransaction.transactionTypeCodes[index] = "INCOME";
			InvestmentTransaction.transactionTypeNames[index++] = "Investment income realized as cash into the investment account";
			InvestmentTransaction.transactionTypeCodes[index] = "INVEXPENSE";
			InvestmentTransaction.transactionTypeNames[index++] = "Misc. investment expense that is associated with a specific security";
			InvestmentTransaction.transactionTypeCodes[index] = "JRNLFUND";
			InvestmentTransaction.transactionTypeNames[index++] = "Journaling cash holdings between sub-accounts";
			InvestmentTransaction.transactionTypeCodes[index] = "JRNLSEC";
			InvestmentTransaction.transactionTypeNames[index++] = "Journaling security holdings between sub-accounts";
			InvestmentTransaction.transactionTypeCodes[index] = "MARGININTEREST";
			InvestmentTransaction.transactionTypeNames[index++] = "Margin interest expense";
			InvestmentTransaction.transactionTypeCodes[index] = "REINVEST";
			InvestmentTransaction.transactionTypeNames[index++] = "Reinvestment of income";
			InvestmentTransaction.transactionTypeCodes[index] = "RETOFCAP";
			InvestmentTransaction.transactionTypeNames[index++] = "Return of capital";
			InvestmentTransaction.transactionTypeCodes[index] = "SELLDEBT";
			InvestmentTransaction.transactionTypeNames[index++] = "Sell debt security";
			InvestmentTransaction.transactionTypeCodes[index] = "SELLMF";
			InvestmentTransaction.transactionTypeNames[index++] = "Sell mutual fund";
			InvestmentTransaction.transactionTypeCodes[index] = "SELLOPT";
			InvestmentTransaction.transactionTypeNames[index++] = "Sell option";
			InvestmentTransaction.transactionTypeCodes[index] = "SELLOTHER";
			InvestmentTransaction.transactionTypeNames[index++] = "Sell other type of security";
			InvestmentTransaction.transactionTypeCodes[index] = "SELLSTOCK";
			InvestmentTransaction.transactionTypeNames[index++] = "Sell stock";
			InvestmentTransaction.transactionTypeCodes[index] = "SPLIT";
			InvestmentTransaction.transactionTypeNames[index++] = "Stock or Mutual Fund Split";
			InvestmentTransaction.transactionTypeCodes[index] = "TRANSFER";
			InvestmentTransaction.transactionTypeNames[index++] = "Transfer holdings";
			InvestmentTransaction.transactionTypeCodes[index] = "INVBANKTRAN";
			InvestmentTransaction.transactionTypeNames[index++] = "Banking transaction";
		}
		/// <summary>
		/// The reader's o() value becomes accountId, and its f() value selects the transaction type
		/// before the fields are read.
		/// </summary>
		public void ReadTransaction(OfxReader reader, OfxSession owner)
		{
			TextBuffer typeName = new TextBuffer();
			this.session = owner;
			this.accountId.N(reader.o());
			typeName.N(reader.f());
			// The "OTHER" check runs before the table search and maps to 255. If no table code is
			// accepted either, transactionType keeps its current value, which starts at 255.
			bool found = typeName.d("OTHER");
			if (found)
			{
				this.transactionType = 255;
			}
			else
			{
				// The search stops at the first code that d accepts, so table order decides the
				// result when more than one code could be accepted.
				for (int index = 0; index < 21; index++)
				{
					if (typeName.d(InvestmentTransaction.transactionTypeCodes[index]))
					{
						this.transactionType = index;
						break;
					}
				}
			}
			// Buy and sell forms nest fields under INVBUY or INVSELL, with INVTRAN one level
			// deeper. That is why this branch calls l("../..") at its end, where the INVTRAN-only
			// branch calls l("..").
			found = (reader.P("INVBUY") || reader.P("INVSELL"));
			if (found)
			{
				found = reader.P("INVBUY");
				if (found)
				{
					reader.l("INVBUY");
				}
				else
				{
					reader.l("INVSELL");
				}
				this.ReadSecurityId(reader);
				OfxElementBase.ReadRequiredField(reader, "UNITS", this.units);
				OfxElementBase.ReadRequiredField(reader, "UNITPRICE", this.unitPrice);
				OfxElementBase.ReadRequiredField(reader, "TOTAL", this.total);
				OfxElementBase.ReadRequiredField(reader, "SUBACCTFUND", this.subAccountFund);
				OfxElementBase.ReadRequiredField(reader, "SUBACCTSEC", this.subAccountSecurity);
				reader.l("INVTRAN");
				OfxElementBase.ReadRequiredField(reader, "FITID", this.fitId);
				OfxElementBase.ReadRequiredField(reader, "DTTRADE", this.tradeDate);
				OfxElementBase.ReadField(reader, "DTSETTLE", this.settleDate, false);
				OfxElementBase.ReadField(reader, "MEMO", this.memo, false);
				reader.l("../..");
			}
			else
			{
				// Here the INVTRAN fields are required, while units, price, total and sub-accounts
				// are optional. The security id is read after the l("..") call.
				found = reader.P("INVTRAN");
				if (found)
				{
					reader.l("INVTRAN");
					OfxElementBase.ReadRequiredField(reader, "FITID", this.fitId);
					OfxElementBase.ReadRequiredField(reader, "DTTRADE", this.tradeDate);
					OfxElementBase.ReadField(reader, "DTSETTLE", this.settleDate, false);
					OfxElementBase.ReadField(reader, "MEMO", this.memo, false);
					reader.l("..");
					OfxElementBase.ReadField(reader, "UNITS", this.units, false);
					OfxElementBase.ReadField(reader, "SUBACCTSEC", this.subAccountSecurity, false);
					OfxElementBase.ReadField(reader, "TOTAL", this.total, false);
					OfxElementBase.ReadField(reader, "UNITPRICE", this.unitPrice, false);
					OfxElementBase.ReadField(reader, "SUBACCTFUND", this.subAccountFund, false);
					this.ReadSecurityId(reader);
				}
				else
				{
					found = reader.P("");
					if (found)
					{
						reader.l("");
						// This branch stores DTPOSTED in tradeDate and TRNAMT in total.
						// GetFormattedTradeDate and GetTotal therefore serve bank transactions
						// too. Correction fields are read only here.
						OfxElementBase.ReadRequiredField(reader, "DTPOSTED", this.tradeDate);
						OfxElementBase.ReadRequiredField(reader, "FITID", this.fitId);
						OfxElementBase.ReadField(reader, "CORRECTFITID", this.correctFitId, false);
						OfxElementBase.ReadField(reader, "CORRECTACTION", this.correctAction, false);
						OfxElementBase.ReadField(reader, "MEMO", this.memo, false);
						OfxElementBase.ReadField(reader, "NAME", this.name, false);
						OfxElementBase.ReadRequiredField(reader, "TRNAMT", this.total);
						reader.l("..");
						OfxElementBase.ReadRequiredField(reader, "SUBACCTFUND", this.subAccountFund);
					}
					else
					{
						// Without INVBUY, INVSELL or INVTRAN, only the security id and optional
						// amount fields are read, and fitId and tradeDate are left unchanged.
						this.ReadSecurityId(reader);
						OfxElementBase.ReadField(reader, "UNITS", this.units, false);
						OfxElementBase.ReadField(reader, "TOTAL", this.total, false);
						OfxElementBase.ReadField(reader, "UNITPRICE", this.unitPrice, false);
						OfxElementBase.ReadField(reader, "SUBACCTFUND", this.subAccountFund, false);
						OfxElementBase.ReadField(reader, "SUBACCTSEC", this.subAccountSecurity, false);
					}
				}
			}
		}
		/// <summary>
		/// uniqueId is built from UNIQUEIDTYPE, a colon and UNIQUEID, giving text of the form
		/// type:id. Nothing is read when SECID is absent.
		/// </summary>
		private void ReadSecurityId(OfxReader reader)
		{
			bool hasSecurityId = reader.P("SECID");
			if (hasSecurityId)
			{
				OfxElementBase.ReadRequiredField(reader, "SECID/UNIQUEIDTYPE", this.uniqueId);
				this.uniqueId.o(":");
				OfxElementBase.ReadFieldCore(reader, "UNIQUEID", this.uniqueId, true, false);
				reader.l("..");
			}
		}
		public string GetAccountId()
		{
			string result = this.accountId.v();
			return result;
		}
		public string GetFitId()
		{
			string result = this.fitId.v();
			return result;
		}
		public string GetCorrectFitId()
		{
			string result = this.correctFitId.v();
			return result;
		}
		public string GetCorrectAction()
		{
			string result = this.correctAction.v();
			return result;
		}
		public string GetMemo()
		{
			string result = this.memo.v();
			return result;
		}
		public string GetName()
		{
			string result = this.name.v();
			return result;
		}
		public string GetUniqueId()
		{
			string result = this.uniqueId.v();
			return result;
		}
		public string GetSubAccountFund()
		{
			string result = this.subAccountFund.v();
			return result;
		}
		public string GetSubAccountSecurity()
		{
			string result = this.subAccountSecurity.v();
			return result;
		}
		public string GetUnitPrice()
		{
			string result = this.unitPrice.v();
			return result;
		}
		public string GetUnits()
		{
			string result = this.units.v();
			return result;
		}
		/// <summary>
		/// Returns an empty string until ReadTransaction has stored a session; after that the raw
		/// total goes through the session's FormatAmount.
		/// </summary>
		public string GetTotal()
		{
			string result;
			bool noSession = this.session == null;
			if (noSession)
			{
				result = "";
			}
			else
			{
				result = this.session.FormatAmount(this.total.v());
			}
			return result;
		}
		/// <summary>
		/// Returns empty text before ReadTransaction has run. After that the session formats
		/// tradeDate, which holds DTTRADE or, for bank transactions, DTPOSTED.
		/// </summary>
		public string GetFormattedTradeDate()
		{
			string result;
			bool noSession = this.session == null;
			if (noSession)
			{
				result = "";
			}
			else
			{
				result = this.session.FormatDateText(this.tradeDateBuffer, this.tradeDate.v());
			}
			return result;
		}
		public string GetFormattedSettleDate()
		{
			string result;
			bool noSession = this.session == null;
			if (noSession)
			{
				result = "";
			}
			else
			{
				result = this.session.FormatDateText(this.settleDateBuffer, this.settleDate.v());
			}
			return result;
		}
		/// <summary>
		/// transactionType is only ever 255 or an index below 21, so the table lookup stays in
		/// range. A type 7 transaction, for example, returns the label stored at index 7.
		/// </summary>
		public string GetTransactionTypeName()
		{
			string result;
			bool isOther = this.transactionType == 255;
			if (isOther)
			{
				result = "Other";
			}
			else
			{
				result = InvestmentTransaction.transactionTypeNames[this.transactionType];
			}
			return result;
		}
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer tradeDate = new TextBuffer();
		private TextBuffer tradeDateBuffer = new TextBuffer();
		private TextBuffer settleDate = new TextBuffer();
		private TextBuffer settleDateBuffer = new TextBuffer();
		private TextBuffer fitId = new TextBuffer();
		private TextBuffer correctFitId = new TextBuffer();
		private TextBuffer correctAction = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		private TextBuffer uniqueId = new TextBuffer();
		private TextBuffer subAccountFund = new TextBuffer();
		private TextBuffer subAccountSecurity = new TextBuffer();
		private TextBuffer total = new TextBuffer();
		private TextBuffer unitPrice = new TextBuffer();
		private TextBuffer units = new TextBuffer();
		/// <summary>
		/// 255 marks the "Other" type and is also the value kept when no code matches.
		/// </summary>
		private int transactionType = 255;
		private OfxSession session = null;
		/// <summary>
		/// Static and shared by every instance; indexes match between the code and label arrays.
		/// </summary>
		private static string[] transactionTypeCodes = new string[21];
		private static string[] transactionTypeNames = new string[21];
	}

}
