/*
 * Returns a ResultList of names and a string value for each name.
 */
namespace Ado.Email {
    internal interface SchemaProviderBase {
        ResultList<string> GetNames();
        string GetNameValue(string name);
    }
}
