/*
 * Serves the sys_information system table: ten fixed text columns filled from ProviderConfig
 * defaults. InitializeColumns allocates exactly ten slots, since ColumnOffset is 10 and no
 * ColumnSpecs are added, and then calls the base class. BuildRows always returns a single row and
 * ignores its provider, source and values arguments.
 */
using System;

namespace QueryEngine {
	internal sealed class SysInformationTable : SystemTableBase {
		/// <summary>
		/// Each index is both the slot in Columns and the cell position in BuildRows, so the ten
		/// values must stay 0 to 9 and distinct.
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

		public SysInformationTable() : base("sys_information") {
		}

		public override void InitializeColumns() {
			// The offset must match the number of index constants; adding a column at index 10
			// would require raising it to 11.
			ColumnOffset = 10;
			ColumnSpecs = new ColumnDefinition[0];
			Columns = new ColumnMetadata[ColumnOffset + ColumnSpecs.Length];
			Columns [ProductColumn] = CreateSizedColumn(ProductColumn, "Product", 255);
			Columns [VersionColumn] = CreateSizedColumn(VersionColumn, "Version", 2000);
			Columns [DatasourceColumn] = CreateSizedColumn(DatasourceColumn, "Datasource", 255);
			Columns [NodeIdColumn] = CreateSizedColumn(NodeIdColumn, "NodeId", 2000);
			Columns [HelpUrlColumn] = CreateSizedColumn(HelpUrlColumn, "HelpURL", 2000);
			Columns [LicenseColumn] = CreateSizedColumn(LicenseColumn, "License", 255);
			Columns [LocationColumn] = CreateSizedColumn(LocationColumn, "Location", 4096);
			Columns [EnvironmentColumn] = CreateSizedColumn(EnvironmentColumn, "Environment", 255);
			Columns [DataSyncVersionColumn] = CreateSizedColumn(DataSyncVersionColumn, "DataSyncVersion", 255);
			Columns [DataSyncCategoryColumn] = CreateSizedColumn(DataSyncCategoryColumn, "DataSyncCategory", 255);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values) {
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			CellBatch cells = new CellBatch(Columns.Length);
			cells.u(Columns.Length);
			// Each cell is looked up under the same text as its column name, for example "HelpURL"
			// for HelpUrlColumn, with no filtering or conversion here.
			cells.p(ProductColumn, ProviderConfig.GetDefaultValue("Product"));
			cells.p(VersionColumn, ProviderConfig.GetDefaultValue("Version"));
			cells.p(DatasourceColumn, ProviderConfig.GetDefaultValue("Datasource"));
			cells.p(NodeIdColumn, ProviderConfig.GetDefaultValue("NodeId"));
			cells.p(HelpUrlColumn, ProviderConfig.GetDefaultValue("HelpURL"));
			cells.p(LicenseColumn, ProviderConfig.GetDefaultValue("License"));
			cells.p(LocationColumn, ProviderConfig.GetDefaultValue("Location"));
			cells.p(EnvironmentColumn, ProviderConfig.GetDefaultValue("Environment"));
			cells.p(DataSyncVersionColumn, ProviderConfig.GetDefaultValue("DataSyncVersion"));
			cells.p(DataSyncCategoryColumn, ProviderConfig.GetDefaultValue("DataSyncCategory"));
			rows.Add(new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true));
			return rows;
		}
	}
}
