/*
 * Static tables for the connector: a numeric version, SOAP fault paths with the fault texts they
 * sit beside, parallel arrays describing transaction and item record types, and connection
 * property names. Y, S, u and v each hold 54 entries and line up by position, so index 3 gives
 * "BillCCard", "_billCreditCard", "Purchase" and "Purchase". C, X, q, m and f each hold 24 entries
 * and line up the same way for item types. Inserting, removing or reordering an entry in one array
 * of a group means doing the same in all the others, or every later index pairs with the wrong
 * type.
 */
using EvdeFen.EvdeFenException.dc.A;
using dno4A8;
using System;
using dno220A;
using EvdeFen.EvdeFenException.dc;
using EvdeFen.EvdeFenF.dc;
using EvdeFen.EvdeFenSystem;


namespace dno220A {
 internal class Biy {
   /// <summary>
   /// Same number as the "2021_2" default of j in BiK, written with a dot instead of an underscore.
   /// </summary>
   public static double R = 2021.2;

   public static string[] dlj = new string[] {
    "Timeout."
   };

   /// <summary>
   /// Path to the SOAP faultstring element of a response envelope.
   /// </summary>
   public static string[] j = new string[] {
    "/Envelope/Body/Fault/faultstring"
   };

   /// <summary>
   /// The "[1]" step selects a child of detail by position rather than by element name.
   /// </summary>
   public static string[] I = new string[] {
    "/Envelope/Body/Fault/detail/[1]/code"
   };

   /// <summary>
   /// Two entries; the second points at the code element of exceededConcurrentRequestLimitFault.
   /// </summary>
   public static string[] P = new string[] {
    "/Envelope/Body/Fault/faultstring",
    "/Envelope/Body/Fault/detail/exceededConcurrentRequestLimitFault/code"
   };

   /// <summary>
   /// Two texts, the second being WS_REQUEST_BLOCKED, the same code BoZ tolerates during login.
   /// </summary>
   public static string[] W = new string[] {
    "Your search has timed out.",
    "WS_REQUEST_BLOCKED"
   };

   /// <summary>
   /// The same faultstring path appears twice, so each of the two texts in H has a path at the same
   /// index.
   /// </summary>
   public static string[] g = new string[] {
    "/Envelope/Body/Fault/faultstring",
    "/Envelope/Body/Fault/faultstring"
   };

   public static string[] H = new string[] {
    "Your search has timed out.",
    "java.lang.IllegalStateException"
   };

   public static string[] Y = {"AssemblyBuild",
"AssemblyUnbuild",
"Bill",
"BillCCard",
"BillPayment",
"BinWorksheet",
"BinTransfer",
"CashRefund",
"CashSale",
"CCardRefund",
"Check",
"Commission",
"CreditCard",
"CreditMemo",
"CurrencyRevaluation",
"CustomerDeposit",
"CustomerRefund",
"CustomerPayment",
"CustomTransaction",
"Deposit",
"DepositApplication",
"Estimate",
"ExpenseReport",
"InterCompanyJournalEntry",
"InterCompanyTransferOrder",
"InventoryAdjustment",
"InventoryCostRevaluation",
"InventoryCount",
"InventoryDistribution",
"InventoryTransfer",
"InventoryWorksheet",
"Invoice",
"ItemFulfillment",
"ItemReceipt",
"JournalEntry",
"Opportunity",
"PaycheckJournal",
"Payment",
"PurchaseOrder",
"Quote",
"ReturnAuthorization",
"SalesOrder",
"SalesTaxPayment",
"StatementCharge",
"Transfer",
"TransferOrder",
"VendorBill",
"VendorCredit",
"VendorPayment",
"VendorReturnAuthorization",
"WorkOrder",
"WorkOrderIssue",
"WorkOrderCompletion",
"WorkOrderClose" };

   /// <summary>
   /// S[n] is the lower-camel, underscore-prefixed form for Y[n]; names need not match word for
   /// word, as "CreditCard" pairs with "_credit" and "JournalEntry" with "_journal".
   /// </summary>
   public static string[] S = {"_assemblyBuild",
"_assemblyUnbuild",
"_bill",
"_billCreditCard",
"_billPayment",
"_binWorksheet",
"_binTransfer",
"_cashRefund",
"_cashSale",
"_creditCardRefund",
"_check",
"_commission",
"_credit",
"_creditMemo",
"_currencyRevaluation",
"_customerDeposit",
"_customerRefund",
"_customerPayment",
"_custom",
"_deposit",
"_depositApplication",
"_estimate",
"_expenseReport",
"_interCompanyJournalEntry",
"_interCompanyTransferOrder",
"_inventoryAdjustment",
"_inventoryCostRevaluation",
"_inventoryCount",
"_inventoryDistribution",
"_inventoryTransfer",
"_inventoryWorksheet",
"_invoice",
"_itemFulfillment",
"_itemReceipt",
"_journal",
"_opportunity",
"_paycheckJournal",
"_payment",
"_purchaseOrder",
"_quote",
"_returnAuthorization",
"_salesOrder",
"_salesTaxPayment",
"_statementCharge",
"_transfer",
"_transferOrder",
"_vendorBill",
"_vendorCredit",
"_vendorPayment",
"_vendorReturnAuthorization",
"_workOrder",
"_workOrderIssue",
"_workOrderCompletion",
"_workOrderClose" };

   /// <summary>
   /// Groups each transaction of Y into a broader category; several types share one, for example
   /// Bill, BillCCard and Check all map to "Purchase".
   /// </summary>
   public static string[] u = {"AssemblyBuild",
"AssemblyBuild",
"Purchase",
"Purchase",
"VendorPayment",
"CashSale",
"CashSale",
"Sale",
"Sale",
"Purchase",
"Purchase",
"Sale",
"Purchase",
"Sale",
"Journal",
"CustomerPayment",
"CustomerPayment",
"CustomerPayment",
"CustomTransaction",
"Deposit",
"CashSale",
"Sale",
"ExpenseReport",
"Journal",
"TransferOrder",
"InventoryAdjustment",
"InventoryAdjustment",
"InventoryAdjustment",
"TransferOrder",
"TransferOrder",
"InventoryAdjustment",
"Sale",
"ItemFulfillment",
"ItemReceipt",
"Journal",
"Opportunity",
"Journal",
"VendorPayment",
"Purchase",
"Sale",
"Sale",
"Sale",
"VendorPayment",
"VendorPayment",
"TransferOrder",
"TransferOrder",
"Purchase",
"Purchase",
"VendorPayment",
"Purchase",
"AssemblyBuild",
"AssemblyBuild",
"AssemblyBuild",
"AssemblyBuild" };

   /// <summary>
   /// Like u but coarser, with the literal text "NULL" rather than a null reference where no group
   /// applies, as for BillPayment and CashSale.
   /// </summary>
   public static string[] v = {"Build",
"Build",
"Purchase",
"Purchase",
"NULL",
"NULL",
"NULL",
"Sale",
"Sale",
"Purchase",
"Purchase",
"NULL",
"Purchase",
"Sale",
"NULL",
"NULL",
"NULL",
"NULL",
"NULL",
"NULL",
"NULL",
"Sale",
"ExpenseReport",
"Journal",
"TransferOrder",
"NULL",
"NULL",
"NULL",
"NULL",
"NULL",
"NULL",
"Sale",
"ItemFulfillment",
"ItemReceipt",
"Journal",
"Opportunity",
"NULL",
"NULL",
"Purchase",
"Sale",
"Sale",
"Sale",
"NULL",
"NULL",
"NULL",
"TransferOrder",
"Purchase",
"Purchase",
"NULL",
"Purchase",
"Build",
"Build",
"Build",
"Build" };

   public static string[] C = {"AssemblyItem",
"DescriptionItem",
"DiscountItem",
"DownloadItem",
"GiftCertificateItem",
"InventoryItem",
"ItemGroup",
"KitItem",
"LotNumberedAssemblyItem",
"LotNumberedInventoryItem",
"MarkupItem",
"NonInventoryPurchaseItem",
"NonInventoryResaleItem",
"NonInventorySaleItem",
"OtherChargePurchaseItem",
"OtherChargeResaleItem",
"OtherChargeSaleItem",
"PaymentItem",
"SerializedAssemblyItem",
"SerializedInventoryItem",
"ServicePurchaseItem",
"ServiceResaleItem",
"ServiceSaleItem",
"SubtotalItem" };

   /// <summary>
   /// Several item types share one value: LotNumberedAssemblyItem and SerializedAssemblyItem both
   /// map to "_assembly", like AssemblyItem.
   /// </summary>
   public static string[] X = {"_assembly",
"_description",
"_discount",
"_downloadItem",
"_giftCertificateItem",
"_inventoryItem",
"_itemGroup",
"_kit",
"_assembly",
"_inventoryItem",
"_markup",
"_nonInventoryItem",
"_nonInventoryItem",
"_nonInventoryItem",
"_otherCharge",
"_otherCharge",
"_otherCharge",
"_payment",
"_assembly",
"_inventoryItem",
"_service",
"_service",
"_service",
"_subtotal" };

   /// <summary>
   /// Only the purchase, resale and sale variants of non-inventory, other-charge and service items
   /// have a suffix; index 11, NonInventoryPurchaseItem, gives "_forPurchase".
   /// </summary>
   public static string[] q = {"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"_forPurchase",
"_forResale",
"_forSale",
"_forPurchase",
"_forResale",
"_forSale",
"",
"",
"",
"_forPurchase",
"_forResale",
"_forSale",
""};

   /// <summary>
   /// Some entries are comma-separated lists: AssemblyItem and InventoryItem carry five values,
   /// while lot-numbered and serialized items carry one.
   /// </summary>
   public static string[] m = {"_standard,_average,_lifo,_fifo,_groupAverage",
"",
"",
"",
"",
"_standard,_average,_lifo,_fifo,_groupAverage",
"",
"",
"_lotNumbered",
"_lotNumbered",
"",
"",
"",
"",
"",
"",
"",
"",
"_serialized",
"_serialized",
"",
"",
"",
""};

   /// <summary>
   /// All 24 entries are empty strings; the array only keeps the item group's common length.
   /// </summary>
   public static string[] f = {"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
"",
""};

   /// <summary>
   /// Connection property names kept as readonly strings, from AccountId through WebServiceHost.
   /// </summary>
   public static readonly string dlk = "AccountId";
   public static readonly string dll = "AggregateColumnMode";
   public static readonly string a = "AppendCreatedAtFilter";
   public static readonly string K = "UseAggregatePostfix";
   public static readonly string c = "ApplicationId";
   public static readonly string e = "BatchSize";
   public static readonly string T = "ColumnSizes";
   public static readonly string dlm = "CountWarningsAsErrors";
   public static readonly string V = "CustomFieldPermissions";
   public static readonly string O = "DefaultAggregateSize";
   public static readonly string M = "DefaultColumnSize";
   public static readonly string y = "DisableMandatoryCustomFieldValidation";
   public static readonly string l = "IgnoreReadOnly";
   public static readonly string i = "IncludeChildTables";
   public static readonly string Q = "IncludeCustomFieldColumns";
   public static readonly string n = "IncludeCustomListTables";
   public static readonly string U = "IncludeCustomRecordTables";
   public static readonly string G = "IncludeCustomTransactions";
   public static readonly string b = "IncludeParentColumnsOnChild";
   public static readonly string d = "IncludeReferenceColumns";
   public static readonly string dln = "InternalIdColumnSize";
   public static readonly string dlo = "LogoutUnknownSessions";
   public static readonly string s = "Pagesize";
   public static readonly string dlp = "PushExactNetsuiteXML";
   public static readonly string dlq = "RequestMemorizedTransactions";
   public static readonly string Z = "ReportDoublesAsDecimal";
   public static readonly string jf = "RoleId";
   public static readonly string jj = "RowScanDepth";
   public static readonly string ja = "MaximumConcurrentSessions";
   public static readonly string jK = "MaximumRequestRetries";
   public static readonly string jc = "NetsuiteMetadataFolder";
   public static readonly string je = "SessionDirectory";
   public static readonly string jT = "SessionFile";
   public static readonly string jX = "SessionLastmodifiedTimeout";
   public static readonly string jV = "SessionTimeout";
   public static readonly string jO = "SuiteQLDateFormat";
   public static readonly string jM = "SuiteQLDatetimeFormat";
   public static readonly string jy = "SuiteQLDatetimeFormula";
   public static readonly string jl = "TriggerWorkflows";
   public static readonly string ji = "UseAsyncServices";
   public static readonly string jQ = "UseInternalNamesForCustomizations";
   public static readonly string jn = "UserTimezoneOffset";
   public static readonly string jU = "UseSelectedColumns";
   public static readonly string jG = "UseSessions";
   public static readonly string jb = "UseSimpleNames";
   public static readonly string jd = "Version";
   public static readonly string jP = "WarningAsError";
   public static readonly string jH = "WebServiceHost";

   /// <summary>
   /// The private constructor keeps the class from being instantiated; every member is static.
   /// </summary>
   private Biy() {
   }
 }
}
