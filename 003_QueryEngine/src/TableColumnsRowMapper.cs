/*
 * Maps ColumnInfo column descriptions to and from rows of the sys_tablecolumns cache table, whose
 * twenty-three columns are fixed by Columns. CachingSchemaProvider creates and fills the table
 * from these descriptors and ToRow, then reads it back with ReadRow after filtering on the table
 * name.
 */
namespace QueryEngine {
internal sealed class TableColumnsRowMapper : SchemaRowMapper {
	/// <summary>
	/// Ordinals run 0 to 22 and equal each descriptor's position in Columns; ReadRow fetches cells
	/// by these ordinals, while the table is created in Columns order.
	/// </summary>
	public static ColumnDescriptor OrdinalColumn = new ColumnDescriptor("Ordinal", 0);
	public static ColumnDescriptor IdColumn = new ColumnDescriptor("Id", 1);
	public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 2);
	public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 3);
	/// <summary>
	/// The filter in CachingSchemaProvider.GetRows refers to this column as tablename, so the two
	/// names must stay in step.
	/// </summary>
	public static ColumnDescriptor TableNameColumn = new ColumnDescriptor("TableName", 4);
	public static ColumnDescriptor TableAliasColumn = new ColumnDescriptor("TableAlias", 5);
	public static ColumnDescriptor ColumnNameColumn = new ColumnDescriptor("ColumnName", 6);
	public static ColumnDescriptor ColumnAliasColumn = new ColumnDescriptor("ColumnAlias", 7);
	public static ColumnDescriptor DataTypeColumn = new ColumnDescriptor("DataType", 8);
	public static ColumnDescriptor ColumnSizeColumn = new ColumnDescriptor("ColumnSize", 9);
	public static ColumnDescriptor PrecisionColumn = new ColumnDescriptor("Precision", 10);
	public static ColumnDescriptor ScaleColumn = new ColumnDescriptor("Scale", 11);
	public static ColumnDescriptor DataTypeNameColumn = new ColumnDescriptor("DataTypeName", 12);
	public static ColumnDescriptor IsDbGeneratedColumn = new ColumnDescriptor("IsDbGenerated", 13);
	public static ColumnDescriptor IsOwnedByDbColumn = new ColumnDescriptor("IsOwnedByDB", 14);
	public static ColumnDescriptor IsHiddenColumn = new ColumnDescriptor("IsHidden", 15);
	public static ColumnDescriptor IsNullableColumn = new ColumnDescriptor("IsNullable", 16);
	public static ColumnDescriptor IsReadonlyColumn = new ColumnDescriptor("IsReadonly", 17);
	public static ColumnDescriptor IsKeyColumn = new ColumnDescriptor("IsKey", 18);
	public static ColumnDescriptor IsAutoIncrementColumn = new ColumnDescriptor("IsAutoIncrement", 19);
	public static ColumnDescriptor DescriptionColumn = new ColumnDescriptor("Description", 20);
	public static ColumnDescriptor ReferenceColumn = new ColumnDescriptor("Reference", 21);
	/// <summary>
	/// The serialized attribute map is the only column sized 65535; the others are strings of size
	/// 2000.
	/// </summary>
	public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 22, "string", 65535);
	/// <summary>
	/// This order fixes the column lists of the CREATE TABLE and INSERT statements and the order of
	/// values in ToRow.
	/// </summary>
	public static ColumnDescriptor[] Columns = new ColumnDescriptor[] { OrdinalColumn, IdColumn, CatalogNameColumn, SchemaNameColumn, TableNameColumn, TableAliasColumn, ColumnNameColumn, ColumnAliasColumn, DataTypeColumn, ColumnSizeColumn, PrecisionColumn, ScaleColumn, DataTypeNameColumn, IsDbGeneratedColumn, IsOwnedByDbColumn, IsHiddenColumn, IsNullableColumn, IsReadonlyColumn, IsKeyColumn, IsAutoIncrementColumn, DescriptionColumn, ReferenceColumn, ExtraInfoColumn };

	public override ColumnDescriptor[] GetDescriptors() {
		return Columns;
	}

	public override ObjectKindList ToRow(object e) {
		ColumnInfo v = (ColumnInfo)e;
		ObjectKindList l = new ObjectKindList();

		// Values are added in exactly the Columns order; a value added out of place would be
		// written into a different column by the INSERT.
		l.Add(v.GetOrdinal());	// database column 1
		l.Add(v.GetId());	// column 2
		l.Add(v.GetCatalogName());	// column 3
		l.Add(v.GetSchemaName());	// column 4
		l.Add(v.GetTableName());	// column 5
		l.Add(v.GetTableAlias());	// column 6
		l.Add(v.GetColumnName());	// column 7
		l.Add(v.GetColumnAlias());	// column 8
		l.Add(v.GetDataType());	// column 9
		l.Add(v.GetColumnSize());	// column 10
		l.Add(v.GetPrecision());	// column 11
		l.Add(v.GetScale());	// column 12
		l.Add(v.GetDataTypeName());	// column 13
		l.Add(v.IsDbGenerated());	// column 14
		l.Add(v.IsOwnedByDb());	// column 15
		l.Add(v.IsHidden());	// column 16
		l.Add(v.IsNullable());	// column 17
		l.Add(v.IsReadonly());	// column 18
		l.Add(v.IsKey());	// column 19
		l.Add(v.IsAutoIncrement());	// column 20
		l.Add(v.GetDescription());	// column 21
		l.Add(v.GetReference());	// column 22
		// The attribute map from GetExtraInfo is stored as XML; a null map stores null.
		l.Add(this.SerializeExtraInfo(v.GetExtraInfo()));	// column 23
	
		return l;
	}

	/// <summary>
	/// A missing or DBNull cell takes the default given here: DataType 16, ColumnSize and Precision
	/// 255, Scale 0, IsNullable true, every other flag false, and strings null.
	/// </summary>
	public override object ReadRow(ParameterBinder cursor) {
		int Ordinal = ReadInt(cursor,OrdinalColumn.Ordinal,0);
		string Id = ReadString(cursor,IdColumn.Ordinal,null);
		string CatalogName = ReadString(cursor,CatalogNameColumn.Ordinal,null);
		string SchemaName = ReadString(cursor,SchemaNameColumn.Ordinal,null);
		string TableName = ReadString(cursor,TableNameColumn.Ordinal,null);
		string TableAlias = ReadString(cursor,TableAliasColumn.Ordinal,null);
		string SourceColumnName = ReadString(cursor,ColumnNameColumn.Ordinal,null);
		string ColumnAlias = ReadString(cursor,ColumnAliasColumn.Ordinal,null);
		int DataType = ReadInt(cursor,DataTypeColumn.Ordinal,16);
		int ColumnSize = ReadInt(cursor,ColumnSizeColumn.Ordinal,255);
		int Precision = ReadInt(cursor,PrecisionColumn.Ordinal,255);
		int Scale = ReadInt(cursor,ScaleColumn.Ordinal,0);
		string DataTypeName = ReadString(cursor,DataTypeNameColumn.Ordinal,null);
		bool IsDbGenerated = ReadBool(cursor,IsDbGeneratedColumn.Ordinal,false);
		bool IsOwnedByDB = ReadBool(cursor,IsOwnedByDbColumn.Ordinal,false);
		bool IsHidden = ReadBool(cursor,IsHiddenColumn.Ordinal,false);
		bool IsNullable = ReadBool(cursor,IsNullableColumn.Ordinal,true);
		bool IsReadonly = ReadBool(cursor,IsReadonlyColumn.Ordinal,false);
		bool IsKey = ReadBool(cursor,IsKeyColumn.Ordinal,false);
		bool IsAutoIncrement = ReadBool(cursor,IsAutoIncrementColumn.Ordinal,false);
		string Description = ReadString(cursor,DescriptionColumn.Ordinal,null);
		string Reference = ReadString(cursor,ReferenceColumn.Ordinal,null);
		// An empty ExtraInfo cell gives a null map, so a column stored without attributes comes
		// back with null rather than an empty map.
		ColumnOptions exmd = ParseExtraInfo(ReadString(cursor,ExtraInfoColumn.Ordinal,null));
		// Arguments follow the same order as the values written by ToRow.
		return new ColumnInfo(Ordinal, Id, CatalogName, SchemaName, TableName, TableAlias, SourceColumnName, ColumnAlias, DataType, ColumnSize, Precision, Scale, DataTypeName, IsDbGenerated, IsOwnedByDB, IsHidden, IsNullable, IsReadonly, IsKey, IsAutoIncrement, Description, Reference, exmd);
	}
}

}
