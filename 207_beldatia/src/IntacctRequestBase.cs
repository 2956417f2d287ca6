/*
 * Holds what the request classes share: XML path constants, fixed table and column lists, HTTP
 * client setup, error detection, column-row building and the chunk callback k. A subclass's Bw
 * sets context, calls CreateClient (which reads from context), may call SetEvents, and then sends.
 * Chunks arriving through k go to rowReader or to responseReader, depending on streamRows.
 * CheckError looks for error blocks at three depths of the reply and throws one formatted message.
 * BuildColumns turns parsed field rows into column rows, using KeyColumns to choose keys and
 * IgnoredColumns to drop fields.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;

namespace beldatia {
internal class IntacctRequestBase
	: wj
{
	/// <summary>
	/// Must stay above ConnectionInputs. Static initializers run in textual order, and if this
	/// field came later its value would still be null when ConnectionInputs is built, so nothing
	/// would be appended.
	/// </summary>
	public static string LoggingInputs = "<input name=logfile      desc='Specifies a file where the request and response XML is logged.'/><input name=verbosity    desc='An integer describing the level of logging detail to use.'/>";

	public static string ConnectionInputs = "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + IntacctRequestBase.LoggingInputs;

	public static string OpsName = "intacctops";

	public static string ResultPath = "/response/operation/result";

	/// <summary>
	/// DataPath and every path after it are built from fields declared above them, so the same
	/// declaration order applies.
	/// </summary>
	public static string DataPath = IntacctRequestBase.ResultPath + "/data";

	public static string StatusPath = IntacctRequestBase.ResultPath + "/status";

	public static string FieldPath = IntacctRequestBase.DataPath + "/Type/Fields/Field/";

	public static string RootPath = "/";

	/// <summary>
	/// DataPath is joined to "@" with no slash, so the value is
	/// "/response/operation/result/data@resultId"; the next two fields follow the same pattern.
	/// </summary>
	public static string ResultIdPath = IntacctRequestBase.DataPath + "@resultId";

	public static string NumRemainingPath = IntacctRequestBase.DataPath + "@numremaining";

	public static string CountPath = IntacctRequestBase.DataPath + "@count";

	/// <summary>
	/// Each error path starts and ends with a slash. CheckError puts /response, /response/operation
	/// or /response/operation/result in front of it.
	/// </summary>
	public static string ErrorNumberPath = "/errormessage/error/errorno/";

	public static string ErrorDescriptionPath = "/errormessage/error/description/";

	public static string ErrorDescription2Path = "/errormessage/error/description2/";

	public static string[] TableNames = new string[] { "ACCTTITLEBYLOC", "APADVANCE", "APADVANCEITEM", "APDETAIL", "APPYMTENTRY", "APRECORD", "ARADVANCE", "ARADVANCEITEM", "ARDETAIL", "ARINVOICEPAYMENT", "ARRECORD", "AUDUSERTRAIL", "BANKACCOUNT", "BILLABLEEXPENSES", "BILLINGTEMPLATE", "CHECKLAYOUT", "CLOSEBOOKS", "CMDETAIL", "CMRECORD", "CNSACCOUNT", "CNSPERIOD", "COMPANYPREF", "CONTRACT", "CONTRACTDETAIL", "DOCRECALLS", "DOCUMENTPARINVGL", "DOCUMENTPARPRGL", "DOCUMENTPARSUBTOTAL", "EEDETAIL", "EERECORD", "EXPENSESAPPROVAL", "FINANCIALACCOUNT", "GLDOCDETAIL", "GLJOURNAL", "IERELATION", "INVDOCUMENTPARTOTALS", "INVRECURDOCUMENT", "ITEMVENDOR", "ITEMWAREHOUSEINFO", "KITCOSTING", "LOCATIONENTITY", "OPENBOOKS", "PODOCUMENTAPPROVAL", "PORECURDOCUMENT", "PRENTRY", "PROJECTTOTALS", "PRTAXENTRY", "PSADOCUMENT", "REPORTINGAC", "REPORTINGACHEADER", "SUBSIDIARY", "TAXADJJRNL", "TIMESHEETAPPROVAL", "USERADJBOOK", "WFPMBATCH", "ALLOCATIONITEMPRICELIST", "ALLOCATIONPRICELIST", "CONTRACTBILLINGSCHEDULE", "CONTRACTBILLINGSCHEDULEENTRY", "CONTRACTBILLINGTEMPLATE", "CONTRACTBILLINGTEMPLATEENTRY", "CONTRACTDETEAILEXPENSEDETAIL", "CONTRACTEXPENSE", "CONTRACTEXPENSE2SCHUEDLE", "CONTRACTEXPENSEDETAIL", "CONTRACTEXPENSEGLCONFIG", "CONTRACTEXPENSESCHEDULE", "CONTRACTEXPENSESCHEDULEENTRY", "CONTRACTEXPENSETEMPLATE", "CONTRACTITEMPRCLSTENTYTIER", "CONTRACTITEMPRICELIST", "CONTRACTITEMPRICELISTENTRY", "CONTRACTPRICELIST", "CONTRACTREVENUE2SCHEDULE", "CONTRACTREVENUEGLCONFIG", "CONTRACTREVENUESCHEDULE", "CONTRACTREVENUESCHEDULEENTRY", "CONTRACTREVENUETEMPLATE", "CONTRACTUSAGEBILLING" };

	/// <summary>
	/// Each entry has the form "TABLE:COLUMN". BuildColumns skips a field when tableName + ":" +
	/// column matches an entry through FindIndex with exactMatch false.
	/// </summary>
	public static string[] IgnoredColumns = new string[] { "APBILLPAYMENT:RECORD_URL", "EEXPENSESPAYMENT:RECORD_URL", "GLACCTGRPHIERARCHY:RECORD_URL", "GLACCOUNT:RSEMINAR_PACKAGE", "GLDOCDETAIL:RECORD_URL", "GLRESOLVE:RECORD_URL", "RECURDOCUMENTENTRY:VENDORID", "RECURDOCUMENTENTRY:VENDORNAME", "RECURDOCUMENTENTRY:EMPLOYEEID", "RECURDOCUMENTENTRY:EMPLOYEENAME", "ARINVOICE:RSEMINAR_REGISTRATION", "CUSTOMER:RATTENDEE", "CUSTOMER:RMISC_SUPPORTING_DOCUMENT", "ITEM:RSEMINAR_PACKAGE", "LOCATION:RSEMINAR", "VENDOR:RMISC_SUPPORTING_DOCUMENT", "CONTRACTITEMPRICELISTENTRY:RECORD_URL", "CUSTOMERVISIBILITY:RECORD_URL", "EXCHANGERATETYPES:RECORD_URL", "USERROLES:RECORD_URL", "VENDORVISIBILITY:RECORD_URL" };

	public static string[] DetailTables = new string[] { "APADJUSTMENTITEM", "APBILLITEM", "APIUSAGEDETAIL", "APPAYMENTITEM", "APRECURBILLENTRY", "ARADJUSTMENTITEM", "ARINVOICEITEM", "ARPAYMENTITEM", "ARRECURINVOICEENTRY", "ALLOCATIONENTRY", "BANKFEEENTRY", "CCTRANSACTIONENTRY", "CHARGEPAYOFFENTRY", "CREDITCARDFEEENTRY", "DEPOSITENTRY", "EEXPENSESITEM", "EPPAYMENTITEM", "EXCHANGERATEENTRY", "EXPENSEADJUSTMENTSITEM", "FUNDSTRANSFERENTRY", "GLDETAIL", "GLENTRY", "GLRESOLVE", "INVDOCUMENTENTRY", "INVPRICELISTENTRY", "OTHERRECEIPTSENTRY", "PODOCUMENTENTRY", "POPRICELISTENTRY", "PSADOCUMENTENTRY", "RECURDOCUMENTENTRY", "RECURGLENTRY", "REVRECSCHEDULEENTRY", "REVRECSCHEDULEENTRYTASK", "SODOCUMENTENTRY", "SOPRICELISTENTRY", "STKITDOCUMENTENTRY", "TIMESHEETENTRY", "TRANSTMPLENTRY", "UOMDETAIL" };

	/// <summary>
	/// Each entry has the form "TABLE:COLUMN". HasKeyColumns compares only the part before the
	/// colon, and IsKeyColumn looks up the whole pair. For a table listed here, only its listed
	/// columns are keys; for any other table, BuildColumns treats the field at index 0 as the key.
	/// </summary>
	private static string[] KeyColumns = new string[] { "AISLE:AISLEID", "ALLOCATION:ALLOCATIONID", "APBILLPAYMENT:PAYITEMKEY", "BIN:BINID", "BUDGETHEADER:BUDGETID", "CLASS:CLASSID", "CREDITCARD:CARDID", "CUSTOMER:CUSTOMERID", "EEACCOUNTLABEL:ACCOUNTLABEL", "EMPLOYEE:EMPLOYEEID", "EXPENSEPAYMENTTYPE:NAME", "GAAPADJJRNL:TITLE", "GLACCOUNT:ACCOUNTNO", "GLACCTGRP:NAME", "ICROW:ROWKEY", "INVPRICELIST:NAME", "ITEM:ITEMID", "JOURNAL:TITLE", "POPRICELIST:NAME", "POSITIONSKILL:NAME", "PRODUCTLINE:PRODUCTLINEID", "PROJECT:PROJECTID", "SOPRICELIST:NAME", "STATACCOUNT:ACCOUNTNO", "STATJOURNAL:TITLE", "TRANSACTIONRULE:NAME", "TRXCURRENCIES:CODE", "UOM:NAME", "USERADJJRNL:TITLE", "VENDOR:VENDORID", "WAREHOUSE:LOCATIONID" };

	/// <summary>
	/// Static, so every request object in the process sees the same value; ColumnsRequest clears it
	/// and then refills it on each run.
	/// </summary>
	public static FgI<FuB> LastColumns;

	public FNw responseReader;

	public FNl rowReader;

	public FNz httpClient;

	public Fhj context;

	/// <summary>
	/// context must be set before this is called, because it is read here. Each call replaces any
	/// httpClient assigned earlier.
	/// </summary>
	public virtual void CreateClient()
	{
		this.httpClient = new FNz(this.context.mZ(), this.GetConnectionId(this.context));
		this.httpClient.K(this.context.jY("contenttype"));
		if (!Fmy.PQ(this.context.jY("logfile")))
		{
			this.httpClient.P("TransferredRequest=On");
		}
		string recordFile = this.context.jY("recordtofile");
		if (!Fmy.PQ(recordFile))
		{
			// The value is wrapped in double quotes inside the setting, for example
			// RecordToFile="out.log".
			this.httpClient.P("RecordToFile=\"" + recordFile + "\"");
		}
	}

	/// <summary>
	/// Checks the error levels in a fixed order: errorcode at the top, then operrorcode for the
	/// operation, then resulterrorcode for the result. Only the first one that is set is formatted.
	/// For code 123 with descriptions A and B, the result is "[123] A. B.". If all three checks
	/// fail, it returns an empty string.
	/// </summary>
	public static string FormatError(FuB result)
	{
		string message = "";
		if (!Fmy.PQ(result.Ot("errorcode")))
		{
			message = "[" + result.Ot("errorcode") + "] " + result.Ot("errordesc1") + ". " + result.Ot("errordesc2") + ".";
		}
		else if (!Fmy.PQ(result.Ot("operrorcode")))
		{
			message = "[" + result.Ot("operrorcode") + "] " + result.Ot("operrordesc1") + ". " + result.Ot("operrordesc2") + ".";
		}
		else if (!Fmy.PQ(result.Ot("resulterrorcode")))
		{
			message = "[" + result.Ot("resulterrorcode") + "] " + result.Ot("resulterrordesc1") + ". " + result.Ot("resulterrordesc2") + ".";
		}
		return message;
	}

	/// <summary>
	/// A plain substring search decides whether anything is parsed at all. Any reply that contains
	/// the exact element &lt;errorno&gt;readMore failed&lt;/errorno&gt; is let through, even if it
	/// also holds other errorno elements.
	/// </summary>
	public virtual void CheckError(string response, Fhj fh)
	{
		if (response.IndexOf("<errorno>") > -1 && response.IndexOf("<errorno>readMore failed</errorno>") <= -1)
		{
			// A fresh reader is used here, so the caller's responseReader and its mappings are
			// left untouched.
			FNw fNw = new FNw(fh);
			FgF fgF = new FgF();
			fgF.s("/response" + IntacctRequestBase.ErrorNumberPath, "errorcode");
			fgF.s("/response" + IntacctRequestBase.ErrorDescriptionPath, "errordesc1");
			fgF.s("/response" + IntacctRequestBase.ErrorDescription2Path, "errordesc2");
			fgF.s("/response/operation" + IntacctRequestBase.ErrorNumberPath, "operrorcode");
			fgF.s("/response/operation" + IntacctRequestBase.ErrorDescriptionPath, "operrordesc1");
			fgF.s("/response/operation" + IntacctRequestBase.ErrorDescription2Path, "operrordesc2");
			fgF.s("/response/operation/result" + IntacctRequestBase.ErrorNumberPath, "resulterrorcode");
			fgF.s("/response/operation/result" + IntacctRequestBase.ErrorDescriptionPath, "resulterrordesc1");
			fgF.s("/response/operation/result" + IntacctRequestBase.ErrorDescription2Path, "resulterrordesc2");
			fNw.Q(fgF, IntacctRequestBase.RootPath, false);
			fNw.N(response);
			fNw.T();
			// Only the first parsed row is formatted, and once this branch is entered the method
			// always throws.
			throw new FhB("IntacctError", IntacctRequestBase.FormatError(fNw.N().C(0)));
		}
	}

	/// <summary>
	/// Dots become underscores and the text is lowercased, so "RECORD.NO" becomes "record_no"
	/// before the Fgs steps run. If a "#" is present, the part up to the last "#" is kept and "NUM"
	/// is appended. A null s throws NullReferenceException at Replace.
	/// </summary>
	public string ToColumnName(string s)
	{
		string text = s.Replace(".", "_").ToLower();
		string text2 = Fgs.D(text, 0, 1).ToUpper() + Fgs.N(text, 1);
		int num = text2.LastIndexOf("#");
		if (num > -1)
		{
			text2 = Fgs.D(text2, 0, num) + "NUM";
		}
		return text2;
	}

	/// <summary>
	/// Returns null unless Fmy.W accepts the value read with an empty key; in that case the
	/// connectionid value is returned.
	/// </summary>
	public string GetConnectionId(Fhj fh)
	{
		string result = null;
		if (Fmy.W(fh.jY(""), false))
		{
			result = fh.jY("connectionid");
		}
		return result;
	}

	/// <summary>
	/// Scans from the start and returns the first matching index, or -1 for an empty array or no
	/// match. With exactMatch false, an entry matches if Fgs.J accepts it or if it equals value.
	/// With exactMatch true, only string.Equals counts, which compares case-sensitively.
	/// </summary>
	public int FindIndex(string[] values, string value, bool exactMatch)
	{
		int num = 0;
		while (num < values.Length)
		{
			int result;
			if (!exactMatch && Fgs.J(value, values[num]))
			{
				result = num;
			}
			else
			{
				// No match: move to the next entry. Both match branches fall through to the single
				// return.
				if (!value.Equals(values[num]))
				{
					num++;
					continue;
				}
				result = num;
			}
			return result;
		}
		return -1;
	}

	/// <summary>
	/// Throws when columns is empty, so callers never get an empty list back. Each field that is
	/// kept yields one row, holding the values set through fh.ll. Fields named RECORD_URL, or
	/// listed in IgnoredColumns, are skipped, but num still counts them. So if field 0 is skipped,
	/// no kept row is marked as the delete key, and for a table without key columns no kept row is
	/// marked as the key either.
	/// </summary>
	public FgI<FuB> BuildColumns(Fhj fh, string tableName, FgI<FuB> columns)
	{
		FgI<FuB> fgI = new FgI<FuB>();
		bool flag = this.HasKeyColumns(tableName);
		if (columns.K() == 0)
		{
			throw new FhB("IntacctException", "There was no data in the table (" + tableName + ").");
		}
		int num = 0;
		while (num < columns.K())
		{
			FuB column = columns.C(num);
			string text = column.Ot("ColumnName");
			// string.Concat turns the flag into "True" or "False" for the iskey value.
			bool flag2 = flag ? this.IsKeyColumn(tableName, text) : num == 0;
			// Only the field at index 0 is marked other:isDeleteKey, whatever KeyColumns lists for
			// the table.
			bool flag3 = num == 0;
			if (!Fgs.J(text, "RECORD_URL") && this.FindIndex(IntacctRequestBase.IgnoredColumns, tableName + ":" + text, false) < 0)
			{
				string text2 = column.Ot("DataType");
				string value = column.Ot("isReadOnly");
				string value2 = column.Ot("description");
				fh.ll("columnname", this.ToColumnName(text));
				fh.ll("tablename", tableName);
				fh.ll("iskey", string.Concat((object)flag2));
				// Key columns are always typed string, whatever their DataType.
				fh.ll("systemdatatype", this.MapDataType(text2, flag2));
				fh.ll("isreadonly", value);
				fh.ll("description", value2);
				fh.ll("other:internalName", text);
				fh.ll("other:isDeleteKey", string.Concat((object)flag3));
				FuB fuB = fh.jc();
				fuB.Of(fh.jp());
				fgI.Add(fuB);
				fh.jl();
			}
			num = checked(num + 1);
		}
		return fgI;
	}

	/// <summary>
	/// Returns true when Fgs.J accepts s against the table part of any KeyColumns entry, meaning
	/// the text before its colon. Every entry contains a colon, so IndexOf never returns -1 here.
	/// </summary>
	private bool HasKeyColumns(string s)
	{
		string[] keyColumns = IntacctRequestBase.KeyColumns;
		int num = 0;
		while (num < keyColumns.Length)
		{
			string text = keyColumns[num];
			if (Fgs.J(s, Fgs.D(text, 0, text.IndexOf(":"))))
			{
				return true;
			}
			num = checked(num + 1);
		}
		return false;
	}

	private bool IsKeyColumn(string s, string x)
	{
		return this.FindIndex(IntacctRequestBase.KeyColumns, s + ":" + x, false) > -1;
	}

	/// <summary>
	/// A key column always maps to string; any other column goes through the one-argument overload.
	/// </summary>
	public string MapDataType(string s, bool flag)
	{
		string result;
		if (flag)
		{
			result = "string";
		}
		else
		{
			result = this.MapDataType(s);
		}
		return result;
	}

	/// <summary>
	/// "number" maps to double and "integer" to long when Fgs.J accepts the match; any other value
	/// is returned unchanged.
	/// </summary>
	public string MapDataType(string s)
	{
		string result;
		if (Fgs.J(s, "number"))
		{
			result = "double";
		}
		else if (Fgs.J(s, "integer"))
		{
			result = "long";
		}
		else
		{
			result = s;
		}
		return result;
	}

	/// <summary>
	/// This callback and the others down to g have empty bodies; of the callbacks in this class,
	/// only k acts on incoming data.
	/// </summary>
	public virtual void Ex(int t, string z)
	{
	}

	public virtual void V(string name, int t, string z)
	{
	}

	public virtual void Ed(int t, string z)
	{
	}

	public virtual void Bi(int t)
	{
	}

	public virtual void Eh(int t, string z)
	{
	}

	public virtual void Ek(string name, string z)
	{
	}

	public virtual void ES(string name, bool[] z)
	{
	}

	public virtual void d(byte[] b, string contentType, string name, string filename, bool[] z)
	{
	}

	public virtual void BY(string name)
	{
	}

	public virtual void B(string name, string contentType, string name2, string filename, string transferEncoding, bool z)
	{
	}

	public virtual void Bt(int count)
	{
	}

	public virtual void g(string name, int position, string z)
	{
	}

	/// <summary>
	/// Only chunks with t equal to 1 are handled. Each chunk goes to buffer.v, and buffer.P() is
	/// then handed to rowReader if streamRows is true, or to responseReader if not, so that reader
	/// must exist before data arrives. An FhB thrown here is stored in lastError and does not leave
	/// the callback.
	/// </summary>
	public virtual void k(int t, long z, int size, byte[] b)
	{
		if (t == 1)
		{
			try
			{
				this.buffer.v(b);
				if (this.streamRows)
				{
					this.rowReader.T(this.buffer.P());
				}
				else
				{
					this.responseReader.N(this.buffer.P());
				}
			}
			catch (FhB ex)
			{
				this.lastError = ex;
			}
		}
	}

	/// <summary>
	/// opaque must be a wj, or the cast throws InvalidCastException; the subclasses pass
	/// themselves.
	/// </summary>
	public virtual void SetEvents(object opaque)
	{
		this.httpClient.T((wj)opaque);
	}

	/// <summary>
	/// One buffer per request object, used by every call to k.
	/// </summary>
	private FlN buffer = new FlN();

	private FhB lastError = null;

	/// <summary>
	/// Decides which reader k feeds; the subclasses set it at the start of Bw, before sending.
	/// </summary>
	public bool streamRows = false;
}
}
