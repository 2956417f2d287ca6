/*
 * Maps SchemaObject entries to and from rows of an eight-column cache table. CachingSchemaProvider
 * uses this mapper for both sys_tables and sys_views, so both tables share this layout.
 */
namespace QueryEngine {
internal sealed class TablesRowMapper : SchemaRowMapper {
	public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 0);
	public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 1);
	public static ColumnDescriptor TableNameColumn = new ColumnDescriptor("TableName", 2);
	public static ColumnDescriptor TableTypeColumn = new ColumnDescriptor("TableType", 3);
	public static ColumnDescriptor PropertiesColumn = new ColumnDescriptor("Properties", 4);
	public static ColumnDescriptor RemarkColumn = new ColumnDescriptor("Remark", 5);
	public static ColumnDescriptor IsHiddenColumn = new ColumnDescriptor("IsHidden", 6);
	/// <summary>
	/// ExtraInfo, at ordinal 7, is the only column sized 65535; the rest are strings of size 2000.
	/// </summary>
	public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 7, "string", 65535);
	public static ColumnDescriptor[] Columns = new ColumnDescriptor[] { CatalogNameColumn, SchemaNameColumn, TableNameColumn, TableTypeColumn, PropertiesColumn, RemarkColumn, IsHiddenColumn, ExtraInfoColumn };

	public override ColumnDescriptor[] GetDescriptors() {
		return Columns;
	}

	/// <summary>
	/// Values follow Columns order: the seven getters fill CatalogName through IsHidden, and the
	/// attribute map goes last as XML.
	/// </summary>
	public override ObjectKindList ToRow(object e) {
		SchemaObject v = (SchemaObject)e;
		ObjectKindList l = new ObjectKindList();

		l.Add(v.GetCatalog());	// database column 1
		l.Add(v.GetSchema());	// column 2
		l.Add(v.GetTable());	// column 3
		l.Add(v.GetColumn());	// column 4
		l.Add(v.GetAlias());	// column 5
		l.Add(v.GetCollation());	// column 6
		l.Add(v.IsCaseSensitive());	// column 7
		l.Add(this.SerializeExtraInfo(v.CopyAttributes()));	// column 8
	
		return l;
	}

	/// <summary>
	/// Empty cells become null strings and IsHidden false. The eight values go to the SchemaObject
	/// constructor in column order, with ExtraInfo parsed back into an option map.
	/// </summary>
	public override object ReadRow(ParameterBinder cursor) {		
		return new SchemaObject(
			ReadString(cursor,CatalogNameColumn.Ordinal,null),	// database column 1
			ReadString(cursor,SchemaNameColumn.Ordinal,null),	// column 2
			ReadString(cursor,TableNameColumn.Ordinal,null),	// column 3
			ReadString(cursor,TableTypeColumn.Ordinal,null),	// column 4
			ReadString(cursor,PropertiesColumn.Ordinal,null),	// column 5
			ReadString(cursor,RemarkColumn.Ordinal,null),	// column 6
			ReadBool(cursor,IsHiddenColumn.Ordinal,false),	// column 7
			ParseExtraInfo(ReadString(cursor,ExtraInfoColumn.Ordinal,null))	// column 8
		);
	}
}
}
