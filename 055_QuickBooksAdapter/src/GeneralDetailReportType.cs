/*
 * Defines a closed set of report-type values, each a TagElement whose tag name is
 * GeneralDetailReportType and whose body is its API name, so writing one through
 * TagElement.WriteTo hands wX the pieces of
 * <GeneralDetailReportType>GeneralLedger</GeneralDetailReportType>. The constructor is private, so
 * the static fields below are the only instances, and callers can compare results by reference.
 * Parse maps incoming text to one of those instances without regard to case, and raises a
 * bad-request error for null or unknown text. validValues joins every API name in upper case.
 */
using System;

namespace QuickBooksAdapter
{

	/// <summary>
	/// The class is sealed and its constructor is private, so no code outside it can add values. A
	/// new report type needs a field here, a branch in Parse and an entry in validValues; a field
	/// left out of Parse still serializes, but its name is rejected on input.
	/// </summary>
	internal sealed class GeneralDetailReportType : TagElement
	{
        /// <summary>
        /// A C# field name cannot start with a digit, so this instance is called Form1099Detail,
        /// while its API name, which Parse matches and WriteTo emits, is 1099Detail.
        /// </summary>
        public static readonly GeneralDetailReportType Form1099Detail = new GeneralDetailReportType("1099Detail");
        public static readonly GeneralDetailReportType AuditTrail = new GeneralDetailReportType("AuditTrail");
        public static readonly GeneralDetailReportType BalanceSheetDetail = new GeneralDetailReportType("BalanceSheetDetail");
        public static readonly GeneralDetailReportType CheckDetail = new GeneralDetailReportType("CheckDetail");
        public static readonly GeneralDetailReportType CustomerBalanceDetail = new GeneralDetailReportType("CustomerBalanceDetail");
        public static readonly GeneralDetailReportType DepositDetail = new GeneralDetailReportType("DepositDetail");
        public static readonly GeneralDetailReportType EstimatesByJob = new GeneralDetailReportType("EstimatesByJob");
        public static readonly GeneralDetailReportType ExpenseByVendorDetail = new GeneralDetailReportType("ExpenseByVendorDetail");
        public static readonly GeneralDetailReportType GeneralLedger = new GeneralDetailReportType("GeneralLedger");
        public static readonly GeneralDetailReportType IncomeByCustomerDetail = new GeneralDetailReportType("IncomeByCustomerDetail");
        public static readonly GeneralDetailReportType IncomeTaxDetail = new GeneralDetailReportType("IncomeTaxDetail");
        public static readonly GeneralDetailReportType InventoryValuationDetail = new GeneralDetailReportType("InventoryValuationDetail");
        public static readonly GeneralDetailReportType JobProgressInvoicesVsEstimates = new GeneralDetailReportType("JobProgressInvoicesVsEstimates");
        public static readonly GeneralDetailReportType Journal = new GeneralDetailReportType("Journal");
        public static readonly GeneralDetailReportType MissingChecks = new GeneralDetailReportType("MissingChecks");
        public static readonly GeneralDetailReportType OpenInvoices = new GeneralDetailReportType("OpenInvoices");
        public static readonly GeneralDetailReportType OpenPOs = new GeneralDetailReportType("OpenPOs");
        public static readonly GeneralDetailReportType OpenPOsByJob = new GeneralDetailReportType("OpenPOsByJob");
        public static readonly GeneralDetailReportType OpenSalesOrderByCustomer = new GeneralDetailReportType("OpenSalesOrderByCustomer");
        public static readonly GeneralDetailReportType OpenSalesOrderByItem = new GeneralDetailReportType("OpenSalesOrderByItem");
        public static readonly GeneralDetailReportType PendingSales = new GeneralDetailReportType("PendingSales");
        public static readonly GeneralDetailReportType ProfitAndLossDetail = new GeneralDetailReportType("ProfitAndLossDetail");
        public static readonly GeneralDetailReportType PurchaseByItemDetail = new GeneralDetailReportType("PurchaseByItemDetail");
        public static readonly GeneralDetailReportType PurchaseByVendorDetail = new GeneralDetailReportType("PurchaseByVendorDetail");
        public static readonly GeneralDetailReportType SalesByCustomerDetail = new GeneralDetailReportType("SalesByCustomerDetail");
        public static readonly GeneralDetailReportType SalesByItemDetail = new GeneralDetailReportType("SalesByItemDetail");
        public static readonly GeneralDetailReportType SalesByRepDetail = new GeneralDetailReportType("SalesByRepDetail");
        public static readonly GeneralDetailReportType TxnDetailByAccount = new GeneralDetailReportType("TxnDetailByAccount");
        public static readonly GeneralDetailReportType TxnListByCustomer = new GeneralDetailReportType("TxnListByCustomer");
        public static readonly GeneralDetailReportType TxnListByDate = new GeneralDetailReportType("TxnListByDate");
        public static readonly GeneralDetailReportType TxnListByVendor = new GeneralDetailReportType("TxnListByVendor");
        public static readonly GeneralDetailReportType UnpaidBillsDetail = new GeneralDetailReportType("UnpaidBillsDetail");
        public static readonly GeneralDetailReportType UnbilledCostsByJob = new GeneralDetailReportType("UnbilledCostsByJob");
        public static readonly GeneralDetailReportType VendorBalanceDetail = new GeneralDetailReportType("VendorBalanceDetail");
        /// <summary>
        /// Holds the same text that is passed to the base as the element body; the constructor
        /// overwrites the empty initializer for every instance.
        /// </summary>
        private string apiName = "";
        /// <summary>
        /// Every instance shares the tag name GeneralDetailReportType and differs only in name,
        /// which becomes both the element body and apiName.
        /// </summary>
        private GeneralDetailReportType(string name) : base("GeneralDetailReportType", name)
        {
            apiName = name;
        }
        /// <summary>
        /// Returns the name exactly as declared, with its original casing; Parse and validValues
        /// change the case themselves.
        /// </summary>
        public string GetApiName()
        {
            string name = apiName;
            return name;
        }
        /// <summary>
        /// Lowers value once and compares it with each instance's lowered API name in declaration
        /// order, returning the first match, so the result is always one of the static instances
        /// and never a new object. For example "generalLEDGER" lowers to "generalledger" and
        /// returns GeneralLedger, and "1099detail" returns Form1099Detail.
        /// </summary>
        public static GeneralDetailReportType Parse(string value)
        {
            // Null is rejected up front because value.ToLower below would otherwise throw a
            // NullReferenceException instead of this bad-request error.
            if (value == null)
            {
                throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value cannot be null.", new object[]
                {
                    "QBENGeneralDetailReportTypeType"
                });
            }
            // Lowering both sides makes the match case-insensitive, but surrounding whitespace is
            // not trimmed, so " Journal" matches nothing and throws.
            string lowered = value.ToLower();
            // Every branch that does not throw assigns result, so it is never returned unset.
            GeneralDetailReportType result;
            if (Form1099Detail.GetApiName().ToLower().Equals(lowered))
            {
                result = Form1099Detail;
            }
            else if (AuditTrail.GetApiName().ToLower().Equals(lowered))
            {
                result = AuditTrail;
            }
            else if (BalanceSheetDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = BalanceSheetDetail;
            }
            else if (CheckDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = CheckDetail;
            }
            else if (CustomerBalanceDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = CustomerBalanceDetail;
            }
            else if (DepositDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = DepositDetail;
            }
            else if (EstimatesByJob.GetApiName().ToLower().Equals(lowered))
            {
                result = EstimatesByJob;
            }
            else if (ExpenseByVendorDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = ExpenseByVendorDetail;
            }
            else if (GeneralLedger.GetApiName().ToLower().Equals(lowered))
            {
                result = GeneralLedger;
            }
            else if (IncomeByCustomerDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = IncomeByCustomerDetail;
            }
            else if (IncomeTaxDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = IncomeTaxDetail;
            }
            else if (InventoryValuationDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = InventoryValuationDetail;
            }
            else if (JobProgressInvoicesVsEstimates.GetApiName().ToLower().Equals(lowered))
            {
                result = JobProgressInvoicesVsEstimates;
            }
            else if (Journal.GetApiName().ToLower().Equals(lowered))
            {
                result = Journal;
            }
            else if (MissingChecks.GetApiName().ToLower().Equals(lowered))
            {
                result = MissingChecks;
            }
            else if (OpenInvoices.GetApiName().ToLower().Equals(lowered))
            {
                result = OpenInvoices;
            }
            else if (OpenPOs.GetApiName().ToLower().Equals(lowered))
            {
                result = OpenPOs;
            }
            else if (OpenPOsByJob.GetApiName().ToLower().Equals(lowered))
            {
                result = OpenPOsByJob;
            }
            else if (OpenSalesOrderByCustomer.GetApiName().ToLower().Equals(lowered))
            {
                result = OpenSalesOrderByCustomer;
            }
            else if (OpenSalesOrderByItem.GetApiName().ToLower().Equals(lowered))
            {
                result = OpenSalesOrderByItem;
            }
            else if (PendingSales.GetApiName().ToLower().Equals(lowered))
            {
                result = PendingSales;
            }
            else if (ProfitAndLossDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = ProfitAndLossDetail;
            }
            else if (PurchaseByItemDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = PurchaseByItemDetail;
            }
            else if (PurchaseByVendorDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = PurchaseByVendorDetail;
            }
            else if (SalesByCustomerDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = SalesByCustomerDetail;
            }
            else if (SalesByItemDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = SalesByItemDetail;
            }
            else if (SalesByRepDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = SalesByRepDetail;
            }
            else if (TxnDetailByAccount.GetApiName().ToLower().Equals(lowered))
            {
                result = TxnDetailByAccount;
            }
            else if (TxnListByCustomer.GetApiName().ToLower().Equals(lowered))
            {
                result = TxnListByCustomer;
            }
            else if (TxnListByDate.GetApiName().ToLower().Equals(lowered))
            {
                result = TxnListByDate;
            }
            else if (TxnListByVendor.GetApiName().ToLower().Equals(lowered))
            {
                result = TxnListByVendor;
            }
            else if (UnpaidBillsDetail.GetApiName().ToLower().Equals(lowered))
            {
                result = UnpaidBillsDetail;
            }
            else if (UnbilledCostsByJob.GetApiName().ToLower().Equals(lowered))
            {
                result = UnbilledCostsByJob;
            }
            else
            {
                // The last instance is tested inside the else, so a failed match here is the only
                // path to the not-recognized error. That error echoes the caller's original value,
                // not the lowered one.
                if (!VendorBalanceDetail.GetApiName().ToLower().Equals(lowered))
                {
                    // The arguments follow the same pattern as the null case, so both failures
                    // reach callers as the same kind of bad-request error and differ only in
                    // message.
                    throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value [{1}] is not recognized as a valid value.", new object[]
                    {
                        "QBENGeneralDetailReportTypeType",
                        value
                    });
                }
                result = VendorBalanceDetail;
            }
            return result;
        }
        /// <summary>
        /// Static initializers run in textual order, so this field must stay below every instance
        /// field. Moved above them, it would call GetApiName on null fields, and type
        /// initialization would fail. The result lists all 34 names upper-cased and separated by ",
        /// ", starting "1099DETAIL, AUDITTRAIL, BALANCESHEETDETAIL".
        /// </summary>
        private static readonly string validValues = string.Concat(new string[]
        {
            Form1099Detail.GetApiName().ToUpper(),
            ", ",
            AuditTrail.GetApiName().ToUpper(),
            ", ",
            BalanceSheetDetail.GetApiName().ToUpper(),
            ", ",
            CheckDetail.GetApiName().ToUpper(),
            ", ",
            CustomerBalanceDetail.GetApiName().ToUpper(),
            ", ",
            DepositDetail.GetApiName().ToUpper(),
            ", ",
            EstimatesByJob.GetApiName().ToUpper(),
            ", ",
            ExpenseByVendorDetail.GetApiName().ToUpper(),
            ", ",
            GeneralLedger.GetApiName().ToUpper(),
            ", ",
            IncomeByCustomerDetail.GetApiName().ToUpper(),
            ", ",
            IncomeTaxDetail.GetApiName().ToUpper(),
            ", ",
            InventoryValuationDetail.GetApiName().ToUpper(),
            ", ",
            JobProgressInvoicesVsEstimates.GetApiName().ToUpper(),
            ", ",
            Journal.GetApiName().ToUpper(),
            ", ",
            MissingChecks.GetApiName().ToUpper(),
            ", ",
            OpenInvoices.GetApiName().ToUpper(),
            ", ",
            OpenPOs.GetApiName().ToUpper(),
            ", ",
            OpenPOsByJob.GetApiName().ToUpper(),
            ", ",
            OpenSalesOrderByCustomer.GetApiName().ToUpper(),
            ", ",
            OpenSalesOrderByItem.GetApiName().ToUpper(),
            ", ",
            PendingSales.GetApiName().ToUpper(),
            ", ",
            ProfitAndLossDetail.GetApiName().ToUpper(),
            ", ",
            PurchaseByItemDetail.GetApiName().ToUpper(),
            ", ",
            PurchaseByVendorDetail.GetApiName().ToUpper(),
            ", ",
            SalesByCustomerDetail.GetApiName().ToUpper(),
            ", ",
            SalesByItemDetail.GetApiName().ToUpper(),
            ", ",
            SalesByRepDetail.GetApiName().ToUpper(),
            ", ",
            TxnDetailByAccount.GetApiName().ToUpper(),
            ", ",
            TxnListByCustomer.GetApiName().ToUpper(),
            ", ",
            TxnListByDate.GetApiName().ToUpper(),
            ", ",
            TxnListByVendor.GetApiName().ToUpper(),
            ", ",
            UnpaidBillsDetail.GetApiName().ToUpper(),
            ", ",
            UnbilledCostsByJob.GetApiName().ToUpper(),
            ", ",
            VendorBalanceDetail.GetApiName().ToUpper()
        });
    }
}
