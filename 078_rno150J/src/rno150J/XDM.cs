/*
 * Generates a report schema file (an .rsd text file) for a QuickBooks Online report and writes it
 * under the connection's Location. ht reads the report inputs from the request, checks the name
 * and location, and reformats date inputs. It pushes every non-blank input onto ccb and calls nC
 * for column metadata. From the first result it writes one attr line per column, input lines
 * chosen by report type, and a GET script that maps ColumnValue1, ColumnValue2, … to the columns.
 * IsOneOf, AddInput, WithDefault and UniqueName are helpers for that text, and he appends rows to
 * cca, which ht empties before the metadata call.
 */
using EvdeFen.ODBC.QuickBooksOnline;
using System;
using System.Collections.Generic;
using System.IO;

namespace rno150J {
	class XDM : XDD, vb, Dp {
		private const string Indent = "    ";
		/// <summary>
		/// Comma-joined list used as the values attribute of DateMacroDesc, so both the DateMacro
		/// and DueDateMacro inputs offer these choices.
		/// </summary>
		private const string DateRangeValues = "Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year";
		/// <summary>
		/// Each *Desc constant is raw attribute text, starting with desc=, that AddInput splices
		/// into an input line, so quotes are escaped as \" inside it.
		/// </summary>
		private const string StartDateDesc = "desc=\"The startdate of the report. StartDate must be less than EndDate.\"";
		private const string EndDateDesc = "desc=\"The enddate of the report. EndDate must be greater than StartDate.\"";
		private const string DateMacroDesc = "desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"" + DateRangeValues + "\"";
		private const string AccountingMethodDesc = "desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\"";
		private const string CustomerDesc = "desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\"";
		private const string VendorDesc = "desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\"";
		private const string ItemDesc = "desc=\"Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.\"";
		private const string ClassDesc = "desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\"";
		private const string DepartmentDesc = "desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\"";
		private const string AgingPeriodDesc = "desc=\"The number of days in the aging period.\"";
		private const string NumPeriodsDesc = "desc=\"The number of periods to be shown in the report.\"";
		private const string TermDesc = "desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\"";
		private const string SortByDesc = "desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\"";
		private const string SortOrderDesc = "desc=\"The sort ordering.\" values=\"ascend,descend\"";
		private const string ShipViaDesc = "desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\"";
		private const string PastDueDesc = "desc=\"Filters report contents based on minimum days past due.\"";

		/// <summary>
		/// Every name here is read from the request into the values dictionary, so values holds a
		/// key for each one. AddInput and the Columns and SummarizeColumnsBy checks index values
		/// directly, and a name missing from this list would throw KeyNotFoundException there.
		/// </summary>
		private static readonly string[] ReportInputs = {
			"Account", "AccountType", "AccountingMethod", "AgingMethod", "AgingPeriod", "APPaid", "ARPaid", "Class",
			"Columns", "Customer", "DateMacro", "Department", "DueDateMacro", "Employee", "EndDate", "EndDueDate",
			"Item", "NumPeriods", "PastDue", "PaymentMethod", "ReportDate", "ShipVia", "SortBy", "SortOrder",
			"SourceAcount", "SourceAcountType", "StartDate", "StartDueDate", "SummarizeColumnsBy", "Term", "Vendor"
		};

		/// <summary>
		/// Each name here must also be in ReportInputs, because the date loop indexes values[name]
		/// without checking for the key.
		/// </summary>
		private static readonly string[] DateInputs = { "EndDate", "EndDueDate", "StartDate", "StartDueDate" };

		/// <summary>
		/// ccb and P are set first because the input pushes and the reporttype push below go
		/// through them.
		/// </summary>
		public void ht(XqY request) {
			ccb = request.BB();
			P = request;
			XDY.l(request, ccb);
			string reportName = request.Bg("ReportName");
			string reportDescription = request.Bg("ReportDescription");
			string reportType = request.Bg("ReportType");
			// A blank ReportName falls back to ReportType, so the file name becomes, for example,
			// ProfitAndLoss.rsd.
			if (XUG.DB(reportName)) {
				reportName = reportType;
			}
			if (XUG.DB(reportDescription)) {
				reportDescription = "The QuickBooks report " + reportType;
			}
			XGK service = (XGK)request.Bd("language.service");
			XCW connection = service.BB("_connection");
			string location = connection.LP("location");
			if (XUG.DB(location)) {
				throw new XUW("Please set the Location connection string property. The Location is the folder where schema files are created and it must be specified to define new schemas.");
			}
			string fileName = reportName + ".rsd";
			// Both checks reject a name with folder parts. For ReportName "sub/Sales",
			// Path.GetFileName returns "Sales.rsd", which differs from "sub/Sales.rsd", so the
			// request fails here.
			if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !fileName.Equals(Path.GetFileName(fileName))) {
				throw new XUW("The ReportName must be a valid file name without folder parts.");
			}
			// The path is the Location text followed directly by the file name, with no separator
			// inserted between them.
			location += fileName;

			// Blank inputs are stored as "" instead of being left out, so later lookups always
			// find a key and WithDefault emits no default for them.
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string name in ReportInputs) {
				string value = request.Bg(name);
				values[name] = XUG.DB(value) ? "" : value;
			}
			// Non-blank date inputs are replaced by their XbS.Q result rendered as yyyy-MM-dd
			// text, and that text is then both pushed to ccb and used as the schema default.
			foreach (string name in DateInputs) {
				if (!XUG.DB(values[name])) {
					values[name] = XbS.Q(values[name]).X("yyyy-MM-dd");
				}
			}
			// Only non-blank inputs are pushed onto ccb, and this happens before nC so the
			// metadata call runs with the same filters the schema will default to.
			foreach (string name in ReportInputs) {
				if (!XUG.DB(values[name])) {
					ccb.en(name, values[name]);
				}
			}
			ccb.en("reporttype", P.Bg("ReportType"));
			ccb.en("PushType", "columns");
			// cca is emptied before the metadata call so rows collected by he come only from this
			// request.
			cca.Clear();

			XCW[] results = ((XqM)request).nC(new XRR(), ccb);
			// Only results[0] is read afterwards. A null or empty result stops the request before
			// any file is written.
			if (results == null || results.Length == 0) {
				throw new XUW("A problem was encountered while creating the report schema. Unable to retrieve column metadata.");
			}

			XOW schema = new XOW();
			schema.CB("");
			schema.CB("  <rsb:info title=\"" + reportName + "\" description=\"" + reportDescription + ".\">\r\n");
			XFW<string> usedNames = new XFW<string>();
			// The count of columnname values in the first result drives both this attr loop and
			// the script loop further down.
			int columnCount = results[0].LY("columnname");
			for (int i = 0; i < columnCount; i++) {
				string columnName = results[0].et("columnname", i);
				string columnType = results[0].et("columntype", i);
				// Names are made unique before being written as attr names. Each returned name is
				// added to usedNames so later duplicates get a numeric suffix.
				columnName = UniqueName(usedNames, columnName);
				usedNames.Add(columnName);
				// Only the Money column type maps to xs:type double, and every other type is
				// written as string.
				string xsType = columnType.Equals("Money") ? "double" : "string";
				schema.CB(Indent + "<attr name=\"" + columnName + "\" xs:type=\"" + xsType + "\" readonly=\"true\" desc=\"A column for " + columnName + " containing " + columnType + " data.\" />\r\n");
			}
			schema.CB("\r\n");

			// The inputs offered depend on the report type. This group always gets StartDate,
			// EndDate and DateMacro, and the nested lists narrow the extras. For example,
			// TrialBalance gets AccountingMethod but not the Customer, Vendor, Item, Class and
			// Department filters. A report type in none of the lists gets no input lines at all.
			if (IsOneOf(reportType, "AgedPayables", "TrialBalance", "CashFlow", "ItemSales", "DepartmentSales", "ClassSales", "ProfitAndLoss", "BalanceSheet", "CustomerIncome", "CustomerSales", "CustomerBalance", "VendorExpenses", "VendorBalance", "InventoryValuationSummary", "AgedReceivables")) {
				AddInput(schema, values, "StartDate", StartDateDesc);
				AddInput(schema, values, "EndDate", EndDateDesc);
				AddInput(schema, values, "DateMacro", DateMacroDesc);
				if (IsOneOf(reportType, "TrialBalance", "ItemSales", "DepartmentSales", "ClassSales", "ProfitAndLoss", "BalanceSheet", "CustomerIncome", "CustomerSales")) {
					AddInput(schema, values, "AccountingMethod", AccountingMethodDesc);
				}
				if (IsOneOf(reportType, "AgedPayables", "CashFlow", "ItemSales", "DepartmentSales", "ClassSales", "ProfitAndLoss", "BalanceSheet", "CustomerIncome", "CustomerSales", "CustomerBalance", "VendorExpenses", "VendorBalance", "InventoryValuationSummary", "AgedReceivables")) {
					AddInput(schema, values, "Customer", CustomerDesc);
					AddInput(schema, values, "Vendor", VendorDesc);
					AddInput(schema, values, "Item", ItemDesc);
					AddInput(schema, values, "Class", ClassDesc);
					AddInput(schema, values, "Department", DepartmentDesc);
				}
				if (IsOneOf(reportType, "AgedPayables", "AgedReceivables")) {
					AddInput(schema, values, "AgingPeriod", AgingPeriodDesc);
					AddInput(schema, values, "NumPeriods", NumPeriodsDesc);
				}
			} else if (IsOneOf(reportType, "AgedPayableDetail", "AgedReceivableDetail", "VendorBalanceDetail", "CustomerBalanceDetail")) {
				AddInput(schema, values, "StartDueDate", StartDateDesc);
				AddInput(schema, values, "EndDueDate", EndDateDesc);
				AddInput(schema, values, "ReportDate", "desc=\"Start date to use for the report.\"");
				AddInput(schema, values, "AgingMethod", "desc=\"The date upon which aging is determined.\" values=\"Report_Date,Current\"");
				if (reportType.Equals("VendorBalanceDetail")) {
					AddInput(schema, values, "DateMacro", DateMacroDesc);
					AddInput(schema, values, "DueDateMacro", DateMacroDesc);
					AddInput(schema, values, "Vendor", VendorDesc);
					AddInput(schema, values, "Term", TermDesc);
					AddInput(schema, values, "Department", DepartmentDesc);
					AddInput(schema, values, "APPaid", "desc=\"The status of the balance.\" values=\"Paid,Unpaid,All\" ");
					AddInput(schema, values, "SortBy", SortByDesc);
					AddInput(schema, values, "SortOrder", SortOrderDesc);
				} else if (reportType.Equals("CustomerBalanceDetail")) {
					AddInput(schema, values, "SortBy", SortByDesc);
					AddInput(schema, values, "SortOrder", SortOrderDesc);
					AddInput(schema, values, "Customer", CustomerDesc);
					AddInput(schema, values, "Term", TermDesc);
					AddInput(schema, values, "Department", DepartmentDesc);
					AddInput(schema, values, "ARPaid", "desc=\"The accounts receivable paid status.\" values=\"All,Paid,Unpaid\"");
					AddInput(schema, values, "ShipVia", ShipViaDesc);
				} else if (reportType.Equals("AgedReceivableDetail")) {
					AddInput(schema, values, "Customer", CustomerDesc);
					AddInput(schema, values, "Term", TermDesc);
					AddInput(schema, values, "PastDue", PastDueDesc);
					AddInput(schema, values, "AgingPeriod", AgingPeriodDesc);
					AddInput(schema, values, "NumPeriods", NumPeriodsDesc);
					AddInput(schema, values, "ShipVia", ShipViaDesc);
				} else if (reportType.Equals("AgedPayableDetail")) {
					AddInput(schema, values, "Term", TermDesc);
					AddInput(schema, values, "PastDue", PastDueDesc);
					AddInput(schema, values, "AgingPeriod", AgingPeriodDesc);
					AddInput(schema, values, "NumPeriods", NumPeriodsDesc);
					AddInput(schema, values, "ShipVia", ShipViaDesc);
				}
			} else if (IsOneOf(reportType, "ProfitAndLossDetail", "GeneralLedger")) {
				AddInput(schema, values, "StartDate", StartDateDesc);
				AddInput(schema, values, "EndDate", EndDateDesc);
				AddInput(schema, values, "DateMacro", DateMacroDesc);
				if (reportType.Equals("ProfitAndLossDetail")) {
					AddInput(schema, values, "PaymentMethod", "desc=\"Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.\"");
				} else {
					AddInput(schema, values, "SourceAcount", "desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.\"");
					AddInput(schema, values, "SourceAcountType", "desc=\"Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.\"");
				}
				AddInput(schema, values, "AccountingMethod", AccountingMethodDesc);
				AddInput(schema, values, "SortBy", SortByDesc);
				AddInput(schema, values, "SortOrder", SortOrderDesc);
				AddInput(schema, values, "Customer", CustomerDesc);
				AddInput(schema, values, "Vendor", VendorDesc);
				AddInput(schema, values, "Class", ClassDesc);
				AddInput(schema, values, "Department", DepartmentDesc);
				AddInput(schema, values, "Account", "desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.\"");
				AddInput(schema, values, "AccountType", "desc=\"Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.\"");
			}

			schema.CB("\r\n");
			schema.CB("  </rsb:info>\r\n");
			schema.CB("\r\n");
			schema.CB("  <!-- Table specific information -->\r\n");
			schema.CB("  <rsb:set attr=\"reporttype\" value=\"" + reportType + "\"/>\r\n");
			schema.CB("\r\n");
			schema.CB("<!-- Operation definitions -->\r\n");
			schema.CB("<rsb:script method=\"GET\">\r\n");
			schema.CB("\r\n");
			// Columns and SummarizeColumnsBy are not offered as inputs. When given, they are fixed
			// into the GET script as _input values, so every later run of the schema uses them.
			if (!XUG.DB(values["Columns"])) {
				schema.CB("  <rsb:set attr=\"_input.Columns\" value=\"" + values["Columns"] + "\"/>\r\n");
			}
			if (!XUG.DB(values["SummarizeColumnsBy"])) {
				schema.CB("  <rsb:set attr=\"_input.SummarizeColumnsBy\" value=\"" + values["SummarizeColumnsBy"] + "\"/>\r\n");
			}
			schema.CB("  <rsb:call op=\"quickbooksonlineadoOnlineExecuteReport\">\r\n");
			// Column i maps to the 1-based ColumnValue(i+1), so the first column reads
			// ColumnValue1, and def() leaves the attribute unset when that value is absent.
			for (int i = 0; i < results[0].LY("columnname"); i++) {
				schema.CB("    <rsb:set attr=\"" + results[0].et("columnname", i) + "\" value=\"[ColumnValue" + (i + 1) + " | def()]\" />\r\n");
			}
			schema.CB("    <rsb:push />\r\n");
			schema.CB("  </rsb:call>\r\n");
			schema.CB("</rsb:script>\r\n");
			schema.CB("\r\n");
			schema.CB("</rsb:script>");

			// The generated text is written to the computed path, and the outputs report success,
			// the file path and the column count taken from the first result.
			XUG.p(request, schema.ToString(), location, false);
			request.nh("result", "success");
			request.nh("schemafile", location);
			request.nh("columns", results[0].LY("columnname").ToString());
			request.nB("Schema: " + reportName + ".rsd", "The schema " + location + " was created.");
		}

		/// <summary>
		/// Exact match through Array.IndexOf, which uses ordinal, case-sensitive string equality,
		/// so "profitandloss" matches none of the report types.
		/// </summary>
		private static bool IsOneOf(string value, params string[] options) {
			return Array.IndexOf(options, value) >= 0;
		}

		/// <summary>
		/// The quoted name is padded to 29 characters so the attributes line up. For "Term", the
		/// 6-character "\"Term\"" gets 23 trailing spaces. The {0} placeholder is then filled by
		/// WithDefault.
		/// </summary>
		private void AddInput(XOW schema, Dictionary<string, string> values, string name, string attributes) {
			string line = Indent + "<input name=" + ("\"" + name + "\"").PadRight(29) + attributes + " {0}/>\r\n";
			schema.CB(WithDefault(line, values[name]));
		}

		/// <summary>
		/// The check is done on the lowered name plus suffix, while the returned name keeps its
		/// original casing. The counter is incremented before its first use, so the first suffix is
		/// "2". If usedNames contains "amount", the name "Amount" is checked as "amount" (found)
		/// and then "amount2" (not found), and the method returns "Amount2".
		/// </summary>
		private string UniqueName(XFW<string> usedNames, string name) {
			string lowered = name.ToLower();
			string suffix = "";
			int counter = 1;
			while (usedNames.Contains(lowered + suffix)) {
				counter++;
				suffix = counter.ToString();
			}
			return name + suffix;
		}

		/// <summary>
		/// Returns the info block describing the inputs this operation accepts: reportname,
		/// reporttype and any other input.
		/// </summary>
		public string ea() {
			XOW info = new XOW();
			info.CB("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			info.CB("<input name='reportname'      desc='The name of the report to execute.' />");
			info.CB("<input name='reporttype'      desc='The type of the report to execute.' />");
			info.CB("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.CB("<output name='*'              desc='Entities may be returned with many values.' />");
			info.CB("</rsb:info>");
			return info.ToString();
		}

		/// <summary>
		/// The value is passed as a format argument rather than as part of the format, so braces in
		/// a default value are copied as is. A blank value fills {0} with "", and the line then
		/// ends with " /&gt;".
		/// </summary>
		private string WithDefault(string format, string value) {
			if (!XUG.DB(value)) {
				return string.Format(format, "default=\"" + value + "\"");
			}
			return string.Format(format, "");
		}

		/// <summary>
		/// Collects each row pushed back during a call into cca.
		/// </summary>
		public void he(XCW item) {
			XeC row = ((XCX)item).K();
			cca.Add(row);
		}
	}
}
