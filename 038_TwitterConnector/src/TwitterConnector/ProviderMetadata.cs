/*
 * Supplies static metadata about the provider: a description, a default-enabled flag, a reserved
 * keyword check, an operator list and the connection property table. The keyword set and operator
 * array are built on first use and cached in static fields, whereas the property table is rebuilt
 * from scratch on every call. The property table is one flat string list laid out as nine
 * consecutive strings per property.
 */
using TwitterConnector;
using System;
using System.Collections.Generic;
namespace TwitterConnector
{
internal sealed class ProviderMetadata
{
/// <summary>
/// Cached operator array; null until GetOperators first runs.
/// </summary>
private static string[] operators;
/// <summary>
/// Volatile, so a thread that finds the field non-null also sees every entry added before the
/// assignment.
/// </summary>
private static volatile Dictionary<string, bool> reservedKeywords;
public ProviderMetadata()
{
}
/// <summary>
/// Public static fields, so any code can reassign them for the whole process.
/// </summary>
public static string ProviderDescription = "Excel Add-In .NET 4.0";
public static bool IsDefaultEnabled = true;
public static bool IsReservedKeyword(string connectionOption)
{
if (reservedKeywords == null)
{
// The set is filled completely before it is published; two threads entering together may each
// build one, and the last assignment replaces an identical set.
Dictionary<string, bool> set = new Dictionary<string, bool>();
set.Add("oauth", true);
set.Add("transactions", true);
set.Add("assignedid", true);
set.Add("limit", true);
set.Add("select", true);
set.Add("insert", true);
set.Add("update", true);
set.Add("delete", true);
set.Add("replicate", true);
reservedKeywords = set;
}
// The option is lowercased with ToLower before lookup, so "Select" and "SELECT" both match; a null
// option throws NullReferenceException.
bool result = reservedKeywords.ContainsKey(connectionOption.ToLower());
return result;
}
public static string[] GetOperators()
{
// Built once with "=" and "AND"; every caller gets the same array instance, so writing into it
// changes what later callers see.
if (operators == null)
{
List<string> list = new List<string>();
list.Add("=");
list.Add("AND");
operators = list.ToArray();
}
return operators;
}
public static ConnectionPropertyList GetConnectionProperties()
{
// Each property takes nine consecutive strings: name, an empty string, type (string or bool), a
// comma-separated list of allowed values, default value, category, a true/false flag, another
// empty string and "false". For example, Firewall Type lists NONE,TUNNEL,SOCKS4,SOCKS5 with
// default NONE under Firewall. The 42 properties appear in alphabetical order, giving 378 strings.
List<string> list = new List<string>();
list.Add("Account Id");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Authentication");
list.Add("false");
list.Add("");
list.Add("false");
// Caching options such as Auto Cache and Cache Metadata are typed bool with default "false".
list.Add("Auto Cache");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("false");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Cache Connection");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Cache Location");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Cache Metadata");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("false");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Cache Provider");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Cache Query Result");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("false");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Callback URL");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("OAuth");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Firewall Password");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Firewall");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Firewall Port");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Firewall");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Firewall Server");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Firewall");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Firewall Type");
list.Add("");
list.Add("string");
list.Add("NONE,TUNNEL,SOCKS4,SOCKS5");
list.Add("NONE");
list.Add("Firewall");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Firewall User");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Firewall");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Location");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Schema");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Logfile");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Logging");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Max Log File Size");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Logging");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Max Rate Limit Delay");
list.Add("");
list.Add("string");
list.Add("");
// Max Rate Limit Delay, like several later entries, has an empty category and a numeric default
// given as a string.
list.Add("60");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("OAuth Access Token");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("OAuth");
// The seventh field is "true" only for the four OAuth token and client entries; every other
// property has "false" there.
list.Add("true");
list.Add("");
list.Add("false");
list.Add("OAuth Access Token Secret");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("OAuth");
list.Add("true");
list.Add("");
list.Add("false");
list.Add("OAuth Client Id");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("OAuth");
list.Add("true");
list.Add("");
list.Add("false");
list.Add("OAuth Client Secret");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("OAuth");
list.Add("true");
list.Add("");
list.Add("false");
list.Add("Offline");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("false");
list.Add("Caching");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Other");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Password");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("XAuth");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy Auth Scheme");
list.Add("");
list.Add("string");
// BASIC is the default among the six allowed schemes.
list.Add("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
list.Add("BASIC");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy Auto Detect");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("True");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy Password");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy Port");
list.Add("");
list.Add("string");
list.Add("");
// Proxy Port defaults to "80" and is typed string, so the consumer must parse it.
list.Add("80");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy Server");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy SSL Type");
list.Add("");
list.Add("string");
list.Add("AUTO,ALWAYS,NEVER,TUNNEL");
list.Add("AUTO");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Proxy User");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Proxy");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Readonly");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Search Terms");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Misc");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("SSL Server Cert");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Stream Page Size");
list.Add("");
list.Add("string");
list.Add("");
// Stream Page Size defaults to "50" and Stream Timeout to "0", both typed string rather than
// numeric.
list.Add("50");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Stream Timeout");
list.Add("");
list.Add("string");
list.Add("");
list.Add("0");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Support Enhanced SQL");
list.Add("");
list.Add("bool");
list.Add("");
list.Add("true");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Tables");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Schema");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Timeout");
list.Add("");
list.Add("string");
list.Add("");
list.Add("60");
list.Add("");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("User");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("XAuth");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Verbosity");
list.Add("");
list.Add("string");
list.Add("");
// Verbosity defaults to "1" under Logging.
list.Add("1");
list.Add("Logging");
list.Add("false");
list.Add("");
list.Add("false");
list.Add("Views");
list.Add("");
list.Add("string");
list.Add("");
list.Add("");
list.Add("Schema");
list.Add("false");
list.Add("");
list.Add("false");
// Each call returns a new ConnectionPropertyList built from a fresh array.
ConnectionPropertyList anSkips = new ConnectionPropertyList(list.ToArray());
return anSkips;
}
}
}
