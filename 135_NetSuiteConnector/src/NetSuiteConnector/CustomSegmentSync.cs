/*
 * Exports custom segment definitions by two paths. With no internalid or scriptid filter, it lists
 * every customSegment and feeds the references to WriteBatch in groups of 1000. Otherwise it
 * builds one request from the filter values and calls WriteBatch once. WriteBatch runs a
 * GetListRequest on the references in Record and writes eleven columns per returned row into
 * Context. AddRow appends to PendingRecords, which is cleared before each request.
 */
namespace NetSuiteConnector
{
    using System.Web;

    class CustomSegmentSync : NetSuiteRequest, IRecordHandler, IResultSink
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
            // Any one of the four filter forms selects the direct path below.
            if (internalid == null && internalidArray == null && scriptid == null && scriptidArray == null)
            {
                Record.qB("customizationtype", "customSegment");
                Record.qB("includeinactives", "false");
                PendingRecords.Clear();
                ExecuteSync(new GetCustomizationBasicInfoRequest(), context, Record, this);
                Record.Fj("basereftype");
                Record.Fj("type");
                Record.Fj("internalid");
                Record.Fj("scriptid");
                for (int i = 0; i < PendingRecords.N(); i++)
                {
                    SearchRow row = PendingRecords.C(i);
                    Record.qB("basereftype#", "CustomizationRef");
                    // The type is fixed to customSegment because only that customization type was
                    // listed.
                    Record.qB("type#", "customSegment");
                    Record.qB("internalid#", row.Fa("customizationref_internalid"));
                    Record.qB("scriptid#", row.Fa("customizationref_scriptid"));

                    // With 2300 segments WriteBatch runs here at i = 999 and i = 1999, and the
                    // last 300 go to the final call below.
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
                    int count = 1;
                    if (internalid == null && internalidArray == null)
                        Record.qB("internalid", "");
                    else
                    {
                        if (internalid != null)
                            Record.qB("internalid", internalid);
                        else   // internalidArray != null
                        {
                            // count becomes the array length, including entries that are not
                            // ReferenceValue and add no internalid.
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
                    // Keeps at least one basereftype/type pair when the array is empty.
                    if (count == 0)
                        count = 1;
                    for (int i = 0; i < count; i++)		// add an additional loop to capture scriptids/internalids in one command
                    {
                        Record.qU("basereftype", "CustomizationRef");
                        Record.qU("type", "customSegment");
                    }
                }
                // The direct path makes a single WriteBatch call.
                WriteBatch();
            }
        }

        private void WriteBatch()
        {
            PendingRecords.Clear();
            ExecuteSync(new GetListRequest(), Context, Record, this);
            for (int i = 0; i < PendingRecords.N(); i++)
            {
                SearchRow row = PendingRecords.C(i);
                Context.qY("internalid", row.Fa("searchrow_internalid"));
                Context.qY("scriptid", row.Fa("scriptid"));
                // Output names differ from the row keys in case, for example Label from label and
                // RecordType_InternalId from recordtype_internalid.
                Context.qY("Label", row.Fa("label"));
                Context.qY("RecordType_InternalId", row.Fa("recordtype_internalid"));
                Context.qY("RecordType_Name", row.Fa("recordtype_name"));
                Context.qY("recordscriptid", row.Fa(""));
                Context.qY("fieldtype", row.Fa("fieldtype"));
                Context.qY("isinactive", row.Fa("isinactive"));
                Context.qY("showinlist", row.Fa("showinlist"));
                Context.qY("hasglimpact", row.Fa("hasglimpact"));
                Context.qY("ismandatory", row.Fa("ismandatory"));

                // One output row per returned segment.
                Context.Pc();
            }
        }

        // Caches each received row
        public void AddRow(SearchRow row)
        {
            this.PendingRecords.Add(row);
        }
    }
}
