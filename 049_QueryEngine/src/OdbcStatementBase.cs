/*
 * Abstract base for statement lookups. Subclasses create FunctionDefinition objects from a routine
 * or from a name, kind and schema, release them, and check table access. The base keeps the
 * AdapterOptions that SetContext sets and GetContext returns.
 */
namespace QueryEngine
{
    internal abstract class OdbcStatementBase : Lookup, IContextHolder
    {
        protected internal AdapterOptions owner;

        public abstract FunctionDefinition CreateStatement(RoutineReference routine);

        public abstract FunctionDefinition CreateNamedStatement(string name, int kind, string schema);

        public abstract void ReleaseStatement(FunctionDefinition statement);

        public abstract bool CanAccessTable(QueryField table, RoutineReference routine);

        public void SetContext(AdapterOptions options)
        {
            owner = options;
        }

        public AdapterOptions GetContext()
        {
            AdapterOptions result = owner;
            return result;
        }
    }
}
