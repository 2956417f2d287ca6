/*
 * Fills a caller-supplied list with a fixed catalogue of view descriptors, one string array per
 * view. Each row starts with the tag "VIEW" and continues as key/value pairs: a title, an internal
 * flag, a custom field type, an optional record type, and a description. The single method keeps
 * no state of its own. All output goes into the list it is given, so the caller owns that list and
 * decides when, and how often, it is filled. Rows land in the list in the same order as the Add
 * calls below.
 */
using System.Collections.Generic;
namespace NetSuiteConnector
{
   internal partial class TableViewCatalog
   {
      /// <summary>
      /// Appends exactly 200 rows, one per Add call, after whatever the list already holds. It
      /// never clears, reads or checks the list, so calling it twice leaves every title in the list
      /// twice. A null list throws NullReferenceException at the first Add, before any row is
      /// stored. The new rows start at the list's Count on entry. For example, if the list held 50
      /// rows, AccountContextSearch ends up at index 50 and cmscontent at index 249. Every array is
      /// allocated fresh on each call, so changing one row's elements affects only the list that
      /// holds it.
      /// </summary>
      private static void AddTableDescriptors2(System.Collections.Generic.List<string[]> a)
      {
         // A row without a record type has 9 elements. Index 0 is the tag "VIEW". Indexes 1–2 hold
         // the title pair, 3–4 the internal flag, 5–6 the custom field type and 7–8 the
         // description. The keys sit at odd indexes and their values at the following even index,
         // so the pairs can be walked from index 1 in steps of two.
         a.Add(new string[] { "VIEW", "title", "AccountContextSearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AccountContextSearch table." });
         // A row with a record type adds one more pair before the description, giving 11 elements.
         // Here "other:recordtype" is at index 7, its value "-253" at 8, and "description" moves
         // from index 7 to 9. Code that reads descriptions by fixed position would not line up
         // across the two row shapes, but code that walks the key/value pairs finds the same keys
         // in both.
         a.Add(new string[] { "VIEW", "title", "accountingbook", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-253", "description", "The accountingbook table." });
         a.Add(new string[] { "VIEW", "title", "accountingcontext", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The accountingcontext table." });
         // The longer name accountingperiodfiscalcalendars is added before accountingperiod, so
         // the sequence is not plain alphabetical order. Anything that depends on list position
         // sees exactly the order written here.
         a.Add(new string[] { "VIEW", "title", "accountingperiodfiscalcalendars", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The accountingperiodfiscalcalendars table." });
         a.Add(new string[] { "VIEW", "title", "accountingperiod", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The accountingperiod table." });
         // Titles keep their casing as written, such as "accountLocalization" next to
         // "AccountSubsidiaryMap". A case-sensitive string comparison matches a title only when
         // the casing is exact.
         a.Add(new string[] { "VIEW", "title", "accountLocalization", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The accountLocalization table." });
         a.Add(new string[] { "VIEW", "title", "AccountSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AccountSubsidiaryMap table." });
         a.Add(new string[] { "VIEW", "title", "accountType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The accountType table." });
         // The record type is stored as the string "-112", not as a number. A consumer that needs
         // it as an integer has to parse it, and the leading minus sign makes the parsed value
         // negative.
         a.Add(new string[] { "VIEW", "title", "account", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-112", "description", "The account table." });
         // Like most rows, this one has "internal" as its custom field type and no record-type
         // pair, so it uses the 9-element layout.
         a.Add(new string[] { "VIEW", "title", "actiontype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The actiontype table." });
         a.Add(new string[] { "VIEW", "title", "activity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The activity table." });
         // addressbook, addressType and address are three separate rows with distinct titles. No
         // row here refers to another, so any relationship between these views is not recorded in
         // this table.
         a.Add(new string[] { "VIEW", "title", "addressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The addressbook table." });
         a.Add(new string[] { "VIEW", "title", "addressType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The addressType table." });
         a.Add(new string[] { "VIEW", "title", "address", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The address table." });
         a.Add(new string[] { "VIEW", "title", "AdmissibilityPackageType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AdmissibilityPackageType table." });
         // The internal flag is the string "true", not a bool. Code that tests it must compare
         // text or parse it.
         a.Add(new string[] { "VIEW", "title", "advintercompanyjournalentry", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The advintercompanyjournalentry table." });
         a.Add(new string[] { "VIEW", "title", "aggregateItemLocation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The aggregateItemLocation table." });
         a.Add(new string[] { "VIEW", "title", "alignOrHide", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The alignOrHide table." });
         a.Add(new string[] { "VIEW", "title", "allocationDetailJournalMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationDetailJournalMap table." });
         a.Add(new string[] { "VIEW", "title", "allocationDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationDetail table." });
         a.Add(new string[] { "VIEW", "title", "AllocationMethod", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AllocationMethod table." });
         // Titles have no length limit here. This row's title and its description both carry the
         // full long name as a literal.
         a.Add(new string[] { "VIEW", "title", "allocationScheduleAllocationDetailGeneralDetailDestination", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationScheduleAllocationDetailGeneralDetailDestination table." });
         a.Add(new string[] { "VIEW", "title", "allocationScheduleAllocationDetailGeneralDetailSource", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationScheduleAllocationDetailGeneralDetailSource table." });
         a.Add(new string[] { "VIEW", "title", "allocationScheduleAllocationDetailJournalMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationScheduleAllocationDetailJournalMap table." });
         a.Add(new string[] { "VIEW", "title", "allocationScheduleAllocationDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationScheduleAllocationDetail table." });
         a.Add(new string[] { "VIEW", "title", "AllocationScheduleDestination", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AllocationScheduleDestination table." });
         a.Add(new string[] { "VIEW", "title", "AllocationScheduleSource", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AllocationScheduleSource table." });
         // allocationschedule comes after its longer allocationSchedule… relatives, following the
         // same order as accountingperiod above. The case also differs, so a case-sensitive prefix
         // test on "allocationSchedule" would not match this row.
         a.Add(new string[] { "VIEW", "title", "allocationschedule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The allocationschedule table." });
         a.Add(new string[] { "VIEW", "title", "amortizationschedule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The amortizationschedule table." });
         a.Add(new string[] { "VIEW", "title", "amortizationtemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The amortizationtemplate table." });
         a.Add(new string[] { "VIEW", "title", "AmortizationType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AmortizationType table." });
         a.Add(new string[] { "VIEW", "title", "ApplicabilityModeType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ApplicabilityModeType table." });
         a.Add(new string[] { "VIEW", "title", "ApplicabilityReasonType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ApplicabilityReasonType table." });
         a.Add(new string[] { "VIEW", "title", "ApplicabilityStatusType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ApplicabilityStatusType table." });
         a.Add(new string[] { "VIEW", "title", "applyDiscountTo", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The applyDiscountTo table." });
         a.Add(new string[] { "VIEW", "title", "ApprovalStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ApprovalStatus table." });
         // The assembly rows below run to assemblyunbuild. The base assemblyitem row comes after
         // its longer assemblyItem… relatives, consistent with the ordering seen earlier.
         a.Add(new string[] { "VIEW", "title", "assemblybuild", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblybuild table." });
         a.Add(new string[] { "VIEW", "title", "assemblyitembom", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyitembom table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemCorrelateditem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemCorrelateditem table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemItemAccountingBookDetail table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemItemQuantityPricingDiscount table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemItemQuantityPricingLevel table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemItemVendor table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemLocations", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemLocations table." });
         // assemblyItemMember and the rows around it use the same 9-element layout with "internal"
         // as the custom field type, so only the title and description differ between them.
         a.Add(new string[] { "VIEW", "title", "assemblyItemMember", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemMember table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemPresentationItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemPresentationItem table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemPrice table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemQuantity table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemSiteCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemSiteCategory table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemSubsidiaryMap table." });
         a.Add(new string[] { "VIEW", "title", "assemblyItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyItemTranslation table." });
         // assemblyitem is all lower case while the rows just above use a capital I. The two
         // spellings are distinct strings for any case-sensitive lookup.
         a.Add(new string[] { "VIEW", "title", "assemblyitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyitem table." });
         a.Add(new string[] { "VIEW", "title", "assemblyunbuild", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The assemblyunbuild table." });
         a.Add(new string[] { "VIEW", "title", "ATPMethodType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ATPMethodType table." });
         a.Add(new string[] { "VIEW", "title", "Attendee", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Attendee table." });
         // The audience rows from here to audienceSubsidiaryMap form six groups of eight:
         // Department, Employee, Group, Partner, Role and Subsidiary. Each group has seven
         // suffixed rows (Client, MassUpdate, Portlet, Restlet, Suitelet, UserEvent, Workflow)
         // followed by the unsuffixed map row, 48 rows in all.
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapClient table." });
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapMassUpdate table." });
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapPortlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapRestlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapSuitelet table." });
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapUserEvent table." });
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMapWorkflow", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMapWorkflow table." });
         // The unsuffixed audienceDepartmentMap row closes the Department group and repeats the
         // group's 9-element layout.
         a.Add(new string[] { "VIEW", "title", "audienceDepartmentMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceDepartmentMap table." });
         // The Employee group starts here with the same seven suffixes in the same order as the
         // Department group.
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapClient table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapMassUpdate table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapPortlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapRestlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapSuitelet table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapUserEvent table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMapWorkflow", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMapWorkflow table." });
         a.Add(new string[] { "VIEW", "title", "audienceEmployeeMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceEmployeeMap table." });
         // The Group group repeats the suffix order. A new suffix would need to be added to each
         // of the six groups by hand, because nothing here generates them.
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapClient table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapMassUpdate table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapPortlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapRestlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapSuitelet table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapUserEvent table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMapWorkflow", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMapWorkflow table." });
         a.Add(new string[] { "VIEW", "title", "audienceGroupMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceGroupMap table." });
         // The Partner group uses the same eight-row pattern, ending with audiencePartnerMap.
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapClient table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapMassUpdate table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapPortlet table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapRestlet table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapSuitelet table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapUserEvent table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMapWorkflow", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMapWorkflow table." });
         a.Add(new string[] { "VIEW", "title", "audiencePartnerMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audiencePartnerMap table." });
         // The Role group uses the same eight-row pattern, ending with audienceRoleMap.
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapClient table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapMassUpdate table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapPortlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapRestlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapSuitelet table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapUserEvent table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMapWorkflow", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMapWorkflow table." });
         a.Add(new string[] { "VIEW", "title", "audienceRoleMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceRoleMap table." });
         // The Subsidiary group is the last audience group. Its closing row,
         // audienceSubsidiaryMap, is the 48th audience row counted from
         // audienceDepartmentMapClient.
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapClient table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapMassUpdate table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapPortlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapRestlet table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapSuitelet table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapUserEvent table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMapWorkflow", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMapWorkflow table." });
         a.Add(new string[] { "VIEW", "title", "audienceSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The audienceSubsidiaryMap table." });
         // AuthenticateDeviceInput and AuthenticateDeviceResult are separate rows with the same
         // flags, so nothing in the row data itself tells an input view from a result view.
         a.Add(new string[] { "VIEW", "title", "AuthenticateDeviceInput", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AuthenticateDeviceInput table." });
         a.Add(new string[] { "VIEW", "title", "AuthenticateDeviceResult", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AuthenticateDeviceResult table." });
         a.Add(new string[] { "VIEW", "title", "AuthenticationField", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The AuthenticationField table." });
         a.Add(new string[] { "VIEW", "title", "automatedclearinghouseaccounttype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The automatedclearinghouseaccounttype table." });
         a.Add(new string[] { "VIEW", "title", "automatedclearinghouse", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The automatedclearinghouse table." });
         // Titles may use abbreviations such as "trx". They are kept verbatim, and a lookup must
         // use the exact text.
         a.Add(new string[] { "VIEW", "title", "balancetrxbysegments", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The balancetrxbysegments table." });
         a.Add(new string[] { "VIEW", "title", "billingaccount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingaccount table." });
         a.Add(new string[] { "VIEW", "title", "billingClassPriceCost", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingClassPriceCost table." });
         a.Add(new string[] { "VIEW", "title", "billingclass", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingclass table." });
         a.Add(new string[] { "VIEW", "title", "BillingMilestone", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BillingMilestone table." });
         // The title and the description text both repeat the name. Changing a title means editing
         // both strings, because the description is not derived from the title.
         a.Add(new string[] { "VIEW", "title", "BillingRateCardPriceMultiForSearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BillingRateCardPriceMultiForSearch table." });
         a.Add(new string[] { "VIEW", "title", "BillingRateCardVersion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BillingRateCardVersion table." });
         a.Add(new string[] { "VIEW", "title", "billingratecard", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingratecard table." });
         a.Add(new string[] { "VIEW", "title", "billingrevenueevent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingrevenueevent table." });
         a.Add(new string[] { "VIEW", "title", "billingScheduleMilestone", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingScheduleMilestone table." });
         a.Add(new string[] { "VIEW", "title", "billingScheduleRecurrencePattern", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingScheduleRecurrencePattern table." });
         a.Add(new string[] { "VIEW", "title", "billingScheduleRecurrence", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingScheduleRecurrence table." });
         a.Add(new string[] { "VIEW", "title", "BillingScheduleType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BillingScheduleType table." });
         // billingschedule follows its billingSchedule… relatives. The casing differs between the
         // base row and the longer names, as with assemblyitem.
         a.Add(new string[] { "VIEW", "title", "billingschedule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billingschedule table." });
         a.Add(new string[] { "VIEW", "title", "billOfDistributionDistributionSource", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The billOfDistributionDistributionSource table." });
         // This row carries record type "-327". It is the only row in the billOfDistribution pair
         // with a record-type pair, so its sibling row above keeps the 9-element layout.
         a.Add(new string[] { "VIEW", "title", "billOfDistribution", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-327", "description", "The billOfDistribution table." });
         a.Add(new string[] { "VIEW", "title", "BillVarianceStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BillVarianceStatus table." });
         a.Add(new string[] { "VIEW", "title", "bintransfer", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bintransfer table." });
         a.Add(new string[] { "VIEW", "title", "binworksheet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The binworksheet table." });
         // bin is an 11-element row with record type "-242", while the neighbouring bintransfer
         // and binworksheet rows have no record type.
         a.Add(new string[] { "VIEW", "title", "bin", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-242", "description", "The bin table." });
         a.Add(new string[] { "VIEW", "title", "blanketPurchaseOrderExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The blanketPurchaseOrderExpenseMachine table." });
         a.Add(new string[] { "VIEW", "title", "blanketpurchaseorder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The blanketpurchaseorder table." });
         a.Add(new string[] { "VIEW", "title", "bomAssembly", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bomAssembly table." });
         a.Add(new string[] { "VIEW", "title", "bomrevisioncomponent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bomrevisioncomponent table." });
         a.Add(new string[] { "VIEW", "title", "bomrevision", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bomrevision table." });
         // bom is added after bomAssembly, bomrevisioncomponent and bomrevision, keeping the
         // pattern of longer names before the shorter base name.
         a.Add(new string[] { "VIEW", "title", "bom", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bom table." });
         a.Add(new string[] { "VIEW", "title", "bonustype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bonustype table." });
         a.Add(new string[] { "VIEW", "title", "bonus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bonus table." });
         a.Add(new string[] { "VIEW", "title", "budgetcategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The budgetcategory table." });
         a.Add(new string[] { "VIEW", "title", "budgetexchangerate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The budgetexchangerate table." });
         a.Add(new string[] { "VIEW", "title", "budgetimport", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BudgetImport table." });
         a.Add(new string[] { "VIEW", "title", "budgetlegacy", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The budgetlegacy table." });
         a.Add(new string[] { "VIEW", "title", "budgetsMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The budgetsMachine table." });
         // budgets follows budgetsMachine. The two titles share a prefix, so a "starts with
         // budgets" test matches both rows.
         a.Add(new string[] { "VIEW", "title", "budgets", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The budgets table." });
         a.Add(new string[] { "VIEW", "title", "bulkownershiptransfer", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bulkownershiptransfer table." });
         a.Add(new string[] { "VIEW", "title", "bundleinstallationscript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The bundleinstallationscript table." });
         a.Add(new string[] { "VIEW", "title", "BusinessEventHandlerFeedDetailType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BusinessEventHandlerFeedDetailType table." });
         a.Add(new string[] { "VIEW", "title", "BusinessEventHandlerFeedStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BusinessEventHandlerFeedStatus table." });
         a.Add(new string[] { "VIEW", "title", "BusinessEventHandler", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BusinessEventHandler table." });
         // The BusinessEvent… rows use PascalCase titles. Their casing differs from nearby
         // lower-case titles such as bundleinstallationscript.
         a.Add(new string[] { "VIEW", "title", "BusinessEventType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The BusinessEventType table." });
         a.Add(new string[] { "VIEW", "title", "button", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The button table." });
         a.Add(new string[] { "VIEW", "title", "CalculateDiscountType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CalculateDiscountType table." });
         // This row's custom field type is "EVENT", and it has no record-type pair, so it has 9
         // elements. Lacking a record type therefore does not imply that the type is "internal".
         // The value at index 6 has to be read to know it.
         a.Add(new string[] { "VIEW", "title", "calendarevent", "other:isinternal", "true", "other:customfieldtype", "EVENT", "description", "The calendarevent table." });
         a.Add(new string[] { "VIEW", "title", "campaignEventResponse", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The campaignEventResponse table." });
         // campaignevent is an 11-element row with record type "-107", while the neighbouring
         // campaign rows are "internal" with 9 elements.
         a.Add(new string[] { "VIEW", "title", "campaignevent", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-107", "description", "The campaignevent table." });
         a.Add(new string[] { "VIEW", "title", "campaignResponseHistoryEntry", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The campaignResponseHistoryEntry table." });
         a.Add(new string[] { "VIEW", "title", "campaignresponse", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The campaignresponse table." });
         a.Add(new string[] { "VIEW", "title", "campaigntemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The campaigntemplate table." });
         a.Add(new string[] { "VIEW", "title", "campaign", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The campaign table." });
         // The Cardholder… rows below are all "internal" with no record type. They differ only in
         // title and description.
         a.Add(new string[] { "VIEW", "title", "CardholderAuthBillAddress", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CardholderAuthBillAddress table." });
         a.Add(new string[] { "VIEW", "title", "CardholderAuthenticationEventList", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CardholderAuthenticationEventList table." });
         a.Add(new string[] { "VIEW", "title", "CardholderAuthenticationEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CardholderAuthenticationEvent table." });
         a.Add(new string[] { "VIEW", "title", "CardholderAuthenticationStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CardholderAuthenticationStatus table." });
         a.Add(new string[] { "VIEW", "title", "cardholderAuthentication", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cardholderAuthentication table." });
         a.Add(new string[] { "VIEW", "title", "CardholderAuthShipAddress", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CardholderAuthShipAddress table." });
         a.Add(new string[] { "VIEW", "title", "CartSortOrder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CartSortOrder table." });
         // Record type "-289" appears on six rows: cashRefundBillingAddress,
         // cashRefundShippingAddress, cashSaleBillingAddress, cashSaleItemShippingAddress,
         // cashSaleShippingAddress and checkPayeeAddress. A record-type value therefore does not
         // identify a single row, and only the title tells them apart.
         a.Add(new string[] { "VIEW", "title", "cashRefundBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The cashRefundBillingAddress table." });
         a.Add(new string[] { "VIEW", "title", "cashRefundPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashRefundPartner table." });
         a.Add(new string[] { "VIEW", "title", "cashRefundSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashRefundSalesTeam table." });
         // This row shares record type "-289" with cashRefundBillingAddress above, giving the same
         // 11-element layout.
         a.Add(new string[] { "VIEW", "title", "cashRefundShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The cashRefundShippingAddress table." });
         a.Add(new string[] { "VIEW", "title", "cashRefundTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashRefundTranPromotion table." });
         // The cashrefund row itself is "internal" with no record type, even though two of its
         // related address rows above carry one. Each row's fields stand on their own.
         a.Add(new string[] { "VIEW", "title", "cashrefund", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashrefund table." });
         a.Add(new string[] { "VIEW", "title", "cashSaleBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The cashSaleBillingAddress table." });
         a.Add(new string[] { "VIEW", "title", "cashSaleGiftCertRedemption", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashSaleGiftCertRedemption table." });
         // cashSaleItemShippingAddress is another "-289" row. The ItemShipping form and the plain
         // ShippingAddress row below are separate entries.
         a.Add(new string[] { "VIEW", "title", "cashSaleItemShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The cashSaleItemShippingAddress table." });
         a.Add(new string[] { "VIEW", "title", "cashSalePartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashSalePartner table." });
         a.Add(new string[] { "VIEW", "title", "cashSaleSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashSaleSalesTeam table." });
         a.Add(new string[] { "VIEW", "title", "cashSaleShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The cashSaleShippingAddress table." });
         a.Add(new string[] { "VIEW", "title", "cashSaleTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashSaleTrackingNumberMap table." });
         a.Add(new string[] { "VIEW", "title", "cashSaleTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashSaleTranPromotion table." });
         // cashsale comes after all its cashSale… relatives, as the base row. Like cashrefund, it
         // has no record type of its own.
         a.Add(new string[] { "VIEW", "title", "cashsale", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cashsale table." });
         // Digits inside a title, as in "category1099misc", are part of the literal string and are
         // not parsed.
         a.Add(new string[] { "VIEW", "title", "category1099misc", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The category1099misc table." });
         a.Add(new string[] { "VIEW", "title", "CcBccRecipient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CcBccRecipient table." });
         a.Add(new string[] { "VIEW", "title", "CenterType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CenterType table." });
         a.Add(new string[] { "VIEW", "title", "ChallengeShopperInput", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ChallengeShopperInput table." });
         a.Add(new string[] { "VIEW", "title", "ChallengeShopperResult", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ChallengeShopperResult table." });
         a.Add(new string[] { "VIEW", "title", "ChallengeWindowSize", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ChallengeWindowSize table." });
         a.Add(new string[] { "VIEW", "title", "Chargebillingmodetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Chargebillingmodetype table." });
         // chargerule carries record type "-276" and charge further down carries "-290". Neither
         // value is shared with any other row in this table.
         a.Add(new string[] { "VIEW", "title", "chargerule", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-276", "description", "The chargerule table." });
         a.Add(new string[] { "VIEW", "title", "ChargeRun", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ChargeRun table." });
         // Chargestagetype and Chargebillingmodetype begin with a capital C while chargeType and
         // chargerule do not. Case-sensitive matching must use the casing exactly as it appears
         // here.
         a.Add(new string[] { "VIEW", "title", "Chargestagetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Chargestagetype table." });
         a.Add(new string[] { "VIEW", "title", "chargeTypeTranslations", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The chargeTypeTranslations table." });
         a.Add(new string[] { "VIEW", "title", "chargeType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The chargeType table." });
         a.Add(new string[] { "VIEW", "title", "Chargeuse", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Chargeuse table." });
         a.Add(new string[] { "VIEW", "title", "charge", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-290", "description", "The charge table." });
         a.Add(new string[] { "VIEW", "title", "CheckExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The CheckExpenseMachine table." });
         // checkPayeeAddress is the sixth and last row in this table with record type "-289".
         a.Add(new string[] { "VIEW", "title", "checkPayeeAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The checkPayeeAddress table." });
         // "check" is a string literal title, so it needs no escaping even though the same word
         // can appear in query syntax.
         a.Add(new string[] { "VIEW", "title", "check", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The check table." });
         a.Add(new string[] { "VIEW", "title", "classification", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The classification table." });
         a.Add(new string[] { "VIEW", "title", "clientscript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The clientscript table." });
         a.Add(new string[] { "VIEW", "title", "cmscontenttype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cmscontenttype table." });
         // The last row appended. After it returns, the list has grown by exactly 200 entries.
         // With an empty list on entry, AccountContextSearch sits at index 0 and this cmscontent
         // row at index 199.
         a.Add(new string[] { "VIEW", "title", "cmscontent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The cmscontent table." });
      }
   }
}
