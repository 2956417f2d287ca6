/*
 * Builds the sys_information table, a single row of ten columns that reports driver-level facts
 * such as product, version, datasource, node id, help URL, license, location, environment and the
 * two DataSync attributes. Each value is read from DriverMetadata by an attribute name that
 * matches the column name. Nothing about the connection, the query node or the parameters affects
 * the result.
 */
using System;

namespace QueryRewriting
{
	internal sealed class InformationTable : SchemaRowsetBase
	{
		/// <summary>
		/// Column positions. Initialize and BuildRows both index by them, so each must stay below
		/// the array size of ten.
		/// </summary>
		public static readonly int ProductColumn = 0;
		public static readonly int VersionColumn = 1;
		public static readonly int DatasourceColumn = 2;
		public static readonly int NodeIdColumn = 3;
		public static readonly int HelpUrlColumn = 4;
		public static readonly int LicenseColumn = 5;
		public static readonly int LocationColumn = 6;
		public static readonly int EnvironmentColumn = 7;
		public static readonly int DataSyncVersionColumn = 8;
		public static readonly int DataSyncCategoryColumn = 9;
		public InformationTable() : base("sys_information")
		{
		}
		public override void Initialize()
		{
			// Lengths differ by column: Location allows 4096, Version, NodeId and HelpURL allow
			// 2000, and the rest allow 255.
			base.Columns = new ColumnInfo2[10];
			base.Columns[InformationTable.ProductColumn] = CreateColumn(InformationTable.ProductColumn, "Product", 255);
			base.Columns[InformationTable.VersionColumn] = CreateColumn(InformationTable.VersionColumn, "Version", 2000);
			base.Columns[InformationTable.DatasourceColumn] = CreateColumn(InformationTable.DatasourceColumn, "Datasource", 255);
			base.Columns[InformationTable.NodeIdColumn] = CreateColumn(InformationTable.NodeIdColumn, "NodeId", 2000);
			base.Columns[InformationTable.HelpUrlColumn] = CreateColumn(InformationTable.HelpUrlColumn, "HelpURL", 2000);
			base.Columns[InformationTable.LicenseColumn] = CreateColumn(InformationTable.LicenseColumn, "License", 255);
			base.Columns[InformationTable.LocationColumn] = CreateColumn(InformationTable.LocationColumn, "Location", 4096);
			base.Columns[InformationTable.EnvironmentColumn] = CreateColumn(InformationTable.EnvironmentColumn, "Environment", 255);
			base.Columns[InformationTable.DataSyncVersionColumn] = CreateColumn(InformationTable.DataSyncVersionColumn, "DataSyncVersion", 255);
			base.Columns[InformationTable.DataSyncCategoryColumn] = CreateColumn(InformationTable.DataSyncCategoryColumn, "DataSyncCategory", 255);
			base.Initialize();
		}
		/// <summary>
		/// Always returns a list with exactly one row, whatever the WHERE clause or parameters. Any
		/// filtering is left to the caller.
		/// </summary>
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			ColumnInfo2[] columns = this.MergeColumns(this.Columns, null);
			ColumnIndex columnIndex = this.BuildColumnIndex(columns);
			// SetLength sizes the value array to all ten columns before the indexed SetValue calls
			// below fill it.
			RowValues values = new RowValues(columns.Length);
			values.SetLength(columns.Length);
			// Each attribute is looked up by the same text as its column name, e.g. "HelpURL"
			// feeds the HelpURL column.
			values.SetValue(InformationTable.ProductColumn, DriverMetadata.GetAttributeValue("Product"));
			values.SetValue(InformationTable.VersionColumn, DriverMetadata.GetAttributeValue("Version"));
			values.SetValue(InformationTable.DatasourceColumn, DriverMetadata.GetAttributeValue("Datasource"));
			values.SetValue(InformationTable.NodeIdColumn, DriverMetadata.GetAttributeValue("NodeId"));
			values.SetValue(InformationTable.HelpUrlColumn, DriverMetadata.GetAttributeValue("HelpURL"));
			values.SetValue(InformationTable.LicenseColumn, DriverMetadata.GetAttributeValue("License"));
			values.SetValue(InformationTable.LocationColumn, DriverMetadata.GetAttributeValue("Location"));
			values.SetValue(InformationTable.EnvironmentColumn, DriverMetadata.GetAttributeValue("Environment"));
			values.SetValue(InformationTable.DataSyncVersionColumn, DriverMetadata.GetAttributeValue("DataSyncVersion"));
			values.SetValue(InformationTable.DataSyncCategoryColumn, DriverMetadata.GetAttributeValue("DataSyncCategory"));
			ResultRow row = new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
			rows.Add(row);
			return rows;
		}
	}
}
