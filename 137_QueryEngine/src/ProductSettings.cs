/*
 * Holds fixed product metadata, the list of recognised connection property names, the set of
 * reserved command words and a license-type lookup. The static constructor sets the message
 * language to "en" before any member is used. IsReservedCommand builds its word set lazily on
 * first call. GetLicenseType delegates to LicenseManager and turns any license failure into an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
namespace QueryEngine
{
internal static class ProductSettings
{
// Version Information
static internal readonly string FileVersion = "01.00.0000";
static internal readonly string ShortVersion = "01.00";
static internal readonly string BuildVersion = "01.00.0000";
static internal readonly string Vendor = "EvdeFen";
static internal readonly string VendorName = Vendor;
static internal readonly string ProductName = "AmazonDynamoDB";
static internal readonly string ProductVersion = "01.00.0000";
static internal readonly string ProductId = "AmazonDynamoDB";
static internal readonly string ProductDescription = "EvdeFen FireDAC Components for Amazon DynamoDB";
static internal readonly string ProductCode = "AmazonDynamoDB";
static internal readonly string DisplayName = "Amazon DynamoDB";
static internal readonly string ConfigFileName = "evdefen.odbc.amazondynamodb.ini";
/// <summary>
/// Shared -1 marker for a value that is not set.
/// </summary>
static internal readonly int NoValue = -1;
static internal readonly Type ConnectionStringBuilderType = typeof(ZenraRa.AmazonDynamoDBConnectionStringBuilder);
/// <summary>
/// Returns a new array of 128 lowercase, alphabetically ordered names on each call, so a caller
/// that edits the array affects no other caller.
/// </summary>
static internal string[] GetPropertyNames()
{
string[] a = new string[128] {"accesskey", "allowloadlocalinfile", "allowlocalinfile", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connectionlifetime", "connectonopen", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "directquerylimit", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "includesynonyms", "invariantdecimalstring", "jar", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "poolidletimeout", "poolmaxsize", "poolminsize", "poolwaittime", "preferreddateformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "region", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "secretkey", "selectmethod", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useconnectionpooling", "useec2roles", "useinternalsecurityapi", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters"};
return a;
} // QueryEngine.ProductSettings.GetPropertyNames
/// <summary>
/// Volatile so a set finished by one thread is fully visible to others. Two threads racing on first
/// use may each build a set, but both hold the same entries.
/// </summary>
static private volatile Dictionary<string, bool> reservedCommands;
static public readonly string[] SecretPropertyNames = new string[] {"FirewallPassword", "Password", "ProxyPassword"};
static ProductSettings() {
LocalizedMessages.SetLanguage("en");
} // QueryEngine.ProductSettings
/// <summary>
/// Case-insensitive because the argument is lowercased before lookup; a null argument throws.
/// </summary>
static internal bool IsReservedCommand (string a)
{
if(reservedCommands == null) {
Dictionary<string, bool> set = new Dictionary<string, bool>();
set.Add("assignedid", true);
set.Add("like", true);
set.Add("jsonextract", true);
set.Add("xmlextract", true);
set.Add("select", true);
set.Add("insert", true);
set.Add("update", true);
set.Add("delete", true);
set.Add("bulkinsert", true);
set.Add("bulkupdate", true);
set.Add("bulkdelete", true);
set.Add("count", true);
reservedCommands = set;
}
return reservedCommands.ContainsKey(a.ToLower());
} // QueryEngine.ProductSettings.IsReservedCommand
/// <summary>
/// Asks for the display form with version 74. Any exception, including a missing or expired
/// license, returns "", so callers can't tell an unlicensed machine from an empty result.
/// </summary>
static internal string GetLicenseType()
{
int a; // index
try {
a = 0;
return LicenseManager.GetLicenseText(74, typeof(ProductSettings), ref a);
} catch(Exception) {
}
return "";
} // QueryEngine.ProductSettings.GetLicenseType
} // QueryEngine.ProductSettings
}
