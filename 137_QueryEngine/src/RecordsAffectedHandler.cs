/*
 * Runs an inner report writer on a fresh input row, filled from editor.Na() by StringUtil.Tj and
 * marked "FromRecordsAffected". It collects the rows that arrive through AddItem, then writes one
 * "@affectedrows" row followed by a copy of every collected row.
 */
namespace QueryEngine {
    internal class RecordsAffectedHandler : IReportWriter, IItemAdder {
        private readonly bool reportAtLeastOne;
        private IReportWriter inner;
        private ItemList<IDocumentNode> rows;
        public void WriteReport(IDocumentEditor editor) {
            IDocumentNode input = ResultRowFactory.g();
            StringUtil.Tj(editor.Na(), input, false);
            input.DK("FromRecordsAffected", "true");
            // This object is passed along with inner; its AddItem appends to rows, and the count
            // below is read from that list.
            editor.sJ(inner, input, this);
            // The count row is written before the copied rows. For example, with reportAtLeastOne
            // set and no rows collected, "@affectedrows" is written as 1 and no data rows follow;
            // without the flag it would be 0.
            if (reportAtLeastOne && rows.CountItems() == 0) {
                WriteAffectedCount(editor, 1);
            } else {
                WriteAffectedCount(editor, rows.CountItems());
            }
            CopyAllRows(editor, rows);
        }
        public static void CopyAllRows(IDocumentEditor editor, ItemList<IDocumentNode> items) {
            ColumnEnumerator<IDocumentNode> enumerator = items.CreateEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    RecordCopier.CopyRow(enumerator.Current, editor.NE());
                    editor.Ni();
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        /// <summary>
        /// The count is written as text, so 3 becomes "3".
        /// </summary>
        public static void WriteAffectedCount(IDocumentEditor editor, int count) {
            IDocumentNode row = editor.NE();
            row.DK("@affectedrows", string.Concat(count));
            editor.Ni();
        }
        public string GetReport() {
            return null;
        }
        public void AddItem(IDocumentNode item) {
            rows.Add(item);
        }
    }
}
