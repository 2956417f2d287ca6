/*
 * Adds SQL text, inputs, outputs, connect string, return type, body, dependencies, language and
 * references to base entity metadata.
 */
namespace AccessDataProvider {
    internal interface IEntityExtended : IEntityBase {
        string GetSql();
        ResultList<string> GetInputs();
        ResultList<string> GetOutputs();

        string GetConnect();

        string GetReturnType();

        string GetBody();
        ResultList<string> GetDependencies();
        string GetLanguage();
        ResultList<string> GetReferences();
    }
}
