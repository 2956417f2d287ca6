/*
 * Lists every custom transaction type with a single GetCustomizationBasicInfoRequest and writes
 * internalid, scriptid and name for each returned reference straight to the context parameter.
 * There is no GetListRequest follow-up and no batching.
 */
namespace NetSuiteConnector
{
    using System.Web;

    class CustomTransactionTypeSync : NetSuiteRequest, IRecordHandler, IResultSink
    {
        public string GetSourceName()
        {
            string result = "";
            return result;
        }

        public void Process(ConfigSource context)
        {
            Initialize(context);
            Record.qB("customizationtype", "customTransactionType");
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
                // Writes to the Process parameter context, not to the inherited Context that the
                // other classes' WriteBatch methods use.
                context.qY("internalid", row.Fa("customizationref_internalid"));
                context.qY("scriptid", row.Fa("customizationref_scriptid"));
                context.qY("name", row.Fa("name"));
                context.Pc();
            }
        }

        // Caches each received row
        public void AddRow(SearchRow row)
        {
            this.PendingRecords.Add(row);
        }
    }
}
