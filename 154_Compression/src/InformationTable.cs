/*
 * Produces the single-row sys_information table, whose ten text columns are filled from
 * configuration values looked up by name through ConfigLookup.J. ReadRows ignores the handle, the
 * restrictions and the context, so every call returns the same one row whatever filter the caller
 * supplied. The row is sized from the Columns array that InitializeColumns fills, and the static
 * ordinals place each value in its column.
 */
using System;

namespace Compression
{
        // 
        //  Metadata about the data source.
        // 
        internal sealed class InformationTable : SchemaTableBase
        {
            // Product column ordinal
            public static readonly int ProductColumn = 0;

            // Version column ordinal
            public static readonly int VersionColumn = 1;

            // Datasource column ordinal
            public static readonly int DatasourceColumn = 2;

            // NodeId column ordinal
            public static readonly int NodeIdColumn = 3;

            // HelpURL column ordinal
            public static readonly int HelpUrlColumn = 4;

            // License column ordinal
            public static readonly int LicenseColumn = 5;

            // Location column ordinal
            public static readonly int LocationColumn = 6;

            // Environment column ordinal
            public static readonly int EnvironmentColumn = 7;

            // DataSyncVersion column ordinal
            public static readonly int DataSyncVersionColumn = 8;

            // DataSyncCategory column ordinal
            public static readonly int DataSyncCategoryColumn = 9;

            /// <summary>
            /// Registers the table under the name "sys_information".
            /// </summary>
            public InformationTable()
                : base("sys_information")
            {
            }

            #region Definition
            /// <summary>
            /// Widths differ by column: Version, NodeId and HelpURL allow 2000 characters, Location
            /// allows 4096, and the rest allow 255.
            /// </summary>
            public override void InitializeColumns()
            {
                base.Columns = new ColumnInfo[10];
                base.Columns[ProductColumn] = CreateVarcharColumn(ProductColumn, "Product", 255);
                base.Columns[VersionColumn] = CreateVarcharColumn(VersionColumn, "Version", 2000);
                base.Columns[DatasourceColumn] = CreateVarcharColumn(DatasourceColumn, "Datasource", 255);
                base.Columns[NodeIdColumn] = CreateVarcharColumn(NodeIdColumn, "NodeId", 2000);
                base.Columns[HelpUrlColumn] = CreateVarcharColumn(HelpUrlColumn, "HelpURL", 2000);
                base.Columns[LicenseColumn] = CreateVarcharColumn(LicenseColumn, "License", 255);
                base.Columns[LocationColumn] = CreateVarcharColumn(LocationColumn, "Location", 4096);
                base.Columns[EnvironmentColumn] = CreateVarcharColumn(EnvironmentColumn, "Environment", 255);
                base.Columns[DataSyncVersionColumn] = CreateVarcharColumn(DataSyncVersionColumn, "DataSyncVersion", 255);
                base.Columns[DataSyncCategoryColumn] = CreateVarcharColumn(DataSyncCategoryColumn, "DataSyncCategory", 255);
                base.InitializeColumns();
            }
            #endregion

            #region Helper Methods
            /// <summary>
            /// Always returns a list holding exactly one row.
            /// </summary>
            public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
            {
                RowList<BatchResponse> rows = new RowList<BatchResponse>();
                ColumnInfo[] columns = AppendReferenceColumns(base.Columns, null);
                ColumnSchema schema = BuildColumnIndex(columns);
                BatchPartList values = new BatchPartList(columns.Length);
                // The value list is sized to columns.Length, which can exceed ten if
                // AppendReferenceColumns adds columns. Those extra slots are left unset.
                values.i(columns.Length);
            // Each configuration key is the same text as the column's display name, so adding a
            // column here means adding its ordinal, its definition and its lookup together.
            values.v(ProductColumn, ConfigLookup.J("Product"));
            values.v(VersionColumn, ConfigLookup.J("Version"));
            values.v(DatasourceColumn, ConfigLookup.J("Datasource"));
            values.v(NodeIdColumn, ConfigLookup.J("NodeId"));
            values.v(HelpUrlColumn, ConfigLookup.J("HelpURL"));
            values.v(LicenseColumn, ConfigLookup.J("License"));
            values.v(LocationColumn, ConfigLookup.J("Location"));
            values.v(EnvironmentColumn, ConfigLookup.J("Environment"));
            values.v(DataSyncVersionColumn, ConfigLookup.J("DataSyncVersion"));
            values.v(DataSyncCategoryColumn, ConfigLookup.J("DataSyncCategory"));
                rows.Add(new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true));

                RowList<BatchResponse> result = rows;
                return result;
            }
            #endregion
        }
}
