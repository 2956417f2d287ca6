/*
 * Holds static lookup data for the connector: the API version, connection property names, SOAP
 * fault paths, marker texts, and parallel tables describing transaction record types and item
 * types. The record tables share one index, so entry i in RecordTypeNames lines up with entry i in
 * RecordTypeFieldPrefixes and SearchTypeNames. RecordTypeSearchNames follows the same order
 * through WorkOrderClose. The item tables align with ItemTypeNames in the same way. An empty
 * string at a position means that array has no value for that type.
 */
using System;
using System.Data.Common;

namespace NetSuiteConnector {
  internal class ProviderConstants2 {

    /// <summary>
    /// The private constructor blocks instances, and every member is static.
    /// </summary>
    private ProviderConstants2() {
    }

    /// <summary>
    /// Not readonly, so an assignment anywhere changes the version that every reader sees.
    /// </summary>
    public static double ApiVersion = 2021.2;
    /// <summary>
    /// Property name strings whose values keep their exact casing, for example 'Pagesize' and
    /// 'PushExactNetsuiteXML', which differ in case from their constant names.
    /// </summary>
    public static readonly string AccountIdSetting = "AccountId";
    public static readonly string AggregateColumnModeSetting = "AggregateColumnMode";
    public static readonly string AppendCreatedAtFilterSetting = "AppendCreatedAtFilter";
    public static readonly string UseAggregatePostfixSetting = "UseAggregatePostfix";
    public static readonly string ApplicationIdSetting = "ApplicationId";
    public static readonly string BatchSizeSetting = "BatchSize";
    public static readonly string ColumnSizesSetting = "ColumnSizes";
    public static readonly string CountWarningsAsErrorsSetting = "CountWarningsAsErrors";
    public static readonly string CustomFieldPermissionsSetting = "CustomFieldPermissions";
    public static readonly string DefaultAggregateSizeSetting = "DefaultAggregateSize";
    public static readonly string DefaultColumnSizeSetting = "DefaultColumnSize";
    public static readonly string DisableMandatoryCustomFieldValidationSetting = "DisableMandatoryCustomFieldValidation";
    public static readonly string IgnoreReadOnlySetting = "IgnoreReadOnly";
    public static readonly string IncludeChildTablesSetting = "IncludeChildTables";
    public static readonly string IncludeCustomFieldColumnsSetting = "IncludeCustomFieldColumns";
    public static readonly string IncludeCustomListTablesSetting = "IncludeCustomListTables";
    public static readonly string IncludeCustomRecordTablesSetting = "IncludeCustomRecordTables";
    public static readonly string IncludeCustomTransactionsSetting = "IncludeCustomTransactions";
    public static readonly string IncludeParentColumnsOnChildSetting = "IncludeParentColumnsOnChild";
    public static readonly string IncludeReferenceColumnsSetting = "IncludeReferenceColumns";
    public static readonly string InternalIdColumnSizeSetting = "InternalIdColumnSize";
    /// <summary>
    /// LoginHandler reads the literal 'LogoutUnknownSessions' rather than this constant, so
    /// changing the value here does not change what LoginHandler looks up.
    /// </summary>
    public static readonly string LogoutUnknownSessionsSetting = "LogoutUnknownSessions";
    public static readonly string PageSizeSetting = "Pagesize";
    public static readonly string PushExactNetsuiteXmlSetting = "PushExactNetsuiteXML";
    public static readonly string RequestMemorizedTransactionsSetting = "RequestMemorizedTransactions";
    public static readonly string ReportDoublesAsDecimalSetting = "ReportDoublesAsDecimal";
    public static readonly string RoleIdSetting = "RoleId";
    public static readonly string RowScanDepthSetting = "RowScanDepth";
    public static readonly string MaximumConcurrentSessionsSetting = "MaximumConcurrentSessions";
    public static readonly string MaximumRequestRetriesSetting = "MaximumRequestRetries";
    public static readonly string NetsuiteMetadataFolderSetting = "NetsuiteMetadataFolder";
    public static readonly string SessionDirectorySetting = "SessionDirectory";
    public static readonly string SessionFileSetting = "SessionFile";
    public static readonly string SessionLastmodifiedTimeoutSetting = "SessionLastmodifiedTimeout";
    public static readonly string SessionTimeoutSetting = "SessionTimeout";
    public static readonly string SuiteQLDateFormatSetting = "SuiteQLDateFormat";
    public static readonly string SuiteQLDatetimeFormatSetting = "SuiteQLDatetimeFormat";
    public static readonly string SuiteQLDatetimeFormulaSetting = "SuiteQLDatetimeFormula";
    public static readonly string TriggerWorkflowsSetting = "TriggerWorkflows";
    public static readonly string UseAsyncServicesSetting = "UseAsyncServices";
    public static readonly string UseInternalNamesForCustomizationsSetting = "UseInternalNamesForCustomizations";
    public static readonly string UserTimezoneOffsetSetting = "UserTimezoneOffset";
    public static readonly string UseSelectedColumnsSetting = "UseSelectedColumns";
    public static readonly string UseSessionsSetting = "UseSessions";
    public static readonly string UseSimpleNamesSetting = "UseSimpleNames";
    public static readonly string VersionSetting = "Version";
    public static readonly string WarningAsErrorSetting = "WarningAsError";
    public static readonly string WebServiceHostSetting = "WebServiceHost";
    public static string[] TimeoutMessages = new string[] { "Timeout." };

    /// <summary>
    /// Paths into a SOAP response that start at Envelope/Body/Fault. FaultDetailCodePath reaches
    /// code through a '[1]' step under detail rather than through a named child.
    /// </summary>
    public static string[] FaultStringPath = new string[] { "/Envelope/Body/Fault/faultstring" };
    public static string[] FaultDetailCodePath = new string[] { "/Envelope/Body/Fault/detail/[1]/code" };
    /// <summary>
    /// Pairs the general faultstring path with the code path under
    /// exceededConcurrentRequestLimitFault.
    /// </summary>
    public static string[] ConcurrentLimitFaultPaths = new string[] { "/Envelope/Body/Fault/faultstring", "/Envelope/Body/Fault/detail/exceededConcurrentRequestLimitFault/code" };
    /// <summary>
    /// RequestBlockedMarkers and ExceptionMarkers share the search time-out text. They differ in
    /// their second entry: WS_REQUEST_BLOCKED versus java.lang.IllegalStateException.
    /// </summary>
    public static string[] RequestBlockedMarkers = new string[] { "Your search has timed out.", "WS_REQUEST_BLOCKED" };
    public static string[] FaultStringPaths = new string[] { "/Envelope/Body/Fault/faultstring", "/Envelope/Body/Fault/faultstring" };
    public static string[] ExceptionMarkers = new string[] { "Your search has timed out.", "java.lang.IllegalStateException" };

    /// <summary>
    /// Fifty-five transaction record type names; a name's position is the index used across the
    /// record arrays that follow. For example, index 2 gives Bill, '_bill', 'Purchase' and
    /// 'Purchase'. Index 3 gives BillCCard with an empty string in each of the other three arrays.
    /// </summary>
    public static string[] RecordTypeNames = new string[] 
    {
     "AssemblyBuild",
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
     "WorkOrderClose",
     "PurchaseRequisition"
    };

    /// <summary>
    /// Field-name prefix for the record type at the same index; empty entries, such as BillCCard,
    /// Commission, CreditCard and Transfer, have no prefix. A prefix need not mirror its name:
    /// JournalEntry maps to '_journal' and PurchaseRequisition to '_requisition'.
    /// </summary>
    public static string[] RecordTypeFieldPrefixes = new string[]
    {
     "_assemblyBuild",
     "_assemblyUnbuild",
     "_bill",
     "", "_billPayment",
     "_binWorksheet",
     "_binTransfer",
     "_cashRefund",
     "_cashSale",
     "",
     "_check",
     "",
     "",
     "_creditMemo",
     "",
     "_customerDeposit",
     "_customerRefund",
     "_customerPayment",
     "_custom",
     "_deposit",
     "_depositApplication",
     "_estimate",
     "_expenseReport",
     "", "",
     "_inventoryAdjustment",
     "",
     "",
     "",
     "_inventoryTransfer",
     "",
     "_invoice",
     "_itemFulfillment",
     "_itemReceipt",
     "_journal",
     "_opportunity",
     "_paycheckJournal",
     "_payment",
     "_purchaseOrder",
     "",
     "_returnAuthorization",
     "_salesOrder",
     "", "", "",
     "_transferOrder",
     "_vendorBill",
     "_vendorCredit",
     "_vendorPayment",
     "_vendorReturnAuthorization",
     "_workOrder",
     "_workOrderIssue",
     "_workOrderCompletion",
     "_workOrderClose",
     "_requisition"
    };

    /// <summary>
    /// Search type for each record type, and several record types share one. CashRefund, CashSale,
    /// Estimate and Invoice all map to 'Sale', and WorkOrder, WorkOrderIssue, WorkOrderCompletion
    /// and WorkOrderClose all map to 'AssemblyBuild'.
    /// </summary>
    public static string[] SearchTypeNames = new string[]
    {
     "AssemblyBuild",
     "AssemblyBuild",
     "Purchase",
     "", "VendorPayment",
     "", "",
     "Sale","Sale",
     "Purchase",
     "Purchase",
     "",
     "Purchase",
     "Sale",
     "",
     "CustomerPayment",
     "CustomerPayment",
     "CustomerPayment",
     "CustomTransaction",
     "Deposit",
     "",
     "Sale",
     "ExpenseReport",
     "Journal",
     "TransferOrder",
     "InventoryAdjustment",
     "InventoryAdjustment",
     "InventoryAdjustment",
     "", "",
     "InventoryAdjustment",
     "Sale",
     "ItemFulfillment",
     "ItemReceipt",
     "Journal",
     "Opportunity",
     "",
     "VendorPayment",
     "Purchase",
     "Sale",
     "Sale",
     "Sale",
     "", "", "",
     "TransferOrder",
     "Purchase",
     "Purchase",
     "VendorPayment",
     "Purchase",
     "AssemblyBuild",
     "AssemblyBuild",
     "AssemblyBuild",
     "AssemblyBuild",
     "Requisition"
    };

    /// <summary>
    /// Shorter search names in the same order, ending at WorkOrderClose. Assembly and work-order
    /// types give 'Build' where SearchTypeNames gives 'AssemblyBuild'. Some types that have a value
    /// there, such as CustomerPayment and Deposit, are empty here.
    /// </summary>
    public static string[] RecordTypeSearchNames = new string[]
    {
     "Build","Build",
     "Purchase",
     "","",
     "","",
     "Sale",
     "Sale",
     "Purchase",
     "Purchase",
     "",
     "Purchase",
     "Sale",
     "",
     "","","","","","",
     "Sale",
     "ExpenseReport",
     "Journal",
     "TransferOrder",
     "","","",
     "","","",
     "Sale",
     "ItemFulfillment",
     "ItemReceipt",
     "Journal",
     "Opportunity",
     "",
     "",
     "Purchase",
     "Sale",
     "Sale",
     "Sale",
     "", "", "",
     "TransferOrder",
     "Purchase",
     "Purchase",
     "", "Purchase",
     "Build","Build","Build","Build"
    };

    /// <summary>
    /// Twenty-four item type names; each index also selects the matching entry in the four item
    /// arrays below.
    /// </summary>
    public static string[] ItemTypeNames = new string[] 
    {
     "AssemblyItem",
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
     "SubtotalItem"
    };

    /// <summary>
    /// Related item types share a prefix: AssemblyItem, LotNumberedAssemblyItem and
    /// SerializedAssemblyItem all use '_assembly', and the three NonInventory, OtherCharge and
    /// Service variants each share one.
    /// </summary>
    public static string[] ItemFieldPrefixes = new string[] 
    {
     "_assembly",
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
     "_subtotal"
    };

    /// <summary>
    /// Only the purchase, resale and sale variants get a suffix. For example, index 12,
    /// NonInventoryResaleItem, pairs the prefix '_nonInventoryItem' with '_forResale'.
    /// </summary>
    public static string[] ItemPurchaseSuffixes = new string[]
    {
     "","","","","","","","",
     "","","",
     "_forPurchase",
     "_forResale",
     "_forSale",
     "_forPurchase",
     "_forResale",
     "_forSale",
     "","","",
     "_forPurchase",
     "_forResale",
     "_forSale",
     ""
    };
    /// <summary>
    /// One entry may hold several suffixes in a comma-separated string. AssemblyItem and
    /// InventoryItem each list five costing suffixes, while the lot-numbered and serialized
    /// variants carry one each.
    /// </summary>
    public static string[] ItemCostingSuffixes = new string[]
    {
     "_standard,_average,_lifo,_fifo,_groupAverage",
     "","","","","_standard,_average,_lifo,_fifo,_groupAverage","","",
     "_lotNumbered","_lotNumbered","",
     "","","","","","","",
     "_serialized","_serialized",
     "","","",""
    };

    /// <summary>
    /// Twenty-four empty strings, one for each item type index.
    /// </summary>
    public static string[] EmptyFieldSuffixes = new string[]
    {
     "","","","","","","","",
     "","","","","","","","",
     "","","","","","","",""
    };

  }
}
