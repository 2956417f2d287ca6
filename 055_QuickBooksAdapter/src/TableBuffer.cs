/*
 * Holds one child table's state for BuildRowsXml: a source-to-element column map, the current
 * row's XML, and the accumulated rows.
 */
namespace QuickBooksAdapter {
    internal class TableBuffer {
        public string ElementName = "";
        public string TagName = "";
        public NameValueMap Columns = new NameValueMap();
        public QbXmlBuffer RowText = new QbXmlBuffer();
        public QbXmlBuffer TableText = new QbXmlBuffer();
        public string Description = "";
        public TableBuffer() {
        }
    }
}
