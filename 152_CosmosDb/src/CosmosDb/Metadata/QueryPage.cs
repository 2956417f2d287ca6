/*
 * Holds one page of a paged query and serves as the response target for its ConnectionSession.
 * PagedQueryRunner pulls rows through AcquireConnection, which records failures in lastError
 * instead of throwing. EnsureResults refills the single-entry result list from Query, reconnecting
 * from the previous token after a cancel. Reconnect builds a fresh Query for the next batch from
 * RowsNextToken.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal class QueryPage : IOAuthResponse {
    
private ConnectorException lastError = null;
public string PreviousRowsNext = "";
private ConnectionSession session = null;
public string RowsNextToken = "";
private ResultList<ConnectionProperties> results = new ResultList<ConnectionProperties>(1);
public int Index = 0;
public KeyIndex KeyIndex;
public QueryCursor Query = null;
public RequestContext Context = null;
public bool IsFirst = false;
public ConnectionHandle Connection = null;
public int PageNumber = - 1;
public string ConnectionSuffix = "";
public PagingContext Paging = null;
/// <summary>
/// Returns the single entry of the session list, or null. A stored lastError rethrown here is
/// caught below along with any other exception, wrapped as a new 500 ConnectorException and stored,
/// so callers see failures only through GetLastError.
/// </summary>
public ConnectionProperties AcquireConnection() {
try {
session.UI();
ResultList<ConnectionProperties> list = session.UL();
bool skip = list == null || !(list.Ce() == 1);
if (!skip) {
return list.UI(0);
}
skip = lastError == null;
if (!skip) {
throw lastError;
}
return null;
}catch (System.Exception ex) {
lastError = new ConnectorException("500",ConnectionStringUtil.PY(ex));
return null;
}
}
public ConnectorException GetLastError() {
return lastError;
}
public void CreateSession() {
session = new ConnectionSession(Connection,this);
}
public ResultList<ConnectionProperties> GetResultQueue() {
return results;
}
/// <summary>
/// A CancelException is cleared and the previous token restored, so Reconnect repeats the last
/// batch. Any other stored error is rethrown, and a new failure from oU is stored before it is
/// rethrown.
/// </summary>
public void EnsureResults() {
bool skip = !(lastError is CancelException);
if (!skip) {
lastError = null;
RowsNextToken = PreviousRowsNext;
Reconnect();
}
skip = lastError == null;
if (!skip) {
throw lastError;
}
try {
results.Clear();
results.Add(Query.oU());
}catch (ConnectorException ex) {
lastError = ex;
throw ex;
}
}
/// <summary>
/// Does nothing for the first page. Otherwise it sends RowsNextToken as rows@next and keeps it in
/// PreviousRowsNext for a retry after a cancel. It then clears the token so that ReadPages captures
/// the next one.
/// </summary>
public void Reconnect() {
ConnectionProperties props = Context.et();
ConnectionStringUtil.CX(Context.eF(),props,false);
bool skip = IsFirst;
if (!skip) {
ConnectionProperties target = props;
string key = "connectionid";
object[] parts = new object[5];
parts[0] = Connection.Qu();
parts[1] = "-";
parts[2] = ConnectionSuffix;
parts[3] = "-";
parts[4] = PageNumber;
target.UN(key,string.Concat(parts));
props.UN("rows@next",RowsNextToken);
Paging.UL(props,PageNumber);
PreviousRowsNext = RowsNextToken;
RowsNextToken = "";
// Publishes this page's KeyIndex only when no shared index is set yet.
skip = !(Context.rN("sharedkeyindex") == null);
if (!skip) {
Context.Xv("sharedkeyindex",KeyIndex);
}
Query = Context.Xr(Paging.Lr(),props);
Query.eh(- 1);
Query.rb(0);
Query.eS(1);
Query.rZ(Paging.Lo() * 2);
}
}

}
}
