/*
 * Reports the bulk operations a table supports. A table found in either BulkTables or
 * BulkLimitedTables yields just BULK_INSERT, and any other table yields null. The catalog and
 * schema arguments are not consulted.
 */
namespace ProviderSettings
{
    class PropertyDescriptor : BulkOperationBase
    {
        static readonly string[] BulkTables = { "BankTransactions", "ManualJournals", "Quotes", "PaySlipDeductions", "PaySlipEarnings", "PaySlipLeaveAccrual", "PaySlipReimbursements", "PaySlipSuperAnnuations", "PaySlipTaxes", "PaySlipTimesheetEarnings", "Timesheets","PurchaseOrders" };
        public static readonly string[] BulkLimitedTables = { "Items", "Contacts","Employees","Superfunds" };
        public string[] GetBulkOperations(string catalog, string schema, string table)
        {
            if (NameEncoder.ContainsIgnoreCase(PropertyDescriptor.BulkTables, table) || NameEncoder.ContainsIgnoreCase(PropertyDescriptor.BulkLimitedTables, table))
            {
                string[] operations ={ "BULK_INSERT" }; 
                return operations;
                
            }
            return null;
        }
    }
}
