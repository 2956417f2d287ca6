/*
 * Declares a client that connects to an address and takes user, password and domain credentials.
 * It sends operations with name and value arrays, a parameter set or text, and receives or stores
 * parameter sets per operation.
 */
namespace QueryEngine {
internal interface IServiceClient {
void Connect(string address);

void SetCredentials(string user, string password, string domain);

string Send(string operation, string[] names, string[] values);

string SendWithParameters(string operation, IRequestParameters parameters, string[] names);

string SendWithText(string operation, string text, string[] names);

IRequestParameters Receive(string operation);

void Store(string operation, IRequestParameters parameters);
}
}
