namespace App.Buffers {
    /// <summary>
    /// Metadata provider that serves shared column, row and parameter descriptions.
    /// </summary>
    internal class CachedMetadataProvider : MetadataProviderBase {
        public static SchemaInfo[] ColumnCache;

        public static IQueryResult[] ProcedureCache;

        public static IBindingColumn[] RowCache;

        /// <inherits/>
        public CachedMetadataProvider(IRequestBase context, @in layer) : 
                base(context, layer) {
        }

        /// <inherits/>
        public override IQueryResult[] GetParameters(string catalog, string schema, string procedure, string[] names) {
            IQueryResult[] result = ProcedureCache;
            return result;
        }

        /// <inherits/>
        public override SchemaInfo[] GetColumns(string table) {
            SchemaInfo[] result = ColumnCache;
            return result;
        }

        /// <inherits/>
        public override IBindingColumn[] GetRows(string catalog, string schema, string table, string name) {
            IBindingColumn[] result = RowCache;
            return result;
        }

        /// Whether the built connection layer is wrapped by this provider
        public static bool IsEnabled = false;
    }
}
