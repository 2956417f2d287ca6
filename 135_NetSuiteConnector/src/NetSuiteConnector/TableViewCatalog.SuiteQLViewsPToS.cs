/*
 * Builds a fixed catalog of view descriptors by appending one string array per view to a list that
 * the caller supplies. Each array starts with the tag "VIEW" and then holds alternating key and
 * value strings: title, other:isinternal, other:customfieldtype, an optional other:recordtype, and
 * description. Every value is kept as text, including flags and negative numbers, so whatever
 * reads the list does its own parsing. Rows are appended in the order written. The method neither
 * reads nor checks what the list already holds, and it shares no state with anything else.
 */
using System.Collections.Generic;

namespace NetSuiteConnector
{
    internal partial class TableViewCatalog
    {
            /// <summary>
            /// Changes the given list in place and returns nothing, so the caller owns the list and
            /// afterwards sees 200 new rows after any rows it already held. Nothing is cleared or
            /// deduplicated, so a second call on the same list adds every view again. A null list
            /// throws a NullReferenceException at the first Add, before any row is written. The
            /// method is static and uses no instance state, so its output depends only on the
            /// literals below.
            /// </summary>
            private static void AddTableViews(List<string[]> schema)
            {
                // Row layout, traced for this entry: index 0 is the "VIEW" tag, indexes 1 and 2
                // give the title "partnercategory", 3 and 4 set isinternal to "true", 5 and 6 set
                // customfieldtype to "internal", and 7 and 8 carry the description. That is nine
                // elements, an odd count, because the tag stands alone and everything after it
                // comes in pairs. Adding a key without its value would shift every later pair out
                // of step.
                schema.Add(new string[]{"VIEW", "title", "partnercategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The partnercategory table."});
                // Order follows the letters of the title regardless of case: partnercategory,
                // PartnerCompanyContact and partnerContactRole sit next to each other although
                // their capitals differ. A name that other names extend comes after them, so
                // partner itself is listed only once all the longer Partner names are done. The
                // list keeps insertion order, so any reader that depends on position sees exactly
                // this sequence.
                schema.Add(new string[]{"VIEW", "title", "PartnerCompanyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerCompanyContact table."});
                schema.Add(new string[]{"VIEW", "title", "partnerContactRole", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The partnerContactRole table."});
                schema.Add(new string[]{"VIEW", "title", "PartnerSubscriptionMessageHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerSubscriptionMessageHistory table."});
                schema.Add(new string[]{"VIEW", "title", "PartnerSubscriptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerSubscriptions table."});
                schema.Add(new string[]{"VIEW", "title", "PartnerSubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerSubsidiaryRelationship table."});
                schema.Add(new string[]{"VIEW", "title", "PartnerSystem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerSystem table."});
                // This row has customfieldtype "ENTITY" rather than "internal", which shows that
                // the type is written on each row and not filled in from a default. A new row must
                // spell out its own value. The title also keeps its exact letter case, as every
                // title here does, so "partner" and "PartnerSystem" are stored just as written.
                schema.Add(new string[]{"VIEW", "title", "partner", "other:isinternal", "true", "other:customfieldtype", "ENTITY", "description", "The partner table."});
                schema.Add(new string[]{"VIEW", "title", "paycheckjournal", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paycheckjournal table."});
                // paycheck follows paycheckjournal because a name that is a prefix of others comes
                // after them. The same pattern repeats below for paymentcard after
                // paymentcardtoken, paymentitem after paymentItemTranslation, and paymentmethod
                // after paymentMethodVisual. A new row goes after any longer names that begin with
                // its title.
                schema.Add(new string[]{"VIEW", "title", "paycheck", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paycheck table."});
                schema.Add(new string[]{"VIEW", "title", "payItemType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The payItemType table."});
                schema.Add(new string[]{"VIEW", "title", "paymentCardBin", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentCardBin table."});
                schema.Add(new string[]{"VIEW", "title", "paymentCardBrand", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentCardBrand table."});
                schema.Add(new string[]{"VIEW", "title", "paymentCardPaymentOperationMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentCardPaymentOperationMap table."});
                schema.Add(new string[]{"VIEW", "title", "paymentCardTokenPaymentOperationMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentCardTokenPaymentOperationMap table."});
                // paymentcardtoken is placed before paymentcard by the prefix rule described
                // above. Comparing without case, "paymentcardt" and "paymentcard" share their
                // first eleven letters, and the shorter title is the one placed later. Each title
                // is a separate literal, so moving a row changes only its position in the list and
                // not its content.
                schema.Add(new string[]{"VIEW", "title", "paymentcardtoken", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentcardtoken table."});
                schema.Add(new string[]{"VIEW", "title", "paymentcard", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentcard table."});
                schema.Add(new string[]{"VIEW", "title", "paymentEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentEvent table."});
                schema.Add(new string[]{"VIEW", "title", "paymentHandlingMode", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentHandlingMode table."});
                schema.Add(new string[]{"VIEW", "title", "paymentInitiator", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentInitiator table."});
                schema.Add(new string[]{"VIEW", "title", "paymentInstrumentListPaymentOperationMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentInstrumentListPaymentOperationMap table."});
                schema.Add(new string[]{"VIEW", "title", "paymentInstrumentPaymentOperationMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentInstrumentPaymentOperationMap table."});
                schema.Add(new string[]{"VIEW", "title", "paymentInstrumentStateType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentInstrumentStateType table."});
                schema.Add(new string[]{"VIEW", "title", "paymentInstrumentType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentInstrumentType table."});
                // The lower-case paymentinstrument row closes a run of five rows that begin with
                // paymentInstrument and differ in capitals. It has none of the extra keys, so its
                // array has the usual nine elements.
                schema.Add(new string[]{"VIEW", "title", "paymentinstrument", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentinstrument table."});
                schema.Add(new string[]{"VIEW", "title", "paymentItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentItemSubsidiaryMap table."});
                schema.Add(new string[]{"VIEW", "title", "paymentItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentItemTranslation table."});
                schema.Add(new string[]{"VIEW", "title", "paymentitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentitem table."});
                schema.Add(new string[]{"VIEW", "title", "paymentMethodVisual", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentMethodVisual table."});
                schema.Add(new string[]{"VIEW", "title", "paymentmethod", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentmethod table."});
                schema.Add(new string[]{"VIEW", "title", "paymentOperation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentOperation table."});
                schema.Add(new string[]{"VIEW", "title", "paymentResultPreview", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentResultPreview table."});
                schema.Add(new string[]{"VIEW", "title", "paymentStatusReason", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentStatusReason table."});
                schema.Add(new string[]{"VIEW", "title", "paymentStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The paymentStatus table."});
                schema.Add(new string[]{"VIEW", "title", "payrollbatch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The payrollbatch table."});
                schema.Add(new string[]{"VIEW", "title", "payrollItemEmployeeTaxOptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The payrollItemEmployeeTaxOptions table."});
                schema.Add(new string[]{"VIEW", "title", "payrollitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The payrollitem table."});
                schema.Add(new string[]{"VIEW", "title", "pctcompleteprojectrevenuerule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The pctcompleteprojectrevenuerule table."});
                schema.Add(new string[]{"VIEW", "title", "PdfTemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PdfTemplate table."});
                schema.Add(new string[]{"VIEW", "title", "periodendjournal", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The periodendjournal table."});
                schema.Add(new string[]{"VIEW", "title", "permissionLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The permissionLevel table."});
                schema.Add(new string[]{"VIEW", "title", "PermissionType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PermissionType table."});
                // phonecall is one of three rows in this method whose customfieldtype is "EVENT";
                // the other two are projecttask and searchCampaign. Like every row that is not
                // "RECORD", it has no other:recordtype pair, so its array keeps the plain
                // nine-element shape.
                schema.Add(new string[]{"VIEW", "title", "phonecall", "other:isinternal", "true", "other:customfieldtype", "EVENT", "description", "The phonecall table."});
                schema.Add(new string[]{"VIEW", "title", "PickActionInventoryDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PickActionInventoryDetail table."});
                schema.Add(new string[]{"VIEW", "title", "pickstrategy", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The pickstrategy table."});
                schema.Add(new string[]{"VIEW", "title", "picktask", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The picktask table."});
                schema.Add(new string[]{"VIEW", "title", "plannedorderstatustype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The plannedorderstatustype table."});
                schema.Add(new string[]{"VIEW", "title", "plannedorder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The plannedorder table."});
                schema.Add(new string[]{"VIEW", "title", "plannedRevenueType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The plannedRevenueType table."});
                // plannedStandardCostComponents is "internal", while the plannedStandardCost row
                // after it is "RECORD". Two rows whose titles share a stem can still differ in
                // type.
                schema.Add(new string[]{"VIEW", "title", "plannedStandardCostComponents", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The plannedStandardCostComponents table."});
                // This is the first row of the 11-element form. A "RECORD" customfieldtype comes
                // with an extra other:recordtype pair, placed between the customfieldtype pair and
                // the description pair. The value "-249" is stored as a string with its minus
                // sign, so turning it into a number is left to whatever reads the row.
                schema.Add(new string[]{"VIEW", "title", "plannedStandardCost", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-249", "description", "The plannedStandardCost table."});
                schema.Add(new string[]{"VIEW", "title", "planningitemcategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The planningitemcategory table."});
                schema.Add(new string[]{"VIEW", "title", "planningitemgroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The planningitemgroup table."});
                schema.Add(new string[]{"VIEW", "title", "planningrulegroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The planningrulegroup table."});
                schema.Add(new string[]{"VIEW", "title", "planningview", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The planningview table."});
                schema.Add(new string[]{"VIEW", "title", "platformExtensionPluginLibrariesAdvancedRevRec", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The platformExtensionPluginLibrariesAdvancedRevRec table."});
                schema.Add(new string[]{"VIEW", "title", "portlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The portlet table."});
                schema.Add(new string[]{"VIEW", "title", "predictedRiskTrainEvalHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The predictedRiskTrainEvalHistory table."});
                schema.Add(new string[]{"VIEW", "title", "presentationItemType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The presentationItemType table."});
                schema.Add(new string[]{"VIEW", "title", "PreviousTransactionLineLink", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PreviousTransactionLineLink table."});
                schema.Add(new string[]{"VIEW", "title", "PreviousTransactionLink", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PreviousTransactionLink table."});
                schema.Add(new string[]{"VIEW", "title", "pricebook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The pricebook table."});
                schema.Add(new string[]{"VIEW", "title", "pricelevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The pricelevel table."});
                schema.Add(new string[]{"VIEW", "title", "PriceModelType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PriceModelType table."});
                schema.Add(new string[]{"VIEW", "title", "priceplan", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The priceplan table."});
                schema.Add(new string[]{"VIEW", "title", "priceUsingType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The priceUsingType table."});
                schema.Add(new string[]{"VIEW", "title", "pricinggroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The pricinggroup table."});
                schema.Add(new string[]{"VIEW", "title", "pricing", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The pricing table."});
                schema.Add(new string[]{"VIEW", "title", "ProjectBudgetAmount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ProjectBudgetAmount table."});
                schema.Add(new string[]{"VIEW", "title", "projectexpensetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projectexpensetype table."});
                schema.Add(new string[]{"VIEW", "title", "projecticchargerequest", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projecticchargerequest table."});
                schema.Add(new string[]{"VIEW", "title", "projectrevenueruletype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projectrevenueruletype table."});
                schema.Add(new string[]{"VIEW", "title", "ProjectSubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ProjectSubsidiaryRelationship table."});
                schema.Add(new string[]{"VIEW", "title", "projectTaskAssignee", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projectTaskAssignee table."});
                schema.Add(new string[]{"VIEW", "title", "projecttaskassignment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projecttaskassignment table."});
                schema.Add(new string[]{"VIEW", "title", "projectTaskConstraintType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projectTaskConstraintType table."});
                schema.Add(new string[]{"VIEW", "title", "projectTaskPredecessor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projectTaskPredecessor table."});
                // projecttask is an "EVENT" row, yet the projectTask rows listed before it are all
                // "internal". The type belongs to each row and is not shared along a family of
                // titles. As an EVENT row it has nine elements and no recordtype.
                schema.Add(new string[]{"VIEW", "title", "projecttask", "other:isinternal", "true", "other:customfieldtype", "EVENT", "description", "The projecttask table."});
                schema.Add(new string[]{"VIEW", "title", "projectTemplateJobResource", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projectTemplateJobResource table."});
                schema.Add(new string[]{"VIEW", "title", "ProjectTemplateSubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ProjectTemplateSubsidiaryRelationship table."});
                schema.Add(new string[]{"VIEW", "title", "projecttemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The projecttemplate table."});
                schema.Add(new string[]{"VIEW", "title", "ProjectTimeApprovalType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ProjectTimeApprovalType table."});
                schema.Add(new string[]{"VIEW", "title", "promocodediscounttype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promocodediscounttype table."});
                schema.Add(new string[]{"VIEW", "title", "promotionCodeCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotionCodeCampaigns table."});
                schema.Add(new string[]{"VIEW", "title", "promotionCodeCouponInstances", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotionCodeCouponInstances table."});
                schema.Add(new string[]{"VIEW", "title", "promotionCodeCurrency", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotionCodeCurrency table."});
                schema.Add(new string[]{"VIEW", "title", "promotionCodeItems", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotionCodeItems table."});
                schema.Add(new string[]{"VIEW", "title", "promotioncodelocationmap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotioncodelocationmap table."});
                schema.Add(new string[]{"VIEW", "title", "promotionCodePartnerMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotionCodePartnerMap table."});
                schema.Add(new string[]{"VIEW", "title", "promotionCodeWebsiteMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The promotionCodeWebsiteMap table."});
                // promotioncode carries its own record type, "-121", so the other:recordtype value
                // differs from row to row. In this method the pair appears only on "RECORD" rows:
                // -249 on plannedStandardCost, -121 here, and -289 on the address rows further
                // down.
                schema.Add(new string[]{"VIEW", "title", "promotioncode", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-121", "description", "The promotioncode table."});
                schema.Add(new string[]{"VIEW", "title", "prospect", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The prospect table."});
                schema.Add(new string[]{"VIEW", "title", "publishedSavedSearchPresItemPresCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The publishedSavedSearchPresItemPresCategory table."});
                schema.Add(new string[]{"VIEW", "title", "publishedSavedSearchSiteCategoryTagSubstitution", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The publishedSavedSearchSiteCategoryTagSubstitution table."});
                // This is the longest title in the method, 63 characters. Nothing here limits or
                // checks the length of a title, so a long name goes into the list unchanged.
                schema.Add(new string[]{"VIEW", "title", "publishedSavedSearchSiteCategoryTranslationPublishedSavedSearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The publishedSavedSearchSiteCategoryTranslationPublishedSavedSearch table."});
                schema.Add(new string[]{"VIEW", "title", "publishedSavedSearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The publishedSavedSearch table."});
                schema.Add(new string[]{"VIEW", "title", "purchasecontract", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The purchasecontract table."});
                // Here "-289" appears for the first time. The same string is reused on several
                // billing and shipping address rows below, so the record type does not identify
                // one view. Anything that has to tell rows apart must use the title.
                schema.Add(new string[]{"VIEW", "title", "purchaseOrderBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The purchaseOrderBillingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "purchaseOrderExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The purchaseOrderExpenseMachine table."});
                schema.Add(new string[]{"VIEW", "title", "purchaseOrderShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The purchaseOrderShippingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "purchaseOrderTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The purchaseOrderTrackingNumberMap table."});
                // purchaseorder is "internal", while its purchaseOrderBillingAddress and
                // purchaseOrderShippingAddress rows above are "RECORD" with a recordtype. A row's
                // type is not taken from the title it extends.
                schema.Add(new string[]{"VIEW", "title", "purchaseorder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The purchaseorder table."});
                schema.Add(new string[]{"VIEW", "title", "purchaseRequisitionTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The purchaseRequisitionTrackingNumberMap table."});
                schema.Add(new string[]{"VIEW", "title", "purchaserequisition", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The purchaserequisition table."});
                schema.Add(new string[]{"VIEW", "title", "quantityPricingScheduleLevelEdit", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The quantityPricingScheduleLevelEdit table."});
                schema.Add(new string[]{"VIEW", "title", "quantityPricingScheduleLevelSpreadsheet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The quantityPricingScheduleLevelSpreadsheet table."});
                schema.Add(new string[]{"VIEW", "title", "quantityPricingSchedule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The quantityPricingSchedule table."});
                schema.Add(new string[]{"VIEW", "title", "Quota", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Quota table."});
                schema.Add(new string[]{"VIEW", "title", "ratableeventpurpose", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ratableeventpurpose table."});
                schema.Add(new string[]{"VIEW", "title", "reallocateitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The reallocateitem table."});
                schema.Add(new string[]{"VIEW", "title", "receiveinboundshipment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The receiveinboundshipment table."});
                schema.Add(new string[]{"VIEW", "title", "RecentRecord", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The RecentRecord table."});
                schema.Add(new string[]{"VIEW", "title", "redeemedAtTransaction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The redeemedAtTransaction table."});
                schema.Add(new string[]{"VIEW", "title", "reforecastMethod", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The reforecastMethod table."});
                schema.Add(new string[]{"VIEW", "title", "reportingSection", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The reportingSection table."});
                schema.Add(new string[]{"VIEW", "title", "requestForQuoteItemItemPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The requestForQuoteItemItemPricingDiscount table."});
                schema.Add(new string[]{"VIEW", "title", "requestForQuoteItemItemPricing", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The requestForQuoteItemItemPricing table."});
                schema.Add(new string[]{"VIEW", "title", "resourceAllocationType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The resourceAllocationType table."});
                schema.Add(new string[]{"VIEW", "title", "resourceallocation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The resourceallocation table."});
                schema.Add(new string[]{"VIEW", "title", "resourceGroupMembers", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The resourceGroupMembers table."});
                schema.Add(new string[]{"VIEW", "title", "resourceGroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The resourceGroup table."});
                schema.Add(new string[]{"VIEW", "title", "restlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The restlet table."});
                schema.Add(new string[]{"VIEW", "title", "retirementplancontributiontype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The retirementplancontributiontype table."});
                schema.Add(new string[]{"VIEW", "title", "retirementplantype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The retirementplantype table."});
                // returnAuthorizationBillingAddress uses the same "RECORD"/"-289" pair as the
                // purchase order address rows. Its partner, sales team and promotion rows keep the
                // nine-element "internal" form, so within one family some arrays have 11 elements
                // and others 9.
                schema.Add(new string[]{"VIEW", "title", "returnAuthorizationBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The returnAuthorizationBillingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "returnAuthorizationPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The returnAuthorizationPartner table."});
                schema.Add(new string[]{"VIEW", "title", "returnAuthorizationSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The returnAuthorizationSalesTeam table."});
                schema.Add(new string[]{"VIEW", "title", "returnAuthorizationShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The returnAuthorizationShippingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "returnAuthorizationTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The returnAuthorizationTranPromotion table."});
                schema.Add(new string[]{"VIEW", "title", "returnauthorization", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The returnauthorization table."});
                // The title is "revenueArrangement" but the description says "RevenueArrangement".
                // The description is separate text, not built from the title. Renaming a view
                // means editing both strings, and the description cannot serve as a case-exact
                // copy of the title.
                schema.Add(new string[]{"VIEW", "title", "revenueArrangement", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The RevenueArrangement table."});
                // revenueCommitmentBillingAddress is "internal" with no recordtype, while
                // revenueCommitmentShippingAddress further down is "RECORD" with "-289". Types are
                // given row by row, so an address-style title does not by itself show which form
                // its array takes.
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentBillingAddress", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentBillingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentPartner table."});
                // The revenueCommitmentReversal rows fall between revenueCommitmentPartner and
                // revenueCommitmentSalesTeam. Worked through: after the shared "revenuecommitment"
                // the next letters are "p", "r" and "s", in that order. Two of these reversal
                // rows, billing and shipping address, carry "-289".
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentReversalBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The revenueCommitmentReversalBillingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentReversalPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentReversalPartner table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentReversalSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentReversalSalesTeam table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentReversalShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The revenueCommitmentReversalShippingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentReversalTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentReversalTrackingNumberMap table."});
                // revenuecommitmentreversal comes after the six longer names that start with it,
                // and revenuecommitment comes after revenueCommitmentTrackingNumberMap. Both
                // follow the prefix rule. The two base rows are plain "internal" nine-element
                // arrays.
                schema.Add(new string[]{"VIEW", "title", "revenuecommitmentreversal", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenuecommitmentreversal table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentSalesTeam table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The revenueCommitmentShippingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "revenueCommitmentTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueCommitmentTrackingNumberMap table."});
                schema.Add(new string[]{"VIEW", "title", "revenuecommitment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenuecommitment table."});
                schema.Add(new string[]{"VIEW", "title", "revenueContractSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueContractSalesTeam table."});
                schema.Add(new string[]{"VIEW", "title", "revenueElementSourceType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenueElementSourceType table."});
                // RevenueElement starts with a capital while revenueElementSourceType does not,
                // yet the shorter name still comes second. Capitals have no effect on where a row
                // is placed.
                schema.Add(new string[]{"VIEW", "title", "RevenueElement", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The RevenueElement table."});
                schema.Add(new string[]{"VIEW", "title", "revenuePlanSource", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenuePlanSource table."});
                schema.Add(new string[]{"VIEW", "title", "revenuePlanStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenuePlanStatus table."});
                schema.Add(new string[]{"VIEW", "title", "revenuePlanType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revenuePlanType table."});
                schema.Add(new string[]{"VIEW", "title", "RevenuePlan", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The RevenuePlan table."});
                schema.Add(new string[]{"VIEW", "title", "revRecAmountSourceType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revRecAmountSourceType table."});
                schema.Add(new string[]{"VIEW", "title", "revRecChangeImpactType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revRecChangeImpactType table."});
                schema.Add(new string[]{"VIEW", "title", "revRecDateSourceType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revRecDateSourceType table."});
                schema.Add(new string[]{"VIEW", "title", "revRecEventPRevRule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revRecEventPRevRule table."});
                schema.Add(new string[]{"VIEW", "title", "revRecEventTranLine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revRecEventTranLine table."});
                schema.Add(new string[]{"VIEW", "title", "revRecRecurrenceType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revRecRecurrenceType table."});
                // revrecschedule comes after revRecRecurrenceType. Without case, the two match up
                // to "revrec", and then "r" sorts before "s". Such comparisons ignore capitals.
                schema.Add(new string[]{"VIEW", "title", "revrecschedule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revrecschedule table."});
                schema.Add(new string[]{"VIEW", "title", "revrectemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The revrectemplate table."});
                // The title "rolepermissions" is lower case, but the description says
                // "RolePermissions", and rolerestrictions below is the same. Any reader that
                // matches a title must compare against the title value, not the description.
                schema.Add(new string[]{"VIEW", "title", "rolepermissions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The RolePermissions table."});
                schema.Add(new string[]{"VIEW", "title", "rolerestrictions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The RoleRestrictions table."});
                // role follows rolepermissions and rolerestrictions because those two names extend
                // it.
                schema.Add(new string[]{"VIEW", "title", "role", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The role table."});
                schema.Add(new string[]{"VIEW", "title", "saleschannel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The saleschannel table."});
                schema.Add(new string[]{"VIEW", "title", "salesInvoiced", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesInvoiced table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The salesOrderBillingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrdered", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrdered table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderGiftCertRedemption", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrderGiftCertRedemption table."});
                // salesOrderItemShippingAddress is one of the three sales order address rows that
                // use "RECORD" with "-289". The others are salesOrderBillingAddress above and
                // salesOrderShippingAddress below. Each row repeats the pair in full, so changing
                // the value means editing every row that carries it.
                schema.Add(new string[]{"VIEW", "title", "salesOrderItemShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The salesOrderItemShippingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderLinkedTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrderLinkedTrackingNumberMap table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrderPartner table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrderSalesTeam table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderShipGroup", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrderShipGroup table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The salesOrderShippingAddress table."});
                schema.Add(new string[]{"VIEW", "title", "salesOrderTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesOrderTranPromotion table."});
                // salesorder ends the salesOrder run after every longer name that begins with it,
                // such as salesOrdered and salesOrderTranPromotion. It is a nine-element
                // "internal" row.
                schema.Add(new string[]{"VIEW", "title", "salesorder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesorder table."});
                schema.Add(new string[]{"VIEW", "title", "salesrole", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salesrole table."});
                schema.Add(new string[]{"VIEW", "title", "salestaxitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The salestaxitem table."});
                // This description puts spaces between words ("Scheduled Script Instance") while
                // the title does not, so description text is free-form and does not follow the
                // title.
                schema.Add(new string[]{"VIEW", "title", "scheduledscriptinstance", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Scheduled Script Instance table."});
                schema.Add(new string[]{"VIEW", "title", "scheduledscript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The Scheduled Script table."});
                schema.Add(new string[]{"VIEW", "title", "schedulingMethod", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The schedulingMethod table."});
                schema.Add(new string[]{"VIEW", "title", "scriptButton", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptButton table."});
                schema.Add(new string[]{"VIEW", "title", "scriptcustomrecordtype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptcustomrecordtype table."});
                // This row lists the other:customfieldtype pair before other:isinternal. The two
                // pairs are swapped compared with every other row, so index 3 here holds
                // "other:customfieldtype" and not "other:isinternal". These rows only keep their
                // meaning as key and value pairs. Code that edits or reads them must not assume a
                // given key sits at a fixed index.
                schema.Add(new string[]{"VIEW", "title", "scriptdeployment", "other:customfieldtype", "internal", "other:isinternal", "true", "description", "The Script Deployment table."});
                schema.Add(new string[]{"VIEW", "title", "scriptEventType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptEventType table."});
                schema.Add(new string[]{"VIEW", "title", "scriptExecutionContextMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptExecutionContextMapClient table."});
                schema.Add(new string[]{"VIEW", "title", "scriptExecutionContextMapUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptExecutionContextMapUserEvent table."});
                schema.Add(new string[]{"VIEW", "title", "scriptExecutionContextMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptExecutionContextMap table."});
                schema.Add(new string[]{"VIEW", "title", "scriptFieldType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptFieldType table."});
                schema.Add(new string[]{"VIEW", "title", "scriptLocalizationContextMapClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptLocalizationContextMapClient table."});
                schema.Add(new string[]{"VIEW", "title", "scriptLocalizationContextMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptLocalizationContextMap table."});
                schema.Add(new string[]{"VIEW", "title", "scriptMethods", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptMethods table."});
                schema.Add(new string[]{"VIEW", "title", "scriptNoteType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptNoteType table."});
                schema.Add(new string[]{"VIEW", "title", "scriptPortletType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptPortletType table."});
                // scriptrecordtype comes after scriptPortletType because, after the shared
                // "script", "r" sorts after "p" when case is ignored. scriptcustomrecordtype above
                // sorts early for the same reason.
                schema.Add(new string[]{"VIEW", "title", "scriptrecordtype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptrecordtype table."});
                schema.Add(new string[]{"VIEW", "title", "scriptStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptStatus table."});
                schema.Add(new string[]{"VIEW", "title", "scriptType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptType table."});
                schema.Add(new string[]{"VIEW", "title", "scriptVersion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The scriptVersion table."});
                schema.Add(new string[]{"VIEW", "title", "searchCampaignItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The searchCampaignItem table."});
                // searchCampaign is an "EVENT" row, while searchCampaignItem just before it is
                // "internal". That follows the pattern that longer names come first and that each
                // row states its own type.
                schema.Add(new string[]{"VIEW", "title", "searchCampaign", "other:isinternal", "true", "other:customfieldtype", "EVENT", "description", "The searchCampaign table."});
                schema.Add(new string[]{"VIEW", "title", "sentemailrecipient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The sentemailrecipient table."});
                // sentEmail is the last row, after sentemailrecipient, which extends it. No end
                // marker or count is appended, so a reader finds the end of these views only by
                // the list's length.
                schema.Add(new string[]{"VIEW", "title", "sentEmail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The sentEmail table."});
            }
    }
}
