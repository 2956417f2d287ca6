/*
 * Applies one named connection option to this settings object. It tests the name against a fixed
 * list of lowercase keys and, on the first match, converts the raw value with System.Convert and
 * stores it in the property that branch names. Each call reads only its two arguments and
 * KeyComparer, and writes at most one property. The bool result tells the caller whether the name
 * was recognised, so a caller feeding name/value pairs can act on the names that come back false.
 */
namespace BigQueryConnector {
  using System;

  internal sealed partial class ConnectionOptionSetter : ProviderSettings {

    /// <summary>
    /// Every test is KeyComparer.Compare(name, key) == 0, so KeyComparer alone decides whether a
    /// differently cased name matches. A matching branch converts, assigns and returns true at
    /// once, so no later test runs. A name that matches none of the 112 keys costs 112 comparisons
    /// and returns false with nothing changed. If a conversion throws, both the assignment and the
    /// return are skipped, so the property keeps its old value, and the exception reaches the
    /// caller because nothing here catches it.
    /// </summary>
    public override bool SetSetting(string name, object value) {
      // Each key is paired with its target only by these lines, not by matching names:
      // "allowaggregateparameters" sets AllowBulkInsert. To change a mapping, search for the
      // quoted key, because searching for a property name will not find the key that feeds it.
      if (KeyComparer.Compare(name, "allowaggregateparameters") == 0) { AllowBulkInsert = System.Convert.ToBoolean(value); return true; }
      // Convert.ToString accepts any object: a null value becomes an empty string and any other
      // value uses its own ToString, so string targets such as AuthScheme never fail to convert.
      if (KeyComparer.Compare(name, "allowedtabletypes") == 0) { AuthScheme = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "allowlargeresultsets") == 0) { this.EnableLogging = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "allowupdateswithoutkey") == 0) { UseCache = System.Convert.ToBoolean(value); return true; }
      // Example: SetSetting("applicationname", "my-project") stores "my-project" in ProjectId and
      // returns true, and no other property changes.
      if (KeyComparer.Compare(name, "applicationname") == 0) { ProjectId = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "auditlimit") == 0) { DatasetName = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "auditmode") == 0) { TableName = System.Convert.ToString(value); return true; }
      // "authscheme" feeds SchemaName, while the AuthScheme property is written by
      // "allowedtabletypes" above.
      if (KeyComparer.Compare(name, "authscheme") == 0) { SchemaName = System.Convert.ToString(value); return true; }
      // Convert.ToBoolean on a string accepts only "true" or "false" in any letter case, so "1" or
      // "yes" throws FormatException. A null value yields false, and a numeric value yields true
      // when it is nonzero.
      if (KeyComparer.Compare(name, "autocache") == 0) { IncludeTables = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "awsworkloadidentityconfig") == 0) { ServiceAccountEmail = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "bigqueryoptions") == 0) { this.PrivateKeyPath = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "billingprojectid") == 0) { OAuthClientId = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "browsableschemas") == 0) { OAuthClientSecret = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "cacheconnection") == 0) { OAuthAccessToken = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "cachedriver") == 0) { OAuthRefreshToken = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "cachelocation") == 0) { ProxyHost = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "cachemetadata") == 0) { UseProxy = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "cacheprovider") == 0) { ProxyUser = System.Convert.ToString(value); return true; }
      // Integer targets go through Convert.ToInt32. "8080" gives ProxyPort = 8080, and a double
      // such as 80.5 rounds to the nearest even integer, 80. A null value gives 0, and a numeric
      // string outside the Int32 range throws OverflowException.
      if (KeyComparer.Compare(name, "cachetolerance") == 0) { ProxyPort = System.Convert.ToInt32(value); return true; }
      if (KeyComparer.Compare(name, "callbackurl") == 0) { ProxyPassword = System.Convert.ToString(value); return true; }
      // Timeout is filled through Convert.ToString, so a number such as 30 is stored as the text
      // "30". No range check happens in this method.
      if (KeyComparer.Compare(name, "datasetid") == 0) { Timeout = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "defaultdomain") == 0) { RetryCount = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "delegatedserviceaccounts") == 0) { PageSize = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "destinationtable") == 0) { MaxRows = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "emptyarraysasnull") == 0) { TrackChanges = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "enableforeignkeydetection") == 0) { ShowDataTypes = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "filtercolumns") == 0) { LocationRegion = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "firewallpassword") == 0) { this.QueryPriority = System.Convert.ToString(value); return true; }
      // Like ProxyPort, ConnectionPoolSize uses Convert.ToInt32, so a bool true passed here
      // becomes 1 rather than an error.
      if (KeyComparer.Compare(name, "firewallport") == 0) { ConnectionPoolSize = System.Convert.ToInt32(value); return true; }
      if (KeyComparer.Compare(name, "firewallserver") == 0) { PoolTimeout = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "firewalltype") == 0) { DefaultDataset = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "firewalluser") == 0) { this.ApiEndpoint = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "flattenobjects") == 0) { UseLegacySql = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "gcsbucket") == 0) { TempTablePrefix = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "gcsbucketfolder") == 0) { StorageBucket = System.Convert.ToString(value); return true; }
      // The this. prefix on some assignments changes nothing. The only locals are name and value,
      // so this.CharsetName resolves to the same member as an unprefixed CharsetName would.
      if (KeyComparer.Compare(name, "generateschemafiles") == 0) { this.CharsetName = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "hidepartitioncolumns") == 0) { EnableCompression = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "includedualtable") == 0) { AllowLargeResults = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "initiateoauth") == 0) { ResultCacheTable = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "insertmode") == 0) { this.ReadTimeout = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "limitkeysize") == 0) { MaxRetries = System.Convert.ToInt32(value); return true; }
      // "location" stores into BillingProject. LocationRegion is fed by "filtercolumns" instead.
      if (KeyComparer.Compare(name, "location") == 0) { BillingProject = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "logfile") == 0) { QuotaProject = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "logmodules") == 0) { this.KeyFilePassword = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "mapbiginttovarchar") == 0) { UseServiceAccount = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "maptoint") == 0) { UseSslConnection = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "maptolongvarchar") == 0) { SslCertificatePath = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "maptowvarchar") == 0) { VerifyServerCertificate = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "maximumbillingtier") == 0) { this.ServerHostname = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "maximumbytesbilled") == 0) { this.ServerPort = System.Convert.ToString(value); return true; }
      // LoginTimeout and CommandTimeout are the integer-converted timeouts. Timeout, ReadTimeout,
      // PoolTimeout, FetchTimeout, UploadTimeout and IdleTimeout all take strings.
      if (KeyComparer.Compare(name, "maximumcolumnsize") == 0) { LoginTimeout = System.Convert.ToInt32(value); return true; }
      if (KeyComparer.Compare(name, "maxlogfilecount") == 0) { CommandTimeout = System.Convert.ToInt32(value); return true; }
      if (KeyComparer.Compare(name, "maxlogfilesize") == 0) { this.LogFilePath = System.Convert.ToString(value); return true; }
      // Example: "maxrows" with "3" sets LogLevel to 3. The MaxRows property itself is set as text
      // by "destinationtable".
      if (KeyComparer.Compare(name, "maxrows") == 0) { LogLevel = System.Convert.ToInt32(value); return true; }
      // The OAuth-named keys from here to "oauthverifier" write formatting, filter and locale
      // properties. OAuthClientId, OAuthClientSecret, OAuthAccessToken and OAuthRefreshToken are
      // fed by "billingprojectid" through "cachedriver" instead.
      if (KeyComparer.Compare(name, "oauthaccesstoken") == 0) { LogFileSize = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthclientid") == 0) { UserAgentText = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthclientsecret") == 0) { this.RegionFilter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthexpiresin") == 0) { SchemaFilter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthjwtcert") == 0) { this.CatalogFilter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthjwtcertpassword") == 0) { TableFilter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthjwtcertsubject") == 0) { ColumnFilter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthjwtcerttype") == 0) { ViewHandling = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthjwtissuer") == 0) { ProcedureHandling = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthjwtsubject") == 0) { this.DefaultCollation = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthrefreshtoken") == 0) { this.LocaleName = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthsettingslocation") == 0) { this.TimeZoneName = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthtokentimestamp") == 0) { DateFormat = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "oauthverifier") == 0) { this.TimeFormat = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "offline") == 0) { UseBulkApi = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "other") == 0) { this.BatchSize = System.Convert.ToString(value); return true; }
      // Example: a bool true given for "pagesize" is not rejected. Convert.ToString turns it into
      // "True", which becomes FetchDirection.
      if (KeyComparer.Compare(name, "pagesize") == 0) { this.FetchDirection = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "pollinginterval") == 0) { this.ResultSetType = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "primarykeyidentifiers") == 0) { ExecutionMode = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "privateendpointname") == 0) { JobPriority = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "projectid") == 0) { JobLabel = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "proxyauthscheme") == 0) { JobPrefix = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "proxyautodetect") == 0) { ProxyAutoDetect = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "proxyexceptions") == 0) { ExportFormat = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "proxypassword") == 0) { ExportPath = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "proxyport") == 0) { ExportChunkSize = System.Convert.ToInt32(value); return true; }
      if (KeyComparer.Compare(name, "proxyserver") == 0) { ImportFormat = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "proxyssltype") == 0) { ImportPath = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "proxyuser") == 0) { ImportDelimiter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "pseudocolumns") == 0) { ImportHeaderRow = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "querypassthrough") == 0) { SkipInvalidRows = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "readonly") == 0) { AllowSchemaChanges = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "refreshviewschemas") == 0) { AllowPartitioning = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "requestingserviceaccount") == 0) { PartitionColumn = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "rtk") == 0) { ClusterColumns = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "scope") == 0) { CacheDirectory = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "showtabledescriptions") == 0) { UseQueryCache = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "sslservercert") == 0) { MetadataSource = System.Convert.ToString(value); return true; }
      // ExtraOptions receives the whole value as one string, and this method does not split or
      // parse it.
      if (KeyComparer.Compare(name, "storagepagesize") == 0) { ExtraOptions = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "storagethreshold") == 0) { FetchTimeout = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "storagetimeout") == 0) { UploadTimeout = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "supportcasesensitivetables") == 0) { AllowRetryOnTimeout = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "tables") == 0) { KeepAliveInterval = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "tablesamplepercent") == 0) { IdleTimeout = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "temptabledataset") == 0) { ReconnectDelay = System.Convert.ToString(value); return true; }
      // "timeout" writes StatusMessageText. The Timeout property is set only by "datasetid".
      if (KeyComparer.Compare(name, "timeout") == 0) { StatusMessageText = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "uppercaseidentifiers") == 0) { LogSqlStatements = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "usearrowformat") == 0) { LogParameterValues = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "uselegacysql") == 0) { LogTimings = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "usequerycache") == 0) { LogWarnings = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "userdefinedviews") == 0) { WarningText = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "usestorageapi") == 0) { StrictTypeChecking = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "verbosity") == 0) { CustomTypeMap = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "views") == 0) { CustomFunctionList = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "waitforbatchresults") == 0) { UseAnsiQuotes = System.Convert.ToBoolean(value); return true; }
      if (KeyComparer.Compare(name, "workloadpoolid") == 0) { QuoteCharacter = System.Convert.ToString(value); return true; }
      if (KeyComparer.Compare(name, "workloadprojectid") == 0) { EscapeCharacter = System.Convert.ToString(value); return true; }
      // "workloadproviderid" is the last key tested and sets ApplicationName. After it, the only
      // remaining outcome is the false return.
      if (KeyComparer.Compare(name, "workloadproviderid") == 0) { ApplicationName = System.Convert.ToString(value); return true; }
      // This line is reached only when every comparison was nonzero. The value has not been
      // converted or inspected, and no property changed.
      return false;
    }
  }
}
