/*
 * String settings: the whole store, the key list, text reads, a containment test, ReplaceValue
 * returning a string, and Save.
 */
namespace Ado.Email {
    internal interface ISettings {
        ContextVariableStore<string, string> GetSettings();
        ResultList<string> GetKeys();
        string GetText(bool flag);
        string ReadText(string key, bool flag);
        bool Contains(string key);
        string ReplaceValue(string key, string value);
        void Save();
    }
}
