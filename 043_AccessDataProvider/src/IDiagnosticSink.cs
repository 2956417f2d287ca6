/*
 * Attaches to a SQL parser, collects results, and can be reset or switched on and off.
 */
namespace AccessDataProvider {
    internal interface IDiagnosticSink {
        void Attach(SqlParser parser);
        void Reset();
        void SetEnabled(bool enabled);
        ResultList<ResultInfo> GetResults();
    }
}
