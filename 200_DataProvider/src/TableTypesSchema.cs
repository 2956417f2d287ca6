/*
 * Lists the table and view categories for sys_tableTypes, one row per type name, with Type set to
 * "TABLE" or "VIEW". The type names come from the connection's service locator when there is one,
 * and otherwise fall back to the single names "TABLE" and "VIEW". Restrictions are not consulted,
 * so every call returns the full list.
 */
using System;

namespace DataProvider
{
    /// <summary>sys_tableTypes</summary>
    /// <remarks>Categories of tables and views you can query.</remarks>
    internal sealed class TableTypesSchema : SystemTableBase
    {
        public static readonly int NameColumn = 0;
        public static readonly int TypeColumn = 1;

        public TableTypesSchema()
            : base("sys_tableTypes")
        {
        }

        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[2];
            // Unlike the other system tables, both columns are built directly as ExtendedSettings.
            // Each text argument is passed through StringUtil.vM when Options.t is set and used
            // unchanged otherwise.
            Columns[NameColumn] = new ExtendedSettings(NameColumn, Options.t ? StringUtil.vM("EvdeFen") : "EvdeFen", Options.t ? StringUtil.vM("AmazonS3") : "AmazonS3", Options.t ? StringUtil.vM(TableName) : TableName, Options.t ? StringUtil.vM(TableName) : TableName, Options.t ? StringUtil.vM("Name") : "Name", Options.t ? StringUtil.vM("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            Columns[TypeColumn] = new ExtendedSettings(TypeColumn, Options.t ? StringUtil.vM("EvdeFen") : "EvdeFen", Options.t ? StringUtil.vM("AmazonS3") : "AmazonS3", Options.t ? StringUtil.vM(TableName) : TableName, Options.t ? StringUtil.vM(TableName) : TableName, Options.t ? StringUtil.vM("Type") : "Type", Options.t ? StringUtil.vM("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            base.InitializeColumns();
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList restrictions)
        {
            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).QN();
            IStringSource source = connection.GetServiceLocator();

            string[] tableTypes;
            string[] viewTypes;
            // A null locator gives exactly two rows: ("TABLE", "TABLE") and ("VIEW", "VIEW").
            if (source != null)
            {
                tableTypes = source.GetTableTypes();
                viewTypes = source.GetViewTypes();
            }
            else
            {
                tableTypes = (new string[] { "TABLE" });
                viewTypes = (new string[] { "VIEW" });
            }

            RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();
            var columns = MergeColumns(Columns, null);
            CookieJar columnMap = BuildColumnMap(columns);
            for (int i = 0; i < tableTypes.Length; i++)
            {
                TypeMappingList row = new TypeMappingList(columns.Length);
                // Cells are appended with Add rather than placed by index, so the order Name then
                // Type must match NameColumn 0 and TypeColumn 1.
                row.Add(tableTypes[i]);
                row.Add("TABLE");
                AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                list.Add(desRow);
            }

            // View rows always come after all the table rows.
            for (int i = 0; i < viewTypes.Length; i++)
            {
                TypeMappingList row = new TypeMappingList(columns.Length);
                row.Add(viewTypes[i]);
                row.Add("VIEW");
                AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                list.Add(desRow);
            }

            return list;
        }
    }
}
