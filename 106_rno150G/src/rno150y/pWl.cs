/*
 * Builds an .rsd schema for a QuickBooks Online report and hands it to pon.H, with a path under
 * the connection's Location folder. dw reads the report options from the request, passes the four
 * date options through pox.h with the yyyy-MM-dd pattern, and copies each option that pon.Fh does
 * not flag onto J. It then reads column metadata from the array that Xl returns for a new pEM.
 * From that it assembles schema text in a pTQ: one read-only attr per column named through
 * UniqueName, inputs picked by report type with WithDefault adding defaults, and a GET script
 * calling quickbooksonlineadoOnlineExecuteReport.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using rn2aw85u;
using t5l3541k;
using stx0;

namespace rno150y {
	/// <summary>
	/// quickbooksonlineadoOnlineExecuteReport
	/// </summary>
  class pWl : pWs, Rs, Wv {
		/// <summary>
		/// J and W are set before pWy.h runs, and W is read again when reporttype is placed on J,
		/// so both refer to this same request.
		/// </summary>
		public void dw(pxk request) {
			J = request.OO();
			W = request;
			pWy.h(request, J);
			string reportName = request.Om("ReportName");
			string reportDescription = request.Om("ReportDescription");
			string reportType = request.Om("ReportType");
			// When pon.Fh holds for ReportName, the ReportType names the file. For example,
			// ReportType ProfitAndLoss with no name gives ProfitAndLoss.rsd, with the description
			// The QuickBooks report ProfitAndLoss, to which the schema later adds a period.
			if (pon.Fh(reportName)) reportName = reportType;
			if (pon.Fh(reportDescription)) reportDescription = "The QuickBooks report " + reportType;
			pBi languageService = (pBi) request.Oj("language.service");
			// The _connection item from the language service holds the Location folder that the
			// schema path is built from.
			pkn connection = languageService.OO("_connection");
			string schemaFile = connection.GetAttr("location");
			// There is no fallback folder: when pon.Fh holds for Location, the request fails with
			// pok before any metadata is fetched.
			if (pon.Fh(schemaFile)) throw new pok("Please set the Location connection string property. The Location is the folder where schema files are created and it must be specified to define new schemas.");
			// The report name becomes a file name, so any character listed by
			// Path.GetInvalidFileNameChars, such as a slash, is refused instead of letting the
			// name carry a path.
			if (reportName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) throw new pok("The ReportName must be a valid file name and may not contain path characters.");
			string fileName = reportName + ".rsd";
			// Folder and file name are joined by plain concatenation, so Location needs a trailing
			// separator. For example, C:\schemas\ with Sales gives C:\schemas\Sales.rsd.
			schemaFile = schemaFile + fileName;

			// Every option follows the same pattern: a value for which pon.Fh holds is replaced by
			// "", otherwise the request's value is kept. Later tests and defaults therefore see
			// either "" or the given text. The SourceAcount spellings are used as written for both
			// the input and the J attribute.
			string account = pon.Fh(request.Om("Account")) ? "" : request.Om("Account");
			string accountType = pon.Fh(request.Om("AccountType")) ? "" : request.Om("AccountType");
			string accountingMethod = pon.Fh(request.Om("AccountingMethod")) ? "" : request.Om("AccountingMethod");
			string agingMethod = pon.Fh(request.Om("AgingMethod")) ? "" : request.Om("AgingMethod");
			string agingPeriod = pon.Fh(request.Om("AgingPeriod")) ? "" : request.Om("AgingPeriod");
			string apPaid = pon.Fh(request.Om("APPaid")) ? "" : request.Om("APPaid");
			string arPaid = pon.Fh(request.Om("ARPaid")) ? "" : request.Om("ARPaid");
			string className = pon.Fh(request.Om("Class")) ? "" : request.Om("Class");
			string columns = pon.Fh(request.Om("Columns")) ? "" : request.Om("Columns");
			string customer = pon.Fh(request.Om("Customer")) ? "" : request.Om("Customer");
			string dateMacro = pon.Fh(request.Om("DateMacro")) ? "" : request.Om("DateMacro");
			string department = pon.Fh(request.Om("Department")) ? "" : request.Om("Department");
			string dueDateMacro = pon.Fh(request.Om("DueDateMacro")) ? "" : request.Om("DueDateMacro");
			string employee = pon.Fh(request.Om("Employee")) ? "" : request.Om("Employee");
			string endDate = pon.Fh(request.Om("EndDate")) ? "" : request.Om("EndDate");
			string endDueDate = pon.Fh(request.Om("EndDueDate")) ? "" : request.Om("EndDueDate");
			string item = pon.Fh(request.Om("Item")) ? "" : request.Om("Item");
			string numPeriods = pon.Fh(request.Om("NumPeriods")) ? "" : request.Om("NumPeriods");
			string pastDue = pon.Fh(request.Om("PastDue")) ? "" : request.Om("PastDue");
			string paymentMethod = pon.Fh(request.Om("PaymentMethod")) ? "" : request.Om("PaymentMethod");
			string reportDate = pon.Fh(request.Om("ReportDate")) ? "" : request.Om("ReportDate");
			string shipVia = pon.Fh(request.Om("ShipVia")) ? "" : request.Om("ShipVia");
			string sortBy = pon.Fh(request.Om("SortBy")) ? "" : request.Om("SortBy");
			string sortOrder = pon.Fh(request.Om("SortOrder")) ? "" : request.Om("SortOrder");
			string sourceAccount = pon.Fh(request.Om("SourceAcount")) ? "" : request.Om("SourceAcount");
			string sourceAccountType = pon.Fh(request.Om("SourceAcountType")) ? "" : request.Om("SourceAcountType");
			string startDate = pon.Fh(request.Om("StartDate")) ? "" : request.Om("StartDate");
			string startDueDate = pon.Fh(request.Om("StartDueDate")) ? "" : request.Om("StartDueDate");
			string summarizeColumnsBy = pon.Fh(request.Om("SummarizeColumnsBy")) ? "" : request.Om("SummarizeColumnsBy");
			string term = pon.Fh(request.Om("Term")) ? "" : request.Om("Term");
			string vendor = pon.Fh(request.Om("Vendor")) ? "" : request.Om("Vendor");
			// Only these four date options are reformatted, through pox.h and g with the
			// yyyy-MM-dd pattern. Because this happens before they are copied to J and used as
			// schema defaults, both see the reformatted text. ReportDate is not passed through
			// this step.
			if (!pon.Fh(endDate)) endDate = pox.h(endDate).g("yyyy-MM-dd");
			if (!pon.Fh(endDueDate)) endDueDate = pox.h(endDueDate).g("yyyy-MM-dd");
			if (!pon.Fh(startDate)) startDate = pox.h(startDate).g("yyyy-MM-dd");
			if (!pon.Fh(startDueDate)) startDueDate = pox.h(startDueDate).g("yyyy-MM-dd");
			// Options are copied onto J only when pon.Fh does not flag them, so J carries just the
			// filters the caller supplied into the metadata call below.
			if (!pon.Fh(account)) J.SetAttr("Account", account);
			if (!pon.Fh(accountType)) J.SetAttr("AccountType", accountType);
			if (!pon.Fh(accountingMethod)) J.SetAttr("AccountingMethod", accountingMethod);
			if (!pon.Fh(agingMethod)) J.SetAttr("AgingMethod", agingMethod);
			if (!pon.Fh(agingPeriod)) J.SetAttr("AgingPeriod", agingPeriod);
			if (!pon.Fh(apPaid)) J.SetAttr("APPaid", apPaid);
			if (!pon.Fh(arPaid)) J.SetAttr("ARPaid", arPaid);
			if (!pon.Fh(className)) J.SetAttr("Class", className);
			if (!pon.Fh(columns)) J.SetAttr("Columns", columns);
			if (!pon.Fh(customer)) J.SetAttr("Customer", customer);
			if (!pon.Fh(dateMacro)) J.SetAttr("DateMacro", dateMacro);
			if (!pon.Fh(department)) J.SetAttr("Department", department);
			if (!pon.Fh(dueDateMacro)) J.SetAttr("DueDateMacro", dueDateMacro);
			if (!pon.Fh(employee)) J.SetAttr("Employee", employee);
			if (!pon.Fh(endDate)) J.SetAttr("EndDate", endDate);
			if (!pon.Fh(endDueDate)) J.SetAttr("EndDueDate", endDueDate);
			if (!pon.Fh(item)) J.SetAttr("Item", item);
			if (!pon.Fh(numPeriods)) J.SetAttr("NumPeriods", numPeriods);
			if (!pon.Fh(pastDue)) J.SetAttr("PastDue", pastDue);
			if (!pon.Fh(paymentMethod)) J.SetAttr("PaymentMethod", paymentMethod);
			if (!pon.Fh(reportDate)) J.SetAttr("ReportDate", reportDate);
			if (!pon.Fh(shipVia)) J.SetAttr("ShipVia", shipVia);
			if (!pon.Fh(sortBy)) J.SetAttr("SortBy", sortBy);
			if (!pon.Fh(sortOrder)) J.SetAttr("SortOrder", sortOrder);
			if (!pon.Fh(sourceAccount)) J.SetAttr("SourceAcount", sourceAccount);
			if (!pon.Fh(sourceAccountType)) J.SetAttr("SourceAcountType", sourceAccountType);
			if (!pon.Fh(startDate)) J.SetAttr("StartDate", startDate);
			if (!pon.Fh(startDueDate)) J.SetAttr("StartDueDate", startDueDate);
			if (!pon.Fh(summarizeColumnsBy)) J.SetAttr("SummarizeColumnsBy", summarizeColumnsBy);
			if (!pon.Fh(term)) J.SetAttr("Term", term);
			if (!pon.Fh(vendor)) J.SetAttr("Vendor", vendor);
			// reporttype is read again through W, which dw set to this same request. PushType
			// columns is set alongside it before J is passed to Xl.
			J.SetAttr("reporttype", W.Om("ReportType"));
			J.SetAttr("PushType", "columns");
			// Q is emptied before the call so items from an earlier run are not mixed in through
			// dA.
			Q.Clear();
			// Xl receives a new pEM and the configured J. Only the first element of the returned
			// array is read, as parallel columnname and columntype lists.
			pkn[] columnInfo = ((pxj) request).Xl(new pEM(), J);
			// Without metadata there is nothing to describe, so a null or empty array stops the
			// request before any schema text is built or written.
			if (columnInfo == null || columnInfo.Length == 0)
				throw new pok("A problem was encountered while creating the report schema. Unable to retrieve column metadata.");
			pTQ schema = new pTQ();
			schema.cT("");
			// Title and description are caller text, so SecurityElement.Escape encodes quotes, <,
			// > and & before they go into attributes. The description also gets a trailing period.
			schema.cT("  <rsb:info title=\"" + System.Security.SecurityElement.Escape(reportName) + "\" description=\"" + System.Security.SecurityElement.Escape(reportDescription) + ".\">\r\n");
			string indent = "    ";
			// usedNames holds the lower-cased names already emitted, which makes UniqueName treat
			// Total and total as the same column.
			pQn<string> usedNames = new pQn<string>();
			// The columnname and columntype values at the same index describe one column; the loop
			// runs over the columnname count.
			for (int i = 0; i < columnInfo[0].GetAttrCount("columnname"); i++) {
				string columnName = columnInfo[0].GetAttr("columnname", i);
				string columnType = columnInfo[0].GetAttr("columntype", i);
				columnName = UniqueName(usedNames, columnName);
				// The stored name is the suffixed one, lower-cased, so a third duplicate is
				// checked against both earlier names.
				usedNames.Add(columnName.ToLower());
				string dataType = "string";
				// Money is the only column type mapped to double; every other type is declared as
				// string.
				if (columnType.Equals("Money"))
					dataType = "double";
				// Each column becomes a read-only attr whose desc names its type. For example,
				// Amount of type Money gives xs:type double and the desc A column for Amount
				// containing Money data.
				schema.cT(indent + "<attr name=\"" + columnName + "\" xs:type=\"" + dataType + "\" readonly=\"true\" desc=\"A column for " + columnName + " containing " + columnType + " data.\" />\r\n");
			}
			schema.cT("\r\n");
			// Report types fall into three groups with different inputs: these fifteen date-range
			// summary reports, four detail reports, and ProfitAndLossDetail with GeneralLedger. A
			// type in none of the groups gets no input elements, only its column attrs.
			if (reportType.Equals("AgedPayables") ||
			reportType.Equals("TrialBalance") ||
			reportType.Equals("CashFlow") ||
			reportType.Equals("ItemSales") ||
			reportType.Equals("DepartmentSales") ||
			reportType.Equals("ClassSales") ||
			reportType.Equals("ProfitAndLoss") ||
			reportType.Equals("BalanceSheet") ||
			reportType.Equals("CustomerIncome") ||
			reportType.Equals("CustomerSales") ||
			reportType.Equals("CustomerBalance") ||
			reportType.Equals("VendorExpenses") ||
			reportType.Equals("VendorBalance") ||
			reportType.Equals("InventoryValuationSummary") ||
			reportType.Equals("AgedReceivables")) {
			// Date based reports
				schema.cT(WithDefault(indent + "<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\" {0}/>\r\n", startDate));
				schema.cT(WithDefault(indent + "<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\" {0}/>\r\n", endDate));
				// DateMacro offers fixed ranges as an alternative to explicit StartDate and
				// EndDate. Its values attribute comes before the {0} default slot.
				schema.cT(WithDefault(indent + "<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n", dateMacro));
				// AccountingMethod is offered only to these eight types. For example, CashFlow and
				// AgedPayables get dates and filters without it.
				if (reportType.Equals("TrialBalance") ||
				reportType.Equals("ItemSales") ||
				reportType.Equals("DepartmentSales") ||
				reportType.Equals("ClassSales") ||
				reportType.Equals("ProfitAndLoss") ||
				reportType.Equals("BalanceSheet") ||
				reportType.Equals("CustomerIncome") ||
				reportType.Equals("CustomerSales")) {
					schema.cT(WithDefault(indent + "<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\" {0}/>\r\n", accountingMethod));
				}
				// This list is the outer group minus TrialBalance, so TrialBalance ends up with
				// only StartDate, EndDate, DateMacro and AccountingMethod.
				if (	reportType.Equals("AgedPayables") ||
				reportType.Equals("CashFlow") ||
				reportType.Equals("ItemSales") ||
				reportType.Equals("DepartmentSales") ||
				reportType.Equals("ClassSales") ||
				reportType.Equals("ProfitAndLoss") ||
				reportType.Equals("BalanceSheet") ||
				reportType.Equals("CustomerIncome") ||
				reportType.Equals("CustomerSales") ||
				reportType.Equals("CustomerBalance") ||
				reportType.Equals("VendorExpenses") ||
				reportType.Equals("VendorBalance") ||
				reportType.Equals("InventoryValuationSummary") ||
				reportType.Equals("AgedReceivables")) {
					schema.cT(WithDefault(indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n", customer));
					schema.cT(WithDefault(indent + "<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\" {0}/>\r\n", vendor));
					schema.cT(WithDefault(indent + "<input name=\"Item\"                       desc=\"Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.\" {0}/>\r\n", item));
					schema.cT(WithDefault(indent + "<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\" {0}/>\r\n", className));
					schema.cT(WithDefault(indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n", department));
				}
				// aging reports
				if(reportType.Equals("AgedPayables") ||
				 reportType.Equals("AgedReceivables")) {
					// Only the two summary aging reports get AgingPeriod and NumPeriods here; the
					// detail aging reports add them in their own branch below.
					schema.cT(WithDefault(indent + "<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\" {0}/>\r\n", agingPeriod));
					schema.cT(WithDefault(indent + "<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\" {0}/>\r\n", numPeriods));
				}
			} else {
  			// Detail reports take a due-date range, ReportDate and AgingMethod in place of
  			// StartDate and EndDate, then add filters that differ per type.
  			if (reportType.Equals("AgedPayableDetail") ||
  			 reportType.Equals("AgedReceivableDetail") ||
  			 reportType.Equals("VendorBalanceDetail") ||
  			 reportType.Equals("CustomerBalanceDetail")) {
  				// StartDueDate and EndDueDate come in formatted with the same yyyy-MM-dd pattern
  				// as StartDate, while ReportDate is kept as given.
  				schema.cT(WithDefault(indent + "<input name=\"StartDueDate\"               desc=\"The startdate of the report. StartDate must be less than EndDate.\" {0}/>\r\n", startDueDate));
  				schema.cT(WithDefault(indent + "<input name=\"EndDueDate\"                 desc=\"The enddate of the report. EndDate must be greater than StartDate.\" {0}/>\r\n", endDueDate));
  				schema.cT(WithDefault(indent + "<input name=\"ReportDate\"                 desc=\"Start date to use for the report.\" {0}/>\r\n", reportDate));
  				schema.cT(WithDefault(indent + "<input name=\"AgingMethod\"                desc=\"The date upon which aging is determined.\" values=\"Report_Date,Current\" {0}/>\r\n", agingMethod));
  				// VendorBalanceDetail is the only detail type offered DateMacro, DueDateMacro,
  				// Vendor and APPaid.
  				if (reportType.Equals("VendorBalanceDetail")) {
  					schema.cT(WithDefault(indent + "<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n", dateMacro));
  					schema.cT(WithDefault(indent + "<input name=\"DueDateMacro\"               desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n", dueDateMacro));
  					schema.cT(WithDefault(indent + "<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\" {0}/>\r\n", vendor));
  					schema.cT(WithDefault(indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n", term));
  					schema.cT(WithDefault(indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n", department));
  					schema.cT(WithDefault(indent + "<input name=\"APPaid\"                     desc=\"The status of the balance.\" values=\"Paid,Unpaid,All\"  {0}/>\r\n", apPaid));
  					schema.cT(WithDefault(indent + "<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\" {0}/>\r\n", sortBy));
  					schema.cT(WithDefault(indent + "<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\" {0}/>\r\n", sortOrder));
  				} else if (reportType.Equals("CustomerBalanceDetail")) {
  					// CustomerBalanceDetail is the only type offered ARPaid, and it also gets
  					// ShipVia, unlike VendorBalanceDetail.
  					schema.cT(WithDefault(indent + "<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\" {0}/>\r\n", sortBy));
  					schema.cT(WithDefault(indent + "<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\" {0}/>\r\n", sortOrder));
  					schema.cT(WithDefault(indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n", customer));
  					schema.cT(WithDefault(indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n", term));
  					schema.cT(WithDefault(indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n", department));
  					schema.cT(WithDefault(indent + "<input name=\"ARPaid\"                     desc=\"The accounts receivable paid status.\" values=\"All,Paid,Unpaid\" {0}/>\r\n", arPaid));
  					schema.cT(WithDefault(indent + "<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\" {0}/>\r\n", shipVia));
  				} else if (reportType.Equals("AgedReceivableDetail")) {
  					// AgedReceivableDetail and AgedPayableDetail share Term, PastDue, the aging
  					// inputs and ShipVia; only the receivable one can filter by Customer.
  					schema.cT(WithDefault(indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n", customer));
  					schema.cT(WithDefault(indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n", term));
  					schema.cT(WithDefault(indent + "<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\" {0}/>\r\n", pastDue));
  					schema.cT(WithDefault(indent + "<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\" {0}/>\r\n", agingPeriod));
  					schema.cT(WithDefault(indent + "<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\" {0}/>\r\n", numPeriods));
  					schema.cT(WithDefault(indent + "<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\" {0}/>\r\n", shipVia));
  				} else if (reportType.Equals("AgedPayableDetail")) {
  					schema.cT(WithDefault(indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n", term));
  					schema.cT(WithDefault(indent + "<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\" {0}/>\r\n", pastDue));
  					schema.cT(WithDefault(indent + "<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\" {0}/>\r\n", agingPeriod));
  					schema.cT(WithDefault(indent + "<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\" {0}/>\r\n", numPeriods));
  					schema.cT(WithDefault(indent + "<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\" {0}/>\r\n", shipVia));
  				}
  			} else {
    			// ProfitAndLossDetail and GeneralLedger share the date inputs and a common filter
    			// list, differing only in the block chosen just below.
    			if (reportType.Equals("ProfitAndLossDetail") ||
    			reportType.Equals("GeneralLedger")) {
    				// Date based reports
    				schema.cT(WithDefault(indent + "<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\" {0}/>\r\n", startDate));
    				schema.cT(WithDefault(indent + "<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\" {0}/>\r\n", endDate));
    				schema.cT(WithDefault(indent + "<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n", dateMacro));
    				// ProfitAndLossDetail gets PaymentMethod, while GeneralLedger gets
    				// SourceAcount and SourceAcountType instead.
    				if (reportType.Equals("ProfitAndLossDetail")) {
    					schema.cT(WithDefault(indent + "<input name=\"PaymentMethod\"              desc=\"Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.\" {0}/>\r\n", paymentMethod));
    				} else {
    					schema.cT(WithDefault(indent + "<input name=\"SourceAcount\"               desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.\" {0}/>\r\n", sourceAccount));
    					schema.cT(WithDefault(indent + "<input name=\"SourceAcountType\"           desc=\"Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.\" {0}/>\r\n", sourceAccountType));
    				}
    				// From here on both types get the same accounting-method, sorting and filter
    				// inputs, including Account and AccountType, which no other report type
    				// offers.
    				schema.cT(WithDefault(indent + "<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\" {0}/>\r\n", accountingMethod));
    				schema.cT(WithDefault(indent + "<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\" {0}/>\r\n", sortBy));
    				schema.cT(WithDefault(indent + "<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\" {0}/>\r\n", sortOrder));
    				schema.cT(WithDefault(indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n", customer));
    				schema.cT(WithDefault(indent + "<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\" {0}/>\r\n", vendor));
    				schema.cT(WithDefault(indent + "<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\" {0}/>\r\n", className));
    				schema.cT(WithDefault(indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n", department));
    				schema.cT(WithDefault(indent + "<input name=\"Account\"                    desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.\" {0}/>\r\n", account));
    				schema.cT(WithDefault(indent + "<input name=\"AccountType\"                desc=\"Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.\" {0}/>\r\n", accountType));
    			}
  			}
			}
			schema.cT("\r\n");
			schema.cT("  </rsb:info>\r\n");
			schema.cT("\r\n");
			schema.cT("  <!-- Table specific information -->\r\n");
			// The report type is written into the schema as a fixed reporttype attribute, so the
			// generated table runs the type it was built for. It is escaped like the other caller
			// text.
			schema.cT("  <rsb:set attr=\"reporttype\" value=\"" + System.Security.SecurityElement.Escape(reportType) + "\"/>\r\n");
			schema.cT("\r\n");
			schema.cT("<!-- Operation definitions -->\r\n");
			schema.cT("<rsb:script method=\"GET\">\r\n");
			schema.cT("\r\n");
			// Columns and SummarizeColumnsBy are baked into the script only when they were
			// supplied while creating the schema; neither appears among the inputs above.
			if (!pon.Fh(columns)) schema.cT("  <rsb:set attr=\"_input.Columns\" value=\"" + System.Security.SecurityElement.Escape(columns) + "\"/>\r\n");
			if (!pon.Fh(summarizeColumnsBy)) schema.cT("  <rsb:set attr=\"_input.SummarizeColumnsBy\" value=\"" + System.Security.SecurityElement.Escape(summarizeColumnsBy) + "\"/>\r\n");
			schema.cT("  <rsb:call op=\"quickbooksonlineadoOnlineExecuteReport\">\r\n");
			// Column values are numbered from 1, so the column at index 0 reads ColumnValue1 and
			// the twelfth reads ColumnValue12.
			for (int i = 0; i < columnInfo[0].GetAttrCount("columnname"); i++) {
				schema.cT("    <rsb:set attr=\"" + columnInfo[0].GetAttr("columnname", i) + "\" value=\"[ColumnValue" + (i + 1) + " | def()]\" />\r\n");
			}
			schema.cT("    <rsb:push />\r\n");
			schema.cT("  </rsb:call>\r\n");
			schema.cT("</rsb:script>\r\n");
			schema.cT("\r\n");


			schema.cT("</rsb:script>");
			// The schema text and the built path go to pon.H, and the outputs below are set only
			// after that call returns.
			pon.H(request, schema.ToString(), schemaFile, false);

			// columns reports the count of column attrs, for example "12" for twelve columns, and
			// XO receives the .rsd name and the full path.
			request.Xd("result", "success");
			request.Xd("schemafile", schemaFile);
			request.Xd("columns", "" + columnInfo[0].GetAttrCount("columnname"));
			request.XO("Schema: " + reportName + ".rsd", "The schema " + schemaFile + " was created.");
		}

		/// <summary>
		/// Returns name with the smallest numeric suffix, from 2 upward, that leaves its
		/// lower-cased form unused, keeping the original casing. For example, with total already
		/// used, Total becomes Total2; with total and total2 both used, it becomes Total3.
		/// </summary>
		private string UniqueName(pQn<string> usedNames, string name) {
			string lowerName = name.ToLower();
			string suffix = "";
			int count = 1;
			// The bare name is tried first with an empty suffix; count starts at 1, so the first
			// numbered suffix tried is 2.
			while (usedNames.Contains(lowerName + suffix)) {
				count++;
				suffix = "" + count;
			}
			string result = name + suffix;
			return result;
		}

		/// <summary>
		/// Describes the operation's inputs and outputs in rsb:info form; reportname and reporttype
		/// are the only named inputs.
		/// </summary>
		public string AG() {
			pTQ info = new pTQ();
			info.cT("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			info.cT("<input name='reportname'      desc='The name of the report to execute.' />");
			info.cT("<input name='reporttype'      desc='The type of the report to execute.' />");
			info.cT("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.cT("<output name='*'              desc='Entities may be returned with many values.' />");
			info.cT("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		/// <summary>
		/// Fills the {0} slot of a schema line. A value that pon.Fh does not flag becomes
		/// default="value" with the value escaped; otherwise the slot is removed. Because line is
		/// the format string, it must hold no braces besides {0}. For example, AccountingMethod
		/// Cash ends the line with values="Cash,Accrual" default="Cash"/&gt;.
		/// </summary>
		private string WithDefault(string line, string value) {
			if (!pon.Fh(value))
				line = string.Format(line, "default=\"" + System.Security.SecurityElement.Escape(value) + "\"");
			else
				line = string.Format(line, "");
			return line;
		}

		/// <summary>
		/// Appends the pxR taken from each item this object receives to Q.
		/// </summary>
		public void dA(pkn item) {
			pxR row = ((pkA) item).f();
			Q.Add(row);
		}
	}
}
