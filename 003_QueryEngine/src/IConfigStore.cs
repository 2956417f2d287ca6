/*
 * Declares lookups of settings and options by name, setting an option, and testing an option's
 * value.
 */
namespace QueryEngine {
internal interface IConfigStore {
IInvoker GetSetting(string name);

IInvoker GetOption(string name);

void SetOption(IInvoker option);

bool HasOption(string name, string value);
}
}
