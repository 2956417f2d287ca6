/*
 * Fills a caller-supplied list with catalog rows for SuiteQL views, one fixed string array per
 * view, covering titles from cmspage through expenseItemTranslation. Each row begins with the
 * marker "VIEW" and then alternates keys and values: title, other:isinternal,
 * other:customfieldtype, an optional other:recordtype, and description. The method is the only
 * member in this part of TableViewCatalog. It reads no fields and shares no state, so its output
 * depends only on the list passed in. Rows are appended in source order, and nothing here sorts,
 * deduplicates or validates them, so lookup and ordering are left to whatever reads the list.
 */
using System.Collections.Generic;

namespace NetSuiteConnector {
  internal partial class TableViewCatalog {
    /// <summary>
    /// Appends exactly 200 rows and returns nothing. The list is neither cleared nor checked first,
    /// so rows already in it stay ahead of these, and a second call on the same list adds all 200
    /// again as duplicates. A null list throws NullReferenceException at the first Add, before any
    /// row is stored. Every row is a newly allocated array, so a caller that edits one row cannot
    /// affect the rows produced by another call. The method is private static, so only code inside
    /// TableViewCatalog can call it.
    /// </summary>
    private static void AddTableEntries(List<string[]> tables) {
      // Row shape, traced on this entry. Index 0 holds "VIEW". Indices 1 and 2 are title/cmspage,
      // 3 and 4 are other:isinternal/true, 5 and 6 are other:customfieldtype/internal, and 7 and 8
      // are description and its text. That makes nine elements: the marker plus four key-value
      // pairs. A reader that takes keys at odd indices and values at the following even index
      // walks the row cleanly. On every row here, the description wraps the title as "The ...
      // table.".
      tables.Add(new string[] { "VIEW", "title", "cmspage", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cmspage table." });
      tables.Add(new string[] { "VIEW", "title", "commercecategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The commercecategory table." });
      tables.Add(new string[] { "VIEW", "title", "CommissionPaymentType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CommissionPaymentType table." });
      // First row with the optional pair. Here customfieldtype is "RECORD", and other:recordtype
      // with "-289" comes before description. That moves description to indices 9 and 10 and makes
      // the row eleven elements long, so a reader must find keys by name rather than by a fixed
      // position. In this method the recordtype pair appears on all 17 RECORD rows and on no other
      // row. The number stays a string, minus sign included; nothing here parses it.
      tables.Add(new string[] { "VIEW", "title", "CompanyAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The CompanyAddressbookEntityAddress table." });
      // Titles keep their mixed casing exactly as written, for example "CompanyAddressbook" here
      // and "customerAddressbook" further down. The method does no case folding, so any
      // case-insensitive matching has to happen where the list is read.
      tables.Add(new string[] { "VIEW", "title", "CompanyAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CompanyAddressbook table." });
      tables.Add(new string[] { "VIEW", "title", "CompanyBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CompanyBulkMerge table." });
      tables.Add(new string[] { "VIEW", "title", "CompanyCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CompanyCampaigns table." });
      // Every row, this one included, pairs other:isinternal with the string "true", and no other
      // value appears across all 200 rows. The value is text, not a bool, so a reader must compare
      // it as a string or parse it.
      tables.Add(new string[] { "VIEW", "title", "CompanyCompanyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CompanyCompanyContact table." });
      tables.Add(new string[] { "VIEW", "title", "CompetitorOpportunity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CompetitorOpportunity table." });
      // A second RECORD row, but with "-108" rather than "-289". Recordtype values differ between
      // rows, so a reader cannot assume one shared value for every RECORD entry. Across this
      // method "-289" is used twelve times, and "-102", "-108", "-126", "-325" and "-326" once
      // each.
      tables.Add(new string[] { "VIEW", "title", "competitor", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-108", "description", "The competitor table." });
      tables.Add(new string[] { "VIEW", "title", "consolidatedexchangerate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The consolidatedexchangerate table." });
      tables.Add(new string[] { "VIEW", "title", "ConsolidatedRateType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ConsolidatedRateType table." });
      // ContactAddressbookEntityAddress is added before ContactAddressbook, the same order used
      // for the Company and customer address book pairs. Under ordinal comparison the shorter
      // prefix would come first, so the list is not in strict character order. Code that needs a
      // sorted catalog must sort it itself.
      tables.Add(new string[] { "VIEW", "title", "ContactAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The ContactAddressbookEntityAddress table." });
      tables.Add(new string[] { "VIEW", "title", "ContactAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactAddressbook table." });
      tables.Add(new string[] { "VIEW", "title", "ContactBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactBulkMerge table." });
      tables.Add(new string[] { "VIEW", "title", "contactcategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The contactcategory table." });
      // ContactContactCampaigns and ContactContactTypeMap repeat the word Contact. The title is
      // stored verbatim and nothing strips the repetition.
      tables.Add(new string[] { "VIEW", "title", "ContactContactCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactContactCampaigns table." });
      tables.Add(new string[] { "VIEW", "title", "ContactContactTypeMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactContactTypeMap table." });
      tables.Add(new string[] { "VIEW", "title", "contactrole", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The contactrole table." });
      tables.Add(new string[] { "VIEW", "title", "ContactSubscriptionMessageHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactSubscriptionMessageHistory table." });
      tables.Add(new string[] { "VIEW", "title", "ContactSubscriptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactSubscriptions table." });
      tables.Add(new string[] { "VIEW", "title", "ContactSubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ContactSubsidiaryRelationship table." });
      // First of three rows whose customfieldtype is "ENTITY"; the others are customer and
      // employee. These rows have no recordtype pair, so they are nine elements long like the
      // "internal" rows, and only the value at index 6 tells them apart. Code that branches on
      // customfieldtype must handle three values in this method: internal, RECORD and ENTITY.
      tables.Add(new string[] { "VIEW", "title", "contact", "other:isinternal", "true", "other:customfieldtype", "ENTITY", "description", "The contact table." });
      tables.Add(new string[] { "VIEW", "title", "controlTowerSourceType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The controlTowerSourceType table." });
      tables.Add(new string[] { "VIEW", "title", "CostCategoryType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CostCategoryType table." });
      tables.Add(new string[] { "VIEW", "title", "costcategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The costcategory table." });
      tables.Add(new string[] { "VIEW", "title", "CostEstimateType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CostEstimateType table." });
      tables.Add(new string[] { "VIEW", "title", "CostingMethodType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CostingMethodType table." });
      // couponcode stands alone with no companion titles. Each row is self-contained and carries
      // every key it needs, so moving or deleting one line affects only that title.
      tables.Add(new string[] { "VIEW", "title", "couponcode", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The couponcode table." });
      // CreditCardCharge and CreditCardRefund each have a companion ending in ExpenseMachine,
      // placed just before the base title. All four are plain "internal" rows with the
      // nine-element layout.
      tables.Add(new string[] { "VIEW", "title", "CreditCardChargeExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CreditCardChargeExpenseMachine table." });
      tables.Add(new string[] { "VIEW", "title", "CreditCardCharge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CreditCardCharge table." });
      tables.Add(new string[] { "VIEW", "title", "CreditCardRefundExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CreditCardRefundExpenseMachine table." });
      tables.Add(new string[] { "VIEW", "title", "CreditCardRefund", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CreditCardRefund table." });
      tables.Add(new string[] { "VIEW", "title", "Creditholdoverridetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Creditholdoverridetype table." });
      // The creditMemo address titles (BillingAddress, ItemShippingAddress and ShippingAddress)
      // are RECORD rows with "-289". The sibling creditMemo rows (Partner, SalesTeam, ShipGroup
      // and TranPromotion) are "internal". The estimate family below repeats this split exactly,
      // so either family can serve as the pattern when a similar family is added.
      tables.Add(new string[] { "VIEW", "title", "creditMemoBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The creditMemoBillingAddress table." });
      tables.Add(new string[] { "VIEW", "title", "creditMemoItemShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The creditMemoItemShippingAddress table." });
      tables.Add(new string[] { "VIEW", "title", "creditMemoPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The creditMemoPartner table." });
      tables.Add(new string[] { "VIEW", "title", "creditMemoSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The creditMemoSalesTeam table." });
      tables.Add(new string[] { "VIEW", "title", "creditMemoShipGroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The creditMemoShipGroup table." });
      tables.Add(new string[] { "VIEW", "title", "creditMemoShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The creditMemoShippingAddress table." });
      tables.Add(new string[] { "VIEW", "title", "creditMemoTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The creditMemoTranPromotion table." });
      // The parent creditmemo row is "internal", not RECORD, and comes after all its companion
      // titles. The same holds for estimate at the end of its group.
      tables.Add(new string[] { "VIEW", "title", "creditmemo", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The creditmemo table." });
      tables.Add(new string[] { "VIEW", "title", "CrmTemplateType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CrmTemplateType table." });
      tables.Add(new string[] { "VIEW", "title", "CurrencyRateType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CurrencyRateType table." });
      tables.Add(new string[] { "VIEW", "title", "currencyrate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The currencyrate table." });
      tables.Add(new string[] { "VIEW", "title", "CurrencySymbolPlacement", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CurrencySymbolPlacement table." });
      tables.Add(new string[] { "VIEW", "title", "currencysymbol", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The currencysymbol table." });
      // currency closes a block of five currency titles. currencyrate, CurrencyRateType,
      // currencysymbol and CurrencySymbolPlacement are independent rows, each with its full title,
      // and nothing links them to currency beyond the shared prefix.
      tables.Add(new string[] { "VIEW", "title", "currency", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The currency table." });
      // customerAddressbookEntityAddress follows the same RECORD and "-289" pattern as the
      // Company, Contact and employee address rows. Counted case by case, all twelve titles here
      // that end in "Address" carry "-289", and no other title does.
      tables.Add(new string[] { "VIEW", "title", "customerAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The customerAddressbookEntityAddress table." });
      tables.Add(new string[] { "VIEW", "title", "customerAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerAddressbook table." });
      tables.Add(new string[] { "VIEW", "title", "customerBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerBulkMerge table." });
      tables.Add(new string[] { "VIEW", "title", "customerCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerCampaigns table." });
      tables.Add(new string[] { "VIEW", "title", "customercategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customercategory table." });
      tables.Add(new string[] { "VIEW", "title", "customerCompanyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerCompanyContact table." });
      // customerContactRole belongs to the customer family, while contactrole, added earlier, is a
      // separate lowercase title. The two are distinct rows and nothing here relates them.
      tables.Add(new string[] { "VIEW", "title", "customerContactRole", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerContactRole table." });
      tables.Add(new string[] { "VIEW", "title", "customerCurrencyBalance", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerCurrencyBalance table." });
      tables.Add(new string[] { "VIEW", "title", "customerdeposit", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerdeposit table." });
      tables.Add(new string[] { "VIEW", "title", "customerEftAcct", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerEftAcct table." });
      // Casing varies even within one family. CustomerGroupPricing and CustomerPartner start with
      // an uppercase C, while most customer rows start lowercase. Any index keyed on the exact
      // title needs the exact casing shown here.
      tables.Add(new string[] { "VIEW", "title", "CustomerGroupPricing", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CustomerGroupPricing table." });
      tables.Add(new string[] { "VIEW", "title", "customerItemPricing", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerItemPricing table." });
      tables.Add(new string[] { "VIEW", "title", "customermessage", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customermessage table." });
      tables.Add(new string[] { "VIEW", "title", "CustomerPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CustomerPartner table." });
      // customerpaymentauthorization comes before customerpayment. A caller that scans the list
      // and stops at the first title beginning with "customerpayment" would therefore land on the
      // authorization row, not the base one.
      tables.Add(new string[] { "VIEW", "title", "customerpaymentauthorization", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerpaymentauthorization table." });
      tables.Add(new string[] { "VIEW", "title", "customerpayment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerpayment table." });
      tables.Add(new string[] { "VIEW", "title", "customerRefundPayeeAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The customerRefundPayeeAddress table." });
      tables.Add(new string[] { "VIEW", "title", "customerrefund", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerrefund table." });
      tables.Add(new string[] { "VIEW", "title", "customerSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerSalesTeam table." });
      tables.Add(new string[] { "VIEW", "title", "CustomerSegmentCustomer", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CustomerSegmentCustomer table." });
      tables.Add(new string[] { "VIEW", "title", "customerstatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerstatus table." });
      tables.Add(new string[] { "VIEW", "title", "customerSubscriptionMessageHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerSubscriptionMessageHistory table." });
      tables.Add(new string[] { "VIEW", "title", "customerSubscriptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customerSubscriptions table." });
      tables.Add(new string[] { "VIEW", "title", "customersubsidiaryrelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customersubsidiaryrelationship table." });
      // customer is the second ENTITY row. Like contact, it comes after all of its prefixed
      // companion titles.
      tables.Add(new string[] { "VIEW", "title", "customer", "other:isinternal", "true", "other:customfieldtype", "ENTITY", "description", "The customer table." });
      // CustomField2 and CustomField are separate rows. A lookup that matched by prefix or dropped
      // trailing digits would merge them, so only exact comparison tells them apart.
      tables.Add(new string[] { "VIEW", "title", "CustomField2", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CustomField2 table." });
      tables.Add(new string[] { "VIEW", "title", "CustomField", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CustomField table." });
      tables.Add(new string[] { "VIEW", "title", "customInstallmentPercent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customInstallmentPercent table." });
      tables.Add(new string[] { "VIEW", "title", "customlist", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customlist table." });
      // Eight customPluginTypes rows follow, one per suffix: Action, BundleInstallation,
      // MapReduce, Portlet, Restlet, Scheduled, Suitelet and UserEvent. The deployments block
      // further down has eleven suffixes, and three of them (Client, MassUpdate and Script) have
      // no customPluginTypes counterpart here.
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesAction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesAction table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesBundleInstallation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesBundleInstallation table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesMapReduce", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesMapReduce table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesPortlet table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesRestlet table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesScheduled", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesScheduled table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesSuitelet table." });
      tables.Add(new string[] { "VIEW", "title", "customPluginTypesUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customPluginTypesUserEvent table." });
      // custompurchase, customrecordtype, customsale and customsegment follow the plugin rows in
      // the same nine-element shape. Index 2 yields the title on every row in this method, RECORD
      // rows included, because the optional pair is always placed after the title.
      tables.Add(new string[] { "VIEW", "title", "custompurchase", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The custompurchase table." });
      tables.Add(new string[] { "VIEW", "title", "customrecordtype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customrecordtype table." });
      tables.Add(new string[] { "VIEW", "title", "customsale", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customsale table." });
      tables.Add(new string[] { "VIEW", "title", "customsegment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The customsegment table." });
      tables.Add(new string[] { "VIEW", "title", "CustomTransactionType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CustomTransactionType table." });
      // DayOfWeek, deletedrecord and demandsourcetype are ordinary "internal" rows. The method
      // handles reference-style titles exactly like transaction or entity titles, so the catalog
      // holds no grouping beyond what the keys record.
      tables.Add(new string[] { "VIEW", "title", "DayOfWeek", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The DayOfWeek table." });
      tables.Add(new string[] { "VIEW", "title", "deletedrecord", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deletedrecord table." });
      tables.Add(new string[] { "VIEW", "title", "demandsourcetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The demandsourcetype table." });
      tables.Add(new string[] { "VIEW", "title", "departmentSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The departmentSubsidiaryMap table." });
      // department is a RECORD row with "-102", the only use of that value here. The string is
      // stored as-is at index 8, with the recordtype key at index 7.
      tables.Add(new string[] { "VIEW", "title", "department", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-102", "description", "The department table." });
      // The eleven deployments rows run through deploymentsUserEvent, and all are "internal".
      // Inserting a new suffix inside this block keeps the family contiguous in the list the
      // method produces.
      tables.Add(new string[] { "VIEW", "title", "deploymentsAction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsAction table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsBundleInstallation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsBundleInstallation table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsClient table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsMapReduce", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsMapReduce table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsMassUpdate table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsPortlet table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsRestlet table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsScheduled", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsScheduled table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsScript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsScript table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsSuitelet table." });
      tables.Add(new string[] { "VIEW", "title", "deploymentsUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deploymentsUserEvent table." });
      // depositapplication comes before deposit, matching the longer-title-first placement used by
      // several families above.
      tables.Add(new string[] { "VIEW", "title", "depositapplication", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The depositapplication table." });
      tables.Add(new string[] { "VIEW", "title", "deposit", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The deposit table." });
      // descriptionitem and discountitem each have SubsidiaryMap and Translation companions listed
      // first. All six rows are "internal".
      tables.Add(new string[] { "VIEW", "title", "descriptionItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The descriptionItemSubsidiaryMap table." });
      tables.Add(new string[] { "VIEW", "title", "descriptionItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The descriptionItemTranslation table." });
      tables.Add(new string[] { "VIEW", "title", "descriptionitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The descriptionitem table." });
      tables.Add(new string[] { "VIEW", "title", "discountItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The discountItemSubsidiaryMap table." });
      tables.Add(new string[] { "VIEW", "title", "discountItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The discountItemTranslation table." });
      tables.Add(new string[] { "VIEW", "title", "discountitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The discountitem table." });
      // distributionCategory and distributionNetwork are RECORD rows with "-325" and "-326",
      // values that appear nowhere else in this method. The two rows between them stay "internal".
      // Since only RECORD rows carry the recordtype pair, an element-count check (11 versus 9)
      // picks out exactly these and the other RECORD rows.
      tables.Add(new string[] { "VIEW", "title", "distributionCategory", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-325", "description", "The distributionCategory table." });
      tables.Add(new string[] { "VIEW", "title", "distributionNetworkDistributionCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The distributionNetworkDistributionCategory table." });
      tables.Add(new string[] { "VIEW", "title", "distributionnetworksubsidiary", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The distributionnetworksubsidiary table." });
      tables.Add(new string[] { "VIEW", "title", "distributionNetwork", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-326", "description", "The distributionNetwork table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemCorrelateditem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemCorrelateditem table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemItemAccountingBookDetail table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemItemQuantityPricingDiscount table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemItemQuantityPricingLevel table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemPresentationItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemPresentationItem table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemPrice table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemQuantity table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemSiteCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemSiteCategory table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemSubsidiaryMap table." });
      tables.Add(new string[] { "VIEW", "title", "downloadItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloadItemTranslation table." });
      tables.Add(new string[] { "VIEW", "title", "downloaditem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The downloaditem table." });
      // dual gets the same four pairs as every plain row. No key in this method sets it apart from
      // the others.
      tables.Add(new string[] { "VIEW", "title", "dual", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The dual table." });
      tables.Add(new string[] { "VIEW", "title", "EffectivityBasedOnType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EffectivityBasedOnType table." });
      tables.Add(new string[] { "VIEW", "title", "EmailPreferenceType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EmailPreferenceType table." });
      tables.Add(new string[] { "VIEW", "title", "emailtemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The emailtemplate table." });
      // The employee family, from employeeAccruedTime through employee, is the longest run in this
      // method at thirty-one rows. Among them, only employeeAddressbookEntityAddress is RECORD.
      tables.Add(new string[] { "VIEW", "title", "employeeAccruedTime", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeAccruedTime table." });
      tables.Add(new string[] { "VIEW", "title", "employeeAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The employeeAddressbookEntityAddress table." });
      tables.Add(new string[] { "VIEW", "title", "employeeAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeAddressbook table." });
      tables.Add(new string[] { "VIEW", "title", "employeeBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeBulkMerge table." });
      tables.Add(new string[] { "VIEW", "title", "employeeCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeCampaigns table." });
      tables.Add(new string[] { "VIEW", "title", "employeechangerequesttype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeechangerequesttype table." });
      tables.Add(new string[] { "VIEW", "title", "employeechangerequest", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeechangerequest table." });
      tables.Add(new string[] { "VIEW", "title", "employeeCompanyContribution", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeCompanyContribution table." });
      tables.Add(new string[] { "VIEW", "title", "employeeDeduction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeDeduction table." });
      tables.Add(new string[] { "VIEW", "title", "employeeEarning", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeEarning table." });
      tables.Add(new string[] { "VIEW", "title", "employeeEmergencyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeEmergencyContact table." });
      tables.Add(new string[] { "VIEW", "title", "employeeEmpPerms", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeEmpPerms table." });
      tables.Add(new string[] { "VIEW", "title", "EmployeeExpenseReportCurrencies", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EmployeeExpenseReportCurrencies table." });
      tables.Add(new string[] { "VIEW", "title", "employeeexpensesourcetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeexpensesourcetype table." });
      tables.Add(new string[] { "VIEW", "title", "EmployeeFilingStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EmployeeFilingStatus table." });
      tables.Add(new string[] { "VIEW", "title", "employeeHCMPosition", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeHCMPosition table." });
      tables.Add(new string[] { "VIEW", "title", "employeeHrEducation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeHrEducation table." });
      tables.Add(new string[] { "VIEW", "title", "employeeListPresItemPresCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeListPresItemPresCategory table." });
      tables.Add(new string[] { "VIEW", "title", "employeeListSiteCategoryTagSubstitution", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeListSiteCategoryTagSubstitution table." });
      // employeeListSiteCategoryTranslationEmployeeList, at 47 characters, is the longest title
      // added here. Nothing in this method limits title length, so any fixed-width storage
      // downstream must allow for it.
      tables.Add(new string[] { "VIEW", "title", "employeeListSiteCategoryTranslationEmployeeList", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeListSiteCategoryTranslationEmployeeList table." });
      tables.Add(new string[] { "VIEW", "title", "employeerolesforsearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeerolesforsearch table." });
      tables.Add(new string[] { "VIEW", "title", "employeeroles", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeroles table." });
      tables.Add(new string[] { "VIEW", "title", "employeestatuscategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeestatuscategory table." });
      tables.Add(new string[] { "VIEW", "title", "employeestatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeestatus table." });
      tables.Add(new string[] { "VIEW", "title", "employeeSubscriptionMessageHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeSubscriptionMessageHistory table." });
      tables.Add(new string[] { "VIEW", "title", "employeeSubscriptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeSubscriptions table." });
      // EmployeeSubsidiaryRelationship starts with an uppercase E while its neighbours start
      // lowercase, yet it sits inside the employee run. Position follows source order, not casing.
      tables.Add(new string[] { "VIEW", "title", "EmployeeSubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EmployeeSubsidiaryRelationship table." });
      tables.Add(new string[] { "VIEW", "title", "employeeTaxOptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeeTaxOptions table." });
      tables.Add(new string[] { "VIEW", "title", "employeetypecategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeetypecategory table." });
      tables.Add(new string[] { "VIEW", "title", "employeetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employeetype table." });
      // employee is the third and last ENTITY row, closing its family the same way contact and
      // customer do.
      tables.Add(new string[] { "VIEW", "title", "employee", "other:isinternal", "true", "other:customfieldtype", "ENTITY", "description", "The employee table." });
      tables.Add(new string[] { "VIEW", "title", "employmentcategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The employmentcategory table." });
      tables.Add(new string[] { "VIEW", "title", "entityaccountmapping", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityaccountmapping table." });
      tables.Add(new string[] { "VIEW", "title", "entityAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityAddressbook table." });
      // EntityAddress is RECORD with "-289", while the base entity row further down is "internal".
      // A companion's customfieldtype cannot be inferred from its parent's.
      tables.Add(new string[] { "VIEW", "title", "EntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The EntityAddress table." });
      tables.Add(new string[] { "VIEW", "title", "entityBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityBulkMerge table." });
      tables.Add(new string[] { "VIEW", "title", "entityGroupBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityGroupBulkMerge table." });
      tables.Add(new string[] { "VIEW", "title", "entityGroupCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityGroupCampaigns table." });
      // entityGroupMember and entityGroupType come before entitygroup. The companions use an
      // uppercase G and the base title a lowercase g.
      tables.Add(new string[] { "VIEW", "title", "entityGroupMember", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityGroupMember table." });
      tables.Add(new string[] { "VIEW", "title", "entityGroupType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityGroupType table." });
      tables.Add(new string[] { "VIEW", "title", "entitygroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entitygroup table." });
      tables.Add(new string[] { "VIEW", "title", "entityListType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityListType table." });
      tables.Add(new string[] { "VIEW", "title", "entityRate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entityRate table." });
      tables.Add(new string[] { "VIEW", "title", "EntityStage", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EntityStage table." });
      tables.Add(new string[] { "VIEW", "title", "EntityStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EntityStatus table." });
      tables.Add(new string[] { "VIEW", "title", "EntitySubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EntitySubsidiaryRelationship table." });
      // entity, unlike contact, customer and employee, is marked "internal" rather than "ENTITY".
      // Code that finds entity rows by that value will not pick this one up.
      tables.Add(new string[] { "VIEW", "title", "entity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The entity table." });
      // The estimate family mirrors the creditMemo family. BillingAddress, ItemShippingAddress and
      // ShippingAddress are RECORD with "-289", the other companions are "internal", and the base
      // estimate row comes last.
      tables.Add(new string[] { "VIEW", "title", "estimateBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The estimateBillingAddress table." });
      tables.Add(new string[] { "VIEW", "title", "estimateItemShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The estimateItemShippingAddress table." });
      tables.Add(new string[] { "VIEW", "title", "estimatePartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The estimatePartner table." });
      tables.Add(new string[] { "VIEW", "title", "estimateSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The estimateSalesTeam table." });
      tables.Add(new string[] { "VIEW", "title", "estimateShipGroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The estimateShipGroup table." });
      tables.Add(new string[] { "VIEW", "title", "estimateShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The estimateShippingAddress table." });
      tables.Add(new string[] { "VIEW", "title", "estimateTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The estimateTranPromotion table." });
      tables.Add(new string[] { "VIEW", "title", "estimate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The estimate table." });
      tables.Add(new string[] { "VIEW", "title", "EventDowim", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EventDowim table." });
      tables.Add(new string[] { "VIEW", "title", "EventFrequency", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EventFrequency table." });
      tables.Add(new string[] { "VIEW", "title", "EventPriority", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EventPriority table." });
      tables.Add(new string[] { "VIEW", "title", "EventType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The EventType table." });
      // excludeLocationRegionItem and executionContext are plain rows placed between the Event and
      // expense groups.
      tables.Add(new string[] { "VIEW", "title", "excludeLocationRegionItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The excludeLocationRegionItem table." });
      tables.Add(new string[] { "VIEW", "title", "executionContext", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The executionContext table." });
      tables.Add(new string[] { "VIEW", "title", "expenseamortizationevent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The expenseamortizationevent table." });
      tables.Add(new string[] { "VIEW", "title", "ExpenseCategoryRate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ExpenseCategoryRate table." });
      tables.Add(new string[] { "VIEW", "title", "ExpenseCategoryTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ExpenseCategoryTranslation table." });
      // expensecategory is the last RECORD row added, with "-126". Its companions
      // ExpenseCategoryRate and ExpenseCategoryTranslation come just before it and are "internal".
      tables.Add(new string[] { "VIEW", "title", "expensecategory", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-126", "description", "The expensecategory table." });
      tables.Add(new string[] { "VIEW", "title", "expenseItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The expenseItemSubsidiaryMap table." });
      // Final row. After this Add the method returns, leaving the list 200 rows longer than before
      // the call. New rows must follow the same shape, because keys are never checked here and a
      // misspelled key or an odd element count would pass through unnoticed.
      tables.Add(new string[] { "VIEW", "title", "expenseItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The expenseItemTranslation table." });
    }
  }
}
