/*
 * Static lookup tables stored as parallel string arrays and read by index. The first four arrays,
 * w, r, M and s, have 53 entries each and share one index per transaction name in w. The next
 * five, c, p, a, V and I, have 24 entries each and share one index per item name in c. An empty
 * string marks a position with no value in that column. Entries must stay aligned: inserting or
 * removing a name in one array without the same change at the same index in its siblings shifts
 * every later row.
 */
namespace dno150U
{
    /// <summary>
    /// Every field is a public static array, and arrays are mutable, so assigning to an element
    /// changes the value that every reader of that index sees.
    /// </summary>
    internal class RecordTypeTables
{
    /// <summary>
    /// Row keys for the 53-entry group; the name at position i here is the row that index i refers
    /// to in r, M and s.
    /// </summary>
    public static string[] w =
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
        "WorkOrderClose"
    };

    /// <summary>
    /// Holds a value with a leading underscore for each row, or an empty string. Index 0
    /// AssemblyBuild gives _assemblyBuild, index 33 JournalEntry gives _journal rather than
    /// _journalEntry, and index 3 BillCCard is empty.
    /// </summary>
    public static string[] r =
    {
        "_assemblyBuild",
        "_assemblyUnbuild",
        "_bill",
        "",
        "_billPayment",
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
        "_deposit",
        "_depositApplication",
        "_estimate",
        "_expenseReport",
        "",
        "",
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
        "",
        "",
        "",
        "_transferOrder",
        "_vendorBill",
        "_vendorCredit",
        "_vendorPayment",
        "_vendorReturnAuthorization",
        "_workOrder",
        "_workOrderIssue",
        "_workOrderCompletion",
        "_workOrderClose"
    };

    /// <summary>
    /// Many rows share a grouping value here; for example Bill, CCardRefund, Check, CreditCard,
    /// PurchaseOrder, VendorBill, VendorCredit and VendorReturnAuthorization each map to Purchase.
    /// </summary>
    public static string[] M =
    {
        "AssemblyBuild",
        "AssemblyBuild",
        "Purchase",
        "",
        "VendorPayment",
        "",
        "",
        "Sale",
        "Sale",
        "Purchase",
        "Purchase",
        "",
        "Purchase",
        "Sale",
        "",
        "CustomerPayment",
        "CustomerPayment",
        "CustomerPayment",
        "Deposit",
        "",
        "Sale",
        "ExpenseReport",
        "Journal",
        "TransferOrder",
        "InventoryAdjustment",
        "InventoryAdjustment",
        "InventoryAdjustment",
        "",
        "",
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
        "",
        "",
        "",
        "TransferOrder",
        "Purchase",
        "Purchase",
        "VendorPayment",
        "Purchase",
        "AssemblyBuild",
        "AssemblyBuild",
        "AssemblyBuild",
        "AssemblyBuild"
    };

    /// <summary>
    /// Differs from M in places: index 0 AssemblyBuild holds Build here but AssemblyBuild in M, and
    /// index 17 CustomerPayment is empty here though M gives CustomerPayment.
    /// </summary>
    public static string[] s =
    {
        "Build",
        "Build",
        "Purchase",
        "",
        "",
        "",
        "",
        "Sale",
        "Sale",
        "Purchase",
        "Purchase",
        "",
        "Purchase",
        "Sale",
        "",
        "",
        "",
        "",
        "",
        "",
        "Sale",
        "ExpenseReport",
        "Journal",
        "TransferOrder",
        "",
        "",
        "",
        "",
        "",
        "",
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
        "",
        "",
        "",
        "TransferOrder",
        "Purchase",
        "Purchase",
        "",
        "Purchase",
        "AssemblyBuild",
        "AssemblyBuild",
        "Build",
        "Build"
    };

    /// <summary>
    /// Row keys for the 24-entry item group; the name at index i here is the row in p, a, V and I.
    /// </summary>
    public static string[] c =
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
    /// The base value is not unique: _assembly appears at indices 0, 8 and 18 (AssemblyItem,
    /// LotNumberedAssemblyItem, SerializedAssemblyItem), and within these tables those rows differ
    /// only in V.
    /// </summary>
    public static string[] p =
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
    /// Suffixes are set only for the purchase, resale and sale variants; for example, index 11
    /// NonInventoryPurchaseItem pairs _nonInventoryItem in p with _forPurchase here.
    /// </summary>
    public static string[] a =
    {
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
        ""
    };

    /// <summary>
    /// A cell can hold several comma-separated values with no spaces: indices 0 and 5 hold four,
    /// and the others hold one or none. Comparing a whole cell against a single value such as _lifo
    /// would not match.
    /// </summary>
    public static string[] V =
    {
        "_standard,_average,_lifo,_fifo",
        "",
        "",
        "",
        "",
        "_standard,_average,_lifo,_fifo",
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
        ""
    };

    /// <summary>
    /// All 24 entries are empty; the array still has the same length as c, so it stays
    /// index-aligned with the group.
    /// </summary>
    public static string[] I =
    {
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
        "",
        ""
    };

    /// <summary>
    /// Private and empty, so RecordTypeTables cannot be instantiated outside itself.
    /// </summary>
    private RecordTypeTables()
    {
    }
    }
}
