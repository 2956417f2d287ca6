/*
 * Runs a report request. ht copies the report type and each filter input that XUG.DB does not flag
 * from the request into ccb, adds PushType and reformats the four date inputs. It then runs a new
 * XRR through aF with this object as the callback. he queues each returned row in cca unchanged.
 * ht then writes every qb:ColumnValue field of each row to the output and calls BL once per row.
 * cca is cleared before aF, so rows from an earlier call on this object are not sent again.
 */
using System;
namespace rno150J {
  internal class XRW : XDD, vb, Dp {
    public void ht(XqY a) {
      // ccb is the parameter record sent to the report. P is assigned here, and the code below
      // reads the request through both this.P and a, which refer to the same object.
      this.ccb = a.BB();
      this.P = a;
      XDY.l(a, this.ccb);

      // The date inputs are held in locals instead of going straight into ccb: dd is EndDate, de
      // is EndDueDate, dc is StartDate and db is StartDueDate. They are reformatted and written
      // after PushType.
      String dd = "";
      String dc = "";
      String de = "";
      String db = "";

      // reporttype is written unconditionally, so the key is present in ccb even when neither
      // input name was supplied.
      this.ccb.en("reporttype", XUG.DB(this.P.Bg("reportname")) == false ? this.P.Bg("reportname")
        : this.P.Bg("reporttype"));

      // Each filter below is copied under its own key only when XUG.DB does not flag the request
      // value, so a flagged input adds no entry to ccb.
      if(XUG.DB(a.Bg("Account")) == false) {
        this.ccb.en("Account", a.Bg("Account"));
      }

      if(XUG.DB(a.Bg("AccountType")) == false) {
        this.ccb.en("AccountType", a.Bg("AccountType"));
      }

      if(XUG.DB(a.Bg("AccountingMethod")) == false) {
        this.ccb.en("AccountingMethod", a.Bg("AccountingMethod"));
      }

      if(XUG.DB(a.Bg("AgingMethod")) == false) {
        this.ccb.en("AgingMethod", a.Bg("AgingMethod"));
      }

      if(XUG.DB(a.Bg("AgingPeriod")) == false) {
        this.ccb.en("AgingPeriod", a.Bg("AgingPeriod"));
      }

      if(XUG.DB(a.Bg("APPaid")) == false) {
        this.ccb.en("APPaid", a.Bg("APPaid"));
      }

      if(XUG.DB(a.Bg("ARPaid")) == false) {
        this.ccb.en("ARPaid", a.Bg("ARPaid"));
      }

      if(XUG.DB(a.Bg("Class")) == false) {
        this.ccb.en("Class", a.Bg("Class"));
      }

      if(XUG.DB(a.Bg("Columns")) == false) {
        this.ccb.en("Columns", a.Bg("Columns"));
      }

      if(XUG.DB(a.Bg("Customer")) == false) {
        this.ccb.en("Customer", a.Bg("Customer"));
      }

      if(XUG.DB(a.Bg("DateMacro")) == false) {
        this.ccb.en("DateMacro", a.Bg("DateMacro"));
      }

      if(XUG.DB(a.Bg("Department")) == false) {
        this.ccb.en("Department", a.Bg("Department"));
      }

      if(XUG.DB(a.Bg("DueDateMacro")) == false) {
        this.ccb.en("DueDateMacro", a.Bg("DueDateMacro"));
      }

      if(XUG.DB(a.Bg("Employee")) == false) {
        this.ccb.en("Employee", a.Bg("Employee"));
      }

      // EndDate is not copied here; it is held in dd so that it can be normalised further down.
      if(XUG.DB(a.Bg("EndDate")) == false) {
        dd = a.Bg("EndDate");
      }

      if(XUG.DB(a.Bg("EndDueDate")) == false) {
        de = a.Bg("EndDueDate");
      }

      if(XUG.DB(a.Bg("Item")) == false) {
        this.ccb.en("Item", a.Bg("Item"));
      }

      if(XUG.DB(a.Bg("NumPeriods")) == false) {
        this.ccb.en("NumPeriods", a.Bg("NumPeriods"));
      }

      if(XUG.DB(a.Bg("PastDue")) == false) {
        this.ccb.en("PastDue", a.Bg("PastDue"));
      }

      if(XUG.DB(a.Bg("PaymentMethod")) == false) {
        this.ccb.en("PaymentMethod", a.Bg("PaymentMethod"));
      }

      if(XUG.DB(a.Bg("ReportDate")) == false) {
        this.ccb.en("ReportDate", a.Bg("ReportDate"));
      }

      if(XUG.DB(a.Bg("ShipVia")) == false) {
        this.ccb.en("ShipVia", a.Bg("ShipVia"));
      }

      if(XUG.DB(a.Bg("SortBy")) == false) {
        this.ccb.en("SortBy", a.Bg("SortBy"));
      }

      if(XUG.DB(a.Bg("SortOrder")) == false) {
        this.ccb.en("SortOrder", a.Bg("SortOrder"));
      }

      // The key is spelled SourceAcount here, in SourceAcountType and in ea(), and the lookup
      // matches only that spelling.
      if(XUG.DB(a.Bg("SourceAcount")) == false) {
        this.ccb.en("SourceAcount", a.Bg("SourceAcount"));
      }

      if(XUG.DB(a.Bg("SourceAcountType")) == false) {
        this.ccb.en("SourceAcountType", a.Bg("SourceAcountType"));
      }

      if(XUG.DB(a.Bg("StartDate")) == false) {
        dc = a.Bg("StartDate");
      }

      if(XUG.DB(a.Bg("StartDueDate")) == false) {
        db = a.Bg("StartDueDate");
      }

      if(XUG.DB(a.Bg("SummarizeColumnsBy")) == false) {
        this.ccb.en("SummarizeColumnsBy", a.Bg("SummarizeColumnsBy"));
      }

      if(XUG.DB(a.Bg("Term")) == false) {
        this.ccb.en("Term", a.Bg("Term"));
      }

      if(XUG.DB(a.Bg("Vendor")) == false) {
        this.ccb.en("Vendor", a.Bg("Vendor"));
      }

      // PushType is set after the filters and before the dates, and no request input changes it.
      this.ccb.en("PushType", "rows");
      // Each held date is parsed by XbS.Q and written back through X with the pattern yyyy-MM-dd:
      // a four-digit year and two-digit month and day joined by hyphens, whatever format the
      // caller used.
      if(XUG.DB(dd) == false) {
        this.ccb.en("EndDate", XbS.Q(dd).X("yyyy-MM-dd"));
      }

      if(XUG.DB(de) == false) {
        this.ccb.en("EndDueDate", XbS.Q(de).X("yyyy-MM-dd"));
      }

      if(XUG.DB(dc) == false) {
        this.ccb.en("StartDate", XbS.Q(dc).X("yyyy-MM-dd"));
      }

      if(XUG.DB(db) == false) {
        this.ccb.en("StartDueDate", XbS.Q(db).X("yyyy-MM-dd"));
      }

      // Clearing first keeps rows from an earlier ht call out of the loop below; aF then runs a
      // new XRR with ccb and passes each row to he.
      this.cca.Clear();
      ((XqM)a).aF(new XRR(), this.ccb, this);
      // Rows are read here with D, not K. For each row, Ld gets the pattern qb:ColumnValue*, and
      // each name it returns is written to the output under that full name, prefix included, with
      // its value from LP.
      for (int i = 0; i < this.cca.c(); i++) {
        XCW c = ((XCW)this.cca.D(i));
        String[] tx = c.Ld("qb:ColumnValue*");
        for (int j = 0; j < tx.Length; j++) {
          a.nh(tx[j], c.LP(tx[j]));
        }

        // BL is called once per row after that row's column values are set, even when Ld returned
        // no names.
        this.P.BL();
      }
    }

    /// <summary>
    /// Builds the XML description of this report operation. Its input names are the keys ht reads,
    /// so renaming an input means changing both places.
    /// </summary>
    public String ea() {
      XOW oa = new XOW();
      oa.CB("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      // ht() reads the advertised reportname input, falling back to reporttype when it is empty.
      oa.CB("<input name='reportname'      desc='The name of the report to execute.' />");
      // The inputs from Account to Vendor are listed in the same order as ht checks them, which
      // makes the two lists easy to compare.
      oa.CB("<input name=\"Account\"                    desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.\"/>");
      oa.CB("<input name=\"AccountType\"                desc=\"Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.\"/>");
      oa.CB("<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\"/>");
      oa.CB("<input name=\"AgingMethod\"                desc=\"The date upon which aging is determined.\" values=\"Report_Date,Current\"/>");
      oa.CB("<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\"/>");
      oa.CB("<input name=\"APPaid\"                     desc=\"The status of the balance.\" values=\"Paid,Unpaid,All\" />");
      oa.CB("<input name=\"ARPaid\"                     desc=\"The accounts receivable paid status.\" values=\"All,Paid,Unpaid\"/>");
      oa.CB("<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\"/>");
      oa.CB("<input name=\"Columns\"                    desc=\"Column types to be shown in the report. A comma separated list of one or more of the following: tx_date, txn_type, doc_num, create_date, create_by, last_mod_date, last_mod_by, name, dept_name, class_name, memo, split_acc, pmt_mthd, subt_nat_amount, rbal_nat_amount, tax_code, tax_amount, net_amount.\"/>");
      oa.CB("<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\"/>");
      oa.CB("<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\"/>");
      oa.CB("<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\"/>");
      oa.CB("<input name=\"DueDateMacro\"               desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\"/>");
      oa.CB("<input name=\"Employee\"                   desc=\"Filters report contents to include information for specified employees. This is a comma separated list of one or more Item IDs.\"/>");
      // ht reformats EndDate, EndDueDate, StartDate and StartDueDate to yyyy-MM-dd before sending
      // them.
      oa.CB("<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\"/>");
      oa.CB("<input name=\"EndDueDate\"                 desc=\"The enddate of the report. EndDate must be greater than StartDate.\"/>");
      oa.CB("<input name=\"Item\"                       desc=\"Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.\"/>");
      oa.CB("<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\"/>");
      oa.CB("<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\"/>");
      oa.CB("<input name=\"PaymentMethod\"              desc=\"Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.\"/>");
      oa.CB("<input name=\"ReportDate\"                 desc=\"Start date to use for the report.\"/>");
      oa.CB("<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\"/>");
      oa.CB("<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\"/>");
      oa.CB("<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\"/>");
      oa.CB("<input name=\"SourceAcount\"               desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.\"/>");
      oa.CB("<input name=\"SourceAcountType\"           desc=\"Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.\"/>");
      oa.CB("<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\"/>");
      oa.CB("<input name=\"StartDueDate\"               desc=\"The startdate of the report. StartDate must be less than EndDate.\"/>");
      oa.CB("<input name=\"SummarizeColumnsBy\"         desc=\"The criteria by which to group the report results.\" values=\"Total,Month,Week,Days,Quarter,Year,Customers,Vendors,Classes,Departments,Employees,ProductsAndServices\"/>");
      oa.CB("<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\"/>");
      oa.CB("<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\"/>");
      // The output names are the qb:ColumnValue field names of each returned row.
      oa.CB("<output name='*'              desc='Entities may be returned with many values.' />");
      oa.CB("</rsb:info>");
      String Gj = oa.ToString();
      return Gj;
    }

    /// <summary>
    /// Keeps the row object itself, not a copy, so the loop in ht reads each row just as the
    /// procedure passed it.
    /// </summary>
    public void he(XCW a) {
      this.cca.Add(a);
    }
  }
}
