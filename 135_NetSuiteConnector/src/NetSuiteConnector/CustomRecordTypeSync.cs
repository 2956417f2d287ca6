/*
 * Exports custom record type definitions, one output row per definition returned by a
 * GetListRequest. With no internalid or scriptid filter, Process lists every customRecordType
 * through GetCustomizationBasicInfoRequest and replays the references through WriteBatch in groups
 * of 1000. With any such filter it builds one request from the filter values and calls WriteBatch
 * once. WriteBatch requests ten sub-lists with each definition, copies the attributes into Context
 * and calls Context.Pc per row. AddRow appends to PendingRecords, which is cleared before each
 * request and read after it.
 */
namespace NetSuiteConnector
{
    using System.Web;

    class CustomRecordTypeSync : NetSuiteRequest, IRecordHandler, IResultSink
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
            Initialize(context);
            string internalid = TypeMapper.uh(Query.f().tv(), "internalid");
            SearchFilter[] internalidArray = NetSuiteRequest.FindFieldByName(Query.f().tv(), "internalid");
            string scriptid = TypeMapper.uh(Query.f().tv(), "scriptid");
            SearchFilter[] scriptidArray = NetSuiteRequest.FindFieldByName(Query.f().tv(), "scriptid");
            // All four filter forms must be absent for the full listing path; any one of them
            // selects the direct path.
            if (internalid == null && internalidArray == null && scriptid == null && scriptidArray == null)
            {
                Record.qB("customizationtype", "customRecordType");
                Record.qB("includeinactives", "false");
                PendingRecords.Clear();
                ExecuteSync(new GetCustomizationBasicInfoRequest(), context, Record, this);
                Record.Fj("basereftype");
                Record.Fj("type");
                Record.Fj("internalid");
                Record.Fj("scriptid");
                // Every reference is tagged with the fixed type customRecordType, since only that
                // type was requested.
                for (int i = 0; i < PendingRecords.N(); i++)
                {
                    SearchRow row = PendingRecords.C(i);
                    Record.qB("basereftype#", "CustomizationRef");
                    Record.qB("type#", "customRecordType");
                    Record.qB("internalid#", row.Fa("customizationref_internalid"));
                    Record.qB("scriptid#", row.Fa("customizationref_scriptid"));

                    // Every 1000th row triggers a batch: with 1500 references WriteBatch runs at i
                    // = 999, and the remaining 500 go to the final call below.
                    if (((i + 1) % 1000) == 0)
                    {
                        WriteBatch();

                        // reset for next batch
                        Record.Fj("basereftype");
                        Record.Fj("type");
                        Record.Fj("internalid");
                        Record.Fj("scriptid");
                    }
                }

                // final batch
                if (Record.FD("basereftype") > 0)
                {
                    WriteBatch();
                }
            }
            else
            {
                {
                    // count stays 1 for the single-value and empty cases and becomes the array
                    // length for an internalid array, counting entries that are not ReferenceValue
                    // too.
                    int count = 1;
                    // An absent internalid filter still gets an empty-string entry, so a
                    // scriptid-only lookup also has an internalid key.
                    if (internalid == null && internalidArray == null)
                        Record.qB("internalid", "");
                    else
                    {
                        if (internalid != null)
                            Record.qB("internalid", internalid);
                        else   // internalidArray != null
                        {
                            count = 0;
                            for (int i = 0; i < internalidArray.Length; i++)
                            {
                                count++;
                                if (internalidArray[i] is ReferenceValue && ((ReferenceValue)internalidArray[i]).tn().u(null) != null)
                                    Record.qU("internalid", ((ReferenceValue)internalidArray[i]).tn().u(null));
                            }
                        }
                    }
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
                    // An empty array would leave count at 0; this keeps at least one
                    // basereftype/type pair.
                    if (count == 0)
                        count = 1;
                    for (int i = 0; i < count; i++)		// add an additional loop to capture scriptids/internalids in one command
                    {
                        // With a two-element internalid array, basereftype and type each go
                        // through Record.qU twice.
                        Record.qU("basereftype", "CustomizationRef");
                        Record.qU("type", "customRecordType");
                    }
                }
                // The direct path makes a single WriteBatch call with no 1000-row split.
                WriteBatch();
            }
        }

        private void WriteBatch()
        {
            // The ten sub-lists named here come back as the ten Aggregate columns at the end of
            // each row.
            Record.qB("listnames", "childrenList,formsList,linksList,managersList,onlineFormsList,parentsList,permissionsList,sublistsList,tabsList,translationsList");
            PendingRecords.Clear();
            ExecuteSync(new GetListRequest(), Context, Record, this);
            for (int i = 0; i < PendingRecords.N(); i++)
            {
                SearchRow row = PendingRecords.C(i);
                // Column names mostly match row keys, but internalid reads searchrow_internalid,
                // Name reads recordName and enableInlineEditing reads enableDle.
                Context.qY("internalid", row.Fa("searchrow_internalid"));
                Context.qY("scriptid", row.Fa("scriptid"));
                Context.qY("Name", row.Fa("recordName"));
                Context.qY("accessType", row.Fa("accessType"));
                Context.qY("allowAttachments", row.Fa("allowAttachments"));
                Context.qY("allowNumberingOverride", row.Fa("allowNumberingOverride"));
                Context.qY("allowQuickSearch", row.Fa("allowQuickSearch"));
                Context.qY("description", row.Fa("description"));
                Context.qY("disclaimer", row.Fa("disclaimer"));
                Context.qY("enableInlineEditing", row.Fa("enableDle"));
                Context.qY("enableMailMerge", row.Fa("enableMailMerge"));
                Context.qY("enableNameTranslation", row.Fa("enableNameTranslation"));
                Context.qY("enableNumbering", row.Fa("enableNumbering"));
                Context.qY("includeName", row.Fa("includeName"));
                Context.qY("isAvailableOffline", row.Fa("isAvailableOffline"));
                Context.qY("isInactive", row.Fa("isInactive"));
                Context.qY("isNumberingUpdateable", row.Fa("isNumberingUpdateable"));
                Context.qY("isOrdered", row.Fa("isOrdered"));
                Context.qY("numberingCurrentNumber", row.Fa("numberingCurrentNumber"));
                Context.qY("numberingInit", row.Fa("numberingInit"));
                Context.qY("numberingMinDigits", row.Fa("numberingMinDigits"));
                Context.qY("numberingPrefix", row.Fa("numberingPrefix"));
                Context.qY("numberingSuffix", row.Fa("numberingSuffix"));
                Context.qY("owner_internalid", row.Fa("owner_internalid"));
                Context.qY("owner_name", row.Fa("owner_name"));
                Context.qY("showCreationDate", row.Fa("showCreationDate"));
                Context.qY("showCreationDateOnList", row.Fa("showCreationDateOnList"));
                Context.qY("showId", row.Fa("showId"));
                Context.qY("showLastModified", row.Fa("showLastModified"));
                Context.qY("showLastModifiedOnList", row.Fa("showLastModifiedOnList"));
                Context.qY("showNotes", row.Fa("showNotes"));
                Context.qY("showOwner", row.Fa("showOwner"));
                Context.qY("childrenListAggregate", row.Fa("childrenList"));
                Context.qY("formsListAggregate", row.Fa("formsList"));
                Context.qY("linksListAggregate", row.Fa("linksList"));
                Context.qY("managersListAggregate", row.Fa("managersList"));
                Context.qY("onlineFormsListAggregate", row.Fa("onlineFormsList"));
                Context.qY("parentsListAggregate", row.Fa("parentsList"));
                Context.qY("permissionsListAggregate", row.Fa("permissionsList"));
                Context.qY("sublistsListAggregate", row.Fa("sublistsList"));
                Context.qY("tabsListAggregate", row.Fa("tabsList"));
                Context.qY("translationsListAggregate", row.Fa("translationsList"));

                // One output row per returned definition, emitted after all of its columns are
                // set.
                Context.Pc();
            }
        }

        // Caches each received row
        public void AddRow(SearchRow row)
        {
            // PendingRecords is cleared before each ExecuteSync, so it holds only rows gathered
            // since the latest request began.
            this.PendingRecords.Add(row);
        }
    }
}
