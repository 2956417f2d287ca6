/*
 * Bundles a command, its cursor request, values, parameters grouped by slot, and properties.
 */
namespace AccessDataProvider {
    internal interface IQueryInfo {
        ICommandInfo GetCommand();
        CursorRequest GetRequest();
        ResultList<object> GetValues();
        CodeMap<ParameterSlot, ResultList<object>> GetParameters();
        CodeMap<object, object> GetProperties();
    }
}
