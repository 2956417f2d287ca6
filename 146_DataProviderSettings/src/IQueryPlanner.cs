/*
 * A provider context that builds block trees for commands and executes documents into a row set
 * with a binder, row limit, schema-only flag and plan, exposing session, evaluator and options and
 * wrapping queries.
 */
namespace DataProviderSettings {
    internal interface IQueryPlanner : ProviderContext {
        IBlockTree BuildCommand(CommandBase command, ClientInfo table, JoinKind joinKind);
        IRowSet Execute(IDocumentContext document, ColumnBinder binder, int maxRows, bool schemaOnly, PlanContext plan, ClientInfo table);
        ISession GetDatabase();
        IScopeFactory GetEvaluator();
        ProviderContext GetProviderSource();
        void LogQuery(IDocumentContext document);
        ExecutionOptions GetOptions();
        IDocumentContext WrapQuery(IDocumentContext document, ParsedStatement statement);
    }
}
