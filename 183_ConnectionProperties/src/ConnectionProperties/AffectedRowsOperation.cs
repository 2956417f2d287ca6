/*
 * Runs a wrapped command and reports how many records it produced, then replays those records.
 * Execute resets the collected list, builds a query from the caller's input marked with
 * FromRecordsAffected, and invokes the inner command with this object as visitor, so records
 * delivered to CollectRecord are gathered during the call. Afterwards one row carrying
 * @affectedrows is pushed, followed by one output row per collected record, in collection order.
 */
namespace ConnectionProperties {
    internal class AffectedRowsOperation : CallDefinition, ILinkVisitor {
        private CallDefinition innerCommand;
        public AffectedRowsOperation(CallDefinition a) : this(a, false) {
        }

        private ItemList2<IItem> records = new ItemList2<IItem>();
        /// <summary>
        /// When true, an empty result is reported as one affected row instead of zero.
        /// </summary>
        private readonly bool reportAtLeastOne;
        public AffectedRowsOperation(CallDefinition a, bool c) {
            innerCommand = a;
            reportAtLeastOne = c;
        }

        public void Execute(ContextHandle a) {
            // Cleared on each Execute so records from an earlier run never carry over into the
            // count.
            records = new ItemList2<IItem>();
            var query = ItemFactory.Create();
            PropertyNameValidator.CopyAttributes(a.GetInput(), query, false);
            query.SetAttr("FromRecordsAffected", "true");
            a.Invoke(innerCommand, query, this);
            // Example: with reportAtLeastOne set and no records collected, @affectedrows is "1";
            // with three records it is "3" whatever the flag.
            if (reportAtLeastOne && records.Size() == 0) {
                WriteAffectedRows(a, 1);
            }
            else {
                WriteAffectedRows(a, records.Size());
            }

            WriteRecords(a, records);
        }

        public static void WriteRecords(ContextHandle a, ItemList2<IItem> c) {
            IItem record;
            ColumnEnumerator<IItem> x = c.Iterate();
            try {
                while (x.MoveNext()) {
                    record = x.Current;
                    // Each record is copied into the context's output item and pushed before the
                    // next record is copied.
                    OperationHelper.CopyRecord(record, a.GetOutput());
                    a.PushOutput();
                }
            }
            finally {
                if (x != null) {
                    x.Dispose();
                }
            }
        }

        public static void WriteAffectedRows(ContextHandle a, int c) {
            var outputMessage = a.GetOutput();
            // The count is written as its decimal string.
            outputMessage.SetAttr("@affectedrows", "" + c);
            a.PushOutput();
        }

        public string GetTag() {
            // Returns null rather than an empty string.
            string ret = null;
            return ret;
        }

        public void CollectRecord(IItem b) {
            records.Add(b);
        }
    }
}
