/*
 * Builds the text of a .rsd schema for one report type and passes it to oYG.R, with a path made
 * from the connection's location and the report name. ga reads the name, description and type plus
 * thirty-one optional inputs and rewrites the four date inputs with the pattern yyyy-MM-dd. It
 * copies onto bxy each input that passes oYG.ud and then calls Le. The first returned item's
 * column lists become readonly attr lines, and the report type selects which input lines appear,
 * with FormatDefault adding defaults. A GET script then maps each column to a numbered
 * ColumnValue, and the context receives result, schemafile and columns.
 */
using System;
using System.Web;
using System.Security;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.IO.Compression;
using Microsoft.VisualBasic;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
namespace rno150G
{
  internal class oJQ : oJx, nx, ii
  {
    public void ga(oQY context)
    {
      bxy = context.oo();
      bxx = context;
      oJW.d(context, bxy);
      string reportName = context.oD("ReportName");
      string reportDescription = context.oD("ReportDescription");
      string reportType = context.oD("ReportType");
      // When oYG.ud holds for ReportName, ReportType takes its place. For example, ReportType
      // ProfitAndLoss then gives the file name ProfitAndLoss.rsd.
      if (oYG.ud(reportName))
      {
        reportName = reportType;
      }
      // The fallback description is the fixed prefix followed by the type. The rsb:info title line
      // later appends a period to whichever description is used.
      if (oYG.ud(reportDescription))
      {
        reportDescription = "The QuickBooks report " + reportType;
      }
      oWK languageService = ((oWK)context.oF("language.service"));
      oKG connection = languageService.oo("_connection");
      string schemaPath = connection.GetAttr("location");
      // location is the only source of the target folder, so the schema is neither built nor Le
      // called without it.
      if (oYG.ud(schemaPath))
      {
        throw (new oYY("Please set the Location connection string property. The Location is the folder where schema files are created and it must be specified to define new schemas."));
      }
      // Any character from Path.GetInvalidFileNameChars is rejected, and that set includes the
      // directory separators, which keeps the name to one path segment. The test runs only when
      // the name passes oYG.ud.
      if (!oYG.ud(reportName) && reportName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
      {
        throw (new oYY("The ReportName must be a valid file name and may not contain path separators."));
      }
      string schemaFileName = reportName + ".rsd";
      // The location and file name are joined by plain concatenation, so location must already end
      // with a separator. For example, C:\schemas\ plus Sales gives C:\schemas\Sales.rsd, while
      // C:\schemas would give C:\schemasSales.rsd.
      schemaPath = schemaPath + schemaFileName;
      // All thirty-one optional inputs follow the same pattern: the local gets "" where oYG.ud
      // holds and the input as given otherwise. Every later step tests these locals, not the
      // context.
      string account = oYG.ud(context.oD("Account")) ? "" : context.oD("Account");
      string accountType = oYG.ud(context.oD("AccountType")) ? "" : context.oD("AccountType");
      string accountingMethod = oYG.ud(context.oD("AccountingMethod")) ? "" : context.oD("AccountingMethod");
      string agingMethod = oYG.ud(context.oD("AgingMethod")) ? "" : context.oD("AgingMethod");
      string agingPeriod = oYG.ud(context.oD("AgingPeriod")) ? "" : context.oD("AgingPeriod");
      string apPaid = oYG.ud(context.oD("APPaid")) ? "" : context.oD("APPaid");
      string arPaid = oYG.ud(context.oD("ARPaid")) ? "" : context.oD("ARPaid");
      string classFilter = oYG.ud(context.oD("Class")) ? "" : context.oD("Class");
      string columns = oYG.ud(context.oD("Columns")) ? "" : context.oD("Columns");
      string customer = oYG.ud(context.oD("Customer")) ? "" : context.oD("Customer");
      string dateMacro = oYG.ud(context.oD("DateMacro")) ? "" : context.oD("DateMacro");
      string department = oYG.ud(context.oD("Department")) ? "" : context.oD("Department");
      string dueDateMacro = oYG.ud(context.oD("DueDateMacro")) ? "" : context.oD("DueDateMacro");
      string employee = oYG.ud(context.oD("Employee")) ? "" : context.oD("Employee");
      string endDate = oYG.ud(context.oD("EndDate")) ? "" : context.oD("EndDate");
      string endDueDate = oYG.ud(context.oD("EndDueDate")) ? "" : context.oD("EndDueDate");
      string item = oYG.ud(context.oD("Item")) ? "" : context.oD("Item");
      string numPeriods = oYG.ud(context.oD("NumPeriods")) ? "" : context.oD("NumPeriods");
      string pastDue = oYG.ud(context.oD("PastDue")) ? "" : context.oD("PastDue");
      string paymentMethod = oYG.ud(context.oD("PaymentMethod")) ? "" : context.oD("PaymentMethod");
      string reportDate = oYG.ud(context.oD("ReportDate")) ? "" : context.oD("ReportDate");
      string shipVia = oYG.ud(context.oD("ShipVia")) ? "" : context.oD("ShipVia");
      string sortBy = oYG.ud(context.oD("SortBy")) ? "" : context.oD("SortBy");
      string sortOrder = oYG.ud(context.oD("SortOrder")) ? "" : context.oD("SortOrder");
      // SourceAcount and SourceAcountType are spelled this way in the input names, the bxy
      // attributes and the schema lines alike. Any renaming must change all three places together.
      string sourceAccount = oYG.ud(context.oD("SourceAcount")) ? "" : context.oD("SourceAcount");
      string sourceAccountType = oYG.ud(context.oD("SourceAcountType")) ? "" : context.oD("SourceAcountType");
      string startDate = oYG.ud(context.oD("StartDate")) ? "" : context.oD("StartDate");
      string startDueDate = oYG.ud(context.oD("StartDueDate")) ? "" : context.oD("StartDueDate");
      string summarizeColumnsBy = oYG.ud(context.oD("SummarizeColumnsBy")) ? "" : context.oD("SummarizeColumnsBy");
      string term = oYG.ud(context.oD("Term")) ? "" : context.oD("Term");
      string vendor = oYG.ud(context.oD("Vendor")) ? "" : context.oD("Vendor");
      // Only the four date inputs are reformatted, each through oYs.S and H with the pattern
      // yyyy-MM-dd. Both bxy and the schema defaults therefore carry that form, while every other
      // input passes through unchanged.
      if (!oYG.ud(endDate))
      {
        endDate = oYs.S(endDate).H("yyyy-MM-dd");
      }
      if (!oYG.ud(endDueDate))
      {
        endDueDate = oYs.S(endDueDate).H("yyyy-MM-dd");
      }
      if (!oYG.ud(startDate))
      {
        startDate = oYs.S(startDate).H("yyyy-MM-dd");
      }
      if (!oYG.ud(startDueDate))
      {
        startDueDate = oYs.S(startDueDate).H("yyyy-MM-dd");
      }
      // Each input that passes the check is copied onto bxy under the same name it was read from.
      // Attributes for inputs that fail the check are not touched here and keep whatever bxy held
      // after context.oo and oJW.d.
      if (!oYG.ud(account))
      {
        bxy.SetAttr("Account", account);
      }
      if (!oYG.ud(accountType))
      {
        bxy.SetAttr("AccountType", accountType);
      }
      if (!oYG.ud(accountingMethod))
      {
        bxy.SetAttr("AccountingMethod", accountingMethod);
      }
      if (!oYG.ud(agingMethod))
      {
        bxy.SetAttr("AgingMethod", agingMethod);
      }
      if (!oYG.ud(agingPeriod))
      {
        bxy.SetAttr("AgingPeriod", agingPeriod);
      }
      if (!oYG.ud(apPaid))
      {
        bxy.SetAttr("APPaid", apPaid);
      }
      if (!oYG.ud(arPaid))
      {
        bxy.SetAttr("ARPaid", arPaid);
      }
      if (!oYG.ud(classFilter))
      {
        bxy.SetAttr("Class", classFilter);
      }
      if (!oYG.ud(columns))
      {
        bxy.SetAttr("Columns", columns);
      }
      if (!oYG.ud(customer))
      {
        bxy.SetAttr("Customer", customer);
      }
      if (!oYG.ud(dateMacro))
      {
        bxy.SetAttr("DateMacro", dateMacro);
      }
      if (!oYG.ud(department))
      {
        bxy.SetAttr("Department", department);
      }
      if (!oYG.ud(dueDateMacro))
      {
        bxy.SetAttr("DueDateMacro", dueDateMacro);
      }
      if (!oYG.ud(employee))
      {
        bxy.SetAttr("Employee", employee);
      }
      if (!oYG.ud(endDate))
      {
        bxy.SetAttr("EndDate", endDate);
      }
      if (!oYG.ud(endDueDate))
      {
        bxy.SetAttr("EndDueDate", endDueDate);
      }
      if (!oYG.ud(item))
      {
        bxy.SetAttr("Item", item);
      }
      if (!oYG.ud(numPeriods))
      {
        bxy.SetAttr("NumPeriods", numPeriods);
      }
      if (!oYG.ud(pastDue))
      {
        bxy.SetAttr("PastDue", pastDue);
      }
      if (!oYG.ud(paymentMethod))
      {
        bxy.SetAttr("PaymentMethod", paymentMethod);
      }
      if (!oYG.ud(reportDate))
      {
        bxy.SetAttr("ReportDate", reportDate);
      }
      if (!oYG.ud(shipVia))
      {
        bxy.SetAttr("ShipVia", shipVia);
      }
      if (!oYG.ud(sortBy))
      {
        bxy.SetAttr("SortBy", sortBy);
      }
      if (!oYG.ud(sortOrder))
      {
        bxy.SetAttr("SortOrder", sortOrder);
      }
      if (!oYG.ud(sourceAccount))
      {
        bxy.SetAttr("SourceAcount", sourceAccount);
      }
      if (!oYG.ud(sourceAccountType))
      {
        bxy.SetAttr("SourceAcountType", sourceAccountType);
      }
      if (!oYG.ud(startDate))
      {
        bxy.SetAttr("StartDate", startDate);
      }
      if (!oYG.ud(startDueDate))
      {
        bxy.SetAttr("StartDueDate", startDueDate);
      }
      if (!oYG.ud(summarizeColumnsBy))
      {
        bxy.SetAttr("SummarizeColumnsBy", summarizeColumnsBy);
      }
      if (!oYG.ud(term))
      {
        bxy.SetAttr("Term", term);
      }
      if (!oYG.ud(vendor))
      {
        bxy.SetAttr("Vendor", vendor);
      }
      // bxx is the same context, so reporttype equals the ReportType input. PushType is set last,
      // after all the filters, so that bxy is complete when Le receives it.
      bxy.SetAttr("reporttype", bxx.oD("ReportType"));
      bxy.SetAttr("PushType", "columns");
      q.Clear();
      // Le gets a new oLr and the fully prepared bxy. A null or zero-length result stops ga here,
      // before any text is built or passed to oYG.R.
      oKG[] columnInfo = ((oQC)context).Le(new oLr(), bxy);
      if ((columnInfo == null) || (columnInfo.Length == 0))
      {
        throw (new oYY("A problem was encountered while creating the report schema. Unable to retrieve column metadata."));
      }
      ohP schema = (new ohP());
      schema.kh("");
      schema.kh(("  <rsb:info title=\"" + SecurityElement.Escape(reportName) + "\" description=\"" + SecurityElement.Escape(reportDescription) + ".\">\r\n"));
      string indent = "    ";
      odG<string> usedNames = new odG<string>();
      // Only columnInfo[0] is read. Its columnname and columntype lists are paired by position i,
      // and the loop count comes from columnname, so columntype needs at least as many entries.
      for (int i = 0; i < columnInfo[0].GetAttrCount("columnname"); i++)
      {
        string columnName = columnInfo[0].GetAttr("columnname", i);
        string columnType = columnInfo[0].GetAttr("columntype", i);
        // The adjusted name is both written into the attr line and added to usedNames, so later
        // columns are compared against it.
        columnName = GetUniqueName(usedNames, columnName);
        usedNames.Add(columnName);
        string xsType = "string";
        // Only the column type Money maps to double; every other columntype string is declared as
        // string.
        if (columnType.Equals("Money"))
        {
          xsType = "double";
        }
        // SecurityElement.Escape turns <, >, &, quotes and apostrophes into XML entities, so a
        // column name such as R&D still yields a well-formed attribute. The desc repeats the
        // adjusted name and the raw column type.
        schema.kh((indent + "<attr name=\"" + SecurityElement.Escape(columnName) + "\" xs:type=\"" + xsType + "\" readonly=\"true\" desc=\"A column for " + SecurityElement.Escape(columnName) + " containing " + SecurityElement.Escape(columnType) + " data.\" />\r\n"));
      }
      schema.kh("\r\n");
      // Report types fall into three groups, each with its own input lines, and a type matching
      // none of them gets no input lines but still gets its columns and script. This first group
      // has fifteen types, and each of them gets StartDate, EndDate and DateMacro. The comparisons
      // are case-sensitive, so profitandloss gets no inputs at all.
      if (reportType.Equals("AgedPayables") || reportType.Equals("TrialBalance") || reportType.Equals("CashFlow") || reportType.Equals("ItemSales") || reportType.Equals("DepartmentSales") || reportType.Equals("ClassSales") || reportType.Equals("ProfitAndLoss") || reportType.Equals("BalanceSheet") || reportType.Equals("CustomerIncome") || reportType.Equals("CustomerSales") || reportType.Equals("CustomerBalance") || reportType.Equals("VendorExpenses") || reportType.Equals("VendorBalance") || reportType.Equals("InventoryValuationSummary") || reportType.Equals("AgedReceivables"))
      {
        // Every input line passes through FormatDefault with the matching local, so a value given
        // when the schema is built becomes that input's default in the file.
        schema.kh(FormatDefault((indent + "<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\" {0}/>\r\n"), startDate));
        schema.kh(FormatDefault((indent + "<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\" {0}/>\r\n"), endDate));
        schema.kh(FormatDefault((indent + "<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n"), dateMacro));
        // AccountingMethod goes to eight of the fifteen types. AgedPayables, CashFlow,
        // CustomerBalance, VendorExpenses, VendorBalance, InventoryValuationSummary and
        // AgedReceivables do not get it.
        if (reportType.Equals("TrialBalance") || reportType.Equals("ItemSales") || reportType.Equals("DepartmentSales") || reportType.Equals("ClassSales") || reportType.Equals("ProfitAndLoss") || reportType.Equals("BalanceSheet") || reportType.Equals("CustomerIncome") || reportType.Equals("CustomerSales"))
        {
          schema.kh(FormatDefault((indent + "<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\" {0}/>\r\n"), accountingMethod));
        }
        // Every type of this group except TrialBalance gets the five ID-list filters: Customer,
        // Vendor, Item, Class and Department.
        if (reportType.Equals("AgedPayables") || reportType.Equals("CashFlow") || reportType.Equals("ItemSales") || reportType.Equals("DepartmentSales") || reportType.Equals("ClassSales") || reportType.Equals("ProfitAndLoss") || reportType.Equals("BalanceSheet") || reportType.Equals("CustomerIncome") || reportType.Equals("CustomerSales") || reportType.Equals("CustomerBalance") || reportType.Equals("VendorExpenses") || reportType.Equals("VendorBalance") || reportType.Equals("InventoryValuationSummary") || reportType.Equals("AgedReceivables"))
        {
          schema.kh(FormatDefault((indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n"), customer));
          schema.kh(FormatDefault((indent + "<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\" {0}/>\r\n"), vendor));
          schema.kh(FormatDefault((indent + "<input name=\"Item\"                       desc=\"Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.\" {0}/>\r\n"), item));
          schema.kh(FormatDefault((indent + "<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\" {0}/>\r\n"), classFilter));
          schema.kh(FormatDefault((indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n"), department));
        }
        // The aging inputs are limited to the two aged summary types.
        if (reportType.Equals("AgedPayables") || reportType.Equals("AgedReceivables"))
        {
          schema.kh(FormatDefault((indent + "<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\" {0}/>\r\n"), agingPeriod));
          schema.kh(FormatDefault((indent + "<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\" {0}/>\r\n"), numPeriods));
        }
      }
      else if (reportType.Equals("AgedPayableDetail") || reportType.Equals("AgedReceivableDetail") || reportType.Equals("VendorBalanceDetail") || reportType.Equals("CustomerBalanceDetail"))
      {
        // In the detail group of four types, StartDueDate, EndDueDate, ReportDate and AgingMethod
        // are common to all. The branches below add the inputs specific to each type, and none of
        // the four gets StartDate or EndDate.
        schema.kh(FormatDefault((indent + "<input name=\"StartDueDate\"               desc=\"The startdate of the report. StartDate must be less than EndDate.\" {0}/>\r\n"), startDueDate));
        schema.kh(FormatDefault((indent + "<input name=\"EndDueDate\"                 desc=\"The enddate of the report. EndDate must be greater than StartDate.\" {0}/>\r\n"), endDueDate));
        schema.kh(FormatDefault((indent + "<input name=\"ReportDate\"                 desc=\"Start date to use for the report.\" {0}/>\r\n"), reportDate));
        schema.kh(FormatDefault((indent + "<input name=\"AgingMethod\"                desc=\"The date upon which aging is determined.\" values=\"Report_Date,Current\" {0}/>\r\n"), agingMethod));
        // VendorBalanceDetail is the only type in this group with DateMacro, DueDateMacro, Vendor
        // and APPaid.
        if ((reportType.Equals("VendorBalanceDetail")))
        {
          schema.kh(FormatDefault((indent + "<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n"), dateMacro));
          schema.kh(FormatDefault((indent + "<input name=\"DueDateMacro\"               desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n"), dueDateMacro));
          schema.kh(FormatDefault((indent + "<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\" {0}/>\r\n"), vendor));
          schema.kh(FormatDefault((indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n"), term));
          schema.kh(FormatDefault((indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n"), department));
          schema.kh(FormatDefault((indent + "<input name=\"APPaid\"                     desc=\"The status of the balance.\" values=\"Paid,Unpaid,All\"  {0}/>\r\n"), apPaid));
          schema.kh(FormatDefault((indent + "<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\" {0}/>\r\n"), sortBy));
          schema.kh(FormatDefault((indent + "<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\" {0}/>\r\n"), sortOrder));
        }
        else if (reportType.Equals("CustomerBalanceDetail"))
        {
          // CustomerBalanceDetail gets ARPaid and ShipVia alongside sorting and the Customer, Term
          // and Department filters.
          schema.kh(FormatDefault((indent + "<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\" {0}/>\r\n"), sortBy));
          schema.kh(FormatDefault((indent + "<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\" {0}/>\r\n"), sortOrder));
          schema.kh(FormatDefault((indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n"), customer));
          schema.kh(FormatDefault((indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n"), term));
          schema.kh(FormatDefault((indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n"), department));
          schema.kh(FormatDefault((indent + "<input name=\"ARPaid\"                     desc=\"The accounts receivable paid status.\" values=\"All,Paid,Unpaid\" {0}/>\r\n"), arPaid));
          schema.kh(FormatDefault((indent + "<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\" {0}/>\r\n"), shipVia));
        }
        else if (reportType.Equals("AgedReceivableDetail"))
        {
          // AgedReceivableDetail gets the same lines as AgedPayableDetail plus a Customer filter.
          schema.kh(FormatDefault((indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n"), customer));
          schema.kh(FormatDefault((indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n"), term));
          schema.kh(FormatDefault((indent + "<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\" {0}/>\r\n"), pastDue));
          schema.kh(FormatDefault((indent + "<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\" {0}/>\r\n"), agingPeriod));
          schema.kh(FormatDefault((indent + "<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\" {0}/>\r\n"), numPeriods));
          schema.kh(FormatDefault((indent + "<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\" {0}/>\r\n"), shipVia));
        }
        else if (reportType.Equals("AgedPayableDetail"))
        {
          // AgedPayableDetail has no Customer or Vendor filter; Term, PastDue, the aging pair and
          // ShipVia are all it adds.
          schema.kh(FormatDefault((indent + "<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\" {0}/>\r\n"), term));
          schema.kh(FormatDefault((indent + "<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\" {0}/>\r\n"), pastDue));
          schema.kh(FormatDefault((indent + "<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\" {0}/>\r\n"), agingPeriod));
          schema.kh(FormatDefault((indent + "<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\" {0}/>\r\n"), numPeriods));
          schema.kh(FormatDefault((indent + "<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\" {0}/>\r\n"), shipVia));
        }
      }
      else if (reportType.Equals("ProfitAndLossDetail") || reportType.Equals("GeneralLedger"))
      {
        // ProfitAndLossDetail and GeneralLedger share the date lines and the long list after the
        // branch, differing only in the lines chosen just below.
        schema.kh(FormatDefault((indent + "<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\" {0}/>\r\n"), startDate));
        schema.kh(FormatDefault((indent + "<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\" {0}/>\r\n"), endDate));
        schema.kh(FormatDefault((indent + "<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\" {0}/>\r\n"), dateMacro));
        // ProfitAndLossDetail gets PaymentMethod, while GeneralLedger gets SourceAcount and
        // SourceAcountType in its place.
        if ((reportType.Equals("ProfitAndLossDetail")))
        {
          schema.kh(FormatDefault((indent + "<input name=\"PaymentMethod\"              desc=\"Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.\" {0}/>\r\n"), paymentMethod));
        }
        else
        {
          schema.kh(FormatDefault((indent + "<input name=\"SourceAcount\"               desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.\" {0}/>\r\n"), sourceAccount));
          schema.kh(FormatDefault((indent + "<input name=\"SourceAcountType\"           desc=\"Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.\" {0}/>\r\n"), sourceAccountType));
        }
        schema.kh(FormatDefault((indent + "<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\" {0}/>\r\n"), accountingMethod));
        schema.kh(FormatDefault((indent + "<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\" {0}/>\r\n"), sortBy));
        schema.kh(FormatDefault((indent + "<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\" {0}/>\r\n"), sortOrder));
        schema.kh(FormatDefault((indent + "<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\" {0}/>\r\n"), customer));
        schema.kh(FormatDefault((indent + "<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\" {0}/>\r\n"), vendor));
        schema.kh(FormatDefault((indent + "<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\" {0}/>\r\n"), classFilter));
        schema.kh(FormatDefault((indent + "<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\" {0}/>\r\n"), department));
        schema.kh(FormatDefault((indent + "<input name=\"Account\"                    desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.\" {0}/>\r\n"), account));
        schema.kh(FormatDefault((indent + "<input name=\"AccountType\"                desc=\"Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.\" {0}/>\r\n"), accountType));
      }
      schema.kh("\r\n");
      schema.kh("  </rsb:info>\r\n");
      schema.kh("\r\n");
      schema.kh("  <!-- Table specific information -->\r\n");
      // The report type is stored in the file with its own value, so the schema no longer needs
      // ReportType supplied at run time.
      schema.kh("  <rsb:set attr=\"reporttype\" value=\"" + SecurityElement.Escape(reportType) + "\"/>\r\n");
      schema.kh("\r\n");
      schema.kh("<!-- Operation definitions -->\r\n");
      schema.kh("<rsb:script method=\"GET\">\r\n");
      schema.kh("\r\n");
      // Columns and SummarizeColumnsBy are fixed inside the GET script when they were given,
      // instead of being offered as input lines like the other filters.
      if (!oYG.ud(columns))
      {
        schema.kh("  <rsb:set attr=\"_input.Columns\" value=\"" + SecurityElement.Escape(columns) + "\"/>\r\n");
      }
      if (!oYG.ud(summarizeColumnsBy))
      {
        schema.kh("  <rsb:set attr=\"_input.SummarizeColumnsBy\" value=\"" + SecurityElement.Escape(summarizeColumnsBy) + "\"/>\r\n");
      }
      schema.kh("  <rsb:call op=\"quickbooksonlineadoOnlineExecuteReport\">\r\n");
      for (int i = 0; i < columnInfo[0].GetAttrCount("columnname"); i++)
      {
        // Each column is set from ColumnValue followed by its position counted from 1. For
        // example, the third column reads [ColumnValue3 | def()], so the order must match the
        // order Le returned.
        schema.kh("    <rsb:set attr=\"" + SecurityElement.Escape(columnInfo[0].GetAttr("columnname", i)) + "\" value=\"[ColumnValue" + (i + 1) + " | def()]\" />\r\n");
      }
      schema.kh("    <rsb:push />\r\n");
      schema.kh("  </rsb:call>\r\n");
      schema.kh("</rsb:script>\r\n");
      schema.kh("\r\n");
      schema.kh("</rsb:script>");
      // The text, the combined path and false go to oYG.R together. The success outputs below are
      // set only after that call returns.
      oYG.R(context, schema.ToString(), schemaPath, false);
      context.Lg("result", "success");
      context.Lg("schemafile", schemaPath);
      // columns reports how many columnname entries came back, as a string; twelve columns give
      // "12".
      context.Lg("columns", (columnInfo[0].GetAttrCount("columnname") + ""));
      context.Lo(("Schema: " + reportName + ".rsd"), ("The schema " + schemaPath + " was created."));
    }
    /// <summary>
    /// Tries the lower-cased name against usedNames, first with no suffix and then with 2, 3 and so
    /// on. There is never a suffix 1, because counter is bumped before its first use. The result
    /// keeps the original casing: with amount and amount2 already present, Amount becomes Amount3.
    /// </summary>
    private string GetUniqueName(odG<string> usedNames, string name)
    {
      string lowerName = name.ToLower();
      string suffix = "";
      int counter = 1;
      while (usedNames.Contains(lowerName + suffix))
      {
        counter = counter + 1;
        suffix = counter + "";
      }
      string result = name + suffix;
      return result;
    }
    /// <summary>
    /// Returns fixed rsb:info text describing reportname, reporttype and wildcard inputs and
    /// outputs; nothing in it depends on ga having run.
    /// </summary>
    public string Ym()
    {
      ohP info = (new ohP());
      info.kh("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      info.kh("<input name='reportname'      desc='The name of the report to execute.' />");
      info.kh("<input name='reporttype'      desc='The type of the report to execute.' />");
      info.kh("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.kh("<output name='*'              desc='Entities may be returned with many values.' />");
      info.kh("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    /// <summary>
    /// Fills the one {0} slot of an input line. If oYG.ud is false for the value, the slot gets
    /// default="…" with the escaped value, so Cash gives default="Cash"; otherwise it gets nothing.
    /// Templates must contain no other braces, because string.Format would read them as format
    /// items.
    /// </summary>
    private string FormatDefault(string template, string defaultValue)
    {
      string result;
      if (!oYG.ud(defaultValue))
      {
        template = string.Format(template, "default=\"" + SecurityElement.Escape(defaultValue) + "\"");
      }
      else
      {
        template = string.Format(template, "");
      }
      result = template;
      return result;
    }
    public void gY(oKG item)
    {
      // Each item is cast to oKT, and what S returns is added to q.
      oQe row = ((oKT)item).S();
      q.Add(row);
    }
  }
}
