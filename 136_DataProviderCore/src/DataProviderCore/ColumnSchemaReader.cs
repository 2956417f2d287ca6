/*
 * Emits one metadata row per column of the requested table. Execute calls the base Initialize
 * first. It then gets the table-to-columns map from GetTableMetadata and picks the entry whose key
 * matches the TableName setting, after rewriting a range reference to sheet!range form. Each
 * qualifying column's properties are written into the shared settings object and published with
 * PutAll, so rows come out in the order the column list holds them.
 */
using System.Windows.Forms;
namespace DataProviderCore {
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using System.Linq.Expressions;
    
    internal  class ColumnSchemaReader : TableMetadataBase, IBatchVisitor {
        /// <summary>
        /// Stays empty when no table key matches, and Execute then emits no rows.
        /// </summary>
        internal ValueList columns = new ValueList();
        
        public void Execute(ConnectionSettings attribs) {
            Initialize(attribs);
            
            // Defaults to true when absent. It decides both which columns qualify and whether the
            // type is passed through as is or mapped with MapEdmType.
            bool useRestApi = StringUtil.ToBool(connectionProps.Get("UseRESTAPI"), true);
            
            // this gets the map if needed
            ContextVariableMap<string,ValueList> tables = this.GetTableMetadata(attribs);
            
            if (tables != null && tables.Size() > 0) {
                JsonIterator e = tables.Iterator();
                while (e.MoveNext()) {
                    string t = e.CurrentKey().ToString();
                    // A range reference is rewritten to sheet!range so it compares against map
                    // keys, which ParseRestTables builds from the same rewritten form.
                    string LookingForTable = attribs.Get("TableName");
                    if (TableNameHelper.IsRangeReference(LookingForTable)) {
                        string[] parts = TableNameHelper.SplitSheetName(LookingForTable);
                        LookingForTable = parts[0] + "!" + parts[1];
                    }
                    // The first matching key wins and break ends the search.
                    if (StringUtil.NamesEqual(t, LookingForTable)) {
                        columns = tables.Get(t);
                        break;
                    }
                }
            }
            
            for (int i = 0; i < columns.Size(); i++) {
                XmlNodeBuilder q = (XmlNodeBuilder)columns.ElementAt(i);
                string columnType = q.Get("ColumnType");
                // In REST mode every column is emitted with its raw type. Otherwise columns
                // without a ColumnType are skipped, so MapEdmType never gets null.
                if (useRestApi || columnType != null) {
                    string dstype = null;
                    if (useRestApi) {
                        dstype = columnType;
                    } else {
                        // MapEdmType returns null for type names outside the Edm namespace, so
                        // DataTypeName can be null in this branch.
                        dstype = this.MapEdmType(columnType);
                    }
                    // Every key is written again on each pass before PutAll publishes the row,
                    // because the same settings object carries each column in turn.
                    settings.PutRaw("BaseCatalogName", connection.GetCatalogName());
                    settings.PutRaw("BaseSchemaName", connection.GetSchemaName());
                    settings.PutRaw("TableName", q.Get("TableName"));
                    settings.PutRaw("EntityName", q.Get("EntityName"));
                    settings.PutRaw("SchemaNamespace", q.Get("SchemaNamespace"));
                    settings.PutRaw("ColumnName", q.Get("ColumnName"));
                    settings.PutRaw("DataSourceDataType", columnType);
                    settings.PutRaw("IsKey", q.Get("ColumnIsKey"));
                    settings.PutRaw("Required", q.Get("ColumnRequied"));
                    settings.PutRaw("DataTypeName", dstype);
                    settings.PutRaw("IsReadOnly", q.Get("ColumnIsKey"));
                    settings.PutRaw("other:internaldatatype", q.Get("other:internaldatatype"));
                    settings.PutAll();
                }
            }
        }
        
        public  string GetTitle() {
            string MyResponse = "";
            return MyResponse;
        }
    }
}
