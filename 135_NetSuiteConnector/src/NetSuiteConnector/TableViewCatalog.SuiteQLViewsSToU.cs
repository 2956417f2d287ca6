/*
 * Appends one metadata row per SuiteQL view to a caller-supplied list, covering views named from
 * serializedassemblyitem through undeliveredEmail. Each row is a flat string array: a leading
 * "VIEW" marker, then key and value strings in alternation for title, internal flag, custom field
 * type, an optional record type, and description. The method only calls Add on the list it is
 * handed, so rows land after whatever the list already holds, in source order. It keeps no state
 * of its own. Being private, it can only be reached from code inside TableViewCatalog.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector
{
	internal partial class TableViewCatalog
	{
		/// <summary>
		/// Mutates the list it is given and returns nothing. It neither clears the list nor checks
		/// for existing titles, so calling it twice on one list adds every row twice. A null
		/// argument throws NullReferenceException at the first Add, before any row is added, so no
		/// partial rows are left behind in that case.
		/// </summary>
		private static void AddTableEntries2(List<string[]> tables)
		{
			// Layout of a nine-element row: [0] is the "VIEW" marker, then pairs start at index 1.
			// Here [1]="title" and [2]="serializedassemblyitem"; [3]/[4] hold the internal flag;
			// [5]/[6] hold the field type; [7]/[8] hold the description. Keys sit at odd indices
			// and their values at the next even index.
			tables.Add(new [] {
                "VIEW",
                "title",
                "serializedassemblyitem",
                "other:isinternal",
                "true",
                "other:customfieldtype",
                "internal",
                "description",
                "The serializedassemblyitem table."
            });
			// The internal flag is the string "true", not a bool. Every row in this method carries
			// it with that same value, so a row added here with any other text would be the only
			// one of its kind in this list.
			tables.Add(new [] {
                "VIEW",
                "title",
                "serializedinventoryitem",
                "other:isinternal",
                "true",
                "other:customfieldtype",
                "internal",
                "description",
                "The serializedinventoryitem table."
            });
			// Starts the serviceItem family, whose titles use mixed case exactly as written. The
			// description is a separate literal that repeats the title text rather than being
			// built from it, so renaming the title does not change the description.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemBillingRate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemBillingRate table."
			});
			// The title keeps the lowercase "item" in "Correlateditem". The method does no case
			// folding, so the string stored in the list is exactly the literal given here.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemCorrelateditem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemCorrelateditem table."
			});
			// Rows of one family sit together because the list keeps insertion order. The suffixes
			// here run in alphabetical order: BillingRate, Correlateditem,
			// ItemAccountingBookDetail and so on.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemItemAccountingBookDetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemItemAccountingBookDetail table."
			});
			// One of two quantity-pricing views for serviceItem. The Discount row precedes the
			// Level row because "D" sorts before "L".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemItemQuantityPricingDiscount",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemItemQuantityPricingDiscount table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemItemQuantityPricingLevel",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemItemQuantityPricingLevel table."
			});
			// Value at index 6 is "internal" for this row, as for most rows here. Rows marked
			// "internal" never carry the extra record-type pair, so they keep the nine-element
			// length.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemItemVendor",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemItemVendor table."
			});
			// Part of the serviceItem sub-view run. This family has 13 prefixed rows, from
			// BillingRate to Translation, before the bare base-name row.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemPresentationItem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemPresentationItem table."
			});
			// A plain nine-element row. The description is always the last value in a row,
			// whichever length the row has, so it can be found at the final index.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemPrice",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemPrice table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemQuantity",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemQuantity table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemSiteCategory",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemSiteCategory table."
			});
			// Subsidiary-map views recur for several item families in this method: serviceItem,
			// servicePurchaseItem, serviceResaleItem, serviceSaleItem and subtotalItem each have
			// one.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemSubsidiaryMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemSubsidiaryMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemTaskTemplate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemTaskTemplate table."
			});
			// Last prefixed serviceItem row. The bare "serviceitem" row follows it, so the base
			// name comes after its longer variants rather than before them.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceItemTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceItemTranslation table."
			});
			// Base row for the family, placed after the 13 serviceItem sub-views. The same pattern
			// repeats for shipitem, sitecategory, storeTab, subscription, subsidiary, task, topic,
			// transaction and others below. Inserting a new sub-view therefore goes before the
			// base row, not after it.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceitem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceitem table."
			});
			// The servicePurchaseItem family has only four rows: ItemAccountingBookDetail,
			// ItemVendor, SubsidiaryMap and Translation. It has no bare base-name row in this
			// list.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"servicePurchaseItemItemAccountingBookDetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The servicePurchaseItemItemAccountingBookDetail table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"servicePurchaseItemItemVendor",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The servicePurchaseItemItemVendor table."
			});
			// Third of the four servicePurchaseItem rows. It follows the same nine-element layout
			// with field type "internal".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"servicePurchaseItemSubsidiaryMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The servicePurchaseItemSubsidiaryMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"servicePurchaseItemTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The servicePurchaseItemTranslation table."
			});
			// Starts the serviceResaleItem family. It has the same 13 suffixes as serviceItem, in
			// the same order, but again no bare base-name row.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemBillingRate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemBillingRate table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemCorrelateditem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemCorrelateditem table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemItemAccountingBookDetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemItemAccountingBookDetail table."
			});
			// Discount-before-Level order is repeated here, matching the serviceItem rows, so the
			// families stay aligned suffix by suffix.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemItemQuantityPricingDiscount",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemItemQuantityPricingDiscount table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemItemQuantityPricingLevel",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemItemQuantityPricingLevel table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemItemVendor",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemItemVendor table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemPresentationItem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemPresentationItem table."
			});
			// The Price suffix falls between PresentationItem and Quantity, because "Pres" <
			// "Pric" < "Q" in alphabetical order.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemPrice",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemPrice table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemQuantity",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemQuantity table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemSiteCategory",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemSiteCategory table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemSubsidiaryMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemSubsidiaryMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemTaskTemplate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemTaskTemplate table."
			});
			// Last serviceResaleItem row. The next family is serviceSaleItem, because "Resale"
			// sorts before "Sale".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceResaleItemTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceResaleItemTranslation table."
			});
			// The serviceSaleItem family has 11 rows. Unlike the serviceItem and serviceResaleItem
			// families, it has no BillingRate and no ItemVendor suffix. To add one, insert it at
			// its alphabetical slot to keep the family in order.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemCorrelateditem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemCorrelateditem table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemItemAccountingBookDetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemItemAccountingBookDetail table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemItemQuantityPricingDiscount",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemItemQuantityPricingDiscount table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemItemQuantityPricingLevel",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemItemQuantityPricingLevel table."
			});
			// The ItemVendor slot between QuantityPricingLevel and PresentationItem is empty in
			// this family, so PresentationItem follows the Level row directly.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemPresentationItem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemPresentationItem table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemPrice",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemPrice table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemQuantity",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemQuantity table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemSiteCategory",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemSiteCategory table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemSubsidiaryMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemSubsidiaryMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemTaskTemplate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemTaskTemplate table."
			});
			// Last "se…" row. The list then moves to "sh…" titles.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"serviceSaleItemTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The serviceSaleItemTranslation table."
			});
			// Sorting ignores case. An ordinal comparison would put capital 'S' (code 83) ahead of
			// every lowercase 's' (code 115), which would move ShipGroup above all the "service"
			// rows. Here "se" < "sh" decides, as a case-insensitive order would.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipGroup",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipGroup table."
			});
			// First of four ShipItem sub-views: FreeShippingItem, HandlingRate, ShippingRate and
			// Translation. The lowercase base "shipitem" follows them.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipItemFreeShippingItem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipItemFreeShippingItem table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipItemHandlingRate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipItemHandlingRate table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipItemShippingRate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipItemShippingRate table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipItemTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipItemTranslation table."
			});
			// Base row, stored in lowercase while its sub-views above use capitals. Titles are not
			// normalised, so the two spellings coexist as separate strings.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"shipitem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The shipitem table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipmentPackage",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipmentPackage table."
			});
			// "ShipperPackageTypeCode" sorts after "ShipmentPackage" because 'p' follows 'm' at
			// the fifth letter, ignoring case.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShipperPackageTypeCode",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShipperPackageTypeCode table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"shippingMethodRuleRelation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The shippingMethodRuleRelation table."
			});
			// "ShippingPackage" follows "shippingMethodRuleRelation" because "M" < "P" after the
			// common "shipping" prefix, compared without regard to case.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShippingPackage",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShippingPackage table."
			});
			// The line-level cart view precedes the bare "shoppingcart" row, the same
			// longer-before-shorter pattern as the service families.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ShoppingCartLine",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ShoppingCartLine table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"shoppingcart",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The shoppingcart table."
			});
			// Starts eight siteAudience sub-views, Customer through Vendor. The bare siteAudience
			// row comes after them.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceCustomer",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceCustomer table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceDepartment",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceDepartment table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceEmployee",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceEmployee table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceGroup",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceGroup table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudiencePartner",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudiencePartner table."
			});
			// One of the siteAudience rows. Each uses the default layout, so none carries a record
			// type.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceRole",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceRole table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceSubsidiary",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceSubsidiary table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudienceVendor",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudienceVendor table."
			});
			// Base row closing the siteAudience group, placed after all eight suffixed titles.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteAudience",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteAudience table."
			});
			// Starts four siteCategory sub-views. The bare "sitecategory" row follows at the end
			// of the group.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteCategoryPresItemPresCategory",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteCategoryPresItemPresCategory table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteCategoryTagSubstitution",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteCategoryTagSubstitution table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteCategoryTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteCategoryTranslation table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"siteCategoryType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The siteCategoryType table."
			});
			// Base row stored in lowercase, after its mixed-case sub-views. Exact text matters to
			// anything that compares titles, since this method changes none of them.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"sitecategory",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The sitecategory table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"sitetheme",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The sitetheme table."
			});
			// Same nine-element shape and "internal" type as its neighbours. Only the title and
			// description literals differ between such rows.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"softDescriptor",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The softDescriptor table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"soldOnTransaction",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The soldOnTransaction table."
			});
			// Two solution map rows come before the bare "solution" row, continuing the
			// sub-views-first order.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"solutionSolutionMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The solutionSolutionMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"solutiontopicmap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The solutiontopicmap table."
			});
			// First row whose field type is "EVENT" rather than "internal". Only three rows here
			// use it: solution, supportcase and task. The row still has nine elements, because
			// only "RECORD" rows add a record-type pair.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"solution",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"EVENT",
				"description",
				"The solution table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"specialAccountType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The specialAccountType table."
			});
			// Title stored fully lowercase, while the next row mixes case. Ordering still treats
			// them as the same letters: "standardcostd" < "standardcostv".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"standardcostdefaulttype",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The standardcostdefaulttype table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"standardCostVersionLocationMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The standardCostVersionLocationMap table."
			});
			// First eleven-element row. Field type "RECORD" brings an extra pair, so
			// [7]="other:recordtype" and [8]="-248", and the description moves from [8] to [10].
			// Code that expects the description at a fixed index would read the record type for
			// this row. The record-type value is a string, minus sign included, not an int.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"standardCostVersion",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-248",
				"description",
				"The standardCostVersion table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"statisticaljournalentry",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The statisticaljournalentry table."
			});
			// A nine-element row again, so the record-type pair appears only where the field type
			// is "RECORD". Across this method that holds for all 17 RECORD rows and no others.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"statisticalScheduleDetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The statisticalScheduleDetail table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"statustype",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The statustype table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"stockBehaviorType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The stockBehaviorType table."
			});
			// Another default row. The field-type value decides whether the row carries one more
			// key/value pair, and for "internal" it does not.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"storepickupfulfillment",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The storepickupfulfillment table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"storeTabPresItem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The storeTabPresItem table."
			});
			// Long composite title, stored as one literal. The array layout does not depend on
			// title length.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"storeTabSiteCategoryTranslationStoreTab",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The storeTabSiteCategoryTranslationStoreTab table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"storeTabTagSubstitution",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The storeTabTagSubstitution table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"storeTabType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The storeTabType table."
			});
			// Base storeTab row, after its four suffixed views (PresItem,
			// SiteCategoryTranslationStoreTab, TagSubstitution, Type).
			tables.Add(new []
			{
				"VIEW",
				"title",
				"storeTab",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The storeTab table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"sublist",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The sublist table."
			});
			// Starts the subscription block. The sub-views with longer names precede the bare
			// "subscription" row at its end.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionChangeOrderNewLine",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionChangeOrderNewLine table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionchangeorder",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionchangeorder table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionLineStatus",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionLineStatus table."
			});
			// "subscriptionline" follows "subscriptionLineStatus", so the base again comes after
			// its longer variant despite the differing case.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionline",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionline table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionMessageType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionMessageType table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionPlanSubsidiaryMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionPlanSubsidiaryMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionplan",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionplan table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionstatus",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionstatus table."
			});
			// "subscriptiontermunit" sits before "subscriptionterm", the same longer-first
			// ordering.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptiontermunit",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptiontermunit table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscriptionterm",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscriptionterm table."
			});
			// Bare subscription row closing the block. It is still typed "internal", so it carries
			// no record type.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subscription",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subscription table."
			});
			// RECORD row with record type "-289". This exact value appears in 12 rows in this
			// method: three Subsidiary address views, eight transaction address views and one
			// transfer-order address view. The record-type value therefore does not identify a row
			// on its own; the title does.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SubsidiaryMainAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The SubsidiaryMainAddress table."
			});
			// Same "-289" record type as the row above. The two rows differ only in title and
			// description.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SubsidiaryReturnAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The SubsidiaryReturnAddress table."
			});
			// Lowercase "subsidiarysettings" falls between the capitalised address rows.
			// Case-insensitive order puts "subsidiaryr" < "subsidiarys" < "subsidiarysh".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subsidiarysettings",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subsidiarysettings table."
			});
			// Third Subsidiary address row with "-289". Its layout is identical to the two above:
			// the description sits at index 10.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SubsidiaryShippingAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The SubsidiaryShippingAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subsidiaryTaxRegistration",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subsidiaryTaxRegistration table."
			});
			// Title is all capitals. The method applies no case folding, so this exact spelling is
			// what ends up in the list.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SUBSIDIARYTRANSLATION",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SUBSIDIARYTRANSLATION table."
			});
			// Base subsidiary row, typed RECORD with record type "-117". Its address sub-views
			// carry "-289" instead, so a sub-view does not take the base row's record type.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subsidiary",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-117",
				"description",
				"The subsidiary table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subtotalItemSubsidiaryMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subtotalItemSubsidiaryMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subtotalItemTranslation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subtotalItemTranslation table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"subtotalitem",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The subtotalitem table."
			});
			// Default nine-element row, placed alphabetically after the "subtotal" group.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"suitelet",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The suitelet table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SuiteScriptDetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SuiteScriptDetail table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supplyChainSnapshotDetails",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supplyChainSnapshotDetails table."
			});
			// RECORD with "-901", listed before its base row. The base "supplychainsnapshot" below
			// uses "-522", another case where parent and child record types differ.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supplychainsnapshotsimulation",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-901",
				"description",
				"The supplychainsnapshotsimulation table."
			});
			// RECORD row with record type "-522". Eleven elements, so the description is at index
			// 10.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supplychainsnapshot",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-522",
				"description",
				"The supplychainsnapshot table."
			});
			// "supplychangeorderstatus" follows "supplychainsnapshot" because 'i' < 'n' at the
			// ninth letter, "supplychai" against "supplychan".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supplychangeorderstatus",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supplychangeorderstatus table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supplychangeorder",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supplychangeorder table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supplyplandefinition",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supplyplandefinition table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SupplyReplenishmentType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SupplyReplenishmentType table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supportCaseEscalateHist",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supportCaseEscalateHist table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supportCaseEscalateToMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supportCaseEscalateToMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supportCaseMediaItemMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supportCaseMediaItemMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supportCaseSolutionMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The supportCaseSolutionMap table."
			});
			// Second of the three "EVENT" rows. Like solution, it keeps the nine-element layout.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"supportcase",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"EVENT",
				"description",
				"The supportcase table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SystemEmailTemplate",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SystemEmailTemplate table."
			});
			// "SystemNote2" sorts before "systemNoteContextType" because the digit '2' precedes
			// any letter, ignoring case.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SystemNote2",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SystemNote2 table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"systemNoteContextType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The systemNoteContextType table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SystemNoteField",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SystemNoteField table."
			});
			// Base SystemNote row after its sub-views SystemNote2, systemNoteContextType and
			// SystemNoteField.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"SystemNote",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The SystemNote table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"tag",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The tag table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TaskCompanyMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TaskCompanyMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TaskContactMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TaskContactMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TaskEventFile",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TaskEventFile table."
			});
			// Third and last "EVENT" row. The three Task sub-views above are typed "internal", so
			// the sub-views do not share the base row's field type.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"task",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"EVENT",
				"description",
				"The task table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxacct",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The taxacct table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxdetail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The taxdetail table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxgroup",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The taxgroup table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxItemTaxGroup",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The taxItemTaxGroup table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxOverrideMethod",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The taxOverrideMethod table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxperiod",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The taxperiod table."
			});
			// RECORD row with record type "-198". It is the only tax view here with a record type;
			// its tax neighbours are "internal".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"taxtype",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-198",
				"description",
				"The taxtype table."
			});
			// "Terminationregretted" precedes "term", consistent with longer titles sharing a
			// prefix coming first.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"Terminationregretted",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The Terminationregretted table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"term",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The term table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"testCell",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The testCell table."
			});
			// Three "ThreeDS" rows with longer names precede the shorter "ThreeDSTranStatus", and
			// "ThreeDSVersion" comes last because 'V' > 'T'.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ThreeDSECommerceIndicator",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ThreeDSECommerceIndicator table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ThreeDSTranStatusReason",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ThreeDSTranStatusReason table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ThreeDSTranStatus",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ThreeDSTranStatus table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"ThreeDSVersion",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The ThreeDSVersion table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timebill",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timebill table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timeentry",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timeentry table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timeLineApprovalStatus",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timeLineApprovalStatus table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TimelineType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TimelineType table."
			});
			// Two timeOffAccrual rows ("Frequency" before "Type"), then the request views, all in
			// the default layout.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timeOffAccrualFrequency",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timeOffAccrualFrequency table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timeOffAccrualType",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timeOffAccrualType table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timeOffRequestDetailsMachine",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timeOffRequestDetailsMachine table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timeoffrequest",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timeoffrequest table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"timesheet",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The timesheet table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TimeZone",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TimeZone table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"topicPublish",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The topicPublish table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"topicSolutionMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The topicSolutionMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"topic",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The topic table."
			});
			// "TrackingNumberMap" comes before "TrackingNumber", again longer before shorter.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TrackingNumberMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TrackingNumberMap table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TrackingNumber",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TrackingNumber table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"tranPromotion",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The tranPromotion table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TransactionAccountingLineCostComponent",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TransactionAccountingLineCostComponent table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TransactionAccountingLine",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TransactionAccountingLine table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionAddressbook",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionAddressbook table."
			});
			// RECORD row with "-289". From here on, transaction address views alternate between an
			// eleven-element address row and a nine-element addressbook or mapping row.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionAddressMappingAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionAddressMappingAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionAddressMapping",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionAddressMapping table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionBillingAddressbookEntityAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionBillingAddressbookEntityAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionBillingAddressbook",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionBillingAddressbook table."
			});
			// Address row, record type "-289", listed before the shorter "transactionBilling" row
			// that follows.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionBillingAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionBillingAddress table."
			});
			// The title is "transactionBilling" while the description literal reads
			// "TransactionBilling". Because the two are separate strings, their case can differ.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionBilling",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TransactionBilling table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionCompetitor",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionCompetitor table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionhistory",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionhistory table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionLineAddressMappingLineAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionLineAddressMappingLineAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionLineAddressMapping",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionLineAddressMapping table."
			});
			// Only row in this method with field type "COLUMN". It is nine elements long, since
			// only "RECORD" adds the record-type pair.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionLine",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"COLUMN",
				"description",
				"The transactionLine table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TransactionNumberingAuditLog",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TransactionNumberingAuditLog table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionPartner",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionPartner table."
			});
			// Payee address row with "-289". Each addressbook view here is preceded by its
			// EntityAddress row, which is the longer title.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionPayeeAddressbookEntityAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionPayeeAddressbookEntityAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionPayeeAddressbook",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionPayeeAddressbook table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionReturnAddressbookEntityAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionReturnAddressbookEntityAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionReturnAddressbook",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionReturnAddressbook table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionSalesTeam",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionSalesTeam table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"TransactionShipment",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TransactionShipment table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionShippingAddressbookEntityAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionShippingAddressbookEntityAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionShippingAddressbook",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transactionShippingAddressbook table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionShippingAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transactionShippingAddress table."
			});
			// The title starts lowercase and the description capitalised, as with
			// transactionBilling. The title at index 2 is the value that sits under the "title"
			// key.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transactionStatus",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The TransactionStatus table."
			});
			// Only "BODY" row, placed after every transaction-prefixed view. Being "BODY", it
			// stays at nine elements with no record type.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transaction",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"BODY",
				"description",
				"The transaction table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transferOrderLinkedTrackingNumberMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transferOrderLinkedTrackingNumberMap table."
			});
			// Last "-289" row, the twelfth in this method, for the transfer-order shipping
			// address. It sits between the transfer-order tracking-number map rows in alphabetical
			// order.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transferOrderShippingAddress",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"RECORD",
				"other:recordtype",
				"-289",
				"description",
				"The transferOrderShippingAddress table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transferOrderTrackingNumberMap",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transferOrderTrackingNumberMap table."
			});
			// Base transferorder row after its three sub-views, typed "internal".
			tables.Add(new []
			{
				"VIEW",
				"title",
				"transferorder",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The transferorder table."
			});
			// First "u" title. The "t" block ends at transferorder above.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"umdfield",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The umdfield table."
			});
			tables.Add(new []
			{
				"VIEW",
				"title",
				"UnbilledReceivableGrouping",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The UnbilledReceivableGrouping table."
			});
			// Last row appended. The method then returns with the list grown by one row per Add
			// call in this body, and nothing else changed.
			tables.Add(new []
			{
				"VIEW",
				"title",
				"undeliveredEmail",
				"other:isinternal",
				"true",
				"other:customfieldtype",
				"internal",
				"description",
				"The undeliveredEmail table."
			});
		}
	}
}
