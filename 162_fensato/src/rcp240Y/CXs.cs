/*
 * Message catalog for this driver: each template key maps to its display text for language JF.F. x
 * returns the mapped text for that language and otherwise the key itself, so an unmapped key, or a
 * request in another language, still shows the English template. W formats a message and X builds
 * the error object, both through JF with the shared instance M.
 */
using System;
namespace rcp240Y {
internal class CXs : l {
/// <summary>
/// Keys must match the callers' template strings exactly; COC, for example, passes "The server
/// setting '{0}' is invalid." to X.
/// </summary>
private Gtt<string, string> messages = null;
protected internal CXs() : base() {
this.messages = new Gtt<string, string>();
this.messages.n("The stream Id reached the maximum value.","The stream Id reached the maximum value.");
this.messages.n("The OpCode \'{0}\' is not supported.","The OpCode \'{0}\' is not supported.");
this.messages.n("The connection failed, Error is \'{0}\'.","The connection failed, Error is \'{0}\'.");
this.messages.n("The connection is not open.","The connection is not open.");
this.messages.n("No response received from the server.","No response received from the server.");
this.messages.n("Unknown response.","Unknown response.");
this.messages.n("Unknown response type: {0}.","Unknown response type: {0}.");
this.messages.n("Unsupported type code: {0}.","Unsupported type code: {0}.");
this.messages.n("The connection Id \'{0}\' doesn\'t exist.","The connection Id \'{0}\' doesn\'t exist.");
this.messages.n("The connection \'{0}\' query failed to execute query \'{1}\': {2}.","The connection \'{0}\' query failed to execute query \'{1}\': {2}.");
this.messages.n("The connection \'{0}\' close failed: {1}.","The connection \'{0}\' close failed: {1}.");
this.messages.n("The stream mode is not supported in the response type: {0}.","The stream mode is not supported in the response type: {0}.");
this.messages.n("The column name \'{0}\' is unknown.","The column name \'{0}\' is unknown.");
// Here, and for the LDAP search entry, the display text differs from the key, so callers keep
// passing the key.
this.messages.n("The connection \'{0}\' failed to get the table metadata for \'{1}\': {2}.","The connection \'{0}\' fails to get \'{1}\' tables metadata , the error is \'{2}\'.");
this.messages.n("The schema change failed.","The schema change failed.");
this.messages.n("Unsupported event: {0}.","Unsupported event: {0}.");
this.messages.n("Unknown event target: {0}.","Unknown event target: {0}.");
this.messages.n("The CQL error message is \'{0}\'.","The CQL error message is \'{0}\'.");
this.messages.n("CQL query: [{0}].","CQL query: [{0}].");
this.messages.n("CQL batch queries: [{0}].","CQL batch queries: [{0}].");
this.messages.n("The current ResultSet must be closed before executing a new query.","The current ResultSet must be closed before executing a new query.");
this.messages.n("No Cluster node is available.","No Cluster node is available.");
this.messages.n("LDAP bind failed!","LDAP bind failed!");
this.messages.n("LDAP serach failed!","LDAP search failed!");
this.messages.n("Batch Query Error, {0}, {1}.","Batch Query Error, {0}, {1}.");
this.messages.n("Request Next Page, Page State {0}.","Request Next Page, Page State {0}.");
this.messages.n("Response Page Row {0}, Page State {1}.","Response Page Row {0}, Page State {1}.");
this.messages.n("The server setting \'{0}\' is invalid.", "The server setting \'{0}\' is invalid.");
this.messages.n("Unsupported Flag: {0}.","Unsupported Flag: {0}.");
}
public string x(string language, string key) {
string result;
// A missing or empty mapping leaves the key as the result.
if (language.Equals(JF.F)) {
string text;
text = this.messages.F(key);
if(!HG.WU(text)) {
key = text;
}
}
result = key;
return result;
}
public static string W(string key, params object[] args) {
return JF.V(M, key, args);
}
/// <summary>
/// COC throws the returned value, so it is an exception that carries the source, the message key
/// and the arguments.
/// </summary>
public static ad X(string source, string key, params object[] args) {
return JF.a(M, source, key, args);
}
/// <summary>
/// Shared instance that W and X hand to JF.
/// </summary>
public static CXs M = new CXs();
}
}
