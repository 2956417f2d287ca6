/*
 * Keeps lists of table and view entries and name maps for each group in two static lookup tables,
 * both keyed by an upper-cased group name. It hands out small instances that point at one group's
 * data. ForTenant, and ForXero through it, upper-case the requested name and make a fresh
 * instance; when configByGroup holds that key, the instance gets references to that group's name
 * map and entry list. The instance methods read only those two fields. RegisterAll fills rowsByKey
 * with one list per group, built by helpers that append fixed string arrays: a kind, TABLE or
 * VIEW, followed by key and value pairs such as desc, title and slice settings.
 */
using System; using System.Data; using System.Data.SqlTypes; using System.Collections; using System.Collections.Generic; using System.Data.Common; using System.Data.Odbc;

namespace ProviderSettings { 
/// <summary>
/// An in-memory collection of namespaces from Xero.
/// </summary>
internal partial class OrganisationSchema
{

//
// private collections
//

private static LookupTable<string, LookupTable<string, string>> configByGroup;
/// <summary>
/// Entry lists per group, keyed by upper-case strings like configByGroup. RegisterAll writes XERO,
/// ACCOUNTING, ASSETS, FILES, PAYROLLAUS and PROJECTS. ForTenant reads a list from here only after
/// finding the same key in configByGroup, so the two tables must agree on keys for an instance to
/// get both fields.
/// </summary>
private static LookupTable<string, System.Collections.Generic.List<string[]>> rowsByKey;

//
// instance variables. 
//
LookupTable<string, string> labelMap;
/// <summary>
/// Both instance fields are set only by ForTenant, and only when the upper-cased name is a key of
/// configByGroup. For any other name, labelMap and entryList stay null, so GetTables then returns
/// null.
/// </summary>
System.Collections.Generic.List<string[]> entryList;

//
// instance methods.
//

/// <summary>
/// Return the full name for the given namespace argument.
/// </summary>
/// <param name="s">The shortname of the namespace.</param>
/// <returns>The full name for the namespace, or a null value if the namespace does not exist.</returns>
public string ResolveName(string s) {
	// x doubles as the "not found" result. Null and empty input return it at once without touching
	// labelMap. Otherwise the key is upper-cased before the lookup, so "assets" and "Assets" both
	// search for "ASSETS".
	string x = null;
	if (string.IsNullOrEmpty(s))
		return x;
	String sh = s.ToUpper();
	// The ContainsKey check comes first, so a missing name leaves x null instead of reaching L.
	// HasName depends on that null to report false.
	if (labelMap.ContainsKey(sh))
		x = labelMap.L(sh);
	return x;
}

/// <summary>
/// Gets the list of table and view entries for this namespace.
/// </summary>
/// <returns>The entries of the namespace.</returns>
public System.Collections.Generic.List<string[]> GetTables() {
	// Returns the field as it is, with no copy made here. Callers get the same list object that
	// ForTenant took from rowsByKey for this group, or null when the group was not registered.
	return entryList;
}

/// <summary>
/// Returns if a namespace exists within the Xero.
/// </summary>
/// <param name="s">The shortname of the namespace.</param>
/// <returns>True if the namespace exists within the data source.</returns>
public bool HasName(string s) {
	// Existence is defined only through ResolveName, so null or empty names give false, and case
	// is ignored the same way there.
	return (ResolveName(s) != null);
}

/// <summary>
/// Returns the full list of namespaces in this data source.
/// </summary>
/// <returns>The full list of namespaces in this data source.</returns>
public String[] GetNames() {
	// The array is sized from labelMap.s() and then filled from index 0 upward, one slot per step
	// of the cursor from m(). z counts the filled slots, and each value from lZ() is cast to
	// String before it is stored.
	RowCursor k = labelMap.m();
	String[] x = new String[labelMap.s()];
	int z = 0;
	while (k.iy()) {
		x[z++] = (String)k.lZ();
	}
	return x;
}

//
// factory methods.
//

/// <summary>
/// Returns the instance of the OrganisationSchema associated with this data source by default.
/// </summary>
/// <returns>The instance of the sliced namespace.</returns>
public static OrganisationSchema ForXero() {
	// ForTenant upper-cases the literal to XERO. That is the key RegisterAll stores with the list
	// handed to ReserveTables, which adds nothing.
	return ForTenant("Xero");
}

/// <summary>
/// Returns if the given namespace is registered.
/// </summary>
/// <param name="s">The shortname of the namespace to be checked.</param>
/// <returns>True if the namespace is registered.</returns>
public static bool IsRegistered(string s) {
	// Looks only at configByGroup, not rowsByKey, so this returns true exactly when ForTenant
	// would attach data for the same name. s is upper-cased with no null check, so a null argument
	// throws NullReferenceException here, unlike ResolveName.
	String sh = s.ToUpper();
	return configByGroup.ContainsKey(sh);
}

/// <summary>
/// Returns an instance of the OrganisationSchema associated with the provided namespace.
/// </summary>
/// <param name="s">The shortname of the namespace to be used.</param>
/// <returns>An instance of the sliced namespace.</returns>
public static OrganisationSchema ForTenant(string s) {
	// Every call builds a new instance, even for an unknown name. What instances of one group
	// share are the two objects taken from the static tables. Example: ForTenant("files") looks up
	// FILES, and when configByGroup has that key it receives the list that AddFileTables filled.
	String sh = s.ToUpper();
	OrganisationSchema x = new OrganisationSchema();
	if (configByGroup.ContainsKey(sh)) {
		x.labelMap = configByGroup.L(sh);
		// The entry list is read under the same key, guarded only by the configByGroup check
		// above.
		x.entryList = rowsByKey.L(sh);
	}
	return x;
}

/// <summary>
/// Fills the in-memory table lists for each namespace.
/// </summary>
private static void RegisterAll() {
// c1 is given a new ItemList before each group, so every key gets its own list object.
// ItemList<string[]> must be assignable to List<string[]> for these assignments to compile.
System.Collections.Generic.List<string[]> c1 = new ItemList<string[]>();
// The XERO list is stored before its helper runs, while the other groups are filled first and
// stored after. The XERO key is upper-cased at run time, and the other keys are written already
// upper-cased, so all of them match the ToUpper calls in ForTenant and IsRegistered.
rowsByKey.s("Xero".ToUpper(), c1); ReserveTables(c1);
c1 = new ItemList<string[]>(); AddCoreTables(c1); rowsByKey.s("ACCOUNTING", c1); 
c1 = new ItemList<string[]>(); AddAssetTables(c1); rowsByKey.s("ASSETS", c1); 
c1 = new ItemList<string[]>(); AddFileTables(c1); rowsByKey.s("FILES", c1); 
c1 = new ItemList<string[]>(); AddPayrollTables(c1); rowsByKey.s("PAYROLLAUS", c1); 
c1 = new ItemList<string[]>(); AddProjectTables(c1); rowsByKey.s("PROJECTS", c1); 
}

/// <summary>
/// Has an empty body, so the XERO group's list gets no rows.
/// </summary>
private static void ReserveTables(System.Collections.Generic.List<string[]> l) {}
/// <summary>
/// Each row is an odd-length array: element 0 is TABLE or VIEW, and the rest are key and value
/// pairs. For example, the Accounts row has 7 elements: the kind plus the desc, title and
/// other:sliceColumn pairs. Rows with no slice keys, such as BalanceSheet, ProfitAndLoss and
/// TrialBalance, carry only desc and title.
/// </summary>
private static void AddCoreTables(System.Collections.Generic.List<string[]> l) {

// In this method, every row with other:alwaysSlice or other:autoSlice also has an
// other:sliceTemplate: a SELECT whose source table is aliased [@slicetemplate] and whose single
// column supplies the slice values.
l.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete accounts for a Xero organisation.", "title", "Accounts", "other:sliceColumn", "AccountId"  });
// An alwaysSlice row reads its values from another table; here ContactId comes from Contacts. The
// same Contacts template serves AgedReceivablesByContact, ContactCISSettings and HistoryContacts.
l.Add(new string[] { "VIEW", "desc", "Query Aged Payables for a Contact.", "title", "AgedPayablesByContact", "other:alwaysSlice", "true", "other:sliceColumn", "ContactId", "other:sliceTemplate", "SELECT ContactId FROM Contacts AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Aged Receivables for a Contact.", "title", "AgedReceivablesByContact", "other:alwaysSlice", "true", "other:sliceColumn", "ContactId", "other:sliceTemplate", "SELECT ContactId FROM Contacts AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query a monthly Balance Sheet.", "title", "BalanceSheet"  });
// The selected column need not share the sliceColumn name. Here the template selects AccountId
// from Accounts, filtered to Type = 'BANK', while the slice column is BankAccountId.
l.Add(new string[] { "VIEW", "desc", "Query the transactions listed on the account.", "title", "BankStatement", "other:alwaysSlice", "true", "other:sliceColumn", "BankAccountId", "other:sliceTemplate", "SELECT AccountId FROM Accounts AS [@slicetemplate] WHERE Type = 'BANK'"  });
l.Add(new string[] { "VIEW", "desc", "Query the balances and cash movements for each bank account.", "title", "BankSummary"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update bank transactions for a Xero organisation.", "title", "BankTransactions", "other:sliceColumn", "BankTransactionId"  });
// An autoSlice row selects from its own table, here BankTransfers from BankTransfers. This row's
// desc is an empty string, as is the one for TaxRates.
l.Add(new string[] { "TABLE", "desc", "", "title", "BankTransfers", "other:autoSlice", "true", "other:sliceColumn", "BankTransferId", "other:sliceTemplate", "SELECT BankTransferId FROM BankTransfers AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query and insert BatchPayments for a Xero organisation.", "title", "BatchPayments", "other:sliceColumn", "BatchPaymentId"  });
l.Add(new string[] { "VIEW", "desc", "Query the Branding Themes defined for the Xero organisation.", "title", "BrandingThemes", "other:sliceColumn", "BrandingThemeId"  });
l.Add(new string[] { "VIEW", "desc", "Query Budget line items for a Xero organisation", "title", "BudgetLines", "other:alwaysSlice", "true", "other:sliceColumn", "BudgetId", "other:sliceTemplate", "SELECT BudgetId FROM Budgets AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Budgets for a Xero organisation", "title", "Budgets", "other:sliceColumn", "BudgetId"  });
l.Add(new string[] { "VIEW", "desc", "Query a monthly Budget Summary.", "title", "BudgetSummary"  });
l.Add(new string[] { "VIEW", "desc", "Query CIS settings for contacts in a Xero organisation.", "title", "ContactCISSettings", "other:alwaysSlice", "true", "other:sliceColumn", "ContactId", "other:sliceTemplate", "SELECT ContactId FROM Contacts AS [@slicetemplate]"  });
// ContactGroups is an autoSlice row reading its own ContactGroupId. ExpenseClaims, Payments and
// Receipts below follow the same pattern.
l.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete contact groups for a Xero organisation.", "title", "ContactGroups", "other:autoSlice", "true", "other:sliceColumn", "ContactGroupId", "other:sliceTemplate", "SELECT ContactGroupId FROM ContactGroups AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update contacts for a Xero organisation.", "title", "Contacts", "other:sliceColumn", "ContactId"  });
l.Add(new string[] { "VIEW", "desc", "Query credit note allocations for a Xero organisation.", "title", "CreditNoteAllocations", "other:sliceColumn", "CreditNoteId"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update credit notes for a Xero organisation.", "title", "CreditNotes", "other:sliceColumn", "CreditNoteId"  });
l.Add(new string[] { "VIEW", "desc", "Query the Currencies for a Xero organisation.", "title", "Currencies", "other:sliceColumn", "Code"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update employees for a Xero organisation.", "title", "Employees", "other:sliceColumn", "EmployeeId"  });
l.Add(new string[] { "VIEW", "desc", "Query a summary of changes between a month and the previous month", "title", "ExecutiveSummary"  });
l.Add(new string[] { "VIEW", "desc", "Query payments for a Xero organisation.", "title", "ExpenseClaimPayments", "other:alwaysSlice", "true", "other:sliceColumn", "ExpenseClaimId", "other:sliceTemplate", "SELECT ExpenseClaimId FROM ExpenseClaims AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query claimed receipts for a Xero organisation.", "title", "ExpenseClaimReceipts", "other:alwaysSlice", "true", "other:sliceColumn", "ExpenseClaimId", "other:sliceTemplate", "SELECT ExpenseClaimId FROM ExpenseClaims AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update expense claims for a Xero organisation.", "title", "ExpenseClaims", "other:autoSlice", "true", "other:sliceColumn", "ExpenseClaimId", "other:sliceTemplate", "SELECT ExpenseClaimId FROM ExpenseClaims AS [@slicetemplate]"  });
// Each History row is alwaysSlice, with a template that reads the id column of its parent table,
// for example BankTransactionId from BankTransactions. The kind differs from row to row: some are
// TABLE and some are VIEW.
l.Add(new string[] { "TABLE", "desc", "Query and insert BankTransaction history and notes for a Xero organization.", "title", "HistoryBankTransactions", "other:alwaysSlice", "true", "other:sliceColumn", "BankTransactionId", "other:sliceTemplate", "SELECT BankTransactionId FROM BankTransactions AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query BankTransfer history and notes for a Xero organization.", "title", "HistoryBankTransfers", "other:alwaysSlice", "true", "other:sliceColumn", "BankTransferId", "other:sliceTemplate", "SELECT BankTransferId FROM BankTransfers AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query and insert BatchPayment history and notes for a Xero organization.", "title", "HistoryBatchPayments", "other:alwaysSlice", "true", "other:sliceColumn", "BatchPaymentId", "other:sliceTemplate", "SELECT BatchPaymentId FROM BatchPayments AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query and insert Contact history and notes for a Xero organization.", "title", "HistoryContacts", "other:alwaysSlice", "true", "other:sliceColumn", "ContactId", "other:sliceTemplate", "SELECT ContactId FROM Contacts AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query and insert CreditNote history and notes for a Xero organization.", "title", "HistoryCreditNotes", "other:alwaysSlice", "true", "other:sliceColumn", "CreditNoteId", "other:sliceTemplate", "SELECT CreditNoteId FROM CreditNotes AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query ExpenseClaim history and notes for a Xero organization.", "title", "HistoryExpenseClaims", "other:alwaysSlice", "true", "other:sliceColumn", "ExpenseClaimId", "other:sliceTemplate", "SELECT ExpenseClaimId FROM ExpenseClaims AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query and insert Invoice history and notes for a Xero organization.", "title", "HistoryInvoices", "other:alwaysSlice", "true", "other:sliceColumn", "InvoiceId", "other:sliceTemplate", "SELECT InvoiceId FROM Invoices AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Item history and notes for a Xero organization.", "title", "HistoryItems", "other:alwaysSlice", "true", "other:sliceColumn", "ItemId", "other:sliceTemplate", "SELECT ItemId FROM Items AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Overpayment history and notes for a Xero organization.", "title", "HistoryOverpayments", "other:alwaysSlice", "true", "other:sliceColumn", "OverpaymentId", "other:sliceTemplate", "SELECT OverpaymentId FROM Overpayments AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Payment history and notes for a Xero organization.", "title", "HistoryPayments", "other:alwaysSlice", "true", "other:sliceColumn", "PaymentId", "other:sliceTemplate", "SELECT PaymentId FROM Payments AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Prepayment history and notes for a Xero organization.", "title", "HistoryPrepayments", "other:alwaysSlice", "true", "other:sliceColumn", "PrepaymentId", "other:sliceTemplate", "SELECT PrepaymentId FROM Prepayments AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query and insert PurchaseOrder history and notes for a Xero organization.", "title", "HistoryPurchaseOrders", "other:alwaysSlice", "true", "other:sliceColumn", "PurchaseOrderId", "other:sliceTemplate", "SELECT PurchaseOrderId FROM PurchaseOrders AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Receipt history and notes for a Xero organization.", "title", "HistoryReceipts", "other:alwaysSlice", "true", "other:sliceColumn", "ReceiptId", "other:sliceTemplate", "SELECT ReceiptId FROM Receipts AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query RepeatingInvoice history and notes for a Xero organization.", "title", "HistoryRepeatingInvoices", "other:alwaysSlice", "true", "other:sliceColumn", "RepeatingInvoiceId", "other:sliceTemplate", "SELECT RepeatingInvoiceId FROM RepeatingInvoices AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update Invoices for a Xero organisation.", "title", "Invoices", "other:sliceColumn", "InvoiceId"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete items for a Xero organisation.", "title", "Items", "other:sliceColumn", "ItemId"  });
l.Add(new string[] { "VIEW", "desc", "Query the line items in journals for a Xero organisation.", "title", "Journals", "other:sliceColumn", "JournalId"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete LinkedTransactions for a Xero organisation.", "title", "LinkedTransactions", "other:sliceColumn", "LinkedTransactionId"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update manual journals for a Xero organisation.", "title", "ManualJournals", "other:sliceColumn", "ManualJournalId"  });
// Organisation and OrganisationActions share the same desc text and differ only by title.
l.Add(new string[] { "VIEW", "desc", "Query organisation data for a Xero organisation.", "title", "Organisation"  });
l.Add(new string[] { "VIEW", "desc", "Query organisation data for a Xero organisation.", "title", "OrganisationActions"  });
l.Add(new string[] { "VIEW", "desc", "Query overpayment allocations for a Xero organisation.", "title", "OverpaymentAllocations", "other:sliceColumn", "OverpaymentId"  });
l.Add(new string[] { "VIEW", "desc", "Query Overpayments for a Xero organisation.", "title", "Overpayments", "other:sliceColumn", "OverpaymentId"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and delete payments for a Xero organisation.", "title", "Payments", "other:autoSlice", "true", "other:sliceColumn", "PaymentId", "other:sliceTemplate", "SELECT PaymentId FROM Payments AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query prepayment allocations for a Xero organisation.", "title", "PrepaymentAllocations", "other:sliceColumn", "PrepaymentId"  });
l.Add(new string[] { "VIEW", "desc", "Query Prepayments for a Xero organisation.", "title", "Prepayments", "other:sliceColumn", "PrepaymentId"  });
l.Add(new string[] { "VIEW", "desc", "Query a Profit and Loss report over a date range.", "title", "ProfitAndLoss"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update purchase orders for a Xero organisation.", "title", "PurchaseOrders", "other:sliceColumn", "PurchaseOrderId"  });
// The slice column is written QuoteID, while every other slice column in these lists ends in "Id".
// It is kept here as given.
l.Add(new string[] { "TABLE", "desc", "Query quotes for a Xero organization", "title", "Quotes", "other:sliceColumn", "QuoteID"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update receipts for a Xero organisation.", "title", "Receipts", "other:autoSlice", "true", "other:sliceColumn", "ReceiptId", "other:sliceTemplate", "SELECT ReceiptId FROM Receipts AS [@slicetemplate]"  });
l.Add(new string[] { "VIEW", "desc", "Query Repeating Invoice templates.", "title", "RepeatingInvoices", "other:sliceColumn", "RepeatingInvoiceId"  });
l.Add(new string[] { "TABLE", "desc", "", "title", "TaxRates", "other:sliceColumn", "TaxType"  });
l.Add(new string[] { "VIEW", "desc", "Query the list of organizations connected to your Xero account.", "title", "Tenants"  });
l.Add(new string[] { "VIEW", "desc", "Query Tracking Categories for a Xero organisation.", "title", "TrackingCategories", "other:sliceColumn", "TrackingCategoryId"  });
l.Add(new string[] { "VIEW", "desc", "Query a monthly Trial Balance.", "title", "TrialBalance"  });
l.Add(new string[] { "VIEW", "desc", "Query users for a Xero organisation.", "title", "Users", "other:sliceColumn", "UserId"  });
}
/// <summary>
/// Builds the ASSETS group: four rows. Only Assets carries slice keys, and it uses autoSlice over
/// its own AssetId column.
/// </summary>
private static void AddAssetTables(System.Collections.Generic.List<string[]> l) {
l.Add(new string[] { "TABLE", "desc", "Query, insert and update assets for a Xero organization.", "title", "Assets", "other:autoSlice", "true", "other:sliceColumn", "AssetId", "other:sliceTemplate", "SELECT AssetId FROM Assets AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert and update asset types for a Xero organization.", "title", "AssetTypes"  });
l.Add(new string[] { "VIEW", "desc", "Query asset settings for a Xero organization.", "title", "Settings"  });
// This Tenants row repeats, word for word, the one in AddCoreTables and AddFileTables, so each
// group lists Tenants in its own list.
l.Add(new string[] { "VIEW", "desc", "Query the list of organizations connected to your Xero account.", "title", "Tenants"  });
}
/// <summary>
/// Builds the FILES group: four rows. Associations is always sliced by FileId values read from
/// Files, while Files and Folders carry only desc and title.
/// </summary>
private static void AddFileTables(System.Collections.Generic.List<string[]> l) {
l.Add(new string[] { "TABLE", "desc", "Query, insert and delete Associations for a Xero organization.", "title", "Associations", "other:alwaysSlice", "true", "other:sliceColumn", "FileId", "other:sliceTemplate", "SELECT FileId FROM Files AS [@slicetemplate]"  });
l.Add(new string[] { "TABLE", "desc", "Query, update and delete Files for a Xero organization.", "title", "Files"  });
l.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete Folders for a Xero organization.", "title", "Folders"  });
l.Add(new string[] { "VIEW", "desc", "Query the list of organizations connected to your Xero account.", "title", "Tenants"  });
}
}
}
