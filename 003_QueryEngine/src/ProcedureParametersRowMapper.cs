/*
 * Maps ColumnSpec procedure parameters to and from rows of the sys_spparams cache table, whose
 * fifteen columns are listed in Columns.
 */
namespace QueryEngine {
internal sealed class ProcedureParametersRowMapper : SchemaRowMapper {
	/// <summary>
	/// Each ordinal is the descriptor's position in Columns, running 0 to 14, and is the index
	/// ReadRow uses to fetch the cell.
	/// </summary>
	public static ColumnDescriptor OrdinalColumn = new ColumnDescriptor("Ordinal", 0);
	public static ColumnDescriptor IdColumn = new ColumnDescriptor("Id", 1);
	public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 2);
    public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 3);
    public static ColumnDescriptor ProcedureNameColumn = new ColumnDescriptor("ProcedureName", 4);
    public static ColumnDescriptor ParameterNameColumn = new ColumnDescriptor("ParameterName", 5);
    public static ColumnDescriptor ParamTypeColumn = new ColumnDescriptor("ParamType", 6);
    public static ColumnDescriptor DataTypeColumn = new ColumnDescriptor("DataType", 7);
    public static ColumnDescriptor ColumnSizeColumn = new ColumnDescriptor("ColumnSize", 8);
    public static ColumnDescriptor PrecisionColumn = new ColumnDescriptor("Precision", 9);
    public static ColumnDescriptor ScaleColumn = new ColumnDescriptor("Scale", 10);
    public static ColumnDescriptor IsNullableColumn = new ColumnDescriptor("IsNullable", 11);
    public static ColumnDescriptor DataTypeNameColumn = new ColumnDescriptor("DataTypeName", 12);
    public static ColumnDescriptor DescriptionColumn = new ColumnDescriptor("Description", 13);
    /// <summary>
    /// ExtraInfo alone is declared with size 65535 to hold the serialized attribute map; the other
    /// columns are strings of size 2000.
    /// </summary>
    public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 14, "string", 65535);
    /// <summary>
    /// This order sets the column order of the CREATE TABLE and INSERT statements built in
    /// CachingSchemaProvider.addTableAndFill, so ToRow must produce values in the same order.
    /// </summary>
    public static ColumnDescriptor[] Columns = new ColumnDescriptor[] { OrdinalColumn, IdColumn, CatalogNameColumn, SchemaNameColumn, ProcedureNameColumn, ParameterNameColumn, ParamTypeColumn, DataTypeColumn, ColumnSizeColumn, PrecisionColumn, ScaleColumn, IsNullableColumn, DataTypeNameColumn, DescriptionColumn, ExtraInfoColumn };

	public override ColumnDescriptor[] GetDescriptors() {
		return Columns;
	}

	public override ObjectKindList ToRow(object e) {
		ColumnSpec v = (ColumnSpec)e;
		ObjectKindList l = new ObjectKindList();

        // Values are added strictly in Columns order even though the getter names differ from the
        // column names; the fifteenth value is the attribute map as XML.
        l.Add(v.GetOrdinal()); // database column 1
        l.Add(v.GetLabel()); // column 2
        l.Add(v.GetKind()); // column 3
        l.Add(v.GetDetail()); // column 4
        l.Add(v.GetUnit()); // column 5
        l.Add(v.GetNote()); // column 6
        l.Add(v.GetPrecision()); // column 7
        l.Add(v.GetScale()); // column 8
        l.Add(v.GetOffset()); // column 9
        l.Add(v.GetSize()); // column 10
        l.Add(v.GetFlags()); // column 11
        l.Add(v.IsNullable()); // column 12
        l.Add(v.GetDefault()); // column 13
        l.Add(v.GetComment()); // column 14
        l.Add(this.SerializeExtraInfo(v.CopyAttributes()));	// column 15
	
		return l;
	}

	/// <summary>
	/// Each cell is read by its descriptor's ordinal. A null or DBNull cell takes the given
	/// default, so a missing DataType becomes 16, ColumnSize and Precision 255, Scale 0, and
	/// IsNullable true.
	/// </summary>
	public override object ReadRow(ParameterBinder cursor) {
		int Ordinal = ReadInt(cursor,OrdinalColumn.Ordinal,0);
        string Id = ReadString(cursor, IdColumn.Ordinal, null);
        string CatalogName = ReadString(cursor, CatalogNameColumn.Ordinal, null);
        string SchemaName = ReadString(cursor, SchemaNameColumn.Ordinal, null);
        string ProcedureName = ReadString(cursor, ProcedureNameColumn.Ordinal, null);
        string ParameterName = ReadString(cursor, ParameterNameColumn.Ordinal, null);
        int ParamType = ReadInt(cursor, ParamTypeColumn.Ordinal, 0);
        int DataType = ReadInt(cursor, DataTypeColumn.Ordinal, 16);
        int ColumnSize = ReadInt(cursor, ColumnSizeColumn.Ordinal, 255);
        int Precision = ReadInt(cursor, PrecisionColumn.Ordinal, 255);
        int Scale = ReadInt(cursor, ScaleColumn.Ordinal, 0);
        bool IsNullable = ReadBool(cursor, IsNullableColumn.Ordinal, true);
        string DataTypeName = ReadString(cursor, DataTypeNameColumn.Ordinal, null);
        string Description = ReadString(cursor, DescriptionColumn.Ordinal, null);
        // An empty or null ExtraInfo cell gives a null option map rather than an empty one.
        ColumnOptions exmd = ParseExtraInfo(ReadString(cursor,ExtraInfoColumn.Ordinal,null));

        return new ColumnSpec(Ordinal, Id, CatalogName, SchemaName, ProcedureName, ParameterName, ParamType, DataType, ColumnSize, Precision, Scale, IsNullable, DataTypeName, Description, exmd);
	}
}
}
