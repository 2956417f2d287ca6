/*
 * Applies a mapping tagged "other:mirror" to each row. Start loads the table information for
 * "transform:tableName" and the request's query, and clears the map. The first ProcessRow builds
 * mirrorMap with DbTypeConverter.J from the row's Bk(), the table information, query.w() and
 * "other:mirror". Every row, that first one included, is then passed with its Bk() and BW() to
 * DbTypeConverter.D along with the map.
 */
namespace QueryRewriting
{
    internal class MirrorProcessor : RowProcessorBase
    {
        private ProviderEventArgs mirrorMap;
        private bool headerMapped;
        private SqlParser query;
        private SettingValue tableInfo = new SettingValue();

        public MirrorProcessor()
        {
        }

        public override void Start(ImportRequest request)
        {
            string tableName = request.WG("transform:tableName");
            this.query = (SqlParser) request.Wl("query");
            this.tableInfo = DbTypeConverter.y(request, tableName);
            mirrorMap = new ProviderEventArgs();
            headerMapped = false;
        }

        public override void ProcessRow(ImportRecord row)
        {
            if (!headerMapped)
            {
                DbTypeConverter.J((ProviderEventArgs) (object) row.Bk(), this.tableInfo, this.query.w(), mirrorMap, "other:mirror");
                // The map is built once and reused, so it reflects only the first row's Bk().
                headerMapped = true;
            }
            DbTypeConverter.D((ProviderEventArgs) (object) row.Bk(), (RowData) (object) row.BW(), mirrorMap);
        }
    }
}
