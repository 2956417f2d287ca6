/*
 * Keeps a table of message texts keyed by their English wording and resolves keys through it. The
 * one shared instance y is what the static helpers pass to nk.E for formatted text and to nk.q for
 * building FL errors. H returns the key itself unless the language equals nk.U and the lookup
 * yields a text for which nR.GT is false, so a key missing from the table still comes out as its
 * own wording.
 */
namespace rcp200q {
internal class HHP 	: S 
{	
private kev<string, string> messages = null;

protected internal HHP()
{
messages = new kev<string, string>();
messages.C("The stream Id reached the maximum value.", "The stream Id reached the maximum value.");
messages.C("The OpCode '{0}' is not supported.", "The OpCode '{0}' is not supported.");
messages.C("The connection failed, Error is '{0}'.", "The connection failed, Error is '{0}'.");
messages.C("The connection is not open.", "The connection is not open.");
messages.C("Unknown response.", "Unknown response.");
messages.C("Unknown response type: {0}.", "Unknown response type: {0}.");
messages.C("Unsupported type code: {0}.", "Unsupported type code: {0}.");
messages.C("The connection Id '{0}' doesn't exist.", "The connection Id '{0}' doesn't exist.");
messages.C("The connection '{0}' query failed to execute query '{1}': {2}.", "The connection '{0}' query failed to execute query '{1}': {2}.");
messages.C("The connection '{0}' close failed: {1}.", "The connection '{0}' close failed: {1}.");
messages.C("The stream mode is not supported in the response type: {0}.", "The stream mode is not supported in the response type: {0}.");
messages.C("The column name '{0}' is unknown.", "The column name '{0}' is unknown.");
// The stored text here differs from its key, so callers get this wording only by passing the key
// exactly as written.
messages.C("The connection '{0}' failed to get the table metadata for '{1}': {2}.", "The connection '{0}' fails to get '{1}' tables metadata , the error is '{2}'.");
messages.C("The schema change failed.", "The schema change failed.");
messages.C("Unsupported event: {0}.", "Unsupported event: {0}.");
messages.C("Unknown event target: {0}.", "Unknown event target: {0}.");
messages.C("The CQL error message is '{0}'.", "The CQL error message is '{0}'.");
messages.C("CQL query: [{0}].", "CQL query: [{0}].");
messages.C("CQL batch queries: [{0}].", "CQL batch queries: [{0}].");
messages.C("The current ResultSet must be closed before executing a new query.", "The current ResultSet must be closed before executing a new query.");
messages.C("No Cluster node is available.", "No Cluster node is available.");
messages.C("LDAP bind failed!", "LDAP bind failed!");
			// The key and its stored text are spelled differently, and a lookup matches only the
			// key's spelling.
			messages.C("LDAP serach failed!", "LDAP search failed!");
messages.C("Batch Query Error, {0}, {1}.", "Batch Query Error, {0}, {1}.");
messages.C("Request Next Page, Page State {0}.", "Request Next Page, Page State {0}.");
messages.C("Response Page Row {0}, Page State {1}.", "Response Page Row {0}, Page State {1}.");
messages.C("The server setting '{0}' is invalid.", "The server setting '{0}' is invalid.");
messages.C("Unsupported Flag: {0}.", "Unsupported Flag: {0}.");
}
public  string H(string language, string key )
{
   string result = key;
   string translated, text;
if (language.Equals(nk.U)){
translated = messages.P(key);
if (!nR.GT(translated)){
result = translated;
}
}
text = result;
return text;
}
public static string L(string key, params object[] args)
{
  // Delegates to nk.E with the shared instance y, the key and the arguments.
  string text = nk.E(y, key, args);
return text;
}
public static FL q(string source, string message, params object[] args)
{
  FL error = nk.q(y, source, message, args);
return error;
}
/// <summary>
/// Created when the type initializes; L and q always use this one instance.
/// </summary>
public static HHP y = new HHP();
}
}
