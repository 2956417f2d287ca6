/*
 * Listing layer in the metadata chain. GetTables asks the next layer for both tables and views,
 * then keeps only the kinds requested. It drops repeated names and stamps each result TABLE or
 * VIEW according to its other:isview value.
 */
using System.Data.Common;
using BigQueryConnector;

namespace BigQueryConnector {
#pragma warning disable 1591

internal class BigQuerySchemaReader : sH {
    private bool supportNativeDataType = false;

    public BigQuerySchemaReader(BigQueryConnection connectionProps, Database next) :base(connectionProps, next) {
        supportNativeDataType = StringUtils.Bj(connectionProps.Sn("SupportNativeDataType"), false);
    }

    /// <summary>
    /// A null types array means no filter, so this method and IncludesTables both return true. A
    /// non-null array, even an empty one, must contain a matching entry.
    /// </summary>
    private bool IncludesViews(string[] types) {
        if (types != null) {
            foreach (string type in types) {
                if (StringUtils.BY(type, "VIEW")) {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

    private bool IncludesTables(string[] types) {
        if (types != null) {
            foreach (string type in types) {
                if (StringUtils.BY(type, "TABLE")) {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the same object when the type already matches, and builds a copy with the new type
    /// otherwise.
    /// </summary>
    private TableIdentity WithTableType(TableIdentity tableInfo, string tableType) {
        if (StringUtils.BY(tableInfo.O(), tableType)) {
            return tableInfo;
        }
        return TableIdentity.B(tableInfo, tableInfo.X(), tableInfo.y(), tableInfo.p(), tableType, tableInfo.L(), tableInfo.U(), tableInfo.v());
    }

    /// <summary>
    /// Entries are unique by X(), y() and p() joined with '|'. The first entry wins, and later
    /// duplicates are ignored.
    /// </summary>
    private void AddTable(TableIdentity info, ConditionBatch<TableIdentity> infos, NameMap<string, string> nameDups, bool includeViews, bool includeTables) {
        bool isView = StringUtils.Bv(info.iK("other:isview"), false);
        if (isView && !includeViews) return;
        if (!isView && !includeTables) return;

        string name = info.X() + '|' + info.y() + '|' + info.p();
        if (nameDups.ContainsKey(name)) return;
        nameDups.X(name, name);
        infos.Add(WithTableType(info, isView ? "VIEW" : "TABLE"));
    }

    /// <summary>
    /// Requesting neither kind returns the shared empty array without calling the next layer;
    /// otherwise both kinds are always fetched and filtered here.
    /// </summary>
    public override TableIdentity[] GetTables(string catalog, string schema, string table, string[] types) {
        bool includeTables = this.IncludesTables(types);
        bool includeViews = this.IncludesViews(types);
        if (!includeTables && !includeViews)
            return emptyTableInfoCollection;

        NameMap<string, string> nameDups = new NameMap<string, string>();
        ConditionBatch<TableIdentity> infos = new ConditionBatch<TableIdentity>();
        TableIdentity[] lst = base.GetTables(catalog, schema, table, tableCatalogTypes);
        foreach (TableIdentity info in lst)
            this.AddTable(info, infos, nameDups, includeViews, includeTables);
        return infos.k();
    }

    private static TableIdentity[] emptyTableInfoCollection = new TableIdentity[0];
    private static string[] tableCatalogTypes = new string[] { "TABLE", "VIEW" };
}
}
