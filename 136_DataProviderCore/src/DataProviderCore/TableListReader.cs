/*
 * Lists the workbook's tables as VIEW rows when DbTypeConverter.ShouldListTables allows it. In
 * REST mode the names come from GetDefinedTables, which also gives each name's range. Otherwise
 * they are the keys of the OData table map from GetTableMetadata. The names are sorted, then each
 * is written into the shared settings and published with PutAll.
 */
using System.Windows.Forms;
namespace DataProviderCore {
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Data;
    
    internal  class TableListReader : TableMetadataBase, IBatchVisitor {
        
        public void Execute(ConnectionSettings attribs) {
            Initialize(attribs);
            
            if (DbTypeConverter.ShouldListTables(attribs)) {
                StringList names = new StringList();
                // Defaults to true. After Initialize, BuildConnection has always written a value.
                bool useRESTAPI = StringUtil.ToBool(connectionProps.Get("useRESTAPI"), true);
                // Stays null outside REST mode, or when GetDefinedTables returns null, and then no
                // TableRange is written for any row.
                NameMap amap = null;
                
                if (useRESTAPI) {
                    amap = this.GetDefinedTables();
                    if (amap != null) {
                        JsonIterator e = amap.Iterator();
                        while(e.MoveNext()) {
                            string tn = e.CurrentKey().ToString();
                            names.Add(tn);
                        }
                    }
                }else { // use the odata schema
                    ContextVariableMap<string,ValueList> tables = GetTableMetadata(attribs);
                    JsonIterator e = tables.Iterator();
                    while(e.MoveNext()) {
                        names.Add(e.CurrentKey().ToString());
                    }
                }
                
                if (names.Count > 1) {
                    names.Sort();
                }
                
                for (int i = 0; i < names.Size(); i++) {
                    string tn = (string)names.ElementAt(i);
                    settings.PutRaw("TableName", tn);
                    if (amap != null) {
                        // A name from GetDefinedTables maps to its defined range or, for a
                        // reported table, to itself.
                        settings.PutRaw("TableRange", (string)amap.GetValue(tn));
                    }
                    settings.PutRaw("TableType", "VIEW");
                    settings.PutAll();
                }
                settings.PutRaw("BaseCatalogName", connection.GetCatalogName());
                settings.PutRaw("BaseSchemaName", connection.GetSchemaName());
            }
        }
        
        public string GetTitle() {
            string MyResponse = "";
            return MyResponse;
        }
    }
}
