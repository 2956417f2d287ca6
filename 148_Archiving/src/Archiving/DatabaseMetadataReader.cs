/*
 * Wraps each metadata query of the base builder in a traced interval. Every override opens a
 * MetadataStatement from ServiceRegistry.m.G under its own operation name, calls A on it, and
 * passes selected arguments to ix under db.metadata.* keys before returning the base result. The
 * using block disposes the statement after the base call returns or throws, so the interval spans
 * the whole query. Operation names are built once, at type initialization, from ProductInfo.x plus
 * a fixed suffix.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace Archiving {
    internal class DatabaseMetadataReader : BaseQueryBuilder {
        /// <summary>
        /// Catalog listing takes no arguments, so nothing is passed to ix.
        /// </summary>
        public override NamedValueSet[] GetCatalogs() {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.CatalogsOperation)) {
                // In every override here, A runs before any argument is passed to ix.
                traceInterval.A();
                return base.GetCatalogs();
            }
        }

        public override RoutineInfo[] GetSchemas(string catalog) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.SchemasOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                return base.GetSchemas(catalog);
            }
        }

        /// <summary>
        /// Only the three name arguments go to ix; the types filter reaches the base call but not
        /// the statement.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.TablesOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                traceInterval.ix("db.metadata.table", table);
                return base.GetTables(catalog, schema, table, types);
            }
        }

        /// <summary>
        /// Only catalog, schema and table go to ix; the column filter is passed to the base call
        /// but not to the statement.
        /// </summary>
        public override ColumnDefinition[] GetColumns(string catalog, string schema, string table, string column) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.ColumnsOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                traceInterval.ix("db.metadata.table", table);
                return base.GetColumns(catalog, schema, table, column);
            }
        }

        /// <summary>
        /// The procedure name is not passed to ix here, whereas GetProcedureParameters adds it
        /// under db.metadata.procedure.
        /// </summary>
        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.ProceduresOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                return base.GetProcedures(catalog, schema, procedure);
            }
        }

        public override ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.ProcedureParamsOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                traceInterval.ix("db.metadata.procedure", procedure);
                return base.GetProcedureParameters(catalog, schema, procedure);
            }
        }

        /// <summary>
        /// The third argument goes to ix under db.metadata.table, the same key that GetTables and
        /// GetColumns use.
        /// </summary>
        public override KeyInfo[] GetPrimaryKeys(string catalog, string schema, string procedure) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.PrimaryKeysOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                traceInterval.ix("db.metadata.table", procedure);
                return base.GetPrimaryKeys(catalog, schema, procedure);
            }
        }

        /// <summary>
        /// Keys are recorded for the primary-key side only (pkCatalog, pkSchema, pkTable); fkIndex
        /// goes only to the base call.
        /// </summary>
        public override ColumnMetadata2[] GetForeignKeys(string pkCatalog, string pkSchema, string pkTable, int fkIndex) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.ForeignKeysOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", pkCatalog);
                traceInterval.ix("db.metadata.schema", pkSchema);
                traceInterval.ix("db.metadata.table", pkTable);
                return base.GetForeignKeys(pkCatalog, pkSchema, pkTable, fkIndex);
            }
        }

        /// <summary>
        /// Functions reuse the catalog and schema keys and add db.metadata.function;
        /// GetFunctionParameters records the same three keys.
        /// </summary>
        public override ProcedureInfo[] GetFunctions(string catalog, string schema, string function) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.FunctionsOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                traceInterval.ix("db.metadata.function", function);
                return base.GetFunctions(catalog, schema, function);
            }
        }

        public override ParameterInfo2[] GetFunctionParameters(string catalog, string schema, string function) {
            using (MetadataStatement traceInterval = ServiceRegistry.m.G(DatabaseMetadataReader.FunctionParamsOperation)) {
                traceInterval.A();
                traceInterval.ix("db.metadata.catalog", catalog);
                traceInterval.ix("db.metadata.schema", schema);
                traceInterval.ix("db.metadata.function", function);
                return base.GetFunctionParameters(catalog, schema, function);
            }
        }

        /// <summary>
        /// Example: if ProductInfo.x were "abc", this would be "abc.metadata.catalogs". Each
        /// operation name below differs from this one only in its suffix.
        /// </summary>
        private static readonly string CatalogsOperation = ProductInfo.x + ".metadata.catalogs";

        private static readonly string SchemasOperation = ProductInfo.x + ".metadata.schemas";

        private static readonly string TablesOperation = ProductInfo.x + ".metadata.tables";

        private static readonly string ColumnsOperation = ProductInfo.x + ".metadata.columns";

        private static readonly string ProceduresOperation = ProductInfo.x + ".metadata.procedures";

        private static readonly string ProcedureParamsOperation = ProductInfo.x + ".metadata.procedureparams";

        private static readonly string PrimaryKeysOperation = ProductInfo.x + ".metadata.primarykeys";

        private static readonly string ForeignKeysOperation = ProductInfo.x + ".metadata.foreignkeys";

        private static readonly string FunctionsOperation = ProductInfo.x + ".metadata.functions";

        private static readonly string FunctionParamsOperation = ProductInfo.x + ".metadata.functionparams";
    }
}
