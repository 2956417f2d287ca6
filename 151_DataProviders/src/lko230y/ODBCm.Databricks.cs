using System;
using System.Collections.Generic;
using System.Threading;

namespace lko230y
{
    /// <summary>
    /// Extends Jms and implements En; all server traffic goes through the inherited elg connection
    /// and elh helper, and eli supplies the connection properties. Each instance keeps its own
    /// batch buffers and catalog tracking; the static exk map is the only state shared across
    /// instances.
    /// </summary>
    internal class xFn : Jms, En
    {
        /// <summary>
        /// The three storage codes held in cloudStorageType. DbfsStorage is the fallback for any
        /// CloudStorageType value the constructor does not recognise, and it is the only code that
        /// needs no account, secret or container.
        /// </summary>
        private const int DbfsStorage = 0;
        private const int AzureBlobStorage = 1;
        private const int AwsS3Storage = 2;

        /// <summary>
        /// Static cache that maps a data type code to a Spark type name. yM.v fills it on first
        /// use, and every instance and batch then shares it.
        /// </summary>
        public static BUh<int, string> exk;
        /// <summary>
        /// Global row counter across all batches since the last sW. EV stores each row under this
        /// index and then advances it, and su sizes its result array from it; three rows of one
        /// statement followed by two of another get indexes 0 to 4 and a five-element result.
        /// </summary>
        private int bufferedRowCount;
        /// <summary>
        /// Batches in arrival order. EV only ever compares with and appends to the last batch, so
        /// rows of statements A, B, A make three batches rather than two.
        /// </summary>
        private FUD<xFn.yM> batches;
        private BUh<Exception, int[]> batchErrors;
        /// <summary>
        /// Set once xFF.X has run for an upload batch, so that preparation happens only once per
        /// instance.
        /// </summary>
        private bool uploadPrepared;
        private xFT serverInfo;
        /// <summary>
        /// Read from ConnectRetryWaitTime in sK, with -1 as the fallback. Only a positive value
        /// turns a 503 during session open into a retryable Ah instead of a plain error.
        /// </summary>
        private int connectRetryWaitTime;
        private int cloudStorageType;
        private bool storeTableInCloud;
        /// <summary>
        /// True once EnsureCloudStorageMounted has found or created the mount; sK resets it on
        /// every connect.
        /// </summary>
        private bool cloudStorageMounted;
        private string cloudAccount;
        private string cloudSecret;
        private string cloudContainer;
        private string awsRegion;
        /// <summary>
        /// Mount path derived in the constructor from the storage type, account and container; it
        /// stays null for DBFS.
        /// </summary>
        private string mountPoint;
        /// <summary>
        /// Guards ValidateCloudProperties, so the account, secret and container checks run only for
        /// the first upload batch.
        /// </summary>
        private bool cloudPropertiesValidated;
        /// <summary>
        /// This field and azureAdTokens hold the token source used as the password for the
        /// AzureServicePrincipal and AzureAD schemes; sJ cleans up whichever of them is set.
        /// </summary>
        private xFR servicePrincipalTokens;
        private xRZ azureAdTokens;
        private xFs queryPreprocessor;
        /// <summary>
        /// Parsed form of primaryKeyIdentifiersSetting, built lazily by EL the first time it is
        /// needed.
        /// </summary>
        private FnE primaryKeyIdentifiers;
        /// <summary>
        /// Catalog the session is taken to be using. YM sets it from the session namespace and
        /// UseCatalog updates it, which lets UseCatalog skip USE CATALOG when the name does not
        /// change.
        /// </summary>
        private string currentCatalog;
        /// <summary>
        /// When false, metadata results report the catalog as "EvdeFen" and the requested catalog
        /// is forced to defaultCatalog. YM also clears this flag when the server reports no catalog
        /// support.
        /// </summary>
        private bool useLegacyDataModel;
        /// <summary>
        /// Set from the open-session response in YM. FilterCatalogs clears it if SHOW CATALOGS
        /// yields nothing, and from then on the single defaultCatalogs entry is used.
        /// </summary>
        private bool catalogsSupported;
        /// <summary>
        /// One-element list that holds the session's initial catalog; it is returned whenever
        /// catalogs are treated as unsupported.
        /// </summary>
        private FUD<FZs> defaultCatalogs;
        /// <summary>
        /// When false, a null catalog argument to a metadata call falls back to defaultCatalog, and
        /// a null schema falls back to defaultSchema if a database was configured.
        /// </summary>
        private bool queryAllMetadata;
        private string primaryKeyIdentifiersSetting;
        private string defaultCatalog;
        private string defaultSchema;
        /// <summary>
        /// True only when the database property was set. Otherwise defaultSchema is the literal
        /// "default" and is never used as a schema filter.
        /// </summary>
        private bool databaseSpecified;
        /// <summary>
        /// Set from UseCloudFetch in sK and cleared again there if serverInfo.U() is false. X uses
        /// it to set the extra request flags and to pick Jlh over xFB.
        /// </summary>
        protected internal bool x = false; //Use Cloud Fetch

        /// <summary>
        /// Resolves the storage type and cloud credentials from the properties and precomputes the
        /// mount point. Checking is deferred to ValidateCloudProperties, so missing values fail
        /// only when the first upload batch is created.
        /// </summary>
        public xFn(wJ properties) : base(properties)
        {
            uploadPrepared = false;
            string storageType = properties.OM("CloudStorageType");
            // Any CloudStorageType value other than these two, as tested with aE.Fh, selects DBFS.
            if (aE.Fh(storageType, "Azure Blob storage"))
            {
                cloudStorageType = AzureBlobStorage;
            }
            else if (aE.Fh(storageType, "AWS S3"))
            {
                cloudStorageType = AwsS3Storage;
            }
            else
            {
                cloudStorageType = DbfsStorage;
            }
            if (cloudStorageType == AzureBlobStorage)
            {
                cloudAccount = properties.OM("AzureStorageAccount");
                cloudSecret = properties.OM("AzureAccessKey");
                cloudContainer = properties.OM("AzureBlobContainer");
                // Built under /mnt/CloudStorage, the root that IsCloudStoredDeltaTable tests,
                // followed by /AzureBlobStorage/, the account, a slash and the container.
                mountPoint = new JJE("/mnt/CloudStorage").CM("/AzureBlobStorage/").CM(cloudAccount).CM("/").CM(cloudContainer).ToString();
            }
            else if (cloudStorageType == AwsS3Storage)
            {
                cloudAccount = properties.OM("AWSAccessKey");
                cloudSecret = properties.OM("AWSSecretKey");
                cloudContainer = properties.OM("AWSS3Bucket");
                awsRegion = properties.OM("AWSRegion");
                // An S3 mount path uses only the bucket under /AWSS3/; the access key is not part
                // of it.
                mountPoint = new JJE("/mnt/CloudStorage").CM("/AWSS3/").CM(cloudContainer).ToString();
            }
            cloudPropertiesValidated = false;
        }

        /// <summary>
        /// Wraps a name in backticks and doubles any backtick inside it, so a`b becomes `a``b`;
        /// null gives the empty quoted name ``. Every identifier this class splices into SQL text
        /// goes through here.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name == null ? "" : name.Replace("`", "``")) + "`";
        }

        /// <summary>
        /// Escapes backslashes first and then single and double quotes, so the backslashes added
        /// for quotes are not escaped a second time: a'b\c becomes a\'b\\c. It is used for values
        /// placed inside Python string literals in generated scripts; null passes through
        /// unchanged.
        /// </summary>
        private static string EscapePythonString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Returns the catalog list. Without the legacy data model the result is always the single
        /// name "EvdeFen". Otherwise FilterCatalogs runs, restricted to defaultCatalog unless
        /// QueryAllMetadata is on.
        /// </summary>
        public FZs[] si()
        {
            string catalogFilter = null;
            FZs[] result;
            if (!queryAllMetadata)
            {
                catalogFilter = defaultCatalog;
            }
            if (!useLegacyDataModel)
            {
                result = FZs.F(new string[] { "EvdeFen" });
            }
            else
            {
                FUD<FZs> catalogs = FilterCatalogs(catalogFilter);
                result = catalogs.A();
            }
            return result;
        }

        /// <summary>
        /// Lists catalogs and narrows them by pattern. An empty SHOW CATALOGS result switches this
        /// instance to defaultCatalogs for good. A pattern whose condition code IsPatternCondition
        /// accepts goes through MatchesCondition and can keep several catalogs; any other pattern
        /// is treated as a name and keeps at most the first matching catalog, because the loop
        /// breaks on it.
        /// </summary>
        private FUD<FZs> FilterCatalogs(string pattern)
        {
            if (!catalogsSupported)
            {
                return defaultCatalogs;
            }
            FUD<FZs> catalogs = QueryCatalogs();
            // Zero catalogs, which is also what QueryCatalogs returns when its statement fails, is
            // taken to mean catalogs are unsupported.
            if (catalogs.YV() == 0)
            {
                catalogsSupported = false;
                return defaultCatalogs;
            }
            if (aE.BF(pattern))
            {
                return catalogs;
            }
            FUD<FZs> filtered = new FUD<FZs>(catalogs.YV());
            FFc condition = FFc.m(pattern, "CatalogName", true);
            if (IsPatternCondition(condition))
            {
                foreach (FZs catalog in catalogs)
                {
                    if (MatchesCondition(condition, catalog.R()))
                    {
                        filtered.Add(catalog);
                    }
                }
            }
            else
            {
                foreach (FZs catalog in catalogs)
                {
                    if (aE.Fh(pattern, catalog.R()))
                    {
                        filtered.Add(catalog);
                        break;
                    }
                }
            }
            return filtered;
        }

        /// <summary>
        /// Reads column 0 of SHOW CATALOGS, passes each name through serverInfo.F and drops the
        /// name exactly equal to "system". Failures are swallowed, so the caller sees an empty
        /// list, and the reader is still closed in finally.
        /// </summary>
        private FUD<FZs> QueryCatalogs()
        {
            FUD<FZs> catalogs = new FUD<FZs>();
            pl reader = null;
            try
            {
                try
                {
                    reader = G(elg, elh, "SHOW CATALOGS");
                    while (reader.ON())
                    {
                        string name = (string)reader.su(0, 16);
                        name = serverInfo.F(name);
                        if (!name.Equals("system"))
                        {
                            catalogs.Add(new FZs(name, null));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.OY();
                }
            }
            // When serverInfo.w() is true, "samples" is appended if SHOW CATALOGS did not list it,
            // so it still appears in the results.
            if (serverInfo.w())
            {
                bool samplesMissing = true;
                for (int i = 0; i < catalogs.YV(); i++)
                {
                    if (aE.Fh("samples", catalogs.Lx(i).R()))
                    {
                        samplesMissing = false;
                        break;
                    }
                }
                if (samplesMissing)
                {
                    catalogs.Add(new FZs("samples", null));
                }
            }
            return catalogs;
        }

        /// <summary>
        /// Collects the schemas of every catalog that FilterCatalogs keeps, each filtered by
        /// schemaPattern. The pattern comes from defaultSchema only when a database was configured
        /// and QueryAllMetadata is off; otherwise every schema is returned. Outside the legacy
        /// model the server is queried with defaultCatalog, and each result's catalog is rewritten
        /// afterwards.
        /// </summary>
        public BRY[] sH(string catalog)
        {
            string schemaPattern = null;
            if (!queryAllMetadata)
            {
                if (catalog == null)
                {
                    catalog = defaultCatalog;
                }
                if (databaseSpecified)
                {
                    schemaPattern = defaultSchema;
                }
            }
            if (!useLegacyDataModel)
            {
                catalog = defaultCatalog;
            }
            FUD<BRY> schemas = new FUD<BRY>();
            FUD<FZs> catalogs = FilterCatalogs(catalog);
            foreach (FZs catalogEntry in catalogs)
            {
                FUD<BRY> catalogSchemas = FilterSchemas(catalogEntry.R(), schemaPattern);
                foreach (BRY schema in catalogSchemas)
                {
                    schemas.Add(schema);
                }
            }
            if (!useLegacyDataModel)
            {
                for (int i = 0; i < schemas.YV(); i++)
                {
                    BRY schema = schemas.Lx(i);
                    // Each entry is replaced by a new one that keeps only the schema name from B()
                    // under the catalog "EvdeFen".
                    schemas.F(i, new BRY("EvdeFen", schema.B(), null));
                }
            }
            return schemas.A();
        }

        /// <summary>
        /// Follows the same pattern rules as FilterCatalogs: an empty pattern returns every schema,
        /// a condition code that IsPatternCondition accepts may keep several, and a plain name
        /// keeps at most the first match.
        /// </summary>
        private FUD<BRY> FilterSchemas(string catalog, string pattern)
        {
            FUD<BRY> schemas = QuerySchemas(catalog);
            if (aE.BF(pattern))
            {
                return schemas;
            }
            FUD<BRY> filtered = new FUD<BRY>();
            FFc condition = FFc.m(pattern, "SchemaName", true);
            if (IsPatternCondition(condition))
            {
                foreach (BRY schema in schemas)
                {
                    if (MatchesCondition(condition, schema.B()))
                    {
                        filtered.Add(schema);
                    }
                }
            }
            else
            {
                foreach (BRY schema in schemas)
                {
                    if (aE.Fh(pattern, schema.B()))
                    {
                        filtered.Add(schema);
                        break;
                    }
                }
            }
            return filtered;
        }

        /// <summary>
        /// Uses SHOW DATABASES IN with the quoted catalog when a catalog is given and catalogs are
        /// supported; otherwise it sends plain SHOW DATABASES, which applies to the current session
        /// catalog. Each result keeps the catalog name that was passed in, not one read back from
        /// the server.
        /// </summary>
        private FUD<BRY> QuerySchemas(string catalog)
        {
            FUD<BRY> schemas = new FUD<BRY>();
            string sql;
            if (!aE.BF(catalog) && catalogsSupported)
            {
                sql = "SHOW DATABASES IN " + QuoteIdentifier(catalog);
            }
            else
            {
                sql = "SHOW DATABASES";
            }
            pl reader = G(elg, elh, sql);
            try
            {
                while (reader.ON())
                {
                    string name = (string)reader.su(0, 16);
                    // information_schema is hidden only for the catalog named exactly "main";
                    // every other catalog lists it.
                    if (!catalog.Equals("main") || !name.Equals("information_schema"))
                    {
                        schemas.Add(new BRY(catalog, name, null));
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.OY();
                }
            }
            return schemas;
        }

        /// <summary>
        /// Lists exactly the condition codes that MatchesCondition handles. Any other code makes
        /// the callers fall back to an exact name lookup, so a new code must be added to both
        /// methods.
        /// </summary>
        private bool IsPatternCondition(FFc condition)
        {
            return condition.R == 0 || condition.R == 4 || condition.R == 2 || condition.R == 3 || condition.R == 6;
        }

        /// <summary>
        /// Maps the condition code in R to one aE or JJs test of value against the pattern text r.
        /// Code 0 matches every value, and code 6 negates the JJs.R result; an unlisted code leaves
        /// matches false.
        /// </summary>
        private bool MatchesCondition(FFc condition, string value)
        {
            string pattern = condition.r;
            bool matches = false;
            if (0 == condition.R)
            {
                matches = true;
            }
            else if (2 == condition.R)
            {
                matches = aE.FB(value, pattern, true);
            }
            else if (3 == condition.R)
            {
                matches = aE.FJ(value, pattern, true);
            }
            else if (4 == condition.R)
            {
                matches = aE.Fx(value, pattern, true);
            }
            else if (6 == condition.R)
            {
                matches = !JJs.R(value, pattern);
            }
            return matches;
        }

        /// <summary>
        /// Lists tables and views for each catalog that FilterCatalogs keeps. It switches the
        /// session to that catalog first, because SHOW VIEWS is scoped only by schema. Afterwards
        /// it restores the previous catalog, optionally adds table comments, and reports the
        /// catalog as "EvdeFen" outside the legacy model.
        /// </summary>
        public BRU[] Y(string catalog, string schemaPattern, string tablePattern, string[] tableTypes)
        {
            if (!queryAllMetadata)
            {
                if (catalog == null)
                {
                    catalog = defaultCatalog;
                }
                if (schemaPattern == null && databaseSpecified)
                {
                    schemaPattern = defaultSchema;
                }
            }
            if (!useLegacyDataModel)
            {
                catalog = defaultCatalog;
            }
            // A one-element type list holding "TABLE" gives 1 (tables without views) and one
            // holding "VIEW" gives 2 (views only). A null list, several types or any other value
            // gives 0 (both kinds); for example {"TABLE", "VIEW"} has two elements, so both kinds
            // are returned.
            int typeFilter = 0;
            if (tableTypes != null && tableTypes.Length == 1)
            {
                if (aE.Fh(tableTypes[0], "TABLE"))
                {
                    typeFilter = 1;
                }
                else if (aE.Fh(tableTypes[0], "VIEW"))
                {
                    typeFilter = 2;
                }
            }
            string previousCatalog = currentCatalog;
            FUD<BRU> tables = new FUD<BRU>();
            FUD<FZs> catalogs = FilterCatalogs(catalog);
            foreach (FZs catalogEntry in catalogs)
            {
                FUD<BRU> catalogTables = new FUD<BRU>();
                string catalogName = catalogEntry.R();
                // Switches the session catalog so that the schema-only SHOW VIEWS in QueryViews
                // runs against this catalog; UseCatalog sends nothing when this catalog is already
                // current.
                UseCatalog(catalogName, false, false);
                FUD<BRY> schemas = FilterSchemas(catalogName, schemaPattern);
                if (typeFilter == 0)
                {
                    FUD<BRU> allTables = QueryTables(catalogName, schemaPattern, tablePattern, null);
                    allTables = FilterTablesByName(allTables, schemaPattern, tablePattern);
                    FUD<BRU> views = QueryViews(schemas, tablePattern);
                    // QueryTables marks every row as "TABLE". A row whose catalog, schema and name
                    // all equal a view's is replaced by that view entry, so it reports "VIEW".
                    foreach (BRU table in allTables)
                    {
                        BRU entry = table;
                        foreach (BRU view in views)
                        {
                            if (aE.Fh(table.R(), view.R()) && aE.Fh(table.F(), view.F()) && aE.Fh(table.B(), view.B()))
                            {
                                entry = view;
                                break;
                            }
                        }
                        catalogTables.Add(entry);
                    }
                }
                else if (typeFilter == 1)
                {
                    FUD<BRU> allTables = QueryTables(catalogName, schemaPattern, tablePattern, null);
                    allTables = FilterTablesByName(allTables, schemaPattern, tablePattern);
                    FUD<BRU> views = QueryViews(schemas, tablePattern);
                    // ExcludeViews compares only schema and name, and both lists here were
                    // requested for the same catalogName.
                    catalogTables = ExcludeViews(allTables, views);
                }
                else if (typeFilter == 2)
                {
                    catalogTables = QueryViews(schemas, tablePattern);
                }
                foreach (BRU table in catalogTables)
                {
                    tables.Add(table);
                }
            }
            // Restores the catalog that was current before the loop, so callers see no lasting
            // switch.
            UseCatalog(previousCatalog, false, false);
            // When QueryTableDetails passes aE.FO, AddTableDetails runs one describe per table.
            if (aE.FO(eli.OM("QueryTableDetails"), false))
            {
                tables = AddTableDetails(catalog, tables);
            }
            if (!useLegacyDataModel)
            {
                for (int i = 0; i < tables.YV(); i++)
                {
                    BRU table = tables.Lx(i);
                    tables.F(i, new BRU("EvdeFen", table.F(), table.B(), table.n(), table.G(), table.U(), table.h(), null));
                }
            }
            return tables.A();
        }

        /// <summary>
        /// Runs SHOW VIEWS IN each schema and takes the view name from column 1; only the schema is
        /// named, so the current session catalog applies. An empty tablePattern keeps every view,
        /// condition codes go through MatchesCondition, a pattern with an underscore after its
        /// first character goes through aE.Jp, and any other pattern needs aE.Fh to accept the
        /// name. Failures are wrapped in YO with the cause attached.
        /// </summary>
        private FUD<BRU> QueryViews(FUD<BRY> schemas, string tablePattern)
        {
            FFc condition = FFc.m(tablePattern, "TableName", true);
            FUD<BRU> views = new FUD<BRU>();
            foreach (BRY schema in schemas)
            {
                string catalogName = schema.d();
                string schemaName = schema.B();
                string sql = string.Concat("SHOW VIEWS IN ", QuoteIdentifier(schemaName));
                pl reader = null;
                try
                {
                    try
                    {
                        reader = G(elg, elh, sql);
                        while (reader.ON())
                        {
                            string viewName = (string)reader.su(1, 16);
                            if (aE.BF(tablePattern))
                            {
                                views.Add(new BRU(catalogName, schemaName, viewName, "VIEW", null, null, false, null));
                            }
                            else if (IsPatternCondition(condition))
                            {
                                if (MatchesCondition(condition, viewName))
                                {
                                    views.Add(new BRU(catalogName, schemaName, viewName, "VIEW", null, null, false, null));
                                }
                            }
                            else if (tablePattern.IndexOf("_") > 0)
                            {
                                if (aE.Jp(tablePattern, viewName))
                                {
                                    views.Add(new BRU(catalogName, schemaName, viewName, "VIEW", null, null, false, null));
                                }
                            }
                            else if (aE.Fh(viewName, tablePattern))
                            {
                                views.Add(new BRU(catalogName, schemaName, viewName, "VIEW", null, null, false, null));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new YO("[DatabricksDataContext]", string.Concat("Failed to show views, error: ", aE.Ji(ex)), ex);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.OY();
                    }
                }
            }
            return views;
        }

        /// <summary>
        /// Sends USE CATALOG only when force is set or the name differs from currentCatalog, and
        /// records the new name once G returns. With keepResult the reader goes back to the caller,
        /// which must close it; otherwise it is closed here and null is returned, as it is when
        /// nothing was sent.
        /// </summary>
        private pl UseCatalog(string catalog, bool force, bool keepResult)
        {
            if (force || !aE.Fh(catalog, currentCatalog))
            {
                string sql = "USE CATALOG " + QuoteIdentifier(catalog);
                pl result = G(elg, elh, sql);
                currentCatalog = catalog;
                if (keepResult)
                {
                    return result;
                }
                result.OY();
            }
            return null;
        }

        private FUD<BRU> ExcludeViews(FUD<BRU> tables, FUD<BRU> views)
        {
            FUD<BRU> result = new FUD<BRU>();
            foreach (BRU table in tables)
            {
                bool isView = false;
                foreach (BRU view in views)
                {
                    if (aE.Fh(table.F(), view.F()) && aE.Fh(table.B(), view.B()))
                    {
                        isView = true;
                        break;
                    }
                }
                if (!isView)
                {
                    result.Add(table);
                }
            }
            return result;
        }

        /// <summary>
        /// Describes each table to pick up its comment. A table whose describe fails is logged at
        /// level 3 and left out of the result. A table with an empty comment is kept as it is, and
        /// one with a comment is rebuilt with that comment, while the other optional fields are set
        /// to null or false.
        /// </summary>
        private FUD<BRU> AddTableDetails(string catalog, FUD<BRU> tables)
        {
            FUD<BRU> result = new FUD<BRU>();
            foreach (BRU table in tables)
            {
                string schemaName = table.F();
                string tableName = table.B();
                xFn.yO info = null;
                try
                {
                    info = DescribeTable(table.R(), table.F(), table.B());
                }
                catch (Exception ex)
                {
                    NG(3, aE.BZ("Failed to get detailed table info, catalog: {0}, schema: {1}, table: {2}, error: {3}", new string[] { catalog, schemaName, tableName, aE.Ji(ex) }));
                    continue;
                }
                string comment = info.n;
                if (aE.BF(comment))
                {
                    result.Add(table);
                }
                else
                {
                    result.Add(new BRU(table.R(), schemaName, tableName, table.n(), null, comment, false, null));
                }
            }
            return result;
        }

        /// <summary>
        /// Sends a GetTables request for the catalog, schema pattern and table pattern, then
        /// fetches the metadata and all rows in one request for up to int.MaxValue rows. The whole
        /// exchange holds the elg lock, and each call also locks elg.Da(), the same locking X and
        /// the other metadata calls use. Every row comes back typed "TABLE"; the callers tell views
        /// apart.
        /// </summary>
        private FUD<BRU> QueryTables(string catalog, string schemaPattern, string tablePattern, string tableTypes)
        {
            NG(2, "Executing Query: GetTablesReq [TABLE, VIEW]");
            pl reader = null;
            FUD<BRU> tables = new FUD<BRU>();
            lock (elg)
            {
                TSessionHandle session = elg.U;
                try
                {
                    object syncRoot = elg.Da();
                    TGetTablesReq request = new TGetTablesReq(session);
                    request.S(catalog);
                    request.m(schemaPattern);
                    request.k(tablePattern);
                    TGetTablesResp response;
                    lock (syncRoot)
                    {
                        response = elg.x.xM(request);
                    }
                    Jms.X(response.e(), elh);
                    TGetResultSetMetadataResp metadata;
                    lock (syncRoot)
                    {
                        metadata = elg.x.xW(new TGetResultSetMetadataReq(response.y()));
                    }
                    Jms.X(response.e(), elh);
                    TFetchResultsResp rows;
                    lock (syncRoot)
                    {
                        rows = elg.x.xu(new TFetchResultsReq(response.y(), Jmw.FETCH_NEXT, 2147483647L));
                    }
                    Jms.X(response.e(), elh);
                    // elg.h is the number YM converts into the session's protocol version. A value
                    // of 5 or more selects the Jll reader and a lower one JTx, the same split that
                    // QueryColumns and QueryPrimaryKeys make.
                    if (elg.h >= 5)
                    {
                        reader = new Jll(metadata.j(), rows.B(), null, (Ds)elg.esi);
                    }
                    else
                    {
                        reader = new JTx(metadata.j(), rows.B(), null, (Ds)elg.esi);
                    }
                    while (reader.ON())
                    {
                        tables.Add(new BRU((string)reader.su(0, 16), (string)reader.su(1, 16), (string)reader.su(2, 16), "TABLE", null, null, false, null));
                    }
                    NG(2, "Executed Query: GetTablesReq [TABLE, VIEW]");
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.OY();
                    }
                }
            }
            return tables;
        }

        /// <summary>
        /// Returns column metadata. When serverInfo.R() is false, the schema and table go through
        /// aE.JU and are read by Jms.yr. Otherwise a GetColumns request is used, with a separate
        /// path for system.information_schema tables. Columns whose name exactly matches a primary
        /// key column from EL are rebuilt through FZY.s with one extra flag set to true.
        /// </summary>
        public FZY[] p(string catalog, string schema, string table, string column)
        {
            if (!queryAllMetadata)
            {
                if (catalog == null)
                {
                    catalog = defaultCatalog;
                }
                if (schema == null && databaseSpecified)
                {
                    schema = defaultSchema;
                }
            }
            if (!serverInfo.R())
            {
                schema = aE.JU(schema);
                table = aE.JU(table);
                FDU tableName = new FDU(useLegacyDataModel ? catalog : "EvdeFen", schema, table);
                Vs typeFactory = GetDataTypeFactory(elg);
                Jms.yr columnReader = new Jms.yr(elg, elh, typeFactory, this);
                return columnReader.U(tableName);
            }
            // system.information_schema needs includeSystem, because QueryColumns otherwise drops
            // every row whose catalog is "system".
            if (aE.Fh(catalog, "system") && aE.Fh(aE.JU(schema), "information_schema") && !aE.BF(table))
            {
                return QueryColumns("system", "information_schema", table, true);
            }
            if (!useLegacyDataModel)
            {
                catalog = defaultCatalog;
            }
            FZY[] columns = QueryColumns(catalog, schema, table, false);
            // When serverInfo.n() is false, the rows are filtered again here by schema and table
            // name with aE.Jp.
            if (!serverInfo.n())
            {
                columns = FilterColumnsByName(columns, schema, table);
            }
            BRJ[] keys = EL(catalog, schema, table);
            // No keys, including the null that QueryPrimaryKeys can return through EL, leaves the
            // columns untouched.
            if (keys == null || keys.Length == 0)
            {
                return columns;
            }
            FZY[] result = new FZY[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                FZY c = columns[i];
                if (FindPrimaryKey(keys, c.c(), true) != null)
                {
                    result[i] = FZY.s(c, c.A(), c.y(), c.h(), c.F(), c.pC(), c.c(), c.pH(), c.k(), c.o(), c.R(), c.j(), c.v(), c.t(), c.I(), c.Ag(), c.AA(), c.AM(), true, c.AE(), c.AD(), c.Ah());
                }
                else
                {
                    result[i] = c;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first key whose column name G() matches columnName, using aE.Fh when exact
        /// is set and aE.Fw otherwise. It returns null when keys is null or nothing matches.
        /// </summary>
        private BRJ FindPrimaryKey(BRJ[] keys, string columnName, bool exact)
        {
            if (keys == null)
            {
                return null;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                if (exact)
                {
                    if (aE.Fh(keys[i].G(), columnName))
                    {
                        return keys[i];
                    }
                }
                else
                {
                    if (aE.Fw(keys[i].G(), columnName))
                    {
                        return keys[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sends GetColumns, then polls the operation status until it finishes, closing the
        /// operation and throwing YO on the canceled, error or closed state. An operation without a
        /// result set is closed and yields null, and so does a reader whose Op() is null. Rows with
        /// an empty catalog are skipped, and so are "system" rows unless includeSystem is set.
        /// </summary>
        private FZY[] QueryColumns(string catalog, string schema, string table, bool includeSystem)
        {
            TGetColumnsReq request = new TGetColumnsReq(elg.U);
            request.d(catalog);
            request.t(schema);
            request.e(table);
            object syncRoot = elg.Da();
            TGetColumnsResp response;
            lock (syncRoot)
            {
                response = elg.x.xL(request);
            }
            Jms.X(response.F(), elh);
            TOperationHandle operation = response.X();
            TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
            TGetOperationStatusResp status;
            lock (syncRoot)
            {
                status = elg.x.xb(new TGetOperationStatusReq(operation));
            }
            Jms.X(status.F(), elh);
            while (status.X() != JmV.FINISHED_STATE)
            {
                if (status.X() == JmV.CANCELED_STATE || status.X() == JmV.ERROR_STATE || status.X() == JmV.CLOSED_STATE)
                {
                    lock (syncRoot)
                    {
                        elg.x.xV(new TCloseOperationReq(operation));
                    }
                    throw new YO("[DatabricksDataContext]", "Error performing operation: " + status.q());
                }
                lock (syncRoot)
                {
                    status = elg.x.xb(statusRequest);
                }
                Jms.X(status.F(), elh);
            }
            if (!operation.Dr())
            {
                lock (syncRoot)
                {
                    elg.x.xV(new TCloseOperationReq(operation));
                }
                return null;
            }
            TGetResultSetMetadataResp metadata;
            lock (syncRoot)
            {
                metadata = elg.x.xW(new TGetResultSetMetadataReq(operation));
            }
            Jms.X(metadata.F(), elh);
            FUD<FZY> columns = new FUD<FZY>();
            JlU reader = null;
            try
            {
                if (elg.h >= 5)
                {
                    reader = new Jll(null, metadata.j(), operation, (JlZ)elg, elh.p, elh.G, null, (Ds)elg.esi);
                }
                else
                {
                    reader = new JTx(null, metadata.j(), operation, (JlZ)elg, elh.p, elh.G, null, (Ds)elg.esi);
                }
                if (reader.Op() == null)
                {
                    return null;
                }
                Vs typeFactory = GetDataTypeFactory(elg);
                while (reader.ON())
                {
                    string catalogName = (string)reader.su(reader.R("TABLE_CAT"), 16);
                    string schemaName = (string)reader.su(reader.R("TABLE_SCHEM"), 16);
                    if (aE.BF(catalogName) || (catalogName.Equals("system") && !includeSystem))
                    {
                        continue;
                    }
                    string tableName = (string)reader.su(reader.R("TABLE_NAME"), 16);
                    string columnName = (string)reader.su(reader.R("COLUMN_NAME"), 16);
                    int dataType = Jms.o((int)reader.su(reader.R("DATA_TYPE"), 11));
                    FcY type = CreateDataType(reader, dataType, typeFactory);
                    bool nullable = aE.FO((string)reader.su(reader.R("NULLABLE"), 16), false);
                    string remarks = (string)reader.su(reader.R("REMARKS"), 16);
                    // ORDINAL_POSITION is 1-based, so a value of 3 becomes ordinal 2. If the value
                    // is not an int, the running count of columns kept so far is used instead.
                    int ordinal = columns.YV();
                    object position = reader.su(reader.R("ORDINAL_POSITION"), 11);
                    if (position is int)
                    {
                        ordinal = (int)position - 1;
                    }
                    bool autoIncrement = aE.FO((string)reader.su(reader.R("IS_AUTO_INCREMENT"), 16), false);
                    // The autoIncrement value fills three flag positions and the table name is
                    // passed twice; the catalog becomes "EvdeFen" outside the legacy data model.
                    FZY columnInfo = new FZY(ordinal, useLegacyDataModel ? catalogName : "EvdeFen", schemaName, tableName, tableName, columnName, columnName, dataType, type.I, type.W, type.X, autoIncrement, autoIncrement, false, nullable, false, false, autoIncrement, remarks, null, null);
                    columns.Add(columnInfo);
                }
            }
            finally
            {
                if (reader != null)
                {
                    // Close failures are only logged, so they cannot hide the columns already read
                    // or an exception already leaving the try.
                    try
                    {
                        reader.OY();
                    }
                    catch (Exception ex)
                    {
                        NG(2, "Failed to close the internal result when retrieving Columns, error: " + aE.Ji(ex));
                    }
                }
            }
            return columns.A();
        }

        /// <summary>
        /// Keeps the entries whose schema and table name both pass aE.Jp against the given
        /// patterns, in their original order.
        /// </summary>
        private FUD<BRU> FilterTablesByName(FUD<BRU> tables, string schemaPattern, string tablePattern)
        {
            FUD<BRU> result = new FUD<BRU>();
            for (int i = 0; i < tables.YV(); i++)
            {
                string schemaName = tables.Lx(i).F();
                string tableName = tables.Lx(i).B();
                if (aE.Jp(schemaPattern, schemaName) && aE.Jp(tablePattern, tableName))
                {
                    result.Add(tables.Lx(i));
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same aE.Jp filter to columns, taking the schema from h() and the table name
        /// from F().
        /// </summary>
        private FZY[] FilterColumnsByName(FZY[] columns, string schemaPattern, string tablePattern)
        {
            FUD<FZY> result = new FUD<FZY>();
            for (int i = 0; i < columns.Length; i++)
            {
                string schemaName = columns[i].h();
                string tableName = columns[i].F();
                if (aE.Jp(schemaPattern, schemaName) && aE.Jp(tablePattern, tableName))
                {
                    result.Add(columns[i]);
                }
            }
            return result.A();
        }

        /// <summary>
        /// Takes the type factory from the Ds behind the connection's esi; the cast throws if esi
        /// is not a Ds.
        /// </summary>
        private static Vs GetDataTypeFactory(JTR connection)
        {
            Ds dataSource = (Ds)connection.esi;
            return dataSource.JJ();
        }

        /// <summary>
        /// Chooses which of size, precision and scale to pass to the type factory for each data
        /// type code. Codes 7 and 16 take their numbers from TYPE_NAME: DECIMAL(10,2) gives "10"
        /// and "2", while a name without parentheses gives 10 and 0, and VARCHAR(255) or CHAR(255)
        /// replaces COLUMN_SIZE with "255". Codes 15 and 8 get the fixed values 7 and 15, code 6
        /// passes COLUMN_SIZE and DECIMAL_DIGITS, code 1 passes only COLUMN_SIZE, and every other
        /// code passes nothing.
        /// </summary>
        private static FcY CreateDataType(JlU reader, int dataType, Vs typeFactory)
        {
            string typeName = (string)reader.su(reader.R("TYPE_NAME"), 16);
            object columnSize = reader.su(reader.R("COLUMN_SIZE"), 11);
            object decimalDigits = reader.su(reader.R("DECIMAL_DIGITS"), 11);
            FcY type = null;
            switch (dataType)
            {
                case 2:
                case 10:
                case 11:
                case 12:
                    type = typeFactory.A(dataType, null, null, null);
                    break;
                case 15:
                    type = typeFactory.A(dataType, null, 7, null);
                    break;
                case 8:
                    type = typeFactory.A(dataType, null, 15, null);
                    break;
                case 7:
                    typeName = typeName.ToUpper();
                    if (typeName.IndexOf("(") > 0)
                    {
                        string precisionAndScale = JJs.R(typeName, typeName.IndexOf("(") + 1, typeName.IndexOf(")"));
                        string[] parts = aE.BY(precisionAndScale, ",");
                        type = typeFactory.A(dataType, null, parts[0], parts[1]);
                    }
                    else
                    {
                        type = typeFactory.A(dataType, null, 10, 0);
                    }
                    break;
                case 6:
                    type = typeFactory.A(dataType, columnSize, null, decimalDigits);
                    break;
                case 1:
                    type = typeFactory.A(dataType, columnSize, null, null);
                    break;
                case 16:
                    // Upper-casing first makes the VARCHAR and CHAR prefix checks independent of
                    // the case the server returns.
                    typeName = typeName.ToUpper();
                    if ((typeName.StartsWith("VARCHAR") || typeName.StartsWith("CHAR")) && typeName.IndexOf("(") > 0)
                    {
                        columnSize = JJs.R(typeName, typeName.IndexOf("(") + 1, typeName.IndexOf(")"));
                    }
                    type = typeFactory.A(dataType, columnSize, null, null);
                    break;
                case 3:
                case 5:
                    type = typeFactory.A(dataType, null, null, null);
                    break;
                default:
                    type = typeFactory.A(dataType, null, null, null);
                    break;
            }
            return type;
        }

        /// <summary>
        /// Returns the primary key columns. Without a PrimaryKeyIdentifiers setting they come from
        /// the server when serverInfo.B() is true and are empty otherwise. With the setting, FnE
        /// resolves the column list for the table, with a null catalog defaulting to currentCatalog
        /// and a null schema to defaultSchema; the keys are numbered from 1 and all share one name
        /// from iG.v.
        /// </summary>
        public BRJ[] EL(string catalog, string schema, string table)
        {
            if (!queryAllMetadata)
            {
                if (catalog == null)
                {
                    catalog = defaultCatalog;
                }
                if (schema == null && databaseSpecified)
                {
                    schema = defaultSchema;
                }
            }
            if (aE.BF(primaryKeyIdentifiersSetting))
            {
                if (serverInfo.B())
                {
                    return RetrievePrimaryKeys(catalog, schema, table);
                }
                return new BRJ[0];
            }
            if (primaryKeyIdentifiers == null)
            {
                // Created once with the defaults in place at the first call; later calls reuse it
                // even if defaultCatalog changes.
                primaryKeyIdentifiers = new FnE(defaultCatalog, defaultSchema);
                primaryKeyIdentifiers.F(primaryKeyIdentifiersSetting);
            }
            string catalogName = catalog != null ? catalog : currentCatalog;
            string schemaName = schema != null ? schema : defaultSchema;
            string[] columnNames = primaryKeyIdentifiers.F(catalogName, schemaName, table);
            BRJ[] keys = new BRJ[columnNames.Length];
            for (int i = 0; i < columnNames.Length; i++)
            {
                string keyName = iG.v(catalogName, schemaName, table, "PRIMARYKEY");
                keys[i] = new BRJ((short)(i + 1), keyName, catalogName, schemaName, table, columnNames[i], null);
            }
            return keys;
        }

        /// <summary>
        /// Wraps QueryPrimaryKeys so that any failure, including the exception for an empty table
        /// name, is logged at level 2 and leaves the empty array. The catalog is passed as null
        /// when catalogs are unsupported, and a null from QueryPrimaryKeys is returned as it is.
        /// </summary>
        private BRJ[] RetrievePrimaryKeys(string catalog, string schema, string table)
        {
            BRJ[] keys = new BRJ[0];
            try
            {
                string catalogName = catalogsSupported ? (catalog != null ? catalog : currentCatalog) : null;
                string schemaName = schema != null ? schema : defaultSchema;
                string tableName = table;
                if (aE.BF(tableName))
                {
                    throw new Exception("The input parameter \"table\" cannot be null");
                }
                catalogName = aE.JU(catalogName);
                schemaName = aE.JU(schemaName);
                tableName = aE.JU(tableName);
                keys = QueryPrimaryKeys(catalogName, schemaName, tableName);
            }
            catch (Exception ex)
            {
                NG(2, "Failed to retrieve primary keys, error: " + aE.Ji(ex));
            }
            return keys;
        }

        /// <summary>
        /// Follows the same request, poll and read sequence as QueryColumns, but for
        /// GetPrimaryKeys, and skips "system" rows. The key sequence comes from the KEQ_SEQ column
        /// when that value is an int; otherwise it is the next position in the list, so the second
        /// kept row gets 2.
        /// </summary>
        private BRJ[] QueryPrimaryKeys(string catalog, string schema, string table)
        {
            TGetPrimaryKeysReq request = new TGetPrimaryKeysReq(elg.U);
            request.v(catalog);
            request.l(schema);
            request.t(table);
            object syncRoot = elg.Da();
            TGetPrimaryKeysResp response;
            lock (syncRoot)
            {
                response = elg.x.xY(request);
            }
            Jms.X(response.R(), elh);
            TOperationHandle operation = response.F();
            TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
            TGetOperationStatusResp status;
            lock (syncRoot)
            {
                status = elg.x.xb(new TGetOperationStatusReq(operation));
            }
            Jms.X(status.F(), elh);
            while (status.X() != JmV.FINISHED_STATE)
            {
                if (status.X() == JmV.CANCELED_STATE || status.X() == JmV.ERROR_STATE || status.X() == JmV.CLOSED_STATE)
                {
                    lock (syncRoot)
                    {
                        elg.x.xV(new TCloseOperationReq(operation));
                    }
                    throw new YO("[DatabricksDataContext]", "Error performing operation: " + status.q());
                }
                lock (syncRoot)
                {
                    status = elg.x.xb(statusRequest);
                }
                Jms.X(status.F(), elh);
            }
            if (!operation.Dr())
            {
                lock (syncRoot)
                {
                    elg.x.xV(new TCloseOperationReq(operation));
                }
                return null;
            }
            TGetResultSetMetadataResp metadata;
            lock (syncRoot)
            {
                metadata = elg.x.xW(new TGetResultSetMetadataReq(operation));
            }
            Jms.X(metadata.F(), elh);
            FUD<BRJ> keys = new FUD<BRJ>();
            JlU reader = null;
            try
            {
                if (elg.h >= 5)
                {
                    reader = new Jll(null, metadata.j(), operation, (JlZ)elg, elh.p, elh.G, null, (Ds)elg.esi);
                }
                else
                {
                    reader = new JTx(null, metadata.j(), operation, (JlZ)elg, elh.p, elh.G, null, (Ds)elg.esi);
                }
                if (reader.Op() == null)
                {
                    return null;
                }
                while (reader.ON())
                {
                    string catalogName = (string)reader.su(reader.R("TABLE_CAT"), 16);
                    string schemaName = (string)reader.su(reader.R("TABLE_SCHEM"), 16);
                    if (aE.BF(catalogName) || catalogName.Equals("system"))
                    {
                        continue;
                    }
                    string tableName = (string)reader.su(reader.R("TABLE_NAME"), 16);
                    string columnName = (string)reader.su(reader.R("COLUMN_NAME"), 16);
                    int sequence = keys.YV() + 1;
                    object keySequence = reader.su(reader.R("KEQ_SEQ"), 11);
                    if (keySequence is int)
                    {
                        sequence = (int)keySequence;
                    }
                    string keyName = (string)reader.su(reader.R("PK_NAME"), 16);
                    BRJ key = new BRJ((short)sequence, keyName, catalogName, schemaName, tableName, columnName, null);
                    keys.Add(key);
                }
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.OY();
                    }
                    catch (Exception ex)
                    {
                        NG(2, "Failed to close the internal result when retrieving Columns, error: " + aE.Ji(ex));
                    }
                }
            }
            return keys.A();
        }

        public FZw[] b(string catalog, string schema, string table, int type)
        {
            FZw[] keys = new FZw[0];
            return keys;
        }

        /// <summary>
        /// Reports each primary key column from EL as one index entry, copying the key's own fields
        /// and fixed values for the remaining flags, so the primary key is the only index
        /// described.
        /// </summary>
        public FZD[] EN(string catalog, string schema, string table)
        {
            FUD<FZD> indexColumns = new FUD<FZD>();
            BRJ[] keys = EL(catalog, schema, table);
            for (int i = 0; i < keys.Length; i++)
            {
                BRJ key = keys[i];
                indexColumns.Add(new FZD(key.A(), key.j(), key.w(), key.h(), key.G(), true, true, 3, "A", key.U(), null));
            }
            return indexColumns.A();
        }

        public BRa[] EY(string catalog, string schema, string table)
        {
            BRa[] keys = new BRa[0];
            return keys;
        }

        public BRE[] Ep(string catalog, string schema, string table)
        {
            BRE[] indexes = new BRE[0];
            return indexes;
        }

        /// <summary>
        /// Prepares a statement wrapper. Only parsed INSERT, UPDATE or DELETE statements get an
        /// xFk, which carries the described target table so EV can skip a second describe;
        /// everything else gets a plain wV. The catalog stays null when catalogs are unsupported,
        /// and a missing schema falls back to defaultSchema.
        /// </summary>
        public wQ sa(BRp statement)
        {
            FDR order = statement.y();
            if (order == null || order.d() == null)
            {
                return new wV(eli, statement);
            }
            Fin syntax = order.n();
            bool batchable = syntax == Fin.INSERT_SYNTAX || syntax == Fin.UPDATE_SYNTAX || syntax == Fin.DELETE_SYNTAX;
            if (!batchable)
            {
                return new wV(eli, statement);
            }
            FDU tableName = statement.y().d().Ya();
            string catalog = catalogsSupported ? (tableName.d() != null ? tableName.d() : currentCatalog) : null;
            string schema = tableName.U() != null ? tableName.U() : defaultSchema;
            xFn.yO info = DescribeTable(catalog, schema, tableName.m());
            return new xFk(eli, statement, info);
        }

        /// <summary>
        /// Routes a statement by its parsed syntax. Raw text, unclassified statements and most DML
        /// go to ExecuteStatement. CREATE TABLE, ALTER TABLE, UPSERT, MERGE and statements that
        /// failed to parse are sent as SQL text built here. Dropping a Delta table located under
        /// the cloud mount is replaced by a script that also removes the table's files.
        /// </summary>
        public pl Eb(wQ statement, BRn parameters, int fetchSize)
        {
            BRp dataStatement = statement.Ka();
            FDR order = dataStatement.y();
            FcE query = order.d();
            Fin syntax = order.n();
            if (query == null)
            {
                return ExecuteStatement(statement, parameters, fetchSize);
            }
            FcD<string> flags = query.F();
            // Statements whose syntax is UNKNOWN_SYNTAX are classified by node type. xFJ counts as
            // CREATE TABLE and xFx as ALTER TABLE, while xFG is a forced catalog switch whose
            // reader goes back to the caller.
            if (syntax == Fin.UNKNOWN_SYNTAX)
            {
                if (query is xFJ)
                {
                    syntax = Fin.CREATE_TABLE_SYNTAX;
                }
                else if (query is xFx)
                {
                    syntax = Fin.ALTER_TABLE_SYNTAX;
                }
                else if (query is xFG)
                {
                    return UseCatalog(((xFG)query).y(), true, true);
                }
                else
                {
                    return ExecuteStatement(statement, parameters, fetchSize);
                }
            }
            // A "ParseFailed" flag sends the original text from order.e() unchanged, rather than
            // SQL rebuilt from the tree.
            if (flags != null && flags.Contains("ParseFailed"))
            {
                return G(elg, elh, order.e());
            }
            if (syntax == Fin.CREATE_TABLE_SYNTAX)
            {
                xFs preprocessor = GetQueryPreprocessor();
                preprocessor.U(serverInfo);
                // The preprocessor is applied to the FDR that YH returns, not to order itself, and
                // the CREATE SQL is built from that result.
                FDR copy = (FDR)order.YH();
                preprocessor.Os(copy);
                xFJ createTable = (xFJ)copy.d();
                bool nonHiveCatalog = IsNonHiveCatalog(createTable.Ya().d());
                // The non-hive flag reaches createTable.k only when serverInfo.B() is true;
                // otherwise false is passed.
                string sql = createTable.k(!serverInfo.B() ? false : nonHiveCatalog);
                // StoreTableInCloud applies only while the current catalog is hive_metastore. In
                // that case a LOCATION in the user's SQL is rejected, the storage is mounted, and
                // a generated LOCATION under mountPoint is appended.
                if (storeTableInCloud && aE.Fh(currentCatalog, "hive_metastore"))
                {
                    if (!aE.BF(createTable.R()))
                    {
                        throw new Exception("When setting StoreTableInCloud to 'True', LOCATION cannot be specified in the sql text.");
                    }
                    EnsureCloudStorageMounted();
                    string location;
                    bool exists;
                    // The location is mountPoint/<name>_<first 8 characters of aE.U()>. It is
                    // drawn again as long as xFF.A reports that it exists, so the loop ends only
                    // on a path xFF.A does not find.
                    do
                    {
                        location = string.Concat(new string[] { mountPoint, "/", ((FcE)order.A()).h(), "_", aE.U().Substring(0, 8) });
                        exists = xFF.A(elh, eli, location);
                    }
                    while (exists);
                    sql = new JJE(sql).CM(" LOCATION '").CM(location).CM("'").ToString();
                }
                return G(elg, elh, sql);
            }
            if (syntax == Fin.ALTER_TABLE_SYNTAX)
            {
                xFx alterTable = (xFx)order.d();
                return G(elg, elh, alterTable.A());
            }
            if (syntax == Fin.INSERT_SYNTAX || syntax == Fin.UPDATE_SYNTAX || syntax == Fin.DELETE_SYNTAX)
            {
                // An INSERT whose Td() has a G() is built directly as SQL after preprocessing. Any
                // other INSERT, UPDATE or DELETE goes to ExecuteStatement, and its reader is
                // wrapped in xFE.
                if (syntax == Fin.INSERT_SYNTAX && order.Td().G() != null)
                {
                    xFY builder = CreateSqlBuilder();
                    FDR copy = (FDR)order.YH();
                    GetQueryPreprocessor().Os(copy);
                    return G(elg, elh, builder.gl(copy.d()));
                }
                JlU reader = (JlU)ExecuteStatement(statement, parameters, fetchSize);
                return new xFE(reader);
            }
            if (syntax == Fin.UPSERT_SYNTAX)
            {
                xFY builder = CreateSqlBuilder();
                FDR copy = (FDR)order.YH();
                GetQueryPreprocessor().Os(copy);
                return G(elg, elh, builder.gl(copy.d()));
            }
            if (syntax == Fin.MERGE_SYNTAX)
            {
                xFY builder = CreateSqlBuilder();
                return G(elg, elh, builder.gl(order.d()));
            }
            // If the table cannot be described, the failure is logged and info stays null, so
            // IsCloudStoredDeltaTable returns false and an ordinary DROP follows.
            if (syntax == Fin.DROP_TABLE_SYNTAX && aE.FO(eli.OM("DeleteDataOnDrop"), true))
            {
                FDU tableName = order.d().Ya();
                xFn.yO info = null;
                try
                {
                    info = DescribeTable(tableName.d(), tableName.U(), tableName.m());
                }
                catch (Exception ex)
                {
                    NG(3, "Failed to read table format info, error: " + aE.Ji(ex));
                }
                if (IsCloudStoredDeltaTable(info))
                {
                    return DropCloudTable(info);
                }
            }
            return ExecuteStatement(statement, parameters, fetchSize);
        }

        /// <summary>
        /// Turns a statement into SQL and runs it. Unparsed text gets its parameters substituted by
        /// iG.o. A SELECT goes through ExecuteSelect. An INSERT with a value list is built either
        /// as a single STACK or VALUES row or by the SQL builder. Any other statement is rebuilt
        /// from its tree after parameter substitution.
        /// </summary>
        private pl ExecuteStatement(wQ statement, BRn parameters, int fetchSize)
        {
            BRp dataStatement = statement.Ka();
            FDR order = dataStatement.y();
            xFY builder;
            if (order.d() == null)
            {
                string sql = order.e();
                sql = iG.o(sql, parameters);
                return G(elg, elh, sql);
            }
            if (order.I() != null)
            {
                builder = CreateSqlBuilder();
                builder.gg(xFY.R.d());
                bool skipTranslation = elh.v || statement.KH();
                return ExecuteSelect(elg, elh, order, parameters, builder, skipTranslation);
            }
            // For an INSERT with values, the target's SHOW CREATE TABLE text is scanned first. A
            // BIGINT column followed by GENERATED, or by NOT NULL GENERATED, switches to the
            // builder path; "id BIGINT GENERATED ALWAYS AS IDENTITY" clears useStack, while "id
            // BIGINT NOT NULL," keeps it.
            if (order.Td() != null)
            {
                bool useStack = true;
                string createSql = QueryCreateTableSql(order.Td().Ya());
                FDQ tokenizer = new FDQ(createSql);
                FDc token;
                // The scan ends when the tokenizer returns FDc.i, which is compared by reference.
                while (!ReferenceEquals(token = tokenizer.e(), FDc.i))
                {
                    if (token.F("BIGINT"))
                    {
                        token = tokenizer.e();
                        if (token.F("GENERATED"))
                        {
                            useStack = false;
                            break;
                        }
                        if (token.F("NOT"))
                        {
                            token = tokenizer.e();
                            if (token.F("NULL"))
                            {
                                token = tokenizer.e();
                                if (token.F("GENERATED"))
                                {
                                    useStack = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                string insertSql = null;
                // The default path writes one row through BuildInsertValues. The builder path
                // substitutes the parameters into the text first and then rebuilds the INSERT from
                // the re-parsed tree.
                if (useStack)
                {
                    insertSql = BuildInsertValues(order, parameters);
                }
                else
                {
                    builder = new xFY(elg, new xRU());
                    builder.G(useLegacyDataModel);
                    builder.S(true);
                    builder.gg(xFY.R.d());
                    if (parameters != null && parameters.h() > 0)
                    {
                        order = ApplyParameters(order, parameters);
                    }
                    FcE query = order.d();
                    builder.n(query);
                    insertSql = builder.A();
                }
                return y(elg, elh, insertSql, true);
            }
            builder = CreateSqlBuilder();
            builder.gg(xFY.R.d());
            if (parameters != null && parameters.h() > 0)
            {
                order = ApplyParameters(order, parameters);
            }
            builder.n(order.d());
            return y(elg, elh, builder.A(), true);
        }

        /// <summary>
        /// With at least one parameter, substitutes them into the statement text and re-parses it
        /// with FDR.U, giving a new FDR; otherwise the same object comes back. Callers must use the
        /// returned value.
        /// </summary>
        private FDR ApplyParameters(FDR order, BRn parameters)
        {
            if (parameters != null && parameters.h() > 0)
            {
                string sql = order.e();
                sql = iG.o(sql, parameters);
                order = FDR.U(sql);
            }
            return order;
        }

        /// <summary>
        /// Translates the parsed query with Jms.A and the given builder unless skipTranslation is
        /// set, substitutes the parameters, and runs the result through X with helper.p as the
        /// fetch size.
        /// </summary>
        private pl ExecuteSelect(JTR connection, Jmx helper, FDR order, BRn parameters, xFY builder, bool skipTranslation)
        {
            if (!skipTranslation)
            {
                order = Jms.A(order, builder);
            }
            order = ApplyParameters(order, parameters);
            return X(connection, order, helper.p);
        }

        /// <summary>
        /// Runs one SQL text and returns a reader. Holding the connection lock, it submits the
        /// statement and polls the status until it finishes. It then returns an empty reader when
        /// there is no result set, or fetches the metadata and wraps the operation in xFB, or in
        /// Jlh when x is set. Any failure closes an operation that is still open; a JQZ failure
        /// also reopens the session through YM before the YO is thrown.
        /// </summary>
        protected internal pl X(JTR connection, FDR order, int fetchSize)
        {
            TOperationHandle operation = null;
            lock (connection)
            {
                object syncRoot = connection.Da();
                try
                {
                    NG(2, "Executing Query: " + order.e());
                    long deadline = 0L;
                    long start = JBp.R();
                    // The deadline is the JBp.R() start plus elh.M, so elh.M uses the same unit;
                    // zero or a negative value means no timeout check.
                    if (elh.M > 0)
                    {
                        deadline = start + elh.M;
                    }
                    TExecuteStatementReq request = new TExecuteStatementReq(connection.U, order.e());
                    bool extendedFetch = serverInfo.G();
                    // Cloud fetch sets two request flags, and a third only when serverInfo.G() is
                    // also true; the same extendedFetch value is later passed to Jlh.
                    if (x)
                    {
                        request.U(true);
                        request.h(true);
                        if (extendedFetch)
                        {
                            request.w(true);
                        }
                    }
                    request.n(true);
                    TExecuteStatementResp response;
                    lock (syncRoot)
                    {
                        response = connection.x.xi(request);
                    }
                    Jms.X(response.F(), elh);
                    operation = response.X();
                    TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
                    TGetOperationStatusResp status;
                    lock (syncRoot)
                    {
                        status = connection.x.xb(new TGetOperationStatusReq(operation));
                    }
                    Jms.X(status.F(), elh);
                    while (status.X() != JmV.FINISHED_STATE)
                    {
                        if (status.X() == JmV.CANCELED_STATE || status.X() == JmV.ERROR_STATE || status.X() == JmV.CLOSED_STATE)
                        {
                            lock (syncRoot)
                            {
                                connection.x.xV(new TCloseOperationReq(operation));
                            }
                            // operation is cleared after this explicit close so that the catch
                            // block does not close it a second time.
                            operation = null;
                            throw new YO("[DatabricksDataContext]", "Error performing operation: " + status.q());
                        }
                        if (deadline > 0L && JBp.R() > deadline)
                        {
                            lock (syncRoot)
                            {
                                connection.x.xV(new TCloseOperationReq(operation));
                            }
                            operation = null;
                            throw new YO("[DatabricksDataContext]", "Performing operation timeout");
                        }
                        lock (syncRoot)
                        {
                            status = connection.x.xb(statusRequest);
                        }
                        Jms.X(status.F(), elh);
                    }
                    // Without a result set, the status is fetched once more and an empty reader is
                    // built. GetResultColumns is given a null query, so it supplies no columns.
                    if (!operation.Dr())
                    {
                        lock (syncRoot)
                        {
                            status = connection.x.xb(statusRequest);
                        }
                        NG(2, "Executed Query (Empty ResultSet):" + order.e());
                        return new FGJ(connection.esi, null).X(GetResultColumns(connection.esi, null), new JBw<JBh>()).j();
                    }
                    TGetResultSetMetadataResp metadata;
                    lock (syncRoot)
                    {
                        metadata = connection.x.xW(new TGetResultSetMetadataReq(operation));
                    }
                    Jms.X(metadata.F(), elh);
                    NG(2, "Executed Query: " + order.e());
                    if (!x)
                    {
                        return new xFB(order, metadata.j(), operation, connection, fetchSize, elh.G, null, (Ds)connection.esi);
                    }
                    return new Jlh(order, metadata.j(), operation, connection, fetchSize, elh.G, null, (Ds)connection.esi, extendedFetch);
                }
                catch (Exception ex)
                {
                    if (operation != null)
                    {
                        lock (syncRoot)
                        {
                            connection.x.xV(new TCloseOperationReq(operation));
                        }
                    }
                    // A JQZ failure resets the connection. Jms.d is attempted with its errors
                    // ignored, the transport is closed through F.xH, and YM opens a new session so
                    // later calls on this connection can run; the original error is still thrown.
                    if (ex is JQZ)
                    {
                        try
                        {
                            Jms.d(connection, elh);
                        }
                        catch (Exception)
                        {
                        }
                        connection.F.xH();
                        YM(connection, elh);
                    }
                    throw new YO("[DatabricksDataContext]", aE.Ji(ex), ex);
                }
            }
        }

        /// <summary>
        /// Collects the columns of every table that the Ds reports for the query, in the key order
        /// of its map. It returns an empty array when source is not a Ds or query is null.
        /// </summary>
        private FZY[] GetResultColumns(wn source, FcE query)
        {
            FZY[] columns = new FZY[0];
            Ds dataSource = null;
            if (source is Ds)
            {
                dataSource = (Ds)source;
            }
            if (dataSource == null || query == null)
            {
                return columns;
            }
            BUh<string, TB> tableColumns = dataSource.OW(query);
            JBV keys = tableColumns.q();
            FUD<FZY> list = new FUD<FZY>();
            while (keys.HL())
            {
                TB group = tableColumns.h((string)keys.HT());
                for (int i = 0; i < group.m(); i++)
                {
                    list.Add(group.e(i));
                }
            }
            columns = new FZY[list.YV()];
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i] = list.Lx(i);
            }
            return columns;
        }

        /// <summary>
        /// Builds a one-row INSERT from the header written by AppendInsertPrefix. When elh.l is set
        /// it adds "( SELECT STACK (1, row)) AS T", giving "... SELECT T.* FROM ( SELECT STACK (1,
        /// row)) AS T"; otherwise it adds "(row)", giving "... VALUES (row)". The column list comes
        /// from iG.I for the target table and the row values from Jms.w.
        /// </summary>
        private string BuildInsertValues(FDR order, BRn parameters)
        {
            JJE sql = new JJE();
            AppendInsertPrefix(order, elh, sql, CreateSqlBuilder());
            FDU tableName = order.d().Ya();
            FZY[] columns = iG.I(eli, tableName.d(), tableName.U(), tableName.m());
            if (parameters != null)
            {
                iG.R(order, parameters, null);
            }
            xFY builder = CreateSqlBuilder();
            FcD<FcT> values = Jms.w(parameters, columns, order.Td());
            string row = builder.F(values);
            if (elh.l)
            {
                sql.CM("( SELECT STACK (").CM("1").CM(", ").CM(row).CM(")) AS T");
            }
            else
            {
                sql.CM("(").CM(row).CM(")");
            }
            return sql.ToString();
        }

        /// <summary>
        /// Runs SHOW CREATE TABLE for the table. Outside the legacy model a catalog of "EvdeFen" is
        /// dropped, so the name resolves in the current catalog. If several rows come back, column
        /// 0 of the last row wins; no rows at all raises a YO that names the table.
        /// </summary>
        private string QueryCreateTableSql(FDU tableName)
        {
            string createSql = null;
            string catalog = tableName.d();
            if (!useLegacyDataModel && catalog != null && catalog.Equals("EvdeFen"))
            {
                catalog = null;
            }
            xFn.yO info = new xFn.yO();
            info.R = catalog;
            info.F = tableName.U();
            info.B = tableName.m();
            string sql = "SHOW CREATE TABLE " + info.l();
            pl reader = null;
            try
            {
                try
                {
                    reader = G(elg, elh, sql);
                    while (reader.ON())
                    {
                        createSql = (string)reader.su(0, 16);
                    }
                }
                catch (Exception ex)
                {
                    throw new YO("[DatabricksDataContext]", "Failed to query table creation SQL, error: " + aE.Ji(ex), ex);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.OY();
                }
            }
            if (createSql == null)
            {
                throw new YO("[DatabricksDataContext]", "Failed to query table creation SQL, table: " + info.l());
            }
            return createSql;
        }

        /// <summary>
        /// Returns false when catalogs are unsupported. Otherwise it returns true unless the
        /// catalog, or currentCatalog when none is given, is hive_metastore.
        /// </summary>
        private bool IsNonHiveCatalog(string catalog)
        {
            if (!catalogsSupported)
            {
                return false;
            }
            if (aE.BF(catalog))
            {
                catalog = currentCatalog;
            }
            return !aE.Fh(catalog, "hive_metastore");
        }

        /// <summary>
        /// Writes the INSERT header for the target by rendering an FVR with a null source through
        /// the builder with option P set. It then adds "SELECT T.* FROM " when helper.l is set and
        /// "VALUES " otherwise. Callers append the STACK subquery or the value tuples, and must
        /// decide on the same helper.l so the two parts fit.
        /// </summary>
        private static void AppendInsertPrefix(FDR order, Jmx helper, JJE sql, xFY builder)
        {
            FcJ options = xFY.R.d();
            options.P(true);
            builder.gg(options);
            FcE query = order.d();
            builder.n(new FVR(null));
            builder.gB(query.Ya());
            sql.CM(builder.A());
            if (helper.l)
            {
                sql.CM("SELECT T.* FROM ");
            }
            else
            {
                sql.CM("VALUES ");
            }
        }

        /// <summary>
        /// Returns true only for a described Delta table whose location passes aE.FB against the
        /// cloud mount root. A location that passes it for "dbfs:" is tested against
        /// "dbfs:/mnt/CloudStorage", any other against "/mnt/CloudStorage". A null info, as after a
        /// failed describe, gives false.
        /// </summary>
        private bool IsCloudStoredDeltaTable(xFn.yO info)
        {
            if (info == null || !info.eyg)
            {
                return false;
            }
            if (aE.FB(info.s, "dbfs:", true))
            {
                return aE.FB(info.s, "dbfs:/mnt/CloudStorage", true);
            }
            return aE.FB(info.s, "/mnt/CloudStorage", true);
        }

        /// <summary>
        /// Writes a Python script that drops the table and then recursively removes its _delta_log
        /// folder and its location; the location is escaped for the quoted literal. The upload and
        /// the run each sit in their own try/finally, so S runs after the upload and q after the
        /// run even when that step fails. An xFp reader is returned in place of a query result.
        /// </summary>
        private pl DropCloudTable(xFn.yO info)
        {
            xFF script = new xFF(eli, elh);
            string scriptName = "DropTableScripts_" + info.B + "_" + aE.U();
            script.d(scriptName + ".py");
            script.t(xFF.w("DROP TABLE IF EXISTS " + info.l() + ";"));
            script.t("dbutils.fs.rm('" + EscapePythonString(info.s) + "/_delta_log',recurse=True);\n");
            script.t("dbutils.fs.rm('" + EscapePythonString(info.s) + "',recurse=True);\n");
            script.X();
            try
            {
                script.e(false);
            }
            finally
            {
                script.S();
            }
            try
            {
                script.X(null);
            }
            finally
            {
                script.q();
            }
            pl result = new xFp();
            return result;
        }

        public void sO()
        {
            base.sO();
        }

        /// <summary>
        /// Prepares the connection properties before base.sK connects. It forces the transport
        /// settings, strips any scheme from Server, derives the user name and password from
        /// AuthScheme, and picks the server kind from HTTPPath. It also reads the cloud fetch, data
        /// model, metadata scope, retry wait and primary key options.
        /// </summary>
        public void sK()
        {
            // StoreTableInCloud needs Azure Blob or S3 storage; with DBFS it fails here at connect
            // time rather than at the first CREATE TABLE.
            string storeInCloud = eli.OM("StoreTableInCloud");
            if (aE.Fh(storeInCloud, "true"))
            {
                if (cloudStorageType == DbfsStorage)
                {
                    throw new Bps("[DatabricksDataContext]", "When setting StoreTableInCloud to 'True', the property CloudStorageType cannot be 'DBFS'.");
                }
                storeTableInCloud = true;
            }
            else
            {
                storeTableInCloud = false;
            }
            cloudStorageMounted = false;
            // These three properties are overwritten on every connect, whatever values were
            // configured.
            eli.sx("TransportMode", "HTTP");
            eli.sx("UseSSL", "True");
            eli.sx("Port", "443");
            string server = NormalizeServer(eli.OM("Server"));
            if (aE.BF(server))
            {
                throw new Bps("[DatabricksDataContext]", "The connection property Server cannot be empty");
            }
            eli.sx("server", server);
            string httpPath = eli.OM("HTTPPath");
            if (aE.BF(httpPath))
            {
                throw new Bps("[DatabricksDataContext]", "The connection property HTTPPath cannot be empty");
            }
            // The user defaults to the literal "token", and only the Basic scheme may override it;
            // the other schemes supply only the password.
            string user = "token";
            string password = null;
            string authScheme = eli.OM("AuthScheme");
            if (aE.Fh("AzureServicePrincipal", authScheme))
            {
                string tenantId = eli.OM("AzureTenantId");
                string clientId = eli.OM("AzureClientId");
                string clientSecret = eli.OM("AzureClientSecret");
                string subscriptionId = eli.OM("AzureSubscriptionId");
                string resourceGroup = eli.OM("AzureResourceGroup");
                string workspace = eli.OM("AzureWorkspace");
                // The token lifetime comes from PersonalAccessTokenExpiresIn, with 3600 passed to
                // aE.Fn as the fallback.
                int expiresIn = aE.Fn(eli.OM("PersonalAccessTokenExpiresIn"), 3600);
                servicePrincipalTokens = new xFR(server, tenantId, clientId, clientSecret, subscriptionId, resourceGroup, workspace, expiresIn);
                servicePrincipalTokens.R(eli);
                password = servicePrincipalTokens.gW();
            }
            else if (aE.Fh("AzureAD", authScheme))
            {
                // With AzureAD, InitiateOAuth set to OFF and no oauthaccesstoken, the method
                // returns at once. Username, password, server kind and the other options are then
                // left unset, and base.sK is not called.
                if (aE.Fh("OFF", eli.OM("InitiateOAuth")) && aE.BF(eli.OM("oauthaccesstoken")))
                {
                    return;
                }
                string accessToken = eli.OM("oauthaccesstoken");
                int expiresIn = aE.Fn(eli.OM("PersonalAccessTokenExpiresIn"), 3600);
                azureAdTokens = new xRZ(eli, server, accessToken, expiresIn);
                password = azureAdTokens.P();
            }
            else if (aE.Fh("Basic", authScheme))
            {
                string configuredUser = eli.OM("user");
                if (!aE.BF(configuredUser))
                {
                    user = configuredUser;
                }
                password = eli.OM("token");
                if (aE.BF(password))
                {
                    throw new Bps("[DatabricksDataContext]", "The connection property token cannot be empty");
                }
            }
            else
            {
                password = eli.OM("token");
                if (aE.BF(password))
                {
                    throw new Bps("[DatabricksDataContext]", "The connection property token cannot be empty");
                }
            }
            // username and user receive the same value, and password receives the token from the
            // chosen scheme.
            eli.sx("username", user);
            eli.sx("user", user);
            eli.sx("password", password);
            string path = aE.FD(httpPath);
            // An HTTPPath containing "endpoints" or "warehouses" selects xFT(1) and a fixed
            // UserAgent. Any other path selects xFT(0), and a configured ApplicationName is
            // trimmed, checked by ValidateUserAgent and used as the UserAgent.
            if (!(path.Contains("endpoints") || path.Contains("warehouses")))
            {
                serverInfo = new xFT(0);
                string applicationName = eli.OM("ApplicationName");
                if (applicationName != null)
                {
                    applicationName = applicationName.Trim();
                    ValidateUserAgent(applicationName);
                    eli.sx("UserAgent", applicationName);
                }
            }
            else
            {
                serverInfo = new xFT(1);
                eli.sx("UserAgent", "EvdeFenSparkJDBCDriver/2.06.22");
            }
            string cloudFetch = eli.OM("UseCloudFetch");
            x = aE.Fh(cloudFetch, "true");
            string legacyDataModel = eli.OM("UseLegacyDataModel");
            useLegacyDataModel = aE.Fh(legacyDataModel, "true");
            // Outside the legacy model the Catalog property is overwritten with "EvdeFen", the
            // same name the metadata methods report.
            if (!useLegacyDataModel)
            {
                eli.sx("Catalog", "EvdeFen");
            }
            string allMetadata = eli.OM("QueryAllMetadata");
            queryAllMetadata = aE.Fh(allMetadata, "true");
            connectRetryWaitTime = aE.Fn(eli.OM("ConnectRetryWaitTime"), -1);
            primaryKeyIdentifiersSetting = eli.OM("PrimaryKeyIdentifiers");
            base.sK();
            // Checked once base.sK has returned, so x keeps its UseCloudFetch value only if
            // serverInfo.U() is true at that point.
            if (!serverInfo.U())
            {
                x = false;
            }
        }

        /// <summary>
        /// Opens a session on the connection. It creates and opens the transport if needed, builds
        /// the client, and sends an open-session request that asks for the DBMS name and version
        /// and carries an initial namespace. From the response it records the server version,
        /// catalog support, the default catalog and schema and the session handle, and for
        /// serverInfo.O of 1 it tests the session. A 503 becomes a retryable Ah when
        /// ConnectRetryWaitTime is positive, and otherwise a message asking for the cluster or
        /// warehouse to be started.
        /// </summary>
        protected internal override void YM(JTR connection, Jmx helper)
        {
            if (!connection.R())
            {
                try
                {
                    connection.F = v(helper);
                }
                catch (Exception ex)
                {
                    throw new YO("[DatabricksDataContext]", ex.Message, ex);
                }
            }
            if (connection.F == null)
            {
                throw new YO("[DatabricksDataContext]", "The transport could not be created.");
            }
            try
            {
                if (!connection.F.xu())
                {
                    connection.F.xC();
                }
                // The client is rebuilt on every call, so the session reopened after a JQZ failure
                // in X gets a new one.
                connection.x = new Jmh.yC(new JcQ(connection.F, true, true), eli);
                connection.h = helper.a;
                TOpenSessionReq request = new TOpenSessionReq(ToProtocolVersion(connection.h));
                request.U(42246L);
                List<Jmc> infoTypes = new List<Jmc>();
                infoTypes.Add(Jmc.CLI_DBMS_NAME);
                infoTypes.Add(Jmc.CLI_DBMS_VER);
                request.k(infoTypes);
                string catalog = eli.OM("catalog");
                string database = eli.OM("database");
                // With no database property, "default" is used and databaseSpecified stays false,
                // so metadata calls do not filter schemas by it.
                if (aE.BF(database))
                {
                    database = "default";
                }
                else
                {
                    databaseSpecified = true;
                }
                TNamespace initialNamespace = new TNamespace();
                // The configured catalog goes into the namespace only in legacy mode; otherwise
                // only the database is sent.
                if (useLegacyDataModel && !aE.BF(catalog))
                {
                    initialNamespace.R(catalog);
                }
                initialNamespace.k(database);
                request.w(initialNamespace);
                request.v(true);
                object syncRoot = connection.Da();
                TOpenSessionResp response;
                lock (syncRoot)
                {
                    response = connection.x.xf(request);
                }
                FUD<TGetInfoValue> infoValues = (FUD<TGetInfoValue>)response.d();
                // The version keeps its literal default unless both info values are present and
                // the second one, CLI_DBMS_VER in request order, is non-empty.
                string serverVersion = "3.0.1";
                if (!(infoValues == null || infoValues.Lx(0) == null || infoValues.Lx(1) == null))
                {
                    string dbmsName = infoValues.Lx(0).R();
                    string dbmsVersion = infoValues.Lx(1).R();
                    NG(2, aE.BZ("CLI_DBMS_NAME: {0}, CLI_DBMS_VER: {1}", new string[] { dbmsName, dbmsVersion }));
                    if (!aE.BF(dbmsVersion))
                    {
                        serverVersion = dbmsVersion;
                    }
                }
                serverInfo.R(serverVersion);
                catalogsSupported = response.X();
                // Without catalog support the legacy data model is switched off, so metadata
                // reports catalogs as "EvdeFen".
                if (!catalogsSupported)
                {
                    useLegacyDataModel = false;
                }
                TNamespace responseNamespace = response.o();
                // hive_metastore is assumed when the response has no namespace. When
                // serverInfo.h() is true, a requested catalog that differs from the response's
                // catalog takes precedence.
                string catalogName = "hive_metastore";
                if (responseNamespace != null)
                {
                    catalogName = responseNamespace.q();
                    NG(3, "Initial namespace: CatalogName: " + catalogName + ", SchemaName: " + responseNamespace.B());
                }
                else
                {
                    NG(3, "The initial namespace in response is null");
                }
                if (serverInfo.h())
                {
                    string requestedCatalog = initialNamespace.q();
                    if (!(aE.BF(requestedCatalog) || aE.Fh(requestedCatalog, catalogName)))
                    {
                        catalogName = requestedCatalog;
                    }
                }
                // Null metadata arguments, sa and EV fall back to these defaults, and
                // currentCatalog starts from the same value.
                serverInfo.R(catalogName, database);
                currentCatalog = catalogName;
                defaultCatalogs = new FUD<FZs>();
                defaultCatalogs.Add(new FZs(catalogName, null));
                defaultCatalog = catalogName;
                defaultSchema = database;
                Jms.X(response.A(), elh);
                connection.U = response.t();
                NG(2, "Opened Session.");
                // serverInfo.O of 1 is the case the 503 message calls an SQL Warehouse, and such
                // sessions are checked with a query before use.
                if (serverInfo.O == 1)
                {
                    TestWarehouseSession(connection, helper);
                }
            }
            catch (Exception ex)
            {
                Exception cause = aE.JQ(ex, typeof(Om));
                if (cause != null)
                {
                    Om serverError = (Om)cause;
                    // A 503 covers both a server reply and, through aE.JQ, the Om that
                    // TestWarehouseSession throws while the warehouse is pending.
                    if (((YO)serverError).y() == "503")
                    {
                        if (connectRetryWaitTime > 0)
                        {
                            xFn.Ah retry = new xFn.Ah(((YO)serverError).y(), serverError.X());
                            // ConnectRetryWaitTime is multiplied by 1000 before it is handed to
                            // the retry exception.
                            retry.B(connectRetryWaitTime * 1000);
                            throw retry;
                        }
                        string target = serverInfo.O == 1 ? "SQL Warehouse" : "Cluster";
                        throw new YO("[DatabricksDataContext]", "Server Error: Please ensure your Databricks " + target + " is running");
                    }
                }
                throw new YO("[DatabricksDataContext]", ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs "select version()" and checks only the first status reply. A non-success status
        /// closes the transport and throws YO. A PENDING state closes it and throws Om("503"),
        /// which the catch in YM turns into a retry or a message to start the warehouse.
        /// </summary>
        private void TestWarehouseSession(JTR connection, Jmx helper)
        {
            string sql = "select version()";
            NG(3, "To test the session of SQL Warehouse, execute the query: " + sql);
            object syncRoot = connection.Da();
            TExecuteStatementReq request = new TExecuteStatementReq(connection.U, sql);
            TExecuteStatementResp response;
            lock (syncRoot)
            {
                response = connection.x.xi(request);
            }
            Jms.X(response.F(), helper);
            TOperationHandle operation = response.X();
            TGetOperationStatusResp status;
            lock (syncRoot)
            {
                status = connection.x.xb(new TGetOperationStatusReq(operation));
            }
            if (status.F().X() != Jmk.SUCCESS_STATUS)
            {
                connection.F.xH();
                throw new YO("[DatabricksDataContext]", "Failed to open session of SQL Warehouse, error: " + status.q());
            }
            if (status.X() == JmV.PENDING_STATE)
            {
                connection.F.xH();
                throw new Om("503", "The Databricks SQL Warehouse is starting");
            }
        }

        /// <summary>
        /// Reports Ah, the 503 retry signal raised in YM, as true and leaves every other error to
        /// the base class.
        /// </summary>
        public override bool TH(Exception error)
        {
            if (error is xFn.Ah)
            {
                return true;
            }
            return base.TH(error);
        }

        /// <summary>
        /// Casts the numeric version straight to the enum with no range check, so the number is
        /// sent as it is.
        /// </summary>
        private static Jmi ToProtocolVersion(int version)
        {
            return (Jmi)version;
        }

        /// <summary>
        /// Cleans up whichever of the two token holders was created, only one at most. Failures are
        /// logged at level 3 so that base.sJ still runs.
        /// </summary>
        public void sJ()
        {
            if (servicePrincipalTokens != null)
            {
                try
                {
                    servicePrincipalTokens.gu();
                }
                catch (Exception ex)
                {
                    NG(3, "Failed to delete the Databricks personal access token, error: " + aE.Ji(ex));
                }
            }
            else if (azureAdTokens != null)
            {
                try
                {
                    azureAdTokens.G();
                }
                catch (Exception ex)
                {
                    NG(3, "Failed to delete the Databricks personal access token, error: " + aE.Ji(ex));
                }
            }
            base.sJ();
        }

        /// <summary>
        /// Adds a row without parameters through EV.
        /// </summary>
        public override void EZ(wQ statement, FDR order)
        {
            this.EV(statement, order, null);
        }

        /// <summary>
        /// Adds one row to the batch for its statement. If the statement differs from the last
        /// batch's, a new yM batch starts; it needs table info, taken from xFk or from a fresh
        /// describe, and UPDATE or DELETE on a non-Delta table is refused. An upload batch
        /// validates the cloud properties and runs xFF.X once per instance, then makes sure the
        /// mount exists. The row is stored under the global index bufferedRowCount, which then
        /// advances.
        /// </summary>
        public override void EV(wQ statement, FDR order, BRn parameters)
        {
            if (batches == null)
            {
                batches = new FUD<xFn.yM>();
            }
            xFn.yM batch = null;
            if (batches.YV() > 0)
            {
                batch = batches.Lx(batches.YV() - 1);
            }
            // Os runs on order before the comparison, so the stored batch statements and this one
            // have both gone through it.
            GetQueryPreprocessor().Os(order);
            if (!(batch != null && batch.X().Equals(order)))
            {
                xFn.yO info = null;
                if (statement is xFk)
                {
                    info = ((xFk)statement).v();
                }
                if (info == null)
                {
                    FDU tableName = order.d().Ya();
                    string catalog = catalogsSupported ? (tableName.d() != null ? tableName.d() : currentCatalog) : null;
                    string schema = tableName.U() != null ? tableName.U() : defaultSchema;
                    info = DescribeTable(catalog, schema, tableName.m());
                }
                if (!(order.n() == Fin.INSERT_SYNTAX || info.eyg))
                {
                    throw new YO("[DatabricksDataContext]", "Only Delta tables support batch UPDATE and DELETE operations.");
                }
                batch = new xFn.yM(order, info, eli, elh, elg, serverInfo, useLegacyDataModel);
                if (batch.R())
                {
                    if (!cloudPropertiesValidated)
                    {
                        ValidateCloudProperties();
                        cloudPropertiesValidated = true;
                    }
                    if (!uploadPrepared)
                    {
                        xFF.X(elh, eli);
                        uploadPrepared = true;
                    }
                    EnsureCloudStorageMounted();
                }
                batches.Add(batch);
            }
            batch.X(bufferedRowCount, parameters);
            bufferedRowCount++;
        }

        /// <summary>
        /// Drops all buffered batches and recorded failures and restarts row numbering at 0.
        /// Because the lists become null, su returns a single zero result and sC returns 0 until
        /// new rows arrive.
        /// </summary>
        public override void sW()
        {
            bufferedRowCount = 0;
            if (batches != null)
            {
                batches.Clear();
                batches = null;
            }
            if (batchErrors != null)
            {
                batchErrors.Clear();
                batchErrors = null;
            }
        }

        /// <summary>
        /// Executes every buffered batch in order and returns one result per buffered row, indexed
        /// by the global row number. With no batches it returns an array holding a single 0. The
        /// buffers are left in place; sW clears them.
        /// </summary>
        public override int[] su()
        {
            if (batches == null || batches.YV() == 0)
            {
                return new int[1];
            }
            int[] results = new int[bufferedRowCount];
            for (int i = 0; i < batches.YV(); i++)
            {
                xFn.yM batch = batches.Lx(i);
                // Closes each batch's last chunk, ending after that batch's last row, before
                // that batch's chunks are executed.
                batch.F(bufferedRowCount);
                // Only INSERT, UPDATE and DELETE batches run; a batch with any other syntax leaves
                // its rows at 0.
                switch (batch.X().n())
                {
                    case Fin.INSERT_SYNTAX:
                        q(batch, results);
                        break;
                    case Fin.UPDATE_SYNTAX:
                        h(batch, results);
                        break;
                    case Fin.DELETE_SYNTAX:
                        z(batch, results);
                        break;
                }
            }
            return results;
        }

        /// <summary>
        /// Runs an insert batch. Without the upload API each queued chunk goes out as its own
        /// INSERT; a failing chunk is recorded in batchErrors with its range and its rows get 0,
        /// while the remaining chunks still run. With the upload API every chunk is written to one
        /// CSV file after a header, the file is uploaded and loaded through xFF, and each row from
        /// the smallest chunk start to the largest chunk end gets 1; any failure on this path
        /// propagates.
        /// </summary>
        public void q(xFn.yM batch, int[] results)
        {
            JJE sql = new JJE();
            Exception error = null;
            int[] range;
            if (!batch.R())
            {
                while (batch.d())
                {
                    error = null;
                    sql.q(0);
                    range = batch.I(sql, false);
                    try
                    {
                        try
                        {
                            G(elg, elh, sql.ToString());
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                            if (batchErrors == null)
                            {
                                batchErrors = new BUh<Exception, int[]>();
                            }
                            batchErrors.S(ex, range);
                        }
                    }
                    finally
                    {
                        // The finally marks the chunk's rows even when G throws. A range of {3, 7}
                        // sets results 3 to 6 to 0 on failure or to 1 on success.
                        for (int i = range[0]; i < range[1]; i++)
                        {
                            results[i] = error != null ? 0 : 1;
                        }
                    }
                }
            }
            else
            {
                xFF script = new xFF(eli, elh);
                FDU tableName = batch.X().d().Ya();
                // The data file is named BatchInsertData_<table>_<aE.U()>.csv, and the later
                // script uses the same base name with .py.
                string baseName = "BatchInsertData_" + tableName.m() + "_" + aE.U();
                script.d(baseName + ".csv");
                script.t(batch.e());
                int[] covered = new int[] { -1, -1 };
                while (batch.d())
                {
                    sql.q(0);
                    range = batch.I(sql, true);
                    // Tracks the smallest start and the largest end over all chunks, with -1
                    // meaning unset; chunks {0, 4} and {4, 9} give covered {0, 9}.
                    if (range[0] < covered[0] || covered[0] < 0)
                    {
                        covered[0] = range[0];
                    }
                    if (range[1] > covered[1] || covered[1] < 0)
                    {
                        covered[1] = range[1];
                    }
                    script.t(sql.ToString());
                }
                script.X();
                NG(3, aE.BZ("Data File has been created, name: {0}, size: {1}", new string[] { script.e(), aE.FZ(script.w()) }));
                if (cloudStorageType != DbfsStorage)
                {
                    JTc storage = null;
                    if (cloudStorageType == AzureBlobStorage)
                    {
                        JTU azure = new JTU();
                        azure.f = cloudAccount;
                        azure.E = cloudSecret;
                        azure.s = cloudContainer;
                        azure.O = "/";
                        azure.i = script.e();
                        storage = JTc.j(azure, eli);
                    }
                    else if (cloudStorageType == AwsS3Storage)
                    {
                        JZY aws = new JZY();
                        aws.B = cloudAccount;
                        aws.J = cloudSecret;
                        aws.R = cloudContainer;
                        aws.F = awsRegion;
                        aws.s = "/";
                        aws.n = script.e();
                        storage = JTc.F(aws, eli);
                    }
                    try
                    {
                        UploadDataFile(storage, script.v(), script.e());
                    }
                    finally
                    {
                        script.S();
                    }
                    try
                    {
                        script.e(batch.I(), mountPoint + "/" + script.e(), baseName + ".py", batch.v(), batch.F());
                    }
                    finally
                    {
                        DeleteDataFile(storage);
                    }
                }
                else
                {
                    // For DBFS, the file is pushed with script.e(false) and loaded from "dbfs:"
                    // followed by script.R(); script.q() runs afterwards even on failure.
                    try
                    {
                        script.e(false);
                    }
                    finally
                    {
                        script.S();
                    }
                    try
                    {
                        script.e(batch.I(), "dbfs:" + script.R(), baseName + ".py", batch.v(), batch.F());
                    }
                    finally
                    {
                        script.q();
                    }
                }
                for (int i = covered[0]; i < covered[1]; i++)
                {
                    results[i] = 1;
                }
            }
        }

        /// <summary>
        /// Runs an update batch through a temporary table. The WHERE key columns are extracted with
        /// G, which accepts only AND-joined equalities. A temp table with the SET and key columns
        /// is created empty from the target, each chunk of row tuples is inserted into it, and one
        /// MERGE then applies the SET values to the matching target rows. Rows get 1 as soon as
        /// their chunk reaches the temp table, before the MERGE, and the temp table is dropped in
        /// finally.
        /// </summary>
        public void h(xFn.yM batch, int[] results)
        {
            xFn.yO target = batch.I();
            xFn.yO temp = target.S();
            // The temp name is the target table name plus "_temp_" and the first 8 characters of
            // aE.U(). S() cleared the cached qualified name, so temp.l() reflects the changed B.
            temp.B = temp.B + "_temp_" + aE.U().Substring(0, 8);
            FDD update = (FDD)batch.X().d();
            FcD<FcT> setColumns = update.Yx();
            FcD<FcT> keyColumns = new FcD<FcT>();
            try
            {
                // With withValues false only the column nodes are collected. G accepts a column =
                // column comparison but adds nothing for it.
                G((Fcl)update.YD(), keyColumns, false);
            }
            catch (Exception ex)
            {
                throw new YO("[BULK UPDATE]", aE.Ji(ex) + ", query: " + batch.X().e());
            }
            CreateTempTable(target, temp, setColumns, keyColumns);
            try
            {
                JJE sql = new JJE();
                while (batch.d())
                {
                    sql.q(0);
                    int[] range = batch.U(temp, setColumns, keyColumns, sql);
                    try
                    {
                        G(elg, elh, sql.ToString());
                    }
                    catch (Exception ex)
                    {
                        throw new YO("[BULK UPDATE]", "Failed to insert rows into temp table, error: " + aE.Ji(ex));
                    }
                    for (int i = range[0]; i < range[1]; i++)
                    {
                        results[i] = 1;
                    }
                }
                MergeTempTable(update, target, temp, setColumns, batch.q());
            }
            finally
            {
                DropTempTable(temp);
            }
        }

        /// <summary>
        /// Runs a delete batch. The key columns come from the WHERE clause through F, and each
        /// chunk becomes DELETE FROM target WHERE (k1, k2) IN ((...), (...)). A failing chunk
        /// throws at once, after the earlier chunks have already been deleted and marked 1.
        /// </summary>
        public void z(xFn.yM batch, int[] results)
        {
            xFn.yO target = batch.I();
            FQc delete = (FQc)batch.X().d();
            FcD<FcT> keyColumns = new FcD<FcT>();
            try
            {
                F((Fcl)delete.YD(), keyColumns, false);
            }
            catch (Exception ex)
            {
                throw new YO("[BULK DELETE]", aE.Ji(ex) + ", query: " + batch.X().e());
            }
            JJE sql = new JJE();
            while (batch.d())
            {
                sql.q(0);
                int[] range = batch.X(target, keyColumns, sql);
                try
                {
                    G(elg, elh, sql.ToString());
                }
                catch (Exception ex)
                {
                    throw new YO("[BULK DELETE]", "Failed to delete rows, error: " + aE.Ji(ex));
                }
                for (int i = range[0]; i < range[1]; i++)
                {
                    results[i] = 1;
                }
            }
        }

        /// <summary>
        /// Walks an UPDATE WHERE tree and collects the columns compared for equality with an FiF
        /// right side. Only AND nodes and = comparisons are allowed; anything else throws
        /// "Unsupported WHERE conditions". A column = column comparison is accepted but contributes
        /// nothing. With withValues each column is paired with its value in a new FQl, as
        /// AppendUpdateRow needs; without it the column node itself is added.
        /// </summary>
        public static FcD<FcT> G(Fcl condition, FcD<FcT> columns, bool withValues)
        {
            if (condition is FQn)
            {
                FQn logical = (FQn)condition;
                if (logical.X() != FVa.AND)
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
                G(logical.m(), columns, withValues);
                G(logical.v(), columns, withValues);
            }
            else if (condition is FQY)
            {
                FQY comparison = (FQY)condition;
                if (comparison.d() != FwG.EQ)
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
                Fcl left = comparison.e();
                Fcl right = comparison.F();
                if (left is FQl && right is FiF)
                {
                    if (withValues)
                    {
                        columns.Add(new FQl(((FQl)left).R(), right));
                    }
                    else
                    {
                        columns.Add((FQl)left);
                    }
                }
                else if (!(left is FQl && right is FQl))
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
            }
            else
            {
                throw new Exception("Unsupported WHERE conditions");
            }
            return columns;
        }

        /// <summary>
        /// Performs the same walk as G, for DELETE, but it also collects a column = column
        /// comparison, using the right column as the value when withValues is set. For WHERE a = x
        /// AND b = c, with x an FiF and c a column, F yields a and b, while G yields only a.
        /// </summary>
        public static FcD<FcT> F(Fcl condition, FcD<FcT> columns, bool withValues)
        {
            if (condition is FQn)
            {
                FQn logical = (FQn)condition;
                if (logical.X() != FVa.AND)
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
                F(logical.m(), columns, withValues);
                F(logical.v(), columns, withValues);
            }
            else if (condition is FQY)
            {
                FQY comparison = (FQY)condition;
                if (comparison.d() != FwG.EQ)
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
                Fcl left = comparison.e();
                Fcl right = comparison.F();
                if (left is FQl && right is FiF)
                {
                    if (withValues)
                    {
                        columns.Add(new FQl(((FQl)left).R(), right));
                    }
                    else
                    {
                        columns.Add((FQl)left);
                    }
                }
                else if (left is FQl && right is FQl)
                {
                    if (withValues)
                    {
                        columns.Add(new FQl(((FQl)left).R(), right));
                    }
                    else
                    {
                        columns.Add((FQl)left);
                    }
                }
                else
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
            }
            else
            {
                throw new Exception("Unsupported WHERE conditions");
            }
            return columns;
        }

        /// <summary>
        /// Creates the temp table as CREATE TABLE temp AS (SELECT set columns, key columns FROM
        /// target LIMIT 0), so it gets the target's columns with no rows. The column order must
        /// match yM.U and AppendUpdateRow, which both list the SET columns first and then the keys.
        /// </summary>
        private void CreateTempTable(xFn.yO target, xFn.yO temp, FcD<FcT> setColumns, FcD<FcT> keyColumns)
        {
            JJE columnList = new JJE();
            for (int i = 0; i < setColumns.h(); i++)
            {
                if (columnList.P() > 0)
                {
                    columnList.CM(", ");
                }
                columnList.CM(QuoteIdentifier(setColumns.m(i).R()));
            }
            for (int i = 0; i < keyColumns.h(); i++)
            {
                if (columnList.P() > 0)
                {
                    columnList.CM(", ");
                }
                columnList.CM(QuoteIdentifier(keyColumns.m(i).R()));
            }
            try
            {
                string sql = string.Concat(new string[] { "CREATE TABLE ", temp.l(), " AS (SELECT ", columnList.ToString(), " FROM ", target.l(), " LIMIT 0)" });
                G(elg, elh, sql);
            }
            catch (Exception ex)
            {
                throw new YO("[BULK UPDATE]", "Failed to create temp table, error: " + aE.Ji(ex));
            }
        }

        /// <summary>
        /// The merge node pairs temp as src with target as des, with the ON condition from
        /// BuildMergeCondition. The text from builder.gl is followed by WHEN MATCHED THEN UPDATE
        /// SET `a` = src.`a`, `b` = src.`b` for SET columns a and b.
        /// </summary>
        private void MergeTempTable(FDD update, xFn.yO target, xFn.yO temp, FcD<FcT> setColumns, xFY builder)
        {
            string source = "src";
            string destination = "des";
            FVw merge = new FVw(builder.U());
            merge.X(new FDU(temp.R, temp.F, temp.B, source));
            merge.Np(new FDU(target.R, target.F, target.B, destination));
            try
            {
                merge.I(BuildMergeCondition((Fcl)update.YD(), source, destination));
            }
            catch (Exception ex)
            {
                throw new YO("[BULK UPDATE]", "Failed to get Merge conditions, error: " + aE.Ji(ex));
            }
            string mergeSql = builder.gl(merge);
            JJE sql = new JJE(mergeSql);
            sql.CM(" WHEN MATCHED THEN UPDATE SET ");
            for (int i = 0; i < setColumns.h(); i++)
            {
                string column = setColumns.m(i).R();
                if (i > 0)
                {
                    sql.CM(", ");
                }
                sql.CM(QuoteIdentifier(column)).CM(" = ").CM(source).CM(".").CM(QuoteIdentifier(column));
            }
            try
            {
                G(elg, elh, sql.ToString());
            }
            catch (Exception ex)
            {
                throw new YO("[BULK UPDATE]", "Failed to merge temp table to target table, error: " + aE.Ji(ex));
            }
        }

        /// <summary>
        /// Drops the table with IF EXISTS; a failure is rethrown as a YO tagged [BULK UPDATE].
        /// </summary>
        private void DropTempTable(xFn.yO temp)
        {
            try
            {
                string sql = "DROP TABLE IF EXISTS " + temp.l();
                G(elg, elh, sql);
            }
            catch (Exception ex)
            {
                throw new YO("[BULK UPDATE]", "Failed to drop the temp table, error: " + aE.Ji(ex));
            }
        }

        /// <summary>
        /// Returns 0 when index falls in a recorded failed range and 1 otherwise. The ranges are
        /// half-open: with {10, 20}, index 10 gives 0 and index 20 gives 1.
        /// </summary>
        public override int @is(int index)
        {
            if (batchErrors == null)
            {
                return 1;
            }
            JBV keys = batchErrors.q();
            while (keys.HL())
            {
                int[] range = batchErrors.h((Exception)keys.HT());
                if (range != null && range.Length == 2 && index >= range[0] && index < range[1])
                {
                    return 0;
                }
            }
            return 1;
        }

        public override Exception ii(int index)
        {
            if (batchErrors == null)
            {
                return null;
            }
            JBV keys = batchErrors.q();
            while (keys.HL())
            {
                Exception error = (Exception)keys.HT();
                int[] range = batchErrors.h(error);
                if (range != null && range.Length == 2 && index >= range[0] && index < range[1])
                {
                    return error;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the number of rows buffered since the last sW, or 0 when no batch list exists.
        /// </summary>
        public override int sC()
        {
            if (batches == null)
            {
                return 0;
            }
            return bufferedRowCount;
        }

        /// <summary>
        /// Created once per instance, with the useLegacyDataModel value in place at that moment.
        /// </summary>
        private xFs GetQueryPreprocessor()
        {
            if (queryPreprocessor == null)
            {
                queryPreprocessor = new xFs(this, useLegacyDataModel);
            }
            return queryPreprocessor;
        }

        /// <summary>
        /// Returns a new builder on each call, set up with the current useLegacyDataModel; callers
        /// add their own options.
        /// </summary>
        private xFY CreateSqlBuilder()
        {
            xFY builder = new xFY(elg, new xRU());
            builder.G(useLegacyDataModel);
            return builder;
        }

        private string NormalizeServer(string server)
        {
            if (aE.BF(server))
            {
                return null;
            }
            server = aE.Bk(server, '/');
            string lower = server.ToLower();
            if (lower.StartsWith("http://"))
            {
                return JJs.I(server, "http://".Length);
            }
            if (lower.StartsWith("https://"))
            {
                return JJs.I(server, "https://".Length);
            }
            return server;
        }

        /// <summary>
        /// Checks the values the constructor read for the chosen storage and names the missing
        /// property in the Bps message; for S3 the region is checked before the account. DBFS needs
        /// nothing.
        /// </summary>
        private void ValidateCloudProperties()
        {
            string accountProperty, secretProperty, containerProperty;
            if (cloudStorageType == AzureBlobStorage)
            {
                accountProperty = "AzureStorageAccount";
                secretProperty = "AzureAccessKey";
                containerProperty = "AzureBlobContainer";
            }
            else if (cloudStorageType == AwsS3Storage)
            {
                accountProperty = "AWSAccessKey";
                secretProperty = "AWSSecretKey";
                containerProperty = "AWSS3Bucket";
                if (aE.BF(awsRegion))
                {
                    throw new Bps("[DatabricksDataContext]", "AWSRegion cannot be empty");
                }
            }
            else
            {
                return;
            }
            if (aE.BF(cloudAccount))
            {
                throw new Bps("[DatabricksDataContext]", accountProperty + " cannot be empty");
            }
            if (aE.BF(cloudSecret))
            {
                throw new Bps("[DatabricksDataContext]", secretProperty + " cannot be empty");
            }
            if (aE.BF(cloudContainer))
            {
                throw new Bps("[DatabricksDataContext]", containerProperty + " cannot be empty");
            }
        }

        /// <summary>
        /// Mounts at most once per instance. DBFS and an earlier success return at once, a mount
        /// point that xFF.A finds is reused, and otherwise MountCloudStorage runs. The flag is set
        /// only after that succeeds, so a failed mount is tried again on the next call.
        /// </summary>
        private void EnsureCloudStorageMounted()
        {
            if (cloudStorageType == DbfsStorage || cloudStorageMounted)
            {
                return;
            }
            if (!xFF.A(elh, eli, mountPoint))
            {
                MountCloudStorage();
            }
            cloudStorageMounted = true;
        }

        /// <summary>
        /// Checks ApplicationName in the form product[/version[ comment]]. The product and the
        /// version may not contain spaces, CR, LF or parentheses. A comment must be either fully
        /// wrapped in parentheses or free of them at both ends, and may not hold commas, CR, LF or
        /// parentheses inside. "Tool/1.2 (nightly)" passes, "Tool/1.2 (a,b)" fails on the comma,
        /// and "My Tool" fails because without a slash the whole string is the product.
        /// </summary>
        private void ValidateUserAgent(string userAgent)
        {
            if (aE.BF(userAgent))
            {
                return;
            }
            int slash = userAgent.IndexOf('/');
            string product = null;
            string versionAndComment = null;
            string version = null;
            if (slash > 0)
            {
                product = JJs.R(userAgent, 0, slash).Trim();
                versionAndComment = JJs.I(userAgent, slash + 1).Trim();
                int space = versionAndComment.IndexOf(' ');
                string comment = null;
                if (space > 0)
                {
                    version = JJs.R(versionAndComment, 0, space).Trim();
                    comment = JJs.I(versionAndComment, space + 1).Trim();
                    bool invalid = false;
                    if (!aE.BF(comment))
                    {
                        char[] chars = comment.ToCharArray();
                        bool wellFormed;
                        // Both ends are checked together: "(x)" and "x" are well formed, while
                        // "(x", "x)", ")x" and "x(" are not.
                        if (chars[0] != ')' && (chars[0] != '(' || chars[chars.Length - 1] == ')'))
                        {
                            wellFormed = chars[0] == '(' || chars[chars.Length - 1] != '(' && chars[chars.Length - 1] != ')';
                        }
                        else
                        {
                            wellFormed = false;
                        }
                        if (!wellFormed)
                        {
                            invalid = true;
                        }
                        for (int i = 1; i < chars.Length - 1; i++)
                        {
                            char c = chars[i];
                            if (c == ',' || c == '\n' || c == '\r' || c == '(' || c == ')')
                            {
                                invalid = true;
                                break;
                            }
                        }
                        if (invalid)
                        {
                            throw new YO("[DatabricksDataContext]", "Incorrect format for User-Agent [comment], value: " + comment);
                        }
                    }
                }
                else
                {
                    version = versionAndComment;
                }
            }
            else
            {
                product = userAgent;
            }
            foreach (char c in product.ToCharArray())
            {
                if (c == ' ' || c == '\n' || c == '\r' || c == '(' || c == ')')
                {
                    throw new YO("[DatabricksDataContext]", "Incorrect format for User-Agent [isv-name+product-name], value: " + product);
                }
            }
            if (version != null)
            {
                foreach (char c in version.ToCharArray())
                {
                    if (c == ' ' || c == '\n' || c == '\r' || c == '(' || c == ')')
                    {
                        throw new YO("[DatabricksDataContext]", "Incorrect format for User-Agent [product-version], value: " + version);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the local file to cloud storage while a yB listener counts the outstanding
        /// operations. Azure receives 4194304-byte blocks, each counted after it is handed over,
        /// and S3 receives the whole stream as one counted operation. After Dx, listener.X waits
        /// until the count reaches zero or a failure is reported, and that failure is rethrown as
        /// YO. A JTV storage then gets a commit for remoteName at "/", and the input is closed in
        /// finally.
        /// </summary>
        private void UploadDataFile(JTc storage, string localPath, string remoteName)
        {
            xFn.yB listener = new xFn.yB();
            storage.U(listener);
            JJU input = null;
            try
            {
                input = new JJU(localPath);
                if (cloudStorageType == AzureBlobStorage)
                {
                    byte[] buffer;
                    int read;
                    while ((read = input.F(buffer = new byte[4194304])) > 0)
                    {
                        JJG block = new JJG(buffer, 0, read);
                        storage.I(block);
                        listener.F();
                    }
                    storage.Dx();
                }
                else if (cloudStorageType == AwsS3Storage)
                {
                    storage.I(input);
                    storage.Dx();
                    listener.F();
                }
                try
                {
                    listener.X();
                }
                catch (Exception ex)
                {
                    throw new YO("[DatabricksDataContext]", "Failed to upload data file to Cloud, error: " + aE.Ji(ex), ex);
                }
                if (storage is JTV)
                {
                    JTw commit = new JTw(remoteName);
                    commit.R("/");
                    ((JTV)storage).xZ(commit);
                }
            }
            finally
            {
                input.CL();
            }
        }

        /// <summary>
        /// Issues one delete through DD, counts it on a fresh listener and waits for it the same
        /// way as UploadDataFile, rethrowing any reported failure as YO.
        /// </summary>
        private void DeleteDataFile(JTc storage)
        {
            xFn.yB listener = new xFn.yB();
            storage.U(listener);
            storage.DD();
            listener.F();
            try
            {
                listener.X();
            }
            catch (Exception ex)
            {
                throw new YO("[DatabricksDataContext]", "Failed to delete data file from Cloud, error: " + aE.Ji(ex), ex);
            }
        }

        private void MountCloudStorage()
        {
            xFF script = new xFF(eli, elh);
            script.d("MountCloudToDBFS_" + aE.U() + ".py");
            string account = EscapePythonString(cloudAccount);
            string secret = EscapePythonString(cloudSecret);
            string container = EscapePythonString(cloudContainer);
            string mount = EscapePythonString(mountPoint);
            if (cloudStorageType == AzureBlobStorage)
            {
                script.t("dbutils.fs.mount(\n");
                script.t(string.Concat(new string[] { "  source=\"wasbs://", container, "@", account, ".blob.core.windows.net\",\n" }));
                script.t("  mount_point=\"" + mount + "\",\n");
                script.t(string.Concat(new string[] { "  extra_configs={\"fs.azure.account.key.", account, ".blob.core.windows.net\": \"", secret, "\"}\n" }));
                script.t(")\n");
            }
            else if (cloudStorageType == AwsS3Storage)
            {
                script.t("secret_key=\"" + secret + "\"\n");
                script.t("encoded_secret_key=secret_key.replace(\"/\",\"%2F\")\n");
                script.t(string.Concat(new string[] { "dbutils.fs.mount(\"s3a://", account, ":%s@", container, "\" % encoded_secret_key, \"", mount, "\")\n" }));
            }
            script.X();
            string scriptPath = script.k();
            NG(3, "Begin to upload python scripts, file name: " + script.e());
            script.e(true);
            NG(3, "Upload completed");
            try
            {
                string runId = script.v(scriptPath, null);
                int state;
                do
                {
                    Thread.Sleep(1000);
                    state = script.q(runId);
                }
                while (state == xFF.B);
            }
            finally
            {
                script.S();
                script.q();
            }
        }

        /// <summary>
        /// Runs describe formatted on the quoted name and reads key and value rows from columns 0
        /// and 1. Provider sets x and the Delta flag, Location sets s, Comment sets n, and Database
        /// replaces the schema. Because l() is cached before the loop, the qualified name keeps the
        /// schema used in the query. Outside the legacy model a catalog of "EvdeFen" is dropped.
        /// Errors from the statement propagate, while errors on close are ignored.
        /// </summary>
        private xFn.yO DescribeTable(string catalog, string schema, string table)
        {
            xFn.yO info = new xFn.yO();
            if (!useLegacyDataModel && catalog != null && catalog.Equals("EvdeFen"))
            {
                catalog = null;
            }
            info.R = catalog;
            info.F = schema;
            info.B = table;
            string name = info.l();
            string sql = "describe formatted " + name;
            pl reader = null;
            try
            {
                reader = G(elg, elh, sql);
                while (reader.ON())
                {
                    string key = aE.Fc(reader.OO(0));
                    // The aE.Fh test against "delta" sets eyg, which allows batch UPDATE and
                    // DELETE and gates the cloud drop path.
                    if (aE.Fh(key, "Provider"))
                    {
                        info.x = aE.Fc(reader.OO(1));
                        info.eyg = aE.Fh(info.x, "delta");
                    }
                    else if (aE.Fh(key, "Location"))
                    {
                        info.s = aE.Fc(reader.OO(1));
                    }
                    else if (aE.Fh(key, "Comment"))
                    {
                        info.n = aE.Fc(reader.OO(1));
                    }
                    else if (aE.Fh(key, "Database"))
                    {
                        info.F = aE.Fc(reader.OO(1));
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.OY();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Rebuilds the WHERE tree for the MERGE ON clause and keeps its logical operators. A
        /// column = FiF comparison becomes src.col = des.col, matching the temp row to the target
        /// row; a column = column comparison becomes des.left = des.right. Other node kinds throw.
        /// h has already run G on the same tree, so only AND chains reach this method from there.
        /// </summary>
        private FQx BuildMergeCondition(Fcl condition, string source, string destination)
        {
            FQx result;
            if (condition is FQn)
            {
                FQn logical = (FQn)condition;
                Fcl left = BuildMergeCondition(logical.m(), source, destination);
                Fcl right = BuildMergeCondition(logical.v(), source, destination);
                result = new FQn(left, logical.X(), right);
            }
            else if (condition is FQY)
            {
                FQY comparison = (FQY)condition;
                Fcl left = comparison.e();
                Fcl right = comparison.F();
                Fcl newLeft;
                Fcl newRight;
                if (left is FQl && right is FiF)
                {
                    FQl column = (FQl)left;
                    newLeft = new FQl(new FDU("", "", source), column.R());
                    newRight = new FQl(new FDU("", "", destination), column.R());
                }
                else if (left is FQl && right is FQl)
                {
                    newLeft = new FQl(new FDU("", "", destination), ((FQl)left).R());
                    newRight = new FQl(new FDU("", "", destination), ((FQl)right).R());
                }
                else
                {
                    throw new Exception("Unsupported WHERE conditions");
                }
                result = new FQY(newLeft, comparison.d(), comparison.h(), newRight, comparison.y());
            }
            else
            {
                throw new Exception("Unsupported WHERE conditions");
            }
            return result;
        }

        /// <summary>
        /// Forwards the message to the logger from eli.OH() with the "[Databricks] " prefix, and
        /// does nothing when OH() returns null; this class logs at levels 2 and 3.
        /// </summary>
        protected internal void NG(int level, string message)
        {
            if (eli.OH() != null)
            {
                eli.OH().EJ(level, "[Databricks] ", message);
            }
        }

        /// <summary>
        /// Holds one table as DescribeTable fills it: R is the catalog, F the schema, B the table,
        /// x the provider, n the comment, s the location and eyg the Delta flag. Y, O and a default
        /// to "/", a newline and a comma; yM ends each upload line with O and separates fields with
        /// a.
        /// </summary>
        public sealed class yO
        {
            public string R;
            public string F;
            public string B;
            private string qualifiedName;
            public string x;
            public string n;
            public string s;
            public bool eyg = false;
            public string Y = "/";
            public string O = "\n";
            public string a = ",";

            /// <summary>
            /// Builds the backtick-quoted name once and caches it. With R, F and B set to main,
            /// sales and orders it gives `main`.`sales`.`orders`. An empty F drops both the catalog
            /// and the schema, giving `orders`, and an empty R drops only the catalog. Later
            /// changes to R, F or B are not reflected, which is why S resets the cache in its copy.
            /// </summary>
            public string l()
            {
                if (aE.BF(qualifiedName))
                {
                    JJE name = new JJE();
                    if (!aE.BF(F))
                    {
                        if (!aE.BF(R))
                        {
                            name.CM(QuoteIdentifier(R)).CM(".");
                        }
                        name.CM(QuoteIdentifier(F)).CM(".");
                    }
                    name.CM(QuoteIdentifier(B));
                    qualifiedName = name.ToString();
                }
                return qualifiedName;
            }

            /// <summary>
            /// Copies every field except the cached name, which is reset so that a copy whose B is
            /// changed afterwards, as in h, gets a fresh qualified name.
            /// </summary>
            public xFn.yO S()
            {
                xFn.yO copy = new xFn.yO();
                copy.R = R;
                copy.F = F;
                copy.B = B;
                copy.qualifiedName = null;
                copy.x = x;
                copy.n = n;
                copy.eyg = eyg;
                copy.s = s;
                copy.Y = Y;
                copy.O = O;
                copy.a = a;
                return copy;
            }
        }

        /// <summary>
        /// Counts outstanding storage operations. The caller increments the count with F for each
        /// operation it starts, the gf and gs callbacks decrement it, and Ds or Di store a failure.
        /// X blocks until the count is zero or below or a failure is set, and then rethrows that
        /// failure.
        /// </summary>
        internal sealed class yB : JZs
        {
            private readonly object syncRoot = new object();
            private int pendingCount = 0;
            private Exception failure;

            public void F()
            {
                lock (syncRoot)
                {
                    pendingCount++;
                }
            }

            public void X()
            {
                lock (syncRoot)
                {
                    while (pendingCount > 0 && failure == null)
                    {
                        // Waits in rounds through aE.Jx with 1000 as its second argument and
                        // checks both conditions again after each round.
                        aE.Jx(syncRoot, 1000);
                    }
                    if (failure != null)
                    {
                        throw failure;
                    }
                }
            }

            public void DZ()
            {
            }

            public void gf()
            {
                lock (syncRoot)
                {
                    pendingCount--;
                    if (pendingCount <= 0)
                    {
                        // aE.Jm is called on syncRoot once the count drops to zero or below, for
                        // the loop in X.
                        aE.Jm(syncRoot);
                    }
                }
            }

            public void gE()
            {
            }

            public void gs()
            {
                lock (syncRoot)
                {
                    pendingCount--;
                    if (pendingCount <= 0)
                    {
                        aE.Jm(syncRoot);
                    }
                }
            }

            public void Ds(Exception error)
            {
                lock (syncRoot)
                {
                    failure = error;
                }
            }

            public void Di(Exception error)
            {
                lock (syncRoot)
                {
                    failure = error;
                }
            }
        }

        /// <summary>
        /// Buffers the rows of one statement and splits them into chunks of SQL or CSV text, each
        /// tagged with its half-open global row range. X adds a row, F closes the last chunk and d
        /// reports whether chunks remain. I, U and X(target, ...) each dequeue one chunk as INSERT
        /// text, temp-table INSERT text or DELETE text. The first row fixes the column list read
        /// from iG.I.
        /// </summary>
        public sealed class yM
        {
            private wJ properties;
            private Jmx helper;
            private JTR connection;
            private xFT serverInfo;
            private FDR order;
            private xFn.yO table;
            private bool isInsert;
            private bool useUploadApi;
            private xFY builder;
            /// <summary>
            /// Finished chunks, each a text buffer with its {start, end} range; the execution
            /// methods dequeue them in order.
            /// </summary>
            private Queue<Jms.yP> chunks;
            /// <summary>
            /// Text of the chunk being filled; its length is compared with helper.q to decide when
            /// to start a new chunk.
            /// </summary>
            private JJE currentChunk;
            private FZY[] columns;
            /// <summary>
            /// chunkStart is the global index of the first row in the current chunk, and chunkEnd
            /// is one past the last row added.
            /// </summary>
            private int chunkStart;
            private int chunkEnd;

            public yM(FDR order, xFn.yO table, wJ properties, Jmx helper, JTR connection, xFT serverInfo, bool useLegacyDataModel)
            {
                this.properties = properties;
                this.helper = helper;
                this.connection = connection;
                this.serverInfo = serverInfo;
                this.order = order;
                this.table = table;
                isInsert = order.n() == Fin.INSERT_SYNTAX;
                useUploadApi = false;
                // The upload API is used only when UseUploadApi is "TRUE", serverInfo.O is 0, the
                // statement is an INSERT and helper.l is off. AppendInsertRow checks helper.l
                // before the upload format, so with it on the CSV would receive STACK rows.
                if (aE.Fh(properties.OM("UseUploadApi"), "TRUE") && serverInfo.O == 0 && order.n() == Fin.INSERT_SYNTAX && !helper.l)
                {
                    useUploadApi = true;
                }
                builder = new xFY(connection, null);
                builder.G(useLegacyDataModel);
                FcJ options = xFY.R.d();
                options.P(true);
                builder.gg(options);
                builder.l(isInsert);
                builder.t(useUploadApi);
                chunks = new Queue<Jms.yP>();
                currentChunk = new JJE();
            }

            /// <summary>
            /// Reports whether the described target is a Delta table; q passes this value to the
            /// load script.
            /// </summary>
            public bool F()
            {
                return table.eyg;
            }

            public FDR X()
            {
                return order;
            }

            public xFn.yO I()
            {
                return table;
            }

            public bool R()
            {
                return useUploadApi;
            }

            public xFY q()
            {
                return builder;
            }

            /// <summary>
            /// Builds the Spark schema for the upload script from the columns fixed by the first
            /// row. Each column becomes StructField('&lt;name&gt;', &lt;Type&gt;(&lt;args&gt;),
            /// True), and only types 7 and 21 get arguments, the j() and v() values joined by a
            /// comma. A type 7 column named amount with 10 and 2 gives StructField('amount',
            /// DecimalType(10,2), True). Binary columns are declared as StringType and listed in
            /// yZ.F, and a type without a mapping throws.
            /// </summary>
            public xFn.yZ v()
            {
                BUh<int, string> sparkTypes = xFn.exk;
                if (sparkTypes == null)
                {
                    sparkTypes = xFn.exk = new BUh<int, string>();
                    sparkTypes.S(3, "BooleanType");
                    sparkTypes.S(2, "ByteType");
                    sparkTypes.S(10, "ShortType");
                    sparkTypes.S(11, "IntegerType");
                    sparkTypes.S(12, "LongType");
                    sparkTypes.S(15, "FloatType");
                    sparkTypes.S(8, "DoubleType");
                    sparkTypes.S(5, "DateType");
                    sparkTypes.S(6, "TimestampType");
                    sparkTypes.S(17, "TimestampType");
                    sparkTypes.S(16, "StringType");
                    sparkTypes.S(1, "BinaryType");
                    sparkTypes.S(1, "BinaryType");
                    sparkTypes.S(1, "BinaryType");
                    sparkTypes.S(1, "BinaryType");
                    sparkTypes.S(7, "DecimalType");
                    sparkTypes.S(21, "DecimalType");
                }
                FUD<string> fields = new FUD<string>();
                FUD<string> binaryColumns = new FUD<string>();
                for (int i = 0; i < columns.Length; i++)
                {
                    int dataType = columns[i].k();
                    string sparkType = sparkTypes.h(dataType);
                    if (aE.BF(sparkType))
                    {
                        throw new Exception("Unrecognized data type, column name: " + columns[i].c());
                    }
                    string typeArguments = "";
                    if (dataType == 21 || dataType == 7)
                    {
                        typeArguments = string.Concat(columns[i].j(), ",", columns[i].v());
                    }
                    if (sparkType.Equals("BinaryType"))
                    {
                        sparkType = "StringType";
                        binaryColumns.Add(columns[i].c());
                    }
                    fields.Add(aE.BZ("StructField('{0}', {1}({2}), True)", new string[] { columns[i].c(), sparkType, typeArguments }));
                }
                xFn.yZ schema = new xFn.yZ();
                schema.R = fields;
                schema.F = binaryColumns;
                return schema;
            }

            /// <summary>
            /// Builds the CSV header line: the column names separated by table.a and ended by
            /// table.O, so with the defaults id,name followed by a newline.
            /// </summary>
            public string e()
            {
                JJE header = new JJE();
                for (int i = 0; i < columns.Length; i++)
                {
                    header.CM(columns[i].c());
                    if (i != columns.Length - 1)
                    {
                        header.CM(table.a);
                    }
                }
                header.CM(table.O);
                return header.ToString();
            }

            /// <summary>
            /// Flushes the open chunk, even when it is empty, with the end index after this
            /// batch's last row. Without this the rows after the last size-triggered split would
            /// never be sent.
            /// </summary>
            public void F(int rowIndex)
            {
                chunks.Enqueue(new Jms.yP(currentChunk, new int[] { chunkStart, chunkEnd }));
                currentChunk = new JJE();
            }

            public bool d()
            {
                return chunks.Count > 0;
            }

            /// <summary>
            /// Appends one row at global index rowIndex; the first call loads the target's columns
            /// and sets chunkStart. If the current chunk is already longer than helper.q, it is
            /// closed as [chunkStart, rowIndex) and this row opens a new chunk. Otherwise a
            /// separator is added when the chunk is not empty: a line end for upload, ", " for SQL.
            /// The length check comes before the append, so with helper.q at 100 a 95-character
            /// chunk still takes a 20-character row.
            /// </summary>
            public void X(int rowIndex, BRn parameters)
            {
                // chunkEnd always follows the latest row, so F can close the final chunk at the
                // right end.
                chunkEnd = rowIndex + 1;
                if (columns == null)
                {
                    chunkStart = rowIndex;
                    FDU tableName = order.d().Ya();
                    string catalog = tableName.d() != null ? tableName.d() : table.R;
                    string schema = tableName.U() != null ? tableName.U() : table.F;
                    columns = iG.I(properties, catalog, schema, tableName.m());
                }
                if (currentChunk.P() > helper.q)
                {
                    chunks.Enqueue(new Jms.yP(currentChunk, new int[] { chunkStart, rowIndex }));
                    chunkStart = rowIndex;
                    currentChunk = new JJE();
                }
                else if (currentChunk.P() > 0)
                {
                    if (useUploadApi)
                    {
                        currentChunk.CM(table.O);
                    }
                    else
                    {
                        currentChunk.CM(", ");
                    }
                }
                if (order.n() == Fin.INSERT_SYNTAX)
                {
                    AppendInsertRow(order, columns, builder, currentChunk, parameters, helper, useUploadApi, useUploadApi ? table.a : null);
                }
                else if (order.n() == Fin.UPDATE_SYNTAX)
                {
                    AppendUpdateRow(order, builder, currentChunk, parameters, rowIndex);
                }
                else if (order.n() == Fin.DELETE_SYNTAX)
                {
                    AppendDeleteRow(order, builder, currentChunk, parameters, rowIndex);
                }
            }

            private void AppendInsertRow(FDR order, FZY[] columns, xFY builder, JJE sql, BRn parameters, Jmx helper, bool uploadFormat, string separator)
            {
                FcD<FcT> values;
                if (parameters != null)
                {
                    iG.R(order, parameters, null);
                }
                if (helper.l)
                {
                    values = Jms.w(parameters, columns, order.Td());
                    builder.P(values, sql);
                }
                else if (uploadFormat)
                {
                    values = Jms.w(parameters, columns, order.Td());
                    builder.h(values, sql, separator);
                }
                else
                {
                    sql.CM("(");
                    values = Jms.w(parameters, columns, order.Td());
                    builder.P(values, sql);
                    sql.CM(")");
                }
            }

            /// <summary>
            /// Writes the tuple (SET values..., key values...) in the column order that
            /// CreateTempTable and U use. When rowIndex is 0 it also rejects a statement with no
            /// SET column, no key column, or a column name that appears twice across both lists, so
            /// the temp table columns stay distinct.
            /// </summary>
            private void AppendUpdateRow(FDR order, xFY builder, JJE sql, BRn parameters, int rowIndex)
            {
                if (parameters != null)
                {
                    iG.R(order, parameters, null);
                }
                FcD<FcT> values = new FcD<FcT>();
                sql.CM("(");
                FDD update = (FDD)order.d();
                FcD<FcT> setColumns = update.Yx();
                FcD<FcT> keyColumns = new FcD<FcT>();
                try
                {
                    xFn.G((Fcl)update.YD(), keyColumns, true);
                }
                catch (Exception ex)
                {
                    throw new YO("[BULK UPDATE]", aE.Ji(ex) + ", query: " + order.e());
                }
                for (int i = 0; i < setColumns.h(); i++)
                {
                    values.Add(setColumns.m(i));
                }
                for (int i = 0; i < keyColumns.h(); i++)
                {
                    values.Add(keyColumns.m(i));
                }
                if (rowIndex == 0)
                {
                    if (setColumns.h() == 0)
                    {
                        throw new YO("[BULK UPDATE]", "Unsupported syntax, query: " + order.e());
                    }
                    if (keyColumns.h() == 0)
                    {
                        throw new YO("[BULK UPDATE]", "Unsupported syntax, query: " + order.e());
                    }
                    for (int i = 0; i < values.h(); i++)
                    {
                        string name = values.m(i).R();
                        for (int j = i + 1; j < values.h(); j++)
                        {
                            if (values.m(j).R().Equals(name))
                            {
                                throw new YO("[BULK UPDATE]", "Duplicated columns, query: " + order.e());
                            }
                        }
                    }
                }
                builder.P(values, sql);
                sql.CM(")");
            }

            /// <summary>
            /// Writes the tuple of key values that F collected with values from the WHERE clause,
            /// for the IN list built in X(target, ...).
            /// </summary>
            private void AppendDeleteRow(FDR order, xFY builder, JJE sql, BRn parameters, int rowIndex)
            {
                if (parameters != null)
                {
                    iG.R(order, parameters, null);
                }
                FcD<FcT> values = new FcD<FcT>();
                sql.CM("(");
                FQc delete = (FQc)order.d();
                FcD<FcT> keyColumns = new FcD<FcT>();
                try
                {
                    xFn.F((Fcl)delete.YD(), keyColumns, true);
                }
                catch (Exception ex)
                {
                    throw new YO("[BULK DELETE]", aE.Ji(ex) + ", query: " + order.e());
                }
                for (int i = 0; i < keyColumns.h(); i++)
                {
                    values.Add(keyColumns.m(i));
                }
                builder.P(values, sql);
                sql.CM(")");
            }

            /// <summary>
            /// Dequeues the next chunk and returns its range. For SQL it writes the INSERT header
            /// and then either a STACK subquery whose row count is end minus start, so range {3, 7}
            /// gives STACK (4, ...), or the VALUES tuples. For upload it writes the raw CSV lines
            /// followed by one more line end.
            /// </summary>
            public int[] I(JJE sql, bool forUpload)
            {
                Jms.yP chunk = chunks.Dequeue();
                int[] range = chunk.F;
                if (!forUpload)
                {
                    xFn.AppendInsertPrefix(order, helper, sql, builder);
                    if (helper.l)
                    {
                        sql.CM("( SELECT STACK (").CM(chunk.F[1] - chunk.F[0]).CM(", ").CM(chunk.Y.ToString()).CM(")) AS T");
                    }
                    else
                    {
                        sql.CM(chunk.Y.ToString());
                    }
                }
                else
                {
                    sql.CM(chunk.Y.ToString()).CM(table.O);
                }
                return range;
            }

            /// <summary>
            /// Dequeues a chunk as INSERT INTO temp(set columns, key columns) VALUES
            /// &lt;tuples&gt;, in the same column order that AppendUpdateRow used for the values.
            /// </summary>
            public int[] U(xFn.yO temp, FcD<FcT> setColumns, FcD<FcT> keyColumns, JJE sql)
            {
                Jms.yP chunk = chunks.Dequeue();
                int[] range = chunk.F;
                sql.CM("INSERT INTO " + temp.l());
                JJE columnList = new JJE();
                for (int i = 0; i < setColumns.h(); i++)
                {
                    if (columnList.P() > 0)
                    {
                        columnList.CM(", ");
                    }
                    columnList.CM(QuoteIdentifier(setColumns.m(i).R()));
                }
                for (int i = 0; i < keyColumns.h(); i++)
                {
                    if (columnList.P() > 0)
                    {
                        columnList.CM(", ");
                    }
                    columnList.CM(QuoteIdentifier(keyColumns.m(i).R()));
                }
                sql.CM("(").CM(columnList.ToString()).CM(")");
                sql.CM(" VALUES ").CM(chunk.Y.ToString());
                return range;
            }

            /// <summary>
            /// Dequeues a chunk as DELETE FROM target WHERE (k1, k2) IN (&lt;tuples&gt;), with the
            /// key columns in the order F collected them.
            /// </summary>
            public int[] X(xFn.yO target, FcD<FcT> keyColumns, JJE sql)
            {
                Jms.yP chunk = chunks.Dequeue();
                int[] range = chunk.F;
                sql.CM("DELETE FROM " + target.l());
                JJE columnList = new JJE();
                for (int i = 0; i < keyColumns.h(); i++)
                {
                    if (columnList.P() > 0)
                    {
                        columnList.CM(", ");
                    }
                    columnList.CM(QuoteIdentifier(keyColumns.m(i).R()));
                }
                sql.CM(" WHERE (").CM(columnList.ToString()).CM(")");
                sql.CM(" IN (").CM(chunk.Y.ToString()).CM(")");
                return range;
            }
        }

        /// <summary>
        /// Result of yM.v: R holds the StructField strings in column order, and F holds the names
        /// of binary columns declared as strings.
        /// </summary>
        public sealed class yZ
        {
            public FUD<string> R;
            public FUD<string> F;
        }

        /// <summary>
        /// Om subclass that marks a 503 during session open as retryable; TH returns true for it.
        /// </summary>
        internal sealed class Ah : Om
        {
            public Ah(string code, string message) : base(code, message)
            {
            }
        }
    }
}
