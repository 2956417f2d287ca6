/*
 * Lists configuration names and gets or sets a value by name.
 */
namespace DataProviderSettings {
    internal interface IConfigNames {
        string[] GetNames();
        string GetValue(string name);
        void SetValue(string name, string value);
    }
}
