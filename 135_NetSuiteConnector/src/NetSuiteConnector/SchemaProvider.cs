/*
 * Reports a fixed column list for a connection: GetColumns returns the async set when the
 * connection's UseAsyncServices setting is true, and the sync set otherwise. SetContext must be
 * called first, because connection starts null and GetColumns casts it to IConnectable.
 */
namespace NetSuiteConnector
{
  internal sealed class SchemaProvider : ProviderBase, IProviderMetadata {


    public ColumnDefinition2[] GetColumns() {
      bool m = !((IConnectable) connection).Wz("UseAsyncServices", false);
      if (!m) {
        return asyncColumns;
      }
      return syncColumns;
    }

    public void SetContext(Connection value) {
      connection = value;
    }

    public Connection GetContext() {
      Connection result = connection;
      return result;
    }


    private Connection connection = null;

    /// <summary>
    /// Both arrays are static, so every instance returns the same array objects.
    /// </summary>
    private static ColumnDefinition2[] asyncColumns = new ColumnDefinition2[] { new ColumnDefinition2("AffectedRows", 16, 255), new ColumnDefinition2("Status", 16, 30), new ColumnDefinition2("JobId", 16, 30), new ColumnDefinition2("TableName", 16, 255) };
    private static ColumnDefinition2[] syncColumns = new ColumnDefinition2[] { new ColumnDefinition2("InternalId", 16, 30), new ColumnDefinition2("ExternalId", 16, 30), new ColumnDefinition2("ListId", 16, 1) };
  }
}
