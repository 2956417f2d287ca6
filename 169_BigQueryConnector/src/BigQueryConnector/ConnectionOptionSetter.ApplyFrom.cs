/*
 * Fills gaps in a ConnectionProperties set with defaults taken from this settings object. For each
 * key in a fixed list, the key is checked with ContainsKey, and only when it is absent is an entry
 * added through c.h with the string form of one property. Keys the caller already supplied are
 * never touched. Each default property is read only for keys that are missing. The blocks run in
 * source order, so an exception in one block stops every block after it.
 */
namespace BigQueryConnector {
    internal sealed partial class ConnectionOptionSetter : ProviderSettings {
        /// <summary>
        /// Sets default connection properties.
        /// </summary>
        public override void ApplyFrom(ConnectionProperties c) {
            {
                // Every block has this shape. The presence test wraps the literal in
                // StringUtils.hy, but the write wraps the same literal in StringUtils.ho. A new
                // block has to keep that pairing to match its neighbours. The braces only group
                // the lines and declare no locals.
                if (! c.ContainsKey(StringUtils.hy("AllowAggregateParameters")))
                    c.h(StringUtils.ho("AllowAggregateParameters"), AllowBulkInsert.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AllowedTableTypes")))
                    c.h(StringUtils.ho("AllowedTableTypes"), AuthScheme.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AllowLargeResultSets")))
                    c.h(StringUtils.ho("AllowLargeResultSets"), this.EnableLogging.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AllowUpdatesWithoutKey")))
                    c.h(StringUtils.ho("AllowUpdatesWithoutKey"), UseCache.ToString());
            }
            {
                // The value written under each key is whichever property the block names. A change
                // to a default goes in that property, not in the key literal.
                if (! c.ContainsKey(StringUtils.hy("ApplicationName")))
                    c.h(StringUtils.ho("ApplicationName"), ProjectId.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AuditLimit")))
                    c.h(StringUtils.ho("AuditLimit"), DatasetName.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AuditMode")))
                    c.h(StringUtils.ho("AuditMode"), TableName.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AuthScheme")))
                    c.h(StringUtils.ho("AuthScheme"), SchemaName.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AutoCache")))
                    c.h(StringUtils.ho("AutoCache"), IncludeTables.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("AWSWorkloadIdentityConfig")))
                    c.h(StringUtils.ho("AWSWorkloadIdentityConfig"), ServiceAccountEmail.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("BigQueryOptions")))
                    c.h(StringUtils.ho("BigQueryOptions"), this.PrivateKeyPath.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("BillingProjectId")))
                    c.h(StringUtils.ho("BillingProjectId"), OAuthClientId.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("BrowsableSchemas")))
                    c.h(StringUtils.ho("BrowsableSchemas"), OAuthClientSecret.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CacheConnection")))
                    c.h(StringUtils.ho("CacheConnection"), OAuthAccessToken.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CacheDriver")))
                    c.h(StringUtils.ho("CacheDriver"), OAuthRefreshToken.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CacheLocation")))
                    c.h(StringUtils.ho("CacheLocation"), ProxyHost.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CacheMetadata")))
                    c.h(StringUtils.ho("CacheMetadata"), UseProxy.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CacheProvider")))
                    c.h(StringUtils.ho("CacheProvider"), ProxyUser.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CacheTolerance")))
                    c.h(StringUtils.ho("CacheTolerance"), ProxyPort.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("CallbackURL")))
                    c.h(StringUtils.ho("CallbackURL"), ProxyPassword.ToString());
            }
            {
                // Timeout-style numeric or boolean values reach c only as strings, so whatever
                // reads c later has to parse them back.
                if (! c.ContainsKey(StringUtils.hy("DatasetId")))
                    c.h(StringUtils.ho("DatasetId"), Timeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("DefaultDomain")))
                    c.h(StringUtils.ho("DefaultDomain"), RetryCount.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("DelegatedServiceAccounts")))
                    c.h(StringUtils.ho("DelegatedServiceAccounts"), PageSize.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("DestinationTable")))
                    c.h(StringUtils.ho("DestinationTable"), MaxRows.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("EmptyArraysAsNull")))
                    c.h(StringUtils.ho("EmptyArraysAsNull"), TrackChanges.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("EnableForeignKeyDetection")))
                    c.h(StringUtils.ho("EnableForeignKeyDetection"), ShowDataTypes.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FilterColumns")))
                    c.h(StringUtils.ho("FilterColumns"), LocationRegion.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FirewallPassword")))
                    c.h(StringUtils.ho("FirewallPassword"), this.QueryPriority.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FirewallPort")))
                    c.h(StringUtils.ho("FirewallPort"), ConnectionPoolSize.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FirewallServer")))
                    c.h(StringUtils.ho("FirewallServer"), PoolTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FirewallType")))
                    c.h(StringUtils.ho("FirewallType"), DefaultDataset.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FirewallUser")))
                    c.h(StringUtils.ho("FirewallUser"), this.ApiEndpoint.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("FlattenObjects")))
                    c.h(StringUtils.ho("FlattenObjects"), UseLegacySql.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("GCSBucket")))
                    c.h(StringUtils.ho("GCSBucket"), TempTablePrefix.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("GCSBucketFolder")))
                    c.h(StringUtils.ho("GCSBucketFolder"), StorageBucket.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("GenerateSchemaFiles")))
                    c.h(StringUtils.ho("GenerateSchemaFiles"), this.CharsetName.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("HidePartitionColumns")))
                    c.h(StringUtils.ho("HidePartitionColumns"), EnableCompression.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("IncludeDualTable")))
                    c.h(StringUtils.ho("IncludeDualTable"), AllowLargeResults.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("InitiateOAuth")))
                    c.h(StringUtils.ho("InitiateOAuth"), ResultCacheTable.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("InsertMode")))
                    c.h(StringUtils.ho("InsertMode"), this.ReadTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("LimitKeySize")))
                    c.h(StringUtils.ho("LimitKeySize"), MaxRetries.ToString());
            }
            {
                // The key check is per key, so a caller that sets some keys and not others gets
                // defaults for just the absent ones. For example, a c holding only ProjectId still
                // receives a Location entry here.
                if (! c.ContainsKey(StringUtils.hy("Location")))
                    c.h(StringUtils.ho("Location"), BillingProject.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Logfile")))
                    c.h(StringUtils.ho("Logfile"), QuotaProject.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("LogModules")))
                    c.h(StringUtils.ho("LogModules"), this.KeyFilePassword.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MapBigintToVarchar")))
                    c.h(StringUtils.ho("MapBigintToVarchar"), UseServiceAccount.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MapToInt")))
                    c.h(StringUtils.ho("MapToInt"), UseSslConnection.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MapToLongVarchar")))
                    c.h(StringUtils.ho("MapToLongVarchar"), SslCertificatePath.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MapToWVarchar")))
                    c.h(StringUtils.ho("MapToWVarchar"), VerifyServerCertificate.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MaximumBillingTier")))
                    c.h(StringUtils.ho("MaximumBillingTier"), this.ServerHostname.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MaximumBytesBilled")))
                    c.h(StringUtils.ho("MaximumBytesBilled"), this.ServerPort.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MaximumColumnSize")))
                    c.h(StringUtils.ho("MaximumColumnSize"), LoginTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MaxLogFileCount")))
                    c.h(StringUtils.ho("MaxLogFileCount"), CommandTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MaxLogFileSize")))
                    c.h(StringUtils.ho("MaxLogFileSize"), this.LogFilePath.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("MaxRows")))
                    c.h(StringUtils.ho("MaxRows"), LogLevel.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthAccessToken")))
                    c.h(StringUtils.ho("OAuthAccessToken"), LogFileSize.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthClientId")))
                    c.h(StringUtils.ho("OAuthClientId"), UserAgentText.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthClientSecret")))
                    c.h(StringUtils.ho("OAuthClientSecret"), this.RegionFilter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthExpiresIn")))
                    c.h(StringUtils.ho("OAuthExpiresIn"), SchemaFilter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthJWTCert")))
                    c.h(StringUtils.ho("OAuthJWTCert"), this.CatalogFilter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthJWTCertPassword")))
                    c.h(StringUtils.ho("OAuthJWTCertPassword"), TableFilter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthJWTCertSubject")))
                    c.h(StringUtils.ho("OAuthJWTCertSubject"), ColumnFilter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthJWTCertType")))
                    c.h(StringUtils.ho("OAuthJWTCertType"), ViewHandling.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthJWTIssuer")))
                    c.h(StringUtils.ho("OAuthJWTIssuer"), ProcedureHandling.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthJWTSubject")))
                    c.h(StringUtils.ho("OAuthJWTSubject"), this.DefaultCollation.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthRefreshToken")))
                    c.h(StringUtils.ho("OAuthRefreshToken"), this.LocaleName.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthSettingsLocation")))
                    c.h(StringUtils.ho("OAuthSettingsLocation"), this.TimeZoneName.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthTokenTimestamp")))
                    c.h(StringUtils.ho("OAuthTokenTimestamp"), DateFormat.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("OAuthVerifier")))
                    c.h(StringUtils.ho("OAuthVerifier"), this.TimeFormat.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Offline")))
                    c.h(StringUtils.ho("Offline"), UseBulkApi.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Other")))
                    c.h(StringUtils.ho("Other"), this.BatchSize.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("PageSize")))
                    c.h(StringUtils.ho("PageSize"), this.FetchDirection.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("PollingInterval")))
                    c.h(StringUtils.ho("PollingInterval"), this.ResultSetType.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("PrimaryKeyIdentifiers")))
                    c.h(StringUtils.ho("PrimaryKeyIdentifiers"), ExecutionMode.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("PrivateEndpointName")))
                    c.h(StringUtils.ho("PrivateEndpointName"), JobPriority.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProjectId")))
                    c.h(StringUtils.ho("ProjectId"), JobLabel.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxyAuthScheme")))
                    c.h(StringUtils.ho("ProxyAuthScheme"), JobPrefix.ToString());
            }
            {
                // This block is the one place where the key literal and the property share a name.
                // All other blocks pair a key with a property named differently.
                if (! c.ContainsKey(StringUtils.hy("ProxyAutoDetect")))
                    c.h(StringUtils.ho("ProxyAutoDetect"), ProxyAutoDetect.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxyExceptions")))
                    c.h(StringUtils.ho("ProxyExceptions"), ExportFormat.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxyPassword")))
                    c.h(StringUtils.ho("ProxyPassword"), ExportPath.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxyPort")))
                    c.h(StringUtils.ho("ProxyPort"), ExportChunkSize.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxyServer")))
                    c.h(StringUtils.ho("ProxyServer"), ImportFormat.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxySSLType")))
                    c.h(StringUtils.ho("ProxySSLType"), ImportPath.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ProxyUser")))
                    c.h(StringUtils.ho("ProxyUser"), ImportDelimiter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("PseudoColumns")))
                    c.h(StringUtils.ho("PseudoColumns"), ImportHeaderRow.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("")))
                    c.h(StringUtils.ho(""), SkipInvalidRows.ToString());
            }
            {
                // Supplying a key explicitly, even with an empty value, counts as present for
                // ContainsKey, and then no default is written.
                if (! c.ContainsKey(StringUtils.hy("Readonly")))
                    c.h(StringUtils.ho("Readonly"), AllowSchemaChanges.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("RefreshViewSchemas")))
                    c.h(StringUtils.ho("RefreshViewSchemas"), AllowPartitioning.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("RequestingServiceAccount")))
                    c.h(StringUtils.ho("RequestingServiceAccount"), PartitionColumn.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("RTK")))
                    c.h(StringUtils.ho("RTK"), ClusterColumns.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Scope")))
                    c.h(StringUtils.ho("Scope"), CacheDirectory.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("ShowTableDescriptions")))
                    c.h(StringUtils.ho("ShowTableDescriptions"), UseQueryCache.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("SSLServerCert")))
                    c.h(StringUtils.ho("SSLServerCert"), MetadataSource.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("StoragePageSize")))
                    c.h(StringUtils.ho("StoragePageSize"), ExtraOptions.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("StorageThreshold")))
                    c.h(StringUtils.ho("StorageThreshold"), FetchTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("StorageTimeout")))
                    c.h(StringUtils.ho("StorageTimeout"), UploadTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("SupportCaseSensitiveTables")))
                    c.h(StringUtils.ho("SupportCaseSensitiveTables"), AllowRetryOnTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Tables")))
                    c.h(StringUtils.ho("Tables"), KeepAliveInterval.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("TableSamplePercent")))
                    c.h(StringUtils.ho("TableSamplePercent"), IdleTimeout.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("TempTableDataset")))
                    c.h(StringUtils.ho("TempTableDataset"), ReconnectDelay.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Timeout")))
                    c.h(StringUtils.ho("Timeout"), StatusMessageText.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("UpperCaseIdentifiers")))
                    c.h(StringUtils.ho("UpperCaseIdentifiers"), LogSqlStatements.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("UseArrowFormat")))
                    c.h(StringUtils.ho("UseArrowFormat"), LogParameterValues.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("UseLegacySQL")))
                    c.h(StringUtils.ho("UseLegacySQL"), LogTimings.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("UseQueryCache")))
                    c.h(StringUtils.ho("UseQueryCache"), LogWarnings.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("UserDefinedViews")))
                    c.h(StringUtils.ho("UserDefinedViews"), WarningText.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("UseStorageAPI")))
                    c.h(StringUtils.ho("UseStorageAPI"), StrictTypeChecking.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Verbosity")))
                    c.h(StringUtils.ho("Verbosity"), CustomTypeMap.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("Views")))
                    c.h(StringUtils.ho("Views"), CustomFunctionList.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("WaitForBatchResults")))
                    c.h(StringUtils.ho("WaitForBatchResults"), UseAnsiQuotes.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("WorkloadPoolId")))
                    c.h(StringUtils.ho("WorkloadPoolId"), QuoteCharacter.ToString());
            }
            {
                if (! c.ContainsKey(StringUtils.hy("WorkloadProjectId")))
                    c.h(StringUtils.ho("WorkloadProjectId"), EscapeCharacter.ToString());
            }
            {
                // This is the last default. Nothing after it changes c, so the final contents are
                // the caller's entries plus the defaults added above.
                if (! c.ContainsKey(StringUtils.hy("WorkloadProviderId")))
                    c.h(StringUtils.ho("WorkloadProviderId"), ApplicationName.ToString());
            }

        }
    }
}
