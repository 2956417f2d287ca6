/*
 * Parses SQL text for a connection and mode into a statement.
 */
namespace DataProviderSettings {
    internal interface IParser {
        StatementBase Parse(SageConnection connection, int mode, string sql);
    }
}
