/*
 * Builds a report request and forwards the rows it yields. ga copies onto bxy each input from bxx
 * for which oYG.ud returns false, keeping the same name. It passes the four date inputs through
 * oYs with the pattern yyyy-MM-dd, fixes PushType to rows, and hands bxy to mT along with a new
 * oLr and this object. gY adds what it receives to q. ga then walks q, passing every
 * qb:ColumnValue* attribute of each entry to bxx.Lg and calling bxx.ok once per entry. Ym returns
 * the rsb:info text naming the accepted inputs.
 */
using System;

namespace rno150G
{
    class oJb : oJx, nx, ii
    {
        public void ga(oQY bxx)
        {
            bxy = bxx.oo();
            this.bxx = bxx;
            // oJW.d is given bxy before any SetAttr below, so every attribute this method sets is
            // written after that call returns.
            oJW.d(bxx, bxy);

            // The four date inputs are held in these locals rather than written at once, so they
            // can go through oYs after all other inputs are copied.
            String tstart_date = "";
            String tend_date = "";
            String tstart_duedate = "";
            String tend_duedate = "";
            // The attribute is always named reporttype, whichever of the two inputs supplies its
            // value, and it is the first attribute this method sets.
            bxy.SetAttr("reporttype", !oYG.ud(bxx.oD("reportname")) ? bxx.oD("reportname") : bxx.oD("reporttype"));

            // isNotNull is reused for every check below. Each check calls bxx.oD for its key, and
            // when oYG.ud returns false, bxx.oD is called again for the value stored under the
            // same name on bxy.
            bool isNotNull = false;

            // For example, if oYG.ud returns false only for Account and SortBy, this method leaves
            // bxy with reporttype, Account, SortBy and PushType.
            isNotNull = !oYG.ud(bxx.oD("Account"));
            if (isNotNull)
                bxy.SetAttr("Account", bxx.oD("Account"));

            isNotNull = !oYG.ud(bxx.oD("AccountType"));
            if (isNotNull)
                bxy.SetAttr("AccountType", bxx.oD("AccountType"));

            isNotNull = !oYG.ud(bxx.oD("AccountingMethod"));
            if (isNotNull)
                bxy.SetAttr("AccountingMethod", bxx.oD("AccountingMethod"));

            isNotNull = !oYG.ud(bxx.oD("AgingMethod"));
            if (isNotNull)
                bxy.SetAttr("AgingMethod", bxx.oD("AgingMethod"));

            isNotNull = !oYG.ud(bxx.oD("AgingPeriod"));
            if (isNotNull)
                bxy.SetAttr("AgingPeriod", bxx.oD("AgingPeriod"));

            isNotNull = !oYG.ud(bxx.oD("APPaid"));
            if (isNotNull)
                bxy.SetAttr("APPaid", bxx.oD("APPaid"));

            isNotNull = !oYG.ud(bxx.oD("ARPaid"));
            if (isNotNull)
                bxy.SetAttr("ARPaid", bxx.oD("ARPaid"));

            isNotNull = !oYG.ud(bxx.oD("Class"));
            if (isNotNull)
                bxy.SetAttr("Class", bxx.oD("Class"));

            isNotNull = !oYG.ud(bxx.oD("Columns"));
            if (isNotNull)
                bxy.SetAttr("Columns", bxx.oD("Columns"));

            isNotNull = !oYG.ud(bxx.oD("Customer"));
            if (isNotNull)
                bxy.SetAttr("Customer", bxx.oD("Customer"));

            isNotNull = !oYG.ud(bxx.oD("DateMacro"));
            if (isNotNull)
                bxy.SetAttr("DateMacro", bxx.oD("DateMacro"));

            isNotNull = !oYG.ud(bxx.oD("Department"));
            if (isNotNull)
                bxy.SetAttr("Department", bxx.oD("Department"));

            isNotNull = !oYG.ud(bxx.oD("DueDateMacro"));
            if (isNotNull)
                bxy.SetAttr("DueDateMacro", bxx.oD("DueDateMacro"));

            isNotNull = !oYG.ud(bxx.oD("Employee"));
            if (isNotNull)
                bxy.SetAttr("Employee", bxx.oD("Employee"));

            // EndDate is only captured here; it is formatted and written after PushType, so the
            // raw input value is never set on bxy.
            isNotNull = !oYG.ud(bxx.oD("EndDate"));
            if (isNotNull)
                tend_date = bxx.oD("EndDate");

            // Same deferral as EndDate, for the end of the due-date range.
            isNotNull = !oYG.ud(bxx.oD("EndDueDate"));
            if (isNotNull)
                tend_duedate = bxx.oD("EndDueDate");

            isNotNull = !oYG.ud(bxx.oD("Item"));
            if (isNotNull)
                bxy.SetAttr("Item", bxx.oD("Item"));

            isNotNull = !oYG.ud(bxx.oD("NumPeriods"));
            if (isNotNull)
                bxy.SetAttr("NumPeriods", bxx.oD("NumPeriods"));

            isNotNull = !oYG.ud(bxx.oD("PastDue"));
            if (isNotNull)
                bxy.SetAttr("PastDue", bxx.oD("PastDue"));

            isNotNull = !oYG.ud(bxx.oD("PaymentMethod"));
            if (isNotNull)
                bxy.SetAttr("PaymentMethod", bxx.oD("PaymentMethod"));

            isNotNull = !oYG.ud(bxx.oD("ReportDate"));
            if (isNotNull)
                bxy.SetAttr("ReportDate", bxx.oD("ReportDate"));

            isNotNull = !oYG.ud(bxx.oD("ShipVia"));
            if (isNotNull)
                bxy.SetAttr("ShipVia", bxx.oD("ShipVia"));

            isNotNull = !oYG.ud(bxx.oD("SortBy"));
            if (isNotNull)
                bxy.SetAttr("SortBy", bxx.oD("SortBy"));

            isNotNull = !oYG.ud(bxx.oD("SortOrder"));
            if (isNotNull)
                bxy.SetAttr("SortOrder", bxx.oD("SortOrder"));

            // The key is SourceAcount as spelled, both for the input read and for the attribute
            // name on bxy, matching the name Ym declares.
            isNotNull = !oYG.ud(bxx.oD("SourceAcount"));
            if (isNotNull)
                bxy.SetAttr("SourceAcount", bxx.oD("SourceAcount"));

            isNotNull = !oYG.ud(bxx.oD("SourceAcountType"));
            if (isNotNull)
                bxy.SetAttr("SourceAcountType", bxx.oD("SourceAcountType"));

            // StartDate and StartDueDate are deferred like EndDate; the dates are written in the
            // order EndDate, EndDueDate, StartDate, StartDueDate.
            isNotNull = !oYG.ud(bxx.oD("StartDate"));
            if(isNotNull)
                tstart_date = bxx.oD("StartDate");

            isNotNull = !oYG.ud(bxx.oD("StartDueDate"));
            if (isNotNull)
                tstart_duedate = bxx.oD("StartDueDate");

            isNotNull = !oYG.ud(bxx.oD("SummarizeColumnsBy"));
            if (isNotNull)
                bxy.SetAttr("SummarizeColumnsBy", bxx.oD("SummarizeColumnsBy"));

            isNotNull = !oYG.ud(bxx.oD("Term"));
            if (isNotNull)
                bxy.SetAttr("Term", bxx.oD("Term"));

            isNotNull = !oYG.ud(bxx.oD("Vendor"));
            if(isNotNull)
                bxy.SetAttr("Vendor", bxx.oD("Vendor"));

            // PushType is set unconditionally and no input of that name is copied above, so it is
            // always rows when mT is called.
            bxy.SetAttr("PushType", "rows");

            // Each deferred date is given to oYs.S, and H is called on the result with the pattern
            // yyyy-MM-dd; when oYG.ud returns true for the local, the attribute is not set at all.
            isNotNull = !oYG.ud(tend_date);
            if (isNotNull)
                bxy.SetAttr("EndDate", oYs.S(tend_date).H("yyyy-MM-dd"));

            isNotNull = !oYG.ud(tend_duedate);
            if (isNotNull)
                bxy.SetAttr("EndDueDate", oYs.S(tend_duedate).H("yyyy-MM-dd"));

            isNotNull = !oYG.ud(tstart_date);
            if (isNotNull)
                bxy.SetAttr("StartDate", oYs.S(tstart_date).H("yyyy-MM-dd"));

            isNotNull = !oYG.ud(tstart_duedate);
            if (isNotNull)
                bxy.SetAttr("StartDueDate", oYs.S(tstart_duedate).H("yyyy-MM-dd"));

            // q.Clear() is called before mT; the loop below then reads q, to which gY adds each
            // oKG it is given.
            q.Clear();
            
            ((oQC)bxx).mT(new oLr(), bxy, this);

            // process known colum names.

            for (int i = 0; i < q.A(); i++)
            {
                // Entries come back from q.i and are cast to oKG, the type gY stores; the loop
                // bound is re-read from q.A() on each pass.
                oKG entity = (oKG)q.i(i);
                // Only attribute names matching the qb:ColumnValue* pattern are forwarded; any
                // other attributes of the entity are not passed to bxx.
                string[] colnames = entity.ListAttrs(@"qb:ColumnValue*");

                // Each matching name is passed to bxx.Lg unchanged, prefix included, with its
                // value from GetAttr; an entity with three matching attributes gives three Lg
                // calls.
                for (int z = 0; z < colnames.Length; z++)
                    bxx.Lg(colnames[z], entity.GetAttr(colnames[z]));

                // bxx.ok is called once per entity, after all its Lg calls, and also for an entity
                // with no matching attributes.
                bxx.ok();
            }
        }

        /// <summary>
        /// Describes the inputs and outputs of this action. The reportname input listed here is
        /// read by ga, which falls back to a reporttype input when reportname is empty.
        /// </summary>
        public string Ym()
        {
            // The strings passed to kh form one rsb:info element; the input names are the keys ga
            // looks up, and the single output '*' fits ga forwarding any number of qb:ColumnValue*
            // attributes per row.
            ohP buf = new ohP();

            buf.kh(@"<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            buf.kh(@"<input name='reportname'      desc='The name of the report to execute.' />");
            buf.kh(@"<input name=""Account""                    desc=""Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.""/>");
            buf.kh(@"<input name=""AccountType""                desc=""Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.""/>");
            buf.kh(@"<input name=""AccountingMethod""           desc=""The accounting method used in the report."" values=""Cash,Accrual""/>");
            buf.kh(@"<input name=""AgingMethod""                desc=""The date upon which aging is determined."" values=""Report_Date,Current""/>");
            buf.kh(@"<input name=""AgingPeriod""                desc=""The number of days in the aging period.""/>");
            buf.kh(@"<input name=""APPaid""                     desc=""The status of the balance."" values=""Paid,Unpaid,All"" />");
            buf.kh(@"<input name=""ARPaid""                     desc=""The accounts receivable paid status."" values=""All,Paid,Unpaid""/>");
            buf.kh(@"<input name=""Class""                      desc=""Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.""/>");
            buf.kh(@"<input name=""Columns""                    desc=""Column types to be shown in the report. A comma separated list of one or more of the following: tx_date, txn_type, doc_num, create_date, create_by, last_mod_date, last_mod_by, name, dept_name, class_name, memo, split_acc, pmt_mthd, subt_nat_amount, rbal_nat_amount, tax_code, tax_amount, net_amount.""/>");
            buf.kh(@"<input name=""Customer""                   desc=""Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.""/>");
            buf.kh(@"<input name=""DateMacro""                  desc=""A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.""  values=""Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year""/>");
            buf.kh(@"<input name=""Department""                 desc=""Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.""/>");
            buf.kh(@"<input name=""DueDateMacro""               desc=""A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.""  values=""Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year""/>");
            buf.kh(@"<input name=""Employee""                   desc=""Filters report contents to include information for specified employees. This is a comma separated list of one or more Item IDs.""/>");
            buf.kh(@"<input name=""EndDate""                    desc=""The enddate of the report. EndDate must be greater than StartDate.""/>");
            buf.kh(@"<input name=""EndDueDate""                 desc=""The enddate of the report. EndDate must be greater than StartDate.""/>");
            buf.kh(@"<input name=""Item""                       desc=""Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.""/>");
            buf.kh(@"<input name=""NumPeriods""                 desc=""The number of periods to be shown in the report.""/>");
            buf.kh(@"<input name=""PastDue""                    desc=""Filters report contents based on minimum days past due.""/>");
            buf.kh(@"<input name=""PaymentMethod""              desc=""Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.""/>");
            buf.kh(@"<input name=""ReportDate""                 desc=""Start date to use for the report.""/>");
            buf.kh(@"<input name=""ShipVia""                    desc=""Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.""/>");
            buf.kh(@"<input name=""SortBy""                     desc=""The column type used in sorting report rows. Specify one of the Columns from the Columns input.""/>");
            buf.kh(@"<input name=""SortOrder""                  desc=""The sort ordering."" values=""ascend,descend""/>");
            buf.kh(@"<input name=""SourceAcount""               desc=""Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.""/>");
            buf.kh(@"<input name=""SourceAcountType""           desc=""Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.""/>");
            buf.kh(@"<input name=""StartDate""                  desc=""The startdate of the report. StartDate must be less than EndDate.""/>");
            buf.kh(@"<input name=""StartDueDate""               desc=""The startdate of the report. StartDate must be less than EndDate.""/>");
            buf.kh(@"<input name=""SummarizeColumnsBy""         desc=""The criteria by which to group the report results."" values=""Total,Month,Week,Days,Quarter,Year,Customers,Vendors,Classes,Departments,Employees,ProductsAndServices""/>");
            buf.kh(@"<input name=""Term""                       desc=""Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.""/>");
            buf.kh(@"<input name=""Vendor""                     desc=""Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.""/>");
            buf.kh(@"<output name='*'              desc='Entities may be returned with many values.' />");
            buf.kh(@"</rsb:info>");

            string ret_str = buf.ToString();
            return ret_str;
        }

        public void gY(oKG oKG)
        {
            // gY stores the entity itself; ga later reads it back from q as oKG.
            q.Add(oKG);
        }
    }
}
