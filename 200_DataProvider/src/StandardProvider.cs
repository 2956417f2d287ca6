/*
 * Provides a generic SQL data access layer on DataAccessBase, whose provider name and identifier
 * case settings come from QuoteIdentifier lookups. Catalog, schema and table names are passed
 * through m before the base metadata lookups run, while the catalog and schema listings return
 * empty arrays. Staging works in two steps. CreateTempTable builds a table named after the
 * requested temp name from the source table's columns, and MergeTempTable later reads that table's
 * columns and merges it into the target through SchemaUtilities. Failures in both steps are
 * rethrown through ResourceMessages.CreateException with the provider name.
 */
using System;
using System.Data.SqlClient;
using DataProvider;

namespace DataProvider
{
    internal class StandardProvider : DataAccessBase
    {
        public StandardProvider(IDatabase database)
            : base(database)
        {
        }

        /// <summary>
        /// awg.x is called with awf only after base.Initialize(flag) has run.
        /// </summary>
        protected internal override void Initialize(bool flag)
        {
            base.Initialize(flag);
            this.awg.x(this.awf);
        }

        /// <summary>
        /// Logs the call and always returns an empty array, so no catalogs are ever listed.
        /// </summary>
        public override ProviderEntry[] GetDatabases()
        {
            this.DQ(); this.H(DataAccessBase.aux, "Invoking getCatalogs()");
            return new ProviderEntry[0];
        }

        public override FieldGroup[] GetSchemas(string catalog)
        {
            this.DQ();
            // The catalog is passed through m before it is logged, yet an empty array is returned
            // whatever its value.
            catalog = this.m(catalog); this.H(DataAccessBase.aux, "Invoking getSchemas({0})", catalog);
            return new FieldGroup[0];
        }

        /// <summary>
        /// Each name part goes through m before the base lookup. CreateTempTable and MergeTempTable
        /// call this override, so their lookups get the same treatment.
        /// </summary>
        public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            catalog = this.m(catalog);
            schema = this.m(schema);
            table = this.m(table);
            return base.GetColumns(catalog, schema, table, column);
        }

        /// <summary>
        /// Same treatment as GetColumns: each name part goes through m before the base call.
        /// </summary>
        public override ParameterDescriptor[] GetKeys(string catalog, string schema, string table)
        {
            catalog = this.m(catalog);
            schema = this.m(schema);
            table = this.m(table);
            return base.GetKeys(catalog, schema, table);
        }

        public override ColumnInfo2[] GetConstraints(string catalog, string schema, string table)
        {
            catalog = this.m(catalog);
            schema = this.m(schema);
            table = this.m(table);
            return base.GetConstraints(catalog, schema, table);
        }

        public override ResultBuffer Synchronize(ResultSet results, QualifiedName table, QueryOptions options)
        {
            // Works on a clone, so the caller's options object keeps its flags. Only when
            // HasStyleFlag(1) and HasWriteFlag(32) both hold is bit 32 cleared and a log line
            // written. For example, WriteFlags 42 becomes 42 & ~32 = 10.
            QueryOptions effectiveOptions = options.Clone();
            if (effectiveOptions.HasStyleFlag(1))
            {
                if (effectiveOptions.HasWriteFlag(32))
                {
                    effectiveOptions.WriteFlags &= (~32);
                    this.x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(this.eP()), "The column data type alteration is disabled.");
                }
            }

            return base.Synchronize(results, table, effectiveOptions);
        }

        public override QualifiedName CreateTempTable(QualifiedName sourceTable, QualifiedName tempName, bool dropExisting, QueryOptions options)
        {
            // Parentheses in the temp name become underscores before m runs, so tmp(1) becomes
            // tmp_1_. Catalog and schema go through m without that replacement.
            string tempTableName = this.m(this.ReplaceParentheses(tempName.GetName()));

            QualifiedName temp = QualifiedName.BeginWithParts(this.m(tempName.GetCatalog()), this.m(tempName.GetSchema()), tempTableName).U();

            // A failed drop is only logged, so the creation below still runs whether the table was
            // absent or could not be dropped.
            if (dropExisting)
            {
                String tempDropper = this.QuoteName(temp);
                String cmdDropper = StringUtil.ro(
                    #region sql code
                    @"DROP TABLE IF EXISTS {0}"
                    #endregion
                    , tempDropper); ParsedStatement cmd = new ParsedStatement(cmdDropper, (ColumnSchemaRow)null, (CommandKind)35);

                try { this.v(new NamedItem(cmd, 1), null, 0); }
                catch (Exception ex)
                {
                    this.H(DataAccessBase.auw, "Unable to drop the temp table[{0}], error: {1}", tempDropper, StringUtil.xB(ex));
                }
            }

            try
            {
                // These checks throw inside the try, so a missing name surfaces wrapped in the
                // same ResourceMessages exception as any other failure.
                if (sourceTable == null || StringUtil.vO(sourceTable.GetName()) || temp == null || StringUtil.vO(temp.GetName()))
                    throw new Exception("Lack of the original table name or temp table name.");

                // The column layout is taken from the source table through this class's
                // GetColumns, and a null or empty result counts as a failure.
                ConnectionSettings5[] columns = this.GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
                if (columns == null || columns.Length < 1)
                    throw new Exception("Lack of the column information.");

                SchemaUtilities.ExecuteBulkInsert(this, temp, columns, null, null, options);
            }
            catch (Exception ex)
            {
                // The message shows an empty string in place of the name when temp is null.
                throw ResourceMessages.CreateException(this.GetProviderName(),
                    #region message
                    "Failed to create the temp table '{0}'. Error message: [{1}]."
                    #endregion
                    , temp == null ? "" : temp.GetQualifiedName(), StringUtil.xB(ex));
            }

            // The caller should pass this returned name to MergeTempTable, since it can differ
            // from tempName after the parenthesis replacement and m.
            return temp;
        }

        public override void MergeTempTable(QualifiedName tempTable, QualifiedName targetTable, QueryOptions options)
        {
            // Missing names are rejected before any lookup, with UNKNOWN shown for both tables.
            if (tempTable == null || StringUtil.vO(tempTable.GetName()) || targetTable == null || StringUtil.vO(targetTable.GetName()))
                throw ResourceMessages.CreateException(this.GetProviderName(), 
                    #region message
                    "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}]."
                    #endregion
                    , "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required.");

            ConnectionSettings5[] temp = null;
            Exception tempEx = null;

            String tableName = this.m(targetTable.GetName());
            // Only the target name parts go through m here; tempTable is used as given.
            QualifiedName sourceTable = QualifiedName.BeginWithParts(this.m(targetTable.GetCatalog()), this.m(targetTable.GetSchema()), tableName).U();

            try
            {
                temp = this.GetColumns(tempTable.GetCatalog(), tempTable.GetSchema(), tempTable.GetName(), null);
            }
            catch (Exception ex)
            {
                tempEx = ex;
            }
            finally
            {
                // The check sits in finally, so it covers both a thrown lookup and an empty
                // result. The caught exception's text is used when there is one, otherwise the
                // fixed cause.
                if (temp == null || temp.Length == 0)
                {
                    String cause = "Failed to retrieve the source table schema";

                    throw ResourceMessages.CreateException(this.GetProviderName(),
                        #region message
                        "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}]."
                        #endregion 
                        , tempTable.GetQualifiedName(), this.QuoteName(sourceTable), tempEx == null ? cause : StringUtil.xB(tempEx));
                }
            }

            // Any failure from BuildMergeStatement is rewrapped with both table names, the target
            // shown through QuoteName.
            try { SchemaUtilities.BuildMergeStatement(this, tempTable, temp, sourceTable, options); }
            catch (Exception ex)
            {
                throw ResourceMessages.CreateException(this.GetProviderName(),
                    #region message
                    "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}]."
                    #endregion
                    , tempTable.GetQualifiedName(), this.QuoteName(sourceTable), StringUtil.xB(ex));
            }
        }

        public override string GetProviderName()
        {
            // Falls back to SQLStandardDriver when StringUtil.vO holds for the looked-up value.
            string providerName = this.QuoteIdentifier("providername"); return !StringUtil.vO(providerName) ? providerName : "SQLStandardDriver";
        }

        protected internal override ConnectionFactory CreateIdentifier(string providerName, string option, ConnectionProperties<string, string> properties)
        {
            // Unlike SingleStoreProvider, the given provider name is passed unchanged to
            // ConnectionFactory.j.
            return ConnectionFactory.j(providerName);
        }

        protected internal override SchemaMappingRewriter CreateRowLoader()
        {
            // Returns null, so this provider supplies no row loader.
            return null;
        }

        /// <summary>
        /// Gets the default catalog.
        /// </summary>
        protected internal override string GetDefaultSetting(ConnectionProperties<string, string> properties)
        {
            // Returns null whatever properties are given.
            return null;
        }

        public override NameCaseOptions GetNameOptions()
        {
            // Starts from T() of the base options and sets U and C from the two identifier-case
            // lookups, each passed to StringUtil.tX with false as the second argument.
            NameCaseOptions options = base.GetNameOptions().T();
            string lower = this.QuoteIdentifier("storeslowercaseidentifiers");
            string upper = this.QuoteIdentifier("storesuppercaseidentifiers");
            options.U(StringUtil.tX(lower, false));
            options.C(StringUtil.tX(upper, false));
            return options;
        }

        protected internal override bool IsDateTimeType(string typeName)
        {
            return true;
        }

        private string ReplaceParentheses(string name)
        {
            // The input is returned unchanged when StringUtil.vO holds. Otherwise it is copied one
            // character at a time, with each '(' or ')' written as '_'.
            if (StringUtil.vO(name))
                return name;

            SqlBuilder builder = new SqlBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '(' || c == ')')
                    builder.NM('_');
                else
                    builder.NM(c);
            }

            return builder.ToString();
        }

        public override string GetDataAccessName()
        {
            return "SQLStandardDataAccess";
        }
    }
}
