/*
 * Serves a Name/Value system table listing the license catalog value for each CacheFeature member.
 * GetOptionRows walks the enum and keeps members whose value is a string, bool, int or string
 * array; arrays are joined into comma-separated text, and CreateRow builds each row. BuildRows
 * then narrows the list when the restriction is a single comparison on a column, which FilterRows
 * handles.
 */
namespace DataProviderSettings {
internal sealed class OptionsTable : SystemTable { public OptionsTable():base("sys_options") {
 FixedColumnCount = 2;
 extraColumns = new ColumnFactory[0];
 columns = new ColumnInfo [FixedColumnCount + extraColumns.Length];
 columns[NameColumn] = CreateVarcharColumn(NameColumn, "Name", 255);
 columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "Value", 2000);
 InitializeColumns(); }
 /// <summary>
 /// Filtering is applied only to a BinaryExpression whose left side is a ColumnNode and whose
 /// operator and right side are both present. Any other restriction returns every row, and an error
 /// during filtering is wrapped in a ProviderException.
 /// </summary>
 public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag restrictions, ColumnBinder binder) { RowList<IValueTree> rows = this.GetOptionRows(); Expression criteria = restrictions.sQ(); if((criteria is BinaryExpression)) { BinaryExpression comparison = (BinaryExpression)criteria; if (((comparison.L() is ColumnNode)) && ((comparison.W() != null) && (comparison.y() != null))) { try { return FilterRows(comparison.v(), comparison.W(), comparison.y().HV().T(null), rows); } catch (System.Exception ex) { throw new ProviderException("", ErrorHelper.S(ex), ex); } } }
 return rows; }
 /// <summary>
 /// Rows whose named cell is null never match. An operator that passes neither the LIKE test nor
 /// the = test leaves matches false, so every row is dropped.
 /// </summary>
 private static RowList<IValueTree> FilterRows(string columnName, string comparisonOperator, string value, RowList<IValueTree> source) { RowList<IValueTree> result = new RowList<IValueTree>(); foreach (IValueTree row in source) { string cell = row.tH(columnName); if (!((cell == null))) { var matches = false; if (StringHelper2.L(comparisonOperator, "LIKE")) { matches = cG.E(cell, KeywordHelper.QF(value)); } else if (comparisonOperator.Equals("=")) { matches = StringHelper2.L(cell, value); }; if (matches) { result.Add(row); } } }
 return result; }
 private IValueTree CreateRow(string name, string value) { RowValues values = new RowValues(columns.Length);  values.M(columns.Length);  values.R(NameColumn, name);  values.R(ValueColumn, value); IValueTree row = new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, values, null)), true);
 return row; }
 /// <summary>
 /// Members whose value is null or of any other type produce no row.
 /// </summary>
 private RowList<IValueTree> GetOptionRows() { RowList<IValueTree> rows = new RowList<IValueTree>(); System.Array options = System.Enum.GetValues(typeof(CacheFeature)); if (!ReferenceEquals(options, null)) { for (int index = 0; index < options.Length; index++) {
 var option = (CacheFeature)options.GetValue(index); object value = ProviderSetup.LicenseCatalog.v(option); if (!ReferenceEquals(value, null)) { if((value is string || value is bool || value is int)) { rows.Add(this.CreateRow(System.Enum.GetName(typeof(CacheFeature), option), value.ToString())); } else {
 // A comma is placed before every item except the first, so the items a, b and c give a,b,c.
 if(value is string[]) { StringBuffer joined = new StringBuffer(); string[] items = (string[])value; for (int itemIndex = 0; itemIndex < items.Length; itemIndex++) {
 var item = items[itemIndex]; if (itemIndex != 0) { joined.PC(","); }
 joined.PC(item); }
 rows.Add(this.CreateRow(System.Enum.GetName(typeof(CacheFeature), option), joined.ToString())); } } } } }
 return rows; }
 /// <summary>
 /// Slot indexes for the Name and Value columns, shared by the constructor and CreateRow.
 /// </summary>
 public static readonly int NameColumn = 0;
 public static readonly int ValueColumn = 1; }
}
