/*
 * Collects command text and typed parameters, builds command strings by name, and stores
 * ResultInfo values under names.
 */
namespace AccessDataProvider {
    internal interface ICommandBuilder {
        void SetCommandText(string text);
        void AddParameter(string name, string type, string value);
        /// <summary>
        /// The three Build overloads differ in their second argument (string[], ResultInfo or
        /// string), so a bare null there does not compile without a cast.
        /// </summary>
        string Build(string name, string[] columns, string[] values);
        string Build(string name, ResultInfo info, string[] columns);
        string Build(string name, string text, string[] columns);
        ResultInfo GetResult(string name);
        void SetResult(string name, ResultInfo info);
    }
}
