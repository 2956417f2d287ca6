/*
 * Declares a named package exposing its URI builder, output writer, properties, hash and validity.
 */
namespace QueryEngine {
internal interface IConnectorPackage {
string GetName();

IUriBuilder GetRequest();

IOutputWriter GetOutput();

IPropertyBag GetProperties();

string GetHash();

bool IsValid();

bool HasProperty(string name);

string GetProperty(string name);
}
}
