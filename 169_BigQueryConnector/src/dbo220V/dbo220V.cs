/*
 * Turns BigQuery listing calls into metadata rows, sets up the connector's handler chain,
 * capability set and operation table, and supplies AES and CCM ciphers. The two catalog operations
 * read their inputs from an OperationContext and walk projects, then datasets, then routines
 * through BigQueryCore, emitting each result by setting output columns and calling PushRow.
 * BigQueryProviderConfig.Configure fills a CapabilitySet: the static constructor applies it to the
 * shared set, and the dialect selector applies it to a separate set that it then adjusts.
 * CcmCipher's transforms buffer all input until TransformFinalBlock, then pass the whole buffer to
 * CcmEngine.Transform, which computes a CBC-MAC and runs an AesEngine set to the CounterMode
 * constant over the data in place.
 */
using System;

namespace dbo220V
{
    internal class SysProceduresOperation : OperationBase
    {
        /// <summary>
        /// Assigned at the start of Execute, and every SetOutput and PushRow call in the instance
        /// path goes through it, so Execute must run before anything reads this field.
        /// </summary>
        public OperationContext Context;

        /// <summary>
        /// Returns an empty string; the operation supplies no description text.
        /// </summary>
        public string GetDescription()
        {
            string description = "";
            return description;
        }

        /// <summary>
        /// Static, so the context comes in as an argument. Each routine yields one row whose
        /// catalog and schema come from the routine's own reference properties, not from the
        /// projectId and datasetId arguments. ProcedureType is always the literal "PROCEDURE". An
        /// empty listing pushes no rows.
        /// </summary>
        public static void WriteProcedures(OperationContext context, ConnectionSettings settings, string projectId, string datasetId)
        {
            ItemEnumerator<ListItem> routines = BigQueryCore.ListRoutines(context, settings, projectId, datasetId).Enumerate();
            try
            {
                while (routines.MoveNext())
                {
                    ListItem routine = routines.Current;
                    // Every column for a row is set before PushRow, so that all of the values
                    // reach the same row.
                    context.SetOutput("BaseCatalogName", routine.Properties.GetString("routineReference_projectId"));
                    context.SetOutput("BaseSchemaName", routine.Properties.GetString("routineReference_datasetId"));
                    context.SetOutput("ProcedureName", routine.Name);
                    context.SetOutput("Description", routine.Properties.GetString("description"));
                    context.SetOutput("ProcedureType", "PROCEDURE");
                    context.PushRow();
                }
            }
            finally
            {
                // Disposing in finally releases the enumerator even when SetOutput or PushRow
                // throws partway through the listing.
                if (routines != null)
                {
                    ((System.IDisposable)routines).Dispose();
                }
            }
        }

        /// <summary>
        /// Resolves a target project and dataset from the settings, lets non-empty CatalogName and
        /// SchemaName inputs override them, and then either echoes a single requested procedure or
        /// walks projects and datasets, calling WriteProcedures for each pair.
        /// </summary>
        public void Execute(OperationContext context)
        {
            this.Context = context;
            // Settings are fetched and passed to Prepare before any setting is read or any listing
            // call is made, and the same settings object is reused for all later calls.
            ConnectionSettings settings = BigQueryCore.GetSettings(context, true);
            BigQueryCore.Prepare(settings, null, null);
            string projectId = settings.GetString("DataProjectId");
            string datasetId = settings.GetString("DatasetId");
            // Inputs take precedence: with DataProjectId "p1" in settings and a CatalogName input
            // of "p2", the listing runs against "p2". An empty input leaves the setting in place.
            if (!Util.IsNullOrEmpty(context.GetInput("CatalogName")))
            {
                projectId = context.GetInput("CatalogName");
            }
            if (!Util.IsNullOrEmpty(context.GetInput("SchemaName")))
            {
                datasetId = context.GetInput("SchemaName");
            }
            // When a procedure name is supplied, one row is pushed from the resolved names and the
            // input, and the method returns without calling BigQuery. The row has no Description
            // or ProcedureType, and the routine's existence is not checked.
            if (!Util.IsNullOrEmpty(context.GetInput("ProcedureName")))
            {
                this.Context.SetOutput("BaseCatalogName", projectId);
                this.Context.SetOutput("BaseSchemaName", datasetId);
                this.Context.SetOutput("ProcedureName", context.GetInput("ProcedureName"));
                this.Context.PushRow();
                return;
            }

            // Project names are collected into a list first, so the project enumerator is closed
            // before any dataset or routine listing begins.
            ItemList<string> projects = new ItemList<string>();
            // A non-empty project id restricts the walk to that one project; otherwise every
            // project returned by ListProjects is walked.
            if (!Util.IsNullOrEmpty(projectId))
            {
                projects.Add(projectId);
            }
            else
            {
                ItemEnumerator<ListItem> projectItems = BigQueryCore.ListProjects(this.Context, settings).Enumerate();
                try
                {
                    while (projectItems.MoveNext())
                    {
                        ListItem projectItem = projectItems.Current;
                        projects.Add(projectItem.Name);
                    }
                }
                finally
                {
                    if (projectItems != null)
                    {
                        ((System.IDisposable)projectItems).Dispose();
                    }
                }
            }

            ItemEnumerator<string> projectNames = projects.Enumerate();
            try
            {
                while (projectNames.MoveNext())
                {
                    string project = projectNames.Current;
                    // A fresh dataset list is built for each project, so datasets found under one
                    // project are never carried over to the next.
                    ItemList<string> datasets = new ItemList<string>();
                    // A fixed dataset id applies to every project in the walk. For example,
                    // projects p1 and p2 with dataset d produce routines from p1.d and then p2.d.
                    if (!Util.IsNullOrEmpty(datasetId))
                    {
                        datasets.Add(datasetId);
                    }
                    else
                    {
                        ItemEnumerator<ListItem> datasetItems = BigQueryCore.ListDatasets(this.Context, settings, project).Enumerate();
                        try
                        {
                            while (datasetItems.MoveNext())
                            {
                                ListItem datasetItem = datasetItems.Current;
                                datasets.Add(datasetItem.Name);
                            }
                        }
                        finally
                        {
                            if (datasetItems != null)
                            {
                                ((System.IDisposable)datasetItems).Dispose();
                            }
                        }
                    }

                    ItemEnumerator<string> datasetNames = datasets.Enumerate();
                    try
                    {
                        while (datasetNames.MoveNext())
                        {
                            string dataset = datasetNames.Current;
                            // Rows are emitted in project order and then in dataset order within
                            // each project.
                            WriteProcedures(this.Context, settings, project, dataset);
                        }
                    }
                    finally
                    {
                        if (datasetNames != null)
                        {
                            ((System.IDisposable)datasetNames).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (projectNames != null)
                {
                    ((System.IDisposable)projectNames).Dispose();
                }
            }
        }
    }
}

namespace dbo220V
{
    internal class SysSchemasOperation : OperationBase
    {
        /// <summary>
        /// Assigned in Execute and used by WriteSchemas for output, so Execute must run first.
        /// </summary>
        public OperationContext Context;
        internal static char[] Separators;

        /// <summary>
        /// Returns an empty string; the operation supplies no description text.
        /// </summary>
        public string GetDescription()
        {
            string description = "";
            return description;
        }

        /// <summary>
        /// Emits one row per dataset in the project, setting the catalog from
        /// datasetReference_projectId and putting the dataset's location in the "other:region"
        /// column. When includeSystemCatalog is true and the project matches the literal "EvdeFen",
        /// it instead pushes one fixed row and makes no listing call.
        /// </summary>
        private void WriteSchemas(ConnectionSettings settings, string projectId, bool includeSystemCatalog)
        {
            // The comparison ignores case, so "evdefen" also takes the fixed-row path, but only
            // when the caller passed true.
            bool isSystemCatalog = includeSystemCatalog && Util.EqualsIgnoreCase(projectId, "EvdeFen");
            if (isSystemCatalog)
            {
                this.Context.SetOutput("BaseSchemaName", "Google BigQuery");
                this.Context.SetOutput("BaseCatalogName", "EvdeFen");
                this.Context.PushRow();
                return;
            }
            ItemEnumerator<ListItem> datasets = BigQueryCore.ListDatasets(this.Context, settings, projectId).Enumerate();
            try
            {
                while (datasets.MoveNext())
                {
                    ListItem dataset = datasets.Current;
                    this.Context.SetOutput("BaseSchemaName", dataset.Name);
                    this.Context.SetOutput("BaseCatalogName", dataset.Properties.GetString("datasetReference_projectId"));
                    this.Context.SetOutput("other:region", dataset.Properties.GetString("location"));
                    this.Context.PushRow();
                }
            }
            finally
            {
                if (datasets != null)
                {
                    ((System.IDisposable)datasets).Dispose();
                }
            }
        }

        /// <summary>
        /// Chooses between a placeholder row, a single requested catalog, or a full walk of all
        /// projects, and routes the last two through WriteSchemas.
        /// </summary>
        public void Execute(OperationContext context)
        {
            this.Context = context;
            ConnectionSettings settings = BigQueryCore.GetSettings(context, true);
            bool excludeSystemCatalog = ProviderOptions.ExcludeSystemSchemas(this.Context);
            // Without an OAuth access token, one row with "dummy" in all four name columns is
            // pushed and nothing is listed. CatalogName and SchemaName are set only on this path.
            if (Util.IsNullOrEmpty(settings.GetString("OAuthAccessToken")))
            {
                this.Context.SetOutput("CatalogName", "dummy");
                this.Context.SetOutput("BaseCatalogName", "dummy");
                this.Context.SetOutput("SchemaName", "dummy");
                this.Context.SetOutput("BaseSchemaName", "dummy");
                this.Context.PushRow();
                return;
            }
            string catalogName = context.GetInput("CatalogName");
            // An explicit catalog limits output to that catalog. The fixed row appears only if the
            // catalog matches the literal name and system schemas are not excluded.
            if (!Util.IsNullOrEmpty(catalogName))
            {
                this.WriteSchemas(settings, catalogName, !excludeSystemCatalog);
                return;
            }
            // The fixed row is written before any project rows, so it comes first in the output.
            if (!excludeSystemCatalog)
            {
                this.WriteSchemas(settings, "EvdeFen", true);
            }
            ItemEnumerator<ListItem> projects = BigQueryCore.ListProjects(this.Context, settings).Enumerate();
            try
            {
                while (projects.MoveNext())
                {
                    ListItem project = projects.Current;
                    // Passing false means a real project with the literal name is listed through
                    // its datasets rather than producing a second fixed row.
                    this.WriteSchemas(settings, project.Name, false);
                }
            }
            finally
            {
                if (projects != null)
                {
                    ((System.IDisposable)projects).Dispose();
                }
            }
        }
    }
}

namespace dbo220V
{
    internal class BigQueryProviderConfig
    {
        /// <summary>
        /// Maps upper-case keys to operation types. It is filled once in the static constructor.
        /// </summary>
        public static KeyedMap<string, System.Type> Operations;
        public static KeyedMap<string, System.Type> ExtraOperations;
        /// <summary>
        /// The shared capability set, populated by Configure inside the static constructor before
        /// any operation is registered.
        /// </summary>
        public static CapabilitySet Capabilities;

        /// <summary>
        /// Builds the chain from the innermost handler outward, giving each constructor the
        /// previously built handler as its second argument. A request therefore enters
        /// BigQueryHandler and passes through the parameter, query rewrite and metadata handlers
        /// before reaching ExecutionHandler, whose next handler is null. A new stage must be
        /// inserted at its place in this sequence.
        /// </summary>
        public static Handler CreatePipeline(ProviderContext context, PipelineOptions options)
        {
            Handler execution = new ExecutionHandler(context, null);
            Handler metadata = new MetadataHandler(context, execution);
            Handler rewrite = new QueryRewriteHandler(context, metadata);
            Handler parameters = new ParameterHandler(context, rewrite);
            Handler bigQuery = new BigQueryHandler(context, parameters);
            return bigQuery;
        }

        /// <summary>
        /// Writes every setting into whatever set it is given, so it can populate fresh sets. Both
        /// the shared Capabilities set and the "standard" dialect set start from this method, so a
        /// change here reaches both unless the dialect overrides the same key.
        /// </summary>
        public static void Configure(CapabilitySet capabilities)
        {
            capabilities.Set(Capability.QueryTranslatorType, typeof(BigQueryQueryTranslator));
            capabilities.Set(Capability.SupportsOffset, true);
            capabilities.Set(Capability.TableWildcard, "*");
            capabilities.Set(Capability.SupportsJoins, true);
            capabilities.Set(Capability.SupportsOrderBy, true);
            capabilities.Set(Capability.SupportsGroupBy, true);
            // Aggregate function names that the capability set reports for this provider.
            capabilities.Set(Capability.AggregateFunctions, new string[]
            {
                "AVG",
                "CORR",
                "COUNT",
                "COUNT_DISTINCT",
                "COVAR_POP",
                "COVAR_SAMP",
                "CURRENT_DATE",
                "FIRST",
                "GROUP_CONCAT",
                "LAST",
                "MAX",
                "MIN",
                "NEST",
                "NTH",
                "QUANTILES",
                "STDDEV",
                "STDDEV_POP",
                "STDDEV_SAMP",
                "SUM",
                "TOP",
                "VARIANCE",
                "VAR_POP",
                "VAR_SAMP"
            });
            capabilities.Set(Capability.SupportsTransactions, false);
            capabilities.Set(Capability.ExcludedDateParts, new string[]
            {
                "TICKS",
                "TIMETICKS"
            });
            capabilities.Set(Capability.SupportsDistinct, true);
            capabilities.Set(Capability.SupportsAliases, true);
            capabilities.Set(Capability.SupportsSubqueries, true);
            // This rewrite list includes ImplicitCommaJoin; the "standard" dialect replaces the
            // list with one that omits it.
            capabilities.Set(Capability.QueryRewrites, new string[]
            {
                "OperationExpression",
                "ImplicitCommaJoin",
                "FixUniqueAlias",
                "AnonymousAlias",
                "ReplaceByAliasInGroupBy",
                "ReplaceByAliasInOrderBy",
                "EmptyGroupBy"
            });
            // With CommaIsUnion true, a comma between tables is treated as a union in this set.
            // The "standard" dialect sets it to false.
            capabilities.Set(Capability.CommaIsUnion, true);
            capabilities.Set(Capability.SupportsUpdate, true);
            capabilities.Set(Capability.SupportsInsert, true);
            capabilities.Set(Capability.SupportsDelete, true);
            capabilities.Set(Capability.SupportsBulkInsert, true);
            capabilities.Set(Capability.SupportsCreateTable, true);
            capabilities.Set(Capability.SchemaProperty, "DatasetId");
            // Identifier case is preserved rather than folded, so names are passed on as written.
            capabilities.Set(Capability.IdentifierCase, IdentifierCasing.Preserve);
            capabilities.Set(Capability.TypeMapper, new BigQueryTypeMapper());
            capabilities.Set(Capability.FunctionSupportLevel, "FullFunction");
            capabilities.Set(Capability.CatalogProperty, "ProjectId");
            capabilities.Set(Capability.ReaderType, typeof(BigQueryResultReader));
            capabilities.Set(Capability.StringFunctions, "CONCAT, LEFT, LTRIM, REPLACE, RIGHT, RTRIM, SUBSTRING, ASCII, CHAR, SOUNDEX, SPACE");
            // Identifiers must be 1 to 128 ASCII letters, digits or underscores, so "sales_2020"
            // matches but "sales-2020" does not, because of the hyphen.
            capabilities.Set(Capability.IdentifierPattern, "[A-Za-z0-9_]{1,128}");
            capabilities.Set(Capability.ConnectionScopeProperties, new string[]
            {
                "DatasetId",
                "ProjectId"
            });
            capabilities.Set(Capability.DdlOperations, new string[]
            {
                "CreateSchema"
            });
            capabilities.Set(Capability.SqlFormatter, new DefaultSqlFormatter());
            // The prefix and suffix are both backticks, so an identifier is quoted as `name`.
            capabilities.Set(Capability.IdentifierQuotePrefix, "`");
            capabilities.Set(Capability.IdentifierQuoteSuffix, "`");
            capabilities.Set(Capability.SupportsParameters, true);
            // Sets the default page size to 10000 rows, and the default connection options to a
            // BatchSize of 100000.
            capabilities.Set(Capability.DefaultPageSize, 10000);
            capabilities.Set(Capability.DefaultConnectionOptions, "BatchSize=100000");
            // 2097152 is 2 × 1024 × 1024 bytes.
            capabilities.Set(Capability.MaxRequestSize, 2097152);
            capabilities.Set(Capability.SupportsStoredProcedures, true);
            capabilities.Set(Capability.BulkLoaderType, typeof(BigQueryBulkLoader));
            capabilities.Set(Capability.DialectSelectorType, typeof(BigQueryDialectSelector));
            // Maps the PolicyTags extended column property to the "other:policytags" key.
            capabilities.Set(Capability.ColumnExtendedProperties, new string[]
            {
                "PolicyTags=other:policytags"
            });
            capabilities.Set(Capability.SupportsArrays, true);
            capabilities.Set(Capability.RequiresPrimaryKey, false);
            capabilities.Set(Capability.SupportsNestedFields, true);
        }

        /// <summary>
        /// Creates the map and the capability set, configures the capabilities, and then registers
        /// each operation type under its key. ExtraOperations is left null.
        /// </summary>
        static BigQueryProviderConfig()
        {
            BigQueryProviderConfig.Operations = new KeyedMap<string, System.Type>();
            BigQueryProviderConfig.ExtraOperations = null;
            BigQueryProviderConfig.Capabilities = new CapabilitySet();
            BigQueryProviderConfig.Configure(BigQueryProviderConfig.Capabilities);
            BigQueryProviderConfig.Operations.Put("COREOPS.CREATESCHEMA", typeof (CreateSchemaOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.OAUTH", typeof (OAuthOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.GOOGLEBIGQUERYADOCORE", typeof (BigQueryCore));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLES", typeof (SysTablesOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLECOLUMNS", typeof (SysTableColumnsOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDURES", typeof (SysProceduresOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDUREPARAMETERS", typeof (SysProcedureParametersOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSDATA", typeof (SysDataOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCALL", typeof (SysCallOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.CREATETABLE", typeof (CreateTableOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.ALTERTABLE", typeof (AlterTableOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.DROPTABLE", typeof (DropTableOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSSCHEMAS", typeof (SysSchemasOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCATALOGS", typeof (SysCatalogsOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSLIST", typeof (PartitionsListOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSVALUES", typeof (PartitionsValuesOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.GOOGLEBIGQUERYADOOPS.TESTCONNECTION", typeof (TestConnectionOperation));
            BigQueryProviderConfig.Operations.Put("MELMETRO.COREOPS.EXECOPERATION", typeof (ExecOperation));
        }
    }
}

namespace dbo220V
{
    internal sealed class BigQueryDialectSelector : DialectSelector
    {
        /// <summary>
        /// Builds a separate capability set from Configure and overrides two entries for
        /// "standard": a rewrite list without ImplicitCommaJoin, and CommaIsUnion set to false.
        /// Every other capability keeps the value Configure gave it.
        /// </summary>
        public override void RegisterDialects()
        {
            CapabilitySet standard = new CapabilitySet();
            BigQueryProviderConfig.Configure(standard);
            standard.Set(Capability.QueryRewrites, new string[]
            {
                "OperationExpression",
                "FixUniqueAlias",
                "AnonymousAlias",
                "ReplaceByAliasInGroupBy",
                "ReplaceByAliasInOrderBy",
                "EmptyGroupBy"
            });
            standard.Set(Capability.CommaIsUnion, false);
            this.AddDialect("standard", standard);
        }

        /// <summary>
        /// Reads UseLegacySQL from the settings, with false passed as the default to
        /// Util.ToBoolean. True selects "legacy"; any other result selects "standard". Only
        /// "standard" gets its own capability set in RegisterDialects.
        /// </summary>
        protected internal override string GetDialectName()
        {
            bool useLegacySql = Util.ToBoolean(this.GetSettings().GetValue("UseLegacySQL"), false);
            string dialect = useLegacySql ? "legacy" : "standard";
            return dialect;
        }
    }
}

namespace dbo220V
{
    internal class AesBlockCipher : SymmetricCipherBase
    {
        /// <summary>
        /// ModeValue is compared against this constant to decide whether a key-wrap transform is
        /// used instead of the block-mode transforms.
        /// </summary>
        private const System.Security.Cryptography.CipherMode KeyWrapMode = (System.Security.Cryptography.CipherMode)7;

        /// <summary>
        /// Legal key sizes are 128, 192 and 256 bits (128 to 256 in steps of 64), and the block
        /// size is fixed at 128. The defaults are a 256-bit key, CBC mode, no padding and 128-bit
        /// feedback.
        /// </summary>
        public AesBlockCipher()
        {
            System.Security.Cryptography.KeySizes[] sizes = new System.Security.Cryptography.KeySizes [1];
            sizes[0] = new System.Security.Cryptography.KeySizes(128, 256, 64);
            this.LegalKeySizesValue = sizes;
            sizes = new System.Security.Cryptography.KeySizes [1];
            sizes[0] = new System.Security.Cryptography.KeySizes(128, 128, 0);
            this.LegalBlockSizesValue = sizes;
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            this.KeySizeValue = 256;
            this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
            this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // The key length in bytes is the key size in bits divided by 8, so the default 256
            // bits gives 32 random bytes.
            this.SetKey(CryptoRandom.GetBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // The IV length matches the block size: 128 / 8 = 16 random bytes.
            this.SetIV(CryptoRandom.GetBytes(this.BlockSizeValue / 8));
        }

        /// <summary>
        /// In key-wrap mode the iv argument is not used. Otherwise the current mode, padding and
        /// feedback size are read when this method is called, so later changes do not affect a
        /// transform that already exists.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            System.Security.Cryptography.ICryptoTransform transform;
            if (this.ModeValue == KeyWrapMode)
            {
                transform = new AesKeyWrapTransform(key, false);
            }
            else
            {
                transform = new AesDecryptor(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
            }
            return transform;
        }

        /// <summary>
        /// Mirrors CreateDecryptor, with the key-wrap transform built for the encrypt direction
        /// (true) instead of decrypt.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            System.Security.Cryptography.ICryptoTransform transform;
            if (this.ModeValue == KeyWrapMode)
            {
                transform = new AesKeyWrapTransform(key, true);
            }
            else
            {
                transform = new AesEncryptor(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
            }
            return transform;
        }
    }
}

namespace dbo220V
{
    internal class CcmCipher : AuthenticatedCipherBase
    {
        /// <summary>
        /// Tags may be 8 to 128 bits in steps of 8. The default of 128 bits becomes a 16-byte tag,
        /// because the transforms divide the tag size by 8.
        /// </summary>
        public CcmCipher()
        {
            System.Security.Cryptography.KeySizes[] sizes = new System.Security.Cryptography.KeySizes [1];
            sizes[0] = new System.Security.Cryptography.KeySizes(128, 128, 0);
            this.LegalBlockSizesValue = sizes;
            sizes = new System.Security.Cryptography.KeySizes [1];
            sizes[0] = new System.Security.Cryptography.KeySizes(128, 256, 64);
            this.LegalKeySizesValue = sizes;
            sizes = new System.Security.Cryptography.KeySizes [1];
            sizes[0] = new System.Security.Cryptography.KeySizes(8, 128, 8);
            this.LegalTagSizesValue = sizes;
            this.KeySizeValue = 256;
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            this.SetTagSize(128);
        }

        /// <summary>
        /// The tag size is read when the transform is created, so changing it afterwards does not
        /// affect this transform.
        /// </summary>
        public override IAuthenticatedTransform CreateAuthenticatedEncryptor(byte[] key, byte[] nonce, byte[] associatedData)
        {
            IAuthenticatedTransform transform = new CcmCipher.CcmEncryptTransform(key, nonce, associatedData, this.GetTagSize(), this.FeedbackSizeValue);
            return transform;
        }

        /// <summary>
        /// The supplied tag must be exactly tag size / 8 bytes long, or CcmEngine.Transform throws
        /// when the final block is processed.
        /// </summary>
        public override IAuthenticatedTransform CreateAuthenticatedDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
        {
            IAuthenticatedTransform transform = new CcmCipher.CcmDecryptTransform(key, nonce, associatedData, tag, this.GetTagSize(), this.FeedbackSizeValue);
            return transform;
        }

        public override void GenerateKey()
        {
            this.SetKey(CryptoRandom.GetBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // An 11-byte nonce falls within the 7 to 13 bytes that Transform accepts, and leaves
            // 15 − 11 = 4 bytes for the message length field.
            this.SetIV(CryptoRandom.GetBytes(11));
        }

        /// <summary>
        /// Carries the key, nonce, associated data and tag between a transform and CcmEngine. The
        /// default TagLength of 12 is overwritten by both transform constructors.
        /// </summary>
        internal sealed class CcmParameters
        {
            public byte[] Key;
            public byte[] Nonce;
            public byte[] AssociatedData;
            public byte[] Tag;
            public int TagLength;

            public CcmParameters()
            {
                this.Key = null;
                this.Nonce = null;
                this.AssociatedData = null;
                this.Tag = null;
                this.TagLength = 12;
            }
        }

        internal sealed class CcmEncryptTransform : BufferedEncryptTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable
        {
            private ByteBuffer buffer;
            private CcmCipher.CcmParameters parameters;

            /// <summary>
            /// The nonce is passed to the base class as the IV, with 16-byte block sizes, CBC mode
            /// and no padding. The buffering and deferred-output flags make the base class hold all
            /// output back until the final block.
            /// </summary>
            internal CcmEncryptTransform(byte[] key, byte[] nonce, byte[] associatedData, int tagSize, int feedbackSize)
            : base (nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
            {
                this.buffer = new ByteBuffer();
                this.parameters = new CcmCipher.CcmParameters();
                this.BufferInputValue = true;
                this.DeferOutputValue = true;
                this.IsAuthenticatedValue = true;
                this.parameters.Nonce = nonce;
                this.parameters.Key = key;
                this.parameters.AssociatedData = associatedData;
                // Converts the tag size from bits to bytes, so 128 becomes 16.
                this.parameters.TagLength = tagSize / 8;
            }

            protected override void ResetEncryptor()
            {
            }

            /// <summary>
            /// Returns null until TransformFinalBlock has run, unless a tag was set beforehand with
            /// SetTag.
            /// </summary>
            public byte[] GetTag()
            {
                byte[] tag = this.parameters.Tag;
                return tag;
            }

            public void SetTag(byte[] tag)
            {
                this.parameters.Tag = tag;
            }

            /// <summary>
            /// Only appends the input to the buffer. Nothing is encrypted here, because CCM needs
            /// the whole message length and content before it can start.
            /// </summary>
            protected override void TransformBlockCore(byte[] input, int offset, int count, byte[] output, int outputOffset)
            {
                this.buffer.Write(input, offset, count);
            }

            /// <summary>
            /// Appends the last input and allocates a zeroed tag of TagLength so that Transform's
            /// length check passes and the computed tag has a destination. It then encrypts the
            /// buffer in place and returns a copy of its contents. Read the tag with GetTag after
            /// this call.
            /// </summary>
            public override byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                this.buffer.Write(input, offset, count);
                this.parameters.Tag = new byte[this.parameters.TagLength];
                // GetBuffer can be longer than the written data, so GetLength supplies the true
                // count.
                CcmEngine.Transform(this.parameters, this.buffer.GetBuffer(), 0, this.buffer.GetLength(), true);
                byte[] result = this.buffer.ToArray();
                return result;
            }
        }

        internal sealed class CcmDecryptTransform : BufferedDecryptTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable
        {
            private ByteBuffer buffer;
            private CcmCipher.CcmParameters parameters;

            /// <summary>
            /// The expected tag is taken at construction time; SetTag can replace it before the
            /// final block.
            /// </summary>
            internal CcmDecryptTransform(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, int tagSize, int feedbackSize)
            : base (nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
            {
                this.buffer = new ByteBuffer();
                this.parameters = new CcmCipher.CcmParameters();
                this.BufferInputValue = true;
                this.DeferOutputValue = true;
                this.IsAuthenticatedValue = true;
                this.parameters.Nonce = nonce;
                this.parameters.Key = key;
                this.parameters.AssociatedData = associatedData;
                this.parameters.TagLength = tagSize / 8;
                this.parameters.Tag = tag;
            }

            protected override void ResetDecryptor()
            {
            }

            public byte[] GetTag()
            {
                byte[] tag = this.parameters.Tag;
                return tag;
            }

            public void SetTag(byte[] tag)
            {
                this.parameters.Tag = tag;
            }

            /// <summary>
            /// Only buffers the input. Decryption and tag checking wait for TransformFinalBlock.
            /// </summary>
            protected override void TransformBlockCore(byte[] input, int offset, int count, byte[] output, int outputOffset)
            {
                this.buffer.Write(input, offset, count);
            }

            /// <summary>
            /// Decrypts the whole buffer in place and returns a copy. A tag whose length differs
            /// from TagLength, or a MAC mismatch, surfaces here as a CryptographicException.
            /// </summary>
            public override byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                this.buffer.Write(input, offset, count);
                CcmEngine.Transform(this.parameters, this.buffer.GetBuffer(), 0, this.buffer.GetLength(), false);
                byte[] result = this.buffer.ToArray();
                return result;
            }
        }
    }
}

namespace dbo220V
{
    internal sealed class CcmEngine : CcmCipher
    {
        /// <summary>
        /// Assigned as the Mode of the AesEngine that processes the tag and the data.
        /// </summary>
        private const System.Security.Cryptography.CipherMode CounterMode = (System.Security.Cryptography.CipherMode)6;

        public CcmEngine()
        {
        }

        /// <summary>
        /// Validates the parameters, builds the initial counter block, and then either computes the
        /// MAC over the plaintext before encrypting it in place, or decrypts it in place and
        /// computes the MAC afterwards. The first counter block processes the tag and the following
        /// blocks process the data.
        /// </summary>
        internal static void Transform(CcmCipher.CcmParameters parameters, byte[] data, int offset, int count, bool encrypt)
        {
            // Nonces must be 7 to 13 bytes long; a null nonce is rejected before its length is
            // read.
            if (parameters.Nonce == null || parameters.Nonce.Length < 7 || parameters.Nonce.Length > 13)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid nonce.");
            }
            if (parameters.Tag == null || parameters.Tag.Length != parameters.TagLength)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid parameter: tag.");
            }
            // The length field takes the bytes left after the flags byte and the nonce: 15 − 13 =
            // 2 bytes caps data at 65535 bytes. With 4 or more bytes the size check is skipped.
            int lengthSize = 15 - parameters.Nonce.Length;
            if (lengthSize < 4 && count >= (1 << (8 * lengthSize)))
            {
                throw new System.Security.Cryptography.CryptographicException("The data is too large.");
            }
            byte[] counter = new byte [16];
            // The first byte holds L − 1, for example 3 for an 11-byte nonce. The bytes after the
            // nonce stay zero, so the counter starts at zero.
            counter[0] = (byte)(lengthSize - 1 & 7);
            System.Array.Copy(parameters.Nonce, 0, counter, 1, parameters.Nonce.Length);
            AesEngine counterCipher = new AesEngine();
            counterCipher.SetKey(parameters.Key);
            counterCipher.SetIV(counter);
            counterCipher.Mode = CounterMode;
            counterCipher.Padding = System.Security.Cryptography.PaddingMode.None;
            // The MAC and the counter cipher use the same key.
            CbcMac mac = new CbcMac(new AesEngine(), parameters.Key);
            mac.Initialize();
            int position = offset;
            int blockSize = counterCipher.GetBlockSize() / 8;
            if (encrypt)
            {
                System.Security.Cryptography.ICryptoTransform encryptor = counterCipher.CreateEncryptor();
                // The MAC is computed over the plaintext before the loop below overwrites data
                // with ciphertext.
                byte[] tag = CcmEngine.ComputeMac(parameters, mac, data, offset, count);
                try
                {
                    // Encrypts the full 16-byte MAC with the first counter block; only its first
                    // TagLength bytes are then kept as the tag.
                    encryptor.TransformBlock(tag, 0, tag.Length, tag, 0);
                }
                catch (System.Exception ex)
                {
                    throw new System.Security.Cryptography.CryptographicException(ex.ToString());
                }
                System.Array.Copy(tag, 0, parameters.Tag, 0, parameters.TagLength);
                // Processes whole blocks while more than one block remains, leaving the last 1 to
                // 16 bytes for TransformFinalBlock. With 40 bytes, offsets 0 and 16 are done here
                // and 8 bytes remain; with 32 bytes, only offset 0 is done here and 16 remain.
                while (position < offset + count - blockSize)
                {
                    try
                    {
                        encryptor.TransformBlock(data, position, tag.Length, data, position);
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Security.Cryptography.CryptographicException(ex.ToString());
                    }
                    position = position + blockSize;
                }
                byte[] lastBlock;
                int remaining = count + offset - position;
                // The remainder is zero only when count is zero, in which case an empty block is
                // finalized.
                if (remaining > 0)
                {
                    lastBlock = new byte [blockSize];
                    // The tail is copied into a zero-filled 16-byte block, and only the remaining
                    // bytes are copied back, so data never grows.
                    System.Array.Copy(data, position, lastBlock, 0, count + offset - position);
                }
                else
                {
                    lastBlock = new byte [0];
                }
                try
                {
                    lastBlock = encryptor.TransformFinalBlock(lastBlock, 0, lastBlock.Length);
                }
                catch (System.Exception ex)
                {
                    throw new System.Security.Cryptography.CryptographicException(ex.ToString());
                }
                System.Array.Copy(lastBlock, 0, data, position, count + offset - position);
            }
            else
            {
                System.Security.Cryptography.ICryptoTransform decryptor = counterCipher.CreateDecryptor();
                // The tag is copied into a 16-byte block whose unused bytes stay zero. Decrypting
                // it with the first counter block mirrors how the tag was produced.
                byte[] receivedTag = new byte [blockSize];
                try
                {
                    System.Array.Copy(parameters.Tag, 0, receivedTag, 0, parameters.TagLength);
                    decryptor.TransformBlock(receivedTag, 0, receivedTag.Length, receivedTag, 0);
                    // Position moves forward by the byte count that TransformBlock reports; the
                    // bytes it did not process are finalized below through a zero-filled 16-byte
                    // block.
                    position = position + decryptor.TransformBlock(data, offset, count, data, offset);
                    int remaining = count - position + offset;
                    byte[] lastBlock = new byte [blockSize];
                    System.Array.Copy(data, position, lastBlock, 0, remaining);
                    byte[] plainBlock = decryptor.TransformFinalBlock(lastBlock, 0, blockSize);
                    System.Array.Copy(plainBlock, 0, data, position, remaining);
                }
                catch (System.Exception ex)
                {
                    throw new System.Security.Cryptography.CryptographicException(ex.ToString());
                }
                // The MAC is recomputed over the decrypted bytes now in data, which is why it runs
                // after decryption.
                byte[] expectedTag = CcmEngine.ComputeMac(parameters, mac, data, offset, count);
                bool valid = true;
                // Every byte up to TagLength is compared, without stopping at the first mismatch.
                // Only the first TagLength bytes count, because the tag was truncated to that
                // length.
                for (int index = 0; index < parameters.TagLength; index++)
                {
                    if (expectedTag[index] != receivedTag[index])
                    {
                        valid = false;
                    }
                }
                if (!valid)
                {
                    throw new System.Security.Cryptography.CryptographicException("Failed to decrypt. Invalid Mac.");
                }
            }
        }

        /// <summary>
        /// Builds the CCM first block (flags, nonce, message length), feeds associated data with
        /// its length prefix and zero padding to a 16-byte boundary, then feeds the data and
        /// returns the MAC's Hash.
        /// </summary>
        internal static byte[] ComputeMac(CcmCipher.CcmParameters parameters, CbcMac mac, byte[] data, int offset, int count)
        {
            byte[] header = new byte [16];
            bool hasAssociatedData = parameters.AssociatedData != null && parameters.AssociatedData.Length > 0;
            if (hasAssociatedData)
            {
                // Bit 64 of the flags byte marks that associated data is present.
                header[0] |= 64;
            }
            // Encodes (tag length − 2) / 2 in bits 3 to 5, so a 16-byte tag gives 7 << 3 = 56.
            header[0] |= (byte)(((parameters.TagLength - 2) / 2 & 7) << 3);
            // Encodes L − 1 in the low bits. With an 11-byte nonce, a 16-byte tag and associated
            // data, the flags byte is 64 + 56 + 3 = 123.
            header[0] |= (byte)(15 - parameters.Nonce.Length - 1 & 7);
            System.Array.Copy(parameters.Nonce, 0, header, 1, parameters.Nonce.Length);
            int remainingLength = count;
            // Writes count big-endian into the last bytes of the header. For 300 bytes, header[15]
            // = 44 and header[14] = 1.
            for (int index = 1; remainingLength > 0; index++)
            {
                header[header.Length - index] = (byte)(remainingLength & 255);
                remainingLength >>= 8;
            }
            mac.TransformBlock(header, 0, header.Length, null, 0);
            if (hasAssociatedData)
            {
                int written;
                // Lengths below 65280 get a 2-byte prefix. Longer ones get 0xFF 0xFE followed by a
                // 4-byte length.
                if (parameters.AssociatedData.Length < 65280)
                {
                    written = 2;
                    mac.AppendByte((byte)(parameters.AssociatedData.Length >> 8));
                    mac.AppendByte((byte)parameters.AssociatedData.Length);
                }
                else
                {
                    written = 6;
                    mac.AppendByte(255);
                    mac.AppendByte(254);
                    mac.AppendByte((byte)(parameters.AssociatedData.Length >> 24));
                    mac.AppendByte((byte)(parameters.AssociatedData.Length >> 16));
                    mac.AppendByte((byte)(parameters.AssociatedData.Length >> 8));
                    mac.AppendByte((byte)parameters.AssociatedData.Length);
                }
                mac.TransformBlock(parameters.AssociatedData, 0, parameters.AssociatedData.Length, null, 0);
                // Counts the prefix and the data together: 20 bytes of associated data plus a
                // 2-byte prefix is 22, and 22 % 16 = 6, so 10 zero bytes follow.
                written = (written + parameters.AssociatedData.Length) % 16;
                if (written != 0)
                {
                    for (int pad = written; pad != 16; pad++)
                    {
                        mac.AppendByte(0);
                    }
                }
            }
            // The message data is fed last, through TransformFinalBlock, which finishes the MAC
            // before Hash is read.
            mac.TransformFinalBlock(data, offset, count);
            byte[] hash = mac.Hash;
            return hash;
        }
    }
}
