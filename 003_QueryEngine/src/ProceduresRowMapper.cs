/*
 * Maps TableReference procedure entries to and from rows of the six-column sys_sps cache table, in
 * the order fixed by Columns.
 */
namespace QueryEngine {
internal sealed class ProceduresRowMapper : SchemaRowMapper {
	public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 0);
	public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 1);
	public static ColumnDescriptor ProcedureNameColumn = new ColumnDescriptor("ProcedureName", 2);
	public static ColumnDescriptor ProcedureTypeColumn = new ColumnDescriptor("ProcedureType", 3);
	public static ColumnDescriptor DescriptionColumn = new ColumnDescriptor("Description", 4);
	/// <summary>
	/// Only ExtraInfo is sized 65535; the other five columns are strings of size 2000.
	/// </summary>
	public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 5, "string", 65535);
	public static ColumnDescriptor[] Columns = new ColumnDescriptor[] { CatalogNameColumn, SchemaNameColumn, ProcedureNameColumn, ProcedureTypeColumn, DescriptionColumn, ExtraInfoColumn };

	public override ColumnDescriptor[] GetDescriptors() {
		return Columns;
	}

	public override ObjectKindList ToRow(object e) {
		TableReference v = (TableReference)e;
		ObjectKindList l = new ObjectKindList();

		// The five getter values fill the first five columns in Columns order, and the attribute
		// map goes last as XML.
		l.Add(v.GetCatalog());	// database column 1
		l.Add(v.GetSchema());	// column 2
		l.Add(v.GetTable());	// column 3
		l.Add(v.GetAlias());	// column 4
		l.Add(v.GetOwner());	// column 5
		l.Add(this.SerializeExtraInfo(v.CopyAttributes()));	// column 6
	
		return l;
	}

	/// <summary>
	/// Every empty cell becomes null. The values are passed to the TableReference constructor in
	/// column order, with ExtraInfo parsed back into an option map, which is null when the cell is
	/// empty.
	/// </summary>
	public override object ReadRow(ParameterBinder cursor) {		
		return new TableReference(
			ReadString(cursor,CatalogNameColumn.Ordinal,null),	// database column 1
			ReadString(cursor,SchemaNameColumn.Ordinal,null),	// column 2
			ReadString(cursor,ProcedureNameColumn.Ordinal,null),	// column 3
			ReadString(cursor,ProcedureTypeColumn.Ordinal,null),	// column 4
			ReadString(cursor,DescriptionColumn.Ordinal,null),	// column 5
			ParseExtraInfo(ReadString(cursor,ExtraInfoColumn.Ordinal,null))	// column 6
		);
	}
}
}
