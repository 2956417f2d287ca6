/*
 * Serves a ten-column system table that always holds exactly one row. Each value in that row is
 * read from application settings under a key equal to its column name. BuildRows does not use its
 * context, restrictions or binder, so the row is the same for any query and connection.
 */
namespace DataProviderSettings {
internal sealed class InformationTable : SystemTable { public InformationTable():base("sys_information") {
 FixedColumnCount = 10;
 extraColumns = new ColumnFactory[0];
 // Column widths vary: Version, NodeId and HelpURL allow 2000 characters, Location allows 4096,
 // and the rest allow 255.
 columns = new ColumnInfo [FixedColumnCount + extraColumns.Length];
 columns[ProductColumn] = CreateVarcharColumn(ProductColumn, "Product", 255);
 columns[VersionColumn] = CreateVarcharColumn(VersionColumn, "Version", 2000);
 columns[DatasourceColumn] = CreateVarcharColumn(DatasourceColumn, "Datasource", 255);
 columns[NodeIdColumn] = CreateVarcharColumn(NodeIdColumn, "NodeId", 2000);
 columns[HelpUrlColumn] = CreateVarcharColumn(HelpUrlColumn, "HelpURL", 2000);
 columns[LicenseColumn] = CreateVarcharColumn(LicenseColumn, "License", 255);
 columns[LocationColumn] = CreateVarcharColumn(LocationColumn, "Location", 4096);
 columns[EnvironmentColumn] = CreateVarcharColumn(EnvironmentColumn, "Environment", 255);
 columns[DataSyncVersionColumn] = CreateVarcharColumn(DataSyncVersionColumn, "DataSyncVersion", 255);
 columns[DataSyncCategoryColumn] = CreateVarcharColumn(DataSyncCategoryColumn, "DataSyncCategory", 255);
 InitializeColumns(); }
 /// <summary>
 /// Settings are read again on every call rather than cached, so the row reflects the values
 /// current at query time.
 /// </summary>
 public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag restrictions, ColumnBinder binder) { RowList<IValueTree> rows = new RowList<IValueTree>(); RowValues values = new RowValues(columns.Length);  values.M(columns.Length);  values.R(ProductColumn, AppSettings.y("Product"));  values.R(VersionColumn, AppSettings.y("Version"));  values.R(DatasourceColumn, AppSettings.y("Datasource"));  values.R(NodeIdColumn, AppSettings.y("NodeId"));  values.R(HelpUrlColumn, AppSettings.y("HelpURL"));  values.R(LicenseColumn, AppSettings.y("License"));  values.R(LocationColumn, AppSettings.y("Location"));  values.R(EnvironmentColumn, AppSettings.y("Environment"));  values.R(DataSyncVersionColumn, AppSettings.y("DataSyncVersion"));  values.R(DataSyncCategoryColumn, AppSettings.y("DataSyncCategory"));  rows.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, values, null)), true));
 return rows; }
 /// <summary>
 /// These slot indexes are shared by the constructor and BuildRows; the values 0 to 9 must stay
 /// distinct and below FixedColumnCount.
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
 public static readonly int DataSyncCategoryColumn = 9; }
}
