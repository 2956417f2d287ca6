/*
 * Declares string properties read and written by name, plus a list of their keys.
 */
namespace QueryEngine {
internal interface IPropertyBag {
string[] GetKeys();

string GetProperty(string name);

void SetProperty(string name, string value);
}
}
