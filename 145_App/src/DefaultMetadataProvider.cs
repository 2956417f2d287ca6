/*
 * Holds static provider configuration. The static constructor fills OPTIONS with the date format,
 * identifier casing, ordering, filtering, a COUNT-only aggregate list, limit/offset paging, a
 * hidden procedure and the Table.Column names handled as date-time. It also registers two
 * operation types in METADATATYPE_NAMES. Create leaves schema building to MetadataProvider, and
 * Instance returns a new OracleERPOperationProvider on each call. The static tables are filled by
 * the type initializer, so readers see this configuration from the class's first use onward.
 */
using EvdeFen.ODBCStream.Base;
using EvdeFen.ODBCStream.Interface;

/// <summary>
/// Provides meta data (sechema information) about the OracleERP API.
/// </summary>
internal class DefaultMetadataProvider
{
    #region Fields

    /// <summary>
    /// Keys are upper-case dotted operation names. For example, COREOPS.CREATESCHEMA maps to
    /// CreateEntityOperation.
    /// </summary>
    public static Map<string, System.Type> METADATATYPE_NAMES = new Map<string, System.Type>();
    /// <summary>
    /// Left null here, with no override types set.
    /// </summary>
    public static Map<string, System.Type> OVERRIDE_TYPE_NAMES = null;
    public static ProviderOptions OPTIONS = new ProviderOptions();

    #region Implementation-specific fields

    static DefaultMetadataProvider()
    {
        // Same pattern as RestApiSharedInstance.DateTimeFormat, which RestApiOperation uses to
        // rewrite date filter values. It has a literal T, three-digit milliseconds and a trailing
        // Z.
        OPTIONS.Set(ProviderOption.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffZ" });
        OPTIONS.Set(ProviderOption.IdentifierCase, CaseHandling.Preserve);
        OPTIONS.Set(ProviderOption.SupportsOrderBy, true);
        OPTIONS.Set(ProviderOption.SqlDialectType, typeof(OracleERPSqlDialect));
        OPTIONS.Set(ProviderOption.PagingStyle, PagingStyle.LimitOffset);
        OPTIONS.Set(ProviderOption.SupportsFilter, true);
        // COUNT is the only aggregate listed. RestApiOperation turns a lone COUNT column into a
        // totalResults request with limit 1.
        OPTIONS.Set(ProviderOption.SupportedAggregates, new string[] { "COUNT" });
        // Named hidden here, while still registered below in METADATATYPE_NAMES under
        // COREOPS.CREATESCHEMA.
        OPTIONS.Set(ProviderOption.HiddenProcedures, new string[] { "CreateSchema" });
        // Each of the 26 listed tables contributes exactly its CreationDate and LastUpdateDate. A
        // new table's audit columns need both entries added here.
        OPTIONS.Set(ProviderOption.DateTimeColumns, new string[]
        {
            "BankAccountUserRules.CreationDate",
            "BankAccountUserRules.LastUpdateDate",
            "CashExternalTransactions.CreationDate",
            "CashExternalTransactions.LastUpdateDate",
            "ErpBusinessEvents.CreationDate",
            "ErpBusinessEvents.LastUpdateDate",
            "InvoiceApprovalsAndNotificationsHistory.CreationDate",
            "InvoiceApprovalsAndNotificationsHistory.LastUpdateDate",
            "InvoiceHolds.CreationDate",
            "InvoiceHolds.LastUpdateDate",
            "Invoices.CreationDate",
            "Invoices.LastUpdateDate",
            "JournalBatches.CreationDate",
            "JournalBatches.LastUpdateDate",
            "PayablesAndProcurementOptions.CreationDate",
            "PayablesAndProcurementOptions.LastUpdateDate",
            "PayablesCalendarTypes.CreationDate",
            "PayablesCalendarTypes.LastUpdateDate",
            "PayablesDistributionSets.CreationDate",
            "PayablesDistributionSets.LastUpdateDate",
            "PayablesIncomeTaxRegions.CreationDate",
            "PayablesIncomeTaxRegions.LastUpdateDate",
            "PayablesIncomeTaxTypes.CreationDate",
            "PayablesIncomeTaxTypes.LastUpdateDate",
            "PayablesInvoiceHolds.CreationDate",
            "PayablesInvoiceHolds.LastUpdateDate",
            "PayablesOptions.CreationDate",
            "PayablesOptions.LastUpdateDate",
            "PayablesPaymentTerms.CreationDate",
            "PayablesPaymentTerms.LastUpdateDate",
            "PayablesPayments.CreationDate",
            "PayablesPayments.LastUpdateDate",
            "PayablesTaxReportingEntities.CreationDate",
            "PayablesTaxReportingEntities.LastUpdateDate",
            "ReceiptMethodAssignments.CreationDate",
            "ReceiptMethodAssignments.LastUpdateDate",
            "ReceiptMethods.CreationDate",
            "ReceiptMethods.LastUpdateDate",
            "ReceivablesAdjustments.CreationDate",
            "ReceivablesAdjustments.LastUpdateDate",
            "ReceivablesCreditMemos.CreationDate",
            "ReceivablesCreditMemos.LastUpdateDate",
            "ReceivablesCustomerAccountActivities.CreationDate",
            "ReceivablesCustomerAccountActivities.LastUpdateDate",
            "ReceivablesCustomerAccountSiteActivities.CreationDate",
            "ReceivablesCustomerAccountSiteActivities.LastUpdateDate",
            "ReceivablesInvoices.CreationDate",
            "ReceivablesInvoices.LastUpdateDate",
            "SalespersonReferenceAccounts.CreationDate",
            "SalespersonReferenceAccounts.LastUpdateDate",
            "StandardReceipts.CreationDate",
            "StandardReceipts.LastUpdateDate"
        });

        METADATATYPE_NAMES.Add("COREOPS.CREATESCHEMA", typeof(CreateEntityOperation));
        METADATATYPE_NAMES.Add("MELMETRO.ORACLEERPADOOPS.PROVIDEROPERATIONCALLER", typeof(DefaultProviderOperationCaller));
    }

    /// <summary>
    /// The schema describing the OracleERP entities.
    /// </summary>
    public static MetadataSchema Create(MetadataRequest request, IDataSource source)
    {
        // Passes the request and source straight through, with a null third argument. This class
        // adds nothing to the resulting schema.
        MetadataSchema ret = MetadataProvider.Create(request, source, null);
        return ret;
    }

    #endregion Implementation specific fields

    public static Provider Instance()
    {
        // The provider shown has no fields, so separate instances behave alike.
        Provider ret = new OracleERPOperationProvider();
        return ret;
    }

    #endregion
}
