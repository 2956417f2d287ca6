/*
 * Named options are read as string, bool or int with caller-supplied defaults and written as
 * strings; OpenSession returns a ConnectionInfo.
 */
namespace Ado.Email {
    internal interface IOptionStore {
        string GetOption(string name);
        bool GetFlag(string name, bool defaultValue);
        int GetNumber(string name, int defaultValue);
        void SetOption(string name, string value);
        ConnectionInfo OpenSession();
    }
}
