/*
 * Declares the host surface that commands run against. It offers named text values read and
 * written by name or index, request, parameter and header sets, Finish, stored settings, and
 * nested operations called by name or by IValueReader in Invoke, Enqueue and Execute forms. In
 * this code, commands read their inputs through GetText, GetCount and GetTextAt, write output
 * columns with SetText and then call Finish for the row.
 */
namespace QueryEngine {
internal interface IHostContext {
IRequestParameters GetRequest();

IRequestParameters GetParameters();

IRequestParameters GetHeaders();

int GetCount(string name);

/// <summary>
/// Reads inputs such as url, limit, requesttype and rows@next; BingSearchCommand writes rows@next
/// back through SetText.
/// </summary>
string GetText(string name);

/// <summary>
/// BingSearchCommand reads aggregatexpaths and aggregatenames at the same index up to GetCount of
/// the first, so both lists must stay in step.
/// </summary>
string GetTextAt(string name, int index);

void SetText(string name, string value);

void SetTextAt(string name, string value, int index);

void RemoveText(string name);

/// <summary>
/// ConnectorBase.Initialize calls this only while its Request field is null.
/// </summary>
IRequestParameters CreateRequest();

/// <summary>
/// Called by BingSearchCommand.HandlePaging and SelectCommand.ApplyResult once a row's values are
/// set.
/// </summary>
void Finish();

void AddText(string name, string value);

string GetRaw(string name);

void GetEntry(string name);

void Invoke(string operation, IRequestParameters request);

void InvokeWithHandler(string operation, IRequestParameters request, IResultHandler handler);

void InvokeWithTwoRequests(string operation, IRequestParameters request, IResultHandler handler, IRequestParameters second);

void InvokeWithThreeRequests(string operation, IRequestParameters request, IResultHandler handler, IRequestParameters second, IRequestParameters third);

void GetStatus(string name);

void Enqueue(string operation, IRequestParameters request);

void EnqueueWithHandler(string operation, IRequestParameters request, IResultHandler handler);

void EnqueueWithTwoRequests(string operation, IRequestParameters request, IResultHandler handler, IRequestParameters second);

void EnqueueWithThreeRequests(string operation, IRequestParameters request, IResultHandler handler, IRequestParameters second, IRequestParameters third);

IRequestParameters[] Execute(string operation, IRequestParameters request);

IRequestParameters[] ExecuteWithPayload(string operation, IRequestParameters request, IRequestParameters payload);

object GetObject(string name);

void GetEntry(IValueReader reader);

void Invoke(IValueReader reader, IRequestParameters request);

/// <summary>
/// SelectCommand passes a new BingSearchCommand here, with itself as the handler.
/// </summary>
void InvokeWithHandler(IValueReader reader, IRequestParameters request, IResultHandler handler);

void InvokeWithTwoRequests(IValueReader reader, IRequestParameters request, IResultHandler handler, IRequestParameters second);

/// <summary>
/// TestConnectionCommand uses this overload and ignores the returned array.
/// </summary>
IRequestParameters[] Execute(IValueReader reader, IRequestParameters request);

IRequestParameters[] ExecuteWithPayload(IValueReader reader, IRequestParameters request, IRequestParameters payload);

/// <summary>
/// ConnectorBase.Initialize casts the connection and query settings to ITableStore and CacheQuery,
/// so a value of any other type throws InvalidCastException.
/// </summary>
object GetSetting(string name);

void SetSetting(string name, object value);

IRowCollection CreateRowCollection(IValueReader reader, IRequestParameters request);

IRowCollection CreateRowCollectionByName(string operation, IRequestParameters request);
}
}
