/*
 * Describes column metadata as a fixed table of 26 typed columns and builds the commands that
 * read, filter and write that table on the connection passed in. The constructor fixes the
 * descriptors and three command templates. The query methods copy a template, add equality filters
 * for whichever of catalog, schema and table are given, and wrap the result in a SchemaQuery.
 * ReadColumns maps cursor rows from the select template to ColumnInfo objects, and ToDataTable
 * lays those objects out again using the descriptors. IndexesSchema inherits this class and
 * assigns its own descriptors and templates.
 */
using System;
using System.Data;

namespace Ado.Email;

internal class ColumnsSchema : SchemaCollectionBase
{
	/// <summary>
	/// Select template that GetColumnsByName copies; its select order fixes the cursor positions
	/// ReadColumns reads. It is protected internal so IndexesSchema can replace it.
	/// </summary>
	protected internal CommandTemplate columnsTemplate;

	protected internal SelectCommand2 restrictionsTemplate;

	protected internal InsertSource parameterizedColumns;

	/// <summary>
	/// IndexesSchema calls this implicitly, so the base constructor still loads ProductVersion and
	/// ProductEdition but no descriptors or templates are built here.
	/// </summary>
	protected internal ColumnsSchema()
	{
	}

	public ColumnsSchema(TableRef pConnection)
	{
		// Must come first: it sets connection, which every Build call below reads, and creates
		// columns, which is null until then. The width 26 matches the descriptors added next.
		Initialize(pConnection, 26);
		columns.Add(CreateColumnDescriptor("Index", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("Ordinal", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("CatalogName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("SchemaName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("TableName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("ColumnName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("ColumnSize", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("Precision", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("Scale", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("DataType", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("BinaryDataType", "INTEGER", "10"));
		columns.Add(CreateColumnDescriptor("IsDbGenerated", "BIT", "5"));
		columns.Add(CreateColumnDescriptor("IsOwnedByDB", "BIT", "512"));
		columns.Add(CreateColumnDescriptor("IsHidden", "BIT", "5"));
		columns.Add(CreateColumnDescriptor("IsNullable", "BIT", "5"));
		columns.Add(CreateColumnDescriptor("IsReadonly", "BIT", "5"));
		columns.Add(CreateColumnDescriptor("IsKey", "BIT", "5"));
		columns.Add(CreateColumnDescriptor("IsAutoIncrement", "BIT", "5"));
		columns.Add(CreateColumnDescriptor("DataTypeName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("Description", "TEXT", "5000"));
		columns.Add(CreateColumnDescriptor("Reference", "VARCHAR", "2000"));
		columns.Add(CreateColumnDescriptor("ExtraInfo", "TEXT", "10000"));
		columns.Add(CreateColumnDescriptor("TableType", "VARCHAR", "50"));
		columns.Add(CreateColumnDescriptor("CreateTime", "TIMESTAMP", null));
		columns.Add(CreateColumnDescriptor("Version", "VARCHAR", "50"));
		columns.Add(CreateColumnDescriptor("Edition", "VARCHAR", "50"));
		// Selects 23 of the 26 columns, leaving out Index, DataTypeName and TableType, with no
		// filter or ordering; ReadColumns depends on this order, with Ordinal at position 0 and
		// CreateTime at 20.
		columnsTemplate = BuildParameterizedQuery((new string[23]
		{
			"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType",
			"IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo",
			"CreateTime", "Version", "Edition"
		}), null, null, null);
		restrictionsTemplate = BuildRestrictionQuery(null, null);
		// Names and values pair by index: the first 21 names get @p0 to @p20 and the last two,
		// Version and Edition, get fixed strings, so callers bind only 21 values.
		parameterizedColumns = BuildParameterQuery(new string[23]
		{
			"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType",
			"IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo",
			"CreateTime", "Version", "Edition"
		}, new object[23]
		{
			new ParameterValue("@p0"),
			new ParameterValue("@p1"),
			new ParameterValue("@p2"),
			new ParameterValue("@p3"),
			new ParameterValue("@p4"),
			new ParameterValue("@p5"),
			new ParameterValue("@p6"),
			new ParameterValue("@p7"),
			new ParameterValue("@p8"),
			new ParameterValue("@p9"),
			new ParameterValue("@p10"),
			new ParameterValue("@p11"),
			new ParameterValue("@p12"),
			new ParameterValue("@p13"),
			new ParameterValue("@p14"),
			new ParameterValue("@p15"),
			new ParameterValue("@p16"),
			new ParameterValue("@p17"),
			new ParameterValue("@p18"),
			new ParameterValue("@p19"),
			new ParameterValue("@p20"),
			ProductVersion,
			ProductEdition
		});
	}

	public SchemaQuery GetColumnsByName(string pCatalog, string pSchema, string pTable)
	{
		// A new template per call leaves the shared columnsTemplate unchanged.
		CommandTemplate template = new CommandTemplate((CommandOptions)null);
		template.xl(columnsTemplate.Wi());
		template.hj(columnsTemplate.Wp());
		ParameterCache parameters = new ParameterCache();
		ResultList<ColumnSource> conditions = new ResultList<ColumnSource>();
		// Each non-null argument adds a placeholder condition and a Parameter whose name omits the
		// '@'; e.g. pSchema "main" and pTable "orders" with a null pCatalog give SchemaName =
		// @SchemaName AND TableName = @TableName and two parameters, while all nulls leave the
		// query unfiltered.
		if (pCatalog != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("CatalogName"), ComparisonOperator.Equal, new ParameterValue("@CatalogName")));
			parameters.Add(new Parameter("CatalogName", pCatalog));
		}
		if (pSchema != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("SchemaName"), ComparisonOperator.Equal, new ParameterValue("@SchemaName")));
			parameters.Add(new Parameter("SchemaName", pSchema));
		}
		if (pTable != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("TableName"), ComparisonOperator.Equal, new ParameterValue("@TableName")));
			parameters.Add(new Parameter("TableName", pTable));
		}
		if (conditions.hG() > 0) {
			template.hZ(ParameterCollector.w(conditions, CombineMode.And));
		}
		// Passes on what Wj returns, the same call BuildParameterizedQuery makes with its ordering
		// list; this template was built without ordering.
		template.xc(columnsTemplate.Wj());
		// CreateFilterSet keeps only the parameters whose names match placeholders in the
		// template's condition.
		return new SchemaQuery(new SqlParser(template), CreateFilterSet(template, parameters));
	}

	/// <summary>
	/// The values are written into the conditions as typed strings instead of being bound by name,
	/// so the query carries an empty parameter cache; the restriction template's own condition
	/// always comes first.
	/// </summary>
	public SchemaQuery GetColumnsRestricted(string pCatalog, string pSchema, string pTable)
	{
		SelectCommand2 command = new SelectCommand2((CommandOptions)null);
		command.xl(restrictionsTemplate.Wi());
		ResultList<ColumnSource> conditions = new ResultList<ColumnSource>();
		conditions.Add(restrictionsTemplate.WV());
		if (pCatalog != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("CatalogName"), ComparisonOperator.Equal, new ParameterValue(TypeCode.String, pCatalog)));
		}
		if (pSchema != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("SchemaName"), ComparisonOperator.Equal, new ParameterValue(TypeCode.String, pSchema)));
		}
		if (pTable != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("TableName"), ComparisonOperator.Equal, new ParameterValue(TypeCode.String, pTable)));
		}
		command.hZ(ParameterCollector.w(conditions, CombineMode.And));
		return new SchemaQuery(new SqlParser(command), new ParameterCache());
	}

	public SqlParser CreateParameterizedSource()
	{
		return new SqlParser(parameterizedColumns);
	}

	public ColumnInfo[] ReadColumns(DataCursor pReader)
	{
		ResultList<ColumnInfo> items = new ResultList<ColumnInfo>();
		ExtraInfoReader extraInfoReader = new ExtraInfoReader();
		bool flag = true;
		while (pReader.MoveNext())
		{
			if (flag)
			{
				// Cache age is checked on the first row only; an expired cache throws
				// CacheExpiredException and ends the read. An empty cursor skips the check and
				// yields an empty array.
				ValidateCacheExpiry(pReader.GetValueAt(20, 6));
				flag = false;
			}
			// Plain casts mean a DBNull or a differently typed cell throws InvalidCastException
			// instead of falling back to a default.
			int ordinal = (int)pReader.GetValueAt(0, 11);
			string pCatalog = (string)pReader.GetValueAt(1, 16);
			string pSchema = (string)pReader.GetValueAt(2, 16);
			string pTable = (string)pReader.GetValueAt(3, 16);
			string columnName = (string)pReader.GetValueAt(4, 16);
			int columnSize = (int)pReader.GetValueAt(5, 11);
			int precision = (int)pReader.GetValueAt(6, 11);
			int scale = (int)pReader.GetValueAt(7, 11);
			int dataType = (int)pReader.GetValueAt(8, 11);
			int binaryDataType = (int)pReader.GetValueAt(9, 11);
			bool isDbGenerated = (bool)pReader.GetValueAt(10, 3);
			bool isOwnedByDb = (bool)pReader.GetValueAt(11, 3);
			bool isHidden = (bool)pReader.GetValueAt(12, 3);
			bool isNullable = (bool)pReader.GetValueAt(13, 3);
			bool isReadonly = (bool)pReader.GetValueAt(14, 3);
			bool isKey = (bool)pReader.GetValueAt(15, 3);
			bool isAutoIncrement = (bool)pReader.GetValueAt(16, 3);
			string description = (string)pReader.GetValueAt(17, 16);
			string reference = (string)pReader.GetValueAt(18, 16);
			string pExtraInfo = (string)pReader.GetValueAt(19, 16);
			// The constructor takes the type codes before size, precision and scale, unlike the
			// read order above, so keep the arguments aligned when adding a field.
			items.Add(new ColumnInfo(ordinal, pCatalog, pSchema, pTable, columnName, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfoReader.b(pExtraInfo)));
		}
		return items.K();
	}

	/// <summary>
	/// Adds one DataColumn per descriptor, in descriptor order, with its type derived from the
	/// descriptor's type name, then one row per item.
	/// </summary>
	public DataTable ToDataTable(ColumnInfo[] pItems)
	{
		DataTable dataTable = new DataTable();
		for (int num = 0; num < columns.Count; num++) {
			ColumnDescriptor descriptor = columns[num];
			int dataType = TimeConstants.n(descriptor.O);
			dataTable.Columns.Add(new DataColumn(descriptor.x, Defaults.y(dataType)));
		}
		ExtraInfoReader extraInfoReader = new ExtraInfoReader();
		for (int num = 0; num < pItems.Length; num++) {
			ColumnInfo item = pItems[num];
			DataRow dataRow = dataTable.NewRow();
			// Index, DataTypeName and TableType are never assigned and keep the default DBNull; a
			// name that is not among the descriptors makes the indexer throw ArgumentException.
			dataRow["Ordinal"] = item.m();
			dataRow["CatalogName"] = item.P();
			dataRow["SchemaName"] = item.F();
			dataRow["TableName"] = item.A();
			dataRow["ColumnName"] = item.S();
			dataRow["ColumnSize"] = item.U();
			dataRow["Precision"] = item.E();
			dataRow["Scale"] = item.H();
			dataRow["DataType"] = item.L();
			dataRow["BinaryDataType"] = item.n();
			dataRow["IsDbGenerated"] = item.b();
			dataRow["IsOwnedByDB"] = item.r();
			dataRow["IsHidden"] = item.d();
			dataRow["IsNullable"] = item.J();
			dataRow["IsReadonly"] = item.Pm();
			dataRow["IsKey"] = item.PP();
			dataRow["IsAutoIncrement"] = item.PF();
			dataRow["Description"] = item.PA();
			dataRow["Reference"] = item.PV();
			dataRow["ExtraInfo"] = extraInfoReader.P(item);
			// This records the local time of the conversion, not a time taken from the item.
			dataRow["CreateTime"] = DateTime.Now;
			dataRow["Version"] = ProductVersion;
			dataRow["Edition"] = ProductEdition;
			dataTable.Rows.Add(dataRow);
		}
		return dataTable;
	}
}
