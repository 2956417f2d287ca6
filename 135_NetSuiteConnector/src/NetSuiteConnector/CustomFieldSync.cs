/*
 * Exports custom field definitions, one output row per field returned by a GetListRequest. Process
 * reads internalid, scriptid and customfieldtype from the query filters. When a type and at least
 * one internalid are given, it builds a single reference request directly. Otherwise it first runs
 * a GetCustomizationBasicInfoRequest for each candidate field type, gathers the returned
 * references into one list, and replays them in groups of 1000. Each group goes to WriteBatch,
 * which fetches the full definitions and copies their attributes into Context, while the types
 * list travels alongside Record so WriteBatch can attach a field type to each result by position.
 * AddRow appends to PendingRecords, which is cleared before every request and read right after it.
 */
namespace NetSuiteConnector
{
    using System.Web;

    class CustomFieldSync : NetSuiteRequest, IRecordHandler, IResultSink
    {
        /// <summary>
        /// Returns an empty string in every case.
        /// </summary>
        public string GetSourceName()
        {
            string result = "";
            return result;
        }

        public void Process(ConfigSource context)
        {
            // Called before Query or Record is touched; the rest of Process reads the filters only
            // after it.
            Initialize(context);
            // Each filter is read twice, once with TypeMapper.uh into a string and once with
            // FindFieldByName into an array; the branches below give a non-null string priority
            // over the array.
            string customFieldType = TypeMapper.uh(Query.f().tv(), "customfieldtype");
            string internalid = TypeMapper.uh(Query.f().tv(), "internalid");
            SearchFilter[] internalidArray = NetSuiteRequest.FindFieldByName(Query.f().tv(), "internalid");
            string scriptid = TypeMapper.uh(Query.f().tv(), "scriptid");
            SearchFilter[] scriptidArray = NetSuiteRequest.FindFieldByName(Query.f().tv(), "scriptid");
            // Holds one field type per reference added to Record, so WriteBatch can pair the i-th
            // returned row with types.C(i).
            ItemList2<string> types = new ItemList2<string>();
            // The direct path needs a type plus either a single internalid or an internalid array;
            // a type with no internalid, or no type at all, falls to the scan in the else branch.
            if (customFieldType != null && (internalid != null || internalidArray != null))
            {
                int count = 1;
                if (internalid != null)
                    Record.qB("internalid", internalid);
                else   // internalidArray != null
                {
                    // count tracks the array length, not the number of usable entries: it is
                    // incremented before the ReferenceValue check, so an array of three filters
                    // where one is not a ReferenceValue still gives count 3 while only two
                    // internalid values reach Record.qU.
                    count = 0;
                    for (int i = 0; i < internalidArray.Length; i++)
                    {
                        count++;
                        if (internalidArray[i] is ReferenceValue && ((ReferenceValue)internalidArray[i]).tn().u(null) != null)
                            Record.qU("internalid", ((ReferenceValue)internalidArray[i]).tn().u(null));
                    }
                }
                // With no scriptid filter at all, scriptid is still passed to Record.qB, as an
                // empty string.
                if (scriptid == null && scriptidArray == null)
                    Record.qB("scriptid", "");
                else
                {
                    if (scriptid != null)
                        Record.qB("scriptid", scriptid);
                    else   // scriptidArray != null
                    {
                        for (int i = 0; i < scriptidArray.Length; i++)
                        {
                            if (scriptidArray[i] is ReferenceValue && ((ReferenceValue)scriptidArray[i]).tn().u(null) != null)
                                Record.qU("scriptid", ((ReferenceValue)scriptidArray[i]).tn().u(null));
                        }
                    }
                }
                // An empty internalidArray leaves count at 0; forcing it to 1 keeps at least one
                // basereftype/type pair and one types entry.
                if (count == 0)
                    count = 1;
                // Runs count times, so a single internalid gives one pair and one types entry and
                // a three-element array gives three of each, matching the positions WriteBatch
                // reads from types.
                for (int i = 0; i < count; i++)
                {
                    Record.qU("basereftype", "CustomizationRef");
                    Record.qU("type", customFieldType);
                    types.Add(customFieldType);
                }
                // In this branch WriteBatch runs once, with no 1000-row split.
                WriteBatch(types);
            }
            else
            {
                // Scans all custom fields of all custom field types
                string[] fieldTypes = { "crmCustomField", "entityCustomField", "itemCustomField", "itemNumberCustomField", "itemOptionCustomField", "otherCustomField", "transactionBodyCustomField", "transactionColumnCustomField" };

                // A type given without an internalid narrows the scan to that one type; with no
                // type, all eight types are scanned.
                if (customFieldType != null)
                    fieldTypes = new string[] { customFieldType };

                // These four Record.Fj calls run before the per-type loop and again after every
                // batch below.
                Record.Fj("basereftype");
                Record.Fj("type");
                Record.Fj("internalid");
                Record.Fj("scriptid");
                // Rows from all field types accumulate here, because PendingRecords is cleared
                // before each per-type request.
                ItemList2<SearchRow> rows = new ItemList2<SearchRow>();     // temporary list to hold the final list

                for (int i = 0; i < fieldTypes.Length; i++)
                {
                    string fieldType = fieldTypes[i];
                    // customizationtype is overwritten on each pass, so each
                    // GetCustomizationBasicInfoRequest asks for one field type, always with
                    // includeinactives "false".
                    Record.qB("customizationtype", fieldType);
                    Record.qB("includeinactives", "false");
                    // Cleared before each request so that PendingRecords afterwards holds only
                    // this type's results; CollectRows copies them out before the next pass clears
                    // it again.
                    PendingRecords.Clear();
                    ExecuteSync(new GetCustomizationBasicInfoRequest(), context, Record, this);

                    CollectRows(rows, PendingRecords, fieldType);  // tag each reference with its type
                }
                // Replays the collected references in order; each row contributes one entry under
                // each of the four "#" keys and one types entry, read from the customFieldType
                // value CollectRows stored on it.
                for (int i = 0; i < rows.N(); i++)
                {
                    SearchRow row = rows.C(i);
                    Record.qB("basereftype#", "CustomizationRef");
                    Record.qB("type#", row.Fa("customFieldType"));
                    Record.qB("internalid#", row.Fa("customizationref_internalid"));
                    Record.qB("scriptid#", row.Fa("customizationref_scriptid"));
                    types.Add(row.Fa("customFieldType"));

                    // Sends a batch after every 1000th row: with 2500 rows WriteBatch runs at i =
                    // 999 and i = 1999, and rows 2000 to 2499 are left for the final call below.
                    if (((i + 1) % 1000) == 0)
                    {
                        // types is passed before it is cleared, so its positions line up with the
                        // rows of this batch only.
                        WriteBatch(types);

                        // reset for next batch
                        types.Clear();
                        Record.Fj("basereftype");
                        Record.Fj("type");
                        Record.Fj("internalid");
                        Record.Fj("scriptid");
                    }
                }

                // final batch
                if (Record.FD("basereftype") > 0)
                {
                    // The guard on Record.FD("basereftype") decides whether rows after the last
                    // multiple of 1000 still need a call; with 2500 rows this call handles the
                    // last 500.
                    WriteBatch(types);
                }
            }
        }

        /// <summary>
        /// Fetches the full definitions for the references currently in Record and emits one output
        /// row per returned SearchRow.
        /// </summary>
        private void WriteBatch(ItemList2<string> types)
        {
            // Names the five sub-lists requested with each definition; their values come back as
            // the five Aggregate columns at the end of each output row.
            Record.qB("listnames", "deptAccessList,itemsList,roleaccesslist,subAccessList,translationsList");
            PendingRecords.Clear();
            // Uses the inherited Context rather than a parameter; it is the same object the
            // columns below are written to.
            ExecuteSync(new GetListRequest(), Context, Record, this);
            for (int i = 0; i < PendingRecords.N(); i++)
            {
                SearchRow row = PendingRecords.C(i);
                // Most columns copy the same-named key, but Internalid reads searchrow_internalid.
                Context.qY("Internalid", row.Fa("searchrow_internalid"));
                Context.qY("Scriptid", row.Fa("scriptid"));
                Context.qY("Label", row.Fa("Label"));
                Context.qY("Description", row.Fa("description"));
                Context.qY("Help", row.Fa("Help"));
                // CustomFieldType comes from the types list by position, since the returned rows
                // are not read for it; any row past the end of types gets null.
                Context.qY("CustomFieldType", (i < types.N()) ? types.C(i) : null);
                Context.qY("AccessLevel", row.Fa("AccessLevel"));
                Context.qY("CheckSpelling", row.Fa("CheckSpelling"));
                Context.qY("DefaultChecked", row.Fa("DefaultChecked"));
                Context.qY("DefaultSelection_InternalId", row.Fa("DefaultSelection_InternalId"));
                Context.qY("DefaultSelection_Name", row.Fa("DefaultSelection_Name"));
                Context.qY("DefaultValue", row.Fa("DefaultValue"));
                Context.qY("DisplayType", row.Fa("DisplayType"));
                Context.qY("DynamicDefault", row.Fa("DynamicDefault"));
                Context.qY("FieldType", row.Fa("FieldType"));
                Context.qY("GlobalSearch", row.Fa("GlobalSearch"));
                Context.qY("IsFormula", row.Fa("IsFormula"));
                Context.qY("IsMandatory", row.Fa("IsMandatory"));
                Context.qY("IsParent", row.Fa("IsParent"));
                Context.qY("ItemSubType", row.Fa("ItemSubType"));
                Context.qY("MaxLength", row.Fa("MaxLength"));
                Context.qY("MaxValue", row.Fa("MaxValue"));
                Context.qY("MinValue", row.Fa("MinValue"));
                Context.qY("Owner_Name", row.Fa("Owner_Name"));
                Context.qY("Owner_InternalId", row.Fa("Owner_InternalId"));
                Context.qY("SelectRecordType_InternalId", row.Fa("SelectRecordType_InternalId"));
                Context.qY("SelectRecordType_Name", row.Fa("SelectRecordType_Name"));
                Context.qY("StoreValue", row.Fa("StoreValue"));
                Context.qY("ShowInList", row.Fa("ShowInList"));
                Context.qY("Subtab_Name", row.Fa("Subtab_Name"));
                Context.qY("Subtab_InternalId", row.Fa("Subtab_InternalId"));
                Context.qY("RecType_InternalId", row.Fa("RecType_InternalId"));
                Context.qY("RecType_Name", row.Fa("RecType_Name"));
                Context.qY("AvailableExternally", row.Fa("AvailableExternally"));
                Context.qY("AppliesToContact", row.Fa("AppliesToContact"));
                Context.qY("AppliesToTask", row.Fa("AppliesToTask"));
                Context.qY("AppliesToMfgProjectTask", row.Fa("AppliesToMfgProjectTask"));
                Context.qY("AppliesToProjectTask", row.Fa("AppliesToProjectTask"));
                Context.qY("AppliesToPhoneCall", row.Fa("AppliesToPhoneCall"));
                Context.qY("AppliesToEvent", row.Fa("AppliesToEvent"));
                Context.qY("AppliesToCase", row.Fa("AppliesToCase"));
                Context.qY("AppliesToCampaign", row.Fa("AppliesToCampaign"));
                Context.qY("AppliesPerKeyword", row.Fa("AppliesPerKeyword"));
                Context.qY("AppliesToSolution", row.Fa("AppliesToSolution"));
                Context.qY("AppliesToAllItems", row.Fa("AppliesToAllItems"));
                Context.qY("AppliesToSerialized", row.Fa("AppliesToSerialized"));
                Context.qY("AppliesToStatement", row.Fa("AppliesToStatement"));
                Context.qY("AppliesToLots", row.Fa("AppliesToLots"));
                Context.qY("AppliesToGiftCerts", row.Fa("AppliesToGiftCerts"));
                Context.qY("AppliesToInventory", row.Fa("AppliesToInventory"));
                Context.qY("AppliesToService", row.Fa("AppliesToService"));
                Context.qY("AppliesToOtherCharge", row.Fa("AppliesToOtherCharge"));
                Context.qY("AppliesToGroup", row.Fa("AppliesToGroup"));
                Context.qY("AppliesToKit", row.Fa("AppliesToKit"));
                Context.qY("AppliesToItemAssembly", row.Fa("AppliesToItemAssembly"));
                Context.qY("AppliesToCustomer", row.Fa("AppliesToCustomer"));
                Context.qY("AppliesToProject", row.Fa("AppliesToProject"));
                Context.qY("AppliesToVendor", row.Fa("AppliesToVendor"));
                Context.qY("AppliesToEmployee", row.Fa("AppliesToEmployee"));
                Context.qY("AppliesToOtherName", row.Fa("AppliesToOtherName"));
                Context.qY("AppliesToPartner", row.Fa("AppliesToPartner"));
                Context.qY("AppliesToWebSite", row.Fa("AppliesToWebSite"));
                Context.qY("AppliesToPriceList", row.Fa("AppliesToPriceList"));
                Context.qY("AppliesToIssue", row.Fa("AppliesToIssue"));
                Context.qY("BodyPurchase", row.Fa("BodyPurchase"));
                Context.qY("BodySale", row.Fa("BodySale"));
                Context.qY("BodyOpportunity", row.Fa("BodyOpportunity"));
                Context.qY("BodyJournal", row.Fa("BodyJournal"));
                Context.qY("BodyExpenseReport", row.Fa("BodyExpenseReport"));
                Context.qY("BodyStore", row.Fa("BodyStore"));
                Context.qY("BodyTransferOrder", row.Fa("BodyTransferOrder"));
                Context.qY("BodyItemReceipt", row.Fa("BodyItemReceipt"));
                Context.qY("BodyItemReceiptOrder", row.Fa("BodyItemReceiptOrder"));
                Context.qY("BodyItemFulfillment", row.Fa("BodyItemFulfillment"));
                Context.qY("BodyItemFulfillmentOrder", row.Fa("BodyItemFulfillmentOrder"));
                Context.qY("BodyInventoryAdjustment", row.Fa("BodyInventoryAdjustment"));
                Context.qY("BodyAssemblyBuild", row.Fa("BodyAssemblyBuild"));
                Context.qY("BodyPrintFlag", row.Fa("BodyPrintFlag"));
                Context.qY("BodyPickingTicket", row.Fa("BodyPickingTicket"));
                Context.qY("BodyPrintPackingSlip", row.Fa("BodyPrintPackingSlip"));
                Context.qY("BodyCustomerPayment", row.Fa("BodyCustomerPayment"));
                Context.qY("BodyVendorPayment", row.Fa("BodyVendorPayment"));
                Context.qY("BodyDeposity", row.Fa("BodyDeposity"));
                Context.qY("BodyBom", row.Fa("BodyBom"));
                Context.qY("BodyPrintStatement", row.Fa("BodyPrintStatement"));
                Context.qY("ColExpense", row.Fa("ColExpense"));
                Context.qY("ColPurchase", row.Fa("ColPurchase"));
                Context.qY("ColSale", row.Fa("ColSale"));
                Context.qY("ColOpportunity", row.Fa("ColOpportunity"));
                Context.qY("ColStore", row.Fa("ColStore"));
                Context.qY("ColStoreHidden", row.Fa("ColStoreHidden"));
                Context.qY("ColJournal", row.Fa("ColJournal"));
                Context.qY("ColBuild", row.Fa("ColBuild"));
                Context.qY("ColExpenseReport", row.Fa("ColExpenseReport"));
                Context.qY("ColTime", row.Fa("ColTime"));
                Context.qY("ColTransferOrder", row.Fa("ColTransferOrder"));
                Context.qY("ColItemReceipt", row.Fa("ColItemReceipt"));
                Context.qY("ColItemReceiptOrder", row.Fa("ColItemReceiptOrder"));
                Context.qY("ColItemFulfillment", row.Fa("ColItemFulfillment"));
                Context.qY("ColItemFulfillmentOrder", row.Fa("ColItemFulfillmentOrder"));
                Context.qY("ColPrintFlag", row.Fa("ColPrintFlag"));
                Context.qY("ColPickingTicket", row.Fa("ColPickingTicket"));
                Context.qY("ColPackingSlip", row.Fa("ColPackingSlip"));
                Context.qY("ColReturnForm", row.Fa("ColReturnForm"));
                Context.qY("ColStoreWithGroups", row.Fa("ColStoreWithGroups"));
                Context.qY("ColGroupOnInvoices", row.Fa("ColGroupOnInvoices"));
                Context.qY("ColKitItem", row.Fa("ColKitItem"));
                Context.qY("ColAllItems", row.Fa("ColAllItems"));
                Context.qY("ColOptionLabel", row.Fa("ColOptionLabel"));
                Context.qY("ColTimeGroup", row.Fa("ColTimeGroup"));
                // The five sub-list columns get an Aggregate suffix on output.
                Context.qY("DeptAccessListAggregate", row.Fa("DeptAccessList"));
                Context.qY("ItemsListAggregate", row.Fa("ItemsList"));
                Context.qY("RoleAccessListAggregate", row.Fa("RoleAccessList"));
                Context.qY("SubAccessListAggregate", row.Fa("SubAccessList"));
                Context.qY("TranslationsListAggregate", row.Fa("TranslationsList"));

                // Called once per returned row, after all of its columns are set.
                Context.Pc();
            }
        }

        /**
		 * Copies the references into the target list, tagging each with its custom field type
		 */
        private void CollectRows(ItemList2<SearchRow> target, ItemList2<SearchRow> source, string fieldType)
        {
            // Keeps source order, so rows from earlier field types come first in target.
            for (int i = 0; i < source.N(); i++)
            {
                SearchRow row = source.x(i);
                target.Add(row);
                row.qB("customFieldType", fieldType);
            }
        }

        // Caches each received row
        public void AddRow(SearchRow row)
        {
            // Process and WriteBatch clear PendingRecords before each ExecuteSync, so rows from an
            // earlier request are gone before the next one is read.
            this.PendingRecords.Add(row);
        }
    }
}
