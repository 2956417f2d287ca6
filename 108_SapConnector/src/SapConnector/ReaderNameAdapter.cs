/*
 * Supplies column names and resolves individual names by passing both calls to a private
 * SapQueryHandler created with the adapter, so each adapter works through its own handler
 * instance.
 */
using System.Data.SqlTypes;




namespace SapConnector {
    internal class ReaderNameAdapter : NameProviderBase {
        public override ColumnCollection<string> GetColumnNames() {
            ColumnCollection<string> names = handler.GetCommandNames();
            return names;
        }
        public override string ResolveName(string name, ResolveContext context) {
            string value = handler.ResolveSapValue(name, context);
            return value;
        }
        private SapQueryHandler handler = new SapQueryHandler();
        public ReaderNameAdapter() {
        }
    }
}
