/*
 * Static metadata for the provider. It holds a case-insensitive lookup of reserved keywords, an
 * array of SQL-style operator strings, and a table that describes each connection property by
 * name, description, type, allowed values, default and category. The keyword set and the operator
 * array are built on first use and kept in static fields, so every later call reuses them. The
 * property table is rebuilt on each call to GetProviderProperties.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CodeMessages {
  /// <summary>
  /// Sealed, and made up only of static members, so it is used without creating an instance.
  /// </summary>
  internal sealed class ProviderMetadata {
    /// <summary>
    /// Volatile, and assigned only after the whole dictionary is filled. A reader therefore either
    /// sees null and builds its own copy, or sees the complete set. If two threads both make the
    /// first call, each builds an identical set and whichever assigns last is kept.
    /// </summary>
    private static volatile Dictionary < String, Boolean > _checkerMap = null;
    
    /// <summary>
    /// The name is lowercased before the lookup, and every stored key is lowercase, so "LIMIT",
    /// "Limit" and "limit" all return true while "top" returns false. A null name throws when
    /// ToLower is called on it.
    /// </summary>
    public static Boolean IsReservedKeyword(String propertyName) {
      if (_checkerMap == null) {
        // The Boolean values play no part in the result; only the presence of a key is checked.
        Dictionary< String, Boolean > set = new Dictionary< String, Boolean > ();
        
        set.Add("transactions", true);
        set.Add("assignedid", true);
        set.Add("distinct", true);
        set.Add("limit", true);
        set.Add("like", true);
        set.Add("aggs", true);
        set.Add("count", true);
        set.Add("countdistinct", true);
        set.Add("groupby", true);
        set.Add("orderby", true);
        set.Add("offset", true);
        _checkerMap = set;
      }
      return _checkerMap.ContainsKey(propertyName.ToLower());
    }

    /// <summary>
    /// Unlike the keyword map, this field is not volatile.
    /// </summary>
    private static String[] _sqlOperators = null;
    /// <summary>
    /// The array is built on the first call, and that same array instance is returned on every
    /// later call. Any element a caller changes is therefore seen by all later callers.
    /// </summary>
    public static String[] GetOperators() {
      if (_sqlOperators == null) {
        List< String > operators = new List< String > ();
        // Operators are stored as written. The word operators are uppercase, and several, such as
        // "NOT LIKE" and "IS NOT NULL", contain spaces, so a caller matching tokens one by one
        // will not find them.
        operators.Add("=");
        operators.Add(">");
        operators.Add("<");
        operators.Add(">=");
        operators.Add("<=");
        operators.Add("<>");
        operators.Add("!=");
        operators.Add("LIKE");
        operators.Add("NOT LIKE");
        operators.Add("IS NULL");
        operators.Add("IS NOT NULL");
        operators.Add("IN");
        operators.Add("NOT IN");
        operators.Add("AND");
        operators.Add("OR");
        operators.Add("BETWEEN");
        operators.Add("CONTAINS");
        operators.Add("NOT CONTAINS");
        _sqlOperators = operators.ToArray();
      }
      return _sqlOperators;
    }

    /// <summary>
    /// Builds one flat string list in which every property takes exactly seven consecutive entries.
    /// The entries are the name, description, type ("bool" or "string"), comma-separated allowed
    /// values or "", default value or "", category or "", and a "true"/"false" flag. The whole list
    /// is passed to PropertyTable. Adding or removing a property means adding or removing all seven
    /// entries together and in this order, or every later entry shifts into the wrong slot.
    /// Properties are listed in alphabetical order of name.
    /// </summary>
    public static PropertyTable GetProviderProperties() {

      List<string> row= new List<string>();

      // The default "false" is a string, like every other value in the list; the "bool" in the
      // third slot is the only marker of its type.
      row.Add("Auto Cache");
      row.Add("Persists the results of SELECT queries, allowing real-time reporting while online and offline use.");
      row.Add("bool");
      row.Add("");
      row.Add("false");
      row.Add("Caching");
      row.Add("false");

      row.Add("Cache Connection");
      row.Add("The connection string for the cache database.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Caching");
      row.Add("false");

      row.Add("Cache Location");
      row.Add("Specifies the path to the cache when caching to a file.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Caching");
      row.Add("false");

      row.Add("Cache Metadata");
      row.Add("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.");
      row.Add("bool");
      row.Add("");
      row.Add("false");
      row.Add("Caching");
      row.Add("false");

      row.Add("Cache Provider");
      row.Add("The name of the provider to be used to cache data.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Caching");
      row.Add("false");

      row.Add("Firewall Password");
      row.Add("A password, if authentication is required to connect through a firewall.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Firewall");
      row.Add("false");

      row.Add("Firewall Port");
      row.Add("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Firewall");
      row.Add("false");

      row.Add("Firewall Server");
      row.Add("Specify a firewall name or IP address to authenticate requested connections, if necessary.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Firewall");
      row.Add("false");

      // One of only a few properties with a list of allowed values. Its default, NONE, is one of
      // the listed values.
      row.Add("Firewall Type");
      row.Add("The type of firewall to connect through.");
      row.Add("string");
      row.Add("NONE,TUNNEL,SOCKS4,SOCKS5");
      row.Add("NONE");
      row.Add("Firewall");
      row.Add("false");

      row.Add("Firewall User");
      row.Add("The user name to authenticate with the firewall.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Firewall");
      row.Add("false");

      // The category slot is empty here, as it is for several other properties, so these
      // properties belong to no named group.
      row.Add("Flatten Arrays");
      row.Add("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("");
      row.Add("false");

      row.Add("Flatten Objects");
      row.Add("By default, nested objects are returned as strings of JSON. When FlattenObjects is set to true, object properties are flattened into columns of their own.");
      row.Add("bool");
      row.Add("");
      row.Add("true");
      row.Add("");
      row.Add("false");

      row.Add("Location");
      row.Add("A path to the directory that contains the schema files defining tables, views, and stored procedures.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Schema");
      row.Add("false");

      row.Add("Logfile");
      row.Add("A path to the log file.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Logging");
      row.Add("false");

      row.Add("Max Log File Size");
      row.Add("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Logging");
      row.Add("false");

      row.Add("Max Results");
      row.Add("The maximum number of total results to return from Elasticsearch when using the default Search API.");
      row.Add("string");
      row.Add("");
      row.Add("10000");
      row.Add("");
      row.Add("false");

      row.Add("Offline");
      row.Add("Use offline mode to get the data from the cache instead of the live source.");
      row.Add("bool");
      row.Add("");
      row.Add("false");
      row.Add("Caching");
      row.Add("false");

      row.Add("Other");
      row.Add("The other parameters necessary to connect to a data source, such as username and password, when applicable.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("");
      row.Add("false");

      // The page-size default of 10000 is the same as the Max Results default above.
      row.Add("Page Size");
      row.Add("The number of results to return per request from Elasticsearch.");
      row.Add("string");
      row.Add("");
      row.Add("10000");
      row.Add("");
      row.Add("false");

      row.Add("Password");
      row.Add("The password used to authenticate to Elasticsearch.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Authentication");
      row.Add("false");

      // Port and Server are the only properties whose last slot is "true"; every other property
      // has "false".
      row.Add("Port");
      row.Add("The port for the Elasticsearch REST server.");
      row.Add("string");
      row.Add("");
      row.Add("9200");
      row.Add("Authentication");
      row.Add("true");

      // The default, BASIC, is the first of the listed values.
      row.Add("Proxy Auth Scheme");
      row.Add("The proxy server authorization scheme (default: BASIC).");
      row.Add("string");
      row.Add("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
      row.Add("BASIC");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Proxy Auto Detect");
      row.Add("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.");
      row.Add("bool");
      row.Add("");
      // The default is spelled "True" here, while most bool defaults are lowercase, so a
      // case-sensitive comparison treats the two as different strings. Query Passthrough uses
      // "False" in the same way.
      row.Add("True");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Proxy Password");
      row.Add("A password, if authenticating with a proxy server.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Proxy Port");
      row.Add("The TCP port for the proxy ProxyServer (default: 80).");
      row.Add("string");
      row.Add("");
      row.Add("80");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Proxy Server");
      row.Add("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Proxy SSL Type");
      row.Add("The SSL type to use when connecting to the proxy server (default: AUTO).");
      row.Add("string");
      row.Add("AUTO,ALWAYS,NEVER,TUNNEL");
      row.Add("AUTO");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Proxy User");
      row.Add("A user name, if authentication is to be used for the proxy.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Proxy");
      row.Add("false");

      row.Add("Pseudo Columns");
      row.Add("Indicates whether or not to include pseudo columns as columns to the table.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("");
      row.Add("false");

      row.Add("Query Cache");
      row.Add("The time duration, in seconds, for which the in-memory cached data is reused.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Caching");
      row.Add("false");

      row.Add("Query Passthrough");
      row.Add("This option allows you to pass queries to Elasticsearch using Elasticsearch's Search DSL (which includes Query DSL) language.");
      row.Add("bool");
      row.Add("");
      row.Add("False");
      row.Add("");
      row.Add("false");

      row.Add("Readonly");
      row.Add("You can use this property to enforce read-only access to Elasticsearch from the provider.");
      row.Add("bool");
      row.Add("");
      row.Add("false");
      row.Add("");
      row.Add("false");

      row.Add("Row Scan Depth");
      row.Add("The maximum number of rows to scan, when using QueryPassthrough , to look for the columns available in a table. Set this property to  gain more control over how the provider applies data types to collections.");
      row.Add("string");
      row.Add("");
      row.Add("100");
      row.Add("");
      row.Add("false");

      row.Add("RTK");
      row.Add("The runtime key used for licensing.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("");
      row.Add("false");

      // The default is the string "0", not an empty value.
      row.Add("Scroll Duration");
      row.Add("Specifies the time unit to use when retrieving results via the Scroll API.");
      row.Add("string");
      row.Add("");
      row.Add("0");
      row.Add("");
      row.Add("false");

      row.Add("Server");
      row.Add("The host name or IP address of the Elasticsearch REST server.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Authentication");
      row.Add("true");

      row.Add("SSL Client Cert");
      row.Add("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("SSL");
      row.Add("false");

      row.Add("SSL Client Cert Password");
      row.Add("The password for the TLS/SSL client certificate.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("SSL");
      row.Add("false");

      row.Add("SSL Client Cert Subject");
      row.Add("The subject of the TLS/SSL client certificate.");
      row.Add("string");
      row.Add("");
      row.Add("*");
      row.Add("SSL");
      row.Add("false");

      // Lists allowed key-store types but has an empty default, so no type is preset.
      row.Add("SSL Client Cert Type");
      row.Add("The type of key store containing the TLS/SSL client certificate.");
      row.Add("string");
      row.Add("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB");
      row.Add("");
      row.Add("SSL");
      row.Add("false");

      row.Add("SSL Server Cert");
      row.Add("The certificate to be accepted from the server when connecting using TLS/SSL.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("");
      row.Add("false");

      row.Add("Support Enhanced SQL");
      row.Add("If set to true, the provider will cache the entire table in memory and issue the current query against the memory cache. Allows queries with aggregate functions that are otherwise unsupported. The entire memory cache is discarded after the query is executed, unlike QueryCache.");
      row.Add("bool");
      row.Add("");
      row.Add("true");
      row.Add("");
      row.Add("false");

      row.Add("Tables");
      row.Add("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Schema");
      row.Add("false");

      row.Add("Timeout");
      row.Add("The value in seconds until the timeout error is thrown, canceling the operation.");
      row.Add("string");
      row.Add("");
      // The default of "60" is the same number as the ReadTimeout field default in HttpRequest,
      // which that field marks as seconds.
      row.Add("60");
      row.Add("");
      row.Add("false");

      row.Add("User");
      row.Add("The user who is authenticating to Elasticsearch.");
      row.Add("string");
      row.Add("");
      row.Add("");
      row.Add("Authentication");
      row.Add("false");

      row.Add("Verbosity");
      row.Add("The verbosity level that determines the amount of detail included in the log file.");
      row.Add("string");
      row.Add("");
      row.Add("1");
      row.Add("Logging");
      row.Add("false");

      // A new list and a new PropertyTable are created on every call, so results from different
      // calls do not share state.
      PropertyTable returnHash = new PropertyTable(row.ToArray());

      return returnHash;
    }

    /// <summary>
    /// Public, static and writable; it starts as true.
    /// </summary>
    public static Boolean IsEnabled = true;
  }
}
