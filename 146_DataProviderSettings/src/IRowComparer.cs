/*
 * Resolves a client table, or tests it for a match or containment, under a comparison context.
 */
namespace DataProviderSettings {
    internal interface IRowComparer {
        ClientInfo Resolve(ClientInfo table, ComparisonContext context);
        bool Matches(ClientInfo table, ComparisonContext context);
        bool Contains(ClientInfo table, ComparisonContext context);
    }
}
