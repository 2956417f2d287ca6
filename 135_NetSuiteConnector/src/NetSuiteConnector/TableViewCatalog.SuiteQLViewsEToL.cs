/*
 * Appends one catalog entry per SuiteQL table to a caller-supplied list, one entry for each call
 * in the sequence below, running from expenseMachine to laborbasedprojectrevenuerule. Each entry
 * is a flat string array: a leading "VIEW" tag followed by alternating key and value strings.
 * Three local delegates build the arrays so that each table costs one line, and all of them write
 * into the same list through a closure. The list is the only shared state, and entries land in it
 * in exactly the order the calls appear, so reordering calls changes the catalog order callers
 * see.
 */
namespace NetSuiteConnector {
	using System;
	using System.Collections.Generic;
	internal partial class TableViewCatalog {
		/// <summary>
		/// Mutates the given list in place and returns nothing. If views is null, the first
		/// delegate call throws a NullReferenceException and nothing is added. Nothing checks for
		/// duplicates, so calling this twice, or listing a title twice, yields repeated entries.
		/// </summary>
		private static void AddTableViews2(List<string[]> views) {
			// Builds the general nine-element entry: "VIEW" and then four pairs, namely title,
			// other:isinternal (always the string "true"), other:customfieldtype and description.
			// Titles are stored exactly as passed, so casing such as "FXRATEUPDATEZONE" or
			// "FolderType" reaches the catalog unchanged.
			Action<string, string, string> addView = (title, customFieldType, description) =>
				views.Add(new string[] { "VIEW", "title", title, "other:isinternal", "true", "other:customfieldtype", customFieldType, "description", description });
			// Shortcut for the common case, with customfieldtype "internal" and a description
			// derived from the title. For example, addInternal("file") yields
			// {"VIEW","title","file","other:isinternal","true","other:customfieldtype","internal","description","The
			// file table."}.
			Action<string> addInternal = title => addView(title, "internal", "The " + title + " table.");
			// Builds an eleven-element entry instead of going through addView. The customfieldtype
			// is "RECORD", and an extra other:recordtype pair is inserted before description. The
			// record type is kept as the literal string given by the caller and is not parsed as a
			// number.
			Action<string, string> addRecord = (title, recordType) =>
				views.Add(new string[] { "VIEW", "title", title, "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", recordType, "description", "The " + title + " table." });

			// From here on, each line adds exactly one entry. The entry's position in the list
			// follows its position in this sequence.
			addInternal("expenseMachine");
			addInternal("expenseplan");
			addInternal("expensereportpolicy");
			addInternal("expensereport");
			addInternal("fairvalueprice");
			addInternal("FairValueRangePolicy");
			addInternal("FaxTemplate");
			addInternal("FileHits");
			addInternal("file");
			addInternal("financialinstitution");
			addInternal("FirstRunTimeSelect");
			addInternal("fiscalcalendar");
			addInternal("fixedamountprojectrevenuerule");
			addInternal("FolderType");
			addInternal("folder");
			addInternal("ForecastType");
			addInternal("Forecast");
			// formatprofile is the first table in this run that uses the RECORD form, so its entry
			// carries other:recordtype "-553" in addition to the usual pairs.
			addRecord("formatprofile", "-553");
			addInternal("FrequencyType");
			addInternal("FulfillmentChoice");
			addInternal("FulfillmentExceptionType");
			addInternal("FulfillmentRequestType");
			addInternal("fulfillmentrequest");
			addInternal("FXRATEUPDATEZONE");
			addInternal("gatewayNotification");
			addInternal("gatewayTokenFamily");
			addInternal("generalAllocationScheduleJournalCreatedByAllocation");
			addInternal("generalAllocationSchedule");
			addInternal("GeneralDetailDestination");
			addInternal("GeneralDetailSource");
			addInternal("generalizedItem");
			addInternal("GeneralScheduleDestination");
			addInternal("GeneralScheduleSource");
			addInternal("generalTokenPaymentOperationMap");
			addInternal("generaltoken");
			addInternal("genericCampaignEventResponse");
			addInternal("genericCampaignItem");
			addInternal("GenericResourceSubsidiaryRelationship");
			addInternal("genericresource");
			addInternal("GiftCertificateItemAuthorizationCodes");
			addInternal("giftCertificateItemCorrelateditem");
			addInternal("giftCertificateItemPresentationItem");
			addInternal("giftCertificateItemPrice");
			addInternal("giftCertificateItemQuantity");
			addInternal("giftCertificateItemSiteCategory");
			addInternal("giftCertificateItemSubsidiaryMap");
			addInternal("giftCertificateItemTranslation");
			addInternal("giftcertificateitem");
			addInternal("giftcertificate");
			addInternal("glnumberingsequence");
			addInternal("globalaccountmapping");
			addRecord("globalinventoryrelationship", "-550");
			addInternal("goal");
			addInternal("Hcmterminationcategory");
			addInternal("importedemployeeexpensestatus");
			addRecord("importedemployeeexpense", "-902");
			addInternal("InboundShipmentItem");
			addInternal("InboundShipmentLandedCost");
			addRecord("inboundshipment", "-427");
			addInternal("IncoTermType");
			addInternal("IncoTerm");
			addInternal("intercompallocationschedule");
			addInternal("IntercompanyAllocationScheduleAllocationDetailGeneralDetailDestination");
			addInternal("IntercompanyAllocationScheduleAllocationDetailGeneralDetailSource");
			addInternal("IntercompanyAllocationScheduleAllocationDetail");
			addInternal("IntercompanyDestination");
			addInternal("intercompanyjournalentry");
			addInternal("IntercompanySource");
			addInternal("intercompanyTransferOrderLinkedTrackingNumberMap");
			// This is one of several address-like tables that share the record type string "-289".
			// Others include invoiceBillingAddress, itemFulfillmentShippingAddress and
			// jobAddressbookEntityAddress, and all of them use the same value.
			addRecord("intercompanyTransferOrderShippingAddress", "-289");
			addInternal("intercompanyTransferOrderTrackingNumberMap");
			addInternal("intercompanytransferorder");
			addInternal("inventoryadjustment");
			addInternal("inventoryAssignment");
			addInternal("InventoryBalance");
			addInternal("inventorycostrevaluation");
			addInternal("InventoryCostTemplateCostDetail");
			addRecord("InventoryCostTemplate", "-298");
			addInternal("inventorycount");
			addInternal("inventorydetail");
			addInternal("inventoryItemCorrelateditem");
			addInternal("inventoryItemItemAccountingBookDetail");
			addInternal("inventoryItemItemQuantityPricingDiscount");
			addInternal("inventoryItemItemQuantityPricingLevel");
			addInternal("inventoryItemItemVendor");
			addInternal("inventoryItemLocations");
			addInternal("inventoryItemPresentationItem");
			addInternal("inventoryItemPrice");
			addInternal("inventoryItemQuantity");
			addInternal("inventoryItemSiteCategory");
			addInternal("inventoryItemSubsidiaryMap");
			addInternal("inventoryItemTranslation");
			addInternal("inventoryitem");
			addInternal("inventorynumberbin");
			addInternal("InventoryNumberLocation");
			addInternal("inventorynumber");
			addInternal("inventorystatuschange");
			// The title's casing carries into the generated description, so the record entries'
			// descriptions read "The inventorystatus table." and "The InventoryCostTemplate
			// table." respectively.
			addRecord("inventorystatus", "-505");
			addInternal("inventorytransfer");
			addRecord("invoiceBillingAddress", "-289");
			addInternal("invoiceGiftCertRedemption");
			addInternal("invoicegroup");
			addRecord("InvoiceItemShippingAddress", "-289");
			addInternal("invoiceLinkedTrackingNumberMap");
			addInternal("invoicePartner");
			addInternal("invoiceSalesTeam");
			addInternal("invoiceShipGroup");
			addRecord("invoiceShippingAddress", "-289");
			addInternal("invoiceTrackingNumberMap");
			addInternal("invoiceTranPromotion");
			addInternal("invoice");
			addInternal("InvtCommit");
			addInternal("InvtItemPriceHistory");
			addInternal("IPRestrictions");
			addInternal("issueproductversion");
			addInternal("issueproduct");
			addInternal("IssueVersionRelation");
			addInternal("issue");
			addInternal("itemAccountingBookDetail");
			addInternal("itemaccountmapping");
			addInternal("itemBaseSubsidiaryMap");
			addInternal("itembinnumber");
			addInternal("itemBinQuantity");
			addInternal("ItemCollectionCustomerSegmentMap");
			addInternal("itemcollectionitemmap");
			addInternal("ItemCollectionItemSimpleMap");
			addInternal("itemcollection");
			addInternal("itemCorrelatedItem");
			addInternal("ItemDemandPlanDemandplandetail");
			addRecord("itemdemandplan", "-246");
			addInternal("ItemDemandSource");
			addInternal("ItemFulfillmentPackageFedex");
			addInternal("ItemFulfillmentPackageUps");
			addInternal("ItemFulfillmentPackageUsps");
			addInternal("ItemFulfillmentPackage");
			addRecord("itemFulfillmentReturnAddress", "-289");
			addRecord("itemFulfillmentShippingAddress", "-289");
			addInternal("itemfulfillment");
			addInternal("itemGroupMember");
			addInternal("itemGroupSubsidiaryMap");
			addInternal("itemGroupTranslation");
			addInternal("itemgroup");
			// This line calls addView directly rather than addInternal, because the description
			// ("The ItemLocationConfiguration table.") uses different casing from the lowercase
			// title. addInternal would have produced "The itemlocationconfiguration table."
			// instead.
			addView("itemlocationconfiguration", "internal", "The ItemLocationConfiguration table.");
			addInternal("itemMember");
			addInternal("ItemPeriodicLotSizeType");
			addInternal("itemPresentationItem");
			addInternal("itemPrice");
			addInternal("ItemPricingDiscount");
			addInternal("itempricing");
			addInternal("itemprocessfamily");
			addInternal("itemprocessgroup");
			addInternal("itemQuantityPricingDiscount");
			addInternal("itemQuantityPricingLevel");
			addInternal("itemQuantity");
			addInternal("itemreceipt");
			addInternal("itemrevision");
			addInternal("ItemSegmentIncludingSyntheticInclsynthitem");
			addInternal("ItemSegmentItem");
			addInternal("ItemSegmentType");
			addInternal("itemSiteCategory");
			// ItemSource is a RECORD entry with type "-425", which sits between internal entries
			// whose names are close to it.
			addRecord("ItemSource", "-425");
			addInternal("itemSubsidiaryMap");
			addInternal("ItemSubtype");
			addInternal("ItemSupplyLotSizingType");
			addInternal("ItemSupplyPlanOrder");
			addInternal("ItemSupplyPlanPlanningmessage");
			addRecord("itemsupplyplan", "-247");
			addInternal("ItemSupplyType");
			addInternal("itemTranslation");
			addInternal("itemType");
			addInternal("ItemUnit");
			addInternal("itemVendor");
			// item is the only entry in this sequence whose customfieldtype is "ITEM" rather than
			// "internal" or "RECORD". It is added through addView for that reason, with its
			// description written out in full.
			addView("item", "ITEM", "The item table.");
			// The job tables begin here. Only the entity address entry uses the RECORD form, while
			// the remaining job tables use the plain internal form.
			addRecord("jobAddressbookEntityAddress", "-289");
			addInternal("jobAddressbook");
			addInternal("jobBulkMerge");
			addInternal("jobCompanyContact");
			addInternal("JobRequisitionPostingType");
			addInternal("JobRequisitionStatus");
			addInternal("jobResourceJobResourceMap");
			addInternal("JobResourceRole");
			addInternal("jobResources");
			addInternal("jobstatus");
			addInternal("jobtype");
			addInternal("job");
			addInternal("journalentry");
			addInternal("kitItemCorrelateditem");
			addInternal("kitItemItemAccountingBookDetail");
			addInternal("kitItemItemQuantityPricingDiscount");
			addInternal("kitItemItemQuantityPricingLevel");
			addInternal("kitItemMember");
			addInternal("kitItemPresentationItem");
			addInternal("kitItemPrice");
			addInternal("kitItemQuantity");
			addInternal("kitItemSiteCategory");
			addInternal("kitItemSubsidiaryMap");
			addInternal("kitItemTranslation");
			addInternal("kititem");
			addInternal("knowledgeBaseSiteCategoryTranslation");
			// This is the last entry this method appends. After it runs, the list holds every
			// entry from this method after anything that was already in it.
			addInternal("laborbasedprojectrevenuerule");
		}
	}
}
