/*
 * Builds MySQL table readers as MySqlTableSource does, then wraps each CdcResultSet in a
 * CdcTableReader set up with this instance's withOperation and eventMode flags.
 */
namespace DataProvider {
    internal sealed class MySqlMetadataSource : MySqlTableSource {
        private bool withOperation;
        private bool eventMode;

        public MySqlMetadataSource(MySqlDataAccess access, IDatabase db, bool withOperation, bool eventMode) : base(access, db) {
            this.withOperation = withOperation;
            this.eventMode = eventMode;
        }

        public override ResultSet CreateTableReader(EvdeFenStatement statement, TypedValueList positions) {
            // The cast holds because the base method builds and returns a CdcResultSet.
            CdcResultSet resultSet = (CdcResultSet)base.CreateTableReader(statement, positions);
            return new CdcTableReader(resultSet, this.withOperation, this.eventMode);
        }
    }
}
