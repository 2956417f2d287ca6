/*
 * Serves the sys_tableTypes table, whose two columns, Name and Type, list table-type names for the
 * connection. ReadRows takes the names from the CatalogNameCache that tn() returns when it is not
 * null. Otherwise it uses fixed single-entry lists. Table rows are always written before view
 * rows, and the restrictions and context are not consulted.
 */
namespace Compression
{
    internal sealed class TableTypesSchema : SchemaTableBase
    {
        public static readonly int NameIndex = 0;
        public static readonly int TypeIndex = 1;

        public TableTypesSchema() : base("sys_tableTypes")
        {
        }

        public override void InitializeColumns()
        {
            this.Columns = new ColumnInfo[2];
            // The columns are built directly as ColumnDefinition objects rather than through the
            // helper creators. Each string argument goes through StringUtil.Pv only when
            // FeatureFlags.x is true.
            this.Columns[NameIndex] = new ColumnDefinition(NameIndex, FeatureFlags.x ? StringUtil.Pv("EvdeFen") : "EvdeFen", FeatureFlags.x ? StringUtil.Pv("AzureAD") : "AzureAD", FeatureFlags.x ? StringUtil.Pv(SystemName) : SystemName, FeatureFlags.x ? StringUtil.Pv(SystemName) : SystemName, FeatureFlags.x ? StringUtil.Pv("Name") : "Name", FeatureFlags.x ? StringUtil.Pv("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            this.Columns[TypeIndex] = new ColumnDefinition(TypeIndex, FeatureFlags.x ? StringUtil.Pv("EvdeFen") : "EvdeFen", FeatureFlags.x ? StringUtil.Pv("AzureAD") : "AzureAD", FeatureFlags.x ? StringUtil.Pv(SystemName) : SystemName, FeatureFlags.x ? StringUtil.Pv(SystemName) : SystemName, FeatureFlags.x ? StringUtil.Pv("Type") : "Type", FeatureFlags.x ? StringUtil.Pv("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            base.InitializeColumns();
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            CatalogNameCache cache = connection.tn();
            string[] tableNames;
            string[] viewNames;
            // For example, with no cache the result is exactly two rows: (TABLE, TABLE) then
            // (VIEW, VIEW).
            if (cache != null)
            {
                tableNames = cache.bR();
                viewNames = cache.bU();
            }
            else
            {
                string[] tables = new string[1];
                tables[0] = "TABLE";
                tableNames = tables;
                string[] views = new string[1];
                views[0] = "VIEW";
                viewNames = views;
            }
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnInfo[] columns = AppendReferenceColumns(this.Columns, null);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < tableNames.Length; index++)
            {
                BatchPartList values = new BatchPartList(columns.Length);
                // Add appends in order, so Name must be added before Type to match NameIndex 0 and
                // TypeIndex 1. Unlike the other schemas, this one does not use i and v.
                values.Add(tableNames[index]);
                // Every name from bR() gets the type TABLE and every name from bU() the type VIEW,
                // whatever the name itself is.
                values.Add("TABLE");
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            for (int index = 0; index < viewNames.Length; index++)
            {
                BatchPartList values = new BatchPartList(columns.Length);
                values.Add(viewNames[index]);
                values.Add("VIEW");
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }
    }
}
