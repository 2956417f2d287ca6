/*
 * Appends a fixed set of 200 catalog entries to a list the caller supplies, one string array per
 * named entry, in the order written. Each array starts with the literal "VIEW" tag and is followed
 * by key/value string pairs: a title, an "other:isinternal" flag, an "other:customfieldtype" kind,
 * an optional "other:recordtype" number string, and a description. Nothing is read, validated or
 * removed. The method only adds, so whatever the list held before the call stays in front of these
 * entries. Most entries use the kind "internal". Twelve use "RECORD" and carry the extra record
 * type pair, and one uses "ENTITY".
 */
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace NetSuiteConnector
{
	internal partial class TableViewCatalog
	{
		/// <summary>
		/// Works purely by side effect on the caller's list and returns nothing. Every call builds
		/// new arrays, so changing an array taken from one call's list does not affect what a later
		/// call adds. The list is not cleared and no duplicate check is made: calling twice on the
		/// same list gives 400 entries, each title twice. If the list reference is null, the first
		/// Add throws NullReferenceException and nothing is added. After a normal return the list's
		/// Count has grown by exactly 200.
		/// </summary>
		private static void AddTableDescriptors(List<string[]> tables) {
		   // Layout of a plain entry, traced on this array: index 0 is "VIEW", then keys at odd
		   // indexes and values at even ones. So [1]="title" and [2]="LagType",
		   // [3]="other:isinternal" and [4]="true", [5]="other:customfieldtype" and
		   // [6]="internal", [7]="description" and [8]="The LagType table.". That makes nine
		   // elements. Any new entry must keep keys and values strictly alternating after index 0,
		   // or every later pair in that array shifts by one.
		   tables.Add(new string[] { "VIEW", "title", "LagType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The LagType table." });
		 tables.Add(new string[] { "VIEW", "title", "LandedCostShipmentItemMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The LandedCostShipmentItemMap table." });
		 // The title is stored with exactly the casing written, here all lower case, while
		 // neighbouring titles mix upper and lower case. This method does no normalizing, so any
		 // case-insensitive matching is left to whatever reads the list.
		 tables.Add(new string[] { "VIEW", "title", "landedcost", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The landedcost table." });
		 tables.Add(new string[] { "VIEW", "title", "lead", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The lead table." });
		 // The entries from here through librariesWebApp share the "libraries" prefix, twenty-one
		 // in a row. Every one is a nine-element "internal" entry, and the only things that change
		 // between them are the title and the matching description text.
		 tables.Add(new string[] { "VIEW", "title", "librariesAction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesAction table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesAdvancedRevRec", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesAdvancedRevRec table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesBundleInstallation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesBundleInstallation table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesClient table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesConsolRateAdjustor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesConsolRateAdjustor table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesCustomGlLines", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesCustomGlLines table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesEmailCapture", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesEmailCapture table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesMassUpdate table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesPaymentGateway", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesPaymentGateway table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesPlugInTypeImpl", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesPlugInTypeImpl table." });
		 // librariesPlugInTypeImpl is added before librariesPlugInType, so the sequence is not
		 // strictly sorted by title. A reader of the list sees entries in exactly this insertion
		 // order. Inserting a new entry anywhere shifts the index of every entry after it.
		 tables.Add(new string[] { "VIEW", "title", "librariesPlugInType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesPlugInType table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesPortlet table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesPromotions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesPromotions table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesRestlet table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesScheduled", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesScheduled table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesShippingPartners", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesShippingPartners table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesSuitelet table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesTaxCalculation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesTaxCalculation table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesTestPlugin", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesTestPlugin table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesUserEvent table." });
		 tables.Add(new string[] { "VIEW", "title", "librariesWebApp", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The librariesWebApp table." });
		 // In each entry of this method, the description is built as "The " plus the title plus "
		 // table.". A new entry that follows the same pattern keeps the description and title in
		 // step.
		 tables.Add(new string[] { "VIEW", "title", "limittype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The limittype table." });
		 tables.Add(new string[] { "VIEW", "title", "LinkedTrackingNumberMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The LinkedTrackingNumberMap table." });
		 tables.Add(new string[] { "VIEW", "title", "LocalizedTemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The LocalizedTemplate table." });
		 tables.Add(new string[] { "VIEW", "title", "locAssignConfBackorderRulesItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The locAssignConfBackorderRulesItem table." });
		 // First of the eleven-element entries. Kind "RECORD" is followed by an extra pair before
		 // the description: [7]="other:recordtype", [8]="-289", [9]="description", [10]="The
		 // LocationMainAddress table.". Because of that extra pair, the description sits at index
		 // 10 here but at index 8 in plain entries. Its position therefore depends on whether a
		 // record type pair is present.
		 tables.Add(new string[] { "VIEW", "title", "LocationMainAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The LocationMainAddress table." });
		 // Uses the same record type string "-289" as the entry above. Seven entries in this
		 // method carry that exact value: these two, MfgProjectAddressbookEntityAddress, the two
		 // opportunity address entries, otherNameAddressbookEntityAddress and
		 // PartnerAddressbookEntityAddress. Changing the value on one does not change the others,
		 // since each array holds its own string.
		 tables.Add(new string[] { "VIEW", "title", "LocationReturnAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The LocationReturnAddress table." });
		 // Back to the nine-element "internal" shape, with no record type pair. Only entries whose
		 // kind is "RECORD" carry "other:recordtype" in this method.
		 tables.Add(new string[] { "VIEW", "title", "locationSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The locationSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "LocationType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The LocationType table." });
		 // A "RECORD" entry with its own record type string, "-103", which no other entry here
		 // uses. Trace: an eleven-element array with [6]="RECORD", [8]="-103" and [10]="The
		 // location table.". The number is kept as a string with its leading minus sign, so any
		 // numeric use requires parsing by the reader.
		 tables.Add(new string[] { "VIEW", "title", "location", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-103", "description", "The location table." });
		 tables.Add(new string[] { "VIEW", "title", "LoginAudit", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The LoginAudit table." });
		 // Two consecutive nine-element "internal" entries whose titles differ only in the middle
		 // word. Each is independent, and nothing in the arrays links one to the other.
		 tables.Add(new string[] { "VIEW", "title", "lotnumberedassemblyitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The lotnumberedassemblyitem table." });
		 tables.Add(new string[] { "VIEW", "title", "lotnumberedinventoryitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The lotnumberedinventoryitem table." });
		 tables.Add(new string[] { "VIEW", "title", "MailTemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MailTemplate table." });
		 // Start of the eleven entries whose titles begin with "manufacturing" or "Manufacturing",
		 // mixed in case. Only manufacturingcosttemplate and manufacturingrouting in this run are
		 // "RECORD" entries; the rest are plain "internal" ones.
		 tables.Add(new string[] { "VIEW", "title", "manufacturingComponent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The manufacturingComponent table." });
		 tables.Add(new string[] { "VIEW", "title", "ManufacturingCostTemplateCostDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ManufacturingCostTemplateCostDetail table." });
		 // "RECORD" entry with record type string "-294", used only here. Like every "RECORD"
		 // entry, its description moves to index 10.
		 tables.Add(new string[] { "VIEW", "title", "manufacturingcosttemplate", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-294", "description", "The manufacturingcosttemplate table." });
		 tables.Add(new string[] { "VIEW", "title", "ManufacturingOperationTaskCostDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ManufacturingOperationTaskCostDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "manufacturingOperationTaskPredecessor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The manufacturingOperationTaskPredecessor table." });
		 // Although it is the base name of the two task entries just above, this is a plain
		 // "internal" entry with no record type pair. The kind is set per entry and is not
		 // inherited from similar titles.
		 tables.Add(new string[] { "VIEW", "title", "manufacturingoperationtask", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The manufacturingoperationtask table." });
		 tables.Add(new string[] { "VIEW", "title", "ManufacturingRoutingComponent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ManufacturingRoutingComponent table." });
		 tables.Add(new string[] { "VIEW", "title", "ManufacturingRoutingLocationMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ManufacturingRoutingLocationMap table." });
		 tables.Add(new string[] { "VIEW", "title", "ManufacturingRoutingRoutingStep", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ManufacturingRoutingRoutingStep table." });
		 // "RECORD" entry with record type string "-288", used only here. The three
		 // ManufacturingRouting entries above it are plain "internal" entries.
		 tables.Add(new string[] { "VIEW", "title", "manufacturingrouting", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-288", "description", "The manufacturingrouting table." });
		 tables.Add(new string[] { "VIEW", "title", "manufacturingTransaction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The manufacturingTransaction table." });
		 // Nine-element "internal" entry. Its shape matches massupdatescript a few lines below,
		 // and neither carries a record type.
		 tables.Add(new string[] { "VIEW", "title", "mapreducescript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The mapreducescript table." });
		 tables.Add(new string[] { "VIEW", "title", "markupItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The markupItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "markupItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The markupItemTranslation table." });
		 tables.Add(new string[] { "VIEW", "title", "markupitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The markupitem table." });
		 tables.Add(new string[] { "VIEW", "title", "massupdatescript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The massupdatescript table." });
		 tables.Add(new string[] { "VIEW", "title", "MediaItemFolder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MediaItemFolder table." });
		 tables.Add(new string[] { "VIEW", "title", "MediaType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MediaType table." });
		 // Eight entries from here through memdoc share the "memDoc" prefix in mixed casing. All
		 // are nine-element "internal" entries, and memDocTransactionTemplate comes after the five
		 // entries whose titles extend it.
		 tables.Add(new string[] { "VIEW", "title", "MemDocCustomRecurrence", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MemDocCustomRecurrence table." });
		 tables.Add(new string[] { "VIEW", "title", "MemDocTransactionTemplateAccountingLine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MemDocTransactionTemplateAccountingLine table." });
		 tables.Add(new string[] { "VIEW", "title", "memDocTransactionTemplateLine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The memDocTransactionTemplateLine table." });
		 tables.Add(new string[] { "VIEW", "title", "memDocTransactionTemplatePartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The memDocTransactionTemplatePartner table." });
		 tables.Add(new string[] { "VIEW", "title", "memDocTransactionTemplateSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The memDocTransactionTemplateSalesTeam table." });
		 tables.Add(new string[] { "VIEW", "title", "memDocTransactionTemplateTranPromotion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The memDocTransactionTemplateTranPromotion table." });
		 tables.Add(new string[] { "VIEW", "title", "memDocTransactionTemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The memDocTransactionTemplate table." });
		 tables.Add(new string[] { "VIEW", "title", "memdoc", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The memdoc table." });
		 // Three consecutive "internal" entries with a common stem, differing only in the last
		 // word of the title.
		 tables.Add(new string[] { "VIEW", "title", "merchandisehierarchylevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The merchandisehierarchylevel table." });
		 tables.Add(new string[] { "VIEW", "title", "merchandisehierarchynode", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The merchandisehierarchynode table." });
		 tables.Add(new string[] { "VIEW", "title", "merchandisehierarchyversion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The merchandisehierarchyversion table." });
		 tables.Add(new string[] { "VIEW", "title", "MessageFile", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MessageFile table." });
		 tables.Add(new string[] { "VIEW", "title", "MessageType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MessageType table." });
		 tables.Add(new string[] { "VIEW", "title", "message", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The message table." });
		 tables.Add(new string[] { "VIEW", "title", "methods", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The methods table." });
		 tables.Add(new string[] { "VIEW", "title", "mfgplannedtime", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The mfgplannedtime table." });
		 // Opens the six MfgProject entries. Only this first one is a "RECORD" entry, with record
		 // type string "-289". The other five, through MfgProjectJobResources, are nine-element
		 // "internal" entries.
		 tables.Add(new string[] { "VIEW", "title", "MfgProjectAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The MfgProjectAddressbookEntityAddress table." });
		 tables.Add(new string[] { "VIEW", "title", "MfgProjectAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MfgProjectAddressbook table." });
		 tables.Add(new string[] { "VIEW", "title", "MfgProjectBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MfgProjectBulkMerge table." });
		 tables.Add(new string[] { "VIEW", "title", "MfgProjectCompanyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MfgProjectCompanyContact table." });
		 // The longest title in this method is stored unchanged as one string. Its description
		 // embeds the same text, so the two must be edited together to stay matched.
		 tables.Add(new string[] { "VIEW", "title", "MfgProjectJobResourcesJobResourceJobResourceMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MfgProjectJobResourcesJobResourceJobResourceMap table." });
		 tables.Add(new string[] { "VIEW", "title", "MfgProjectJobResources", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MfgProjectJobResources table." });
		 tables.Add(new string[] { "VIEW", "title", "mitPurpose", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The mitPurpose table." });
		 tables.Add(new string[] { "VIEW", "title", "MonthsOfYear", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The MonthsOfYear table." });
		 tables.Add(new string[] { "VIEW", "title", "msesubsidiary", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The msesubsidiary table." });
		 tables.Add(new string[] { "VIEW", "title", "NegativeNumberFormat", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The NegativeNumberFormat table." });
		 tables.Add(new string[] { "VIEW", "title", "NextTransactionLineLink", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The NextTransactionLineLink table." });
		 // "RECORD" entry with record type string "-400", used only here. Trace: [6]="RECORD",
		 // [7]="other:recordtype", [8]="-400", [9]="description", [10]="The nexus table.".
		 tables.Add(new string[] { "VIEW", "title", "nexus", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-400", "description", "The nexus table." });
		 // Eleven child entries with the nonInventoryItem prefix run through
		 // nonInventoryItemTranslation, including an ItemVendor entry. The base entry
		 // noninventoryitem follows them at the end of the run.
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemCorrelateditem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemCorrelateditem table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemItemQuantityPricingDiscount table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemItemQuantityPricingLevel table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemItemVendor table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemPresentationItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemPresentationItem table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemPrice table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemQuantity table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemSiteCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemSiteCategory table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryItemTranslation table." });
		 // The base entry is added after its children, not before. Anything that relies on list
		 // order finds the children first. It is a plain "internal" entry like them.
		 tables.Add(new string[] { "VIEW", "title", "noninventoryitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The noninventoryitem table." });
		 // The purchase variant has only four child entries: AccountingBookDetail, ItemVendor,
		 // SubsidiaryMap and Translation. No base entry for this variant is added in this method.
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryPurchaseItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryPurchaseItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryPurchaseItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryPurchaseItemItemVendor table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryPurchaseItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryPurchaseItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryPurchaseItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryPurchaseItemTranslation table." });
		 // The resale variant has eleven child entries, the same set of suffixes as the
		 // nonInventoryItem run above. All are nine-element "internal" entries.
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemCorrelateditem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemCorrelateditem table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemItemQuantityPricingDiscount table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemItemQuantityPricingLevel table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemItemVendor table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemPresentationItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemPresentationItem table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemPrice table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemQuantity table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemSiteCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemSiteCategory table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventoryResaleItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventoryResaleItemTranslation table." });
		 // The sale variant has ten child entries. Compared with the resale run it has no
		 // ItemVendor entry, so the four variants do not share one suffix set.
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemCorrelateditem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemCorrelateditem table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemItemQuantityPricingDiscount table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemItemQuantityPricingLevel table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemPresentationItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemPresentationItem table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemPrice table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemQuantity table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemSiteCategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemSiteCategory table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "nonInventorySaleItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The nonInventorySaleItemTranslation table." });
		 // NoteDirectionType and notetype are plain "internal" entries, while note, two lines
		 // down, is a "RECORD" entry.
		 tables.Add(new string[] { "VIEW", "title", "NoteDirectionType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The NoteDirectionType table." });
		 tables.Add(new string[] { "VIEW", "title", "notetype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The notetype table." });
		 // "RECORD" entry with record type string "-303", used only here. Its description is at
		 // index 10, two places later than in the two entries above.
		 tables.Add(new string[] { "VIEW", "title", "note", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-303", "description", "The note table." });
		 tables.Add(new string[] { "VIEW", "title", "NumberFormat", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The NumberFormat table." });
		 tables.Add(new string[] { "VIEW", "title", "NumberingSequenceSubsidMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The NumberingSequenceSubsidMap table." });
		 // Like every entry here, this array holds only the title, the flag, the kind and a
		 // description string. No other value is stored in it.
		 tables.Add(new string[] { "VIEW", "title", "OAuthToken", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The OAuthToken table." });
		 // Five entries with the "online" prefix run through onlineleadform. All are nine-element
		 // "internal" entries, with the base onlineleadform added after its event and field
		 // entries.
		 tables.Add(new string[] { "VIEW", "title", "onlinecaseform", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The onlinecaseform table." });
		 tables.Add(new string[] { "VIEW", "title", "onlineFormTemplate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The onlineFormTemplate table." });
		 tables.Add(new string[] { "VIEW", "title", "onlineLeadFormEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The onlineLeadFormEvent table." });
		 tables.Add(new string[] { "VIEW", "title", "onlineLeadFormField", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The onlineLeadFormField table." });
		 tables.Add(new string[] { "VIEW", "title", "onlineleadform", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The onlineleadform table." });
		 // Opens the six opportunity entries. This one and opportunityShippingAddress are "RECORD"
		 // entries with record type string "-289". The competitor, partner and sales team entries
		 // between them are plain.
		 tables.Add(new string[] { "VIEW", "title", "opportunityBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The opportunityBillingAddress table." });
		 tables.Add(new string[] { "VIEW", "title", "OpportunityCompetitor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The OpportunityCompetitor table." });
		 tables.Add(new string[] { "VIEW", "title", "opportunityPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The opportunityPartner table." });
		 tables.Add(new string[] { "VIEW", "title", "opportunitySalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The opportunitySalesTeam table." });
		 tables.Add(new string[] { "VIEW", "title", "opportunityShippingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The opportunityShippingAddress table." });
		 // The base opportunity entry is plain "internal" and has no record type pair, unlike the
		 // two address entries in the same group. It is added last in its group.
		 tables.Add(new string[] { "VIEW", "title", "opportunity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The opportunity table." });
		 tables.Add(new string[] { "VIEW", "title", "orderFrequencyType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The orderFrequencyType table." });
		 tables.Add(new string[] { "VIEW", "title", "orderreservation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The orderreservation table." });
		 tables.Add(new string[] { "VIEW", "title", "orderschedule", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The orderschedule table." });
		 tables.Add(new string[] { "VIEW", "title", "ordertype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The ordertype table." });
		 tables.Add(new string[] { "VIEW", "title", "originatinglead", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The originatinglead table." });
		 // Eight child entries with the otherChargeItem prefix run through
		 // otherChargeItemTranslation, followed by the base otherchargeitem. The suffix set
		 // matches the nonInventoryItem run except that there are no Correlateditem,
		 // PresentationItem or SiteCategory entries.
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemItemQuantityPricingDiscount table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemItemQuantityPricingLevel table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemItemVendor table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemPrice table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemQuantity table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeItemTranslation table." });
		 tables.Add(new string[] { "VIEW", "title", "otherchargeitem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherchargeitem table." });
		 // The purchase variant again has four child entries with the same suffixes as the
		 // nonInventory purchase run. There is no base entry for it here.
		 tables.Add(new string[] { "VIEW", "title", "otherChargePurchaseItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargePurchaseItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargePurchaseItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargePurchaseItemItemVendor table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargePurchaseItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargePurchaseItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargePurchaseItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargePurchaseItemTranslation table." });
		 // The resale variant has eight child entries: the otherChargeItem suffixes, ItemVendor
		 // among them. All are nine-element "internal" entries.
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemItemQuantityPricingDiscount table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemItemQuantityPricingLevel table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemItemVendor", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemItemVendor table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemPrice table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemQuantity table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeResaleItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeResaleItemTranslation table." });
		 // The sale variant has seven child entries, one fewer than resale, because it has no
		 // ItemVendor entry. This matches the gap in the nonInventory sale run.
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemItemAccountingBookDetail", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemItemAccountingBookDetail table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemItemQuantityPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemItemQuantityPricingDiscount table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemItemQuantityPricingLevel", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemItemQuantityPricingLevel table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemPrice", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemPrice table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemQuantity", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemQuantity table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemSubsidiaryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemSubsidiaryMap table." });
		 tables.Add(new string[] { "VIEW", "title", "otherChargeSaleItemTranslation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherChargeSaleItemTranslation table." });
		 // Opens the ten otherName entries. Only this first one is a "RECORD" entry, with record
		 // type string "-289". The others are "internal" until othername, whose kind differs.
		 tables.Add(new string[] { "VIEW", "title", "otherNameAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The otherNameAddressbookEntityAddress table." });
		 tables.Add(new string[] { "VIEW", "title", "otherNameAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherNameAddressbook table." });
		 tables.Add(new string[] { "VIEW", "title", "otherNameBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherNameBulkMerge table." });
		 tables.Add(new string[] { "VIEW", "title", "otherNameCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherNameCampaigns table." });
		 tables.Add(new string[] { "VIEW", "title", "othernamecategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The othernamecategory table." });
		 tables.Add(new string[] { "VIEW", "title", "otherNameCompanyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherNameCompanyContact table." });
		 tables.Add(new string[] { "VIEW", "title", "otherNameSubscriptionMessageHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherNameSubscriptionMessageHistory table." });
		 tables.Add(new string[] { "VIEW", "title", "otherNameSubscriptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The otherNameSubscriptions table." });
		 tables.Add(new string[] { "VIEW", "title", "OtherNameSubsidiaryRelationship", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The OtherNameSubsidiaryRelationship table." });
		 // The only entry in this method whose kind is "ENTITY". It has no record type pair, so it
		 // stays nine elements long: [5]="other:customfieldtype", [6]="ENTITY", [7]="description",
		 // [8]="The othername table.". Any code that treats a kind other than "internal" as
		 // implying a record type pair would misread this array.
		 tables.Add(new string[] { "VIEW", "title", "othername", "other:isinternal", "true", "other:customfieldtype", "ENTITY", "description", "The othername table." });
		 // Back to plain nine-element "internal" entries. This one and the two after it have no
		 // shared prefix.
		 tables.Add(new string[] { "VIEW", "title", "outboundRequest", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The outboundRequest table." });
		 tables.Add(new string[] { "VIEW", "title", "overallQuantityPricingType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The overallQuantityPricingType table." });
		 tables.Add(new string[] { "VIEW", "title", "overheadType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The overheadType table." });
		 // Eleven entries with the "parameters" prefix run through parametersUserEvent. All are
		 // "internal". Their suffixes overlap the libraries run but are not the same set: this run
		 // has MapReduce and Script, and lacks several libraries suffixes.
		 tables.Add(new string[] { "VIEW", "title", "parametersAction", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersAction table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersBundleInstallation", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersBundleInstallation table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersClient", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersClient table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersMapReduce", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersMapReduce table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersMassUpdate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersMassUpdate table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersPortlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersPortlet table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersRestlet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersRestlet table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersScheduled", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersScheduled table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersScript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersScript table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersSuitelet", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersSuitelet table." });
		 tables.Add(new string[] { "VIEW", "title", "parametersUserEvent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The parametersUserEvent table." });
		 // Opens the Partner entries. This first one is a "RECORD" entry with record type string
		 // "-289", and the following four are plain "internal" entries, mixed in title casing.
		 tables.Add(new string[] { "VIEW", "title", "PartnerAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The PartnerAddressbookEntityAddress table." });
		 tables.Add(new string[] { "VIEW", "title", "PartnerAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerAddressbook table." });
		 tables.Add(new string[] { "VIEW", "title", "PartnerBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerBulkMerge table." });
		 tables.Add(new string[] { "VIEW", "title", "PartnerCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The PartnerCampaigns table." });
		 // Final entry appended. Once this Add runs, the method returns and the list holds its
		 // earlier contents followed by these 200 arrays. Exactly twelve of them are eleven
		 // elements long, and the rest are nine.
		 tables.Add(new string[] { "VIEW", "title", "partnerCategoryMap", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The partnerCategoryMap table." });
		}
	}
}
