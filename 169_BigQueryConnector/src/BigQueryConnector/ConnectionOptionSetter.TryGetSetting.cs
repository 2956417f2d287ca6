/*
 * Answers a lookup of one connection setting by its lowercase key name: the name is compared in
 * turn against a fixed list of 112 keys, and the first key that KeyComparer reports as equal hands
 * back the current value of the property paired with it in that branch. The method keeps no state
 * of its own; it only reads the class's properties at the moment of the call, so a value set
 * earlier through the other members of this partial class shows up here. An unmatched name falls
 * through every branch and reports failure.
 */
#pragma warning disable


namespace BigQueryConnector
{
    internal sealed partial class ConnectionOptionSetter : ProviderSettings
    {
        /// <summary>
        /// Override of the ProviderSettings lookup. It returns true with value set to the paired
        /// property when propName matches a key, and false with value null otherwise. Lookup is a
        /// linear chain of comparisons rather than a dictionary, so an unknown name costs all 112
        /// comparisons before false is returned, and a key near the end of the list costs nearly as
        /// many.
        /// </summary>
        public override bool TryGetSetting(string propName, out object value)
        {
            // Assigned before any comparison so the out parameter is already set on the path that
            // ends in return(false); C# requires every out parameter to be assigned before the
            // method returns.
            value = null;

            // A Compare result of 0 is taken as "same key"; any other result, negative or
            // positive, just moves on to the next branch. How case or culture affect the match is
            // decided by KeyComparer, not here, while every key written in this method is
            // lowercase.
            if (KeyComparer.Compare(propName, "allowaggregateparameters") == 0)
            {
                // The property is read at call time and stored into an object, so a value-typed
                // property arrives boxed and the caller must cast or unbox it to the property's
                // own type.
                value = AllowBulkInsert;
                // Returning at once means the first matching branch wins. A key added a second
                // time further down would never be reached, so a new key must be distinct from
                // every key already listed.
                return(true);
            }
            // The keys run in alphabetical order. The order changes only how many comparisons a
            // lookup takes, not its result, as long as no two keys compare equal.
            if (KeyComparer.Compare(propName, "allowedtabletypes") == 0)
            {
                value = AuthScheme;
                return(true);
            }
            if (KeyComparer.Compare(propName, "allowlargeresultsets") == 0)
            {
                value = EnableLogging;
                return(true);
            }
            if (KeyComparer.Compare(propName, "allowupdateswithoutkey") == 0)
            {
                value = UseCache;
                return(true);
            }
            // Each branch returns the property written inside it, which is not always the property
            // whose name resembles the key. Traced: "applicationname" returns ProjectId, while
            // ApplicationName itself is returned only for "workloadproviderid" at the end of the
            // chain.
            if (KeyComparer.Compare(propName, "applicationname") == 0)
            {
                value = ProjectId;
                return(true);
            }
            if (KeyComparer.Compare(propName, "auditlimit") == 0)
            {
                value = DatasetName;
                return(true);
            }
            if (KeyComparer.Compare(propName, "auditmode") == 0)
            {
                value = TableName;
                return(true);
            }
            // Example of the per-branch pairing: "authscheme" yields SchemaName, and AuthScheme is
            // instead returned for "allowedtabletypes" above, so a change to either key or
            // property has to be made in the branch that pairs them.
            if (KeyComparer.Compare(propName, "authscheme") == 0)
            {
                value = SchemaName;
                return(true);
            }
            if (KeyComparer.Compare(propName, "autocache") == 0)
            {
                value = IncludeTables;
                return(true);
            }
            if (KeyComparer.Compare(propName, "awsworkloadidentityconfig") == 0)
            {
                value = ServiceAccountEmail;
                return(true);
            }
            // "bigqueryoptions" yields PrivateKeyPath; the key text alone does not say which
            // property comes back, so the pairing has to be read from the branch.
            if (KeyComparer.Compare(propName, "bigqueryoptions") == 0)
            {
                value = PrivateKeyPath;
                return(true);
            }
            if (KeyComparer.Compare(propName, "billingprojectid") == 0)
            {
                value = OAuthClientId;
                return(true);
            }
            if (KeyComparer.Compare(propName, "browsableschemas") == 0)
            {
                value = OAuthClientSecret;
                return(true);
            }
            if (KeyComparer.Compare(propName, "cacheconnection") == 0)
            {
                value = OAuthAccessToken;
                return(true);
            }
            if (KeyComparer.Compare(propName, "cachedriver") == 0)
            {
                value = OAuthRefreshToken;
                return(true);
            }
            if (KeyComparer.Compare(propName, "cachelocation") == 0)
            {
                value = ProxyHost;
                return(true);
            }
            if (KeyComparer.Compare(propName, "cachemetadata") == 0)
            {
                value = UseProxy;
                return(true);
            }
            if (KeyComparer.Compare(propName, "cacheprovider") == 0)
            {
                value = ProxyUser;
                return(true);
            }
            if (KeyComparer.Compare(propName, "cachetolerance") == 0)
            {
                value = ProxyPort;
                return(true);
            }
            if (KeyComparer.Compare(propName, "callbackurl") == 0)
            {
                value = ProxyPassword;
                return(true);
            }
            // "datasetid" yields Timeout, while "timeout" near the end of the chain yields
            // StatusMessageText, so these two keys lead to different properties.
            if (KeyComparer.Compare(propName, "datasetid") == 0)
            {
                value = Timeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "defaultdomain") == 0)
            {
                value = RetryCount;
                return(true);
            }
            if (KeyComparer.Compare(propName, "delegatedserviceaccounts") == 0)
            {
                value = PageSize;
                return(true);
            }
            if (KeyComparer.Compare(propName, "destinationtable") == 0)
            {
                value = MaxRows;
                return(true);
            }
            if (KeyComparer.Compare(propName, "emptyarraysasnull") == 0)
            {
                value = TrackChanges;
                return(true);
            }
            if (KeyComparer.Compare(propName, "enableforeignkeydetection") == 0)
            {
                value = ShowDataTypes;
                return(true);
            }
            // Keys from here to "firewalluser" return LocationRegion, QueryPriority,
            // ConnectionPoolSize, PoolTimeout, DefaultDataset and ApiEndpoint in that order.
            if (KeyComparer.Compare(propName, "filtercolumns") == 0)
            {
                value = LocationRegion;
                return(true);
            }
            if (KeyComparer.Compare(propName, "firewallpassword") == 0)
            {
                value = QueryPriority;
                return(true);
            }
            if (KeyComparer.Compare(propName, "firewallport") == 0)
            {
                value = ConnectionPoolSize;
                return(true);
            }
            if (KeyComparer.Compare(propName, "firewallserver") == 0)
            {
                value = PoolTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "firewalltype") == 0)
            {
                value = DefaultDataset;
                return(true);
            }
            if (KeyComparer.Compare(propName, "firewalluser") == 0)
            {
                value = ApiEndpoint;
                return(true);
            }
            if (KeyComparer.Compare(propName, "flattenobjects") == 0)
            {
                value = UseLegacySql;
                return(true);
            }
            if (KeyComparer.Compare(propName, "gcsbucket") == 0)
            {
                value = TempTablePrefix;
                return(true);
            }
            if (KeyComparer.Compare(propName, "gcsbucketfolder") == 0)
            {
                value = StorageBucket;
                return(true);
            }
            if (KeyComparer.Compare(propName, "generateschemafiles") == 0)
            {
                value = CharsetName;
                return(true);
            }
            if (KeyComparer.Compare(propName, "hidepartitioncolumns") == 0)
            {
                value = EnableCompression;
                return(true);
            }
            if (KeyComparer.Compare(propName, "includedualtable") == 0)
            {
                value = AllowLargeResults;
                return(true);
            }
            if (KeyComparer.Compare(propName, "initiateoauth") == 0)
            {
                value = ResultCacheTable;
                return(true);
            }
            if (KeyComparer.Compare(propName, "insertmode") == 0)
            {
                value = ReadTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "limitkeysize") == 0)
            {
                value = MaxRetries;
                return(true);
            }
            // "location" yields BillingProject, and the key "billingprojectid" earlier yields
            // OAuthClientId.
            if (KeyComparer.Compare(propName, "location") == 0)
            {
                value = BillingProject;
                return(true);
            }
            if (KeyComparer.Compare(propName, "logfile") == 0)
            {
                value = QuotaProject;
                return(true);
            }
            if (KeyComparer.Compare(propName, "logmodules") == 0)
            {
                value = KeyFilePassword;
                return(true);
            }
            if (KeyComparer.Compare(propName, "mapbiginttovarchar") == 0)
            {
                value = UseServiceAccount;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maptoint") == 0)
            {
                value = UseSslConnection;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maptolongvarchar") == 0)
            {
                value = SslCertificatePath;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maptowvarchar") == 0)
            {
                value = VerifyServerCertificate;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maximumbillingtier") == 0)
            {
                value = ServerHostname;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maximumbytesbilled") == 0)
            {
                value = ServerPort;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maximumcolumnsize") == 0)
            {
                value = LoginTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maxlogfilecount") == 0)
            {
                value = CommandTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "maxlogfilesize") == 0)
            {
                value = LogFilePath;
                return(true);
            }
            // Traced lookup: "maxrows" fails the first 55 comparisons and matches here, returning
            // LogLevel; MaxRows is returned for "destinationtable" instead.
            if (KeyComparer.Compare(propName, "maxrows") == 0)
            {
                value = LogLevel;
                return(true);
            }
            // The oauth-prefixed keys from here to "oauthverifier" return, in order, LogFileSize,
            // UserAgentText, the four filters, ViewHandling, ProcedureHandling and the locale,
            // collation, time zone and date/time format properties.
            if (KeyComparer.Compare(propName, "oauthaccesstoken") == 0)
            {
                value = LogFileSize;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthclientid") == 0)
            {
                value = UserAgentText;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthclientsecret") == 0)
            {
                value = RegionFilter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthexpiresin") == 0)
            {
                value = SchemaFilter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthjwtcert") == 0)
            {
                value = CatalogFilter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthjwtcertpassword") == 0)
            {
                value = TableFilter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthjwtcertsubject") == 0)
            {
                value = ColumnFilter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthjwtcerttype") == 0)
            {
                value = ViewHandling;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthjwtissuer") == 0)
            {
                value = ProcedureHandling;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthjwtsubject") == 0)
            {
                value = DefaultCollation;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthrefreshtoken") == 0)
            {
                value = LocaleName;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthsettingslocation") == 0)
            {
                value = TimeZoneName;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthtokentimestamp") == 0)
            {
                value = DateFormat;
                return(true);
            }
            if (KeyComparer.Compare(propName, "oauthverifier") == 0)
            {
                value = TimeFormat;
                return(true);
            }
            // "offline" yields UseBulkApi and "other" yields BatchSize; neither key shares a name
            // with its property.
            if (KeyComparer.Compare(propName, "offline") == 0)
            {
                value = UseBulkApi;
                return(true);
            }
            if (KeyComparer.Compare(propName, "other") == 0)
            {
                value = BatchSize;
                return(true);
            }
            if (KeyComparer.Compare(propName, "pagesize") == 0)
            {
                value = FetchDirection;
                return(true);
            }
            if (KeyComparer.Compare(propName, "pollinginterval") == 0)
            {
                value = ResultSetType;
                return(true);
            }
            if (KeyComparer.Compare(propName, "primarykeyidentifiers") == 0)
            {
                value = ExecutionMode;
                return(true);
            }
            if (KeyComparer.Compare(propName, "privateendpointname") == 0)
            {
                value = JobPriority;
                return(true);
            }
            // "projectid" yields JobLabel, not ProjectId, which is reached only through
            // "applicationname".
            if (KeyComparer.Compare(propName, "projectid") == 0)
            {
                value = JobLabel;
                return(true);
            }
            if (KeyComparer.Compare(propName, "proxyauthscheme") == 0)
            {
                value = JobPrefix;
                return(true);
            }
            // One of the few branches where key and property share a name: "proxyautodetect"
            // returns ProxyAutoDetect.
            if (KeyComparer.Compare(propName, "proxyautodetect") == 0)
            {
                value = ProxyAutoDetect;
                return(true);
            }
            // The proxy keys after it return the export and import properties: "proxyexceptions"
            // ExportFormat, "proxypassword" ExportPath, "proxyport" ExportChunkSize, "proxyserver"
            // ImportFormat, "proxyssltype" ImportPath and "proxyuser" ImportDelimiter.
            if (KeyComparer.Compare(propName, "proxyexceptions") == 0)
            {
                value = ExportFormat;
                return(true);
            }
            if (KeyComparer.Compare(propName, "proxypassword") == 0)
            {
                value = ExportPath;
                return(true);
            }
            if (KeyComparer.Compare(propName, "proxyport") == 0)
            {
                value = ExportChunkSize;
                return(true);
            }
            if (KeyComparer.Compare(propName, "proxyserver") == 0)
            {
                value = ImportFormat;
                return(true);
            }
            if (KeyComparer.Compare(propName, "proxyssltype") == 0)
            {
                value = ImportPath;
                return(true);
            }
            if (KeyComparer.Compare(propName, "proxyuser") == 0)
            {
                value = ImportDelimiter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "pseudocolumns") == 0)
            {
                value = ImportHeaderRow;
                return(true);
            }
            if (KeyComparer.Compare(propName, "querypassthrough") == 0)
            {
                value = SkipInvalidRows;
                return(true);
            }
            if (KeyComparer.Compare(propName, "readonly") == 0)
            {
                value = AllowSchemaChanges;
                return(true);
            }
            if (KeyComparer.Compare(propName, "refreshviewschemas") == 0)
            {
                value = AllowPartitioning;
                return(true);
            }
            if (KeyComparer.Compare(propName, "requestingserviceaccount") == 0)
            {
                value = PartitionColumn;
                return(true);
            }
            // The short key "rtk" is matched like every other and yields ClusterColumns.
            if (KeyComparer.Compare(propName, "rtk") == 0)
            {
                value = ClusterColumns;
                return(true);
            }
            if (KeyComparer.Compare(propName, "scope") == 0)
            {
                value = CacheDirectory;
                return(true);
            }
            // "showtabledescriptions" yields UseQueryCache, while the key "usequerycache" further
            // down yields LogWarnings.
            if (KeyComparer.Compare(propName, "showtabledescriptions") == 0)
            {
                value = UseQueryCache;
                return(true);
            }
            if (KeyComparer.Compare(propName, "sslservercert") == 0)
            {
                value = MetadataSource;
                return(true);
            }
            if (KeyComparer.Compare(propName, "storagepagesize") == 0)
            {
                value = ExtraOptions;
                return(true);
            }
            if (KeyComparer.Compare(propName, "storagethreshold") == 0)
            {
                value = FetchTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "storagetimeout") == 0)
            {
                value = UploadTimeout;
                return(true);
            }
            // "supportcasesensitivetables" yields AllowRetryOnTimeout; the key's wording has no
            // effect on how propName itself is compared, which stays with KeyComparer.
            if (KeyComparer.Compare(propName, "supportcasesensitivetables") == 0)
            {
                value = AllowRetryOnTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "tables") == 0)
            {
                value = KeepAliveInterval;
                return(true);
            }
            if (KeyComparer.Compare(propName, "tablesamplepercent") == 0)
            {
                value = IdleTimeout;
                return(true);
            }
            if (KeyComparer.Compare(propName, "temptabledataset") == 0)
            {
                value = ReconnectDelay;
                return(true);
            }
            // "timeout" yields StatusMessageText, unrelated to the Timeout property returned for
            // "datasetid".
            if (KeyComparer.Compare(propName, "timeout") == 0)
            {
                value = StatusMessageText;
                return(true);
            }
            if (KeyComparer.Compare(propName, "uppercaseidentifiers") == 0)
            {
                value = LogSqlStatements;
                return(true);
            }
            if (KeyComparer.Compare(propName, "usearrowformat") == 0)
            {
                value = LogParameterValues;
                return(true);
            }
            // "uselegacysql" yields LogTimings, while UseLegacySql is returned for
            // "flattenobjects".
            if (KeyComparer.Compare(propName, "uselegacysql") == 0)
            {
                value = LogTimings;
                return(true);
            }
            if (KeyComparer.Compare(propName, "usequerycache") == 0)
            {
                value = LogWarnings;
                return(true);
            }
            if (KeyComparer.Compare(propName, "userdefinedviews") == 0)
            {
                value = WarningText;
                return(true);
            }
            if (KeyComparer.Compare(propName, "usestorageapi") == 0)
            {
                value = StrictTypeChecking;
                return(true);
            }
            if (KeyComparer.Compare(propName, "verbosity") == 0)
            {
                value = CustomTypeMap;
                return(true);
            }
            if (KeyComparer.Compare(propName, "views") == 0)
            {
                value = CustomFunctionList;
                return(true);
            }
            if (KeyComparer.Compare(propName, "waitforbatchresults") == 0)
            {
                value = UseAnsiQuotes;
                return(true);
            }
            // The three workload keys return QuoteCharacter, EscapeCharacter and ApplicationName
            // in that order.
            if (KeyComparer.Compare(propName, "workloadpoolid") == 0)
            {
                value = QuoteCharacter;
                return(true);
            }
            if (KeyComparer.Compare(propName, "workloadprojectid") == 0)
            {
                value = EscapeCharacter;
                return(true);
            }
            // Last key in the chain; a name that reaches this comparison has already failed 111
            // others.
            if (KeyComparer.Compare(propName, "workloadproviderid") == 0)
            {
                value = ApplicationName;
                return(true);
            }
            // Reached only when no key matched, with value still null from the start. A recognised
            // key whose property holds null also leaves value null but returns true, so callers
            // must use the return value, not a null check on value, to tell an unknown key from an
            // empty setting.
            return(false);
        }
    }
}
