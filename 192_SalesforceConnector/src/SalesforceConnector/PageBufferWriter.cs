/*
 * Copies bulk result rows into a shared page buffer kept in the context under "QueryPageBuffer".
 * The constructor sizes the buffer for pageSize rows of columnNames when L() is false. WriteRow
 * fills the current buffer row by column name, and Flush then passes that row to oZ.
 */
namespace SalesforceConnector {
    internal class PageBufferWriter : IBulkResultListener {
        private IStatementContext context;

        public PageBufferWriter(IStatementContext context, string[] columnNames, int pageSize) {
            this.context = context;
            pageBuffer = (PageBuffer)context.DZ("QueryPageBuffer");
            if (!pageBuffer.L()) {
                // For example, a page of 100 rows with 5 columns reserves 500 cells.
                pageBuffer.Kl(pageSize * columnNames.Length, columnNames);
            }
            currentRow = pageBuffer.Fx();
        }

        public void Flush() {
            context.xo().RF(null);
            context.xI();
            pageBuffer.oZ(currentRow);
        }

        public void WriteRow(IResultRow row) {
            int index = 0;
            currentRow.FM();
            string[] columnNames = currentRow.FF();
            // Values follow the buffer's own column order and are looked up by name in the
            // incoming row.
            for (int i = 0; i < columnNames.Length; i++) {
                string name = columnNames[i];
                currentRow.Kh(index, row.RP(name));
                index++;
            }
        }

        private PageBuffer pageBuffer;

        private BufferRow currentRow;
    }
}
